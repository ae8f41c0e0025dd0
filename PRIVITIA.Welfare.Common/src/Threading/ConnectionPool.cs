/*
 * Pools connections per identity on top of the ConnectionPool<TConnection> base. Each Acquire call
 * turns the identity into a factory closure and passes it, with identity.Id as the key, to
 * GetInternalPool, then acquires from the pool it returns. This keeps connections for different
 * identities apart by Id. Every constructor overload ends in the one that takes
 * ConnectionPoolOptions, and the user factory is stored so that later closures can call it with
 * the caller's identity.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Threading
{
    /// <summary>
    /// A generic implementation of IConnectionPool.
    /// </summary>
    /// <typeparam name="TConnection">The type of objects to pool.</typeparam>
    /// <typeparam name="TConnectionIdentity">The type of objects to identify the objects to pool.</typeparam>
    public class ConnectionPool<TConnection, TConnectionIdentity> : ConnectionPool<TConnection>, IConnectionPoolManagement<TConnection, TConnectionIdentity>
        where TConnectionIdentity : IConnectionIdentity
    {
        /// <summary>
        /// Error id that Acquire(identity, timeout) treats as the no-free-connection case; only
        /// exceptions carrying this id get the reworded message.
        /// </summary>
        private const int NoFreeConnectionExistErrorId = 310;

        private readonly Func<TConnectionIdentity, TConnection> _createConnectionFunc;

        [Obsolete("Please use ConnectionPool(Func<TConnectionIdentity,TConnection>,int,TimeSpan,TimeSpan,Func<ISysLogBase>) instead.")]
        public ConnectionPool(Func<TConnectionIdentity, TConnection> createConnectionFunc, int maxConcurrentConnectionsPerIdentity,
            TimeSpan maxConnectionIdleTime, TimeSpan cleanupInterval, ISysLogBase log) :
            this(createConnectionFunc, maxConcurrentConnectionsPerIdentity, maxConnectionIdleTime, cleanupInterval, () => log)
        {
        }

        public ConnectionPool(Func<TConnectionIdentity, TConnection> createConnectionFunc, int maxConcurrentConnectionsPerIdentity,
            TimeSpan maxConnectionIdleTime, TimeSpan cleanupInterval, Func<ISysLogBase> getLogFunc = null) :
            this(createConnectionFunc, garbageConnectionAction: null, maxConcurrentConnectionsPerIdentity, maxConnectionIdleTime, cleanupInterval, getLogFunc)
        {
        }

        public ConnectionPool(Func<TConnectionIdentity, TConnection> createConnectionFunc, Action<TConnection> garbageConnectionAction,
            int maxConcurrentConnectionsPerIdentity, TimeSpan maxConnectionIdleTime, TimeSpan cleanupInterval, Func<ISysLogBase> getLogFunc = null) :
            this(createConnectionFunc, new ConnectionPoolOptions<TConnection>(garbageConnectionAction, maxConcurrentConnectionsPerIdentity, maxConnectionIdleTime, cleanupInterval, getLogFunc))
        {
        }

        public ConnectionPool(Func<TConnectionIdentity, TConnection> createConnectionFunc, ConnectionPoolOptions<TConnection> options) :
            base(GetCreateConnectionFunc(createConnectionFunc), options)
        {
            // The base receives a factory bound to the default identity, while this field keeps
            // the unbound factory for per-identity closures; the null check runs only after the
            // base constructor has been called.
            _createConnectionFunc = createConnectionFunc ?? throw new ArgumentNullException(nameof(createConnectionFunc));
        }

        /// <summary>
        /// Builds a new dictionary on each read, so callers get a snapshot of the keys and
        /// statistics objects present at that moment.
        /// </summary>
        public IDictionary<string, IConnectionPoolStatistics> StatisticsPerIdentity =>
            InternalPools.ToDictionary(entry => entry.Key, entry => entry.Value.Statistics);

        public IConnectionHandle<TConnection> Acquire(TConnectionIdentity identity) =>
            GetInternalPool(GetCreateInternalPoolFunc(identity), identity.Id).Acquire();

        public IConnectionHandle<TConnection> Acquire(TConnectionIdentity identity, TimeSpan timeout)
        {
            var pool = GetInternalPool(GetCreateInternalPoolFunc(identity), identity.Id);

            try
            {
                return pool.Acquire(timeout);
            }
            catch (CommonException ex)
            {
                // Id 310 is rethrown as a new exception naming the connection type, identity Id
                // and timeout, with the original as inner exception; any other CommonException is
                // rethrown unchanged by throw;, which keeps its stack trace.
                if (ex.ErrorId == NoFreeConnectionExistErrorId)
                {
                    throw new CommonException(
                        string.Format("No available {0} for {1} within {2}.", typeof(TConnection), identity.Id, timeout),
                        NoFreeConnectionExistErrorId, ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Binds createConnectionFunc to one identity; the constructor calls it without an
        /// identity, so the result binds default(TConnectionIdentity).
        /// </summary>
        private static Func<TConnection> GetCreateConnectionFunc(Func<TConnectionIdentity, TConnection> createConnectionFunc, TConnectionIdentity identity = default) =>
            () => createConnectionFunc(identity);

        /// <summary>
        /// Deferred: nothing is built until the returned function is invoked, and each connection
        /// then comes from _createConnectionFunc with the captured identity.
        /// </summary>
        private Func<IInternalPool> GetCreateInternalPoolFunc(TConnectionIdentity identity) =>
            () => CreateInternalPool(() => _createConnectionFunc(identity));
    }
}
