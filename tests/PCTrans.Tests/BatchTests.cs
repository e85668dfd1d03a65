/*
 * Runs the batch processor end to end under xUnit. Each test builds a PCTransAction batch as XML
 * text with the static builders (Batch, Step, Feature, the point, line and circle helpers, CrsOf),
 * hands it to BatchProcessControl.BatchProcessPCTrans with a per-test temporary folder as the
 * working Uri, and parses the returned XML to compare named result elements with expected numbers
 * within a tolerance. The folder is created in the constructor and deleted with everything in it
 * in Dispose, so one test's input, output, saved batch and session files never meet another's. The
 * data-driven theories (GeodeticJobs, TransformationJobs, ProjectionJobs, RoundTrips) supply trx
 * codes, batches and expected values, and the projection theory funnels into the transformation
 * theory's checking loop. Flat-file and XML-file batches first write their input into the folder
 * and then read the written output back, while the format checks go through CheckBatchProcess
 * instead of a batch run.
 */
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
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. xUnit builds a new instance for
        /// every test, so each test gets its own folder under the temp path.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pctrans-batch-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before each test. The folder must exist before Run hands it over as the working Uri
        /// and before FlatFile, XmlFile or Check write their input files into it.
        /// </summary>
        public BatchTests()
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// xUnit calls this after each test.
        /// </summary>
        public void Dispose()
        {
            // The recursive flag removes the input and output files, any saved batch or feature
            // files, and the session logs together with the folder.
            Directory.Delete(dir, true);
        }

        #region batch builders

        /// <summary>
        /// The "R" round-trip format with the invariant culture gives text that parses back to the
        /// same double and always uses a dot. The batch text is therefore the same on a machine
        /// whose culture writes a decimal comma, as in UtmWithItsCentralMeridianOnADutchWindows.
        /// </summary>
        private static string F(double v)
        {
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>ETRS89 geographic CRS as PcxFeature.CreateCoordinateReferenceSystem writes it (GRS80, inverse flattening).</summary>
        internal static string Crs()
        {
            // The geodetic jobs use this CRS as the step's from CRS only: they pass no to CRS, so
            // Step writes no <to> element. The ellipsoid is given by axis_a together with the
            // flattening value, with axis_b left at 0.0.
            return "<PCXFeature><feature><featuretype><geometric>CRS</geometric></featuretype><projection><Proj4Comment>PCTrans</Proj4Comment>" +
                   "<Proj4type>longlat</Proj4type><Proj4params>no_defs</Proj4params><datum><name>PCTrans;ETRS89;ETRS89;Europe</name>" +
                   "<ellipsoide><acronym>GRS80</acronym><name>GRS80</name><axis_a>6378137.0</axis_a><axis_b>0.0</axis_b><flattening>298.257222101" +
                   "</flattening></ellipsoide></datum></projection></feature></PCXFeature>";
        }

        /// <summary>
        /// A null features gives an empty &lt;input/&gt;, as the flat-file and XML-file batches use
        /// (their points come from inputInformation) and as the second and later steps of a chained
        /// batch carry. Otherwise the features are wrapped in PCXFeatures and a PCXModule named by
        /// module, "M" by default. RoundTrips passes "{0}" here and replaces it with a real feature
        /// just before the run.
        /// </summary>
        internal static string Step(string features, string from, string to = null, string module = "M")
        {
            return "<step><from>" + from + "</from>" + (to == null ? "" : "<to>" + to + "</to>") +
                   (features == null ? "<input/>" : "<input><PCXFeatures><PCXModule name=\"" + module + "\">" + features + "</PCXModule></PCXFeatures></input>") + "</step>";
        }

        /// <summary>
        /// Builds the root: a batch header with trxID, the action text, and batchflags holding
        /// createFiles, trxCode, targetType, targetUnit and whatever extra flag XML comes in
        /// through more. inputInformation follows batchflags inside batch, and the steps are
        /// siblings of batch. For example, Batch(603, s) yields
        /// ...&lt;trxCode&gt;603&lt;/trxCode&gt;&lt;targetType&gt;geo&lt;/targetType&gt;&lt;targetUnit&gt;deg&lt;/targetUnit&gt;&lt;/batchflags&gt;&lt;/batch&gt;s,
        /// with createFiles 0 and action "M".
        /// </summary>
        internal static string Batch(int trxCode, string steps, string targetType = "geo", string targetUnit = "deg", string action = "M", string more = "", string inputInformation = "", int createFiles = 0)
        {
            return "<PCTransAction><batch><trxID>TRX_1</trxID><action>" + action + "</action><batchflags><createFiles>" + createFiles +
                   "</createFiles><trxCode>" + trxCode + "</trxCode><targetType>" + targetType + "</targetType><targetUnit>" + targetUnit +
                   "</targetUnit>" + more + "</batchflags>" + inputInformation + "</batch>" + steps + "</PCTransAction>";
        }

        /// <summary>
        /// The id is inserted as raw text, so a caller must pass it already escaped.
        /// XmlFileBatchKeepsAFeatureWithAnEscapedCharacter passes "A&amp;amp;B", which reads back
        /// as A&amp;B.
        /// </summary>
        internal static string Feature(string id, params string[] features)
        {
            return "<PCXFeature><featureID>" + id + "</featureID><featureset>" + string.Concat(features) + "</featureset></PCXFeature>";
        }

        /// <summary>
        /// A pointa in degrees with height 0. Pt and LineAB rewrite this exact text by string
        /// replacement, so its tags and the literal "&lt;hgt&gt;0&lt;/hgt&gt;" must stay as they
        /// are.
        /// </summary>
        private static string Coord(double lat, double lon)
        {
            return "<pointa><size>deg</size><coordinate><lat>" + F(lat) + "</lat><lon>" + F(lon) + "</lon><hgt>0</hgt></coordinate></pointa>";
        }

        /// <summary>
        /// Pt swaps Coord's literal "&lt;hgt&gt;0&lt;/hgt&gt;" for the given height. With h = 0, F
        /// gives "0" and the replacement leaves the text unchanged.
        /// </summary>
        private static string Pt(double lat, double lon, double h = 0.0)
        {
            return "<feature><featuretype><geometric>point</geometric><specialize>geo</specialize></featuretype>" +
                   Coord(lat, lon).Replace("<hgt>0</hgt>", "<hgt>" + F(h) + "</hgt>") + "</feature>";
        }

        /// <summary>
        /// The definition text names the line type the computation uses (geodetic or loxodrome in
        /// these tests). The body holds either two points or a start point with an azimuth and
        /// distance.
        /// </summary>
        private static string Line(string def, string body)
        {
            return "<feature><featuretype><geometric>line</geometric><specialize>geo</specialize></featuretype><definition>" + def + "</definition>" + body + "</feature>";
        }

        /// <summary>
        /// The second point comes from renaming Coord's pointa to pointb. The pattern "pointa&gt;"
        /// hits both "&lt;pointa&gt;" and "&lt;/pointa&gt;", so the element stays well formed.
        /// </summary>
        internal static string LineAB(string def, double lat1, double lon1, double lat2, double lon2)
        {
            return Line(def, Coord(lat1, lon1) + Coord(lat2, lon2).Replace("pointa>", "pointb>"));
        }

        /// <summary>
        /// The azimuth is in degrees and the distance in metres. One 604 job swaps
        /// "&lt;size&gt;m&lt;/size&gt;" for NM. Only the distance is affected, because Coord writes
        /// its size as deg.
        /// </summary>
        private static string LineAz(string def, double lat, double lon, double az, double dist)
        {
            return Line(def, Coord(lat, lon) + "<AzimuthDistance><Azimuth><size>deg</size><azimuthAB>" + F(az) + "</azimuthAB></Azimuth>" +
                        "<Distance><size>m</size><distance>" + F(dist) + "</distance></Distance></AzimuthDistance>");
        }

        /// <summary>
        /// A line with a definition but no points. The geodetic jobs add it next to point and
        /// circle features to tell the computation which line type to use between them.
        /// </summary>
        private static string DefLine(string def)
        {
            return "<feature><featuretype><geometric>line</geometric><specialize>definition</specialize></featuretype><definition>" + def + "</definition></feature>";
        }

        /// <summary>
        /// The radius definition is the only "geodetic" text this builder writes. That lets
        /// TwoCirclesMeetOnBothCircles switch both circles to loxodrome radii with a single
        /// Replace.
        /// </summary>
        private static string Circle(double lat, double lon, double r)
        {
            return "<feature><featuretype><geometric>circle</geometric><specialize>geo</specialize></featuretype>" + Coord(lat, lon) +
                   "<radius><size>m</size><r>" + F(r) + "</r><definition>geodetic</definition></radius></feature>";
        }

        /// <summary>
        /// Each call uses a new BatchProcessControl and a new session Guid, with the test folder as
        /// the working Uri. It returns the reply as text: an output element for a batch that runs,
        /// an error root for malformed input.
        /// </summary>
        private string Run(string batch)
        {
            return new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);
        }

        /// <summary>The result PCXFeatures of an inline batch.</summary>
        private static List<XElement> ResultFeatures(string result)
        {
            // Walks output, PCXFeatures and PCXModule, then collects every PCXFeature. If any
            // level is missing, for example in an error reply, Element returns null and the chain
            // throws, which fails the test at this point.
            return XElement.Parse(result).Element("output").Element("PCXFeatures").Element("PCXModule").Elements("PCXFeature").ToList();
        }

        private static double D(XElement e, string name)
        {
            // Takes the first descendant with that name anywhere under e. On an output with
            // several points it therefore reads the first one, which is why the tests narrow e to
            // a single coordinate or course where it matters. The invariant culture reads the dot
            // decimals the batch writes.
            return double.Parse(e.Descendants(name).First().Value, CultureInfo.InvariantCulture);
        }

        #endregion batch builders

        /// <summary>
        /// Geodetic computations (601-611) on GRS80; expected values from an independent geodesic/rhumb-line solution
        /// (Karney), in the order lat, lon, azimuthAB, azimuthBA, distance, area of the result; every result distance is in metres.
        /// </summary>
        public static IEnumerable<object[]> GeodeticJobs()
        {
            // Each row holds a trxCode, a target unit, the features and the expected values. For
            // 601 the four corner points enclose an area. Its one expected value, 7556.56571, is
            // above 1000, so the theory checks it to 0.1.
            yield return new object[] { 601, "km2", Feature("A1", Pt(52, 4), DefLine("geodetic")) + Feature("A2", Pt(52, 5), DefLine("geodetic")) + Feature("A3", Pt(53, 5), DefLine("geodetic")) + Feature("A4", Pt(53, 4), DefLine("geodetic")),
                new[] { 7556.56571 } };
            // 602 goes from a start point along azimuth 45 for 100 km. The row expects the end
            // point, the forward azimuth echoed back, the back azimuth and the 100000 m distance.
            yield return new object[] { 602, "deg", Feature("D", LineAz("geodetic", 52.0, 4.0, 45.0, 100000.0)),
                new[] { 52.630891334802, 5.044356833544, 45.0, 225.826512960, 100000.0 } };
            // The same two points are solved along the geodesic (this row) and the rhumb line (the
            // next row). On the rhumb line the back azimuth is the forward one plus exactly 180
            // (31.3935… and 211.3935…). On the geodesic it is not (30.9992… and 211.7926…), and
            // the two distances differ by about a metre.
            yield return new object[] { 603, "deg", Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)),
                new[] { 30.999223468319, 211.792614549718, 130359.285521 } };
            yield return new object[] { 603, "deg", Feature("L", LineAB("loxodrome", 52.0, 4.0, 53.0, 5.0)),
                new[] { 31.393533462179, 211.393533462179, 130360.326965 } };
            // 604 finds the point on the line nearest to the extra point 52.5N 5E. The row expects
            // that foot point, the azimuths between the two points and the distance.
            yield return new object[] { 604, "deg", Feature("N", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(52.5, 5.0), DefLine("geodetic")),
                new[] { 52.638211763362, 4.631948973198, 121.499374633, 301.791639755, 29313.866272 } };
            // the line by azimuth and a distance in NM: the nearest approach comes in metres (Vincenty, GRS80)
            yield return new object[] { 604, "deg", Feature("N", LineAz("geodetic", 52.0, 3.0, 40.0, 135.0).Replace("<size>m</size>", "<size>NM</size>"), Pt(53.5, 3.5), DefLine("geodetic")),
                new[] { 53.019249536, 4.430047050, 311.134744990, 130.389435338, 81942.278 } };
            // The two geodesics cross like an X over the same square, each mirroring the other
            // about the 4.5E meridian. Their crossing therefore lies at longitude exactly 4.5, and
            // the row expects only the crossing's latitude and longitude.
            yield return new object[] { 605, "deg", Feature("I", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), LineAB("geodetic", 53.0, 4.0, 52.0, 5.0)),
                new[] { 52.506750008441, 4.5 } };
            // line A by azimuth (geodetic), line B by two points (loxodrome): each line keeps its own type
            yield return new object[] { 605, "deg", Feature("I", LineAz("geodetic", 53.0, 4.0, 135.0, 200000.0), LineAB("loxodrome", 52.0, 4.0, 53.0, 5.0)),
                new[] { 52.621684783271, 4.618990125885 } };
            // the mirror: line A by two points (loxodrome), line B by azimuth (geodetic)
            yield return new object[] { 605, "deg", Feature("I", LineAB("loxodrome", 52.0, 4.0, 53.0, 5.0), LineAz("geodetic", 53.0, 4.0, 135.0, 200000.0)),
                new[] { 52.621684783271, 4.618990125885 } };
            // 606 intersects the line with a 10 km circle around 52.5N 4.5E. That centre sits in
            // the middle of the line, so the row expects two points, one on each side of it.
            yield return new object[] { 606, "deg", Feature("C", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Circle(52.5, 4.5, 10000.0)),
                new[] { 52.425152356398, 4.418570281592, 52.578460262230, 4.571859507045 } };
            // a line that misses the circle: no point
            yield return new object[] { 606, "deg", Feature("C", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Circle(52.5, 6.0, 10000.0)),
                new[] { double.NaN, double.NaN, double.NaN, double.NaN } };
            // 608 draws the tangents from the point to the circle. The row expects two tangent
            // points, each with its azimuth pair and distance from the start point. Both distances
            // come out as 64508.669453 m, as tangents from one point to a circle should.
            yield return new object[] { 608, "deg", Feature("T", Pt(52.0, 4.0), Circle(52.5, 4.5, 10000.0), DefLine("geodetic")),
                new[] { 52.534929497052, 4.364271415417, 22.530769310874, 202.818866394629, 64508.669453,
                        52.441524669985, 4.611741479370, 40.154550442018, 220.638062196860, 64508.669453 } };
            // both outer tangents: perpendicular to both radii, at 10000 m and 5000 m from the centres
            yield return new object[] { 609, "deg", Feature("T", Circle(52.0, 4.0, 10000.0), Circle(52.5, 4.5, 5000.0), DefLine("geodetic")),
                new[] { 52.052430054478, 3.881668703414, 52.526479232350, 4.440498473102, 35.641823106425, 216.083924569909, 65087.434185,
                        51.959196253393, 4.129676365176, 52.479342140334, 4.565368772718, 27.052374927434, 207.396733433602, 65087.411189 } };
            // 610 looks for the line's point at latitude 52.5, and 611 (two rows down) for its
            // point at longitude 4.5; the other coordinate is given as 0. The 611 result equals
            // the 605 crossing, which lies on the same line at 4.5E.
            yield return new object[] { 610, "deg", Feature("P", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(52.5, 0.0)),
                new[] { 52.5, 4.493250277857 } };
            yield return new object[] { 611, "deg", Feature("P", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0), Pt(0.0, 4.5)),
                new[] { 52.506750008441, 4.5 } };
        }

        /// <summary>
        /// The values are picked from the output in document order, so only the output's order
        /// decides which value is compared with which expected entry. "area" is listed so the 601
        /// row finds its value.
        /// </summary>
        private static readonly string[] ResultValues = { "lat", "lon", "azimuthAB", "azimuthBA", "distance", "area" };

        [Theory]
        [MemberData(nameof(GeodeticJobs))]
        public void GeodeticJobGivesTheKnownValues(int trxCode, string targetUnit, string features, double[] expected)
        {
            // The CRS is passed as the step's from CRS only, and the target type is geographic in
            // the unit the row gives.
            string result = Run(Batch(trxCode, Step(features, Crs()), "geo", targetUnit));

            XElement output = XElement.Parse(result).Element("output");
            // Every Distance element in the output must be reported in metres. This includes the
            // 604 row whose input distance was given in NM.
            Assert.All(output.Descendants("Distance"), d => Assert.Equal("m", d.Element("size").Value));
            // Collects every descendant named in ResultValues, across all result points, and
            // parses it with the invariant culture. A value that does not parse as a number throws
            // here.
            double[] values = output.Descendants()
                                      .Where(e => ResultValues.Contains(e.Name.LocalName))
                                      .Select(e => double.Parse(e.Value, CultureInfo.InvariantCulture)).ToArray();
            // Passing the whole result as the message shows the output when too few values come
            // back. Values beyond the expected ones are not checked.
            Assert.True(values.Length >= expected.Length, result);
            for (int i = 0; i < expected.Length; i++)
            {
                // Numbers above 1000 (distances in metres, the km² area) are checked to 0.1,
                // everything else (degrees, azimuths) to 1e-5. For example, 100000.0 gets 0.1 and
                // 225.826512960 gets 1e-5.
                Assert.Equal(expected[i], values[i], expected[i] > 1000.0 ? 0.1 : 1e-5);
            }
        }

        /// <summary>608 along a rhumb line: the azimuth and distance given with each tangent point are the rhumb line's from the start point.</summary>
        [Fact]
        public void TangentAlongARhumbLineGivesTheRhumbCourse()
        {
            // The same tangent job as the 608 row of GeodeticJobs, but with a loxodrome definition
            // line.
            string features = Feature("T", Pt(52.0, 4.0), Circle(52.5, 4.5, 10000.0), DefLine("loxodrome"));

            // Batch's defaults give a geographic target in degrees.
            XElement output = XElement.Parse(Run(Batch(608, Step(features, Crs())))).Element("output");

            // The test pairs the i-th coordinate with the i-th AzimuthDistance in document order
            // and checks the first two pairs.
            List<XElement> points = output.Descendants("coordinate").ToList(), courses = output.Descendants("AzimuthDistance").ToList();
            for (int i = 0; i < 2; i++)
            {
                // GetAzimuthDistance takes the semi-major axis and the flattening value of the
                // ellipsoid, then the two points in lon, lat, h order (the reverse of the XML's
                // lat, lon), then two flags. The result of the call with these flags is the
                // reference course: index 0 is the azimuth and index 2 the distance.
                double[] rhumb = new PCTransGeodetic.PCTransGeodetic().GetAzimuthDistance(6378137.0, 298.257222101, new[] { 4.0, 52.0, 0 },
                                                                                         new[] { D(points[i], "lon"), D(points[i], "lat"), 0 }, false, true);
                // The azimuth must agree to 1e-8 degrees.
                Assert.Equal(rhumb[0], D(courses[i], "azimuthAB"), 1e-8);
                // The distance must agree to a millimetre.
                Assert.Equal(rhumb[2], D(courses[i], "distance"), 1e-3);
            }
        }

        /// <summary>607: the points found lie on both circles to the millimetre (1e-8 degrees), with geodesic and with rhumb-line radii.</summary>
        [Theory]
        [InlineData("geodetic", 52.357732234024, 4.442348962246, 51.642467379750, 4.439307530926)]
        [InlineData("loxodrome", 52.357732124722, 4.442347323753, 51.642467492673, 4.439305958943)]
        public void TwoCirclesMeetOnBothCircles(string radius, double lat1, double lon1, double lat2, double lon2)
        {
            // Circles of 50 km and 40 km whose centres lie 0.5 degrees of longitude apart on 52N.
            // The Replace switches both radius definitions to the row's radius type.
            string features = Feature("C", Circle(52.0, 4.0, 50000.0).Replace("geodetic", radius), Circle(52.0, 4.5, 40000.0).Replace("geodetic", radius));

            // 607 intersects the two circles.
            List<XElement> points = XElement.Parse(Run(Batch(607, Step(features, Crs())))).Element("output").Descendants("coordinate").ToList();

            // The first two coordinates of the output are taken as the two meeting points, in the
            // order the expected values list them.
            double[] found = { D(points[0], "lat"), D(points[0], "lon"), D(points[1], "lat"), D(points[1], "lon") };
            double[] expected = { lat1, lon1, lat2, lon2 };
            // Each of the four numbers must agree to 1e-8 degrees.
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(expected[i], found[i], 1e-8);
            }
        }

        /// <summary>
        /// Four groups anchored at both ends: an integer point number, two signed numbers with one
        /// to three integer digits and a required decimal dot, and a signed height with a required
        /// dot. "1 52.1 5.2 43.125" matches, while "2 52.1 abc 4.5" fails at abc.
        /// </summary>
        private const string RegexGeo = @"^(\d+)\s+(-?\d{1,3}[.]\d+)\s+(-?\d{1,3}[.]\d+)\s+(-?\d+[.]\d+)$";

        /// <summary>The format check as the settings screen builds it (DataCheck -> DCToXml -> CheckBatchProcess).</summary>
        private XElement Check(string fileName, string content, string matchLine, FeatureXML.DataCheck.DataFormat type)
        {
            // The file name is joined with the test folder so Dispose removes the file.
            string file = Path.Combine(dir, fileName);
            File.WriteAllText(file, content);
            // matchline carries the regex for a flat file or the schema text for an XML file. The
            // check is set up for four match groups and "#" as the comment character.
            var dc = new FeatureXML.DataCheck { filenameIn = new Uri(file), matchline = matchLine, TypeOfData = type, NrMatchGroups = 4, CommentChar = "#" };
            // DCToXml serializes the DataCheck to the XML text CheckBatchProcess takes, and its
            // XML reply is parsed for the asserts.
            return XElement.Parse(new BatchProcessControl.BatchProcessControl().CheckBatchProcess(dc.DCToXml().ToString()));
        }

        /// <summary>
        /// Each row gives the content, the expected Status, linesRead, linesMatch and the FileLines
        /// text. In the first row the comment line is not counted as read, so four lines in the
        /// file give linesRead 3.
        /// </summary>
        [Theory]
        [InlineData("# nr lat lon h\r\n1 52.1 5.2 43.125\r\n2 52.2 5.3 1.5\r\n3 52.3 5.4 -2.25", "match", "3", "3", "")]
        // LF-only lines keep their last character (the non-matching line is reported whole)
        [InlineData("1 52.1 5.2 43.125\n2 52.1 abc 4.5\n", "mismatch", "2", "1", "2 52.1 abc 4.5\n")]
        // whole degrees match through the fallback without decimals
        [InlineData("1 52 5 43.125\r\n2 52.2 5.3 1.5", "match", "2", "2", "")]
        public void CheckOfAFlatFileCountsTheLinesThatMatch(string content, string status, string read, string matched, string notMatched)
        {
            // Every row goes through the flat-file check with RegexGeo.
            XElement dc = Check("in.txt", content, RegexGeo, FeatureXML.DataCheck.DataFormat.flatfile);

            // Status reads "match" or "mismatch".
            Assert.Equal(status, dc.Element("Status").Value);
            Assert.Equal(read, dc.Element("DataMatch").Element("Count").Element("linesRead").Value);
            Assert.Equal(matched, dc.Element("DataMatch").Element("Count").Element("linesMatch").Value);
            // FileLines carries the non-matching lines and is empty when all lines match.
            Assert.Equal(notMatched, dc.Element("DataMatch").Element("FileLines").Value);
        }

        [Fact]
        public void CheckOfAnXmlFileComparesItsSchemaWithTheModuleTemplate()
        {
            // The template is the schema FeatureSchema generates from a featureset holding one
            // point feature. It is passed as the matchline of an XML check.
            string template = new FeatureXML.FeatureSchema("<featureset>" + Pt(0, 0) + "</featureset>").ToString();
            // Two point features of the same shape as the template, so this file should match.
            string points = "<PCXFeatures><PCXModule name=\"M\">" + Feature("1", Pt(52, 5, 1)) + Feature("2", Pt(53, 6, 2)) + "</PCXModule></PCXFeatures>";
            // A line feature does not fit the point schema, so this file should mismatch.
            string lines = "<PCXFeatures><PCXModule name=\"M\">" + Feature("1", LineAB("geodetic", 52, 4, 53, 5)) + "</PCXModule></PCXFeatures>";

            XElement match = Check("points.xml", points, template, FeatureXML.DataCheck.DataFormat.xml);
            XElement mismatch = Check("lines.xml", lines, template, FeatureXML.DataCheck.DataFormat.xml);

            Assert.Equal("match", match.Element("Status").Value);
            Assert.Equal("mismatch", mismatch.Element("Status").Value);
        }

        /// <summary>
        /// The rows map each createFiles option to the files expected: 1 a batch file, 2 a feature
        /// file, 3 a batch file with an empty input, 4 both files, 5 both with the batch's input
        /// emptied.
        /// </summary>
        [Theory]
        [InlineData(1, true, false, false)]
        [InlineData(2, false, true, false)]
        [InlineData(3, true, false, true)]
        [InlineData(4, true, true, false)]
        [InlineData(5, true, true, true)]
        public void CreateFilesWritesTheBatchAndFeatureFiles(int option, bool batchFile, bool featureFile, bool emptyInput)
        {
            // A 603 job on one line, with the row's option passed as createFiles.
            string batch = Batch(603, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()), createFiles: option);

            XElement output = XElement.Parse(Run(batch)).Element("output");

            // BatchFile and FeatureFile appear in the output exactly when the option asks for
            // them.
            Assert.Equal(batchFile, output.Element("BatchFile") != null);
            Assert.Equal(featureFile, output.Element("FeatureFile") != null);
            if (batchFile)
            {
                // The element's value is a path that XElement.Load can open.
                XElement saved = XElement.Load(output.Element("BatchFile").Value);
                // The saved batch carries createFiles 0 whatever option produced it.
                Assert.Equal("0", saved.Element("batch").Element("batchflags").Element("createFiles").Value);
                // For options 3 and 5 the saved step's input has no child elements. For 1 and 4 it
                // still holds the feature.
                Assert.Equal(emptyInput, !saved.Element("step").Element("input").HasElements);
            }
            if (featureFile)
            {
                XElement saved = XElement.Load(output.Element("FeatureFile").Value);
                // The feature file keeps the PCXModule structure and the feature id "L" of the
                // input.
                Assert.Equal("L", saved.Element("PCXModule").Element("PCXFeature").Element("featureID").Value);
            }
            // With a createFiles option set, the run leaves no Sessions_*.xml log in the folder,
            // unlike the plain runs of SessionLogKeepsTheActionsOfEachSession.
            Assert.Empty(Directory.GetFiles(dir, "Sessions_*.xml"));
        }

        [Fact]
        public void SessionLogKeepsTheActionsOfEachSession()
        {
            // createFiles stays 0 here.
            string batch = Batch(603, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()));
            // The first two runs share this session id, and the third gets a new one.
            Guid session = Guid.NewGuid();
            var bpc = new BatchProcessControl.BatchProcessControl();

            // Each run uses its own BatchProcessControl, so anything the log groups must come from
            // the file, not from shared state in one object.
            bpc.BatchProcessPCTrans(session, new Uri(dir), batch);
            new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(session, new Uri(dir), batch);
            new BatchProcessControl.BatchProcessControl().BatchProcessPCTrans(Guid.NewGuid(), new Uri(dir), batch);

            // The log is one file per day in the working folder, named Sessions_ followed by the
            // date as yyyyMMdd.
            XElement log = XElement.Load(Path.Combine(dir, "Sessions_" + DateTime.Now.ToString("yyyyMMdd") + ".xml"));
            List<XElement> sessions = log.Elements("session").ToList();
            // Three runs under two ids give two session elements, in the order the sessions first
            // appeared.
            Assert.Equal(2, sessions.Count);
            Assert.Equal(session.ToString(), sessions[0].Element("ID").Value);
            // The shared session holds both of its actions, and the other session one.
            Assert.Equal(2, sessions[0].Elements("PCTransAction").Count());
            Assert.Single(sessions[1].Elements("PCTransAction"));
            // Each logged PCTransAction keeps its output, here the azimuthAB of the 603 result.
            Assert.NotNull(sessions[0].Element("PCTransAction").Element("output").Descendants("azimuthAB").FirstOrDefault());
        }

        [Fact]
        public void MalformedBatchGivesAnError()
        {
            // trxCode is never closed, so the text is not well-formed XML. The reply is a root
            // named error rather than an exception.
            XElement result = XElement.Parse(Run("<PCTransAction><batch><trxCode>101</batch>"));

            Assert.Equal("error", result.Name.LocalName);
        }

        [Fact]
        public void UnknownTrxCodeGivesAnEmptyOutput()
        {
            // The geodetic codes in GeodeticJobs run from 601 to 611, and 612 is not one of them.
            // The batch still returns an output element, but it has no children.
            XElement result = XElement.Parse(Run(Batch(612, Step(Feature("L", LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), Crs()))));

            Assert.False(result.Element("output").HasElements);
        }

        #region transformations

        /// <summary>
        /// One shared TransformationParameters serves every CrsOf call. It is static so the static
        /// member-data methods can use it.
        /// </summary>
        private static readonly TransformationParameters.TransformationParameters Tp = new TransformationParameters.TransformationParameters();
        /// <summary>
        /// Each datum string has three semicolon-separated parts, as CRSPCTrans takes them.
        /// </summary>
        private const string Etrs = "ETRS89;ETRS89;Europe", Wgs = "WGS84;WGS84;World", Rd08 = "RDNAP;RDNAP 2008;Netherlands", Ed50 = "ED50;ED50;Europe", Bd72 = "BD72;Belgian datum 72;Belgium";
        /// <summary>
        /// Parameters are "name,value" pairs.
        /// </summary>
        private static readonly string[] RdParams = { "lat_0,52.15616055555", "lon_0,5.38763888888", "x_0,155000", "y_0,463000", "k,0.9999079" };

        /// <summary>A CRS feature as the screens make it from the datum repository (TransformationParameters CRSPCTrans).</summary>
        private static string CrsOf(string datum, string type, params string[] parms)
        {
            // CRSPCTrans gives the projection XML of a CRS feature, and Ecef below relies on it
            // holding a closing </projection> tag.
            return "<PCXFeature><feature><featuretype><geometric>CRS</geometric></featuretype>" + Tp.CRSPCTrans(datum, type, parms) + "</feature></PCXFeature>";
        }

        private static string Utm(string datum, int cm, bool south = false)
        {
            // A transverse Mercator with scale 0.9996 and false easting 500000, using false
            // northing 10000000 when south is set. cm becomes lon_0, so Utm(Wgs, -81) is the zone
            // centred on 81W used for the Toronto point.
            return CrsOf(datum, "tmerc", "lat_0,0", "lon_0," + cm, "k,0.9996", "x_0,500000", "y_0," + (south ? "10000000" : "0"));
        }

        private static string Ecef(string frame, string epoch)
        {
            // Builds an ETRS89 ecef CRS and puts a CRSecef block with frame and epoch at the end
            // of its projection element. The ITRF frame is named only in this block.
            return CrsOf(Etrs, "ecef").Replace("</projection>", "<CRSecef><frame>" + frame + "</frame><epoch>" + epoch + "</epoch></CRSecef></projection>");
        }

        private static string PointOf(string specialize, string coordinates)
        {
            // The coordinates text goes in raw, so the caller chooses the element names (X/Y/Z,
            // eas/nor/hem, NAPHeight and so on). specialize names the kind of coordinate, and size
            // is metres.
            return "<feature><featuretype><geometric>point</geometric><specialize>" + specialize + "</specialize></featuretype><pointa><size>m</size><coordinate>" +
                   coordinates + "</coordinate></pointa></feature>";
        }

        private static string Mgrs(string code, int precision, string zoneparams = "")
        {
            // The forward MGRS jobs pass an empty code and expect the code in the output.
            // zoneparams is raw XML added inside MGRScode.
            return "<feature><featuretype><geometric>mgrs</geometric></featuretype><MGRScode><code>" + code + "</code><precision>" + precision + "</precision>" +
                   zoneparams + "</MGRScode></feature>";
        }

        /// <summary>
        /// One batch per trxCode group, as the module screens build it; expected "element value tolerance" in document order,
        /// from published examples (EPSG Guidance Note 7-2, EUREF TN-1), an independent PROJ computation with the same
        /// parameters, or the shipped grid node the point lies on.
        /// </summary>
        public static IEnumerable<object[]> TransformationJobs()
        {
            // ETRS89 -> ED50 (International 1924, towgs84 -87 -98 -121) and the shift as azimuth/distance
            yield return new object[] { 101, Batch(101, Step(Feature("P", Pt(52.1, 5.2, 43.0)), CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Datum transformation"),
                new[] { "lat 52.100787250719 1e-9", "lon 5.201309142753 1e-9", "hgt 2.977954556 1e-4", "distance 125.38243 1e-3", "height 40.022045444 1e-4" } };
            // EPSG GN 7-2 geographic/geocentric example (WGS 84)
            yield return new object[] { 102, Batch(102, Step(Feature("P", Pt(53 + 48 / 60.0 + 33.82 / 3600, 2 + 7 / 60.0 + 46.38 / 3600, 73.0)), CrsOf(Wgs, "longlat"), CrsOf(Wgs, "ecef")), "ecef", "m", "Geographic to ECEF"),
                new[] { "X 3771793.968 0.001", "Y 140253.342 0.001", "Z 5124304.349 0.001" } };
            // 103 inverts the 102 example. Its expected latitude is the decimal form of
            // 53°48'33.82": 53 + 0.8 + 0.0093944 = 53.8094, and its longitude works the same way:
            // 2 + 0.1166667 + 0.0128833 = 2.12955.
            yield return new object[] { 103, Batch(103, Step(Feature("P", PointOf("ecef", "<X>3771793.968</X><Y>140253.342</Y><Z>5124304.349</Z>")), CrsOf(Wgs, "ecef"), CrsOf(Wgs, "longlat")), "geo", "deg", "ECEF to geographic"),
                new[] { "lat 53.809394444 1e-8", "lon 2.129550000 1e-8", "hgt 73.0 0.001" } };
            // EUREF TN-1: ITRF2014 -> ETRF2000 at epoch 2020.0
            yield return new object[] { 104, Batch(104, Step(Feature("P", PointOf("ecef", "<X>3924687.0</X><Y>301132.0</Y><Z>5001910.0</Z><VX>-0.0145</VX><VY>0.0171</VY><VZ>0.0098</VZ>")), Ecef("ITRF2014", "2020.0"), Ecef("ETRF2000", "2020.0")), "ecef", "m", "ECEF to ECEF"),
                new[] { "X 3924687.4725 0.0002", "Y 301131.5261 0.0002", "Z 5001909.6376 0.0002", "vX -0.000930 0.000002", "vY 0.000199 0.000002", "vZ -0.000755 0.000002" } };
            // RD origin Amersfoort; the RDNAP 2008 correction grid is zero there; NAP = h - N(NLGEO2004) + 0.0088, MSL = h - N(NZ97)
            yield return new object[] { 201, Batch(201, Step(Feature("P", Pt(52.15517440, 5.38720621, 43.0)), CrsOf(Etrs, "longlat"), CrsOf(Rd08, "rdnap", RdParams)) + Step(null, CrsOf(Etrs, "longlat"), CrsOf(Etrs, "longlat")), "rdnap", "m", "ETRS89 to RDNAP2008"),
                new[] { "X 155000.18497 0.001", "Y 463000.23413 0.001", "NAPHeight -0.2551 0.0001", "MSLHeight -0.5702 0.0001", "status 111 0" } };
            // 202 goes back from the RD origin 155000, 463000, with the heights given as NaN. Its
            // second step is ETRS89 to ETRS89 with an empty input.
            yield return new object[] { 202, Batch(202, Step(Feature("P", PointOf("rdnap", "<X>155000</X><Y>463000</Y><Z>NaN</Z><NAPHeight>NaN</NAPHeight><MSLHeight>NaN</MSLHeight>")), CrsOf(Rd08, "rdnap", RdParams), CrsOf(Etrs, "longlat")) + Step(null, CrsOf(Etrs, "longlat"), CrsOf(Etrs, "longlat")), "geo", "deg", "RDNAP2008 to ETRS89"),
                new[] { "lat 52.155172301 1e-8", "lon 5.387203509 1e-8" } };
            // Curacao, Zanderij (Surinam TM without the 500 km false easting), Lambert 1972 (BD72)
            yield return new object[] { 208, Batch(208, Step(Feature("P", Pt(5.8, -55.2, 0.0)), CrsOf(Wgs, "longlat"), CrsOf("ZAN;ZANDERIJ;Suriname", "tmerc", "lat_0,0", "lon_0,-55.68333333333333", "k,0.9996", "x_0,500000", "y_0,0")), "utm", "m", "Surinam"),
                new[] { "eas 53660.903 0.001", "nor 641475.320 0.001", "hem N 0" } };
            // The same Lambert parameters appear in ProjectionJobs as lam72 and in RoundTrips as
            // lambert, each built from its own string.
            yield return new object[] { 215, Batch(215, Step(Feature("P", Pt(50.8, 4.4, 100)), CrsOf(Etrs, "longlat"), CrsOf("BD72;Belgian datum 72;Belgium", "lcc", "lat_1,51.16666723333333", "lat_2,49.8333339", "lat_0,90", "lon_0,4.367486666666666", "x_0,150000.013", "y_0,5400088.438"))
                + Step(null, CrsOf(Etrs, "longlat"), CrsOf("BD72;Belgian datum 72;Belgium", "longlat")), "xyz", "m", "Geographic - Lambert Belgium"),
                new[] { "X 152202.884 0.005", "Y 165505.135 0.005" } };
            // CN Tower, Toronto, UTM 17N
            yield return new object[] { 301, Batch(301, Step(Feature("P", Pt(43 + 38 / 60.0 + 33.24 / 3600, -(79 + 23 / 60.0 + 13.7 / 3600), 0)), CrsOf(Wgs, "longlat"), Utm(Wgs, -81)), "utm", "m", "Geographic to (U)TM"),
                new[] { "eas 630084.3105 0.001", "nor 4833438.5488 0.001" } };
            // The inverse of 301, fed with the rounded 630084 and 4833438. The expected latitude
            // and longitude therefore differ slightly from the 301 input point.
            yield return new object[] { 302, Batch(302, Step(Feature("P", PointOf("utm", "<eas>630084</eas><nor>4833438</nor><hem>N</hem>")), Utm(Wgs, -81), CrsOf(Wgs, "longlat")), "geo", "deg", "(U)TM to geographic"),
                new[] { "lat 43.642561781 1e-8", "lon -79.387142870 1e-8" } };
            // A south polar stereographic: lat_0 -90, scale 0.994 and 2000000 m false easting and
            // northing. The 304 row inverts the same projected values back to -85, 30.
            yield return new object[] { 303, Batch(303, Step(Feature("P", Pt(-85.0, 30.0, 0)), CrsOf(Wgs, "longlat"), CrsOf(Wgs, "stere", "lat_0,-90", "lon_0,0", "k,0.994", "x_0,2000000", "y_0,2000000")), "utm", "m", "Geographic to UPS"),
                new[] { "eas 2277728.6957 0.001", "nor 2481040.2117 0.001", "hem S 0" } };
            yield return new object[] { 304, Batch(304, Step(Feature("P", PointOf("utm", "<eas>2277728.6957</eas><nor>2481040.2117</nor><hem>S</hem>")), CrsOf(Wgs, "stere", "lat_0,-90", "lon_0,0", "k,0.994", "x_0,2000000", "y_0,2000000"), CrsOf(Wgs, "longlat")), "geo", "deg", "UPS to geographic"),
                new[] { "lat -85.0 1e-8", "lon 30.0 1e-8" } };
            // Gauss-Krueger as the screen builds it: GK -> DHDN (same datum), BeTA2007 -> ETRS89; 52N 9E is BeTA node 56 (Xc -1.13" west, Yc 0.11")
            yield return new object[] { 306, Batch(306, Step(Feature("P", PointOf("gktm", "<eas>3500000</eas><nor>5762750.673788</nor><hem>N</hem>")), CrsOf("DHDN;DHDN;Germany", "tmerc", "lat_0,0", "lon_0,9", "k,1", "x_0,500000", "y_0,0"), CrsOf("DHDN;DHDN;Germany", "longlat"))
                + Step(null, CrsOf(Etrs, "longlat"), CrsOf(Etrs, "longlat")), "geo", "deg", "Gauss-Kruger to geographic", "<ZoneInRechts>3</ZoneInRechts>"),
                new[] { "lat 52.000030555556 1e-9", "lon 9.000313888889 1e-9" } };
            // without BeTA2007 (3060) the zone comes off the Rechtswert too: inverse TM on Bessel 1841 (Krüger series)
            yield return new object[] { 3060, Batch(3060, Step(Feature("P", PointOf("gktm", "<eas>3428000</eas><nor>5541000</nor><hem>N</hem>")), CrsOf("DHDN;DHDN;Germany", "tmerc", "lat_0,0", "lon_0,9", "k,1", "x_0,500000", "y_0,0"), CrsOf("DHDN;DHDN;Germany", "longlat")),
                "geo", "deg", "Gauss-Kruger to geographic", "<ZoneInRechts>3</ZoneInRechts>"), new[] { "lat 50.002130739 1e-8", "lon 7.995580729 1e-8" } };
            // MGRS: northern UTM, southern UTM (false northing 10 000 km) and southern UPS (false northing 2000 km), each with its hemisphere
            yield return new object[] { 307, Batch(307, Step(Feature("R", Pt(52.1, 5.2, 0), Mgrs("", 5)) + Feature("S", Pt(-33.8568, 151.2153, 0), Mgrs("", 5)) + Feature("Q", Pt(-85.0, 30.0, 0), Mgrs("", 5)), CrsOf(Wgs, "longlat"), Utm(Wgs, 3))
                + Step(null, CrsOf(Wgs, "longlat"), Utm(Wgs, 3)), "utm", "m", "Geographic to MGRS"),
                new[] { "code 31UFT5068574444 0", "eas 650685.3780 0.001", "nor 5774443.8683 0.001", "hem N 0", "code 56HLH3490152289 0", "eas 334900.5697 0.001", "nor 6252288.7529 0.001", "hem S 0",
                        "code BCS7772981040 0", "eas 2277728.6957 0.001", "nor 2481040.2117 0.001", "hem S 0" } };
            // back from the three kinds (and band N, 0-8 deg N, north); a code CheckMGRSStringInput rejects (first, and after a valid one) gives no point
            string mgrsIn = Feature("X", Mgrs("31ufT43025", 5)) + Feature("P", Mgrs("31UFT4302574389", 5)) + Feature("Y", Mgrs("31U-FT43025", 5)) + Feature("S", Mgrs("21HUB7341468472", 5)) +
                            Feature("A", Mgrs("58CEU4000000000", 5)) + Feature("Q", Mgrs("BCS7772981040", 5)) + Feature("N", Mgrs("31NGE2205642397", 5)) + Feature("M", Mgrs("18NWP0000073242", 5));
            // Eight features go in, but two of the codes are rejected, so the expected list holds
            // six groups of lat, lon, eas, nor and hem, in the order of the features that remain.
            yield return new object[] { 308, Batch(308, Step(mgrsIn, CrsOf(Wgs, "longlat"), Utm(Wgs, 3)) + Step(null, Utm(Wgs, 3), CrsOf(Wgs, "longlat")), "geo", "deg", "MGRS to UTM and geographic"),
                new[] { "lat 52.101540328 1e-8", "lon 5.088218328 1e-8", "eas 643025 0.001", "nor 5774389 0.001", "hem N 0",
                        "lat -34.617813531 1e-8", "lon -58.380781358 1e-8", "eas 373414 0.001", "nor 6168472 0.001", "hem S 0",
                        "lat -78.367580366 1e-8", "lon 166.777328289 1e-8", "eas 540000 0.001", "nor 1300000 0.001", "hem S 0",
                        "lat -85.000000280 1e-8", "lon 30.000038101 1e-8", "eas 2277729 0.001", "nor 2481040 0.001", "hem S 0",
                        "lat 3.999992568 1e-8", "lon 4.999996534 1e-8", "eas 722056 0.001", "nor 442397 0.001", "hem N 0",
                        "lat 7.899993459 1e-8", "lon -75.0 1e-8", "eas 500000 0.001", "nor 873242 0.001", "hem N 0" } };
            // The UTM point is the 308 result for 31UFT4302574389. With zone 31 and CM 3 given in
            // zoneparams, 309 must give back that code at precision 5.
            yield return new object[] { 309, Batch(309, Step(Feature("P", PointOf("utm", "<eas>643025</eas><nor>5774389</nor><hem>N</hem>"), Mgrs("", 5, "<zoneparams><zone>31</zone><CM>3</CM><hem>0</hem><zp4>0</zp4></zoneparams>")), Utm(Wgs, 3), CrsOf(Wgs, "longlat"))
                + Step(null, CrsOf(Wgs, "longlat"), Utm(Wgs, 3)), "utm", "m", "UTM to MGRS"),
                new[] { "code 31UFT4302574389 0" } };
            // EPSG GN 7-2 oblique stereographic example (Amersfoort / RD New)
            yield return new object[] { 403, Batch(403, Step(Feature("P", Pt(53.0, 6.0, 0)), CrsOf(Rd08, "longlat"), CrsOf(Rd08, "sterea", RdParams)), "xyz", "m", "Geographic to stereographic"),
                new[] { "X 196105.283 0.001", "Y 557057.739 0.001" } };
            // 502 goes from the RD origin with NAP height 0 to UTM on ETRS89 with central meridian
            // 3.
            yield return new object[] { 502, Batch(502, Step(Feature("P", PointOf("rdnap", "<X>155000</X><Y>463000</Y><Z>NaN</Z><NAPHeight>0</NAPHeight><MSLHeight>NaN</MSLHeight>")), CrsOf(Rd08, "rdnap", RdParams), Utm(Etrs, 3)), "utm", "m", "RD to (U)TM"),
                new[] { "eas 663303.928 0.001", "nor 5780984.300 0.001", "hem N 0" } };
            // RD/NAP 2018 outside the NAP grid (Paris): no NAP, and the EGM96 geoid stands in for the height of the datum step ("pog")
            yield return new object[] { 230, Batch(230, Step(Feature("P", Pt(48.85, 2.35, 100.0)), CrsOf(Etrs, "longlat"), CrsOf("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", RdParams)), "rdnap", "m", "ETRS89 to RDNAP2018"),
                new[] { "NAPHeight NaN 0", "remark pog 0" } };
            // N and H of the shipped EGM96 stand-in (degree 4, summed by hand: N = 57.1757 m at the ED50 point of 52.37N 4.89E); H = h - N whatever the datum does to h
            yield return new object[] { 701, Batch(701, Step(Feature("P", Pt(52.37, 4.89, 100.0)), CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Geoid to astronomy"),
                new[] { "H 42.8243 0.001" } };
            // back: the 701 result on ETRS89 for 52.37N 4.89E, 100 m (deflection 1.6219" / 0.7783") to the geodetic point, then to ED50 (Helmert by hand: 52.370782233 4.891324667, h 60.0913)
            yield return new object[] { 702, Batch(702, Step(Feature("P", Pt(52.370450497656, 4.890353964463, 100.0)), CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Astronomy to geoid"),
                new[] { "lat 52.370782232643 1e-8", "lon 4.891324666966 1e-8", "N 17.2671 0.002", "H 42.8243 0.002" } };
            // LAT2018 stand-in grid node (4E, 52.5N)
            yield return new object[] { 703, Batch(703, Step(Feature("P", Pt(52.5, 4.0, 0)), CrsOf(Etrs, "longlat"), CrsOf(Etrs, "longlat")), "na", "m", "Tidal reduction levels"),
                new[] { "LAT18G -1.2 1e-9", "LAT18E 40.8114 1e-9", "LAT18S 42.0114 1e-9" } };
            // WMM2020 (the full model) for 52N 5E on 2022-01-01; the published model gives D 2.07036, I 67.14764, F 49300.23 nT
            string date = "<feature><featuretype><geometric>date</geometric></featuretype><date>2022-01-01T00:00:00Z</date></feature>";
            // The three magnetic rows give the same place as geographic, UTM and RD coordinates.
            // All three expect the same declination, inclination and total intensity.
            yield return new object[] { 7040, Batch(7040, Step(Feature("P", Pt(52.0, 5.0, 0), date), CrsOf(Etrs, "longlat"), CrsOf(Wgs, "longlat")), "na", "deg", "Magnetic variation"),
                new[] { "declination 2.070356 1e-5", "inclination 67.147637 1e-5", "total 49300.229 0.01" } };
            // the same place as UTM 31N (its cm replaces the CRS's lon_0) and as RD (whose ellipsoidal height of ~43 m must not reach the model, which takes km)
            yield return new object[] { 7041, Batch(7041, Step(Feature("P", PointOf("utm", "<eas>637294.3659</eas><nor>5762926.8128</nor><cm>3</cm><hem>N</hem>"), date), Utm(Etrs, -81), CrsOf(Wgs, "longlat")), "utm", "m", "Magnetic variation"),
                new[] { "declination 2.070356 1e-5", "inclination 67.147637 1e-5", "total 49300.229 0.01" } };
            // The RD point carries NAPHeight 0 and NaN for the others.
            yield return new object[] { 7042, Batch(7042, Step(Feature("P", PointOf("rdnap", "<X>128410.0925</X><Y>445806.5256</Y><Z>NaN</Z><NAPHeight>0</NAPHeight><MSLHeight>NaN</MSLHeight>"), date), CrsOf(Rd08, "rdnap", RdParams), CrsOf(Wgs, "longlat")), "rdnap", "m", "Magnetic variation"),
                new[] { "declination 2.070356 1e-5", "inclination 67.147637 1e-5", "total 49300.229 0.01" } };
            // on today's date, with which the screen opens (vdMagneticVariation), the shipped WMM2025 is the model (until 2030)
            string today = date.Replace("2022-01-01", DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The date here follows the clock, so this row checks which model name the batch
            // reports for the current date.
            yield return new object[] { 7040, Batch(7040, Step(Feature("P", Pt(52.0, 5.0, 0), today), CrsOf(Etrs, "longlat"), CrsOf(Wgs, "longlat")), "na", "deg", "Magnetic variation"),
                new[] { "definition WMM2025 0" } };
        }

        [Theory]
        [MemberData(nameof(TransformationJobs))]
        public void TransformationJobGivesTheKnownValues(int trxCode, string batch, string[] expected)
        {
            // Shared by ProjectionJobs. Each expected entry is "name value tolerance".
            XElement output = XElement.Parse(Run(batch)).Element("output");

            // Distinct is needed because a name repeats across features; the 308 row lists lat six
            // times but needs it only once in the filter.
            string[] names = expected.Select(e => e.Split(' ')[0]).Distinct().ToArray();
            // Every matching descendant becomes "name value", in document order. Only the first
            // word of an element's value takes part in the comparison below.
            List<string> values = output.Descendants().Where(e => names.Contains(e.Name.LocalName)).Select(e => e.Name.LocalName + " " + e.Value).ToList();
            // There must be at least as many values as expected entries, and trailing extra ones
            // are not checked. The output is shown on failure.
            Assert.True(values.Count >= expected.Length, trxCode + ": " + output);
            for (int i = 0; i < expected.Length; i++)
            {
                string[] want = expected[i].Split(' ');
                string[] got = values[i].Split(' ');
                // The names must line up entry by entry, so the expected list must follow the
                // output's document order.
                Assert.Equal(want[0], got[0]);
                double tolerance = double.Parse(want[2], CultureInfo.InvariantCulture);
                // A value that parses as a number is compared within the tolerance; "status 111 0"
                // must equal 111 exactly. Anything else, such as a hemisphere letter, an MGRS code
                // or a remark, must match as text.
                if (double.TryParse(want[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                    Assert.Equal(number, double.Parse(got[1], CultureInfo.InvariantCulture), tolerance);
                else
                    Assert.Equal(want[1], got[1]);
            }
        }

        /// <summary>
        /// Chart projections (401-408) with the parameters the chart projection screen writes (to_meter = chart scale), Lambert
        /// Belgium 1972 &lt;-&gt; 2008 (217/218) and the co-ordinate transformations (501, 503-507), as their screens build them;
        /// expected values from PROJ 9.1 (pyproj, 3D CRSs) with the same parameters, plus the shipped grids interpolated by hand
        /// (Lambert 72 x/y, hBG geoid, RD 2008 x/y: bilinear between the nodes).
        /// </summary>
        public static IEnumerable<object[]> ProjectionJobs()
        {
            // With to_meter 20000 the output is in chart units of 20000 m, so X 1.8886454422
            // stands for about 37773 m.
            string mer = CrsOf(Etrs, "mercsl", "lat_0,51.891666667", "lon_0,3.95", "x_0,0.0", "y_0,0.0", "lat_1,52.0", "to_meter,20000", "k_0,1.0", "units,m");
            string ste = CrsOf(Etrs, "sterea", "lat_0,52.15616055556", "lon_0,5.387638888889", "x_0,155000", "y_0,463000", "to_meter,1000", "k_0,0.9999079", "units,m");
            string lcc = CrsOf(Etrs, "lcc", "lat_2,52.0", "lat_1,50.0", "lat_0,51.0", "lon_0,3.0", "x_0,500000", "y_0,0", "to_meter,75000", "k_0,1.0", "units,m");
            string gno = CrsOf(Etrs, "gnom", "lat_0,51.0", "lon_0,3.0", "x_0,0", "y_0,0", "to_meter,1.0", "units,m");
            string lam72 = CrsOf(Bd72, "lcc", "lat_1,51.16666723333333", "lat_2,49.8333339", "lat_0,90", "lon_0,4.367486666666666", "x_0,150000.013", "y_0,5400088.438");
            string lam08 = CrsOf(Etrs, "lcc", "lat_2,51.166666666", "lat_1,49.833333333", "lat_0,50.797815", "lon_0,4.3592158333", "x_0,649328", "y_0,665262", "units,m");
            string rd = CrsOf(Rd08, "rdnap", RdParams), geo = CrsOf(Etrs, "longlat"), wgs = CrsOf(Wgs, "longlat");
            // The point 52.5N 4.5E that every inverse projection row must give back.
            string[] home = { "lat 52.5 1e-8", "lon 4.5 1e-8" };
            // mercatorXY is the 401 result, which the 402 and 505 rows feed back in. utmXY is
            // 52.5N 4.5E in UTM 31N, used by the 501 and 503 rows.
            string mercatorXY = "<X>1.8886454422</X><Y>211.5233247336066</Y><Z>0</Z>", utmXY = "<eas>601821.6030</eas><nor>5817709.5263</nor>";
            // Each row holds the trxCode, the action text, the steps, the target type, the extra
            // batchflags and the expected entries.
            yield return new object[] { 401, "Geographic to Mercator", Step(Feature("P", Pt(52.5, 4.5, 0)), geo, mer), "xyz", "", new[] { "X 1.8886454422 1e-9", "Y 211.5233247336 1e-9" } };
            yield return new object[] { 402, "Mercator to geographic", Step(Feature("P", PointOf("xyz", mercatorXY)), mer, geo), "geo", "", home };
            // x_0/y_0 are metres also under to_meter (as in PROJ)
            yield return new object[] { 404, "Stereographic to geographic", Step(Feature("P", PointOf("xyz", "<X>94.72630551658563</X><Y>501.62639648796784</Y><Z>0</Z>")), ste, geo), "geo", "", home };
            yield return new object[] { 405, "Geographic to Lambert", Step(Feature("P", Pt(52.5, 4.5, 0)), geo, lcc), "xyz", "", new[] { "X 8.0250384578 1e-9", "Y 2.2389870920 1e-9" } };
            yield return new object[] { 406, "Lambert to geographic", Step(Feature("P", PointOf("xyz", "<X>8.025038457840896</X><Y>2.238987091987515</Y><Z>0</Z>")), lcc, geo), "geo", "", home };
            yield return new object[] { 407, "Geographic to gnomonic", Step(Feature("P", Pt(52.5, 4.5, 0)), geo, gno), "xyz", "", new[] { "X 101687.1023 1e-3", "Y 168073.8352 1e-3" } };
            yield return new object[] { 408, "Gnomonic to geographic", Step(Feature("P", PointOf("xyz", "<X>101687.10234081889</X><Y>168073.8351772648</Y><Z>0</Z>")), gno, geo), "geo", "", home };
            // 52.5N 4.5E as UTM 31N given with cm 3 (replaces the CRS's lon_0 9) to a TM with lon_0 5
            yield return new object[] { 501, "UTM to TM", Step(Feature("P", PointOf("utm", utmXY + "<cm>3</cm><hem>N</hem>")), Utm(Etrs, 9), CrsOf(Etrs, "tmerc", "lat_0,0", "lon_0,5", "k,1", "x_0,200000", "y_0,-5000000")), "utm", "",
                new[] { "eas 166044.9944 1e-3", "nor 819097.1401 1e-3" } };
            // 503 starts from UTM and 505 from Mercator, but both hold the same point, so both
            // expect the same RD values.
            yield return new object[] { 503, "(U)TM to RD", Step(Feature("P", PointOf("utm", utmXY + "<hem>N</hem>")), Utm(Etrs, 3), rd), "rdnap", "", new[] { "X 94755.6195 1e-3", "Y 501735.9579 1e-3" } };
            // an action starting with "RD" takes the RD grid first; node (100000, 450000): pseudo-RD = RD + (-0.0194, -0.0230) before the Mercator (0.2 mm = 1e-8 chart units)
            yield return new object[] { 504, "RD to Mercator", Step(Feature("P", PointOf("rdnap", "<X>100000</X><Y>450000</Y><Z>NaN</Z><NAPHeight>0</NAPHeight><MSLHeight>NaN</MSLHeight>")), rd, mer), "xyz", "",
                new[] { "X 2.1827462253 1e-8", "Y 208.9240118279 1e-8" } };
            yield return new object[] { 505, "Mercator to RD", Step(Feature("P", PointOf("xyz", mercatorXY)), mer, rd), "rdnap", "", new[] { "X 94755.6195 1e-3", "Y 501735.9579 1e-3" } };
            // Lambert 72 grid node (160000, 160000): (0.103, -0.195) taken off before, and interpolated onto the result after
            yield return new object[] { 506, "Lambert 1972 to (U)TM", Step(Feature("P", PointOf("xyz", "<X>160000</X><Y>160000</Y><Z>0</Z>")), lam72, Utm(Etrs, 3)), "utm", "<useXYGrid>-1</useXYGrid>",
                new[] { "eas 606552.9770 1e-3", "nor 5623160.1168 1e-3" } };
            // 506 runs with useXYGrid -1 and 507 with 1.
            yield return new object[] { 507, "(U)TM to Lambert 1972", Step(Feature("P", PointOf("utm", "<eas>598551.8702663</eas><nor>5634078.3472744</nor><hem>N</hem>")), Utm(Etrs, 3), lam72), "xyz", "<useXYGrid>1</useXYGrid>",
                new[] { "X 152200.5887 1e-3", "Y 171066.9479 1e-3" } };
            // 72 -> 08: grid off, BD72 -> WGS84 -> Lambert 2008, height H + N(hBG) = 50 + 43.4339; 08 -> 72: grid on (its height, BD72 ellipsoidal minus N, is not checked)
            yield return new object[] { 217, "Lambert Belgium 1972 to 2008", Step(Feature("P", PointOf("xyz", "<X>150000</X><Y>165000</Y><Z>50</Z>")), lam72, wgs) + Step(null, wgs, lam08), "xyz", "<useXYGrid>1</useXYGrid>",
                new[] { "X 650000.1851 1e-3", "Y 665000.6464 1e-3", "Z 93.4339 1e-3" } };
            // The two Belgian rows chain two steps through WGS84, and the second step has an empty
            // input.
            yield return new object[] { 218, "Lambert Belgium 2008 to 1972", Step(Feature("P", PointOf("xyz", "<X>650000</X><Y>670000</Y><Z>100</Z>")), lam08, wgs) + Step(null, wgs, lam72), "xyz", "<useXYGrid>1</useXYGrid>",
                new[] { "X 150000.4098 1e-3", "Y 169999.3955 1e-3" } };
        }

        [Theory]
        [MemberData(nameof(ProjectionJobs))]
        public void ProjectionJobGivesTheKnownValues(int trxCode, string action, string steps, string targetType, string flags, string[] expected)
        {
            // The target unit comes from the target type: degrees for geo, metres otherwise. The
            // result is checked by the transformation theory's loop.
            TransformationJobGivesTheKnownValues(trxCode, Batch(trxCode, steps, targetType, targetType == "geo" ? "deg" : "m", action, flags), expected);
        }

        /// <summary>
        /// 701/702 with the shipped EGM96 stand-in: the deflections are the slopes of the geoid between the samples GridService
        /// takes around the point (3" south/north, 3"/cos(lat) west/east; mean earth radius, 1 %), and 702 takes the astronomic point
        /// of 701 back to the point, also south and west.
        /// </summary>
        [Theory]
        [InlineData(52.37, 4.89)]
        [InlineData(-33.9, -58.4)]
        public void GeoidAstronomyDeflectionsAndBack(double lat, double lon)
        {
            // Both runs go from ETRS89 to ETRS89, so only the geoid computation acts on the point.
            string etrs = CrsOf(Etrs, "longlat");

            // The astronomic latitude and longitude from 701 are the input of 702.
            XElement astro = XElement.Parse(Run(Batch(701, Step(Feature("P", Pt(lat, lon, 0)), etrs, etrs), "geo", "deg", "Geoid to astronomy"))).Element("output");
            XElement back = XElement.Parse(Run(Batch(702, Step(Feature("P", Pt(D(astro, "lat"), D(astro, "lon"), 0)), etrs, etrs), "geo", "deg", "Astronomy to geoid"))).Element("output");

            // Indexes 1 to 4 of the result are the geoid samples the difference below uses: 1 and
            // 2 for the north-south slope, 3 and 4 for the east-west one.
            double[] n = new GridService.GridService().GetEGM96Coef(new[] { lon, lat, 0 });
            // arc is the 6" between the two samples as a length on a sphere of radius 6371000 m:
            // 6/3600 × π/180 × 6371000 ≈ 185.33 m. seconds turns radians into arc seconds (about
            // 206265). The east-west samples are 6"/cos(lat) apart in longitude, which is again 6"
            // of arc on the ground, so the same length serves both.
            double arc = 6371000.0 * 6.0 / 3600.0 * Math.PI / 180.0, seconds = 180.0 / Math.PI * 3600.0;
            // Each deflection is the negative slope of the geoid between its two samples, in arc
            // seconds.
            double xi = -(n[2] - n[1]) / arc * seconds, eta = -(n[4] - n[3]) / arc * seconds;
            // The tolerance is 1 % of the expected value, so a deflection of zero would have to
            // match exactly.
            Assert.Equal(xi, D(astro, "latitude"), Math.Abs(xi) * 0.01);
            Assert.Equal(eta, D(astro, "longitude"), Math.Abs(eta) * 0.01);
            // 702 must return the 701 input point to 1e-8 degrees, north and east as well as south
            // and west.
            Assert.Equal(lat, D(back, "lat"), 1e-8);
            Assert.Equal(lon, D(back, "lon"), 1e-8);
        }

        /// <summary>7040 on a date outside every magnetic model: GetWMMInfo's error comes back as the batch's error, as the screen reads it.</summary>
        [Fact]
        public void MagneticVariationOutsideEveryModelGivesAnError()
        {
            string date = "<feature><featuretype><geometric>date</geometric></featuretype><date>2050-01-01T00:00:00Z</date></feature>";

            // batchResult parses the reply text and tells an error reply apart from an output.
            var result = new PCXModules.ModuleView.batchResult(Run(Batch(7040, Step(Feature("P", Pt(52.0, 5.0, 0), date), CrsOf(Etrs, "longlat"), CrsOf(Wgs, "longlat")), "na", "deg", "Magnetic variation")));

            Assert.True(result.IsError());
            // The reply's error text is the one the magnetic model lookup gives for a date none of
            // the models cover.
            Assert.StartsWith("No data found", result.BatchError());
        }

        /// <summary>302 on a Dutch Windows (nl-NL, decimal comma): the central meridian 5.5 given with the point reaches the CRS as 5.5 (Krüger series).</summary>
        [Fact]
        public void UtmWithItsCentralMeridianOnADutchWindows()
        {
            // CurrentCulture is kept so it can be put back.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // nl-NL writes a decimal comma, so if "5.5" were parsed with the current culture it
            // would not read as 5.5.
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            try
            {
                string point = PointOf("utm", "<eas>480000</eas><nor>5800000</nor><cm>5.5</cm><hem>N</hem>");

                // The CRS says lon_0 9, but the point's cm of 5.5 takes its place, and the
                // expected result depends on that.
                XElement output = XElement.Parse(Run(Batch(302, Step(Feature("P", point), Utm(Wgs, 9), CrsOf(Wgs, "longlat")), "geo", "deg", "(U)TM to geographic"))).Element("output");

                Assert.Equal(52.349928557, D(output, "lat"), 1e-8);
                Assert.Equal(5.206374165, D(output, "lon"), 1e-8);
            }
            finally
            {
                // This runs even when an assert fails, so later tests on the same thread do not
                // run under nl-NL.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>Forward batch and the batch back (its input is the forward result), as the two directions of a module.</summary>
        public static IEnumerable<object[]> RoundTrips()
        {
            // Each row holds a trxCode, the start point and height, a forward batch, and a back
            // batch. Both batches carry "{0}" as the first step's input.
            string bd72 = "BD72;Belgian datum 72;Belgium", dhdn = "DHDN;DHDN;Germany", rd18 = "RDNAP18V1;RDNAP 2018V1;Netherlands";
            string lambert = CrsOf(bd72, "lcc", "lat_1,51.16666723333333", "lat_2,49.8333339", "lat_0,90", "lon_0,4.367486666666666", "x_0,150000.013", "y_0,5400088.438");
            string gk = CrsOf(dhdn, "tmerc", "lat_0,0", "lon_0,9", "k,1", "x_0,500000", "y_0,0");
            // WGS84 (ITRF2014) <-> ETRS89 (ETRF2000) with the velocity of the nearest EUREF station
            yield return new object[] { 105, 52.0, 5.0, 40.0,
                Batch(105, Step("{0}", CrsOf(Wgs, "longlat"), CrsOf(Wgs, "ecef")) + Step(null, Ecef("ITRF2014", "2020.0"), Ecef("ETRF2000", "2020.0")) + Step(null, CrsOf(Etrs, "ecef"), CrsOf(Etrs, "longlat")), "geo", "deg", "WGS84 to ETRS89"),
                Batch(106, Step("{0}", CrsOf(Etrs, "longlat"), CrsOf(Etrs, "ecef")) + Step(null, Ecef("ETRF2000", "2020.0"), Ecef("ITRF2014", "2020.0")) + Step(null, CrsOf(Wgs, "ecef"), CrsOf(Wgs, "longlat")), "geo", "deg", "ETRS89 to WGS84") };
            yield return new object[] { 215, 50.8, 4.4, 100.0,
                Batch(215, Step("{0}", CrsOf(Etrs, "longlat"), lambert) + Step(null, CrsOf(Etrs, "longlat"), CrsOf(bd72, "longlat")), "xyz", "m", "Geographic - Lambert Belgium"),
                Batch(216, Step("{0}", lambert, CrsOf(Etrs, "longlat")) + Step(null, CrsOf(Etrs, "longlat"), CrsOf(bd72, "longlat")), "geo", "deg", "Lambert Belgium - geographic") };
            yield return new object[] { 230, 52.15517440, 5.38720621, 43.0,
                Batch(230, Step("{0}", CrsOf(Etrs, "longlat"), CrsOf(rd18, "sterea", RdParams)), "rdnap", "m", "ETRS89 to RDNAP2018"),
                Batch(231, Step("{0}", CrsOf(rd18, "sterea", RdParams), CrsOf(Etrs, "longlat")), "geo", "deg", "RDNAP2018 to ETRS89") };
            // Both directions use trxCode 207 with the island given as a batch flag, only the step
            // direction differs.
            yield return new object[] { 207, 12.1, -68.9, 10.0,
                Batch(207, Step("{0}", CrsOf(Wgs, "longlat"), CrsOf("Curacao;Antilles;Antilles Leewards", "curacaolr")), "xyz", "m", "Antilles", "<trxIsland>Curacao</trxIsland>"),
                Batch(207, Step("{0}", CrsOf("Curacao;Antilles;Antilles Leewards", "curacaolr"), CrsOf(Wgs, "longlat")), "geo", "deg", "Antilles", "<trxIsland>Curacao</trxIsland>") };
            // Gauss-Krueger zone 3 (BeTA2007 grid); the zone number stands before the easting
            yield return new object[] { 305, 52.0, 9.0, 0.0,
                Batch(305, Step("{0}", CrsOf(Etrs, "longlat"), CrsOf(dhdn, "longlat")) + Step(null, CrsOf(dhdn, "longlat"), gk), "gktm", "m", "Geographic to Gauss-Kruger", "<ZoneInRechts>3</ZoneInRechts>"),
                Batch(306, Step("{0}", gk, CrsOf(dhdn, "longlat")) + Step(null, CrsOf(dhdn, "longlat"), CrsOf(Etrs, "longlat")), "geo", "deg", "Gauss-Kruger to geographic", "<ZoneInRechts>3</ZoneInRechts>") };
        }

        [Theory]
        [MemberData(nameof(RoundTrips))]
        public void TransformationAndItsInverseReturnThePoint(int trxCode, double lat, double lon, double h, string forward, string back)
        {
            // The forward run must return exactly one feature, or Single throws.
            XElement there = ResultFeatures(Run(forward.Replace("{0}", Feature("P", Pt(lat, lon, h))))).Single();
            // The forward result feature is put back in as XML text. "{0}" sits inside PCXModule,
            // so it takes the place of a Feature and the back run reads it as its input.
            XElement home = ResultFeatures(Run(back.Replace("{0}", there.ToString()))).Single().Descendants("coordinate").First();

            Assert.Equal(lat, D(home, "lat"), 1e-8);
            Assert.Equal(lon, D(home, "lon"), 1e-8);
            // For 305 the height is not compared. Instead the forward easting must start with 3,
            // the zone number put before it.
            if (trxCode == 305)
                Assert.StartsWith("3", there.Descendants("eas").Single().Value); // Gauss-Krueger drops the height
            else
                Assert.Equal(h, D(home, "hgt"), trxCode == 207 ? 0.05 : 0.001);
        }

        /// <summary>
        /// Like RegexGeo, but it requires exactly nine decimals in latitude and longitude and three
        /// in the height, as in "1 52.100787251 5.201309143 3.103".
        /// </summary>
        private const string RegexGeoOut = @"^(\d+)\s+(-?\d{1,3}[.]\d{9})\s+(-?\d{1,3}[.]\d{9})\s+(-?\d+[.]\d{3})$";

        /// <summary>inputInformation of a flat-file batch (BaseScreen.DoBatching); 1420 = geographic, number, decimal degrees, lat first, height.</summary>
        private string FlatFile(string content, string regexOut = RegexGeoOut, int formatOut = 1420)
        {
            // The input always goes to in.txt in the test folder.
            string input = Path.Combine(dir, "in.txt");
            File.WriteAllText(input, content);
            // Files are given as file URIs. regexOut goes in as it stands, and formatOut defaults
            // to the input format 1420.
            return "<inputInformation><batchType>flatfile</batchType><commentChar>#</commentChar><nrMatchGroups>4</nrMatchGroups><inputFile>" + new Uri(input) +
                   "</inputFile><outputFile>" + new Uri(Path.Combine(dir, "out.txt")) + "</outputFile><regexIn>" + RegexGeo.Replace("<", "&lt;") + "</regexIn><dataFormatIn>1420</dataFormatIn><regexOut>" +
                   regexOut + "</regexOut><dataFormatOut>" + formatOut + "</dataFormatOut></inputInformation>";
        }

        [Fact]
        public void FlatFileBatchWritesTheTransformedLines()
        {
            // a comment, CRLF, LF-only, a line that does not match, and a last line without line end
            string content = "# nr lat lon h\r\n1 52.1 5.2 43.125\r\n2 52.2 5.3 10.75\n3 bad line here\r\n4 52.3 5.4 1.500";
            // An empty step input makes the batch read its points from the file named in
            // inputInformation.
            string batch = Batch(101, Step(null, CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Datum transformation", "", FlatFile(content));

            XElement result = XElement.Parse(Run(batch));

            // The comment and the bad line produce no output. The LF-only line and the last line
            // without a line end are transformed like the CRLF ones, and the heights come out at
            // three decimals as RegexGeoOut asks.
            Assert.Equal(new[] { "1 52.100787251 5.201309143 3.103", "2 52.200783013 5.301309645 -29.024", "4 52.300778762 5.401310145 -38.026" },
                         File.ReadAllLines(Path.Combine(dir, "out.txt")));
            // LinesRead counts the four data lines and not the comment.
            Assert.Equal("4", result.Descendants("LinesRead").Single().Value);
            Assert.Equal("3", result.Descendants("LinesMatched").Single().Value);
        }

        /// <summary>A line longer than 120 bytes (here a comment) does not stop the lines after it.</summary>
        [Fact]
        public void FlatFileBatchReadsPastALongLine()
        {
            // The comment line is "# " plus 200 x's, followed by one data line.
            string content = "# " + new string('x', 200) + "\r\n1 52.1 5.2 43.125\r\n";
            string batch = Batch(101, Step(null, CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Datum transformation", "", FlatFile(content));

            XElement result = XElement.Parse(Run(batch));

            // The data line after the long comment is still read and written.
            Assert.Equal(new[] { "1 52.100787251 5.201309143 3.103" }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
            Assert.Equal("1", result.Descendants("LinesMatched").Single().Value);
        }

        [Fact]
        public void FlatFileBatchOfTwoStepsKeepsStepOneAfterTheFirst500Lines()
        {
            // The datum string for both steps.
            string dhdn = "DHDN;DHDN;Germany";
            // 501 lines with the same point, one more than 500.
            string content = string.Concat(Enumerable.Range(1, 501).Select(i => i + " 52.0 9.0 0.000\r\n"));
            // Step one goes from ETRS89 to DHDN and step two from DHDN to Gauss-Krueger. The
            // output regex asks for three decimals in easting and northing, written in format 392.
            string batch = Batch(305, Step(null, CrsOf(Etrs, "longlat"), CrsOf(dhdn, "longlat")) + Step(null, CrsOf(dhdn, "longlat"), CrsOf(dhdn, "tmerc", "lat_0,0", "lon_0,9", "k,1", "x_0,500000", "y_0,0")),
                                 "gktm", "m", "Geographic to Gauss-Kruger", "<ZoneInRechts>3</ZoneInRechts>", FlatFile(content, @"^(\d+)\s+(\d+[.]\d{3})\s+(\d+[.]\d{3})$", 392));

            Run(batch);

            string[] lines = File.ReadAllLines(Path.Combine(dir, "out.txt"));
            // Every input line gives an output line.
            Assert.Equal(501, lines.Length);
            // Zone 3 is put before the easting of a point on the central meridian, so 500000
            // becomes 3500000.
            Assert.StartsWith("1 35000", lines[0]);
            Assert.Equal(lines[0].Substring(1), lines[500].Substring(3));
        }

        /// <summary>inputInformation of an XML-file batch (BaseScreen.DoBatching): the features in in.xml, the schema of the module's template.</summary>
        private string XmlFile(string features, string template, string input = "in.xml", string output = "out.xml")
        {
            // With features null no input file is written, and the batch reads a file an earlier
            // run produced.
            if (features != null)
                File.WriteAllText(Path.Combine(dir, input), "<PCXFeatures><PCXModule name=\"M\">" + features + "</PCXModule></PCXFeatures>");
            // The schema is made from the template, as the module's screen would make it.
            string xsd = new FeatureXML.FeatureSchema("<featureset>" + template + "</featureset>").ToString();
            // SecurityElement.Escape makes the schema text safe to embed as element text inside
            // inputInformation.
            return "<inputInformation><batchType>xml</batchType><XsdString>" + System.Security.SecurityElement.Escape(xsd) + "</XsdString><inputFile>" + new Uri(Path.Combine(dir, input)) +
                   "</inputFile><outputFile>" + new Uri(Path.Combine(dir, output)) + "</outputFile></inputInformation>";
        }

        /// <summary>
        /// 1200 features (blocks of 500/500/200) come out as one document, formatted as a single block always was (declaration,
        /// CRLF, the indented PCXFeatures); fed back as input (a rerun) the program's own reader takes all 1200.
        /// </summary>
        [Fact]
        public void XmlFileBatchTransformsEveryFeatureAlsoPast500()
        {
            // One ETRS89 to ED50 step, with out.xml as the output of the first run.
            string steps = Step(null, CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), output = Path.Combine(dir, "out.xml");
            // 1200 copies of the same point, with ids P1 to P1200.
            string info = XmlFile(string.Concat(Enumerable.Range(1, 1200).Select(i => Feature("P" + i, Pt(52.1, 5.2, 43.125)))), Pt(0, 0));

            XElement result = XElement.Parse(Run(Batch(101, steps, "geo", "deg", "Datum transformation", "", info)));

            // Each feature counts as one matched line.
            Assert.Equal("1200", result.Descendants("LinesMatched").Single().Value);
            XElement written = XElement.Load(output);
            // The file must be exactly an utf-8 declaration, CRLF, and the indented text
            // XElement.ToString gives for the whole document.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + written, File.ReadAllText(output));
            List<XElement> features = written.Element("PCXModule").Elements("PCXFeature").ToList();
            Assert.Equal(1200, features.Count);
            // The last feature keeps its id and its place in the order.
            Assert.Equal("P1200", features[1199].Element("featureID").Value);
            Assert.Equal(52.100787251, D(features[1199], "lat"), 1e-9);
            Assert.Equal(3.103, D(features[1199], "hgt"), 1e-3);
            // The rerun reads out.xml as input and writes rerun.xml.
            XElement rerun = XElement.Parse(Run(Batch(101, steps, "geo", "deg", "Datum transformation", "", XmlFile(null, Pt(0, 0), "out.xml", "rerun.xml"))));
            Assert.Equal("1200", rerun.Descendants("LinesMatched").Single().Value);
            Assert.Equal(1200, XElement.Load(Path.Combine(dir, "rerun.xml")).Descendants("PCXFeature").Count());
        }

        /// <summary>A feature whose text holds an escaped ampersand is read from the file and written out with it.</summary>
        [Fact]
        public void XmlFileBatchKeepsAFeatureWithAnEscapedCharacter()
        {
            // In the file the id appears as A&amp;B, which an XML reader takes as A&B.
            string info = XmlFile(Feature("A&amp;B", Pt(52.1, 5.2, 43.125)), Pt(0, 0));

            XElement result = XElement.Parse(Run(Batch(101, Step(null, CrsOf(Etrs, "longlat"), CrsOf(Ed50, "longlat")), "geo", "deg", "Datum transformation", "", info)));

            Assert.Equal("1", result.Descendants("LinesMatched").Single().Value);
            // The written file, once parsed, gives the id back as A&B.
            Assert.Equal("A&B", XElement.Load(Path.Combine(dir, "out.xml")).Descendants("featureID").Single().Value);
        }

        /// <summary>7040 from an XML file with one date outside every model: the feature with a good date is kept, the other is left out.</summary>
        [Fact]
        public void MagneticVariationFromAFileKeepsTheGoodDates()
        {
            // "{0}" is filled with a date for each feature and for the template.
            string date = "<feature><featuretype><geometric>date</geometric></featuretype><date>{0}T00:00:00Z</date></feature>";
            // Feature G carries a date a model covers and feature B one no model covers. The
            // template holds a point and a date, so the schema expects both.
            string info = XmlFile(Feature("G", Pt(52.0, 5.0, 0), string.Format(date, "2026-12-10")) + Feature("B", Pt(52.0, 5.0, 0), string.Format(date, "1990-01-01")),
                                  Pt(0, 0) + string.Format(date, "2000-01-01"));

            // No step input, so the features come from in.xml.
            Run(Batch(7040, Step(null, CrsOf(Etrs, "longlat"), CrsOf(Wgs, "longlat")), "na", "deg", "Magnetic variation", "", info));

            // Single asserts that only one feature reached the output.
            XElement feature = XElement.Load(Path.Combine(dir, "out.xml")).Descendants("PCXFeature").Single();
            Assert.Equal("G", feature.Element("featureID").Value);
            // The kept feature names the model used in its first definition element.
            Assert.Equal("WMM2025", feature.Descendants("definition").First().Value);
        }

        #endregion transformations
    }
}
