using System.Windows;
using GeneralUserControls.NotificationCentre;

namespace PCTrans
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow and holds the program-wide settings.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Version of the data structure and the module set (the only one the store and the module list accept)
        /// </summary>
        public static int ThisVersion = 20210630;

        /// <summary>
        /// The additions tab with the polygon services; switched off in this release
        /// </summary>
        public static bool TabAndFeatures = false;

        /// <summary>
        /// The notification centre shown at the bottom of the main window
        /// </summary>
        public static NotificationDisplay NotifyPage;

        /// <summary>
        /// Runs as client of a WCF host, which closes the program after the first-run set-up
        /// </summary>
        public static bool WCF_Client = false;
    }
}
