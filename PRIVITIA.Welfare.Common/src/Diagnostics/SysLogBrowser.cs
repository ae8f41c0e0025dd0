/*
 * Wraps a SysLogAdministrationWS proxy pointed at the URI given to the constructor and exposes its
 * browse calls as lists. The synchronous methods copy each returned array into a new List.
 * BrowseSysLogAsync starts a proxy call whose completion comes back through
 * m_proxy_BrowseLogItemsCompleted, which raises BrowseLogItemsCompleted.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.SysLogAdminAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class SysLogBrowser
    {
        private SysLogAdministrationWS m_proxy;

        public event BrowseLogItemsCompletedHandler BrowseLogItemsCompleted;

        public delegate void BrowseLogItemsCompletedHandler( object sender, List<SysLogItem> items );

        public string Url
        {
            get { return m_proxy.Url; }
        }

        public SysLogBrowser( string sysLogAdminUri )
        {
            m_proxy = new SysLogAdministrationWS();
            m_proxy.Url = sysLogAdminUri;
            // Subscribing once here routes every BrowseSysLogAsync completion from this instance's
            // proxy to the handler below.
            m_proxy.BrowseLogItemsCompleted += new BrowseLogItemsCompletedEventHandler(m_proxy_BrowseLogItemsCompleted);
        }

        public List<SysLogItem> BrowseSysLog( SysLogFilter filter )
        {
            return new List<SysLogItem>( m_proxy.BrowseLogItems( filter ) );
        }

        public void BrowseSysLogAsync(SysLogFilter filter)
        {
            m_proxy.BrowseLogItemsAsync(filter);
        }

        void m_proxy_BrowseLogItemsCompleted(object sender, BrowseLogItemsCompletedEventArgs e)
        {
            // Copying the event to a local before the null check keeps the call from failing if
            // the last subscriber detaches in between.
            BrowseLogItemsCompletedHandler handler = BrowseLogItemsCompleted;
            if (handler != null)
            {
                // On an error or cancellation, subscribers get an empty list instead of e.Result,
                // so these cases reach them the same way as a query with no matches.
                List<SysLogItem> items = (e.Error == null && !e.Cancelled) ? new List<SysLogItem>(e.Result) : new List<SysLogItem>();
                handler(this, items);
            }
        }



        public List<string> BrowseLogLevels()
        {
            return new List<string>( m_proxy.BrowseLogLevels() );
        }

        public List<string> BrowseDomains()
        {
            return new List<string>( m_proxy.BrowseDomains() );
        }

        public List<string> BrowseSources()
        {
            return new List<string>( m_proxy.BrowseSources() );
        }

        public List<string> BrowseHosts()
        {
            return new List<string>( m_proxy.BrowseHosts() );
        }
    }
}
