/*
 * Encodes a sequence of strings as one comma-joined string and decodes it back. Each value is
 * escaped by doubling its backslashes and putting a backslash before each comma. A null element
 * becomes one marker token and an empty or null sequence becomes another. Decode splits the text
 * with a regex that treats any backslash-escaped character as part of the current value, then
 * strips the escapes, so [a,b] encodes as a\,b and decodes back to [a,b].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.DataEncoding
{
    public static class CommaSeparatedValuesEncoding
    {
        /// <summary>
        /// Marker for an empty or null sequence. A real single value can never encode to this,
        /// because Escape doubles every backslash.
        /// </summary>
        private const string EscapedEmptyValues = "\\[]";
        /// <summary>
        /// Marker for a null element. A real value spelled backslash-null encodes with a doubled
        /// backslash, so it stays distinct from this marker.
        /// </summary>
        private const string EscapedNullValue = "\\null";
        /// <summary>
        /// Each match captures one value at the start of the text or after a comma: a run of
        /// backslash-escaped characters or characters that are neither backslash nor comma. For
        /// example, a\,b,c yields a\,b and c.
        /// </summary>
        private const string EncodedValuesPattern = "(?<=,|^)((?:\\\\.|[^\\\\,])*)(?:,|$)";

        public static string Encode(IEnumerable<string> values)
        {
            // Null becomes an empty sequence. ToList materializes the input, so Any and the Select
            // below do not enumerate it twice.
            values = (values ?? Enumerable.Empty<string>()).ToList();

            if (!values.Any())
                return EscapedEmptyValues;

            return String.Join(",", values.Select(Escape));
        }

        public static string Encode<T>(IEnumerable<T> values, Func<T, string> toStringFunc)
        {
            return Encode(values == null ? null : values.Select(toStringFunc));
        }

        public static IEnumerable<string> Decode(string encodedValues)
        {
            if (encodedValues == null || encodedValues == EscapedEmptyValues)
                return Enumerable.Empty<string>();

            var decodedValues = new List<string>();

            var matches = Regex.Matches(encodedValues, EncodedValuesPattern, RegexOptions.Singleline);
            for (var i = 0; i < matches.Count; i++)
            {
                var encodedValue = matches[i].Groups[1].Value;
                var decodedValue = UnEscape(encodedValue);

                decodedValues.Add(decodedValue);
            }

            return decodedValues;
        }

        public static IEnumerable<T> Decode<T>(string encodedValues, Func<string, T> fromStringFunc)
        {
            var values = Decode(encodedValues);
            return values == null ? null : values.Select(fromStringFunc);
        }

        internal static string Escape(string value)
        {
            // Backslashes are doubled before commas are prefixed. In the reverse order, the
            // backslash just added before each comma would be doubled too.
            return value == null ? EscapedNullValue : value.Replace("\\", "\\\\").Replace(",", "\\,");
        }

        internal static string UnEscape(string escapedValue)
        {
            // The null marker is checked before unescaping, because stripping its backslash would
            // otherwise turn it into the text null.
            if (escapedValue == EscapedNullValue)
                return null;

            if (String.IsNullOrEmpty(escapedValue))
                return escapedValue;

            var builder = new StringBuilder();
            var escape = false;

            foreach (var c in escapedValue)
            {
                // The character after a backslash is kept as is, so a doubled backslash becomes
                // one backslash and backslash-comma becomes a comma. A lone trailing backslash is
                // dropped.
                if (escape)
                {
                    builder.Append(c);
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
