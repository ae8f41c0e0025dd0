/*
 * Maps a NotificationType to a colour string for notification elements by looking up a theme
 * resource key through the injected ResourceHandler. The parameterless constructor is the one XAML
 * uses and passes a ResourceHandler built with null. The other constructor accepts a
 * ResourceHandler over a chosen dictionary. The returned text is whatever GetColorString produces
 * for the key, and each conversion looks it up again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts the notification type to an 8-bit Hex color for use in notification XAML UI elements.
    /// </summary>
    [ValueConversion(typeof(NotificationType), typeof(string))]
    public class NotificationTypeToHexColorConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every conversion; the colour key is resolved on each Convert call, so nothing
        /// is cached here.
        /// </summary>
        private readonly ResourceHandler _resourceHandler;

        /// <summary>
        /// Default constructor required for XAML compilation.
        /// </summary>
        public NotificationTypeToHexColorConverter() : this(new ResourceHandler(null)) { }

        /// <summary>
        /// Constructor with the <see cref="ResourceHandler"/> for injecting a themed <see cref="ResourceDictionary"/> for testing.
        /// </summary>
        public NotificationTypeToHexColorConverter(ResourceHandler resourceHandler)
        {
            // Stored without a null check; it is first used inside Convert.
            _resourceHandler = resourceHandler;
        }

        /// <summary>
        /// The conversion method to convert from Color to Hex.
        /// </summary>
        /// <param name="value">The <see cref="NotificationType"/> of the notification to detemrine which tyoe of Hex to return.</param>
        /// <param name="targetType">The type of the binding target property. (ignored)</param>
        /// <param name="parameter">The converter parameter to use. (ignored)</param>
        /// <param name="culture">The culture to use in the converter. (ignored)</param>
        /// <returns>The 8-bit Hex representaion of the number received.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a boxed NotificationType; null or a value of another type
            // throws instead of reaching the default key.
            switch ((NotificationType) value)
            {
                case NotificationType.Positive:
                    return _resourceHandler.GetColorString("NotificationPositiveColor");
                case NotificationType.Information:
                    return _resourceHandler.GetColorString("NotificationInformationColor");
                case NotificationType.Warning:
                    return _resourceHandler.GetColorString("NotificationWarningColor");
                case NotificationType.Error:
                    return _resourceHandler.GetColorString("NotificationErrorColor");
                // Any value without its own case, including undefined enum numbers, uses
                // NotificationDefaultColor.
                default:
                    return _resourceHandler.GetColorString("NotificationDefaultColor");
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
