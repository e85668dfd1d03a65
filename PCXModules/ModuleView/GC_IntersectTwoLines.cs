/*
 * Lets the user define two lines and computes the point where they intersect, using the
 * ellipsoid's axis and flattening. Each line is given either by two points or by a start point
 * with azimuth and distance, and each can be marked as "Loxodrome". Panels bp1 and bp2 edit the
 * two lines and bp3 shows the read-only result. All of them share the view-data object vdObject:
 * UpdateParams copies panel values into it, and UpdateView writes them back. Start Compute either
 * calls the PCTransGeodetic intersection directly or builds a batch XML request, whose reply comes
 * back through SetBatchResult. POI panels load stored line features into vdObject, and the menu
 * panels store or update features built from it.
 */
namespace PCXModules.ModuleView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Xml.Linq;
    using System.Windows.Controls.Primitives;

    using PCXModules.ModuleData;

    using TransformationParameters;
    using PCTransGeodetic;

    using PCXLibrary;
    using PCXLibrary.POI;
    using PCXLibrary.Converters;
    using PCXUserControls;
    using PCXFeature;
    using PCXDataLayer;

    using GeneralControls;
    using GeneralUserControls.NotificationCentre;

    
    /// <summary>
    /// Screen that computes the intersection of two lines.
    /// </summary>
    public partial class GC_IntersectTwoLines : BaseScreen
    {
        #region private declarations
        /// <summary>
        /// The three panels are handed to the base screen as its panel 1, 2 and 3 controls in
        /// InitializeScreen. They are rendered only when the Loaded event fires.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        private MenuPanel SrcPanelL1;
        private KnownPLCPanel PoiPanel1;
        private LineDefinitionPanel Src1LDP;
        private LineTypePanel SrcLine1Type;

        private MenuPanel SrcPanelL2;
        private KnownPLCPanel PoiPanel2;
        private LineDefinitionPanel Src2LDP;
        private LineTypePanel SrcLine2Type;

        /// <summary>
        /// The result side: a menu to store the computed point in a POI database or a file, and a
        /// geographic coordinate display that the user cannot edit.
        /// </summary>
        private MenuPanel DstPanel;
        private Coordinator DstFieldPoint;

        
        /// <summary>
        /// The shared view-data object from the constructor. Every handler first syncs it from the
        /// panels and then reads from it or writes into it.
        /// </summary>
        private vdGCIntersectLS vdObject;
        private int PasteForPointX;
        private bool UsePoiPanel2;
        /// <summary>
        /// Tracks a POI pick per line through SHG states. Picking a POI sets Hit, the next data
        /// change moves it to Go, and the change after that clears the picker selection and sets
        /// Set.
        /// </summary>
        private SHG POIselection1;
        private SHG POIselection2;

        /// <summary>
        /// Module description: its Name becomes the screen header and the source label of stored
        /// features, and its Id is written as trxCode in batch requests.
        /// </summary>
        private PCXLibrary.module Module ; 
        private string ActionIs;
        #endregion

        /// <summary>
        /// Raised when either line panel asks for a new datum, so the owner of this screen can
        /// handle the datum choice.
        /// </summary>
        public event EventHandler ChangeDatum;

        #region Constructor

        /// <summary>
        /// The dependencies must be stored before InitializeScreen runs, because that method reads
        /// vdObject, UserSettings and KnownPOIDB. CBPoint only decides whether the paste buttons
        /// start enabled.
        /// </summary>
        public GC_IntersectTwoLines(vdGCIntersectLS VD, 
                                    PCXLibrary.module moduleInfo, 
                                    InfraProcessing pdl, 
                                    PCXLibrary.Defaults userPrefs, 
                                    PCXLibrary.DatumLibrary CDRepository, 
                                    PCXLibrary.POI.KnownDBHandler PoiDBs, 
                                    PCXUserControls.GeoCoordinate CBPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;

            ActionIs = Module.Acronym(0);
            InitializeScreen(CBPoint);

            // Rendering waits until Loaded, so the panels see FileWithInputData and
            // FileForOutputData as they stand at that time, not the nulls set in InitializeScreen.
            this.Loaded += new System.Windows.RoutedEventHandler (GC_IntersectLines_Loaded);
        }
        #endregion
        #region Methods
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            switch (PasteForPointX)
            {
                case 1 :
                    Src1LDP.LinePoint1 = PointFromCB;
                    break;
                case 2 :
                    Src1LDP.LinePoint2 = PointFromCB;
                    break;
                case 3 :
                    Src2LDP.LinePoint1 = PointFromCB;
                    break;
                case 4 :
                    Src2LDP.LinePoint2 = PointFromCB;
                    break;
            }
        }

        /// <summary>
        /// Pushes the datum into both line panels and the result panel, copies the panels back into
        /// vdObject, then clears the stale result and redraws only the destination point.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            Src1LDP.ChangeDatum(datumID);
            Src2LDP.ChangeDatum(datumID);
            DstFieldPoint.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        /// <summary>
        /// Only the list chosen by UsePoiPanel2 is reloaded from DBName; the changed flag is not
        /// read here.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            if (UsePoiPanel2)
                RefreshPoiList2(DBName);
            else
                RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the batch reply and takes one of four paths: an error is reported, a single
        /// feature result becomes the destination point, a multi-feature result only reports
        /// completion, and a reply without features announces the created files.
        /// </summary>
        public override void SetBatchResult(String batchResultString)
        {
            try
            {
                batchResult result = new batchResult(batchResultString);
                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        string action = String.Empty;

                        // Collects pointA from every feature of every featureset in the reply, but
                        // only the first collected point becomes the destination coordinate.
                        if (result.HasOneFeature())
                        {
                            List<FeatureXML.Entiteiten.Point> points = new List<FeatureXML.Entiteiten.Point>();
                            foreach (XElement XepgFeatureSet in result.featureSet())
                            {
                                foreach (XElement XepgFeature in XepgFeatureSet.Elements("feature"))
                                {
                                    points.Add(new FeatureXML.Entiteiten.Point(result.pointA(XepgFeature),
                                                                               result.special(XepgFeature)));
                                }
                            }
                            // If no feature was found, the destination keeps its current value,
                            // which StartCompute has already cleared.
                            if (points.Count() >= 1)
                                vdObject.DestinationCoordinate = points.ElementAt(0).PointInArray();

                            action = "Action Logged in session file.";
                        }
                        else
                            action = "Batch process done.";

                        // Only the destination display is refreshed here, so the line inputs are
                        // not rewritten and no DataChanged handler runs.
                        UpdateView(true);
                        notify("Batch", "", action, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // The two checks are independent, so a reply that created both a batch
                        // file and a feature file gives two notifications.
                        if (result.IsBatchFile())
                            notify("Batch", result.BatchFile(), "create file", NotificationDisplay.severity.information);
                        if (result.IsFeatureFile())
                            notify("Batch", result.FeatureFile(), "create file", NotificationDisplay.severity.information);
                    }
                }
                else
                    notify("Batch", result.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
            }
            catch (Exception ex)
            {
                // Any exception from parsing or applying the reply is shown as an error
                // notification and not passed on to the caller.
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Syncs first so that the object handed to the base screen holds the values currently
            // on screen.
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
            // With template true, the line features are built even from incomplete input.
            // Otherwise the schema is an empty featureset unless both lines are valid.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            // The panels must be read into vdObject before CreateBatchContent builds features from
            // it.
            UpdateParams();
            XElement batchContent = CreateBatchContent(FilesToCreate);
            // A batch request without child elements is not started; the user gets the start-error
            // notification instead.
            if (batchContent.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batchContent, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }
        #endregion
        #region private method
        /// <summary>
        /// Panels 1 and 3 get the input and output file names; panel 2 renders without them.
        /// </summary>
        private void GC_IntersectLines_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(PCXUserControls.GeoCoordinate CBPoint)
        {
            // Sets the header and empties the file selections, then builds the three panel trees
            // and subscribes to their events.
            ActionHeader = Module.Name;

            FileWithInputData = null;
            FileForOutputData = null;

            // An empty source or destination datum falls back to the user's source datum; both use
            // SrcDatum.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
                vdObject.DestinationDatum = UserSettings.SrcDatum;

            // The POI pickers are added to the panels only when at least one POI database exists.
            // Store permission depends on the active store and the current user.
            bool enablePOI = ((KnownPOIDB.DBNames().Count() > 0) ? true : false);
            bool allowStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanelL1 = new MenuPanel(enablePOI, allowStore);
            SrcPanelL1.SetDefaultBP1();
            // Without BatchData the read-file option gets type -1.
            int batchType = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanelL1.AddReadFile(batchType, 2);
            SrcPanelL1.FilterPOI += new EventHandler(SrcPanel1_FilterPOI);
            SrcPanelL1.UpdatePOI += new EventHandler(SrcPanel1_UpdatePOI);
            SrcPanelL1.StorePOI += new EventHandler(SrcPanel1_StorePOI);
            SrcPanelL1.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(this.Poi_DBSelectionChanged);
            PoiPanel1.ChangePoi += new EventHandler<SelectionChangedEventArgs>(this.Poi_SelectionChanged);

            // The editor opens in the mode saved in vdObject: two points, or a start point with
            // azimuth and distance.
            Src1LDP = new LineDefinitionPanel(vdObject.Line1DefinitionW2P);

            Src1LDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Src1LDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Src1LDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);
            Src1LDP.EnableHeightPs = false;
            Src1LDP.EnableInput = true;
            // Paste buttons start enabled only when a clipboard point was supplied; the CBGeoPoint
            // handlers enable all four once a point is copied.
            Src1LDP.SetPasteP1((CBPoint != null) ? true : false);
            Src1LDP.SetPasteP2((CBPoint != null) ? true : false);
            Src1LDP.CBpoint1Action += new EventHandler<CBAttrib>(SrcLDP1_CBGeoPoint1);
            Src1LDP.CBpoint2Action += new EventHandler<CBAttrib>(SrcLDP1_CBGeoPoint2);
            Src1LDP.getNewDatum += new EventHandler(bp1_ChangeDatum);

            // In azimuth/distance mode height, the second azimuth and DMS mode are disabled, and
            // distance input is enabled.
            Src1LDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Src1LDP.EnableHeightAd(false);
            Src1LDP.EnableAzimuthB(false);
            Src1LDP.EnableDMSModeB(false);
            Src1LDP.EnableDistance(true, true);

            SrcLine1Type = new LineTypePanel();

            // Panel order is the optional POI picker, then the line definition, then the line
            // type.
            bp1 = new BasePanel1(SrcPanelL1);
            if (enablePOI)
                bp1.AddPanelElement(PoiPanel1);
            bp1.AddPanelElement(Src1LDP);
            bp1.AddPanelElement(SrcLine1Type);

            //   needed for the second line to define

            SrcPanelL2 = new MenuPanel(enablePOI, allowStore);
            SrcPanelL2.SetDefaultBP1();
            SrcPanelL2.FilterPOI += new EventHandler(SrcPanel2_FilterPOI);
            SrcPanelL2.UpdatePOI += new EventHandler(SrcPanel2_UpdatePOI);
            SrcPanelL2.StorePOI += new EventHandler(SrcPanel2_StorePOI);

            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(this.Poi2_DBSelectionChanged);
            PoiPanel2.ChangePoi += new EventHandler<SelectionChangedEventArgs>(this.Poi2_SelectionChanged);

            Src2LDP = new LineDefinitionPanel(vdObject.Line2DefinitionW2P);

            Src2LDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Src2LDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Src2LDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);
            Src2LDP.EnableHeightPs = false;
            Src2LDP.EnableInput = true;
            Src2LDP.SetPasteP1((CBPoint != null) ? true : false);
            Src2LDP.SetPasteP2((CBPoint != null) ? true : false);
            Src2LDP.CBpoint1Action += new EventHandler<CBAttrib>(SrcLDP2_CBGeoPoint1);
            Src2LDP.CBpoint2Action += new EventHandler<CBAttrib>(SrcLDP2_CBGeoPoint2);
            // Both line panels report datum requests through the same handler, since vdObject
            // holds one source datum for both lines.
            Src2LDP.getNewDatum += new EventHandler(bp1_ChangeDatum);

            Src2LDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Src2LDP.EnableHeightAd(false);
            Src2LDP.EnableAzimuthB(false);
            Src2LDP.EnableDMSModeB(false);
            Src2LDP.EnableDistance(true, true);

            SrcLine2Type = new LineTypePanel();

            bp2 = new BasePanel2(SrcPanelL2);
            if (enablePOI)
                bp2.AddPanelElement(PoiPanel2);
            bp2.AddPanelElement(Src2LDP);
            bp2.AddPanelElement(SrcLine2Type);

            //  right panel
            DstPanel = new MenuPanel(enablePOI, allowStore);
            // The result menu offers updating and storing in a POI database, and saving to file
            // when BatchData reports an output file.
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();

            bool hasOutputFile = (BatchData != null) ? BatchData.HasOutputfile() : false;

            DstPanel.AddStoreFile(hasOutputFile);
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            // The result is shown as a geographic coordinate without height. Its datum field is
            // read-only and changes only through SetDatum.
            DstFieldPoint = new Coordinator();
            DstFieldPoint.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPoint.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPoint.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPoint.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPoint.EnableHeight = false;
            DstFieldPoint.EnableInput = false;
            DstFieldPoint.DatumFieldReadonly = true;

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldPoint);

            //  POI lists
            RefreshPoiList(KnownPOIDB.activeStore);
            // Both POI lists start on the active store. UpdateView then fills every panel from
            // vdObject.
            RefreshPoiList2(KnownPOIDB.activeStore);
            UpdateView();

            Src1LDP.DataChanged += new EventHandler<ChangedDataType>(Src1LDP_DataChanged);
            Src2LDP.DataChanged += new EventHandler<ChangedDataType>(Src2LDP_DataChanged);
            SrcLine1Type.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);
            SrcLine2Type.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);

            //   ModuleBaseScreen interface
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            
            // The base screen's compute action runs the intersection.
            StartCompute += new EventHandler(GC_IntersectLines_StartCompute);
        }


        #region first line of poi (source L1)
        
        /// <summary>
        /// A null or empty name leaves the current store and list unchanged. Otherwise the store is
        /// remembered and the picker shows only features matched by the "geo_LINE" query.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        private void SrcPanel1_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature Feature = BP1_ToFeature(false);
            if (Feature != null)
                StoreFeatureToDB(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Intersection Two Lines", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel1_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature Feature = BP1_ToFeature(false);
            if (Feature != null)
                UpdateFeature(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Intersection Two Lines", " ", "No proper input value", NotificationDisplay.severity.error);
        }
        void SrcPanel1_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            FilterFeature(PoiInput1Store, "geo_LINE");
        }

        /// <summary>
        /// The four CBGeoPoint handlers differ only in the PasteForPointX value they record before
        /// CopyPastePoint; each first enables every paste button.
        /// </summary>
        void SrcLDP1_CBGeoPoint1(object sender, CBAttrib e)
        {
            Src1LDP.SetPasteP1(true);
            Src1LDP.SetPasteP2(true);
            Src2LDP.SetPasteP1(true);
            Src2LDP.SetPasteP2(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        void SrcLDP1_CBGeoPoint2(object sender, CBAttrib e)
        {
            Src1LDP.SetPasteP1(true);
            Src1LDP.SetPasteP2(true);
            Src2LDP.SetPasteP1(true);
            Src2LDP.SetPasteP2(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        void SrcLDP2_CBGeoPoint1(object sender, CBAttrib e)
        {
            Src1LDP.SetPasteP1(true);
            Src1LDP.SetPasteP2(true);
            Src2LDP.SetPasteP1(true);
            Src2LDP.SetPasteP2(true);
            PasteForPointX = 3;
            CopyPastePoint(e);
        }

        void SrcLDP2_CBGeoPoint2(object sender, CBAttrib e)
        {
            Src1LDP.SetPasteP1(true);
            Src1LDP.SetPasteP2(true);
            Src2LDP.SetPasteP1(true);
            Src2LDP.SetPasteP2(true);
            PasteForPointX = 4;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Reads the selected unit text from the event args cast to SelectionChangedEventArgs.
        /// Trimmed and upper-cased, "NM" selects nautical miles and any other text selects metres,
        /// and all panels are then redrawn.
        /// </summary>
        private void Src1DiffVector_ChangeDistanceUnit(object sender, EventArgs e)
        {
            UpdateParams();
            if (e != null)
            {
                if (((SelectionChangedEventArgs)(object)e).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                    vdObject.SourceDistanceL1Unit = distanceUnit.NM;
                else
                    vdObject.SourceDistanceL1Unit = distanceUnit.m;

                UpdateView();
            }
        }

        void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings);
                // A two-point feature fills both points. Otherwise point A plus the feature's
                // distance, azimuth and their units define the line.
                if (fc.LineWith2Points())
                {
                    vdObject.SourceLine1P1Object = fc.PointA();
                    vdObject.SourceLine1P2Object = fc.PointB();
                }
                else
                {
                    vdObject.SourceLine1P1Object = fc.PointA();
                    DiffVector dif = fc.DiffVector() as DiffVector;
                    vdObject.SourceDistanceL1 = dif.Distance;
                    vdObject.SourceDistanceL1Unit = dif.DistanceUnit;
                    vdObject.SourceL1Azimuth = dif.Azimuth;
                    vdObject.SourceL1AzimuthUnit = dif.AzimuthUnit;
                }
                // The line type and the definition mode follow the feature. POIselection1 becomes
                // Hit so that the data change caused by the redraw does not clear the pick.
                vdObject.SourceLine1Type = (string)fc.LineType();
                Src1LDP.SetLineDef(fc.LineWith2Points());
                vdObject.Line1DefinitionW2P = fc.LineWith2Points();
                POIselection1 = SHG.Hit;
                UpdateView();
            }
        }
        void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }
        #endregion
        #region POI_panel Line
        /// <summary>
        /// Syncs vdObject before forwarding, so the owner sees the current input. Nothing is raised
        /// when there are no subscribers.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum.Invoke(this, e);    //   notify Module..View
        }

        /// <summary>
        /// With template true, a feature is built from whatever values vdObject holds. Otherwise
        /// the result is null unless the active definition mode is complete. Loxodrome is true only
        /// when the line type compares equal to "Loxodrome".
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            const bool templateTRUE = true;
            PcxFeature feature = null;
            bool loxodrome = vdObject.SourceLine1Type.CompareTo("Loxodrome") != 0 ? false : true;
            ConvertPcxHydroType conv = new ConvertPcxHydroType();

            if (template)
            {
                if (template == templateTRUE)
                {
                    if (vdObject.Line1DefinitionW2P)
                    {
                        PcxFeature.metricUnit feetLat = conv.GetPcxMetric(azimuthUnit.deg);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceLine1P2, feetLat, loxodrome);
                    }
                    else
                    {
                        PcxFeature.metricUnit feetAz = conv.GetPcxMetric(vdObject.SourceL1AzimuthUnit);
                        PcxFeature.metricUnit feetDistance = conv.GetPcxMetric(vdObject.SourceDistanceL1Unit);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceL1Azimuth, Double.NaN, feetAz,
                                                  vdObject.SourceDistanceL1, feetDistance, loxodrome);
                    }
                }
            }
            else
            {

                // In two-point mode both points must be valid, and the coordinates are written
                // with a degree unit.
                if (vdObject.Line1DefinitionW2P)
                {
                    if (IsValidPoint(vdObject.SourceLine1P1) && IsValidPoint(vdObject.SourceLine1P2))
                    {
                        PcxFeature.metricUnit feetLat = conv.GetPcxMetric(azimuthUnit.deg);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceLine1P2, feetLat, loxodrome);
                    }
                }
                else
                {
                    // In azimuth/distance mode the start point must be valid and neither azimuth
                    // nor distance may be NaN. Each value keeps its own unit.
                    if (IsValidPoint(vdObject.SourceLine1P1) &&
                        !Double.IsNaN(vdObject.SourceL1Azimuth) &&
                        !Double.IsNaN(vdObject.SourceDistanceL1))
                    {
                        PcxFeature.metricUnit feetAz = conv.GetPcxMetric(vdObject.SourceL1AzimuthUnit);
                        PcxFeature.metricUnit feetDistance = conv.GetPcxMetric(vdObject.SourceDistanceL1Unit);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceL1Azimuth, Double.NaN, feetAz,
                                                  vdObject.SourceDistanceL1, feetDistance, loxodrome);
                    }
                }
            }
            return feature;
        }
        #endregion

        #region handle DataChanged (panel 1)
        /// <summary>
        /// A line type change clears the result and redraws only the destination; the intersection
        /// is not recomputed until Start is pressed again.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }

        private void Src1LDP_DataChanged(object sender, ChangedDataType e)
        {
            UpdateParams();
            if (e != null)
            {
                CleanResult();
                // A distance-unit change in azimuth/distance mode copies the panel's unit into
                // vdObject before the redraw.
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    vdObject.SourceDistanceL1Unit = Src1LDP.DistanceUnit;
                    UpdateView(true);
                }
                else
                    UpdateView(true);

                // Hit moves to Go, and Go clears the picker and moves to Set. In Set, edits leave
                // the picker alone. For example, after a POI pick the first change event keeps it
                // selected, and a second one deselects it.
                switch (POIselection1)
                {
                    case SHG.Hit:
                        POIselection1 = SHG.Go;
                        break;
                    case SHG.Go:
                        PoiPanel1.selectPoiItem("");
                        POIselection1 = SHG.Set;
                        break;
                }
            }
        }

        private void Src2LDP_DataChanged(object sender, ChangedDataType e)
        {
            UpdateParams();
            if (e != null)
            {
                CleanResult();
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    vdObject.SourceDistanceL2Unit = Src2LDP.DistanceUnit;
                    UpdateView(true);
                }
                else
                    UpdateView(true);

                switch (POIselection2)
                {
                    case SHG.Hit:
                        POIselection2 = SHG.Go;
                        break;
                    case SHG.Go:
                        PoiPanel2.selectPoiItem("");
                        POIselection2 = SHG.Set;
                        break;
                }
            }
        }
        #endregion

        #region Destination POI_Panel

        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature Feature = BP3_ToFeature();
            if (Feature != null)
                StoreFeatureToDB(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Two Lines", " ", "No proper output value", NotificationDisplay.severity.error);
            
        }

        /// <summary>
        /// Same as storing, but updates an existing feature with the result point.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature Feature = BP3_ToFeature();
            if (Feature != null)
                UpdateFeature(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Two Lines", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Returns null unless the destination is a valid point; otherwise a geographic point
        /// feature in degrees.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature feature = null;
            if (IsValidPoint(vdObject.DestinationCoordinate))
            {
                feature = new PcxFeature(PcxFeature.SpecialType.geo);
                feature.CreatePointFeature(vdObject.DestinationCoordinate, PcxFeature.metricUnit.deg);
            }
            return feature;
        }
        #endregion

        #region update vdObject & view
        private void UpdateParams()
        {
            vdObject.SourceLine1P1 = Src1LDP.GetLinePoint1();
            vdObject.SourceLine1P2 = Src1LDP.GetLinePoint2();
            vdObject.SourceDatum = Src1LDP.GetDatum();
            vdObject.SourceL1Azimuth = Src1LDP.Azimuth;
            vdObject.Line1DefinitionW2P = Src1LDP.LineDefinition2P;
            vdObject.SourceL1AzimuthUnit = Src1LDP.AzimuthUnit;
            vdObject.SourceDistanceL1 = Src1LDP.Distance;
            vdObject.SourceDistanceL1Unit = Src1LDP.DistanceUnit;
            vdObject.SourceLine1Type = SrcLine1Type.LineType;

            vdObject.SourceLine2P1 = Src2LDP.GetLinePoint1();
            vdObject.SourceLine2P2 = Src2LDP.GetLinePoint2();
            vdObject.SourceL2Azimuth = Src2LDP.Azimuth;
            vdObject.Line2DefinitionW2P = Src2LDP.LineDefinition2P;
            vdObject.SourceL2AzimuthUnit = Src2LDP.AzimuthUnit;
            vdObject.SourceDistanceL2 = Src2LDP.Distance;
            vdObject.SourceDistanceL2Unit = Src2LDP.DistanceUnit;
            vdObject.SourceLine2Type = SrcLine2Type.LineType;

            vdObject.DestinationCoordinate = DstFieldPoint.GetPoint();
        }

        /// <summary>
        /// With dstOnly false, the handlers are detached while values are written. Otherwise
        /// writing a field would raise DataChanged, whose handler re-reads the panels and clears
        /// the result halfway through the update.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                Src1LDP.DataChanged         -= new EventHandler<ChangedDataType>(Src1LDP_DataChanged);
                Src2LDP.DataChanged         -= new EventHandler<ChangedDataType>(Src2LDP_DataChanged);
                SrcLine1Type.DataChanged    -= new EventHandler<ChangedDataType>(SrcField_DataChanged);
                SrcLine2Type.DataChanged    -= new EventHandler<ChangedDataType>(SrcField_DataChanged);

                // The point objects, mode, azimuth, distance and their units for each line are
                // written before the line type.
                Src1LDP.LinePoint1          = vdObject.SourceLine1P1Object;
                Src1LDP.LinePoint2          = vdObject.SourceLine1P2Object;
                Src1LDP.LineDefinition2P    = vdObject.Line1DefinitionW2P;
                DOAzDist dAz1               = new DOAzDist();
                dAz1.Azimuth                = vdObject.SourceL1Azimuth;
                dAz1.AzimuthUnit            = vdObject.SourceL1AzimuthUnit;
                dAz1.Distance               = vdObject.SourceDistanceL1;
                dAz1.DistanceUnit           = vdObject.SourceDistanceL1Unit;
                Src1LDP.SetValues(dAz1);
                SrcLine1Type.LineType       = vdObject.SourceLine1Type;

                Src2LDP.LinePoint1          = vdObject.SourceLine2P1Object;
                Src2LDP.LinePoint2          = vdObject.SourceLine2P2Object;
                Src2LDP.LineDefinition2P    = vdObject.Line2DefinitionW2P;
                DOAzDist dAz2               = new DOAzDist();
                dAz2.Azimuth                = vdObject.SourceL2Azimuth;
                dAz2.AzimuthUnit            = vdObject.SourceL2AzimuthUnit;
                dAz2.Distance               = vdObject.SourceDistanceL2;
                dAz2.DistanceUnit           = vdObject.SourceDistanceL2Unit;
                Src2LDP.SetValues(dAz2);
                SrcLine2Type.LineType       = vdObject.SourceLine2Type;

                Src1LDP.DataChanged         += new EventHandler<ChangedDataType>(Src1LDP_DataChanged);
                Src2LDP.DataChanged         += new EventHandler<ChangedDataType>(Src2LDP_DataChanged);
                SrcLine1Type.DataChanged    += new EventHandler<ChangedDataType>(SrcField_DataChanged);
                SrcLine2Type.DataChanged    += new EventHandler<ChangedDataType>(SrcField_DataChanged);
            }

            // The destination display is refreshed in both modes, so a cleared result shows as
            // empty.
            DstFieldPoint.Point = vdObject.DestinationCoordinateObject;
        }
        #endregion

        #region handle start
        private void CleanResult()
        {
            // The old result is cleared before every computation and input edit, so a failed run
            // never leaves a stale point on screen.
            vdObject.DestinationCoordinateClean();
        }

        /// <summary>
        /// Syncs the input, clears the old result and shows the wait state for the duration of the
        /// computation.
        /// </summary>
        private void GC_IntersectLines_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();


            Wait(true);
            // Logging or file input sends the job through the batch path, and the reply arrives
            // through SetBatchResult. Otherwise the intersection is computed directly.
            if (UserSettings.LogCalculations || IsInputWithFile())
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
                NoLogCalculation();
            SrcPanelL1.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// Gets the ellipsoid from the datum. It resolves the source datum to a PCTrans id,
        /// requests the matching "longlat" CRS string and reads axis and flattening from it. If any
        /// step fails, coo stays null and the user gets an error.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] coo = null;

            string pCTransDatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);


            if (pCTransDatumID.Length > 0)
            {
                global::TransformationParameters.TransformationParameters tPs = new global::TransformationParameters.TransformationParameters();

                string[] unUsed = new string[] { };
                string CRS = tPs.CRSPCTrans(pCTransDatumID, "longlat", unUsed);


                AxisAndFlattening axFlat = GetAxisFlat(CRS);

                if (axFlat.AxisIsOK && axFlat.FlatIsOK)
                {
                    global::PCTransGeodetic.PCTransGeodetic pCGeo = new global::PCTransGeodetic.PCTransGeodetic();


                    int lineType1;
                    // A line counts as loxodrome only when its type compares equal to "Loxodrome";
                    // the 0/1 codes are then turned into booleans.
                    if (vdObject.SourceLine1Type.CompareTo("Loxodrome") != 0)
                        lineType1 = 0;
                    else
                        lineType1 = 1;


                    int lineType2;
                    if (vdObject.SourceLine2Type.CompareTo("Loxodrome") != 0)
                        lineType2 = 0;
                    else
                        lineType2 = 1;

                    bool isLoxoL1 = (lineType1 == 0) ? false : true;
                    bool isLoxoL2 = (lineType2 == 0) ? false : true;

                    // The four branches cover every combination of definition modes. Each branch
                    // computes only when all its inputs are present.
                    if (vdObject.Line1DefinitionW2P && vdObject.Line2DefinitionW2P)
                    {
                        if (IsValidPoint(vdObject.SourceLine1P1) &&
                            IsValidPoint(vdObject.SourceLine1P2) &&
                            IsValidPoint(vdObject.SourceLine2P1) &&
                            IsValidPoint(vdObject.SourceLine2P2))
                        {
                            // Both lines are given by two points: each line's points go in as one
                            // array.
                            coo = pCGeo.IntersectTwoLines(axFlat.Axis, axFlat.Flattening, vdObject.GetSourceLine1PointsInOneArray(),
                                                            vdObject.GetSourceLine2PointsInOneArray(), false, isLoxoL1, isLoxoL2);
                        }
                    }

                    else if (vdObject.Line1DefinitionW2P && !vdObject.Line2DefinitionW2P)
                    {
                        if (IsValidPoint(vdObject.SourceLine1P1) &&
                            IsValidPoint(vdObject.SourceLine1P2) &&
                            IsValidPoint(vdObject.SourceLine2P1) &&
                            !Double.IsNaN(vdObject.SourceL2Azimuth) &&
                            !Double.IsNaN(vdObject.SourceDistanceL2))
                        {
                            coo = pCGeo.IntersectLineAz(axFlat.Axis, axFlat.Flattening, vdObject.GetSourceLine1PointsInOneArray(),
                                                            vdObject.SourceL2Azimuth, false, vdObject.SourceDistanceL2,
                                                            vdObject.SourceDistanceL2Unit.ToString(), vdObject.SourceLine2P1, false, isLoxoL1, isLoxoL2);
                        }
                    }

                    else if (!vdObject.Line1DefinitionW2P && vdObject.Line2DefinitionW2P)
                    {
                        if (IsValidPoint(vdObject.SourceLine2P1) &&
                            IsValidPoint(vdObject.SourceLine2P2) &&
                            IsValidPoint(vdObject.SourceLine1P1) &&
                            !Double.IsNaN(vdObject.SourceL1Azimuth) &&
                            !Double.IsNaN(vdObject.SourceDistanceL1))
                        {
                            coo = pCGeo.IntersectLineAz(axFlat.Axis, axFlat.Flattening, vdObject.GetSourceLine2PointsInOneArray(),
                                                            vdObject.SourceL1Azimuth, false, vdObject.SourceDistanceL1,
                                                            vdObject.SourceDistanceL1Unit.ToString(), vdObject.SourceLine1P1, false, isLoxoL2, isLoxoL1);
                        }
                    }

                    else if (!vdObject.Line1DefinitionW2P && !vdObject.Line2DefinitionW2P)
                    {
                        if (IsValidPoint(vdObject.SourceLine1P1) &&
                            !Double.IsNaN(vdObject.SourceL1Azimuth) &&
                            !Double.IsNaN(vdObject.SourceDistanceL1) &&
                            IsValidPoint(vdObject.SourceLine2P1) &&
                            !Double.IsNaN(vdObject.SourceL2Azimuth) &&
                            !Double.IsNaN(vdObject.SourceDistanceL2))
                        {
                            // Both lines are start point plus azimuth and distance; each distance
                            // unit is passed by name.
                            coo = pCGeo.IntersectAzAz(axFlat.Axis, axFlat.Flattening, vdObject.SourceL1Azimuth, false, vdObject.SourceDistanceL1,
                                                            vdObject.SourceDistanceL1Unit.ToString(), vdObject.SourceLine1P1,
                                                            vdObject.SourceL2Azimuth, false, vdObject.SourceDistanceL2,
                                                            vdObject.SourceDistanceL2Unit.ToString(), vdObject.SourceLine2P1,
                                                            false, isLoxoL1, isLoxoL2);
                        }
                    }

                }
            }
            if (coo != null)
            {
                // When the first value is NaN and the second is exactly 40.0, the second is set to
                // NaN as well, so both coordinates of the result read as NaN.
                if (Double.IsNaN(coo[0]) && coo[1] == 40.0)
                    coo[1] = Double.NaN;
               
                vdObject.DestinationCoordinate = coo;

                // A full redraw shows the new destination and rewrites the line inputs from
                // vdObject.
                UpdateView();
            }
            else
                notify("Intersection Two Lines", " ", "No proper input value", NotificationDisplay.severity.error);
        }
        #endregion
        #endregion
        //==========================
        //    Batch methods
        //==========================
        #region Batch methods
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            const bool templateTRUE = true;
            PcxFeature feature = null;
            bool loxodrome = vdObject.SourceLine2Type.CompareTo("Loxodrome") != 0 ? false : true;
            ConvertPcxHydroType conv = new ConvertPcxHydroType();

            if (template)
            {
                if (template == templateTRUE)
                {
                    if (vdObject.Line2DefinitionW2P)
                    {
                        PcxFeature.metricUnit feetLat = conv.GetPcxMetric(azimuthUnit.deg);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine2P1, vdObject.SourceLine2P2, feetLat, loxodrome);
                    }
                    else
                    {
                        PcxFeature.metricUnit feetAz = conv.GetPcxMetric(vdObject.SourceL2AzimuthUnit);
                        PcxFeature.metricUnit feetDistance = conv.GetPcxMetric(vdObject.SourceDistanceL2Unit);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine2P1, vdObject.SourceL2Azimuth, Double.NaN, feetAz,
                                                                          vdObject.SourceDistanceL2, feetDistance, loxodrome);
                    }
                }
            }
            else
            {
                if (vdObject.Line2DefinitionW2P)
                {
                    if (IsValidPoint(vdObject.SourceLine2P1) && IsValidPoint(vdObject.SourceLine2P2))
                    {
                        PcxFeature.metricUnit feetLat = conv.GetPcxMetric(azimuthUnit.deg);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine2P1, vdObject.SourceLine2P2, feetLat, loxodrome);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceLine2P1) &&
                            !Double.IsNaN(vdObject.SourceL2Azimuth) &&
                            !Double.IsNaN(vdObject.SourceDistanceL2))
                    {
                        PcxFeature.metricUnit feetAz = conv.GetPcxMetric(vdObject.SourceL2AzimuthUnit);
                        PcxFeature.metricUnit feetDistance = conv.GetPcxMetric(vdObject.SourceDistanceL2Unit);

                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine2P1, vdObject.SourceL2Azimuth, Double.NaN, feetAz,
                                                                          vdObject.SourceDistanceL2, feetDistance, loxodrome);
                    }
                }
            }
            return feature;
        }

        private XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = new XElement("featureset");
            PcxFeature feature1 = BP1_ToFeature(template);
            PcxFeature feature2 = BP2_ToFeature(template);
            if ((feature1 != null) && (feature2 != null))
            {
                featureSet.Add(feature1.Feature());
                featureSet.Add(feature2.Feature());
            }
            return featureSet;
        }

        private void SrcPanel2_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature Feature = BP2_ToFeature(false);
            if (Feature != null)
                StoreFeatureToDB(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Two Lines", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel2_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature Feature = BP2_ToFeature(false);
            if (Feature != null)
                UpdateFeature(Feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Two Lines", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        void SrcPanel2_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            FilterFeature(PoiInput2Store, "geo_LINE");
        }

        #region second line of POI (source L2)
        private void RefreshPoiList2(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        private void Src2DiffVector_ChangeDistanceUnit(object sender, EventArgs e)
        {
            UpdateParams();
            if (e != null)
            {
                if (((SelectionChangedEventArgs)(object)e).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                    vdObject.SourceDistanceL2Unit = distanceUnit.NM;
                else
                    vdObject.SourceDistanceL2Unit = distanceUnit.m;

                UpdateView();
            }
        }
        void Poi2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput2Store).FeatureGeo, UserSettings);
                if (fc.LineWith2Points())
                {
                    vdObject.SourceLine2P1Object = fc.PointA();
                    vdObject.SourceLine2P2Object = fc.PointB();
                }
                else
                {
                    vdObject.SourceLine2P1Object = fc.PointA();
                    DiffVector dif = fc.DiffVector() as DiffVector;
                    vdObject.SourceDistanceL2 = dif.Distance;
                    vdObject.SourceDistanceL2Unit = dif.DistanceUnit;
                    vdObject.SourceL2Azimuth = dif.Azimuth;
                    vdObject.SourceL2AzimuthUnit = dif.AzimuthUnit;
                }
                vdObject.SourceLine2Type = (string)fc.LineType();
                Src2LDP.SetLineDef(fc.LineWith2Points());
                vdObject.Line2DefinitionW2P = fc.LineWith2Points();
                POIselection2 = SHG.Hit;
                UpdateView();
            }
        }

        void Poi2_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = true;
                RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }
        #endregion
        
       
        /// <summary>
        /// When the input comes from a file, the features are built as templates. FilesToCreate
        /// keeps its default of 0 on the compute path and carries a count from CreateBatchFiles.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType special = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit specialFeature = PcxFeature.metricUnit.deg;

            PcxFeature crsFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            bool transformationExist = false;

            string pCTransDatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);

            XElement featureSet = CreateFeatureSet(IsInputWithFile());

            // A CRS feature is created only when the featureset has features and the datum
            // resolves to a PCTrans id. Only then is a full batch request built.
            if (featureSet.HasElements && pCTransDatumID.Length > 0)
            {
                crsFeature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(pCTransDatumID), "PCTrans");

                transformationExist = true;
            }

            if (transformationExist)
            {
                // The batch flags carry the file count, the module id and a target of geographic
                // coordinates in degrees.
                XElement batchparam = new XElement("batchflags");
                batchparam.Add(new XElement("createFiles", FilesToCreate));
                batchparam.Add(new XElement("trxCode", Module.Id));
                batchparam.Add(new XElement("targetType", special));
                batchparam.Add(new XElement("targetUnit", specialFeature));

                XElement step = CreateStep(crsFeature, null, featureSet, FilesToCreate);

                // Without a resolvable datum or with an empty featureset, the bare featureset is
                // returned. Callers check HasElements before starting a batch.
                return SetBatchInput(step, null, batchparam, Module.Name);
            }
            else
                return featureSet;
        }
        #endregion
    }
}
