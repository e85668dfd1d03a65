/*
 * Lets the user enter two circles, each as a centre coordinate, a radius with its distance unit
 * and a line type, and shows the two intersection points in a read-only third panel. All values
 * live in the shared vdObject: UpdateParams copies the controls into it, and UpdateView writes it
 * back to the controls. A compute request either calls the geodetic two-circle intersection
 * directly or, when calculations are logged or input comes from a file, builds a batch feature set
 * for InvokeBatch, whose answer returns through SetBatchResult. POI panels load circles from
 * known-point stores and store circles into them, and UsePoiPanel2 records which panel acted last
 * so RefreshPOIList refreshes the matching list.
 */
using System;
using System.Linq;
using GeneralControls;
using GeneralUserControls;
using NotificationCentre = GeneralUserControls.NotificationCentre;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using FeatureXML.Entiteiten;
using PCXModules.ModuleData;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.Converters;
using PCXUserControls;
using TransformationParameters;
using PCTransGeodetic;

namespace PCXModules.ModuleView
{

    /// <summary>
    /// Interaction logic for GC_IntersectTwoCircles.xaml
    /// </summary>
    public partial class GC_IntersectTwoCircles : BaseScreen
    {
        /// <summary>
        /// The three panels are built in InitializeScreen, handed to the base screen as
        /// AddPanel1Control to AddPanel3Control, and rendered only when the Loaded event fires.
        /// </summary>
        BasePanel1 bp1;
        BasePanel2 bp2;
        BasePanel3 bp3;

        /// <summary>
        /// Input controls for circle 1: menu, POI picker, centre, radius editor and line type. The
        /// circle 2 group below mirrors them, except that it has no read-file option.
        /// </summary>
        MenuPanel SrcPanelCircle1;
        KnownPLCPanel PoiPanel1;
        Coordinator Circle1CentreCoordinate;
        DiffVector Circle1RadiusLine;
        LineTypePanel Circle1RadiusLineType;

        MenuPanel SrcPanelCircle2;
        KnownPLCPanel PoiPanel2;
        Coordinator Circle2CentreCoordinate;
        DiffVector Circle2RadiusLine;
        LineTypePanel Circle2RadiusLineType;

        /// <summary>
        /// Output side: a menu offering only store-to-file, and two coordinates that show the
        /// intersection points and cannot be edited.
        /// </summary>
        MenuPanel DstPanel;
        Coordinator DstFieldPointP1;
        Coordinator DstFieldPointP2;

        /// <summary>
        /// Shared state of the screen. The POI, store and compute handlers call UpdateParams so
        /// this object matches the controls before they read from it.
        /// </summary>
        module Module;
        vdGCIntersectCS vdObject;
        string ActionIs;

        /// <summary>
        /// Set to 1 or 2 by the centre paste handlers so SetPointFromClipBoard knows which centre
        /// receives the pasted point. At its default of 0, a pasted point is not written anywhere.
        /// </summary>
        int PasteForPointX;

        /// <summary>
        /// True after the last POI action (database change, store, update, filter) came from panel
        /// 2, and false after one from panel 1.
        /// </summary>
        bool UsePoiPanel2;

        /// <summary>
        /// Set to Hit when a POI is picked for that circle. The next centre DataChanged only moves
        /// it to Go. The change after that clears the POI list selection and moves it to Set, so
        /// only a second edit drops the picked item.
        /// </summary>
        SHG POIselectionC1;
        SHG POIselectionC2;

        /// <summary>
        /// Raised by bp1_ChangeDatum when either centre coordinate asks for a new datum, after the
        /// current inputs have been copied into vdObject.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Stores the services in base members first, because InitializeScreen reads vdObject,
        /// UserSettings, KnownPOIDB and Module while building the panels.
        /// </summary>
        public GC_IntersectTwoCircles(vdGCIntersectCS VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl,
                           Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            this.InitializeComponent();

            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            // CBPoint only decides whether the centre coordinates start with paste enabled; its
            // value is not used here.
            InitializeScreen(CBPoint);
            // Rendering waits for Loaded, when the file names cleared in InitializeScreen are read
            // by bp1 and bp3.
            this.Loaded += GC_IntersectTwoCircles_Loaded;
        }

        /// <summary>
        /// Routes a pasted point to the centre whose paste action was triggered last. Both branches
        /// return, so at most one centre changes.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if(PasteForPointX == 1)
            {
                Circle1CentreCoordinate.Point = PointFromCB;
                return;
            }
            if (PasteForPointX == 2)
            {
                Circle2CentreCoordinate.Point = PointFromCB;
                return;
            }
        }

        /// <summary>
        /// Switches all four coordinate controls to the new datum, then copies the controls into
        /// vdObject. SrcField_DataChanged then clears the old intersection points and refreshes
        /// only the output fields, leaving the inputs untouched.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            Circle1CentreCoordinate.ChangeDatum(datumID);
            Circle2CentreCoordinate.ChangeDatum(datumID);
            DstFieldPointP1.ChangeDatum(datumID);
            DstFieldPointP2.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        /// <summary>
        /// Refreshes the list of whichever POI panel acted last, so a database change on panel 2
        /// does not reload panel 1.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            if (UsePoiPanel2)
            {
                RefreshPoiList2(DBName);
            }
            else
            {
                RefreshPoiList(DBName);
            }
        }

        /// <summary>
        /// Parses the batch answer. For a one-feature result, the points from every featureset are
        /// collected and the first two become P1 and P2. With fewer than two points, the
        /// destination keeps its current value. Non-feature results only report created batch or
        /// feature files. Both error results and thrown exceptions end in an error notification.
        /// </summary>
        public override void SetBatchResult(string batchResultText)
        {
            try
            {
                batchResult Result = new batchResult(batchResultText);
                if (!Result.IsError())
                {
                    if (Result.IsFeature())
                    {
                        string actionLogMessage = string.Empty;
                        
                        if (Result.HasOneFeature())
                        {
                            List<FeatureXML.Entiteiten.Point> theList = new List<FeatureXML.Entiteiten.Point>();
                            // Example: one featureset holding two feature elements gives a list of
                            // two points, so P1 is the first and P2 the second. A third point
                            // would be ignored.
                            foreach (XElement featureSet in Result.featureSet())
                            {
                                foreach (XElement feat in featureSet.Elements("feature"))
                                {
                                    theList.Add(new FeatureXML.Entiteiten.Point(Result.pointA(feat), Result.special(feat)));
                                }
                            }
                            if(theList.Count() >= 2)
                            {
                                vdObject.DestinationCoordinateP1 = theList.ElementAt(0).PointInArray();
                                vdObject.DestinationCoordinateP2 = theList.ElementAt(1).PointInArray();
                            }
                            actionLogMessage = "Action Logged in session file.";
                        }
                        else
                        {
                            actionLogMessage = "Batch process done.";
                        }
                        
                        // Passing true refreshes only the output coordinates, so the circle inputs
                        // keep whatever the user has typed.
                        UpdateView(true);
                        notify("Batch", "", actionLogMessage, GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (Result.IsBatchFile())
                            notify("Batch", Result.BatchFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        if (Result.IsFeatureFile())
                            notify("Batch", Result.FeatureFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                }
                else
                {
                    notify("Batch", Result.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Copies the controls into vdObject before exposing it, so the base screen sees current
        /// values.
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
        /// With template true, both circles are written even when the centre or radius is not
        /// valid, giving a schema of the input layout.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate ends up in the createFiles batch flag. An empty feature set means at least
        /// one circle was not valid, and the batch is not started.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement featureSet = CreateBatchContent(FilesToCreate);
            if (featureSet.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(featureSet, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        /// <summary>
        /// Only bp1 and bp3 get the file names, matching the read-file option on panel 1 and the
        /// store-file option on the destination panel.
        /// </summary>
        void GC_IntersectTwoCircles_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Builds every control, wires its events and fills the controls from vdObject. It runs
        /// once, from the constructor.
        /// </summary>
        void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;

            FileWithInputData = null;
            FileForOutputData = null;

            // An empty datum falls back to the user's source datum. The destination datum is
            // filled from that same setting.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
            {
                vdObject.SourceDatum = UserSettings.SrcDatum;
            }
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
            {
                vdObject.DestinationDatum = UserSettings.SrcDatum;
            }

            // InWork is true when at least one POI database exists. It decides whether the POI
            // pickers are added and how the menus are set up.
            bool InWork = (KnownPOIDB.DBNames().Count() > 0);
            bool enabledStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanelCircle1 = new MenuPanel(InWork, enabledStore);
            SrcPanelCircle1.SetDefaultBP1();

            // Without BatchData, -1 is passed as the type number. Only panel 1 gets the read-file
            // option, so file input always goes through SrcPanelCircle1.
            int typeNr = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanelCircle1.AddReadFile(typeNr, 2);
            SrcPanelCircle1.FilterPOI += SrcPanel1_FilterPOI;
            SrcPanelCircle1.UpdatePOI += SrcPanel1_UpdatePOI;
            SrcPanelCircle1.StorePOI += SrcPanel1_StorePOI;
            SrcPanelCircle1.ReadXmlFile += SetInputXmlFile;

            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel1.ChangePoi += Poi_SelectionChanged;

            Circle1CentreCoordinate = new Coordinator();
            Circle1CentreCoordinate.TypeOfCoordinate = CoordinateType.geo;
            Circle1CentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Circle1CentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Circle1CentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            Circle1CentreCoordinate.EnableHeight = false;
            Circle1CentreCoordinate.EnableInput = true;
            Circle1CentreCoordinate.SetPaste(CBPoint != null);
            Circle1CentreCoordinate.CBpointAction += Circle1Centre_CBpointAction;
            // Both centre coordinates send datum requests to the same handler, which raises this
            // screen's ChangeDatum event.
            Circle1CentreCoordinate.getNewDatum += bp1_ChangeDatum;

            Circle1RadiusLine = new DiffVector();
            Circle1RadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Circle1RadiusLine.EnableDMSMode(true);
            // The radius editor takes only a distance (with unit) in radius mode; azimuth and
            // height are switched off.
            Circle1RadiusLine.EnableAzimuth(false);
            Circle1RadiusLine.EnableDistance(true, true);
            Circle1RadiusLine.EnableHeight(false);
            Circle1RadiusLine.EnableRadius();

            Circle1RadiusLineType = new LineTypePanel();

            this.bp1 = new BasePanel1(SrcPanelCircle1);
            // The POI picker is added only when a POI database exists. It is still created either
            // way, so RefreshPoiList can fill it.
            if (InWork)
            {
                this.bp1.AddPanelElement(PoiPanel1);
            }
            this.bp1.AddPanelElement(Circle1CentreCoordinate);
            this.bp1.AddPanelElement(Circle1RadiusLine);
            this.bp1.AddPanelElement(Circle1RadiusLineType);

            SrcPanelCircle2 = new MenuPanel(InWork, enabledStore);
            SrcPanelCircle2.SetDefaultBP1();
            SrcPanelCircle2.FilterPOI += SrcPanel2_FilterPOI;
            SrcPanelCircle2.UpdatePOI += SrcPanel2_UpdatePOI;
            SrcPanelCircle2.StorePOI += SrcPanel2_StorePOI;

            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += Poi2_DBSelectionChanged;
            PoiPanel2.ChangePoi += Poi2_SelectionChanged;

            Circle2CentreCoordinate = new Coordinator();
            Circle2CentreCoordinate.TypeOfCoordinate = CoordinateType.geo;
            Circle2CentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Circle2CentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Circle2CentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            Circle2CentreCoordinate.EnableHeight = false;
            Circle2CentreCoordinate.EnableInput = true;
            Circle2CentreCoordinate.SetPaste(CBPoint != null);
            Circle2CentreCoordinate.CBpointAction += Circle2Centre_CBpointAction;
            // Circle 2 uses the same datum handler as circle 1, so a datum request from either
            // centre has the same effect.
            Circle2CentreCoordinate.getNewDatum += bp1_ChangeDatum;

            Circle2RadiusLine = new DiffVector();
            Circle2RadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Circle2RadiusLine.EnableDMSMode(true);
            Circle2RadiusLine.EnableAzimuth(false);
            Circle2RadiusLine.EnableDistance(true, true);
            Circle2RadiusLine.EnableHeight(false);
            Circle2RadiusLine.EnableRadius();

            Circle2RadiusLineType = new LineTypePanel();

            this.bp2 = new BasePanel2(SrcPanelCircle2);
            if (InWork)
            {
                this.bp2.AddPanelElement(PoiPanel2);
            }
            this.bp2.AddPanelElement(Circle2CentreCoordinate);
            this.bp2.AddPanelElement(Circle2RadiusLine);
            this.bp2.AddPanelElement(Circle2RadiusLineType);

            // The destination menu gets only the store-to-file option. An output file is suggested
            // only when BatchData reports one.
            DstPanel = new MenuPanel(InWork, enabledStore);
            bool suggestOutFile = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(suggestOutFile);
            DstPanel.SaveToFile += SetOutputFile;

            DstFieldPointP1 = new Coordinator();
            DstFieldPointP1.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPointP1.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP1.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP1.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP1.EnableHeight = false;
            // The result coordinates are display-only: input is off and the datum field is
            // read-only, so only computation or a batch result fills them.
            DstFieldPointP1.EnableInput = false;
            DstFieldPointP1.DatumFieldReadonly = true;

            DstFieldPointP2 = new Coordinator();
            DstFieldPointP2.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPointP2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPointP2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPointP2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPointP2.EnableHeight = false;
            DstFieldPointP2.EnableInput = false;
            DstFieldPointP2.DatumFieldReadonly = true;

            this.bp3 = new BasePanel3(DstPanel);
            this.bp3.AddPanelElement(DstFieldPointP1);
            this.bp3.AddPanelElement(DstFieldPointP2);

            // Both POI lists start on the active store. An empty store name leaves them unfilled.
            RefreshPoiList(KnownPOIDB.activeStore);
            RefreshPoiList2(KnownPOIDB.activeStore);

            // Pushes vdObject into the inputs and attaches the DataChanged handlers for the first
            // time. Before this call, input changes trigger nothing.
            UpdateView(false);

            AddPanel1Control = this.bp1;
            AddPanel2Control = this.bp2;
            AddPanel3Control = this.bp3;

            // Compute requests from the base screen run GC_IntersectTwoCircles_StartCompute.
            StartCompute += GC_IntersectTwoCircles_StartCompute;
        }

        /// <summary>
        /// Records the store name in PoiInput1Store, which the later store, update, filter and
        /// selection calls for panel 1 use, then lists that store's geo_CIRCLE features. An empty
        /// name keeps the previous store and list.
        /// </summary>
        void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        void RefreshPoiList2(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        /// <summary>
        /// Copies the controls into vdObject and turns circle 1 into a feature. The feature is null
        /// when the centre is not valid or the radius is NaN, and that case is reported as an error
        /// instead of being stored.
        /// </summary>
        void SrcPanel1_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature theFeature = BP1_ToFeature();
            if (theFeature != null)
            {
                StoreFeatureToDB(theFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            return;
        }

        /// <summary>
        /// Same checks as storing, but overwrites an existing POI in panel 1's store instead of
        /// adding a new one.
        /// </summary>
        void SrcPanel1_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature theFeature = BP1_ToFeature();
            if (theFeature != null)
            {
                UpdateFeature(theFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            return;
        }

        /// <summary>
        /// Filters panel 1's store to geo_CIRCLE features after syncing the inputs and marking
        /// panel 1 as the active one.
        /// </summary>
        void SrcPanel1_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            FilterFeature(PoiInput1Store, "geo_CIRCLE");
        }

        /// <summary>
        /// Paste is re-enabled on both centres, and the target is set to 1 before CopyPastePoint,
        /// so the pasted point lands in circle 1's centre.
        /// </summary>
        void Circle1Centre_CBpointAction(object sender, CBAttrib e) // paste point from clipboard
        {
            Circle1CentreCoordinate.SetPaste(true);
            Circle2CentreCoordinate.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Same as the circle 1 handler, but with target 2, so SetPointFromClipBoard writes into
        /// circle 2's centre.
        /// </summary>
        void Circle2Centre_CBpointAction(object sender, CBAttrib e) // paste point from clipboard
        {
            Circle1CentreCoordinate.SetPaste(true);
            Circle2CentreCoordinate.SetPaste(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Syncs first because UpdateView below rewrites every input from vdObject, and without
        /// this, unsaved edits to circle 2 would be lost. The selected feature is read from
        /// PoiInput1Store. Its radius and unit replace the current ones only when it carries a
        /// distance vector.
        /// </summary>
        void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl sourceFeature = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                vdObject.Circle1CentrePointObject = sourceFeature.PointA();
                vdObject.Circle1RadiusLineType = (string)sourceFeature.LineType();
                DiffVector diff = sourceFeature.DiffVector() as DiffVector;
                if (diff != null)
                {
                    vdObject.Circle1RadiusUnit = diff.DistanceUnit;
                    vdObject.Circle1Radius = diff.Distance;
                }
                POIselectionC1 = SHG.Hit;
                UpdateView();
            }
        }

        /// <summary>
        /// Reloads panel 1's list from the newly chosen database, which also becomes
        /// PoiInput1Store.
        /// </summary>
        void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Copies the controls into vdObject before raising ChangeDatum, so listeners see the
        /// current inputs.
        /// </summary>
        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Builds a geo circle feature for circle 1. The azimuth metric is fixed to degrees, and
        /// the radius metric comes from the radius unit. With template true, the feature is always
        /// built. Otherwise it is built only for a valid centre and a non-NaN radius, and the
        /// method returns null in every other case.
        /// </summary>
        PcxFeature BP1_ToFeature(bool template = false)
        {
            bool sw = true;
            PcxFeature Feature1 = null;
            // Only the exact line type "Loxodrome" gives 1 and thus a loxodrome circle; any other
            // value gives 0.
            int circleIsLoxodrome = (vdObject.Circle1RadiusLineType.CompareTo("Loxodrome") == 0) ? 1 : 0;
            bool isLoxodrome = circleIsLoxodrome != 0 ? true : false;
            ConvertPcxHydroType convert = new ConvertPcxHydroType();
            PcxFeature.metricUnit HAMetric = convert.GetPcxMetric(azimuthUnit.deg);
            PcxFeature.metricUnit CicAMetric = convert.GetPcxMetric(vdObject.Circle1RadiusUnit);

            if (template)
            {
                if (template == sw)
                {
                    Feature1 = new PcxFeature(PcxFeature.SpecialType.geo);
                    Feature1.CreateCircle(vdObject.Circle1CentrePoint, HAMetric, vdObject.Circle1Radius, CicAMetric, isLoxodrome);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.Circle1CentrePoint) && !Double.IsNaN(vdObject.Circle1Radius))
                {
                    Feature1 = new PcxFeature(PcxFeature.SpecialType.geo);
                    Feature1.CreateCircle(vdObject.Circle1CentrePoint, HAMetric, vdObject.Circle1Radius, CicAMetric, isLoxodrome);
                }
            }
            return Feature1;
        }

        /// <summary>
        /// Mirror of Poi_SelectionChanged for circle 2, reading from PoiInput2Store and setting
        /// POIselectionC2.
        /// </summary>
        void Poi2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl sourceFeature = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput2Store).FeatureGeo, UserSettings, -1);
                vdObject.Circle2CentrePointObject = sourceFeature.PointA();
                vdObject.Circle2RadiusLineType = (string)sourceFeature.LineType();
                DiffVector diff = sourceFeature.DiffVector() as DiffVector;
                if (diff != null)
                {
                    vdObject.Circle2RadiusUnit = diff.DistanceUnit;
                    vdObject.Circle2Radius = diff.Distance;
                }
                POIselectionC2 = SHG.Hit;
                UpdateView();
            }
        }

        /// <summary>
        /// Marks panel 2 as the active one before reloading its list, so later RefreshPOIList calls
        /// target panel 2.
        /// </summary>
        void Poi2_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = true;
                RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Stores circle 2 into panel 2's store after the same validity check as circle 1.
        /// PoiSourceOpt1 is passed here too.
        /// </summary>
        void SrcPanel2_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature theFeature = BP2_ToFeature();
            if (theFeature != null)
            {
                StoreFeatureToDB(theFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            }
            else
            {
                notify("Intersection Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            return;
        }

        /// <summary>
        /// Overwrites an existing POI in panel 2's store, or reports an error when circle 2 is not
        /// valid.
        /// </summary>
        void SrcPanel2_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature theFeature = BP2_ToFeature();
            if (theFeature != null)
            {
                UpdateFeature(theFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            }
            else
            {
                notify("Intersection Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            return;
        }

        void SrcPanel2_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            FilterFeature(PoiInput2Store, "geo_CIRCLE");
        }

        /// <summary>
        /// Same construction as BP1_ToFeature, using circle 2's centre, radius, unit and line type.
        /// </summary>
        PcxFeature BP2_ToFeature(bool template = false)
        {
            bool sw = true;
            PcxFeature Feature1 = null;
            int circleIsLoxodrome = (vdObject.Circle2RadiusLineType.CompareTo("Loxodrome") == 0) ? 1 : 0;
            bool isLoxodrome = circleIsLoxodrome != 0 ? true : false;
            ConvertPcxHydroType convert = new ConvertPcxHydroType();
            PcxFeature.metricUnit HAMetric = convert.GetPcxMetric(azimuthUnit.deg);
            PcxFeature.metricUnit CicAMetric = convert.GetPcxMetric(vdObject.Circle2RadiusUnit);

            if (template)
            {
                if (template == sw)
                {
                    Feature1 = new PcxFeature(PcxFeature.SpecialType.geo);
                    Feature1.CreateCircle(vdObject.Circle2CentrePoint, HAMetric, vdObject.Circle2Radius, CicAMetric, isLoxodrome);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.Circle2CentrePoint) && !Double.IsNaN(vdObject.Circle2Radius))
                {
                    Feature1 = new PcxFeature(PcxFeature.SpecialType.geo);
                    Feature1.CreateCircle(vdObject.Circle2CentrePoint, HAMetric, vdObject.Circle2Radius, CicAMetric, isLoxodrome);
                }
            }
            return Feature1;
        }

        /// <summary>
        /// Writes both circles, circle 1 first, or writes neither. When either is null, the set is
        /// empty, and callers read that through HasElements as an input error.
        /// </summary>
        XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = new XElement("featureset");

            PcxFeature Feature1 = BP1_ToFeature(template);
            PcxFeature Feature2 = BP2_ToFeature(template);
            if(Feature1 != null && Feature2 != null)
            {
                featureSet.Add(Feature1.Feature());
                featureSet.Add(Feature2.Feature());
            }
            return featureSet;
        }

        /// <summary>
        /// Reacts only to a distance-unit change (type ad, vector disUnit). It clears the results
        /// and records the new unit; every other event from the radius editor does nothing here.
        /// </summary>
        void Circle1RadiusLine_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if ((e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
                {
                    CleanResult();
                    vdObject.Circle1RadiusUnit = Circle1RadiusLine.DistanceUnit;
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Circle 2 counterpart: only a distance-unit change clears the results and updates
        /// Circle2RadiusUnit.
        /// </summary>
        void Circle2RadiusLine_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if ((e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
                {
                    CleanResult();
                    vdObject.Circle2RadiusUnit = Circle2RadiusLine.DistanceUnit;
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Any line-type change makes the old intersection points stale, so they are cleared and
        /// the output fields refreshed.
        /// </summary>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }

        /// <summary>
        /// Clears the results on every centre change, then advances the POI pick state. The first
        /// change after a pick only moves Hit to Go; the next one deselects the POI list item and
        /// moves to Set.
        /// </summary>
        void Src1CC_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            if (POIselectionC1 == SHG.Hit)
            {
                POIselectionC1 = SHG.Go;
            }
            else
            {
                if (POIselectionC1 == SHG.Go)
                {
                    PoiPanel1.selectPoiItem("");
                    POIselectionC1 = SHG.Set;
                }
            }
            UpdateView(true);
        }

        /// <summary>
        /// Same state handling as Src1CC_DataChanged, applied to circle 2 and PoiPanel2.
        /// </summary>
        void Src2CC_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            if (POIselectionC2 == SHG.Hit)
            {
                POIselectionC2 = SHG.Go;
            }
            else
            {
                if (POIselectionC2 == SHG.Go)
                {
                    PoiPanel2.selectPoiItem("");
                    POIselectionC2 = SHG.Set;
                }
            }
            UpdateView(true);
        }

        /// <summary>
        /// Copies every control into vdObject, the output points included, so a result already on
        /// screen survives the sync.
        /// </summary>
        void UpdateParams()
        {
            vdObject.Circle1CentrePointObject = Circle1CentreCoordinate.Point;
            DOAzDist circleRadius = Circle1RadiusLine.GetValues();
            vdObject.Circle1Radius = circleRadius.Distance;
            vdObject.Circle1RadiusUnit = circleRadius.DistanceUnit;
            vdObject.Circle1RadiusLineType = Circle1RadiusLineType.LineType;

            vdObject.Circle2CentrePointObject = Circle2CentreCoordinate.Point;
            DOAzDist circle2Radius = Circle2RadiusLine.GetValues();
            vdObject.Circle2Radius = circle2Radius.Distance;
            vdObject.Circle2RadiusUnit = circle2Radius.DistanceUnit;
            vdObject.Circle2RadiusLineType = Circle2RadiusLineType.LineType;

            vdObject.DestinationCoordinateP1Object = DstFieldPointP1.Point;
            vdObject.DestinationCoordinateP2Object = DstFieldPointP2.Point;
        }

        /// <summary>
        /// With dstOnly false, the input handlers are detached while values are written back and
        /// reattached afterwards. Without that, each write would raise DataChanged, clear the
        /// results and disturb the POI pick state. On the first call, nothing is attached yet.
        /// </summary>
        void UpdateView(bool dstOnly = false)
        {
            if (dstOnly == false)
            {
                Circle1CentreCoordinate.DataChanged -= Src1CC_DataChanged;
                Circle2CentreCoordinate.DataChanged -= Src2CC_DataChanged;
                Circle1RadiusLine.DataChanged -= Circle1RadiusLine_DataChanged;
                Circle2RadiusLine.DataChanged -= Circle2RadiusLine_DataChanged;
                Circle1RadiusLineType.DataChanged -= SrcField_DataChanged;
                Circle2RadiusLineType.DataChanged -= SrcField_DataChanged;

                Circle1CentreCoordinate.Point = vdObject.Circle1CentrePointObject;
                DOAzDist circle1Radius = new DOAzDist();
                circle1Radius.Distance = vdObject.Circle1Radius;
                circle1Radius.DistanceUnit = vdObject.Circle1RadiusUnit;
                Circle1RadiusLine.SetValues(circle1Radius);
                Circle1RadiusLineType.LineType = vdObject.Circle1RadiusLineType;

                Circle2CentreCoordinate.Point = vdObject.Circle2CentrePointObject;
                DOAzDist circle2Radius = new DOAzDist();
                circle2Radius.Distance = vdObject.Circle2Radius;
                circle2Radius.DistanceUnit = vdObject.Circle2RadiusUnit;
                Circle2RadiusLine.SetValues(circle2Radius);
                Circle2RadiusLineType.LineType = vdObject.Circle2RadiusLineType;

                Circle1CentreCoordinate.DataChanged += Src1CC_DataChanged;
                Circle2CentreCoordinate.DataChanged += Src2CC_DataChanged;
                Circle1RadiusLine.DataChanged += Circle1RadiusLine_DataChanged;
                Circle1RadiusLineType.DataChanged += SrcField_DataChanged;
                Circle2RadiusLine.DataChanged += Circle2RadiusLine_DataChanged;
                Circle2RadiusLineType.DataChanged += SrcField_DataChanged;
            }

            // The output coordinates are refreshed on every call, whatever dstOnly is.
            DstFieldPointP1.Point = vdObject.DestinationCoordinateP1Object;
            DstFieldPointP2.Point = vdObject.DestinationCoordinateP2Object;
        }

        /// <summary>
        /// Empties both destination points in vdObject. The screen shows this only after the next
        /// UpdateView.
        /// </summary>
        void CleanResult()
        {
            vdObject.DestinationCoordinateP1Clean();
            vdObject.DestinationCoordinateP2Clean();
        }

        /// <summary>
        /// Syncs and clears old results, then takes one of two paths. Logging or file input sends a
        /// batch feature set to InvokeBatch; otherwise the intersection is computed at once. Panel
        /// 1's file choice is reset after either path, inside the Wait bracket.
        /// </summary>
        void GC_IntersectTwoCircles_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();

            // Wait(true) and Wait(false) bracket both paths.
            Wait(true);
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement featureSet = CreateBatchContent();
                if (featureSet.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(featureSet, UserSettings.IO_format);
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
            SrcPanelCircle1.ResetFileInputSelection();
            Wait(false);
        }

        /// <summary>
        /// Resolves the source datum and its ellipsoid for a longlat CRS. It computes only when the
        /// datum resolves, the axis and flattening are both valid, both centres are valid and both
        /// radii are not NaN. Any failure leaves returnResult null, which is reported as an error.
        /// </summary>
        void NoLogCalculation()
        {
            double[] returnResult = null;
            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            if (datumID.Length > 0)
            {
                TransformationParameters.TransformationParameters transParam = new TransformationParameters.TransformationParameters();
                string parmID = transParam.CRSPCTrans(datumID, "longlat", new string[] { });
                AxisAndFlattening Axis_Flat = GetAxisFlat(parmID);

                if (Axis_Flat.AxisIsOK && Axis_Flat.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic computer = new PCTransGeodetic.PCTransGeodetic();
                    int circle1IsLoxodrome = (vdObject.Circle1RadiusLineType.CompareTo("Loxodrome") == 0) ? 1 : 0;
                    bool circle1Line = circle1IsLoxodrome != 0 ? true : false;
                    int circle2IsLoxodrome = (vdObject.Circle2RadiusLineType.CompareTo("Loxodrome") == 0) ? 1 : 0;
                    bool circle2Line = circle2IsLoxodrome != 0 ? true : false;
                    if (IsValidPoint(vdObject.Circle1CentrePoint) && IsValidPoint(vdObject.Circle2CentrePoint) 
                         && !Double.IsNaN(vdObject.Circle1Radius) && !Double.IsNaN(vdObject.Circle2Radius))
                    {
                        // Radii are passed with their unit names as strings, and each circle gets
                        // its own loxodrome flag, so the two circles may use different line types.
                        returnResult = computer.TwoCirclesIntersect(Axis_Flat.Axis, Axis_Flat.Flattening, vdObject.GetCirclesPointsInOneArray(), false, vdObject.Circle1Radius, vdObject.Circle1RadiusUnit.ToString(), circle1Line, vdObject.Circle2Radius, vdObject.Circle2RadiusUnit.ToString(), circle2Line);
                    }
                }
            }
            if (returnResult != null)
            {
                // Example: a result [a,b,c,d,e,f] gives P1 = [a,b,c] and P2 = [d,e,f]. With fewer
                // than six values, both points stay as cleared at compute start, but the view is
                // still refreshed.
                if(returnResult.Length >= 6)
                {
                    List<Double> theList = returnResult.ToList<Double>();
                    vdObject.DestinationCoordinateP1 = theList.GetRange(0, 3).ToArray();
                    vdObject.DestinationCoordinateP2 = theList.GetRange(3, 3).ToArray();
                }

                UpdateView(true);
            }
            else
            {
                notify("Intersection Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Returns a full batch input only when the feature set has both circles and the datum
        /// resolves. Otherwise the bare feature set is returned, which is empty when a circle is
        /// missing. With file input, the circles are written as templates without validity checks.
        /// </summary>
        XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType theSpecial = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit theMetric = PcxFeature.metricUnit.deg;
            PcxFeature crs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool sw = false;

            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            XElement featureSet = CreateFeatureSet(IsInputWithFile());
            if (featureSet.HasElements == true && datumID.Length > 0)
            {
                // The crs feature describes a longlat system on the source datum. The batch step
                // needs it, so the flags are built only after it exists.
                crs.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(datumID), "PCTrans");
                sw = true;
            }

            if (sw)
            {
                // these operations require a crs Feature
                XElement batchFlags = new XElement("batchflags");
                // createFiles is 0 for a normal compute. The target is fixed to geo coordinates in
                // degrees, and trxCode carries the module id.
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                batchFlags.Add(new XElement("trxCode", Module.Id));
                batchFlags.Add(new XElement("targetType", theSpecial));
                batchFlags.Add(new XElement("targetUnit", theMetric));

                XElement batchStep = CreateStep(crs, null, featureSet, FilesToCreate);
                return SetBatchInput(batchStep, null, batchFlags, Module.Name);
            }
            else
            {
                return featureSet;
            }
        }
    }
}
