using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// Puts a phone number in international form (+prefix and the number without its leading zero).
    /// </summary>
    public static class PhoneNumberUtil
    {
        private static readonly Dictionary<string, string> CountryPrefixes = new Dictionary<string, string>
        {
            { "se", "46" },
            { "no", "47" },
            { "fi", "358" },
            { "dk", "45" },
            { "is", "354" },
            { "gb", "44" },
            { "de", "49" }
        };

        /// <summary>
        /// The calling code of a two-letter country code (lower case), or null for a country not known.
        /// </summary>
        public static string GetCountryPrefix(string countryCode)
        {
            string prefix;
            return countryCode != null && CountryPrefixes.TryGetValue(countryCode, out prefix) ? prefix : null;
        }

        /// <summary>
        /// A number already in international form (+ or 00) keeps its own prefix; a national number gets the
        /// country prefix in place of its leading zero. Without a prefix the number is returned as it is.
        /// </summary>
        public static string GetPhoneNumberWithCountryPrefix(string countryPrefix, string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return phoneNumber;
            }
            var number = phoneNumber.Trim();
            if (number.StartsWith("+"))
            {
                return number;
            }
            if (number.StartsWith("00"))
            {
                return "+" + number.Substring(2);
            }
            if (string.IsNullOrEmpty(countryPrefix))
            {
                return number;
            }
            return "+" + countryPrefix + number.TrimStart('0');
        }
    }
}
