/*
 * Base for actions that deploy one kind of definition object. GetDefinitionObjects reads the
 * definition file and keeps entries of the requested type that have no error and, if a name is
 * set, that file name. Run copies each kept entry from the package to the target directory and,
 * for import objects, imports it into each domain. The file is parsed again on every call, so
 * ShouldBeAdded, GetStepCount and Run each read it separately. Progress is reported once per
 * object plus a final update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Deploys the objects of one type that a system's definition file lists (optionally only the one named
    /// fileName): copies them from the package into the target directory when copyFiles is set, and runs
    /// the imp scripts among them through the deploy context's import engine into every installed domain.
    /// </summary>
    public abstract class DefDeployActionBase : BaseAction
    {
        protected readonly DeployContext _deployContext;
        private readonly Uri _definitionFileUri;
        private readonly DefinitionObjectType _type;
        private readonly string _fileName;
        private readonly bool _copyFiles;

        protected DefDeployActionBase(IInstallContext installContext, Uri definitionFileUri, DefinitionObjectType type, string fileName, bool copyFiles)
            : base(installContext)
        {
            _definitionFileUri = definitionFileUri;
            _type = type;
            _fileName = fileName;
            _copyFiles = copyFiles;
            // Built from the install context's execution context, configuration manager and OS
            // layer. Run uses its import engine for imp scripts.
            _deployContext = new DeployContext(installContext.ExecutionContext, installContext.ConfigurationManager, installContext.Os);
        }

        public virtual bool ShouldBeAdded() => GetDefinitionObjects().Any();

        /// <summary>
        /// Never below 1, because Run still makes one UpdateProgress call at the end even when
        /// there are no objects.
        /// </summary>
        public override int GetStepCount() => Math.Max(1, GetDefinitionObjects().Count);

        public override bool ShouldHandleStepCount => true;

        protected List<DefinitionObject> GetDefinitionObjects()
        {
            // A null URI or a missing file gives an empty list, so ShouldBeAdded returns false
            // instead of throwing.
            if (_definitionFileUri == null || !File.Exists(_definitionFileUri.LocalPath))
            {
                return new List<DefinitionObject>();
            }

            // The package level is turned into a number for the parser. Without package
            // information, level 0 is used.
            using (var definitionFile = new DefinitionFile(_definitionFileUri, InstallContext, InstallContext.PackageInformation == null ? 0 : VersionUtil.LevelToInt(InstallContext.PackageInformation.Level)))
            {
                // HasFlag keeps entries whose type includes every bit of the requested type.
                // Entries with a parse error are dropped, and the optional file name is compared
                // ignoring case.
                return definitionFile.Where(o => o.Type.HasFlag(_type) && string.IsNullOrEmpty(o.Error)
                                                 && (string.IsNullOrEmpty(_fileName) || o.FileName.Equals(_fileName, StringComparison.InvariantCultureIgnoreCase)))
                                     .ToList();
            }
        }

        protected override void Run()
        {
            var step = 0;
            foreach (var definitionObject in GetDefinitionObjects())
            {
                // Reports the index of the object about to be handled (0, 1, 2 and so on) before
                // handling it.
                UpdateProgress(step++);
                // The source is built even when copying is off, because the import below reads the
                // script from the package, not from the target.
                var source = Path.Combine(InstallContext.Package, definitionObject.SourcePath, definitionObject.FileName);

                if (_copyFiles)
                {
                    var target = Path.Combine(InstallContext.TargetDirectory, definitionObject.TargetPath, definitionObject.FileName);
                    // An Update value of "false" keeps a file that already exists at the target.
                    // The continue also skips the import step for that object.
                    if (definitionObject.Update.Equals("false", StringComparison.InvariantCultureIgnoreCase) && Os.File.Exists(target))
                    {
                        Log.TraceMsg(LogEventType.Verbose, "Keeping existing {0}", target);
                        continue;
                    }

                    Os.Directory.CreateDirectory(Path.GetDirectoryName(target));
                    Log.TraceMsg(LogEventType.Information, "Copying {0} to {1}", source, target);
                    // Overwrite is on, so an existing target file is replaced.
                    Os.File.Copy(source, target, true);
                }

                // Only an exact Import type triggers this, and only if the deploy context has an
                // import engine. The same source script is imported into the meta domain of each
                // configured domain, with no check of whether the subsystem is enabled there.
                if (_type == DefinitionObjectType.Import && _deployContext.ImpScriptImportEngine != null)
                {
                    foreach (var domain in InstallationParameters.DomainNames)
                    {
                        Log.TraceMsg(LogEventType.Information, "Importing {0} into {1}", definitionObject.FileName, domain);
                        _deployContext.ImpScriptImportEngine.Import(InstallationParameters.GetMetaDomain(domain), domain, source);
                    }
                }
            }

            // The final update, with the number of objects handled, marks the action complete;
            // with no objects it reports 0.
            UpdateProgress(step);
        }
    }
}
