/*
 * Declares the session, factory and manager contracts of the TSS client. A session is obtained
 * from ISecurityServiceFactory or ISecurityManager for a host, port and TSS domain, and logs on
 * through ConnectAsync. It then opens, creates or deletes security objects, looks up users by
 * person id, issues tokens and identities, reads and writes the server log and runs server
 * maintenance. TssOptions holds the host, port and domain used when no meta domain supplies them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velletec.TSS.Client.Abstractions
{
    /// <summary>
    /// One session with a TSS server: ConnectAsync logs on, the other calls need that session.
    /// </summary>
    public interface ISecurityService : IDisposable
    {
        string TssDomain { get; }
        string HostName { get; }
        int Port { get; }
        string UserId { get; }
        ISecurityObject Role { get; }
        SecurityId SecurityId { get; }

        string GetProperty(string key);
        void SetProperty(string key, string value);
        Task<Status> GetStatusAsync();
        Task ConnectAsync(string userId, string password);
        Task ActivateRoleAsync(string role);
        Task<ISecurityObject> CreateObjectAsync(string id, SecurityObjectType type);
        /// <summary>
        /// OpenAttribute flags state the access asked for: Invalid asks for none, which the enum
        /// marks as an existence test, and the OpenFor* names are combinations of Read, Write,
        /// Authority and Exclusive.
        /// </summary>
        Task<ISecurityObject> OpenObjectAsync(string id, SecurityObjectType type, OpenAttribute attribute);
        /// <summary>
        /// DeleteAttribute chooses what is removed: All, also named Delete, takes the object with
        /// what is linked to it, and the other flags take single parts.
        /// </summary>
        Task<bool> DeleteObjectAsync(string id, SecurityObjectType type, DeleteAttribute attribute);
        Task<string> GetEdlevoDataRolesWithGroupsAsync(IEnumerable<string> roleIds, bool onlyVisibleFunctions);
        Task<string> GetEdlevoDataRolesWithGroupsFromUrlsAsync(IEnumerable<string> functionIds, bool onlyVisibleFunctions);
        Task<string> GetEdlevoDataRolesAsync(IEnumerable<string> roleIds, bool onlyVisibleFunctions);
        Task<string> GetEdlevoDataRolesFromUrlsAsync(IEnumerable<string> functionIds, bool onlyVisibleFunctions);
        Task<bool> IsObjectAsync(string id, SecurityObjectType type);
        Task<IEnumerable<ILogItem>> GetLogItemsAsync(string logTime);
        Task WriteLogAsync(string text, int type);
        Task DeleteLogAsync(string logTime);
        Task<bool> VerifyPasswordAsync(string password);
        Task<bool> SetPasswordAsync(string oldPassword, string newPassword);
        /// <summary>
        /// idType takes a PersonId Type name such as "Ssn" or "HsaId", the keys TSS maps person ids
        /// by. LookupPersonIdAsync goes the other way, from a user id to an id and its type.
        /// </summary>
        Task<string> LookupUserIdAsync(string idType, string id);
        Task<IdAndType> LookupPersonIdAsync(string userId);
        Task<string> CreateTokenAsync(string clientId, string scope, TimeSpan lifetime, IDictionary<string, string> properties);
        Task<string> CreateIdentityAsync(string userId, IDictionary<string, string> properties);
        Task RemoveIdentityAsync(string identityKey);
        Task<string> CreateArtifactAsync(string identityKey);
        Task<IEnumerable<string>> GetLifecareDataAsync(string userId, IEnumerable<string> groupsFilter, IEnumerable<string> rolesFilter, IEnumerable<string> urlsFilter);
        Task<IEnumerable<string>> GetLifecareDataForRoleAsync(string userId, string role, IEnumerable<string> groupsFilter, IEnumerable<string> rolesFilter, IEnumerable<string> urlsFilter);
        Task<bool> GetLifecareAnyUrlAsync(string userId, string urlFilter);
        Task<bool> ResetCaches();
        Task<string> ExportCaches();
        Task CompressServerAsync();
        Task LockServerAsync();
        Task UnlockServerAsync();
    }

    /// <summary>
    /// The second overload also takes a meta domain id beside the server's host, port and TSS
    /// domain.
    /// </summary>
    public interface ISecurityServiceFactory
    {
        ISecurityService CreateSecurityService(string tssHost, int tssPort, string tssDomain);
        ISecurityService CreateSecurityService(string domainId, string tssHost, int tssPort, string tssDomain);
    }

    /// <summary>
    /// Hands out security services: for a given server, for the one in TssOptions, or for the one
    /// a meta domain names (PCC.Ciceron.SecurityServer/SecurityDomain).
    /// </summary>
    public interface ISecurityManager
    {
        ISecurityService GetSecurityService(string tssHost, int tssPort, string tssDomain);
        ISecurityService GetSecurityService();
        Task<ISecurityService> GetSecurityServiceAsync(string domainId);
    }

    /// <summary>The TSS server the client talks to when no meta domain names one.</summary>
    public class TssOptions
    {
        public string TssHost { get; set; }
        public int TssPort { get; set; }
        public string TssDomain { get; set; }
    }
}
