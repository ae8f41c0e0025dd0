/*
 * Defines installation work as a 64-bit flag set. The low bits up to 256 are basic steps that
 * combine into presets, and each bit from 9 to 52 is a single further named type.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    [Flags]
    // Names are written and read as they are (InstallationTypeUtil), so each new name is a flag of its
    // own (long: more than 32 flags); Everything/Entire are All and NotSet is None.
    public enum InstallationType : long
    {
        UpdateClientBinaries = 256,
        UpdateServerBinaries = 128,
        UpdateWebApplications = 64,
        CreateDomain = 16,
        RunImpScripts = 8,
        RunMetaScripts = 4,
        RunDbScripts = 2,
        Misc = 1,
        /// <summary>
        /// Zero, so HasFlag(None) is true for every value.
        /// </summary>
        None = 0,

        /// <summary>
        /// 128|64|8|4|2 = 206. This leaves out client binaries, CreateDomain and Misc.
        /// </summary>
        ServerFileAction = UpdateServerBinaries | UpdateWebApplications | RunImpScripts | RunMetaScripts | RunDbScripts,
        /// <summary>
        /// 16|8|4|2 = 30, which is domain creation plus the three script steps.
        /// </summary>
        NewCustomer = CreateDomain | RunImpScripts | RunMetaScripts | RunDbScripts,
        /// <summary>
        /// 256|128|64|16|8|4|2|1 = 479, every basic step.
        /// </summary>
        DefaultInstallation = UpdateClientBinaries | UpdateServerBinaries | UpdateWebApplications | CreateDomain | RunImpScripts | RunMetaScripts | RunDbScripts | Misc,
        /// <summary>
        /// Equals 479, so it holds none of the bits from 9 upward: (All &amp; Appserver) is 0, and
        /// All | Update is not equal to All.
        /// </summary>
        All = DefaultInstallation,

        /// <summary>
        /// 1L &lt;&lt; 9 = 512, the first bit above the basic steps. The L suffix matters, because
        /// an int 1 &lt;&lt; 32 wraps back to 1.
        /// </summary>
        Appserver = 1L << 9,
        Base = 1L << 10,
        ClassicDeploy = 1L << 11,
        ClassicInstall = 1L << 12,
        ClassicUpgrade = 1L << 13,
        Client = 1L << 14,
        ClientInstall = 1L << 15,
        ClientPackages = 1L << 16,
        ClientRegistry = 1L << 17,
        ClientUi = 1L << 18,
        Configuration = 1L << 19,
        ConfigurationOnly = 1L << 20,
        Database = 1L << 21,
        DatabaseOnly = 1L << 22,
        DatabasePackage = 1L << 23,
        Docserver = 1L << 24,
        DomainConfiguration = 1L << 25,
        DomainValues = 1L << 26,
        File = 1L << 27,
        Import = 1L << 28,
        Install = 1L << 29,
        InstallOnClient = 1L << 30,
        /// <summary>
        /// 1L &lt;&lt; 31 = 2147483648, already above int.MaxValue.
        /// </summary>
        New = 1L << 31,
        NewInstallation = 1L << 32,
        ParametersOnly = 1L << 33,
        Reconfigure = 1L << 34,
        Reinstall = 1L << 35,
        SQL = 1L << 36,
        Script = 1L << 37,
        Server = 1L << 38,
        Service = 1L << 39,
        Setup = 1L << 40,
        SoftwareOnly = 1L << 41,
        TranslationPatch = 1L << 42,
        UnknownPatch = 1L << 43,
        Update = 1L << 44,
        UpdateBetweenQaAndProdServers = 1L << 45,
        UpdateOnProdServers = 1L << 46,
        UpdateOnQaServers = 1L << 47,
        UpdateOnTestServers = 1L << 48,
        UpdateOnly = 1L << 49,
        Upgrade = 1L << 50,
        VelletecServices = 1L << 51,
        /// <summary>
        /// Highest flag, at bit 52.
        /// </summary>
        WebFrontend = 1L << 52,

        Everything = All,
        Entire = All,
        /// <summary>
        /// Shares the value 0 with None, so HasFlag(NotSet) is likewise true for any value.
        /// </summary>
        NotSet = None
    }
}
