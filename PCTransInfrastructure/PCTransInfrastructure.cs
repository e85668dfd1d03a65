/*
 * Creates, migrates and reads the XML files of the program's home directory. An Administration
 * folder holds the standard menu, region/district, datum section, preferences, login and
 * administration files, and a Users folder holds per-user and per-anonymous-user copies of the
 * menu and preferences. CreateDataStructure writes the first set of files. CheckPathStructure
 * later checks it and, through UpdateVersion, rewrites older menu and preference files step by
 * step until the stored Version matches the requested one. Every method loads its documents fresh
 * on each call, so fields hold only path fragments, version strings and the last POI error
 * message. Many string-returning methods report failure as an error element built by ErrorSet
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PCTransInfrastructure
{
    /// <summary>
    /// Implements IPCTransInfrastructure over plain files under a home directory passed in on each
    /// call; paths are rebuilt per call from that argument and the fragments below, so an instance
    /// keeps no per-directory state.
    /// </summary>
    public class PCTransInfrastructure : IPCTransInfrastructure
    {
        
    private string InternalUsersLoginFile = Path.DirectorySeparatorChar + "usersLogin.xml";
        
     //file names     
        private string StandardMenuOptionsFile   = Path.DirectorySeparatorChar + "PCXMenuOptions.xml";
        /// <summary>
        /// Region/district catalogue, written once by CreateDataStructure from
        /// GenerateStandardRegionDistrictsFile; the standard preferences refer to it by a
        /// home-relative path.
        /// </summary>
        private string StandardRegionDistrictFile = Path.DirectorySeparatorChar + "PCXRegionAndDistricts.xml";
        /// <summary>
        /// Datum sections file, written by CreateDataStructure and written again by
        /// GenerateSectionFile.
        /// </summary>
        private string StandardDatumSectionFile = Path.DirectorySeparatorChar + "PCXDatumSections.xml";
        /// <summary>
        /// Standard preferences; CollectUserData returns it for managers and StorePreferenceData
        /// overwrites it when no user is given.
        /// </summary>
        private string StandardPreferencesFile = Path.DirectorySeparatorChar + "PCXPreferences.xml";
        /// <summary>
        /// Name of each user's copy of the standard menu, copied by CreateUserStructure and
        /// CreateAnonymousUserStructure and migrated per user by the update routines.
        /// </summary>
        private string UserMenuOptionsFile = Path.DirectorySeparatorChar + "UserMenuOptions.xml";
        private string UserDatumSectionFile = @"\UserDatumsFile.xml";
        /// <summary>
        /// Per-user preferences file, kept next to UserMenuOptionsFile in each user or
        /// anonymous-user folder.
        /// </summary>
        private string UserPreferencesFile = Path.DirectorySeparatorChar + "UsersPreferences.xml";
        /// <summary>
        /// Holds the administrator account, the Login status and the Version element that
        /// UpdateVersion compares with the requested structure version.
        /// </summary>
        private string AdministrationFile = Path.DirectorySeparatorChar + "Administrator.xml";
       
        /// <summary>
        /// Folder fragments, also led by a separator. Administration holds the shared files. Users
        /// holds one folder per named user plus an Anonymous folder with one subfolder per
        /// anonymous user name.
        /// </summary>
        private string DataStructureAdministration = Path.DirectorySeparatorChar + "Administration";
        private string DataStructureUsers = Path.DirectorySeparatorChar + "Users";
        /// <summary>
        /// Used as a subfolder created inside each user folder, and, relative to the home
        /// directory, as the standard CalculationDataDirectory preference.
        /// </summary>
        private string DataStructureTransformationData = Path.DirectorySeparatorChar + "CalculationLog";
        /// <summary>
        /// Read only by CollectServices.
        /// </summary>
        private string DataStructureAddons = @"\Addition";

        /// <summary>
        /// Has no leading separator because it is joined onto a POI database directory with
        /// Path.Combine.
        /// </summary>
        private string PoiDataFile = "PoiData.xml";
        /// <summary>
        /// Joined onto the Addition folder by CollectServices.
        /// </summary>
        private string Services = "Services.xml";

       /// <summary>
       /// Known structure versions, compared as strings. UpdateVersion assumes version0 when the
       /// Administration file has no Version element; version1 and version2 are the two steps the
       /// migration can reach.
       /// </summary>
       private string version0 = "";
       private string version1 = "20200615";
       private string version2 = "20210630";


    
        /// <summary>
        /// Returns true only when both Administration and Users exist under homeDirectory and
        /// UpdateVersion reports "Ok". This call can therefore rewrite menu, preference and
        /// Administration files while it migrates them to fileStructureVersion, which is compared
        /// with the stored Version as its decimal string.
        /// </summary>
        public bool CheckPathStructure(string homeDirectory, int fileStructureVersion)
        {
            bool returnValue = false;
            // The fragments bring their own leading separator, so homeDirectory is joined on
            // without one.
            string AdministrationFolder = homeDirectory + this.DataStructureAdministration;
            string UsersFolder = homeDirectory + this.DataStructureUsers;

            // Both folders are required; one without the other counts as no structure, and
            // UpdateVersion is not reached.
            if (Directory.Exists(AdministrationFolder) && Directory.Exists(UsersFolder))
            {

                // Only the exact string "Ok" counts as success; any other text, whether an error
                // element or "Something wrong", leaves returnValue false.
                if (UpdateVersion(AdministrationFolder, UsersFolder, fileStructureVersion.ToString()).Equals("Ok"))
                {
                    returnValue = true; //existing folder structure with correct version
                 }
             }
            else
            {
                returnValue = false; // folder structur non existing
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a fresh structure: creates both folders, which CreateDirectory leaves as they are
        /// if they exist, and writes the six Administration files, replacing any existing ones.
        /// VersionID sets both the modules in the menu file and the Version stored in
        /// Administration.xml, so a later CheckPathStructure with the same number returns true
        /// without migrating anything.
        /// </summary>
        public string CreateDataStructure(string homeDirectory, string VersionID)
        {
            // Stays empty when every step runs without an exception reaching this method.
            string result = string.Empty;
            try
            {
                Directory.CreateDirectory(homeDirectory + this.DataStructureAdministration);
                Directory.CreateDirectory(homeDirectory + this.DataStructureUsers);

                // new Uri needs an absolute path; a relative homeDirectory throws
                // UriFormatException, which the catch below turns into an error string.
                // CreateStandardFile writes to the Uri's LocalPath.
                UriBuilder ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.StandardMenuOptionsFile));
                
                // GenerateModulesInXML parses VersionID with Convert.ToInt32, so a non-numeric
                // VersionID throws here, outside CreateStandardFile's own catch, and none of the
                // later files are written.
                CreateStandardFile(ub.Uri, GenerateModulesInXML(VersionID));

                ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.StandardRegionDistrictFile));
                CreateStandardFile(ub.Uri, this.GenerateStandardRegionDistrictsFile());

                ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.StandardDatumSectionFile));
                CreateStandardFile(ub.Uri, this.GenerateStandardDatumSectionFile());

                ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.StandardPreferencesFile));
                CreateStandardFile(ub.Uri, this.GenerateStandardPreferencesFile());

                // The login file starts with one Anonymous user with an empty password; CheckUser
                // lets that name in without checking a password.
                ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.InternalUsersLoginFile));
                CreateStandardFile(ub.Uri, this.GenerateUsersFile());

                ub = new UriBuilder(new Uri(homeDirectory + this.DataStructureAdministration + this.AdministrationFile));
                // The administrator entry starts as Anonymous with an empty password and Login
                // "init"; GenerateAdministrator later replaces the whole file.
                CreateStandardFile(ub.Uri, this.GenerateAdministrationFile("Anonymous", "", "init", VersionID));
             }
            catch (Exception x)
            {
                // Only exceptions raised in this method end up here. CreateStandardFile catches
                // its own failures and returns them as text, which this method does not inspect,
                // so a file that could not be written still leaves result empty.
                result = ErrorSet(x.Message, "CreateDataStructure");
              }
            return result;
        }

        /// <summary>
        /// Returns the module catalogue of versionID as XML, exactly as
        /// ModulesAtVersionX.TheModulesInXML renders it; unlike GenerateModulesInXML it builds no
        /// menu structure of its own.
        /// </summary>
        public string CollectVaM(int versionID)
        {
            ModulesAtVersionX mod = new ModulesAtVersionX(versionID);
            return mod.TheModulesInXML();
        }

        /// <summary>
        /// Migrates the stored files one version step per loop pass, until the Version in
        /// Administration.xml equals ThisVersionID or no step applies. Example: with no stored
        /// Version and ThisVersionID equal to version2, pass one runs handleUpdate20200615 and
        /// appends Version=version1 without setting exit. Pass two reloads the file, sees version1,
        /// runs handleUpdate20210630 and exits with "Ok".
        /// </summary>
        private string UpdateVersion(string AdministrationFolder, string UsersFolder, string ThisVersionID)
        {
            string result = string.Empty;
            UriBuilder ub = new UriBuilder(new Uri(AdministrationFolder + this.AdministrationFile));
            // When Administration.xml is missing, the method returns the not-found text below
            // without touching any file.
            if (File.Exists(ub.Uri.LocalPath))
            { bool exit = false;
                do
                {
                    // Reloaded on each pass, so the next comparison sees the Version saved by the
                    // previous step.
                    XDocument xmlDoc = XDocument.Load(ub.Uri.LocalPath);
                    int versions = xmlDoc.Root.Elements("Version").Count();
                    // Takes the first Version element's value, or version0 (empty) when there is
                    // none, which sends an unversioned file into the first migration branch.
                    string thisVersion = xmlDoc.Root.Elements("Version").Count() > 0 ? xmlDoc.Root.Element("Version").Value : this.version0;

                    // A matching version ends the loop at once; the two values are compared as
                    // exact strings.
                    if (thisVersion.Equals(ThisVersionID))
                    {
                        exit = true;
                        // "Ok" is the only success marker CheckPathStructure accepts.
                        result = "Ok";  //file structure correct
                     }
                    else if (string.IsNullOrEmpty(thisVersion)) //Version string empty - lowest version
                    {
                        // Unversioned files get the first migration. On success exit stays false,
                        // so the loop runs again to see whether a further step applies; on failure
                        // the loop ends with the handler's message.
                        string updateMessage = string.Empty;
                        if (this.handleUpdate20200615(AdministrationFolder, UsersFolder, out updateMessage))
                        {
                            // Appends the Version element the file did not have, set to version1,
                            // so the next pass can match it.
                            xmlDoc.Root.Add(new XElement("Version",version1));
                            xmlDoc.Save(ub.Uri.LocalPath);
                            result = "Ok";  //file structure correct with updated VersionID
                        }
                        else
                        {
                            // The handler never changes its message, so this is always "Something
                            // wrong".
                            result = updateMessage;
                            exit = true;
                        }
                    }
                    else if (thisVersion.Equals(this.version1) && ThisVersionID.Equals(this.version2)) //handle update from version 20200615 to 20210630
                    {
                        // The second step applies only when the stored version is version1 and the
                        // target is exactly version2. It always ends the loop, because version2 is
                        // the last step known here.
                        string updateMessage = string.Empty;
                        if (this.handleUpdate20210630(AdministrationFolder, UsersFolder, out updateMessage))
                        {
                            // The element exists, since thisVersion was read from it; its value is
                            // overwritten in place.
                            xmlDoc.Root.Element("Version").Value = this.version2;
                            xmlDoc.Save(ub.Uri.LocalPath);
                            result = "Ok";
                        }
                        else
                        {
                            // On failure Administration.xml keeps version1, while any files the
                            // handler had already converted before the failure stay converted.
                            result = updateMessage;
                        }
                        exit = true;
                       }
                    else
                    {
                        // Any other combination, such as a stored version2 with a version1 target
                        // or an unknown version, is not migrated; CheckPathStructure then returns
                        // false.
                        exit = true;
                        result = "<error>No proper installed menu structure</error>"; // mostly empty menu because version numbers differs
                    } 
                } while (!exit);
             } 
            else
            {
                // Returned when Administration.xml does not exist under AdministrationFolder.
                result = "Administration folder not found";
            }
           return result;
          }

        /// <summary>
        /// First migration step. It updates the standard menu and preferences in
        /// AdministrationFolder and, only if that works, the copies of every user listed in the
        /// login file. A listed user without a folder is skipped, and for the name Anonymous every
        /// subfolder counts as its own user. The returned flag is the value of the last
        /// DoUpdate20200615 call made.
        /// </summary>
        private bool handleUpdate20200615(string AdministrationFolder, string UsersFolder, out string update)
        {
            bool success = false;
            // This is the only value update ever gets in this method.
            update = "Something wrong";
            // The module list of the version1 structure; its Name and Id values are matched
            // against menu option names to assign modID values.
            List<ModulAtVx> TheModules = this.ModulesAtVersionX(20200615);
            UriBuilder ub = new UriBuilder(AdministrationFolder + this.StandardMenuOptionsFile);
            // Without the standard menu file nothing is migrated and false is returned.
            if (File.Exists(ub.Uri.LocalPath))
            {
                UriBuilder prefub = new UriBuilder(AdministrationFolder + this.StandardPreferencesFile);
                // The Administration copy is migrated first, and users follow only on success, so
                // a failure here leaves every user file untouched.
                success = this.DoUpdate20200615(ub, prefub, TheModules); //standard
                if (success)
                {
                    ub = new UriBuilder(AdministrationFolder + this.InternalUsersLoginFile);
                    // Without a login file only the standard files are migrated, and success keeps
                    // their result.
                    if (File.Exists(ub.Uri.LocalPath))
                    {
                        XDocument doc = XDocument.Load(ub.Uri.LocalPath);
                        // Each user element needs a name child; the name is used as it stands as
                        // the folder name under UsersFolder.
                        foreach (XElement user in doc.Root.Elements("user"))
                        {
                            string un = user.Element("name").Value;
                            UriBuilder userUB = new UriBuilder(UsersFolder + "\\" + un);
                            if (Directory.Exists(userUB.Uri.LocalPath))
                            {
                                // A case-sensitive comparison. The Anonymous folder holds no menu
                                // or preferences of its own, only one subfolder per anonymous
                                // user, each with its own pair of files.
                                if (un.Equals("Anonymous")) //check anonymous users
                                {
                                    // Each subfolder of Users\Anonymous is one anonymous user's
                                    // folder.
                                    var anonRootDirs = Directory.GetDirectories(userUB.Uri.LocalPath);
                                    foreach (string anonDir in anonRootDirs)
                                    {
                                        UriBuilder anonUB = new UriBuilder(anonDir + this.UserMenuOptionsFile);
                                        UriBuilder anonprefub = new UriBuilder(anonDir + this.UserPreferencesFile);
                                        // Each subfolder overwrites success, so only the last one
                                        // decides the value returned.
                                        success = this.DoUpdate20200615(anonUB, anonprefub, TheModules);
                                    }
                                }
                                else
                                {
                                    UriBuilder userMenuUB = new UriBuilder(userUB.Uri.LocalPath + this.UserMenuOptionsFile);
                                    UriBuilder userprefUB = new UriBuilder(userUB.Uri.LocalPath + this.UserPreferencesFile);
                                    // Named user folders hold the menu and preference files
                                    // directly.
                                    success = this.DoUpdate20200615(userMenuUB, userprefUB, TheModules);
                                }
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Rewrites one menu file and its preferences into the version1 layout. Projection options
        /// whose DisplayName contains (U)TM, UPS, MGRS or Gauss move into a new "UTM projection"
        /// main option, two RDNAP2018 options are added and the RD options are renamed. Each
        /// option's DisplayName then becomes modName plus a modID from TheModules, unmatched
        /// options are dropped, and the root becomes PCXmodules with a ver attribute. Any exception
        /// returns false.
        /// </summary>
        private bool DoUpdate20200615(UriBuilder ub, UriBuilder prefub, List<ModulAtVx> TheModules)
        {
 
         bool success = false;
            try
            {
                // Loaded from LocalPath so the same path can be used to save it back later.
                XDocument toUpdateDoc = XDocument.Load(ub.Uri.LocalPath);

                // mainoptions must exist under the root; without it the query below throws and the
                // method returns false.
                XElement mainoptions = toUpdateDoc.Root.Element("mainoptions");
                // The new main option is created up front with an empty suboptions element, so
                // moved options can be copied into it while the Projection options are scanned.
                XElement item = new XElement("mainoption",
                                     new XElement("DisplayName", "UTM projection"),
                                     new XElement("active", "Y"),
                                     new XElement("suboptions"));
                // A reference into item, so options added to newsub end up inside the new main
                // option.
                XElement newsub = item.Element("suboptions");

                // A deferred LINQ query: Count and each ElementAt run it again, which returns the
                // same element here because the Projection option is not changed between those
                // calls.
                var localsubsource = from c in mainoptions.Elements("mainoption")
                                     where c.Element("DisplayName").Value.Equals("Projection")
                                     select c;

                // Without a Projection main option none of the menu moves happen, but the modID
                // conversion, the version change and the preferences update below still run.
                if (localsubsource.Count() > 0)
                {
                    // whichone is the Projection main option; the new UTM projection option is
                    // placed right after it once the scan is done.
                    XElement whichone = localsubsource.ElementAt(0);
                    XElement subsource = localsubsource.ElementAt(0).Element("suboptions");
                    // Needs at least one node in suboptions, since an empty one makes FirstNode
                    // null and the whole update return false. The two new options go to the top of
                    // the Projection list.
                    subsource.FirstNode.AddBeforeSelf(
                        new XElement("option",
                            new XElement("DisplayName", "ETRS89 to RDNAP2018"),
                            new XElement("active", "Y")),
                            new XElement("option",
                            new XElement("DisplayName", "RDNAP2018 to ETRS89"),
                            new XElement("active", "Y")));


                    //alter regions
                    List<XElement> toremove = new List<XElement>();
                    // Matching is by substring of DisplayName, and the first matching branch wins.
                    // An option containing "Gauss" is copied to the UTM projection menu and marked
                    // for removal; one containing "Antilles" stays but loses its region child,
                    // which must exist or the update fails.
                    foreach (XElement mod in subsource.Elements("option"))
                    {
                        if (   mod.Element("DisplayName").Value.Contains("(U)TM")
                            || mod.Element("DisplayName").Value.Contains("UPS")
                            || mod.Element("DisplayName").Value.Contains("MGRS")
                            || mod.Element("DisplayName").Value.Contains("Gauss"))
                        {
                            // new XElement(mod) makes a deep copy, so removing the original from
                            // Projection later does not affect the copy in newsub.
                            newsub.Add(new XElement(mod));
                            // Removal waits until after the loop, because removing the current
                            // element while Elements() is being enumerated would cut the walk
                            // short.
                            toremove.Add(mod);
                        }
                        else if (mod.Element("DisplayName").Value.Contains("Antilles") || mod.Element("DisplayName").Value.Contains("Surinam"))
                        {
                            // Antilles and Surinam options keep their place but lose their region
                            // child.
                            mod.Element("region").Remove();
                        }
                        else if (mod.Element("DisplayName").Value.Equals("Geographic to RD x,y,H"))
                        {
                            // Renamed in place. The modID lookup below searches TheModules for the
                            // new name, and an option with no match is removed there.
                            mod.Element("DisplayName").SetValue("ETRS89 to RDNAP2008");
                        }
                        else if (mod.Element("DisplayName").Value.Contains("RD x,y,H to geographic"))
                        {
                            mod.Element("DisplayName").SetValue("RDNAP2008 to ETRS89");
                        }
                    }

                    //remove the  UTM
                    if (toremove.Count > 0)
                    {
                        // Removes the moved options from Projection now that the enumeration is
                        // finished; the new UTM projection main option is then placed right after
                        // Projection.
                        foreach (var item3 in toremove)
                        { 
                            item3.Remove();
                        }
                    }
                    //add the new suboption to projection
                    whichone.AddAfterSelf(item);
                }
                //set the modules too
                foreach (XElement category in mainoptions.Elements())
                {
                    // Walks every main option, including the new UTM projection, and each of its
                    // suboptions; the DisplayName and active of a main option itself stay as they
                    // are.
                    foreach (XElement dummy in category.Elements("suboptions"))
                    {
                        var toremove2 = new List<XElement>();
                        // Takes all child elements of suboptions, not only those named option.
                        foreach (XElement module in dummy.Elements())
                            {
                            
                            // 0 also means not found, so a module whose Id is 0 in TheModules is
                            // treated like an unknown name and removed.
                            int systemID = 0;
                            var ids = from m in TheModules
                                      where m.Name.Equals(module.Element("DisplayName").Value)
                                      select m;

                           
                            // If several modules share a name the first one wins; the name must
                            // match DisplayName exactly, case included.
                            if (ids.Count() > 0) { systemID = ids.Select(c => c.Id).First(); }

                            // For a matched module, DisplayName is replaced by modName and modID.
                            if (systemID != 0)
                            {
                                XElement desoption = module.Element("DisplayName");
                                // Calling AddFirst twice puts modName before modID. Example: an
                                // option with DisplayName "X" that matches Id 7 becomes
                                // option(modName X, modID 7, active ...).
                                module.AddFirst(new XElement("modID", systemID));
                                module.AddFirst(new XElement("modName", desoption.Value));
                                desoption.Remove();

                            }
                            else
                            {
                                // Options with no catalogue entry are collected here and removed
                                // once this suboptions element has been enumerated.
                                toremove2.Add(module); // not theere anymore so remove
 
                            }
                        }
                        if (toremove2.Count > 0)
                        {
                            foreach (XElement item3 in toremove2)
                            {
                                item3.Remove();
                            }
                        }
                    }   
                }

                // Sorts the options of the UTM projection main option by modID, whether that main
                // option was just added or already there.
                var localsubsource2 = from c in mainoptions.Elements("mainoption")
                                     where c.Element("DisplayName").Value.Equals("UTM projection")
                                     select c;

                // Without a UTM projection main option nothing is sorted.
                if (localsubsource2.Count() > 0)
                {
                    XElement subsource = localsubsource2.ElementAt(0).Element("suboptions");
                    // int.Parse throws on a missing or non-numeric modID, which makes the update
                    // return false.
                    var ordered2 = subsource.Descendants("option")
                                            .OrderBy(r => int.Parse(r.Element("modID").Value));
                    // ReplaceAll takes the ordered elements before it clears the children, so the
                    // same options come back in ascending modID order; ids 12, 7, 9 end up as 7,
                    // 9, 12.
                    subsource.ReplaceAll(ordered2);
               }

                //alter version
                toUpdateDoc.Root.Name = "PCXmodules";
                // ver records the menu layout version; DoUpdate20210630 later needs this attribute
                // to exist.
                toUpdateDoc.Root.Add(new XAttribute("ver",this.version1));
                // Saved to the same path before the preferences are opened, so a failure in the
                // preferences part leaves the menu already converted while the method still
                // returns false.
                toUpdateDoc.Save(ub.Uri.LocalPath);

                // preferences??
                if (prefub != null)
                {
                    // The preferences need GeneralSettings with Option1 and Option2; if either is
                    // missing the method throws into the catch and returns false.
                    XDocument PrefDoc = XDocument.Load(prefub.Uri.LocalPath); //preferences
                    XElement GeneralSettings = PrefDoc.Root.Element("GeneralSettings");
                    // Option1 is removed without being read; only Option2 decides StartModule.
                    XElement option1Pref =  GeneralSettings.Element("Option1");
                    XElement option2Pref = GeneralSettings.Element("Option2");

                    // Maps the old start-option names to the new option names so the lookup below
                    // can find an id; any other value is looked up as it stands.
                    if (option2Pref.Value.CompareTo("Geographic to RD x,y,H") == 0)
                    {
                        option2Pref.SetValue("ETRS89 to RDNAP2018");
                    }
                    else if (option2Pref.Value.CompareTo("RD x,y,H to geographic") == 0)
                    {
                        option2Pref.SetValue("RDNAP2018 to ETRS89");
                    }
                    // The same lookup as for menu options: the first module with that name gives
                    // StartModule, and no match or an Id of 0 falls back to "101".
                    int systemID = 0;
                    var ids = from m in TheModules
                              where m.Name.Equals(option2Pref.Value)
                              select m;

                    if (ids.Count() > 0) { systemID = ids.Select(c => c.Id).First(); }

                    if (systemID != 0)
                    {
                        // Inserted before Option2, so StartModule sits where the old settings were
                        // once Option1 and Option2 are removed.
                        option2Pref.AddBeforeSelf(new XElement("StartModule", systemID));
                    }
                    else
                    { option2Pref.AddBeforeSelf(new XElement("StartModule", "101")); //standaard
                    }

                    // Both old elements go, so from now on the preferences hold only StartModule
                    // for this purpose.
                    option1Pref.Remove();
                    option2Pref.Remove();

                    // Written back to the path it was read from.
                    PrefDoc.Save(prefub.Uri.LocalPath);

                } 

                // Reached only when every step above, both saves included, has succeeded.
                success = true;
            }
            catch (Exception)
            {
                // Any failure at any step is reported only as false; the caller passes on
                // "Something wrong".
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Second migration step, with the same walk as handleUpdate20200615: the standard files
        /// first, then each listed user's folder or each Anonymous subfolder. It needs no module
        /// catalogue, because the new options carry fixed ids. success again reflects the last pair
        /// of files handled, and update stays "Something wrong".
        /// </summary>
        private bool handleUpdate20210630(string AdministrationFolder, string UsersFolder, out string update)
        {
            bool success = false;
            update = "Something wrong";
            UriBuilder ub = new UriBuilder(AdministrationFolder + this.StandardMenuOptionsFile);
            if (File.Exists(ub.Uri.LocalPath))
            {
                UriBuilder prefub = new UriBuilder(AdministrationFolder + this.StandardPreferencesFile);
                // A failure here stops the user walk; users are migrated only after the standard
                // copy has succeeded.
                success = this.DoUpdate20210630(ub, prefub); //standard
                if (success)
                {
                    ub = new UriBuilder(AdministrationFolder + this.InternalUsersLoginFile);
                    if (File.Exists(ub.Uri.LocalPath))
                    {
                        XDocument doc = XDocument.Load(ub.Uri.LocalPath);
                        foreach (XElement user in doc.Root.Elements("user"))
                        {
                            string un = user.Element("name").Value;
                            UriBuilder userUB = new UriBuilder(UsersFolder + "\\" + un);
                            if (Directory.Exists(userUB.Uri.LocalPath))
                            {
                                // Case-sensitive; only the exact name Anonymous is treated as the
                                // folder of anonymous subfolders.
                                if (un.Equals("Anonymous")) //check anonymous users
                                {
                                    var anonRootDirs = Directory.GetDirectories(userUB.Uri.LocalPath);
                                    foreach (string anonDir in anonRootDirs)
                                    {
                                        UriBuilder anonUB = new UriBuilder(anonDir + this.UserMenuOptionsFile);
                                        UriBuilder anonprefub = new UriBuilder(anonDir + this.UserPreferencesFile);
                                        // Overwritten for each subfolder, like in the first step.
                                        success = this.DoUpdate20210630(anonUB, anonprefub);
                                    }
                                }
                                else
                                {
                                    UriBuilder userMenuUB = new UriBuilder(userUB.Uri.LocalPath + this.UserMenuOptionsFile);
                                    UriBuilder userprefUB = new UriBuilder(userUB.Uri.LocalPath + this.UserPreferencesFile);
                                    success = this.DoUpdate20210630(userMenuUB, userprefUB);
                                }
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Converts a version1 menu and its preferences to version2. In the "Geographic
        /// transformation" main option it replaces "WGS84 to ETRS89" with "ETRS to ITRS" (modID
        /// 105) and "ITRS to ETRS" (modID 106), and drops every other option whose modName contains
        /// ITRS or ETRS89. It then sets ver to version2 and remaps StartModule. Options must
        /// already have modName, so a menu that has not been through DoUpdate20200615 throws, and
        /// the method returns false.
        /// </summary>
        private bool DoUpdate20210630(UriBuilder ub, UriBuilder prefub)
        {
            bool success = false;
            try
            {
                XDocument toUpdateDoc = XDocument.Load(ub.Uri.LocalPath);

                // Main options still use DisplayName; the first step changed only their options to
                // modName.
                var localsubsource = from c in toUpdateDoc.Root.Element("mainoptions").Elements("mainoption")
                                      where c.Element("DisplayName").Value.Equals("Geographic transformation")
                                      select c;

                // Without a "Geographic transformation" main option only ver and StartModule
                // change.
                if (localsubsource.Count() > 0)
                {
                    XElement subsource = localsubsource.ElementAt(0).Element("suboptions");

                     List<XElement> toremove = new List<XElement>();
                    // Each option needs a modName child, or the comparison throws and the update
                    // returns false.
                    foreach (XElement mod in subsource.Elements("option"))
                    {
                        // An exact match on modName; that option is replaced as a whole.
                        if (mod.Element("modName").Value.Equals("WGS84 to ETRS89"))
                        {
                            // The new options are added before the current one, so the forward
                            // walk over Elements() never reaches them; their names contain ITRS
                            // and would otherwise match the removal test in the next branch.
                            mod.AddBeforeSelf(new XElement("option",
                                 new XElement("modName", "ETRS to ITRS"),
                                 new XElement("modID", 105),
                                 new XElement("active", "Y")),
                                 new XElement("option",
                                 new XElement("modName", "ITRS to ETRS"),
                                 new XElement("modID", 106),
                                 new XElement("active", "Y")));
                            // The replaced option is removed after the walk, like the matches
                            // below, so the enumeration stays whole.
                            toremove.Add(mod);
                        }
                        else if (mod.Element("modName").Value.Contains("ITRS")|| mod.Element("modName").Value.Contains("ETRS89"))
                        {
                            // Any other option naming ITRS or ETRS89 is dropped, and the new pair
                            // takes their place.
                            toremove.Add(mod);
                        }
                   }
                    // Removal happens only once the enumeration has ended.
                    if (toremove.Count > 0)
                    {
                        foreach (var item3 in toremove)
                        {
                            item3.Remove();
                        }
                    }
                }

                //set menu file version from 20200615 to 20210630
                toUpdateDoc.Root.Attribute("ver").Value = this.version2;
                // Saved before the preferences change; the ver assignment just above throws when
                // the attribute is missing, which ends in false.
                toUpdateDoc.Save(ub.Uri.LocalPath);

                // preferences??
                if (prefub != null)
                {
                    XDocument PrefDoc = XDocument.Load(prefub.Uri.LocalPath); //preferences
                    // StartModule must exist, as written by DoUpdate20200615 or by the preference
                    // generators.
                    var StartModule = PrefDoc.Root.Element("GeneralSettings").Element("StartModule").Value;
                    // Four start-module ids are remapped to the two new option ids: "107" or "110"
                    // become "105", and "108" or "109" become "106". Any other value is written
                    // back unchanged, so a StartModule of "110" is saved as "105".
                    if (StartModule.Equals("107") || StartModule.Equals("110"))
                    {
                        StartModule = "105";
                    }
                    else if (StartModule.Equals("108") || StartModule.Equals("109"))
                    {
                        StartModule = "106";
                    }
                    // Written back even when unchanged, then the file is saved.
                    PrefDoc.Root.Element("GeneralSettings").Element("StartModule").Value = StartModule;
                   
                    PrefDoc.Save(prefub.Uri.LocalPath);
                }

                success = true;
            }
            catch (Exception)
            {
                // Any exception, whether in the menu part or the preferences part, is reported
                // only as false.
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Builds the PCXmodules menu XML for a version from ModulesAtVersionX. Modules are grouped
        /// by consecutive runs of the same Cat.name: when the name changes, the open main option is
        /// closed and a new one begins, so a category split over two runs gives two main options.
        /// Options in each main option are ordered by VisIndex. Example: A(cat P, VisIndex 2),
        /// B(cat P, VisIndex 1), C(cat Q, VisIndex 1) give P with B then A, followed by Q with C.
        /// </summary>
        private string GenerateModulesInXML(string versionID)
        {
            string result = string.Empty;

            // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException
            // beyond the int range; callers either catch it, as CreateDataStructure does, or pass
            // the string of an int.
            List<ModulAtVx> ModulesAtX = this.ModulesAtVersionX(Convert.ToInt32(versionID));
            
            // An empty list produces the error document in the else branch.
            if (ModulesAtX.Count() > 0)
            {
                // Element names shared by the three option-building branches below; modName, modID
                // and active are also the names the migration routines read and write.
                string displayName = "DisplayName";
                string displayModule = "modName";
                string displaymoduleID = "modID";
                string displayModuleActive = "active";
                string displayOption = "option";

                XElement rootelem = new XElement("PCXmodules",
                                    new XAttribute("ver", versionID),
                                new XElement("mainoptions"));

                // Name of the category currently open, compared with each module's Cat.name to
                // find where a new run starts.
                string catTest = string.Empty;

                // A null mainOption means no category has been opened yet, that is, the current
                // module is the first one.
                XElement mainOption = null;
                XElement subOptions = null;

                // Pairs each option element with its VisIndex, so a run is sorted only when it is
                // closed.
                List<Tuple<XElement, int>> subOptionItems = new List<Tuple<XElement, int>>();
               
                foreach (ModulAtVx modul in ModulesAtX)//categories
                {
                    // The first module opens the first category, and the category takes its active
                    // flag from this module.
                    if (mainOption == null)
                    {
                        catTest = modul.Cat.name;

                        mainOption = new XElement("mainoption",
                                        new XElement(displayName, catTest),
                                        new XElement(displayModuleActive, (modul.Active) ? "Y" : "N"));

                        Tuple<XElement, int> newrep = new Tuple<XElement, int>(
                                           new XElement(displayOption,
                                                new XElement(displayModule, modul.Name),
                                                new XElement(displaymoduleID, modul.Id),
                                                new XElement(displayModuleActive, (modul.Active) ? "Y" : "N")),
                                            modul.VisIndex);
                        subOptionItems.Add(newrep);
                    }
                    else
                    {
                        // The category has changed: the finished run is sorted and attached, and a
                        // new one is opened with the current module.
                        if (catTest.CompareTo(modul.Cat.name) != 0) //closing "old" category
                        {
                            subOptions = new XElement("suboptions");
                            // OrderBy is stable, so options with equal VisIndex keep their
                            // catalogue order.
                            foreach (Tuple<XElement, int> order in subOptionItems.OrderBy(i => i.Item2).ToList())
                            {
                                subOptions.Add(order.Item1);
                            }
                            // suboptions is appended after DisplayName and active, giving
                            // mainoption(DisplayName, active, suboptions).
                            mainOption.Add(subOptions);
                            rootelem.Element("mainoptions").Add(mainOption);


                            //starting a new category
                            catTest = modul.Cat.name;
                            mainOption = new XElement("mainoption",
                                        new XElement(displayName, catTest),
                                        new XElement(displayModuleActive, (modul.Active) ? "Y" : "N"));
                            // A new list for each category, so the previous run's options are not
                            // carried over.
                            subOptionItems = new List<Tuple<XElement, int>>();
                            Tuple<XElement, int> newrep =
                                            new Tuple<XElement, int>(
                                           new XElement(displayOption,
                                                new XElement(displayModule, modul.Name),
                                                new XElement(displaymoduleID, modul.Id),
                                                new XElement(displayModuleActive, (modul.Active) ? "Y" : "N")),
                                            modul.VisIndex);
                            subOptionItems.Add(newrep);
 
                        }
                        else
                        {
                            // Same category as before: the option is only collected.
                            Tuple<XElement, int> newrep =
                                           new Tuple<XElement, int>(
                                           new XElement(displayOption,
                                                new XElement(displayModule, modul.Name),
                                                new XElement(displaymoduleID, modul.Id),
                                                new XElement(displayModuleActive, (modul.Active) ? "Y" : "N")),
                                            modul.VisIndex); subOptionItems.Add(newrep);
                        }
                       
                    }
                }

                // Closes the last open category, which the loop never closes itself; mainOption is
                // not null here because the list holds at least one module.
                subOptions = new XElement("suboptions");
                foreach (Tuple<XElement, int> order in subOptionItems.OrderBy(i => i.Item2).ToList())
                {
                    subOptions.Add(order.Item1);
                }
               mainOption.Add(subOptions);
                rootelem.Element("mainoptions").Add(mainOption);

                // Returned as text; CreateStandardFile parses it again before saving.
                result = rootelem.ToString();

            }
            else
            {
                // For an unknown version the result is a PCXmodules root with an Error child
                // instead of mainoptions; it is still well-formed XML, so callers that write it
                // produce a valid file.
                XElement elem = new XElement("PCXmodules");
                elem.Add(new XElement("Error", "version " + versionID + " not known?"));
                result = elem.ToString(); 
            }
            return result; 
        }

        /// <summary>
        /// A fixed region catalogue: regions with an ID and a name holding int and nl children,
        /// each with districts and their datums. Datums with sectionID "n" carry DatumID,
        /// DisplayName and DisplayType. The one "y" datum in each district carries only a DatumID
        /// equal to a Section ID from GenerateStandardDatumSectionFile, either "Antilles" or
        /// "Surinam".
        /// </summary>
        private string GenerateStandardRegionDistrictsFile()
        {
            return new XElement("PCXRegions",
                        new XElement("regions",
                            new XElement("region",
                                new XElement("ID", "Antilles"),
                                new XElement("name",
                                    new XElement("int", "Antilles"),
                                    new XElement("nl", "Antillen")),
                                new XElement("districts",
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "Aruba"),
                                            new XElement("nl", "Aruba")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Aruba;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Aruba;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "UTM (PSAD56)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Aruba;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "GEO (PSAD56)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "Bonaire"),
                                            new XElement("nl", "Bonaire")),
                                        new XElement("datums",
                                             new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Bonaire;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Bonaire;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "UTM (PSAD56)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Bonaire;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "GEO (PSAD56)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "Curacao"),
                                            new XElement("nl", "Curacao")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Curacao;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Curacao;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "UTM (PSAD56)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Curacao;Antilles;Antilles Leewards"),
                                                new XElement("DisplayName", "GEO (PSAD56)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "Saba"),
                                            new XElement("nl", "Saba")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "UTM (I.E.)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "GEO (I.E.)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "Saba 1:2000"),
                                            new XElement("nl", "Saba 1:2000")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "UTM (I.E.)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "Saba;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "GEO (I.E.)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "St. Eustatius"),
                                            new XElement("nl", "St. Eustatius")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Eustatius;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Eustatius;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "UTM (I.E.)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Eustatius;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "GEO (I.E.)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))),
                                    new XElement("district",
                                        new XElement("name",
                                            new XElement("int", "St. Maarten"),
                                            new XElement("nl", "St. Maarten")),
                                        new XElement("datums",
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Maarten;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "Kadaster/Land Register"),
                                                new XElement("DisplayType", "xyz")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Maarten;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "UTM (I.E.)"),
                                                new XElement("DisplayType", "utm")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "n"),
                                                new XElement("DatumID", "St. Maarten;Antilles;Antilles Windwards"),
                                                new XElement("DisplayName", "GEO (I.E.)"),
                                                new XElement("DisplayType", "geo")),
                                            new XElement("datum",
                                                new XAttribute("sectionID", "y"),
                                                new XElement("DatumID", "Antilles")))))),
                                new XElement("region",
                                    new XElement("ID", "Surinam"),
                                    new XElement("name",
                                        new XElement("int", "Surinam"),
                                        new XElement("nl", "Suriname")),
                                    new XElement("districts",
                                        new XElement("district",
                                            new XElement("name",
                                                new XElement("int", "Surinam"),
                                                new XElement("nl", "Suriname")),
                                            new XElement("datums",
                                                new XElement("datum",
                                                    new XAttribute("sectionID", "n"),
                                                    new XElement("DatumID", "ZAN;ZANDERIJ;Suriname"),
                                                    new XElement("DisplayName", "SURTM"),
                                                    new XElement("DisplayType", "utm")),
                                                new XElement("datum",
                                                    new XAttribute("sectionID", "y"),
                                                    new XElement("DatumID", "Surinam")))))))).ToString();
        }


        /// <summary>
        /// Fixed datum sections, each with an ID and a datums list. Each datum has a familyID
        /// attribute of "Y" or "N", a DatumID and a DisplayName, which is empty in the ETRS, ITRS,
        /// WGS and PCTrans sections. Datums in Belgium, Antilles and Surinam also carry a
        /// DisplayType. The Antilles and Surinam IDs are the ones the region file refers to.
        /// </summary>
        private string GenerateStandardDatumSectionFile()
        {
            return new XElement("DatumSections",

                    new XElement("Section",
                        new XElement("ID", "ETRS"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "Y"),
                                    new XElement("DatumID", "ETRS89"),
                                    new XElement("DisplayName")))),

                    new XElement("Section",
                        new XElement("ID", "ITRS"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "Y"),
                                    new XElement("DatumID", "ITRS"),
                                    new XElement("DisplayName")))),

                    new XElement("Section",
                        new XElement("ID", "WGS"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "Y"),
                                    new XElement("DatumID", "WGS84"),
                                    new XElement("DisplayName")))),

                    new XElement("Section",
                        new XElement("ID", "Germany"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "RAU-7-01;DHDN;Germany (FRG)"),
                                    new XElement("DisplayName", "BeTA2007")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "RAU-7;DHDN;Germany (FRG)"),
                                    new XElement("DisplayName", "DHDN 1995")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "RAU-7-01;DHDN;Germany (FRG)"),
                                    new XElement("DisplayName", "DHDN 2001")),
                           new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "KS;KS42;Germany (FRG)"),
                                    new XElement("DisplayName", "KS42")))),

                    new XElement("Section",
                        new XElement("ID", "Belgium"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "BD72;Belgian datum 72;Belgium"),
                                    new XElement("DisplayName", "Belgian Lambert 1972"),
                                    new XElement("DisplayType", "geo")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "ETRS89;ETRS89;Europe"),
                                    new XElement("DisplayName", "Belgian Lambert 2008"),
                                    new XElement("DisplayType", "geo")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "ETRS89;ETRS89;Europe"),
                                    new XElement("DisplayName", "ETRS89"),
                                    new XElement("DisplayType", "geo")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "ODU-7;BELGIUM DATUM 1972;Belgium"),
                                    new XElement("DisplayName", "Belgian Lambert 1972"),
                                    new XElement("DisplayType", "utm")))),

                    new XElement("Section",
                        new XElement("ID", "Antilles"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "WGS84;WGS84;World"),
                                    new XElement("DisplayName", "Geo (WGS84)"),
                                    new XElement("DisplayType", "geo")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "WGS84;WGS84;World"),
                                    new XElement("DisplayName", "UTM (WGS84)"),
                                    new XElement("DisplayType", "utm")))),

                    new XElement("Section",
                        new XElement("ID", "Surinam"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "ZAN;ZANDERIJ;Suriname"),
                                    new XElement("DisplayName", "Geo (IE)"),
                                    new XElement("DisplayType", "geo")),
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "WGS84;WGS84;World"),
                                    new XElement("DisplayName", "Geo (WGS84)"),
                                    new XElement("DisplayType", "geo")))),

                    new XElement("Section",
                        new XElement("ID", "PCTrans"),
                        new XElement("datums",
                            new XElement("datum",
                                    new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "SUNDS;ED87 SUNDSBY;Netherlands"),
                                    new XElement("DisplayName")),
                            new XElement("datum",
                                     new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "RDNAP;RDNAP 2008;Netherlands"),
                                    new XElement("DisplayName")),
                            new XElement("datum",
                                     new XAttribute("familyID", "N"),
                                    new XElement("DatumID", "EUR-7;EUROPEAN 1950 Mean;Europe"),
                                    new XElement("DisplayName"))))
                ).ToString();

        }

        /// <summary>
        /// Standard preferences, whose file settings are paths relative to the home directory. Go
        /// by the values: datumSectionFile holds the region/district path and fills
        /// RegionAndDistrictsFile, while regionDistrictFile holds the datum section path and fills
        /// DatumSectionsFile, so each written element points at the right file. On Windows
        /// MenuOptionsFile becomes \Administration\PCXMenuOptions.xml.
        /// </summary>
        private string GenerateStandardPreferencesFile()
        {
            string menuFile = this.DataStructureAdministration + this.StandardMenuOptionsFile;
            string datumSectionFile = this.DataStructureAdministration + this.StandardRegionDistrictFile;
            string regionDistrictFile = this.DataStructureAdministration + this.StandardDatumSectionFile;
            // The home-relative CalculationLog folder fragment, written as
            // CalculationDataDirectory.
            string calculationlogFile = this.DataStructureTransformationData;
            string plcFile = string.Empty;

            // GeneralSettings must keep StartModule, which DoUpdate20210630 reads; the DataFormat
            // block comes from GenerateStdDataIOformat, as in the user preferences.
            return new XElement("Preferences",
                        new XElement("FileSettings",
                            new XElement("MenuOptionsFile", menuFile),
                            new XElement("RegionAndDistrictsFile", datumSectionFile),
                            new XElement("DatumSectionsFile", regionDistrictFile),
                            new XElement("CalculationDataDirectory", calculationlogFile),
                            new XElement("PLCDataBaseFile", plcFile),
                            new XElement("FileDataDirectory", @"C:\")),
                        new XElement("GeneralSettings",
                            new XElement("LogCalculations", "No"),
                            new XElement("UseSelfies", "Yes"),
                            new XElement("Language", "en"),
                            new XElement("LatDefault", "N"),
                            new XElement("LonDefault", "E"),
                            new XElement("SrcDatum", "WGS84;WGS84;World"),
                            new XElement("Dstdatum", "ETRS89;ETRS89;Europe"),
                            new XElement("StartModule", "101"),
                            new XElement("DatumPageCat", "Datum"),
                            new XElement("ReposView", "All"),
                            new XElement("CartCoord", "3 decimal digits(x)"),
                            new XElement("GeoCoord", "S 3"),
                            new XElement("Azimuth", "ddd mm.mmmm"),
                            new XElement("Distance", "m.xxx"),
                            new XElement("Heights", "m.xxx"),
                            new XElement("MapXY", "mm.x"),
                            new XElement("Status")),
                        this.GenerateStdDataIOformat()).ToString();
        
        }

        /// <summary>
        /// Login file with one Anonymous user and an empty password; AddUser appends to its Users
        /// root, and GetUsers, CheckUser and CollectAdministration read it.
        /// </summary>
        private string GenerateUsersFile()
        {
            return new XElement("Users",
                        new XElement("user",
                            new XElement("name", "Anonymous"),
                            new XElement("password", ""))
                ).ToString();
        }

        /// <summary>
        /// The Administration document: administrator/Users holds an empty ldap element, internal
        /// with the Users folder fragment, and a single user with name and pw. Login holds lgn and
        /// Version holds versionID. CollectAdministration, CheckAdmin, SaveStatus and UpdateVersion
        /// each read one of these parts by element name.
        /// </summary>
        private string GenerateAdministrationFile(string name, string pw, string lgn, string versionID)
        {
            return new XElement("Administration",
                            new XElement("administrator",
                                new XElement("Users",
                                    new XElement("ldap"),
                                    new XElement("internal", this.DataStructureUsers),
                                    new XElement("user",
                                        new XElement("name", name),
                                        new XElement("password", pw)))),
                            new XElement("Login", lgn),
                            new XElement("Version", versionID)).ToString();
        }

        /// <summary>
        /// Default DataFormat with the four blocks GeoIn, GeoOut, CartIn and CartOut; LINQ to XML
        /// writes the bool contents as "true" or "false". Only the input blocks carry comment_char.
        /// A new element is built on each call, so each preferences document gets its own copy.
        /// </summary>
        private XElement GenerateStdDataIOformat()
        { 
            XElement inputElem = new XElement("DataFormat");
            XElement geoin = new XElement("GeoIn",
                               new XElement("nr", false),
                               new XElement("dd", true),
                               new XElement("m", false),
                               new XElement("dm", false),
                               new XElement("s", false),
                               new XElement("NS", true),
                               new XElement("nbe", true),
                               new XElement("he", true),
                               new XElement("Hg", false),
                               new XElement("comment", false),
                               new XElement("NMEA", false),
                               new XElement("comment_char", "*"),
                               new XElement("LLsep", "s"),
                               new XElement("nrsep", "s"),
                               new XElement("dmssep", "s"),
                               new XElement("hhcsep", "s"),
                               new XElement("hemsep", "s"),
                               new XElement("decsep", "."),
                               new XElement("prezero", false));

            XElement geoout = new XElement("GeoOut",
                                new XElement("nr", true),
                                new XElement("dd", true),
                                new XElement("m", true),
                                new XElement("dm", true),
                                new XElement("s", false),
                                new XElement("NS", true),
                                new XElement("nbe", true),
                                new XElement("he", true),
                                new XElement("Hg", false),
                                new XElement("comment", false),
                                new XElement("NMEA", false),
                                new XElement("LLsep", "s"),
                                new XElement("nrsep", "s"),
                                new XElement("dmssep", "s"),
                                new XElement("hhcsep", "s"),
                                new XElement("hemsep", "s"),
                                new XElement("decsep", "."),
                                new XElement("prezero", false));

            XElement cartin = new XElement("CartIn",
                                new XElement("nr", false),
                                new XElement("x", true),
                                new XElement("y", true),
                                new XElement("z", false),
                                new XElement("xby", true),
                                new XElement("he", true),
                                new XElement("Hg", false),
                                new XElement("comment", false),
                                new XElement("comment_char", "*"),
                                new XElement("nrsep", "s"),
                                new XElement("xyzsep", "s"),
                                new XElement("hhcsep", "s"),
                                new XElement("decsep", "."),
                                new XElement("prezero", false));

            XElement cartout = new XElement("CartOut",
                                new XElement("nr", true),
                                new XElement("x", true),
                                new XElement("y", true),
                                new XElement("z", false),
                                new XElement("xby", true),
                                new XElement("he", true),
                                new XElement("Hg", false),
                                new XElement("comment", false),
                                new XElement("nrsep", "s"),
                                new XElement("xyzsep", "s"),
                                new XElement("hhcsep", "s"),
                                new XElement("decsep", "."),
                                new XElement("prezero", false));

            // The blocks are added in this order, which is the order of the children in the saved
            // file.
            inputElem.Add(geoin);
            inputElem.Add(geoout);
            inputElem.Add(cartin);
            inputElem.Add(cartout);

           
            return inputElem;


        }

        /// <summary>
        /// Parses the XML text and saves it as a new document at FullFileName.LocalPath, replacing
        /// any existing file. Parsing comes first, so malformed text writes nothing. Returns an
        /// empty string on success, or an error element naming this method.
        /// </summary>
        private string CreateStandardFile(Uri FullFileName, string FileContentInXmlStructure)
        {
            string result = string.Empty;
            try
            {
                    XElement x = XElement.Parse(FileContentInXmlStructure);
                    XDocument xmlDoc = new XDocument();
                    xmlDoc.Add(x);

                    // A missing parent directory makes Save throw, and that ends in the error
                    // string.
                    xmlDoc.Save(FullFileName.LocalPath);
            }
            catch (Exception x)
            { 
                result = ErrorSet(x.Message,"CreateStandardFile");
            }
            return result;

        }

        /// <summary>
        /// Returns the file's XML as LINQ to XML serializes it, so the text need not match the
        /// bytes on disk. A missing file gives the error string, because FileMode.Open does not
        /// create one.
        /// </summary>
        public string CollectStandardData(Uri FullFileName)
        {
            string result = string.Empty;
            try
            {
                FileStream fs = File.Open(FullFileName.LocalPath, FileMode.Open);
                result = XDocument.Load(fs).ToString();
                fs.Close();

            }
            catch (Exception x)
            {
                result = ErrorSet(x.Message, "CollectStandardData");
            }
            return result;
        }

        /// <summary>
        /// HomeDirectory here is the full path of the menu file to write, not a folder. A Version
        /// of Int32.MaxValue writes nothing and returns an empty string; any other value writes the
        /// modules of that version over the file.
        /// </summary>
        public string GenerateMenuOptionFile(string HomeDirectory, int Version)
        { 
            string result = string.Empty;

            UriBuilder ub = new UriBuilder(new Uri(HomeDirectory));
            // The scheme is set to file so that Uri.LocalPath gives a local path.
            ub.Scheme = "file";

            if (Version != Int32.MaxValue)
            {
               result =  CreateStandardFile(ub.Uri, this.GenerateModulesInXML(Version.ToString()));
            }
            return result;
        }

        /// <summary>
        /// Uses the same target convention as GenerateMenuOptionFile: null or empty content writes
        /// the standard datum sections, any other content is stored as given.
        /// </summary>
        public string GenerateSectionFile(string HomeDirectory, string SectionFileInXmlStructure)
        {
   
            string result = string.Empty;

            UriBuilder ub = new UriBuilder(new Uri(HomeDirectory));
            ub.Scheme = "file";
            if (string.IsNullOrEmpty(SectionFileInXmlStructure))
            {
                result = CreateStandardFile(ub.Uri, this.GenerateStandardDatumSectionFile());
            }
            else
            {
                result = this.StoreStandardData(ub.Uri, SectionFileInXmlStructure);
            }
            return result;
        }

        /// <summary>
        /// Chooses the preferences file to overwrite: no user means the standard Administration
        /// preferences, IsAnonymous means the file under Users\Anonymous\&lt;user&gt;, and
        /// otherwise the file under Users\&lt;user&gt;. The fragment is appended to the Uri path of
        /// HomeDirectory, which therefore has to be an absolute path. Returns StoreStandardData's
        /// result.
        /// </summary>
        public string StorePreferenceData(string HomeDirectory, string user, string FileContentInXmlStructure, bool IsAnonymous)
        {
            UriBuilder ub = new UriBuilder(new Uri(HomeDirectory));
            ub.Scheme = "file";
            string path = string.Empty;
            // Null or empty user is taken to mean the standard preferences, whatever IsAnonymous
            // says.
            if (string.IsNullOrEmpty(user))
            {
                path = string.Format("{0}{1}", this.DataStructureAdministration, this.StandardPreferencesFile);
                ub.Path += path;
            }
            else if (IsAnonymous)
            {
                path = string.Format(@"{0}\Anonymous\{1}{2}",this.DataStructureUsers, user, this.UserPreferencesFile);
                ub.Path += path;
            }
            else
            {
                path = string.Format(@"{0}\{1}\{2}", this.DataStructureUsers, user, this.UserPreferencesFile);
                ub.Path += path;
            }

            return StoreStandardData(ub.Uri, FileContentInXmlStructure);
        }

        /// <summary>
        /// Makes sure Users\Anonymous\&lt;userName&gt; exists under RootPath; when it is missing,
        /// it is created with a menu copy, a log folder and preferences. An existing folder is left
        /// as it is and an empty string is returned.
        /// </summary>
        public string CheckAnonymous(Uri RootPath, string userName)
        {
            string result = string.Empty;
            UriBuilder ub = new UriBuilder(RootPath) { Scheme = "file" };
            // Path.Combine keeps the leading separator of DataStructureUsers, so extension is a
            // home-relative fragment; it is appended to the Uri path and also passed to
            // CreateAnonymousUserStructure for the paths stored in the preferences.
            string extension = Path.Combine(this.DataStructureUsers, "Anonymous", userName); 
            ub.Path = ub.Path + extension ;
            if (!Directory.Exists(ub.Uri.LocalPath))
            {
                // Passes on the creation result, which is empty or an error element.
                result = this.CreateAnonymousUserStructure(RootPath.LocalPath, extension);
            }

            return result;
        }

        /// <summary>
        /// Creates Users\&lt;username&gt; with a copy of the standard menu as UserMenuOptions.xml,
        /// a CalculationLog subfolder and fresh preferences that point at those two through
        /// home-relative paths. Needs the standard menu file; if the copy fails, the log folder and
        /// preferences are not created and an error element is returned.
        /// </summary>
        public string CreateUserStructure(string Homedirectory, string username)
        {
            string result = string.Empty;
            try
            {
                // CreateDirectory also creates the Users folder if it is missing.
                string HomeUser = Path.Combine(Homedirectory + this.DataStructureUsers, username);
                Directory.CreateDirectory(HomeUser);

                string sourceMenuFile = string.Format(@"{0}{1}{2}", Homedirectory, this.DataStructureAdministration, this.StandardMenuOptionsFile);
                string toUserMenuFile = string.Format(@"{0}{1}", HomeUser, this.UserMenuOptionsFile);
                // Copying with overwrite resets an existing user's menu to the standard one.
                File.Copy(sourceMenuFile, toUserMenuFile, true);

                toUserMenuFile = string.Format(@"{0}{1}", HomeUser, this.DataStructureTransformationData);
                // The variable is reused for the log folder path.
                Directory.CreateDirectory(toUserMenuFile);

                UriBuilder ub = new UriBuilder(new Uri(HomeUser + this.UserPreferencesFile));
                ub.Scheme = "file";
                string userMenuFile = string.Format(@"{0}{3}{1}{2}", this.DataStructureUsers, username, this.UserMenuOptionsFile, Path.DirectorySeparatorChar);
                string userLogDataDir = string.Format(@"{0}{3}{1}{2}", this.DataStructureUsers, username, this.DataStructureTransformationData, Path.DirectorySeparatorChar); 
                result = this.CreateStandardFile(ub.Uri, this.GenerateUserPreferencesFile(userMenuFile, userLogDataDir)); 
            }
            catch (Exception x)
            {
                result = this.ErrorSet(x.Message, "CreateUserStructure");
            }
            return result;
        }

        /// <summary>
        /// The anonymous counterpart of CreateUserStructure. AnoPath is the home-relative fragment
        /// from CheckAnonymous; it is joined onto homeDirectory by plain concatenation and also
        /// prefixes the paths stored in the preferences.
        /// </summary>
        private string CreateAnonymousUserStructure(string homeDirectory, string AnoPath)
        {
            string result = string.Empty;
            try
            {
                string HomeAnoUser = string.Format("{0}{1}", homeDirectory, AnoPath);
                Directory.CreateDirectory(HomeAnoUser);

                string sourceMenuFile = string.Format(@"{0}{1}{2}", homeDirectory, this.DataStructureAdministration, this.StandardMenuOptionsFile);
                string toUserMenuFile = string.Format(@"{0}{1}", HomeAnoUser, this.UserMenuOptionsFile);
                // Copied with overwrite, as for named users.
                File.Copy(sourceMenuFile, toUserMenuFile, true);

                toUserMenuFile = string.Format(@"{0}{1}", HomeAnoUser, this.DataStructureTransformationData);
                Directory.CreateDirectory(toUserMenuFile);

                UriBuilder ub = new UriBuilder(new Uri(HomeAnoUser + this.UserPreferencesFile));
                ub.Scheme = "file";
                // The same fragment prefixes both stored paths, so they resolve relative to the
                // home directory.
                string userMenuFile = string.Format("{0}{1}", AnoPath, this.UserMenuOptionsFile);
                string userLogDataDir = string.Format("{0}{1}", AnoPath, this.DataStructureTransformationData);
                result = this.CreateStandardFile(ub.Uri, this.GenerateUserPreferencesFile(userMenuFile, userLogDataDir));
 
            }
            catch (Exception x)
            {
                result = this.ErrorSet(x.Message, "CreateAnonymousUserStructure");
            }
            return result;
        }

        /// <summary>
        /// Appends a user to the login file and returns every user name afterwards, in file order.
        /// The entry is added as given, also when the name is already there. A missing file, or a
        /// root other than Users, throws to the caller, since nothing here catches.
        /// </summary>
        public List<string> AddUser(string HomeDirectory, string UserName, string password)
        {
            List<string> Result = new List<string>();
            string filepath = string.Format(@"{0}{1}{2}", HomeDirectory, this.DataStructureAdministration, this.InternalUsersLoginFile);
            XDocument doc = XDocument.Load(filepath);
            XElement newuser = new XElement("user",
                              new XElement("name", UserName),
                              new XElement("password", password));
           
            // The new user goes at the end of the Users root.
            doc.Element("Users").Add(newuser);
            doc.Save(filepath);

            // Read back from disk, so the list shows what was actually saved.
            Result = this.GetUsers(filepath);
            return Result;
        }

        /// <summary>
        /// Names of every user element under the Users root, in document order; each user needs a
        /// name child.
        /// </summary>
        private List<string> GetUsers(string filePath)
        {
            List<string> result = new List<string>();
            XDocument doc = XDocument.Load(filePath);
            XElement el = doc.Element("Users");
            foreach (XElement user in el.Elements("user"))
            {
                result.Add(user.Element("name").Value);
            }
            return result;
        }

        /// <summary>
        /// Reads one preferences file as XML text. IsAnonymous wins over IsManager, so an anonymous
        /// manager gets the anonymous file; IsManager alone gets the standard Administration
        /// preferences, and otherwise the file under Users\&lt;userName&gt; is read. Any error, a
        /// missing file included, comes back as an error string.
        /// </summary>
        public string CollectUserData(Uri RootPath, string userName, bool IsManager, bool IsAnonymous)
        {
            string returnValue = string.Empty;
            try
            {
            UriBuilder ub = new UriBuilder(RootPath);
                string extension = string.Empty;
                if (IsAnonymous)
                {
                    extension = string.Format(@"{0}\Anonymous\{1}{2}", this.DataStructureUsers, userName, this.UserPreferencesFile);
                }
                else if (IsManager)
                {
                    extension = string.Format(@"{0}{1}", this.DataStructureAdministration, this.StandardPreferencesFile);
                }
                else
                {
                    extension = string.Format(@"{0}\{1}{2}", this.DataStructureUsers, userName, this.UserPreferencesFile);
                }

                // Appended to RootPath's Uri path, so RootPath must be an absolute Uri.
                ub.Path = ub.Path + extension; 
                FileStream fs = File.Open(ub.Uri.LocalPath, FileMode.Open);
              
                returnValue = XDocument.Load(fs).ToString();
                fs.Close();
            }
            catch (Exception x)
            {
               returnValue = this.ErrorSet(x.Message, "CollectUserData");
            }
            return returnValue;
        }

        /// <summary>
        /// Public counterpart of CreateStandardFile with the same parse-then-save behaviour; its
        /// error text names StoreStandardData.
        /// </summary>
        public string StoreStandardData(Uri FullFileName, string FileContentInXmlStructure)
        {
            string result = string.Empty;
            try
            {
                XElement x = XElement.Parse(FileContentInXmlStructure);
                XDocument xmlDoc = new XDocument();
                xmlDoc.Add(x);
                xmlDoc.Save(FullFileName.LocalPath);
            }
            catch (Exception x)
            {
                result =this.ErrorSet(x.Message,"StoreStandardData");
            }
            return result;
        }

        /// <summary>
        /// Per-user preferences. GeneralSettings matches the standard file except for Distance
        /// "m.xx" and MapXY "mm.xx". FileSettings has no RegionAndDistrictsFile and leaves
        /// DatumSectionsFile, PLCDataBaseFile and FileDataDirectory empty.
        /// </summary>
        private string GenerateUserPreferencesFile(string menuoptionsfile, string calculationlogdir)
        {

          return  new XElement("Preferences",
                        new XElement("FileSettings",
                            new XElement("MenuOptionsFile", menuoptionsfile),
                            new XElement("DatumSectionsFile", string.Empty),
                            new XElement("CalculationDataDirectory", calculationlogdir),
                            new XElement("PLCDataBaseFile", string.Empty),
                            new XElement("FileDataDirectory", string.Empty)),
                        new XElement("GeneralSettings",
                            new XElement("LogCalculations", "No"),
                            new XElement("UseSelfies", "Yes"),
                            new XElement("Language", "en"),
                            new XElement("LatDefault", "N"),
                            new XElement("LonDefault", "E"),
                            new XElement("SrcDatum", "WGS84;WGS84;World"),
                            new XElement("Dstdatum", "ETRS89;ETRS89;Europe"),
                            new XElement("StartModule", "101"),
                            new XElement("DatumPageCat", "Datum"),
                            new XElement("ReposView", "All"),
                            new XElement("CartCoord", "3 decimal digits(x)"),
                            new XElement("GeoCoord", "S 3"),
                            new XElement("Azimuth", "ddd mm.mmmm"),
                            new XElement("Distance", "m.xx"),
                            new XElement("Heights", "m.xxx"),
                            new XElement("MapXY", "mm.xx"),
                            new XElement("Status")),
                        this.GenerateStdDataIOformat()).ToString();
        }

        /// <summary>
        /// Saves the parsed content and returns the saved path. On failure it returns the exception
        /// message inside error tags, with no method name added.
        /// </summary>
        public string CreatePDFile(Uri FullFileName, string content)
        {
            string result = string.Empty;
            try
            {
                XDocument xmlDoc = new XDocument();
                XElement element = XElement.Parse(content);
                xmlDoc.Add(element);
                xmlDoc.Save(FullFileName.LocalPath);
                result = FullFileName.LocalPath;
            }
            catch (Exception xx)
            {
                result = string.Format("<error>{0}</error>", xx.Message);
            }
            return result;
        }

        /// <summary>
        /// Treats FullFileName as a POI database directory. If the directory is missing, it creates
        /// it and PoiData.xml with an info block (UTC creation time in ISO 8601 form ending in Z,
        /// owner, name) and an empty plcs list. An existing directory is returned without checking
        /// that the file is there. Failures are thrown again as a plain Exception carrying the
        /// original message.
        /// </summary>
        public string CreatePoiDB(Uri FullFileName, string originator, string poiName)
        {
            string result = string.Empty;

            // Tests the directory, not the file.
            if (!Directory.Exists(FullFileName.LocalPath))
            {
                try
                {
                    Directory.CreateDirectory(FullFileName.LocalPath);
                    string filename = Path.Combine(FullFileName.LocalPath, this.PoiDataFile);
                    XElement dbIinfo = new XElement("info",
                                        new XElement("createdate", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                                        new XElement("owner", originator),
                                        new XElement("name", poiName));

                    XElement root = new XElement("poi");
                    root.Add(dbIinfo);
                    root.Add(new XElement("plcs"));

                    XDocument xmlDoc = new XDocument();
                    xmlDoc.Add(root);
                    xmlDoc.Save(filename);
                    result = FullFileName.LocalPath;
                }
                catch (Exception x)
                {
                    throw new Exception(x.Message);
                }
            }
            else
            {
                result = FullFileName.LocalPath;
            }
            return result;
        }
 
        public string CollectPoiData(Uri FullFileName)
        {
            string result = string.Empty;
            // The data file sits inside the directory given by FullFileName.
            string filename = Path.Combine(FullFileName.LocalPath, this.PoiDataFile);
            XDocument PoiStore = null;
            XElement plcs = this.GetPlcs(filename, out PoiStore);
            // GetPlcs returns an error element when loading fails, which also comes back as text;
            // null, giving an empty string, happens only when a poi root exists without plcs.
            if (plcs != null) { result = plcs.ToString(); }
            return result;
        }

        /// <summary>
        /// Dispatches on CUD without regard to case, so "create" and "Create" both add; other
        /// commands return false without touching the file. A null CUD throws to the caller.
        /// Failure details go to LocalErrorString.
        /// </summary>
        public  bool CUDpoiData(Uri poiDB, string CUD, string featureData) 
        { 
          string filename = Path.Combine(poiDB.LocalPath, this.PoiDataFile);
          bool succes = false;

           switch (CUD.ToUpper())
            {
                case "CREATE":
                    if (this.AddMeta(filename, featureData))
                    { 
                        succes = true;
                    }
                  break;
                case "UPDATE":
                    if (this.updateMeta(filename, featureData))
                      {
                        succes = true;
                      }
                   break;
                case "DELETE":
                    if (this.deleteMeta(filename, featureData))
                        {
                        succes = true;
                        }
                  break;
                default:                
                  break;
          }
           return succes;
        }

        /// <summary>
        /// Message of the last failure in AddMeta, updateMeta or deleteMeta; each failure
        /// overwrites it, and success does not clear it.
        /// </summary>
        private string LocalErrorString;
        /// <summary>
        /// Appends the parsed element to plcs and saves. An element with no children is ignored and
        /// false is returned. Load failures come back from GetPlcs as an element named error, which
        /// is checked before anything is edited.
        /// </summary>
        private bool AddMeta(string FileName, string  MetaInfo)
        {  bool result = false;
            try
            {
                XDocument PoiStore = null;
                XElement metaInfoElem = XElement.Parse(MetaInfo);

                if (metaInfoElem.HasElements)
                {
                    XElement plcs = this.GetPlcs(FileName, out PoiStore);
                    // A null plcs, when the file has no plcs element, throws here and is caught
                    // below.
                    if (plcs.Name.ToString().CompareTo("error") == 0)
                    {
                        this.LocalErrorString = plcs.Value;

                    }
                    else
                    {
                        // plcs belongs to PoiStore, so adding to it changes the loaded document,
                        // which is then saved in full.
                        plcs.Add(metaInfoElem); 
                        PoiStore.Save(FileName);
                        result = true;
                    }
               }
            }
            catch (Exception x)
            {
                this.LocalErrorString = x.Message;
            }
            return result;
        }

        /// <summary>
        /// Replaces the first plc whose id text equals FeatureInfo's id with FeatureInfo itself.
        /// The file is saved and true returned even when no plc matched, so true means the file
        /// could be read and written, not that anything was replaced.
        /// </summary>
        private bool updateMeta(string FileName, string FeatureInfo)
        {
            bool result = false;
            try
            {
                XDocument PoiStore = null;
                XElement featureInfoElem = XElement.Parse(FeatureInfo);
                // FeatureInfo needs an id child; without one the NullReferenceException is caught
                // and false returned.
                string Pid = featureInfoElem.Element("id").Value;

                XElement plcs = this.GetPlcs(FileName, out PoiStore);
                if (plcs.Name.ToString().CompareTo("error") == 0)
                {
                    this.LocalErrorString = plcs.Value;
                }
                else
                {
                    // Every plc needs an id child; ids are compared as exact text with CompareTo.
                    var cols = from node in plcs.Elements("plc")
                               where node.Element("id").Value.CompareTo(Pid) == 0
                               select node;

                    if (cols.Count() > 0)
                    {
                        // ReplaceWith swaps the whole element, so fields missing from FeatureInfo
                        // are dropped from the stored plc.
                        cols.ElementAt(0).ReplaceWith(featureInfoElem);
                    }

                    PoiStore.Save(FileName);
                    result = true;
                }
            }
            catch (Exception x)
            {
                LocalErrorString = x.Message;
            }
            return result;
        }

        /// <summary>
        /// Removes the first plc whose id matches; like updateMeta, it saves and returns true also
        /// when nothing matched.
        /// </summary>
        private bool deleteMeta(string FileName, string FeatureInfo)
        {
            bool result = false;
            try
            {
                XDocument PoiStore = null;
                XElement featureInfoElem = XElement.Parse(FeatureInfo);
                string Pid = featureInfoElem.Element("id").Value;

                XElement plcs = this.GetPlcs(FileName, out PoiStore);
                if (plcs.Name.ToString().CompareTo("error") == 0)
                {
                    this.LocalErrorString = plcs.Value;
                }
                else
                {
                    var cols = from node in plcs.Elements("plc")
                               where node.Element("id").Value.CompareTo(Pid) == 0
                               select node;

                    if (cols.Count() > 0)
                    {
                        cols.ElementAt(0).Remove();
                    }

                    PoiStore.Save(FileName);
                    result = true;
                }
            }
            catch (Exception x)
            {
                LocalErrorString = x.Message;
            }
            return result;
        }

        /// <summary>
        /// Loads the POI file and returns its poi/plcs element, handing out PoiStore as well so
        /// callers can save the same document after editing plcs. On an exception it returns a new
        /// element named error holding the message, with PoiStore null if the load failed or loaded
        /// if poi was missing. A file with poi but no plcs returns null.
        /// </summary>
        private XElement GetPlcs(string FileName, out XDocument PoiStore)
        {
            XElement result = null;
            PoiStore = null; 
            try
            {
                PoiStore = XDocument.Load(FileName);
                result = PoiStore.Element("poi").Element("plcs");
            }
            catch (Exception x)
            {
                result = new XElement("error",x.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds the KickOffInfo XML. When both Administration.xml and usersLogin.xml exist, it
        /// adds usersDirectory, usersFile, ldap and LoginStatus from the administration file, plus
        /// a users list with the administrator's name first and then every login-file user.
        /// AnonymousUsers, listing the subfolder names of Users\Anonymous, is added in every case
        /// and is empty when that folder is missing.
        /// </summary>
        public string CollectAdministration(Uri RootPath)
        {
            string result = string.Empty;
            UriBuilder adminfileUB = new UriBuilder(RootPath);
            adminfileUB.Path = adminfileUB.Path + this.DataStructureAdministration + "\\" + this.AdministrationFile;

            UriBuilder loginUB = new UriBuilder(RootPath);
            loginUB.Path = loginUB.Path + this.DataStructureAdministration + "\\" + this.InternalUsersLoginFile;

            UriBuilder anonymousUB = new UriBuilder(RootPath);
            anonymousUB.Path = anonymousUB.Path + this.DataStructureUsers + "\\Anonymous\\";

            XElement returnVal = new XElement("KickOffInfo");
            // Both files are needed; if either is missing, only AnonymousUsers is returned.
            if (File.Exists(adminfileUB.Uri.LocalPath) && File.Exists(loginUB.Uri.LocalPath))
            {
                XElement userslist = new XElement("users");
                XDocument adminDoc = XDocument.Load(adminfileUB.Uri.LocalPath);
                // Children are matched by name without regard to case; others, such as Version,
                // are skipped.
                foreach (XElement tag in adminDoc.Element("Administration").Elements())
                {
                    string tagname = tag.Name.ToString().ToUpper();
                    switch (tagname)
                    {
                        case "ADMINISTRATOR":
                            XElement Users = tag.Element("Users");
                            // usersFile is the file-name fragment, not a full path.
                            returnVal.Add(new XElement("usersDirectory", Users.Element("internal").Value));
                            returnVal.Add(new XElement("usersFile", this.InternalUsersLoginFile));
                            returnVal.Add(new XElement("ldap", Users.Element("ldap").Value));
                            // Only the first user element under administrator/Users is read.
                            userslist.Add(new XElement("user", Users.Element("user").Element("name").Value));
                            break;
                        case "LOGIN":
                            returnVal.Add(new XElement("LoginStatus", tag.Value));
                            break;
                        default:
                            break;
                    }
                }

                // The login file's root must be Users; each child is taken as a user with a name,
                // so the Anonymous entry from the first file appears too.
                XElement users = XDocument.Load(loginUB.Uri.LocalPath).Element("Users");
                if (users.HasElements)
                {
                    foreach (XElement user in users.Elements())
                    {
                        userslist.Add(new XElement("user", user.Element("name").Value));
                    }
                }
                returnVal.Add(userslist);
            }
            XElement anousers = new XElement("AnonymousUsers");
            if (Directory.Exists(anonymousUB.Uri.LocalPath))
            {
                // The subfolder names are the anonymous user names that CheckAnonymous created.
                DirectoryInfo dir = new DirectoryInfo(anonymousUB.Uri.LocalPath);
                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    //extract user Name
                    anousers.Add(new XElement("au", subdir.Name));
                }
            }
            returnVal.Add(anousers);
            result = returnVal.ToString();

            return result;
        }

        /// <summary>
        /// True when the administrator password in Administration.xml equals code under
        /// String.CompareTo, which is culture-sensitive; false when the file is missing. Missing
        /// elements throw to the caller.
        /// </summary>
        public bool CheckAdmin(Uri RootPath, string code)
        {
            bool returnVal = false;
            UriBuilder ub = new UriBuilder(RootPath);
            ub.Path = ub.Path + this.DataStructureAdministration + "\\" + this.AdministrationFile;
            if (File.Exists(ub.Uri.LocalPath))
            {
                XDocument doc = XDocument.Load(ub.Uri.LocalPath);
                // Reads the password of the first user under administrator/Users.
                returnVal = doc.Element("Administration").Element("administrator").Element("Users").Element("user").Element("password").Value.ToString().CompareTo(code) == 0;
            }
            return returnVal;
        }

        /// <summary>
        /// True when exactly one login entry matches. Names are compared after ToUpper, so their
        /// case does not matter. For the exact name Anonymous no password is checked; any other
        /// name must also match the password. Two entries with the same name and password give a
        /// count of 2 and false.
        /// </summary>
        public bool CheckUser(Uri RootPath, string name, string code)
        {
            bool returnVal = false;
            UriBuilder ub = new UriBuilder(RootPath);
            ub.Path = ub.Path + this.DataStructureAdministration + "\\" + this.InternalUsersLoginFile;
            if (File.Exists(ub.Uri.LocalPath))
            {
                XElement users = XDocument.Load(ub.Uri.LocalPath).Element("Users");
                IEnumerable<string> userfound;
                // A case-sensitive test: "anonymous" in lower case takes the branch that also
                // compares passwords.
                if (name.CompareTo("Anonymous") == 0)
                {
                    userfound = from node in users.Elements("user")
                                where node.Element("name").Value.ToUpper().CompareTo(name.ToUpper()) == 0
                                select node.Element("name").Value;
                }
                else
                {
                    userfound = from node in users.Elements("user")
                                where node.Element("name").Value.ToUpper().CompareTo(name.ToUpper()) == 0
                               && node.Element("password").Value.CompareTo(code) == 0
                                select node.Element("name").Value;
                }
                if (userfound.Count() == 1)
                {
                    returnVal = true;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Overwrites Administration.xml with a fresh document holding this administrator, Login
        /// "notused" and versionID as Version; nothing else from the old file is kept.
        /// </summary>
        public string GenerateAdministrator(Uri RootPath, string adminName, string code, string versionID)
        {
            UriBuilder ub = new UriBuilder(RootPath);
            ub.Path = ub.Path + this.DataStructureAdministration + "\\" + AdministrationFile;

            return this.CreateStandardFile(ub.Uri, this.GenerateAdministrationFile(adminName, code, "notused", versionID));
        }

        /// <summary>
        /// Writes "used" or "notused" into Login in Administration.xml. Returns false when the file
        /// is missing and true after a successful save; save failures are thrown again as a plain
        /// Exception.
        /// </summary>
        public bool SaveStatus(Uri RootPath, bool status)
        {
            bool returnVal = false;
            string connected = status ? "used" : "notused";
            UriBuilder ub = new UriBuilder(RootPath);
            ub.Path = ub.Path + this.DataStructureAdministration + "\\" + this.AdministrationFile;
            if (File.Exists(ub.Uri.LocalPath))
            {
                XDocument doc = XDocument.Load(ub.Uri.LocalPath);
                // Login must exist under Administration, or the NullReferenceException reaches the
                // caller.
                doc.Element("Administration").Element("Login").SetValue(connected);
                try
                {
                    doc.Save(ub.Uri.LocalPath);
                    returnVal = true;
                }
                catch (Exception x)
                {
                    throw new Exception(x.Message);
                }

            }
            return returnVal;
        }

        /// <summary>
        /// Returns Addition\Services.xml as text, or an error element when the file does not exist;
        /// load errors are not caught here.
        /// </summary>
        public string CollectServices(Uri RootPath)
        {
            string result = string.Empty;
            UriBuilder ub = new UriBuilder(RootPath);
            ub.Path = ub.Path + this.DataStructureAddons + "\\" + this.Services;
            if (File.Exists(ub.Uri.LocalPath))
            {
                result = XDocument.Load(ub.Uri.LocalPath).ToString();
            }
            else
            {
                result = string.Format("<error>File not found</error>");
            }
            return result;
        }

        /// <summary>
        /// Returns the polygon XML from the given file, or an empty string when it does not exist;
        /// load errors reach the caller.
        /// </summary>
        public string CollectPolygons(Uri PolygonSource)
        {
            string result = string.Empty;

            if (File.Exists(PolygonSource.LocalPath))
            {
                result = XDocument.Load(PolygonSource.LocalPath).ToString();
            }
            return result;
        }

        /// <summary>
        /// Puts the text in as the content of an error element, so LINQ to XML escapes characters
        /// such as &lt; and &amp;. ErrorSet("not found", "CollectUserData") gives
        /// &lt;error&gt;CollectUserData: not found&lt;/error&gt;.
        /// </summary>
        private string ErrorSet(string message,string Methode)
        {
            string errormessage = string.Format("{0}: {1}", Methode,message);
            XElement elem = new XElement("error", errormessage);
            return elem.ToString(); 
        }

        /// <summary>
        /// The module catalogue for a version, as held in ModulesAtVersionX.TheModulesAtVx;
        /// GenerateModulesInXML and the migration routines read Name, Id, Active, VisIndex and
        /// Cat.name from its entries.
        /// </summary>
        private List<ModulAtVx> ModulesAtVersionX(int versionID)
        {
            ModulesAtVersionX mod = new ModulesAtVersionX(versionID);
            return mod.TheModulesAtVx;
        }

    }
}
