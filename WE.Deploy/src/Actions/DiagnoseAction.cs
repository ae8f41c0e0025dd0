/*
 * Runs operational web service diagnostics for one application zip. The IIS app config is read
 * from the zip, role and country are checked through the base class, and the diagnosed flag is
 * cleared. The gateway is then called according to the configured diagnostics type, and the flag
 * is set to the result's success. The flag lives in the environment config repository and is
 * written only for applications with movable roles and diagnostics enabled; IsDiagnosed reads it
 * back.
 */
using System;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Entities.XmlSerialization;
using WE.Deploy.Gateways;

namespace WE.Deploy.Actions
{
    public class DiagnoseAction : PackageActionBase, IDiagnoseAction
    {
        private readonly IOperationalWsGateway _operationalWsGateway;

        public DiagnoseAction(DeployContext deployContext)
            : this(
                deployContext,
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log),
                new IisManager(deployContext.Log))
        {
        }

        public DiagnoseAction(DeployContext deployContext, IOperationalWsGateway operationalWsGateway, IIisManager iisManager)
            : base(deployContext, operationalWsGateway, iisManager)
        {
            _operationalWsGateway = operationalWsGateway;
        }

        public OperationalWsResult Diagnose(string zipPath, string version = "", string mode = "full")
        {
            // The zip is opened with no file-locked callback and disposed once diagnosis returns.
            using (var unzipAction = new UnzipAction(zipPath, Log, null))
            {
                return Diagnose(unzipAction, version, mode);
            }
        }

        public OperationalWsResult Diagnose(IUnzipAction unzipAction, string version = "", string mode = "full")
        {
            var appConfig = ReadIisAppConfig(unzipAction, version);

            return Diagnose(appConfig, mode);
        }

        public OperationalWsResult Diagnose(IisAppConfig appConfig, string mode)
        {
            OperationalWsResult roleInstallError;
            // Role and country failures are returned as they are, before the diagnosed flag is
            // touched.
            if (!CheckRole(appConfig, out roleInstallError)) return roleInstallError;

            OperationalWsResult countryInstallError;
            if (!CheckCountry(appConfig, out countryInstallError)) return countryInstallError;

            // The flag is cleared before calling the gateway, so an exception leaves the
            // application marked not diagnosed.
            SetDiagnosed(appConfig, false);

            try
            {
                OperationalWsResult result;
                switch (appConfig.OperationalWs.Diagnostics)
                {
                    case OperationalWsType.System:
                        // System diagnostics pass a null domain; domain-specific ones pass the
                        // configured domain.
                        result = _operationalWsGateway.PerformDiagnostics(appConfig.OperationalWs, mode, null);
                        break;
                    case OperationalWsType.DomainSpecific:
                        result = _operationalWsGateway.PerformDiagnostics(appConfig.OperationalWs, mode, DeployContext.EnvironmentConfigRepository.Domain);
                        break;
                    default:
                        // Any other type, including None, counts as success without calling the
                        // gateway.
                        result = new OperationalWsResult {Success = true};
                        break;
                }

                SetDiagnosed(appConfig, result.Success);

                return result;
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result with a single "Diagnose" step; the flag
                // stays false from the earlier reset.
                return new OperationalWsResult
                {
                    Success = false,
                    Steps =
                    {
                        new OperationalWsResultStep
                        {
                            Name = "Diagnose",
                            Message = "Failed to diagnose due to: " + ExceptionUtil.GetFriendlyMessage(ex),
                            State = OperationalWsResultState.Failed
                        }
                    }
                };
            }
        }

        public bool IsDiagnosed(string zipPath)
        {
            using (var unzipAction = new UnzipAction(zipPath, Log, null))
            {
                var appConfig = ReadIisAppConfig(unzipAction, string.Empty);
                // True when diagnostics are not configured; otherwise the repository is asked by
                // zip name. The config is read with an empty version.
                return (appConfig.OperationalWs.Diagnostics == OperationalWsType.None) || DeployContext.EnvironmentConfigRepository.IsDiagnosed(appConfig.ZipName);
            }
        }

        private void SetDiagnosed(IisAppConfig appConfig, bool diagnosed)
        {
            // No flag is written for applications without movable roles or with diagnostics set to
            // None.
            if (IisAppMovableRolesUtil.HasMovableRoles(appConfig.Roles) && appConfig.OperationalWs.Diagnostics != OperationalWsType.None)
            {
                DeployContext.EnvironmentConfigRepository.SetDiagnosed(appConfig.ZipName, diagnosed);
            }
        }
    }
}
