/*
 * Builds typed configuration items from a dotted key, a value and a State. Each public method
 * picks one item type, and all of them pass the key twice: once whole and once reduced by GetName
 * to its last segment.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using System;

namespace PRIVITIA.Welfare.Common
{
    public static class ConfigurationItemFactory
    {
        public static ConfigurationItem CreateBoolItem(string key, bool value, State state)
        {
            return new ConfigurationBoolItem(GetName(key), key, value, state);
        }

        public static ConfigurationItem CreateDateTimeItem(string key, DateTime value, State state)
        {
            return new ConfigurationDateTimeItem(GetName(key), key, value, state);
        }

        public static ConfigurationItem CreateHtmlItem(string key, string value, State state)
        {
            return new ConfigurationHtmlItem(GetName(key), key, value, state);
        }

        public static ConfigurationItem CreateIntItem(string key, int value, State state)
        {
            return new ConfigurationIntItem(GetName(key), key, value, state);
        }

        public static ConfigurationItem CreateStringItem(string key, string value, State state)
        {
            return new ConfigurationStringItem(GetName(key), key, value, state);
        }

        /// <summary>
        /// Takes the text after the last dot, so "Portal.Mail.Timeout" gives "Timeout". A key with
        /// no dot comes back whole, and a key ending in a dot gives an empty name.
        /// </summary>
        private static string GetName(string key)
        {
            var lastIndex = key.LastIndexOf('.');

            if (lastIndex < 0)
                return key;

            return key.Substring(lastIndex + 1);
        }
    }
}
