/*
 * Disposes connections that have been taken out of use and reports any failure as a warning
 * instead of throwing. Disposal runs either synchronously or on a thread-pool task bounded by a
 * timeout. Discard picks the path from the constructor's timeout, and the virtual Dispose and
 * Report methods can be overridden to change either step. Connections that do not implement
 * IDisposable are ignored.
 */
using System;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Threading
{
    public class GarbageConnectionHandler<TConnection> : IGarbageConnectionHandler<TConnection>
    {
        private readonly TimeSpan? _timeout;

        public GarbageConnectionHandler(Func<ISysLogBase> getLogFunc = null) : this(null, getLogFunc)
        {
        }

        public GarbageConnectionHandler(TimeSpan? timeout, Func<ISysLogBase> getLogFunc = null)
        {
            if (timeout.HasValue)
            {
                if (timeout.Value < TimeSpan.Zero)
                {
                    throw new ArgumentOutOfRangeException(nameof(timeout), timeout, "Must be be equals or greater than System.TimeSpan.Zero.");
                }

                // Task.Wait accepts at most int.MaxValue milliseconds (about 24.8 days), so larger
                // timeouts are refused here instead of failing at the wait.
                if ((long)timeout.Value.TotalMilliseconds > int.MaxValue)
                {
                    throw new ArgumentOutOfRangeException(nameof(timeout), timeout, "The total milliseconds must be equals or less than System.Int32.MaxValue.");
                }
            }

            _timeout = timeout;
            GetLogFunc = getLogFunc ?? (() => new NullSysLog());
        }

        private Func<ISysLogBase> GetLogFunc { get; }

        /// <summary>
        /// Falls back to a NullSysLog if the supplied factory returns null, so reporting never
        /// dereferences null.
        /// </summary>
        protected ISysLogBase Log => GetLogFunc() ?? new NullSysLog();

        public virtual void Discard(TConnection connection)
        {
            if (!_timeout.HasValue)
            {
                Dispose(connection);
                return;
            }

            Dispose(connection, _timeout.Value);
        }

        protected virtual void Dispose(TConnection connection)
        {
            var disposableConnection = connection as IDisposable;

            if (disposableConnection == null)
            {
                return;
            }

            try
            {
                disposableConnection.Dispose();
            }
            catch (Exception e)
            {
                ReportDisposeFailed(connection, e);
            }
        }

        protected virtual void Dispose(TConnection connection, TimeSpan timeout)
        {
            var disposableConnection = connection as IDisposable;

            if (disposableConnection == null)
            {
                return;
            }

            try
            {
                var task = Task.Run(() =>
                {
                    disposableConnection.Dispose();
                });

                // A zero timeout returns at once without waiting and leaves disposal running in
                // the background; otherwise, when the wait times out, the task keeps running and
                // only a warning is logged.
                if (timeout == TimeSpan.Zero || task.Wait(timeout))
                {
                    return;
                }
                else
                {
                    ReportDisposeFailedWithinTimeout(connection, timeout);
                }
            }
            catch (AggregateException ae)
            {
                // Wait rethrows a faulted task's exceptions wrapped in an AggregateException; each
                // inner exception is reported and marked handled, so none escapes Discard.
                ae.Handle(e =>
                {
                    ReportDisposeFailed(connection, e);
                    return true;
                });
            }
        }

        protected virtual void ReportDisposeFailed(TConnection connection, Exception e)
        {
            var message = $"Failed to dispose connection ({connection}).";
            Log.ReportWarning(message, e);
        }

        protected virtual void ReportDisposeFailedWithinTimeout(TConnection connection, TimeSpan timeout)
        {
            var message = $"Failed to dispose connection ({connection}) within {timeout}.";
            Log.ReportWarning(message);
        }
    }
}
