/*
 * Shows the height of one geographic point in three references (NLGEO2018/NAP, LAT 2018 and the
 * ellipsoid), using three separation values found for that point. The panels are built once in the
 * constructor. UpdateParams copies what the panels show into vdObject, and UpdateView works out
 * the three result heights from vdObject and writes them back to the panels. Compute takes one of
 * two routes. The batch route is used for logging, file input or POI export, and its outcome comes
 * back through SetBatchResult. The direct route (NoLogCalculation) moves the point into ETRS89 and
 * asks a grid service for the separations. Any edit of the source point clears the separations and
 * results to NaN until the next compute.
 */
using PCXFeature;
using PCXLibrary;
using PCXUserControls;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for TidalCorrection.xaml
    /// </summary>
    public partial class TidalCorrection : BaseScreen
    {
        #region specific panels
        /// <summary>
        /// Left-hand panel: source menu, the optional POI picker, the coordinate field and the
        /// input height.
        /// </summary>
        private BasePanel1 bp1;
        /// <summary>
        /// Middle panel; it is built with no menu and gets no elements here.
        /// </summary>
        private BasePanel2 bp2;
        /// <summary>
        /// Right-hand panel: the three separation values and the three result heights.
        /// </summary>
        private BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private RDHeightPanel RDHgtField;
        /// <summary>
        /// Result heights, addressed by index 1 to 3; UpdateParams and UpdateView read and write
        /// the same index for the same reference.
        /// </summary>
        private BaseValuePanel LAT2018Panel;//overrule title
        /// <summary>
        /// Shows and edits the three separation values (LAT18G, LAT18E, LAT18S) held in
        /// vdObject.TideCorrectionInfo.
        /// </summary>
        private TideCorrectionPanel TideCorrectionParameters;
        private BaseDivider Spacer1;
        private BaseDivider Spacer3;
        private MenuPanel DstPanel;
        #endregion
        #region specific data
        /// <summary>
        /// State shared by the panels, the compute routes and the batch result. UpdateParams writes
        /// it from the panels, and UpdateView reads it back.
        /// </summary>
        private PCXModules.ModuleData.vdTidalReduction vdObject;
        /// <summary>
        /// Set to 1 by bp1_ChangeDatum; SetDatum applies a datum to SrcField only while it is 1.
        /// </summary>
        private int SetDatumForPanelX;
        private module Module;
        private string ActionIs;
        #endregion

        /// <summary>
        /// Raised when the source field asks for a new datum, so the host can choose one and call
        /// SetDatum back.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// The services and settings are stored before InitializeScreen runs, because building the
        /// panels reads UserSettings, KnownPOIDB and vdObject.
        /// </summary>
        public TidalCorrection(ModuleData.vdTidalReduction VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint)
        {
            InitializeComponent();

            this.vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            InitializeScreen(CBGeoPoint);
            this.Loaded += new System.Windows.RoutedEventHandler(TidalCorrection_Loaded);
        }

        #region overriding from BaseScreen
        /// <summary>
        /// Hands a clipboard point straight to the source coordinate field.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }
        /// <summary>
        /// After the datum changes, the panels are captured and then SrcField_DataChanged runs, so
        /// the separations and results go to NaN until the next compute.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            if (SetDatumForPanelX == 1)
            {
                SrcField.ChangeDatum(datumID);
            }
            UpdateParams();
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }
        /// <summary>
        /// Parses a batch reply. A single-feature reply loads the separations into vdObject and
        /// refreshes the heights; other replies only notify. A missing element or a bad number
        /// throws, and the catch turns that into an error notification.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                var result = new batchResult(batchResult);
                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        string rt = string.Empty;
                        if (result.HasOneFeature())
                        {
                            foreach (XElement feature in result.featureSet())
                            {
                                // The counter restarts for each outer element, so only the first
                                // "feature" child of each one is read; later ones are skipped.
                                int fcnt = 0;
                                foreach (XElement ffeature in feature.Elements("feature"))
                                {
                                    if (fcnt == 0)
                                    {
                                        XElement TideReduction = ffeature.Element("TideReduction");
                                        // Values are parsed with the invariant culture, so a
                                        // decimal point is expected whatever the user's locale.
                                        vdObject.TideCorrectionInfo.LAT18G = Convert.ToDouble(TideReduction.Element("LAT18G").Value, CultureInfo.InvariantCulture);
                                        vdObject.TideCorrectionInfo.LAT18E = Convert.ToDouble(TideReduction.Element("LAT18E").Value, CultureInfo.InvariantCulture);
                                        vdObject.TideCorrectionInfo.LAT18S = Convert.ToDouble(TideReduction.Element("LAT18S").Value, CultureInfo.InvariantCulture);
                                        fcnt++;
                                    }
                                }
                            }
                            rt = "Action Logged in session file.";
                        }
                        else
                        {
                            rt = "Batch process done.";
                        }
                        // True keeps the source field as it is and only recomputes and shows the
                        // heights.
                        UpdateView(true);
                        notify("Batch", "", rt, GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A reply without features can report a batch file, a feature file or
                        // both, and each one gets its own notification.
                        if (result.IsBatchFile())
                        {
                            notify("Batch", result.BatchFile(), "create file",
                                GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                        if (result.IsFeatureFile())
                        {
                            notify("Batch", result.FeatureFile(), "create file",
                                GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", result.BatchError(), "Error in Batch",
                        GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result",
                    GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// Syncs vdObject from the panels first, so the exported object matches the screen.
        /// </summary>
        public override void GetViewDataObject()
        {
            UpdateParams();
            ViewDataObject = vdObject;
        }
        public override DataFormat GetIODataFormat()
        {
            return UserSettings.IO_format;
        }
        public override void SetIODataFormat(DataFormat DF)
        {
            UserSettings.IO_format = DF;
        }
        /// <summary>
        /// With template set, the schema holds a point feature even when the current point is not
        /// valid.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }
        /// <summary>
        /// FilesToCreate ends up in the batch flags. An element-free batch means the input or datum
        /// failed the checks, and it is reported instead of run.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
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
        #endregion
        #region overriding from UserControl
        #region Panel lay-out and content setting
        /// <summary>
        /// Panels are rendered only after the control has loaded, passing along the input and
        /// output file settings.
        /// </summary>
        private void TidalCorrection_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }
        #endregion
        #endregion
        #region Module specific init methodes
        /// <summary>
        /// Builds the three panels, wires their events and fills them from vdObject. It then hands
        /// the panels to the base screen and hooks StartCompute.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBGeoPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;
            Spacer1 = new BaseDivider();
            Spacer1.setsize(200, 50, 0);
            Spacer3 = new BaseDivider();
            Spacer3.setsize(200, 50, 0);

            // A module object with no source datum falls back to the user's default.
            if (string.IsNullOrEmpty(vdObject.SourceGeoDatum))
            {
                vdObject.SourceGeoDatum = UserSettings.SrcDatum;
            }
            //use the same type part 1 and 3
            bool PoiExist = (KnownPOIDB.DBNames().Count() > 0) ? true : false;
            // Storing or updating POIs needs a database and write access for the current user.
            bool AllowStoreP = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User); // Need DB and write access

            SrcPanel = new MenuPanel(PoiExist, AllowStoreP);
            SrcPanel.SetDefaultBP1();
            // -1 is passed when there is no earlier batch whose input type could be preselected.
            int lastused1 = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(lastused1, 2);
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);
            // The label text is shown when the chosen store has no points.
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);
            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            // The height is taken from RDHgtField, not from the coordinate field.
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            // Paste starts enabled only when the screen opened with a clipboard point.
            SrcField.SetPaste((CBGeoPoint != null) ? true : false);
            SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);
            SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);

            RDHgtField = new RDHeightPanel();
            RDHgtField.MSLVisible = false;
            // The input height starts at 0, and the MSL option is hidden, leaving the three
            // references that UpdateParams maps.
            RDHgtField.Hoogte = 0;
            bp1 = new BasePanel1(SrcPanel);
            // The POI picker is added only when at least one POI database name exists.
            if (PoiExist)
            {
                bp1.AddPanelElement(PoiPanel);
            }
            bp1.AddPanelElement(SrcField);
            bp1.AddPanelElement(Spacer1);
            bp1.AddPanelElement(RDHgtField);

            bp2 = new BasePanel2(null);
            TideCorrectionParameters = new TideCorrectionPanel();
            TideCorrectionParameters.Field3Visible = System.Windows.Visibility.Visible;
            TideCorrectionParameters.SetAccuracy(UserSettings.Height);
            // The label order follows the panel's three fields.
            TideCorrectionParameters.SetAdditionalHeightLabelText(" above ellipsoid", " above ellipsoid", " above LAT2018");
            LAT2018Panel = new BaseValuePanel();
            LAT2018Panel.SetAccuracy("3");//HDGTACC
            LAT2018Panel.Activate(false);
            // Index 1 holds the NAP height, 2 the LAT 2018 height and 3 the ellipsoidal height,
            // matching the branches in UpdateView.
            LAT2018Panel.SetLabel("Height:", 1);
            LAT2018Panel.SetLabel("Height:", 2);
            LAT2018Panel.SetLabel("Height:", 3);
            LAT2018Panel.SetAdditionalHeightLabeltext("m. above NLGEO2018/NAP", 1);
            LAT2018Panel.SetAdditionalHeightLabeltext("m. above LAT 2018", 2);
            LAT2018Panel.SetAdditionalHeightLabeltext("m. above ellipsoid", 3);

            DstPanel = new MenuPanel(PoiExist, AllowStoreP);
            // Preselects storing to file when an earlier batch had an output file.
            bool lastused3 = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(lastused3);
            DstPanel.AddPOIExportFile();
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(TideCorrectionParameters);
            bp3.AddPanelElement(Spacer3);
            bp3.AddPanelElement(LAT2018Panel);
            // The POI list and view are filled before DataChanged is hooked, so these first writes
            // to the source field cannot reach SrcField_DataChanged and clear the stored values.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            SettingsTabToUse = 8;
            // The compute button leads to TidalCorrection_StartCompute.
            StartCompute += new EventHandler(TidalCorrection_StartCompute);
        }
        /// <summary>
        /// A null or empty name is ignored. Otherwise the store becomes the active input store and
        /// its point geometries fill the picker.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }
        /// <summary>
        /// BP1_ToFeature returns null for an invalid point, and then nothing is stored and an error
        /// is shown.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            PcxFeature f = BP1_ToFeature(false);
            if (f != null)
            {
                StoreFeatureToDB(f, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            { notify("Tidal reduction", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }
        /// <summary>
        /// Same checks as storing, but an existing feature in the active store is updated.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            PcxFeature f = BP1_ToFeature(false);
            if (f != null)
            {
                UpdateFeature(f, vdObject.SourceGeoDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            { notify("Tidal reduction", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error); }
        }
        /// <summary>
        /// Applies the point-geometry filter to the active input store.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, System.EventArgs e)
        {
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_POINT");
        }
        /// <summary>
        /// A clipboard action turns paste on before the point is handled by the base screen.
        /// </summary>
        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }
        /// <summary>
        /// Any edit of the point voids the fetched separations. True keeps the freshly edited point
        /// from being overwritten by vdObject.
        /// </summary>
        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            CleanResult();
            UpdateView(true);
        }
        /// <summary>
        /// Panel values are captured first so that other edits survive. Only the first newly
        /// selected POI is used, and the full UpdateView pushes its point into the source field.
        /// </summary>
        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                vdObject.SourceGeoPointObject = fc.Point();
                UpdateView();
            }
        }
        /// <summary>
        /// Switching databases reloads the picker from the first selected name.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }
        /// <summary>
        /// Captures the panels and marks the source field as the one that SetDatum should change,
        /// then asks the host for a datum.
        /// </summary>
        private void bp1_ChangeDatum(object sender, System.EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;
            if (this.ChangeDatum != null)
            {
                this.ChangeDatum(this, e);
            }
        }
        /// <summary>
        /// In template mode a point feature is built without checking the point, for schemas and
        /// file input. Otherwise an invalid point gives null.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool type = true;
            PcxFeature f = null;
            if (template)
            {
                if (template == type)
                {
                    f = new PcxFeature(PcxFeature.SpecialType.geo);
                    f.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.SourceGeoPoint))
                {
                    f = new PcxFeature(PcxFeature.SpecialType.geo);
                    f.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            return f;
        }
        /// <summary>
        /// Returns an element-free "featureset" when no feature could be built, and callers use
        /// HasElements to detect that.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement featureset = new XElement("featureset");
            PcxFeature f = BP1_ToFeature(template);
            if (f != null)
            {
                featureset.Add(f.Feature());
            }
            return featureset;
        }
        #endregion
        #region update methodes
        /// <summary>
        /// Copies every panel value into vdObject, including the separations typed into the
        /// parameter panel and the heights now shown.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourceGeoPointObject = SrcField.Point;
            vdObject.InputHeight = RDHgtField.GetNumD();
            // NAP is the fallback when neither the ellipsoid nor LAT is selected.
            vdObject.InputHeightType = (RDHgtField.IsEllipsHeightReference) ? "ELL" :
                (RDHgtField.IsLATHeightReference) ? "LAT" : "NAP";
            vdObject.TideCorrectionInfo = TideCorrectionParameters.TideCorrectionPaneldata;
            vdObject.ResultHeight1 = LAT2018Panel.GetHeight(1);
            vdObject.ResultHeight2 = LAT2018Panel.GetHeight(2);
            vdObject.ResultHeight3 = LAT2018Panel.GetHeight(3);
        }
        /// <summary>
        /// Works out all three heights from the input height and the separations, then shows them.
        /// If no reference is selected, the earlier results are kept. With stdOnly the source field
        /// is left alone.
        /// </summary>
        private void UpdateView(bool stdOnly = false)
        {
            if (!stdOnly)
            {
                SrcField.Point = vdObject.SourceGeoPointObject;
            }
            TideCorrectionParameters.TideCorrectionPaneldata = vdObject.TideCorrectionInfo;
            // Example: NAP input 1.0 with LAT18S 2.0 and LAT18G 43.0 gives 1.0, 3.0 and 44.0.
            if (RDHgtField.IsNAPHeightReference)
            {
                vdObject.ResultHeight1 = vdObject.InputHeight;
                vdObject.ResultHeight2 = vdObject.InputHeight + vdObject.TideCorrectionInfo.LAT18S;
                vdObject.ResultHeight3 = vdObject.InputHeight + vdObject.TideCorrectionInfo.LAT18G;
            }
            else if (RDHgtField.IsLATHeightReference)
            {
                // LAT input: subtracting LAT18S gives NAP, and adding LAT18E gives the ellipsoidal
                // height.
                vdObject.ResultHeight1 = vdObject.InputHeight - vdObject.TideCorrectionInfo.LAT18S;
                vdObject.ResultHeight2 = vdObject.InputHeight;
                vdObject.ResultHeight3 = vdObject.InputHeight + vdObject.TideCorrectionInfo.LAT18E;
            }
            else if (RDHgtField.IsEllipsHeightReference)
            {
                // Ellipsoidal input: subtracting LAT18G gives NAP, and subtracting LAT18E gives
                // LAT. Any NaN separation makes its result NaN as well.
                vdObject.ResultHeight1 = vdObject.InputHeight - vdObject.TideCorrectionInfo.LAT18G;
                vdObject.ResultHeight2 = vdObject.InputHeight - vdObject.TideCorrectionInfo.LAT18E;
                vdObject.ResultHeight3 = vdObject.InputHeight;
            }
            LAT2018Panel.SetHeight(vdObject.ResultHeight1, 1);
            LAT2018Panel.SetHeight(vdObject.ResultHeight2, 2);
            LAT2018Panel.SetHeight(vdObject.ResultHeight3, 3);
        }
        /// <summary>
        /// NaN marks the values as not computed, and they stay NaN in every result of UpdateView
        /// until new separations arrive.
        /// </summary>
        private void CleanResult()
        {
            vdObject.TideCorrectionInfo.LAT18S = Double.NaN;
            vdObject.TideCorrectionInfo.LAT18G = Double.NaN;
            vdObject.TideCorrectionInfo.LAT18E = Double.NaN;

            vdObject.ResultHeight1 = Double.NaN;
            vdObject.ResultHeight2 = Double.NaN;
            vdObject.ResultHeight3 = Double.NaN;
        }
        #endregion
        #region Computing Methodes
        /// <summary>
        /// Uses the batch route when calculations are logged, input comes from a file or POIs are
        /// exported. Otherwise it computes directly. The wait state covers both routes.
        /// </summary>
        private void TidalCorrection_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            // Old separations are cleared after capture, so a failed compute cannot leave stale
            // heights.
            CleanResult();
            Wait(true);
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi)
                {
                    CreateExportPoiSelection();
                }
                XElement Batch = CreateBatchContent();
                if (Batch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(Batch, UserSettings.IO_format);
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
            // The file input choice is reset after each compute.
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }
        /// <summary>
        /// Moves the point from its source datum into ETRS89 longitude and latitude, then reads the
        /// separations from the LAT2018 grid. An unknown datum, an invalid point, a missing CRS
        /// string or a short grid reply ends in the error notification.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] p1 = vdObject.SourceGeoPoint;
            bool DoneMessage = false;
            string p1_datum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
            string etrs89cs = "ETRS89;ETRS89;Europe";
            if (IsValidPoint(p1) && p1_datum.Length > 0)
            {
                var p = new TransformationParameters.TransformationParameters();
                string[] defaultGridFormats = new string[] { };
                string p1LonLat = p.CRSPCTrans(p1_datum, "longlat", defaultGridFormats);
                string p1LonLat_etrs89 = p.CRSPCTrans(etrs89cs, "longlat", defaultGridFormats);
                if (p1LonLat != null)
                {
                    var t = new Proj4Transformation.Proj4Transformation();
                    var g = new GridService.GridService();
                    double[] transformPoint = t.Transform(p1LonLat, p1, p1LonLat_etrs89);
                    double[] lat18one = g.GetLAT2018GES(transformPoint);
                    // At least four values are needed, and indexes 0, 1 and 2 fill LAT18G, LAT18E
                    // and LAT18S.
                    if (lat18one.Length > 3)
                    {
                        vdObject.TideCorrectionInfo.LAT18G = lat18one[0];
                        vdObject.TideCorrectionInfo.LAT18E = lat18one[1];
                        vdObject.TideCorrectionInfo.LAT18S = lat18one[2];
                        DoneMessage = true;
                    }
                }
            }
            if (DoneMessage)
            {
                UpdateView(true);
            }
            else
            {
                notify("Tidal reduction", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        /// <summary>
        /// Builds a batch whose one step transforms the feature set from the source datum to ETRS89
        /// longitude and latitude. Stage and jobOption stay null. If the datum is unknown or there
        /// is no feature, the bare feature set is returned instead.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            XElement TransformationStep = null;
            XElement Stage = null;
            XElement jobOption = null;
            bool BatchIsReady = false;
            string s_datum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
            // With file input, a template feature stands in for the current point.
            XElement featureset = CreateFeatureSet(IsInputWithFile());
            if (featureset.HasElements && s_datum.Length > 0)
            {
                string etrs89cs = "ETRS89;ETRS89;Europe";
                PcxFeature p1Current = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                p1Current.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(s_datum), "PCTrans");
                PcxFeature p1etrs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                p1etrs.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(etrs89cs), "PCTrans");
                TransformationStep = CreateStep(p1Current, p1etrs, featureset, FilesToCreate);
                BatchIsReady = true;
            }
            if (BatchIsReady)
            {
                XElement BatchFlags = new XElement("batchflags");
                // The flags carry the requested file count, the module ID, the default target type
                // and the metre unit.
                BatchFlags.Add(new XElement("createFiles", FilesToCreate));
                BatchFlags.Add(new XElement("trxCode", Module.Id));
                BatchFlags.Add(new XElement("targetType", default(PcxFeature.SpecialType)));
                BatchFlags.Add(new XElement("targetUnit", PcxFeature.metricUnit.m));
                return SetBatchInput(TransformationStep, Stage, BatchFlags, Module.Name, jobOption);
            }
            return featureset;
        }
        #endregion
    }
}
