/*
 * Provides a WPF log-on control that collects a user name and password and passes them to
 * subscribers as a userAccount. The constructor binds a LogonMeta text set to the inner panel.
 * Clicking login checks for empty fields and builds an error from the bound label texts. When the
 * fields are valid, it optionally encrypts the password before raising ehLogOn. LogonInfo is a
 * separate holder for user and mode values.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUserControls.Branding
{
    public class LogonInfo
    {
        public string AppLogOff { get; set; }
        public string AppMode { get; set; }
        public string AppUser { get; set; }
        public bool IsUserManager { get; private set; }

        public LogonInfo()
        {

        }
        /// <summary>
        /// Copies AppLogOff and AppMode from LI, but takes the user and manager flag from the
        /// arguments. IsUserManager can only be set here, since its setter is private.
        /// </summary>
        public LogonInfo(LogonInfo LI, string Name, bool manager)
        {
            this.AppLogOff = LI.AppLogOff;
            this.AppMode = LI.AppMode;
            this.AppUser = Name;
            this.IsUserManager = manager;
        }
    }
    /// <summary>
    /// control for log on with traditional username and password authentication
    /// password encrypted by default
    /// optional password
    /// </summary>
    public partial class LogOn : UserControl
    {
        private LogonMeta UsedText;
        public event EventHandler<userAccount> ehLogOn;
        private bool _mandatoryPassword = true;
        private bool _encryptPwd = true;


        /// <summary>
        /// InitializeComponent must run before SetControlText and the mandatoryPWD setter, because
        /// both use named elements of the control.
        /// </summary>
        public LogOn(LogonMeta CultureText, bool encrypt)
        {
            this.InitializeComponent();
            this.SetControlText(CultureText);
            this._encryptPwd = encrypt;
            this.mandatoryPWD = true;
            this.Loaded += new RoutedEventHandler(LogOn_Loaded);

        }
        private void LogOn_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtbxuser.Text = string.Empty;
        }
        /// <summary>
        /// property to indicate wethervalid password is mandatory for valid accou
        /// nt. If false, only username is required.showing "*" when required
        /// </summary>
        public bool mandatoryPWD
        {
            get { return this._mandatoryPassword; }
            set
            {
                // The "*" marker is written first and cleared only when the password is optional.
                this._mandatoryPassword = value;
                this.txtman.Text = "*";
                if (!this._mandatoryPassword)
                {
                    this.txtman.Text = "";
                }
            }
        }
        public void SetControlText(LogonMeta TextToUse)
        {
            // Resetting DataContext to null first makes the bindings refresh even when the same
            // LogonMeta instance is passed again.
            this.stkpnlInControl.DataContext = null;
            this.stkpnlInControl.DataContext = TextToUse;
            this.UsedText = TextToUse;
        }
        
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, a click does nothing, not even validation.
            if (this.ehLogOn != null)
            {
                string errorText = string.Empty;
                if (this.txtbxuser.Text.Length == 0)
                {
                    errorText = string.Format("{0} mandatory!", this.UsedText.Uname);
                }
                // Messages accumulate, so an empty user name and an empty password together give
                // two lines in Error.
                if (this.mandatoryPWD && this.pwbxpw.Password.Length == 0)
                {
                    errorText += string.Format("\n {0} mandatory!", this.UsedText.Upwd);
                }
                if (errorText.Length == 0)
                {
                    userAccount ua = new userAccount();
                    string pwd = this.pwbxpw.Password;
                    // Encrypt receives the user name as well as the password.
                    if (this._encryptPwd)
                    {
                        pwd = GeneralControls.Security.PWencryption.Encrypt(this.txtbxuser.Text, this.pwbxpw.Password); ;
                    }
                    ua.Name = this.txtbxuser.Text;
                    ua.Password = pwd;
                    this.ehLogOn(this, ua);
                }
                else
                {
                    this.Error.Text = errorText;
                }
            }
        }
    }
}
