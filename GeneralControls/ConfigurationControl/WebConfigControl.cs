/*
 * Opens the web.config at the hosting application's virtual root and hands it to ConfigControl;
 * that virtual path is only available when the code runs under ASP.NET hosting.
 */
using System.Configuration;
using System.Web.Configuration;
using System.Web.Hosting;

namespace GeneralControls.ConfigurationControl
{
    public class WebConfigControl : ConfigControl//  read and write to web config file
    {
        public WebConfigControl(object ThisPointer)
        {
            Configuration PointerApp = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);

            if (PointerApp != null)
                SetConfig(PointerApp);
        }
    }
}
