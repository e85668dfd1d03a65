using System.Collections.ObjectModel;

namespace GeneralUserControls.NotificationCentre
{
    /// <summary>
    /// The lines of the notification centre, the newest on top
    /// </summary>
    public class NotificationMessageList : ObservableCollection<Message>
    {
        public void AddReport(Notification report)
        {
            // Inserting at index 0 keeps the newest line on top.
            this.Insert(0, new Message(report));
        }
    }
}
