/*
 * Installs the operational web-service endpoints that configuration assigns to one subsystem on
 * this server. The constructor collects those endpoints from the system domain and resolves a
 * single meta domain when the parameters name one. It then builds the gateway, unless one is
 * injected, over an environment config repository scoped to that domain or to the whole
 * environment. Run follows the manifest's artifact order and installs each artifact whose name
 * matches a collected endpoint, using environment-level database credentials. ShouldBeAdded is
 * true only when at least one endpoint was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Gateways;
using WE.Deploy.Entities;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class OperationalWsAction : BaseAction, IAction
    {
        private readonly IOperationalWsGateway _operationalWsGateway;
        private readonly SubSystem _subSystem;
        /// <summary>
        /// Endpoint name (configuration item name with '_' turned into '.') mapped to the address
        /// configured for this server.
        /// </summary>
        private readonly Dictionary<string, string> _endpoints;
        /// <summary>
        /// Null when no single domain is named; that switches both the repository and the
        /// installation type to environment scope.
        /// </summary>
        private readonly string _singleMetaDomain;

        public string Description { get { return "Activate features for IIS applications"; } }

        public OperationalWsAction(IInstallContext installContext, SubSystem subSystem
                                   , IOperationalWsGateway operationalWsGateway = null)
            : base(installContext)
        {
            _subSystem = subSystem;
            // _subSystem must be set before this call, because GetEndpoints filters on it;
            // _singleMetaDomain must be set before the repository is chosen below.
            _endpoints = GetEndpoints();
            _singleMetaDomain = GetSingleMetaDomain();

            ISysLogBase logger = new SysLogWrapper(Log);
            IEnvironmentConfigRepository environmentConfigRepository = GetEnvironmentConfigRepository(_singleMetaDomain);
            // A caller-supplied gateway replaces the default; the repository and logger are still
            // created either way.
            _operationalWsGateway = operationalWsGateway ?? new OperationalWsGateway(environmentConfigRepository, logger);
        }

        public bool ShouldBeAdded()
        {
            return _endpoints.Any();
        }

        protected override void Run()
        {
            // The manifest decides the install order. Endpoints whose names match no artifact id
            // are never installed, and artifacts without a matching endpoint are skipped.
            foreach (var endpointName in GetEndpointOrderFromManifest())
            {
                if (_endpoints.Any(e => e.Key.Equals(endpointName)))
                {
                    var endpoint = _endpoints.First(e => e.Key.Equals(endpointName));
                    var newEndpoint = new OperationalWsConfig
                    {
                        Path = endpoint.Value,
                        Authenticate = false,
                        Installation = GetInstallationType(_singleMetaDomain),
                        Diagnostics = OperationalWsType.Volatile
                    };

                    _operationalWsGateway.Install(newEndpoint, _singleMetaDomain, GetDatabaseCredentials(), true);
                }
            }
        }

        private IEnvironmentConfigRepository GetEnvironmentConfigRepository(string metaDomainId)
        {
            return !string.IsNullOrWhiteSpace(metaDomainId)
                ? InstallContext.CreateEnvironmentConfigRepository(SubSystem.AuthenticationServices, metaDomainId)
                : InstallContext.CreateEnvironmentConfigRepository(SubSystem.AuthenticationServices);
        }

        private OperationalWsType GetInstallationType(string metaDomainId)
        {
            // Mirrors GetEnvironmentConfigRepository: a known meta domain gives Domain, otherwise
            // Environment.
            return !string.IsNullOrWhiteSpace(metaDomainId) ? OperationalWsType.Domain : OperationalWsType.Environment;
        }

        private string GetSingleMetaDomain()
        {
            var singleDomain = InstallationParameters.GetSingleDomain();

            return !string.IsNullOrWhiteSpace(singleDomain)
                ? InstallationParametersUtil.GetMetaDomain(InstallationParameters, singleDomain)
                : null;
        }

        private DatabaseSourceAndAdminCredentials GetDatabaseCredentials()
        {
            string databaseSource, databaseUsername, databasePassword;
            InstallContext.GetDatabaseParameters(
                "*", SubSystem.Environment,
                out databaseSource, out databaseUsername, out databasePassword);

            return new DatabaseSourceAndAdminCredentials
            {
                SqlSource = databaseSource,
                SqlUsername = databaseUsername,
                SqlPassword = databasePassword
            };
        }

        private Dictionary<string, string> GetEndpoints()
        {
            var result = new Dictionary<string, string>();

            // An uninitialised configuration manager yields an empty map, which makes
            // ShouldBeAdded false.
            if (!InstallContext.ConfigurationManager.IsInitialized)
            {
                return result;
            }

            IConfigurationReader2 configurationReader =
                InstallContext.ConfigurationManager.GetReader(
                    InstallContext.ConfigurationManager.SystemDomain.DomainId);
            // The server name goes through ConfigurationItem.SafeKey before it is spliced into the
            // per-host key below.
            var thisServer = ConfigurationItem.SafeKey(
                InstallationParametersUtil.GetThisServer(InstallContext.InstallationParameters));

            const string endpointsSection = "Houston.Diagnostics.Endpoints";
            if (!configurationReader.ContainsKey(endpointsSection))
            {
                return result;
            }

            foreach (var item in configurationReader[endpointsSection].Items)
            {
                // Items without a Category, or whose Category differs from the subsystem name
                // ignoring case, are skipped.
                if (!item.ContainsItem("Category") ||
                    !item["Category"].GetString().Equals(_subSystem.ToString(),
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                // Example: item key K on server S looks up "K.Host.S.EndpointAddress"; an item
                // with no address for this server is left out.
                var key = item.Key + ".Host." + thisServer + ".EndpointAddress";
                if (configurationReader.ContainsKey(key))
                {
                    // Dictionary.Add throws if two items reduce to the same name after the
                    // underscore replacement.
                    result.Add(item.Name.Replace('_', '.'),
                        configurationReader.ReadString(key));
                }
            }

            return result;
        }

        private List<string> GetEndpointOrderFromManifest()
        {
            // Artifact id "Foo.Bar.zip" becomes "Foo.Bar", the same form GetEndpoints produces
            // from item "Foo_Bar".
            return
                InstallContext.ManifestReader.GetArtifacts().Select(
                    artifact => artifact.Id.Replace(".zip", string.Empty)).ToList();
        }
    }
}
