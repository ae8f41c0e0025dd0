/*
 * Activates a tenant by reading the unpacked package's app config and switching on its type to one
 * of four install routines, each of which yields a success flag wrapped in a TenantActivation. The
 * database, script and installer routines each unzip the package into their own folder under the
 * environment's temp path, named from the zip name, and then hand that folder to a package action.
 * Hosted application installs go through the base class's operational install, forced to
 * domain-specific. Failed steps in the returned step tree are logged. Database failures are caught
 * and reported as false, and an unknown type throws NotSupportedException.
 */
using WE.Deploy.Entities;
using WE.Deploy.Gateways;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace WE.Deploy.Actions
{
    [ExcludeFromCodeCoverage]
    public class ActivateTenantAction : PackageActionBase
    {

        /// <summary>
        /// Builds the default gateway and IIS manager from the context's config repository and log,
        /// then passes them through the private constructor to the base class.
        /// </summary>
        public ActivateTenantAction(DeployContext deployContext)
            : this(deployContext, new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log), new IisManager(deployContext.Log))
        {

        }

        private ActivateTenantAction(DeployContext deployContext, IOperationalWsGateway operationalWsGateway, IIisManager iisManager)
            : base(deployContext, operationalWsGateway, iisManager)
        {

        }

        /// <summary>
        /// Object initializers run in order, so the application key is read from the physical path
        /// only after the install has run, whatever the install's outcome.
        /// </summary>
        public TenantActivation Activate(IUnzipAction unzipAction)
        {
            var appConfig = ReadIisAppConfig(unzipAction);

            switch (appConfig.Type)
            {
                case IisAppType.IisApplication:
                    {
                        return new TenantActivation
                        {
                            Success = OperationalInstall(appConfig),
                            ApplicationKey = ApplicationKeyAction.GetApplicationKey(appConfig.PhysicalPath)
                        };
                    }
                case IisAppType.Database:
                    {
                        return new TenantActivation
                        {
                            Success = DeployDatabase(unzipAction, appConfig)
                        };
                    }
                case IisAppType.TssScript:
                    {
                        return new TenantActivation
                        {
                            Success = DeployTssScript(unzipAction, appConfig)
                        };
                    }
                case IisAppType.Classic:
                    {
                        return new TenantActivation
                        {
                            Success = DeployLifecareInstallerPackage(unzipAction, appConfig)
                        };
                    }
                default:
                    throw new NotSupportedException(string.Format("Type {0} is not supported", appConfig.Type));
            }
        }

        /// <summary>
        /// Changes the caller's config object in place, so anything reading installationConfig
        /// afterwards sees DomainSpecific instead of System.
        /// </summary>
        private bool OperationalInstall(IisAppConfig installationConfig)
        {
            // Activate tenants install can only be DomainSpecific install
            if (installationConfig.OperationalWs.Installation == OperationalWsType.System)
            {
                installationConfig.OperationalWs.Installation = OperationalWsType.DomainSpecific;
            }

            var result = OperationalInstall(installationConfig, 0, 0, false);
            LogFailedOperationalResult(result.Steps);
            return result.Success;
        }

        /// <summary>
        /// Walks the step tree depth-first, reporting a failed parent before its children; a null
        /// list at any level is skipped rather than throwing.
        /// </summary>
        private void LogFailedOperationalResult(List<OperationalWsResultStep> steps)
        {
            if (steps == null)
            {
                return;
            }

            foreach (var step in steps)
            {
                if (step.State == OperationalWsResultState.Failed)
                {
                    DeployContext.Log.ReportError("Step " + step.Name + " failed with message: " + step.Message);
                }

                if (step.Steps != null)
                {
                    LogFailedOperationalResult(step.Steps);
                }
            }
        }

        /// <summary>
        /// Any exception from unzipping or installing is logged with the zip name and turned into
        /// false, so Activate still returns a result.
        /// </summary>
        private bool DeployDatabase(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            try
            {
                var tempPath = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath,
                    $"DatabaseDeploy_{appConfig.ZipName}");
                // An existing folder is reused as it is and is not emptied, so files from an
                // earlier run with the same zip name stay beside the new ones.
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                unzipAction.Unzip(tempPath);

                var packageAction = new DatabasePackageAction(DeployContext, appConfig, tempPath);
                packageAction.Install();

                return true;
            }
            catch (Exception ex)
            {
                DeployContext.Log.ReportError($"Failed to deploy database package {appConfig.ZipName}", ex);
                return false;
            }
        }

        /// <summary>
        /// Unlike DeployDatabase, nothing here catches exceptions, so a failure while unzipping or
        /// installing propagates out of Activate.
        /// </summary>
        private bool DeployLifecareInstallerPackage(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var tempPath = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath,
                $"LifecareInstallerPackageDeploy_{appConfig.ZipName}");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            var deployResult = new DeployResult
            {
                UnzipResult = unzipAction.Unzip(tempPath)
            };

            var packageAction = new LifecareInstallerPackageAction(DeployContext, tempPath);
            // The result is filled in by Install, and its Success value is what this method
            // returns.
            packageAction.Install(deployResult, "NewCustomer", DeployContext.EnvironmentConfigRepository.Domain);

            return deployResult.Success;
        }

        private bool DeployTssScript(IUnzipAction unzipAction, IisAppConfig appConfig)
        {
            var tempPath = Path.Combine(DeployContext.EnvironmentConfigRepository.TempPath,
                $"TssScriptDeploy_{appConfig.ZipName}");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            var deployResult = new DeployResult
            {
                UnzipResult = unzipAction.Unzip(tempPath)
            };

            var packageAction = new TssScriptPackageAction(DeployContext, appConfig, tempPath);
            packageAction.Install(deployResult);

            // InstallResult may be null, for example when the install did not produce one; the
            // null-conditional then passes null, which LogFailedOperationalResult ignores.
            LogFailedOperationalResult(deployResult.InstallResult?.Steps);

            return deployResult.Success;
        }
    }
}
