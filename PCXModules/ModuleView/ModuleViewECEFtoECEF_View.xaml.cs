/*
 * Provides a WPF screen that transforms one ECEF point from a source frame and epoch to a
 * destination frame and epoch. The view object vdObject is the shared state: UpdateParams copies
 * the source and destination fields and epochs into it, and UpdateView copies its points back into
 * the fields. Handlers for source edits, epoch changes and POI selection write into vdObject and
 * clear any earlier result. A compute either builds a batch XML document and hands it to
 * InvokeBatch, whose outcome returns through SetBatchResult, or transforms the single point
 * directly with Proj4Transformation. The destination panel then stores, updates or exports the
 * result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using PCXLibrary;
using PCXLibrary.POI;
using GeneralUserControls.NotificationCentre;
using TransformationParameters;
using FeatureXML.Entiteiten;
using GeneralControls;
using PCXDataLayer;
using PCXFeature;
using PCXModules.ModuleData;
using PCXUserControls;
using Proj4Transformation;

namespace PCXModules.ModuleView
{
    public partial class VV_ECEF_ECEF : BaseScreen
    {

        public event EventHandler ChangeDatum;

        BasePanel1 bp1;
        BasePanel2 bp2;
        BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private EpochTimeControl SrcFieldEpoch;

        private MenuPanel DstPanel;
        private Coordinator DstField;
        private EpochTimeControl DstFieldEpoch;

        vdECEFECEFTransformation vdObject;
        private int PasteForPointX;

        private module Module;
        private String ActionIs;

        public VV_ECEF_ECEF(vdECEFECEFTransformation VD, module moduleInfo, InfraProcessing pdl, Defaults userPrefs, DatumLibrary CDRepository, KnownDBHandler PoiDBs, ECEFCoordinate CBXYZPointA)
        {
            InitializeComponent();

            vdObject = VD;

            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;

            Module = moduleInfo;
            ActionIs = Module.Acronym();

            InitializeScreen(CBXYZPointA);

            // InitializeScreen runs before the panels are rendered, so bp1, bp2 and bp3 already
            // exist when this handler draws them.
            Loaded += new RoutedEventHandler(VV_ECEF_ECEF_Loaded);
        }

        private void VV_ECEF_ECEF_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        private void InitializeScreen(ECEFCoordinate CBXYZPointA)
        {
            FileWithInputData = null;
            FileForOutputData = null;

            // The POI picker panel is added to the source panel only when at least one POI
            // database name exists.
            bool poisAvailable = KnownPOIDB.DBNames().Count() > 0;
            bool poisEditable = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);

            SrcPanel = new MenuPanel(poisAvailable, poisEditable);
            SrcPanel.SetDefaultBP1();
            // Without batch data, -1 is passed as the type number.
            int typeNr = BatchData != null ? BatchData.GetTypeNr() : -1;
            SrcPanel.AddReadFile(typeNr, 2); // link to 3D ECEF
            SrcPanel.FilterPOI += new EventHandler(SrcPanel_FilterPOI);
            SrcPanel.UpdatePOI += new EventHandler(SrcPanel_UpdatePOI);
            SrcPanel.StorePOI += new EventHandler(SrcPanel_StorePOI);
            SrcPanel.ReadFlatFile += new EventHandler(SetInputFlatFile);
            SrcPanel.ReadXmlFile += new EventHandler(SetInputXmlFile);

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_DBSelectionChanged);
            PoiPanel.ChangePoi += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Poi_SelectionChanged);

            // Datum, epoch, point 1

            ActionHeader = Module.Name;

            SrcFieldEpoch = new EpochTimeControl();
            SrcFieldEpoch.DataChanged += SrcFieldEpoch_DataChanged;

            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.ecef;
            SrcField.SetAccuracy("4 decimal digits(x)", "m.xxxx");
            SrcField.EnableHeight = false;
            SrcField.EnableInput = true;
            // Paste starts enabled only when the caller supplied a clipboard point.
            SrcField.SetPaste(CBXYZPointA != null);
            SrcField.InitDatumList(vdObject.SourceECEFFrames, 0);
            SrcField.CBpointAction += new EventHandler<CBAttrib>(SrcXYZField_CBpointAction);

            // Datum, epoch, point 2         

            DstFieldEpoch = new EpochTimeControl();
            DstFieldEpoch.DataChanged += DstFieldEpoch_DataChanged;

            DstField = new Coordinator();
            DstField.TypeOfCoordinate = CoordinateType.ecef;
            DstField.SetAccuracy("4 decimal digits(x)", "m.xxxx");
            DstField.EnableHeight = false;
            // The destination is output only: input and paste are off, and its value comes from
            // vdObject after a compute.
            DstField.EnableInput = false;
            DstField.SetPaste(false);
            DstField.InitDatumList(vdObject.DestinationECEFFrames, 0);
            DstField.CBpointAction += new EventHandler<CBAttrib>(DstXYZField_CBpointAction);

            // data panel
            SettingsTabToUse = 3;

            bp1 = new BasePanel1(SrcPanel);
            if (poisAvailable)
                bp1.AddPanelElement(PoiPanel);
            bp1.AddPanelElement(SrcField);
            bp1.AddPanelElement(SrcFieldEpoch);

            bp2 = new BasePanel2(null);

            DstPanel = new MenuPanel(poisAvailable, poisEditable);
            DstPanel.AddUpdateDB();
            DstPanel.AddStoreDB();
            // Storing to a file is offered only when batch data exists and reports an output file.
            bool withStore = BatchData != null ? BatchData.HasOutputfile() : false;
            DstPanel.AddStoreFile(withStore);
            DstPanel.AddPOIExportFile();
            DstPanel.UpdatePOI += new EventHandler(DstPanel_UpdatePOI);
            DstPanel.StorePOI += new EventHandler(DstPanel_StorePOI);
            DstPanel.SaveToFile += new EventHandler(SetOutputFile);
            DstPanel.ExportPoiFile += new EventHandler(SetExportPOIfile);

            bp3 = new BasePanel3(DstPanel);
            bp3.AddPanelElement(DstField);
            bp3.AddPanelElement(DstFieldEpoch);

            RefreshPoiList(KnownPOIDB.activeStore);

            UpdateView();

            // These handlers are attached after the first UpdateView, so filling the fields at
            // start-up cannot reach them or clear a result.
            SrcField.DataChanged += SrcField_DataChanged;
            DstField.DataChanged += DstField_DataChanged;
            
            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            StartCompute += new EventHandler(VV_ECEF_ECEF_StartCompute);
        }



        #region Override

        /// <summary>
        /// Only the source field takes a pasted point, and only once SrcXYZField_CBpointAction has
        /// set PasteForPointX to 1. The destination clipboard action never sets this flag.
        /// </summary>
        public override void SetPointFromClipBoard(object PointFromCB)
        {
            if (PasteForPointX == 1)
                SrcField.Point = PointFromCB;
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        /// <summary>
        /// Parses the batch reply. If it holds a feature set with exactly one feature, the first
        /// feature element of each set becomes the destination point. Other replies report created
        /// batch or feature files, or the batch error. Any exception during parsing is shown as a
        /// notification instead of being thrown.
        /// </summary>
        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult myresult = new batchResult(batchResult);
                if (!myresult.IsError())
                {
                    if (myresult.IsFeature())
                    {
                        string msg = String.Empty;
                        if (myresult.HasOneFeature())
                        {
                            foreach (XElement fs in myresult.featureSet())
                            {
                                // The counter is reset for every feature set and only the element
                                // with f == 0 is used, so later features in the same set are
                                // skipped.
                                int f = 0;
                                foreach (XElement fi in fs.Elements("feature"))
                                {
                                    if (f == 0)
                                    {
                                        FeatureXML.Entiteiten.Point cp = new FeatureXML.Entiteiten.Point(myresult.pointA(fi), myresult.special(fi));
                                        double[] data = cp.PointInArray();

                                        vdObject.DestinationECEFPoint = data;

                                        f++;
                                    }
                                }
                            }
                            msg = "Action Logged in session file.";
                        }
                        else { msg = "Batch process done."; }
                        // view next point coordinate results

                        UpdateView(dstOnly:true);

                        notify("Batch", "", msg, NotificationDisplay.severity.information);
                    }
                    else
                    {
                        if (myresult.IsBatchFile())
                        {
                            notify("Batch", myresult.BatchFile(), "create file", NotificationDisplay.severity.information);
                        }
                        if (myresult.IsFeatureFile())
                        {
                            notify("Batch", myresult.FeatureFile(), "create file", NotificationDisplay.severity.information);
                        }
                    }
                }
                else
                {
                    notify("Batch", myresult.BatchError(), "Error in Batch", NotificationDisplay.severity.error);
                }
            }
            catch (System.Exception ex)
            {
                notify("Batch", ex.Message, "Batch result", NotificationDisplay.severity.error);
            }
        }

        /// <summary>
        /// Syncs the controls into vdObject before exposing it, so a calculation sees the current
        /// field values rather than those from the last event.
        /// </summary>
        public override void GetViewDataObject()
        {
            // used bij calculate
            UpdateParams();
            ViewDataObject = vdObject;
        }

        public override PCXLibrary.DataFormat GetIODataFormat()
        {
            return UserSettings.IO_format;
        }

        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        /// <summary>
        /// An empty batch element means no source feature could be built. In that case the batch is
        /// not started and an error is shown.
        /// </summary>
        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement sget = CreateBatchContent(FilesToCreate);
            if (sget.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(sget, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        #endregion Override

        #region panel_interaction

        /* EVENTS */
        #region EA_Source1

        private void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            // Syncs vdObject first, because BP1_ToFeature reads the source point from vdObject and
            // not from the field.
            UpdateParams();
            // Point a
            string Frame_a = vdObject.SourceECEFFrame;
            PcxFeature pFa = BP1_ToFeature();
            if (pFa != null)
            {
                StoreFeatureToDB(pFa, Frame_a, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else notify("ECEF to ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Point a
            string Frame_a = vdObject.SourceECEFFrame;
            PcxFeature pFa = BP1_ToFeature();
            if (pFa != null)
            {
                UpdateFeature(pFa, Frame_a, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else notify("ECEF to ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }

        private void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Filters for "geo_POINT" only when the module acronym is exactly "GeoToEcef"; every
            // other acronym filters for "ecef_POINT".
            string type = ActionIs.Equals("GeoToEcef") ? "geo_POINT" : "ecef_POINT";
            FilterFeature(PoiInput1Store, type);
        }

        private void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The current field values are captured before the source point is replaced, so the
            // destination and epoch values in vdObject stay current when UpdateView writes both
            // fields back.
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used, looked up by its string form in the known-POI
                // database.
                FeatureControl fc = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), String.Empty).FeatureGeo, UserSettings);
                vdObject.SourceECEFPointObject = fc.Point();
                UpdateView();
            }
        }

        private void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                RefreshPoiList(e.AddedItems[0].ToString());
        }

        private void RefreshPoiList(string DBName)
        {
            // A null or empty database name is ignored, which keeps the previous store and POI
            // list.
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("ecef_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        #endregion EA_Source1

        #region EA_Destination1

        private void DstPanel_StorePOI(object sender, EventArgs e)
        {
            // Syncs vdObject first, because BP3_ToFeature reads the destination point from
            // vdObject.
            UpdateParams();
            // Point a
            string Frame_a = vdObject.DestinationECEFFrame;
            PcxFeature pFa = BP3_ToFeature();
            if (pFa != null)
            {
                StoreFeatureToDB(pFa, Frame_a, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else notify("ECEF to ECEF", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        private void DstPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            // Point a
            string Frame_a = vdObject.DestinationECEFFrame;
            PcxFeature pFa = BP3_ToFeature();
            if (pFa != null)
            {
                UpdateFeature(pFa, Frame_a, Module.Name, PoiSourceOpt2, UserSettings.User, PoiInput1Store);
            }
            else notify("ECEF to ECEF", " ", "No proper output value", NotificationDisplay.severity.error);
        }

        #endregion EA_Destination1

        #region Controls

        #region BP1

        private void SrcXYZField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            // This flag makes SetPointFromClipBoard write the pasted point into the source field.
            PasteForPointX = 1;
            CopyPastePoint(e);
        }

        private void SrcFieldEpoch_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                // A new source epoch makes any earlier destination point stale, so the result is
                // cleared before the epoch is stored.
                CleanResult();

                vdObject.SourceEpoch = SrcFieldEpoch.SelectedEpoch;
                UpdateView(true);
            }
        }

        private void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                // Any change to the source field clears the result. The source frame is updated
                // only for a datum change that carries a non-empty item.
                CleanResult();
                if (!String.IsNullOrEmpty(e.NewListItem) && e.type == ChangedDataType.cdt.datum)
                {
                    vdObject.SourceECEFFrame = e.NewListItem;
                }
                UpdateView(true);
            }
        }

        /// <summary>
        /// In template mode a feature is built from the source point even when that point is not
        /// valid. Otherwise a feature is built only from a point that passes IsValidPoint, and null
        /// is returned for an invalid one. Because templateRequired is fixed at true, the inner
        /// check always passes when template is true.
        /// </summary>
        private PcxFeature BP1_ToFeature(bool template = false)
        {
            bool templateRequired = true;
            // return feature for output / store
            PcxFeature storeSource = null;

            if (template)
            {
                if (template == templateRequired)
                {
                    storeSource = new PcxFeature(PcxFeature.SpecialType.ecef);
                    storeSource.CreatePointFeature(vdObject.SourceECEFPoint, PcxFeature.metricUnit.m);
                }
            }
            else
            {
                if (IsValidPoint(vdObject.SourceECEFPoint))
                {
                    storeSource = new PcxFeature(PcxFeature.SpecialType.ecef);
                    storeSource.CreatePointFeature(vdObject.SourceECEFPoint, PcxFeature.metricUnit.m);
                }
            }

            return storeSource;
        }

        #endregion BP1

        #region BP3

        private void DstXYZField_CBpointAction(object sender, CBAttrib e)
        {
            DstField.SetPaste(true);
            CopyPastePoint(e);
        }

        private void DstFieldEpoch_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                CleanResult();

                vdObject.DestinationEpoch = DstFieldEpoch.SelectedEpoch;
                UpdateView(true);
            }
        }

        private void DstField_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null)
            {
                // Only a datum change with a non-empty item clears the result and sets the
                // destination frame. Changes of any other type leave the destination point in
                // place.
                if (!String.IsNullOrEmpty(e.NewListItem) && e.type == ChangedDataType.cdt.datum)
                {
                    CleanResult();

                    vdObject.DestinationECEFFrame = e.NewListItem;
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Returns null unless the destination point passes IsValidPoint, so storing or updating
        /// before a successful compute reports "No proper output value".
        /// </summary>
        private PcxFeature BP3_ToFeature()
        {
            // feature for output / store
            PcxFeature storeDest = null;
            if (IsValidPoint(vdObject.DestinationECEFPoint))
            {
                storeDest = new PcxFeature(PcxFeature.SpecialType.ecef);
                storeDest.CreatePointFeature(vdObject.DestinationECEFPoint, PcxFeature.metricUnit.m);
            }

            return storeDest;
        }

        #endregion BP3

        #region Update

        /// <summary>
        /// Copies both fields and both epochs into vdObject. The destination point is copied as
        /// well, so whatever the output field shows becomes vdObject's destination point.
        /// </summary>
        private void UpdateParams()
        {
            vdObject.SourceECEFPointObject = SrcField.Point;
            vdObject.SourceEpoch = SrcFieldEpoch.SelectedEpoch;
            vdObject.DestinationECEFPointObject = DstField.Point;
            vdObject.DestinationEpoch = DstFieldEpoch.SelectedEpoch;
        }

        /// <summary>
        /// With dstOnly the source field is left alone, so a result refresh never overwrites what
        /// the user entered as input.
        /// </summary>
        private void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                SrcField.Point = vdObject.SourceECEFPointObject;
            }

            DstField.Point = vdObject.DestinationECEFPointObject;
        }

        private void CleanResult()
        {
            vdObject.DestinationECEFPointClean();
        }

        #endregion Update

        #endregion Controls
        #endregion panel_interaction

        #region Start Process

        private void VV_ECEF_ECEF_StartCompute(object sender, EventArgs e)
        {
            // Parameters are synced and the old destination point is cleared before computing, so
            // a failed run cannot leave an earlier result on screen.
            UpdateParams();
            CleanResult();
            Wait(true);

            // The batch path is used when calculations are logged or the input comes from a file.
            // Otherwise the single point is transformed locally by NoLogCalculation.
            if (UserSettings.LogCalculations || IsInputWithFile())
            {
                // 1. get batch parameters

                if (ExportPoi)
                {
                    CreateExportPoiSelection();
                }

                XElement batch = CreateBatchContent();
                if (batch.HasElements)
                {
                    ViewDataObject = vdObject; // for session file
                    InvokeBatch(batch, UserSettings.IO_format);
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
            // The file input selection is reset after either path, so the next compute uses the
            // fields unless a file is chosen again.
            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }



        private void NoLogCalculation()
        {
            bool success = false;
            // no log, no input/output => single point, no transformation parameters
            double[] src_ecef = vdObject.SourceECEFPoint;
            // A local transform needs a valid source point and non-empty source and destination
            // frame strings. If any of these is missing, success stays false and an error is
            // shown.
            if (IsValidPoint(src_ecef))
            {
                if (vdObject.SourceFE.Length > 0 && vdObject.DestinationFE.Length > 0)
                {
                    Proj4Transformation.Proj4Transformation proj4 = new Proj4Transformation.Proj4Transformation();
                    string srcFE = vdObject.SourceFE;
                    string dstFE = vdObject.DestinationFE;
                    if ((srcFE != null) && (dstFE != null))
                    {
                        // The source point is converted from frame srcFE to frame dstFE. The
                        // returned XYZ becomes the destination point, and only the destination
                        // field is refreshed.
                        double[] xyz = proj4.TransformECEF(srcFE, src_ecef, dstFE);
                        vdObject.DestinationECEFPoint = xyz;
                        success = true;
                    }
                }
            }
            if (success){
                UpdateView(dstOnly: true);				
            }
            else notify("ECEF ECEF", " ", "No proper input value", NotificationDisplay.severity.error);
        }
        #endregion Start Process

        #region Batch

        /// <summary>
        /// Returns a "featureset" element that holds either one source point feature or nothing.
        /// The template flag is passed through, so with file input a feature is built even without
        /// a valid point in the field.
        /// </summary>
        private XElement CreateFeatureSet(bool template)
        {
            XElement pa = new XElement("featureset");
            // request source point type			
            PcxFeature pFa = BP1_ToFeature(template);
            if (pFa != null)
                pa.Add(pFa.Feature());
            return pa;
        }

        /// <summary>
        /// Wraps the source feature set with source and destination coordinate reference systems
        /// and "batchflags" into one step, then into the batch input. If no source feature could be
        /// built, it returns the empty feature set itself, so callers detect the failure through
        /// HasElements. FilesToCreate is 0 for a normal compute and is written to the "createFiles"
        /// flag.
        /// </summary>
        private XElement CreateBatchContent(int FilesToCreate=0)
        {
            // request source/dest point type
            PcxFeature.SpecialType st = PcxFeature.SpecialType.ecef;
            PcxFeature.metricUnit um = PcxFeature.metricUnit.m;

            PcxFeature pFaInfo = new PcxFeature(PcxFeature.FeatureType.point, PcxFeature.SpecialType.ecef);
            PcxFeature pFbInfo = new PcxFeature(PcxFeature.FeatureType.point, PcxFeature.SpecialType.ecef);

            bool add = false;
            // init xml container
            XElement pa = CreateFeatureSet(IsInputWithFile());
            if (pa.HasElements)
            {
                // beware, different frame types are allowed, but not of influence on  
                // computations here, meaning we do not transform anything! (and auto epoch adoption)
                pFaInfo.CreateCoordinateReferenceSystem("ecef",vdObject.SourceFE, "PCTrans");
                pFbInfo.CreateCoordinateReferenceSystem("ecef", vdObject.DestinationFE, "PCTrans");
                add = true;
            }

            // create batch container with calculation parameters
            if (add)
            {
                XElement trxparam = new XElement("batchflags");
                trxparam.Add(new XElement("createFiles", FilesToCreate));
                trxparam.Add(new XElement("trxCode", Module.Id));
                // The target type and unit are fixed at ECEF and metres for this module.
                trxparam.Add(new XElement("targetType", st));
                trxparam.Add(new XElement("targetUnit", um));


                /* step 1.
                 * pin |  3D input
                 * pout| 3D
                 */

                XElement step1 = CreateStep(pFaInfo, pFbInfo, pa, FilesToCreate);

                /* complete batch */

                XElement fQuery = null;
                // A null query is passed, so the batch input is built from step1 and the flags
                // alone.
                XElement trx = SetBatchInput(step1, fQuery, trxparam, Module.Name);
                return trx;
            }
            else return pa;

        }


        #endregion Batch

    }
}
