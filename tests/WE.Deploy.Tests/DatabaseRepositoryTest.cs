/*
 * Checks that DatabaseRepository.AddRoles looks up role membership through the application
 * connection, not master. The two connections give opposite answers, and the test then reads which
 * SQL each one recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.DAL;

namespace WE.Deploy.Tests
{
    /// <summary>DatabaseRepository over two recording connections: master and the application database.</summary>
    [TestClass]
    public class DatabaseRepositoryTest
    {
        /// <summary>
        /// Records every statement it is given in Sql. A reader query returns one row naming the
        /// requested User only when UserIsRoleMember is set and the text mentions
        /// database_role_members; otherwise it returns no rows.
        /// </summary>
        private class Connection : IDatabaseConnection
        {
            public readonly List<string> Sql = new List<string>();
            public bool UserIsRoleMember;
            public string GetSource() => "srv";
            public IEnumerable<Dictionary<string, object>> ExecuteReader(string sql, Dictionary<string, string> parameters)
            {
                Sql.Add(sql);
                return UserIsRoleMember && sql.Contains("database_role_members")
                    ? new[] { new Dictionary<string, object> { { "username", parameters["User"] } } }
                    : Enumerable.Empty<Dictionary<string, object>>();
            }
            public void ExecuteNonQuery(string sql, Dictionary<string, string> parameters) => Sql.Add(sql);
            public void ExecuteNonQuery(string sql) => Sql.Add(sql);
            public object ExecuteScalar(string sql, Dictionary<string, string> parameters) { Sql.Add(sql); return 0; }
            public string ConnectionString => "Server=srv;";
            public SqlCredential Credential => null;
        }

        [TestMethod]
        public void RoleMembershipIsCheckedInTheApplicationDatabase()
        {
            // Master says appuser is already a member and the application connection says it is
            // not. The expected ALTER ROLE on the application connection therefore follows only if
            // the membership query went there.
            var master = new Connection { UserIsRoleMember = true };
            var application = new Connection();

            new DatabaseRepository(master, application).AddRoles("App", "appuser", "db_datareader");

            CollectionAssert.Contains(application.Sql, "USE [App]; ALTER ROLE [db_datareader] ADD MEMBER [appuser]");
        }
    }
}
