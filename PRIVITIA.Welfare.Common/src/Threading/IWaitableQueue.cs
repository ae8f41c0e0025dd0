/*
 * A disposable object whose Wait takes a millisecond timeout and returns a bool.
 */
using System;

namespace PRIVITIA.Welfare.Common.Threading
{
    public interface IWaitableQueue : IDisposable
    {
        bool Wait(int millisecondsTimeout);
    }
}
