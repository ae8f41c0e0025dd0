using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using PRIVITIA.Welfare.Common.SysLogAgent;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// DispatcherBase is called by DispatcherThreaded repeatedly in loop until either the
    /// list of SysLogItems won't pile over CacheSize or timer of ProcessInterval expires.
    /// When this happens, DispatcherThreaded calls abstract Process() which does the
    /// actuall work of sending SysLogItems somewhere. See class documentation for more info.
    /// </summary>
    internal abstract class SysLogDispatcherBase
    {
        #region class state and interface

        protected bool m_continueRun = true;
        private object m_dispatcherBusy = new object();

        protected AutoResetEvent m_listFull;
        protected Thread m_dispatchThread;
        protected List<SysLogItem> m_list;

        protected List<string> m_eventLogMessages = new List<string>(10);

        public SysLogDispatcherSettings Settings
        {
            get;
            protected set;
        }

        #endregion

        #region class methods
        /// <summary>
        /// Convert list of SysLogItems to an array and Sends it. Clear the content of list.
        /// </summary>
        protected abstract void Send(ref List<SysLogItem> sendlist, int maxItemsForRetry);
        /// <summary>
        /// Generates new log item to be sended
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="subDomain"></param>
        /// <param name="source"></param>
        /// <param name="facility"></param>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="content"></param>
        /// <param name="infoList"></param>
        /// <returns></returns>
        protected abstract SysLogItem CreateSysLogItem(string domain, string subDomain, string source, Facility facility, LogLevel level, string message,
                                    string content, List<SysLogItemContext> infoList);
        /// <summary>
        /// Gets current log level
        /// </summary>
        protected abstract int GetCurrentLevel();

        /// <summary>
        /// The executing method of dispatcher thread
        /// </summary>
        protected abstract void ExecuteDispatchLoop();

        /// <summary>
        /// Atomically swap both queues, send items in outgoing queue
        /// </summary>
        protected void SaveQueuedItems()
        {
            // lock the whole swap, call send and copying of unsent items
            // to guarantee chronological order
            lock (m_dispatcherBusy)
            {
                // create new swqpSendQueue so that we hold the lock in protected region
                // just as long as it takes to swap references
                List<SysLogItem> sendlist = new List<SysLogItem>(Settings.CacheSize);
                lock (m_list)
                {
                    if (m_list.Count > 0)
                    {
                        sendlist.AddRange(m_list);
                        m_list.Clear();
                    }
                }
                // dispatch queue outside of locking regions. It prevents deadlock
                // and two or more dispatch waits for the slowest one.
                // dispatching takes most time anyway
                if (sendlist.Count > 0)
                {
                    Send(ref sendlist, Settings.MaxItemsForRetry);
                }
                // return items that could not be sent into m_list
                // to retry ASAP
                if (sendlist.Count > 0)
                {
                    lock (m_list)
                    {
                        // unsent items should go first for chronological ordering
                        m_list.InsertRange(0, sendlist);
                        sendlist.Clear();
                    }
                }
            }
        }

        protected void RetryQueuedItems()
        {
                lock (m_dispatcherBusy)
                {
                        lock (m_list)
                        {
                                // retry queued items
                                if (m_list.Count > 0)
                                {
                                        Send(ref m_list, 0);
                                }
                        }
                }
        }

        protected void DispatchLoop()
        {
            ResetEvent reset = new ResetEvent();
            try
            {
                while (m_continueRun)
                {
                    // process queue when timer (every ProcessInterval) is elapsed
                    // or CacheSize is exceeded in Add method
                    reset.Wait(m_listFull, Settings.ProcessInterval);
                    SaveQueuedItems();
                }
            }
            catch (Exception)
            {
                throw;
            }
            RetryQueuedItems();
        }

        protected SysLogAdminAgent.SysLogFilter SetupFilter()
        {
            SysLogAdminAgent.SysLogFilter filter = new SysLogAdminAgent.SysLogFilter();
            filter.EndDateTime = DateTime.Now;
            filter.LogLevel = SysLogAdminAgent.LogLevel.Information;
            filter.Source = "UnitTest";
            return filter;
        }

        protected void Start()
        {
            m_dispatchThread = new Thread(ExecuteDispatchLoop);
            m_dispatchThread.Start();
        }

        protected void Stop()
        {
            // when m_dispatchThread is null it means that it was not started
            if (m_dispatchThread != null)
            {
                m_continueRun = false;
                // let dispatch thread now it has to finish its job			
                m_listFull.Set();
                // wait for the thread to join
                m_dispatchThread.Join();
            }
        }

        protected void DomainUnload(object sender, EventArgs args)
        {
            Stop();
        }

        protected bool Activated(LogLevel level)
        {
            return GetCurrentLevel() >= (int)level;
        }

        /// <summary>
        /// Add info message to dispatcher queue. Returns CorrelationId.
        /// </summary>
        public string Add(string domain, string subDomain, string source, Facility facility, LogLevel level, string message, string content, List<SysLogItemContext> infoList)
        {
            SysLogBase.PublishPreCreateLogItemEvents(domain, subDomain, source, facility, level, message, content);

            if (!Activated(level))
            {
                if (infoList != null)
                {
                    infoList.Clear();
                }
                return String.Empty;
            }

            // add item to swap queue
            SysLogItem item = CreateSysLogItem(domain, subDomain, source, facility, level, message, content, infoList);

            bool signalSwap = false;
            lock (m_list)
            {
                m_list.Add(item);
                if (m_list.Count >= Settings.CacheSize)
                {
                    signalSwap = true;
                }
            }

            // signal thread that CacheSize is exceeded now
            if (signalSwap)
            {
                lock (m_dispatcherBusy)
                {
                    // to wait for swapping in Sender() is done to protect swap queue content
                    // from overwritting. Because we are here, swap is finished, so we send the signal
                    // that CacheSize is exceeded.
                }
                m_listFull.Set();
            }
            // clear the list as we are getting ready for the next call
            infoList.Clear();
            SysLogBase.PublishLogItemCreatedEvents(item);
            return item.CorrelationId;
        }

        /// <summary>
        /// Add exception to dispatcher queue. Returns CorrelationId.
        /// </summary>
        public string Add(string domain, string subDomain, string source, Facility facility, LogLevel level, string message, Exception e, List<SysLogItemContext> infoList)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(e.StackTrace);
            infoList.Add(new SysLogItemContext { Key = "Exception message", Value = e.Message});    
            sb.Append(Environment.NewLine);
            sb.Append(e.Message);
            if (e.InnerException == null)
            {
                return Add(domain, subDomain, source, facility, level, message, sb.ToString(), infoList);
            }
            infoList.Add(new SysLogItemContext { Key = "Inner exception message", Value = e.InnerException.Message });
            sb.Append(Environment.NewLine);
            sb.Append("Inner exception");
            sb.Append(Environment.NewLine);
            sb.Append(e.InnerException.StackTrace);
            sb.Append(Environment.NewLine);
            sb.Append(e.InnerException.Message);
            return Add(domain, subDomain, source, facility, level, message, sb.ToString(), infoList);
        }
        #endregion
    }

}
