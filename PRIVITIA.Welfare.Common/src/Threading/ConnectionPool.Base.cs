/*
 * A pool of reusable connections. Each internal pool (one per identity id; the plain pool has one)
 * hands out at most MaxConcurrentConnections handles at a time, reuses the idle connection released
 * last, and creates a new one when none is idle. Disposing a handle releases it: a dead connection
 * (handle marked IsDead or IsConnectionDeadFunc true) goes to the garbage action, with all idle
 * connections of its pool when DiscardAllIfOneIsDead; others become idle. Cleanup discards idle
 * connections older than the idle time; a timer runs it every CleanupInterval.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Threading
{
    /// <summary>
    /// A generic implementation of IConnectionPool.
    /// </summary>
    /// <typeparam name="TConnection">The type of objects to pool.</typeparam>
    public class ConnectionPool<TConnection> : IConnectionPoolManagement<TConnection>
    {
        /// <summary>
        /// Error id given to the CommonException that Acquire throws when no slot frees up within
        /// its timeout.
        /// </summary>
        private const int NoFreeConnectionExistErrorId = 310;
        /// <summary>
        /// Key of the pool used by the parameterless Acquire overloads; other ids get their own
        /// pool through GetInternalPool.
        /// </summary>
        private const string DefaultPoolId = "";

        private readonly Func<TConnection> _createConnectionFunc;
        /// <summary>
        /// Pools are looked up and created from many threads. In a race GetOrAdd may run the
        /// factory more than once, but only one pool is stored and every caller gets that one.
        /// </summary>
        private readonly ConcurrentDictionary<string, IInternalPool> _internalPools = new ConcurrentDictionary<string, IInternalPool>();
        private readonly Timer _cleanupTimer;

        public ConnectionPool(Func<TConnection> createConnectionFunc, ConnectionPoolOptions<TConnection> options)
        {
            _createConnectionFunc = createConnectionFunc ?? throw new ArgumentNullException(nameof(createConnectionFunc));
            Options = options ?? throw new ArgumentNullException(nameof(options));
            // With a zero or negative interval no timer is made, so idle connections are only
            // discarded when Cleanup is called. Otherwise the first timed run comes one interval
            // after construction.
            if (options.CleanupInterval > TimeSpan.Zero)
            {
                _cleanupTimer = new Timer(_ => Cleanup(), null, options.CleanupInterval, options.CleanupInterval);
            }
        }

        protected ConnectionPoolOptions<TConnection> Options { get; }

        protected IDictionary<string, IInternalPool> InternalPools => _internalPools;

        /// <summary>
        /// Also true when no pool has been created yet, since All over an empty set is true.
        /// </summary>
        public bool IsEmpty => _internalPools.Values.All(pool => pool.IsEmpty);

        public IConnectionPoolStatistics Statistics
        {
            get
            {
                var statistics = new ConnectionPoolStatistics();
                foreach (var pool in _internalPools.Values)
                {
                    statistics.Add(pool.Statistics);
                }
                return statistics;
            }
        }

        public IConnectionHandle<TConnection> Acquire() => GetDefaultPool().Acquire();

        public IConnectionHandle<TConnection> Acquire(TimeSpan timeout) => GetDefaultPool().Acquire(timeout);

        public int Cleanup(Action<TConnection> garbageConnectionAction = null) =>
            Cleanup(Options.MaxConnectionIdleTime, garbageConnectionAction);

        public int Cleanup(TimeSpan maxConnectionIdleTime, Action<TConnection> garbageConnectionAction = null) =>
            _internalPools.Values.Sum(pool => pool.Cleanup(maxConnectionIdleTime, garbageConnectionAction ?? Options.GarbageConnectionAction));

        /// <summary>
        /// Returns false for a handle of another type or one already released; a handle always
        /// returns to the pool that made it.
        /// </summary>
        public bool Release(IConnectionHandle<TConnection> connectionHandle) =>
            connectionHandle is ConnectionHandle handle && handle.Pool.Release(handle);

        public void ResetStatistics()
        {
            foreach (var pool in _internalPools.Values)
            {
                pool.ResetStatistics();
            }
        }

        /// <summary>
        /// The timer is disposed first to stop further timed runs. Cleanup with zero idle time then
        /// discards every idle connection, because each Since is at or before now. Connections
        /// still handed out are not touched.
        /// </summary>
        public void Dispose()
        {
            _cleanupTimer?.Dispose();
            Cleanup(TimeSpan.Zero);
        }

        /// <summary>
        /// Creates the pool for the id on first use; later calls with the same id return that pool
        /// and ignore the factory.
        /// </summary>
        protected IInternalPool GetInternalPool(Func<IInternalPool> createInternalPoolFunc, string id) =>
            _internalPools.GetOrAdd(id, _ => createInternalPoolFunc());

        protected IInternalPool CreateInternalPool(Func<TConnection> createConnectionFunc) =>
            new InternalPool(createConnectionFunc, Options);

        private IInternalPool GetDefaultPool() => GetInternalPool(() => CreateInternalPool(_createConnectionFunc), DefaultPoolId);

        protected interface IInternalPool
        {
            bool IsEmpty { get; }
            IConnectionPoolStatistics Statistics { get; }
            IConnectionHandle<TConnection> Acquire();
            IConnectionHandle<TConnection> Acquire(TimeSpan timeout);
            int Cleanup(TimeSpan maxConnectionIdleTime, Action<TConnection> garbageConnectionAction);
            void ResetStatistics();
        }

        /// <summary>
        /// Handed to the caller for one use of a connection. IsReleased makes a second Dispose or
        /// Release a no-op that returns false; the caller sets IsDead to force the connection to be
        /// discarded on release.
        /// </summary>
        private class ConnectionHandle : IConnectionHandle<TConnection>
        {
            public ConnectionHandle(InternalPool pool, TConnection connection)
            {
                Pool = pool;
                Connection = connection;
            }

            public InternalPool Pool { get; }
            public TConnection Connection { get; }
            public bool IsDead { get; set; }
            public bool IsReleased { get; set; }

            public void Dispose() => Pool.Release(this);
        }

        /// <summary>
        /// A connection waiting in the idle list, with the UTC time it was released, which Cleanup
        /// and the statistics age it by.
        /// </summary>
        private class IdleConnection
        {
            public TConnection Connection;
            public DateTime Since;
        }

        private class InternalPool : IInternalPool
        {
            private readonly Func<TConnection> _createConnectionFunc;
            private readonly ConnectionPoolOptions<TConnection> _options;
            /// <summary>
            /// Counts free slots, starting at MaxConcurrentConnections; Acquire takes one and
            /// Release gives it back.
            /// </summary>
            private readonly SemaphoreSlim _semaphore;
            /// <summary>
            /// Used as a stack: Release adds at Last and Acquire takes from Last, so the most
            /// recently released connection is reused and the oldest ones sit at First.
            /// </summary>
            private readonly LinkedList<IdleConnection> _idle = new LinkedList<IdleConnection>();
            private readonly object _lock = new object();
            /// <summary>
            /// Handles given out and not yet released, including one whose connection is still
            /// being created.
            /// </summary>
            private int _active;
            /// <summary>
            /// Connections inside the garbage action at this moment.
            /// </summary>
            private int _garbage;
            private long _totalGarbage;
            private long _totalNew;
            private long _totalReused;

            public InternalPool(Func<TConnection> createConnectionFunc, ConnectionPoolOptions<TConnection> options)
            {
                _createConnectionFunc = createConnectionFunc;
                _options = options;
                _semaphore = new SemaphoreSlim(options.MaxConcurrentConnections, options.MaxConcurrentConnections);
            }

            public bool IsEmpty
            {
                get { lock (_lock) return _active == 0 && _idle.Count == 0; }
            }

            public IConnectionPoolStatistics Statistics
            {
                get
                {
                    lock (_lock)
                    {
                        // LongestConnectionIdleTime uses the oldest Since: with connections idle
                        // for 2 and 7 minutes it is 7 minutes, and zero when nothing is idle.
                        return new ConnectionPoolStatistics
                        {
                            CurrentActiveConnectionCount = _active,
                            CurrentGarbageConnectionCount = _garbage,
                            CurrentIdleConnectionCount = _idle.Count,
                            LongestConnectionIdleTime = _idle.Count == 0 ? TimeSpan.Zero : DateTime.UtcNow - _idle.Min(i => i.Since),
                            TotalGarbageConnectionCount = _totalGarbage,
                            TotalNewConnectionCount = _totalNew,
                            TotalReusedConnectionCount = _totalReused
                        };
                    }
                }
            }

            public IConnectionHandle<TConnection> Acquire() => Acquire(Timeout.InfiniteTimeSpan);

            public IConnectionHandle<TConnection> Acquire(TimeSpan timeout)
            {
                // An infinite timeout waits until a slot is free; a zero timeout tries once and
                // throws at once when all slots are taken.
                if (!_semaphore.Wait(timeout))
                {
                    throw new CommonException(string.Format("No free connection within {0}.", timeout), NoFreeConnectionExistErrorId);
                }

                // The slot is taken before the lock, so at most MaxConcurrentConnections callers
                // reach this point at the same time.
                lock (_lock)
                {
                    _active++;
                    if (_idle.Count > 0)
                    {
                        IdleConnection idle = _idle.Last.Value;
                        _idle.RemoveLast();
                        _totalReused++;
                        return new ConnectionHandle(this, idle.Connection);
                    }
                }

                // The factory runs outside the lock so a slow connect does not block releases,
                // cleanup or statistics.
                try
                {
                    TConnection connection = _createConnectionFunc();
                    lock (_lock) _totalNew++;
                    return new ConnectionHandle(this, connection);
                }
                catch
                {
                    // Undoes the count and gives the slot back so a failing factory does not use
                    // up slots, then rethrows the original exception.
                    lock (_lock) _active--;
                    _semaphore.Release();
                    throw;
                }
            }

            public bool Release(ConnectionHandle handle)
            {
                // Dead connections are gathered under the lock but handed to the garbage action
                // only after the lock and the slot are released, so a slow disposal holds up no
                // other caller.
                List<TConnection> garbage = new List<TConnection>();
                lock (_lock)
                {
                    if (handle.IsReleased) return false;
                    handle.IsReleased = true;
                    _active--;
                    // IsConnectionDeadFunc is asked only when the handle is not already marked
                    // dead.
                    if (handle.IsDead || _options.IsConnectionDeadFunc(handle.Connection))
                    {
                        garbage.Add(handle.Connection);
                        if (_options.DiscardAllIfOneIsDead)
                        {
                            // With DiscardAllIfOneIsDead, every idle connection goes with the dead
                            // one, while connections still handed out are judged when they come
                            // back.
                            garbage.AddRange(_idle.Select(i => i.Connection));
                            _idle.Clear();
                        }
                    }
                    else
                    {
                        _idle.AddLast(new IdleConnection { Connection = handle.Connection, Since = DateTime.UtcNow });
                    }
                }
                // Released after the idle list is updated, so an Acquire woken here finds the
                // connection ready to reuse.
                _semaphore.Release();
                Discard(garbage, _options.GarbageConnectionAction);
                return true;
            }

            public int Cleanup(TimeSpan maxConnectionIdleTime, Action<TConnection> garbageConnectionAction)
            {
                List<TConnection> garbage;
                lock (_lock)
                {
                    // With an idle time of 5 minutes, a connection released 6 minutes ago has
                    // Since before this limit and is discarded, one released 3 minutes ago stays;
                    // an idle time of zero takes them all.
                    DateTime oldest = DateTime.UtcNow - maxConnectionIdleTime;
                    // Copied to a list first because removing from the linked list while
                    // enumerating it would throw.
                    List<IdleConnection> expired = _idle.Where(i => i.Since <= oldest).ToList();
                    foreach (IdleConnection idle in expired)
                    {
                        _idle.Remove(idle);
                    }
                    garbage = expired.Select(i => i.Connection).ToList();
                }
                Discard(garbage, garbageConnectionAction);
                return garbage.Count;
            }

            public void ResetStatistics()
            {
                lock (_lock)
                {
                    _totalGarbage = 0;
                    _totalNew = 0;
                    _totalReused = 0;
                }
            }

            /// <summary>
            /// Each connection is counted in _garbage only while its action runs; the finally
            /// brings the count back down even when the action throws.
            /// </summary>
            private void Discard(List<TConnection> garbage, Action<TConnection> garbageConnectionAction)
            {
                foreach (TConnection connection in garbage)
                {
                    lock (_lock)
                    {
                        _garbage++;
                        _totalGarbage++;
                    }
                    try
                    {
                        garbageConnectionAction(connection);
                    }
                    finally
                    {
                        lock (_lock) _garbage--;
                    }
                }
            }
        }
    }
}
