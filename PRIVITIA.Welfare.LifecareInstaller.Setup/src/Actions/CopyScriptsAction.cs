/*
 * Runs on business rules processor and web application servers. For each domain it copies .meta
 * files from the installer's script directory, then from its country subfolder, into that domain's
 * script directory. Any failure is wrapped in an ActionException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class CopyScriptsAction : BaseAction, IAction
    {
        public string Description => "Preparing scripts";

        public CopyScriptsAction(IInstallContext installContext)
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            return InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.BusinessRulesProcessor) ||
                   InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.WebApplication);
        }

        protected override void Run()
        {
            try
            {
                foreach (var domain in InstallationParameters.DomainNames)
                {
                    CopyScripts(domain);
                }
            }
            catch (System.Exception e)
            {
                throw new ActionException("Failed to copy scripts", e);
            }
        }

        public void CopyScripts(string domain)
        {
            var scriptsFolder = InstallContext.GetScriptDirectory(domain);
            var assemblyFolder = InstallContext.ScriptDirectory;
            var filesInAssemblyFolder = GetFiles(assemblyFolder);
            CopyFiles(filesInAssemblyFolder, scriptsFolder);

            // The country folder is copied second, so its files overwrite generic files with the
            // same name.
            var assemblyCountryFolder = Path.Combine(assemblyFolder, InstallContext.GetCountry(domain));
            var filesInAssemblyCountryFolder = GetFiles(assemblyCountryFolder);
            CopyFiles(filesInAssemblyCountryFolder, scriptsFolder);
        }

        private List<string> GetFiles(string path)
        {
            if (!Directory.Exists(path))
            {
                return new List<string>();
            }

            var files = new List<string>();
            // Files are listed only for the VelletecServices installation type when
            // UsingMetaPackage is not true. Otherwise the list is empty and nothing is copied.
            if (InstallationParametersUtil.HasInstallationType(InstallationParameters, InstallationType.VelletecServices) &&
                !InstallationParameters.GetValue("UsingMetaPackage", "false").IsBool(true))
            {
                files.AddRange(Directory.GetFiles(path, "*.meta"));
            }

            return files;
        }

        private static void CopyFiles(List<string> sourcePaths, string toPath)
        {
            // The target directory is created only when there is something to copy.
            if (sourcePaths.Any() && !Directory.Exists(toPath))
            {
                Directory.CreateDirectory(toPath);
            }

            foreach (var sourcePath in sourcePaths)
            {
                if (string.IsNullOrWhiteSpace(sourcePath))
                {
                    continue;
                }

                var fileName = Path.GetFileName(sourcePath);
                var destinationPath = Path.Combine(toPath, fileName);

                File.Copy(sourcePath, destinationPath, true);
            }
        }
    }
}
