using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    [Flags]
    public enum InstallationType
    {
        UpdateClientBinaries = 256,
        UpdateServerBinaries = 128,
        UpdateWebApplications = 64,
        CreateDomain = 16,
        RunImpScripts = 8,
        RunMetaScripts = 4,
        RunDbScripts = 2,
        Misc = 1,
        None = 0,

        ServerFileAction = UpdateServerBinaries | UpdateWebApplications | RunImpScripts | RunMetaScripts | RunDbScripts,
        NewCustomer = CreateDomain | RunImpScripts | RunMetaScripts | RunDbScripts,
        DefaultInstallation = UpdateClientBinaries | UpdateServerBinaries | UpdateWebApplications | CreateDomain | RunImpScripts | RunMetaScripts | RunDbScripts | Misc,
        All = DefaultInstallation
    }
}
