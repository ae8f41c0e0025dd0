using System;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.Formatters
{
    /// <summary>
    /// Class for handling Finnish account numbers in either Finnish domestic,
    /// IBAN or BBAN formats.
    /// 
    /// The validity of the IBAN is checked either by calculating the check digit
    /// if the format is BBAN or domestic. If the account number is
    /// in IBAN format as FIXXXXXX, the check digit is read from the account
    /// and then validated against calculated check digit.
    /// </summary>
    class FinnishIban : Iban
    {
        private const int BBAN_LENGTH = 14;
        private static readonly string m_domesticFormat = @"^(?:(1\d{5}|2\d{5}|31\d{4}|32\d{4}|33\d{4}|34\d{4}|36\d{4}|37\d{4}|38\d{4}|39\d{4}|6\d{5}|8\d{5})-?(\d{2,7})|(4\d{5}|5\d{5})-?(\d)(\d{2,7}))$";
        private static readonly string m_bbanFormat = @"^(?<bankBranchId>\d{6})(?<accountNr>\d{7})(?<nationalCheckDigit>\d{1})";
        private static readonly string m_ibanFormat = @"^FI(?<checkDigits>\d{2})(?<bankBranchId>\d{6})(?<accountNr>\d{7})(?<nationalCheckDigit>\d{1})$";
        private static readonly string FINNISH_COUNTRY_CODE = "FI";
        private readonly string m_accountNumber;
        private string m_bban;
        private string m_iban;

        /// <summary>
        /// Initializes a new instance of the FinnishIban class.
        /// </summary>
        public FinnishIban(string accountNumber)
        {
            m_accountNumber = accountNumber.Replace(" ", "");
        }

        /// <summary>
        /// Determines whether the account number is a valid IBAN of format FIXXXXXXXXXXXXXXXX.
        /// </summary>
        /// <returns>true if X-representing numbers create a valid IBAN, otherwise false</returns>
        /// <exception cref="System.IndexOutOfRangeException">The account number should not be null or a string of length zero.</exception>
        public override bool IsValid()
        {
            Match ibanMatch = Match(Iban, m_ibanFormat);
            bool isValid = ibanMatch.Success;

            if (isValid)
            {
                var controlDigit = Convert.ToInt32(ibanMatch.Groups["checkDigits"].Value);
                var iban = CreateIbanCheckDigits(FINNISH_COUNTRY_CODE, Bban);

                isValid = controlDigit == iban;

                int ibanChecksum = Convert.ToInt32(ibanMatch.Groups["nationalCheckDigit"].Value);
                int bbanChecksum = CalculateNationalCheckDigit();

                isValid = isValid && ibanChecksum == bbanChecksum;
            }

            return isValid;
        }

        /// <summary>
        /// Formats the account number to printable form 4x4x4x4x2.
        /// </summary>
        /// <returns>Printable form of the account number</returns>
        /// <exception cref="System.IndexOutOfRangeException">If the account number is invalid.</exception>
        public override string ToPrintableFormat()
        {
            var output = new StringBuilder();
            if (IsValid())
            {
                output.AppendFormat("{0} {1} {2} {3} {4}",
                                 Iban.Substring(0, 4),
                                 Iban.Substring(4, 4),
                                 Iban.Substring(8, 4),
                                 Iban.Substring(12, 4),
                                 Iban.Substring(16, 2));
            }

            return output.ToString();
        }

        /// <summary>
        /// Gets the valid IBAN.
        /// </summary>
        private string Iban
        {
            get
            {
                if (string.IsNullOrEmpty(m_iban))
                {
                    // if the form is FIXXXXXXXXXXXXXXXXXXXXX, the IBAN is valid
                    Match validFormat = Match(m_accountNumber, m_ibanFormat);
                    m_iban = validFormat.Success
                                 ? m_accountNumber
                                 : FINNISH_COUNTRY_CODE + CreateIbanCheckDigits(FINNISH_COUNTRY_CODE, Bban).ToString("00") + Bban;
                }

                return m_iban;
            }
        }

        /// <summary>
        /// Gets the valid BBAN.
        /// </summary>
        private string Bban
        {
            get
            {
                if (string.IsNullOrEmpty(m_bban))
                {
                    Match domesticMatch = Match(m_accountNumber, m_domesticFormat);

                    if (domesticMatch.Success)
                    {
                        // if domestic format matches the 2nd capturing group will have value,
                        // otherwise the account number is valid only for bank account

                        string leftPart = domesticMatch.Groups[1].Success
                                              ? domesticMatch.Groups[1].Value
                                              : domesticMatch.Groups[3].Value + domesticMatch.Groups[4].Value;
                        string rightPart = domesticMatch.Groups[2].Success
                                               ? domesticMatch.Groups[2].Value
                                               : domesticMatch.Groups[5].Value;

                        m_bban = CreateBbanFromDomestic(leftPart, rightPart);
                    }

                    Match bbanFormat = Match(m_accountNumber, m_bbanFormat);
                    if (bbanFormat.Success)
                    {
                        m_bban = m_accountNumber;
                    }

                    Match ibanMatch = Match(m_accountNumber, m_ibanFormat);
                    if (ibanMatch.Success)
                    {
                        m_bban = ibanMatch.Groups["bankBranchId"].Value +
                                 ibanMatch.Groups["accountNr"].Value +
                                 ibanMatch.Groups["nationalCheckDigit"].Value;
                    }
                }

                return m_bban;
            }
        }

        /// <summary>
        /// Shorthand for Regex.Match method.
        /// </summary>
        /// <param name="input">The string to be matched.</param>
        /// <param name="pattern">Pattern for matching.</param>
        /// <returns>A Match object with matching as the value.</returns>
        private Match Match(string input, string pattern)
        {
            return Regex.Match(input, pattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Calculates the national checksum of an account number.
        /// </summary>
        /// <returns>An int containing the checksum.</returns>
        private int CalculateNationalCheckDigit()
        {
            var sum = 0;
            var factor = 2;
            var param = 0;
            foreach (var c in Bban.ToCharArray(0, Bban.Length - 1))
            {
                param = Convert.ToInt32(c.ToString()) * factor;
                factor = factor == 2 ? 1 : 2;

                sum += param / 10;
                sum += param % 10;
            }

            if (sum > 9)
            {
                sum %= 10;
            }

            if (sum > 0)
            {
                sum = 10 - sum;
            }

            return sum;
        }

        /// <summary>
        /// Creates a BBAN from the domestic format account number.
        /// </summary>
        /// <param name="leftPart">The left part of the account number.</param>
        /// <param name="rightPart">The rightmost part of the account number</param>
        /// <returns>A BBAN, a suffix of the IBAN</returns>
        private string CreateBbanFromDomestic(string leftPart, string rightPart)
        {
            var bban = new StringBuilder(leftPart);
            int zeroes = BBAN_LENGTH - leftPart.Length - rightPart.Length;
            bban.Append('0', zeroes);
            bban.Append(rightPart);

            return bban.ToString();
        }
    }
}
