/*
 * Converts geodetic latitude, longitude and height on the ellipsoid given by RDA and E2 into
 * Cartesian coordinates. It keeps the geocentric radius RE, the geocentric latitude RLAT in
 * radians, and normal gravity GR from the closed formula using GE and BK.
 */
using System;

namespace GridService.Grids
{
    public class RadGra
    {
        public double RE { get; set; }
        public double RLAT { get; set; }
        public double GR { get; set; }
        public RadGra(double Lat, double Lon, double Height)
        {
            double RDA = 6.3781370E06;			// semi-major axis
            double E2 = 6.69437999013E-03;	// first eccentricity squared
            double RAD = 57.29577951308232;	// 180/PI
            double GE = 9.7803253359;			// normal gravity at equator
            double BK = 1.93185265246E-03;		// factor k of formula

            double LatRAD = Lat / RAD;
            double LonRAD = Lon / RAD;
            double SL = Math.Pow(Math.Sin(LatRAD), 2);
            double NDB = RDA / Math.Sqrt(1 - E2 * SL);
            double HCP = (NDB + Height) * Math.Cos(LatRAD);
            double PX = HCP * Math.Cos(LonRAD);
            double PY = HCP * Math.Sin(LonRAD);
            double PZ = (NDB * (1 - E2) + Height) * Math.Sin(LatRAD);

            this.RE = Math.Sqrt(PX * PX + PY * PY + PZ * PZ);
            // Arctangent of Z over the equatorial distance, so RLAT stays within ±π/2.
            this.RLAT = Math.Atan(PZ / Math.Sqrt(PX * PX + PY * PY));
            this.GR = GE * (1 + BK * SL) / Math.Sqrt(1 - E2 * SL);
        }
    }
}
