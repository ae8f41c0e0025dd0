/*
 * Redirects requests that come from blocked browsers. RequestFiltersModule is the ASP.NET module
 * that wraps the HttpApplication and hands it to RequestFiltersModuleHandler, which subscribes to
 * BeginRequest. On each request the handler reloads the filter configuration and parses the
 * request's user agent with UAParser. It redirects to the configured URL when any block entry
 * matches.
 */
using System;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Security;

namespace PRIVITIA.Welfare.Common.Web.RequestFilters
{
    public class RequestFiltersModule : HttpModuleBase, IHttpModule
    {
        /// <summary>
        /// Helper named after the module; its Domain selects where the filter settings are read
        /// from.
        /// </summary>
        private readonly RequestFiltersModuleHandler _handler =
            new RequestFiltersModuleHandler(new HttpModuleHelper("RequestFiltersModule"));

        public void Init(HttpApplication context)
        {
            var application = new HttpApplicationWrap(context);
            _handler.Init(application);
        }

        public void Dispose()
        {
            _handler.Dispose();
        }
    }

    public class RequestFiltersModuleHandler
    {
        private RequestFiltersConfiguration _configuration;
        private readonly IHttpModuleHelper _moduleHelper;

        public RequestFiltersModuleHandler(IHttpModuleHelper helper)
        {
            _moduleHelper = helper;
        }

        public void Dispose()
        {
        }

        public void Init(IHttpApplication application)
        {
            application.BeginRequest += OnBeginRequest;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            new SysLog("PRIVITIA.Welfare.Common.Web.RequestFiltersModuleHandler", "").ReportDebug("OnBeginRequest");

            // Reloaded on every request. If the configuration manager is not initialized yet, the
            // value from an earlier request, or null, is kept in the shared field.
            GetRequestFiltersConfiguration();

            var currentUserAgent = new BlockedUserAgent(UAParser.Parser.GetDefault()
                .ParseUserAgent(HttpContext.Current.Request.UserAgent));

            // Without configuration, no filtering is done.
            if (!_configuration.IsNotNull())
                return;

            // A match with no redirect URL lets the request through.
            if (currentUserAgent.ShouldBeBlockedBy(_configuration.BlockedUserAgentList) &&
                !_configuration.RedirectUrl.IsNullOrEmpty())
            {
                ((HttpApplication)sender).Context.Response.Redirect(_configuration.RedirectUrl);
            }
        }

        private void GetRequestFiltersConfiguration()
        {
            try
            {
                if (!ConfigurationManager.IsInitialized)
                    return;

                var serializer = new ConfigurationSerializer2(ConfigurationManager.Instance, _moduleHelper.Domain);
                _configuration = serializer.Deserialize<RequestFiltersConfiguration>("Common.Web.RequestFilters");
            }
            catch (Exception)
            {
                // The failure is logged and rethrown, so it propagates out of the BeginRequest
                // handler.
                new SysLog(GetType().Name, "").ReportError("Exception in GetRequestFiltersConfiguration");
                throw;
            }
        }
    }
}
