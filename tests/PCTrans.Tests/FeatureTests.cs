/*
 * Exercises the feature XML that PcxFeature builds and the option flags of CreateBatchOptions.
 * Each feature test creates a PcxFeature for one special type, fills it with one Create... call,
 * then reads child elements back from Feature() or parses the string from GetProjection(). Point,
 * line and CRS features are checked in turn, including the cases where a CRS gets no datum and a
 * point gets no projection. The theory maps each option number to three booleans and checks the
 * numbered texts that GetOptions offers.
 */
using System.Linq;
using System.Xml.Linq;
using PCXFeature;
using XMLBatchFeature;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXFeature PcxFeature (.pcx feature XML) and XMLBatchFeature CreateBatchOptions (the "create batch/feature files" choice).
    /// </summary>
    public class FeatureTests
    {
        [Fact]
        public void PointFeatureInGeographicAndUtm()
        {
            PcxFeature geo = new PcxFeature(PcxFeature.SpecialType.geo);
            // Geographic input is [lon, lat, height], yet the XML stores lat 52.3731 and lon
            // 4.8932 under their own tags, each with twelve decimals.
            geo.CreatePointFeature(new[] { 4.8932, 52.3731, 43.5 }, PcxFeature.metricUnit.deg);
            XElement f = geo.Feature();
            Assert.Equal("point", f.Element("featuretype").Element("geometric").Value);
            Assert.Equal("geo", f.Element("featuretype").Element("specialize").Value);
            Assert.Equal("deg", f.Element("pointa").Element("size").Value);
            XElement c = f.Element("pointa").Element("coordinate");
            Assert.Equal(new[] { "52.373100000000", "4.893200000000", "43.500000000000" }, new[] { c.Element("lat").Value, c.Element("lon").Value, c.Element("hgt").Value });

            // pcxFeatureConverter turns the strings "utm" and "m" into the same enums the other
            // tests pass directly.
            PcxFeature utm = new PcxFeature(new pcxFeatureConverter().StringToType("utm"));
            // Input is easting, northing, central meridian 3 and a fourth value 10, which comes
            // back as hemisphere "S"; ZoneCmAtGeoCoordinate also returns 10 for southern
            // latitudes.
            utm.CreatePointFeature(new[] { 628880.5, 5804223.25, 3, 10 }, new pcxFeatureConverter().StringToMU("m"));
            XElement u = utm.Feature().Element("pointa");
            Assert.Equal("m", u.Element("size").Value);
            Assert.Equal(new[] { "628880.500000000000", "3.000000000000", "S" },
                new[] { u.Element("coordinate").Element("eas").Value, u.Element("coordinate").Element("cm").Value, u.Element("coordinate").Element("hem").Value });
        }

        [Fact]
        public void LineFeatureInEcefAndGaussKrueger()
        {
            PcxFeature ecef = new PcxFeature(PcxFeature.SpecialType.ecef);
            // The two XYZ triples land in pointa and pointb in the order given.
            ecef.CreateLineFeature(new[] { 3924000.0, 300000.0, 5002000.0 }, new[] { 3925000.0, 301000.0, 5001000.0 }, PcxFeature.metricUnit.m, false);
            XElement e = ecef.Feature();
            Assert.Equal(new[] { "3924000.000000000000", "3925000.000000000000" },
                new[] { e.Element("pointa").Element("coordinate").Element("X").Value, e.Element("pointb").Element("coordinate").Element("X").Value });

            PcxFeature gk = new PcxFeature(PcxFeature.SpecialType.gktm);
            // A line from one start point, two values in degrees and one in metres; only the start
            // easting is checked.
            gk.CreateLineFeature(new[] { 2556000.0, 5804000.0, 3, 10 }, 45.0, 225.0, PcxFeature.metricUnit.deg, 1000.0, PcxFeature.metricUnit.m, false);
            Assert.Equal("2556000.000000000000", gk.Feature().Element("pointa").Element("coordinate").Element("eas").Value);
        }

        [Fact]
        public void CrsFeature()
        {
            // The two-argument constructor with FeatureType.crs makes the geometric type "CRS".
            PcxFeature crs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
            crs.CreateCoordinateReferenceSystem("longlat", "<datum><name>WGS84</name></datum>");
            XElement projection = crs.Feature().Element("projection");
            Assert.Equal("CRS", crs.Feature().Element("featuretype").Element("geometric").Value);
            // "PCTrans" and "no_defs" are filled in by default, and the datum string is parsed and
            // kept as XML.
            Assert.Equal(new[] { "PCTrans", "longlat", "no_defs", "WGS84" },
                new[] { projection.Element("Proj4Comment").Value, projection.Element("Proj4type").Value, projection.Element("Proj4params").Value, projection.Element("datum").Element("name").Value });

            crs.AddProj4ParamsToCRS(new XElement("Proj4params", new XElement("towgs84", "0,0,0")));
            // GetProjection returns XML text, so it is parsed before the new Proj4params content
            // is read.
            Assert.Equal("0,0,0", XElement.Parse(crs.GetProjection()).Element("Proj4params").Element("towgs84").Value);

            // a datum that is no XML is left out; a point feature has no projection
            PcxFeature noDatum = new PcxFeature(PcxFeature.SpecialType.geo);
            // The datum "WGS84" is plain text, not XML, so no datum element is written.
            noDatum.CreateCoordinateReferenceSystem("utm", "WGS84");
            Assert.Null(XElement.Parse(noDatum.GetProjection()).Element("datum"));
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(new double[] { 0, 0, 0 }, PcxFeature.metricUnit.deg);
            // A feature without a projection returns an empty string, not null.
            Assert.Equal(string.Empty, point.GetProjection());
        }

        [Theory]
        [InlineData(1, true, false, false)]
        [InlineData(2, false, true, false)]
        [InlineData(3, true, false, true)]
        [InlineData(4, true, true, false)]
        [InlineData(5, true, true, true)]
        [InlineData(0, false, false, false)]
        public void CreateBatchOptions(int option, bool batch, bool feature, bool emptyInput)
        {
            // Option 3, for example, gives batch and empty input without a feature file; option 0
            // sets all three to false.
            CreateBatchOptions.OptionBools chosen = new CreateBatchOptions.OptionBools(option);
            Assert.Equal(new[] { batch, feature, emptyInput }, new[] { chosen.BatchFile, chosen.FeatureFile, chosen.EmptyInput });
            var offered = new CreateBatchOptions().GetOptions();
            // Only options 1 to 5 are offered, in that order, so option 0 is skipped below.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, offered.Keys.ToArray());
            if (option > 0)
                Assert.Equal(batch, offered[option].StartsWith("Batch"));
        }
    }
}
