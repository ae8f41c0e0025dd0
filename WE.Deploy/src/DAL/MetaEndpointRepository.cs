/*
 * The operational endpoints of installed applications, kept in the system domain's configuration
 * so that tools can find every application's operational service:
 * Common.Diagnostics.Endpoints.<name>.Type and .Packages (comma separated), and per host
 * .Hosts.<host>.Address and .Authenticate. An endpoint is named after its package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using PRIVITIA.Welfare.Common.OS;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public partial class MetaEndpointRepository : IEndpointRepository
    {
        /// <summary>
        /// Every child of this node is one endpoint, turned into a DiagnosticEndpoint by
        /// ToEndpoint.
        /// </summary>
        private const string EndpointsKey = "Common.Diagnostics.Endpoints";

        private readonly IConfigurationManager _configurationManager;
        private readonly string _hostName;

        /// <summary>
        /// Uses the shared ConfigurationManager.Instance and, with no host given, this machine's
        /// host name.
        /// </summary>
        public MetaEndpointRepository()
            : this(PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance)
        {
        }

        public MetaEndpointRepository(IConfigurationManager configurationManager, string hostName = null)
        {
            _configurationManager = configurationManager;
            // A null or empty host falls back to EnvironmentUtil.Hostname; this host is the one
            // Save and Remove write under and ReadHostEndpoints filters on.
            _hostName = string.IsNullOrEmpty(hostName) ? EnvironmentUtil.Hostname : hostName;
        }

        public bool Available => _configurationManager != null && _configurationManager.IsInitialized;

        /// <summary>
        /// Save keeps the endpoint's existing package list and adds ZipName only when no entry
        /// matches it ignoring case: stored "A,B" with ZipName "b" stays "A,B". Type is overwritten
        /// on every call, with an empty string for a null category, and only this host's Address
        /// and Authenticate are written, so other hosts stay as they were.
        /// </summary>
        public void Save(IisAppConfig appConfig, string category = null)
        {
            DeclareMetaSchema();
            var name = appConfig.ZipName;
            var endpoint = ReadEndpoint(name);
            var packages = endpoint?.Packages ?? new List<string>();
            if (!packages.Contains(appConfig.ZipName, StringComparer.OrdinalIgnoreCase))
            {
                packages.Add(appConfig.ZipName);
            }

            var key = EndpointKey(name);
            var hostKey = key + ".Hosts." + ConfigurationItem.SafeKey(_hostName);
            var writer = Writer();
            writer.AddValue(State.Hidden, key + ".Type", category ?? string.Empty);
            writer.AddValue(State.Hidden, key + ".Packages", string.Join(",", packages));
            // The address is stored as given; ToEndpoint later drops a host whose Address is not a
            // well-formed absolute URI.
            writer.AddValue(State.Hidden, hostKey + ".Address", appConfig.OperationalWs.Path);
            writer.AddValue(State.Hidden, hostKey + ".Authenticate", appConfig.OperationalWs.Authenticate.ToString());
            writer.Flush();
        }

        public void Remove(IisAppConfig appConfig)
        {
            // This host's entry goes first; the endpoint is then read again, and when no host is
            // left its Type and Packages are removed too.
            DeleteHostEndpoint(appConfig.ZipName, _hostName);
            var endpoint = ReadEndpoint(appConfig.ZipName);
            if (endpoint != null && !endpoint.Hosts.Any())
            {
                Delete(endpoint);
            }
        }

        public IEnumerable<DiagnosticEndpoint> ReadEndpointsByType(string type)
        {
            // A null type returns every endpoint; otherwise types compare ignoring case.
            return ReadEndpoints().Where(e => type == null || string.Equals(e.Type, type, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public DiagnosticEndpoint ReadEndpoint(string name)
        {
            // Stored names are the SafeKey forms, so the requested name goes through SafeKey
            // before the case-insensitive comparison.
            return ReadEndpoints().FirstOrDefault(e => e.Name.Equals(ConfigurationItem.SafeKey(name), StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<DiagnosticEndpoint> ReadEndpointsByHost(string hostName)
        {
            return ReadEndpoints().Where(e => e.Hosts.Any(h => h.HostName.Equals(hostName, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        public void DeleteEndpoint(string endpoint)
        {
            var current = ReadEndpoint(endpoint);
            if (current != null)
            {
                Delete(current);
            }
        }

        /// <summary>
        /// The hosts of the read endpoint lose their Address and Authenticate leaves, then Type and
        /// Packages are removed, all in one flush.
        /// </summary>
        private void Delete(DiagnosticEndpoint current)
        {
            var key = EndpointKey(current.Name);
            var writer = Writer();
            foreach (var host in current.Hosts)
            {
                RemoveHost(writer, key, host.HostName);
            }
            writer.RemoveValue(null, key + ".Type");
            writer.RemoveValue(null, key + ".Packages");
            writer.Flush();
        }

        public DiagnosticHostEndpoint ReadHostEndpoint(string name, string hostName)
        {
            return ReadEndpoint(name)?.Hosts.FirstOrDefault(h => h.HostName.Equals(hostName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Only this host's two leaves are removed, even when the endpoint or host does not exist;
        /// the endpoint's Type and Packages stay.
        /// </summary>
        public void DeleteHostEndpoint(string endpoint, string hostName)
        {
            var writer = Writer();
            RemoveHost(writer, EndpointKey(endpoint), hostName);
            writer.Flush();
        }

        /// <summary>The endpoints of this host.</summary>
        public IEnumerable<DiagnosticHostEndpoint> ReadHostEndpoints()
        {
            return ReadEndpoints().SelectMany(e => e.Hosts).Where(h => h.HostName.Equals(_hostName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public void RemoveAllEndpoints()
        {
            // ReadEndpoints returns a finished list, so deleting endpoints while iterating does
            // not change what is iterated; each Delete flushes its own writer.
            foreach (var endpoint in ReadEndpoints())
            {
                Delete(endpoint);
            }
        }

        private IEnumerable<DiagnosticEndpoint> ReadEndpoints()
        {
            // When configuration is unavailable or the root node is absent, callers get an empty
            // sequence instead of an error.
            if (!Available || !_configurationManager.GetReader(ConfigurationManager.SystemDomainId).TryGetItem(EndpointsKey, out var endpoints))
            {
                return Enumerable.Empty<DiagnosticEndpoint>();
            }

            return endpoints.Items.Select(ToEndpoint).ToList();
        }

        private static DiagnosticEndpoint ToEndpoint(ConfigurationItem item)
        {
            var endpoint = new DiagnosticEndpoint
            {
                Name = item.Name,
                Type = item.ContainsItem("Type") ? item["Type"].GetString() : null
            };
            if (item.ContainsItem("Packages"))
            {
                // Packages are split at commas with empty entries dropped: "A,,B" gives "A" and
                // "B". A missing Type stays null.
                endpoint.Packages.AddRange(item["Packages"].GetString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            if (item.ContainsItem("Hosts"))
            {
                // Hosts with a missing Address or one that is not an absolute URI are skipped; a
                // missing Authenticate reads as false.
                endpoint.Hosts.AddRange(item["Hosts"].Items
                    .Where(host => host.ContainsItem("Address") && Uri.IsWellFormedUriString(host["Address"].GetString(), UriKind.Absolute))
                    .Select(host => new DiagnosticHostEndpoint
                    {
                        HostName = host.Name,
                        EndpointAddress = new Uri(host["Address"].GetString()),
                        Authenticate = host.ContainsItem("Authenticate") && host["Authenticate"].GetBool()
                    }));
            }
            return endpoint;
        }

        private static void RemoveHost(IConfigurationWriter writer, string endpointKey, string hostName)
        {
            // The host key goes through SafeKey exactly as in Save, so removal hits the keys Save
            // wrote.
            var hostKey = endpointKey + ".Hosts." + ConfigurationItem.SafeKey(hostName);
            writer.RemoveValue(null, hostKey + ".Address");
            writer.RemoveValue(null, hostKey + ".Authenticate");
        }

        private static string EndpointKey(string name)
        {
            return EndpointsKey + "." + ConfigurationItem.SafeKey(name);
        }

        private IConfigurationWriter Writer()
        {
            return _configurationManager.GetWriter(ConfigurationManager.SystemDomainId);
        }
    }
}
