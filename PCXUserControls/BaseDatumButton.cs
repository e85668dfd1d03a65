using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Datum field: the read-only datum name of a coordinate panel with a button that asks for another datum
    /// (the panel passes GetNewDatum on as DatumRenew; the module opens the datum picker).
    /// </summary>
    public class BaseDatumButton : StringBase
    {
        public event EventHandler GetNewDatum;

        private Button btnDatum;

        public BaseDatumButton()
        {
            btnDatum = new Button() { Content = "...", Width = 24, Margin = new Thickness(2, 0, 0, 0), ToolTip = "Select datum" };
            btnDatum.Click += new RoutedEventHandler(btnDatum_Click);
            // Appended to spStringBase, so the button comes after the children StringBase has
            // already put there.
            spStringBase.Children.Add(btnDatum);
        }

        /// <summary>
        /// A read-only datum follows another field: the user can not start a datum change
        /// </summary>
        public void DatumFieldReadOnly(bool ReadOnly)
        {
            btnDatum.IsEnabled = !ReadOnly;
        }

        /// <summary>
        /// With no subscriber the click does nothing. Otherwise GetNewDatum gets this control and
        /// the click's RoutedEventArgs.
        /// </summary>
        private void btnDatum_Click(object sender, RoutedEventArgs e)
        {
            if (GetNewDatum != null)
            {
                GetNewDatum(this, e);
            }
        }
    }
}
