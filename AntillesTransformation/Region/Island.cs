/*
 * Holds one point's coordinates in several systems and converts between them. Each conversion
 * method reads one group of properties and overwrites another, and most first set their outputs to
 * NaN. A caller therefore sets the input properties and calls methods in chain order, for example
 * LRtoUTM_IE, UTM_IEtoGEO_IE, GEO_IEto_GEO_WGS, then GEO_WGStoUTM_WGS, and the reverse for the
 * other direction. The constructor picks a per-island parameter object from the region text and
 * copies its central meridian CM and datum shift dx/dy/dz. Every method reads these copies.
 * Geographic latitudes and longitudes are kept in radians because they go straight into Math.Sin
 * and Math.Cos.
 */
using System;
using System.Linq;

namespace AntillesTransformation.Region
{
    public class Island : IIsland
    {
        /// <summary>
        /// RegioEnum sets at most one of _leeward and _windward. Both stay null for nop, and then
        /// the local-grid methods leave XIE/YIE or XLR/YLR as NaN.
        /// </summary>
        private RegionName _regio;
        private ILeewardIsland _leeward;
        private IWindwardIsland _windward;

        public RegionName Regio { get { return _regio; } }
        public ILeewardIsland Leeward { get { return _leeward; } }
        public IWindwardIsland Windward { get { return _windward; } } 

        //Leeward
        public double CM { get; set; }
        public double RE { get; set; }
        public double RN { get; set; }
        public double dx { get; set; }
        public double dy { get; set; }
        public double dz { get; set; }

        //EUREF1987
        public double XIE { get; set; }
        public double YIE { get; set; }
        //WGS 84 UTM
        public double XWGS { get; set; }
        public double YWGS { get; set; }
        //lokale x,y,z
        public double XLR { get; set; }
        public double YLR { get; set; }
        public double ZLR { get; set; }

        //geoid
        public double GEON { get; set; }
        public double hell { get; set; }

        //Geographic WGS 84
        public double LATwgs { get; set; }
        public double LONwgs { get; set; }
        public double ZWGS { get; set; }

        //Geographic EUREF87
        public double LATie { get; set; }
        public double LONie { get; set; }
        public double ZIE { get; set; }

        public double hoogte { get; set; }

        /// <summary>
        /// Everything is zeroed first and only then does RegioEnum run, so the region's CM and
        /// shifts win. For an unmatched name they stay 0.
        /// </summary>
        public Island(string region)
        {
            //default waarde
            this.XIE =
            this.YIE =
            this.XWGS =
            this.YWGS =
            this.XLR =
            this.YLR =
            this.ZLR =
            this.CM =
            this.RE =
            this.RN =
            this.dx =
            this.dy =
            this.dz =
            this.GEON =
            this.hell =
            this.LATwgs =
            this.LONwgs =
            this.ZWGS =
            this.LATie =
            this.LATie =
            this.ZIE =
            this.hoogte =
                0;

            _regio = RegioEnum(region);
        }

        private RegionName RegioEnum(string region)
        {
            // Upper-casing makes the match case-insensitive. A null region throws
            // NullReferenceException here.
            string regio = region.ToUpper();
            RegionName result = RegionName.nop;
            _leeward = null;
            _windward = null;
            // The first matching substring wins, in the order ARU, BON, CUR, EUST, MAART, SAB. For
            // example, "Sint Maarten" becomes "SINT MAARTEN", which contains MAART.
            if (regio.Contains("ARU"))
            {
                result = RegionName.Aruba;
                _leeward = new Aruba();
            }
            else if (regio.Contains("BON"))
            {
                result = RegionName.Bonaire;
                _leeward = new Bonaire();
            }
            else if (regio.Contains("CUR"))
            {
                result = RegionName.Curacao;
                _leeward = new Curacao();
            }
            else if (regio.Contains("EUST"))
            {
                result = RegionName.steustatius;
                _windward = new StEustatius();
            }
            else if (regio.Contains("MAART"))
            {
                result = RegionName.stmaarten;
                _windward = new StMaarten();
            }
            else if (regio.Contains("SAB"))
            {
                result = RegionName.Saba;
                _windward = new Saba();
            }

            // The Windward classes are newly built here with UseOldxyz false, so the copied shifts
            // are their _dx/_dy/_dz set. Changing UseOldxyz later does not reach these copies.
            if (_leeward != null)
            {
                this.CM = _leeward.CM;
                this.dx = _leeward.dx;
                this.dy = _leeward.dy;
                this.dz = _leeward.dz;
            }
            else if (_windward != null)
            {
                this.CM = _windward.CM;
                this.dx = _windward.dx;
                this.dy = _windward.dy;
                this.dz = _windward.dz;
            }

            return result;
        }

        /// <summary>
        /// Universal Transverse Mercator Intersecta naar Geografisch Intersecta
        /// </summary>
        public void UTM_IEtoGEO_IE()
        {
            LATie = double.NaN;
            LONie = double.NaN;
            double rad = 0.01745329252;
            double g = 0.00672267002233;
            double h = 0.006768170197;
            // The northing scaled to an angle is the first guess at the footpoint latitude.
            double phi0 = YIE * 9.001541619e-6 * rad;
            double phi1 = phi0;
            double phi2 = phi0;
            // Fixed-point iteration on the meridian-arc series stops once two estimates differ by
            // at most 1e-10 rad.
            do
            {
                phi1 = phi2;
                phi2 = phi0 + Math.Sin(phi1 + phi1) * 0.00252950826
                    - Math.Sin(4 * phi1) * 2.666006890e-6
                    + Math.Sin(6 * phi1) * 3.49672459173e-9;
            } while (Math.Abs(phi2 - phi1) > 1e-10);
            phi1 = phi2;
            double si = Math.Sin(phi1);
            double co = Math.Cos(phi1);
            // XIE is measured from 500000, the same offset GEO_IEtoUTM_IE adds, so rn is the
            // scaled distance from the central meridian.
            double rn = (XIE - 500000) * Math.Sqrt(1 - g * (si * si)) * 1.568421614e-7;
            double r1 = rn * rn;
            double nu2 = h * (co * co);
            double co1 = 1 / co;
            double t2 = si * si * (co1 * co1);
            // Series correction from the footpoint latitude down to the point's latitude. co1
            // grows without bound near the poles.
            LATie = phi1 - 0.5 * co1 * r1 * si * (1 + nu2 - r1 * (0.416666666667 + 0.25 * t2 + nu2 - r1 * (0.169444444444 + t2 * (0.25 + 0.125 * t2))));
            // The angular offset from the central meridian is added to CM, which is converted with
            // the same rad factor used in GEO_IEtoUTM_IE.
            LONie = co1 * rn * (1 - r1 / 6 * (1 + t2 + t2 + nu2 - r1 * (0.25 + t2 * (1.4 + 1.2 * t2)))) + CM * rad;

        }

        /// <summary>
        /// Geografisch Intersecta naar Universal Transverse Mercator Intersecta
        /// </summary>
        public void GEO_IEtoUTM_IE()
        {
            YIE = double.NaN;
            XIE = double.NaN;
            double rad = 0.01745329252;

            double si = Math.Sin(LATie);
            double co = Math.Cos(LATie);
            double co2 = co * co;
            double t = (si * si) / co2;
            double t2 = t * t;
            double nn = 6378388 / Math.Sqrt(1 - 0.00672267002 * (si * si));
            // This local dy hides the datum-shift property dy. Here it is the longitude difference
            // from the central meridian.
            double dy = LONie - CM * rad;
            double dy2 = dy * dy;
            // Meridian-arc series for LATie times the 0.9996 scale gives the northing before the
            // longitude-dependent terms are added.
            double yIE = 0.9996 * (6367654.5 * LATie - 16107.03468 * Math.Sin(LATie + LATie) + 16.9762108 * Math.Sin(4 * LATie) - 0.022265934 * Math.Sin(6 * LATie));
            double d1 = nn * co * dy * 0.9996;
            double d2 = co2 * dy2 * 0.1666666667;
            double d3 = 0.5 * d1 * dy * si;
            double te1 = 5 - t + 0.0609135318 * co2;
            double te2 = 61 - 58 * t + t2;

            double tem = 1 - t + 0.0067681702 * co2;
            double tem2 = 5 - 18 * t + t2;

            double yIEnew = yIE + d3 * (1 + d2 * (0.5 * te1 + 0.1 * d2 * te2));
            // Adding 500000 mirrors the subtraction in UTM_IEtoGEO_IE, so the two methods
            // round-trip.
            double xIEnew = d1 * (1 + d2 * (tem + 0.3 * d2 * tem2)) + 500000;

            YIE = yIEnew;
            XIE = xIEnew;

        }

        /// <summary>
        /// Van Geografisch IE naar geografisch WGS84 (met ellipsoide hoogte)
        /// </summary>
        public void GEO_IEto_GEO_WGS()
        {
            LONwgs = double.NaN;
            LATwgs = double.NaN;
            ZWGS = double.NaN;

            #region constanten
            double E2WGS = 0.00672267002233;
            double ASIE = 6378388;   //Intersecta
            double AWGS = 6378137;   //WGS84
            double vE2WGS = E2WGS;
            double vE2WGSacc = 0.006694380086;
            double DP1 = ZIE;
            #endregion

            // vN, the radius of curvature on the Intersecta ellipsoid, turns latitude, longitude
            // and height ZIE into geocentric X, Y and Z.
            double vN = ASIE / Math.Sqrt(1 - vE2WGS * Math.Sin(LATie) * Math.Sin(LATie));
            // Adding dx/dy/dz moves the geocentric point into WGS84. GEO_WGStoGEO_IE subtracts the
            // same shift.
            double vX = (vN + DP1) * Math.Cos(LATie) * Math.Cos(LONie) + dx;
            double vY = (vN + DP1) * Math.Cos(LATie) * Math.Sin(LONie) + dy;
            // vE2WGS is paired with ASIE and has the same value as E2IE in GEO_WGStoGEO_IE.
            double vZ = (vN - vE2WGS * vN + DP1) * Math.Sin(LATie) + dz;

            double e2prime = vE2WGSacc / (1 - vE2WGSacc);
            double p = Math.Sqrt(vX * vX + vY * vY);
            // mu is an approximate parametric latitude, used in the closed-form step back from
            // geocentric to geodetic coordinates on the WGS84 ellipsoid.
            double mu = Math.Atan2(vZ * AWGS, p * AWGS * Math.Sqrt(1 - vE2WGSacc));
            LONwgs = Math.Atan2(vY, vX);
            LATwgs = Math.Atan2((vZ + e2prime * (AWGS * Math.Sqrt(1 - vE2WGSacc)) * Math.Sin(mu) * Math.Sin(mu) * Math.Sin(mu))
                , p - vE2WGSacc * AWGS * Math.Cos(mu) * Math.Cos(mu) * Math.Cos(mu));

            // A latitude below -π/2 is folded back into range by adding π.
            if (LATwgs < -Math.PI / 2)
                LATwgs += Math.PI;

            double N = AWGS / Math.Sqrt(1 - vE2WGSacc * Math.Sin(LATwgs) * Math.Sin(LATwgs));
            // The ellipsoidal height is the horizontal distance over cos(latitude) minus N. For
            // the same reason as above, it degrades near the poles.
            ZWGS = p / Math.Cos(LATwgs) - N;

        }

        /// <summary>
        /// Van Geografisch WGS84 (met ellipsoide hoogte) naar Geografisch IE
        /// </summary>
        public void GEO_WGStoGEO_IE()
        {
            LONie = double.NaN;
            LATie = double.NaN;
            ZIE = double.NaN;

            #region constanten
            double AIE = 6378388;   //Intersecta
            double AWGS = 6378137;   //WGS84
            double E2IE = 0.00672267002233;

            double vE2WGSacc = 0.006694380086;
            double vZWGS = ZWGS;
            #endregion

            double vN = AWGS / Math.Sqrt(1 - vE2WGSacc * Math.Sin(LATwgs) * Math.Sin(LATwgs));
            // The shift is subtracted here, so this method undoes GEO_IEto_GEO_WGS up to the error
            // of the closed-form latitude step.
            double vX = (vN + vZWGS) * Math.Cos(LATwgs) * Math.Cos(LONwgs) - dx;
            double vY = (vN + vZWGS) * Math.Cos(LATwgs) * Math.Sin(LONwgs) - dy;
            double vZ = (vN - vE2WGSacc * vN + vZWGS) * Math.Sin(LATwgs) - dz;

            double e2prime = E2IE / (1 - E2IE);
            double p = Math.Sqrt(vX * vX + vY * vY);
            double mu = Math.Atan2(vZ * AIE, p * AIE * Math.Sqrt(1 - E2IE));
            LONie = Math.Atan2(vY, vX);
            LATie = Math.Atan2((vZ + e2prime * (AIE * Math.Sqrt(1 - E2IE)) * Math.Sin(mu) * Math.Sin(mu) * Math.Sin(mu))
                , p - E2IE * AIE * Math.Cos(mu) * Math.Cos(mu) * Math.Cos(mu));

            if (LATie < -Math.PI / 2)
                LATie += Math.PI;

            double N = AIE / Math.Sqrt(1 - E2IE * Math.Sin(LATie) * Math.Sin(LATie));
            ZIE = p / Math.Cos(LATie) - N;
        }

        /// <summary>
        /// Bilinear estimate of a height from four corner values at two longitudes and two
        /// latitudes, all in radians. Factors are not limited to 0..1, so points outside the
        /// corners are extrapolated linearly.
        /// </summary>
        public double geoidh(double LON, double LAT)
        {
            // Adding 2π moves a negative (western) longitude into the same range as pi00 and pi10.
            double pi = LON + 2 * Math.PI;
            double radlat = LAT;

            double h00 = -11, h10 = -41, h01 = -45, h11 = -48;
            double pi00 = 5.235987755982989, pi10 = 5.061454830783555, lat00 = 0.17453292519943295, lat01 = 0.3490658503988659;

            double h0 = h00;
            double hpi = h10 - h00;
            double hlat = h01 - h00;
            double hplatmix = h11 + h00 - h10 - h01;

            Double pifact = (pi - pi10) / (pi00 - pi10);
            Double latfact = (radlat - lat00) / (lat01 - lat00);

            // Worked example: at pi = pi10 and LAT = lat00 both factors are 0, giving h00 = -11.
            // At pi = pi00 and lat00, pifact is 1, giving h00 + (h10 - h00) = -41.
            double hret = h0 + (hpi * pifact) + (hlat * latfact) + (hplatmix * pifact * latfact);

            return hret;
        }

        /// <summary>
        /// Van Geografisch WGS84 naar Universal Transverse Merkator
        /// </summary>
        public void GEO_WGStoUTM_WGS()
        {
            YWGS =
                XWGS = double.NaN;

            double rad = 0.01745329252;
            double AWGS = 6378137;
            // Eccentricity squared comes from the two semi-axes as (a² - b²) / a². B17028074 is
            // then the second eccentricity squared used in tem.
            double E2WGS = (Math.Pow(AWGS, 2) - Math.Pow(6356752.3141, 2)) / Math.Pow(AWGS, 2);
            double B17028074 = E2WGS / (1 - E2WGS);
            double C16038086 = 6367449.14581;
            double D1604750 = 16038.50869;
            double E1684123 = 16.83261321;
            double F16220 = 0.021984374;

            double si = Math.Sin(LATwgs);
            double co = Math.Cos(LATwgs);
            double co2 = co * co;
            double t = (si * si) / co2;
            double t2 = t * t;
            double nn = AWGS / Math.Sqrt(1 - E2WGS * si * si);
            // This local dy is again the longitude offset from CM and hides the datum-shift
            // property.
            double dy = LONwgs - CM * rad;
            double dy2 = dy * dy;

            double yIE = 0.9996 * (C16038086 * LATwgs
                                    - D1604750 * Math.Sin(LATwgs + LATwgs)
                                    + E1684123 * Math.Sin(4 * LATwgs)
                                    - F16220 * Math.Sin(6 * LATwgs));

            double d1 = nn * co * dy * 0.9996;
            double d2 = co2 * dy2 / 6;

            double d3 = 0.5 * d1 * dy * si;

            double te1 = 5 - t + 0.060654905 * co2;
            double te2 = 61 - 58 * t + t2;

            double tem = 1 - t + B17028074 * co2;
            double tem2 = 5 - 18 * t + t2;

            // Same series as GEO_IEtoUTM_IE, only with WGS84 coefficients.
            double dyWGS = yIE + d3 * (1 + d2 * (0.5 * te1 + 0.1 * d2 * te2)); // y-coordinate UTM

            double dxWGS = d1 * (1 + d2 * (tem + 0.3 * d2 * tem2)) + 500000; // x-coordinate UTM

            YWGS = dyWGS;
            XWGS = dxWGS;
        }

        /// <summary>
        /// Van Universal Transverse Merkator naar Geografisch WGS84 (coördinaten uit Map/GPS )
        /// </summary>
        public void UTM_WGStoGEO_WGS()
        {
            LATwgs =
                LONwgs = double.NaN;
            double rad = 0.01745329252;
            double AWGS = 6378137;

            double B1 = (Math.Pow(AWGS, 2) - Math.Pow(6356752.3141, 2)) / Math.Pow(AWGS, 2);
            double B17 = B1 / (1 - B1);
            double C1 = 6367449.14581;
            double D160 = 16038.50869;
            double E168 = 16.83261321;
            double F1622 = 0.021984374;

            // av is the rectifying first guess, found by dividing northing by the scaled arc
            // coefficient, and then refined like phi0 in UTM_IEtoGEO_IE.
            double av = YWGS / (0.9996 * C1);
            double phi = av;


            double phi2 = av;
            double phi1;
            do
            {
                phi1 = phi2;
                phi2 = av + Math.Sin(phi1 + phi1) * D160 / C1 - Math.Sin(4 * phi1) * E168 / C1 + Math.Sin(6 * phi1) * F1622 / C1;
            } while (Math.Abs(phi2 - phi1) > 1e-10);
            phi1 = phi2;

            double si = Math.Sin(phi1);
            double co = Math.Cos(phi1);
            // The easting relative to 500000 is scaled by the WGS84 radius term and 0.9996,
            // mirroring GEO_WGStoUTM_WGS.
            double rn = (XWGS - 500000) * Math.Sqrt(1 - B1 * si * si) / (AWGS * 0.9996);
            double r1 = rn * rn;
            double nu2 = B17 * (co * co);
            double co1 = 1 / co;
            double t2 = si * si * (co1 * co1);
            phi = phi1 - 0.5 * co1 * r1 * si * (1 + nu2 - r1 * (0.416666666667 + 0.25 * t2 + nu2 - r1 * (0.16944444444444445 + t2 * (0.25 + 0.125 * t2))));

            LONwgs = co1 * rn * (1 - r1 / 6 * (1 + t2 + t2 + nu2 - r1 * (0.25 + t2 * (1.4 + 1.2 * t2)))) + CM * rad;

            LATwgs = phi;

        }

        /// <summary>
        /// Van lokale coördinaten naar Universal Transverse Mercator Intersecta
        /// </summary>
        public void LRtoUTM_IE()
        {
            XIE = double.NaN;
            YIE = double.NaN;

            // Only one of Windward and Leeward is ever set, so the check order does not change the
            // result.
            if (Windward != null)
            {
                var wi = (IWindwardIsland)Windward;
                // A NaN DP1X selects the rotate-and-scale mapping. A real value selects the
                // two-point mapping.
                if (double.IsNaN(wi.DP1X))
                {
                    // Xshift/Yshift are added before rotating about X0/Y0 and are subtracted back
                    // in UTM_IEtoLR.
                    double x = this.XLR + wi.Xshift;
                    double y = this.YLR + wi.Yshift;
                    YIE = wi.RK * ((y - wi.Y0) * Math.Cos(wi.TAU) - (x - wi.X0) * Math.Sin(wi.TAU)) + wi.RN0;
                    XIE = wi.RK * ((y - wi.Y0) * Math.Sin(wi.TAU) + (x - wi.X0) * Math.Cos(wi.TAU)) + wi.RE0;
                }
                else
                {
                    // Via twee punten
                    double x1 = XLR - wi.X0;
                    double y1 = YLR - wi.Y0;

                    // P is the squared local distance from origin to DP1. K and T are the
                    // scale-cosine and scale-sine of a similarity transform. Tracing the formulas,
                    // local (X0,Y0) maps to (RE0,RN0) and (DP1X,DP1Y) maps exactly to (DP1E,DP1N).
                    double P = (wi.DP1X - wi.X0) * (wi.DP1X - wi.X0) + (wi.DP1Y - wi.Y0) * (wi.DP1Y - wi.Y0);
                    double K = ((wi.DP1X - wi.X0) * (wi.DP1E - wi.RE0) + (wi.DP1Y - wi.Y0) * (wi.DP1N - wi.RN0)) / P;
                    double T = ((wi.DP1X - wi.X0) * (wi.DP1N - wi.RN0) - (wi.DP1Y - wi.Y0) * (wi.DP1E - wi.RE0)) / P;

                    XIE = K * x1 - T * y1 + wi.RE0;
                    YIE = T * x1 + K * y1 + wi.RN0;
                }
            }
            else if (Leeward != null)
            {
                var le = (ILeewardIsland)Leeward;
                double DXLR = XLR - le.XP0;
                double DYLR = YLR - le.YP0;
                // The bearing is measured from the +Y axis (Atan2 of dx over dy) and then moved
                // into 0..2π.
                double A1 = Math.Atan2(DXLR, DYLR); if (A1 < 0) A1 += 2 * Math.PI;
                double A1Q = Math.Sqrt(DXLR * DXLR + DYLR * DYLR);
                // The first-order term scales by R1K0 and turns the bearing by Q1.
                double A1R1 = le.R1K0 * A1Q * Math.Cos(A1 + le.Q1);
                // The second-order term grows with distance squared and uses the doubled bearing
                // plus Q2.
                double A1R2 = le.R2K2 * A1Q * A1Q * Math.Cos(le.Q2 + A1 + A1);
                YIE = A1R1 + A1R2 + le.DN0;
                A1R1 = le.R1K0 * A1Q * Math.Sin(A1 + le.Q1);
                A1R2 = le.R2K2 * A1Q * A1Q * Math.Sin(le.Q2 + A1 + A1);
                XIE = A1R1 + A1R2 + le.DE0;
            }
        }

        /// <summary>
        /// Van Universal Transverse Mercator Intersecta naar lokale coördinaten
        /// </summary>
        public void UTM_IEtoLR()
        {
            XLR = double.NaN;
            YLR = double.NaN;

            if (Windward != null)
            {
                var wi = (IWindwardIsland)Windward;
                if (double.IsNaN(wi.DP1X))
                {
                    // This undoes the scale and then the rotation by TAU. Tracing it through, YLR
                    // comes back to the value that went into LRtoUTM_IE.
                    double x1 = (XIE - wi.RE0) / wi.RK;
                    double y1 = (YIE - wi.RN0) / wi.RK;
                    YLR = x1 * Math.Sin(wi.TAU) + y1 * Math.Cos(wi.TAU) + wi.Y0 - wi.Yshift;
                    XLR = x1 * Math.Cos(wi.TAU) - y1 * Math.Sin(wi.TAU) + wi.X0 - wi.Xshift;
                }
                else
                {
                    // Via twee punten
                    double x1 = XIE - wi.RE0;
                    double y1 = YIE - wi.RN0;
                    // In the inverse, P is the squared UTM distance from (RE0,RN0) to (DP1E,DP1N).
                    // (DP1E,DP1N) therefore maps back to (DP1X,DP1Y), and (RE0,RN0) maps to
                    // (X0,Y0).
                    double P = (wi.DP1E - wi.RE0) * (wi.DP1E - wi.RE0) + (wi.DP1N - wi.RN0) * (wi.DP1N - wi.RN0);
                    double K = ((wi.DP1X - wi.X0) * (wi.DP1E - wi.RE0) + (wi.DP1N - wi.RN0) * (wi.DP1Y - wi.Y0)) / P;
                    double T = (-(wi.DP1X - wi.X0) * (wi.DP1N - wi.RN0) + (wi.DP1E - wi.RE0) * (wi.DP1Y - wi.Y0)) / P;

                    XLR = K * x1 - T * y1 + wi.X0;
                    YLR = T * x1 + K * y1 + wi.Y0;

                }
            }
            else if (Leeward != null)
            {
                var le = (ILeewardIsland)Leeward;
                double DRE = XIE - le.DE0;
                double DRN = YIE - le.DN0;
                // The UTM offset from DE0/DN0 gets the same 0..2π bearing convention as in
                // LRtoUTM_IE.
                double R2A = Math.Atan2(DRE, DRN); if (R2A < 0) R2A += 2 * Math.PI;
                double R2Q = Math.Sqrt(DRE * DRE + DRN * DRN);
                // The quadratic term is evaluated with the UTM-side offset and removed before the
                // first-order step is undone.
                double T0 = le.R2K2 * R2Q * R2Q * Math.Cos(le.Q2 + R2A + R2A);
                double T2 = le.R2K2 * R2Q * R2Q * Math.Sin(le.Q2 + R2A + R2A);
                // This writes the RE and RN properties as intermediate results, so callers see
                // them change.
                RE = (DRE - T2) / le.R1K0;
                RN = (DRN - T0) / le.R1K0;
                double V1 = Math.Atan2(RE, RN); if (V1 < 0) V1 += 2 * Math.PI;
                double VQ = Math.Sqrt(RE * RE + RN * RN);
                // Removing Q1 reverses the first-order rotation. The sine and cosine of the
                // bearing then rebuild local x and y about XP0/YP0.
                double VQV1 = V1 - le.Q1;
                XLR = VQ * Math.Sin(VQV1) + le.XP0;
                YLR = VQ * Math.Cos(VQV1) + le.YP0;

            }
        }
    }
}
