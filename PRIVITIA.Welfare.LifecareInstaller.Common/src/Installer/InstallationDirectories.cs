/*
 * Derives every installer folder from a single target directory. Most paths end in a backslash,
 * and several are nested through other properties: TcuDirectory sits under TempDirectory, while
 * ScriptDirectory and the per-domain script folders sit under ServerDirectory. Each property is
 * recomputed on every access from TargetDirectory, which cannot change after construction.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class InstallationDirectories
    {
        private const string Install = "install";
        private const string Files = "files";
        private const string Iis = "Iis";

        public string TargetDirectory { get; }

        public InstallationDirectories(string targetDirectory) {
            TargetDirectory = targetDirectory;
        }

        public string InstallationToolsDirectory => Path.Combine(TargetDirectory, Install, Files, "tools\\");
        public string TempDirectory => Path.Combine(TargetDirectory, Install, "temp\\");
        public string LogDirectory => Path.Combine(TargetDirectory, Install, "log\\");
        /// <summary>
        /// The array overload of Path.Combine joins the five IIS segments, for example
        /// Target\install\files\Iis\Configuration\.
        /// </summary>
        public string IisConfigurationDirectory => Path.Combine(new string[] { TargetDirectory, Install, Files, Iis, "Configuration\\" });
        public string IisApplicationsDirectory => Path.Combine(new string[] { TargetDirectory, Install, Files, Iis, "Applications\\" });
        public string IisDownloadsDirectory => Path.Combine(new string[] { TargetDirectory, Install, Files, Iis, "Downloads\\" });
        /// <summary>
        /// The IIS sites root is used by IisManager.RemoveIisApplication as Sites\site\app.
        /// </summary>
        public string IisSitesDirectory => Path.Combine(TargetDirectory, "Sites\\");
        public string ServerDirectory => Path.Combine(TargetDirectory, "m3server\\");
        public string BatchesDirectory => Path.Combine(TargetDirectory, "Batches\\");
        public string ClientDirectory => Path.Combine(TargetDirectory, "mmm\\");
        /// <summary>
        /// Nested under the temp folder: Target\install\temp\Tcu\.
        /// </summary>
        public string TcuDirectory => Path.Combine(TempDirectory, "Tcu\\");
        public string WebDirectory => Path.Combine(TargetDirectory, "web\\");
        public string WindowsServicesDirectory => Path.Combine(TargetDirectory, "Services\\");
        public string ApplicationsDirectory => Path.Combine(TargetDirectory, "Applications\\");
        public string MaintenanceDirectory => Path.Combine(TargetDirectory, "Maintenance\\");
        public string ExtraBinDirectory => Path.Combine(TargetDirectory, Install, Files, "ExtraBin\\");
        public string DatabasePackagesDirectory => Path.Combine(TargetDirectory, Install, Files, "Database\\");
        public string ImpScriptPackagesDirectory => Path.Combine(TargetDirectory, Install, Files, "Import\\");
        public string ManifestDirectory => Path.Combine(TargetDirectory, Install, Files, "Manifest\\");
        public string ScriptDirectory => Path.Combine(ServerDirectory, "imp\\");
        public string IntegrationsDirectory => Path.Combine(TargetDirectory, "Integrationer\\");
        /// <summary>
        /// Unlike most properties, this one and the next have no trailing backslash.
        /// </summary>
        public string MediaDirectory => Path.Combine(TargetDirectory, Install, "media");
        public string EdlevoInstallerMediaDirectory => Path.Combine(TargetDirectory, Install, "edumigrationmedia");

        /// <summary>
        /// The system domain id maps to "_system" and every other id is used as given; for example,
        /// domain "d1" gives Target\m3server\imp\domains\d1\.
        /// </summary>
        public string GetScriptDirectory(string domain)
        {
            var parsedDomain = domain.Equals(ConfigurationManager.SystemDomainId) ? "_system" : domain;
            return Path.Combine(ServerDirectory, "imp", "domains", parsedDomain + "\\");
        }
    }
}
