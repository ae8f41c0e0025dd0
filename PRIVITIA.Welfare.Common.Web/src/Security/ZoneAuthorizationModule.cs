/*
 * Plugs zone authorization into the ASP.NET pipeline by handing all the work to a handler that is
 * created once for each module instance. Init wraps the application and passes it on, and
 * diagnostics calls go straight to the same handler.
 */
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Security;
using System.Xml.Serialization;
using System.Web.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class ZoneAuthorizationModule : HttpModuleBase, IHttpModule, IHasDiagnostics
    {
        private readonly ZoneAuthorizationModuleHandler _handler;

        public ZoneAuthorizationModule()
        {
            _handler = new ZoneAuthorizationModuleHandler(new HttpModuleHelper("ZoneAuthorizationModule"));
        }

        /// <summary>
        /// The module holds no resources of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Called when the module receives the httpApp, normally only called on first request.
        /// </summary>
        /// <param name="httpApp"></param>
        public void Init(HttpApplication httpApp)
        {
            // The handler receives this wrapper, not the raw HttpApplication.
            var app = new HttpApplicationWrap(httpApp);

            _handler.Init(app);
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            _handler.PerformDiagnostics(result);
        }
    }
}
