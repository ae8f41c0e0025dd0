/*
 * Deploys, redeploys, diagnoses and removes IIS application packages by driving the WE.Deploy
 * actions. Each operation builds a fresh DeployContext through CreateDeployContext, which combines
 * the environment configuration (scoped to a domain and subsystem), the IIS configuration
 * directory, an installation.config parser and the package directory. A deploy checks that the
 * file exists, builds a DeployAction with optional web.config filters for session state and
 * machine keys, checks the zip, deploys it and checks the result. Diagnostics run only after a
 * deploy that succeeded and unzipped something. Diagnostic failures are raised as ActionException,
 * while remove failures are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// Collection of methods for handling of IIS applications.
    /// </summary>
    public class IisManager : IIisManager
    {
        /// <summary>
        /// Settings and collaborators fixed at construction and reused to build every
        /// DeployContext.
        /// </summary>
        private readonly ILog _log;
        private readonly IConfigurationManager _configurationManager;
        private readonly IInstallationParameters _installationParameters;
        private readonly InstallationDirectories _installationDirectories;
        private readonly ILicenseHandler _licenseHandler;
        private readonly SubSystem _subSystem;
        private readonly IExecutionContext _executionContext;
        /// <summary>
        /// Overrides the package repository folder when set; when null, the IIS applications folder
        /// under the target directory is used.
        /// </summary>
        private readonly string _iisApplicationDirectory;
        private readonly AdminCredentials _adminCredentials;

        /// <summary>
        /// A null domainId gives a system-level context; the per-domain diagnostics pass the
        /// domain's meta-domain instead.
        /// </summary>
        private DeployContext CreateDeployContext(string domainId)
        {
            // Category is the lower-cased subsystem name, or null when the subsystem is NA, so the
            // configuration is not narrowed to a subsystem.
            var configurationRepository = new EnvironmentConfigRepository(_configurationManager, _installationParameters, _installationDirectories, _licenseHandler, _adminCredentials) 
                                              {
                Domain = domainId,
                Category = _subSystem.Equals(SubSystem.NA) ? null : _subSystem.ToString().ToLower(),
            };
            
            var iisConfigRepository = new IisConfigRepositoryXml(configurationRepository, _installationDirectories.IisConfigurationDirectory);
            var parser = new InstallationConfigParser(configurationRepository, iisConfigRepository);
            // Packages are looked up in the override folder if one was given, otherwise in the
            // default IIS applications folder.
            var appRepository = new FilePackageRepository(_iisApplicationDirectory ?? _installationDirectories.IisApplicationsDirectory);

            return new DeployContext(_executionContext)
                {
                    EnvironmentConfigRepository = configurationRepository,
                    InstallationConfigParser = parser,
                    PackageRepository = appRepository,
                    Log = new SysLogWrapper(_log)
                };
        }

        /// <summary>
        /// Convenience overload that passes null for the application folder, so the default package
        /// folder is used.
        /// </summary>
        public IisManager(
            IExecutionContext executionContext,
            ILog log,
            IConfigurationManager configurationManager,
            IInstallationParameters installationParameters,
            InstallationDirectories installationDirectories,
            ILicenseHandler licenseHandler,
            SubSystem subSystem,
            AdminCredentials adminCredentials)
            : this(executionContext, log, configurationManager, installationParameters, installationDirectories, licenseHandler, subSystem, null, adminCredentials)
        {
        }

        public IisManager(
            IExecutionContext executionContext,
            ILog log,
            IConfigurationManager configurationManager, 
            IInstallationParameters installationParameters, 
            InstallationDirectories installationDirectories, 
            ILicenseHandler licenseHandler,
            SubSystem subSystem,
            string iisApplicationDirectory = null,
            AdminCredentials adminCredentials = null)
        {
            _executionContext = executionContext;
            _log = log;
            _configurationManager = configurationManager;
            _installationParameters = installationParameters;
            _installationDirectories = installationDirectories;
            _licenseHandler = licenseHandler;
            _subSystem = subSystem;
            _iisApplicationDirectory = iisApplicationDirectory;
            _adminCredentials = adminCredentials;
        }

        #region Deploy application
        /// <summary>
        /// Returns null, logging an error rather than throwing, when the file is missing; the
        /// callers take null to mean that no diagnostics should run.
        /// </summary>
        private DeployResult Deploy(string filePath, bool addStateProvider)
        {
            // Resolves a relative path against the current directory so that the existence check
            // and the deploy see the same absolute file.
            filePath = Path.GetFullPath(filePath);
            if (!File.Exists(filePath))
            {
                _log.TraceMsg(LogEventType.Error, string.Format("Failed to deploy {0}, file doesn't exist", filePath));
                return null;
            }

            // The action is built before the branch, so both the package and zip paths get the
            // same web.config filters.
            DeployAction deployAction = CreateDeployAction(addStateProvider);
            // The extension is compared in lower case, so ".XML" also takes the package branch.
            if (filePath.ToLower().EndsWith(".xml"))
            {
                // Deprecated code! Deploying package files are no longer in use. 
                _log.TraceMsg(LogEventType.Information, "Deploy package \"{0}\"", Path.GetFileNameWithoutExtension(filePath));
                var deployPackageAction = new DeployPackageAction(CreateDeployContext(null), deployAction, new NullCommandProcessor());
                // Only the file name, not the full path, is handed to the package action.
                string packageName = Path.GetFileName(filePath);
                var result = deployPackageAction.Deploy(packageName);
                result.ValidateResult(filePath);
                return result;
            }
            else
            {
                _log.TraceMsg(LogEventType.Information, "Deploy \"{0}\"", Path.GetFileNameWithoutExtension(filePath));
                // Throws ActionException for an unreadable or empty zip before the deploy action
                // touches anything.
                ValidateZipFile(filePath);
                var result = deployAction.Deploy(filePath);
                result.ValidateResult(filePath);
                return result;
            }
        }

        /// <summary>
        /// Unlike Deploy there is no .xml branch here, so every file is treated as a zip archive.
        /// </summary>
        private DeployResult ReDeploy(string filePath, bool addStateProvider)
        {
            filePath = Path.GetFullPath(filePath);
            if (!File.Exists(filePath))
            {
                _log.TraceMsg(LogEventType.Error, string.Format("Failed to redeploy {0}, file doesn't exist", filePath));
                return null;
            }

            DeployAction deployAction = CreateDeployAction(addStateProvider);
            _log.TraceMsg(LogEventType.Information, "ReDeploy \"{0}\"", Path.GetFileNameWithoutExtension(filePath));
            ValidateZipFile(filePath);
            var deployResult = deployAction.ReDeploy(filePath);
            deployResult.ValidateResult(filePath);
            return deployResult;
        }

        /// <summary>
        /// A missing file is skipped silently here, because Deploy has already logged that case.
        /// </summary>
        private void Diagnose(string filePath)
        {
            filePath = Path.GetFullPath(filePath);
            if (!File.Exists(filePath))
            {
                return;
            }

            if (filePath.ToLower().EndsWith(".xml"))
            {
                // Deprecated code! Deploying package files are no longer in use. 
                _log.TraceMsg(LogEventType.Information, "Diagnose package \"{0}\"", Path.GetFileNameWithoutExtension(filePath));
                // A package file runs both the system and the per-domain diagnostics.
                DiagnoseSystem(filePath);
                DiagnoseDomainSpecific(filePath);
            }
            else
            {
                _log.TraceMsg(LogEventType.Information, "Diagnose \"{0}\"", Path.GetFileNameWithoutExtension(filePath));
                ValidateZipFile(filePath);
                var installationConfigAction = new InstallationConfigAction(CreateDeployContext(null));
                // The operational web-service settings inside the zip decide whether diagnostics
                // are system-wide, per domain, or not needed.
                var trigger = installationConfigAction.ReadOperationalWsConfig(filePath);
                switch (trigger.Diagnostics)
                {
                    case OperationalWsType.System: DiagnoseSystem(filePath);
                        break;
                    case OperationalWsType.DomainSpecific: DiagnoseDomainSpecific(filePath);
                        break;
                    default:  _log.TraceMsg(LogEventType.Verbose,"No diagnostics needed.");
                            break;
                }
            }
        }
        #endregion


        /// <summary>
        /// Diagnostics are skipped when the deploy returned null, failed, or produced no unzip
        /// result; exceptions from the zip check or diagnostics reach the caller.
        /// </summary>
        public void DeployAndDiagnose(string filePath, bool addStateProvider)
        {
            DeployResult deployResult = Deploy(filePath, addStateProvider);
            if (deployResult != null && deployResult.Success && deployResult.UnzipResult != null)
            {
                Diagnose(filePath);
            }
        }

        public void ReDeployAndDiagnose(string filePath, bool addStateProvider)
        {
            DeployResult deployResult = ReDeploy(filePath, addStateProvider);
            if (deployResult != null && deployResult.Success && deployResult.UnzipResult != null)
            {
                Diagnose(filePath);
            }
        }
        /// <summary>
        /// Runs the same deploy without diagnostics, and the DeployResult is discarded.
        /// </summary>
        public void DeployWithoutDiagnose(string filePath, bool addStateProvider)
        {
            Deploy(filePath, addStateProvider);
        }

        /// <summary>
        /// Runs against a system-level context and throws on the first failure, joining one log
        /// message per step into the exception text.
        /// </summary>
        private void DiagnoseSystem(string filePath)
        {
            _log.TraceMsg(LogEventType.Verbose, "Diagnosing system.");
            var deployContext = CreateDeployContext(null);
            var result = Diagnose(OperationalWsType.System, filePath, deployContext, string.Empty, "install");
            if (!result.Success)
            {
                var target = Path.GetFileNameWithoutExtension(filePath);
                var messages = result.Steps.Select(step => step.GetStepsLogMessage(0))
                                           .ToList();
                string diagnoseMessage = "Diagnostics failed for \"" + target + "\":" + Environment.NewLine + string.Join(Environment.NewLine, messages);
                _log.TraceMsg(LogEventType.Verbose, diagnoseMessage);
                throw new ActionException(diagnoseMessage);
            }
        }

        /// <summary>
        /// Failures are gathered across all domains, so one failing domain does not stop the others
        /// from being checked, and a single ActionException lists every failure.
        /// </summary>
        private void DiagnoseDomainSpecific(string filePath)
        {
            var failedDiagnoseMessages = new List<string>();
            foreach (var domainId in _installationParameters.DomainNames)
            {
                // With subsystem NA every domain is checked; otherwise only domains enabled for
                // this subsystem on this server are checked.
                if (_subSystem.Equals(SubSystem.NA)                
                    || _installationParameters.IsEnabledDomain(domainId, _subSystem, InstallationParametersUtil.GetThisServer(_installationParameters)))
                {
                    _log.TraceMsg(LogEventType.Verbose, "Diagnosing domain({0}).", domainId);
                    var deployContext = CreateDeployContext(InstallationParametersUtil.GetMetaDomain(_installationParameters,
                                                                                                          domainId));
                    var result = Diagnose(OperationalWsType.DomainSpecific, filePath, deployContext, string.Empty, "install");
                    if (!result.Success)
                    {
                        var target = Path.GetFileNameWithoutExtension(filePath);
                        var messages = result.Steps.Select(step => step.GetStepsLogMessage(0))
                                             .ToList();
                        string diagnoseMessage = "Diagnostics failed for \"" + target + "\" in domain \"" + domainId + "\": " + Environment.NewLine + string.Join(Environment.NewLine, messages);
                        _log.TraceMsg(LogEventType.Verbose, diagnoseMessage);
                        failedDiagnoseMessages.Add(diagnoseMessage);
                    }
                }
            }

            if (failedDiagnoseMessages.Count > 0)
            {
                throw new ActionException(string.Join(Environment.NewLine, failedDiagnoseMessages));
            }
        }

        /// <summary>
        /// Both callers pass mode "install", so the "full" default applies only to other callers.
        /// </summary>
        private OperationalWsResult Diagnose(OperationalWsType type, string filePath, DeployContext deployContext, string version = "", string mode="full")
        {
            if (filePath.ToLower().EndsWith(".xml"))            
            {
                // Deprecated code! Deploying package files are no longer in use. 
                var diagOpsWSAction = new DiagnoseAction(deployContext);
                var diagPackageOpsWSAction = new DiagnosePackageAction(deployContext, diagOpsWSAction);
                var packageName = Path.GetFileName(filePath);
                // The package branch passes the file name with the diagnostic type, while the zip
                // branch passes the full path.
                return diagPackageOpsWSAction.Diagnose(type, packageName, string.Empty, null, version, mode);
            }
            else
            {
                var diagnoseAction = new DiagnoseAction(deployContext);
                return diagnoseAction.Diagnose(filePath, version, mode);
            }
        }

        /// <summary>
        /// A failed removal is logged as a warning and does not throw.
        /// </summary>
        public void Remove(string sourceZipPath)
        {
            _log.TraceMsg(LogEventType.Information, "Remove \"{0}\"", Path.GetFileNameWithoutExtension(sourceZipPath));
            var removeAction = new RemoveAction(CreateDeployContext(null), onFileLocked: null);
            var removeResult = removeAction.Remove(sourceZipPath);
            if (!removeResult.Success)
            {
                _log.TraceMsg(LogEventType.Warning, removeResult.Exception, removeResult.Message);
            }
        }

        /// <summary>
        /// The application folder is Sites\siteName\appName under the target directory; nothing
        /// happens when it does not exist.
        /// </summary>
        public void RemoveIisApplication(string siteName, string appName)
        {
            var path = Path.Combine(_installationDirectories.IisSitesDirectory, siteName, appName);

            var deployContext = CreateDeployContext(null);
            if (deployContext.Os.Directory.Exists(path))
            {
                _log.TraceMsg(LogEventType.Information, "Remove \"{0}\"", appName);
                string installationConfigPath = Path.Combine(path, "installation.config");
                if (File.Exists(installationConfigPath))
                {
                    // With an installation.config present, removal is driven by the parsed
                    // application configuration.
                    var iisAppConfig = ReadIisAppConfig(appName, installationConfigPath);
                    var removeAction = new RemoveAction(CreateDeployContext(null), onFileLocked: null);
                    var removeResult = removeAction.RemoveIisApplication(iisAppConfig);
                    if (!removeResult.Success)
                    {
                        _log.TraceMsg(LogEventType.Warning, removeResult.Exception, removeResult.Message);
                    }
                }
                else
                {
                    // No installation.config found. Try to guarantee this IIS application is removed.
                    TryDeleteDirectory(path, deployContext);
                }
            }
        }
        
        /// <summary>
        /// Clears attributes so read-only files can be deleted, then recurses into subfolders
        /// before deleting the folder. A file failure stops the rest of that folder, but each
        /// nested call catches its own errors, so sibling subfolders are still tried.
        /// </summary>
        private static void TryDeleteDirectory(string folderPath, DeployContext deployContext)
        {
            try
            {
                foreach (string file in deployContext.Os.Directory.GetFiles(folderPath))
                {
                    deployContext.Os.File.SetAttributes(file, FileAttributes.Normal);
                    deployContext.Os.File.Delete(file);
                }

                foreach (string folder in deployContext.Os.Directory.GetDirectories(folderPath))
                {
                    TryDeleteDirectory(folder, deployContext);
                }

                deployContext.Os.Directory.Delete(folderPath);

            }
            catch (Exception)
            {
                // try best effort.
            }
        }

        public bool IsInstalled(string sourceZipPath)
        {
            // Built without the session-state filter; the machine-key filter is still added when
            // both keys are configured.
            var deployAction = CreateDeployAction(false);
            return deployAction.IsInstalled(sourceZipPath);
        }

        public bool IsDiagnosed(string sourceZipPath)
        {
            var diagnoseAction = new DiagnoseAction(CreateDeployContext(null));
            return diagnoseAction.IsDiagnosed(sourceZipPath);
        }

        /// <summary>
        /// Throws DeployPackageException when no text is read and DeployConfigException when
        /// parsing returns null, so callers get a non-null config or an exception.
        /// </summary>
        private IisAppConfig ReadIisAppConfig(string name, string installationConfigPath)
        {
            var deployContext = CreateDeployContext(null);
            string config = deployContext.Os.File.ReadAllText(installationConfigPath);
            if (config == null)
            {
                throw new DeployPackageException(String.Format("missing installation.config in {0}", installationConfigPath));
            }

            IisAppConfig iisAppConfig;
            if ((iisAppConfig = deployContext.InstallationConfigParser.Parse(name, config, "")) == null)
            {
                throw new DeployConfigException(String.Format("unable to parse installation.config in {0}", installationConfigPath));
            }
            return iisAppConfig;
        }

        private const string MemoryCacheStateProviderXmlTemplate = "<sessionState cookieless=\"false\" regenerateExpiredSessionId=\"false\""
                                                                   + " mode=\"Custom\" customProvider=\"MemoryCacheSessionProvider\" timeout=\"@SessionTimeout\">\r\n"
                                                                   + "  <providers>\r\n"
                                                                   + "    <add name=\"MemoryCacheSessionProvider\""
                                                                   + " type=\"PRIVITIA.Welfare.Common.MemoryCache.StateProvider.MemoryCacheSessionStateStoreProvider\""
                                                                   + " writeExceptionsToEventLog=\"false\" />\r\n"
                                                                   + "  </providers>\r\n"
                                                                   + "</sessionState>";

        /// <summary>
        /// Placeholder {0} takes the validation key and {1} the decryption key.
        /// </summary>
        private const string MachineKeyXmlFmt = "<machineKey validationKey=\"{0}\" decryptionKey=\"{1}\" decryption=\"AES\" validation=\"SHA1\"/>";

        private DeployAction CreateDeployAction(bool addStateProvider)
        {
            var result = new DeployAction(CreateDeployContext(null), null);
            // The session-state filter is added only when the caller asks for it and the
            // MemoryCacheEnabled parameter (default "false") passes the IsBool check.
            if (addStateProvider && _installationParameters.GetValue("MemoryCacheEnabled", "false").IsBool())
            {
                result.AddWebConfigFilter(new[] {"system.web", "sessionState"}, GetMemoryCacheStateProviderXml());
            }

            // Each key is read for this host, falling back to the global value and then to an
            // empty string.
            string iisValidationKey = InstallationParametersUtil.GetHostValueWithGlobalFallback(_installationParameters, EnvironmentUtil.Hostname, "IisValidationKey", "");
            string iisDecryptionKey = InstallationParametersUtil.GetHostValueWithGlobalFallback(_installationParameters, EnvironmentUtil.Hostname, "IisDecryptionKey", "");
            // Both keys must be non-empty; with only one set, no machineKey element is written.
            if (!String.IsNullOrEmpty(iisValidationKey) && !String.IsNullOrEmpty(iisDecryptionKey))
            {
                result.AddWebConfigFilter(new[] { "system.web", "machineKey" }, string.Format(MachineKeyXmlFmt, iisValidationKey, iisDecryptionKey));
            }

            return result;
        }

        private string GetMemoryCacheStateProviderXml()
        {
            // Reads the timeout from system-domain configuration; for example, a value of 30 gives
            // timeout="30", and a missing key gives 90.
            if (!_configurationManager.GetReader(ConfigurationManager.SystemDomainId, null).TryGetInt("Common.Services.MemoryCache.SessionTimeoutInMinutes", out var sessionTimeout))
            {
                sessionTimeout = 90;
            }
            else
            {
                _log.TraceMsg(LogEventType.Information, "Session state timeout overridden by key Common.Services.MemoryCache.SessionTimeoutInMinutes with value {0} minutes", sessionTimeout);
            }

            return MemoryCacheStateProviderXmlTemplate.Replace("@SessionTimeout", sessionTimeout.ToString());
        }

        /// <summary>
        /// Opens the archive read-only with UTF-8 entry names and requires at least one entry. Any
        /// exception, including the empty-archive one, is rethrown as ActionException with a
        /// "Failed to open" prefix.
        /// </summary>
        private void ValidateZipFile(string srcPath)
        {
            try
            {
                using (IZipArchive za = new ZipArchive(srcPath, ZipArchiveMode.Read, new UTF8Encoding(), _log))
                {
                    if (za.Entries.Any())
                    {
                        return;
                    }

                    throw new ActionException(string.Format("Zip file \"{0}\" is empty.", srcPath));
                }
            }
            catch (Exception e)
            {
                throw new ActionException(string.Format("Failed to open \"{0}\": {1}", srcPath, e.Message));
            }
        }
    }
}
