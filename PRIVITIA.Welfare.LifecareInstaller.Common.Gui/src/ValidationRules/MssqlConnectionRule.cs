/*
 * Valid when the SQL Server of a DatabaseConfiguration can be logged in to with its login and
 * password; otherwise the error content is why the connection failed.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ValidationRules
{
    public class MssqlConnectionRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var configuration = value as DatabaseConfiguration;
            if (configuration == null || string.IsNullOrWhiteSpace(configuration.ServerInstance))
            {
                return new ValidationResult(false, "No database server given");
            }

            try
            {
                using (new SqlConnectionManager(configuration.ServerInstance, configuration.Login, configuration.Password))
                {
                    return ValidationResult.ValidResult;
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
        }
    }
}
