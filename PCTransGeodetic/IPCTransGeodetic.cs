/*
 * Declares one contract of geodetic, projection and utility calculations. Every member takes all
 * its inputs as arguments, and the interface declares no properties or shared state, so calls need
 * no set order. Most members get the reference surface as the pair axis and flattening, plus bool
 * flags that say whether angles are in radians and whether lines are loxodromes. Points, lines and
 * results pass as plain double arrays, and the signatures leave their length and order open.
 */
using System;

namespace PCTransGeodetic
{
    public interface IPCTransGeodetic
    {
        /// <summary>
        /// One radians flag covers both coordinateS and coordinateD, so the two points must use the
        /// same angle unit.
        /// </summary>
        double[] GetAzimuthDistance(double axis, double flattening, double[] coordinateS, double[] coordinateD,
            Boolean radians, Boolean loxodrome);

        /// <summary>
        /// OverRideZone is required rather than optional, so every caller must supply a value.
        /// </summary>
        int[] ZoneCmAtGeoCoordinate(double[] coordinate, Boolean radians, int OverRideZone);

        string MGRSEncode(int precision, int[] ZoneParams, double[] orgGeoInDeg, double[] coordinateTM,
            string EllipsName);

        double[] MGRSDecode(string MGRSstring);

        /// <summary>
        /// MGRSdata has the same double[] type that MGRSDecode returns, and it comes with an
        /// ellipsoid name given as a string.
        /// </summary>
        double[] MGRSDecodeP2(double[] MGRSdata, string ellipsName);

        double GetArea(double axis, double flattening, double[] coordinateS, bool radians);

        /// <summary>
        /// The distance unit is passed as a string, while Azimuth has no flag of its own and shares
        /// the single radians flag with coordinateS.
        /// </summary>
        double[] DirectGeodeticProblem(double axis, double flattening, double distance, string distanceunit,
            double Azimuth, double[] coordinateS, Boolean radians, Boolean loxodrome);

        double[] NearestAprLine(double axis, double flattening, double[] Line, double[] AprPoint,
            bool radians, bool srcLoxodrome, bool tgtLoxodrome);

        /// <summary>
        /// Here one line is given as a start point, azimuth and distance instead of an array.
        /// AZradians sets the azimuth unit separately from radians, and srcLoxodrome and
        /// tgtLoxodrome each set the line type for one side.
        /// </summary>
        double[] NearestAprAz(double axis, double flattening, double azimuth, bool AZradians, double distance,
            string distsize, double[] pointA, double[] AprPoint, bool radians,
            bool srcLoxodrome, bool tgtLoxodrome);

        double[] IntersectTwoLines(double axis, double flattening, double[] Line1, double[] Line2,
            bool radians, bool srcLoxodrome, bool tgtLoxodrome);

        double[] IntersectLineAz(double axis, double flattening, double[] Line1, double azimuth,
            bool AZradians, double distance, string distsize, double[] pointAL2,
            bool radians, bool srcLoxodrome, bool tgtLoxodrome);

        /// <summary>
        /// Each line has its own azimuth flag and distance unit string, while radians and the two
        /// loxodrome flags apply to both.
        /// </summary>
        double[] IntersectAzAz(double axis, double flattening, double azimuthL1, bool AZradiansL1,
            double distanceL1, string distsizeL1, double[] pointAL1, double azimuthL2, bool AZradiansL2,
            double distanceL2, string distsizeL2, double[] pointAL2, bool radians, 
            bool srcLoxodrome, bool tgtLoxodrome);

        /// <summary>
        /// Only one loxodrome flag is taken, and it belongs to the given line; the latitude itself
        /// has no line-type flag.
        /// </summary>
        double[] IntersectLatLine(double axis, double flattening, double[] Line, double Latitude, Boolean radians,
            Boolean srcLoxodrome);
        
        double[] IntersectLatAz(double axis, double flattening, double azimuth, bool AZradians,
            double distance, string distsize, double[] pointAL, double Latitude, bool radians,
            bool srcLoxodrome);

        double[] IntersectLonLine(double axis, double flattening, double[] Line, double Longitude, bool radians,
            bool srcLoxodrome);

        double[] IntersectLonAz(double axis, double flattening, double azimuth, bool AZradians, double distance,
            string distsize, double[] pointAL, double longitude, bool radians, bool srcLoxodrome);

        /// <summary>
        /// The circle radius has its own unit string and loxodrome flag, separate from
        /// loxodromeLine.
        /// </summary>
        double[] IntersectCircleLine(double axis, double flattening, double[] Line, bool radians, 
            bool loxodromeLine, double[] CircleCP, double circleRadius, string radiusUnit, 
            bool loxodromeCircleradius);

        double[] IntersectCircleAz(double axis, double flattening, double azimuth, bool AZradians,
            double distance, string distsize, double[] pointAL, bool radians, bool loxodromeLine,
            double[] CircleCP, double circleRadius, string radiusUnit, bool loxodromeCircleradius);

        /// <summary>
        /// Both centres come in one array under a single radians flag, while each radius has its
        /// own unit and loxodrome flag.
        /// </summary>
        double[] TwoCirclesIntersect(double axis, double flattening, double[] circlescentercoordinates, bool radians,
            double Circle1Radius, string radiusUnit1, bool loxodromeCircle1Radius, double Circle2Radius,
            string radiusUnit2, bool loxodromeCircle2Radius);

        double[] TangentToCircle(double axis, double flattening, double[] OriginPoint, bool radiansOrgPoint,
            bool TangentLineLoxodrome, double[] circlecentercoordinate, bool radiansCC,
            double circleradius, string radiusUnit, bool loxodromeRadiusType);

        double[] TangentTwoCircles(double axis, double flattening, bool TangentLineLoxodrome, 
            double[] circle1centerpoint, bool radiansCC1, double circle1radius, string radius1Unit,
            bool loxodromeRadius1Type, double[] circle2centerpoint, bool radiansCC2, double circle2radius,
            string radius2Unit, bool loxodromeRadius2Type); 

        /// <summary>
        /// Unlike most members, this takes no radians flag; inverse is the only switch.
        /// </summary>
        double[] Astronomic(double axis, double flattening, double dphi, double dlambda, double[] Heights, bool inverse);

        /// <summary>
        /// This is the only member that takes a DateTime, and it receives the model as a double
        /// array with an int epoch.
        /// </summary>
        double[] WMMMagneticValues(double[] WMModel, DateTime Date, double[] Position, int modelEpoch);

        /// <summary>
        /// This takes a file location as a Uri and an algorithm name as a string, with no geodetic
        /// parameters.
        /// </summary>
        string Digest(Uri FileToHash, string hashAlgorithm);

        double ScaleFactorUTM(double axis, double flattening, double dphi, Boolean PhiRadians,
            double UTMScaleFactor, double UTMEasting);

        /// <summary>
        /// ScaleFactorRD and ConvergenceRD are the only members here that take no surface
        /// parameters at all.
        /// </summary>
        double ScaleFactorRD(double RDx, double RDy);

        double ScaleFactorUPS(double axis, double flattening, double phi, double lab, bool plInRad,
            double deltaEasting, double deltaNorthing);

        /// <summary>
        /// This takes flattening without axis, as ConvergenceUTM also does.
        /// </summary>
        double ScaleFactorMerca(double flattening, double dphi, double PhiScaleFactor, bool PhiRadians);

        double ConvergenceUTM(double flattening, double phi, double lab, bool plInRad, double CentralMerid,
            bool CmInRad);

        double ConvergenceRD(double phi, double lab, bool plInRad);

        /// <summary>
        /// ConvergenceLambert and ConvergenceStereo return arrays, while the other scale and
        /// convergence members return a single double.
        /// </summary>
        double[] ConvergenceLambert(double axis, double flattening, double phi, double lab, double phiPar1, double phiPar2,
            bool plInRad, double CentralMerid, bool CmInRad);

        double[] ConvergenceStereo(double axis, double flattening, double phi, double lab, double phiOrg, double labOrg, 
            bool plInRad, double ScaleFactor);

        /// <summary>
        /// The result is a string rather than a bool, and position and polygon come with no radians
        /// flag.
        /// </summary>
        string Interior(double axis, double flattening, double[] position, double[] polygon);

    }
}
