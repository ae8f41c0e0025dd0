/*
 * What is installed where, kept in the system domain's configuration: each package per host
 * (LifecareInstaller.Installation.Hosts.<host>.Packages.<package>.Version and .Type) and the
 * release manifest last installed (LifecareInstaller.Installation.Manifest.Version and .Content).
 */
using Newtonsoft.Json;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    /// <summary>
    /// Each method gets its own writer for the system domain and ends with Flush on it, so a
    /// package's Version and Type, or a manifest's Version and Content, are handed over in one
    /// flush.
    /// </summary>
    public class InstallationRepository : IInstallationRepository
    {
        /// <summary>
        /// {0} is the host and {1} the package, both passed through SafeKey by PackageKey before
        /// formatting, so the same host and name always give the same key for writing, reading and
        /// removing.
        /// </summary>
        private const string PackageKeyFormat = "LifecareInstaller.Installation.Hosts.{0}.Packages.{1}";
        private const string ManifestKey = "LifecareInstaller.Installation.Manifest";

        private readonly IConfigurationManager _configurationManager;

        public InstallationRepository(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public void AddPackage(string name, IisAppType type, string version, string host)
        {
            var key = PackageKey(name, host);
            var writer = Writer();
            // A null version is stored as an empty string, and the type as the enum member's name
            // from ToString.
            writer.AddValue(State.Hidden, key + ".Version", version ?? string.Empty);
            writer.AddValue(State.Hidden, key + ".Type", type.ToString());
            writer.Flush();
        }

        /// <summary>Nothing is recorded when the configuration service is not set up (as AddPackageInformation skips then).</summary>
        public void RemovePackage(string name, string host)
        {
            if (!_configurationManager.IsInitialized)
            {
                return;
            }

            var key = PackageKey(name, host);
            var writer = Writer();
            // Both leaves that AddPackage writes are removed, so neither the version nor the type
            // of that package stays behind.
            writer.RemoveValue(null, key + ".Version");
            writer.RemoveValue(null, key + ".Type");
            writer.Flush();
        }

        /// <summary>Forgets every package of every host (a database-only reinstall).</summary>
        public void RemoveAllPackages()
        {
            // Without a Hosts node nothing was ever recorded, so the method returns before any
            // writer is opened.
            if (!_configurationManager.GetReader(ConfigurationManager.SystemDomainId).TryGetItem("LifecareInstaller.Installation.Hosts", out var hosts))
            {
                return;
            }

            var writer = Writer();
            foreach (var host in hosts.Items)
            {
                // A host without a Packages child gives an empty loop; each package item's Key
                // gets .Version and .Type appended, and all removals go out in the single Flush
                // after both loops.
                foreach (var package in host.ContainsItem("Packages") ? host["Packages"].Items : new System.Collections.Generic.List<ConfigurationItem>())
                {
                    writer.RemoveValue(null, package.Key + ".Version");
                    writer.RemoveValue(null, package.Key + ".Type");
                }
            }
            writer.Flush();
        }

        public string GetPackageVersion(string name, string host)
        {
            // Through Read, a package that was never recorded yields null rather than an
            // exception.
            return Read(PackageKey(name, host) + ".Version");
        }

        public void AddManifest(Manifest manifest)
        {
            var writer = Writer();
            writer.AddValue(State.Hidden, ManifestKey + ".Version", manifest.Version ?? string.Empty);
            // The whole manifest is stored as JSON under Content, while Version is kept as its own
            // leaf so GetManifestVersion can read it without deserializing anything.
            writer.AddValue(State.Hidden, ManifestKey + ".Content", JsonConvert.SerializeObject(manifest));
            writer.Flush();
        }

        public string GetManifestVersion()
        {
            return Read(ManifestKey + ".Version");
        }

        private static string PackageKey(string name, string host)
        {
            return string.Format(PackageKeyFormat, ConfigurationItem.SafeKey(host), ConfigurationItem.SafeKey(name));
        }

        private IConfigurationWriter Writer()
        {
            return _configurationManager.GetWriter(ConfigurationManager.SystemDomainId);
        }

        private string Read(string key)
        {
            // A failed TryGetString turns into null, which is what GetPackageVersion and
            // GetManifestVersion return for missing keys.
            return _configurationManager.GetReader(ConfigurationManager.SystemDomainId).TryGetString(key, out var value) ? value : null;
        }
    }
}
