/*
 * Rebuilds the NotificationFromServiceDate executable config from its sample file in the server
 * directory. It sets MetaServiceUri and CiceronNameServer from the installation parameters.
 * Without a sample nothing happens. Errors are logged rather than thrown, so the installation goes
 * on.
 */
using System;
using System.IO;
using System.Xml;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class CreateEcNotificationFromServiceDateConfigAction : BaseAction, IAction
    {
        public string Description => "Create NotificationFromServiceDate config file";

        public CreateEcNotificationFromServiceDateConfigAction(IInstallContext installContext) 
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            CreateConfigFile();
        }

        private void CreateConfigFile()
        {
            var sampleConfigPath = Path.Combine(InstallContext.InstallationDirectories.ServerDirectory, "PRIVITIA.Welfare.EC.NotificationFromServiceDate.exe.config.sample");
            var ecNotificationFromServiceDateConfigPath = Path.Combine(InstallContext.InstallationDirectories.ServerDirectory, "PRIVITIA.Welfare.EC.NotificationFromServiceDate.exe.config");

            if (!Os.File.Exists(sampleConfigPath))
            {
                return;
            }

            try
            {
                // The old file is removed because the Copy below does not overwrite.
                if (Os.File.Exists(ecNotificationFromServiceDateConfigPath))
                {
                    Os.File.Delete(ecNotificationFromServiceDateConfigPath);
                }

                Os.File.Copy(sampleConfigPath, ecNotificationFromServiceDateConfigPath);

                SetConfigValues(ecNotificationFromServiceDateConfigPath);
            }
            catch (Exception e)
            {
                Log.TraceMsg(LogEventType.Error, e, "Failed to crate and edit PRIVITIA.Welfare.EC.NotificationFromServiceDate.exe.config");
            }
        }

        private void SetConfigValues(string path)
        {
            var metaServiceUri = InstallationParametersUtil.MetaServiceUri(InstallContext.InstallationParameters);
            var tssServer = InstallContext.InstallationParameters.GetValue("TssServer", "");

            var doc = new XmlDocument();

            using (var stream = Os.File.OpenRead(path))
            {
                doc.Load(stream);
            }

            var metaServiceUriNode = doc.SelectSingleNode("//configuration/appSettings/add[@key='MetaServiceUri']");
            // Only an existing value attribute is updated. A missing entry is not added.
            if (metaServiceUriNode?.Attributes?["value"] != null)
            {
                metaServiceUriNode.Attributes["value"].Value = metaServiceUri;
            }

            var tssServerNode = doc.SelectSingleNode("//configuration/appSettings/add[@key='CiceronNameServer']");
            if (tssServerNode?.Attributes?["value"] != null)
            {
                tssServerNode.Attributes["value"].Value = tssServer;
            }
                
            // FileMode.Create truncates the file, so the saved document replaces the copied sample
            // completely.
            using (var stream = Os.File.Open(path, FileMode.Create, FileAccess.Write))
            {
                doc.Save(stream);
            }
        }
    }
}
