/*
 * Lets the administrator manage the login policy, users and per-user default files through the
 * given Administration object and its FunctionalManager. On Loaded, the fields are filled from the
 * manager. The login status is written back either by the done button, or on Unloaded if the shown
 * choice differs from the stored one and no successful save happened. Selecting a registered or
 * anonymous user loads that user's preferences and enables generating the MO and DS standard
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PCXLibrary;
using PCXDataLayer;
using GeneralUserControls;
using GeneralUserControls.NotificationCentre;
using GeneralControls.Security;

namespace PCTrans.Base
{
    public partial class ManagerPanel : UserControl
    {
        private Administration administration;
        private Manager manager;

        private string selectedUser;

        public ManagerPanel(Administration adminInfo)
        {
            InitializeComponent();
            this.administration = adminInfo;
            this.manager = administration.FunctionalManager;
            
            // Index 0 stands for a stored status of "USED", compared case-insensitively, and index
            // 1 for anything else. The Loaded, Unloaded and done handlers all rely on this order.
            this.cmbbxLoginStatus.ItemsSource = LoginStatusBoxItems();
            this.Loaded += new RoutedEventHandler(Administrator_Loaded);
        }

        private List<string> LoginStatusBoxItems() 
        {
            return new List<string> { "forced to login", "NOT forced to login" };
        }

        #region administrator

        private void DisableFields()
        {
            this.txtbxAN.IsEnabled = false;
            this.txtbxPW.IsEnabled = false;
            this.cmbbxLoginStatus.IsEnabled = false;

            this.expCreUsr.IsEnabled = false;
            this.cmbbxUsers.IsEnabled = false;

            this.btnGenDSfile.IsEnabled = false;
            this.btnGenMOfile.IsEnabled = false;

            this.btnDone.Visibility = Visibility.Hidden;
            this.brdrCursorControl.Visibility = Visibility.Hidden;
        }

        private void Administrator_Loaded(object sender, RoutedEventArgs e)
        {
            // Everything is switched off first, then parts are switched back on. The name box, the
            // password box and both generate buttons stay disabled; the generate buttons wait for
            // a user selection.
            this.DisableFields();
            
            // Unloaded is hooked here rather than in the constructor, so the fallback status write
            // only applies once the panel has been shown.
            this.Unloaded += new RoutedEventHandler(Administrator_Unloaded);
            this.txtbxAN.Text = manager.AdminUserName;

            this.cmbbxUsers.ItemsSource = manager.RegisteredUsers;
            this.cmbbxAnoUsers.ItemsSource = manager.AnonymousUsers;

            this.cmbbxLoginStatus.IsEnabled = true;

            this.expCreUsr.IsEnabled = true;
            this.cmbbxUsers.IsEnabled = true;

            this.btnSetPreferences.IsEnabled = true;

            this.btnDone.Visibility = Visibility.Visible;
            this.brdrCursorControl.Visibility = Visibility.Visible;
            
            if (manager.LoginStatus.ToUpper().CompareTo("USED") == 0)
            {
                this.cmbbxLoginStatus.SelectedIndex = 0;
            }
            else
            {
                this.cmbbxLoginStatus.SelectedIndex = 1;
        }
        }
        /// <summary>
        /// Set only by btnDone_Click from the result of UpdateStatus; while it is false, Unloaded
        /// may still write the status.
        /// </summary>
        bool ChangesSaved = false;
        private void Administrator_Unloaded(object sender, RoutedEventArgs e)
        {
            bool storedLoginStatus = (manager.LoginStatus.ToUpper().Equals("USED")) ? true : false;
            bool nowLoginStatus = (this.cmbbxLoginStatus.SelectedIndex == 0) ? true : false;
            
            // This runs only when the done button did not save successfully, and it writes only a
            // changed choice. For example, a stored "USED" with index 1 selected calls
            // UpdateStatus(false).
            if (!ChangesSaved)
            {
                if (storedLoginStatus != nowLoginStatus)
        {
            this.administration.UpdateStatus(nowLoginStatus);
        }
            }
        }
        
        #endregion

        #region user

        private void txtbxUser_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both boxes need at least four characters: "abc" keeps the add button disabled, while
            // "abcd" enables it once the other box also qualifies.
            if (this.txtbxUP.Text.Length > 3 && this.txtbxUN.Text.Length > 3)
            {
                this.btnAddUsr.IsEnabled = true;
            }
            else
            {
                this.btnAddUsr.IsEnabled = false;
            }
        }

        public event EventHandler<Notification> Notifying;
        private void SystemIsBusy(string title, string message, NotificationDisplay.severity level)
        {
            if (this.Notifying != null)
            {
                Notification info = new Notification(title, level);
                info.Message = message;
                info.Expand = true;
                this.Notifying(this, info);
            }
        }

        private void btnAddUsr_Click(object sender, RoutedEventArgs e)
        {
            // A new user may not carry the administrator's name; a match produces a warning and
            // nothing is added.
            if (manager.AdminUserName.CompareTo(this.txtbxUN.Text) != 0)
            {
                string encryptPassword = PWencryption.Encrypt(this.txtbxUN.Text, this.txtbxUP.Text);
                this.administration.AddUser(this.txtbxUN.Text, encryptPassword);                            // add user !! encrypt pw's
                
                this.cmbbxUsers.ItemsSource = this.manager.RegisteredUsers;                                 // refresh user combobox

                this.txtbxUN.Text = String.Empty;
                this.txtbxUP.Text = String.Empty;
            }
            else { this.SystemIsBusy("User selection changed", "User name not Allowed!", NotificationDisplay.severity.warning); }
        }

        #endregion

        /// <summary>
        /// user changes in combobox (text fields) are stored after clicking done button
        /// </summary>

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {   
            // Index 0 means forced login. The returned flag is kept so that Unloaded does not
            // write the status a second time.
            this.ChangesSaved = this.administration.UpdateStatus((this.cmbbxLoginStatus.SelectedIndex == 0) ? true : false);
            e.Handled = true;
            this.AdminDone?.Invoke(this, e);
        }

        public event EventHandler AdminDone;
        #region standardized dafaults (preferences)

        private void btnGenMOfile_Click(object sender, RoutedEventArgs e)
        {
            // "not defined" is shown when the user's preferences name no file, so nothing is
            // generated for it; otherwise the file name is passed with the MO code.
            if (txtbxMenuOpt.Text.CompareTo("not defined") != 0)
            {
                this.administration.GenerateStandardFile("MO", txtbxMenuOpt.Text);
            }
        }

        private void btnGenDSfile_Click(object sender, RoutedEventArgs e)
        {
            if (txtbxDSOpt.Text.CompareTo("not defined") != 0)
            {
                this.administration.GenerateStandardFile("DS", txtbxDSOpt.Text);
            }
        }


        public event EventHandler StartPreferences;

        #endregion
        

        

        private void cmbbxUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the fields and disabling both generate buttons comes first. As a result, a
            // selection that loads no preferences (the administrator, "Anonymous" or a failed
            // load) leaves them blank and disabled.
            txtbxMenuOpt.Text = String.Empty;
            txtbxDSOpt.Text = String.Empty;
            this.btnGenDSfile.IsEnabled = false;
            this.btnGenMOfile.IsEnabled = false;
            

            if (this.cmbbxUsers.SelectedItem != null)
            {
                // The anonymous combobox is disabled for every selection and re-enabled only for
                // the "Anonymous" entry; the actual anonymous user is then picked from that second
                // box.
                if (e.AddedItems.Count > 0)
        {
                    // select box anonymous? set this value True, set all others false
            this.cmbbxAnoUsers.IsEnabled = false;
            selectedUser = e.AddedItems[0] as string;
                    if (selectedUser.CompareTo("Anonymous") == 0)
                    {
                        // select from box
                        this.cmbbxAnoUsers.IsEnabled = true;
                    }
                    else
                    { 
            if (this.manager.AdminUserName.CompareTo(selectedUser) != 0)
            {
                this.txtblkusName.DataContext = selectedUser;
                            // Registered users are read with false as the second argument, while
                            // cmbbxAnoUsers_SelectionChanged passes true for anonymous users.
                            PCXLibrary.Defaults prefs = new PCXLibrary.Defaults(this.administration.pcxDL.CollectPreferencesData(selectedUser, false, false), selectedUser);
                            // A non-empty ErrorMessage is reported as a warning, and the generate
                            // buttons stay disabled.
                            if (prefs.ErrorMessage.Length > 0)
                            {
                                this.SystemIsBusy("User selection changed", prefs.ErrorMessage, NotificationDisplay.severity.warning);
                            }
                            else
                            {
                                // An empty file name is shown as "not defined", which the generate
                                // handlers then skip.
                                txtbxMenuOpt.Text = (prefs.MenuOptionsFile.Length > 0) ? prefs.MenuOptionsFile : "not defined";
                                txtbxDSOpt.Text = (prefs.DatumSectionFile.Length > 0) ? prefs.DatumSectionFile : "not defined";
                                this.btnGenDSfile.IsEnabled = true;
                                this.btnGenMOfile.IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        private void cmbbxAnoUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the registered-user handler, this one does not clear the fields first. When
            // loading fails, the boxes and buttons keep whatever the previous selection left
            // there.
            if (e.AddedItems.Count > 0)
            {
                selectedUser = e.AddedItems[0] as string;
                this.txtblkusName.DataContext = selectedUser;
                PCXLibrary.Defaults prefs = new PCXLibrary.Defaults(this.administration.pcxDL.CollectPreferencesData(selectedUser, true, false), selectedUser);
                if (prefs.ErrorMessage.Length > 0)
                {
                    this.SystemIsBusy("AnonymousUser selection changed", prefs.ErrorMessage, NotificationDisplay.severity.warning);
                }
                else
                {
                    txtbxMenuOpt.Text = (prefs.MenuOptionsFile.Length > 0) ? prefs.MenuOptionsFile : "not defined";
                    txtbxDSOpt.Text = (prefs.DatumSectionFile.Length > 0) ? prefs.DatumSectionFile : "not defined";
                    this.btnGenDSfile.IsEnabled = true;
                    this.btnGenMOfile.IsEnabled = true;
                }
            }
        }

        private void btnSetPreferences_Click(object sender, RoutedEventArgs e)
        {
            this.StartPreferences(this, new EventArgs());
        }

    };
}
