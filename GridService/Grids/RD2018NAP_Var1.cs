/*
 * Interpolates a single scalar correction grid (one Zc value per node) at a position in degrees.
 * LoadGridData reads the XML header into matrixInfo and the nodes into RDzCorr, stored row by row
 * from the south-west corner with NrLongitudePoints per row. Loading runs from SetDataPath with
 * LoadGrid, or on the first interpolation. Interpolate uses a 4x4 cubic convolution built from
 * Fill4x4Matrix and CalcMultiFactors, and Interpolate2 uses a bilinear blend that skips missing
 * corners. Both return [value, status], with status -1 for a failed load, 0 for outside or missing
 * data and 1 for success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace GridService.Grids
{
    public class RD2018NAP_Var1
    {
        #region Fields
        string df_NLGeo = string.Empty;
        private bool RD2018NAPV1gridloaded = false;
        private double[] RDzCorr;
        private GridInfo matrixInfo;
        #endregion Fields

        #region Constructors
        public RD2018NAP_Var1() { }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// With LoadGrid set, the file is read at once; otherwise it is read at the first
        /// interpolation. A successful load is never repeated, so later paths are not read.
        /// </summary>
        public void SetDataPath(string NLGeoPath, bool LoadGrid = false)
        {
            df_NLGeo = NLGeoPath;
            if (LoadGrid)
            {
                RD2018NAPV1gridloaded = LoadGridData();
            }
        }
        /// <summary>
        /// Cubic interpolation that needs a full 4x4 block of nodes. If either input is NaN, the
        /// result stays [0, 0].
        /// </summary>
        public double[] Interpolate(double Xdeg, double Ydeg)
        {
            double[] Result = new double[2];
            if (!double.IsNaN(Xdeg) && !double.IsNaN(Ydeg))
            {
                // Holds a single entry, so the loop below runs exactly once.
                List<string> GridTypes = new List<string>
                {
                    "Ggrid"
                };
                if (!RD2018NAPV1gridloaded)
                {
                    RD2018NAPV1gridloaded = LoadGridData();
                }
                if (!RD2018NAPV1gridloaded)
                {
                    Result[0] = double.NaN;
                    Result[1] = -1;
                    return Result;
                }

                foreach (string gridid in GridTypes)
                {
                    GridInfo MatrixInfo = this.matrixInfo;
                    // Node spacing in degrees along each axis: the span divided by the number of
                    // intervals.
                    double gridwithlon = (MatrixInfo.EastLimit - MatrixInfo.WestLimit) / (MatrixInfo.NrLongitudePoints - 1);
                    double gridheightlat = (MatrixInfo.NorthLimit - MatrixInfo.SouthLimit) / (MatrixInfo.NrLatitudePoints - 1);
                    // Rejects points within one cell of any border, borders included, because the
                    // 4x4 block reaches one node before the cell and two after it. For example,
                    // with 100 columns the cell column must lie in 1..97.
                    if (Xdeg <= MatrixInfo.WestLimit + gridwithlon || Xdeg >= MatrixInfo.EastLimit - gridwithlon
                        || Ydeg <= MatrixInfo.SouthLimit + gridheightlat || Ydeg >= MatrixInfo.NorthLimit - gridheightlat)
                    {
                        Result[0] = double.NaN;
                        Result[1] = 0;
                        continue;
                    }
                    else
                    {
                        // Fractional offsets inside the cell. ddy is flipped to 1 − fraction to
                        // match the reversed Y order of the weights in CalcMultiFactors.
                        double ddx = (Xdeg - MatrixInfo.WestLimit) / gridwithlon - Math.Floor((Xdeg - MatrixInfo.WestLimit) / gridwithlon); // interval [0..1]
                        double ddy = 1 - ((Ydeg - MatrixInfo.SouthLimit) / gridheightlat - Math.Floor((Ydeg - MatrixInfo.SouthLimit) / gridheightlat)); // interval [0..1]
                        // Index of the cell's lower-left node. The cast truncates after the row
                        // offset is added; for example, 2.5 columns and 3.7 rows with 100 columns
                        // gives (int)(2.5 + 300) = 302.
                        int idxCOI = (int)((Xdeg - MatrixInfo.WestLimit) / gridwithlon + Math.Floor((Ydeg - MatrixInfo.SouthLimit) / gridheightlat) * MatrixInfo.NrLongitudePoints);
                        double[] _4x4matrixpoints = Fill4x4Matrix(gridid, idxCOI);
                        // Fill4x4Matrix signals a block containing any NaN by putting NaN in slot
                        // 0.
                        if (!double.IsNaN(_4x4matrixpoints[0]))
                        {
                            double[] multiFactors = CalcMultiFactors(ddx, ddy);
                            double dresult = 0;
                            // Weighted sum over the block. The weights sum to 1, so a constant
                            // grid returns that constant.
                            for (int i = 0; i < 16; i++)
                            {
                                dresult = dresult + multiFactors[i] * _4x4matrixpoints[i];
                            }
                            Result[0] = dresult;
                            Result[1] = 1;
                        }
                        else
                        {
                            Result[0] = double.NaN;
                            Result[1] = 0;
                        }
                    }

                }
            }
            return Result;
        }
        /// <summary>
        /// Bilinear interpolation over the four nodes around the point, accepting points on the
        /// limits themselves. Corners holding NaN, Double.MaxValue or Double.MinValue are left out,
        /// and the remaining weights are renormalised.
        /// </summary>
        public double[] Interpolate2(double Xdeg, double Ydeg)
        {
            double[] Result = new double[2];
            if (!double.IsNaN(Xdeg) && !double.IsNaN(Ydeg))
            {
                List<string> GridTypes = new List<string>
                {
                    "Ggrid"
                };
                if (!RD2018NAPV1gridloaded)
                {
                    RD2018NAPV1gridloaded = LoadGridData();
                }
                if (!RD2018NAPV1gridloaded)
                {
                    Result[0] = double.NaN;
                    Result[1] = -1;
                    return Result;
                }

                foreach (string gridid in GridTypes)
                {
                    GridInfo MatrixInfo = this.matrixInfo;
                    double gridwithlon = (MatrixInfo.EastLimit - MatrixInfo.WestLimit) / (MatrixInfo.NrLongitudePoints - 1);
                    double gridheightlat = (MatrixInfo.NorthLimit - MatrixInfo.SouthLimit) / (MatrixInfo.NrLatitudePoints - 1);
                    // Inclusive limits, unlike the one-cell margin in Interpolate.
                    if (Xdeg < MatrixInfo.WestLimit || Xdeg > MatrixInfo.EastLimit
                        || Ydeg < MatrixInfo.SouthLimit || Ydeg > MatrixInfo.NorthLimit)
                    {
                        Result[0] = double.NaN;
                        Result[1] = 0;
                        continue;
                    }
                    else
                    {
                        double d1 = (Xdeg - MatrixInfo.WestLimit) / gridwithlon;
                        double d2 = (Ydeg - MatrixInfo.SouthLimit) / gridheightlat;
                        double d4 = Math.Floor(d1);
                        double d5 = Math.Floor(d2);
                        d1 = d1 - d4;
                        d2 = d2 - d5;
                        // On the last column or row, the next node is clamped back to the same
                        // node. A point exactly on the east or north limit therefore still reads
                        // inside the array.
                        double d6 = d4 + 1;
                        if (d6 >= MatrixInfo.NrLongitudePoints)
                            d6 = MatrixInfo.NrLongitudePoints - 1;
                        double d7 = d5 + 1;
                        if (d7 >= MatrixInfo.NrLatitudePoints)
                            d7 = MatrixInfo.NrLatitudePoints - 1;

                        double h00 = RDzCorr[(Int32)(d4 + d5 * MatrixInfo.NrLongitudePoints)];
                        double h10 = RDzCorr[(Int32)(d6 + d5 * MatrixInfo.NrLongitudePoints)];
                        double h01 = RDzCorr[(Int32)(d4 + d7 * MatrixInfo.NrLongitudePoints)];
                        double h11 = RDzCorr[(Int32)(d6 + d7 * MatrixInfo.NrLongitudePoints)];

                        double SumWeights = 0;
                        // Despite its name, this counts the corners that passed the check.
                        int numbNaNs = 0;

                        Result[0] = 0;

                        if (h00 != Double.MaxValue && h00 != Double.MinValue && !Double.IsNaN(h00))
                        {
                            double w00 = (1 - d1) * (1 - d2);
                            Result[0] = h00 * w00;
                            SumWeights += w00;
                            numbNaNs++;
                        }

                        if (h10 != Double.MaxValue && h10 != Double.MinValue && !Double.IsNaN(h10))
                        {
                            double w10 = d1 * (1 - d2);
                            Result[0] += h10 * w10;
                            SumWeights += w10;
                            numbNaNs++;
                        }

                        if (h01 != Double.MaxValue && h01 != Double.MinValue && !Double.IsNaN(h01))
                        {
                            double w01 = (1 - d1) * d2;
                            Result[0] += h01 * w01;
                            SumWeights += w01;
                            numbNaNs++;
                        }
                        if (h11 != Double.MaxValue && h11 != Double.MinValue && !Double.IsNaN(h11))
                        {
                            double w11 = d1 * d2;
                            Result[0] += h11 * w11;
                            SumWeights += w11;
                            numbNaNs++;
                        }
                        // With no valid corner, the result is NaN with status 0. With some corners
                        // missing, the sum is divided by the weights actually used: for d1 = 0.25,
                        // d2 = 0.5 and h11 missing, the weights are 0.375 + 0.125 + 0.375 = 0.875,
                        // so the partial sum is divided by 0.875. With all four present, the
                        // weights already sum to 1.
                        if (numbNaNs == 0)
                        {
                            Result[0] = Double.NaN;
                            Result[1] = 0;
                        }
                        else if (numbNaNs != 4)
                        {
                            Result[0] = Result[0] / SumWeights;
                            Result[1] = 1;
                        }
                        if (numbNaNs == 4)
                            Result[1] = 1;

                    }

                }
            }
            return Result;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Allocates RDzCorr with NrLongitudePoints × NrLatitudePoints slots and stores each voi Zc
        /// at its index, keeping the text NaN as NaN. It succeeds only when the voi count equals
        /// NrPointsInGrid; an index beyond the array throws.
        /// </summary>
        private bool LoadGridData()
        {
            bool result = false;
            System.Globalization.NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            provider.NumberDecimalDigits = 20;
            int nrVoi = 0;
            XElement rootElement = XDocument.Load(df_NLGeo).Element("matrix");
            XElement _info = rootElement.Element("info");
            XElement _vois = rootElement.Element("vois");
            matrixInfo = new GridInfo(_info);
            RDzCorr = new double[Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints)];
            foreach (var _voi in _vois.Elements("voi"))
            {
                int index = Convert.ToInt32(_voi.Element("index").Value);
                double Zc = double.NaN;
                if (_voi.Element("Zc").Value.CompareTo("NaN") != 0)
                {
                    Zc = Convert.ToDouble(_voi.Element("Zc").Value, provider);
                }
                RDzCorr[index] = Zc;
                nrVoi++;
            }
            if (nrVoi == Convert.ToInt32(matrixInfo.NrPointsInGrid))
            {
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Gathers the 16 nodes around idxCOI. Rows run from one below the cell to two above it,
        /// and columns from one left to two right. Block row 0 is the southern row.
        /// </summary>
        private double[] Fill4x4Matrix(string gridtype, int idxCOI)
        {
            double[] _4x4matrix = new double[16];
            if (gridtype == "Ggrid")
            {
                int grid4x4line = (int)matrixInfo.NrLongitudePoints;
                _4x4matrix[0] = RDzCorr[idxCOI - grid4x4line - 1];
                _4x4matrix[1] = RDzCorr[idxCOI - grid4x4line];
                _4x4matrix[2] = RDzCorr[idxCOI - grid4x4line + 1];
                _4x4matrix[3] = RDzCorr[idxCOI - grid4x4line + 2];
                _4x4matrix[4] = RDzCorr[idxCOI - 1];
                _4x4matrix[5] = RDzCorr[idxCOI];
                _4x4matrix[6] = RDzCorr[idxCOI + 1];
                _4x4matrix[7] = RDzCorr[idxCOI + 2];
                _4x4matrix[8] = RDzCorr[idxCOI + grid4x4line - 1];
                _4x4matrix[9] = RDzCorr[idxCOI + grid4x4line];
                _4x4matrix[10] = RDzCorr[idxCOI + grid4x4line + 1];
                _4x4matrix[11] = RDzCorr[idxCOI + grid4x4line + 2];
                _4x4matrix[12] = RDzCorr[idxCOI + 2 * grid4x4line - 1];
                _4x4matrix[13] = RDzCorr[idxCOI + 2 * grid4x4line];
                _4x4matrix[14] = RDzCorr[idxCOI + 2 * grid4x4line + 1];
                _4x4matrix[15] = RDzCorr[idxCOI + 2 * grid4x4line + 2];
            }
            // Any NaN in the block overwrites slot 0 with NaN, the only slot the caller checks.
            for (int point = 0; point < 16; point++)
            {
                if (double.IsNaN(_4x4matrix[point]))
                {
                    _4x4matrix[0] = double.NaN;
                }
            }
            return _4x4matrix;
        }
        /// <summary>
        /// Cubic convolution weights per axis (Keys kernel, a = −0.5): they are [0, 1, 0, 0] at
        /// offset 0 and [0, 0, 1, 0] at offset 1, and each set sums to 1. X weights run along block
        /// columns. Y weights are stored in reverse row order, with mfy[3] on the southern row.
        /// Together with the flipped ddy, this puts weight 1 on the cell's own row when the point
        /// lies on it.
        /// </summary>
        private double[] CalcMultiFactors(double ddx, double ddy)
        {
            double[] multiFactors = new double[16];
            double[] mfx = new double[4];
            double[] mfy = new double[4];

            mfx[0] = -0.5 * ddx + ddx * ddx - 0.5 * ddx * ddx * ddx;
            mfx[1] = 1 - 2.5 * ddx * ddx + 1.5 * ddx * ddx * ddx;
            mfx[2] = 0.5 * ddx + 2 * ddx * ddx - 1.5 * ddx * ddx * ddx;
            mfx[3] = -0.5 * ddx * ddx + 0.5 * ddx * ddx * ddx;

            mfy[0] = -0.5 * ddy + ddy * ddy - 0.5 * ddy * ddy * ddy;
            mfy[1] = 1 - 2.5 * ddy * ddy + 1.5 * ddy * ddy * ddy;
            mfy[2] = 0.5 * ddy + 2 * ddy * ddy - 1.5 * ddy * ddy * ddy;
            mfy[3] = -0.5 * ddy * ddy + 0.5 * ddy * ddy * ddy;

            multiFactors[12] = mfx[0] * mfy[0];
            multiFactors[8] = mfx[0] * mfy[1];
            multiFactors[4] = mfx[0] * mfy[2];
            multiFactors[0] = mfx[0] * mfy[3];
            multiFactors[13] = mfx[1] * mfy[0];
            multiFactors[9] = mfx[1] * mfy[1];
            multiFactors[5] = mfx[1] * mfy[2];
            multiFactors[1] = mfx[1] * mfy[3];
            multiFactors[14] = mfx[2] * mfy[0];
            multiFactors[10] = mfx[2] * mfy[1];
            multiFactors[6] = mfx[2] * mfy[2];
            multiFactors[2] = mfx[2] * mfy[3];
            multiFactors[15] = mfx[3] * mfy[0];
            multiFactors[11] = mfx[3] * mfy[1];
            multiFactors[7] = mfx[3] * mfy[2];
            multiFactors[3] = mfx[3] * mfy[3];

            return multiFactors;
        }
        #endregion Private Methods
    }
}
