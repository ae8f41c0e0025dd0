/*
 * Creates an ISqlConnectionManager for a given server instance and login credentials, so
 * connection creation can be replaced.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IDatabaseConnectionFactory
    {
        ISqlConnectionManager CreateConnectionManager(string serverInstance, string login, string password);
    }
}
