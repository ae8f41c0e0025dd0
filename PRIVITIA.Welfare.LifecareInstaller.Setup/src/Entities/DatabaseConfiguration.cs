/*
 * Carries the settings for one database: its type, host, name and schema, plus three login and
 * password pairs named for admin, user and read user.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class DatabaseConfiguration
    {
        public string DatabaseType { get; set; }
        public string Host { get; set; }
        public string Name { get; set; }
        public string AdminLogin { get; set; }
        public string AdminPassword { get; set; }
        public string UserLogin { get; set; }
        public string UserPassword { get; set; }
        public string ReadUserLogin { get; set; }
        public string ReadUserPassword { get; set; }
        public string Schema { get; set; }

        public DatabaseConfiguration()
        {
            // Every new instance starts with this admin login. All other properties stay null
            // until a caller sets them.
            AdminLogin = "lcinstall";
        }
    }
}
