/*
 * Reads only the operational web service settings from an application zip's IIS app config for a
 * given version. The settings are read through the shared base class reader, and the zip is
 * disposed before the settings are returned.
 */
using System.IO;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Entities.XmlSerialization;
using WE.Deploy.Gateways;
using Path = System.IO.Path;

namespace WE.Deploy.Actions
{
    public class InstallationConfigAction : PackageActionBase
    {
        public InstallationConfigAction(DeployContext deployContext)
            : base(
                deployContext,
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log),
                new IisManager(deployContext.Log))
        {
        }

        public OperationalWsConfig ReadOperationalWsConfig(string zipPath, string version = "")
        {
            using (var unzipAction = new UnzipAction(zipPath, Log))
            {
                var appConfig = ReadIisAppConfig(unzipAction, version);

                return appConfig.OperationalWs;
            }
        }
    }
}
