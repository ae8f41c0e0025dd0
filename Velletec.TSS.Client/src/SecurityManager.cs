/*
 * Builds ISecurityService instances through the injected factory from one of three sources of
 * connection settings: host, port and domain given by the caller, the bound TssOptions, or
 * per-domain meta keys read through the configuration manager. The two parameterless-input paths
 * check that the required values are present and throw InvalidOperationException before the
 * factory is reached. Only the meta-key path is asynchronous and the only one that passes the
 * domain id on to the factory. Nothing is cached between calls; the three injected dependencies
 * are the only state.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Options;
using Velletec.MetaService.Client.Abstractions;
using Velletec.TSS.Client.Abstractions;
using System;
using System.Threading.Tasks;

namespace Velletec.TSS.Client
{
    internal class SecurityManager : ISecurityManager
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly ISecurityServiceFactory _securityServiceFactory;
        private readonly IOptions<TssOptions> _tssOptions;

        /// <summary>
        /// Each dependency is checked here so that a missing registration fails at construction
        /// rather than on the first lookup.
        /// </summary>
        public SecurityManager(IConfigurationManager configurationManager, ISecurityServiceFactory securityServiceFactory, IOptions<TssOptions> tssOptions)
        {
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _securityServiceFactory = securityServiceFactory ?? throw new ArgumentNullException(nameof(securityServiceFactory));
            _tssOptions = tssOptions ?? throw new ArgumentNullException(nameof(tssOptions));
        }

        /// <summary>
        /// Values go to the factory unchecked, so an empty host or a port of 0 is passed on as
        /// given.
        /// </summary>
        public ISecurityService GetSecurityService(string tssHost, int tssPort, string tssDomain)
        {
            return _securityServiceFactory.CreateSecurityService(tssHost, tssPort, tssDomain);
        }

        public ISecurityService GetSecurityService()
        {
            var tssSection = _tssOptions.Value;
            if (string.IsNullOrEmpty(tssSection.TssHost))
                throw new InvalidOperationException("TssHost is not configured. Set the 'TssHost' key in appsettings.json or configure it via AddTss(o => ...).");
            if (string.IsNullOrEmpty(tssSection.TssDomain))
                throw new InvalidOperationException("TssDomain is not configured. Set the 'TssDomain' key in appsettings.json or configure it via AddTss(o => ...).");

            // A port of zero or below falls back to 2100; for example TssPort 0 or -1 gives 2100,
            // while 2101 stays 2101.
            int port = tssSection.TssPort > 0 ? tssSection.TssPort : 2100;
            return _securityServiceFactory.CreateSecurityService(tssSection.TssHost, port, tssSection.TssDomain);
        }

        public async Task<ISecurityService> GetSecurityServiceAsync(string domainId)
        {
            IConfigurationReader configurationReader = await _configurationManager.GetReaderAsync(domainId);
            // The found flag is ignored; the check below rests only on the returned string being
            // null or empty.
            var (securityServerFound, securityServer) = await configurationReader.TryGetStringAsync("PCC.Ciceron.SecurityServer");
            if (string.IsNullOrEmpty(securityServer))
            {
                throw new InvalidOperationException($"The value of the meta key 'PCC.Ciceron.SecurityServer' is not configured for the domain '{domainId}'.");
            }

            string tssHost;
            int tssPort;

            // Splitting at the first colon into at most two parts turns "srv:2101" into "srv" and
            // 2101, while "a:b:c" gives "a" and "b:c", and "srv:" gives "srv" and an empty port;
            // int.Parse throws FormatException on both of those.
            string[] securityServerParts = securityServer.Split(new[] { ':' }, 2);
            if (securityServerParts.Length == 2)
            {
                tssHost = securityServerParts[0];
                tssPort = int.Parse(securityServerParts[1]);
            }
            else
            {
                tssHost = securityServer;
                // Without a colon the port stays 0, and unlike the options path no 2100 default is
                // applied here.
                tssPort = 0;
            }

            var (securityDomainFound, securityDomain) = await configurationReader.TryGetStringAsync("PCC.Ciceron.SecurityDomain");
            if (string.IsNullOrEmpty(securityDomain))
            {
                throw new InvalidOperationException($"The value of the meta key 'PCC.Ciceron.SecurityDomain' is not configured for the domain '{domainId}'.");
            }

            // This four-argument overload is the only call that also hands the domain id to the
            // factory.
            return _securityServiceFactory.CreateSecurityService(domainId, tssHost, tssPort, securityDomain);
        }
    }
}
