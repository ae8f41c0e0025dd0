/*
 * The entry point to the meta service: names the application and the system domain, finds and
 * lists domains, and hands out readers, writers and per-user configuration for a domain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationManager : IResettable, IDisposable
    {
        string ApplicationKey { get; }

        string SystemDomainId { get; }

        Task<IConfigurationDomain> GetDomainAsync(string domainId);

        Task<(bool domainFound, IConfigurationDomain domain)> TryGetDomainAsync(string domainId);

        Task<IEnumerable<IConfigurationDomain>> ListDomainsAsync();

        /// <summary>
        /// With systemFallback a key the domain lacks is read from the system domain; a null
        /// culture reads the domain's default culture.
        /// </summary>
        Task<IConfigurationReader> GetReaderAsync(string domainId, bool systemFallback = true, CultureInfo culture = null);

        Task<IConfigurationWriter> GetWriterAsync(string domainId);

        Task<IUserConfiguration> GetUserConfigurationAsync(string domainId, string userId, string context);
    }
}
