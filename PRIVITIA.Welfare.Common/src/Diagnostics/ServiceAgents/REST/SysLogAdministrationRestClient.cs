/*
 * Deletes system log items that match a filter on the log service and returns the number the
 * service reports back. The filter is POSTed as JSON through the base class's CreateBrowseRequest
 * and sent with the injected IHttpWebProxy. The reply is read as a bare JSON integer with default
 * serializer settings.
 */
using System;
using System.Runtime.Serialization.Json;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    /// <summary>
    /// Implementation of the wcf non-duplex client proxy
    /// </summary>
    internal class SysLogAdministrationRestClient : BaseAuthenticatedRestClient
    {
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private Uri _sysLogUri;
        private readonly IHttpWebProxy _webProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="SysLogAdministrationRestClient" /> class.
        /// </summary>
        public SysLogAdministrationRestClient(Uri sysLogUri, string authorizationContext = null, IExecutionContext executionContext = null)
            : this(sysLogUri, new AuthDataFactory(authorizationContext, executionContext), new HttpWebProxy())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SysLogAdministrationRestClient" /> class.
        /// </summary>
        public SysLogAdministrationRestClient(Uri sysLogUri, IAuthDataFactory authDataFactory, IHttpWebProxy webProxy, IWebRequestWrapper webRequestWrapper = null)
            : base(authDataFactory, webRequestWrapper)
        {
            _sysLogUri = sysLogUri;
            _webProxy = webProxy;
        }

        /// <summary>
        /// The returned count is whatever integer the service writes in its reply.
        /// </summary>
        public int Delete(SysLogFilter filter)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/syslog/administration/v1/delete", filter);

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(int));

                return (int)serializer.ReadObject(responseStream);
            }
        }
    }
}
