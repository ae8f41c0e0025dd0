/*
 * Extends the definition-file deployment of database objects with an optional package. When the
 * package path names an existing file, Run extracts the package into the server directory before
 * running the base deployment. The package alone is enough for the action to be added, even where
 * the base check would decline it. Any extraction error stops the action with an ActionException
 * before the base deployment runs.
 */
using System;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Installs the database files the definition file lists into the server directory; a database package,
    /// when given and downloaded, is extracted there first.
    /// </summary>
    public class DatabaseAction : DefDeployActionBase, IAction
    {
        private readonly string _databasePackagePath;

        public DatabaseAction(IInstallContext installContext, Uri definitionFileUri, string databasePackagePath = null)
            : base(installContext, definitionFileUri, DefinitionObjectType.Database, null, true)
        {
            _databasePackagePath = databasePackagePath;
        }

        public string Description => "Installing database files";

        public override bool ShouldBeAdded() => HasPackage || base.ShouldBeAdded();

        /// <summary>
        /// Checked on every read, so a package removed after ShouldBeAdded makes Run skip
        /// extraction.
        /// </summary>
        private bool HasPackage => !string.IsNullOrEmpty(_databasePackagePath) && File.Exists(_databasePackagePath);

        protected override void Run()
        {
            if (HasPackage)
            {
                var errors = new FileExtractHandler(Log, InstallContext.Prompt, InstallationParameters.GetInstallationType(), _databasePackagePath,
                    InstallContext.ServerDirectory, false, InstallationParameters.OnlyClassic()).Extract();
                if (errors.Any())
                {
                    // Example: errors a and b give "Failed to extract a,b from" followed by the
                    // package path.
                    throw new ActionException($"Failed to extract {string.Join(",", errors)} from {_databasePackagePath}");
                }
            }

            base.Run();
        }
    }
}
