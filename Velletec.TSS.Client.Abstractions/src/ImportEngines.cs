/*
 * Declares the contracts for running .imp scripts against TSS. IStandardImportEngine works
 * asynchronously through a server session reached by an ISecurityService. IDbImportEngine works
 * synchronously over a caller's SqlConnection. ITssDbOps is the set of table operations a database
 * engine performs, each call naming the domain by its id. ImportEngineDb implements
 * IDbImportEngine and calls ITssDbOps once or more per script command. Both engines return one
 * ImportStatus per command that ran and expose a WriteReturnItem callback for results.
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace Velletec.TSS.Client.Abstractions
{
    /// <summary>Runs .imp scripts through a TSS server.</summary>
    public interface IStandardImportEngine
    {
        WriteReturnItem WriteReturnItem { get; set; }

        Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, string path);
        Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, string path, Encoding encoding);
        /// <summary>
        /// Runs script lines already held in memory instead of reading a file; basePath defaults to
        /// "." and encoding may be left null.
        /// </summary>
        Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, IEnumerable<string> commands, string basePath = ".", Encoding encoding = null);
    }

    /// <summary>
    /// Runs .imp scripts straight into a TSS database. domain, basePath and encoding may be null:
    /// then the script's SetDomain, the script's folder and LATIN1 apply.
    /// </summary>
    public interface IDbImportEngine
    {
        /// <summary>
        /// ImportEngineDb calls this with each command's status right after adding it to the
        /// returned list, so a caller sees results in script order while the import is still
        /// running.
        /// </summary>
        WriteReturnItem WriteReturnItem { get; set; }

        /// <summary>
        /// In ImportEngineDb this reads the whole file first, throws ArgumentNullException for a
        /// null connection, and returns a fully built list rather than a lazy sequence.
        /// </summary>
        IEnumerable<ImportStatus> Import(SqlConnection connection, string domain, string basePath, Encoding encoding, string path);
    }

    /// <summary>
    /// The operations on a TSS database: objects (with type), their data (per access: "*" public,
    /// "@Global", or the id of the object the value is for), containments, authorities and the log.
    /// </summary>
    public interface ITssDbOps
    {
        int GetDuid(string domainId, SqlConnection connection);
        bool DeleteDataValue(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key);
        /// <summary>
        /// When the value exists and dataOverwrite is false, TssDbOps leaves it unchanged and
        /// returns false.
        /// </summary>
        bool InsertDataData(SqlConnection connTo, string domainIdTo, string objectId, string access, string section, string key, string value, bool dataOverwrite);
        bool InsertAuthData(SqlConnection connTo, string domainIdTo, string roleId, string objectId);
        bool RemoveAuthData(SqlConnection connection, string domain, string roleId, string objId);
        bool InsertBinData(SqlConnection connTo, string domainIdTo, string objectId, string access, string key, int size, SqlBinary data);
        bool InsertContData(SqlConnection connTo, string domainIdTo, string ancestor, string descendent);
        bool RemoveContData(SqlConnection connection, string domain, string ancestor, string descendent);
        bool InsertObjData(SqlConnection connTo, string domainIdTo, string objectid, SecurityObjectType type, SecurityObjectAttribute attribute);
        /// <summary>
        /// A type of 0 matches objects of any type; the attribute is a bit mask whose set bits must
        /// all be present on the object.
        /// </summary>
        bool ExistingObjValue(SqlConnection connTo, string domainIdTo, string objectId, SecurityObjectType type, SecurityObjectAttribute attribute);
        bool DeleteObject(SqlConnection connection, string domain, string objId, SecurityObjectType type);
        bool RenameObject(SqlConnection connection, string domain, string objId, string newObjId);
        bool CloneObject(SqlConnection connection, string domain, string objId, string newObjId);
        string ReadUserPwd(SqlConnection connection, string domain, string user);
        /// <summary>
        /// The parameter named user is the object type to match, not a user id; defaultValue comes
        /// back when no value is found.
        /// </summary>
        string ReadDataData(SqlConnection connection, string domain, string objId, SecurityObjectType user, string accessString, string section, string key, string defaultValue);
        void InsertLogData(SqlConnection connection, string domain, string user, string role, string workstation, string timestamp, string msg);
        Dictionary<string, string> ReadObjectData(SqlConnection connection, string domain, string objId, string accessString, string section);
        bool HasContainment(SqlConnection connection, string domain, string ancestor, string descendent);
        bool HasAuth(SqlConnection connection, string domain, string role, string objId);
        IEnumerable<string> ReadContainments(SqlConnection connection, string domain, string objId);
    }
}
