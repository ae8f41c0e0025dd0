/*
 * Diagnoses the applications of a named package build whose configured diagnostics type equals the
 * requested one. The package XML is read and parsed, the optional file list picks the
 * applications, and each application zip is opened so its IIS app config can be read. Matching
 * applications are handed to the injected diagnose action, and results are collected by file name
 * into one result. A missing package gives a failed result, while unreadable XML throws
 * DeployConfigException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Entities.XmlSerialization;
using WE.Deploy.Gateways;

namespace WE.Deploy.Actions
{
    public class DiagnosePackageAction : PackageActionBase
    {
        private readonly IDiagnoseAction _diagnoseAction;

        public DiagnosePackageAction(DeployContext deployContext, IDiagnoseAction diagnoseAction)
            : this(
                deployContext,
                diagnoseAction,
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log),
                new IisManager(deployContext.Log))
        {
        }

        public DiagnosePackageAction(DeployContext deployContext, IDiagnoseAction diagnoseAction, IOperationalWsGateway operationalWsGateway, IIisManager iisManager)
            : base(deployContext, operationalWsGateway, iisManager)
        {
            _diagnoseAction = diagnoseAction;
        }

        /// <summary>
        /// A null applications collection means every application in the package. The package
        /// stream stays open until all diagnoses have returned.
        /// </summary>
        public OperationalWsResult Diagnose(OperationalWsType type, string packageName, string build, ICollection<string> applications = null, string version = "", string mode = "full")
        {
            using (var packageStream = DeployContext.PackageRepository.GetPackageStream(packageName, build))
            {
                if (packageStream == null)
                {
                    return CreateFailedOperationalWsResult(string.Format("Package {0} ({1}) does not exist", packageName, build));
                }

                Package package;
                try
                {
                    package = PackageXmlReader.Parse(packageStream, packageName);
                }
                catch (Exception ex)
                {
                    throw new DeployConfigException(string.Format("failed to parse package XML due to: {0}", ex.Message), ex);
                }

                return Diagnose(type, package, build, applications, version, mode);
            }
        }

        internal OperationalWsResult Diagnose(OperationalWsType type, Package package, string build, ICollection<string> files = null, string version = "", string mode = "full")
        {
            // Starts as successful, so an empty selection, or one where no application has the
            // requested type, reports success with no entries.
            var result = new OperationalWsResult { Success = true };

            var applications = package.Applications;
            // Same selection rule as in package deploys: exact, case-sensitive names, kept in the
            // requested order, and any unknown name throws DeployArgumentException listing every
            // requested name.
            if (files != null)
            {
                try
                {
                    applications = files.Select(file => applications.First(application => application.File == file)).Where(application => application != null).ToList();
                }
                catch (InvalidOperationException ex)
                {
                    throw new DeployArgumentException(string.Format("Not all specified applications {0} exist in package", string.Join(",", files)), ex);
                }
            }

            foreach (var application in applications)
            {
                // Each zip is opened without a file-locked callback and disposed per application.
                // The same unzip action is read twice: once here for the config and once by the
                // diagnose action.
                using (var applicationStream = DeployContext.PackageRepository.GetFileStream(package.Name, build, application.SourcePath, application.File))
                using (var unzipAction = new UnzipAction(applicationStream, application.File, Log))
                {
                    var appConfig = ReadIisAppConfig(unzipAction, version);
                    // Applications of another type are skipped silently; for example, asking for
                    // System skips DomainSpecific and None applications.
                    if (appConfig.OperationalWs.Diagnostics != type) continue;

                    var fileName = Path.GetFileName(application.File);
                    Log.ReportInformation(string.Format("Diagnose \"{0}\" from package \"{1}\"", fileName, package.Name));

                    var diagnoseResult = _diagnoseAction.Diagnose(unzipAction, version, mode);
                    result.Add(fileName, diagnoseResult);
                }
            }

            return result;
        }

        private static OperationalWsResult CreateFailedOperationalWsResult(string message)
        {
            // Builds a failed result holding one failed step that carries the message.
            return new OperationalWsResult { Success = false, Steps = { new OperationalWsResultStep { Message = message, State = OperationalWsResultState.Failed } } };
        }
    }
}
