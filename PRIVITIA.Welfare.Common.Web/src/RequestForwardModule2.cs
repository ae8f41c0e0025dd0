/*
 * An ASP.NET HTTP module that hands all of its work to one RequestForwardModuleHandler2, created
 * with a helper named after this module. Init wraps the HttpApplication in HttpApplicationWrap and
 * passes it on; Dispose and PerformDiagnostics forward directly.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Security;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestForwardModule2 : HttpModuleBase, IHttpModule, IHasDiagnostics
    {
        public void Dispose()
        {
            _handler.Dispose();
        }

        public void Init(HttpApplication httpApp)
        {
            var app = new HttpApplicationWrap(httpApp);
            _handler.Init(app);
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            _handler.PerformDiagnostics(result);
        }

        private readonly RequestForwardModuleHandler2 _handler = new RequestForwardModuleHandler2(new HttpModuleHelper(nameof(RequestForwardModule2)));
    }
}
