/*
 * Drives an interactive screen that converts a single point between geographic coordinates and UPS
 * coordinates in the direction given by the module acronym, "GeoToUPS" or "UPSToGeo". The screen
 * has three panels: panel 1 holds the source coordinate and POI picker, panel 2 holds the UPS
 * projection parameters, and panel 3 holds the result. The shared view-data object vdObject
 * carries state between them. UpdateParams copies the screen into vdObject, UpdateView copies
 * vdObject back, and CleanResult clears the output. A compute either runs directly through Proj4
 * strings or, when logging, file input or POI export is on, is sent as batch XML whose answer
 * comes back through SetBatchResult.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

using PCXFeature;
using GeneralControls;
using GeneralUserControls;
using PCXUserControls;
using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Every branch keys on ActionIs. A value other than "GeoToUPS" or "UPSToGeo" creates no
    /// coordinate fields in InitializeScreen.
    /// </summary>
    public class VV_UPSprojection : BaseScreen
    {
        /// <summary>
        /// Panel 1 shows the source side, panel 2 the UPS projection parameters and panel 3 the
        /// destination side. They are built in InitializeScreen and rendered only once the control
        /// has loaded.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private UPSProjectionPanel UPSProjectionParameters;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        private MCSFpanel McSfPanel;
        /// <summary>
        /// Holds the shared state: source and destination points and datums, the Mc/Sf values and
        /// the projection parameters. The screen controls are filled from it and written back to
        /// it.
        /// </summary>
        private vdUPSprojection vdObject;
        /// <summary>
        /// Records which coordinate field last asked for a datum: 1 for the source field, 2 for the
        /// destination field. SetDatum reads it to route the chosen datum.
        /// </summary>
        private int SetDatumForPanelX;

        private PCXLibrary.module Module;
        /// <summary>
        /// Holds the module acronym, "GeoToUPS" or "UPSToGeo". It picks the coordinate types,
        /// datums, panel layout and transformation direction everywhere below.
        /// </summary>
        private string ActionIs;
        /// <summary>
        /// Raised when either coordinate field requests a new datum. The chosen datum comes back
        /// through SetDatum.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Stores the services before InitializeScreen runs, because screen setup reads
        /// UserSettings, KnownPOIDB and the module acronym.
        /// </summary>
        public VV_UPSprojection( vdUPSprojection VD,
                                 PCXLibrary.module moduleInfo,
                                 PCXDataLayer.InfraProcessing pdl, 
                                 PCXLibrary.Defaults userPrefs, 
                                 PCXLibrary.DatumLibrary CDRepository,
                                 PCXLibrary.POI.KnownDBHandler PoiDBs,
                                 GeoCoordinate CBGeoPoint,
                                 UTMCoordinate CBUTMPoint)
        {
            InitializeComponent();
            this.vdObject = VD;
            this.PCTransDataLayer = pdl;
            this.UserSettings = userPrefs;
            this.cdRepository = CDRepository;
            this.KnownPOIDB = PoiDBs;

            this.Module = moduleInfo;
            this.ActionIs = this.Module.Acronym();

            this.InitializeScreen(CBGeoPoint, CBUTMPoint);
            // Panel rendering is postponed to the Loaded event so that it uses the input and
            // output file names held by the base screen at that moment.
            this.Loaded += new System.Windows.RoutedEventHandler(VV_UPSprojection_Loaded);
        }

        /// <summary>
        /// Puts a point taken from the clipboard straight into the source field. vdObject receives
        /// it only at the next UpdateParams.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }
        /// <summary>
        /// Wraps the datum ID in a datum-type change event and sends it to the panel that asked for
        /// it. Any value of SetDatumForPanelX other than 1, including the initial 0, goes to the
        /// destination handler.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            ChangedDataType CdT = new ChangedDataType();
            CdT.type = ChangedDataType.cdt.datum;
            CdT.NewListItem = datumID;
            if (this.SetDatumForPanelX == 1)
            {
                this.SrcField_DataChanged(this, CdT);
            }
            else
            {
                this.DstField_DataChanged(this, CdT);
            }
        }
        /// <summary>
        /// The changed flag is ignored, so the POI list is always rebuilt for the named database.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            this.RefreshPoiList(DBName);
        }
        /// <summary>
        /// Parses the batch outcome. A feature result writes the converted point into vdObject. A
        /// file result only tells the user where the file was written. An error, or any exception
        /// while parsing, is reported as an error notification and vdObject is left as it was.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                PCXModules.ModuleView.batchResult outcome = new PCXModules.ModuleView.batchResult(batchResult);
                if (!outcome.IsError())
                {
                    if (outcome.IsFeature())
                    {
                        string mes = string.Empty;
                        // When a single feature came back, it is the result of an interactive
                        // compute and is written into the destination point. Otherwise a whole
                        // file was processed and only a completion message is shown.
                        if (outcome.HasOneFeature())
                        {
                            foreach (XElement featureSet in outcome.featureSet())
                            {
                                int count = 0;
                                foreach (XElement el in featureSet.Elements("feature"))
                                {
                                    // Only the first feature element of each feature set is used.
                                    // The count guard skips the rest.
                                    if (count == 0)
                                    {
                                        FeatureXML.Entiteiten.Point r = new FeatureXML.Entiteiten.Point(outcome.pointA(el), outcome.special(el));
                                        double[] P = r.PointInArray();
                                        if (this.ActionIs.Equals("GeoToUPS"))
                                        {
                                            // Sets the third element to 1 when the source latitude
                                            // at index 1 is negative and to 0 otherwise, the same
                                            // flag the direct calculation stores. For example, a
                                            // source of {10, -85, 0} gives P[2] = 1.
                                            P[2] = (this.vdObject.SourceGeoPoint[1] < 0) ? 1 : 0;
                                            this.vdObject.DestinationUTMPoint = P;
                                        }
                                        else
                                        {
                                            this.vdObject.DestinationGeoPoint = P;
                                        }
                                        count++;
                                    }
                                }
                            }
                            mes = "Action Logged in session file.";
                        }
                        else
                        {
                            mes = "Batch process done.";
                        }
                        // Passes true, so only the destination field and Mc/Sf panel are redrawn
                        // and the source input stays as the user entered it.
                        this.UpdateView(true);
                        this.notify("Batch", "", mes);
                    }
                    else
                    {
                        // Neither a feature nor an error: the outcome can name a batch file, a
                        // feature file or both, and each one gets its own notification.
                        if (outcome.IsBatchFile()) { this.notify("Batch", outcome.BatchFile(), "create file"); }
                        if (outcome.IsFeatureFile()) { this.notify("Batch", outcome.FeatureFile(), "create file"); }
                    }
                }
                else
                {
                    this.notify("Batch", outcome.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception xc)
            {
                this.notify("Batch", xc.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// Reads the screen into vdObject first, so the object handed to the base screen matches
        /// what is currently shown.
        /// </summary>
        public override void GetViewDataObject()
        {
            this.UpdateParams();
            base.ViewDataObject = this.vdObject;
        }
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return this.UserSettings.IO_format;
        }
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            this.UserSettings.IO_format = DF;
        }
        /// <summary>
        /// With template true, the source point goes in without the validity check. With false, an
        /// invalid source gives an empty feature set.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            base.InputSchema = CreateFeatureSet(template).ToString();
        }
        /// <summary>
        /// Builds the same batch content as a logged compute but asks for FilesToCreate output
        /// files. An empty result means the source point was not usable and is reported as a batch
        /// start error.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            this.UpdateParams();
            XElement batchinput = CreateBatchContent(FilesToCreate);
            if (batchinput.HasElements)
            {
                base.ViewDataObject = this.vdObject;
                this.InvokeBatch(batchinput, this.UserSettings.IO_format);
            }
            else
            {
                base.notifyStartBatchError();
            }
        }

        /// <summary>
        /// Panels 1 and 3 receive the base screen's input and output file names so their file menus
        /// can show the current selection.
        /// </summary>
        void VV_UPSprojection_Loaded(object sender, RoutedEventArgs e)
        {
            this.bp1.RenderPanel(base.FileWithInputData, base.FileForOutputData);
            this.bp2.RenderPanel();
            this.bp3.RenderPanel(base.FileWithInputData, base.FileForOutputData);
        }

        #region basePanel 1 part
        /// <summary>
        /// The order of steps matters here. The coordinate fields and the Mc/Sf panel must exist
        /// before panels 1 and 3 add them, and the POI list must be set before the first
        /// UpdateView.
        /// </summary>
        private void InitializeScreen(PCXUserControls.GeoCoordinate CBGeoPoint, PCXUserControls.UTMCoordinate CBUTMPoint)
        {
            this.FileWithInputData = null;
            this.FileForOutputData = null;

            //Set onscreen texts
            base.ActionHeader = this.Module.Name;
            // POI selection is offered only when at least one POI database name exists. The same
            // flag decides whether the POI panel is added to panel 1.
            bool POISelection = (this.KnownPOIDB.DBNames().Count() > 0) ? true : false;
            bool StorePOI = this.KnownPOIDB.AllowStore(this.KnownPOIDB.activeStore, this.UserSettings.User);
            this.SrcPanel = new MenuPanel(POISelection, StorePOI);
            this.SrcPanel.SetDefaultBP1();
            // Uses -1 as the batch type when no batch data is present.
            int type = (this.BatchData != null) ? this.BatchData.GetTypeNr() : -1;
            this.SrcPanel.AddReadFile(type, 3);
            this.SrcPanel.FilterPOI += new EventHandler(this.SrcPanel_FilterPOI);
            this.SrcPanel.UpdatePOI += new EventHandler(this.SrcPanel_UpdatePOI);
            this.SrcPanel.StorePOI += new EventHandler(this.SrcPanel_StorePOI);
            this.SrcPanel.ReadFlatFile += new EventHandler(this.SetInputFlatFile);
            this.SrcPanel.ReadXmlFile += new EventHandler(this.SetInputXmlFile);

            //Point Of Interest
            this.PoiPanel = new KnownPLCPanel(this.KnownPOIDB.DBNames(), this.KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(this.Poi_DBSelectionChanged);
            this.PoiPanel.ChangePoi += new EventHandler<SelectionChangedEventArgs>(this.Poi_SelectionChanged);

            //UPS necessities
            this.McSfPanel = new PCXUserControls.MCSFpanel();
            this.McSfPanel.SetAccuracy("6");

            //Datum, element setting
            if (this.ActionIs.Equals("GeoToUPS"))
            {
                #region Default datum set

                // Datums left empty in vdObject fall back to the user's default source and
                // destination datums, so a compute always has some datum ID to resolve.
                if (string.IsNullOrEmpty(this.vdObject.SourceGeoDatum)) { this.vdObject.SourceGeoDatum = this.UserSettings.SrcDatum; }
                if (string.IsNullOrEmpty(this.vdObject.DestinationUTMDatum)) { this.vdObject.DestinationUTMDatum = this.UserSettings.DstDatum; }

                #endregion

                this.SrcField = new PCXUserControls.Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                this.SrcField.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
                this.SrcField.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
                this.SrcField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                // Paste is enabled on the source field only when a clipboard point of the matching
                // type, geographic here, was passed in.
                this.SrcField.SetPaste((CBGeoPoint != null) ? true : false);
                this.SrcField.CBpointAction += new EventHandler<PCXUserControls.CBAttrib>(this.SrcGeoField_CBpointAction);
                this.SrcField.getNewDatum += new EventHandler(this.bp1_ChangeDatum);

                this.DstField = new PCXUserControls.Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.DstField.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
                this.DstField.EnableHeight = false;
                // The destination field is read-only because it only shows computed results.
                this.DstField.EnableInput = false;
                this.DstField.EnableCM = false;
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<PCXUserControls.CBAttrib>(this.DstUTMField_CBpointAction);
                this.DstField.getNewDatum += new EventHandler(this.bp3_ChangeDatum);
                // The settings tab number differs by direction: 9 here and 6 for UPSToGeo.
                this.SettingsTabToUse = 9;
            }
            else if (this.ActionIs.Equals("UPSToGeo"))
            {
                #region Default datum set

                // Same fallback as above, but for the UTM-typed UPS source and the geographic
                // destination.
                if (string.IsNullOrEmpty(this.vdObject.SourceUTMDatum)) { this.vdObject.SourceUTMDatum = this.UserSettings.SrcDatum; }
                if (string.IsNullOrEmpty(this.vdObject.DestinationGeoDatum)) { this.vdObject.DestinationGeoDatum = this.UserSettings.DstDatum; }

                #endregion

                // In this direction the source is a UTM-typed coordinate with central-meridian
                // entry disabled, and the destination is geographic.
                this.SrcField = new PCXUserControls.Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.SrcField.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.EnableCM = false;
                this.SrcField.SetPaste((CBUTMPoint != null) ? true : false);
                this.SrcField.CBpointAction += new EventHandler<PCXUserControls.CBAttrib>(this.SrcUTMField_CBpointAction);
                this.SrcField.getNewDatum += new EventHandler(this.bp1_ChangeDatum);

                this.DstField = new PCXUserControls.Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                this.DstField.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
                this.DstField.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
                this.DstField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<PCXUserControls.CBAttrib>(this.DstGeoField_CBpointAction);
                this.DstField.getNewDatum += new EventHandler(this.bp3_ChangeDatum);
                this.SettingsTabToUse = 6;
            }
            // Panel 1 always holds the source field. The Mc/Sf panel sits on whichever side
            // carries UPS coordinates: the source side for UPSToGeo and the destination side for
            // GeoToUPS.
            this.bp1 = new BasePanel1(this.SrcPanel);
            if (POISelection) { this.bp1.AddPanelElement(this.PoiPanel); }
            this.bp1.AddPanelElement(this.SrcField);
            if (this.ActionIs.Equals("UPSToGeo")) { this.bp1.AddPanelElement(this.McSfPanel); }

            //second panel
            this.UPSProjectionParameters = new UPSProjectionPanel();
            // The parameter panel is made editable, and panel 2 is built with no menu panel.
            this.UPSProjectionParameters.Activate(true);
            this.bp2 = new BasePanel2(null);
            this.bp2.AddPanelElement(this.UPSProjectionParameters);

            //third panel
            this.DstPanel = new MenuPanel(POISelection, StorePOI);
            this.DstPanel.AddUpdateDB();
            this.DstPanel.AddStoreDB();
            // The store-file option is switched on from the batch data's output-file flag, or off
            // when there is no batch data.
            bool output = (this.BatchData != null) ? this.BatchData.HasOutputfile() : false;
            this.DstPanel.AddStoreFile(output);
            this.DstPanel.AddPOIExportFile();
            this.DstPanel.UpdatePOI += new EventHandler(this.DstPanel_UpdatePOI);
            this.DstPanel.StorePOI += new EventHandler(this.DstPanel_StorePOI);
            this.DstPanel.SaveToFile += new EventHandler(this.SetOutputFile);
            this.DstPanel.ExportPoiFile += new EventHandler(this.SetExportPOIfile);

            this.bp3 = new BasePanel3(this.DstPanel);
            this.bp3.AddPanelElement(this.DstField);
            if (this.ActionIs.Equals("GeoToUPS")) { this.bp3.AddPanelElement(this.McSfPanel); }

            //define POI lists ,first for the SrcField if that already exists
            this.RefreshPoiList(this.KnownPOIDB.activeStore);

            // Fills the fields from vdObject before the source field's DataChanged handler is
            // attached, so whatever the field raises during this first fill reaches no handler
            // here.
            this.UpdateView();

            // define Event Handlers to/from the Coordinator
            this.SrcField.DataChanged += new EventHandler<ChangedDataType>(this.SrcField_DataChanged);

            //expose panels
            base.AddPanel1Control = this.bp1;
            // In this file the destination field's DataChanged is never subscribed. Its handler is
            // reached only through SetDatum.
            base.AddPanel2Control = this.bp2;
            base.AddPanel3Control = this.bp3;

            //finaly event to do the real calculation
            base.StartCompute += new EventHandler(this.VV_UPSprojection_StartCompute);
        }
        /// <summary>
        /// Any source change makes the current result stale, so the result is cleared first. Only a
        /// datum change also stores the new source datum and redraws the whole view. Any other
        /// change redraws only the destination side, which leaves the user's typed source input
        /// untouched.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                bool dstOny = true;
                //calculated output is no longer valid
                this.CleanResult();
                switch (this.ActionIs)
                {
                    case "GeoToUPS":
                        //new datum selected for source
                        if (e.type == ChangedDataType.cdt.datum)
                        {
                            this.vdObject.SourceGeoDatum = e.NewListItem;
                            dstOny = false;
                        }
                        break;
                    case "UPSToGeo":
                        //new datum selected for source
                        if (e.type == ChangedDataType.cdt.datum)
                        {
                            this.vdObject.SourceUTMDatum = e.NewListItem;
                            dstOny = false;
                        }
                        break;
                }
                this.UpdateView(dstOny);
            }
        }
        /// <summary>
        /// An empty or null database name leaves the POI list and the current store unchanged.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                this.PoiInput1Store = DBName;
                // establish new available points in store and link this to screen
                if (this.ActionIs.Equals("GeoToUPS")) { this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput1Store); }
                else { this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("utm_POINT", this.PoiInput1Store); }
                // Queries the store for point features of the source type, geographic for GeoToUPS
                // and UTM otherwise, and shows them in the POI panel.
                this.PoiPanel.PointOfIntrests = this.selectedPLCP1;
            }
        }
        /// <summary>
        /// Reads the screen first, then stores the source point with the source datum in the
        /// current POI store. An invalid source point is reported and nothing is stored.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            //what is the base datum
            string datumID = this.vdObject.SourceGeoDatum;
            if (this.ActionIs.Equals("UPSToGeo")) { datumID = this.vdObject.SourceUTMDatum; }
            PcxFeature SourceF = this.BP1_ToFeature(false);
            if (SourceF != null) { this.StoreFeatureToDB(SourceF, datumID, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store); }
            else { this.notify("UPS Projection", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }
        /// <summary>
        /// Same as storing, but updates an existing POI in the current store with the current
        /// source point and datum.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            //what is the base datum
            string datumID = this.vdObject.SourceGeoDatum;
            if (this.ActionIs.Equals("UPSToGeo")) { datumID = this.vdObject.SourceUTMDatum; }
            PcxFeature SourceF = this.BP1_ToFeature(false);
            if (SourceF != null) { this.UpdateFeature(SourceF, datumID, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store); }
            else { this.notify("UPS Projection", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            // The filter uses the geometry type of the source side, the same type RefreshPoiList
            // queries.
            string filter = (this.ActionIs.Equals("GeoToUPS")) ? "geo_POINT" : "utm_POINT";
            this.FilterFeature(this.PoiInput1Store, filter);
        }
        /// <summary>
        /// Both clipboard handlers keep paste enabled on the source field before handing the
        /// clipboard request on.
        /// </summary>
        private void SrcGeoField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            CopyPastePoint(e);
        }
        private void SrcUTMField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            CopyPastePoint(e);
        }
        /// <summary>
        /// Reads the screen first so the parameters and Mc/Sf values survive the UpdateView below.
        /// Then the source point is replaced with the selected POI's geometry.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used. Its text is the POI name looked up in the
                // current store.
                FeatureControl kp = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput1Store).FeatureGeo, this.UserSettings, -1);
                if (this.ActionIs.Equals("GeoToUPS")) { this.vdObject.SourceGeoPointObject = kp.Point(); }
                else { this.vdObject.SourceUTMPointObject = kp.Point(); }
                this.UpdateView();
            }
        }
        /// <summary>
        /// Switching POI database reloads the list from the newly selected database.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Saves the screen state and marks panel 1 as the requester before raising ChangeDatum. A
        /// chosen datum then returns through SetDatum to the source handler.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.SetDatumForPanelX = 1;
            if (this.ChangeDatum != null)
            {
                this.ChangeDatum(this, e);
            }
        }
        /// <summary>
        /// With template true, the feature is built from the stored source point without checking
        /// it. With false, it returns null when the point fails IsValidPoint. Geographic points are
        /// tagged in degrees and UPS points in metres.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool TEST = true;
            PcxFeature result = null;
            if (template)
            {
                //template valid values for geo
                if (template == TEST)
                {
                    if (this.ActionIs.Equals("GeoToUPS"))
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                    }
                    else
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.utm);
                        result.CreatePointFeature(this.vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                    }
                }
            }
            else
            {
                if (this.ActionIs.Equals("GeoToUPS"))
                {
                    if (IsValidPoint(this.vdObject.SourceGeoPoint))
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                    }
                }
                else
                {
                    if (IsValidPoint(this.vdObject.SourceUTMPoint))
                    {
                        result = new PcxFeature(PcxFeature.SpecialType.utm);
                        result.CreatePointFeature(this.vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                    }
                }
            }   
            return result;
        }
        /// <summary>
        /// Returns an empty "featureset" element when no source feature could be built. Callers
        /// test HasElements to detect this.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = new XElement("featureset");
            PcxFeature point = this.BP1_ToFeature(template);
            if (point != null) { featureSet.Add(point.Feature()); }
            return featureSet;
        }
        #endregion

        #region basePanel3 part
        /// <summary>
        /// Stores the computed destination point with the destination datum. Like the source
        /// handlers, it writes to the current store PoiInput1Store.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            //what is the base datum
            string datumID = (this.ActionIs.Equals("GeoToUPS")) ? this.vdObject.DestinationUTMDatum : this.vdObject.DestinationGeoDatum;
            PcxFeature DestF = this.BP3_ToFeature();
            if (DestF != null) { this.StoreFeatureToDB(DestF, datumID, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store); }
            else { this.notify("UPS Projection", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }

        }
        /// <summary>
        /// Updates an existing POI with the computed destination point and the datum of the
        /// destination side.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            //what is the base datum
            string datumID = this.vdObject.DestinationUTMDatum;
            if (this.ActionIs.Equals("UPSToGeo")) { datumID = this.vdObject.DestinationGeoDatum; }
            PcxFeature DestF = this.BP3_ToFeature();
            if (DestF != null) { this.UpdateFeature(DestF, datumID, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store); }
            else { this.notify("UPS Projection", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }
        /// <summary>
        /// Clipboard handling on the destination field leaves its paste setting as it is, unlike
        /// the source handlers.
        /// </summary>
        private void DstGeoField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            CopyPastePoint(e);
        }
        private void DstUTMField_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            CopyPastePoint(e);
        }
        /// <summary>
        /// Only datum changes are handled. A new destination datum invalidates the result, is
        /// stored on the side that matches the direction, and only the destination part of the view
        /// is redrawn.
        /// </summary>
        private void DstField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                if (e.type == ChangedDataType.cdt.datum)
                {
                    //calculated output is no longer valid
                    this.CleanResult();
                    //new datum selected for destination
                    if (this.ActionIs.Equals("GeoToUPS")) { this.vdObject.DestinationUTMDatum = e.NewListItem; }
                    else { this.vdObject.DestinationGeoDatum = e.NewListItem; }
                    this.UpdateView(true);
                }
            }
        }
        /// <summary>
        /// Marks panel 3 as the requester, so the datum that comes back through SetDatum goes to
        /// DstField_DataChanged.
        /// </summary>
        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.SetDatumForPanelX = 2;
            if (this.ChangeDatum != null)
            {
                this.ChangeDatum(this, e);
            }
        }
        /// <summary>
        /// Returns null when the destination point is not valid, for example after CleanResult has
        /// cleared it. The store and update handlers report that case as "No proper output value".
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature result = null;
            if (this.ActionIs.Equals("GeoToUPS"))
            {
                if (IsValidPoint(this.vdObject.DestinationUTMPoint))
                {
                    result = new PcxFeature(PcxFeature.SpecialType.utm);
                    result.CreatePointFeature(this.vdObject.DestinationUTMPoint, PcxFeature.metricUnit.m);
                }
            }
            else
            {
                if (IsValidPoint(this.vdObject.DestinationGeoPoint))
                {
                    result = new PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(this.vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg);
                }
            }
            return result;
        }
        #endregion

        #region basePanel2 (center panel) part
        /// <summary>
        /// Copies the screen into vdObject. Every handler that stores, computes or exports calls it
        /// first, so vdObject reflects what the user typed.
        /// </summary>
        private void UpdateParams()
        {
            //all required parameters to the module
            if (this.ActionIs.Equals("GeoToUPS"))
            {
                this.vdObject.SourceGeoPointObject = this.SrcField.Point;
                this.vdObject.DestinationUTMPointObject = this.DstField.Point;
            }
            else
            {
                this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                this.vdObject.DestinationGeoPointObject = this.DstField.Point;
            }
            // The Mc/Sf values and the projection parameters are copied in both directions.
            this.vdObject.McSfValues = this.McSfPanel.Values;
            this.vdObject.ProjectionParameters = this.UPSProjectionParameters.GetUPSPaneldata();
        }

        /// <summary>
        /// With dstOnly true, the source field and projection panel keep what is on screen. The
        /// destination field and Mc/Sf panel are always refreshed from vdObject.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            //all required parameters from the module
            if (this.ActionIs.Equals("GeoToUPS"))
            {
                if (!dstOnly) { this.SrcField.Point = this.vdObject.SourceGeoPointObject; }
                this.DstField.Point = this.vdObject.DestinationUTMPointObject;
            }
            else
            {
                if (!dstOnly) { this.SrcField.Point = this.vdObject.SourceUTMPointObject; }
                this.DstField.Point = this.vdObject.DestinationGeoPointObject;
            }
            this.McSfPanel.Values = this.vdObject.McSfValues;
            // Rewriting the projection panel only on a full refresh keeps unsaved parameter edits
            // during result-only updates.
            if (!dstOnly) { UPSProjectionParameters.SetUPSPaneldata(this.vdObject.ProjectionParameters); }
        }

        /// <summary>
        /// Clears the destination point of the active direction and the Mc/Sf values. It does not
        /// touch the screen until the next UpdateView.
        /// </summary>
        private void CleanResult()
        {
            if (this.ActionIs.Equals("UPSToGeo"))
            {
                this.vdObject.DestinationGeoPointClean();
            }
            else
            {
                this.vdObject.DestinationUTMPointClean();
            }
            this.vdObject.McSfValuesClean();
        }

        private double[] GetSourcePoint()
        {
            if (this.ActionIs.Equals("GeoToUPS"))
            {
                return this.vdObject.SourceGeoPoint;
            }
            else if (this.ActionIs.Equals("UPSToGeo"))
            {
                return this.vdObject.SourceUTMPoint;
            }
            // An unknown action returns a NaN point rather than null.
            return new double[] { Double.NaN, Double.NaN, Double.NaN };
        }

        /// <summary>
        /// Reads the screen and clears the old result, then either sends the work to the batch path
        /// or computes it directly. The wait indicator brackets both paths.
        /// </summary>
        private void VV_UPSprojection_StartCompute(object sender, System.EventArgs e)
        {
            this.UpdateParams();
            //old results should be cleared
            this.CleanResult();
            this.Wait(true);
            //apply for a batch distribution when result needs to be logged
            if(this.UserSettings.LogCalculations || this.IsInputWithFile() || this.ExportPoi)
            {
                // The POI export selection is prepared before the batch content is built.
                if (this.ExportPoi) { this.CreateExportPoiSelection(); }
                // Batch mode is used whenever calculations are logged, the input is a file or POIs
                // are exported. Its result arrives later through SetBatchResult.
                XElement batchinput = CreateBatchContent();
                if (batchinput.HasElements)
                {
                    base.ViewDataObject = this.vdObject;
                    this.InvokeBatch(batchinput, this.UserSettings.IO_format);
                }
                else
                {
                    this.notifyStartBatchError();
                }
            }
            //direct calculation
            else
            {
                this.NoLogCalculation();
            }
            // The file input selection is reset after every compute, batch or direct, so the next
            // run starts from the screen input.
            SrcPanel.ResetFileInputSelection();
            this.Wait(false);
        }

        /// <summary>
        /// Builds Proj4 definitions for the source CRS, the destination CRS and a geographic CRS on
        /// the datum of the UPS side. It transforms the source point, writes the result and the
        /// Mc/Sf values into vdObject, and redraws the destination side. If a datum does not
        /// resolve or the output is not a valid point, the result simply stays cleared.
        /// </summary>
        private void NoLogCalculation()
        {
            bool useProj4 = false;
            double[] normResult = new double[0];
            // For GeoToUPS the array is read as (lon, lat, H), so index 1 is the latitude used for
            // the pole choice.
            double[] normRefP = this.GetSourcePoint();
            if( this.IsValidPoint(normRefP))
            {
                TransformationParameters.TransformationParameters tPars = new TransformationParameters.TransformationParameters();
                Proj4Transformation.Proj4Transformation Proj4T = new Proj4Transformation.Proj4Transformation();
                PCTransGeodetic.PCTransGeodetic PCTG = new PCTransGeodetic.PCTransGeodetic();
                string SRC_id = string.Empty; string DST_id = string.Empty;
                string SRC_Str = string.Empty; string DST_Str = string.Empty;
                string MSCF_Str = string.Empty;
                if (this.ActionIs.Equals("GeoToUPS"))
                {
                    SRC_id = cdRepository.CheckDatumID(this.vdObject.SourceGeoDatum);
                    DST_id = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                    // Both datum IDs must resolve to a non-empty ID. Otherwise no transformation
                    // runs and the cleared result is redrawn.
                    if (SRC_id.Length > 0 && DST_id.Length > 0)
                    {
                        // The geographic definitions get an empty parameter list. Only the
                        // stereographic definition receives UPS parameters.
                        string[] UPSpam = new string[0];
                        //set specifications for source CRS
                        SRC_Str = tPars.CRSPCTrans(SRC_id, "longlat", UPSpam);
                        //structure MSCF needs the scalefactor in this refsys
                        MSCF_Str = tPars.CRSPCTrans(DST_id, "longlat", UPSpam);

                        //switch to North or South Pole projection for destinationCRS
                        bool isAboveLatZeroDegrees = (normRefP[1] < 0) ? true : false;
                        // The flag is true when the source latitude is negative.
                        // UPSProjectionParamsForCRS_sa turns it into the projection parameters for
                        // the destination definition.
                        UPSpam = this.vdObject.UPSProjectionParamsForCRS_sa(isAboveLatZeroDegrees);
                        DST_Str = tPars.CRSPCTrans(DST_id, "stere", UPSpam);

                        if (SRC_Str != null && DST_Str != null)
                        {
                            useProj4 = true;
                        }
                    }
                }
                else if (this.ActionIs.Equals("UPSToGeo"))
                {
                    SRC_id = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                    DST_id = cdRepository.CheckDatumID(this.vdObject.DestinationGeoDatum);
                    if (SRC_id.Length > 0 && DST_id.Length > 0)
                    {
                        //switch to North or South Pole projection for sourceCRS
                        bool isAboveLatZeroDegrees = (normRefP[3] == 1) ? true : false;
                        // The flag at index 3 is read first and then reset to 0, so partpoint
                        // below gets 0 in its third place instead of the flag. For example, {X, Y,
                        // a, 1} gives flag true and partpoint {X, Y, 0}.
                        if (normRefP[3] == 1) { normRefP[3] = 0;  }
                        string[] UPSpam = this.vdObject.UPSProjectionParamsForCRS_sa(isAboveLatZeroDegrees);
                        SRC_Str = tPars.CRSPCTrans(SRC_id, "stere", UPSpam);

                        UPSpam = new string[0];
                        // Here the geographic CRS for Mc/Sf is built on the source datum, because
                        // the source is the UPS side.
                        MSCF_Str = tPars.CRSPCTrans(SRC_id, "longlat", UPSpam);
                        DST_Str = tPars.CRSPCTrans(DST_id, "longlat", UPSpam);

                        if (SRC_Str != null && DST_Str != null)
                        {
                            useProj4 = true;
                        }
                    }
                }
                if (useProj4)
                {
                    // structure norminput is (lon, lat, H) 
                    double[] partpoint = new double[3];
                    // A point with more than three elements drops index 2 and uses index 3 as the
                    // third value. A point with three elements or fewer is used as it is.
                    if (normRefP.Count() > 3)
                    { partpoint[0] = normRefP[0]; partpoint[1] = normRefP[1]; partpoint[2] = normRefP[3]; }
                    else { partpoint = normRefP; }
                    normResult = Proj4T.Transform(SRC_Str, partpoint, DST_Str);

                    #region arrange output
                    // A result shorter than three elements or failing validation ends the run with
                    // only a destination redraw, so the cleared result stays visible and no
                    // notification is shown.
                    if (normResult.Length < 3 || !IsValidPoint(normResult)) { useProj4 = false; this.UpdateView(true); return; }
                    if (this.ActionIs.Equals("GeoToUPS"))
                    {
                        // structure to set onto the UPSpoint  is (X, Y, sq, H)
                        normResult[2] = (normRefP[1] < 0) ? 1 : 0;
                        // Index 2 of the result is overwritten with the hemisphere flag: 1 for a
                        // negative source latitude, 0 otherwise, matching what SetBatchResult
                        // stores.
                        this.vdObject.DestinationUTMPoint = normResult;

                        //direct enter the sf and Mc into the screen
                        if (!string.IsNullOrEmpty(MSCF_Str))
                        {
                            // Transforms the same input into the geographic CRS of the UPS datum.
                            // Element 0 of that result becomes Mc, and elements 1 and 0 are passed
                            // to the scale factor calculation.
                            double[] partdec = Proj4T.Transform(SRC_Str, partpoint, MSCF_Str);
                            // Axis and flattening come from the ellipsoid named in MSCF_Str, so
                            // the scale factor uses the UPS-side datum.
                            AxisAndFlattening aAf = GetAxisFlat(MSCF_Str);
                            // MC is first double
                            this.vdObject.McSfValues.Mc = partdec[0];
                            // The projected offsets are the computed X and Y minus the false
                            // origin. For example, X = 2500 with a false easting of 1000 gives
                            // 1500.
                            this.vdObject.McSfValues.Sf = PCTG.ScaleFactorUPS(aAf.Axis, aAf.Flattening, partdec[1], partdec[0],
                                                                        false, normResult[0] - this.vdObject.ProjectionParameters.FalseEasting,
                                                                        normResult[1] - this.vdObject.ProjectionParameters.FalseNorthing);
                        }
                    }
                    else
                    {
                        // structure to set onto the geo point is (lon, lat, H)
                        this.vdObject.DestinationGeoPoint = normResult;

                        //direct enter the sf and Mc into the screen
                        if (!string.IsNullOrEmpty(MSCF_Str))
                        {
                            double[] partdec = Proj4T.Transform(SRC_Str, partpoint, MSCF_Str);
                            AxisAndFlattening aAf = GetAxisFlat(MSCF_Str);
                            //MC is first double
                            this.vdObject.McSfValues.Mc = partdec[0];
                            // In this direction the offsets come from the input UPS coordinates in
                            // partpoint, not from the geographic result.
                            this.vdObject.McSfValues.Sf = PCTG.ScaleFactorUPS(aAf.Axis, aAf.Flattening, partdec[1], partdec[0],
                                                                        false, partpoint[0] - this.vdObject.ProjectionParameters.FalseEasting,
                                                                        partpoint[1] - this.vdObject.ProjectionParameters.FalseNorthing);
                        }
                    }
                    #endregion

                }
                // Runs whether or not a transformation happened, so the destination side always
                // shows the current, possibly cleared, result.
                this.UpdateView(true);
            }
            else
            {
                // Only an invalid source point is reported. Datum and transformation failures
                // above finish silently.
                this.notify("UPS Projection", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Builds batch XML: the source feature set plus source and target CRS definitions and
        /// flags for file count, module ID, target type and unit. When the datums do not resolve,
        /// the bare feature set is returned instead. When that set is empty, callers report a batch
        /// start error.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            //default values
            PcxFeature.SpecialType sType = PcxFeature.SpecialType.geo;
            // The geographic type and degree unit are only starting values. Each direction sets
            // its target type and unit once its datums resolve.
            PcxFeature.metricUnit mUnit = PcxFeature.metricUnit.deg;

            // get the proj4 strings
            PcxFeature SelectedCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na); ;
            PcxFeature TargetCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool execute = false;
            
            // With file input, the feature set is built in template mode from the stored source
            // point without the validity check.
            XElement innerXML = CreateFeatureSet(this.IsInputWithFile());
            if (innerXML.HasElements)
            {
                if (this.ActionIs.Equals("GeoToUPS"))
                {
                    string SRC_id = cdRepository.CheckDatumID(this.vdObject.SourceGeoDatum);
                    string DST_id = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                    if (SRC_id.Length > 0 && DST_id.Length > 0)
                    {
                        //set specifications for source CRS
                        SelectedCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(SRC_id), "PCTrans");

                        //switch to North or South Pole projection for destinationCRS
                        bool isAboveLatZeroDegrees = (this.vdObject.SourceGeoPoint[1] < 0) ? true : false;
                        // The target is a stereographic CRS on the destination datum. The UPS
                        // parameters for the hemisphere are added to it through
                        // UPSProjectionParamsForCRS, not the _sa variant used in the direct
                        // calculation.
                        TargetCRS.CreateCoordinateReferenceSystem("stere", cdRepository.GetDatumString(DST_id), "PCTrans");
                        TargetCRS.AddProj4ParamsToCRS(this.vdObject.UPSProjectionParamsForCRS(isAboveLatZeroDegrees));
                       
                        sType = PcxFeature.SpecialType.utm;
                        mUnit = PcxFeature.metricUnit.m;
                        if (SelectedCRS != null && TargetCRS != null) { execute = true; }
                    }
                }
                else if (this.ActionIs.Equals("UPSToGeo"))
                {
                    //switch to North or South Pole projection for sourceCRS
                    bool isAboveLatZeroDegrees = (this.vdObject.SourceUTMPoint[3] == 1) ? true : false;
                    // As in the direct calculation, index 3 is read as the hemisphere flag and
                    // reset to 0 when it was 1. For example, a flag of 1 selects the same
                    // projection parameters that NoLogCalculation uses.
                    double[] mypoint = this.vdObject.SourceUTMPoint;
                    if (mypoint[3] == 1) { mypoint[3] = 0; }

                    string SRC_id = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                    string DST_id = cdRepository.CheckDatumID(this.vdObject.DestinationGeoDatum);
                    if (SRC_id.Length > 0 && DST_id.Length > 0)
                    {
                        //switch to North or South Pole projection for sourceCRS
                        SelectedCRS.CreateCoordinateReferenceSystem("stere", cdRepository.GetDatumString(SRC_id), "PCTrans");
                        // The source is the stereographic CRS, and it gets the
                        // hemisphere-dependent UPS parameters. The target is plain geographic on
                        // the destination datum.
                        SelectedCRS.AddProj4ParamsToCRS(this.vdObject.UPSProjectionParamsForCRS(isAboveLatZeroDegrees));


                        TargetCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(DST_id), "PCTrans");
                        sType = PcxFeature.SpecialType.geo;
                        mUnit = PcxFeature.metricUnit.deg;
                        if (SelectedCRS != null && TargetCRS != null) { execute = true; }
                    }
                }
            }
            if (execute)
            {
                XElement batchFlags = new XElement("batchflags");
                // FilesToCreate is 0 for a normal compute and the requested count when called from
                // CreateBatchFiles.
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                batchFlags.Add(new XElement("trxCode", this.Module.Id));
                batchFlags.Add(new XElement("targetType", sType));
                batchFlags.Add(new XElement("targetUnit", mUnit));

                // A single process step joins the two CRS definitions with the input features.
                // SetBatchInput then wraps it with the flags and the module name.
                XElement processStep = CreateStep(SelectedCRS, TargetCRS, innerXML, FilesToCreate);
                return SetBatchInput(processStep, null, batchFlags, this.Module.Name) ;
            }
            return innerXML;
        }
        #endregion     
    }
}
