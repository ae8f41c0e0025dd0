/*
 * Checks whether a string has the shape and check digit of a Swedish organisation number, and does
 * so only when the given or current culture name ends in "-SE". IsValid hands off to
 * ValidateSwedishOrganizationNumber. That method removes hyphens and outer whitespace through
 * StripTransform and requires 10 or 12 digits. It accepts anything PersonId.IsValid accepts,
 * applies prefix and digit-range rules to the rest, and lets VerifyCheckDigit make the final call
 * with a modulus-10 sum using alternating weights 2 and 1.
 */
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class OrganizationNumber
    {
        public OrganizationNumber()
        {
        }

        public OrganizationNumber(string organizationNumber)
        {
            _organizationNumber = organizationNumber;
        }

        /// <summary>
        ///     Validates organization number (orgnr vs "orgVrknr")
        ///     Note: This method only validates the correctness in regards to the algorithm for swedish organization numbers.
        ///     I.e. Nothing is said about if it is valid in regards to an (i.e.) official registry.
        /// </summary>
        /// <param name="organizationNumber">Organization number to validate </param>
        /// <returns></returns>
        public static bool IsValid(string organizationNumber)
        {
            return IsValid(organizationNumber, CultureInfo.CurrentCulture);
        }

        public static bool IsValid(string organizationNumber, CultureInfo culture)
        {
            // Any culture whose name does not end in "-SE" gives false before the number is looked
            // at.
            return culture.Name.EndsWith("-SE")
                && ValidateSwedishOrganizationNumber(organizationNumber, culture);
        }

        /// <summary>
        ///     Validates swedish organization number rules for "orgnr"/"orgVrknr".
        /// </summary>
        /// <param name="organizationNumber">organization number to validate</param>
        /// <returns>true if valid, else false</returns>
        private static bool ValidateSwedishOrganizationNumber(string organizationNumber, CultureInfo culture)
        {
            var leadsWith16 = false;
            var minimumDigit = 2;

            // This check must come before StripTransform, whose Trim call would throw on a null
            // string.
            if (string.IsNullOrEmpty(organizationNumber))
            {
                return false;
            }

            // cleaning
            var number = StripTransform(organizationNumber, culture);

            // basic length
            if (number.Length != 10 && number.Length != 12)
            {
                // StripTransform returns the 14-character text "Illegal format" when the cleaned
                // value has the wrong length, so such input is rejected here by its length alone.
                return false;
            }

            // basic syntax - currently this just checks if all chars are digits
            foreach (var num in number)
            {
                if (!char.IsDigit(num))
                {
                    return false;
                }
            }

            // though not specified, also valid is: personid on 12 digits (obsolete?)
            if (PersonId.IsValid(organizationNumber))
            {
                // PersonId.IsValid receives the raw input, not the stripped number. A true result
                // skips every organisation-number rule below.
                return true;
            }

            if (number.Length == 12)
            {
                leadsWith16 = true;

                // A 12-digit value must start with "16"; the check digit is then computed over the
                // ten digits that follow.
                if (number.Substring(0, 2) != "16")
                {
                    return false;
                }
            }

            // validate third separator
            if (leadsWith16)
            {
                // For the 12-digit form the digit at index 4 is tested, and for the 10-digit form
                // the third digit at index 2. Either must be at least minimumDigit, 2.
                if (int.Parse(number[4].ToString()) < minimumDigit)
                {
                    return false;
                }
            }
            else
            {
                if (int.Parse(number[2].ToString()) < minimumDigit)
                {
                    return false;
                }
            }

            return VerifyCheckDigit(number);
        }

        public static string StripTransform(string organizationName)
        {
            return StripTransform(organizationName, CultureInfo.CurrentCulture);
        }

        public static string StripTransform(string organizationName, CultureInfo culture)
        {
            // Null input throws at Trim. Only hyphens and leading or trailing whitespace are
            // removed, so inner spaces stay and later fail the digit check.
            if (culture.Name.EndsWith("-SE"))
            {
                var org = organizationName.Trim();
                org = org.Replace("-", string.Empty);
                if (org.Length == 12)
                {
                    return org;
                }

                if (org.Length == 10)
                {
                    return org;
                }
            }

            return "Illegal format";
        }

        /// <summary>
        ///     Verification of personal identification number (personnr) and organizational registration number (orgnr) via
        ///     modulo 10.
        ///     <para>
        ///         See: http://www.skatteverket.se/download/18.a11a0e8123321ba3cf800016214/ContentPublisher.Redaction.File.pdf
        ///     </para>
        /// </summary>
        /// <param name="number">personid/orgnr</param>
        /// <returns>true if pin is valid according to langs formula, else false</returns>
        private static bool VerifyCheckDigit(string number)
        {
            // Skipping the two leading digits of a 12-digit value makes the weighting run over the
            // same ten digits as the short form.
            var start = number.Length == 12 ? 2 : 0; // PIN may be in a longer (12-number) format	

            var weight = -1;
            int weightHolder = 2;
            int weightedIntegerHolder = 0;
            int weightedStringPartsSummationHolder = 0;

            // Walks from the second-to-last digit leftwards with weights 2, 1, 2, 1: weightHolder
            // moves by weight, and weight flips sign each step. A two-digit product is added digit
            // by digit, so 8 × 2 = 16 adds 1 + 6 = 7.
            for (var index = number.Length - 2; index >= start; index--)
            {
                weightedIntegerHolder = int.Parse(number.Substring(index, 1)) * weightHolder;

                while (weightedIntegerHolder >= 10)
                {
                    weightedStringPartsSummationHolder += weightedIntegerHolder % 10;
                    weightedIntegerHolder /= 10;
                }

                weightedStringPartsSummationHolder += weightedIntegerHolder;
                weightHolder += weight;
                weight *= -1;
            }

            // For 5523456787 the nine digits give 43. The modulo leaves 3, and 10 − 3 = 7 matches
            // the last digit. A sum of exactly 10 stays 10, and the next two lines turn it into 0.
            while (weightedStringPartsSummationHolder > 10)
            {
                weightedStringPartsSummationHolder %= 10;
            }

            weightedStringPartsSummationHolder = 10 - weightedStringPartsSummationHolder;
            weightedStringPartsSummationHolder = weightedStringPartsSummationHolder == 10 ? 0 : weightedStringPartsSummationHolder;

            return int.Parse(number.Last(1)) == weightedStringPartsSummationHolder;
        }

        #region Privates
        private readonly string _organizationNumber;
        #endregion
    }
}
