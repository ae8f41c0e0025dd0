/*
 * Converts between a text setting value and a bool for a two-way binding. Text is read with
 * bool.TryParse, and the bool is written back as "True" or "False".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a string into boolean for the proper reprentation in the UI.
    /// </summary>
    [ValueConversion(typeof(string), typeof(bool))]
    public class StringToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Converts a string into a boolean.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The bool.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string values and the empty string all show as false.
            if (value is not string strValue || string.IsNullOrEmpty(strValue))
                return false;

            // TryParse accepts "true" or "false" in any letter case, with surrounding whitespace;
            // other text such as "yes" or "1" gives false.
            return bool.TryParse(strValue, out var boolValue) && boolValue;
        }

        /// <summary>
        /// Converts a bool back into a string.
        /// </summary>
        /// <param name="value">The <see cref="DefinitionType.Value"/> field.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The string.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives "True"; false, null or any non-bool gives "False", so "TRUE"
            // read in comes back out as "True".
            if ((value is not bool boolTarget) || !boolTarget)
                return "False";

            return "True";
        }
    }
}
