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
        private const int MaxVerboseKeys = 1000;

        private enum C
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

        private readonly long[] _c = new long[(int)C.Count];
        private readonly CacheConfiguration _configuration;
        private readonly ConcurrentQueue<Tuple<string, string>> _getMissedKeys = new ConcurrentQueue<Tuple<string, string>>();
        private readonly ConcurrentQueue<Tuple<string, string>> _deleteMissedKeys = new ConcurrentQueue<Tuple<string, string>>();
        private readonly ConcurrentQueue<Tuple<string, string>> _deleteHitKeys = new ConcurrentQueue<Tuple<string, string>>();

        public CacheStatistics(CacheConfiguration configuration)
        {
            _configuration = configuration;
        }

        private long V(C c) => Interlocked.Read(ref _c[(int)c]);
        private void Inc(C c) => Interlocked.Increment(ref _c[(int)c]);
        private void Dec(C c) => Interlocked.Decrement(ref _c[(int)c]);

        private void Remember(ConcurrentQueue<Tuple<string, string>> keys, string key)
        {
            if (_configuration.StatisticsLevel != CacheConfiguration.StatisticsLevelEnum.Verbose)
                return;
            keys.Enqueue(Tuple.Create(key, DateTime.UtcNow.ToString("o")));
            Tuple<string, string> dropped;
            while (keys.Count > MaxVerboseKeys && keys.TryDequeue(out dropped)) { }
        }

        public void Reset()
        {
            for (var c = C.TotalConnections; c < C.Count; c++)
                Interlocked.Exchange(ref _c[(int)c], 0);
            Tuple<string, string> dropped;
            foreach (var keys in new[] { _getMissedKeys, _deleteMissedKeys, _deleteHitKeys })
                while (keys.TryDequeue(out dropped)) { }
        }

        public void Update(int cacheCount, int cacheBytes, int cacheMaxBytes)
        {
            CacheCount = cacheCount;
            CacheBytes = cacheBytes;
            MaxCacheBytes = cacheMaxBytes;
        }

        public int CacheCount { get; private set; }
        public int CacheBytes { get; private set; }
        public int CachePercent => MaxCacheBytes == 0 ? 0 : (int)(CacheBytes * 100L / MaxCacheBytes);
        public int MaxCacheBytes { get; private set; }

        public long Connections => V(C.Connections);
        public long Commands => V(C.Commands);
        public long SyncConnects => V(C.SyncConnects);
        public long WatchConnects => V(C.WatchConnects);
        public long ReceivedSyncs => V(C.ReceivedSyncs);
        public long SentSyncs => V(C.SentSyncs);
        public long ObjectsReceivedFullSync => V(C.ObjectsReceivedFullSync);
        public long FullSyncsSent => V(C.FullSyncsSent);
        public long ObjectsSentFullSync => V(C.ObjectsSentFullSync);
        public long CommandsDelete => V(C.CommandsDelete);
        public long CommandsGet => V(C.CommandsGet);
        public long CommandsSet => V(C.CommandsSet);
        public long CommandsFlush => V(C.CommandsFlush);
        public long CommandsTouch => V(C.CommandsTouch);
        public long CommandsPop => V(C.CommandsPop);
        public long CommandsIncr => V(C.CommandsIncr);
        public long CommandsDecr => V(C.CommandsDecr);
        public long CommandsListCollection => V(C.CommandsListCollection);
        public long MissesGet => V(C.MissesGet);
        public long HitsGet => V(C.HitsGet);
        public long MissesPeek => V(C.MissesPeek);
        public long HitsPeek => V(C.HitsPeek);
        public long TotalConnections => V(C.TotalConnections);
        public long TotalDisconnects => V(C.TotalDisconnects);
        public long HitsDelete => V(C.HitsDelete);
        public long MissesDelete => V(C.MissesDelete);
        public long HitsIncr => V(C.HitsIncr);
        public long MissesIncr => V(C.MissesIncr);
        public long HitsDecr => V(C.HitsDecr);
        public long MissesDecr => V(C.MissesDecr);
        public long HitsCas => V(C.HitsCas);
        public long MissesCas => V(C.MissesCas);
        public long BadvalCas => V(C.BadvalCas);
        public long HitsTouch => V(C.HitsTouch);
        public long MissesTouch => V(C.MissesTouch);
        public long MissesPop => V(C.MissesPop);
        public long HitsPop => V(C.HitsPop);
        public long MissesListCollection => V(C.MissesListCollection);
        public long HitsListCollection => V(C.HitsListCollection);
        public long Evicted => V(C.Evicted);
        public long MaxCacheTimeSpanTruncatedM => V(C.MaxCacheTimeSpanTruncated);
        public long Reclaimed => V(C.Reclaimed);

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

        public IEnumerable<Tuple<string, string>> GetMissedKeys => _getMissedKeys.ToArray();
        public IEnumerable<Tuple<string, string>> DeleteMissedKeys => _deleteMissedKeys.ToArray();
        public IEnumerable<Tuple<string, string>> DeleteHitKeys => _deleteHitKeys.ToArray();

        public void IncConnections() { Inc(C.Connections); Inc(C.TotalConnections); }
        public void DecConnections() { Dec(C.Connections); Inc(C.TotalDisconnects); }
        public void IncCommands() => Inc(C.Commands);
        public void IncReceivedSyncs() => Inc(C.ReceivedSyncs);
        public void IncObjectsReceivedFullSync() => Inc(C.ObjectsReceivedFullSync);
        public void ResetObjectsReceivedFullSync() => Interlocked.Exchange(ref _c[(int)C.ObjectsReceivedFullSync], 0);
        public void IncFullSyncsSent() => Inc(C.FullSyncsSent);
        public void IncObjectsSentFullSync() => Inc(C.ObjectsSentFullSync);
        public void IncSentSyncs() => Inc(C.SentSyncs);
        public void IncSyncConnections() => Inc(C.SyncConnects);
        public void DecSyncConnections() => Dec(C.SyncConnects);
        public void IncWatchConnections() => Inc(C.WatchConnects);
        public void DecWatchConnections() => Dec(C.WatchConnects);
        public void IncCommandsDelete() => Inc(C.CommandsDelete);
        public void IncCommandsFlush() => Inc(C.CommandsFlush);
        public void IncCommandsGet() => Inc(C.CommandsGet);
        public void IncCommandsPeek() => Inc(C.CommandsPeek);
        public void IncCommandsSet() => Inc(C.CommandsSet);
        public void IncCommandsTouch() => Inc(C.CommandsTouch);
        public void IncCommandsPop() => Inc(C.CommandsPop);
        public void IncCommandsIncr() => Inc(C.CommandsIncr);
        public void IncCommandsDecr() => Inc(C.CommandsDecr);
        public void IncCommandsListCollection() => Inc(C.CommandsListCollection);
        public void IncGetMisses(string key) { Inc(C.MissesGet); Remember(_getMissedKeys, key); }
        public void IncGetHits() => Inc(C.HitsGet);
        public void IncPeekMisses() => Inc(C.MissesPeek);
        public void IncPeekHits() => Inc(C.HitsPeek);
        public void IncDeleteMisses(string key) { Inc(C.MissesDelete); Remember(_deleteMissedKeys, key); }
        public void IncDeleteHits(string key) { Inc(C.HitsDelete); Remember(_deleteHitKeys, key); }
        public void IncCasMisses() => Inc(C.MissesCas);
        public void IncCasHits() => Inc(C.HitsCas);
        public void IncCasBadValue() => Inc(C.BadvalCas);
        public void IncTouchMisses() => Inc(C.MissesTouch);
        public void IncTouchHits() => Inc(C.HitsTouch);
        public void IncIncrMisses() => Inc(C.MissesIncr);
        public void IncIncrHits() => Inc(C.HitsIncr);
        public void IncDecrMisses() => Inc(C.MissesDecr);
        public void IncDecrHits() => Inc(C.HitsDecr);
        public void IncPopMisses() => Inc(C.MissesPop);
        public void IncPopHits() => Inc(C.HitsPop);
        public void IncListCollectionMisses() => Inc(C.MissesListCollection);
        public void IncListCollectionHits() => Inc(C.HitsListCollection);
        public void IncEvicted() => Inc(C.Evicted);
        public void IncReclaimed() => Inc(C.Reclaimed);
        public void IncMaxCacheTimeSpanTruncated() => Inc(C.MaxCacheTimeSpanTruncated);
    }
}
