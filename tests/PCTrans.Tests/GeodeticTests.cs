/*
 * Checks the geodetic computations behind IPCTransGeodetic on the WGS84 ellipsoid against fixed
 * reference values. Points are passed as [lon, lat, height] arrays in degrees, and lines as two
 * such triples in one array. Flags pick the unit and whether a leg is a geodesic or a loxodrome.
 * Many checks are round trips: the result of one call is fed back through GetAzimuthDistance
 * (wrapped by Dist) to confirm a distance or azimuth. The file also covers UTM zones, MGRS, scale
 * factors, convergence, file digests and parsing and formatting of degrees, minutes and seconds.
 */
using System;
using System.IO;
using PCTransGeodetic;
using PCTransGeodeticLibrary;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// IPCTransGeodetic (PCTransGeodetic over PCTransGeodeticLibrary) on WGS84. Reference values: Vincenty (1975) Flinders Peak - Buninyong,
    /// and values computed independently (Vincenty inverse, Clairaut vertex, isometric latitude for loxodromes,
    /// authalic area, 6th-order Krueger series for UTM) outside this code.
    /// </summary>
    public class GeodeticTests
    {
        /// <summary>
        /// WGS84 semi-major axis in metres and inverse flattening; the first test passes the GRS80
        /// inverse flattening instead.
        /// </summary>
        private const double A = 6378137.0, F = 298.257223563;
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test gets a fresh
        /// calculator.
        /// </summary>
        private readonly IPCTransGeodetic geo = new PCTransGeodetic.PCTransGeodetic();

        /// <summary>
        /// Decimal degrees [lon, lat, height]; south latitude is negative, e.g. -(37 + 0.95 +
        /// 0.0010334) = -37.9510334.
        /// </summary>
        private static readonly double[] Flinders = { 144 + 25 / 60.0 + 29.52440 / 3600, -(37 + 57 / 60.0 + 3.72030 / 3600), 0 };
        private static readonly double[] Buninyong = { 143 + 55 / 60.0 + 35.38390 / 3600, -(37 + 39 / 60.0 + 10.15610 / 3600), 0 };

        /// <summary>
        /// Index 2 of the inverse result is the distance in metres; indices 0 and 1 are the azimuth
        /// and back azimuth. Both flags false, as in the geodesic tests; the second flag set to
        /// true selects the loxodrome.
        /// </summary>
        private double Dist(double lon1, double lat1, double lon2, double lat2)
        {
            return geo.GetAzimuthDistance(A, F, new[] { lon1, lat1, 0.0 }, new[] { lon2, lat2, 0.0 }, false, false)[2];
        }

        [Fact]
        public void InverseAndDirectGeodesicGiveVincentysExample()
        {
            // GRS80; Vincenty: s = 54972.271 m, az 306 52 05.37, back az 127 10 25.07
            double[] inv = geo.GetAzimuthDistance(A, 298.257222101, Flinders, Buninyong, false, false);
            // The int argument is the number of decimals compared, so 3 means millimetres.
            Assert.Equal(54972.271, inv[2], 3);
            Assert.Equal(306 + 52 / 60.0 + 5.37 / 3600, inv[0], 5);
            Assert.Equal(127 + 10 / 60.0 + 25.07 / 3600, inv[1], 5);

            // The direct problem takes distance, unit, azimuth and start; it returns lon [0], lat
            // [1] and the back azimuth [3], which must match the inverse result.
            double[] dir = geo.DirectGeodeticProblem(A, 298.257222101, inv[2], "m", inv[0], Flinders, false, false);
            Assert.Equal(Buninyong[0], dir[0], 8);
            Assert.Equal(Buninyong[1], dir[1], 8);
            Assert.Equal(inv[1], dir[3], 7);
        }

        [Fact]
        public void InverseAndDirectLoxodrome()
        {
            // loxodrome: az = atan2(dLambda, dPsi), s = dM / cos(az)
            double[] inv = geo.GetAzimuthDistance(A, F, Flinders, Buninyong, false, true);
            Assert.Equal(307.0211680600, inv[0], 7);
            Assert.Equal(54972.3362, inv[2], 3);

            // The distance goes in as nautical miles (metres / 1852 with "NM"), so the unit
            // conversion is part of what the round trip checks.
            double[] dir = geo.DirectGeodeticProblem(A, F, inv[2] / 1852.0, "NM", inv[0], Flinders, false, true);
            Assert.Equal(Buninyong[0], dir[0], 7);
            Assert.Equal(Buninyong[1], dir[1], 7);
        }

        [Fact]
        public void NearestApproachIsTheFootOfThePerpendicular()
        {
            // meridian 5E, point 6E 52N: the geodesic from the foot leaves at 90 degrees
            double[] foot = geo.NearestAprLine(A, F, new double[] { 5, 50, 0, 5, 54, 0 }, new double[] { 6, 52, 0 }, false, false, false);
            Assert.Equal(5.0, foot[0], 9);
            // The foot lies north of 52N because the perpendicular geodesic reaches its vertex on
            // the meridian; this is the same latitude as the vertex in IntersectTwoLines.
            Assert.Equal(52.0042446652, foot[1], 8);
            Assert.Equal(90.0, foot[3], 6);
            Assert.Equal(68675.8509, foot[5], 2);

            // Here the line is azimuth 0 and 400000 m from 5E 50N instead of two points, and it
            // gives the same foot.
            double[] byAzimuth = geo.NearestAprAz(A, F, 0, false, 400000, "m", new double[] { 5, 50, 0 }, new double[] { 6, 52, 0 }, false, false, false);
            Assert.Equal(foot[1], byAzimuth[1], 8);

            // A line given as a single point yields {-1, 0, 0}.
            Assert.Equal(new double[] { -1, 0, 0 }, geo.NearestAprLine(A, F, new double[] { 5, 50, 0 }, new double[] { 6, 52, 0 }, false, false, false));
        }

        [Fact]
        public void IntersectTwoLines()
        {
            // geodesic 4E-6E along 52N crosses 5E at its vertex (Clairaut): 52.00424466522
            double[] geodesic = geo.IntersectTwoLines(A, F, new double[] { 4, 52, 0, 6, 52, 0 }, new double[] { 5, 51, 0, 5, 53, 0 }, false, false, false);
            Assert.Equal(5.0, geodesic[0], 6);
            Assert.Equal(52.0042446652, geodesic[1], 8);

            // With the loxodrome flag the 52N leg stays on the parallel, so it crosses 5E at
            // exactly 52N.
            double[] rhumb = geo.IntersectTwoLines(A, F, new double[] { 4, 52, 0, 6, 52, 0 }, new double[] { 5, 51, 0, 5, 53, 0 }, false, true, false);
            Assert.Equal(5.0, rhumb[0], 6);
            Assert.Equal(52.0, rhumb[1], 6);

            // Two lines, each an azimuth and 200 NM from its own start; the eastbound loxodrome
            // keeps to 52N.
            double[] azaz = geo.IntersectAzAz(A, F, 90, false, 200, "NM", new double[] { 4, 52, 0 }, 0, false, 200, "NM", new double[] { 5, 51, 0 }, false, true, false);
            Assert.Equal(52.0, azaz[1], 6);

            double[] lineAz = geo.IntersectLineAz(A, F, new double[] { 4, 52, 0, 6, 52, 0 }, 0, false, 200, "NM", new double[] { 5, 51, 0 }, false, true, false);
            Assert.Equal(5.0, lineAz[0], 6);

            // two parallel loxodromes never cross
            double[] none = geo.IntersectTwoLines(A, F, new double[] { 4, 52, 0, 6, 52, 0 }, new double[] { 4, 53, 0, 6, 53, 0 }, false, true, true);
            Assert.True(double.IsNaN(none[0]));
        }

        [Fact]
        public void IntersectLineWithParallelAndMeridian()
        {
            double[] line = { 4, 50, 0, 6, 54, 0 };
            // loxodrome: isometric latitude is linear in longitude
            Assert.Equal(4.9775327878, geo.IntersectLatLine(A, F, line, 52, false, true)[0], 8);
            Assert.Equal(52.0449509323, geo.IntersectLonLine(A, F, line, 5, false, true)[1], 8);
            double azLox = geo.GetAzimuthDistance(A, F, new double[] { 4, 50, 0 }, new double[] { 6, 54, 0 }, false, true)[0];
            // The same loxodrome given as an azimuth and 300000 m gives the same crossing
            // longitude.
            Assert.Equal(4.9775327878, geo.IntersectLatAz(A, F, azLox, false, 300000, "m", new double[] { 4, 50, 0 }, 52, false, true)[0], 8);

            // geodesic: the crossing lies on the line (same azimuth from its start)
            double azLine = geo.GetAzimuthDistance(A, F, new double[] { 4, 50, 0 }, new double[] { 6, 54, 0 }, false, false)[0];
            double[] onPar = geo.IntersectLatLine(A, F, line, 52, false, false);
            Assert.Equal(52.0, onPar[1], 9);
            // Compared to 6 decimals, an equal start azimuth shows the crossing lies on the
            // geodesic.
            Assert.Equal(azLine, geo.GetAzimuthDistance(A, F, new double[] { 4, 50, 0 }, new[] { onPar[0], onPar[1], 0 }, false, false)[0], 6);
            double[] onMer = geo.IntersectLonLine(A, F, line, 5, false, false);
            Assert.Equal(5.0, onMer[0], 9);
            Assert.Equal(azLine, geo.GetAzimuthDistance(A, F, new double[] { 4, 50, 0 }, new[] { onMer[0], onMer[1], 0 }, false, false)[0], 6);
            Assert.Equal(onMer[1], geo.IntersectLonAz(A, F, azLine, false, 300000, "m", new double[] { 4, 50, 0 }, 5, false, false)[1], 7);
        }

        [Fact]
        public void IntersectLatAzWithTheAzimuthInRadiansAndThePointInDegrees()
        {
            // the azimuth has its own unit flag, apart from the unit of the point
            double azLox = geo.GetAzimuthDistance(A, F, new double[] { 4, 50, 0 }, new double[] { 6, 54, 0 }, false, true)[0];
            // The azimuth is converted to radians and flagged true while the point stays in
            // degrees, and the longitude is unchanged.
            Assert.Equal(4.9775327878, geo.IntersectLatAz(A, F, azLox * Math.PI / 180, true, 300000, "m", new double[] { 4, 50, 0 }, 52, false, true)[0], 8);
        }

        [Theory]
        [InlineData(10000, "M", 51.9101256886, 52.0898729321)]
        [InlineData(5, "NM", double.NaN, double.NaN)]
        public void IntersectLineWithCircle(double radius, string unit, double southLat, double northLat)
        {
            // the meridian through the centre cuts the circle at the radius north and south (meridian arc)
            double[] x = geo.IntersectCircleLine(A, F, new double[] { 5, 51, 0, 5, 53, 0 }, false, false, new double[] { 5, 52, 0 }, radius, unit, false);
            // "M" is metres; "NM" means radius × 1852, e.g. 5 → 9260 m.
            double metres = unit == "NM" ? radius * 1852 : radius;
            Assert.Equal(metres, Dist(5, 52, x[0], x[1]), 3);
            Assert.Equal(metres, Dist(5, 52, x[3], x[4]), 3);
            if (!double.IsNaN(southLat))
            {
                // About 0.0899 degrees south and north of 52N, the latitude span of 10 km of
                // meridian arc.
                Assert.Equal(southLat, x[1], 8);
                Assert.Equal(northLat, x[4], 8);
            }
        }

        [Fact]
        public void CirclesAndTangents()
        {
            // Equal 10 km circles at 4.9E and 5.1E on 52N meet symmetrically on the 5E meridian,
            // at indices 0 and 3.
            double[] two = geo.TwoCirclesIntersect(A, F, new double[] { 4.9, 52, 0, 5.1, 52, 0 }, false, 10000, "M", false, 10000, "M", false);
            foreach (int i in new[] { 0, 3 })
            {
                Assert.Equal(5.0, two[i], 6);
                Assert.Equal(10000, Dist(4.9, 52, two[i], two[i + 1]), 2);
                Assert.Equal(10000, Dist(5.1, 52, two[i], two[i + 1]), 2);
            }

            // tangent from 5E 51N: tangent point on the circle, radius perpendicular to the tangent
            double[] tan = geo.TangentToCircle(A, F, new double[] { 5, 51, 0 }, false, false, new double[] { 5, 52, 0 }, false, 10000, "M", false);
            foreach (int i in new[] { 0, 6 })
            {
                double[] t = { tan[i], tan[i + 1], 0 };
                Assert.Equal(10000, Dist(5, 52, t[0], t[1]), 2);
                double toOrigin = geo.GetAzimuthDistance(A, F, t, new double[] { 5, 51, 0 }, false, false)[0];
                double toCentre = geo.GetAzimuthDistance(A, F, t, new double[] { 5, 52, 0 }, false, false)[0];
                // IEEERemainder wraps the azimuth difference into ±180, so ±90 both pass as a
                // right angle.
                Assert.Equal(90.0, Math.Abs(Math.IEEERemainder(toOrigin - toCentre, 360)), 2);
            }

            // Each tangent holds its point on the first circle at i and on the second at i+3; the
            // second tangent starts at index 9.
            double[] both = geo.TangentTwoCircles(A, F, false, new double[] { 4, 52, 0 }, false, 10000, "M", false, new double[] { 6, 52, 0 }, false, 20000, "M", false);
            foreach (int i in new[] { 0, 9 })
            {
                Assert.Equal(10000, Dist(4, 52, both[i], both[i + 1]), 1);
                Assert.Equal(20000, Dist(6, 52, both[i + 3], both[i + 4]), 1);
            }
        }

        [Fact]
        public void CirclesTouchingOnTheOutsideMeetInTheTouchingPoint()
        {
            // each radius half the distance of the centres: one point, midway on the geodesic between them
            double r = Dist(4.9, 52, 5.1, 52) / 2;
            double[] touch = geo.TwoCirclesIntersect(A, F, new double[] { 4.9, 52, 0, 5.1, 52, 0 }, false, r, "M", false, r, "M", false);
            Assert.Equal(5.0, touch[0], 6);
            Assert.Equal(r, Dist(4.9, 52, touch[0], touch[1]), 2);
        }

        [Fact]
        public void AreaOfAQuadrangle()
        {
            // [lat, lon, legtype] in degrees; legs 10 = loxodrome. Authalic: a^2/2 dLambda (q(53) - q(52)) = 7556.735896 km2
            double area = geo.GetArea(A, F, new double[] { 52, 4, 10, 53, 4, 10, 53, 5, 10, 52, 5, 10 }, false);
            Assert.Equal(7556.735896, area, 4);
            // the same polygon in radians, in the same [lat, lon, legtype] order
            double d = Math.PI / 180;
            // The final true flags radian input.
            Assert.Equal(area, geo.GetArea(A, F, new double[] { 52 * d, 4 * d, 10, 53 * d, 4 * d, 10, 53 * d, 5 * d, 10, 52 * d, 5 * d, 10 }, true), 4);
            // geodesic legs (legtype 0) bulge poleward: + 5.23 km2 at 53N, - 5.40 km2 at 52N (2/3 width x offset)
            Assert.InRange(geo.GetArea(A, F, new double[] { 52, 4, 0, 53, 4, 0, 53, 5, 0, 52, 5, 0 }, false), 7556.54, 7556.60);
        }

        [Theory]
        [InlineData(4.8, 52.2, "<result>inside</result>")]
        [InlineData(4.2, 52.8, "<result>outside</result>")]
        [InlineData(5.5, 52.5, "<position>outside</position>")]
        public void PointInPolygon(double lon, double lat, string expected)
        {
            // position [lon, lat]; triangle as [lat, lon] pairs: 52N4E, 53N5E, 52N5E
            Assert.Equal(expected, geo.Interior(A, F, new[] { lon, lat }, new double[] { 52, 4, 53, 5, 52, 5, 52, 4 }));
        }

        [Fact]
        public void PointInAPolygonGivenInRadians()
        {
            // the triangle of PointInPolygon as [lat, lon] pairs in radians
            double d = Math.PI / 180;
            // Built directly as a GeoPolygon from [lat, lon] radian pairs, with the first vertex
            // repeated to close the ring.
            PCTransGeodeticLibrary.PLC.GeoPolygon triangle = new PCTransGeodeticLibrary.PLC.GeoPolygon(A, F, new double[] { 52 * d, 4 * d, 53 * d, 5 * d, 52 * d, 5 * d, 52 * d, 4 * d }, true, true);
            // GeoPoint takes lat before lon, and the height is NaN; the test sets the ellipsoid
            // before asking IsPointInterior.
            PCTransGeodeticLibrary.PLC.GeoPoint point = new PCTransGeodeticLibrary.PLC.GeoPoint(52.2, 4.8, double.NaN, false);
            point.setEllips(A, F);
            Assert.Equal("<result>inside</result>", triangle.IsPointInterior(point));
        }

        [Fact]
        public void PointInPolygonWithTheTestLineThroughACorner()
        {
            // the line east from 52.5N 4.5E runs through the corner 52.5N 5E; the point is inside
            Assert.Equal("<result>inside</result>", geo.Interior(A, F, new[] { 4.5, 52.5 }, new double[] { 52, 4, 52.5, 5, 53, 4, 52, 4 }));
        }

        [Theory]
        [InlineData(4.8932, 52.3731, 31, 3, 0, 0)]
        [InlineData(-58.4, -34.6, 21, -57, 10, 0)]
        [InlineData(10.0, -85.0, 32, 9, 10, 1)]
        // Norway and Svalbard exceptions
        [InlineData(2.5, 60.0, 31, 3, 0, 0)]
        [InlineData(4.0, 55.5, 31, 3, 0, 0)]
        [InlineData(3.5, 60.0, 32, 9, 0, 0)]
        [InlineData(8.5, 75.0, 31, 3, 0, 0)]
        [InlineData(20.5, 75.0, 33, 15, 0, 0)]
        [InlineData(21.5, 75.0, 35, 27, 0, 0)]
        [InlineData(40.0, 75.0, 37, 39, 0, 0)]
        [InlineData(double.NaN, 52.0, 0, 0, 0, 0)]
        public void UtmZoneAndCentralMeridian(double lon, double lat, int zone, int cm, int hemisphere, int ups)
        {
            // The result is [zone, CM, hemisphere, ups]. 10 marks the south, 1 marks the polar
            // case at 85S, and a NaN longitude gives all zeros. Around Norway, 3.5E 60N goes to
            // zone 32; at Svalbard 8.5E, 20.5E, 21.5E and 40E map to zones 31, 33, 35 and 37.
            Assert.Equal(new[] { zone, cm, hemisphere, ups }, geo.ZoneCmAtGeoCoordinate(new[] { lon, lat, 0 }, false, 0));
        }

        [Fact]
        public void MgrsEncodeAndDecode()
        {
            // Dam, Amsterdam: UTM 31N E 628879.983 N 5804223.429 (Krueger series)
            double[] geoPt = { 4.8932, 52.3731, 0 };
            int[] zone = geo.ZoneCmAtGeoCoordinate(geoPt, false, 0);
            // The first argument is digits per coordinate: 5 gives 28880 and 04223 (from 28879.983
            // and 04223.429), while 3 gives 289 and 042.
            Assert.Equal("31UFU2888004223", geo.MGRSEncode(5, zone, geoPt, new[] { 628879.983, 5804223.429, 0 }, "WGS84"));
            Assert.Equal("31UFU289042", geo.MGRSEncode(3, zone, geoPt, new[] { 628879.983, 5804223.429, 0 }, "WGS84"));
            // At 0E 0N the band is N, the square is AA and the northing is 00000.
            Assert.Equal("31NAA6602100000", geo.MGRSEncode(5, geo.ZoneCmAtGeoCoordinate(new double[] { 0, 0, 0 }, false, 0), new double[] { 0, 0, 0 }, new[] { 166021.443, 0, 0 }, "WGS84"));

            double[] step1 = geo.MGRSDecode("31UFU2887904223");
            // Zone 31, easting 28879 and northing 4223 within the square, CM 3 and band latitude
            // 48.
            Assert.Equal(new double[] { 0, 31, 28879, 4223, 3, 48 }, step1[0..6]);
            // the caller projects (CM 3E, band 48N) to UTM: E 500000 N 5316300.224
            step1[4] = 500000;
            step1[5] = 5316300.224;
            double[] step2 = geo.MGRSDecodeP2(step1, "WGS84");
            Assert.Equal(628879, step2[2]);
            Assert.Equal(5804223, step2[3]);
        }

        [Fact]
        public void MgrsDecodeInAZoneWithTheJToRColumns()
        {
            // 50.11N 8.68E: UTM 32N E 477118.926 N 5550910.149 (Krueger series); zone 32 has columns J..R, M = 400 km
            double[] step1 = geo.MGRSDecode("32UMA7711850910");
            // the caller projects (CM 9E, band 48N) to UTM: E 500000 N 5316300.224
            step1[4] = 500000;
            step1[5] = 5316300.224;
            double[] step2 = geo.MGRSDecodeP2(step1, "WGS84");
            // The full easting 477118 comes from column M in a zone whose columns start at J.
            Assert.Equal(477118, step2[2]);
            Assert.Equal(5550910, step2[3]);
        }

        [Theory]
        [InlineData(52.0, 5.0, 1.5762660)]
        [InlineData(30.0, 5.0, 1.0003093)]
        [InlineData(-30.0, 5.0, -1.0003093)]
        [InlineData(-30.0, 1.0, 1.0003093)]
        public void UtmConvergenceSign(double lat, double lon, double expected)
        {
            // The sign follows side and hemisphere: east of CM 3 is positive in the north and
            // negative in the south, and west of it in the south is positive.
            Assert.Equal(expected, geo.ConvergenceUTM(F, lat, lon, false, 3.0, false), 6);
        }

        [Fact]
        public void ScaleFactorsAndConvergence()
        {
            // UTM: on the central meridian k0, 100288.96 m east at 52N: 0.99972347 (Krueger series)
            Assert.Equal(0.9996, geo.ScaleFactorUTM(A, F, 52, false, 0.9996, 0), 12);
            Assert.Equal(0.99972347, geo.ScaleFactorUTM(A, F, 52, false, 0.9996, 100288.96), 7);
            // RD: 0.9999079 at Amersfoort, + 6.135e-9 r^2 (km)
            Assert.Equal(0.9999079, geo.ScaleFactorRD(155000, 463000), 12);
            Assert.Equal(0.99996925, geo.ScaleFactorRD(255000, 463000), 12);
            // ConvergenceRD takes ETRS89 positions: zero on the meridian of Amersfoort (5.38720621E in ETRS89)
            Assert.Equal(0.0, geo.ConvergenceRD(52.15517440, 5.38720621, false), 5);
            // Mercator true at 52N: k(53N) = cos(p1)/W1 * W/cos(p)
            Assert.Equal(1.0, geo.ScaleFactorMerca(F, 52, 52, false), 12);
            // At 53N, one degree poleward of the true latitude, the factor grows to 1.022950.
            Assert.Equal(1.022950, geo.ScaleFactorMerca(F, 53, 52, false), 6);
        }

        [Theory]
        [InlineData(1.0)]
        [InlineData(0.9996)]
        public void StereographicScaleAtTheOriginIsTheChartsFactor(double k0)
        {
            double[] gk = geo.ConvergenceStereo(A, F, 52.15616055555, 5.38763888888, 52.15616055555, 5.38763888888, false, k0);
            // At its own origin the projection has zero convergence [0] and a scale [1] equal to
            // k0.
            Assert.Equal(0.0, gk[0], 9);
            Assert.Equal(k0, gk[1], 9);
        }

        [Fact]
        public void FileDigest()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");
                Uri uri = new Uri(file);
                // Algorithm names are case-insensitive ("md5" gives MD5), and the hex output is
                // uppercase.
                Assert.Equal("<hashes><MD5>900150983CD24FB0D6963F7D28E17F72</MD5></hashes>", geo.Digest(uri, "md5"));
                Assert.Equal("<hashes><SHA256>BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD</SHA256></hashes>", geo.Digest(uri, "SHA256"));
                string all = geo.Digest(uri, "ALL");
                Assert.Contains("<SHA1>A9993E364706816ABA3E25717850C26C9CD0D89D</SHA1>", all);
                Assert.Contains("<SHA512>DDAF35A193617ABA", all);
                // An unknown algorithm name gives an empty hashes element.
                Assert.Equal("<hashes></hashes>", geo.Digest(uri, "NN"));
            }
            finally
            {
                // The finally block removes the temp file even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void DegMinSecParsing()
        {
            DegMinSec dms = new DegMinSec();
            // 52 + 22/60 + 30.5/3600 = 52.3751389. "W" and "Z" make the value negative, a comma
            // works as the decimal sign, an empty part gives NaN, and "52a" throws.
            Assert.Equal(52.375138888888, dms.DegMinSecToDouble("52", "22", "30.5", "N"), 10);
            Assert.Equal(-4.5125, dms.DegMinToDouble("4", "30,75", "W"), 12);
            Assert.Equal(-33.25, dms.DegToDouble("33.25", "Z"), 12);
            Assert.True(double.IsNaN(dms.DegToDouble("", "N")));
            Assert.True(double.IsNaN(dms.DegMinSecToDouble("52", "", "30", "N")));
            Assert.Throws<FormatException>(() => dms.DegToDouble("52a", "N"));
            // the full word: east and oost hold an S, zuid and west start with their letter
            Assert.Equal(4.5, dms.DegToDouble("4.5", "East"), 12);
            Assert.Equal(4.5125, dms.DegMinToDouble("4", "30,75", "Oost"), 12);
            Assert.Equal(4.5125, dms.DegMinSecToDouble("4", "30", "45", "East"), 12);
            Assert.Equal(-33.25, dms.DegToDouble("33.25", "Zuid"), 12);
        }

        [Fact]
        public void DegMinSecFormatting()
        {
            DegMinSec dms = new DegMinSec(DegMinSec.hemLanguage.international) { NrOfDecimals = 3, DecimalSeparator = "." };
            string d = null, m = null, s = null, h = null;
            // true treats the value as a latitude, so -52.375 gives "S"; false gives E/W.
            dms.DegMinSecStrings(-52.375138888889, true, ref d, ref m, ref s, ref h);
            Assert.Equal(new[] { "52", "22", "30.500", "S" }, new[] { d, m, s, h });
            // 59.9996 seconds round up to the next minute
            dms.DegMinSecStrings(4 + 59 / 60.0 + 59.9996 / 3600, false, ref d, ref m, ref s, ref h);
            // 59.9996" rounds to 60.000 at three decimals and carries over: 4°59'60" becomes
            // 5°0'0.000".
            Assert.Equal(new[] { "5", "0", "0.000", "E" }, new[] { d, m, s, h });
            // DegMinStrings returns through out parameters, while the other two use ref.
            dms.DegMinStrings(4.5125, false, out d, out m, out h);
            Assert.Equal(new[] { "4", "30.750", "E" }, new[] { d, m, h });

            DegMinSec dutch = new DegMinSec(DegMinSec.hemLanguage.dutch) { NrOfDecimals = 2, DecimalSeparator = "," };
            dutch.DegStrings(-33.25, true, ref d, ref h);
            // The Dutch setting uses the comma separator and "Z" for south.
            Assert.Equal(new[] { "33,25", "Z" }, new[] { d, h });
        }
    }
}
