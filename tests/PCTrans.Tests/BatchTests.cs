using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// Batches as the module screens build them (BaseScreen.CreateStep/SetBatchInput), run through
    /// BatchProcessControl.BatchProcessPCTrans -> TheModules -> FeatureXML lists -> libraries.
    /// </summary>
    public class BatchTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pctrans-batch-" + Guid.NewGuid().ToString("N"));

        public BatchTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        #region batch builders

        private static string F(double v)
        {
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string Crs(string type = "longlat", string parms = "no_defs", double a = 6378137.0, double rf = 298.257222101, string datum = "PCTrans;ETRS89;ETRS89;Europe")
        {
            return "<PCXFeature><feature><featuretype><geometric>CRS</geometric></featuretype><projection><Proj4Comment>PCTrans</Proj4Comment>" +
                   "<Proj4type>" + type + "</Proj4type><Proj4params>" + parms + "</Proj4params><datum><name>" + datum + "</name>" +
                   "<ellipsoide><acronym>E</acronym><name>GRS80</name><axis_a>" + F(a) + "</axis_a><axis_b>0.0</axis_b><flattening>" + F(rf) +
                   "</flattening></ellipsoide></datum></projection></feature></PCXFeature>";
        }

        internal static string Step(string features, string from, string to = null, string module = "M")
        {
            return "<step><from>" + from + "</from>" + (to == null ? "" : "<to>" + to + "</to>") +
                   (features == null ? "<input/>" : "<input><PCXFeatures><PCXModule name=\"" + module + "\">" + features + "</PCXModule></PCXFeatures></input>") + "</step>";
        }

        internal static string Batch(int trxCode, string steps, string targetType = "geo", string targetUnit = "deg", string action = "M", string more = "", string inputInformation = "", int createFiles = 0)
        {
            return "<PCTransAction><batch><trxID>TRX_1</trxID><action>" + action + "</action><batchflags><createFiles>" + createFiles +
                   "</createFiles><trxCode>" + trxCode + "</trxCode><targetType>" + targetType + "</targetType><targetUnit>" + targetUnit +
                   "</targetUnit>" + more + "</batchflags>" + inputInformation + "</batch>" + steps + "</PCTransAction>";
        }

        internal static string Feature(string id, params string[] features)
        {
            return "<PCXFeature><featureID>" + id + "</featureID><featureset>" + string.Concat(features) + "</featureset></PCXFeature>";
        }

        private static string Coord(double lat, double lon)
        {
            return "<pointa><size>deg</size><coordinate><lat>" + F(lat) + "</lat><lon>" + F(lon) + "</lon><hgt>0</hgt></coordinate></pointa>";
        }

        internal static string Pt(double lat, double lon, double h = 0.0)
        {
            return "<feature><featuretype><geometric>point</geometric><specialize>geo</specialize></featuretype>" +
                   Coord(lat, lon).Replace("<hgt>0</hgt>", "<hgt>" + F(h) + "</hgt>") + "</feature>";
        }

        private static string Line(string def, string body)
        {
            return "<feature><featuretype><geometric>line</geometric><specialize>geo</specialize></featuretype><definition>" + def + "</definition>" + body + "</feature>";
        }

        internal static string LineAB(string def, double lat1, double lon1, double lat2, double lon2)
        {
            return Line(def, Coord(lat1, lon1) + Coord(lat2, lon2).Replace("pointa>", "pointb>"));
        }

        internal static string LineAz(string def, double lat, double lon, double az, double dist, string unit = "m")
        {
            return Line(def, Coord(lat, lon) + "<AzimuthDistance><Azimuth><size>deg</size><azimuthAB>" + F(az) + "</azimuthAB></Azimuth>" +
                        "<Distance><size>" + unit + "</size><distance>" + F(dist) + "</distance></Distance></AzimuthDistance>");
        }

        internal static string DefLine(string def)
        {
            return "<feature><featuretype><geometric>line</geometric><specialize>definition</specialize></featuretype><definition>" + def + "</definition></feature>";
        }

        internal static string Circle(double lat, double lon, double r, string unit = "m", string def = "geodetic")
        {
            return "<feature><featuretype><geometric>circle</geometric><specialize>geo</specialize></featuretype>" + Coord(lat, lon) +
                   "<radius><size>" + unit + "</size><r>" + F(r) + "</r><definition>" + def + "</definition></radius></feature>";
        }

        private string Run(string batch)
        {
            return new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);
        }

        /// <summary>The result features of the inline batch: one featureset per input feature.</summary>
        private static List<XElement> ResultSets(string result)
        {
            return XElement.Parse(result).Element("output").Element("PCXFeatures").Element("PCXModule").Elements("PCXFeature")
                           .Select(f => f.Element("featureset")).ToList();
        }

        private static double D(XElement e, string name)
        {
            return double.Parse(e.Descendants(name).First().Value, CultureInfo.InvariantCulture);
        }

        #endregion batch builders

        /// <summary>
        /// Geodetic computations (601-611) on GRS80; expected values from an independent geodesic/rhumb-line solution
        /// (Karney), in the order lat, lon, azimuthAB, azimuthBA, distance, area of the result.
        /// </summary>
        public static IEnumerable<object[]> GeodeticJobs()
        {
            yield return new object[] { 601, "km2", Feature("A1", Pt(52, 4), DefLine("geodetic")) + Feature("A2", Pt(52, 5), DefLine("geodetic")) + Feature("A3", Pt(53, 5), DefLine("geodetic")) + Feature("A4", Pt(53, 4), DefLine("geodetic")),
                new[] { 7556.56571 } };
            yield return new object[] { 602, "deg", Feature("D", LineAz("geodetic", 52.0, 4.0, 45.0, 100000.0)),
                new[] { 52.630891334802, 5.044356833544, 45.0, 225.826512960, 100000.0 } };
            yield return new object[] { 603, "deg", Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)),
                new[] { 30.999223468319, 211.792614549718, 130359.285521 } };
            yield return new object[] { 603, "deg", Feature("L", LineAB("loxodrome", 52.0, 4.0, 53.0, 5.0)),
                new[] { 31.393533462179, 211.393533462179, 130360.326965 } };
            yield return new object[] { 604, "deg", Feature("N", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(52.5, 5.0), DefLine("geodetic")),
                new[] { 52.638211763362, 4.631948973198, 121.499374633, 301.791639755, 29313.866272 } };
            yield return new object[] { 605, "deg", Feature("I", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), LineAB("geodetic", 53.0, 4.0, 52.0, 5.0)),
                new[] { 52.506750008441, 4.5 } };
            // line A by azimuth (geodetic), line B by two points (loxodrome): each line keeps its own type
            yield return new object[] { 605, "deg", Feature("I", LineAz("geodetic", 53.0, 4.0, 135.0, 200000.0), LineAB("loxodrome", 52.0, 4.0, 53.0, 5.0)),
                new[] { 52.621684783271, 4.618990125885 } };
            yield return new object[] { 606, "deg", Feature("C", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Circle(52.5, 4.5, 10000.0)),
                new[] { 52.425152356398, 4.418570281592, 52.578460262230, 4.571859507045 } };
            yield return new object[] { 607, "deg", Feature("C", Circle(52.0, 4.0, 50000.0), Circle(52.0, 4.5, 40000.0)),
                new[] { 52.357732234024, 4.442348962246, 51.642467379750, 4.439307530926 } };
            yield return new object[] { 608, "deg", Feature("T", Pt(52.0, 4.0), Circle(52.5, 4.5, 10000.0), DefLine("geodetic")),
                new[] { 52.534929497052, 4.364271415417, 22.530769310874, 202.818866394629, 64508.669453,
                        52.441524669985, 4.611741479370, 40.154550442018, 220.638062196860, 64508.669453 } };
            // first outer tangent: perpendicular to both radii, at 10000 m and 5000 m from the centres
            yield return new object[] { 609, "deg", Feature("T", Circle(52.0, 4.0, 10000.0), Circle(52.5, 4.5, 5000.0), DefLine("geodetic")),
                new[] { 52.052430054478, 3.881668703414, 52.526479232350, 4.440498473102, 35.641823106425, 216.083924569909, 65087.434185 } };
            yield return new object[] { 610, "deg", Feature("P", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(52.5, 0.0)),
                new[] { 52.5, 4.493250277857 } };
            yield return new object[] { 611, "deg", Feature("P", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(0.0, 4.5)),
                new[] { 52.506750008441, 4.5 } };
        }

        private static readonly string[] ResultValues = { "lat", "lon", "azimuthAB", "azimuthBA", "distance", "area" };

        [Theory]
        [MemberData(nameof(GeodeticJobs))]
        public void GeodeticJobGivesTheKnownValues(int trxCode, string targetUnit, string features, double[] expected)
        {
            string result = Run(Batch(trxCode, Step(features, Crs()), "geo", targetUnit));

            double[] values = XElement.Parse(result).Element("output").Descendants()
                                      .Where(e => ResultValues.Contains(e.Name.LocalName))
                                      .Select(e => double.Parse(e.Value, CultureInfo.InvariantCulture)).ToArray();
            Assert.True(values.Length >= expected.Length, result);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], values[i], expected[i] > 1000.0 ? 0.1 : 1e-5);
            }
        }

        private const string RegexGeo = @"^(\d+)\s+(-?\d{1,3}[.]\d+)\s+(-?\d{1,3}[.]\d+)\s+(-?\d+[.]\d+)$";

        /// <summary>The format check as the settings screen builds it (DataCheck -> DCToXml -> CheckBatchProcess).</summary>
        private XElement Check(string fileName, string content, string matchLine, FeatureXML.DataCheck.DataFormat type)
        {
            string file = Path.Combine(dir, fileName);
            File.WriteAllText(file, content);
            var dc = new FeatureXML.DataCheck { filenameIn = new Uri(file), matchline = matchLine, TypeOfData = type, NrMatchGroups = 4, CommentChar = "#" };
            return XElement.Parse(new BatchProcessControl.BatchProcessControl().CheckBatchProcess(dc.DCToXml().ToString()));
        }

        [Theory]
        [InlineData("# nr lat lon h\r\n1 52.1 5.2 43.125\r\n2 52.2 5.3 1.5\r\n3 52.3 5.4 -2.25", "match", "3", "3", "")]
        [InlineData("1 52.1 5.2 43.125\n2 52.1 abc 4.5\n", "mismatch", "2", "1", "2 52.1 abc 4.5\n")]
        public void CheckOfAFlatFileCountsTheLinesThatMatch(string content, string status, string read, string matched, string notMatched)
        {
            XElement dc = Check("in.txt", content, RegexGeo, FeatureXML.DataCheck.DataFormat.flatfile);

            Assert.Equal(status, dc.Element("Status").Value);
            Assert.Equal(read, dc.Element("DataMatch").Element("Count").Element("linesRead").Value);
            Assert.Equal(matched, dc.Element("DataMatch").Element("Count").Element("linesMatch").Value);
            Assert.Equal(notMatched, dc.Element("DataMatch").Element("FileLines").Value);
        }

        [Fact]
        public void CheckOfAnXmlFileComparesItsSchemaWithTheModuleTemplate()
        {
            string template = new FeatureXML.FeatureSchema("<featureset>" + Pt(0, 0) + "</featureset>").ToString();
            string points = "<PCXFeatures><PCXModule name=\"M\">" + Feature("1", Pt(52, 5, 1)) + Feature("2", Pt(53, 6, 2)) + "</PCXModule></PCXFeatures>";
            string lines = "<PCXFeatures><PCXModule name=\"M\">" + Feature("1", LineAB("geodetic", 52, 4, 53, 5)) + "</PCXModule></PCXFeatures>";

            XElement match = Check("points.xml", points, template, FeatureXML.DataCheck.DataFormat.xml);
            XElement mismatch = Check("lines.xml", lines, template, FeatureXML.DataCheck.DataFormat.xml);

            Assert.Equal("match", match.Element("Status").Value);
            Assert.Equal("mismatch", mismatch.Element("Status").Value);
        }

        [Theory]
        [InlineData(1, true, false, false)]
        [InlineData(2, false, true, false)]
        [InlineData(3, true, false, true)]
        [InlineData(4, true, true, false)]
        [InlineData(5, true, true, true)]
        public void CreateFilesWritesTheBatchAndFeatureFiles(int option, bool batchFile, bool featureFile, bool emptyInput)
        {
            string batch = Batch(603, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()), createFiles: option);

            XElement output = XElement.Parse(Run(batch)).Element("output");

            Assert.Equal(batchFile, output.Element("BatchFile") != null);
            Assert.Equal(featureFile, output.Element("FeatureFile") != null);
            if (batchFile)
            {
                XElement saved = XElement.Load(output.Element("BatchFile").Value);
                Assert.Equal("0", saved.Element("batch").Element("batchflags").Element("createFiles").Value);
                Assert.Equal(emptyInput, !saved.Element("step").Element("input").HasElements);
            }
            if (featureFile)
            {
                XElement saved = XElement.Load(output.Element("FeatureFile").Value);
                Assert.Equal("L", saved.Element("PCXModule").Element("PCXFeature").Element("featureID").Value);
            }
            Assert.Empty(Directory.GetFiles(dir, "Sessions_*.xml"));
        }

        [Fact]
        public void SessionLogKeepsTheActionsOfEachSession()
        {
            string batch = Batch(603, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()));
            Guid session = Guid.NewGuid();
            var bpc = new BatchProcessControl.BatchProcessControl();

            bpc.BatchProcessPCTrans(session, new Uri(dir), batch);
            new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(session, new Uri(dir), batch);
            new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);

            XElement log = XElement.Load(Path.Combine(dir, "Sessions_" + DateTime.Now.ToString("yyyyMMdd") + ".xml"));
            List<XElement> sessions = log.Elements("session").ToList();
            Assert.Equal(2, sessions.Count);
            Assert.Equal(session.ToString(), sessions[0].Element("ID").Value);
            Assert.Equal(2, sessions[0].Elements("PCTransAction").Count());
            Assert.Single(sessions[1].Elements("PCTransAction"));
            Assert.NotNull(sessions[0].Element("PCTransAction").Element("output").Descendants("azimuthAB").FirstOrDefault());
        }

        [Fact]
        public void MalformedBatchGivesAnError()
        {
            XElement result = XElement.Parse(Run("<PCTransAction><batch><trxCode>101</batch>"));

            Assert.Equal("error", result.Name.LocalName);
        }

        [Fact]
        public void UnknownTrxCodeGivesAnEmptyOutput()
        {
            XElement result = XElement.Parse(Run(Batch(612, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()))));

            Assert.False(result.Element("output").HasElements);
        }
    }
}
