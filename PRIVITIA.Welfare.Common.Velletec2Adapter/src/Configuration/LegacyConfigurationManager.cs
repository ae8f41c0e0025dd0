/*
 * Adapts the legacy PRIVITIA configuration manager to the asynchronous Velletec
 * IConfigurationManager interface. Every method does its work synchronously on the calling thread
 * and returns an already completed task. Results are wrapped in the Legacy* adapter types. Each
 * reader is given the domain id alongside the legacy reader so it can build serializers for that
 * domain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velletec.MetaService.Client.Abstractions;

using IConfigurationManager = Velletec.MetaService.Client.Abstractions.IConfigurationManager;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    // Inside the namespace, so that it wins over PRIVITIA.Welfare.Common.IConfigurationDomain.
    using IConfigurationDomain = Velletec.MetaService.Client.Abstractions.IConfigurationDomain;

    public class LegacyConfigurationManager : IConfigurationManager
    {
        private readonly global::PRIVITIA.Welfare.Common.Configuration.IConfigurationManager _configurationManager;

        /// <summary>
        /// The parameterless constructor binds to the process-wide legacy
        /// ConfigurationManager.Instance; pass a manager explicitly to use another one.
        /// </summary>
        public LegacyConfigurationManager()
            : this(global::PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance)
        { }

        public LegacyConfigurationManager(global::PRIVITIA.Welfare.Common.Configuration.IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
        }

        string IConfigurationManager.ApplicationKey => _configurationManager.ApplicationKey;
        string IConfigurationManager.SystemDomainId => _configurationManager.SystemDomain.DomainId;

        /// <summary>
        /// Nothing is owned here, so disposing leaves the wrapped legacy manager untouched.
        /// </summary>
        public void Dispose()
        { }

        Task<IConfigurationDomain> IConfigurationManager.GetDomainAsync(string domainId)
        {
            return Task.FromResult((IConfigurationDomain) new LegacyConfigurationDomain(_configurationManager.GetDomain(domainId)));
        }

        Task<IConfigurationReader> IConfigurationManager.GetReaderAsync(string domainId, bool systemFallback, CultureInfo culture)
        {
            // With systemFallback the legacy GetReader is used, and without it GetDomainReader;
            // both receive the culture.
            if (systemFallback)
            {
                return Task.FromResult((IConfigurationReader) new LegacyConfigurationReader(_configurationManager.GetReader(domainId, culture), domainId));
            }
            return Task.FromResult((IConfigurationReader) new LegacyConfigurationReader(_configurationManager.GetDomainReader(domainId, culture), domainId));
        }

        Task<IConfigurationWriter> IConfigurationManager.GetWriterAsync(string domainId)
        {
            return Task.FromResult((IConfigurationWriter) new LegacyConfigurationWriter(_configurationManager.GetWriter(domainId)));
        }

        Task<IEnumerable<IConfigurationDomain>> IConfigurationManager.ListDomainsAsync()
        {
            // ListDomains runs at once, but Select is lazy, so the domain wrappers are created
            // while the caller enumerates, and new ones are made on each further enumeration.
            return Task.FromResult(_configurationManager.ListDomains().Select(d => (IConfigurationDomain) new LegacyConfigurationDomain(d)));
        }

        /// <summary>
        /// Both reset overloads call static members of the legacy ConfigurationManager, so they act
        /// on global state even when this adapter wraps another manager instance.
        /// </summary>
        void IResettable.Reset()
        {
            global::PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Reset();
        }

        void IResettable.Reset(string domainId)
        {
            global::PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.ResetDomain(domainId);

        }

        Task<(bool domainFound, IConfigurationDomain domain)> IConfigurationManager.TryGetDomainAsync(string domainId)
        {
            if (_configurationManager.TryGetDomain(domainId, out var domain))
            {
                return Task.FromResult((true, (IConfigurationDomain) new LegacyConfigurationDomain(domain)));
            }
            else
            {
                // A missing domain is reported as (false, null) instead of as an exception.
                return Task.FromResult((false, (IConfigurationDomain) null));
            }
        }

        Task<IUserConfiguration> IConfigurationManager.GetUserConfigurationAsync(string domainId, string userId, string context)
        {
            return Task.FromResult((IUserConfiguration) new LegacyUserConfiguration(_configurationManager, domainId, userId, context));
        }
    }
}
