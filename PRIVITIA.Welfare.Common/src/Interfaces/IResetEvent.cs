using System.Threading;

namespace PRIVITIA.Welfare.Common.Interfaces
{
    /// <summary>
    /// Waits on an event for at most a given time (implemented by Diagnostics.ResetEvent).
    /// </summary>
    public interface IResetEvent
    {
        void Wait(AutoResetEvent list, int timeOut);
    }
}
