/*
 * Null-checked extension methods over the legacy configuration manager that return its system
 * domain and a reader for that domain. Both throw ArgumentNullException on a null manager instead
 * of failing later on member access.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    public static class ConfigurationManagerExtensions
    {
        public static IConfigurationDomain GetSystemDomain(this IConfigurationManager configurationManager)
        {
            if (configurationManager == null)
            {
                throw new ArgumentNullException(nameof(configurationManager));
            }

            return configurationManager.SystemDomain;
        }

        public static IConfigurationReader2 GetSystemReader(this IConfigurationManager configurationManager)
        {
            if (configurationManager == null)
            {
                throw new ArgumentNullException(nameof(configurationManager));
            }

            // The reader is looked up by the system domain's id, so it reads the same domain that
            // GetSystemDomain returns.
            return configurationManager.GetReader(configurationManager.SystemDomain.DomainId);
        }
    }
}
