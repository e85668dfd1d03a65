/*
 * Runs a two-way UTM/transverse Mercator projection screen, converting geographic points to UTM or
 * UTM points to geographic, depending on the module acronym held in ActionIs. The view has three
 * panels: source input, projection parameters and result. It keeps all state in the shared
 * vdObject data object. UpdateParams copies the controls into vdObject, UpdateView copies vdObject
 * back into the controls, and CleanResult clears the result before each recomputation. A compute
 * request either projects the point directly with PROJ strings and fills the meridian convergence
 * and scale factor, or builds an XML batch that is handed to the base screen's batch runner; the
 * batch result later comes back through SetBatchResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq; //for query
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq; // for Linq to XML

using GeneralUserControls.NotificationCentre;

using GeneralControls;

using PCXLibrary;
using PCXLibrary.POI;
using PCXUserControls;
using PCXDataLayer;
using FeatureXML;
using PCXFeature;

using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// VV_UTMprojection
    /// View and control for the Modules/UTMprojection
    /// </summary>
    public partial class VV_UTMprojection : BaseScreen
    {
        #region variables
        /// <summary>
        /// The three column panels: bp1 holds the source input, bp2 the UTM/TM switch and
        /// projection parameters, and bp3 the result. They are built in InitializeScreen and
        /// rendered only once the control is loaded.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        /// <summary>
        /// Menu, known-point list and coordinate field of the source panel. SrcField is a
        /// geographic field in GeoToUTM and a UTM field in UTMToGeo, so handlers cast its Point to
        /// the matching type.
        /// </summary>
        private PCXUserControls.MenuPanel SrcPanel;
        private PCXUserControls.KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        /// <summary>
        /// Created only in UTMToGeo and null in GeoToUTM. Code shared by both modes therefore
        /// checks it for null, while code reached only in UTMToGeo uses it directly.
        /// </summary>
        private ZoneCMPanel UtmZonePanel;
        /// <summary>
        /// Left position means UTM: zone-derived parameters with a read-only projection panel.
        /// Right position means TM: the parameters can be edited freely.
        /// </summary>
        private PCXUserControls.BaseSwitch U_TMswitch;
        private PCXUserControls.BaseProjectionPanel UTMProjectionParameters;

        private PCXUserControls.MenuPanel DstPanel;
        private Coordinator DstField;
        /// <summary>
        /// Shows the meridian convergence and scale factor. It sits in the source panel for
        /// UTMToGeo and in the result panel for GeoToUTM.
        /// </summary>
        private MCSFpanel McSfPanel;

        /// <summary>
        /// The single model shared by every handler. It is read by UpdateView and the compute
        /// paths, and written by UpdateParams, the change handlers and batch results.
        /// </summary>
        private PCXModules.ModuleData.vdUTMprojection vdObject;
        /// <summary>
        /// Records which panel last asked for a new datum: 1 for source, 2 for result. SetDatum
        /// routes the answer by this value, and the initial 0 routes to the result panel.
        /// </summary>
        private int SetDatumForPanelX;

        private PCXLibrary.module Module;
        /// <summary>
        /// The module acronym at index 0. Only "GeoToUTM" and "UTMToGeo" have branches here, and
        /// almost every method switches on it.
        /// </summary>
        private string ActionIs;

        /// <summary>
        /// Raised when either coordinate field asks for a datum change. The host is expected to
        /// answer by calling SetDatum with the chosen ID.
        /// </summary>
        public event EventHandler ChangeDatum;

        #endregion
        #region Constructor

        public VV_UTMprojection(ModuleData.vdUTMprojection VD, module moduleInfo, InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint, UTMCoordinate CBUTMPoint)
            : base()
        {
            // The XAML components must exist before InitializeScreen adds panels to them. vdObject
            // and the repositories must be set first because InitializeScreen reads them.
            InitializeComponent();
            vdObject = VD;
            this.PCTransDataLayer = pdl;
            this.UserSettings = userPrefs;
            this.cdRepository = CDRepository;
            this.KnownPOIDB = PoiDBs;
            this.Module = moduleInfo;
            // Fixes the conversion direction for the life of the view. It is read before
            // InitializeScreen builds mode-specific controls.
            this.ActionIs = this.Module.Acronym(0);
            InitializeScreen(CBGeoPoint, CBUTMPoint);
            // Rendering waits for Loaded because the panels need the file selections, which are
            // set to null during initialization.
            this.Loaded += new RoutedEventHandler(VV_UTMprojection_Loaded);
        }


        /// <summary>
        /// Set the point from the clipboard in the active control
        /// </summary>
        /// <param name="PointFromCB">point from the clipboard</param>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // Sets the field first so vdObject can be filled from the control's Point. The old
            // result is cleared because it no longer matches the new input.
            this.SrcField.Point = PointFromCB;
            CleanResult();
            switch (this.ActionIs)
            {
                case "GeoToUTM":
                    this.vdObject.SourceGeoPointObject = this.SrcField.Point;
                    // Cast with as: the caller must pass a GeoCoordinate in this mode, since gp1
                    // is dereferenced without a null check. A negative latitude selects the
                    // southern hemisphere parameters.
                    GeoCoordinate gp1 = PointFromCB as GeoCoordinate;
                    this.vdObject.ChangeHemisphere((gp1.GeoLat < 0));
                    break;
                case "UTMToGeo":
                    this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                    // Builds the UTM parameter array. Index 0 stays 0.0, index 1 takes the point's
                    // central meridian, and index 2 is 10.0 for hemisphere "S" (any case) and 0.0
                    // otherwise. For example, CM 9 with Hem "s" gives {0, 9, 10}.
                    double[] up1 = new double[3];
                    UTMCoordinate up2 = PointFromCB as UTMCoordinate;
                    up1[1] = up2.CM;
                    up1[2] = up2.Hem.ToUpper().CompareTo("S") == 0 ? 10.0 : 0.0;
                    this.vdObject.SetUTMparameters(up1);
                    // Keeps the zone/CM selector in step with the pasted point, so a later
                    // UpdateParams reads back the same central meridian.
                    this.UtmZonePanel.setZoneCMPanelData(up2.CM);
                    break;
            }
            // Full refresh, including the source field and projection panel, because both
            // hemisphere and zone may have changed.
            UpdateView();
        }

        /// <summary>
        /// set a new projection datum, by instance from the view of another module
        /// </summary>
        /// <param name="datumID">ID of the datum that is selected</param>
        public override void SetDatum(string datumID)
        {
            // Wraps the datum ID as a datum change event and replays it through the same handler a
            // user edit would use. Both handlers clear the result and store the datum in the right
            // vdObject property for the current mode.
            ChangedDataType cdt = new ChangedDataType();
            cdt.type = ChangedDataType.cdt.datum;
            cdt.NewListItem = datumID;
            if (this.SetDatumForPanelX == 1)
            {
                this.SrcField_DataChanged(this, cdt);
            }
            else
            {
                this.DstField_DataChanged(this, cdt);
            }
        }
        /// <summary>
        /// set a new list based on the selected datum, raised from POIpanel
        /// </summary>
        /// <param name="DBName">The selected datum form de DBnames list</param>
        /// <param name="changed">change the screen on a datumchange</param>
        public override void RefreshPOIList(String DBName, bool changed)
        {
           // Only the database name is used; the changed flag has no effect here.
           this.RefreshPoiList(DBName);
        }

        /// <summary>
        /// set a new vdobject to the screen after batchprocessing
        /// </summary>
        /// <param name="batchResult">the result from batch process in xml-batchresult</param>
        public override void SetBatchResult(string batchResultXml)
        {
            try
            {
                // The batch result XML is parsed here; any exception from parsing or from reading
                // features is caught below and shown as an error notification.
                batchResult batch = new batchResult(batchResultXml);
                if (!batch.IsError())
                {
                    if (batch.IsFeature())
                    {
                        string msg = string.Empty;
                        if (batch.HasOneFeature())
                        {
                            // Each feature set is scanned, but featureNumber limits it to the
                            // first feature element of each set. With several sets, a later one
                            // overwrites the destination point written by an earlier one.
                            foreach (XElement feature in batch.featureSet())
                            {
                                int featureNumber = 0;
                                var features = from f in feature.Elements("feature") select f;
                                foreach (var item in features)
                                {
                                    if (featureNumber == 0) //only one feature is expected
                                    {
                                        // The point built from the feature is turned into a
                                        // coordinate array and stored as the destination of the
                                        // current mode.
                                        FeatureXML.Entiteiten.Point gp = new FeatureXML.Entiteiten.Point(batch.pointA(item), batch.special(item));
                                        double[] dp = gp.PointInArray();
                                        if (this.ActionIs.Equals("GeoToUTM"))
                                        {
                                            // Replaces index 2 of the result with 1.0 when the
                                            // source latitude (index 1) is negative, matching what
                                            // NoLogCalculation writes for a direct computation.
                                            // For example, latitude -33.9 gives 1.0 and latitude
                                            // 52.1 gives 0.0.
                                            dp[2] = this.vdObject.SourceGeoPoint[1] < 0 ? 1.0 : 0.0; // planes
                                            this.vdObject.DestinationUTMPoint = dp;
                                        }
                                        else
                                        {
                                            this.vdObject.DestinationGeoPoint = dp;
                                        }
                                        
                                        featureNumber++;
                                    }
                                }
                            }
                            // A single-feature batch is the logged form of an on-screen
                            // computation, so its result is shown. Multi-feature batches only
                            // report completion.
                            msg = "Action Logged in session file.";
                        }
                        else
                        {
                            msg = "Batch process done.";
                        }
                        // Only the result side is redrawn, so the source the user entered stays as
                        // it is.
                        UpdateView(true);
                        notify("Batch", "", msg, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A non-feature result can report a batch file, a feature file or both,
                        // and each gets its own notification.
                        if (batch.IsBatchFile())
                        {
                            notify("Batch", batch.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }
                        if (batch.IsFeatureFile())
                        {
                            notify("Batch", batch.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    this.notify("Batch", batch.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                this.notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Return the selected in- output for saving to the library
        /// </summary>
        public override void GetViewDataObject()
        {
            // Syncs the controls into vdObject before handing it out; otherwise unsaved edits
            // would be missing from the stored object.
            UpdateParams();
            ViewDataObject = vdObject;
        }

        /// <summary>
        /// Return the selected data format
        /// </summary>
        /// <returns>data format</returns>
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            // The I/O format lives in the shared user settings, so a change here affects other
            // screens that read the same settings.
            return this.UserSettings.IO_format;
        }

        /// <summary>
        /// Overwrites the old data format
        /// </summary>
        /// <param name="DF">data format</param>
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            this.UserSettings.IO_format = DF;
        }
        /// <summary>
        /// return the actual inputschema of the screen
        /// </summary>
        /// <param name="template">template is true for the default inputschema without point</param>
        public override void GetModuleInputSchema(bool template)
        {
            // With template true the feature set holds the source feature without checking its
            // validity. Otherwise it is empty when the source point is invalid.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate is written into the batch flags as createFiles. An empty batch content
        /// means no valid input or unresolved datums, and produces the start error notification
        /// instead of a batch.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement DataList = CreateBatchContent(FilesToCreate);
            if (DataList.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(DataList, this.UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }
        #endregion
        #region Initialization
        /// <summary>
        /// render the total screen after initialization
        /// </summary>
        private void VV_UTMprojection_Loaded(object sender, RoutedEventArgs e)
        {
            // Panels 1 and 3 receive the current input and output file selections. Panel 2 has no
            // file menu.
            bp1.RenderPanel(this.FileWithInputData, this.FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(this.FileWithInputData, this.FileForOutputData);
        }

        /// <summary>
        /// initialize the total screen
        /// </summary>
        /// <param name="CBGeoPoint">a point from clipboard of the type geopoint</param>
        /// <param name="CBUTMPoint">a point from clipboard of the type UTMpoint</param>
        private void InitializeScreen(GeoCoordinate CBGeoPoint, UTMCoordinate CBUTMPoint)
        {
            // Clears any file selections so rendering starts without file input or output.
            this.FileWithInputData = null;
            this.FileForOutputData = null;

            // define first panel
            bool IsPoi = KnownPOIDB.DBNames().Count() > 0;
            // The source menu's POI options depend on whether any POI database exists and whether
            // the user may write to the active store.
            bool IsOpen = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, this.UserSettings.User);
            SrcPanel = new MenuPanel(IsPoi, IsOpen);
            this.SrcPanel.SetDefaultBP1();
            // -1 signals that no batch data is present; otherwise the batch data's type number
            // selects the read-file option.
            int BatchInputType = BatchData == null ? -1 : BatchData.GetTypeNr();
            this.SrcPanel.AddReadFile(BatchInputType, 3);

            this.SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            this.SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            this.SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);

            this.SrcPanel.ReadFlatFile += new EventHandler(this.SetInputFlatFile);
            this.SrcPanel.ReadXmlFile += new EventHandler(this.SetInputXmlFile);

            // The POI list is only added to panel 1 further down when IsPoi is true, but it is
            // always created because RefreshPoiList writes to it.
            this.PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");

            this.PoiPanel.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            this.PoiPanel.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);

            this.McSfPanel = new MCSFpanel();
            // Convergence and scale factor are shown with accuracy "6".
            this.McSfPanel.SetAccuracy("6");

            ActionHeader = this.Module.Name;
            // define second panel Panels
            if (this.ActionIs.Equals("GeoToUTM"))
            {
                // input
                if (string.IsNullOrEmpty(this.vdObject.SourceGeoDatum))
                {
                    this.vdObject.SourceGeoDatum = this.UserSettings.SrcDatum;
                }
                if (string.IsNullOrEmpty(this.vdObject.DestinationUTMDatum))
                {
                    this.vdObject.DestinationUTMDatum = this.UserSettings.DstDatum;
                }

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = CoordinateType.geo;


                this.SrcField.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
                this.SrcField.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
                this.SrcField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
                // Height input is disabled in both modes; the projection works on the horizontal
                // position only.
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                // Pasting is offered only when the clipboard held a point of the matching type.
                this.SrcField.SetPaste(CBGeoPoint == null ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);
                //Datum changes
                this.SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);


                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.utm;
                DstField.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
                DstField.EnableHeight = false;
                // The result field is output only. EnableCM lets it show the central meridian that
                // UpdateView writes from the projection parameters.
                DstField.EnableInput = false;
                DstField.EnableCM = true;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstUTMField_CBpointAction);

                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                //PCTrans resolution
                SettingsTabToUse = 9;
            }
            else if (this.ActionIs.Equals("UTMToGeo"))
            {
                // input
                if (string.IsNullOrEmpty(this.vdObject.SourceUTMDatum))
                {
                    this.vdObject.SourceUTMDatum = this.UserSettings.SrcDatum;
                }
                if (string.IsNullOrEmpty(this.vdObject.DestinationGeoDatum))
                {
                    this.vdObject.DestinationGeoDatum = this.UserSettings.DstDatum;
                }

                this.SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = CoordinateType.utm;
                SrcField.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.EnableCM = false;
                this.SrcField.SetPaste(CBUTMPoint == null ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcUTMField_CBpointAction);
                //Datum changes
                this.SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

                // The zone selector is filled and then set from the zone/CM info stored in
                // vdObject, so a reopened item shows its earlier zone.
                this.UtmZonePanel = new ZoneCMPanel(false);
                this.UtmZonePanel.ZoneList(30, 32);
                this.UtmZonePanel.setZoneCMPaneldata(this.vdObject.zoneCMInfo);
                this.UtmZonePanel.Activate(true);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = CoordinateType.geo;

                DstField.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
                DstField.EnableHeight = false;
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);

                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                //PCTrans resolution
                SettingsTabToUse = 6;
            }

            bp1 = new BasePanel1(this.SrcPanel);
            // The POI list comes before the coordinate field, and in UTMToGeo the zone selector
            // and convergence/scale panel follow the field.
            if (IsPoi)
            {
                bp1.AddPanelElement(this.PoiPanel);
            }
            bp1.AddPanelElement(SrcField);
            if (this.ActionIs.Equals("UTMToGeo"))
            {
                bp1.AddPanelElement(UtmZonePanel);
                bp1.AddPanelElement(McSfPanel);
            }
         
            // define second panel Panels
            this.U_TMswitch = new BaseSwitch();
            // Ten units of bottom margin separate the switch from the parameter panel below it.
            this.U_TMswitch.Margin = new Thickness(0.0, 0.0, 0.0, 10.0);
            this.U_TMswitch.LeftText = "UTM";
            this.U_TMswitch.RightText = "TM";
            this.U_TMswitch.SwitchSwitched += new EventHandler(U_TMswitch_SwitchSwitched);

            this.UTMProjectionParameters = new BaseProjectionPanel();
            this.UTMProjectionParameters.TypeOfProjection = BaseProjectionPanel.ProjectionType.Utm;
            this.UTMProjectionParameters.SetAccurayGeofields(this.UserSettings.GeoCoord, this.UserSettings.Height);
            this.UTMProjectionParameters.SetAccuracyUTM(this.UserSettings.CartCoord);
            this.UTMProjectionParameters.SetAccuracyScaleFactor("4");
            this.UTMProjectionParameters.SetAccuracyScale("0");
            // The parameter panel starts read-only, matching the switch's UTM position. It becomes
            // editable only when the switch moves to TM.
            this.UTMProjectionParameters.Activate(false);
            this.UTMProjectionParameters.UtmPanelMode = true;



            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(U_TMswitch);
            bp2.AddPanelElement(UTMProjectionParameters);

            // Third Panel
            // result
            this.DstPanel = new MenuPanel(IsPoi, IsOpen);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // The output-file button is shown only when the batch data reports an output file.
            bool NeedsDataFileButton = BatchData == null ? false : BatchData.HasOutputfile();
            DstPanel.AddStoreFile(NeedsDataFileButton);
            DstPanel.AddPOIExportFile();

            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);

            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);

            

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            // In GeoToUTM the convergence/scale panel belongs to the result column. In UTMToGeo it
            // was already placed in the source column.
            if (this.ActionIs.Equals("GeoToUTM"))
            {
                bp3.AddPanelElement(McSfPanel);
            }

            // Loads the active POI store's list and fills every control from vdObject before any
            // change handler is attached.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            // These handlers are attached after the first UpdateView, so change events raised
            // while the fields are first filled reach no handler here.
            this.SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            this.UTMProjectionParameters.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(UTMProjectionParameters_DataChanged);

            this.AddPanel1Control = bp1;
            this.AddPanel2Control = bp2;
            this.AddPanel3Control = bp3;

            this.StartCompute += new EventHandler(VV_UTMprojection_StartCompute);


            // The zone event is wired only in UTMToGeo because UtmZonePanel is null otherwise.
            if (this.ActionIs.Equals("UTMToGeo"))
            {
                this.UtmZonePanel.ZoneChanged += new EventHandler<ZoneInfo>(UtmZonePanel_ZoneChanged);
            }


        }

        #endregion


        #region First panel events
        /// <summary>
        /// process selected values in first panel
        /// </summary>
        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
            {
                // redraw is passed to UpdateView as dstOnly. Most edits therefore refresh only the
                // result side and do not overwrite what the user is typing, while a datum change
                // (redraw false) refreshes the source field and projection panel as well.
                Boolean redraw = true;
                CleanResult();
                switch (this.ActionIs)
                {
                    case "GeoToUTM":
                        if (e.type == ChangedDataType.cdt.datum)
                        {
                            vdObject.SourceGeoDatum = e.NewListItem;
                            redraw = false;
                        }
                        else if (e.IsLongitudeDegrees())
                        {
                            // A longitude change can move the point into another UTM zone, so
                            // vdObject is synced and the central meridian is recomputed.
                            this.vdObject.SourceGeoPointObject = this.SrcField.Point;
                            this.SrcField_LongitudeDegChanged();
                        }
                        else if (e.type == ChangedDataType.cdt.hem)
                        {
                            // Reads the hemisphere from the sign of the latitude, so a latitude of
                            // 0 counts as northern. The changed projection parameters are then
                            // pushed back into the parameter panel.
                            GeoCoordinate u = (GeoCoordinate)this.SrcField.Point;
                            this.vdObject.ChangeHemisphere((u.GeoLat < 0));
                            this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
                        }

                        break;
                    case "UTMToGeo":
                        if (e.type == ChangedDataType.cdt.datum)
                        {
                            this.vdObject.SourceUTMDatum = e.NewListItem;
                            redraw = false;
                        }
                        else if (e.type == ChangedDataType.cdt.hem)
                        {
                            // Southern when the hemisphere text is "S" in any case; any other text
                            // is treated as northern.
                            UTMCoordinate u = (UTMCoordinate)this.SrcField.Point;
                            this.vdObject.ChangeHemisphere(u.Hem.ToUpper().CompareTo("S") == 0);
                            this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
                        }
                        break;

                }
              
               
                this.UpdateView(redraw);
            }
        }
        /// <summary>
        /// gets the selected longitude for changing the calculation parameters
        /// </summary>
        private void SrcField_LongitudeDegChanged()
        {

            // Only in UTM mode does the longitude decide the zone; in TM mode the user's
            // parameters are left alone. An invalid source point leaves the parameters unchanged.
            if (this.IsValidPoint(this.vdObject.SourceGeoPoint) && this.U_TMswitch.IsSwitchLeft)
            {
                PCTransGeodetic.PCTransGeodetic mC = new PCTransGeodetic.PCTransGeodetic();
                // The result is indexed with ZonePosition.cm (1) to get the central meridian of
                // the zone that contains the point. This integer is passed to ZoneChanged.
                int[] sD = mC.ZoneCmAtGeoCoordinate(this.vdObject.SourceGeoPoint, false, 0);
                this.vdObject.ProjectionParameters.ZoneChanged(sD[(int)ZonePosition.cm]);
                this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
              
            }
        }
        /// <summary>
        /// change the panel settings when the switch is switched
        /// </summary>
        private void U_TMswitch_SwitchSwitched(object sender, EventArgs e)
        {
            
            // The old result is cleared and redrawn before UpdateParams, so the result field is
            // blank when it is read back into vdObject.
            this.CleanResult();
            UpdateView(true);
            this.UpdateParams();
            if (this.U_TMswitch.IsSwitchLeft) // utm
            {
                this.UTMProjectionParameters.Activate(false);
                // activate zoneCMpanel
                if (this.UtmZonePanel != null)
                {
                    this.UtmZonePanel.Activate(true);
                }
                //set the defaults
                this.vdObject.SetDefaultUTMParameters(false); // change hemisphere false
                this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
                this.SrcField_LongitudeDegChanged(); // for cm_geo
            }
            else
            {
                this.UTMProjectionParameters.Activate(true);
                // deactivate zoneCMpanel
                if (this.UtmZonePanel != null)
                {
                    this.UtmZonePanel.Activate(false);
                }
            }
            // Panel 1 is rendered again because the active state of the zone selector may have
            // changed.
            this.bp1.RenderPanel(FileWithInputData, FileForOutputData);
            
            
        }
        /// <summary>
        /// process UTM-u_panel data changes
        /// </summary>
        private void UTMProjectionParameters_DataChanged(object sender, ChangedDataType e)
        {
            this.CleanResult();
            this.UpdateView(true);
        }
        
        /// <summary>
        /// process Zone/CM panel data changes
        /// </summary>
        private void UtmZonePanel_ZoneChanged(object sender, ZoneInfo e)
        {
            if (e != null)
            {
                // The zone text ends with a hemisphere letter. "E" gives a positive meridian and
                // any other final letter a negative one, parsed with the invariant culture. For
                // example, "3E" gives 3.0 and "9W" gives -9.0.
                double hem = e.cm.Substring(e.cm.Length - 1, 1) == "E" ? 1.0 : -1.0;
                string cmv = e.cm.Remove(e.cm.Length - 1, 1);
                this.vdObject.ProjectionParameters.ZoneChanged(Convert.ToDouble(cmv, System.Globalization.CultureInfo.InvariantCulture) * hem);
                this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
                
                this.CleanResult();
                this.UpdateView(true);
                
            }
        }



        /// <summary>
        /// Fill the local POIlist and set the UTMPOI
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            // A null or empty name leaves the current list and store unchanged.
            if (!string.IsNullOrEmpty(DBName))
            {
                this.PoiInput1Store = DBName;
                if (this.ActionIs.Equals("GeoToUTM"))
                {
                    // The geometry query matches the source type of the mode: geographic points
                    // for GeoToUTM and UTM points for UTMToGeo.
                    this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput1Store);
                }
                else
                {
                    this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("utm_POINT", this.PoiInput1Store);
                }
                this.PoiPanel.PointOfIntrests = this.selectedPLCP1;
            }
        }

        /// <summary>
        /// event for storing the POI
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // UpdateParams runs first so the stored feature reflects what is on screen. The datum
            // stored with it is the source datum of the current mode.
            UpdateParams();
            string storeDatum = this.vdObject.SourceGeoDatum;
            if (this.ActionIs.Equals("UTMToGeo"))
            {
                storeDatum = this.vdObject.SourceUTMDatum;
            }

            // A null feature means the source point failed IsValidPoint, and the user gets an
            // error instead of a store.
            PcxFeature feature = this.BP1_ToFeature();
            if (feature != null)
            {
                this.StoreFeatureToDB(feature, storeDatum, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("UTM Projection", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// event for updating the POI
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            // Same steps as storing, but the existing feature in the POI store is updated instead
            // of a new one being added.
            UpdateParams();
            string storeDatum = this.vdObject.SourceGeoDatum;
            if (this.ActionIs.Equals("UTMToGeo"))
            {
                storeDatum = this.vdObject.SourceUTMDatum;
            }

            PcxFeature feature = this.BP1_ToFeature();
            if (feature != null)
            {
                this.UpdateFeature(feature, storeDatum, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("UTM Projection", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// event for applying a filter to the POI's
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // The filter uses the same geometry type as RefreshPoiList, so the filtered list holds
            // points the source field can accept.
            string geometry = this.ActionIs.Equals("GeoToUTM") ? "geo_POINT" : "utm_POINT";
            this.FilterFeature(this.PoiInput1Store, geometry);
        }
        /// <summary>
        /// event for get point from clipboard
        /// </summary>
        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            // Keeps paste enabled on the source field before the shared copy/paste handling in the
            // base screen runs.
            this.SrcField.SetPaste(true);
            CopyPastePoint(e);

        }
        /// <summary>
        /// event for get point from clipboard2
        /// </summary>
        private void SrcUTMField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            CopyPastePoint(e);

        }
        /// <summary>
        /// a know point is selected then put it in the input point
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is used; its text is the key used to fetch the feature
            // from the current source store.
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput1Store).FeatureGeo, this.UserSettings);
                if (this.ActionIs.Equals("GeoToUTM"))
                {
                    this.vdObject.SourceGeoPointObject = fc.Point();
                }
                else
                {
                    // In UTMToGeo the zone selector is set from the point's central meridian and
                    // then read back, so vdObject.zoneCMInfo matches the panel.
                    this.vdObject.SourceUTMPointObject = fc.Point();
                    this.UtmZonePanel.setZoneCMPanelData(this.vdObject.SourceUTMCM);
                    this.vdObject.zoneCMInfo = this.UtmZonePanel.getZoneCMPaneldata();
                }
                this.UpdateView();
            }
        }
        /// <summary>
        /// a uset select other DB
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.RefreshPoiList(e.AddedItems[0].ToString());
            }
        }


        /// <summary>
        /// start changing datum for the first panel
        /// </summary>
        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // UpdateParams keeps the current edits before the host switches screens, and the panel
            // number tells SetDatum where the answer goes.
            this.UpdateParams();
            this.SetDatumForPanelX = 1;
            if (this.ChangeDatum != null)
            {
                this.ChangeDatum(this, e);
            }
        }

        /// <summary>
        /// method for creating a POIfeature from the first panel
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            // Template mode builds the source feature without checking validity, as used for input
            // schemas and file-driven batches. Otherwise a feature is created only for a valid
            // source point, and null is returned when there is none.
            bool defaultInput = true;
            PcxFeature feature = null;
            if (template)
            {
                if (template == defaultInput)
                {
                    if(this.ActionIs.Equals("GeoToUTM"))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        // Geographic points are stored in degrees and UTM points in metres. The
                        // false argument is the existing comment's "no length".
                        feature.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false); // no length!
                    }
                    else
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.utm);
                        feature.CreatePointFeature(this.vdObject.SourceUTMPoint, PcxFeature.metricUnit.m, false); // no length!
                    }
                }
            }
            else if (this.ActionIs.Equals("GeoToUTM"))
            {
                if (IsValidPoint(this.vdObject.SourceGeoPoint))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.geo);
                    feature.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false); // no length!
                }
            }
            else
            {
                if (IsValidPoint(this.vdObject.SourceUTMPoint))
                {
                    feature = new PcxFeature(PcxFeature.SpecialType.utm);
                    feature.CreatePointFeature(this.vdObject.SourceUTMPoint, PcxFeature.metricUnit.m, false); // no length!
                }
            }
            return feature;
        }

     
            /// <summary>
            /// Create a feature for standard inputformat
            /// default ist template feature without data
            /// </summary>
            /// <param name="template">template feature if true</param>
            /// <returns>a FeatureStandard </returns>
            private XElement CreateFeatureSet(bool template)
            {
                // The root always exists; it has no child when BP1_ToFeature returns null, and
                // callers test HasElements for that case.
                XElement root = new XElement("featureset");

                PcxFeature feature = BP1_ToFeature(template);
                if (feature != null)
                {
                    root.Add(feature.Feature());
                }

                return root;
            }
        #endregion
            #region Third panel events

            /// <summary>
            /// event for store the POI
            /// </summary>
            private void DstPanel_StorePOI(object sender, EventArgs e)
            {
                // The result datum of the current mode is stored with the result feature. The
                // target store is still PoiInput1Store, the store chosen in the source panel.
                this.UpdateParams();
                string currentDatum = this.vdObject.DestinationUTMDatum;
                if (this.ActionIs.Equals("UTMToGeo"))
                {
                    currentDatum = this.vdObject.DestinationGeoDatum;
                }
                // create a feature
                PcxFeature feature = this.BP3_ToFeature();
                if (feature != null)
                {
                    this.StoreFeatureToDB(feature, currentDatum, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, PoiInput1Store);
                }
                else
                {
                    notify("UTM Projection", " ", "No proper output value", NotificationDisplay.severity.error);
                }
            }
           /// <summary>
           /// event for update the POI
           /// </summary>
            private void DstPanel_UpdatePOI(object sender, EventArgs e)
            {
                // Same as storing the result, but updates the existing feature in the store.
                this.UpdateParams();
                string currentDatum = this.vdObject.DestinationUTMDatum;
                if (this.ActionIs.Equals("UTMToGeo"))
                {
                    currentDatum = this.vdObject.DestinationGeoDatum;
                }
                // create a feature
                PcxFeature feature = this.BP3_ToFeature();
                if (feature != null)
                {
                    this.UpdateFeature(feature, currentDatum, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, PoiInput1Store);
                }
                else
                {
                    notify("UTM Projection", " ", "No proper output value", NotificationDisplay.severity.error);
                }
            }
            /// <summary>
            /// get point for clipboard
            /// </summary>
            private void DstGeoField_CBpointAction(object sender, CBAttrib e)
            {
                // Both result clipboard handlers pass the request straight to the base copy/paste
                // logic. Unlike the source handlers, they do not enable pasting.
                this.CopyPastePoint(e);
            }
            /// <summary>
            /// get point for clipboard2
            /// </summary>
            private void DstUTMField_CBpointAction(object sender, CBAttrib e)
            {
                this.CopyPastePoint(e);
            }
            /// <summary>
            /// event when item in panel3 changed
            /// </summary>
            private void DstField_DataChanged(object sender, GeneralControls.ChangedDataType e)
            {
                if (e != null)
                {
                    // Only datum changes are handled for the result field, since its coordinates
                    // are output only.
                    if (e.type == ChangedDataType.cdt.datum)
                    {
                        CleanResult();
                        if (this.ActionIs.Equals("GeoToUTM"))
                        {
                            vdObject.DestinationUTMDatum = e.NewListItem;
                        }
                        else
                        {
                            vdObject.DestinationGeoDatum = e.NewListItem;
                        }
                        UpdateView(true);
                    }
                }
            }

            /// <summary>
            /// event for change datum
            /// </summary>
            void bp3_ChangeDatum(object sender, EventArgs e)
            {
                this.UpdateParams();
                // Marks the result panel as the target so SetDatum routes the chosen datum to
                // DstField_DataChanged.
                this.SetDatumForPanelX = 2;
                if (this.ChangeDatum != null)
                {
                    this.ChangeDatum(this, e);
                }
            }

            /// <summary>
            /// method for getting a features from panel3
            /// </summary>
            /// <returns></returns>
            private PcxFeature BP3_ToFeature()
            {
              
                // Returns a feature of the mode's destination type, or null when the destination
                // point fails IsValidPoint.
                PcxFeature feature = null;
                if (ActionIs.Equals("GeoToUTM"))
                {
                    if (IsValidPoint(this.vdObject.DestinationUTMPoint))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.utm);
                        feature.CreatePointFeature(this.vdObject.DestinationUTMPoint, PcxFeature.metricUnit.m, false); // no length!
                    }
                }
                else
                {
                    if (IsValidPoint(this.vdObject.DestinationGeoPoint))
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreatePointFeature(this.vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false); // no length!
                    }
                }
                return feature;
            }

        #endregion
            #region custom fuctions

            /// <summary>
            /// create a list of parameters(5) from a 3/4 element point: zonenumber, cm in 100.00°, east & north & height in 100.00 m
            /// </summary>
            /// <param name="srcpoint">the source point adjusted to the inputlist</param>
            /// <returns>the zoneCM list: zoneNumber, central meridian, east coordinate, north coordinate</returns>
            private int[] GetZoneParameters(ref double[] srcpoint)
            {
                // get the zone and cm parameters
                int[] zoneCMparams = { this.vdObject.zoneCMInfo.ZoneNumber, (int)this.vdObject.zoneCMInfo.CentralMeridian, 0, 0 };
                // The value to encode is taken from index 2 of a three-element point or index 3 of
                // a four-element point. It is stored times ten as an integer, and the point's
                // element is zeroed through the ref parameter, so the caller's array changes. For
                // example, {E, N, 12.34} gives east 123 and leaves {E, N, 0}.
                int srcElements = 2;
                if (srcpoint.Length == 4) { srcElements = 3; }
                zoneCMparams[(int)ZonePosition.east] = (int)(srcpoint[srcElements] * 10.0);
                srcpoint[srcElements] = 0.0;
                zoneCMparams[(int)ZonePosition.heightCM] = 0;
                return zoneCMparams;
            }

            /// <summary>
            /// update the vdObject from active controls
            /// </summary>
            private void UpdateParams()
            {
                // Reads every active control into vdObject. The zone panel exists only in
                // UTMToGeo, so it is read only in that branch. Every handler that stores, computes
                // or hands out vdObject calls this first.
                if (ActionIs.Equals("GeoToUTM"))
                {
                    this.vdObject.SourceGeoPointObject = this.SrcField.Point;
                    this.vdObject.DestinationUTMPointObject = this.DstField.Point;
                }
                else
                {
                    this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                    this.vdObject.zoneCMInfo = this.UtmZonePanel.getZoneCMPaneldata();
                    this.vdObject.DestinationGeoPointObject = this.DstField.Point;
                }
                this.vdObject.McSfValues = this.McSfPanel.Values;
                // The cast assumes the parameter panel returns a UTMDO.
                this.vdObject.ProjectionParameters = (UTMDO)this.UTMProjectionParameters.GetProjectionPaneldata();
            }

            /// <summary>
            /// updates all active controls from the vdObject
            /// </summary>
            private void UpdateView(bool dstOnly = false)
            {
                if (this.ActionIs.Equals("GeoToUTM"))
                {
                    // With dstOnly the source field and projection panel keep their current
                    // content, so a refresh caused by the user's own typing does not overwrite it.
                    if (!dstOnly)
                    {
                        SrcField.Point = this.vdObject.SourceGeoPointObject;
                    }
                    DstField.Point = this.vdObject.DestinationUTMPointObject;
                    // The result field shows the central meridian longitude of the current
                    // projection parameters in both modes.
                    DstField.CM = this.vdObject.ProjectionParameters.CePaMe.GeoLon;
                }
                else
                {
                    if (!dstOnly)
                    {
                        SrcField.Point = this.vdObject.SourceUTMPointObject;
                    }
                    DstField.Point = this.vdObject.DestinationGeoPointObject;
                    DstField.CM = this.vdObject.ProjectionParameters.CePaMe.GeoLon;
                }
                this.McSfPanel.Values = this.vdObject.McSfValues;
                if (!dstOnly)
                {
                    this.UTMProjectionParameters.SetProjectionPaneldata(this.vdObject.ProjectionParameters);
                }

            }

            /// <summary>
            /// clean all active results
            /// </summary>
            private void CleanResult()
            {
                // Clears only the mode's destination point plus the convergence and scale factor
                // values. The source point and parameters are kept.
                if (this.ActionIs.Equals("UTMToGeo"))
                {
                    this.vdObject.DestinationGeoPointClean();
                }
                else
                {
                    this.vdObject.DestinationUTMPointClean();
                }
                this.vdObject.McSfValuesClean();
            }

            /// <summary>
            /// get the source point
            /// </summary>
            /// <returns>the source point</returns>
            private double[] GetSourcePoint()
            {
                if (this.ActionIs.Equals("GeoToUTM"))
                {
                    return this.vdObject.SourceGeoPoint;
                }
                else if (this.ActionIs.Equals("UTMToGeo"))
                {
                    return this.vdObject.SourceUTMPoint;
                }
                else
                {
                    // Any acronym other than the two modes yields an all-NaN point, which makes
                    // the compute path report invalid input.
                    double[] p ={ Double.NaN, Double.NaN, Double.NaN };
                    return p;
                }
            }

            #endregion


            #region PCTRans Modules Event handler
            /// <summary>
            /// Start the transformation this return the x and y values
            /// For within PC-Raster modules
            /// </summary>
            private void VV_UTMprojection_StartCompute(object sender, EventArgs e)
            {
                // Controls are synced and the old result cleared before computing. Wait(true) and
                // Wait(false) bracket both the batch and the direct path.
                UpdateParams();
                CleanResult();
                Wait(true);
                // Logging, file input and POI export all need the batch route. Only a plain
                // on-screen conversion is computed directly.
                if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
                {
                    if (ExportPoi)
                    {
                        CreateExportPoiSelection();
                    }
                    XElement batch = CreateBatchContent();
                    if (batch.HasElements)
                    {
                        ViewDataObject = vdObject;
                        InvokeBatch(batch, this.UserSettings.IO_format);
                    }
                    else
                    {
                        notifyStartBatchError();
                    }
                }
                else
                {
                    this.NoLogCalculation();
                }
                // The file input selection is reset after every compute, so the next run uses the
                // screen input unless a file is chosen again.
                this.SrcPanel.ResetFileInputSelection(null, null);
                Wait(false);
            }
            /// <summary>
            /// Get result from transform and update view
            /// </summary>
            private void NoLogCalculation()
            {
                // svar becomes true only when both datum IDs resolve and both PROJ strings are
                // built; otherwise the user gets an error.
                bool svar = false;
                TransformationParameters.TransformationParameters TParameters = new TransformationParameters.TransformationParameters();
                PCTransGeodetic.PCTransGeodetic mC = new PCTransGeodetic.PCTransGeodetic();
                string sourceProjection = string.Empty;
                string destinationProjection = string.Empty;
                string utmPoi = string.Empty;

                double[] srcpoint = this.GetSourcePoint();

                // From gegraphic to XY

                if (this.ActionIs.Equals("GeoToUTM") && this.IsValidPoint(srcpoint))
                {
                    // CheckDatumID returns an empty string for an unresolvable datum, which leaves
                    // svar false.
                    sourceProjection = this.cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string destinationutm = this.cdRepository.CheckDatumID(vdObject.DestinationUTMDatum);
                    if (sourceProjection.Length > 0 && destinationutm.Length > 0)
                    {
                        string[] Parameters = { };
                        // Source is geographic ("longlat") in the source datum. utmPoi is
                        // geographic in the destination datum and is used below for convergence
                        // and scale factor. The destination is transverse Mercator ("tmerc") with
                        // the current UTM parameters.
                        sourceProjection = TParameters.CRSPCTrans(sourceProjection, "longlat", Parameters);
                        utmPoi = TParameters.CRSPCTrans(destinationutm, "longlat", Parameters);
                       
                        Parameters = this.vdObject.UTMProjectionParamsForCRS_sa();
                        destinationProjection = TParameters.CRSPCTrans(destinationutm, "tmerc", Parameters);

                        if (sourceProjection != null && destinationProjection != null)
                        {
                            svar = true;
                        }
                    }
                }
                else if (this.ActionIs.Equals("UTMToGeo") && this.IsValidPoint(srcpoint))
                {
                    // adapt the hemisphere (as the batch does): the flag is no height
                    if (srcpoint[3] == 1.0) { srcpoint[3] = 0.0; }
                    // Reverse case: source is "tmerc" with the current parameters, and the
                    // destination is "longlat". utmPoi is geographic in the source UTM datum, so
                    // convergence and scale refer to the UTM side.
                    string sourceutm = this.cdRepository.CheckDatumID(vdObject.SourceUTMDatum);
                    string destinationgeo = this.cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if (sourceutm.Length > 0 && destinationgeo.Length > 0)
                    {
                        string[] Parameters = this.vdObject.UTMProjectionParamsForCRS_sa();
                        sourceProjection = TParameters.CRSPCTrans(sourceutm, "tmerc", Parameters);
                       
                        Parameters = new string[]{};
                        utmPoi = TParameters.CRSPCTrans(sourceutm, "longlat", Parameters);
                        destinationProjection = TParameters.CRSPCTrans(destinationgeo, "longlat", Parameters);
                        if (sourceProjection != null && destinationProjection != null)
                        {
                            svar = true;

                        }
                    }
                }
              
                if (svar)
                {
                    // A point with more than three elements is reduced to indices 0, 1 and 3,
                    // dropping index 2. For example, {E, N, a, b} becomes {E, N, b}, while a
                    // three-element point is used as it stands.
                    double[] wholepoint = new double[3];
                    if (Enumerable.Count(srcpoint) > 3)
                    {
                        wholepoint[0] = srcpoint[0];
                        wholepoint[1] = srcpoint[1];
                        wholepoint[2] = srcpoint[3];
                    }
                    else
                    {
                        wholepoint = srcpoint;
                    }
                    Proj4Transformation.Proj4Transformation proj = new Proj4Transformation.Proj4Transformation();
                    // Projects the reduced point from source to destination; dp holds [x/lon,
                    // y/lat, h].
                    double[] dp = proj.Transform(sourceProjection, wholepoint, destinationProjection);
                    

                    if (this.ActionIs.Equals("GeoToUTM"))
                    {
                        // Index 2 of the UTM result gets 1.0 when the source latitude is negative
                        // and 0.0 otherwise, the same rule SetBatchResult applies.
                        dp[2] = srcpoint[1] < 0 ? 1.0 : 0.0;
                        this.vdObject.DestinationUTMPoint = dp;
                        // calculate mc en sf
                        if (!string.IsNullOrEmpty(utmPoi))
                        {
                            // The source point is also brought into the geographic system of the
                            // UTM datum. Convergence uses its latitude and longitude against the
                            // central meridian. Scale factor uses the latitude and the easting
                            // offset: result easting minus false easting, for example 600000 -
                            // 500000 = 100000.
                            double[] thisPoI = proj.Transform(sourceProjection, wholepoint, utmPoi);
                            AxisAndFlattening af = this.GetAxisFlat(utmPoi);
                            this.vdObject.McSfValues.Mc = mC.ConvergenceUTM(af.Flattening, thisPoI[(int)PointHelper.YX.north], thisPoI[(int)PointHelper.YX.east], false, this.vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                            this.vdObject.McSfValues.Sf = mC.ScaleFactorUTM(af.Axis, af.Flattening, thisPoI[(int)PointHelper.YX.north], false, this.vdObject.ProjectionParameters.ScaleFactor, dp[(int)PointHelper.XY.x] - this.vdObject.ProjectionParameters.FalseEasting);
                        }
                    }
                    else
                    {
                        this.vdObject.DestinationGeoPoint = dp;
                        if (!string.IsNullOrEmpty(utmPoi))
                        {
                            // Here the easting offset comes from the source UTM easting, because
                            // the UTM point is the input in this direction.
                            double[] thisPoI = proj.Transform(sourceProjection, wholepoint, utmPoi);
                            AxisAndFlattening af = this.GetAxisFlat(utmPoi);
                            this.vdObject.McSfValues.Mc = mC.ConvergenceUTM(af.Flattening, thisPoI[(int)PointHelper.YX.north], thisPoI[(int)PointHelper.YX.east], false, this.vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                            this.vdObject.McSfValues.Sf = mC.ScaleFactorUTM(af.Axis, af.Flattening, thisPoI[(int)PointHelper.YX.north], false, this.vdObject.ProjectionParameters.ScaleFactor, wholepoint[(int)PointHelper.XY.x] - this.vdObject.ProjectionParameters.FalseEasting);
                        }
                    }

                    // Only the result side is redrawn, so the source field keeps its input.
                    UpdateView(true);
                }
                else
                {
                    notify("UTM Projection", " ", "No proper input value", NotificationDisplay.severity.error);
                }
            }


            #endregion

            /// <summary>
            /// Create a batch
            /// </summary>
            private XElement CreateBatchContent(int FilesToCreate = 0)
            {
                // determin target special
                PCXFeature.PcxFeature.SpecialType targetType = PCXFeature.PcxFeature.SpecialType.geo;
                // The target type and unit default to geographic degrees. GeoToUTM switches them
                // to UTM metres once its CRS features are built.
                PCXFeature.PcxFeature.metricUnit targetUnit = PCXFeature.PcxFeature.metricUnit.deg;
                PCXFeature.PcxFeature sourceCRSfeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                PCXFeature.PcxFeature targetCRSfeature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                bool hasCRSfeature = false;
                // With file input the source feature is a template, so the batch runs without a
                // valid on-screen point. Otherwise it is empty when the source point is invalid.
                XElement batchdatalist = CreateFeatureSet(IsInputWithFile());

                if (batchdatalist.HasElements)
                {
                    if (ActionIs.Equals("GeoToUTM"))
                    {
                        string sourceProjection = this.cdRepository.CheckDatumID(this.vdObject.SourceGeoDatum);
                        string destinationutm = this.cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                        if (sourceProjection.Length > 0 && destinationutm.Length > 0)
                        {
                            // The batch CRS features repeat the direct path: "longlat" on the
                            // geographic side and "tmerc" plus the UTM PROJ parameters on the
                            // projected side, each with the datum string from the repository.
                            sourceCRSfeature.CreateCoordinateReferenceSystem("longlat", this.cdRepository.GetDatumString(sourceProjection), "PCTrans");
                            targetCRSfeature.CreateCoordinateReferenceSystem("tmerc", this.cdRepository.GetDatumString(destinationutm), "PCTrans");
                            targetCRSfeature.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS());
                            targetType = PcxFeature.SpecialType.utm;
                            targetUnit = PcxFeature.metricUnit.m;
                            // Both CRS features are created at the top of the method, so this test
                            // passes whenever both datum IDs resolve.
                            if (sourceCRSfeature != null && targetCRSfeature != null)
                            {
                                hasCRSfeature = true;
                            }
                        }
                    }
                    else if (ActionIs.Equals("UTMToGeo"))
                    {
                        double[] srcpoint = this.vdObject.SourceUTMPoint;
                       // adapt the hemisphere
                        if (srcpoint[3] == 1.0) { srcpoint[3] = 0.0; }
                        
                        string sourceutm = this.cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                        string destinationgeo = this.cdRepository.CheckDatumID(this.vdObject.DestinationGeoDatum);
                        if (sourceutm.Length > 0 && destinationgeo.Length > 0)
                        {
                            sourceCRSfeature.CreateCoordinateReferenceSystem("tmerc", this.cdRepository.GetDatumString(sourceutm), "PCTrans");
                            sourceCRSfeature.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS());
                            targetCRSfeature.CreateCoordinateReferenceSystem("longlat", this.cdRepository.GetDatumString(destinationgeo), "PCTrans");
                            targetType = PcxFeature.SpecialType.geo;
                            targetUnit = PcxFeature.metricUnit.deg;
                            if (sourceCRSfeature != null && targetCRSfeature != null)
                            {
                                hasCRSfeature = true;
                            }
                        }
                    }
                }
                // Without resolved CRS features the bare (possibly empty) feature set is returned.
                // Callers then see no batch flags, or no elements at all when the input was
                // invalid.
                if (hasCRSfeature)
                {
                    // The flags tell the batch runner how many files to create, which module
                    // started it, and the type and unit of the result points.
                    XElement BatchFlags = new XElement("batchflags");
                    BatchFlags.Add(new XElement("createFiles", FilesToCreate));
                    BatchFlags.Add(new XElement("trxCode", Module.Id));
                    BatchFlags.Add(new XElement("targetType", targetType));
                    BatchFlags.Add(new XElement("targetUnit", targetUnit));
                    
                    // The step links the source CRS, the target CRS and the feature data.
                    // SetBatchInput then wraps it with the flags and module name.
                    XElement step = CreateStep(sourceCRSfeature,targetCRSfeature, batchdatalist, FilesToCreate);

                    return SetBatchInput(step, null, BatchFlags, Module.Name);
                }
                else
                {
                    return batchdatalist;

                }

            }

           
    }

    /// <summary>
    /// index names of the point arrays: YX for a geographic point [lon, lat, h], XY for a projected point [E, N, h]
    /// </summary>
    public static class PointHelper
    {
        /// <summary>
        /// In the compute path YX.north (1) indexes the latitude and YX.east (0) the longitude of a
        /// geographic point.
        /// </summary>
        public enum YX { east = 0, north = 1 }
        /// <summary>
        /// XY.x (0) indexes the easting of a projected point, from which the false easting is
        /// subtracted for the scale factor.
        /// </summary>
        public enum XY { x = 0 }
    }

    /// <summary>
    /// index names of the zone list: zone number, central meridian, easting extension, northing extension
    /// </summary>
    public enum ZonePosition { cm = 1, east = 2, heightCM = 3 }
}
