/*
 * Computes geoid heights from a spherical-harmonic coefficient set stored in XML. LoadGridData,
 * run lazily by Interpolate, fills 1-based coefficient arrays in packed degree/order order, and
 * Set5 then adjusts five entries of ArrayC. For each point, geoideInPoint clamps the coordinates
 * and fills ArrayP with Legendre values and GeoideHeight with sin/cos tables. Hundu then sums the
 * series. ArrayP is instance state rewritten for every point, so each point's table is built and
 * consumed before the next point starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GridService.Grids
{
    public class EGMmatrix
    {
        #region Fields
        string df_EGMGrid = string.Empty;
        const double RAD = 57.29577951308232; // 180/PI
        private double[] ArrayT1;
        private double[] ArrayT2;
        private double[] ArrayC;
        private double[] ArrayS;
        private double[] ArrayEC;
        private double[] ArrayES;
        private double[] ArrayP;
        private bool EGMloaded = false;
        private GridInfo EGMgridInfo;
        #endregion Fields
        #region Constructors
        public EGMmatrix() { }
        #endregion Constructors
        public void SetDataPath(string path)
        {
            df_EGMGrid = path;
        }
        /// <summary>
        /// Result[0] is the height at the point. Unless OnePoint is set, Result[1] to Result[4]
        /// hold the heights 3 arcseconds south, north, west and east, in the order InterpolPoints
        /// returns them. A failed load returns -999999999 in Result[0], with the other slots left
        /// at 0.
        /// </summary>
        public double[] Interpolate(double TheX, double TheY, bool OnePoint = false)
        {
            double[] Result = new double[5];
            if (!EGMloaded)
            {
                EGMloaded = LoadGridData();
            }
            if (!EGMloaded)
            {
                Result[0] = -999999999;
                return Result;
            }

            double Height = 0;
            double gh1 = geoideInPoint(TheX, TheY, Height);
            if (!OnePoint)
            {
                double[] ghPoints = new double[4];

                double[] pt = InterpolPoints(TheX, TheY);
                // Steps through the eight coordinates as lon/lat pairs; i = 0, 2, 4 and 6 map to
                // ghPoints 0 to 3.
                for (int i = 0; i < 8; i += 2)
                {
                    ghPoints[i / 2] = geoideInPoint(pt[i], pt[i + 1], Height);
                }
                Result[0] = gh1;
                Result[1] = ghPoints[0];
                Result[2] = ghPoints[1];
                Result[3] = ghPoints[2];
                Result[4] = ghPoints[3];
            }
            else
            {
                Result[0] = gh1;
            }
            return Result;
        }
        #region Public Properties
        public GridInfo EGMMatrixInfo => this.EGMgridInfo;
        #endregion Public Properties
        #region Private Methods
        private bool LoadGridData()
        {
            bool result = false;
            System.Globalization.NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            provider.NumberDecimalDigits = 20;
            int nrVoi = 0;
            XElement rootElement = XDocument.Load(df_EGMGrid).Element("matrix");
            XElement _info = rootElement.Element("info");
            XElement _vois = rootElement.Element("vois");
            EGMgridInfo = new GridInfo(_info);
            // Packed indices start at 1 (degree 0, order 0 sits at index 1), so each array holds
            // NrPointsInGrid entries plus slot 0.
            int arraysize = EGMgridInfo.NrPointsInGrid + 1;
            ArrayT1 = new double[arraysize];
            ArrayT2 = new double[arraysize];
            ArrayC = new double[arraysize];
            ArrayS = new double[arraysize];
            ArrayEC = new double[arraysize];
            ArrayES = new double[arraysize];
            ArrayP = new double[arraysize];
            foreach (var _voi in _vois.Elements("voi"))
            {
                int index = Convert.ToInt32(_voi.Element("index").Value);
                double T1 = double.NaN;
                // An empty coefficient element reads as NaN and is stored as 0 below, so that term
                // drops out of the sums.
                if (!_voi.Element("coefficient").Element("T1").IsEmpty)
                {
                    T1 = Convert.ToDouble(_voi.Element("coefficient").Element("T1").Value, provider);
                }
                double T2 = double.NaN;
                if (!_voi.Element("coefficient").Element("T2").IsEmpty)
                {
                    T2 = Convert.ToDouble(_voi.Element("coefficient").Element("T2").Value, provider);
                }
                double C = double.NaN;
                if (!_voi.Element("potential").Element("C").IsEmpty)
                {
                    C = Convert.ToDouble(_voi.Element("potential").Element("C").Value, provider);
                }
                double S = double.NaN;
                if (!_voi.Element("potential").Element("S").IsEmpty)
                {
                    S = Convert.ToDouble(_voi.Element("potential").Element("S").Value, provider);
                }
                double EC = double.NaN;
                if (!_voi.Element("potential").Element("EC").IsEmpty)
                {
                    EC = Convert.ToDouble(_voi.Element("potential").Element("EC").Value, provider);
                }
                double ES = double.NaN;
                if (!_voi.Element("potential").Element("ES").IsEmpty)
                {
                    ES = Convert.ToDouble(_voi.Element("potential").Element("ES").Value, provider);
                }

                ArrayT1[index] = double.IsNaN(T1) ? 0 : T1;
                ArrayT2[index] = double.IsNaN(T2) ? 0 : T2;
                ArrayC[index] = double.IsNaN(C) ? 0 : C;
                ArrayS[index] = double.IsNaN(S) ? 0 : S;
                ArrayEC[index] = double.IsNaN(EC) ? 0 : EC;
                ArrayES[index] = double.IsNaN(ES) ? 0 : ES;
                // ArrayP is only a scratch table here; geoideInPoint overwrites it for each point.
                ArrayP[index] = double.NaN;

                nrVoi++;
            }
            // Set5 works on the arrays just allocated by this load, so its additions never stack
            // on values from an earlier attempt.
            Set5();
            // Equivalent to nrVoi == NrPointsInGrid, since arraysize is one larger.
            if (nrVoi + 1 == arraysize)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Adds five constants to ArrayC at the order-0 packed indices of degrees 2, 4, 6, 8 and
        /// 10; the index is n(n+1)/2 + 1, so n = 4 gives 11. Each constant is divided by
        /// sqrt(2n+1): sqrt 5, 3, sqrt 13, sqrt 17 and sqrt 21.
        /// </summary>
        private void Set5()
        {
            double[] cs = { 1.08262982131 * 1.0E-3, -2.37091120053 * 1.0E-6,
                    6.08346498882 * 1.0E-9, -1.42681087920 * 1.0E-11,
                    1.21439275882 * 1.0E-14 };
            ArrayC[4] = ArrayC[4] + cs[0] / Math.Sqrt(5);
            ArrayC[11] = ArrayC[11] + cs[1] / 3;
            ArrayC[22] = ArrayC[22] + cs[2] / Math.Sqrt(13);
            ArrayC[37] = ArrayC[37] + cs[3] / Math.Sqrt(17);
            ArrayC[56] = ArrayC[56] + cs[4] / Math.Sqrt(21);
            return;
        }
        private double geoideInPoint(double FLON, double FLAT, double Height)
        {
            int NMAX = 360;
            double DESPHERE = 91;
            int N_LEAST = NMAX + 1;
            // Keeps latitude just inside ±90 and longitude within ±180. The neighbour points from
            // InterpolPoints can fall outside these ranges, most of all near the poles, where the
            // east-west offset grows.
            if (FLAT >= 90)
            {
                FLAT = 89.99999999;
            }
            if (FLAT <= -90)
            {
                FLAT = -89.99999999;
            }
            if (FLON > 180)
            {
                FLON = 180;
            }
            if (FLON < -180)
            {
                FLON = -180;
            }

            int K = 0;
            GeoideHeight gh = new GeoideHeight();
            // RadGra gives the geocentric radius, geocentric latitude and normal gravity at the
            // point; Interpolate always passes Height 0.
            RadGra radgr = new RadGra(FLAT, FLON, Height);

            double RLATB = 0;
            if (DESPHERE != (double)FLAT)
            {
                RLATB = radgr.RLAT;
                // RLATB keeps the geocentric latitude, and RLAT becomes the colatitude handed to
                // the Legendre routine.
                radgr.RLAT = (Math.PI / 2) - radgr.RLAT;
                // For each order ml from 0 to 360, the values in gh.Rleg are copied into ArrayP at
                // packed index d(d+1)/2 + ml + 1, where d = n - 1 is the degree. For example,
                // degree 2, order 1 goes to index 5.
                for (int m = 1; m <= N_LEAST; m++)
                {
                    int ml = m - 1;

                    LegFDN fdn = new LegFDN(NMAX);

                    fdn.Legendre(ml, NMAX, K, radgr.RLAT, gh);

                    for (int n = m; n <= N_LEAST; n++)
                    {
                        int nn = ((n - 1) * (n - 1 + 1) / 2 + ml + 1);
                        ArrayP[nn] = gh.Rleg[n];
                    }
                }
            }

            double FLO = ((double)FLON) / RAD;
            // Longitude in radians, used to build the sin/cos tables up to NMAX.
            gh.DSCML(FLO, NMAX);
            return Hundu(gh, radgr, RLATB, NMAX);
        }

        /// <summary>
        /// Walks the packed arrays in the order they were filled. indx starts at 3, so the first
        /// increment lands on degree 2, order 0 (index 4); orders 1 to n follow, and degree 3
        /// starts at 7. SC sums the C/S terms and SN sums the T1/T2 terms.
        /// </summary>
        private double Hundu(GeoideHeight gh, RadGra radgr, double Latitude, int nMax)
        {
            double RDA = 6.3781370E06;			// semi-major axis
            double GM = 3.986004418E14;		// geocentric gravitational constant
            double R = (double)RDA / (double)radgr.RE;
            double C = R;
            double SN = 0;
            double SC = 0;
            int indx = 3;
            for (int n = 2; n <= nMax; n++)
            {
                // C holds (RDA/RE)^n: it starts at R and is multiplied once per degree, so n = 2
                // gives R squared.
                C = C * R;
                indx++;
                double SL = ArrayP[indx] * ArrayC[indx];
                double STT = ArrayP[indx] * ArrayT1[indx];
                for (int mp1 = 1; mp1 <= n; mp1++)
                {
                    indx++;
                    double T = ArrayT1[indx] * gh.Cosml[mp1] + ArrayT2[indx] * gh.Sinml[mp1];
                    double L = ArrayC[indx] * gh.Cosml[mp1] + ArrayS[indx] * gh.Sinml[mp1];
                    STT = STT + ArrayP[indx] * T;
                    SL = SL + ArrayP[indx] * L;

                }
                SN = SN + STT;
                SC = SC + SL * C;
            }
            // The degree-0 and degree-1 T terms (indices 1, 2 and 3) are added outside the loop,
            // because the loop begins at degree 2.
            SN = SN + ArrayT1[1] + ArrayP[2] * ArrayT1[2] + ArrayP[3] * (ArrayT1[3] * gh.Cosml[1] + ArrayT2[3] * gh.Sinml[1]);
            double Ni = SN / 100;
            double CC = 0.53;
            // The C/S sum is scaled by GM/(GR·RE), using normal gravity and geocentric radius from
            // RadGra. The scaled T sum Ni is then added and CC subtracted.
            return (SC * GM / (radgr.GR * radgr.RE)) + Ni - CC;
        }

        /// <summary>
        /// Returns four lon/lat pairs offset by 3 arcseconds: south, north, west and east. The
        /// longitude offset is divided by cos(lat) so it spans the same ground distance; at 60°
        /// latitude it becomes 6 arcseconds, and it grows without bound toward the poles.
        /// </summary>
        private double[] InterpolPoints(double Lon, double Lat)
        {
            List<double> coords = new List<double>() {
                Lon,
                Lat - (3.0 / 60 / 60),
                Lon,
                Lat + (3.0 / 60 / 60),
                Lon - (3.0 / 60 / 60) / Math.Cos(Lat / 180.0 * Math.PI),
                Lat,
                Lon + (3.0 / 60 / 60) / Math.Cos(Lat / 180.0 * Math.PI),
                Lat };
            return coords.ToArray();
        }
        #endregion Private Methods
    }
}
