/*
 * Hosts a System.Net.HttpListener on a background thread and hands each accepted request context
 * to an IContextHandler. Start copies the prefixes collected by Add into a new listener. Run then
 * keeps a bounded number of BeginGetContext calls pending: it takes a semaphore slot before each
 * call, and the completion callback gives the slot back. Stop halts the listener and the handler,
 * Join waits for the get thread to leave its loop and logs the stop, and Dispose does both,
 * waiting with no time limit.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Web {

    public class HttpListener : IDisposable {
        /// <summary>
        /// Created anew by each Start, so it is null, and Raw returns null, until Start has run.
        /// </summary>
        private System.Net.HttpListener m_listener;
        private Thread m_getThread;
        private Semaphore m_semaphore;
        private string m_name;
        private IContextHandler m_handler;
        /// <summary>
        /// Only read by Start, so prefixes added after Start take effect at the next Start.
        /// </summary>
        private List<string> m_prefixes = new List<string>();

        public System.Net.HttpListener Raw {
            get { return m_listener; }
        }

        public string Name {
            get { return m_name; }
            set { m_name = value; }
        }

        #region Constructor
        public HttpListener(string name) {
            m_name = name;
        }
        #endregion

        #region Properties

        public Semaphore Semaphore {
            get { return m_semaphore; }
            set { m_semaphore = value; }
        }

        internal IContextHandler Handler {
            get { return m_handler; }
            set { m_handler = value; }
        }
        #endregion

        /// <summary>
        /// Stopping the listener makes IsListening false, which Run notices within about a second
        /// at its next semaphore poll, and it then leaves its loop.
        /// </summary>
        public void Stop() {
            if (m_listener != null && m_listener.IsListening)
                m_listener.Stop();
            if (m_handler != null)
                m_handler.Stop();
        }
        /// <summary>
        /// Returns false if the get thread does not finish within the timeout, and the stop is
        /// logged only when it did finish. Before any Start there is no thread, so this returns
        /// true.
        /// </summary>
        public bool Join(int millisecondsTimeout) {
            bool joined = true;
            if (m_getThread != null) {
                joined = m_getThread.Join(millisecondsTimeout);
            }
            if (joined) {
                new SysLog(Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportInformation("Stopped.", PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.DomainId);
            }
            return joined;
        }
        public void Dispose() {
            Stop();
            // A timeout of -1 waits for the get thread with no time limit.
            Join(-1);
        }

        public bool IsListening {
            get { return (m_listener != null && m_listener.IsListening); }
        }

        public void Add(string uriPrefix) {
            m_prefixes.Add(uriPrefix);
        }

        private System.Net.HttpListenerContext EndGetContext(IAsyncResult result) {
            return m_listener.EndGetContext(result);
        }

        /// <summary>
        /// Starts listen for the specified 
        /// </summary>
        /// <param name="handler">A <see cref="IContextHandler"/> that 
        /// processes the actual requests</param>
        /// <param name="outstandingGets">Indicates how many requests that 
        /// are asynchronously awaited at a time</param>
        public void Start(IContextHandler handler, int outstandingGets) {
            new SysLog(Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportInformation("Starting...");

            Handler = handler;

            m_listener = new System.Net.HttpListener();
            foreach (string prefix in m_prefixes) {
                m_listener.Prefixes.Add(prefix);
            }
            m_listener.Start();

            // Each pending BeginGetContext holds one slot, so at most outstandingGets gets wait at
            // once. For example, with 4, Run issues four gets and then blocks until a completion
            // releases a slot. With 0 no get is ever issued, and a negative value makes the
            // Semaphore constructor throw after the listener has already started.
            m_semaphore = new System.Threading.Semaphore(outstandingGets, outstandingGets + 1);

            // Run needs both the started listener and the semaphore, so both are set before the
            // thread starts.
            m_getThread = new Thread(new ThreadStart(Run));
            m_getThread.Start();
        }

        private void Run() {
            // Waits in one-second steps rather than indefinitely, so a stopped listener ends the
            // thread even when no slot is ever freed.
            while (!m_semaphore.WaitOne(1000)) {
                if (!m_listener.IsListening)
                    break;
            }
            // Each pass issues one asynchronous get and then takes the next slot before looping.
            // Failures are logged and the loop carries on, so one failing BeginGetContext does not
            // end the thread.
            while (m_listener.IsListening) {
                try {
                    if (m_listener.IsListening)
                        m_listener.BeginGetContext(_ProcessRequest, this);
                    else
                        break;
                }
                catch (HttpListenerException e) {
                    // Any other listener error code is reported as a warning and the loop keeps
                    // running.
                    if (e.ErrorCode != 995 &&
                        e.ErrorCode != 6) // ignore the exception if thrown by shutting down.  
                        new SysLog(Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportWarning("BeginGetContext failed: " + e.Message + ", Code: " + e.ErrorCode);
                }
                catch (Exception e) {
                    new SysLog(Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportError("BeginGetContext failed: " + e.Message + e.GetType().ToString());
                }
                // The same stop-aware wait as before the loop. Breaking here means IsListening is
                // already false, so the outer loop ends as well.
                while (!m_semaphore.WaitOne(1000)) {
                    if (m_listener.IsListening == false)
                        break;
                }
            }
        }

        private class Info {
            public HttpListener Instance { get; set; }
            public IContextHandler Handler { get; set; }
        }

        private static void _ProcessRequest(IAsyncResult result) {
            // The instance arrives as the async state that Run passed to BeginGetContext.
            HttpListener listener = (HttpListener)result.AsyncState;
            // The slot is freed before the handler runs, so Run can post the next get while this
            // request is still being handled. A slow handler therefore does not reduce the number
            // of pending gets.
            listener.Semaphore.Release();
            try {
                // Exceptions from EndGetContext or from the handler are caught and logged here, so
                // none escapes the callback thread.
                listener.Handler.Completed(listener.EndGetContext(result));

            }
            catch (HttpListenerException e) {
                if (e.ErrorCode != 995) // ignore the exception if thrown by shutting down.  
                    new SysLog(listener.Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportWarning("Handler.Completed failed: " + e.Message + ", Code: " + e.ErrorCode);
            }
            catch (Exception e) {
                new SysLog(listener.Name, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportError("Handler.Completed failed: " + e.Message + e.GetType().ToString());
            }
        }

    }
}
