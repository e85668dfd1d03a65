/*
 * Corrects a coordinate pair by interpolating X and Y correction values from a grid that is read
 * from an XML file on first use. Interpolate has LoadGridData fill the grid extent and two
 * correction buffers. It then finds the grid cell around the point and passes that cell's corners
 * to CheckMatrix. CheckMatrix returns a corner's stored values when the point lies exactly on that
 * corner, and otherwise blends all four corners bilinearly. CheckMatrix reads the step sizes that
 * Interpolate sets on every call, so it must only run after Interpolate has computed them.
 */
using System;
using System.Xml.Linq;

namespace GridService.Grids
{
    public class Lam72Grid
    {
        /// <summary>
        /// Stays false after a failed load, so the next Interpolate call tries to read the file
        /// again.
        /// </summary>
        protected bool Lam72gridloaded = false;

        /// <summary>
        /// Both buffers are row-major: index = column + row * NrLongitudePoints, with row 0 at
        /// SouthLimit.
        /// </summary>
        private double[] L72xCorr;
        private double[] L72yCorr;

        private double step_size_x = Double.NaN;
        private double step_size_y = Double.NaN;

        private GridInfo matrixInfo;

        protected string df_Lam72Correction = string.Empty;

        public Lam72Grid(string CorrectionPath)
        {
            df_Lam72Correction = CorrectionPath;
        }

        /// <summary>
        /// Returns {X correction, Y correction, status}. Status is 1 on success, 0 when the point
        /// is outside the grid or a needed value is NaN, and -1 when the grid did not load. A NaN
        /// input returns {0, 0, 0}.
        /// </summary>
        public double[] Interpolate(double Xrd, double Yrd)
        {
            double[] result = new double[3];

            if (!Double.IsNaN(Xrd) && !Double.IsNaN(Yrd)) // Transformable coordinates
            {
                // Load the grid if not already done
                if (!Lam72gridloaded)
                    Lam72gridloaded = LoadGridData();

                if (!Lam72gridloaded)
                {
                    result[0] = Double.NaN; result[1] = Double.NaN; result[2] = -1;
                    return result;
                }

                // Sets the spacing between grid nodes. For example, WestLimit 0, EastLimit 300000
                // and 301 longitude points give a step of 1000.
                step_size_x = (matrixInfo.EastLimit - matrixInfo.WestLimit) / (matrixInfo.NrLongitudePoints - 1);
                step_size_y = (matrixInfo.NorthLimit - matrixInfo.SouthLimit) / (matrixInfo.NrLatitudePoints - 1);

                // grootte van de grid ---> kijken of punt in grid ligt..
                if ((Xrd < matrixInfo.WestLimit || Xrd > matrixInfo.EastLimit) || (Yrd < matrixInfo.SouthLimit || Yrd > matrixInfo.NorthLimit))
                {
                    result[0] = Double.NaN; result[1] = Double.NaN; result[2] = 0;
                    return result;
                }

                // Gridpoints near coordinates to transform
                double bst4Xrd = Xrd - (Xrd % step_size_x);
                // The lower node is Xrd snapped down to a multiple of the step: Xrd 12345 with
                // step 1000 gives 12000 and 13000. A point on EastLimit, such as 300000, would get
                // 301000 as its upper node, so both nodes shift back one step to 299000 and
                // 300000.
                double est4Xrd = bst4Xrd + step_size_x;
                if (est4Xrd > matrixInfo.EastLimit)
                {
                    bst4Xrd -= step_size_x;
                    est4Xrd -= step_size_x;
                }
                double bst4Yrd = Yrd - (Yrd % step_size_y);
                double est4Yrd = bst4Yrd + step_size_y;
                if (est4Yrd > matrixInfo.NorthLimit)
                {
                    bst4Yrd -= step_size_y;
                    est4Yrd -= step_size_y;
                }

                // Only the X component is checked for NaN before the result counts as a success.
                double[] corrValue = CheckMatrix(bst4Xrd, est4Xrd, bst4Yrd, est4Yrd, Xrd, Yrd);
                if (!double.IsNaN(corrValue[0]))
                {
                    result[0] = corrValue[0]; result[1] = corrValue[1]; result[2] = 1;
                    return result;
                }
                else
                {
                    result[0] = Double.NaN; result[1] = Double.NaN; result[2] = 0;
                    return result;
                }
            }
            return result;
        }

        protected bool LoadGridData()
        {
            bool gridloaded = false;

            int k = 0;
            // Uses en-US number formatting so that a '.' decimal separator parses the same way
            // whatever the current culture is.
            var numberFormatInfo = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            numberFormatInfo.NumberDecimalDigits = 20;
            // xml parser

            XElement xelement = XDocument.Load(df_Lam72Correction).Element("matrix");
            // Expects a "matrix" root element with an "info" child, which holds the grid extent
            // and point counts, and a "vois" child, which holds the values.
            XElement info = xelement.Element("info");
            XElement vois = xelement.Element("vois");

            matrixInfo = new GridInfo(info);

            //values buffer
            this.L72xCorr = new double[Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints)];
            this.L72yCorr = new double[Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints)];

            // Each "voi" element writes its Xc/Yc pair at its own index. The literal text "NaN" is
            // stored as NaN. An index outside the buffer throws, and a repeated index overwrites
            // the earlier value but is still counted.
            foreach (XElement voi in vois.Elements("voi"))
            {
                int nr = Convert.ToInt32(voi.Element("index").Value);

                double xValue = Double.NaN;
                if (voi.Element("Xc").Value.CompareTo("NaN") != 0)
                    xValue = Convert.ToDouble(voi.Element("Xc").Value, numberFormatInfo);

                double yValue = Double.NaN;
                if (voi.Element("Yc").Value.CompareTo("NaN") != 0)
                    yValue = Convert.ToDouble(voi.Element("Yc").Value, numberFormatInfo);

                this.L72xCorr[nr] = xValue;
                this.L72yCorr[nr] = yValue;

                k++;
            }

            // The load counts as successful only when the number of "voi" entries equals
            // NrPointsInGrid.
            if (k == Convert.ToInt32(matrixInfo.NrPointsInGrid))
                gridloaded = true;

            return gridloaded;
        }

        /// <summary>
        /// xo/x1 and yo/y1 are the lower and upper node coordinates of the cell, and Xrd/Yrd is the
        /// point inside it.
        /// </summary>
        private double[] CheckMatrix(double xo, double x1, double yo, double y1 , double Xrd, double Yrd)
        {
            double[] result = new double[2] { Double.NaN, Double.NaN };

            // all corners
            double Left_Top_Xcorr = Double.NaN;
            double Left_Top_Ycorr = Double.NaN;
            double Left_Bottom_Xcorr = Double.NaN;
            double Left_Bottom_Ycorr = Double.NaN;
            double Right_Top_Xcorr = Double.NaN;
            double Right_Top_Ycorr = Double.NaN;
            double Right_Bottom_Xcorr = Double.NaN;
            double Right_Bottom_Ycorr = Double.NaN;

            // calc bufferindexes
            int ltrec = ((int)xo - (int)matrixInfo.WestLimit) / (int)step_size_x + ((int)yo - (int)matrixInfo.SouthLimit) / (int)step_size_y * (int)matrixInfo.NrLongitudePoints;
            // Values are truncated to int before dividing, so the limits and steps are assumed to
            // be whole numbers. A step below 1 becomes 0, and the integer division then throws.
            // Example: West 0, South 0, step 1000, 301 columns and corner (12000, 5000) give 12 +
            // 5 * 301 = 1517.
            int ldrec = ((int)xo - (int)matrixInfo.WestLimit) / (int)step_size_x + ((int)y1 - (int)matrixInfo.SouthLimit) / (int)step_size_y * (int)matrixInfo.NrLongitudePoints;
            int rtrec = ((int)x1 - (int)matrixInfo.WestLimit) / (int)step_size_x + ((int)yo - (int)matrixInfo.SouthLimit) / (int)step_size_y * (int)matrixInfo.NrLongitudePoints;
            int rdrec = ((int)x1 - (int)matrixInfo.WestLimit) / (int)step_size_x + ((int)y1 - (int)matrixInfo.SouthLimit) / (int)step_size_y * (int)matrixInfo.NrLongitudePoints;

            if (Xrd == xo && Yrd == yo) // Left top
            {
                result[0] = L72xCorr[ltrec]; result[1] = L72yCorr[ltrec];
            }
            else
            {
                Left_Top_Xcorr = L72xCorr[ltrec]; Left_Top_Ycorr = L72yCorr[ltrec];
            }
            if (Xrd == xo && Yrd == y1) // Left bottom
            {
                result[0] = L72xCorr[ldrec]; result[1] = L72yCorr[ldrec];
            }
            else
            {
                Left_Bottom_Xcorr = L72xCorr[ldrec]; Left_Bottom_Ycorr = L72yCorr[ldrec];
            }
            if (Xrd == x1 && Yrd == yo) // Right top
            {
                result[0] = L72xCorr[rtrec]; result[1] = L72yCorr[rtrec];
            }
            else
            {
                Right_Top_Xcorr = L72xCorr[rtrec]; Right_Top_Ycorr = L72yCorr[rtrec];
            }
            if (Xrd == x1 && Yrd == y1) // Right bottom
            {
                result[0] = L72xCorr[rdrec]; result[1] = L72yCorr[rdrec];
            }
            else
            {
                Right_Bottom_Xcorr = L72xCorr[rdrec]; Right_Bottom_Ycorr = L72yCorr[rdrec];
            }

            // Still NaN means no exact corner match was found, or a matched corner itself holds
            // NaN. Either way, the result is computed by interpolation.
            if (Double.IsNaN(result[0]) && Double.IsNaN(result[1]))
            {
                // deltaX1 is the weight of the xo side and deltaX2 the weight of the x1 side; the
                // two add up to 1. For xo 12000, x1 13000 and Xrd 12250, deltaX1 = 0.75 and
                // deltaX2 = 0.25.
                double deltaX1 = (Xrd - x1) / (xo - x1); double deltaX2 = (Xrd - xo) / (x1 - xo);
                double deltaY1 = (Yrd - y1) / (yo - y1); double deltaY2 = (Yrd - yo) / (y1 - yo);

                // If any corner is NaN, the whole sum is NaN, even when that corner's weight is 0.
                result[0] = (Left_Top_Xcorr * deltaX1 * deltaY1) + (Left_Bottom_Xcorr * deltaX1 * deltaY2) + (Right_Top_Xcorr * deltaX2 * deltaY1) + (Right_Bottom_Xcorr * deltaX2 * deltaY2);
                result[1] = (Left_Top_Ycorr * deltaX1 * deltaY1) + (Left_Bottom_Ycorr * deltaX1 * deltaY2) + (Right_Top_Ycorr * deltaX2 * deltaY1) + (Right_Bottom_Ycorr * deltaX2 * deltaY2);
            }

            return result;
        }
    }
}
