/*
 * Deploys one build of a named package: the package XML is read from the package repository and
 * parsed, then a meta script is imported and a PowerShell script is run (each only when its deploy
 * feature is enabled). Each selected application zip is then unzipped and handed to the injected
 * deploy action, and additional dependency files are copied into other sites' bin folders last.
 * Install follows the same lookup and selection but only calls the deploy action's Install per
 * application, with no scripts or dependencies. Results are collected per application file name; a
 * missing package gives a failed result, while unreadable XML throws DeployConfigException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.IO;
using PRIVITIA.Welfare.Common.Meta;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Entities.XmlSerialization;
using WE.Deploy.Gateways;

namespace WE.Deploy.Actions
{
    public class DeployPackageAction : PackageActionBase
    {
        private readonly IDeployAction _deployAction;
        private readonly ICommandProcessor _commandProcessor;

        /// <summary>
        /// The base class gets a new operational web service gateway and IIS manager built from the
        /// context's environment config and log.
        /// </summary>
        public DeployPackageAction(DeployContext deployContext, IDeployAction deployAction, ICommandProcessor commandProcessor)
            : base(
                deployContext,
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log),
                new IisManager(deployContext.Log))
        {
            // Checked here because every public path reads the package and its files through this
            // repository.
            if (deployContext.PackageRepository == null) { throw new ArgumentNullException("deployContext", "PackageRepository must be set on deployContext"); }
            if (commandProcessor == null) { throw new ArgumentNullException("commandProcessor"); }

            _commandProcessor = commandProcessor;
            _deployAction = deployAction;
        }

        /// <summary>
        /// A null applications collection means every application in the package. The package
        /// stream stays open until the whole deployment has returned, because the using block wraps
        /// the inner call.
        /// </summary>
        public DeployResult Deploy(string packageName, string build = null, ICollection<string> applications = null, string version = "", bool operationalWs = true)
        {
            using (var packageStream = DeployContext.PackageRepository.GetPackageStream(packageName, build))
            {
                // A missing package is reported as a failed result, not an exception. For example,
                // package "Core" with build "42" gives "Package Core (42) does not exist"; a null
                // build shows as "()".
                if (packageStream == null) { return CreateFailedDeployResult("Package " + packageName + " (" + build + ") does not exist"); }

                Package package;
                try
                {
                    package = PackageXmlReader.Parse(packageStream, packageName);
                }
                catch (Exception ex)
                {
                    // Any parse error, whatever its type, is rethrown as one exception type with
                    // the original kept as the inner exception.
                    throw new DeployConfigException("failed to parse package XML due to: " + ex.Message, ex);
                }

                return Deploy(package, build, applications, version, operationalWs);
            }
        }

        /// <summary>
        /// Same lookup and parse as Deploy, but the inner Install skips the meta script, the
        /// PowerShell script and additional dependencies.
        /// </summary>
        public OperationalWsResult Install(string packageName, string build, ICollection<string> applications = null, string version = "")
        {
            using (var packageStream = DeployContext.PackageRepository.GetPackageStream(packageName, build))
            {
                if (packageStream == null) { return CreateFailedOperationalWsResult("Package " + packageName + " (" + build + ") does not exist"); }

                Package package;
                try
                {
                    package = PackageXmlReader.Parse(packageStream, packageName);
                }
                catch (Exception ex)
                {
                    throw new DeployConfigException("failed to parse package XML due to: " + ex.Message, ex);
                }

                return Install(package, build, applications, version);
            }
        }

        /// <summary>
        /// Order of steps: meta script, then PowerShell script, then each application, then
        /// additional dependencies. Dependencies run after every application, so they are copied
        /// into site folders as those deploys left them.
        /// </summary>
        internal DeployResult Deploy(Package package, string build, ICollection<string> files, string version, bool operationalWs)
        {
            var deployResult = new DeployResult();

            DeployMetaScript(package);
            DeployPowerShellScript(package);

            var applications = FilterApplications(package.Applications, files);
            foreach (var application in applications)
            {
                // Each application's zip is opened from its own source path and disposed once that
                // application is done. The unzip action is given the deploy action's OnFileLocked
                // callback.
                using (var applicationStream = DeployContext.PackageRepository.GetFileStream(package.Name, build, application.SourcePath, application.File))
                {
                    var fileName = Path.GetFileName(application.File);
                    Log.ReportInformation("Deploy \"" + fileName + "\" from package \"" + package.Name + "\"");
                    
                    var appConfig = _deployAction.Deploy(new UnzipAction(applicationStream, application.File, Log, _deployAction.OnFileLocked), version, operationalWs, package.Name);
                    // Results are keyed by the bare file name, with any directory part removed.
                    deployResult.Add(fileName, appConfig);
                }
            }

            DeployAdditionalDependencies(package, build, version);

            return deployResult;
        }

        internal OperationalWsResult Install(Package package, string build, ICollection<string> files, string version)
        {
            // Starts as successful, so an empty selection reports success with no entries.
            var installResult = new OperationalWsResult { Success = true };
            var applications = FilterApplications(package.Applications, files);
            foreach (var application in applications)
            {
                using (var applicationStream = DeployContext.PackageRepository.GetFileStream(package.Name, build, application.SourcePath, application.File))
                {
                    var fileName = Path.GetFileName(application.File);
                    Log.ReportInformation("Install \"" + fileName + "\" from package \"" + package.Name + "\"");
                    var operationalWsResult = _deployAction.Install(new UnzipAction(applicationStream, application.File, Log, _deployAction.OnFileLocked), version);
                    installResult.Add(fileName, operationalWsResult);
                }
            }

            return installResult;
        }

        /// <summary>
        /// With null files the package's own collection is returned unchanged. Otherwise each
        /// requested name maps to the first application whose File is exactly equal
        /// (case-sensitive), keeping the requested order; a repeated name gives a repeated entry,
        /// and an empty collection selects nothing. First throws when a name has no match, which is
        /// rethrown as DeployArgumentException. Example: requesting "a.zip,x.zip" from a package
        /// holding only a.zip fails with "Not all specified applications a.zip,x.zip exist in
        /// package".
        /// </summary>
        internal ICollection<PackageApplication> FilterApplications(ICollection<PackageApplication> applications, ICollection<string> files)
        {
            if (files == null) { return applications; }
            try { return files.Select(file => applications.First(application => application.File == file)).Where(application => application != null).ToList(); }
            catch (InvalidOperationException ex) { throw new DeployArgumentException("Not all specified applications " + string.Join(",", files) + " exist in package", ex); }
        }

        internal void DeployMetaScript(Package package)
        {
            // An empty or whitespace script returns before the feature check, so nothing is
            // logged.
            if (string.IsNullOrWhiteSpace(package.MetaScript)) return;

            if (!DeployContext.EnvironmentConfigRepository.HaveDeployFeature(DeployFeature.DeployMetaScript))
            {
                Log.ReportDebug("MetaScript not imported. Not enabled in deploy configuration.");
                return;
            }

            Log.ReportInformation("Importing MetaScript from package XML");
            // Variables in the script are expanded from the environment configuration before the
            // text is imported.
            using (var textReader = new StringReader(new VariableAction(DeployContext.EnvironmentConfigRepository).Expand(package.MetaScript, true)))
            {
                // The import runs under the system domain id, and each detail line it returns is
                // logged at debug level.
                var result = _commandProcessor.Import(ConfigurationManager.SystemDomainId, textReader, true);
                foreach (var detail in result.Details)
                {
                    Log.ReportDebug("Meta: " + detail);
                }
            }
        }

        internal void DeployPowerShellScript(Package package)
        {
            if (string.IsNullOrWhiteSpace(package.PowerShellScript)) return;

            if (!DeployContext.EnvironmentConfigRepository.HaveDeployFeature(DeployFeature.DeployPowerShellScript))
            {
                Log.ReportDebug("PowerShell script not executed. Not enabled in deploy configuration.");
                return;
            }

            Log.ReportInformation("Executing PowerShell script from package XML");
            // The script is written to a temporary .ps1 whose name is a new GUID in "N" format (32
            // hex digits, no hyphens), so parallel runs do not collide; the file is held in a
            // DisposableFile for the duration of the run.
            using (var tempFile = new DisposableFile(null, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ps1"), package.PowerShellScript))
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = @"C:\Windows\System32\WindowsPowerShell\v1.0\powershell.exe",
                    Arguments = "-ExecutionPolicy Unrestricted -File \"" + tempFile.Path + "\"",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                };

                // The process is started through the OS abstraction's process factory.
                using (var process = DeployContext.Os.ProcessFactory.Start(startInfo))
                {
                    // Both pipes are read asynchronously before WaitForExit, so a script writing a
                    // lot to one stream cannot block on a full pipe while the other is awaited.
                    var standardError = process.StandardError.ReadToEndAsync();
                    var standardOutput = process.StandardOutput.ReadToEndAsync();

                    process.WaitForExit();

                    // A nonzero exit code is only logged as a warning; the deployment carries on
                    // and nothing is thrown.
                    if (process.ExitCode == 0) { Log.ReportDebug("PowerShell script exited successfully"); }
                    else
                    {
                        Log.ReportWarning(string.Format("PowerShell script exited with ExitCode {0}", process.ExitCode));
                    }

                    // Result waits for each read to finish; error output is logged as a warning,
                    // normal output as information.
                    if (!string.IsNullOrEmpty(standardError.Result)) { Log.ReportWarning("PowerShell script error output: " + standardError.Result); }
                    if (!string.IsNullOrEmpty(standardOutput.Result)) { Log.ReportInformation("PowerShell script output: " + standardOutput.Result); }
                }
            }
        }

        internal void DeployAdditionalDependencies(Package package, string build, string version = "")
        {
            // An empty list returns before the feature check, so nothing is logged.
            if (package.AdditionalDependencies.Count == 0) return;

            if (!DeployContext.EnvironmentConfigRepository.HaveDeployFeature(DeployFeature.DeployAdditionalDependencies))
            {
                Log.ReportDebug("Additional dependencies not copied. Not enabled in deploy configuration.");
                return;
            }

            Log.ReportInformation("Copying additional dependencies from package XML");
            foreach (var additionalDependency in package.AdditionalDependencies)
            {
                DeployPackageAdditionalDependency(package, build, additionalDependency, version);
            }
        }

        /// <summary>
        /// One archive per additional dependency, opened from the package root (null source path).
        /// The same unzip action is shared by every dependency entry in it, so all dependants
        /// extract from the one archive.
        /// </summary>
        private void DeployPackageAdditionalDependency(Package package, string build, PackageAdditionalDependency additionalDependency, string version = "")
        {
            using (var stream = DeployContext.PackageRepository.GetFileStream(package.Name, build, null, additionalDependency.File))
            using (var unzipAction = new UnzipAction(stream, additionalDependency.File, Log, _deployAction.OnFileLocked))
            {
                foreach (var packageDependency in additionalDependency.Dependencies)
                {
                    DeployPackageDependency(packageDependency, unzipAction, version);
                }
            }
        }

        private void DeployPackageDependency(PackageDependency packageDependency, UnzipAction unzipAction, string version = "")
        {
            // Null means the name was rejected or no matching folder exists; that dependant is
            // skipped with a warning and the rest continue.
            var dependantPath = LookupDependantPath(packageDependency.Dependant, version);

            if (dependantPath == null)
            {
                Log.ReportWarning("Did not find location of dependant named " + packageDependency.Dependant);
                return;
            }

            var dependantBinPath = Path.Combine(dependantPath, "bin");

            Log.ReportDebug("Adding additional dependencies to " + dependantBinPath);
            // Only archive entries whose names match the listed files exactly are extracted into
            // the bin folder; failed files are logged as warnings, never thrown.
            var unzipResult = unzipAction.Unzip(dependantBinPath, ToExactMatchOrRegex(packageDependency.Files));

            foreach (var fileName in unzipResult.FilesExtracted)
            {
                Log.ReportDebug("    Adding " + Path.GetFileName(fileName));
            }

            foreach (var fileName in unzipResult.FilesFailed)
            {
                Log.ReportWarning("Failed to update " + fileName);
            }
        }

        private string LookupDependantPath(string dependant, string version = "")
        {
            // Prevent directory traversal
            if (dependant.Contains("..")) { Log.ReportError("Dependant must be a directory name only, with no path included"); return null; }
            // Rejecting both separators keeps the name to a single directory level under each site
            // folder.
            if (dependant.Contains("/") || dependant.Contains("\\")) { Log.ReportError("Dependant must be a directory name only, with no path included"); return null; }

            // With a version the search path is IisSitesPath\<site>\<version>\<dependant>,
            // otherwise IisSitesPath\<site>\<dependant>. Example: version "2.1" and dependant
            // "Api" return the first existing <site>\2.1\Api across all sites. The name is used as
            // a search pattern, so * or ? in it act as wildcards, and the first match in
            // enumeration order wins.
            if (!string.IsNullOrEmpty(version))
            {
                return
                    Directory.EnumerateDirectories(DeployContext.EnvironmentConfigRepository.IisSitesPath)
                        .SelectMany(parent => Directory.EnumerateDirectories(parent, version))
                        .SelectMany(parent => Directory.EnumerateDirectories(parent, dependant))
                        .FirstOrDefault();
            }

            return
                Directory.EnumerateDirectories(DeployContext.EnvironmentConfigRepository.IisSitesPath)
                    .SelectMany(parent => Directory.EnumerateDirectories(parent, dependant))
                    .FirstOrDefault();
        }

        /// <summary>
        /// Builds a failed result holding one failed step that carries the message.
        /// </summary>
        private static OperationalWsResult CreateFailedOperationalWsResult(string message)
        {
            return new OperationalWsResult { Success = false, Steps = { new OperationalWsResultStep { Message = message, State = OperationalWsResultState.Failed } } };
        }

        /// <summary>
        /// The failure is carried in the deploy result's InstallResult.
        /// </summary>
        private static DeployResult CreateFailedDeployResult(string message)
        {
            return new DeployResult { InstallResult = CreateFailedOperationalWsResult(message) };
        }

        private static Regex ToExactMatchOrRegex(IEnumerable<string> files)
        {
            // Each name is escaped and the names are joined as alternatives, anchored at both ends
            // so only whole names match. Example: a.dll and b.dll give ^(a\.dll|b\.dll)$, which
            // matches "a.dll" but not "a.dll.bak".
            return new Regex("^(" + string.Join("|", files.Select(Regex.Escape)) + ")$");
        }
    }
}
