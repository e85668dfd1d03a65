/*
 * Reads documentation and help settings from the application configuration once, in the
 * constructor, and keeps them in read-only fields. GetPage then maps a screen index to one of the
 * stored page settings. The viewer programs and the documentation directory come from
 * GetAbsoluteSetting, and the page items come from GetRelativeSetting.
 */
using System;
using GeneralControls.ConfigurationControl;
using GeneralControls;



namespace PCTrans.Base
{
    // as with IA (informationAdviser) also help uses the executable DocumentView.exe to 'do' documentation goals online and displays info at program's start
    public class HelpSystem
    {
        public readonly string DocumentationApp;            // DocumentView mode serving documentation file
        public readonly string DocumentationDirectory;
        public readonly string DocumentationFile;
        public readonly string HelpApp;                     // DocumentView mode serving documentation file
        public readonly string AboutPage;
        public readonly string DatumPage;
        public readonly string PrefsPage;
        public readonly string BrowserPage;
        public readonly string PoiDBPage;
        public HelpSystem(AppConfigControl AppConfig)
        {
            // Any exception from a lookup is swallowed, so the object is still built. Fields
            // assigned before the failing lookup keep their values, and every later field stays
            // null.
            try
            {
                
                this.DocumentationApp = AppConfig.GetAbsoluteSetting("DocumentationViewer");            // file is external location !! not in installation directory
                this.DocumentationDirectory = AppConfig.GetAbsoluteSetting("DocumentationDirectory");   // absolute path !! not in installation directory
                this.HelpApp = AppConfig.GetAbsoluteSetting("HelpViewer");
                this.DocumentationFile = AppConfig.GetRelativeSetting("DocumentationCalcItem");         // CaclBuilder help file
                this.AboutPage = AppConfig.GetRelativeSetting("PCTransHomeItem");
                this.DatumPage = AppConfig.GetRelativeSetting("PCTransDatumItem");
                this.PrefsPage = AppConfig.GetRelativeSetting("PCTransSettingsItem");
                this.BrowserPage = AppConfig.GetRelativeSetting("PCTransBrowserItem");
                this.PoiDBPage = AppConfig.GetRelativeSetting("PCTransPLCItem");
            }
            catch (System.Exception) { }
        }
        public string GetPage(int WindowInView)
        {
            string page = string.Empty;
            // Index 0 gives the preferences page, 1 the datum page, 2 the about page, 3 the PoiDB
            // page and 4 the browser page. Any other value, for example -1 or 7, falls back to the
            // about page, so it returns the same result as index 2.
            switch (WindowInView)
            {
                case 0:
                    page = this.PrefsPage;
                    break;
                case 1:
                    page = this.DatumPage;
                    break;
                case 2:
                    page = this.AboutPage;
                    break;
                case 3:
                    page = this.PoiDBPage;
                    break;
                case 4:
                    page = this.BrowserPage;
                    break;
                default:
                    page = this.AboutPage;
                    break;
            }
            return page;
        }
    }
}
