/*
 * Wraps a legacy PRIVITIA configuration domain in the Velletec IConfigurationDomain interface.
 * Each property reads through to the wrapped domain on every access, so nothing is cached. A null
 * domain is refused at construction.
 */
using System;
using System.Globalization;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    using IConfigurationDomain = Velletec.MetaService.Client.Abstractions.IConfigurationDomain;

    public class LegacyConfigurationDomain : IConfigurationDomain
    {
        private readonly global::PRIVITIA.Welfare.Common.IConfigurationDomain _domain;

        public LegacyConfigurationDomain(global::PRIVITIA.Welfare.Common.IConfigurationDomain domain)
        {
            _domain = domain ?? throw new ArgumentNullException(nameof(domain));
        }

        public string DomainId => _domain.DomainId;

        public string CloudDomainId => _domain.CloudDomainId;

        public CultureInfo DefaultCulture => _domain.DefaultCulture;
    }
}
