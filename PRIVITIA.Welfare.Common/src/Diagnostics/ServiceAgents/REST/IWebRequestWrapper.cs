/*
 * Wraps an HttpWebRequest. Create builds a new wrapper for a URI and method, GetRequestStream
 * returns the body stream, and ApplyAuthentication takes its data from an IAuthDataFactory.
 */
using System.IO;
using System.Net;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface IWebRequestWrapper
    {
        string Method { get; }
        HttpWebRequest Request { get; }
        IWebRequestWrapper Create(System.Uri uri, string method);

        Stream GetRequestStream();

        void ApplyAuthentication(IAuthDataFactory authDataFactory);
    }
}
