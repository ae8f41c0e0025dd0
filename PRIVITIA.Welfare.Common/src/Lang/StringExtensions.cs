using System.Globalization;

namespace PRIVITIA.Welfare.Common.Lang {
    public static class StringExtensions {
        /// <summary>
        /// The format with its {0}, {1}... put in, e.g. "{0}.{1}".Put(key, host) (string.Format, invariant culture)
        /// </summary>
        public static string Put(this string format, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
