using System.IO;
using System.Xml.Linq;

namespace IHydro.Tools
{
    /// <summary>
    /// What IHydro needs from the IHydro data folder: Brand.xml (children Branding, BreadCrumbs, MenuOptions)
    /// and the option tree in MenuOptions.xml.
    /// </summary>
    public class BrandMenuSettings
    {
        public BrandMenuSettings(Settings AppSettings, string HydroDataPath)
        {
            this.AppSettings = AppSettings;
            MenuDataPath = HydroDataPath;
            // Only the file name; MenuOptions combines it with MenuDataPath.
            MenuOptions = "MenuOptions.xml";
            // Loaded at construction, so a missing or malformed Brand.xml throws from here, and so
            // from TheSettings.
            Brand = XElement.Load(Path.Combine(HydroDataPath, "Brand.xml"));
        }

        public Settings AppSettings { get; }
        public XElement Brand { get; }
        public string MenuOptions { get; }
        public string MenuDataPath { get; }
    }
}
