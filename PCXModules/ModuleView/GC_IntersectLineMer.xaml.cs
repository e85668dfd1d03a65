/*
 * Provides a screen that finds where a geographic line crosses a meridian and shows the resulting
 * point. Panel one holds the line, given either by two points or by a start point with azimuth and
 * distance, which can also be loaded from a POI database. Panel two holds the meridian longitude,
 * and panel three shows the result. UpdateParams copies field values into the shared vdObject
 * before each action, and UpdateView writes vdObject back into the fields. A compute either builds
 * batch XML, whose outcome comes back through SetBatchResult, or calls the geodetic library
 * directly in NoLogCalculation.
 */
using FeatureXML.Entiteiten;
using GeneralControls;
using GeneralUserControls.NotificationCentre;
using PCXFeature;
using PCXLibrary;
using PCXLibrary.Converters;
using PCXLibrary.POI;
using PCXModules.ModuleData;
using PCXUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using TransformationParameters;
using Point = FeatureXML.Entiteiten.Point;

namespace PCXModules.ModuleView
{
    public class GC_IntersectLineMer : BaseScreen
    {
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanel1;
        private KnownPLCPanel PoiPanel;
        private LineDefinitionPanel SrcLDP;
        private LineTypePanel SrcLineType;
        private Coordinator SrcMeridian;
        private MenuPanel DstPanel;
        private Coordinator DstFieldPoint;
        private vdGCIntersectLineMer vdObject;
        /// <summary>
        /// Holds 1 or 2, set by the clipboard handlers just before CopyPastePoint.
        /// SetPointFromClipBoard uses it to choose which line point gets the pasted value. Its
        /// starting value of 0 makes a paste do nothing.
        /// </summary>
        private int PasteForPointX;
        /// <summary>
        /// Tracks whether the line fields were last filled from a POI pick. Poi_SelectionChanged
        /// sets it, and SrcField_DataChanged moves it through its states on later edits.
        /// </summary>
        private SHG POIselection;
        private module Module;
        private string ActionIs;

        /// <summary>
        /// Raised by bp1_ChangeDatum when the line panel asks for a new datum. Field values are
        /// saved into vdObject before it fires.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Every dependency is stored before InitializeScreen runs, because building the panels
        /// reads vdObject, UserSettings, KnownPOIDB and Module. Rendering of the base panels waits
        /// for the Loaded event.
        /// </summary>
        public GC_IntersectLineMer(vdGCIntersectLineMer VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();

            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            InitializeScreen(CBPoint);

            Loaded += GC_IntersectLineMer_Loaded;
        }

        /// <summary>
        /// With PasteForPointX at 1 or 2, the value goes to line point 1 or line point 2. Any other
        /// value leaves both points unchanged.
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
            }
        }

        /// <summary>
        /// Applies the datum to the line panel, the meridian field and the result field. It then
        /// saves the fields and runs the same reset as a manual edit, which clears the old result
        /// and advances the POI selection state.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            SrcLDP.ChangeDatum(datumID);
            SrcMeridian.ChangeDatum(datumID);
            DstFieldPoint.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Reports the outcome of a batch run. A feature result with exactly one feature puts its
        /// first point into the destination. Other feature results only report completion, and
        /// non-feature results report which batch or feature files were created. Parse errors and
        /// thrown exceptions both end as error notifications rather than propagating.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult result = new batchResult(batchResult);
                if (!result.IsError())
                {
                    if (result.IsFeature())
                    {
                        string message = string.Empty;

                        if (result.HasOneFeature())
                        {
                            // Points are collected across every feature set and feature, but only
                            // the first one becomes the destination coordinate. If none is found,
                            // the destination keeps its cleared value.
                            List<Point> points = new List<Point>();
                            foreach (XElement featureSet in result.featureSet())
                            {
                                foreach (XElement element in featureSet.Elements("feature"))
                                {
                                    points.Add(new Point(result.pointA(element), result.special(element)));
                                }
                            }
                            if (points.Count >= 1)
                            {
                                vdObject.DestinationCoordinate = points.ElementAt(0).PointInArray();
                            }
                            message =  "Action Logged in session file.";
                        }
                        else
                        {
                            message = "Batch process done.";
                        }

                        // Passing true refreshes only the destination field, so the input fields
                        // and their change handlers are left alone.
                        UpdateView(true);
                        notify("Batch", "", message, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (result.IsBatchFile())
                        {
                            notify("Batch", result.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }

                        if (result.IsFeatureFile())
                        {
                            notify("Batch", result.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", result.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception Er)
            {
                notify("Batch", Er.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Syncs the fields into vdObject first, so the exposed object reflects what is on screen.
        /// </summary>
        public override void GetViewDataObject()
        {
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

        /// <summary>
        /// In template mode the features are built without validating the input values.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate ends up as the createFiles batch flag. An empty batch content, for example
        /// with invalid input, gives an error notice instead of a batch run.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement array = CreateBatchContent(FilesToCreate);

            if (array.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(array, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        private void GC_IntersectLineMer_Loaded(object sender, RoutedEventArgs e)
        {
            // Rendering happens here instead of in InitializeScreen, so the panels see the input
            // and output file names as they stand when the control is loaded.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Builds the three panels, wires their events and loads the first view from vdObject. No
        /// DataChanged handlers are wired here; UpdateView attaches them at the end, so filling the
        /// fields does not clear the result.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;

            // Empty datums default to the user's source datum. The destination datum takes the
            // source datum setting as well.
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
            {
                vdObject.SourceDatum = UserSettings.SrcDatum;
            }
            if (string.IsNullOrEmpty(vdObject.DestinationDatum))
            {
                vdObject.DestinationDatum = UserSettings.SrcDatum;
            }

            // GetPOI is true when at least one POI database is known. It decides whether the POI
            // list panel is added and is passed to both menu panels.
            bool GetPOI = KnownPOIDB.DBNames().Count() > 0;
            bool AllowStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            #region panel1
            SrcPanel1 = new MenuPanel(GetPOI, AllowStore);
            SrcPanel1.SetDefaultBP1();
            // Without batch data the batch type is -1.
            int BatchType = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel1.AddReadFile(BatchType, 2);
            SrcPanel1.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel1.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel1.StorePOI += SrcPanel_StorePOI;
            SrcPanel1.ReadXmlFile += SetInputXmlFile;

            // The POI panel is always created, even when it is not added to the layout, because
            // RefreshPoiList and SrcField_DataChanged use it either way.
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged;

            SrcLDP = new LineDefinitionPanel(vdObject.LineDefinitionW2P);
            SrcLDP.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcLDP.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcLDP.SetAccuracyPs(UserSettings.GeoCoord, UserSettings.Height);
            SrcLDP.EnableHeightPs = false;
            SrcLDP.EnableInput = true;
            // Paste buttons are enabled only when a clipboard point was passed in.
            SrcLDP.SetPasteP1(CBPoint == null ? false : true);
            SrcLDP.SetPasteP2(CBPoint == null ? false : true);
            SrcLDP.CBpoint1Action += SrcLDP_CBGeoPoint1;
            SrcLDP.CBpoint2Action += SrcLDP_CBGeoPoint2;
            SrcLDP.getNewDatum += bp1_ChangeDatum;
            SrcLDP.SetAccuracyAz(UserSettings.Azimuth, UserSettings.GetDistance(), UserSettings.Height);
            SrcLDP.EnableHeightAd(false);
            SrcLDP.EnableAzimuthB(false);
            SrcLDP.EnableDMSModeB(false);
            // The panel takes no heights and shows no azimuth or DMS toggle, but distance input is
            // enabled for the point-azimuth-distance form of the line.
            SrcLDP.EnableDistance(true, true);

            SrcLineType = new LineTypePanel();

            bp1 = new BasePanel1(SrcPanel1);
            if (GetPOI)
            {
                bp1.AddPanelElement(PoiPanel);
            }
            bp1.AddPanelElement(SrcLDP);
            bp1.AddPanelElement(SrcLineType);
            #endregion

            #region panel2

            // The meridian field is a geographic coordinate restricted to longitude. Its datum is
            // read-only and changes only through SetDatum.
            SrcMeridian = new Coordinator();
            SrcMeridian.TypeOfCoordinate = CoordinateType.geo;
            SrcMeridian.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcMeridian.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcMeridian.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcMeridian.EnableHeight = false;
            SrcMeridian.EnableInput = true;
            SrcMeridian.SetPaste(CBPoint == null ? false : true);
            SrcMeridian.setLonOnly();
            SrcMeridian.DatumFieldReadonly = true;

            // The middle panel gets no menu panel.
            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(SrcMeridian);
            #endregion

            #region panel3
            DstPanel = new MenuPanel(GetPOI, AllowStore);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            bool FileOut = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(FileOut);
            DstPanel.UpdatePOI += DstPanel_UpdatePOI;
            DstPanel.StorePOI += DstPanel_StorePOI;
            DstPanel.SaveToFile += SetOutputFile;

            DstFieldPoint = new Coordinator();
            DstFieldPoint.TypeOfCoordinate = CoordinateType.geo;
            DstFieldPoint.SetLatHemisphere(UserSettings.GetLatHemisphere());
            DstFieldPoint.SetLonHemisphere(UserSettings.GetLonHemisphere());
            DstFieldPoint.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            DstFieldPoint.EnableHeight = false;
            // The result field is output only. Its value comes from vdObject through UpdateView,
            // or is read back by UpdateParams.
            DstFieldPoint.EnableInput = false;
            DstFieldPoint.DatumFieldReadonly = true;

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstFieldPoint);
            #endregion

            // The POI list for the active store is loaded before the first view is drawn.
            RefreshPoiList(KnownPOIDB.activeStore);

            // Full update: fills every field from vdObject and attaches the DataChanged handlers
            // for the first time.
            UpdateView();
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            StartCompute += GC_IntersectLineMer_StartCompute;
        }

        /// <summary>
        /// An empty or null name is ignored. Otherwise the store becomes the current POI store, and
        /// only line geometries ("geo_LINE") are queried from it.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_LINE", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// DataBase based POI
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // BP1_ToFeature returns null when the line input is incomplete, which leads to the
            // error notice instead of a database write.
            UpdateParams();
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Line Meridian", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP1_ToFeature();
            if (feature != null)
            {
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Line Meridian", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Filters the current POI store on line geometries only.
            FilterFeature(PoiInput1Store, "geo_LINE");
        }

        /// <summary>
        /// Both paste buttons are turned on before remembering that point 1 is the paste target.
        /// </summary>
        private void SrcLDP_CBGeoPoint1(object sender, CBAttrib e)
        {
            SrcLDP.SetPasteP1(true);
            SrcLDP.SetPasteP2(true);
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        /// <summary>
        /// Same as the point 1 handler, but the paste target is line point 2.
        /// </summary>
        private void SrcLDP_CBGeoPoint2(object sender, CBAttrib e)
        {
            SrcLDP.SetPasteP1(true);
            SrcLDP.SetPasteP2(true);
            PasteForPointX = 2;
            CopyPastePoint(e);
        }

        private void SrcDiffVector_ChangeDistanceUnit(object sender, EventArgs e)
        {
            UpdateParams();
            if (e != null)
            {
                if (((SelectionChangedEventArgs)e).AddedItems[0].ToString().ToUpper().Trim().CompareTo("NM") == 0)
                {
                    vdObject.SourceDistanceUnit = distanceUnit.NM;
                }
                else
                {
                    vdObject.SourceDistanceUnit = distanceUnit.m;
                }

                UpdateView();
            }
        }

        /// <summary>
        /// Fills the line from the picked POI. A two-point line sets both points; otherwise the
        /// start point plus the distance and azimuth with their units are copied from the feature's
        /// difference vector. The line type and the panel's two-point mode are set too, and
        /// POIselection becomes Hit before the full view refresh.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);

                // set source line values
                if (fc.LineWith2Points())
                {
                    vdObject.SourceLineP1Object = fc.PointA();
                    vdObject.SourceLineP2Object = fc.PointB();
                }
                else
                {
                    vdObject.SourceLineP1Object = fc.PointA();
                    DiffVector dObject = fc.DiffVector() as DiffVector;
                    vdObject.SourceDistance = dObject.Distance;
                    vdObject.SourceDistanceUnit = dObject.DistanceUnit;
                    vdObject.SourceAzimuth = dObject.Azimuth;
                    vdObject.SourceAzimuthUnit = dObject.AzimuthUnit;
                }

                vdObject.SourceLineType = (string)fc.LineType();
                // The panel's line-definition mode is switched before UpdateView writes the
                // values, so the two points or the azimuth and distance land in the visible form.
                SrcLDP.SetLineDef(fc.LineWith2Points());
                vdObject.LineDefinitionW2P = fc.LineWith2Points();
                POIselection = SHG.Hit;
                UpdateView();
            }
        }

        /// <summary>
        /// Reloads the POI list from the newly chosen database. An empty selection is ignored.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Saves the current fields first, so a handler of ChangeDatum sees up-to-date vdObject
        /// values.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        /// <summary>
        /// Builds the line feature from vdObject. The line counts as a loxodrome only when the line
        /// type compares equal to "Loxodrome". A two-point line uses degrees as its direction unit;
        /// otherwise the start point, azimuth and distance are used with their own units, and NaN
        /// is passed in the unused height slot. Template mode skips validation. Outside template
        /// mode the result is null unless the points are valid and azimuth and distance are not
        /// NaN.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool IsTemplate = true;
            PcxFeature result = null;
            // defaults
            bool loxo = vdObject.SourceLineType.CompareTo("Loxodrome") == 0 ? true : false;
            ConvertPcxHydroType convertPcxHydro = new ConvertPcxHydroType();
            if (template)
            {
                if (template == IsTemplate)
                {
                    if (vdObject.LineDefinitionW2P)
                    {
                        PcxFeature.metricUnit directionMetric = convertPcxHydro.GetPcxMetric(azimuthUnit.deg);
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, directionMetric, loxo);
                    }
                    else
                    {
                        PcxFeature.metricUnit directionMetric = convertPcxHydro.GetPcxMetric(vdObject.SourceAzimuthUnit);
                        PcxFeature.metricUnit distanceMetric = convertPcxHydro.GetPcxMetric(vdObject.SourceDistanceUnit);
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, double.NaN, directionMetric,
                            vdObject.SourceDistance, distanceMetric, loxo, false);
                    }
                }
            }
            else
            {
                if (vdObject.LineDefinitionW2P)
                {
                    if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2))
                    {
                        PcxFeature.metricUnit directionMetric = convertPcxHydro.GetPcxMetric(azimuthUnit.deg);
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceLineP2, directionMetric, loxo);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance))
                    {
                        PcxFeature.metricUnit directionMetric = convertPcxHydro.GetPcxMetric(vdObject.SourceAzimuthUnit);
                        PcxFeature.metricUnit distanceMetric = convertPcxHydro.GetPcxMetric(vdObject.SourceDistanceUnit);
                        result = new PcxFeature(PcxFeature.SpecialType.geo);
                        result.CreateLineFeature(vdObject.SourceLineP1, vdObject.SourceAzimuth, double.NaN, directionMetric,
                            vdObject.SourceDistance, distanceMetric, loxo, false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both the line and the meridian feature must exist. Otherwise an empty "featureset"
        /// element is returned, and callers check it with HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement FeatureSet = new XElement("featureset");
            PcxFeature Feature = BP1_ToFeature(template);
            PcxFeature Feature2 = BP2_ToFeature(template);
            if (Feature != null && Feature2 != null)
            {
                FeatureSet.Add(Feature.Feature());
                FeatureSet.Add(Feature2.Feature());
            }
            return FeatureSet;
        }

        /// <summary>
        /// Wraps the meridian as a point feature in degrees. Outside template mode the meridian
        /// must pass IsValidPoint, otherwise null is returned.
        /// </summary>
        private PcxFeature BP2_ToFeature(bool template = false)
        {
            bool IsTemplate = true;
            PcxFeature result = null;
            if (template)
            {
                if (template == IsTemplate)
                {
                    result = new PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(vdObject.Meridian, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.Meridian))
                {
                    result = new PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(vdObject.Meridian, PcxFeature.metricUnit.deg, false);
                }
            }
            return result;
        }

        /// <summary>
        /// Stores the computed point, not the input line. It uses the second POI source option but
        /// the same store as the input list.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
            {
                StoreFeatureToDB(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Line Meridian", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature feature = BP3_ToFeature();
            if (feature != null)
            {
                // Updates the matching POI with the computed point, under the same store and
                // source option as the store action.
                UpdateFeature(feature, vdObject.SourceDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Intersection Line Meridian", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Returns null while no valid result exists, for example after CleanResult or a failed
        /// compute.
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature result = null;
            if (IsValidPoint(vdObject.DestinationCoordinate))
            {
                result = new PcxFeature(PcxFeature.SpecialType.geo);
                result.CreatePointFeature(vdObject.DestinationCoordinate, PcxFeature.metricUnit.deg, false);
            }
            return result;
        }

        /// <summary>
        /// Clears the result and advances the POI selection state. The first edit after a POI pick
        /// moves Hit to Go and keeps the pick shown. The next one calls selectPoiItem with an empty
        /// string and moves to Set. Only the destination field is redrawn.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            if (POIselection == SHG.Hit)
            {
                POIselection = SHG.Go;
            }
            else if (POIselection == SHG.Go)
            {
                PoiPanel.selectPoiItem(String.Empty);
                POIselection = SHG.Set;
            }
            UpdateView(true);
        }

        /// <summary>
        /// Handles edits in the line definition panel: saves the fields and clears the result.
        /// Unlike SrcField_DataChanged it leaves the POI selection state untouched. A null argument
        /// only saves the fields.
        /// </summary>
        private void SrcLDP_DataChanged(object sender, ChangedDataType e)
        {
            UpdateParams();
            if (e != null)
            {
                CleanResult();
                // A distance-unit change copies the panel's unit into vdObject before the
                // destination refresh. Every other change only refreshes the destination.
                if (e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
                {
                    vdObject.SourceDistanceUnit = SrcLDP.DistanceUnit;
                    UpdateView(true);
                }
                else
                {
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Field-to-vdObject copy. Every action that reads vdObject calls this first, so stale
        /// values are not used.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourceLineP1 = SrcLDP.GetLinePoint1();
            vdObject.SourceLineP2 = SrcLDP.GetLinePoint2();
            vdObject.SourceDatum = SrcLDP.GetDatum();
            vdObject.SourceAzimuth = SrcLDP.Azimuth;
            vdObject.LineDefinitionW2P = SrcLDP.LineDefinition2P;
            vdObject.SourceAzimuthUnit = SrcLDP.AzimuthUnit;
            vdObject.SourceDistance = SrcLDP.Distance;
            vdObject.SourceDistanceUnit = SrcLDP.DistanceUnit;

            vdObject.SourceLineType = SrcLineType.LineType;

            vdObject.MeridianObject = SrcMeridian.Point;

            // The destination is read back from the result field too, so a stored or updated POI
            // uses what is displayed.
            vdObject.DestinationCoordinate = DstFieldPoint.GetPoint();
        }

        /// <summary>
        /// Update values in fields, manual change, and in case of POI store or update
        /// </summary>
        /// <param name="dstOnly">Update destination part only</param>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                // Handlers are detached while fields are set, so programmatic writes do not count
                // as user edits that would clear the result. Detaching first also keeps each
                // handler attached only once after the re-attach below.
                SrcLDP.DataChanged -= SrcLDP_DataChanged;
                SrcLineType.DataChanged -= SrcField_DataChanged;
                SrcMeridian.DataChanged -= SrcField_DataChanged;

                SrcLDP.LinePoint1 = vdObject.SourceLineP1Object;
                SrcLDP.LinePoint2 = vdObject.SourceLineP2Object;
                SrcLDP.LineDefinition2P = vdObject.LineDefinitionW2P;
                DOAzDist azdist = new DOAzDist();
                azdist.Azimuth = vdObject.SourceAzimuth;
                azdist.AzimuthUnit = vdObject.SourceAzimuthUnit;
                azdist.Distance = vdObject.SourceDistance;
                azdist.DistanceUnit = vdObject.SourceDistanceUnit;
                SrcLDP.SetValues(azdist);

                SrcLineType.LineType = vdObject.SourceLineType;

                SrcMeridian.Point = vdObject.MeridianObject;

                SrcLDP.DataChanged += SrcLDP_DataChanged;
                SrcLineType.DataChanged += SrcField_DataChanged;
                SrcMeridian.DataChanged += SrcField_DataChanged;
            }


            // Runs on both full and destination-only updates.
            DstFieldPoint.Point = vdObject.DestinationCoordinateObject;
        }

        private void CleanResult()
        {
            vdObject.DestinationCoordinateClean();
        }

        /// <summary>
        /// The batch path is taken when calculation logging is on or input comes from a file;
        /// otherwise the compute runs directly. The result is cleared first, so a failed run leaves
        /// no old value. File input selection is reset afterwards, so the next compute uses the
        /// fields again. Wait brackets the whole run.
        /// </summary>
        private void GC_IntersectLineMer_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);

            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                XElement array = CreateBatchContent();
                if (array.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(array, UserSettings.IO_format);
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
            // no input with files anymore
            SrcPanel1.ResetFileInputSelection(null, null);

            Wait(false);
        }

        /// <summary>
        /// Computes the intersection without a batch. The datum ID gives a "longlat" CRS string,
        /// and semi-major axis and flattening are taken from it. A two-point line goes to
        /// IntersectLonLine with both points in one array; the azimuth form goes to IntersectLonAz
        /// with the distance unit as text. Both use longitude Meridian[0]. An unknown datum, bad
        /// ellipsoid values or invalid input leave Result null and give the error notice.
        /// </summary>
        private void NoLogCalculation()
        {
            double[] Result = null;
            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            if (datumID.Length > 0)
            {
                TransformationParameters.TransformationParameters tp = new TransformationParameters.TransformationParameters();
                // An empty extra-parameter list is passed to the CRS string builder.
                string[] dummy = new string[0];
                string projsting = tp.CRSPCTrans(datumID, "longlat", dummy);
                AxisAndFlattening af = GetAxisFlat(projsting);

                if (af.AxisIsOK && af.FlatIsOK)
                {
                    PCTransGeodetic.PCTransGeodetic PC = new PCTransGeodetic.PCTransGeodetic();
                    bool loxo = vdObject.SourceLineType.CompareTo("Loxodrome") == 0 ? true : false;
                    // In both branches the meridian longitude must not be NaN, since it is the
                    // only meridian value passed on.
                    if (vdObject.LineDefinitionW2P)
                    {    // is two points on the line
                        if (IsValidPoint(vdObject.SourceLineP1) && IsValidPoint(vdObject.SourceLineP2) && !double.IsNaN(vdObject.Meridian[0]))
                        {
                            Result = PC.IntersectLonLine(af.Axis, af.Flattening, vdObject.GetSourceLinePointsInOneArray(), vdObject.Meridian[0], false, loxo);
                        }
                    }
                    else
                    {                             // is a point and azimuth (and distance) given
                        if (IsValidPoint(vdObject.SourceLineP1) && !double.IsNaN(vdObject.SourceAzimuth) && !double.IsNaN(vdObject.SourceDistance) && !double.IsNaN(vdObject.Meridian[0]))
                        {
                            Result = PC.IntersectLonAz(af.Axis, af.Flattening, vdObject.SourceAzimuth, false, vdObject.SourceDistance, vdObject.SourceDistanceUnit.ToString(), vdObject.SourceLineP1, vdObject.Meridian[0], false, loxo);
                        }
                    }
                }
            }

            if (Result != null)
            {
                vdObject.DestinationCoordinate = Result;
                UpdateView(true);
            }
            else
            {
                notify("Intersection Line Meridian", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// With a non-empty feature set and a known datum, builds a batch step. The step holds a
        /// "longlat" CRS for the source datum and flags for file count, module ID, and a target of
        /// geographic coordinates in degrees. Otherwise the bare feature set is returned unchanged,
        /// and callers treat an empty one as a start error.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType target = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;
            PcxFeature specialcrs = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            bool createCRS = false;
            string datumID = cdRepository.CheckDatumID(vdObject.SourceDatum);
            // With file input the features are built in template mode, so incomplete screen values
            // do not block the batch.
            XElement inputset = CreateFeatureSet(IsInputWithFile());
            if (inputset.HasElements && datumID.Length > 0)
            {
                specialcrs.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(datumID), "PCTrans");
                createCRS = true;
            }

            if (createCRS)
            {
                // flags
                XElement batchflags = new XElement("batchflags");
                batchflags.Add(new XElement("createFiles", FilesToCreate));
                batchflags.Add(new XElement("trxCode", Module.Id));
                batchflags.Add(new XElement("targetType", target));
                batchflags.Add(new XElement("targetUnit", targetUnit));

                // Batch
                XElement step = CreateStep(specialcrs, null, inputset, FilesToCreate);
                return SetBatchInput(step, null, batchflags, Module.Name, null);
            }
            return inputset;
        }
    }
}
