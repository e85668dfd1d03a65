/*
 * Shows a preference set in a tabbed WPF control, lets the user edit it and saves it through the
 * Administration object given to the constructor. The constructor fills the option lists that do
 * not depend on preferences. A host must then call SetFields, which picks the visible tabs through
 * Tabulars and loads the field values, plus a working copy of the data formats, through
 * BuildScreen. The format-tab handlers change that copy and redraw a sample line, and
 * btnDone_Click gathers every field into a prefs object and saves it. Messages, folder browsing,
 * input-file checks and batch creation leave the control through its events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using PCXLibrary;
using PCXDataLayer;
using PCTrans.Base;
using GeneralUserControls.NotificationCentre;
using GeneralUserControls;
using GeneralControls;
using PCXUserControls;

using System.IO;

using System.Xml.Linq;
using FeatureXML;

using XMLBatchFeature;

namespace PCTrans.Base
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Supplies feature checks, the data layer, POI store creation and preference saving.
        /// SetFields also sets its ChangePcxPreferences flag, which later decides which POI stores
        /// and repository views BuildScreen shows.
        /// </summary>
        private Administration administration;
        private MenuOptions menuOptions;
        /// <summary>
        /// Working copy of the saved input/output formats, made in BuildScreen. Every format-tab
        /// handler edits it, and btnDone_Click or ChangeIOformat hands it back to the preferences.
        /// It stays null until BuildScreen has run, so the format handlers rely on SetFields having
        /// been called first.
        /// </summary>
        private PCXLibrary.DataFormat DataFormatTabs;
        /// <summary>
        /// Preference set given to SetFields. BuildScreen reads the field values from it, and both
        /// save paths start from its getPrefs result, so fields not set on this screen keep their
        /// stored values.
        /// </summary>
        private Preferences setter;
        private PCXLibrary.Repository ChartDatumRepository;
        /// <summary>
        /// Shared holder for the warnings built in DoDataCheck, BuildScreen and CreateDB; each use
        /// creates a new notification before sending it through NotifyMessage.
        /// </summary>
        private GeneralUserControls.NotificationCentre.Notification log = null;
        /// <summary>
        /// Known POI stores. This stays null until SetPoiStore is called; while it is null,
        /// AddPoiStore drops its argument and ExistenceDBname finds no name.
        /// </summary>
        private List<PCXLibrary.POI.DBInfo> StoresInfo = null;

        /// <summary>
        /// Both values are set in SetFields and shown on labels in Settings_Loaded. CreateDB also
        /// reads them to work out the owner of a new POI store.
        /// </summary>
        private string userName = string.Empty;
        private string userLogDir = string.Empty;
        /// <summary>
        /// SetActiveApp sets this to a fixed placeholder when no module name is given.
        /// tbcntrlMaster_SelectionChanged compares against that exact text to keep Done disabled on
        /// the batch tab.
        /// </summary>
        private string ActiveAppName = string.Empty;
        /// <summary>
        /// Default label of the Done button, restored whenever a non-batch tab gets focus or the
        /// control loads outside the batch tab.
        /// </summary>
        private string btnDoneContent = string.Empty;
        /// <summary>
        /// Last predefined formats picked from the choice lists. The ResetPredefinedChoice methods
        /// compare the working formats against them; selectedOrtPdf is shared by cartesian input
        /// and output.
        /// </summary>
        private GeoDataFormat selectedGeoPdf;
        private CartDataFormat selectedOrtPdf;

        #region polyService
        /// <summary>
        /// PolyServices is rebuilt on every ServiceOptions call. PolyService is the service whose
        /// name btnDone_Click saves as PolygonServiceName.
        /// </summary>
        private ListOfServices PolyServices;
        private Service PolyService;
        #endregion

        #region   very temporary
        /// <summary>
        /// NrChanges counts the format changes still expected after a predefined format is applied.
        /// It is set from CompareTo between the current and the chosen format, and every
        /// ResetPredefinedChoice call decrements it. InputDataFile is the file taken from the last
        /// flat-file mismatch result; the check button sends it again.
        /// </summary>
        private int NrChanges;
        private Uri InputDataFile;
        #endregion

        /// <summary>
        /// Set by the check button. DoDataCheck saves the formats on a match only while this is
        /// set, and Settings_Loaded clears it and rebuilds the screen.
        /// </summary>
        private bool CheckIOformatButtonUsed;
        /// <summary>
        /// One flag per format tab (geographic in, geographic out, cartesian in, cartesian out). A
        /// flag is set when a predefined format is applied and cleared when its
        /// ResetPredefinedChoice method clears the choice list.
        /// </summary>
        private bool resetPredefindI;
        private bool resetPredefindO;
        private bool resetPredefindOI;
        private bool resetPredefindOO;
        /// <summary>
        /// Tab flag last passed to SetFields.
        /// </summary>
        private int TabFieldsSet;
        /// <summary>
        /// Constructor switch for the add-on tab and the polygon services. When it is false,
        /// InitializeFields, BuildScreen and btnDone_Click never touch either.
        /// </summary>
        private bool AdditionTab;

        private List<module> _moduleList;

        /// <summary>
        /// Raised by NotifyMessage; with no subscriber the message is dropped.
        /// </summary>
        public event EventHandler<GeneralUserControls.NotificationCentre.Notification> Notifying;  // call back

        public event EventHandler EHResetPreferences;  // call back use new preferences

        /// <summary>
        /// Raised by the check button with the regex pattern and match-group count of the visible
        /// input format and the stored input file.
        /// </summary>
        public event EventHandler<FeatureXML.DataCheck> CheckFileIOFormat;  // call back check input data file with current format

        /// <summary>
        /// Raised by both browse buttons with a folder-only explorer setup whose Tag tells the two
        /// requests apart.
        /// </summary>
        public event EventHandler EHFileBrowserPage;  // call back to change the file browser page to show

        /// <summary>
        /// Raised by Done on the batch tab (index 5) with the selected batch option instead of
        /// saving preferences.
        /// </summary>
        public event EventHandler<CalculationLog> EHCreateBatchFile;

        /// <summary>
        /// administration and AdditionTab are assigned before InitializeFields because it calls
        /// administration.ValidateFeature and tests AdditionTab. The field values arrive later
        /// through SetFields, and the Loaded handler fills the labels from what SetFields stored.
        /// </summary>
        public Settings(Administration AdminSet, bool ExtraTab)
        {
            this.InitializeComponent();
            this.administration = AdminSet;
            this.AdditionTab = ExtraTab;
            InitializeFields();
            this.Loaded += Settings_Loaded;

        }

        /// <summary>
        /// The setter ignores null, so assigning null keeps the previous list.
        /// </summary>
        public List<PCXLibrary.module> ModulesInUse
        {
            get { return _moduleList; }
            set { if (value != null) { _moduleList = value; } }
        }

        /// <summary>
        /// Data is set on the fields.
        /// </summary>
        public void SetFields(int tabFields, Preferences PreferencesToSet, PCXLibrary.Repository repos, string rootPath)
        {
            // The user "_PCX" is treated as the system account: it is shown as "PCX system" and
            // turns ChangePcxPreferences on, which BuildScreen uses to show protected POI stores
            // and to skip the extra repository view. In both branches the log directory is
            // rootPath and CalculationLogDirectory joined by plain concatenation, so rootPath must
            // already end with any separator needed. Tabulars picks the start tab before
            // BuildScreen fills the fields.
            this.ChartDatumRepository = repos;
            this.setter = PreferencesToSet;

            if (setter.PreferenceSet.User.CompareTo("_PCX") == 0)
            {
                userName = "PCX system";
                userLogDir = rootPath +setter.PreferenceSet.CalculationLogDirectory;
                administration.ChangePcxPreferences = true;
            }
            else
            {
                userName = setter.PreferenceSet.User;
                userLogDir = rootPath + setter.PreferenceSet.CalculationLogDirectory;
                administration.ChangePcxPreferences = false;
            }
            this.TabFieldsSet = tabFields;
            Tabulars(tabFields);
            BuildScreen();
           
        }

        public Administration getAdministration()
        {
            return administration;
        }

        /// <summary>
        /// A null folder leaves both boxes unchanged. The DB name box is enabled only once a
        /// non-empty path is shown, because a store needs a directory before a name is useful.
        /// </summary>
        public void SetPoiDBDirectory(Uri folder)
        {
            if (folder != null)
            {
                txtbxRD.Text = folder.LocalPath;

                if (!string.IsNullOrEmpty(txtbxRD.Text))
                    txtbxDB.IsEnabled = true;
            }
        }

        /// <summary>
        /// A null folder leaves the current text unchanged.
        /// </summary>
        public void SetFileDataDirectory(Uri folder)
        {
            if (folder != null)
            {
                txtbxFD.Text = folder.LocalPath;
            }
        }

        /// <summary>
        /// Keeps the list reference itself, so AddPoiStore also adds to the caller's list. A null
        /// argument turns later adds into no-ops.
        /// </summary>
        public void SetPoiStore(List<PCXLibrary.POI.DBInfo> StoresInfoSet)
        {
            StoresInfo = StoresInfoSet;
        }

        public void AddPoiStore(PCXLibrary.POI.DBInfo StoresInfoSet)
        {
            if (StoresInfo != null)
                StoresInfo.Add(StoresInfoSet);
        }

        /// <returns>1 = mismatch; 2 = match; 3 = no match</returns>
        public int DoDataCheck(DataCheck dc, int tabularFields)
        {
            // Besides the documented codes, 0 is returned in three cases: dc is null, the service
            // reports a file error, or the result is a match but the check was not started from
            // the check button.
            int rslt = 0;
            if (dc != null)
            {
                // The data layer returns the result as an XML string, which replaces dc. A string
                // that XElement.Parse rejects, or one whose content the DataCheck constructor
                // cannot use, ends in the catch below.
                String returnedDataCheck = administration.pcxDL.CheckBatch(dc);
                try
                {
                    dc = new DataCheck(XElement.Parse(returnedDataCheck));
                    // A file error is only reported. The result stays 0 and the status message is
                    // not examined.
                    if (dc.fileError.Length > 0)
                    {
                        log = new GeneralUserControls.NotificationCentre.Notification("Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
                        log.Message = dc.fileError + "probably the service can't reach the input file";
                        log.Expand = true;
                        NotifyMessage(log);
                    }  // to nofity person for certain the item chosen corresponds with the data to format
                    else if (dc.statusMessage.CompareTo("mismatch") == 0)
                    {
                        // For a flat file, Tabulars is rerun with the returned DataCheck, which
                        // stores the input file, enables the check button and binds the panel to
                        // the result. Done stays disabled until tbcntrlMaster_SelectionChanged
                        // enables it again on a tab change.
                        if (dc.TypeOfData == DataCheck.DataFormat.flatfile)
                        {
                            Tabulars(tabularFields,dc);
                            btnDone.IsEnabled = false;
                            rslt = 1;
                        }
                        else
                        {
                            GeneralUserControls.NotificationCentre.Notification e = new GeneralUserControls.NotificationCentre.Notification("Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning); e.Message = "input file does not match feature type";
                            e.Expand = true;
                            NotifyMessage(e);
                            rslt = 3;
                        }
                    }
                    else if (dc.statusMessage.CompareTo("match") != 0)
                    {
                        log = new GeneralUserControls.NotificationCentre.Notification("Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
                        log.Message = dc.statusMessage;
                        log.Expand = true;
                        NotifyMessage(log);
                        rslt = 3;
                    }
                    else if (CheckIOformatButtonUsed)
                    {
                        ChangeIOformat();
                        rslt = 2;
                    }

                }
                catch (Exception)
                {
                    // Parsing or reading the reply failed, so the raw service reply is appended to
                    // the warning to show what came back.
                    GeneralUserControls.NotificationCentre.Notification e = new GeneralUserControls.NotificationCentre.Notification("Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
                    e.Message = "something wrong on check data input file " + returnedDataCheck;
                    e.Expand = true;
                    NotifyMessage(e);
                    rslt = 3;
                }
            } // else nothing to check

            return rslt;
        }
        
        public void SetActiveApp(string AppName, bool Manager)
        {
            // An empty AppName keeps this placeholder, which disables Done on the batch tab.
            // Manager mode shows the batch option list and relabels the context line; otherwise
            // that list is collapsed.
            ActiveAppName = "No Batch possible? ";
            if (AppName.Length > 0)
            {
                ActiveAppName = AppName;
            }
            if (Manager)
            {
                lblContext.Content = "XML data to create: ";
                cbxCreateBatchXML.Visibility = Visibility.Visible;
            }
            else
            {
                lblContext.Content = "Create feature XML data for module: ";
                cbxCreateBatchXML.Visibility = Visibility.Collapsed;
            }

            txtblkAppName.Text = ActiveAppName ?? "";
        }

        #region initialization
        private void InitializeFields()
        {
            // Sets up the lists that never depend on preferences. cbxLog and cbxPreDef share one
            // Yes/No list instance. All four decimal-separator boxes share one list where index 0
            // means "." and index 1 means ",", the mapping the separator handlers and BuildScreen
            // rely on.
            btnDoneContent = "Push here when READY; changes made will be saved; use cancel button to discard changes!";
            List<String> LatDefaultOptions = new List<string>();  // items of LatDefaultOptions
            LatDefaultOptions.Add("N");
            LatDefaultOptions.Add("S");
            cbxLatSphere.ItemsSource = LatDefaultOptions;

            List<String> LonDefaultOptions = new List<string>();  // items of LonDefaultOptions
            LonDefaultOptions.Add("E");
            LonDefaultOptions.Add("W");
            cbxLonSphere.ItemsSource = LonDefaultOptions;

            List<String> DatumPageOptions = new List<string>();
            DatumPageOptions.Add("Region");
            DatumPageOptions.Add("Datum");
            cbxDatumPageCat.ItemsSource = DatumPageOptions;

            List<String> ReposOptions = new List<String>();
            ReposOptions.Add("All");
            ReposOptions.Add("PCTrans minimum");
            cbxReposView.ItemsSource = ReposOptions;

            List<String> YesOrNo = new List<string>();
            YesOrNo.Add("Yes");
            YesOrNo.Add("No");
            cbxLog.ItemsSource = YesOrNo;
            cbxPreDef.ItemsSource = YesOrNo;

            List<String> DecimalSeparator = new List<string>();
            DecimalSeparator.Add("Dot   ('.')");
            DecimalSeparator.Add("Comma (',')");

            // batch
            CreateBatchOptions createBatch = new CreateBatchOptions();
            // GetOptions is called twice. When it returns anything, the second entry (index 1) is
            // preselected as the batch option.
            this.cbxCreateBatchXML.ItemsSource = createBatch.GetOptions();
            if (createBatch.GetOptions().Count > 0 )
            {
                this.cbxCreateBatchXML.SelectedIndex = 1;
            }   

            this.cbxIGDecimalSeparator.ItemsSource = DecimalSeparator;  // to have those options in some combobox
            this.cbxIGDecimalSeparator.SelectedIndex = 0; // default on the dot for the decimal separator
            // Each separator handler is attached only after SelectedIndex is set to 0, so the
            // initial selection does not run a handler that reads DataFormatTabs, which is still
            // null at this point.
            this.cbxIGDecimalSeparator.SelectionChanged += cbxIGDecimalSeparator_SelectionChanged;

            this.cbxOGDecimalSeparator.ItemsSource = DecimalSeparator;  // to have those options in some combobox
            this.cbxOGDecimalSeparator.SelectedIndex = 0; // default on the dot for the decimal separator
            this.cbxOGDecimalSeparator.SelectionChanged += cbxOGDecimalSeparator_SelectionChanged;

            this.cbxIODecimalSeparator.ItemsSource = DecimalSeparator;  // to have those options in some combobox
            this.cbxIODecimalSeparator.SelectedIndex = 0; // default on the dot for the decimal separator
            this.cbxIODecimalSeparator.SelectionChanged += cbxIODecimalSeparator_SelectionChanged;

            this.cbxOODecimalSeparator.ItemsSource = DecimalSeparator;  // to have those options in some combobox
            this.cbxOODecimalSeparator.SelectedIndex = 0; // default on the dot for the decimal separator
            this.cbxOODecimalSeparator.SelectionChanged += cbxOODecimalSeparator_SelectionChanged;


            this.cbxCartCoor.ItemsSource = CartCoordOptions();  // to have those options in some combobox
            this.cbxGeoCoor.ItemsSource = GeoCoordOptions();  // to have those options in some combobox
            this.cbxGeoPrec.ItemsSource = GeoSecAccuracyOptions();  // to have those options in some combobox
            this.cbxAzimuth.ItemsSource = AzimuthOptions();  // to have those options in some combobox
            this.cbxDist.ItemsSource = DistanceOptions(); // to have those options in some combobox
            this.cbxHeights.ItemsSource = HeightOptions();  // to have those options in some combobox
            this.cbxMapCoor.ItemsSource = MapXYOptions();  // to have those options in some combobox

            // The add-on and polygon-service tabs are shown according to feature checks. The
            // service list is loaded, and its change handler attached, only when the polygon tab
            // ends up visible. That load also creates PolyServices, which SAP_DataChanged and
            // BuildScreen need.
            if (this.AdditionTab == true)
            {// default Addition option is off
                this.tbtmAddOn.Visibility = ConvertVisibility(administration.ValidateFeature("Addition Tab"));
                this.tbtmAO_pgservice.Visibility = ConvertVisibility(administration.ValidateFeature("Polygon Services"));
                if (( tbtmAO_pgservice).Visibility == Visibility.Visible)
                {
                    this.SAP.ResetServiceList(ServiceOptions(), "");
                    this.SAP.DataChanged += SAP_DataChanged;
                }
            }
        }

        private void SAP_DataChanged(object sender, ChangedDataType e)
        {
            // Looks the newly selected name up in the list built by ServiceOptions. btnDone_Click
            // saves the name of this service only when the result is not null.
            PolyService = PolyServices.GetService(e.NewListItem.ToString());
        }

        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs each time the control is loaded into the visual tree, using the values
            // SetFields stored. The Done label is left alone on the batch tab (index 5).
            this.lblUserName.Content = this.userName;
            this.lblLogDir.Content = userLogDir;
            if (this.tbcntrlMaster.SelectedIndex != 5)
                this.btnDone.Content = this.btnDoneContent;
            // After a check-button round trip the flag is cleared, the check button disabled and
            // the screen rebuilt with tab flag 31. BuildScreen copies DataFormatTabs again from
            // the saved preferences, so unsaved format edits are replaced by what was stored.
            if (CheckIOformatButtonUsed)
            {
                CheckIOformatButtonUsed = false;
                btnCheckIOformat.IsEnabled = false;
                Tabulars(31);
                BuildScreen();
            }
        }

        private void Tabulars(int tabularFlag, DataCheck DC = null)
        {
            // Hides all five format tabs, then shows each one that FindEnums returns for the flag.
            // startTab is the index to open: 0 general, 1 geographic in, 3 cartesian in; output
            // tabs leave it alone. When several cases set it, the last in the returned order wins,
            // so GeoIn followed by CartIn opens index 3.
            setTabsOff();
            int startTab = 0;
            EnumFormatOfData dataForm = new EnumFormatOfData();
            var z = dataForm.FindEnums(tabularFlag);
            foreach (var cfg in z)
            {
                switch (cfg)
                {
                    case EnumFormatOfData.FormatOfData.CartOut:
                        this.tbtmCartOut.Visibility = Visibility.Visible;
                        break;
                    case EnumFormatOfData.FormatOfData.CartIn:
                        this.tbtmCartIn.Visibility = Visibility.Visible;
                        startTab = 3;
                        break;
                    case EnumFormatOfData.FormatOfData.GeoOut:
                        this.tbtmGeoOut.Visibility = Visibility.Visible;
                        break;
                    case EnumFormatOfData.FormatOfData.GeoIn:
                        this.tbtmGeoIn.Visibility = Visibility.Visible;
                        startTab = 1;
                        break;
                    case EnumFormatOfData.FormatOfData.General:
                        this.tbtmGeneral.Visibility = Visibility.Visible;
                        startTab = 0;
                        break;
                    default:
                        break;
                }
            }

            tbcntrlMaster.SelectedIndex = startTab;

            // Only a DataCheck whose input path is non-empty replaces the stored input file and
            // rebinds the panel; otherwise the previous file and panel stay as they were.
            if (DC != null)
            {
                if (DC.filenameIn.LocalPath.Length > 0)
                {
                    InputDataFile = DC.filenameIn;
                    btnCheckIOformat.IsEnabled = true;
                    this.stkpnlFileInput.DataContext = DC;
                }
            }
        }
                     
        private void setTabsOn()
        {
            this.tbtmCartOut.Visibility = Visibility.Visible;
            this.tbtmCartIn.Visibility = Visibility.Visible;
            this.tbtmGeoOut.Visibility = Visibility.Visible;
            this.tbtmGeoIn.Visibility = Visibility.Visible;
            this.tbtmGeneral.Visibility = Visibility.Visible;
        }

        private void setTabsOff()
        {
            // Collapsed rather than Hidden, so a hidden tab takes no room in the tab strip.
            this.tbtmCartOut.Visibility = Visibility.Collapsed;
            this.tbtmCartIn.Visibility = Visibility.Collapsed;
            this.tbtmGeoOut.Visibility = Visibility.Collapsed;
            this.tbtmGeoIn.Visibility = Visibility.Collapsed;
            this.tbtmGeneral.Visibility = Visibility.Collapsed;
        }
        #endregion

        private void BuildScreen()
        {
            // Needs setter and ChartDatumRepository from SetFields. With no setter nothing is
            // filled and Done keeps its state. The main-option handler must be attached before
            // StartModule is applied, because that handler refills the sub list.
            if (setter != null)
            {
                this.btnDone.IsEnabled = true;
                this.cbxSrcDatum.ItemsSource = ChartDatumRepository.DatumDisplayNames(true);  // to have those options in some combobox
                this.cbxDstDatum.ItemsSource = ChartDatumRepository.DatumDisplayNames(true);  // to have those options in some combobox
                menuOptions = setter.ItemsSet;
                this.cbxOption1.ItemsSource = menuOptions.GetMain();  // to have those options in some combobox
                this.cbxOption1.SelectionChanged += cbxOption1_SelectionChanged;

                // An ordinary user with a datum section file gets a third repository view. The
                // Count check keeps a rebuild from adding it twice, since the same list instance
                // is changed and reassigned.
                if (administration.ChangePcxPreferences == false && !String.IsNullOrEmpty(setter.DatumSectionFile()))
                {
                    List<string> ro = cbxReposView.ItemsSource as List<string>;
                    if (ro.Count == 2)
                        ro.Add("user selected datums");
                    cbxReposView.ItemsSource = ro;
                }

                #region setting values for fields
                if (!String.IsNullOrEmpty(setter.PreferenceSet.LatDefault))
                    this.cbxLatSphere.SelectedItem = this.setter.PreferenceSet.LatDefault;

                if (!String.IsNullOrEmpty(setter.PreferenceSet.LonDefault))
                    this.cbxLonSphere.SelectedItem = this.setter.PreferenceSet.LonDefault;

                if (!String.IsNullOrEmpty(setter.PreferenceSet.SrcDatum))
                    this.cbxSrcDatum.SelectedItem = this.setter.PreferenceSet.SrcDatum;

                if (!String.IsNullOrEmpty(setter.PreferenceSet.DstDatum))
                    this.cbxDstDatum.SelectedItem = this.setter.PreferenceSet.DstDatum;

                if (!String.IsNullOrEmpty(setter.PreferenceSet.StartModule))
                {
                    // StartModule is stored as text and must hold an integer; Convert.ToInt32
                    // throws FormatException on other text. The sub list is first filled for the
                    // module's category. Setting the main item then fires
                    // cbxOption1_SelectionChanged, which refills the sub list from menuOptions and
                    // selects its first entry; only after that is the start module's name applied.
                    module startmodule = setter.ActiveModules.ModuleInAction(Convert.ToInt32(setter.PreferenceSet.StartModule));
                    this.cbxOption2.ItemsSource = setter.ActiveModules.ModulesInCategory(startmodule.Cat.name);
                    this.cbxOption1.SelectedItem = startmodule.Cat.name;
                    // A null selection means the category could not be selected, so a warning is
                    // sent and the sub option is not applied.
                    if (cbxOption1.SelectedItem == null)
                    {
                        log = new GeneralUserControls.NotificationCentre.Notification("System", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
                        log.Message = "Default main option not active/present.";
                        log.Expand = true;
                        NotifyMessage(log);
                    }
                    else
                    {
                        this.cbxOption2.SelectedItem = startmodule.Name;
                        if (cbxOption2.SelectedItem == null)
                        {
                            log = new GeneralUserControls.NotificationCentre.Notification("System", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
                            log.Message = "Default sub option not active/present.";
                            log.Expand = true;
                            NotifyMessage(log);
                        }
                    }
                }

                if (!String.IsNullOrEmpty(setter.PreferenceSet.DatumPageCat))
                {
                    this.cbxDatumPageCat.SelectedItem = this.setter.PreferenceSet.DatumPageCat;
                }
                else
                {
                    // default datum page
                    this.cbxDatumPageCat.SelectedItem = "Datum";
                }

                if (!String.IsNullOrEmpty(setter.PreferenceSet.ReposToView))
                    this.cbxReposView.SelectedItem = this.setter.PreferenceSet.ReposToView;

                if (StoresInfo != null)
                {
                    // Protected stores fill the POI boxes only for the system account, and open
                    // stores only for other users. If several stores qualify, the last one in the
                    // list stays shown.
                    foreach (PCXLibrary.POI.DBInfo Store in StoresInfo)
                    {
                        switch (Store.Status)
                        {
                            case "protected":
                                if (administration.ChangePcxPreferences == false)
                                {
                                    break; // poi store (use PCX default store)
                                }
                                else
                                {
                                    txtbxDB.Text = Store.Name;
                                    txtbxRD.Text = Store.Directory;
                                    break; // poi store (use PCX default store)
                                }
                            case "open":
                                if (administration.ChangePcxPreferences == false)
                                {
                                    txtbxDB.Text = Store.Name;
                                    txtbxRD.Text = Store.Directory;
                                    break;
                                } // poi store (show the file that the system use at the moment)
                                break;
                        }
                    }
                }

                if (!String.IsNullOrEmpty(setter.PreferenceSet.FileDataDirectory))
                    this.txtbxFD.Text = setter.PreferenceSet.FileDataDirectory;
                
                this.cbxCartCoor.SelectedValue = this.setter.PreferenceSet.CartCoord;
                // One GeoCoord string holds both the format letter and the precision, so it sets
                // two boxes. GetGeoCoordOption returns int.MinValue for a string of the wrong
                // length.
                this.cbxGeoCoor.SelectedIndex = GetGeoCoordOption(setter.PreferenceSet.GeoCoord);  // to have those options in some combobox
                this.cbxGeoPrec.SelectedIndex = GetGeoPrecOption(setter.PreferenceSet.GeoCoord); 
                this.cbxAzimuth.SelectedValue = this.setter.PreferenceSet.Azimuth;
                this.cbxDist.SelectedValue = this.setter.PreferenceSet.GetDistance();
                this.cbxHeights.SelectedValue = this.setter.PreferenceSet.Height;
                this.cbxMapCoor.SelectedValue = this.setter.PreferenceSet.MapXY;
                // Booleans map to the shared Yes/No items; btnDone_Click maps them back by
                // comparing with "Yes".
                this.cbxLog.SelectedValue = (this.setter.PreferenceSet.LogCalculations) ? "Yes" : "No";
                this.cbxPreDef.SelectedValue = (this.setter.PreferenceSet.UseSelfies) ? "Yes" : "No";

                // Format edits work on this copy, so they reach the saved preferences only when
                // Done or a successful check writes them back.
                DataFormatTabs = setter.PreferenceSet.IO_format.Copy();

                #region in values
                // Each tab is bound to its part of the copy. Setting a separator index after
                // binding can fire that separator's handler, which may clear a predefined choice
                // and redraws the sample. The set...Text calls put the field labels in the stored
                // order.
                this.tbtmGeoIn.DataContext = this.DataFormatTabs.InGeo;
                this.cbxIGDecimalSeparator.SelectedIndex = (this.DataFormatTabs.InGeo.DecimalSeparator.CompareTo(".") == 0) ? 0 : 1; // default on the dot for the decimal separator
                setNbETextIG();
                this.tbtmGeoOut.DataContext = this.DataFormatTabs.OutGeo;
                this.cbxOGDecimalSeparator.SelectedIndex = (this.DataFormatTabs.OutGeo.DecimalSeparator.CompareTo(".") == 0) ? 0 : 1;  // to have those options in some combobox
                setNbETextOG();
                this.tbtmCartIn.DataContext = this.DataFormatTabs.InCart;
                this.cbxIODecimalSeparator.SelectedIndex = (this.DataFormatTabs.InCart.DecimalSeparator.CompareTo(".") == 0) ? 0 : 1;  // to have those options in some combobox
                setXbYTextIO();
                this.tbtmCartOut.DataContext = this.DataFormatTabs.OutCart;
                this.cbxOODecimalSeparator.SelectedIndex = (this.DataFormatTabs.OutCart.DecimalSeparator.CompareTo(".") == 0) ? 0 : 1;  // to have those options in some combobox
                setXbYTextOO();
                // -1 leaves every predefined list unselected, so the first real pick raises
                // SelectionChanged with an added item.
                this.prdfFormatsGI.ItemsSource = DataFormatTabs.GetGeoPredefinedNames();
                this.prdfFormatsGI.SelectedIndex = -1;
                this.prdfFormatsGO.ItemsSource = DataFormatTabs.GetGeoPredefinedNames();
                this.prdfFormatsGO.SelectedIndex = -1;
                this.prdfFormatsOI.ItemsSource = DataFormatTabs.GetOrtPredefinedNames();
                this.prdfFormatsOI.SelectedIndex = -1;
                this.prdfFormatsOO.ItemsSource = DataFormatTabs.GetOrtPredefinedNames();
                this.prdfFormatsOO.SelectedIndex = -1;
                #endregion

                // PolyServices exists only if ServiceOptions ran in InitializeFields. The saved
                // service name is looked up and also handed to administration as the selected
                // service.
                if (this.AdditionTab == true && PolyServices != null)
                {
                    PolyService = PolyServices.GetService(setter.PreferenceSet.PolygonServiceName);
                    administration.SelectedPolyService = PolyService;
                    this.SAP.ResetServiceList(ServiceOptions(), PolyService != null ? PolyService.srvName : "");
                }

                // An empty DataCheck clears the file-check panel left over from an earlier check.
                DataCheck DC = new DataCheck(); // to reset on the screen
                DC.statusMessage = string.Empty;
                DC.LinesMatch = string.Empty;
                DC.fileLines = string.Empty;
                this.stkpnlFileInput.DataContext = DC;
                #endregion
            } // else nothing!?
        }
        #region options override control: all very prelim 

        private List<string> CartCoordOptions()
        {
            // The text of these items is what the combo boxes save (SelectedValue.ToString in
            // btnDone_Click) and restore (SelectedValue in BuildScreen), so renaming an item
            // changes the saved value, and old saved values no longer match.
            List<String> OrtdataOption = new List<string>();
            OrtdataOption.Add("0 decimal digits(x)");
            OrtdataOption.Add("1 decimal digits(x)");
            OrtdataOption.Add("2 decimal digits(x)");
            OrtdataOption.Add("3 decimal digits(x)");
            OrtdataOption.Add("4 decimal digits(x)");
            return OrtdataOption;
        }


        private List<string> GeoCoordOptions()
        {
            List<String> GeodataOptions = new List<string>();
            GeodataOptions.Add("deg min sec.x");
            GeodataOptions.Add("deg min.x");
            GeodataOptions.Add("deg.x");
            return GeodataOptions;
        }

        private int GetGeoCoordOption(string setting)
        {
            // Reads the letter of a setting of length 3 or 4. "M" gives index 1, "D" gives index
            // 2, and any other letter, including "S", gives 0. For example, "m 2" gives 1 because
            // the letter is upper-cased. Any other length gives int.MinValue.
            int optionIndex = int.MinValue;
            if (setting.Length >= 3 && setting.Length < 5) // has to be S c, M c or D c; c 0 to 5
            {
                optionIndex = 0;
                string sig = setting.Substring(0, 1).ToUpper();
                if (sig.CompareTo("M") == 0) optionIndex = 1;
                if (sig.CompareTo("D") == 0) optionIndex = 2;
            }
            return optionIndex;
        }

        /// <summary>
        /// Not nice but, OK for the time being
        /// </summary>
        /// <returns></returns>
        private string GetGeoCoordOptionFromSelectedValue()
        {
            // Inverse of GetGeoCoordOption: index 1 gives "M ", index 2 gives "D ", and any other
            // index, including -1, gives "S ". btnDone_Click appends the precision, so index 1
            // with "3" gives "M 3", which GetGeoCoordOption and GetGeoPrecOption turn back into 1
            // and 3.
            string rtn = "S ";
            if (cbxGeoCoor.SelectedIndex == 1) rtn = "M ";
            if (cbxGeoCoor.SelectedIndex == 2) rtn = "D ";
            return rtn;
        }


        private List<string> GeoSecAccuracyOptions()
        {
            List<String> GeodataOptions = new List<string>();
            GeodataOptions.Add("0");
            GeodataOptions.Add("1");
            GeodataOptions.Add("2");
            GeodataOptions.Add("3");
            GeodataOptions.Add("4");
            GeodataOptions.Add("5");
            return GeodataOptions;
        }
        private int GetGeoPrecOption(string setting)
        {
            // Only a three-character setting carries a precision digit at position 2, so "D 4"
            // gives 4. A non-digit there, or any other length, gives 0, the first precision
            // option.
            int optionIndex = 0;
            if (setting.Length == 3) // has to be S c, M c or D c; c 0 to 5
            {
                char precsNr = setting.ToArray<char>()[2];

                if (char.IsNumber(precsNr) == true) optionIndex = (int)char.GetNumericValue(precsNr);
            }
            return optionIndex;
        }

        private List<string> AzimuthOptions()
        {
            List<String> AzimuthOptions = new List<string>();  // items of AzimuthOptions
            AzimuthOptions.Add("ddd mm ss");
            AzimuthOptions.Add("ddd mm ss.s");
            AzimuthOptions.Add("ddd mm ss.ss");
            AzimuthOptions.Add("ddd mm.mm");
            AzimuthOptions.Add("ddd mm.mmm");
            AzimuthOptions.Add("ddd mm.mmmm");
            AzimuthOptions.Add("ddd.dddd");
            AzimuthOptions.Add("ddd.ddddd");
            AzimuthOptions.Add("ddd.dddddd");
            return AzimuthOptions;
        }

        private List<string> DistanceOptions()
        {
            List<String> Options = new List<string>();
            Options.Add("m.x");
            Options.Add("m.xx");
            Options.Add("m.xxx");
            Options.Add("NM.xxxx");
            Options.Add("NM.xxxxx");
            Options.Add("NM.xxxxxx");
            Options.Add("NM.xxxxxxx");
            return Options;
        }

        private List<string> HeightOptions()
        {
            List<String> Options = new List<string>();
            Options.Add("m.x");
            Options.Add("m.xx");
            Options.Add("m.xxx");
            Options.Add("m.xxxx");
            return Options;
        }

        private List<string> MapXYOptions()
        {
            List<String> Options = new List<string>();
            Options.Add("mm.x");
            Options.Add("mm.xx");
            Options.Add("cm.xx");
            Options.Add("dm.xxx");
            Options.Add("m.xxxx");
            return Options;
        }

        private List<string> ServiceOptions()
        {
            // Builds a new service list from the data layer on every call, replacing PolyServices.
            // When any names come back, the first listed service becomes PolyService; an empty
            // list leaves PolyService as it was.
            List<String> Options = new List<string>();

            PolyServices = new ListOfServices(administration.pcxDL);
            if (PolyServices != null)
            {
                Options = PolyServices.ServiceNames();
            }

            if ( Options.Count > 0) PolyService = PolyServices.GetService(Options.ElementAt(0)); // usefull

            return Options;
        }

        #endregion

        #region some methods

        private void cbxOption1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refills the sub options for the chosen main option and selects the first one, so the
            // sub option always belongs to the current main choice.
            this.cbxOption2.ItemsSource = menuOptions.GetSub(cbxOption1.SelectedValue.ToString());
            this.cbxOption2.SelectedIndex = 0;
        }

        /// <summary>
        /// transfers values to the directories set all the field exclude the input/output format data
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // Tab 5 is the batch tab: instead of saving, Done asks the host to create batch data
            // for the selected option. On any other tab all fields are saved at once, whichever
            // tab is open. Every combo box read below therefore needs a selection, because
            // ToString on a null SelectedValue throws.
            switch (tbcntrlMaster.SelectedIndex)
            {
                case 5:
                    if (EHCreateBatchFile != null)   // if subscribed to call back
                    {
                        CalculationLog coordData = new CalculationLog(cbxCreateBatchXML.SelectedValue.ToString(),1);
                        EHCreateBatchFile(sender, coordData);   // the settng can be done also in the file browser case
                    }
                    break;
                default:
                    // The module id is looked up by the selected sub option's name. When no name
                    // matches, 101 is stored as the start module.
                    var moduleReclaim = from node in setter.ActiveModules.ModulesIdByName where node.Key.Equals(cbxOption2.SelectedValue.ToString()) select node.Value;
                    int start = (moduleReclaim.Count() > 0) ? moduleReclaim.ElementAt(0) : 101;
                    prefs Prefs = setter.getPrefs();

                    Prefs.Language = "en"; // temp
                    // "Yes" maps to true and any other text to false.
                    Prefs.LogCalculations = (cbxLog.SelectedValue.ToString().CompareTo("Yes") == 0) ? true : false;
                    Prefs.UseSelfies = (cbxPreDef.SelectedValue.ToString().CompareTo("Yes") == 0) ? true : false;
                    Prefs.DstDatum = this.cbxDstDatum.SelectedValue.ToString();
                    Prefs.SrcDatum = this.cbxSrcDatum.SelectedValue.ToString();
                    Prefs.LatDefault = this.cbxLatSphere.SelectedValue.ToString();
                    Prefs.LonDefault = this.cbxLonSphere.SelectedValue.ToString();
                    Prefs.StartModule = start.ToString();
                    Prefs.DatumPageCat = this.cbxDatumPageCat.SelectedValue.ToString();
                    Prefs.ReposToView = this.cbxReposView.SelectedValue.ToString();
                    Prefs.CartCoord = this.cbxCartCoor.SelectedValue.ToString();
                    // Rebuilds the combined format-and-precision string, for example "M 3", that
                    // BuildScreen splits again.
                    Prefs.GeoCoord = this.GetGeoCoordOptionFromSelectedValue() +this.cbxGeoPrec.SelectedValue.ToString();
                    Prefs.Azimuth = this.cbxAzimuth.SelectedValue.ToString();
                    Prefs.SetDistance(this.cbxDist.SelectedValue.ToString());
                    Prefs.Height = this.cbxHeights.SelectedValue.ToString();
                    Prefs.MapXY = this.cbxMapCoor.SelectedValue.ToString();

                    // POI
                    Prefs.PoiDBFileName = string.Empty;
                    // A POI file name is saved only when both the directory and the name are
                    // filled. An unknown name creates a new store through CreateDB. A known name
                    // is joined to the directory with a backslash, so "D:\poi" and "sites" give
                    // "D:\poi\sites".
                    if (txtbxRD.Text.Length > 0 && txtbxDB.Text.Length > 0)
                    {
                        if (ExistenceDBname(txtbxDB.Text) == false)
                        {
                            Prefs.PoiDBFileName = CreateDB();
                        }
                        else
                        {
                            Prefs.PoiDBFileName = String.Format("{0}\\{1}", txtbxRD.Text, txtbxDB.Text); // set the poi db name for preferences
                        }
                    }

                    // The format copy from the tabs is saved as it stands. The polygon service
                    // name is written only when the add-on tab is on and a service is chosen;
                    // otherwise the stored name is kept.
                    Prefs.FileDataDirectory = this.txtbxFD.Text;

                    // get the format options to be save into the preferences: in and out as Geo and as Ort
                    Prefs.IO_format = this.DataFormatTabs;

                    if (this.AdditionTab == true && this.PolyService != null)
                        Prefs.PolygonServiceName = this.PolyService.srvName;
                    
                    // A full, non-temporary save.
                    SetPreferences(Prefs, false);

                    break;
            }
        }

        private void ChangeIOformat()
        {
            // Saves the format copy over the current preferences and marks the save as temporary;
            // DoDataCheck calls this after a successful check.
            prefs Prefs = setter.getPrefs();
            Prefs.IO_format = DataFormatTabs;
            SetPreferences(Prefs, true);
        }
        
        private void SetPreferences(prefs PrefsToUse, bool temporaryPreferences)
        {
            // The subscriber is told to reload only when SavePreferencesData returns true; without
            // a subscriber the save still happens.
            bool useNewDirAndBuildImage = administration.SavePreferencesData(PrefsToUse,temporaryPreferences);
            if (useNewDirAndBuildImage == true && EHResetPreferences != null)  // if subscribed to call back
            {
                EHResetPreferences(this, new System.EventArgs());  // every changes so far included but the files !?! so make the page blank!
            }
        }

        private void btnBrowseRD_Click(object sender, RoutedEventArgs e)
        {
            FileExplorerSet DVset = new FileExplorerSet();
            DVset.Mask = "";
            DVset.FileModus = FileExplorer.FileExplorerMode.Files;
            DVset.FolderModus = FileExplorer.FileExplorerMode.FoldersSelectOK;
            DVset.ViewFoldersOnly = true;
            DVset.RootFolder = string.Empty;
            // The tag tells the two browse requests apart: "set.0" here for the POI store folder,
            // "set.1" in btnBrowseFD_Click for the file data folder.
            DVset.Tag = "set.0"; // reference for the tabstrip
            if (EHFileBrowserPage != null)  // if subscribed to call back
            {
                EHFileBrowserPage(sender, DVset);
            }
        }

        private bool ExistenceDBname(string name)
        {
            // Compares the name with every known store using string.CompareTo, which is
            // case-sensitive and uses the current culture. No store list gives false.
            bool existence = false;
            if (StoresInfo != null)
            {
                foreach (PCXLibrary.POI.DBInfo Store in StoresInfo)
                {
                    if (Store.Name.CompareTo(name) == 0)
                        existence = true;
                }
            }
            return existence;
        }

        private string CreateDB()
        {
            // Returns an empty name after a warning when either box is empty, although
            // btnDone_Click calls it only with both filled. The warning text set first is replaced
            // before it is sent.
            string filename = string.Empty;
            log = new GeneralUserControls.NotificationCentre.Notification("Set preference options", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.warning);
            log.Message = "Set preference options.";
            if (txtbxDB.Text.Length == 0)
            {
                log.Message = "Create DB error: Please fill up a DB name.";
                log.Expand = true;
                NotifyMessage(log);
            }
            else if (txtbxRD.Text.Length == 0)
            {
                log.Message = "Create DB error: Select a directory for DB.";
                log.Expand = true;
                NotifyMessage(log);
            }
            else
            {

                string dirloc = String.Format("{0}\\{1}", txtbxRD.Text, txtbxDB.Text);
                string user = userName;
                // For the user "Anonymous", the owner is the part of the log directory after
                // "Anonymous\" up to the last backslash. "R\Anonymous\abc\" gives start 12 and
                // last backslash 15, so the owner is "abc". If nothing lies between them, the
                // owner stays "Anonymous".
                if (userName.CompareTo("Anonymous") == 0)
                {
                    int ist = userLogDir.IndexOf("Anonymous") + "Anonymous\\".Length; // may cause errors in future
                    int gtr = userLogDir.LastIndexOf("\\");
                    if (gtr > ist)
                    {
                        user = userLogDir.Substring(ist, gtr - ist);
                    }
                    else
                    {
                        user = "Anonymous";
                    }
                }

                filename = administration.CreatePOIDB(dirloc, user, txtbxDB.Text);
                
            }

            return filename;

        }

        #region Predefined IO formats
        private void prdfFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles both geographic predefined lists. Tab index 1 (geographic in) selects input,
            // and any other tab selects output. The format is found by name in the saved
            // preferences' predefined list, and a copy of it is applied, so later edits leave that
            // entry alone.
            if (e.AddedItems.Count > 0)
            {
                string selectedformat = e.AddedItems[0].ToString();

                var getPredefinedFormats = from node in setter.PreferenceSet.IO_format.PreDefinedGeoFormats where node.pdFormatname.CompareTo(selectedformat) == 0 select node;
                if (getPredefinedFormats.Count() > 0)
                {
                    selectedGeoPdf = getPredefinedFormats.ElementAt(0).pdFormat;
                    if (this.tbcntrlMaster.SelectedIndex == 1) // In geographic
                    {
                        // use if new input selected from choice list
                        this.resetPredefindI = true;
                        // NrChanges gets the CompareTo result before the new format is bound, so
                        // the change handlers that run afterwards can count down to the point
                        // where the choice is cleared.
                        this.NrChanges = DataFormatTabs.InGeo.CompareTo(this.selectedGeoPdf);
                        DataFormatTabs.InGeo = selectedGeoPdf.Copy();
                        tbtmGeoIn.DataContext = DataFormatTabs.InGeo;
                    }
                    else // out geographic
                    {
                        // use if new output selected from choice list
                        this.resetPredefindO = true;
                        this.NrChanges = DataFormatTabs.OutGeo.CompareTo(this.selectedGeoPdf);
                        DataFormatTabs.OutGeo = selectedGeoPdf.Copy();
                        tbtmGeoOut.DataContext = DataFormatTabs.OutGeo;
                    }
                }
            }
        }

        private void prdfFormatsOrt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cartesian version of prdfFormats_SelectionChanged. Tab index 3 means input, and the
            // predefined list comes from the working copy DataFormatTabs.
            if (e.AddedItems.Count > 0)
            {
                string selectedformat = e.AddedItems[0].ToString();
                var getPredefinedFormats = from node in DataFormatTabs.PreDefinedOrtFormats where node.pdFormatname.CompareTo(selectedformat) == 0 select node;
                if (getPredefinedFormats.Count() > 0)
                {
                    selectedOrtPdf = getPredefinedFormats.ElementAt(0).pdFormat;

                    if (this.tbcntrlMaster.SelectedIndex == 3) // In cartesian
                    {
                        // use if new input selected from choice list
                        this.resetPredefindOI = true;
                        this.NrChanges = DataFormatTabs.InCart.CompareTo(this.selectedOrtPdf);
                        DataFormatTabs.InCart = selectedOrtPdf.Copy();
                        tbtmCartIn.DataContext = DataFormatTabs.InCart;
                    }
                    else // out cartesian
                    {
                        // use if new output selected from choice list
                        this.resetPredefindOO = true;
                        this.NrChanges = DataFormatTabs.OutCart.CompareTo(this.selectedOrtPdf);
                        DataFormatTabs.OutCart = selectedOrtPdf.Copy();
                        tbtmCartOut.DataContext = DataFormatTabs.OutCart;
                    }
                }
           }
        }

        private void ResetPredefinedChoiceI()
        {
            // Clears the geographic input choice only on a call that finds the counter at zero
            // with its flag set. With NrChanges 2, successive calls see 2, 1 and 0, and the third
            // one clears. Setting SelectedIndex to -1 raises SelectionChanged with no added items,
            // which prdfFormats_SelectionChanged ignores.
            if (this.NrChanges == 0 && this.resetPredefindI)
            {
                this.prdfFormatsGI.SelectedIndex = -1; // take away the predefined choice for input geo
                DataFormatTabs.InGeo.NMEA = false;  // a hack, I hate to be forced to do this hack
                this.resetPredefindI = false;
            }
            // The counter keeps falling below zero afterwards, so only a new predefined pick can
            // arm the clear again. NrChanges is shared by all four format tabs.
            NrChanges--;
        }

        private void ResetPredefinedChoiceO()
        {
            // Same as ResetPredefinedChoiceI, but for the geographic output list and its flag.
            if (this.NrChanges == 0 && this.resetPredefindO)
            {
                this.prdfFormatsGO.SelectedIndex = -1; // take away the predefined choice for output geo
                DataFormatTabs.OutGeo.NMEA = false;  // a hack, I hate to be forced to do this hack
                this.resetPredefindO = false;
            }
            NrChanges--;
        }

        private void ResetPredefinedChoiceIO()
        {
            // Unlike the geographic versions, the counter is recomputed before the test from the
            // current cartesian input and the last picked cartesian format. The clear therefore
            // depends on that fresh comparison being zero, and each decrement is overwritten on
            // the next call.
            if (this.selectedOrtPdf != null) this.NrChanges = DataFormatTabs.InCart.CompareTo(this.selectedOrtPdf); // really bad OOP!! 
            if (this.NrChanges == 0 && this.resetPredefindOI)
            {
                this.prdfFormatsOI.SelectedIndex = -1; // take away the predefined choice for input cartesian
                this.resetPredefindOI = false;
            }
            NrChanges--;
        }

        private void ResetPredefinedChoiceOO()
        {
            // Same recomputation for cartesian output. selectedOrtPdf holds whichever cartesian
            // format was picked last, input or output.
            if (this.selectedOrtPdf != null) this.NrChanges = DataFormatTabs.OutCart.CompareTo(this.selectedOrtPdf); // really bad OOP!! 
            if (this.NrChanges == 0 && this.resetPredefindOO)
            {
                this.prdfFormatsOO.SelectedIndex = -1; // take away the predefined choice for output cartesian
                this.resetPredefindOO = false;
            }
            NrChanges--;
        }
        #endregion
        #region Input data format

        private void chckbxIGNr_Unchecked(object sender, RoutedEventArgs e)
        {
            // Every edit on the geographic input tab first lets ResetPredefinedChoiceI clear the
            // predefined choice, then changes DataFormatTabs.InGeo and redraws the sample line
            // from Translate.
            ResetPredefinedChoiceI(); // virtually every unchecked/ checked does this
            DataFormatTabs.InGeo.nr = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGNr_Checked(object sender, RoutedEventArgs e)
        {
            this.ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.nr = true;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGmin_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.m = false;
            // Seconds need minutes, so unchecking minutes also unchecks seconds; the seconds box's
            // own Unchecked handler then clears the seconds flag.
            this.chckbxIGsec.IsChecked = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGmin_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.m = true;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGsec_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.s = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGsec_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            if (DataFormatTabs.InGeo.m == true)
            {
                DataFormatTabs.InGeo.s = true;
                this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
            }
            else
            {
                // Checking seconds without minutes is undone by unchecking the box again. This
                // runs chckbxIGsec_Unchecked, which keeps the seconds flag false.
                this.chckbxIGsec.IsChecked = false;
            }
        }

        private void chckbxIGNS_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.NS = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGNS_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.NS = true;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGhe_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.he = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGhe_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.he = true;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGRem_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.comment = false;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void chckbxIGRem_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.comment = true;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void txtbkIGcomc_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            // Only the comment character is stored here; the sample line is left as it was.
            DataFormatTabs.InGeo.comment_char = this.txtbkIGcomc.Text;
        }

        private void txtbkIGsep1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.nr_separator = this.txtbkIGsep1.Text;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void txtbkIGsep2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.dms_separator = this.txtbkIGsep2.Text;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void txtbkIGsep3_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.Hem_separator = this.txtbkIGsep3.Text;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void txtbkIGsep4_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.LL_separator = this.txtbkIGsep4.Text;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void txtbkIGsep5_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            DataFormatTabs.InGeo.hhc_separator = this.txtbkIGsep5.Text;
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        private void cbxIGDecimalSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPredefinedChoiceI();
            // Index 0 maps to "." and any other index to ",", matching the shared separator list.
            DataFormatTabs.InGeo.DecimalSeparator = (this.cbxIGDecimalSeparator.SelectedIndex == 0) ? "." : ",";
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }
        #endregion
        #region Output data format
        private void chckbxOGNr_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same pattern for geographic output, through ResetPredefinedChoiceO and the output
            // sample line.
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.nr = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGNr_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.nr = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGmin_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.m = false;
            // As on the input tab, seconds need minutes, so unchecking minutes unchecks seconds as
            // well.
            this.chckbxOGsec.IsChecked = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGmin_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.m = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGsec_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.s = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGsec_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            if (DataFormatTabs.OutGeo.m == true)
            {
                DataFormatTabs.OutGeo.s = true;
                this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
            }
            else
            {
                // Checking seconds without minutes is refused by unchecking the box, whose handler
                // keeps the seconds flag false.
                this.chckbxOGsec.IsChecked = false;
            }
        }

        private void chckbxOGNS_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.NS = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGNS_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.NS = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGhe_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.he = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGhe_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.he = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGRem_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.comment = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGRem_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.comment = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbkOGsep1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.nr_separator = txtbkOGsep1.Text;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbkOGsep2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.dms_separator = this.txtbkOGsep2.Text;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbkOGsep3_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.Hem_separator = this.txtbkOGsep3.Text;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbkOGsep4_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.LL_separator = this.txtbkOGsep4.Text;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbkOGsep5_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.hhc_separator = this.txtbkOGsep5.Text;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGZero_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            // Leading zeros exist only on the geographic output tab.
            DataFormatTabs.OutGeo.pre_zeros = false;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void chckbxOGZero_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.pre_zeros = true;
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void cbxOGDecimalSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPredefinedChoiceO();
            DataFormatTabs.OutGeo.DecimalSeparator = (this.cbxOGDecimalSeparator.SelectedIndex == 0) ? "." : ",";
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void txtbxGOnrdec_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #endregion

        private void chckbxIONr_Unchecked(object sender, RoutedEventArgs e)
        {
            // Cartesian input edits. Each one first runs ResetPredefinedChoiceIO, which also
            // recomputes the comparison with the last picked cartesian format.
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.nr = false;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIONr_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.nr = true;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOz_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.z = false;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOz_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.z = true;
            // z, he and HG exclude each other: checking one unchecks the other two. Their
            // Unchecked handlers clear their own flags and redraw first, so the sample drawn last
            // shows only z.
            this.chckbxIOhe.IsChecked = false;
            this.chckbxIOHG.IsChecked = false;

            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOhe_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.he = false;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOhe_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.he = true;
            // Same exclusion: checking he clears HG and z through their Unchecked handlers.
            this.chckbxIOHG.IsChecked = false;
            this.chckbxIOz.IsChecked = false;

            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOHG_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.HG = false;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIOHG_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.HG = true;
            // Same exclusion: checking HG clears he and z through their Unchecked handlers.
            this.chckbxIOhe.IsChecked = false;
            this.chckbxIOz.IsChecked = false;

            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIORem_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.comment = false;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void chckbxIORem_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.comment = true;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void txtbkIOcomc_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.comment_char = this.txtbkIOcomc.Text;
        }

        private void txtbkIOsep1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.nr_separator = this.txtbkIOsep1.Text;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void txtbkIOsep2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.xyz_separator = this.txtbkIOsep2.Text;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void txtbkIOsep3_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.hhc_separator = this.txtbkIOsep3.Text;
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        private void cbxIODecimalSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPredefinedChoiceIO();
            DataFormatTabs.InCart.DecimalSeparator = (this.cbxIODecimalSeparator.SelectedIndex == 0) ? "." : ",";
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }
   
        private void chckbxOONr_Unchecked(object sender, RoutedEventArgs e)
        {
            // Cartesian output edits, each running ResetPredefinedChoiceOO first.
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.nr = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOONr_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.nr = true;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOz_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.z = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOz_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.z = true;
            // z, he and HG exclude each other on the output tab as well; the Unchecked handlers of
            // the other two clear their flags.
            this.chckbxOOhe.IsChecked = false;
            this.chckbxOOHG.IsChecked = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOhe_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.he = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOhe_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.he = true;
            this.chckbxOOHG.IsChecked = false;
            this.chckbxOOz.IsChecked = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOHG_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.HG = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOOHG_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.HG = true;
            this.chckbxOOhe.IsChecked = false;
            this.chckbxOOz.IsChecked = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOORem_Unchecked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.comment = false;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void chckbxOORem_Checked(object sender, RoutedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.comment = true;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void txtbkOOsep1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.nr_separator = txtbkOOsep1.Text;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void txtbkOOsep2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.xyz_separator = this.txtbkOOsep2.Text;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void txtbkOOsep3_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.hhc_separator = this.txtbkOOsep3.Text;
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void cbxOODecimalSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPredefinedChoiceOO();
            DataFormatTabs.OutCart.DecimalSeparator = (this.cbxOODecimalSeparator.SelectedIndex == 0) ? "." : ",";
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }
        #endregion

        #region switch xy
        private void btnIGSwitchxy_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the nbefe order flag, swaps the two field labels to match and redraws the
            // sample.
            DataFormatTabs.InGeo.nbefe = !DataFormatTabs.InGeo.nbefe;
            setNbETextIG();
            this.txtblkGIex.Text = DataFormatTabs.InGeo.Translate();
        }

        /// <summary>
        /// The labels follow nbefe: true puts "N/S" first, false puts "E/W" first. BuildScreen also
        /// calls this so the labels match the loaded format.
        /// </summary>
        private void setNbETextIG()
        {
            // change the text on switch xy button
            if (DataFormatTabs.InGeo.nbefe == true)
            {
                this.txtblckIGNS.Text = "N/S";
                this.txtblckIGEW.Text = "E/W";
            }
            else
            {
                this.txtblckIGNS.Text = "E/W";
                this.txtblckIGEW.Text = "N/S";
            }

        }

        private void btnOGSwitchxy_Click(object sender, RoutedEventArgs e)
        {
            DataFormatTabs.OutGeo.nbefe = !DataFormatTabs.OutGeo.nbefe;
            setNbETextOG();
            this.txtblkGOex.Text = DataFormatTabs.OutGeo.Translate();
        }

        private void setNbETextOG()
        {
            // change the text on switch xy button
            if (DataFormatTabs.OutGeo.nbefe == true)
            {
                this.txtblckOGNS.Text = "N/S";
                this.txtblckOGEW.Text = "E/W";
            }
            else
            {
                this.txtblckOGNS.Text = "E/W";
                this.txtblckOGEW.Text = "N/S";
            }

        }

        private void btnIOSwitchxy_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the xbefy order flag of cartesian input, swaps the labels and redraws the
            // sample.
            DataFormatTabs.InCart.xbefy = !DataFormatTabs.InCart.xbefy;
            setXbYTextIO();
            this.txtblkOIex.Text = DataFormatTabs.InCart.Translate();
        }

        /// <summary>
        /// true shows "x/E" before "y/N", false the reverse; BuildScreen calls this after loading
        /// formats.
        /// </summary>
        private void setXbYTextIO()
        {
            // change the text on switch xy button
            if (DataFormatTabs.InCart.xbefy == true)
            {
                this.txtblckIOx.Text = "x/E";
                this.txtblckIOy.Text = "y/N";
            }
            else
            {
                this.txtblckIOx.Text = "y/N";
                this.txtblckIOy.Text = "x/E";
            }

        }

        private void btnOOSwitchxy_Click(object sender, RoutedEventArgs e)
        {
            DataFormatTabs.OutCart.xbefy = !DataFormatTabs.OutCart.xbefy;
            setXbYTextOO();
            this.txtblkOOex.Text = DataFormatTabs.OutCart.Translate();
        }

        private void setXbYTextOO()
        {
            // change the text on switch xy button
            if (DataFormatTabs.OutCart.xbefy == true)
            {
                this.txtblckOOx.Text = "x/E";
                this.txtblckOOy.Text = "y/N";
            }
            else
            {
                this.txtblckOOx.Text = "y/N";
                this.txtblckOOy.Text = "x/E";
            }

        }
        #endregion


        #region managing of notifications
        private void NotifyMessage(GeneralUserControls.NotificationCentre.Notification e)
        {
            // Without a subscriber the message is silently dropped.
            if (Notifying != null)
            {
                Notifying(this, e);  // the hub object to show message      
            }
        }

        private Visibility ConvertVisibility(bool status)
        {
            // true gives Visible and false gives Collapsed, so a disabled feature tab takes no
            // space.
            Visibility code = Visibility.Visible;
            if (status == true)
            {
                code = Visibility.Visible;
            }
            else
            {
                code = Visibility.Collapsed;
            }
            return code;
        }
        #endregion

        private void btnCheckIOformat_Click(object sender, RoutedEventArgs e)
        {
            // Builds the request for the format check. Cartesian input wins when both input tabs
            // are visible; with neither visible, the pattern is empty and the group count 0. The
            // flag makes DoDataCheck save the formats when the reply is a match. InputDataFile
            // comes from the last flat-file mismatch.
            CheckIOformatButtonUsed = true;
            string PatternToSend = string.Empty;
            int MatchGroups = 0; // to check the nr of matches: simple predetermined nr must be same as in use
            if (this.tbtmCartIn.Visibility == Visibility.Visible)
            {
                PatternToSend = DataFormatTabs.InCart.GetRegex(true);
                MatchGroups = DataFormatTabs.InCart.MatchGroups();
            }
            else if (this.tbtmGeoIn.Visibility == Visibility.Visible)
            {
                PatternToSend = DataFormatTabs.InGeo.GetRegex(true);
                MatchGroups = DataFormatTabs.InGeo.MatchGroups();
            }

            DataCheck DC = new DataCheck();
            // The user field carries the calculation log directory from the administration's own
            // settings, not from the preferences passed to SetFields.
            DC.user = this.administration.UserSettings.PreferenceSet.CalculationLogDirectory;
            DC.filenameIn = InputDataFile;
            DC.matchline = PatternToSend;
            DC.NrMatchGroups = MatchGroups;

            if (CheckFileIOFormat != null)  // if subscribed to call back
            {
                CheckFileIOFormat(this, DC);
            }
        }

        private void tbcntrlMaster_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // Enables Done again on every selection that adds an item, undoing the disable from a
            // flat-file mismatch. The file-check panel is shown only on the two input tabs, 1 and
            // 3. On the batch tab Done stays off while SetActiveApp has left the placeholder name.
            if (e.AddedItems.Count > 0)
            {
                this.btnDone.IsEnabled = true;  // reset done button
                if(this.tbcntrlMaster.SelectedIndex==1 || this.tbcntrlMaster.SelectedIndex == 3)
                {
                    this.stkpnlFileInput.Visibility = Visibility.Visible;
                }
                else
                {
                    this.stkpnlFileInput.Visibility = Visibility.Collapsed;
                }
                if(this.tbcntrlMaster.SelectedIndex==5 && ActiveAppName.CompareTo("No Batch possible? ") == 0)
                {
                    this.btnDone.IsEnabled = false;
                }
            }

        }

        private void tbtmXml_GotFocus(object sender, RoutedEventArgs e)
        {
            // The batch tab gets its own Done label; every other tab's GotFocus handler restores
            // btnDoneContent.
            this.btnDone.Content = "Generate Data file(s)";
        }

        private void tbtmCartOut_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void tbtmCartIn_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void tbtmGeoOut_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void tbtmGeoIn_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void tbtmGeneral_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void tbtmAO_pgservice_GotFocus(object sender, RoutedEventArgs e)
        {
            this.btnDone.Content = this.btnDoneContent;
        }

        private void btnBrowseFD_Click(object sender, RoutedEventArgs e)
        {
            FileExplorerSet DVset = new FileExplorerSet();
            DVset.Mask = "";
            DVset.FileModus = FileExplorer.FileExplorerMode.Files;
            DVset.FolderModus = FileExplorer.FileExplorerMode.FoldersSelectOK;
            DVset.ViewFoldersOnly = true;
            DVset.RootFolder = string.Empty;
            // Same setup as btnBrowseRD_Click, except for the tag that marks the file data folder
            // request.
            DVset.Tag = "set.1"; // reference for the tabstrip
            if (EHFileBrowserPage != null)  // if subscribed to call back
            {
                EHFileBrowserPage(sender, DVset);
            }
        }
    }
}
