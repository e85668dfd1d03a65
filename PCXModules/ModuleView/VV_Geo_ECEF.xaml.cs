/*
 * Drives a screen that converts one point between geographic coordinates (latitude, longitude and
 * height above the ellipsoid) and Earth-centred ECEF coordinates, with the direction taken from
 * the module's first acronym. The constructor builds a source panel with a menu, an optional POI
 * picker and an input field, an empty middle panel, and a destination panel with a menu and a
 * read-only result field, then wires their events. vdObject is the shared model: UpdateParams
 * copies the field values into it before each action, and UpdateView copies it back into the
 * fields. Compute either transforms directly through Proj4 or packs the point and both CRS
 * definitions into batch XML, whose reply later comes back through SetBatchResult.
 */
using PCXLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using PCXUserControls;
using PCXFeature;
using GeneralControls;
using GeneralUserControls.NotificationCentre;
using Proj4Transformation;
namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for VV_Geo_ECEF.xaml
    /// </summary>
    public partial class VV_Geo_ECEF : BaseScreen
    {
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        /// <summary>
        /// Shared model holding the source and destination points and datums for both directions;
        /// the code reads and writes the pair that matches ActionIs.
        /// </summary>
        private PCXModules.ModuleData.vdECEFTransformation vdObject;
        /// <summary>
        /// Records which side asked for a new datum: 1 for the source field (set by
        /// bp1_ChangeDatum) and 3 for the destination (set by bp3_ChangeDatum). SetDatum sends the
        /// datum to the source field only on 1, so the default 0 goes to the destination.
        /// </summary>
        private int SetDatumForPanelX;
        /// <summary>
        /// Set to 1 when a source field's clipboard action fires; SetPointFromClipBoard pastes into
        /// the source field only while it is 1.
        /// </summary>
        private int PasteForPointX;
        private module Module;
        /// <summary>
        /// Direction key from Module.Acronym(0), compared against "GeoToEcef", "EcefToGeo" and, in
        /// some helpers, "EcefToEcef". It decides the field types, which vdObject members are used
        /// and which CRS types are emitted.
        /// </summary>
        private string ActionIs;

        /// <summary>
        /// Raised by bp1_ChangeDatum and bp3_ChangeDatum after SetDatumForPanelX is set, so that a
        /// following SetDatum call reaches the field that asked.
        /// </summary>
        public event EventHandler ChangeDatum;

        #region constructor and panel creation
        /// <summary>
        /// Stores the collaborators before InitializeScreen, because building the panels reads
        /// UserSettings, KnownPOIDB and vdObject; rendering the panels is deferred to the Loaded
        /// event.
        /// </summary>
        public VV_Geo_ECEF(PCXModules.ModuleData.vdECEFTransformation VD, module moduleInfo,
                                PCXDataLayer.InfraProcessing pdl,
                                PCXLibrary.Defaults userPrefs,
                                DatumLibrary CDRepository,
                                PCXLibrary.POI.KnownDBHandler PoiDBs,
                                GeoCoordinate CBGeoPoint,
                                ECEFCoordinate CBXYZPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            // Must be set before InitializeScreen, whose branches all depend on it.
            ActionIs = Module.Acronym(0);

            // CBGeoPoint and CBXYZPoint only decide whether the source field offers paste: the
            // geographic one in GeoToEcef, the ECEF one in EcefToGeo.
            InitializeScreen(CBGeoPoint, CBXYZPoint);
            this.Loaded += new RoutedEventHandler(VV_Geo_ECEF_Loaded);
        }

        /// <summary>
        /// A clipboard point is applied only after a source clipboard action has set
        /// PasteForPointX; otherwise it is ignored.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if (PasteForPointX == 1)
                SrcField.Point = PointFromCB;
        }

        /// <summary>
        /// Applies a datum chosen elsewhere to the field that requested it. It then captures both
        /// fields into vdObject and calls SrcField_DataChanged with a non-null argument, which
        /// clears the old result and refreshes the destination field, since a result computed under
        /// the previous datum no longer matches.
        /// </summary>
        public override void SetDatum(string datumID) 
        {
            if (SetDatumForPanelX == 1)
                SrcField.ChangeDatum(datumID);
            else
                DstField.ChangeDatum(datumID);

            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }
        /// <summary>
        /// The changed flag is not used; the list is always rebuilt for DBName.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the batch reply. On error the message is shown; a reply carrying features copies
        /// a point into the destination; a reply without features only announces any batch or
        /// feature file it created.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult bResult = new batchResult(batchResult);
                if (!bResult.IsError())
                {
                    if (bResult.IsFeature())
                    {
                        string comment = string.Empty;

                        if (bResult.HasOneFeature())
                        {
                            // Only the first feature element of each featureset is read, because f
                            // stays 0 until then. With several featuresets, the last one processed
                            // wins.
                            foreach (XElement fset in bResult.featureSet())
                            {
                                int f = 0;
                                foreach (XElement f1 in fset.Elements("feature"))
                                {
                                    if (f == 0)
                                    {
                                        FeatureXML.Entiteiten.Point SrcPoint = new FeatureXML.Entiteiten.Point(bResult.pointA(f1), bResult.special(f1));
                                        // The point becomes a plain array and goes to the
                                        // geographic destination for EcefToGeo and to the ECEF
                                        // destination for every other action.
                                        double[] p = SrcPoint.PointInArray();
                                        if (ActionIs.Equals("EcefToGeo"))
                                            vdObject.DestinationGeoPoint = p;
                                        else
                                            vdObject.DestinationECEFPoint = p;
                                        f++;
                                    }
                                }
                            }
                            // A single-feature reply is described as logged; any other feature
                            // reply is reported as a finished batch.
                            comment = "Action Logged in session file.";
                        }
                        else
                            comment = "Batch process done.";

                        // dstOnly keeps the source field as the user left it while the new result
                        // is shown.
                        UpdateView(true);
                        notify("Batch", "", comment, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (bResult.IsBatchFile())
                            notify("Batch", bResult.BatchFile(), "create file", NotificationDisplay.severity.information);
                        if ( bResult.IsFeatureFile() )
                            notify("Batch", bResult.FeatureFile(), "create file", NotificationDisplay.severity.information);
                    }
                }
                else
                    notify("Batch", bResult.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
            }
            catch (Exception ex) { notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error); }
        }

        /// <summary>
        /// Syncs the fields into vdObject before exposing it, so callers see what is on screen.
        /// </summary>
        public override void GetViewDataObject() {
            UpdateParams();
            ViewDataObject = vdObject;
        }
        public override PCXLibrary.DataFormat GetIODataFormat() { return UserSettings.IO_format; }
        public override void SetIODataFormat(PCXLibrary.DataFormat DF) { UserSettings.IO_format = DF; }
        /// <summary>
        /// With template true, the source feature is written even if its point is not valid, giving
        /// a schema example; otherwise the featureset may be empty.
        /// </summary>
        public override void GetModuleInputSchema(bool template) 
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// Uses the same batch path as compute, but FilesToCreate is passed into the batchflags. An
        /// element-less result from CreateBatchContent means there is no usable input, and a start
        /// error is reported instead.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate) 
        {
            UpdateParams();
            XElement fset = CreateBatchContent(FilesToCreate);
            if (fset.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(fset, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }

        /// <summary>
        /// Panels are built in the constructor but rendered only once the screen is loaded; bp1 and
        /// bp3 receive the current input and output file names.
        /// </summary>
        private void VV_Geo_ECEF_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(GeoCoordinate CBGeoPoint, ECEFCoordinate CBXYZPoint)
        {
            // Clears any input or output file before the panels are built.
            FileWithInputData = null;
            FileForOutputData = null;
            
            // spt is true when at least one POI database exists, which also decides whether the
            // POI picker is added to bp1. ast is what AllowStore reports for the active store and
            // user. Both flags go to both menu panels.
            bool spt = KnownPOIDB.DBNames().Count() > 0;
            bool ast = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(spt, ast);
            SrcPanel.SetDefaultBP1();

            // Holds -1 when no batch data is attached; it is passed to AddReadFile together with a
            // per-direction number (3 for GeoToEcef, 2 for EcefToGeo).
            int B_BatchFileTypeNr = BatchData != null ? BatchData.GetTypeNr() : -1;

            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += new EventHandler(SetInputFlatFile);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(),
                                          KnownPOIDB.activeStore,
                                          "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);


            ActionHeader = Module.Name;
            // Each branch fills empty datums in vdObject from the user defaults. It then builds a
            // source field that accepts input and a read-only destination field of the other
            // coordinate type; the geographic field gets hemisphere settings and height.
            if (ActionIs.Equals("GeoToEcef"))
            {
                SrcPanel.AddReadFile(B_BatchFileTypeNr, 3);

                if (string.IsNullOrEmpty(vdObject.SourceGeoDatum))
                    vdObject.SourceGeoDatum = UserSettings.SrcDatum;
                if (string.IsNullOrEmpty(vdObject.DestinationECEFDatum))
                    vdObject.DestinationECEFDatum = UserSettings.DstDatum;

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.geo;

                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());

                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above ellipsoid");

                SrcField.EnableInput = true;
                // Paste is offered only when a geographic clipboard point was passed in.
                SrcField.SetPaste(CBGeoPoint == null ? false : true);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);
                SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.ecef;
                DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstField.EnableHeight = false;
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstXYZField_CBpointAction);
                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                // The settings tab index differs per direction: 9 here and 6 for EcefToGeo.
                SettingsTabToUse = 9;
            }
            else if (ActionIs.Equals("EcefToGeo") )
            {
                SrcPanel.AddReadFile(B_BatchFileTypeNr, 2);

                if (string.IsNullOrEmpty(vdObject.SourceECEFDatum))
                    vdObject.SourceECEFDatum = UserSettings.SrcDatum;
                if (string.IsNullOrEmpty(vdObject.DestinationGeoDatum))
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.ecef;
                SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBXYZPoint == null ? false : true);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcXYZField_CBpointAction);
                SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);
                
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.geo;

                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());

                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above ellipsoid");

                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);
                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                SettingsTabToUse = 6;
            }
            bp1 = new BasePanel1(SrcPanel);
         
            // The POI picker sits above the source field and is added only when a POI database
            // exists.
            if (spt) { bp1.AddPanelElement(PoiPanel); }
            
            bp1.AddPanelElement(SrcField);


            bp2 = new BasePanel2(null);

            DstPanel = new MenuPanel(spt, ast);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // Store-to-file is marked according to whether the batch data has an output file, and
            // is false when there is no batch data.
            bool wasReadAble = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(wasReadAble);
            DstPanel.AddPOIExportFile();

            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);
            
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);

            // Loads the POI list for the active store, then fills both fields from vdObject, so a
            // reopened screen shows the saved points.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            // Attached only after the initial UpdateView, so filling the fields there is not
            // handled by SrcField_DataChanged.
            SrcField.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // Compute requests from the base screen run VV_Geo_ECEF_StartCompute.
            StartCompute += new EventHandler(VV_Geo_ECEF_StartCompute);
        }

        /// <summary>
        /// Any source edit (non-null argument) invalidates the destination: the stored result is
        /// cleared and only the destination field is redrawn, leaving the user's input untouched.
        /// </summary>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                CleanResult();
                UpdateView(true);
            }
        }


        /// <summary>
        /// Empty or null names are ignored. Otherwise the name becomes the input store and the POI
        /// query is set to the source's point geometry: geo_POINT for GeoToEcef, ecef_POINT for
        /// EcefToGeo. For any other action, the previous selection is kept and re-sent to the
        /// picker.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (ActionIs.Equals("GeoToEcef"))
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                else if (ActionIs.Equals("EcefToGeo"))
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("ecef_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }
        #endregion

        #region BP1 panel functions
        /// <summary>
        /// Captures the fields, picks the source datum matching the direction, and stores the
        /// source point as a feature in PoiInput1Store. BP1_ToFeature returns null for an invalid
        /// point, which is reported as an error instead.
        /// </summary>
        void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            string datum = ActionIs.Equals("GeoToEcef") ? vdObject.SourceGeoDatum : vdObject.SourceECEFDatum;

            PcxFeature F1 = BP1_ToFeature();
            if (F1 != null)
                StoreFeatureToDB(F1, datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Geo to ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Works like storing, but updates the feature in PoiInput1Store rather than adding one.
        /// </summary>
        void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            string datum = ActionIs.Equals("GeoToEcef") ? vdObject.SourceGeoDatum : vdObject.SourceECEFDatum;
            PcxFeature F1 = BP1_ToFeature();
            if (F1 != null)
                UpdateFeature(F1, datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Geo ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Filters the input store by the geometry type of the source side.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            string geometry = ActionIs.Equals("GeoToEcef") ? "geo_POINT" : "ecef_POINT";
            FilterFeature(PoiInput1Store, geometry);
        }

        /// <summary>
        /// Enables paste and sets PasteForPointX to 1, so a later SetPointFromClipBoard lands in
        /// the source field.
        /// </summary>
        void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }
        /// <summary>
        /// ECEF counterpart of SrcGeoField_CBpointAction, with the same effect.
        /// </summary>
        void SrcXYZField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }
        /// <summary>
        /// Fields are captured first so the vdObject snapshot is current. The first added item's
        /// text is the key for the feature, whose point becomes the source point, and a full
        /// UpdateView shows it in the source field. An event with no added items changes nothing.
        /// </summary>
        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl P1 = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), "").FeatureGeo, UserSettings);
                if (ActionIs.Equals("GeoToEcef"))
                    vdObject.SourceGeoPointObject = P1.Point();
                else    
                    vdObject.SourceECEFPointObject = P1.Point();
                UpdateView();
            }
        }

        /// <summary>
        /// Switching the POI database reloads the list for the first newly selected name.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                RefreshPoiList(e.AddedItems[0].ToString());
        }

        /// <summary>
        /// Captures the fields so vdObject holds the current input, then marks the source side as
        /// awaiting a datum before raising ChangeDatum.
        /// </summary>
        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Returns the source point as a feature of the source type (geo in degrees, ecef in
        /// metres), or null. With template true the point is used even if invalid, so a template
        /// always gets a feature; otherwise IsValidPoint must pass.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool b = true;
            PcxFeature P1 = null;

            if (template)
            {
                if (template == b)
                {
                    if (ActionIs.Equals("GeoToEcef"))
                    {
                        P1 = new PcxFeature(PcxFeature.SpecialType.geo);
                        P1.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        P1 = new PcxFeature(PcxFeature.SpecialType.ecef);
                        P1.CreatePointFeature(vdObject.SourceECEFPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else
            {
                if (ActionIs.Equals("GeoToEcef"))
                {
                    if (IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        P1 = new PcxFeature(PcxFeature.SpecialType.geo);
                        P1.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceECEFPoint))
                    {
                        P1 = new PcxFeature(PcxFeature.SpecialType.ecef);
                        P1.CreatePointFeature(vdObject.SourceECEFPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            return P1;
        }

        /// <summary>
        /// Wraps the source feature in a featureset element. The set is empty when BP1_ToFeature
        /// returns null, which callers test through HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement fset = new XElement("featureset");
            PcxFeature F1 = BP1_ToFeature(template);
            if (F1 != null)
                fset.Add(F1.Feature());
            return fset;
        }
        #endregion
        #region BP3 Panel Functions
        /// <summary>
        /// Stores the result point with the destination datum. It writes to PoiInput1Store, the
        /// same store the input POIs come from, and tags the source with PoiSourceOpt2.
        /// </summary>
        void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            string datum = ActionIs.Equals("EcefToGeo") ? vdObject.DestinationGeoDatum : vdObject.DestinationECEFDatum;
            PcxFeature F1 = BP3_ToFeature();
            if (F1 != null)
                StoreFeatureToDB(F1, datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("Geo ECEF", " ", "No proper output value", NotificationDisplay.severity.error);
        }
        /// <summary>
        /// Updates the result feature in PoiInput1Store using the destination datum.
        /// </summary>
        void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            string datum = ActionIs.Equals("EcefToGeo") ? vdObject.DestinationGeoDatum : vdObject.DestinationECEFDatum;
            PcxFeature F1 = BP3_ToFeature();
            if (F1 != null)
                UpdateFeature(F1, datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("Geo ECEF", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Destination clipboard handlers only enable paste and copy the point. PasteForPointX is
        /// left unchanged, and SetPointFromClipBoard writes only into the source field.
        /// </summary>
        void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            DstField.SetPaste(true);
            CopyPastePoint(e);
        }
        void DstXYZField_CBpointAction(object sender, CBAttrib e)
        {
            DstField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// Marks the destination side (3) as awaiting a datum, so SetDatum routes the new datum to
        /// DstField.
        /// </summary>
        void bp3_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 3;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Returns the result as a feature: geographic in degrees for EcefToGeo, ECEF in metres
        /// otherwise. It is null unless IsValidPoint accepts the point.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature P1 = null;
            if (ActionIs.Equals("EcefToGeo"))
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    P1 = new PcxFeature(PcxFeature.SpecialType.geo);
                    P1.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationECEFPoint))
                {
                    P1 = new PcxFeature(PcxFeature.SpecialType.ecef);
                    P1.CreatePointFeature(vdObject.DestinationECEFPoint, PcxFeature.metricUnit.m, false);
                }
            }
            return P1;
        }
        #endregion

        #region support functions
        /// <summary>
        /// Copies both field points into the vdObject slots of the current direction; for any
        /// action other than GeoToEcef and EcefToGeo nothing is copied. It runs at the start of
        /// most handlers so vdObject matches the screen.
        /// </summary>
        private void UpdateParams()
        {
            if (ActionIs.Equals("GeoToEcef"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationECEFPointObject = DstField.Point;
            }
            else
            {
                bool SrcPointIsEcef = ActionIs.Equals("EcefToGeo");
                if (SrcPointIsEcef)
                {
                    vdObject.SourceECEFPointObject = SrcField.Point;
                    vdObject.DestinationGeoPointObject = DstField.Point;
                }
            }
        }

        /// <summary>
        /// Reverse of UpdateParams: writes vdObject points into the fields and also handles
        /// EcefToEcef. dstOnly skips the source field so typed input is not overwritten, for
        /// example after a result arrives.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (ActionIs.Equals("GeoToEcef"))
            {
                if (!dstOnly)
                    SrcField.Point = vdObject.SourceGeoPointObject;
                DstField.Point = vdObject.DestinationECEFPointObject;
            }
            else if (ActionIs.Equals("EcefToGeo")) 
            {
                if (!dstOnly)
                    SrcField.Point = vdObject.SourceECEFPointObject;
                DstField.Point = vdObject.DestinationGeoPointObject;
            }
            else if (ActionIs.Equals("EcefToEcef"))
            {
                if (!dstOnly)
                    SrcField.Point = vdObject.SourceECEFPointObject;                
                DstField.Point = vdObject.DestinationECEFPointObject;
            }
        }

        /// <summary>
        /// Clears the result slot for the direction: geographic for EcefToGeo, ECEF for every other
        /// action, including EcefToEcef.
        /// </summary>
        private void CleanResult()
        {
            if (ActionIs.Equals("EcefToGeo"))
                vdObject.DestinationGeoPointClean();
            else
                vdObject.DestinationECEFPointClean();
        }

        /// <summary>
        /// Returns the source point from vdObject for the direction; an unknown action gives three
        /// NaNs instead of null.
        /// </summary>
        private double[] GetSourcePoint()
        {
            if (ActionIs.Equals("GeoToEcef"))
            {
                return vdObject.SourceGeoPoint;
            }
            else if (ActionIs.Equals("EcefToGeo") || ActionIs.Equals("EcefToEcef"))
            {
                return vdObject.SourceECEFPoint;
            }
            else
            {
                return new double[] { double.NaN, double.NaN, double.NaN };
            }
        }
        #endregion

        #region calculation
        /// <summary>
        /// Captures the input and clears the old result. It takes the batch path when calculation
        /// logging is on or the input comes from a file, and the direct path otherwise. Wait
        /// brackets the work, and the file input selection is reset afterwards on both paths.
        /// </summary>
        void VV_Geo_ECEF_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);
            if (UserSettings.LogCalculations  || IsInputWithFile() )
            {
                // When POI export is requested, the selection is prepared before the batch content
                // is built.
                if (ExportPoi)
                    CreateExportPoiSelection();
                    
                XElement fset = CreateBatchContent();
                if (fset.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(fset, UserSettings.IO_format);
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

        /// <summary>
        /// Transforms the single source point in-process. CheckDatumID turns each stored datum into
        /// an ID (an empty ID counts as unusable), CRSPCTrans builds a projection definition from
        /// the ID and type, and Proj4 transforms the point from the first definition to the second.
        /// For GeoToEcef, the source is read as longlat with the source datum and written as ecef
        /// with the destination datum. Any missing piece leaves CalcDone false and reports an
        /// error.
        /// </summary>
        private void NoLogCalculation()
        {
            bool CalcDone = false;
            
            double[] p1 = GetSourcePoint();
            if (IsValidPoint(p1))
            {
                string s1 = string.Empty;
                string s2 = string.Empty;
                string t1 = string.Empty;
                string t2 = string.Empty;

                // EcefToEcef has no case here, so s1 stays empty and the direct path reports an
                // error for it.
                switch (ActionIs)
                {
                    case "GeoToEcef":
                        s1 = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        s2 = cdRepository.CheckDatumID(vdObject.DestinationECEFDatum);
                        t1 = "longlat";
                        t2 = "ecef";
                        break;
                    case "EcefToGeo":
                        s1 = cdRepository.CheckDatumID(vdObject.SourceECEFDatum);
                        s2 = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                        t1 = "ecef";
                        t2 = "longlat";
                        break;
                }

                if (s1.Length > 0 && s2.Length > 0) {
                    TransformationParameters.TransformationParameters params1 = new TransformationParameters.TransformationParameters();
                    Proj4Transformation.Proj4Transformation proj4Trans = new Proj4Transformation.Proj4Transformation();
                    // An empty workflow is passed to both CRSPCTrans calls.
                    string[] workflow = new string[] {  };

                    string t_proj1 = params1.CRSPCTrans(s1, t1, workflow);
                    string t_proj2 = params1.CRSPCTrans(s2, t2, workflow);
                    // A null definition means the datum could not be turned into a projection, so
                    // no transform is attempted.
                    if ( t_proj1 != null && t_proj2 != null ) {
                        double[] p2 = proj4Trans.Transform(t_proj1, p1, t_proj2);

                        // The result goes to the geographic slot only for EcefToGeo and to the
                        // ECEF slot otherwise, matching CleanResult and UpdateView.
                        if (ActionIs.Equals("EcefToGeo"))
                            vdObject.DestinationGeoPoint = p2;
                        else
                            vdObject.DestinationECEFPoint = p2;
                        CalcDone = true;
                    }
                }
            }
            if (CalcDone)
                UpdateView(true);
            else
                notify("Geo ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        // called before work or when creating template
        XElement CreateBatchContent(int FilesToCreate = 0)
        {
            // s1 and u1 describe the target coordinates written into batchflags. They default to
            // geographic degrees, and each case sets them to the destination type; for example,
            // GeoToEcef gives ecef in metres.
            PcxFeature.SpecialType s1 = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit u1 = PcxFeature.metricUnit.deg;

            PcxFeature area1 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature area2 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool dontCreateBatchFile = false;

            // When the input comes from a file, the template feature is used, so an invalid
            // on-screen point does not block the batch.
            XElement input = CreateFeatureSet(IsInputWithFile());
            if (input.HasElements)
            {
                string src0 = string.Empty;
                string dst0 = string.Empty;
                string t1 = string.Empty;
                string t2 = string.Empty;

                // Unlike the direct path, this switch supports EcefToEcef, using ECEF datums on
                // both sides.
                switch (ActionIs)
                {
                    case "GeoToEcef":
                        src0 = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        dst0 = cdRepository.CheckDatumID(vdObject.DestinationECEFDatum);
                        t1 = "longlat";
                        t2 = "ecef";
                        s1 = PcxFeature.SpecialType.ecef;
                        u1 = PcxFeature.metricUnit.m;
                        break;
                    case "EcefToGeo":
                        src0 = cdRepository.CheckDatumID(vdObject.SourceECEFDatum);
                        dst0 = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                        t1 = "ecef";
                        t2 = "longlat";
                        s1 = PcxFeature.SpecialType.geo;
                        u1 = PcxFeature.metricUnit.deg;
                        break;
                    case "EcefToEcef":
                        src0 = cdRepository.CheckDatumID(vdObject.SourceECEFDatum);
                        dst0 = cdRepository.CheckDatumID(vdObject.DestinationECEFDatum);
                        t1 = "ecef";
                        t2 = "ecef";
                        s1 = PcxFeature.SpecialType.ecef;
                        u1 = PcxFeature.metricUnit.m;
                        break;
                }

                if (src0.Length > 0 && dst0.Length > 0) {
                    area1.CreateCoordinateReferenceSystem(t1, cdRepository.GetDatumString(src0), "PCTrans");
                    area2.CreateCoordinateReferenceSystem(t2, cdRepository.GetDatumString(dst0), "PCTrans");
                    // Set to true only here, once both CRS features are built; only then is a
                    // batch step created.
                    dontCreateBatchFile = true;
                }
            }
            // The batch input wraps one step from area1 to area2 over the input featureset, plus
            // flags carrying the file count, module Id, target type and unit. Without resolvable
            // datums or input, the bare featureset is returned, and callers start a batch only if
            // it has elements.
            if (dontCreateBatchFile)
            {
                XElement batchFlags = new XElement("batchflags");
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                batchFlags.Add(new XElement("trxCode", Module.Id));
                batchFlags.Add(new XElement("targetType", s1));
                batchFlags.Add(new XElement("targetUnit", u1));
                XElement step = CreateStep(area1, area2, input, FilesToCreate);
                return SetBatchInput(step, null, batchFlags, Module.Name);
            }
            else
                return input;
        }
        #endregion

    }
}
