/*
 * Compile-time constants shared by the setup. They cover package and version file names, an
 * offline folder name, the cloud host, length limits, installer executable and zip names, and the
 * file names of the server and client packages for each subsystem. Because these are const, their
 * values are copied into every assembly that references them, so changing one requires rebuilding
 * those assemblies.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public static class Constants
    {
        public const string PackageVersionFileName = "Version.txt";

        public const string PackageFileName = "Lifecare.pkg";

        public const string PackageOfflineFolder = "LifecareOffline";

        public const string NextVersionFileName = "NextVersion.txt";

        public const string CloudHost = "prod-lcsse.service.example";

        /// <summary>
        /// Length limits for domain names and the TSS administrator password.
        /// </summary>
        public const int MaxDomainNameLength = 10;
        public const int MaxTssAdminPassword = 20;

        public const string LifecareInstallerBuildId = "WE.Platform.LifecareInstaller";

        public const string LifecareInstallerZip = "WE.LifecareInstaller.zip";

        public const string LifecareInstaller = "LifecareInstaller.exe";
        /// <summary>
        /// File name of the x86 native SNI library used by Microsoft.Data.SqlClient.
        /// </summary>
        public const string MicrosoftDataSqlClientSniName = "Microsoft.Data.SqlClient.SNI.x86.dll";

        /// <summary>
        /// Relative path written as a verbatim string, so the backslash stays a literal separator.
        /// </summary>
        public const string RabbitMqInstallerPath = @"WE.Platform.RabbitMQ.Installer.CLI\WE.Platform.RabbitMQ.Installer.CLI.exe";

        //Zip Constants
        public const string IISconfigurationZipName = "WE.Platform.IISConfiguration.zip";
        /// <summary>
        /// Most zip names below come in Server/Client pairs per subsystem, some with Fi and Se
        /// variants.
        /// </summary>
        public const string MetaServiceZipName = "PRIVITIA.Welfare.Common.MetaService.zip";
        public const string CoreMetaServiceZipName = "WE.Platform.MetaService.zip";
        public const string MetaConsoleZipName = "PRIVITIA.Welfare.Common.MetaConsole.zip";
        public const string SysLogServiceZipName = "PRIVITIA.Welfare.Common.LogService.zip";
        public const string WeAgentZipName = "WE.Agent.zip";
        public const string WebAnalyticsOlapZipName = "WE.Education.WebAnalytics.OLAP.zip";
        public const string MemoryCacheServiceZipName = "PRIVITIA.Welfare.Common.MemoryCache.Service.zip";
        public const string CoreMemoryCacheServiceZipName = "WE.Platform.MemoryCache.Service.zip";
        public const string PreInstallerZipName = "WE.Platform.PreInstaller.zip";
        public const string TitanServerZipName = "WE.Platform.Titan.Server.zip";
        public const string TitanClientZipName = "WE.Platform.Titan.Client.zip";

        public const string XFilesServerZipName = "WE.Common.XFiles.Server.zip";
        public const string XFilesClientZipName = "WE.Common.XFiles.Client.zip";

        public const string PccServerZipName = "WE.Common.PCC.Server.zip";
        public const string PccClientZipName = "WE.Common.PCC.Client.zip";

        public const string KarServerZipName = "WE.Common.Population.Fi.Server.zip";
        public const string KarClientZipName = "WE.Common.Population.Fi.Client.zip";

        public const string KirServerZipName = "WE.Common.Population.Se.Server.zip";
        public const string KirClientZipName = "WE.Common.Population.Se.Client.zip";

        public const string BouServerZipName = "PRIVITIA.Welfare.Classic.BOU.Server.Package.zip";
        public const string BouClientZipName = "PRIVITIA.Welfare.Classic.BOU.Client.Package.zip";

        public const string FtbFiServerZipName = "WE.Common.Ftb.Fi.Server.zip";
        public const string FtbFiClientZipName = "WE.Common.Ftb.Fi.Client.zip";
        public const string FtbSeServerZipName = "WE.Common.Ftb.Se.Server.zip";
        public const string FtbSeClientZipName = "WE.Common.Ftb.Se.Client.zip";

        public const string IfoFiServerZipName = "WE.FamilyCare.Fi.Server.zip";
        public const string IfoFiClientZipName = "WE.FamilyCare.Fi.Client.zip";
        public const string IfoSeServerZipName = "WE.FamilyCare.Se.Server.zip";
        public const string IfoSeClientZipName = "WE.FamilyCare.Se.Client.zip";

        public const string VooServerZipName = "WE.ElderlyCare.Server.zip";
        public const string VooClientZipName = "WE.ElderlyCare.Client.zip";

        /// <summary>
        /// Kept as a string; like every const here, its value is embedded in callers at compile
        /// time.
        /// </summary>
        public const string PackageVersion = "45";

    
    }
}
