using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FeatureXML;
using FeatureXML.Entiteiten;
using PCXFeature;
using PCXLibrary;
using PCXModules.ModuleData;
using PCXModules.ModuleView;
using PCXUserControls;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXModules beneath the screens: the view-data (vd*) classes feeding a screen's batch and taking its result back,
    /// batchResult reading each shape BatchProcessControl returns (a computed feature, a file batch, created files, an error),
    /// and the screens' own rules in their helpers (Gauss-Krüger Rechtswert, chart display units).
    /// </summary>
    public class ModulesTests : IDisposable
    {
        /// <summary>
        /// Run hands this folder to BatchProcessControl, so anything a batch writes lands here and
        /// Dispose removes it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pctrans-modules-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// flattening holds the inverse flattening (1/f) of GRS80.
        /// </summary>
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

        /// <summary>The batch as BaseScreen.CreateStep and SetBatchInput build it (BatchTests' builders), from the screen's PcxFeatures.</summary>
        private static string ScreenBatch(int trxCode, PcxFeature from, PcxFeature to, PcxFeature point, string targetType, string targetUnit, int createFiles = 0, string inputInformation = "")
        {
            // A null point leaves the step without an input feature; the input then has to come
            // from the batch's input information.
            return BatchTests.Batch(trxCode, BatchTests.Step(point == null ? null : BatchTests.Feature("FTX_1", point.Feature().ToString()),
                new XElement("PCXFeature", from.Feature()).ToString(), new XElement("PCXFeature", to.Feature()).ToString(), "Module"),
                targetType, targetUnit, "Module", "", inputInformation, createFiles);
        }

        private string Run(string batch)
        {
            return new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);
        }

        /// <summary>VV_UTMprojection GeoToUTM (301): CRSs and input from vdUTMprojection, result read back as SetBatchResult does.</summary>
        private string GeoToUtmBatch(vdUTMprojection vd, int createFiles = 0, string inputInformation = "")
        {
            PcxFeature src = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.definition);
            src.CreateCoordinateReferenceSystem("longlat", Grs80, "PCTrans");
            PcxFeature dst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.definition);
            dst.CreateCoordinateReferenceSystem("tmerc", Grs80, "PCTrans");
            dst.AddProj4ParamsToCRS(vd.UTMProjectionParamsForCRS());
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(vd.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
            // When input information is given, the point is left out and the batch reads the input
            // file instead.
            return ScreenBatch(301, src, dst, inputInformation.Length > 0 ? null : point, "utm", "m", createFiles, inputInformation);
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
            // For a southern latitude this switches the view data to the southern hemisphere,
            // which gives the 10,000,000 m false northing.
            vd.ChangeHemisphere(lat < 0);

            batchResult result = new batchResult(Run(GeoToUtmBatch(vd)));

            Assert.False(result.IsError(), result.BatchError());
            Assert.True(result.IsFeature());
            Assert.True(result.HasOneFeature());
            XElement feature = result.featureSet().Single().Elements("feature").First();
            Assert.Equal("utm", result.special(feature));
            double[] dp = new Point(result.pointA(feature), result.special(feature)).PointInArray();
            // DestinationUTMPoint reads [2] as the hemisphere, with 1 = S and 0 = N. It is set
            // from the source latitude before the assignment.
            dp[2] = vd.SourceGeoPoint[1] < 0 ? 1.0 : 0.0;
            vd.DestinationUTMPoint = dp;

            UTMCoordinate shown = (UTMCoordinate)vd.DestinationUTMPointObject;
            Assert.Equal(east, shown.Eas, 2);
            Assert.Equal(north, shown.Nor, 2);
            Assert.Equal(hem, shown.Hem);
        }

        /// <summary>
        /// UPS screen, Geo to UPS (303): the pole of the stereographic CRS from vdUPSprojection by the sign of the latitude, as the
        /// screen hands it; the result back in the view data. Expected values from the polar stereographic formulas on GRS80.
        /// </summary>
        [Theory]
        [InlineData(85.0, 45.0, 2392767.688, 1607232.312, "N")]
        [InlineData(-85.0, -45.0, 1607232.312, 2392767.688, "S")]
        public void UpsScreenBatchResultBackInViewData(double lat, double lon, double east, double north, string hem)
        {
            vdUPSprojection vd = new vdUPSprojection(true);
            vd.SourceGeoPoint = new[] { lon, lat, 0.0 };
            PcxFeature src = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            src.CreateCoordinateReferenceSystem("longlat", Grs80, "PCTrans");
            PcxFeature dst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            dst.CreateCoordinateReferenceSystem("stere", Grs80, "PCTrans");
            // The pole is chosen by the sign of the latitude. At 45 degrees both offsets from the
            // 2,000,000 m origin are 392767.688 m; at -45 the southern case swaps east and north.
            dst.AddProj4ParamsToCRS(vd.UPSProjectionParamsForCRS(vd.SourceGeoPoint[1] < 0));
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(vd.SourceGeoPoint, PcxFeature.metricUnit.deg, false);

            batchResult result = new batchResult(Run(ScreenBatch(303, src, dst, point, "utm", "m")));

            Assert.False(result.IsError(), result.BatchError());
            XElement feature = result.featureSet().Single().Elements("feature").First();
            double[] p = new Point(result.pointA(feature), result.special(feature)).PointInArray();
            p[2] = vd.SourceGeoPoint[1] < 0 ? 1 : 0;
            vd.DestinationUTMPoint = p;

            UTMCoordinate shown = (UTMCoordinate)vd.DestinationUTMPointObject;
            Assert.Equal(east, shown.Eas, 2);
            Assert.Equal(north, shown.Nor, 2);
            Assert.Equal(hem, shown.Hem);
        }

        /// <summary>The datum of the repository (TransformationParameters), as cdRepository.GetDatumString hands it to CreateCoordinateReferenceSystem.</summary>
        private static PcxFeature Crs(string proj, string datumId, XElement proj4Params = null)
        {
            PcxFeature crs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            // CRSPCTrans is asked for "longlat" whatever proj is; only its datum element is used.
            crs.CreateCoordinateReferenceSystem(proj, XElement.Parse(new TransformationParameters.TransformationParameters().CRSPCTrans(datumId, "longlat", new string[0])).Element("datum").ToString(), "PCTrans");
            if (proj4Params != null)
                crs.AddProj4ParamsToCRS(proj4Params);
            return crs;
        }

        /// <summary>
        /// Area screen, logged (601): GC_Area.BP2_Feature turns AreaPointsToArray's [lat, lon, leg] into a [lon, lat, 0] point and the
        /// leg's line definition per corner; the area read back as SetBatchResult does. The box 52-53N 4-5E with geodetic legs on GRS80
        /// is 7556.566 km2 (Karney; the swapped polygon gave 12272.295).
        /// </summary>
        [Fact]
        public void AreaScreenLoggedGivesTheBox()
        {
            vdGCArea vd = new vdGCArea(false);
            vd.LineType = "Geodetic";
            foreach (double[] corner in new[] { new[] { 4.0, 52, 0 }, new[] { 5.0, 52, 0 }, new[] { 5.0, 53, 0 }, new[] { 4.0, 53, 0 } })
            {
                vd.SourcePoint = corner;
                vd.AddPoint();
            }
            double[] points = vd.AreaPointsToArray();
            string features = string.Empty;
            for (int i = 0; i < points.Length; i += 3)
            {
                PcxFeature point = new PcxFeature(PcxFeature.FeatureType.point, PcxFeature.SpecialType.geo);
                // AreaPointsToArray gives [lat, lon, leg] triples, and the point feature needs
                // [lon, lat]. Without the swap the area is 12272.295 km2.
                point.CreatePointFeature(new[] { points[i + 1], points[i], 0 }, PcxFeature.metricUnit.deg, false);
                PcxFeature line = new PcxFeature(PcxFeature.SpecialType.definition);
                line.CreateLineDefinition(points[i + 2] == 10);
                features += BatchTests.Feature("FTX_" + i, point.Feature().ToString(), line.Feature().ToString());
            }
            PcxFeature crs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            crs.CreateCoordinateReferenceSystem("longlat", Grs80, "PCTrans");

            batchResult result = new batchResult(Run(BatchTests.Batch(601, BatchTests.Step(features, new XElement("PCXFeature", crs.Feature()).ToString(), null, "Module"), "geo", "km2", "Module")));

            // AreaSize comes back as text and is parsed with the invariant culture, so a decimal
            // comma in the local culture cannot misread it.
            vd.AreaSize = Convert.ToDouble(result.AreaSize(result.featureSet().Single().Elements("feature").First()), CultureInfo.InvariantCulture);
            Assert.Equal(7556.566, vd.AreaSize, 3);
        }

        /// <summary>
        /// Gauss-Krüger screen GeoToGK, logged without BeTA2007 (trxCode 3050, ZoneInRechts = zone): the batch puts the zone before the
        /// easting, and SetBatchResult shows it as it comes. DHDN 9.2E 50.5N in zone 3: 3514188.152, 5595909.267 (EPSG:31467, Krüger series on Bessel).
        /// </summary>
        [Fact]
        public void GaussKruegerLoggedShowsTheZoneOnce()
        {
            vdGKprojection vd = new vdGKprojection(false);
            vd.zoneCMInfo = new ZoneCMDO { ZoneNumber = 3, CentralMeridian = 9.0, ZoneInRechtswert = true, FalseEasting = 500000.0, ScaleFactor = 1.0 };
            vd.SourceGeoPoint = new[] { 9.2, 50.5, 0.0 };
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(vd.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
            string step = BatchTests.Step(BatchTests.Feature("FTX_1", point.Feature().ToString()), new XElement("PCXFeature", Crs("longlat", "DHDN;DHDN;Germany").Feature()).ToString(),
                new XElement("PCXFeature", Crs("tmerc", "DHDN;DHDN;Germany", vd.GKProjectionParamsForCRS()).Feature()).ToString(), "Module");

            // The batch flag is ZoneInRechts, while the view data uses ZoneInRechtswert. Zone 3 in
            // front of a 514188.152 m easting gives 3514188.152.
            batchResult result = new batchResult(Run(BatchTests.Batch(3050, step, "gktm", "m", "Module", "<ZoneInRechts>" + vd.zoneCMInfo.ZoneNumber + "</ZoneInRechts>")));
            XElement feature = result.featureSet().Single().Elements("feature").First();
            vd.DestinationXYZPoint = new Point(result.pointA(feature), result.special(feature)).PointInArray();

            Assert.Equal(3514188.152, vd.DestinationXYZPoint[0], 3);
            Assert.Equal(5595909.267, vd.DestinationXYZPoint[1], 3);
        }

        /// <summary>
        /// Tangents to two circles, logged (609): per tangent the result holds two points and an azimuth/distance feature (which has no
        /// specialize); SetBatchResult reads a point only where there is one, and takes the distance as the metres it is.
        /// First outer tangent of 10 km round 52N 4E and 5 km round 52.5N 4.5E on GRS80 (Karney, as BatchTests).
        /// </summary>
        [Fact]
        public void TangentTwoCirclesLoggedResultBackInViewData()
        {
            vdGCTangentTwoCircles vd = new vdGCTangentTwoCircles(false);
            vd.Circle1CentrePoint = new[] { 4.0, 52.0, 0 };
            vd.Circle1Radius = 10000.0;
            vd.Circle2CentrePoint = new[] { 4.5, 52.5, 0 };
            vd.Circle2Radius = 5000.0;
            vd.TangentLine1DistanceUnit = distanceUnit.NM;
            PcxFeature circle1 = new PcxFeature(PcxFeature.SpecialType.geo);
            circle1.CreateCircle(vd.Circle1CentrePoint, PcxFeature.metricUnit.deg, vd.Circle1Radius, PcxFeature.metricUnit.m, false);
            PcxFeature circle2 = new PcxFeature(PcxFeature.SpecialType.geo);
            circle2.CreateCircle(vd.Circle2CentrePoint, PcxFeature.metricUnit.deg, vd.Circle2Radius, PcxFeature.metricUnit.m, false);
            PcxFeature linedef = new PcxFeature(PcxFeature.SpecialType.definition);
            linedef.CreateLineDefinition(false);
            PcxFeature crs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            crs.CreateCoordinateReferenceSystem("longlat", Grs80, "PCTrans");

            string result = Run(BatchTests.Batch(609, BatchTests.Step(BatchTests.Feature("FTX_1", circle1.Feature().ToString(), circle2.Feature().ToString(), linedef.Feature().ToString()), new XElement("PCXFeature", crs.Feature()).ToString(), null, "Module"), "geo", "deg", "Module"));

            batchResult br = new batchResult(result);
            XElement[] tangent1 = br.featureSet().Single().Elements("feature").Take(3).ToArray();
            // The azimuth/distance feature has no point, so pointA is null and no Point is built
            // for it.
            double[][] points = tangent1.Select(f => br.pointA(f) == null ? null : new Point(br.pointA(f), br.special(f)).PointInArray()).ToArray();
            vd.TangentLine1P1 = points[0];
            vd.TangentLine1P2 = points[1];
            Assert.Null(points[2]);
            AziDis aziDis = new AziDis(br.AziDis(tangent1[2]));
            // distUnit is "m", and the unit is set to metres so the view data treats the value as
            // metres.
            vd.TangentLine1Distance = aziDis.distance;
            vd.TangentLine1DistanceUnit = distanceUnit.m;

            Assert.Equal(new[] { 3.881668703, 52.052430054 }, vd.TangentLine1P1.Take(2).Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 4.440498473, 52.526479232 }, vd.TangentLine1P2.Take(2).Select(v => Math.Round(v, 9)));
            Assert.Equal("m", aziDis.distUnit);
            Assert.Equal(65087.434, vd.TangentLine1Distance, 3);
        }

        /// <summary>
        /// Co-ordinate transformation screen, Mercator to RD (505) with real input: the chart point in the display unit (mm.xx) goes to
        /// the batch in metres (DisplayToMeter), as the template does. 52.37N 4.90E on the screen's default Mercator (true scale at 51N,
        /// 3E, 1:1000) is (133375.588, 4309144.362) mm by the ellipsoidal Mercator formulas; it comes out at that point's RD (about 121819, 487014).
        /// </summary>
        [Fact]
        public void TransformationScreenMercatorToRdTakesDisplayUnits()
        {
            vdTransformation vd = new vdTransformation(true);
            vd.SourceXYZPoint = new[] { 133375.588, 4309144.362, 0.0 };
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.xyz);
            // The mm.xx display unit is divided by 1000, so 133375.588 mm goes to the batch as
            // 133.375588 m.
            point.CreatePointFeature(new PCXModules.Converter.MapXYConverter("mm.xx").DisplayToMeter(vd.SourceXYZPoint), PcxFeature.metricUnit.m);

            batchResult result = new batchResult(Run(ScreenBatch(505, Crs("mercsl", vd.SourceXYZDatum, vd.MercatorProjectionParamsForCRS()),
                Crs("rdnap", vd.DestinationRDDatum, vd.RDProjectionParamsForCRS()), point, "rdnap", "m")));
            XElement feature = result.featureSet().Single().Elements("feature").First();
            vd.DestinationRDPoint = new Point(result.pointA(feature), result.special(feature)).PointInArray();

            TransformationParameters.TransformationParameters tp = new TransformationParameters.TransformationParameters();
            double[] rd = new Proj4Transformation.Proj4Transformation().Transform(tp.CRSPCTrans(vd.SourceXYZDatum, "longlat", new string[0]), new[] { 4.90, 52.37, 0.0 },
                tp.CRSPCTrans(vd.DestinationRDDatum, "rdnap", vd.RDProjectionParamsForCRS_sa()));
            // Checked to 0.01 m against a direct Proj4 transform of 4.90E 52.37N into the same RD
            // CRS.
            Assert.Equal(rd[0], vd.DestinationRDPoint[0], 0.01);
            Assert.Equal(rd[1], vd.DestinationRDPoint[1], 0.01);
        }

        /// <summary>
        /// A southern UTM result read back (FeatureXML Point gives hemisphere S as -1): VV_Transformation maps it onto the vd's 1 = S as the UTM
        /// and UPS screens do; vdMGRSprojection takes every non-zero value as S.
        /// </summary>
        [Fact]
        public void SouthernUtmResultShowsS()
        {
            PcxFeature south = new PcxFeature(PcxFeature.SpecialType.utm);
            south.CreatePointFeature(new[] { 259583.222, 6245888.046, 1.0 }, PcxFeature.metricUnit.m);
            batchResult result = new batchResult("<PCTransAction><output><PCXFeatures><PCXModule name=\"Module\">" + BatchTests.Feature("FTX_1", south.Feature().ToString()) +
                                                 "</PCXModule></PCXFeatures></output></PCTransAction>");
            XElement feature = result.featureSet().Single().Elements("feature").First();
            double[] dp = new Point(result.pointA(feature), result.special(feature)).PointInArray();
            // FeatureXML Point gives -1 for south, which is not the view data's 1 = S.
            Assert.Equal(-1.0, dp[2]);

            vdMGRSprojection mgrs = new vdMGRSprojection(true);
            // The MGRS view data gets -1 before the mapping below and still shows S, because it
            // takes any non-zero value as S.
            mgrs.DestinationUTMPoint = dp;
            // The UTM, UPS and transformation view data need 1 for S.
            dp[2] = dp[2] < 0 ? 1.0 : 0.0;
            vdTransformation transformation = new vdTransformation(true);
            transformation.DestinationUTMPoint = dp;

            Assert.Equal("S", ((UTMCoordinate)transformation.DestinationUTMPointObject).Hem);
            Assert.Equal("S", ((UTMCoordinate)mgrs.DestinationUTMPointObject).Hem);
        }

        /// <summary>"Create batch + feature file" (option 4): the result names both files and holds no feature.</summary>
        [Fact]
        public void BatchResultOfCreatedFiles()
        {
            // createFiles 4 writes a batch file and a feature file and returns no feature.
            batchResult result = new batchResult(Run(GeoToUtmBatch(new vdUTMprojection(true), 4)));

            Assert.False(result.IsError(), result.BatchError());
            Assert.False(result.IsFeature());
            Assert.Empty(result.featureSet());
            Assert.True(result.IsBatchFile());
            Assert.True(result.IsFeatureFile());
            Assert.Equal("301", XElement.Load(result.BatchFile()).Element("batch").Element("batchflags").Element("trxCode").Value);
            Assert.Equal("Module", XElement.Load(result.FeatureFile()).Element("PCXModule").Attribute("name").Value);
        }

        /// <summary>
        /// Input from a flat file (BaseScreen.DoBatching with the user's geographic-in and cartesian-out formats): the result
        /// names the written file and holds no single feature to show; the file holds the projected point.
        /// </summary>
        [Fact]
        public void BatchResultOfAFileBatch()
        {
            string input = Path.Combine(dir, "points.txt");
            string output = Path.Combine(dir, "points_exp.txt");
            File.WriteAllText(input, "1 52.950000000 4.280000000 0.000\n");
            GeoDataFormat inGeo = new GeoDataFormat { nr = true, nbefe = true, he = true, nr_separator = "s", LL_separator = "s", dms_separator = ":",
                                                      Hem_separator = "s", hhc_separator = "s", noDecPosition = "9", noDecHeight = "3", comment_char = "#", DecimalSeparator = "." };
            CartDataFormat outCart = new CartDataFormat { nr = true, x = true, y = true, xbefy = true, nr_separator = "s", xyz_separator = "s",
                                                          hhc_separator = "s", noDecPosition = "3", noDecHeight = "3", comment_char = "#", DecimalSeparator = "." };
            string regexIn = inGeo.GetRegex(true);
            XElement inputInformation = new XElement("inputInformation",
                new XElement("batchType", DataCheck.DataFormat.flatfile), new XElement("commentChar", inGeo.comment_char),
                new XElement("nrMatchGroups", inGeo.MatchGroups()), new XElement("inputFile", new Uri(input)), new XElement("outputFile", new Uri(output)),
                new XElement("regexIn", regexIn), new XElement("dataFormatIn", inGeo.GetMetaFlags()),
                new XElement("regexOut", outCart.GetRegex(false)), new XElement("dataFormatOut", outCart.GetMetaFlags()));

            batchResult result = new batchResult(Run(GeoToUtmBatch(new vdUTMprojection(true), 0, inputInformation.ToString())));

            Assert.False(result.IsError(), result.BatchError());
            Assert.True(result.IsFeature());
            // A file batch counts as a feature result but has no single feature to show; the
            // points go to the output file.
            Assert.False(result.HasOneFeature());
            Assert.Empty(result.featureSet());
            string[] written = File.ReadAllText(output).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // written[0] is the point number, followed by easting and northing. This is the same
            // point as the northern UTM case, with the same numbers.
            Assert.Equal(585998.526, double.Parse(written[1], CultureInfo.InvariantCulture), 2);
            Assert.Equal(5867475.193, double.Parse(written[2], CultureInfo.InvariantCulture), 2);
        }

        /// <summary>A result whose module holds no feature has no single feature to show.</summary>
        [Fact]
        public void BatchResultOfAnEmptyModule()
        {
            batchResult result = new batchResult("<PCTransAction><output><PCXFeatures><PCXModule name=\"Module\"/></PCXFeatures></output></PCTransAction>");

            Assert.True(result.IsFeature());
            Assert.False(result.HasOneFeature());
            Assert.Empty(result.featureSet());
        }

        /// <summary>
        /// Input file in degrees and decimal minutes without hemisphere letters (the user's geographic-in format): a negative
        /// degree keeps its minutes on its side, -4 30.000 is 4.5 degrees west. Expected values from Krüger's series on GRS80.
        /// </summary>
        [Fact]
        public void FileBatchInDegreesAndMinutesWithoutHemisphereLetters()
        {
            string input = Path.Combine(dir, "dm.txt"), output = Path.Combine(dir, "dm_exp.txt");
            // The minutes take the degree's sign: -4:30.000 is -(4 + 30/60) = -4.5, not -4 + 0.5 =
            // -3.5.
            File.WriteAllText(input, "1 52:30.000 -4:30.000 0.000\n");
            GeoDataFormat inGeo = new GeoDataFormat { nr = true, m = true, nbefe = true, he = true, nr_separator = "s", LL_separator = "s", dms_separator = ":",
                                                      Hem_separator = "s", hhc_separator = "s", noDecPosition = "3", noDecHeight = "3", comment_char = "#", DecimalSeparator = "." };
            CartDataFormat outCart = new CartDataFormat { nr = true, x = true, y = true, xbefy = true, nr_separator = "s", xyz_separator = "s",
                                                          hhc_separator = "s", noDecPosition = "3", noDecHeight = "3", comment_char = "#", DecimalSeparator = "." };
            string regexIn = inGeo.GetRegex(true);
            XElement inputInformation = new XElement("inputInformation",
                new XElement("batchType", DataCheck.DataFormat.flatfile), new XElement("commentChar", inGeo.comment_char),
                new XElement("nrMatchGroups", inGeo.MatchGroups()), new XElement("inputFile", new Uri(input)), new XElement("outputFile", new Uri(output)),
                new XElement("regexIn", regexIn), new XElement("dataFormatIn", inGeo.GetMetaFlags()),
                new XElement("regexOut", outCart.GetRegex(false)), new XElement("dataFormatOut", outCart.GetMetaFlags()));
            vdUTMprojection vd = new vdUTMprojection(true) { zoneCMInfo = new ZoneCMDO { ZoneNumber = 30, CentralMeridian = -3.0 } };

            Run(GeoToUtmBatch(vd, 0, inputInformation.ToString()));

            string[] written = File.ReadAllText(output).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(398178.397, double.Parse(written[1], CultureInfo.InvariantCulture), 2);
            Assert.Equal(5817709.526, double.Parse(written[2], CultureInfo.InvariantCulture), 2);
        }

        /// <summary>
        /// Gauss-Krüger screen with the zone in the Rechtswert: Synchronize puts the zone before the easting, and the point the screen
        /// stores (XYZpointWOzone) has it taken off again, also for two-digit zones (0..119 on the zone panel).
        /// </summary>
        [Theory]
        [InlineData(2, 2599574.534)]
        [InlineData(12, 12599574.534)]
        public void GaussKruegerZoneInRechtswert(int zone, double rechtswert)
        {
            vdGKprojection vd = new vdGKprojection(false);
            vd.zoneCMInfo = new ZoneCMDO { ZoneNumber = zone, CentralMeridian = 3.0 * zone, ZoneInRechtswert = true, FalseEasting = 500000.0, ScaleFactor = 1.0 };
            vd.SourceXYZPoint = new[] { 599574.534, 5930873.54, 0.0 };

            vd.Synchronize();

            // The zone goes in front of the easting as zone x 1,000,000: 12 gives 12599574.534 for
            // a two-digit zone.
            Assert.Equal(rechtswert, vd.SourceXYZPoint[0], 6);
            // XYZpointWOzone strips the zone again, leaving the bare easting.
            Assert.Equal(599574.534, vd.XYZpointWOzone(false)[0], 6);
        }

        /// <summary>Synchronize on an easting that carries another zone: the zone before the easting is replaced, not added to.</summary>
        [Fact]
        public void GaussKruegerZoneInRechtswertReplacesAnotherZone()
        {
            vdGKprojection vd = new vdGKprojection(false);
            vd.zoneCMInfo = new ZoneCMDO { ZoneNumber = 2, CentralMeridian = 6.0, ZoneInRechtswert = true, FalseEasting = 500000.0, ScaleFactor = 1.0 };
            vd.SourceXYZPoint = new[] { 3599574.534, 5930873.54, 0.0 };

            vd.Synchronize();

            // The 3 already in front is replaced by 2, giving 2599574.534, not 3599574.534 +
            // 2,000,000.
            Assert.Equal(2599574.534, vd.SourceXYZPoint[0], 6);
        }

        /// <summary>
        /// The datums as ModulePanel hands them to the Gauss-Krüger and Lambert screens for a new user (ReposView "All": every
        /// datum of the shipped repository as it is) beside one section of the datum sections a new data store gets (PCTransInfrastructure).
        /// </summary>
        private DatumLibrary ScreenDatums(string section)
        {
            PCXDataLayer.InfraProcessing pdl = new PCXDataLayer.InfraProcessing(dir, 20210630);
            // Sets up a data store in the temp folder, whose datum sections the section repository
            // below reads.
            pdl.Initialize("admin", "adminpw", dir, 20210630);
            DatumsRepository all = new DatumsRepository(pdl.CollectRepository("pctrans"), "pctrans");
            // The first Repository holds every datum as it is; the second holds only the named
            // section.
            return new DatumLibrary(new Repository(all), new Repository(all, new Administration(pdl, null, 20210630).PCXSettings.DatumSectionList, section));
        }

        /// <summary>
        /// Gauss-Krüger screen (ModulePanel.DoGKProjection, the "Germany" section), GeoToGK to BeTA2007 (305) as
        /// VV_GKprojection.CreateBatchContent builds it: to ETRS89, the BeTA2007 grid, RAU-7-01 (DHDN) to zone 3. The point is the
        /// BeTA stand-in's node 52N 9E on DHDN (as BatchTests' 306), on the central meridian: 3500000, 5762750.674 (Bessel).
        /// </summary>
        [Fact]
        public void GaussKruegerScreenWithBeta2007FromTheGermanySection()
        {
            DatumLibrary datums = ScreenDatums("Germany");
            Assert.Equal(new[] { "BeTA2007", "DHDN 1995", "DHDN 2001", "KS42" }, datums.getUserRepos().DatumDisplayNames());
            vdGKprojection vd = new vdGKprojection(true);
            vd.SourceGeoPoint = new[] { 9.000313888889, 52.000030555556, 0.0 };
            vd.DestinationXYZDatum = "BeTA2007";
            vd.zoneCMInfo = new ZoneCMDO { ZoneNumber = 3, CentralMeridian = 9.0, ZoneInRechtswert = true, FalseEasting = 500000.0, ScaleFactor = 1.0 };

            // CheckDatumID turns the display name into a datum id; "BeTA2007" gives
            // "RAU-7-01;DHDN;Germany (FRG)", as checked after the run.
            string to = datums.CheckDatumID(vd.DestinationXYZDatum);
            Func<string, string, string> crs = (type, datum) =>
            {
                PcxFeature f = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                f.CreateCoordinateReferenceSystem(type, datums.GetDatumString(datum), "PCTrans");
                if (type == "tmerc")
                    f.AddProj4ParamsToCRS(vd.GKProjectionParamsForCRS());
                return new XElement("PCXFeature", f.Feature()).ToString();
            };
            PcxFeature point = new PcxFeature(PcxFeature.SpecialType.geo);
            point.CreatePointFeature(vd.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
            // Only the first step carries the point. The second step, from RAU-7-01 to GK, has no
            // feature of its own.
            string steps = BatchTests.Step(BatchTests.Feature("FTX_1", point.Feature().ToString()), crs("longlat", datums.CheckDatumID(vd.SourceGeoDatum)), crs("longlat", "ETRS89;ETRS89;Europe"), "Module")
                           + BatchTests.Step(null, crs("longlat", "RAU-7-01;DHDN;Germany (FRG)"), crs("tmerc", to));

            batchResult result = new batchResult(Run(BatchTests.Batch(305, steps, "gktm", "m", "Module", "<ZoneInRechts>3</ZoneInRechts>")));

            Assert.Equal("RAU-7-01;DHDN;Germany (FRG)", to);
            Assert.False(result.IsError(), result.BatchError());
            XElement feature = result.featureSet().Single().Elements("feature").First();
            double[] gk = new Point(result.pointA(feature), result.special(feature)).PointInArray();
            // On the central meridian the easting is the zone prefix plus the false easting:
            // 3,000,000 + 500,000 = 3500000.
            Assert.Equal(3500000.0, gk[0], 0.001);
            Assert.Equal(5762750.674, gk[1], 0.001);
        }

        /// <summary>
        /// Lambert screen for a new user (ModulePanel.DoLambertProjection: the "Belgium" section as the library's user repository):
        /// SelectLambertDatums for GeoToLamB/LamBToGeo takes its geographic datums with "LAM" in the name.
        /// </summary>
        [Fact]
        public void LambertScreenDatumsForANewUser()
        {
            Repository repo = ScreenDatums("Belgium").getUserRepos();

            // The name filter is upper-cased, so "Lambert" matches "LAM".
            Assert.Equal(new[] { "Belgian Lambert 1972", "Belgian Lambert 2008" }, repo.DatumNamesGeoType().Where(node => node.ToUpper().Contains("LAM")));
        }

        /// <summary>The chart screen's paper units (the display unit chosen in the settings): metres to display and back, and a distance.</summary>
        [Theory]
        [InlineData("m.xxxx", 1.0)]
        [InlineData("dm.xxx", 10.0)]
        [InlineData("cm.xx", 100.0)]
        [InlineData("mm.x", 1000.0)]
        public void ChartDisplayUnits(string unit, double perMetre)
        {
            PCXModules.Converter.MapXYConverter converter = new PCXModules.Converter.MapXYConverter(unit);

            double[] shown = converter.MeterToDisplay(new[] { 0.125, 0.25, 7.0 });
            // Only x and y are scaled; the third value passes through unchanged.
            Assert.Equal(new[] { 0.125 * perMetre, 0.25 * perMetre, 7.0 }, shown);
            // Rounded to 12 digits because dividing back need not give the exact starting double.
            Assert.Equal(new[] { 0.125, 0.25, 7.0 }, converter.DisplayToMeter(shown).Select(v => Math.Round(v, 12)));
            // From (1, 1) to (4, 5) is a 3-4-5 triangle, so the distance is 5 m times the unit's
            // factor.
            Assert.Equal(5.0 * perMetre, converter.DistanceToDisplay(new[] { 1.0, 1.0 }, new[] { 4.0, 5.0 }), 9);
        }

        /// <summary>A batch that cannot be read comes back as an error, which the screens show as "Error in Batch".</summary>
        [Fact]
        public void BatchResultOfAnError()
        {
            // The truncated XML cannot be parsed, so the result is an error and none of the other
            // kinds.
            batchResult result = new batchResult(Run("<PCTransAction><batch><trxCode>301</trxCode>"));

            Assert.True(result.IsError());
            Assert.NotEqual(string.Empty, result.BatchError());
            Assert.False(result.IsFeature());
            Assert.False(result.IsBatchFile());
            Assert.False(result.IsFeatureFile());
        }
    }
}
