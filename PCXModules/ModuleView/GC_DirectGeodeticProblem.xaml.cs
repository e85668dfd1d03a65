/*
 * Implements a WPF screen that solves the direct geodetic problem: from a source point, an
 * azimuth, a distance and a line type, it finds a destination point and a back azimuth. The
 * vdObject is the shared state. UpdateParams copies every control value into it, and UpdateView
 * copies its values back, either to all controls or to the output ones only. A compute request
 * either runs the solver locally in NoLogCalculation or, when logging is on or input comes from a
 * file, builds batch XML for InvokeBatch. Batch results return through SetBatchResult. Any edit to
 * the source point, vector or line type clears the previous result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary;
using PCXModules.ModuleData;
using PCXDataLayer;
using System.Xml.Linq;
using PCTransGeodetic;
using TransformationParameters;
using PCXFeature;
using FeatureXML;
using System.Windows.Controls.Primitives;
using PCXModules.ModuleView;
using System.Reflection;
using PCXModules;
using FeatureXML.Entiteiten;
using PCXUserControls;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for GC_DirectGeodeticProblem.xaml
    /// </summary>
    public partial class GC_DirectGeodeticProblem : BaseScreen
    {
        /// <summary>
        /// Three panels built in InitializeScreen: bp1 holds the source input, bp2 the line-type
        /// choice and bp3 the read-only destination output.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private DiffVector srcDiffVector;
        private LineTypePanel LineType;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        private DiffVector dstDiffVector;

        /// <summary>
        /// Holds the values for both input and result; every handler calls UpdateParams before
        /// reading it, so controls and this object stay in step.
        /// </summary>
        private vdGCDirect vdObject;
        /// <summary>
        /// Tracks a point chosen from the POI list: Hit right after selection, Go after the first
        /// following data change, Set once a later edit has cleared the list selection.
        /// </summary>
        private SHG POIselection;

        private module Module;
        private string ActionIs;


        /// <summary>
        /// Raised by bp1_ChangeDatum when the source coordinator asks for a new datum; the host is
        /// expected to answer through SetDatum.
        /// </summary>
        public event EventHandler ChangeDatum;

        public GC_DirectGeodeticProblem(vdGCDirect VD, module moduleInfo, InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            // Dependencies are stored before InitializeScreen runs, because it reads UserSettings,
            // KnownPOIDB, Module and vdObject.
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            InitializeScreen(CBPoint);
            // Panel rendering waits for Loaded, when the input and output file settings are
            // available to the panels.
            this.Loaded += GC_DirectGeodeticProblem_Loaded;
        }

        /// <summary>
        /// A pasted point always goes to the source field; the destination is output only.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB) { SrcField.Point = PointFromCB; }

        /// <summary>
        /// Both coordinators get the new datum, then UpdateParams captures it and the change
        /// handler runs, so a result computed in the old datum is discarded.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            SrcField.ChangeDatum(datumID);
            DstField.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the batch reply. With a single feature result, the first feature of each set
        /// becomes the destination point and any later feature supplies the back azimuth. Otherwise
        /// the created file names are reported, and errors, including exceptions, become error
        /// notifications.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult batch = new batchResult(batchResult);
                if (!batch.IsError())
                {
                    if (batch.IsFeature())
                    {
                        string message = string.Empty;
                        if (batch.HasOneFeature())
                        {
                            foreach (XElement xF in batch.featureSet())
                            {
                                // The counter restarts for each feature set, so the first feature
                                // in every set is read as the point.
                                int featureNr = 0;
                                foreach (XElement feature in xF.Elements("feature"))
                                {
                                    if (featureNr == 0)
                                    {
                                        // Builds a Point entity from the feature's coordinates and
                                        // special attributes and stores it as the array form that
                                        // UpdateParams also uses.
                                        vdObject.DestinationPoint = new FeatureXML.Entiteiten.Point(batch.pointA(feature), batch.special(feature)).PointInArray();
                                    }
                                    else
                                    {
                                        // Later features carry azimuth and distance data; only the
                                        // B-to-A azimuth is kept.
                                        AziDis point = new AziDis(batch.AziDis(feature));
                                        vdObject.dstBAzimuth = point.azimuthBA;
                                    }
                                    featureNr++;
                                }
                            }

                            message = "Action Logged in session file.";
                        }
                        else
                        {
                            message = "Batch process done.";
                        }
                        // Only the output controls are refreshed, so the user's input is not
                        // overwritten by the reply.
                        UpdateView(true);
                        notify("Batch", "", message);
                    }
                    else
                    {
                        if (batch.IsBatchFile())
                            notify("Batch", batch.BatchFile(), "create file");
                        if (batch.IsFeatureFile())
                            notify("Batch", batch.FeatureFile(), "create file");
                    }
                }
                else
                    notify("Batch", batch.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            catch (Exception ex) { notify("Batch", ex.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }

        /// <summary>
        /// Syncs from the controls before exposing the object, so the caller sees the current
        /// screen state.
        /// </summary>
        public override void GetViewDataObject()
        {
            UpdateParams();
            ViewDataObject = vdObject;
        }

        public override PCXLibrary.DataFormat GetIODataFormat() { return UserSettings.IO_format; }

        public override void SetIODataFormat(PCXLibrary.DataFormat DF) { UserSettings.IO_format = DF; }

        /// <summary>
        /// With template true, the feature set contains a line feature even when the input values
        /// are incomplete.
        /// </summary>
        public override void GetModuleInputSchema(bool template) { InputSchema = CreateFeatureSet(template).ToString(); }

        /// <summary>
        /// When the input is incomplete, CreateBatchContent yields an empty feature set and no
        /// batch is started.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement batch = CreateBatchContent(FilesToCreate);
            if (batch.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batch, UserSettings.IO_format);
            }
        }

        private void GC_DirectGeodeticProblem_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            // The file paths start as null, and the panels render with them on Loaded.
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;
            // An empty source or destination datum falls back to the user's source datum
            // preference, so both start in the same datum.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
                vdObject.DestinationDatum = UserSettings.SrcDatum;
            // POI features are offered only when at least one POI database name exists.
            bool POIsAreThere = KnownPOIDB.DBNames().Count() > 0 ? true : false;
            bool StoreAllowed = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(POIsAreThere, StoreAllowed);
            SrcPanel.SetDefaultBP1();
            // A value of -1 tells the read-file option that no batch data is attached.
            int BatchDataType = BatchData == null ? -1 : BatchData.GetTypeNr();
            SrcPanel.AddReadFile(BatchDataType, 2);
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);

            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            // Heights are disabled on input; the computation works on latitude and longitude only.
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBpointAction);
            // Paste starts enabled only if a clipboard point was passed in.
            SrcField.SetPaste(CBPoint == null ? false : true);
            SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

            // Source vector: azimuth and distance are editable in the user's preferred accuracy;
            // height is off.
            srcDiffVector = new DiffVector();
            srcDiffVector.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            srcDiffVector.Activate(true);
            srcDiffVector.EnableHeight(false);
            srcDiffVector.EnableDistance(true, true);

            bp1 = new BasePanel1(SrcPanel);
            // The POI list panel appears only when databases exist; otherwise bp1 shows the
            // coordinator and vector alone.
            if (POIsAreThere)
                bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);
            bp1.AddPanelElement(srcDiffVector);

            LineType = new LineTypePanel();

            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(LineType);

            DstPanel = new MenuPanel(POIsAreThere, StoreAllowed);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            bool BatchOutput = BatchData == null ? false : BatchData.HasOutputfile();
            DstPanel.AddStoreFile(BatchOutput);
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            DstField = new Coordinator();
            DstField.TypeOfCoordinate = CoordinateType.geo;
            DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstField.SetAdditionalHeightText(" above ellipsoid");
            DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBpointAction);
            // The destination coordinator only displays results: no input, no height and a
            // read-only datum.
            DstField.EnableInput = false;
            DstField.EnableHeight = false;
            DstField.DatumFieldReadonly = true;

            dstDiffVector = new DiffVector();
            dstDiffVector.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            // The destination vector is inactive. It shows the back azimuth (with its DMS mode
            // enabled) in place of the forward azimuth.
            dstDiffVector.Activate(false);
            dstDiffVector.EnableHeight(false);
            dstDiffVector.EnableAzimuth(false);
            dstDiffVector.EnableAzimuthB(true);
            dstDiffVector.EnableDMSModeB(true);
            dstDiffVector.EnableDistance(true, false);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            bp3.AddPanelElement(dstDiffVector);

            // Controls are filled from vdObject before the DataChanged handlers below are
            // attached, so this first fill does not trigger CleanResult.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            // Any change to the source point, the source vector or the line type goes through
            // SrcField_DataChanged, which discards the stale result.
            SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            srcDiffVector.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            LineType.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;

            // Compute requests from the base screen are handled by
            // GC_DirectGeodeticProblem_StartCompute.
            StartCompute += GC_DirectGeodeticProblem_StartCompute;
        }

        /// <summary>
        /// A null or empty name leaves the current list unchanged; otherwise the point geometries
        /// of that store become the list shown in PoiPanel.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        #region SrcPoint

        /// <summary>
        /// Stores the line feature (source point, azimuth, distance) in the source datum;
        /// BP1_ToFeature returns null when any of these is missing.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature pcxPoint = BP1_ToFeature();
            if (pcxPoint != null)
                StoreFeatureToDB(pcxPoint, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("DirectGeodeticProblem", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature pcxPoint = BP1_ToFeature();
            if (pcxPoint != null)
                UpdateFeature(pcxPoint, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("DirectGeodeticProblem", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Filters features of point geometry in the active store.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        private void SrcField_CBpointAction(object sender, CBAttrib e)
        {
            // Enables paste on the source field before handing the clipboard action to
            // CopyPastePoint.
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Controls are synced first, because UpdateView below rewrites every input control
            // from vdObject.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                vdObject.SourcePointObject = fc.Point();
                // Marks the selection as fresh so the data change that follows does not
                // immediately clear the list selection.
                POIselection = SHG.Hit;
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a selection that adds an item switches the POI database; a cleared selection is
            // ignored.
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // The result is cleared on every input change. The POI state then steps from Hit to
            // Go, and from Go the list selection is cleared because the point no longer matches
            // the chosen POI.
            CleanResult();
            if (POIselection == SHG.Hit)
                POIselection = SHG.Go;
            else if (POIselection == SHG.Go)
            {
                PoiPanel.selectPoiItem("");
                POIselection = SHG.Set;
            }
            UpdateView(true);
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // Syncs the controls before raising ChangeDatum, so the handler sees current values.
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Builds a line feature from the source input. Azimuth is in degrees unless the source
        /// unit is radians, and distance is in metres unless it is NM. The back azimuth is left as
        /// NaN. The line is a loxodrome only when LineType equals "Loxodrome". A template is always
        /// built; otherwise the point must be valid and azimuth and distance non-NaN, or null is
        /// returned.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool templateYes = true;
            PcxFeature pcxLine = null;
            PcxFeature.metricUnit azimuthUnit = PcxFeature.metricUnit.deg;
            if (vdObject.srcAzimuthUnit.Equals(PCXLibrary.azimuthUnit.rad)) azimuthUnit = PcxFeature.metricUnit.rad;
            PcxFeature.metricUnit disUnit = PcxFeature.metricUnit.m;
            if (vdObject.srcDistanceUnit.Equals(distanceUnit.NM)) disUnit = PcxFeature.metricUnit.NM;
            bool loxo = vdObject.LineType.CompareTo("Loxodrome") == 0 ? true : false;
            if (template)
            {
                if (template == templateYes)
                {
                    pcxLine = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxLine.CreateLineFeature(vdObject.SourcePoint, vdObject.srcAzimuth, double.NaN, azimuthUnit, vdObject.srcDistance, disUnit, loxo, template);
                }
            }
            else if (IsValidPoint(vdObject.SourcePoint) && !double.IsNaN(vdObject.srcAzimuth) && !double.IsNaN(vdObject.srcDistance))
            {
                pcxLine = new PcxFeature(PcxFeature.SpecialType.geo);
                pcxLine.CreateLineFeature(vdObject.SourcePoint, vdObject.srcAzimuth, double.NaN, azimuthUnit, vdObject.srcDistance, disUnit, loxo, template);
            }
            return pcxLine;
        }

        /// <summary>
        /// Returns an empty featureset element when no feature could be built; callers test
        /// HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = new XElement("featureset");
            PcxFeature pcxLine = BP1_ToFeature(template);
            if (pcxLine != null)
                featureSet.Add(pcxLine.Feature());
            return featureSet;
        }
        #endregion

        #region DstPoint

        /// <summary>
        /// Stores the destination point in the destination datum, in the same store used for the
        /// source POIs.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature pcxPoint = BP3_ToFeature();
            if (pcxPoint != null)
                StoreFeatureToDB(pcxPoint, vdObject.DestinationDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("DirectGeodeticProblem", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature pcxPoint = BP3_ToFeature();
            if (pcxPoint != null)
                UpdateFeature(pcxPoint, vdObject.DestinationDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("DirectGeodeticProblem", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        private void DstField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// Returns null unless the destination holds a valid point, so storing before a computation
        /// produces an error notice.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature pcxPoint = null;
            if (IsValidPoint(vdObject.DestinationPoint))
            {
                pcxPoint = new PcxFeature(PcxFeature.SpecialType.geo);
                pcxPoint.CreatePointFeature(vdObject.DestinationPoint, PcxFeature.metricUnit.deg, false);
            }
            return pcxPoint;
        }

        #endregion

        #region ModuleData

        /// <summary>
        /// Copies every control value into vdObject, including the output fields, so results shown
        /// on screen also take part in store and batch actions.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourcePoint = SrcField.GetPoint();
            vdObject.SourceDatum = SrcField.GetPointDatum();
            vdObject.LineType = LineType.LineType;
            vdObject.DestinationPoint = DstField.GetPoint();
            vdObject.DestinationDatum = DstField.GetPointDatum();
            vdObject.srcAzimuth = srcDiffVector.Azimuth;
            vdObject.srcAzimuthUnit = srcDiffVector.AzimuthUnit;
            vdObject.srcDistance = srcDiffVector.Distance;
            vdObject.srcDistanceUnit = srcDiffVector.DistanceUnit;
            vdObject.dstBAzimuth = dstDiffVector.AzimuthB;
            vdObject.dstAzimuthUnit = dstDiffVector.AzimuthUnit;
        }

        /// <summary>
        /// With dstOnly true, only the result controls are written, leaving the user's input in
        /// place.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            //output
            DstField.Point = vdObject.DestinationPointObject;
            dstDiffVector.AzimuthB = vdObject.dstBAzimuth;
            dstDiffVector.AzimuthUnit = vdObject.dstAzimuthUnit;
            //input
            if (!dstOnly)
            {
                SrcField.Point = vdObject.SourcePointObject;
                LineType.LineType = vdObject.LineType;
                srcDiffVector.Azimuth = vdObject.srcAzimuth;
                srcDiffVector.AzimuthUnit = vdObject.srcAzimuthUnit;
                srcDiffVector.Distance = vdObject.srcDistance;
                srcDiffVector.DistanceUnit = vdObject.srcDistanceUnit;
            }

        }

        /// <summary>
        /// Clears the destination point and sets the back azimuth to NaN, which BP3_ToFeature and
        /// the view treat as no result.
        /// </summary>
        private void CleanResult()
        {
            vdObject.DestinationPointClean();
            vdObject.dstBAzimuth = double.NaN;

        }

        #endregion

        /// <summary>
        /// Syncs and clears the old result first. Logging or file input sends the request through
        /// the batch path, and otherwise it is solved locally. In either case the file-input
        /// selection is reset afterwards.
        /// </summary>
        private void GC_DirectGeodeticProblem_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);

            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement batch = CreateBatchContent();
                if (batch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(batch, UserSettings.IO_format);
                }
                else
                {
                    // Reached when no feature set could be built from the current input.
                    notifyStartBatchError();
                }
            }
            else
            {
                NoLogCalculation();
            }
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// Solves locally. It requires a valid point, a datum known to the repository and non-NaN
        /// azimuth and distance. The datum is turned into a longlat CRS string, whose axis and
        /// flattening feed the solver.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] SourcePoint = vdObject.SourcePoint;
            // Passed to the solver as false, then reused as the success flag that decides between
            // refreshing the view and reporting an error.
            bool LoggedCalculation = false;
            string DatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);

            if (IsValidPoint(SourcePoint) && (DatumID.Length > 0) && !double.IsNaN(vdObject.srcAzimuth) && !double.IsNaN(vdObject.srcDistance))
            {
                //gather parameters
                TransformationParameters.TransformationParameters getParams = new TransformationParameters.TransformationParameters();
                string[] pcTransParms = new string[] { };
                string crs = getParams.CRSPCTrans(DatumID, "longlat", pcTransParms);
                AxisAndFlattening axisflat = GetAxisFlat(crs);
                if (axisflat.AxisIsOK && axisflat.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic Geodetic = new PCTransGeodetic.PCTransGeodetic();
                    bool loxo = vdObject.LineType.CompareTo("Loxodrome") == 0 ? true : false;
                    double[] DestinationPoint = Geodetic.DirectGeodeticProblem(axisflat.Axis, axisflat.Flattening, vdObject.srcDistance, vdObject.srcDistanceUnit.ToString(),
                                                    vdObject.srcAzimuth, SourcePoint, LoggedCalculation, loxo);
                    // A reply needs more than three elements; for example, a four-element array
                    // gives the destination point plus the back azimuth at index 3.
                    if (DestinationPoint.Count() > 3)
                    {
                        vdObject.DestinationPoint = DestinationPoint;
                        vdObject.dstBAzimuth = DestinationPoint[3];
                        LoggedCalculation = true;
                    }
                }
            }
            if (LoggedCalculation)
                UpdateView(true);
            else
                notify("DirectGeodeticProblem", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }


        /// <summary>
        /// Wraps the feature set in a batch step with a longlat CRS built from the source datum and
        /// batchflags (file count, module id, geo target, degree unit). When no CRS can be built,
        /// the feature set itself is returned.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType SpecialType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit distUnit = PcxFeature.metricUnit.deg;

            //feature set including proper crs
            PcxFeature pcxCrs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool isOk = false;
            string DatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            // A file-driven input uses template mode, so a feature is produced even when the
            // on-screen values are incomplete.
            XElement featureSet = CreateFeatureSet(IsInputWithFile());
            if (featureSet.HasElements && (DatumID.Length > 0))
            {
                pcxCrs.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(DatumID), "PCTrans");
                isOk = true; //crs created
            }

            if (isOk)
            {
                XElement settings = new XElement("batchflags");
                // FilesToCreate is 0 for a normal compute; CreateBatchFiles passes the requested
                // count.
                settings.Add(new XElement("createFiles", FilesToCreate));
                settings.Add(new XElement("trxCode", Module.Id));
                settings.Add(new XElement("targetType", SpecialType));
                settings.Add(new XElement("targetUnit", distUnit));

                XElement batchStep = CreateStep(pcxCrs, null, featureSet, FilesToCreate);
                return SetBatchInput(batchStep, null, settings, Module.Name);
            }

            return featureSet;
        }

    }
}
