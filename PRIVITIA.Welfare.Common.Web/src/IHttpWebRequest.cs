/*
 * Describes an outgoing HTTP request through members matching System.Net.HttpWebRequest, except
 * that responses come back as IHttpWebResponse. Code can send requests through an interface and
 * get the response through one as well.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpWebRequest
    {
        string Accept { get; set; }

        Uri Address { get; }

        bool AllowWriteStreamBuffering { get; set; }

        X509CertificateCollection ClientCertificates { get; set; }

        string Connection { get; set; }

        string ConnectionGroupName { get; set; }

        long ContentLength { get; set; }

        string ContentType { get; set; }

        string Expect { get; set; }

        WebHeaderCollection Headers { get; set; }

        bool KeepAlive { get; set; }

        string MediaType { get; set; }

        string Method { get; set; }

        Version ProtocolVersion { get; set; }

        int ReadWriteTimeout { get; set; }

        string Referer { get; set; }

        Uri RequestUri { get; }

        bool SendChunked { get; set; }

        int Timeout { get; set; }

        string TransferEncoding { get; set; }

        string UserAgent { get; set; }

        void Abort();

        /// <summary>
        /// Asynchronous calls come in Begin/End pairs: the IAsyncResult from BeginGetResponse is
        /// what EndGetResponse takes, and the same holds for the request stream.
        /// </summary>
        IAsyncResult BeginGetResponse(AsyncCallback callback, object state);

        IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state);
        
        Stream EndGetRequestStream(IAsyncResult asyncResult);

        /// <summary>
        /// Returns the interface response type rather than WebResponse.
        /// </summary>
        IHttpWebResponse EndGetResponse(IAsyncResult asyncResult);

        Stream GetRequestStream();

        IHttpWebResponse GetResponse();
    }
}
