/*
 * Upgrades the stored MIB configuration named by MibConfigName to version 1. The constructor loads
 * it from the Configuration folder under the server directory. ShouldBeAdded uses the server roles
 * and that stored version to decide whether the upgrade is needed. Run maps the loaded object and
 * writes it back.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Migrate;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using MigrateConfigs = PRIVITIA.Welfare.LifecareInstaller.Setup.Migrate;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    internal class MigrateMibConfigAction : BaseAction, IAction
    {
        private const string MibConfigName = "titan";

        /// <summary>
        /// Snapshot taken at construction; Run maps this object, so later edits to the file are not
        /// picked up.
        /// </summary>
        private readonly MibConfig _oldConfig;

        private string MibBasePath
        {
            // Example: ServerDirectory "D:\Srv" gives "D:\Srv\Configuration\".
            get { return string.Format("{0}\\Configuration\\", InstallContext.ServerDirectory); }
        }

        public string Description
        {
            get { return "Migrating configuration files"; }
        }

        public MigrateMibConfigAction(InstallContext installContext) : base(installContext)
        {
            var repository = new MigrateConfigs.XmlMibRepository(MibBasePath);
            // Loading here, not in Run, lets ShouldBeAdded inspect the version before the action
            // is queued.
            _oldConfig = repository.Load(MibConfigName);
        }

        public bool ShouldBeAdded()
        {
            // The upgrade is skipped in three cases: a server with neither role, a null result
            // from Load, or a config already at version 1.
            if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Database)
                || InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Application))
            {
                if (_oldConfig != null)
                {
                    return _oldConfig.Version != 1;
                }
            }

            return false;
        }

        protected override void Run()
        {
            var xmlMibRepository = new XmlMibRepository(MibBasePath);
            var mibConfig = MibConfigUtil.Map(_oldConfig);

            // Stamping version 1 makes ShouldBeAdded return false on later installs once this is
            // saved.
            mibConfig.Version = 1;

            xmlMibRepository.Save(MibConfigName, mibConfig);
        }
    }
}
