/*
 * Database object kinds, including None, plus the names of the SQL Server fixed database roles as
 * string constants.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public enum DatabaseObjectType
    {
        Database,
        User,
        None
    }

    public static class DatabaseRole
    {
        public const string DbDowner = "db_owner";

        public const string DdlAdmin = "db_ddladmin";

        public const string DataReader = "db_datareader";

        public const string DataWriter = "db_datawriter";
    }
}
