/*
 * Extension method that pulls one attribute value out of a distinguished-name string by splitting
 * it on commas and plus signs, returning null when no entry matches.
 */
using System.Linq;

namespace CertFinder
{
    internal static class StringUtil
    {
        public static string GetPart(this string csvKeyValueString, string part, int index)
        {
            var matchIndex = 0;

            var kvPairList = csvKeyValueString.Split(',');
            foreach (var kvPair in kvPairList)
            {
                foreach (var keyValue in kvPair.Split('+').Where(s => s != null && s.Trim().StartsWith(part + "=")))
                {
                    if (index == matchIndex++)
                    {
                        // For example, "CN=Root CA, O=Org" with part "CN" and index 0 returns
                        // "Root CA". The key match is case-sensitive.
                        return keyValue.Trim().Substring(part.Length + 1);
                    }
                }
            }

            return null;
        }
    }
}
