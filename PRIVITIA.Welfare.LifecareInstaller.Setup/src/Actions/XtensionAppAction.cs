/*
 * Installs xtension applications listed in a definition file. Each XtensionApp entry's zip is
 * extracted into its target folder under the install directory. The *.config.sample files there
 * are then expanded into config files, and the *.cmd.sample templates into one command file per
 * domain. Finally the zip is deleted. The constructor builds the definition file and an
 * environment config repository for the Xtension subsystem. ShouldBeAdded uses the definition file
 * to include the action only when such entries exist, and Run drives Unpack, which computes the
 * paths and calls UnpackApp for each entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Actions;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class XtensionAppAction : BaseAction, IAction
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;

        private DefinitionFile DefinitionFile { get; set; }

        public string Description => "Installing xtension applications";

        public XtensionAppAction(InstallContext installContext, Uri definitionFileUri)
            : base(installContext)
        {
            DefinitionFile = new DefinitionFile(definitionFileUri, installContext, installContext.ExistingInstallationInfo.Level, "", false);
            _environmentConfigRepository = InstallContext.CreateEnvironmentConfigRepository(SubSystem.Xtension);
        }

        public bool ShouldBeAdded()
        {
            // Matches Type with ==, so an object whose flags combine XtensionApp with another
            // value is not counted; Unpack uses the same filter.
            return DefinitionFile.Any(definitionObject => definitionObject.Type == DefinitionObjectType.XtensionApp);
        }

        protected override void Run()
        {
            Unpack();
        }

        private void Unpack()
        {
            foreach (var definitionObject in DefinitionFile.Where(o => o.Type == DefinitionObjectType.XtensionApp))
            {
                // Example: TargetDirectory C:\Lifecare, TargetPath Xtension and FileName app.zip
                // give C:\Lifecare\Xtension\app.zip and the extraction folder
                // C:\Lifecare\Xtension. Path.Combine discards the earlier parts if TargetPath is
                // rooted.
                var path = Path.Combine(InstallContext.TargetDirectory, definitionObject.TargetPath, definitionObject.FileName);
                var targetDirectory = Path.Combine(InstallContext.TargetDirectory, definitionObject.TargetPath);
                UnpackApp(path, targetDirectory);
            }
        }

        private void UnpackApp(string zipPath, string targetDirectory)
        {
            try
            {
                // A missing zip is skipped silently, so running again after the zip was deleted
                // does nothing.
                if (!File.Exists(zipPath))
                    return;
                Log.TraceMsg(Common.Log.LogEventType.Information, "Installing {0}", Path.GetFileName(zipPath));
                var installationType = InstallationParametersUtil.GetInstallationType(InstallationParameters);
                //We don't want Xtension to overwrite our tcm structure if Multifuste is enabled 
                bool enableMultifuste =InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.Multifuste);
                // The installation type, the Multifuste flag and the classic-only setting are
                // handed to the extractor, which decides what to write.
                var fileExtractor = new FileExtractHandler(Log, InstallContext.Prompt, installationType, zipPath, targetDirectory, enableMultifuste, InstallationParametersUtil.OnlyClassic(InstallationParameters));
                var errors = fileExtractor.Extract();

                // Extraction errors are logged, not thrown; the config and command file steps and
                // the zip deletion still run.
                if (errors.Any())
                    Log.TraceMsg(Common.Log.LogEventType.Error, $"Failed to extract {string.Join(",", errors)} from {zipPath} to {targetDirectory}");
                ExpandConfigFileVariables(targetDirectory);
                CreateCommandFiles(targetDirectory);
                // The zip is removed last, so if any earlier step throws, the zip stays and a
                // later run retries it.
                File.Delete(zipPath);
            }
            catch (Exception exception)
            {
                // Any failure, including one from the expansion steps, surfaces as an
                // ActionException wrapping the original.
                throw new ActionException($"Failed to unpack xtension apps", exception);
            }
        }

        private void CreateCommandFiles(string path)
        {
            // A separate repository is used here because its Domain is reassigned for each domain
            // below, which leaves the field used for config expansion untouched.
            var environmentConfigRepository = InstallContext.CreateEnvironmentConfigRepository(SubSystem.Xtension);
            // Only the top level of the folder is searched.
            var files = Directory.GetFiles(path, $"*.cmd.sample");
            foreach (var file in files)
            {
                var lines = new List<string>();
                using (var stream = new Uri(file).Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var sr = new StreamReader(stream);
                    while (sr.Peek() >= 0)
                        lines.Add(sr.ReadLine());
                }

                foreach (var domain in InstallationParameters.DomainNames)
                {
                    // Cuts the 10-character "cmd.sample" suffix and appends the meta domain and
                    // ".cmd": C:\x\run.cmd.sample with meta domain D1 becomes C:\x\run.D1.cmd.
                    var targetFile = ($"{file.Substring(0, file.Length - "cmd.sample".Length)}")
                        + $"{InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain)}"
                    +".cmd";
                    // Setting Domain before building the expander makes GetVariable resolve
                    // variables for this domain, since the lambda reads through the same
                    // repository.
                    environmentConfigRepository.Domain = domain;
                    var action = new VariableExpandAction(variable => environmentConfigRepository.GetVariable(variable));
                    // Overwrites any existing file, using the system default encoding.
                    using (StreamWriter sw = new StreamWriter(targetFile,false, Encoding.Default))
                    {
                        foreach (var line in lines)
                        {
                            sw.WriteLine(action.Expand(line));
                        }
                    }
                }
                // The sample is deleted after all domains are written; with no domain names it is
                // deleted without producing any .cmd file.
                File.Delete(file);
            }
        }
        /// <summary>
        /// Need to " override" the default behavior for expanding config.sample file.
        /// which is to successfully run all files ending with .config.sample, from the IIS Admin directory(as well as the IIS extra files).
        /// We don't want to do that from within a sub-directory
        /// </summary>
        /// <param name="path"></param>
        private void ExpandConfigFileVariables(string path)
        {
            // Example: web.config.sample becomes web.config in the same folder. Each file is
            // expanded with the repository built in the constructor. A failure is logged for its
            // file and the rest continue. The sample files are left in place.
            var files = Directory.GetFiles(path, $"*.config.sample");
            foreach (var file in files)
            {
                //strip the .sample extension
                var targetFile = file.Substring(0, file.Length - ".sample".Length);
                var action = new LocalConfigAction(_environmentConfigRepository);
                try
                {
                    action.Expand(file, targetFile);
                }
                catch (Exception exception)
                {
                    Log.TraceMsg(Common.Log.LogEventType.Error, "Failed to expand {0}: {1}", Path.GetFileName(file).ToLower(), exception.Message);
                }
            }
        }
    }
}
