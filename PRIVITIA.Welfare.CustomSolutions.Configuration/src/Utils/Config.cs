/*
 * Reads named settings from a static in-memory override dictionary, checked before the appSettings
 * section. Bool and enum helpers fall back to a given default when a value is missing or cannot be
 * parsed. The dictionary is shared process-wide, and ClearCustomConfiguration drops it so the next
 * access starts with an empty one.
 */
using System.Collections.Generic;
using System.Configuration;

namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Utils
{
    public class Config
    {
        protected static Dictionary<string, string> _customConfiguration;

        public static Dictionary<string, string> CustomConfiguration
        {
            get
            {
                if (_customConfiguration == null)
                {
                    _customConfiguration = new Dictionary<string, string>();
                }

                return _customConfiguration;
            }
        }

        /// <summary>
        /// Clear the custom configuration between logins
        /// </summary>
        public static void ClearCustomConfiguration()
        {
            _customConfiguration = null;
        }

        public static string GetAppSetting(string name)
        {
            return GetAppSetting(name, string.Empty);
        }

        public static string GetAppSetting(string name, string defaultSetting)
        {
            string result = null;

            // A key in the override dictionary hides the appSettings entry even when its value is
            // empty. An empty result then falls through to defaultSetting.
            if (CustomConfiguration.ContainsKey(name))
            {
                result = CustomConfiguration[name];
            }
            else
            {
                result = ConfigurationManager.AppSettings[name];
            }

            if (string.IsNullOrEmpty(result))
            {
                result = defaultSetting;
            }

            return result;
        }

        /// <summary>
        /// Returns a list of settings with the keys starting with the key start parameter
        /// </summary>
        public static IEnumerable<string> GetAppSettingsByKeyStart(string keyStart)
        {
            // Reads only appSettings, not the override dictionary. The key match is case-sensitive
            // and runs lazily as the caller enumerates.
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith(keyStart))
                {
                    yield return ConfigurationManager.AppSettings[key];
                }
            }
        }

        public static bool GetAppSettingAsBool(string name)
        {
            return GetAppSettingAsBool(name, false);
        }

        public static bool GetAppSettingAsBool(string name, bool defaultSetting)
        {
            bool result = defaultSetting;
            // defaultSetting.ToString() gives "True" or "False", which TryParse accepts. A stored
            // value such as "yes" fails to parse and also yields the default.
            string setting = GetAppSetting(name, defaultSetting.ToString());

            if (!bool.TryParse(setting, out result))
            {
                result = defaultSetting;
            }

            return result;
        }

        public static bool HasAppSettingValue(string name)
        {
            // Ignores the override dictionary, and a key present with an empty value still counts
            // as having a value.
            return (ConfigurationManager.AppSettings[name] != null);
        }

        public static T GetAppSettingAs<T>(string name, T defaultSetting)
        {
            // Only enum types have System.Enum as their base type, so any other T is rejected
            // before parsing.
            if (typeof(T).BaseType != typeof(System.Enum))
                throw new System.ArgumentException("T must be of type System.Enum");

            string setting = GetAppSetting(name, defaultSetting.ToString());

            try
            {
                // Enum.Parse here is case-sensitive and also accepts numeric strings. An unknown
                // name throws, and the catch returns the default.
                return (T)System.Enum.Parse(typeof(T), setting);
            }
            catch
            {
                return defaultSetting;
            }
        }
    }
}
