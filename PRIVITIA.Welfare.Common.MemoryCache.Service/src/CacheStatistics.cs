/*
 * Keeps the service's counters in one array of longs indexed by a private enum, read and changed
 * with Interlocked calls so connection threads can count without locks. Each public counter
 * property reads one slot, and the Inc and Dec methods change one or two slots. Reset clears a
 * range of slots and empties the recent-key queues. Cache size figures arrive separately through
 * Update as plain properties, and CachePercent is derived from them. Keys are queued only when
 * verbose statistics are configured, and each queue is capped at a fixed length.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache.Service
{
    /// <summary>
    /// Counters of the cache service. The -M members give the same running totals as their plain
    /// namesakes (the stats command reads some of each); "stats reset" zeroes all but the current
    /// connection counts. With StatisticsLevel Verbose the last missed/deleted keys are kept too.
    /// </summary>
    public class CacheStatistics : ICacheStatistics
    {
        /// <summary>
        /// Upper bound on each recent-key queue; the oldest entries are dropped first.
        /// </summary>
        private const int MaxVerboseKeys = 1000;

        /// <summary>
        /// Order matters: Reset clears from TotalConnections to the end, so the three members
        /// before it survive a reset. Count must stay last because it sizes the array.
        /// </summary>
        private enum Counter
        {
            Connections, SyncConnects, WatchConnects, TotalConnections, TotalDisconnects, Commands,
            ReceivedSyncs, SentSyncs, ObjectsReceivedFullSync, FullSyncsSent, ObjectsSentFullSync,
            CommandsDelete, CommandsGet, CommandsPeek, CommandsSet, CommandsFlush, CommandsTouch, CommandsPop,
            CommandsIncr, CommandsDecr, CommandsListCollection,
            MissesGet, HitsGet, MissesPeek, HitsPeek, HitsDelete, MissesDelete, HitsIncr, MissesIncr,
            HitsDecr, MissesDecr, HitsCas, MissesCas, BadvalCas, HitsTouch, MissesTouch, MissesPop, HitsPop,
            MissesListCollection, HitsListCollection, Evicted, MaxCacheTimeSpanTruncated, Reclaimed,
            Count
        }

        /// <summary>
        /// One slot per counter; Count is the length, so a counter added before Count grows the
        /// array with it.
        /// </summary>
        private readonly long[] _counts = new long[(int)Counter.Count];
        private readonly CacheConfiguration _configuration;
        /// <summary>
        /// Each entry pairs a key with the UTC time it was recorded, in round-trip ISO 8601 form.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<string, string>> _getMissedKeys = new ConcurrentQueue<Tuple<string, string>>();
        private readonly ConcurrentQueue<Tuple<string, string>> _deleteMissedKeys = new ConcurrentQueue<Tuple<string, string>>();
        private readonly ConcurrentQueue<Tuple<string, string>> _deleteHitKeys = new ConcurrentQueue<Tuple<string, string>>();

        public CacheStatistics(CacheConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Interlocked.Read gives an untorn 64-bit read even on 32-bit processes, matching the
        /// Interlocked writes.
        /// </summary>
        private long Read(Counter counter) => Interlocked.Read(ref _counts[(int)counter]);
        private void Inc(Counter counter) => Interlocked.Increment(ref _counts[(int)counter]);
        private void Dec(Counter counter) => Interlocked.Decrement(ref _counts[(int)counter]);

        private void Remember(ConcurrentQueue<Tuple<string, string>> keys, string key)
        {
            // Below verbose level only the counter moves; the key is not recorded.
            if (_configuration.StatisticsLevel != CacheConfiguration.StatisticsLevelEnum.Verbose)
                return;
            keys.Enqueue(Tuple.Create(key, DateTime.UtcNow.ToString("o")));
            Tuple<string, string> dropped;
            // Trims the oldest entries while the queue is over MaxVerboseKeys: the 1001st key
            // makes the count 1001, one entry is dequeued, and 1000 remain. TryDequeue stops the
            // loop if another thread empties the queue first.
            while (keys.Count > MaxVerboseKeys && keys.TryDequeue(out dropped)) { }
        }

        public void Reset()
        {
            // Zeroes TotalConnections through the last counter and leaves Connections,
            // SyncConnects and WatchConnects live. Zeroing those while connections are open would
            // drive them negative as the connections later close.
            for (var counter = Counter.TotalConnections; counter < Counter.Count; counter++)
                Interlocked.Exchange(ref _counts[(int)counter], 0);
            Tuple<string, string> dropped;
            // Drains each queue until it is empty; entries enqueued by other threads after a queue
            // empties remain.
            foreach (var keys in new[] { _getMissedKeys, _deleteMissedKeys, _deleteHitKeys })
                while (keys.TryDequeue(out dropped)) { }
        }

        /// <summary>
        /// Replaces the size snapshot with the caller's figures; the values are stored, not added.
        /// </summary>
        public void Update(int cacheCount, int cacheBytes, int cacheMaxBytes)
        {
            CacheCount = cacheCount;
            CacheBytes = cacheBytes;
            MaxCacheBytes = cacheMaxBytes;
        }

        public int CacheCount { get; private set; }
        public int CacheBytes { get; private set; }
        /// <summary>
        /// Percentage of the byte limit in use, rounded down: 750 of 1000 bytes gives 75. The
        /// product is computed in long so large byte counts do not overflow int. A zero limit
        /// yields 0 instead of dividing by zero.
        /// </summary>
        public int CachePercent => MaxCacheBytes == 0 ? 0 : (int)(CacheBytes * 100L / MaxCacheBytes);
        public int MaxCacheBytes { get; private set; }

        public long Connections => Read(Counter.Connections);
        public long Commands => Read(Counter.Commands);
        public long SyncConnects => Read(Counter.SyncConnects);
        public long WatchConnects => Read(Counter.WatchConnects);
        public long ReceivedSyncs => Read(Counter.ReceivedSyncs);
        public long SentSyncs => Read(Counter.SentSyncs);
        public long ObjectsReceivedFullSync => Read(Counter.ObjectsReceivedFullSync);
        public long FullSyncsSent => Read(Counter.FullSyncsSent);
        public long ObjectsSentFullSync => Read(Counter.ObjectsSentFullSync);
        public long CommandsDelete => Read(Counter.CommandsDelete);
        public long CommandsGet => Read(Counter.CommandsGet);
        public long CommandsSet => Read(Counter.CommandsSet);
        public long CommandsFlush => Read(Counter.CommandsFlush);
        public long CommandsTouch => Read(Counter.CommandsTouch);
        public long CommandsPop => Read(Counter.CommandsPop);
        public long CommandsIncr => Read(Counter.CommandsIncr);
        public long CommandsDecr => Read(Counter.CommandsDecr);
        public long CommandsListCollection => Read(Counter.CommandsListCollection);
        public long MissesGet => Read(Counter.MissesGet);
        public long HitsGet => Read(Counter.HitsGet);
        public long MissesPeek => Read(Counter.MissesPeek);
        public long HitsPeek => Read(Counter.HitsPeek);
        public long TotalConnections => Read(Counter.TotalConnections);
        public long TotalDisconnects => Read(Counter.TotalDisconnects);
        public long HitsDelete => Read(Counter.HitsDelete);
        public long MissesDelete => Read(Counter.MissesDelete);
        public long HitsIncr => Read(Counter.HitsIncr);
        public long MissesIncr => Read(Counter.MissesIncr);
        public long HitsDecr => Read(Counter.HitsDecr);
        public long MissesDecr => Read(Counter.MissesDecr);
        public long HitsCas => Read(Counter.HitsCas);
        public long MissesCas => Read(Counter.MissesCas);
        public long BadvalCas => Read(Counter.BadvalCas);
        public long HitsTouch => Read(Counter.HitsTouch);
        public long MissesTouch => Read(Counter.MissesTouch);
        public long MissesPop => Read(Counter.MissesPop);
        public long HitsPop => Read(Counter.HitsPop);
        public long MissesListCollection => Read(Counter.MissesListCollection);
        public long HitsListCollection => Read(Counter.HitsListCollection);
        public long Evicted => Read(Counter.Evicted);
        /// <summary>
        /// Reads the truncation counter; no plain MaxCacheTimeSpanTruncated property sits beside
        /// it.
        /// </summary>
        public long MaxCacheTimeSpanTruncatedM => Read(Counter.MaxCacheTimeSpanTruncated);
        public long Reclaimed => Read(Counter.Reclaimed);

        /// <summary>
        /// Each -M property forwards to another property, so both names show the same running
        /// total. ConnectionsM and DisconnectsM map to TotalConnections and TotalDisconnects, not
        /// to the live count.
        /// </summary>
        public long CommandsM => Commands;
        public long CommandsGetM => CommandsGet;
        public long CommandsSetM => CommandsSet;
        public long CommandsFlushM => CommandsFlush;
        public long ConnectionsM => TotalConnections;
        public long DisconnectsM => TotalDisconnects;
        public long ReceivedSyncsM => ReceivedSyncs;
        public long SentSyncsM => SentSyncs;
        public long HitsGetM => HitsGet;
        public long MissesGetM => MissesGet;
        public long HitsCasM => HitsCas;
        public long MissesCasM => MissesCas;
        public long BadvalCasM => BadvalCas;
        public long HitsPeekM => HitsPeek;
        public long MissesPeekM => MissesPeek;
        public long HitsDeleteM => HitsDelete;
        public long MissesDeleteM => MissesDelete;
        public long HitsTouchM => HitsTouch;
        public long MissesTouchM => MissesTouch;
        public long HitsPopM => HitsPop;
        public long MissesPopM => MissesPop;
        public long HitsIncrM => HitsIncr;
        public long MissesIncrM => MissesIncr;
        public long HitsDecrM => HitsDecr;
        public long MissesDecrM => MissesDecr;
        public long HitsListCollectionM => HitsListCollection;
        public long MissesListCollectionM => MissesListCollection;
        public long EvictedM => Evicted;

        /// <summary>
        /// ToArray copies each queue, oldest first, so callers can enumerate while other threads
        /// keep enqueueing.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetMissedKeys => _getMissedKeys.ToArray();
        public IEnumerable<Tuple<string, string>> DeleteMissedKeys => _deleteMissedKeys.ToArray();
        public IEnumerable<Tuple<string, string>> DeleteHitKeys => _deleteHitKeys.ToArray();

        /// <summary>
        /// Opening a connection raises both the live count and the lifetime total.
        /// </summary>
        public void IncConnections() { Inc(Counter.Connections); Inc(Counter.TotalConnections); }
        /// <summary>
        /// Closing lowers the live count but raises the disconnect total: 5 opened and 2 closed
        /// give Connections 3, TotalConnections 5 and TotalDisconnects 2.
        /// </summary>
        public void DecConnections() { Dec(Counter.Connections); Inc(Counter.TotalDisconnects); }
        public void IncCommands() => Inc(Counter.Commands);
        public void IncReceivedSyncs() => Inc(Counter.ReceivedSyncs);
        public void IncObjectsReceivedFullSync() => Inc(Counter.ObjectsReceivedFullSync);
        /// <summary>
        /// Sets the received-objects counter back to zero on its own, apart from Reset.
        /// </summary>
        public void ResetObjectsReceivedFullSync() => Interlocked.Exchange(ref _counts[(int)Counter.ObjectsReceivedFullSync], 0);
        public void IncFullSyncsSent() => Inc(Counter.FullSyncsSent);
        public void IncObjectsSentFullSync() => Inc(Counter.ObjectsSentFullSync);
        public void IncSentSyncs() => Inc(Counter.SentSyncs);
        /// <summary>
        /// Sync and watch connections have no lifetime totals; these counts only go up and down.
        /// </summary>
        public void IncSyncConnections() => Inc(Counter.SyncConnects);
        public void DecSyncConnections() => Dec(Counter.SyncConnects);
        public void IncWatchConnections() => Inc(Counter.WatchConnects);
        public void DecWatchConnections() => Dec(Counter.WatchConnects);
        public void IncCommandsDelete() => Inc(Counter.CommandsDelete);
        public void IncCommandsFlush() => Inc(Counter.CommandsFlush);
        public void IncCommandsGet() => Inc(Counter.CommandsGet);
        public void IncCommandsPeek() => Inc(Counter.CommandsPeek);
        public void IncCommandsSet() => Inc(Counter.CommandsSet);
        public void IncCommandsTouch() => Inc(Counter.CommandsTouch);
        public void IncCommandsPop() => Inc(Counter.CommandsPop);
        public void IncCommandsIncr() => Inc(Counter.CommandsIncr);
        public void IncCommandsDecr() => Inc(Counter.CommandsDecr);
        public void IncCommandsListCollection() => Inc(Counter.CommandsListCollection);
        /// <summary>
        /// Get misses and delete hits and misses also record the key at verbose level; the other
        /// hit and miss counters take no key.
        /// </summary>
        public void IncGetMisses(string key) { Inc(Counter.MissesGet); Remember(_getMissedKeys, key); }
        public void IncGetHits() => Inc(Counter.HitsGet);
        public void IncPeekMisses() => Inc(Counter.MissesPeek);
        public void IncPeekHits() => Inc(Counter.HitsPeek);
        public void IncDeleteMisses(string key) { Inc(Counter.MissesDelete); Remember(_deleteMissedKeys, key); }
        public void IncDeleteHits(string key) { Inc(Counter.HitsDelete); Remember(_deleteHitKeys, key); }
        public void IncCasMisses() => Inc(Counter.MissesCas);
        public void IncCasHits() => Inc(Counter.HitsCas);
        public void IncCasBadValue() => Inc(Counter.BadvalCas);
        public void IncTouchMisses() => Inc(Counter.MissesTouch);
        public void IncTouchHits() => Inc(Counter.HitsTouch);
        public void IncIncrMisses() => Inc(Counter.MissesIncr);
        public void IncIncrHits() => Inc(Counter.HitsIncr);
        public void IncDecrMisses() => Inc(Counter.MissesDecr);
        public void IncDecrHits() => Inc(Counter.HitsDecr);
        public void IncPopMisses() => Inc(Counter.MissesPop);
        public void IncPopHits() => Inc(Counter.HitsPop);
        public void IncListCollectionMisses() => Inc(Counter.MissesListCollection);
        public void IncListCollectionHits() => Inc(Counter.HitsListCollection);
        public void IncEvicted() => Inc(Counter.Evicted);
        public void IncReclaimed() => Inc(Counter.Reclaimed);
        public void IncMaxCacheTimeSpanTruncated() => Inc(Counter.MaxCacheTimeSpanTruncated);
    }
}
