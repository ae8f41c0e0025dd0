/*
 * Acts as the shared state for one installation run. It holds the package path, manifest, package
 * and license information, install directories, parameters, a password cache, and the callbacks
 * that installers use for progress and prompts. A caller builds it with the constructor and then
 * chains the With methods. InstallationParameters should be set before WithPackage so that the
 * ArtifactoryUri parameter is read, and the target directory must be set before the directory
 * properties or the license handler are used. Passwords are resolved in order from the cache, then
 * domain, subsystem and global parameters, and finally the PasswordPrompt callback, whose answers
 * are stored in the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using IRegistry = PRIVITIA.Welfare.LifecareInstaller.Common.OS.IRegistry;
using Registry = PRIVITIA.Welfare.LifecareInstaller.Common.OS.Registry;
using WE.Deploy;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;
using IOs = PRIVITIA.Welfare.Common.OS.IOs;
using Os = PRIVITIA.Welfare.Common.OS.Os;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class InstallContext : IInstallContext
    {
        /// <summary>
        /// Set directly by WithManifest, WithPackageInformation or
        /// WithPackageInformationFromRegistry, or lazily by the PackageInformation getter from the
        /// package folder.
        /// </summary>
        private IPackageInformation _packageInformation;
        /// <summary>
        /// Null unless injected, in which case the DatabaseConnectionFactory property creates a new
        /// default factory on every access.
        /// </summary>
        private readonly IDatabaseConnectionFactory _databaseConnectionFactory;
        private readonly IManifestReaderRepository _manifestReaderRepository;
        /// <summary>
        /// _fileCache and _installationDirectories are replaced together by the TargetDirectory
        /// setter and stay null until a non-blank target is set.
        /// </summary>
        private FileCache _fileCache;
        /// <summary>
        /// Either injected or built on the first read of LicenseHandler, then reused for the rest
        /// of the context's life.
        /// </summary>
        private ILicenseHandler _licenseHandler;
        private InstallationDirectories _installationDirectories;

        /// <summary>
        /// Defaults to a local timestamp down to ten-thousandths of a second, so run ids sort in
        /// time order as plain text.
        /// </summary>
        public string InstallId { get; set; }

        public string Package { get; private set; }

        /// <summary>
        /// Package is assigned only by WithPackage, so this is false before that call.
        /// </summary>
        public bool HasPackage()
        {
            return !string.IsNullOrWhiteSpace(Package);
        }

        public IPackageInformation PackageInformation
        {
            get
            {
                // When the package has no PackageInformation.xml, a default with level Latest is
                // returned but not stored, so each later read checks for the file again.
                if (_packageInformation == null)
                {
                    Uri packageInformationUri = new Uri(Package + "/" + "PackageInformation.xml");
                    if (!packageInformationUri.Exists())
                        return new PackageInformation { Level = "Latest" };
                    using (Stream packageInformationStream = packageInformationUri.Open(FileMode.Open, FileAccess.Read,
                                                                                        FileShare.Read))
                    {
                        _packageInformation = new PackageInformation(packageInformationStream);
                    }
                }
                return _packageInformation;
            }
        }

        public IDatabaseManagerFactory DatabaseManagerFactory
        {
            // A new factory bound to this context is created on every access.
            get { return new DatabaseManagerFactory(this); }
        }

        public IDatabaseConnectionFactory DatabaseConnectionFactory
        {
            get { return _databaseConnectionFactory ?? new DatabaseConnectionFactory(); }
        }

        public ILicenseHandler LicenseHandler
        {
            get
            {
                if (_licenseHandler != null)
                    return _licenseHandler;

                // The server URL is optional and is null without InstallationParameters. Building
                // the handler reads PackageInformation.Level and the disk license location, so the
                // target directory must already be set.
                string licenseServerUrl = InstallationParameters?.GetValue("LicenseServerUrl", null);
                _licenseHandler = new LicenseHandler(ConfigurationManager, PackageInformation.Level,
                                                     GetDiskLicensePackageUri(), licenseServerUrl);
                return _licenseHandler;
            }
        }

        public string TargetDirectory
        {
            // Returns null before a target is set, whereas the directory properties below
            // dereference InstallationDirectories and throw in that state.
            get { return InstallationDirectories?.TargetDirectory; }
            set
            {
                // A blank value is ignored, keeping any earlier directories and file cache.
                if (string.IsNullOrWhiteSpace(value))
                    return;
                // The file cache and the directory layout are rebuilt together, so both stay
                // rooted at the same target.
                _fileCache = new FileCache(value);
                _installationDirectories = new InstallationDirectories(value);
            }
        }

        public bool Reinstall { get; set; }

        /// <summary>
        /// Reflects whichever source set the package information: the package file, the manifest,
        /// or the registry, where it is empty.
        /// </summary>
        public string ProcapitaVersion
        {
            get { return PackageInformation.PublicVersion; }
        }

        public string InstallTempDirectory
        {
            get { return InstallationDirectories.TempDirectory; }
        }

        public string InstallLogDirectory
        {
            get { return InstallationDirectories.LogDirectory; }
        }

        public string IisConfigurationDirectory
        {
            get { return InstallationDirectories.IisConfigurationDirectory; }
        }

        public string ServerDirectory
        {
            get { return InstallationDirectories.ServerDirectory; }
        }

        public string BatchesDirectory
        {
            get { return InstallationDirectories.BatchesDirectory; }
        }

        public string ClientDirectory
        {
            get { return InstallationDirectories.ClientDirectory; }
        }

        public string TcuDirectory
        {
            get { return InstallationDirectories.TcuDirectory; }
        }

        public string WebDirectory
        {
            get { return InstallationDirectories.WebDirectory; }
        }

        public string WindowsServicesDirectory
        {
            get { return InstallationDirectories.WindowsServicesDirectory; }
        }

        public string MaintenanceDirectory
        {
            get { return InstallationDirectories.MaintenanceDirectory; }
        }

        public string ScriptDirectory
        {
            get { return InstallationDirectories.ScriptDirectory; }
        }

        public string IntegrationsDirectory
        {
            get { return InstallationDirectories.IntegrationsDirectory; }
        }

        /// <summary>
        /// Filled only by AddPassword and by prompt answers; configured passwords are never copied
        /// in. Keys are the bare key, domain-key or domain-subsystem-key.
        /// </summary>
        public Dictionary<string, string> PasswordCache { get; set; }
        public ILog Log { get; set; }
        public IInstallationParameters InstallationParameters { get; set; }

        public IConfigurationManager ConfigurationManager { get; }

        public InstallerRegistry Registry { get; }

        public ExistingInstallationInfo ExistingInstallationInfo { get; set; }
      
        public InstallationDirectories InstallationDirectories
        {
            get { return _installationDirectories; }
        }

        public delegate void OnInstallationStartDelegate(string installationType, int systemCount, int totalActionCount);

        public OnInstallationStartDelegate OnInstallationStart { get; set; }

        public delegate void OnSystemStartDelegate(ISystemInstaller system, InstallationAction installationAction, int systemIndex);

        public OnSystemStartDelegate OnSystemStart { get; set; }

        public delegate void OnSystemFinishDelegate(ISystemInstaller system, InstallationAction installationAction, int totalOffset);

        public OnSystemFinishDelegate OnSystemFinish { get; set; }

        public delegate void OnActionProgressDelegate(string status, InstallationAction installationAction, int actionIndex, int actionCount);

        public OnActionProgressDelegate OnActionProgress { get; set; }

        public PromptDelegate Prompt { get; set; }

        public delegate PromptResult DatabasePromptDelegate(string message, bool ignore, bool abort, bool retry);

        public DatabasePromptDelegate DatabasePrompt { get; set; }

        public delegate string PasswordPromptDelegate(string message);

        /// <summary>
        /// Used by GetPromptPassword; when unset, any password that is neither cached nor
        /// configured raises an ArgumentException.
        /// </summary>
        public PasswordPromptDelegate PasswordPrompt { get; set; }

        public FileCache FileCache
        {
            get { return _fileCache; }
        }

        public IOs Os { get; }
    
        /// <summary>
        /// Every dependency is optional: nulls fall back to the shared configuration manager, the
        /// real registry and the default manifest repository, while the connection factory and
        /// license handler are created later on demand.
        /// </summary>
        public InstallContext(IConfigurationManager configurationManager = null,
            InstallerRegistry registry = null,
            IDatabaseConnectionFactory databaseConnectionFactory = null,
            IManifestReaderRepository manifestReaderRepository = null,
            ILicenseHandler licenseHandler = null)
        {
            ConfigurationManager = configurationManager ?? PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance;
            Registry = registry ?? new InstallerRegistry(new Registry());
            _databaseConnectionFactory = databaseConnectionFactory;
            _manifestReaderRepository = manifestReaderRepository ?? new ManifestRepository();
            _licenseHandler = licenseHandler;
            InstallId = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
            // Previous installation details are read from the registry right away, so constructing
            // a context always reads the registry.
            ExistingInstallationInfo = PreviousInstallationHelper.GetPreviousInstallationInformation(Registry);
            PasswordCache = new Dictionary<string, string>();
            Os = new PRIVITIA.Welfare.Common.OS.Os();
            Log = new NullLog();
        }

        public InstallContext WithPackage(string package)
        {
            Package = package.StartsWith("res://") ? package : Path.GetFullPath(package);
            var manifestBuildInfo = new Uri(Package + "/" + _manifestReaderRepository.GetFileName());
            // If the manifest is missing or loading it throws, ManifestReader keeps its value. It
            // is set to an empty reader only if it is still null, so a reader set earlier by
            // WithManifest survives.
            if (manifestBuildInfo.Exists())
            {
                try
                {
                    // Read artifactory uri parameter from parameters file if exists
                    var artifactoryUri = InstallationParameters != null
                        ? InstallationParameters.GetValue("ArtifactoryUri", "")
                        : string.Empty;

                    using (var manifestStream = manifestBuildInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                        ManifestReader = _manifestReaderRepository.Load(manifestStream, artifactoryUri);
                }
                catch (Exception ex)
                {
                    Log.TraceMsg(LogEventType.Error, "Unable to load manifest {0}: {1}", manifestBuildInfo, ex.Message);
                }
            }
            if (ManifestReader == null)
                ManifestReader = ManifestReader.Empty();
            return this;
        }

        public InstallContext WithTargetDir(string targetDir)
        {
            // An empty argument falls back to the TargetDir registry value. Either way a trailing
            // separator is ensured, for example C:\App becomes C:\App\, before the setter rebuilds
            // the directories.
            TargetDirectory = StringUtil.EnsureEndsWith(
                string.IsNullOrEmpty(targetDir) ? Registry.TryReadRegistryKey("TargetDir") : targetDir,
                Path.DirectorySeparatorChar);

            return this;
        }

        public InstallContext WithManifest(ManifestReader manifestReader)
        {
            // Replaces package information with the manifest's level and version, so the
            // PackageInformation getter no longer reads PackageInformation.xml.
            ManifestReader = manifestReader;
            var manifest = manifestReader.GetManifest();
            _packageInformation = new PackageInformation { Level = manifest.ProcapitaLevel, PublicVersion = manifest.ProcapitaVersion };
            return this;
        }

        public InstallContext WithPackageInformation(IPackageInformation packageInformation)
        {
            _packageInformation = packageInformation;
            return this;
        }

        public InstallContext WithPackageInformationFromRegistry()
        {
            // Only the level comes from the registry; build, public version and description are
            // set to empty strings.
            string levelValue = Registry.TryReadRegistryKey("LevelInteger");
            _packageInformation = new PackageInformation
                                    {
                                        Build = string.Empty,
                                        Level = levelValue,
                                        PublicVersion = string.Empty,
                                        Description = string.Empty,
                                    };
            return this;
        }

        public ManifestReader ManifestReader { get; private set; }

        public IExecutionContext ExecutionContext
        {
            get
            {
                // Built fresh on every access from the current Windows user, with the account name
                // tagged as UserId and both cultures taken from the calling thread at that moment.
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                if (user == null)
                    throw new Exception("Unable to get current user identity");
                WindowsPrincipal principal = new WindowsPrincipal(user);
                Dictionary<string, string> tags = new Dictionary<string, string>
                                                      {
                                                          {"UserId", principal.Identity.Name}
                                                      };
                return new ExecutionContext(ConfigurationManager.SystemDomain, principal, CultureInfo.CurrentCulture,
                                            CultureInfo.CurrentUICulture, "", tags);
            }
        }

        public string CloudHost
        {
            get { return "prod-cloud.service.example"; }
        }

        public IArtifact ClassicPackageArtifact { get; set; }

        public bool TsmRestartRequired { get; set; }

        /// <summary>
        /// Returns null when neither Licenses.aes location exists. InstallationDirectories is
        /// dereferenced before any check, so the target directory must be set.
        /// </summary>
        private Uri GetDiskLicensePackageUri()
        {
            // Search for disk file in target dir when run from Control Center
            string targetFile = Path.Combine(InstallationDirectories.TargetDirectory, "Tools", "Licenses.aes");
            if (Process.GetCurrentProcess().ProcessName.Equals("PRIVITIA.Welfare.LifecareInstaller.ControlCenter") && File.Exists(targetFile))
            {
                return new Uri(targetFile);
            }
            // Search for disk file in the folder where the executing Assembly is located      
            string exeFilePath = Assembly.GetEntryAssembly()?.Location ?? string.Empty;
            // GetEntryAssembly can return null, for example when called from unmanaged code; the
            // empty path then skips this lookup.
            if (!string.IsNullOrWhiteSpace(exeFilePath))
            {
                if (File.Exists(Path.Combine((Path.GetDirectoryName(exeFilePath)) ?? string.Empty, "Licenses.aes")))
                {
                    return new Uri(Path.Combine((Path.GetDirectoryName(exeFilePath)) ?? string.Empty, "Licenses.aes"));
                }
            }
            return null;
        }

        public IIisManager GetIisManager(SubSystem subSystem)
        {
            // Admin credentials are resolved again on each call, which can prompt for any password
            // not yet cached.
            return new IisManager(ExecutionContext, Log, ConfigurationManager, InstallationParameters,
                                  InstallationDirectories, LicenseHandler, subSystem, GetAdminCredentials());
        }

        /// <summary>
        /// TSS credentials are always filled, with the password taken from the cache or parameters,
        /// else from the prompt. Database credentials are gathered only when the parameters give
        /// this server the Database or Web role.
        /// </summary>
        public AdminCredentials GetAdminCredentials()
        {
            // TSS
            string tssServer = InstallationParameters.GetValue("TssServer", "");
            string tssUser = InstallationParameters.GetValue("TssAdmin", "");
            string tssPassword = GetPassword("TssAdminPassword", tssUser);

            // Databases
            AdminCredentials credentials = new AdminCredentials();
            credentials.TssCredentials.Source = tssServer;
            credentials.TssCredentials.User = tssUser;
            credentials.TssCredentials.Password = tssPassword;

            if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Database) || InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Web))
            {
                string source, user, password;
                // The "*" entry holds the global database credentials that the per-domain meta
                // entries fall back to.
                GetDatabaseParameters("*", SubSystem.Global, out source, out user, out password);
                credentials.DatabaseCredentials.Add("*", new DatabaseCredentials { Source = source, User = user, Password = password });
                foreach (string domainName in InstallationParameters.DomainNames)
                {
                    string metaDomain = InstallationParametersUtil.GetMetaDomain(InstallationParameters, domainName);
                    
                    string metaSource, metaUser, metaPassword;
                    GetDatabaseParameters(domainName, SubSystem.Meta, out metaSource, out metaUser, out metaPassword);
                    // Each meta entry is keyed by the domain's meta domain name, and each field
                    // falls back to the global value on its own: an empty meta connect string with
                    // meta user sa2 yields the global source with user sa2. The global password is
                    // used only when the meta lookup returns empty, such as an empty prompt
                    // answer.
                    credentials.DatabaseCredentials.Add(
                        metaDomain, new DatabaseCredentials
                                        {
                                            Source = !string.IsNullOrWhiteSpace(metaSource) ? metaSource : source,
                                            User = !string.IsNullOrWhiteSpace(metaUser) ? metaUser : user,
                                            Password = !string.IsNullOrWhiteSpace(metaPassword) ? metaPassword : password
                                        });
                }
            }
            return credentials;
        }

        public EnvironmentConfigRepository CreateEnvironmentConfigRepository(SubSystem subSystem, string domain = null)
        {
            // Category is the lowercased subsystem name, so SubSystem.Bou gives bou, except Meta,
            // which gets no category. Admin credentials are resolved here, so creating a
            // repository can prompt.
            var environmentConfigRepository = new EnvironmentConfigRepository(ConfigurationManager,
                                                                              InstallationParameters, InstallationDirectories,
                                                                              LicenseHandler, GetAdminCredentials())
                                                  {
                                                      Category = subSystem.Equals(SubSystem.Meta) ? null : subSystem.ToString().ToLower()
                                                  };
            // Without a domain, the repository keeps its own default Domain.
            if (!string.IsNullOrWhiteSpace(domain))
                environmentConfigRepository.Domain = domain;
            return environmentConfigRepository;
        }

        public bool IsCountry(string country)
        {
            // The comparison ignores case against the country from GetCountry.
            return GetCountry().Equals(country, StringComparison.InvariantCultureIgnoreCase);
        }

        public string GetCountry()
        {
            // The first configured domain's license decides the country. With no domains, the
            // Country parameter is used, defaulting to empty.
            string domain = InstallationParameters.DomainNames.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(domain))
                return InstallationParameters.GetValue("Country", "");
            return GetLicenseForDomain(domain).Land;
        }

        public string GetCountry(string domain)
        {
            return GetLicenseForDomain(domain).Land;
        }

        public string GetCulture(string domain)
        {
            return GetLicenseForDomain(domain).Culture;
        }

        public string GetCustomerId(string domain)
        {
            return GetLicenseForDomain(domain).KundId;
        }

        public string GetCustomerName(string domain)
        {
            License license = GetLicenseForDomain(domain);
            return GetCustomerName(license);
        }

        public string GetCustomerName(License license)
        {
            return license.CustomerName; 
        }
      
        public Dictionary<string, License> GetLicenses(List<string> licenseKeys)
        {
            return LicenseHandler.GetLicenses(licenseKeys);
        }

        public License GetLicense(string licenseKey)
        {
            return LicenseHandler.GetLicense(licenseKey);
        }

        public License GetLicenseForDomain(string domain)
        {
            // Maps the domain to its license key through the installation parameters, then fetches
            // that license through the handler.
            return GetLicense(InstallationParametersUtil.GetLicense(InstallationParameters, domain));
        }

        public void FillLicenseCache()
        {
            // The cache is cleared so that licenses are fetched again for the current domains. The
            // log line only reports whether a disk package or the server is the source, and the
            // dictionary returned at the end is discarded because the call is made for its effect
            // on the handler.
            LicenseHandler.ClearCache();
            List<string> licenses = InstallationParameters.DomainNames.Select(domain => InstallationParametersUtil.GetLicense(InstallationParameters, domain)).ToList();
            if (LicenseHandler.HasDiskLicensePackage())
                Log.TraceMsg(LogEventType.Information, "Loading licenses from disk ({0})...", LicenseHandler.LicensePackageUri);
            else
                Log.TraceMsg(LogEventType.Information, "Loading licenses from server ({0})...", LicenseHandler.LicenseServerUrl);

            LicenseHandler.GetLicenses(licenses);
        }

        public string GetScriptDirectory(string domain)
        {
            return InstallationDirectories.GetScriptDirectory(domain);
        }

        public void AddPassword(string key, string password)
        {
            AddCachedPassword(key, password);
        }

        /// <summary>
        /// Inserts or overwrites, so a later AddPassword replaces an earlier prompt answer stored
        /// under the same key.
        /// </summary>
        private void AddCachedPassword(string cacheKey, string password)
        {
            if (PasswordCache.ContainsKey(cacheKey))
            {
                PasswordCache[cacheKey] = password;
                return;
            }
            PasswordCache.Add(cacheKey, password);
        }

        public string GetPassword(string key, string login)
        {
            // Uses the bare key as the cache key. A cached value wins over the configured one, and
            // the prompt runs only when both are empty.
            return GetCachedPasswordWithPrompt(key, login, InstallationParametersUtil.GetPassword(InstallationParameters, key, ""));
        }

        public string GetPasswordWithGlobalFallback(string domain, string key, string login)
        {
            // Lookup order is the cached or configured domain value under domain-key, then the
            // cached or configured global value under the bare key, then the prompt. A prompt
            // answer is stored under domain-key, for example abc-Key, not under the global key.
            string cacheKey = domain + "-" + key;
            string password = GetCachedPassword(cacheKey,
                                                InstallationParametersUtil.GetDomainPassword(InstallationParameters,
                                                                                             domain, key, ""));
            if (!string.IsNullOrEmpty(password))
                return password;

            password = GetCachedPassword(key, InstallationParametersUtil.GetPassword(InstallationParameters, key, ""));

            if (!string.IsNullOrEmpty(password))
                return password;

            return GetPromptPassword(cacheKey, login);
        }

        public string GetPasswordWithGlobalFallback(string domain, SubSystem subSystem, string key, string login)
        {
            // Adds one level in front of the domain-level chain. For domain abc, subsystem Meta
            // and key SystemDbUserPwd, the keys tried are abc-Meta-SystemDbUserPwd,
            // abc-SystemDbUserPwd and SystemDbUserPwd, and a prompt answer is stored under the
            // first.
            string cacheKey = string.Format("{0}-{1}-{2}", domain, subSystem, key);
            string password = GetCachedPassword(cacheKey, InstallationParametersUtil.GetDomainPassword(InstallationParameters, domain, subSystem, key, ""));
              
            if (!string.IsNullOrEmpty(password))
                return password;

            string cacheKeyFallback = domain + "-" + key;
            password = GetCachedPassword(cacheKeyFallback, InstallationParametersUtil.GetDomainPassword(InstallationParameters, domain, key, ""));
            if (!string.IsNullOrEmpty(password))
                return password;

            password = GetCachedPassword(key, InstallationParametersUtil.GetPassword(InstallationParameters, key, ""));

            if (!string.IsNullOrEmpty(password))
                return password;

            return GetPromptPassword(cacheKey, login);
        }

        public void GetDatabaseParameters(string domain, SubSystem subSystem, out string connect, out string login, out string password)
        {
            // Connect string and login are looked up through InstallationParametersUtil with
            // domain and subsystem, defaulting to empty. The login is passed on so the prompt can
            // name the account.
            connect = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, "DatabaseConnect", "");
            login = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, "SystemDbUser", "");
            password = GetPasswordWithGlobalFallback(domain, subSystem, "SystemDbUserPwd", login);
        }

        private string GetCachedPassword(string cacheKey, string configuredPassword)
        {
            // A cached entry wins even when it is an empty string; callers then treat it as
            // missing and fall through to the next level.
            if (PasswordCache.ContainsKey(cacheKey))
                return PasswordCache[cacheKey];
            if (string.IsNullOrEmpty(configuredPassword))
                return null;
            return configuredPassword;
        }

        private string GetCachedPasswordWithPrompt(string cacheKey, string login, string configuredPassword)
        {
            string password = GetCachedPassword(cacheKey, configuredPassword);
            if (!string.IsNullOrEmpty(password))
                return password;
            return GetPromptPassword(cacheKey, login);
        }

        private string GetPromptPassword(string cacheKey, string login)
        {
            if (PasswordPrompt == null)
            {
                Log.TraceMsg(LogEventType.Error, "Unable to prompt for {0} password", login);
                throw new ArgumentException("Unable to prompt for " + login + " password");
            }
            string message = "Enter password for " + login + ":";
            string password = PasswordPrompt(message);
            // The answer is cached even when empty. A non-empty reply is reused by later lookups,
            // but an empty one counts as missing and leads to another prompt.
            PasswordCache[cacheKey] = password;
            return PasswordCache[cacheKey];
        }
        
        public bool AllowMixedSubSystems()
        {
            bool result;
            // Only this environment variable can enable the setting. true or false parse in any
            // letter case, and an unset or unparsable value gives false.
            if (bool.TryParse(Environment.GetEnvironmentVariable("AllowMixedSubSystems"), out result))
                return result;
            return false;
        }
    }
}
