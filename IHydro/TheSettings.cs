/*
 * Builds the application's settings bundle from the calling app. The app object is wrapped in
 * CallingAppInfo, and the IHydroData app setting becomes the data path, falling back to
 * App_Data\IHydroSettings under the running folder. That path and the app's settings feed a
 * BrandMenuSettings container, which in turn seeds the BCandSettings view model. The data path has
 * to be assigned before the container is built, and the container before the view model.
 */
using IHydro.LayOut;
using IHydro.Models;
using IHydro.Tools;
using AppConfigControl = GeneralControls.ConfigurationControl.AppConfigControl;

namespace IHydro
{
    public class TheSettings
    {
        private BrandMenuSettings _BMSContainer;

        public TheSettings(object CallingApp, bool AppStartedFromDebugMode = false)
        {
            CallingAppInfo callerInfo = new CallingAppInfo(CallingApp, AppStartedFromDebugMode);

            // Create BrandMenuSettings container
            //
            callerInfo.HydroDataPath = System.Configuration.ConfigurationManager.AppSettings["IHydroData"];;

            BMSContainer = new BrandMenuSettings(
                    callerInfo.AppSettings,
                    callerInfo.HydroDataPath);

            // Create global BC_Menu_Settings
            //
            BC_Menu_Settings = new ViewModels.BCandSettings(BMSContainer);

            RunningFolder = callerInfo.AppRunningPath;
        }

        public sealed class CallingAppInfo
        {
            private string _hydroDataPath;
            private string _appRunningPath;
            private readonly AppConfigControl _callingApp;

            private readonly bool DebugMode;
            public CallingAppInfo(object AppPointer, bool AppStartedFromDebugMode = false)
            {
                _callingApp = new AppConfigControl(AppPointer);

                DebugMode = AppStartedFromDebugMode; // indicates the app is started from the bin\Debug directory (Visual Studio usage!)
            }

            public Settings AppSettings =>
                    new Settings(_callingApp.Settings);
            public string AppRunningPath
            {
                get
                {
                    // In debug mode the path is cut where "\bin" starts, so a running path such as
                    // C:\App\bin\Debug\ yields C:\App; otherwise only the final character is
                    // dropped.
                    int length = DebugMode
                                         ? _callingApp.GetRunningPath.IndexOf("\\bin")
                                         : _callingApp.GetRunningPath.Length - 1;

                    _appRunningPath = _callingApp.GetRunningPath.Substring(0, length) ?? "";

                    return _appRunningPath;
                }
            }

            public string HydroDataPath
            {
                get { return _hydroDataPath; }
                set
                {
                    // A null or empty value, or either default relative form, is replaced by an
                    // absolute path under the running folder, e.g. C:\App becomes
                    // C:\App\App_Data\IHydroSettings; any other value is stored unchanged.
                    if (string.IsNullOrEmpty(value) ||
                        value.Equals("\\App_Data\\") ||
                        value.Equals("\\App_Data\\IHydroSettings\\"))
                        _hydroDataPath = System.IO.Path.Combine(AppRunningPath, "App_Data", "IHydroSettings");
                    else
                        _hydroDataPath = value;
                }
            }
        }

        public string RunningFolder { get; set; }

        public BrandMenuSettings BMSContainer
        {
            get { return _BMSContainer; }
            set
            {
                // Assigns only a different instance and raises no change notification;
                // BC_Menu_Settings keeps the container it was built with.
                if (value != _BMSContainer)
                    _BMSContainer = value;
            }
        }

        public ViewModels.BCandSettings BC_Menu_Settings { get; set; }
    }
}
