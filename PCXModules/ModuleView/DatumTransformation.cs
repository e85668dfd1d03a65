/*
 * Drives a screen that transforms one geographic point from a source datum to a destination datum
 * and shows the azimuths, distance and height difference between the two positions.
 * InitializeScreen builds a source panel (menu, optional POI list, editable coordinate field) and
 * a destination panel (menu, read-only coordinate field, DiffVector), and wires their events to
 * handlers here. vdObject is the shared state: UpdateParams copies the controls into it and
 * UpdateView copies it back, so handlers call UpdateParams before reading it. A compute request is
 * either solved at once in NoLogCalculation or sent as batch XML, whose reply returns through
 * SetBatchResult.
 */
using FeatureXML.Entiteiten;
using GeneralControls;
using GeneralUserControls.NotificationCentre;
using PCTransGeodetic;
using PCXFeature;
using PCXLibrary;
using PCXModules.ModuleData;
using PCXUserControls;
using Proj4Transformation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace PCXModules.ModuleView
{
    public class DatumTransformation : BaseScreen
    {
        /// <summary>
        /// Screen control
        /// </summary>
        private BasePanel1 bp1;
        /// <summary>
        /// Together with bp1, these are the source, middle and destination panels handed to the
        /// base screen as AddPanel1Control to AddPanel3Control.
        /// </summary>
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        /// <summary>
        /// Source side: a menu, a POI list shown only when a POI database exists, and the editable
        /// coordinate field.
        /// </summary>
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;

        /// <summary>
        /// Destination side: a menu, a read-only coordinate field and the vector holding azimuth,
        /// back azimuth, distance and height difference.
        /// </summary>
        private MenuPanel DstPanel;
        private Coordinator DstField;
        private DiffVector DiffVector;
        /// <summary>
        /// Screen control
        /// </summary>
        
        #region -> Class fields.
        private vdDatumTransformation vdObject;              //SCREEN VALUES
        /// <summary>
        /// Records which coordinate field asked for a new datum: 1 for the source field and 3 for
        /// the destination field. SetDatum sends any value other than 1, including the starting 0,
        /// to the destination field.
        /// </summary>
        private int SetDatumForPanelX = 0;
        /// <summary>
        /// Tracks a POI pick across later source data changes; SrcField_DataChanged moves it from
        /// Hit to Go to Set.
        /// </summary>
        private SHG POIselection;
        #endregion

        #region -> Original code logic - Class fields.
        private module Module;
        private string ActionIs;
        #endregion

        #region -> Class events.
        /// <summary>
        /// Raised when either coordinate field asks for a new datum; SetDatum later applies the
        /// chosen datum to the field recorded in SetDatumForPanelX.
        /// </summary>
        public event EventHandler ChangeDatum;
        #endregion

        /// <summary>
        /// Create(class instance): the class will initialize the screen controls and class fields.
        /// </summary>
        /// <param name="VD"></param>
        /// <param name="moduleInfo"></param>
        ///
        public DatumTransformation(vdDatumTransformation VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl,
                Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();
            this.vdObject = VD;
            this.PCTransDataLayer = pdl;
            UserSettings = userPrefs; 

            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            // InitializeScreen runs only after settings, repositories and Module are stored,
            // because it reads all of them.
            ActionIs = Module.Acronym(0);
            InitializeScreen(CBPoint);
            this.Loaded += new RoutedEventHandler(DatumTransformationView_Loaded);
        }

        /// <summary>
        /// Panels are rendered on Loaded rather than in the constructor, using the current input
        /// and output file choices, which are both null at startup.
        /// </summary>
        void DatumTransformationView_Loaded(object sender, RoutedEventArgs e)
        {
            this.bp1.RenderPanel(FileWithInputData, FileForOutputData);
            this.bp2.RenderPanel();
            this.bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Public methods: items available to the main screen.
        /// </summary>
        /// <param name="PointFromCB"></param>
        /// 
        #region Menu
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }

        public override void SetDatum(string datumID)
        {
            if (SetDatumForPanelX == 1){ SrcField.ChangeDatum(datumID);  }
            else{ DstField.ChangeDatum(datumID);  }

            // UpdateParams stores the new datum in vdObject first. The DataChanged call passes an
            // empty ChangedDataType so the old result is cleared and the destination side redrawn,
            // as if the user had edited the source.
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());   //signal is a fake for screen reset
        }
        
        public override void RefreshPOIList(string DBName, bool changed) 
        {
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // Parsing throws on malformed XML; the catch below turns that, and any other
                // failure, into an error notification.
                batchResult result = new batchResult(batchResult);
                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        string message = string.Empty;
                        if (result.HasOneFeature())
                        {
                            // Within each featureset the first feature carries the destination
                            // point and every later one an azimuth/distance element, so when
                            // several follow, the last one's values remain. pnt restarts at 0 for
                            // each set.
                            foreach (XElement TheSet in result.featureSet())
                            {
                                int pnt = 0;
                                foreach (XElement feat in TheSet.Elements("feature"))
                                {
                                    if (pnt == 0)
                                    { // first point
                                        // The pointa element and the featuretype specialize text
                                        // together build the destination point.
                                        vdObject.DestinationPoint = new FeatureXML.Entiteiten.Point(result.pointA(feat), result.special(feat)).PointInArray();
                                        pnt++;
                                    }
                                    else
                                    {
                                        AziDis dis = new AziDis(result.AziDis(feat));
                                        vdObject.Azimuth = dis.azimuthAB;
                                        vdObject.BAzimuth = dis.azimuthBA;
                                        vdObject.Distance = dis.distance;
                                        vdObject.Difference = dis.heightDif;
                                    }
                                }
                            }
                            message = "Action Logged in session file.";
                        }
                        else
                        {
                            message = "Batch process done.";
                        }
                        // Redraws only the destination side and vector, so the source field keeps
                        // what the user entered.
                        UpdateView(true);
                        notify("Batch", "", message, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A reply without features may report a batch file, a feature file or
                        // both. IsBatchFile and IsFeatureFile have to be called first because they
                        // fill the names that BatchFile and FeatureFile return.
                        if (result.IsBatchFile())
                        {
                            notify("Batch", result.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }
                        if (result.IsFeatureFile())
                        {
                            notify("Batch", result.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", result.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch(Exception err)
            {
                notify("Batch", err.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Syncs the controls into vdObject before handing it out as ViewDataObject.
            UpdateParams();
            ViewDataObject = vdObject;
            return;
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
            // With template true the source point is written even when it fails IsValidPoint.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        //from main window batch execution
        public override void CreateBatchFiles(int FilesToCreate)
        {
            // FilesToCreate ends up in the createFiles batch flag. A result without elements means
            // there was no usable point, so a start error is shown instead of running the batch.
            UpdateParams();
            XElement batchSet = CreateBatchContent(FilesToCreate);
            if (batchSet.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batchSet, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }
        #endregion

        /// <summary>
        /// ScreenPanel implementation using event handling for panels code and MVC approach.
        /// </summary>
        /// <param name="CBPoint"></param>
        #region ScreenPanel
        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            // No input or output file is selected at startup; the Loaded handler renders the
            // panels with these null values.
            FileWithInputData = null;  // startup condition
            FileForOutputData = null;
            ActionHeader = Module.Name;

            // default datum could be set in settings or from initial screen or current screen
            if (string.IsNullOrEmpty(vdObject.SourceDatum)){ vdObject.SourceDatum = UserSettings.SrcDatum;  }
            // Together with the line above, an empty datum in vdObject falls back to the user's
            // default source or destination datum.
            if (string.IsNullOrEmpty(vdObject.DestinationDatum)){ vdObject.DestinationDatum = UserSettings.DstDatum;  }

            // POIpresent requires at least one POI database name. POIstorePresent depends on
            // whether the active store allows storing for the current user.
            bool POIpresent = KnownPOIDB.DBNames().Count() > 0;
            bool POIstorePresent = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel = new MenuPanel(POIpresent, POIstorePresent);
            SrcPanel.SetDefaultBP1();
            SrcPanel.FilterPOI += new EventHandler(this.SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(this.SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(this.SrcPanel_StorePOI);
            // -1 tells AddReadFile that there is no batch data to take a file type from.
            int requestedFileOrigin = ((BatchData == null) ? -1 : BatchData.GetTypeNr());
            SrcPanel.AddReadFile(requestedFileOrigin, 3);
            SrcPanel.ReadFlatFile += new EventHandler(this.SetInputFlatFile);
            SrcPanel.ReadXmlFile += new EventHandler(this.SetInputXmlFile);
            // POI selection (only if DB is not empty)
            PoiPanel  = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.Poi_SelectionChanged);

            // The source field accepts geographic input using the user's hemisphere, coordinate
            // and height accuracy preferences.
            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());      //User Preference setting!
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere()); 
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
             SrcField.SetAdditionalHeightText(" above ellipsoid");
            SrcField.EnableInput = true;

            SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcField_CBpointAction);
            // Paste is offered at start only when a clipboard point was passed in.
            SrcField.SetPaste((CBPoint == null) ? false : true);
            SrcField.getNewDatum += new EventHandler(this.bp1_ChangeDatum);

            bp1 = new BasePanel1(SrcPanel);
            // The POI list is placed above the coordinate field only when a POI database exists.
            if (POIpresent) { bp1.AddPanelElement(PoiPanel); }
            bp1.AddPanelElement(SrcField);
            bp2 = new BasePanel2(null);

            DstPanel = new MenuPanel(POIpresent, POIstorePresent);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // Saving to a file is enabled only when batch data exists and reports an output file.
            bool AllowToFile = (BatchData == null) ? false : BatchData.HasOutputfile();
            DstPanel.AddStoreFile(AllowToFile);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(this.DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(this.DstPanel_StorePOI);

            DstPanel.SaveToFile += new EventHandler(this.SetOutputFile);
            DstPanel.ExportPoiFile += new System.EventHandler(this.SetExportPOIfile);

            DstField = new Coordinator();
            DstField.TypeOfCoordinate = CoordinateType.geo;
            DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstField.SetAdditionalHeightText(" above ellipsoid");
            DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());  
            // The destination field only shows results, so its input is disabled.
            DstField.EnableInput = false;

            DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstField_CBpointAction);
            DstField.getNewDatum += new EventHandler(this.bp3_ChangeDatum);

            DiffVector = new DiffVector();
            DiffVector.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            DiffVector.Activate(false);
            DiffVector.EnableDistance(true, true);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            bp3.AddPanelElement(DiffVector);

            // Fills the POI list from the active store before the first UpdateView.
            RefreshPoiList(KnownPOIDB.activeStore);

            UpdateView();

            // DataChanged handlers are attached after the first UpdateView, so filling the fields
            // at startup cannot reach SrcField_DataChanged and clear the result.
            SrcField.DataChanged += new System.EventHandler<GeneralControls.ChangedDataType>(this.SrcField_DataChanged);
            DiffVector.DataChanged += new System.EventHandler<GeneralControls.ChangedDataType>(this.DiffVector_DataChanged);
 
            //Screen controls
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            SettingsTabToUse = 12;

            // Compute requests from the base screen are routed to
            // DatumTransformationView_StartCompute.
            StartCompute += new EventHandler(this.DatumTransformationView_StartCompute);

        }

        private void RefreshPoiList(string DBName)
        {
            // A null or empty name leaves the current store and list unchanged.
            if (!string.IsNullOrEmpty(DBName))
            { 
                PoiInput1Store = DBName;
                // Fills the list with the store's geo_POINT features. PoiInput1Store becomes the
                // store used by later store, update and filter actions on both panels.
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // BP1_ToFeature returns null when the source point fails IsValidPoint, which leads to
            // the error message instead of a database write.
            PcxFeature FPoint = BP1_ToFeature();
            if (FPoint != null)
            {
                StoreFeatureToDB(FPoint, vdObject.SourceDatum, Module.Name,
                    PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Datum Transformation", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature FPoint = BP1_ToFeature();
            if (FPoint != null)
            {
                UpdateFeature(FPoint, vdObject.SourceDatum, Module.Name,
                    PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Datum Transformation", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // UpdateParams runs first so the filter works on the current screen values.
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        private void SrcField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            // A deselection with no added item leaves the screen as it is.
            if (e.AddedItems.Count > 0)
            {
                // The selected item's text serves as the feature key in the current store. Its
                // geometry becomes the source point, and the whole view, source side included, is
                // redrawn.
                FeatureControl feature = new FeatureControl(
                    KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);

                vdObject.SourcePointObject = feature.Point();
                // Marks the next source data change as coming from this pick rather than from
                // typing.
                POIselection = SHG.Hit;
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                RefreshPoiList(e.AddedItems[0].ToString());
        }

        /// <summary>
        /// Any source change clears the result. After a POI pick (Hit), the first change only moves
        /// the state to Go and keeps the list selection. The next change (Go) clears the list
        /// selection and moves to Set, so an edited point no longer shows as the picked POI.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            if (POIselection == SHG.Hit)
            {
                POIselection = SHG.Go;
            }
            else
            {
                if (POIselection == SHG.Go)
                {
                    PoiPanel.selectPoiItem("");
                    POIselection = SHG.Set;
                }
            }
            UpdateView(true);
        }

        private void DiffVector_DataChanged(object sender, ChangedDataType e)
        {
            // Only a distance-unit change in the vector triggers a conversion; other vector edits
            // are not handled here.
            if ((e != null) && (e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
            {
                SetDistance();
            }
        }

        private void SetDistance()
        {
            // Converts the stored distance only when the vector shows a different unit. Example:
            // 3704 m switched to NM gives 3704 × 0.0005399568… = 2 NM; switching back multiplies
            // by 1852, giving 3704 m again.
            if (vdObject.DistanceUnit != DiffVector.DistanceUnit)
            {
                vdObject.DistanceUnit = DiffVector.DistanceUnit;
                double Conversion = (vdObject.DistanceUnit == distanceUnit.NM) ? 0.0005399568034557236 : 1852;
                vdObject.Distance = vdObject.Distance * Conversion;
            }
            // Redraws the destination side even when no conversion took place.
            UpdateView(true);
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // Saves the screen values into vdObject, then records panel 1 so that SetDatum updates
            // the source field.
            UpdateParams();
            SetDatumForPanelX = 1;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// With template true a feature is built from the source point without checking it.
        /// Otherwise null is returned unless IsValidPoint accepts the point.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool TF = true;
            PcxFeature bpFeature = null;
            if (template)
            {
                if (template == TF)
                {
                    bpFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    bpFeature.CreatePointFeature(vdObject.SourcePoint, PcxFeature.metricUnit.deg);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.SourcePoint))
                {
                    bpFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    bpFeature.CreatePointFeature(vdObject.SourcePoint, PcxFeature.metricUnit.deg);
                }
            }
            return bpFeature;
        }

        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature DPoint = BP3_ToFeature();
            if (DPoint != null)
            {
                // Destination features use the destination datum and PoiSourceOpt2, but they are
                // written to the same store as the source side, PoiInput1Store.
                StoreFeatureToDB(DPoint, vdObject.DestinationDatum,
                    Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Datum Transformation", " ", "No proper ouput value", NotificationDisplay.severity.error);
            }
        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature DPoint = BP3_ToFeature();
            if (DPoint != null)
            {
                UpdateFeature(DPoint, vdObject.DestinationDatum,
                    Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store); 
            }
            else
            {
                notify("Datum Transformation", " ", "No proper ouput value", NotificationDisplay.severity.error);
            }
        }

        private void DstField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void DstField_DataChanged(object sender, ChangedDataType e)
        {
            if (e.type == ChangedDataType.cdt.list)
            {
                CleanResult();
                UpdateView(true);
            }
        }

        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            // Same as bp1_ChangeDatum, but records panel 3 so that SetDatum updates the
            // destination field.
            UpdateParams();
            SetDatumForPanelX = 3;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        private PcxFeature BP3_ToFeature()
        {
            PcxFeature bpFeature = null;
            if (IsValidPoint(vdObject.DestinationPoint))
            {
                bpFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                bpFeature.CreatePointFeature(vdObject.DestinationPoint, PcxFeature.metricUnit.deg);
            }
            return bpFeature;
        }

        /// <summary>
        /// Copies every control value into vdObject; handlers call this before reading vdObject so
        /// that it matches what the user sees.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourcePoint = SrcField.GetPoint();
            vdObject.SourceDatum = SrcField.GetPointDatum();
            vdObject.DestinationPoint = DstField.GetPoint();
            vdObject.DestinationDatum = DstField.GetPointDatum();
            vdObject.Azimuth = DiffVector.Azimuth;
            vdObject.BAzimuth = DiffVector.AzimuthB;
            vdObject.AzimuthUnit = DiffVector.AzimuthUnit;
            vdObject.Distance = DiffVector.Distance;
            vdObject.DistanceUnit = DiffVector.DistanceUnit;
            vdObject.Difference = DiffVector.Difference;
        }

        /// <summary>
        /// Does the reverse of UpdateParams. With dstOnly true the source field is not written, so
        /// typed input is kept.
        /// </summary>
        private void UpdateView( bool dstOnly = false)
        {
            if (!dstOnly) 
            {
                SrcField.Point = vdObject.SourcePointObject; 
            }
            DstField.Point = vdObject.DestinationPointObject;
            DiffVector.Azimuth = vdObject.Azimuth;
            DiffVector.AzimuthB = vdObject.BAzimuth;
            DiffVector.AzimuthUnit = vdObject.AzimuthUnit;
            DiffVector.Distance = vdObject.Distance;
            DiffVector.DistanceUnit = vdObject.DistanceUnit;
            DiffVector.Difference = vdObject.Difference;
        }

        /// <summary>
        /// Clears the computed side only: the destination point is cleaned and the vector values
        /// are set to NaN.
        /// </summary>
        private void CleanResult()
        {
            vdObject.DestinationPointClean();
            vdObject.Azimuth = double.NaN;
            vdObject.BAzimuth = double.NaN;
            vdObject.Distance = double.NaN;
            vdObject.Difference = double.NaN;
        }

        private void DatumTransformationView_StartCompute(object sender, EventArgs e)
        {
            // Screen values are read first, and then the previous result is cleared, so a failed
            // run shows no stale values.
            UpdateParams();
            CleanResult();

            Wait(true);
            // Logging, file input or a POI export sends the work to the batch service, whose
            // answer comes back through SetBatchResult; otherwise the point is computed here at
            // once.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi){ CreateExportPoiSelection(); } 
                XElement batchSet = CreateBatchContent();
                if (batchSet.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(batchSet, UserSettings.IO_format);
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
            SrcPanel.ResetFileInputSelection(null, null);   //for tidy work area
            Wait(false);
        }

        private void NoLogCalculation()
        {
            double[] SourcePoint = vdObject.SourcePoint;

            bool SuccessfulComputatie = false;
            bool UiError = true;
            // Both datum IDs must be non-empty after CheckDatumID and the point must pass
            // IsValidPoint; otherwise the error notification below is shown.
            string SourceCRS = cdRepository.CheckDatumID(vdObject.SourceDatum);
            string TargetCRS = cdRepository.CheckDatumID(vdObject.DestinationDatum);

            if (IsValidPoint(SourcePoint) && (SourceCRS.Length > 0) && (TargetCRS.Length > 0))
            {
                TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
                string[] TPpar = { };
                // Both systems are built as longlat projection strings with no extra parameters.
                // The source ellipsoid's axis and flattening come from the source string, and a
                // missing value ends in the error notification.
                string SrcProj = TP.CRSPCTrans(SourceCRS, "longlat", TPpar);
                AxisAndFlattening SrcParams = GetAxisFlat(SrcProj);
                if ((SrcParams.AxisIsOK) && (SrcParams.FlatIsOK))
                {
                    Proj4Transformation.Proj4Transformation datumTransform = new Proj4Transformation.Proj4Transformation();
                    PCTransGeodetic.PCTransGeodetic calc1 = new PCTransGeodetic.PCTransGeodetic();

                    string TrgProj = TP.CRSPCTrans(TargetCRS, "longlat", TPpar);
                    // The transformed coordinates become the destination point.
                    double[] DstPointSystem = datumTransform.Transform(SrcProj, SourcePoint, TrgProj);

                    vdObject.DestinationPoint = DstPointSystem;

                    // create azimuth and distance
                    double[] PAPB = calc1.GetAzimuthDistance(SrcParams.Axis, SrcParams.Flattening, SourcePoint, DstPointSystem, false, false);
                    if (PAPB.Count() > 3)
                    {
                        //LET OP ..outputs to DiffVector
                        vdObject.Azimuth = PAPB[0];
                        vdObject.BAzimuth = PAPB[1];
                        vdObject.Distance = PAPB[2];
                        // The distance is stored in meters; SetDistance then converts it if the
                        // vector shows nautical miles, and redraws the destination side.
                        vdObject.DistanceUnit = distanceUnit.m;
                        vdObject.Difference = PAPB[3];
                        SetDistance();

                        UiError = false;
                        SuccessfulComputatie = true;
                    }
                }
                else
                {
                    UiError = false;
                }
            }
            if (SuccessfulComputatie)
            {
                if (UiError)
                {
                    UpdateView(true);
                }
            }
            else
            {
                notify("Datum Transformation", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Wraps the source point feature, if any, in a featureset root; an empty root means there
        /// is no usable point.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement pcRoot = new XElement("featureset");
            PcxFeature tmp = BP1_ToFeature(template);
            if (tmp != null)
            {
                pcRoot.Add(tmp.Feature());
            }
            return pcRoot;
        }

        /// <summary>
        /// Builds a batch request holding source and target CRS features, the point set and flags
        /// for files to create, module id, geo target type and degree unit. When there is no point
        /// or a datum ID is empty, the plain featureset is returned instead.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType geofill = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit MU = PcxFeature.metricUnit.deg;
            PcxFeature targetProjection = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature sourceProjection = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            bool TransfoOk = false;
            string srcDatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            string tgtDatumID = cdRepository.CheckDatumID(vdObject.DestinationDatum);

            // With file input the point is built as a template, so it is included even if it is
            // not valid.
            XElement setofPoints = CreateFeatureSet(IsInputWithFile());
            if (setofPoints.HasElements && (srcDatumID.Length > 0) && (tgtDatumID.Length > 0))
            {
                sourceProjection.CreateCoordinateReferenceSystem("longlat", 
                    cdRepository.GetDatumString(srcDatumID), "PCTrans");
                targetProjection.CreateCoordinateReferenceSystem("longlat",
                    cdRepository.GetDatumString(tgtDatumID), "PCTrans");

                TransfoOk = true;
            }
            if (TransfoOk)
            {
                XElement flags = new XElement("batchflags");
                flags.Add(new XElement("createFiles", FilesToCreate));
                flags.Add(new XElement("trxCode", Module.Id));
                flags.Add(new XElement("targetType", geofill));
                flags.Add(new XElement("targetUnit", MU));

                // This is the first step of the batch, so it gets no parent step.
                XElement step = CreateStep(sourceProjection, targetProjection, setofPoints, FilesToCreate);    //the first step has no parent
                return SetBatchInput(step, null, flags, Module.Name);
            }
            return setofPoints;
        }

        #endregion
    }
}
