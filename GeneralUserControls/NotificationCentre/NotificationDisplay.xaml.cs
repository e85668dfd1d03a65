using System.Windows.Controls;
using GeneralUserControls.Branding;

namespace GeneralUserControls.NotificationCentre
{
    /// <summary>
    /// The notification centre: the list of reports, shown in a shutter
    /// </summary>
    public partial class NotificationDisplay : UserControl
    {
        /// <summary>
        /// the level of a report; only an error or worse is shown opened by the module screens
        /// </summary>
        public enum severity { information, warning, error, fatal };

        /// <summary>
        /// Bound to the list box, so it is changed only through the worker, on the thread of this
        /// control's Dispatcher.
        /// </summary>
        private readonly NotificationMessageList _messages = new NotificationMessageList();
        private readonly NotificationWorker.NotificationWorker _worker;
        private Shutter _shutter;

        public NotificationDisplay()
        {
            InitializeComponent();
            this.lstbxReports.ItemsSource = this._messages;
            this._worker = new NotificationWorker.NotificationWorker(this._messages, this.Dispatcher);
        }

        /// <summary>
        /// Places the list of reports in the shutter
        /// </summary>
        public void SetDisplay(Shutter shutter)
        {
            this._shutter = shutter;
            // Detaches lstbxReports from this control first. A WPF element can have only one
            // logical parent, so it can then become the shutter's content.
            this.Content = null;
            shutter.Content = this.lstbxReports;
            this.Content = shutter;
        }

        public void AddReport(Notification report)
        {
            // The callback runs after the line is added; the shutter opens only on request and
            // once SetDisplay has been called.
            this._worker.Post(report, () =>
            {
                if (report.Expand && this._shutter != null)
                    this._shutter.IsExpanded = true;
            });
        }
    }
}
