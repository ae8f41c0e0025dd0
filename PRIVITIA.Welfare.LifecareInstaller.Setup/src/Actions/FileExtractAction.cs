/*
 * Picks one source for a package part, in this order: the definition file if it exists, else the
 * part's zip, else the part's folder. The zip goes through FileExtractHandler, which receives the
 * installation type, the Multifuste setting and the classic-only flag. The folder is copied file
 * by file with relative paths kept. With no source at all, only a warning is logged. All copies
 * overwrite, except definition-file entries whose Update is "false" and whose target already
 * exists.
 */
using System;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Puts the files of one part of the package (e.g. KARServer, KARClient) into the target directory:
    /// the part's zip is extracted, or the part's folder copied. With a definition file, only the files it
    /// lists are copied, each to its own target path.
    /// </summary>
    public class FileExtractAction : BaseAction, IAction
    {
        private readonly string _part;
        private readonly Uri _definitionFileUri;

        public FileExtractAction(IInstallContext installContext, string part, Uri definitionFileUri = null) : base(installContext)
        {
            _part = part;
            _definitionFileUri = definitionFileUri;
        }

        public string Description => $"Extracting {_part} files";

        private string PartZip => Path.Combine(InstallContext.Package, _part + ".zip");
        private string PartDirectory => Path.Combine(InstallContext.Package, _part);

        /// <summary>
        /// Needs both a package and a part name, because every source path here is built from them.
        /// </summary>
        public bool ShouldBeAdded() => InstallContext.HasPackage() && !string.IsNullOrEmpty(_part);

        protected override void Run()
        {
            // A present definition file takes priority, and the zip and folder are then not used
            // at all.
            if (_definitionFileUri != null && File.Exists(_definitionFileUri.LocalPath))
            {
                CopyDefinedFiles();
                return;
            }

            if (File.Exists(PartZip))
            {
                var extractor = new FileExtractHandler(Log, InstallContext.Prompt, InstallationParameters.GetInstallationType(), PartZip, InstallContext.TargetDirectory,
                    InstallationParameters.IsEnabled(SubSystem.Multifuste), InstallationParameters.OnlyClassic());
                var errors = extractor.Extract();
                // Extract returns the items it could not extract. Any of them fails the action,
                // listed with commas in the message.
                if (errors.Any())
                {
                    throw new ActionException($"Failed to extract {string.Join(",", errors)} from {PartZip} to {InstallContext.TargetDirectory}");
                }
            }
            else if (Directory.Exists(PartDirectory))
            {
                foreach (var file in Directory.GetFiles(PartDirectory, "*", SearchOption.AllDirectories))
                {
                    // The relative path is the file path minus the part folder, with leading
                    // separators trimmed. For example, Package\KARServer\bin\a.dll becomes
                    // TargetDirectory\bin\a.dll.
                    Copy(file, Path.Combine(InstallContext.TargetDirectory, file.Substring(PartDirectory.Length).TrimStart('\\', '/')));
                }
            }
            else
            {
                Log.TraceMsg(LogEventType.Warning, "No files found for {0} in {1}", _part, InstallContext.Package);
            }
        }

        private void CopyDefinedFiles()
        {
            // Parsed with level 0 and the part name; only File entries without errors are copied.
            using (var definitionFile = new DefinitionFile(_definitionFileUri, InstallContext, 0, _part))
            {
                foreach (var definitionObject in definitionFile.Where(o => o.Type == DefinitionObjectType.File && string.IsNullOrEmpty(o.Error)))
                {
                    var target = Path.Combine(InstallContext.TargetDirectory, definitionObject.TargetPath, definitionObject.FileName);
                    // An Update value of "false" leaves an existing target untouched. A missing
                    // target is still copied.
                    if (definitionObject.Update.Equals("false", StringComparison.InvariantCultureIgnoreCase) && Os.File.Exists(target))
                    {
                        continue;
                    }

                    // Sources are read from the part's unpacked folder, so this path does not use
                    // the zip even if one exists.
                    Copy(Path.Combine(PartDirectory, definitionObject.SourcePath, definitionObject.FileName), target);
                }
            }
        }

        private void Copy(string source, string target)
        {
            // Creates the target's folder first, so nested target paths have somewhere to be
            // written.
            Os.Directory.CreateDirectory(Path.GetDirectoryName(target));
            Os.File.Copy(source, target, true);
        }
    }
}
