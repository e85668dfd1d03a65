/*
 * Converts a single point between geodetic coordinates and chart projection coordinates (gnomonic,
 * Lambert, Mercator or stereographic). The module acronym read at construction fixes both the
 * direction and the projection. InitializeScreen builds three panels: source input with POI list
 * (bp1), projection parameters (bp2) and destination output (bp3), and wires their events.
 * vdObject is the shared state: UpdateParams copies the fields into it, UpdateView copies it back,
 * and CleanResult invalidates the outputs when an input changes. StartCompute either computes
 * directly through Proj4 in NoLogCalculation or builds batch XML via CreateBatchContent, whose
 * result later returns through SetBatchResult.
 */
using FeatureXML.Entiteiten;
using GeneralControls;
using GeneralUserControls;
using NotificationCentre = GeneralUserControls.NotificationCentre;
using PCXFeature;
using PCXUserControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using TransformationParameters;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for VV_ChartProjection.xaml
    /// </summary>
    public partial class VV_ChartProjection : BaseScreen
    {
        /// <summary>
        /// Panel containers handed to the base screen at the end of InitializeScreen and rendered
        /// only in the Loaded handler.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private PCXUserControls.MenuPanel SrcPanel;
        private PCXUserControls.KnownPLCPanel PoiPanel;
        private PCXUserControls.Coordinator SrcField;
        /// <summary>
        /// Second geodetic source point; it is fully configured and added to bp1 only for
        /// "GeoToMer", where it feeds the A-B distance, but it is created in every mode.
        /// </summary>
        private PCXUserControls.Coordinator SrcFieldB;
        /// <summary>
        /// Shows DistanceAB; it starts as NaN and is placed in bp3 only for "GeoToMer".
        /// </summary>
        private PCXUserControls.NumBase Distance;
        private PCXUserControls.BaseProjectionPanel ChartProjectionParameters;
        private PCXUserControls.MenuPanel DstPanel;
        private PCXUserControls.Coordinator DstField;
        private PCXUserControls.MCSFpanel McSfPanel;
        private PCXModules.ModuleData.vdChartProjection vdObject;
        /// <summary>
        /// Records which panel raised the last datum request: 1 for bp1, 2 for bp3, and 0 before
        /// any request, which SetDatum treats like bp3.
        /// </summary>
        private int SetDatumForPanelX;
        private PCXLibrary.module Module;
        /// <summary>
        /// Module acronym such as "GeoToLam" or "LamToGeo"; it selects the branch in every switch
        /// below and is set only in the constructor.
        /// </summary>
        private string ActionIs;
        /// <summary>
        /// Cached FromGeoToXyz result; it stays valid because ActionIs never changes after
        /// construction.
        /// </summary>
        private bool fromGeoToxyz;

        public VV_ChartProjection(PCXModules.ModuleData.vdChartProjection VD,
            PCXLibrary.module moduleInfo,
            PCXDataLayer.InfraProcessing pdl,
            PCXLibrary.Defaults userPrefs,
            PCXLibrary.DatumLibrary CDRepository,
            PCXLibrary.POI.KnownDBHandler PoiDBs,
            PCXUserControls.GeoCoordinate CBGeoPoint,
            PCXUserControls.XYZCoordinate CBXYZPoint)
        {
            // The arguments are stored before InitializeScreen runs because that method reads
            // UserSettings, KnownPOIDB, cdRepository and Module.
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            // ActionIs must be set before InitializeScreen, which evaluates FromGeoToXyz and the
            // projection switches from it.
            ActionIs = Module.Acronym(0);
            InitializeScreen(CBGeoPoint, CBXYZPoint);
            // Panel rendering waits for Loaded, so it runs after InitializeScreen has cleared the
            // input and output file references.
            this.Loaded += VV_ChartProjection_Loaded;
        }

        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // The pasted point goes only into the source field; vdObject picks it up on the next
            // UpdateParams.
            SrcField.Point = PointFromCB;
        }

        public override void SetDatum(string datumID)
        {
            // A value of 1 means bp1 asked, so both source fields take the datum and point B stays
            // on the same datum as point A; any other value updates only the destination field.
            if (SetDatumForPanelX == 1)
            {
                SrcField.ChangeDatum(datumID);
                SrcFieldB.ChangeDatum(datumID);
            }
            else
            {
                DstField.ChangeDatum(datumID);
            }
            // Copies the re-datumed fields into vdObject so the following handler works on the new
            // datum.
            UpdateParams();
            // A non-null ChangedDataType passes the handler's null check, so the old result is
            // cleared and the destination view is refreshed.
            SrcField_DataChanged(this, new ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // Parses the returned batch string; a parse failure throws and ends up in the
                // catch below as an error notification.
                batchResult BR = new batchResult(batchResult);
                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        string logMessage = string.Empty;
                        // Only a single-feature result is written back into vdObject; a larger
                        // batch just reports completion.
                        if (BR.HasOneFeature())
                        {
                            List<XElement> feature_set = BR.featureSet();
                            foreach (XElement FS in feature_set)
                            {
                                // The counter is reset for each featureSet element, so only the
                                // first feature of each set is used, and with several sets the
                                // last one wins.
                                int featureCounter = 0;
                                //          Document/Placemark[0]/featureSet/feature[0]=great transformed point result set.
                                IEnumerable<XElement> featureObs = FS.Elements("feature");
                                foreach (XElement feature in featureObs)
                                {
                                    if (featureCounter == 0)
                                    {
                                        // Builds a point from the feature's coordinates and
                                        // special value so it can be flattened into an array.
                                        FeatureXML.Entiteiten.Point PF = new FeatureXML.Entiteiten.Point(BR.pointA(feature), BR.special(feature));
                                        double[] p = PF.PointInArray();
                                        // Projected results come back in meters and are converted
                                        // to the user's MapXY display unit; geodetic results are
                                        // stored as returned.
                                        if (FromGeoToXyz)
                                        {
                                            Converter.MapXYConverter XY = new Converter.MapXYConverter(UserSettings.MapXY);
                                            vdObject.DestinationXYZPoint = XY.MeterToDisplay(p);
                                        }
                                        else
                                        {
                                            vdObject.DestinationGeoPoint = p;
                                        }
                                        ++featureCounter;
                                    }
                                }
                            }
                            logMessage = "Action Logged in session file.";
                        }
                        else
                        {
                            logMessage = "Batch process done.";
                        }
                        // Refreshes only the destination side, leaving the user's source input
                        // untouched.
                        UpdateView(true);
                        notify("Batch", "", logMessage, NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // Non-feature results announce created files; a result can report both a
                        // batch file and a feature file.
                        if (BR.IsBatchFile())
                        {
                            notify("Batch", BR.BatchFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }
                        if (BR.IsFeatureFile())
                        {
                            notify("Batch", BR.FeatureFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", BR.BatchError(), "Error in Batch", NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (System.Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Syncs the fields into vdObject first so the caller gets current input values.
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

        public override void GetModuleInputSchema(bool template)
        {
            // The schema is the featureset XML, built from a template point when template is true.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            // Syncs first so the batch is built from what is on screen.
            UpdateParams();
            XElement BatchContent = CreateBatchContent(FilesToCreate);
            // CreateBatchContent returns an empty featureset element when no point feature could
            // be built, and that case goes to the error branch.
            if (BatchContent.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(BatchContent, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }
#region events
        /// <summary>
        /// Raised by bp1_ChangeDatum and bp3_ChangeDatum with this screen as sender; nothing
        /// happens if there is no subscriber.
        /// </summary>
        public event System.EventHandler ChangeDatum;
        // Loaded Event
        private void VV_ChartProjection_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData); //basecontrols for input
            bp2.RenderPanel(); //basecontrols for projection
            bp3.RenderPanel(FileWithInputData, FileForOutputData); //basecontrols for output
        }
#endregion

#region AdditionalProperties

        /// <summary>
        /// True only for the four acronyms that start from geodetic input. For example, "GeoToLam"
        /// gives true, while "LamToGeo" or any unlisted acronym gives false.
        /// </summary>
        private bool FromGeoToXyz
        {
            get
            {
                bool result = false;
                if ((ActionIs.Equals("GeoToGno")) ||
                    (ActionIs.Equals("GeoToLam")) ||
                    (ActionIs.Equals("GeoToMer")) ||
                    (ActionIs.Equals("GeoToStereo")))
                {
                    result = true;
                }
                return result;
            }
        }
#endregion

#region Methods
        void InitializeScreen(PCXUserControls.GeoCoordinate CBGeoPoint, PCXUserControls.XYZCoordinate CBXYZPoint)
        {
            // Cached once here because the branches below and most later methods depend on the
            // direction.
            fromGeoToxyz = FromGeoToXyz;
            FileWithInputData = null;
            FileForOutputData = null;

            // init BP1
            bool poiDBsAvailable = KnownPOIDB.DBNames().Count() > 0;
            bool allowSource = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel = new PCXUserControls.MenuPanel(poiDBsAvailable, allowSource);
            SrcPanel.SetDefaultBP1();
            // Without batch data the read-file option gets type number -1.
            int batchTypeNr = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(batchTypeNr, 3);
            SrcPanel.FilterPOI += new System.EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new System.EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new System.EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += new System.EventHandler(SetInputFlatFile);
            SrcPanel.ReadXmlFile += new System.EventHandler(SetInputXmlFile);
            PoiPanel = new PCXUserControls.KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);
            McSfPanel = new PCXUserControls.MCSFpanel();
            McSfPanel.SetAccuracy("5");

            if (fromGeoToxyz)
            {
                // Defaults apply only when vdObject has no datum yet, so datums carried in the
                // data object survive; source A and B datums are set together.
                if (string.IsNullOrEmpty(vdObject.SourceGeoDatum))
                {
                    vdObject.SourceGeoDatum = UserSettings.SrcDatum;
                    vdObject.SourceGeoBDatum = UserSettings.SrcDatum;
                }
                if (string.IsNullOrEmpty(vdObject.DestinationXYZDatum))
                {
                    vdObject.DestinationXYZDatum = UserSettings.DstDatum;
                }
                // configure bp1 to Source Geo Point
                SrcField = new PCXUserControls.Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                // Paste is offered only when a geodetic clipboard point was passed in.
                SrcField.SetPaste((CBGeoPoint != null));
                SrcField.getNewDatum += new System.EventHandler(bp1_ChangeDatum);
                SrcField.CBpointAction += new System.EventHandler<PCXUserControls.CBAttrib>(SrcGeoField_CBpointAction);
                // configure bp1 to Source Geo Point B IF FromGeoToXyz and ToMercatoB
                SrcFieldB = new PCXUserControls.Coordinator();
                SrcFieldB.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                SrcFieldB.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                // Outside "GeoToMer", SrcFieldB stays a bare geo coordinator; UpdateParams still
                // reads its Point in geodetic-to-projected mode.
                if (ActionIs.Equals("GeoToMer"))
                {
                    SrcFieldB.SetLatHemisphere(UserSettings.GetLatHemisphere());
                    SrcFieldB.SetLonHemisphere(UserSettings.GetLonHemisphere());
                    SrcFieldB.EnableHeight = false;
                    SrcFieldB.EnableInput = true;
                    SrcFieldB.DatumFieldVisibility = false;
                    SrcFieldB.SetPaste((CBGeoPoint != null));
                    SrcFieldB.CBpointAction += new System.EventHandler<PCXUserControls.CBAttrib>(SrcGeoFieldB_CBpointAction);
                }
                // configure bp3 to Destination XYZ Point, FromGeoToXYZ
                DstField = new PCXUserControls.Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                DstField.SetAccuracy(UserSettings.MapXY, UserSettings.Height);
                DstField.EnableHeight = false;
                // The destination is output only; its value comes from vdObject through
                // UpdateView.
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.SetPaperChartMode();
                DstField.getNewDatum += new System.EventHandler(bp3_ChangeDatum);
                DstField.CBpointAction += new System.EventHandler<PCXUserControls.CBAttrib>(DstXYZField_CBpointAction);
                SettingsTabToUse = 9;
            }
            else
            {
                // !FromGeoToXyz
                if (string.IsNullOrEmpty(vdObject.SourceXYZDatum))
                {
                    vdObject.SourceXYZDatum = UserSettings.SrcDatum;
                }
                if (string.IsNullOrEmpty(vdObject.DestinationGeoDatum))
                {
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;
                }
                // configure bp1 to Source XYZ Point
                SrcField = new PCXUserControls.Coordinator();
                // In projected-to-geodetic mode the source is an XYZ field in MapXY accuracy, and
                // SrcFieldB is created only so later calls on it do not hit null.
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                SrcField.SetAccuracy(UserSettings.MapXY, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetPaperChartMode();
                SrcField.SetPaste((CBXYZPoint != null));
                SrcField.CBpointAction += new System.EventHandler<PCXUserControls.CBAttrib>(SrcXYZField_CBpointAction);
                SrcField.getNewDatum += new System.EventHandler(bp1_ChangeDatum);
                SrcFieldB = new PCXUserControls.Coordinator();
                SrcFieldB.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                
                DstField = new PCXUserControls.Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = true; //set it to true, for future releases used only for Stereo related.
                DstField.SetAdditionalHeightText(" above ellipsoid");
                // Geodetic output is read only as well.
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new System.EventHandler<PCXUserControls.CBAttrib>(DstGeoField_CBpointAction);
                DstField.getNewDatum += new System.EventHandler(bp3_ChangeDatum);
                SettingsTabToUse = 6;
            }
            // bp1 order is POI list (if any), source A, source B (Mercator only), then the McSf
            // panel when the source is projected.
            bp1 = new BasePanel1(SrcPanel);
            if (poiDBsAvailable)
            {
                bp1.AddPanelElement(PoiPanel);
            }
            bp1.AddPanelElement(SrcField);
            if (ActionIs.Equals("GeoToMer"))
            {
                bp1.AddPanelElement(SrcFieldB);
            }
            // The McSf panel always sits beside the projected coordinates: in bp1 when the source
            // is XYZ and in bp3 when the destination is XYZ.
            if(!fromGeoToxyz)
            {
                bp1.AddPanelElement(McSfPanel);
            }     

            // init BP2
            ChartProjectionParameters = GetProjectionParams();
            // The projection panel has no menu panel.
            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(ChartProjectionParameters);

            // init BP3
            DstPanel = new PCXUserControls.MenuPanel(poiDBsAvailable, allowSource);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            bool hasOutputFile = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(hasOutputFile);
            DstPanel.AddPOIExportFile();
            Distance = new PCXUserControls.NumBase();
            Distance.SetLabel("Distance A-B:");
            // NaN marks the distance as not yet computed.
            Distance.SetNum(System.Double.NaN);
            Distance.SetAccurate(UserSettings.MapXY);
            DstPanel.UpdatePOI += new System.EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new System.EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new System.EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new System.EventHandler(SetExportPOIfile);
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            if (ActionIs.Equals("GeoToMer"))
            {
                bp3.AddPanelElement(Distance);
            }
            if(fromGeoToxyz)
            {
                bp3.AddPanelElement(McSfPanel);
            }

            // update bp1 && bp2 && bp3            
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView(false);

            //events to update module when changing parameters
            SrcField.DataChanged += new System.EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            if (ActionIs.Equals("GeoToMer"))
            {
                SrcFieldB.DataChanged += new System.EventHandler<GeneralControls.ChangedDataType>(SrcFieldB_DataChanged);
            }
            ChartProjectionParameters.DataChanged += new System.EventHandler<GeneralControls.ChangedDataType>(ChartProjectionParameters_DataChanged);

            // Hands the three panels to the base screen, which hosts them.
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            StartCompute += VV_ChartProjection_StartCompute;
        }

        private void ChartProjectionParameters_DataChanged(object sender, ChangedDataType e)
        {
            // A null argument is ignored; any real change invalidates the result and refreshes
            // only the destination, so the user's input is kept.
            if (e != null)
            {
                CleanResult();
                UpdateView(true);
            }
        }

        /// <summary>
        /// Same handling as a projection parameter change: a new source point makes the old result
        /// stale.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                CleanResult();
                UpdateView(true);
            }
        }

         private void SrcFieldB_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                // Only the distance is cleared, because the transformed point A does not depend on
                // point B.
                vdObject.DistanceClean();
                UpdateView(true);
            }
        }     

        private void RefreshPoiList(string DBName)
        {
            // A null or empty name leaves PoiInput1Store and the list unchanged.
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (fromGeoToxyz)
                {
                    // The geometry query matches the source type: geodetic points in
                    // geodetic-to-projected mode, XYZ points otherwise.
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                }
                else
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("xyz_POINT", PoiInput1Store);
                }
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        private void SrcPanel_StorePOI(object sender, System.EventArgs e)
        {
            // Syncs first so BP1_ToFeature reads the current source point.
            UpdateParams();
            string datum = vdObject.SourceGeoDatum; //GeoToXYZ at start
            if (!FromGeoToXyz)
            {
                datum = vdObject.SourceXYZDatum;
            }
            // Null means the source point failed IsValidPoint, which leads to the error
            // notification.
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                StoreFeatureToDB(feature, datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Chart Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_UpdatePOI(object sender, System.EventArgs e)
        {
            // Same flow as storing, but it updates an existing POI entry in the active store.
            UpdateParams();
            string datum = vdObject.SourceGeoDatum; //GeoToXYZ at start
            if (!FromGeoToXyz)
            {
                datum = vdObject.SourceXYZDatum;
            }
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                UpdateFeature(feature, datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Chart Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_FilterPOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            // The filter uses the same geometry query as RefreshPoiList for the current direction.
            string query = "geo_POINT";
            if (!FromGeoToXyz)
            {
                query = "xyz_POINT";
            }
            FilterFeature(PoiInput1Store, query);
        }

        private PCXUserControls.BaseProjectionPanel GetProjectionParams()
        {
            ActionHeader = Module.Name;
            PCXUserControls.BaseProjectionPanel p = new PCXUserControls.BaseProjectionPanel();
            // Both directions of one projection share a panel type; an unlisted acronym leaves
            // TypeOfProjection at its default.
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    p.TypeOfProjection = PCXUserControls.BaseProjectionPanel.ProjectionType.Gnomonic;
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    p.TypeOfProjection = PCXUserControls.BaseProjectionPanel.ProjectionType.Lambert;
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    p.TypeOfProjection = PCXUserControls.BaseProjectionPanel.ProjectionType.Mercator;
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    p.TypeOfProjection = PCXUserControls.BaseProjectionPanel.ProjectionType.Stereographic;
                    break;
            }
            // Field accuracies come from user settings; the scale factor and scale precisions are
            // fixed.
            p.SetAccurayGeofields(UserSettings.GeoCoord, UserSettings.Height);
            p.SetAccuracyUTM(UserSettings.CartCoord);
            p.SetAccuracyScaleFactor("7");
            p.SetAccuracyScale("0");
            p.Activate(true);
            return p;
        }

        private void SaveProjectionParams()
        {
            // The cast must match the panel type chosen in GetProjectionParams, which uses the
            // same acronym groups; an unlisted acronym saves nothing.
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    vdObject.GnomonicParameters = (PCXUserControls.GnomonicDO)ChartProjectionParameters.GetProjectionPaneldata();
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    vdObject.LambertParameters = (PCXUserControls.LambertDO)ChartProjectionParameters.GetProjectionPaneldata();
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    vdObject.MercatorParameters = (PCXUserControls.MercatorDO)ChartProjectionParameters.GetProjectionPaneldata();
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    vdObject.StereographicParameters = (PCXUserControls.StereographicDO)ChartProjectionParameters.GetProjectionPaneldata();
                    break;
            }
        }

        private void ViewProjectionParams()
        {
            // Pushes the stored parameters of the active projection back into the panel, mirroring
            // SaveProjectionParams.
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    ChartProjectionParameters.SetProjectionPaneldata(vdObject.GnomonicParameters);
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    ChartProjectionParameters.SetProjectionPaneldata(vdObject.LambertParameters);
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    ChartProjectionParameters.SetProjectionPaneldata(vdObject.MercatorParameters);
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    ChartProjectionParameters.SetProjectionPaneldata(vdObject.StereographicParameters);
                    break;
            }
        }

        private PcxFeature CreateCRSFeature(string datum, bool geo)
        {
            PcxFeature CRS = new PcxFeature(
                                    PcxFeature.FeatureType.crs,
                                    PcxFeature.SpecialType.na);
            // Looks up the datum definition string for the datum ID.
            string CrsDatum = cdRepository.GetDatumString(datum);
            if (geo)
            {
                // Geodetic CRSs use "longlat", while projected ones use the Proj4 projection ID of
                // the active projection.
                CRS.CreateCoordinateReferenceSystem("longlat", CrsDatum, "PCTrans");
            }
            else
            {
                CRS.CreateCoordinateReferenceSystem(GetProjectionType(), CrsDatum, "PCTrans");
            }
            return CRS;
        }

        private string GetProjectionType()
        {
            // Returns an empty string for an unlisted acronym.
            string result = string.Empty;
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    result = vdObject.GnomonicParameters.Proj4ProjectionID;
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    result = vdObject.LambertParameters.Proj4ProjectionID;
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    result = vdObject.MercatorParameters.Proj4ProjectionID;
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    result = vdObject.StereographicParameters.Proj4ProjectionID;
                    break;
            }
            return result;
        }

        private void AddProjectionParametersToCrs(PcxFeature feature)
        {
            // Appends the projection parameters of the active projection to a CRS feature;
            // CreateBatchContent calls it only for the projected side.
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    feature.AddProj4ParamsToCRS(vdObject.GnomonicProjectionParamsForCRS());
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    feature.AddProj4ParamsToCRS(vdObject.LambertProjectionParamsForCRS());
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    feature.AddProj4ParamsToCRS(vdObject.MercatorProjectionParamsForCRS());
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    feature.AddProj4ParamsToCRS(vdObject.StereoProjectionParamsForCRS());
                    break;
            }
        }

        private string[] GetProjectionParametersForCRS()
        {
            // The string array form is what CRSPCTrans takes; an unlisted acronym yields an empty
            // array.
            string[] result = new string[0];
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    result = vdObject.GnomonicProjectionParamsForCRS_sa();
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    result = vdObject.LambertProjectionParamsForCRS_sa();
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    result = vdObject.MercatorProjectionParamsForCRS_sa();
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    result = vdObject.StereoProjectionParamsForCRS_sa();
                    break;
            }
            return result;
        }

        private void DoTheMcSf(double[] transformedPoint, string crs, double refpoint)
        {   //transformed point, A or B, for scalefactor
            // Ellipsoid axis and flattening come from the CRS passed in, which makes the choice of
            // scaleProtocol in NoLogCalculation matter.
            McSfParameters msF = new McSfParameters();
            AxisAndFlattening af = GetAxisFlat(crs);
            PCTransGeodetic.PCTransGeodetic PCTransLib = new PCTransGeodetic.PCTransGeodetic();
            switch (ActionIs)
            {
                case "GeoToGno":
                case "GnoToGeo":
                    msF.setMcSfParameters(vdObject.GnomonicProjectionParamsForMcSf());
                    // For gnomonic, Mc is the ConvergenceUTM result and Sf the ScaleFactorUTM
                    // result; element 1 of the point is passed before element 0, and the reference
                    // value is offset by the false easting.
                    vdObject.McSfValues.Mc = PCTransLib.ConvergenceUTM(af.Flattening, transformedPoint[1], transformedPoint[0], false, msF.CMLambda, false);
                    vdObject.McSfValues.Sf = PCTransLib.ScaleFactorUTM(af.Axis, af.Flattening, transformedPoint[1], false, msF.ScaleFactor, (refpoint - msF.FalseEasting));
                    break;
                case "GeoToLam":
                case "LamToGeo":
                    msF.setMcSfParametersLambert(vdObject.LambertProjectionParamsForMcSf());
                    // Lambert returns a two-element array holding the Mc value first and the Sf
                    // value second.
                    double[] conv_sf = PCTransLib.ConvergenceLambert(af.Axis, af.Flattening, transformedPoint[1], transformedPoint[0], msF.Phi_Origin, msF.Lam_Origin, false, msF.CMLambda, false);
                    vdObject.McSfValues.Mc = conv_sf[0];
                    vdObject.McSfValues.Sf = conv_sf[1];
                    break;
                case "GeoToMer":
                case "MerToGeo":
                    msF.setMcSfParameters(vdObject.MercatorProjectionParamsForMcSf());
                    // For Mercator, Mc is fixed at 0 and Sf depends only on the reference value
                    // and CMLambda.
                    vdObject.McSfValues.Mc = 0.0;
                    vdObject.McSfValues.Sf = PCTransLib.ScaleFactorMerca(af.Flattening, refpoint, msF.CMLambda, false);
                    break;
                case "GeoToStereo":
                case "StereoToGeo":
                    msF.setMcSfParametersStereo(vdObject.StereoProjectionParamsForMcSf());
                    // Stereographic uses the same two-element return as Lambert, with the
                    // projection scale factor as input.
                    double[] conv_sf2 = PCTransLib.ConvergenceStereo(af.Axis, af.Flattening, transformedPoint[1], transformedPoint[0], msF.Phi_Origin, msF.Lam_Origin, false, msF.ScaleFactor);
                    vdObject.McSfValues.Mc = conv_sf2[0];
                    vdObject.McSfValues.Sf = conv_sf2[1];
                    break;
            }
        }
#endregion

#region BP1 Methods
        private void SrcGeoField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            // A clipboard action on either geodetic field re-enables paste on both source fields
            // before the base screen copies or pastes.
            SrcField.SetPaste(true);
            SrcFieldB.SetPaste(true);
            CopyPastePoint(e);
        }

        private void SrcGeoFieldB_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            SrcFieldB.SetPaste(true);
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void SrcXYZField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            // The XYZ source has no partner field, so only it gets paste enabled.
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {   //only called when swapping points from list, update params first
            // Syncs first because UpdateView(false) below rewrites every field from vdObject,
            // which would otherwise drop unsaved edits.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Only the first of three factors is used and -1 means none. For example, {2, -1,
                // -1} gives 2, {-1, 3, 3} gives -1, and an array of any other length gives -1.
                int[] factors = SrcField.GetToMeterFactors();
                int factor = -1;
                if (factors.Length == 3)
                {
                    if (factors[0] != -1)
                    {
                        factor = factors[0];
                    }
                }
                // The selected list item's text is the key for fetching the feature from the
                // active store.
                FeatureControl FeC = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo,
                    UserSettings,
                    factor);
                // The POI point replaces the source point of the current direction.
                if (fromGeoToxyz)
                {
                    vdObject.SourceGeoPointObject = FeC.Point();
                }
                else
                {
                    vdObject.SourceXYZPointObject = FeC.Point();
                }
                UpdateView(false);
            }
        }

        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the first newly selected database name is used; an empty selection does
            // nothing.
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        private void bp1_ChangeDatum(object sender, System.EventArgs e)
        {
            UpdateParams();
            // Set even when no subscriber exists, so a later SetDatum call still routes to bp1.
            SetDatumForPanelX = 1; //coming from BP1 to change datum
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e); //calling datumconverter from main via SetDatum
            }
        }

        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool pointfound = true;
            PcxFeature result = null;
            Converter.MapXYConverter XY = new Converter.MapXYConverter(UserSettings.MapXY);
            // A template feature is built without IsValidPoint, so a schema or file-driven batch
            // still gets a point element.
            if (template)
            {
                if (template == pointfound)
                {
                    if (fromGeoToxyz)
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.xyz);
                        result.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else
            {
                if (fromGeoToxyz)
                {
                    if (IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceXYZPoint))
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.xyz);
                        // Projected points are converted from display units to meters before going
                        // into the feature; geodetic points stay in degrees.
                        result.CreatePointFeature(XY.DisplayToMeter(vdObject.SourceXYZPoint), PcxFeature.metricUnit.m, false);
                    }
                }
            }
            return result;
        }

        private XElement CreateFeatureSet(bool template)
        {
            // If no point feature can be built, the element stays empty; callers detect this with
            // HasElements.
            XElement Feature_set = new XElement("featureset");
            PcxFeature Point = BP1_ToFeature(template);
            if (Point != null)
            {
                Feature_set.Add(Point.Feature());
            }
            return Feature_set;
        }
#endregion

#region BP3 Methods
        private void DstPanel_StorePOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            // The datum follows the destination type: XYZ datum when projecting, geodetic datum
            // otherwise.
            string datum = vdObject.DestinationXYZDatum; //GeoToXYZ at start
            if (!fromGeoToxyz)
            {
                datum = vdObject.DestinationGeoDatum;
            }
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
            {
                // Destination points are stored with PoiSourceOpt2 so they are marked as output.
                StoreFeatureToDB(feature, datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Chart Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void DstPanel_UpdatePOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            string datum = vdObject.DestinationXYZDatum; //GeoToXYZ at start
            if (!fromGeoToxyz)
            {
                datum = vdObject.DestinationGeoDatum;
            }
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
            {
                UpdateFeature(feature, datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Chart Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void DstGeoField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void DstXYZField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void bp3_ChangeDatum(object sender, System.EventArgs e)
        {
            UpdateParams();
            // Marks bp3 as the requester so SetDatum changes only the destination field.
            SetDatumForPanelX = 2; //coming from BP3 to change datum
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);  //calling datumconverter from main
            }
        }

        private PcxFeature BP3_ToFeature()
        {
            PcxFeature result = null;
            Converter.MapXYConverter XY = new Converter.MapXYConverter(UserSettings.MapXY);
            // A valid projected result is converted from display units to meters; a geodetic
            // result is used in degrees; an invalid point gives null.
            if (fromGeoToxyz)
            {
                if (IsValidPoint(vdObject.DestinationXYZPoint))
                {
                    result = new PcxFeature(PcxFeature.SpecialType.xyz);
                    result.CreatePointFeature(XY.DisplayToMeter(vdObject.DestinationXYZPoint), PcxFeature.metricUnit.m, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    result = new PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            return result;
        }
#endregion

#region Generic Methods
        void UpdateParams()
        {   //coords.cs is updated by changing selection
            // In geodetic-to-projected mode both source points and the XYZ result are read;
            // otherwise the XYZ source and the geodetic result are read.
            if (fromGeoToxyz)
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.SourceGeoPointBObject = SrcFieldB.Point;
                vdObject.DestinationXYZPointObject = DstField.Point;
            }
            else
            {
                vdObject.SourceXYZPointObject = SrcField.Point;
                vdObject.DestinationGeoPointObject = DstField.Point;
            }
            // McSf values and projection parameters are saved in both directions.
            vdObject.McSfValues = McSfPanel.Values;
            SaveProjectionParams();
        }

        void UpdateView(bool dstOnly = false)
        {
            // With dstOnly true only the destination, the distance and the McSf values are
            // redrawn; false also redraws the sources and the projection panel.
            if (fromGeoToxyz)
            {
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceGeoPointObject;
                    SrcFieldB.Point = vdObject.SourceGeoPointBObject;
                }
                DstField.Point = vdObject.DestinationXYZPointObject;
                // The distance is refreshed only in geodetic-to-projected mode, the only mode that
                // shows it.
                Distance.SetNum(vdObject.DistanceAB);
            }
            else
            {
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceXYZPointObject;
                }
                DstField.Point = vdObject.DestinationGeoPointObject;
            }
            McSfPanel.Values = vdObject.McSfValues;
            if (!dstOnly)
            {
                ViewProjectionParams();
            }
        }

        private void CleanResult()
        {   //on a change in view, make values invalid
            // Clears the outputs of the current direction and the McSf values so a stale result is
            // never shown against new input.
            if (fromGeoToxyz)
            {
                vdObject.DestinationXYZPointClean();
                vdObject.DistanceClean();
            }
            else
            {
                vdObject.DestinationGeoPointClean();
            }
            vdObject.McSfValuesClean();
        }

        private void VV_ChartProjection_StartCompute(object sender, System.EventArgs e)
        {
            // UpdateParams before CleanResult so the computation sees fresh input and no earlier
            // result.
            UpdateParams();
            CleanResult();
            Wait(true);
            // The batch path is used when calculations are logged, when input comes from a file,
            // or when POIs are exported; otherwise it computes directly.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {//batch process and log in session file or in batch process by file, in this step also files can be stored
                if (ExportPoi)
                {
                    CreateExportPoiSelection();
                }
                // No file count is passed, so createFiles is 0.
                XElement BatchContent = CreateBatchContent();
                if (BatchContent.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(BatchContent, UserSettings.IO_format);
                }
                else
                {
                    notifyStartBatchError();
                }
            }
            else
            {
                NoLogCalculation();
            }
            // The file input selection is cleared after either path, so the next compute uses the
            // fields unless a file is chosen again.
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        private void NoLogCalculation()
        {
            bool resultFound = false;
            Converter.MapXYConverter XY = new Converter.MapXYConverter(UserSettings.MapXY);
            TransformationParameters.TransformationParameters transParameters = new TransformationParameters.TransformationParameters();
            Proj4Transformation.Proj4Transformation proj4 = new Proj4Transformation.Proj4Transformation();
            PCTransGeodetic.PCTransGeodetic PCTransLib = new PCTransGeodetic.PCTransGeodetic();
            if (fromGeoToxyz)
            {   //source point is geodetic
                if (IsValidPoint(vdObject.SourceGeoPoint))
                {
                    // CheckDatumID returns an empty string for an unknown datum, which skips the
                    // computation and leads to the error notification.
                    string srcDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string dstDatum = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if ((srcDatum.Length > 0) && (dstDatum.Length > 0))
                    {
                        string[] emptyPP = new string[0];
                        // Source and destination geodetic CRSs use no projection parameters; only
                        // the chart projection CRS on the destination datum gets them.
                        string srcProtocol = transParameters.CRSPCTrans(srcDatum, "longlat", emptyPP);
                        string dstProtocol = transParameters.CRSPCTrans(dstDatum, "longlat", emptyPP);
                        emptyPP = GetProjectionParametersForCRS();
                        string chartProjProtocol = transParameters.CRSPCTrans(dstDatum, GetProjectionType(), emptyPP);
                        if ((srcProtocol != null) && (chartProjProtocol != null))
                        {
                            double[] res = proj4.Transform(srcProtocol, vdObject.SourceGeoPoint, chartProjProtocol);
                            // Proj4 returns meters, which are converted to the display unit before
                            // storage.
                            vdObject.DestinationXYZPoint = XY.MeterToDisplay(res);
                            if (ActionIs.Equals("GeoToMer"))
                            {
                                if (IsValidPoint(vdObject.SourceGeoPointB))
                                {
                                    double[] resB = proj4.Transform(srcProtocol, vdObject.SourceGeoPointB, chartProjProtocol);
                                    // Both A and B are projected with the same protocols, and
                                    // their meter distance is converted to display units; if B is
                                    // invalid the distance stays cleared.
                                    vdObject.DistanceAB = XY.DistanceToDisplay(res, resB);
                                }
                            }
                            // Point A transformed to longlat on the destination datum is the input
                            // for the McSf calculation.
                            double[] t = proj4.Transform(srcProtocol, vdObject.SourceGeoPoint, dstProtocol);
                            string scaleProtocol = dstProtocol;    //usual the transformed point is used for scale factor calc
                            // For non-Mercator projections the reference is the first projected
                            // coordinate in meters.
                            double refPoint = res[0];  //that needs reference east
                            if (ActionIs.Equals("GeoToMer"))
                            {
                                refPoint = vdObject.SourceGeoPoint[1];  //except for mercator, then the original point is needed with reference latitude
                                scaleProtocol = srcProtocol;  //for the calculation of scale with original point of projection
                            }
                            // The McSf result lands in vdObject and is shown by UpdateView(true).
                            DoTheMcSf(t, scaleProtocol, refPoint);
                            resultFound = true;
                        }
                    }
                }
            }
            else { //source point is projected XYZ
                if (IsValidPoint(vdObject.SourceXYZPoint))
                {
                    string srcDatumXYZ = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    string dstDatumGeo = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if ((srcDatumXYZ.Length > 0) && (dstDatumGeo.Length > 0))
                    {
                        string[] projectionpars = GetProjectionParametersForCRS();
                        // The source CRS is the chart projection on the source datum, and the
                        // projection parameters are reset to empty for both longlat CRSs.
                        string srcProtocol = transParameters.CRSPCTrans(srcDatumXYZ, GetProjectionType(), projectionpars);
                        projectionpars = new string[0];
                        string srcProtocolBack = transParameters.CRSPCTrans(srcDatumXYZ, "longlat", projectionpars);
                        string dstProtocol = transParameters.CRSPCTrans(dstDatumGeo, "longlat", projectionpars);
                        if ((srcProtocol != null) && (dstProtocol != null))
                        {
                            // Display units are converted to meters before Proj4 sees the point.
                            double[] resInput = XY.DisplayToMeter(vdObject.SourceXYZPoint); //scalefactor back with easting in meter
                            vdObject.DestinationGeoPoint = proj4.Transform(srcProtocol, resInput, dstProtocol);
                            // The same point transformed to longlat on the source datum feeds the
                            // McSf calculation.
                            double[] t = proj4.Transform(srcProtocol, resInput, srcProtocolBack); //calculation in original crs
                            string scaleProtocol = srcProtocolBack;
                            double refPoint = resInput[0];  //that needs reference east
                            if (ActionIs.Equals("MerToGeo"))
                            {
                                // For MerToGeo the reference is element 1 of the computed geodetic
                                // result.
                                refPoint = vdObject.DestinationGeoPoint[1];  //except for mercator, then the original after back conversion has to be used
                                scaleProtocol = srcProtocol;  //and the calculation is again in transformed crs
                            }
                            DoTheMcSf(t, scaleProtocol, refPoint);
                            resultFound = true;
                        }
                    }
                }
            }
            // Any failed check above leaves resultFound false and triggers the error notification.
            if (resultFound)
            {
                UpdateView(true);
            }
            else
            {
                notify("Chart Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            // These geodetic defaults stay in place when no usable input is found.
            PcxFeature.SpecialType targetType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;
            PcxFeature discriptionSource = new PcxFeature(
                                    PcxFeature.FeatureType.crs,
                                    PcxFeature.SpecialType.na);
            PcxFeature discriptionDestination = new PcxFeature(
                                    PcxFeature.FeatureType.crs,
                                    PcxFeature.SpecialType.na);
            int eapply = 0;
            bool inputAvailable = false;
            // With file input a template point is used, since the file supplies the actual points.
            XElement FeatureSet = CreateFeatureSet(IsInputWithFile());
            if (fromGeoToxyz)
            {
                if (FeatureSet.HasElements)
                {
                    string sourceDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string destinationDatum = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if ((sourceDatum.Length > 0) && (destinationDatum.Length > 0))
                    {
                        discriptionSource = CreateCRSFeature(sourceDatum, true);
                        // The projection parameters go on the projected CRS: the destination here,
                        // the source in the other branch.
                        discriptionDestination = CreateCRSFeature(destinationDatum, false);
                        AddProjectionParametersToCrs(discriptionDestination);
                        targetType = PcxFeature.SpecialType.xyz;
                        targetUnit = PcxFeature.metricUnit.m;
                        inputAvailable = true;
                    }
                }
            }
            else
            {
                if (FeatureSet.HasElements)
                {
                    string sourceDatum = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    string destinationDatum = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if ((sourceDatum.Length > 0) && (destinationDatum.Length > 0))
                    {
                        discriptionSource = CreateCRSFeature(sourceDatum, false);
                        // In projected-to-geodetic mode the source CRS is the projected one and
                        // gets the projection parameters.
                        AddProjectionParametersToCrs(discriptionSource);
                        discriptionDestination = CreateCRSFeature(destinationDatum, true);
                        targetType = PcxFeature.SpecialType.geo;
                        targetUnit = PcxFeature.metricUnit.deg;
                        inputAvailable = true;
                    }
                }
            }
            if (inputAvailable)
            {
                XElement BatchFlags = new XElement("batchflags");
                // Flags carry the file count, the module ID as the transaction code, and the
                // target type and unit; useXYGrid is always 0 because eapply never changes.
                BatchFlags.Add(new XElement("createFiles", FilesToCreate));
                BatchFlags.Add(new XElement("trxCode", Module.Id));
                BatchFlags.Add(new XElement("targetType", targetType));
                BatchFlags.Add(new XElement("targetUnit", targetUnit));
                BatchFlags.Add(new XElement("useXYGrid", eapply));

                // One step combines source CRS, destination CRS and the point features, then is
                // wrapped with the flags under the module name.
                XElement Step = CreateStep(discriptionSource, discriptionDestination, FeatureSet, FilesToCreate);
                return SetBatchInput(Step, null, BatchFlags, Module.Name, null);
            }
            else
            {
                // Without usable input, the featureset itself is returned.
                return FeatureSet;
            }
        }
#endregion
    }
}
