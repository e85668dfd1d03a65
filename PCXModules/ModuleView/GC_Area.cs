/*
 * Computes the size of an area enclosed by a list of geographic points and shows it in the result
 * panel. Panel 1 edits one source point, its datum and line type; the add and replace buttons move
 * that point into the list in vdObject, which panel 2 displays. UpdateParams copies the controls
 * into vdObject and UpdateView copies vdObject back, so most handlers call UpdateParams first to
 * keep unsaved edits. A compute either goes through the batch path (CreateBatchContent,
 * InvokeBatch, with the answer returned through SetBatchResult) or, without logging or file input,
 * through NoLogCalculation. CleanResult sets the area to NaN whenever the input changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using GeneralControls;
using GeneralUserControls.NotificationCentre;
using PCXDataLayer;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.POI;
using PCXModules.ModuleData;
using PCXUserControls;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Screen UI for the geodetic area computation
    /// </summary>
    public partial class GC_Area : BaseScreen
    {
        /// <summary>
        /// The panel(s) of the screen
        //////////////////////////////////////////////////////////////////////
        BasePanel1 bp1;
        BasePanel2 bp2;
        BasePanel3 bp3;
        ////////////////////////////////////////////////////////////////////
        
        
        /// <summary>
        /// The User Controls used in the panel(s)
        //////////////////////////////////////////////////////////////////////
        MenuPanel SrcPanel;
        KnownPLCPanel PoiPanel;
        Coordinator SrcField;
        LineTypePanel LineType;
        PointListPanel AreaPointlistPanel;
        PointlistAddButton PointButton;
        MenuPanel DstPanel;
        Area AreaPanel;
        ////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Data fields
        //////////////////////////////////////////////////////////////////////
        vdGCArea vdObject;
        /// <summary>
        /// Tracks the point-of-interest pick: Hit right after a POI is loaded, Go after the first
        /// following source change, Set once the list selection has been cleared.
        /// </summary>
        SHG POIselection;
        module Module;
        string ActionIs;
        ////////////////////////////////////////////////////////////////////
        
        // Datum change pub message
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Module Constructor
        ///
        ///<param name="VD">present VD</param>
        ///<param name="moduleInfo">info for this module</param>
        ///<param name="pdl">Is the Data Access Layer for fetching data</param>
        /// <param name="userPrefs">The user settings</param>
        ///<param name="CDRepository">The datum library</param>
        ///<param name="PoiDBs">The known POI stores</param>
        /// <param name="CBPoint">The point on the clipboard, if any</param>
        /// Does:
        /// - The calling the initialisation routine for the screen.
        //////////////////////////////////////////////////////////////////////
        public GC_Area(vdGCArea VD, module moduleInfo, InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();
       
            // The fields must be set before InitializeScreen, which reads vdObject, UserSettings,
            // KnownPOIDB and Module.
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            InitializeScreen(CBPoint);
            // Panels are rendered only once the control is loaded, using the input and output file
            // settings.
            this.Loaded += new RoutedEventHandler(GC_Area_Loaded);
        }

        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }

        /// <summary>
        /// Set the source point datum
        /// </summary>
        /// <param name="datumID">The identifier of the datum</param>
        public override void SetDatum(string datumID)
        {
            SrcField.ChangeDatum(datumID);
            
            // Pulls the new datum from the control into vdObject before the result is cleared
            // through the data-changed handler.
            UpdateParams();
            
            SrcField_DataChanged(this, new ChangedDataType());
        }
        
        /// <summary>
        /// Handler to refresh, upon new store is selected, the list of POIs
        /// </summary>
        /// <param name="DBName">Name of the selected KPOI DB</param>
        /// <param name="changed">Tell if condition changed</param>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            // The changed flag is not used; the list is always requeried for the named store.
            RefreshPoiList(DBName);
        }
        
        /// <summary>
        /// Set the result of the batch calculation
        /// </summary>
        /// <param name="batchResult">Expected in JSon format</param>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                // Parses the JSON result; a parse failure or any exception below is reported by
                // the catch block as an error notification.
                var BR = new batchResult(batchResult);

                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        var output = string.Empty;

                        // Only a single-feature result carries an area back into the screen; a
                        // multi-feature result is just reported as done.
                        if (BR.HasOneFeature())
                        {
                            var measureArea = string.Empty;

                            foreach (var fSet in BR.featureSet())
                            {
                                // If several feature elements are present, the loop keeps
                                // overwriting, so the last one's area wins.
                                foreach (var feature in fSet.Elements("feature"))
                                {
                                    measureArea = BR.AreaSize(feature);
                                }
                            }

                            // Invariant culture makes "1.5" read as 1.5 on any locale. If no
                            // feature element was found, measureArea is still empty and the
                            // conversion throws a FormatException, which the catch reports.
                            vdObject.AreaSize = Convert.ToDouble(measureArea, CultureInfo.InvariantCulture);

                            output = "Action Logged in session file.";
                        }
                        else
                        {
                            output = "Batch process done.";
                        }
                        
                        // Only the result control is refreshed; the point list and source controls
                        // are left as they are.
                        UpdateView(true);
                        
                        notify("Batch", "", output, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // Without feature output, the result may name a generated batch file, a
                        // feature file, both or neither, and each one found gets its own
                        // notification.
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
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Setup for ViewDataObject
        /// 
        /// - Actuality! Updating the control back to user input.
        /// </summary>
        public override void GetViewDataObject()
        {
            // Saves the current control values into vdObject before it is handed out as
            // ViewDataObject.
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
            // Result available in InputSchema

            InputSchema = CreateFeatureSet(template).ToString();
        }
        
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();

            // FilesToCreate ends up in the createFiles batch flag.
            var batchInput = CreateBatchContent(FilesToCreate);

            // An empty element means no usable points, and the batch is not started.
            if (batchInput.HasElements)
            {
                ViewDataObject = vdObject;

                InvokeBatch(batchInput, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        void GC_Area_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Function initializing the Area screen
        ///
        /// Does:
        /// - Construct the panels;
        //////////////////////////////////////////////////////////////////////
        void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;

            FileWithInputData = null;
            FileForOutputData = null;

            // A stored view object without a datum takes the user's default source datum.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;

            /* 
             * Set up panel 1 with all UI
             */
            //Figure out ShowPOI
            bool showPOI = KnownPOIDB.DBNames().Count() > 0;

            bool allowPOIstore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(showPOI, allowPOIstore);
            SrcPanel.SetDefaultBP1();

            // -1 stands for no batch data when the read-file option is added.
            var bft = (BatchData != null)? BatchData.GetTypeNr() : -1;

            SrcPanel.AddReadFile(bft, 2);

            SrcPanel.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel.StorePOI += SrcPanel_StorePOI;
            
            SrcPanel.ReadXmlFile += SetInputXmlFile;

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged;

            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.EnableIDnr = false;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcField.EnableHeight = false;
            SrcField.CBpointAction += SrcField_PointToCB;
            // Paste is enabled only when a clipboard point was passed in.
            SrcField.SetPaste(CBPoint != null);
            SrcField.getNewDatum += bp1_ChangeDatum;
            
            LineType = new LineTypePanel();
            
            PointButton = new PointlistAddButton();

            PointButton.AddPointButtonClicked += AddPointButtonClicked;
            PointButton.ReplacePointButtonClicked += ReplacePointButtonClicked;
            
            bp1 = new BasePanel1(SrcPanel);
            
            // The POI selector is added only when at least one POI database exists, matching
            // showPOI for the menu panels.
            if (showPOI) bp1.AddPanelElement(PoiPanel);

            bp1.AddPanelElement(SrcField);
            bp1.AddPanelElement(LineType);

            bp1.AddPanelElement(PointButton);
            
            /*
             * Set up panel 2
             */
            AreaPointlistPanel = new PointListPanel();
            AreaPointlistPanel.RemovePoint += AreaPointlistPanel_RemovePoint;
            AreaPointlistPanel.EditPoint += AreaPointlistPanel_EditPoint;

            // The list panel is bound to vdObject's area points from the start.
            AreaPointlistPanel.DataContext = vdObject.ListOfAreaPoints();

            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(AreaPointlistPanel);

            /* 
             * Set up panel 3
             */
            DstPanel = new MenuPanel(showPOI, allowPOIstore);

            // The store-file option is offered only when batch data exists and has an output file.
            var hasIO = (BatchData != null)? BatchData.HasOutputfile() : false;

            DstPanel.AddStoreFile(hasIO);
            
            DstPanel.SaveToFile += SetOutputFile;

            AreaPanel = new Area();
            // Sets the display accuracy of the area value.
            AreaPanel.SetAccuracy("km2.xx");
            AreaPanel.Activate(true);

            bp3 = new BasePanel3(DstPanel);

            bp3.AddPanelElement(AreaPanel);

            /*
             * Set up the POI list
             */
            RefreshPoiList(KnownPOIDB.activeStore);

            // Fills the controls from vdObject before AreaPanel.DataChanged is attached below.
            UpdateView();

            AreaPanel.DataChanged += AreaPanel_DataChanged;

            /*
             * Setup the panels
             */
            AddPanel1Control = bp1;
            
            AddPanel2Control = bp2;
            
            AddPanel3Control = bp3;

            StartCompute += GC_Area_StartCompute;
        }

        /// <summary>
        /// Event handler for the area panel 'datachanged' user UI event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaPanel_DataChanged(object sender, ChangedDataType e)
        {
            // Only a list change of the area unit triggers a conversion; other area panel changes
            // are ignored.
            if (e != null && e.type == ChangedDataType.cdt.list && e.Vector == ChangedDataType.dim.areaUnit)
            {
                /*
                 * Send the switch to individual surface units per selection
                 * - Perform unit switch
                 */
                SetDistance();
            }
        }

        /// <summary>
        /// Event handler for adding a point to source point list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AddPointButtonClicked(object sender, EventArgs e)
        {
            UpdateParams();

            // Adds the point read from the source control by UpdateParams to the list, then drops
            // the stale result.
            vdObject.AddPoint();

            CleanResult();

            UpdateView();
        }

        /// <summary>
        /// Event handler for replacing a point to source point list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReplacePointButtonClicked(object sender, EventArgs e)
        {
            UpdateParams();

            // PointButton.Mode holds the list index set by AreaPointlistPanel_EditPoint; resetting
            // it to -1 afterwards ends replace mode.
            vdObject.ReplacePoint(PointButton.Mode);

            PointButton.Mode = -1;

            UpdateView();
        }
        
        void RefreshPoiList(string DBName)
        {
            // A null or empty store name leaves the current POI list unchanged.
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;

                // Only point geometries from the store are listed.
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);

                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();

            var feature = BP1_ToFeature();
            if (feature != null)
            {
                // Stores the current source point as a geographic feature in the active POI store,
                // with its datum, module name and user.
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Area", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            var feature = BP1_ToFeature();

            if (feature != null)
            {
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Area", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();

            // Filters the active store on point geometries after saving the current entries.
            FilterFeature(PoiInput1Store, "geo_POINT");
        }
       
        /// <summary>
        /// Event handler for the 'pointToCB' event
        /// 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        void SrcField_PointToCB(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);

            // Marks paste as available because a point has just been copied.
            CopyPastePoint(e);
        }

        /// <summary>
        /// Event handler for the 'remove item' event on AreaPointlistPanel
        /// 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        void AreaPointlistPanel_RemovePoint(object sender, PointIndex e)
        {
            vdObject.RemovePoint(e.pIndex);

            CleanResult();
            
            UpdateView();
        }

        /// <summary>
        /// Event handler for the 'edit item' event on AreaPointlistPanel
        /// 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        void AreaPointlistPanel_EditPoint(object sender, PointIndex e)
        {
            // Loads the chosen list entry for editing and keeps its index in PointButton.Mode so a
            // later replace overwrites that same entry.
            vdObject.SetPoint(e.pIndex);

            /* 
            * Set a the replace mode
            */
            PointButton.Mode = e.pIndex;
           
            CleanResult();

            UpdateView();
        }

        /// <summary>
        /// Event handler for the 'poi selection changed' event
        /// 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();

            // Only the first added item is used; an empty selection changes nothing.
            if (e.AddedItems.Count > 0)
            {
                // Looks up the selected POI by its display text in the active store and converts
                // its geometry with the user's settings.
                var fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);

                vdObject.SourcePointObject = fc.Point();

                POIselection = SHG.Hit;

                UpdateView();
            }
        }

        void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Event handler for the 'changed' event fired upon user making changes in the SrcField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();

            // The first change after a POI was loaded only moves Hit to Go, so the POI stays
            // selected; the next change clears the list selection and moves to Set.
            if (POIselection == SHG.Hit)
            {
                POIselection = SHG.Go;
            }
            else
                if (POIselection == SHG.Go)
                {
                    PoiPanel.selectPoiItem("");

                    POIselection = SHG.Set;
                }

            UpdateView(true);
        }

        void DiffVector_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null && e.type == ChangedDataType.cdt.list && e.Vector == ChangedDataType.dim.areaUnit)
            {
                /*
                 * Send the switch to individual surface units per selection
                 * - Perform unit switch
                 */
                SetDistance();
            }
        }

        /// <summary>
        /// Convert the area size to the surface unit selected in the area panel
        /// and update the screen
        /// </summary>
        void SetDistance()
        {
            // Converts only when the panel's unit differs from the stored one, so repeated events
            // do not scale the value twice.
            if (vdObject.AreaUnit != AreaPanel.AreaUnit)
            {
                vdObject.AreaUnit = AreaPanel.AreaUnit;

                // Any unit other than m2 is treated as going from m2 down, so 2,500,000 m2 becomes
                // 2.5; switching back to m2 turns 2.5 into 2,500,000. NaN stays NaN.
                double factor = vdObject.AreaUnit != areaUnit.m2 ? 0.000001 : 1000000;

                vdObject.AreaSize = vdObject.AreaSize * factor;
            }

            UpdateView(true);
        }

        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // Saves the current entries into vdObject before the datum change is passed on to the
            // subscriber.
            UpdateParams();

            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        /// <summary>
        /// Convert screen content into output format
        /// </summary>
        PcxFeature BP1_ToFeature()
        {
            var point = new PcxFeature(PcxFeature.SpecialType.geo);

            // Uses the source point in degrees; always returns a new feature.
            point.CreatePointFeature(vdObject.SourcePoint, PcxFeature.metricUnit.deg, false);

            return point;
        }

        /// <summary>
        /// Convert the contents into output format
        /// </summary>
        XElement BP1T_ToFeature(double[] Point, bool lox)
        {
            // Each list point becomes its own featureset holding a point feature and a line
            // definition.
            var FS = new XElement("featureset");

            /*
                 *  Create feature
                 */
            var point = new PcxFeature(PcxFeature.FeatureType.point, PcxFeature.SpecialType.geo);

            point.CreatePointFeature(Point, PcxFeature.metricUnit.deg, false);

            var line = new PcxFeature(PcxFeature.SpecialType.definition);

            // The lox flag comes from the point's third value, decoded in BP2_Feature.
            line.CreateLineDefinition(lox);

            FS.Add(point.Feature());

            FS.Add(line.Feature());

            return FS;
        }

        List<XElement> BP2_Feature(bool template)
        {
            var Features = new List<XElement>();

            List<double> Points = null;

            if (template)
            {
                Points = createFakePointList();
            }
            else
            {
                // The point array is flat, with three values per point.
                Points = vdObject.AreaPointsToArray().ToList();
            }

            // Steps by three, so the list length is expected to be a multiple of three.
            for (int i = 0; i < Points.Count; i = i + 3)
            {
                // The first two values of each triple are swapped; the fixed triple (52.0, 3.0,
                // 0.0) becomes {3.0, 52.0, 0}.
                double[] thisPoint = { Points[i + 1], Points[i], Points[i + 2] };

                // A third value of exactly 10 marks the line-end flag; it is then reset to 0 so
                // the point is written without that marker.
                bool lineEnd = thisPoint[2] == 10 ? true : false;

                thisPoint[2] = 0;

                Features.Add(BP1T_ToFeature(thisPoint, lineEnd));
            }

            return Features;
        }

        List<double> createFakePointList()
        {
            var pl = new List<double>();

            // Template mode uses a single point triple.
            pl.AddRange(new double[3] { 52.0, 3.0, 0.0 });

            return pl;
        }

        XElement CreateFeatureSet(bool template)
        {
            XElement featureSet = null;

            // The template form describes one point and a default line definition built from the
            // current source field, not the point list.
            if (template)
            {
                featureSet = new XElement("featureset");

                var point = BP1_ToFeature();

                var line = new PcxFeature(PcxFeature.SpecialType.definition);

                line.CreateLineDefinition(false);

                featureSet.Add(point.Feature());

                featureSet.Add(line.Feature());
            }
            else
            {
                // Without a template, all list points are wrapped in a polygonfeatures element; an
                // empty list gives an element without children.
                featureSet = new XElement("polygonfeatures");

                foreach (var feature in BP2_Feature(template))
                {
                    featureSet.Add(feature);
                }
            }
            return featureSet;
        }

        /// <summary>
        /// Fetch and check input parameters and update the global values
        /// </summary>
        void UpdateParams()
        {
            // Reads the source point, datum, line type and the area shown, in that order, into
            // vdObject.
            vdObject.SourcePoint = SrcField.GetPoint();

            vdObject.SourceDatum = SrcField.GetPointDatum();

            vdObject.LineType = LineType.LineType;

            vdObject.AreaSize = AreaPanel.AreaSize;
        }

        /// <summary>
        /// Update the UI
        /// 
        /// <param name="dstOnly">Option to update only the destination controls</param>
        /// </summary>
        void UpdateView(bool dstOnly = false)
        {
            /*
             * Update 
             */
            if (!dstOnly)
            {
                // A full refresh also rewrites the source point, line type and point list; with
                // dstOnly set, only the area is written.
                SrcField.Point = vdObject.SourcePointObject;

                LineType.LineType = vdObject.LineType;

                AreaPointlistPanel.PointList = vdObject.ListOfAreaPoints();
            }

            AreaPanel.AreaSize = vdObject.AreaSize;
        }

        /// <summary>
        /// Clean the content of the result control
        /// </summary>
        void CleanResult()
        {
            // NaN marks the area as not computed.
            vdObject.AreaSize = double.NaN;
        }

        /// <summary>
        /// Init module calculation
        /// 
        /// - Create input from GUI elements
        /// - Start the vd module
        /// 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        void GC_Area_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();

            // Wait is turned on for both paths and turned off after them.
            Wait(true);

            // Batching is used when calculations are logged or when file input is set; otherwise
            // the area is computed directly.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
            /*
                 * Creates Batch file and logs call, in case a log is required, or
                 * there is an batch input an/or output file specified.
                 */
                var batchInput = CreateBatchContent();

                if (batchInput.HasElements )
                {
                    ViewDataObject = vdObject;

                    InvokeBatch(batchInput, UserSettings.IO_format);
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
            
            // Called after either path, before the wait state ends.
            SrcPanel.ResetFileInputSelection(null, null);
            
            Wait(false);
        }

        void NoLogCalculation()
        {
            // An empty datum ID means the datum is unknown, and no area is computed.
            string srcDatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);

            double[] inpPoints = vdObject.AreaPointsToArray();
            
            // With no points or an unknown datum, AreaSize keeps the value read by UpdateParams.
            if (inpPoints.Length != 0 && srcDatumID.Length > 0)
            {
                var tp = new TransformationParameters.TransformationParameters();

                string[] LKParams = { };

                // Builds a longlat CRS string for the datum, from which the ellipsoid axis and
                // flattening are read.
                string srcCRS = tp.CRSPCTrans(srcDatumID, "longlat", LKParams);

                AxisAndFlattening aFPair = GetAxisFlat(srcCRS);

                if (aFPair.AxisIsOK && aFPair.FlatIsOK)
                {
                    var gt = new PCTransGeodetic.PCTransGeodetic();

                    // Computes the area on the ellipsoid from the flat point array; the result is
                    // stored straight into vdObject.
                    vdObject.AreaSize = gt.GetArea(aFPair.Axis, aFPair.Flattening, inpPoints, false);
                }
            }
            UpdateView();
        }

        XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType reqTargetType = PcxFeature.SpecialType.geo;

            // The batch result is requested in km2.
            PcxFeature.metricUnit reqTargetUnit = PcxFeature.metricUnit.km2;

            PcxFeature ReqTargetCoordsys = new PcxFeature(
                PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement FS = null;

            bool validInput = false;

            string srcDatumID = cdRepository.CheckDatumID(vdObject.SourceDatum);

            // With file input, only the template feature set is built, since the points come from
            // the file.
            FS = CreateFeatureSet(IsInputWithFile());

            // A batch is built only if there is at least one feature and the datum resolves; the
            // target CRS uses that datum's string.
            if (FS.HasElements && srcDatumID.Length > 0)
            {
                ReqTargetCoordsys.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatumID), "PCTrans");

                validInput = true;
            }

            if (validInput)
            {
                XElement batchFlags = new XElement("batchflags");

                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                // trxCode carries the module identifier so the batch runs this module's
                // transaction.
                batchFlags.Add(new XElement("trxCode", Module.Id));
                batchFlags.Add(new XElement("targetType", reqTargetType));
                batchFlags.Add(new XElement("targetUnit", reqTargetUnit));

                // Wraps the CRS, features and file count in one step, then adds the flags and
                // module name for InvokeBatch.
                var step = CreateStep(ReqTargetCoordsys, null, FS, FilesToCreate);

                return SetBatchInput(step, null, batchFlags, Module.Name, null);
            }
            else
            {
                // Otherwise the feature set is returned as built.
                return FS;
            }
        }

    }
}
