/*
 * Lets the user enter one point as geographic, UTM or RD coordinates together with a date, and
 * produces the magnetic field values for that point and date: declination, inclination, total,
 * horizontal, X, Y and Z, each with its rate. All controls read from and write to the shared
 * vdObject: UpdateParams copies the form into it and UpdateView copies it back. The ActionIs
 * string chooses which of the three input branches every step uses. A computation either converts
 * the point to the model datum and evaluates model coefficients from GridService directly, or
 * builds batch XML and hands it to InvokeBatch. In the batch case the results come back later
 * through SetBatchResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

using FeatureXML.Entiteiten;

using GeneralUserControls;
using GeneralControls;

using GridService;
using PCTransGeodetic;
using PCXLibrary;
using PCXDataLayer;
using PCXModules.ModuleData;
using PCXUserControls;
using PCXFeature;
using RDNapProjection;
using PrivoZa;
using TransformationParameters;

using severity = GeneralUserControls.NotificationCentre.NotificationDisplay.severity;


namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for MagneticVariation.xaml
    /// </summary>
    public partial class MagneticVariation : BaseScreen
    {
        #region Change Datum
        /// <summary>
        /// Raised by bp1_ChangeDatum after the form has been copied into vdObject; the chosen datum
        /// comes back through SetDatum.
        /// </summary>
        public event EventHandler ChangeDatum;
        /// <summary>
        /// Target datum for every conversion. GetWGS84PointFromGeoInput uses it as given, while the
        /// UTM, RD and batch paths first pass it through CheckDatumID.
        /// </summary>
        private string ModelDatum = "WGS84;WGS84;World";
        /// <summary>
        /// Set to 1 by bp1_ChangeDatum; while it is 0, SetDatum does not forward a datum to
        /// SrcField and only resyncs and clears results.
        /// </summary>
        private int SetDatumForPanelX = 0;
        #endregion Change Datum

        #region fields
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        private MenuPanel SrcPanel;

        private KnownPLCPanel PoiPanel;

        private Coordinator SrcField;
        private ZoneCMPanel UtmZonePanel;

        private GeneralUserControls.DTpicker TimePointField;
        private MagneticVariationPanel MagVarPanel;

        private MenuPanel DstPanel;

        /// <summary>
        /// Clipboard points supplied by the owner. Only whether each one is null is used, to enable
        /// pasting for the matching input type.
        /// </summary>
        private GeoCoordinate _CBGeoPoint;
        private UTMCoordinate _CBUTMPoint;
        private RDCoordinate _CBRDPoint;

        /// <summary>
        /// Single model shared by all handlers: source points per coordinate type, datums, zone
        /// info, date and the fourteen result values.
        /// </summary>
        private vdMagneticVariation vdObject;

        private module Module;
        /// <summary>
        /// Every branch compares this against "MagVarGeo", "MagVarUTM" or "MagVarRD"; a value
        /// matching none of them makes those branches copy no point.
        /// </summary>
        private string ActionIs; // calculate action
        #endregion fields

        #region constructor
        /// <summary>
        /// Stores the dependencies and builds the panels. Rendering is deferred until Loaded,
        /// because the panels are only drawn once the screen is part of the visual tree.
        /// </summary>
        public MagneticVariation(vdMagneticVariation VD, module moduleInfo,
            PCXDataLayer.InfraProcessing pdl, PCXLibrary.Defaults userPrefs, PCXLibrary.DatumLibrary CDRepository,
            PCXLibrary.POI.KnownDBHandler PoiDBs,
            GeoCoordinate CBGeoPoint, UTMCoordinate CBUTMPoint, RDCoordinate CBRDPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            _CBGeoPoint = CBGeoPoint;
            _CBUTMPoint = CBUTMPoint;
            _CBRDPoint = CBRDPoint;
            Module = moduleInfo;
            // Only a starting value: InitializeScreen calls SetGeoInput, which replaces it with
            // Module.Acronym(Module.Id * 10 + 0).
            ActionIs = Module.Acronym(0); //MagVarGeo always default

            InitializeScreen();

            this.Loaded += MagneticVariation_Loaded;
        }
        #endregion constructor

        #region public methods
        /// <summary>
        /// Sets only the control. The pasted point reaches vdObject at the next UpdateParams, for
        /// example at compute or when storing a POI.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }
        /// <summary>
        /// The datum is applied to SrcField only after a datum request from the field (flag equals
        /// 1). Either way, vdObject is resynced and the call goes through the same path as a user
        /// edit, which clears the old results and refreshes the result panel.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            if(SetDatumForPanelX == 1)
                SrcField.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }
        /// <summary>
        /// Parses the XML returned by batch processing. A single-feature result is copied into
        /// vdObject.MagVarParameters and the model name. Other feature results only refresh the
        /// view. Non-feature results announce created files, and errors are reported through
        /// notify.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult batchResult1 = new batchResult(batchResult);
                if (!batchResult1.IsError())
                {
                    if (batchResult1.IsFeature())
                    {
                        string mssg = string.Empty;
                        if (batchResult1.HasOneFeature())
                        {
                            // The counter is reset for every feature set, so only the first
                            // feature of each set is copied; with several sets, the last set's
                            // first feature wins.
                            foreach (XElement featureSet in batchResult1.featureSet())
                            {
                                int featuresSetId = 0;
                                foreach (XElement feature in featureSet.Elements("feature"))
                                {
                                    if (featuresSetId == 0)
                                    {
                                        // The fourteen values are taken from the "clination" child
                                        // of the feature; the model name comes from the
                                        // "definition" element under "magvar".
                                        Magnetic magvar = new Magnetic(feature.Element("clination"));
                                        vdObject.MagVarParameters.Declination = magvar.Declination;
                                        vdObject.MagVarParameters.DeclinationRate = magvar.DeclinationRate;
                                        vdObject.MagVarParameters.Inclination = magvar.Inclination;
                                        vdObject.MagVarParameters.InclinationRate = magvar.InclinationRate;
                                        vdObject.MagVarParameters.Total = magvar.Total;
                                        vdObject.MagVarParameters.TotalRate = magvar.TotalRate;
                                        vdObject.MagVarParameters.Horizontal = magvar.Horizontal;
                                        vdObject.MagVarParameters.HorizontalRate = magvar.HorizontalRate;
                                        vdObject.MagVarParameters.X = magvar.X;
                                        vdObject.MagVarParameters.XRate = magvar.XRate;
                                        vdObject.MagVarParameters.Y = magvar.Y;
                                        vdObject.MagVarParameters.YRate = magvar.YRate;
                                        vdObject.MagVarParameters.Z = magvar.Z;
                                        vdObject.MagVarParameters.ZRate = magvar.ZRate;
                                        vdObject.WMMModelName = feature.Element("magvar").Element("definition").Value;

                                        featuresSetId++;
                                    }
                                }
                            }
                            mssg = "Action Logged in session file.";
                        }
                        else mssg = "Batch process done.";
                        // Refreshes only the result panel and model name, so the source point and
                        // date the user typed stay untouched.
                        UpdateView(true);
                        notify("Batch", "", mssg, severity.information);
                    }
                    else
                    {
                        // Non-feature results carry a written batch or feature file; each kind
                        // present produces its own notification.
                        if (batchResult1.IsBatchFile()) notify("Batch", batchResult1.BatchFile(), "create file", severity.information);
                        if (batchResult1.IsFeatureFile()) notify("Batch", batchResult1.FeatureFile(), "create file", severity.information);
                    }
                }
                else
                {
                    notify("Batch", batchResult1.BatchError(), "Error in Batch", severity.error);
                }
            }
            catch (Exception ex)
            {
                // Any exception while parsing or copying is turned into an error notification
                // instead of leaving the method.
                notify("Batch", ex.Message, "Batch result", severity.error);
            }
        }
        /// <summary>
        /// Syncs the form into vdObject first, so the owner receives the current input rather than
        /// the last stored state.
        /// </summary>
        public override void GetViewDataObject()
        {
            UpdateParams();
            ViewDataObject = vdObject;
        }
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return UserSettings.IO_format;
        }
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            UserSettings.IO_format = DF;
        }
        /// <summary>
        /// With template true, BP1_ToFeature builds the point without the validity and date checks,
        /// so a schema can be produced from an empty form.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }
        /// <summary>
        /// Builds the batch for the requested number of files. It is only invoked when the content
        /// has elements; otherwise a start error is shown.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement batchContent = CreateBatchContent(FilesToCreate);
            if (batchContent.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batchContent, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }
        #endregion public methods

        #region private Methods
        /// <summary>
        /// Renders the three base panels once the control is loaded, passing the currently chosen
        /// input and output files to the first and third panels.
        /// </summary>
        void MagneticVariation_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        #region InitializeScreen
        /// <summary>
        /// Builds the source panel (menu, optional POI list, coordinate field), the date panel and
        /// the result panel, and hands them to the base screen. The order matters: SetGeoInput sets
        /// ActionIs before UpdateView reads it, and the change handlers are attached last.
        /// </summary>
        private void InitializeScreen()
        {
            ActionHeader = Module.Name;

            FileWithInputData = null;
            FileForOutputData = null;

            // An empty source datum falls back to the user's default source datum.
            if (string.IsNullOrEmpty(vdObject.SourceGeoDatum)) vdObject.SourceGeoDatum = UserSettings.SrcDatum;

            // POI access needs at least one known database. Modify rights are checked for the
            // active store and the current user.
            bool accessToPOI = (KnownPOIDB.DBNames().Count() > 0);
            bool grantModify = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(accessToPOI, grantModify);
            SrcPanel.SetDefaultBP1();

            // -1 marks the case where no batch data is present.
            int batchFileType = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(batchFileType, 2);
            SrcPanel.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel.StorePOI += SrcPanel_StorePOI;
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged;

            SrcField = new Coordinator();
            SrcField.InputChoiceChanged += SrcField_InputChoiceChanged;
            SrcField.CoordinateInputChoice = true;

            // Created with the zone list 30 to 32 but not added to bp1 here;
            // SrcField_InputChoiceChanged adds it only when UTM input is chosen, and finds it
            // again through the tag "UZP".
            UtmZonePanel = new ZoneCMPanel(false);
            UtmZonePanel.ZoneList(30, 32);
            UtmZonePanel.setZoneCMPaneldata(vdObject.zoneCMInfo);
            UtmZonePanel.Activate(true);

            UtmZonePanel.Tag = "UZP";

            // Geographic input is the starting mode; this also sets ActionIs and wires the datum
            // request.
            SetGeoInput();

            SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBpointAction);

            bp1 = new BasePanel1(SrcPanel);
            // The POI selector appears only when at least one POI database exists.
            if (accessToPOI)
                bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);

            TimePointField = new GeneralUserControls.DTpicker();

            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(TimePointField);

            MagVarPanel = new MagneticVariationPanel();
            MagVarPanel.SetAccuracy("ddd mm.mmmm", "4");
            MagVarPanel.Activate(false);

            DstPanel = new MenuPanel(accessToPOI, grantModify);
            // Without batch data, the store-file option is created with false.
            bool outputFile = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(outputFile);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(MagVarPanel);

            // Fills the POI list from the active store before UpdateView, so the list is ready
            // when the form shows.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            // Attached after the initial UpdateView, so any change events raised while the
            // controls are filled from vdObject do not reach handlers that would clear the stored
            // results.
            SrcField.DataChanged += SrcField_DataChanged;
            TimePointField.DateChange += TimePointField_DateChange;
            UtmZonePanel.ZoneChanged += UtmZonePanel_ZoneChanged;

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            SettingsTabToUse = 8;

            // The compute button of the base screen ends in MagneticVariation_StartCompute.
            StartCompute += new EventHandler(MagneticVariation_StartCompute);
        }
        #endregion InitializeScreen

        #region Change Datum processing

        /// <summary>
        /// Copies the form into vdObject before the owner handles the request, so nothing typed is
        /// lost when SetDatum later resyncs. Setting the flag makes that SetDatum forward the datum
        /// to SrcField.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;
            if (this.ChangeDatum != null)
                this.ChangeDatum(this, e); // processed by the owner
        }
        #endregion Change Datum

        #region From BP1 DataModel to InputXml


        /// <summary>
        /// Converts the current source point into a point feature of the active coordinate type, in
        /// degrees for geographic input and metres for UTM and RD. Outside template mode, it
        /// returns null when the date is DateTime.MaxValue or the point fails IsValidPoint. Callers
        /// treat null as "no usable input".
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            PcxFeature feature = null;
            if (template == true)
            {
                if (SrcField.TypeOfCoordinate == CoordinateType.geo)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
                else if (SrcField.TypeOfCoordinate == CoordinateType.utm)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.utm);
                    feature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m, false);
                }
                else if (SrcField.TypeOfCoordinate == CoordinateType.rd)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                    feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);
                }
            }
            else
                if (vdObject.PointOfTime != DateTime.MaxValue)
                {
                    if (SrcField.TypeOfCoordinate == CoordinateType.geo)
                    {
                        if (IsValidPoint(vdObject.SourceGeoPoint))
                        {
                            feature = new PcxFeature(PcxFeature.SpecialType.geo);
                            feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                        }
                    }
                    else
                        if (SrcField.TypeOfCoordinate == CoordinateType.utm)
                        {
                            if (IsValidPoint(vdObject.SourceUTMPoint))
                            {
                                feature = new PcxFeature(PcxFeature.SpecialType.utm);
                                feature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m, false);
                            }
                        }
                        else
                            if (SrcField.TypeOfCoordinate == CoordinateType.rd)
                            {
                                if (IsValidPoint(vdObject.SourceRDPoint))
                                {
                                    feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                                    feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);

                                }
                            }
                }
            return feature;
        }
        #endregion From BP1 DataModel to InputXml

        #region From DataModel to Feature


        /// <summary>
        /// Produces a featureset holding the point feature followed by a date feature. If there is
        /// no point, it returns an empty featureset, and callers detect this through HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement featureset = new XElement("featureset");
            PcxFeature start = null;
            PcxFeature target = null;

            start = BP1_ToFeature(template);
            if (start != null)
            {
                featureset.Add(start.Feature());

                target = new PcxFeature(PcxFeature.SpecialType.na);
                target.CreateDateFeature(vdObject.PointOfTime);
                featureset.Add(target.Feature());
            }
            return featureset;
        }
        #endregion From DataModel to Feature

        #region basepanel1 changes

        #region BP1 Events

        /// <summary>
        /// Any edit of the coordinate field invalidates the previous results: they are set to NaN
        /// and only the result panel is refreshed, so the typed value is not overwritten.
        /// </summary>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                bool stdOnly = true;
                CleanResult();
                if (e.type == ChangedDataType.cdt.hem && ActionIs.Equals("MagVarUTM"))
                {
                    UTMCoordinate uTMCoordinate = (UTMCoordinate)SrcField.Point;
                    // Only in UTM mode. A hemisphere code equal to "S" in any case selects the
                    // southern hemisphere, and any other code the northern one.
                    vdObject.ChangeHemisphere(uTMCoordinate.Hem.ToUpper().CompareTo("S") == 0);
                }
                UpdateView(stdOnly);
            }
        }
        /// <summary>
        /// The central meridian text ends in a direction letter. For example, "3E" gives 3.0 and
        /// "9W" gives -9.0. Any letter other than "E" counts as negative, and the text must have at
        /// least one character.
        /// </summary>
        void UtmZonePanel_ZoneChanged(object sender, ZoneInfo e)
        {
            if (e != null)
            {
                
                double mult = (e.cm.Substring(e.cm.Length - 1, 1) == "E") ? 1.0 : -1.0;
                string num = e.cm.Remove(e.cm.Length - 1, 1);
                // The number is parsed with invariant culture, so a dot is expected as the decimal
                // separator whatever the user's locale.
                vdObject.ProjectionParameters.ZoneChanged(Convert.ToDouble(num, CultureInfo.InvariantCulture) * mult);
                CleanResult();
                UpdateView();
            }
        }
        #endregion BP1 Events

        #region Initialize source

        /// <summary>
        /// A new date makes the old results invalid; they are cleared and only the result panel is
        /// redrawn.
        /// </summary>
        private void TimePointField_DateChange(object sender, SelectionChangedEventArgs e)
        {
            CleanResult();
            UpdateView(true);
        }

        /// <summary>
        /// Switches the coordinate field between the three input types by the text of the newly
        /// selected item. The zone panel, tagged "UZP", is present only in UTM mode. UpdateView
        /// then shows the stored point for the new type.
        /// </summary>
        private void SrcField_InputChoiceChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems[0].ToString().Equals("Geographic"))
            {
                bp1.DiscardPanel("UZP");
                SetGeoInput();
            }
            else
                if (e.AddedItems[0].ToString().Equals("UTM"))
            {
                SetUtmInput();
                // The zone panel is re-added and bp1 re-rendered here because SetUtmInput has just
                // created a fresh panel instance.
                bp1.AddPanelElement(UtmZonePanel);
                bp1.RenderPanel(FileWithInputData, FileForOutputData);
            }
            else
                    if (e.AddedItems[0].ToString().Equals("RD"))
            {
                bp1.DiscardPanel("UZP");
                SetRDInput();
            }
            UpdateView();
        }

        /// <summary>
        /// Configures the field for latitude and longitude, with hemispheres and accuracy from user
        /// settings and height disabled, and sets ActionIs to the geographic acronym.
        /// </summary>
        private void SetGeoInput()
        {
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            SrcField.SetPaste(_CBGeoPoint != null);
            // Removing before adding keeps exactly one datum-request subscription, however often
            // the mode is switched.
            SrcField.getNewDatum -= bp1_ChangeDatum;
            SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);
            ActionIs = Module.Acronym(Module.Id * 10 + 0);
        }
        /// <summary>
        /// Configures the field for UTM input and rebuilds the zone panel. The new panel is filled
        /// from vdObject.zoneCMInfo, so the chosen zone survives mode switches even though the
        /// panel instance is replaced.
        /// </summary>
        private void SetUtmInput()
        {
            SrcField.TypeOfCoordinate = CoordinateType.utm;
            SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            SrcField.EnableCM = false;
            SrcField.SetPaste(_CBUTMPoint != null);
            SrcField.getNewDatum -= bp1_ChangeDatum;
            SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

            // UpdateParams reads the zone from whichever instance is current, so the new panel
            // must be the one stored in the field.
            UtmZonePanel = new ZoneCMPanel(false);
            UtmZonePanel.ZoneList(30, 32);
            UtmZonePanel.setZoneCMPaneldata(vdObject.zoneCMInfo);
            UtmZonePanel.Activate(true);

            UtmZonePanel.Tag = "UZP";

            UtmZonePanel.ZoneChanged += UtmZonePanel_ZoneChanged;
            ActionIs = Module.Acronym(Module.Id * 10 + 1);
        }
        /// <summary>
        /// Configures the field for RD input. The datum field is made read-only, and no
        /// datum-request handler is attached in this mode.
        /// </summary>
        private void SetRDInput()
        {
            SrcField.TypeOfCoordinate = CoordinateType.rd;
            SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            SrcField.DatumFieldReadonly = true;
            SrcField.SetPaste(_CBRDPoint != null);
            ActionIs = Module.Acronym(Module.Id * 10 + 2);
        }
        #endregion Initialize input

        #region POI processing

        /// <summary>
        /// A null or empty database name leaves the list unchanged. Otherwise the store becomes the
        /// current POI store and its "geo_POINT" features are queried into the panel.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// Stores the current point as a feature in the current POI store. The geographic source
        /// datum is passed whatever the input type, and an unusable point only raises an error
        /// notification.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP1_ToFeature(false);
            if (feature != null)
                StoreFeatureToDB(feature, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("MagneticVariation", " ", "No proper input value", severity.error);
        }
        /// <summary>
        /// Same flow as storing, but updates the existing feature in the current store.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP1_ToFeature(false);
            if (feature != null)
                UpdateFeature(feature, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("MagneticVariation", " ", "No proper input value", severity.error);
        }
        /// <summary>
        /// Syncs the form, then filters the current store's "geo_POINT" features.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        /// <summary>
        /// A clipboard action enables pasting and passes the attributes to the base screen's
        /// copy/paste handling.
        /// </summary>
        void SrcField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }
        /// <summary>
        /// The selected POI's geometry is always written into the geographic source point.
        /// UpdateView therefore shows it in the field only while geographic input is active.
        /// </summary>
        void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl featureControl = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo,
                    UserSettings, -1);
                vdObject.SourceGeoPointObject = featureControl.Point();
                UpdateView();
            }
        }
        /// <summary>
        /// Switching database reloads the POI list from the newly selected store.
        /// </summary>
        void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                RefreshPoiList(e.AddedItems[0].ToString());
        }

        #endregion POI processing
        #endregion basepanel1 changes

        #region block2
        /// <summary>
        /// Copies the form into vdObject: the point goes into the slot for the active type (plus
        /// zone info for UTM), then the date and the current result panel values. Call it before
        /// any step that reads vdObject.
        /// </summary>
        private void UpdateParams()
        {
            if (ActionIs.Equals("MagVarGeo"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
            }
            else
                if (ActionIs.Equals("MagVarUTM"))
            {
                vdObject.SourceUTMPointObject = SrcField.Point;
                vdObject.zoneCMInfo = UtmZonePanel.getZoneCMPaneldata();
            }
            else
                    if (ActionIs.Equals("MagVarRD"))
            {
                vdObject.SourceRDPointObject = SrcField.Point;
            }
            vdObject.PointOfTime = TimePointField.GetDate();
            vdObject.MagVarParameters = MagVarPanel.MVPanelData;
        }
        /// <summary>
        /// With stdOnly, only the result values and model name are pushed to the screen. Otherwise
        /// the source point, the central meridian for UTM, and the date are also written back into
        /// the controls.
        /// </summary>
        private void UpdateView(bool stdOnly = false) // standard settings only
        {
            if (!stdOnly)
            {
                if (ActionIs.Equals("MagVarGeo"))
                {
                    SrcField.Point = vdObject.SourceGeoPointObject;
                }
                else
                    if (ActionIs.Equals("MagVarUTM"))
                {
                    SrcField.Point = vdObject.SourceUTMPointObject;
                    SrcField.CM = vdObject.ProjectionParameters.CePaMe.GeoLon;
                }
                else
                        if (ActionIs.Equals("MagVarRD"))
                {
                    SrcField.Point = vdObject.SourceRDPointObject;
                }
                TimePointField.SetDate(vdObject.PointOfTime);
            }
            MagVarPanel.MVPanelData = vdObject.MagVarParameters;
            MagVarPanel.SetModelUsedName(vdObject.WMMModelName);
        }
        #endregion block2
        
        #region basepanel3changes
        /// <summary>
        /// Sets all fourteen result values to NaN so stale numbers never remain next to changed
        /// input; the model name is left as it is.
        /// </summary>
        private void CleanResult()
        {
            vdObject.MagVarParameters.Declination = double.NaN;
            vdObject.MagVarParameters.DeclinationRate = double.NaN;
            vdObject.MagVarParameters.Inclination = double.NaN;
            vdObject.MagVarParameters.InclinationRate = double.NaN;
            vdObject.MagVarParameters.Total = double.NaN;
            vdObject.MagVarParameters.TotalRate = double.NaN;
            vdObject.MagVarParameters.Horizontal = double.NaN;
            vdObject.MagVarParameters.HorizontalRate = double.NaN;
            vdObject.MagVarParameters.X = double.NaN;
            vdObject.MagVarParameters.XRate = double.NaN;
            vdObject.MagVarParameters.Y = double.NaN;
            vdObject.MagVarParameters.YRate = double.NaN;
            vdObject.MagVarParameters.Z = double.NaN;
            vdObject.MagVarParameters.ZRate = double.NaN;
        }
        #endregion basepanel3changes

        #region Perform action
        /// <summary>
        /// Order: sync the form, clear the old results, show the wait state, compute, reset the
        /// file selection, and clear the wait state.
        /// </summary>
        private void MagneticVariation_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);
            // Logging, file input or POI export go through the batch pipeline, whose results
            // arrive in SetBatchResult; otherwise the values are computed at once.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                XElement batchContent = CreateBatchContent();
                if (batchContent.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(batchContent, UserSettings.IO_format);
                }
                else
                    notifyStartBatchError();
            }
            else
            {
                NoLogCalculation();
            }
            SrcPanel.ResetFileInputSelection();
            Wait(false);
        }
        #endregion Perform action

        #region no logging
        /// <summary>
        /// Converts the source point to the model datum for the active type, then evaluates the
        /// model. Each converter sets element 0 to NaN and overwrites it only on success, so NaN
        /// there means the input could not be converted.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] WGS84Point = new double[3];
            if (ActionIs.Equals("MagVarGeo"))
            {
                WGS84Point = GetWGS84PointFromGeoInput();
            }
            else
                if (ActionIs.Equals("MagVarUTM"))
            {
                WGS84Point = GetWGS84PointFromUTMInput();
            }
            else
                    if (ActionIs.Equals("MagVarRD"))
            {
                WGS84Point = GetWGS84PointFromRDInput();
            }
            if (!double.IsNaN(WGS84Point[0]))
            {
                // Placeholder name. It stays when GetWMMValues fails before it can read the model
                // information; otherwise that method overwrites it.
                vdObject.WMMModelName = "NN";
                if (GetWMMValues(WGS84Point, vdObject.PointOfTime))
                    UpdateView(true);
                else
                    notify("MagneticVariation", " ", "Model to use Unknown", severity.error);
            }
            else
                notify("MagneticVariation", " ", "No proper input value", severity.error);
        }
        /// <summary>
        /// Converts longitude and latitude from the source datum to ModelDatum with Proj4. It
        /// returns NaN in element 0 when the point is invalid, the datum is unknown (CheckDatumID
        /// returned an empty string), or either CRS string is null.
        /// </summary>
        private double[] GetWGS84PointFromGeoInput()
        {
            double[] WGS84Point = new double[3];
            WGS84Point[0] = double.NaN;
            double[] SourcePoint = vdObject.SourceGeoPoint;
            string SourceDatumEpsg = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
            string TargetDatumEpsg = ModelDatum;

            if (IsValidPoint(SourcePoint) && SourceDatumEpsg.Length > 0)
            {
                TransformationParameters.TransformationParameters transP;
                transP = new TransformationParameters.TransformationParameters();
                string[] projectionparameters = new string[] { };
                string sourceCRS = transP.CRSPCTrans(SourceDatumEpsg, "longlat", projectionparameters);
                string targetCRS = transP.CRSPCTrans(TargetDatumEpsg, "longlat", projectionparameters);
                if ((sourceCRS != null) && (targetCRS != null))
                {
                    Proj4Transformation.Proj4Transformation P4T = new Proj4Transformation.Proj4Transformation();
                    WGS84Point = P4T.Transform(sourceCRS, SourcePoint, targetCRS);
                    if (WGS84Point.Length >= 3)
                    {
                        // Height is forced to 0 in the result, so the model is evaluated for the
                        // converted horizontal position only.
                        WGS84Point[2] = 0.0;
                    }
                }


            }
            return WGS84Point;
        }
        /// <summary>
        /// Like the geographic conversion, but the source CRS is a transverse Mercator built from
        /// vdObject's UTM projection parameters. The target is the model datum in longitude and
        /// latitude.
        /// </summary>
        private double[] GetWGS84PointFromUTMInput()
        {
            double[] WGS84Point = new double[3];
            WGS84Point[0] = double.NaN;

            double[] SourcePoint = vdObject.SourceUTMPoint;
            string SourceDatumEpsg = cdRepository.CheckDatumID(vdObject.SourceUTMDatum);
            string TargetDatumEpsg = cdRepository.CheckDatumID(ModelDatum);

            if (IsValidPoint(SourcePoint) && SourceDatumEpsg.Length > 0)
            {
                TransformationParameters.TransformationParameters transP;
                transP = new TransformationParameters.TransformationParameters();
                string[] projectionparameters = vdObject.UTMProjectionParamsForCRS_sa();
                string sourceCRS = transP.CRSPCTrans(SourceDatumEpsg, "tmerc", projectionparameters);
                projectionparameters = new string[] { };
                string targetCRS = transP.CRSPCTrans(TargetDatumEpsg, "longlat", projectionparameters);
                if ((sourceCRS != null) && (targetCRS != null))
                {
                    Proj4Transformation.Proj4Transformation P4T = new Proj4Transformation.Proj4Transformation();
                    double[] TMercPoint = new double[3];
                    // For source arrays longer than three, elements 0, 1 and 3 are passed on and
                    // element 2 is skipped. Shorter arrays are passed as they are.
                    if (SourcePoint.Count() > 3)
                    {
                        TMercPoint[0] = SourcePoint[0];
                        TMercPoint[1] = SourcePoint[1];
                        TMercPoint[2] = SourcePoint[3];
                    }
                    else TMercPoint = SourcePoint;
                    WGS84Point = P4T.Transform(sourceCRS, TMercPoint, targetCRS);
                    if (WGS84Point.Length >= 3)
                    {
                        WGS84Point[2] = 0.0;
                    }
                }
            }
            return WGS84Point;

        }
        /// <summary>
        /// Converts RD coordinates with RDNapProjection instead of Proj4. Only a result list of
        /// exactly eleven entries is used; any other count leaves NaN in element 0.
        /// </summary>
        private double[] GetWGS84PointFromRDInput()
        {
            double[] WGS84Point = new double[3];
            WGS84Point[0] = double.NaN;

            List<string> WGS84 = new List<string>();
            RDNapProjection.RDNapProjection RDP = new RDNapProjection.RDNapProjection();
            System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            double[] SourcePoint = vdObject.SourceRDPoint;

            // The coordinates are turned into text with the current culture, and the height is
            // passed as "0.0".
            WGS84 = RDP.FromRDNapToWGS84((SourcePoint[0]).ToString(), (SourcePoint[1]).ToString(), "0.0");
            if (WGS84.Count() == 11)
            {
                // The decimal separator is taken from entry 8: a comma switches the parser to
                // comma, otherwise a dot is used. Entry 8 becomes element 0 and entry 7 becomes
                // element 1.
                if (WGS84[8].Contains(",")) provider.NumberDecimalSeparator = ",";
                WGS84Point[0] = Convert.ToDouble(WGS84[8], provider);
                WGS84Point[1] = Convert.ToDouble(WGS84[7], provider);
                WGS84Point[2] = 0.0;
            }
            return WGS84Point;

        }

        /// <summary>
        /// Looks up the model for the date and computes the values at the converted point. It
        /// returns true only when the calculation yields exactly fourteen numbers, which are copied
        /// in order into MagVarParameters.
        /// </summary>
        private bool GetWMMValues(double[] WGS84Point, DateTime inputDate)
        {
            bool done = false;
            GridService.GridService GS = new GridService.GridService();
            PCTransGeodetic.PCTransGeodetic pctGeo = new PCTransGeodetic.PCTransGeodetic();
            string[] WMMInfo = GS.GetWMMInfo(inputDate);
            // Entry 0 is the model key passed to GetWMMCOF. It must be non-empty and contain no
            // "<error>" marker; entry 1 is the model name and entry 2 the pole value.
            if (!string.IsNullOrEmpty(WMMInfo[0]) && !WMMInfo[0].Contains("<error>"))
            {
                vdObject.WMMModelName = WMMInfo[1];
                double[] COFvalues = GS.GetWMMCOF(WMMInfo[0]);
                string poleValue = WMMInfo[2];
                // Entry 2 is parsed with Convert.ToInt32, so it must hold an integer string or
                // this call throws.
                double[] magVarValues = pctGeo.WMMMagneticValues(COFvalues, inputDate, WGS84Point, Convert.ToInt32(poleValue));
                // On any other length the method returns false and the results stay NaN, as
                // CleanResult left them, although the model name has already been updated.
                if (magVarValues.Length == 14)
                {
                    vdObject.MagVarParameters.Declination = magVarValues[0];
                    vdObject.MagVarParameters.DeclinationRate = magVarValues[1];
                    vdObject.MagVarParameters.Inclination = magVarValues[2];
                    vdObject.MagVarParameters.InclinationRate = magVarValues[3];
                    vdObject.MagVarParameters.Total = magVarValues[4];
                    vdObject.MagVarParameters.TotalRate = magVarValues[5];
                    vdObject.MagVarParameters.Horizontal = magVarValues[6];
                    vdObject.MagVarParameters.HorizontalRate = magVarValues[7];
                    vdObject.MagVarParameters.X = magVarValues[8];
                    vdObject.MagVarParameters.XRate = magVarValues[9];
                    vdObject.MagVarParameters.Y = magVarValues[10];
                    vdObject.MagVarParameters.YRate = magVarValues[11];
                    vdObject.MagVarParameters.Z = magVarValues[12];
                    vdObject.MagVarParameters.ZRate = magVarValues[13];
                    done = true;
                }

            }
            return done;
        }
        #endregion no logging

        #region logging
        /// <summary>
        /// Chooses the generator for the active type. The generator's returned flag is ignored:
        /// callers decide only by whether the returned element has children, and if ActionIs
        /// matches no branch, null is returned.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            XElement BatchCode = null;
            if (ActionIs.Equals("MagVarGeo")) GenerateGeoInput(FilesToCreate, out BatchCode);
            else
                if (ActionIs.Equals("MagVarUTM")) GenerateUTMInput(FilesToCreate, out BatchCode);
            else
                    if (ActionIs.Equals("MagVarRD")) GenerateRDInput(FilesToCreate, out BatchCode);

            return BatchCode;
        }

        /// <summary>
        /// Builds a batch that maps geographic coordinates from the source datum to ModelDatum.
        /// With file input the feature set is built as a template. If the feature set is empty or
        /// the source datum is unknown, the bare feature set is returned instead of a batch.
        /// </summary>
        private bool GenerateGeoInput(int FilesToCreate, out XElement BatchCode)
        {
            PcxFeature start = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature target = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool trxHasValidInput = false;

            string epsgSrc = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
            string epsgTarget = cdRepository.CheckDatumID(ModelDatum);

            XElement featureset = CreateFeatureSet(IsInputWithFile());
            if (featureset.HasElements && epsgSrc.Length > 0)
            {
                start.CreateCoordinateReferenceSystem("longlat",
                    cdRepository.GetDatumString(epsgSrc), "PCTrans");

                target.CreateCoordinateReferenceSystem("longlat",
                    cdRepository.GetDatumString(epsgTarget), "PCTrans");

                trxHasValidInput = true;
            }

            if (trxHasValidInput)
            {
                XElement batchflags = new XElement("batchflags");
                batchflags.Add(new XElement("createFiles", FilesToCreate));
                // The transform code repeats the acronym index used by SetGeoInput; for a module
                // with Id 7 this gives 70, and the UTM and RD generators give 71 and 72.
                batchflags.Add(new XElement("trxCode", Module.Id * 10 + 0));
                batchflags.Add(new XElement("targetType", PcxFeature.SpecialType.geo));
                batchflags.Add(new XElement("targetUnit", PcxFeature.metricUnit.deg));

                XElement step = CreateStep(start, target, featureset, FilesToCreate);
                BatchCode = SetBatchInput(step, null, batchflags, Module.Name, null);
            }
            else
            {
                // Without a valid source CRS, the feature set is handed back as it is, whether it
                // is empty or not.
                BatchCode = featureset;
            }
            return trxHasValidInput;
        }
        /// <summary>
        /// Builds a batch from a transverse Mercator source CRS, extended with vdObject's UTM
        /// projection parameters, to longitude and latitude in ModelDatum. Both datums must resolve
        /// through CheckDatumID.
        /// </summary>
        private bool GenerateUTMInput(int FilesToCreate, out XElement BatchCode)
        {
            PcxFeature start = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature target = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool haveCS = false;

            XElement featureset = CreateFeatureSet(IsInputWithFile());
            if (featureset.HasElements)
            {
                double[] tmp = vdObject.SourceUTMPoint;
                // The value is changed in the array returned by SourceUTMPoint before the CRS is
                // built.
                if (tmp[3] == 1) // not used for height
                    tmp[3] = 0;
                string epsgSrc = cdRepository.CheckDatumID(vdObject.SourceUTMDatum);
                string epsgTrg = cdRepository.CheckDatumID(ModelDatum);

                if (epsgSrc.Length > 0 && epsgTrg.Length > 0)
                {
                    start.CreateCoordinateReferenceSystem("tmerc",
                        cdRepository.GetDatumString(epsgSrc), "PCTrans");
                    start.AddProj4ParamsToCRS(vdObject.UTMProjectionParamsForCRS());

                    target.CreateCoordinateReferenceSystem("longlat",
                       cdRepository.GetDatumString(epsgTrg), "PCTrans");
                    if (start != null && target != null) haveCS = true;
                }
            }

            if (haveCS)
            {
                XElement batchflags = new XElement("batchflags");
                batchflags.Add(new XElement("createFiles", FilesToCreate));
                batchflags.Add(new XElement("trxCode", Module.Id * 10 + 1));
                batchflags.Add(new XElement("targetType", PcxFeature.SpecialType.utm));
                batchflags.Add(new XElement("targetUnit", PcxFeature.metricUnit.m));

                XElement step = CreateStep(start, target, featureset, FilesToCreate);
                BatchCode = SetBatchInput(step, null, batchflags, Module.Name, null);
            }
            else
            {
                BatchCode = featureset;
            }

            return haveCS;
        }

        /// <summary>
        /// Builds a batch from an RD CRS, extended with vdObject's RD projection parameters, to
        /// longitude and latitude in ModelDatum. Both datums must resolve, otherwise the bare
        /// feature set is returned.
        /// </summary>
        private bool GenerateRDInput(int FilesToCreate, out XElement BatchCode)
        {
            PcxFeature start = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature target = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool haveCS = false;

            XElement featureset = CreateFeatureSet(IsInputWithFile());
            if (featureset.HasElements)
            {
                string epsgSrc = cdRepository.CheckDatumID(vdObject.SourceRDDatum);
                string epsgTrg = cdRepository.CheckDatumID(ModelDatum);

                if (epsgSrc.Length > 0 && epsgTrg.Length > 0)
                {
                    // Both features are created again here before their CRS is set; the instances
                    // made at the top are then no longer used.
                    start = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                    start.CreateCoordinateReferenceSystem("rdnap",
                         cdRepository.GetDatumString(epsgSrc), "PCTrans");
                    start.AddProj4ParamsToCRS(vdObject.RDProjectionParamsForCRS());

                    target = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                    target.CreateCoordinateReferenceSystem("longlat",
                        cdRepository.GetDatumString(epsgTrg), "PCTrans");
                    haveCS = true;
                }
            }

            if (haveCS)
            {
                XElement batchflags = new XElement("batchflags");
                batchflags.Add(new XElement("createFiles", FilesToCreate));
                batchflags.Add(new XElement("trxCode", Module.Id * 10 + 2));
                batchflags.Add(new XElement("targetType", PcxFeature.SpecialType.rdnap));
                batchflags.Add(new XElement("targetUnit", PcxFeature.metricUnit.m));

                XElement step = CreateStep(start, target, featureset, FilesToCreate);
                BatchCode = SetBatchInput(step, null, batchflags, Module.Name, null);
            }
            else
            {
                BatchCode = featureset;
            }

            return haveCS;
        }

        #endregion logging

        #endregion privateMethods
    }//end of MagneticVariation

}//end of namespace
