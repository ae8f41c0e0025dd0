/*
 * Exposes the static TssDbOps operations through an ITssDbOps instance, so code that takes the
 * interface can be given this class or another implementation. Every method passes its arguments
 * unchanged and in the same order to the TssDbOps method of the same name and returns that
 * method's result. The caller supplies the SqlConnection for each call.
 */
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client
{
    /// <summary>
    /// The class holds no fields, so all instances behave the same and one can be shared.
    /// </summary>
    public class TssDbOpsWrapper : ITssDbOps
    {
        /// <summary>
        /// The wrapper neither opens nor disposes the connection; keeping it in the right state and
        /// releasing it stays with the caller, as for every method here.
        /// </summary>
        public int GetDuid(string domainId, SqlConnection connection)
        {
            return TssDbOps.GetDuid(domainId, connection);
        }

        public bool DeleteDataValue(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key)
        {
            return TssDbOps.DeleteDataValue(connTo, domainIdTo, objectId, access, section, key);
        }

        /// <summary>
        /// The dataOverwrite flag is forwarded as is; the wrapper adds no check of its own for an
        /// existing value.
        /// </summary>
        public bool InsertDataData(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key, string value, bool dataOverwrite)
        {
            return TssDbOps.InsertDataData(connTo, domainIdTo, objectId, access, section, key, value, dataOverwrite);
        }

        public bool InsertAuthData(SqlConnection connTo, string domainIdTo, string roleId, string objectId)
        {
            return TssDbOps.InsertAuthData(connTo, domainIdTo, roleId, objectId);
        }

        public bool RemoveAuthData(SqlConnection connection, string domain, string roleId, string objId)
        {
            return TssDbOps.RemoveAuthData(connection, domain, roleId, objId);
        }

        /// <summary>
        /// The size and data arguments are forwarded separately; the wrapper does not compare size
        /// with the length of data.
        /// </summary>
        public bool InsertBinData(SqlConnection connTo, string domainIdTo, string objectId, string access, string key, int size, SqlBinary data)
        {
            return TssDbOps.InsertBinData(connTo, domainIdTo, objectId, access, key, size, data);
        }

        public bool InsertContData(SqlConnection connTo, string domainIdTo, string ancestor, string descendent)
        {
            return TssDbOps.InsertContData(connTo, domainIdTo, ancestor, descendent);
        }

        public bool RemoveContData(SqlConnection connection, string domain, string ancestor, string descendent)
        {
            return TssDbOps.RemoveContData(connection, domain, ancestor, descendent);
        }

        public bool InsertObjData(SqlConnection connTo, string domainIdTo, string objectid, SecurityObjectType type, SecurityObjectAttribute attribute)
        {
            return TssDbOps.InsertObjData(connTo, domainIdTo, objectid, type, attribute);
        }

        public bool ExistingObjValue(SqlConnection connTo, string domainIdTo, string objectId, SecurityObjectType type, SecurityObjectAttribute attribute)
        {
            return TssDbOps.ExistingObjValue(connTo, domainIdTo, objectId, type, attribute);
        }

        public bool DeleteObject(SqlConnection connection, string domain, string objId, SecurityObjectType type)
        {
            return TssDbOps.DeleteObject(connection, domain, objId, type);
        }

        public bool RenameObject(SqlConnection connection, string domain, string objId, string newObjId)
        {
            return TssDbOps.RenameObject(connection, domain, objId, newObjId);
        }

        public bool CloneObject(SqlConnection connection, string domain, string objId, string newObjId)
        {
            return TssDbOps.CloneObject(connection, domain, objId, newObjId);
        }

        public string ReadUserPwd(SqlConnection connection, string domain, string user)
        {
            return TssDbOps.ReadUserPwd(connection, domain, user);
        }

        /// <summary>
        /// The SecurityObjectType argument, named user here, is passed as the fourth argument, and
        /// defaultValue is forwarded as given.
        /// </summary>
        public string ReadDataData(SqlConnection connection, string domain, string objId, SecurityObjectType user, string accessString, string section, string key, string defaultValue)
        {
            return TssDbOps.ReadDataData(connection, domain, objId, user, accessString, section, key, defaultValue);
        }

        /// <summary>
        /// This is the only member with no return value, so the caller gets no result from the
        /// wrapper for this call.
        /// </summary>
        public void InsertLogData(SqlConnection connection, string domain, string user, string role, string workstation, string timestamp, string msg)
        {
            TssDbOps.InsertLogData(connection, domain, user, role, workstation, timestamp, msg);
        }

        /// <summary>
        /// The dictionary TssDbOps returns is handed back as the same instance; the wrapper does
        /// not copy it.
        /// </summary>
        public Dictionary<string, string> ReadObjectData(SqlConnection connection, string domain, string objId, string accessString, string section)
        {
            return TssDbOps.ReadObjectData(connection, domain, objId, accessString, section);
        }

        public bool HasContainment(SqlConnection connection, string domain, string ancestor, string descendent)
        {
            return TssDbOps.HasContainment(connection, domain, ancestor, descendent);
        }

        public bool HasAuth(SqlConnection connection, string domain, string role, string objId)
        {
            return TssDbOps.HasAuth(connection, domain, role, objId);
        }

        /// <summary>
        /// The sequence is returned without being enumerated or materialized by the wrapper, so any
        /// work it defers happens when the caller iterates it.
        /// </summary>
        public IEnumerable<string> ReadContainments(SqlConnection connection, string domain, string objId)
        {
            return TssDbOps.ReadContainments(connection, domain, objId);
        }
    }
}
