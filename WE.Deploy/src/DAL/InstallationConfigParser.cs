/*
 * Turns an installation.config into an IisAppConfig for this environment. IIS applications and
 * static web apps get their site (under the environment's IIS sites folder) and application pool
 * (the site's unless the config names its own); the physical path defaults to the application
 * path under the site folder, below a version folder when a version is given. Application pools
 * running as a specific user get the environment's credentials for that pool. A slot deploy
 * moves path, pool, folder and operational path to their ".DeploymentSlot" names.
 */
using System.IO;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public class InstallationConfigParser : IInstallationConfigParser
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly IisConfigRepositoryXml _iisConfigRepository;

        public InstallationConfigParser(IEnvironmentConfigRepository environmentConfigRepository, IisConfigRepositoryXml iisConfigRepository)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _iisConfigRepository = iisConfigRepository;
        }

        public IisAppConfig Parse(string zipName, string installationConfigXml, string version = "", bool isSlot = false, bool createSlotApplication = false)
        {
            var config = IisConfigRepositoryXml.DeserializeIisAppConfig(zipName, installationConfigXml, version);
            if (config.Type != IisAppType.IisApplication && config.Type != IisAppType.StaticWebApp)
            {
                return config;
            }

            config.SiteConfig = _iisConfigRepository.GetSiteConfig(config.Site);
            config.SiteConfig.AppConfigs.Add(config);
            if (config.SiteConfig.AppPoolConfig != null)
            {
                SetCredentials(config.SiteConfig.AppPoolConfig);
            }

            if (string.IsNullOrEmpty(config.AppPool))
            {
                config.AppPool = config.SiteConfig.AppPool;
            }
            if (config.AppPoolConfig == null)
            {
                config.AppPoolConfig = _iisConfigRepository.GetAppPoolConfig(config.AppPool);
            }
            config.AppPoolConfig.Name = config.AppPool;

            if (string.IsNullOrEmpty(config.PhysicalPath))
            {
                var sitePath = string.IsNullOrEmpty(version) ? config.SiteConfig.Path : Path.Combine(config.SiteConfig.Path, version);
                config.PhysicalPath = Path.Combine(sitePath, (config.Path ?? string.Empty).TrimStart('/'));
            }

            if (isSlot)
            {
                config.SetSlotPath();
                config.AppPool = IisAppConfig.GetSlotApplicationPoolName(config.AppPool);
                config.AppPoolConfig.Name = config.AppPool;
                config.PhysicalPath = IisAppConfig.GetSlotPhysicalPath(config.PhysicalPath);
                if (!string.IsNullOrEmpty(config.OperationalWs?.Path))
                {
                    config.SetSlotOperationalPath();
                }
            }

            SetCredentials(config.AppPoolConfig);
            return config;
        }

        private void SetCredentials(IisAppPoolConfig appPoolConfig)
        {
            if (appPoolConfig.IdentityType.Value != IisAppPoolIdentityType.SpecificUser)
            {
                return;
            }

            _environmentConfigRepository.GetApplicationPoolCredentials(appPoolConfig.Name, out var user, out var password);
            appPoolConfig.User = user;
            appPoolConfig.Password = password;
        }
    }
}
