/*
 * Builds the data objects behind the PCXUserControls panels directly and checks their copies,
 * clipboard text, validity, point numbering and change classification. Each test makes its own
 * objects, so nothing carries over between them.
 */
using GeneralControls;
using PCXUserControls;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// The plain data objects of the PCXUserControls panels (no WPF object is created).
    /// </summary>
    public class UserControlsTests
    {
        [Fact]
        public void UTMCoordinate_CopyCoord_keeps_the_height()
        {
            var u = new UTMCoordinate { Eas = 500000.0, Nor = 5761038.2, CM = 3.0, Msl = 43.7, Hem = "N", UtmDatum = "ETRS89", IDnr = 7 };

            UTMCoordinate c = u.CopyCoord();

            Assert.NotSame(u, c);
            Assert.Equal(43.7, c.Msl);
            // The six other fields are compared as one object array, so the boxed types must match
            // too: IDnr has to stay the int 7.
            Assert.Equal(new object[] { 500000.0, 5761038.2, 3.0, "N", "ETRS89", 7 }, new object[] { c.Eas, c.Nor, c.CM, c.Hem, c.UtmDatum, c.IDnr });
        }

        [Fact]
        public void GeoCoordinate_clipboard_text_is_lat_lon_height_in_invariant_culture()
        {
            var g = new GeoCoordinate { GeoLat = 52.15616055, GeoLon = -5.5, GeoHeight = 43.25, GeoDatum = "WGS84" };

            // The text uses '.' as the decimal point and ", " between values, keeps every given
            // digit (52.15616055), and leaves out the datum.
            Assert.Equal("52.15616055, -5.5, 43.25", g.CopyCoord().CBToString);
        }

        [Fact]
        public void UTMDO_becomes_valid_when_the_zone_gives_the_central_meridian()
        {
            var utm = new UTMDO { CePaMe = new GeoCoordinate { GeoLat = 0.0 }, ScaleFactor = 0.9996, FalseEasting = 500000.0, FalseNorthing = 0.0 };
            // With no longitude set on the central meridian, the object is not yet valid.
            Assert.False(utm.IsValid());

            // -177.0 is the central meridian of UTM zone 1, which spans -180 to -174 degrees.
            utm.ZoneChanged(-177.0);

            Assert.True(utm.IsValid());
            Assert.Equal(-177.0, utm.CePaMe.GeoLon);
        }

        [Fact]
        public void PolygonPointList_numbers_the_area_points_in_order()
        {
            var list = new PolygonPointList();
            list.AddToList(52.0, 4.0, "Geodetic");
            list.AddToList(52.5, 4.5, "Loxodrome");
            list.AddToList(53.0, 4.0, "Geodetic");

            // Numbers start at 0 and follow insertion order, and each point keeps its own leg
            // type.
            Assert.Equal(new[] { 0, 1, 2 }, list.ListOfPoints.ConvertAll(p => p.PointNr));
            Assert.Equal("Loxodrome", list.ListOfPoints[1].LegType);
        }

        // What the coordinate panels send: GeoBase degrees/hemisphere, tagged xVector for the longitude
        // field and yVector for the latitude; the UTM, MGRS and GK screens recompute the zone on a longitude.
        [Theory]
        [InlineData(ChangedDataType.cdt.deg, ChangedDataType.dim.xVector, true)]
        [InlineData(ChangedDataType.cdt.hem, ChangedDataType.dim.xVector, true)]
        [InlineData(ChangedDataType.cdt.deg, ChangedDataType.dim.yVector, false)]
        [InlineData(ChangedDataType.cdt.min, ChangedDataType.dim.xVector, false)]
        public void A_longitude_degree_or_hemisphere_change_is_recognised(ChangedDataType.cdt type, ChangedDataType.dim vector, bool expected)
        {
            // Only degrees or hemisphere changes on xVector count, so yVector degrees and xVector
            // minutes both give false.
            Assert.Equal(expected, new ChangedDataType(type, vector).IsLongitudeDegrees());
        }
    }
}
