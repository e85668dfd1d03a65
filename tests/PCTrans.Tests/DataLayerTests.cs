/*
 * Exercises the data layer against a throwaway data root under the temp folder. Each store test
 * calls NewStore, which initialises the root with an administrator and reopens it, then drives one
 * area through the store's string and XML calls and its events: login, preferences, POI databases,
 * services and polygons, the datum repository, batches, input checks and option files. xUnit
 * builds a new instance for every test, so each test gets its own root from the GUID-based field,
 * and Dispose removes that root afterwards. The Digest tests need no store: they write a small
 * file under the same root and compare its hashes with fixed expected hex strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GeneralControls.Security;
using GeneralUserControls.NotificationCentre;
using PCXDataLayer;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXDataLayer: InfraProcessing as the program drives it (first run by InitPanel, then MainWindow,
    /// PCXLibrary Administration/Manager/Preferences, the module screens), on a data root in a temp folder; Digest (module 705).
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Passed unchanged to every InfraProcessing constructor, to Initialize and to
        /// GenerateOptionFile, so all tests in this class work with one version value.
        /// </summary>
        private const int Version = 20210630;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets a folder
        /// name of its own. Nothing here creates the folder: Initialize or WriteFile does that when
        /// first needed.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "pctrans-dl-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The existence check lets cleanup pass when a test never created the root. The
            // recursive flag removes every file and subfolder that the store or the test wrote,
            // including user folders and calculation logs.
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }

        /// <summary>first run (InitPanel: empty store, Initialize with the administrator), then the next start (MainWindow)</summary>
        private InfraProcessing NewStore()
        {
            // The first instance is opened on an empty home, as before any data root exists, and
            // serves only to run Initialize with the administrator name, the encoded password and
            // the root. The store that is returned is a second instance opened on the
            // now-initialised root, so every test sees the store as a later start would.
            new InfraProcessing("", Version).Initialize("admin", PWencryption.Encrypt("admin", "secret"), home, Version);
            return new InfraProcessing(home, Version);
        }

        private string WriteFile(string name, string content)
        {
            // The name may contain subfolders, such as Addition/Services.xml or my.data/points.
            // CreateDirectory builds every missing folder in the chain and does nothing if it
            // already exists, so the write does not fail for want of a folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(home, name)));
            File.WriteAllText(Path.Combine(home, name), content);
            // The full path is returned so callers can wrap it directly in a Uri.
            return Path.Combine(home, name);
        }

        [Fact]
        public void OpensAnInitialisedDataRootAndRefusesAMissingOne()
        {
            // Opened before NewStore has initialised it, the root is refused: InfraHomeDirectory
            // stays null and the constructor does not throw.
            Assert.Null(new InfraProcessing(home, Version).InfraHomeDirectory);
            InfraProcessing store = NewStore();
            Assert.Equal(home, store.InfraHomeDirectory.LocalPath);
            // An accepted store carries a non-empty session GUID.
            Assert.NotEqual(Guid.Empty, store.SessionID);
        }

        [Fact]
        public void AdministratorAndUsersLogIn()
        {
            InfraProcessing store = NewStore();
            // KOadministration answers with XML whose first users/user element holds the
            // administrator name that was given to Initialize.
            Assert.Equal("admin", XElement.Parse(store.KOadministration()).Element("users").Element("user").Value);
            Assert.True(store.CheckAdmin(PWencryption.Encrypt("admin", "secret")));
            // The password differs only in case, which changes the encoded value, so CheckAdmin
            // refuses it.
            Assert.False(store.CheckAdmin(PWencryption.Encrypt("admin", "Secret")));

            // AdministrateUser returns the resulting user names. Anonymous is listed ahead of bob
            // even though it was never added.
            Assert.Equal(new[] { "Anonymous", "bob" }, store.AdministrateUser("bob", PWencryption.Encrypt("bob", "pw")));
            Assert.True(store.CheckUser("bob", PWencryption.Encrypt("bob", "pw")));
            Assert.False(store.CheckUser("bob", PWencryption.Encrypt("bob", "wrong")));
        }

        [Theory]
        [InlineData("_PCX", true)]       // administrator: system preferences, saved under the empty user
        [InlineData("bob", false)]
        [InlineData("Anonymous", false)] // the anonymous area of the Windows user
        public void CollectsAndSavesPreferences(string user, bool manager)
        {
            InfraProcessing store = NewStore();
            // Only a named user has to be created first; _PCX and Anonymous are used without being
            // added.
            if (user == "bob")
                store.AdministrateUser(user, "x");

            // Fresh preferences default the language to "en". The change to "nl" is made on the
            // parsed copy and reaches the store only through SavePreferencesData.
            XElement prefs = XElement.Parse(store.CollectPreferencesData(user, false, manager));
            Assert.Equal("en", prefs.Element("GeneralSettings").Element("Language").Value);
            prefs.Element("GeneralSettings").Element("Language").Value = "nl";
            // Manager preferences are saved under the empty user name and all others under their
            // own name. Reading back with the same arguments as the first read shows that the save
            // went where CollectPreferencesData looks.
            Assert.True(store.SavePreferencesData(manager ? "" : user, prefs.ToString()));
            Assert.Equal("nl", XElement.Parse(store.CollectPreferencesData(user, false, manager)).Element("GeneralSettings").Element("Language").Value);
        }

        [Fact]
        public void PoiDatabaseStoresUpdatesAndDeletesFeatures()
        {
            InfraProcessing store = NewStore();
            string db = Path.Combine(home, "poi", "harbour");
            // CreatePOIDB returns the database path it was given, and that path doubles as the Uri
            // of every feature call below.
            Assert.Equal(db, store.CreatePOIDB(db, "bob", "harbour"));
            int updates = 0;
            // The handler is attached after the database is created, so only the four feature
            // calls below are counted, one DBupdated each.
            store.DBupdated += (s, e) => updates++;

            Uri poi = new Uri(db);
            // Features are matched by their id element: UPDATE replaces POIM_1's description, and
            // DELETE needs nothing but the id.
            Assert.True(store.CUDpoiFeature(poi, "CREATE", XElement.Parse("<plc><id>POIM_1</id><description>Tower</description></plc>")));
            Assert.True(store.CUDpoiFeature(poi, "CREATE", XElement.Parse("<plc><id>POIM_2</id><description>Buoy</description></plc>")));
            Assert.True(store.CUDpoiFeature(poi, "UPDATE", XElement.Parse("<plc><id>POIM_1</id><description>Lighthouse</description></plc>")));
            Assert.True(store.CUDpoiFeature(poi, "DELETE", XElement.Parse("<plc><id>POIM_2</id></plc>")));
            Assert.Equal(4, updates);
            // After create, create, update and delete, only POIM_1 is left, carrying the updated
            // description.
            Assert.Equal(new[] { "Lighthouse" }, XElement.Parse(store.CollectPoiData(poi)).Elements("plc").Select(p => p.Element("description").Value));
        }

        [Fact]
        public void ReadsServicesAndPolygons()
        {
            InfraProcessing store = NewStore();
            // Without Addition/Services.xml in the root, getServices answers with an error element
            // rather than throwing.
            Assert.StartsWith("<error>", store.getServices());
            WriteFile(Path.Combine("Addition", "Services.xml"), "<Services><service><srvName>Cells</srvName></service></Services>");
            // Once the file exists, the same call returns its content, which parses as XML.
            Assert.Equal("Cells", XElement.Parse(store.getServices()).Element("service").Element("srvName").Value);

            string gml = WriteFile("cells.xml", "<Products xmlns:gml=\"http://www.opengis.net/gml\"><FeatureMember><ID>NL1</ID></FeatureMember></Products>");
            // ReadPolygonFile hands back the file as XML that still holds the FeatureMember
            // elements, namespace declaration included.
            Assert.Equal("NL1", XElement.Parse(store.ReadPolygonFile(new Uri(gml))).Element("FeatureMember").Element("ID").Value);
        }

        [Fact]
        public void CollectsTheDatumRepository()
        {
            InfraProcessing store = NewStore();
            // "pctrans" selects the datum list: a datums root with 22 entries, the same count that
            // PCTransDatumParameters returns in GeodeticChainTests.
            XElement datums = store.CollectRepository("pctrans");
            Assert.Equal("datums", datums.Name.LocalName);
            Assert.Equal(22, datums.Elements().Count());
            Assert.Contains(datums.Elements(), d => d.Element("name").Value == "WGS84");

            XElement projections = store.CollectRepository("Proj4");
            Assert.Equal("projections", projections.Name.LocalName);
            // "Proj4" selects the projection list. Single fails unless EPSG code 28992 occurs
            // exactly once, and that entry must be of type sterea.
            Assert.Equal("sterea", projections.Elements().Single(p => p.Element("Proj4EpsgCode").Value == "28992").Element("Proj4type").Value);
        }

        [Fact]
        public void StartsABatchAndLogsTheSession()
        {
            // the module screen's batch (inverse problem, 603) with the user's log folder from the preferences, as ModulePanel.DoBatch
            InfraProcessing store = NewStore();
            // bob has to exist before his preferences can be read. Their CalculationDataDirectory
            // is what StartBatch receives as its log folder.
            store.AdministrateUser("bob", "x");
            string logDirectory = XElement.Parse(store.CollectPreferencesData("bob", false)).Element("FileSettings").Element("CalculationDataDirectory").Value;
            CalculationLog done = null;
            // done is read right after StartBatch returns, so the assertions rely on BatchDone
            // having fired by then.
            store.BatchDone += (s, e) => done = e;

            // Batch 603 with a single geodetic line feature from 52N 4E to 53N 5E and one CRS
            // step. The first distance in the output must be about 130359.29, within 0.1.
            store.StartBatch(logDirectory, BatchTests.Batch(603, BatchTests.Step(BatchTests.Feature("L", BatchTests.LineAB("geodetic", 52.0, 4.0, 53.0, 5.0)), BatchTests.Crs())));
            Assert.Equal(130359.285521, double.Parse(XElement.Parse(done.CalculationResult).Element("output").Descendants("distance").First().Value, System.Globalization.CultureInfo.InvariantCulture), 0.1);
            // The session is logged in bob's CalculationLog folder as exactly one Sessions_*.xml
            // file.
            Assert.Single(Directory.GetFiles(Path.Combine(home, "Users", "bob", "CalculationLog"), "Sessions_*.xml"));
        }

        [Theory]
        [InlineData("52.0 4.0\n53.5 5.25\n", "match")]
        [InlineData("52.0 4.0\nN52 E4\n", "mismatch")]
        public void ChecksAnInputFileAgainstItsFormat(string lines, string status)
        {
            InfraProcessing store = NewStore();
            // The pattern takes two signed decimal numbers separated by whitespace, and each
            // number must have a decimal point. "53.5 5.25" fits the pattern, while "N52 E4" does
            // not because of its letters. Lines starting with "*" are comments.
            FeatureXML.DataCheck dc = new FeatureXML.DataCheck()
            {
                filenameIn = new Uri(WriteFile("input.txt", lines)),
                matchline = @"^(-?\d+[.]\d+)\s+(-?\d+[.]\d+)$",
                NrMatchGroups = 2,
                CommentChar = "*",
                TypeOfData = FeatureXML.DataCheck.DataFormat.flatfile
            };
            // CheckBatch returns the check as XML, which is rebuilt into a DataCheck so its
            // statusMessage can be read: "match" when both lines fit and "mismatch" when one does
            // not.
            Assert.Equal(status, new FeatureXML.DataCheck(XElement.Parse(store.CheckBatch(dc))).statusMessage);
        }

        [Theory]
        [InlineData("Administration", "information")]
        [InlineData("NoSuchFolder", "fatal")]   // a data-layer error
        public void GenerateOptionFileReportsItsOutcome(string folder, string expected)
        {
            InfraProcessing store = NewStore();
            List<Notification> notes = new List<Notification>();
            // Notifying is the only way the outcome is reported, and Single requires exactly one
            // notification per call.
            store.Notifying += (s, n) => notes.Add(n);

            // The file name is relative to the root. An existing folder such as Administration
            // receives menu.xml along with an information notification. A missing folder yields a
            // fatal notification and no file.
            store.GenerateOptionFile(Path.Combine(folder, "menu.xml"), Version);
            Assert.Equal(expected, notes.Single().Level.ToString());
            Assert.Equal(expected == "information", File.Exists(Path.Combine(home, folder, "menu.xml")));
        }

        #region Digest

        // FIPS 180 / RFC 1321 test vectors for "abc"
        [Theory]
        [InlineData("MD5", "900150983CD24FB0D6963F7D28E17F72")]
        [InlineData("SHA1", "A9993E364706816ABA3E25717850C26C9CD0D89D")]
        [InlineData("SHA256", "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD")]
        [InlineData("SHA384", "CB00753F45A35E8BB5A03D699AC65007272C32AB0EDED1631A8B605A43FF5BED8086072BA1E7CC2358BAECA134C825A7")]
        [InlineData("SHA512", "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F")]
        public void DigestHashesAFileWithEachAlgorithm(string algorithm, string expected)
        {
            // FileHash with false only returns the hash: XML holding one element named after the
            // algorithm, with the hash written as upper-case hex.
            Uri data = new Uri(WriteFile("data.txt", "abc"));
            Assert.Equal(expected, XElement.Parse(new Digest(algorithm).FileHash(data, false)).Element(algorithm).Value);
        }

        /// <summary>"All" on the hashing panel: every algorithm's hash of the file.</summary>
        [Fact]
        public void DigestAllGivesEveryHash()
        {
            Uri data = new Uri(WriteFile("data.txt", "abc"));
            XElement all = XElement.Parse(new Digest("All").FileHash(data, false));
            // "All" produces five elements in a fixed order: MD5, SHA1, SHA256, SHA384, SHA512.
            Assert.Equal(new[] { "MD5", "SHA1", "SHA256", "SHA384", "SHA512" }, all.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", all.Element("SHA1").Value);
        }

        [Fact]
        public void DigestHashFileRoundTrip()
        {
            Uri data = new Uri(WriteFile("data.txt", "abc"));
            // The lower-case algorithm name is accepted. With true, the hash is also written to a
            // file beside the data, named by replacing the extension with the upper-case
            // algorithm: data.txt becomes data.SHA256.
            new Digest("sha256").FileHash(data, true);
            string hashFile = Path.Combine(home, "data.SHA256");
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", File.ReadAllText(hashFile));

            // Built from the enum rather than from a string. CheckFileHash compares a fresh hash
            // of the data with the hash file's content or, when the file is null, with HashString.
            Digest check = new Digest(Digest.HashAlgorithm.SHA256);
            Assert.Equal("<hashCheck><check>OK</check></hashCheck>", check.CheckFileHash(data, new Uri(hashFile)));
            // The comparison ignores case, so lower-case hex still gives OK.
            check.HashString = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
            Assert.Equal("<hashCheck><check>OK</check></hashCheck>", check.CheckFileHash(data, null));
            // A 32-digit MD5 hash checked under SHA256 is rejected as not complying with the
            // algorithm, not reported as a plain mismatch.
            check.HashString = "900150983CD24FB0D6963F7D28E17F72";
            Assert.Equal("<hashCheck><check>Hashstring_and_HashAlgorithm_does_not_comply</check></hashCheck>", check.CheckFileHash(data, null));

            // Changing the data to "abd" after the hash file was written leaves the stored hash
            // stale, so the check reports Fault.
            File.WriteAllText(data.LocalPath, "abd");
            Assert.Equal("<hashCheck><check>Fault</check></hashCheck>", check.CheckFileHash(data, new Uri(hashFile)));
        }

        [Fact]
        public void DigestHashFileOfAFileWithoutExtensionInAFolderWithADot()
        {
            // the hash file is the data file's name plus the algorithm as extension, next to it
            Uri data = new Uri(WriteFile(Path.Combine("my.data", "points"), "abc"));
            // The dot belongs to the folder and points has no extension, so nothing is cut from
            // the name: the hash file is points.MD5 inside my.data.
            new Digest("MD5").FileHash(data, true);
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", File.ReadAllText(Path.Combine(home, "my.data", "points.MD5")));
        }

        #endregion Digest
    }
}
