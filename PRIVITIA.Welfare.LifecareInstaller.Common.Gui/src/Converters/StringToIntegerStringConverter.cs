/*
 * Cleans text as it is typed into a whole-number field, in both binding directions. NormalizeValue
 * reads a leading minus sign, or the form "0-", as a negative marker. It removes every character
 * that is not an ASCII digit and strips leading zeroes. It returns "0" when no positive digits
 * remain, and a lone "-" when a minus was typed with no digits yet.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a string into an integer formatted string.
    /// </summary>
    /// <remarks>
    /// It will filter out any characters that are not part of a valid input (ignoring negative sign).
    /// It will strip out any leading zeroes (assuming that the input was accidentally  padded with leading zeroes.
    /// If the result is not a valid number, then "0" will be returned.
    ///
    /// Leading zeroes are not returned as they are irrelevant, left-padding is handled by XAML string formatting providers.
    /// </remarks>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToIntegerStringConverter : IValueConverter
    {
        /// <summary>
        /// Extracts only valid number characters for an integer
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values become null, which NormalizeValue treats as empty, so they give
            // "0".
            return NormalizeValue(value as string);
        }

        /// <summary>
        /// Extracts only valid number characters for an integer
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same cleanup as Convert, so the source always receives normalised text.
            return NormalizeValue(value as string);
        }

        private static string NormalizeValue(string value)
        {
            // Null is treated as empty, which gives "0" below.
            value ??= "";

            // A field showing "0" that gets a minus typed after it reads "0-"; returning "-" lets
            // the user go on typing a negative number.
            if (value.Equals("0-")) // special case for when negative sign is entered after the 0.
                return "-";

            var hasMinus = false;
            // Only a minus at the very start counts; minus signs anywhere else are removed with
            // the other non-digits below.
            if (value.StartsWith("-"))
            {
                hasMinus = true;
                value = value.Substring(1);
            }
            else if (value.StartsWith("0-"))
            {
                hasMinus = true;
                value = value.Substring(2);
            }

            // Removes every character except ASCII 0 to 9, such as separators, spaces and letters;
            // "-1,234" leaves "1234" with hasMinus set. The ten-second timeout limits how long the
            // match may run.
            var digitsOnly = new Regex(@"[^0-9]", RegexOptions.None, TimeSpan.FromSeconds(10));
            value = digitsOnly.Replace(value, "");

            // An exact "0" without a minus is left alone; everything else loses its leading
            // zeroes.
            if (hasMinus || !value.Equals("0"))
            {
                if (value.StartsWith("0"))
                {
                    // "007" becomes "7" and "000" becomes "0"; with a minus, "-007" becomes "-7"
                    // and "-0" becomes "-", because the empty result is not replaced.
                    value = value.TrimStart('0');
                    if (!hasMinus && string.IsNullOrWhiteSpace(value))
                        value = "0";
                }
            }

            // Input that had no digits at all, such as "abc", gives "0".
            if (!hasMinus && string.IsNullOrEmpty(value))
                return "0";

            // Puts back the minus sign if one was found.
            return $"{(hasMinus ? "-" : "")}{value}";
        }
    }
}
