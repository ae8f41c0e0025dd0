/*
 * Converts between text holding a date and time and a DateTime for a two-way binding. Reading uses
 * the lenient DateTime.TryParse and falls back to DateTime.MinValue. Writing always uses the
 * round-trip "O" format.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a string into a datetime and vice versa.
    /// </summary>
    [ValueConversion(typeof(string), typeof(DateTime))]
    public class StringToDateTimeConverter : IValueConverter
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

            // This TryParse overload reads the text with the current thread culture, not the
            // culture argument, so day and month order depends on the machine; unparseable text
            // gives MinValue.
            return DateTime.TryParse(strValue, out var dateValue)
                ? dateValue 
                : DateTime.MinValue;
        }

        /// <summary>
        /// Converts a datetime back into a string.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-DateTime or null value is replaced by MinValue, so the field always gets a
            // complete timestamp.
            if (value is not DateTime dateValue)
                dateValue = DateTime.MinValue;
            
            // This form is one that the TryParse in Convert can read back.
            return dateValue.ToString("O"); // Returns an ISO 8601 representation of the DateTime e.g. "2009-06-15T13:45:30.0000000" into the <see cref="DefinitionType.Value"/> field.
        }
    }
}
