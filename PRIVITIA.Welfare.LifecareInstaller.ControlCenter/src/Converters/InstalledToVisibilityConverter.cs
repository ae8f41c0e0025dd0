/*
 * Chooses a Visibility by comparing an installation-state string with the resource text for
 * "Installed", and the ConverterParameter flips which side is shown. When the parameter parses as
 * true, the element is visible only for a non-empty value that differs from the installed text.
 * Otherwise it is visible for an empty value or for the installed text. ConvertBack is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Converters
{
    [ValueConversion(typeof(int), typeof(PRIVITIA.Welfare.Common.Contracts.Feature.V1.FeatureDescription))]
    public class InstalledToVisibilityConverter : IValueConverter
    {
        private ResourceHandler _resourceHandler;

        public InstalledToVisibilityConverter() : this(new ResourceHandler(null)) { }

        public InstalledToVisibilityConverter(ResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolParameter;
            string stringValue;

            // The parameter is read through ToString and bool.TryParse, which ignores case, so
            // both the bool true and the string "true" or "True" select the inverted branch.
            if (bool.TryParse(parameter.ToString(), out boolParameter) && boolParameter)
            {
                stringValue = value as string;

                if (stringValue.IsNullOrEmpty())
                {
                    return Visibility.Collapsed;
                }
                if (stringValue.Equals(_resourceHandler.GetString("Installed")))
                {
                     return Visibility.Collapsed;
                }     
                return Visibility.Visible;   
            }

            // Default branch: the installed text gives Visible and any other non-empty text gives
            // Collapsed. A value that is not a string becomes null through the as cast and goes to
            // the same empty check.
            stringValue = value as string;
            if (stringValue.IsNullOrEmpty())
            {
                return Visibility.Visible;
            }
            return stringValue.Equals(_resourceHandler.GetString("Installed"))
            ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
