using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    [Flags]
    public enum ServerRole
    {
        None = 0,
        CoreServer = 1,
        ApplicationServer = 2,
        IntranetServer = 4,
        WebServer = 8,
        ComputeServer = 16,
        PaasServer = 32
    }
}
