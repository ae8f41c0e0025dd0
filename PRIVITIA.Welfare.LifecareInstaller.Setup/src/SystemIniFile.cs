/*
 * Holds ini-style settings in memory as named sections of key/value pairs. Adding an existing key
 * replaces its value, and callers can read one value or list every entry as a SystemIniFileObject.
 */
using System.Collections.Generic;

using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class SystemIniFile
    {
        // Key:   Section [key1, key2, key3 ... keyX]
        // Value: <Key,Value> transpose of [tValue1, Value2, Value3 ... ValueX]
        // Example:
        //          <SystemInstall,<Current,B>>
        //          <SystemInstall,<LastActivated,A>>
        //          <MicrosoftSqlServer,<Current,SqlServer>>
        private readonly Dictionary<string, Dictionary<string, string>> _sections;

        public string Name { get; private set; }

        public SystemIniFile(string name)
        {
            Name = name;
            _sections = new Dictionary<string, Dictionary<string, string>>();
        }

        public void AddObject(string section, string key, string value)
        {
            if (!_sections.ContainsKey(section))
            {
                _sections.Add(section, new Dictionary<string, string>());
            }

            // Removing before adding makes the last write win, because Dictionary.Add alone throws
            // on a duplicate key; section and key names are case-sensitive.
            _sections[section].Remove(key);
            _sections[section].Add(key, value);
        }

        /// <summary>
        /// Returns null for a missing section or key, so a missing entry looks the same as a stored
        /// null.
        /// </summary>
        public string GetObjectValue(string section, string key)
        {
            Dictionary<string, string> keyValues;
            string value;
            if (!_sections.TryGetValue(section, out keyValues))
            {
                return null;
            }
            return keyValues.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Builds a new list, so later AddObject calls leave an already returned result unchanged;
        /// the order follows dictionary enumeration.
        /// </summary>
        public IEnumerable<SystemIniFileObject> GetObjects()
        {
            var retVal = new List<SystemIniFileObject>();
            foreach (string section in _sections.Keys)
            {
                foreach (string key in _sections[section].Keys)
                {
                    retVal.Add(new SystemIniFileObject(section, key, _sections[section][key]));
                }
            }
            return retVal;
        }
    }
}
