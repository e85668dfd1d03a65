using PCXFeature;
using PCXUserControls;
using FeatureXML;
using FeatureXML.Entiteiten;
using System.Xml.Linq;
using System.Linq;
using PCXLibrary;
using PCXLibrary.POI;
using System;
using System.IO;
using System.Windows.Controls;
using System.Reflection;
using GeneralUserControls.NotificationCentre;
using System.Windows;
using PCXModules.ModuleData;
using PCXLibrary.Converters;
using GeneralControls;

namespace PCXModules.ModuleView
{
    public partial class GC_InverseGeodeticProblem : BaseScreen
    {
        #region Fields

        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        private PCXUserControls.MenuPanel SrcPanel;
        private PCXUserControls.KnownPLCPanel PoiPanel;
        private PCXUserControls.Coordinator SrcFieldP1;

        private PCXUserControls.KnownPLCPanel PoiPanel2;
        private PCXUserControls.Coordinator SrcFieldP2;
        private PCXUserControls.LineTypePanel LineType;

        private PCXUserControls.DiffVector DiffVector;

        private PCXUserControls.MenuPanel DstPanel;


        //Datamodule GC_InverseGeodeticProblem
        private ModuleData.vdGCInverse vdObject;

        int PasteForPointX;

        bool UsePoiPanel2;

        SHG POIselection1;
        SHG POIselection2;

        private PCXLibrary.module Module;

        private string ActionIs;

        #endregion Fields

        #region Delegates

        public event EventHandler ChangeDatum;

        #endregion Delegates

        #region Constructor

        /// <summary>
        /// Module constructor.
        /// The basic variables are assigned.
        /// The basic screen is initialized. 
        /// The Loaded event is assigned to render the panels.
        /// </summary>
        /// <param name="VD">Calculation DataObject.</param>
        /// <param name="moduleInfo">Module specific data.</param>
        /// <param name="pdl">Processing Module.</param>
        /// <param name="userPrefs">UserPrefences.</param>
        /// <param name="CDRepository">CRS Repository</param>
        /// <param name="PoiDBs">POI database.</param>
        /// <param name="CBPoint">Point to start with.</param>
        public GC_InverseGeodeticProblem(ModuleData.vdGCInverse VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl,
            PCXLibrary.Defaults userPrefs, PCXLibrary.DatumLibrary CDRepository, KnownDBHandler PoiDBs, PCXUserControls.GeoCoordinate CBPoint)
        {
            this.InitializeComponent();

            //Setting up the Basic variables to start
            this.vdObject = VD;
            this.PCTransDataLayer = pdl;
            this.UserSettings = userPrefs;
            this.cdRepository = CDRepository;
            this.KnownPOIDB = PoiDBs;
            this.Module = moduleInfo;
            this.ActionIs = this.Module.Acronym(0);

            //initializing the screen will be done afterwards
            this.InitializeScreen(CBPoint);

            // Panels are rendered on Loaded because bp1 to bp3 only exist after InitializeScreen.
            // WPF raises Loaded each time the screen enters the visual tree, so RenderPanel can
            // run more than once.
            this.Loaded += this.GC_InverseGeodeticProblem_Loaded;
        }

        #endregion Constructor

        #region Main

        /// <summary>
        /// SetPointFromClipBoard.
        /// Puts a Point from the clipboard into the active field.
        /// Is called from PCXBaseScreen.
        /// </summary>
        /// <param name="PointFromCB">DataObject that contains a point</param>
        public override void SetPointFromClipBoard(Object PointFromCB)
        {
            // A value of 1 routes the paste to point 1. Any other value, including the initial 0,
            // routes it to point 2.
            if (PasteForPointX == 1)
            {
                SrcFieldP1.Point = PointFromCB;
            }
            else
            {
                SrcFieldP2.Point = PointFromCB;
            }
        }

        /// <summary>
        /// SetDatum
        /// Changes the datum for the proper panels.
        /// Calls UpdateParams to register the input.
        /// Is called from PCXBaseScreen when the datums are changed by the user.
        /// </summary>
        /// <param name="datumID">The newt datum to be used.</param>
        public override void SetDatum(string datumID)
        {
            this.SrcFieldP1.ChangeDatum(datumID);
            this.SrcFieldP2.ChangeDatum(datumID);
            this.UpdateParams();
            // Results computed for the old datum no longer apply, so they are cleared and only the
            // output panel is refreshed.
            this.SrcField_DataChanged(this, new ChangedDataType());
        }

        /// <summary>
        /// RefreshPOIList
        /// Refreshes the list of points of intrest when the selected database has changed.
        /// </summary>
        /// <param name="DBName">The database to use.</param>
        /// <param name="changed">If the DB is changed because a new one was created.</param>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            // UsePoiPanel2 is true only after the last database choice came from the second POI
            // panel. A choice in the first panel or a filter resets it to false.
            if (this.UsePoiPanel2)
            {
                this.RefreshPoiList2(DBName);
            }
            else
            {
                this.RefreshPoiList(DBName);
            }
        }

        /// <summary>
        /// SetBatchResult.
        /// Puts a batch result in the output.
        /// Is called from BasePCXScreen.
        /// </summary>
        /// <param name="batchResult">Information from the batch process.</param>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                PCXModules.ModuleView.batchResult BR = new PCXModules.ModuleView.batchResult(batchResult);

                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        string actionMessage = string.Empty;

                        if (BR.HasOneFeature())
                        {
                            // Within each featureset only the first "feature" element is read. The
                            // counter restarts for every featureset.
                            foreach (System.Xml.Linq.XElement feature in BR.featureSet())
                            {
                                int i = 0;
                                foreach (var item in feature.Elements("feature"))
                                {
                                    if (i == 0)
                                    {
                                        AziDis AD = new AziDis(BR.AziDis(item));
                                        vdObject.Azimuth = AD.azimuthAB;
                                        vdObject.Distance = AD.distance;
                                        vdObject.BWAzimuth = AD.azimuthBA;
                                        // The batch result is taken as metres. SetDistance then
                                        // converts it to the unit shown in DiffVector and
                                        // refreshes the output.
                                        vdObject.DistanceUnit = PCXLibrary.distanceUnit.m;
                                        SetDistance();
                                    }

                                    i += 1;
                                }
                            }
                            actionMessage = "Action Logged in session file.";
                        }
                        else
                        {
                            actionMessage = "Batch process done.";
                        }

                        // dstOnly refreshes just the result panel, so the input fields keep what
                        // the user entered.
                        UpdateView(dstOnly: true);

                        notify("Batch", "", actionMessage, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (BR.IsBatchFile())
                        {
                            notify("Batch", BR.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }

                        if (BR.IsFeatureFile())
                        {
                            notify("Batch", BR.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", BR.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception e)
            {
                // Any failure while parsing or applying the batch result is reported as a
                // notification instead of propagating.
                notify("Batch", e.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// GetViewDataObject.
        /// Gets the ViewDataObject that needs to  be stored by the session file.
        /// Calls UpdateParams to ensure that the latest input is send.
        /// </summary>
        public override void GetViewDataObject()
        {
            // Screen input is copied into vdObject first, so the stored object matches what is
            // shown.
            UpdateParams();

            this.ViewDataObject = vdObject;
        }

        /// <summary>
        /// GetIODataFormat.
        /// Returns the format used for the in- and output files.
        /// Is called from BasePCXScreen.
        /// </summary>
        /// <returns>The file format used.</returns>
        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return this.UserSettings.IO_format;
        }

        /// <summary>
        /// SetIODataFormat
        /// Set the format used for the in- and output files.
        /// Is called from BasePCXScreen.
        /// </summary>
        /// <param name="DF">The format to be used.</param>
        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            this.UserSettings.IO_format = DF;
        }

        /// <summary>
        /// GetInputSchema
        /// Creates the input for the batch call.
        /// </summary>
        /// <param name="template">Flag denotes that the input is used to create an input file template.</param>
        public override void GetModuleInputSchema(bool template)
        {
            this.InputSchema = this.CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// CreateBatchFiles.
        /// Creates the file(s) used for the batch calls.
        /// </summary>
        /// <param name="FilesToCreate">Indicates the number of files that are to be created.</param>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            // Screen input is read first so the batch files reflect the current fields. An empty
            // batch is reported as a start error instead of being invoked.
            UpdateParams();

            XElement batch = this.CreateBatchContent(FilesToCreate);
            if (batch.HasElements)
            {
                this.ViewDataObject = vdObject;

                this.InvokeBatch(batch, UserSettings.IO_format);
            }
            else
            {
                this.notifyStartBatchError();
            }
        }

        #endregion Main

        #region Private Routines

        //-------------------------------------------------------------Event Handlers ---------------------------------------------------

        /// <summary>
        /// Routine to render the panels of the instrument.
        /// All panel elements are set in a proper way.
        /// </summary>
        /// <param name="sender">The object that initiate the event.</param>
        /// <param name="e">The information data about the routed event.</param>
        private void GC_InverseGeodeticProblem_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(this.FileWithInputData, this.FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(this.FileWithInputData, this.FileForOutputData);
        }

        //-------------------------------------------------------------Presentation Layer
        /// <summary>
        /// Routine to initialize screen.
        /// All UserControls are initialized and copied into the three panels.
        /// Basic event handles are set up in such a way that elements are synchronized if needed.
        /// </summary>
        private void InitializeScreen(PCXUserControls.GeoCoordinate CBPoint)
        {
            //Setting up the panels 
            this.ActionHeader = this.Module.Name;

            this.FileWithInputData = null;
            this.FileForOutputData = null;

            // An empty source datum falls back to the user's default datum.
            if (string.IsNullOrEmpty(this.vdObject.SourceDatum))
            {
                this.vdObject.SourceDatum = this.UserSettings.SrcDatum;
            }

            // POI panels are added to the screen only when at least one POI database exists. They
            // are still created and refreshed, so their handlers never work on null panels.
            bool POIFlag = KnownPOIDB.DBNames().Count() > 0;

            bool storeIsAvailable = this.KnownPOIDB.AllowStore(this.KnownPOIDB.activeStore, this.UserSettings.User);

            //Create panel 1 

            this.SrcPanel = new PCXUserControls.MenuPanel(POIFlag, storeIsAvailable);
            this.SrcPanel.AddFilterDB();
            this.SrcPanel.FilterPOI += this.SrcPanel_FilterPOI;

            this.PoiPanel = new PCXUserControls.KnownPLCPanel(this.KnownPOIDB.DBNames(), this.KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel.ChangePOIDB += this.Poi_DBSelectionChanged;
            this.PoiPanel.ChangePoi += this.Poi_SelectionChanged;

            this.SrcFieldP1 = new PCXUserControls.Coordinator();
            this.SrcFieldP1.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            this.SrcFieldP1.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
            this.SrcFieldP1.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
            this.SrcFieldP1.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
            this.SrcFieldP1.EnableHeight = false;
            this.SrcFieldP1.EnableInput = true;
            this.SrcFieldP1.CBpointAction += this.SrcField1_CBpointAction;
            this.SrcFieldP1.getNewDatum += this.bp1_ChangeDatum;

            // Paste starts enabled only when a clipboard point was passed in.
            this.SrcFieldP1.SetPaste(CBPoint != null);

            this.bp1 = new BasePanel1(this.SrcPanel);
            if (POIFlag)
            {
                this.bp1.AddPanelElement(this.PoiPanel);
            }

            this.bp1.AddPanelElement(this.SrcFieldP1);

            //Create panel 1b

            this.PoiPanel2 = new PCXUserControls.KnownPLCPanel(this.KnownPOIDB.DBNames(), this.KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel2.ChangePOIDB += this.Poi2_DBSelectionChanged;
            this.PoiPanel2.ChangePoi += this.Poi2_SelectionChanged;

            this.SrcFieldP2 = new PCXUserControls.Coordinator();
            this.SrcFieldP2.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
            this.SrcFieldP2.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
            this.SrcFieldP2.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
            this.SrcFieldP2.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
            this.SrcFieldP2.EnableHeight = false;
            this.SrcFieldP2.EnableInput = true;
            this.SrcFieldP2.getNewDatum += this.bp1_ChangeDatum;
            this.SrcFieldP2.CBpointAction += this.SrcField2_CBpointAction;
            this.SrcFieldP2.SetPaste(CBPoint != null);

            //Copy To Panel

            if (POIFlag)
            {
                this.bp1.AddPanelElement(this.PoiPanel2);
            }
            
            this.bp1.AddPanelElement(this.SrcFieldP2);

            //Create Panel 2
            this.LineType = new PCXUserControls.LineTypePanel();

            this.bp2 = new BasePanel2(null);
            this.bp2.AddPanelElement(this.LineType);

            //Create Panel 3

            this.DstPanel = new PCXUserControls.MenuPanel(POIFlag, storeIsAvailable);
            // Without batch data there is no output file, so the store option starts without a
            // path.
            bool PathExists = this.BatchData != null ? this.BatchData.HasOutputfile() : false;
            this.DstPanel.AddStoreFile(PathExists);
            this.DstPanel.SaveToFile += this.SetOutputFile;

            this.DiffVector = new PCXUserControls.DiffVector();
            this.DiffVector.SetAccuracy(this.UserSettings.Azimuth, this.UserSettings.GetDistance(), this.UserSettings.Height);
            this.DiffVector.Activate(false);
            this.DiffVector.EnableHeight(false);
            this.DiffVector.EnableAzimuthB(true);
            this.DiffVector.EnableDMSModeB(true);
            this.DiffVector.EnableDistance(true, true);

            this.bp3 = new BasePanel3(this.DstPanel);
            this.bp3.AddPanelElement(this.DiffVector);

            //Initial update of screen 
            this.RefreshPoiList(this.KnownPOIDB.activeStore);
            // Both POI lists start on the active store.
            this.RefreshPoiList2(this.KnownPOIDB.activeStore);
            this.UpdateView();

            //Set datachanged eventhandlers
            this.SrcFieldP1.DataChanged += this.SrcField1_DataChanged;
            this.SrcFieldP2.DataChanged += this.SrcField2_DataChanged;
            this.LineType.DataChanged += this.SrcField_DataChanged;
            this.DiffVector.DataChanged += this.DiffVector_DataChanged;

            //set overall input
            this.AddPanel1Control = this.bp1;
            this.AddPanel2Control = this.bp2;
            this.AddPanel3Control = this.bp3;

            this.StartCompute += this.GC_InverseGeodeticProblem_StartCompute;
        }

        /// <summary>
        /// RefreshPOIsList.
        /// Refreshes the list in te POI Panel.
        /// </summary>
        /// <param name="DBName">The database that  is selected.</param>
        private void RefreshPoiList(string DBName)
        {
            // A null or empty name is ignored, and the previous store and list are kept.
            if (!string.IsNullOrEmpty(DBName))
            {
                this.PoiInput1Store = DBName; //Store Name

                selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput1Store);

                this.PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// RefreshPOIsList.
        /// Refreshes the list in te POI Panel.
        /// </summary>
        /// <param name="DBName">The database that  is selected.</param>
        private void RefreshPoiList2(string DBName)
        {
            // A null or empty name is ignored, and the previous store and list are kept.
            if (!string.IsNullOrEmpty(DBName))
            {
                this.PoiInput2Store = DBName; //Store Name

                selectedPLCP2 = this.KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput2Store);

                this.PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        //------------------------------------------------------------- Filter

        /// <summary>
        /// SrcPanel_FilterPOI
        /// Handles the event from the MenuPanel.
        /// The parameter from the MenuPanel are put back to the vdObject.
        /// And a call to the database is done to select the proper POIs.
        /// </summary>
        /// <param name="sender">The object thats calls.</param>
        /// <param name="e">Event Parameters.</param>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            this.UpdateParams();

            // Filtering always applies to the first POI panel's store.
            this.UsePoiPanel2 = false;
            this.FilterFeature(this.PoiInput1Store, "geo_POINT");
        }

        //-------------------------------------------------------------Event Handlers ---------------------------------------------------

        /// <summary>
        /// Routine to set a point on design.
        /// This event handler is used to start when the clipboard is used to
        /// transfer a point from one point to another.
        /// </summary>
        /// <param name="sender">The object that initiate the event.</param>
        /// <param name="e">The information data about the routed event.</param>
        private void SrcField1_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            // After a copy, both fields get paste enabled, and the field that raised the event is
            // recorded as the paste target.
            this.SrcFieldP1.SetPaste(true);
            this.SrcFieldP2.SetPaste(true);

            this.PasteForPointX = 1;
            this.CopyPastePoint(e);
        }

        private void SrcField2_CBpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            this.SrcFieldP1.SetPaste(true);
            this.SrcFieldP2.SetPaste(true);

            this.PasteForPointX = 2;
            this.CopyPastePoint(e);
        }

        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            this.CleanResult();
            this.UpdateView(true);
        }

        private void SrcField1_DataChanged(object sender, ChangedDataType e)
        {
            this.CleanResult();
            // Picking a POI sets Hit. The first data change after that only moves the state to Go
            // and keeps the pick in the list. The next change clears the list selection and moves
            // to Set. Changes made in Set touch nothing more.
            if (POIselection1 == SHG.Hit)
            {
                POIselection1 = SHG.Go;
            }
            else if (POIselection1 == SHG.Go)
            {
                this.PoiPanel.selectPoiItem("");
                POIselection1 = SHG.Set;
            }

            this.UpdateView(true);
        }

        private void SrcField2_DataChanged(object sender, ChangedDataType e)
        {
            this.CleanResult();
            // Same Hit, Go, Set sequence as for point 1, applied to the second POI list.
            if (POIselection2 == SHG.Hit)
            {
                POIselection2 = SHG.Go;
            }
            else if (POIselection2 == SHG.Go)
            {
                this.PoiPanel2.selectPoiItem("");
                POIselection2 = SHG.Set;
            }

            this.UpdateView(true);
        }

        private void DiffVector_DataChanged(object sender, ChangedDataType e)
        {
            // Only a change of distance unit is acted on here. Other edits in the result panel
            // reach vdObject only through UpdateParams.
            if (e != null && e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
            {
                this.SetDistance();
            }
        }

        private void SetDistance()
        {
            // The conversion runs only when the units differ, so a repeated call with an unchanged
            // unit leaves the distance as is. The view is refreshed in both cases.
            if (this.vdObject.DistanceUnit != this.DiffVector.DistanceUnit)
            {
                this.vdObject.DistanceUnit = this.DiffVector.DistanceUnit;
                // The factor assumes the switch is between metres and nautical miles, with 1 NM =
                // 1852 m. Switching to NM multiplies by 1/1852, so 3704 m becomes 2 NM; switching
                // away from NM multiplies by 1852, so 2 NM becomes 3704 m.
                double tffsqrt = (this.vdObject.DistanceUnit == PCXLibrary.distanceUnit.NM) ? 0.000539956803455723605 : 1852.0;

                this.vdObject.Distance *= tffsqrt;
            }
            this.UpdateView(true);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Current screen input is saved into vdObject before UpdateView writes the fields back
            // from it.
            this.UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput1Store).FeatureGeo, this.UserSettings, -1);
                this.vdObject.SourcePointP1Object = fc.Point();
                POIselection1 = SHG.Hit;
                this.UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.UsePoiPanel2 = false;
                this.RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// bp1_ChangeDatum.
        /// Handles the datum request from the input panel.
        /// This Eventhandler passes the request to the overhead self.
        /// </summary>
        /// <param name="sender">The object that initiate the event.</param>
        /// <param name="e">The information data about the event.</param>
        private void bp1_ChangeDatum(object sender, System.EventArgs e)
        {
            // Input is saved before the datum request is raised, so the handler sees current
            // values. The null check avoids raising with no subscriber.
            this.UpdateParams();
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        //-------------------------------------------------------------- Feature Block
        /// <summary>
        /// BP1_ToFeature.
        /// Creates a Feature from the current values on screen
        /// </summary>
        /// <param name="template">Flag that indicates that the input values are to be used for input file only.</param>
        /// <returns>The feature with head and coordinate CRS.</returns>
        private PCXFeature.PcxFeature BP1_ToFeature(bool template = false)
        {
            bool read = true;

            PcxFeature templ = null;

            // The feature is always built with degrees, whatever azimuth unit the screen holds.
            PcxFeature.metricUnit ConvertUnit = new ConvertPcxHydroType().GetPcxMetric(PCXLibrary.azimuthUnit.deg);
            // Only the exact text "Loxodrome" selects a loxodrome. Any other line type is passed
            // on as not a loxodrome.
            bool loxodrome = this.vdObject.LineType.CompareTo("Loxodrome") == 0;

            if (template)
            {
                // This is always true when template is set. A template feature is built from the
                // current points without the validity check used for a real run.
                if (template == read)
                {
                    //simple template
                    templ = new PcxFeature(PcxFeature.SpecialType.geo);
                    templ.CreateLineFeature(this.vdObject.SourcePointP1, this.vdObject.SourcePointP2, ConvertUnit, loxodrome);
                }
            }
            else
            {
                // For a real run, both points must be valid. Otherwise null is returned and
                // CreateFeatureSet yields an empty featureset.
                if (IsValidPoint(this.vdObject.SourcePointP1) && IsValidPoint(this.vdObject.SourcePointP2))
                {
                    templ = new PcxFeature(PcxFeature.SpecialType.geo);
                    templ.CreateLineFeature(this.vdObject.SourcePointP1, this.vdObject.SourcePointP2, ConvertUnit, loxodrome);
                }
            }

            return templ;
        }

        /// <summary>
        /// CreateFeatureSet.
        /// Creates a Featureset from the current values on screen
        /// </summary>
        /// <param name="template">Flag that indicates that the input values are to be used for input file only.</param>
        /// <returns>The featureset with head and coordinate CRS.</returns>
        private XElement CreateFeatureSet(bool template)
        {
            XElement FeatureSet = new XElement("featureset");
            PcxFeature f = this.BP1_ToFeature(template);
            if (f != null)
            {
                FeatureSet.Add(f.Feature());
            }

            return FeatureSet;
        }

        /// <summary>
        /// PoiPanel_SelectionChanged.
        /// Handles the event that the POI selection has changed.
        /// The graphical elements are adapted to  the proper selection.
        /// UpdateParams is called to ensure that the input is used.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event data from the triggered event.</param>
        private void Poi2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Current screen input is saved into vdObject before UpdateView writes the fields back
            // from it.
            this.UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput2Store).FeatureGeo, this.UserSettings, -1);
                this.vdObject.SourcePointP2Object = fc.Point();
                POIselection2 = SHG.Hit;
                this.UpdateView();
            }
        }

        private void Poi2_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.UsePoiPanel2 = true;
                this.RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// UpdeteParams.
        /// Handles the collection of the data from the screen into the vdObject data cotainer.
        /// </summary>
        private void UpdateParams()
        {
            this.vdObject.SourcePointP1 = this.SrcFieldP1.GetPoint();
            this.vdObject.SourcePointP2 = this.SrcFieldP2.GetPoint();

            // The datum of point 1 is taken as the datum for both points.
            this.vdObject.SourceDatum = this.SrcFieldP1.GetPointDatum();

            this.vdObject.LineType = this.LineType.LineType;
            
            this.vdObject.Azimuth = this.DiffVector.Azimuth;
            this.vdObject.BWAzimuth = this.DiffVector.AzimuthB;
            this.vdObject.AzimuthUnit = this.DiffVector.AzimuthUnit;
            
            this.vdObject.Distance = this.DiffVector.Distance;
            this.vdObject.DistanceUnit = this.DiffVector.DistanceUnit;
        }

        /// <summary>
        /// UpdateView.
        /// Load data into UserControls.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                this.SrcFieldP1.Point = this.vdObject.SourcePointP1Object;
                this.SrcFieldP2.Point = this.vdObject.SourcePointP2Object;
                this.LineType.LineType = this.vdObject.LineType;
            }

            DOAzDist DAD = new DOAzDist();
            DAD.Azimuth = this.vdObject.Azimuth;
            DAD.AzimuthB = this.vdObject.BWAzimuth;
            DAD.AzimuthUnit = this.vdObject.AzimuthUnit;
            DAD.Distance = this.vdObject.Distance;
            DAD.DistanceUnit = this.vdObject.DistanceUnit;

            this.DiffVector.SetValues(DAD);
        }

        /// <summary>
        /// CleanResult.
        /// Ensure that the field are cleaned when needed.
        /// </summary>
        private void CleanResult()
        {
            // NaN marks a result as absent. The units are left as they are.
            this.vdObject.Azimuth = double.NaN;
            this.vdObject.BWAzimuth = double.NaN;
            this.vdObject.Distance = double.NaN;
        }

        private void GC_InverseGeodeticProblem_StartCompute(object sender, EventArgs e)
        {
            // Screen input is collected first and old results are cleared, so a failed run does
            // not leave the previous azimuths and distance visible.
            this.UpdateParams();
            this.CleanResult();

            Wait(true);
            // Calculations go through the batch path when logging is on or input comes from a
            // file. Otherwise they are computed directly on screen.
            if (this.UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement batch = this.CreateBatchContent();
                if (batch.HasElements)
                {
                    this.ViewDataObject = vdObject;

                    this.InvokeBatch(batch, UserSettings.IO_format);
                }
                else
                {
                    this.notifyStartBatchError();
                }
            }
            else
            {
                NoLogCalculation();
            }

            // The file input choice is reset after every run, batch or direct.
            this.SrcPanel.ResetFileInputSelection();

            Wait(false);
        }
        
        private void NoLogCalculation()
        {
            //Handling of calculation only.
            bool success = false;

            string RegisteredCRSID = this.cdRepository.CheckDatumID(this.vdObject.SourceDatum);
            // An empty ID means the datum is not registered. No computation is tried, and the
            // error notification below follows.
            if (RegisteredCRSID.Length > 0)
            {
                //reading datum information
                TransformationParameters.TransformationParameters tp = new TransformationParameters.TransformationParameters();
                string[] retValues = new string[0];
                string CreateString = tp.CRSPCTrans(RegisteredCRSID, "longlat", retValues);
                AxisAndFlattening Axf = this.GetAxisFlat(CreateString);

                // Both points must be valid and the axis and flattening read from the datum string
                // must both be flagged OK before the geodetic call is made.
                if (IsValidPoint(this.vdObject.SourcePointP1) && IsValidPoint(this.vdObject.SourcePointP2) && Axf.AxisIsOK && Axf.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic Perform = new PCTransGeodetic.PCTransGeodetic();

                    bool loxodrome = this.vdObject.LineType.CompareTo("Loxodrome") == 0;
                    double[] retVal = Perform.GetAzimuthDistance(Axf.Axis, Axf.Flattening, this.vdObject.SourcePointP1, this.vdObject.SourcePointP2, false, loxodrome);
                    // At least three values are needed: forward azimuth, backward azimuth and
                    // distance, in that order.
                    if (retVal.Count() > 2)
                    {
                        this.vdObject.Azimuth = retVal[0];
                        this.vdObject.BWAzimuth = retVal[1];
                        this.vdObject.Distance = retVal[2];
                        // The computed distance is stored in metres. SetDistance below converts it
                        // to the unit currently shown, so with NM shown 3704 m becomes 2.
                        this.vdObject.DistanceUnit = PCXLibrary.distanceUnit.m;

                        success = true;
                    }
                }
            }

            if (success)
            {
                this.SetDistance();
            }
            else
            {
                notify("InversetGeodeticProblem", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            //----------------------target
            PcxFeature.SpecialType specType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit specUnit = PcxFeature.metricUnit.m;

            PcxFeature targ = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            bool validCRS = false;
            string RegisteredCRSID = this.cdRepository.CheckDatumID(this.vdObject.SourceDatum);
            // When input comes from a file, the feature is built in template form, so the
            // on-screen points are not validated.
            XElement featSet = this.CreateFeatureSet(this.IsInputWithFile());
            // The CRS is added only when a feature exists and the datum is registered. Both are
            // needed before batch flags are added.
            if (featSet.HasElements && RegisteredCRSID.Length > 0)
            {
                targ.CreateCoordinateReferenceSystem("longlat", this.cdRepository.GetDatumString(RegisteredCRSID), "PCTrans");
                validCRS = true;
            }

            if (validCRS)
            {
                //batchflags
                XElement Paramset = new XElement("batchflags");
                // FilesToCreate is 0 for a compute run started from StartCompute.
                Paramset.Add(new XElement("createFiles", FilesToCreate));    //File creation flag.
                Paramset.Add(new XElement("trxCode", this.Module.Id));                  //unique identification of the module.
                Paramset.Add(new XElement("targetType", specType));          //Target Type 
                Paramset.Add(new XElement("targetUnit", specUnit));          //Target input Unit

                XElement pStep = CreateStep(targ, null, featSet, FilesToCreate);
                return SetBatchInput(pStep, null, Paramset, this.Module.Name, null);
            }

            // When there is no registered datum or no feature, the bare featureset is returned.
            // Callers test HasElements on the result.
            return featSet;
        }

        #endregion Private Routines
    }
}
