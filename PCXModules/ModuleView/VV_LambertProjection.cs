/*
 * Runs a conversion screen for Lambert projections in one of four modes: geodetic to Lambert,
 * Lambert to geodetic, Belgian Lambert 1972 to 2008, and 2008 to 1972. The mode is fixed at
 * construction from the module's first acronym. InitializeScreen builds three panels (source input
 * with a point database menu, projection parameters, result with store and export options) and
 * wires their events, and every later handler branches on that mode string. State is held in
 * vdObject: UpdateParams copies screen values into it and UpdateView copies them back, so most
 * actions call UpdateParams before they read it. A compute either runs at once through
 * NoLogCalculation or, when logging or file input is on, builds an XML batch in CreateBatchContent
 * whose answer arrives later through SetBatchResult.
 */
using GeneralControls;
using GeneralUserControls;
using NotificationCentre = GeneralUserControls.NotificationCentre;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.POI;
using PCXModules.ModuleData;
using PCXUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace PCXModules.ModuleView
{ 
    public class VV_LambertProjection : BaseScreen
    {
        /// <summary>
        /// The three panel containers are created in InitializeScreen and rendered in the Loaded
        /// handler. bp1 holds the source input, bp2 the projection parameters and bp3 the result.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        /// <summary>
        /// Menu of the source panel. Its POI and file-read events are wired to the handlers below.
        /// </summary>
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        /// <summary>
        /// Source and result coordinate fields. Whether each one shows geodetic or XYZ coordinates
        /// depends on ActionIs.
        /// </summary>
        private Coordinator SrcField;
        /// <summary>
        /// Shows and edits the Lambert parameters. UpdateParams reads them into
        /// vdObject.LambertParameters and UpdateView writes them back.
        /// </summary>
        private BaseProjectionPanel ProjectionParameters;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        /// <summary>
        /// Meridian convergence and scale factor display. It goes in panel 1 for LamBToGeo and in
        /// panel 3 for GeoToLamB.
        /// </summary>
        private MCSFpanel McSfPanel1;
        private MCSFpanel McSfPanel2;
        
        /// <summary>
        /// Data object shared by every handler. It holds the source and destination points, datums,
        /// Lambert parameters and McSf values, and it is what ViewDataObject receives before a
        /// batch or an export.
        /// </summary>
        vdLambertProjection vdObject;      
        /// <summary>
        /// Set to 1 by the source-field handler or 3 by the destination-field handler just before
        /// ChangeDatum is raised. SetDatum reads it to decide which side receives the datum chosen
        /// outside this screen.
        /// </summary>
        private int SetDatumForPanelX;
        private module Module;
        /// <summary>
        /// Conversion mode taken from Module.Acronym(0). Handlers compare it by exact string
        /// against "GeoToLamB", "LamBToGeo", "Lam72ToLam08" and "Lam08ToLam72".
        /// </summary>
        private string ActionIs;

        /// <summary>
        /// Raised when the user picks "Other" in a geodetic datum list. The subscriber is expected
        /// to answer by calling SetDatum with the chosen datum ID.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Every injected service is stored before InitializeScreen runs, because that method reads
        /// KnownPOIDB, UserSettings, cdRepository, vdObject and ActionIs. Moving the assignments
        /// after that call would break screen setup.
        /// </summary>
        public VV_LambertProjection(vdLambertProjection VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint, XYZCoordinate CBXYZPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);    
            InitializeScreen(CBGeoPoint, CBXYZPoint);
            this.Loaded += new RoutedEventHandler(VV_LambertProjection_Loaded);
        }

        public override void SetPointFromClipBoard(object PointFromCB) {
        
            // The two Lambert-to-Lambert modes accept a pasted point only if its XYZDatum exactly
            // equals the fixed source datum name that InitializeScreen also sets. Any other datum
            // shows an error, while the other two modes take the pasted object unchanged.
            if (ActionIs.Equals("Lam72ToLam08"))
            {
                XYZCoordinate CBPoint = PointFromCB as XYZCoordinate;
                if (CBPoint.XYZDatum.CompareTo("Belgian Lambert 1972") == 0)
                {
                    SrcField.Point = CBPoint;
                }
                else { notify("Paste point", "PasteError", "No proper geo reference", NotificationCentre.NotificationDisplay.severity.error); }
            }
            else if (ActionIs.Equals("Lam08ToLam72"))
            {
                XYZCoordinate CBPoint = PointFromCB as XYZCoordinate;
                if (CBPoint.XYZDatum.CompareTo("Belgian Lambert 2008") == 0)
                {
                    SrcField.Point = CBPoint;
                }
                else { notify("Paste point", "PasteError", "No proper geo reference", NotificationCentre.NotificationDisplay.severity.error); }
            }
            else
            {
                SrcField.Point = PointFromCB;
            }
        }

        public override void SetDatum(string datumID)
        {
            // Clears the busy state left on while the external datum selection was open. An empty
            // or null ID changes nothing else.
            Wait(false);
            if (!string.IsNullOrEmpty(datumID))
            {
                // Puts datumID at index 1 of GEODatums. ResetDatumList then gets the updated list
                // with argument 1, not the 0 used elsewhere in this file.
                GeoDatumSelection(datumID);
                // 1 means the request came from the source field. Any other value, which here is
                // 3, updates the destination side.
                if (SetDatumForPanelX == 1)
                {
                    vdObject.SourceGeoDatum = datumID;
                    this.SrcField.ResetDatumList(vdObject.GEODatums, 1);
                }
                else
                {
                    vdObject.DestinationGeoDatum = datumID;
                    this.DstField.ResetDatumList(vdObject.GEODatums, 1);
                }
            }
        }

        public override  void RefreshPOIList(string DBName, bool changed)
        {
            // The changed flag is not used; the list is requeried from DBName on every call.
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // Parses the batch answer string. Any exception from parsing or later steps lands
                // in the catch below and is shown as an error notification rather than rethrown.
                batchResult BR = new batchResult(batchResult);
                if (!BR.IsError())
                {
                    // Feature answers carry coordinates back to the screen. Other answers only
                    // report the files the batch wrote.
                    if (BR.IsFeature())
                    { 
                        String mssg = String.Empty;
                        //Change DataObject and notify that Object is changed 
                        if(BR.HasOneFeature())
                        {

                                // For each feature set only its first feature element is used,
                                // because the counter i is reset to 0 per set and incremented
                                // after the first hit. With two sets, the first feature of the
                                // second set overwrites the result taken from the first.
                                foreach (XElement feaSet in BR.featureSet())
                                {
                                    int i = 0;
                                    foreach (XElement fea in feaSet.Elements("feature"))
                                    {
                                      if (i == 0)
                                      {
                                        FeatureXML.Entiteiten.Point pt = new FeatureXML.Entiteiten.Point(BR.pointA(fea), BR.special(fea));
                                        double[] target = pt.PointInArray();
                                        // The result type follows the mode: LamBToGeo yields a
                                        // geodetic point, and the other three modes yield XYZ
                                        // Lambert coordinates.
                                        if (ActionIs.Equals("LamBToGeo"))
                                        {
                                            vdObject.DestinationGeoPoint = target; 
                                        }
                                        else
                                        {
                                            vdObject.DestinationXYZPoint = target;
                                        }
                                        i++;
                                      }
                                    }
                                }
                            
                            mssg = "Action Logged in session file.";
                        }
                        else
                            mssg = "Batch process done.";

                        // Passing true refreshes only the destination field and McSf values, so
                        // the source input the user typed is not overwritten.
                        UpdateView(true);
                        //Notify that calculation is done
                        notify("Batch", String.Empty, mssg, NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // files are created via batch
                        if (BR.IsBatchFile())
                        {
                            notify("Batch", BR.BatchFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }
                        // Not an else: a result that names both a batch file and a feature file
                        // gives two notifications.
                        if (BR.IsFeatureFile())
                        {
                            notify("Batch", BR.FeatureFile(), "create file", NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    // error in process
                    notify("Batch", BR.BatchError(), "Error in Batch", NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception exc)
            {
                // some misterious error    
                notify("Batch", exc.Message, "Batch result", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        public override void GetViewDataObject()
        { 
            // Pulls the current field values into vdObject first, so callers of ViewDataObject see
            // what is on screen and not the last computed state.
            UpdateParams();//screen objects to data object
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
            InputSchema = CreateFeatureSet(template).ToString();
        }
      
        /// <summary>
        /// Creates batch files with feature set data corresponding to the amount: 0 - log session, 1- templates, 2 - result
        /// </summary>
        /// <param name="FilesToCreate"></param>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            // If CreateBatchContent finds neither a usable point nor valid datums, it returns an
            // empty featureset element, which leads to the start error here.
            XElement batch = CreateBatchContent(FilesToCreate);
            if (batch.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(batch, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }


        #region Screeninit

        private void VV_LambertProjection_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads from the sender rather than this. The two match because the handler is
            // attached only to this instance in the constructor.
            VV_LambertProjection bp = sender as VV_LambertProjection;

            // alleen wanneer "Other" geselecteerd is, is de lijst met datums bekend.
            if (bp.vdObject.SourceGeoDatum.CompareTo("Other") == 0) { bp.SrcField.ResetDatumList(vdObject.GEODatums, 0); }
            // The datum lists are reset here only when the stored datum is "Other". In that state
            // the list holds the datum choice only once the screen is loaded.
            if (bp.vdObject.DestinationGeoDatum.CompareTo("Other") == 0) { bp.DstField.ResetDatumList(vdObject.GEODatums, 0); }

            // The file fields were set to null in InitializeScreen. By load time they may have
            // been changed by the base screen.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }
               
        private void InitializeScreen(GeoCoordinate CBGeoPoint, XYZCoordinate CBXYZPoint)
        {
            FileWithInputData = null;
            FileForOutputData = null;

            // pois decides whether the POI picker is shown in panel 1, and storePOI whether
            // storing to the active database is offered. Both menu panels receive the same two
            // flags.
            bool pois = (KnownPOIDB.DBNames().Count() > 0 ? true : false);
            bool storePOI = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            this.SrcPanel = new MenuPanel(pois, storePOI);
            this.SrcPanel.SetDefaultBP1();
            // -1 signals that no batch data exists. Otherwise the batch data's type number is
            // passed on to the file-read option.
            int BDTypeNr = (BatchData != null ? BatchData.GetTypeNr() : -1);
            SrcPanel.AddReadFile(BDTypeNr, 3);
            this.SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            this.SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            this.SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            this.SrcPanel.ReadFlatFile += new EventHandler(SetInputFlatFile);
            this.SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);
           
            this.PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            this.PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);
           
            McSfPanel1 = new MCSFpanel();
            McSfPanel1.SetAccuracy("6");

            ActionHeader = Module.Name;

            // Each branch creates both coordinate fields with the input side editable and the
            // result side read-only, and sets a mode-specific settings tab number. Datums already
            // stored in vdObject are kept; an empty one is filled from the field's first
            // selection.
            if (ActionIs.Equals("GeoToLamB"))
            {
                // setting geodetic coordinate input
                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.geo;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above ellipsoid");
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBGeoPoint == null ? false : true);
                SrcField.DatumFieldVisibility = false;
                // Passing null appends "Other" to GEODatums, so the geodetic list offers the
                // external datum picker before the field is filled.
                GeoDatumSelection(null);
                SrcField.InitDatumList(vdObject.GEODatums, 0);
                if(vdObject.SourceGeoDatum.Length==0){ vdObject.SourceGeoDatum = SrcField.GetSelectedDatum(); }
               
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBGeoPointAction);

                // result: Lambert coordinate
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.xyz;
                DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above Mean Sea Level");
                DstField.EnableInput = false;
                DstField.DatumFieldVisibility = false;
                // Result datum choices are repository datums whose names contain "LAM", in any
                // case. If none match, the list passed is null.
                DstField.InitDatumList(SelectLambertDatums(null), 0);
                if (vdObject.DestinationXYZDatum.Length == 0) { vdObject.DestinationXYZDatum = DstField.GetSelectedDatum(); }
                // Lambert parameters are set up only once, when no origin exists yet. getParams
                // picks the 1972 set for a datum name containing "72" and the 2008 set for any
                // other name.
                if (vdObject.LambertParameters.Origin == null) { vdObject.LambertParameters = getParams(vdObject.DestinationXYZDatum);} // doet LambertDO init maken
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBXYZpointAction);
                SettingsTabToUse = 9;
            }
            else if (ActionIs.Equals("LamBToGeo"))
            {
                // setting cartesian coordinate input
                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.xyz;
                SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above Mean Sea Level");
                SrcField.EnableInput = true;
                SrcField.DatumFieldVisibility = false;
                SrcField.InitDatumList(SelectLambertDatums(null), 0);
                // Set to true here whatever datum is selected. It is recomputed from the datum
                // name only when the user later changes the source datum.
                vdObject.UseOfLambert72 = true;
                if (vdObject.SourceXYZDatum.Length == 0) { vdObject.SourceXYZDatum = SrcField.GetSelectedDatum(); }
                if (vdObject.LambertParameters.Origin == null) { vdObject.LambertParameters = getParams(vdObject.SourceXYZDatum); }
                SrcField.SetPaste(CBXYZPoint == null ? false : true);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBXYZpointAction);

                // result: geodetic coordinate
                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.geo;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above ellipsoid");
                DstField.EnableInput = false;
                DstField.DatumFieldVisibility = false;
                GeoDatumSelection(null);
                DstField.InitDatumList(vdObject.GEODatums, 0);
                if (vdObject.DestinationGeoDatum.Length == 0) { vdObject.DestinationGeoDatum = DstField.GetSelectedDatum(); }
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBGeoPointAction);
                SettingsTabToUse = 6;
            }
            else if (ActionIs.Equals("Lam72ToLam08") || ActionIs.Equals("Lam08ToLam72"))
            {
                // setting cartesian coordinate input
                McSfPanel2 = new MCSFpanel();
                McSfPanel2.SetAccuracy("6");

                // Datum names and parameter sets are fixed for these two modes and overwrite
                // anything stored in vdObject. The datum fields stay read-only, so the user cannot
                // change them.
                if (ActionIs.Equals("Lam72ToLam08"))
                {
                    vdObject.SourceXYZDatum = "Belgian Lambert 1972";
                    vdObject.DestinationXYZDatum = "Belgian Lambert 2008";
                    vdObject.LambertParameters = getParams("72");
                    vdObject.UseOfLambert72 = true;
                }
                else // "Lam08ToLam72"
                {
                    vdObject.SourceXYZDatum = "Belgian Lambert 2008";
                    vdObject.DestinationXYZDatum = "Belgian Lambert 1972";
                    vdObject.LambertParameters = getParams("08");
                    vdObject.UseOfLambert72 = false;
                }

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.xyz;
                SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above Mean Sea Level");
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBXYZPoint == null ? false : true);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBXYZpointAction);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.xyz;
                DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above Mean Sea Level");
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = true;
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBXYZpointAction);
                SettingsTabToUse = 3;
            }
            
            // Applied after the branches, so both datum fields end up read-only in every mode.
            // Changing datum is then done through the list and the "Other" route.
            SrcField.DatumFieldReadonly = true;
            DstField.DatumFieldReadonly = true;

            //panel1 
            bp1 = new BasePanel1(SrcPanel);
            if (pois) { bp1.AddPanelElement(PoiPanel); }
            bp1.AddPanelElement(SrcField);
            // McSfPanel1 sits beside the Lambert coordinates: on the input side for LamBToGeo and
            // in panel 3 for GeoToLamB. The 1972 and 2008 conversions show no McSf values.
            if (ActionIs.Equals("LamBToGeo")) { bp1.AddPanelElement(McSfPanel1); }
            
            //panel2
            ProjectionParameters = new PCXUserControls.BaseProjectionPanel();
            // fields per projectiontype
            ProjectionParameters.TypeOfProjection = PCXUserControls.BaseProjectionPanel.ProjectionType.Lambert;
            // update accuracy of fields if settings are changed
            ProjectionParameters.SetAccurayGeofields(UserSettings.GeoCoord, UserSettings.Height);
            ProjectionParameters.SetAccuracyUTM(UserSettings.CartCoord);
            ProjectionParameters.SetAccuracyScaleFactor("4");
            ProjectionParameters.SetAccuracyScale("0");
            // The projection panel is shown but disabled, so its values come from vdObject through
            // UpdateView.
            ProjectionParameters.EnableScale(false);
            ProjectionParameters.Activate(false);

            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(ProjectionParameters);

            // panel 3: CartCoordinate
            DstPanel = new MenuPanel(pois, storePOI);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // The store-to-file option is active only when batch data exists and reports an output
            // file.
            bool active = (BatchData !=null? BatchData.HasOutputfile():false);
            DstPanel.AddStoreFile(active);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            if (ActionIs.Equals("GeoToLamB")) { bp3.AddPanelElement(McSfPanel1); }

            // screeninit 
            RefreshPoiList(KnownPOIDB.activeStore);
            // The initial fill from vdObject happens before the DataChanged handlers are attached,
            // so any change event raised during that fill does not clean the result.
            UpdateView(false);
            SrcField.DataChanged += new EventHandler<ChangedDataType>(SrcField_DataChanged);
            DstField.DataChanged += new EventHandler<ChangedDataType>(DstField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;

            StartCompute += new EventHandler(VV_LambertProjection_StartCompute);
        }

        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            // A datum change is sent to the handler for the field's coordinate type. For the two
            // Lambert-to-Lambert modes no datum handler runs.
            if (e.type == ChangedDataType.cdt.datum)
            {
                if (ActionIs.Equals("GeoToLamB"))
                { SrcField_SelectedGeoDatumChanged(); }
                else if (ActionIs.Equals("LamBToGeo"))
                { SrcField_SelectedDatumChanged(); }
            }
            // Any change to the source, datum or point, discards the previous result so an old
            // output is never shown next to a new input.
            CleanResult();
            UpdateView(true);
        }

        private void DstField_DataChanged(object sender, ChangedDataType e)
        {
            if (e.type == ChangedDataType.cdt.datum)
            {
                if (ActionIs.Equals("GeoToLamB"))
                { DstField_SelectedDatumChanged(); }
                else if (ActionIs.Equals("LamBToGeo"))
                { DstField_SelectedGeoDatumChanged(); }
                // Unlike the source field, only datum changes on the result field clear the
                // result. A point change there is ignored, since the field is read-only.
                CleanResult();
                UpdateView(true);
            }
        }
        
        #endregion 

        #region Screenactions

        private void RefreshPoiList(string DBName)
        {
            // An empty or null name leaves the current store and list untouched.
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (ActionIs.Equals("GeoToLamB"))
                {
                    // GeoToLamB asks the database for geodetic points; every other mode asks for
                    // XYZ points.
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                }
                else
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("xyz_POINT", PoiInput1Store);
                }
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // Copies the screen into vdObject first, because BP1_ToFeature builds the feature from
            // vdObject and not from the field.
            UpdateParams();
            PcxFeature srcFeature = BP1_ToFeature(false);
            if (srcFeature != null)
            {
                string bas = string.Empty;
                // The datum ID saved with the POI is the source datum of the matching type:
                // geodetic for GeoToLamB and XYZ for the other modes.
                if (ActionIs.Equals("GeoToLamB"))
                { bas = cdRepository.CheckDatumID(vdObject.SourceGeoDatum); }
                else
                { bas = cdRepository.CheckDatumID(vdObject.SourceXYZDatum); }
                // Saved with PoiSourceOpt1 into the store last chosen in the POI picker.
                StoreFeatureToDB(srcFeature, bas, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            { notify("Lambert Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error); }
        }
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature srcFeature = BP1_ToFeature(false);
            if (srcFeature != null)
            {
                string bas = string.Empty;
                if (ActionIs.Equals("GeoToLamB"))
                { bas = cdRepository.CheckDatumID(vdObject.SourceGeoDatum); }
                else
                { bas = cdRepository.CheckDatumID(vdObject.SourceXYZDatum); }
                UpdateFeature(srcFeature, bas, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            { notify("Lambert Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error); }
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Uses the same geometry split as RefreshPoiList, so the filter matches the point type
            // this mode reads.
            string geometry = (ActionIs.Equals("GeoToLamB") ? "geo_POINT" : "xyz_POINT");
            FilterFeature(PoiInput1Store, geometry);
        }

        // Sourcepoint is ETRS89-Lambert, cartesian
        private void SrcField_SelectedDatumChanged()
        {
            vdObject.UseOfLambert72 = false;
            // Any datum name containing "72" sets the flag; all others clear it. For example,
            // "Belgian Lambert 1972" gives true and "Belgian Lambert 2008" gives false.
            if (SrcField.GetSelectedDatum().Contains("72")) { vdObject.UseOfLambert72 = true; }

            vdObject.SourceXYZDatum = SrcField.GetSelectedDatum();
            // Loads the matching default parameter set, discarding any edited panel values.
            // UpdateView(false) then pushes the new set back into the projection panel.
            vdObject.LambertParameters = getParams(vdObject.SourceXYZDatum);
            UpdateView(false);
        }

        // Sourcepoint is WGS84-Geo, geodetic
        private void SrcField_SelectedGeoDatumChanged()
        {
            // The comparison ignores case, so "Other", "OTHER" and "other" all open the external
            // datum selection.
            if (SrcField.GetSelectedDatum().ToUpper().CompareTo("OTHER") == 0)
            {
                // Saves the typed point before control goes out through ChangeDatum, because
                // SetDatum and later screen refreshes rebuild from vdObject.
                UpdateParams();
                SetDatumForPanelX = 1;
                if (ChangeDatum != null) { ChangeDatum(this, new System.EventArgs()); }

            }
            else
            {
                SrcField.DatumFieldReadonly = true;
                vdObject.SourceGeoDatum = SrcField.GetSelectedDatum();
                // Restores "Other" at index 1 of GEODatums, so the list again offers the external
                // picker after a normal datum is chosen.
                GeoDatumSelection("Other");
                SrcField.ResetDatumList(vdObject.GEODatums, 0);
            }
        }
        private void SrcField_CBGeoPointAction(object sender, CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                // The pasted point is labelled with the datum currently held in vdObject for this
                // side before it is handed to CopyPastePoint, whatever datum it carried.
                GeoCoordinate tempGeo = e.CBpoint as GeoCoordinate;
                tempGeo.GeoDatum = vdObject.SourceGeoDatum;
                e.CBpoint = tempGeo;
            }
            // Paste stays enabled on the source field after any clipboard action. The destination
            // handlers leave paste as set up.
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void DstField_CBGeoPointAction(object sender, CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                GeoCoordinate tempGeo = e.CBpoint as GeoCoordinate;
                tempGeo.GeoDatum = vdObject.DestinationGeoDatum;
                e.CBpoint = tempGeo;
            }
            CopyPastePoint(e);
        }

        private void SrcField_CBXYZpointAction(object sender, CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                XYZCoordinate tempXYZ = e.CBpoint as XYZCoordinate;
                tempXYZ.XYZDatum = vdObject.SourceXYZDatum;
                e.CBpoint = tempXYZ;
            }
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void DstField_CBXYZpointAction(object sender, CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                XYZCoordinate tempXYZ = e.CBpoint as XYZCoordinate;
                tempXYZ.XYZDatum = vdObject.DestinationXYZDatum;
                e.CBpoint = tempXYZ;
            }
            CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // The first newly selected item's text is the feature key in the current store.
                // Its geometry is turned into a point through FeatureControl.
                FeatureControl tempFCtrl = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                if (ActionIs.Equals("GeoToLamB"))
                {
                    vdObject.SourceGeoPointObject = tempFCtrl.Point();
                }
                else
                {
                    vdObject.SourceXYZPointObject = tempFCtrl.Point();
                }
                // Called without an argument, so both the source field and the projection panel
                // are refreshed from vdObject.
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Switching database requeries the POI list for the new store name. An event without
            // added items is ignored.
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool template_Ignored = true; // not in use
            PcxFeature feaSrc = null;

            // With template set to true, the feature is built from the current source point with
            // no validity check, so file-input templates are produced even for an empty field.
            if (template)
            {
                if (template == template_Ignored)
                {
                    if (ActionIs.Equals("GeoToLamB"))
                    {
                        feaSrc = new PcxFeature(PcxFeature.SpecialType.geo);
                        feaSrc.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        feaSrc = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feaSrc.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else if (ActionIs.Equals("GeoToLamB"))
            {
                // In normal use a feature is built only for a point that IsValidPoint accepts;
                // otherwise null is returned and callers show an input error.
                if (IsValidPoint(vdObject.SourceGeoPoint))
                {
                    feaSrc = new PcxFeature(PcxFeature.SpecialType.geo);
                    feaSrc.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.SourceXYZPoint))
                {
                    feaSrc = new PcxFeature(PcxFeature.SpecialType.xyz);
                    feaSrc.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m, false); 
                }
            }
            return feaSrc;
        }

        private XElement CreateFeatureSet(bool template)
        {

            // Holds at most one feature, the source point. An empty featureset element means no
            // usable source point.
            XElement featureSet = new XElement("featureset");

            //Point in panel 1 
            PcxFeature feaSrc = BP1_ToFeature(template);
            if (feaSrc != null) 
            { featureSet.Add(feaSrc.Feature()); }

            return featureSet;
        }

        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature dstFeature = BP3_ToFeature();
            if (dstFeature != null)
            {
                string bas = string.Empty;
                // The destination side mirrors the source handlers: XYZ datum for GeoToLamB, and
                // the geodetic datum otherwise.
                if (ActionIs.Equals("GeoToLamB"))
                { bas = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum); }
                else
                { bas = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum); }
                // Uses PoiSourceOpt2 but the same store name as the source side, PoiInput1Store.
                StoreFeatureToDB(dstFeature, bas, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else { notify("Lambert Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error); }
        }
        
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature dstFeature = BP3_ToFeature();
            if (dstFeature != null)
            {
                string bas = string.Empty;
                if (ActionIs.Equals("GeoToLamB"))
                { bas = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum); }
                else
                { bas = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum); }
                UpdateFeature(dstFeature, bas, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            { notify("Lambert Projection", " ", "No proper output value", NotificationCentre.NotificationDisplay.severity.error); }
        }

        private void DstField_SelectedDatumChanged()
        {
            vdObject.UseOfLambert72 = false;
            // Same rule as for the source field: a "72" anywhere in the name selects the 1972 flag
            // and the 1972 parameter set.
            if (DstField.GetSelectedDatum().Contains("72")) { vdObject.UseOfLambert72 = true; }

            vdObject.DestinationXYZDatum = DstField.GetSelectedDatum();
            vdObject.LambertParameters = getParams(vdObject.DestinationXYZDatum);
            UpdateView(false);
        }
        private void DstField_SelectedGeoDatumChanged()
        {
            if (DstField.GetSelectedDatum().ToUpper().CompareTo("OTHER") == 0)
            {
                UpdateParams();
                // 3 marks the result side for SetDatum, which treats every value other than 1 as
                // the destination.
                SetDatumForPanelX = 3;
                if (ChangeDatum != null) { ChangeDatum(this, new System.EventArgs()); }
            }
            else
            {
                DstField.DatumFieldReadonly = true;
                vdObject.DestinationGeoDatum = DstField.GetSelectedDatum();
                GeoDatumSelection("Other");
                DstField.ResetDatumList(vdObject.GEODatums, 0);
            }
        }

        // BP3: Point in Panel 3
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature feaDst = null;

            // GeoToLamB stores an XYZ result in metres; every other mode stores a geodetic result
            // in degrees. This differs from CleanResult and SetBatchResult, which treat the two
            // Lambert-to-Lambert modes as XYZ.
            if (ActionIs.Equals("GeoToLamB"))
            {
                if (IsValidPoint(vdObject.DestinationXYZPoint))
                {
                    feaDst = new PcxFeature(PcxFeature.SpecialType.xyz);
                    feaDst.CreatePointFeature(vdObject.DestinationXYZPoint, PcxFeature.metricUnit.m, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    feaDst = new PcxFeature(PcxFeature.SpecialType.geo);
                    feaDst.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }

            return feaDst;
        }

        private void UpdateParams()//Current point in screen into the defined dataobject
        {
            // Copies points and McSf values for the active mode only.
            if (ActionIs.Equals("GeoToLamB"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationXYZPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel1.Values;
            }
            else if (ActionIs.Equals("LamBToGeo"))
            {
                vdObject.SourceXYZPointObject = SrcField.Point;
                vdObject.DestinationGeoPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel1.Values;
            }
            else if (ActionIs.Equals("Lam72ToLam08") || ActionIs.Equals("Lam08ToLam72"))
            {
                vdObject.SourceXYZPointObject = SrcField.Point;
                vdObject.DestinationXYZPointObject = DstField.Point;
            }
            // The projection panel's data replaces vdObject.LambertParameters on every call, for
            // every mode.
            vdObject.LambertParameters = (LambertDO)ProjectionParameters.GetProjectionPaneldata();
        }

        private void UpdateView(bool dstOnly = false)//From the dataobject to the current point in screen
        {
            // update screen view.
            if (ActionIs.Equals("GeoToLamB"))
            {
                // With dstOnly set, the source field and the projection panel keep their current
                // contents. Only the result side and McSf values are refreshed.
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceGeoPointObject;
                }
                DstField.Point = vdObject.DestinationXYZPointObject;
                McSfPanel1.Values = vdObject.McSfValues;
            }
            else if (ActionIs.Equals("LamBToGeo"))
            {
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceXYZPointObject;
                }
                DstField.Point = vdObject.DestinationGeoPointObject;
                McSfPanel1.Values = vdObject.McSfValues;
            }
            else if (ActionIs.Equals("Lam72ToLam08") || ActionIs.Equals("Lam08ToLam72"))
            {
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceXYZPointObject;
                }
                DstField.Point = vdObject.DestinationXYZPointObject;
            }
            if (!dstOnly)
            {
                ProjectionParameters.SetProjectionPaneldata(vdObject.LambertParameters);
            }
        }

        // this function is performed after selection is changed in panel1 or panel3
        private void CleanResult()
        {
            // Clears the result of the type that matches the mode, and clears the McSf values in
            // every mode.
            if (ActionIs.Equals("LamBToGeo"))
            { vdObject.DestinationGeoPointClean(); }
            else
            { vdObject.DestinationXYZPointClean(); }

            vdObject.McSfValuesClean();
        }

        private double[] GetSourcePoint()
        {
            double[] t = new double[3];
            t[0] = Double.NaN;
            t[1] = Double.NaN;
            t[2] = Double.NaN;
            // GeoToLamB reads the geodetic source point; the other three modes read the XYZ source
            // point.
            if (ActionIs.Equals("GeoToLamB"))
            {
                t = vdObject.SourceGeoPoint;
            }
            else
            {
                t = vdObject.SourceXYZPoint;

            }
            return t;
        }

        private void VV_LambertProjection_StartCompute(object sender, EventArgs e)
        {
            // UpdateParams must come before CleanResult: the first captures the screen, the second
            // then clears only the output of what was captured.
            UpdateParams(); // make data obect ready from screen input
            CleanResult();  // must an be done before using datum obect or batch processing

            Wait(true);

            // Logging or file input sends the work through the batch process, whose result comes
            // back through SetBatchResult. Otherwise the conversion runs in place.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                if (ExportPoi) { CreateExportPoiSelection(); }
                XElement batch = CreateBatchContent(0);
                if (batch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(batch, UserSettings.IO_format);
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
            // The file input choice is reset after each compute, so the next compute uses the
            // screen point unless a file is chosen again.
            SrcPanel.ResetFileInputSelection();
            Wait(false);
        }

        private void NoLogCalculation()
        {
            bool result = false;
            double[] srcPoint = GetSourcePoint();

            // An invalid source point skips every branch, leaves result false and shows an input
            // error.
            if (IsValidPoint(srcPoint))
            {
                TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
                Proj4Transformation.Proj4Transformation P4T = new Proj4Transformation.Proj4Transformation();
                GridService.GridService GS = new GridService.GridService();
                PCTransGeodetic.PCTransGeodetic PGeoT = new PCTransGeodetic.PCTransGeodetic();


                string srcDatum = string.Empty;
                string dstDatum = string.Empty;
                string inputDatum = "ETRS89;ETRS89;Europe";
                string srcCRS = string.Empty;
                string dstCRS = string.Empty;
                string inCRS = string.Empty;
                string[] datumElems = new string[0]; 

                // ETRS89 geographic CRS used as a common base: for the height grid lookups and as
                // the middle step of the Lambert-to-Lambert modes. The mode branches run only if
                // it is not null.
                string geoCRS = TP.CRSPCTrans(inputDatum, DistinguishDatumsByGeometry.longlat.ToString(), datumElems);

                if (ActionIs.Equals("GeoToLamB"))
                {
                    srcDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    dstDatum = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (srcDatum.Length > 0 && dstDatum.Length > 0 && geoCRS != null)
                    {
                        // Three CRS strings are built from two datums: the source datum in
                        // longlat, the Lambert datum in longlat (inCRS), and the Lambert datum in
                        // lcc with the current projection parameters (dstCRS). Only dstCRS
                        // receives the parameter list.
                        srcCRS = TP.CRSPCTrans(srcDatum, DistinguishDatumsByGeometry.longlat.ToString(), datumElems);
                        inCRS = TP.CRSPCTrans(dstDatum, DistinguishDatumsByGeometry.longlat.ToString(), datumElems);

                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();

                        dstCRS = TP.CRSPCTrans(dstDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        if (srcCRS != null && dstCRS != null)
                        {
                            // The geodetic position in the Lambert datum's own ellipsoid feeds the
                            // convergence and scale factor calculation further down. The projected
                            // point becomes the result.
                            double[] stepResult_GeoGeo = P4T.Transform(srcCRS, srcPoint, inCRS);//convert to inputCRS
                            double[] stepResult_GeoLambert = P4T.Transform(srcCRS, srcPoint, dstCRS);//convert to Lambert

                            double[] Lam72or08Result = stepResult_GeoLambert;
                            // Datum IDs containing "BD72" get a grid correction, called with 1.
                            // The reverse paths below call it with -1.
                            if (dstDatum.Contains("BD72"))
                            {
                                Lam72or08Result = GS.GetLamBelXYZ(stepResult_GeoLambert, 1); // for source Lam08, input for trf grid Lam72 must be PCTtrf conform
                            }
                            double[] staHresult = P4T.Transform(srcCRS, srcPoint, geoCRS);// use WGS for ellipsoidheight to get msl height
                            // Height grid lookup on the ETRS89 position. When it returns a number,
                            // the Lambert height is the source height minus it; for example 100.0
                            // minus 45.0 gives 55.0. A NaN leaves the projected z value.
                            double[] srcHresult = GS.GetBelgiumH(staHresult, 0);
                            if (!Double.IsNaN(srcHresult[2]))
                            {
                                Lam72or08Result[2] = srcPoint[2] - srcHresult[2];
                            }
                            vdObject.DestinationXYZPoint = Lam72or08Result;

                            // Origin latitude, central meridian and the value read from
                            // CePaMe.GeoLon are handed to ConvergenceLambert together with the
                            // ellipsoid axis and flattening of inCRS.
                            double latitudeOfOriginRad = vdObject.LambertParameters.Origin.GeoLat;
                            double longitudeMeridianRad = vdObject.LambertParameters.Origin.GeoLon;
                            double crossover = vdObject.LambertParameters.CePaMe.GeoLon;
                            AxisAndFlattening AF = GetAxisFlat(inCRS);
                            // Index 1 and then index 0 of the geodetic step result are passed in
                            // that order. The returned array gives Mc at index 0 and Sf at index
                            // 1.
                            double[] mcSF = PGeoT.ConvergenceLambert(AF.Axis, AF.Flattening, stepResult_GeoGeo[1], stepResult_GeoGeo[0], latitudeOfOriginRad, longitudeMeridianRad, false, crossover, false);
                            vdObject.McSfValues.Mc = mcSF[0];
                            vdObject.McSfValues.Sf = mcSF[1];
                            
                            result = true;
                        }
                    }
                }
                else if (ActionIs.Equals("LamBToGeo"))
                {
                    srcDatum = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstDatum = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum); 

                    if (srcDatum.Length > 0 && dstDatum.Length > 0 && geoCRS != null)
                    {
                        // inputwaardes op gewenste vorm brengen
                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();
                        // The lcc CRS uses the current projection parameters. datumElems is then
                        // emptied so the two longlat CRS strings get no projection parameters.
                        srcCRS = TP.CRSPCTrans(srcDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        datumElems = new string[0];
                        inCRS = TP.CRSPCTrans(srcDatum, DistinguishDatumsByGeometry.longlat.ToString(), datumElems);
                        dstCRS = TP.CRSPCTrans(dstDatum, DistinguishDatumsByGeometry.longlat.ToString(), datumElems);
                        if (srcCRS != null && dstCRS != null)
                        {
                            // stap 1: Lambert met B72-registrering naar Lambert 08
                            //   geen conversie indien B72 doorgegeven. 
                            double[] srcPointX = srcPoint;
                            // For a BD72 source the input is first corrected with the grid using
                            // -1, and the projection then runs on that corrected point.
                            if (srcDatum.Contains("BD72"))
                            {
                                srcPointX = GS.GetLamBelXYZ(srcPoint, -1);
                            }
                            
                            // stap 2: Lambert08 -> WGS84  
                            double[] stepResult_LambertGeo = P4T.Transform(srcCRS, srcPointX, dstCRS);

                            // stap 3: WGS84 + BelGeo --> ETRS89
                            double[] staHresult = P4T.Transform(dstCRS, stepResult_LambertGeo, geoCRS); // WGS84 
                            double[] dstHresult = GS.GetBelgiumH(staHresult, 0); // ETRS89
                            
                            // The output height starts from the corrected input height. When the
                            // grid returns a number it is added; for example 55.0 plus 45.0 gives
                            // 100.0.
                            stepResult_LambertGeo[2] = srcPointX[2];// vult output z misschien op met inputwaarde, voordat hij overschreven wordt met BelH
                            if (!Double.IsNaN(dstHresult[2]))
                            {
                                stepResult_LambertGeo[2] = stepResult_LambertGeo[2] + dstHresult[2];
                            }

                            // Bepaling Mc en Sf
                            double[] stepResult_GeoGeo = P4T.Transform(srcCRS, srcPoint, inCRS);

                            double latitudeOfOriginRad = vdObject.LambertParameters.Origin.GeoLat;
                            double longitudeMeridianRad = vdObject.LambertParameters.Origin.GeoLon;
                            double crossover = vdObject.LambertParameters.CePaMe.GeoLon;
                            AxisAndFlattening AF = GetAxisFlat(inCRS);
                            double[] mcSF = PGeoT.ConvergenceLambert(AF.Axis, AF.Flattening, stepResult_GeoGeo[1], stepResult_GeoGeo[0], latitudeOfOriginRad, longitudeMeridianRad, false, crossover, false);

                            vdObject.McSfValues.Mc = mcSF[0];
                            vdObject.McSfValues.Sf = mcSF[1];
                            vdObject.DestinationGeoPoint = stepResult_LambertGeo;
                            result = true;
                        }
                    }
                }
                else if (ActionIs.Equals("Lam72ToLam08"))
                {
                    double[] gridResult;

                    srcDatum = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstDatum = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (srcDatum.Length > 0 && dstDatum.Length > 0 && geoCRS != null)
                    {
                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();
                        srcCRS = TP.CRSPCTrans(srcDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        // The parameter order matters because LambertProjectionParamsForCRS_sa
                        // reads the current LambertParameters. srcCRS is built with the parameters
                        // present at entry, dstCRS with the 2008 set, and the object ends with a
                        // fresh 1972 set that replaces any panel values.
                        vdObject.LambertParameters = getParams("08");
                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();
                        dstCRS = TP.CRSPCTrans(dstDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        vdObject.LambertParameters = getParams("72");
                        if (srcCRS != null && dstCRS != null)
                        {
                            // The source is corrected with the grid using -1 before projecting to
                            // ETRS89 geographic. The corrected height is carried over because the
                            // projection step's z is replaced.
                            double[] LambertPointX = GS.GetLamBelXYZ(srcPoint, -1); 
                            double[] stepResult_LambertGeo = P4T.Transform(srcCRS, LambertPointX, geoCRS); //B72+08 conform
                            stepResult_LambertGeo[2] = LambertPointX[2];

                            // add Ellipsoid height to WGS84
                            gridResult = GS.GetBelgiumH(stepResult_LambertGeo, 0);
                            double[] finalResult = P4T.Transform(geoCRS, stepResult_LambertGeo, dstCRS);
                            if (!Double.IsNaN(gridResult[2]))
                            {
                                // The grid height is added after projecting to the 2008 Lambert
                                // CRS; a NaN lookup keeps the projected height.
                                finalResult[2] = finalResult[2] + gridResult[2];//altijd 08
                            }

                            vdObject.DestinationXYZPoint = finalResult;

                            result = true;
                        }
                    }
                }
                else if (ActionIs.Equals("Lam08ToLam72"))
                {
                    double[] gridHResult;
                    double[] gridHYresult;
                    double[] interim;
                    srcDatum = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstDatum = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (srcDatum.Length > 0 && dstDatum.Length > 0 && geoCRS != null)
                    {
                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();
                        srcCRS = TP.CRSPCTrans(srcDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        // Mirror of the 1972-to-2008 order: srcCRS uses the parameters at entry,
                        // dstCRS the 1972 set, and vdObject is left holding a fresh 2008 set.
                        vdObject.LambertParameters = getParams("72");
                        datumElems = vdObject.LambertProjectionParamsForCRS_sa();
                        dstCRS = TP.CRSPCTrans(dstDatum, DistinguishDatumsByGeometry.lcc.ToString(), datumElems);
                        vdObject.LambertParameters = getParams("08");
                        if (srcCRS != null && dstCRS != null)
                        {
                            // The source goes to ETRS89 geographic with its own height kept, so
                            // the grid lookup and the next projection start from the entered
                            // height.
                            interim = P4T.Transform(srcCRS, srcPoint, geoCRS); //B72+08 conform
                            interim[2] = srcPoint[2];

                            gridHResult = GS.GetBelgiumH(interim, 0); 
                            interim = P4T.Transform(geoCRS, interim, dstCRS);

                            // The 1972 grid correction with 1 is applied after projecting, and the
                            // looked-up height is then subtracted unless it is NaN.
                            gridHYresult = GS.GetLamBelXYZ(interim, 1); 
                            if (!Double.IsNaN(gridHResult[2]))
                            {
                                gridHYresult[2] = gridHYresult[2] - gridHResult[2];
                            }

                            vdObject.DestinationXYZPoint = gridHYresult;

                            result = true;
                        }
                    }
                }
            }
            if (result)
            {
                UpdateView(true);
            }
            else
            {
                notify("Lambert Projection", " ", "No proper input value", NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType targetType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;

            PcxFeature fea1 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature fea2 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature fea3 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature fea4 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature feaWGS84 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement stepResult_GeoLambert = null;
            XElement stepResult_LambertDst = null;
            bool bgood = false;
            int grid = 0;

            // File input produces a template feature, built without a validity check; screen input
            // produces a feature only for a valid point.
            XElement featureSet = CreateFeatureSet(IsInputWithFile());
            // input
            if (featureSet.HasElements)
            {
                string srcCRS = string.Empty;
                string dstCRS = string.Empty;
                string inputCRS = "ETRS89;ETRS89;Europe"; 

                // ETRS89 geographic CRS feature shared by all modes, either as the second target
                // or as the middle step between two Lambert systems.
                feaWGS84.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.longlat.ToString(), cdRepository.GetDatumString(inputCRS), "PCTrans");

                if (ActionIs.Equals("GeoToLamB"))
                {
                    srcCRS = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    dstCRS = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (srcCRS.Length > 0 && dstCRS.Length > 0)
                    {
                        fea1.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.longlat.ToString(), cdRepository.GetDatumString(srcCRS), "PCTrans");
                        fea2.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(dstCRS), "PCTrans");
                        fea2.AddProj4ParamsToCRS(vdObject.LambertProjectionParamsForCRS());

                        // Both steps start from the same source CRS and feature set: one to the
                        // Lambert CRS and one to ETRS89 geographic.
                        stepResult_GeoLambert = CreateStep(fea1, fea2, featureSet, FilesToCreate); // --> stepResult_GeoLambert
                        stepResult_LambertDst = CreateStep(fea1, feaWGS84, featureSet, FilesToCreate); // ---> stepResult_LambertDst - WGS84 Geo

                        targetType = PcxFeature.SpecialType.xyz;
                        targetUnit = PcxFeature.metricUnit.m;
                        if (dstCRS.Contains("BD72")) { grid = 1; }//B72 datum, make of result: x=y, y=x and invert sign y (see also xy.dat)
                        bgood = true;
                    }
                }

                else if (ActionIs.Equals("LamBToGeo"))
                {
                    srcCRS = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstCRS = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if (srcCRS.Length > 0 && dstCRS.Length > 0)
                    {
                        // step1
                        fea1.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(srcCRS), "PCTrans");
                        fea1.AddProj4ParamsToCRS(vdObject.LambertProjectionParamsForCRS());
                        fea2.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.longlat.ToString(), cdRepository.GetDatumString(dstCRS), "PCTrans");
                        // The second step runs from the geodetic result CRS to ETRS89 with the
                        // same feature set. Only the first step includes the Lambert parameters.
                        stepResult_GeoLambert = CreateStep(fea1, fea2, featureSet, FilesToCreate); // --> Lambert to destination Geo
                        // step2
                        stepResult_LambertDst = CreateStep(fea2, feaWGS84, featureSet, FilesToCreate); // ---> WGS84 Geo

                        targetType = PcxFeature.SpecialType.geo;
                        targetUnit = PcxFeature.metricUnit.deg;
                        if (srcCRS.Contains("BD72")) { grid = 1; }//B72 datum, make of result: x=y, y=y and invert sign y (see also xy.dat)
                        bgood = true;
                    }
                }
                else if (ActionIs.Equals("Lam72ToLam08"))
                {
                    srcCRS = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstCRS = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);

                    if (srcCRS.Length > 0 && dstCRS.Length > 0)
                    {
                        // step1
                        fea1.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(srcCRS), "PCTrans");
                        fea1.AddProj4ParamsToCRS(vdObject.LambertProjectionParamsForCRS());

                        fea3.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(dstCRS), "PCTrans");
                        fea3.AddProj4ParamsToCRS(vdObject.Lambert08ProjectionParamsForCRS());

                        // Two chained steps: the source Lambert to ETRS89 with the input features,
                        // then ETRS89 to the 2008 Lambert CRS with no feature set of its own.
                        stepResult_GeoLambert = CreateStep(fea1, feaWGS84, featureSet, FilesToCreate); // --> stepResult_GeoLambert - WGS84 Geo
                        stepResult_LambertDst = CreateStep(feaWGS84, fea3, null, FilesToCreate); // ---> stepResult_LambertDst - Lambert

                        targetType = PcxFeature.SpecialType.xyz; 
                        targetUnit = PcxFeature.metricUnit.m; 
                        grid = 1;               // always b72-08, make of result: x=y, y=y and invert sign y (see also xy.dat)
                        bgood = true;
                    }
                }
                else if (ActionIs.Equals("Lam08ToLam72"))
                {
                    srcCRS = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                    dstCRS = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (srcCRS.Length > 0 && dstCRS.Length > 0)
                    {
                        // step1
                        fea1.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(srcCRS), "PCTrans");
                        fea1.AddProj4ParamsToCRS(vdObject.LambertProjectionParamsForCRS());

                        fea3.CreateCoordinateReferenceSystem(DistinguishDatumsByGeometry.lcc.ToString(), cdRepository.GetDatumString(dstCRS), "PCTrans");
                        fea3.AddProj4ParamsToCRS(vdObject.Lambert72ProjectionParamsForCRS());

                        stepResult_GeoLambert = CreateStep(fea1, feaWGS84, featureSet, FilesToCreate); // --> stepResult_GeoLambert - WGS84 Geo
                        // Same two-step chain as the 1972-to-2008 mode, with the target CRS given
                        // the 1972 parameter list.
                        stepResult_LambertDst = CreateStep(feaWGS84, fea3, null, FilesToCreate); // ---> stepResult_LambertDst - Lambert

                        targetType = PcxFeature.SpecialType.xyz; 
                        targetUnit = PcxFeature.metricUnit.m; 
                        grid = 1;               // always 08-b72, make of result: x=y, y=y and invert sign y (see also xy.dat)
                        bgood = true;
                    }
                }
            }

            // bgood is set only when both datum IDs resolve. Without it the plain feature set is
            // returned, which is empty when no usable point exists.
            if (bgood)
            {
                XElement aInput = new XElement("batchflags");
                aInput.Add(new XElement("createFiles", FilesToCreate));
                aInput.Add(new XElement("trxCode", Module.Id));
                aInput.Add(new XElement("targetType", targetType));
                aInput.Add(new XElement("targetUnit", targetUnit));
                // Flags read by the batch process: which files to create, the module ID, the
                // result type and unit, and whether the XY grid step applies.
                aInput.Add(new XElement("useXYGrid", grid));

                return SetBatchInput(stepResult_GeoLambert, stepResult_LambertDst, aInput, Module.Name);
            }

            return featureSet;
        }

        private List<string> SelectLambertDatums(string exclude)
        {
            List<String> selection = null;
            Repository repo = cdRepository.getUserRepos();
            switch (ActionIs)
            {
                case "GeoToLamB":
                case "LamBToGeo":
                    // The Lambert datums are the repository's geotype names containing "LAM" in
                    // any case. No match returns null, not an empty list.
                    var selectionLambert = repo.DatumNamesGeoType().Where(node => node.ToUpper().Contains("LAM"));
                    if (selectionLambert.Count() > 0)
                    {
                        selection = selectionLambert.ToList();
                    }
                    break;
                case "Lam72ToLam08":
                case "Lam08ToLam72":
                    // A null or empty exclude returns every geotype datum name unfiltered.
                    if (string.IsNullOrEmpty(exclude))
                    {
                        selection = repo.DatumNamesGeoType();
                    }
                    else
                    {
                        repo.DatumNamesGeoType().Where(node => node.ToUpper().CompareTo(exclude.ToUpper()) != 0);
                    }
                    break;
            }
            return selection;
        }

        private void GeoDatumSelection(string datum)
        {
            // Keeps the first entry and replaces the one at index 1 by removing it and appending.
            // For example, ["A", "B"] with "X" becomes ["A", "X"], and ["A", "B", "C"] becomes
            // ["A", "C", "X"]. A null or empty datum appends "Other".
            if (vdObject.GEODatums.Count() > 1) { vdObject.GEODatums.RemoveRange(1, 1); }
            if (string.IsNullOrEmpty(datum)) { vdObject.GEODatums.Add("Other"); }
            else { vdObject.GEODatums.Add(datum); }
        }

        private LambertDO getParams(string datumname)
        {
            LambertDO lpar = null;
            // The test is only for the substring "72": "Belgian Lambert 1972" and the ID "72" give
            // the 1972 set, while "Belgian Lambert 2008", "08" or any other name give the 2008
            // set.
            if (datumname.Contains("72"))
            {
                lpar = vdObject.Lambert72Parameters();
            }
            else
            {
                lpar = vdObject.Lambert08Parameters();
            }
            return lpar;
        }


        #endregion
    }                                       

    /// <summary>
    /// the proj type of a CRS: geographic or Lambert conformal conic
    /// </summary>
    public enum DistinguishDatumsByGeometry { longlat, lcc }
}
