/*
 * Builds the gateways the control center uses to reach logging, feature, environment, DNS,
 * package, IIS and artifact services. Endpoints come from per-domain configuration, which
 * GetReader and GetWriter open through ConfigurationManager. Feature, environment and DNS gateways
 * need TssUser set first and are cached per domain or network in dictionaries under a lock; the
 * NoCache variants rebuild a gateway and replace the cached entry. GemFlag and workstation
 * gateways each keep one instance keyed by their five connection arguments, and the SAML
 * certificate gateway is built once. The other getters return a new gateway on each call.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using WE.Deploy.DAL;
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class GatewayFactory : IGatewayFactory
    {
        /// <summary>
        /// Configuration key that GetPackageDatabaseUri reads from the system domain to find the
        /// package database.
        /// </summary>
        private const string PackageDatabaseUrlMetaKey = "Public.Address.package_database_public_svc";
        /// <summary>
        /// Key for the log service base URI, which GetSysLogGateway and GetAuditlogGateway both
        /// read from the caller's current domain.
        /// </summary>
        private const string MetaServiceKeyPublicAddresslogService = "Public.Address.log_service";
        private const string AuthorizationContextLogService = "PRIVITIA.Welfare.LifecareInstaller.LogBrowser.TSSIDP";
        /// <summary>
        /// Per-key caches whose entries live until the factory is dropped or a NoCache call
        /// replaces them. Each dictionary is also the lock object for its own getters, so a
        /// check-then-add and an overwrite never interleave.
        /// </summary>
        private readonly Dictionary<string, IFeatureGateway> _featureGateways;
        private readonly Dictionary<string, IEnvironmentGateway> _environmentGateways;
        private readonly Dictionary<string, IAccessDnsServiceGateway> _accessDnsGateways;
        private ICertificateForSAMLconfigChangeGateway _changeThumbprintGateway = null;
        private IGemFlagGateway _gemFlagGateway = null;
        private IWorkstationGateway _workstationGateway = null;
        /// <summary>
        /// The argument tuples the cached GemFlag and workstation gateways were built with. Tuple
        /// equality compares the five strings one by one, so any change, including the password,
        /// builds a new gateway.
        /// </summary>
        private Tuple<string, string, string, string, string> _gemFlagGatewayKey = null;
        private Tuple<string, string, string, string, string> _workstationGatewayKey = null;

        /// <summary>
        /// User id passed to every feature, environment and DNS gateway when it is created. A
        /// cached gateway keeps the value it was built with, so changing this later affects only
        /// gateways created afterwards.
        /// </summary>
        public string TssUser { get; set; }

        public GatewayFactory()
        {
            _featureGateways = new Dictionary<string, IFeatureGateway>();
            _environmentGateways = new Dictionary<string, IEnvironmentGateway>();
            _accessDnsGateways = new Dictionary<string, IAccessDnsServiceGateway>();
        }

        /// <summary>
        /// Builds a new REST client and gateway on every call, with the log service URI read from
        /// the configuration of the execution context's current domain.
        /// </summary>
        public ISysLogGateway GetSysLogGateway(ExecutionContext executionContext)
        {
            var client = new SysLogBrowserRestClient(ConfigurationManager.GetReader(executionContext.CurrentDomain).ReadUri(MetaServiceKeyPublicAddresslogService), AuthorizationContextLogService, executionContext);
            return new SysLogBrowserRestClientGateway(client);
        }

        public IAuditlogGateway GetAuditlogGateway(ExecutionContext executionContext)
        {
            var client = new AuditLogBrowserRestClient(ConfigurationManager.GetReader(executionContext.CurrentDomain).ReadUri(MetaServiceKeyPublicAddresslogService), AuthorizationContextLogService, executionContext);
            return new AuditLogRestClientGateway(client);
        }

        /// <summary>
        /// The two overloads differ only in the log given to SysLogWrapper: a new NullLog here, the
        /// caller's log in the other.
        /// </summary>
        public IOperationalWsGateway GetOperationalWsGateway(InstallationDirectories installationDirectories)
        {
            
                return new OperationalWsGateway(null, new SysLogWrapper(new NullLog()));
        }
        public IOperationalWsGateway GetOperationalWsGateway(InstallationDirectories installationDirectories, PRIVITIA.Welfare.LifecareInstaller.Common.Log.ILog log)
        {
            
                return new OperationalWsGateway(null, new SysLogWrapper(log));
        }
        /// <summary>
        /// Throws InvalidOperationException when TssUser is null or empty, before any cache lookup.
        /// A null domainId fails with ArgumentNullException from the dictionary lookup, so nothing
        /// is cached for it.
        /// </summary>
        public IFeatureGateway GetFeatureGateway(string domainId)
        {
            if (string.IsNullOrEmpty(TssUser))
            {
                throw new InvalidOperationException("UserId is not set");                
            }
            lock (_featureGateways)
            {
                // The check and the insert run under the same lock, so concurrent first calls for
                // one domain build only one gateway.
                if (!_featureGateways.ContainsKey(domainId))
                {
                    var reader = GetReader(domainId);
                    var gateway = new FeatureGateway(TssUser, reader);

                    _featureGateways[domainId] = gateway;
                }
                return _featureGateways[domainId];
            }
        }

        public IEnvironmentGateway GetEnvironmentGateway(string network)
        {
            if (string.IsNullOrEmpty(TssUser))
            {
                throw new InvalidOperationException("UserId is not set");
            }
            lock (_environmentGateways)
            {
                if (!_environmentGateways.ContainsKey(network))
                {
                    var reader = GetReader(network);
                    var gateway = new NetworkEnvironmentGateway(TssUser, reader);

                    _environmentGateways[network] = gateway;
                }
                return _environmentGateways[network];
            }
        }

        /// <summary>
        /// Builds a new gateway and stores it over any cached one, so later GetEnvironmentGateway
        /// calls for this network return the new instance. A null network throws in GetReader.
        /// </summary>
        public IEnvironmentGateway GetEnvironmentGatewayNoCache(string network)
        {
            if (string.IsNullOrEmpty(TssUser))
            {
                throw new InvalidOperationException("UserId is not set");
            }
            lock (_environmentGateways)
            {
                var reader = GetReader(network);
                var gateway = new NetworkEnvironmentGateway(TssUser, reader);

                _environmentGateways[network] = gateway;
                
                return _environmentGateways[network];
            }
        }

        public IAccessDnsServiceGateway GetAccessDnsGateway(string network)
        {
            if (string.IsNullOrEmpty(TssUser))
            {
                throw new InvalidOperationException("UserId is not set");
            }
            lock (_accessDnsGateways)
            {
                if (!_accessDnsGateways.ContainsKey(network))
                {
                    var reader = GetReader(network);
                    var gateway = new AccessDnsServiceGateway(TssUser, reader);

                    _accessDnsGateways[network] = gateway;
                }
                return _accessDnsGateways[network];
            }
        }

        /// <summary>
        /// Built on the first call and reused afterwards; unlike the dictionary caches, it needs no
        /// TssUser and takes no lock.
        /// </summary>
        public ICertificateForSAMLconfigChangeGateway GetThumbprintForSAMLConfigGateway()
        {
            if (_changeThumbprintGateway == null)
            {
                ICertificateForSAMLconfigChangeGateway gateway = new CertificateForSAMLconfigChangeGateway();
                _changeThumbprintGateway = gateway;
            }
            return _changeThumbprintGateway;
        }

        /// <summary>
        /// Replaces the cached entry in the same way as GetEnvironmentGatewayNoCache, but for DNS
        /// gateways.
        /// </summary>
        public IAccessDnsServiceGateway GetAccessDnsGatewayNoCache(string network)
        {
            if (string.IsNullOrEmpty(TssUser))
            {
                throw new InvalidOperationException("UserId is not set");
            }
            lock (_accessDnsGateways)
            {
                var reader = GetReader(network);
                var gateway = new AccessDnsServiceGateway(TssUser, reader);
                
                _accessDnsGateways[network] = gateway;
                
                return _accessDnsGateways[network];
            }
        }

        public IGemFlagGateway GetGemFlagGateway(string nameServer, string login, string tssPassword, string tssDomainId,
            string tssRole)
        {
            var key = Tuple.Create(nameServer, login, tssPassword, tssDomainId, tssRole);
            // Rebuilds when no gateway exists yet or when any argument differs from the previous
            // call. For example, two calls with the same five strings return the first instance;
            // changing tssRole replaces it, and switching back builds yet another.
            if (_gemFlagGateway == null || !Equals(_gemFlagGatewayKey, key))
            {
                var gateway = new GemFlagGateway(nameServer, login, tssPassword, tssDomainId, tssRole);
                _gemFlagGateway = gateway;
                _gemFlagGatewayKey = key;
            }
            return _gemFlagGateway;
        }

        public IWorkstationGateway GetWorkstationGateway(string nameServer, string login, string tssPassword,
            string tssDomainId,
            string tssRole)
        {
            var key = Tuple.Create(nameServer, login, tssPassword, tssDomainId, tssRole);
            // Uses the same single-slot rule as GetGemFlagGateway: the workstation gateway is
            // rebuilt whenever the five-string key changes.
            if (_workstationGateway == null || !Equals(_workstationGatewayKey, key))
            {
                var gateway = new WorkstationGateway(new InstallationParametersMeta(null, null, null), 
                    nameServer, login,tssPassword ,tssDomainId,tssRole);
                _workstationGateway = gateway;
                _workstationGatewayKey = key;
            }
            return _workstationGateway;
        }
        /// <summary>
        /// Reader and writer both target the system domain, not a domain the caller chooses, and a
        /// new gateway is built on each call.
        /// </summary>
        public IIisApplicationGateway GetIisApplicationGateway()
        {
            var reader = GetReader(ConfigurationManager.SystemDomain.DomainId);
            var writer = GetWriter(ConfigurationManager.SystemDomain.DomainId);

            return new IisApplicationGateway(reader, writer);
        }
        
        /// <summary>
        /// Checks the package database URI first, then the TargetDir value in the installer
        /// registry. A missing URI or a blank TargetDir throws a plain Exception; a gateway is
        /// returned only when both are present.
        /// </summary>
        public IPackageGateway GetPackageGateway()
        {
            var packageDatabaseUri = GetPackageDatabaseUri();

            if (packageDatabaseUri != null)
            {
                string targetDir =
                    new InstallerRegistry(new Registry()).TryReadRegistryKey("TargetDir");
                if (!string.IsNullOrWhiteSpace(targetDir))
                {
                    var installationDirectories = new InstallationDirectories(targetDir);
                    return new PackageGateway(packageDatabaseUri, installationDirectories);
                }
                else
                {
                    throw new Exception("No target directory in registry");
                }
            }
            else
            {
                throw new Exception("No package database url specified.");
            }
            
        }
        /// <summary>
        /// Returns null instead of throwing when the system domain has no readable URI under the
        /// package database key; GetPackageGateway turns that null into its exception.
        /// </summary>
        public Uri GetPackageDatabaseUri()
        {
            Uri result;
            if (!GetReader(ConfigurationManager.SystemDomain.DomainId).TryReadUri(PackageDatabaseUrlMetaKey, out result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// The artifact repository at the installation's ArtifactoryUri, read anonymously as the manifests are;
        /// afRepositoryName picks a repository other than the server's default.
        /// </summary>
        public IArtifactRepository CreateArtifactRepository(IInstallationParameters installationParameters, string afRepositoryName = null)
        {
            // A missing ArtifactoryUri falls back to the empty string, which is passed on
            // unchanged to the configuration.
            var artifactoryUri = installationParameters.GetValue("ArtifactoryUri", "");
            return new ArtifactoryRepository(new ArtifactoryConfiguration(artifactoryUri, string.Empty, string.Empty, afRepositoryName));
        }

        /// <summary>
        /// Rejects null with ArgumentNullException; any other id goes to
        /// ConfigurationManager.GetDomain, which decides what happens for an unknown domain.
        /// </summary>
        public IConfigurationReader2 GetReader(string domainId)
        {
            if (domainId == null)
            {
                throw new ArgumentNullException("domainId");
            }

            return ConfigurationManager.GetDomain(domainId).GetReader();
        }

        /// <summary>
        /// Applies the same null check as GetReader but returns the domain's writer.
        /// </summary>
        public IConfigurationWriter GetWriter(string domainId)
        {
            if (domainId == null)
            {
                throw new ArgumentNullException("domainId");
            }
            return ConfigurationManager.GetDomain(domainId).GetWriter();
        }

    }
}
