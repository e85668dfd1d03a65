/*
 * Lets the user enter two circles on the ellipsoid, each as a centre point, a radius with its unit
 * and a line type, plus one line type for the tangents, and shows two resulting tangent lines,
 * each as two end points with forward azimuth, back azimuth and distance. vdObject is the shared
 * state: UpdateParams copies every control into it, UpdateView copies it back into the controls,
 * and CleanResult resets its result part. A compute request either calls the geodetic library
 * directly in NoLogCalculation, or, when calculations are logged or input comes from a file,
 * builds batch XML through CreateBatchContent and hands it off; that answer comes back through
 * SetBatchResult. InitializeScreen, called from the constructor, creates all controls and must
 * finish before the Loaded handler renders the three base panels. Each input panel can also store,
 * update and filter circle features in the known-POI databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using PCXModules.ModuleData;
using PCXFeature;

using PCXUserControls;
using GeneralControls;
using FeatureXML.Entiteiten;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for GCTangentTwoCircles.xaml
    /// Provides the HMI for Great Circle Tangent of Two Circles.
    /// </summary>
    public partial class GC_TangentTwoCircles : BaseScreen
    {
        #region FIELDS
        /// <summary>
        /// Three base panels: the first holds circle 1 and the tangent line type, the second holds
        /// circle 2, the third shows the two tangent lines.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        private MenuPanel SrcPanel1;
        private KnownPLCPanel PoiPanel1;
        private Coordinator Circle1CentreCoordinate;
        private DiffVector Circle1RadiusLine;
        private LineTypePanel Circle1RadiusLineType;
        private LineTypePanel TangentLinesType;

        private MenuPanel SrcPanel2;
        private KnownPLCPanel PoiPanel2;
        private Coordinator Circle2CentreCoordinate;
        private DiffVector Circle2RadiusLine;
        private LineTypePanel Circle2RadiusLineType;

        private MenuPanel DstPanel;
        private Coordinator DstFieldL1P1;
        private Coordinator DstFieldL1P2;
        private DiffVector AZInfoDstFieldLine1;

        private Coordinator DstFieldL2P1;
        private Coordinator DstFieldL2P2;
        private DiffVector AZInfoDstFieldLine2;

        /// <summary>
        /// Holds both the inputs and the computed tangents; it is handed to ViewDataObject before
        /// any batch is started.
        /// </summary>
        private PCXModules.ModuleData.vdGCTangentTwoCircles vdObject;

        /// <summary>
        /// Set to 1 or 2 by the paste action of the matching centre field and read by
        /// SetPointFromClipBoard; at its default of 0 a paste changes nothing.
        /// </summary>
        private int PasteForPointX;
        /// <summary>
        /// Picks which POI list RefreshPOIList reloads; panel 2 menu and database actions set it
        /// true, panel 1 actions set it false.
        /// </summary>
        private bool UsePoiPanel2;

        private PCXLibrary.module Module;
        private string ActionIs;

        /// <summary>
        /// Raised by bp1_ChangeDatum when a centre coordinate field asks for a new datum, so the
        /// hosting view can supply one through SetDatum.
        /// </summary>
        public event EventHandler ChangeDatum;

        #endregion

        #region CONSTRUCTOR & INITIAL
        /// <summary>
        /// Takes the view data and all shared services; on reopening the screen, a vdObject that
        /// already holds values is shown again instead of empty fields.
        /// </summary>
        public GC_TangentTwoCircles(PCXModules.ModuleData.vdGCTangentTwoCircles VD, PCXLibrary.module moduleInfo,
            PCXDataLayer.InfraProcessing pdl, PCXLibrary.Defaults userPrefs,
            PCXLibrary.DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs,
            GeoCoordinate CBPoint)
        {
            InitializeComponent();

            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym();

            // InitializeScreen reads UserSettings, KnownPOIDB, Module and vdObject, so these
            // assignments have to come first.
            InitializeScreen(CBPoint);
            Loaded += GC_TangentTwoCircles_Loaded;
        }

        // Gets called from the Copy-Past button
        public override void SetPointFromClipBoard(Object PointFromCB)
        {
            // Sends the pasted point to whichever centre field last fired its paste action; the
            // other field keeps its value.
            if (PasteForPointX == 1)
            {
                Circle1CentreCoordinate.Point = PointFromCB;
            }
            else if (PasteForPointX == 2)
            {
                Circle2CentreCoordinate.Point = PointFromCB;
            }

        }

        // Method to get notice for datum change
        public override void SetDatum(string datumID)
        {
            // All six coordinate fields are switched, both inputs and the four read-only output
            // points, so every shown point uses the same datum.
            Circle1CentreCoordinate.ChangeDatum(datumID);
            Circle2CentreCoordinate.ChangeDatum(datumID);

            DstFieldL1P1.ChangeDatum(datumID);
            DstFieldL1P2.ChangeDatum(datumID);
            DstFieldL2P1.ChangeDatum(datumID);
            DstFieldL2P2.ChangeDatum(datumID);

            // UpdateParams stores the new datum and points in vdObject, then the change handler
            // clears results computed under the old datum and refreshes the output fields.
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }
        #endregion

        #region POLETIJD
        public override void RefreshPOIList(string DBName, bool changed)
        {
            // Reloads only the list that belongs to the panel used last, as recorded in
            // UsePoiPanel2.
            if (UsePoiPanel2)
            {
                RefreshPoiList2(DBName);
            }
            else
            {
                RefreshPoiList(DBName);
            }
        }
        #endregion

        #region Batchresult event and response
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // Parses the batch answer; on error its message is shown, on features the tangents
                // are read, otherwise any created batch or feature file is reported.
                PCXModules.ModuleView.batchResult bResult = new PCXModules.ModuleView.batchResult(batchResult);
                if (!bResult.IsError())
                {
                    if (bResult.IsFeature())
                    {
                        string msg = String.Empty;
                        if (bResult.HasOneFeature())
                        {
                            foreach (XElement fSet in bResult.featureSet())
                            {
                                var ss = from data in fSet.Elements("feature") select data;
                                // The counter restarts for each feature set, so each set is read
                                // from its first slot again.
                                int feCount = 0;
                                foreach (XElement f in ss)
                                {
                                    // p is null when the feature has no point A; it is only stored
                                    // for the point slots.
                                    double[] p = bResult.pointA(f) == null ? null : new FeatureXML.Entiteiten.Point(bResult.pointA(f), bResult.special(f)).PointInArray();
                                    if (feCount == 0)
                                    {
                                        vdObject.TangentLine1P1 = p;
                                        feCount++;
                                    }
                                    else if (feCount == 1)
                                    {
                                        vdObject.TangentLine1P2 = p;
                                        feCount++;
                                    }
                                    else if (feCount == 2)
                                    {
                                        // The batch gives the distance in metres, so the unit is
                                        // set to m and SetDistance_L1(false) converts it to the
                                        // unit the output field shows, leaving the view refresh to
                                        // the end of the method.
                                        AziDis aziDis = new AziDis(bResult.AziDis(f));
                                        vdObject.TangentLine1Azimuth = aziDis.azimuthAB;
                                        vdObject.TangentLine1BAzimuth = aziDis.azimuthBA;
                                        vdObject.TangentLine1Distance = aziDis.distance;
                                        vdObject.TangentLine1DistanceUnit = PCXLibrary.distanceUnit.m;
                                        SetDistance_L1(false);
                                        feCount++;
                                    }
                                    else if (feCount == 3)
                                    {
                                        vdObject.TangentLine2P1 = p;
                                        feCount++;
                                    }
                                    else if (feCount == 4)
                                    {
                                        vdObject.TangentLine2P2 = p;
                                        feCount++;
                                    }
                                    else if (feCount == 5)
                                    {
                                        AziDis aziDis = new AziDis(bResult.AziDis(f));
                                        vdObject.TangentLine2Azimuth = aziDis.azimuthAB;
                                        vdObject.TangentLine2BAzimuth = aziDis.azimuthBA;
                                        vdObject.TangentLine2Distance = aziDis.distance;
                                        vdObject.TangentLine2DistanceUnit = PCXLibrary.distanceUnit.m;
                                        // SetDistance_L2 refreshes the view itself, in addition to
                                        // the refresh after the loop.
                                        SetDistance_L2();
                                    }
                                }
                            }
                            msg = "Action Logged in session file.";
                        }
                        else
                        {
                            msg = "Batch process done.";
                        }

                        // Only the output fields are rewritten; the source fields keep what the
                        // user entered.
                        UpdateView(true);
                        notify("Batch", "", msg, GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // log file to user in event queue
                        if (bResult.IsBatchFile())
                        {
                            // No features came back: the batch produced files, and each one is
                            // announced to the user.
                            notify("Batch", bResult.BatchFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                        // log file to user in event queue
                        if (bResult.IsFeatureFile())
                        {
                            notify("Batch", bResult.FeatureFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    // The batch reported its own error, which is shown as an error notice.
                    notify("Batch", bResult.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the answer is shown as an error notice and not
                // rethrown, so the screen stays usable.
                notify("Batch", ex.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        #endregion

        #region Module Process
        // Gets called from the moduleViews, when they close, to get the module data
        public override void GetViewDataObject()
        {
            // Copies the controls into vdObject first, so the object handed out matches what is on
            // screen.
            UpdateParams();
            ViewDataObject = vdObject;
        }

        // Provides the format for input and output of data of PCTrans
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return UserSettings.IO_format;
        }

        // Gets called from the moduleView, to set the format for input and output of data of PCTrans
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            UserSettings.IO_format = DF;
        }

        // Gets called from the moduleView, where the sreen is created, which fields should contain data of the in-coming batch file.
        public override void GetModuleInputSchema(bool template)
        {
            // With template true, both circles are built without the point and radius checks, so
            // the schema exists even for empty fields.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        // Gets called from the moduleView or internally
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            // CreateBatchContent gives an empty element when the inputs do not form two circles;
            // in that case an error notice is shown and no batch starts.
            System.Xml.Linq.XElement Schema = CreateBatchContent(FilesToCreate);
            if (Schema.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(Schema, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }
        #endregion

        #region GUI Methods
        private void GC_TangentTwoCircles_Loaded(object sender, RoutedEventArgs e)
        {
            // Rendering waits for Loaded; the first and third panels receive the current input and
            // output file choices.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        // Group all panels & input fields
        private void InitializeScreen(GeoCoordinate CBPoint)
        {

            // Both file choices start empty; they are set later through the file menus.
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;

            // An empty source or destination datum falls back to the user's source datum, so each
            // later datum lookup has a value to work with.
            if (String.IsNullOrEmpty(vdObject.SourceDatum))
            {
                vdObject.SourceDatum = UserSettings.SrcDatum;
            }
            if (String.IsNullOrEmpty(vdObject.DestinationDatum))
            {
                vdObject.DestinationDatum = UserSettings.SrcDatum;
            }

            #region Input Panel 1
            // POI panels are only added when at least one database exists; the menus also use this
            // flag to enable their POI actions.
            bool DBExist = KnownPOIDB.DBNames().Count() > 0;
            bool InputAllowToStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel1 = new MenuPanel(DBExist, InputAllowToStore);
            SrcPanel1.SetDefaultBP1();
            // listProperty is -1 when no batch data is present; only panel 1 gets the read-file
            // option.
            int listProperty = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel1.AddReadFile(listProperty, 2);
            SrcPanel1.FilterPOI += SrcPanel1_FilterPOI;
            SrcPanel1.UpdatePOI += SrcPanel1_UpdatePOI;
            SrcPanel1.StorePOI += SrcPanel1_StorePOI;
            SrcPanel1.ReadXmlFile += SetInputXmlFile;

            // POIsPanel
            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel1.ChangePoi += Poi_SelectionChanged;

            // Coordinator & Height
            Circle1CentreCoordinate = new Coordinator();
            Circle1CentreCoordinate.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            Circle1CentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Circle1CentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Circle1CentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            Circle1CentreCoordinate.EnableHeight = false;
            Circle1CentreCoordinate.EnableInput = true;
            // Paste is offered only when a clipboard point was supplied to the constructor.
            Circle1CentreCoordinate.SetPaste(CBPoint != null);
            Circle1CentreCoordinate.CBpointAction += Circle1Centre_CBpointAction;
            // A datum request from this field is passed on through bp1_ChangeDatum to the
            // ChangeDatum event.
            Circle1CentreCoordinate.getNewDatum += bp1_ChangeDatum;

            // Radius
            Circle1RadiusLine = new DiffVector();
            // The radius field shows only a distance with its unit selector in radius mode;
            // azimuth and height are off.
            Circle1RadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Circle1RadiusLine.EnableDMSMode(true);
            Circle1RadiusLine.EnableAzimuth(false);
            Circle1RadiusLine.EnableDistance(true, true);
            Circle1RadiusLine.EnableHeight(false);
            Circle1RadiusLine.EnableRadius(true);

            Circle1RadiusLineType = new LineTypePanel();
            Circle1RadiusLineType.SetAdditionalText(" for radius.");

            // One line type serves both tangent lines; it sits on panel 1 and UpdateParams stores
            // it as TangentLineType.
            TangentLinesType = new LineTypePanel();
            TangentLinesType.SetAdditionalText(" for tangents lines.");

            bp1 = new BasePanel1(SrcPanel1);
            if (DBExist)
            {
                bp1.AddPanelElement(PoiPanel1);
            }
            bp1.AddPanelElement(Circle1CentreCoordinate);
            bp1.AddPanelElement(Circle1RadiusLine);
            bp1.AddPanelElement(Circle1RadiusLineType);
            bp1.AddPanelElement(TangentLinesType);
            #endregion

            #region Input Panel 2
          
            // Panel 2 has POI actions but no read-file option, so file input always goes through
            // panel 1.
            SrcPanel2 = new MenuPanel(DBExist, InputAllowToStore);
            SrcPanel2.SetDefaultBP1();
            SrcPanel2.FilterPOI += SrcPanel2_FilterPOI;
            SrcPanel2.UpdatePOI += SrcPanel2_UpdatePOI;
            SrcPanel2.StorePOI += SrcPanel2_StorePOI;

            // POIsPanel
            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += Poi2_DBSelectionChanged;
            PoiPanel2.ChangePoi += Poi2_SelectionChanged;

            // Coordinator & Height
            Circle2CentreCoordinate = new Coordinator();
            Circle2CentreCoordinate.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            Circle2CentreCoordinate.SetLatHemisphere(UserSettings.GetLatHemisphere());
            Circle2CentreCoordinate.SetLonHemisphere(UserSettings.GetLonHemisphere());
            Circle2CentreCoordinate.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            Circle2CentreCoordinate.EnableHeight = false;
            Circle2CentreCoordinate.EnableInput = true;
            Circle2CentreCoordinate.SetPaste(CBPoint != null);
            Circle2CentreCoordinate.CBpointAction += Circle2Centre_CBpointAction;
            Circle2CentreCoordinate.getNewDatum += bp1_ChangeDatum;

            // Radius
            Circle2RadiusLine = new DiffVector();
            Circle2RadiusLine.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            Circle2RadiusLine.EnableDMSMode(true);
            Circle2RadiusLine.EnableAzimuth(false);
            Circle2RadiusLine.EnableDistance(true, true);
            Circle2RadiusLine.EnableHeight(false);
            Circle2RadiusLine.EnableRadius(true);

            Circle2RadiusLineType = new LineTypePanel();
            Circle2RadiusLineType.SetAdditionalText(" for radius.");

            bp2 = new BasePanel2(SrcPanel2);
            if (DBExist)
            {
                bp2.AddPanelElement(PoiPanel2);
            }
            bp2.AddPanelElement(Circle2CentreCoordinate);
            bp2.AddPanelElement(Circle2RadiusLine);
            bp2.AddPanelElement(Circle2RadiusLineType);

            #endregion

            #region Output Panel
            // The output menu offers storing to a file; its button shows the state of the batch
            // data's output file.
            DstPanel = new MenuPanel(DBExist, InputAllowToStore);
            bool HasOutputfile = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(HasOutputfile);
            DstPanel.SaveToFile += SetOutputFile;

            // Coordinator & Height
            DstFieldL1P1 = new Coordinator();
            DstFieldL1P1.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldL1P1.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldL1P1.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldL1P1.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldL1P1.EnableHeight = false;
            DstFieldL1P1.EnableInput = false;
            DstFieldL1P1.DatumFieldReadonly = true;

            DstFieldL1P2 = new Coordinator();
            DstFieldL1P2.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldL1P2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldL1P2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldL1P2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldL1P2.EnableHeight = false;
            DstFieldL1P2.EnableInput = false;
            DstFieldL1P2.DatumFieldVisibility = false;

            AZInfoDstFieldLine1 = new DiffVector();
            AZInfoDstFieldLine1.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            AZInfoDstFieldLine1.Activate(false);
            AZInfoDstFieldLine1.EnableHeight(false);
            AZInfoDstFieldLine1.EnableAzimuthB(true);
            AZInfoDstFieldLine1.EnableDMSModeB(true);
            AZInfoDstFieldLine1.EnableDistance(true, true);

            DstFieldL2P1 = new Coordinator();
            DstFieldL2P1.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldL2P1.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldL2P1.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldL2P1.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldL2P1.EnableHeight = false;
            DstFieldL2P1.EnableInput = false;
            DstFieldL2P1.DatumFieldReadonly = true;

            DstFieldL2P2 = new Coordinator();
            DstFieldL2P2.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            DstFieldL2P2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldL2P2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldL2P2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldL2P2.EnableHeight = false;
            DstFieldL2P2.EnableInput = false;
            DstFieldL2P2.DatumFieldVisibility = false;

            AZInfoDstFieldLine2 = new DiffVector();
            AZInfoDstFieldLine2.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            AZInfoDstFieldLine2.Activate(false);
            AZInfoDstFieldLine2.EnableHeight(false);
            AZInfoDstFieldLine2.EnableAzimuthB(true);
            AZInfoDstFieldLine2.EnableDMSModeB(true);
            AZInfoDstFieldLine2.EnableDistance(true, true);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldL1P1);
            bp3.AddPanelElement(DstFieldL1P2);
            bp3.AddPanelElement(AZInfoDstFieldLine1);

            bp3.AddPanelElement(DstFieldL2P1);
            bp3.AddPanelElement(DstFieldL2P2);
            bp3.AddPanelElement(AZInfoDstFieldLine2);
            #endregion

            // Both POI lists start on the active store, then UpdateView(false) fills every field
            // from vdObject and attaches the source change handlers.
            RefreshPoiList(KnownPOIDB.activeStore);
            RefreshPoiList2(KnownPOIDB.activeStore);
            UpdateView(false);

            // Attached after the first fill, so the initial SetValues calls cannot run the unit
            // conversion.
            AZInfoDstFieldLine1.DataChanged += AZInfoDstFieldLine1_DataChanged;
            AZInfoDstFieldLine2.DataChanged += AZInfoDstFieldLine2_DataChanged;

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // The compute button of the base screen ends up in GC_TangentTwoCircles_StartCompute.
            StartCompute += GC_TangentTwoCircles_StartCompute;
        }

        private void RefreshPoiList(string DBName)
        {
            // A null or empty name leaves the list and the store unchanged; the query limits the
            // list to circle features.
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        private void RefreshPoiList2(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_CIRCLE", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        // 1) Input fields Event Management

        #region Menu
        private void SrcPanel1_StorePOI(object sender, EventArgs e)
        {
            // Controls are copied into vdObject first because BP1_ToFeature reads from vdObject
            // only.
            UpdateParams();
            UsePoiPanel2 = false;
            // The feature is null when the centre is not valid or the radius is NaN, which leads
            // to the error notice below.
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Tangent Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel1_UpdatePOI(object sender, EventArgs e)
        {
            // Same steps as storing, but the existing POI in the panel 1 store is updated.
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Tangent Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel1_FilterPOI(object sender, EventArgs e)
        {
            // Filters the panel 1 store on circle features.
            UpdateParams();
            UsePoiPanel2 = false;
            FilterFeature(PoiInput1Store, "geo_CIRCLE");
        }
        #endregion

        #region Coordinator
        // Paste point for Input
        void Circle1Centre_CBpointAction(object sender, CBAttrib e)
        {
            // Both centre fields get paste enabled again, and the target is recorded so the point
            // later given to SetPointFromClipBoard lands in circle 1.
            Circle1CentreCoordinate.SetPaste(true);
            Circle2CentreCoordinate.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        // Paste point for Input
        void Circle2Centre_CBpointAction(object sender, CBAttrib e)
        {
            // Same as for circle 1, with the target set to circle 2.
            Circle2CentreCoordinate.SetPaste(true);
            Circle1CentreCoordinate.SetPaste(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }
        #endregion

        #region Data Changed
        // For all fields beyond the "Radius Line"
        private void SrcField_DataChanged(Object sender, ChangedDataType e)
        {
            // Any source change makes the tangents stale, so they are cleared; passing true
            // rewrites only the output fields and leaves the field being edited alone.
            CleanResult();
            UpdateView(true);
        }

        // Radius changed
        private void Circle1RadiusLine_DataChanged(Object sender, ChangedDataType e)
        {
            // Reacts only to a change of the distance unit; the new unit is stored and old results
            // are cleared.
            if ((e != null) && (e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
            {
                CleanResult();
                vdObject.Circle1RadiusUnit = Circle1RadiusLine.DistanceUnit;
                UpdateView(true);
            }
        }

        // Radius changed
        private void Circle2RadiusLine_DataChanged(Object sender, ChangedDataType e)
        {
            // Same rule as for circle 1: only a distance unit change clears the results and stores
            // the unit.
            if ((e != null) && (e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
            {
                CleanResult();
                vdObject.Circle2RadiusUnit = Circle2RadiusLine.DistanceUnit;
                UpdateView(true);
            }
        }

        // For the unit changed
        private void AZInfoDstFieldLine1_DataChanged(Object sender, ChangedDataType e)
        {
            // Only a change of the distance unit leads to a conversion of the shown tangent
            // length.
            if ((e != null) && (e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
            {
                SetDistance_L1();
            }
        }

        private void SetDistance_L1(bool update = true)
        {
            // Converts only when the field's unit differs from the stored one; going to NM divides
            // by 1852, any other unit multiplies by 1852. Example: 3704 m switched to NM gives
            // 3704 × (1/1852) = 2 NM, and back gives 2 × 1852 = 3704 m.
            if (vdObject.TangentLine1DistanceUnit != AZInfoDstFieldLine1.DistanceUnit)
            {
                vdObject.TangentLine1DistanceUnit = AZInfoDstFieldLine1.DistanceUnit;
                double Conversion = vdObject.TangentLine1DistanceUnit == PCXLibrary.distanceUnit.NM ? (1 / 1852.0) : (1852.0);
                vdObject.TangentLine1Distance = vdObject.TangentLine1Distance * Conversion;
            }
            // Callers that refresh the view themselves pass false to avoid a second refresh.
            if (update)
            {
                UpdateView(true);
            }
        }
        // For the unit changed
        private void AZInfoDstFieldLine2_DataChanged(Object sender, ChangedDataType e)
        {
            if ((e != null) && (e.type == ChangedDataType.cdt.ad) && (e.Vector == ChangedDataType.dim.disUnit))
            {
                SetDistance_L2();
            }
        }

        private void SetDistance_L2()
        {
            // Same conversion as SetDistance_L1, but the view is always refreshed afterwards.
            if (vdObject.TangentLine2DistanceUnit != AZInfoDstFieldLine2.DistanceUnit)
            {
                vdObject.TangentLine2DistanceUnit = AZInfoDstFieldLine2.DistanceUnit;
                double Conversion = vdObject.TangentLine2DistanceUnit == PCXLibrary.distanceUnit.NM ? (1 / 1852.0) : (1852.0);
                vdObject.TangentLine2Distance = vdObject.TangentLine2Distance * Conversion;
            }
            UpdateView(true);
        }
        #endregion

        #region POIsPanel

        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Controls are copied first so fields not taken from the POI keep their values.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Loads the selected circle by name from the panel 1 store and takes its centre,
                // line type and, when present, radius and unit.
                FeatureControl kPoi = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                vdObject.Circle1CentrePointObject = kPoi.PointA();
                vdObject.Circle1RadiusLineType = (String)kPoi.LineType();
                DiffVector kpoiRadius = kPoi.DiffVector() as DiffVector;
                if (kpoiRadius != null)
                {
                    vdObject.Circle1RadiusUnit = kpoiRadius.DistanceUnit;
                    vdObject.Circle1Radius = kpoiRadius.Distance;

                }
                // Rewrites the source fields with their handlers detached, so loading a POI does
                // not run the change handlers.
                UpdateView(false);
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switches panel 1 to the chosen database and marks panel 1 as the one to refresh.
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }


        // Forwards the datum change of a point
        private void bp1_ChangeDatum(Object sender, EventArgs e)
        {
            // Current field values are stored before the event goes out; the event is raised only
            // when someone subscribed.
            UpdateParams();
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }




        /// <summary>
        /// Builds a geographic circle feature from circle 1 in vdObject; centre coordinates are in
        /// degrees and the radius keeps its own unit.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool templateIs = true;
            PcxFeature feature = null;
            // The circle uses loxodrome mode only when the line type text is exactly "Loxodrome";
            // any other text gives false.
            bool mOrLox = vdObject.Circle1RadiusLineType.CompareTo("Loxodrome") != 0 ? false : true;
            PCXLibrary.Converters.ConvertPcxHydroType Convert = new PCXLibrary.Converters.ConvertPcxHydroType();
            PcxFeature.metricUnit circleMetricType = Convert.GetPcxMetric(PCXLibrary.azimuthUnit.deg);
            PcxFeature.metricUnit circleMetricUnit = Convert.GetPcxMetric(vdObject.Circle1RadiusUnit);
            // In template mode the circle is built from whatever is stored; otherwise it needs a
            // valid centre and a radius that is not NaN, or null is returned.
            if (template)
            {
                if (template == templateIs)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.Circle1CentrePoint, circleMetricType, vdObject.Circle1Radius, circleMetricUnit, mOrLox);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.Circle1CentrePoint) && !Double.IsNaN(vdObject.Circle1Radius))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.Circle1CentrePoint, circleMetricType, vdObject.Circle1Radius, circleMetricUnit, mOrLox);
                }
            }
            return feature;
        }

        #endregion

        #region POIsPanel 2
        private void SrcPanel2_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Marks panel 2 as active so a later POI list refresh reloads list 2.
            UsePoiPanel2 = true;
            PcxFeature feature = BP2_ToFeature();
            if (feature != null)
            {
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            }
            else
            {
                notify("Tangent Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel2_UpdatePOI(object sender, EventArgs e)
        {
            // Same steps as storing, but the existing POI in the panel 2 store is updated.
            UpdateParams();
            UsePoiPanel2 = true;
            PcxFeature feature = BP2_ToFeature();
            if (feature != null)
            {
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
            }
            else
            {
                notify("Tangent Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel2_FilterPOI(object sender, EventArgs e)
        {
            // Filters the panel 2 store on circle features.
            UpdateParams();
            UsePoiPanel2 = true;
            FilterFeature(PoiInput2Store, "geo_CIRCLE");
        }

        private void Poi2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Controls are copied first so fields not taken from the POI keep their values.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Loads the selected circle from the panel 2 store into circle 2; radius and unit
                // change only when the feature has a distance vector.
                FeatureControl kPoi = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput2Store).FeatureGeo, UserSettings, -1);
                vdObject.Circle2CentrePointObject = kPoi.PointA();
                vdObject.Circle2RadiusLineType = (String)kPoi.LineType();
                DiffVector kpoiRadius = kPoi.DiffVector() as DiffVector;
                if (kpoiRadius != null)
                {
                    vdObject.Circle2RadiusUnit = kpoiRadius.DistanceUnit;
                    vdObject.Circle2Radius = kpoiRadius.Distance;
                }
                UpdateView(false);
            }
        }

        private void Poi2_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switches panel 2 to the chosen database and marks panel 2 as the one to refresh.
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = true;
                RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Same as BP1_ToFeature, but for circle 2.
        /// </summary>
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            bool templateIs = true;
            PcxFeature feature = null;
            bool mOrLox = vdObject.Circle2RadiusLineType.CompareTo("Loxodrome") != 0 ? false : true;
            PCXLibrary.Converters.ConvertPcxHydroType Convert = new PCXLibrary.Converters.ConvertPcxHydroType();
            PcxFeature.metricUnit circleMetricType = Convert.GetPcxMetric(PCXLibrary.azimuthUnit.deg);
            PcxFeature.metricUnit circleMetricUnit = Convert.GetPcxMetric(vdObject.Circle2RadiusUnit);
            if (template)
            {
                if (template == templateIs)
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.Circle2CentrePoint, circleMetricType, vdObject.Circle2Radius, circleMetricUnit, mOrLox);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.Circle2CentrePoint) && !Double.IsNaN(vdObject.Circle2Radius))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreateCircle(vdObject.Circle2CentrePoint, circleMetricType, vdObject.Circle2Radius, circleMetricUnit, mOrLox);
                }
            }
            return feature;
        }

        #endregion



        #endregion

        #region MODULE Process & Batch handling

        private System.Xml.Linq.XElement CreateFeatureSet(bool template)
        {
            // Both circles must be built; if either is null the featureset stays empty, which
            // callers read as no usable input.
            System.Xml.Linq.XElement schema = new XElement("featureset");
            PcxFeature feature1 = BP1_ToFeature(template);
            PcxFeature feature2 = BP2_ToFeature(template);
            if ((feature1 != null) && (feature2 != null))
            {
                // The tangent line type goes into a separate definition feature, added after the
                // two circles.
                bool mOrLox = vdObject.TangentLineType.CompareTo("Loxodrome") != 0 ? false : true;
                PcxFeature linedef = new PcxFeature(PcxFeature.SpecialType.definition);
                linedef.CreateLineDefinition(mOrLox);
                schema.Add(feature1.Feature());
                schema.Add(feature2.Feature());
                schema.Add(linedef.Feature());
            }
            return schema;
        }

        private void UpdateParams()
        {
            // The source datum is taken from the circle 1 centre field.
            vdObject.SourceDatum = Circle1CentreCoordinate.GetPointDatum();
            vdObject.TangentLineType = TangentLinesType.LineType;

            // Copies every control into vdObject without raising change events; the reverse copy
            // is UpdateView.
            vdObject.Circle1CentrePointObject = Circle1CentreCoordinate.Point;
            vdObject.Circle1Radius = Circle1RadiusLine.Distance;
            vdObject.Circle1RadiusUnit = Circle1RadiusLine.DistanceUnit;
            vdObject.Circle1RadiusLineType = Circle1RadiusLineType.LineType;

            vdObject.Circle2CentrePointObject = Circle2CentreCoordinate.Point;
            vdObject.Circle2Radius = Circle2RadiusLine.Distance;
            vdObject.Circle2RadiusUnit = Circle2RadiusLine.DistanceUnit;
            vdObject.Circle2RadiusLineType = Circle2RadiusLineType.LineType;

            vdObject.TangentL1P1Object = DstFieldL1P1.Point;
            vdObject.TangentL1P2Object = DstFieldL1P2.Point;
            vdObject.TangentLine1Azimuth = AZInfoDstFieldLine1.Azimuth;
            vdObject.TangentLine1BAzimuth = AZInfoDstFieldLine1.AzimuthB;
            vdObject.TangentLine1AzimuthUnit = AZInfoDstFieldLine1.AzimuthUnit;
            vdObject.TangentLine1Distance = AZInfoDstFieldLine1.Distance;
            vdObject.TangentLine1DistanceUnit = AZInfoDstFieldLine1.DistanceUnit;

            vdObject.TangentL2P1Object = DstFieldL2P1.Point;
            vdObject.TangentL2P2Object = DstFieldL2P2.Point;
            vdObject.TangentLine2Azimuth = AZInfoDstFieldLine2.Azimuth;
            vdObject.TangentLine2BAzimuth = AZInfoDstFieldLine2.AzimuthB;
            vdObject.TangentLine2AzimuthUnit = AZInfoDstFieldLine2.AzimuthUnit;
            vdObject.TangentLine2Distance = AZInfoDstFieldLine2.Distance;
            vdObject.TangentLine2DistanceUnit = AZInfoDstFieldLine2.DistanceUnit;
        }

        private void UpdateView(bool dstOnly = false)
        {
            // With dstOnly false the source fields are rewritten too; their handlers are detached
            // first, so writing values here cannot run CleanResult, and attached again afterwards.
            if (!dstOnly)
            {
                Circle1CentreCoordinate.DataChanged -= SrcField_DataChanged;
                TangentLinesType.DataChanged -= SrcField_DataChanged;
                Circle1CentreCoordinate.DataChanged -= SrcField_DataChanged;
                Circle1RadiusLine.DataChanged -= Circle1RadiusLine_DataChanged;
                Circle1RadiusLineType.DataChanged -= SrcField_DataChanged;

                Circle2CentreCoordinate.DataChanged -= SrcField_DataChanged;
                Circle2RadiusLine.DataChanged -= Circle2RadiusLine_DataChanged;
                Circle2RadiusLineType.DataChanged -= SrcField_DataChanged;

                Circle1CentreCoordinate.Point = vdObject.Circle1CentrePointObject;
                TangentLinesType.LineType = vdObject.TangentLineType;
                Circle1CentreCoordinate.Point = vdObject.Circle1CentrePointObject;
                Circle1RadiusLine.Distance = vdObject.Circle1Radius;
                Circle1RadiusLine.DistanceUnit = vdObject.Circle1RadiusUnit;
                Circle1RadiusLineType.LineType = vdObject.Circle1RadiusLineType;

                Circle2CentreCoordinate.Point = vdObject.Circle2CentrePointObject;
                Circle2RadiusLine.Distance = vdObject.Circle2Radius;
                Circle2RadiusLine.DistanceUnit = vdObject.Circle2RadiusUnit;
                Circle2RadiusLineType.LineType = vdObject.Circle2RadiusLineType;

                Circle1CentreCoordinate.DataChanged += SrcField_DataChanged;
                TangentLinesType.DataChanged += SrcField_DataChanged;
                Circle1CentreCoordinate.DataChanged += SrcField_DataChanged;
                Circle1RadiusLine.DataChanged += Circle1RadiusLine_DataChanged;
                Circle1RadiusLineType.DataChanged += SrcField_DataChanged;

                Circle2CentreCoordinate.DataChanged += SrcField_DataChanged;
                Circle2RadiusLine.DataChanged += Circle2RadiusLine_DataChanged;
                Circle2RadiusLineType.DataChanged += SrcField_DataChanged;
            }

            // Output fields are always rewritten; each line's azimuths and distance go in as one
            // DOAzDist.
            DstFieldL1P1.Point = vdObject.TangentL1P1Object;
            DstFieldL1P2.Point = vdObject.TangentL1P2Object;
            DOAzDist doL1 = new DOAzDist();
            doL1.Azimuth = vdObject.TangentLine1Azimuth;
            doL1.AzimuthUnit = vdObject.TangentLine1AzimuthUnit;
            doL1.AzimuthB = vdObject.TangentLine1BAzimuth;
            doL1.Distance = vdObject.TangentLine1Distance;
            doL1.DistanceUnit = vdObject.TangentLine1DistanceUnit;
            AZInfoDstFieldLine1.SetValues(doL1);

            DstFieldL2P1.Point = vdObject.TangentL2P1Object;
            DstFieldL2P2.Point = vdObject.TangentL2P2Object;
            DOAzDist doL2 = new DOAzDist();
            doL2.Azimuth = vdObject.TangentLine2Azimuth;
            doL2.AzimuthUnit = vdObject.TangentLine2AzimuthUnit;
            doL2.AzimuthB = vdObject.TangentLine2BAzimuth;
            doL2.Distance = vdObject.TangentLine2Distance;
            doL2.DistanceUnit = vdObject.TangentLine2DistanceUnit;
            AZInfoDstFieldLine2.SetValues(doL2);
        }

        private void CleanResult()
        {
            // Clears the points and sets azimuths and distances to NaN for both lines; the stored
            // units stay as they are.
            vdObject.TangentLine1P1Clean();
            vdObject.TangentLine1P2Clean();
            vdObject.TangentLine1Azimuth = Double.NaN;
            vdObject.TangentLine1BAzimuth = Double.NaN;
            vdObject.TangentLine1Distance = Double.NaN;

            vdObject.TangentLine2P1Clean();
            vdObject.TangentLine2P2Clean();
            vdObject.TangentLine2Azimuth = Double.NaN;
            vdObject.TangentLine2BAzimuth = Double.NaN;
            vdObject.TangentLine2Distance = Double.NaN;
        }

        private void GC_TangentTwoCircles_StartCompute(Object sender, EventArgs e)
        {
            // Inputs are stored, then old results are cleared so a failed compute cannot leave
            // earlier tangents on screen.
            UpdateParams();
            CleanResult();

            Wait(true);
            // Logging or file input sends the work through a batch; otherwise it is computed
            // directly.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                System.Xml.Linq.XElement Schema = CreateBatchContent();
                if (Schema.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(Schema, UserSettings.IO_format);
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
            // The file input choice is reset after every compute.
            SrcPanel1.ResetFileInputSelection();
            Wait(false);
        }

        private void NoLogCalculation()
        {
            Double[] CalculationResult = null;
            // An empty datum ID means the source datum is unknown, and the check below then fails
            // with an error notice.
            string ISO_DatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            // Both centres must be valid and both radii must not be NaN; otherwise
            // CalculationResult stays null.
            if (IsValidPoint(vdObject.Circle1CentrePoint) &&
                IsValidPoint(vdObject.Circle2CentrePoint) &&
                !Double.IsNaN(vdObject.Circle1Radius) &&
                !Double.IsNaN(vdObject.Circle2Radius) &&
                (ISO_DatumID.Length > 0))
            {
                TransformationParameters.TransformationParameters TransParaXML = new TransformationParameters.TransformationParameters();
                string[] wktKeys = { };
                // Looks up the source CRS for the datum as long/lat WKT, from which the ellipsoid
                // is taken.
                string SourceWKT = TransParaXML.CRSPCTrans(ISO_DatumID, "longlat", wktKeys);

                AxisAndFlattening sourceEllipsoid = GetAxisFlat(SourceWKT);
                // The library is called only when both the semi-major axis and the flattening
                // could be read.
                if (sourceEllipsoid.AxisIsOK && sourceEllipsoid.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic PCT = new PCTransGeodetic.PCTransGeodetic();
                    bool Circle1MorLox = vdObject.Circle1RadiusLineType.CompareTo("Loxodrome") != 0 ? false : true;
                    bool Circle2MorLox = vdObject.Circle2RadiusLineType.CompareTo("Loxodrome") != 0 ? false : true;
                    bool TangentMorLox = vdObject.TangentLineType.CompareTo("Loxodrome") != 0 ? false : true;

                    // Each radius unit is passed as the enum name, and each loxodrome flag is true
                    // only for the exact text "Loxodrome".
                    CalculationResult = PCT.TangentTwoCircles(sourceEllipsoid.Axis, sourceEllipsoid.Flattening, TangentMorLox,
                      vdObject.Circle1CentrePoint, false, vdObject.Circle1Radius, vdObject.Circle1RadiusUnit.ToString(), Circle1MorLox,
                      vdObject.Circle2CentrePoint, false, vdObject.Circle2Radius, vdObject.Circle2RadiusUnit.ToString(), Circle2MorLox);
                }

            }
            if (CalculationResult != null)
            {
                if (CalculationResult.Length >= 18)
                {
                    List<double> CalculationIs = CalculationResult.ToList();
                    vdObject.TangentLine1P1 = CalculationIs.GetRange(0, 3).ToArray();
                    vdObject.TangentLine1P2 = CalculationIs.GetRange(3, 3).ToArray();
                    vdObject.TangentLine1Azimuth = CalculationIs[6];
                    vdObject.TangentLine1BAzimuth = CalculationIs[7];
                    vdObject.TangentLine1Distance = CalculationIs[8];
                    vdObject.TangentLine1DistanceUnit = PCXLibrary.distanceUnit.m;
                    // Example: 18520 m with the output field set to NM becomes 18520 / 1852 = 10
                    // NM; no refresh yet, since SetDistance_L2 refreshes the view.
                    SetDistance_L1(false);


                    vdObject.TangentLine2P1 = CalculationIs.GetRange(9, 3).ToArray();
                    vdObject.TangentLine2P2 = CalculationIs.GetRange(12, 3).ToArray();
                    vdObject.TangentLine2Azimuth = CalculationIs[15];
                    vdObject.TangentLine2BAzimuth = CalculationIs[16];
                    vdObject.TangentLine2Distance = CalculationIs[17];
                    vdObject.TangentLine2DistanceUnit = PCXLibrary.distanceUnit.m;
                    SetDistance_L2();
                }
            }
            else
            {
                // Reached when any input check failed or the ellipsoid could not be read.
                notify("Tangent Two Circles", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private System.Xml.Linq.XElement CreateBatchContent(int FilesToCreate = 0)
        {
            // The batch target is geographic coordinates in degrees.
            PcxFeature.SpecialType SpecialIs = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit UnitIs = PcxFeature.metricUnit.deg;

            // we need a CRS block for any input
            PcxFeature Reference = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool isCRSSet = false;
            // The same datum lookup as in NoLogCalculation; an empty ID leaves the CRS unset.
            string ISO_DatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            XElement OriginalFeature = CreateFeatureSet(IsInputWithFile()); // otherwise StartCompute with template-values when no input point

            // A CRS block is made only when there is at least one feature and the datum is known.
            if (OriginalFeature.HasElements && (ISO_DatumID.Length > 0))
            {
                Reference.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(ISO_DatumID), "PCTrans");
                isCRSSet = true;
            }
            if (isCRSSet)
            {
                XElement batchFlags = new XElement("batchflags");
                // Flags tell the batch how many files to create, which module it is for, and the
                // target type and unit.
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                batchFlags.Add(new XElement("trxCode", Module.Id));
                batchFlags.Add(new XElement("targetType", SpecialIs));
                batchFlags.Add(new XElement("targetUnit", UnitIs));

                // Wraps the CRS and features into one step and builds the full batch input for
                // this module.
                XElement scope = CreateStep(Reference, null, OriginalFeature, FilesToCreate);
                return SetBatchInput(scope, null, batchFlags, Module.Name);
            }
            // Without a CRS the featureset is returned as it stands, which is empty when the
            // circles were incomplete.
            return OriginalFeature;
        }
        #endregion



    }
}
