/*
 * Provides the WPF screen for converting a geographic point between the ETRS and ITRS families of
 * reference frames, in either direction. The module acronym picks the direction, and the source
 * and destination frame lists come from the view-data object. That object is shared state:
 * UpdateParams copies the controls into it and UpdateView copies it back into the controls. A
 * compute either runs a three-step Proj4 chain in place: geographic to ECEF, frame to frame with
 * the nearest EUREF station's velocity, then ECEF back to geographic. Or it builds the same chain
 * as batch XML, whose result comes back through SetBatchResult.
 */
namespace PCXModules.ModuleView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows;
    using System.Xml.Linq;
    using FeatureXML.Entiteiten;
    using GeneralControls;
    using GeneralUserControls.NotificationCentre;
    using PCTransGeodetic;
    using PCXData = PCXModules.ModuleData;
    using PCXFeature;
    using PCXLibrary;
    using PCXUserControls;
    using TransformationParameters;
    using Proj4Transformation;
    using RDNapProjection;
    using RDNap18Projection;
    using PrivoZa;

    // This class represents the view component
    // of the transformation ETRS to ITRS
    //
    public partial class VV_ETRS_ITRS : BaseScreen
    {
        /// <summary>
        /// The three panels are built in InitializeScreen and rendered only when the Loaded event
        /// fires, because rendering needs the input and output file settings.
        /// </summary>
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private Coordinator SrcECEF;
        private BaseValuePanel NearestStation;
        private MenuPanel DstPanel;
        private Coordinator DstField;
        private DiffVector DstAzDistPanel;
        private Coordinator DstECEF;
        private BaseDivider Spacer1;
        private BaseDivider Spacer3;
        /// <summary>
        /// Shared model of this screen: it holds the input point, the frames, the epoch, the
        /// computed ECEF values, the azimuth, distance and height difference, and the nearest
        /// station. Every handler reads from it and writes to it.
        /// </summary>
        private PCXData.vdITRS_ETRS vdObject;
        private DatumLibrary DatumRepository;
        private EpochTimeControl DstFieldEpoch;
        private List<string> SrcFrames;
        private List<string> DstFrames;
        /// <summary>
        /// Chooses which coordinator receives a clipboard point; SetPointFromClipBoard acts only
        /// when the value is 1, which targets SrcField.
        /// </summary>
        private int PasteForPointX;
        /// <summary>
        /// Both flags are set to true during InitializeScreen and together decide whether the
        /// compute button is enabled.
        /// </summary>
        private bool srcdatumset;
        private bool dstdatumset;
        private module Module;
        /// <summary>
        /// Module acronym; SetDatumPanels and CreateBatchContent compare it against "ITRSToETRS"
        /// and "ETRSToITRS" to pick the direction.
        /// </summary>
        private string ActionIs;
        /// <summary>
        /// Display names of the source and destination systems, filled by SetDatumPanels and used
        /// in the screen header.
        /// </summary>
        private string srcname = string.Empty;
        private string dstname = string.Empty;

        #region Interface implementation
        /// <summary>
        /// Stores the injected services before InitializeScreen runs, because screen setup reads
        /// UserSettings, KnownPOIDB and Module. A null CBGeoPoint disables the paste option on the
        /// source field.
        /// </summary>
        public VV_ETRS_ITRS(PCXData.vdITRS_ETRS VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint)
        {
            this.InitializeComponent();
            this.vdObject = VD;
            this.PCTransDataLayer = pdl;
            this.UserSettings = userPrefs;
            this.KnownPOIDB = PoiDBs;
            this.cdRepository = CDRepository;
            this.Module = moduleInfo;
            // ActionIs must be set before InitializeScreen, because SetDatumPanels branches on it
            // to choose the direction and frame lists.
            this.ActionIs = this.Module.Acronym();

            this.InitializeScreen(CBGeoPoint);
            this.Loaded += this.VV_ETRS_ITRS_Loaded;
        }

        public override void SetPointFromClipBoard(object PointFromCB)
        {
            // Any other value of PasteForPointX leaves the clipboard point unused.
            if (this.PasteForPointX == 1)
            {
                this.SrcField.Point = PointFromCB;
            }
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            this.RefreshPoiList(DBName);
        }

        /// <summary>
        /// Handles the batch result string. An error result is reported as an error. A feature
        /// result with a single feature is copied back into the model and shown. A non-feature
        /// result only announces the batch or feature files that were created. A parse or
        /// processing exception becomes an error notification instead of being thrown.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                var bR = new batchResult(batchResult);
                if (!bR.IsError())
                {
                    if (bR.IsFeature())
                    {
                        string msg = string.Empty;
                        // With one feature, its first "feature" element is taken as the
                        // destination point and every later element as azimuth, distance and
                        // height difference. With several features, only a completion message is
                        // shown.
                        if (bR.HasOneFeature())
                        {
                            foreach (XElement fe in bR.featureSet())
                            {
                                int did = 0;
                                foreach (XElement e in fe.Elements("feature"))
                                {
                                    if (did == 0)
                                    {
                                        this.vdObject.DestinationGeoPoint = new FeatureXML.Entiteiten.Point(bR.pointA(e), bR.special(e)).PointInArray();
                                        did++;
                                    }
                                    else
                                    {
                                        AziDis options = new AziDis(bR.AziDis(e));
                                        this.vdObject.Azimuth = options.azimuthAB;
                                        this.vdObject.Distance = options.distance;
                                        this.vdObject.Difference = options.heightDif;
                                    }
                                }
                            }

                            msg = "Action Logged in session file.";
                        }
                        else
                        {
                            msg = "Batch process done.";
                        }

                        // Passing true refreshes the destination side only, so the source
                        // coordinates the user typed stay as they are.
                        this.UpdateView(true);
                        this.notify("Batch", string.Empty, msg, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (bR.IsBatchFile())
                        {
                            this.notify("Batch", bR.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }

                        if (bR.IsFeatureFile())
                        {
                            this.notify("Batch", bR.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    this.notify("Batch", bR.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (Exception ex)
            {
                this.notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// UpdateParams runs first so the exposed data object reflects the current control values.
        /// </summary>
        public override void GetViewDataObject()
        {
            this.UpdateParams();
            this.ViewDataObject = this.vdObject;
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
            // The template flag lets BP1_ToFeature emit a point feature even when the current
            // source point is not valid.
            this.InputSchema = this.CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            // Control values are pushed into the model before the batch XML is built. An input
            // that yields no elements raises a start-batch error instead of invoking the batch.
            this.UpdateParams();
            XElement batchInput = this.CreateBatchContent(FilesToCreate);
            if (batchInput.HasElements)
            {
                this.ViewDataObject = this.vdObject;
                this.InvokeBatch(batchInput, this.UserSettings.IO_format);
            }
            else
            {
                this.notifyStartBatchError();
            }
        }
        #endregion

        #region View events
        private void VV_ETRS_ITRS_Loaded(object sender, RoutedEventArgs e)
        {
            this.bp1.RenderPanel(this.FileWithInputData, this.FileForOutputData);
            this.bp2.RenderPanel();
            this.bp3.RenderPanel(this.FileWithInputData, this.FileForOutputData);
        }

        #region internal calls
        /// <summary>
        /// Builds the source panel (menu, POI list, input point, source ECEF, nearest station), the
        /// middle panel (epoch) and the destination panel (menu, output point, azimuth and
        /// distance, destination ECEF). It then fills them from the model and only afterwards hooks
        /// up the change handlers and the compute event.
        /// </summary>
        private void InitializeScreen(GeoCoordinate CBGeoPoint)
        {
            this.FileWithInputData = null;
            this.FileForOutputData = null;

            // SetDatumPanels must run first: it fills srcname and dstname for the header and the
            // frame lists that InitDatumList uses below.
            this.SetDatumPanels();
            this.ActionHeader = "Transformation from " + this.srcname + " to " + this.dstname;

            this.Spacer1 = new BaseDivider();
            this.Spacer1.setsize(200, 100);

            this.Spacer3 = new BaseDivider();
            this.Spacer3.setsize(200, 20);

            bool somePOIInDB = this.KnownPOIDB.DBNames().Count() > 0;
            bool allowStore = this.KnownPOIDB.AllowStore(this.KnownPOIDB.activeStore, this.UserSettings.User);
            this.SrcPanel = new MenuPanel(somePOIInDB, allowStore);
            this.SrcPanel.SetDefaultBP1();
            // -1 stands for no batch data; otherwise the batch data's type number sets up the
            // read-file menu entry.
            int inputType = this.BatchData != null ? this.BatchData.GetTypeNr() : -1;
            this.SrcPanel.AddReadFile(inputType, fileMenu.flat);

            this.SrcPanel.FilterPOI += this.SrcPanel_FilterPOI;
            this.SrcPanel.UpdatePOI += this.SrcPanel_UpdatePOI;
            this.SrcPanel.StorePOI += this.SrcPanel_StorePOI;
            this.SrcPanel.ReadFlatFile += this.SetInputFlatFile;
            this.SrcPanel.ReadXmlFile += this.SetInputXmlFile;

            this.PoiPanel = new KnownPLCPanel(this.KnownPOIDB.DBNames(), this.KnownPOIDB.activeStore, "No POI in selection!");
            this.PoiPanel.ChangePOIDB += this.Poi_DBSelectionChanged;
            this.PoiPanel.ChangePoi += this.Poi_SelectionChanged;

            this.SrcField = new Coordinator();
            this.SrcField.TypeOfCoordinate = CoordinateType.geo;
            this.SrcField.SetLatHemisphere(this.UserSettings.GetLatHemisphere());
            this.SrcField.SetLonHemisphere(this.UserSettings.GetLonHemisphere());
            this.SrcField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
            this.SrcField.EnableHeight = true;
            this.SrcField.SetAdditionalHeightText(" above ellipsoid");
            this.SrcField.EnableInput = true;
            this.SrcField.DatumFieldVisibility = false;
            // Index 0 preselects the first source frame in the list.
            this.SrcField.InitDatumList(this.SrcFrames, 0);
            this.SrcField.SetPaste(CBGeoPoint == null ? false : true);

            this.SrcECEF = new Coordinator();
            this.SrcECEF.TypeOfCoordinate = CoordinateType.xyz;
            this.SrcECEF.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
            this.SrcECEF.EnableInput = false;
            this.SrcECEF.DatumFieldVisibility = false;

            this.NearestStation = new BaseValuePanel();
            this.NearestStation.SetAccuracy("3");
            this.NearestStation.Activate(false);
            this.NearestStation.SetLabel("Latitude:", 1);
            this.NearestStation.SetLabel("Longitude:", 2);
            this.NearestStation.SetLabel("Distance:", 3);
            this.NearestStation.SetAdditionalHeightLabeltext("    nearest Euref station", 1);
            this.NearestStation.SetAdditionalHeightLabeltext(string.Empty, 2);
            this.NearestStation.SetAdditionalHeightLabeltext("km", 3);

            this.srcdatumset = true;
            this.SrcField.CBpointAction += this.SrcField_CBpointAction;

            this.bp1 = new BasePanel1(this.SrcPanel);
            // The POI selector is added only when at least one POI database exists.
            if (somePOIInDB)
            {
                this.bp1.AddPanelElement(this.PoiPanel);
            }

            this.bp1.AddPanelElement(this.SrcField);
            this.bp1.AddPanelElement(this.Spacer1);
            this.bp1.AddPanelElement(this.SrcECEF);
            this.bp1.AddPanelElement(this.NearestStation);


            this.bp2 = new BasePanel2(null);

            this.DstPanel = new MenuPanel(somePOIInDB, allowStore);
            this.DstPanel.AddUpdateDB();
            this.DstPanel.AddStoreDB();
            bool outputToFile = this.BatchData != null ? this.BatchData.HasOutputfile() : false;
            this.DstPanel.AddStoreFile(outputToFile);
            this.DstPanel.AddPOIExportFile();

            this.DstPanel.UpdatePOI += this.DstPanel_UpdatePOI;
            this.DstPanel.StorePOI += this.DstPanel_StorePOI;
            this.DstPanel.SaveToFile += this.SetOutputFile;
            this.DstPanel.ExportPoiFile += this.SetExportPOIfile;

            this.DstFieldEpoch = new EpochTimeControl();
            // The model epoch starts from the control's initial selection, so a compute without
            // touching the epoch still has a value.
            this.vdObject.DestinationEpoch = this.DstFieldEpoch.SelectedEpoch;

            this.DstField = new Coordinator();
            this.DstField.TypeOfCoordinate = CoordinateType.geo;
            this.DstField.SetAccuracy(this.UserSettings.GeoCoord, this.UserSettings.Height);
            this.DstField.EnableHeight = true;
            this.DstField.SetAdditionalHeightText(" above ellipsoid");
            // The destination coordinates are output only; they are filled from the model by
            // UpdateView.
            this.DstField.EnableInput = false;
            this.DstField.DatumFieldVisibility = false;
            this.DstField.InitDatumList(this.DstFrames, 0);
            this.dstdatumset = true;
            this.DstField.CBpointAction += this.DstField_CBpointAction;

            this.DstECEF = new Coordinator();
            this.DstECEF.TypeOfCoordinate = CoordinateType.xyz;
            this.DstECEF.SetAccuracy(this.UserSettings.CartCoord, this.UserSettings.Height);
            this.DstECEF.EnableInput = false;
            this.DstECEF.DatumFieldVisibility = false;

            this.DstAzDistPanel = new DiffVector();
            this.DstAzDistPanel.SetAccuracy(this.UserSettings.Azimuth, this.UserSettings.GetDistance(), this.UserSettings.Height);
            this.DstAzDistPanel.Activate(false);
            this.DstAzDistPanel.EnableHeight(true);
            this.DstAzDistPanel.EnableDistance(true, true);

            // The middle panel holds only the epoch control.
            this.bp2.AddPanelElement(this.DstFieldEpoch);

            this.bp3 = new BasePanel3(this.DstPanel);
            this.bp3.AddPanelElement(this.DstField);
            this.bp3.AddPanelElement(this.DstAzDistPanel);
            this.bp3.AddPanelElement(this.Spacer3);
            this.bp3.AddPanelElement(this.DstECEF);

            this.RefreshPoiList(this.KnownPOIDB.activeStore);
            // The initial fill happens before the DataChanged handlers are attached below, so
            // changes raised while filling the fields are not routed to them.
            this.UpdateView();

            this.SrcField.DataChanged += this.SrcField_DataChanged;
            this.DstFieldEpoch.DataChanged += this.DstFieldEpoch_DataChanged;
            this.DstField.DataChanged += this.DstField_DataChanged;
            // The difference panel handler reacts only to distance-unit changes; see
            // DstAzDistPanel_ChangeDistanceUnit.
            this.DstAzDistPanel.DataChanged += this.DstAzDistPanel_ChangeDistanceUnit;

            this.SettingsTabToUse = 12;
            this.ActivateComputeButton = this.srcdatumset && this.dstdatumset;
            this.AddPanel1Control = this.bp1;
            this.AddPanel2Control = this.bp2;
            this.AddPanel3Control = this.bp3;

            this.StartCompute += this.VV_ETRS_ITRS_StartCompute;
        }

        private void SetDatumPanels()
        {
            // tl is true for the ITRS-to-ETRS direction. For example, the acronym "ITRSToETRS"
            // gives srcname "ITRS" and dstname "ETRS", and any other acronym gives the reverse.
            bool tl = this.ActionIs.Equals("ITRSToETRS");
            this.srcname = tl ? "ITRS" : "ETRS";
            this.dstname = tl ? "ETRS" : "ITRS";

            this.SrcFrames = this.vdObject.SrcFrames(tl).ToList();
            this.DstFrames = this.vdObject.DstFrames(tl).ToList();
        }

        /// <summary>
        /// Stores the current source point as a POI in the active store, together with the source
        /// datum. When the point is not valid, BP1_ToFeature returns null and an error is shown
        /// instead.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PCXFeature.PcxFeature bp1Feature = this.BP1_ToFeature();
            if (bp1Feature != null)
            {
                this.StoreFeatureToDB(bp1Feature, this.vdObject.SourceDatum, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("ETRS-ITRS", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PCXFeature.PcxFeature bp1Feature = this.BP1_ToFeature();
            if (bp1Feature != null)
            {
                this.UpdateFeature(bp1Feature, this.vdObject.SourceDatum, this.Module.Name, this.PoiSourceOpt1, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("ETRS-ITRS", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Limits the POI list of the active store to point geometries.
        /// </summary>
        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.FilterFeature(this.PoiInput1Store, "geo_POINT");
        }

        /// <summary>
        /// Only the first newly selected item is used; the source point is then replaced and the
        /// full view is refreshed, including the source field.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl selectedFeature = new FeatureControl(this.KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), this.PoiInput1Store).FeatureGeo, this.UserSettings);
                this.vdObject.SourceGeoObject = selectedFeature.Point();
                this.UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// An empty or null database name leaves the current store and POI list unchanged.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!string.IsNullOrEmpty(DBName))
            {
                this.PoiInput1Store = DBName;
                this.selectedPLCP1 = this.KnownPOIDB.SetGeometryQuery("geo_POINT", this.PoiInput1Store);
                this.PoiPanel.PointOfIntrests = this.selectedPLCP1;
            }
        }

        /// <summary>
        /// Stores the computed destination point together with the destination datum, into the same
        /// store as the source POIs.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PCXFeature.PcxFeature bp3Feature = this.BP3_ToFeature();
            if (bp3Feature != null)
            {
                this.StoreFeatureToDB(bp3Feature, this.vdObject.DestinationDatum, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("ETRS-ITRS", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            this.UpdateParams();
            PCXFeature.PcxFeature bp3Feature = this.BP3_ToFeature();
            if (bp3Feature != null)
            {
                this.UpdateFeature(bp3Feature, this.vdObject.DestinationDatum, this.Module.Name, this.PoiSourceOpt2, this.UserSettings.User, this.PoiInput1Store);
            }
            else
            {
                this.notify("ETRS-ITRS", " ", "No proper output value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Marks the source field as the paste target, so the next SetPointFromClipBoard call
        /// writes into it.
        /// </summary>
        private void SrcField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            this.PasteForPointX = 1;
            this.CopyPastePoint(e);
        }

        /// <summary>
        /// Any change to the source input clears the previous results, because they no longer match
        /// the input. A datum change with a non-empty new item also updates the model's source
        /// datum.
        /// </summary>
        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                this.CleanResult();

                if (!string.IsNullOrEmpty(e.NewListItem) && e.type == ChangedDataType.cdt.datum)
                {
                    this.vdObject.SourceDatum = e.NewListItem;
                }

                this.UpdateView(true);
            }
        }

        private void DstField_CBpointAction(object sender, CBAttrib e)
        {
            this.SrcField.SetPaste(true);
            this.PasteForPointX = 1;
            this.CopyPastePoint(e);
        }

        /// <summary>
        /// A new epoch makes the results stale, so they are cleared before the epoch is copied into
        /// the model.
        /// </summary>
        private void DstFieldEpoch_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                this.CleanResult();

                this.vdObject.DestinationEpoch = this.DstFieldEpoch.SelectedEpoch;

                this.UpdateView(true);
            }
        }

        /// <summary>
        /// Only datum changes on the destination field are handled; other kinds of change events
        /// are ignored.
        /// </summary>
        private void DstField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null && !string.IsNullOrEmpty(e.NewListItem) && e.type == ChangedDataType.cdt.datum)
            {
                this.CleanResult();
                this.vdObject.DestinationDatum = e.NewListItem;

                this.UpdateView(true);
            }
        }

        /// <summary>
        /// Only events of type ad that concern the distance unit trigger a conversion; other
        /// changes in the difference panel are ignored.
        /// </summary>
        private void DstAzDistPanel_ChangeDistanceUnit(object sender, ChangedDataType e)
        {
            if (e != null && e.type == ChangedDataType.cdt.ad && e.Vector == ChangedDataType.dim.disUnit)
            {
                this.SetDistance();
            }
        }

        /// <summary>
        /// Converts the stored distance to the unit selected in the panel, then refreshes the
        /// destination side. The conversion runs only when the units differ, so calling this again
        /// does not convert twice.
        /// </summary>
        private void SetDistance()
        {
            if (this.vdObject.DistanceUnit != this.DstAzDistPanel.DistanceUnit)
            {
                this.vdObject.DistanceUnit = this.DstAzDistPanel.DistanceUnit;
                // Choosing NM divides by 1852, and any other target multiplies by 1852. For
                // example, 3704 m becomes 2 NM, and 2 NM back becomes 3704 in the other unit.
                double sm = this.vdObject.DistanceUnit == PCXLibrary.distanceUnit.NM ? 1 / 1852.0 : 1852;
                this.vdObject.Distance = this.vdObject.Distance * sm;
            }

            this.UpdateView(true);
        }

        /// <summary>
        /// With template true, a geographic point feature in degrees is built from the source point
        /// without any check. Otherwise a feature is built only when the source point passes
        /// IsValidPoint, and null is returned when it does not.
        /// </summary>
        private PCXFeature.PcxFeature BP1_ToFeature(bool template = false)
        {
            bool asTemplate = true;
            PCXFeature.PcxFeature result = null;

            if (template)
            {
                if (template == asTemplate)
                {
                    result = new PCXFeature.PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            else
            {
                if (this.IsValidPoint(this.vdObject.SourceGeoPoint))
                {
                    result = new PCXFeature.PcxFeature(PcxFeature.SpecialType.geo);
                    result.CreatePointFeature(this.vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless the destination point is valid; both POI handlers on the destination
        /// panel depend on this null to show their error.
        /// </summary>
        private PCXFeature.PcxFeature BP3_ToFeature()
        {
            PCXFeature.PcxFeature result = null;

            if (this.IsValidPoint(this.vdObject.DestinationGeoPoint))
            {
                result = new PCXFeature.PcxFeature(PcxFeature.SpecialType.geo);
                result.CreatePointFeature(this.vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
            }

            return result;
        }

        /// <summary>
        /// Copies the current control values into the model. Handlers call it before reading the
        /// model, so the computation, POI storage and batch creation all work on what is on screen.
        /// </summary>
        private void UpdateParams()
        {
            this.vdObject.SourceGeoObject = this.SrcField.Point;

            this.vdObject.DestinationGeoObject = this.DstField.Point;
            this.vdObject.DestinationEpoch = this.DstFieldEpoch.SelectedEpoch;

            //diff
            this.vdObject.Azimuth = this.DstAzDistPanel.Azimuth;
            // Unit and value are copied together so the model's distance keeps matching its unit.
            this.vdObject.AzimuthUnit = this.DstAzDistPanel.AzimuthUnit;
            this.vdObject.Distance = this.DstAzDistPanel.Distance;
            this.vdObject.DistanceUnit = this.DstAzDistPanel.DistanceUnit;
            this.vdObject.Difference = this.DstAzDistPanel.Difference;
        }

        /// <summary>
        /// Copies the model back into the controls. With dstOnly true the source input is left
        /// alone; the ECEF fields, the difference values and the station values are always
        /// refreshed.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                this.SrcField.Point = this.vdObject.SourceGeoObject;
            }

            this.DstField.Point = this.vdObject.DestinationGeoObject;
            this.SrcECEF.Point = this.vdObject.srcECEF;
            this.DstECEF.Point = this.vdObject.dstECEF;

            //diff
            this.DstAzDistPanel.Azimuth = this.vdObject.Azimuth;
            this.DstAzDistPanel.AzimuthUnit = this.vdObject.AzimuthUnit;
            this.DstAzDistPanel.Distance = this.vdObject.Distance;
            this.DstAzDistPanel.DistanceUnit = this.vdObject.DistanceUnit;
            this.DstAzDistPanel.Difference = this.vdObject.Difference;

            //nearest euref station
            this.NearestStation.SetHeight(this.vdObject.StationPoint[0], 1);
            // StationPoint entries 0 to 2 fill the latitude, longitude and distance rows of the
            // nearest-station panel.
            this.NearestStation.SetHeight(this.vdObject.StationPoint[1], 2);
            this.NearestStation.SetHeight(this.vdObject.StationPoint[2], 3);
        }

        /// <summary>
        /// Resets every derived result, so no outdated azimuth, distance, ECEF or station value
        /// stays visible after the input changes.
        /// </summary>
        private void CleanResult()
        {
            this.vdObject.DestinationGeoPointClean();
            this.vdObject.Azimuth = double.NaN;
            this.vdObject.Distance = double.NaN;
            this.vdObject.Difference = double.NaN;
            this.vdObject.CleandstECEF();
            this.vdObject.CleansrcECEF();
            this.vdObject.CleanStation();
        }

        /// <summary>
        /// Takes the batch route when calculations are logged, when the input comes from a file, or
        /// when POIs are exported. Otherwise the transformation runs directly in NoLogCalculation.
        /// Either way the file input selection is reset and the wait state ends afterwards.
        /// </summary>
        private void VV_ETRS_ITRS_StartCompute(object sender, EventArgs e)
        {
            this.UpdateParams();
            this.CleanResult();

            this.Wait(true);
            if (this.UserSettings.LogCalculations || this.IsInputWithFile() || this.ExportPoi)
            {
                if (this.ExportPoi)
                {
                    this.CreateExportPoiSelection();
                }

                XElement batchInput = this.CreateBatchContent();
                if (batchInput.HasElements)
                {
                    this.ViewDataObject = this.vdObject;
                    this.InvokeBatch(batchInput, this.UserSettings.IO_format);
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

            this.SrcPanel.ResetFileInputSelection();
            this.Wait(false);
        }

        /// <summary>
        /// Runs the three-step transformation in place. The geographic frame of datum A goes to its
        /// ECEF frame. That ECEF point, with the nearest EUREF station velocity appended, goes to
        /// the destination frame. The result then goes from datum B's ECEF frame back to
        /// geographic. Afterwards azimuth, distance and height difference are computed between the
        /// input and output points.
        /// </summary>
        private void NoLogCalculation()
        {
            bool clcdone = false;

            double[] ptA = this.vdObject.SourceGeoPoint;
            if (this.IsValidPoint(this.vdObject.SourceGeoPoint))
            {
                string datumA = string.Empty;
                string datumB = string.Empty;
                string frAtype = string.Empty;
                string frBtype = string.Empty;

                // A source datum containing "ETRF" uses ETRS89 as datum A and WGS84 as datum B;
                // any other source datum swaps the two. Both directions use "longlat" for
                // geographic and "ecef" for cartesian frames.
                if (this.vdObject.SourceDatum.Contains("ETRF"))
                {
                    datumA = this.cdRepository.CheckDatumID("ETRS89;ETRS89;Europe");
                    datumB = this.cdRepository.CheckDatumID("WGS84;WGS84;World");
                    frAtype = "longlat";
                    frBtype = "ecef";
                }
                else
                {
                    datumA = this.cdRepository.CheckDatumID("WGS84;WGS84;World");
                    datumB = this.cdRepository.CheckDatumID("ETRS89;ETRS89;Europe");
                    frAtype = "longlat";
                    frBtype = "ecef";
                }

                // CheckDatumID returning an empty string for either datum skips the
                // transformation, and the "No proper input value" error is shown.
                if (datumA.Length > 0 && datumB.Length > 0)
                {
                    global::TransformationParameters.TransformationParameters tp = new global::TransformationParameters.TransformationParameters();
                    global::Proj4Transformation.Proj4Transformation proj4Trans = new global::Proj4Transformation.Proj4Transformation();
                    GridService.GridService gridservice = new GridService.GridService();

                    string[] crsSpec = new string[0];

                    string frAhead = tp.CRSPCTrans(datumA, frAtype, crsSpec);
                    string frAheadECEF = tp.CRSPCTrans(datumA, frBtype, crsSpec);

                    if (frAhead != null && frAheadECEF != null)
                    {
                        // step 1: A.Geog -> A.ECEF
                        double[] XYZ_A = null;
                        double[] tempTr = proj4Trans.Transform(frAhead, ptA, frAheadECEF);
                        // The ECEF result is used only when it has exactly three values. These
                        // become the first half of a six-value array whose last three entries are
                        // the station velocity.
                        if (tempTr.Length == 3)
                        {
                            XYZ_A = new double[6];
                            XYZ_A[0] = tempTr[0];
                            XYZ_A[1] = tempTr[1];
                            XYZ_A[2] = tempTr[2];

                            // Entries 3 to 5 of the returned station array are taken as the
                            // velocity. The whole array is also kept in the model for the
                            // nearest-station panel, which shows entries 0 to 2.
                            double[] Station = gridservice.GetNearestEurefStationVelocity(ptA, this.vdObject.SourceFE);
                            XYZ_A[3] = Station[3];
                            XYZ_A[4] = Station[4];
                            XYZ_A[5] = Station[5];

                            this.vdObject.StationPoint = Station;

                            // step 2: A.ECEF -> B.ECEF
                            double[] XYZ_B = null;
                            // A source frame containing "ITRF" uses the inverse frame definitions
                            // for both ends; any other source frame uses the direct ones.
                            if ((this.vdObject.SourceFE.Contains("ITRF")))
                            {
                                XYZ_B = proj4Trans.TransformECEF(this.vdObject.SourceFEinverse, XYZ_A, this.vdObject.DestinationFEinverse);
                            }
                            else
                            {
                                XYZ_B = proj4Trans.TransformECEF(this.vdObject.SourceFE, XYZ_A, this.vdObject.DestinationFE);
                            }

                            // XYZ_A is reused to hold only the three destination ECEF coordinates,
                            // which are the input of step 3.
                            XYZ_A = new double[3];
                            XYZ_A[0] = XYZ_B[0];
                            XYZ_A[1] = XYZ_B[1];
                            XYZ_A[2] = XYZ_B[2];

                            this.vdObject.srcECEF.X = tempTr[0];
                            this.vdObject.srcECEF.Y = tempTr[1];
                            this.vdObject.srcECEF.Z = tempTr[2];

                            this.vdObject.dstECEF.X = XYZ_B[0];
                            this.vdObject.dstECEF.Y = XYZ_B[1];
                            this.vdObject.dstECEF.Z = XYZ_B[2];
                        }

                        // step 3: B.ECEF -> B.Geog
                        frAhead = tp.CRSPCTrans(datumB, frBtype, crsSpec);
                        // frAhead and frBtype are reused here: they now hold datum B's ECEF and
                        // geographic CRS strings, no longer the frame type names.
                        frBtype = tp.CRSPCTrans(datumB, frAtype, crsSpec);
                        this.vdObject.DestinationGeoPoint = proj4Trans.Transform(frAhead, XYZ_A, frBtype);

                        // The ellipsoid axis and flattening are taken from datum B's ECEF
                        // definition for the geodesic between the source and destination points.
                        AxisAndFlattening afA = this.GetAxisFlat(frAhead);
                        global::PCTransGeodetic.PCTransGeodetic pTg = new global::PCTransGeodetic.PCTransGeodetic();
                        double[] AziDis = pTg.GetAzimuthDistance(afA.Axis, afA.Flattening, this.vdObject.SourceGeoPoint, this.vdObject.DestinationGeoPoint, false, false);
                        // Index 0 of the result is the azimuth, index 2 the distance in metres and
                        // index 3 the height difference; index 1 is not used here.
                        this.vdObject.Azimuth = AziDis[0];
                        this.vdObject.Distance = AziDis[2];
                        this.vdObject.DistanceUnit = PCXLibrary.distanceUnit.m;
                        this.vdObject.Difference = AziDis[3];

                        // The distance is stored in metres first; SetDistance then converts it to
                        // the unit shown in the panel and refreshes the destination side.
                        this.SetDistance();
                    }

                    // clcdone becomes true once both datum IDs resolve, so the view is refreshed
                    // and no input error is shown from that point on.
                    clcdone = true;
                }
            }

            if (clcdone)
            {
                this.UpdateView(true);
            }
            else
            {
                this.notify("ETRS-ITRS", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }
        #endregion
        #endregion

        #region Batch handling

        /// <summary>
        /// Wraps the source point feature in a "featureset" element. The result has no child
        /// elements when BP1_ToFeature returns null, and callers test that with HasElements.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement fs = new XElement("featureset");
            PCXFeature.PcxFeature p = this.BP1_ToFeature(template);
            if (p != null)
            {
                fs.Add(p.Feature());
            }

            return fs;
        }

        /// <summary>
        /// Builds the batch XML for the same three-step chain as NoLogCalculation, followed by
        /// "batchflags" with the file count, module id, target type and unit. If the input set is
        /// empty or a datum ID does not resolve, the plain featureset is returned instead of a
        /// batch.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType tT = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit tU = PcxFeature.metricUnit.deg;

            PcxFeature coordSrcGeo = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature coordSrcECEF = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature coordSrcToDst = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature coordDstECEF = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature coordDstGeo = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature coordDstToSrc = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement batchStep1 = null;
            XElement batchStep2 = null;
            XElement batchStep3 = null;

            bool validInput = false;

            // When the input comes from a file, a template feature is used, so the set has an
            // element even without a valid point on screen.
            XElement inputClc = this.CreateFeatureSet(this.IsInputWithFile());
            if (inputClc.HasElements)
            {
                string datumIDetrs = string.Empty;
                string datumIDwgs = string.Empty;
                string frSrcToDst = string.Empty;
                string frDstToSrc = string.Empty;

                // "ETRSToITRS" uses ETRS89 for step 1, WGS84 for step 3 and the direct frame
                // definitions. Any other action swaps the datums and uses the inverse frame
                // definitions.
                if (this.ActionIs.Equals("ETRSToITRS"))
                {
                    datumIDetrs = this.cdRepository.CheckDatumID("ETRS89;ETRS89;Europe");
                    datumIDwgs = this.cdRepository.CheckDatumID("WGS84;WGS84;World");
                    frSrcToDst = this.vdObject.SourceFE;
                    frDstToSrc = this.vdObject.DestinationFE;
                }
                else
                {
                    datumIDetrs = this.cdRepository.CheckDatumID("WGS84;WGS84;World");
                    datumIDwgs = this.cdRepository.CheckDatumID("ETRS89;ETRS89;Europe");
                    frSrcToDst = this.vdObject.SourceFEinverse;
                    frDstToSrc = this.vdObject.DestinationFEinverse;
                }

                tT = PcxFeature.SpecialType.geo;
                tU = PcxFeature.metricUnit.deg;
                if (datumIDetrs.Length > 0 && datumIDwgs.Length > 0)
                {
                    // step 1: A.Geog -> A.ECEF
                    coordSrcGeo.CreateCoordinateReferenceSystem("longlat", this.cdRepository.GetDatumString(datumIDetrs), "PCTrans");
                    coordSrcECEF.CreateCoordinateReferenceSystem("ecef", this.cdRepository.GetDatumString(datumIDetrs), "PCTrans");
                    // Only step 1 receives the input featureset; steps 2 and 3 get null, which
                    // leaves them to work on the output of the step before.
                    batchStep1 = this.CreateStep(coordSrcGeo, coordSrcECEF, inputClc, FilesToCreate);

                    // step 2: A.ECEF -> B.ECEF
                    coordSrcToDst.CreateCoordinateReferenceSystem("ecef", frSrcToDst, "PCTrans");
                    coordDstECEF.CreateCoordinateReferenceSystem("ecef", frDstToSrc, "PCTrans");
                    batchStep2 = this.CreateStep(coordSrcToDst, coordDstECEF, null, FilesToCreate);

                    // step 3 B.ECEF -> B.Geog
                    coordDstGeo.CreateCoordinateReferenceSystem("ecef", this.cdRepository.GetDatumString(datumIDwgs), "PCTrans");
                    coordDstToSrc.CreateCoordinateReferenceSystem("longlat", this.cdRepository.GetDatumString(datumIDwgs), "PCTrans");
                    batchStep3 = this.CreateStep(coordDstGeo, coordDstToSrc, null, FilesToCreate);

                    validInput = true;
                }
            }

            if (validInput)
            {
                XElement bF = new XElement("batchflags");
                bF.Add(new XElement("createFiles", FilesToCreate));
                bF.Add(new XElement("trxCode", this.Module.Id));
                bF.Add(new XElement("targetType", tT));
                bF.Add(new XElement("targetUnit", tU));
                // The step order passed to SetBatchInput is step 1, step 2, flags, module name,
                // then step 3.
                return this.SetBatchInput(batchStep1, batchStep2, bF, this.Module.Name, batchStep3);
            }

            return inputClc;
        }
    }
    #endregion
}
