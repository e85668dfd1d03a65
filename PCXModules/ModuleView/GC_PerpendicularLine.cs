/*
 * Provides a screen that takes a source line and a separate point, then computes a result point on
 * that line with forward azimuth, backward azimuth and distance. The line is given either by two
 * points or by one point with an azimuth and a distance. The shared view-data object vdObject
 * holds all of the state. UpdateParams copies the input controls into it before every action, and
 * UpdateView writes it back to the controls. Input changes clear the result through CleanResult. A
 * computation runs either directly through the geodetic library in NoLogCalculation, or as a batch
 * step built by CreateBatchContent whose answer comes back through SetBatchResult.
 */
using FeatureXML.Entiteiten;
using GeneralControls;
using GeneralUserControls.NotificationCentre;
using PCTransGeodetic;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.Converters;
using PCXLibrary.POI;
using PCXModules.ModuleData;
using PCXUserControls;
using System;
using System.Linq;
using System.Xml.Linq;

namespace PCXModules.ModuleView
{
    #region PerpendicularLine

    /// <summary>
    /// Interaction logic for GC_PerpendicularLine.xaml
    /// </summary>
    public partial class GC_PerpendicularLine : BaseScreen
    {
        #region PerpendicularLine private members

        /// <summary>
        /// The three base panels hold, in order, the source line inputs, the point that lies off
        /// the line, and the read-only result. The constructor's Loaded handler renders them.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        /// <summary>
        /// The top menu and known-point panels work on line features ("geo_LINE"). The bottom pair,
        /// SrcPanel2 and PoiPanel2, works on point features ("geo_POINT"). The coordinator and
        /// vector controls below hold the point and result values.
        /// </summary>
        private MenuPanel SrcPanel1;
        private KnownPLCPanel PoiPanel1;
        private LineDefinitionPanel SrcLDP;
        private LineTypePanel SrcLineType;
        private MenuPanel SrcPanel2;
        private KnownPLCPanel PoiPanel2;
        private Coordinator SrcFieldAP;
        private Coordinator DstFieldLP2;
        private DiffVector DstDiffVector;
        private MenuPanel DstPanel;

        /// <summary>
        /// Shared state for the whole screen. Every handler reads from or writes into this object,
        /// and GetViewDataObject and the batch paths hand it out as ViewDataObject.
        /// </summary>
        private vdGCPerpend vdObject;
        /// <summary>
        /// Holds which input the next clipboard point goes to: 1 is line point one, 2 is line point
        /// two, and 3 is the off-line point. It is 0 until a paste button has been used, and
        /// SetPointFromClipBoard then ignores the point.
        /// </summary>
        private int PasteForPointX = 0;
        /// <summary>
        /// Set to true by the panel-2 handlers and to false by the panel-1 handlers, so that
        /// RefreshPOIList reloads the list that was used last.
        /// </summary>
        private bool UsePoiPanel2 = false;
        /// <summary>
        /// Three-step state for each POI combo box. Selecting a POI sets it to Hit. The next data
        /// change moves it to Go, and the change after that clears the combo selection and returns
        /// it to Set.
        /// </summary>
        private SHG POIselection1 = SHG.Set;
        private SHG POIselection2 = SHG.Set;
        private PCXLibrary.module Module;
        private string ActionIs;

        /// <summary>
        /// Raised by bp1_ChangeDatum when a coordinate control asks for a new datum. It is only
        /// raised when a subscriber is attached.
        /// </summary>
        public event EventHandler ChangeDatum;

        #endregion PerpendicularLine private members

        #region PerpendicularLine constructor

        /// <summary>
        /// Initialize component.
        /// </summary>
        public GC_PerpendicularLine(vdGCPerpend VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            // The fields are assigned before InitializeScreen because that method reads vdObject,
            // UserSettings and KnownPOIDB to build and fill the panels.
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);
            // CBPoint only decides whether paste buttons start enabled: they are enabled when it
            // is non-null.
            InitializeScreen(CBPoint);
            // The panels are rendered on Loaded rather than here, so that FileWithInputData and
            // FileForOutputData have their values at render time.
            Loaded += GC_PerpendicularLine_Loaded;
        }

        #endregion PerpendicularLine constructor

        #region PerpendicularLine override methods

        /// <summary>
        /// Routes a clipboard point to the input chosen by the most recent paste handler, using
        /// PasteForPointX. Any other value, including the initial 0, drops the point.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            switch (PasteForPointX)
            {
                case 1:
                    SrcLDP.LinePoint1 = PointFromCB;
                    break;

                case 2:
                    SrcLDP.LinePoint2 = PointFromCB;
                    break;

                case 3:
                    SrcFieldAP.Point = PointFromCB;
                    break;
            }
        }

        /// <summary>
        /// Applies the new datum to all three coordinate controls and then re-reads the inputs.
        /// Calling SrcField_DataChanged afterwards clears the now-stale result and refreshes only
        /// the result controls.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            SrcLDP.ChangeDatum(datumID);
            SrcFieldAP.ChangeDatum(datumID);
            DstFieldLP2.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        /// <summary>
        /// The UsePoiPanel2 flag decides whether the point list or the line list is reloaded; the
        /// changed argument is not used.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            if (UsePoiPanel2)
                RefreshPoiList2(DBName);
            else
                RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses a batch answer. For a single-feature result in each featureset, the first feature
        /// element is read as the result point and every later element as an azimuth/distance
        /// record. When the batch produced files instead, it reports those files. A parse failure
        /// or any exception ends in an error notification instead of propagating.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult batch = new batchResult(batchResult);
                if (!batch.IsError())
                {
                    if (batch.IsFeature())
                    {
                        string str = string.Empty;
                        if (batch.HasOneFeature())
                        {
                            foreach (var featureset in batch.featureSet())
                            {
                                // The counter restarts for each featureset, so the first feature
                                // of every set is taken as the point.
                                int i = 0;
                                foreach (var feature in featureset.Elements("feature"))
                                    if (i == 0)
                                    {
                                        FeatureXML.Entiteiten.Point point = new FeatureXML.Entiteiten.Point(batch.pointA(feature), batch.special(feature));
                                        // The result point is stored as a coordinate array on the
                                        // shared object.
                                        vdObject.DestinationLineP2 = point.PointInArray();
                                        i++;
                                    }
                                    else
                                    {
                                        AziDis aziDis = new AziDis(batch.AziDis(feature));
                                        vdObject.DestinationAzimuth = aziDis.azimuthAB;
                                        vdObject.DestinationBWAzimuth = aziDis.azimuthBA;
                                        vdObject.DestinationDistance = aziDis.distance;
                                        // The batch distance arrives in metres. SetDistance then
                                        // converts it to the unit currently selected in
                                        // DstDiffVector and refreshes the result view.
                                        vdObject.DestinationDistanceUnit = distanceUnit.m;
                                        SetDistance();
                                    }
                            }
                            str = "Action Logged in session file.";
                        }
                        else
                        {
                            str = "Batch process done.";
                        }
                        // Refreshes only the result controls, leaving the source inputs as the
                        // user typed them.
                        UpdateView(true);
                        notify("Batch", "", str, NotificationDisplay.severity.information);
                    }
                    else
                    {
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
                    notify("Batch", batch.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Reads the current control values first, so the object handed out reflects what is on
        /// screen.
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
        /// In template mode the features are built without point validation (see BP1_ToFeature).
        /// Otherwise an incomplete input gives an empty featureset element.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// Start actions with batch files
        /// </summary>
        /// <param name="FilesToCreate">scalar value; 0:create batch files, 1:create batch and feature files, 2:create batch and print PostScript files, 3:create batch, feature and print PostScript files, 4:invoke batch, 5:print PostScript files and invoke batch</param>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            // FilesToCreate is written into the batchflags createFiles element by
            // CreateBatchContent. The meanings of its values are listed in the summary above.
            UpdateParams();
            XElement step = CreateBatchContent(FilesToCreate);
            // An empty step means the inputs could not form a feature set, so an error is shown
            // instead of invoking the batch.
            if (step.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(step, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        #endregion PerpendicularLine override methods

        #region PerpendicularLine create and render

        /// <summary>
        /// Renders the three panels once the control is loaded; bp2 takes no file arguments.
        /// </summary>
        private void GC_PerpendicularLine_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Create and initialize the screen elements.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;
            // An empty datum on the view object falls back to the user's source datum. The
            // destination datum also falls back to the source datum preference, not to a separate
            // one.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
                vdObject.DestinationDatum = UserSettings.SrcDatum;
            // The POI panels are only added to the layout when at least one known-point database
            // exists. Saving is enabled according to the active store and the current user.
            bool POIDB = KnownPOIDB.DBNames().Count() > 0;
            bool AllowSave = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            // source input TOP
            SrcPanel1 = new MenuPanel(POIDB, AllowSave);
            SrcPanel1.SetDefaultBP1();
            // When there is no batch data, -1 is passed as the type number to the read-file
            // option.
            int numberType = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel1.AddReadFile(numberType, 2);
            SrcPanel1.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel1.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel1.StorePOI += SrcPanel_StorePOI;
            SrcPanel1.ReadXmlFile += SetInputXmlFile;
            // source known point, line, or area
            PoiPanel1 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel1.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel1.ChangePoi += Poi_SelectionChanged;
            // source line definition
            SrcLDP = new LineDefinitionPanel(vdObject.LineDefinitionW2P);
            SrcLDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcLDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcLDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);
            SrcLDP.EnableHeightPs = false;
            SrcLDP.EnableInput = true;
            // Paste buttons start enabled only when a clipboard point was supplied. The clipboard
            // handlers enable all three of them after the first paste.
            SrcLDP.SetPasteP1(CBPoint != null);
            SrcLDP.SetPasteP2(CBPoint != null);
            SrcLDP.CBpoint1Action += SrcLDP_CBGeoPoint1;
            SrcLDP.CBpoint2Action += SrcLDP_CBGeoPoint2;
            SrcLDP.getNewDatum += bp1_ChangeDatum;
            SrcLDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            SrcLDP.EnableHeightAd(false);
            SrcLDP.EnableAzimuthB(false);
            SrcLDP.EnableDMSModeB(false);
            SrcLDP.EnableDistance(true, true);
            // One line-type panel serves both source and destination. UpdateParams copies its
            // value into SourceLineType and DestinationLineType alike.
            SrcLineType = new LineTypePanel();
            // around bp1 for source and step construction
            bp1 = new BasePanel1(SrcPanel1);
            if (POIDB) bp1.AddPanelElement(PoiPanel1);
            bp1.AddPanelElement(SrcLDP);
            bp1.AddPanelElement(SrcLineType);

            // source input BOTTOM
            SrcPanel2 = new MenuPanel(POIDB, AllowSave);
            SrcPanel2.SetDefaultBP1();
            SrcPanel2.FilterPOI += DstLinePanel_FilterPOI;
            SrcPanel2.UpdatePOI += DstLinePanel_UpdatePOI;
            SrcPanel2.StorePOI += DstLinePanel_StorePOI;
            // source known point 2, p-side
            PoiPanel2 = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel2.ChangePOIDB += Poi2_DBSelectionChanged;
            PoiPanel2.ChangePoi += Poi2_SelectionChanged;
            // source point off the line
            SrcFieldAP = new Coordinator();
            SrcFieldAP.TypeOfCoordinate = CoordinateType.geo; // default plotted worldwide
            SrcFieldAP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcFieldAP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcFieldAP.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcFieldAP.EnableHeight = false;
            SrcFieldAP.EnableInput = true;
            SrcFieldAP.CBpointAction += DstFieldLP1_CBGeoPoint;
            SrcFieldAP.getNewDatum += bp1_ChangeDatum;
            SrcFieldAP.SetPaste(CBPoint != null);
            // around bp2 for source and step construction
            bp2 = new BasePanel2(SrcPanel2);
            if (POIDB) bp2.AddPanelElement(PoiPanel2);
            bp2.AddPanelElement(SrcFieldAP);

            // destination panel
            DstPanel = new MenuPanel(POIDB, AllowSave);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            var ReadFileToStore = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(ReadFileToStore);
            DstPanel.SaveToFile += SetOutputFile;
            DstPanel.UpdatePOI += DstPanel_UpdatePOI;
            DstPanel.StorePOI += DstPanel_StorePOI;
            // destination result line 2, cartesian, plotted worldwide
            DstFieldLP2 = new Coordinator();
            DstFieldLP2.TypeOfCoordinate = CoordinateType.geo;
            DstFieldLP2.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldLP2.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldLP2.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldLP2.EnableHeight = false;
            DstFieldLP2.EnableInput = false;
            DstFieldLP2.DatumFieldReadonly = true;
            // destination result line 2, differential vector
            DstDiffVector = new DiffVector();
            DstDiffVector.SetAccuracy(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            // The result vector starts inactive with the back azimuth shown. Its distance-unit
            // change is handled in DstDiffVector_DataChanged.
            DstDiffVector.Activate(false);
            DstDiffVector.EnableHeight(false);
            DstDiffVector.EnableAzimuthB(true);
            DstDiffVector.EnableDMSModeB(true);
            DstDiffVector.EnableDistance(true, true);
            // around destination result line
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldLP2);
            bp3.AddPanelElement(DstDiffVector);

            // Both lists are loaded from the active store, and the controls are filled from
            // vdObject, before the DataChanged handlers are attached below. Filling the controls
            // therefore does not run those handlers or clear a result.
            RefreshPoiList(KnownPOIDB.activeStore);
            RefreshPoiList2(KnownPOIDB.activeStore);
            UpdateView();
            SrcLDP.DataChanged += SrcLDP_DataChanged;
            SrcFieldAP.DataChanged += SrcFieldAP_DataChanged;
            SrcLineType.DataChanged += SrcField_DataChanged;
            DstDiffVector.DataChanged += DstDiffVector_DataChanged;
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // The compute request from the base screen is routed to
            // GC_PerpendicularLine_StartCompute.
            StartCompute += GC_PerpendicularLine_StartCompute;
        }

        #endregion PerpendicularLine create and render

        #region PerpendicularLine control events

        /// <summary>
        /// Loads line features from the named store into the first POI panel and remembers the
        /// store for later saves. An empty name leaves the previous store and list unchanged.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput1Store);
                PoiPanel1.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// Loads point features from the named store into the second POI panel and remembers that
        /// store. An empty name leaves the previous store and list unchanged.
        /// </summary>
        private void RefreshPoiList2(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput2Store = DBName;
                selectedPLCP2 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput2Store);
                PoiPanel2.PointOfIntrests = selectedPLCP2;
            }
        }

        /// <summary>
        /// Saves the current source line as a new feature in the line store. When the inputs do not
        /// form a valid line, an error is shown instead.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("PerpendicularLine", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Updates the stored line feature with the current source line, under the same validity
        /// rule as storing.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("PerpendicularLine", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Filters the line store. The stored-store name and the "geo_LINE" geometry keep this
        /// filter limited to lines.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = false;
            FilterFeature(PoiInput1Store, "geo_LINE");
        }

        /// <summary>
        /// Get input from the clipboard for point one on the intended side.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">change of content in PCXUserControls.CBAttrib</param>
        private void SrcLDP_CBGeoPoint1(object sender, CBAttrib e)
        {
            // Each paste handler re-enables all three paste buttons and then records its target
            // before handing the clipboard data on. SetPointFromClipBoard later uses that target
            // to place the point.
            SrcLDP.SetPasteP1(true);
            SrcLDP.SetPasteP2(true);
            SrcFieldAP.SetPaste(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Get input from the clipboard for point two on the intended side.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">change of content in PCXUserControls.CBAttrib</param>
        private void SrcLDP_CBGeoPoint2(object sender, CBAttrib e)
        {
            // Same as point one, but the next clipboard point is routed to line point two (target
            // 2).
            SrcLDP.SetPasteP1(true);
            SrcLDP.SetPasteP2(true);
            SrcFieldAP.SetPaste(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Get information selected in the POI combo box.
        /// </summary>
        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The current control values are read first, so that fields the chosen feature does
            // not set keep the user's values when UpdateView writes everything back.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl line = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings);
                // A stored line is either two points or one point with a difference vector. In the
                // second case, the azimuth and distance with their units are copied from that
                // vector.
                if (line.LineWith2Points()) // line with two points
                {
                    vdObject.SourceLineP1Object = line.PointA();
                    vdObject.SourceLineP2Object = line.PointB();
                }
                else // a point, distance and azimuth
                {
                    vdObject.SourceLineP1Object = line.PointA();
                    DiffVector DV = line.DiffVector() as DiffVector;
                    vdObject.SourceDistance = DV.Distance;
                    vdObject.SourceDistanceUnit = DV.DistanceUnit;
                    vdObject.SourceAzimuth = DV.Azimuth;
                    vdObject.SourceAzimuthUnit = DV.AzimuthUnit;
                }
                vdObject.SourceLineType = ((string)line.LineType());
                // Switches the line panel to the definition mode of the chosen feature and records
                // that mode on the view object.
                SrcLDP.SetLineDef(line.LineWith2Points());
                vdObject.LineDefinitionW2P = line.LineWith2Points();
                // Marks the combo box as just selected; see the POIselection1 state rules.
                POIselection1 = SHG.Hit;
                UpdateView();
            }
        }

        /// <summary>
        /// Changing the line database reloads the line list from that database and marks panel 1 as
        /// the last one used.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = false;
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Start recalculation if azimuth or distance is changed.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            // Any line-type change invalidates the result, so the result is cleared and only the
            // result controls are redrawn.
            CleanResult();
            UpdateView(true);
        }

        /// <summary>
        /// Start recalculation if the field of one of the source points is changed.
        /// </summary>
        private void SrcFieldAP_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            // After a point POI is picked, the first data change only advances the state to Go.
            // The second one clears the combo selection, because the field no longer matches the
            // picked POI.
            switch (POIselection2)
            {
                case SHG.Hit: POIselection2 = SHG.Go; break;

                case SHG.Go:
                    PoiPanel2.selectPoiItem("");
                    POIselection2 = SHG.Set;
                    break;

                default: break;
            }
            UpdateView(true);
        }

        /// <summary>
        /// Start recalculation for source points after a change of datum or distance unit or change of the coordinate type of a point.
        /// Start recalculation when the input is a full set of of source point information. (direction is distance or one point is changed)
        /// </summary>
        /// <param name="e">value null is change of datum, dim refers to cdt values</param>
        private void SrcLDP_DataChanged(object sender, ChangedDataType e)
        {
            // A null argument only re-reads the controls and keeps the result. Any other change
            // clears the result, redraws the result controls and advances the line POI selection
            // state.
            UpdateParams();
            if (e != null)
            {
                CleanResult();
                // Only a distance-unit change on the azimuth/distance part also copies the new
                // unit onto the view object.
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit) // unit for distance is changed
                {
                    vdObject.SourceDistanceUnit = SrcLDP.DistanceUnit;
                    UpdateView(true);
                }
                else
                {
                    UpdateView(true);
                }
                // Uses the same Hit, Go, Set sequence as the point combo box, but for the line
                // combo box.
                switch (POIselection1)
                {
                    case SHG.Hit: POIselection1 = SHG.Go; break;

                    case SHG.Go:
                        PoiPanel1.selectPoiItem("");
                        POIselection1 = SHG.Set;
                        break;

                    default: break;
                }
            }
        }

        /// <summary>
        /// Start recalculation for source points after a change of unit for distance.
        /// </summary>
        private void SrcDiffVector_ChangeDistanceUnit(object sender, EventArgs e)
        {
            // Reads the selected item of the combo box that raised the event. Only "NM", ignoring
            // case and spaces, picks nautical miles; any other text picks metres.
            UpdateParams();
            if (e != null)
            {
                if ((e as System.Windows.Controls.SelectionChangedEventArgs).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                    vdObject.SourceDistanceUnit = distanceUnit.NM;
                else
                    vdObject.SourceDistanceUnit = distanceUnit.m;
                UpdateView();
            }
        }

        /// <summary>
        /// Get input from the clipboard for point of the opposite side.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">change of content in PCXUserControls.CBAttrib</param>
        private void DstFieldLP1_CBGeoPoint(object sender, CBAttrib e)
        {
            // Routes the next clipboard point to the off-line point (target 3) and re-enables all
            // three paste buttons.
            SrcLDP.SetPasteP1(true);
            SrcLDP.SetPasteP2(true);
            SrcFieldAP.SetPaste(true);
            PasteForPointX = 3;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Start recalculation for destination differential vector after a change of datum or distance unit or change of the coordinate type of a point.
        /// </summary>
        /// <param name="e">value null is change of datum, dim refers to cdt values</param>
        private void DstDiffVector_DataChanged(object sender, ChangedDataType e)
        {
            // Only a distance-unit change on the result vector needs handling, because the stored
            // result distance must be converted.
            if (e != null && e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit) // unit for distance is changed
                SetDistance();
        }

        /// <summary>
        /// Converts the stored result distance when the unit in the vector control differs from the
        /// stored unit, using 1852 metres per nautical mile. For example, 3704 m becomes 2 NM when
        /// the control shows NM, and 2 NM becomes 3704 m when it shows metres. Any unit other than
        /// NM is treated as metres. The redraw happens even when no conversion was needed.
        /// </summary>
        private void SetDistance()
        {
            if (vdObject.DestinationDistanceUnit != DstDiffVector.DistanceUnit)
            {
                vdObject.DestinationDistanceUnit = DstDiffVector.DistanceUnit;
                double factor = vdObject.DestinationDistanceUnit == distanceUnit.NM ? 1.0 / 1852.0 : 1852.0;
                vdObject.DestinationDistance *= factor;
            }
            UpdateView(true);
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            // Reads the controls before forwarding, so the values typed so far are kept on the
            // view object.
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        #endregion PerpendicularLine control events

        #region PerpendicularLine actions

        /// <summary>
        /// Builds the source line feature. Template mode skips all validity checks. Otherwise the
        /// method returns null unless both points are valid, in two-point mode, or unless point
        /// one, the azimuth and the distance are all present, in the other mode. The line is
        /// treated as a loxodrome only when the line type is exactly "Loxodrome".
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool doTemplate = true;
            PcxFeature pcxFeature = null;
            var isLox = (vdObject.SourceLineType.CompareTo("Loxodrome") == 0) ? true : false;
            ConvertPcxHydroType convert = new ConvertPcxHydroType();
            if (template)
            {
                if (template == doTemplate)
                {
                    if (vdObject.LineDefinitionW2P)
                    {
                        // A two-point line carries no azimuth or distance, so its metric is fixed
                        // to degrees.
                        PcxFeature.metricUnit pcxMetric = convert.GetPcxMetric(azimuthUnit.deg);
                        pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                        pcxFeature.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, pcxMetric, isLox);
                    }
                    else
                    {
                        PcxFeature.metricUnit pcxAziMetric = convert.GetPcxMetric(vdObject.SourceAzimuthUnit);
                        PcxFeature.metricUnit pcxDisMetric = convert.GetPcxMetric(vdObject.SourceDistanceUnit);
                        pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                        pcxFeature.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, 0, pcxAziMetric, vdObject.SourceDistance, pcxDisMetric, isLox, template);
                    }
                }
            }
            else
            {
                if (vdObject.LineDefinitionW2P) // line with two points
                {
                    if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2))
                    {
                        PcxFeature.metricUnit pcxMetric = convert.GetPcxMetric(azimuthUnit.deg);
                        pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                        pcxFeature.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, pcxMetric, isLox);
                    }
                }
                else if (IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance))
                {
                    PcxFeature.metricUnit pcxAziMetric = convert.GetPcxMetric(vdObject.SourceAzimuthUnit);
                    PcxFeature.metricUnit pcxDisMetric = convert.GetPcxMetric(vdObject.SourceDistanceUnit);
                    pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxFeature.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, 0, pcxAziMetric, vdObject.SourceDistance, pcxDisMetric, isLox, template);
                }
            }

            return pcxFeature;
        }

        /// <summary>
        /// Builds a featureset with the source line, then the off-line point, then a
        /// line-definition feature. If either input feature is null, the set stays empty, which
        /// callers detect through HasElements. The definition uses DestinationLineType, which
        /// UpdateParams fills from the same line-type control as the source.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement xSet = new XElement("featureset");
            PcxFeature line1 = BP1_ToFeature(template);
            PcxFeature line2 = BP2_ToFeature(template);
            var isLox = (vdObject.DestinationLineType.CompareTo("Loxodrome") == 0) ? true : false;
            PcxFeature lineDefinition = new PcxFeature(PcxFeature.SpecialType.definition);
            lineDefinition.CreateLineDefinition(isLox);
            if (line1 != null && line2 != null)
            {
                xSet.Add(line1.Feature());
                xSet.Add(line2.Feature());
                xSet.Add(lineDefinition.Feature());
            }

            return xSet;
        }

        /// <summary>
        /// Saves the off-line point into the point store and marks panel 2 as the last one used.
        /// </summary>
        private void DstLinePanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            StoreFeatureToDB(BP2_ToFeature(), vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
        }

        /// <summary>
        /// Updates the stored off-line point feature in the point store; panel 2 is marked as the
        /// last one used.
        /// </summary>
        private void DstLinePanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            UpdateFeature(BP2_ToFeature(), vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput2Store);
        }

        /// <summary>
        /// Filters the point store for point geometries only.
        /// </summary>
        private void DstLinePanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            UsePoiPanel2 = true;
            FilterFeature(PoiInput2Store, "geo_POINT");
        }

        /// <summary>
        /// Takes the picked stored point as the off-line point and redraws all inputs from the view
        /// object. The read-first step keeps the other input values.
        /// </summary>
        private void Poi2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl point = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput2Store).FeatureGeo, UserSettings);
                vdObject.DestinationLineP1Object = point.Point();
                POIselection2 = SHG.Hit;
                UpdateView(false);
            }
        }

        /// <summary>
        /// Changing the point database reloads the point list from that database and marks panel 2
        /// as used.
        /// </summary>
        private void Poi2_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UsePoiPanel2 = true;
                RefreshPoiList2(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Saves the computed result point into the point store, under the second POI source
        /// option. Without a valid result, an output error is shown instead.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput2Store);
            else
                notify("PerpendicularLine", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Updates the stored result point, following the same rules as saving it.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput2Store);
            else
                notify("PerpendicularLine", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Builds a point feature from the off-line point in degrees. Outside template mode, it
        /// returns null when that point is not valid.
        /// </summary>
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            bool doTemplate = true;
            PcxFeature pcxFeature = null;
            if (template)
            {
                if (template == doTemplate)
                {
                    pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxFeature.CreatePointFeature(vdObject.DestinationLineP1, PcxFeature.metricUnit.deg);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationLineP1))
                {
                    pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxFeature.CreatePointFeature(vdObject.DestinationLineP1, PcxFeature.metricUnit.deg);
                }
            }

            return pcxFeature;
        }

        /// <summary>
        /// Builds the result point feature only when a valid result point exists. CleanResult
        /// empties it whenever the inputs change.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature pcxFeature = null;
            if (IsValidPoint(vdObject.DestinationLineP2))
            {
                pcxFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                pcxFeature.CreatePointFeature(vdObject.DestinationLineP2, PcxFeature.metricUnit.deg);
            }

            return pcxFeature;
        }

        #endregion PerpendicularLine actions

        #region PerpendicularLine internal helping

        /// <summary>
        /// Copies every input control into the view object. The handlers and actions call this
        /// first, so that later reads of vdObject see what is on screen. The destination line type
        /// mirrors the single line-type control.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourceLineP1 = SrcLDP.GetLinePoint1();
            vdObject.SourceLineP2 = SrcLDP.GetLinePoint2();
            vdObject.SourceDatum = SrcLDP.GetDatum();
            vdObject.SourceLineType = SrcLineType.LineType;
            vdObject.SourceAzimuth = SrcLDP.Azimuth;
            vdObject.LineDefinitionW2P = SrcLDP.LineDefinition2P;
            vdObject.SourceAzimuthUnit = SrcLDP.AzimuthUnit;
            vdObject.SourceDistance = SrcLDP.Distance;
            vdObject.SourceDistanceUnit = SrcLDP.DistanceUnit;
            vdObject.DestinationLineP1 = SrcFieldAP.GetPoint();
            vdObject.DestinationLineType = SrcLineType.LineType;
        }

        /// <summary>
        /// Writes the view object back to the controls. With dstOnly set, only the result vector
        /// and the result point are redrawn, so fields the user is still editing are not
        /// overwritten.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            DOAzDist arules = new DOAzDist();
            if (!dstOnly)
            {
                SrcLDP.LinePoint1 = vdObject.SourceLineP1Object;
                SrcLDP.LinePoint2 = vdObject.SourceLineP2Object;
                SrcLDP.LineDefinition2P = vdObject.LineDefinitionW2P;
                arules = new DOAzDist();
                arules.Azimuth = vdObject.SourceAzimuth;
                arules.AzimuthUnit = vdObject.SourceAzimuthUnit;
                arules.Distance = vdObject.SourceDistance;
                arules.DistanceUnit = vdObject.SourceDistanceUnit;
                SrcLDP.SetValues(arules);
                SrcLineType.LineType = vdObject.SourceLineType;
                SrcFieldAP.Point = vdObject.DestinationLineP1Object;
            }

            // The result vector always gets both forward and backward azimuth, together with the
            // distance in its stored unit.
            arules = new DOAzDist();
            arules.Azimuth = vdObject.DestinationAzimuth;
            arules.AzimuthB = vdObject.DestinationBWAzimuth;
            arules.AzimuthUnit = vdObject.DestinationAzimuthUnit;
            arules.Distance = vdObject.DestinationDistance;
            arules.DistanceUnit = vdObject.DestinationDistanceUnit;
            DstDiffVector.SetValues(arules);

            DstFieldLP2.Point = vdObject.DestinationLineP2Object;
        }

        /// <summary>
        /// Empties the result point and sets the azimuths and distance to NaN, so no earlier result
        /// stays visible or is stored after an input change.
        /// </summary>
        private void CleanResult()
        {
            vdObject.DestinationLineP2Clean();
            vdObject.DestinationAzimuth = double.NaN;
            vdObject.DestinationBWAzimuth = double.NaN;
            vdObject.DestinationDistance = double.NaN;
        }

        /// <summary>
        /// Order matters: the inputs are read and the old result is cleared before the busy state
        /// is shown. When logging is enabled or the input comes from a file, the computation runs
        /// as a batch; otherwise it runs directly. In both cases the file input selection is reset
        /// afterwards.
        /// </summary>
        private void GC_PerpendicularLine_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);

            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement step = CreateBatchContent();
                if (step.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(step, UserSettings.IO_format);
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
            SrcPanel1.ResetFileInputSelection();
            Wait(false);
        }

        /// <summary>
        /// Resolves the source datum, turns it into a "longlat" definition, and takes the ellipsoid
        /// axis and flattening from it. It then calls the nearest-point routine for the current
        /// line form. Any failure, such as an unknown datum, bad ellipsoid values or an invalid
        /// point, leaves the result null and ends in one error notice.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] rODirResult = null;
            string szFullSrcDatumString = cdRepository.CheckDatumID(vdObject.SourceDatum);
            if (szFullSrcDatumString.Length > 0)
            {
                TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
                string[] parameters = new string[0];
                string scrCRSPCTransString = TP.CRSPCTrans(szFullSrcDatumString, "longlat", parameters);
                var axisFlat = GetAxisFlat(scrCRSPCTransString);
                if (axisFlat.AxisIsOK && axisFlat.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic NLH_Calc = new PCTransGeodetic.PCTransGeodetic();
                    var LIsLox = (vdObject.SourceLineType.CompareTo("Loxodrome") == 0) ? true : false;
                    var RIsLox = (vdObject.DestinationLineType.CompareTo("Loxodrome") == 0) ? true : false;
                    // The two-point form passes both line points in one array. The other form
                    // passes point one with its azimuth, its distance and the distance-unit name.
                    if (vdObject.LineDefinitionW2P) // line with two points
                    {
                        if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2) && IsValidPoint(vdObject.DestinationLineP1))
                            rODirResult = NLH_Calc.NearestAprLine(axisFlat.Axis, axisFlat.Flattening, vdObject.GetSourceLinePointsInOneArray(), vdObject.DestinationLineP1, false, LIsLox, RIsLox);
                    }
                    else
                    {
                        if (IsValidPoint(vdObject.DestinationLineP1) && IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance))
                            rODirResult = NLH_Calc.NearestAprAz(axisFlat.Axis, axisFlat.Flattening, vdObject.SourceAzimuth, false, vdObject.SourceDistance, vdObject.SourceDistanceUnit.ToString(), vdObject.SourceLineP1, vdObject.DestinationLineP1, false, LIsLox, RIsLox);
                    }
                }
            }

            if (rODirResult != null)
            {
                // The leading elements of the returned array form the result point. Index 3 is the
                // forward azimuth, index 4 the backward azimuth, and index 5 the distance in
                // metres, which SetDistance then converts to the displayed unit.
                vdObject.DestinationLineP2 = rODirResult;
                vdObject.DestinationAzimuth = rODirResult[3];
                vdObject.DestinationBWAzimuth = rODirResult[4];
                vdObject.DestinationDistance = rODirResult[5];
                vdObject.DestinationDistanceUnit = distanceUnit.m;
                SetDistance();
            }
            else
                notify("PerpendicularLine", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Builds the batch input. When the input comes from a file, template features are used. A
        /// coordinate reference system is added only if the featureset has elements and the source
        /// datum resolves. In that case the flags (files to create, module id, geo target type,
        /// degree unit) and a single step are wrapped by SetBatchInput. Otherwise the bare
        /// featureset is returned.
        /// </summary>
        private XElement CreateBatchContent( int FilesToCreate = 0)
        {
            var PCXspecialType = PcxFeature.SpecialType.geo;
            var PCXmetric = PcxFeature.metricUnit.deg;
            var pcxCRS = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            var PCCRSisAdded = false;
            string szFullSrcDatumString = cdRepository.CheckDatumID(vdObject.SourceDatum);

            XElement featureSet = CreateFeatureSet(IsInputWithFile());
            if (featureSet.HasElements && szFullSrcDatumString.Length > 0)
            {
                pcxCRS.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(szFullSrcDatumString), "PCTrans");
                PCCRSisAdded = true;
            }

            if (PCCRSisAdded)
            {
                XElement flags = new XElement("batchflags");
                flags.Add(new XElement("createFiles", FilesToCreate));
                flags.Add(new XElement("trxCode", Module.Id));
                flags.Add(new XElement("targetType", PCXspecialType));
                flags.Add(new XElement("targetUnit", PCXmetric));

                // A single step carries the CRS and the featureset; no second CRS is passed.
                XElement step1 = CreateStep(pcxCRS, null, featureSet, FilesToCreate);

                return SetBatchInput(step1, null, flags, Module.Name);
            }
            return featureSet;
        }

        #endregion PerpendicularLine internal helping
    }

    #endregion PerpendicularLine
}
