/*
 * Property bag for one subsystem: product, product code, SQL install file, database version,
 * product info table, the SubSystem value and a config object name.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class SubSystemParameters
    {
        public string Product { get; set; }
        public string ProductCode { get; set; }
        public string SqlInstallFile { get; set; }
        public string DatabaseVersion { get; set; }
        public string ProductInfoTable { get; set; }
        public SubSystem SubSystem { get; set; }
        public string SubSystemConfigObject { get; set; }
    }
}
