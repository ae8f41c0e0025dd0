/*
 * Contract describing one package: its Build, PublicVersion, Description and the Level, MainLevel,
 * SpLevel, UpdateLevel and NextLevel strings, with checks for whether it is a full, update or
 * feature package.
 */
using PRIVITIA.Welfare.Common.Data.Configuration;

namespace WE.Deploy.DAL
{
    public interface IPackageInformation
    {
        string Build { get; }
        string PublicVersion { get; }
        string Level { get; }
        string MainLevel { get; }
        string SpLevel { get; }
        string UpdateLevel { get; }
        string NextLevel { get; }
        string Description { get; }

        bool IsFullPackage();

        bool IsUpdatePackage();

        bool IsFeaturePackage();
    }
}
