using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FeatureXML.Entiteiten;
using PCXFeature;
using PCXModules.ModuleData;
using PCXModules.ModuleView;
using PCXUserControls;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// 015 beneath the screens: the view-data (vd*) classes feeding a screen's batch and taking its result back,
    /// and batchResult reading each shape BatchProcessControl returns (a computed feature, created files, an error).
    /// </summary>
    public class ModulesTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pctrans-modules-" + Guid.NewGuid().ToString("N"));

        private const string Grs80 = "<datum><name>PCTrans;ETRS89;ETRS89;Europe</name><ellipsoide><acronym>E</acronym><name>GRS80</name>" +
                                     "<axis_a>6378137.0</axis_a><axis_b>0.0</axis_b><flattening>298.257222101</flattening></ellipsoide></datum>";

        public ModulesTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>BaseScreen.CreateStep + SetBatchInput, as the screens call them (BaseScreen is a WPF control).</summary>
        private static string ScreenBatch(int trxCode, PcxFeature from, PcxFeature to, XElement featureset, string targetType, string targetUnit, int createFiles = 0)
        {
            XElement step = new XElement("step",
                new XElement("from", new XElement("PCXFeature", from.Feature())),
                new XElement("to", new XElement("PCXFeature", to.Feature())),
                new XElement("input", new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", "Module"),
                    new XElement("PCXFeature", new XElement("featureID", "FTX_1"), featureset)))));
            XElement flags = new XElement("batchflags", new XElement("createFiles", createFiles), new XElement("trxCode", trxCode),
                new XElement("targetType", targetType), new XElement("targetUnit", targetUnit));
            return new XElement("PCTransAction", new XElement("batch", new XElement("trxID", "TRX_1"), new XElement("action", "Module"), flags), step).ToString();
        }

        private string Run(string batch)
        {
            return new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);
        }

        /// <summary>VV_UTMprojection GeoToUTM (301): CRSs and input from vdUTMprojection, result read back as SetBatchResult does.</summary>
        private string GeoToUtmBatch(vdUTMprojection vd, int createFiles = 0)
        {
            PcxFeature src = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.definition);
            src.CreateCoordinateReferenceSystem("longlat", Grs80, "PCTrans");
            PcxFeature dst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.definition);
            dst.CreateCoordinateReferenceSystem("tmerc", Grs80, "PCTrans");
            dst.AddProj4ParamsToCRS(vd.UTMProjectionParamsForCRS());
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(vd.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
            return ScreenBatch(301, src, dst, new XElement("featureset", point.Feature()), "utm", "m", createFiles);
        }

        /// <summary>
        /// UTM screen, Geo to UTM: north (the screen's own start point, zone 31) and south (zone 34, false northing 10,000,000 m
        /// through ChangeHemisphere). Expected values from Krüger's series on GRS80.
        /// </summary>
        [Theory]
        [InlineData(52.95, 4.28, 31, 3.0, 585998.526, 5867475.193, "N")]
        [InlineData(-33.9, 18.4, 34, 21.0, 259583.222, 6245888.046, "S")]
        public void UtmScreenBatchResultBackInViewData(double lat, double lon, int zone, double cm, double east, double north, string hem)
        {
            vdUTMprojection vd = new vdUTMprojection(true);
            vd.SourceGeoPoint = new[] { lon, lat, 0.0 };
            vd.zoneCMInfo = new ZoneCMDO { ZoneNumber = zone, CentralMeridian = cm };
            vd.ChangeHemisphere(lat < 0);

            batchResult result = new batchResult(Run(GeoToUtmBatch(vd)));

            Assert.False(result.IsError(), result.BatchError());
            Assert.True(result.IsFeature());
            Assert.True(result.HasOneFeature());
            XElement feature = result.featureSet().Single().Elements("feature").First();
            Assert.Equal("utm", result.special(feature));
            double[] dp = new Point(result.pointA(feature), result.special(feature)).PointInArray();
            dp[2] = vd.SourceGeoPoint[1] < 0 ? 1.0 : 0.0;
            vd.DestinationUTMPoint = dp;

            UTMCoordinate shown = (UTMCoordinate)vd.DestinationUTMPointObject;
            Assert.Equal(east, shown.Eas, 2);
            Assert.Equal(north, shown.Nor, 2);
            Assert.Equal(hem, shown.Hem);
        }

        /// <summary>"Create batch + feature file" (option 4): the result names both files and holds no feature.</summary>
        [Fact]
        public void BatchResultOfCreatedFiles()
        {
            batchResult result = new batchResult(Run(GeoToUtmBatch(new vdUTMprojection(true), 4)));

            Assert.False(result.IsError(), result.BatchError());
            Assert.False(result.IsFeature());
            Assert.Empty(result.featureSet());
            Assert.True(result.IsBatchFile());
            Assert.True(result.IsFeatureFile());
            Assert.Equal("301", XElement.Load(result.BatchFile()).Element("batch").Element("batchflags").Element("trxCode").Value);
            Assert.Equal("Module", XElement.Load(result.FeatureFile()).Element("PCXModule").Attribute("name").Value);
        }

        /// <summary>A batch that cannot be read comes back as an error, which the screens show as "Error in Batch".</summary>
        [Fact]
        public void BatchResultOfAnError()
        {
            batchResult result = new batchResult(Run("<PCTransAction><batch><trxCode>301</trxCode>"));

            Assert.True(result.IsError());
            Assert.NotEqual(string.Empty, result.BatchError());
            Assert.False(result.IsFeature());
            Assert.False(result.IsBatchFile());
            Assert.False(result.IsFeatureFile());
        }
    }
}
