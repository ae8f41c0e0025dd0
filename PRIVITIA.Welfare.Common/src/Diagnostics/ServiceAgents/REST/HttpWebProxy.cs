/*
 * Sends a prepared HttpWebRequest and returns its response as an HttpWebResponse; error statuses
 * surface as a WebException from GetResponse.
 */
using System.Net;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public class HttpWebProxy : IHttpWebProxy
    {
        public HttpWebResponse GetHttpWebResponse(HttpWebRequest request)
        {
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
