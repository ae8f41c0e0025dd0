/*
 * Obtains the HttpWebResponse for a prepared HttpWebRequest behind an interface.
 */
using System.Net;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface IHttpWebProxy
    {
        HttpWebResponse GetHttpWebResponse(HttpWebRequest request);
    }
}
