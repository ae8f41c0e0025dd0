/*
 * A failed HttpWebRequestWrap call (see HttpWebRequestWrap.CreateHttpWebException): the
 * WebException's message, inner exception and status, and the server's error response wrapped as
 * IHttpWebResponse, or null when no response came.
 */
using System;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpWebException : Exception
    {
        public HttpWebException(string message, Exception innerException, WebExceptionStatus status, IHttpWebResponse response)
            : base(message, innerException)
        {
            Status = status;
            Response = response;
        }

        public WebExceptionStatus Status { get; private set; }

        public IHttpWebResponse Response { get; private set; }
    }
}
