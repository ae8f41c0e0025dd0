/*
 * Everything a command can do with the cache: read and write items, list keys, reach configuration
 * and statistics, take locks, and raise sync and watch events. The commands here read under
 * AcquireReaderLock and change items under AcquireWriterLock, disposing the returned lock through
 * using. They call SyncSetKey or SyncRemoveKey only after that scope ends.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public interface ICacheContext : IDisposable
    {
        void Start();

        void Stop();

        CacheConfiguration Configuration { get; }
        ICacheStatistics Statistics { get; }

        IEnumerable<string> Keys { get; }
        IEnumerable<CacheObject> Values { get; }

        bool ContainsKey(string key);

        void Clear();

        CacheObject GetKey(string key);
        /// <summary>
        /// The peek command uses this lookup in place of GetKey.
        /// </summary>
        CacheObject PeekKey(string key);
        void SetKey(string key, byte[] data, int flags, int expTime, bool isSync = false);
        void SetKey(string key, byte[] data, int flags, int expTime, bool isSync, DateTime touched);
        void SyncSetKey(string key, byte[] data, int flags = 0, int expTime = 0, bool isSync = false);
        void RemoveKey(string key, bool isSync = false);
        void SyncRemoveKey(string key, bool isSync = false);
        void ResetCacheStatistics();

        IEnumerable<string> ListCollection(string collection);
        Dictionary<string, string> GetAllKeys();

        void ResetFullSyncFlag(string syncId);
        List<CacheObject> GetObjectsToSync(string syncId);

        ICacheLock AcquireReaderLock();
        ICacheLock AcquireWriterLock();
        void ReleaseLock();

        event SyncSetDelegate OnSyncSet;
        event SyncRemoveDelegate OnSyncRemove;
        event SyncSetDelegate OnWatchSet;
        event SyncRemoveDelegate OnWatchRemove;
    }
}
