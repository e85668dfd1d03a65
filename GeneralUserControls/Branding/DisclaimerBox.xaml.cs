using System;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUserControls.Branding
{
    /// <summary>
    /// A text to accept or decline; Accepted is raised with the pressed button as sender
    /// </summary>
    public partial class DisclaimerBox : UserControl
    {
        public event EventHandler Accepted;

        public DisclaimerBox()
        {
            InitializeComponent();
        }

        public void Message(string text)
        {
            this.txtblkMessage.Text = text;
        }

        public void Header(string text)
        {
            this.txtblkHeader.Text = text;
        }

        /// <summary>
        /// Every button raises Accepted. Subscribers tell accept from decline by the sender only.
        /// </summary>
        private void btnAnswer_Click(object sender, RoutedEventArgs e)
        {
            if (this.Accepted != null)
                this.Accepted(sender, e);
        }
    }
}
