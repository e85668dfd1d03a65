/*
 * Checks the file-based data store behind IPCTransInfrastructure on a unique temp folder per test,
 * which Dispose removes afterwards. CreateStore is the usual first step: it builds the folder
 * structure stamped with Version and writes the administrator, each call signalling success by
 * returning an empty string. Later calls read and write administration files, per-user folders,
 * preferences, menu and section files, a point-of-interest store and GML publication polygons.
 * Several return XML strings that the tests parse with LINQ to XML, and report failure as a string
 * starting "<error>". The polygon tests hand the parsed footprints on to PrivoZa and
 * PCTransGeodetic, checking the chain end to end.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GeneralControls.Security;
using PCTransInfrastructure;
using PrivoZa;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// IPCTransInfrastructure: the file-based data store on a temp folder, as PCXDataLayer InfraProcessing drives it
    /// (plain folder strings for structure and users, file Uris for the rest; passwords encoded by GeneralControls PWencryption).
    /// </summary>
    public class InfrastructureTests : IDisposable
    {
        /// <summary>
        /// Passed as a string to the create calls and as an int to CheckPathStructure. It reappears
        /// as the ver attribute of the created PCXMenuOptions.xml.
        /// </summary>
        private const int Version = 20210630;
        /// <summary>
        /// Only named here; CreateDataStructure, CreatePoiDB or the test itself creates the folder.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "pctrans-store-" + Guid.NewGuid().ToString("N"));
        private readonly IPCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
        /// <summary>
        /// Uri form of home for the calls taking a Uri; the structure, user and preference-store
        /// calls take the plain string.
        /// </summary>
        private Uri Root { get { return new Uri(home); } }

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, so tests that never created the store
            // still end cleanly.
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }

        private void CreateStore()
        {
            Assert.Equal(string.Empty, infra.CreateDataStructure(home, Version.ToString()));
            // Encrypt takes user name and password. CheckAdmin and CheckUser later compare against
            // the same pair encoded the same way.
            Assert.Equal(string.Empty, infra.GenerateAdministrator(Root, "admin", PWencryption.Encrypt("admin", "secret"), Version.ToString()));
        }

        [Fact]
        public void CreateStructureAndCheckIt()
        {
            // Before CreateStore the folder does not exist, and the check answers false rather
            // than throwing.
            Assert.False(infra.CheckPathStructure(home, Version));
            CreateStore();
            Assert.True(infra.CheckPathStructure(home, Version));
            // All six files are written into the Administration subfolder.
            foreach (string file in new[] { "PCXMenuOptions.xml", "PCXRegionAndDistricts.xml", "PCXDatumSections.xml", "PCXPreferences.xml", "usersLogin.xml", "Administrator.xml" })
                Assert.True(File.Exists(Path.Combine(home, "Administration", file)), file);
            Assert.Equal(Version.ToString(), XDocument.Load(Path.Combine(home, "Administration", "PCXMenuOptions.xml")).Root.Attribute("ver").Value);
        }

        [Theory]
        [InlineData("20200615")]   // store newer than the program: no way back
        [InlineData(null)]         // Administrator.xml gone
        public void CheckPathStructureRefusesAStoreOfAnotherVersion(string storedVersion)
        {
            CreateStore();
            string adminFile = Path.Combine(home, "Administration", "Administrator.xml");
            if (storedVersion == null)
                File.Delete(adminFile);
            // A program version older than the store's (20200615 < Version) is refused. With
            // Administrator.xml deleted, even the matching version is refused.
            Assert.False(infra.CheckPathStructure(home, storedVersion == null ? Version : Convert.ToInt32(storedVersion)));
        }

        [Fact]
        public void AdministratorAndUsersLogIn()
        {
            CreateStore();
            Assert.True(infra.CheckAdmin(Root, PWencryption.Encrypt("admin", "secret")));
            // The password comparison is exact: "Secret" does not match "secret".
            Assert.False(infra.CheckAdmin(Root, PWencryption.Encrypt("admin", "Secret")));

            // CreateUserStructure makes the user's folder with UserMenuOptions.xml and a
            // CalculationLog folder. AddUser separately registers the login and returns every user
            // name, Anonymous first.
            Assert.Equal(string.Empty, infra.CreateUserStructure(home, "bob"));
            Assert.Equal(new[] { "Anonymous", "bob" }, infra.AddUser(home, "bob", PWencryption.Encrypt("bob", "pw")));
            Assert.True(File.Exists(Path.Combine(home, "Users", "bob", "UserMenuOptions.xml")));
            Assert.True(Directory.Exists(Path.Combine(home, "Users", "bob", "CalculationLog")));

            // Names match regardless of case ("BOB"), passwords do not. An unknown name fails, and
            // Anonymous passes with any password.
            Assert.True(infra.CheckUser(Root, "BOB", PWencryption.Encrypt("bob", "pw")));
            Assert.False(infra.CheckUser(Root, "bob", PWencryption.Encrypt("bob", "wrong")));
            Assert.False(infra.CheckUser(Root, "carol", PWencryption.Encrypt("bob", "pw")));
            Assert.True(infra.CheckUser(Root, "Anonymous", "no password needed"));

            // GeneralControls Users reads the same file by the same rule
            Users users = new Users(new Uri(Path.Combine(home, "Administration")), "usersLogin.xml", "Anonymous");
            Assert.True(users.ChallengeUser("Bob", PWencryption.Encrypt("bob", "pw")));
            Assert.False(users.ChallengeUser("bob", PWencryption.Encrypt("bob", "wrong")));
            Assert.False(users.ChallengeUser("carol", ""));
            Assert.True(users.ChallengeUser("anonymous", "anything"));
        }

        [Fact]
        public void CollectAdministration()
        {
            CreateStore();
            infra.CreateUserStructure(home, "bob");
            // The password "x" is stored as given; no login is attempted with it here.
            infra.AddUser(home, "bob", "x");
            // A new anonymous name returns an empty string and is listed afterwards under
            // AnonymousUsers.
            Assert.Equal(string.Empty, infra.CheckAnonymous(Root, "winuser"));
            // SaveStatus(true) shows up in the collected XML as LoginStatus "used".
            Assert.True(infra.SaveStatus(Root, true));

            XElement kickOff = XElement.Parse(infra.CollectAdministration(Root));
            Assert.Equal("used", kickOff.Element("LoginStatus").Value);
            // Users are listed as admin, then Anonymous, then bob.
            Assert.Equal(new[] { "admin", "Anonymous", "bob" }, kickOff.Element("users").Elements("user").Select(u => u.Value));
            Assert.Equal("winuser", kickOff.Element("AnonymousUsers").Element("au").Value);
        }

        [Theory]
        [InlineData("", false)]          // manager: Administration/PCXPreferences.xml
        [InlineData("bob", false)]
        [InlineData("winuser", true)]
        public void StoreAndReadPreferences(string user, bool anonymous)
        {
            // The third argument to CollectUserData is true only for the empty user, the manager.
            // The anonymous name is registered first through CheckAnonymous, and a named user gets
            // its folder.
            CreateStore();
            if (anonymous)
                infra.CheckAnonymous(Root, user);
            else if (user.Length > 0)
                infra.CreateUserStructure(home, user);

            // Every kind of user starts with language "en". Storing "nl" through the string-path
            // call and reading it through the Uri call shows both reach the same file.
            XElement prefs = XElement.Parse(infra.CollectUserData(Root, user, user.Length == 0, anonymous));
            Assert.Equal("en", prefs.Element("GeneralSettings").Element("Language").Value);
            prefs.Element("GeneralSettings").Element("Language").Value = "nl";
            Assert.Equal(string.Empty, infra.StorePreferenceData(home, user, prefs.ToString(), anonymous));
            Assert.Equal("nl", XElement.Parse(infra.CollectUserData(Root, user, user.Length == 0, anonymous)).Element("GeneralSettings").Element("Language").Value);
        }

        [Fact]
        public void ReadingPreferencesOfAnUnknownUserGivesAnError()
        {
            CreateStore();
            // An unknown user gives an error string prefixed with the method name, not an
            // exception.
            Assert.StartsWith("<error>CollectUserData:", infra.CollectUserData(Root, "carol", false, false));
        }

        [Fact]
        public void MenuOptionAndSectionFiles()
        {
            CreateStore();
            string menu = Path.Combine(home, "Administration", "menu.xml");
            // The menu file can be written to any path and carries the version. Its modules
            // include modID 105 but not 107.
            Assert.Equal(string.Empty, infra.GenerateMenuOptionFile(menu, Version));
            XElement modules = XElement.Parse(infra.CollectStandardData(new Uri(menu)));
            Assert.Equal("20210630", modules.Attribute("ver").Value);
            string[] ids = modules.Descendants("modID").Select(m => m.Value).ToArray();
            Assert.Contains("105", ids);
            Assert.DoesNotContain("107", ids);

            string sections = Path.Combine(home, "Administration", "sections.xml");
            // Null content writes the default sections, which include ETRS89. A given XML string
            // then replaces them as written.
            Assert.Equal(string.Empty, infra.GenerateSectionFile(sections, null));
            Assert.Contains("ETRS89", XElement.Parse(infra.CollectStandardData(new Uri(sections))).Descendants("DatumID").Select(d => d.Value));
            Assert.Equal(string.Empty, infra.GenerateSectionFile(sections, "<DatumSections><Section><ID>Own</ID></Section></DatumSections>"));
            Assert.Equal("Own", XElement.Parse(infra.CollectStandardData(new Uri(sections))).Element("Section").Element("ID").Value);

            // A missing file gives an error string rather than an exception.
            Assert.StartsWith("<error>CollectStandardData:", infra.CollectStandardData(new Uri(Path.Combine(home, "missing.xml"))));
        }

        [Fact]
        public void PoiDatabaseCreateUpdateDelete()
        {
            Uri db = new Uri(Path.Combine(home, "poi"));
            // CreatePoiDB returns the folder's local path and writes the given name into
            // PoiData.xml's info element.
            Assert.Equal(db.LocalPath, infra.CreatePoiDB(db, "me", "harbour lights"));
            // Action names match regardless of case, and an unknown action such as MERGE returns
            // false. After creating 1 and 2, updating 1 and deleting 2, only "Buoy A1" remains.
            Assert.True(infra.CUDpoiData(db, "create", "<plc><id>1</id><name>Buoy A</name></plc>"));
            Assert.True(infra.CUDpoiData(db, "CREATE", "<plc><id>2</id><name>Buoy B</name></plc>"));
            Assert.True(infra.CUDpoiData(db, "UPDATE", "<plc><id>1</id><name>Buoy A1</name></plc>"));
            Assert.True(infra.CUDpoiData(db, "DELETE", "<plc><id>2</id></plc>"));
            Assert.False(infra.CUDpoiData(db, "MERGE", "<plc><id>1</id></plc>"));

            XElement plcs = XElement.Parse(infra.CollectPoiData(db));
            Assert.Equal(new[] { "Buoy A1" }, plcs.Elements("plc").Select(p => p.Element("name").Value));
            Assert.Equal("harbour lights", XDocument.Load(Path.Combine(home, "poi", "PoiData.xml")).Root.Element("info").Element("name").Value);
        }

        [Fact]
        public void CellTestReadsPublicationPolygonsFromGml()
        {
            // PCXModules GC_CellTest: PCTransInfrastructure CollectPolygons -> PrivoZa ThePolygons -> PCTransGeodetic Interior on each ENC footprint ([lat, lon] pairs)
            Directory.CreateDirectory(home);
            string gml = Path.Combine(home, "products.xml");
            // Two features are written: an ENC whose srsName has the nlho: prefix, and a paper
            // chart with an EPSG srsName and a four-point ring.
            File.WriteAllText(gml,
                "<Products xmlns:gml=\"http://www.opengis.net/gml\">" +
                "<FeatureMember><ID>NL1234</ID><Name>Waddenzee</Name><Timestamp>2020-01-01</Timestamp><Number>1234</Number><Type>ENC</Type><Edition>3</Edition><Version>1</Version>" +
                "<FMGeoExtent srsName=\"nlho:WGS84:WGS84:World\"><gml:Polygon><gml:exterior><gml:LinearRing>" +
                "<gml:posList>52 4 53 4 53 5 52 5 52 4</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></FMGeoExtent></FeatureMember>" +
                "<FeatureMember><ID>NL1810</ID><Name>Paper</Name><Type>Paper</Type>" +
                "<FMGeoExtent srsName=\"EPSG:4326\"><gml:Polygon><gml:exterior><gml:LinearRing>" +
                "<gml:posList>50 3 51 3 51 4 50 3</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></FMGeoExtent></FeatureMember>" +
                "</Products>");

            // ThePolygons returns one Publication per FeatureMember, in file order.
            var pubs = new PublicationPolygons().ThePolygons(infra.CollectPolygons(new Uri(gml)));
            Assert.Equal(2, pubs.Count);
            Publication enc = pubs[0];
            // The srsName "nlho:WGS84:WGS84:World" becomes "WGS84;WGS84;World;": the prefix is
            // dropped and each colon-separated part is followed by a semicolon.
            Assert.Equal(new[] { "NL1234", "Waddenzee", "2020-01-01", "1234", "ENC", "3", "1", "WGS84;WGS84;World;" },
                new[] { enc.HydroId, enc.Name, enc.TimeStamp, enc.Number, enc.Type, enc.Edition, enc.Version, enc.PCTransDatumID });
            Assert.Equal(new double[] { 52, 4, 53, 4, 53, 5, 52, 5, 52, 4 }, enc.ProductSpatial);
            // An EPSG srsName yields no datum ID at all (null).
            Assert.Null(pubs[1].PCTransDatumID);

            var geodetic = new PCTransGeodetic.PCTransGeodetic();
            // Interior gets the WGS84 semi-major axis and inverse flattening, a [lon, lat] point
            // and the footprint. 4.5E 52.5N lies inside the 52–53N 4–5E box; 5.5E lies outside.
            Assert.Contains("inside", geodetic.Interior(6378137.0, 298.257223563, new[] { 4.5, 52.5 }, enc.ProductSpatial.ToArray()));
            Assert.DoesNotContain("inside", geodetic.Interior(6378137.0, 298.257223563, new[] { 5.5, 52.5 }, enc.ProductSpatial.ToArray()));

            // A missing GML file gives an empty string, not an error.
            Assert.Equal(string.Empty, infra.CollectPolygons(new Uri(Path.Combine(home, "none.xml"))));
            // Truncated XML still gives exactly one Publication, whose Name carries the "<error>"
            // message.
            var broken = new PublicationPolygons().ThePolygons("<Products><FeatureMember>");
            Assert.StartsWith("<error>", broken.Single().Name);
        }

        [Fact]
        public void CellTestReadsAPosListSpreadOverLines()
        {
            Directory.CreateDirectory(home);
            string gml = Path.Combine(home, "products.xml");
            File.WriteAllText(gml,
                "<Products xmlns:gml=\"http://www.opengis.net/gml\"><FeatureMember><ID>NL1234</ID>" +
                "<FMGeoExtent srsName=\"nlho:WGS84:WGS84:World\"><gml:Polygon><gml:exterior><gml:LinearRing>" +
                "<gml:posList>\n  52 4  53 4\n  53 5 52 5\n  52 4\n</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></FMGeoExtent></FeatureMember>" +
                "</Products>");

            var pubs = new PublicationPolygons().ThePolygons(infra.CollectPolygons(new Uri(gml)));
            // Newlines and runs of spaces inside posList act as plain separators, giving the same
            // ten values as the single-line list.
            Assert.Equal(new double[] { 52, 4, 53, 4, 53, 5, 52, 5, 52, 4 }, pubs.Single().ProductSpatial);
        }
    }
}
