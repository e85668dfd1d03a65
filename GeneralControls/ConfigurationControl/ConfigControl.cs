/*
 * Holds one opened configuration and its appSettings section, and offers read, list and write
 * access to the keys. A subclass must call SetConfig first. Until then, reads return null, while
 * Settings and SetKey need the configuration to be set. A relative setting is turned into an
 * absolute path by prefixing the folder that holds the config file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Web.Configuration;

namespace GeneralControls.ConfigurationControl
{
    public class ConfigControl//  read and write to applicable config file
    {
        protected AppSettingsSection appSettings;
        protected System.Configuration.Configuration appConfig;
        protected string AbsolutePath = string.Empty;

        protected void SetConfig(Configuration CF)
        {
            if (CF != null)
            {
                appConfig = CF;  // the anchor point
                // Keeps the text up to and including the last separator, e.g. a FilePath of
                // C:\app\x.exe.config gives C:\app\.
                int off = appConfig.FilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                AbsolutePath = appConfig.FilePath.Substring(0, off + 1);
                appSettings = (AppSettingsSection)appConfig.GetSection("appSettings");
            }
        }

        public string GetRelativeSetting(string key)
        {
            string results = null;

            if (appSettings != null)
                try
                {
                    // A missing key makes the indexer give null, so reading Value throws and the
                    // catch returns the error tag instead.
                    results = appSettings.Settings[key].Value;
                }
                catch (Exception)
                {
                    results = string.Format("<error>Key_Not_Found</error>");
                }
            return results;
        }

        public string GetAbsoluteSetting(string key)
        {
            string result = null;
            if (appSettings != null)
                result = AbsolutePath + GetRelativeSetting(key);
            return result;
        }

         public string GetRunningPath
        {
            get
            {
                return AbsolutePath;
            }
        }

        /// <summary>
        /// returns all available from the given app config
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> Settings
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                foreach (string key in appSettings.Settings.AllKeys)
                {
                    result.Add(key, appSettings.Settings[key].Value);
                }

                return result;
            }
        }

        /// <summary>
        /// creates or updates a key and saves the config file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetKey(string key, string value)
        {
            // it would be fabulous if you read some safety rules on the app config file
            if (appConfig.AppSettings.Settings[key] == null)
                appConfig.AppSettings.Settings.Add(key, value);
            else
                appConfig.AppSettings.Settings[key].Value = value;
            // ForceSave marks the section to be written, and Modified mode saves only changed
            // settings to the file.
            appConfig.AppSettings.SectionInformation.ForceSave = true;
            appConfig.Save(ConfigurationSaveMode.Modified);
        }
    }
}
