/*
 * Screen that takes a geographic origin point and a circle (centre, radius and a line type for
 * each) and shows two result points, each with azimuth, back azimuth and distance, from a geodetic
 * tangent-to-circle computation. Input sits in three panels built once in InitializeScreen.
 * vdObject is the shared model: UpdateParams fills it from the controls and UpdateView writes it
 * back to them. A compute request either calls TangentToCircle directly, using ellipsoid axis and
 * flattening taken from the source datum, or packs the inputs into batch XML whose reply comes
 * back through SetBatchResult. Both routes store distances in metres and then convert them to the
 * unit each result control shows. Two POI lists, one for points and one for circles, can fill or
 * store the origin and the circle, and UsePoiPanel2 records which list a refresh belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GeneralControls;
using GeneralUserControls;
using GeneralUserControls.NotificationCentre;
using PCXLibrary;
using PCXLibrary.POI;
using PCXLibrary.Converters;
using PCXUserControls;
using PCXDataLayer;
using PCXFeature;
using PCXModules.ModuleData;
using PCTransGeodetic;

namespace PCXModules.ModuleView 
{
    /// <summary>
    /// Interaction logic for GC_TangentCircle.xaml
    /// </summary>
    public partial class GC_TangentCircle : BaseScreen
    {
        /// <summary>
        /// Panel containers for origin input, circle input and results. Each gets its menu panel
        /// and child controls in InitializeScreen and is rendered on Loaded.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        // panel 1

        private MenuPanel SrcPanel1;
        /// <summary>
        /// POI picker for the origin, filled from the geo_POINT query of the chosen store.
        /// </summary>
        private KnownPLCPanel PoiPanel1;

        /// <summary>
        /// Origin input. Its datum is the source datum that UpdateParams reads, and its paste
        /// action sets PasteForPointX to 1.
        /// </summary>
        private Coordinator SrcOriginPoint;
        private LineTypePanel SrcLinesType;

        // panel 2

        private MenuPanel SrcPanelCircle;
        /// <summary>
        /// POI picker for the circle, filled from the geo_CIRCLE query. Choosing an entry sets the
        /// centre, the radius line type and, when present, the radius and its unit.
        /// </summary>
        private KnownPLCPanel PoiPanel2;

        /// <summary>
        /// Circle centre input. Its paste action sets PasteForPointX to 2.
        /// </summary>
        private Coordinator CircleCentreCoordinate;
        /// <summary>
        /// Radius input with azimuth and height disabled. Only its distance-unit changes are
        /// handled, through CircleRadiusLine_DataChanged.
        /// </summary>
        private DiffVector CircleRadiusLine;
        private LineTypePanel CircleRadiusLineType;

        // panel 3

        private MenuPanel DstPanel;
        /// <summary>
        /// Result controls for the two tangent lines: each point with its azimuth, back azimuth and
        /// distance. They take no user input and are written by UpdateView.
        /// </summary>
        private Coordinator DstFieldPointP1;
        private DiffVector AZInfoDstFieldP1;
        private Coordinator DstFieldPointP2;
        private DiffVector AZInfoDstFieldP2;

        /// <summary>
        /// Shared model between the controls and both compute routes. It is also handed out as
        /// ViewDataObject before a batch starts.
        /// </summary>
        private vdGCTangentCircle vdObject;

        /// <summary>
        /// Selects which coordinate receives a clipboard paste: 1 for the origin, 2 for the circle
        /// centre. The default 0 makes SetPointFromClipBoard do nothing.
        /// </summary>
        private int PasteForPointX;
        /// <summary>
        /// True after a circle-panel POI action, false after an origin-panel one. RefreshPOIList
        /// uses it to pick the list to reload.
        /// </summary>
        private bool UsePoiPanel2;

        private module Module;
        private string ActionIs;

        /// <summary>
        /// Raised when either input coordinate asks for a new datum, after vdObject has been synced
        /// from the controls.
        /// </summary>
        public event EventHandler ChangeDatum;

        #region Module Initialisation

        /// <summary>
        /// Stores the collaborators before InitializeScreen, because that method reads
        /// UserSettings, KnownPOIDB and vdObject. Panel rendering waits for the Loaded event.
        /// </summary>
        public GC_TangentCircle(vdGCTangentCircle VD, module moduleInfo, InfraProcessing pdl, PCXLibrary.Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();
            vdObject = VD;

            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;

            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            // CBPoint only decides whether paste starts enabled on the two input coordinates.
            InitializeScreen(CBPoint);
            Loaded += new System.Windows.RoutedEventHandler(GC_TangentCircle_Loaded);
        }

        #endregion
        #region Public Procedures

        /// <summary>
        /// Routes a pasted point to the coordinate whose paste action ran last.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if (PasteForPointX == 1) SrcOriginPoint.Point = PointFromCB;
            else if (PasteForPointX == 2) CircleCentreCoordinate.Point = PointFromCB;
        }

        /// <summary>
        /// Applies the datum to all four coordinate controls. It then pulls the fields back into
        /// vdObject and runs the same path as a user edit, which clears the results and rewrites
        /// the result panel.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            SrcOriginPoint.ChangeDatum(datumID);
            CircleCentreCoordinate.ChangeDatum(datumID);

            DstFieldPointP1.ChangeDatum(datumID);
            DstFieldPointP2.ChangeDatum(datumID);

            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            // Reloads the list of whichever panel acted last, so a store in the circle panel
            // refreshes the circle list.
            if (UsePoiPanel2) RefreshPoiList2(DBName);
            else RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult BR = new batchResult(batchResult);
                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        string MSG = string.Empty;
                        if (BR.HasOneFeature())
                        {
                            foreach (XElement XML in BR.featureSet())
                            {
                                // The counter restarts for each feature set element and decides
                                // which result slot the next feature fills.
                                int index = 0;
                                foreach (XElement XMLe in XML.Elements("feature"))
                                {
                                    if (index == 0)
                                    {
                                        vdObject.TangentLine1Point = new FeatureXML.Entiteiten.Point(BR.pointA(XMLe), BR.special(XMLe)).PointInArray();
                                        index++;
                                    }
                                    else if (index == 1)
                                    {
                                        FeatureXML.Entiteiten.AziDis AD = new FeatureXML.Entiteiten.AziDis(BR.AziDis(XMLe));
                                        vdObject.TangentLine1Azimuth = AD.azimuthAB;
                                        vdObject.TangentLine1BAzimuth = AD.azimuthBA;
                                        vdObject.TangentLine1Distance = AD.distance;
                                        // Marked as metres before SetDistance, so the unit
                                        // comparison there converts the value when the control
                                        // shows another unit.
                                        vdObject.TangentLine1DistanceUnit = distanceUnit.m;
                                        SetDistance(true);
                                        index++;
                                    }
                                    else if (index == 2)
                                    {
                                        vdObject.TangentLine2Point = new FeatureXML.Entiteiten.Point(BR.pointA(XMLe), BR.special(XMLe)).PointInArray();
                                        index++;
                                    }
                                    else if (index == 3)
                                    {
                                        FeatureXML.Entiteiten.AziDis AD = new FeatureXML.Entiteiten.AziDis(BR.AziDis(XMLe));
                                        vdObject.TangentLine2Azimuth = AD.azimuthAB;
                                        vdObject.TangentLine2BAzimuth = AD.azimuthBA;
                                        vdObject.TangentLine2Distance = AD.distance;
                                        vdObject.TangentLine2DistanceUnit = distanceUnit.m;
                                        SetDistance(false);
                                    }
                                }
                            }
                            MSG = "Action Logged in session file.";
                        }
                        else
                        {
                            MSG = "Batch process done.";
                        }
                        // Only the result panel is rewritten, so source edits on screen are left
                        // as they are.
                        UpdateView(true);
                        notify("Batch", "", MSG);
                    }
                    else
                    {
                        if (BR.IsBatchFile()) notify("Batch", BR.BatchFile(), "create file");
                        if (BR.IsFeatureFile()) notify("Batch", BR.FeatureFile(), "create file");
                    }
                }
                else
                {
                    // A reply flagged as an error is reported with its batch error text.
                    notify("Batch", BR.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception E)
            {
                // Any exception while reading or applying the reply is shown as an error
                // notification instead of propagating.
                notify("Batch", E.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Syncs from the controls first, so the exposed object matches the screen at this
            // moment.
            UpdateParams();
            ViewDataObject = vdObject;
        }

        public override DataFormat GetIODataFormat() { return UserSettings.IO_format; }
        public override void SetIODataFormat(DataFormat DF) { UserSettings.IO_format = DF; }
        public override void GetModuleInputSchema(bool template)
        {
            // template is passed to both feature builders. When true, the point and circle are
            // built even if the inputs are not valid.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate ends up in the createFiles element of batchflags. Empty content means no
        /// features or no known datum, and notifyStartBatchError reports it.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement batchInput = CreateBatchContent(FilesToCreate);
            if (batchInput.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batchInput, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        #endregion

        private void GC_TangentCircle_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The origin and result panels get the input and output file names; bp2 renders
            // without them.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Builds the three panels and wires their events in a fixed order. vdObject gets its
        /// default datums and its radius and result defaults from the new controls, and both POI
        /// lists are filled. UpdateView then copies vdObject into the controls and subscribes the
        /// input change handlers, and only after that are the result unit handlers attached.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;

            FileWithInputData = null;
            FileForOutputData = null;

            if (string.IsNullOrEmpty(vdObject.SourceDatum)) vdObject.SourceDatum = UserSettings.SrcDatum;
            // An empty destination datum also falls back to the source datum setting, so both
            // start on the same datum.
            if (string.IsNullOrEmpty(vdObject.DestinationDatum)) vdObject.DestinationDatum = UserSettings.SrcDatum;

            // POI pickers are added only when at least one POI database exists. The menu panels
            // are told whether this user may store into the active store.
            bool PoiDBAllow = KnownPOIDB.DBNames().Count() > 0 ? true : false;
            bool StorePOIAllow = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel1 = new MenuPanel(PoiDBAllow, StorePOIAllow);
            SrcPanel1.SetDefaultBP1();
            // -1 when there is no batch data.
            int filetype = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel1.AddReadFile(filetype, 2);
            SrcPanel1.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel1.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel1.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel1.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel1.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);

            SrcOriginPoint = new Coordinator();
            SrcOriginPoint.TypeOfCoordinate = CoordinateType.geo;
            SrcOriginPoint.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcOriginPoint.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcOriginPoint.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcOriginPoint.EnableHeight = false;
            SrcOriginPoint.EnableInput = true;
            SrcOriginPoint.CBpointAction += new EventHandler<CBAttrib>(SrcOriginPoint_CBpointAction);
            SrcOriginPoint.getNewDatum += new EventHandler(bp1_ChangeDatum);
            // Paste is offered only when a clipboard point was supplied.
            SrcOriginPoint.SetPaste(CBPoint == null ? false : true);

            SrcLinesType = new LineTypePanel();
            SrcLinesType.SetAdditionalText(" for tangents lines.");

            bp1 = new BasePanel1(SrcPanel1);
            if (PoiDBAllow) bp1.AddPanelElement(PoiPanel1);
            bp1.AddPanelElement(SrcOriginPoint);
            bp1.AddPanelElement(SrcLinesType);

            SrcPanelCircle = new MenuPanel(PoiDBAllow, StorePOIAllow);
            SrcPanelCircle.SetDefaultBP1();
            SrcPanelCircle.FilterPOI += new EventHandler(SrcPanelP2_FilterPOI);
            SrcPanelCircle.UpdatePOI += new EventHandler(SrcPanelP2_UpdatePOI);
            SrcPanelCircle.StorePOI += new EventHandler(SrcPanelP2_StorePOI);

            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi2_DBSelectionChanged);
            PoiPanel2.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi2_SelectionChanged);

            CircleCentreCoordinate = new Coordinator();
            CircleCentreCoordinate.TypeOfCoordinate = CoordinateType.geo;
            CircleCentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            CircleCentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            CircleCentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            CircleCentreCoordinate.EnableHeight = false;
            CircleCentreCoordinate.EnableInput = true;
            CircleCentreCoordinate.SetPaste(CBPoint == null ? false : true);
            CircleCentreCoordinate.CBpointAction += new EventHandler<CBAttrib>(CircleCentre_CBpointAction);
            CircleCentreCoordinate.getNewDatum += new EventHandler(bp1_ChangeDatum);

            CircleRadiusLine = new DiffVector();
            CircleRadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            CircleRadiusLine.EnableDMSMode(true);
            CircleRadiusLine.EnableAzimuth(false);
            CircleRadiusLine.EnableDistance(true, true);
            CircleRadiusLine.EnableHeight(false);
            CircleRadiusLine.EnableRadius(true);
            // Seeds the model's radius from the control's initial values, so an untouched control
            // and vdObject agree.
            vdObject.InitCircleRad(CircleRadiusLine.GetValues());

            CircleRadiusLineType = new LineTypePanel();
            CircleRadiusLineType.SetAdditionalText(" for radius.");

            bp2 = new BasePanel2(SrcPanelCircle);
            if (PoiDBAllow) bp2.AddPanelElement(PoiPanel2);
            bp2.AddPanelElement(CircleCentreCoordinate);
            bp2.AddPanelElement(CircleRadiusLine);
            bp2.AddPanelElement(CircleRadiusLineType);

            DstPanel = new MenuPanel(PoiDBAllow, StorePOIAllow);
            // Saving to an output file is offered only when batch data exists and reports an
            // output file.
            bool createOutputAllow = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(createOutputAllow);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            DstFieldPointP1 = new Coordinator();
            DstFieldPointP1.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPointP1.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP1.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP1.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP1.EnableHeight = false;
            // Result points are display-only and their datum selector is locked. SetDatum still
            // changes their datum.
            DstFieldPointP1.EnableInput = false;
            DstFieldPointP1.DatumFieldReadonly = true;

            AZInfoDstFieldP1 = new DiffVector();
            AZInfoDstFieldP1.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            // The result vector is inactive but keeps the distance with a unit choice and the back
            // azimuth in DMS. That unit choice is what AZInfoDstFieldP1_DataChanged reacts to.
            AZInfoDstFieldP1.Activate(false);
            AZInfoDstFieldP1.EnableHeight(false);
            AZInfoDstFieldP1.EnableAzimuthB(true);
            AZInfoDstFieldP1.EnableDMSModeB(true);
            AZInfoDstFieldP1.EnableDistance(true, true);
            vdObject.InitDstL1AziDis(AZInfoDstFieldP1.GetValues());

            DstFieldPointP2 = new Coordinator();
            DstFieldPointP2.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPointP2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP2.EnableHeight = false;
            DstFieldPointP2.EnableInput = false;
            DstFieldPointP2.DatumFieldReadonly = true;

            AZInfoDstFieldP2 = new DiffVector();
            AZInfoDstFieldP2.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            AZInfoDstFieldP2.Activate(false);
            AZInfoDstFieldP2.EnableHeight(false);
            AZInfoDstFieldP2.EnableAzimuthB(true);
            AZInfoDstFieldP2.EnableDMSModeB(true);
            AZInfoDstFieldP2.EnableDistance(true, true);
            vdObject.InitDstL2AziDis(AZInfoDstFieldP2.GetValues());

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldPointP1);
            bp3.AddPanelElement(AZInfoDstFieldP1);
            bp3.AddPanelElement(DstFieldPointP2);
            bp3.AddPanelElement(AZInfoDstFieldP2);

            // Both lists start from the active store. An empty store name leaves them unfilled.
            RefreshPoiList(KnownPOIDB.activeStore);
            RefreshPoiList2(KnownPOIDB.activeStore);

            UpdateView();

            // Subscribed only after the first UpdateView has written the result controls.
            AZInfoDstFieldP1.DataChanged += new EventHandler<ChangedDataType>(AZInfoDstFieldP1_DataChanged);
            AZInfoDstFieldP2.DataChanged += new EventHandler<ChangedDataType>(AZInfoDstFieldP2_DataChanged);

            // Show the structur of the screen

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;

            // This screen answers the base screen's compute request here.
            StartCompute += new EventHandler(GC_TangentCircle_StartCompute);
        }

        #region Point of Intrest

        /// <summary>
        /// An empty name is ignored and the previous store is kept. Otherwise the name becomes the
        /// store for later store, update and filter calls, and the list shows its point features.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        private void RefreshPoiList2(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                // The circle panel lists only geo_CIRCLE features from its own store.
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        /// <summary>
        /// Stores the origin as a new point POI in the origin panel's store. An origin that
        /// IsValidPoint rejects gives an error notification and nothing is stored.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature FEATURE = (BP1_ToFeature(false));
            if (FEATURE != null)
            {
                StoreFeatureToDB(FEATURE,
                    vdObject.SourceDatum,
                    Module.Name,
                    PoiSourceOpt1,
                    UserSettings.User,
                    PoiInput1Store);
            }
            else
            {
                notify("Tangent Circle", " ", "No proper input value", NotificationDisplay.severity.error);
                return;
            }
        }

        /// <summary>
        /// Like storing, but updates an existing POI with the current origin.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature FEATURE = (BP1_ToFeature(false));
            if (FEATURE != null)
            {
                UpdateFeature(FEATURE,
                    vdObject.SourceDatum,
                    Module.Name,
                    PoiSourceOpt1,
                    UserSettings.User,
                    PoiInput1Store);
            }
            else
            {
                notify("Tangent Circle", " ", "No proper input value", NotificationDisplay.severity.error);
                return;
            }
        }

        /// <summary>
        /// Filters the origin panel's store on point geometry, after syncing the model.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        /// <summary>
        /// Enables paste on both coordinates and marks the origin as the target before the base
        /// class handles the clipboard.
        /// </summary>
        private void SrcOriginPoint_CBpointAction(object sender, CBAttrib e)
        {
            SrcOriginPoint.SetPaste(true);
            CircleCentreCoordinate.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Any source edit makes the current results stale, so they are cleared. Only the result
        /// panel is rewritten, which leaves the control being edited untouched.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }

        private void CircleCentre_CBpointAction(object sender, CBAttrib e)
        {
            SrcOriginPoint.SetPaste(true);
            CircleCentreCoordinate.SetPaste(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Only a distance-unit change is handled: the unit is stored and the results are cleared.
        /// The radius value is not converted here; the next UpdateParams reads it from the control.
        /// </summary>
        private void CircleRadiusLine_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    CleanResult();
                    vdObject.CircleRadiusUnit = CircleRadiusLine.DistanceUnit;
                    UpdateView(true);
                }
            }
        }

        private void AZInfoDstFieldP1_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    SetDistance(true);
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Converts a tangent line's stored distance when its unit differs from the one its result
        /// control shows, then adopts that unit. A switch to NM multiplies by the reciprocal of
        /// 1852; a switch to any other unit multiplies by 1852. Example: 3704 m with the control on
        /// NM becomes 3704 × 0.00053996 = 2 NM, and switching back gives 2 × 1852 = 3704. Equal
        /// units leave the value untouched, so repeated calls change nothing.
        /// </summary>
        private void SetDistance(bool OnLine1)
        {
            if (OnLine1)
            {
                if (vdObject.TangentLine1DistanceUnit != AZInfoDstFieldP1.DistanceUnit)
                {
                    vdObject.TangentLine1DistanceUnit = AZInfoDstFieldP1.DistanceUnit;
                    double factor = vdObject.TangentLine1DistanceUnit == distanceUnit.NM ? 0.0005399568034557236 : 1852.0;
                    vdObject.TangentLine1Distance *= factor;
                }
            }
            else
            {
                if (vdObject.TangentLine2DistanceUnit != AZInfoDstFieldP2.DistanceUnit)
                {
                    vdObject.TangentLine2DistanceUnit = AZInfoDstFieldP2.DistanceUnit;
                    double factor = vdObject.TangentLine2DistanceUnit == distanceUnit.NM ? 0.0005399568034557236 : 1852.0;
                    vdObject.TangentLine2Distance *= factor;
                }
            }
        }

        private void AZInfoDstFieldP2_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    SetDistance(false);
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Syncs the model first so unsaved edits survive. It then replaces the origin with the
        /// chosen POI's point and rewrites all source fields with their handlers detached. Only the
        /// first added item is used.
        /// </summary>
        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                string poiID = e.AddedItems[0].ToString();
                PoiFeature POI = KnownPOIDB.GetFeature(poiID, PoiInput1Store);
                FeatureControl Feature = new FeatureControl(POI.FeatureGeo, UserSettings, -1);

                vdObject.OriginCoordinateObject = Feature.Point();

                UpdateView(false);
            }
        }

        /// <summary>
        /// Switching the origin panel's database reloads its list and makes the new name
        /// PoiInput1Store.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                string POIDB = e.AddedItems[0].ToString();
                RefreshPoiList(POIDB);
            }
        }

        /// <summary>
        /// Shared by both input coordinates. The model is synced before the host is told.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            if (ChangeDatum != null) ChangeDatum(this, e);
        }

        #region Panel 1 to / from Feature

        /// <summary>
        /// Builds a geographic point feature in degrees from the origin. With template true the
        /// feature is built whatever the origin holds. Otherwise null is returned when IsValidPoint
        /// rejects the origin, and callers turn that into an error or an empty feature set.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool CreateTestPoint = true;
            PcxFeature POINT = null;
            if (template)
            {
                if (template == CreateTestPoint)
                {
                    POINT = new PcxFeature(PcxFeature.SpecialType.geo);
                    POINT.CreatePointFeature(vdObject.OriginCoordinate, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.OriginCoordinate))
                {
                    POINT = new PcxFeature(PcxFeature.SpecialType.geo);
                    POINT.CreatePointFeature(vdObject.OriginCoordinate, PcxFeature.metricUnit.deg, false);
                }
            }
            return POINT;
        }

        #endregion

        #endregion
        #region Point of Intrest 2

        /// <summary>
        /// Stores the circle as a POI in the circle panel's store. A null feature, from an invalid
        /// centre or a NaN radius, gives an error notification.
        /// </summary>
        private void SrcPanelP2_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature FEATURE = (BP2_ToFeature(false));
            if (FEATURE != null)
            {
                StoreFeatureToDB(FEATURE,
                    vdObject.SourceDatum,
                    Module.Name,
                    PoiSourceOpt1,
                    UserSettings.User,
                    PoiInput2Store);
            }
            else
            {
                notify("Tangent Circle", " ", "No proper input value", NotificationDisplay.severity.error);
                return;
            }
        }

        /// <summary>
        /// Updates an existing circle POI with the current centre and radius.
        /// </summary>
        private void SrcPanelP2_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature FEATURE = (BP2_ToFeature(false));
            if (FEATURE != null)
            {
                UpdateFeature(FEATURE,
                    vdObject.SourceDatum,
                    Module.Name,
                    PoiSourceOpt1,
                    UserSettings.User,
                    PoiInput2Store);
            }
            else
            {
                notify("Tangent Circle", " ", "No proper input value", NotificationDisplay.severity.error);
                return;
            }
        }

        /// <summary>
        /// Filters the circle panel's store on circle geometry.
        /// </summary>
        private void SrcPanelP2_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            FilterFeature(PoiInput2Store, "geo_CIRCLE");
        }

        /// <summary>
        /// Takes the centre and radius line type from the chosen circle POI. If the feature yields
        /// a DiffVector, it also takes the radius and its unit; otherwise these keep the values
        /// just read from the controls. UpdateView(false) then rewrites all source fields.
        /// </summary>
        private void Poi2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                string poiID = e.AddedItems[0].ToString();
                PoiFeature POI = KnownPOIDB.GetFeature(poiID, PoiInput2Store);
                FeatureControl Feature = new FeatureControl(POI.FeatureGeo, UserSettings, -1);

                vdObject.CircleCentrePointObject = Feature.PointA();
                vdObject.CircleRadiusLineType = (string)Feature.LineType();

                DiffVector D = Feature.DiffVector() as DiffVector;
                if (D != null)
                {
                    vdObject.CircleRadiusUnit = D.DistanceUnit;
                    vdObject.CircleRadius = D.Distance;
                }
                UpdateView(false);
            }
        }

        /// <summary>
        /// Switching the circle panel's database reloads its list and makes the new name
        /// PoiInput2Store.
        /// </summary>
        private void Poi2_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = true;
                string POIDB = e.AddedItems[0].ToString();
                RefreshPoiList2(POIDB);
            }
        }

        #region Panel 2 to / from Feature

        /// <summary>
        /// Builds a geographic circle feature from the centre and radius, with azimuth in degrees
        /// and the radius unit mapped to the feature's metric unit. Outside template mode, a centre
        /// that IsValidPoint rejects or a NaN radius yields null.
        /// </summary>
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            bool CreateTestCircle = true;
            PcxFeature CIRCLE = null;

            // The radius counts as a loxodrome only when its line type is exactly "Loxodrome". Any
            // other text, including a different case, counts as not loxodrome.
            bool isLoxCenter = vdObject.CircleRadiusLineType.CompareTo("Loxodrome") == 0 ? true : false;

            ConvertPcxHydroType C = new ConvertPcxHydroType();
            PcxFeature.metricUnit Pcxazimuth = C.GetPcxMetric(azimuthUnit.deg);
            PcxFeature.metricUnit PcxdistanceUnit = C.GetPcxMetric(vdObject.CircleRadiusUnit);

            if (template)
            {
                if (template == CreateTestCircle)
                {
                    CIRCLE = new PcxFeature(PcxFeature.SpecialType.geo);
                    CIRCLE.CreateCircle(vdObject.CircleCentrePoint, Pcxazimuth, vdObject.CircleRadius, PcxdistanceUnit, isLoxCenter);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.CircleCentrePoint) && !double.IsNaN(vdObject.CircleRadius))
                {
                    CIRCLE = new PcxFeature(PcxFeature.SpecialType.geo);
                    CIRCLE.CreateCircle(vdObject.CircleCentrePoint, Pcxazimuth, vdObject.CircleRadius, PcxdistanceUnit, isLoxCenter);
                }
            }

            return CIRCLE;
        }

        #endregion

        #endregion
        #region Panel 1 and 2 to Feature

        /// <summary>
        /// Returns a featureset holding, in order, the origin point, the circle and a line
        /// definition that records whether the tangent lines are loxodromes. If either feature is
        /// null the element stays empty, which callers check with HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement FeatureSet = new XElement("featureset");

            PcxFeature POINT = BP1_ToFeature(template);
            PcxFeature CIRCLE = BP2_ToFeature(template);
            if ((POINT != null) && (CIRCLE != null))
            {
                bool isLoxLine = vdObject.TangentLineType.CompareTo("Loxodrome") == 0 ? true : false;

                PcxFeature LineType = new PcxFeature(PcxFeature.SpecialType.definition);
                LineType.CreateLineDefinition(isLoxLine);

                FeatureSet.Add(POINT.Feature());
                FeatureSet.Add(CIRCLE.Feature());
                FeatureSet.Add(LineType.Feature());
            }
            return FeatureSet;
        }

        #endregion

        /// <summary>
        /// Copies every control into vdObject, results included, so later writes (UpdateView,
        /// batch, POI) start from what is on screen. The source datum is taken from the origin
        /// control only.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.OriginCoordinate = SrcOriginPoint.GetPoint();
            vdObject.SourceDatum = SrcOriginPoint.GetPointDatum();
            vdObject.TangentLineType = SrcLinesType.LineType;

            vdObject.CircleCentrePointObject = CircleCentreCoordinate.Point;
            DOAzDist RadAz = CircleRadiusLine.GetValues();
            vdObject.CircleRadius = RadAz.Distance;
            vdObject.CircleRadiusUnit = RadAz.DistanceUnit;
            vdObject.CircleRadiusLineType = CircleRadiusLineType.LineType;

            vdObject.TangentLine1PointObject = DstFieldPointP1.Point;
            DOAzDist DstLine1 = AZInfoDstFieldP1.GetValues();
            vdObject.TangentLine1Azimuth = DstLine1.Azimuth;
            vdObject.TangentLine1BAzimuth = DstLine1.AzimuthB;
            vdObject.TangentLine1AzimuthUnit = DstLine1.AzimuthUnit;            
            vdObject.TangentLine1Distance = DstLine1.Distance;
            vdObject.TangentLine1DistanceUnit = DstLine1.DistanceUnit;

            vdObject.TangentLine2PointObject = DstFieldPointP2.Point;
            DOAzDist DstLine2 = AZInfoDstFieldP2.GetValues();
            vdObject.TangentLine2Azimuth = DstLine2.Azimuth;
            vdObject.TangentLine2BAzimuth = DstLine2.AzimuthB;
            vdObject.TangentLine2AzimuthUnit = DstLine2.AzimuthUnit;
            vdObject.TangentLine2Distance = DstLine2.Distance;
            vdObject.TangentLine2DistanceUnit = DstLine2.DistanceUnit;
        }

        /// <summary>
        /// Writes vdObject into the controls. With dstOnly false the source controls are rewritten
        /// too. Their DataChanged handlers are removed first so these writes do not clear the
        /// results, then added back; removing an equal delegate first keeps each handler subscribed
        /// once across repeated calls.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                SrcOriginPoint.DataChanged -= new EventHandler<ChangedDataType>(SrcField_DataChanged);
                SrcLinesType.DataChanged -= new EventHandler<ChangedDataType>(SrcField_DataChanged);

                CircleCentreCoordinate.DataChanged -= new EventHandler<ChangedDataType>(SrcField_DataChanged);
                CircleRadiusLine.DataChanged -= new EventHandler<ChangedDataType>(CircleRadiusLine_DataChanged);
                CircleRadiusLineType.DataChanged -= new EventHandler<ChangedDataType>(SrcField_DataChanged);

                SrcOriginPoint.Point = vdObject.OriginCoordinateObject;
                SrcLinesType.LineType = vdObject.TangentLineType;

                CircleCentreCoordinate.Point = vdObject.CircleCentrePointObject;
                CircleRadiusLine.Distance = vdObject.CircleRadius;
                CircleRadiusLine.DistanceUnit = vdObject.CircleRadiusUnit;
                CircleRadiusLineType.LineType = vdObject.CircleRadiusLineType;

                SrcOriginPoint.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);
                SrcLinesType.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);

                CircleCentreCoordinate.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);
                CircleRadiusLine.DataChanged += new EventHandler<ChangedDataType>(CircleRadiusLine_DataChanged);
                CircleRadiusLineType.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);
            }

            // Result fields are written on every call, from new DOAzDist objects built from the
            // model.
            DstFieldPointP1.Point = vdObject.TangentLine1PointObject;
            DOAzDist Line1AzDis = new DOAzDist();
            Line1AzDis.Azimuth = vdObject.TangentLine1Azimuth;
            Line1AzDis.AzimuthUnit = vdObject.TangentLine1AzimuthUnit;
            Line1AzDis.AzimuthB = vdObject.TangentLine1BAzimuth;
            Line1AzDis.Distance = vdObject.TangentLine1Distance;
            Line1AzDis.DistanceUnit = vdObject.TangentLine1DistanceUnit;
            AZInfoDstFieldP1.SetValues(Line1AzDis);

            DstFieldPointP2.Point = vdObject.TangentLine2PointObject;
            DOAzDist Line2AzDis = new DOAzDist();
            Line2AzDis.Azimuth = vdObject.TangentLine2Azimuth;
            Line2AzDis.AzimuthUnit = vdObject.TangentLine2AzimuthUnit;
            Line2AzDis.AzimuthB = vdObject.TangentLine2BAzimuth;
            Line2AzDis.Distance = vdObject.TangentLine2Distance;
            Line2AzDis.DistanceUnit = vdObject.TangentLine2DistanceUnit;
            AZInfoDstFieldP2.SetValues(Line2AzDis);
        }

        /// <summary>
        /// Empties both result points and sets their azimuths and back azimuths to NaN. Distances
        /// and units stay in vdObject.
        /// </summary>
        private void CleanResult()
        {
            vdObject.TangentLine1PointClean();
            vdObject.TangentLine2PointClean();
            vdObject.TangentLine1Azimuth = double.NaN;
            vdObject.TangentLine1BAzimuth = double.NaN;
            vdObject.TangentLine2Azimuth = double.NaN;
            vdObject.TangentLine2BAzimuth = double.NaN;
        }

        /// <summary>
        /// Syncs the model and clears the results, then picks a route. Logged calculations or file
        /// input go through a batch whose reply arrives through SetBatchResult; otherwise the
        /// computation runs here. The file input selection is reset after either route.
        /// </summary>
        private void GC_TangentCircle_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);
            
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement batchInput = CreateBatchContent();
                if (batchInput.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(batchInput, UserSettings.IO_format);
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
            SrcPanel1.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// Requires a valid origin and centre, a non-NaN radius and a non-empty datum id. Any
        /// failed check leaves the result null and raises one error notification.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] TangentCircle = null;
            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            
            if (IsValidPoint(vdObject.OriginCoordinate) && IsValidPoint(vdObject.CircleCentrePoint) && !double.IsNaN(vdObject.CircleRadius))
            {
                if (datumID.Length > 0)
                {
                    TransformationParameters.TransformationParameters T = new TransformationParameters.TransformationParameters();
                    string[] param = new string[] { };
                    // Asks for the datum's long/lat CRS header with no extra parameters.
                    // GetAxisFlat reads the ellipsoid axis and flattening from it.
                    string head =  T.CRSPCTrans(datumID, "longlat", param);

                    AxisAndFlattening AB = GetAxisFlat(head);
                    // TangentToCircle is called only when both the axis and the flattening were
                    // read. It gets the radius with its unit name and a loxodrome flag for each
                    // line type.
                    if (AB.AxisIsOK && AB.FlatIsOK)
                    {
                        PCTransGeodetic.PCTransGeodetic GEODET = new PCTransGeodetic.PCTransGeodetic();
                        bool isLoxLine = vdObject.TangentLineType.CompareTo("Loxodrome") == 0 ? true : false;
                        bool isLoxCenter = vdObject.CircleRadiusLineType.CompareTo("Loxodrome") == 0 ? true : false;
                        TangentCircle = GEODET.TangentToCircle(AB.Axis, AB.Flattening,
                            vdObject.OriginCoordinate, false, isLoxLine,
                            vdObject.CircleCentrePoint, false, vdObject.CircleRadius, vdObject.CircleRadiusUnit.ToString(), isLoxCenter);
                    }
                }
            }
            if (TangentCircle != null)
            {
                if (TangentCircle.Length >= 12)
                {
                    List<double> ResultTangent = TangentCircle.ToList();

                    vdObject.TangentLine1Point = ResultTangent.GetRange(0, 3).ToArray();

                    vdObject.TangentLine1Azimuth = ResultTangent[3];
                    vdObject.TangentLine1BAzimuth = ResultTangent[4];
                    vdObject.TangentLine1Distance = ResultTangent[5];
                    vdObject.TangentLine1DistanceUnit = distanceUnit.m;
                    // Converts the metre distance to the unit the result control shows.
                    SetDistance(true);

                    vdObject.TangentLine2Point = ResultTangent.GetRange(6, 3).ToArray();

                    vdObject.TangentLine2Azimuth = ResultTangent[9];
                    vdObject.TangentLine2BAzimuth = ResultTangent[10];
                    vdObject.TangentLine2Distance = ResultTangent[11];
                    vdObject.TangentLine2DistanceUnit = distanceUnit.m;
                    SetDistance(false);

                    UpdateView(true);
                }
            }
            else
            {
                notify("Tangent Circle", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Wraps the feature set in a single batch step, with a CRS built from the source datum and
        /// a batchflags block. That block carries the number of files to create, the module id, and
        /// a geographic degree target. When there are no features or the datum id is empty, the
        /// bare feature set is returned instead.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType pcxTarget = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit pcxUnit = PcxFeature.metricUnit.deg;

            PcxFeature coordinateReferenceSystem = new PcxFeature(
                PcxFeature.FeatureType.crs,
                PcxFeature.SpecialType.na);

            bool isCRSelected = false;
            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            // With file input the features are built as templates, so invalid on-screen values do
            // not empty the set.
            XElement FeatureSet = CreateFeatureSet(IsInputWithFile());
            if (FeatureSet.HasElements && datumID.Length > 0)
            {
                coordinateReferenceSystem.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(datumID), "PCTrans");
                isCRSelected = true;
            }

            if (isCRSelected)
            {
                XElement batchControl = new XElement("batchflags");
                batchControl.Add(new XElement("createFiles", FilesToCreate));
                batchControl.Add(new XElement("trxCode", Module.Id));
                batchControl.Add(new XElement("targetType", pcxTarget));
                batchControl.Add(new XElement("targetUnit", pcxUnit));

                XElement SingleStep = CreateStep(coordinateReferenceSystem, null, FeatureSet, FilesToCreate);
                return SetBatchInput(SingleStep, null, batchControl, Module.Name, null);
            }
            return FeatureSet;
        }
    }
}
