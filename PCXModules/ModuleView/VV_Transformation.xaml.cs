/*
 * Transforms a single point between two coordinate reference systems, and the pair of systems is
 * fixed by the module's action string, which is read once in the constructor. InitializeScreen
 * builds the source and destination coordinate fields, the projection parameter panels and the
 * convergence/scale-factor panels for that action, then places them on three base panels.
 * UpdateParams copies user edits from the controls into the shared vdObject, and UpdateView copies
 * vdObject back into the controls; almost every handler calls UpdateParams first so that vdObject
 * matches the screen. A compute request either runs the transformation locally in
 * NoLogCalculation, or builds a batch request from two CRS features and the source feature set,
 * whose reply comes back through SetBatchResult. Nearly every method switches on the same seven
 * action strings, so a new action needs a matching branch in each of them.
 */
namespace PCXModules.ModuleView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    using PCXFeature;
    using PCXModules.Converter;
    using PCXUserControls;

    /// <summary>
    /// This screen is used to Transform Coordinates between geodetic Koordinate Reference Systems (CRSs).
    /// These CRSs are the combination of 2 datums with a coordinate system as a result of a mapprojection
    /// or geocentric coordinate system.
    /// The transforms implemented in this PCTransMobile module are visualised in the Action attribute.
    /// This Action refers to gthe background system to be used.
    /// UTMToTM	Universal Transmerkator to Transmerkator (Netherlands) CRSs transform
    /// RDToUTM RDNAP to UTM CRS transform
    /// UTMToRD UTM to RDNAP CRS transform
    /// RDToMerca RDNAP to Mercator CRS transform
    /// MercaToRD Mercator to RDNAP CRS transform
    /// LamToUTM BelgianLambert to UTM CRS transform
    /// UTMToLam UTM to BelgianLambert  CRS transform
    /// user can request to store the result of a transformation in a flat file or in a feature database.
    /// </summary>
    public partial class VV_Transformation : BaseScreen
    {
        #region Fields ( to work with )
        /// <summary>
        /// The three containers are created in InitializeScreen and rendered in the Loaded handler:
        /// bp1 holds the source side, bp2 the middle parameter panel and bp3 the destination side.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        /// <summary>
        /// Source menu panel. Its events are wired in InitializeScreen to POI filtering and
        /// updating and to reading input from flat or XML files.
        /// </summary>
        private MenuPanel SrcPanel;
        /// <summary>
        /// List of known points from the active POI store. It is added to bp1 only when at least
        /// one POI database name exists.
        /// </summary>
        private KnownPLCPanel PoiPanel;
        /// <summary>
        /// Editable source coordinate field. Its coordinate type (utm, rd or xyz) is set per action
        /// in InitializeScreen.
        /// </summary>
        private Coordinator SrcField;
        /// <summary>
        /// Always created. When TransformationParametersDst is null it is the only parameter panel
        /// and sits in bp2; otherwise it moves to bp1 next to the source field.
        /// </summary>
        private BaseProjectionPanel TransformationParametersSrc;
        /// <summary>
        /// Created only for UTMToTM, LamToUTM and UTMToLam and null for the other actions.
        /// SaveTransformationParams and UpdateView touch it only in those three branches.
        /// </summary>
        private BaseProjectionPanel TransformationParametersDst;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        /// <summary>
        /// McSfPanel1 and McSfPanel2 show the convergence and scale factor of the source and
        /// destination point. UpdateParams and UpdateView exchange them with vdObject.McSf1Values
        /// and McSf2Values.
        /// </summary>
        private MCSFpanel McSfPanel1;
        private MCSFpanel McSfPanel2;

        /// <summary>
        /// Shared state of the screen: points, datums, projection parameters and MC/SF values for
        /// every action. GetViewDataObject and the batch calls hand this same object to the base
        /// screen.
        /// </summary>
        private ModuleData.vdTransformation vdObject;
        /// <summary>
        /// Geometry names used to query POIs. ActionFeature1 is passed to SetGeometryQuery in
        /// RefreshPoiList and to FilterFeature.
        /// </summary>
        private string ActionFeature1;
        private string ActionFeature2;
        /// <summary>
        /// Set to 1 by bp1_ChangeDatum and to 2 by bp3_ChangeDatum. SetDatum sends any value other
        /// than 1, including the initial 0, to the destination field.
        /// </summary>
        private int SetDatumForPanelX;
        private PCXLibrary.module Module;
        /// <summary>
        /// Action string that selects the branch in nearly every method. It is assigned once in the
        /// constructor and must be known before InitializeScreen runs.
        /// </summary>
        private string ActionIs;
        #endregion

        #region Special event Properties
        /// <summary>
        /// Occurs when ChangeDatum.
        /// </summary>
        public event EventHandler ChangeDatum;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="VV_Transformation" /> class.
        /// A ViewVerbinder object that handles the View events, communicates with the data tier and controls the main window,
        /// can also user this screen.
        /// For this it needs to create this class and call its InitializeComponent() and TransformationControl() procedures.
        /// </summary>
        /// <param name="VD">The module data.</param>
        /// <param name="moduleInfo">The module Information.</param>
        /// <param name="pdl">The PCTramsData Layer.</param>
        /// <param name="userPrefs">The user preferences.</param>
        /// <param name="CDRepository">The CurveDatumRepository.</param>
        /// <param name="PoiDBs">The poi dBs.</param>
        public VV_Transformation(ModuleData.vdTransformation VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl, PCXLibrary.Defaults userPrefs, PCXLibrary.DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, XYZCoordinate CBXYZPoint, UTMCoordinate CBUTMPoint, RDCoordinate CBRDPoint)
        {
            // Loads the XAML-defined part of the screen before any panel is built in
            // InitializeScreen.
            InitializeComponent();

            // The data layer, settings, datum repository and POI handler assigned here are all
            // read by InitializeScreen, so these assignments have to come before that call.
            this.vdObject = VD;
            this.PCTransDataLayer = pdl;
            this.UserSettings = userPrefs;
            this.cdRepository = CDRepository;
            this.KnownPOIDB = PoiDBs;
            this.Module = moduleInfo;
            this.ActionIs = this.Module.Acronym(0); // action for transformation module is in b2 element

            // The three clipboard points are only tested for null, and the result decides whether
            // pasting is enabled on the source field for the matching coordinate type.
            this.InitializeScreen(CBUTMPoint, CBXYZPoint, CBRDPoint);

            // Rendering of the base panels is postponed to Loaded; by then FileWithInputData and
            // FileForOutputData hold whatever was set after construction.
            this.Loaded += this.VV_Transformation_Loaded;
        }
        #endregion

        #region Funtions that can be called from outside
        /// <summary>
        /// Auto-generated for PC XPRESS CLASS.
        /// In the OldView the clicked coordinates are send to the View
        /// in the dynamic View the modules have to process that information
        /// </summary>
        /// <param name="PointFromCB">The Point From CB.</param>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // Only the source field accepts clipboard points. Every destination field is created
            // with input disabled and pasting off.
            this.SrcField.Point = PointFromCB;
        }

        /// <summary>
        /// Set the Datum to use for this calculation, based on the datumID.
        /// </summary>
        /// <param name="datumID">The datum id.</param>
        public override void SetDatum(string datumID)
        {
            // SetDatumForPanelX tells which side asked for the datum change: 1 means the source
            // field, and any other value means the destination field.
            if (this.SetDatumForPanelX == 1)
            {
                this.SrcField.ChangeDatum(datumID);
            }
            else
            {
                this.DstField.ChangeDatum(datumID);
            }

            // Reads the new datum and current values back into vdObject. The manual
            // SrcField_DataChanged call then clears the old result and refreshes the destination
            // side, because a result computed with the old datum is no longer valid.
            this.UpdateParams();
            this.SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }

        /// <summary>
        /// Refreshes the POI list when POI valid changed.
        /// In cases the module handles own PoiList. it also use this interface function.
        /// The Logic is to redisplay the list.
        /// </summary>
        /// <param name="DBName">Name of the database.</param>
        /// <param name="changed">if set to <c>true</c> [changed].</param>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            // The changed flag is ignored; the list is always rebuilt for the given database name.
            this.RefreshPoiList(DBName);
        }

        /// <summary>
        /// Sets the batch result into the different view parts.
        /// </summary>
        /// <param name="batchResultString">The batch result.</param>
        public override void SetBatchResult(string batchResultString)
        {
            try
            {
                // Any failure while parsing or reading the reply ends in the catch below, which
                // shows the exception message as an error notification.
                batchResult result = new batchResult(batchResultString);

                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        // Converter built from the MapXY setting. It is only used for the
                        // RDToMerca result, which is turned from meters into display units the
                        // same way NoLogCalculation does.
                        Converter.MapXYConverter MXYC = new Converter.MapXYConverter(this.UserSettings.MapXY);
                        string info = string.Empty;
                        // Only a reply with exactly one feature writes a destination point. With
                        // several features only the "Batch process done." notice is shown.
                        if (result.HasOneFeature())
                        {
                            foreach (var fs in result.featureSet())
                            {
                                // The index restarts at zero for each feature set, so only the
                                // first feature of every set is converted and stored.
                                int index = 0;
                                foreach (var f in fs.Elements("feature"))
                                {
                                    if (index == 0)
                                    {
                                        FeatureXML.Entiteiten.Point P = new FeatureXML.Entiteiten.Point(result.pointA(f), result.special(f));

                                        // Actions whose destination is UTM store the point in
                                        // DestinationUTMPoint.
                                        if (ActionIs.Equals("UTMToTM") || ActionIs.Equals("RDToUTM") || ActionIs.Equals("LamToUTM"))
                                        {
                                            double[] dp = P.PointInArray();
                                            // The third value is replaced by a flag: a negative
                                            // value becomes 1.0 and any other value becomes 0.0.
                                            // For example, -4.2 becomes 1.0 and 4.2 becomes 0.0.
                                            dp[2] = dp[2] < 0 ? 1.0 : 0.0;
                                            this.vdObject.DestinationUTMPoint = dp;
                                        }
                                        else if (ActionIs.Equals("UTMToRD") || ActionIs.Equals("MercaToRD"))
                                        {
                                            this.vdObject.DestinationRDPoint = P.PointInArray();
                                        }
                                        else if (ActionIs.Equals("RDToMerca"))
                                        {
                                            this.vdObject.DestinationXYZPoint = MXYC.MeterToDisplay(P.PointInArray());
                                        }
                                        else if (ActionIs.Equals("UTMToLam"))
                                        {
                                            // The UTMToLam result is stored as returned, without
                                            // the display conversion used for Mercator.
                                            this.vdObject.DestinationXYZPoint = P.PointInArray();
                                        }
                                    }

                                    index++;
                                }
                            }

                            info = "Action Logged in session file.";
                        }
                        else
                        {
                            info = "Batch process done.";
                        }

                        // The destination side and both MC/SF panels are redrawn even when no
                        // point was stored. The source side is left untouched so the user's input
                        // stays as entered.
                        this.UpdateView(true);
                        this.notify("Batch", string.Empty, info, GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A reply without features reports the created files. A batch file and a
                        // feature file can both be reported from one reply.
                        if (result.IsBatchFile())
                        {
                            this.notify("Batch", result.BatchFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }

                        if (result.IsFeatureFile())
                        {
                            this.notify("Batch", result.FeatureFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    this.notify("Batch", result.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                this.notify("Batch", ex.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }
        #endregion

        #region Base Screen OverWrite
        /// <summary>
        /// Gets the view data object.
        /// </summary>
        /// <return>
        /// The view data object.
        /// </return>
        public override void GetViewDataObject()
        {
            // Values the user has typed are read into vdObject first, so the caller receives the
            // current screen state and not the state of the last compute.
            this.UpdateParams();
            this.ViewDataObject = this.vdObject;
        }

        /// <summary>
        /// Gets the Specific IO data format for the detailed module.
        /// </summary>
        /// <returns>the used io mode</returns>
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return this.UserSettings.IO_format;
        }

        /// <summary>
        /// Sets the Specific IO data format for the detailed module.
        /// </summary>
        /// <param name="DF">The module used CoordinateDataFormat</param>
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            this.UserSettings.IO_format = DF;
        }

        /// <summary>
        /// Gets the input schema for this module.
        /// </summary>
        /// <param name="template">if set to <c>true</c> [template].</param>
        public override void GetModuleInputSchema(bool template)
        {
            // With template set to true the source point is written without a validity check. If
            // BP1_ToFeature returns null the schema is an empty featureset element.
            this.InputSchema = this.CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// Creates the batch files.
        /// </summary>
        /// <param name="FilesToCreate">The files to create.</param>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            // Brings vdObject up to date before the batch content is built from it. FilesToCreate
            // is written into the createFiles flag of the request.
            this.UpdateParams();
            XElement batchRequest = this.CreateBatchContent(FilesToCreate);
            // An empty request means no usable source point was found; in that case only the start
            // error is reported and no batch is invoked.
            if (batchRequest.HasElements == true)
            {
                this.ViewDataObject = this.vdObject;
                this.InvokeBatch(batchRequest, this.UserSettings.IO_format);
            }
            else
            {
                this.notifyStartBatchError();
            }
        }
        #endregion

        #region Internal functions
        /// <summary>
        /// Handles the Loaded event of the VV_Transformation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void VV_Transformation_Loaded(object sender, RoutedEventArgs e)
        {
            // Both outer panels receive the same input and output file references, and the middle
            // panel takes none.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Initializes the screen; this function only needs to be called once when the module is ativated for the first time. 
        /// </summary>
        private void InitializeScreen(UTMCoordinate CBUTMPoint, XYZCoordinate CBXYZPoint, RDCoordinate CBRDPoint)
        {
            // Clears the file selection so a new screen starts without input or output files.
            this.FileWithInputData = null;
            this.FileForOutputData = null;

            //panel1
            bool POIsAvail = this.KnownPOIDB.DBNames().Count() > 0;
            bool Allow = this.KnownPOIDB.AllowStore(this.KnownPOIDB.activeStore, UserSettings.User);
            this.SrcPanel = new MenuPanel(POIsAvail, Allow);
            this.SrcPanel.SetDefaultBP1();
            int FileTypeInBatch = this.BatchData != null ? this.BatchData.GetTypeNr() : -1; // we need a int instead of enum because -1 is no file is used 
            this.SrcPanel.AddReadFile(FileTypeInBatch, 3);

            this.SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            this.SrcPanel.UpdatePOI += new EventHandler(this.SrcPanel_UpdatePOI);
            this.SrcPanel.ReadFlatFile += new EventHandler(this.SetInputFlatFile);
            this.SrcPanel.ReadXmlFile += new EventHandler(this.SetInputXmlFile);

            // The POI panel starts on the active store and shows the given text when the query
            // returns no points.
            this.PoiPanel = new KnownPLCPanel(this.KnownPOIDB.DBNames(), this.KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.Poi_DBSelectionChanged);
            this.PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.Poi_SelectionChanged);

            //panel3
            this.DstPanel = new MenuPanel(POIsAvail, Allow);
            this.DstPanel.AddUpdateDB();
            this.DstPanel.AddStoreDB();
            bool enableStoreFile = this.BatchData == null? false : this.BatchData.HasOutputfile();
            this.DstPanel.AddStoreFile(enableStoreFile);
            this.DstPanel.AddPOIExportFile();
            this.DstPanel.UpdatePOI += new EventHandler(this.DstPanel_UpdatePOI);
            this.DstPanel.StorePOI += new EventHandler(this.DstPanel_StorePOI);
            this.DstPanel.SaveToFile += new EventHandler(this.SetOutputFile);
            this.DstPanel.ExportPoiFile += new EventHandler(this.SetExportPOIfile);

            #region MC and SF 
            // The two MC/SF panels are always created here, so UpdateParams and UpdateView can
            // read them for every action.
            this.McSfPanel1 = new MCSFpanel();
            this.McSfPanel1.SetAccuracy("5");
            this.McSfPanel2 = new MCSFpanel();
            this.McSfPanel2.SetAccuracy("5");
            #endregion

            // depending on the a2 element (action) we know which coordinates and parametersets to use
            #region source
            if (ActionIs.Equals("UTMToTM"))
            {
                // In each branch below, an empty datum is filled from the user's default source or
                // destination datum. A datum already held by vdObject from earlier use is kept.
                if (string.IsNullOrEmpty(vdObject.SourceUTMDatum))
                {
                    vdObject.SourceUTMDatum = UserSettings.SrcDatum;
                }

                if (string.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                }

                // Both sides are UTM, so the POI query and the stored features use the same
                // geometry name.
                ActionFeature1 = "utm_POINT";
                ActionFeature2 = "utm_POINT";

                // The source field is editable without height. Pasting is enabled only when a UTM
                // clipboard point exists, and a datum change from this field goes through
                // bp1_ChangeDatum.
                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBUTMPoint == null) ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcUTMField_CBpointAction);
                this.SrcField.getNewDatum += this.bp1_ChangeDatum;

                // The destination field only displays results. Its datum can still be changed
                // through bp3_ChangeDatum.
                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstUTMField_CBpointAction);
                this.DstField.getNewDatum += this.bp3_ChangeDatum;

                // UTMToTM is one of the three actions with two parameter panels, so the
                // destination UTM parameters get their own panel.
                this.TransformationParametersDst = this.GetTransformationParams(false);
            }
            else if (ActionIs.Equals("RDToUTM"))
            {
                // RDToUTM only defaults the destination datum. The RD source datum field is
                // read-only and has no getNewDatum handler, so only the UTM side can change datum.
                if (string.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                }

                ActionFeature1 = "RDNAP_POINT";
                ActionFeature2 = "utm_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBRDPoint == null) ? false : true);
                this.SrcField.DatumFieldReadonly = true;
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcRDField_CBpointAction);

                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                // EnableCM is switched on for the UTM destination in RDToUTM and LamToUTM, the two
                // actions where SetDestinationPoint fills the central meridian from
                // UTMDstProjectionParameters.
                this.DstField.EnableCM = true;
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstUTMField_CBpointAction);
                this.DstField.getNewDatum += this.bp3_ChangeDatum;
            }
            else if (ActionIs.Equals("UTMToRD"))
            {
                // UTMToRD mirrors RDToUTM: the source UTM datum is editable, and the RD
                // destination field has its datum read-only and no datum-change handler.
                if (string.IsNullOrEmpty(vdObject.SourceUTMDatum))
                {
                    vdObject.SourceUTMDatum = UserSettings.SrcDatum;
                }

                ActionFeature1 = "utm_POINT";
                ActionFeature2 = "RDNAP_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBUTMPoint == null) ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcUTMField_CBpointAction);
                this.SrcField.getNewDatum += this.bp1_ChangeDatum;

                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.SetPaste(false);
                this.DstField.DatumFieldReadonly = true;
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstRDField_CBpointAction);
            }
            else if (ActionIs.Equals("RDToMerca"))
            {
                // RDToMerca shows its Mercator destination with MapXY accuracy and paper chart
                // mode, which matches the MeterToDisplay conversion applied to its result.
                if (string.IsNullOrEmpty(vdObject.DestinationXYZDatum))
                {
                    vdObject.DestinationXYZDatum = UserSettings.DstDatum;
                }

                ActionFeature1 = "RDNAP_POINT";
                ActionFeature2 = "xyz_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBRDPoint == null) ? false : true);
                this.SrcField.DatumFieldReadonly = true;
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcRDField_CBpointAction);

                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                this.DstField.SetAccuracy(UserSettings.MapXY, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.SetPaperChartMode();
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstXYZField_CBpointAction);
                this.DstField.getNewDatum += this.bp3_ChangeDatum;

                this.McSfPanel2 = new MCSFpanel();
                this.McSfPanel2.SetAccuracy("5");
            }
            else if (ActionIs.Equals("MercaToRD"))
            {
                // MercaToRD takes Mercator input in display units; BP1_ToFeature and
                // NoLogCalculation convert it to meters with DisplayToMeter before transforming.
                if (string.IsNullOrEmpty(vdObject.SourceXYZDatum))
                {
                    vdObject.SourceXYZDatum = UserSettings.SrcDatum;
                }

                ActionFeature1 = "xyz_POINT";
                ActionFeature2 = "RDNAP_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                this.SrcField.SetAccuracy(UserSettings.MapXY, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaperChartMode();
                this.SrcField.SetPaste((CBXYZPoint == null) ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcXYZField_CBpointAction);
                this.SrcField.getNewDatum += this.bp1_ChangeDatum;
 
                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.rd;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.SetPaste(false);
                this.DstField.DatumFieldReadonly = true;
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstRDField_CBpointAction);

                this.McSfPanel2 = new MCSFpanel();
                this.McSfPanel2.SetAccuracy("5");
            }
            else if (ActionIs.Equals("LamToUTM"))
            {
                // LamToUTM defaults only the UTM destination datum. The source datum name is then
                // set directly on the next line.
                if (string.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                }

                // The source datum name is assigned unconditionally, so any earlier value in
                // SourceXYZDatum is overwritten each time the screen is built.
                this.vdObject.SourceXYZDatum = "Belgian Lambert 1972";

                ActionFeature1 = "xyz_POINT";
                ActionFeature2 = "utm_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                // This is the only source field with height enabled, so a Lambert input point
                // carries three values into the transformation.
                this.SrcField.EnableHeight = true;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBXYZPoint == null) ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcXYZField_CBpointAction);
                this.SrcField.DatumFieldReadonly = true;

                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.DstField.EnableHeight = false;
                this.DstField.EnableInput = false;
                this.DstField.EnableCM = true;
                this.DstField.SetPaste(false);
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstUTMField_CBpointAction);
                this.DstField.getNewDatum += this.bp3_ChangeDatum;

                // A second parameter panel is created for the UTM destination, while the source
                // panel shows the Lambert parameters.
                this.TransformationParametersDst = this.GetTransformationParams(false);
            }
            else if (ActionIs.Equals("UTMToLam"))
            {
                if (string.IsNullOrEmpty(vdObject.SourceUTMDatum))
                {
                    vdObject.SourceUTMDatum = UserSettings.SrcDatum;
                }

                // UTMToLam fixes the destination datum name in the same way LamToUTM fixes its
                // source datum name.
                this.vdObject.DestinationXYZDatum = "Belgian Lambert 1972";

                ActionFeature1 = "utm_POINT";
                ActionFeature2 = "xyz_POINT";

                this.SrcField = new Coordinator();
                this.SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                this.SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                this.SrcField.EnableHeight = false;
                this.SrcField.EnableInput = true;
                this.SrcField.SetPaste((CBUTMPoint == null) ? false : true);
                this.SrcField.CBpointAction += new EventHandler<CBAttrib>(this.SrcUTMField_CBpointAction);
                this.SrcField.getNewDatum += this.bp1_ChangeDatum;

                this.DstField = new Coordinator();
                this.DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.xyz;
                this.DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                // The Lambert destination shows height. Its datum field is read-only and has no
                // datum-change handler.
                this.DstField.EnableHeight = true;
                this.DstField.EnableInput = false;
                this.DstField.SetPaste(false);
                this.DstField.DatumFieldReadonly = true;
                this.DstField.CBpointAction += new EventHandler<CBAttrib>(this.DstXYZField_CBpointAction);

                this.TransformationParametersDst = this.GetTransformationParams(false);
            }
            #endregion
            #region panel 1

            // The source column is built in order: menu, then the optional POI list, then the
            // source coordinate field.
            this.bp1 = new BasePanel1(this.SrcPanel);
            if (POIsAvail)
            {
                this.bp1.AddPanelElement(this.PoiPanel);
            }

            this.bp1.AddPanelElement(this.SrcField);
            #endregion
            #region panel 2
            this.bp2 = new BasePanel2(null);

            // The source parameter panel is created for every action, while the destination panel
            // exists only for UTMToTM, LamToUTM and UTMToLam. With one panel it goes in the
            // middle; with two, source parameters join bp1 and destination parameters fill bp2.
            this.TransformationParametersSrc = this.GetTransformationParams(true);
            if (this.TransformationParametersDst != null)
            {
                this.bp1.AddPanelElement(this.TransformationParametersSrc);
                this.bp2.AddPanelElement(this.TransformationParametersDst);
            }
            else
            {
                this.bp2.AddPanelElement(this.TransformationParametersSrc);
            }

            // The source MC/SF panel goes under the source input, and McSfPanel2 is added to the
            // destination column below.
            this.bp1.AddPanelElement(this.McSfPanel1);
            #endregion
            #region panel 3
            this.bp3 = new BasePanel3(this.DstPanel);
            this.bp3.AddPanelElement(this.DstField);
            this.bp3.AddPanelElement(this.McSfPanel2);
            #endregion

            // Loads the POI list for the active store and copies all stored values into the
            // controls before any DataChanged handler is attached.
            this.RefreshPoiList(this.KnownPOIDB.activeStore);
            this.UpdateView();

            // The handlers are attached only after the first UpdateView. Filling the fields during
            // construction therefore never runs CleanResult or SaveTransformationParams.
            this.SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(this.SrcField_DataChanged);

            if (this.TransformationParametersSrc != null)
            {
                this.TransformationParametersSrc.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(this.TransformationParameters_DataChanged);
            }

            if (this.TransformationParametersDst != null)
            {
                this.TransformationParametersDst.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(this.TransformationParameters_DataChanged);
            }

            // Hands the three panels to the base screen, which places them in the main window.
            this.AddPanel1Control = this.bp1;
            this.AddPanel2Control = this.bp2;
            this.AddPanel3Control = this.bp3;

            this.SettingsTabToUse = 3;
            // Compute requests from the base screen go to VV_Transformation_StartCompute.
            this.StartCompute += this.VV_Transformation_StartCompute;
        }


        /// <summary>
        /// Handles the DataChanged event of the SrcField control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralControls.ChangedDataType" /> instance containing the event data.</param>
        private void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // A null argument is ignored. Otherwise the stale result and MC/SF values are cleared
            // and only the destination side is redrawn, so the source input being edited is not
            // overwritten.
            if (e != null)
            {
                this.CleanResult();
                this.UpdateView(true);
            }
        }

        /// <summary>
        /// Handles the DataChanged event of the TransformationParameters control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralControls.ChangedDataType" /> instance containing the event data.</param>
        private void TransformationParameters_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
            {
                // A parameter change clears the old result, then stores the panel values in
                // vdObject before redrawing, so the next compute uses the new parameters.
                this.CleanResult();
                this.SaveTransformationParams();
                this.UpdateView(true);
            }
        }

        /// <summary>
        /// Redisplays the POI based on the given POI DBs name.
        /// </summary>
        /// <param name="DBName">Name of the database.</param>
        private void RefreshPoiList(string DBName)
        {
            // An empty database name leaves the list and the selected store as they were.
            if (!string.IsNullOrEmpty(DBName))
            {
                // The chosen store name is kept in PoiInput1Store; the POI lookups, stores,
                // updates and filters in this class all use it.
                this.PoiInput1Store = DBName;
                this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery(this.ActionFeature1, this.PoiInput1Store);
                this.PoiPanel.PointOfIntrests = this.selectedPLCP1;
            }
        }

        /// <summary>
        /// Builds a validated feature from the current source point and stores it with the source
        /// datum. If BP1_ToFeature returns null because the point is not valid, only an error
        /// notification is shown.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PcxFeature f = this.BP1_ToFeature();
            if (f != null)
            {
                this.StoreFeatureToDB(f, this.datumInUse(false), this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("Transformation", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Same as storing, but updates an existing feature in the selected store with the current
        /// source point and source datum.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PcxFeature f = this.BP1_ToFeature();
            if (f != null)
            {
                this.UpdateFeature(f, this.datumInUse(false), this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("Transformation", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Filters the selected store on the source geometry name after refreshing vdObject from
        /// the screen.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.FilterFeature(this.PoiInput1Store, this.ActionFeature1);
        }

        /// <summary>
        /// Uses the destination point and destination datum, the PoiSourceOpt2 option and the store
        /// selected in the POI list.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PcxFeature f = this.BP3_ToFeature();
            if (f != null)
            {
                this.StoreFeatureToDB(f, this.datumInUse(true), this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("Transformation", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Destination counterpart of SrcPanel_UpdatePOI. It reports "No proper output value" when
        /// BP3_ToFeature returns null.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PcxFeature f = this.BP3_ToFeature();
            if (f != null)
            {
                this.UpdateFeature(f, this.datumInUse(true), this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("Transformation", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Returns the datum name held in vdObject for the source side, or for the destination side
        /// when destination is true. For example, RDToUTM with destination true returns
        /// DestinationUTMDatum. An action not listed returns an empty string.
        /// </summary>
        private string datumInUse(bool destination)
        {
            string DatumId = string.Empty;
            switch (this.ActionIs)
            {
                case "UTMToTM":
                    DatumId = this.vdObject.SourceUTMDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationUTMDatum;
                    }

                    break;
                case "RDToUTM":
                    DatumId = this.vdObject.SourceRDDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationUTMDatum;
                    }

                    break;
                case "UTMToRD":
                    DatumId = this.vdObject.SourceUTMDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationRDDatum;
                    }

                    break;
                case "RDToMerca":
                    DatumId = this.vdObject.SourceRDDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationXYZDatum;
                    }

                    break;
                case "MercaToRD":
                    DatumId = this.vdObject.SourceXYZDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationRDDatum;
                    }

                    break;
                case "LamToUTM":
                    DatumId = this.vdObject.SourceXYZDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationUTMDatum;
                    }

                    break;
                case "UTMToLam":
                    DatumId = this.vdObject.SourceUTMDatum;
                    if (destination)
                    {
                        DatumId = this.vdObject.DestinationXYZDatum;
                    }

                    break;
            }

            return DatumId;
        }
        
        /// <summary>
        /// Gets the Tranformation params.
        /// </summary>
        /// <param name="source">is it the source panel</param>
        /// <returns>BaseProjection panel</returns>
        private BaseProjectionPanel GetTransformationParams(bool source)
        {
            // Builds a new parameter panel whose projection type follows the action. The source
            // flag matters only for the Lambert actions, where the two panels get different types.
            BaseProjectionPanel paramPanel = new BaseProjectionPanel();

            // ActionHeader gets the same text on every call, so calling this twice during
            // initialisation does no harm.
            this.ActionHeader = this.Module.Name + " transformation";
            switch (ActionIs)
            {
                case "UTMToTM":
                    paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.Utm;
                    break;
                case "RDToUTM":
                // Both RD/UTM directions share one projection type, because each of them has a
                // single parameter panel.
                case "UTMToRD":
                    paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.RDutm;
                    break;
                case "RDToMerca":
                case "MercaToRD":
                    paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.RDmercator;
                    break;
                case "LamToUTM":
                    if (source)
                    {
                        paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.Lambert;
                    }
                    else
                    {
                        paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.Utm;
                    }

                    break;
                case "UTMToLam":
                    if (source)
                    {
                        paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.Utm;
                    }
                    else
                    {
                        paramPanel.TypeOfProjection = BaseProjectionPanel.ProjectionType.Lambert;
                    }

                    break;
            }

            // Geographic fields use the GeoCoord and Height accuracies and UTM fields the
            // CartCoord accuracy; the scale factor and scale get fixed accuracies of "4" and "0".
            paramPanel.SetAccurayGeofields(this.UserSettings.GeoCoord, UserSettings.Height);
            paramPanel.SetAccuracyUTM(this.UserSettings.CartCoord);
            paramPanel.SetAccuracyScaleFactor("4");
            paramPanel.SetAccuracyScale("0");
            paramPanel.Activate(true);

            return paramPanel;
        }

        /// <summary>
        /// Copies the panel contents into the typed parameter objects of vdObject. The casts assume
        /// the panel returns the type that matches its projection type.
        /// </summary>
        private void SaveTransformationParams()
        {
            switch (this.ActionIs)
            {
                case "UTMToTM":
                    // Only UTMToTM, LamToUTM and UTMToLam read TransformationParametersDst,
                    // because only those actions create it.
                    this.vdObject.UTMSrcProjectionParameters = (UTMDO)TransformationParametersSrc.GetProjectionPaneldata();
                    this.vdObject.UTMDstProjectionParameters = (UTMDO)TransformationParametersDst.GetProjectionPaneldata();
                    break;
                case "RDToUTM":
                    // In RDToUTM the single panel holds the UTM destination parameters; UpdateView
                    // fills the same panel from UTMDstProjectionParameters, so saving and showing
                    // stay symmetric.
                    this.vdObject.UTMDstProjectionParameters = (UTMDO)TransformationParametersSrc.GetProjectionPaneldata();
                    break;
                case "UTMToRD":
                    this.vdObject.UTMSrcProjectionParameters = (UTMDO)TransformationParametersSrc.GetProjectionPaneldata();
                    break;
                case "RDToMerca":
                    // Both Mercator directions share one MercatorParameters object, edited in the
                    // single source panel.
                    this.vdObject.MercatorParameters = (MercatorDO)TransformationParametersSrc.GetProjectionPaneldata();
                    break;
                case "MercaToRD":
                    this.vdObject.MercatorParameters = (MercatorDO)TransformationParametersSrc.GetProjectionPaneldata();
                    break;
                case "LamToUTM":
                    this.vdObject.LambertParameters = (LambertDO)TransformationParametersSrc.GetProjectionPaneldata();
                    this.vdObject.UTMDstProjectionParameters = (UTMDO)TransformationParametersDst.GetProjectionPaneldata();
                    break;
                case "UTMToLam":
                    this.vdObject.UTMSrcProjectionParameters = (UTMDO)TransformationParametersSrc.GetProjectionPaneldata();
                    this.vdObject.LambertParameters = (LambertDO)TransformationParametersDst.GetProjectionPaneldata();
                    break;
            }
        }

        /// <summary>
        /// Always returns a two-element list holding the source and destination CRS feature. Both
        /// entries stay null when either datum fails CheckDatumID, and CreateBatchContent then
        /// drops the CRS step. The out values set the batch target type, unit and the Lambert grid
        /// flag.
        /// </summary>
        private List<PcxFeature> CreateCRSFeature(out PcxFeature.SpecialType tgtType, out PcxFeature.metricUnit tgtUnit, out int useLam72XYgrid)
        {
            tgtType = PcxFeature.SpecialType.na;
            tgtUnit = PcxFeature.metricUnit.m;
            useLam72XYgrid = 0;
            PcxFeature crssrc = null;
            PcxFeature crsdst = null;

            var strHash = ActionIs;
            switch (strHash)
            {
                case "UTMToTM":
                    // An empty checked datum on either side skips the branch, so the output values
                    // keep their defaults of na, m and 0.
                    string SrcDatum = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                    string DstDatum = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                    if (SrcDatum.Length > 0 && DstDatum.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        // Each CRS feature gets a projection name, the datum string from the
                        // repository and the projection parameters taken from vdObject.
                        crssrc.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(SrcDatum), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMSrcProjectionParameters));

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(DstDatum), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMDstProjectionParameters));
                        tgtType = PcxFeature.SpecialType.utm;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }

                    break;
                case "RDToUTM":
                    string txtSrcDatum = cdRepository.CheckDatumID(this.vdObject.SourceRDDatum);
                    string txtDstDatum = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                    if (txtSrcDatum.Length > 0 && txtDstDatum.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(txtSrcDatum), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.RDProjectionParamsForCRS());

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(txtDstDatum), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMDstProjectionParameters));
                        tgtType = PcxFeature.SpecialType.utm;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }

                    break;
                case "UTMToRD":
                    string Srcdatum = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                    string Dstdatum = cdRepository.CheckDatumID(this.vdObject.DestinationRDDatum);
                    if (Srcdatum.Length > 0 && Dstdatum.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(Srcdatum), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMSrcProjectionParameters));

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(Dstdatum), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.RDProjectionParamsForCRS());

                        tgtType = PcxFeature.SpecialType.rdnap;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }

                    break;   
                case "RDToMerca":
                    string txtSrcdatum = cdRepository.CheckDatumID(this.vdObject.SourceRDDatum);
                    string txtdstdatum = cdRepository.CheckDatumID(this.vdObject.DestinationXYZDatum);
                    if (txtSrcdatum.Length > 0 && txtdstdatum.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(txtSrcdatum), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.RDProjectionParamsForCRS());

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("mercsl", cdRepository.GetDatumString(txtdstdatum), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.MercatorProjectionParamsForCRS());

                        tgtType = PcxFeature.SpecialType.xyz;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }

                    break;
                case "MercaToRD":
                    string txtSrcdatummerc = cdRepository.CheckDatumID(this.vdObject.SourceXYZDatum);
                    string txtdstdatumrd = cdRepository.CheckDatumID(this.vdObject.DestinationRDDatum);
                    if (txtSrcdatummerc.Length > 0 && txtdstdatumrd.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("mercsl", cdRepository.GetDatumString(txtSrcdatummerc), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.MercatorProjectionParamsForCRS());

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("rdnap", cdRepository.GetDatumString(txtdstdatumrd), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.RDProjectionParamsForCRS());

                        tgtType = PcxFeature.SpecialType.rdnap;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }

                    break;
                case "LamToUTM":
                    string txtSrcdatumlam = cdRepository.CheckDatumID(this.vdObject.SourceXYZDatum);
                    string txtdstdatumUtmlam = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                    if (txtSrcdatumlam.Length > 0 && txtdstdatumUtmlam.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("lcc", cdRepository.GetDatumString(txtSrcdatumlam), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.LambertProjectionParamsForCRS());

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(txtdstdatumUtmlam), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMDstProjectionParameters));
                        tgtType = PcxFeature.SpecialType.utm;
                        tgtUnit = PcxFeature.metricUnit.m;
                        // LamToUTM marks the batch with -1, the same sign NoLogCalculation passes
                        // to GetLamBelXYZ before transforming Lambert input.
                        useLam72XYgrid = -1; // grid correct from UTM ETRS to XY Lam 72
                    }

                    break;
                case "UTMToLam":
                    string txtSrcdatumUtm = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                    string txtdstdatumlam = cdRepository.CheckDatumID(this.vdObject.DestinationXYZDatum);
                    if (txtSrcdatumUtm.Length > 0 && txtdstdatumlam.Length > 0)
                    {
                        crssrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crssrc.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(txtSrcdatumUtm), "PCTrans");
                        crssrc.AddProj4ParamsToCRS(this.vdObject.UTMProjectionParamsForCRS(this.vdObject.UTMSrcProjectionParameters));

                        crsdst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        crsdst.CreateCoordinateReferenceSystem("lcc", cdRepository.GetDatumString(txtdstdatumlam), "PCTrans");
                        crsdst.AddProj4ParamsToCRS(this.vdObject.LambertProjectionParamsForCRS());
                        tgtType = PcxFeature.SpecialType.xyz;
                        tgtUnit = PcxFeature.metricUnit.m;
                        // UTMToLam marks the batch with 1, matching the GetLamBelXYZ(preResult, 1)
                        // step that NoLogCalculation applies after transforming.
                        useLam72XYgrid = 1; // grid correct from XY Lam 72 to UTM ETRS
                    }

                    break;
            }

            return new List<PcxFeature> { crssrc, crsdst };
        }

        /// <summary>
        /// Returns the CRS description of one side as a list: the checked datum, then the
        /// projection name, then the projection parameters. For example, a datum plus "tmerc" plus
        /// three parameters gives five entries. If the datum check returns an empty string, the
        /// list stays empty and NoLogCalculation does not compute.
        /// </summary>
        private List<string> GetCRSAction(bool From)
        {
            List<string> crs = new List<string>();

            string Datum = string.Empty;
            string ProjectionType = string.Empty;
            // Defaults to an empty parameter array, so an action not listed leaves every value
            // unset and returns an empty list.
            string[] ProjectionParamsForCRS = new string[0];

            switch (ActionIs)
            {
                case "UTMToTM":
                    // datum, type and param array
                    ProjectionType = "tmerc";
                    // UTMToTM uses "tmerc" on both sides; only the datum and the parameter set
                    // (source or destination) differ.
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMSrcProjectionParameters);
                    }
                    else
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMDstProjectionParameters);
                    }

                    // The list is filled only when the datum exists in the repository, and
                    // projection name and parameters never appear without it.
                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "RDToUTM":
                    // From rd nap
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceRDDatum);
                        ProjectionType = "rdnap";
                        ProjectionParamsForCRS = this.vdObject.RDProjectionParamsForCRS_sa();
                    }
                    else // to utm
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                        ProjectionType = "tmerc";
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMDstProjectionParameters);
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "UTMToRD":
                    // from UTM
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                        ProjectionType = "tmerc";
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMSrcProjectionParameters);
                    }
                    else // to RD
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationRDDatum);
                        ProjectionType = "rdnap";
                        ProjectionParamsForCRS = this.vdObject.RDProjectionParamsForCRS_sa();
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "RDToMerca":
                    // From rd nap
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceRDDatum);
                        ProjectionType = "rdnap";
                        ProjectionParamsForCRS = this.vdObject.RDProjectionParamsForCRS_sa();
                    }
                    else // to mercator
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationXYZDatum);
                        ProjectionType = "mercsl";
                        ProjectionParamsForCRS = this.vdObject.MercatorProjectionParamsForCRS_sa();
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "MercaToRD":
                    // From mercator
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceXYZDatum);
                        ProjectionType = "mercsl";
                        ProjectionParamsForCRS = this.vdObject.MercatorProjectionParamsForCRS_sa();
                    }
                    else // to rd nap
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationRDDatum);
                        ProjectionType = "rdnap";
                        ProjectionParamsForCRS = this.vdObject.RDProjectionParamsForCRS_sa();
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "LamToUTM":
                    // From LamBelgian
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceXYZDatum);
                        ProjectionType = "lcc";
                        ProjectionParamsForCRS = this.vdObject.LambertProjectionParamsForCRS_sa();
                    }
                    else // to utm
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationUTMDatum);
                        ProjectionType = "tmerc";
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMDstProjectionParameters);
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
                case "UTMToLam":
                    // from utm
                    if (From)
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.SourceUTMDatum);
                        ProjectionType = "tmerc";
                        ProjectionParamsForCRS = this.vdObject.UTMProjectionParamsForCRS_sa(this.vdObject.UTMSrcProjectionParameters);
                    }
                    else // to lam belgium
                    {
                        Datum = cdRepository.CheckDatumID(this.vdObject.DestinationXYZDatum);
                        ProjectionType = "lcc";
                        ProjectionParamsForCRS = this.vdObject.LambertProjectionParamsForCRS_sa();
                    }

                    if (Datum.Length > 0)
                    {
                        crs.Add(Datum);
                        crs.Add(ProjectionType);
                        crs.AddRange(ProjectionParamsForCRS);
                    }

                    break;
            }

            return crs;
        }
        #endregion

        #region View Verbinder Things

        /// <summary>
        /// Each source clipboard handler keeps pasting enabled on the source field and passes the
        /// clipboard attributes to CopyPastePoint.
        /// </summary>
        private void SrcUTMField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            this.CopyPastePoint(e);
        }

        private void SrcXYZField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            this.CopyPastePoint(e);
        }

        private void SrcRDField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            this.CopyPastePoint(e);
        }

        /// <summary>
        /// In UTMToTM both fields are UTM, so copying from the destination also enables pasting
        /// into the source field.
        /// </summary>
        private void DstUTMField_CBpointAction(object sender, CBAttrib e)
        {
            if (ActionIs.Equals("UTMToTM"))
            {
                this.SrcField.SetPaste(true);
            }

            this.CopyPastePoint(e);
        }

        private void DstXYZField_CBpointAction(object sender, CBAttrib e)
        {
            this.CopyPastePoint(e);
        }

        private void DstRDField_CBpointAction(object sender, CBAttrib e)
        {
            this.CopyPastePoint(e);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Looks up the selected feature by its displayed text in the selected store and
                // wraps its geometry so it can be read as a point.
                FeatureControl fc = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput1Store).FeatureGeo, this.UserSettings);
                // Actions with UTM input take the point as the UTM source.
                if (ActionIs.Equals("UTMToTM") || ActionIs.Equals("UTMToRD") || ActionIs.Equals("UTMToLam"))
                {
                    this.vdObject.SourceUTMPointObject = fc.Point();
                    // The source point's central meridian is copied into the source projection
                    // parameters and shown in the panel, so the parameters follow the chosen POI.
                    this.vdObject.UTMSrcProjectionParameters.CePaMe.GeoLon = vdObject.SourceUTMCM;
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.UTMSrcProjectionParameters);
                }
                else if (ActionIs.Equals("RDToUTM") || ActionIs.Equals("RDToMerca"))
                {
                    this.vdObject.SourceRDPointObject = fc.Point();
                }
                else
                {
                    this.vdObject.SourceXYZPointObject = fc.Point();
                }

                // A full redraw shows the new source point. The old destination result stays until
                // the next compute or field change clears it.
                this.UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Selecting another database reloads the POI list with the points of that store.
                this.RefreshPoiList(e.AddedItems[0].ToString()); //Changes the POI Known list when another POI Db is selected
            }
        }

        /// <summary>
        /// Saves the current screen values before raising ChangeDatum and records that the source
        /// side asked for the change, so the later SetDatum call updates the source field.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.SetDatumForPanelX = 1;
            if(ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        /// <summary>
        /// Destination counterpart of bp1_ChangeDatum. It records 2 so that SetDatum changes the
        /// destination field.
        /// </summary>
        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.SetDatumForPanelX = 2;
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        /// <summary>
        /// Turns the stored source point into a point feature of the action's coordinate type. With
        /// template set to true the point is used without a validity check; otherwise an invalid
        /// point gives null. Mercator input is converted from display units to meters first.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            // real is always true, so the first branch is the template branch.
            bool real = true;
            PcxFeature feature = null;
            Converter.MapXYConverter MXYC = new Converter.MapXYConverter(this.UserSettings.MapXY);
            if (template == real)
            {

                string strHash = ActionIs;
                switch (strHash)
                {
                    case "UTMToTM":
                    case "UTMToRD":
                    case "UTMToLam":
                        // In the template branch UTMToLam shares the UTM case, and MercaToRD and
                        // LamToUTM get separate XYZ cases below.
                        feature = new PcxFeature(PcxFeature.SpecialType.utm); // PosWithUtmCM
                        feature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                        break;
                    case "RDToUTM":
                    case "RDToMerca":
                        double[] rdpoint = this.vdObject.SourceRDPoint;
                        // Only the first three values of the RD point are used, so the feature
                        // gets exactly X, Y and height.
                        double[] rdpoint3 = new double[3] { rdpoint[0], rdpoint[1], rdpoint[2] };
                        feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        feature.CreatePointFeature(rdpoint3, PcxFeature.metricUnit.m);
                        break;
                    case "MercaToRD":
                        feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feature.CreatePointFeature(MXYC.DisplayToMeter(vdObject.SourceXYZPoint), PcxFeature.metricUnit.m);
                        break;
                    case "LamToUTM":
                        feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feature.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m);
                        break;
                }
            }
            else
            {
                string strHash = ActionIs;
                switch (strHash)
                {
                    case "UTMToTM":
                    case "UTMToRD":
                    case "UTMToLam":
                        // In the non-template branch every case checks the point with IsValidPoint
                        // first and leaves feature null when the check fails.
                        if (IsValidPoint(vdObject.SourceUTMPoint) == true)
                        {
                            feature = new PcxFeature(PcxFeature.SpecialType.utm); // PosWithUtmCM
                            feature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                        }

                        break;
                    case "RDToUTM":
                    case "RDToMerca":
                        double[] rdpoint = this.vdObject.SourceRDPoint;
                        double[] rdpoint3 = new double[3] { rdpoint[0], rdpoint[1], rdpoint[2] };
                        if (IsValidPoint(rdpoint3) == true)
                        {
                            feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                            feature.CreatePointFeature(rdpoint3, PcxFeature.metricUnit.m);
                        }

                        break;
                    case "MercaToRD":
                    case "LamToUTM":
                        if (IsValidPoint(vdObject.SourceXYZPoint) == true)
                        {
                            feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                            // The MercaToRD and LamToUTM cases share one check; only MercaToRD
                            // converts the display values to meters.
                            feature.CreatePointFeature(strHash == "MercaToRD" ? MXYC.DisplayToMeter(vdObject.SourceXYZPoint) : vdObject.SourceXYZPoint, PcxFeature.metricUnit.m);
                        }

                        break;
                }
            }

            return feature;
        }

        /// <summary>
        /// Wraps the source feature in a featureset element. Callers test HasElements to see
        /// whether a usable source point exists.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement fs = new XElement("featureset");
            PcxFeature realFeature = this.BP1_ToFeature(template);
            if (realFeature != null)
            {
                fs.Add(realFeature.Feature());
            }

            return fs;
        }
        /// <summary>
        /// Builds a validated feature from the destination point of the current action, or returns
        /// null when that point is not valid. It always runs the validity check and has no template
        /// mode.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature feature = null;

            string strHash = ActionIs;
            switch (strHash)
            {
                case "UTMToTM":
                case "RDToUTM":
                case "LamToUTM":
                    if (IsValidPoint(vdObject.DestinationUTMPoint) == true)
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.utm); // PosWithUtmCM
                        feature.CreatePointFeature(vdObject.DestinationUTMPoint, PcxFeature.metricUnit.m);
                    }

                    break;
                case "UTMToRD":
                case "MercaToRD":
                    double[] rdpoint = this.vdObject.DestinationRDPoint;
                    // The RD destination is cut to its first three values before validation, in
                    // the same way as the RD source in BP1_ToFeature.
                    double[] rdpoint3 = new double[3] { rdpoint[0], rdpoint[1], rdpoint[2] };
                    if (IsValidPoint(rdpoint3) == true)
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.rdnap);
                        feature.CreatePointFeature(rdpoint3, PcxFeature.metricUnit.m);
                    }

                    break;
                case "RDToMerca":
                case "UTMToLam":
                    if (IsValidPoint(vdObject.DestinationXYZPoint) == true)
                    {
                        feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feature.CreatePointFeature(vdObject.DestinationXYZPoint, PcxFeature.metricUnit.m);
                    }

                    break;
            }

            return feature;
        }

        /// <summary>
        /// Updates the params, called after calc , that user has build in coordinates, changed display etc...
        /// </summary>
        private void UpdateParams()
        {
            // Each branch reads both coordinate fields into the vdObject properties for the
            // action's coordinate types.
            if (ActionIs.Equals("UTMToTM"))
            {
                this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                this.vdObject.DestinationUTMPointObject = this.DstField.Point;
            }
            else if (ActionIs.Equals("RDToUTM"))
            {
                this.vdObject.SourceRDPointObject = this.SrcField.Point;
                this.vdObject.DestinationUTMPointObject = this.DstField.Point;
            }
            else if (this.ActionIs.Equals("UTMToRD"))
            {
                this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                this.vdObject.DestinationRDPointObject = this.DstField.Point;
            }
            else if (this.ActionIs.Equals("RDToMerca"))
            {
                this.vdObject.SourceRDPointObject = this.SrcField.Point;
                this.vdObject.DestinationXYZPointObject = this.DstField.Point;
            }
            else if (this.ActionIs.Equals("MercaToRD"))
            {
                this.vdObject.SourceXYZPointObject = this.SrcField.Point;
                this.vdObject.DestinationRDPointObject = this.DstField.Point;
            }
            else if (this.ActionIs.Equals("LamToUTM"))
            {
                this.vdObject.SourceXYZPointObject = this.SrcField.Point;
                this.vdObject.DestinationUTMPointObject = this.DstField.Point;
            }
            else if (this.ActionIs.Equals("UTMToLam"))
            {
                this.vdObject.SourceUTMPointObject = this.SrcField.Point;
                this.vdObject.DestinationXYZPointObject = this.DstField.Point;
            }

            // The MC/SF values and projection parameters are read back for every action, so
            // vdObject matches every panel on screen afterwards.
            this.vdObject.McSf1Values = this.McSfPanel1.Values;
            this.vdObject.McSf2Values = this.McSfPanel2.Values;
            // transformation params saved when changed
            this.SaveTransformationParams();
        }

        /// <summary>
        /// Copies vdObject into the controls. With dstOnly true the source field and the parameter
        /// panels are skipped, so a refresh after an edit or a compute leaves the user's input
        /// untouched.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (ActionIs.Equals("UTMToTM"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceUTMPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationUTMPointObject;
                if (!dstOnly)
                {
                    // In UTMToTM, LamToUTM and UTMToLam both parameter panels are filled, because
                    // each of them exists only in those actions.
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.UTMSrcProjectionParameters);
                    this.TransformationParametersDst.SetProjectionPaneldata(this.vdObject.UTMDstProjectionParameters);
                }
            }
            else if (ActionIs.Equals("RDToUTM"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceRDPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationUTMPointObject;
                if (!dstOnly)
                {
                    // In RDToUTM the single parameter panel shows the UTM destination parameters,
                    // matching what SaveTransformationParams reads back from it.
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.UTMDstProjectionParameters);
                }
            }
            else if (ActionIs.Equals("UTMToRD"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceUTMPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationRDPointObject;
                if (!dstOnly)
                {
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.UTMSrcProjectionParameters);
                }
            }
            else if (ActionIs.Equals("RDToMerca"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceRDPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationXYZPointObject;
                if (!dstOnly)
                {
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.MercatorParameters);
                }
            }
            else if (ActionIs.Equals("MercaToRD"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceXYZPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationRDPointObject;
                if (!dstOnly)
                {
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.MercatorParameters);
                }
            }
            else if (ActionIs.Equals("LamToUTM"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceXYZPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationUTMPointObject;
                if (!dstOnly)
                {
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.LambertParameters);
                    this.TransformationParametersDst.SetProjectionPaneldata(this.vdObject.UTMDstProjectionParameters);
                }
            }
            else if (ActionIs.Equals("UTMToLam"))
            {
                if (!dstOnly)
                {
                    this.SrcField.Point = this.vdObject.SourceUTMPointObject;
                }

                this.DstField.Point = this.vdObject.DestinationXYZPointObject;
                if (!dstOnly)
                {
                    this.TransformationParametersSrc.SetProjectionPaneldata(this.vdObject.UTMSrcProjectionParameters);
                    this.TransformationParametersDst.SetProjectionPaneldata(this.vdObject.LambertParameters);
                }
            }

            // The MC/SF panels are refreshed in both modes, so results from NoLogCalculation or a
            // batch reply appear even when dstOnly is true.
            this.McSfPanel1.Values = this.vdObject.McSf1Values;
            this.McSfPanel2.Values = this.vdObject.McSf2Values;
        }

        /// <summary>
        /// Returns the source point as a three-value array ready for transformation, or a
        /// zero-filled three-value array for an action that is not listed.
        /// </summary>
        private double[] GetSourcePoint()
        {
            double[] point = new double[3];
            if (ActionIs.Equals("UTMToTM") || ActionIs.Equals("UTMToRD") || ActionIs.Equals("UTMToLam"))
            {
                // A four-value UTM point drops its third value. For example, [500000, 5800000, 3,
                // 12] becomes [500000, 5800000, 12].
                if (this.vdObject.SourceUTMPoint.Length == 4) //  X.Y.Utm central meridian , height
                {
                    double[] utm = this.vdObject.SourceUTMPoint;
                    point[0] = utm[0];
                    point[1] = utm[1];
                    point[2] = utm[3];
                }
                else
                {
                    // Any other length is returned as the stored array itself, without copying.
                    point = this.vdObject.SourceUTMPoint;
                }
            }
            else if (ActionIs.Equals("RDToUTM"))
            {
                // Only the first three RD values are copied, into the new array.
                double[] rd = this.vdObject.SourceRDPoint;
                point[0] = rd[0];
                point[1] = rd[1];
                point[2] = rd[2];
            }
            else if (ActionIs.Equals("RDToMerca"))
            {
                double[] rd = this.vdObject.SourceRDPoint;
                point[0] = rd[0];
                point[1] = rd[1];
                point[2] = rd[2];
            }
            else if (ActionIs.Equals("MercaToRD"))
            {
                // XYZ input is returned as stored. MercaToRD input is still in display units here,
                // and NoLogCalculation converts it to meters before transforming.
                point = this.vdObject.SourceXYZPoint;
            }
            else if (ActionIs.Equals("LamToUTM"))
            {
                point = this.vdObject.SourceXYZPoint;
            }

            return point;
        }

        /// <summary>
        /// Writes a computed point into the destination property for the action. RDToUTM and
        /// LamToUTM first extend it to the four-value UTM form.
        /// </summary>
        private void SetDestinationPoint(double[] point)
        {
            if (ActionIs.Equals("UTMToTM"))
            {
                this.vdObject.DestinationUTMPoint = point;
            }
            else if (ActionIs.Equals("RDToUTM") || ActionIs.Equals("LamToUTM"))
            {
                // The result becomes X, Y, central meridian and height. For example, [650000,
                // 5700000, h] with a destination meridian of 3 is stored as [650000, 5700000, 3,
                // 0]; the height is always set to 0.
                double[] utmPoint = new double[4];
                utmPoint[0] = point[0];
                utmPoint[1] = point[1];

                // In the following 2 conversions the meridian use in the book is different then in the console
                // so the meridian as entered is used 
                utmPoint[2] = this.vdObject.UTMDstProjectionParameters.CePaMe.GeoLon;
                utmPoint[3] = 0;

                this.vdObject.DestinationUTMPoint = utmPoint;
            }
            else if (ActionIs.Equals("UTMToRD"))
            {
                this.vdObject.DestinationRDPoint = point;
            }
            else if (ActionIs.Equals("RDToMerca"))
            {
                this.vdObject.DestinationXYZPoint = point;
            }
            else if (ActionIs.Equals("MercaToRD"))
            {
                this.vdObject.DestinationRDPoint = point;
            }
            else if (ActionIs.Equals("UTMToLam"))
            {
                this.vdObject.DestinationXYZPoint = point;
            }
        }
        
        /// <summary>
        /// Empties the destination point for the action's destination type and both MC/SF value
        /// sets, so a stale result is not shown next to changed input.
        /// </summary>
        private void CleanResult()
        {
            if (ActionIs.Equals("UTMToTM") || ActionIs.Equals("RDToUTM") || ActionIs.Equals("LamToUTM"))
            {
                this.vdObject.DestinationUTMPointClean();
            }
            else if (ActionIs.Equals("UTMToRD") || ActionIs.Equals("MercaToRD"))
            {
                this.vdObject.DestinationRDPointClean();
            }
            else if (ActionIs.Equals("RDToMerca") || ActionIs.Equals("UTMToLam"))
            {
                this.vdObject.DestinationXYZPointClean();
            }

            this.vdObject.MCSFInfo1ValuesClean();
            this.vdObject.MCSFInfo2ValuesClean();
        }

        /// <summary>
        /// overloading the Start of Transformation calculation
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void VV_Transformation_StartCompute(object sender, EventArgs e)
        {
            // Reads the screen into vdObject and clears the previous result before the wait state
            // starts, so both paths below work on current input.
            this.UpdateParams();
            this.CleanResult();
            this.Wait(true);
            // The batch route is taken when calculations are logged, when the input comes from a
            // file or when POIs are exported; otherwise the point is transformed directly.
            if (this.UserSettings.LogCalculations || this.IsInputWithFile() || this.ExportPoi)
            {
                if (this.ExportPoi)
                {
                    this.CreateExportPoiSelection();
                }

                XElement batchRequest = this.CreateBatchContent();
                if (batchRequest.HasElements == true)
                {
                    this.ViewDataObject = this.vdObject;
                    this.InvokeBatch(batchRequest, this.UserSettings.IO_format);
                }
                else
                {
                    this.notifyStartBatchError();
                }
            }
            else
            {
                this.NoLogCalculation();
            }

            // The file input selection is reset after both routes, so the next compute uses the
            // on-screen point unless a file is chosen again.
            this.SrcPanel.ResetFileInputSelection(null, null);

            this.Wait(false);
        }

        /// <summary>
        /// We do the coordinate calculation directly (no batch file called by webservice)
        /// </summary>
        private void NoLogCalculation()
        {
            // Computes the destination point and MC/SF values in-process. OkSoon turns true only
            // after a result has been stored; every earlier exit ends in the "No proper input
            // value" notification.
            bool OkSoon = false;
            double[] sp = null;
            double[] dp = null;

            // Nothing is computed unless the source point from GetSourcePoint passes IsValidPoint.
            sp = this.GetSourcePoint();
            if (IsValidPoint(sp) == true)
            {                
                Converter.MapXYConverter MXYC = new Converter.MapXYConverter(this.UserSettings.MapXY);
                
                // Both sides must have a checked datum, which means a non-empty list from
                // GetCRSAction, before any CRS string is built.
                List<string> SrcCrsAction = this.GetCRSAction(true);
                List<string> DstCrsAction = this.GetCRSAction(false);
                int noSrcs = SrcCrsAction.Count;
                int noDsts = DstCrsAction.Count;
                if (noSrcs > 0 && noDsts > 0)
                {
                    // build the needed  CRS id string
                    TransformationParameters.TransformationParameters PCTransTp = new TransformationParameters.TransformationParameters();
                    PCTransGeodetic.PCTransGeodetic PCTransPG = new PCTransGeodetic.PCTransGeodetic();
                    Proj4Transformation.Proj4Transformation PCTransP4 = new Proj4Transformation.Proj4Transformation();
                    GridService.GridService TMgridserv = new GridService.GridService();

                    // first the nessecerry ellipsoid / crs for correction calculations
                    string[] pars = new string[0];
                    // The datum-only CRS uses "longlat" with no parameters; DoTheMcSf uses it to
                    // get geographic coordinates for the convergence and scale-factor formulas.
                    string PCTransSrcDatumCRS = PCTransTp.CRSPCTrans(SrcCrsAction[0], "longlat", pars);

                    if (noSrcs > 2)
                    {
                        // Parameters start after the datum and projection name. For example, five
                        // entries give GetRange(2, 3), which is the last three.
                        pars = SrcCrsAction.GetRange(2, (noSrcs - 2)).ToArray();
                    }

                    string PCTransSrcProjectionCRS = PCTransTp.CRSPCTrans(SrcCrsAction[0], SrcCrsAction[1], pars);

                    pars = new string[0];
                    string PCTransDstDatumCRS = PCTransTp.CRSPCTrans(DstCrsAction[0], "longlat", pars);
                    if (noDsts > 2)
                    {
                        pars = DstCrsAction.GetRange(2, (noDsts - 2)).ToArray();
                    }

                    string PCTransDstProjectionCRS = PCTransTp.CRSPCTrans(DstCrsAction[0], DstCrsAction[1], pars);
                    // Both projection CRS strings must be non-null; the datum-only CRS strings are
                    // not checked here.
                    if (PCTransSrcProjectionCRS != null && PCTransDstProjectionCRS != null)
                    {
                        dp = sp;
                        // dp starts as the source point. RDToUTM replaces it with the
                        // grid-corrected result, LamToUTM with GetLamBelXYZ(sp, -1), and MercaToRD
                        // with the point converted to meters.
                        if (ActionIs.Equals("RDToUTM"))
                        {
                            dp = TMgridserv.GridCorrectedRDToEtrsGeo(sp);
                        }
                        else if (ActionIs.Equals("LamToUTM"))
                        {
                            dp = TMgridserv.GetLamBelXYZ(sp, -1);
                        }
                        else if (ActionIs.Equals("MercaToRD"))
                        {
                            dp = MXYC.DisplayToMeter(sp);
                        }

                        double[] MidPoints = null;
                        // The projection-to-projection transform. Its result is then adjusted for
                        // UTMToLam with the opposite grid sign (1) and for RDToMerca with the
                        // conversion to display units.
                        double[] preResult = PCTransP4.Transform(PCTransSrcProjectionCRS, dp, PCTransDstProjectionCRS);

                        if (ActionIs.Equals("UTMToLam"))
                        {
                            MidPoints = TMgridserv.GetLamBelXYZ(preResult, 1);
                        }
                        else if (ActionIs.Equals("RDToMerca"))
                        {
                            MidPoints = MXYC.MeterToDisplay(preResult);
                        }
                        else
                        {
                            MidPoints = preResult;
                        }

                        // The MC/SF values are computed from the prepared input dp and the final
                        // result MidPoints, both of which DoTheMcSf maps back into the datum-only
                        // CRSs.
                        this.DoTheMcSf(PCTransSrcProjectionCRS, PCTransDstProjectionCRS, dp, MidPoints, PCTransSrcDatumCRS, PCTransDstDatumCRS, PCTransP4, PCTransPG);

                        // The result is stored before the redraw. RDToUTM and LamToUTM get it in
                        // four-value UTM form from SetDestinationPoint.
                        this.SetDestinationPoint(MidPoints);
                        OkSoon = true;
                    }
                }
            }

            if (OkSoon)
            {
                // Only the destination side and the MC/SF panels are redrawn, so the source input
                // stays as typed.
                this.UpdateView(true);
            }
            else
            {
                this.notify("Transformation", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Builds the batch request: batch flags plus one step holding the source and destination
        /// CRS features and the source feature set. When either CRS feature is missing, the bare
        /// feature set is returned instead, and callers only test whether that result has elements.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType tgtType;
            PcxFeature.metricUnit tgtUnit;
            bool okay = false;
            List<PcxFeature> optionalCRS = new List<PcxFeature>();
            // Overwritten by CreateCRSFeature whenever the feature set is not empty; it keeps 0
            // only for an empty feature set.
            int UsingLam72XYgrid = 0; // other than -1  or +1 switch lamToUtm and UtmToLam occurs automaticly based on action crs

            // build batchfile for transformation
            XElement realFeatureSet = this.CreateFeatureSet(IsInputWithFile());

            // The feature set is built in template mode when the input comes from a file, so the
            // on-screen point is not validated in that case.
            if (realFeatureSet.HasElements)
            {
                // CreateCRSFeature always returns two entries, so the request goes ahead only when
                // both entries are non-null.
                optionalCRS = this.CreateCRSFeature(out tgtType, out tgtUnit, out UsingLam72XYgrid);
                if (optionalCRS.Count == 2)
                {
                    if (optionalCRS[0] != null && optionalCRS[1] != null)
                    {
                        okay = true;
                    }
                }
            }
            else
            {
                // The out values are never read on this path; they are assigned here only because
                // C# requires definite assignment.
                tgtType = PcxFeature.SpecialType.na;
                tgtUnit = PcxFeature.metricUnit.m;
            }

            if (okay)
            {
                // The flags carry the number of files to create, the module id, the target type
                // and unit, and the Lambert grid flag (-1, 0 or 1).
                XElement batchstateElement = new XElement("batchflags");
                batchstateElement.Add(new XElement("createFiles", FilesToCreate));
                batchstateElement.Add(new XElement("trxCode", this.Module.Id));
                batchstateElement.Add(new XElement("targetType", tgtType));
                batchstateElement.Add(new XElement("targetUnit", tgtUnit));
                batchstateElement.Add(new XElement("useXYGrid", UsingLam72XYgrid));

                // One step transforms the feature set from the first CRS feature to the second.
                // The result is wrapped with the module name by the base screen's SetBatchInput.
                XElement fstep = this.CreateStep(optionalCRS.ElementAt(0), optionalCRS.ElementAt(1), realFeatureSet, FilesToCreate);

                return this.SetBatchInput(fstep, null, batchstateElement, this.Module.Name, null);
            }

            return realFeatureSet;
        }

        /// <summary>
        /// Does the transformation calculation of the needed converngence of grid and scale factor of source and destination
        /// </summary>
        /// <param name="CRSsrc">The CRS source.</param>
        /// <param name="CRSdst">The CRS destination.</param>
        /// <param name="SrcPoint">The source point.</param>
        /// <param name="DstPoint">The destination point.</param>
        /// <param name="CRSint1">The CRS int1.</param>
        /// <param name="CRSint2">The CRS int2.</param>
        /// <param name="proxyP4">The proxy for the p4.</param>
        /// <param name="proxyPG">The proxy for the pg.</param>
        private void DoTheMcSf(string CRSsrc, string CRSdst, double[] SrcPoint, double[] DstPoint, string CRSint1, string CRSint2, Proj4Transformation.Proj4Transformation proxyP4, PCTransGeodetic.PCTransGeodetic proxyPG)
        {
            // For each action, source and destination points are transformed into geographic
            // coordinates, and meridian convergence and scale factor are computed with the formula
            // for each projection. The second and first values of the geographic result are passed
            // to the formulas in that order, together with the axis and flattening of the datum
            // CRS used.
            var strHash = ActionIs;
            switch (strHash)
            {
                case "UTMToTM":
                    // UTMToTM: the source point goes into the source datum CRS and the destination
                    // point into the destination datum CRS, and each side uses its own central
                    // meridian, scale factor and false easting.
                    double[] CRS_int1 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint1);
                    AxisAndFlattening AF1 = this.GetAxisFlat(CRSint1);
                    this.vdObject.McSf1Values.Mc = proxyPG.ConvergenceUTM(AF1.Flattening, CRS_int1[1], CRS_int1[0], false, this.vdObject.UTMSrcProjectionParameters.CePaMe.GeoLon, false);
                    // The last argument is the easting relative to the false easting. For example,
                    // 650000 with a false easting of 500000 passes 150000.
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorUTM(AF1.Axis, AF1.Flattening, CRS_int1[1], false, this.vdObject.UTMSrcProjectionParameters.ScaleFactor, SrcPoint[0] - this.vdObject.UTMSrcProjectionParameters.FalseEasting);

                    CRS_int1 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF2 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf2Values.Mc = proxyPG.ConvergenceUTM(AF2.Flattening, CRS_int1[1], CRS_int1[0], false, this.vdObject.UTMDstProjectionParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorUTM(AF2.Axis, AF2.Flattening, CRS_int1[1], false, this.vdObject.UTMDstProjectionParameters.ScaleFactor, DstPoint[0] - this.vdObject.UTMDstProjectionParameters.FalseEasting);
                    break;
                case "RDToUTM":
                    double[] CRS_int2 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint2);
                    AxisAndFlattening AF12 = this.GetAxisFlat(CRSint2);
                    // The RD formulas need no ellipsoid: convergence takes the geographic values
                    // and the scale factor takes the RD X and Y directly.
                    this.vdObject.McSf1Values.Mc = proxyPG.ConvergenceRD(CRS_int2[1], CRS_int2[0], false);
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorRD(SrcPoint[0], SrcPoint[1]);

                    CRS_int2 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF22 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf2Values.Mc = proxyPG.ConvergenceUTM(AF22.Flattening, CRS_int2[1], CRS_int2[0], false, this.vdObject.UTMDstProjectionParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorUTM(AF22.Axis, AF22.Flattening, CRS_int2[1], false, this.vdObject.UTMDstProjectionParameters.ScaleFactor, DstPoint[0] - this.vdObject.UTMDstProjectionParameters.FalseEasting);
                    break;
                case "UTMToRD":
                    double[] CRS_int3 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint1);
                    AxisAndFlattening AF13 = this.GetAxisFlat(CRSint1);
                    this.vdObject.McSf1Values.Mc = proxyPG.ConvergenceUTM(AF13.Flattening, CRS_int3[1], CRS_int3[0], false, this.vdObject.UTMSrcProjectionParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorUTM(AF13.Axis, AF13.Flattening, CRS_int3[1], false, this.vdObject.UTMSrcProjectionParameters.ScaleFactor, SrcPoint[0] - this.vdObject.UTMSrcProjectionParameters.FalseEasting);

                    CRS_int3 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF23 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf2Values.Mc = proxyPG.ConvergenceRD(CRS_int3[1], CRS_int3[0], false);
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorRD(DstPoint[0], DstPoint[1]);
                    break;
                case "RDToMerca":
                    double[] CRS_int4 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint2);
                    AxisAndFlattening AF14 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf1Values.Mc = proxyPG.ConvergenceRD(CRS_int4[1], CRS_int4[0], false);
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorRD(SrcPoint[0], SrcPoint[1]);

                    // A Mercator point always gets a convergence of 0. Only the scale factor is
                    // computed, from the flattening, the geographic value and the origin latitude
                    // of the Mercator parameters.
                    this.vdObject.McSf2Values.Mc = 0;
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorMerca(AF14.Flattening, CRS_int4[1], this.vdObject.MercatorParameters.Origin.GeoLat, false);
                    break;
                case "MercaToRD":
                    double[] CRS_int5 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint1);
                    AxisAndFlattening AF15 = this.GetAxisFlat(CRSint1);
                    this.vdObject.McSf1Values.Mc = 0;
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorMerca(AF15.Flattening, CRS_int5[1], this.vdObject.MercatorParameters.Origin.GeoLat, false);

                    CRS_int5 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF26 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf2Values.Mc = proxyPG.ConvergenceRD(CRS_int5[1], CRS_int5[0], false);
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorRD(DstPoint[0], DstPoint[1]);
                    break;
                case "LamToUTM":
                    double[] CRS_int6 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint1);
                    AxisAndFlattening AF16 = this.GetAxisFlat(CRSint1);
                    // The Lambert formula returns both values in one array: convergence at index 0
                    // and scale factor at index 1.
                    double[] message = proxyPG.ConvergenceLambert(AF16.Axis, AF16.Flattening, CRS_int6[1], CRS_int6[0], this.vdObject.LambertParameters.Origin.GeoLat, this.vdObject.LambertParameters.Origin.GeoLon, false, this.vdObject.LambertParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf1Values.Mc = message[0];
                    this.vdObject.McSf1Values.Sf = message[1];

                    CRS_int6 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF27 = this.GetAxisFlat(CRSint2);
                    this.vdObject.McSf2Values.Mc = proxyPG.ConvergenceUTM(AF27.Flattening, CRS_int6[1], CRS_int6[0], false, this.vdObject.UTMDstProjectionParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf2Values.Sf = proxyPG.ScaleFactorUTM(AF27.Axis, AF27.Flattening, CRS_int6[1], false, this.vdObject.UTMDstProjectionParameters.ScaleFactor, DstPoint[0] - this.vdObject.UTMDstProjectionParameters.FalseEasting);
                    break;
                case "UTMToLam":
                    double[] CRS_int7 = proxyP4.Transform(CRSsrc, SrcPoint, CRSint1);
                    AxisAndFlattening AF17 = this.GetAxisFlat(CRSint1);
                    this.vdObject.McSf1Values.Mc = proxyPG.ConvergenceUTM(AF17.Flattening, CRS_int7[1], CRS_int7[0], false, this.vdObject.UTMSrcProjectionParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf1Values.Sf = proxyPG.ScaleFactorUTM(AF17.Axis, AF17.Flattening, CRS_int7[1], false, this.vdObject.UTMSrcProjectionParameters.ScaleFactor, SrcPoint[0] - this.vdObject.UTMSrcProjectionParameters.FalseEasting);

                    CRS_int7 = proxyP4.Transform(CRSdst, DstPoint, CRSint2);
                    AxisAndFlattening AF28 = this.GetAxisFlat(CRSint2);
                    // UTMToLam uses the same Lambert formula for the destination side, with the
                    // destination geographic values and the destination datum's axis and
                    // flattening.
                    double[] message2 = proxyPG.ConvergenceLambert(AF28.Axis, AF28.Flattening, CRS_int7[1], CRS_int7[0], this.vdObject.LambertParameters.Origin.GeoLat, this.vdObject.LambertParameters.Origin.GeoLon, false, this.vdObject.LambertParameters.CePaMe.GeoLon, false);
                    this.vdObject.McSf2Values.Mc = message2[0];
                    this.vdObject.McSf2Values.Sf = message2[1];
                    break;
            }
        }
        #endregion
    }
}
