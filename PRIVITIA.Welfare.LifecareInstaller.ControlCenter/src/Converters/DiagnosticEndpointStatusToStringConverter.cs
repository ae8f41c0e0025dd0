/*
 * Turns a DiagnosticEndpointStatus into display text by looking up a resource string named after
 * each of its five statuses. Conversion runs one way only, because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Converters
{
    [ValueConversion(typeof(DiagnosticEndpointStatus), typeof(string))]
    public class DiagnosticEndpointStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new ResourceHandler is built on every call, instead of being held in a field as
            // the color converters do.
            var handler = new ResourceHandler(null);
            switch ((DiagnosticEndpointStatus)value)
            {
                case DiagnosticEndpointStatus.NoStatus:
                    return handler.GetString("NoStatus");

                case DiagnosticEndpointStatus.Pending:
                    return handler.GetString("Pending");

                case DiagnosticEndpointStatus.Running:
                    return handler.GetString("Running");

                case DiagnosticEndpointStatus.Success:
                    return handler.GetString("Success");

                case DiagnosticEndpointStatus.Failure:
                    return handler.GetString("Failure");

                default:
                    // Reached only for a value outside the five named members, and Enum.ToString
                    // then returns its number, so a status cast from 7 shows as "7".
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
