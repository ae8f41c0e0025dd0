/*
 * Holds the service's items in memory. A dictionary finds each key's node in a linked list ordered
 * by recent use, and every change to either, or to the running byte total, happens under _store.
 * Writes put the item at the front and evict from the back until the total fits; an expired item
 * is removed when Find meets it or at the timer sweep, and OnWatchRemove fires after the lock is
 * left. The Sync methods only raise events and store nothing. The reader-writer lock is separate:
 * it is handed to callers and never taken by the store's own methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache.Service
{
    /// <summary>
    /// The cache store the commands run against: CacheObjects by key in least-recently-used order,
    /// sliding expiry (GetKey touches, PeekKey does not), eviction of the least recently used items
    /// beyond MaxSizeBytes and a sweep of expired items every ExpireIntervalS while started.
    /// </summary>
    public class CacheContext : ICacheContext
    {
        /// <summary>
        /// Gives each key's node in _lru, so both lookup and moving a node to the front stay
        /// constant time.
        /// </summary>
        private readonly Dictionary<string, LinkedListNode<CacheObject>> _items = new Dictionary<string, LinkedListNode<CacheObject>>();
        // most recently used first; _store guards it and _items, since readers reorder it too
        private readonly LinkedList<CacheObject> _lru = new LinkedList<CacheObject>();
        private readonly object _store = new object();
        /// <summary>
        /// Recursion is allowed, so a thread may take it again. It has thread affinity, so it must
        /// be released on the thread that took it.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Sync ids that have already received the full item list from GetObjectsToSync.
        /// </summary>
        private readonly HashSet<string> _fullySynced = new HashSet<string>();
        private readonly CacheStatistics _statistics;
        private Timer _expireTimer;
        /// <summary>
        /// The sum of Size over stored items: SetKey adds to it, Remove subtracts from it and Clear
        /// resets it.
        /// </summary>
        private int _bytes;

        public CacheContext(CacheConfiguration configuration)
        {
            Configuration = configuration;
            _statistics = new CacheStatistics(configuration);
            // Publishes the empty count and size at once, so statistics exist before the first
            // write.
            UpdateStatistics();
        }

        public CacheConfiguration Configuration { get; }

        public ICacheStatistics Statistics => _statistics;

        public event SyncSetDelegate OnSyncSet;
        public event SyncRemoveDelegate OnSyncRemove;
        public event SyncSetDelegate OnWatchSet;
        public event SyncRemoveDelegate OnWatchRemove;

        public void Start()
        {
            lock (_store)
            {
                // A second Start keeps the running timer; the first sweep comes one interval after
                // starting.
                if (_expireTimer == null)
                {
                    var interval = TimeSpan.FromSeconds(Configuration.ExpireIntervalS);
                    _expireTimer = new Timer(_ => RemoveExpired(), null, interval, interval);
                }
            }
        }

        public void Stop()
        {
            lock (_store)
            {
                _expireTimer?.Dispose();
                _expireTimer = null;
            }
        }

        public IEnumerable<string> Keys
        {
            // Expired items are skipped here but not removed; removal waits for Find or the sweep.
            get { lock (_store) return _lru.Where(o => !o.IsExpired).Select(o => o.Key).ToList(); }
        }

        public IEnumerable<CacheObject> Values
        {
            get { lock (_store) return _lru.Where(o => !o.IsExpired).ToList(); }
        }

        public bool ContainsKey(string key)
        {
            return Find(key, false) != null;
        }

        public void Clear()
        {
            lock (_store)
            {
                _items.Clear();
                _lru.Clear();
                _bytes = 0;
                UpdateStatistics();
            }
        }

        public CacheObject GetKey(string key)
        {
            return Find(key, true);
        }

        public CacheObject PeekKey(string key)
        {
            return Find(key, false);
        }

        public void SetKey(string key, byte[] data, int flags, int expTime, bool isSync = false)
        {
            SetKey(key, data, flags, expTime, isSync, DateTime.UtcNow);
        }

        public void SetKey(string key, byte[] data, int flags, int expTime, bool isSync, DateTime touched)
        {
            // Size is read from data.Length, so null data throws here before the store is touched.
            var obj = new CacheObject
            {
                Key = key,
                Data = data,
                Flags = flags,
                ExpTime = expTime,
                Size = data.Length,
                Touched = touched,
                ExpiresAfter = ExpiresAfter(expTime)
            };
            lock (_store)
            {
                LinkedListNode<CacheObject> old;
                // Replacing a key first removes the old node and its bytes, so each key counts
                // only once in the total.
                if (_items.TryGetValue(key, out old))
                    Remove(old);
                _items[key] = _lru.AddFirst(obj);
                _bytes += obj.Size;
                // Evicts from the least recently used end, but never the item just added. For
                // example, with a 100-byte limit a 150-byte item evicts everything else and the
                // total stays at 150.
                while (_bytes > Configuration.MaxSizeBytes && _lru.Count > 1)
                {
                    Remove(_lru.Last);
                    _statistics.IncEvicted();
                }
                UpdateStatistics();
            }
        }

        public void SyncSetKey(string key, byte[] data, int flags = 0, int expTime = 0, bool isSync = false)
        {
            var e = new SyncSetEventArgs { Key = key, Data = data, Flags = flags, ExpTime = expTime };
            // changes received from a peer (isSync) are not sent on again
            if (!isSync)
                OnSyncSet?.Invoke(this, e);
            // Watchers hear every set, whatever the value of isSync.
            OnWatchSet?.Invoke(this, e);
        }

        public void RemoveKey(string key, bool isSync = false)
        {
            // A missing key is ignored. isSync is not read and no event is raised.
            lock (_store)
            {
                LinkedListNode<CacheObject> node;
                if (_items.TryGetValue(key, out node))
                    Remove(node);
                UpdateStatistics();
            }
        }

        public void SyncRemoveKey(string key, bool isSync = false)
        {
            var e = new SyncRemoveEventArgs { Key = key };
            if (!isSync)
                OnSyncRemove?.Invoke(this, e);
            OnWatchRemove?.Invoke(this, e);
        }

        public void ResetCacheStatistics()
        {
            // The counters are reset first, then the current count and byte total are written
            // again under _store.
            _statistics.Reset();
            lock (_store)
                UpdateStatistics();
        }

        /// <summary>
        /// The keys of a collection: those starting with the collection name.
        /// </summary>
        public IEnumerable<string> ListCollection(string collection)
        {
            // Built from Keys, so expired items are left out. Matching is an ordinal prefix, so
            // "user:" matches "user:1" but not "User:1".
            return Keys.Where(k => k.StartsWith(collection, StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// Every key with its size and last touch.
        /// </summary>
        public Dictionary<string, string> GetAllKeys()
        {
            // The entry value is the size, a space, and the round-trip ("o") form of the last
            // touch.
            return Values.ToDictionary(o => o.Key, o => string.Format("{0} {1:o}", o.Size, o.Touched));
        }

        public void ResetFullSyncFlag(string syncId)
        {
            lock (_store)
                _fullySynced.Remove(syncId);
        }

        /// <summary>
        /// All items, the first time a peer asks (until its flag is reset); nothing after that.
        /// </summary>
        public List<CacheObject> GetObjectsToSync(string syncId)
        {
            // HashSet.Add is true only for a new id, which both marks the peer and selects the
            // full list. Values takes _store again, which Monitor allows on the same thread.
            lock (_store)
                return _fullySynced.Add(syncId) ? Values.ToList() : new List<CacheObject>();
        }

        public ICacheLock AcquireReaderLock()
        {
            // The caller must dispose the returned lock, or call ReleaseLock, on the same thread
            // to leave read mode.
            _lock.EnterReadLock();
            return new CacheLock(_lock.ExitReadLock);
        }

        public ICacheLock AcquireWriterLock()
        {
            _lock.EnterWriteLock();
            return new CacheLock(_lock.ExitWriteLock);
        }

        public void ReleaseLock()
        {
            // Write mode is checked before read mode; a thread holding neither releases nothing.
            if (_lock.IsWriteLockHeld)
                _lock.ExitWriteLock();
            else if (_lock.IsReadLockHeld)
                _lock.ExitReadLock();
        }

        public void Dispose()
        {
            // Stops only the expiry timer; stored items stay.
            Stop();
        }

        /// <summary>
        /// Returns a live item, moved to the front with a new Touched time when touch is set. An
        /// expired item is removed and counted as reclaimed, and its event is raised after the lock
        /// is left, so handlers run without _store. A null key finds nothing.
        /// </summary>
        private CacheObject Find(string key, bool touch)
        {
            CacheObject expired;
            lock (_store)
            {
                LinkedListNode<CacheObject> node;
                if (key == null || !_items.TryGetValue(key, out node))
                    return null;
                if (!node.Value.IsExpired)
                {
                    if (touch)
                    {
                        node.Value.Touched = DateTime.UtcNow;
                        _lru.Remove(node);
                        _lru.AddFirst(node);
                    }
                    return node.Value;
                }
                expired = node.Value;
                Remove(node);
                _statistics.IncReclaimed();
                UpdateStatistics();
            }
            OnWatchRemove?.Invoke(this, new SyncRemoveEventArgs { Key = expired.Key, Expired = true });
            return null;
        }

        private void RemoveExpired()
        {
            List<CacheObject> expired;
            lock (_store)
            {
                // Listed first, because _lru cannot change while it is being enumerated.
                expired = _lru.Where(o => o.IsExpired).ToList();
                foreach (var obj in expired)
                {
                    Remove(_items[obj.Key]);
                    _statistics.IncReclaimed();
                }
                UpdateStatistics();
            }
            // Events are raised outside _store, one for each removed item, each marked Expired.
            expired.ForEach(o => OnWatchRemove?.Invoke(this, new SyncRemoveEventArgs { Key = o.Key, Expired = true }));
        }

        /// <summary>
        /// expTime in seconds of sliding lifetime; 0 and anything above MaxCacheTimeSpan give
        /// MaxCacheTimeSpan, a negative value expires at once.
        /// </summary>
        private TimeSpan ExpiresAfter(int expTime)
        {
            // Counted before the value is capped. For example, with MaxCacheTimeSpan 3600, an
            // expTime of 7200 counts once and lasts 3600 seconds, while 0 lasts 3600 without
            // counting.
            if (expTime > Configuration.MaxCacheTimeSpan)
                _statistics.IncMaxCacheTimeSpanTruncated();
            if (expTime == 0 || expTime > Configuration.MaxCacheTimeSpan)
                expTime = Configuration.MaxCacheTimeSpan;
            return TimeSpan.FromSeconds(expTime);
        }

        /// <summary>
        /// Callers hold _store. Subtracting the node's Size keeps _bytes in step with the items.
        /// </summary>
        private void Remove(LinkedListNode<CacheObject> node)
        {
            _items.Remove(node.Value.Key);
            _lru.Remove(node);
            _bytes -= node.Value.Size;
        }

        private void UpdateStatistics()
        {
            _statistics.Update(_items.Count, _bytes, Configuration.MaxSizeBytes);
        }

        /// <summary>
        /// Runs its release action at most once, so disposing twice leaves the lock only once.
        /// </summary>
        private class CacheLock : ICacheLock
        {
            private Action _release;

            public CacheLock(Action release)
            {
                _release = release;
            }

            public void Dispose()
            {
                _release?.Invoke();
                _release = null;
            }
        }
    }
}
