using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    /// <summary>
    /// A reader or writer lock held on an ICacheContext; disposing it releases the lock.
    /// </summary>
    public interface ICacheLock : IDisposable
    {
    }
}
