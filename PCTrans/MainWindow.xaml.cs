/*
 * Runs the main window's startup in stages. When the window loads it builds the header and the
 * notification panel, then reads the data set directory from configuration. With an empty
 * directory it shows a disclaimer and then an initialization panel. Otherwise it opens the data
 * store, the login controls and the module page. Two frames share the body: SetViewToPage always
 * shows exactly one of frmDisplay and frmAdmin and collapses the other. Child panels report back
 * through events wired here, which feed App.NotifyPage, toggle the menu, or re-enter startup when
 * initialization or administration ends.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using GeneralUserControls;
using GeneralUserControls.Branding;
using GeneralUserControls.NotificationCentre;
using GeneralControls.ConfigurationControl;
using PCXDataLayer;
using PCXLibrary;

namespace PCTrans
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built in InitializeHeader and shown in frmHeader; Level2Startup gives it the menu and
        /// SetLogOffInfo gives it the logoff link.
        /// </summary>
        private Header Head;
        private HeaderInfo HeadInfo;
        private LogOff logUit;
        private LogonMeta logText;
        /// <summary>
        /// Replaced on each SetLogOffInfo call by a LogonInfo that carries the user name and
        /// manager flag; ManagerPage_StartPreferences reads AppUser from it.
        /// </summary>
        private LogonInfo logInfo;
        private LogOn logAan;
        /// <summary>
        /// Created in Level2Startup; ModulePage_BlockHeader, ModulePage_UnBlockHeader and
        /// DisplayLogin all assume it exists.
        /// </summary>
        private MenuOption MenuItemsController;
        /// <summary>
        /// Stays null until Level2Startup finds a data store home directory, which is why OnClosed
        /// and Head_HelpClick test it.
        /// </summary>
        private Base.ModulePanel ModulePage;
        /// <summary>
        /// Assigned only after an administrator logs in; ModulePage_ResumeAdmin navigates back to
        /// it.
        /// </summary>
        private Base.ManagerPanel ManagerPage;
        private VersionsAndModules VAM;
        private Manager Manager;
        /// <summary>
        /// Data store opened on the configured directory and shared with the module page, the
        /// credential checks and the admin store.
        /// </summary>
        private InfraProcessing PortToStore;
        private AppConfigControl AppConfig;
        /// <summary>
        /// Saved at construction so that Closing can undo the wait cursor that startup may have
        /// set.
        /// </summary>
        private System.Windows.Input.Cursor OrgCursor;
        

        public MainWindow()
        {
            InitializeComponent();
            // Startup waits for Loaded so that named elements such as txtblkSplash, the frames and
            // stckpnlLogger exist.
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.OrgCursor = this.Cursor;
        }

        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Cursor = OrgCursor;
        }

        protected override void OnClosed(EventArgs e)
        {
            // ModulePage exists only if startup got past opening the data store, so a window
            // closed during the disclaimer or after an error skips this cleanup.
            if (this.ModulePage != null)
                this.ModulePage.CleanOnClose();
            base.OnClosed(e);
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ManagerPage_Done also calls this handler with its own arguments; the splash appears
            // only while those arguments are not marked handled, and Level1Startup hides it again.
            if (!e.Handled)
                this.txtblkSplash.Visibility = System.Windows.Visibility.Visible;

            // Order matters: InitializeHeader creates App.NotifyPage, ShowNotificationCenter
            // places it, and only then can Level1Startup report configuration errors into it.
            InitializeHeader();
            ShowNotificationCenter();
            Level1Startup();
        }

        private void Level1Startup()
        {
            AppConfig = new AppConfigControl(this);
            string datasetDirectory = this.AppConfig.GetRelativeSetting("DataSetDirectory");

            // Reporting does not stop startup: the same value still goes to Level2Startup, where a
            // null value takes the disclaimer branch.
            if (datasetDirectory == null) FatalError(1); //config file is not working
            else if (datasetDirectory.Contains("<error>")) FatalError(1); //config file is not working

            this.txtblkSplash.Visibility = System.Windows.Visibility.Collapsed;
            Level2Startup(datasetDirectory);
        }

        private void Level2Startup(string Datasetdirectory)
        {
            // The header is navigated before any branch, so it also shows on the disclaimer path.
            frmHeader.NavigationService.Navigate(Head);

            //do some checking if a new installation is there
            if (string.IsNullOrEmpty(Datasetdirectory))
            {
                // An empty setting is treated as a first run: disclaimer, then initialization
                // panel, then Level1Startup again.
                ShowDisclaimer();
                return;
            }
            
            //data store implementation
            PortToStore = new InfraProcessing(Datasetdirectory, App.ThisVersion);
            // A null home directory means the store was not found, which is reported as level 2.
            if (PortToStore.InfraHomeDirectory != null)
            {
                // The arrow cursor returns only after InitializeStartPanel succeeds.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                // The login controls must exist before any page is shown, because DisplayLogin and
                // preSetModulePage use logAan, logUit and logInfo.
                InitializeLogin();

                //target for storing menu items
                MenuItemsController = new MenuOption(false);
                Head.SetMenu(MenuItemsController);


                // Built from the store's KOadministration result; its loginStatus decides whether
                // a password login is shown or the user enters as Anonymous.
                this.Manager = new Manager(PortToStore.KOadministration());
                this.ModulePage = new Base.ModulePanel(AppConfig);
                // Subscribed before InitializeStartPanel so that notifications raised during
                // initialization reach the notification page.
                this.ModulePage.Notifying += new EventHandler<Notification>(ModulePage_NotifyMessage);
                // When this returns false, the header events are not wired and no page is
                // navigated to here.
                if (this.ModulePage.InitializeStartPanel(PortToStore, MenuItemsController, this.Manager, App.TabAndFeatures))
                {
                    this.ModulePage.BlockHeader += new EventHandler(ModulePage_BlockHeader);
                    this.ModulePage.UnBlockHeader += new EventHandler(ModulePage_UnBlockHeader);
                    this.ModulePage.PcxPreferences += new EventHandler(ModulePage_ResumeAdmin);
                    this.Cursor = System.Windows.Input.Cursors.Arrow;

                    //check for pwd login
                    if (this.Manager.loginStatus())
                        DisplayLogin();
                    else
                        preSetModulePage("Anonymous", false);
                }
            }
            else
            {
                FatalError(2);
            }
        }

        private void ShowDisclaimer()
        {
            // This local named MessageBox hides System.Windows.MessageBox for the rest of the
            // method.
            DisclaimerBox MessageBox = new DisclaimerBox();
            MessageBox.Accepted += new EventHandler(MB_Accepted);
            MessageBox.Message(DisclaimerText());
            MessageBox.Header("PCTrans 5 Disclaimer");
            // The disclaimer goes in the admin frame, so frmDisplay stays collapsed until startup
            // finishes.
            SetViewToPage(MessageBox, true);
        }

        private string DisclaimerText()
        {
            // string.Format gets no arguments, so any brace added to this text must be doubled.
            return string.Format("Distribution\r\n\r\n"
            + "  PCTrans can be obtained free of charge by anyone, at www.chart-bureau.example\r\n\r\n"
            + "  Usage of this software and its documentation, for any purpose, is subject to the following conditions:\r\n\r\n"
            + "   1. It is prohibited to employ commercial activities with the software and documentation provided,\r\n"
            + "      except for those activities for which explicit prior agreement has been reached with the Chart\r\n"
            + "      Bureau. This includes the prohibition to generate any income - directly or indirectly - using the provided\r\n"
            + "      software and documentation. It also includes the prohibition to distribute the data without payment, in case\r\n"
            + "      comercial interests of others are compromised.\r\n\r\n"
            + "   2. The Provided software and documentation should not be distributed to third parties without the prior\r\n"
            + "      written approval of the Chart Bureau.\r\n\r\n"
            + "   3. After the use of the software has ended, it must be destroyed.\r\n\r\n"
            + "Liability\r\n\r\n"
            + "  PCTrans has been composed with utmost care. The Chart Bureau of the Coastal Agency\r\n"
            + "  only accepts liability for the operation of PCTrans on aspects over which prior agreement in writing has\r\n"
            + "  been reached with a third party, and that have been tested and approved in cooperation with that party.\r\n"
            + "  In all other cases, the Chart Bureau does not accept any liability for the operation of this\r\n"
            + "  software and documentation, and therefore is not obliged to compensate damage.\r\n\r\n"
            + "Comments or remarks\r\n\r\n"
            + "  Comments or remarks are appreciated via support@chart-bureau.example\r\n\r\n"
            + "  Correspondence can be sent to:\r\n"
            + "    Coastal Agency - Chart Bureau\r\n"
            + "    P.O.Box 1234 | 0000 AA Sampletown");
        }

        private void MB_Accepted(object sender, EventArgs e)
        {
            // Accept and decline share this handler; only a button whose content is exactly
            // "Decline" closes the window, and any other caption counts as acceptance.
            if ((sender as Button).Content.ToString().CompareTo("Decline") == 0)
            {
                this.Close();
                return;
            }
            // The wait cursor set here is reset to Arrow when SetViewToPage navigates the
            // initialization panel in this frame.
            frmAdmin.Cursor = System.Windows.Input.Cursors.Wait;
            FTRInitialization();
        }

        private void InitializeHeader()
        {
            //Header - Title
            HeadInfo = new HeaderInfo();
            HeadInfo.AppInfo = "20210630";
            HeadInfo.AppName = "PCTrans 5.2";
            HeadInfo.AppVersion = "Ver.";
            
            //Header inladen adhv headerinfo
            Head = new Header(Header.BrandScheme.Standard);
            Head.SetHeaderInfo(HeadInfo);
            // About clicks go to Head_HelpClick, which opens the module documentation once
            // ModulePage exists.
            Head.AboutClick += new EventHandler(Head_HelpClick);

            //notification center -- next to the title
            Shutter NotifyShutter = new Shutter(Shutter.ShutterType.PanelTab);
            NotifyShutter.ColWidth = "350";
            NotifyShutter.ExpDir = "Down";
            NotifyShutter.HeaderCol = "View notifications";
            NotifyShutter.HeaderExp = "Hide notifications";
            NotifyShutter.RowHeight = "120";
            // A new notification page is made on every load, so after ManagerPage_Done re-enters
            // startup, earlier reports are no longer shown.
            App.NotifyPage = new NotificationDisplay();
            App.NotifyPage.SetDisplay(NotifyShutter);
        }

        private void ShowNotificationCenter()
        { 
            // Loaded can run again through ManagerPage_Done, so the old page is removed before the
            // new one is added.
            if (this.stckpnlLogger.Children.Count > 0) //for re-entry
                this.stckpnlLogger.Children.Clear();
            this.stckpnlLogger.Children.Add(App.NotifyPage);
        }


        private void FTRInitialization()
        {
            Base.InitPanel initpnl = new Base.InitPanel(AppConfig);
            // Done leads to InitPage_Done, which restarts at Level1Startup so that the directory
            // setting is read again.
            initpnl.Done += new EventHandler<RoutedEventArgs>(InitPage_Done);
            initpnl.Notifying += new EventHandler<Notification>(ModulePage_NotifyMessage);
            //do it
            SetViewToPage(initpnl, true);
        }

        private void InitializeLogin()
        {
            //login top - right of header
            logInfo = new LogonInfo();
            logInfo.AppLogOff = "Click here to log off";
            logInfo.AppMode = "Logged In as";

            //login -- login screen
            logText = new LogonMeta();
            logText.BtnContent = "login";
            logText.Title = "Login";
            logText.Remark = "* mandatory field";
            logText.Uname = "User name";
            logText.Upwd = "User password";
            logAan = new LogOn(logText, true);
            logAan.mandatoryPWD = false;
            // Every login attempt ends in logAan_ehLogOn, which picks between the administrator,
            // an ordinary user and an error.
            logAan.ehLogOn += new EventHandler<userAccount>(logAan_ehLogOn);

            //logoff -- link in header which returns to login screen
            logUit = new LogOff();
            logUit.ehLogOff += new EventHandler(logUit_ehLogOff);
        }

        private void SetLogOffInfo(string userName, bool manager)
        {
            // The new LogonInfo is built from the previous one plus the user, and it feeds the
            // logoff link in the header.
            logInfo = new LogonInfo(logInfo, userName, manager);
            logUit.SetLogoff(logInfo);
            Head.SetLogin(logUit);
        }

        private void DisplayLogin()
        {
            // The menu is hidden while the login screen is up; preSetModulePage does not show it
            // again here.
            MenuItemsController.Visible(false);
            SetViewToPage(logAan, false);
        }

        private void LogInAdministrator()
        {
            Administration adminStore = new Administration(PortToStore, null, App.ThisVersion);
            ManagerPage = new Base.ManagerPanel(adminStore);
            // AdminDone re-runs the whole load sequence, while StartPreferences opens the module
            // page as a manager.
            ManagerPage.AdminDone += new EventHandler(ManagerPage_Done);
            ManagerPage.StartPreferences += new EventHandler(ManagerPage_StartPreferences);
            ManagerPage.Notifying += new EventHandler<Notification>(ModulePage_NotifyMessage);
            //do it
            SetViewToPage(ManagerPage, true);
        }

        /// <summary>
        /// The admin flag chooses the frame. Passing a null action only switches visibility and
        /// keeps whatever page that frame already holds.
        /// </summary>
        private void SetViewToPage(UserControl action, bool admin)
        {
            if (admin)
            {
                frmDisplay.Visibility = System.Windows.Visibility.Collapsed;
                frmAdmin.Visibility = System.Windows.Visibility.Visible;

                if (action != null)
                {
                    // Resets the wait cursor that MB_Accepted set on frmAdmin.
                    frmAdmin.Cursor = System.Windows.Input.Cursors.Arrow;
                    frmAdmin.NavigationService.Navigate(action);
                }
            }
            else
            {
                frmDisplay.Visibility = System.Windows.Visibility.Visible;
                frmAdmin.Visibility = System.Windows.Visibility.Collapsed;

                if (action != null)
                {
                    frmDisplay.NavigationService.Navigate(action);
                }
            }
        }

        private void preSetModulePage(string userName, bool Manager)
        {
            // logInfo must be updated before SetUserView reads it.
            SetLogOffInfo(userName, Manager);
            ModulePage.SetUserView(logInfo);
            // A manager sees the module page in the admin frame, next to ManagerPage; others see
            // it in frmDisplay.
            SetViewToPage(ModulePage, Manager);
        }

        private void FatalError(int startuplevel)
        {
            Notification note = new Notification("Initializing ", NotificationDisplay.severity.fatal);
            // The level 1 message is the default, and level 2 replaces it.
            note.Message = "No proper config file found.";
            note.Expand = true;
            if (startuplevel == 2)
                note.Message = "No proper value for DataSetDirectory in config file.";
            App.NotifyPage.AddReport(note);
        }

        private void LogInError(bool AnonymousIn = false)
        {
            Notification note = new Notification("System", NotificationDisplay.severity.fatal);
            // Set only when Anonymous is tried while a password login is required; every other
            // failure uses the generic message.
            if (AnonymousIn)
                note.Message = "Anonymous not allowed in LogIn mode";
            else
                note.Message = "Login user/password combination not known.";
            note.Expand = true;
            App.NotifyPage.AddReport(note);
        }

        
        

        private void Head_HelpClick(object sender, EventArgs e)
        {
            if (this.ModulePage != null)
                this.ModulePage.StartDocViewForBasePage();  
            else
                MessageBox.Show("Read the 'Known issues: Installation notes' of the release notes document about first time run.");
        }

        #region pages
        private void InitPage_Done(object sender, RoutedEventArgs e)
        {
            // In this mode the program closes after initialization instead of continuing startup.
            if (App.WCF_Client)
            {
                MessageBox.Show("Program will close now.");
                this.Close();
                return;
            }
            
            this.Level1Startup();
        }

        private void ManagerPage_Done(object sender, EventArgs e)
        {
            // Re-runs the full load sequence, rebuilding the header, the notification page, the
            // data store and the module page.
            MainWindow_Loaded(sender, (RoutedEventArgs)e);
        }

        private void ManagerPage_StartPreferences(object sender, EventArgs e)
        {
            // Reuses the name stored when the administrator logged in.
            preSetModulePage(logInfo.AppUser, true);
        }

        private void ModulePage_UnBlockHeader(object sender, EventArgs e)
        {
            MenuItemsController.ActivateMenu(true);
        }

        private void ModulePage_BlockHeader(object sender, EventArgs e)
        {
            MenuItemsController.ActivateMenu(false);
        }

        private void ModulePage_ResumeAdmin(object sender, EventArgs e)
        {
            // Returns to the ManagerPage built at admin login.
            SetViewToPage(ManagerPage, true);
        }

        private void ModulePage_NotifyMessage(object sender, Notification e)
        {
            App.NotifyPage.AddReport(e);
        }
        #endregion

        #region login handling
        private void logAan_ehLogOn(object sender, userAccount e)
        {
            //administration login
            if (e.Name.CompareTo(Manager.AdminUserName) == 0)
            {
                if (Manager.CheckEntrance(PortToStore, e.Password))
                {
                    // Logoff info is set before the panel opens so that
                    // ManagerPage_StartPreferences can read AppUser.
                    SetLogOffInfo(e.Name, true);
                    LogInAdministrator();
                }
                else
                    LogInError();
            }
            else if ((e.Name.CompareTo("Anonymous") == 0)&&(Manager.loginStatus()))
                LogInError(true);
            else if (Manager.CheckEntrance(PortToStore, e.Name, e.Password))
            {
                preSetModulePage(e.Name, false);
            }
            else
                LogInError();
        }

        private void logUit_ehLogOff(object sender, EventArgs e)
        {
            // Logging off shows the login screen again and hides the menu; the module page is kept
            // for the next login.
            DisplayLogin();
        }
        #endregion

    }
}
