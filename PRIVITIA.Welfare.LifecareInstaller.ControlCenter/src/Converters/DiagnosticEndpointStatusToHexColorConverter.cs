/*
 * Maps a DiagnosticEndpointStatus to a color string for WPF bindings by looking up a named color
 * resource through a ResourceHandler that the converter keeps for its lifetime. XAML can create it
 * through the parameterless constructor, which passes null to ResourceHandler, and code can inject
 * its own handler instead. Only one-way conversion is supported, because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Converters
{
    [ValueConversion(typeof(DiagnosticEndpointStatus), typeof(string))]
    public class DiagnosticEndpointStatusToHexColorConverter : IValueConverter
    {
        private readonly ResourceHandler _resourceHandler;

        public DiagnosticEndpointStatusToHexColorConverter() : this(new ResourceHandler(null)) { }

        public DiagnosticEndpointStatusToHexColorConverter(ResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed DiagnosticEndpointStatus: null throws
            // NullReferenceException and any other type throws InvalidCastException.
            switch ((DiagnosticEndpointStatus)value)
            {
                case DiagnosticEndpointStatus.Pending:
                    return _resourceHandler.GetColorString("DiagnosticEndpointPendingColor");

                case DiagnosticEndpointStatus.Running:
                    return _resourceHandler.GetColorString("DiagnosticEndpointRunningColor");

                case DiagnosticEndpointStatus.Success:
                    return _resourceHandler.GetColorString("DiagnosticEndpointSuccessColor");

                case DiagnosticEndpointStatus.Failure:
                    return _resourceHandler.GetColorString("DiagnosticEndpointFailureColor");

                // NoStatus has no case of its own, so it lands here together with any undefined
                // numeric value, such as one cast from 99, and both get the no-status color.
                default:
                    return _resourceHandler.GetColorString("DiagnosticEndpointNoStatusColor");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
