/*
 * Converts one point between the coordinate systems and datums of a chosen Surinam or Caribbean
 * district, or hands the job to the batch engine, inside a WPF screen built from three panels.
 * InitFrom and InitTo rebuild the source and destination Coordinator fields and set fromPoint and
 * toPoint. InitFrom also refills DstDatumList, so it must run before InitTo. UpdateParams copies
 * field contents into the shared vdObject and UpdateView copies them back. On a compute request
 * the screen either transforms locally in NoLogCalculation or builds XML through
 * CreateBatchContent for InvokeBatch, whose result comes back through SetBatchResult.
 */
namespace PCXModules.ModuleView {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Windows.Controls;
    using System.Windows;
    using PCXLibrary;
    using PCXUserControls;
    using PCXFeature;
    using GeneralControls;
    using GeneralUserControls.NotificationCentre;
    using Proj4Transformation;
    using AntillesTransformation;
    using severity = GeneralUserControls.NotificationCentre.NotificationDisplay.severity;

    /// <summary>
    ///  Projections for Surinam and the Caribbean districts.
    /// </summary>
    public partial class VV_SurinamCaribbean : BaseScreen {
        /// <summary>
        ///  VD object.
        /// </summary>
        private ModuleData.vdSurinamCaribbean vdObject;

        //  Panels
        private BasePanel1 bp1;
        /// <summary>
        /// Middle panel; it holds only the district combobox.
        /// </summary>
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        /// <summary>
        /// Menu of the input panel; its events drive POI filter, update and store and the reading
        /// of input files.
        /// </summary>
        private MenuPanel SrcPanel;
        /// <summary>
        /// POI picker; it is present in bp1 only when at least one known POI database exists.
        /// </summary>
        private KnownPLCPanel PoiPanel;
        /// <summary>
        /// Editable source coordinate field, replaced whenever the source datum, the district or a
        /// pasted point changes; UpdateParams and UpdateView read and write it according to
        /// fromPoint.
        /// </summary>
        private Coordinator SrcField;
        /// <summary>
        /// Menu of the output panel; its events drive POI update and store, saving to file and POI
        /// export.
        /// </summary>
        private MenuPanel DstPanel;

        //  Module info
        private module Module;
        /// <summary>
        /// Module acronym; InitializeScreen compares it with "Caribean" to set the first value of
        /// UseUTMmsl.
        /// </summary>
        private string ActionIs;

        //  Clipboard points
        private GeoCoordinate CBGeoPoint;
        /// <summary>
        /// The clipboard points are never read for coordinates here; InitFrom only checks each for
        /// null to decide whether the matching source field offers Paste.
        /// </summary>
        private XYZCoordinate CBXYZPoint;
        private UTMCoordinate CBUTMPoint;

        //  source and destination data 
        private enum ProjRef { Geo=1, UTM=2, RD=3, XYZ=4 }
        /// <summary>
        /// Coordinate kind of the source field, set only by InitFrom; every switch that reads or
        /// writes source data in vdObject branches on it, with RD and XYZ sharing the XYZ slots.
        /// </summary>
        private ProjRef fromPoint;
        /// <summary>
        /// Coordinate kind of the destination field, set only by InitTo and used the same way for
        /// the destination slots of vdObject.
        /// </summary>
        private ProjRef toPoint;
        /// <summary>
        /// Districts offered in the combobox; the first one becomes active at start.
        /// </summary>
        private Region DistrictList;
        /// <summary>
        /// District whose datums fill both datum lists and whose name selects projection codes and
        /// Proj4 parameters.
        /// </summary>
        private Region.District ActiveDistrict;
        /// <summary>
        ///  Destination's list of datums.
        /// </summary>
        private List<DatumField> DstDatumList;

        /// <summary>
        /// Feature type names matching the current source and destination kinds; ActiveFeature1
        /// restricts the POI query and the POI filter to points of the source kind.
        /// </summary>
        private string ActiveFeature1, ActiveFeature2;
        /// <summary>
        /// True means UTM heights are shown above Mean Sea Level and the Antilles transform is
        /// used, while false means heights above the ellipsoid, Proj4Transformation and the 500000
        /// m easting shift in GetSourcePoint and SetDestinationPoint.
        /// </summary>
        private bool UseUTMmsl;
        
        /// <summary>
        ///  Position of the input field in the input panel.
        /// </summary>
        private int PanelReplaceIndex;

        //  ComboxBase panel
        private ComboxBase DistrictField;

        /// <summary>
        ///  Initialize a new instance of the VV_SurinamCaribbean class.
        /// </summary>
        public VV_SurinamCaribbean(ModuleData.vdSurinamCaribbean VD, module moduleInfo, PCXDataLayer.InfraProcessing pdl,
                                  Region ListOfDistricts, Defaults userPrefs,
                                  DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs,
                                  GeoCoordinate CBGeoPoint, XYZCoordinate CBXYZPoint, UTMCoordinate CBUTMPoint) {
            // Builds the XAML controls before any panel is created in InitializeScreen.
            InitializeComponent();

            //  Initialization of module.
            vdObject = VD;
            // All injected dependencies must be stored before InitializeScreen, which reads
            // KnownPOIDB, UserSettings, DistrictList, Module and the clipboard points.
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;
            DistrictList = ListOfDistricts;
            this.CBGeoPoint = CBGeoPoint;
            this.CBUTMPoint = CBUTMPoint;
            this.CBXYZPoint = CBXYZPoint;
            Module = moduleInfo;
            // Module.Acronym(0) is stored here because InitializeScreen needs it to set UseUTMmsl.
            ActionIs = Module.Acronym(0);        //  Module acronym.
            
            // Builds the panels and fields and pushes the initial data into them.
            InitializeScreen();
            // Panels are rendered only once the control is loaded, with whatever input and output
            // files are known by then.
            this.Loaded += VV_SurinamCaribbean_Loaded;
        }

        /// <summary>
        /// Set point from copy clipboard.
        /// </summary>
        public override void SetPointFromClipBoard(Object PointFromCB) {
            // Starts at 0, so a point of an unrecognised type skips all branches and still
            // rebuilds the fields with the first datum.
            int index = 0;
            double[] xyz = new double[3] { 0.0, 0.0, 0.0 };
            // GetType().Equals matches the exact runtime type only, so a subclass of a coordinate
            // type falls through to none of these branches.
            if (PointFromCB.GetType().Equals(typeof(UTMCoordinate))) {
                UTMCoordinate point = PointFromCB as UTMCoordinate;
                // Gives -1 when the point's datum is not among the district's datums; the range
                // check below then cleans the field instead of rebuilding it.
                index = GetDatumIndex(ActiveDistrict.DistrictDatums, point.UtmDatum);

                xyz[0] = point.Eas;
                xyz[1] = point.Nor;
                xyz[2] = 0.0;

                // UTM points keep their height separately in SourceUTMmsl, so the third slot of
                // the array is 0.
                vdObject.SourceUTMPoint = xyz;
                vdObject.SourceUTMmsl = point.Msl;
                vdObject.SourceUTMDatum = point.UtmDatum;
            } else if (PointFromCB.GetType().Equals(typeof(XYZCoordinate))) {
                XYZCoordinate point = PointFromCB as XYZCoordinate;
                index = GetDatumIndex(ActiveDistrict.DistrictDatums, point.XYZDatum);

                xyz[0] = point.X;
                xyz[1] = point.Y;
                xyz[2] = point.Z;

                vdObject.SourceXYZPoint = xyz;
                vdObject.SourceXYZDatum = point.XYZDatum;
            } else if (PointFromCB.GetType().Equals(typeof(GeoCoordinate))) {
                GeoCoordinate point = PointFromCB as GeoCoordinate;
                index = GetDatumIndex(ActiveDistrict.DistrictDatums, point.GeoDatum);

                xyz[0] = point.GeoLon;
                xyz[1] = point.GeoLat;
                xyz[2] = point.GeoHeight;

                vdObject.SourceGeoPoint = xyz;
                vdObject.SourceGeoDatum = point.GeoDatum;
            }

            // Rebuilds with the pasted point's datum as the source; InitFrom must precede InitTo
            // because it refills DstDatumList, and InitTo(0) then takes the first remaining datum.
            if (index >= 0 && index < ActiveDistrict.DistrictDatums.Count) {
                SrcField = InitFrom(index);
                DstField = InitTo(0);
                bp1.ReplacePanel(PanelReplaceIndex, SrcField);
                bp3.ReplacePanel(1, DstField);
                UpdateView();
            } else {
                // A datum outside this district leaves the source field emptied and the view
                // untouched.
                SrcField.Clean();
            }
        }

        /// <summary>
        /// Refresh POI's list.
        /// </summary>
        public override void RefreshPOIList(String DBName, bool changed) {
            // The changed flag is ignored; the POI list is reloaded from the named store in every
            // case.
            RefreshPoiList(DBName);
        }

        /// <summary>
        ///  Support back batch calculation.
        /// </summary>
        public override void SetBatchResult(String batchResult) {
            try {
                // Parses the batch engine's reply; any parsing or processing exception is caught
                // at the end and reported as an error notification.
                batchResult result = new batchResult(batchResult);
                if (!result.IsError()) {
                    if (result.IsFeature()) {
                        String noFile = String.Empty;

                        // With a single feature the result is written back into the destination
                        // field; otherwise the screen only reports completion.
                        if (result.HasOneFeature()) {
                            // The count guard lets only the first feature of each feature set
                            // reach SetDestinationPoint; count restarts per set, so with several
                            // sets the last set's first feature is what remains.
                            foreach (XElement featureSet in result.featureSet()) {
                                int count = 0;
                                foreach (XElement feature in featureSet.Elements("feature")) {
                                    if (count == 0) {
                                        double[] result1 = new FeatureXML.Entiteiten.Point(result.pointA(feature), result.special(feature)).PointInArray();
                                        SetDestinationPoint(result1);
                                        count++;
                                    }
                                }
                            }

                            noFile = "Action Logged in session file.";
                        } else {
                            noFile = "Batch process done.";
                        }
                        // Only the destination side is refreshed, leaving the source field as the
                        // user entered it.
                        UpdateView(true);
                        notify("Batch", "", noFile, severity.information);
                    } else {
                        //  Batch files created.
                        if (result.IsBatchFile()) {
                            // Each created batch or feature file is announced separately with its
                            // file name.
                            notify("Batch", result.BatchFile(), "create file", severity.information);
                        }
                        if (result.IsFeatureFile()) {
                            notify("Batch", result.FeatureFile(), "create file", severity.information);
                        }
                    }
                } else {
                    //  Error(s) in batch process.
                    notify("Batch", result.BatchError(), "Error in Batch", severity.error);
                }
            } catch (Exception exp) { notify("Batch", exp.Message, "Batch result", severity.error); }
        }

        public override void GetViewDataObject() {
            // Syncs the fields into vdObject first so the exposed data object holds what is on
            // screen.
            UpdateParams();
            ViewDataObject = vdObject;
        }

        public override PCXLibrary.DataFormat GetIODataFormat() {
            // The I/O format comes straight from the user preferences.
            return UserSettings.IO_format;
        }

        /// <summary>
        ///  Get input schema for view model.
        /// </summary>
        public override void GetModuleInputSchema(bool template = false) {
            // The schema is the feature set of the current source point; in template mode it is
            // built even when no valid point exists.
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// For CreateCSV/CreateXML. Create CSV/XML/JSON files.
        /// </summary>
        /// <param name="FilesToCreate"></param>
        public override void CreateBatchFiles(int FilesToCreate) {
            // Field values must be in vdObject before CreateBatchContent reads datums and points
            // from it.
            UpdateParams();
            XElement content = CreateBatchContent(FilesToCreate);
            // An empty element means no source feature or no usable CRS pair could be built.
            if (content.HasElements) {
                ViewDataObject = vdObject;
                InvokeBatch(content, UserSettings.IO_format);
            } else {
                //  Batch error.
                notifyStartBatchError();
            }
        }

        private void VV_SurinamCaribbean_Loaded(object sender, EventArgs e) {
            // Input and output panels need the current input and output files; the middle panel
            // does not.
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Initialize Screen elements.
        /// </summary>
        private void InitializeScreen() {
            //  Setting screen
            PanelReplaceIndex = 1;
            // No files are attached at start, so panels render without file data until a file is
            // chosen.
            FileWithInputData = null;
            FileForOutputData = null;

            //  Heading
            ActionHeader = "Projections in " + Module.Name;

            //  Panels to be used.
            bool KnownPOIenabled = (KnownPOIDB.DBNames().Count() > 0) ? true : false;
            // Whether storing POIs is allowed depends on the active store and the current user;
            // both menus receive this flag.
            bool StoreActive = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            //  INPUT Panel [bp1] -------------------------------------------------------------------------------------------------
            SrcPanel = new MenuPanel(KnownPOIenabled, StoreActive);
            SrcPanel.SetDefaultBP1();
            // -1 stands for "no batch data"; otherwise the batch data's type number goes to
            // AddReadFile.
            int nr = (BatchData != null) ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(nr, 3);

            // Menu events are wired before the panels are assembled so every later action reaches
            // these handlers.
            SrcPanel.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += SetInputFlatFile;
            SrcPanel.ReadXmlFile += SetInputXmlFile;
            //  Panel for POI's
            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged;

            //  OUTPUT Panel [bp3] ------------------------------------------------------------------------------------------------
            DstPanel = new MenuPanel(KnownPOIenabled, StoreActive);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            bool HasOutputfile = (BatchData != null) ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(HasOutputfile);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += DstPanel_UpdatePOI;
            DstPanel.StorePOI += DstPanel_StorePOI;
            DstPanel.SaveToFile += SetOutputFile;
            DstPanel.ExportPoiFile += SetExportPOIfile;

            //  Districts of this module.
            ActiveDistrict = DistrictList.districts.ElementAt(0);
            // Initial height mode from the module acronym; DistrictField_ChangeSelection later
            // resets it from the district name instead.
            UseUTMmsl = (ActionIs.Equals("Caribean")) ? true : false;
            DistrictField = new ComboxBase();
            DistrictField.Activate(true);
            DistrictField.SetLabel("Districts: ");
            DistrictField.SetComboxOptions(DistrictList.DistrictNames());
            DistrictField.SetComboxIndex(0);
            DistrictField.ChangeSelection += DistrictField_ChangeSelection;

            // Must run before InitTo(0) and before RefreshPoiList: it sets DstDatumList, fromPoint
            // and ActiveFeature1.
            SrcField = InitFrom(0);
            bp1 = new BasePanel1(SrcPanel);
            if (KnownPOIenabled) {
                bp1.AddPanelElement(PoiPanel);
                // The POI panel occupies slot 1, pushing the source field to slot 2, which is the
                // slot later ReplacePanel calls swap.
                PanelReplaceIndex = 2;
            }
            bp1.AddPanelElement(SrcField);

            // The middle panel has no menu, only the district selector.
            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(DistrictField);

            DstField = InitTo(0);
            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);

            // Needs ActiveFeature1 from InitFrom to query POIs of the source kind.
            RefreshPoiList(KnownPOIDB.activeStore);
            // UpdateParams writes the fields back and recomputes SettingsTabToUse, which is then
            // overridden with 15 just below.
            UpdateParams();
            UpdateView();

            SettingsTabToUse = 15;
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // Compute requests from the main window arrive through this handler.
            StartCompute += VV_SurinamCaribbean_StartCompute;
        }

        /// <summary>
        /// Refresh from KnownPOIDB POI list;
        /// </summary>
        private void RefreshPoiList(string DBName) {
            // A null or empty store name leaves the current store and list untouched.
            if (!String.IsNullOrEmpty(DBName)) {
                PoiInput1Store = DBName;
                // The query keeps only features of the current source kind (ActiveFeature1) from
                // the given store.
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery(ActiveFeature1, PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// Store feature's geometry from input field.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e) {
            // The current field values must be in vdObject because BP1_ToFeature reads them from
            // there.
            UpdateParams();
            // Null when the source point fails IsValidPoint, which triggers the error
            // notification.
            PcxFeature storeFeature = BP1_ToFeature();
            if (storeFeature != null) {
                // The feature is stored with the source datum, the module name and the user, into
                // the store last selected in the POI panel.
                StoreFeatureToDB(storeFeature, datumInUse(), Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            } else {
                notify("SuriCarib Projection", " ", "No proper input value", severity.error);
            }
        }

        /// <summary>
        /// Update feature's geometry from input field.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e) {
            UpdateParams();
            PcxFeature updateFeature = BP1_ToFeature();
            if (updateFeature != null) {
                UpdateFeature(updateFeature, datumInUse(), Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            } else {
                notify("SuriCarib Projection", " ", "No proper input value", severity.error);
            }
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e) {
            // Field values are synced first; the filter then runs on the current store for the
            // current source kind.
            UpdateParams();
            FilterFeature(PoiInput1Store, ActiveFeature1);
        }

        /// <summary>
        ///  Datum in use for the source or the destination.
        /// </summary>
        private string datumInUse(bool destination = false) {
            string DatumDisplay = String.Empty;
            // One switch serves both sides: destination picks toPoint and the destination datum,
            // otherwise fromPoint and the source datum.
            switch (destination ? toPoint : fromPoint) {
                case ProjRef.Geo:
                    DatumDisplay = vdObject.SourceGeoDatum;
                    if (destination) {
                        DatumDisplay = vdObject.DestinationGeoDatum;
                    }
                    break;
                case ProjRef.UTM:
                    DatumDisplay = vdObject.SourceUTMDatum;
                    if (destination) {
                        DatumDisplay = vdObject.DestinationUTMDatum;
                    }
                    break;
                case ProjRef.RD:
                // RD and XYZ share the XYZ datum slots; an unset kind yields an empty string.
                case ProjRef.XYZ:
                    DatumDisplay = vdObject.SourceXYZDatum;
                    if (destination) { 
                        DatumDisplay = vdObject.DestinationXYZDatum;
                    }
                    break;
                default:
                    break;
            }
            return DatumDisplay;
        }

        /// <summary>
        /// District name selected in combobox.
        /// </summary>
        private void DistrictField_ChangeSelection(object sender, SelectionChangedEventArgs e) {
            // The first added item is the newly chosen district name; an empty name changes
            // nothing.
            String selection = e.AddedItems[0].ToString();
            if (selection.Length > 0) {
                ActiveDistrict = DistrictList.SelectDistrict(selection);
                // Any district whose internal name contains "Surinam" works above the ellipsoid;
                // all others use Mean Sea Level heights.
                UseUTMmsl = (ActiveDistrict.DistrictName.intName.Contains("Surinam")) ? false : true;
                // Both fields restart at the first datum of the new district, source first so
                // DstDatumList is refilled before InitTo.
                SrcField = InitFrom(0);
                DstField = InitTo(0);
                // Clears the destination result for the kind InitTo just set, so no result from
                // the old district stays visible.
                CleanResult();
                // Puts both new fields into their panel slots and syncs them into vdObject.
                RenderPanel();
            }
        }

        /// <summary>
        ///  OnlyDst :: only destination part.
        /// </summary>
        private void RenderPanel(bool OnlyDst = false) {
            // OnlyDst is used after a destination datum change, where the source field stays as it
            // is.
            if (!OnlyDst) {
                bp1.ReplacePanel(PanelReplaceIndex, SrcField);
            }
            // The destination field always sits in slot 1 of the output panel.
            bp3.ReplacePanel(1, DstField);
            // Re-syncs vdObject with the newly placed fields and recomputes SettingsTabToUse.
            UpdateParams();
        }

        /// <summary>
        /// Builds a new editable source field for the datum at the given index of the active
        /// district. It sets fromPoint and ActiveFeature1 from the datum's display type, loads the
        /// matching source point from vdObject and, through GetDatumList, refills DstDatumList with
        /// every other datum of the district. An unknown display type leaves fromPoint and
        /// ActiveFeature1 unchanged and the coordinate type unset.
        /// </summary>
        private Coordinator InitFrom(int index) {
            Coordinator SourceField = new Coordinator();

            string height = string.Empty;
            // The chosen datum is also the one GetDatumList excludes from the destination list.
            DatumField sdf = ActiveDistrict.DistrictDatums.ElementAt(index);

            // Display types are compared in upper case, so "utm" and "UTM" select the same branch.
            switch (ActiveDistrict.DistrictDatums.ElementAt(index).DisplayType.ToUpper()) {
                case ("GEO"):
                    SourceField.TypeOfCoordinate = CoordinateType.geo;
                    SourceField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                    SourceField.SetLonHemisphere("W");
                    SourceField.Point = vdObject.SourceGeoPointObject;
                    // Paste is offered only when a clipboard point of the same kind exists; RD and
                    // XYZ both check CBXYZPoint.
                    SourceField.SetPaste((CBGeoPoint != null) ? true : false);
                    fromPoint = ProjRef.Geo;
                    ActiveFeature1 = "geo_POINT";
                    height = " above ellipsoid";
                    break;
                case ("UTM"):
                    SourceField.TypeOfCoordinate = CoordinateType.utm;
                    SourceField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    SourceField.EnableHemisphere = false;
                    SourceField.EnableCM = false;
                    SourceField.Point = vdObject.SourceUTMPointObject;
                    SourceField.UTMHeight = vdObject.SourceUTMmsl;
                    SourceField.SetPaste((CBUTMPoint != null) ? true : false);
                    fromPoint = ProjRef.UTM;
                    ActiveFeature1 = "utm_POINT";
                    // The UTM height label follows UseUTMmsl; Geo is always ellipsoidal, and RD
                    // and XYZ are always Mean Sea Level.
                    height = (UseUTMmsl) ? " above Mean Sea Level" : " above ellipsoid";
                    break;
                case ("RD"):
                    SourceField.TypeOfCoordinate = CoordinateType.rd;
                    SourceField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    SourceField.Point = vdObject.SourceXYZPointObject;
                    SourceField.SetPaste((CBXYZPoint != null) ? true : false);
                    fromPoint = ProjRef.RD;
                    ActiveFeature1 = "rd_POINT";
                    height = " above Mean Sea Level";
                    break;
                case ("XYZ"):
                    SourceField.TypeOfCoordinate = CoordinateType.xyz;
                    SourceField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    SourceField.Point = vdObject.SourceXYZPointObject;
                    SourceField.SetPaste((CBXYZPoint != null) ? true : false);
                    fromPoint = ProjRef.XYZ;
                    ActiveFeature1 = "xyz_POINT";
                    height = " above Mean Sea Level";
                    break;
                default:
                    break;
            }
            // Settings common to every coordinate kind are applied after the switch.
            SourceField.DatumFieldVisibility = false;       //  No extra datum info needed.            
            SourceField.EnableInput = true;
            SourceField.EnableHeight = true;                //  Height is enable by default (for other modules!)
            SourceField.SetAdditionalHeightText(height);
            // The source list shows all district datums with the chosen one selected, while the
            // call also narrows DstDatumList to the rest.
            SourceField.InitDatumList(GetDatumList(ActiveDistrict.DistrictDatums, sdf), index);
            // Handlers are attached to each new field; replaced fields are simply dropped.
            SourceField.DataChanged += from_DataChanged;
            SourceField.CBpointAction += SrcField_CBPointAction;
            return SourceField;
        }

        /// <summary>
        /// Any change to the source makes the old result invalid, so the destination is cleared and
        /// redrawn; a null event is ignored.
        /// </summary>
        private void from_DataChanged(object sender, ChangedDataType e) {
            if (e != null) {
                if (e.type == ChangedDataType.cdt.datum) {
                    from_SelectedDatumChanged(e.NewListItem);
                }
                // Runs after a possible datum change so it clears the result slot of the newly
                // built destination kind.
                CleanResult();
                UpdateView(true);
            }
        }

        /// <summary>
        /// Rebuilds both fields around the newly chosen source datum because the destination list
        /// depends on it.
        /// </summary>
        private void from_SelectedDatumChanged(string newdatum) {
            int index = GetDatumIndex(ActiveDistrict.DistrictDatums, newdatum);
            SrcField = InitFrom(index);
            // The rebuilt field always offers Paste, whatever InitFrom set from the clipboard
            // points.
            SrcField.SetPaste(true);
            // The destination resets to the first datum of the refilled DstDatumList.
            DstField = InitTo(0);
            RenderPanel();
        }

        /// <summary>
        /// Read-only result field, replaced by InitTo whenever the source or destination datum or
        /// the district changes.
        /// </summary>
        private Coordinator DstField;

        /// <summary>
        /// Builds the read-only destination field for the datum at the given index of DstDatumList,
        /// which must already be filled by InitFrom. It sets toPoint and ActiveFeature2 from the
        /// datum's display type and loads the matching destination point from vdObject.
        /// </summary>
        private Coordinator InitTo(int index) {
            string height = string.Empty;
            DatumField ddf = DstDatumList.ElementAt(index);
            Coordinator DestinationField = new Coordinator();

            switch (ddf.DisplayType.ToUpper()) {
                case ("GEO"):
                    DestinationField.TypeOfCoordinate = CoordinateType.geo;
                    DestinationField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                    DestinationField.SetLonHemisphere("W");
                    DestinationField.Point = vdObject.DestinationGeoPointObject;
                    toPoint = ProjRef.Geo;
                    ActiveFeature2 = "geo_POINT";
                    height = " above ellipsoid";
                    break;
                case ("UTM"):
                    DestinationField.TypeOfCoordinate = CoordinateType.utm;
                    DestinationField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    DestinationField.EnableHemisphere = false;
                    DestinationField.EnableCM = false;
                    DestinationField.Point = vdObject.DestinationUTMPointObject;
                    DestinationField.UTMHeight = vdObject.DestinationUTMmsl;
                    toPoint = ProjRef.UTM;
                    ActiveFeature2 = "utm_POINT";
                    height = (UseUTMmsl) ? " above Mean Sea Level" : " above ellipsoid";
                    break;
                case ("RD"):
                    DestinationField.TypeOfCoordinate = CoordinateType.rd;
                    DestinationField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    DestinationField.Point = vdObject.DestinationXYZPointObject;
                    toPoint = ProjRef.RD;
                    ActiveFeature2 = "rd_POINT";
                    height = " above Mean Sea Level";
                    break;
                case ("XYZ"):
                    DestinationField.TypeOfCoordinate = CoordinateType.xyz;
                    DestinationField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                    DestinationField.Point = vdObject.DestinationXYZPointObject;
                    toPoint = ProjRef.XYZ;
                    ActiveFeature2 = "xyz_POINT";
                    height = " above Mean Sea Level";
                    break;
                default:
                    break;
            }
            DestinationField.DatumFieldVisibility = false;         //  No extra datum info needed.            
            // Results are never typed in or pasted here; they come only from NoLogCalculation or a
            // batch result.
            DestinationField.EnableInput = false;
            DestinationField.SetPaste(false);
            DestinationField.EnableHeight = true;                   //  Height is enable by default (for other modules!)
            DestinationField.SetAdditionalHeightText(height);
            // Unlike the source list, the destination list already lacks the source datum, so
            // index refers to DstDatumList.
            DestinationField.InitDatumList(FromDFtoString(DstDatumList), index);
            DestinationField.DataChanged += to_DataChanged;
            DestinationField.CBpointAction += DstField_CBPointAction;
            return DestinationField;
        }

        private void to_DataChanged(object sender, ChangedDataType e) {
            if (e != null) {
                // Only datum changes matter here; result values written into the field are not
                // treated as input.
                if (e.type == ChangedDataType.cdt.datum) {
                    to_SelectedDatumChanged(e.NewListItem);
                    CleanResult();
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// A name missing from DstDatumList gives -1, which ElementAt in InitTo does not accept.
        /// </summary>
        private void to_SelectedDatumChanged(string newdatum) {
            int index = GetDatumIndex(DstDatumList, newdatum);
            DstField = InitTo(index);
            // Only the output panel changes; the source field is kept.
            RenderPanel(true);
        }

        #region DatumLists

        /// <summary>
        ///  Get list from source of datums.
        /// </summary>
        private List<string> GetDatumList(List<DatumField> sourcelist, DatumField DFexception) {
            /*  Create destination list of datums.  */
            if (DFexception == null) {
                // With no excluded datum the whole list becomes the destination list, provided it
                // is not empty; an empty list leaves DstDatumList as it was.
                var result = from node in sourcelist
                             select node;
                if (result.Count() > 0) {
                    DstDatumList = result.ToList();
                }
            } else {
                // Datums are excluded by display name, so every datum sharing the excluded name is
                // dropped; if nothing remains, DstDatumList keeps its previous contents.
                var result = from node in sourcelist
                             where (node.DisplayName.CompareTo(DFexception.DisplayName) != 0)
                             select node;
                if (result.Count() > 0) {
                    DstDatumList = result.ToList();
                }
            }

            // The returned names are for the source field and always cover the full, unfiltered
            // list.
            return FromDFtoString(sourcelist);
        }

        /// <summary>
        ///  Get from datum field's list a pure string list.
        /// </summary>
        private List<string> FromDFtoString(List<DatumField> items) {
            // Keeps the order of the input list, so positions match the DatumField indices used by
            // InitFrom and InitTo.
            List<String> returnList = new List<String>();
            foreach (DatumField node in items) {
                returnList.Add(node.DisplayName);
            }
            return returnList;
        }

        /// <summary>
        /// Get Index if exist from List.
        /// </summary>
        private int GetDatumIndex(List<DatumField> sourcelist, String DatumDisplayName) {
            // -1 means not found, also for a null or empty name.
            int successVal = -1;
            if (!String.IsNullOrEmpty(DatumDisplayName)) {
                int index = 0;
                foreach (DatumField node in sourcelist) {
                    // The loop does not stop at a match, so with duplicate names the last matching
                    // position is returned.
                    if (node.DisplayName.CompareTo(DatumDisplayName) == 0) {
                        successVal = index;
                    }
                    index += 1;
                }
            }
            return successVal;
        }

        #endregion

        /// <summary>
        ///  Event form input field.
        /// </summary>
        private void SrcField_CBPointAction(object sender, CBAttrib e) {
            // Keeps Paste available on the source field before handling the copy/paste action.
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        ///  Event form input field.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Syncs the fields first so that the slots not replaced below keep what is on screen.
            UpdateParams(); //  Correct reading actual point.
            if (e.AddedItems.Count > 0) {
                //  PoiInput1Store - is set in methode RefreshPoiList.
                var nodeResult = KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store);
                // The POI's geometry is converted with the user settings and stored in the source
                // slot of the current source kind, whatever kind the POI itself has.
                FeatureControl featureHandler = new FeatureControl(nodeResult.FeatureGeo, UserSettings);
                // RD and XYZ share one slot; an unset fromPoint stores nothing, but the view is
                // still refreshed.
                if (fromPoint == ProjRef.Geo) {
                    vdObject.SourceGeoPointObject = featureHandler.Point();
                } else if (fromPoint == ProjRef.UTM) {
                    vdObject.SourceUTMPointObject = featureHandler.Point();
                } else if (fromPoint == ProjRef.RD || fromPoint == ProjRef.XYZ) {
                    vdObject.SourceXYZPointObject = featureHandler.Point();
                }

                UpdateView();
            }
        }

        /// <summary>
        /// Switching database reloads the POI list; PoiInput1Store then points to the new store.
        /// </summary>
        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Turns the source point into a point feature matching fromPoint. Without template an
        /// invalid point yields null; with template the feature is built from whatever vdObject
        /// holds. An unset fromPoint yields null in both modes.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false) {
            PcxFeature feature = null;
            
            // Normal mode checks validity first so callers can report "No proper input value".
            if (template != true) {
                switch (fromPoint) {
                    case ProjRef.Geo:
                        if (IsValidPoint(vdObject.SourceGeoPoint)) {
                            feature = new PcxFeature(PcxFeature.SpecialType.geo);
                            feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                        }
                        break;
                    case ProjRef.UTM:
                        if (IsValidPoint(vdObject.SourceUTMPoint)) {
                            feature = new PcxFeature(PcxFeature.SpecialType.utm);
                            double[] pu = vdObject.SourceUTMPoint;
                            // The third coordinate is replaced by the separately kept UTM height
                            // before the feature is built.
                            pu[2] = vdObject.SourceUTMmsl;
                            feature.CreatePointFeature(pu, PcxFeature.metricUnit.m, true);
                        }
                        break;
                    case ProjRef.RD:
                    case ProjRef.XYZ:
                        if (IsValidPoint(vdObject.SourceXYZPoint)) {
                            feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                            feature.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m);
                        }
                        break;
                    default:
                        break;
                }
            } else  {   //  template True
                // Template mode serves schemas and file input, where the on-screen point need not
                // be valid.
                switch (fromPoint) {
                    case ProjRef.Geo:
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                        break;
                    case ProjRef.UTM:
                        feature = new PcxFeature(PcxFeature.SpecialType.utm);
                        double[] pu = vdObject.SourceUTMPoint;
                        pu[2] = vdObject.SourceUTMmsl;
                        feature.CreatePointFeature(pu, PcxFeature.metricUnit.m, true);
                        break;
                    case ProjRef.RD:
                    case ProjRef.XYZ:
                        feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feature.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m);
                        break;
                    default:
                        break;
                }
            }
            return feature;
        }

        /// <summary>
        /// Wraps the source feature in a featureset element; it stays empty when BP1_ToFeature
        /// returns null.
        /// </summary>
        private XElement CreateFeatureSet(bool template) {
            XElement FeatureSet = new XElement("featureset");
            PcxFeature feature = BP1_ToFeature(template);
            if (feature != null) {
                FeatureSet.Add(feature.Feature());
            }
            return FeatureSet;
        }

        /// <summary>
        ///  Update destination point's geometry for selected feature.
        ///  Check actual selection of POI.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e) {
            // The result must be in vdObject because BP3_ToFeature reads the destination slots
            // from there.
            UpdateParams();
            PcxFeature destinationFeature = BP3_ToFeature();
            if (destinationFeature != null) {
                // The destination feature is saved with the destination datum into the same store
                // used for the input POI list.
                StoreFeatureToDB(destinationFeature, datumInUse(true), Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            } else {
                notify("SuriCarib Projection", " ", "No proper output value", severity.error);
            }
        }

        /// <summary>
        /// Same as storing, but updates the existing POI feature with the destination geometry.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e) {
            UpdateParams();
            PcxFeature destinationFeature = BP3_ToFeature();
            if (destinationFeature != null) {
                UpdateFeature(destinationFeature, datumInUse(true), Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            } else {
                notify("SuriCarib Projection", " ", "No proper output value", severity.error);
            }
        }

        private void DstField_CBPointAction(object sender, CBAttrib e) {
            // Copy/paste from the result field also switches Paste on for the source field.
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// Mirrors BP1_ToFeature for the destination side, always checking validity; null means no
        /// usable result.
        /// </summary>
        private PcxFeature BP3_ToFeature() {
            PcxFeature feature = null;
            switch (toPoint) {
                case ProjRef.Geo:
                    if (IsValidPoint(vdObject.DestinationGeoPoint)) {
                        feature = new PcxFeature(PcxFeature.SpecialType.geo);
                        feature.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg);
                    }
                    break;
                case ProjRef.UTM:
                    if (IsValidPoint(vdObject.DestinationUTMPoint)) {
                        feature = new PcxFeature(PcxFeature.SpecialType.utm);
                        double[] pu = vdObject.DestinationUTMPoint;
                        // The UTM feature carries DestinationUTMmsl as its third coordinate.
                        pu[2] = vdObject.DestinationUTMmsl;
                        feature.CreatePointFeature(pu, PcxFeature.metricUnit.m, true);
                    }
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    if (IsValidPoint(vdObject.DestinationXYZPoint)) {
                        feature = new PcxFeature(PcxFeature.SpecialType.xyz);
                        feature.CreatePointFeature(vdObject.DestinationXYZPoint, PcxFeature.metricUnit.m);
                    }
                    break;
                default:
                    break;
            }
            return feature;
        }

        /// <summary>
        ///  Update parameter's.
        /// </summary>
        private void UpdateParams() {
            // Sums a source part (8 for Geo, otherwise 2) and a destination part (4 for Geo,
            // otherwise 1); Geo to UTM gives 8 + 1 = 9, UTM to Geo gives 2 + 4 = 6 and Geo to Geo
            // gives 12.
            int addFrom = 2, addTo = 1;
            switch (fromPoint) {
                case ProjRef.Geo:
                    vdObject.SourceGeoPointObject = SrcField.Point;
                    // The source field's value goes into the slot chosen by fromPoint; only UTM
                    // also carries its height separately.
                    addFrom = 8;
                    break;
                case ProjRef.UTM:
                    vdObject.SourceUTMPointObject = SrcField.Point;
                    vdObject.SourceUTMmsl = SrcField.UTMHeight;
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    vdObject.SourceXYZPointObject = SrcField.Point;
                    break;
                default:
                    break;
            }

            switch (toPoint) {
                case ProjRef.Geo:
                    vdObject.DestinationGeoPointObject = DstField.Point;
                    // Destination values are read back from the field too, so results edited by
                    // the field stay in vdObject.
                    addTo = 4;
                    break;
                case ProjRef.UTM:
                    vdObject.DestinationUTMPointObject = DstField.Point;
                    vdObject.DestinationUTMmsl = DstField.UTMHeight;
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    vdObject.DestinationXYZPointObject = DstField.Point;
                    break;
                default:
                    break;
            }
            // The settings tab number depends only on the two coordinate kinds, not on the
            // district.
            SettingsTabToUse = addFrom + addTo;
        }

        /// <summary>
        ///  Update view based on actual VD.
        /// </summary>
        private void UpdateView(bool dstOnly = false) {
            // dstOnly skips the source field so the user's input is not overwritten after a
            // compute or a clean.
            if (!dstOnly) {
                switch (fromPoint) {
                    case ProjRef.UTM:
                        SrcField.Point = vdObject.SourceUTMPointObject;
                        SrcField.UTMHeight = vdObject.SourceUTMmsl;
                        break;
                    case ProjRef.RD:
                    case ProjRef.XYZ:
                        SrcField.Point = vdObject.SourceXYZPointObject;
                        break;
                    case ProjRef.Geo:
                        SrcField.Point = vdObject.SourceGeoPointObject;
                        break;
                    default:
                        break;
                }
            }
            // The destination field is always refreshed from the slot of the current toPoint.
            switch (toPoint) {
                case ProjRef.Geo:
                    DstField.Point = vdObject.DestinationGeoPointObject;
                    break;
                case ProjRef.UTM:
                    DstField.Point = vdObject.DestinationUTMPointObject;
                    DstField.UTMHeight = vdObject.DestinationUTMmsl;
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    DstField.Point = vdObject.DestinationXYZPointObject;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Create array for source projection. UTM always in meters above Mean Sea Level.
        /// </summary>
        private double[] GetSourcePoint() {
            // For an unset fromPoint an array of three zeros is returned.
            double[] point = new double[3];
            switch (fromPoint) {
                case ProjRef.Geo:
                    point = vdObject.SourceGeoPoint;
                    break;
                case ProjRef.UTM:
                    point = vdObject.SourceUTMPoint;
                    point[2] = vdObject.SourceUTMmsl;

                    // In ellipsoid mode an easting below 500000 gets 500000 added: 12345.6 becomes
                    // 512345.6, while 512345.6 is left as it is.
                    if (UseUTMmsl == false){
                        // The test is strict, so an easting of exactly 500000 is not shifted.
                        if (point[0] < 500000) {
                            point[0] = point[0] + 500000;
                        }
                    }
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    point = vdObject.SourceXYZPoint;
                    break;
                default:
                    break;
            }
            return point;
        }

        /// <summary>
        ///  Set destination projection. Above ellipsoid always set for UTM in meters.
        /// </summary>
        private void SetDestinationPoint(double[] point) {
            // Stores a computed point into the destination slot of toPoint; SetBatchResult and
            // NoLogCalculation both call it.
            switch (toPoint) {
                case ProjRef.Geo:
                    vdObject.DestinationGeoPoint = point;
                    break;
                case ProjRef.UTM:
                    // The reverse of the GetSourcePoint shift: in ellipsoid mode 512345.6 becomes
                    // 12345.6, and exactly 500000 stays.
                    if (UseUTMmsl == false){
                        if (point[0] > 500000) {
                            point[0] = point[0] - 500000;
                        }
                    }
                    vdObject.DestinationUTMPoint = point;
                    // The UTM height is taken from the third coordinate of the result.
                    vdObject.DestinationUTMmsl = point[2];
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    vdObject.DestinationXYZPoint = point;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  Fill array with PCTrans and Proj4 projections.
        /// </summary>
        private List<string> GetCRSAction(ProjRef aPoint, Boolean FromPoint) {
            // Builds the list passed to CRSPCTrans as datum id, projection code and then "name,
            // value" parameters. Geo gives two entries, UTM gives eight, and RD/XYZ gives eight
            // with a district-specific projection code. An unresolved datum gives an empty list,
            // which NoLogCalculation treats as failure.
            List<string> crsAction = new List<string>();

            string datumid = String.Empty;
            switch (aPoint) {
                case ProjRef.Geo:
                    if (FromPoint == true) {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.SourceGeoDatum);
                    } else {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.DestinationGeoDatum);
                    }
                    // An empty id from CheckDatumID means the datum does not belong to the active
                    // district.
                    if (datumid.Length > 0) {
                        crsAction.Add(datumid);
                        crsAction.Add("longlat");
                    }
                    break;
                case ProjRef.UTM:
                    if (FromPoint == true) {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.SourceUTMDatum);
                    } else {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.DestinationUTMDatum);
                    }
                    if (datumid.Length > 0) {
                        crsAction.Add(datumid);
                        crsAction.Add("tmerc");
                        // The six Proj4 parameters come from the district, e.g. "lon_0, -69.0" and
                        // "k, 0.9996" for Aruba.
                        crsAction.AddRange(paramsFromDistrict_sa(ActiveDistrict.DistrictName.intName));
                    }
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    if (FromPoint == true) {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.SourceXYZDatum);
                    } else {
                        datumid = ActiveDistrict.CheckDatumID(vdObject.DestinationXYZDatum);
                    }
                    if (datumid.Length > 0) {
                        crsAction.Add(datumid);
                        // For a district without a code in projectionFromDistrict this entry is an
                        // empty string.
                        crsAction.Add(projectionFromDistrict(ActiveDistrict.DistrictName.intName));
                        crsAction.AddRange(paramsFromDistrict_sa(ActiveDistrict.DistrictName.intName));
                    }
                    break;
                default:
                    break;
            }
            return crsAction;
        }

        /// <summary>
        ///  Get projection string for Proj4.
        /// </summary>
        private string projectionFromDistrict(string districtName) {
            // Maps a district's internal name to the projection code used for RD/XYZ.
            var result = String.Empty;

            // Matching is case-insensitive; "SABA" and "SABA 1:2000" are distinct keys.
            switch (districtName.ToUpper()) {
                case "ARUBA":
                result = "arubalr";
                    break;
                case "CURACAO":
                    result = "curacaolr";
                    break;
                case "BONAIRE":
                    result = "bonairelr";
                    break;
                case "SABA":
                    result = "sabalr";
                    break;
                case "SABA 1:2000":
                    result = "saba2000lr";
                    break;
                case "ST. EUSTATIUS":
                    result = "steustatiuslr";
                    break;
                case "ST. MAARTEN":
                    result = "stmaartenlr";
                    break;
                case "SURINAM":
                    result = "tmerc";
                    break;
                // Any other name gives an empty string.
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Set parameter for district.
        /// </summary>
        private string[] SetParameters(string districtName) {
            // Defaults are a transverse Mercator with central meridian -63, false easting 500000
            // and scale 0.9996; districts not listed below keep all of them.
            string lat0 = "0.0", long0 = "-63.0", x0 = "500000.0", y0 = "0.0", k0 = "0.9996";

            // Aruba, Curacao and Bonaire move only the meridian to -69; Surinam uses -55.683333333
            // with scale 0.9999.
            switch (districtName.ToUpper()) {
                case "ARUBA":
                    long0 = "-69.0";
                    break;
                case "CURACAO":
                    long0 = "-69.0";
                    break;
                case "BONAIRE":
                    long0 = "-69.0";
                    break;
                case "SURINAM":
                    long0 = "-55.683333333";
                    k0 = "0.9999";
                    break;
                default:
                    break;
            }
            // Always five strings in the order lat_0, lon_0, x_0, y_0, k, which both parameter
            // builders index by position.
            return new string[] { lat0, long0, x0, y0, k0 };
        }

        /// <summary>
        ///  Get CRS parameters.
        /// </summary>
        private XElement paramsFromDistrict(string districtName) {
            string[] parameters = SetParameters(districtName);
            XElement parms = new XElement("Proj4params");
            // SetParameters always returns five entries, so all elements are added.
            if (parameters.Length == 5) {
                XElement latitude = new XElement("lat_0", new XAttribute("name", "Central parallel"), parameters[0]);
                parms.Add(latitude);
                XElement longitude = new XElement("lon_0", new XAttribute("name", "Central meridian"), parameters[1]);
                parms.Add(longitude);
                XElement x0 = new XElement("x_0", new XAttribute("name", "False Easting"), parameters[2]);
                parms.Add(x0);
                XElement y0 = new XElement("y_0", new XAttribute("name", "False Northing"), parameters[3]);
                parms.Add(y0);
                XElement k0 = new XElement("k", new XAttribute("name", "Scale factor"), parameters[4]);
                parms.Add(k0);
                // Units are fixed to metres for every district.
                XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
                parms.Add(units);
            }
            return parms;
        }

        /// <summary>
        /// Parameter type for string based operations in c#.
        /// </summary>
        private string[] paramsFromDistrict_sa(string districtName) {
            // Six "name, value" strings; for Surinam the second is "lon_0, -55.683333333".
            string[] list = new string[6];
            string[] projpar = SetParameters(districtName);
            // Always true with the five values SetParameters returns, so no slot stays null.
            if (projpar.Length == 5) {
                list[0] = String.Format("lat_0, {0}", projpar[0]);
                list[1] = String.Format("lon_0, {0}", projpar[1]);
                list[2] = String.Format("x_0, {0}", projpar[2]);
                list[3] = String.Format("y_0, {0}", projpar[3]);
                list[4] = String.Format("k, {0}", projpar[4]);
                list[5] = "units, m";
            }
            return list;
        }

        /// <summary>
        /// Clean Point data. For XYZ System : DestinationXYZPointClean.
        /// </summary>
        private void CleanResult() {
            // Clears only the destination slot of the current toPoint; slots of other kinds keep
            // old results.
            switch (toPoint) {
                case ProjRef.Geo:
                    vdObject.DestinationGeoPointClean();
                    break;
                case ProjRef.UTM:
                    vdObject.DestinationUTMPointClean();
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    vdObject.DestinationXYZPointClean();
                    break;
                default:
                    break;
            }          
        }

        /// <summary>
        ///  @PCX Start Calc event. Event from MainWindow.
        /// </summary>
        private void VV_SurinamCaribbean_StartCompute(object sender, EventArgs e) {
            // Fields are synced and the old result cleared before either compute path runs.
            UpdateParams();
            CleanResult();
            Wait(true);
            // The batch path is taken when calculations are logged, input comes from a file or
            // POIs are exported; otherwise a single local transformation runs.
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi) {
                // The POI export selection is prepared before the batch content is built.
                if (ExportPoi) { CreateExportPoiSelection(); }
                XElement content = CreateBatchContent();
                if (content.HasElements) {
                    ViewDataObject = vdObject;
                    InvokeBatch(content, UserSettings.IO_format);
                } else { notifyStartBatchError(); }
            } else { NoLogCalculation(); }
            // The file input choice is reset after every compute, whichever path ran.
            SrcPanel.ResetFileInputSelection();
            Wait(false);
        }

        /// <summary>
        /// No logging of calculation, default values are locally set. In Batch mode, other search source's are there.
        /// </summary>
        private void NoLogCalculation() {
            // Stays false unless both CRS strings are built and a result is stored, which triggers
            // the error notification.
            bool successVal = false;
            //  Processing a single transformation.
            double[] typePoint = GetSourcePoint();
            // Only a valid source point is transformed.
            if (IsValidPoint(typePoint)) {
                // Both lists come from GetCRSAction; an empty list means the datum was not found
                // in the district.
                List<String> fromCrs = GetCRSAction(fromPoint, true);      //  {'id_datum', 'code'}
                List<String> toCrs = GetCRSAction(toPoint, false);         //  {'id_datum', 'code'}

                int fromParams = fromCrs.Count;
                int toParams = toCrs.Count;
                // Requires a resolved datum on both sides.
                if (fromParams > 0 && toParams > 0) {
                    TransformationParameters.TransformationParameters transToCrs = new TransformationParameters.TransformationParameters();
                    string[] NameValue = new string[0];
                    // Entries beyond the first two are the "name, value" parameter strings; Geo
                    // lists have none.
                    if (fromParams > 2) {
                        NameValue = fromCrs.GetRange(2, fromParams - 2).ToArray();
                    }
                    // CRSPCTrans combines datum id, projection code and parameters into one CRS
                    // string; a null result for either side skips the transformation.
                    string fromCRS = transToCrs.CRSPCTrans(fromCrs[0], fromCrs[1], NameValue);

                    NameValue = new string[0];
                    if (toParams > 2) {
                        NameValue = toCrs.GetRange(2, toParams - 2).ToArray();
                    }
                    string ToCRS = transToCrs.CRSPCTrans(toCrs[0], toCrs[1], NameValue);

                    if (fromCRS != null && ToCRS != null) {
                        double[] resultTo = null;
                        // Mean Sea Level mode uses the Antilles transform, which also gets the
                        // district's internal name; ellipsoid mode uses Proj4Transformation.
                        if (UseUTMmsl == true) {
                            resultTo = new Antilles().Transform(fromCRS, typePoint, ToCRS, ActiveDistrict.DistrictName.intName);
                        } else {
                            resultTo = new Proj4Transformation().Transform(fromCRS, typePoint, ToCRS);
                        }
                        // The result goes through SetDestinationPoint, which undoes the UTM
                        // easting shift in ellipsoid mode.
                        SetDestinationPoint(resultTo);
                        successVal = true;
                    }
                }
            }

            // Only the destination field is refreshed so the input stays as entered.
            if (successVal) {
                UpdateView(true);
            } else {
                notify(Module.Name + " Projection", " ", "No proper input value", severity.error);
            } 
        }

        /// <summary>
        ///  For CreateCSV/CreateXML. Create batch content. BatchStorage is set.
        /// </summary>
        /// <param name="FilesToCreate">0: starting new calculation.</param>
        private XElement CreateBatchContent(int FilesToCreate = 0) {
            // Target type and unit default to Geo degrees and are overwritten by Featuring from
            // the destination kind.
            PcxFeature.SpecialType tgtType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit tgtUnit = PcxFeature.metricUnit.deg;

            bool CrsOk = false;
            List<PcxFeature> crFeatures = new List<PcxFeature>();
            // With file input the feature set is built in template mode, so it exists even when
            // the on-screen point is invalid.
            XElement FeatureSet = CreateFeatureSet(IsInputWithFile());
            if (FeatureSet.HasElements) {
                //  PcxFeature from_Point / PcxFeature to_Point
                crFeatures = Featuring(out tgtType, out tgtUnit);
                // Both source and destination CRS features must be built.
                if (crFeatures.Count == 2 && crFeatures[0] != null && crFeatures[1] != null) {
                    CrsOk = true;
                }
            }

            // The flags tell the batch engine which files to create, the module id, the district
            // and the target type and unit.
            if (CrsOk) {
                //  Optional data in the file
                 XElement flags = new XElement("batchflags");
                // FilesToCreate is 0 for a normal compute and another value when CreateBatchFiles
                // requests files.
                flags.Add(new XElement("createFiles", FilesToCreate));
                flags.Add(new XElement("trxCode", Module.Id));
                flags.Add(new XElement("trxIsland", ActiveDistrict.DistrictName.intName));
                flags.Add(new XElement("targetType", tgtType));
                flags.Add(new XElement("targetUnit", tgtUnit));
                //  Step data & batch content
                XElement lStep = CreateStep(crFeatures.ElementAt(0), crFeatures.ElementAt(1), FeatureSet, FilesToCreate);
                // SetBatchInput wraps the step and flags under the module name.
                return SetBatchInput(lStep, null, flags, Module.Name);
            }
            // Without a usable CRS pair the bare feature set is returned; it is empty when no
            // source feature was built.
            return FeatureSet;
        }

        /// <summary>
        /// Builds CRS features for source and destination from the current datums and district,
        /// returning them in that order, either possibly null. The out values describe the
        /// destination and keep the Geo/degree defaults when its datum is unresolved.
        /// </summary>
        private List<PcxFeature> Featuring(out PcxFeature.SpecialType tgtType, out PcxFeature.metricUnit tgtUnit) {
            tgtType = PcxFeature.SpecialType.geo;
            tgtUnit = PcxFeature.metricUnit.deg;   //  default
            PcxFeature from_Feature = null;
            PcxFeature to_Feature = null;

            // Every source CRS feature is created with SpecialType.geo; only the projection name
            // and Proj4 parameters differ per kind.
            switch (fromPoint) {
                case ProjRef.Geo:
                    string fromDatum = ActiveDistrict.CheckDatumID(vdObject.SourceGeoDatum);
                    if (fromDatum.Length > 0) {
                        // The datum id is turned into a datum string by the datum repository for
                        // the CRS definition.
                        from_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        from_Feature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(fromDatum), "PCTrans");
                    }
                    break;
                case ProjRef.UTM:
                    string utmDatum = ActiveDistrict.CheckDatumID(vdObject.SourceUTMDatum);
                    if (utmDatum.Length > 0) {
                        from_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        from_Feature.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(utmDatum), "PCTrans");
                        from_Feature.AddProj4ParamsToCRS(paramsFromDistrict(ActiveDistrict.DistrictName.intName));
                    }
                    break;
                case ProjRef.RD:
                case ProjRef.XYZ:
                    string xyzDatum = ActiveDistrict.CheckDatumID(vdObject.SourceXYZDatum);
                    if (xyzDatum.Length > 0) {
                        from_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        // The projection code comes from projectionFromDistrict, empty for
                        // districts it does not list, and the district's Proj4 parameters are
                        // added as for UTM.
                        string xyzUtm = projectionFromDistrict(ActiveDistrict.DistrictName.intName);
                        from_Feature.CreateCoordinateReferenceSystem(xyzUtm, cdRepository.GetDatumString(xyzDatum), "PCTrans");
                        from_Feature.AddProj4ParamsToCRS(paramsFromDistrict(ActiveDistrict.DistrictName.intName));
                    }
                    break;
                default:
                    break;
            }

            // The destination side also fixes the target type and unit reported in the batch
            // flags.
            switch (toPoint) {
                case ProjRef.Geo:
                    string toDatumGeo = ActiveDistrict.CheckDatumID(vdObject.DestinationGeoDatum);
                    if (toDatumGeo.Length > 0) {
                        to_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        to_Feature.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(toDatumGeo), "PCTrans");
                        // Geo targets are in degrees; UTM and RD/XYZ targets are in metres.
                        tgtType = PcxFeature.SpecialType.geo;
                        tgtUnit = PcxFeature.metricUnit.deg;
                    }
                    break;
                case ProjRef.UTM:
                    string toDatumUtm = ActiveDistrict.CheckDatumID(vdObject.DestinationUTMDatum);
                    if (toDatumUtm.Length > 0) {
                        to_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        to_Feature.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(toDatumUtm), "PCTrans");
                        to_Feature.AddProj4ParamsToCRS(paramsFromDistrict(ActiveDistrict.DistrictName.intName));
                        tgtType = PcxFeature.SpecialType.utm;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }
                    break;   
                case ProjRef.RD:
                case ProjRef.XYZ:
                    string toDatum = ActiveDistrict.CheckDatumID(vdObject.DestinationXYZDatum);
                    if (toDatum.Length > 0) {
                        string utm = projectionFromDistrict(ActiveDistrict.DistrictName.intName);
                        to_Feature = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.geo);
                        to_Feature.CreateCoordinateReferenceSystem(utm, cdRepository.GetDatumString(toDatum), "PCTrans");
                        to_Feature.AddProj4ParamsToCRS(paramsFromDistrict(ActiveDistrict.DistrictName.intName));
                        tgtType = PcxFeature.SpecialType.xyz;
                        tgtUnit = PcxFeature.metricUnit.m;
                    }
                    break;
                default:
                    break;
            }

            // Always two entries; CreateBatchContent rejects the pair if either is null.
            return new List<PcxFeature>() { from_Feature, to_Feature };
        }
    }
}
