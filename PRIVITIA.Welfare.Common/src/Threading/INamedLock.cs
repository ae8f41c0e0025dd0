namespace PRIVITIA.Welfare.Common.Threading
{
    using System;

    /// <summary>
    /// A named, disposable lock. Enter returns a bool, with or without a timeout, and LockTaken
    /// reports whether the lock is held.
    /// </summary>
    public interface INamedLock : IDisposable
    {
        string Name { get; }
        bool LockTaken { get; }

        bool Enter();

        bool Enter(TimeSpan timeout);
    }
}
