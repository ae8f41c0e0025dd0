/*
 * Shared, mostly mutable state that every installer action works from. It holds directories,
 * package and existing-installation details, parameters, the log, prompts and progress callbacks.
 * It also offers helpers for passwords, licenses, countries, database parameters and repositories.
 * Several members are settable, so an assignment made through the context, for example to Log or
 * InstallationParameters, is seen by every later action using the same context. The callback types
 * are delegates nested in the concrete InstallContext class, so this interface depends on that
 * class.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy;
using WE.Deploy.DAL;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IInstallContext
    {
        IExecutionContext ExecutionContext { get; }

        string CloudHost { get; }

        string InstallId { get; set; }

        string TargetDirectory { get; set; }

        string Package { get; }

        bool HasPackage();

        IPackageInformation PackageInformation { get; }

        bool Reinstall { get; set; }

        string ProcapitaVersion { get; }

        string InstallTempDirectory { get; }

        string InstallLogDirectory { get; }

        string IisConfigurationDirectory { get; }

        string ServerDirectory { get; }

        string BatchesDirectory { get; }

        string ClientDirectory { get; }

        string TcuDirectory { get; }

        string WebDirectory { get; }

        string WindowsServicesDirectory { get; }

        string MaintenanceDirectory { get; }

        string ScriptDirectory { get; }

        string IntegrationsDirectory { get; }

        /// <summary>
        /// A settable reference; replacing it swaps the cache for every holder of the context.
        /// </summary>
        Dictionary<string, string> PasswordCache { get; set; }

        ILog Log { get; set; }

        IInstallationParameters InstallationParameters { get; set; }

        IConfigurationManager ConfigurationManager { get; }

        InstallerRegistry Registry { get; }

        /// <summary>
        /// XtensionAppAction reads its Level when building the definition file.
        /// </summary>
        ExistingInstallationInfo ExistingInstallationInfo { get; set; }

        InstallationDirectories InstallationDirectories { get; }

        IDatabaseManagerFactory DatabaseManagerFactory { get; }

        IDatabaseConnectionFactory DatabaseConnectionFactory { get; }

        FileCache FileCache { get; }

        IOs Os { get; }

        /// <summary>
        /// XtensionAppAction passes this delegate to FileExtractHandler, so extraction prompts
        /// through whatever delegate is set here.
        /// </summary>
        PromptDelegate Prompt { get; set; }

        InstallContext.DatabasePromptDelegate DatabasePrompt { get; set; }

        InstallContext.PasswordPromptDelegate PasswordPrompt { get; set; }

        InstallContext.OnInstallationStartDelegate OnInstallationStart { get; set; }

        InstallContext.OnSystemStartDelegate OnSystemStart { get; set; }

        InstallContext.OnSystemFinishDelegate OnSystemFinish { get; set; }

        InstallContext.OnActionProgressDelegate OnActionProgress { get; set; }

        ManifestReader ManifestReader { get; }

        IArtifact ClassicPackageArtifact { get; }

        bool TsmRestartRequired { get; set; }

        string GetPassword(string key, string login);

        string GetPasswordWithGlobalFallback(string domain, string key, string login);

        string GetPasswordWithGlobalFallback(string domain, SubSystem subSystem, string key, string login);

        /// <summary>
        /// Returns the connect, login and password values for a domain and subsystem through out
        /// parameters.
        /// </summary>
        void GetDatabaseParameters(string domain, SubSystem subSystem, out string connect, out string login, out string password);

        string GetCountry();

        string GetCountry(string domain);

        string GetCulture(string domain);

        string GetCustomerId(string domain);

        string GetCustomerName(string domain);

        string GetCustomerName(License license);

        License GetLicense(string key);

        License GetLicenseForDomain(string domain);

        Dictionary<string, License> GetLicenses(List<string> licenseKeys);

        string GetScriptDirectory(string domain);

        IIisManager GetIisManager(SubSystem subSystem);

        /// <summary>
        /// XtensionAppAction calls this without a domain and later sets Domain on the result for
        /// each domain.
        /// </summary>
        EnvironmentConfigRepository CreateEnvironmentConfigRepository(SubSystem subSystem, string domain = null);

        bool IsCountry(string country);
    }
}
