/*
 * Answers questions about the machines of the installation using configuration and the local
 * network identity. GetHosts maps every configured host node to an EnvironmentHost. GetHost picks
 * one of them by name, defaulting to this machine's fully qualified name. GetOnPremiseDomainId
 * looks up a domain mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;

namespace PRIVITIA.Welfare.Common
{
    public class EnvironmentInfo : IEnvironmentInfo
    {
        private readonly IConfigurationReader2 _reader;
        private readonly IIPGlobalProperties _ipGlobalProperties;
        private const string HostsKey = "Houston.Environment.Hosts";
        private const string AgentMappingFromDomainKey = "Houston.AgentMapping.FromDomain";

        public EnvironmentInfo(IConfigurationReader2 reader)
        {
            _reader = reader;
            _ipGlobalProperties = new IPGlobalProperties();
        }

        /// <summary>
        /// Comes from the IP global properties each time it is read; it is not cached.
        /// </summary>
        public string Fqdn
        {
            get { return _ipGlobalProperties.GetFqdn(); }
        }

        /// <summary>
        /// Returns the environment host object based on the specified property name.
        /// </summary>
        /// <param name="hostname">Name of the host to be searched. If not specified local machine is used.</param>
        /// <returns></returns>
        public EnvironmentHost GetHost(string hostname = null)
        {
            // A configured name matches when it equals the sought name or begins with it plus a
            // dot. So "web1" finds an entry "web1.corp", and the first match wins.
            hostname = string.IsNullOrEmpty(hostname) ? Fqdn : hostname.ToLower();
            return GetHosts().FirstOrDefault(h => h.Name.Equals(hostname, StringComparison.OrdinalIgnoreCase) || h.Name.StartsWith(hostname + ".", StringComparison.OrdinalIgnoreCase));
        }
     
        public IEnumerable<EnvironmentHost> GetHosts()
        {
            if (!_reader.ContainsKey(HostsKey))
                return Enumerable.Empty<EnvironmentHost>();

            // Select is deferred, so the nodes are mapped again each time the result is
            // enumerated.
            return _reader[HostsKey].Items.Select(MapHost);
        }

        public string GetOnPremiseDomainId(string domainId)
        {
            string onPremiseDomain;
            // For domain "D7" the key is the mapping prefix followed by ".D7.OnPremiseDomain". A
            // missing or empty value maps the domain to itself.
            var key = string.Format("{0}.{1}.OnPremiseDomain", AgentMappingFromDomainKey, domainId);
            if (!_reader.TryGetString(key, out onPremiseDomain) || string.IsNullOrEmpty(onPremiseDomain))
                onPremiseDomain = domainId;
            return onPremiseDomain;
        }

        private static EnvironmentHost MapHost(IConfigurationItem node)
        {
            int hostId;
            // A node whose name is not an integer gets Id 1. Roles are split on commas with empty
            // parts dropped, so "web,,api" gives ["web","api"].
            var host = new EnvironmentHost
            {
                Id = int.TryParse(node.Name, out hostId) ? hostId : 1,
                Name = node["Name"].GetString(),
                Roles = node["Role"].GetString().Split(',').Where(r => r.Length > 0).ToList()
            };
            return host;
        }
    }
}
