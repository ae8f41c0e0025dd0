/*
 * Hands out connection handles, either with or without a timeout. TConnection is covariant, so a
 * pool of a derived connection type can be used as a pool of its base type.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    using System;

    public interface IConnectionPool<out TConnection> : IDisposable
    {
        IConnectionHandle<TConnection> Acquire();

        IConnectionHandle<TConnection> Acquire(TimeSpan timeout);
    }

    /// <summary>
    /// Adds identity-keyed acquisition. TConnectionIdentity is contravariant, so a pool accepting a
    /// base identity type also accepts derived identities.
    /// </summary>
    public interface IConnectionPool<out TConnection, in TConnectionIdentity> : IConnectionPool<TConnection>, IDisposable
        where TConnectionIdentity : IConnectionIdentity
    {
        IConnectionHandle<TConnection> Acquire(TConnectionIdentity identity);
        IConnectionHandle<TConnection> Acquire(TConnectionIdentity identity, TimeSpan timeout);
    }
}
