/*
 * Runs the first-time setup, in which the user picks a data folder in the embedded folder browser.
 * If that folder already holds the data structure, the panel accepts it. Otherwise it asks for an
 * initial administrator name and password before building one. The selected path is turned into a
 * UNC path and kept in rootpath, which later steps write to the DataSetDirectory configuration key
 * and hand to InfraProcessing.Initialize. Completion is signalled through the Done event, and
 * configuration write failures through Notifying.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneralUserControls;
using GeneralControls.Security;
using System.Windows.Threading;
using PCXLibrary;
using PCXDataLayer;
using GeneralControls.ConfigurationControl;
using System.Diagnostics;
using GeneralUserControls.NotificationCentre;
using GeneralControls;

namespace PCTrans.Base
{
    public partial class InitPanel : UserControl
    {
        private adminInit InitAdministrator;
        private AppConfigControl AppConfig;
        private InfraProcessing InfraRoot;

        string startPath = String.Empty;

        string rootpath;

        public InitPanel(AppConfigControl PortToStore)
        { 
            InitializeComponent();
            this.AppConfig = PortToStore;
            // Built with an empty first argument and the running version; the same version is
            // passed again to CheckPathStructure and Initialize.
            this.InfraRoot = new InfraProcessing("", App.ThisVersion);

            this.InitializeScreen();
        }
        /// <summary>
        /// show first time instructions + folderBrowser
        /// </summary>
        private void InitializeScreen()
        {
            string message = "First time use, point to directory to store PCTrans data\n" +
                "You need write privilege on this directory.";

            this.txtbxInit.Text = message;
            this.txtbxInit.Visibility = Visibility.Visible;
            this.btnDoneInit.Visibility = Visibility.Visible;
            brdrNul.Visibility = Visibility.Visible;
            this.SetFolderBrowser();
        }
        /// <summary>
        /// furher fields not available until folderbrowser provides selected path
        /// </summary>
        public event EventHandler<RoutedEventArgs> Done;
        public event EventHandler<Notification> Notifying;

        private void FolderBrowser_FolderSelected(object sender, EventArgs e)
        {
            // Selection events without a path are ignored, so HandleFolder only ever receives a
            // non-empty string.
            if (!String.IsNullOrEmpty(FolderBrowser.SelectedPath))
            {
                this.HandleFolder(FolderBrowser.SelectedPath);
            }
        }

        private void SetFolderBrowser()
        {
            FolderBrowser.ExplorerMode = FileExplorer.FileExplorerMode.FoldersSelectOK;
            startPath = FolderBrowser.SelectedPath;
            // The tree starts from whatever path the browser already holds, which is read before
            // any selection is made.
            FolderBrowser.LoadTreeView(startPath);
        }
        /// <summary>
        /// if data root exists no further initialisation needed
        /// </summary>
        /// <param name="path"></param>
        private void HandleFolder(string path)
        {
            UNCPath unc = new UNCPath(path);
            rootpath = unc.GetUNCPath();

            // When the structure check fails, the administrator fields and the done button are
            // enabled. When it passes, the path is only registered in the configuration and setup
            // closes straight away, with no credentials asked.
            if (InfraRoot.CheckPathStructure(rootpath, App.ThisVersion) == false)
            {
                this.txtbxInfra.Text = rootpath;
                
                this.txtbxANS.IsEnabled = true;
                this.txtbxPWS.IsEnabled = true;

                this.Administrator.Visibility = Visibility.Visible;
                this.btnDoneInit.IsEnabled = true;
            }
            else
            {  
                if (this.SetDataRootDirectory())
                {
                    this.Done?.Invoke(this, new RoutedEventArgs());
                }
            }
        }


        /// <summary>
        /// setting of initial administrator access fields
        /// </summary>
        protected class adminInit
        {
            public adminInit() { }
            public string adName { get; set; }
            public string adPw { get; set; }
            public string status { get; set; }                                // cs parameters to store public string adName and sting adPW
        }

        private void btnDoneInit_Click(object sender, RoutedEventArgs e)
        {
            // Rejects an empty name or password, and also the "****" placeholder left in the
            // password box. The error text is written into the name box itself, so it must be
            // cleared before the next try.
            if (string.IsNullOrEmpty(txtbxANS.Text) || string.IsNullOrEmpty(txtbxPWS.Text) ||  txtbxPWS.Text.CompareTo("****") == 0)
            {
                txtbxANS.Text = "NO empty user/password allowed; retry!";
                return;
            }

            // The name is compared in upper case, so "anonymous" or "Anonymous" is refused as
            // well.
            if (txtbxANS.Text.ToUpper().CompareTo("ANONYMOUS") == 0)
            {
                txtbxANS.Text = "NOT ALLOWED; retry!";
                return;
            }

            // The name is passed to Encrypt together with the password, and only the encrypted
            // result is kept in InitAdministrator.
            string encryptPassword = PWencryption.Encrypt(txtbxANS.Text, txtbxPWS.Text);
            InitAdministrator = new adminInit();
            InitAdministrator.adName = txtbxANS.Text;
            InitAdministrator.adPw = encryptPassword;
            this.CreateInfra();
        }

        /// <summary>
        /// set directory setting as root for all data directory 
        /// after this call start browsing instead of entering data
        /// </summary>
        private void CreateInfra()
        {
            // The configuration key is written first; if that fails, Initialize is never called
            // and Done is not raised.
            if (this.SetDataRootDirectory())
            {
                InfraRoot.Initialize(InitAdministrator.adName, InitAdministrator.adPw, this.rootpath, App.ThisVersion);
                this.Done?.Invoke(this, new RoutedEventArgs());
            }
        }
        private void txtbxPWS_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the "****" placeholder on focus so the user types into an empty box.
            if(this.txtbxPWS.Text.CompareTo("****") == 0) 
            {
                this.txtbxPWS.Text = "";
            }
        }
        /// <summary>
        /// change location of data directories in pctrans.exe.configuration
        /// RUN set_dir to change location of data directories
        /// </summary>
        /// <returns></returns>
        private bool SetDataRootDirectory()
        {
            bool setDir = false;
            // Returns false and reports the exception message through InitError instead of
            // throwing.
            try
            {
                AppConfig.SetKey("DataSetDirectory", rootpath);
                setDir = true;
            }
            catch (System.Exception ex) { this.InitError(ex.Message); }
            return setDir;
        }

        // notification activities and messages
        private void InitError(string message)
        {
            // With no Notifying subscriber, the message is dropped.
            if (this.Notifying != null)
            {
                Notification notice = new Notification("Initialization", NotificationDisplay.severity.warning)
                {
                    Message = message,
                    Expand = true
                };
                this.Notifying(this, notice);
            }
        }
    }
}
