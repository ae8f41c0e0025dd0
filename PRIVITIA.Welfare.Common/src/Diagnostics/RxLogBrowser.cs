/*
 * Queries a log administration web service for log items. BrowseSysLog does this synchronously,
 * while BrowseSysLogAsync delivers its result through the CustomBrowseLogItemsCompleted event. The
 * proxy's URL comes from SysLogDispatcherSettings at construction.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.SysLogAdminAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class RxLogBrowser
    {
        public delegate void BrowseLogItemsCompletedHandler(object sender, List<SysLogItem> items);
        public delegate void CustomBrowseLogItemsCompletedHandler(object sender, List<SysLogItem> items);

        SysLogAdministrationWS m_proxy;



        public event CustomBrowseLogItemsCompletedHandler CustomBrowseLogItemsCompleted;

        public string Url
        {
            get
            {
                return m_proxy.Url;
            }
        }

        public RxLogBrowser()
        {
            m_proxy = new SysLogAdministrationWS();
            SysLogDispatcherSettings m_settings = new SysLogDispatcherSettings();
            m_proxy.Url = m_settings.SysLogAdminServiceUri;
            m_proxy.CustomBrowseLogItemsCompleted += new CustomBrowseLogItemsCompletedEventHandler(m_proxy_CustomBrowseLogItemsCompleted);
        }

        void m_proxy_CustomBrowseLogItemsCompleted(object sender, CustomBrowseLogItemsCompletedEventArgs e)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate
            // list even if a subscriber detaches in between.
            CustomBrowseLogItemsCompletedHandler handler = this.CustomBrowseLogItemsCompleted;
            if (handler != null)
            {
                // Result is read only on success; errors and cancellations are reported as an
                // empty list, so subscribers cannot tell them from a search with no matches.
                List<SysLogItem> items = (e.Error == null && !e.Cancelled) ? new List<SysLogItem>(e.Result) : new List<SysLogItem>();
                handler(this, items);
            }
        }

        public List<SysLogItem> BrowseSysLog(SysLogFilter filter)
        {
            SysLogItem[] syslogitems = m_proxy.BrowseLogItems(filter);
            return new List<SysLogItem>(syslogitems);
        }

        public void BrowseSysLogAsync(SysLogFilter filter)
        {
            // Returns at once; if nothing is subscribed, the completed result is dropped.
            m_proxy.CustomBrowseLogItemsAsync(filter);
        }
    }
}
