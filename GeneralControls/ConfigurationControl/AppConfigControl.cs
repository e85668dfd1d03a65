/*
 * Opens the .config of the executable whose assembly defines the passed object's type, then hands
 * it to ConfigControl for reading and writing settings.
 */
using System.Configuration;

namespace GeneralControls.ConfigurationControl
{
    public class AppConfigControl : ConfigControl//  read and write to app config file
    {
        public AppConfigControl(object ThisPointer)
        {
            Configuration PointerApp = ConfigurationManager.OpenExeConfiguration(ThisPointer.GetType().Assembly.Location);

            if (PointerApp != null)
                SetConfig(PointerApp);
        }
    }
}
