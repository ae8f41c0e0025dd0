/*
 * Runs the imp script import as a definition-deploy action and chooses the import engine for the
 * subsystem. ShouldBeAdded makes the choice: a TSS database type of sqlserver, compared without
 * regard to case, gets SqlImpScriptImportEngine. Any other type, including the codebase default,
 * gets TssImpScriptImportEngine, which also takes the server directory.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class TssScriptPackageAction : DefDeployActionBase, IAction
    {
        private readonly SubSystem _system;

        #region Properties

        public string Description { get { return "Running imp scripts"; } }

        #endregion Properties

        #region Constructors

        public TssScriptPackageAction(IInstallContext installContext, Uri definitionFileUri,
            SubSystem system, string fileName = null)
            : base(installContext, definitionFileUri, DefinitionObjectType.Import, fileName, false)
        {
            _system = system;
        }
        #endregion Constructors

        #region Implementation of IAction

        /// <summary>
        /// Always returns true; the engine is set on _deployContext as a side effect, so it exists
        /// only after this method has been called.
        /// </summary>
        public override bool ShouldBeAdded()
        {
            if (InstallationParameters.GetValue("TssDatabaseType", "codebase")
                .Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
            {
                _deployContext.ImpScriptImportEngine = new SqlImpScriptImportEngine(InstallContext.InstallLogDirectory,
                   InstallContext.InstallId, _system);

            }
            else
            {
                _deployContext.ImpScriptImportEngine = new TssImpScriptImportEngine(InstallContext.ServerDirectory,
                    InstallContext.InstallLogDirectory, InstallContext.InstallId, _system);
            }


            return true;
        }
        #endregion Implementation of IAction
    }
}
