using System.Collections.Generic;

namespace IHydro.Tools
{
    /// <summary>
    /// The app settings of the calling program; an unknown key gives "".
    /// </summary>
    public class Settings
    {
        private readonly Dictionary<string, string> _settings;

        public Settings(Dictionary<string, string> AppSettings)
        {
            _settings = AppSettings;
        }

        public string GetSetting(string key)
        {
            string value;
            // A key whose value is null also gives "", so callers never get null. A null key
            // throws.
            return _settings.TryGetValue(key, out value) && value != null ? value : "";
        }
    }
}
