using System;
using System.Windows.Threading;

namespace GeneralUserControls.NotificationCentre.NotificationWorker
{
    /// <summary>
    /// Hands the reports to the message list on the thread of the display,
    /// also when they are raised from another thread
    /// </summary>
    public class NotificationWorker
    {
        private readonly NotificationMessageList _messages;
        private readonly Dispatcher _dispatcher;

        public NotificationWorker(NotificationMessageList messages, Dispatcher dispatcher)
        {
            this._messages = messages;
            this._dispatcher = dispatcher;
        }

        public void Post(Notification report, Action done)
        {
            // On the display thread the line is added before Post returns.
            if (this._dispatcher.CheckAccess())
            {
                this._messages.AddReport(report);
                // From another thread the work is queued and Post returns at once. Reports queued
                // from one thread keep their order.
                done();
            }
            else
                this._dispatcher.BeginInvoke(new Action(() => { this._messages.AddReport(report); done(); }));
        }
    }
}
