/*
 * Converts between a date stored as text in the fixed yyyy-MM-dd form and a DateTime for a two-way
 * binding. Text that is missing or malformed becomes DateTime.MinValue, and a missing DateTime is
 * written back as MinValue formatted the same way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a string into a date and vice versa.
    /// </summary>
    [ValueConversion(typeof(string), typeof(DateTime))]
    public class StringToDateConverter : IValueConverter
    {
        /// <summary>
        /// Converts a string into a DateTime.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The DateTime.</returns>
        /// <remarks>If the value is not parseable, uses DateTime.MinValue instead.</remarks>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string values and the empty string give DateTime.MinValue.
            if (value is not string strValue || string.IsNullOrEmpty(strValue))
                return DateTime.MinValue;

            // The format must match exactly with invariant digits, so a single-digit month or day,
            // or text with a time part, fails and gives MinValue. AssumeLocal marks a parsed value
            // as local time.
            return DateTime.TryParseExact(strValue, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal, out var dateValue)
                ? dateValue 
                : DateTime.MinValue;
        }

        /// <summary>
        /// Converts a DateTime back into a string.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-DateTime or null value is replaced by MinValue, so the stored text is never
            // empty.
            if (value is not DateTime dateValue)
                dateValue = DateTime.MinValue;
            // Only the date part is written, so any time of day set in the control is lost.
            return dateValue.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }
    }
}
