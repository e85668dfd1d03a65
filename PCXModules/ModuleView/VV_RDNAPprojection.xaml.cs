/*
 * Converts one point between geographic coordinates and RD/NAP coordinates, in the direction
 * chosen at construction from the module's first acronym. The input coordinators write into the
 * shared vdObject through UpdateParams, and UpdateView reads it back, so most handlers call
 * UpdateParams first and UpdateView once a result is stored. StartCompute sends the point to one
 * of three paths: the batch machinery, the RDNAP calculator when the datum is one of the two
 * constant identifiers, or a Proj4Transformation path with grid-service corrections. Batch output
 * returns through SetBatchResult. The host's datum and paste requests arrive in SetDatum and
 * SetPointFromClipBoard, which are routed by flags that the field handlers set beforehand.
 */
using System;
using System.Windows; using System.Linq; using System.Windows.Controls; using System.Collections.ObjectModel;
using System.Collections.Generic; using System.Xml.Linq; using System.Globalization;
using Proj4Transformation;
using TransformationParameters;
using PCTransGeodetic;
using GridService;
using RDNapProjection;
using PCXDataLayer;
using PCXLibrary;
using PCXLibrary.POI;
using PCXFeature;
using PCXUserControls;
using PCXModules.ModuleData;
using FeatureXML;
using FeatureXML.Entiteiten;

namespace PCXModules.ModuleView
{

    public partial class VV_RDNAPprojection : BaseScreen
    {
        #region Declarations

        /// <summary>
        /// Three base panels: bp1 holds the source side, bp2 the trademark card and bp3 the
        /// destination side. They are built in InitializeScreen and rendered only when the Loaded
        /// event fires.
        /// </summary>
        private BasePanel1 bp1; 
        private BasePanel2 bp2; 
        private BasePanel3 bp3; 
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        /// <summary>
        /// Only RD2008ToETRS89 creates this field. In the other direction it stays null, and
        /// InitializeScreen checks for that before adding it to panel 1.
        /// </summary>
        private RDHeightPanel RDHgtField;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        private RDNAPTrademark TM;
        /// <summary>
        /// Shown beside the RD point: in panel 1 when RD is the source, in panel 3 when RD is the
        /// destination.
        /// </summary>
        private MCSFpanel McSfPanel;
        /// <summary>
        /// Shared state for source and destination points, their datums and the Mc/Sf values. Every
        /// calculation reads its input from here and writes its result back here.
        /// </summary>
        private vdRDNAPprojection vdObject = null;

        /// <summary>
        /// Accuracy setting passed to the geographic coordinators, while the RD coordinators use
        /// the user's cartesian accuracy instead.
        /// </summary>
        private string GeoCoordAccuracy = "S 5";
        
        /// <summary>
        /// Datum identifiers compared by exact string equality with vdObject datums and
        /// CheckDatumID results. Only these two values send a calculation to the RDNAP calculator.
        /// </summary>
        private const string wgs84 = "WGS84;WGS84;World";
        private const string etrs89 = "ETRS89;ETRS89;Europe";

        /// <summary>
        /// A value of 1 makes the next SetDatum call change the source field; any other value
        /// changes the destination. bp1_ChangeDatum sets 1 and bp3_ChangeDatum sets 2, each just
        /// before raising ChangeDatum.
        /// </summary>
        private int SetDatumForPanelX;
        /// <summary>
        /// Starts at 0, so SetPointFromClipBoard ignores pastes until a source-field clipboard
        /// action sets it to 1. The destination clipboard handlers leave it unchanged.
        /// </summary>
        private int PasteForPointX;
                
        private PCXLibrary.module Module;
        /// <summary>
        /// Holds the first module acronym. Nearly every method branches on whether it equals
        /// "ETRS89ToRD2008" or "RD2008ToETRS89".
        /// </summary>
        private string ActionIs;
        #endregion Declarations

        #region ViewScreen functions
        public VV_RDNAPprojection(vdRDNAPprojection VD, PCXLibrary.module moduleInfo, InfraProcessing pdl, 
                                    Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, 
                                    GeoCoordinate CBGeoPoint, RDCoordinate CBRDPoint)
        {
            // The dependencies are stored before InitializeScreen runs, because building the
            // panels reads KnownPOIDB, UserSettings, vdObject and ActionIs.
            this.InitializeComponent();

            vdObject = VD;

            PCTransDataLayer = pdl;           
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            this.InitializeScreen(CBGeoPoint, CBRDPoint);
            // Rendering the panels needs the input and output file names, so it waits for the
            // Loaded event instead of running here.
            this.Loaded += new RoutedEventHandler(VV_RDNAPprojection_Loaded);
        }
        
        /// <summary>
        /// Raised when either coordinator asks for a new datum, after SetDatumForPanelX has
        /// recorded which coordinator asked.
        /// </summary>
        public event EventHandler ChangeDatum;
        public override void SetPointFromClipBoard(Object PointFromCB)
        {
            // Only pastes started from the source field are applied, and the pasted object is
            // assigned to SrcField as it is.
            if (this.PasteForPointX == 1)
            {
                SrcField.Point = PointFromCB;
                // The RD height is reduced to one panel value plus a reference, in priority order:
                // NAP, then ellipsoid Z, then MSL. With NAPHeight NaN, Z 43.1 and MSLHeight 0.4,
                // the panel shows 43.1 as Ellipsoid. When all three are NaN, the height panel
                // keeps its previous value.
                if (ActionIs.Equals("RD2008ToETRS89"))
                {
                    RDCoordinate Rdpoint = PointFromCB as RDCoordinate;
                    if (!Double.IsNaN(Rdpoint.NAPHeight))
                    {
                        RDHgtField.Hoogte = Rdpoint.NAPHeight;
                        RDHgtField.HeightReference = "NAP";
                    }
                    else
                    {
                        if (!Double.IsNaN(Rdpoint.Z))
                        {
                            RDHgtField.Hoogte = Rdpoint.Z;
                            RDHgtField.HeightReference = "Ellipsoid";
                        }
                        else
                        {
                            if (!Double.IsNaN(Rdpoint.MSLHeight))
                            {
                                RDHgtField.Hoogte = Rdpoint.MSLHeight;
                                RDHgtField.HeightReference = "MSL";
                            }
                        }
                    }
                }                
            }           
        }

        public override void SetDatum(string datumID)
        {
            // Changes the datum on the field named by the last datum request. It then saves both
            // fields into vdObject and reuses the data-changed handler to clear the old result and
            // redraw the destination.
            if (this.SetDatumForPanelX == 1)
            {
                SrcField.ChangeDatum(datumID);
            }
            else
            {                
                DstField.ChangeDatum(datumID);
            }
            this.UpdateParams();
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType()); 
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            // The changed flag is not used; the list is always reloaded for DBName.
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            // Any exception while parsing or applying the result becomes an error notification
            // instead of propagating.
            try
            {
                batchResult res = new batchResult(batchResult);
                if (!res.IsError())
                {
                    if (res.IsFeature())
                    {
                        string log = string.Empty;
                        // Only a single-feature result is copied back into the screen.
                        // Multi-feature results are only announced.
                        if (res.HasOneFeature())
                        {
                            PCTransGeodetic.PCTransGeodetic transGeo = new PCTransGeodetic.PCTransGeodetic();
                            GridService.GridService proxyGS = new GridService.GridService();
                            foreach (XElement batchFeatureSet in res.featureSet())
                            {
                                int cntr = 0;
                                foreach (XElement feature in batchFeatureSet.Elements("feature"))
                                {
                                    // cntr limits handling to the first feature element of each
                                    // feature set; later elements are skipped.
                                    if (cntr == 0)
                                    {
                                        if (ActionIs.Equals("ETRS89ToRD2008"))
                                        {
                                            FeatureXML.Entiteiten.Point featurePoint = new FeatureXML.Entiteiten.Point(res.pointA(feature), res.special(feature));
                                            double[] RDresult = featurePoint.PointInArray();

                                            // An array of at least six elements is read as X, Y,
                                            // Z, NAP, MSL and status at indices 0 to 5, and
                                            // rebuilt with the resolved destination RD datum. A
                                            // shorter array is assigned as it is.
                                            if (RDresult.Length >= 6)
                                            {                                          
                                                vdObject.DestinationRDPointObject = this.resultRDnap(cdRepository.CheckDatumID(vdObject.DestinationRDDatum), 
                                                                                                        RDresult[0], RDresult[1], 
                                                                                                        RDresult[2], RDresult[5], 
                                                                                                        RDresult[3], RDresult[4]);
                                                // Mc and Sf are computed here rather than taken from
                                                // the batch. The convergence uses the source
                                                // geographic point with its first two values
                                                // swapped, and the scale factor uses the new RD X
                                                // and Y.
                                                double[] SrcGeopoint = this.GetSourcePoint();
                                                vdObject.McSfValues.Mc = transGeo.ConvergenceRD(SrcGeopoint[1], SrcGeopoint[0], false);
                                                vdObject.McSfValues.Sf = transGeo.ScaleFactorRD(vdObject.DestinationRDPoint[0], vdObject.DestinationRDPoint[1]);
                                            }
                                            else
                                            {
                                                vdObject.DestinationRDPointObject = RDresult;
                                            }
                                        }
                                        else
                                        {//ActionIs = RD2008ToETRS89
                                            FeatureXML.Entiteiten.Point featurePoint = new FeatureXML.Entiteiten.Point(res.pointA(feature), res.special(feature));
                                            vdObject.DestinationGeoPoint = featurePoint.PointInArray();

                                            // In this direction the Sf input comes from a separate
                                            // grid-service conversion of the RD source point. Mc
                                            // uses the geographic point returned by the batch.
                                            double[] SrcRDpoint = this.GetSourcePoint();
                                            double[] destinationGeoPoint = proxyGS.GridCorrectedRDToEtrsGeo(SrcRDpoint);
                                            vdObject.McSfValues.Mc = transGeo.ConvergenceRD(vdObject.DestinationGeoPoint[1], vdObject.DestinationGeoPoint[0], false);
                                            vdObject.McSfValues.Sf = transGeo.ScaleFactorRD(destinationGeoPoint[0], destinationGeoPoint[1]);
                                        }
                                        cntr++;
                                    }
                                }
                            }
                            log = "Action Logged in session file.";
                        }
                        else
                        {
                            log = "Batch process done.";
                        }
                        // dstOnly keeps the user's source entry untouched while the result fields
                        // are redrawn.
                        this.UpdateView(true);
                        this.notify("Batch", "", log, 
                                GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // Without features the result may name a created batch file, a feature
                        // file or both, and each is announced separately.
                        if (res.IsBatchFile())
                        {
                            this.notify("Batch", res.BatchFile(), "create file",
                                GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                        if (res.IsFeatureFile())
                        {
                            this.notify("Batch", res.FeatureFile(), "create file",
                                GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }

                    }
                }
                else
                {//There is a problem
                    this.notify("Batch", res.BatchError(), "Error in Batch",
                        GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception e)
            {
                // The exception message becomes the notification text.
                this.notify("Batch", e.Message, "Batch result",
                    GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }     

        public override void GetViewDataObject()
        {
            // Synchronises vdObject with the current fields before exposing it, so the host gets
            // what is on screen.
            this.UpdateParams();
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
            // With template set to true the feature is built without a validity check, so a schema
            // can be produced even from an empty screen.
            InputSchema = CreateFeatureSet(template).ToString();
        }
        
        public override void CreateBatchFiles(int FilesToCreate)
        {
            this.UpdateParams();
            XElement batchcontent = this.CreateBatchContent(FilesToCreate);
            // Content without elements means no source feature could be built, so the user is
            // notified instead of a batch being started.
            if (batchcontent.HasElements)
            {
                // ViewDataObject is set before InvokeBatch so the batch sees the synchronised
                // vdObject.
                ViewDataObject = vdObject;
                InvokeBatch(batchcontent, UserSettings.IO_format);
            }
            else
            {
                this.notifyStartBatchError();
            }
        }
        #endregion ViewScreen functions

        #region Screen methods

        private void VV_RDNAPprojection_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(this.FileWithInputData, this.FileForOutputData);            
            bp2.RenderPanel();
            bp3.RenderPanel(this.FileWithInputData, this.FileForOutputData);
        }
        
        /// <summary>
        /// Builds every panel for the chosen direction and wires the handlers. The two direction
        /// blocks differ in coordinate types, in which field carries the datum button, and in where
        /// the McSf and height panels sit.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBGeoPoint, RDCoordinate CBRDPoint)
        {
            this.FileWithInputData = null;
            this.FileForOutputData = null;
            this.ActionHeader = this.Module.Name;

            #region panel1
            // POI controls only matter when at least one POI database exists. writeToDB depends on
            // the active store and the current user.
            bool hasPOIdb = KnownPOIDB.DBNames().Count() > 0;
            bool writeToDB = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel = new MenuPanel(hasPOIdb, writeToDB);

            //Inputfile for IF action
            SrcPanel.SetDefaultBP1();
            // BatchData may be null, in which case -1 is passed as the coordinate type.
            int GeoCoordinateTypeNeeded = this.BatchData?.GetTypeNr() ?? -1;
            SrcPanel.AddReadFile(GeoCoordinateTypeNeeded, 3);//flat and PCX-xml file
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);                       
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += new EventHandler(this.SetInputFlatFile);
            SrcPanel.ReadXmlFile += new EventHandler(this.SetInputXmlFile);
                       
            //POIs
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);

            //McSf
            McSfPanel = new MCSFpanel();
            McSfPanel.SetAccuracy("6");

            //Visitekaart
            TM = new RDNAPTrademark();
            TM.Year = "2008";
            TM.Text = "RDNAPTRANS";
            #endregion panel1

            #region panel3+2
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                // A missing source datum defaults to the ETRS89 identifier. RD2008ToETRS89 instead
                // defaults its destination datum from the user's preference.
                if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))
                {
                    vdObject.SourceGeoDatum = etrs89;
                }

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(GeoCoordAccuracy, UserSettings.Height);
                SrcField.EnableHeight = true;
                SrcField.SetAdditionalHeightText(" above ellipsoid");
                SrcField.EnableInput = true;
                // Paste is offered only when the host supplied a clipboard point of the matching
                // kind: geographic here, RD in the other direction.
                SrcField.SetPaste(CBGeoPoint != null);
                SrcField.DatumFieldReadonly = true;
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);
                // In this direction only the source geographic field has a datum button; the RD
                // destination is output-only.
                SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above ellipsoid");
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = true;
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstRDField_CBpointAction);

                this.SettingsTabToUse = 9;
            }
            else if (ActionIs.Equals("RD2008ToETRS89"))
            {
                if (String.IsNullOrEmpty(vdObject.DestinationGeoDatum))
                {
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;
                }

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                // The RD source height is not edited in the coordinator. The separate
                // RDHeightPanel collects one height together with its reference.
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBRDPoint != null);
                SrcField.DatumFieldReadonly = true;
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcRDField_CBpointAction);

                RDHgtField = new RDHeightPanel();

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(GeoCoordAccuracy, UserSettings.Height);
                DstField.EnableHeight = true;
                DstField.SetAdditionalHeightText(" above ellipsoid");
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.DatumFieldReadonly = false;
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);
                // In this direction the datum is chosen on the destination geographic field,
                // through bp3_ChangeDatum.
                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                this.SettingsTabToUse = 6;
            }
            #endregion panel3+2

            bp1 = new BasePanel1(SrcPanel);
            if (hasPOIdb) { bp1.AddPanelElement(PoiPanel); }            
            bp1.AddPanelElement(SrcField);
            // Only RD2008ToETRS89 creates RDHgtField, so this check keeps a null element out of
            // panel 1 in the other direction.
            if (!(RDHgtField is null))
            {
                bp1.AddPanelElement(RDHgtField);
            }
            if (ActionIs.Equals("RD2008ToETRS89"))
            {
                // McSf sits next to the RD point, so for RD-to-geographic it goes into panel 1.
                bp1.AddPanelElement(McSfPanel);
            }

            bp2 = new BasePanel2(TM);

            DstPanel = new MenuPanel(hasPOIdb, writeToDB);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // The store-file option is offered only when batch data exists and reports an output
            // file.
            bool outputfile = (BatchData is null) ? false : BatchData.HasOutputfile();
            DstPanel.AddStoreFile(outputfile);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(this.SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(this.SetExportPOIfile);            

            bp3 = new BasePanel3(DstPanel);
            
            bp3.AddPanelElement(DstField);
            if (ActionIs.Equals("ETRS89ToRD2008")) {bp3.AddPanelElement(McSfPanel);}

            this.RefreshPoiList(KnownPOIDB.activeStore);
            this.UpdateView();

            // Subscribed after the initial UpdateView. From here on, every source edit clears the
            // stored result and redraws the destination.
            SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // The base screen's StartCompute event runs the calculation.
            StartCompute += new EventHandler(VV_RDNAPprojection_StartCompute);

        }
        #endregion Screen methods

        #region Controls methods

        private void RefreshPoiList(string DBName)
        {
            // A null or empty database name leaves the current POI list in place.
            if (!String.IsNullOrEmpty(DBName))
            {
                //below bug fix. removed POI from selection in Transformation sreen by: 
                //Poi_DBSelectionChanged in base.cs class,  removed POI from selection in POI Analysis 
                this.PoiInput1Store = DBName;

                // The geometry column matches the kind of source coordinate: geographic points for
                // ETRS89ToRD2008 and RD/NAP points otherwise. SrcPanel_FilterPOI makes the same
                // choice.
                if (ActionIs.Equals("ETRS89ToRD2008"))
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput1Store);

                }
                else
                {// ActionIs = RD2008ToETRS89
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("RDNAP_POINT", this.PoiInput1Store);
                }
                PoiPanel.PointOfIntrests = this.selectedPLCP1;
            }
        }
        //Store Inputpoint in database
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // UpdateParams runs first so the feature is built from what is on screen. The datum
            // stored with the feature is the source datum of the active direction.
            UpdateParams();
            string datumid = vdObject.SourceGeoDatum;
            if(ActionIs.Equals("RD2008ToETRS89"))
            {
                   datumid = vdObject.SourceRDDatum;
            }
            
            // BP1_ToFeature(false) returns null for an invalid point, which leads to the error
            // notification.
            PcxFeature feature = this.BP1_ToFeature(false);
            if (feature is object)
            {
                StoreFeatureToDB(feature, datumid, Module.Name,
                           this.PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("RDNAP Projection", " ", "No proper input value",
                   GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        //Update inputpoint into database
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            // Same flow as SrcPanel_StorePOI, but it updates an existing record instead of adding
            // one.
            UpdateParams();
            string datumid = vdObject.SourceGeoDatum;
            if (ActionIs.Equals("RD2008ToETRS89"))
            {
                datumid = vdObject.SourceRDDatum;
            }
            PcxFeature feature = this.BP1_ToFeature(false);
            if (feature is object)
            {
                UpdateFeature(feature, datumid, Module.Name,
                           this.PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("RDNAP Projection", " ", "No proper input value",
                   GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        //Filter Inputpoints
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            string geometryColumn = (ActionIs.Equals("ETRS89ToRD2008")) ? "geo_POINT": "RDNAP_POINT";
            this.FilterFeature(this.PoiInput1Store, geometryColumn);
        }

        //copy Inputpoint
        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            // Marks the next clipboard paste as meant for the source field. The geographic and RD
            // source handlers do the same thing.
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        //copy Inputpoint
        private void SrcRDField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }
        
        //copy Outputpoint
        private void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            // Destination fields only copy. They leave PasteForPointX alone, so a later paste is
            // not routed into the output.
            CopyPastePoint(e);
        }

        //copy Outputpoint
        private void DstRDField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //keep cordinator setsettings valid during transformation
            UpdateParams();
            
            // Current field settings are saved before the selected POI replaces the source point.
            // Only the first newly selected item is used, and a change with no added items does
            // nothing.
            if (e.AddedItems.Count > 0)
            {
                // The feature is found by the item's text in the current input store and turned
                // into a point by FeatureControl using the user settings.
                FeatureControl searchPoint = new FeatureControl(KnownPOIDB.
                                                GetFeature(e.AddedItems[0].ToString(), 
                                                PoiInput1Store).FeatureGeo, UserSettings, -1);
                
                if (ActionIs.Equals("ETRS89ToRD2008"))
                {                       
                    vdObject.SourceGeoPointObject = searchPoint.Point();
                }
                else
                {//ActionIs = RD2008ToETRS89
                    vdObject.SourceRDPointObject = searchPoint.Point();
                }
                this.UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added database name is loaded.
            if (e.AddedItems.Count > 0)
            {
                this.RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Any source change invalidates the result: the destination and McSf are cleared in
            // vdObject, and then only the destination side is redrawn.
            this.CleanResult();
            this.UpdateView(true);
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // UpdateParams runs before the event so the host sees the current fields. The flag is
            // set before raising the event so that a SetDatum call from the handler targets the
            // source field.
            this.UpdateParams();
            SetDatumForPanelX = 1;
            ChangeDatum?.Invoke(this, e);            
        }

        //input in PCXfeature
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            // With template true, IsValidPoint is skipped. With template false, null is returned
            // when the active source point fails IsValidPoint. Geographic points are stored in
            // degrees and RD points in metres.
            bool isTemplate = true;
            PcxFeature feature = null;
            if (template)
            {
                if (template == isTemplate)
                {
                    if (ActionIs.Equals("ETRS89ToRD2008"))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else
            {
                if (ActionIs.Equals("ETRS89ToRD2008"))
                {
                    if (this.IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                }
                else
                {
                    if (this.IsValidPoint(vdObject.SourceRDPoint))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        feature.CreatePointFeature(vdObject.SourceRDPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            return feature;
        }

        //creating source features
        private XElement CreateFeatureSet(bool template)
        {
            // The featureset stays empty when no feature was built, and callers detect that
            // through HasElements.
            XElement featureset = new XElement("featureset");

            PcxFeature feature = this.BP1_ToFeature(template);

            if (feature is object)
            {
                featureset.Add(feature.Feature());
            }

            return featureset;
        }

        //output in PCFeature. This one is not tested
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();

            // The datum defaults to the RD destination datum and switches to the geographic
            // destination datum for RD2008ToETRS89. The feature goes into PoiInput1Store, tagged
            // with PoiSourceOpt2.
            string datumid = vdObject.DestinationRDDatum;

            if (ActionIs.Equals("RD2008ToETRS89"))
            {
                datumid = vdObject.DestinationGeoDatum;  
            }
            PcxFeature feature = BP3_ToFeature(); 
            
            if (feature is object)
            {
                 StoreFeatureToDB(feature, datumid, Module.Name,
                           this.PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("RDNAP Projection", " ", "No proper output value",
                   GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        //output in PCXFeature. This one is not tested
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            // Mirrors DstPanel_StorePOI, but updates an existing record.
            string datumid = vdObject.DestinationRDDatum;
            if (ActionIs.Equals("RD2008ToETRS89"))
            {
                datumid = vdObject.DestinationGeoDatum;
            }

            PcxFeature feature = BP3_ToFeature(); 
            if (feature is object)
            {
                UpdateFeature(feature, datumid, Module.Name,
                           this.PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("RDNAP Projection", " ", "No proper output value",
                   GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        
        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            // A value of 2 routes the host's SetDatum to DstField. Only RD2008ToETRS89 wires this
            // handler.
            SetDatumForPanelX = 2;
            ChangeDatum?.Invoke(this, e);
        }

        //output as pcx feature to set output file
        private PcxFeature BP3_ToFeature()
        {           
            // Returns null unless the active destination point passes IsValidPoint. RD output
            // becomes an rdnap feature in metres; geographic output becomes a geo feature in
            // degrees.
            PcxFeature feature = null;
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                if (this.IsValidPoint(vdObject.DestinationRDPoint))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                    feature.CreatePointFeature(vdObject.DestinationRDPoint, PcxFeature.metricUnit.m, false);
                }
            }
            else
            {//ActionIs = RD2008ToETRS89
                if (this.IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            return feature;
        }
        #endregion Controls methods
        
        #region Operational methods

        private void UpdateParams()
        {
            // Copies the fields into vdObject. Both direction names are tested explicitly, so any
            // other action leaves vdObject untouched.
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationRDPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel.Values;
            }
            else if (ActionIs.Equals("RD2008ToETRS89"))
            {
                // Exactly one of Z, NAPHeight and MSLHeight receives the panel height, chosen by
                // its reference, and the other two become NaN. A height of 2.5 with the NAP
                // reference gives Z NaN, NAPHeight 2.5 and MSLHeight NaN.
                RDCoordinate Rdpoint = SrcField.Point as RDCoordinate;
                Rdpoint.Z = RDHgtField.IsEllipsHeightReference ? RDHgtField.Hoogte : Double.NaN;
                Rdpoint.NAPHeight = RDHgtField.IsNAPHeightReference ? RDHgtField.Hoogte : Double.NaN;
                Rdpoint.MSLHeight = RDHgtField.IsMSLHeightReference ? RDHgtField.Hoogte : Double.NaN;

                vdObject.SourceRDPointObject = Rdpoint;
                vdObject.DestinationGeoPointObject = DstField.Point;
                vdObject.McSfValues = McSfPanel.Values;  
            }
        }

        private void UpdateView(bool dstOnly = false)
        {
            // Reverse of UpdateParams: pushes vdObject into the fields. With dstOnly true, only
            // the result side and McSf are redrawn, and what the user typed is left alone.
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {   
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceGeoPointObject;                   
                }                
                DstField.Point = vdObject.DestinationRDPointObject;
                RDCoordinate Rdpoint = vdObject.DestinationRDPointObject as RDCoordinate;                
                // The Status of the RD result is shown as the grid status of the destination
                // field.
                DstField.SetGridStatus(Rdpoint.Status);

                McSfPanel.Values = vdObject.McSfValues;                
            }
            else if (ActionIs.Equals("RD2008ToETRS89"))
            {
                if (!dstOnly)
                {
                    SrcField.Point = vdObject.SourceRDPointObject;

                    // The source RD array holds X, Y, ellipsoid height, NAP and MSL at indices 0
                    // to 4. The panel shows whichever value matches its current reference, and
                    // keeps its old value if no reference is set.
                    if (RDHgtField.IsEllipsHeightReference)
                    {
                        RDHgtField.Hoogte = vdObject.SourceRDPoint[2];
                    }
                    else if (RDHgtField.IsNAPHeightReference)
                    {
                        RDHgtField.Hoogte = vdObject.SourceRDPoint[3];
                    }
                    else if (RDHgtField.IsMSLHeightReference)
                    {
                        RDHgtField.Hoogte = vdObject.SourceRDPoint[4];
                    }                    
                }
                DstField.Point = vdObject.DestinationGeoPointObject;

                McSfPanel.Values = vdObject.McSfValues;
            }
        }
       
        private void CleanResult()
        {
            // Clears only the results, that is the destination point and Mc/Sf. The source point
            // and the datums stay.
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                vdObject.DestinationRDPointClean();                
            }
            else
            {
                vdObject.DestinationGeoPointClean();                
            }
            vdObject.McSfValuesClean();
        }

        private double[] GetSourcePoint()
        {
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                return vdObject.SourceGeoPoint;                
            }
            else if (ActionIs.Equals("RD2008ToETRS89"))
            {
                return vdObject.SourceRDPoint;               
            }
            // For an unknown action, three NaN values are returned instead of null, so callers can
            // still count and index the array.
            return new Double[3] { Double.NaN, Double.NaN, Double.NaN };
        }
        #endregion Operational methods

        #region Calculations

        private void VV_RDNAPprojection_StartCompute(object sender, EventArgs e)
        {
            // The fields are saved and the old result cleared before a path is chosen. The batch
            // path runs when calculations are logged, the input comes from a file or POIs are
            // exported. Otherwise the RDNAP calculator handles the two constant datums, and
            // everything else goes through the Proj4Transformation path.
            this.UpdateParams();
            this.CleanResult(); 
            this.Wait(true);

            if (UserSettings.LogCalculations || this.IsInputWithFile() || this.ExportPoi)
            {
                if (ExportPoi)
                {
                    this.CreateExportPoiSelection();
                }
                // Called with FilesToCreate left at 0.
                XElement batchcontent = this.CreateBatchContent();
                if (batchcontent.HasElements)
                {
                    ViewDataObject = vdObject;
                    
                    //Do not shorten output in a session file
                    string hidden = UserSettings.IO_format.OutGeo.noDecPosition;
                    // Geographic output precision is forced to "9" only for the duration of
                    // InvokeBatch, then the user's value is put back.
                    UserSettings.IO_format.OutGeo.noDecPosition = "9";
                    
                    InvokeBatch(batchcontent, UserSettings.IO_format);

                    UserSettings.IO_format.OutGeo.noDecPosition = hidden;
                }
                else
                {
                    this.notifyStartBatchError();
                }
            }
            else if(SelectRDNapModule())
            {
                NoLogCalculationRDNapProjection();
            }
            else
            {
                NoLogCalculation();
            }
            
            //Reset inputfilename in panel to none so not ready for a batch
            this.SrcPanel.ResetFileInputSelection(null, null);
            // Set status ready
            Wait(false);
        }

        private bool SelectRDNapModule()
        {
            bool res = false;

            // Compares the raw datum string of the geographic side, before CheckDatumID, with the
            // two constants. For ETRS89ToRD2008 that is the source datum; otherwise it is the
            // destination datum.
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {                
                res = (vdObject.SourceGeoDatum.Equals(wgs84) || vdObject.SourceGeoDatum.Equals(etrs89)) ?
                    res = true : res = false;
            }
            else
            {//ActionIs = RD2008ToETRS89               
                res = (vdObject.DestinationGeoDatum.Equals(wgs84) || vdObject.DestinationGeoDatum.Equals(etrs89)) ?
                    res = true : res = false;
            }

            return res;
        }

        private void NoLogCalculationRDNapProjection()
        {
            // Calls the RDNAP calculator with string arguments and parses the list of strings it
            // returns. A result counts only when the list has exactly 14 entries (to RD) or 11
            // entries (to geographic). Anything else ends in the error notification, including an
            // empty list left by an unrecognised datum.
            bool calculated = false;
            double[] SourcePoint = this.GetSourcePoint();

            RDNapProjection.RDNapProjection proxyRDNAPproj = new RDNapProjection.RDNapProjection();
            NumberFormatInfo decForRDNap = new NumberFormatInfo();
            // The dot is the default separator. It is switched to a comma only when the first
            // value parsed below contains a comma.
            decForRDNap.NumberDecimalSeparator = ".";
           
            if (ActionIs.Equals("ETRS89ToRD2008"))
            {
                // At least three elements are required. The first two geographic values are passed
                // in swapped order, followed by the height, each formatted by ToString with the
                // current culture.
                if (SourcePoint.Count() > 2)
                {
                    //Inputdatum
                    string datum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);

                    //Calculate
                    List<string> result = new List<string>();
                    // The datum is resolved through CheckDatumID first. If it matches neither
                    // constant, result stays empty and the count check below fails.
                    if (datum.Equals(wgs84))
                    {
                       result = proxyRDNAPproj.FromWGS84ToRDNap(SourcePoint[1].ToString(), SourcePoint[0].ToString(), SourcePoint[2].ToString());
                    }
                    else if (datum.Equals(etrs89))
                    {
                        result = proxyRDNAPproj.FromETRS89ToRDNap(SourcePoint[1].ToString(), SourcePoint[0].ToString(), SourcePoint[2].ToString());
                    }

                    //Output for Result
                    if (result.Count() == 14)
                    {
                        //Androide and IOS use comma as decimal separator. Microsoft OS uses dot, we assume.
                        if (result[7].Contains(","))
                        {
                            decForRDNap.NumberDecimalSeparator = ",";
                        }
                        // List layout used here: 6 ellipsoid height, 7 X, 8 Y, 9 NAP, 10 MSL, 11
                        // status, 12 Mc, 13 Sf. A NAP or MSL entry containing NaN becomes
                        // Double.NaN instead of being parsed.
                        RDCoordinate resultRDpoint = new RDCoordinate();
                        resultRDpoint.RDDatum = vdObject.DestinationRDDatum;
                        resultRDpoint.X = Convert.ToDouble(result[7], decForRDNap);
                        resultRDpoint.Y = Convert.ToDouble(result[8], decForRDNap);
                        resultRDpoint.Z = Convert.ToDouble(result[6], decForRDNap);
                        resultRDpoint.NAPHeight = (result[9].Contains("NaN")) ? Double.NaN : Convert.ToDouble(result[9], decForRDNap);
                        resultRDpoint.MSLHeight = (result[10].Contains("NaN")) ? Double.NaN : Convert.ToDouble(result[10], decForRDNap);
                        resultRDpoint.Status = Convert.ToDouble(result[11], decForRDNap);
                        vdObject.DestinationRDPointObject = resultRDpoint;

                        vdObject.McSfValues.Mc = Convert.ToDouble(result[12], decForRDNap);
                        vdObject.McSfValues.Sf = Convert.ToDouble(result[13], decForRDNap);

                        calculated = true;
                    }

                }
            }
            else if (ActionIs.Equals("RD2008ToETRS89"))
            {
                // Only arrays longer than three elements are processed. Index 3 holds the NAP
                // height and index 4 the MSL height.
                if (SourcePoint.Count() > 3)
                {
                    // The calculator receives a single height: NAP if present, else MSL, else the
                    // ellipsoid height. Double.Equals treats NaN as equal to NaN, unlike ==, so
                    // these tests detect missing values. For [x, y, 43.2, NaN, 0.5] the height
                    // passed is 0.5.
                    List<string> result = new List<string>();
                    
                    //Destination DATUM
                    string datumDestination = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                    //Duplicate from screen as RDNAP calculator will calculate both
                    double helpNAPorMSLHeight = SourcePoint[3].Equals(Double.NaN) ? (SourcePoint[4].Equals(Double.NaN) ? SourcePoint[2] : SourcePoint[4]) : SourcePoint[3];

                    if (datumDestination.Equals(wgs84))
                    {
                        result = proxyRDNAPproj.FromRDNapToWGS84(SourcePoint[0].ToString(), SourcePoint[1].ToString(), helpNAPorMSLHeight.ToString());
                    }
                    else if (datumDestination.Equals(etrs89))
                    {
                        result = proxyRDNAPproj.FromRDNapToETRS89(SourcePoint[0].ToString(), SourcePoint[1].ToString(), helpNAPorMSLHeight.ToString());
                    }

                    if (result.Count() == 11)
                    {
                        //Androide and IOS use comma as decimal separator. Microsoft OS uses dot, we assume.
                        if (result[8].Contains(","))
                        {
                            decForRDNap.NumberDecimalSeparator = ",";
                        }
                        // Layout here: index 6 is the height; 7 and 8 are the geographic values,
                        // stored swapped into indices 1 and 0; 9 is Mc and 10 is Sf.
                        double[] resultGeoPoint = new double[3];       
                        resultGeoPoint[0] = Convert.ToDouble(result[8], decForRDNap);
                        resultGeoPoint[1] = Convert.ToDouble(result[7], decForRDNap);
                        resultGeoPoint[2] = Convert.ToDouble(result[6], decForRDNap);
                        vdObject.DestinationGeoPoint = resultGeoPoint;

                        vdObject.McSfValues.Mc = Convert.ToDouble(result[9], decForRDNap);
                        vdObject.McSfValues.Sf = Convert.ToDouble(result[10], decForRDNap);

                        calculated = true;
                    }

            }
            }           

            // Only a parsed result redraws the destination; every other outcome gives the same
            // error message.
            if (calculated)
            {
                this.UpdateView(true);
            }
            else
            {
                this.notify("RDNAP Projection", " ", "No proper input value",
                            GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        private void NoLogCalculation()
        {           
            // General path for all other datums. It builds Proj4 CRS strings through
            // TransformationParameters, transforms the point, and applies grid-service
            // corrections. Nothing is calculated when the source point fails IsValidPoint or
            // either datum resolves to an empty identifier.
            bool calculated = false;
            double[] SourcePoint = this.GetSourcePoint();

            if (this.IsValidPoint(SourcePoint))
            {
                Proj4Transformation.Proj4Transformation proxyPCTrans = new Proj4Transformation.Proj4Transformation();
                TransformationParameters.TransformationParameters transPara = new TransformationParameters.TransformationParameters();
                GridService.GridService proxyGS = new GridService.GridService();
                PCTransGeodetic.PCTransGeodetic proxyTransGeo = new PCTransGeodetic.PCTransGeodetic();

                //geoCRS to ETRS89 geographic
                string[] args = new string[] { };
                // The ETRS89 geographic CRS is built once and serves as the intermediate system in
                // both directions.
                string CRStoETRS89Geo = transPara.CRSPCTrans(etrs89, "longlat", args);
                string sourceCRS = string.Empty;
                string destinationCRS = string.Empty;

                if (ActionIs.Equals("ETRS89ToRD2008"))
                {
                    string SourceDatumId = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string DestinationDatumId = cdRepository.CheckDatumID(vdObject.DestinationRDDatum);

                    if (SourceDatumId.Length > 0 && DestinationDatumId.Length > 0)
                    {
                        //Source ETRS89 Geo Point
                        args = new string[] { };
                        sourceCRS = transPara.CRSPCTrans(SourceDatumId, "longlat", args);

                        // Destination rd point
                        args = vdObject.RDProjectionParamsForCRS_sa();
                        // The RD CRS takes vdObject's projection parameters as extra arguments;
                        // the geographic CRS takes none.
                        destinationCRS = transPara.CRSPCTrans(DestinationDatumId, "rdnap", args);
                        if (sourceCRS is object & destinationCRS is object)
                        {
                            // The source is transformed twice: once to a raw RD point for the grid
                            // correction, and once to ETRS89 geographic so NAP and MSL heights can
                            // be looked up at that position.
                            double[] RawRDpoint = proxyPCTrans.Transform(sourceCRS, SourcePoint, destinationCRS);
                            double[] EtrsGeoPoint = proxyPCTrans.Transform(sourceCRS, SourcePoint, CRStoETRS89Geo);

                            vdObject.DestinationRDPointObject = GridCorrectionETRS89ToRD2008(proxyGS, RawRDpoint, EtrsGeoPoint);

                            // Mc uses the source geographic point with its first two values
                            // swapped. Sf uses the grid-corrected RD X and Y.
                            vdObject.McSfValues.Mc = proxyTransGeo.ConvergenceRD(SourcePoint[1], SourcePoint[0], false);
                            vdObject.McSfValues.Sf = proxyTransGeo.ScaleFactorRD(vdObject.DestinationRDPoint[0], vdObject.DestinationRDPoint[1]);

                            calculated = true;
                        }
                    }
                }
                else if (ActionIs.Equals("RD2008ToETRS89"))
                {
                    string SourceDatumId = cdRepository.CheckDatumID(vdObject.SourceRDDatum);
                    string DestinationDatumId = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                    if (SourceDatumId.Length > 0 && DestinationDatumId.Length > 0)
                    {
                        //Source rd point   
                        args = vdObject.RDProjectionParamsForCRS_sa();
                        sourceCRS = transPara.CRSPCTrans(SourceDatumId, "rdnap", args);

                        //Destination ETRS89 Geo Point
                        args = new string[] { };
                        destinationCRS = transPara.CRSPCTrans(DestinationDatumId, "longlat", args);
                        if (sourceCRS is object & destinationCRS is object)
                        {
                            // The grid service converts the RD source directly to ETRS89
                            // geographic. That point then goes through Proj4Transformation to give
                            // the raw ETRS89 position used for the height lookups.
                            double[] EtrsGeoPoint = proxyGS.GridCorrectedRDToEtrsGeo(SourcePoint);
                            double[] RawETRS89Geo = proxyPCTrans.Transform(sourceCRS, EtrsGeoPoint, CRStoETRS89Geo);

                            //Grid correction. We already have the GridCorrectedRDToEtrsGeo.
                            double helpGeoNLHeight = Double.NaN;
                            double helpGeoUKHeight = Double.NaN;

                            // The NAP height is turned back into an ellipsoid height by inverting
                            // the formula in GridCorrectionETRS89ToRD2008: NAP 2.0088 with
                            // correction 43.0 gives 2.0088 + 43.0 - 0.0088 = 45.0. This is applied
                            // only when the flag at index 1 equals 1.
                            if (!Double.IsNaN(SourcePoint[3]))
                            {
                                double[] correction = proxyGS.GetNLGeo2004(RawETRS89Geo);
                                if (correction[1] == 1)
                                {
                                    helpGeoNLHeight = SourcePoint[3] + correction[0] - 0.0088;
                                }
                            }
                            if (!Double.IsNaN(SourcePoint[4]))
                            {
                                // For MSL the flag sits at index 3, and the height is MSL plus
                                // correction[0].
                                double[] correction = proxyGS.GetNZ97Geo(RawETRS89Geo);
                                if (correction[3] == 1)
                                {
                                    helpGeoUKHeight = SourcePoint[4] + correction[0];
                                }
                            }

                            // A NAP-derived height takes priority over an MSL-derived one. If
                            // neither applies, the height from the Proj4 step is kept.
                            if (!Double.IsNaN(helpGeoNLHeight))
                            {
                                RawETRS89Geo[2] = helpGeoNLHeight;
                            }
                            else if (!Double.IsNaN(helpGeoUKHeight))
                            {
                                RawETRS89Geo[2] = helpGeoUKHeight;
                            }

                            //Transform again to ETRS89
                            double[] destinationGeoPoint = proxyPCTrans.Transform(CRStoETRS89Geo, RawETRS89Geo, destinationCRS);
                            // The corrected ETRS89 point is transformed into the chosen
                            // destination datum before it is stored.
                            vdObject.DestinationGeoPoint = destinationGeoPoint;

                            //MCSF
                            vdObject.McSfValues.Mc = proxyTransGeo.ConvergenceRD(destinationGeoPoint[1], destinationGeoPoint[0], false);
                            // Mc comes from the destination point with its first two values
                            // swapped. Sf comes from the grid service's ETRS89 point.
                            vdObject.McSfValues.Sf = proxyTransGeo.ScaleFactorRD(EtrsGeoPoint[0], EtrsGeoPoint[1]);

                            calculated = true;
                        }
                    }
                }                
            }       

            if (calculated)
            {
                this.UpdateView(true);
            }
            else
            {
                this.notify("RDNAP Projection", " ", "No proper input value", 
                            GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        //try like basefunction to prevent errors in cilculation because of: 
        //filling up source with only x and double.Nan, 
        //filling up source with only Y and double.Nan, 
        //filling up source with X, Y, height and double.Nan, 
        private RDCoordinate resultRDnap(string datum, double coordinateX, double coordinateY, double coordinateZ, double status, double NAP, double MSL)
        {
            // The parameter order differs from the array layout: callers pass status before NAP
            // and MSL, as SetBatchResult does with indices 5, 3 and 4.
            return new RDCoordinate { RDDatum = datum, X = coordinateX, Y = coordinateY, Z = coordinateZ, Status = status, NAPHeight = NAP, MSLHeight = MSL };
        }

        //creating logfiles. for now only for ETRS89Geogr->RDNap18 && RDNAP18->ETRS89.
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            // The defaults describe geographic output and are overwritten per direction. In
            // ETRS89ToRD2008, step 1 carries the features from the source datum to RD, and step 2
            // pairs the source datum with ETRS89 geographic without features. In RD2008ToETRS89,
            // step 1 goes from RD to ETRS89 geographic with the features, and step 2 from there to
            // the destination datum.
            PcxFeature.SpecialType targetType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;

            //CRS
            PcxFeature CRSSourceFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature CRSDestinationFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement Step1 = null;
            XElement Step2 = null;

            bool UsedDStransform = false;

            // With file input a template feature is requested, so the on-screen point is not
            // validated when the points come from a file.
            XElement sourceFeaturesBatch = this.CreateFeatureSet(this.IsInputWithFile());
            
            if (sourceFeaturesBatch.HasElements)
            {
                PcxFeature CRSEtrsGeogrFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                CRSEtrsGeogrFeature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(etrs89), "PCTrans");

                if (ActionIs.Equals("ETRS89ToRD2008"))
                {
                    string SourceDatumId = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string DestinationDatumId = cdRepository.CheckDatumID(vdObject.DestinationRDDatum);

                    if (SourceDatumId.Length > 0 && DestinationDatumId.Length > 0)
                    {
                        CRSSourceFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        CRSSourceFeature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(SourceDatumId), "PCTrans");

                        CRSDestinationFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        CRSDestinationFeature.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(DestinationDatumId), "PCTrans");
                        // Only the RD CRS carries vdObject's projection parameters.
                        CRSDestinationFeature.AddProj4ParamsToCRS(vdObject.RDProjectionParamsForCRS());

                        Step1 = this.CreateStep(CRSSourceFeature, CRSDestinationFeature, sourceFeaturesBatch, FilesToCreate);
                        Step2 = this.CreateStep(CRSSourceFeature, CRSEtrsGeogrFeature, null, FilesToCreate);

                        targetType = PcxFeature.SpecialType.rdnap;
                        targetUnit = PcxFeature.metricUnit.m;

                        UsedDStransform = true;
                    }                    
                }
                else if (ActionIs.Equals("RD2008ToETRS89"))
                {
                    string SourceDatumId = cdRepository.CheckDatumID(vdObject.SourceRDDatum);
                    string DestinationDatumId = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                    if (SourceDatumId.Length > 0 && DestinationDatumId.Length > 0)
                    {   
                        CRSSourceFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        CRSSourceFeature.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(SourceDatumId), "PCTrans");
                        CRSSourceFeature.AddProj4ParamsToCRS(vdObject.RDProjectionParamsForCRS());

                        CRSDestinationFeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        CRSDestinationFeature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(DestinationDatumId), "PCTrans");

                        Step1 = this.CreateStep(CRSSourceFeature, CRSEtrsGeogrFeature, sourceFeaturesBatch, FilesToCreate);
                        Step2 = this.CreateStep(CRSEtrsGeogrFeature, CRSDestinationFeature, null, FilesToCreate);

                        targetType = PcxFeature.SpecialType.geo;
                        targetUnit = PcxFeature.metricUnit.deg;

                        UsedDStransform = true;
                    }  
                }
                
            }

            // When the datums do not resolve, UsedDStransform stays false and the plain feature
            // set is returned instead of a step-based batch input.
            if (UsedDStransform)
            {
                XElement batchflags = new XElement("batchflags");
                // createFiles carries FilesToCreate, and trxCode carries the module id. targetType
                // and targetUnit describe the final output: rdnap in metres or geo in degrees.
                batchflags.Add(
                            new XElement("createFiles", FilesToCreate), //logContent, logfilesContent and resultfilesContent
                            new XElement("trxCode", Module.Id),
                            new XElement("targetType", targetType),
                            new XElement("targetUnit", targetUnit));

                return SetBatchInput(Step1, Step2, batchflags, Module.Name, null);
            }
                    
            return sourceFeaturesBatch;
        }

        //Performing grid correction D in ETRS89->RD
        private RDCoordinate GridCorrectionETRS89ToRD2008(GridService.GridService proxyGS, double[] RawRDpoint, double[] EtrsGeoPoint)
        {
            RDCoordinate resultRDpoint = new RDCoordinate();

            // GetRDXY returns X, Y, Z and a status at indices 0 to 3. These are copied into a new
            // RDCoordinate that carries the destination RD datum.
            double[] rd_point = proxyGS.GetRDXY(RawRDpoint, true);

            resultRDpoint.RDDatum = vdObject.DestinationRDDatum;
            resultRDpoint.X = rd_point[0];
            resultRDpoint.Y = rd_point[1];
            resultRDpoint.Z = rd_point[2];
            resultRDpoint.Status = rd_point[3];

            // A missing ellipsoid height counts as 0 for both the NAP and the MSL derivation.
            double ellpsHgt = (Double.IsNaN(EtrsGeoPoint[2])) ? .0 : EtrsGeoPoint[2];
            //get NAP height from GeoPoint
            double[] NAPren = proxyGS.GetNLGeo2004(EtrsGeoPoint);
            // NAP is derived only when the lookup flag at index 1 is 1. An ellipsoid height of
            // 45.0 with correction 43.0 gives 45.0 - 43.0 + 0.0088 = 2.0088.
            if (NAPren[1] == 1)
            { resultRDpoint.NAPHeight = ellpsHgt - NAPren[0] + 0.0088; }
            else
            { resultRDpoint.NAPHeight = Double.NaN; }
            // The lookup flags are added into Status by decimal place: NAPren[1] times 10, and
            // below MSLren[3] times 100. A grid status of 1 with both lookups returning 1 gives 1
            // + 10 + 100 = 111.
            resultRDpoint.Status += NAPren[1] * 10;

            //get MSL height from GeoPoint
            double[] MSLren = proxyGS.GetNZ97Geo(EtrsGeoPoint);
            // The MSL flag sits at index 3 of this lookup, unlike index 1 for NAP.
            if (MSLren[3] == 1)
            { resultRDpoint.MSLHeight = ellpsHgt - MSLren[0]; }
            else
            { resultRDpoint.MSLHeight = Double.NaN; }
            resultRDpoint.Status += MSLren[3] * 100;

            return resultRDpoint;
        }

        #endregion Calculations

    }
}
