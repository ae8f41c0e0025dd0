/*
 * Implements an IAsyncResult that a producer finishes by calling Complete, which marks it done,
 * sets any wait handle already created and then runs the callback outside the lock. The wait
 * handle is created lazily under the same guard and is set at creation if completion already
 * happened, so a waiter cannot miss the signal.
 */
using System;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Threading
{
    public class GenericAsyncResult:IAsyncResult,IDisposable
    {
        private AsyncCallback m_callback;
        private object m_state;
        private object m_guard = new object();
        private volatile ManualResetEvent m_waithandle;
        private volatile bool m_complete;
        public GenericAsyncResult(AsyncCallback callback,object state)
        {
            m_callback = callback;
            m_state = state;
        }
        public void Complete()
        {
            lock (m_guard)
            {
                m_complete = true;
                if (m_waithandle != null)
                {
                    m_waithandle.Set();
                }
            }
            if (m_callback != null)
            {
                // The callback runs after the lock is released, so it can read IsCompleted or
                // AsyncWaitHandle without contending for the guard.
                m_callback(this);
            }
        }
        public object AsyncState
        {
            get { return m_state; }
        }
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_waithandle == null)
                {
                    lock (m_guard)
                    {
                        // The second null check inside the lock stops two racing callers from each
                        // creating an event.
                        if (m_waithandle == null)
                        {
                            m_waithandle = new ManualResetEvent(false);
                            if (m_complete)
                            {
                                m_waithandle.Set();
                            }
                        }
                    }
                }
                return m_waithandle;
            }
        }

        public bool CompletedSynchronously
        {
            // This always reports false, even if Complete ran before the caller started.
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return m_complete; }
        }
        #region IDisposable Members

        public void Dispose()
        {
            if (m_waithandle != null)
            {
                m_waithandle.Close();
            }
        }

        #endregion
    }
}
