using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.Formatters
{
    /// <summary>
    /// Abstract Iban class.
    /// 
    /// Calculates the check digits for the Bban. 
    /// Validates checkdigits. 
    /// </summary>
    public abstract class Iban
    {
        private const int ASCII_A_DECIMAL = 65;
        private const int ASCII_Z_DECIMAL = 90;
        private const int CHECK_DIGIT_RANGE = 98;

        /// <summary>
        /// Determines whether the account number is a valid IBAN for the specifed country.
        /// </summary>
        /// <returns>true is valid IBAN, otherwise false</returns>
        public abstract bool IsValid();

        /// <summary>
        /// Returns a printable format of the account number if it is of the Iban format.
        /// If the account number is not an Iban, an empty string is returned.
        /// </summary>
        /// <returns>Printable format Iban, if the account number is an Iban</returns>
        public abstract string ToPrintableFormat();

        /// <summary>
        /// Determines whether the account number is a valid IBAN for the specified country code.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="countryCodePrefix">The country code that will checked against.
        /// If parameter value is null and the country code is not found from the account number,
        /// the account number is not valid.
        /// </param>
        /// <returns>true if the account number is a valid IBAN, otherwise false</returns>
        /// <exception cref="System.ArgumentException">If found no implementation of Iban for specified country</exception>
        public static bool IsValid(string accountNumber, string countryCodePrefix)
        {
            bool isValid = false;

            countryCodePrefix = GetCountryCode(accountNumber, countryCodePrefix);

            if (!string.IsNullOrEmpty(countryCodePrefix))
            {
                isValid = CreateIban(accountNumber, countryCodePrefix).IsValid();
            }

            return isValid;
        }

        /// <summary>
        /// Returns a printable format of the accountNumber for the specified country code.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="countryCodePrefix">The country code for the account number</param>
        /// <returns>Printable format Iban account number, if the account number is an Iban</returns>
        /// <exception cref="System.ArgumentException">If found no implementation of Iban for specified country</exception>
        public static string ToPrintableFormat(string accountNumber, string countryCodePrefix)
        {
            string printableFormat = string.Empty;

            countryCodePrefix = GetCountryCode(accountNumber, countryCodePrefix);

            if (!string.IsNullOrEmpty(countryCodePrefix))
            {
                printableFormat = CreateIban(accountNumber, countryCodePrefix).ToPrintableFormat();
            }

            return printableFormat;
        }

        /// <summary>
        /// Creates the check digit part of the IBAN.
        /// </summary>
        /// <param name="countryCode">The Swedish or Finnish ISO 3166 two-letter country code. </param>
        /// <param name="bban">Basic Bank Account Number, the suffix part of the IBAN number. </param>
        protected int CreateIbanCheckDigits(string countryCode, string bban)
        {
            string ibanWithZeroCheckDigits = ReplaceLettersWithDigits(bban + countryCode + "00");
            return CHECK_DIGIT_RANGE - Modulo(ibanWithZeroCheckDigits);
        }

        /// <summary>
        /// Identifies the country code prefix of an IBAN account number.
        /// First checks the country code from the account number, if the parameter is missing.
        /// If the country code is given as parameter compares it against the Iban parsed from the account number.
        /// 
        /// If the country code is not found from the account number parameter countryCodeInAccountNumber is unset (string.Empty). 
        /// If the countryCodePrefix parameter was given, a valid country code is one from it.
        /// If the countryCodePrefix was not specified and there's no country code available in the account number, no valid country code is returned.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="countryCodePrefix">The country code prefix. If not specified, the one in the account number is used.
        /// </param>
        /// <returns>A valid country code, or null or empty if none is found.</returns>
        private static string GetCountryCode(string accountNumber, string countryCodePrefix)
        {
            bool isValid = true;
            string countryCode = null;
            string countryCodeInAccountNumber = null;

            bool hadCountryCode = TryParseAccountNumberForCountryCode(accountNumber, out countryCodeInAccountNumber);

            if (hadCountryCode && !string.IsNullOrEmpty(countryCodePrefix))
            {
                isValid = string.Equals(countryCodeInAccountNumber, countryCodePrefix, StringComparison.CurrentCultureIgnoreCase);
            }

            if (isValid)
            {
                countryCode = countryCodePrefix ?? countryCodeInAccountNumber;
            }

            return countryCode;
        }

        /// <summary>
        /// Maps the valid Iban implementations with their country codes.
        /// </summary>
        private static readonly Dictionary<string, System.Func<string, Iban>> m_ibanMapper
            = new Dictionary<string, Func<string, Iban>>
                  {
                      {"FI", (accountNumber => new FinnishIban(accountNumber))}
                  };

        /// <summary>
        /// Creates the Iban implementation from the mapping where key is the specified country code.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="countryCodePrefix">The country code prefix.</param>
        /// <returns>The specific Iban implementation.</returns>
        /// <exception cref="System.ArgumentException">If found no implementation of Iban for specified country</exception>
        private static Iban CreateIban(string accountNumber, string countryCodePrefix)
        {
            if (m_ibanMapper.ContainsKey(countryCodePrefix.ToUpper()))
            {
                return m_ibanMapper[countryCodePrefix.ToUpper()].Invoke(accountNumber);
            }
            throw new ArgumentException("Found no implementation of Iban for specified country", countryCodePrefix);
        }

        /// <summary>
        /// Tries to parse the first two (2) characters from the account number as an country code prefix.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="countryCodeInAccountNumber">The country code in account number.</param>
        /// <returns>true if the first two characters from the account number was parsed, otherwise false</returns>
        private static bool TryParseAccountNumberForCountryCode(string accountNumber, out string countryCodeInAccountNumber)
        {
            Match match = Regex.Match(accountNumber, @"^([A-Z]{2})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            countryCodeInAccountNumber = match.Success ? match.Groups[1].Value : string.Empty;

            return match.Success;
        }

        /// <summary>
        /// Get the MOD 97 number.
        /// </summary>
        /// <param name="integerized">Iban number where letters are replaced with digits.</param>
        private int Modulo(string integerized)
        {
            var start = 0;
            var i = 0;
            var product = 0;
            var p2 = 0;
            var minuend = 0;
            var rest = string.Empty;
            var textrest = string.Empty;
            var text = string.Empty;

            while (i <= integerized.Length - 1)
            {
                product = Convert.ToInt32(rest + integerized.Substring(start, i - start + 1));

                if (product >= 97)
                {
                    p2 = product / 97;
                    minuend = product - (p2 * 97);
                    rest = minuend.ToString();
                    textrest = p2.ToString();
                    text = text + textrest;
                    start = i + 1;
                    i = start;
                }
                else
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text = string.Format("{0}0", text);
                    }
                    i = i + 1;
                }
            }

            if (start <= integerized.Length)
            {
                rest = rest + integerized.Substring(start);
            }

            return Convert.ToInt32(rest);
        }

        /// <summary>
        /// Replaces the letters in the string with presenting digits. [A-Z] where A=10 and Z=35.
        /// </summary>
        /// <param name="ibanWithLetters">A iban with numbers and letters.</param>
        /// <returns>A string containing only numbers</returns>
        private string ReplaceLettersWithDigits(string ibanWithLetters)
        {
            var digits = new StringBuilder();
            foreach (var letter in ibanWithLetters.ToUpper().ToCharArray())
            {
                if (letter >= ASCII_A_DECIMAL && letter <= ASCII_Z_DECIMAL)
                {
                    digits.Append(letter - 55);
                }
                else
                {
                    digits.Append((char)letter);
                }
            }

            return digits.ToString();
        }
    }
}
