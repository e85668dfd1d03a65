/*
 * Wraps a date picker that starts on today, reads its date back and forwards each change of the
 * selected date as DateChange, with this control as sender.
 */
using System;
using System.Windows.Controls;

namespace GeneralUserControls
{
    /// <summary>
    /// Picks a date; DateChange is raised when it changes
    /// </summary>
    public partial class DTpicker : UserControl
    {
        public event EventHandler<SelectionChangedEventArgs> DateChange;

        public DTpicker()
        {
            InitializeComponent();
            this.dtpckDate.SelectedDate = DateTime.Today;
        }

        public DateTime GetDate()
        {
            // When the user has cleared the date, today is returned instead of null.
            return this.dtpckDate.SelectedDate ?? DateTime.Today;
        }

        public void SetDate(DateTime date)
        {
            this.dtpckDate.SelectedDate = date;
        }

        private void dtpckDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DateChange != null)
                this.DateChange(this, e);
        }
    }
}
