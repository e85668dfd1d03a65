/*
 * Drives a WPF screen that finds where a geodetic line crosses a given parallel of latitude. The
 * line is defined either by two points or by a start point with an azimuth and a distance. The
 * constructor builds three panels: the source line and line type, the latitude, and a read-only
 * result point. UpdateParams copies the screen fields into the shared vdObject, and UpdateView
 * writes them back after detaching the change handlers. On compute, the intersection is solved
 * directly with the geodetic library, or, when logging or file input is on, sent as an XML batch
 * whose reply later reaches SetBatchResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Documents;

using System.Xml.Linq;

using PCXFeature;
using PCXLibrary;
using PCXLibrary.POI;
using PCXLibrary.Converters;
using PCXDataLayer;

using PCXUserControls;

using PCXModules.ModuleData;

using myGeodTrans = PCTransGeodetic.PCTransGeodetic;
using myTransformationParameters = TransformationParameters.TransformationParameters;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for GC_IntersectLinePar.xaml
    /// </summary>

    public partial class GC_IntersectLinePar : BaseScreen
    {
        /// <summary>
        /// The three base panels hold the source line, the latitude and the result. They are built
        /// in InitializeScreen but rendered only in the Loaded handler.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;

        /// <summary>
        /// Menu panel for the source side; InitializeScreen hooks its FilterPOI, UpdatePOI,
        /// StorePOI and ReadXmlFile events to handlers in this class.
        /// </summary>
        private MenuPanel SrcPanel1;
        /// <summary>
        /// Lists stored line features to pick from. It is always created and filled, but it is only
        /// added to bp1 when at least one POI database name exists.
        /// </summary>
        private KnownPLCPanel PoiPanel;

        /// <summary>
        /// Line input panel that switches between two-point mode and start point with azimuth and
        /// distance, following LineDefinitionW2P.
        /// </summary>
        private LineDefinitionPanel SrcLDP;
        private LineTypePanel SrcLineType;
        /// <summary>
        /// Restricted by setLatOnly in InitializeScreen; the computation reads only element 1 of
        /// vdObject.Parallel, which is passed as the latitude to intersect.
        /// </summary>
        private Coordinator SrcParallel;           // BP2

        // BP3 points
        private MenuPanel DstPanel;
        /// <summary>
        /// Result display with input disabled; it is filled only from
        /// vdObject.DestinationCoordinateObject in UpdateView.
        /// </summary>
        private Coordinator DstFieldPoint;

        // Data container 
        private vdGCIntersectLinePar vdObject;

        // help and cariables for clipboard copies
        private int PasteForPointX;
        /// <summary>
        /// State used by SrcField_DataChanged: a POI pick sets Hit, the next change moves it to Go,
        /// and the one after that clears the POI dropdown and sets Set.
        /// </summary>
        private SHG POIselection;

        private PCXLibrary.module Module;
        /// <summary>
        /// Raised from bp1_ChangeDatum after the screen values are synced into vdObject, so the
        /// host can read the current datum from the view data.
        /// </summary>
        public event EventHandler ChangeDatum;
        private string ActionIs;

        /// <summary>
        /// The fields assigned here must be set before InitializeScreen runs, because it reads
        /// vdObject, UserSettings and KnownPOIDB. Of CBPoint only its nullness is used, to decide
        /// whether the paste buttons start enabled.
        /// </summary>
        public GC_IntersectLinePar(vdGCIntersectLinePar VD, // the view data object
                                   PCXLibrary.module moduleInfo, // info
                                   PCXDataLayer.InfraProcessing pdl, // Function library
                                   PCXLibrary.Defaults userPrefs,    // User prefs
                                   PCXLibrary.DatumLibrary CDRepository,
                                   PCXLibrary.POI.KnownDBHandler PoiDBs,
                                   GeoCoordinate CBPoint)    // point from Clipboard or direct input
        {
            // Required to initialize variables
            InitializeComponent();

            vdObject = VD;                  /// .. to be used as data in view ..
            this.PCTransDataLayer = pdl;    /// class library pointer
            this.UserSettings = userPrefs;  /// user preferences
            this.cdRepository = CDRepository;
            this.KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);   /// prefix for output
            // Builds the panels and pushes vdObject into them; this needs the repositories and
            // settings assigned above.
            InitializeScreen(CBPoint);
            // Panel rendering waits for Loaded, where FileWithInputData and FileForOutputData are
            // passed to bp1 and bp3.
            this.Loaded += new RoutedEventHandler(GC_IntersectLinePar_Loaded);
        }

        /// <summary>
        /// Routes a clipboard point to the line point whose copy button fired last. The latitude
        /// field is not a paste target here.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if (PasteForPointX == 1)
            {
                SrcLDP.LinePoint1 = PointFromCB;
                return;
            }
            if (PasteForPointX == 2)
            {
                SrcLDP.LinePoint2 = PointFromCB;
                return;
            }
        }

        /// <summary>
        /// Applies the new datum to all three coordinate controls, syncs them into vdObject and
        /// then runs the same path as a field edit, which clears the old result and refreshes the
        /// destination.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            /// Screen
            SrcLDP.ChangeDatum(datumID);
            SrcParallel.ChangeDatum(datumID);
            DstFieldPoint.ChangeDatum(datumID);
            UpdateParams();
            // Going through SrcField_DataChanged also advances the POIselection state, exactly as
            // a user edit would.
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }

        /// <summary>
        /// The changed flag is ignored; the list is always reloaded for the named database.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the reply from the batch process. An error reply gives an error notification. A
        /// feature reply collects one point per feature element across all feature sets, and only
        /// the first point becomes the destination. A file reply reports the created files. Parse
        /// exceptions are shown as notifications and not rethrown.
        /// </summary>
        public override void SetBatchResult(string batchResult) // gets the results from the other process
        {
            try
            {
                batchResult br = new batchResult(batchResult);
                bool OK = !br.IsError();                  // not an error return; it is not a batch result if there is an error
                if (OK)
                {
                    if (br.IsFeature())
                    {
                        string strMess = string.Empty;
                        // With exactly one feature the points are taken and the message says the
                        // action was logged; with several features only the view is refreshed and
                        // the destination is not replaced.
                        if (br.HasOneFeature() )
                        {
                            List<FeatureXML.Entiteiten.Point> P = new List<FeatureXML.Entiteiten.Point>();
                            foreach (XElement set in br.featureSet())
                                foreach (XElement sEl in set.Elements("feature"))
                                {
                                   P.Add(new FeatureXML.Entiteiten.Point(br.pointA(sEl), br.special(sEl)));
                                }
                            // When no feature element was found, the destination stays as it was.
                            if (P.Count() >= 1)
                            {
                                // single feature output
                                vdObject.DestinationCoordinate = P.ElementAt(0).PointInArray(); // place two coordinates in result
                            }
                            strMess = "Action Logged in session file.";
                        }
                        else
                            strMess = "Batch process done.";
                        // The true argument limits the refresh to the destination field, so the
                        // source inputs are not rewritten.
                        UpdateView(true);
                        notify("Batch", "", strMess, GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // A reply may carry both a batch file and a feature file, in which case
                        // both notifications are shown.
                        if (br.IsBatchFile())
                        {
                            notify("Batch", br.BatchFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }

                        if (br.IsFeatureFile())
                        {
                            notify("Batch", br.FeatureFile(), "create file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information);
                        }
                    }
                }
                else

                    notify("Batch", br.BatchError(), "Error in Batch", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
            catch (Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Syncs the screen into vdObject before exposing it, so the host sees the current field
        /// values and not the last computed ones.
        /// </summary>
        public override void GetViewDataObject()
        {
            UpdateParams();
            ViewDataObject = vdObject;
        }

        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return this.UserSettings.IO_format;
        }

        public override void SetIODataFormat(PCXLibrary.DataFormat DF)
        {
            this.UserSettings.IO_format = DF;
        }

        public override void GetModuleInputSchema(bool template)
        {
            // With template true the features are built without validating the inputs, so a schema
            // can be produced from empty fields.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate is passed through to the createFiles batch flag. An empty result means the
        /// input or the datum failed the checks in CreateBatchContent.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement XE = CreateBatchContent(FilesToCreate);
            if (XE.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(XE, UserSettings.IO_format); // call it last
            }
            else
                notifyStartBatchError();
        }

        private void GC_IntersectLinePar_Loaded(object sender, RoutedEventArgs e)
        {
            // bp2 renders without file paths because it has no menu panel for file input or
            // output.
            bp1.RenderPanel(this.FileWithInputData, this.FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(this.FileWithInputData, this.FileForOutputData);
        }
        // create/initialize par
        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            // Both file paths are reset here, so a new screen starts with screen input and no
            // output file until one is chosen.
            ActionHeader = Module.Name; // for top
            FileWithInputData = null; // reset path
            FileForOutputData = null; // reset path

            // Extra check, if no sources for some machines, they end up in source datum and/or 
            // result datum trouble/
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
                vdObject.SourceDatum = UserSettings.SrcDatum;
            // The destination datum falls back to the user's source datum, the same as the source
            // side, not to a separate default.
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
                vdObject.DestinationDatum = UserSettings.SrcDatum;

            // BP1
            Boolean HasPois = KnownPOIDB.DBNames().Count() > 0;
            // allowStore depends on the active store and the user, and it controls the store
            // options of both menu panels.
            Boolean allowStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel1 = new MenuPanel(HasPois, allowStore);

            SrcPanel1.SetDefaultBP1(); // Info and inputTo and InputFrom 
            // -1 stands for having no batch data to read a file type from.
            int fileType = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel1.AddReadFile(fileType, 2);

            SrcPanel1.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel1.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel1.StorePOI += new EventHandler(SrcPanel_StorePOI);

            SrcPanel1.ReadXmlFile += new EventHandler(SetInputXmlFile);

            // The last argument is the text shown when the current selection holds no POI.
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);


            // LineDefinitionW2P true selects two-point mode; false selects start point with
            // azimuth and distance.
            SrcLDP = new LineDefinitionPanel(vdObject.LineDefinitionW2P); /// TRUE for two points else use distance and azimuth
            SrcLDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcLDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcLDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);

            SrcLDP.EnableHeightPs = false; // no height to computation
            SrcLDP.EnableInput = true;
            
            // Paste starts enabled only when a clipboard point came with the constructor; the copy
            // handlers below enable both buttons later.
            SrcLDP.SetPasteP1(CBPoint != null);
            SrcLDP.SetPasteP2(CBPoint != null);
            SrcLDP.CBpoint1Action += new EventHandler<CBAttrib>(SrcLDP_CBGeoPoint1);
            SrcLDP.CBpoint2Action += new EventHandler<CBAttrib>(SrcLDP_CBGeoPoint2);
            
            SrcLDP.getNewDatum += new EventHandler(bp1_ChangeDatum);
         
            // Sets the display accuracy of azimuth, distance and height for the azimuth-distance
            // mode; the height and B azimuth inputs are then switched off below.
            SrcLDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            SrcLDP.EnableHeightAd(false); // no height to computation
            SrcLDP.EnableAzimuthB(false); // no B azimuth in computation
            SrcLDP.EnableDMSModeB(false); // do not show azimuth DMS mode for height of mast

            SrcLDP.EnableDistance(true, true);

            SrcLineType = new LineTypePanel();

            // The menu panel comes first, followed by the optional POI list, the line definition
            // and the line type.
            bp1 = new BasePanel1(SrcPanel1);

            if (HasPois)
                bp1.AddPanelElement(PoiPanel);

            bp1.AddPanelElement(SrcLDP);
            bp1.AddPanelElement(SrcLineType);

            // BP2 --

            SrcParallel = new PCXUserControls.Coordinator();
            // Geographic coordinates are needed because only the latitude component feeds the
            // intersection.
            SrcParallel.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;

            SrcParallel.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcParallel.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcParallel.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);

            SrcParallel.EnableHeight = false; // no height to computation
            SrcParallel.EnableInput = true;

            SrcParallel.SetPaste(CBPoint != null);
            SrcParallel.setLatOnly();
            SrcParallel.DatumFieldReadonly = true;

            // No menu panel is passed, so this panel has no file or POI actions.
            bp2 = new BasePanel2(null); //  No logging here
            bp2.AddPanelElement(SrcParallel);

            // BP3 --
            DstPanel = new MenuPanel(HasPois, allowStore);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // false when no batch data exists, so the store-file option starts without an output
            // file.
            Boolean hasOuputFile = BatchData != null ? BatchData.HasOutputfile() : false;
            
            DstPanel.AddStoreFile(hasOuputFile); // add from module info for inputFile

            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);


            DstFieldPoint = new Coordinator(); 
            DstFieldPoint.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;

            DstFieldPoint.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPoint.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPoint.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);

            DstFieldPoint.EnableHeight = false; // no height to computation
            // Input is off because this field only shows the computed intersection.
            DstFieldPoint.EnableInput = false;

            DstFieldPoint.DatumFieldReadonly = true;

           
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldPoint);

            // Loads the line POIs of the active store before the first view refresh.
            RefreshPoiList(KnownPOIDB.activeStore);

            // Pushes vdObject into every field and attaches the DataChanged handlers for the first
            // time; the removals inside UpdateView have nothing to remove on this first call.
            this.UpdateView(false);
            this.AddPanel1Control = bp1;
            this.AddPanel2Control = bp2;
            this.AddPanel3Control = bp3;
            // StartCompute is the only path that runs the intersection, directly or as a batch.
            this.StartCompute += new EventHandler(GC_IntersectLinePar_StartCompute);
        }

        /// <summary>
        /// A null or empty name is ignored, keeping the previous store and list. Otherwise the
        /// store is remembered in PoiInput1Store and the query is limited to "geo_LINE" geometry,
        /// so only line features are offered.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName; // is POIDB.activeStore
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput1Store); // Specific for line 
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }

        }
        /// <summary>
        /// register as FROM to POI collection store
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // Syncing first makes the stored feature match what is on screen. BP1_ToFeature
            // returns null for invalid input, which leads to the error notice.
            UpdateParams();
            PcxFeature PF = BP1_ToFeature();
            if (PF != null)
            {
                StoreFeatureToDB(PF, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
                notify("Intersection Line Parallel", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }
        /// <summary>
        /// register as FROM to Specific POI collection store
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PF = BP1_ToFeature();
            if (PF != null)
            {
                // Same as storing, but it updates an existing feature in the current store under
                // the source datum.
                UpdateFeature(PF, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
                notify("Intersection Line Parallel", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            // Synced before filtering so the current screen values are kept in vdObject while the
            // filter runs on line geometries of the current store.
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_LINE");
        }

        //
        // handling cut and copy
        // 
        private void SrcLDP_CBGeoPoint1(object sender, CBAttrib e)
        {
            // Both paste buttons are enabled whichever point was copied, so the copied point can
            // be pasted into either end of the line.
            SrcLDP.SetPasteP1(true); // enable button and cursor (not done automatically because of thread)
            SrcLDP.SetPasteP2(true); // enable button and cursor (not done automatically because of thread)
            // Remembered for SetPointFromClipBoard, which fills P1 when the paste arrives.
            PasteForPointX = 1; // This is paste for P1
            CopyPastePoint(e);
        }

        private void SrcLDP_CBGeoPoint2(object sender, CBAttrib e)
        {
            SrcLDP.SetPasteP1(true); // enable button and cursor (not done automatically because of thread)
            SrcLDP.SetPasteP2(true); // enable button and cursor (not done automatically because of thread)
            PasteForPointX = 2; // This is paste for P2
            CopyPastePoint(e);
        }
        //
        // POI of linestrings
        //
        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Syncing first keeps the latitude and any unrelated fields, since UpdateView later
            // writes the whole vdObject back to the screen.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Uses the name of the first newly selected item to fetch the feature from the
                // current store; only its geometry is passed on.
                FeatureControl FC = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                // A two-point line fills both points. A vector line fills P1 plus distance and
                // azimuth with their units and leaves P2 as it was.
                if (FC.LineWith2Points())
                {
                    vdObject.SourceLineP1Object = FC.PointA();
                    vdObject.SourceLineP2Object = FC.PointB();
                }
                else
                {
                    vdObject.SourceLineP1Object = FC.PointA();
                    DiffVector DV = FC.DiffVector() as DiffVector;
                    vdObject.SourceDistance = DV.Distance;
                    vdObject.SourceDistanceUnit = DV.DistanceUnit;
                    vdObject.SourceAzimuth = DV.Azimuth;
                    vdObject.SourceAzimuthUnit = DV.AzimuthUnit;
                }
                vdObject.SourceLineType = (string)FC.LineType();
                // The panel mode and vdObject are both switched to match the picked feature before
                // the view is refreshed.
                SrcLDP.SetLineDef(FC.LineWith2Points()); // with or without distance and azimuth
                vdObject.LineDefinitionW2P = FC.LineWith2Points();
                // Marks the pick so that the data change events that follow do not clear the
                // dropdown title at once.
                POIselection = SHG.Hit;
                UpdateView();
            }
        }
        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A new database selection reloads the line POI list from that store.
            if (e.AddedItems.Count > 0)
               RefreshPoiList(e.AddedItems[0].ToString());
        }

        private void bp1_ChangeDatum(object sender, EventArgs e)  // changing source datum in BP1
        {
            // Synced before raising the event so the host reads the current source datum from
            // vdObject.
            UpdateParams();
            if (ChangeDatum != null)
                ChangeDatum(this, e); // callback to maintain system wide datum, CRS, accuracies units to be gotten in presented panel for processing
        }
        //
        // BP1 -> PCXFeature FeatureXML for P1 and P2
        //
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool templ = true; // to be able to use bool and int
            PcxFeature PF = null;
            // True only when the stored line-type name equals the enum name for Loxodrome; any
            // other line type gives false.
            bool isLoxy = vdObject.SourceLineType.CompareTo(Enum.GetName((typeof(PCXFeature.PcxFeature.LineType)), PCXFeature.PcxFeature.LineType.Loxodrome)) == 0;

            ConvertPcxHydroType CH = new ConvertPcxHydroType();
            // Template mode skips the validity checks, so a feature is built from whatever the
            // fields hold, NaN values included.
            if (template)
            {
                if (template == templ)
                {
                    if (vdObject.LineDefinitionW2P)
                    {
                        // In two-point mode the angle unit is fixed to degrees instead of coming
                        // from the azimuth field.
                        PcxFeature.metricUnit thetaUnitOIn = CH.GetPcxMetric(azimuthUnit.deg); // convert to enum
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, thetaUnitOIn, isLoxy);
                    }
                    else
                    {
                        PcxFeature.metricUnit thetaUnitOIn = CH.GetPcxMetric(vdObject.SourceAzimuthUnit); // convert to enum
                        PcxFeature.metricUnit distanceUnitIn = CH.GetPcxMetric(vdObject.SourceDistanceUnit); // convert to enum
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, double.NaN,
                                thetaUnitOIn, vdObject.SourceDistance, distanceUnitIn, isLoxy);
                    }
                }
            }
            else
            {
                if (vdObject.LineDefinitionW2P)
                {
                    // Outside template mode an invalid point leaves PF null, and callers take null
                    // to mean no proper input.
                    if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2))
                    {
                        PcxFeature.metricUnit thetaUnitOIn = CH.GetPcxMetric(azimuthUnit.deg); // convert to enum
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, thetaUnitOIn, isLoxy);
                    }
                }
                else
                {
                    // The vector mode needs a valid start point and a non-NaN azimuth and
                    // distance; if any of them fails, PF stays null.
                    if (IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance))
                    {
                        PcxFeature.metricUnit thetaUnitOIn = CH.GetPcxMetric(vdObject.SourceAzimuthUnit); // convert to enum
                        PcxFeature.metricUnit distanceUnitIn = CH.GetPcxMetric(vdObject.SourceDistanceUnit); // convert to enum
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, double.NaN,
                                thetaUnitOIn, vdObject.SourceDistance, distanceUnitIn, isLoxy);
                    }
                }
            }
            return PF;
        }

        /// <summary>
        /// Returns a featureset holding the line feature followed by the latitude feature, or an
        /// empty featureset when either is null. Example: a valid line with a NaN latitude gives
        /// BP2 null, an empty set, and then notifyStartBatchError at the caller.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
              XElement FeatureSet = new XElement("featureset");
              PcxFeature BP1PF = BP1_ToFeature(template);
              PcxFeature BP2PF = BP2_ToFeature(template);

              if (BP1PF != null && BP2PF != null)
              {
                  FeatureSet.Add(BP1PF.Feature());
                  FeatureSet.Add(BP2PF.Feature());
              }
              return FeatureSet;
        }

        // 
        // BP2 -> PCXFeature FeatureXML for Ps
        // 
        private PcxFeature BP2_ToFeature(bool template = false) // should be the same as BP1_PF
        {
            bool templ = true; // to be able to use bool and int
            PcxFeature PF = null;

            // In template mode the latitude point is turned into a feature without checking it,
            // matching BP1_ToFeature.
            if (template)
            {
                if (template == templ)
                {
                    PF = new PcxFeature(PcxFeature.SpecialType.geo);
                    PF.CreatePointFeature(vdObject.Parallel, new PcxFeature.metricUnit()); // no geodetic check, pass metres on 
                }                
            }
            else if (IsValidPoint(vdObject.Parallel))
            {
                // Outside template mode, the latitude feature is built only from a point that
                // passes IsValidPoint; otherwise null is returned.
                PF = new PcxFeature(PcxFeature.SpecialType.geo);
                PF.CreatePointFeature(vdObject.Parallel, new PcxFeature.metricUnit()); // no geodetic check, pass metres on 
            }
            return PF;
       }

        //
        // register as FROM to Destination POI collection store
        //
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Only a valid computed result can be stored; before a compute, or after CleanResult,
            // PF is null and the error notice is shown.
            PcxFeature PF = BP3_ToFeature();
            if (PF != null)
            {
                StoreFeatureToDB(PF, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store); // here PoiSource1Opt is equal to PoiSource 2 Opt to prevent lon/lat in inconvenient DBs                               
            }
            else
                notify("Intersection Line Parallel", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }
        // 
        // register as FROM to Specific Destination POI collection store
        // 
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PF = BP3_ToFeature();
            if (PF != null)
            {
                // Updates the stored feature using the same datum, source option and store as
                // storing a new one.
                UpdateFeature(PF, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
                notify("Intersection Line Parallel", " ", "No proper output value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        //
        // BP3 to FeatureX
        //
        private PcxFeature BP3_ToFeature() // from BP3 to internal varianle vdObject.DestinationCoordinates, which is taken for logging action.
        {
            // Built only from a valid destination and always tagged in degrees.
            PcxFeature PF = null;
            if (IsValidPoint(vdObject.DestinationCoordinate))
            {
                PF = new PcxFeature(PcxFeature.SpecialType.geo);
                PF.CreatePointFeature(vdObject.DestinationCoordinate, PcxFeature.metricUnit.deg);
            }
            return PF;
        }

        //
        // render with empty result in datum of source
        //
        void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Any source edit makes the result stale, so it is cleared before the refresh.
            CleanResult();
            //
            // if hit before call this, before dropdown is activated, this during timer change and update title of DropDown
            //
            if (POIselection == SHG.Hit)
                POIselection = SHG.Go; // through 
            else if (POIselection == SHG.Go)  // it is the last time before updateView (real time)
            {
                // The second change after a POI pick means the user has edited the values, so the
                // dropdown selection is cleared to avoid showing a POI that no longer matches.
                PoiPanel.selectPoiItem("");
                POIselection = SHG.Set;
            }
            // Only the destination is redrawn; redrawing the sources would overwrite the edit in
            // progress.
            UpdateView(true);
        }

        // render with empty result in datum of source, but update db dimension to enable switching
        //
        void SrcLDP_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            // Always synced, even for a null argument; only a non-null argument clears the result
            // and refreshes the view.
            UpdateParams();
            
            if (e != null)
            {
                CleanResult();
                // A change of distance unit copies the new unit into vdObject before refreshing,
                // so the stored distance unit follows the panel.
                if (e.type == GeneralControls.ChangedDataType.cdt.ad && e.Vector == GeneralControls.ChangedDataType.dim.disUnit)
                {
                    vdObject.SourceDistanceUnit = SrcLDP.DistanceUnit; // <- pass it so no other computation come in play (like a compute)
                    UpdateView(true);
                }
                else // switching to data or azimuth
                    UpdateView(true);
            }
        }

        /// <summary>
        /// The reverse of UpdateView: reads every screen field into vdObject. Handlers that build
        /// features, store POIs or compute call it first, so they work on the current input.
        /// </summary>
        private void UpdateParams() // as is calcParam
        {
            vdObject.SourceLineP1  = SrcLDP.GetLinePoint1();
            vdObject.SourceLineP2  = SrcLDP.GetLinePoint2();
            vdObject.SourceDatum   = SrcLDP.GetDatum();
            vdObject.SourceAzimuth = SrcLDP.Azimuth;
            vdObject.LineDefinitionW2P     = SrcLDP.LineDefinition2P;
            vdObject.SourceAzimuthUnit = SrcLDP.AzimuthUnit;
            vdObject.SourceDistance    = SrcLDP.Distance;
            vdObject.SourceDistanceUnit= SrcLDP.DistanceUnit;

            vdObject.SourceLineType = SrcLineType.LineType;

            // The latitude is stored through ParallelObject, and the computation later reads the
            // numeric vdObject.Parallel.
            vdObject.ParallelObject = SrcParallel.Point;
            // The result is read back from its display too, so it survives in vdObject when the
            // screen is synced.
            vdObject.DestinationCoordinate = DstFieldPoint.GetPoint();
        }

        /// <summary>
        /// Writes vdObject into the screen. With dstOnly true only the result field is set.
        /// Otherwise the source handlers are detached during the writes, so setting values cannot
        /// start SrcLDP_DataChanged or SrcField_DataChanged, which would clear the result and call
        /// UpdateView again.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                // Removing a handler through a new delegate works because delegates compare equal
                // when they share target and method.
                SrcLDP.DataChanged -= new EventHandler<GeneralControls.ChangedDataType>(SrcLDP_DataChanged);
                SrcLineType.DataChanged -= new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged); // Only DataChanged from combobox, EnterKeyDown not effecting (from other threads)
                SrcParallel.DataChanged -= new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);

                SrcLDP.LinePoint1 = vdObject.SourceLineP1Object; // box display format, always in source datum
                SrcLDP.LinePoint2 = vdObject.SourceLineP2Object; // box display format, always in source datum
                SrcLDP.LineDefinition2P = vdObject.LineDefinitionW2P;

                // Azimuth and distance go to the panel together with their units in one DOAzDist
                // object.
                DOAzDist D = new DOAzDist();
                D.Azimuth = vdObject.SourceAzimuth;
                D.AzimuthUnit = vdObject.SourceAzimuthUnit;
                D.Distance = vdObject.SourceDistance;
                D.DistanceUnit = vdObject.SourceDistanceUnit;
                SrcLDP.SetValues(D);

                SrcLineType.LineType = vdObject.SourceLineType;

                SrcParallel.Point = vdObject.ParallelObject;

                // The handlers are reattached in the same order they were removed, after every
                // source field has been written.
                SrcLDP.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcLDP_DataChanged);
                SrcLineType.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged); // Only DataChanged from combobox, EnterKeyDown not effecting (from other threads)
                SrcParallel.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            }
            // The destination is refreshed on every call, whether or not the source fields were
            // written.
            DstFieldPoint.Point = vdObject.DestinationCoordinateObject;
        }

        
        private void CleanResult()
        {
            // Clears only the destination in vdObject; the display updates on the next UpdateView.
            vdObject.DestinationCoordinateClean();
        }

        //
        // Do compute 
        //
        void GC_IntersectLinePar_StartCompute(object sender, EventArgs e)
        {
            // The order matters: sync the screen, clear the old result, then show the wait popup
            // before either compute path runs.
            UpdateParams(); // is UpdateCalcParam();
            CleanResult(); // remove result in display of destination Point
            Wait(true); // popup for wait for output

            // Logging or file input sends the work through a batch, and the reply arrives later in
            // SetBatchResult; otherwise the intersection is computed here at once.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement XE = CreateBatchContent(); // is GenerateBatchInput(0);
                if (XE.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(XE, UserSettings.IO_format); // call it last
                }
                else
                    notifyStartBatchError();
            }
            else
                NoLogCalculation();
            // The file input choice is reset after either path, so the next compute uses screen
            // input unless a file is chosen again.
            SrcPanel1.ResetFileInputSelection();
            Wait(false); // remove wait for output
        }


        /// <summary>
        /// Computes the intersection in process. It resolves the datum, gets the semi-major axis
        /// and flattening of its ellipsoid from the longlat CRS string, then calls the
        /// line-latitude or azimuth-distance intersection depending on the line mode.
        /// </summary>
        private void NoLogCalculation()
        {
            double [] thePoint = null;

            // An unknown datum gives an empty string, which skips the computation and leads to the
            // error notice below.
            string theDatum = cdRepository.CheckDatumID(vdObject.SourceDatum);

            if (theDatum.Length > 0)
            {
                myTransformationParameters N = new myTransformationParameters();
                string[] opt = new string[0];
                string earthRef = N.CRSPCTrans(theDatum, "longlat", opt);

                AxisAndFlattening AxFlat = GetAxisFlat(earthRef);

                // Both the axis and the flattening must have been parsed; if either failed, no
                // intersection is tried.
                if (AxFlat.AxisIsOK && AxFlat.FlatIsOK)
                {
                    myGeodTrans GeodeticTransformation = new myGeodTrans();

                    bool isLoxy = vdObject.SourceLineType.CompareTo(Enum.GetName((typeof(PCXFeature.PcxFeature.LineType)), PCXFeature.PcxFeature.LineType.Loxodrome)) == 0;
                    
                    if (vdObject.LineDefinitionW2P)
                    {
                        // Element 1 of Parallel is the latitude; a NaN there means no latitude was
                        // entered.
                        if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2) && !double.IsNaN(vdObject.Parallel[1])) /// intersect on latitude
                        {
                            // Both line points are passed as one array built by vdObject.
                            thePoint = GeodeticTransformation.IntersectLatLine(AxFlat.Axis, AxFlat.Flattening,
                                                 vdObject.GetSourceLinePointsInOneArray(), vdObject.Parallel[1], false, isLoxy);
                        }
                    }
                    else
                    {
                        // second option
                        if (IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance) && !double.IsNaN(vdObject.Parallel[1]))
                        {
                            // The distance unit is passed as its enum name, together with the
                            // start point, azimuth, distance and latitude.
                            thePoint = GeodeticTransformation.IntersectLatAz(AxFlat.Axis, AxFlat.Flattening, vdObject.SourceAzimuth, false,
                                                 vdObject.SourceDistance, vdObject.SourceDistanceUnit.ToString(), vdObject.SourceLineP1, vdObject.Parallel[1], false, isLoxy);
                        }
                    }
                }
            }
            // Every failed check above leaves thePoint null, so all of them end in the same single
            // error message.
            if (thePoint != null)
            {
                vdObject.DestinationCoordinate = thePoint;
                UpdateView(true);
            }
            else
               notify("Intersection Line Parallel", " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        //
        // XELement from a) screen, b)new something ..
        //
        private XElement CreateBatchContent(int FilesToCreate=0) // without file containing Id
        {
            // Builds the batch request: a CRS operation for the source datum, the feature set and
            // flags naming the module and output type, all wrapped into one step.
            PcxFeature.SpecialType specialInOut = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit thetaUnitOOut = new PcxFeature.metricUnit();

            PcxFeature theTransferOperation = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);


            bool hasMore = false;

            string db_theDatum = cdRepository.CheckDatumID(vdObject.SourceDatum);

            // With file input the features are built as templates, so empty screen fields do not
            // block the batch.
            XElement wantedFeatureSet = CreateFeatureSet(IsInputWithFile());

            // The CRS operation is added only when there are features and the datum id was found.
            if (wantedFeatureSet.HasElements && db_theDatum.Length > 0)
            {
                theTransferOperation.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(db_theDatum), "PCTrans"); 
                hasMore = true;
            }

            if (hasMore)
            {
                XElement batchFlags = new XElement("batchflags");
                // various
                batchFlags.Add(new XElement("createFiles", FilesToCreate));
                // The module id lets the batch process pick the intersection operation.
                batchFlags.Add(new XElement("trxCode", Module.Id));
                // specials need to get out for the result ..
                batchFlags.Add(new XElement("targetType", specialInOut));
                // A default metricUnit value is sent as the target unit.
                batchFlags.Add(new XElement("targetUnit", thetaUnitOOut));

                XElement steps = CreateStep(theTransferOperation, null, wantedFeatureSet, FilesToCreate);
                return SetBatchInput(steps,null, batchFlags, Module.Name);
            }
            // Without the CRS step, the feature set is returned as it is.
            return wantedFeatureSet;
        }
    }
}
