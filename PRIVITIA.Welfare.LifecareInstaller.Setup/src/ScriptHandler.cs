/*
 * Collects the meta script entries a domain's license lists for a subsystem and passes them to a
 * new MetaTask for that domain. When the OnlyRunScriptsInPackage parameter is true, only entries
 * whose file exists in the domain's script folder are kept.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class ScriptHandler
    {
        private readonly IInstallContext _installContext;

        private IInstallationParameters InstallationParameters
            => _installContext.InstallationParameters;

        public ScriptHandler(IInstallContext installContext)
        {
            _installContext = installContext;
        }

        public void RunTask(SubSystem system, string domain)
        {
            var scriptTask = new MetaTask(_installContext);
            var scriptFolder = _installContext.InstallationDirectories.GetScriptDirectory(domain);
            var license = _installContext.GetLicenseForDomain(domain);
            var scriptsToRun = GetScriptsToRun(license, system, scriptFolder);

            scriptTask.RunScripts(system, scriptsToRun, domain);
        }

        private List<string> GetScriptsToRun(License license, SubSystem system, string scriptFolder)
        {
            var licenseScripts = new LicenseScripts(_installContext, license, system);

            // The parameter defaults to "false", so without it every license script is returned
            // unfiltered.
            if (!InstallationParameters.GetValue("OnlyRunScriptsInPackage", "false").IsBool(true))
            {
                return licenseScripts.ScriptsInLicense;
            }

            var scriptsToRun = new List<string>();
            foreach (var script in licenseScripts.ScriptsInLicense)
            {
                // The file name is the text before the first "/", trimmed, so "Foo.meta /domain"
                // is checked as Foo.meta; the full entry, options included, is kept.
                var scriptSplit = script.Split('/')[0].Trim();
                if (File.Exists(Path.Combine(scriptFolder, scriptSplit)))
                {
                    scriptsToRun.Add(script);
                }
            }

            return scriptsToRun;
        }
    }
}
