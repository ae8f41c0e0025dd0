/*
 * Manages one database: checks its existence and version, creates the user and database, grants
 * view definition, drops it, runs scripts, and opens admin or normal connections.
 */
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
    public interface IDatabaseManager
    {
        bool CheckIfDatabaseExists();

        string GetDatabaseVersion();

        void CreateUserAndDatabase();

        void GrantViewDefinition();

        void DropDatabase();

        void RunScript(string script);

        IDatabaseConnection Connect(bool admin);
    }
}
