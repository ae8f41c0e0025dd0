/*
 * Hands out a new SqlConnectionManager for the given server instance, login and password on every
 * call; the factory itself keeps no state.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class DatabaseConnectionFactory : IDatabaseConnectionFactory
    {
        public ISqlConnectionManager CreateConnectionManager(string serverInstance, string login, string password)
        {
            return new SqlConnectionManager(serverInstance, login, password);
        }
    }
}
