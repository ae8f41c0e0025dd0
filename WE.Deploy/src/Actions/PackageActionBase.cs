/*
 * Provides the shared steps that package-driven deploy actions combine. It reads and parses the
 * package's installation config, taking the cloud variant when the environment asks for it. It
 * decides from role, country and feature trigger whether the package belongs on this server. It
 * then applies configuration and IIS changes and calls the operational web service to install. All
 * state comes from the injected DeployContext, whose EnvironmentConfigRepository supplies roles,
 * variables and paths; web.config filters added through AddWebConfigFilter build up on the
 * instance and are handed to each later TransformWebConfig call. Each public Check* overload
 * reports a skip as false plus a successful OperationalWsResult, so callers can stop without
 * recording a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using WE.Deploy;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.TSS;
using System.Threading;
using IISSiteConfig = WE.Deploy.Entities.IisSiteConfig;

namespace WE.Deploy.Actions {
    /// <summary>
    /// Base class for Package-based actions.
    /// </summary>
    public abstract class PackageActionBase {
        /// <summary>
        /// Name of the config every package must contain; ReadIisAppConfig throws
        /// DeployPackageException when it is absent.
        /// </summary>
        public const string InstallationConfigName = "installation.config";
        /// <summary>
        /// Optional replacement, read only when IsCloudEnvironment is true; if the package lacks
        /// it, the plain installation.config is used.
        /// </summary>
        private const string InstallationConfigNameCloud = "installation-cloud.config";
        /// <summary>
        /// Pause before each retry in OperationalInstall; with the default maxRetry of 2, a call
        /// that keeps throwing waits 2 × 2500 = 5000 ms in total before the failed result is
        /// returned.
        /// </summary>
        private const int OperationalWsDelayAfterFailureMs = 2500;
        /// <summary>
        /// Pause used by Install after IIS configuration changed, before the site is started and
        /// the operational service is called.
        /// </summary>
        protected const int OperationalWsDelayAfterInstallMs = 250;

        /// <summary>
        /// Keyed by array reference, so two arrays with equal content are separate entries; the
        /// whole map is passed to WebConfigAction.Transform.
        /// </summary>
        private readonly Dictionary<string[], string> _webConfigFilters;
        /// <summary>
        /// Stored without a null check; OperationalInstall calls it only for DomainSpecific or
        /// System installations.
        /// </summary>
        private readonly IOperationalWsGateway _operationalWsGateway;

        protected DeployContext DeployContext { get; }
        /// <summary>
        /// Creates a fresh NullSysLog on each access when the context has no log, so callers never
        /// need a null check before logging.
        /// </summary>
        protected ISysLogBase Log => DeployContext.Log ?? new NullSysLog();
        protected IIisManager IisManager { get; }

        /// <summary>
        /// Rejects a missing context or parser up front because ReadIisAppConfig dereferences the
        /// parser; the gateway and IIS manager are stored as given.
        /// </summary>
        protected PackageActionBase(DeployContext deployContext, IOperationalWsGateway operationalWsGateway,
            IIisManager iisManager) {
            if (deployContext == null) {
                throw new ArgumentNullException("deployContext");
            }
            if (deployContext.InstallationConfigParser == null) {
                throw new ArgumentNullException("deployContext", "InstallationConfigParser must be set on deployContext");
            }
            this.DeployContext = deployContext;
            _operationalWsGateway = operationalWsGateway;
            _webConfigFilters = new Dictionary<string[], string>();
            IisManager = iisManager;
        }

        /// <summary>
        /// Add a web.config filter, filters are targeted by maps matching zipnames.
        /// </summary>
        /// <example>
        /// AddWebConfigFilter(new[] { "we-edm.*", "ALL" }, "ReplaceMe");
        /// </example>
        /// <param name="filter"> Zipname to path mapping, exact zipname matches in any depth or * for all remaining matches. </param>
        /// <param name="replace"> Transform to apply in the web.config. </param>
        public void AddWebConfigFilter(string[] filter, string replace = null) {
            // Dictionary.Add throws ArgumentException if this same array instance was already
            // registered; a null replace value is accepted.
            _webConfigFilters.Add(filter, replace);
        }

        /// <summary>
        /// Reads installation.config from the unzipped package and may swap in the cloud variant.
        /// It derives the zip name from the package path and passes everything to the parser. It
        /// throws instead of returning null, so callers can use the result directly.
        /// </summary>
        protected IisAppConfig ReadIisAppConfig(IUnzipAction unzipAction, string version = "", bool isSlot = false, bool createSlotApplication = false) {
            var installationConfig = unzipAction.ReadTextFile(InstallationConfigName);
            if (installationConfig == null) {
                throw new DeployPackageException("missing installation.config in " + unzipAction.Path);
            }
            if (IsCloudEnvironment()) {
                var installationCloudConfig = unzipAction.ReadTextFile(InstallationConfigNameCloud);
                if (installationCloudConfig != null) {
                    // If no file exist, go ahead with original in installation.config
                    installationConfig = installationCloudConfig;
                }
            }

            // Falls back to the full path, then to an empty string, so the regex below never
            // receives null.
            var packageName = Path.GetFileName(unzipAction.Path) ?? unzipAction.Path ?? string.Empty;
            // Strips only a trailing .zip in any letter case, e.g. a package file we-edm.ZIP gives
            // zip name we-edm.
            var zipName = Regex.Replace(packageName, @"\.zip$", "", RegexOptions.IgnoreCase);

            // version, isSlot and createSlotApplication pass through unchanged to the parser.
            var config = DeployContext.InstallationConfigParser.Parse(zipName, installationConfig, version, isSlot, createSlotApplication);
            if (config == null) {
                throw new DeployConfigException("unable to parse installation.config in " + unzipAction.Path);
            }
            return config;
        }

        /// <summary>
        /// On a mismatch it logs the reason at debug level and returns false with a Success = true
        /// result holding one "Check role" step, so a skip counts as a successful no-op; on a match
        /// operationalResult stays null.
        /// </summary>
        protected bool CheckRole(IisAppConfig appConfig, out OperationalWsResult operationalResult) {
            operationalResult = null;
            var skipReason = CheckRole(appConfig);
            if (skipReason != null) {
                Log.ReportDebug(skipReason);
                operationalResult = new OperationalWsResult { Success = true };
                operationalResult.Steps.Add(new OperationalWsResultStep { Message = skipReason, Name = "Check role" });
                return false;
            }
            return true;
        }

        /// <returns>Reason of roles mismatch or null if no mismatch</returns>
        private string CheckRole(IisAppConfig appConfig) {
            // Exclusions are checked first: if this server has any listed exclude role, the app is
            // skipped whatever its positive roles say.
            var excludedRoles =
                appConfig.ExcludeRoles
                    .Where(role => DeployContext.EnvironmentConfigRepository.HaveExcludeRole(role))
                    .ToArray();
            if (excludedRoles.Length > 0) {
                // E.g. a service excluded on roles DB and Web produces "...this service is never
                // installed on db and web servers".
                return string.Format(
                    "Skipping installation of {0}, this {1} is never installed on {2} servers",
                    appConfig.ZipName,
                    GetTypeString(appConfig.Type),
                    GetRolesString(excludedRoles));
            }

            // If app is movable, check if we are overriding roles for this instance
            var roles = appConfig.Roles;
            // Environment override roles replace the package's roles only for movable apps, and
            // only when at least one override exists.
            if (appConfig.Movable) {
                var overrideRoles = DeployContext.EnvironmentConfigRepository.GetOverrideRoles(appConfig.ZipName).ToList();
                if (overrideRoles.Any()) {
                    roles = overrideRoles;
                }
            }

            // Skips when the server has none of the roles; All over an empty role list is true, so
            // an app with no roles is skipped here.
            if (roles.All(role => !DeployContext.EnvironmentConfigRepository.HaveRole(role))) {
                // Padding keeps the sentence readable: "is movable and currently installed" or "is
                // installed".
                var moveString = appConfig.Movable ? " movable and currently " : " ";
                return string.Format(
                    "Skipping installation of {0}, this {1} is{2}installed on {3} servers",
                    appConfig.ZipName,
                    GetTypeString(appConfig.Type),
                    moveString,
                    GetRolesString(roles));
            }

            return null;
        }

        /// <summary>
        /// Same skip-as-success pattern as CheckRole, with the step named "Check country".
        /// </summary>
        protected bool CheckCountry(IisAppConfig appConfig, out OperationalWsResult operationalResult) {
            operationalResult = null;
            var skipReason = CheckCountry(appConfig);
            if (skipReason != null) {
                Log.ReportDebug(skipReason);
                operationalResult = new OperationalWsResult { Success = true };
                operationalResult.Steps.Add(new OperationalWsResultStep { Message = skipReason, Name = "Check country" });
                return false;
            }
            return true;
        }

        /// <returns>Reason of countries mismatch or null if no mismatch</returns>
        private string CheckCountry(IisAppConfig appConfig) {
            // An empty country list means no restriction; otherwise the server must have at least
            // one of the listed countries.
            if (appConfig.Countries.Any() && appConfig.Countries.All(country => !DeployContext.EnvironmentConfigRepository.HaveCountry(country))) {
                return string.Format(
                    "Skipping installation of {0}, this {1} is installed for {2} installations",
                    appConfig.ZipName,
                    GetTypeString(appConfig.Type),
                    GetLanguagesString(appConfig.Countries));
            }

            return null;
        }

        protected bool CheckFeatureTrigger(IisAppConfig appConfig, out OperationalWsResult operationalResult) {
            operationalResult = null;
            var skipReason = CheckFeatureTrigger(appConfig);
            if (skipReason != null) {
                Log.ReportDebug(skipReason);
                operationalResult = new OperationalWsResult { Success = true };
                operationalResult.Steps.Add(new OperationalWsResultStep { Message = skipReason, Name = "Check featureTrigger" });
                return false;
            }
            return true;
        }

        /// <returns>Reason of feature trigger mismatch or null if no mismatch</returns>
        private string CheckFeatureTrigger(IisAppConfig appConfig) {
            // No trigger configured means the app is not gated by license.
            if (string.IsNullOrEmpty(appConfig.FeatureTrigger)) {
                return null;
            }

            // The feature only has to be enabled for one of the environment's domains; with no
            // domains Any is false and the app is skipped.
            var hasFeatureTrigger = DeployContext.EnvironmentDomains.Any(domain => FeatureControl.HasFeature(domain.DomainId, appConfig.FeatureTrigger));
            if (!hasFeatureTrigger) {
                return string.Format(
                    "Skipping installation of {0}, this application is not enabled in license",
                    appConfig.ZipName);
            }

            return null;
        }

        /// <summary>
        /// Maps the app type to the noun used in skip messages; any type not listed reads as
        /// "application".
        /// </summary>
        public static string GetTypeString(IisAppType type) {
            switch (type) {
                case IisAppType.Batch:
                    return "batch";
                case IisAppType.IisApplication:
                    return "IIS application";
                case IisAppType.WindowsService:
                    return "service";
                case IisAppType.Database:
                    return "database";
                default:
                    return "application";
            }
        }

        /// <summary>
        /// Lower-cases each role before joining, e.g. [Web, Batch, DB] becomes "web, batch and db".
        /// </summary>
        public static string GetRolesString(IEnumerable<string> roles) {
            return GetFriendlyList(roles.Select(r => r.ToLowerInvariant()).ToList());
        }

        /// <summary>
        /// Turns country codes into language names for messages, e.g. [se, no] becomes "Swedish and
        /// Norwegian".
        /// </summary>
        public static string GetLanguagesString(IEnumerable<string> countries) {
            return GetFriendlyList(countries.Select(GetLanguage).ToList());
        }

        /// <summary>
        /// Case-insensitive match on three codes; any other code is returned unchanged.
        /// </summary>
        private static string GetLanguage(string countryCode) {
            if (countryCode.Equals("se", StringComparison.InvariantCultureIgnoreCase)) {
                return "Swedish";
            }

            if (countryCode.Equals("fi", StringComparison.InvariantCultureIgnoreCase)) {
                return "Finnish";
            }

            if (countryCode.Equals("no", StringComparison.InvariantCultureIgnoreCase)) {
                return "Norwegian";
            }

            return countryCode;
        }

        /// <summary>
        /// Joins with ", " between items and " and " before the last: one item gives "a", two give
        /// "a and b", three give "a, b and c", and an empty list gives an empty string.
        /// </summary>
        private static string GetFriendlyList(IReadOnlyList<string> list) {
            var roleList = string.Empty;
            for (var i = 0; i < list.Count; i++) {
                var role = list[i];
                if (i == 0) {
                    roleList += role;
                }
                else if (i == list.Count - 1) {
                    roleList += " and " + role;
                }
                else {
                    roleList += ", " + role;
                }
            }

            return roleList;
        }

        /// <summary>
        /// True only when the repository exists, defines the variable and its value parses as true;
        /// bool.Parse throws on non-boolean text, and that exception propagates out of
        /// ReadIisAppConfig.
        /// </summary>
        private bool IsCloudEnvironment() {
            return DeployContext.EnvironmentConfigRepository != null &&
                   DeployContext.EnvironmentConfigRepository.HaveVariable("IsCloudEnvironment") &&
                   bool.Parse(DeployContext.EnvironmentConfigRepository.GetVariable("IsCloudEnvironment"));
        }

        /// <summary>
        /// Passes the app's RegisterVisibleInRuntimeContext setting and the movable roles, turned
        /// into a list, to a new action that uses the configuration manager.
        /// </summary>
        protected void AddVisibleInRuntimeContext(IisAppConfig appConfig, IEnumerable<string> movableRoles) {
            var visible = new VisibleInRuntimeContextAction(DeployContext.ConfigurationManager);
            visible.RegisterVisibleInRuntimeContext(appConfig.RegisterVisibleInRuntimeContext, movableRoles.ToList());
        }

        protected void AddExtraBinaries(IisAppConfig appConfig) {
            var extraBinaries = new ExtraBinariesAction(DeployContext.EnvironmentConfigRepository, Log);
            extraBinaries.AddExtraBinaries(appConfig);
        }

        protected void ReplaceCustomAspWebFiles(IisAppConfig appConfig) {
            var customAspWeb = new CustomAspWebAction(Log, DeployContext.Os);
            customAspWeb.ReplaceCustomFiles(appConfig);
        }

        protected void PerformanceCountersInstall(IisAppConfig appConfig) {
            var performanceCounters = new PerformanceCountersAction(Log);
            performanceCounters.Install(appConfig);
        }

        /// <summary>
        /// Hands the filters collected so far and the current ProductionMode to a new
        /// WebConfigAction, so filters must be added before this call.
        /// </summary>
        protected void TransformWebConfig(IisAppConfig appConfig) {
            var webConfig = new WebConfigAction(DeployContext.EnvironmentConfigRepository, Log);
            webConfig.Transform(appConfig, _webConfigFilters, ProductionMode);
        }

        /// <summary>
        /// Machine configuration is changed only in production mode, which includes every case
        /// where ProductionMode falls back to true.
        /// </summary>
        protected void SetMachineConfiguration() {
            if (ProductionMode) {
                var machineConfig = new MachineConfigurationAction(Log);
                machineConfig.SetMachineConfiguration();
            }
        }

        protected void ExpandLocalConfigSample(string directory) {
            var localConfig = new LocalConfigAction(DeployContext.EnvironmentConfigRepository);
            localConfig.ExpandLocalConfigSample(directory);
        }

        protected void ExpandAppSettings(string directory) {
            var appSettings = new AppSettingsAction(DeployContext.EnvironmentConfigRepository);
            appSettings.ExpandAppSettings(directory);
        }

        protected void AddVersionToLocalConfig(IisAppConfig appConfig) {
            var localConfig = new LocalConfigAction(DeployContext.EnvironmentConfigRepository);
            localConfig.AddVersion(appConfig);
        }

        /// <summary>
        /// Records the package name as information, then writes an Ok "Deploy" audit entry. A
        /// failed write is logged at debug level and does not fail the deploy. Only the Log call is
        /// inside the try; AddInformation is not.
        /// </summary>
        protected void AuditLog(string zipName) {
            var log = DeployContext.AuditLog;
            log.AddInformation("Package", zipName);
            try {
                log.Log(AuditStatus.Ok, "Deploy", "Deploy");
            }
            catch (Exception ex) {
                Log.ReportDebug("Failed to log to AuditLog due to: " + ex.Message);
            }
        }

        /// <summary>
        /// Records only successful installs, and only once the configuration manager is
        /// initialised; it stores zip name, type, build id and this host's name.
        /// </summary>
        protected void AddPackageInformation(IInstallationRepository installationRepository, IisAppConfig appConfig, bool result) {
            if (result) {
                if (!DeployContext.ConfigurationManager.IsInitialized) {
                    Log.ReportDebug("Skipping add package information to package repository(metaservice uri not set?)");
                    return;
                }
                installationRepository.AddPackage(appConfig.ZipName, appConfig.Type, appConfig.BuildId, EnvironmentUtil.Hostname);
                Log.ReportDebug("Added package information with version " + appConfig.BuildId + " into Metaservice");
            }
        }

        /// <summary>
        /// Endpoint registration is best effort: if the repository is unavailable the step is
        /// skipped, and any exception while saving becomes a warning.
        /// </summary>
        protected void SaveEndpoint(IEndpointRepository endpointRepository, IisAppConfig appConfig) {
            if (!endpointRepository.Available) {
                Log.ReportDebug("Skipping registration of endpoint, endpoint repository not available (metaservice uri not set?)");
                return;
            }

            try {
                // Only apps that declare an operational web service path are registered; the
                // null-conditional also covers a missing OperationalWs.
                if (!string.IsNullOrEmpty(appConfig.OperationalWs?.Path)) {
                    endpointRepository.Save(appConfig, DeployContext.EnvironmentConfigRepository.Category);
                    Log.ReportDebug("Saved EndPoint information in Metaservice");
                }
            }
            catch (Exception ex) {
                Log.ReportWarning($"Failed to register endpoint in the metaservice at {DeployContext.ConfigurationManager.MetaServiceUri} due to {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Writes four IIS parts in order: the site's app pool, the site, the app's own pool, then
        /// the application. Returns true if any write reported a change; exceptions are logged and
        /// rethrown. purpose is appended to the log text with no separator.
        /// </summary>
        protected bool WriteIisConfig(IisAppConfig appConfig, IISSiteConfig siteConfig, string purpose = "") {
            bool returnValue = false;
            Log.ReportDebug("Write IIS configuration" + purpose);

            try {
                var appPoolName = appConfig.SiteConfig.AppPoolConfig.Name;
                var installationPath = DeployContext.EnvironmentConfigRepository.InstallationPath;

                // Whether directory permissions are set follows the
                // SetDirectoryPermissionsForAppPool variable, which is read again for each pool.
                if (IisManager.WriteIisAppPoolConfig(appPoolName, appConfig.SiteConfig.AppPoolConfig, ShouldSetDirectoryPermissions(), installationPath)) {
                    Log.ReportDebug("Write IIS configuration, application pool " + appPoolName);
                    returnValue = true;
                }
                if (IisManager.WriteIisSiteConfig(appConfig.Site, siteConfig)) {
                    Log.ReportDebug("Write IIS configuration, site " + appConfig.Site);
                    returnValue = true;
                }
                if (IisManager.WriteIisAppPoolConfig(appConfig.AppPool, appConfig.AppPoolConfig, ShouldSetDirectoryPermissions(), installationPath)) {
                    Log.ReportDebug("Write IIS configuration, application pool " + appConfig.AppPool);
                    returnValue = true;
                }
                // The application write is told whether SSL is terminated at the load balancer.
                if (IisManager.WriteIisAppConfig(appConfig, DeployContext.EnvironmentConfigRepository.LoadBalancerWithSslTermination)) {
                    Log.ReportDebug("Write IIS configuration, application " + appConfig.Path.TrimStart('/'));
                    returnValue = true;
                }
            }
            catch (Exception ex) {
                Log.ReportError("Failed to write IIS configuration due to: " + ex.Message, ex);
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// When operationalWs is false nothing happens and result.InstallResult is left untouched.
        /// When isChanged is set, it waits 250 ms and makes sure the site is started before calling
        /// the service.
        /// </summary>
        protected void Install(bool operationalWs, IisAppConfig appConfig, bool isChanged, DeployResult result) {
            if (operationalWs) {
                if (isChanged) {
                    // Giving IIS some time to reset application pool
                    Log.ReportDebug(string.Format("Sleeping {0}ms because IIS configuration changes were made", OperationalWsDelayAfterInstallMs));
                    Thread.Sleep(OperationalWsDelayAfterInstallMs);
                    IisManager.StartWebSiteIfNeeded(appConfig.Site);
                }

                result.InstallResult = OperationalInstall(appConfig);
            }
        }

        /// <summary>
        /// Retries by recursion: retry counts earlier attempts, so maxRetry 2 allows three calls in
        /// all. Only exceptions cause a retry; a returned result with Success = false is passed
        /// back unchanged. After the last failure it returns a failed result with one "Install"
        /// step instead of throwing.
        /// </summary>
        protected OperationalWsResult OperationalInstall(IisAppConfig appConfig, int maxRetry = 2, int retry = 0, bool force = false) {
            var operationalWs = appConfig.OperationalWs;
            var databaseFamily = appConfig.DatabaseFamily;
            try {
                var databaseSourceAndAdminCredentials =
                    DeployContext.EnvironmentConfigRepository.GetAdminCredentials(operationalWs.TssAdminCredentials);

                // A database family can redirect the admin source and credentials to
                // family-specific variables before the install call.
                if (!string.IsNullOrEmpty(databaseFamily)) {
                    TryChangeDatabaseSourceAndAdminCredentials(databaseSourceAndAdminCredentials, databaseFamily);
                }
                
                // Domain-specific installs receive the environment's domain and system installs
                // receive null; any other installation type is treated as nothing to install and
                // succeeds.
                if (operationalWs.Installation == OperationalWsType.DomainSpecific) {
                    return _operationalWsGateway.Install(operationalWs, DeployContext.EnvironmentConfigRepository.Domain, databaseSourceAndAdminCredentials, force);
                }
                if (operationalWs.Installation == OperationalWsType.System) {
                    return _operationalWsGateway.Install(operationalWs, null, databaseSourceAndAdminCredentials, force);
                }

                Log.ReportDebug("Skipping install, OperationalWS not configured");
                return new OperationalWsResult { Success = true };
            }
            catch (Exception ex) {
                if (retry < maxRetry) {
                    Log.ReportInformation(string.Format("Failed to install due to: {0}. Retrying in {1}ms.", ExceptionUtil.GetFriendlyMessage(ex), OperationalWsDelayAfterFailureMs));
                    // Giving the app a little time to start up before retry to avoid racing conditions
                    Thread.Sleep(OperationalWsDelayAfterFailureMs);
                    retry++;
                    return OperationalInstall(appConfig, maxRetry, retry, force);
                }
                else {
                    return new OperationalWsResult { Success = false, Steps = {
                    new OperationalWsResultStep { Name = "Install", Message = "Failed to install due to: " + ExceptionUtil.GetFriendlyMessage(ex), State = OperationalWsResultState.Failed }
                } };
                }
            }
        }

        /// <summary>
        /// Overwrites source, user and password on the given credentials object only when all three
        /// family variables are non-empty; otherwise the values from the repository stay as they
        /// are. E.g. family X reads DATABASE_DATASOURCE_X, CREATE_DB_USER_X and CREATE_DB_PASSWD_X.
        /// </summary>
        private void TryChangeDatabaseSourceAndAdminCredentials(DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials, string databaseFamily) {
            var sqlSource = DeployContext.EnvironmentConfigRepository.GetVariable("DATABASE_DATASOURCE_" + databaseFamily);
            var sqlUser = DeployContext.EnvironmentConfigRepository.GetVariable("CREATE_DB_USER_" + databaseFamily);
            var sqlPassword = DeployContext.EnvironmentConfigRepository.GetVariable("CREATE_DB_PASSWD_" + databaseFamily);

            if (!string.IsNullOrEmpty(sqlSource) && !string.IsNullOrEmpty(sqlUser) && !string.IsNullOrEmpty(sqlPassword)) {
                Log.ReportInformation($"Installation.config contains DatabaseFamily ({databaseFamily}). Changing db source/credentials");
                databaseSourceAndAdminCredentials.SqlSource = sqlSource;
                databaseSourceAndAdminCredentials.SqlUsername = sqlUser;
                databaseSourceAndAdminCredentials.SqlPassword = DecryptIfEncrypted(sqlPassword);
                Log.ReportInformation("Db source set to " + databaseSourceAndAdminCredentials.SqlSource);
            }
        }
        /// <summary>
        /// Returns the decrypted text when TitanCryptString.Decrypt reports success and the input
        /// unchanged otherwise, so plain-text values pass through.
        /// </summary>
        private static string DecryptIfEncrypted(string value) {
            if (value != null) {
                TitanCryptString titanCryptString = new TitanCryptString();

                if (titanCryptString.Decrypt(value)) {
                    value = titanCryptString.ToString();
                }
            }

            return value;
        }

        /// <summary>
        /// Evaluated on every access, not cached. An unparsable value logs a warning, an
        /// ArgumentException is swallowed without logging, and any other exception logs a warning;
        /// all three fall through to true.
        /// </summary>
        private bool ProductionMode {
            get {
                try {
                    var productionMode = DeployContext.EnvironmentConfigRepository.GetVariable("ProductionMode");
                    bool parsedValue;
                    if (bool.TryParse(productionMode, out parsedValue)) {
                        return parsedValue;
                    }

                    Log.ReportWarning("Failed to parse variable ProductionMode in EnvironmentConfigRepository, defaulting to true. Should be true or false.");
                }
                catch (ArgumentException) {
                }
                catch (Exception ex) {
                    Log.ReportWarning("Failed to read ProductionMode from EnvironmentConfigRepository, defaulting to true.", ex);
                }
                // If failed to parse variable ProductionMode or another error we default to true since ProductionMode
                // is turned off in IIS settings when this app is deployed but pre-production should always be on.
                return true;
            }
        }

        /// <summary>
        /// False unless the variable parses as true: TryParse leaves result false on failure, and
        /// any exception while reading the variable is swallowed.
        /// </summary>
        private bool ShouldSetDirectoryPermissions()
        {
            bool result = false;

            try {
                bool.TryParse(DeployContext.EnvironmentConfigRepository.GetVariable("SetDirectoryPermissionsForAppPool"), out result);
            }
            catch (Exception) {
            }

            return result;
        }
    }
}
