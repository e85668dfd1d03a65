/*
 * Converts a single point between geographic coordinates and transverse Mercator (tmerc) grid
 * coordinates, in the direction given by the module acronym "GeoToGK" or "GKToGeo". It builds
 * three panels: the source input with its POI list, a zone/central-meridian panel, and a read-only
 * result. The vdGKprojection object holds the shared state: UpdateParams copies the controls into
 * it before any computation, store or batch, and UpdateView copies it back afterwards. A compute
 * request is either done directly in NoLogCalculation or turned into batch XML by
 * CreateBatchContent; a batch answer comes back through SetBatchResult. When the grid-side datum
 * is BETA2007, both paths add an extra leg through ETRS89 and a DHDN geographic system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Xml.Linq;

using PCXFeature;
using PCXModules.ModuleData;
using PCXUserControls;
using GeneralUserControls.NotificationCentre;

namespace PCXModules.ModuleView
{
    public partial class VV_GKprojection : BaseScreen
    {
        /// <summary>
        /// The three panels are built in InitializeScreen, handed to the base screen through
        /// AddPanel1Control to AddPanel3Control, and rendered only once the control has loaded.
        /// </summary>
        BasePanel1 bp1;                 // persoonlijke PCXUserControls.BasePanel;
        BasePanel2 bp2;                 // persoonlijke PCXUserControls.BasePanel;
        BasePanel3 bp3;                 // persoonlijke PCXUserControls.BasePanel;

        /// <summary>
        /// Source side: SrcField is a geographic field for GeoToGK and a grid field in Gauss-Kruger
        /// mode for GKToGeo; PoiPanel is shown only when at least one POI database name exists.
        /// </summary>
        MenuPanel SrcPanel;
        KnownPLCPanel PoiPanel;
        Coordinator SrcField;
        ZoneCMPanel ZoneCMParameters;

        /// <summary>
        /// Destination side: DstField never accepts typed input. McSfPanel shows the convergence
        /// (Mc) and scale factor (Sf) and is placed next to whichever field holds the grid
        /// coordinate: bp3 for GeoToGK, bp1 for GKToGeo.
        /// </summary>
        MenuPanel DstPanel;
        Coordinator DstField;
        MCSFpanel McSfPanel;

        /// <summary>
        /// Shared model for both directions; every handler reads and writes points, datums, zone
        /// info and McSf values here rather than in the controls.
        /// </summary>
        vdGKprojection vdObject;

        /// <summary>
        /// Set to 1 by bp1_ChangeDatum and to 2 by bp3_ChangeDatum; SetDatum sends the new datum to
        /// the source field only for 1, so the initial 0 routes to the destination.
        /// </summary>
        int SetDatumForPanelX;
        PCXLibrary.module Module;
        /// <summary>
        /// Holds the acronym found for the module id, and every branch in this class compares it
        /// with "GeoToGK" or "GKToGeo".
        /// </summary>
        String ActionIs;

        /// <summary>
        /// Raised after SetDatumForPanelX has been set, so a later SetDatum call lands on the field
        /// that asked for the datum.
        /// </summary>
        public event EventHandler ChangeDatum;

        #region ---------- Init ----------
        /// <summary>
        /// Stores the injected services and resolves ActionIs before InitializeScreen runs, because
        /// every panel choice in InitializeScreen depends on that value.
        /// </summary>
        public VV_GKprojection(vdGKprojection VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl, PCXLibrary.Defaults userPrefs, PCXLibrary.DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint, UTMCoordinate CBXYZPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB   = PoiDBs;
            Module       = moduleInfo;
            // When the id has no acronym, ActionIs stays null.
            Module.Acronyms.TryGetValue(Module.Id, out ActionIs);
            InitializeScreen(CBGeoPoint, CBXYZPoint);
            this.Loaded += new RoutedEventHandler(VV_GKprojection_Loaded);
        }

        /// <summary>
        /// A clipboard point always goes into the source field, whichever direction is active.
        /// </summary>
        public override void SetPointFromClipBoard(Object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }

        /// <summary>
        /// Wraps the datum id in the same ChangedDataType a user edit would produce, so clearing
        /// the result and refreshing the view run exactly as they do for manual changes.
        /// </summary>
        public override void SetDatum(String datumID)
        {
            GeneralControls.ChangedDataType cdt = new GeneralControls.ChangedDataType();
            cdt.type = GeneralControls.ChangedDataType.cdt.datum;
            cdt.NewListItem = datumID;
            if (SetDatumForPanelX == 1)
                SrcField_DataChanged(this, cdt);
            else
                DstField_DataChanged(this, cdt);
        }

        /// <summary>
        /// The changed flag is not used; the list is rebuilt for the named database every time.
        /// </summary>
        public override void RefreshPOIList(String DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// A batch answer has three outcomes. An error is shown as an error notification. A feature
        /// result with a single feature is copied into the destination point and displayed. Any
        /// other feature result only reports completion, and a non-feature result reports the batch
        /// or feature file that was created. A parse exception is reported too.
        /// </summary>
        public override void SetBatchResult(String batchResult)
        {
            try
            {
                PCXModules.ModuleView.batchResult BR = new PCXModules.ModuleView.batchResult(batchResult);
                if (!BR.IsError())
                {
                    if (BR.IsFeature())
                    {
                        String msg = String.Empty;
                        // Only the single-feature case writes coordinates back into the screen;
                        // for several features the results stay in the batch output.
                        if (BR.HasOneFeature())
                        {                        
                            foreach (XElement FS in BR.featureSet())
                            {
                                // The counter restarts for each featureset, so only the first
                                // feature of a set is used; with several sets, the first feature
                                // of the last set overwrites the earlier ones.
                                int counter = 0;
                                foreach (XElement FF in FS.Elements("feature"))
                                {
                                    if (counter == 0)
                                    {
                                        FeatureXML.Entiteiten.Point FP = new FeatureXML.Entiteiten.Point(BR.pointA(FF), BR.special(FF));
                                        Double[] Coordinates = FP.PointInArray();

                                        // The destination array written here depends on direction:
                                        // geographic for GKToGeo, grid for GeoToGK.
                                        if (ActionIs.Equals("GKToGeo"))
                                        {
                                            vdObject.DestinationGeoPoint = Coordinates;
                                        }
                                        else
                                        {
                                            vdObject.DestinationXYZPoint = Coordinates;
                                        }
                                        counter++;
                                    }
                                }
                            }
                            msg = "Action Logged in session file.";
                        }
                        else
                            msg = "Batch process done.";

                        // Passing true refreshes only the destination field and McSf values,
                        // leaving the source input and zone panel as the user left them.
                        UpdateView(true);
                        notify("Batch", "", msg, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // Both checks run independently, so one answer can produce two
                        // notifications.
                        if (BR.IsBatchFile())
                            notify("Batch", BR.BatchFile(), "create file", NotificationDisplay.severity.information);

                        if (BR.IsFeatureFile())
                            notify("Batch", BR.FeatureFile(), "create file", NotificationDisplay.severity.information);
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
        /// Synchronises the controls into vdObject before exposing it, so the caller sees the
        /// values currently on screen.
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
        /// template is forwarded to BP1_ToFeature; with true, a feature is built even when the
        /// source point is not valid.
        /// </summary>
        public override void GetModuleInputSchema(Boolean template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate is recorded in the batch flags. A result with no elements means the source
        /// point gave no feature, and that is reported as an error instead of being batched.
        /// </summary>
        public override void CreateBatchFiles(Int32 FilesToCreate)
        {
            UpdateParams();
            XElement BatchContent = CreateBatchContent(FilesToCreate);
            if (BatchContent.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(BatchContent, UserSettings.IO_format);
            }
            else
                notifyStartBatchError();
        }
        #endregion

        #region ---------- Engine ----------
        /// <summary>
        /// Panels are rendered after Loaded. bp1 and bp3 receive the current input and output file
        /// settings; bp2 needs neither.
        /// </summary>
        void VV_GKprojection_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel( FileWithInputData, FileForOutputData );
            bp2.RenderPanel();
            bp3.RenderPanel( FileWithInputData, FileForOutputData );
        }
        #endregion
        #region ---------- Local Methods ----------
        /// <summary>
        /// Builds the three panels for the active direction, fills them from vdObject, and only
        /// then wires the DataChanged and StartCompute handlers. File input and output start out as
        /// null.
        /// </summary>
        void InitializeScreen(GeoCoordinate CBGeoPoint, UTMCoordinate CBXYZPoint)
        {
            FileWithInputData  = null;
            FileForOutputData  = null;

            #region ---------- BasePanel1 ----------
            ActionHeader = Module.Name;
            // Decides whether the POI list panel is added to bp1 and, together with the store
            // permission, which POI menu items the menu panels offer.
            bool POIavailable   = KnownPOIDB.DBNames().Count() > 0;
            bool AllowToStorePOI= KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel           = new MenuPanel( POIavailable, AllowToStorePOI );
            SrcPanel.SetDefaultBP1();

            // -1 stands for "no batch data"; otherwise the type number from BatchData is passed on
            // to the read-file menu entry.
            int fileType = -1;
            if (BatchData != null)
                fileType = BatchData.GetTypeNr();

            SrcPanel.AddReadFile(fileType, 3);
            SrcPanel.FilterPOI      += new EventHandler(SrcPanel_FilterPOI);                // filter the known POIs on basis of the compatibility to the selected module.
            SrcPanel.UpdatePOI      += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI       += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile   += new EventHandler(SetInputFlatFile);
            SrcPanel.ReadXmlFile    += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler
                                        <System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi  +=  new EventHandler
                                        <System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);

            // The convergence/scale panel shows values with accuracy "6".
            McSfPanel       = new MCSFpanel();
            McSfPanel.SetAccuracy("6");
            PCXLibrary.Repository repo = cdRepository.getUserRepos();
            // GeoToGK: the source is a geographic field whose datum can be changed through
            // getNewDatum. The destination is a Gauss-Kruger grid field whose datum list is hidden
            // and read-only, starts at index 0 of the user repository names, and sets
            // DestinationXYZDatum from that first entry.
            if (ActionIs.Equals("GeoToGK"))
            {
                // The user's default source datum is used only when vdObject has none yet, so a
                // datum already in the view data is kept.
                if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))
                    vdObject.SourceGeoDatum = UserSettings.SrcDatum;

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetPaste(CBGeoPoint == null ? false : true);
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBGeoPointAction);
                SrcField.getNewDatum += new EventHandler(bp1_ChangeDatum);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                DstField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstField.EnableHeight = false;
                DstField.EnableInput = false;
                DstField.SetGausKrugerMode();
                DstField.DatumFieldReadonly = true;
                DstField.DatumFieldVisibility = false;
                DstField.InitDatumList(repo.DatumDisplayNames(false), 0);
                vdObject.DestinationXYZDatum = DstField.GetSelectedDatum();
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBXYZpointAction);

                SettingsTabToUse = 9;               // Indicate which Extra Settings Tab will be filled
            }
            else if (ActionIs.Equals("GKToGeo"))
            {
                // The default destination datum applies only when vdObject carries none.
                if (String.IsNullOrEmpty(vdObject.DestinationGeoDatum))
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;

                SrcField = new Coordinator();
                SrcField.TypeOfCoordinate = PCXLibrary.CoordinateType.utm;
                SrcField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SrcField.EnableHeight = false;
                SrcField.EnableInput = true;
                SrcField.SetGausKrugerMode();
                SrcField.DatumFieldVisibility = false;
                SrcField.SetPaste(CBXYZPoint == null ? false : true);
                SrcField.InitDatumList(repo.DatumDisplayNames(false), 0);
                vdObject.SourceXYZDatum = SrcField.GetSelectedDatum();
                SrcField.DatumFieldReadonly = true;
                SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcField_CBXYZpointAction);

                DstField = new Coordinator();
                DstField.TypeOfCoordinate = PCXLibrary.CoordinateType.geo;
                DstField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstField.EnableHeight = false;
                DstField.EnableInput = false;
                DstField.SetPaste(false);
                DstField.CBpointAction += new EventHandler<CBAttrib>(DstField_CBGeoPointAction);
                DstField.getNewDatum += new EventHandler(bp3_ChangeDatum);

                SettingsTabToUse = 6;               // Indicate which Extra Settings Tab will be filled
            }

            // bp1 holds the menu, then the optional POI list, then the source field; for GKToGeo
            // the McSf panel is appended after the grid source field.
            bp1         = new BasePanel1( SrcPanel );
            if (POIavailable)
                bp1.AddPanelElement( PoiPanel );
            bp1.AddPanelElement( SrcField );
            if (ActionIs.Equals("GKToGeo"))
                bp1.AddPanelElement( McSfPanel );
            #endregion

            #region ---------- BasePanel2 ----------
            // The zone panel offers zones 1 to 5. Its zone selection and its "zone in Rechtswert"
            // check box both lead to SetZone, which rewrites the easting of the grid point.
            ZoneCMParameters = new ZoneCMPanel(true);
            ZoneCMParameters.ZoneList(1, 5);        // 01 to 05
            ZoneCMParameters.ZoneChanged += new EventHandler<ZoneInfo>(ZoneCMParameters_ZoneChanged);
            ZoneCMParameters.ZoneInRechtsWertChanged += new EventHandler(ZIRChanged);
           
            bp2 = new BasePanel2(null);
            bp2.AddPanelElement(ZoneCMParameters);
            #endregion

            #region ---------- BasePanel3 ----------
            // The destination menu offers database update and store, a file output entry that
            // reflects whether batch data has an output file, and a POI export file.
            DstPanel = new MenuPanel(POIavailable, AllowToStorePOI);
            DstPanel.AddUpdateDB();                             // ... per definition, the source point drives the source DB
            DstPanel.AddStoreDB();                              // ... per definition, the source point drives the source DB
            bool BatchOutputFile = BatchData == null ? false : BatchData.HasOutputfile();
            DstPanel.AddStoreFile(BatchOutputFile);

            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI  += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);

            bp3         = new BasePanel3( DstPanel );
            bp3.AddPanelElement( DstField );
            // For GeoToGK the McSf panel follows the grid destination field in bp3.
            if (ActionIs.Equals("GeoToGK"))
                bp3.AddPanelElement(McSfPanel);
            #endregion

            RefreshPoiList(KnownPOIDB.activeStore);                    // So that everywhere we have the same selection.
            UpdateView(false);                                          //   As from here a selected POI may update the screen.
            
            // These handlers are attached after the initial RefreshPoiList and UpdateView, so
            // change events raised while the fields are first filled are not handled.
            SrcField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(SrcField_DataChanged);
            DstField.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(DstField_DataChanged);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            // StartCompute drives VV_GKprojection_StartCompute, which picks between the direct
            // calculation and the batch path.
            StartCompute += new EventHandler(VV_GKprojection_StartCompute);
        }

        /// <summary>
        /// The zone arrives as text and is converted with Convert.ToInt32, which throws on
        /// non-numeric text. The old result is cleared before the easting is rewritten for the new
        /// zone.
        /// </summary>
        void ZoneCMParameters_ZoneChanged(object sender, ZoneInfo e)
        {
            String zone = e.zn;
            vdObject.zoneCMInfo.ZoneNumber = Convert.ToInt32(zone);
            CleanResult();
            SetZone();
        } 
        
        /// <summary>
        /// Rewrites element 0 (easting) of the grid point, the destination for GeoToGK and the
        /// source for GKToGeo, so that its millions digit matches the zone setting. The leading
        /// character is dropped when the easting exceeds 1000000, and the zone times 1000000 is
        /// added back only when the Rechtswert flag is set. Example, flag on, zone 4: 3500000.25
        /// becomes "500000.25" and then 4500000.25. With the flag off the same value becomes
        /// 500000.25. A value of 500000 with the flag on becomes 4500000, because nothing is
        /// removed first.
        /// </summary>
        void SetZone()
        {
            if (vdObject.zoneCMInfo.ZoneInRechtswert)
            {
                if (ActionIs.Equals("GeoToGK"))
                {
                    double[] pt = vdObject.DestinationXYZPoint;
                    String rw = pt[0].ToString(CultureInfo.InvariantCulture);
                    if (pt[0] > 1000000) rw = rw.Remove(0, 1);
                    pt[0] = Convert.ToDouble(rw, CultureInfo.InvariantCulture) + Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture) * 1000000;
                    vdObject.DestinationXYZPoint = pt;
                }
                else
                {
                    double[] pt = vdObject.SourceXYZPoint;
                    String rw = pt[0].ToString(CultureInfo.InvariantCulture);
                    if (pt[0] > 1000000) rw = rw.Remove(0, 1);
                    pt[0] = Convert.ToDouble(rw, CultureInfo.InvariantCulture) + Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture)*1000000;
                    vdObject.SourceXYZPoint = pt;
                }
            }
            else
            {
                // Flag off: only the zone digit is removed, and the remaining easting is left as
                // it is.
                if (ActionIs.Equals("GeoToGK"))
                {
                    double[] pt = vdObject.DestinationXYZPoint;
                    String rw = pt[0].ToString(CultureInfo.InvariantCulture);
                    if (pt[0] > 1000000) rw = rw.Remove(0, 1);
                    pt[0] = Convert.ToDouble(rw, CultureInfo.InvariantCulture);
                    vdObject.DestinationXYZPoint = pt;
                }
                else
                {
                    double[] pt = vdObject.SourceXYZPoint;
                    String rw = pt[0].ToString(CultureInfo.InvariantCulture);
                    if (pt[0] > 1000000) rw = rw.Remove(0, 1);
                    pt[0] = Convert.ToDouble(rw, CultureInfo.InvariantCulture);
                    vdObject.SourceXYZPoint = pt;
                }
            }
            // A full refresh, because the source point and the zone panel may both have changed.
            UpdateView(false);
        }        
        
        /// <summary>
        /// The sender is taken to be the Rechtswert check box; an unchecked or indeterminate (null)
        /// state both clear the flag before the easting is rewritten.
        /// </summary>
        void ZIRChanged(object sender, EventArgs e) 
        {
            bool valid = (sender as System.Windows.Controls.CheckBox).IsChecked == true;
            if (valid == true)
            {
                vdObject.zoneCMInfo.ZoneInRechtswert = true;
            }
            else
            {
                vdObject.zoneCMInfo.ZoneInRechtswert = false;
            }
            SetZone();
        }

        /// <summary>
        /// Reacts to edits in the source field and ignores a null argument. Any change first clears
        /// the previous result. A datum change stores the datum and then does a full refresh; a
        /// point change refreshes only the destination, so the text being typed in the source field
        /// is not overwritten.
        /// </summary>
        void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
            {
                Boolean isPointChanged = true;
                CleanResult();
                if (ActionIs.Equals("GeoToGK"))
                {
                    // For GeoToGK only a datum change or a change to the longitude degrees reaches
                    // vdObject here; other coordinate edits are picked up later by UpdateParams.
                    if (e.type == GeneralControls.ChangedDataType.cdt.datum)
                    {
                        vdObject.SourceGeoDatum = e.NewListItem;
                        isPointChanged = false;
                    }
                    else if (e.IsLongitudeDegrees())
                    {
                        // After the longitude is copied in, the zone panel is asked to pick the
                        // matching zone.
                        vdObject.SourceGeoPointObject = SrcField.Point;
                        SrcField_LongitudeDegChanged();
                    }
                }
                else if (ActionIs.Equals("GKToGeo"))
                {
                    if (e.type == GeneralControls.ChangedDataType.cdt.datum)
                    {
                        vdObject.SourceXYZDatum = e.NewListItem;
                        isPointChanged = false;
                    }
                   
                    else if (e.type == GeneralControls.ChangedDataType.cdt.num && e.Vector == GeneralControls.ChangedDataType.dim.xVector)
                    {
                        // For GKToGeo, an easting edit with the Rechtswert flag set and a non-zero
                        // easting is used to read the zone from the leading digit.
                        if (vdObject.zoneCMInfo.ZoneInRechtswert && (SrcField.Point as UTMCoordinate).Eas != 0)
                        {
                            //The rechtswert is determined, so set the zoneinfo directly
                                vdObject.SourceXYZPointObject = SrcField.Point;
                                // Example: an easting of 4500000 gives "4", so zone 4 is stored
                                // and pushed to the zone panel. An easting up to 1000000 leaves
                                // the zone unchanged.
                                double[] pt = vdObject.SourceXYZPoint;
                                String rw = pt[0].ToString();
                                if (pt[0] > 1000000)
                                { 
                                    rw = rw.Substring(0, 1);
                                    vdObject.zoneCMInfo.ZoneNumber = Convert.ToInt32(rw);
                                    ZoneCMParameters.setZoneCMPaneldata(vdObject.zoneCMInfo);
                                }
                        }
                        
                    }
                }
                UpdateView(isPointChanged);
            }
        }
        
        /// <summary>
        /// Runs only for a valid source point. It passes element 0 of the geographic point to the
        /// zone panel, then reads the panel's resulting zone and meridian data back into vdObject,
        /// so both hold the same zone.
        /// </summary>
        void SrcField_LongitudeDegChanged()
        {
            if (IsValidPoint(vdObject.SourceGeoPoint))
            {
                ZoneCMParameters.setZoneCMPanelData(vdObject.SourceGeoPoint[0]);
                vdObject.zoneCMInfo = ZoneCMParameters.getZoneCMPaneldata();
            }
        }

        /// <summary>
        /// The destination field takes no typed input, so only a datum change is handled. The datum
        /// is stored on the side that matches the direction, and only the destination view is
        /// refreshed.
        /// </summary>
        void DstField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null && e.type == GeneralControls.ChangedDataType.cdt.datum)
            {
                CleanResult();
                if (ActionIs.Equals("GeoToGK"))
                {
                    vdObject.DestinationXYZDatum = e.NewListItem;
                }
                else
                {
                    vdObject.DestinationGeoDatum = e.NewListItem;
                }
                UpdateView(true);
            }
        }

        /// <summary>
        /// A null or empty name is ignored. The query picks POIs by geometry, "geo_POINT" for
        /// GeoToGK and "gktm_POINT" otherwise, so the list only offers points that fit the source
        /// field.
        /// </summary>
        void RefreshPoiList(String DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (ActionIs.Equals("GeoToGK"))
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                }
                else
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("gktm_POINT", PoiInput1Store);
                }
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// Stores the current source input as a new POI. The feature is marked non-Cartesian, and
        /// the source datum is converted with CheckDatumID into the coordinate-system id saved with
        /// it. An invalid point produces an error notification and nothing is stored.
        /// </summary>
        void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PFeature = BP1_ToFeature();              // Works on basis if inputdata as entered in the source panel
            if (PFeature != null)
                PFeature.CartesianXYZ = false;
            if (PFeature != null)
            {
                String coord_system = String.Empty;
                if (ActionIs.Equals("GeoToGK"))
                    coord_system = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                else
                    coord_system = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                StoreFeatureToDB(PFeature, coord_system, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
                notify("GaussKruger", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Same as SrcPanel_StorePOI, except that UpdateFeature changes an existing POI instead of
        /// adding one.
        /// </summary>
        void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PFeature = BP1_ToFeature();              // Works on basis if inputdata as entered in the source panel
            if (PFeature != null)
            {
                String coord_system = String.Empty;
                if (ActionIs.Equals("GeoToGK"))
                    coord_system = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                else
                    coord_system = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                UpdateFeature(PFeature, coord_system, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
                notify("GaussKruger", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Filters the active POI store by the geometry that matches the source field.
        /// </summary>
        void SrcPanel_FilterPOI  (Object sender, EventArgs e)
        {
            UpdateParams();
            string Geometry = ActionIs.Equals("GeoToGK") ? "geo_POINT" : "gktm_POINT";
            FilterFeature(PoiInput1Store, Geometry);
        }

        /// <summary>
        /// Stamps the current source geographic datum on a pasted point before CopyPastePoint
        /// handles it, and re-enables paste on the source field.
        /// </summary>
        void SrcField_CBGeoPointAction(object sender, PCXUserControls.CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                PCXUserControls.GeoCoordinate GC = e.CBpoint as PCXUserControls.GeoCoordinate;
                GC.GeoDatum = vdObject.SourceGeoDatum;
                e.CBpoint = GC;
            }
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// Same as the source variant, but the point takes the destination geographic datum and the
        /// paste state is left unchanged.
        /// </summary>
        void DstField_CBGeoPointAction(object sender, PCXUserControls.CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                PCXUserControls.GeoCoordinate GC = e.CBpoint as PCXUserControls.GeoCoordinate;
                GC.GeoDatum = vdObject.DestinationGeoDatum;
                e.CBpoint = GC;
            }
            CopyPastePoint(e);
        }

        /// <summary>
        /// The grid-coordinate counterpart: a pasted point gets the source grid datum, and paste
        /// stays enabled on the source field.
        /// </summary>
        void SrcField_CBXYZpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                PCXUserControls.UTMCoordinate XYZ = e.CBpoint as PCXUserControls.UTMCoordinate;
                XYZ.UtmDatum = vdObject.SourceXYZDatum;
                e.CBpoint = XYZ;
            }
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// A copied destination grid point gets the destination grid datum.
        /// </summary>
        void DstField_CBXYZpointAction(object sender, PCXUserControls.CBAttrib e)
        {
            if (e.CBpoint != null)
            {
                PCXUserControls.UTMCoordinate XYZ = e.CBpoint as PCXUserControls.UTMCoordinate;
                XYZ.UtmDatum = vdObject.DestinationXYZDatum;
                e.CBpoint = XYZ;
            }
            CopyPastePoint(e);
        }

        /// <summary>
        /// Only the first newly selected item is used; its text is the key looked up in the active
        /// POI store.
        /// </summary>
        void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                FeatureControl FCgeo = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                if (ActionIs.Equals("GeoToGK"))
                {
                    vdObject.SourceGeoPointObject = FCgeo.Point();
                }
                else
                {
                    vdObject.SourceXYZPointObject = FCgeo.Point();
                    // For a grid POI the stored datum is mapped to its display name, and the zone
                    // panel is set from the point's central meridian. The panel's zone data is
                    // then read back and vdObject.Synchronize is called, so point, datum and zone
                    // agree before display.
                    PCXLibrary.Repository repo = cdRepository.getUserRepos();
                    vdObject.SourceXYZDatum = repo.FindDisplayName(vdObject.SourceXYZDatum);
                    ZoneCMParameters.setZoneCMPanelData(vdObject.SourceXYZCM);                   
                    vdObject.zoneCMInfo = ZoneCMParameters.getZoneCMPaneldata();
                    vdObject.Synchronize();
                }
                // A full refresh, because both the source point and the zone info come from the
                // POI.
                UpdateView(false);
            }
        }

        /// <summary>
        /// Switching databases rebuilds the POI list for the first newly selected name.
        /// </summary>
        void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        /// <summary>
        /// Saves the current input before the host handles the datum request, and marks panel 1 as
        /// the target for SetDatum.
        /// </summary>
        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Builds a point feature from the source input, or returns null. With template true the
        /// current source point is used without a validity check, which gives a schema even for an
        /// empty field. Otherwise only a valid point is used, and for GKToGeo it is taken through
        /// XYZpointWOzone(false).
        /// </summary>
        PcxFeature BP1_ToFeature(Boolean template = false)
        {
            bool templateWithGeneric = true;
            PcxFeature PF = null;
            if (template)
            {
                if (template == templateWithGeneric)
                {
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                    else
                    {
                        PF = new PcxFeature(PcxFeature.SpecialType.gktm);
                        PF.CreatePointFeature(vdObject.SourceXYZPoint, PcxFeature.metricUnit.m, false);
                    }
                }
            }
            else
            {
                if (ActionIs.Equals("GeoToGK"))
                {
                    if (IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        PF = new PcxFeature(PcxFeature.SpecialType.geo);
                        PF.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg, false);
                    }
                }
                else
                {
                    if (IsValidPoint(vdObject.SourceXYZPoint))
                    {
                        PF = new PcxFeature(PcxFeature.SpecialType.gktm);
                        PF.CreatePointFeature(vdObject.XYZpointWOzone(false), PcxFeature.metricUnit.m, false);
                    }
                }
            }
            return PF;
        }

        /// <summary>
        /// Degrees for geo features, metres for every other type; an invalid point returns null.
        /// </summary>
        PcxFeature ModSourcePoint_ToFeature(Double[] SrcPoint, PcxFeature.SpecialType type)
        {
            PcxFeature PF = null;
            PcxFeature.metricUnit unit = PcxFeature.metricUnit.m;
            if (type == PcxFeature.SpecialType.geo)
                unit = PcxFeature.metricUnit.deg;
                
            if (IsValidPoint(SrcPoint))
            {
                PF = new PcxFeature(type);
                PF.CreatePointFeature(SrcPoint, unit, false);
            }
            return PF;
        }

        /// <summary>
        /// Returns a "featureset" element that stays empty when no source feature could be built,
        /// and callers test HasElements to find that case.
        /// </summary>
        XElement CreateFeatureSet(Boolean template)
        {
            XElement featureSet = new XElement("featureset");
            PcxFeature PF = BP1_ToFeature(template);
            if (PF != null)
                featureSet.Add(PF.Feature());
            return featureSet;
        }

        /// <summary>
        /// Stores the computed result as a POI under PoiSourceOpt2, in the same store the source
        /// list uses, with the destination datum resolved as the coordinate-system id.
        /// </summary>
        void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PFeature = BP3_ToFeature();
            if (PFeature != null)
            {
                String coord_system = string.Empty;
                if (ActionIs.Equals("GeoToGK"))
                    coord_system = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                else
                    coord_system = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                StoreFeatureToDB(PFeature, coord_system, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
                notify("GaussKruger", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Same as DstPanel_StorePOI, but updates an existing POI.
        /// </summary>
        void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature PFeature = BP3_ToFeature();
            if (PFeature != null)
            {
                String coord_system = string.Empty;
                if (ActionIs.Equals("GeoToGK"))
                    coord_system = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                else
                    coord_system = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);

                UpdateFeature(PFeature, coord_system, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else
                notify("GaussKruger", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Saves the current input and marks panel 2, so the datum the host returns goes to the
        /// destination field.
        /// </summary>
        void bp3_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 2;
            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Builds a feature from a valid result point, or returns null. For GeoToGK the grid result
        /// is taken through XYZpointWOzone(true).
        /// </summary>
        PcxFeature BP3_ToFeature()
        {
            PcxFeature PF = null;
            if (ActionIs.Equals("GeoToGK"))
            {
                if (IsValidPoint(vdObject.DestinationXYZPoint))
                {
                    PF = new PcxFeature(PcxFeature.SpecialType.gktm);
                    PF.CreatePointFeature(vdObject.XYZpointWOzone(true), PcxFeature.metricUnit.m, false);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    PF = new PcxFeature(PcxFeature.SpecialType.geo);
                    PF.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg, false);
                }
            }
            return PF;
        }

        /// <summary>
        /// Copies both fields, the McSf values and the zone panel data into vdObject; run this
        /// first wherever vdObject is read.
        /// </summary>
        void UpdateParams()
        {
            if (ActionIs.Equals("GeoToGK"))
            {
                vdObject.SourceGeoPointObject = SrcField.Point;
                vdObject.DestinationXYZPointObject = DstField.Point;
            }
            else
            {
                vdObject.SourceXYZPointObject = SrcField.Point;
                vdObject.DestinationGeoPointObject = DstField.Point;           
            }
            vdObject.McSfValues = McSfPanel.Values;
            vdObject.zoneCMInfo = ZoneCMParameters.getZoneCMPaneldata();
        }

        /// <summary>
        /// dstOnly true updates only the destination field and McSf values; false also rewrites the
        /// source field and the zone panel from vdObject.
        /// </summary>
        void UpdateView(Boolean dstOnly = false)
        {
            if (ActionIs.Equals("GeoToGK"))
            {
                DstField.Point = vdObject.DestinationXYZPointObject;
                if (!dstOnly)
                    SrcField.Point = vdObject.SourceGeoPointObject;
            }
            else
            {
                DstField.Point = vdObject.DestinationGeoPointObject;
                if (!dstOnly)
                    SrcField.Point = vdObject.SourceXYZPointObject;       
            }
            McSfPanel.Values = vdObject.McSfValues;
            if (!dstOnly)
                ZoneCMParameters.setZoneCMPaneldata(vdObject.zoneCMInfo);
        }

        /// <summary>
        /// Clears only the result of the active direction together with the McSf values; the source
        /// input stays as it is.
        /// </summary>
        void CleanResult()
        {
           if (ActionIs.Equals("GeoToGK"))
                vdObject.DestinationXYZPointClean();
            else
                vdObject.DestinationGeoPointClean();

            vdObject.McSfValuesClean();
        }

        /// <summary>
        /// Any acronym other than the two directions yields a three-element NaN point.
        /// </summary>
        Double[] GetSourcePoint()
        {
            if (ActionIs.Equals("GeoToGK"))
            {
                return vdObject.SourceGeoPoint;
            }
            else if (ActionIs.Equals("GKToGeo"))
            {
                return vdObject.SourceXYZPoint;
            }
            return new Double[3] { Double.NaN, Double.NaN, Double.NaN };
        }

        /// <summary>
        /// Takes the batch path when calculations are logged, input comes from a file, or POIs are
        /// exported; otherwise it computes directly. The busy indicator brackets both paths, and
        /// the file input selection is reset afterwards either way.
        /// </summary>
        void VV_GKprojection_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);
            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi)
                    CreateExportPoiSelection();

                XElement inputBatch = CreateBatchContent();
                if (inputBatch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(inputBatch, UserSettings.IO_format);
                }
                else
                {
                    notifyStartBatchError();
                }
            }
            else
                NoLogCalculation();

            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// Computes the result directly. Coordinate-system strings are built with CRSPCTrans, and
        /// P4.Transform(from, point, to) converts between them. The chain depends on direction and
        /// on whether BETA2007 is in use; it then projects or unprojects the point, computes
        /// convergence and scale factor, and applies the zone prefix. Each step that yields no
        /// system or no valid point stops the chain, leaving the cleared result in place.
        /// </summary>
        void NoLogCalculation()
        {
            bool GoAhead = false;
            Double[] DestinationGeoPoint    = new Double[] { };
            Double[] SourcePoint            = GetSourcePoint();

            String gt_Source      = String.Empty;
            String gt_Destination = String.Empty;
            String gt_WGS84       = String.Empty;
            String gt_Target      = String.Empty;

            if (IsValidPoint(SourcePoint))
            {
                TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
                Proj4Transformation.Proj4Transformation P4 = new Proj4Transformation.Proj4Transformation();
                GridService.GridService pam = new GridService.GridService();
                PCTransGeodetic.PCTransGeodetic PCGeod = new PCTransGeodetic.PCTransGeodetic();

                String proj4FromDatumName = String.Empty;
                String proj4ToDatumName = String.Empty;

                // ETRS89 and the DHDN system named in FRGtoGerman_GKzones are the two ends of the
                // grid datum shift in the BETA2007 legs.
                String wgs84ETRS = "ETRS89;ETRS89;Europe";
                String FRGtoGerman_GKzones = "RAU-7-01;DHDN;Germany (FRG)";

                // For a source point with more than three elements, sourceShort receives a copy of
                // elements 0, 1 and 3; otherwise it refers to the source array itself.
                double[] sourceShort = new double[3];

                // BETA2007 branch: the point passes through ETRS89 and the GetBeta2007 grid shift
                // instead of a single datum-to-datum transform.
                if (Beta2007InUse())
                {
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        if (proj4FromDatumName.Length > 0)
                        {
                            string[] proj4Parameters = new string[]{};
                            // The source geographic system and ETRS89 geographic are the two ends
                            // of the first leg.
                            gt_Source = TP.CRSPCTrans(proj4FromDatumName, "longlat", proj4Parameters);
                            gt_WGS84 =  TP.CRSPCTrans(wgs84ETRS, "longlat", proj4Parameters);

                            if (gt_Source != null && gt_WGS84 != null)
                            {
                                // DestinationGeoPoint is reused here as the intermediate ETRS89
                                // point; it is replaced by the final result further down.
                                DestinationGeoPoint = P4.Transform(gt_Source, SourcePoint, gt_WGS84);
                                SourcePoint = pam.GetBeta2007(DestinationGeoPoint, true);       // Datum shift
                                // After the grid shift the point is expressed in the DHDN
                                // geographic system, so the final transform starts from that
                                // system instead of the user's source datum.
                                gt_Source = TP.CRSPCTrans(FRGtoGerman_GKzones, "longlat", proj4Parameters);

                                if (IsValidPoint(SourcePoint) && gt_Source != null)
                                {
                                    proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                                    if (proj4ToDatumName.Length > 0)
                                    {
                                        gt_Target = TP.CRSPCTrans(proj4ToDatumName, "longlat", proj4Parameters);

                                        // Projection parameters apply only to the tmerc
                                        // destination system; the geographic systems above are
                                        // built with an empty parameter list.
                                        proj4Parameters = vdObject.GKProjectionParamsForCRS_sa();

                                        gt_Destination = TP.CRSPCTrans(proj4ToDatumName, "tmerc", proj4Parameters);
                                        GoAhead = true;
                                    }
                                }
                            }
                        }
                    }
                    else if (ActionIs.Equals("GKToGeo"))
                    {
                        // GKToGeo with BETA2007: unproject from the source grid system into DHDN
                        // geographic, shift to ETRS89 with GetBeta2007, then transform to the
                        // destination datum.
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);

                        string[] proj4Params = vdObject.GKProjectionParamsForCRS_sa();

                        gt_Source = TP.CRSPCTrans(proj4FromDatumName, "tmerc", proj4Params);
                        
                        proj4Params = new string[] { };
                        // Despite its name, gt_WGS84 holds the DHDN geographic system in this
                        // branch, and its ellipsoid feeds the convergence and scale factor below.
                        gt_WGS84 = TP.CRSPCTrans(FRGtoGerman_GKzones, "longlat", proj4Params);
                        gt_Target = TP.CRSPCTrans(proj4FromDatumName, "longlat", proj4Params);

                        if (gt_Source != null && gt_WGS84 != null)
                        {
                            // With the Rechtswert flag the zone prefix is removed before
                            // unprojecting; for example, 4500000 in zone 4 becomes 500000.
                            if (vdObject.zoneCMInfo.ZoneInRechtswert)
                                SourcePoint[0] -= (Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture) * 1000000.0);

                            if (SourcePoint.Count() > 3)
                            {
                                sourceShort[0] = SourcePoint[0];        // Take first 2 elements and last
                                sourceShort[1] = SourcePoint[1];
                                sourceShort[2] = SourcePoint[3];
                            }
                            else
                                sourceShort = SourcePoint;

                            // wgs84_XYZ is the DHDN geographic point before the grid shift;
                            // convergence and scale factor are computed from it here.
                            Double[] wgs84_XYZ = P4.Transform(gt_Source, sourceShort, gt_WGS84);

                            SourcePoint = pam.GetBeta2007(wgs84_XYZ, false);                  //Datumshift
                            AxisAndFlattening af = GetAxisFlat(gt_WGS84);

                            vdObject.McSfValues.Mc = PCGeod.ConvergenceUTM(af.Flattening, wgs84_XYZ[1], wgs84_XYZ[0], false, vdObject.zoneCMInfo.CentralMeridian, false);
                            // The last argument is the easting's distance from the false easting;
                            // for example, 512000 with a FalseEasting of 500000 gives 12000.
                            vdObject.McSfValues.Sf = PCGeod.ScaleFactorUTM(af.Axis, af.Flattening, wgs84_XYZ[1], false, vdObject.zoneCMInfo.ScaleFactor, sourceShort[0] - vdObject.zoneCMInfo.FalseEasting);

                            // Clearing gt_Target stops the later convergence block from
                            // recomputing the values just set.
                            gt_Target = String.Empty;
                            // The final leg starts in ETRS89, because GetBeta2007 has just
                            // returned the shifted point.
                            gt_Source = TP.CRSPCTrans(wgs84ETRS, "longlat", proj4Params);

                            if (IsValidPoint(SourcePoint) && gt_Source != null)
                            {
                                proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                                if (proj4ToDatumName.Length > 0)
                                {
                                    gt_Destination = TP.CRSPCTrans(proj4ToDatumName, "longlat", proj4Params);
                                    GoAhead = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without BETA2007 a single transform runs from the source geographic datum to
                    // the destination tmerc system. gt_Target, the destination datum as
                    // geographic, is used only for convergence and scale factor.
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        proj4ToDatumName   = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            string[] proj4Parameters = new string[]{};
                            gt_Source      = TP.CRSPCTrans(proj4FromDatumName, "longlat", proj4Parameters);
                            gt_Target      = TP.CRSPCTrans(proj4ToDatumName, "longlat", proj4Parameters);

                            proj4Parameters = vdObject.GKProjectionParamsForCRS_sa();
                            
                            gt_Destination = TP.CRSPCTrans(proj4ToDatumName, "tmerc", proj4Parameters);
                            if (gt_Source != null && gt_Destination != null)
                            {
                                GoAhead = true;
                            }
                        }
                    }
                    else if (ActionIs.Equals("GKToGeo"))
                    {
                        // GKToGeo without BETA2007: tmerc in the source datum to geographic in the
                        // destination datum. gt_Target, the source datum as geographic, serves the
                        // convergence computation.
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                        proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            string[] proj4Params = vdObject.GKProjectionParamsForCRS_sa();

                            gt_Source      = TP.CRSPCTrans(proj4FromDatumName, "tmerc", proj4Params);
                            
                            proj4Params = new string[] { };
                            gt_Target      = TP.CRSPCTrans(proj4FromDatumName, "longlat", proj4Params);
                            gt_Destination = TP.CRSPCTrans(proj4ToDatumName, "longlat", proj4Params);

                            // The zone prefix is stripped here as well, so the projection sees an
                            // easting without the zone digit.
                            if (vdObject.zoneCMInfo.ZoneInRechtswert)
                                SourcePoint[0] -= (Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture) * 1000000.0);
                            
                            if (gt_Source != null && gt_Destination != null)
                            {
                                GoAhead = true;
                            }
                        }
                    }
                }
                // Every branch meets here: the final transform from gt_Source to gt_Destination,
                // and only a valid result keeps GoAhead true.
                if (GoAhead)
                {
                    // For a four-element point [a, b, c, d] the transform receives [a, b, d].
                    if (SourcePoint.Count() > 3)
                    {
                        sourceShort[0] = SourcePoint[0];        // Take first 2 elements and last
                        sourceShort[1] = SourcePoint[1];
                        sourceShort[2] = SourcePoint[3];
                    }
                    else
                        sourceShort = SourcePoint;

                    DestinationGeoPoint = P4.Transform(gt_Source, sourceShort, gt_Destination);

                    if (!IsValidPoint(DestinationGeoPoint))
                        GoAhead = false;
                    else
                        GoAhead = true;
                }

                if (GoAhead)
                {
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        // Runs only when gt_Target is set, which excludes BETA2007 GKToGeo because
                        // that branch computed McSf earlier and cleared gt_Target.
                        if (!String.IsNullOrEmpty(gt_Target))
                        {
                            Double[] wgs84_XYZ = P4.Transform(gt_Source, sourceShort, gt_Target);
                            AxisAndFlattening af = GetAxisFlat(gt_Target);

                            vdObject.McSfValues.Mc = PCGeod.ConvergenceUTM(af.Flattening, wgs84_XYZ[1], wgs84_XYZ[0], false, vdObject.zoneCMInfo.CentralMeridian, false);
                            // For GeoToGK the scale factor uses the projected easting before any
                            // zone prefix is added back.
                            vdObject.McSfValues.Sf = PCGeod.ScaleFactorUTM(af.Axis, af.Flattening, wgs84_XYZ[1], false, vdObject.zoneCMInfo.ScaleFactor, DestinationGeoPoint[0] - vdObject.zoneCMInfo.FalseEasting);
                        }
                        // Zone prefix restored for display; for example, easting 500000 in zone 4
                        // with the flag on becomes 4500000.
                        if (vdObject.zoneCMInfo.ZoneInRechtswert)
                            DestinationGeoPoint[0] += (Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture) * 1000000.0);

                        vdObject.DestinationXYZPoint = DestinationGeoPoint;
                    }
                    else if (ActionIs.Equals("GKToGeo"))
                    {
                        if (!String.IsNullOrEmpty(gt_Target))
                        {
                            Double[] wgs84_XYZ = P4.Transform(gt_Source, sourceShort, gt_Target);
                            AxisAndFlattening af = GetAxisFlat(gt_Target);

                            vdObject.McSfValues.Mc = PCGeod.ConvergenceUTM(af.Flattening, wgs84_XYZ[1], wgs84_XYZ[0], false, vdObject.zoneCMInfo.CentralMeridian, false);
                            // For GKToGeo the easting offset comes from sourceShort, which already
                            // has the zone prefix removed.
                            vdObject.McSfValues.Sf = PCGeod.ScaleFactorUTM(af.Axis, af.Flattening, wgs84_XYZ[1], false, vdObject.zoneCMInfo.ScaleFactor, sourceShort[0] - vdObject.zoneCMInfo.FalseEasting);
                        }
                        vdObject.DestinationGeoPoint = DestinationGeoPoint;
                    }
                    // Only the destination and McSf values are refreshed, so the source input
                    // stays untouched.
                    UpdateView(true);
                }
            }
            else
            {
                // Reached only when the source point fails IsValidPoint.
                notify("GaussKruger", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Builds the batch request: CRS feature pairs describe up to two steps. Step1 carries the
        /// source features, and Step2a, used only with BETA2007, carries none. Flags for file
        /// creation, transaction code, target type and unit, and the zone are attached. When no
        /// step could be built, the plain source featureset is returned instead.
        /// </summary>
        XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType targetType = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit targetUnit = PcxFeature.metricUnit.deg;
            // PS1, PS2, PS2a and PS3 are empty CRS features, filled only by the branch that
            // applies.
            PcxFeature PS1 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature PS2 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature PS2a = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature PS3 = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement Step1 = null;
            XElement Step2a = null;
            Boolean all_ok = false;
            // The module id is the default code; each branch that builds steps overwrites it with
            // 305, 306, 3050 or 3060.
            Int32 trxCode = Module.Id;

            // With file input the template form is used, so a feature exists even when the screen
            // point is not valid.
            XElement _sourceFeature = CreateFeatureSet(IsInputWithFile());
            if (_sourceFeature.HasElements)
            {
                string proj4FromDatumName = string.Empty;
                string proj4ToDatumName = string.Empty;

                string wgs84ETRS   = "ETRS89;ETRS89;Europe";
                string FRGtoGerman_GKzones = "RAU-7-01;DHDN;Germany (FRG)";

                // The BETA2007 branches split the job into two steps, mirroring the legs around
                // GetBeta2007 in NoLogCalculation.
                if (Beta2007InUse())
                {
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        trxCode = 305;
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            // Step 1 runs from the source geographic datum to ETRS89 geographic.
                            PS1.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(proj4FromDatumName), "PCTrans");
                            PS2.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(wgs84ETRS), "PCTrans");
                            Step1 = CreateStep(PS1, PS2, _sourceFeature, FilesToCreate);                           // datumshift

                            // Step 2a runs from the DHDN geographic system to the destination
                            // tmerc system with the Gauss-Kruger parameters, and gets no features
                            // of its own.
                            PS2a.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(FRGtoGerman_GKzones), "PCTrans");
                            PS3.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(proj4ToDatumName), "PCTrans");
                            PS3.AddProj4ParamsToCRS(vdObject.GKProjectionParamsForCRS());

                            Step2a = CreateStep(PS2a, PS3, null, FilesToCreate);
                            targetType = PcxFeature.SpecialType.gktm;
                            targetUnit = PcxFeature.metricUnit.m;
                            all_ok = true;
                        }
                    }
                    else if (ActionIs.Equals("GKToGeo"))
                    {
                        #region ---------- Modify Source point to suit the proper employment of the calculation steps ----------
                        // In this branch the batch source point is rebuilt from vdObject, with the
                        // zone prefix removed when the Rechtswert flag is set.
                        Double[] SourcePoint = vdObject.SourceXYZPoint;
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                        proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                        trxCode = 306;
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            PS1.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(proj4FromDatumName), "PCTrans");
                            PS1.AddProj4ParamsToCRS(vdObject.GKProjectionParamsForCRS());

                            PS2.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(FRGtoGerman_GKzones), "PCTrans");

                            // Example: 4500000 in zone 4 becomes 500000 before it becomes the
                            // step's feature.
                            if (vdObject.zoneCMInfo.ZoneInRechtswert)
                                SourcePoint[0] -= (Convert.ToDouble(vdObject.zoneCMInfo.ZoneNumber, CultureInfo.InvariantCulture) * 1000000.0);

                            // If the modified point is not valid, the unmodified source featureset
                            // is used instead.
                            XElement Afeature = new XElement("featureset");
                            PcxFeature PF = ModSourcePoint_ToFeature(SourcePoint, PcxFeature.SpecialType.gktm);
                            if (PF != null)
                                Afeature.Add(PF.Feature());
                            else
                                Afeature = _sourceFeature;
                            Step1 = CreateStep(PS1, PS2, Afeature, FilesToCreate);

                            // Step 2a runs from ETRS89 geographic to the destination geographic
                            // datum.
                            PS3.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(wgs84ETRS), "PCTrans");
                            PS2a.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(proj4ToDatumName), "PCTrans");

                            Step2a = CreateStep(PS3, PS2a, null, FilesToCreate);
                            targetType = PcxFeature.SpecialType.geo;
                            targetUnit = PcxFeature.metricUnit.deg;
                            all_ok = true;
                        }
                        #endregion
                    }
                }
                else
                {
                    if (ActionIs.Equals("GeoToGK"))
                    {
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                        proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationXYZDatum);
                        // Without BETA2007 a single step from source to destination is built.
                        trxCode = 3050;
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            PS1.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(proj4FromDatumName), "PCTrans");
                            PS2.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(proj4ToDatumName), "PCTrans");

                            // The batch path attaches GKProjectionParamsForCRS, whereas the direct
                            // calculation uses GKProjectionParamsForCRS_sa.
                            PS2.AddProj4ParamsToCRS(vdObject.GKProjectionParamsForCRS());

                            Step1 = CreateStep(PS1, PS2, _sourceFeature, FilesToCreate);
                            targetType = PcxFeature.SpecialType.gktm;
                            targetUnit = PcxFeature.metricUnit.m;
                            all_ok = true;
                        }
                    }
                    else if (ActionIs.Equals("GKToGeo"))
                    {
                        // A single step from the source tmerc system to the destination geographic
                        // datum.
                        proj4FromDatumName = cdRepository.CheckDatumID(vdObject.SourceXYZDatum);
                        proj4ToDatumName = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                        trxCode = 3060;
                        if ((proj4FromDatumName.Length > 0) && (proj4ToDatumName.Length > 0))
                        {
                            PS1.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(proj4FromDatumName), "PCTrans");

                            PS1.AddProj4ParamsToCRS(vdObject.GKProjectionParamsForCRS());

                            PS2.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(proj4ToDatumName), "PCTrans");
                            Step1 = CreateStep(PS1, PS2, _sourceFeature, FilesToCreate);
                            targetType = PcxFeature.SpecialType.geo;
                            targetUnit = PcxFeature.metricUnit.deg;
                            all_ok = true;
                        }
                    }
                }
            }
            if (all_ok)
            {
                // -1 means the Rechtswert flag is off; otherwise the zone number is sent, so the
                // batch side can handle the zone digit in eastings.
                Int32 zoneInRechts = -1;
                if (vdObject.zoneCMInfo.ZoneInRechtswert)
                    zoneInRechts = vdObject.zoneCMInfo.ZoneNumber;

                XElement _batchFlags = new XElement("batchflags");
                _batchFlags.Add(new XElement("createFiles", FilesToCreate));
                _batchFlags.Add(new XElement("trxCode", trxCode));
                _batchFlags.Add(new XElement("targetType", targetType));
                _batchFlags.Add(new XElement("targetUnit", targetUnit));
                _batchFlags.Add(new XElement("ZoneInRechts", zoneInRechts));

                // Step2a stays null outside the BETA2007 branches.
                return SetBatchInput(Step1, Step2a, _batchFlags, Module.Name, null);
            }
            else
            {
                // A datum that CheckDatumID cannot resolve, or an empty source set, ends up here
                // with the plain featureset.
                return _sourceFeature;
            }
        }

        /// <summary>
        /// Checks the datum of the grid side, the destination for GeoToGK and the source for
        /// GKToGeo, against "BETA2007", ignoring case and requiring an exact match.
        /// </summary>
        Boolean Beta2007InUse()
        {
            Boolean rtn = false;
            if (ActionIs.Equals("GeoToGK"))
            {
                if (vdObject.DestinationXYZDatum.ToUpper().CompareTo("BETA2007") == 0)
                {
                    rtn = true;
                }
            }
            else if (ActionIs.Equals("GKToGeo"))
            {
                if (vdObject.SourceXYZDatum.ToUpper().CompareTo("BETA2007") == 0)
                {
                    rtn = true;         
                }
            }
            return rtn;
        }
        #endregion
    }
}
