/*
 * Pads a block of work to a minimum duration. The stopwatch starts at construction, and Dispose
 * sleeps the calling thread for whatever time is left, so a using block never ends sooner. With
 * the one-second default, work that took 300 ms is followed by about 700 ms of sleep.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui
{
    public class MinimumWorkerTime : IDisposable
    {
        private readonly long _minimumTicks;
        private readonly Stopwatch _stopwatch;

        // One second, the time callers give most.
        public MinimumWorkerTime() : this(TimeSpan.TicksPerSecond)
        {
        }

        public MinimumWorkerTime(long minimumTicks)
        {
            _minimumTicks = minimumTicks;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            if (_stopwatch.Elapsed.Ticks < _minimumTicks)
            {
                Thread.Sleep(new TimeSpan(_minimumTicks - _stopwatch.Elapsed.Ticks));
            }
        }
    }
}
