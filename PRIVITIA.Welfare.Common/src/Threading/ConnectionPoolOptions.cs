/*
 * Holds and validates the settings a connection pool is built from, and fills in defaults for the
 * garbage action, the log factory and the dead-connection check.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using System;

namespace PRIVITIA.Welfare.Common.Threading
{
    public class ConnectionPoolOptions<TConnection>
    {
        private Func<TConnection, bool> _isConnectionDeadFunc;

        public ConnectionPoolOptions(int maxConcurrentConnections, TimeSpan maxConnectionIdleTime, TimeSpan cleanupInterval,
            Func<ISysLogBase> getLogFunc = null) :
            this(null, maxConcurrentConnections, maxConnectionIdleTime, cleanupInterval, getLogFunc)
        {
        }

        public ConnectionPoolOptions(Action<TConnection> garbageConnectionAction, int maxConcurrentConnections, TimeSpan maxConnectionIdleTime,
            TimeSpan cleanupInterval, Func<ISysLogBase> getLogFunc = null)
        {
            // Zero or negative limits are rejected; for example, 0 throws
            // ArgumentOutOfRangeException.
            if (maxConcurrentConnections < 1)
            {
                throw new ArgumentOutOfRangeException("maxConcurrentConnections", maxConcurrentConnections, "Must be equals or greater than 1.");
            }

            // The default handler gets no timeout, so it disposes IDisposable connections
            // synchronously and logs failures through getLogFunc.
            GarbageConnectionAction = garbageConnectionAction ?? new GarbageConnectionHandler<TConnection>(getLogFunc).Discard;
            MaxConcurrentConnections = maxConcurrentConnections;
            MaxConnectionIdleTime = maxConnectionIdleTime;
            CleanupInterval = cleanupInterval;
            GetLogFunc = getLogFunc ?? (() => new NullSysLog());
            // Binding the virtual method here means a subclass override of IsConnectionDead
            // becomes the default check; without an override, no connection is reported dead.
            _isConnectionDeadFunc = IsConnectionDead;
        }

        public Action<TConnection> GarbageConnectionAction { get; }

        public int MaxConcurrentConnections { get; }

        public TimeSpan MaxConnectionIdleTime { get; }

        public TimeSpan CleanupInterval { get; }

        public Func<ISysLogBase> GetLogFunc { get; }

        public Func<TConnection, bool> IsConnectionDeadFunc
        {
            get => _isConnectionDeadFunc;
            // Null is rejected, so the check can always be invoked without a null test.
            set => _isConnectionDeadFunc = value ?? throw new ArgumentNullException(nameof(value));
        }

        public bool DiscardAllIfOneIsDead { get; set; } = true;

        protected virtual bool IsConnectionDead(TConnection obj) => false;
    }
}
