using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
    /// <summary>Creates the database manager of a subsystem (SQL Server is the one database the installer manages).</summary>
    public class DatabaseManagerFactory : IDatabaseManagerFactory
    {
        private readonly InstallContext _installContext;

        public DatabaseManagerFactory(InstallContext installContext)
        {
            _installContext = installContext;
        }

        public IDatabaseManager CreateDatabaseManager(SubSystemParameters parameters, IConfigurationFile iniFile, DatabaseConfiguration databaseConfiguration)
        {
            return new MssqlDatabaseManager(_installContext, parameters, iniFile, databaseConfiguration);
        }
    }
}
