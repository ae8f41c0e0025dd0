/*
 * Switches the HTTP or HTTPS binding of the IIS site "TE.Welfare" to match whether a services
 * certificate thumbprint is configured, then points the Meta Service URI settings at the new
 * address. The constructor reads the desired and current protocols once, and ShouldBeAdded
 * compares them. Run rewrites the site bindings from the site definition XML, then updates the URI
 * settings. On agent servers the constructor leaves every field unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Microsoft.Web.Administration;
using Binding = Microsoft.Web.Administration.Binding;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    internal class ChangeMetaServiceProtocolAction : BaseAction, IAction
    {
        private readonly string _desiredProtocol;
        private readonly string _currentProtocol;
        private readonly string _certificateThumbprint;
        private readonly string _metaServiceUrl;
        /// <summary>
        /// IIS configuration is read straight from applicationHost.config under the system
        /// directory's inetsrv\config folder.
        /// </summary>
        private static string IisConfigurationPath => Path.Combine(Environment.SystemDirectory, "inetsrv", "config", "ApplicationHost.config");

        public string Description => "Changing Meta Service protocol";

        public ChangeMetaServiceProtocolAction(IInstallContext installContext) : base(installContext)
        {
            // Agent servers return here, leaving the URL, thumbprint and both protocols null.
            if (InstallationParameters.HasRoles(ServerRole.Agent))
                return;

            _metaServiceUrl = InstallationParametersUtil.MetaServiceUri(InstallationParameters);
            _certificateThumbprint = InstallationParameters.GetHostValue(InstallationParametersUtil.GetThisServer(InstallationParameters), "CertificateThumbprintForServices", "");
            _desiredProtocol = InstallationParametersUtil.GetWebProtocol(LoadBalancerType.Planned, _certificateThumbprint);
            // The current protocol is read from IIS at construction, so it reflects the state
            // before any action has run.
            _currentProtocol = GetMetaServiceProtocol();
        }

        /// <summary>
        /// The action runs only on an existing installation with the Meta Service role, and only
        /// when the lowercased current protocol differs from the desired one.
        /// </summary>
        public bool ShouldBeAdded() =>
            InstallContext.ExistingInstallationInfo.Installed &&
            InstallationParameters.HasRoles(ServerRole.MetaService) &&
            !_currentProtocol.Equals(_desiredProtocol);

        protected override void Run()
        {
            // Bindings are changed before the URI settings, so the site already serves the new
            // scheme when clients are pointed at it.
            UpdateMetaServiceProtocol();
            UpdateMetaServiceUri();
        }

        private void UpdateMetaServiceUri()
        {
            var metaServiceUri = new Uri(_metaServiceUrl);

            (InstallationParameters as InstallationParametersMeta)?.ResetCache();

            // Only the scheme and host are compared, so a change of port or path alone does not
            // rewrite this setting.
            if (!InstallContext.ConfigurationManager.MetaServiceUri.Scheme.Equals(metaServiceUri.Scheme) ||
                !InstallContext.ConfigurationManager.MetaServiceUri.Host.Equals(metaServiceUri.Host))
            {
                InstallContext.ConfigurationManager.MetaServiceUri = metaServiceUri;
                // There is a short pause after each write.
                Thread.Sleep(500);
            }

            // This second check covers the static ConfigurationManager setting, which is kept
            // apart from the install context's manager and is written only when it differs.
            if (!PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.MetaServiceUri.Scheme.Equals(metaServiceUri.Scheme) ||
                !PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.MetaServiceUri.Host.Equals(metaServiceUri.Host))
            {
                PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.MetaServiceUri = metaServiceUri;
                Thread.Sleep(500);
            }
        }

        private string GetMetaServiceProtocol()
        {
            // It returns empty when the action cannot apply, which keeps ShouldBeAdded false
            // without touching IIS.
            if (!InstallContext.ExistingInstallationInfo.Installed || !InstallationParameters.HasRoles(ServerRole.MetaService))
                return string.Empty;

            using (var serverManager = new ServerManager(IisConfigurationPath))
            {
                // The first binding whose protocol starts with "http" is taken, so this covers
                // both http and https.
                var metaServiceSiteBinding = serverManager.Sites["TE.Welfare"].Bindings
                    .FirstOrDefault(b =>
                        b.Protocol.StartsWith("http", StringComparison.InvariantCultureIgnoreCase));

                if (metaServiceSiteBinding == null)
                    throw new ActionException("Couldn't find IIS site with name \"TE.Welfare\"");

                // The protocol is lowercased so it compares with the desired protocol value.
                return metaServiceSiteBinding.Protocol.ToLower();
            }
        }

        private void UpdateMetaServiceProtocol()
        {
            using (var serverManager = new ServerManager(IisConfigurationPath))
            {
                var site = serverManager.Sites["TE.Welfare"];

                // ToList copies the matches before removal, so the bindings collection is not
                // changed while it is being enumerated. Non-http bindings are kept.
                var bindingsToRemove = site.Bindings
                    .Where(b => b.Protocol.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                    .ToList();

                foreach (var binding in bindingsToRemove)
                {
                    site.Bindings.Remove(binding);
                }

                // Exactly one new binding replaces all the removed http and https bindings.
                AddBindingToSite(site, _certificateThumbprint);

                // Changes are committed before the start attempt, so the site comes up with the
                // new binding.
                serverManager.CommitChanges();

                StartWebSiteIfNeeded(serverManager, "TE.Welfare");
            }
        }

        private void StartWebSiteIfNeeded(ServerManager serverManager, string siteName)
        {
            try
            {
                Thread.Sleep(500);

                var site = serverManager.Sites.FirstOrDefault(s => s.Name == siteName);
                // A site is started only if it is Stopped or Unknown, and any failure in this
                // method is swallowed.
                if (site != null && site.State == ObjectState.Stopped ||
                    (site != null && site.State == ObjectState.Unknown))
                {
                    site.Start();

                    // Give this some time, if we back too quickly then the site might not be running and we might
                    // get an error since we tried first.
                    Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
                //fail silently
            }
        }

        private void AddBindingToSite(Site site, string certificateThumbprint)
        {
            // A blank thumbprint gives a plain http binding; otherwise an https binding is created
            // with the certificate hash from the "My" store.
            if (string.IsNullOrWhiteSpace(certificateThumbprint))
            {
                site.Bindings.Add(GetBindingInformation(site.Name, "Http"), "http");
                return;
            }

            site.Bindings.Add(
                GetBindingInformation(site.Name, "Https"),
                GetCertificateHash(certificateThumbprint),
                StoreName.My.ToString());
        }

        private string GetBindingInformation(string siteName, string type)
        {
            // The binding comes from install\files\Iis\Configuration\Sites\{siteName}.xml under
            // the target directory.
            var metaConfigurationFilePath = Path.Combine(
                InstallationDirectories.TargetDirectory,
                "install", "files", "Iis", "Configuration", "Sites", $"{siteName}.xml");

            var xdoc = new XmlDocument();
            xdoc.Load(metaConfigurationFilePath);
            // Selects the Binding element whose Type attribute is "Http" or "Https".
            var binding = xdoc.SelectSingleNode("/IisSite/Bindings/Binding[@Type='" + type.FirstLetterToUpper() + "']");

            if (binding == null)
                throw new Exception($"No binding for {siteName} {type}.");

            if (binding.Attributes?["BindingInformation"] == null)
                throw new Exception($"No binding information for {siteName} {type}.");

            var iisBindingInformation = binding.Attributes["BindingInformation"].Value;
            // IIS binding information has the form address:port:host, so a value of "443" gives
            // "*:443:", meaning all addresses and no host name.
            return $@"*:{iisBindingInformation}:";
        }

        /// <summary>
        /// Looks up the certificate by thumbprint. A CryptographicException becomes an
        /// ArgumentException naming the thumbprint, and other exceptions pass through unchanged.
        /// </summary>
        private static byte[] GetCertificateHash(string certificateThumbprint)
        {
            try
            {
                var certificate = X509Helper.GetCertificateByThumbprint(certificateThumbprint);
                return certificate.GetCertHash();
            }
            catch (System.Security.Cryptography.CryptographicException exception)
            {
                throw new ArgumentException($"no certificate with thumbprint {certificateThumbprint}", exception);
            }
        }
    }
}
