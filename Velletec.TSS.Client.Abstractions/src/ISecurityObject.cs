/*
 * Declares the client-side view of TSS security objects. An opened object links other opened
 * objects as authorities or containments, lists them as IObjectInfo id/type pairs, and reads or
 * writes section/key values as IDataItem entries. Listings come in two forms: the older one
 * filters by id and one section/key/value triple, the 2 forms by status and a list of EnumFilter
 * conditions. ILogItem describes one log entry, and the extension method fills the older authority
 * listing's filter arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velletec.TSS.Client.Abstractions
{
    /// <summary>
    /// An object opened on the TSS server; Pointer is the server's handle, released by Dispose.
    /// </summary>
    public interface ISecurityObject : IDisposable
    {
        string Id { get; }
        SecurityObjectType Type { get; }
        uint Pointer { get; }

        /// <summary>
        /// Links are made and broken by passing another ISecurityObject, that is an object already
        /// opened on the server; the result is a bool.
        /// </summary>
        Task<bool> AddAuthorityAsync(ISecurityObject obj);
        Task<bool> RemoveAuthorityAsync(ISecurityObject obj);
        Task<IEnumerable<IObjectInfo>> GetAuthoritiesAsync(string id, string section, string key, string value, SecurityObjectType type, EnumAttribute attributes);
        /// <summary>
        /// Unlike the older form, this takes no section/key/value arguments. Conditions go in
        /// filters, joined by And unless filterCondition says Or, and status picks enabled,
        /// disabled or all objects.
        /// </summary>
        Task<IEnumerable<IObjectInfo>> GetAuthorities2Async(string id, SecurityObjectType type, EnumAttribute attributes, SecurityObjectStatus status, IEnumerable<EnumFilter> filters, LogicOperator filterCondition = LogicOperator.And);

        Task<bool> AddContainmentAsync(ISecurityObject obj);
        Task<bool> RemoveContainmentAsync(ISecurityObject obj);
        Task<IEnumerable<IObjectInfo>> GetContainmentsAsync(string id, SecurityObjectType type, EnumAttribute attributes);
        Task<IEnumerable<IObjectInfo>> GetContainments2Async(string id, SecurityObjectType type, EnumAttribute attributes, SecurityObjectStatus status, IEnumerable<EnumFilter> filters, LogicOperator filterCondition = LogicOperator.And);

        /// <summary>
        /// Each read and write pair offers two scopes: attribute flags, or another opened object in
        /// place of those flags.
        /// </summary>
        Task<IEnumerable<IDataItem>> GetDataItemsAsync(string section, string key, ReadAttribute attributes);
        Task<IEnumerable<IDataItem>> GetDataItemsAsync(string section, string key, ISecurityObject obj);
        Task<string> ReadAsync(string section, string key, string defaultValue, ReadAttribute attributes);
        Task<string> ReadAsync(string section, string key, string defaultValue, ISecurityObject obj);
        Task<bool> WriteAsync(string section, string key, string value, WriteAttribute attributes);
        Task<bool> WriteAsync(string section, string key, string value, ISecurityObject obj);
    }

    public static class SecurityObjectExtensions
    {
        /// <summary>
        /// The authorities matching an id only, without a section/key/value filter.
        /// </summary>
        public static Task<IEnumerable<IObjectInfo>> GetAuthoritiesAsync(this ISecurityObject obj, string id, SecurityObjectType type, EnumAttribute attributes)
        {
            // Passes string.Empty, not null, for section, key and value, and forwards type and
            // attributes unchanged.
            return obj.GetAuthoritiesAsync(id, string.Empty, string.Empty, string.Empty, type, attributes);
        }
    }

    public interface IObjectInfo
    {
        string Id { get; }
        SecurityObjectType Type { get; }
    }

    public interface IDataItem
    {
        string Section { get; }
        string Key { get; }
        string Value { get; }
    }

    public interface ILogItem
    {
        string User { get; }
        string Role { get; }
        string Workstation { get; }
        string Time { get; }
        string Text { get; }
        int Type { get; }
    }

    /// <summary>One section/key/value condition of a JSON listing; an empty part matches all.</summary>
    public class EnumFilter
    {
        public string Section { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
