using System;

namespace GeneralUserControls.NotificationCentre
{
    /// <summary>
    /// One line of the notification centre: a report with the time it came in
    /// </summary>
    public class Message
    {
        public Message(Notification report)
        {
            // The time the line is made on the display thread. A report raised on another thread
            // is stamped when the dispatcher runs it.
            this.Time = DateTime.Now;
            this.Level = report.Level;
            this.Title = report.Title;
            this.Text = report.Message;
        }

        public DateTime Time { get; private set; }
        public NotificationDisplay.severity Level { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            // Gives e.g. "14:05:09  warning  Title: text"; the level prints as its enum name.
            return string.Format("{0:HH:mm:ss}  {1}  {2}: {3}", this.Time, this.Level, this.Title, this.Text);
        }
    }
}
