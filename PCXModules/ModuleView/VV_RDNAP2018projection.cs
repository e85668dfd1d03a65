/*
 * Converts one point, or a batch of points, between geodetic ETRS89/WGS84-style coordinates and
 * RD/NAP 2018 grid coordinates, in the one direction given by the module acronym. The constructor
 * builds three panels: a source Coordinator with a POI picker in the first, a trademark in the
 * second, and a read-only result Coordinator in the third, with the Mc/Sf panel on whichever side
 * holds the RD point. UpdateParams copies the on-screen points into the shared vdObject and
 * UpdateView copies them back, so most handlers call UpdateParams first. StartCompute either
 * builds batch XML for InvokeBatch, whose answer comes back through SetBatchResult, or computes
 * directly. A direct calculation uses the RDNap18Projection library or a chain of
 * Proj4Transformation and GridService calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using FeatureXML.Entiteiten;
using GeneralControls;
using GeneralUserControls;
using NotificationCentre = GeneralUserControls.NotificationCentre;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.POI;
using PCXUserControls;
using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// The conversion direction is fixed for the object's lifetime, because ActionIs is read once
    /// in the constructor. Nearly every method branches on that string, so SrcField, DstField and
    /// the vdObject members take the source or destination role according to it.
    /// </summary>
    public class VV_RDNAP2018projection : BaseScreen
    {
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        /// <summary>
        /// Accuracy code passed to SetAccuracy of whichever Coordinator shows geodetic values: the
        /// source field for ETRS89ToRD2018 and the destination field for RD2018ToETRS89.
        /// </summary>
        private string GeoCoordAccuracy = "S 5";
        /// <summary>
        /// wgs84 and etrs89 are compared by exact string equality with datum IDs taken from
        /// vdObject and cdRepository.CheckDatumID. Any difference in spelling or separators makes
        /// SelectRDNapModule and the library branches stop matching.
        /// </summary>
        private const string wgs84 = "WGS84;WGS84;World";
        private const string etrs89 = "ETRS89;ETRS89;Europe";
        private const string rdnap08 = "RDNAP;RDNAP 2008;Netherlands";

        /// <summary>
        /// Created once per screen and reused by every direct calculation. proxyTP builds the CRS
        /// strings, and proxyP4 and proxyGS are chained for the transforms and grid lookups in
        /// DoVariant1ETR and DoVariant1RTE. proxyPG supplies the convergence and scale-factor
        /// values.
        /// </summary>
        Proj4Transformation.Proj4Transformation proxyP4 = new Proj4Transformation.Proj4Transformation();
        TransformationParameters.TransformationParameters proxyTP = new TransformationParameters.TransformationParameters();
        GridService.GridService proxyGS = new GridService.GridService();
        PCTransGeodetic.PCTransGeodetic proxyPG = new PCTransGeodetic.PCTransGeodetic();

        #region ADDITIONAL PROPERTIES

        MenuPanel SrcPanel;  // in bp1
        KnownPLCPanel PoiPanel;  // in bp1
        Coordinator SrcField;  // in bp1
        MenuPanel DstPanel;   // in bp3
        Coordinator DstField;   // downstream in bp3
        RDNAPTrademark TM;      // in bp2
        MCSFpanel McSfPanel;    // upper of DstField in bp3

        /// <summary>
        /// Shared data object that both Coordinators write into through UpdateParams and read back
        /// from through UpdateView. It is also handed out as ViewDataObject before batch runs.
        /// </summary>
        vdRDNAP18projection vdObject;

        /// <summary>
        /// Holds which panel last asked for a datum change: 1 from bp1_ChangeDatum, 2 from
        /// bp3_ChangeDatum. SetDatum sends the new datum to SrcField only for 1, and to DstField
        /// for any other value, including the initial 0.
        /// </summary>
        int SetDatumForPanelX;
        /// <summary>
        /// Set to 1 by the source clipboard handlers. While it is still 0, SetPointFromClipBoard
        /// ignores the pasted point.
        /// </summary>
        int PasteForPointX;
        module Module;
        /// <summary>
        /// Holds the direction string from Module.Acronym(). The literals ETRS89ToRD2018 and
        /// RD2018ToETRS89 tested throughout this class must match it exactly.
        /// </summary>
        string ActionIs;

        /// <summary>
        /// event handler to coordinate settings via the menu (from Module Interface)
        /// </summary>
        public event EventHandler ChangeDatum;

        #endregion

        #region INITIALISATION

        /// <summary>
        /// Handler for screen and its user control interactions
        /// </summary>
        public VV_RDNAP2018projection(vdRDNAP18projection VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint, RDCoordinate CBRDPoint)
        {
            // All injected objects are stored before InitializeScreen runs, because
            // InitializeScreen reads vdObject, KnownPOIDB, UserSettings, Module and ActionIs.
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym();     // either: ETRS89ToRD2018 or: RD2018ToETRS89

            // Panels are built and wired here, but they are only rendered in the Loaded handler
            // subscribed below.
            InitializeScreen(CBGeoPoint, CBRDPoint);

            this.Loaded += VV_RDNAP2018projection_Loaded;
        }

        #endregion

        #region IMPLEMENTED FROM ABSTRACT MODULE

        /// <summary>
        /// A clipboard point is accepted only into the source field, and only after a source
        /// CBpointAction has set PasteForPointX to 1. The destination field is output only.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if (PasteForPointX == 1)
            {
                SrcField.Point =  PointFromCB;
            }
        }

        /// <summary>
        /// initial datum determination for Paste from clipboard and handling the datum change via the menu
        /// </summary>
        public override void SetDatum(string datumID)
        {
            // SetDatumForPanelX is set just before ChangeDatum is raised by bp1_ChangeDatum or
            // bp3_ChangeDatum, so the new datum goes to the field that asked for it.
            if (SetDatumForPanelX == 1)
                SrcField.ChangeDatum(datumID);
            else
              DstField.ChangeDatum(datumID);

            // Refreshes vdObject from the fields and then runs the DataChanged handler directly.
            // That clears the old result, computed with the previous datum, and redraws only the
            // destination side.
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            // The changed flag is not used; the POI list is reloaded whenever a non-empty database
            // name is given.
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            // Any exception raised while parsing or applying the batch answer is caught here and
            // shown as an error notification, so it does not reach the caller.
            try
            {
                batchResult BRes = new batchResult(batchResult);
                if (!BRes.IsError())
                {
                    if (BRes.IsFeature())
                    {
                        string resMessage = string.Empty;
                        // Only a result with a single feature is copied back into vdObject. Other
                        // feature results skip that step and differ only in the message shown.
                        if (BRes.HasOneFeature())
                        {
                            // Local service instances, separate from the proxy fields, supply Mc
                            // and Sf for the returned point.
                            PCTransGeodetic.PCTransGeodetic pcpg = new PCTransGeodetic.PCTransGeodetic();
                            GridService.GridService gS = new GridService.GridService();

                            foreach (XElement x in BRes.featureSet())
                            {
                                // Feat restarts at 0 for each featureset element, so only the
                                // first feature element inside each featureset is applied and
                                // later siblings are passed over.
                                int Feat = 0;
                                foreach (XElement y in x.Elements("feature"))
                                {
                                    if (Feat == 0)
                                    {
                                        if (ActionIs.Equals("ETRS89ToRD2018"))
                                        {
                                            FeatureXML.Entiteiten.Point pR = new FeatureXML.Entiteiten.Point(BRes.pointA(y), BRes.special(y));
                                            double[] doubles = pR.PointInArray();
                                            // With six or more values, index 0 becomes X, 1
                                            // becomes Y, 3 the NAP height and 5 the status,
                                            // wrapped in an RDCoordinate whose Z and MSL are NaN.
                                            // Shorter arrays are stored as they are.
                                            if (doubles.Length >= 6)
                                            {
                                                vdObject.DestinationRDPointObject = resultRDnap(cdRepository.CheckDatumID(vdObject.DestinationRDDatum), doubles[0], doubles[1]
                                                    , Double.NaN, doubles[5], doubles[3], Double.NaN);
                                            }
                                            else
                                            {
                                                vdObject.DestinationRDPointObject = doubles;
                                            }
                                            // Convergence is computed from the source geodetic
                                            // point, passed as index 1 then index 0, and the scale
                                            // factor from the RD result just stored.
                                            double[] p = GetSourcePoint();
                                            vdObject.McSfValues.Mc = pcpg.ConvergenceRD(p[1], p[0], false);
                                            vdObject.McSfValues.Sf = pcpg.ScaleFactorRD(vdObject.DestinationRDPoint[0], vdObject.DestinationRDPoint[1]);
                                        }
                                        else
                                        {
                                            // In the reverse direction the returned point becomes
                                            // the destination geodetic point. Convergence uses
                                            // that point, while the scale factor uses the source
                                            // RD point after GridCorrectedRDToEtrsGeo.
                                            vdObject.DestinationGeoPoint = new FeatureXML.Entiteiten.Point(BRes.pointA(y), BRes.special(y)).PointInArray();
                                            double[] destETRSgeo = gS.GridCorrectedRDToEtrsGeo(GetSourcePoint());
                                            vdObject.McSfValues.Mc = pcpg.ConvergenceRD(vdObject.DestinationGeoPoint[1], vdObject.DestinationGeoPoint[0], false);
                                            vdObject.McSfValues.Sf = pcpg.ScaleFactorRD(destETRSgeo[0], destETRSgeo[1]);
                                        }
                                        Feat++;
                                    }
                                }
                            }
                            resMessage = "Action Logged in session file.";
                        }
                        else
                        {
                            resMessage = "Batch process done.";
                        }
                        // Passing true keeps the user's source input on screen and refreshes only
                        // the result and the Mc/Sf values.
                        UpdateView(true);
                        notify("Batch", "", resMessage, NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A non-feature answer may report a batch file, a feature file or both.
                        // Each one found raises its own notification.
                        if (BRes.IsBatchFile())
                        {
                            notify("Batch", BRes.BatchFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }

                        if (BRes.IsFeatureFile())
                        {
                            notify("Batch", BRes.FeatureFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", BRes.BatchError(), "Error in Batch", NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception e)
            {
                notify("Batch", e.Message, "Batch result", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // The fields are copied into vdObject first, so the caller gets what is on screen
            // rather than the state of the last calculation.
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
            // A true template builds the input feature from the current source point without
            // checking it with IsValidPoint.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            // Captures the screen state first. When CreateBatchContent returns an element without
            // children, no batch is started and an error is notified instead.
            UpdateParams();
            XElement CBbatch =  CreateBatchContent(FilesToCreate);
            if (CBbatch.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(CBbatch, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }
        #endregion

        #region SCREEN MANAGMENT - INITIALISING
        /// <summary>
        /// Runs when WPF raises Loaded. The file paths handed to the panels are whatever
        /// FileWithInputData and FileForOutputData hold at that moment; InitializeScreen sets both
        /// to null.
        /// </summary>
        void VV_RDNAP2018projection_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(GeoCoordinate CBGeoPoint, RDCoordinate CBRDPoint)
        {
            FileWithInputData = null;
            FileForOutputData = null;

            ActionHeader = Module.Name;     // used for message heading

            // POI buttons are offered only when at least one POI database exists. Storing also
            // requires AllowStore for the active store and the current user.
            bool poiAv = (KnownPOIDB.DBNames().Count() > 0);       //used for poi coupled buttons
            bool poiSave = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(poiAv, poiSave);
            SrcPanel.SetDefaultBP1();

            // -1 tells AddReadFile that there is no batch data to take a file type from.
            int FileSource = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(FileSource, 3);
            SrcPanel.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel.StorePOI += SrcPanel_StorePOI;
            SrcPanel.ReadFlatFile += SetInputFlatFile;
            SrcPanel.ReadXmlFile += SetInputXmlFile;

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged;

            McSfPanel = new MCSFpanel();
            McSfPanel.SetAccuracy("6");

            TM = new RDNAPTrademark();
            TM.Year = "2018";
            TM.Text = "RDNAPTRANS";

            string idxyz = "m.xxxx";
            string CBrd = "4 decimal digits(x)";

            // The two branches mirror each other. The geodetic side gets hemisphere settings,
            // GeoCoordAccuracy and a height above the ellipsoid, while the RD side is flagged
            // InUseForRD18 and shows NAP height. Only the source side accepts input, and paste is
            // enabled when a clipboard point of its type was supplied.
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))  // No geo datum has been defined, default is set in vdCTform
                    vdObject.SourceGeoDatum = UserSettings.SrcDatum;
                
                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(GeoCoordAccuracy, idxyz);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above ellipsoid");
                SrcField.DatumFieldReadonly = true;
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBGeoPoint != null);
                SrcField.CBpointAction += SrcGeoField_CBpointAction;
                // In this direction only the geodetic source field gets a datum-change hook, so
                // datum changes come from bp1.
                SrcField.getNewDatum += bp1_ChangeDatum;

                // Mc/Sf are retrieved from 3e coord: RD Point (usable after RD-projection has been done)
                vdObject.McSfValues = null;                                 // do not use MC/SF when converting

                // result:
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                DstField.InUseForRD18 = true;
                DstField.SetAccuracy(CBrd, idxyz);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" NAP");
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = true;
                DstField.CBpointAction += DstRDField_CBpointAction;

                // SettingsTabToUse picks a settings tab by number: 9 for this direction, 6 for
                // RD2018ToETRS89.
                SettingsTabToUse = 9;
                McSfPanel.Values = null;
            }
            else if (ActionIs.Equals("RD2018ToETRS89"))
            {
                if (string.IsNullOrEmpty(vdObject.DestinationGeoDatum))  // No geo datum has been defined, default is set in vdCTform
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                SrcField.InUseForRD18 = true;
                SrcField.SetAccuracy(CBrd, idxyz);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" NAP");
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBRDPoint != null);
                SrcField.DatumFieldReadonly = true;
                SrcField.CBpointAction += SrcRDField_CBpointAction;

                // Mc/Sf are set as result from calculation (GE) but is not needed as input:
                vdObject.McSfValues = null;

                // result
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(GeoCoordAccuracy, idxyz);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above ellipsoid");
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = true;
                DstField.CBpointAction += DstGeoField_CBpointAction;
                // Here the geodetic field is the destination, so datum changes arrive through bp3
                // and set SetDatumForPanelX to 2.
                DstField.getNewDatum += bp3_ChangeDatum;

                SettingsTabToUse = 6;
            }

            bp1 = new BasePanel1(SrcPanel);
            // The Mc/Sf panel is placed beside the RD coordinates: in bp1 when RD is the source,
            // and in bp3 further down when RD is the result.
            if (poiAv)  bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);
            if (ActionIs.Equals("RD2018ToETRS89"))
                bp1.AddPanelElement(McSfPanel);

            bp2 = new BasePanel2(TM);

            DstPanel = new MenuPanel(poiAv, poiSave);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // The store-to-file option is enabled only when batch data exists and reports an
            // output file.
            bool batchOut = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(batchOut);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += DstPanel_UpdatePOI;
            DstPanel.StorePOI += DstPanel_StorePOI;
            DstPanel.SaveToFile += SetOutputFile;
            DstPanel.ExportPoiFile += SetExportPOIfile;

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            if (ActionIs.Equals("ETRS89ToRD2018"))
                bp3.AddPanelElement(McSfPanel);

            // The POI list and both fields are filled before DataChanged is subscribed. Any
            // DataChanged raised during this first UpdateView therefore reaches no handler here
            // and does not clear results.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();
            SrcField.DataChanged += SrcField_DataChanged;

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            StartCompute += VV_RDNAP2018projection_StartCompute;
        }


        /// <summary>
        /// A null or empty name leaves the current store and list unchanged. Otherwise the name
        /// becomes PoiInput1Store and the list is queried by the geometry type of the source side.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (ActionIs.Equals("ETRS89ToRD2018"))
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                else
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("RDNAP18_POINT", PoiInput1Store);

                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }
        #endregion

        #region SCREEN MANAGEMENT - HANDLERS INPUT
        /// <summary>
        /// Stores the source point as a new POI. The datum stored with it is the source datum:
        /// geodetic for ETRS89ToRD2018, RD for the reverse direction. UpdateParams runs first so
        /// the stored point matches the field.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string Datum = vdObject.SourceGeoDatum;
            if (ActionIs.Equals("RD2018ToETRS89"))
                Datum = vdObject.SourceRDDatum;

            PcxFeature bp1Feature = BP1_ToFeature();
            if (bp1Feature != null)
                StoreFeatureToDB(bp1Feature, Datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("RDNAP2018 Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Same flow as storing, but it updates an existing feature. When the source point is
        /// invalid, BP1_ToFeature returns null and an error is shown instead.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string Datum = vdObject.SourceGeoDatum;
            if (ActionIs.Equals("RD2018ToETRS89"))
                Datum = vdObject.SourceRDDatum;

            PcxFeature bp1Feature = BP1_ToFeature();
            if (bp1Feature != null)
                UpdateFeature(bp1Feature, Datum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("RDNAP2018 Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// UpdateParams runs before filtering so vdObject matches the screen; the feature type name
        /// passed depends on the direction.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            string featureP = (ActionIs.Equals("ETRS89ToRD2018")) ? "geo_POINT" : "RDNAP_POINT";
            FilterFeature(PoiInput1Store, featureP);
        }

        /// <summary>
        /// Enables paste on the source field and arms SetPointFromClipBoard through PasteForPointX
        /// before handing the clipboard action to CopyPastePoint.
        /// </summary>
        void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        void SrcRDField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Destination clipboard actions only copy: neither paste nor PasteForPointX is touched, so
        /// the output field cannot receive a pasted point.
        /// </summary>
        void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        void DstRDField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        /// <summary>
        /// The text of the first newly selected item is used as the feature key in PoiInput1Store.
        /// The full UpdateView then shows the picked point in the source field.
        /// </summary>
        void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl featureControl = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                if (ActionIs.Equals("ETRS89ToRD2018"))
                    vdObject.SourceGeoPointObject = featureControl.Point();
                else
                    vdObject.SourceRDPointObject = featureControl.Point();
                UpdateView();
            }
        }

        /// <summary>
        /// Switching database reloads the POI list for the newly selected store name.
        /// </summary>
        void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Any edit of the source point invalidates the previous result. CleanResult clears the
        /// destination and Mc/Sf in vdObject, and UpdateView(true) shows that cleared state without
        /// overwriting the source.
        /// </summary>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }

        /// <summary>
        /// Fields are captured and SetDatumForPanelX is set to 1 before ChangeDatum is raised, so a
        /// following SetDatum call updates the source field.
        /// </summary>
        void bp1_ChangeDatum(object sender, System.EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;      // identify source panel
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Convert BP1 settings to Feature
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            // When template is true, a feature is built from the current source point with no
            // validation. Otherwise only a point passing IsValidPoint yields a feature, and null
            // is returned. Geodetic points are written in degrees and RD points in metres.
            bool templateOn = true;
            PcxFeature bp1Feature = null;
            if (template)
            {
                if (template == templateOn)
                {
                    if (ActionIs.Equals("ETRS89ToRD2018"))
                    {
                        bp1Feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        bp1Feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        bp1Feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        bp1Feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else
            {
                if (ActionIs.Equals("ETRS89ToRD2018"))
                {
                    if (IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        bp1Feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        bp1Feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceRDPoint))
                    {
                        bp1Feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        bp1Feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            return bp1Feature;
        }

        /// <summary>
        /// Create the Feature Set for input batch processing and inputFeature
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            // When no feature can be built, the featureset element stays empty; callers test
            // HasElements.
            XElement fSet = new XElement("featureset");
            PcxFeature bp1Feature = BP1_ToFeature(template);

            if (bp1Feature != null)
                fSet.Add(bp1Feature.Feature());

            return fSet;
        }
        #endregion

        #region SCREEN MANAGEMENT - HANDLERS OUTPUT

        /// <summary>
        /// The datum stored with the result is the destination datum: RD for ETRS89ToRD2018,
        /// geodetic for the reverse. The point is saved into PoiInput1Store under PoiSourceOpt2.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            string Datum = vdObject.DestinationRDDatum;
            if (ActionIs.Equals("RD2018ToETRS89"))
                Datum = vdObject.DestinationGeoDatum;

            PcxFeature bp3Feature = BP3_ToFeature();
            if (bp3Feature != null)
                StoreFeatureToDB(bp3Feature, Datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("RDNAP18 Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Update counterpart of DstPanel_StorePOI. It needs a valid computed destination point, or
        /// an error notification is shown.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string Datum = vdObject.DestinationRDDatum;
            if (ActionIs.Equals("RD2018ToETRS89"))
                Datum = vdObject.DestinationGeoDatum;

            PcxFeature bp3Feature = BP3_ToFeature();
            if (bp3Feature != null)
                UpdateFeature(bp3Feature, Datum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("RDNAP18 Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Mirror of bp1_ChangeDatum that uses 2, so SetDatum sends the new datum to DstField.
        /// </summary>
        void bp3_ChangeDatum(object sender, System.EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 2;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Convert BP3 settings to Feature
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            // Only a destination point passing IsValidPoint produces a feature: RD in metres for
            // ETRS89ToRD2018, geodetic in degrees otherwise.
            PcxFeature bp3Feature = null;
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                if (IsValidPoint(vdObject.DestinationRDPoint))
                {
                    bp3Feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                    bp3Feature.CreatePointFeature(vdObject.DestinationRDPoint, PcxFeature.metricUnit.m, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    bp3Feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    bp3Feature.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            return bp3Feature;
        }

        #endregion

        #region SCREEN MANAGEMENT - HANDLERS GENERAL

        /// <summary>
        /// Copies screen to vdObject: both Coordinator points plus the Mc/Sf panel values. For an
        /// acronym matching neither literal, nothing is copied.
        /// </summary>
        void UpdateParams()
        {
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationRDPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel.Values;
            }
            else if (ActionIs.Equals("RD2018ToETRS89"))
            {
                vdObject.SourceRDPointObject = SrcField.Point;
                vdObject.DestinationGeoPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel.Values;
            }
        }

        /// <summary>
        /// Copies vdObject to screen. With dstOnly true the source field is left alone, so input
        /// being edited is not overwritten. For ETRS89ToRD2018 the destination field also shows the
        /// grid status read from the RDCoordinate.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                if (!dstOnly) SrcField.Point = vdObject.SourceGeoPointObject;
                DstField.Point = vdObject.DestinationRDPointObject;
                RDCoordinate dst = vdObject.DestinationRDPointObject as RDCoordinate;
                DstField.SetGridStatus(dst.Status);
                McSfPanel.Values = vdObject.McSfValues;
            }
            else if (ActionIs.Equals("RD2018ToETRS89"))
            {
                if (!dstOnly) SrcField.Point = vdObject.SourceRDPointObject;
                DstField.Point = vdObject.DestinationGeoPointObject;
                McSfPanel.Values = vdObject.McSfValues;
            }
        }

        /// <summary>
        /// Clears only the destination of the active direction and the Mc/Sf values inside
        /// vdObject. The screen shows this on the next UpdateView.
        /// </summary>
        void CleanResult()
        {
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                vdObject.DestinationRDPointClean();
            }
            else
            {
                vdObject.DestinationGeoPointClean();
            }

            vdObject.McSfValuesClean();
        }

        /// <summary>
        /// Returns the source array from vdObject for the active direction. For any other acronym
        /// it returns three NaN values.
        /// </summary>
        double[] GetSourcePoint()
        {
            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                return vdObject.SourceGeoPoint;
            }
            else if (ActionIs.Equals("RD2018ToETRS89"))
            {
                return vdObject.SourceRDPoint;
            }
            else return new double[3]{ Double.NaN, Double.NaN, Double.NaN };
        }

        #endregion

        #region SCREEN MANAGEMENT - COMPUTING

        /// <summary>
        /// UpdateParams runs before CleanResult, so the calculation starts from the current input
        /// with no stale result, and Wait(true)/Wait(false) bracket all the work.
        /// </summary>
        void VV_RDNAP2018projection_StartCompute(object sender, EventArgs e)
        {

            UpdateParams();
            CleanResult();
            Wait(true);
            // The batch path is taken when calculations are logged, when an input file is chosen,
            // or when a POI export is requested. Otherwise the point is computed directly.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi) CreateExportPoiSelection();
                XElement CBbatch = CreateBatchContent();
                if (CBbatch.HasElements)
                {
                    ViewDataObject = vdObject;
                    // Output decimal positions are forced to 9 only for this InvokeBatch call. The
                    // stored value is then put back, leaving the user's IO format as it was.
                    string decimalstore = UserSettings.IO_format.OutGeo.noDecPosition;
                    UserSettings.IO_format.OutGeo.noDecPosition = "9";
                    InvokeBatch(CBbatch, UserSettings.IO_format);
                    UserSettings.IO_format.OutGeo.noDecPosition = decimalstore;
                }
                else
                    notifyStartBatchError();
            }
            else
            {
                // Straight forward calculation without logging 
                if (SelectRDNapModule()) NoLogCalculationRDNapProjection();
                else NoLogCalculation();
            }
            // (in case of proper calculation) do not allow a double action before a new file is (re)selected for a file batch
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// Tests the geodetic datum of the active direction: the source datum for ETRS89ToRD2018,
        /// the destination datum otherwise. For example, SourceGeoDatum equal to the wgs84 constant
        /// returns true. The raw stored value is compared, not the CheckDatumID result.
        /// </summary>
        bool SelectRDNapModule()
        {
            bool wgs84Etrs89 = false;
            if (ActionIs.Equals("ETRS89ToRD2018"))
                wgs84Etrs89 = (vdObject.SourceGeoDatum.Equals(wgs84) || vdObject.SourceGeoDatum.Equals(etrs89) ? true : false);
            else
                wgs84Etrs89 = (vdObject.DestinationGeoDatum.Equals(wgs84) || vdObject.DestinationGeoDatum.Equals(etrs89) ? true : false);

            return wgs84Etrs89;
        }

        /// <summary>
        /// Executed for geodetic input ETRS89 or WGS84, in choise of ETRS89ToRD2018 and RD2018ToETRS89
        /// </summary>
        private void NoLogCalculationRDNapProjection()
        {
            bool goodInput = false;
            double[] src = GetSourcePoint();
            // The decimal separator is set from the returned strings, not from the culture. For
            // example, a value such as "155000,1234" switches nfi to a comma for the values read
            // after it.
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();

            RDNap18Projection.RDNap18Projection bw3 = new RDNap18Projection.RDNap18Projection();

            if (ActionIs.Equals("ETRS89ToRD2018"))
            {
                // At least three source values are needed. They are passed as index 1, index 0,
                // index 2, each turned into text with the current culture.
                if (src.Count() > 2)
                {
                    // The library call is chosen by the resolved datum ID. If it matches neither
                    // constant, result stays empty, the count test fails and the error
                    // notification is shown.
                    string srcDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    List<string> result = new List<string>();

                    if (srcDatum.Equals(wgs84))
                    {
                        result = bw3.FromWGS84ToRDNap18(src[1].ToString(), src[0].ToString(), src[2].ToString());
                    }
                    else if (srcDatum.Equals(etrs89))
                    {
                        result = bw3.FromETRS89ToRDNap18(src[1].ToString(), src[0].ToString(), src[2].ToString());
                    }

                    // Exactly 14 strings are expected: 6 is Z, 7 X, 8 Y, 9 NAP height, 10 MSL
                    // height, 11 status, 12 Mc and 13 Sf. A NaN text in 9 or 10 becomes
                    // Double.NaN.
                    if (result.Count() == 14)
                    {
                        RDCoordinate dstRDnap = new RDCoordinate();
                        dstRDnap.RDDatum = vdObject.DestinationRDDatum;
                        // The separator found in 7 applies to 6, 7 and 8; the one found in 9
                        // applies to 9, 10 and 11; the one found in 12 applies to 12 and 13.
                        nfi.NumberDecimalSeparator = result[7].Contains(",") ? "," : ".";
                        dstRDnap.X = Convert.ToDouble(result[7], nfi);
                        dstRDnap.Y = Convert.ToDouble(result[8], nfi);
                        dstRDnap.Z = Convert.ToDouble(result[6], nfi);
                        nfi.NumberDecimalSeparator = result[9].Contains(",") ? "," : ".";
                        dstRDnap.NAPHeight = result[9].Contains("NaN") ? Double.NaN : Convert.ToDouble(result[9], nfi);
                        dstRDnap.MSLHeight = result[10].Contains("NaN") ? Double.NaN : Convert.ToDouble(result[10], nfi);
                        dstRDnap.Status = Convert.ToDouble(result[11], nfi);
                        vdObject.DestinationRDPointObject = dstRDnap;
                        nfi.NumberDecimalSeparator = result[12].Contains(",") ? "," : ".";
                        vdObject.McSfValues.Mc = Convert.ToDouble(result[12], nfi);
                        vdObject.McSfValues.Sf = Convert.ToDouble(result[13], nfi);

                        goodInput = true;
                    }
                }
            }
            else if (ActionIs.Equals("RD2018ToETRS89"))
            {
                // At least four source values are needed. The RD coordinates at index 0 and 1 are
                // passed first, then the chosen height.
                if (src.Count() > 3)    //con has 4 elements
                {
                    List<string> result = new List<string>();
                    string dstDatum = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    // Double.Equals treats NaN as equal to NaN, unlike ==. So {155000, 463000,
                    // 5.0, NaN} gives 5.0, while {155000, 463000, 5.0, 1.2} gives 1.2.
                    double hgt = src[3].Equals(Double.NaN) ? src[2] : src[3];

                    // As in the other direction, a datum matching neither constant leaves result
                    // empty and ends in the error notification.
                    if (dstDatum.Equals(wgs84))
                    {
                        result = bw3.FromRDNap18ToWGS84(src[0].ToString(), src[1].ToString(), hgt.ToString());
                    }
                    else if (dstDatum.Equals(etrs89))
                    {
                        result = bw3.FromRDNap18ToETRS89(src[0].ToString(), src[1].ToString(), hgt.ToString());
                    }

                    // Exactly 11 strings are expected. Indices 8, 7 and 6 fill the destination
                    // point in that order, with Mc at 9 and Sf at 10, read with the separator
                    // found in 9.
                    if (result.Count() == 11)
                    {
                        nfi.NumberDecimalSeparator = result[7].Contains(",") ? "," : ".";
                        vdObject.DestinationGeoPoint = new double[3] { Convert.ToDouble(result[8], nfi), Convert.ToDouble(result[7], nfi), Convert.ToDouble(result[6], nfi) };
                        nfi.NumberDecimalSeparator = result[9].Contains(",") ? "," : ".";
                        vdObject.McSfValues.Mc = Convert.ToDouble(result[9], nfi);
                        vdObject.McSfValues.Sf = Convert.ToDouble(result[10], nfi);

                        goodInput = true;
                    }
                }

            }

            // Both directions end the same way: redraw only the destination side on success,
            // otherwise notify "No proper input value".
            if (goodInput)
            {
                UpdateView(true);
            }
            else
                notify("RDNAP18 Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
        }
        /// calculates: CRS transformation  >  RD2018
        /// no geoid correction, no baseYear handling
        /// EGM96 no longer supported
        /// source + target CRS:
        ///     (IF: ETRS89ToRD2018) source = geo in CRS[sourceGeoDatum]; target = RDNAP18V1
        ///     (ELSE RD2018ToETRS89) source = RDNAP18V1; target = geo in CRS[targetGeoDatum]
        private void NoLogCalculation()
        {
            // The source must pass IsValidPoint, and the variant is chosen by direction. A variant
            // returning false, or invalid input, ends in the error notification.
            bool goodInput = false;
            double[] srcpoint = GetSourcePoint();
            if (IsValidPoint(srcpoint))
            {
                if (ActionIs.Equals("ETRS89ToRD2018"))
                {
                    goodInput = DoVariant1ETR(srcpoint);
                }
                else if (ActionIs.Equals("RD2018ToETRS89"))
                {
                    goodInput = DoVariant1RTE(srcpoint);
                }
            }
            if (goodInput)
            {
                UpdateView(true);
            }
            else
                notify("RDNAP18 Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// calculates the transformation geo in CRS[sourceGeoDatum] > RD2018 (ETRS89ToRD2018)
        /// </summary>
        private bool DoVariant1ETR(double[] srcpoint)
        {
            bool allOk = false;
            // Prepare parameters for proj.4

            // Do CRS transformation:
            // a: coordinate type and datum for target of variant 1
            string rd08v1projCrs = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", vdObject.RDProjectionParamsForCRS_sa());

            // needed for doing transformation via WGS84:
            string wgs84geoCrs = proxyTP.CRSPCTrans(wgs84, "longlat", new string[] { });
            // All CRS strings are rebuilt on every call from datum IDs and a CRS type. Only the
            // projected target carries the RD projection parameters from vdObject.
            string rd08v1geoCrs = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", new string[] { });
            string rdnap18XYZCrs = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "ecef", new string[] { });
            string rdnap18geoCrs = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "longlat", new string[] { });
            string rdnap18v1Crs = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "rdnap18V1", new string[] { });
            string etrs89geoCrs = proxyTP.CRSPCTrans(etrs89, "longlat", new string[] { });
            string etrs89XYZCrs = proxyTP.CRSPCTrans(etrs89, "ecef", new string[] { });

            // Both datums are resolved through cdRepository. If either ID comes back empty, no
            // transform runs and false is returned.
            string srcDatumRefID = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
            string dstDatumRefID = cdRepository.CheckDatumID(vdObject.DestinationRDDatum);

            if (srcDatumRefID.Length > 0 && dstDatumRefID.Length > 0)
            {
                string srcGeoCrs = proxyTP.CRSPCTrans(srcDatumRefID, "longlat", new string[] { });

                // a holds the source point expressed in ETRS89 geodetic coordinates; the grid
                // lookups below work on it.
                double[] a = proxyP4.Transform(srcGeoCrs, srcpoint, etrs89geoCrs);

                double EGMhDIF = Double.NaN;
                // GetRD18NAP_var1 returns a height value at [0] and a flag at [1]. With flag 1,
                // the gap between the ellipsoidal height and that value is kept and the height is
                // set to a fixed 43.0 for the rest of the chain.
                double[] egmh = proxyGS.GetRD18NAP_var1(a);
                if (egmh[1] == 1)
                {
                    EGMhDIF = a[2] - egmh[0];   // the difference will be added to the RD-NAP
                    a[2] = 43.0;
                }
                else
                {
                    // Fallback when the flag is not 1: the point goes through WGS84 to look up an
                    // EGM96 value, the gap to it is kept, and the height is replaced by that
                    // value.
                    double[] wgs84Geo = proxyP4.Transform(etrs89geoCrs, a, wgs84geoCrs);
                    double[] egm96Geoid = proxyGS.GetEGM96Coef(wgs84Geo);
                    EGMhDIF = a[2] - egm96Geoid[0];
                    a[2] = egm96Geoid[0];
                }

                // c is ETRS89 Cartesian, d goes through the rdnap18v1 CRS, e reads d as RDNAP18
                // Cartesian and returns geodetic, and f is the grid-corrected point with a status
                // at index 3.
                double[] c = proxyP4.Transform(etrs89geoCrs, a, etrs89XYZCrs);
                double[] d = proxyP4.Transform(etrs89XYZCrs, c, rdnap18v1Crs);
                double[] e = proxyP4.Transform(rdnap18XYZCrs, d, rdnap18geoCrs);
                double[] f = proxyGS.GetRD18XY_var1(e, true, true);
                // Only the first three values go into the projection; the status in f[3] is kept
                // for the result.
                double[] g = { f[0], f[1], f[2] };

                double[] h = proxyP4.Transform(rd08v1geoCrs, g, rd08v1projCrs);

                // The height gap is carried into the result only when the grid status f[3] equals
                // 10.0; for any other status the NAP height becomes NaN.
                if (f[3] == 10.0)
                    h[2] = EGMhDIF;
                else
                    h[2] = double.NaN;

                // X and Y come from the projection, Z and MSL are NaN, the status is f[3] and the
                // NAP height is h[2]. Mc uses the source point, and Sf uses the RD point just
                // stored.
                vdObject.DestinationRDPointObject = resultRDnap(dstDatumRefID, h[0], h[1], Double.NaN, f[3], h[2], Double.NaN);
                vdObject.McSfValues.Mc = proxyPG.ConvergenceRD(srcpoint[1], srcpoint[0], false);
                vdObject.McSfValues.Sf = proxyPG.ScaleFactorRD(vdObject.DestinationRDPoint[0], vdObject.DestinationRDPoint[1]);
                allOk = true;
            }

            return allOk;
        }

        /// <summary>
        /// calculates the transformation RD2018 > ETRS89 geo (RD2018ToETRS89)
        /// </summary>
        private bool DoVariant1RTE(double[] srcpoint)
        {
            bool allOk = false;
            // Prepare parameters for proj.4

            // Do CRS transformation:
            // a: coordinate type and datum for target of variant 1
            string rdnap18v1projCrs = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", vdObject.RDProjectionParamsForCRS_sa());

            // The step back to ETRS89 uses a separate RDNAP18INV-based CRS, while the projection
            // and Cartesian steps use RDNAP18V1.
            string rdnap18v1geoCrs = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", new string[] { });
            string rdnap18v1XYZCrs = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "ecef", new string[] { });
            string rdnap18v1RDCrs = proxyTP.CRSPCTrans("RDNAP18INV;RDNAP 2018INV;Netherlands", "rdnap18V1", new string[] { });
            string etrs89geoCrs = proxyTP.CRSPCTrans(etrs89, "longlat", new string[] { });
            string etrs89XYZCrs = proxyTP.CRSPCTrans(etrs89, "ecef", new string[] { });

            // At least three values are needed; with fewer, false is returned and nothing is
            // computed.
            if (srcpoint.Length >= 3)
            {
                double[] src =  new double[3];
                // With use4th4Z true, a fourth element replaces the height. For example, {155000,
                // 463000, 0.0, 12.3} becomes {155000, 463000, 12.3}, while a three-element point
                // is copied unchanged.
                GetStatusAnd3ePoint(srcpoint, true, out src);

                // b is the inverse projection to RD geodetic. Its height is saved as DifferenceEGM
                // and then zeroed, so the grid correction and later steps work at height zero.
                double[] b = proxyP4.Transform(rdnap18v1projCrs, src, rdnap18v1geoCrs);

                double DifferenceEGM = b[2];

                // now zero with EGM
                b[2] = 0.0;

                // Inverse grid correction (false). Its height is dropped again, then the chain
                // runs to RD Cartesian, to ETRS89 Cartesian through the inverse CRS, and back to
                // geodetic.
                double[] d = proxyGS.GetRD18XY_var1(b, false, true);

                // pop heights: d[2] must be 0.0
                double[] e = { d[0], d[1], 0.0 };
                double[] f = proxyP4.Transform(rdnap18v1geoCrs, e, rdnap18v1XYZCrs);
                double[] g = proxyP4.Transform(rdnap18v1RDCrs, f, etrs89XYZCrs);
                double[] h = proxyP4.Transform(etrs89XYZCrs, g, etrs89geoCrs);
                // Latitude and longitude are rounded to 9 decimals before the height-grid lookup
                // and the final datum transform.
                h[0] = Math.Round(h[0], 9);
                h[1] = Math.Round(h[1], 9);

                // With flag 1, the height is rebuilt as DifferenceEGM plus the grid value;
                // otherwise it is NaN.
                double[] egmh = proxyGS.GetRD18NAP_var1(h); 
                if (egmh[1] == 1)
                    h[2] = DifferenceEGM + egmh[0];
                else
                    h[2] = Double.NaN;

                // The ETRS89 geodetic result is transformed into the user's destination datum. Mc
                // uses the ETRS89 point as index 1 then index 0, and Sf uses the RD source
                // coordinates.
                vdObject.DestinationGeoPoint = proxyP4.Transform(etrs89geoCrs, h, proxyTP.CRSPCTrans(cdRepository.CheckDatumID(vdObject.DestinationGeoDatum), "longlat", new string[] { }));
                vdObject.McSfValues.Mc = proxyPG.ConvergenceRD(h[1], h[0], false);
                vdObject.McSfValues.Sf = proxyPG.ScaleFactorRD(src[0], src[1]);

                allOk = true;
            }

            return allOk;
        }

        /// <summary>
        /// Bring nr of elements to 3 & add status (double)
        /// </summary>
        private double GetStatusAnd3ePoint(double[] pointwith4elements, bool use4th4Z, out double[] pointwith3elements)
        {
            // Status starts at -1 and the output at three zeros; both stay that way for input
            // shorter than three elements. With four or more elements and use4th4Z false, the
            // status is element 3 and the height element 2. With use4th4Z true, the status is 0
            // and the height is element 3.
            double status = -1;
            pointwith3elements = new double[3];
            if (pointwith4elements.Length >= 4)
            {
                status = use4th4Z ? 0.0 : pointwith4elements[3];
                pointwith3elements[0] = pointwith4elements[0];
                pointwith3elements[1] = pointwith4elements[1];
                pointwith3elements[2] = use4th4Z ? pointwith4elements[3] : pointwith4elements[2];
            }
            else if (pointwith4elements.Length == 3)
            {
                pointwith3elements[0] = pointwith4elements[0];
                pointwith3elements[1] = pointwith4elements[1];
                pointwith3elements[2] = pointwith4elements[2];
                status = 0.0;
            }
            return status;
        }


        /// <summary>
        /// Results to RDcoord-obj
        /// </summary>
        private RDCoordinate resultRDnap(string datum, double coordinateX, double coordinateY
            , double coordinateZ, double status, double NAP, double MSL)
        {
            // Packs the given values into one RDCoordinate; NaN arguments are stored as NaN.
            RDCoordinate dstRDnap = new RDCoordinate() { RDDatum = datum, X = coordinateX, Y = coordinateY
            , Z = coordinateZ, Status = status, NAPHeight = NAP, MSLHeight = MSL };

            return dstRDnap;
        }

        /// <summary>
        /// Check the elements for the intended . or , decimal separator
        /// </summary>
        private string checkOnNumSep(List<string> number)
        {
            int i = 0;
            bool go = true;
            while ((i < number.Count) & (go))
            {
                if (number[i].Contains(","))
                {
                    go = false;
                }
                i++;
            }
            if (go) return ".";
            return ",";
        }

        #endregion

        #region BATCH PROCESSING
        XElement CreateBatchContent(int FilesToCreate = 0)
        {

            // Defaults that each branch overwrites. The prefix features are placeholders, replaced
            // only when both datum IDs resolve.
            PcxFeature.SpecialType targetType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;
            PcxFeature prefixSource = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature prefixTarget = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement batchProcedures = null;
            XElement operatorInputfile = null;
            bool allOk = false;
            // With an input file the template feature is used, so a file batch can run even when
            // the screen point does not pass IsValidPoint.
            XElement bp1Features = CreateFeatureSet(IsInputWithFile());

            if (bp1Features.HasElements)
            {
                // fixed CRS for standard RD input/output for RD2018:
                PcxFeature geoCrs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                // Fixed CRS pair, ETRS89 longlat and RDNAP18 rdnap18V1, used for the operator
                // input-file step in both directions.
                geoCrs.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(etrs89), "PCTrans");
                PcxFeature rdCrs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                rdCrs.CreateCoordinateReferenceSystem("rdnap18V1", cdRepository.GetDatumString("RDNAP18;RDNAP 2018;Netherlands"), "PCTrans");

                if (ActionIs.Equals("ETRS89ToRD2018"))
                {
                    // In this direction the source is longlat in the user's datum and the target
                    // is the projected RD CRS, which carries the RD projection parameters.
                    string srcDatumRefID = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string dstDatumRefID = cdRepository.CheckDatumID("RDNAP18V1;RDNAP 2018V1;Netherlands");
                    if (srcDatumRefID.Length > 0 && dstDatumRefID.Length > 0)
                    {
                        prefixSource = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        prefixSource.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatumRefID), "PCTrans");
                        prefixTarget = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        prefixTarget.CreateCoordinateReferenceSystem("sterea", cdRepository.GetDatumString(dstDatumRefID), "PCTrans");
                        prefixTarget.AddProj4ParamsToCRS(vdObject.RDProjectionParamsForCRS());
                        // The main step carries the input features. The operator-file step is
                        // built without features from the fixed RD and geodetic CRS pair.
                        batchProcedures = CreateStep(prefixSource, prefixTarget, bp1Features, FilesToCreate);
                        operatorInputfile = CreateStep(rdCrs, geoCrs, null, FilesToCreate);
                        targetType = PcxFeature.SpecialType.rdnap;
                        targetUnit = PcxFeature.metricUnit.m;
                        allOk = true;
                    }
                }
                else if (ActionIs.Equals("RD2018ToETRS89"))
                {
                    // Mirror of the branch above: the projected RD CRS, with its parameters, is
                    // the source and longlat in the user's destination datum is the target.
                    string srcDatumRefID = cdRepository.CheckDatumID("RDNAP18V1;RDNAP 2018V1;Netherlands");
                    string dstDatumRefID = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if (srcDatumRefID.Length > 0 && dstDatumRefID.Length > 0)
                    {
                        prefixSource = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        prefixSource.CreateCoordinateReferenceSystem("sterea", cdRepository.GetDatumString(srcDatumRefID), "PCTrans");
                        prefixSource.AddProj4ParamsToCRS(vdObject.RDProjectionParamsForCRS());
                        prefixTarget = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        prefixTarget.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(dstDatumRefID), "PCTrans");
                        batchProcedures = CreateStep(prefixSource, prefixTarget, bp1Features, FilesToCreate);
                        operatorInputfile = CreateStep(rdCrs, geoCrs, null, FilesToCreate);
                        targetType = PcxFeature.SpecialType.geo;
                        targetUnit = PcxFeature.metricUnit.deg;
                        allOk = true;
                    }
                }

            }
            // Batch flags record how many files to create, the module Id and the target type and
            // unit. SetBatchInput combines them with both steps under the module name.
            if (allOk)
            {
                XElement batchFlags = new XElement("batchflags");
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                batchFlags.Add(new XElement("trxCode", Module.Id));
                batchFlags.Add(new XElement("targetType", targetType));
                batchFlags.Add(new XElement("targetUnit", targetUnit));
                return SetBatchInput(batchProcedures, operatorInputfile, batchFlags, Module.Name, null);
            }

            // When the datums did not resolve, the bare featureset is returned unchanged.
            return bp1Features;
        }

        #endregion
    }

}
