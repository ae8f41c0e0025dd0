/*
 * Pool administration layered on acquisition: emptiness, statistics, cleanup, explicit release and
 * statistics reset. The optional garbageConnectionAction defaults to null, and that default is
 * compiled into callers.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    using System;
    using System.Collections.Generic;

    public interface IConnectionPoolManagement<TConnection> : IConnectionPool<TConnection>, IDisposable
    {
        bool IsEmpty { get; }
        IConnectionPoolStatistics Statistics { get; }

        int Cleanup(Action<TConnection> garbageConnectionAction = null);
        int Cleanup(TimeSpan maxConnectionIdleTime, Action<TConnection> garbageConnectionAction = null);
        /// <summary>
        /// Because Release accepts a handle typed with TConnection, TConnection is used in an input
        /// position here, which is why this interface cannot declare it covariant.
        /// </summary>
        bool Release(IConnectionHandle<TConnection> connectionHandle);
        void ResetStatistics();
    }

    public interface IConnectionPoolManagement<TConnection, in TConnectionIdentity> : IConnectionPoolManagement<TConnection>, IConnectionPool<TConnection>, IDisposable, IConnectionPool<TConnection, TConnectionIdentity>
        where TConnectionIdentity : IConnectionIdentity
    {
        /// <summary>
        /// Per-identity statistics are keyed by string rather than by the identity type, matching
        /// the string type of IConnectionIdentity.Id.
        /// </summary>
        IDictionary<string, IConnectionPoolStatistics> StatisticsPerIdentity { get; }
    }
}
