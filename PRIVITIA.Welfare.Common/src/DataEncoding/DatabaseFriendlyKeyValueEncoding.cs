/*
 * Encodes key/value pairs as lines of the form |key=value| joined by newlines, escaping backslash,
 * newline, equals and pipe in both parts, and decodes them with a regex. Null and empty strings
 * encode the same way and both decode to empty strings, so a null key or value comes back as
 * empty. Decode skips any text between pairs, including the newline separators.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.DataEncoding
{
    public static class DatabaseFriendlyKeyValueEncoding
    {
        /// <summary>
        /// Group 1 is the key up to the first unescaped equals sign, and group 2 is the value up to
        /// the next unescaped pipe. For |a\=b=x\|y| this gives a\=b and x\|y, which unescape to a=b
        /// and x|y.
        /// </summary>
        private const string EncodedKeyValuePattern = @"\|((?:\\.|[^\\=])*?)=((?:\\.|[^\\|])*?)\|";

        public static string Encode(IEnumerable<KeyValuePair<string, string>> values)
        {
            values = values ?? Enumerable.Empty<KeyValuePair<string, string>>();

            // Each pair sits on its own line. Newlines inside keys and values are escaped, so the
            // only raw newlines are these separators.
            return string.Join("\n", values.Select(x => "|" + Escape(x.Key) + "=" + Escape(x.Value) + "|"));
        }

        public static IEnumerable<KeyValuePair<string, string>> Decode(string encodedValues)
        {
            if (string.IsNullOrEmpty(encodedValues))
                return Enumerable.Empty<KeyValuePair<string, string>>();

            var decodedValues = new List<KeyValuePair<string, string>>();

            var matches = Regex.Matches(encodedValues, EncodedKeyValuePattern, RegexOptions.Singleline);
            for (var i = 0; i < matches.Count; i++)
            {
                var match = matches[i];
                var encodedKey = match.Groups[1].Value;
                var key = UnEscape(encodedKey);
                var encodedValue = match.Groups[2].Value;
                var value = UnEscape(encodedValue);
                decodedValues.Add(new KeyValuePair<string, string>(key, value));
            }

            return decodedValues;
        }

        internal static string Escape(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Backslash is escaped first, so the backslashes added for the other characters are
            // not doubled. A newline is written as backslash followed by the letter n.
            return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\=").Replace("|", "\\|");
        }

        internal static string UnEscape(string escapedValue)
        {
            if (string.IsNullOrEmpty(escapedValue))
                return string.Empty;

            var builder = new StringBuilder();
            var escape = false;

            foreach (var c in escapedValue)
            {
                if (escape)
                {
                    // Backslash-n is the only escape that turns into a different character. Any
                    // other escaped character, such as an equals sign or a pipe, is kept as is.
                    if (c == 'n')
                    {
                        builder.Append("\n");
                    }
                    else
                    {
                        builder.Append(c);
                    }

                    escape = false;
                }
                else if (c == '\\')
                {
                    escape = true;
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
