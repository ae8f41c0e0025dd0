/*
 * Maps a NotificationType to a single-character glyph string from an icon font, so a notification
 * element can show it as text. Any value without its own case gets the question-mark glyph.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts the notification type to the correct Font Icon for use in notification XAML UI elements.
    /// </summary>
    [ValueConversion(typeof(NotificationType), typeof(string))]
    public class NotificationTypeToFontIconConverter : IValueConverter
    {
        /// <summary>
        /// The conversion method to convert from <see cref="NotificationType"/> into a Font Icon.
        /// </summary>
        /// <param name="value">The <see cref="NotificationType"/> to convert into a Font Icon.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A Font Icon well-known by the Lifecare Installer.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a boxed NotificationType; null throws
            // NullReferenceException, and a value of any other type throws InvalidCastException,
            // instead of falling through to the default glyph.
            switch ((NotificationType) value)
            {
                case NotificationType.Positive:
                    return "\uEa19"; // Circle-Check
                case NotificationType.Information:
                    return "\ue967"; // Circle-Information
                case NotificationType.Warning:
                    return "\ue9a1"; // Circle-Attention
                case NotificationType.Error:
                    return "\ue923"; // Circle-X
                // Reached by any enum value other than the four listed, including numbers cast to
                // NotificationType that have no name.
                default:
                    return "\ue9a9"; // Circle-Question Mark
            }
        }

        /// <summary>
        /// This is not provided since the converter will not be used in a 2-way binding.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
