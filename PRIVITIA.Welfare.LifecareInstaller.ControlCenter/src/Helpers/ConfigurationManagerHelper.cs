using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using WE.Api.Client.Models;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// Reads and writes meta values of the domains of one meta service, and lists those domains as the
    /// start page shows them (TSS domain and servers from the domain's PCC.Ciceron values).
    /// </summary>
    public class ConfigurationManagerHelper
    {
        private const string TssDomainKey = "PCC.Ciceron.SecurityDomain";
        private const string NameServerKey = "PCC.Ciceron.NameServer";
        private const string SecurityServerKey = "PCC.Ciceron.SecurityServer";
        private const string CustomerNameKey = "Common.Domain.CustomerName";
        // The identity service (clyde) that signs in with TSS credentials.
        private const string IpServiceKey = "Public.Address.clyde";

        private readonly Dictionary<string, IConfigurationWriter> _writers = new Dictionary<string, IConfigurationWriter>();

        public ConfigurationManagerHelper(string metaService)
            : this(string.IsNullOrWhiteSpace(metaService) ? null : new Uri(metaService))
        {
        }

        public ConfigurationManagerHelper(Uri metaServiceUri)
        {
            if (metaServiceUri != null)
            {
                ConfigurationManager.MetaServiceUri = metaServiceUri;
            }
        }

        private List<Domain> _domains;

        /// <summary>The customer domains, read once per helper.</summary>
        public IEnumerable<Domain> Domains
        {
            get { return _domains ?? (_domains = ConfigurationManager.ListDomains().Where(d => d.DomainId != ConfigurationManager.SystemDomainId).Select(Map).ToList()); }
        }

        public Domain GetDomain(string metaDomainId)
        {
            return Map(ConfigurationManager.GetDomain(metaDomainId));
        }

        /// <summary>
        /// The value of the key in the domain; a missing key gives null, or an exception when it is required.
        /// </summary>
        public string ReadString(string domainId, string key, bool required)
        {
            string value;
            if (ConfigurationManager.GetReader(domainId).TryGetString(key, out value))
            {
                return value;
            }
            if (required)
            {
                throw new KeyNotFoundException(string.Format("Meta key {0} is missing in domain {1}", key, domainId));
            }
            return null;
        }

        public void WriteString(string domainId, string key, string value)
        {
            GetWriter(domainId).AddValue("*-*", State.Default, key, value);
        }

        public void Remove(string domainId, string key)
        {
            GetWriter(domainId).RemoveValue("*-*", key);
        }

        /// <summary>
        /// Sends the values written and removed since the last flush, domain by domain.
        /// </summary>
        public void Flush()
        {
            lock (_writers)
            {
                foreach (var writer in _writers.Values)
                {
                    writer.Flush();
                }
                _writers.Clear();
            }
        }

        private IConfigurationWriter GetWriter(string domainId)
        {
            lock (_writers)
            {
                IConfigurationWriter writer;
                if (!_writers.TryGetValue(domainId, out writer))
                {
                    writer = ConfigurationManager.GetDomain(domainId).GetWriter();
                    _writers.Add(domainId, writer);
                }
                return writer;
            }
        }

        private Domain Map(ConfigurationDomain domain)
        {
            var culture = domain.DefaultCulture;
            var reader = ConfigurationManager.GetReader(domain.DomainId);
            Func<string, string> read = key => reader.TryGetString(key, out var value) ? value : null;
            return new Domain
            {
                DisplayName = string.IsNullOrWhiteSpace(domain.DomainName) ? domain.DomainId : domain.DomainName,
                MetaDomain = domain.DomainId,
                TssDomain = read(TssDomainKey),
                NameServer = read(NameServerKey),
                SecurityServer = read(SecurityServerKey),
                IpServiceUri = read(IpServiceKey),
                CustomerName = read(CustomerNameKey),
                CountryCode = culture == null || culture.IsNeutralCulture || string.IsNullOrEmpty(culture.Name) ? null : new RegionInfo(culture.Name).TwoLetterISORegionName
            };
        }
    }
}
