/*
 * Computes geoid height, height and deflection-of-the-vertical results for a geographic point,
 * either directly or through the batch engine. It shows them in a three-panel screen: source
 * point, an empty middle panel, and destination point with astronomy parameters. The mode comes
 * from the module's first acronym. "GeoToEGM96" runs a forward computation and fixes the
 * destination datum to WGS84. Any other acronym fixes the source datum to WGS84 and searches
 * iteratively for the matching point. Field values move into the shared vdObject through
 * UpdateParams before any store, compute or batch step, and results return to the fields through
 * UpdateView. A datum request from either coordinate field records which panel asked and raises
 * ChangeDatum; SetDatum later applies the chosen datum to that panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary;
using TransformationParameters;
using GeneralUserControls.NotificationCentre;
using GeneralControls;
using FeatureXML.Entiteiten;
using PCXFeature;
using PCXUserControls;
using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    public partial class VV_GeoidAstronomy : BaseScreen
    {
        /// <summary>
        /// Raised after a coordinate field asks for a new datum; SetDatumForPanelX has already been
        /// set by then, so the later SetDatum call reaches the field that asked.
        /// </summary>
        public event EventHandler ChangeDatum;
 
        BasePanel1 bp1;
        MenuPanel SrcPanel;
        KnownPLCPanel PoiPanel;
        Coordinator SrcField;
        /// <summary>
        /// Re-enables paste on the source field before handing the clipboard action to
        /// CopyPastePoint; the destination handler does not touch the paste flag.
        /// </summary>
        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }
        /// <summary>
        /// UpdateParams runs first so the current field values and astronomy panel data are saved
        /// into vdObject before the source point is replaced. Only the first added item is used,
        /// and it is looked up in the store last set by RefreshPoiList. UpdateView then pushes both
        /// the source and destination points back to the fields.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings);
                vdObject.SourceGeoPointObject = fc.Point();
                UpdateView();
            }
        }
        /// <summary>
        /// Reloads the POI list for the newly chosen database; a selection change with no added
        /// item leaves the list as it is.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }
        /// <summary>
        /// Setting 1 routes the next SetDatum call to the source field.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX=1;
            if(ChangeDatum!=null){
                ChangeDatum(this, e);
            }
        }
       
        BasePanel2 bp2;

        BasePanel3 bp3;
        MenuPanel DstPanel;
        Coordinator DstField;
        AstronomyPanel GeoidAstroParameters;

        /// <summary>
        /// 1 routes SetDatum to the source field and any other value routes it to the destination
        /// field, so the default 0 targets the destination.
        /// </summary>
        int SetDatumForPanelX;
        vdGeoidAstronomy vdObject;
 
        private PCXLibrary.module Module;
        private string ActionIs;

        /// <summary>
        /// Dependencies are stored and ActionIs is read before InitializeScreen, because that
        /// method reads UserSettings, KnownPOIDB, vdObject and the mode. Rendering the panels waits
        /// for the Loaded event.
        /// </summary>
        public VV_GeoidAstronomy(vdGeoidAstronomy VD, PCXLibrary.module moduleInfo,
                                            PCXDataLayer.InfraProcessing pdl,
                                            PCXLibrary.Defaults userPrefs,
                                            PCXLibrary.DatumLibrary CDRepository,
                                            PCXLibrary.POI.KnownDBHandler PoiDBs,  GeoCoordinate CBGeoPoint)
        {
            InitializeComponent();

            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;

            Module = moduleInfo;
            ActionIs = Module.Acronym(0);
            InitializeScreen(CBGeoPoint);

            Loaded += new RoutedEventHandler(VV_GeoidAstronomy_Loaded);
        }
        /// <summary>
        /// InitializeScreen sets both file names to null, so the first render has no input or
        /// output file unless one is chosen before the screen loads.
        /// </summary>
        void VV_GeoidAstronomy_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        #region base screen overrides
        /// <summary>
        /// After the datum change, UpdateParams copies both fields into vdObject. The call to
        /// SrcField_DataChanged then clears the old results and refreshes only the destination
        /// side, since results from the previous datum no longer apply.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            if (SetDatumForPanelX == 1)
            {
                SrcField.ChangeDatum(datumID);
            }
            else
            {
                DstField.ChangeDatum(datumID);
            }
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        /// <summary>
        /// The changed flag is not used; the list is always reloaded for the named database.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Turns the batch engine's reply into screen state or notifications. Any exception raised
        /// while parsing or reading the reply is reported as an error notification instead of being
        /// thrown.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult result = new batchResult(batchResult);
                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        string message = String.Empty;
                        // Results are copied into vdObject only when the reply holds exactly one
                        // feature; otherwise only the completion message is shown.
                        if (result.HasOneFeature())
                        {
                            foreach (System.Xml.Linq.XElement featureSet in result.featureSet())
                            {
                                int count = 0;
                                // count limits the copy to the first feature of each featureset;
                                // it resets per featureset, so with several featuresets the last
                                // one read wins.
                                foreach (System.Xml.Linq.XElement feature in featureSet.Elements("feature"))
                                {
                                    if (count == 0)
                                    {
                                        // Maps the parsed astronomy values into vdObject, and
                                        // takes pointA as the destination point, which replaces
                                        // any earlier result.
                                        Astronomy astro = new Astronomy(feature, "geo");
                                        vdObject.AstronomyParameters.N = astro.N;
                                        vdObject.AstronomyParameters.H = astro.H;
                                        vdObject.AstronomyParameters.DefTot = astro.DefT;
                                        vdObject.AstronomyParameters.DefLat = astro.DefLat;
                                        vdObject.AstronomyParameters.DefLon = astro.DefLon;
                                        vdObject.AstronomyParameters.DifAzi = astro.azi;
                                        vdObject.DestinationGeoPoint = astro.pointA.PointInArray();
                                        count++;
                                    }
                                }
                            }
                            message = "Action Logged in session file.";
                        }
                        else
                        {
                            message = "Batch process done.";
                        }
                        // dstOnly is true, so the source field keeps what the user typed while the
                        // destination and astronomy panel show the batch values.
                        UpdateView(true);
                        notify("Batch", "", message, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A reply can name both a batch file and a feature file, and each one gets
                        // its own notification.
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
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        {
            // Syncs the fields into vdObject before exposing it, so the caller never sees stale
            // field values.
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
            // The template flag goes to BP1_ToFeature, where true skips the point validity check.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            // FilesToCreate ends up in the createFiles batch flag. An element with no children
            // means there was no usable feature, so the batch is not started.
            UpdateParams();
            System.Xml.Linq.XElement input = CreateBatchContent(FilesToCreate);
            if (input.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(input, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }
        #endregion

        #region initialization
        /// <summary>
        /// Builds all panels and wires their events. Datum defaults are set before the per-mode
        /// WGS84 override, so that override always wins over stored or user datums. Fields are
        /// created before the base panels that hold them.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBGeoPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;

            // An empty datum on the data object falls back to the user's default datum.
            if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))
            {
                vdObject.SourceGeoDatum = UserSettings.SrcDatum;
            }

            if (String.IsNullOrEmpty(vdObject.DestinationGeoDatum))
            {
                vdObject.DestinationGeoDatum = UserSettings.DstDatum;
            }

            // Pois is true when at least one POI database exists; it controls the POI menu entries
            // and whether the POI panel is shown.
            bool Pois = (KnownPOIDB.DBNames().Count() > 0) ? true : false;
            bool AllowStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel = new MenuPanel(Pois, AllowStore);
            SrcPanel.SetDefaultBP1();

            // -1 means there is no batch data to preselect for the read-file option.
            int opt1 = (BatchData != null) ? BatchData.GetTypeNr() : -1;

            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);

            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;

            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcField.EnableHeight = true;
            SrcField.SetAdditionalHeightText(" above ellipsoid");
            SrcField.EnableInput = true;
            // Paste starts enabled only when a clipboard point was passed in.
            SrcField.SetPaste((CBGeoPoint != null) ? true : false);
            SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);
            SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

            // Both modes add the same read-file option. Only the other mode locks the source datum
            // to WGS84 and uses settings tab 4, since that mode starts from a WGS84 point.
            if (ActionIs.Equals("GeoToEGM96"))
            {
                SrcPanel.AddReadFile(opt1, 2);
                SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);
            }
            else
            {
                SrcPanel.AddReadFile(opt1, 2);
                SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);
                SrcField.DatumFieldReadonly = true;
                vdObject.SourceGeoDatum = "WGS84;WGS84;World";
                SettingsTabToUse = 4;
            }

            //Firstpanel

            bp1 = new BasePanel1(SrcPanel);
            // The POI panel is always created and kept filled by RefreshPoiList, but it is placed
            // in the panel only when a POI database exists.
            if (Pois) bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);

            //second panel
            bp2 = new BasePanel2(null);

            DstPanel = new MenuPanel(Pois, AllowStore);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // opt2 is false without batch data, so the store-file option starts unselected.
            bool opt2 = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(opt2);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);

            DstField = new Coordinator();
            DstField.TypeOfCoordinate = CoordinateType.geo;
            DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstField.EnableHeight = true;
            DstField.SetAdditionalHeightText(" above ellipsoid");
            // The destination field only shows results, so input is off. Its datum stays editable
            // except in GeoToEGM96 mode.
            DstField.EnableInput = false;
            DstField.DatumFieldReadonly = false;
            DstField.SetPaste((CBGeoPoint != null) ? true : false);
            DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);
            DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

            GeoidAstroParameters = new AstronomyPanel();
            GeoidAstroParameters.SetAccuracy(UserSettings.Height, "C3");
            // Starts inactive because it only shows computed values.
            GeoidAstroParameters.Activate(false);

            // GeoToEGM96 results are tied to WGS84, so the destination datum is locked there and
            // settings tab 8 replaces the default.
            if (ActionIs.Equals("GeoToEGM96"))
            {
                DstField.DatumFieldReadonly = true;
                vdObject.DestinationGeoDatum = "WGS84;WGS84;World";
                SettingsTabToUse = 8;
            }
            //third panel
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            bp3.AddPanelElement(GeoidAstroParameters);


            // An empty active store name leaves PoiInput1Store and the POI list unchanged.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView(false);
            // Subscribed after the initial UpdateView, so change events raised while filling the
            // fields during setup do not reach SrcField_DataChanged and clear the results just
            // loaded.
            SrcField.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;

            // Hooked last, so a compute request can only arrive once every field and panel exists.
            StartCompute += new EventHandler(VV_GeoidAstronomy_StartCompute);
        }
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // Sets only the source field; vdObject picks up the point at the next UpdateParams.
            SrcField.Point = PointFromCB;
        }
        /// <summary>
        /// Also records PoiInput1Store, which the filter, store and update actions of both panels
        /// use as their target database. The query is limited to "geo_POINT" geometries.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }
        #endregion

        #region panel events
        /// <summary>
        /// Stores the source point in the current POI store with the source datum and
        /// PoiSourceOpt1. A null feature means the point failed validation.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature src = BP1_ToFeature();
            if (src != null)
            {
                StoreFeatureToDB(src, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Geos Astronomy", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// Same flow as storing, but it updates an existing feature instead of adding one.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature src = BP1_ToFeature();
            if (src != null)
            {
                UpdateFeature(src, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Geos Astronomy", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            // Syncs the fields first, then filters the current store to geo points.
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        /// <summary>
        /// With template true, a feature is built from the current source point without the
        /// IsValidPoint check, for input coming from a file. With template false, it is built only
        /// for a valid point, and null is returned otherwise.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool detemplate = true;
            PcxFeature src = null;
            if (template)
            {
                if (template == detemplate)
                {
                    src = new PcxFeature(PcxFeature.SpecialType.geo);
                    src.CreatePointFeature(vdObject.SourceGeoPoint,
                                           PcxFeature.metricUnit.deg,
                                           false);
                }
            }
            else if (IsValidPoint(vdObject.SourceGeoPoint))
            {
                src = new PcxFeature(PcxFeature.SpecialType.geo);
                src.CreatePointFeature(vdObject.SourceGeoPoint,
                                       PcxFeature.metricUnit.deg,
                                       false);
            }
            return src;
        }
        /// <summary>
        /// Returns a "featureset" element with zero or one feature. Callers treat an element with
        /// no children as "no usable input".
        /// </summary>
        private System.Xml.Linq.XElement CreateFeatureSet(bool template)
        {
            System.Xml.Linq.XElement featureArray = new System.Xml.Linq.XElement("featureset");

            PcxFeature src = BP1_ToFeature(template);
            if (src != null) featureArray.Add(src.Feature());

            return featureArray;
        }
        
        /// <summary>
        /// The destination point is stored with the destination datum and PoiSourceOpt2, into the
        /// same store used for source points.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature dst = BP3_ToFeature();
            if (dst != null)
            {
                StoreFeatureToDB(dst, vdObject.DestinationGeoDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Geos Astronomy", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature dst = BP3_ToFeature();
            if (dst != null)
            {
                UpdateFeature(dst, vdObject.DestinationGeoDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Geos Astronomy", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// Unlike the source handler, this leaves the field's paste flag as it is.
        /// </summary>
        private void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }
        
        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            // Setting 2 routes the next SetDatum call to the destination field.
            SetDatumForPanelX = 2;
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }
        /// <summary>
        /// Returns null unless the computed destination point passes IsValidPoint, for example
        /// after CleanResult cleared it.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature dst = null;
            if (IsValidPoint(vdObject.DestinationGeoPoint))
            {
                dst = new PcxFeature(PcxFeature.SpecialType.geo);
                dst.CreatePointFeature(vdObject.DestinationGeoPoint,
                                       PcxFeature.metricUnit.deg,
                                       false);
            }
            return dst;
        }
        #endregion

        #region Restore Interface panels

        /// <summary>
        /// Any change to the source point makes the results stale, so they are cleared. dstOnly
        /// keeps the user's source input from being overwritten by the old vdObject value.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }

        private void UpdateParams()
        {
            // Both modes copy the fields the same way; the inline notes only mark which field
            // holds the GGEOID point in each mode. The astronomy parameters object is replaced by
            // the panel's data on every call.
            if (ActionIs.Equals("GeoToEGM96"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationGeoPointObject = DstField.Point;  //-- is GGEOID
            }
            else
            {
                vdObject.SourceGeoPointObject = SrcField.Point;  //-- is GGEOID
                vdObject.DestinationGeoPointObject = DstField.Point;
            }
            vdObject.AstronomyParameters = GeoidAstroParameters.AstroPaneldata;
        }

        /// <summary>
        /// With dstOnly true, only the destination field and astronomy panel are refreshed, leaving
        /// the source field as the user left it.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (ActionIs.Equals("GeoToEGM96"))
            {
                if (!dstOnly) SrcField.Point = vdObject.SourceGeoPointObject;
                DstField.Point = vdObject.DestinationGeoPointObject;//-- is GGEOID
            }
            else
            {
                if (!dstOnly) SrcField.Point = vdObject.SourceGeoPointObject;//-- is GGEOID
                DstField.Point = vdObject.DestinationGeoPointObject;
            }
            GeoidAstroParameters.AstroPaneldata = vdObject.AstronomyParameters;
        }
        /// <summary>
        /// NaN marks each astronomy value as not computed, and the destination point is cleared
        /// through DestinationGeoPointClean.
        /// </summary>
        private void CleanResult()
        {
            vdObject.DestinationGeoPointClean();
            vdObject.AstronomyParameters.N = Double.NaN;
            vdObject.AstronomyParameters.H = Double.NaN;
            vdObject.AstronomyParameters.DefTot = Double.NaN;
            vdObject.AstronomyParameters.DefLat = Double.NaN;
            vdObject.AstronomyParameters.DefLon = Double.NaN;
            vdObject.AstronomyParameters.DifAzi = Double.NaN;
        }
        #endregion

        #region compute results
        /// <summary>
        /// UpdateParams must come before CleanResult. It replaces AstronomyParameters with the
        /// panel's data, so clearing first would let the old panel values come back. The batch path
        /// is taken when calculations are logged, when input comes from a file, or when POIs are
        /// exported; otherwise the result is computed directly.
        /// </summary>
        private void VV_GeoidAstronomy_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);

            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi) CreateExportPoiSelection();
                System.Xml.Linq.XElement input = CreateBatchContent();
                if (input.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(input, UserSettings.IO_format);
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

            // The file input choice is reset after every run, so the next run uses the field again
            // unless a file is chosen anew.
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }
        /// <summary>
        /// Computes the result in place. The computation needs a valid source point, both datum IDs
        /// resolved, both PCTrans strings present, and a valid axis and flattening taken from the
        /// source datum. Any failed check leaves success false and shows an error. The ellipsoid of
        /// the source datum is used for every Astronomic call in both modes.
        /// </summary>
        private void NoLogCalculation()
        {
            bool success = false;

            double[] ptIn = vdObject.SourceGeoPoint;

            if (IsValidPoint(ptIn))
            {
                string strSrcID = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                string strDstID = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                // An empty datum ID from CheckDatumID stops the computation here.
                if (strSrcID.Length > 0 && strDstID.Length > 0)
                {
                    TransformationParameters.TransformationParameters tfp = new TransformationParameters.TransformationParameters();
                    string[] emptyArray = new string[] { };
                    string strSrcPCT = tfp.CRSPCTrans(strSrcID, "longlat", emptyArray);
                    string strDstPCT = tfp.CRSPCTrans(strDstID, "longlat", emptyArray);

                    if (strSrcPCT != null && strDstPCT != null)
                    {
                        AxisAndFlattening aaf = GetAxisFlat(strSrcPCT);

                        if (aaf.AxisIsOK && aaf.FlatIsOK)
                        {
                            Proj4Transformation.Proj4Transformation projTransform = new Proj4Transformation.Proj4Transformation();
                            GridService.GridService srv = new GridService.GridService();
                            PCTransGeodetic.PCTransGeodetic geoEdit = new PCTransGeodetic.PCTransGeodetic();
                            

                            // Forward path: the source point is transformed to the destination
                            // datum, EGM96 values are read there, and N is the EGM96 geoid value
                            // plus the height change the transformation caused. For example, with
                            // egm96[0] = 40, an input height of 100 and a transformed height of
                            // 102, n = 40 + 2 = 42 and h = 102 - 42 = 60.
                            if (ActionIs.Equals("GeoToEGM96"))
                            {
                                double[] ptSrc = projTransform.Transform(strSrcPCT, ptIn, strDstPCT);
                                double[] egm96 = srv.GetEGM96Coef(ptSrc);

                                double n = egm96[0] + (ptSrc[2] - ptIn[2]);

                                double h = ptSrc[2] - n;

                                // Astronomic input layout: the two transformed coordinates
                                // followed by EGM96 elements 1 to 4. With the final flag false,
                                // outputs 0 to 3 feed the deflection and azimuth values and
                                // outputs 4 and 5 give the destination coordinates.
                                List<double> astroIn= new List<double>();
                                astroIn.Add(ptSrc[0]);
                                astroIn.Add(ptSrc[1]);
                                astroIn.Add(egm96[1]);
                                astroIn.Add(egm96[2]);
                                astroIn.Add(egm96[3]);
                                astroIn.Add(egm96[4]);

                                double[] astroOut = geoEdit.Astronomic(aaf.Axis, aaf.Flattening, 6, 6, astroIn.ToArray(), false);

                                double[] ptDst = new double[3];
                                ptDst[0] = astroOut[4];
                                ptDst[1] = astroOut[5];
                                // The height is kept from the transformed point, since Astronomic
                                // only returns two coordinates.
                                ptDst[2] = ptSrc[2];
                                vdObject.DestinationGeoPoint = ptDst;

                                vdObject.AstronomyParameters.N = n;
                                vdObject.AstronomyParameters.H = h;
                                vdObject.AstronomyParameters.DefTot = astroOut[0];
                                vdObject.AstronomyParameters.DefLat = astroOut[1];
                                vdObject.AstronomyParameters.DefLon = astroOut[2];
                                vdObject.AstronomyParameters.DifAzi = astroOut[3];

                                success = true;
                            }
                            else
                            {
                                // Other mode: searches for the point that, mapped forward with
                                // EGM96 values taken at that point, lands on the input
                                // coordinates. Both starting tolerances are 1000, so the first
                                // pass is accepted unless a difference reaches 1000.
                                double dLattest = 1000d; // > 1m je voldoende
                                double dLontest = 1000;
                                double tryLng = ptIn[0];
                                double tryLat = ptIn[1];

                                double  ellipsoidH = ptIn[2];

                                double absLatIn = ptIn[0];
                                double absLonIn = ptIn[1];

                                double[] tryPt = new double[3];

                                //iterate on longitude and latitude to find point

                                int endless = 0;
                                bool interupt = false;

                                // Each pass samples EGM96 at the trial point, runs Astronomic with
                                // the flag true on the input coordinates to get a candidate, then
                                // maps the candidate forward with its own EGM96 values and the
                                // flag false. The remaining differences from the input decide
                                // whether the candidate is kept.
                                while (!interupt)
                                {
                                    endless++;

                                    // EGM96 is sampled at height 0; the real ellipsoidal height is
                                    // only applied after the search.
                                    tryPt[0] = tryLng; tryPt[1] = tryLat; tryPt[2] = 0;

                                    double[] tryEGM = srv.GetEGM96Coef(tryPt);

                                    List<double> tryAIn = new List<double>();
                                    tryAIn.Add(absLatIn);
                                    tryAIn.Add(absLonIn);
                                    tryAIn.Add(tryEGM[1]);
                                    tryAIn.Add(tryEGM[2]);
                                    tryAIn.Add(tryEGM[3]);
                                    tryAIn.Add(tryEGM[4]);

                                    double[] tryOut = geoEdit.Astronomic(aaf.Axis, aaf.Flattening, 6, 6, tryAIn.ToArray(), true);

                                    double[] tryInvert = new double[3];
                                    tryInvert[0] = tryOut[4];
                                    tryInvert[1] = tryOut[5];
                                    tryInvert[2] = 0;

                                    double[] tryEGM2 = srv.GetEGM96Coef(tryInvert);

                                    tryAIn.Clear();
                                    tryAIn.Add(tryInvert[0]);
                                    tryAIn.Add(tryInvert[1]);
                                    tryAIn.Add(tryEGM2[1]);
                                    tryAIn.Add(tryEGM2[2]);
                                    tryAIn.Add(tryEGM2[3]);
                                    tryAIn.Add(tryEGM2[4]);

                                    tryOut = geoEdit.Astronomic(aaf.Axis, aaf.Flattening, 6, 6, tryAIn.ToArray(), false);

                                    double deltaLng = tryOut[4] - absLatIn;
                                    double deltaLat = tryOut[5] - absLonIn;

                                    // The search stops as soon as either difference fails to
                                    // shrink, keeping the last accepted point. For example, with
                                    // first-pass differences of 0.002 and 0.001, both are below
                                    // 1000, so the candidate is kept and the tolerances become
                                    // 0.002 and 0.001. If the second pass gives 0.0025, that is at
                                    // least 0.002, so the search stops with the first candidate.
                                    if (Math.Abs(deltaLng) >= dLontest || Math.Abs(deltaLat) >= dLattest) interupt = true;
                                    else
                                    {
                                        //distance gets less, so accept this try.
                                        dLontest = Math.Abs(deltaLng);
                                        // Accepting a candidate narrows both tolerances to its
                                        // differences, so later passes must do strictly better on
                                        // both axes.
                                        dLattest = Math.Abs(deltaLat);
                                        tryLng = tryInvert[0];
                                        tryLat = tryInvert[1]; 
                                    }

                                    // Caps the search at 15 passes even while the differences are
                                    // still shrinking. If the first pass is rejected, the input
                                    // coordinates themselves are used.
                                    if (endless == 15) interupt = true;
                                }

                                // The chosen point gets the original ellipsoidal height back and
                                // is then transformed to the destination datum; only its first
                                // three values are stored in vdObject.
                                tryPt[0] = tryLng; tryPt[1] = tryLat; tryPt[2] = ellipsoidH;

                                double[] ptDst = projTransform.Transform(strSrcPCT, tryPt, strDstPCT);
                                double[] pt1Dst = new double[3];
                                pt1Dst[0] = ptDst[0];
                                pt1Dst[1] = ptDst[1];
                                pt1Dst[2] = ptDst[2];
                                vdObject.DestinationGeoPoint = pt1Dst;

                                //Compute geoid height and deviation

                                double[] egm96 = srv.GetEGM96Coef(ptDst);

                                //Correct for height difference on the provincial ellipsoid
                                double n = egm96[0] + (ptDst[2] - tryPt[2]);

                                // The height is the destination ellipsoidal height minus the
                                // corrected geoid height, as in the forward path.
                                double h = ptDst[2] - n;

                                List<double> astroIn= new List<double>();
                                astroIn.Add(ptDst[0]);
                                astroIn.Add(ptDst[1]);
                                astroIn.Add(egm96[1]);
                                astroIn.Add(egm96[2]);
                                astroIn.Add(egm96[3]);
                                astroIn.Add(egm96[4]);

                                // Astronomic runs again at the destination point only for the
                                // deflection and azimuth outputs; unlike the forward path, its
                                // coordinate outputs are not used.
                                double[] astroOut = geoEdit.Astronomic(aaf.Axis, aaf.Flattening, 6, 6, astroIn.ToArray(), false);

                                vdObject.AstronomyParameters.N = n;
                                vdObject.AstronomyParameters.H = h;
                                vdObject.AstronomyParameters.DefTot = astroOut[0];
                                vdObject.AstronomyParameters.DefLat = astroOut[1];
                                vdObject.AstronomyParameters.DefLon = astroOut[2];
                                vdObject.AstronomyParameters.DifAzi = astroOut[3];

                                success = true;
                            }
                        }
                    }
                }
            }

            // success is set only at the end of either branch, so an early failed check always
            // ends in the error notification.
            if (success)
            {
                UpdateView(true);
            }
            else
            {
                notify("Geos Astronomy", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Builds the XML sent to the batch engine. When input comes from a file, the feature set
        /// is built in template form, so an invalid point on screen does not block it. With a
        /// feature and both datum IDs resolved, longlat CRS features are created and wrapped with
        /// batch flags. Otherwise the bare feature set is returned; it is empty when there is no
        /// feature, which callers check with HasElements.
        /// </summary>
        private System.Xml.Linq.XElement CreateBatchContent(int FilesToCreate = 0)
        {
            bool GenerateScript = false;
            PcxFeature sourceCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature destinationCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            
            PcxFeature.SpecialType tt = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit tu = PcxFeature.metricUnit.deg;

            System.Xml.Linq.XElement geVars = CreateFeatureSet(IsInputWithFile());

            if (geVars.HasElements)
	        {
                string strSrcID = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                string strDstID = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                
                if (strSrcID.Length > 0 && strDstID.Length > 0)
	            {
                    sourceCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(strSrcID), "PCTrans");
                    destinationCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(strDstID), "PCTrans");

                    GenerateScript = true;
                }
	        }

            if (GenerateScript)
            {
                //script head
                System.Xml.Linq.XElement batchflags = new System.Xml.Linq.XElement("batchflags");
                // createFiles is 0 on the compute path because StartCompute uses the default
                // argument; only CreateBatchFiles passes a count.
                batchflags.Add(new System.Xml.Linq.XElement("createFiles", FilesToCreate));
                batchflags.Add(new System.Xml.Linq.XElement("trxCode", Module.Id));
                batchflags.Add(new System.Xml.Linq.XElement("targetType", tt));
                batchflags.Add(new System.Xml.Linq.XElement("targetUnit", tu));
                // CreateStep combines the two CRS features, the point features and the file count
                // into the transformation step. SetBatchInput wraps it with the flags and the
                // module name.
                System.Xml.Linq.XElement transformationParameters = CreateStep(sourceCRS, destinationCRS, geVars, FilesToCreate);
                return SetBatchInput(transformationParameters, null, batchflags, Module.Name, null);
            }
            else
            {
                return geVars;
            }
        }
        #endregion
    }
}
