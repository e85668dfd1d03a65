/*
 * Converts single points between geographic coordinates, UTM coordinates and MGRS codes in one of
 * three modes, "GeoToMGRS", "MGRSToGeo" or "UTMToMGRS", picked from the module's acronym.
 * InitializeScreen builds a source panel, a compute panel and a destination panel for that mode
 * and wires their events. vdObject holds inputs and results: UpdateParams copies panel values into
 * it, UpdateView writes it back, and CleanResult clears the results whenever an input changes.
 * StartCompute either calculates in memory in NoLogCalculation with Proj4Transformation and
 * PCTransGeodetic, or builds batch XML whose answer returns through SetBatchResult. A datum
 * request records the asking panel in SetDatumForPanelX and raises ChangeDatum; SetDatum later
 * routes the chosen datum to that panel's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using GeneralUserControls.NotificationCentre;
using GeneralControls;

using PCXFeature;
using FeatureXML.Entiteiten;

using PCXLibrary;
using PCXUserControls;
using PCXModules.ModuleData;
using TransformationParameters;
using PCTransGeodetic;
using Proj4Transformation;

using Point = FeatureXML.Entiteiten.Point;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Every mode-dependent step compares ActionIs with the three mode strings. Panel fields that a
    /// mode does not use stay null, so a change that adds a branch must check which fields exist in
    /// that mode.
    /// </summary>
    public class VV_MGRSprojection : BaseScreen
    {
        /// <summary>
        /// Source, compute and destination containers. They are built at the end of
        /// InitializeScreen and rendered only when the control raises Loaded.
        /// </summary>
        BasePanel1 bp1;
        BasePanel2 bp2;
        BasePanel3 bp3;

        /// <summary>
        /// SrcPanel carries the source-side menu for POI filter, store, update and file read.
        /// PoiPanel lists the points of the selected POI database and is shown only when at least
        /// one database exists.
        /// </summary>
        MenuPanel SrcPanel;
        KnownPLCPanel PoiPanel;

        /// <summary>
        /// Each mode has one source input: SrcGeoField in "GeoToMGRS", SrcUtmField in "UTMToMGRS"
        /// and SrcMgrsField in "MGRSToGeo". In the other two modes SrcMgrsField sits in the compute
        /// panel and only supplies the MGRS accuracy.
        /// </summary>
        Coordinator SrcGeoField;
        Coordinator SrcUtmField;
        MGRSprojectionPanel SrcMgrsField;

        /// <summary>
        /// Created only in "UTMToMGRS". Its zone and central meridian feed vdObject.zoneCMInfo and
        /// ProjectionParameters.
        /// </summary>
        ZoneCMPanel UtmZonePanel;

        /// <summary>
        /// Inactive display of the UTM projection parameters. UpdateParams reads it back and casts
        /// the result to UTMDO, so it has to keep returning that type.
        /// </summary>
        BaseProjectionPanel UTMProjectionParameters;

        /// <summary>
        /// DstMgrsField exists in "GeoToMGRS" and "UTMToMGRS", and DstGeoField only in "MGRSToGeo".
        /// DstUtmField exists in every mode, and UpdateParams and UpdateView use it
        /// unconditionally. McSfPanel1 is placed on screen only in "UTMToMGRS"; McSfPanel2 is
        /// always on the destination panel.
        /// </summary>
        MGRSprojectionPanel DstMgrsField;
        MenuPanel DstPanel;
        Coordinator DstGeoField;
        Coordinator DstUtmField;
        MCSFpanel McSfPanel1;
        MCSFpanel McSfPanel2;

        /// <summary>
        /// Shared state for the screen, holding the datums, inputs and results. It is handed out as
        /// ViewDataObject before a batch starts or when GetViewDataObject is called.
        /// </summary>
        vdMGRSprojection vdObject;
        /// <summary>
        /// Set to 1 after a source-panel datum request and to 3 after a destination-panel one. Its
        /// initial 0, like any value other than 1, makes SetDatum treat the datum as a destination
        /// datum.
        /// </summary>
        int SetDatumForPanelX;
        PCXLibrary.module Module;

        /// <summary>
        /// Mode string taken from Module.Acronym(0). Any other value leaves most branches
        /// unentered, and UpdateParams and UpdateView then touch only the panels shared by all
        /// modes.
        /// </summary>
        String ActionIs;

        /// <summary>
        /// Raised by bp1_ChangeDatum and bp3_ChangeDatum after the current inputs are saved.
        /// SetDatum is the matching entry point that brings the chosen datum back.
        /// </summary>
        public event EventHandler ChangeDatum;

        /// <summary>
        /// Stores the services and preferences, then builds the screen. ActionIs must be set before
        /// InitializeScreen because every panel choice there branches on it. CBGeoPoint and
        /// CBUTMPoint only decide whether paste is enabled on the source field.
        /// </summary>
        public VV_MGRSprojection(vdMGRSprojection VD, PCXLibrary.module moduleInfo, PCXDataLayer.InfraProcessing pdl,
                                 PCXLibrary.Defaults userPrefs, PCXLibrary.DatumLibrary CDRepository,
                                 PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBGeoPoint, UTMCoordinate CBUTMPoint, string MGRSCodeString)
            : base()
        {
            InitializeComponent();

            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB   = PoiDBs;
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            // InitializeScreen reads mgrsstring.Length, which would throw on null. A null code
            // therefore becomes empty, and paste stays disabled for the MGRS source field.
            if (MGRSCodeString == null)
            {
                MGRSCodeString = String.Empty;
            }
            InitializeScreen(CBGeoPoint, CBUTMPoint, MGRSCodeString);

            // Panels are rendered on Loaded rather than here, using the input and output file
            // names as they stand at that moment.
            this.Loaded += new RoutedEventHandler(VV_MGRSprojection_Loaded);
        }

        /// <summary>
        /// Puts a clipboard value into the source field of the current mode. In "MGRSToGeo" the
        /// value is cast to string, so any other object type throws InvalidCastException. An
        /// unknown mode ignores the call.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            switch (ActionIs) 
            {
                case "GeoToMGRS": 
                    SrcGeoField.Point = PointFromCB;
                    break;

                case  "MGRSToGeo": 
                    SrcMgrsField.MGRSCodeString = (string)PointFromCB;
                    break;

                case "UTMToMGRS":
                    SrcUtmField.Point = PointFromCB;
                    break;
            }
        }

        /// <summary>
        /// Replays a chosen datum as a ChangedDataType of type datum, through the same handler a
        /// panel edit would use. Example: in "UTMToMGRS" a destination request sets
        /// SetDatumForPanelX to 3, so SetDatum("x") calls DstUtmField_DataChanged, which writes "x"
        /// to both DestinationUTMDatum and MGRSDatum.
        /// </summary>
        public override void SetDatum(string datumID)
        {
            ChangedDataType cdt = new ChangedDataType();
            cdt.type = ChangedDataType.cdt.datum;
            cdt.NewListItem = datumID;

            if (SetDatumForPanelX == 1)
            {
                switch (ActionIs)
                {
                    case "GeoToMGRS":
                        SrcGeoField_DataChanged(this, cdt);
                        break;

                    case "MGRSToGeo":
                        SrcMgrsField_DataChanged(this, cdt);
                        break;

                    case "UTMToMGRS":
                        SrcUtmField_DataChanged(this, cdt);
                        break;
                }
            }
            else
            {
                switch (ActionIs)
                {
                    case "GeoToMGRS":
                    case "UTMToMGRS":
                        DstUtmField_DataChanged(this, cdt);
                        break;

                    case "MGRSToGeo":
                        DstGeoField_DataChanged(this, cdt);
                        break;
                }
            }
        }

        /// <summary>
        /// The changed flag is not used; the list is always rebuilt for DBName.
        /// </summary>
        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the batch answer and fills the destination. An error becomes an error
        /// notification, a single-feature result is copied into vdObject, and file results only
        /// announce the created files. Any exception is caught and shown as a "Batch result" error;
        /// for example, a missing "MGRScode" or "code" element makes Element return null and the
        /// next access throws.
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
                        string message = String.Empty;
                        if (result.HasOneFeature())
                        {
                            IEnumerable<XElement> fsXml = result.featureSet();
                            // The loop counter restarts for each featureset. The first feature is
                            // the MGRS code in "GeoToMGRS" and "UTMToMGRS", or the geographic
                            // point in "MGRSToGeo". Every later feature overwrites
                            // DestinationUTMPoint, so with three features the third one is what
                            // remains.
                            foreach (XElement fsXmlElem in fsXml)
                            {
                                IEnumerable<XElement> fXml = fsXmlElem.Elements("feature");
                                int loop = 0;
                                foreach (XElement fXmlElem in fXml)
                                {
                                    if (ActionIs.Equals("GeoToMGRS"))
                                    {
                                        if (loop == 0)
                                        {
                                            XElement mgrsCode = fXmlElem.Element("MGRScode");
                                            vdObject.MGRSCodeString = mgrsCode.Element("code").Value;
                                            loop++;
                                        }
                                        else
                                        {
                                            vdObject.DestinationUTMPoint = (new Point(result.pointA(fXmlElem), result.special(fXmlElem))).PointInArray();
                                            loop++;
                                        }
                                    }
                                    else if (ActionIs.Equals("MGRSToGeo"))
                                    {
                                        if (loop == 0)
                                        {
                                            vdObject.DestinationGeoPoint = (new Point(result.pointA(fXmlElem), result.special(fXmlElem))).PointInArray();
                                            loop++;
                                        }
                                        else
                                        {
                                            vdObject.DestinationUTMPoint = (new Point(result.pointA(fXmlElem), result.special(fXmlElem))).PointInArray();
                                            loop++;
                                        }
                                    }
                                    else // UTMToMGRS
                                    {
                                        if (loop == 0)
                                        {
                                            XElement mgrsCode = fXmlElem.Element("MGRScode");
                                            vdObject.MGRSCodeString = mgrsCode.Element("code").Value;
                                            loop++;
                                        }
                                        else
                                        {
                                            vdObject.DestinationUTMPoint = (new Point(result.pointA(fXmlElem), result.special(fXmlElem))).PointInArray();
                                            loop++;
                                        }
                                    }
                                }
                            }
                            message = "Action Logged in session file.";
                        }
                        else
                        {
                            message = "Batch process done.";
                        }

                        // Only the destination is refreshed, so the source values the user entered
                        // stay in the fields.
                        UpdateView(true);   // only change the destination
                        notify("Batch", "", message, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        // The two checks run independently, so a result that names both a batch
                        // file and a feature file produces two notifications.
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
            catch (Exception e)
            {
                notify("Batch", e.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// UpdateParams runs first, so the handed-out object reflects what is currently typed in
        /// the panels rather than the last computed state.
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
        /// template is passed on to BP1_ToFeature, which then skips its validity check. In
        /// "UTMToMGRS", however, CreateFeatureSet still requires a valid source point before adding
        /// anything.
        /// </summary>
        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// FilesToCreate ends up in the batch flags as "createFiles". If the built element has no
        /// children, the batch is not started and notifyStartBatchError reports it.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement newXBatch = CreateBatchContent(FilesToCreate);
            if (newXBatch.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(newXBatch, UserSettings.IO_format);  // Start batch proces @ CALLEE
            }
            else
            {
                notifyStartBatchError();
            }
        }

        /// <summary>
        /// bp2 gets no file arguments because it holds only compute-side elements.
        /// </summary>
        private void VV_MGRSprojection_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        /// <summary>
        /// Builds all panels for the current mode, fills missing datums from user preferences,
        /// pushes vdObject into the fields and wires the handlers. The source and destination
        /// menus, the POI panel and both MCSF panels are created in every mode; the coordinate and
        /// MGRS fields depend on the mode.
        /// </summary>
        private void InitializeScreen(GeoCoordinate  CBGeoPoint, UTMCoordinate CBUTMPoint, string mgrsstring)
        {
            // Both file names start unset, so the screen opens without file input or output.
            FileWithInputData = null;
            FileForOutputData = null;

            ActionHeader = Module.Name;

            // storeListAvailable decides whether PoiPanel is added to bp1. storeActiveDB tells
            // both menus whether the user may store into the active database.
            bool storeListAvailable = KnownPOIDB.DBNames().Count() > 0;
            bool storeActiveDB = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            #region CreatePanelControls
            //
            // Create Panel Controls   -   Source (input)
            //
            SrcPanel = new MenuPanel(storeListAvailable, storeActiveDB);
            // -1 when no batch data is present; otherwise the type number of the batch data.
            int TypeOfReadData = BatchData != null ? BatchData.GetTypeNr() : -1;  // is read from Batch file/string
            SrcPanel.AddReadFile(TypeOfReadData, 2);
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<SelectionChangedEventArgs>(Poi_SelectionChanged);

            DstPanel = new MenuPanel(storeListAvailable, storeActiveDB);

            McSfPanel1 = new MCSFpanel();
            McSfPanel1.SetAccuracy("5");
            McSfPanel2 = new MCSFpanel();
            McSfPanel2.SetAccuracy("5");

            // Create ModulePanelParts
            //
            if (ActionIs.Equals("GeoToMGRS"))
            {
                // Datums are defaulted only when empty, so values already on vdObject survive. The
                // destination UTM datum and the MGRS datum come from the same preference, and both
                // are set only when DestinationUTMDatum is empty.
                if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))
                    vdObject.SourceGeoDatum = UserSettings.SrcDatum;

                if (String.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                    vdObject.MGRSDatum = UserSettings.DstDatum;
                }
                SrcPanel.SetDefaultBP1();

                // panel part 1 could be CoordinateField, if yes we use that

                SrcGeoField = new Coordinator();
                SrcGeoField.TypeOfCoordinate = CoordinateType.geo;
                SrcGeoField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                SrcGeoField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                SrcGeoField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                SrcGeoField.EnableHeight = false;
                SrcGeoField.EnableInput = true;
                // Paste is offered only when a geographic clipboard point was passed to the
                // constructor.
                SrcGeoField.SetPaste(CBGeoPoint != null ? true : false);
                SrcGeoField.CBpointAction += new EventHandler<CBAttrib>(SrcGeoField_CBpointAction);
                SrcGeoField.getNewDatum += new EventHandler(bp1_ChangeDatum);

                // end of bp1 elements

                SrcMgrsField = new MGRSprojectionPanel(0);

                // end of bp2 element

                // bp3 first has old Destination (MGRScode and 3D UTM)

                DstMgrsField = new MGRSprojectionPanel(2);
                DstMgrsField.CBCopyPaste += new EventHandler<CBAttrib>(DstMgrsField_CBCopyPaste);
                DstMgrsField.Activate(false);
                DstMgrsField.SetPaste(false);

                // Read-only UTM result, with its central meridian shown in degrees. Its datum
                // button goes through bp3_ChangeDatum, which is how destination datums are chosen
                // in this mode.
                DstUtmField = new Coordinator();
                DstUtmField.TypeOfCoordinate = CoordinateType.utm;
                DstUtmField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstUtmField.EnableHeight = false;
                DstUtmField.EnableInput = false;
                DstUtmField.EnableCM = true;
                DstUtmField.SetCMSizeLabel("deg");
                DstUtmField.SetPaste(false);
                DstUtmField.CBpointAction += new EventHandler<CBAttrib>(DstUTMField_CBpointAction);
                DstUtmField.getNewDatum += new EventHandler(bp3_ChangeDatum);
                ActivateComputeButton = true;
                SettingsTabToUse = 9;
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                // In this mode the MGRS datum is the source datum, so it defaults from SrcDatum.
                // The destination UTM and geographic datums default together from DstDatum.
                if (String.IsNullOrEmpty(vdObject.MGRSDatum))
                    vdObject.MGRSDatum = UserSettings.SrcDatum;

                if (String.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                    vdObject.DestinationGeoDatum = UserSettings.DstDatum;
                }
                //
                // panel part 1 is MGRScode
                //
                SrcMgrsField = new MGRSprojectionPanel(1);
                SrcMgrsField.CBCopyPaste += new EventHandler<CBAttrib>(SrcMgrsField_CBCopyPaste);
                SrcMgrsField.DatumRenew += new EventHandler(bp1_ChangeDatum);
                SrcMgrsField.MGRSTextChanged += new EventHandler(SrcMgrsField_MGRSTextChanged);
                // Relies on the constructor having replaced a null string. Paste is offered only
                // when an initial code was passed.
                SrcMgrsField.SetPaste(mgrsstring.Length == 0 ? false : true);
                ActivateComputeButton = true;
                // panel part 2 is compute options

                // panel part 3 result, needs Geodetic Coordinate
                DstGeoField = new Coordinator();
                DstGeoField.TypeOfCoordinate = CoordinateType.geo;
                DstGeoField.SetLatHemisphere(UserSettings.GetLatHemisphere());
                DstGeoField.SetLonHemisphere(UserSettings.GetLonHemisphere());
                DstGeoField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
                DstGeoField.EnableHeight = false;
                DstGeoField.EnableInput = false;
                DstGeoField.SetPaste(false);
                // No getNewDatum handler is attached to DstGeoField, so destination datum requests
                // in this mode come from DstUtmField through bp3_ChangeDatum.
                DstGeoField.DatumFieldReadonly = true;
                DstGeoField.CBpointAction += new EventHandler<CBAttrib>(DstGeoField_CBpointAction);

                DstUtmField = new Coordinator();
                DstUtmField.TypeOfCoordinate = CoordinateType.utm;
                DstUtmField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstUtmField.EnableHeight = false;
                DstUtmField.EnableInput = false;
                DstUtmField.EnableCM = true;
                DstUtmField.SetCMSizeLabel("deg");
                DstUtmField.CBpointAction += new EventHandler<CBAttrib>(DstUTMField_CBpointAction);
                DstUtmField.getNewDatum += new EventHandler(bp3_ChangeDatum);
                SettingsTabToUse = 6;
            }
            else if (ActionIs.Equals("UTMToMGRS"))
            {
                if (String.IsNullOrEmpty(vdObject.SourceGeoDatum))
                    vdObject.SourceUTMDatum = UserSettings.SrcDatum;

                if (String.IsNullOrEmpty(vdObject.DestinationUTMDatum))
                {
                    vdObject.DestinationUTMDatum = UserSettings.DstDatum;
                    vdObject.MGRSDatum = UserSettings.DstDatum;
                }
                SrcPanel.SetDefaultBP1();

                // panel part 1 could be CoordinateField, if yes we use that

                SrcUtmField = new Coordinator();
                SrcUtmField.TypeOfCoordinate = CoordinateType.utm;
                SrcUtmField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                SrcUtmField.EnableHeight = false;
                SrcUtmField.EnableInput = true;
                SrcUtmField.SetPaste(CBUTMPoint != null ? true : false);
                SrcUtmField.CBpointAction += new EventHandler<CBAttrib>(SrcUtmField_CBpointAction);
                SrcUtmField.getNewDatum += new EventHandler(bp1_ChangeDatum);
                // end of bp1 elements

                UtmZonePanel = new ZoneCMPanel(false);
                UtmZonePanel.ZoneList(30, 32);
                UtmZonePanel.setZoneCMPaneldata(vdObject.zoneCMInfo);
                // As in "GeoToMGRS", this MGRS field only carries the accuracy and is shown in the
                // compute panel.
                SrcMgrsField = new MGRSprojectionPanel(0);

                // end of bp2 element

                // bp3 first has old Destination (MGRScode and 3D UTM)

                DstMgrsField = new MGRSprojectionPanel(2);
                DstMgrsField.CBCopyPaste += new EventHandler<CBAttrib>(DstMgrsField_CBCopyPaste);
                DstMgrsField.SetPaste(false);
                DstMgrsField.Activate(false);

                DstUtmField = new Coordinator();
                DstUtmField.TypeOfCoordinate = CoordinateType.utm;
                DstUtmField.SetAccuracy(UserSettings.CartCoord, UserSettings.Height);
                DstUtmField.EnableHeight = false;
                DstUtmField.EnableInput = false;
                DstUtmField.EnableCM = true;
                DstUtmField.SetCMSizeLabel("deg");
                DstUtmField.SetPaste(false);
                DstUtmField.CBpointAction += new EventHandler<CBAttrib>(DstUTMField_CBpointAction);
                DstUtmField.getNewDatum += new EventHandler(bp3_ChangeDatum);
                SettingsTabToUse = 3;

            }

            #endregion

            #region BuildScreen

            // Build module panel 

            // bp1 is Source panel
            bp1 = new BasePanel1(this.SrcPanel);
            // PoiPanel is shown only when at least one POI database is known.
            if (storeListAvailable) bp1.AddPanelElement(PoiPanel);
            
            if (ActionIs.Equals("GeoToMGRS"))
            {
                bp1.AddPanelElement(SrcGeoField);
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                bp1.AddPanelElement(SrcMgrsField);
            }
            else if (ActionIs.Equals("UTMToMGRS"))
            { 
                // Only this mode shows the zone panel and McSfPanel1. McSfPanel1 receives the
                // source-side convergence and scale factor computed in NoLogCalculation.
                bp1.AddPanelElement(SrcUtmField);
                bp1.AddPanelElement(UtmZonePanel);
                bp1.AddPanelElement(McSfPanel1);
            }

            // Shown inactive. SetProjectionPaneldata pushes its data whenever the zone or
            // hemisphere changes, and UpdateParams reads it back.
            UTMProjectionParameters = new BaseProjectionPanel();
            UTMProjectionParameters.TypeOfProjection = BaseProjectionPanel.ProjectionType.Utm;
            UTMProjectionParameters.SetAccurayGeofields(UserSettings.GeoCoord, UserSettings.Height);
            UTMProjectionParameters.SetAccuracyUTM(UserSettings.CartCoord);
            UTMProjectionParameters.SetAccuracyScaleFactor("4");
            UTMProjectionParameters.SetAccuracyScale("0");
            UTMProjectionParameters.Activate(false);
            UTMProjectionParameters.UtmPanelMode = true;

            // bp2 is Compute panel
            bp2 = new BasePanel2(null);   // no compute options at the moment
            // In "MGRSToGeo" SrcMgrsField already sits in bp1, so it is added here only in the
            // other two modes.
            if (!ActionIs.Equals("MGRSToGeo")) bp2.AddPanelElement(SrcMgrsField);
            bp2.AddPanelElement(UTMProjectionParameters);
            
            // bp3 is Destination panel
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);
            bp3 = new BasePanel3(this.DstPanel);
            if (ActionIs.Equals("GeoToMGRS") || ActionIs.Equals("UTMToMGRS"))
            {
                bp3.AddPanelElement(DstMgrsField);
                bp3.AddPanelElement(DstUtmField);
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                bp3.AddPanelElement(DstUtmField);
                bp3.AddPanelElement(DstGeoField);
            }
            bp3.AddPanelElement(McSfPanel2);

            // The POI list is loaded before UpdateView(false) pushes the full vdObject state into
            // every field, including the source ones.
            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView(false);

            // Non-null only in "GeoToMGRS". These DataChanged handlers, like the "UTMToMGRS" ones
            // below, are attached after UpdateView(false), so any change events raised while the
            // initial values are pushed do not reach them.
            if (SrcGeoField != null)
            {
                SrcGeoField.DataChanged += new EventHandler<ChangedDataType>(SrcGeoField_DataChanged);
            }

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;

            // Compute button presses arrive through StartCompute.
            this.StartCompute += new EventHandler(VV_MGRSprojection_StartCompute);

            if (ActionIs.Equals("UTMToMGRS"))
            {
                UtmZonePanel.ZoneChanged += new EventHandler<ZoneInfo>(UtmZonePanel_ZoneChanged);
                SrcUtmField.DataChanged += new EventHandler<ChangedDataType>(SrcUtmField_DataChanged);
            }
            #endregion
        }

        /// <summary>
        /// Empty: typing into the MGRS source field neither clears results nor updates vdObject.
        /// The code is picked up by UpdateParams when it is needed.
        /// </summary>
        private void SrcMgrsField_MGRSTextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any change clears the results first. A datum change refreshes the whole view, a
        /// longitude edit stores the point and recomputes the zone, and a hemisphere switch resets
        /// the destination UTM point.
        /// </summary>
        private void SrcGeoField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                bool noupdatedownpanelthree = true;
                CleanResult();
                if (e.type == ChangedDataType.cdt.datum)
                {
                    vdObject.SourceGeoDatum = e.NewListItem;
                    noupdatedownpanelthree = false;
                }
                else if (e.IsLongitudeDegrees())
                {
                    vdObject.SourceGeoPointObject = SrcGeoField.Point;
                    SrcGeoField_LongitudeDegChanged();
                }
                else if (e.type == ChangedDataType.cdt.hem)
                {
                    // Example: a latitude of -33.9 gives zoneSouth true, so the destination
                    // becomes {NaN, NaN, NaN, 1.0}. A northern point stores 0.0 in element 3.
                    bool zoneSouth = (SrcGeoField.Point as GeoCoordinate).GeoLat < 0.0;
                    double[] dstPoint = new double[4];
                    dstPoint[0] = dstPoint[1] = dstPoint[2] = double.NaN;
                    dstPoint[3] = zoneSouth ? 1.0 : 0.0;
                    vdObject.ChangeHemisphere(zoneSouth);
                    vdObject.DestinationUTMPoint = dstPoint;
                    UTMProjectionParameters.SetProjectionPaneldata(vdObject.ProjectionParameters);
                }
                // true refreshes only the destination, so the field being edited is not
                // overwritten. After a datum change the source fields and the projection panel are
                // rewritten too.
                UpdateView(noupdatedownpanelthree);
            }
        }

        /// <summary>
        /// Reached only through SetDatum. UpdateParams runs first so that the code typed in the
        /// source field is saved before UpdateView(false) writes vdObject back into that field.
        /// </summary>
        private void SrcMgrsField_DataChanged(object sender, ChangedDataType e)
        {
            UpdateParams();
            CleanResult();
            vdObject.MGRSDatum = e.NewListItem;
            UpdateView(false);
        }

        /// <summary>
        /// Works like SrcGeoField_DataChanged, but the hemisphere comes from the UTM point's Hem
        /// text: "s" or "S" means south, and any other value means north. The destination point is
        /// not reset here.
        /// </summary>
        private void SrcUtmField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                bool noupdatedownpanelthree = true;

                CleanResult();
                if (e.type == ChangedDataType.cdt.datum)
                {
                    vdObject.SourceUTMDatum = e.NewListItem;
                    noupdatedownpanelthree = false;
                }
                else if (e.type == ChangedDataType.cdt.hem)
                {
                    bool zoneSouth = ((SrcUtmField.Point as UTMCoordinate).Hem.ToUpper()).CompareTo("S") == 0;
                    vdObject.ChangeHemisphere(zoneSouth);
                    UTMProjectionParameters.SetProjectionPaneldata(vdObject.ProjectionParameters);
                }

                UpdateView(noupdatedownpanelthree);
            }
        }

        /// <summary>
        /// Skipped for an invalid source point. Element 1 of the array from ZoneCmAtGeoCoordinate
        /// goes to ProjectionParameters.ZoneChanged, the same call that UtmZonePanel_ZoneChanged
        /// feeds with a signed central meridian. The projection panel is then refreshed.
        /// </summary>
        private void SrcGeoField_LongitudeDegChanged()
        {
            if (IsValidPoint(vdObject.SourceGeoPoint))
            {
                PCTransGeodetic.PCTransGeodetic PcTg = new PCTransGeodetic.PCTransGeodetic();
                int[] ZoneCmCal = PcTg.ZoneCmAtGeoCoordinate(vdObject.SourceGeoPoint, false, 0);

                vdObject.ProjectionParameters.ZoneChanged(ZoneCmCal[1]);
                UTMProjectionParameters.SetProjectionPaneldata(vdObject.ProjectionParameters);
            }
        }

        /// <summary>
        /// The central meridian text ends in a direction letter: "9E" gives 9.0 and "75W" gives
        /// -75.0, and any letter other than "E" counts as west. Parsing uses the invariant culture,
        /// so a dot decimal works in every locale. The text needs at least one character, or
        /// Substring throws.
        /// </summary>
        private void UtmZonePanel_ZoneChanged(object sender, ZoneInfo e)
        {
            if (e != null)
            {
                double faktor = (e.cm.Substring(e.cm.Length - 1, 1) == "E") ? 1.0 : -1.0;
                string nums = e.cm.Remove(e.cm.Length - 1, 1);
                vdObject.ProjectionParameters.ZoneChanged(Convert.ToDouble(nums, System.Globalization.CultureInfo.InvariantCulture) * faktor);
                UTMProjectionParameters.SetProjectionPaneldata(vdObject.ProjectionParameters);

                CleanResult();
                UpdateView(true);  // only the Destination will be update, because that the result
            }
        }

        /// <summary>
        /// An empty name is ignored. Only "GeoToMGRS" and "UTMToMGRS" run a geometry query; in
        /// "MGRSToGeo" selectedPLCP1 keeps its previous value and is handed to PoiPanel as it is.
        /// </summary>
        private void RefreshPoiList(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                if (ActionIs.Equals("GeoToMGRS"))
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                }
                else if (ActionIs.Equals("UTMToMGRS"))
                {
                    selectedPLCP1 = KnownPOIDB.SetGeometryQuery("utm_POINT", PoiInput1Store);
                }

                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        /// <summary>
        /// Reads the fields first, then stores the source feature with the source datum of the
        /// mode: SourceUTMDatum in "UTMToMGRS", SourceGeoDatum otherwise. A null feature from
        /// BP1_ToFeature means invalid input, and only an error is shown.
        /// </summary>
        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string poiDatum = ActionIs.Equals("UTMToMGRS") ? vdObject.SourceUTMDatum : vdObject.SourceGeoDatum;
            PcxFeature pcxPOIfeature = BP1_ToFeature(false);

            if (pcxPOIfeature != null)
                StoreFeatureToDB(pcxPOIfeature, poiDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("MGRSprojection", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Uses the same datum and feature rules as SrcPanel_StorePOI, but updates the existing POI
        /// entry.
        /// </summary>
        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string poiDatum = ActionIs.Equals("UTMToMGRS") ? vdObject.SourceUTMDatum : vdObject.SourceGeoDatum;
            PcxFeature pcxPOIfeature = BP1_ToFeature(false);

            if (pcxPOIfeature != null)
                UpdateFeature(pcxPOIfeature, poiDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            else
                notify("MGRSprojection", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();

            // The bounds column follows the source geometry: geographic for "GeoToMGRS", UTM for
            // every other mode.
            string boundsColumn = ActionIs.Equals("GeoToMGRS") ? "geo_POINT" : "utm_POINT";
            FilterFeature(PoiInput1Store, boundsColumn);
        }

        /// <summary>
        /// Once a clipboard action has happened, the source field keeps paste enabled.
        /// </summary>
        private void SrcMgrsField_CBCopyPaste(object sender, CBAttrib e)
        {
            SrcMgrsField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void SrcGeoField_CBpointAction(object sender, CBAttrib e)
        {
            SrcGeoField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void SrcUtmField_CBpointAction(object sender, CBAttrib e)
        {
            SrcUtmField.SetPaste(true);
            CopyPastePoint(e);
        }

        /// <summary>
        /// Only the first added item is used. In "GeoToMGRS" the geographic point is set. Otherwise
        /// the UTM point is set, the zone panel is moved to that point's central meridian, and the
        /// panel is read back so vdObject.zoneCMInfo matches it. UpdateView() with no argument
        /// refreshes both source and destination.
        /// </summary>
        private void Poi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // read the feature and put it on...

            if (e.AddedItems.Count > 0)
            {
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings);
                if (ActionIs.Equals("GeoToMGRS"))
                {
                    vdObject.SourceGeoPointObject = fc.Point();
                }
                else
                {
                    vdObject.SourceUTMPointObject = fc.Point();
                    UtmZonePanel.setZoneCMPanelData(vdObject.SourceUTMCM);
                    vdObject.zoneCMInfo = UtmZonePanel.getZoneCMPaneldata();
                }
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                RefreshPoiList(e.AddedItems[0].ToString());
        }

        /// <summary>
        /// UpdateParams keeps the current inputs. The later SetDatum goes through a handler that
        /// ends in UpdateView, which would otherwise restore older values from vdObject.
        /// </summary>
        private void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 1;

            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// With template true, the feature is built from whatever vdObject holds. With template
        /// false, it is built only for a valid point or a non-empty MGRS code, and null is returned
        /// otherwise. An unknown mode always returns null.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool RC1 = true; // template has always datum
            PcxFeature pcxPOIfeature = null;

            if (template == RC1)
            {
                if (ActionIs.Equals("GeoToMGRS"))
                {
                    pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxPOIfeature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                }
                else if (ActionIs.Equals("MGRSToGeo"))
                {
                    pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.na);
                    pcxPOIfeature.CreateMgrsCode(vdObject.MGRSCodeString, vdObject.MGRSAccuracy);
                }
                else if (ActionIs.Equals("UTMToMGRS"))
                {
                    pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.utm);
                    pcxPOIfeature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                }
            }
            else
            {
                if (ActionIs.Equals("GeoToMGRS"))
                {
                    if (IsValidPoint(vdObject.SourceGeoPoint))
                    {
                        pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.geo);
                        pcxPOIfeature.CreatePointFeature(vdObject.SourceGeoPoint, PcxFeature.metricUnit.deg);
                    }
                }
                else if (ActionIs.Equals("MGRSToGeo"))
                {
                    if (vdObject.MGRSCodeString.Length > 0)
                    {
                        pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.na);
                        pcxPOIfeature.CreateMgrsCode(vdObject.MGRSCodeString, vdObject.MGRSAccuracy);
                    }
                }
                else if (ActionIs.Equals("UTMToMGRS"))
                {
                    if (IsValidPoint(vdObject.SourceUTMPoint))
                    {
                        pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.utm);
                        pcxPOIfeature.CreatePointFeature(vdObject.SourceUTMPoint, PcxFeature.metricUnit.m);
                    }
                }
            }

            return pcxPOIfeature;
        }

        /// <summary>
        /// Builds the input featureset for batches and schemas. "GeoToMGRS" adds the source point
        /// first and then an MGRS code feature holding the current code. "MGRSToGeo" adds only the
        /// MGRS code feature, whatever its content. "UTMToMGRS" adds an MGRS code feature with an
        /// empty code and the zone array, then the source point.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement fSet = new XElement("featureset");

            PcxFeature pcxPOIfeature1 = null;
            PcxFeature pcxPOIfeature2 = null;

            if (ActionIs.Equals("GeoToMGRS"))
            {
                pcxPOIfeature1 = BP1_ToFeature(template);
                if (pcxPOIfeature1 != null)
                {
                    fSet.Add(pcxPOIfeature1.Feature());
                    pcxPOIfeature2 = new PcxFeature(PcxFeature.SpecialType.na);
                    pcxPOIfeature2.CreateMgrsCode(vdObject.MGRSCodeString, vdObject.MGRSAccuracy);
                    fSet .Add(pcxPOIfeature2.Feature());
                }
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                pcxPOIfeature1 = new PcxFeature(PcxFeature.SpecialType.na);
                pcxPOIfeature1.CreateMgrsCode(vdObject.MGRSCodeString, vdObject.MGRSAccuracy);
                fSet.Add(pcxPOIfeature1.Feature());
            }
            else
            {
                double[] srcPoint = vdObject.SourceUTMPoint;
                // For an invalid UTM point the featureset stays empty. CreateBatchContent then
                // returns it unchanged, and the batch callers report an error.
                if( IsValidPoint(srcPoint))
                {
                    // GetZoneParameters moves the easting extension from srcPoint into the zone
                    // array and zeroes that element of srcPoint.
                    int[] zone = GetZoneParameters(ref srcPoint);

                    pcxPOIfeature1 = new PcxFeature(PcxFeature.SpecialType.na);
                    pcxPOIfeature1.CreateMgrsCode("", vdObject.MGRSAccuracy, zone);
                    fSet.Add(pcxPOIfeature1.Feature());

                    pcxPOIfeature2 = BP1_ToFeature(template);
                    fSet.Add(pcxPOIfeature2.Feature());
                }
            }

            return fSet;
        }

        /// <summary>
        /// Reached only through SetDatum. The destination UTM datum and the MGRS datum are kept
        /// equal. The shown MGRS field is cleared to match the code that CleanResult has already
        /// emptied.
        /// </summary>
        private void DstUtmField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            vdObject.DestinationUTMDatum = e.NewListItem;
            vdObject.MGRSDatum = e.NewListItem;
            DstMgrsField.CleanField();
            UpdateView(true);
        }

        /// <summary>
        /// Reached only through SetDatum in "MGRSToGeo". The destination geographic and UTM datums
        /// are kept equal.
        /// </summary>
        private void DstGeoField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
            vdObject.DestinationGeoDatum = e.NewListItem;
            vdObject.DestinationUTMDatum = e.NewListItem;
            UpdateView(true);
        }

        /// <summary>
        /// Only "MGRSToGeo" produces a destination feature (the geographic result), so in the other
        /// modes this always ends in the error notification. The feature is stored into
        /// PoiInput1Store, tagged with PoiSourceOpt2.
        /// </summary>
        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string poiDatum = ActionIs.Equals("MGRSToGeo") ? vdObject.DestinationGeoDatum : vdObject.DestinationUTMDatum;
            PcxFeature pcxPOIfeature = BP3_ToFeature();
            if (pcxPOIfeature != null)
                StoreFeatureToDB(pcxPOIfeature, poiDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("MGRSprojection", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Same as DstPanel_StorePOI, but updates the existing entry.
        /// </summary>
        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();

            string poiDatum = ActionIs.Equals("MGRSToGeo") ? vdObject.DestinationGeoDatum : vdObject.DestinationUTMDatum;
            PcxFeature pcxPOIfeature = BP3_ToFeature();

            if (pcxPOIfeature != null)
                UpdateFeature(pcxPOIfeature, poiDatum, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            else
                notify("MGRSprojection", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Destination fields forward clipboard actions without changing their paste state.
        /// </summary>
        private void DstMgrsField_CBCopyPaste(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void DstGeoField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void DstUTMField_CBpointAction(object sender, CBAttrib e)
        {
            CopyPastePoint(e);
        }

        private void bp3_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            SetDatumForPanelX = 3;

            if (ChangeDatum != null)
                ChangeDatum(this, e);
        }

        /// <summary>
        /// Returns null for an invalid destination point, and for every mode other than
        /// "MGRSToGeo".
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            PcxFeature pcxPOIfeature = null;

            if (ActionIs.Equals("MGRSToGeo"))
            {
                if (IsValidPoint(vdObject.DestinationGeoPoint))
                {
                    pcxPOIfeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    pcxPOIfeature.CreatePointFeature(vdObject.DestinationGeoPoint, PcxFeature.metricUnit.deg);
                }
            }

            return pcxPOIfeature;
        }

        /// <summary>
        /// Builds {zone number, central meridian, easting extension, 0} from vdObject.zoneCMInfo;
        /// the int cast truncates the meridian toward zero, so 4.5 becomes 4. The extension is read
        /// from element 3 of a 4-element point and from element 2 otherwise, multiplied by 10 and
        /// truncated, so 0.5 gives 5. That element is then set to 0 in the caller's array, so the
        /// point needs at least three elements.
        /// </summary>
        int[] GetZoneParameters(ref double[] srcpoint)
        {
            int[] zone = new int[] { vdObject.zoneCMInfo.ZoneNumber, (int)vdObject.zoneCMInfo.CentralMeridian, 0, 0 };

            int indEasingPostion = 2;
            if (srcpoint.Length == 4)
            {
                indEasingPostion = 3;
            }
            zone[2] = (int)(srcpoint[indEasingPostion] * 10.0);  // great grid easting extension
            srcpoint[indEasingPostion] = 0.0;

            zone[3] = 0;  // great grid northing extension

            return zone;
        }

        /// <summary>
        /// Copies the panels of the current mode into vdObject, and must run before anything reads
        /// inputs from vdObject. The MCSF values, projection parameters and destination UTM point
        /// are copied in every mode, so DstUtmField and UTMProjectionParameters must exist.
        /// </summary>
        private void UpdateParams()
        {
            if (ActionIs.Equals("GeoToMGRS"))
            {
                vdObject.SourceGeoPointObject = SrcGeoField.Point;
                vdObject.MGRSAccuracy = SrcMgrsField.Accuracy;
                vdObject.MGRSDatum = DstMgrsField.Datum;
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                vdObject.MGRSCodeString = SrcMgrsField.MGRSCodeString;
                vdObject.DestinationGeoPointObject = DstGeoField.Point;
                vdObject.MGRSDatum = SrcMgrsField.Datum;
            }
            else if (ActionIs.Equals("UTMToMGRS"))
            {
                vdObject.SourceUTMPointObject = SrcUtmField.Point;
                vdObject.zoneCMInfo = UtmZonePanel.getZoneCMPaneldata(); 
                vdObject.MGRSAccuracy = SrcMgrsField.Accuracy;
                vdObject.MGRSDatum = DstMgrsField.Datum;
            }

            vdObject.McSf1Values = McSfPanel1.Values;
            vdObject.McSf2Values = McSfPanel2.Values;
            vdObject.ProjectionParameters = (UTMDO)UTMProjectionParameters.GetProjectionPaneldata();

            vdObject.DestinationUTMPointObject = DstUtmField.Point;
        }

        /// <summary>
        /// Works in the opposite direction to UpdateParams. dstOnly true skips the source fields
        /// and the projection panel, leaving the user's typing untouched. The destination fields,
        /// DstUtmField's central meridian and both MCSF panels are rewritten every time.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (ActionIs.Equals("GeoToMGRS"))
            {
                if (!dstOnly)
                {
                    SrcGeoField.Point = vdObject.SourceGeoPointObject;
                    SrcMgrsField.Accuracy = vdObject.MGRSAccuracy;
                }

                DstMgrsField.MGRSCodeString = vdObject.MGRSCodeString;
                DstMgrsField.Datum = vdObject.MGRSDatum;
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                if (!dstOnly)
                {
                    SrcMgrsField.MGRSCodeString = vdObject.MGRSCodeString;
                    SrcMgrsField.Datum = vdObject.MGRSDatum;
                }
                    
                DstGeoField.Point = vdObject.DestinationGeoPointObject;
            }
            else if (ActionIs.Equals("UTMToMGRS"))
            {
                if (!dstOnly)
                {
                    SrcUtmField.Point = vdObject.SourceUTMPointObject;
                    SrcMgrsField.Accuracy = vdObject.MGRSAccuracy;
                }
                   
                DstMgrsField.MGRSCodeString = vdObject.MGRSCodeString;
                DstMgrsField.Datum = vdObject.MGRSDatum;
            }

            DstUtmField.Point = vdObject.DestinationUTMPointObject;
            DstUtmField.CM = vdObject.ProjectionParameters.CePaMe.GeoLon;

            if (!dstOnly)
            {
                UTMProjectionParameters.SetProjectionPaneldata(vdObject.ProjectionParameters);
            } 

            McSfPanel1.Values = vdObject.McSf1Values;
            McSfPanel2.Values = vdObject.McSf2Values;
        }

        /// <summary>
        /// Clears results only. In "MGRSToGeo" the MGRS code is the input, so the destination
        /// points are cleared instead; the other modes clear the code and the UTM result. Both MCSF
        /// value sets are cleared in every mode.
        /// </summary>
        private void CleanResult()
        {
            if (ActionIs.Equals("MGRSToGeo"))
            {
                vdObject.DestinationUTMPointClean();
                vdObject.DestinationGeoPointClean();
            }
            else
            {
                vdObject.MGRSCodeString = "";
                vdObject.DestinationUTMPointClean();
            }
            vdObject.MCSFInfo1ValuesClean();
            vdObject.MCSFInfo2ValuesClean(); 
        }

        /// <summary>
        /// UpdateParams runs before CleanResult, so the inputs are captured from the fields and
        /// only the old results are dropped. A batch is used when calculations are logged, input
        /// comes from a file or POIs are exported; otherwise NoLogCalculation computes in place and
        /// updates the view.
        /// </summary>
        private void VV_MGRSprojection_StartCompute(object sender, EventArgs e)
        {
            UpdateParams();
            CleanResult();
            Wait(true);

            if (UserSettings.LogCalculations || IsInputWithFile() || ExportPoi)
            {
                if (ExportPoi)
                {
                    CreateExportPoiSelection();
                }
                XElement newXBatch = CreateBatchContent();
                if (newXBatch.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(newXBatch, UserSettings.IO_format);  // Start batch proces @ CALLEE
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

            // The file input choice is reset after each run, whether batch or in memory.
            SrcPanel.ResetFileInputSelection();
            Wait(false);
        }

        /// <summary>
        /// Computes the result of the current mode in memory. RC1 becomes true only when every
        /// needed CRS could be built and the transforms ran; otherwise a single "No proper input
        /// value" error is shown. Datum IDs pass through cdRepository.CheckDatumID, and an empty
        /// answer counts as invalid.
        /// </summary>
        private void NoLogCalculation()
        {
            bool RC1 = false;
            double[] SRCpoint = null;
            int[] ZONE = null;
            TransformationParameters.TransformationParameters TBuilder = new TransformationParameters.TransformationParameters();
            Proj4Transformation.Proj4Transformation P4Trans = new Proj4Transformation.Proj4Transformation();
            PCTransGeodetic.PCTransGeodetic PcTg = new PCTransGeodetic.PCTransGeodetic();

            if (ActionIs.Equals("GeoToMGRS"))
            {
                SRCpoint = vdObject.SourceGeoPoint;
                string SrcDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                string DstDatumUTM = cdRepository.CheckDatumID(vdObject.DestinationUTMDatum);
                if (IsValidPoint(SRCpoint) && SrcDatum.Length > 0 && DstDatumUTM.Length > 0)
                {
                    // The zone comes from the geographic point, and SetUpsOrUtMparams uses it to
                    // set up UTM or UPS. "stere" replaces "tmerc" when UseUPS reports UPS.
                    ZONE = PcTg.ZoneCmAtGeoCoordinate(SRCpoint, false, 0);
                    vdObject.SetUpsOrUtMparams(ZONE);

                    string[] projParams = new string[0];   // empty array
                    string CRSsrc = TBuilder.CRSPCTrans(SrcDatum, "longlat", projParams);
                    string CRSDstU = TBuilder.CRSPCTrans(DstDatumUTM, "longlat", projParams);

                    string projMeth = "tmerc";
                    if (vdObject.UseUPS()) projMeth = "stere";

                    // CRSsrc and CRSDstU are geographic on the source and destination datums.
                    // CRSUtm is the projection on the destination datum, so one transform both
                    // changes datum and projects.
                    projParams = vdObject.ProjectionParamsForCRS_sa(false);
                    string CRSUtm = TBuilder.CRSPCTrans(DstDatumUTM, projMeth, projParams);
                    if (CRSsrc != null && CRSUtm != null)
                    {
                        double[] hlpPoint = Check3elementsPoint(SRCpoint);

                        // define point
                        double[] pointCalculated = P4Trans.Transform(CRSsrc, hlpPoint, CRSUtm);
                        // Element 2 of the result is replaced by a hemisphere flag. A latitude
                        // (hlpPoint[1]) of -12.5 gives 1.0; any latitude of 0 or more gives 0.0.
                        pointCalculated[2] = (hlpPoint[1] < 0.0) ? 1.0 : 0.0;
                        vdObject.DestinationUTMPoint = pointCalculated;

                        // define the MGRScode
                        AxisAndFlattening cratio = GetAxisFlat(CRSsrc);
                        // The ellipsoid passed to MGRSEncode is taken from the source geographic
                        // CRS.
                        vdObject.MGRSCodeString = PcTg.MGRSEncode(vdObject.MGRSAccuracy, ZONE, SRCpoint, vdObject.DestinationUTMPoint, cratio.Ellips);

                        if (!String.IsNullOrEmpty(CRSDstU)) // was last definition
                        {
                            // Convergence and scale factor use the point on the destination datum
                            // in geographic form. The scale factor is given the projected easting
                            // minus the false easting.
                            double[] calcUTM2 = P4Trans.Transform(CRSsrc, hlpPoint, CRSDstU);
                            cratio = GetAxisFlat(CRSDstU);
                            vdObject.McSf2Values.Mc = PcTg.ConvergenceUTM(cratio.Flattening, calcUTM2[1], calcUTM2[0], false, vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                            vdObject.McSf2Values.Sf = PcTg.ScaleFactorUTM(cratio.Axis, cratio.Flattening, calcUTM2[1], false, vdObject.ProjectionParameters.ScaleFactor, pointCalculated[0] - vdObject.ProjectionParameters.FalseEasting);
                        }

                        RC1 = true;
                    }
                }
            }
            else if (ActionIs.Equals("MGRSToGeo"))
            {
                string SrcDatumUTM = cdRepository.CheckDatumID(vdObject.MGRSDatum);
                string DstDatum = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                // Requires a non-empty code made only of digits and capital letters, and non-empty
                // datum IDs for both the MGRS and the destination datum.
                if (vdObject.MGRSCodeString != null && vdObject.MGRSCodeString.Length > 0 && CheckMGRSStringInput(vdObject.MGRSCodeString)
                                                    && SrcDatumUTM.Length > 0 && DstDatum.Length > 0)
                {
                    double[] MGinfo = new double[10];
                    MGinfo = PcTg.MGRSDecode(vdObject.MGRSCodeString);

                    double[] hlpPoint = new double[3]; // easting, northing and height
                    hlpPoint[0] = MGinfo[4]; //easting en northing to be converted
                    hlpPoint[1] = MGinfo[5];
                    hlpPoint[2] = 0.0;

                    vdObject.SetUtMOrUpsparams(MGinfo);
                    string[] projParams = new string[0];   // empty array
                    string sourceUTM = TBuilder.CRSPCTrans(SrcDatumUTM, "longlat", projParams);    

                    string projMeth = "tmerc";
                    if (vdObject.UseUPS()) projMeth = "stere";

                    projParams = vdObject.ProjectionParamsForCRS_sa(false);
                    string utmCRS = TBuilder.CRSPCTrans(SrcDatumUTM, projMeth, projParams);
                    if (sourceUTM != null && utmCRS != null)
                    {
                        // Elements 4 and 5 of the decoded array are run from the geographic CRS to
                        // the projected CRS on the MGRS datum. They are written back before
                        // MGRSDecodeP2 completes the decode with the destination ellipsoid.
                        double[] transtogeoformat = P4Trans.Transform(sourceUTM, hlpPoint, utmCRS);
                        MGinfo[4] = transtogeoformat[0];  // this is UTM easting
                        MGinfo[5] = transtogeoformat[1];  // this is UTM northing

                        projParams = new string[0];
                        string DstCRS = TBuilder.CRSPCTrans(DstDatum, "longlat", projParams);
                        AxisAndFlattening cratio = GetAxisFlat(DstCRS);
                        double[] MGinfo2 = PcTg.MGRSDecodeP2(MGinfo, cratio.Ellips);

                        vdObject.SetUtMOrUpsparamsP2(MGinfo2);

                        //
                        // Now MGinfo2[2] and MGinfo2[3] have the geographical values.
                        //
                        transtogeoformat = new double[3];

                        transtogeoformat[0] = MGinfo2[2]; // longitude
                        transtogeoformat[1] = MGinfo2[3]; // latitude
                        transtogeoformat[2] = 0.0;

                        // From here the projected CRS is the source of the remaining transforms.
                        // DestinationUTMPoint is assigned the transtogeoformat array that is
                        // passed to the transform into DestinationGeoPoint.
                        sourceUTM = utmCRS;

                        projParams = new string[0];
                        string DstCRS1 = TBuilder.CRSPCTrans(DstDatum, "longlat", projParams);
                        string SrcCRS = TBuilder.CRSPCTrans(SrcDatumUTM, "longlat", projParams);
                        if (DstCRS1 != null)
                        {
                            vdObject.DestinationGeoPoint = P4Trans.Transform(sourceUTM, transtogeoformat, DstCRS1);
                            vdObject.DestinationUTMPoint = transtogeoformat;

                            if (!String.IsNullOrEmpty(SrcCRS)) // was last definition
                            {
                                // In this mode the convergence and scale factor go to McSf2Values
                                // and use the geographic CRS on the MGRS datum.
                                double[] calcUTM2 = P4Trans.Transform(sourceUTM, transtogeoformat, SrcCRS);
                                cratio = GetAxisFlat(SrcCRS);
                                vdObject.McSf2Values.Mc = PcTg.ConvergenceUTM(cratio.Flattening, calcUTM2[1], calcUTM2[0], false, vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                                vdObject.McSf2Values.Sf = PcTg.ScaleFactorUTM(cratio.Axis, cratio.Flattening, calcUTM2[1], false, vdObject.ProjectionParameters.ScaleFactor, transtogeoformat[0] - vdObject.ProjectionParameters.FalseEasting);
                            }

                            RC1 = true;
                        }
                    }
                }
            }
            else if (ActionIs.Equals("UTMToMGRS"))
            {
                SRCpoint = vdObject.SourceUTMPoint;
                string SrcDatumUTM = cdRepository.CheckDatumID(vdObject.SourceUTMDatum);
                string DstDatum = cdRepository.CheckDatumID(vdObject.DestinationUTMDatum);
                if (IsValidPoint(SRCpoint) && SrcDatumUTM.Length > 0 && DstDatum.Length > 0)
                {
                    // The zone comes from the zone panel, not from the point. The easting
                    // extension is removed from SRCpoint before the point is projected back.
                    ZONE = GetZoneParameters(ref SRCpoint);

                    vdObject.SetUpsOrUtMparams(ZONE);

                    // The source projection is always built with "tmerc", using the zone taken
                    // from the panel.
                    string[] projParams = vdObject.ProjectionParamsForCRS_sa(false);
                    string sourceUTM = TBuilder.CRSPCTrans(SrcDatumUTM, "tmerc", projParams);

                    projParams = new string[0];   // empty array
                    string SrcCRS = TBuilder.CRSPCTrans(SrcDatumUTM, "longlat", projParams);
                    string SrcCRS2 = TBuilder.CRSPCTrans(SrcDatumUTM, "longlat", projParams);
                    string dstGeoCRS = TBuilder.CRSPCTrans(DstDatum, "longlat", projParams); 
                    if (sourceUTM != null && SrcCRS != null)
                    {
                        double[] hlpPoint = Check3elementsPoint(SRCpoint);
                        // Inverse projection to geographic coordinates on the source datum. The
                        // zone is then recomputed from that point with ZoneCmAtGeoCoordinate and
                        // SetUpsOrUtMparams runs again, so the destination zone may differ from
                        // the one chosen in the panel.
                        double[] DestinationGeoPoint = P4Trans.Transform(sourceUTM, hlpPoint, SrcCRS);

                        ZONE = PcTg.ZoneCmAtGeoCoordinate(DestinationGeoPoint, false, 0);
                        vdObject.SetUpsOrUtMparams(ZONE);

                        string geoCRS = SrcCRS;
                        AxisAndFlattening cratio = GetAxisFlat(geoCRS);

                        string projMeth = "tmerc";
                        if (vdObject.UseUPS()) projMeth = "stere";
                        projParams = vdObject.ProjectionParamsForCRS_sa(false);
                        // SrcCRS is reused for the destination projection on DstDatum. From here
                        // it is no longer the geographic source CRS; geoCRS keeps that one.
                        SrcCRS = TBuilder.CRSPCTrans(DstDatum, projMeth, projParams);
                        if (SrcCRS != null)
                        {
                           // define destination UTM
                            double[] pointCalculated = P4Trans.Transform(geoCRS, DestinationGeoPoint, SrcCRS);
                            pointCalculated[2] = (DestinationGeoPoint[1] < 0.0) ? 1.0 : 0.0;
                            double[] hlpPoint2 = Check3elementsPoint(pointCalculated);

                            // define the MGRScode
                            vdObject.MGRSCodeString = PcTg.MGRSEncode(vdObject.MGRSAccuracy, ZONE, DestinationGeoPoint, pointCalculated, cratio.Ellips);

                            // McSf1Values come from the source point on the source datum, and
                            // McSf2Values from the destination point on the destination datum,
                            // each with its own ellipsoid.
                            double[] CalcUTM2 = P4Trans.Transform(sourceUTM, hlpPoint, SrcCRS2);
                            cratio = GetAxisFlat(SrcCRS2);
                            vdObject.McSf1Values.Mc = PcTg.ConvergenceUTM(cratio.Flattening, CalcUTM2[1], CalcUTM2[0], false, vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                            vdObject.McSf1Values.Sf = PcTg.ScaleFactorUTM(cratio.Axis, cratio.Flattening, CalcUTM2[1], false, vdObject.ProjectionParameters.ScaleFactor, hlpPoint[0] - vdObject.ProjectionParameters.FalseEasting);

                            CalcUTM2 = P4Trans.Transform(SrcCRS, hlpPoint2, dstGeoCRS);
                            cratio = GetAxisFlat(dstGeoCRS);
                            vdObject.McSf2Values.Mc = PcTg.ConvergenceUTM(cratio.Flattening, CalcUTM2[1], CalcUTM2[0], false, vdObject.ProjectionParameters.CePaMe.GeoLon, false);
                            vdObject.McSf2Values.Sf = PcTg.ScaleFactorUTM(cratio.Axis, cratio.Flattening, CalcUTM2[1], false, vdObject.ProjectionParameters.ScaleFactor, hlpPoint2[0] - vdObject.ProjectionParameters.FalseEasting);
                            vdObject.DestinationUTMPoint = pointCalculated;

                            RC1 = true;
                        }
                    }
                }
            }

            if (RC1)
            {
                UpdateView(true);
            }
            else
            {
                notify("MGRSprojection", " ", "No proper input value", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Builds the batch request from CreateFeatureSet, as a template when input is read from a
        /// file. "GeoToMGRS" needs one step, from geographic coordinates to "tmerc" on the
        /// destination datum. "MGRSToGeo" adds a second step without data, going geographic to
        /// "tmerc" on the MGRS datum and then "tmerc" to geographic on the destination datum.
        /// "UTMToMGRS" likewise adds a second step, going "tmerc" to geographic on the source datum
        /// and then to "tmerc" on the destination datum.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature.SpecialType ts = PcxFeature.SpecialType.geo;
            PcxFeature.metricUnit tu = PcxFeature.metricUnit.deg;

            PcxFeature pipInput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature projInput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature pip = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
            PcxFeature pipOutput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            XElement newCStep = null;
            XElement newGStep = null;
            bool success = false;

            // If the featureset is empty or a datum ID is unknown, the featureset is returned
            // without batch flags. Callers detect an empty one with HasElements.
            XElement batchdata = CreateFeatureSet(IsInputWithFile());
            if (batchdata.HasElements)
            {
                if (ActionIs.Equals("GeoToMGRS"))
                {
                    string srcDatum = cdRepository.CheckDatumID(vdObject.SourceGeoDatum);
                    string dstDatumUtm = cdRepository.CheckDatumID(vdObject.DestinationUTMDatum);
                    if (srcDatum.Length > 0 && dstDatumUtm.Length > 0)
                    {
                        pipInput.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatum), "PCTrans");
                        projInput.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(dstDatumUtm), "PCTrans");
                        projInput.AddProj4ParamsToCRS(vdObject.ProjectionParamsForCRS(true));
                        ts = PcxFeature.SpecialType.utm;
                        tu = PcxFeature.metricUnit.m;

                        newCStep = CreateStep(pipInput, projInput, batchdata, FilesToCreate);
                        success = true;
                    }
                }
                else if (ActionIs.Equals("MGRSToGeo"))
                {
                    string srcDatumUtm = cdRepository.CheckDatumID(vdObject.MGRSDatum);
                    string dstDatum = cdRepository.CheckDatumID(vdObject.DestinationGeoDatum);
                    if (srcDatumUtm.Length > 0 && dstDatum.Length > 0)
                    {
                        pipInput.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");
                        projInput.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");
                        projInput.AddProj4ParamsToCRS(vdObject.ProjectionParamsForCRS(true));
                        newCStep = CreateStep(pipInput, projInput, batchdata, FilesToCreate);

                        pip.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");
                        pip.AddProj4ParamsToCRS(vdObject.ProjectionParamsForCRS(true));
                        pipOutput.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(dstDatum), "PCTrans");

                        newGStep = CreateStep(pip, pipOutput, null, FilesToCreate);

                        ts = PcxFeature.SpecialType.utm;
                        tu = PcxFeature.metricUnit.m;

                        success = true;
                    }
                }
                else if (ActionIs.Equals("UTMToMGRS"))
                {
                    string srcDatumUtm = cdRepository.CheckDatumID(vdObject.SourceUTMDatum);
                    string dstDatumUtm = cdRepository.CheckDatumID(vdObject.DestinationUTMDatum);
                    if (srcDatumUtm.Length > 0 && dstDatumUtm.Length > 0)
                    {
                        projInput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

                        projInput.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");
                        projInput.AddProj4ParamsToCRS(vdObject.ProjectionParamsForCRS(true));

                        pipInput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        pipInput.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");
                        newCStep = CreateStep(projInput, pipInput, batchdata, FilesToCreate);

                        pip = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        pip.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(srcDatumUtm), "PCTrans");

                        pipOutput = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);
                        pipOutput.CreateCoordinateReferenceSystem("tmerc", cdRepository.GetDatumString(dstDatumUtm), "PCTrans");
                        pipOutput.AddProj4ParamsToCRS(vdObject.ProjectionParamsForCRS(true));

                        newGStep = CreateStep(pip, pipOutput, null, FilesToCreate);

                        ts = PcxFeature.SpecialType.utm;
                        tu = PcxFeature.metricUnit.m;

                        success = true;
                    }
                }
            }

            if (success)
            {
                // Every successful mode targets UTM in metres. The flags also carry the file count
                // and the module id.
                XElement batchflags = new XElement("batchflags");
                batchflags.Add(new XElement("createFiles", FilesToCreate));
                batchflags.Add(new XElement("trxCode", Module.Id));
                batchflags.Add(new XElement("targetType", ts));
                batchflags.Add(new XElement("targetUnit", tu));
                return SetBatchInput(newCStep, newGStep, batchflags, Module.Name);
            }
            else
            {
                return batchdata;
            }
        }

        /// <summary>
        /// Accepts only ASCII digits and capital letters: ':' follows '9' and '[' follows 'Z', so
        /// the ranges are '0'-'9' and 'A'-'Z'. "33UXP0500" passes; lowercase letters, spaces and
        /// non-ASCII characters (which Encoding.ASCII turns into '?') fail. Once false, the result
        /// stays false, and an empty string returns true.
        /// </summary>
        private bool CheckMGRSStringInput(string mgrsIn)
        {
            bool Result = true;
            Byte[] mgrsStore = Encoding.ASCII.GetBytes(mgrsIn);

            foreach (Byte cix in mgrsStore)
            {
                char c = (char)cix;
                if (Result)
                {
                    if ((c >= '0' && c < ':') || (c >= 'A' && c < '['))
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns three values. For a longer array it takes elements 0, 1 and 3, dropping element
        /// 2; otherwise it returns the same array, not a copy. Example: {5.1, 52.3, 1.0, 40.0}
        /// becomes {5.1, 52.3, 40.0}.
        /// </summary>
        private double[] Check3elementsPoint(double[] Point)
        {
            double[] res = new double[3];

            if (Point.Count() > 3)
            {
                res[0] = Point[0];
                res[1] = Point[1];
                res[2] = Point[3];
            }
            else
            {
                res = Point;
            }

            return res;
        }

    }
}
