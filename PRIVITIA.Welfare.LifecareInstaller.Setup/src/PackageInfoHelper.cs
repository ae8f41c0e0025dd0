/*
 * Wipes all recorded packages and meta endpoints, but only when the configuration manager is
 * initialized, the server has the DatabaseOnly role, and the "reinstall" parameter reads as true;
 * in every other case it returns without changes.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public static class PackageInfoHelper
    {
        public static void RemoveAllIfNeeded(IInstallContext installContext)
        {
            if (!installContext.ConfigurationManager.IsInitialized)
                return;
            
            if (!installContext.InstallationParameters.HasRoles(ServerRole.DatabaseOnly) || 
                !installContext.InstallationParameters.GetValue("reinstall", "").IsBool(true))
                return;

            var packageRepository = new InstallationRepository(installContext.ConfigurationManager);
            packageRepository.RemoveAllPackages();
            var metaEndpointRepository = new MetaEndpointRepository();
            metaEndpointRepository.RemoveAllEndpoints();
        }
    }
}
