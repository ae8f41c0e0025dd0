/*
 * Maps an InstallEndpointStatus to a color string for WPF bindings, reading a named color resource
 * through a ResourceHandler held for the converter's lifetime. XAML can create it through the
 * parameterless constructor, which passes null to ResourceHandler, and code can inject a handler
 * instead. Unlike the diagnostic color converter, it carries no ValueConversion attribute.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Converters
{
    public class InstallEndpointStatusToHexColorConverter : IValueConverter
    {
        private readonly ResourceHandler _resourceHandler;

        public InstallEndpointStatusToHexColorConverter() : this(new ResourceHandler(null)) { }

        public InstallEndpointStatusToHexColorConverter(ResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs a boxed InstallEndpointStatus: null or any other type throws.
            switch ((InstallEndpointStatus)value)
            {
                case InstallEndpointStatus.Pending:
                    return _resourceHandler.GetColorString("InstallEndpointPendingColor");

                case InstallEndpointStatus.Running:
                    return _resourceHandler.GetColorString("InstallEndpointRunningColor");

                case InstallEndpointStatus.Success:
                    return _resourceHandler.GetColorString("InstallEndpointSuccessColor");

                case InstallEndpointStatus.Failure:
                    return _resourceHandler.GetColorString("InstallEndpointFailureColor");

                // Covers NoStatus and any undefined numeric status alike, so both show the
                // no-status color.
                default:
                    return _resourceHandler.GetColorString("InstallEndpointNoStatusColor");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
