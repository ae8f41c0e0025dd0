/*
 * Holds server and database software details. The constructor creates both parts so an object
 * initializer can fill their members directly, as SelectServerInformation does.
 */
using PRIVITIA.Welfare.Common.Data.Sql;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class SqlDatabaseServerInformation
    {
        public ServerInformation ServerInformation { get; set; }
        public DatabaseSoftwareInformation SoftwareInformation { get; set; }

        public SqlDatabaseServerInformation()
        {
            ServerInformation = new ServerInformation();
            SoftwareInformation = new DatabaseSoftwareInformation();
        }
    }
}
