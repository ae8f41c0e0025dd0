/*
 * Puts the prefix in front of the string when the prefix is non-empty; otherwise returns the
 * string unchanged.
 */
namespace WE.Api.Client.Extensions
{
    internal static class StringExtensions
    {
        public static string AddPrefix(this string s, string prefix)
        {
            return !string.IsNullOrEmpty(prefix) ? $"{prefix}{s}" : s;
        }
    }
}
