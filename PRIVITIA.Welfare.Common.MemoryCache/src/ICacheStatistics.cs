/*
 * Declares the cache statistics a host exposes and the calls that change them. Sizes arrive
 * through Update as three ints. Every other counter is a long, read through a getter and moved by
 * a parameterless Inc or Dec method. Only get misses and delete hits and misses pass a key, and
 * these keys feed the three string-pair sequences at the end of the read-only members.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public interface ICacheStatistics
    {
        /// <summary>
        /// Count, bytes and byte limit come in one call. The size getters below are ints, unlike
        /// the long counters.
        /// </summary>
        void Update(int cacheCount, int cacheBytes, int cacheMaxBytes);
        int CacheCount { get; }
        int CacheBytes { get; }
        int CachePercent { get; }
        int MaxCacheBytes { get; }

        /// <summary>
        /// Dec methods exist for connections, sync connections and watch connections, so these
        /// counts can fall as well as rise.
        /// </summary>
        long Connections { get; }
        long Commands { get; }
        long SyncConnects { get; }
        long WatchConnects { get; }
        long ReceivedSyncs { get; }
        long SentSyncs { get; }

        long ObjectsReceivedFullSync { get; }
        long FullSyncsSent { get; }
        long ObjectsSentFullSync { get; }

        /// <summary>
        /// One counter per command kind, and each has a matching IncCommands method below.
        /// </summary>
        long CommandsDelete { get; }
        long CommandsGet { get; }
        long CommandsSet { get; }
        long CommandsFlush { get; }
        long CommandsTouch { get; }
        long CommandsPop { get; }
        long CommandsIncr { get; }
        long CommandsDecr { get; }
        long CommandsListCollection { get; }

        /// <summary>
        /// Each operation has a hit and miss pair. Cas alone adds a third outcome, BadvalCas, which
        /// IncCasBadValue raises.
        /// </summary>
        long MissesGet { get; }
        long HitsGet { get; }
        long MissesPeek { get; }
        long HitsPeek { get; }
        long TotalConnections { get; }
        long TotalDisconnects { get; }
        long HitsDelete { get; }
        long MissesDelete { get; }
        long HitsIncr { get; }
        long MissesIncr { get; }
        long HitsDecr { get; }
        long MissesDecr { get; }
        long HitsCas { get; }
        long MissesCas { get; }
        long BadvalCas { get; }
        long HitsTouch { get; }
        long MissesTouch { get; }
        long MissesPop { get; }
        long HitsPop { get; }
        long MissesListCollection { get; }
        long HitsListCollection { get; }
        long Evicted { get; }
        long MaxCacheTimeSpanTruncatedM { get; }
        long Reclaimed { get; }

        /// <summary>
        /// Each getter here ends in M and shares its stem with a counter above. No method in this
        /// interface changes them directly.
        /// </summary>
        long CommandsM { get; }
        long CommandsGetM { get; }
        long CommandsSetM { get; }
        long CommandsFlushM { get; }
        long ConnectionsM { get; }
        long DisconnectsM { get; }
        long ReceivedSyncsM { get; }
        long SentSyncsM { get; }
        long HitsGetM { get; }
        long MissesGetM { get; }
        long HitsCasM { get; }
        long MissesCasM { get; }
        long BadvalCasM { get; }
        long HitsPeekM { get; }
        long MissesPeekM { get; }
        long HitsDeleteM { get; }
        long MissesDeleteM { get; }
        long HitsTouchM { get; }
        long MissesTouchM { get; }
        long HitsPopM { get; }
        long MissesPopM { get; }
        long HitsIncrM { get; }
        long MissesIncrM { get; }
        long HitsDecrM { get; }
        long MissesDecrM { get; }
        long HitsListCollectionM { get; }
        long MissesListCollectionM { get; }
        long EvictedM { get; }
        /// <summary>
        /// Each entry is a pair of strings. Keys reach the interface only through IncGetMisses,
        /// IncDeleteMisses and IncDeleteHits.
        /// </summary>
        IEnumerable<Tuple<string, string>> GetMissedKeys { get; }
        IEnumerable<Tuple<string, string>> DeleteMissedKeys { get; }
        IEnumerable<Tuple<string, string>> DeleteHitKeys { get; }

        void IncConnections();
        void DecConnections();

        void IncCommands();

        void IncReceivedSyncs();
        void IncObjectsReceivedFullSync();
        /// <summary>
        /// This is the only reset in the contract, so only the received-object count for full syncs
        /// can be restarted through this interface.
        /// </summary>
        void ResetObjectsReceivedFullSync();

        void IncFullSyncsSent();
        void IncObjectsSentFullSync();
        void IncSentSyncs();

        void IncSyncConnections();
        void DecSyncConnections();

        void IncWatchConnections();
        void DecWatchConnections();

        void IncCommandsDelete();
        void IncCommandsFlush();
        void IncCommandsGet();
        void IncCommandsPeek();
        void IncCommandsSet();
        void IncCommandsTouch();
        void IncCommandsPop();
        void IncCommandsIncr();
        void IncCommandsDecr();
        void IncCommandsListCollection();

        /// <summary>
        /// Get misses carry the key, but get hits do not, so only misses can be listed per key.
        /// </summary>
        void IncGetMisses(string key);
        void IncGetHits();
        void IncPeekMisses();
        void IncPeekHits();
        void IncDeleteMisses(string key);
        void IncDeleteHits(string key);
        void IncCasMisses();
        void IncCasHits();
        void IncCasBadValue();
        void IncTouchMisses();
        void IncTouchHits();
        void IncIncrMisses();
        void IncIncrHits();
        void IncDecrMisses();
        void IncDecrHits();
        void IncPopMisses();
        void IncPopHits();
        void IncListCollectionMisses();
        void IncListCollectionHits();

        void IncEvicted();
        void IncReclaimed();

        /// <summary>
        /// Takes no argument, so callers record only that a truncation happened, not its size.
        /// </summary>
        void IncMaxCacheTimeSpanTruncated();
    }
}
