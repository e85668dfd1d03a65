/*
 * Intersects a geodetic line with a circle and shows the two resulting points. Three panels hold
 * the data: the line (two points, or a start point with azimuth and distance), the circle (centre
 * and radius), and two read-only result coordinates. UpdateParams copies the controls into the
 * shared view data object vdObject, and UpdateView copies it back, so handlers call UpdateParams
 * before they read or rewrite vdObject. A compute either runs in-process through PCTransGeodetic
 * or is packed as a batch, and a batch answer returns through SetBatchResult. Either POI panel can
 * load, store or update line and circle features in the known POI stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml.Linq;

using PCXLibrary;
using PCXLibrary.POI;
using PCXLibrary.Converters;
using PCXUserControls;
using PCXFeature;
using FeatureXML;
using FeatureXML.Entiteiten;
using PCXDataLayer;
using GeneralUserControls.NotificationCentre;
using TransformationParameters;

namespace PCXModules.ModuleView
{
    ///<summary>
    /// Interaction logic for GC_IntersectLineCircle.xaml
    ///</summary>
    public partial class GC_IntersectLineCircle : BaseScreen
    {
        /// <summary>
        /// bp1 hosts the line input, bp2 the circle input and bp3 the two result coordinates. All
        /// three are built in InitializeScreen and rendered when the control has loaded.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanelL1;
        private KnownPLCPanel PoiPanel1;
        private LineDefinitionPanel SrcLine1LDP;
        private LineTypePanel SrcLine1Type;
        private MenuPanel SrcPanelCircle;
        private KnownPLCPanel PoiPanel2;
        private Coordinator CircleCentreCoordinate;
        private DiffVector CircleRadiusLine;
        private LineTypePanel CircleRadiusLineType;
        private MenuPanel DstPanel;
        private Coordinator DstFieldPointP1;
        private Coordinator DstFieldPointP2;
        private ModuleData.vdGCIntersectLC vdObject;
        private PCXLibrary.module Module;
        /// <summary>
        /// Chooses which input receives a clipboard paste: 1 is the line's first point, 2 its
        /// second point and 3 the circle centre. Each paste handler sets it before CopyPastePoint,
        /// and any other value, including the initial 0, drops the pasted point.
        /// </summary>
        private int PasteForPointX;
        private string ActionIs;
        /// <summary>
        /// True when the last POI action came from the circle panel, so RefreshPOIList reloads the
        /// circle list rather than the line list.
        /// </summary>
        private bool UsePoiPanel2;
        /// <summary>
        /// Per-panel POI pick state. It is Hit right after a POI is loaded, Go after the next
        /// change event, and Set once a later edit has cleared the list selection.
        /// </summary>
        private SHG POIselectionL1;
        private SHG POIselectionCC;

        /// <summary>
        /// Raised by bp1_ChangeDatum when the line panel or the circle centre asks for a new datum,
        /// after the current entries are saved to vdObject.
        /// </summary>
        public event EventHandler ChangeDatum;

        public GC_IntersectLineCircle(ModuleData.vdGCIntersectLC VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs,
                                      DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();
            vdObject = VD;
            // The base-class services are stored before InitializeScreen because it reads
            // UserSettings and KnownPOIDB while it builds the panels.
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);
            InitializeScreen(CBPoint);
            // Panels are rendered only on Loaded, using the input and output file names current at
            // that moment.
            Loaded += GC_IntersectLineCircle_Loaded;
        }

        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // Routes a pasted point by PasteForPointX. For example, after the circle centre's
            // paste button PasteForPointX is 3, so only CircleCentreCoordinate receives the point.
            if (PasteForPointX == 1)
            {
                SrcLine1LDP.LinePoint1 = PointFromCB;
                return;
            }
            if (PasteForPointX == 2)
            {
                SrcLine1LDP.LinePoint2 = PointFromCB;
                return;
            }
            if (PasteForPointX == 3)
                CircleCentreCoordinate.Point = PointFromCB;
        }

        public override void SetDatum(string datumID)
        {
            // The datum goes to every coordinate control, inputs and results alike. The last call
            // then clears any earlier result and refreshes the result fields.
            SrcLine1LDP.ChangeDatum(datumID);
            CircleCentreCoordinate.ChangeDatum(datumID);
            DstFieldPointP1.ChangeDatum(datumID);
            DstFieldPointP2.ChangeDatum(datumID);

            UpdateParams();
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            // UsePoiPanel2 decides which single list is reloaded. The other panel keeps its
            // current POI list.
            if (UsePoiPanel2)
            {
                RefreshPoiList2(DBName);
                return;
            }
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // batchResult parses the returned text. A parse failure lands in the catch and is
                // shown as an error notification instead of propagating.
                batchResult BatchResult = new batchResult(batchResult);
                if (!BatchResult.IsError())
                {
                    if (BatchResult.IsFeature())
                    {
                        string msgSessionFile = string.Empty;
                        if (BatchResult.HasOneFeature())
                        {
                            // Points are gathered from every feature element of every returned
                            // feature set, and the first two become the result points. For
                            // example, three returned points leave the third unused, while a
                            // single point leaves the previous results in place.
                            List<FeatureXML.Entiteiten.Point> f = new List<FeatureXML.Entiteiten.Point>();
                            foreach (var item in BatchResult.featureSet())
                            {
                                foreach (var feature in item.Elements("feature"))
                                    f.Add(new FeatureXML.Entiteiten.Point(BatchResult.pointA(feature), BatchResult.special(feature)));
                            }
                            if (f.Count() >= 2)
                            {
                                vdObject.DestinationCoordinateP1 = f.ElementAt(0).PointInArray();
                                vdObject.DestinationCoordinateP2 = f.ElementAt(1).PointInArray();
                            }
                            msgSessionFile = "Action Logged in session file.";
                        }
                        else
                            msgSessionFile = "Batch process done.";

                        // Only the destination fields are refreshed, so the inputs stay as the
                        // user entered them.
                        UpdateView(true);

                        notify("Batch", "", msgSessionFile, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A non-feature result only reports which batch or feature files were
                        // created.
                        if (BatchResult.IsBatchFile())
                            notify("Batch", BatchResult.BatchFile(), "create file", NotificationDisplay.severity.information);

                        if (BatchResult.IsFeatureFile())
                            notify("Batch", BatchResult.FeatureFile(), "create file", NotificationDisplay.severity.information);
                    }
                }
                else
                    notify("Batch", BatchResult.BatchError(), "Error in Batch", NotificationDisplay.severity.error);

            }
            catch (Exception eParser)
            {
                notify("Batch", eParser.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Inputs are saved first so the exported object matches what is on screen.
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
            // With template true the features are built without checking the inputs, so a schema
            // can come from an incomplete form.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement Batch = CreateBatchContent(FilesToCreate);

            // An element-less batch means the line or circle feature could not be built, so the
            // batch is not started and an error is shown instead.
            if (Batch.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(Batch, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }

        #region internal methods
        private void GC_IntersectLineCircle_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;

            // Empty datums on either side fall back to the user's source datum.
            if (String.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;

            if (String.IsNullOrEmpty(vdObject.DestinationDatum))
                vdObject.DestinationDatum = UserSettings.SrcDatum;

            // for BP1
            bool enablePoi = KnownPOIDB.DBNames().Count() > 0;
            bool allowstore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanelL1 = new MenuPanel(enablePoi, allowstore);
            SrcPanelL1.SetDefaultBP1();
            // fi is the batch data's type number, or -1 when no batch data is present.
            int fi = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanelL1.AddReadFile(fi, 2);

            SrcPanelL1.FilterPOI += SrcPanel_FilterPOI;
            SrcPanelL1.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanelL1.StorePOI += SrcPanel_StorePOI;
            SrcPanelL1.ReadXmlFile += SetInputXmlFile;

            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel1.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);

            SrcLine1LDP = new LineDefinitionPanel(vdObject.Line1DefinitionW2P);
            SrcLine1LDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcLine1LDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcLine1LDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);
            SrcLine1LDP.EnableHeightPs = false;
            SrcLine1LDP.EnableInput = true;
            // Paste buttons start enabled only when a clipboard point was passed in. Any of the
            // three paste handlers then enables all three.
            SrcLine1LDP.SetPasteP1(CBPoint != null);
            SrcLine1LDP.SetPasteP2(CBPoint != null);
            SrcLine1LDP.CBpoint1Action += SrcLine1LDP_CBGeoPoint1;
            SrcLine1LDP.CBpoint2Action += SrcLine1LDP_CBGeoPoint2;
            // The line panel and the circle centre both route datum requests through
            // bp1_ChangeDatum.
            SrcLine1LDP.getNewDatum += bp1_ChangeDatum;

            SrcLine1LDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            SrcLine1LDP.EnableHeightAd(false);
            SrcLine1LDP.EnableAzimuthB(false);
            SrcLine1LDP.EnableDMSModeB(false);
            SrcLine1LDP.EnableDistance(true, true);

            SrcLine1Type = new LineTypePanel();
            bp1 = new BasePanel1(SrcPanelL1);
            if (enablePoi)
                bp1.AddPanelElement(PoiPanel1);

            bp1.AddPanelElement(SrcLine1LDP);
            bp1.AddPanelElement(SrcLine1Type);

            SrcPanelCircle = new MenuPanel(enablePoi, allowstore);
            SrcPanelCircle.SetDefaultBP1();

            SrcPanelCircle.FilterPOI += SrcPanel2_FilterPOI;
            SrcPanelCircle.UpdatePOI += SrcPanel2_UpdatePOI;
            SrcPanelCircle.StorePOI += SrcPanel2_StorePOI;

            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi2_DBSelectionChanged);
            PoiPanel2.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi2_SelectionChanged);

            CircleCentreCoordinate = new Coordinator();
            CircleCentreCoordinate.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            CircleCentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            CircleCentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            CircleCentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            CircleCentreCoordinate.EnableHeight = false;
            CircleCentreCoordinate.EnableInput = true;
            CircleCentreCoordinate.SetPaste(CBPoint != null);
            CircleCentreCoordinate.CBpointAction += CircleCentre_CBpointAction;
            CircleCentreCoordinate.getNewDatum += bp1_ChangeDatum;

            CircleRadiusLine = new DiffVector();
            CircleRadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            CircleRadiusLine.EnableDMSMode(true);
            CircleRadiusLine.EnableAzimuth(false);
            CircleRadiusLine.EnableDistance(true, true);
            CircleRadiusLine.EnableHeight(false);
            CircleRadiusLine.EnableRadius(true);
            // vdObject is seeded with the radius control's initial values before the first
            // UpdateView copies vdObject back into the controls.
            vdObject.InitCircleRadius(CircleRadiusLine.GetValues());
            CircleRadiusLineType = new LineTypePanel();
            bp2 = new BasePanel2(SrcPanelCircle);
            if (enablePoi)
                bp2.AddPanelElement(PoiPanel2);

            bp2.AddPanelElement(CircleCentreCoordinate);
            bp2.AddPanelElement(CircleRadiusLine);
            bp2.AddPanelElement(CircleRadiusLineType);

            // for BP3
            DstPanel = new MenuPanel(enablePoi, allowstore);
            // Storing to a file is offered only when batch data exists and has an output file.
            bool availablebatchoutput = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(availablebatchoutput);
            DstPanel.SaveToFile += SetOutputFile;

            DstFieldPointP1 = new Coordinator();
            DstFieldPointP1.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldPointP1.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP1.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP1.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP1.EnableHeight = false;
            // Result coordinates are display-only: input is off and the datum field is read-only.
            DstFieldPointP1.EnableInput = false;
            DstFieldPointP1.DatumFieldReadonly = true;

            DstFieldPointP2 = new Coordinator();
            DstFieldPointP2.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldPointP2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP2.EnableHeight = false;
            DstFieldPointP2.EnableInput = false;
            DstFieldPointP2.DatumFieldReadonly = true;

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldPointP1);
            bp3.AddPanelElement(DstFieldPointP2);

            // Both POI lists load from the active store, and then UpdateView(false) fills every
            // control from vdObject.
            RefreshPoiList(KnownPOIDB.activeStore);
            RefreshPoiList2(KnownPOIDB.activeStore);
            UpdateView(false);

            // Change handlers are attached only after that initial fill, so the fill neither
            // clears results nor advances the POI pick state.
            SrcLine1LDP.DataChanged += Src1LDP_DataChanged;
            SrcLine1Type.DataChanged += SrcField_DataChanged;
            CircleCentreCoordinate.DataChanged += SrcCCC_DataChanged;
            CircleRadiusLine.DataChanged += CircleRadiusLine_DataChanged;
            CircleRadiusLineType.DataChanged += SrcField_DataChanged;

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            StartCompute += GC_IntersectLineCircle_StartCompute;
        }

        private void CircleRadiusLine_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Reacts only to a distance-unit change (cdt.ad with dim.disUnit). Any other change
            // raised by the radius control leaves the results untouched here. On a unit change the
            // results are cleared and every control is rewritten from vdObject.
            if ((e != null) && (e.type == GeneralControls.ChangedDataType.cdt.ad) && (e.Vector == GeneralControls.ChangedDataType.dim.disUnit))
            {
                UpdateParams();
                CleanResult();
                vdObject.CircleRadiusUnit = CircleRadiusLine.DistanceUnit;
                UpdateView();
            }
        }

        private void RefreshPoiList(string DBName)
        {
            // A null or empty store name is ignored and the current list is kept. Otherwise the
            // store is remembered and its geo_LINE features fill the line POI list.
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        private void RefreshPoiList2(string DBName)
        {
            // Same as RefreshPoiList, but it loads geo_CIRCLE features of the given store into the
            // circle POI list.
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Marks the line panel as the last POI user. BP1_ToFeature returns null for an
            // incomplete line, which is reported rather than stored.
            UsePoiPanel2 = false;
            PcxFeature POI2EnterHere = BP1_ToFeature();
            if (POI2EnterHere != null)
                StoreFeatureToDB(POI2EnterHere, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Intersection Line Circle", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            // Updates the stored line POI in PoiInput1Store, with the same null check as storing.
            PcxFeature POI2UpdateHere = BP1_ToFeature();
            if (POI2UpdateHere != null)
                UpdateFeature(POI2UpdateHere, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("Intersection Line Circle", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            // Filters the line store by geo_LINE features after saving the current entries.
            FilterFeature(PoiInput1Store, "geo_LINE");
        }

        private void SrcLine1LDP_CBGeoPoint1(object sender, CBAttrib e)
        {
            // All paste buttons are re-enabled and the target is recorded before CopyPastePoint,
            // so SetPointFromClipBoard routes the next pasted point to line point 1.
            SrcLine1LDP.SetPasteP1(true);
            SrcLine1LDP.SetPasteP2(true);
            CircleCentreCoordinate.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        private void SrcLine1LDP_CBGeoPoint2(object sender, CBAttrib e)
        {
            SrcLine1LDP.SetPasteP1(true);
            SrcLine1LDP.SetPasteP2(true);
            CircleCentreCoordinate.SetPaste(true);
            // Same as the first-point handler, but it targets line point 2.
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        private void Src1DiffVector_ChangeDistanceUnit(object sender, EventArgs e)
        {
            UpdateParams();
            if (e != null)
            {
                // The chosen item's text is upper-cased and trimmed, so "nm " selects nautical
                // miles, while any other text, such as "km", falls back to metres. Only
                // AddedItems[0] is read.
                if (((SelectionChangedEventArgs)e).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                    vdObject.SourceDistanceL1Unit = distanceUnit.NM;
                else
                    vdObject.SourceDistanceL1Unit = distanceUnit.m;

                UpdateView();
            }
        }

        private void CircleCentre_CBpointAction(object sender, CBAttrib e)
        {
            SrcLine1LDP.SetPasteP1(true);
            SrcLine1LDP.SetPasteP2(true);
            CircleCentreCoordinate.SetPaste(true);
            // Target 3 sends the next pasted point to the circle centre.
            PasteForPointX = 3;
            CopyPastePoint(e);
        }

        private void CircleRadiusLine_ChangeDistanceUnit(object sender, EventArgs e)
        {
            UpdateParams();
            if (e != null)
            {
                // Same NM-or-metres rule as the line distance, but applied to the circle radius
                // unit.
                if (((SelectionChangedEventArgs)e).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                    vdObject.CircleRadiusUnit = distanceUnit.NM;
                else
                    vdObject.CircleRadiusUnit = distanceUnit.m;

                UpdateView();
            }
        }

        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            // UpdateParams saves every current entry first, because the UpdateView below rewrites
            // all controls from vdObject and would otherwise reset unsaved circle input.
            if (e.AddedItems.Count > 0)
            {
                FeatureControl femptyallowed = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);

                // A two-point line sets both points. Any other line is taken as a start point plus
                // a difference vector that supplies distance, azimuth and their units.
                if (femptyallowed.LineWith2Points())
                {
                    vdObject.SourceLine1P1Object = femptyallowed.PointA();
                    vdObject.SourceLine1P2Object = femptyallowed.PointB();
                }
                else
                {
                    vdObject.SourceLine1P1Object = femptyallowed.PointA();
                    DiffVector dfv = femptyallowed.DiffVector() as DiffVector;
                    vdObject.SourceDistanceL1 = dfv.Distance;
                    vdObject.SourceDistanceL1Unit = dfv.DistanceUnit;
                    vdObject.SourceL1Azimuth = dfv.Azimuth;
                    vdObject.SourceL1AzimuthUnit = dfv.AzimuthUnit;
                }

                vdObject.SourceLine1Type = (string)femptyallowed.LineType();
                // The definition mode is switched on the panel directly as well as in vdObject, so
                // the following UpdateView fills the matching set of fields.
                SrcLine1LDP.SetLineDef(femptyallowed.LineWith2Points());
                vdObject.Line1DefinitionW2P = femptyallowed.LineWith2Points();

                // Starts the pick state machine that Src1LDP_DataChanged advances on later edits.
                POIselectionL1 = SHG.Hit;
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection change leaves both the store and the list as they are.
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // The entries are saved before the event so a handler that changes the datum starts
            // from current values.
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Outside template mode it returns null for an incomplete line. Two-point lines need both
        /// points valid, and azimuth lines need a valid start point plus a non-NaN azimuth and
        /// distance. Template mode skips these checks and builds from whatever vdObject holds.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool createTemplate = true;
            PcxFeature feature = null;
            // Any line type other than exactly "Loxodrome" builds a non-loxodrome line.
            bool isLoxodrome = vdObject.SourceLine1Type.CompareTo("Loxodrome") == 0 ? true : false;
            ConvertPcxHydroType converters = new ConvertPcxHydroType();
            if (template)
            {
                if (template == createTemplate)
                {
                    if (vdObject.Line1DefinitionW2P)
                    {
                        // A two-point line is given only the degree unit. The azimuth form
                        // converts the stored azimuth and distance units instead.
                        PcxFeature.metricUnit mu = converters.GetPcxMetric(azimuthUnit.deg);
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceLine1P2, mu, isLoxodrome);
                    }
                    else
                    {
                        PcxFeature.metricUnit au = converters.GetPcxMetric(vdObject.SourceL1AzimuthUnit);
                        PcxFeature.metricUnit du = converters.GetPcxMetric(vdObject.SourceDistanceL1Unit);
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceL1Azimuth, Double.NaN, au, vdObject.SourceDistanceL1, du, isLoxodrome, false);
                    }
                }
            }
            else //Do not create a template 
            {
                if (vdObject.Line1DefinitionW2P)
                {
                    if (IsValidPoint(vdObject.SourceLine1P1) && IsValidPoint(vdObject.SourceLine1P2))
                    {
                        PcxFeature.metricUnit mu = converters.GetPcxMetric(azimuthUnit.deg);
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceLine1P2, mu, isLoxodrome);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceLine1P1) && !Double.IsNaN(vdObject.SourceL1Azimuth) && !Double.IsNaN(vdObject.SourceDistanceL1))
                    {
                        PcxFeature.metricUnit au = converters.GetPcxMetric(vdObject.SourceL1AzimuthUnit);
                        PcxFeature.metricUnit du = converters.GetPcxMetric(vdObject.SourceDistanceL1Unit);
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreateLineFeature(vdObject.SourceLine1P1, vdObject.SourceL1Azimuth, Double.NaN, au, vdObject.SourceDistanceL1, du, isLoxodrome, false);
                    }
                }
            }
            return feature;
        }

        private void SrcPanel2_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Setting UsePoiPanel2 makes a later RefreshPOIList target the circle list.
            UsePoiPanel2 = true;
            PcxFeature POI2EnterHere = BP2_ToFeature();
            if (POI2EnterHere != null)
                StoreFeatureToDB(POI2EnterHere, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Line Circle", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel2_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature POI2UpdateHere = BP2_ToFeature();
            UsePoiPanel2 = true;
            if (POI2UpdateHere != null)
                UpdateFeature(POI2UpdateHere, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            else
                notify("Intersection Line Circle", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel2_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            // Filters the circle store by geo_CIRCLE features.
            FilterFeature(PoiInput2Store, "geo_CIRCLE");
        }

        private void Poi2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl centerFC = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput2Store).FeatureGeo, UserSettings, -1);
                // The circle centre is point A of the stored feature. Radius and unit are taken
                // only when the feature yields a DiffVector; otherwise the radius saved by
                // UpdateParams stays.
                vdObject.CircleCentrePointObject = centerFC.PointA();
                vdObject.CircleRadiusLineType = (string)centerFC.LineType();
                DiffVector dfv = centerFC.DiffVector() as DiffVector;
                if (dfv != null)
                {
                    vdObject.CircleRadiusUnit = dfv.DistanceUnit;
                    vdObject.CircleRadius = dfv.Distance;
                }
                POIselectionCC = SHG.Hit;
                UpdateView();
            }
        }

        private void Poi2_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // A database switch on the circle panel reloads only the circle list.
                UsePoiPanel2 = true;
                RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Outside template mode a circle needs a valid centre and a non-NaN radius, otherwise the
        /// result is null. The radius unit comes from vdObject, and the angular unit is always
        /// degrees.
        /// </summary>
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            bool createTemplate = true;
            PcxFeature feature = null;
            // Only the exact text "Loxodrome" makes the radius lines loxodromes.
            bool isLoxodrome = vdObject.CircleRadiusLineType.CompareTo("Loxodrome") == 0 ? true : false;

            ConvertPcxHydroType converters = new ConvertPcxHydroType();
            PcxFeature.metricUnit mu = converters.GetPcxMetric(azimuthUnit.deg);
            PcxFeature.metricUnit du = converters.GetPcxMetric(vdObject.CircleRadiusUnit);

            if (template)
            {
                if (template == createTemplate)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.CircleCentrePoint, mu, vdObject.CircleRadius, du, isLoxodrome);
                }
            }
            else //Do not create a template
            {
                if (IsValidPoint(vdObject.CircleCentrePoint) && !Double.IsNaN(vdObject.CircleRadius))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.CircleCentrePoint, mu, vdObject.CircleRadius, du, isLoxodrome);
                }
            }
            return feature;
        }

        private XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = new XElement("featureset");

            PcxFeature f = BP1_ToFeature(template);
            PcxFeature p = BP2_ToFeature(template);
            // Both features must exist for either to be added, so the set holds line then circle,
            // or nothing. For example, a valid line with a NaN radius yields an empty featureset.
            if (f != null && p != null)
            {
                featureSet.Add(f.Feature());
                featureSet.Add(p.Feature());
            }
            return featureSet;
        }

        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Any source edit invalidates the shown results, so they are cleared and only the
            // result fields are redrawn.
            CleanResult();
            UpdateView(true);
        }

        private void Src1LDP_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            UpdateParams();
            // With a null e only the entries are saved, and the results are kept.
            if (e != null)
            {
                CleanResult();
                // A distance-unit change only copies the new unit and refreshes the results. It
                // does not touch the POI pick state.
                if ((e.type == GeneralControls.ChangedDataType.cdt.ad) && (e.Vector == GeneralControls.ChangedDataType.dim.disUnit))
                {
                    vdObject.SourceDistanceL1Unit = SrcLine1LDP.DistanceUnit;
                    UpdateView(true);
                }
                else
                {
                    // The first other change after a pick only moves Hit to Go. A second change
                    // clears the line POI list selection and moves the state to Set, and later
                    // changes do nothing more to the pick state.
                    if (POIselectionL1 == SHG.Hit)
                        POIselectionL1 = SHG.Go;
                    else if (POIselectionL1 == SHG.Go)
                    {
                        PoiPanel1.selectPoiItem("");
                        POIselectionL1 = SHG.Set;
                    }

                    UpdateView(true);
                }
            }
        }

        private void SrcCCC_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Every centre change clears results. The same Hit, Go, Set steps as the line panel
            // then run for the circle POI list.
            CleanResult();

            if (POIselectionCC == SHG.Hit)
                POIselectionCC = SHG.Go;
            else if (POIselectionCC == SHG.Go)
            {
                PoiPanel2.selectPoiItem("");
                POIselectionCC = SHG.Set;
            }

            UpdateView(true);
        }

        /// <summary>
        /// Copies every control into vdObject, including the two result fields.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourceLine1P1 = SrcLine1LDP.GetLinePoint1();
            vdObject.SourceLine1P2 = SrcLine1LDP.GetLinePoint2();

            // vdObject.SourceDatum follows the line panel's datum field only.
            vdObject.SourceDatum = SrcLine1LDP.GetDatum();

            vdObject.SourceL1Azimuth = SrcLine1LDP.Azimuth;
            vdObject.Line1DefinitionW2P = SrcLine1LDP.LineDefinition2P;
            vdObject.SourceL1AzimuthUnit = SrcLine1LDP.AzimuthUnit;
            vdObject.SourceDistanceL1 = SrcLine1LDP.Distance;
            vdObject.SourceDistanceL1Unit = SrcLine1LDP.DistanceUnit;
            vdObject.SourceLine1Type = SrcLine1Type.LineType;

            vdObject.CircleCentrePointObject = CircleCentreCoordinate.Point;
            vdObject.CircleRadius = CircleRadiusLine.Distance;
            vdObject.CircleRadiusUnit = CircleRadiusLine.DistanceUnit;
            vdObject.CircleRadiusLineType = CircleRadiusLineType.LineType;

            vdObject.DestinationCoordinateP1Object = DstFieldPointP1.Point;
            vdObject.DestinationCoordinateP2Object = DstFieldPointP2.Point;
        }

        /// <summary>
        /// With dstOnly true only the two result coordinates are written, leaving inputs as typed.
        /// With false, every input control is also rewritten from vdObject.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                SrcLine1LDP.LinePoint1 = vdObject.SourceLine1P1Object;
                SrcLine1LDP.LinePoint2 = vdObject.SourceLine1P2Object;

                SrcLine1LDP.LineDefinition2P = vdObject.Line1DefinitionW2P;
                SrcLine1LDP.Azimuth = vdObject.SourceL1Azimuth;
                SrcLine1LDP.AzimuthUnit = vdObject.SourceL1AzimuthUnit;
                SrcLine1LDP.Distance = vdObject.SourceDistanceL1;
                SrcLine1LDP.DistanceUnit = vdObject.SourceDistanceL1Unit;
                SrcLine1Type.LineType = vdObject.SourceLine1Type;

                CircleCentreCoordinate.Point = vdObject.CircleCentrePointObject;
                CircleRadiusLine.Distance = vdObject.CircleRadius;
                CircleRadiusLine.DistanceUnit = vdObject.CircleRadiusUnit;
                CircleRadiusLineType.LineType = vdObject.CircleRadiusLineType;
            }

            DstFieldPointP1.Point = vdObject.DestinationCoordinateP1Object;
            DstFieldPointP2.Point = vdObject.DestinationCoordinateP2Object;
        }

        private void CleanResult()
        {
            // Clears both result points in vdObject. The controls show the change only after the
            // next UpdateView.
            vdObject.DestinationCoordinateP1Clean();
            vdObject.DestinationCoordinateP2Clean();
        }

        private void GC_IntersectLineCircle_StartCompute(object sender, EventArgs e)
        {
            // UpdateParams must come before CleanResult. In the other order, UpdateParams would
            // copy the old results back from the result fields into vdObject.
            UpdateParams();
            CleanResult();
            Wait(true);

            // Logging or file input routes through the batch engine. Otherwise the intersection
            // runs in-process.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement Batch = CreateBatchContent();
                if (Batch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(Batch, UserSettings.IO_format);
                }
                else
                    notifyStartBatchError();
            }
            else
                NoLogCalculation();

            // The file input selection is reset after every compute, whichever path ran.
            SrcPanelL1.ResetFileInputSelection(null, null);
            Wait(false);
        }

        private void NoLogCalculation()
        {
            // result stays null whenever a datum, ellipsoid or input check fails, which leads to
            // the error notification below.
            double[] result = null;

            // An empty partial datum code skips the computation entirely.
            string partialDatumCode = cdRepository.CheckDatumID(vdObject.SourceDatum);
            if (partialDatumCode.Length > 0)
            {
                TransformationParameters.TransformationParameters TPa = new TransformationParameters.TransformationParameters();
                string[] dummy = new string[] { };
                // The datum's longlat CRS string is obtained, and GetAxisFlat extracts the
                // ellipsoid axis and flattening. Both must be valid before any intersection is
                // tried.
                string axis = TPa.CRSPCTrans(partialDatumCode, "longlat", dummy);
                AxisAndFlattening f = GetAxisFlat(axis);

                if (f.AxisIsOK && f.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic GeoTrans = new PCTransGeodetic.PCTransGeodetic();
                    bool isLoxodrome1 = vdObject.SourceLine1Type.CompareTo("Loxodrome") == 0 ? true : false;
                    bool isLoxodrome2 = vdObject.CircleRadiusLineType.CompareTo("Loxodrome") == 0 ? true : false;
                    if (vdObject.Line1DefinitionW2P)
                    {
                        if (IsValidPoint(vdObject.SourceLine1P1) && IsValidPoint(vdObject.SourceLine1P2) && IsValidPoint(vdObject.CircleCentrePoint) && !Double.IsNaN(vdObject.CircleRadius))
                        {
                            // The two-point form passes both line points together in one array.
                            // Each input must be valid, and the radius must not be NaN.
                            result = GeoTrans.IntersectCircleLine(f.Axis, f.Flattening, vdObject.GetSourceLine1PointsInOneArray(),
                                                                  false, isLoxodrome1, vdObject.CircleCentrePoint, vdObject.CircleRadius,
                                                                  vdObject.CircleRadiusUnit.ToString(), isLoxodrome2);
                        }
                    }
                    else
                    {
                        if (IsValidPoint(vdObject.SourceLine1P1) && !Double.IsNaN(vdObject.SourceL1Azimuth) && !Double.IsNaN(vdObject.SourceDistanceL1) &&
                            IsValidPoint(vdObject.CircleCentrePoint) && !Double.IsNaN(vdObject.CircleRadius))
                        {
                            // The azimuth form passes start point, azimuth and distance with its
                            // unit name. The same validity rule applies, plus a non-NaN azimuth
                            // and distance.
                            result = GeoTrans.IntersectCircleAz(f.Axis, f.Flattening, vdObject.SourceL1Azimuth, false, vdObject.SourceDistanceL1,
                                                                vdObject.SourceDistanceL1Unit.ToString(), vdObject.SourceLine1P1, false, isLoxodrome1,
                                                                vdObject.CircleCentrePoint, vdObject.CircleRadius, vdObject.CircleRadiusUnit.ToString(),
                                                                isLoxodrome2);
                        }
                    }
                }
            }

            if (result != null)
            {
                // Six or more values are split as two triples. For example, [a0..a5] gives P1 =
                // a0,a1,a2 and P2 = a3,a4,a5. Fewer values leave the results cleared, though the
                // view is still refreshed.
                if (result.Length >= (3 + 3))
                {
                    List<double> res = result.ToList<double>();
                    vdObject.DestinationCoordinateP1 = res.GetRange(0, 3).ToArray();
                    vdObject.DestinationCoordinateP2 = res.GetRange(3, 3).ToArray();
                }
                UpdateView(true);
            }
            else
                notify("Intersection Line Circle", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            // Batch targets are geographic coordinates in degrees.
            PcxFeature.SpecialType dp = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit du = PcxFeature.metricUnit.deg;

            PcxFeature dfCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool HasCRS = false;
            string partialDatumCode = cdRepository.CheckDatumID(vdObject.SourceDatum);
            // With file input the features are built in template mode, which skips the validity
            // checks on the on-screen values.
            XElement featureSet = CreateFeatureSet(IsInputWithFile());
            // A CRS is created only when both features were built and the source datum resolves to
            // a code.
            if (featureSet.HasElements && partialDatumCode.Length > 0)
            {
                dfCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(partialDatumCode), "PCTrans");
                HasCRS = true;
            }

            if (HasCRS)
            {
                XElement flags = new XElement("batchflags");
                // The flags carry the number of files to create, the module id as transaction
                // code, and the geo target type with degree unit.
                flags.Add(new XElement("createFiles", FilesToCreate));
                flags.Add(new XElement("trxCode", Module.Id));
                flags.Add(new XElement("targetType", dp));
                flags.Add(new XElement("targetUnit", du));

                XElement steps = CreateStep(dfCRS, null, featureSet, FilesToCreate);
                // Without a CRS the bare, possibly empty, feature set is returned. Callers test
                // HasElements on that result.
                return SetBatchInput(steps, null, flags, Module.Name, null);
            }
            else
                return featureSet;
        }

        #endregion internal methods
    }
}
