/*
 * Adapts the ASP.NET module contract to AuthorizationModuleHandler. Init wraps the application in
 * HttpApplicationWrap, and Dispose and diagnostics calls are forwarded to the same handler
 * instance.
 */
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class AuthorizationModule : HttpModuleBase, IHttpModule, IHasDiagnostics
    {
        #region Fields

        /// <summary>
        /// One handler exists per module instance; it is created with the module's name and
        /// released in Dispose.
        /// </summary>
        private readonly AuthorizationModuleHandler _handler = new AuthorizationModuleHandler(new HttpModuleHelper("AuthorizationModule"));

        #endregion

        #region IHttpModule Members

        public void Dispose()
        {
            _handler.Dispose();
        }

        public void Init(System.Web.HttpApplication httpApp)
        {
            HttpApplicationWrap httpApplication = new HttpApplicationWrap(httpApp);
            _handler.Init(httpApplication);
        }

        #endregion

        #region IHasDiagnostics Members

        /// <summary>
        /// Performs diagnostics on this and related services.
        /// </summary>
        /// <param name="result">Relevant information will be added to this object.</param>
        public void PerformDiagnostics(DiagnosticsResult result)
        {
            _handler.PerformDiagnostics(result);
        }

        #endregion
    }
}
