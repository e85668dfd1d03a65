/*
 * Builds a WPF screen for one of two datum transformations, picked by the module's first acronym
 * ("ED50ToSEA" or "SEAToED50"), with a source panel, a picture panel and a result panel. Four
 * Coordinator fields hold the source point, a geographic and an XYZ Sundby point, and the
 * read-only result. UpdateParams copies the field values into the shared vdNSFtransformation
 * object, and UpdateView copies them back. UpdateParams therefore has to run before any store,
 * batch or export step reads vdObject. POI storage, clipboard paste and batch calls go through
 * BaseScreen helpers, and the batch feature set is built from the source point alone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PCXUserControls;
using PCXFeature;
using GeneralUserControls.NotificationCentre;
using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    /// <summary>
    ///   VV_NSFtransformations screen for ED50 to SEA and reverse computing
    /// </summary>
    public class VV_NSFtransformations : BaseScreen
    {
        /// <summary>
        /// Three layout panels: bp1 holds the source menu, the optional POI picker and the source
        /// field; bp2 holds a fixed picture; bp3 holds the result menu and field. They are rendered
        /// only when Loaded fires.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        /// <summary>
        /// Source menu built with POI and store rights; its events drive POI filtering, storing and
        /// updating, and file input selection.
        /// </summary>
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        
        /// <summary>
        /// These four fields are created only inside the two acronym branches of InitializeScreen,
        /// so the module acronym must match one of them exactly. Otherwise the DatumFieldReadonly
        /// assignments that follow those branches dereference null.
        /// </summary>
        private Coordinator SrcField;
        private Coordinator SundbyGeoField;
        private Coordinator SundbyXYZField;
        private MenuPanel DstPanel;
        private Coordinator DstField;

        /// <summary>
        /// Shared view-data object. It is filled from the fields by UpdateParams and handed to
        /// BaseScreen as ViewDataObject before a batch runs.
        /// </summary>
        private vdNSFtransformation vdObject = null;
        /// <summary>
        /// Target of the next clipboard paste: 1 sends it to SrcField and 2 to SundbyGeoField. Any
        /// other value, including the initial 0, makes SetPointFromClipBoard do nothing.
        /// </summary>
        private Int32 PasteForPointX;
        private PCXLibrary.module Module;
        /// <summary>
        /// Compared case-sensitively with "ED50ToSEA" and "SEAToED50" throughout. It decides which
        /// fields are configured and how they pair with vdObject's source and destination slots.
        /// </summary>
        private string ActionIs;

        public VV_NSFtransformations(
                            vdNSFtransformation VD, 
                            PCXLibrary.module moduleInfo,
                      PCXDataLayer.InfraProcessing pdl,
                             PCXLibrary.Defaults userPrefs,
                      PCXLibrary.DatumLibrary CDRepository,
           PCXLibrary.POI.KnownDBHandler PoiDBs,
                                 GeoCoordinate CBGeoPoint,
                                 XYZCoordinate CBXYZPoint)
        {
            this.InitializeComponent();
          
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            // Must be set before InitializeScreen, because that method branches on it.
            ActionIs = Module.Acronym(0);
            // The clipboard points only decide whether paste is offered on each field; their
            // values are not read here.
            InitializeScreen(CBGeoPoint, CBXYZPoint);
            // Panel rendering waits for Loaded, because the render calls take the input and output
            // file names known at that time.
            this.Loaded += new RoutedEventHandler(VV_NSFtransformations_Loaded);
        }

        // ---- [ inherited methods from BaseScreen ] ---- //
        
        //Handling the data externally stored
        public override void SetPointFromClipBoard(Object PointFromCB)
        {
          // Both checks are independent, so a value other than 1 or 2 drops the pasted point
          // silently.
          if (PasteForPointX == 1) SrcField.Point = PointFromCB;
          if (PasteForPointX == 2) SundbyGeoField.Point = PointFromCB;
        }

        public override void SetDatum(String datumID)
        {
            /* empty */
        }

        //Handling POI storage
        ///<summary>POI list modified forces refresh</summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
          // The changed flag is ignored: the list is queried again every time, and an empty store
          // name leaves it as it is.
          RefreshPoiList(DBName);
        }

        //Handling the result produced by the Batch using this module
        public override void SetBatchResult(String batchResultText)
        {
            // Any exception raised while parsing or inspecting the result text becomes an error
            // notification, so nothing escapes this handler.
            try
            {
                batchResult BR = new batchResult(batchResultText);
                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        String ActionResult = String.Empty;
                        // A result with a single feature is reported as logged in the session
                        // file; any other feature result is reported as a finished batch run.
                        if (BR.HasOneFeature())
                        {
                            foreach (XElement featureset in BR.featureSet())
                            {
                                Int32 wid = 0;
                                foreach (XElement feature in featureset.Elements("feature"))
                                {
                                    if (wid == 0)
                                    {
                                        wid++;
                                    }
                                }
                            }
                            ActionResult = "Action Logged in session file.";
                        }
                        else
                        {
                            ActionResult = "Batch process done.";
                        }
                        notify("Batch", "", ActionResult, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // When the result holds no feature, the batch file and the feature file
                        // each raise their own notification. Zero, one or two notifications can
                        // appear.
                        if (BR.IsBatchFile())
                            notify("Batch", BR.BatchFile(), "create file", NotificationDisplay.severity.information);
                        if (BR.IsFeatureFile())
                            notify("Batch", BR.FeatureFile(), "create file", NotificationDisplay.severity.information);
                    }
                }
                else
                {
                    notify("Batch", BR.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        //Handle data flow from BaseScreen instance to external world
        public override void GetViewDataObject()
        {
            // Copies the fields into vdObject first, so the caller receives what the screen
            // currently shows rather than the state at the last compute.
            UpdateParams();
            ViewDataObject = vdObject;
        }

        //Handling the BC mode
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
             return UserSettings.IO_format;
        }

        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            UserSettings.IO_format = DF;
        }

        public override void GetModuleInputSchema(Boolean template)
        {
            // With template true the feature takes the source point unchecked. With false, an
            // invalid source point gives an empty feature instead of null.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(Int32 FilesToCreate)
        {
            // The fields are read into vdObject before the content is built and before vdObject is
            // published as ViewDataObject.
            UpdateParams();
            // CreateBatchContent ignores the count and builds the same feature set that compute
            // uses.
            XElement featureset = CreateBatchContent(FilesToCreate);
            if (featureset.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(featureset, UserSettings.IO_format);
            }
            else
            {
                // An empty featureset means nothing could be built, so the batch is not started
                // and the user is told instead.
                notifyStartBatchError();
            }
        }
        // ******** [ Private methods ] *********** //
        private void VV_NSFtransformations_Loaded(object sender, RoutedEventArgs e)
        {
            // Panels 1 and 3 receive the file names chosen through the menus; panel 2 shows only
            // the picture.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        #region Initializing the screen

        private void InitializeScreen(GeoCoordinate CBGeoPoint, XYZCoordinate CBXYZPoint)
        {
            //assure properly initialized params
            FileWithInputData = null;
            FileForOutputData = null;
            // The POI picker and POI options are shown only when at least one POI store name
            // exists.
            Boolean NonEmptyPOIlist = (KnownPOIDB.DBNames().Count() > 0) ? true : false;
            // Whether the current user may store into the active POI store; both menus receive it.
            Boolean AccessProjectDB = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            //Initialize BasePanel1 and add to panel-collection
            SrcPanel = new MenuPanel(NonEmptyPOIlist, AccessProjectDB);
            SrcPanel.SetDefaultBP1();
            // -1 when no batch data is attached, otherwise the batch data's own type number.
            Int32 TypeIndicator = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(TypeIndicator, 3); // type 1 is for batch
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += new EventHandler(SetInputFlatFile);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);
            
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new System.EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new System.EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);
          
            ActionHeader = Module.Name;
            // Each direction configures the same four fields differently: hemispheres, height
            // input and paste availability. Only the source and result fields get clipboard
            // handlers.
            if (ActionIs.Equals("ED50ToSEA"))
            {               
                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = 0;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.EnableInput = true;
                // Paste is offered on the geographic inputs only when a geographic point was on
                // the clipboard at construction.
                SrcField.SetPaste((CBGeoPoint != null) ? true : false);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);

                SundbyGeoField = new Coordinator();
                SundbyGeoField.TypeOfCoordinate = 0;
                SundbyGeoField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SundbyGeoField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SundbyGeoField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SundbyGeoField.EnableHeight = true;
                SundbyGeoField.EnableInput = true;
                SundbyGeoField.SetPaste((CBGeoPoint != null) ? true : false);

                SundbyXYZField = new Coordinator();
                SundbyXYZField.TypeOfCoordinate = (PCXLibrary.CoordinateType)2;
                // Uses the CartCoord accuracy setting, unlike the other fields, and its height
                // entry is disabled.
                SundbyXYZField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SundbyXYZField.EnableHeight = false; //NL
                SundbyXYZField.EnableInput = true;
                SundbyXYZField.SetPaste((CBXYZPoint != null) ? true : false);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = 0;
                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                // The result field is output only. It is filled from vdObject by UpdateView and
                // never edited directly.
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = true;
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);
            }
            else if (ActionIs.Equals("SEAToED50"))
            {
                // In this direction the source field has no hemisphere setup and no height. Its
                // paste depends on the XYZ clipboard point, not the geographic one.
                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = 0;
                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetPaste((CBXYZPoint != null) ? true : false);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);

                SundbyGeoField = new Coordinator();
                SundbyGeoField.TypeOfCoordinate = 0;
                SundbyGeoField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SundbyGeoField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SundbyGeoField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SundbyGeoField.EnableHeight = true;
                SundbyGeoField.EnableInput = true;
                SundbyGeoField.SetPaste((CBGeoPoint != null) ? true : false);

                SundbyXYZField = new Coordinator();
                SundbyXYZField.TypeOfCoordinate = (PCXLibrary.CoordinateType)2;
                SundbyXYZField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SundbyXYZField.EnableHeight = false; //NL
                SundbyXYZField.EnableInput = true;
                SundbyXYZField.SetPaste((CBXYZPoint != null) ? true : false);

                // Here the result field gets the user's hemispheres, which in the other direction
                // go to the source field.
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = 0;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);
            }
            // Applied after either branch, so all four fields show their datum without letting it
            // be edited.
            SrcField.DatumFieldReadonly = true;
            SundbyGeoField.DatumFieldReadonly = true;
            SundbyXYZField.DatumFieldReadonly = true;
            DstField.DatumFieldReadonly = true;

            bp1 = new BasePanel1(SrcPanel);
            // The POI picker is placed above the source field only when POI stores exist.
            if (NonEmptyPOIlist) 
                bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);
            
            //Initialize BasePanel2 and add to panel-collection
            Uri filen = new Uri(String.Format("/Asset/PCTrans50.png"), UriKind.Relative);
            System.Windows.Controls.Image PCTrans50Picture = new Image();
            PCTrans50Picture.Source = new System.Windows.Media.Imaging.BitmapImage(filen);
            PCTrans50Picture.Stretch = Stretch.None;
            bp2 = new BasePanel2(null);
            bp2.SetPlaatje(PCTrans50Picture);
            
            //Initialize BasePanel3 and add to panel-collection
            DstPanel = new MenuPanel(NonEmptyPOIlist, AccessProjectDB);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // The store-file option is enabled only when attached batch data declares an output
            // file.
            Boolean BatchActive = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(BatchActive);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            // Fills the POI list for the active store before the first UpdateView, so the picker
            // starts with that store's points.
            RefreshPoiList(KnownPOIDB.activeStore);
            
            // Pushes any points already held by the passed-in vdObject into the new fields.
            UpdateView();
            //tell BaseScreen what tab to use for settings
            SettingsTabToUse = 12;

            ActivateComputeButton = false; // Direct calculations (as in navigation calculations
            // Only bp2 is handed to BaseScreen here; bp1 and bp3 are rendered in the Loaded
            // handler.
            AddPanel2Control = bp2;
        }

        #endregion

        private void RefreshPoiList(String DBName)
        {
          // A null or empty store name keeps both the current store and the shown list.
          if (!String.IsNullOrEmpty(DBName))
          {
            PoiInput1Store = DBName;
            //Update the POI list to be presented
            selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
            PoiPanel.PointOfIntrests = selectedPLCP1;            
          }          
        }

       // ----------------------- Store & Update feature ---------------------------------- //
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // Fields are read first. With file input the feature is built as a template, so the
            // point is not validated; otherwise an invalid point gives null.
            UpdateParams();
            PcxFeature SourceFeature = BP1_ToFeature(IsInputWithFile());
            // The feature is stored with the source datum, module name, first POI source option,
            // user and current store.
            if (SourceFeature != null)
              StoreFeatureToDB(
                            SourceFeature, 
                            vdObject.SourceDatum, 
                            Module.Name, 
                            PoiSourceOpt1, 
                            UserSettings.User, 
                            PoiInput1Store);
            else notify("NSF transformation", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            // Same flow as storing, but it updates an existing feature with the same datum, source
            // option and store.
            UpdateParams();
            PcxFeature SourceFeature = BP1_ToFeature(IsInputWithFile());
            if (SourceFeature != null)
              UpdateFeature(
                            SourceFeature, 
                            vdObject.SourceDatum, 
                            Module.Name, 
                            PoiSourceOpt1, 
                            UserSettings.User, 
                            PoiInput1Store);
            else notify("NSF transformation", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Filters the current store on point geometry, after the fields are read into
            // vdObject.
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        // ------------------------ Handling Events from panels -------------------------------- //
        // Event CB system -- Source Panel //
        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            // Turns on paste for both geographic inputs and marks SrcField as the target of the
            // next SetPointFromClipBoard, then passes the request to CopyPastePoint.
            SrcField.SetPaste(true);
            SundbyGeoField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        // Event CB system -- Sundby Panel //
        private void SundbyGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            SundbyGeoField.SetPaste(true);
            // Makes SundbyGeoField the target of the next paste.
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        private void SundbyXYZField_CBpointAction(object sender, CBAttrib e)
        {
            PasteForPointX = 1; //Sundbyxyz thesame as source default (geo)
            CopyPastePoint(e);
        }

        // Event CB system -- Destination Panel //
        private void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            // PasteForPointX is left unchanged, so a later paste goes to the field that last set
            // it, or nowhere if none has.
            SrcField.SetPaste(true);
            SundbyGeoField.SetPaste(true);
            CopyPastePoint(e);
        }

        //POI
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the fields first, so the UpdateView below writes back their current values and
            // not stale ones.
            UpdateParams();
            // Only the first added item is used; its text serves as the feature key in the current
            // store.
            if (e.AddedItems.Count > 0)
            {
                FeatureControl FC = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                // The chosen point goes into vdObject's source slot. In SEAToED50 UpdateView shows
                // that slot in the result field.
                vdObject.SourcePointObject = FC.Point();
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Switching store lists the points of the newly selected store name.
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        // Build point per provided parameters in panel 1
        private PcxFeature BP1_ToFeature(Boolean template)
        {
            PcxFeature feature = new PcxFeature(PcxFeature.SpecialType.na);
            // A template takes the source point unchecked; otherwise an invalid point returns null
            // and callers report an error.
            if (template)
            {
              feature.CreatePointFeature(
                vdObject.SourcePoint, PcxFeature.metricUnit.m, false);
            }
            else if (IsValidPoint(vdObject.SourcePoint))
            {
              feature.CreatePointFeature(
                 vdObject.SourcePoint, PcxFeature.metricUnit.m, false);
            }
            else
            {
              return null;
            }

            return feature;
        }

        private XElement CreateFeatureSet(Boolean template)
        {
            XElement FeatureSet = new XElement("featureset");
            // Falls back to an empty feature, so the set always gets one feature call, even for an
            // invalid point.
            PcxFeature feature = BP1_ToFeature(template) ?? new PcxFeature(PcxFeature.SpecialType.na);
            FeatureSet.Add(feature.Feature());
            return FeatureSet;
        }

        // Build point per input provided by panel 3
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            // The result point is stored under the destination datum and the second source option,
            // but in the same store as source points.
            UpdateParams();
            PcxFeature TargetFeature = BP3_ToFeature();
            if (TargetFeature != null)
              StoreFeatureToDB(
                              TargetFeature,
                              vdObject.DestinationDatum,
                              Module.Name,
                              PoiSourceOpt2,
                              UserSettings.User, 
                              PoiInput1Store);
            else notify("NSF transformation", " ", "No proper output value", NotificationDisplay.severity.error);

        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Same as storing, but updates the existing feature; null when the destination point
            // is invalid.
            PcxFeature TargetFeature = BP3_ToFeature();
            if (TargetFeature != null)
              UpdateFeature(
                            TargetFeature,
                            vdObject.DestinationDatum,
                            Module.Name,
                            PoiSourceOpt2, 
                            UserSettings.User, 
                            PoiInput1Store);
            else notify("NSF transformation", " ", "No proper output value", NotificationDisplay.severity.error);

        }

        private PcxFeature BP3_ToFeature()
        {
            PcxFeature feature = null;
            // Unlike BP1_ToFeature, there is no template path, so an invalid destination point
            // always yields null.
            if (IsValidPoint(vdObject.DestinationPoint))
            {
                feature = new PcxFeature(PcxFeature.SpecialType.na);
                feature.CreatePointFeature(vdObject.DestinationPoint, PcxFeature.metricUnit.m, false);
            }
            return feature;
        }

        /// <summary>
        /// Update relevant parameters per the new input data.
        /// to be called before computing due to modified datacontext
        /// </summary>
        private void UpdateParams()
        {
            // In SEAToED50 the source field feeds vdObject's destination slot and the result field
            // its source slot. UpdateView uses the same pairing, so a change here has to be made
            // there as well.
            if (ActionIs.Equals("ED50ToSEA"))
            {
                vdObject.SourcePointObject = SrcField.Point;
                vdObject.DestinationPointObject = DstField.Point;
            }
            else if (ActionIs.Equals("SEAToED50"))
            {
                vdObject.DestinationPointObject = SrcField.Point;
                vdObject.SourcePointObject = DstField.Point;
            }
            // Both Sundby points are copied whatever the direction.
            vdObject.SundsbyPointObject = SundbyGeoField.Point;
            vdObject.XYZSundsbyPointObject = SundbyXYZField.Point;
        }

        /// <summary>
        /// Update the view with the new input data.
        /// to be called after new ViewdataObject has been created
        /// </summary>
        private void UpdateView()
        {
            // The inverse of UpdateParams: the same field-to-slot pairing, copied in the other
            // direction.
            if (ActionIs.Equals("ED50ToSEA"))
            {
                SrcField.Point = vdObject.SourcePointObject;
                DstField.Point = vdObject.DestinationPointObject;
            }
            else if (ActionIs.Equals("SEAToED50"))
            {
                SrcField.Point = vdObject.DestinationPointObject;
                DstField.Point = vdObject.SourcePointObject;
            }
            SundbyGeoField.Point = vdObject.SundsbyPointObject;
            SundbyXYZField.Point = vdObject.XYZSundsbyPointObject;
        }
        
        private void CleanResult()
        {
            /* empty */
        }

        private void VV_NSFtransformations_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult(); //For Nav and AT only, not applicable here
            Wait(true);
            // The batch path runs when calculations are logged, input comes from a file, or POIs
            // are exported. Only when none of these holds does the direct path run.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                //Log Calculation and/or Batch with file in/out and options
                if (ExportPoi)
                  CreateExportPoiSelection();//Add poi selection on full FLAT file
                // FilesToCreate is 0 here; the content is the same single-point feature set used
                // for batch files.
                XElement batch = CreateBatchContent(0);
                if (batch.HasElements)
                {
                    // Publishes the updated vdObject so the batch sees the values just read from
                    // the fields.
                    ViewDataObject = vdObject; //just the (probable) updated params

                    InvokeBatch(batch, UserSettings.IO_format);
                } else notifyStartBatchError(); //show notification - Cannot start batch ... 
            }
            else
            {
                //Calculation without writing to session file: direct computation
                NoLogCalculation(); 
            }
            // The source menu's file selection is reset after either path, before the busy state
            // is cleared.
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        private void NoLogCalculation()
        {
            /* empty */
        }

        private XElement CreateBatchContent(Int32 FilesToCreate = 0)
        {
            // File input makes the feature an unvalidated template; otherwise an invalid source
            // point gives an empty feature.
            return CreateFeatureSet(IsInputWithFile());
        }
    }
}
