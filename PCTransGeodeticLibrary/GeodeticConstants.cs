/*
 * Holds shared numeric constants for geodetic math: degree, radian and arc-second conversions,
 * fractions of Pi, fixed fractions, tolerances and two RD values. Obsolete aliases keep older
 * names compiling while steering callers to PiHalf and PiFourth.
 */
using System;

namespace PCTransGeodeticLibrary
{
    public class GeodeticConstants
    {
        public const double Million = 1e6;

        public const double ELLIPSOID_E2_TOLERANCE = 0.00000000005;

        /// <summary>
        /// A second is 4.84813681109536E-6 radians
        /// </summary>
        public const double SecondsToRad = 4.84813681109536E-6;

        /// <summary>
        /// Stored as a literal, like RA4 and RA6, which are the decimal forms of the fractions
        /// their summaries name.
        /// </summary>
        public const double OneSixth = 0.16666666666666666;

        /// <summary>
        /// 17/360
        /// </summary>
        public const double RA4 = 0.047222222222222221;

        /// <summary>
        /// 67/3024
        /// </summary>
        public const double RA6 = 0.0221560846560846550;

        public const double Pi = 3.14159265358979323846;

        /// <summary>
        /// Derived from Pi at compile time, so the fractions of Pi and both conversion factors stay
        /// consistent with it; for example, 180 times DegreesToRadians gives Pi.
        /// </summary>
        public const double PiHalf = 0.5 * Pi;

        /// <summary>
        /// Same value as PiHalf; any use raises a compiler warning naming the replacement.
        /// </summary>
        [Obsolete("Use PiHalf")]
        public const double PIHalf = PiHalf;

        public const double PiFourth = 0.25 * Pi;

        [Obsolete("Use PiFourth")]
        public const double PIFourth = PiFourth;

        [Obsolete("Use PiFourth")]
        public const double FORTPI = PiFourth;

        public const double TwoPI = 2 * Pi;

        public const double RadiansToDegrees = 180.0 / Pi;

        public const double DegreesToRadians = Pi / 180.0;

        public const double EPS10 = 1.0e-10;

        public const double NauticalMile = 1852.0; // in meters

        public const double DeltaRadTolerance = 2e-9;

        public const double InfintyTolerance = 1e-9;

        /// <summary>
        /// RD
        /// </summary>
        public const double PhiRDAmersfoort = 0.9102794890519192;

        /// <summary>
        /// RD
        /// </summary>
        public const double LabRDAmersfoort = 0.09402444252552566;
    }
}
