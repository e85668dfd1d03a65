using System;

namespace GeneralUserControls.NotificationCentre
{
    /// <summary>
    /// A report for the notification centre, raised by the data layer, the libraries and the screens
    /// and shown by the NotificationDisplay
    /// </summary>
    public class Notification : EventArgs
    {
        /// <summary>
        /// Expand starts false, so the centre opens only when the sender asks for it.
        /// </summary>
        public Notification(string title, NotificationDisplay.severity level)
        {
            this.Title = title;
            this.Level = level;
            // Empty rather than null, so a report without text shows nothing after the colon.
            this.Message = string.Empty;
        }

        public string Title { get; private set; }
        public string Message { get; set; }

        /// <summary>
        /// true when the notification centre has to open to show this report
        /// </summary>
        public bool Expand { get; set; }
        public NotificationDisplay.severity Level { get; set; }
    }
}
