using System.Linq;
using PCTransGeodetic;
using PCXLibrary;
using PCXModules.ModuleData;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXModules geodetic computation screens that compute themselves (NoLogCalculation): their view-data classes filled as
    /// UpdateParams and the add-point button fill them, handed to PCTransGeodetic as the screen hands them on, the result
    /// put back as the screen puts it. WGS84 axis and inverse flattening stand for GetAxisFlat of the screen's datum.
    /// </summary>
    public class GeodeticScreensTests
    {
        /// <summary>
        /// F is the inverse flattening, not the flattening itself.
        /// </summary>
        private const double A = 6378137.0, F = 298.257223563;
        private readonly PCTransGeodetic.PCTransGeodetic geo = new PCTransGeodetic.PCTransGeodetic();

        /// <summary>
        /// GC_Area (601): points added with their leg type; AreaPointsToArray gives [lat, lon, 10 = loxodrome leg].
        /// Loxodromic legs along parallels and meridians bound the box exactly: authalic a^2/2 dLambda (q(53) - q(52)) = 7556.735896 km2.
        /// </summary>
        [Fact]
        public void AreaScreenGivesTheBoxWithLoxodromeLegs()
        {
            vdGCArea vd = new vdGCArea(false);
            vd.LineType = "Loxodrome";
            foreach (double[] corner in new[] { new[] { 4.0, 52, 0 }, new[] { 4.0, 53, 0 }, new[] { 5.0, 53, 0 }, new[] { 5.0, 52, 0 } })
            {
                vd.SourcePoint = corner;
                vd.AddPoint();
            }
            // SourcePoint is [lon, lat, h], but AreaPointsToArray puts latitude first. The corner
            // 4E 52N comes out as 52, 4, followed by leg type 10 from the "Loxodrome" LineType.
            Assert.Equal(new double[] { 52, 4, 10 }, vd.AreaPointsToArray().Take(3));

            // The false flag keeps the points in degrees. The area comes back in km2.
            vd.AreaSize = geo.GetArea(A, F, vd.AreaPointsToArray(), false);
            Assert.Equal(7556.735896, vd.AreaSize, 4);
        }

        /// <summary>A stored point taken up with SetPoint, then a new point added: the stored point stays as it was.</summary>
        [Fact]
        public void AreaScreenKeepsAStoredPointWhenAnotherIsAdded()
        {
            vdGCArea vd = new vdGCArea(false);
            vd.SourcePoint = new[] { 4.0, 52, 0 };
            vd.AddPoint();

            // No LineType is set, so both points carry leg type 100. After SetPoint, the next
            // AddPoint must append rather than overwrite the point taken up.
            vd.SetPoint(0);
            vd.SourcePoint = new[] { 5.0, 53, 0 };
            vd.AddPoint();

            Assert.Equal(new double[] { 52, 4, 100, 53, 5, 100 }, vd.AreaPointsToArray());
        }

        /// <summary>
        /// GC_InverseGeodeticProblem (603) and GC_DirectGeodeticProblem (602) on the loxodrome Flinders Peak - Buninyong
        /// (az = atan2(dLambda, dPsi) = 307.02116806, s = 54972.3362 m): the inverse result, taken over in nautical miles,
        /// brings the direct screen back to Buninyong; the unit goes to the library by its enum name ("NM").
        /// </summary>
        [Fact]
        public void InverseAndDirectScreensMeetOnTheLoxodrome()
        {
            double[] flinders = { 144 + 25 / 60.0 + 29.52440 / 3600, -(37 + 57 / 60.0 + 3.72030 / 3600), 0 };
            double[] buninyong = { 143 + 55 / 60.0 + 35.38390 / 3600, -(37 + 39 / 60.0 + 10.15610 / 3600), 0 };

            vdGCInverse inv = new vdGCInverse(false);
            inv.SourcePointP1 = flinders;
            inv.SourcePointP2 = buninyong;
            inv.LineType = "Loxodrome";
            // The line type reaches the library only as a bool, so any string other than
            // "Loxodrome" gives a geodesic.
            double[] azDist = geo.GetAzimuthDistance(A, F, inv.SourcePointP1, inv.SourcePointP2, false, inv.LineType.CompareTo("Loxodrome") == 0);
            inv.Azimuth = azDist[0];
            inv.Distance = azDist[2];
            Assert.Equal(307.0211680600, inv.Azimuth, 7);
            Assert.Equal(54972.3362, inv.Distance, 3);

            vdGCDirect dir = new vdGCDirect(false);
            dir.SourcePoint = inv.SourcePointP1;
            dir.LineType = inv.LineType;
            dir.srcAzimuth = inv.Azimuth;
            // 54972.3362 m / 1852 = 29.6827 NM. The distance and srcDistanceUnit have to change
            // together.
            dir.srcDistance = inv.Distance / 1852.0;
            dir.srcDistanceUnit = distanceUnit.NM;
            // ToString of the enum gives "NM", the unit name the library takes.
            double[] end = geo.DirectGeodeticProblem(A, F, dir.srcDistance, dir.srcDistanceUnit.ToString(), dir.srcAzimuth, dir.SourcePoint, false,
                                                     dir.LineType.CompareTo("Loxodrome") == 0);
            dir.DestinationPoint = end;
            dir.dstBAzimuth = end[3];
            Assert.Equal(buninyong[0], dir.DestinationPoint[0], 7);
            Assert.Equal(buninyong[1], dir.DestinationPoint[1], 7);
            // A loxodrome keeps its azimuth, so the back azimuth is the forward one turned by 180:
            // 307.0212 - 180 = 127.0212.
            Assert.Equal(inv.Azimuth - 180.0, dir.dstBAzimuth, 6);
        }

        /// <summary>
        /// GC_IntersectTwoLines (605), line 1 by point and azimuth (the meridian 5E, loxodrome), line 2 by two points
        /// (4E - 6E on 52N, geodesic): each line keeps its own line type, so the crossing lies on the geodesic's vertex
        /// at 52.0042446652 (Clairaut), not on the parallel 52N a loxodrome line 2 would give.
        /// </summary>
        [Fact]
        public void IntersectTwoLinesScreenKeepsEachLinesType()
        {
            vdGCIntersectLS vd = new vdGCIntersectLS(false);
            vd.Line1DefinitionW2P = false;
            vd.SourceLine1P1 = new double[] { 5, 51, 0 };
            vd.SourceL1Azimuth = 0;
            // 200 NM = 370.4 km north of 51N reaches about 54.3N, past the crossing near 52N.
            vd.SourceDistanceL1 = 200;
            vd.SourceDistanceL1Unit = distanceUnit.NM;
            vd.SourceLine1Type = "Loxodrome";
            vd.Line2DefinitionW2P = true;
            vd.SourceLine2P1 = new double[] { 4, 52, 0 };
            vd.SourceLine2P2 = new double[] { 6, 52, 0 };
            vd.SourceLine2Type = "Geodetic";

            bool isLoxoL1 = vd.SourceLine1Type.CompareTo("Loxodrome") == 0;
            bool isLoxoL2 = vd.SourceLine2Type.CompareTo("Loxodrome") == 0;
            vd.DestinationCoordinate = geo.IntersectLineAz(A, F, vd.GetSourceLine2PointsInOneArray(), vd.SourceL1Azimuth, false, vd.SourceDistanceL1,
                                                           vd.SourceDistanceL1Unit.ToString(), vd.SourceLine1P1, false, isLoxoL2, isLoxoL1);

            Assert.Equal(5.0, vd.DestinationCoordinate[0], 6);
            Assert.Equal(52.0042446652, vd.DestinationCoordinate[1], 8);
        }
    }
}
