using PCXDataLayer;
using PCXLibrary;
using PCXModules.ModuleData;
using PCXUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml.Linq;
using PrivoZa;
using PCXFeature;
using PCTransGeodetic;
using GridService;
using TransformationParameters;
using System.Windows.Threading;

using GeneralUserControls.NotificationCentre;
using Worker = GeneralUserControls.NotificationCentre.NotificationWorker.NotificationWorker;
using Display = GeneralUserControls.NotificationCentre.NotificationDisplay;
using NotificationMessageList = GeneralUserControls.NotificationCentre.NotificationMessageList;
using Message = GeneralUserControls.NotificationCentre.Message;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for GC_CellTest.xaml
    /// </summary>
   public partial class GC_CellTest : BaseScreen
    {
        private BasePanel1 bp1;
        private BasePanel2 bp2;
        private BasePanel3 bp3;
        private MenuPanel SrcPanel;
        private KnownPLCPanel PoiPanel;
        private Coordinator SrcField;
        private StringBase InsideOutput;
        private PublicationPanel PubPanel;
        private vdGCCellTest vdObject;
        private bool CheckPaperCharts;
        private bool CleanResultAfterCalculation;
        private StringBase PubDetail;
        private SHG POIselection;

        //required by notifications
        private PCXLibrary.module Module;
        private String ActionIs;

        public event EventHandler ChangeDatum;

        public GC_CellTest(vdGCCellTest VD, PCXLibrary.module moduleInfo, InfraProcessing pdl, PCXLibrary.Defaults userPrefs, DatumLibrary CDRepository, PCXLibrary.POI.KnownDBHandler PoiDBs, GeoCoordinate CBPoint)
        {
            InitializeComponent();
            vdObject = VD;
            PCTransDataLayer = pdl;
            UserSettings = userPrefs;
            cdRepository = CDRepository;
            KnownPOIDB = PoiDBs;

            //ADD notification parameters
            Module = moduleInfo;
            ActionIs = Module.Acronym(0);

            InitializeScreen(CBPoint);
            Loaded += GC_CellTest_Loaded;
        }

        public override void SetPointFromClipBoard(object PointFromCB)
        {
            SrcField.Point = PointFromCB;
        }

        public override void SetDatum(string datumID)
        {
#if DEBUG
            string caller = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType.Name;
            Console.Out.WriteLine("GCview::SetDatum " + datumID + " to " + caller);
#endif
            SrcField.ChangeDatum(datumID);
            UpdateParams();
            SrcField_DataChanged(this, new GeneralControls.ChangedDataType());
        }

        public override void RefreshPOIList(string DBName, bool changed)
        {
            RefreshPoiList(DBName);
        }

        public override void SetBatchResult(string batchResult)
        {
            try
            {
                batchResult bR = new batchResult(batchResult);

                if (!bR.IsError())
                {
                    if (bR.IsFeature())
                    {
                        string logMsg = string.Empty;
                        if (bR.HasOneFeature())
                        {
                            foreach (XElement Sheet in bR.featureSet())
                            {
                                foreach (XElement Feature in Sheet.Elements("feature"))
                                {
                                }
                            }
                            logMsg = "Action Logged in session file.";
                        }
                        else
                        {
                            logMsg = "Batch process done.";
                        }
                        notify("Batch", "", logMsg, Display.severity.information);
                    }
                    else
                    {
                        if (bR.IsBatchFile())
                        {
                            notify("Batch", bR.BatchFile(), "create file", Display.severity.information);
                        }
                        if (bR.IsFeatureFile())
                        {
                            notify("Batch", bR.FeatureFile(), "create file", Display.severity.information);
                        }
                    }
                }
                else {
                    notify("Batch", bR.BatchError(), "Error in Batch", Display.severity.error);
                }
            }
            catch (Exception xbatch)
            {
                notify("Batch", xbatch.Message, "Batch result", Display.severity.error);

            }
        }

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

        public override void GetModuleInputSchema(bool template)
        {
            InputSchema = CreateFeatureSet(template).ToString();
        }

        public override void CreateBatchFiles(int FilesToCreate)
        {
            UpdateParams();
            XElement BatchContent = CreateBatchContent(FilesToCreate);
            if (BatchContent.HasElements)
            {
                ViewDataObject = vdObject;
                InvokeBatch(BatchContent, UserSettings.IO_format);
            }
            else
            {
                notifyStartBatchError();
            }
        }

        void GC_CellTest_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(FileWithInputData, FileForOutputData);
            bp2.RenderPanel();
            bp3.RenderPanel(FileWithInputData, FileForOutputData);
        }

        void InitializeScreen(GeoCoordinate CBPoint)
        {
            ActionHeader = Module.Name;
            FileWithInputData = null;
            FileForOutputData = null;
            if (string.IsNullOrEmpty(vdObject.SourceDatum))
            {
                vdObject.SourceDatum = UserSettings.SrcDatum;
            }

            bool DBNames = (KnownPOIDB.DBNames().Count() > 0);
            bool AllowDBStore = KnownPOIDB.AllowStore(KnownPOIDB.activeStore, UserSettings.User);
            SrcPanel = new MenuPanel(DBNames, AllowDBStore);
            SrcPanel.SetDefaultBP1();
            if (BatchData != null) { BatchData.GetTypeNr(); }
            SrcPanel.FilterPOI += SrcPanel_FilterPOI;
            SrcPanel.UpdatePOI += SrcPanel_UpdatePOI;
            SrcPanel.StorePOI += SrcPanel_StorePOI;

            PoiPanel = new KnownPLCPanel(KnownPOIDB.DBNames(), KnownPOIDB.activeStore, "No POI in selection!");
            PoiPanel.ChangePOIDB += Poi_DBSelectionChanged;
            PoiPanel.ChangePoi += Poi_SelectionChanged; ;

            SrcField = new Coordinator();
            SrcField.TypeOfCoordinate = CoordinateType.geo;
            SrcField.SetLatHemisphere(UserSettings.GetLatHemisphere());
            SrcField.SetLonHemisphere(UserSettings.GetLonHemisphere());
            SrcField.SetAccuracy(UserSettings.GeoCoord, UserSettings.Height);
            SrcField.SetAdditionalHeightText(" above ellipsoid");
            SrcField.EnableInput = true;
            SrcField.CBpointAction += SrcField_CBpointAction;
            SrcField.SetPaste(CBPoint != null);
            SrcField.getNewDatum += bp1_ChangeDatum;

            bp1 = new BasePanel1(SrcPanel);
            if (DBNames)
            {
                bp1.AddPanelElement(PoiPanel);
            }
            bp1.AddPanelElement(SrcField);

            // set the outputs on panel2
            bp2 = new BasePanel2(null);
            InsideOutput = new StringBase();
            InsideOutput.setSize(20, 250, 25);
            InsideOutput.LabelClickable(true);
            InsideOutput.SetLabel("?");
            InsideOutput.txtFieldReadOnly(true);
            InsideOutput.SetString(vdObject.PolygonService.srvName);
            PubDetail = new StringBase();
            PubDetail.setSize(0, 300, 250);
            PubDetail.txtFieldReadOnly(true);
            bp2.AddPanelElement(InsideOutput);
            bp2.AddPanelElement(PubDetail);

            BaseDivider div = new BaseDivider();
            CheckPaperCharts = true;
            PubPanel = new PublicationPanel();
            PubPanel.InitializeTree(CheckPaperCharts);

            bp3 = new BasePanel3(div);
            bp3.AddPanelElement(PubPanel);

            RefreshPoiList(KnownPOIDB.activeStore);
            UpdateView();

            SrcField.DataChanged += SrcField_DataChanged;
            PubPanel.SelectedItemChanged += PubPanel_SelectedItemChanged;
            InsideOutput.LabelClicked += InsideOutput_LabelClicked;

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
            SettingsTabToUse = 12;

            StartCompute += CellTestView_StartCompute;
        }

        void InsideOutput_LabelClicked(object sender, EventArgs e)
        {
            CleanResult();
            List<Publication> pubs = GetPubs();
            if (pubs != null)
            {
                PubDetail.SetString(vdObject.PolygonService.srvDescription);
                PubPanel.ShowPublications(pubs);
                CleanResultAfterCalculation = true;
            }
            else
            {
                if (vdObject.PolygonService != null)
                {
                    string str = "No Publications found for: " + vdObject.PolygonService.srvDescription;
                    PubDetail.SetString(str);
                }
            }
        }

        void PubPanel_SelectedItemChanged(object sender, ProductDetail e)
        {
            if (e != null && !String.IsNullOrEmpty(e.DetailText))
            {
                PubDetail.SetString(e.DetailText);
            }
        }

        void RefreshPoiList(string DBName)
        {
            if (!String.IsNullOrEmpty(DBName))
            {
                PoiInput1Store = DBName;
                selectedPLCP1 = KnownPOIDB.SetGeometryQuery("geo_POINT", PoiInput1Store);
                PoiPanel.PointOfIntrests = selectedPLCP1;
            }
        }

        void SrcPanel_StorePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature polygonFeature = BP1_ToFeature(false);
            if (polygonFeature != null)
            {
                StoreFeatureToDB(polygonFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Point in Polygon?", " ", "No proper input value", Display.severity.error);
            }
        }

        void SrcPanel_UpdatePOI(object sender, EventArgs e)
        {
            UpdateParams();
            PcxFeature polygonFeature = BP1_ToFeature(false);
            if (polygonFeature != null)
            {
                UpdateFeature(polygonFeature, vdObject.SourceDatum, Module.Name, PoiSourceOpt1, UserSettings.User, PoiInput1Store);
            }
            else
            {
                notify("Point in Polygon?", " ", "No proper input value", Display.severity.error);
            }
        }

        void SrcPanel_FilterPOI(object sender, EventArgs e)
        {
            UpdateParams();
            FilterFeature(PoiInput1Store, "geo_POINT");
        }

        void SrcField_CBpointAction(object sender, CBAttrib e)
        {
            SrcField.SetPaste(true);
            CopyPastePoint(e);
        }

        void Poi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateParams();
            if (e.AddedItems.Count > 0)
            {
                FeatureControl pF = new FeatureControl(KnownPOIDB.GetFeature(e.AddedItems[0].ToString(), PoiInput1Store).FeatureGeo, UserSettings, -1);
                vdObject.SourcePointObject = pF.Point();
                POIselection = SHG.Hit;
                UpdateView();
            }                                                
        }

        void Poi_DBSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RefreshPoiList(e.AddedItems[0].ToString());
            }
        }

        void SrcField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            CleanResult();
            if (POIselection == SHG.Hit)
            {
                POIselection = SHG.Go;
            }
            else 
            {
                if (POIselection == SHG.Go)
                {
                    PoiPanel.selectPoiItem("");
                    POIselection = SHG.Set;
                }
            }
            UpdateView(true);
        }

        void bp1_ChangeDatum(object sender, EventArgs e)
        {
            UpdateParams();
            if (ChangeDatum != null)
            {
                ChangeDatum(this, e);
            }
        }

        PcxFeature BP1_ToFeature(bool template = false) {
            bool TEMPLATE = true;
            PcxFeature P = null;
            if (template)
            {
                if (template == TEMPLATE)
                {
                    P = new PcxFeature(PcxFeature.SpecialType.geo); 
                    P.CreatePointFeature(vdObject.SourcePoint, PcxFeature.metricUnit.deg, false);
                }
            }
            else if (IsValidPoint(vdObject.SourcePoint))
            {
                P = new PcxFeature(PcxFeature.SpecialType.geo);
                P.CreatePointFeature(vdObject.SourcePoint, PcxFeature.metricUnit.deg, false);
            }
            return P;
        }

        XElement CreateFeatureSet(bool template)
        {     
            XElement Features = new XElement("featureset");
            PcxFeature P = BP1_ToFeature(template);
            if (P != null) Features.Add(P.Feature());
            return Features;
        }

        void DstField_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (e.type == GeneralControls.ChangedDataType.cdt.datum)
            {
                CleanResult();
                UpdateView(true);
            }
        }

        void UpdateParams()
        {
            vdObject.SourcePoint = SrcField.GetPoint();
            vdObject.SourceDatum = SrcField.GetPointDatum();
        }

        void UpdateView(bool dstOnly = false)
        {
            if (!dstOnly)
            {
                SrcField.Point = vdObject.SourcePointObject;
            }
        }

        void CleanResult() {
            if (CleanResultAfterCalculation) {
                PubPanel.Reset();
                PubDetail.SetString("");
                CleanResultAfterCalculation = false;
            }
        }

        void CellTestView_StartCompute(object sender, EventArgs e)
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
                XElement BatchContent = CreateBatchContent();
                if (BatchContent.HasElements)
                {
                    ViewDataObject = vdObject;
                    InvokeBatch(BatchContent, UserSettings.IO_format);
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

            SrcPanel.ResetFileInputSelection(null, null);
            Wait(false);
        }

        /// <summary>
        /// test for a single coordinate if it is in a publication
        /// </summary>
        void NoLogCalculation()
        {
            double[] pt = vdObject.SourcePoint;
            bool handled = false;
            string dSrc = cdRepository.CheckDatumID(vdObject.SourceDatum);
            CleanResult();
            List<Publication> pubList = GetPubs();
            List<Publication> pubsInside = new List<Publication>();
            if (IsValidPoint(pt) && pubList != null && pubList.Count > 0)
            {
                // let's check if we have a point-in-polygon
                TransformationParameters.TransformationParameters TM = new TransformationParameters.TransformationParameters();
                string[] resultWork = new string[] { };
                string CRSsrc = TM.CRSPCTrans(dSrc, "longlat", resultWork);
                AxisAndFlattening AF = GetAxisFlat(CRSsrc);
                PCTransGeodetic.PCTransGeodetic PCT = new PCTransGeodetic.PCTransGeodetic();
                foreach (Publication pub in pubList)
                {
                    if(CheckPaperCharts || pub.Type.Equals("ENC"))
                    {
                        if (PCT.Interior(AF.Axis, AF.Flattening, pt, pub.ProductSpatial.ToArray()).Contains("inside")) 
                        {
                            pubsInside.Add(pub);
                        }
                    }
                }
                handled = true;
            }
            if (handled) {
                PubPanel.ShowPublications(pubsInside);
                CleanResultAfterCalculation = true;
            }
            else
            {
                notify("CellTest", " ", "something wrong", Display.severity.error);
            }
        }

        XElement CreateBatchContent(int FilesToCreate = 0)
        {
            PcxFeature TF = new PcxFeature(PcxFeature.FeatureType.crs, PcxFeature.SpecialType.na);

            string SrcDatum = cdRepository.CheckDatumID(vdObject.SourceDatum);
            XElement Features = CreateFeatureSet(IsInputWithFile());

            if (Features.HasElements && SrcDatum.Length > 0)
            {
                TF.CreateCoordinateReferenceSystem("longlat", cdRepository.GetDatumString(SrcDatum), "PCTrans");
            }

            return Features;
        }
        
        List<Publication> GetPubs() {
            List<Publication> pubList = null;
            if (vdObject.PolygonService != null)
            {
                UriBuilder endpoint = new UriBuilder(vdObject.PolygonService.srvEndpoint);
                if (endpoint.Scheme.CompareTo("file") == 0)
                {
                    string PolygonString = PCTransDataLayer.ReadPolygonFile(endpoint.Uri);
                    if (!String.IsNullOrEmpty(PolygonString))
                    {
                        PublicationPolygons polygons = new PublicationPolygons();
                        pubList = polygons.ThePolygons(PolygonString);
                    }
                }
            }
            return pubList;
        }
    }
}
