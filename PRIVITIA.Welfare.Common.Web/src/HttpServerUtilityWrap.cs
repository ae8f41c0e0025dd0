/*
 * Adapts System.Web's HttpServerUtility to IHttpServerUtility, forwarding ClearError so the last
 * server error can be cleared through the interface.
 */
using System.Web;

namespace PRIVITIA.Welfare.Common.Web {
    public class HttpServerUtilityWrap : IHttpServerUtility {
        private HttpServerUtility m_utility;

        public HttpServerUtilityWrap(HttpServerUtility utility) {
            m_utility = utility;
        }

        public void ClearError() {
            m_utility.ClearError();
        }
    }
}
