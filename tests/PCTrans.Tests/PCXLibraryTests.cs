/*
 * Exercises the PCXLibrary classes against throwaway data roots in the system temp folder. Each
 * test gets its own directory from TempDir, and most initialise an InfraProcessing store with an
 * administrator through NewDataRoot. The tests then drive Administration, Manager, the preference
 * classes, data formats, the module menu, region, section and datum lookups, and the POI store
 * handler. Preference, section, region and datum XML is built inline, so no test reads data files
 * shipped with the program. Many tests write through one object and read back through a fresh one
 * to check that the stored form round-trips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PCXDataLayer;
using PCXLibrary;
using PCXLibrary.POI;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXLibrary: administration and login, preferences, data formats, the module menu,
    /// regions/sections/datums and the POI stores.
    /// </summary>
    public class PCXLibraryTests
    {
        /// <summary>
        /// Version value passed to every InfraProcessing, Administration and VersionsAndModules
        /// built here. The user-menu test shows that a VersionsAndModules given a different value
        /// returns no modules for the same menu file, so this value must match the menu data the
        /// library knows.
        /// </summary>
        const int Version = 20210630;

        static string TempDir()
        {
            // Formatting the GUID with "N" gives 32 hex digits without dashes, so every call
            // yields a distinct folder name and tests running in parallel do not share a data
            // root.
            string dir = Path.Combine(Path.GetTempPath(), "pcxlib_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A new data root with administrator "admin" (code "adminpw"), as the first start makes it.</summary>
        static InfraProcessing NewDataRoot(out string root)
        {
            root = TempDir();
            // The constructor and Initialize receive the same root and version, so the
            // administrator created here belongs to the store the tests then open.
            InfraProcessing pdl = new InfraProcessing(root, Version);
            // The administrator name and code set here are the ones the login test checks: the
            // correct code opens the administrator entrance and another user's code does not.
            pdl.Initialize("admin", "adminpw", root, Version);
            return pdl;
        }

        /// <summary>
        /// Geographic format fragment placed in both GeoIn and GeoOut. Decimal degrees, hemisphere
        /// letters (NS, nbe) and height (he) are on, and the separators are "s". This yields the
        /// five regex groups the format test expects: latitude, its letter, longitude, its letter,
        /// height.
        /// </summary>
        const string GeoFormat =
            "<nr>false</nr><dd>true</dd><m>false</m><dm>false</dm><s>false</s><NS>true</NS><nbe>true</nbe><he>true</he>" +
            "<Hg>false</Hg><comment>false</comment><NMEA>false</NMEA><comment_char>*</comment_char><LLsep>s</LLsep><nrsep>s</nrsep>" +
            "<dmssep>s</dmssep><hhcsep>s</hhcsep><hemsep>s</hemsep><decsep>.</decsep><prezero>false</prezero>";
        /// <summary>
        /// Cartesian fragment used for both CartIn and CartOut. Here x, y, x-before-y and height
        /// are on and z is off, which gives the three groups x, y and height in the cartesian test.
        /// </summary>
        const string CartFormat =
            "<nr>false</nr><x>true</x><y>true</y><z>false</z><xby>true</xby><he>true</he><Hg>false</Hg><comment>false</comment>" +
            "<comment_char>*</comment_char><nrsep>s</nrsep><xyzsep>s</xyzsep><hhcsep>s</hhcsep><decsep>.</decsep><prezero>false</prezero>";

        /// <summary>
        /// Builds a complete preferences document. The distance parameter lets the fallback test
        /// supply a value without a unit separator. The SrcDatum here is the default that a newly
        /// added user inherits, and LatDefault "S" and LonDefault "E" come back from Defaults as
        /// "SN" and "EW".
        /// </summary>
        static string PreferenceXml(string distance = "m.xxx") =>
            "<Preferences><FileSettings><MenuOptionsFile>\\Administration\\PCXMenuOptions.xml</MenuOptionsFile>" +
            "<RegionAndDistrictsFile>\\Administration\\PCXRegionAndDistricts.xml</RegionAndDistrictsFile>" +
            "<DatumSectionsFile>\\Administration\\PCXDatumSections.xml</DatumSectionsFile>" +
            "<CalculationDataDirectory>\\CalculationLog</CalculationDataDirectory><PLCDataBaseFile></PLCDataBaseFile>" +
            "<FileDataDirectory>C:\\</FileDataDirectory></FileSettings>" +
            "<GeneralSettings><LogCalculations>Yes</LogCalculations><UseSelfies>No</UseSelfies><Language>en</Language>" +
            "<LatDefault>S</LatDefault><LonDefault>E</LonDefault><SrcDatum>WGS84;WGS84;World</SrcDatum>" +
            "<Dstdatum>ETRS89;ETRS89;Europe</Dstdatum><StartModule>101</StartModule><DatumPageCat>Datum</DatumPageCat>" +
            "<ReposView>All</ReposView><CartCoord>3 decimal digits(x)</CartCoord><GeoCoord>M 2</GeoCoord>" +
            "<Azimuth>ddd mm.mmmm</Azimuth><Distance>" + distance + "</Distance><Heights>m.xx</Heights><MapXY>mm.x</MapXY></GeneralSettings>" +
            "<DataFormat><GeoIn>" + GeoFormat + "</GeoIn><GeoOut>" + GeoFormat + "</GeoOut>" +
            "<CartIn>" + CartFormat + "</CartIn><CartOut>" + CartFormat + "</CartOut></DataFormat>" +
            "<Additions><PolygonServiceName>Coast</PolygonServiceName></Additions></Preferences>";

        // ------------------------------------------------------------------ administration and login

        [Theory]
        [InlineData("used", true)]
        [InlineData("notused", false)]
        public void Manager_ReadsAdministratorUsersAndLoginStatus(string login, bool forced)
        {
            // The asserts show the first entry of the users list becoming AdminUserName and the
            // remaining entries RegisteredUsers. The AnonymousUsers entries are listed apart from
            // both.
            Manager man = new Manager("<KickOffInfo><usersDirectory>\\Users</usersDirectory><usersFile>\\usersLogin.xml</usersFile>" +
                "<ldap/><LoginStatus>" + login + "</LoginStatus><users><user>admin</user><user>Anonymous</user><user>bob</user></users>" +
                "<AnonymousUsers><au>piet</au></AnonymousUsers></KickOffInfo>");

            // LoginStatus "used" reads as forced login (true) and "notused" as false, as the two
            // InlineData rows pair them.
            Assert.Equal(forced, man.loginStatus());
            Assert.Equal("admin", man.AdminUserName);
            Assert.Equal(new[] { "Anonymous", "bob" }, man.RegisteredUsers);
            Assert.Equal(new[] { "piet" }, man.AnonymousUsers);
        }

        [Fact]
        public void Administration_ForcedLoginIsSavedAndReadBack()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            // The second argument is null in every Administration built in this file.
            Administration adm = new Administration(pdl, null, Version);
            Assert.False(adm.ForceLogin);

            // UpdateStatus reports success with true before the value is checked through another
            // object.
            Assert.True(adm.UpdateStatus(true));

            // A second Administration over the same InfraProcessing reads true, so the status was
            // written to the store and not only kept on the first object.
            Assert.True(new Administration(pdl, null, Version).ForceLogin);
        }

        [Fact]
        public void Administration_AdministratorAndUserLogin_RightAndWrongPassword()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            adm.AddUser("bob", "bobpw");
            // The Manager is built from the kick-off XML that the store returns after AddUser, so
            // it sees the administrator and the newly added user.
            Manager man = new Manager(pdl.KOadministration());

            Assert.Equal("admin", man.AdminUserName);
            // The one-argument CheckEntrance checks a code against the administrator only, so the
            // administrator code passes and a user's code fails.
            Assert.True(man.CheckEntrance(pdl, "adminpw"));
            Assert.False(man.CheckEntrance(pdl, "bobpw"));
            // The two-argument form checks a named user's own code. A wrong code or an unknown
            // user name both give false.
            Assert.True(man.CheckEntrance(pdl, "bob", "bobpw"));
            Assert.False(man.CheckEntrance(pdl, "bob", "adminpw"));
            Assert.False(man.CheckEntrance(pdl, "carol", "bobpw"));
        }

        [Fact]
        public void Administration_AddUser_ListsTheUserWithOwnPreferences()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);

            // AddUser first creates the user that the following asserts find in UsersList and load
            // with UserPreferences.
            adm.AddUser("bob", "bobpw");
            adm.AddUser("", "x");       // a second click with the fields emptied: the store refuses it

            Assert.Contains("bob", adm.UsersList());
            // UserPreferences returns true after loading the user's set into UserSettings, which
            // the following lines read from.
            Assert.True(adm.UserPreferences("bob"));
            Defaults prefs = adm.UserSettings.PreferenceSet;
            Assert.Equal("bob", prefs.User);
            Assert.Equal("", prefs.ErrorMessage);
            // The new user's source datum equals the system default from the initialised root.
            Assert.Equal("WGS84;WGS84;World", prefs.SrcDatum);
            // the user's menu is a copy of the system menu: same modules, acronyms taken over
            Assert.Equal(adm.PCXSettings.ActiveModules.TheKnownModules.Select(m => m.Id),
                         adm.UserSettings.ActiveModules.TheKnownModules.Select(m => m.Id));
            Assert.Equal("GeoToGeo", adm.UserSettings.ActiveModules.ModuleInAction(101).Acronym(101));
        }

        [Fact]
        public void Administration_SaveUserPreferences_AreReadBack()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            adm.AddUser("bob", "bobpw");
            adm.UserPreferences("bob");

            // getPrefs hands out an editable prefs object. Its changes take effect only through
            // SavePreferencesData.
            prefs p = adm.UserSettings.getPrefs();
            p.SrcDatum = "ETRS89;ETRS89;Europe";
            p.SetDistance("NM.xx");
            // ChangePcxPreferences is left unset, and false is passed as the second argument. The
            // reload below shows the write went to the loaded user's preferences.
            Assert.True(adm.SavePreferencesData(p, false));

            // Reloading the user rereads the stored set, so the asserts check what was written and
            // not the edited object.
            adm.UserPreferences("bob");
            Assert.Equal("ETRS89;ETRS89;Europe", adm.UserSettings.PreferenceSet.SrcDatum);
            Assert.Equal("NM.xx", adm.UserSettings.PreferenceSet.GetDistance());
        }

        [Fact]
        public void Administration_SaveSystemPreferences_KeepsCalculationLogDirectory()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            // The log directory read before saving, used to check that a save keeps it.
            string logDir = adm.PCXSettings.PreferenceSet.CalculationLogDirectory;
            Assert.False(string.IsNullOrEmpty(logDir));

            // Setting ChangePcxPreferences routes the following save to the system (_PCX)
            // preferences instead of a user's.
            adm.ChangePcxPreferences = true;
            Assert.True(adm.SavePreferencesData(adm.PCXSettings.getPrefs(), false));

            // A fresh PCXPreferences rereads the store and finds the same log directory, so saving
            // the unchanged prefs keeps it.
            Assert.Equal(logDir, new PCXPreferences(pdl, Version).PreferenceSet.CalculationLogDirectory);
        }

        [Fact]
        public void Administration_TemporarySystemPreferences_ChangeThePcxSet()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            adm.ChangePcxPreferences = true;

            prefs p = adm.PCXSettings.getPrefs();
            p.SrcDatum = "ETRS89;ETRS89;Europe";
            // With true as the second argument, the test checks the change on the PCXSettings
            // object at once. It does not read it back from storage.
            adm.SavePreferencesData(p, true);

            Assert.Equal("ETRS89;ETRS89;Europe", adm.PCXSettings.PreferenceSet.SrcDatum);
            // The set keeps the system user name "_PCX" after the change.
            Assert.Equal("_PCX", adm.PCXSettings.PreferenceSet.User);
        }

        [Fact]
        public void Administration_CreatePoiDatabase_IsAnOpenStoreOfTheUser()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            string store = Path.Combine(root, "poi", "bobpoi");

            // CreatePOIDB receives the store path, the owning user and the store name.
            adm.CreatePOIDB(store, "bob", "bobpoi");

            // The handler takes an empty first argument with the store path second. It still lists
            // the store, as DBNames shows.
            KnownDBHandler handler = new KnownDBHandler("", store, "bob", false, pdl);
            Assert.Equal(new[] { "bobpoi" }, handler.DBNames());
            DBInfo info = handler.DBStores().Single();
            Assert.Equal("open", info.Status);
            // DBInfo.Directory is the folder that holds the store, one level above the store path.
            Assert.Equal(Path.Combine(root, "poi"), info.Directory);
            // The store was created as "open", and an open store lets even Anonymous write.
            Assert.True(handler.AllowStore("bobpoi", "Anonymous"));
            // A new store has no entries.
            Assert.Empty(handler.getAllIds("bobpoi"));
        }

        // ------------------------------------------------------------------ preferences

        [Fact]
        public void Defaults_ReadsPreferencesAndWritesThemBack()
        {
            // Defaults parses the XML from PreferenceXml for one user name. An empty ErrorMessage
            // means every element was read.
            Defaults d = new Defaults(PreferenceXml(), "bob");

            Assert.Equal("", d.ErrorMessage);
            Assert.True(d.LogCalculations);
            Assert.False(d.UseSelfies);
            // LatDefault "S" comes back as "SN" and LonDefault "E" as "EW", so the configured
            // default letter comes first.
            Assert.Equal("SN", d.GetLatHemisphere());
            Assert.Equal("EW", d.GetLonHemisphere());
            Assert.Equal("m.xxx", d.GetDistance());
            Assert.Equal("Coast", d.PolygonServiceName);
            // "M 2": minutes with 2 decimals -> 4 decimals of the position; "m.xx" -> 2 height decimals
            Assert.Equal("4", d.IO_format.InGeo.noDecPosition);
            Assert.Equal("2", d.IO_format.InGeo.noDecHeight);
            // The cartesian position decimals, 3, match the CartCoord text "3 decimal digits(x)"
            // in the preferences.
            Assert.Equal("3", d.IO_format.InCart.noDecPosition);

            // Copies every field from the parsed Defaults and changes only DstDatum, StartModule
            // and (below) the distance, so the round trip can show those three changed and the
            // rest kept.
            prefs p = new prefs
            {
                MenuOptionsFile = d.MenuOptionsFile, DatumSectionFile = d.DatumSectionFile, CalculationLogDirectory = d.CalculationLogDirectory,
                PoiDBFileName = d.PoiDBFileName, FileDataDirectory = d.FileDataDirectory, LogCalculations = d.LogCalculations,
                UseSelfies = d.UseSelfies, Language = d.Language, LatDefault = d.LatDefault, LonDefault = d.LonDefault,
                SrcDatum = d.SrcDatum, DstDatum = "RD;RD;Netherlands", DatumPageCat = d.DatumPageCat, ReposToView = d.ReposToView,
                StartModule = "301", CartCoord = d.CartCoord, GeoCoord = d.GeoCoord, Azimuth = d.Azimuth, Height = d.Height,
                MapXY = d.MapXY, IO_format = d.IO_format, PolygonServiceName = d.PolygonServiceName
            };
            p.SetDistance("NM.xx");

            // PrefsInXml(false, p) serialises p back to preference XML, and a new Defaults parses
            // it as the stored file would be read.
            Defaults back = new Defaults(d.PrefsInXml(false, p), "bob");

            Assert.Equal("", back.ErrorMessage);
            Assert.Equal("RD;RD;Netherlands", back.DstDatum);
            Assert.Equal("301", back.StartModule);
            Assert.Equal("NM.xx", back.GetDistance());
            // The log directory stays the relative "\CalculationLog" from the input. It is not
            // expanded to a path under the data root.
            Assert.Equal("\\CalculationLog", back.CalculationLogDirectory);
            Assert.Equal("Coast", back.PolygonServiceName);
            // CompareTo returns the number of differing format fields, so 0 means the formats
            // survived the round trip unchanged.
            Assert.Equal(0, back.IO_format.InGeo.CompareTo(d.IO_format.InGeo));
            Assert.Equal(0, back.IO_format.OutCart.CompareTo(d.IO_format.OutCart));
        }

        [Fact]
        public void Distance_WithoutUnitSeparator_FallsBackToMetre()
        {
            // "xxx" carries no unit before a separator, so Defaults reports it with metre as the
            // unit: "m.xxx".
            Assert.Equal("m.xxx", new Defaults(PreferenceXml("xxx"), "bob").GetDistance());

            prefs p = new prefs();
            // The setter on prefs applies the same fallback: "xx" is read back as "m.xx".
            p.SetDistance("xx");
            Assert.Equal("m.xx", p.GetDistance());
        }

        // ------------------------------------------------------------------ data formats

        [Fact]
        public void DataFormat_GeographicFormat_RegexFlagsAndSampleLine()
        {
            // Takes the input geographic format parsed from the GeoFormat fragment.
            GeoDataFormat geo = new Defaults(PreferenceXml(), "bob").IO_format.InGeo;

            // GetRegex(true) gives the loose pattern: each position is 1 to 3 integer digits with
            // any number of decimals. Signs are optional, and groups are split by whitespace.
            Assert.Equal(@"^(-?\d{1,3}[.]\d+)\s+(\w)\s+(-?\d{1,3}[.]\d+)\s+(\w)\s+(-?\d+[.]\d+)$", geo.GetRegex(true));
            Assert.Equal(5, geo.MatchGroups());
            // valid 1024 + degrees 128 + hemisphere letters 16 + latitude first 8 + height 4
            Assert.Equal(1180, geo.GetMetaFlags());
            // Translate writes a sample line in this format: latitude, letter, longitude, letter,
            // height.
            Assert.Equal("52.6666 N 3.6666 E 0.66", geo.Translate());
            // written lines have exactly the decimals of the preferences
            Assert.Matches(geo.GetRegex(), geo.Translate());
            // "52.66" has only 2 latitude decimals where 4 are required, so the strict pattern
            // rejects the line.
            Assert.DoesNotMatch(geo.GetRegex(), "52.66 N 3.6666 E 0.66");
        }

        [Fact]
        public void DataFormat_CartesianFormat_RegexFlagsAndSampleLine()
        {
            // The cartesian format from the CartFormat fragment, with z off, so no third
            // coordinate group.
            CartDataFormat cart = new Defaults(PreferenceXml(), "bob").IO_format.InCart;

            // Three groups in the loose pattern: x, y, height. Each needs a decimal point but no
            // fixed number of decimals.
            Assert.Equal(@"^(-?\d+[.]\d+)\s+(-?\d+[.]\d+)\s+(-?\d+[.]\d+)$", cart.GetRegex(true));
            Assert.Equal(3, cart.MatchGroups());
            // x first 8 + x/y 128 + height 4 + a height present 512
            Assert.Equal(652, cart.GetMetaFlags());
            // With x-before-y set, the sample puts the smaller easting first. It uses 3 position
            // decimals and 2 height decimals, and the strict regex accepts it.
            Assert.Equal("534175.666 5817277.666 43.66", cart.Translate());
            Assert.Matches(cart.GetRegex(), cart.Translate());
        }

        [Fact]
        public void DataFormat_Copy_IsIndependentAndCompareToCountsDifferences()
        {
            DataFormat format = new Defaults(PreferenceXml(), "bob").IO_format;
            // Copy gives an independent DataFormat: editing it leaves the original untouched, as
            // the NS check below shows.
            DataFormat copy = format.Copy();

            copy.InGeo.NS = false;
            copy.InGeo.LL_separator = ",";
            copy.OutCart.xbefy = false;

            Assert.True(format.InGeo.NS);
            // Two fields changed on the copy's InGeo (NS and LL_separator), so CompareTo counts 2.
            Assert.Equal(2, copy.InGeo.CompareTo(format.InGeo));
            // Only xbefy changed on OutCart, so CompareTo counts 1.
            Assert.Equal(1, copy.OutCart.CompareTo(format.OutCart));
            // OutGeo was not touched, so CompareTo counts 0.
            Assert.Equal(0, copy.OutGeo.CompareTo(format.OutGeo));
        }

        // ------------------------------------------------------------------ modules and menu

        [Fact]
        public void VersionsAndModules_MenuOfVersion20210630()
        {
            // The root is a folder name that was never created, so the module list cannot come
            // from files under this root.
            InfraProcessing pdl = new InfraProcessing(Path.Combine(TempDir(), "none"), Version);
            // An empty menu file name and a null module list still produce the known modules for
            // this version, as ModuleInAction(101) shows.
            VersionsAndModules vm = new VersionsAndModules(Version, pdl, "", "_PCX", null);

            module datum = vm.ModuleInAction(101);
            Assert.Equal("GeoToGeo", datum.Acronym(101));
            // An id with no module gives null, not an exception.
            Assert.Null(vm.ModuleInAction(999));

            MenuOptions menu = new MenuOptions(vm.TheKnownModules);
            // MenuOptions' main entries are the distinct category names of the known modules, in
            // the order they first appear.
            Assert.Equal(vm.TheKnownModules.Select(m => m.Cat.name).Distinct(), menu.GetMain());
            Assert.True(menu.GetMain().Count >= 5);
            string firstCat = menu.GetMain()[0];
            // Each category's submenu holds the same module names as ModulesInCategory. Both are
            // sorted before comparison because the test does not fix the order.
            Assert.Equal(vm.ModulesInCategory(firstCat).OrderBy(n => n), menu.GetSub(firstCat).OrderBy(n => n));
            Assert.Contains(datum.Name, menu.GetSub(datum.Cat.name));
        }

        [Fact]
        public void VersionsAndModules_UserMenuOfAnotherVersion_IsEmpty()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            Administration adm = new Administration(pdl, null, Version);
            adm.AddUser("bob", "bobpw");
            adm.UserPreferences("bob");
            // Path of the user's own menu file, written when the user was added.
            string userMenu = adm.UserSettings.MenuOptionsFile();
            // The system's known modules, passed as the fourth argument of both constructors
            // below.
            List<module> all = adm.PCXSettings.ActiveModules.TheKnownModules;

            // Read with the matching version, the user menu yields as many modules as the system
            // list.
            Assert.Equal(all.Count, new VersionsAndModules(Version, pdl, userMenu, "bob", all).TheKnownModules.Count);
            // The same file read with another version yields no modules at all.
            Assert.Empty(new VersionsAndModules(20200615, pdl, userMenu, "bob", all).TheKnownModules);
        }

        // ------------------------------------------------------------------ regions, sections, datums

        const string SectionsXml =
            "<DatumSections>" +
            "<Section><ID>WGS</ID><datums><datum familyID=\"Y\"><DatumID>WGS</DatumID><DisplayName/></datum></datums></Section>" +
            "<Section><ID>Surinam</ID><datums>" +
            "<datum familyID=\"N\"><DatumID>ZAN;ZANDERIJ;Suriname</DatumID><DisplayName>Zanderij</DisplayName><DisplayType>geo</DisplayType></datum>" +
            "</datums></Section></DatumSections>";

        /// <summary>
        /// A region with one district. Its "n" datum is a direct datum ID with its own display name
        /// and type. Its "y" entry names a section, "Surinam", whose datums FillNotDatumSections
        /// puts in its place.
        /// </summary>
        const string RegionsXml =
            "<PCXRegions><regions><region><ID>Surinam</ID><name><int>Surinam</int><nl>Suriname</nl></name><districts>" +
            "<district><name><int>Paramaribo</int><nl>Paramaribo</nl></name><datums>" +
            "<datum sectionID=\"n\"><DatumID>WGS84;WGS84;World</DatumID><DisplayName>SURTM</DisplayName><DisplayType>utm</DisplayType></datum>" +
            "<datum sectionID=\"y\"><DatumID>Surinam</DatumID></datum>" +
            "</datums></district></districts></region></regions></PCXRegions>";

        /// <summary>
        /// Builds one datum element for DatumsRepository. The ellipsoid acronym is the name plus
        /// "E", and every datum built here gets the same shift parameters (DX -265, DY 120, DZ
        /// -358, no rotation).
        /// </summary>
        static XElement Datum(string acronym, string name, string region, string status, string a, string f) =>
            new XElement("datum", new XElement("name", name),
                new XElement("ellipsoide", new XElement("axis_a", a), new XElement("flattening", f), new XElement("acronym", name + "E")),
                new XElement("realization", new XElement("acronym", acronym), new XElement("date", "1987-01-01"),
                    new XElement("description", name + " datum"), new XElement("source", "test"), new XElement("region", region),
                    new XElement("status", status),
                    new XElement("parameters", new XElement("ScaleFactor", "0"), new XElement("DX", "-265.0"), new XElement("DY", "120.0"),
                        new XElement("DZ", "-358.0"), new XElement("RX", "0"), new XElement("RY", "0"), new XElement("RZ", "0"))));

        /// <summary>
        /// Two active datums with different ellipsoids. The "pctrans" argument becomes the prefix
        /// of the name that GetDatumString writes.
        /// </summary>
        static DatumsRepository TestRepository() =>
            new DatumsRepository(new XElement("datums",
                Datum("WGS84", "WGS84", "World", "active", "6378137.0", "298.257223563"),
                Datum("ZAN", "ZANDERIJ", "Suriname", "active", "6378388.0", "297.0")), "pctrans");

        [Fact]
        public void Regions_DistrictTakesTheDatumsOfItsSection()
        {
            Sections sections = new Sections(SectionsXml);
            RegioOptions regions = new RegioOptions(RegionsXml);
            // Sections must be filled in before districts are read, because the "y" entry only
            // holds a section ID until it is replaced.
            regions.FillNotDatumSections(sections.GetSections());

            // "SURINAM" finds the region with ID "Surinam", so the region lookup ignores case.
            Region surinam = regions.FilterRegionList("SURINAM");
            Assert.Equal(new[] { "Paramaribo" }, surinam.DistrictNames());
            Region.District district = surinam.SelectDistrict("Paramaribo");
            // The direct datum keeps first place, and the section reference is replaced by the
            // section's single datum ID.
            Assert.Equal(new[] { "WGS84;WGS84;World", "ZAN;ZANDERIJ;Suriname" }, district.DistrictDatums.Select(d => d.DatumID));
            Assert.Equal("utm", district.DistrictDatums[0].DisplayType);
            // An unknown region gives null.
            Assert.Null(regions.FilterRegionList("Antilles"));
            // The datum in the WGS section is flagged as not being a datum ID.
            Assert.True(sections.getSection("WGS").SectionDatums[0].IsNotDatumID);
        }

        [Fact]
        public void DatumLibrary_FindsDatumByFullIdOrDisplayName_AndNothingForUnknown()
        {
            // The second Repository argument is null and the third is the parsed sections.
            // DatumLibrary also gets null as its second argument.
            Repository system = new Repository(TestRepository(), null, new Sections(SectionsXml));
            DatumLibrary library = new DatumLibrary(system, null);

            // The full ID has the form acronym;name;region, built from the datum's realization
            // acronym, its name and its region.
            Datum wgs = library.GetDatum("WGS84;WGS84;World");
            Assert.Equal(6378137.0, wgs.Ellipsoid.Axis);
            Assert.Equal(-265.0, wgs.Parameters.Dx);
            // CheckDatumID maps a section's display name to the full datum ID.
            Assert.Equal("ZAN;ZANDERIJ;Suriname", library.CheckDatumID("Zanderij"));
            XElement proj4 = XElement.Parse(library.GetDatumString("WGS84;WGS84;World"));
            // The proj4 XML name is the repository prefix joined with the full ID by ";".
            Assert.Equal("pctrans;WGS84;WGS84;World", proj4.Element("name").Value);
            Assert.Equal("298.257223563", proj4.Element("ellipsoide").Element("flattening").Value);

            // An unknown datum gives null from GetDatum and an empty string from CheckDatumID and
            // GetDatumString.
            Assert.Null(library.GetDatum("ED50;ED50;Europe"));
            Assert.Equal("", library.CheckDatumID("ED50;ED50;Europe"));
            Assert.Equal("", library.GetDatumString("ED50;ED50;Europe"));
            // FindDatum does not return null for an unknown ID. It returns an object whose
            // DatumInfo is null.
            Assert.Null(TestRepository().FindDatum("ED50;ED50;Europe").DatumInfo);
        }

        [Fact]
        public void DatumsRepository_ParseErrorIsReportedToTheFirstSubscriber()
        {
            // The datum has a name but no ellipsoid or realization, so parsing it fails.
            XElement broken = new XElement("datums", new XElement("datum", new XElement("name", "X")));
            DatumsRepository repository = new DatumsRepository(broken, "pctrans");
            List<string> messages = new List<string>();

            // The handler is attached after construction and still gets the parse error, so the
            // repository holds it until the first subscriber arrives.
            repository.Notifying += (s, e) => messages.Add(e.Message);

            // Exactly one message arrives.
            Assert.Single(messages);
            // The broken datum is not stored, so the "ALL" family is empty and lookups give no
            // DatumInfo.
            Assert.Empty(repository.FindFamilyDatums("ALL"));
            Assert.Null(repository.FindDatum("X;X;World").DatumInfo);
        }

        // ------------------------------------------------------------------ POI stores

        static PoiFeature NewPoi(string description, string label, string project, string originator, string source, string type = "geo_POINT")
        {
            // A minimal feature: type, datum, an accuracy flag and one feature holding only a
            // latitude.
            XElement pcx = new XElement("PCXFeature", new XElement("pcxType", type), new XElement("pcxDatum", "WGS84;WGS84;World"),
                new XElement("pcxCartAcc", "false"), new XElement("featureset", new XElement("feature", new XElement("lat", "52.1"))));
            // Only description, label, project, originator and source vary per call. Status is
            // always "draft", and the filter test matches it with "DRAFT".
            PoiMeta meta = new PoiMeta(null, null, "datum transformation", source, originator, description, label, project, "draft");
            return new PoiFeature(pcx, meta);
        }

        static KnownDBHandler NewStore(out InfraProcessing pdl, out string path)
        {
            string root = TempDir();
            pdl = new InfraProcessing(root, Version);
            path = Path.Combine(root, "mypoi");
            // Creates the store with an owner before the handler opens it. The handler gets the
            // store path as its first argument, unlike the Administration test.
            pdl.CreatePOIDB(path, "bob", "mypoi");
            return new KnownDBHandler(path, "", "", false, pdl);
        }

        [Fact]
        public void Poi_StoreUpdateDelete_ThroughTheHandler()
        {
            KnownDBHandler db = NewStore(out InfraProcessing pdl, out string path);
            List<dbReload> reloads = new List<dbReload>();
            // Each change the handler writes raises PoiDBUpdated. The count below adds up two
            // creates, one update and one delete to 4.
            db.PoiDBUpdated += (s, e) => reloads.Add(e);
            // Opening by store path makes that store active, so an empty store name in later calls
            // refers to it.
            Assert.Equal("mypoi", db.activeStore);

            db.DoAction(new PoiAction(PoiAction.ActionType.create), NewPoi("Tower", "T1", "Harbour", "bob", "manually"), "");
            // Passing the store name explicitly lands in the same store as the empty name used
            // above.
            db.DoAction(new PoiAction(PoiAction.ActionType.create), NewPoi("Quay", "Q1", "_blank_", "bob", "manually", "geo_LINE"), "mypoi");

            // SetGeometryQuery returns descriptions of features of the given type only, so the
            // line feature "Quay" is absent.
            Assert.Equal(new[] { "Tower" }, db.SetGeometryQuery("geo_POINT", "mypoi"));
            // CheckFeatureID is false for "tower": a description already in use, in any letter
            // case, is rejected, and an unused one is accepted.
            Assert.False(db.CheckFeatureID("tower", ""));
            Assert.True(db.CheckFeatureID("Beacon", ""));
            PoiFeature tower = db.GetFeature("Tower", "mypoi");
            Assert.Equal("T1", tower.FeatureMeta.label);
            Assert.Equal("geo_POINT", tower.FeatureGeo.GeoFeatureType);
            // The geometry part carries the same id as the metadata of the stored entry.
            Assert.Equal(tower.FeatureMeta.id, tower.FeatureGeo.GeoFeatureID);

            // update the stored entry (same id) with a new label
            CUDpoiMeta edit = new CUDpoiMeta(tower);
            edit.label = "T2";
            db.DoAction(new PoiAction(PoiAction.ActionType.update), new PoiFeature(tower.FeatureGeo, edit.CastToMeta()), "");
            // The query is run again before the label is read back through the active store.
            db.SetGeometryQuery("geo_POINT", "mypoi");
            Assert.Equal("T2", db.GetFeature("Tower", "").FeatureMeta.label);

            db.DoAction(new PoiAction(PoiAction.ActionType.delete), db.GetFeature("Tower", ""), "");

            Assert.Empty(db.SetGeometryQuery("geo_POINT", "mypoi"));
            // getAllIds lists descriptions of every type, so the line feature remains after the
            // point is deleted.
            Assert.Equal(new[] { "Quay" }, db.getAllIds("mypoi"));
            // what was written is what a new handler reads
            Assert.Equal(new[] { "Quay" }, new KnownDBHandler(path, "", "", false, pdl).getAllIds("mypoi"));
            Assert.Equal(4, reloads.Count);
            Assert.All(reloads, r => Assert.True(r.changed && r.dbName == "mypoi"));
        }

        /// <summary>
        /// Expected counts cover only the three point features, since the query below selects
        /// geo_POINT and "Pier" is a line. "DRAFT" and "tower" match lower-case stored values, so
        /// these fields compare without case.
        /// </summary>
        [Theory]
        [InlineData(QueryModel.field.stat, "DRAFT", 3)]
        [InlineData(QueryModel.field.src, "calculated", 1)]
        [InlineData(QueryModel.field.orig, "ann", 2)]
        [InlineData(QueryModel.field.proj, "Harbour", 2)]
        [InlineData(QueryModel.field.descr, "tower", 1)]
        [InlineData(QueryModel.field.lbl, "B1", 1)]
        public void Poi_FilterByEachQueryField(QueryModel.field field, string value, int count)
        {
            KnownDBHandler db = NewStore(out _, out _);
            PoiAction store = new PoiAction(PoiAction.ActionType.create);
            db.DoAction(store, NewPoi("Tower", "T1", "Harbour", "bob", "manually"), "");
            db.DoAction(store, NewPoi("Beacon", "B1", "Harbour", "ann", "calculated"), "");
            db.DoAction(store, NewPoi("Buoy", "Y1", "Channel", "ann", "manually"), "");
            db.DoAction(store, NewPoi("Pier", "P1", "Harbour", "ann", "manually", "geo_LINE"), "");

            List<string> found = db.SetFilterQuery(new List<QueryModel> { new QueryModel(field, value) }, "geo_POINT", "mypoi");

            Assert.Equal(count, found.Count);
            // With an empty store name, SetGeometryQuery still returns the filtered list, so the
            // filter stays active on the handler.
            Assert.Equal(found, db.SetGeometryQuery("geo_POINT", ""));
            // released to the module, whose refresh names the store
            Assert.Equal(found, db.SetGeometryQuery("geo_POINT", "mypoi"));
            // AllProjects and AllOriginators list distinct values across every feature type, and
            // the line feature's project is among them.
            Assert.Equal(new[] { "Channel", "Harbour" }, db.AllProjects("").OrderBy(p => p));
            Assert.Equal(new[] { "ann", "bob" }, db.AllOriginators("").OrderBy(p => p));
        }

        [Fact]
        public void Poi_SameDescriptionTwiceInTheDefaultProject_KeepsTheStoreReadable()
        {
            KnownDBHandler db = NewStore(out _, out _);
            PoiAction store = new PoiAction(PoiAction.ActionType.create);
            db.DoAction(store, NewPoi("Tower", "T1", "_blank_", "bob", "manually"), "");
            // Both features share the description "Tower" in the default "_blank_" project.
            db.DoAction(store, NewPoi("Tower", "T2", "_blank_", "bob", "manually"), "");

            // The store still reads as valid with the duplicate stored.
            Assert.True(db.DBStores().Single().IsValid());
            Assert.Equal(new[] { "Tower", "Tower" }, db.getAllIds("mypoi"));
            // getAllIds shows both entries, but the geometry query lists the description once.
            Assert.Equal(new[] { "Tower" }, db.SetGeometryQuery("geo_POINT", "mypoi"));
        }

        [Fact]
        public void Poi_StoresAndTheirWriteRights()
        {
            KnownDBHandler db = NewStore(out InfraProcessing pdl, out string path);
            // A store path beside the real one that does not exist on disk.
            string missing = Path.Combine(Path.GetDirectoryName(path), "gone");

            // Adding a missing store records it with an error status instead of failing.
            db.AddPOIStore(missing, "bob");

            // DBNames lists only usable stores, while DBStores also holds the broken one, whose
            // status contains "<error>" and which allows no writes.
            Assert.Equal(new[] { "mypoi" }, db.DBNames());
            DBInfo gone = db.DBStores().Single(s => s.Name == "gone");
            Assert.False(gone.IsValid());
            Assert.Contains("<error>", gone.Status);
            Assert.False(db.AllowStore("gone", "bob"));
            // the system store is protected: every named user may write, Anonymous may not; so it stays when the manager's
            // Preferences (the system preferences, user _PCX) add it again (ModulePanel.CollectUserPreferences -> PLCDataBase.AddStore)
            db.AddPOIStore(path, "_PCX");
            Assert.Equal("protected", db.DBStores().Single(s => s.Name == "mypoi").Status);
            Assert.True(db.AllowStore("mypoi", "bob"));
            Assert.False(db.AllowStore("mypoi", "Anonymous"));
        }

        [Fact]
        public void PoiFeature_MergeKeepsTheFeatureOwnId()
        {
            KnownPLC plc = new KnownPLC("<plcs><plc><id>POIM_1</id><createdate>2021-06-30T00:00:00Z</createdate><module>m</module>" +
                "<source>manually</source><originator>bob</originator><description>Tower</description><label>T1</label>" +
                "<project>_blank_</project><status>draft</status><PCXFeature><pcxType>geo_POINT</pcxType>" +
                "<featureset><feature/></featureset></PCXFeature></plc></plcs>");
            // KnownPLC parses each plc element into a PoiFeature. The plc id "POIM_1" becomes the
            // feature's id.
            PoiFeature feature = plc.PoiFeatures[0];

            // Merge joins metadata and geometry back into one stored record.
            XElement record = feature.Merge();

            Assert.Equal("POIM_1", record.Element("id").Value);
            // The record keeps the id only at the top level and writes no pcxID inside PCXFeature.
            Assert.Null(record.Element("PCXFeature").Element("pcxID"));
            Assert.Equal("POIM_1", feature.FeatureGeo.GeoFeatureID);
            // The geometry and the input feature built from it carry the plc id too.
            Assert.Equal("POIM_1", feature.FeatureGeo.ToInputFeature().Element("featureID").Value);
        }

        // ------------------------------------------------------------------ services

        [Fact]
        public void ListOfServices_ReadsTheServicesFile()
        {
            InfraProcessing pdl = NewDataRoot(out string root);
            // With no Addition\Services.xml under the root, the service list is empty, not an
            // error.
            Assert.Empty(new ListOfServices(pdl).ServiceNames());

            Directory.CreateDirectory(Path.Combine(root, "Addition"));
            File.WriteAllText(Path.Combine(root, "Addition", "Services.xml"),
                "<Services><Service><srvName>Coast</srvName><srvDescription>Coast line</srvDescription>" +
                "<srvEndpoint>file:///data/coast.xml</srvEndpoint></Service></Services>");
            // A new ListOfServices is needed to see the file, since the list is read when the
            // object is built.
            ListOfServices services = new ListOfServices(pdl);

            Assert.Equal(new[] { "Coast" }, services.ServiceNames());
            Assert.Equal("file:///data/coast.xml", services.GetService("Coast").srvEndpoint);
            // An unknown service name gives null.
            Assert.Null(services.GetService("Rivers"));
        }
    }
}
