/*
 * Converts between a whole number stored as text and an int for a two-way binding. Text that is
 * missing or cannot be read becomes 0, and a non-int is written back as "0".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a string into an integer and vice versa.
    /// </summary>
    [ValueConversion(typeof(string), typeof(int))]
    public class StringToIntegerConverter : IValueConverter
    {
        /// <summary>
        /// Converts a string into an integer.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The int.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string values and the empty string give 0.
            if (value is not string strValue || string.IsNullOrEmpty(strValue))
                return 0;

            // int.TryParse fails on decimals such as "1.5" and on values outside the Int32 range,
            // and both give 0; this overload uses the current thread culture.
            return int.TryParse(strValue, out var intValue) 
                ? intValue 
                : 0;
        }

        /// <summary>
        /// Converts an integer back into a string.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int or null value is written as "0".
            if (value is not int intValue)
                intValue = 0;
            // Formatted with the current thread culture.
            return intValue.ToString();
        }
    }
}
