/*
 * The IIS site and application pool definitions of an installation, kept as XML files under a
 * configuration folder: Sites/<site>.xml (root IisSite) and AppPools/<pool>.xml (root IisAppPool).
 * A site's bindings are narrowed to the site type the environment gives it (Ssl: https only,
 * NoSsl: http only); the others are listed as removed. DeserializeIisAppConfig reads an
 * installation.config (root IisApp).
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public class IisConfigRepositoryXml
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly string _configurationDirectory;

        public IisConfigRepositoryXml(IEnvironmentConfigRepository environmentConfigRepository, string configurationDirectory)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _configurationDirectory = configurationDirectory;
        }

        /// <summary>
        /// This method is static and does not use the configuration folder. ZipName and Version are
        /// assigned after deserialization, replacing whatever the XML set for them.
        /// </summary>
        public static IisAppConfig DeserializeIisAppConfig(string zipName, string xml, string version)
        {
            IisAppConfig config;
            using (var reader = new StringReader(xml))
            {
                config = (IisAppConfig)new XmlSerializer(typeof(IisAppConfig)).Deserialize(reader);
            }

            config.ZipName = zipName;
            config.Version = version;
            return config;
        }

        /// <summary>
        /// A missing Sites/&lt;site&gt;.xml gives a default config rather than an error. Name and
        /// Path are always taken from the argument and from the environment's sites path.
        /// </summary>
        public IisSiteConfig GetSiteConfig(string siteName)
        {
            var siteConfig = Load<IisSiteConfig>("Sites", siteName) ?? new IisSiteConfig();
            siteConfig.Name = siteName;
            siteConfig.Path = Path.Combine(_environmentConfigRepository.IisSitesPath, siteName);

            // Under Ssl only https bindings stay, and under any type other than Ssl or Any only
            // http bindings stay. For example, http:80 and https:443 under Ssl leave https:443 and
            // list http:80 as removed. Type comparison is case-sensitive, so an HTTPS binding
            // would be removed.
            var siteType = _environmentConfigRepository.GetSiteType(siteName);
            if (siteType != IisSiteType.Any)
            {
                var scheme = siteType == IisSiteType.Ssl ? "https" : "http";
                siteConfig.RemovedBindings = siteConfig.Bindings.Where(b => b.Type != scheme).ToList();
                siteConfig.Bindings = siteConfig.Bindings.Where(b => b.Type == scheme).ToList();
            }

            // This runs after narrowing, so only the https bindings that were kept get a
            // certificate. An empty thumbprint leaves CertificateHash as it was read.
            foreach (var binding in siteConfig.Bindings.Where(b => b.Type == "https"))
            {
                var thumbprint = _environmentConfigRepository.GetSiteCertificateThumbprint(siteName, binding.BindingInformation);
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    // The thumbprint is parsed as hex, two characters per byte; for example, A1B2
                    // gives 0xA1, 0xB2. An odd trailing character is dropped, and a non-hex pair
                    // throws FormatException.
                    binding.CertificateHash = Enumerable.Range(0, thumbprint.Length / 2)
                        .Select(i => Convert.ToByte(thumbprint.Substring(i * 2, 2), 16)).ToArray();
                }
            }

            // The pool goes through GetAppPoolConfig, so a pool without a file still gets a
            // default config carrying its name.
            if (!string.IsNullOrEmpty(siteConfig.AppPool))
            {
                siteConfig.AppPoolConfig = GetAppPoolConfig(siteConfig.AppPool);
            }

            return siteConfig;
        }

        public IisAppPoolConfig GetAppPoolConfig(string appPoolName)
        {
            var appPoolConfig = Load<IisAppPoolConfig>("AppPools", appPoolName) ?? new IisAppPoolConfig();
            appPoolConfig.Name = appPoolName;
            return appPoolConfig;
        }

        /// <summary>
        /// Returns null for an absent file, which both callers turn into a default object, while a
        /// present but invalid file throws from XmlSerializer. A null configuration directory makes
        /// the path relative to the current directory.
        /// </summary>
        private T Load<T>(string folder, string name) where T : class
        {
            var path = Path.Combine(_configurationDirectory ?? string.Empty, folder, name + ".xml");
            if (!File.Exists(path))
            {
                return null;
            }

            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
