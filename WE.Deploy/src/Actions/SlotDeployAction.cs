/*
 * Deploys a package into the deployment slot of an IIS application and later swaps it into
 * production. DeployToSlot checks role and country, then clears and extracts the slot folder and
 * prepares its configuration. It can optionally run the operational install and diagnostics
 * through a temporary slot application, and finally writes the deployment-slot IIS config.
 * SwapSlot drains requests and parks the current production files in a sibling ".Temp" folder. It
 * then copies the deployment files into production and activates it, moves the parked files into
 * the slot path, and records the package and endpoint. DeployToSlot deletes any leftover ".Temp"
 * folder before it deploys.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Meta;
using Directory = System.IO.Directory;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// File and folder work here goes straight through System.IO on real paths, not through the
    /// deploy context's OS abstraction.
    /// </summary>
    [ExcludeFromCodeCoverage] // It won't be any better than integration tests
    public class SlotDeployAction : PackageActionBase
    {
        private readonly IInstallationRepository _installationRepository;
        private readonly IEndpointRepository _endpointRepository;
        private const string TempName = "Temp";

        /// <summary>
        /// The endpoint repository receives a command processor and the environment's machineFqdn
        /// variable when it is defined, otherwise null.
        /// </summary>
        public SlotDeployAction(DeployContext deployContext)
            : this(deployContext, new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log), new IisManager(deployContext.Log),
                new InstallationRepository(deployContext.ConfigurationManager), new MetaEndpointRepository(
                    deployContext.ConfigurationManager, new CommandProcessor(new PRIVITIA.Welfare.Common.ExecutionContext()), deployContext.EnvironmentConfigRepository.HaveVariable("machineFqdn") ? deployContext.EnvironmentConfigRepository.GetVariable("machineFqdn"): null))
        {
        }

        public SlotDeployAction(DeployContext deployContext, IOperationalWsGateway operationalWsGateway, IIisManager iisManager,
            IInstallationRepository installationRepository, IEndpointRepository endpointRepository)
            : base(deployContext, operationalWsGateway, iisManager)
        {
            _installationRepository = installationRepository;
            _endpointRepository = endpointRepository;
        }

        /// <summary>
        /// A role or country mismatch returns early with only InstallResult set, before any file or
        /// IIS change.
        /// </summary>
        public DeployResult DeployToSlot(IUnzipAction unzipAction, bool install)
        {
            var result = new DeployResult();

            var installationConfigSlot = ReadIisAppConfig(unzipAction, isSlot: true);

            OperationalWsResult operationalWsResult;
            if (!CheckRole(installationConfigSlot, out operationalWsResult))
            {
                return new DeployResult { InstallResult = operationalWsResult };
            }

            OperationalWsResult countryResult;
            if (!CheckCountry(installationConfigSlot, out countryResult))
            {
                return new DeployResult { InstallResult = countryResult };
            }

            AuditLog(installationConfigSlot.ZipName);
            // Removes a ".Temp" folder left beside the production path by an earlier swap.
            DeleteTemp(installationConfigSlot);
            StartApplicationPool(installationConfigSlot.AppPool); // In case 'local' development have stopped it and 'configsource' theen needs it to run
            AddVisibleInRuntimeContext(installationConfigSlot, DeployContext.EnvironmentConfigRepository.MovableRoles);
            SetMachineConfiguration();
            PerformanceCountersInstall(installationConfigSlot);

            // Every step after extraction takes the slot config or its physical path, so
            // extraction has to come first.
            DeployBinaries(installationConfigSlot, unzipAction, result);
            ReplaceCustomAspWebFiles(installationConfigSlot);
            AddExtraBinaries(installationConfigSlot);
            TransformWebConfig(installationConfigSlot);
            ExpandLocalConfigSample(installationConfigSlot.PhysicalPath);
            ExpandAppSettings(installationConfigSlot.PhysicalPath);
            AddVersionToLocalConfig(installationConfigSlot);

            // With install set, a second config read with createSlotApplication is written to IIS
            // so the operational install has a live application. That application is removed
            // again, and the deployment-slot config is written in either case.
            if (install)
            {
                var appConfig = ReadIisAppConfig(unzipAction, isSlot: true, createSlotApplication: true);
                WriteIisConfig(appConfig, appConfig.SiteConfig, $", activating operational slot");

                Thread.Sleep(OperationalWsDelayAfterInstallMs); // Wait some time for IIS to configure app pool before accessing it

                result.InstallResult = OperationalInstall(appConfig, maxRetry: 2); // Don't diagnose
                Diagnose(appConfig, result); // Collect db info, though wait until after app has been deployed
                RemoveApplication(appConfig);
            }
            WriteIisConfig(installationConfigSlot, installationConfigSlot.SiteConfig, $", activating deployment slot");

            return result;
        }

        /// <summary>
        /// Order matters. Requests on the live pool are drained before files change, and production
        /// is activated before the slot pool is drained and stopped. The parked files move into the
        /// slot only after that stop. The application key comes from the parsed config's physical
        /// path.
        /// </summary>
        public DeployResult SwapSlot(string siteName, string applicationName, string appPoolName)
        {
            var deployResult = new DeployResult();
            WaitApplicationPool(appPoolName);
            var installationConfig = CopyBinarires(siteName, applicationName, deployResult);
            WriteIisConfig(installationConfig, installationConfig.SiteConfig, $", activating production slot");
            WaitSlotApplicationPool(appPoolName);
            StopSlotApplicationPool(appPoolName);
            MoveTempToSlot(installationConfig);
            AddPackageInformation(_installationRepository, installationConfig, true);
            SaveEndpoint(_endpointRepository, installationConfig);
            deployResult.ApplicationKey = ApplicationKeyAction.GetApplicationKey(installationConfig.PhysicalPath);
            return deployResult;
        }

        /// <summary>
        /// Only the IIS application is removed; its files stay, since the deployment-slot config is
        /// written straight after this call.
        /// </summary>
        private void RemoveApplication(IisAppConfig installationConfig)
        {
            Log.ReportDebug("Removed application " + installationConfig.Path);
            IisManager.RemoveIisApp(installationConfig);
        }

        /// <summary>
        /// Diagnostics replace InstallResult, and they run only when the operational install
        /// succeeded and skipping is not requested.
        /// </summary>
        private void Diagnose(IisAppConfig installationConfig, DeployResult deployResult)
        {
            if (!deployResult.InstallResult.Success || SkipDiagnostics())
            {
                return;
            }
            var diagnoseAction = new DiagnoseAction(DeployContext);
            deployResult.InstallResult = diagnoseAction.Diagnose(installationConfig, "install");
        }

        /// <summary>
        /// Returns true only when the variable exists and bool.TryParse reads it as true: "True" or
        /// "true" skip, while "yes", "1" or an unparsable value do not.
        /// </summary>
        private bool SkipDiagnostics()
        {
            var environmentConfigRepository = DeployContext.EnvironmentConfigRepository;
            if (environmentConfigRepository != null && environmentConfigRepository.HaveVariable("INSTALL_SKIP_DIAGNOSTICS"))
            {
                if (bool.TryParse(environmentConfigRepository.GetVariable("INSTALL_SKIP_DIAGNOSTICS"), out var skip))
                {
                    return skip;
                }
            }
            return false;
        }

        private string GetPhysicalPath(string siteName, string applicationName)
        {
            return IisManager.GetPhysicalPath(siteName, applicationName);
        }

        private void StartApplicationPool(string appPoolName)
        {
            IisManager.StartAppPoolIfExists(appPoolName);
            Log.ReportDebug("Started application pool " + appPoolName);
        }

        /// <summary>
        /// Waits a fixed 250 ms before stopping the slot pool, whose name is derived from the
        /// production pool name; a null name is passed on as an empty string.
        /// </summary>
        private void StopSlotApplicationPool(string appPoolName)
        {
            var appPoolNameSlot = IisAppConfig.GetSlotApplicationPoolName(appPoolName);
            const int retryIntervalInMilliSeconds = 250;
            Log.ReportDebug($"Sleeping {retryIntervalInMilliSeconds} ms before stopping application pool {appPoolNameSlot}");
            Thread.Sleep(retryIntervalInMilliSeconds);
            IisManager.StopAppPool(appPoolNameSlot ?? "");
            Log.ReportDebug("Stopped application pool " + appPoolNameSlot);
        }

        private void WaitApplicationPool(string appPoolName)
        {
            IisManager.WaitForRequests(appPoolName);
            Log.ReportDebug("No ongoing requests on application pool " + appPoolName);
        }

        /// <summary>
        /// Uses the slot pool name derived from the given pool name, with null passed on as an
        /// empty string.
        /// </summary>
        private void WaitSlotApplicationPool(string appPoolName)
        {
            var appPoolNameSlot = IisAppConfig.GetSlotApplicationPoolName(appPoolName);
            IisManager.WaitForRequests(appPoolNameSlot ?? "");
            Log.ReportDebug("No ongoing requests on application pool " + appPoolNameSlot);
        }

        /// <summary>
        /// Clears any old ".Temp", moves the current production files into it, and copies the whole
        /// deployment folder over production with overwrite. It then parses the installation config
        /// found in the deployment folder.
        /// </summary>
        private IisAppConfig CopyBinarires(string siteName, string applicationName, DeployResult deployResult)
        {
            var physicalPath = GetPhysicalPath(siteName, applicationName);
            var physicalPathSlot = IisAppConfig.GetProdPhysicalPath(physicalPath);
            var unzipResult = new UnzipResult();
            var tempPhysicalDirectory = physicalPathSlot + ".Temp";
            if (Directory.Exists(tempPhysicalDirectory))
            {
                Directory.Delete(tempPhysicalDirectory, true);
            }
            Move(physicalPathSlot, tempPhysicalDirectory);
            // The logged count includes folder names as well as file names.
            CopyDirectory(physicalPath, physicalPathSlot, unzipResult);
            deployResult.UnzipResult = unzipResult;
            Log.ReportDebug($"Copied {unzipResult.FilesExtracted.Count} files from deployment to production slot {physicalPathSlot}");
            var installationConfigContent = File.ReadAllText(Path.Combine(physicalPath, InstallationConfigName));
            return DeployContext.InstallationConfigParser.Parse(applicationName, installationConfigContent, string.Empty, false);
        }

        /// <summary>
        /// Moves file by file rather than renaming the directory. The destination is created, and
        /// each subfolder is recreated, filled recursively, then deleted once empty. A missing
        /// source does nothing, and the source root itself stays in place, emptied. A same-named
        /// file already in the destination makes File.Move throw.
        /// </summary>
        private static void Move(string sourcePath, string desitinationPath)
        {
            if (!Directory.Exists(sourcePath))
            {
                return;
            }

            Directory.CreateDirectory(desitinationPath);
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                var tempServerPath = Path.Combine(desitinationPath, Path.GetFileName(file));
                File.Move(file, tempServerPath);
            }

            //move sub directories and their contents to new location
            foreach (var folder in Directory.GetDirectories(sourcePath))
            {
                var destinationSubFolder = Path.Combine(desitinationPath, Path.GetFileName(folder));
                Directory.CreateDirectory(destinationSubFolder);
                Move(folder, destinationSubFolder);
                Directory.Delete(folder);
            }
        }

        /// <summary>
        /// Throws DirectoryNotFoundException for a missing source and overwrites existing files.
        /// FilesExtracted receives bare names: each file, plus each subfolder after its contents.
        /// For example, 3 root files and one subfolder holding 2 files add 6 entries.
        /// </summary>
        private static void CopyDirectory(string sourcePath, string destinationPath, UnzipResult unzipResult)
        {
            var sourceDirectory = new DirectoryInfo(sourcePath);

            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory not found: " + sourceDirectory.FullName);
            }

            DirectoryInfo[] folders = sourceDirectory.GetDirectories();

            Directory.CreateDirectory(destinationPath);

            foreach (FileInfo file in sourceDirectory.GetFiles())
            {
                string temporaryPath = Path.Combine(destinationPath, file.Name);
                file.CopyTo(temporaryPath, true);
                unzipResult.FilesExtracted.Add(file.Name);
            }

            foreach (DirectoryInfo folder in folders)
            {
                string folderPath = Path.Combine(destinationPath, folder.Name);
                CopyDirectory(folder.FullName, folderPath, unzipResult);
                unzipResult.FilesExtracted.Add(folder.Name);
            }
        }

        /// <summary>
        /// Deletes the slot folder recursively, then moves the production files parked in ".Temp"
        /// into the slot path and removes the emptied temp folder.
        /// </summary>
        private void MoveTempToSlot(IisAppConfig installationConfig)
        {
            var slotPhysicalPath = IisAppConfig.GetSlotPhysicalPath(installationConfig.PhysicalPath) ?? "";
            Directory.Delete(slotPhysicalPath, true);
            // This is the same ".Temp" name that CopyBinarires built from the production path,
            // since the parsed config points at production.
            var tempPhysicalDirectory = installationConfig.PhysicalPath + ".Temp";
            Move(tempPhysicalDirectory, slotPhysicalPath);
            if (Directory.Exists(tempPhysicalDirectory))
            {
                Directory.Delete(tempPhysicalDirectory);
            }
        }

        private void DeleteTemp(IisAppConfig installationConfigSlot)
        {
            var prodPhysicalPath = IisAppConfig.GetProdPhysicalPath(installationConfigSlot.PhysicalPath);
            var tempPhysicalDirectory = prodPhysicalPath + ".Temp";
            if (Directory.Exists(tempPhysicalDirectory))
            {
                Directory.Delete(tempPhysicalDirectory, true);
            }
        }

        /// <summary>
        /// The slot folder is wiped and recreated before extraction, so no file from an earlier
        /// deployment survives.
        /// </summary>
        private void DeployBinaries(IisAppConfig installationConfig, IUnzipAction unzipAction, DeployResult deployResult)
        {
            if (Directory.Exists(installationConfig.PhysicalPath))
            {
                Directory.Delete(installationConfig.PhysicalPath, true);
            }
            Directory.CreateDirectory(installationConfig.PhysicalPath);
            deployResult.UnzipResult = unzipAction.Unzip(installationConfig.PhysicalPath);
            Log.ReportDebug($"Extracted {deployResult.UnzipResult.FilesExtracted.Count} files to deployment slot {installationConfig.PhysicalPath}");
        }
    }
}
