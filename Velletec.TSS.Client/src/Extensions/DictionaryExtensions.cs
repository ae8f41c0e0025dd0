/*
 * Flattens a dictionary into one string, writing |key=value for each entry in enumeration order:
 * {a:1, b:2} gives |a=1|b=2, and an empty dictionary gives an empty string.
 */
using System.Collections.Generic;
using System.IO;

namespace Velletec.TSS.Client.Extensions
{
    internal static class DictionaryExtensions
    {
        public static string EncodeToString(this IDictionary<string, string> source)
        {
            var sw = new StringWriter();

            foreach (var kvp in source)
            {
                sw.Write("|");
                sw.Write(kvp.Key);
                sw.Write("=");
                sw.Write(kvp.Value);
            }

            return sw.ToString();
        }
    }
}
