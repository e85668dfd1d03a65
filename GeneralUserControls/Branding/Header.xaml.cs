/*
 * Builds the branded header bar: the constructor colours the grid for the chosen scheme, and the
 * host then fills it through SetHeaderInfo, which makes the texts the grid's DataContext, and
 * SetMenu and SetLogin, which place the given controls into their content hosts. The about button
 * only forwards its click as AboutClick, with the header as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GeneralUserControls.Branding
{
    /// <summary>
    /// The branded title bar: application name and version, the module menu,
    /// the log-off link and the about/help button
    /// </summary>
    public partial class Header : UserControl
    {
        public enum BrandScheme { Standard };

        public event EventHandler AboutClick;

        public Header(BrandScheme scheme)
        {
            InitializeComponent();
            switch (scheme)
            {
                // A scheme without a case here leaves the grid's background as it was.
                case BrandScheme.Standard:
                    this.grdHeader.Background = new SolidColorBrush(Color.FromRgb(0xDC, 0xE6, 0xF0));
                    break;
            }
        }

        public void SetHeaderInfo(HeaderInfo info)
        {
            this.grdHeader.DataContext = info;
        }

        public void SetMenu(MenuOption menu)
        {
            this.cntMenu.Content = menu;
        }

        public void SetLogin(LogOff logoff)
        {
            this.cntLogin.Content = logoff;
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            if (this.AboutClick != null)
                this.AboutClick(this, e);
        }
    }
}
