/*
 * String helpers: checks and edits by a single character, replace with a comparison, the n-th
 * occurrence of a substring, splitting into typed values, and names reduced to letters and digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common
{
    public static class StringUtil
    {
        public static bool StartsWith(this string value, char c)
        {
            return !string.IsNullOrEmpty(value) && value[0] == c;
        }

        public static bool EndsWith(this string value, char c)
        {
            return !string.IsNullOrEmpty(value) && value[value.Length - 1] == c;
        }

        public static bool Contains(this string value, char c)
        {
            return value.IndexOf(c) >= 0;
        }

        /// <summary>
        /// The value with c appended unless it already ends with c, e.g. C:\App becomes C:\App\
        /// </summary>
        public static string EnsureEndsWith(this string value, char c)
        {
            return EndsWith(value, c) ? value : value + c;
        }

        /// <summary>
        /// The value with the first character in upper case
        /// </summary>
        public static string ToFirstUpper(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, found with the given comparison
        /// </summary>
        public static string Replace(this string value, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder result = new StringBuilder();
            int start = 0;
            int ix;
            while ((ix = value.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(value, start, ix - start).Append(newValue);
                start = ix + oldValue.Length;
            }
            return result.Append(value, start, value.Length - start).ToString();
        }

        /// <summary>
        /// Removes every occurrence of the substring
        /// </summary>
        public static string Remove(this string value, string toRemove)
        {
            return value.Replace(toRemove, string.Empty);
        }

        /// <summary>
        /// The index of the n-th (1 for the first) occurrence of the substring, or -1
        /// </summary>
        public static int IndexOfNth(this string value, string search, StringComparison comparison, int n)
        {
            int ix = -1;
            for (int i = 0; i < n; i++)
            {
                ix = value.IndexOf(search, ix + 1, comparison);
                if (ix < 0) return -1;
            }
            return ix;
        }

        /// <summary>
        /// The part before the n-th (1 for the first) occurrence of c, or the whole value when there are fewer
        /// </summary>
        public static string SubstringBeforeNth(this string value, char c, int n)
        {
            int ix = value.IndexOfNth(c.ToString(), StringComparison.Ordinal, n);
            return ix < 0 ? value : value.Substring(0, ix);
        }

        /// <summary>
        /// The part after the n-th (1 for the first) occurrence of c, or "" when there are fewer
        /// </summary>
        public static string SubstringAfterNth(this string value, char c, int n)
        {
            int ix = value.IndexOfNth(c.ToString(), StringComparison.Ordinal, n);
            return ix < 0 ? string.Empty : value.Substring(ix + 1);
        }

        /// <summary>
        /// Splits the value and converts each part, e.g. "18.2.1" split by "." to ints 18, 2, 1
        /// </summary>
        public static List<T> SplitToListType<T>(this string value, string[] separators)
        {
            return value.Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => (T)Convert.ChangeType(part.Trim(), typeof(T)))
                .ToList();
        }

        /// <summary>
        /// The value without diacritics and with only the letters a-z, A-Z and digits, e.g.
        /// "Åre kommun" becomes "Arekommun"
        /// </summary>
        public static string RemoveDiacriticsAndSpecialCharacters(this string value)
        {
            return new string(RemoveDiacritics.Remove(value).Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')).ToArray());
        }
    }
}
