/*
 * Joins dictionary entries into one string, each written as "|key=value" in enumeration order;
 * {a:1, b:2} gives "|a=1|b=2", and an empty dictionary gives an empty string.
 */
using System.Collections.Generic;
using System.IO;

namespace PRIVITIA.Welfare.Common.TSS
{
    internal static class DictionaryUtil
    {
        public static string Encode(IDictionary<string, string> properties)
        {
            var tpmProps = new StringWriter();
            foreach (KeyValuePair<string, string> e in properties)
            {
                tpmProps.Write("|");
                tpmProps.Write(e.Key);
                tpmProps.Write("=");
                tpmProps.Write(e.Value);
            }
            return tpmProps.ToString();
        }
    }
}
