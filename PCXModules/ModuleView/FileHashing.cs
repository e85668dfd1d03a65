using System;
using System.Windows;
using GeneralControls;
using GeneralUserControls;
using PCXDataLayer;
using PCXUserControls;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for FileHashing.xaml
    /// </summary>
    public partial class FileHashing : BaseScreen
    {
        ///<summary>
        /// The panel(s) of the screen
        //////////////////////////////////////////////////////////////////////
        BasePanel1 bp1;
        BasePanel2 bp2;
        BasePanel3 bp3;
        //////////////////////////////////////////////////////////////////////

        ///<summary>
        /// The User Controls used in the panel(s)
        //////////////////////////////////////////////////////////////////////
        HashingPanel CreateDigestPanel;
        HashingPanel CheckDigestPanel;
        BaseSwitch bs;
        BaseDivider Spacer1;
        BaseDivider Spacer3;
        StringBase HashResult;
        ///////////////////////////////////////////////////////////////////////
        bool browseToDigestFile;

        enum methodeMode
        {
            Create,
            Check
        }

        /// <summary>
        /// Defaults to Create, the first enum member, which matches the Create panel that
        /// InitializeScreen places in bp1 at start.
        /// </summary>
        methodeMode Modus;

        public event EventHandler EHViewFFBrowserPage;

        ///<summary>
        /// Dialog Constructor
        ///
        ///<param name="pdl">Is the Data Access Layer for fetching data</param>
        ///
        /// Does:
        /// - The calling the initialisation routine for the screen.
        //////////////////////////////////////////////////////////////////////
        public FileHashing(InfraProcessing pdl)
        {
            InitializeComponent();
            PCTransDataLayer = pdl;
            InitializeScreen();
            this.Loaded += new RoutedEventHandler(FileHashing_Loaded);
        }

        /// <summary>
        /// Set the content of the file selection control
        /// </summary>
        /// <param name="DataFile">The uri of the file to be hashed</param>
        /// <param name="HashFile">The uri of the file holding the digest</param>
        public override void SetFilesToHash(Uri DataFile, Uri HashFile)
        {
            // StartFileBrowser sets this to true when the last browse was for a digest file. The
            // chosen file then goes to the digest slot, and HashFile is not used.
            if (browseToDigestFile)
            {
                CheckDigestPanel.FileWithDigest = DataFile;
            }
            else
            {
                // A null argument leaves the panel's current file unchanged.
                if (DataFile != null)
                {
                    // Only the panel for the current mode gets the data file. The other panel
                    // keeps its earlier selection.
                    if (Modus == methodeMode.Check)
                    {
                        CheckDigestPanel.FileWithData = DataFile;
                    }
                    else
                    {
                        CreateDigestPanel.FileWithData = DataFile;
                    }
                }
                if (HashFile != null)
                {
                    CheckDigestPanel.FileWithDigest = HashFile;
                }
            }
            // Any new file selection makes a shown result stale.
            CleanResult();
           
        }

        void FileHashing_Loaded(object sender, RoutedEventArgs e)
        {
            bp1.RenderPanel(null, null);
            bp2.RenderPanel();
            bp3.RenderPanel(null, null);
        }

        ///<summary>
        /// Function initializing the file hashing screen
        ///
        /// Does:
        /// - Construct the panels;
        //////////////////////////////////////////////////////////////////////
        void InitializeScreen()
        {

            ActionHeader = "Compute digital fingerprint for selected file";
            
            ActivateComputeButton = false;

            Spacer1 = new BaseDivider();
            Spacer1.setsize(200, 30, 0, null);
            
            CreateDigestPanel = new HashingPanel(false);

            // Both panels share the browse and change handlers. Modus and browseToDigestFile
            // decide which panel a returned file belongs to.
            CreateDigestPanel.FileBrowser += StartFileBrowser;
            CreateDigestPanel.DataChanged += SrcField_DataChanged;

            CheckDigestPanel = new HashingPanel(true);

            CheckDigestPanel.FileBrowser += StartFileBrowser;
            CheckDigestPanel.DataChanged += SrcField_DataChanged;

            
            bs = new BaseSwitch();
            bs.Margin = new Thickness(0, 0, 0, 10);
            bs.LeftText = "File hash";
            bs.RightText = "Check hash";
            bs.SwitchSwitched += bs_SwitchSwitched;

            bp1 = new BasePanel1(null);

            bp1.AddPanelElement(Spacer1);
            bp1.AddPanelElement(bs);
            // This must stay the third element, because bs_SwitchSwitched swaps the element at
            // index 2 between the two hashing panels.
            bp1.AddPanelElement(CreateDigestPanel);

            bp2 = new BasePanel2(null);

            /*
             * Set up panel
             */
            Spacer3 = new BaseDivider();
            Spacer3.setsize(200, 30f, 0, null);

            HashResult = new StringBase();
            // The field is filled only by FileHashing_StartCompute and cleared by CleanResult.
            HashResult.txtFieldReadOnly(true);
            HashResult.SetLabel("hash");
            HashResult.setSize(40, 220, 400);

            bp3 = new BasePanel3(null);

            bp3.AddPanelElement(Spacer3);
            bp3.AddPanelElement(HashResult);

            AddPanel1Control = bp1;
            AddPanel2Control = bp2;
            AddPanel3Control = bp3;
         
            // the panels setup
            StartCompute += FileHashing_StartCompute;
        }

        void bs_SwitchSwitched(object sender, EventArgs e)
        {
            // Clear first so a result from the other mode is never shown beside the new panel.
            CleanResult();

            if (bs.IsSwitchLeft)
            {
                ActionHeader = "Compute digital fingerprint for selected file";
                    
                // Index 2 is the hashing panel slot, after Spacer1 and bs.
                bp1.ReplacePanel(2, CreateDigestPanel);

                Modus = methodeMode.Create;
            }
            else
            {
                ActionHeader = "Check digital fingerprint for selected file";

                bp1.ReplacePanel(2, CheckDigestPanel);
                
                Modus = methodeMode.Check;
            }

            // Re-render so the swapped panel appears.
            bp1.RenderPanel(null, null);
        }

        void StartFileBrowser(object sender, FileExplorerSet e)
        {
            browseToDigestFile = true;

            // A browse with the "*.*" mask counts as a data-file browse. Any other mask marks a
            // digest-file browse for SetFilesToHash.
            if (e.Mask.CompareTo("*.*") == 0)
            {
                browseToDigestFile = false;
            }

            if (EHViewFFBrowserPage != null) { EHViewFFBrowserPage(this, e); }
        }

         /// <summary>
        /// Event handler for the 'changed' event fired upon user making changes in a hashing panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SrcField_DataChanged(object sender, ChangedDataType e)
        {
            CleanResult();
        }

        /// <summary>
        /// Clean the content of the result control
        /// </summary>
        void CleanResult()
        {
            HashResult.SetString(string.Empty, true);
        }

        /// <summary>
        /// Init module calculation
        /// 
        /// - Compute or check the digest of the selected file
        /// - Show the result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        void FileHashing_StartCompute(object sender, EventArgs e)
        {
            string result = string.Empty;

            // Only the panel for the current mode is read, and the other panel's inputs are
            // ignored.
            if (Modus == methodeMode.Create)
            {
                Digest hg = new Digest(CreateDigestPanel.DigestAlgorithm());

                result = hg.FileHash(CreateDigestPanel.FileWithData, CreateDigestPanel.VinkStatus());
            }
            else
            {
                Digest hc = new Digest(CheckDigestPanel.DigestAlgorithm())
                {
                    HashString = (CheckDigestPanel.DigestStringToCheck)
                };

                result = hc.CheckFileHash(CheckDigestPanel.FileWithData, CheckDigestPanel.FileWithDigest);
            }

            HashResult.SetString(result, true);
        }
    }
}
