/*
 * Wraps the geodetic library in flat calls that take arrays of doubles, flags and unit strings,
 * and return arrays of doubles or strings. Most methods build GeoPoint, GeoLine, GeoCircle,
 * GeoPolygon or MGRSLetters objects, give each point the caller's axis and flattening through
 * setEllips, and return whatever the library object computes. The methods that work from an
 * azimuth first call DirectGeodeticProblem to get a second point, then treat the pair as an
 * ordinary two-point line. The class holds no fields, so calls share no state and can come in any
 * order. The projection scale and convergence methods are closed formulas written out inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCTransGeodeticLibrary;
using PCTransGeodeticLibrary.PLC;
using Math = System.Math;

namespace PCTransGeodetic
{
    /// <summary>
    /// Coordinate arrays are read as longitude at index 0 and latitude at index 1, with the third
    /// value carried along. ZoneCmAtGeoCoordinate takes its zone from index 0, and the Lat and Lon
    /// intersection methods place their single value at index 1 and index 0.
    /// </summary>
    public class PCTransGeodetic : IPCTransGeodetic
    {
        /// <summary>
        /// Both endpoints get the same ellipsoid before the GeoLine is built. The radians flag sets
        /// the unit of the input coordinates and is also passed on for the output, and loxodrome
        /// chooses a rhumb-line result over a geodesic one.
        /// </summary>
        public double[] GetAzimuthDistance(double axis, double flattening, double[] SourceCoordinate, double[] DestinationCoordinate, bool radians, bool loxodrome)
        {
            GeoPoint P1 = new GeoPoint(SourceCoordinate, radians);
            P1.setEllips(axis, flattening);
            GeoPoint P2 = new GeoPoint(DestinationCoordinate, radians);
            P2.setEllips(axis, flattening);
            GeoLine Q1 = new GeoLine(P1, P2);
            return Q1.AzimuthDistance(radians, loxodrome);
        }
        /// <summary>
        /// Returns four ints: zone number, central meridian in whole degrees, hemisphere code and a
        /// UTM/UPS flag. The zone comes from the longitude, then the high-latitude exceptions, then
        /// an optional caller override.
        /// </summary>
        public int[] ZoneCmAtGeoCoordinate(double[] coordinate, bool radians, int OverRideZone)
        {
            int[] UtmZone = new int[4]; // 0-Zoneno; 1-centralmeridiaan; 2-(0=north,10=south); 3-0 = Normal Tm; 1 = UPS 
            // Every threshold below is in degrees, so radian input is converted first.
            double[] coordInDeg = radians ? GeodeticFunctions.RtD(coordinate) : coordinate;
            // A NaN longitude returns the array untouched, all zeros, which reads as zone 0,
            // meridian 0, north, UTM.
            if (Double.IsNaN(coordInDeg[0]))
                return UtmZone;
            // The cast truncates toward zero, so a longitude such as -0.5 takes the else branch.
            // Worked example for -3: -3/-6 - 31 = -30.5, truncated to -30, absolute value 30.
            if ((int)coordInDeg[0] < 0)
            {
                UtmZone[0] = Math.Abs((int)(coordInDeg[0] / (-6) - 31.0));
            }
            else
            {
                // Worked example: longitude 5 gives 31 + 0.833 = 31.833, truncated to 31.
                // Longitude 179.9 gives 60.98, which becomes 60.
                UtmZone[0] = (int)(31.0 + coordInDeg[0] / 6);
            }
            // Longitude exactly 180 gives 31 + 30 = 61, which wraps to zone 1.
            if (UtmZone[0] > 60)
                UtmZone[0] = 1;

            // Latitude 56 to 64 with longitude 3 to 12 is forced into zone 32, whatever the plain
            // rule gave.
            if (coordInDeg[1] >= 56 && coordInDeg[1] < 64 && coordInDeg[0] >= 3 && coordInDeg[0] < 12)
                UtmZone[0] = 32;
            // From latitude 72 northward, longitudes 0 to 42 are regrouped into zones 31, 33, 35
            // and 37 only. These checks run after the plain rule, so they replace its result.
            if (coordInDeg[1] >= 72 && coordInDeg[0] >= 0 && coordInDeg[0] < 9)
                UtmZone[0] = 31;
            if (coordInDeg[1] >= 72 && coordInDeg[0] >= 9 && coordInDeg[0] < 21)
                UtmZone[0] = 33;
            if (coordInDeg[1] >= 72 && coordInDeg[0] >= 21 && coordInDeg[0] < 33)
                UtmZone[0] = 35;
            if (coordInDeg[1] >= 72 && coordInDeg[0] >= 33 && coordInDeg[0] < 42)
                UtmZone[0] = 37;

            // An override is applied only if it equals the computed zone, is one zone away, or is
            // the 1/60 wrap. Any other value is ignored without error. Example: computed 31
            // accepts 30 or 32 but ignores 34. It runs after the exceptions, so it can also shift
            // a forced zone.
            if (OverRideZone != 0)
                if ((UtmZone[0] == 1 && OverRideZone == 60) || (UtmZone[0] == 60 && OverRideZone == 1) || ((OverRideZone >= UtmZone[0] - 1) && (OverRideZone <= UtmZone[0] + 1)))
                    UtmZone[0] = OverRideZone;
            // Both branches work out to 6*zone - 183. Zone 31 gives 3, zone 30 gives -3, zone 1
            // gives -177. Because this runs after the override, the meridian follows the chosen
            // zone.
            if (UtmZone[0] >= 31)
                UtmZone[1] = 6 * UtmZone[0] - 183;
            else
                UtmZone[1] = -177 + 6 * (UtmZone[0] - 1); //    (zoneno zone cm)  1 -177 2 -171 3 -165 4 -159  ... 
            UtmZone[2] = 0;  //northern 
            // Latitude exactly 0 counts as northern, code 0.
            if (coordInDeg[1] < 0) UtmZone[2] = 10; // southern

            // UTM applies only strictly between -80 and 84. A latitude of exactly 84 or -80 is
            // flagged UPS.
            UtmZone[3] = 1;
            if (coordInDeg[1] > -80 && coordInDeg[1] < 84)
                UtmZone[3] = 0;	// Pick UPS or UTM

            return UtmZone;
        }
        /// <summary>
        /// ZoneParams is expected in the layout ZoneCmAtGeoCoordinate returns. coordinateTM holds
        /// easting and northing, and orgGeoInDeg holds the latitude in degrees at index 1, which is
        /// used only in the UTM branch.
        /// </summary>
        public string MGRSEncode(int precision, int[] ZoneParams, double[] orgGeoInDeg, double[] coordinateTM, string EllipsName)
        {
            string MGRS = string.Empty;	// return String

            double e, esub, nsub;

            // e is the grid step for the requested precision: precision 5 gives 1, precision 3
            // gives 100, precision 0 gives 100000. Both coordinates are divided by e, rounded with
            // Round_MGRS and scaled back, so they land on multiples of e.
            e = Math.Pow(10.0, 5 - precision);                     // Round numbers to given precision
            esub = GeodeticFunctions.Round_MGRS(coordinateTM[0] / e) * e;
            nsub = GeodeticFunctions.Round_MGRS(coordinateTM[1] / e) * e;

            MGRSLetters Mgrs = null;
            // Hemisphere code 10, as set for southern latitudes, makes ns true.
            bool ns = ZoneParams[2] == 10 ? true : false;
            // The UPS branch uses only the rounded coordinates and the hemisphere. The zone number
            // and ellipsoid name are not passed there.
            if (ZoneParams[3] != 0)
            {
                Mgrs = new MGRSLetters(esub, nsub, ns);
                Mgrs.SetLettersUPS();
            }
            else
            {
                // The UTM letter object is built from zone and ellipsoid name. Eas and Nor are
                // assigned before the band and letter calls, as the UPS branch supplies them
                // through its constructor.
                Mgrs = new MGRSLetters(ZoneParams[0], EllipsName);
                Mgrs.Eas = esub;
                Mgrs.Nor = nsub;
                // The band takes the latitude in radians, so the degree value is converted here.
                Mgrs.GetUTMBand(GeodeticFunctions.DtR(orgGeoInDeg[1]));
                Mgrs.SetLettersUTM();
            }

            // The same precision used for rounding decides how many digits the string carries.
            MGRS = Mgrs.ToMGRSString(precision);
            return MGRS;
        }
        /// <summary>
        /// Parses an MGRS string and returns nine values: UPS flag, zone, easting, northing,
        /// central meridian, band, then the second, third and first letter codes, all as doubles.
        /// </summary>
        public double[] MGRSDecode(string MGRSstring)
        {
            double[] resultMGRS = new double[9];
           
            MGRSLetters Mgrs = new MGRSLetters(MGRSstring);
            resultMGRS[0] = Mgrs.useUPS;
            resultMGRS[1] = Mgrs.Zone;
            resultMGRS[2] = Mgrs.Eas;
            resultMGRS[3] = Mgrs.Nor;
            resultMGRS[4] = Mgrs.GetCMofZone();
            resultMGRS[5] = Mgrs.Band;
            resultMGRS[6] = Mgrs.Letter2;
            resultMGRS[7] = Mgrs.Letter3;
            resultMGRS[8] = Mgrs.Letter1;

            return resultMGRS;
        }

        /// <summary>
        /// Rebuilds grid coordinates from a nine-value array. It reads the UPS flag at 0, zone at
        /// 1, offsets at 2 and 3, starting easting and northing at 4 and 5, and letter codes at 6,
        /// 7 and 8.
        /// </summary>
        public double[] MGRSDecodeP2(double[] MGRSdata, string ellipsName)
        {
            double[] result = new double[6];
            MGRSLetters Mgrs = null;
            // Any nonzero value at index 0 selects UPS.
            int useupsTemp = MGRSdata[0] == 0 ? 0 : 1;
            if (useupsTemp != 0)
            {
                // The UPS object is built from the code at index 8, the same slot later assigned
                // to Letter1.
                Mgrs = new MGRSLetters((int)MGRSdata[8]);
            }
            else
            {
                 Mgrs = new MGRSLetters((int)MGRSdata[1],ellipsName);
            }
            
            // Eas, Nor and the three letters must be set before GetLettersUPS or GetLettersUTM
            // runs, since those calls work on the object's current state.
            Mgrs.Eas = MGRSdata[4];
            Mgrs.Nor = MGRSdata[5];
            Mgrs.Letter2 = (int)MGRSdata[6];
            Mgrs.Letter3 = (int)MGRSdata[7];
            Mgrs.Letter1 = (int)MGRSdata[8];
            if (useupsTemp != 0)
                Mgrs.GetLettersUPS();
            else
                Mgrs.GetLettersUTM();
            // The offsets at indices 2 and 3 are added after the letter call, so they apply to
            // whatever Eas and Nor hold once the letters are resolved.
            Mgrs.Eas += MGRSdata[2];
            Mgrs.Nor += MGRSdata[3];
            // Index 0 is copied from the input unchanged. Index 5 of the six-value result is never
            // assigned and stays 0.
            result[0] = MGRSdata[0];
            result[1] = Mgrs.Zone;
            result[2] = Mgrs.Eas;
            result[3] = Mgrs.Nor;
            result[4] = Mgrs.GetCMofZone();

            return result;
        }
        /// <summary>
        /// coordinateS is a flat list of triplets with latitude first, longitude second and a third
        /// value. Each triplet is reordered to longitude, latitude, third before it becomes a
        /// point.
        /// </summary>
        public double GetArea(double axis, double flattening, double[] coordinateS, bool radians)
        {
            // Two fixed points built from constants in degrees, each given the same ellipsoid, are
            // passed to AreaSize along with the ellipsoid and the polygon.
            GeoPoint p1 = new GeoPoint(29.5, 0.0, 0.0, false);
            p1.setEllips(axis, flattening);
           
            GeoPoint p2 = new GeoPoint(45.5, 0.0, 0.0, false);
           p2.setEllips(axis, flattening);

            ellipsoid ellips = new ellipsoid(axis, flattening);
            List<GeoPoint> polygonL = new List<GeoPoint>();

            // The step of 3 means the length must be a multiple of 3, or the last partial triplet
            // indexes past the end. An empty array passes an empty polygon to AreaSize.
            for (int i = 0; i < coordinateS.Length; i = i + 3)
            {
                double[] KoorInRad = new double[]{0,0,0};
                if (!radians)
                {
                    // Degree input is swapped and converted to radians in one step. Radian input
                    // is only swapped below.
                    KoorInRad = GeodeticFunctions.DtR(new double[] { coordinateS[i + 1], coordinateS[i], coordinateS[i + 2] });
                }
                else
                {
                    KoorInRad[0] = coordinateS[i + 1];
                    KoorInRad[1] = coordinateS[i];
                    KoorInRad[2] = coordinateS[i + 2];
                }
                  
                // Every polygon point is built with the radians flag set to true, since both
                // branches above leave KoorInRad in radians.
                GeoPoint p = new GeoPoint(KoorInRad, true);
                p.setEllips(axis, flattening);
                polygonL.Add(p);
            }
            double area= GeodeticFunctions.AreaSize(p1, p2, ellips, polygonL);
            return area;
        }
        /// <summary>
        /// Distance is scaled to the library's unit before the line is built, and Azimuth must be
        /// in the same unit as the coordinates. The returned array is fed straight back into
        /// GeoPoint by the azimuth-based methods below, so it is used in coordinate layout.
        /// </summary>
        public double[] DirectGeodeticProblem(double axis, double flattening, double Distance, string distanceunit, double Azimuth, double[] coordinateS, bool radians, bool Loxodrome)
        {
            double dsiz = 1;
            // Only NM, in any letter case, is scaled, by the nautical-mile constant. Any other
            // string leaves the distance as given, and a null string throws.
            if (distanceunit.ToUpper().CompareTo("NM") == 0)
                dsiz = GeodeticConstants.NauticalMile;

            GeoPoint P = new GeoPoint(coordinateS, radians);
            P.setEllips(axis, flattening);
            GeoLine Start = new GeoLine(P, Azimuth, dsiz*Distance, radians);
            // The geodesic is the default line type, and the flag switches it to a rhumb line.
            Start.TypeOfLine = GeoLine.LineType.geodetic;
            if (Loxodrome)
                Start.TypeOfLine = GeoLine.LineType.loxodrome;

            return Start.DirectGeodeticProblem(radians);

        }
        /// <summary>
        /// Line holds two triplets, the first and second points. loxodromeLs sets the type of that
        /// line, while loxodromeApproach is passed separately for how the approach point relates to
        /// it.
        /// </summary>
        public double[] NearestAprLine(double axis, double flattening, double[] Line, double[] AprPoint, bool radians,
            bool loxodromeLs, bool loxodromeApproach)
        {
            // Wrong array lengths return the sentinel -1, 0, 0, the same shape every geometry
            // method below uses for bad input.
            if (Line.Length == 6 && AprPoint.Length == 3)
            {
                List<double> Linepoints = Line.ToList();

                GeoPoint LineP1 = new GeoPoint(Linepoints.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Linepoints.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening);

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLs)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;
           
                GeoPoint Apr = new GeoPoint(AprPoint, radians);
                Apr.setEllips(axis, flattening);

                return Ls.NearestApproach(Apr, radians, loxodromeApproach);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Builds the line from pointA along the given azimuth and distance, then finds the nearest
        /// approach of AprPoint to it, as NearestAprLine does.
        /// </summary>
        public double[] NearestAprAz(double axis, double flattening, double azimuth, bool AZradians, double distance, string distsize, double[] pointA, double[] AprPoint, bool radians,
            bool loxodromeLs, bool loxodromeApproach)
        {
            if (pointA.Length == 3 && AprPoint.Length == 3)
            {
                 // The azimuth is brought into the coordinate unit before the direct problem.
                 // Example: AZradians false, radians true and azimuth 90 pass DtR(90), about
                 // 1.5708. When the flags match, the value passes unchanged.
                 double[] B = DirectGeodeticProblem(axis, flattening, distance, distsize, AZradians == radians ? azimuth : (radians ? GeodeticFunctions.DtR(azimuth) : GeodeticFunctions.RtD(azimuth)), pointA, radians, loxodromeLs);

                GeoPoint LineP1 = new GeoPoint(pointA, radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(B, radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLs)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                GeoPoint Apr = new GeoPoint(AprPoint, radians);
                Apr.setEllips(axis, flattening);
                return Ls.NearestApproach(Apr, radians, loxodromeApproach);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Each line is two triplets and has its own rhumb or geodesic type. The first line calls
        /// IntersectLines with the second as argument.
        /// </summary>
        public double[] IntersectTwoLines(double axis, double flattening, double[] Line1, double[] Line2, bool radians, bool loxodromeLine1, bool loxodromeLine2)
        {
            if (Line1.Length == 6 && Line2.Length == 6)
            {
                List<double> Line1points = Line1.ToList();
                GeoPoint LineP1 = new GeoPoint(Line1points.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Line1points.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine1)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;
                
                List<double> Line2points = Line2.ToList();
                GeoPoint LineP3 = new GeoPoint(Line2points.GetRange(0, 3).ToArray(), radians);
                LineP3.setEllips(axis, flattening);

                GeoPoint LineP4 = new GeoPoint(Line2points.GetRange(3, 3).ToArray(), radians);
                LineP4.setEllips(axis, flattening); 

                GeoLine Az = new GeoLine(LineP3, LineP4);
                Az.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine2)
                    Az.TypeOfLine = GeoLine.LineType.loxodrome;

                return Ls.IntersectLines(Az, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Line one comes from two given points. Line two runs from pointAL2 to the point
        /// DirectGeodeticProblem reaches along azimuth and distance, with its own units converted
        /// as in NearestAprAz.
        /// </summary>
        public double[] IntersectLineAz(double axis, double flattening, double[] Line1, double azimuth, bool AZradians, double distance, string distsize, double[] pointAL2, bool radians, bool loxodromeLine1, bool loxodromeLine2)
        {
            if (Line1.Length == 6 && pointAL2.Length == 3)
            {
                List<double> Line1points = Line1.ToList();
                GeoPoint LineP1 = new GeoPoint(Line1points.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Line1points.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine1)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;
                
                // loxodromeLine2 decides both how the second endpoint is computed and the type of
                // the second line, so the two stay consistent.
                double[] B = DirectGeodeticProblem(axis, flattening, distance, distsize, AZradians == radians ? azimuth : (radians ? GeodeticFunctions.DtR(azimuth) : GeodeticFunctions.RtD(azimuth)),pointAL2, radians, loxodromeLine2);

                GeoPoint LineP3 = new GeoPoint(pointAL2, radians);
                LineP3.setEllips(axis, flattening);

                GeoPoint LineP4 = new GeoPoint(B, radians);
                LineP4.setEllips(axis, flattening); 

                GeoLine Az = new GeoLine(LineP3, LineP4);
                Az.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine2)
                    Az.TypeOfLine = GeoLine.LineType.loxodrome;
                return Ls.IntersectLines(Az, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Both lines are built from a start point, azimuth and distance. Each azimuth has its own
        /// unit flag and each distance its own unit string, and both are normalised to the shared
        /// coordinate unit.
        /// </summary>
        public double[] IntersectAzAz(double axis, double flattening, double azimuthL1, bool AZradiansL1, double distanceL1, string distsizeL1, double[] pointAL1, double azimuthL2, bool AZradiansL2, double distanceL2
            , string distsizeL2, double[] pointAL2, bool radians, bool loxodromeLine1, bool loxodromeLine2)
        {
            if (pointAL1.Length == 3 && pointAL2.Length == 3)
            {
                double[] B = DirectGeodeticProblem(axis, flattening,distanceL1,distsizeL1 ,AZradiansL1 == radians ? azimuthL1 : (radians ? GeodeticFunctions.DtR(azimuthL1) : GeodeticFunctions.RtD(azimuthL1)), pointAL1, radians, loxodromeLine1);

                GeoPoint LineP1 = new GeoPoint(pointAL1, radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(B, radians);
                LineP2.setEllips(axis, flattening);

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine1)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                double[] A = DirectGeodeticProblem(axis, flattening, distanceL2, distsizeL2, AZradiansL2 == radians ? azimuthL2 : (radians ? GeodeticFunctions.DtR(azimuthL2) : GeodeticFunctions.RtD(azimuthL2)), pointAL2, radians, loxodromeLine2);

                GeoPoint LineP3 = new GeoPoint(pointAL2, radians);
                LineP3.setEllips(axis, flattening);

                GeoPoint LineP4 = new GeoPoint(A, radians);
                LineP4.setEllips(axis, flattening);

                GeoLine Az = new GeoLine(LineP3, LineP4);
                Az.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine2)
                    Az.TypeOfLine = GeoLine.LineType.loxodrome;

                return Ls.IntersectLines(Az, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }

        /// <summary>
        /// Intersects a two-point line with the parallel at Latitude, given in the same unit as the
        /// coordinates.
        /// </summary>
        public double[] IntersectLatLine(double axis, double flattening, double[] Line, double Latitude, bool radians, bool loxodromeLine)
        {
            if (Line.Length == 6)
            {
                List<double> Line1points = Line.ToList();
                GeoPoint LineP1 = new GeoPoint(Line1points.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Line1points.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                // The parallel is passed as a point with the latitude at index 1 and zeros
                // elsewhere. Only the latitude carries meaning for IntersectLatLine.
                GeoPoint LineP3 = new GeoPoint(new double[] { 0.0, Latitude, 0.0 }, radians);
                LineP3.setEllips(axis, flattening); 

                return Ls.IntersectLatLine(LineP3, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Same parallel intersection, but the line comes from a start point, azimuth and distance
        /// through DirectGeodeticProblem.
        /// </summary>
        public double[] IntersectLatAz(double axis, double flattening, double azimuth, bool AZradians, double distance, string distsize, double[] pointAL,  double Latitude, bool radians, bool loxodromeLine)
        {
            if (pointAL.Length == 3)
            {
                double[] B = DirectGeodeticProblem(axis, flattening, distance, distsize, AZradians == radians ? azimuth : (radians ? GeodeticFunctions.DtR(azimuth) : GeodeticFunctions.RtD(azimuth)), pointAL, radians, loxodromeLine);

                GeoPoint LineP1 = new GeoPoint(pointAL, radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(B, radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                GeoPoint LineP3 = new GeoPoint(new double[] { 0.0, Latitude, 0.0 }, radians);
                LineP3.setEllips(axis, flattening); 

                return Ls.IntersectLatLine(LineP3, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Intersects a two-point line with the meridian at Longitude, given in the coordinate
        /// unit.
        /// </summary>
        public double[] IntersectLonLine(double axis, double flattening, double[] Line, double Longitude, bool radians, bool loxodromeLine)
        {
            if (Line.Length == 6)
            {
                List<double> Line1points = Line.ToList();
                GeoPoint LineP1 = new GeoPoint(Line1points.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Line1points.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening);

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                // The meridian is passed as a point with the longitude at index 0 and zeros
                // elsewhere.
                GeoPoint LineP3 = new GeoPoint(new double[] { Longitude, 0.0, 0.0 }, radians);
                LineP3.setEllips(axis, flattening);

                return Ls.IntersectLonLine(LineP3, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Meridian intersection for a line built from start point, azimuth and distance.
        /// </summary>
        public double[] IntersectLonAz(double axis, double flattening, double azimuth, bool AZradians, double distance, string distsize, double[] pointAL, double Longitude, bool radians, bool loxodromeLine)
        {
            if (pointAL.Length == 3)
            {
                double[] B = DirectGeodeticProblem(axis, flattening, distance, distsize, AZradians == radians ? azimuth : (radians ? GeodeticFunctions.DtR(azimuth) : GeodeticFunctions.RtD(azimuth)), pointAL, radians, loxodromeLine);

                GeoPoint LineP1 = new GeoPoint(pointAL, radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(B, radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                GeoPoint LineP3 = new GeoPoint(new double[] { Longitude, 0.0, 0.0 }, radians);
                LineP3.setEllips(axis, flattening); 

                return Ls.IntersectLonLine(LineP3, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }



        /// <summary>
        /// The circle centre uses the same radians flag as the line. The radius has its own unit
        /// string and its own rhumb or geodesic type.
        /// </summary>
        public double[] IntersectCircleLine(double axis, double flattening, double[] Line, bool radians, bool loxodromeLine, double[] CircleCP, double circleRadius, string radiusUnit, bool loxodromeCircleradius)
        {
            if (Line.Length == 6 && CircleCP.Length == 3)
            {
                List<double> Linepoints = Line.ToList();

                GeoPoint LineP1 = new GeoPoint(Linepoints.GetRange(0, 3).ToArray(), radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(Linepoints.GetRange(3, 3).ToArray(), radians);
                LineP2.setEllips(axis, flattening);

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                GeoPoint CP = new GeoPoint(CircleCP, radians);
                CP.setEllips(axis, flattening);

                GeoCircle Ca = new GeoCircle(CP, circleRadius);
                // Only M, trimmed and in any case, means metres. Any other string means nautical
                // miles. This default is the reverse of DirectGeodeticProblem, where only NM
                // scales. A null unit throws.
                Ca.unit = radiusUnit.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                Ca.linetypeOfRadius = loxodromeCircleradius ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;
                return Ls.IntersectLineCircle(Ca, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Like IntersectCircleLine, but the line runs from pointAL along the azimuth for the given
        /// distance.
        /// </summary>
        public double[] IntersectCircleAz(double axis, double flattening, double azimuth, bool AZradians, double distance, string distsize, double[] pointAL, bool radians, bool loxodromeLine
            , double[] CircleCP, double circleRadius, string radiusUnit, bool loxodromeCircleradius)
        {
            if (pointAL.Length == 3 && CircleCP.Length == 3)
            {
                double[] B = DirectGeodeticProblem(axis, flattening, distance, distsize, AZradians == radians ? azimuth : (radians ? GeodeticFunctions.DtR(azimuth) : GeodeticFunctions.RtD(azimuth)), pointAL, radians, loxodromeLine);

                GeoPoint LineP1 = new GeoPoint(pointAL, radians);
                LineP1.setEllips(axis, flattening);

                GeoPoint LineP2 = new GeoPoint(B, radians);
                LineP2.setEllips(axis, flattening); 

                GeoLine Ls = new GeoLine(LineP1, LineP2);
                Ls.TypeOfLine = GeoLine.LineType.geodetic;
                if (loxodromeLine)
                    Ls.TypeOfLine = GeoLine.LineType.loxodrome;

                GeoPoint CP = new GeoPoint(CircleCP, radians);
                CP.setEllips(axis, flattening);
                

                GeoCircle Ca = new GeoCircle(CP, circleRadius);
                Ca.unit = radiusUnit.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                Ca.linetypeOfRadius = loxodromeCircleradius ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;
                return Ls.IntersectLineCircle(Ca, radians);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// CircleCoordinates holds both centres, first triplet then second, in one angle unit. Each
        /// radius keeps its own unit and line type.
        /// </summary>
        public double[] TwoCirclesIntersect(double axis, double flattening, double[] CircleCoordinates, bool radians, double radius1Circle,string radiusUnit1,  bool loxodromeCircle1Radius, double radius2Circle, string radiusUnit2, bool loxodromeCircle2Radius)
        {
            if (CircleCoordinates.Length == 6)
            {
                List<double> CircleCoords = CircleCoordinates.ToList();
                GeoPoint CirclecenterPoint1 = new GeoPoint(CircleCoords.GetRange(0, 3).ToArray(), radians);
                CirclecenterPoint1.setEllips(axis, flattening);
                GeoCircle CirCle1 = new GeoCircle(CirclecenterPoint1, radius1Circle);
                CirCle1.unit = radiusUnit1.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                CirCle1.linetypeOfRadius = loxodromeCircle1Radius ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;

                GeoPoint CirclecenterPoint2 = new GeoPoint(CircleCoords.GetRange(3, 3).ToArray(), radians);
                CirclecenterPoint2.setEllips(axis, flattening);
                GeoCircle CirCle2 = new GeoCircle(CirclecenterPoint2, radius2Circle);
                CirCle2.unit = radiusUnit2.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                CirCle2.linetypeOfRadius = loxodromeCircle2Radius ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;

                // The first circle receives the call. No radians flag is passed, so the result's
                // unit is whatever TwoCircleIntersect returns.
                return CirCle1.TwoCircleIntersect(CirCle2);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// The origin and the circle centre have separate angle-unit flags, radiansOrg and radians,
        /// so they may come in different units. The tangent's line type is passed with the origin.
        /// </summary>
        public double[] TangentToCircle(double axis, double flattening, double[] OriginPoint, bool radiansOrg, bool tangentLoxodromeLinetype, double[] CircleCentreCoordinate, bool radians,  double CircleRadius, string radiusUnit, bool radiusLoxodromeLinetype)
        {
            if (OriginPoint.Length == 3 && CircleCentreCoordinate.Length == 3)
            {
                GeoPoint OriginPnt = new GeoPoint(OriginPoint, radiansOrg);
                OriginPnt.setEllips(axis, flattening);

                GeoPoint CirclecenterPoint = new GeoPoint(CircleCentreCoordinate, radians);
                CirclecenterPoint.setEllips(axis, flattening);
             
                GeoCircle DaCircle = new GeoCircle(CirclecenterPoint, CircleRadius);
                DaCircle.unit = radiusUnit.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                DaCircle.linetypeOfRadius = radiusLoxodromeLinetype ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;

                return DaCircle.TangentPointCircle(OriginPnt, tangentLoxodromeLinetype);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Each centre has its own angle-unit flag, radius unit and radius line type.
        /// TangentLineLoxodrome sets the type of the common tangent, and the first circle receives
        /// the call.
        /// </summary>
        public double[] TangentTwoCircles(double axis, double flattening, bool TangentLineLoxodrome,double[] circle1centerpoint, bool radiansCC1,  double circle1radius, string radius1Unit, bool loxodromeRadius1Type, double[] circle2centerpoint,  bool radiansCC2, double circle2radius ,  string radius2Unit, bool loxodromeRadius2Type)
        {
            if (circle1centerpoint.Length == 3 && circle2centerpoint.Length == 3)
            {
                GeoPoint Circle1centerPoint = new GeoPoint(circle1centerpoint, radiansCC1);
                Circle1centerPoint.setEllips(axis, flattening);

                GeoCircle Circle1 = new GeoCircle(Circle1centerPoint, circle1radius);
                Circle1.unit = radius1Unit.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                Circle1.linetypeOfRadius = loxodromeRadius1Type ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;

                GeoPoint Circle2centerPoint = new GeoPoint(circle2centerpoint, radiansCC2);
                Circle2centerPoint.setEllips(axis, flattening);

                GeoCircle Circle2 = new GeoCircle(Circle2centerPoint, circle2radius);
                Circle2.unit = radius2Unit.Trim().ToUpper().CompareTo("M") == 0 ? GeoCircle.MeasuringUnit.m : GeoCircle.MeasuringUnit.nm;
                Circle2.linetypeOfRadius = loxodromeRadius2Type ? GeoCircle.RadiusType.loxodrome : GeoCircle.RadiusType.geodetic;

                return Circle1.TangentTwoCircles(Circle2, TangentLineLoxodrome);
            }
            else
                return new double[] { -1, 0.0, 0.0 };
        }
        /// <summary>
        /// Heights is read in rows of six: two angles in degrees, two values differenced as dh, and
        /// two more differenced as dl. Each row yields six outputs.
        /// </summary>
        public double[] Astronomic(double axis, double flattening, double dphi, double dlambda, double[] Heights, bool inverse)
        {
            double xi = double.NaN;
            List<double> result = new List<double>();
            // If the length is not a multiple of 6, no row is processed and an empty array is
            // returned.
            if (Heights.Length % 6 == 0)
            {
                int heightTellerält = Heights.Length / 6;
                // dphi and dlambda are step sizes in arc seconds turned into radians. Example: 1
                // arc second is 1/3600/180*pi, about 4.848e-6.
                double dphiRad = dphi / 3600.0 / 180.0 * Math.PI;
                double dlambdaRad = dlambda / 3600.0 / 180.0 * Math.PI;
                for (int i = 0; i < heightTellerält; i++)
                {
                    int row = i * 6;
                    double phi = GeodeticFunctions.DtR(Heights[row + 0]);
                    double lab = GeodeticFunctions.DtR(Heights[row + 1]);
                    // Here flattening is inverted, so the argument is expected as an inverse
                    // flattening. Example: 298.257 gives about 0.003353. The other methods pass
                    // their value through FlatteningCheck instead.
                    double flat = 1.0 / flattening;
                    double dh = Heights[row + 3] - Heights[row + 2];
                    double dl = Heights[row + 5] - Heights[row + 4];
                    double ellips = flat * (2.0 - flat);
                    // The radius is axis*(1-e^2)/(1-e^2*sin^2)^1.5, evaluated with the second
                    // angle of the row, lab.
                    double N = axis * (1.0 - ellips) / Math.Pow(1.0 - (ellips * Math.Sin(lab) * Math.Sin(lab)), 1.5);
                    // The height difference over the arc length of one step gives a slope, which
                    // is negated and kept in radians for now.
                    double deropat = -dh / (dphiRad * N);
                    double deroplo = -dl / (dlambdaRad * N);
                    double laB, deroresult;
                    // The inverse branch subtracts deropat and divides by the cosine of the
                    // corrected angle. The forward branch adds and uses the uncorrected angle.
                    // deroresult is the difference in the first angle times the sine of the chosen
                    // one, converted to arc seconds.
                    if (inverse)
                    {
                        laB = lab - deropat;
                        xi = phi - deroplo / Math.Cos(laB);
                        deroresult = (xi - phi) * Math.Sin(laB) * 180.0 / Math.PI * 3600.0;
                    }
                    else
                    {
                        xi = phi + deroplo / Math.Cos(lab);
                        laB = lab + deropat;
                        deroresult = (xi - phi) * Math.Sin(lab) * 180.0 / Math.PI * 3600.0;
                    }
                    // These conversions to arc seconds must stay after xi and laB are computed,
                    // because those use the radian values.
                    deroplo = deroplo * 180.0 / Math.PI * 3600.0;
                    deropat = deropat * 180.0 / Math.PI * 3600.0;
                    // The total is the root of the sum of squares of the two components in arc
                    // seconds. Example: 3 and 4 give 5.
                    double totalderopat = Math.Sqrt((deroplo * deroplo) + (deropat * deropat));
                    // Per row the output order is total, deropat, deroplo, deroresult in arc
                    // seconds, then xi and laB in degrees.
                    result.Add(totalderopat);
                    result.Add(deropat);
                    result.Add(deroplo);
                    result.Add(deroresult);
                    result.Add(GeodeticFunctions.RtD(xi));
                    result.Add(GeodeticFunctions.RtD(laB));
                }
            }

            return result.ToArray();
        }
        /// <summary>
        /// Builds a four-value date array from the model epoch and fixed values, constructs
        /// WMMmodel from the caller's coefficient array, and returns its values for the date and
        /// position.
        /// </summary>
        public double[] WMMMagneticValues(double[] WMModel, DateTime Date, double[] Position, int modelEpoch)
        {
            int[] dateparts = new int[4];
            dateparts[0] = modelEpoch;
            dateparts[1] = 91;
            dateparts[2] = 12;
            dateparts[3] = 12;
            WMMmodel workingModel = new WMMmodel(WMModel,dateparts);
            return workingModel.GetWMMValues(Date, Position);
        }
        /// <summary>
        /// Returns the file's hex digests in upper case, wrapped in a hashes element with one child
        /// element per algorithm.
        /// </summary>
        public string Digest(Uri FileToHash, string hashAlgorithm)
        {
            string result = string.Empty;
            // string hashAlgorithm="MD5" "ALL" "SHA1" "SHA256" "SHA384" "SHA512"
            if (hashAlgorithm.ToUpper().CompareTo("ALL") == 0)
            {
                result = "<hashes>";
                   result += string.Format("<MD5>{0}</MD5>", HashAlgorithmFunctions.DoMD5(FileToHash).ToUpper());
                   result += string.Format("<SHA1>{0}</SHA1>", HashAlgorithmFunctions.DoSHA1(FileToHash).ToUpper());
                   result += string.Format("<SHA256>{0}</SHA256>",HashAlgorithmFunctions.DoSHA256(FileToHash).ToUpper());
                   result += string.Format("<SHA384>{0}</SHA384>", HashAlgorithmFunctions.DoSHA384(FileToHash).ToUpper());
                   result += string.Format("<SHA512>{0}</SHA512>", HashAlgorithmFunctions.DoSHA512(FileToHash).ToUpper());
                result += "</hashes>";
            }
            else
            {
                string t = "<hashes>";
                // The algorithm name is matched without regard to case. An unknown name matches no
                // case and yields an empty hashes element, and a null name throws.
                switch  (hashAlgorithm.ToUpper())
                {
                    case "MD5":
                        t += string.Format("<MD5>{0}</MD5>", HashAlgorithmFunctions.DoMD5(FileToHash).ToUpper());
                        break;
                    case "SHA1":
                        t += string.Format("<SHA1>{0}</SHA1>", HashAlgorithmFunctions.DoSHA1(FileToHash).ToUpper());
                        break;
                    case "SHA256":
                        t += string.Format("<SHA256>{0}</SHA256>", HashAlgorithmFunctions.DoSHA256(FileToHash).ToUpper());
                        break;
                    case "SHA384":
                        t += string.Format("<SHA384>{0}</SHA384>", HashAlgorithmFunctions.DoSHA384(FileToHash).ToUpper());
                        break;
                    case "SHA512":
                        t += string.Format("<SHA512>{0}</SHA512>", HashAlgorithmFunctions.DoSHA512(FileToHash).ToUpper());
                        break;
                  }
                result = t + "</hashes>";
            }
            return result;
        }
        /// <summary>
        /// Computes the grid convergence of a transverse Mercator point from its latitude and its
        /// longitude offset from the central meridian. The result is in degrees, or in radians when
        /// plInRad is set.
        /// </summary>
        public double ConvergenceUTM(double flattening, double phi, double lab, bool plInRad , double CentralMerid, bool CmInRad )
        {
            double convergence = double.NaN;
            double CmRad= CmInRad ? CentralMerid : GeodeticFunctions.DtR(CentralMerid);
            double labRad = plInRad ? lab : GeodeticFunctions.DtR(lab);
            double phiRad = plInRad ? phi : GeodeticFunctions.DtR(phi);

            double flat = GeodeticFunctions.FlatteningCheck(flattening);
            double sinB = Math.Sin(phiRad);
            double cosB = Math.Cos(phiRad);
            double cos2B = cosB * cosB;
            double cos4B = cos2B * cos2B;
            double tanB = Math.Tan(phiRad);
            double tan2B = tanB * tanB;
            // The sine of one arc second is the scale factor of the classic series form used in d2
            // and d4.
            double sinB1sec = Math.Sin(GeodeticFunctions.DtR(1.0 / 3600.0));
            // dlat holds the longitude difference from the central meridian. Differences below
            // 2e-9 rad are treated as exactly zero, so a point on the meridian gives zero
            // convergence.
            double dlat = labRad - CmRad;
            if (Math.Abs(dlat) < 2e-9)
                dlat = 0.0;

            // Multiplying degrees by 0.36 gives units of 10000 arc seconds. Example: a 1 degree
            // offset gives 3600 arc seconds, which is 0.36.
            double dlatInGr = 0.36 * GeodeticFunctions.RtD(dlat);
            double eps2 = flat * (2.0 - flat);
            double eps12 = eps2 / (1.0 - eps2);

            // d1*dlatInGr is 10000*sinB*0.36*degrees, which equals sinB times the offset in arc
            // seconds. The division by 3600 then returns the leading term sinB*offset in degrees.
            // Example: latitude 52 and offset 1 degree give about 0.788 degrees before the small
            // d2 and d4 terms.
            double d1 = 10000.0 * sinB ;
            double d2 = (1.0E+12 * sinB1sec * sinB1sec * sinB * cos2B / 3.0) * ((1.0 + (3.0 * eps12 * cos2B)) +(2.0 * eps12 * eps12 * cos4B));
            double d4 = (1.0E+20 * sinB1sec * sinB1sec * sinB1sec * sinB1sec * sinB * cos4B / 15.0) * (2.0 - tan2B); 

             convergence = ((d1 * dlatInGr) + (d2 * dlatInGr * dlatInGr * dlatInGr) + (d4 * dlatInGr * dlatInGr * dlatInGr * dlatInGr* dlatInGr))/3600.0;


            // Only plInRad decides the output unit. CmInRad affects only how the central meridian
            // is read.
            if (plInRad)
                convergence *= GeodeticFunctions.DtR(1.0);

            return convergence;
        }
        /// <summary>
        /// Computes the transverse Mercator scale k = k0*(1 + E^2*(1+e'^2*cos^2)/(2*N^2*k0^2) +
        /// 3e-5*(E^2*1e-12)^2), where E is the value passed as FalseEasting.
        /// </summary>
        public double ScaleFactorUTM(double axis, double flattening,  double dphi , bool PhiRadians, double UTMScaleFactor, double FalseEasting)
        {
          double result=double.NaN;
          double phi = PhiRadians ? dphi : GeodeticFunctions.DtR(dphi);
          double sinB = Math.Sin(phi) * Math.Sin(phi);
          double cosB =Math.Cos(phi) * Math.Cos(phi); 
          double flat = GeodeticFunctions.FlatteningCheck(flattening);
          double eps2 = flat * (2.0 - flat); 
          double eps12 = eps2 / (1.0 - eps2);

          // N is the prime-vertical radius, axis/sqrt(1-e^2*sin^2(phi)).
          double N=axis/Math.Sqrt(1.0-(eps2*sinB));
          double d1 = (1.0 + (eps12 * cosB)) / (2.0 * N * N * UTMScaleFactor * UTMScaleFactor);
          // E^2 is scaled by 1e-12 and undone by the 1e12 in the next line, so d1 times 1e12 times
          // deltaEata equals d1*E^2. Example: E = 300000 gives deltaEata 0.09, and with N near
          // 6.39e6 and k0 0.9996 the result is about 1.0007.
          double deltaEata = FalseEasting * FalseEasting * 1E-12;
          result= UTMScaleFactor * (1.0 + (d1 * 1.0E+12 * deltaEata) + (3.0E-5 * deltaEata * deltaEata));
          return result;
        }
        /// <summary>
        /// Computes a polar stereographic scale as the planar distance from the pole divided by
        /// N*cos(phi), the radius of the parallel.
        /// </summary>
        public double ScaleFactorUPS(double axis, double flattening, double phi, double lab, bool plInRad, double deltaEasting, double deltaNorthing)
        {
            double result = double.NaN;
            double PhiRad = plInRad ? phi : GeodeticFunctions.DtR(phi);
            double LabRad = plInRad ? lab : GeodeticFunctions.DtR(lab);
            double sinB = Math.Sin(PhiRad) * Math.Sin(PhiRad);
            
            double flat = GeodeticFunctions.FlatteningCheck(flattening);
            double eps2 = flat * (2.0 - flat);
            double N = axis / Math.Sqrt(1.0 - (eps2 * sinB));
            double Mm = double.NaN;
            // The planar distance is recovered from one grid offset and the longitude. Along a
            // zero offset the other offset is used directly. The comparison is signed, so it
            // chooses by value and not by size.
            if (deltaNorthing < deltaEasting)
            {
                if (deltaEasting == 0)
                    Mm = Math.Abs(deltaNorthing);
                else if (deltaNorthing == 0)
                    Mm = Math.Abs(deltaEasting);
                else
                Mm = Math.Abs(deltaEasting / Math.Sin(LabRad));
            }
            else
            {
                if (deltaNorthing == 0)
                    Mm = Math.Abs(deltaEasting);
                else
                Mm = Math.Abs(deltaNorthing / Math.Cos(LabRad));
            }
            // cos(phi) is zero at a pole, so this divides by zero there.
            result = Mm / (N * Math.Cos(PhiRad));
            return result;
        }
        /// <summary>
        /// Computes convergence as 2*atan(tan(dlon/2)*sin(mean lat)/cos(half lat difference)) about
        /// the library's Amersfoort origin constants. The result comes back in the input's angle
        /// unit.
        /// </summary>
        public double ConvergenceRD(double phi, double lab, bool plInRad)
        {
            double result=double.NaN;
            double LabRad = plInRad ? lab : GeodeticFunctions.DtR(lab);
            double PhiRad = plInRad ? phi : GeodeticFunctions.DtR(phi);
            result = 2.0 * Math.Atan(Math.Tan((LabRad - GeodeticConstants.LabRDAmersfoort) / 2.0) * Math.Sin(((PhiRad + GeodeticConstants.PhiRDAmersfoort) / 2.0)) / Math.Cos(((PhiRad - GeodeticConstants.PhiRDAmersfoort) / 2.0)));
            if (!plInRad)
                return GeodeticFunctions.RtD(result);

            return result;
        }
        /// <summary>
        /// Computes the Mercator scale as the ratio of the parallel radii, cos/sqrt(1-e^2*sin^2),
        /// of the scale parallel and the point. Both angles use the PhiRadians flag, and at the
        /// scale parallel itself the result is 1.
        /// </summary>
        public double ScaleFactorMerca(double flattening, double dphi, double ScaleParallel, bool PhiRadians)
        {
            double PhiRad = PhiRadians ? dphi : GeodeticFunctions.DtR(dphi);
            double ParallelInRad = PhiRadians ? ScaleParallel : GeodeticFunctions.DtR(ScaleParallel);
            double flat = GeodeticFunctions.FlatteningCheck(flattening);
            double eps2 = flat * (2.0 - flat);
            double sinP1 = Math.Sin(ParallelInRad);
            double sinB = Math.Sin(PhiRad);
            return (Math.Cos(ParallelInRad) / Math.Sqrt(1 - (eps2 * sinP1 * sinP1))) * (Math.Sqrt(1 - (eps2 * sinB * sinB)) / Math.Cos(PhiRad));
        }

        /// <summary>
        /// r is the planar distance in kilometres from the fixed point (155000, 463000). The scale
        /// rises with r^2 from 0.9999079, so at 100 km it is 0.9999079 + 6.135e-5, about 0.99997.
        /// </summary>
        public double ScaleFactorRD(double RDx, double RDy)
        {
            double r = Math.Sqrt(((RDx - 155000.0) * (RDx - 155000.0)) + ((RDy - 463000.0) * (RDy - 463000.0)))/1000.0;
            return 0.9999079 + (6.135 * r * r * 1E-9);
        }
        /// <summary>
        /// Returns Lambert conformal conic convergence in degrees at index 0 and the point scale at
        /// index 1. It works with one standard parallel when phiPar2 is NaN, or with two.
        /// </summary>
        public double[] ConvergenceLambert(double axis, double flattening, double phi, double lab, double phiPar1, double phiPar2, bool plInRad, double CentralMer, bool CmInRad)
        {
          double[] result= new double[2];
          double PhiRad = plInRad ? phi : GeodeticFunctions.DtR(phi);
          double labRad = plInRad ? lab : GeodeticFunctions.DtR( lab);
          double PhiPar1Rad = plInRad ? phiPar1 : GeodeticFunctions.DtR( phiPar1);
          double PhiPar2Rad = plInRad ? phiPar2 : GeodeticFunctions.DtR( phiPar2);
          double CmRad = CmInRad ? CentralMer : GeodeticFunctions.DtR( CentralMer);

          double flat = GeodeticFunctions.FlatteningCheck(flattening);
          double eps2 = flat * (2.0 - flat);
          double eps = Math.Sqrt(eps2);
          double sinP1 = Math.Sin(PhiPar1Rad);
          // W0 is the isometric latitude of the first parallel, ln tan(pi/4+phi/2) less the
          // eccentricity correction. W2 and W use the same form.
          double W0 = Math.Log(Math.Tan((Math.PI / 4.0) + (PhiPar1Rad / 2.0))) - (eps / 2.0 * Math.Log(1.0 + (eps * sinP1))) + (eps / 2.0 * Math.Log(1.0 - (eps * sinP1)));

          double N0 = axis / Math.Sqrt(1 - (eps2 * sinP1 * sinP1));
          double n = double.NaN;
          double W2 = double.NaN;
          double N2 = double.NaN;
          // The NaN test reads the raw phiPar2, which also signals the one-parallel case for
          // either unit.
          if (!Double.IsNaN(phiPar2))
          {
              double sinP2 = Math.Sin(PhiPar2Rad);
              W2 = Math.Log(Math.Tan((Math.PI / 4.0) + (PhiPar2Rad / 2.0))) - (eps / 2.0 * Math.Log(1.0 + (eps * sinP2))) + (eps / 2.0 * Math.Log(1.0 - (eps * sinP2)));

              N2 = axis / Math.Sqrt(1 - (eps2 * sinP2 * sinP2));
          }

          double r0 = double.NaN;

          // With one parallel the cone constant is the sine of that parallel. r0 is chosen so the
          // cone radius matches N0*cos(phi1) there.
          if (Double.IsNaN(phiPar2))
          {
              n = sinP1;
              r0 = N0 * Math.Cos(PhiPar1Rad) / (n * Math.Exp(-n * W0));
          }
          else
          {
              // With two parallels the cone constant is the log ratio of their parallel radii
              // divided by the isometric latitude difference, so the scale is equal on both.
              n = (Math.Log(N0 * Math.Cos(PhiPar1Rad)) - Math.Log(N2 * Math.Cos(PhiPar2Rad))) / (W2 - W0);
              r0 = N0 * Math.Cos(PhiPar1Rad) / (n * Math.Exp(-n * W0));
          }
          // Convergence is n times the longitude offset, always converted to degrees even when
          // plInRad is set, unlike ConvergenceUTM.
          double gamma0 = n * (labRad - CmRad) * (180.0 / Math.PI);
          double sinB = Math.Sin(PhiRad);
          double W = Math.Log(Math.Tan((Math.PI / 4.0) + (PhiRad / 2.0))) - (eps / 2.0 * Math.Log(1.0 + (eps * sinB))) + (eps / 2.0 * Math.Log(1.0 - (eps * sinB)));
          double r = (r0) * Math.Exp(-n * W);
          double N = axis / Math.Sqrt(1 - (eps2 * sinB * sinB));
          // The scale is n times the cone radius over the parallel radius N*cos(phi).
          double alpha = (n * r) / (N * Math.Cos(PhiRad));

      


          result[0] = gamma0;
          result[1] = alpha;
          return result;

        }
        /// <summary>
        /// Returns oblique stereographic convergence in degrees at index 0 and the point scale at
        /// index 1, about the origin given by phiOrg and labOrg, with kO as the scale there.
        /// </summary>
        public double[] ConvergenceStereo(double axis, double flattening, double phi, double lab, double phiOrg, double labOrg, bool plInRad, double kO)
        {
            double k0 = kO; 
            double[] result = new double[2];
            double PhiRad = plInRad ? phi : GeodeticFunctions.DtR(phi);
            double labRad = plInRad ? lab : GeodeticFunctions.DtR(lab);
            double PhiOrgRad = plInRad ? phiOrg : GeodeticFunctions.DtR(phiOrg);
            double labOrgRad = plInRad ? labOrg : GeodeticFunctions.DtR(labOrg);

            double flat = GeodeticFunctions.FlatteningCheck(flattening);
            double eps2 = flat * (2.0 - flat);
            double eps = Math.Sqrt(eps2);

            // Uses the same spherical convergence form as ConvergenceRD, with the caller's origin
            // in place of the fixed constants.
            double gamma0 = 2.0 * Math.Atan((Math.Tan((labRad - labOrgRad) / 2.0)) * Math.Sin((PhiRad + PhiOrgRad) / 2.0) / Math.Cos((PhiRad - PhiOrgRad) / 2.0));
            result[0]=gamma0* (180.0 / Math.PI);
            
            // w and wb are the conformal latitudes of the origin and the point, from
            // tan(pi/4+phi/2) times the eccentricity factor to the power e/2.
            double w = 2 * Math.Atan(Math.Sqrt((1 + Math.Sin(PhiOrgRad)) / (1 - Math.Sin(PhiOrgRad)) * Math.Pow((1 - eps * Math.Sin(PhiOrgRad)) / (1 + eps * Math.Sin(PhiOrgRad)), eps))) - (Math.PI / 2.0);
            double wb = 2 * Math.Atan(Math.Sqrt((1 + Math.Sin(PhiRad)) / (1 - Math.Sin(PhiRad)) * Math.Pow((1 - eps * Math.Sin(PhiRad)) / (1 + eps * Math.Sin(PhiRad)), eps))) - (Math.PI / 2.0);

            double no = Math.Cos(PhiOrgRad) / Math.Sqrt(1 - (eps2 * Math.Pow(Math.Sin(PhiOrgRad), 2)));

            double nb = Math.Cos(PhiRad) / Math.Sqrt(1 - (eps2 * Math.Pow(Math.Sin(PhiRad), 2)));

            // As a check, at the origin w equals wb and the longitude difference is zero. The
            // bracket becomes 2*cos(w) and the expression reduces to k0*no/nb = k0.
            double alpha = (2.0 * axis * k0 * no / ((Math.Cos(w) * (1.0 + (Math.Sin(w) * Math.Sin(wb)) + (Math.Cos(w) * Math.Cos(wb) * Math.Cos(labRad - labOrgRad)))))) * (Math.Cos(wb) / (axis * nb));

            result[1] = alpha;


            return result;
        }

        /// <summary>
        /// Returns a position element saying where the point lies against the polygon. The cheap
        /// bounding-box test runs first, and the full interior test runs only for points inside the
        /// box.
        /// </summary>
        public string Interior(double axis, double flattening, double[] position, double[] polygon)
        {
            // Any point outside the padded bounding box returns this default without an interior
            // test.
            string interiorr = "<position>outside</position>";
            // These small fixed values pad the box, delta and offsetSides, in the polygon's units.
            // They are passed to BoundingBox before any test uses the box.
            double delta = 4e-07;
            double offsetSides = 2e-07;
            
            GeoPolygon exPolygon = new GeoPolygon(axis, flattening, polygon, false,true);
            exPolygon.BoundingBox(delta, offsetSides);

            // position is read with index 1 as the first constructor argument and index 0 as the
            // second, in degrees and without a height.
            GeoPoint testPoint = new GeoPoint(position[1], position[0], double.NaN, false);
            testPoint.setEllips(axis, flattening);

            if (exPolygon.PointInBoundingBox(testPoint))
                interiorr = exPolygon.IsPointInterior(testPoint);

            return interiorr;
        }
    }
}
