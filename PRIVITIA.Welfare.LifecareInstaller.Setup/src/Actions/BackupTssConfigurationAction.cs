/*
 * Writes BackupTss.config into the BackupTss folder under the maintenance directory, and only when
 * a BackupTss maintenance job is configured. It records the server directory, the configuration
 * destination and one entry per installation domain, then saves. Any failure is rethrown as
 * ActionException.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class BackupTssConfigurationAction : BaseAction, IAction
    {
        public string Description => "Creating configuration files";

        public BackupTssConfigurationAction(IInstallContext installContext) : base(installContext)
        {
        }

        public bool ShouldBeAdded() => InstallationParameters.DoMaintenanceJobExist("BackupTss");

        protected override void Run()
        {
            try
            {
                SetupConfiguration();
            }
            catch (Exception e)
            {
                throw new ActionException("Failed to add TSS backup configuration", e);
            }
        }

        private void SetupConfiguration()
        {
            var configHandler = new MaintenanceJobConfigurationHandler(Path.Combine(InstallContext.MaintenanceDirectory, "BackupTss", "BackupTss.config"));
            configHandler.Add("ServerDirectory", InstallContext.ServerDirectory);
            configHandler.Add("ConfigurationDestinationDirectory", InstallationParameters.GetMaintenanceJobParameter("BackupTss", "ConfigurationDestinationDirectory", ""));

            foreach (var domainName in InstallationParameters.DomainNames)
            {
                Log.TraceMsg(Common.Log.LogEventType.Information, "Adding backup for {0}.", domainName);
                // The TssDestinationDirectory parameter is used as a format string with the domain
                // name as {0}. For example, "D:\Backup\{0}" with domain "North" gives
                // "D:\Backup\North"; a missing parameter gives an empty path for every domain.
                configHandler.Add("domain", domainName, "TssDestinationDirectory", string.Format(InstallationParameters.GetMaintenanceJobParameter("BackupTss", "TssDestinationDirectory", ""), domainName));
            }

            // Entries are persisted only by this single Save call, made after every domain has
            // been added.
            configHandler.Save();
        }
    }
}
