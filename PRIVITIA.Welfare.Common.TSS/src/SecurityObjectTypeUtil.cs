/*
 * Maps security object type names to SecurityObjectType values and back through one ordered table
 * of TSS_ and CSS_ aliases. FromString looks a name up case-insensitively and falls back to a
 * numeric value. ToString returns the first TSS_ key for a value. ReplaceAllTypeStrings swaps
 * every key in a text for its value's integer. The table's insertion order decides both which
 * alias ToString picks and which key is replaced first.
 */
namespace PRIVITIA.Welfare.Common.TSS;

using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Globalization;

using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;

public static class SecurityObjectTypeUtil
{
    /// <summary>
    /// OrderedDictionary keeps insertion order, which the methods below rely on. Several keys share
    /// a value: TSS_WKS and TSS_WORKSTATION both map to Workstation, and TSS_SHORTCUT maps to
    /// External like TSS_EXTERNAL.
    /// </summary>
    private static readonly OrderedDictionary StringToType = new OrderedDictionary {
        {"TSS_ALL", SecurityObjectType.All},
        {"TSS_CONFIG", SecurityObjectType.Configuration},
        {"TSS_USER", SecurityObjectType.User},
        {"TSS_ROLE", SecurityObjectType.Role},
        {"TSS_SERVICE_OPERATION", SecurityObjectType.ServiceOperation},
        {"TSS_SERVICE", SecurityObjectType.Service},
        {"TSS_GROUP", SecurityObjectType.Group},
        {"TSS_WKS", SecurityObjectType.Workstation},
        {"TSS_WORKSTATION", SecurityObjectType.Workstation},
        {"TSS_COMPONENT", SecurityObjectType.Component},
        {"TSS_MODULE", SecurityObjectType.Module},
        {"TSS_EXTERNAL_ROLE", SecurityObjectType.ExternalRole},
        {"TSS_EXTERNAL", SecurityObjectType.External},
        {"TSS_SHORTCUT", SecurityObjectType.External},
        {"TSS_SQLSTATEMENT", SecurityObjectType.Sql},
        {"TSS_URL", SecurityObjectType.Url},
        {"TSS_SERVER", SecurityObjectType.Server},
        {"TSS_UNKNOWN", SecurityObjectType.Unknown},
        {"TSS_SYSTEM_COMPONENT", SecurityObjectType.SystemComponent},
        {"TSS_ORGANIZATION", SecurityObjectType.Organization},
        {"TSS_FLOW_COMPONENT", SecurityObjectType.FlowComponent},
        // CSS strings
        {"CSS_ALL", SecurityObjectType.All},
        {"CSS_CONFIG", SecurityObjectType.Configuration},
        {"CSS_USER", SecurityObjectType.User},
        {"CSS_ROLE", SecurityObjectType.Role},
        {"CSS_SERVICE_OPERATION", SecurityObjectType.ServiceOperation},
        {"CSS_SERVICE", SecurityObjectType.Service},
        {"CSS_GROUP", SecurityObjectType.Group},
        {"CSS_WKS", SecurityObjectType.Workstation},
        {"CSS_WORKSTATION", SecurityObjectType.Workstation},
        {"CSS_COMPONENT", SecurityObjectType.Component},
        {"CSS_MODULE", SecurityObjectType.Module},
        {"CSS_EXTERNAL_ROLE", SecurityObjectType.ExternalRole},
        {"CSS_EXTERNAL", SecurityObjectType.External},
        {"CSS_SHORTCUT", SecurityObjectType.External},
        {"CSS_SQLSTATEMENT", SecurityObjectType.Sql},
        {"CSS_URL", SecurityObjectType.Url},
        {"CSS_SERVER", SecurityObjectType.Server},
        {"CSS_UNKNOWN", SecurityObjectType.Unknown},
        {"CSS_SYSTEM_COMPONENT", SecurityObjectType.SystemComponent},
        {"CSS_ORGANIZATION", SecurityObjectType.Organization},
        {"CSS_FLOW_COMPONENT", SecurityObjectType.FlowComponent}
    };

    public static SecurityObjectType FromString(string objectType)
    {
        // Uppercasing first makes the lookup case-insensitive, since every key is uppercase and
        // the table compares exactly; the thrown message also shows the uppercased text.
        objectType = objectType.ToUpperInvariant();

        if (StringToType.Contains(objectType))
        {
            return (SecurityObjectType)StringToType[objectType];
        }

        // Numeric fallback: a string such as "3" is accepted only if some enum member has that
        // integer value; otherwise the exception below is thrown.
        if (int.TryParse(objectType, out var parsedObjectType))
        {
            foreach (SecurityObjectType enumObjectType in Enum.GetValues(typeof(SecurityObjectType)))
            {
                if (parsedObjectType == (int)enumObjectType)
                {
                    return enumObjectType;
                }
            }
        }

        throw new TssException($"unknown object type: {objectType}");
    }

    public static string ToString(SecurityObjectType objectType)
    {
        // Only TSS_ keys are candidates and the first match in table order wins, so Workstation
        // yields TSS_WKS and External yields TSS_EXTERNAL.
        foreach (string key in StringToType.Keys)
        {
            if (key.StartsWith("TSS_") && (SecurityObjectType)StringToType[key] == objectType)
            {
                return key;
            }
        }

        // Reached for a value with no TSS_ entry, such as an undefined integer cast to the enum.
        throw new TssException($"no string mapping for object type: {objectType}");
    }

    public static string ReplaceAllTypeStrings(string input)
    {
        var result = input;

        // Keys are replaced in table order with an ordinal, case-sensitive match, so
        // TSS_SERVICE_OPERATION becomes its own number before TSS_SERVICE is tried. In the
        // opposite order the text would become the Service number followed by _OPERATION.
        foreach (string key in StringToType.Keys)
        {
            result = result.Replace(key, ((int)StringToType[key]).ToString(CultureInfo.InvariantCulture));
        }

        return result;
    }
}
