/*
 * Wraps another ITssDbOps and memoizes its read results in per-method dictionaries keyed by the
 * call arguments joined with "|". Data, auth, containment and object writes first remove the
 * cached entries they could make stale, then forward to the wrapped instance. GetDuid,
 * InsertBinData and InsertLogData pass straight through without touching any cache. Entries live
 * until a matching write through this same instance or ClearCache removes them, so changes made
 * through other paths stay unseen. The connection is never part of a key, so a hit returns the
 * stored result whichever connection is passed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Microsoft.Data.SqlClient;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client;

/// <summary>
/// A decorator for ITssDbOps that caches database operations to improve performance
/// for frequently called read operations when the underlying data doesn't change.
/// </summary>
public class CachedTssDbOps : ITssDbOps
{
    private readonly ITssDbOps _inner;
    /// <summary>
    /// Keys are domain|objectId|type|attribute, and InvalidateObjCache relies on that layout when
    /// it removes by the domain|objectId| prefix.
    /// </summary>
    private readonly Dictionary<string, bool> _existingObjValueCache = new();
    /// <summary>
    /// Keys are domain|ancestor|descendent.
    /// </summary>
    private readonly Dictionary<string, bool> _hasContainmentCache = new();
    /// <summary>
    /// Keys are domain|role|objId; the two-argument InvalidateAuthCache finds every role for an
    /// object by prefix and suffix on this layout.
    /// </summary>
    private readonly Dictionary<string, bool> _hasAuthCache = new();
    private readonly Dictionary<string, string> _readUserPwdCache = new();
    /// <summary>
    /// Keys have seven parts, domain|objId|type|access|section|key|default, so the same value read
    /// with a different default is cached separately.
    /// </summary>
    private readonly Dictionary<string, string> _readDataDataCache = new();
    /// <summary>
    /// A hit returns the same Dictionary instance that the first call received.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> _readObjectDataCache = new();
    /// <summary>
    /// Keys are domain|objId; values are lists materialized at first read.
    /// </summary>
    private readonly Dictionary<string, IEnumerable<string>> _readContainmentsCache = new();

    public CachedTssDbOps(ITssDbOps inner)
    {
        _inner = inner;
    }

    public int GetDuid(string domainId, SqlConnection connection)
    {
        return _inner.GetDuid(domainId, connection);
    }

    /// <summary>
    /// Invalidation runs before the wrapped call, so even if the write throws, the next read of the
    /// affected entries goes back to the wrapped instance.
    /// </summary>
    public bool DeleteDataValue(
        SqlConnection connTo,
        string domainIdTo,
        string objectId,
        string access,
        string section,
        string key)
    {
        // Invalidate related cache entries
        InvalidateReadCaches(domainIdTo, objectId, access, section);
        return _inner.DeleteDataValue(connTo, domainIdTo, objectId, access, section, key);
    }

    public bool InsertDataData(
        SqlConnection connTo,
        string domainIdTo,
        string objectId,
        string access,
        string section,
        string key,
        string value,
        bool dataOverwrite)
    {
        // Invalidate related cache entries
        InvalidateReadCaches(domainIdTo, objectId, access, section);
        return _inner.InsertDataData(connTo, domainIdTo, objectId, access, section, key, value, dataOverwrite);
    }

    public bool InsertAuthData(SqlConnection connTo, string domainIdTo, string roleId, string objectId)
    {
        // Invalidate related cache entries
        InvalidateAuthCache(domainIdTo, roleId, objectId);
        return _inner.InsertAuthData(connTo, domainIdTo, roleId, objectId);
    }

    public bool RemoveAuthData(SqlConnection connection, string domain, string roleId, string objId)
    {
        // Invalidate related cache entries
        InvalidateAuthCache(domain, roleId, objId);
        return _inner.RemoveAuthData(connection, domain, roleId, objId);
    }

    public bool InsertBinData(
        SqlConnection connTo,
        string domainIdTo,
        string objectId,
        string access,
        string key,
        int size,
        SqlBinary data)
    {
        // Bin data is not cached
        return _inner.InsertBinData(connTo, domainIdTo, objectId, access, key, size, data);
    }

    public bool InsertContData(SqlConnection connTo, string domainIdTo, string ancestor, string descendent)
    {
        // Invalidate related cache entries
        InvalidateContainmentCache(domainIdTo, ancestor, descendent);
        return _inner.InsertContData(connTo, domainIdTo, ancestor, descendent);
    }

    public bool RemoveContData(SqlConnection connection, string domain, string ancestor, string descendent)
    {
        // Invalidate related cache entries
        InvalidateContainmentCache(domain, ancestor, descendent);
        return _inner.RemoveContData(connection, domain, ancestor, descendent);
    }

    public bool InsertObjData(
        SqlConnection connTo,
        string domainIdTo,
        string objectid,
        SecurityObjectType type,
        SecurityObjectAttribute attribute)
    {
        // Invalidate related cache entries
        InvalidateObjCache(domainIdTo, objectid);
        // Removes HasAuth results for this object under every role, not just a single role pair.
        InvalidateAuthCache(domainIdTo, objectid);
        return _inner.InsertObjData(connTo, domainIdTo, objectid, type, attribute);
    }

    public bool ExistingObjValue(
        SqlConnection connTo,
        string domainIdTo,
        string objectId,
        SecurityObjectType type,
        SecurityObjectAttribute attribute)
    {
        // Enum arguments enter the key as their names, so domain D and object o1 give
        // "D|o1|<type>|<attribute>".
        var cacheKey = GetCacheKey(domainIdTo, objectId, type.ToString(), attribute.ToString());
        if (!_existingObjValueCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.ExistingObjValue(connTo, domainIdTo, objectId, type, attribute);
            _existingObjValueCache[cacheKey] = result;
        }
        return result;
    }

    public bool DeleteObject(SqlConnection connection, string domain, string objId, SecurityObjectType type)
    {
        // Invalidate related cache entries
        InvalidateObjCache(domain, objId);
        // Beyond existence answers, this clears containment, auth, data, object-data and
        // containment-list entries that mention the object, plus a cached password stored under
        // the same id.
        InvalidateAllCachesForObject(domain, objId);
        return _inner.DeleteObject(connection, domain, objId, type);
    }

    public bool RenameObject(SqlConnection connection, string domain, string objId, string newObjId)
    {
        // Invalidate related cache entries
        InvalidateObjCache(domain, objId);
        // Both ids are cleared: entries for the old id no longer apply, and a cached false from
        // ExistingObjValue for the new id would otherwise keep being returned.
        InvalidateObjCache(domain, newObjId);
        InvalidateAllCachesForObject(domain, objId);
        InvalidateAllCachesForObject(domain, newObjId);
        return _inner.RenameObject(connection, domain, objId, newObjId);
    }

    public bool CloneObject(SqlConnection connection, string domain, string objId, string newObjId)
    {
        // Invalidate related cache entries
        InvalidateObjCache(domain, newObjId);
        InvalidateAllCachesForObject(domain, newObjId);
        return _inner.CloneObject(connection, domain, objId, newObjId);
    }

    public string ReadUserPwd(SqlConnection connection, string domain, string user)
    {
        // Keyed by domain|user; InvalidateReadCaches and InvalidateAllCachesForObject also remove
        // this entry when an object with the same id is written.
        var cacheKey = GetCacheKey(domain, user);
        if (!_readUserPwdCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.ReadUserPwd(connection, domain, user);
            _readUserPwdCache[cacheKey] = result;
        }
        return result;
    }

    public string ReadDataData(
        SqlConnection connection,
        string domain,
        string objId,
        SecurityObjectType user,
        string accessString,
        string section,
        string key,
        string defaultValue)
    {
        var cacheKey = GetCacheKey(domain, objId, user.ToString(), accessString, section, key, defaultValue);
        if (!_readDataDataCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.ReadDataData(connection, domain, objId, user, accessString, section, key, defaultValue);
            _readDataDataCache[cacheKey] = result;
        }
        return result;
    }

    public void InsertLogData(
        SqlConnection connection,
        string domain,
        string user,
        string role,
        string workstation,
        string timestamp,
        string msg)
    {
        // Log data should never be cached as it needs to accumulate
        _inner.InsertLogData(connection, domain, user, role, workstation, timestamp, msg);
    }

    public Dictionary<string, string> ReadObjectData(
        SqlConnection connection,
        string domain,
        string objId,
        string accessString,
        string section)
    {
        var cacheKey = GetCacheKey(domain, objId, accessString, section);
        if (!_readObjectDataCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.ReadObjectData(connection, domain, objId, accessString, section);
            _readObjectDataCache[cacheKey] = result;
        }
        return result;
    }

    public bool HasContainment(
        SqlConnection connection,
        string domain,
        string ancestor,
        string descendent)
    {
        var cacheKey = GetCacheKey(domain, ancestor, descendent);
        if (!_hasContainmentCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.HasContainment(connection, domain, ancestor, descendent);
            _hasContainmentCache[cacheKey] = result;
        }
        return result;
    }

    public bool HasAuth(
        SqlConnection connection,
        string domain,
        string role,
        string objId)
    {
        var cacheKey = GetCacheKey(domain, role, objId);
        if (!_hasAuthCache.TryGetValue(cacheKey, out var result))
        {
            result = _inner.HasAuth(connection, domain, role, objId);
            _hasAuthCache[cacheKey] = result;
        }
        return result;
    }

    public IEnumerable<string> ReadContainments(
        SqlConnection connection,
        string domain,
        string objId)
    {
        var cacheKey = GetCacheKey(domain, objId);
        if (!_readContainmentsCache.TryGetValue(cacheKey, out var result))
        {
            // ToList enumerates the wrapped sequence once, so each hit replays the stored list
            // rather than re-running the wrapped enumeration, and InvalidateAllCachesForObject can
            // search its contents.
            result = _inner.ReadContainments(connection, domain, objId).ToList();
            _readContainmentsCache[cacheKey] = result;
        }
        return result;
    }

    /// <summary>
    /// The only way to drop entries whose data changed outside this instance's write methods.
    /// </summary>
    public void ClearCache()
    {
        _existingObjValueCache.Clear();
        _hasContainmentCache.Clear();
        _hasAuthCache.Clear();
        _readUserPwdCache.Clear();
        _readDataDataCache.Clear();
        _readObjectDataCache.Clear();
        _readContainmentsCache.Clear();
    }

    /// <summary>
    /// GetCacheKey("D", "o1", "A", "S") gives "D|o1|A|S"; the invalidation helpers match on this
    /// exact layout.
    /// </summary>
    private static string GetCacheKey(params string[] parts) => string.Join("|", parts);

    private void InvalidateObjCache(string domain, string objectId)
    {
        // The trailing "|" in the prefix keeps object o1 from matching keys for o10.
        var keysToRemove = _existingObjValueCache.Keys
            .Where(key => key.StartsWith($"{domain}|{objectId}|"))
            .ToList();
        
        foreach (var key in keysToRemove)
        {
            _existingObjValueCache.Remove(key);
        }
    }

    private void InvalidateContainmentCache(string domain, string ancestor, string descendent)
    {
        // Removes the single pair answer and the ancestor's containment list; the descendent's
        // list and other HasContainment pairs stay cached.
        var key = GetCacheKey(domain, ancestor, descendent);
        _hasContainmentCache.Remove(key);
        
        // Also invalidate any containment reads for this ancestor
        var parentKey = GetCacheKey(domain, ancestor);
        _readContainmentsCache.Remove(parentKey);
    }

    private void InvalidateAuthCache(string domain, string role, string objId)
    {
        var key = GetCacheKey(domain, role, objId);
        _hasAuthCache.Remove(key);
    }

    /// <summary>
    /// With keys like "D|admin|o1", the "D|" prefix plus "|o1" suffix selects the entry for o1
    /// under every role.
    /// </summary>
    private void InvalidateAuthCache(string domain, string objectId)
    {
        // Remove all auth cache entries for this domain and object
        var keysToRemove = _hasAuthCache.Keys
            .Where(key => key.StartsWith($"{domain}|") && key.EndsWith($"|{objectId}"))
            .ToList();
            
        foreach (var key in keysToRemove)
        {
            _hasAuthCache.Remove(key);
        }
    }

    /// <summary>
    /// The ReadDataData key "D|o1|T|A|S|k|def" starts with "D|o1|" and contains "|A|S|", so a write
    /// to o1 in access A, section S removes it for every key and default in that section.
    /// </summary>
    private void InvalidateReadCaches(string domain, string objectId, string access, string section)
    {
        // Remove any read caches for this object and section/access
        var keysToRemove = _readDataDataCache.Keys
            .Where(key => key.StartsWith($"{domain}|{objectId}|") && key.Contains($"|{access}|{section}|"))
            .ToList();
            
        foreach (var key in keysToRemove)
        {
            _readDataDataCache.Remove(key);
        }
        
        // Also invalidate the object data cache
        var objDataKey = GetCacheKey(domain, objectId, access, section);
        _readObjectDataCache.Remove(objDataKey);
        // Also drops a cached ReadUserPwd result for a user whose name equals objectId.
        _readUserPwdCache.Remove(GetCacheKey(domain, objectId));
    }

    private void InvalidateAllCachesForObject(string domain, string objId)
    {
        // Remove all cache entries involving this object
        RemoveMatchingKeys(_hasContainmentCache, key => key.Contains("|" + objId));
        RemoveMatchingKeys(_hasAuthCache, key => key.Contains("|" + objId));
        RemoveMatchingKeys(_readDataDataCache, key => key.StartsWith($"{domain}|{objId}|"));
        RemoveMatchingKeys(_readObjectDataCache, key => key.StartsWith($"{domain}|{objId}|"));
        // Drops the object's own list and any list in the domain that holds objId as an element;
        // the indexer only reads during the key scan, and removal waits until ToList finishes.
        RemoveMatchingKeys(_readContainmentsCache, key => key.StartsWith($"{domain}|{objId}")
            || (key.StartsWith($"{domain}|") && _readContainmentsCache[key].Contains(objId)));
        _readUserPwdCache.Remove(GetCacheKey(domain, objId));
    }

    private static void RemoveMatchingKeys<TValue>(Dictionary<string, TValue> cache, Func<string, bool> predicate)
    {
        // Keys are copied with ToList before removal because a Dictionary can't be modified while
        // its key collection is being enumerated.
        var keysToRemove = cache.Keys.Where(predicate).ToList();
        foreach (var key in keysToRemove)
        {
            cache.Remove(key);
        }
    }
}
