/*
 * Converts an InstallEndpointStatus to display text, using the same resource keys as the
 * diagnostic string converter, and builds a fresh ResourceHandler on each call.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Converters
{
    /// <summary>
    /// The class name spells EndPoint with a capital P, unlike its file name, so XAML references
    /// must use this exact spelling.
    /// </summary>
    public class InstallEndPointStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var handler = new ResourceHandler(null);
            switch ((InstallEndpointStatus)value)
            {
                case InstallEndpointStatus.NoStatus:
                    return handler.GetString("NoStatus");

                case InstallEndpointStatus.Pending:
                    return handler.GetString("Pending");

                case InstallEndpointStatus.Running:
                    return handler.GetString("Running");

                case InstallEndpointStatus.Success:
                    return handler.GetString("Success");

                case InstallEndpointStatus.Failure:
                    return handler.GetString("Failure");

                default:
                    // Only an undefined numeric value reaches this branch, and ToString gives its
                    // number, such as "12", because no named member matches.
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
