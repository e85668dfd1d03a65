/*
 * Hosts the program's main working area: one panel whose content area shows one of five pages at a
 * time (settings, horizontal datums, the active calculation module, the POI database and a
 * file/folder browser), all held in a single array. InitializeStartPanel must run before the
 * control loads: it builds the Administration object, the datum repositories and the pages, and
 * hooks the menu. On Loaded, the logged-in user's preferences and menu are collected and, for
 * non-managers, a start module is chosen. A sub-menu choice looks the module up by id, and
 * StartApp dispatches on its acronym to a Do... builder that creates the module view, wires its
 * events back here and places it in the module slot. Results from the other pages (datum choice,
 * clipboard paste, POI reload, batch completion, file checks) return as a pushSet that
 * pushSettings applies to the active module before switching back to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Xml.Linq;
using System.IO;

using GeneralControls;
using GeneralControls.ConfigurationControl;
using GeneralUserControls;

using FeatureXML;
using PCXDataLayer;
using PCXLibrary;
using PCXLibrary.POI;
using PCXModules.ModuleView;
using PCXModules.ModuleData;
using PCXUserControls;

using GeneralUserControls.Branding;
using GeneralUserControls.NotificationCentre;

namespace PCTrans.Base
{
    /// <summary>
    /// Interaction logic for ModulePanel.xaml
    /// </summary> 
    public partial class ModulePanel : UserControl
    {
        #region "Field"
        /// <summary>
        /// Repository name passed both to CollectRepository and to the DatumsRepository constructor
        /// in InitializePages, so the XML that is read and the repository built from it refer to
        /// the same datum set.
        /// </summary>
        private string DatumMap = "pctrans";
        
        // Pages
        private UserControl[] _allControls;
        /// <summary>
        /// Slot 0 of _allControls. Besides being shown, it receives the POI store list, the user's
        /// modules and the preference fields from CollectUserPreferences, and it runs the input
        /// file checks for CheckIOFormat.
        /// </summary>
        private Settings PreferencePage;
        /// <summary>
        /// Slot 1 of _allControls. It is null until CollectUserPreferences runs on Loaded, and it
        /// is rebuilt on every such run so that it picks up the last used category filter.
        /// </summary>
        private HorizontalDatumView DatumPage;
        /// <summary>
        /// Slot 3 of _allControls. Its store handler becomes poiDBHandler, which every module view
        /// receives.
        /// </summary>
        private PLCDataBase PoiDBPage;
        /// <summary>
        /// Slot 4 of _allControls. Every browser request from a module or from the settings page is
        /// routed to it through EHViewFFBrowserPage.
        /// </summary>
        private FileFolderBrowser FFBrowserPage;
        public VersionsAndModules moduleList;
        /// <summary>
        /// Modules that are both known in the active preferences and present in the active menu, in
        /// menu order. Module selection and the start module are looked up here by Id.
        /// </summary>
        public List<module> UserModules;

        // settings
        private Administration AllSettings;
        /// <summary>
        /// Datum section list from the program-wide settings. InitializePages refuses to continue
        /// when GetSections returns null. The GK and Lambert builders also filter it by country.
        /// </summary>
        private Sections PCXSectionsList;
        /// <summary>
        /// Region and district list used when PCXRepository is built. DoSurinamCaribbean also
        /// filters it per module name.
        /// </summary>
        private RegioOptions RegioDistrictList;
        /// <summary>
        /// Preference set passed to every module view. PreferencesAndMenuitems takes it from the
        /// program-wide settings for managers or when login is forced, and from the user's settings
        /// otherwise.
        /// </summary>
        private Defaults Preferences;
        
        // Datum and POI
        private KnownDBHandler poiDBHandler;
        /// <summary>
        /// PCXRepository combines all datums with the region and section lists. HDRepository is the
        /// set this user may view, chosen by FillDatumObjects, and it is what the datum page lists.
        /// </summary>
        private Repository PCXRepository, HDRepository;
        /// <summary>
        /// Rebuilt by each Do... builder just before the module view is created, so each view gets
        /// a library made from the repositories that are current at that moment.
        /// </summary>
        private DatumLibrary DatumDictionary;
        
        // displaying
        private AppInView ActiveApp;        
        /// <summary>
        /// Menu item that opened the browser from a module. It stays null when the settings page
        /// opened the browser, and btnPref_Click unchecks it when the browser page is cancelled.
        /// </summary>
        private MenuItem ActiveMenuStartBrowser;        
        /// <summary>
        /// Main menu entries from the active settings. These are passed to the menu control and
        /// define which modules the user gets.
        /// </summary>
        private List<MainOption> MenuItems;

        // User preferences
        private LoggedInUser Looser;
        /// <summary>
        /// True when the browser was opened with tag "set.0" or "set.1". In that case a chosen file
        /// or folder sets a directory in the preferences instead of being given to the active
        /// module.
        /// </summary>
        private bool BrowserCalledBySettingsPage;
        /// <summary>
        /// Set to true when an input file check starts, and cleared only when the check returns 2.
        /// While it is true, cancelling from another page calls StartForUser(true) instead of just
        /// returning to the module page.
        /// </summary>
        private bool CancelWhileInIOCheck;
        /// <summary>
        /// Tag of the last browser request. "IFF" and "IXML" mark input, "out" and "exp" mark
        /// output, and "set.0" and "set.1" come from the settings page. CheckFileType and
        /// vwFFBrowser_EHfileSelected branch on it.
        /// </summary>
        private string FileIODataFormat = string.Empty;

        // for batch processing
        private string LastUsedInDataDirectory = string.Empty;
        /// <summary>
        /// Both remembered directories start empty. CheckFileType fills each one from the preferred
        /// data directory on first use, and later from the folder of each file chosen in the
        /// browser.
        /// </summary>
        private string LastUsedOutDataDirectory = string.Empty;

        // for all
        private string LastUsedDatumGBFilter = "Region";

        // clipboard
        public static GeoCoordinate LastGeoCB;
        /// <summary>
        /// Each static holds the last copied point of its kind. ClipBoardAction writes it on copy
        /// and pushes it on paste, and the Do... builders hand these values to new module views. A
        /// point copied in one module can therefore be pasted in another, and all ModulePanel
        /// instances share the values.
        /// </summary>
        public static UTMCoordinate LastUTMCB;
        public static RDCoordinate  LastRDCB;
        public static XYZCoordinate LastXyzCB;
        public static ECEFCoordinate LastECEFCB; 
        public static string        LastMGRSCB;
        
        // PCXHelp
        public static HelpSystem ViewDocu;
        /// <summary>
        /// Int32.MaxValue means that no viewer has been started. Only the first started process id
        /// is stored, and CleanDocView looks up that id alone.
        /// </summary>
        private int PID = Int32.MaxValue;                       // to know if the documentation viewer is active
        private Process DocRun;      
        
        /// <summary>
        /// Entries are upper case because CheckBlacklist compares them with the upper-cased module
        /// name.
        /// </summary>
        private List<string> BlackListCreateBatchApps;          // known modules to exclude to start batch for

        // Other
        public static MenuOption MenuOptionsControl;
        /// <summary>
        /// Static, so it is replaced for all instances whenever InitializePages runs again.
        /// </summary>
        public static DatumsRepository DRRepository;
        /// <summary>
        /// When false, PreferencesAndMenuitems drops the "Point in polygon" entry from the menu.
        /// The value is also passed to the Settings page constructor.
        /// </summary>
        private bool ExtraTab;
        #endregion

        #region "Event"
        public event EventHandler<Notification> Notifying;      // to pass on notifications
        /// <summary>
        /// Index of the _allControls slot that setView last showed. StartDocViewForBasePage uses it
        /// to choose the help page.
        /// </summary>
        public int WindowInView { get; set; }                   // to handle container logic
        public event EventHandler PcxPreferences;               // raised when "Cancel" of PageView.Settings, based on UserSettings.changepcxPreferences
        /// <summary>
        /// setView raises BlockHeader when a non-module page is shown and UnBlockHeader when the
        /// module page (slot 2) is shown.
        /// </summary>
        public event EventHandler BlockHeader, UnBlockHeader;
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Creates only the help system and the batch blacklist. Everything that depends on
        /// settings or the user waits for InitializePages, InitializeStartPanel and SetUserView.
        /// </summary>
        public ModulePanel(AppConfigControl AppConfig)
        {
            InitializeComponent();
            ViewDocu = new HelpSystem(AppConfig);
            BlackListCreateBatchApps = new List<string>();
            // Only the hashing module is excluded from batch creation. CheckBlacklist matches it
            // against the active module's name.
            BlackListCreateBatchApps.Add("FILE HASHING");
        }
        
        /// <summary>
        /// Returns true only when the Administration reports a usable menu and InitializePages
        /// succeeds. Menu and data-layer events and the Loaded handler are attached only in that
        /// case, so a false return leaves the panel without any start logic. A menu failure raises
        /// its own notification here, while InitializePages reports its own failures.
        /// </summary>
        public bool InitializeStartPanel(InfraProcessing PortToStore, MenuOption MenuControl, Manager funcMan, bool SetExtraTab)  
        { 
            bool Start = false;
            ExtraTab = SetExtraTab;
            Notification Note = new Notification("Initialize Menu", NotificationDisplay.severity.information);

            // Administration for Datum Section info also from databases
            AllSettings = new Administration(PortToStore, funcMan, App.ThisVersion);       // Administration is a class to handle all interactions in the settings page
            // MenuStatus is the single gate for the rest of the setup. When it fails, no pages are
            // built and MenuOptionsControl stays unset.
            if (AllSettings.MenuStatus)
            {
                if (InitializePages())
                {
                    MenuOptionsControl = MenuControl;
                    MenuOptionsControl.SubMenuOptionSelectionChanged += SubMenuOptionSelectionChanged;
                    MenuOptionsControl.MainMenuSelectionChanged += MenuOptionsControl_MainMenuSelectionChanged;
                    AllSettings.pcxDL.BatchDone += PCTransBatch_BatchDone;
                    AllSettings.pcxDL.Notifying += NotifyMessage;
                    Start = true;

                    // Subscribed last, so the user-specific start runs only after every page
                    // exists. SetUserView must also have been called before the control loads,
                    // because StartForUser reads the logged-in user.
                    this.Loaded += StartPanel_Loaded;
                }
            }
            else
            {
                Note.Message = "Menu structure Error";
                Note.Expand = true;
                // The notification reaches only handlers that were attached to Notifying before
                // this call. With no subscriber, the failure is silent apart from the false
                // return.
                if (Notifying != null) { Notifying(this, Note); }
            }

            return(Start);
        }

        /// <summary>
        /// Called when the host closes. It only asks the documentation viewer started by this panel
        /// to close.
        /// </summary>
        public void CleanOnClose()
        {
            CleanDocView(); // close documentation viewer
        }
        #endregion

        /// <summary>
        /// Returns false if the repository XML has no child elements or if the section list returns
        /// null, and a notification explains which one. The POI page is built before the settings
        /// page because its store list is handed to the settings page.
        /// </summary>
        private bool InitializePages()
        {
            bool   Start = false;
            Notification Note = new Notification("Initialize Pages", NotificationDisplay.severity.information);

            // An element without children means that no horizontal datums were found for DatumMap.
            XElement xElement = AllSettings.pcxDL.CollectRepository(DatumMap);
            if (!xElement.HasElements)
            {
                Note.Message = "Horizontal datums not found.";
                Note.Expand = true;
                if (Notifying != null) { Notifying(this, Note); }
            }
            else
            {
                // Created before the section check, so DRRepository is replaced even when the
                // method later returns false.
                DRRepository = new DatumsRepository(xElement, DatumMap);      // includes all datums of this repository
                DRRepository.Notifying += NotifyMessage;
                
                PCXSectionsList = AllSettings.PCXSettings.DatumSectionList;
                if (PCXSectionsList.GetSections() == null)   // also containg Sections from database!
                {
                    Note.Message = "No Datum Section File found";
                    Note.Expand = true;
                    if (Notifying != null) { Notifying(this, Note); }
                }
                else
                {
                    RegioDistrictList = AllSettings.PCXSettings.RegioDistrictList;

                    // The repository with every datum plus the regions and sections. Managers,
                    // forced logins and users whose view includes "PCTrans" all see this one.
                    PCXRepository = new Repository(DRRepository, RegioDistrictList, PCXSectionsList);        // all sections from this repository
                   
                    PoiDBPage = CreatePOIDBPage();
                    List<DBInfo> StoreList = PoiDBPage.GetPoiStoreHandler().DBStores();
                    // The base directory of the running application is passed as the root path.
                    FFBrowserPage = CreateFFBrowsePage(AppDomain.CurrentDomain.BaseDirectory);
                    PreferencePage = CreateSettingsPage(StoreList);
                    // Must come after all pages are built so that the slots hold them. The datum
                    // slot is still null here and is filled on Loaded.
                    CreateControlArray();
                    Start = true;
                }
            }
            return(Start);
        }

        #region "Create Control Array"
        /// <summary>
        /// Creates a fresh five-slot array on every call. Slot indices are fixed: settings, datums,
        /// module, POI, browser. A re-run from EHResetPreferences therefore drops the current
        /// module view and the datum page until they are set again.
        /// </summary>
        private void CreateControlArray()
        {
            _allControls = new UserControl[5];
            _allControls[0] = PreferencePage;
            _allControls[1] = DatumPage;
            _allControls[2] = null;                 // all modules
            _allControls[3] = PoiDBPage;
            _allControls[4] = FFBrowserPage;
        }
        /// <summary>
        /// Wires the settings page's reset, file format check, browser, notification and batch-file
        /// events to this panel.
        /// </summary>
        private Settings CreateSettingsPage(List<DBInfo> PoiStoreInfo)
        {
            Settings vwSettings = new Settings(AllSettings, ExtraTab);
            vwSettings.SetPoiStore(PoiStoreInfo);
            vwSettings.EHResetPreferences += EHResetPreferences;
            vwSettings.CheckFileIOFormat += vwSettings_CheckFileIOFormat;
            vwSettings.EHFileBrowserPage += EHViewFFBrowserPage;
            vwSettings.Notifying += NotifyMessage;
            vwSettings.EHCreateBatchFile += vwSettings_EHCreateBatchFile;

            return(vwSettings);
        }
        /// <summary>
        /// Uses LastUsedDatumGBFilter (initially "Region"), so a rebuilt datum page keeps the
        /// category the user last filtered on.
        /// </summary>
        private HorizontalDatumView CreateHorizontalDatumViewPage()
        {
            HorizontalDatumView vwHorizontalDatumView = new HorizontalDatumView(LastUsedDatumGBFilter);
            vwHorizontalDatumView.EHDatumSelected += vwHorizontalDatumView_EHDatumSelected;
            return(vwHorizontalDatumView);
        }
        /// <summary>
        /// Initialized with the program-wide POI file name. CollectUserPreferences later adds the
        /// user's own store when one is set.
        /// </summary>
        private PLCDataBase CreatePOIDBPage()
        {
            PLCDataBase vwplcDB = new PLCDataBase();
            vwplcDB .InitializePOI(AllSettings.PCXSettings.PreferenceSet.PoiDBFileName, AllSettings.ForceLogin, AllSettings.pcxDL); 
            // Handled by vwplcDB_EHDBchanged, which forwards only reloads whose changed flag is
            // false.
            vwplcDB.EHDBchanged += vwplcDB_EHDBchanged;
            return (vwplcDB);
        }
        /// <summary>
        /// The browser is configured per request through UseExplorerSet in EHViewFFBrowserPage.
        /// </summary>
        private FileFolderBrowser CreateFFBrowsePage(string rootpath)
        {
            FileFolderBrowser vwFFBrowser = new FileFolderBrowser();            
            vwFFBrowser.EHfileSelected += vwFFBrowser_EHfileSelected;
            return (vwFFBrowser);
        }
        #endregion

        #region "Initialize"
        /// <summary>
        /// Clearing ActiveApp makes the next CollectUserPreferences choose the user's start module
        /// again instead of keeping a module from an earlier session.
        /// </summary>
        public void SetUserView(GeneralUserControls.Branding.LogonInfo LI)
        {
            Looser = new LoggedInUser(LI);
            ActiveApp = null;
        }

        /// <summary>
        /// Passes false, so this first start only collects preferences and never calls StartApp
        /// directly.
        /// </summary>
        private void StartPanel_Loaded(object sender, RoutedEventArgs e)
        {            
            StartForUser(false);
        }

        /// <summary>
        /// Managers always land on the settings page and skip both the menu visibility call and
        /// StartApp. For other users StartApp runs only when sa is true, using the ActiveApp chosen
        /// by CollectUserPreferences.
        /// </summary>
        private void StartForUser(bool sa = true)
        {
            CollectUserPreferences();    
            
            if (Looser.IsManager)
            {
                setView(0); // settings is for the manager
                return;
            }
            MenuOptionsControl.Visible(true);   // user

            if(sa)  StartApp();
           
        }

        /// <summary>
        /// The order matters. The user's settings are loaded first, then FillDatumObjects and
        /// PreferencesAndMenuitems read them, and MenuItems must be set before
        /// CreateUserSpecificModuleList walks it. The datum page, POI stores and settings fields
        /// are filled from the result.
        /// </summary>
        private void CollectUserPreferences()
        {
            Int32 BitView = 31;                     // set All to start with
            // Managers skip this call, so their user settings are never loaded by name.
            // LoggedInUser gives them a fixed name.
            if (!Looser.IsManager)   {AllSettings.UserPreferences(Looser.userName); }
            
            FillDatumObjects();
            PreferencesAndMenuitems();
            // Chosen only by the manager flag. The Preferences field also follows ForceLogin, so
            // for a forced login this holds the user's preferences while Preferences holds the
            // program-wide set.
            Preferences ActivePreferences = Looser.IsManager ? AllSettings.PCXSettings.GetPreferences() : AllSettings.UserSettings.GetPreferences();

            MenuOptionsControl.SetMenuOptions(MenuItems);
            UserModules = CreateUserSpecificModuleList(ActivePreferences.ActiveModules.TheKnownModules);
            PreferencePage.ModulesInUse = UserModules;

            // start home page
            LastUsedDatumGBFilter = ActivePreferences.PreferenceSet.DatumPageCat;
            DatumPage = CreateHorizontalDatumViewPage();
            // Replaces slot 1, because CreateControlArray left it null or holding the datum page
            // of a previous run.
            _allControls[1] = DatumPage;

            // The user's own POI store is added only when a file name is set. An empty name skips
            // the call.
            if (ActivePreferences.PreferenceSet.PoiDBFileName.Length > 0) PoiDBPage.AddStore(ActivePreferences.PreferenceSet.PoiDBFileName, ActivePreferences.PreferenceSet.User);
            PoiDBPage.SetPrefs(Preferences);

            // for Settings.PreferencePage
            poiDBHandler = PoiDBPage.GetPoiStoreHandler();
            // Runs before the update handler is attached. Each store whose status reports an error
            // raises its own notification.
            checkPoiExist();
            // Store reloads reach the active module through pushSettings, which also switches to
            // the module page.
            poiDBHandler.PoiDBUpdated += poiDBHandler_PoiDBUpdated;
            PreferencePage.SetPoiStore(poiDBHandler.DBStores());

            // Runs only on the first collection after SetUserView and never for managers.
            // Preferences.StartModule is converted to an integer and matched against module Ids;
            // without a match, ActiveApp stays null.
            if (ActiveApp == null && !Looser.IsManager)
            {
                IEnumerable<module> NewAppList = UserModules.Where(c => c.Id.Equals(Convert.ToInt32(Preferences.StartModule)));
                if (NewAppList.Count() > 0)
                {
                    // The first module with a matching Id is used, even if more than one matches.
                    module newApp = NewAppList.ElementAt(0);
                    ActiveApp = new AppInView(); 
                    ActiveApp.ActiveModule = newApp          ;
                    // Selects the start module in the menu by category name and module name.
                    MenuOptionsControl.SelectMenuItem(newApp.Cat.name, newApp.Name);
                }
            }
            // Runs for managers and users alike, giving the settings page the starting bit set,
            // the active preferences, the full repository and the local path of the infra home
            // directory.
            PreferencePage.SetFields(BitView, ActivePreferences, PCXRepository, AllSettings.pcxDL.InfraHomeDirectory.LocalPath);        
        }

        /// <summary>
        /// Raises one notification for each store whose status contains "&lt;error&gt;". Stores
        /// without that text produce nothing.
        /// </summary>
        private void checkPoiExist()
        {
            foreach (DBInfo info in poiDBHandler.DBStores())
            {
                if (info.Status.Contains("<error>"))
                {
                    Notification Note = new Notification("Initialize Pages", NotificationDisplay.severity.information);
                    Note.Message = info.Status;
                    Note.Expand = true;
                    if (Notifying != null) { Notifying(this, Note); }
                }
            }
        }

        /// <summary>
        /// Wraps the reload in a pushSet, so the active module refreshes its POI list and the panel
        /// returns to the module page.
        /// </summary>
        private void poiDBHandler_PoiDBUpdated(object sender, dbReload e)
        {
            pushSet Ps = new pushSet();
            Ps.dbr = e;
            pushSettings(Ps);
        }
        #endregion

        #region "onFIRST Login"
        /// <summary>
        /// Managers and forced logins see the full PCXRepository. Otherwise ReposToView decides:
        /// exactly "All" gives only the datums, text containing "PCTrans" gives the full
        /// repository, and anything else gives the personal sections. Example: "All" builds new
        /// Repository(DRRepository) and returns before the later checks run.
        /// </summary>
        private void FillDatumObjects()
        {
            if (AllSettings.ForceLogin || Looser.IsManager)
            {
                HDRepository = PCXRepository;
                return;
            }

            Sections PersonalSections = AllSettings.UserSettings.DatumSectionList;
            if (AllSettings.UserSettings.PreferenceSet.ReposToView.CompareTo("All") == 0)
            {
                HDRepository = new Repository( DRRepository );   // only horizontal datums (no lbf file)
                return;
            }
            else
            {
                if (AllSettings.UserSettings.PreferenceSet.ReposToView.Contains("PCTrans"))
                {
                    HDRepository = PCXRepository;   // all incl lbf file
                    return; 
                }
                else 
                { 
                    // When the user has no datum section file, HDRepository keeps its previous
                    // value, which is null on the very first run.
                    if (!string.IsNullOrEmpty(AllSettings.UserSettings.DatumSectionFile())) HDRepository = new Repository(DRRepository, PersonalSections);      
                }
            }
        }
       
        /// <summary>
        /// Picks both the preference set and the menu from the same source, so a user's menu always
        /// matches that user's preferences.
        /// </summary>
        private void PreferencesAndMenuitems()
        {
            // set settings
            if (AllSettings.ForceLogin || Looser.IsManager)
            {
                Preferences = AllSettings.PCXSettings.PreferenceSet;
                MenuItems = AllSettings.PCXSettings.ItemsSet.GetActiveMenu;
            }
            else
            {
                Preferences = AllSettings.UserSettings.PreferenceSet;
                MenuItems = AllSettings.UserSettings.ItemsSet.GetActiveMenu;
            }

            // Without ExtraTab, the first sub-option of the fifth main option is removed if its
            // description is "Point in polygon". ElementAt requires at least five main options,
            // and a first sub-option under the fifth.
            if (!ExtraTab)
            {
                SubOption PolygonPage = MenuItems.ElementAt(4).SubOptions.ElementAt(0);
                if (PolygonPage.SODescription.Equals("Point in polygon")) MenuItems.ElementAt(4).SubOptions.Remove(PolygonPage);
            }
        }

        /// <summary>
        /// Walks the menu in order and, for each sub-option, adds the first known module whose Name
        /// equals the sub-option description. Menu entries with no such module are skipped and
        /// known modules absent from the menu are left out, so the list follows menu order.
        /// </summary>
        private List<module> CreateUserSpecificModuleList(List<module> vam)
        {
            List<module> ul = new List<module>();
            foreach (MainOption mo in MenuItems)
            {
                foreach (SubOption so in mo.SubOptions)
                {
                    IEnumerable<module> NewAppList = vam.Where(c => c.Name.Equals(so.SODescription));
                    if (NewAppList.Count() > 0) ul.Add(NewAppList.ElementAt(0));
                }
            }
            return(ul);
        }
        #endregion

        #region "Preparing Start of each app"
        /// <summary>
        /// Several acronyms share one builder because that module view handles both directions.
        /// Example: "GeoToUTM" and "UTMToGeo" both call DoUTMprojection. Any acronym not listed
        /// falls back to the datum transformation. The module page is shown afterwards.
        /// </summary>
        private void StartApp()
        {
            switch (ActiveApp.ModuleAcronym)
            {
                case "GeoToGeo": DoDatumTransformation(); break;
                case "GeoToEcef":
                case "EcefToGeo": DoGeoEcef(); break;
                case "EcefToEcef": DoEcefEcef(); break;
                case "ETRSToITRS":
                case "ITRSToETRS": DoItrsEtrs(); break;
                case "ED50ToSEA":
                case "SEAToED50": DoNSFtransformation(); break;
                case "ETRS89ToRD2008":
                case "RD2008ToETRS89": DoRDNAPprojection(); break;
                case "ETRS89ToRD2018":
                case "RD2018ToETRS89": DoRDNAP2018projection(); break;
                case "GeoToLamB":
                case "LamBToGeo":
                case "Lam72ToLam08":
                case "Lam08ToLam72": DoLambertProjection(); break;
                case "Caribean":
                case "Surinam": DoSurinamCaribbean(); break;
                case "GeoToUTM":
                case "UTMToGeo": DoUTMprojection(); break;
                case "GeoToUPS":
                case "UPSToGeo": DoUPSProjection(); break;
                case "GeoToGK":
                case "GKToGeo": DoGKProjection(); break;
                case "GeoToMGRS":
                case "MGRSToGeo":
                case "UTMToMGRS": DoMGRSProjection(); break;
                case "GeoToMer":
                case "MerToGeo":
                case "GeoToStereo":
                case "StereoToGeo":
                case "GeoToLam":
                case "LamToGeo":
                case "GeoToGno":
                case "GnoToGeo": DoChartProjection(); break;
                case "UTMToTM":
                case "RDToUTM":
                case "UTMToRD":
                case "RDToMerca":
                case "MercaToRD":
                case "LamToUTM":
                case "UTMToLam": DoTransformation(); break;
                case "GCCell": DoGCCellTest(); break;
                case "GCArea": DoGCArea(); break;
                case "GCDirect": DoGCDirect(); break;
                case "GCInverse": DoGCInverse(); break;
                case "GCPerLi": DoGCPerpend(); break;
                case "GCInTLi": DoGCInterSectLS(); break;
                case "GCInLiCi": DoGCInterSectLC(); break;
                case "GCInTCi": DoGCInterSectCS(); break;
                case "GCTaCi": DoGCTangentToCircle(); break;
                case "GCTaTCi": DoGCTangentTwoCircle(); break;
                case "GCInLiPa": DoGCInterSectLP(); break;
                case "GCInLiMe": DoGCInterSectLM(); break;
                case "TideLvl": DoTidalCorrection(); break;
                case "GeoToEGM96":
                case "EGM96ToGeo": DoGeoidAstronomy(); break;
                case "MagVarGeo":
                case "MagVarUTM":
                case "MagVarRD": DoMagneticVariation(); break;
                case "Hashing": DoFileHashing(); break;
                default: DoDatumTransformation(); break;
            }
            setView(2);
        }
        /// <summary>
        /// Fills the list from HDRepository each time it opens, so it reflects the user's current
        /// repository choice. The ITRS/ETRS, NSF, Surinam/Caribbean and hashing views never
        /// subscribe to ChangeDatum.
        /// </summary>
        private void ViewDatumPage(object sender, EventArgs e)
        {
            DatumPage.DatumList = HDRepository.DatumsInRepository();
            setView(1);
        }
        /// <summary>
        /// The POI page receives the event data before it is shown in slot 3.
        /// </summary>
        private void ViewPLCPage(object sender, DBEvent e)
        {
            PoiDBPage.ShowPLCData(e);
            setView(3);
        }
        #endregion

        #region "Events For File-IO"
        /// <summary>
        /// Only arguments whose exact type is FileExplorerSet configure the browser. Any other
        /// event data just shows the browser page as it was. The previous menu item is cleared
        /// first, so it is reset even for settings-page requests.
        /// </summary>
        private void EHViewFFBrowserPage(object sender, EventArgs e)
        {
            ActiveMenuStartBrowser = null;
            if (e.GetType() == typeof(FileExplorerSet))
            {
                FileExplorerSet FE = e as FileExplorerSet;                

                BrowserCalledBySettingsPage = false;
                // A null tag becomes an empty string, which is then treated as an output request
                // when the root folder is chosen.
                FileIODataFormat = (FE.Tag != null) ? FE.Tag.ToString() : string.Empty;
                if (FileIODataFormat.CompareTo("set.0") == 0 ||    
                    FileIODataFormat.CompareTo("set.1") == 0 )  BrowserCalledBySettingsPage = true;
                else                                   
                { 
                    ActiveMenuStartBrowser = sender as MenuItem;
                    // With no root folder given, CheckFileType is called without a file so that it
                    // only fills an empty remembered directory from the preferences. Example: the
                    // first "IFF" request with nothing remembered opens the preferred data
                    // directory. Tags other than "IFF" and "IXML" get the output directory.
                    if (string.IsNullOrEmpty(FE.RootFolder))                        
                    {
                        CheckFileType(FileIODataFormat, null);
                        if (IsFileForInput(FileIODataFormat)) FE.RootFolder = LastUsedInDataDirectory; else FE.RootFolder = LastUsedOutDataDirectory;   
                    }
                }
                FFBrowserPage.UseExplorerSet(FE);
            }
            setView(4);
        }
        /// <summary>
        /// Module views raise StartDocView to open help for the active module's acronym.
        /// </summary>
        private void StartDocView(object sender, EventArgs e)
        {
            StartDocViewForCalcItem();
        }
        #endregion

        #region "Menu Control"
        /// <summary>
        /// Options without a matching user module are ignored, so the content area stays disabled
        /// if a main-menu change disabled it. The existing ActiveApp is reused, so its previous
        /// AppBase stays available to the builder and to setApplic.
        /// </summary>
        private void SubMenuOptionSelectionChanged(object sender, selectedOption e)
        {            
            IEnumerable<module> NewAppList = UserModules.Where(c => c.Id.Equals(e.OptionID));
            if (NewAppList.Count() > 0)
            {
                module newApp = NewAppList.ElementAt(0);
                if (ActiveApp == null) ActiveApp = new AppInView();
                ActiveApp.ActiveModule = newApp;
                StartApp();
                // Re-enables the content area that MenuOptionsControl_MainMenuSelectionChanged
                // disabled.
                spvisual.IsEnabled =true;
            }
        }

        private void MenuOptionsControl_MainMenuSelectionChanged(object sender, EventArgs e)
        {
            // Disables the content area until a sub-option is chosen.
            spvisual.IsEnabled = false;
        }

        /// <summary>
        /// Tag "P" is set while the module page is shown, so the button opens the settings page.
        /// Any other tag means Cancel: ControlNum stays 2, and with tag "C" the menu item that
        /// opened the browser is unchecked.
        /// </summary>
        private void btnPref_Click(object sender, RoutedEventArgs e)
        {
            int ControlNum = 2;     // active app
            if ((string) btnPref.Tag == "P") ControlNum = 0; else  
            {
                if ((string)btnPref.Tag== "C") if (ActiveMenuStartBrowser != null) ActiveMenuStartBrowser.IsChecked = false;
            }

            // For a manager, Cancel raises PcxPreferences instead of switching pages, because
            // managers have no module to return to.
            if(ControlNum == 2 && Looser.IsManager && PcxPreferences != null) PcxPreferences(this, e);
            else preSetView(ControlNum);
        }
        #endregion

        #region "Setup of Static Apps"
        /// <summary>
        /// Pattern shared by the builders below. A new datum library is built, a default view-data
        /// object is made from UseSelfies, and it is replaced by the previous module's object when
        /// the type is exactly the same, so input survives reopening the module. Events are then
        /// wired, and setApplic installs the view.
        /// </summary>
        private void DoDatumTransformation()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdDatumTransformation vdd = new vdDatumTransformation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdDatumTransformation))
                    {
                        vdd = (vdDatumTransformation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            // Receives only the geographic clipboard point.
            DatumTransformation vvGeoGeo = new DatumTransformation(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Unlike the others, this builder creates the default view-data object only when nothing
        /// can be reused. The polygon service is then assigned to it either way, so a reused object
        /// also gets the currently selected service.
        /// </summary>
        private void DoGCCellTest()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCCellTest vdd = null;
            if (ActiveApp.AppBase != null && ActiveApp.AppBase.ViewDataObject != null && ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCCellTest))
            { 
                vdd =(vdGCCellTest)ActiveApp.AppBase.ViewDataObject;
            }
            else
            {
                vdd = new vdGCCellTest(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            }
            vdd.PolygonService = AllSettings.SelectedPolyService;
            GC_CellTest vvCellTest = new GC_CellTest(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvCellTest.ChangeDatum += new EventHandler(ViewDatumPage);            
            vvCellTest.PoiDBEvent += ViewPLCPage;
            vvCellTest.CBAction += ClipBoardAction;
            vvCellTest.Batch += DoBatch;
            vvCellTest.EHFileBrowserPage += EHViewFFBrowserPage;
            vvCellTest.StartDocView += StartDocView; 
            vvCellTest.Notifying += NotifyMessage;
            setApplic(vvCellTest);
        }
        /// <summary>
        /// Same reuse rule as the other builders, with the geographic clipboard point only.
        /// </summary>
        private void DoGCArea()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCArea vdd = new vdGCArea(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCArea))
                    {
                        vdd = (vdGCArea)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            GC_Area vdGCarea = new GC_Area(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vdGCarea.ChangeDatum += new EventHandler(ViewDatumPage);            
            vdGCarea.PoiDBEvent += ViewPLCPage;
            vdGCarea.CBAction += ClipBoardAction;
            vdGCarea.Batch += DoBatch;
            vdGCarea.EHFileBrowserPage += EHViewFFBrowserPage;
            vdGCarea.StartDocView += StartDocView; 
            vdGCarea.Notifying += NotifyMessage;
            setApplic(vdGCarea);
        }
        /// <summary>
        /// View-data from another module type is discarded because the check uses the exact type,
        /// not a base type.
        /// </summary>
        private void DoGCDirect()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdGCDirect vdd = new vdGCDirect(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCDirect))
                    {
                        vdd = (vdGCDirect)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            GC_DirectGeodeticProblem vvGeoGeo = new GC_DirectGeodeticProblem(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);            
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, with only the geographic clipboard point passed on.
        /// </summary>
        private void DoGCInverse()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCInverse vdd = new vdGCInverse(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCInverse))
                    {
                        vdd = (vdGCInverse)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            GC_InverseGeodeticProblem vvGeoGeo = new GC_InverseGeodeticProblem(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the perpendicular-line module.
        /// </summary>
        private void DoGCPerpend()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCPerpend vdd = new vdGCPerpend(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCPerpend))
                    {
                        vdd = (vdGCPerpend)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            GC_PerpendicularLine vvGeoGeo = new GC_PerpendicularLine(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the two-line intersection.
        /// </summary>
        private void DoGCInterSectLS()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCIntersectLS vdd = new vdGCIntersectLS(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCIntersectLS))
                    {
                        vdd = (vdGCIntersectLS)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            GC_IntersectTwoLines vvGeoGeo = new GC_IntersectTwoLines(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the line and circle intersection.
        /// </summary>
        private void DoGCInterSectLC()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCIntersectLC vdd = new vdGCIntersectLC(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCIntersectLC))
                    {
                        vdd = (vdGCIntersectLC)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            GC_IntersectLineCircle vvGeoGeo = new GC_IntersectLineCircle(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);            
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the two-circle intersection.
        /// </summary>
        private void DoGCInterSectCS()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCIntersectCS vdd = new vdGCIntersectCS(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCIntersectCS))
                    {
                        vdd = (vdGCIntersectCS)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            GC_IntersectTwoCircles vvGeoGeo = new GC_IntersectTwoCircles(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the intersection of a line with a parallel.
        /// </summary>
        private void DoGCInterSectLP()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCIntersectLinePar vdd = new vdGCIntersectLinePar(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCIntersectLinePar))
                    {
                        vdd = (vdGCIntersectLinePar)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            GC_IntersectLinePar vvGeoGeo = new GC_IntersectLinePar(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for the intersection of a line with a meridian.
        /// </summary>
        private void DoGCInterSectLM()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCIntersectLineMer vdd = new vdGCIntersectLineMer(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCIntersectLineMer))
                    {
                        vdd = (vdGCIntersectLineMer)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            GC_IntersectLineMer vvGeoGeo = new GC_IntersectLineMer(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for a tangent to one circle.
        /// </summary>
        private void DoGCTangentToCircle()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdGCTangentCircle vdd = new vdGCTangentCircle(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCTangentCircle))
                    {
                        vdd = (vdGCTangentCircle)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            GC_TangentCircle vvGeoGeo = new GC_TangentCircle(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Same pattern, for tangents to two circles.
        /// </summary>
        private void DoGCTangentTwoCircle()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdGCTangentTwoCircles vdd = new vdGCTangentTwoCircles(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGCTangentTwoCircles))
                    {
                        vdd = (vdGCTangentTwoCircles)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
         
            GC_TangentTwoCircles vvGeoGeo = new GC_TangentTwoCircles(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo .Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }

        /// <summary>
        /// Shared by GeoToEcef and EcefToGeo, so it receives both the geographic and the ECEF
        /// clipboard points.
        /// </summary>
        private void DoGeoEcef()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdECEFTransformation vdd = new vdECEFTransformation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdECEFTransformation))
                    {
                        vdd = (vdECEFTransformation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_Geo_ECEF vvGeoGeo = new VV_Geo_ECEF(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastECEFCB);

            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Receives only the ECEF clipboard point.
        /// </summary>
        private void DoEcefEcef()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdECEFECEFTransformation vdd = new vdECEFECEFTransformation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdECEFECEFTransformation))
                    {
                        vdd = (vdECEFECEFTransformation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
           
            VV_ECEF_ECEF vvGeoGeo = new VV_ECEF_ECEF(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastECEFCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Does not subscribe to ChangeDatum, so this module cannot open the datum page.
        /// </summary>
        private void DoItrsEtrs()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdITRS_ETRS vdd = new vdITRS_ETRS(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdITRS_ETRS))
                    {
                        vdd = (vdITRS_ETRS)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_ETRS_ITRS vvGeoGeo = new VV_ETRS_ITRS(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Receives the geographic and XYZ clipboard points and, like DoItrsEtrs, has no
        /// ChangeDatum subscription.
        /// </summary>
        private void DoNSFtransformation()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdNSFtransformation vdd = new vdNSFtransformation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdNSFtransformation))
                    {
                        vdd = (vdNSFtransformation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_NSFtransformations vvGeoGeo = new VV_NSFtransformations(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastXyzCB);
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Receives the geographic and UTM clipboard points.
        /// </summary>
        private void DoUTMprojection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdUTMprojection vdd = new vdUTMprojection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdUTMprojection))
                    {
                        vdd = (vdUTMprojection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_UTMprojection vvGeoGeo = new VV_UTMprojection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastUTMCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Receives the geographic and RD clipboard points.
        /// </summary>
        private void DoRDNAPprojection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdRDNAPprojection vdd = new vdRDNAPprojection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdRDNAPprojection))
                    {
                        vdd = (vdRDNAPprojection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_RDNAPprojection vvGeoGeo = new VV_RDNAPprojection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastRDCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Uses its own view-data type, so data from the older RD module is not reused here. It
        /// receives the geographic and RD clipboard points.
        /// </summary>
        private void DoRDNAP2018projection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdRDNAP18projection vdd = new vdRDNAP18projection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdRDNAP18projection))
                    {
                        vdd = (vdRDNAP18projection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_RDNAP2018projection vvGeoGeo = new VV_RDNAP2018projection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastRDCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// Shares the UTM clipboard slot, so a point copied as UTM can be pasted here.
        /// </summary>
        private void DoUPSProjection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdUPSprojection vdd = new vdUPSprojection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdUPSprojection))
                    {
                        vdd = (vdUPSprojection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_UPSprojection vvGeoGeo = new VV_UPSprojection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastUTMCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// The only builder that passes the MGRS clipboard string, together with the geographic and
        /// UTM points.
        /// </summary>
        private void DoMGRSProjection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdMGRSprojection vdd = new vdMGRSprojection(AllSettings.UserSettings.PreferenceSet.UseSelfies); ;
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdMGRSprojection))
                    {
                        vdd = (vdMGRSprojection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_MGRSprojection vvGeoGeo = new VV_MGRSprojection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler,LastGeoCB, LastUTMCB, LastMGRSCB);
            vvGeoGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGeoGeo.PoiDBEvent += ViewPLCPage;
            vvGeoGeo.CBAction += ClipBoardAction;
            vvGeoGeo.Batch                  +=DoBatch;
            vvGeoGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGeoGeo.StartDocView += StartDocView; 
            vvGeoGeo.Notifying += NotifyMessage;
            setApplic(vvGeoGeo);
        }
        /// <summary>
        /// The library is built from HDRepository and a repository limited to the "Germany"
        /// sections, not from PCXRepository. The repository arguments also come in the opposite
        /// order to most builders.
        /// </summary>
        private void DoGKProjection()
        {
            Repository PCXGERsectionRepository = new Repository( DRRepository, PCXSectionsList, "Germany");
            DatumDictionary = new DatumLibrary(HDRepository, PCXGERsectionRepository);
           
            vdGKprojection vdd = new vdGKprojection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGKprojection))
                    {
                        vdd = (vdGKprojection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_GKprojection vvGKGeo = new VV_GKprojection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastUTMCB);
            vvGKGeo.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvGKGeo.PoiDBEvent += ViewPLCPage;
            vvGKGeo.CBAction += ClipBoardAction;
            vvGKGeo.Batch                  +=DoBatch;
            vvGKGeo.EHFileBrowserPage += EHViewFFBrowserPage;
            vvGKGeo.StartDocView += StartDocView; 
            vvGKGeo.Notifying += NotifyMessage;
            setApplic(vvGKGeo);
        }
        private void DoLambertProjection()
        {
            // As with GK, the second repository is limited to the "Belgium" sections, and
            // HDRepository comes first.
            Repository PCXLambertsectionRepository = new Repository( DRRepository, PCXSectionsList, "Belgium" );
            DatumDictionary = new DatumLibrary(HDRepository, PCXLambertsectionRepository);
           
            vdLambertProjection vdd = new vdLambertProjection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdLambertProjection))
                    {
                        vdd = (vdLambertProjection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_LambertProjection vvLambertProjection = new VV_LambertProjection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastXyzCB);
            vvLambertProjection.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvLambertProjection.PoiDBEvent += ViewPLCPage;
            vvLambertProjection.CBAction += ClipBoardAction;
            vvLambertProjection .Batch                  +=DoBatch;
            vvLambertProjection.EHFileBrowserPage += EHViewFFBrowserPage;
            vvLambertProjection.StartDocView += StartDocView; 
            vvLambertProjection.Notifying += NotifyMessage;
            setApplic(vvLambertProjection);
        }
        /// <summary>
        /// Shared by all eight chart projection acronyms. It receives the geographic and XYZ
        /// clipboard points.
        /// </summary>
        private void DoChartProjection()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdChartProjection vdd = new vdChartProjection(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdChartProjection))
                    {
                        vdd = (vdChartProjection)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_ChartProjection vvChartProjection = new VV_ChartProjection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastXyzCB);
            vvChartProjection.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvChartProjection.PoiDBEvent += ViewPLCPage;
            vvChartProjection.CBAction += ClipBoardAction;
            vvChartProjection.Batch                  +=DoBatch;
            vvChartProjection.EHFileBrowserPage += EHViewFFBrowserPage;
            vvChartProjection.StartDocView += StartDocView; 
            vvChartProjection.Notifying += NotifyMessage;
            setApplic(vvChartProjection);
        }
        /// <summary>
        /// The only builder that passes no geographic point, using the XYZ, UTM and RD clipboard
        /// points instead.
        /// </summary>
        private void DoTransformation()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdTransformation vdd = new vdTransformation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)     
            {
                if (ActiveApp.AppBase.ViewDataObject != null)   
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdTransformation))
                    {
                        vdd = (vdTransformation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_Transformation vvTransformation = new VV_Transformation(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastXyzCB, LastUTMCB, LastRDCB);
            vvTransformation.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvTransformation.PoiDBEvent += ViewPLCPage;
            vvTransformation.CBAction += ClipBoardAction;
            vvTransformation .Batch += DoBatch;
            vvTransformation.EHFileBrowserPage += EHViewFFBrowserPage;
            vvTransformation.StartDocView += StartDocView; 
            vvTransformation.Notifying += NotifyMessage;
            setApplic(vvTransformation);
        }
        /// <summary>
        /// Shared by the two EGM96 acronyms, with only the geographic clipboard point.
        /// </summary>
        private void DoGeoidAstronomy()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
            
            vdGeoidAstronomy vdd = new vdGeoidAstronomy(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdGeoidAstronomy))
                    {
                        vdd = (vdGeoidAstronomy)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            VV_GeoidAstronomy vv = new VV_GeoidAstronomy(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler,LastGeoCB);
            vv.ChangeDatum += new EventHandler(ViewDatumPage);           
            vv.PoiDBEvent += ViewPLCPage;
            vv.CBAction += ClipBoardAction;
            vv.Batch                  +=DoBatch;
            vv.EHFileBrowserPage += EHViewFFBrowserPage;
            vv.StartDocView += StartDocView;
            vv.Notifying += NotifyMessage;
            setApplic(vv);
        }
        /// <summary>
        /// All three magnetic variation acronyms land here. It receives the geographic, UTM and RD
        /// clipboard points.
        /// </summary>
        private void DoMagneticVariation()
        { 
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);

            vdMagneticVariation vdd = new vdMagneticVariation(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdMagneticVariation))
                    {
                        vdd = (vdMagneticVariation)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            MagneticVariation vvVariation = new MagneticVariation(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastUTMCB, LastRDCB);
            vvVariation.ChangeDatum += new EventHandler(ViewDatumPage);
            vvVariation.PoiDBEvent += ViewPLCPage;
            vvVariation.CBAction += ClipBoardAction;
            vvVariation .Batch                  +=DoBatch;
            vvVariation.EHFileBrowserPage += EHViewFFBrowserPage;
            vvVariation.StartDocView += StartDocView;
            vvVariation.Notifying += NotifyMessage;
            setApplic(vvVariation);
        }
        /// <summary>
        /// Same pattern, with only the geographic clipboard point.
        /// </summary>
        private void DoTidalCorrection()
        { 
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdTidalReduction vdd = new vdTidalReduction(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdTidalReduction))
                    {
                        vdd = (vdTidalReduction)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }

            TidalCorrection vvHeightConversion = new TidalCorrection(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, Preferences, DatumDictionary, poiDBHandler,LastGeoCB);
            vvHeightConversion.ChangeDatum += new EventHandler(ViewDatumPage);           
            vvHeightConversion.PoiDBEvent += ViewPLCPage;
            vvHeightConversion.CBAction += ClipBoardAction;
            vvHeightConversion .Batch                  +=DoBatch;
            vvHeightConversion.EHFileBrowserPage += EHViewFFBrowserPage;
            vvHeightConversion.StartDocView += StartDocView; 
            vvHeightConversion.Notifying += NotifyMessage;
            setApplic(vvHeightConversion);
        }        
        /// <summary>
        /// The region list is filtered by the module name before being passed in. There is no
        /// ChangeDatum subscription, and the view gets the geographic, XYZ and UTM clipboard
        /// points.
        /// </summary>
        private void DoSurinamCaribbean()
        {
            DatumDictionary = new DatumLibrary(PCXRepository, HDRepository);
           
            vdSurinamCaribbean vdd = new vdSurinamCaribbean(AllSettings.UserSettings.PreferenceSet.UseSelfies);
            if (ActiveApp.AppBase != null)
            {
                if (ActiveApp.AppBase.ViewDataObject != null)
                {
                    if (ActiveApp.AppBase.ViewDataObject.GetType() == typeof(vdSurinamCaribbean))
                    {
                        vdd = (vdSurinamCaribbean)ActiveApp.AppBase.ViewDataObject;
                    }
                }
            }
            
            VV_SurinamCaribbean vv = new VV_SurinamCaribbean(vdd, ActiveApp.ActiveModule, AllSettings.pcxDL, RegioDistrictList.FilterRegionList(ActiveApp.ModuleName), Preferences, DatumDictionary, poiDBHandler, LastGeoCB, LastXyzCB, LastUTMCB);
            vv.PoiDBEvent += ViewPLCPage;
            vv.CBAction += ClipBoardAction;
            vv.Batch                  +=DoBatch;
            vv.EHFileBrowserPage += EHViewFFBrowserPage;
            vv.StartDocView += StartDocView; 
            vv.Notifying += NotifyMessage;
            setApplic(vv);
        }

        /// <summary>
        /// Builds no datum library, reuses no view-data object and takes no clipboard points. A
        /// chosen file reaches it through vwFFBrowser_EHfileSelected, which checks the "Hashing"
        /// acronym.
        /// </summary>
        private void DoFileHashing()
        {
            FileHashing myHash = new FileHashing(AllSettings.pcxDL);
            myHash.Batch += DoBatch;
            myHash.EHViewFFBrowserPage += EHViewFFBrowserPage;
            myHash.StartDocView += StartDocView;
            myHash.Notifying += NotifyMessage;
            setApplic(myHash);
        }
        #endregion

        #region "To and From CB"
        /// <summary>
        /// A copy stores the point through an "as" cast and returns without changing the page, so a
        /// point of the wrong type is stored as null. A paste pushes the stored value, and
        /// pushSettings then shows the module page even when the value is null.
        /// </summary>
        private void ClipBoardAction(object sender, CBAttrib e)
        {
            switch (e.CBPointType)
            {
                case CBAttrib.PointType.geo:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastGeoCB = e.CBpoint as GeoCoordinate;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastGeoCB;
                        pushSettings(Ps);
                    }
                    break;
                case CBAttrib.PointType.utm:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastUTMCB = e.CBpoint as UTMCoordinate;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastUTMCB;
                        pushSettings(Ps);
                    }
                    break;
                case CBAttrib.PointType.xyz:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastXyzCB = e.CBpoint as XYZCoordinate;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastXyzCB;
                        pushSettings(Ps);
                    }
                    break;
                case CBAttrib.PointType.rd:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastRDCB = e.CBpoint as RDCoordinate;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastRDCB;
                        pushSettings(Ps);
                    }
                    break;
                case CBAttrib.PointType.mgrs:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastMGRSCB = e.CBpoint as String;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastMGRSCB;
                        pushSettings(Ps);
                    }
                    break;
                case CBAttrib.PointType.ecef:
                    if (e.CBAction == CBAttrib.CopyOrPaste.copy)
                    {
                        LastECEFCB = e.CBpoint as ECEFCoordinate;
                        return;
                    }
                    else
                    {
                        pushSet Ps = new pushSet();
                        Ps.point = LastECEFCB;
                        pushSettings(Ps);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region "batch operations"
        /// <summary>
        /// A null log is ignored. Otherwise the batch starts with the calculation log directory and
        /// the log's result text. Completion arrives through PCTransBatch_BatchDone.
        /// </summary>
        private void DoBatch(object sender, CalculationLog e)
        {
            if (e == null) return;
            AllSettings.pcxDL.StartBatch(Preferences.CalculationLogDirectory, e.CalculationResult);
        }
        private void PCTransBatch_BatchDone(object sender, CalculationLog e)
        {  
            pushSet Ps = new pushSet();
            // Both file fields get the Uri of a default UriBuilder. Since it is not null,
            // pushSettings overwrites whatever input and output files the module held, together
            // with the batch result.
            Uri iofile = new UriBuilder().Uri;
            Ps.Inputfile = iofile;
            Ps.OutputFile = iofile;
            Ps.batchResult = e.CalculationResult;
            pushSettings(Ps);
        }
        /// <summary>
        /// The number of files comes from the result text of the log, or is 0 when no log is given.
        /// Convert.ToInt32 throws on non-numeric text. The active module must exist because its
        /// AppBase is used directly.
        /// </summary>
        private void vwSettings_EHCreateBatchFile(object sender, CalculationLog e)
        {
            int NrOfBatchFiles = 0;
            if (e != null)
            {
                NrOfBatchFiles = Convert.ToInt32(e.CalculationResult);
            }
            ActiveApp.AppBase.CreateBatchFiles(NrOfBatchFiles);
            setView(2);
        }
        #endregion

        #region "set active page"
        /// <summary>
        /// 0 asks the active module to write its fields back into its view-data object before the
        /// settings page is shown. Any other value means Cancel: PCX preference mode raises
        /// PcxPreferences, an unfinished input check restarts the user view, and otherwise the
        /// module page returns.
        /// </summary>
        private void preSetView(int ControlNum)
        {          
            if (ControlNum==0)
            {              
                if (ActiveApp != null) ActiveApp.AppBase.GetViewDataObject(); // proceed from the in focus point in control and fill fields
                setView(ControlNum); 
                return;
            }
            
            // cancel chosen
            if (AllSettings.ChangePcxPreferences)
            {
                if (PcxPreferences != null) PcxPreferences(this, new RoutedEventArgs());
                return;
            }
            
            if (CancelWhileInIOCheck) StartForUser(true); else setView(2);    
        }

        /// <summary>
        /// Pages 0, 1, 3 and 4 turn the button into Cancel, block the header and tell the settings
        /// page which app tabs to allow. Page 2 restores Preferences and unblocks the header.
        /// controlnr must be between 0 and 4, because other values pass the switch and then fail on
        /// the array index.
        /// </summary>
        private void setView(int controlnr)
        {
            switch (controlnr)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    btnPref.Content = "Cancel";
                    btnPref.Tag  = "C";
                    if (BlockHeader != null) BlockHeader(this, new EventArgs());
                    string blockAppTabs = CheckBlacklist();
                    PreferencePage.SetActiveApp(blockAppTabs, Looser.IsManager);
                    break;
                case 2:
                    btnPref.Content = "Preferences";
                    btnPref.Tag = "P";
                    if (UnBlockHeader != null) UnBlockHeader(this, new EventArgs());
                    break;
                default:
                    break;
            }
            WindowInView = controlnr;
            // Only one page is ever shown. A null slot, such as the module page before any module
            // is chosen, leaves the area empty.
            spvisual.Children.Clear();

            if (_allControls[controlnr] != null)
            {
                _allControls[controlnr].TabIndex = 0;
                spvisual.Children.Add(_allControls[controlnr]);
            }
        }
        #endregion

        #region "for each calc item"
        /// <summary>
        /// Puts the new view in slot 2. When a previous module view exists, its ViewDataObject and
        /// BatchData are copied onto the new view before it replaces the previous one as AppBase.
        /// The argument must be a BaseScreen or the cast throws.
        /// </summary>
        private void setApplic(Object applic)
        {
            _allControls[2] = (UserControl) applic;
            if (ActiveApp.AppBase != null)
            {
                ((PCXModules.ModuleView.BaseScreen)applic).ViewDataObject = ActiveApp.AppBase.ViewDataObject;
                ((PCXModules.ModuleView.BaseScreen)applic).BatchData      = ActiveApp.AppBase.BatchData;
            }
            ActiveApp.AppBase = (PCXModules.ModuleView.BaseScreen)applic;
        }
         
        private void pushSettings(pushSet ps)
        {
            // Nothing happens without an active module or a set. In that case the current page
            // stays as it is.
            if (ActiveApp == null || ps == null) return;         
            // Each non-null field is applied in this fixed order, and the others are skipped.
            // Example: a datum choice sets only datumToUse, so only SetDatum runs before the view
            // switches.
            if (ps.dbr          != null) ActiveApp.AppBase.RefreshPOIList(ps.dbr.dbName, ps.dbr.changed);
            if (ps.point        != null) ActiveApp.AppBase.SetPointFromClipBoard(ps.point); 
            if (ps.datumToUse   != null) ActiveApp.AppBase.SetDatum(ps.datumToUse);
            if (ps.batchResult  != null) ActiveApp.AppBase.SetBatchResult (ps.batchResult);
            if (ps.Inputfile    != null) ActiveApp.AppBase.FileWithInputData = ps.Inputfile;
            if (ps.OutputFile   != null) ActiveApp.AppBase.FileForOutputData = ps.OutputFile;           
            setView(2);
        }
        
        /// <summary>
        /// Carries the values one page hands back to the active module. Every property starts out
        /// null, and each event fills only the ones it needs.
        /// </summary>
        private class pushSet
        {
            public dbReload     dbr           { get; set; }
            public object       point         { get; set; }
            public string       datumToUse    { get; set; }
            public string       batchResult   { get; set; }
            public Uri          OutputFile    { get; set; }
            public Uri          Inputfile     { get; set; }
            public Uri          FileToHash    { get; set; }
            public pushSet()
            {
                dbr         = null;
                point       = null;
                datumToUse  = null;
                batchResult = null;
                Inputfile   = null;
                FileToHash = null;
            }
        }
        #endregion

        #region "File-IO"

        /// <summary>
        /// The settings page raises this with a DataCheck, and it is handled the same way as a file
        /// chosen from a module.
        /// </summary>
        private void vwSettings_CheckFileIOFormat(object sender, DataCheck e)
        {
            CheckIOFormat(e);
        }

        /// <summary>
        /// FileOut is to be created, the file may ALREADY exist.
        /// FileIn is to be checked by the settings page before use.
        /// </summary>
        /// <param name="dc">datacheck object</param>
        private void CheckIOFormat(DataCheck dc)
        {
            // Result codes of the settings page check: 1 shows the settings page so the user can
            // complete the file information; 3 keeps only the output file; 0 and 2 also set the
            // input file; 2 additionally ends the check and reapplies the IO format.
            if (dc == null) return;
            
            pushSet Ps = null;
            if (dc.HasOutputfile())                         // fileOut to be created, file may already exist
            {
                Ps = new pushSet();
                Ps.OutputFile = dc.filenameOut;             // can ALSO be null (in-mem calculation)
            }

            if (dc.filenameIn != null)                                      // fileIn should exist or can be in-mem calculation (null)
            {                                                               // only applicable for formats: IXML or IFF
                // Set before the check so that a Cancel on the settings page during the check
                // restarts the user view through preSetView.
                CancelWhileInIOCheck = true;
                
                // The check writes its results into the calculation log directory, passed in the
                // user field of the DataCheck.
                dc.user = Preferences.CalculationLogDirectory;              // path for results of the data check, not necessarily the same as where file resides!
                // Requires an active module, whose SettingsTabToUse tells the settings page which
                // tab the check belongs to.
                int DataCheckResult = PreferencePage.DoDataCheck(dc, ActiveApp.AppBase.SettingsTabToUse); 
                if(DataCheckResult == 1)    preSetView(0);                  // ask user to complete data in FileInformation
                else                        
                {
                    if(DataCheckResult == 3)
                    {
                        if (Ps == null) Ps = new pushSet();
                    }
                    else                                                    // 0 means ok  | 2 means ok AND the level conforms to application needs
                    {
                        if (Ps == null) Ps = new pushSet();
                        Ps.Inputfile = dc.filenameIn;
                        if (DataCheckResult == 2)
                        {
                            CancelWhileInIOCheck = false;
                            ResetIOformatAfterDataCheck();
                        }
                    }
                }
            }
            // Ps stays null when there is no output file and either no input file or a result of
            // 1. pushSettings then does nothing and the current page stays.
            pushSettings(Ps); 
        }

        private void EHResetPreferences(object sender, EventArgs e)
        {
            // In PCX preference mode the host handles the reset, and nothing else runs.
            if (AllSettings.ChangePcxPreferences) { if (PcxPreferences != null) PcxPreferences(this, e); return; }
            
            // With no module active, all pages and the control array are rebuilt instead of
            // restarting the user view.
            if (ActiveApp == null) { InitializePages(); return; }
            ActiveApp.AppBase.FileWithInputData = null;
            ActiveApp.AppBase.FileForOutputData = null;
            // After the module's file fields are cleared, StartForUser runs with its default
            // argument, so StartApp rebuilds the module view for users.
            StartForUser();
        }

        private void ResetIOformatAfterDataCheck()
        {
            // Replaces AllSettings with the administration held by the settings page, so later
            // reads see what was edited there. The new IO format comes from the user's preference
            // set.
            AllSettings = PreferencePage.getAdministration();
            ActiveApp.AppBase.SetIODataFormat(AllSettings.UserSettings.PreferenceSet.IO_format);
            setView(2); // active app         
        }
        #endregion

        #region "Browser Page"
        /// <summary>
        /// An empty file name is ignored. Otherwise the path becomes a file-scheme Uri and goes to
        /// the settings page, the hashing module or the active module's file check, depending on
        /// who opened the browser.
        /// </summary>
        private void vwFFBrowser_EHfileSelected(object sender, selectedFile e)
        {
            if (e.FileName.Length > 0)
            {
                UriBuilder inFile = new UriBuilder(e.FileName);
                inFile.Scheme = "file";

                if (BrowserCalledBySettingsPage) // to set file or folder name in preferences
                {
                    // "set.0" sets the POI database directory, and any other settings tag sets the
                    // file data directory.
                    if(FileIODataFormat.Equals("set.0"))      PreferencePage.SetPoiDBDirectory (inFile.Uri);
                    else                                      PreferencePage.SetFileDataDirectory(inFile.Uri);
                    setView(0);
                    return;
                }
                
                if(ActiveApp != null)                               // only if an app is active
                {
                    // Module elements
                    if (ActiveApp.ModuleAcronym.Equals("Hashing"))          // file hashing takes the selected file directly
                    {                        
                        // The hashing module receives the file directly, with null as the second
                        // argument, and its compute button is enabled without any format check.
                        ActiveApp.AppBase.SetFilesToHash(inFile.Uri, null);
                        ActiveApp.AppBase.ActivateComputeButton = true;
                        setView(2);
                        return;
                    }
                    
                    // for conversion file IO
                    if (CheckFileType(FileIODataFormat, inFile.Uri) ) 
                    { 
                        // CheckFileType returns true only for "IFF", "IXML", "out" and "exp", and
                        // it also remembers the file's folder. The module receives the file and
                        // format, and its BatchData is then checked like a settings-page request.
                        ActiveApp.AppBase.SetBatchDataToCheck(inFile.Uri, FileIODataFormat); 
                        CheckIOFormat(ActiveApp.AppBase.BatchData);
                    }
                }            
            }
        }
        
        private bool CheckFileType(string ff, Uri DataFile)
        {
            bool Check = false;
            if (IsFileForInput(ff))        // in case of batch processing, files to open should reside in same directory
            {
                if (DataFile == null)   LastUsedInDataDirectory = string.IsNullOrEmpty(LastUsedInDataDirectory) ? AllSettings.UserSettings.PreferenceSet.FileDataDirectory : LastUsedInDataDirectory;
                else                    if (DataFile.IsUnc)     LastUsedInDataDirectory = DataFile.LocalPath.Remove(DataFile.LocalPath.LastIndexOf("\\")); else LastUsedInDataDirectory = Path.GetDirectoryName(DataFile.LocalPath);
                Check = true;
            }
            else
            {                
                if (ff.CompareTo("out") == 0 || ff.CompareTo("exp") == 0)
                {
                    if (DataFile == null)   LastUsedOutDataDirectory= string.IsNullOrEmpty(LastUsedOutDataDirectory)? AllSettings.UserSettings.PreferenceSet.FileDataDirectory : LastUsedOutDataDirectory; 
                    else                    if (DataFile.IsUnc) LastUsedOutDataDirectory = DataFile.LocalPath.Remove(DataFile.LocalPath.LastIndexOf("\\")); else LastUsedOutDataDirectory = Path.GetDirectoryName(DataFile.LocalPath);
                    Check = true;
                }
            }            
            return(Check);
        }

        /// <summary>
        /// Only the exact strings "IFF" and "IXML" count as input, and every other tag, including
        /// an empty one, is treated as not input.
        /// </summary>
        private bool IsFileForInput(string ff)
        {
            bool Input = false;
            if (ff.CompareTo("IFF")  == 0 || ff.CompareTo("IXML") == 0) Input = true;
            return (Input);
        }
        #endregion

        #region "Datum selection"
        /// <summary>
        /// Stores the filter the user ended with, so the next rebuilt datum page opens on it, then
        /// pushes the chosen datum to the active module.
        /// </summary>
        private void vwHorizontalDatumView_EHDatumSelected(object sender, HorizontalDatumView.HDViewerSelection e)
        {
            pushSet Ps = new pushSet();
            Ps.datumToUse = e.SelectedDatum;
            LastUsedDatumGBFilter = e.UsedGBFilter;
            pushSettings(Ps);
        }
        #endregion

        #region "POI maintenance"
        private void vwplcDB_EHDBchanged(object sender, dbReload e)
        {
            // A reload is forwarded only when its changed flag is false. When the flag is true,
            // nothing is pushed and the POI page stays shown.
            if (!e.changed)
            {
                pushSet Ps = new pushSet();
                Ps.dbr = e;
                pushSettings(Ps);
            }
        }
        #endregion

        #region "Notification from back end library"
        private void NotifyMessage(object sender, Notification e)
        {
            // Passes on the original sender, not this panel, so listeners can tell which page or
            // module reported.
            if (Notifying != null) Notifying(sender, e);
            
            // Every notification also changes the page: in PCX preference mode PcxPreferences is
            // raised, otherwise the module page is shown. This includes notifications from the
            // help viewer start.
            if (AllSettings.ChangePcxPreferences) { if (PcxPreferences != null) PcxPreferences(this, new RoutedEventArgs()); return; }
            setView(2);
        }
        #endregion

        #region "Block argument module from batch processing"
        /// <summary>
        /// Returns the active module's name unless its upper-cased name is on the blacklist, and
        /// returns an empty string when no module is active. Example: "File Hashing" becomes "FILE
        /// HASHING", matches, and the settings page receives an empty string.
        /// </summary>
        private string CheckBlacklist()
        {
            if (ActiveApp != null)
            {
                if (BlackListCreateBatchApps.Where(node => node.CompareTo(ActiveApp.ModuleName.ToUpper()) == 0).Count() > 0) return (string.Empty);    // app is disabled
                return (ActiveApp.ModuleName);
            }                
            return(string.Empty );
        }
        #endregion

        #region "Handle Local Host Help"
        /// <summary>
        /// The page name comes from the help system for the page now in view, and it is always
        /// opened at page 0.
        /// </summary>
        public void StartDocViewForBasePage()
        {
            StartDocView(ViewDocu.GetPage(WindowInView), 0);  // Settings 0 | Datums 1 | Active app 2 | PoiDB 3 | Browser File 4
        }

        /// <summary>
        /// Requires an active module, because its acronym selects the help topic.
        /// </summary>
        public void StartDocViewForCalcItem()
        {
            StartHelpView(ActiveApp.ModuleAcronym);
        }

        private void StartDocView(string DocumentName, int pagenum)
        {
            // Spaces become %20 so the directory stays a single argument in the space-separated
            // argument string. Example: "C:\Help Files" becomes "C:\Help%20Files".
            string directoryPath = ViewDocu.DocumentationDirectory.Replace(" ", "%20");
            // Argument order is directory, document name, page number.
            string myArg = string.Format( "{0} {1} {2}", directoryPath, DocumentName, pagenum);

            ProcessStartInfo StartInfo = new ProcessStartInfo();
            StartInfo.FileName = ViewDocu.DocumentationApp;
            StartInfo.Arguments = myArg;

            try
            {
                DocRun = Process.Start(StartInfo);
                // Only the first started process id is kept, so later viewers do not replace the
                // one CleanDocView closes.
                if (PID == Int32.MaxValue) PID = DocRun.Id;
            }
            catch (Exception ex1)
            {
                // A failed start is reported through NotifyMessage, which also switches the page.
                Notification Note = new Notification("HelpView", NotificationDisplay.severity.information);
                Note.Message = ex1.Message + " DocumentationView not properly configured";
                Note.Expand = true;
                NotifyMessage(this, Note);
            }
        }

        private void StartHelpView(string ModuleID)
        {
            // All magnetic variation acronyms share one topic. Example: "MagVarRD" gives
            // "Modules_MagVar", while "GeoToUTM" gives "Modules_GeoToUTM".
            string ActiveModuleID = ModuleID.Contains("MagVar") ? "MagVar" : ModuleID;
            string searchstring = string.Format("Modules_" + ActiveModuleID);

            ProcessStartInfo StartInfo = new ProcessStartInfo();
            StartInfo.FileName = ViewDocu.HelpApp;
            StartInfo.Arguments = searchstring;
            // Starts the help application through the shell, with no output redirected.
            StartInfo.UseShellExecute = true;
            StartInfo.RedirectStandardOutput = false;
            
            try
            {                
                DocRun = Process.Start(StartInfo);
                if (PID == Int32.MaxValue) PID = DocRun.Id;
            }
            catch (Exception ex1)
            {
                Notification Note = new Notification("HelpView", NotificationDisplay.severity.information);
                Note.Message = ex1.Message + " DocumentationView not properly configured";
                Note.Expand = true;
                NotifyMessage(this, Note);
            }
        }

        public void CleanDocView()
        {
            // Only the process recorded in PID is touched. CloseMainWindow asks it to close
            // without killing it, and any exception, such as the process no longer existing, is
            // swallowed.
            if (PID != Int32.MaxValue)
            {
                try
                {
                    Process existingProgram = Process.GetProcessById(PID);
                    if (existingProgram != null)
                    { 
                        if (!existingProgram.HasExited) existingProgram.CloseMainWindow();
                        existingProgram.Dispose();
                    }                    
                }
                catch (Exception)
                {}
            }
        }
        #endregion
        
        #region helpclass        
        /// <summary>
        /// Managers get the fixed user name "_PCX" whatever name they logged on with. Only
        /// non-managers have their settings loaded by name in CollectUserPreferences.
        /// </summary>
        private class LoggedInUser
        {
            public string userName { get; private set; }
            public bool IsManager { get; private set; }
            public LoggedInUser(GeneralUserControls.Branding.LogonInfo LI)
            { 
                IsManager = LI.IsUserManager;
                userName = LI.AppUser;
                if (IsManager)  userName = "_PCX";
            }
        }
        #endregion
    }
}
