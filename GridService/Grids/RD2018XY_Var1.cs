/*
 * Shifts coordinates by per-node longitude and latitude corrections from an XML grid, working in
 * arcseconds with X negated, and reports a status in a third result slot. LoadGridData fills
 * RD18GridLon, RD18GridLat and the matrixInfo header on first use. Interpolate then either adds
 * the bilinear shift once or, with fromGeotoRD, inverts it in four fixed-point steps. Status is -1
 * for a failed load, 0 outside the limits and 10 on success.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace GridService.Grids
{
    public class RD2018XY_Var1
    {
        #region Fields
        string df_RD18Grid = string.Empty;
        private double[] RD18GridLon;
        private double[] RD18GridLat;
        private bool GridLoaded = false;
        private GridInfo matrixInfo;
        #endregion Fields

        #region Constructors
        public RD2018XY_Var1() { }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Stores the path only; a grid that has already loaded is never read again.
        /// </summary>
        public void SetDataPath(string GridPath)
        {
            df_RD18Grid = GridPath;
        }

        /// <summary>
        /// Returns [X, Y, status] in degrees; every branch writes the status slot.
        /// </summary>
        public double[] Interpolate(double X, double Y, bool fromGeotoRD)
        {

            double[] Result = new double[3];

            Result[0] = double.NaN;
            Result[1] = double.NaN;

            if (!GridLoaded)
            {
                // Retried on every call until a load succeeds.
                GridLoaded = LoadGridData();
            }
            if (!GridLoaded)
            {
                Result[0] = double.NaN;
                Result[1] = double.NaN;
                Result[2] = -1;
            }
            else
            {
                // Whole-number limits. The lower X bound comes from EastLimit and the upper from
                // WestLimit, which matches the negated X.
                double lon_min = (int)this.matrixInfo.EastLimit;
                double lat_min = (int)this.matrixInfo.SouthLimit;
                double lon_max = (int)this.matrixInfo.WestLimit; //west->east
                double lat_max = (int)this.matrixInfo.NorthLimit;

                // Despite the names, these are the integer node spacings in arcseconds per axis;
                // for example, a 7200 span over 61 nodes gives 120.
                int numbOfLatPoints = Math.Abs((int)(lon_max - lon_min) / ((int)this.matrixInfo.NrLongitudePoints - 1));
                int numbOfLonPoints = Math.Abs((int)(lat_max - lat_min) / ((int)this.matrixInfo.NrLatitudePoints - 1));

                double x_arcsec = 0;
                double y_arcsec = 0;

                // Arcseconds with the X sign flipped; both are undone when the result is written.
                x_arcsec = X * -3600;
                y_arcsec = Y * 3600;

                double x_new = x_arcsec;
                double y_new = y_arcsec;

                double dx, dy, x11a, y1, y21;

                int x11;
                int NrXpoints = (int)this.matrixInfo.NrLongitudePoints;
                int NrYpoints = (int)this.matrixInfo.NrLatitudePoints;

                // Strict bounds, so a point on a limit returns NaN with status 0.
                if (x_new > lon_min && x_new < lon_max && y_new > lat_min && y_new < lat_max)
                {
                    int index1, index2, index3, index4;
                    if (fromGeotoRD)
                    {
                        // Each pass samples the shift at the current estimate and subtracts it
                        // from the original input. Four passes always run, with no convergence
                        // check.
                        for (int counter = 0; counter < 4; counter++)
                        {
                            dx = (x_new - lon_min) / numbOfLatPoints;
                            double dy1 = (y_new - lat_min) / numbOfLonPoints;

                            x11a = Math.Floor(dx);
                            x11 = (int)x11a;

                            int y11a1 = (int)(Math.Floor(dy1));
                            // Row-major indices of the four cell corners, with NrXpoints nodes per
                            // row.
                            index1 = y11a1 * NrXpoints + x11;
                            index2 = index1 + 1;
                            index3 = index1 + NrXpoints;
                            index4 = index3 + 1;
                            // On the last column, index2 and index4 become index1. On the last
                            // row, index3 becomes index1 and index4 becomes index2.
                            if ((x11 >= NrXpoints - 1))
                            {
                                index2 = index1;
                                index4 = index2;
                            }
                            if ((y11a1 >= NrYpoints - 1))
                            {
                                index3 = index1;
                                index4 = index2;
                            }
                            dx = dx - Math.Floor(dx);
                            dy = dy1 - Math.Floor(dy1);
                            // Bilinear blend: y1 is the latitude shift and y21 the longitude
                            // shift, both in arcseconds since they are added to arcsecond values.
                            y1 = (1 - dx) * (1 - dy) * RD18GridLat[index1] + dx * (1 - dy) * RD18GridLat[index2] + (1 - dx) * dy * RD18GridLat[index3] + dx * dy * RD18GridLat[index4];
                            y21 = (1 - dx) * (1 - dy) * RD18GridLon[index1] + dx * (1 - dy) * RD18GridLon[index2] + (1 - dx) * dy * RD18GridLon[index3] + dx * dy * RD18GridLon[index4];

                            y_new = y_arcsec - y1;
                            x_new = x_arcsec - y21;
                        }

                        Result[0] = x_new / -3600;
                        Result[1] = y_new / 3600;
                        Result[2] = 10;
                    }
                    else
                    {
                        dx = (x_new - lon_min) / numbOfLatPoints;
                        double dy1 = (y_new - lat_min) / numbOfLonPoints;

                        x11a = Math.Floor(dx);
                        x11 = (int)x11a;

                        int y11a1 = (int)(Math.Floor(dy1));
                        index1 = y11a1 * NrXpoints + x11;
                        index2 = index1 + 1;
                        index3 = index1 + NrXpoints;
                        index4 = index3 + 1;
                        if ((x11 >= NrXpoints - 1))
                        {
                            index2 = index1;
                            index4 = index2;
                        }
                        if ((y11a1 >= NrYpoints - 1))
                        {
                            index3 = index1;
                            index4 = index2;
                        }
                        dx = dx - Math.Floor(dx);
                        dy = dy1 - Math.Floor(dy1);
                        y1 = (1 - dx) * (1 - dy) * RD18GridLat[index1] + dx * (1 - dy) * RD18GridLat[index2] + (1 - dx) * dy * RD18GridLat[index3] + dx * dy * RD18GridLat[index4];
                        y21 = (1 - dx) * (1 - dy) * RD18GridLon[index1] + dx * (1 - dy) * RD18GridLon[index2] + (1 - dx) * dy * RD18GridLon[index3] + dx * dy * RD18GridLon[index4];

                        // Single forward lookup, with the shift added.
                        y_new = y_arcsec + y1;
                        x_new = x_arcsec + y21;
                        Result[0] = x_new / -3600;
                        Result[1] = y_new / 3600;
                        Result[2] = 10;
                    }
                }
                else
                {
                    Result[0] = double.NaN;
                    Result[1] = double.NaN;
                    Result[2] = 0;
                }
            }
            return Result;
        }


        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Loads the header and nodes, keeping the text NaN as NaN. It succeeds only if the voi
        /// count equals NrPointsInGrid; an index outside the arrays throws.
        /// </summary>
        private bool LoadGridData()
        {
            bool result = false;
            // The en-US format keeps the period as decimal separator regardless of the current
            // culture.
            System.Globalization.NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            provider.NumberDecimalDigits = 20;
            int nrVoi = 0;
            XElement rootElement = XDocument.Load(df_RD18Grid).Element("matrix");
            XElement _info = rootElement.Element("info");
            XElement _vois = rootElement.Element("vois");
            matrixInfo = new GridInfo(_info);
            RD18GridLon = new double[matrixInfo.NrPointsInGrid];
            RD18GridLat = new double[matrixInfo.NrPointsInGrid];
            foreach (var _voi in _vois.Elements("voi"))
            {
                int index = Convert.ToInt32(_voi.Element("index").Value);
                double Xc = double.NaN;
                if (_voi.Element("Xc").Value.CompareTo("NaN") != 0)
                {
                    Xc = Convert.ToDouble(_voi.Element("Xc").Value, provider);
                }
                double Yc = double.NaN;
                if (_voi.Element("Yc").Value.CompareTo("NaN") != 0)
                {
                    Yc = Convert.ToDouble(_voi.Element("Yc").Value, provider);
                }
                RD18GridLon[index] = Xc;
                RD18GridLat[index] = Yc;
                nrVoi++;
            }
            if (nrVoi == matrixInfo.NrPointsInGrid)
            {
                result = true;
            }

            return result;
        }
        #endregion Private Methods
    }
}
