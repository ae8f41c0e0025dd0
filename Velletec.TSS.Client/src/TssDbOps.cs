/*
 * The operations on a TSS database, one SQL statement (or a few) each, for the import engine
 * that writes straight into the database (ImportEngineDb, through TssDbOpsWrapper). Every row
 * carries the DUID of its TSS domain (TSS_DOMAIN). The tables:
 *   TSS_DOMAIN (DUID, DOMAINID)                      the domains
 *   TSS_OBJ    (DUID, OBJECTID, TYPE, ATTRIBUTE)     the objects, TYPE a SecurityObjectType
 *   TSS_DATA   (DUID, OBJECTID, ACCESS, SECTION, [KEY], VALUE)
 *              an object's values; ACCESS is "*" (public), "@Global", ... or the id of the object
 *              the value is for
 *   TSS_BIN    (DUID, OBJECTID, ACCESS, [KEY], SIZE, DATA)   binary values
 *   TSS_CONT   (DUID, ANCESTOR, DESCENDENT)          containments
 *   TSS_AUTH   (DUID, ROLEID, OBJECTID)              authorities of roles on objects
 *   TSS_LOG    (DUID, USERID, ROLEID, WORKSTATION, [TIMESTAMP], MSG)
 * A user's password (its hash) is the value %SYS%/Password of the user object.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using Microsoft.Data.SqlClient;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client
{
    /// <summary>
    /// Each public method creates and disposes its own SqlCommand on the caller's connection, first
    /// resolving the domain id to its DUID with a separate query, so one call costs at least two
    /// round trips. Nothing here opens or closes the connection or wraps statements in a
    /// transaction.
    /// </summary>
    internal static class TssDbOps
    {
        /// <summary>
        /// Section and key under which ReadUserPwd finds a user's password hash.
        /// </summary>
        private const string PasswordSection = "%SYS%";
        private const string PasswordKey = "Password";

        /// <summary>The DUID of a domain, -1 when the database has no such domain.</summary>
        public static int GetDuid(string domainId, SqlConnection connection)
        {
            // When no domain matches, Scalar returns null and the method gives -1.
            var duid = Scalar(connection, "SELECT DUID FROM TSS_DOMAIN WHERE DOMAINID = @domainId", ("@domainId", domainId));
            return duid == null ? -1 : System.Convert.ToInt32(duid);
        }

        public static bool DeleteDataValue(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key)
        {
            // True when at least one row was removed; a value that is not there gives false.
            return Execute(connTo,
                "DELETE FROM TSS_DATA WHERE DUID = @duid AND OBJECTID = @objectId AND ACCESS = @access AND SECTION = @section AND [KEY] = @key",
                ("@duid", GetDuid(domainIdTo, connTo)), ("@objectId", objectId), ("@access", access), ("@section", section), ("@key", key)) > 0;
        }

        /// <summary>
        /// Writes a value; an existing value is replaced only with dataOverwrite (else false).
        /// </summary>
        public static bool InsertDataData(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key, string value, bool dataOverwrite)
        {
            var duid = GetDuid(domainIdTo, connTo);
            // One parameter set serves the count, update and insert below; a null value is stored
            // as an empty string.
            var parameters = new[] { ("@duid", (object)duid), ("@objectId", objectId), ("@access", access), ("@section", section), ("@key", key), ("@value", value ?? string.Empty) };
            // SQL Server's COUNT(*) comes back as int, so the pattern match holds whenever the
            // query ran.
            if (Scalar(connTo, "SELECT COUNT(*) FROM TSS_DATA WHERE DUID = @duid AND OBJECTID = @objectId AND ACCESS = @access AND SECTION = @section AND [KEY] = @key", parameters) is int count && count > 0)
            {
                // An existing row with dataOverwrite false returns false at once and changes
                // nothing; writing "b" over "a" without overwrite keeps "a".
                return dataOverwrite && Execute(connTo,
                    "UPDATE TSS_DATA SET VALUE = @value WHERE DUID = @duid AND OBJECTID = @objectId AND ACCESS = @access AND SECTION = @section AND [KEY] = @key",
                    parameters) > 0;
            }

            // Reached only when the count found no row.
            return Execute(connTo,
                "INSERT INTO TSS_DATA (DUID, OBJECTID, ACCESS, SECTION, [KEY], VALUE) VALUES (@duid, @objectId, @access, @section, @key, @value)",
                parameters) > 0;
        }

        public static bool InsertAuthData(SqlConnection connTo, string domainIdTo, string roleId, string objectId)
        {
            // An authority already recorded returns false without being inserted again.
            return !HasAuth(connTo, domainIdTo, roleId, objectId) && Execute(connTo,
                "INSERT INTO TSS_AUTH (DUID, ROLEID, OBJECTID) VALUES (@duid, @roleId, @objectId)",
                ("@duid", GetDuid(domainIdTo, connTo)), ("@roleId", roleId), ("@objectId", objectId)) > 0;
        }

        public static bool RemoveAuthData(SqlConnection connection, string domain, string roleId, string objId)
        {
            // False when no such authority existed.
            return Execute(connection, "DELETE FROM TSS_AUTH WHERE DUID = @duid AND ROLEID = @roleId AND OBJECTID = @objectId",
                ("@duid", GetDuid(domain, connection)), ("@roleId", roleId), ("@objectId", objId)) > 0;
        }

        public static bool InsertBinData(SqlConnection connTo, string domainIdTo, string objectId, string access, string key, int size, SqlBinary data)
        {
            var duid = GetDuid(domainIdTo, connTo);
            // Any existing value with the same object, access and key is deleted first so that the
            // insert replaces it; size and data are stored as given.
            Execute(connTo, "DELETE FROM TSS_BIN WHERE DUID = @duid AND OBJECTID = @objectId AND ACCESS = @access AND [KEY] = @key",
                ("@duid", duid), ("@objectId", objectId), ("@access", access), ("@key", key));
            return Execute(connTo,
                "INSERT INTO TSS_BIN (DUID, OBJECTID, ACCESS, [KEY], SIZE, DATA) VALUES (@duid, @objectId, @access, @key, @size, @data)",
                ("@duid", duid), ("@objectId", objectId), ("@access", access), ("@key", key), ("@size", size), ("@data", data)) > 0;
        }

        public static bool InsertContData(SqlConnection connTo, string domainIdTo, string ancestor, string descendent)
        {
            // An existing containment returns false without a duplicate being inserted.
            return !HasContainment(connTo, domainIdTo, ancestor, descendent) && Execute(connTo,
                "INSERT INTO TSS_CONT (DUID, ANCESTOR, DESCENDENT) VALUES (@duid, @ancestor, @descendent)",
                ("@duid", GetDuid(domainIdTo, connTo)), ("@ancestor", ancestor), ("@descendent", descendent)) > 0;
        }

        public static bool RemoveContData(SqlConnection connection, string domain, string ancestor, string descendent)
        {
            // Removes only this direct link; false when it was not there.
            return Execute(connection, "DELETE FROM TSS_CONT WHERE DUID = @duid AND ANCESTOR = @ancestor AND DESCENDENT = @descendent",
                ("@duid", GetDuid(domain, connection)), ("@ancestor", ancestor), ("@descendent", descendent)) > 0;
        }

        /// <summary>Adds an object; false when one of that id exists.</summary>
        public static bool InsertObjData(SqlConnection connTo, string domainIdTo, string objectid, SecurityObjectType type, SecurityObjectAttribute attribute)
        {
            // ObjectExists ignores type, so an id already used by an object of any type blocks the
            // insert.
            return !ObjectExists(connTo, domainIdTo, objectid) && Execute(connTo,
                "INSERT INTO TSS_OBJ (DUID, OBJECTID, TYPE, ATTRIBUTE) VALUES (@duid, @objectId, @type, @attribute)",
                ("@duid", GetDuid(domainIdTo, connTo)), ("@objectId", objectid), ("@type", (int)type), ("@attribute", (int)attribute)) > 0;
        }

        /// <summary>Whether an object of that id and type (any type for All) exists.</summary>
        public static bool ExistingObjValue(SqlConnection connTo, string domainIdTo, string objectId, SecurityObjectType type, SecurityObjectAttribute attribute)
        {
            // Type 0 turns off the type filter. The attribute test keeps rows that have all the
            // given bits: with attribute 3 a row needs bits 1 and 2, and 0 passes every row.
            return Scalar(connTo,
                "SELECT COUNT(*) FROM TSS_OBJ WHERE DUID = @duid AND OBJECTID = @objectId AND (@type = 0 OR TYPE = @type) AND (ATTRIBUTE & @attribute) = @attribute",
                ("@duid", GetDuid(domainIdTo, connTo)), ("@objectId", objectId), ("@type", (int)type), ("@attribute", (int)attribute)) is int count && count > 0;
        }

        /// <summary>Deletes an object with its values, links and authorities.</summary>
        public static bool DeleteObject(SqlConnection connection, string domain, string objId, SecurityObjectType type)
        {
            var duid = GetDuid(domain, connection);
            // The object row goes first: when nothing matches, false is returned and no other
            // table is touched.
            var deleted = Execute(connection, "DELETE FROM TSS_OBJ WHERE DUID = @duid AND OBJECTID = @objectId AND (@type = 0 OR TYPE = @type)",
                ("@duid", duid), ("@objectId", objId), ("@type", (int)type));
            if (deleted == 0)
            {
                return false;
            }

            // One batch clears every reference to the id in this domain: its own values, values
            // whose access is this id, its binary values, containments on either side and
            // authorities on either side. Its row count does not affect the result.
            Execute(connection,
                "DELETE FROM TSS_DATA WHERE DUID = @duid AND (OBJECTID = @objectId OR ACCESS = @objectId); " +
                "DELETE FROM TSS_BIN WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "DELETE FROM TSS_CONT WHERE DUID = @duid AND (ANCESTOR = @objectId OR DESCENDENT = @objectId); " +
                "DELETE FROM TSS_AUTH WHERE DUID = @duid AND (ROLEID = @objectId OR OBJECTID = @objectId)",
                ("@duid", duid), ("@objectId", objId));
            return true;
        }

        /// <summary>Gives an object a new id everywhere it is named; false when the new id is taken.</summary>
        public static bool RenameObject(SqlConnection connection, string domain, string objId, string newObjId)
        {
            // A new id already used by any object returns false before any update.
            if (ObjectExists(connection, domain, newObjId))
            {
                return false;
            }

            var duid = GetDuid(domain, connection);
            // One batch moves the id in every column that names an object. ExecuteNonQuery sums
            // the rows of all statements, so false means the old id appeared nowhere in the
            // domain. With row counts on, an object with two values and one authority on it
            // reports 1 + 2 + 1 = 4.
            return Execute(connection,
                "UPDATE TSS_OBJ SET OBJECTID = @newId WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "UPDATE TSS_DATA SET OBJECTID = @newId WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "UPDATE TSS_DATA SET ACCESS = @newId WHERE DUID = @duid AND ACCESS = @objectId; " +
                "UPDATE TSS_BIN SET OBJECTID = @newId WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "UPDATE TSS_CONT SET ANCESTOR = @newId WHERE DUID = @duid AND ANCESTOR = @objectId; " +
                "UPDATE TSS_CONT SET DESCENDENT = @newId WHERE DUID = @duid AND DESCENDENT = @objectId; " +
                "UPDATE TSS_AUTH SET ROLEID = @newId WHERE DUID = @duid AND ROLEID = @objectId; " +
                "UPDATE TSS_AUTH SET OBJECTID = @newId WHERE DUID = @duid AND OBJECTID = @objectId",
                ("@duid", duid), ("@objectId", objId), ("@newId", newObjId)) > 0;
        }

        /// <summary>
        /// Makes a copy of an object under a new id: its values, what it contains and the
        /// authorities it holds, and the containments and authorities naming it.
        /// </summary>
        public static bool CloneObject(SqlConnection connection, string domain, string objId, string newObjId)
        {
            // A new id that is already taken returns false before anything is copied.
            if (ObjectExists(connection, domain, newObjId))
            {
                return false;
            }

            var duid = GetDuid(domain, connection);
            // Each INSERT ... SELECT copies the rows naming the old id, putting the new id in its
            // place, and the source keeps all its rows. When the old id appears in none of these
            // tables, every SELECT is empty, the summed count is 0 and the result is false.
            return Execute(connection,
                "INSERT INTO TSS_OBJ (DUID, OBJECTID, TYPE, ATTRIBUTE) SELECT DUID, @newId, TYPE, ATTRIBUTE FROM TSS_OBJ WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "INSERT INTO TSS_DATA (DUID, OBJECTID, ACCESS, SECTION, [KEY], VALUE) SELECT DUID, @newId, ACCESS, SECTION, [KEY], VALUE FROM TSS_DATA WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "INSERT INTO TSS_BIN (DUID, OBJECTID, ACCESS, [KEY], SIZE, DATA) SELECT DUID, @newId, ACCESS, [KEY], SIZE, DATA FROM TSS_BIN WHERE DUID = @duid AND OBJECTID = @objectId; " +
                "INSERT INTO TSS_CONT (DUID, ANCESTOR, DESCENDENT) SELECT DUID, @newId, DESCENDENT FROM TSS_CONT WHERE DUID = @duid AND ANCESTOR = @objectId; " +
                "INSERT INTO TSS_CONT (DUID, ANCESTOR, DESCENDENT) SELECT DUID, ANCESTOR, @newId FROM TSS_CONT WHERE DUID = @duid AND DESCENDENT = @objectId; " +
                "INSERT INTO TSS_AUTH (DUID, ROLEID, OBJECTID) SELECT DUID, @newId, OBJECTID FROM TSS_AUTH WHERE DUID = @duid AND ROLEID = @objectId; " +
                "INSERT INTO TSS_AUTH (DUID, ROLEID, OBJECTID) SELECT DUID, ROLEID, @newId FROM TSS_AUTH WHERE DUID = @duid AND OBJECTID = @objectId",
                ("@duid", duid), ("@objectId", objId), ("@newId", newObjId)) > 0;
        }

        /// <summary>The stored password hash of a user, null when it has none.</summary>
        public static string ReadUserPwd(SqlConnection connection, string domain, string user)
        {
            // The join with TSS_OBJ limits the match to a User object, so a same-named object of
            // another type gives no hash. No row, or a NULL value, yields null.
            return Scalar(connection,
                "SELECT D.VALUE FROM TSS_DATA D JOIN TSS_OBJ O ON O.DUID = D.DUID AND O.OBJECTID = D.OBJECTID " +
                "WHERE D.DUID = @duid AND D.OBJECTID = @user AND O.TYPE = @type AND D.SECTION = @section AND D.[KEY] = @key",
                ("@duid", GetDuid(domain, connection)), ("@user", user), ("@type", (int)SecurityObjectType.User),
                ("@section", PasswordSection), ("@key", PasswordKey)) as string;
        }

        public static string ReadDataData(SqlConnection connection, string domain, string objId, SecurityObjectType user, string accessString, string section, string key, string defaultValue)
        {
            // Type 0 matches any object type. The access must match exactly, so a public "*" value
            // is not found when an object id is asked for.
            var value = Scalar(connection,
                "SELECT D.VALUE FROM TSS_DATA D JOIN TSS_OBJ O ON O.DUID = D.DUID AND O.OBJECTID = D.OBJECTID " +
                "WHERE D.DUID = @duid AND D.OBJECTID = @objectId AND (@type = 0 OR O.TYPE = @type) AND D.ACCESS = @access AND D.SECTION = @section AND D.[KEY] = @key",
                ("@duid", GetDuid(domain, connection)), ("@objectId", objId), ("@type", (int)user), ("@access", accessString),
                ("@section", section), ("@key", key)) as string;
            // A missing row and a NULL value both give defaultValue, because Scalar returns null
            // for each.
            return value ?? defaultValue;
        }

        public static void InsertLogData(SqlConnection connection, string domain, string user, string role, string workstation, string timestamp, string msg)
        {
            // Null user, role, workstation and message are stored as empty strings; the timestamp
            // is stored as the text given. The insert's row count is not returned.
            Execute(connection,
                "INSERT INTO TSS_LOG (DUID, USERID, ROLEID, WORKSTATION, [TIMESTAMP], MSG) VALUES (@duid, @user, @role, @workstation, @timestamp, @msg)",
                ("@duid", GetDuid(domain, connection)), ("@user", user ?? string.Empty), ("@role", role ?? string.Empty),
                ("@workstation", workstation ?? string.Empty), ("@timestamp", timestamp), ("@msg", msg ?? string.Empty));
        }

        /// <summary>The key/value pairs of one section of an object's values for one access.</summary>
        public static Dictionary<string, string> ReadObjectData(SqlConnection connection, string domain, string objId, string accessString, string section)
        {
            var result = new Dictionary<string, string>();
            using (var command = Command(connection,
                "SELECT [KEY], VALUE FROM TSS_DATA WHERE DUID = @duid AND OBJECTID = @objectId AND ACCESS = @access AND SECTION = @section",
                ("@duid", GetDuid(domain, connection)), ("@objectId", objId), ("@access", accessString), ("@section", section)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // One entry per key: should a key occur twice, the later row replaces the
                    // earlier one, and a NULL value is kept as null.
                    result[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                }
            }

            return result;
        }

        public static bool HasContainment(SqlConnection connection, string domain, string ancestor, string descendent)
        {
            // Checks only a direct link; a chain through an intermediate object is not followed.
            return Scalar(connection, "SELECT COUNT(*) FROM TSS_CONT WHERE DUID = @duid AND ANCESTOR = @ancestor AND DESCENDENT = @descendent",
                ("@duid", GetDuid(domain, connection)), ("@ancestor", ancestor), ("@descendent", descendent)) is int count && count > 0;
        }

        public static bool HasAuth(SqlConnection connection, string domain, string role, string objId)
        {
            return Scalar(connection, "SELECT COUNT(*) FROM TSS_AUTH WHERE DUID = @duid AND ROLEID = @roleId AND OBJECTID = @objectId",
                ("@duid", GetDuid(domain, connection)), ("@roleId", role), ("@objectId", objId)) is int count && count > 0;
        }

        /// <summary>The ids of the objects an object contains.</summary>
        public static IEnumerable<string> ReadContainments(SqlConnection connection, string domain, string objId)
        {
            // Only direct descendents are listed, without following them further; an object with
            // none gives an empty list.
            var result = new List<string>();
            using (var command = Command(connection, "SELECT DESCENDENT FROM TSS_CONT WHERE DUID = @duid AND ANCESTOR = @ancestor",
                ("@duid", GetDuid(domain, connection)), ("@ancestor", objId)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(reader.GetString(0));
                }
            }

            return result;
        }

        private static bool ObjectExists(SqlConnection connection, string domain, string objectId)
        {
            // Type All with attribute None checks the id whatever the object's type.
            return ExistingObjValue(connection, domain, objectId, SecurityObjectType.All, SecurityObjectAttribute.None);
        }

        private static SqlCommand Command(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            var command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
            {
                // A null is sent as DBNull.Value, because a parameter whose value is C# null is
                // not supplied at all and the statement would fail.
                command.Parameters.AddWithValue(name, value ?? System.DBNull.Value);
            }

            return command;
        }

        private static int Execute(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = Command(connection, sql, parameters))
            {
                // Returns the rows affected, summed over all statements of a batch.
                return command.ExecuteNonQuery();
            }
        }

        private static object Scalar(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = Command(connection, sql, parameters))
            {
                var result = command.ExecuteScalar();
                // ExecuteScalar returns null when no row comes back and DBNull for a NULL first
                // column; both reach the caller as null.
                return result is System.DBNull ? null : result;
            }
        }
    }
}
