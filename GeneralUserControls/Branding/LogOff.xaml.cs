/*
 * Shows a logon panel bound to supplied logon info and hides it again; clicking log-off hides the
 * panel, then raises ehLogOff.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GeneralUserControls.Branding
{
    /// <summary>
    /// Interaction logic for LogOff.xaml
    /// </summary>
    public partial class LogOff : UserControl
    {
        public LogOff()
        {
            InitializeComponent();
        }

        private void AppLogOff_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearLogoff();
            if (ehLogOff != null)
                ehLogOff(this, e);
        }

        public void SetLogoff(LogonInfo logoninfo)
        {
            // Clearing first makes bindings refresh even when the same LogonInfo instance is
            // passed again.
            stkpnllogin.DataContext = null;
            stkpnllogin.Visibility = Visibility.Visible;
            stkpnllogin.DataContext = logoninfo;
        }

        public void ClearLogoff()
        {
            // Hidden keeps the panel's layout space, and its DataContext stays set.
            stkpnllogin.Visibility = Visibility.Hidden;
        }

        public event EventHandler ehLogOff;
    }
}
