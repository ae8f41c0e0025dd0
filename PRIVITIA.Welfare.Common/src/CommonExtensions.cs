/*
 * Small helpers over strings, sequences and arrays.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace PRIVITIA.Welfare.Common
{
    public static class CommonExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
        {
            foreach (T value in values)
                action(value);
        }

        /// <summary>
        /// The items of the array that match the predicate, as an array
        /// </summary>
        public static T[] Where<T>(T[] values, Func<T, bool> predicate)
        {
            return Enumerable.Where(values, predicate).ToArray();
        }

        /// <summary>
        /// The items of the first array followed by those of the second
        /// </summary>
        public static T[] Concat<T>(T[] first, T[] second)
        {
            T[] result = new T[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        public static double Floor(this double value)
        {
            return Math.Floor(value);
        }

        public static int ToInt32(this double value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The part after the decimal point, e.g. 0.25 of 3.25
        /// </summary>
        public static double DecimalPart(this double value)
        {
            return value - Math.Truncate(value);
        }

        public static double Round(this double value, int decimals)
        {
            return Math.Round(value, decimals);
        }

        /// <summary>
        /// The value formatted by a composite format string such as "{0:0.00}"
        /// </summary>
        public static string Format(this double value, string format)
        {
            return string.Format(format, value);
        }

        /// <summary>
        /// The last count characters (the whole string when shorter)
        /// </summary>
        public static string Last(this string value, int count)
        {
            return value.Length <= count ? value : value.Substring(value.Length - count);
        }

        /// <summary>
        /// The value with its first letter in upper case (the same as StringUtil.ToFirstUpper)
        /// </summary>
        public static string FirstLetterToUpper(this string value)
        {
            return value.ToFirstUpper();
        }

        /// <summary>
        /// The value without diacritics (å becomes a), other characters kept
        /// </summary>
        public static string RemoveDiacritics(this string value)
        {
            return value == null ? null : Formatters.RemoveDiacritics.Remove(value);
        }

        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        /// <summary>
        /// The value of the key, or the default value (null) when the dictionary has no such key
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        /// <summary>
        /// The URL-encoded query string of the values, e.g. "a=1&amp;b=x+y" (without "?")
        /// </summary>
        public static string ToQueryString(this NameValueCollection values)
        {
            return string.Join("&", values.AllKeys.SelectMany(key => (values.GetValues(key) ?? new string[0])
                .Select(value => key == null ? HttpUtility.UrlEncode(value) : HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(value))));
        }
    }
}
