/*
 * Checks the current login's server-wide SQL Server permissions through HAS_PERMS_BY_NAME, which
 * yields 1 when the permission is held.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public static class SqlPermissionHelper
    {
        public static bool HasCreateDatabasePermission(ISqlConnectionManager sqlConnectionManager)
        {
            var value = sqlConnectionManager.ExecuteScalar("SELECT HAS_PERMS_BY_NAME(null, null, 'CREATE ANY DATABASE')", -1);

            // Only a boxed int equal to 1 counts; 0, null, DBNull or any other type gives false.
            return value is int i && i == 1;
        }

        public static bool HasAlterAnyLoginPermission(ISqlConnectionManager sqlConnectionManager)
        {
            var value = sqlConnectionManager.ExecuteScalar("SELECT HAS_PERMS_BY_NAME(null, null, 'ALTER ANY LOGIN')", -1);

            return value is int i && i == 1;
        }
    }
}
