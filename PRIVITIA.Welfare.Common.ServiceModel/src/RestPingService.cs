/*
 * Checks that the identity-provider REST endpoint answers by POSTing an empty Ping request and
 * turning any non-OK reply into an exception. Ping builds the URI from the base address with
 * FromApplication in the query. GetResponseOrError returns HTTP error responses of every status
 * instead of throwing, so Ping's status checks see all codes, and a 400 with a Status and Message
 * body becomes that server exception.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    internal class RestPingService : RestServiceBase,
        IWcfClient<IPing>, IPing
    {
        private readonly Uri _baseAddress;

        public RestPingService(Uri baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        Uri GetRequestUri(string apiUrl)
        {
            return new Uri(_baseAddress, "REST/V1/IdentityProvider.aspx/" + apiUrl);
        }

        /// <summary>
        /// Unlike GetHttpResponse in the base class, this returns error responses of any status;
        /// only failures that produce no HTTP response, such as a refused connection, propagate as
        /// WebException.
        /// </summary>
        private static HttpWebResponse GetResponseOrError(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse) request.GetResponse();
            }
            catch (WebException ex)
            {
                var errorResponse = ex.Response as HttpWebResponse;
                if (errorResponse == null)
                    throw;
                return errorResponse;
            }
        }

        #endregion

        #region Implementation of IPing

        public void Ping()
        {
            var apiUrl = "Ping";
            var requestBuilder = new UriBuilder(GetRequestUri(apiUrl));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            // No domain is added; FromApplication is the only query parameter set here.
            requestBuilder.Query = parsedQuery.ToQueryString();

            var webRequest = (HttpWebRequest) WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";
            // No body is sent, so a zero length is declared instead of opening a request stream.
            webRequest.ContentLength = 0;            

            using (var response = GetResponseOrError(webRequest))
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                // For example, a 503 reply ends here as Ping failed 503.
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Ping failed " + (int)response.StatusCode);                
            }
        }

        #endregion

        #region Implementation of IWcfClient<IPing>

        IPing IWcfClient<IPing>.Channel
        {
            get { return this; }
        }

        #endregion      
    }
}
