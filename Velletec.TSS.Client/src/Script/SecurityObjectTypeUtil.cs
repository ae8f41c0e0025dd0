/*
 * Translates between text names of security object types and SecurityObjectType values in both
 * directions, and rewrites names inside text into their numeric values. One ordered table drives
 * all three methods: every type has a TSS_ name and a CSS_ twin with the same value, and
 * WORKSTATION and SHORTCUT are aliases for WKS and EXTERNAL. Table order matters, because ToString
 * and ReplaceAllTypeStrings walk the keys as listed.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.Script
{
    internal static class SecurityObjectTypeUtil
    {
        /// <summary>
        /// OrderedDictionary keeps insertion order for Keys. Its default key comparison is
        /// case-sensitive, so FromString uppercases its input before the lookup.
        /// </summary>
        private static readonly OrderedDictionary StringToType =
            new OrderedDictionary
            {
                {"TSS_ALL", SecurityObjectType.TSS_ALL},
                {"TSS_CONFIG", SecurityObjectType.TSS_CONFIG},
                {"TSS_USER", SecurityObjectType.TSS_USER},
                {"TSS_ROLE", SecurityObjectType.TSS_ROLE},
                {"TSS_SERVICE_OPERATION", SecurityObjectType.TSS_SERVICE_OPERATION},
                {"TSS_SERVICE", SecurityObjectType.TSS_SERVICE},
                {"TSS_GROUP", SecurityObjectType.TSS_GROUP},
                {"TSS_WKS", SecurityObjectType.TSS_WKS},
                {"TSS_WORKSTATION", SecurityObjectType.TSS_WKS},
                {"TSS_COMPONENT", SecurityObjectType.TSS_COMPONENT},
                {"TSS_MODULE", SecurityObjectType.TSS_MODULE},
                {"TSS_EXTERNAL_ROLE", SecurityObjectType.TSS_EXTERNAL_ROLE},
                {"TSS_EXTERNAL", SecurityObjectType.TSS_EXTERNAL},
                {"TSS_SHORTCUT", SecurityObjectType.TSS_EXTERNAL},
                {"TSS_SQLSTATEMENT", SecurityObjectType.TSS_SQLSTATEMENT},
                {"TSS_URL", SecurityObjectType.TSS_URL},
                {"TSS_SERVER", SecurityObjectType.TSS_SERVER},
                {"TSS_UNKNOWN", SecurityObjectType.TSS_UNKNOWN},
                {"TSS_SYSTEM_COMPONENT", SecurityObjectType.TSS_SYSTEM_COMPONENT},
                {"TSS_ORGANIZATION", SecurityObjectType.TSS_ORGANIZATION},
                {"TSS_FLOW_COMPONENT", SecurityObjectType.TSS_FLOW_COMPONENT},
                {"CSS_ALL", SecurityObjectType.TSS_ALL},
                {"CSS_CONFIG", SecurityObjectType.TSS_CONFIG},
                {"CSS_USER", SecurityObjectType.TSS_USER},
                {"CSS_ROLE", SecurityObjectType.TSS_ROLE},
                {"CSS_SERVICE_OPERATION", SecurityObjectType.TSS_SERVICE_OPERATION},
                {"CSS_SERVICE", SecurityObjectType.TSS_SERVICE},
                {"CSS_GROUP", SecurityObjectType.TSS_GROUP},
                {"CSS_WKS", SecurityObjectType.TSS_WKS},
                {"CSS_WORKSTATION", SecurityObjectType.TSS_WKS},
                {"CSS_COMPONENT", SecurityObjectType.TSS_COMPONENT},
                {"CSS_MODULE", SecurityObjectType.TSS_MODULE},
                {"CSS_EXTERNAL_ROLE", SecurityObjectType.TSS_EXTERNAL_ROLE},
                {"CSS_EXTERNAL", SecurityObjectType.TSS_EXTERNAL},
                {"CSS_SHORTCUT", SecurityObjectType.TSS_EXTERNAL},
                {"CSS_SQLSTATEMENT", SecurityObjectType.TSS_SQLSTATEMENT},
                {"CSS_URL", SecurityObjectType.TSS_URL},
                {"CSS_SERVER", SecurityObjectType.TSS_SERVER},
                {"CSS_UNKNOWN", SecurityObjectType.TSS_UNKNOWN},
                {"CSS_SYSTEM_COMPONENT", SecurityObjectType.TSS_SYSTEM_COMPONENT},
                {"CSS_ORGANIZATION", SecurityObjectType.TSS_ORGANIZATION},
                {"CSS_FLOW_COMPONENT", SecurityObjectType.TSS_FLOW_COMPONENT}
            };

        public static SecurityObjectType FromString(string objectType)
        {
            // Uppercasing makes the name lookup case-insensitive: tss_user and Css_User both
            // resolve.
            objectType = objectType.ToUpperInvariant();

            if (StringToType.Contains(objectType))
                return (SecurityObjectType)StringToType[objectType];

            // Text that is not a name falls back to a number, which is accepted only if it equals
            // a defined enum value. Anything else, such as TSS_FOO or an undefined number, throws
            // with the uppercased text.
            if (int.TryParse(objectType, out int type))
            {
                foreach (SecurityObjectType sot in Enum.GetValues(typeof(SecurityObjectType)))
                {
                    if (type == (int)sot)
                        return sot;
                }
            }

            throw new TssException(string.Format("unknown object type: {0}", objectType));
        }

        public static string ToString(SecurityObjectType objectType)
        {
            // The first TSS_ key listed with the value wins, so TSS_WKS comes back rather than
            // TSS_WORKSTATION, and TSS_EXTERNAL rather than TSS_SHORTCUT. CSS_ keys are never
            // returned.
            foreach (string s in StringToType.Keys)
            {
                if (s.StartsWith("TSS_") && (SecurityObjectType)StringToType[s] == objectType)
                    return s;
            }

            throw new TssException(string.Format("no string mapping for object type: {0}", objectType));
        }

        public static string ReplaceAllTypeStrings(string input)
        {
            var result = input;
            // Replacement is case-sensitive, matches anywhere in the text and goes key by key in
            // table order. Longer names are listed before the shorter names they start with, so
            // TSS_SERVICE_OPERATION is replaced whole. If TSS_SERVICE came first, the text would
            // become its number followed by _OPERATION.
            foreach (string s in StringToType.Keys)
            {
                result = result.Replace(s, ((int)StringToType[s]).ToString(CultureInfo.InvariantCulture));
            }
            return result;
        }
    }
}
