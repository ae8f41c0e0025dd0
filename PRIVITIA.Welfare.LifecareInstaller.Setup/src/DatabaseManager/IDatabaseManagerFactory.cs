/*
 * Builds an IDatabaseManager from subsystem parameters, a configuration file and a database
 * configuration, so callers can swap implementations.
 */
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
    public interface IDatabaseManagerFactory
    {
        IDatabaseManager CreateDatabaseManager(SubSystemParameters parameters, IConfigurationFile iniFile, DatabaseConfiguration databaseConfiguration);
    }
}
