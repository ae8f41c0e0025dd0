/*
 * Deploys one unzipped package to the local machine according to the type given in its IIS app
 * config: an IIS application, a static web app, a Windows or TopShelf service, a batch, a
 * database, a TSS script, a plain application or a classic installer package. The public Deploy
 * reads the config, runs the role, country and feature-trigger checks, and only then marks the
 * package not installed, runs the type handler chosen in DeployInternal, moves the application,
 * records package information and saves the endpoint. Each handler extracts files through the
 * shared IUnzipAction, which must stay open for the whole call. The service handlers also manage
 * the service, its URL ACLs and its SSL bindings through the NetshAction held in a field.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.TSS;
using Microsoft.Web.Administration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// Drives every package type through one entry point; the two constructors differ only in
    /// whether the collaborators are built here or passed in.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeployAction : PackageActionBase, IDeployAction
    {
        /// <summary>
        /// Receives the package's endpoint at the end of Deploy, and at the end of Install when
        /// that install succeeds.
        /// </summary>
        private readonly IEndpointRepository _endpointRepository;
        /// <summary>
        /// Receives package information after every Deploy that gets past the checks, whether or
        /// not it succeeded.
        /// </summary>
        private readonly IInstallationRepository _installationRepository;
        /// <summary>
        /// One instance per DeployAction, built from the base Log and shared by all URL ACL and SSL
        /// certificate helpers below.
        /// </summary>
        private readonly NetshAction _netshAction;
        /// <summary>
        /// Handed to each UnzipAction this class creates; it may be null, because both constructors
        /// default it to null.
        /// </summary>
        public OnFileLockedDelegate OnFileLocked { get; }

        /// <summary>
        /// Builds the default collaborators from the deploy context; the endpoint repository gets
        /// the "machineFqdn" environment variable when one is defined, and null otherwise.
        /// </summary>
        public DeployAction(DeployContext deployContext, OnFileLockedDelegate onFileLocked = null)
            : this(deployContext,
                new IisManager(deployContext.Log),
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log),
                new MetaEndpointRepository(deployContext.ConfigurationManager, new CommandProcessor(new ExecutionContext()),
                    deployContext.EnvironmentConfigRepository.HaveVariable("machineFqdn") 
                        ? deployContext.EnvironmentConfigRepository.GetVariable("machineFqdn") 
                        : null),
                new InstallationRepository(deployContext.ConfigurationManager),
                onFileLocked)
        {
        }

        /// <summary>
        /// Takes every collaborator explicitly; the IIS manager and the operational web service
        /// gateway go to the base class, and the others are kept here.
        /// </summary>
        public DeployAction(DeployContext deployContext, IIisManager iisManager, IOperationalWsGateway operationalWsGateway, IEndpointRepository endpointRepository
                    , IInstallationRepository installationRepository, OnFileLockedDelegate onFileLocked = null)
            : base(deployContext, operationalWsGateway, iisManager)
        {
            _endpointRepository = endpointRepository;
            _installationRepository = installationRepository;
            _netshAction = new NetshAction(Log);
            OnFileLocked = onFileLocked;
        }

        /// <summary>
        /// The UnzipAction is disposed as soon as the overload that takes an IUnzipAction returns,
        /// so nothing downstream may keep it.
        /// </summary>
        public DeployResult Deploy(string zipPath, string version = "", bool operationalWs = true, string sourceFileName = "")
        {
            using (var unzipAction = new UnzipAction(zipPath,Log, OnFileLocked))
            {
                return Deploy(unzipAction, version, operationalWs, sourceFileName);
            }
        }

        public DeployResult Deploy(IUnzipAction unzipAction, string version = "", bool operationalWs = true, string sourceFileName = "")
        {
            // The version argument is passed on to ReadIisAppConfig; callers that pass none use
            // the empty-string default.
            var appConfig = ReadIisAppConfig(unzipAction, version);

            OperationalWsResult result;
            // The three checks run in order and stop at the first one that fails; the DeployResult
            // returned then carries only that check's result, and nothing has been extracted or
            // changed yet.
            if (!CheckRole(appConfig, out result))
            {
                return new DeployResult { InstallResult = result };
            }

            if (!CheckCountry(appConfig, out result))
            {
                return new DeployResult { InstallResult = result };
            }

            if (!CheckFeatureTrigger(appConfig, out result))
            {
                return new DeployResult { InstallResult = result };
            }

            AuditLog(appConfig.ZipName);
            // The package is marked not installed before any files change, so an exception during
            // the type handler leaves that mark in place.
            SetNotInstalled(appConfig);

            var deployResult = DeployInternal(appConfig, unzipAction, operationalWs);

            // Moving runs after the handler whatever its outcome, and it is given the result so it
            // can see that outcome.
            MoveApplication(appConfig, unzipAction, sourceFileName, deployResult);

            // The success flag comes from the handler's result, so package information is written
            // for failed deploys too.
            AddPackageInformation(_installationRepository, appConfig, deployResult.Success);

            // Unlike Install, this saves the endpoint without checking success.
            SaveEndpoint(_endpointRepository, appConfig);

            return deployResult;
        }

        /// <summary>
        /// Reads the config from its own UnzipAction so the type is known, then runs a full Deploy
        /// with the operational web service step turned off.
        /// </summary>
        public DeployResult ReDeploy(string zipPath, string version = "", string sourceFileName = "")
        {
            IisAppConfig appConfig;
            using (var unzipAction = new UnzipAction(zipPath, Log, OnFileLocked))
            {
                appConfig = ReadIisAppConfig(unzipAction, version);
            }

            var result = Deploy(zipPath, version, false, sourceFileName);

            // Only IIS applications get the operational install afterwards, and only when the
            // deploy succeeded and actually extracted something; service types therefore get no
            // operational install at all on redeploy, because operationalWs is false.
            if (appConfig.Type == IisAppType.IisApplication && result.Success && result.UnzipResult != null)
            {
                // Unlike the call in Install, this one passes two extra arguments to
                // OperationalInstall.
                result.InstallResult = OperationalInstall(appConfig, 2, 0, true);
            }

            return result;
        }

        public OperationalWsResult Install(string zipPath, string version = "")
        {
            using (var unzipAction = new UnzipAction(zipPath,Log, OnFileLocked))
            {
                return Install(unzipAction, version);
            }
        }

        /// <summary>
        /// Runs only the operational install step for a package that is already deployed; it
        /// extracts nothing.
        /// </summary>
        public OperationalWsResult Install(IUnzipAction unzipAction, string version)
        {
            var appConfig = ReadIisAppConfig(unzipAction, version);

            var installResult = OperationalInstall(appConfig, 2);
            Log.ReportDebug("Install step completed.");

            // Wraps the install result in a DeployResult only so that DeployResult's Success
            // property decides whether the endpoint is saved.
            var result = new DeployResult
            {
                InstallResult = installResult
            };

            if (result.Success)
            {
                SaveEndpoint(_endpointRepository, appConfig);
            }

            return result.InstallResult;
        }

        /// <summary>
        /// Only IIS applications can be queried; every other package type throws
        /// NotSupportedException.
        /// </summary>
        public bool IsInstalled(string zipPath)
        {
            using (var unzipAction = new UnzipAction(zipPath,Log, OnFileLocked))
            {
                var appConfig = ReadIisAppConfig(unzipAction, string.Empty);

                bool isInstalled;
                if (appConfig.Type == IisAppType.IisApplication)
                {
                    isInstalled = IisManager.IsInstalled(appConfig);
                }
                else
                {
                    throw new NotSupportedException();
                }

                // When IIS reports the application present and its roles include movable ones, the
                // environment configuration's record for the zip name decides the answer instead.
                // IIS presence alone is then not enough.
                if (isInstalled && IisAppMovableRolesUtil.HasMovableRoles(appConfig.Roles))
                {
                    return DeployContext.EnvironmentConfigRepository.IsInstalled(appConfig.ZipName);
                }

                return isInstalled;
            }
        }

        /// <summary>
        /// Chooses the handler from appConfig.Type; an unknown type throws before any handler runs,
        /// and the debug line is written only when a handler returns normally.
        /// </summary>
        private DeployResult DeployInternal(IisAppConfig appConfig, IUnzipAction unzipAction, bool operationalWs)
        {
            DeployResult result;
            switch (appConfig.Type)
            {
                case IisAppType.IisApplication:
                    result = DeployIisApplication(unzipAction, operationalWs, appConfig, appConfig.SiteConfig);
                    break;
                case IisAppType.StaticWebApp:
                    result = DeployStaticWebApp(unzipAction, appConfig, appConfig.SiteConfig);
                    break;
                case IisAppType.WindowsService:
                    result = DeployWindowsService(unzipAction, operationalWs, appConfig);
                    break;
                case IisAppType.TopShelfService:
                    result = DeployTopShelfService(unzipAction, operationalWs, appConfig);
                    break;
                case IisAppType.Batch:
                    result = DeployBatch(unzipAction, appConfig);
                    break;
                case IisAppType.Database:
                    result = DeployDatabase(unzipAction, appConfig);
                    break;
                case IisAppType.TssScript:
                    result = DeployTssScript(unzipAction, appConfig);
                    break;
                case IisAppType.Application:
                    result = DeployApplication(unzipAction, appConfig);
                    break;
                case IisAppType.Classic:
                    result = DeployLifecareInstallerPackage(unzipAction, appConfig);
                    break;
                default:
                    throw new NotSupportedException();
            }
            Log.ReportDebug("Deploy step completed.");

            return result;
        }

        /// <summary>
        /// The IIS handler creates the physical folder if needed, then runs every file and config
        /// step while app_offline is in place.
        /// </summary>
        private DeployResult DeployIisApplication(IUnzipAction unzipAction, bool operationalWs, IisAppConfig appConfig, IisSiteConfig siteConfig)
        {
            var result = new DeployResult();

            // Runs before anything else in this handler, using the movable roles of the
            // environment configuration.
            AddVisibleInRuntimeContext(appConfig, DeployContext.EnvironmentConfigRepository.MovableRoles);

            SetMachineConfiguration();

            if (!Directory.Exists(appConfig.PhysicalPath))
            {
                Directory.CreateDirectory(appConfig.PhysicalPath);
            }

            bool isNewAppPool;

            // The finally block removes the app_offline marker even when an extraction, transform
            // or IIS write throws; the exception still reaches the caller.
            try
            {
                CreateAppOffline(appConfig);
                // Cleaning comes before extraction so any removed files are not the ones just
                // written.
                CleanIfNeeded(appConfig.PhysicalPath, appConfig, unzipAction);

                PerformanceCountersInstall(appConfig);
                ExtractFiles(unzipAction, appConfig, result);      
                
                // The replacement, binary, web.config and config-expansion steps follow
                // ExtractFiles because they work on the files in the physical path.
                ReplaceCustomAspWebFiles(appConfig);
                AddExtraBinaries(appConfig);

                TransformWebConfig(appConfig);
                ExpandLocalConfigSample(appConfig.PhysicalPath);
                ExpandAppSettings(appConfig.PhysicalPath);
                AddVersionToLocalConfig(appConfig);
                ExpandOlapConfig(appConfig);

                // WriteIisConfig is the last step under app_offline, and whether it created a new
                // application pool is passed to the install step below.
                isNewAppPool = WriteIisConfig(appConfig, siteConfig);
            }
            finally
            {
                DeleteAppOffline(appConfig);
            }

            // The install step runs only after app_offline is gone, and it gets the operationalWs
            // flag and the new-pool flag.
            Install(operationalWs, appConfig, isNewAppPool, result);
            CleanLockedFiles(appConfig);

            // The application key comes from the physical path and the configured executable.
            result.ApplicationKey = ApplicationKeyAction.GetApplicationKey(appConfig.PhysicalPath, appConfig.Executable);
            return result;
        }

        /// <summary>
        /// A static web app only gets files: no IIS configuration is written and no operational
        /// install is run.
        /// </summary>
        private DeployResult DeployStaticWebApp(IUnzipAction unzipAction, IisAppConfig appConfig, IisSiteConfig siteConfig)
        {
            AddVisibleInRuntimeContext(appConfig, DeployContext.EnvironmentConfigRepository.MovableRoles);
            // The leading slash is trimmed because Path.Combine discards its first argument when
            // the second is rooted; for example, a site path "C:\sites\main" and an app path
            // "/docs" give "C:\sites\main\docs" and not "/docs".
            var directory = Path.Combine(siteConfig.Path, appConfig.Path.TrimStart('/'));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            CleanIfNeeded(directory, appConfig, unzipAction);

            var result = new DeployResult
            {
                UnzipResult = new UnzipResult()
            };

            // The lists from the extraction are copied into the fresh UnzipResult built above
            // rather than kept as they are.
            var extractResult = unzipAction.Unzip(directory);

            result.UnzipResult.FilesExtracted.AddRange(extractResult.FilesExtracted);
            result.UnzipResult.FilesFailed.AddRange(extractResult.FilesFailed);

            return result;
        }

        /// <summary>
        /// A plain Windows service lives in WindowsServicePath\ZipName, with its executable named
        /// by appConfig.Executable inside that folder.
        /// </summary>
        private DeployResult DeployWindowsService(IUnzipAction unzipAction, bool operationalWs, IisAppConfig appConfig)
        {
            var result = new DeployResult
            {
                UnzipResult = new UnzipResult()
            };

            PerformanceCountersInstall(appConfig);
            var serviceName = appConfig.Name;
            var displayName = appConfig.DisplayName;
            var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.WindowsServicePath, appConfig.ZipName);
            var fileName = Path.Combine(directory, appConfig.Executable);
            result.ApplicationKey = ApplicationKeyAction.GetApplicationKey(directory, appConfig.Executable);

            using (var serviceManager = new ServiceManager(ScmAccessRights.AllAccess))
            {
                // Services under the old names are uninstalled first, whatever state they are in,
                // as long as they are installed.
                RemoveWindowsServiceOldNames(serviceManager, appConfig.OldNames);

                var state = serviceManager.GetState(serviceName);
                // Any state other than NotInstalled or Stopped counts as running, so the service
                // is stopped before its folder is cleaned and overwritten.
                if (state != ServiceState.NotInstalled && state != ServiceState.Stopped)
                {
                    Log.ReportDebug("Stopping service " + serviceName + " before unzipping");
                    serviceManager.Stop(serviceName);
                }

                CleanIfNeeded(directory, appConfig, unzipAction);
                result.UnzipResult = unzipAction.Unzip(directory);
                Log.ReportDebug(string.Format("Extracted {0} files.", result.UnzipResult.FilesExtracted.Count));

                ExpandLocalConfiguration(directory);
                ExpandAppSettings(directory);

                string user;
                string password;
                // The service is only created when it did not exist before; an existing one keeps
                // its registration and just has its configuration updated below.
                if (state == ServiceState.NotInstalled)
                {
                    Log.ReportInformation("Installing service " + serviceName);
                    serviceManager.Install(serviceName, displayName, fileName, appConfig.BootFlag);
                }

                // Credentials are looked up by service name and applied on every deploy, together
                // with delayed start and the three restart delays and fail-count reset from the
                // package config.
                DeployContext.EnvironmentConfigRepository.GetWindowsServiceCredentials(serviceName, out user, out password);
                Log.ReportDebug("Updating service configuration for " + serviceName);
                var config = new ServiceConfig
                {
                    ServiceName = serviceName,
                    DisplayName = displayName,
                    FileName = fileName,
                    ServiceUser = user,
                    ServicePassword = password,
                    DelayedStart = appConfig.DelayedStart,
                    Restart1DelaySeconds = appConfig.Restart1DelaySeconds,
                    Restart2DelaySeconds = appConfig.Restart2DelaySeconds,
                    Restart3DelaySeconds = appConfig.Restart3DelaySeconds,
                    ResetFailCountAfterSeconds = appConfig.ResetFailCountAfterSeconds
                };
                serviceManager.SetConfig(config);

                // Here netsh is updated on every deploy; the users removed with the old paths
                // become the URL ACL user when the service has no configured user.
                var removedPaths = RemoveOldNetsh(appConfig.Netsh);
                AddNewNetsh(appConfig.Netsh, GetNetshUser(removedPaths, user));

                Log.ReportDebug("Starting service " + serviceName);
                // A failure to start is not caught in this handler, so it propagates out of
                // Deploy; the TopShelf handler catches it instead.
                serviceManager.Start(serviceName);

                if (operationalWs)
                {
                    System.Threading.Thread.Sleep(OperationalWsDelayAfterInstallMs); // Give some time to the service to start 
                    // The sleep before the operational install waits
                    // OperationalWsDelayAfterInstallMs from the base class.
                    result.InstallResult = OperationalInstall(appConfig, 10);
                }
            }

            return result;
        }

        /// <summary>
        /// A TopShelf service is installed once under its own name, or, when MultiDomain is set,
        /// once for each domain the configuration manager lists.
        /// </summary>
        private DeployResult DeployTopShelfService(IUnzipAction unzipAction, bool operationalWs, IisAppConfig appConfig)
        {
            var result = new DeployResult
            {
                UnzipResult = new UnzipResult()
            };

            PerformanceCountersInstall(appConfig);

            using (var serviceManager = new ServiceManager(ScmAccessRights.AllAccess))
            {
                if (!appConfig.MultiDomain)
                {
                    var serviceName = appConfig.Name;
                    var displayName = appConfig.DisplayName;
                    var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.WindowsServicePath, appConfig.ZipName);
                    var fileName = Path.Combine(directory, appConfig.Executable);

                    // Old names are removed by their bare names in this branch; the multi-domain
                    // branch removes them with the domain suffix.
                    RemoveTopShelfServiceOldNames(serviceManager, appConfig.OldNames);
                    
                    var state = serviceManager.GetState(serviceName);
                    if (state != ServiceState.NotInstalled && state != ServiceState.Stopped)
                    {
                        Log.ReportDebug("Stopping service " + serviceName + " before unzipping");
                        serviceManager.Stop(serviceName);
                    }

                    CleanIfNeeded(directory, appConfig, unzipAction);
                    result.UnzipResult = unzipAction.Unzip(directory);
                    // Only the local configuration is expanded here; unlike the Windows service
                    // handler, app settings are not.
                    ExpandLocalConfiguration(directory);

                    
                    if (state == ServiceState.NotInstalled)
                    {
                        Log.ReportInformation("Installing service " + serviceName);
                        serviceManager.InstallTopShelfService(serviceName, displayName, fileName, appConfig.BootFlag);
                    }

                    DeployContext.EnvironmentConfigRepository.GetWindowsServiceCredentials(serviceName, out var user, out var password);
                    Log.ReportDebug("Updating service configuration for " + serviceName);
                    // Unlike the Windows service handler, this configuration sets no delayed start
                    // or restart options.
                    var config = new ServiceConfig
                    {
                        ServiceName = serviceName,
                        DisplayName = displayName,
                        FileName = fileName,
                        ServiceUser = user,
                        ServicePassword = password,
                    };
                    serviceManager.SetConfig(config);


                    // Netsh is only touched when the operational web service is enabled and a path
                    // is configured for it.
                    if (operationalWs && appConfig.OperationalWs.Path != null)
                    {
                        var removedPaths = RemoveOldNetsh(appConfig.Netsh);
                        AddNewNetsh(appConfig.Netsh, GetNetshUser(removedPaths, user));
                    }

                    Log.ReportDebug("Starting service " + serviceName);
                    bool serviceStarted = false;
                    // A failure to start is logged as a warning and the deploy goes on; the
                    // operational install is then skipped.
                    try
                    {
                        serviceManager.Start(serviceName);
                        serviceStarted = true;
                    }
                    catch (Exception e)
                    {
                        Log.ReportWarning("Error starting service: " + serviceName + ", " + e.Message);
                    }                   

                    if (serviceStarted && operationalWs)
                    {
                        System.Threading.Thread.Sleep(OperationalWsDelayAfterInstallMs); // Give some time to the service to start 
                        result.InstallResult = OperationalInstall(appConfig, 2);
                    }
                }
                else
                {
                    // The original templates are captured before the loop because each domain
                    // writes its substituted values back into appConfig; without these copies the
                    // "[Domain]" placeholder would be gone after the first domain.
                    var operationalWsPath = appConfig.OperationalWs?.Path;
                    var netshOldPaths = appConfig.Netsh?.OldPaths?.ToList();
                    var netshPaths = appConfig.Netsh?.Paths?.ToList();
                    foreach (var domain in DeployContext.ConfigurationManager.ListDomains())
                    {
                        var serviceName = appConfig.Name;
                        // The instance name has the form Name$DomainId; for example, a service
                        // "Calc" and domain "D1" give "Calc$D1", and the folder becomes
                        // WindowsServicePath\D1\ZipName.
                        var serviceNameInstance = appConfig.Name + "$" + domain.DomainId;
                        var displayName = appConfig.DisplayName + " (Instance: " + domain.DomainId + ")";
                        var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.WindowsServicePath, domain.DomainId, appConfig.ZipName);
                        var fileName = Path.Combine(directory, appConfig.Executable);

                        RemoveTopShelfServiceOldNames(serviceManager, appConfig.OldNames, domain.DomainId);

                        var state = serviceManager.GetState(serviceNameInstance);
                        if (state != ServiceState.NotInstalled && state != ServiceState.Stopped)
                        {
                            Log.ReportDebug("Stopping service " + serviceNameInstance + " before unzipping");
                            serviceManager.Stop(serviceNameInstance);
                        }

                        CleanIfNeeded(directory, appConfig, unzipAction);
                        // The extraction results of all domains are combined with += into the one
                        // UnzipResult built above.
                        result.UnzipResult += unzipAction.Unzip(directory);
                        ExpandLocalConfiguration(directory);
                        // Writes the domain id into the Domain key of this instance's
                        // local.config, after the local configuration has been expanded.
                        AddDomainToLocalConfiguration(directory, domain.DomainId);

                        if (state == ServiceState.NotInstalled)
                        {
                            Log.ReportInformation("Installing service " + serviceNameInstance);
                            // The install call gets the base name plus the domain id, while the
                            // state checks, stop, credentials and start use the Name$DomainId
                            // instance name.
                            serviceManager.InstallTopShelfService(serviceName, displayName, fileName, appConfig.BootFlag, domain.DomainId);
                        }

                        DeployContext.EnvironmentConfigRepository.GetWindowsServiceCredentials(serviceNameInstance, out var user, out var password);
                        Log.ReportDebug("Updating service configuration for " + serviceNameInstance);
                        var config = new ServiceConfig
                        {
                            ServiceName = serviceNameInstance,
                            DisplayName = displayName,
                            FileName = fileName,
                            ServiceUser = user,
                            ServicePassword = password,
                        };
                        serviceManager.SetConfig(config);


                        if (operationalWs && appConfig.OperationalWs.Path != null)
                        {
                            appConfig.OperationalWs.Path = operationalWsPath.Replace("[Domain]", domain.DomainId);
                            if (appConfig.Netsh.OldPaths != null && appConfig.Netsh.OldPaths.Any())
                            {
                                // The index walks the live list, so it relies on the saved copy
                                // having the same number of entries.
                                for (var i = 0; i < appConfig.Netsh.OldPaths.Count; i++)
                                {
                                    appConfig.Netsh.OldPaths[i] = netshOldPaths[i].Replace("[Domain]", domain.DomainId);
                                }
                            }
                            if (appConfig.Netsh.Paths != null && appConfig.Netsh.Paths.Any())
                            {
                                for (var i = 0; i < appConfig.Netsh.Paths.Count; i++)
                                {
                                    appConfig.Netsh.Paths[i] = netshPaths[i].Replace("[Domain]", domain.DomainId);
                                }
                            }

                            var removedPaths = RemoveOldNetsh(appConfig.Netsh);
                            AddNewNetsh(appConfig.Netsh, GetNetshUser(removedPaths, user));
                        }

                        Log.ReportDebug("Starting service " + serviceNameInstance);
                        bool serviceStarted = false;
                        try
                        {
                            serviceManager.Start(serviceNameInstance);
                            serviceStarted = true;
                        }
                        catch (Exception e)
                        {
                            Log.ReportWarning("Error starting service: " + serviceNameInstance + ", " + e.Message);
                        }

                        if (serviceStarted)
                        {
                            if (operationalWs)
                            {
                                System.Threading.Thread.Sleep(OperationalWsDelayAfterInstallMs); // Give some time to the service to start 
                                // Each domain's operational result is added under its domain id;
                                // domains whose start failed get no entry.
                                result.Add(domain.DomainId, new DeployResult { InstallResult = OperationalInstall(appConfig, 2) });
                            }
                        }
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// A batch is extracted into BatchPath\ZipName without CleanIfNeeded, so files already in
        /// that folder that are not in the archive are not removed by this handler.
        /// </summary>
        private DeployResult DeployBatch(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var result = new DeployResult();

            var path = Path.Combine(DeployContext.EnvironmentConfigRepository.BatchPath, appConfig.ZipName);
            result.UnzipResult = unzipAction.Unzip(path);

            Log.ReportDebug(string.Format("Extracted {0} files.", result.UnzipResult.FilesExtracted.Count));

            ExpandLocalConfiguration(path);

            return result;
        }

        /// <summary>
        /// Database, TSS script and classic packages are extracted into a TempPath folder named by
        /// a type prefix plus the zip name, and that folder is handed to the matching package
        /// action.
        /// </summary>
        private DeployResult DeployDatabase(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath,
                "DatabaseDeploy_" + appConfig.ZipName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var result = new DeployResult();
            result.UnzipResult = unzipAction.Unzip(directory);

            var databasePackageAction = new DatabasePackageAction(DeployContext, appConfig, directory);
            // The unzip result is returned as it is; DatabasePackageAction.Install is not given
            // the result.
            databasePackageAction.Install();

            return result;
        }

        private DeployResult DeployTssScript(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath,
                "TssScriptDeploy_" + appConfig.ZipName);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var result = new DeployResult { UnzipResult = unzipAction.Unzip(directory) };

            var tssScriptPackageAction = new TssScriptPackageAction(DeployContext, appConfig, directory);
            // Unlike the database handler, the TSS script action receives the result, so it can
            // add to it.
            tssScriptPackageAction.Install(result);

            return result;
        }

        /// <summary>
        /// A plain application goes either to the shared installation path or to its own
        /// ApplicationPath\ZipName folder, depending on ExtractToInstallationPath.
        /// </summary>
        private DeployResult DeployApplication(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            Regex extractFilter = null;
            string applicationPath;

            if (appConfig.ExtractToInstallationPath)
            {
                // SD-101534 - Currently LifeCare Installation page only does limited parsing of installation.config and it does not check for any INI files.  Preventing from being packaged at this time.
                extractFilter =
                    new Regex("installation.config|ComServer.txt", RegexOptions.None, TimeSpan.FromSeconds(20));
                applicationPath = DeployContext.EnvironmentConfigRepository.InstallationPath;
            }
            else
            {
                applicationPath = Path.Combine(DeployContext.EnvironmentConfigRepository.ApplicationPath, appConfig.ZipName);
            }

            if (!Directory.Exists(applicationPath))
            {
                Directory.CreateDirectory(applicationPath);
            }

            // Cleaning is skipped for the shared installation path and done only for the
            // application's own folder.
            if (!appConfig.ExtractToInstallationPath)
            {
                CleanIfNeeded(applicationPath, appConfig, unzipAction);
            }

            var result = new DeployResult { UnzipResult = unzipAction.Unzip(applicationPath, extractFilter, true) };
            Log.ReportDebug(string.Format("Extracted {0} files.", result.UnzipResult.FilesExtracted.Count));

            // Register the component on the server
            var comServerFileContents = unzipAction.ReadTextFile("ComServer.txt");
            if (comServerFileContents != null)
            {
                var paths = unzipAction.GetFilePaths();
                RegisterComServer(paths, comServerFileContents);
            }

            if (appConfig.ExtractToInstallationPath)
            {
                // a version of ExpandLocalConfiguration should be applied to the installationPath, with variable replacement restricted to only current directory since other iLC directories would need to remain 
                unzipAction
                    .GetFilePaths()
                    .Where(p => p.EndsWith(".sample", StringComparison.InvariantCultureIgnoreCase)) // all .sample files
                    .Select(f => Path.Combine(applicationPath, Path.GetDirectoryName(f) ?? string.Empty))
                    .ForEach(ExpandConfigFileVariables);
            }
            else
            {
                ExpandLocalConfiguration(applicationPath);
            }

            // App settings are expanded at the application path in both branches.
            ExpandAppSettings(applicationPath);

            return result;
        }

        /// <summary>
        /// Registers each archive file whose bare file name appears as a whole line of
        /// ComServer.txt, compared case-insensitively.
        /// </summary>
        private void RegisterComServer(IEnumerable<string> paths, string comServerContent)
        {
            // "\r\n" is listed first so Windows line endings split into single lines rather than
            // leaving an empty entry between "\r" and "\n".
            var lines = comServerContent.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            foreach (var path in paths)
            {
                // Only the file name is compared, so a listed name matches files with that name in
                // any folder of the archive; each match gets its own ComServer.
                if (lines.Contains(Path.GetFileName(path), StringComparer.OrdinalIgnoreCase))
                {
                    var comServer = new ComServer(DeployContext.Log);
                    comServer.Register(path, true);
                }
            }
        }

        private DeployResult DeployLifecareInstallerPackage(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var result = new DeployResult();
            var directory = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath, 
                "LifecareInstallerPackageDeploy_" + appConfig.ZipName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            result.UnzipResult = unzipAction.Unzip(directory);

            var lifecareInstallerPackageAction = new LifecareInstallerPackageAction(DeployContext, directory);
            // The installer action receives the result and null for its other two arguments.
            lifecareInstallerPackageAction.Install(result, null, null);
            return result;
        }

        /// <summary>
        /// Extracts in two passes: both pass the "Roslyn" pattern, and the second also sets the
        /// extra flag.
        /// </summary>
        private void ExtractFiles(IUnzipAction unzipAction, IisAppConfig appConfig, DeployResult result)
        {
            result.UnzipResult = unzipAction.Unzip(appConfig.PhysicalPath, new Regex("Roslyn", RegexOptions.IgnoreCase));
            if (result.UnzipResult.FilesExtracted.Count > 0)
            {
                // The first count is logged as Roslyn files only when it is nonzero.
                Log.ReportDebug(string.Format("Extracted {0} Roslyn files.", result.UnzipResult.FilesExtracted.Count));
            }
            // The second result is combined into the first with +=, so the log line below reports
            // the count after both passes.
            result.UnzipResult += unzipAction.Unzip(appConfig.PhysicalPath, new Regex("Roslyn", RegexOptions.IgnoreCase), true);
            Log.ReportDebug(string.Format("Extracted {0} files.", result.UnzipResult.FilesExtracted.Count));
        }

        private void ExpandOlapConfig(IisAppConfig appConfig)
        {
            var olapSnippetAction = new MsmdpumpConfigAction(DeployContext.EnvironmentConfigRepository);
            olapSnippetAction.Create(appConfig);
        }

        private void CleanLockedFiles(IisAppConfig appConfig)
        {
            var action = new CleanFolderAction(Log);
            action.Cleanup(appConfig);
        }

        private void MoveApplication(IisAppConfig appConfig, IUnzipAction unzipAction, string sourceFileName, DeployResult result)
        {
            var moveAction = new MovableApplicationAction(DeployContext.EnvironmentConfigRepository, Log);
            moveAction.Move(appConfig, unzipAction, sourceFileName, result);
        }

        /// <summary>
        /// Records the package as not installed through the movable application action; Deploy
        /// calls this before the type handler runs.
        /// </summary>
        private void SetNotInstalled(IisAppConfig appConfig)
        {
            var moveAction = new MovableApplicationAction(DeployContext.EnvironmentConfigRepository, Log);
            moveAction.SetInstalled(appConfig, false);
        }

        private void DeleteAppOffline(IisAppConfig appConfig)
        {
            var action = new AppOfflineAction(Log);
            action.DeleteAppOffline(appConfig);
        }

        private void CreateAppOffline(IisAppConfig appConfig)
        {
            var action = new AppOfflineAction(Log);
            // Creates the marker that DeployIisApplication always removes again in its finally
            // block.
            action.CreateAppOffline(appConfig, true);
        }

        private void CleanIfNeeded(string physicalPath, IisAppConfig appConfig, IUnzipAction unzipAction)
        {
            var cleanFolderAction = new CleanFolderAction(Log);
            cleanFolderAction.CleanIfNeeded(physicalPath, appConfig, unzipAction);
        }

        /// <summary>
        /// Sets the value of the single add element whose key is Domain, and saves only when such
        /// an element exists; SingleOrDefault throws if the key appears more than once.
        /// </summary>
        private static void AddDomainToLocalConfiguration(string serviceDirectory, string domainId)
        {
            var configPath = Path.Combine(serviceDirectory, "local.config");
            // XDocument.Load throws if local.config is missing, and that exception stops the whole
            // multi-domain deploy.
            var doc = XDocument.Load(configPath);
            var entry = doc.Descendants("add").SingleOrDefault(x => (string)x.Attribute("key") == "Domain")?.Attribute("value");
            if(entry != null)
            {
                entry.Value = domainId;
                doc.Save(configPath);
            }
        }

        /// <summary>
        /// Expands the local config sample first and then the other config samples, both in the
        /// given directory, using the environment configuration.
        /// </summary>
        private void ExpandLocalConfiguration(string directory)
        {
            var localConfigAction = new LocalConfigAction(DeployContext.EnvironmentConfigRepository);
            localConfigAction.ExpandLocalConfigSample(directory);

            var configFileAction = new ConfigFileAction(DeployContext.EnvironmentConfigRepository);
            configFileAction.ExpandConfigSamples(directory);
        }

        /// <summary>
        /// Only files ending in ".config.sample" directly in the given folder are expanded, and
        /// subfolders are not searched.
        /// </summary>
        private void ExpandConfigFileVariables(string path)
        {
            //SD-25690 fix for windows service/USS with dynamic config
            foreach (var file in Directory.GetFiles(path, "*.config.sample"))
            {
                // The output drops the ".sample" suffix; for example, "web.config.sample" becomes
                // "web.config".
                var outputPath = file.Substring(0, file.Length - ".sample".Length);

                var localConfigAction = new LocalConfigAction(DeployContext.EnvironmentConfigRepository);
                try
                {
                    localConfigAction.Expand(file, outputPath);
                }
                catch (Exception e)
                {
                    // A failed file is only logged, so the remaining samples in the folder are
                    // still expanded.
                    Log.ReportWarning("Failed to expand " + Path.GetFileName(file).ToLower() + ": " + e.Message);
                }
            }
        }

        private void RemoveWindowsServiceOldNames(IServiceManager manager, IEnumerable<string> oldNames)
        {
            foreach (var name in oldNames)
            {
                if (manager.GetState(name) != ServiceState.NotInstalled)
                {
                    Log.ReportInformation("Removing old service " + name);
                    manager.Uninstall(name);
                }
            }
        }

        /// <summary>
        /// With no instance the bare old name is checked and uninstalled; with an instance the name
        /// gets the $instance suffix, as in "Old$D1", although the log line shows only the bare
        /// name.
        /// </summary>
        private void RemoveTopShelfServiceOldNames(IServiceManager manager, IEnumerable<string> oldNames, string instance = "")
        {
            foreach (var name in oldNames)
            {
                if (instance.IsNullOrEmpty())
                {
                    if (manager.GetState(name) != ServiceState.NotInstalled)
                    {
                        Log.ReportInformation("Removing old service " + name);
                        manager.Uninstall(name);
                    }
                }
                else
                {
                    if (manager.GetState(name + "$" + instance) != ServiceState.NotInstalled)
                    {
                        Log.ReportInformation("Removing old service " + name);
                        manager.Uninstall(name + "$" + instance);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every URL ACL registered under each old path and returns the removed entries
        /// with their users, so GetNetshUser can reuse a user; null or empty OldPaths returns an
        /// empty list.
        /// </summary>
        private List<NetshPath> RemoveOldNetsh(NetshConfig netshConfig)
        {
            var netshPaths = new List<NetshPath>();
            if (netshConfig.OldPaths == null || !netshConfig.OldPaths.Any())
            {
                return netshPaths;
            }

            Log.ReportDebug("Removing old netsh path");
            foreach (var path in netshConfig.OldPaths)
            {
                var oldNetshPaths = _netshAction.GetPaths(path);
                foreach (var oldNetshPath in oldNetshPaths)
                {
                    netshPaths.Add(oldNetshPath);
                    _netshAction.DeletePath(oldNetshPath.Path);
                }
            }
            return netshPaths;
        }

        /// <summary>
        /// A blank service user falls back to the first removed path that has a user; for example,
        /// a blank user with removed users "" and "NT SERVICE\Calc" gives "NT SERVICE\Calc", and
        /// with no such path the result is null.
        /// </summary>
        private static string GetNetshUser(IEnumerable<NetshPath> removedPaths, string serviceUser)
        {
            return string.IsNullOrWhiteSpace(serviceUser) ?
                removedPaths.Where(path => !string.IsNullOrWhiteSpace(path.User)).Select(path => path.User).FirstOrDefault() :
                serviceUser;
        }

        /// <summary>
        /// The URL ACLs are updated before the SSL certificates.
        /// </summary>
        private void AddNewNetsh(NetshConfig netshConfig, string user)
        {
            AddNewNetshUrlAcl(netshConfig, user);
            AddNewNetshSslCertificate(netshConfig);
        }

        private void AddNewNetshUrlAcl(NetshConfig netshConfig, string user)
        {
            if (netshConfig.Paths == null || !netshConfig.Paths.Any())
            {
                return;
            }

            Log.ReportDebug("Verifying netsh path");
            foreach (var netshPath in netshConfig.Paths)
            {
                var uri = _netshAction.GetUriFromPath(netshPath);
                // The scheme depends only on whether the environment configuration gives a
                // certificate thumbprint for the port: https if it does and http if not.
                var schemeToUse = string.IsNullOrWhiteSpace(DeployContext.EnvironmentConfigRepository.GetPortCertificateThumbprint(uri.Port)) ?
                    Uri.UriSchemeHttp : Uri.UriSchemeHttps;

                // Replace existing URLACLs on this port with correct scheme
                var existingPaths = _netshAction.GetPaths(uri.Port);
                var pathsToAdd = new List<NetshPath>();
                // The existing ACLs on the port are read once; any with the other scheme are
                // deleted in this loop and re-added with the right scheme and their old user in
                // the next.
                foreach (var existingPath in existingPaths)
                {
                    var existingUri = _netshAction.GetUriFromPath(existingPath.Path);
                    // Add path with correct scheme if not already present
                    if (!schemeToUse.Equals(existingUri.Scheme))
                    {
                        var pathWithScheme = _netshAction.GetPathWithScheme(existingPath.Path, schemeToUse);
                        pathsToAdd.Add(new NetshPath { Path = pathWithScheme, User = existingPath.User });
                        _netshAction.DeletePath(existingPath.Path);
                    }
                }
                foreach (var pathToAdd in pathsToAdd)
                {
                    _netshAction.AddPath(pathToAdd.Path, pathToAdd.User);
                }

                // Add URLACL for this path
                var pathWithNewUser = _netshAction.GetPathWithScheme(netshPath, schemeToUse);
                _netshAction.AddPath(pathWithNewUser, user);
            }
        }

        /// <summary>
        /// Brings each configured port's SSL certificate in line with the thumbprint the
        /// environment configuration requires.
        /// </summary>
        private void AddNewNetshSslCertificate(NetshConfig netshConfig)
        {
            if (netshConfig.Paths == null || !netshConfig.Paths.Any())
            {
                return;
            }

            Log.ReportDebug("Verifying netsh SSL certificate");
            foreach (var netshPath in netshConfig.Paths)
            {
                var uri = _netshAction.GetUriFromPath(netshPath);
                var existingCertificates = _netshAction.GetSslCertificates(uri.Port);         
                // Only the binding whose application id matches the NetshAction's counts as
                // current; if there is none, the current thumbprint is empty and the current
                // scheme is http.
                var currentCertificateThumbprint = existingCertificates.FirstOrDefault(c => c.ApplicationId.Equals(_netshAction.ApplicationId, StringComparison.InvariantCultureIgnoreCase))?.CertificateThumbprint ?? string.Empty;
                var requiredCertificateThumbprint = DeployContext.EnvironmentConfigRepository.GetPortCertificateThumbprint(uri.Port) ?? string.Empty;

                // If SSL is enabled then add cert to port and bind port to IP
                var currentScheme = string.IsNullOrWhiteSpace(currentCertificateThumbprint) ? Uri.UriSchemeHttp : Uri.UriSchemeHttps;
                var requiredScheme = string.IsNullOrWhiteSpace(requiredCertificateThumbprint) ? Uri.UriSchemeHttp : Uri.UriSchemeHttps;
                // Nothing is done when both the scheme and the thumbprint match, compared
                // case-insensitively; for example, "AB12" against "ab12" is left alone.
                if (currentScheme.Equals(requiredScheme) && currentCertificateThumbprint.Equals(requiredCertificateThumbprint, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                // This call runs even when the required thumbprint is empty, which is the case
                // when the port should move to http.
                _netshAction.SetSslCertificateForPort(requiredCertificateThumbprint, uri.Port);
                if (requiredScheme != Uri.UriSchemeHttps)
                {
                    continue;
                }

                var ipPort = $"0.0.0.0:{uri.Port}";
                if (existingCertificates.Any(c => c.IpPort.Equals(ipPort, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }

                _netshAction.AddSslCertificate(requiredCertificateThumbprint, ipPort);                
            }
        }
    }
}
