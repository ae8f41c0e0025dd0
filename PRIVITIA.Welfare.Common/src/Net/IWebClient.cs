/*
 * Exposes WebClient-like credentials, encoding, headers and query string, and opens read or write
 * streams for a URI; a factory creates new clients.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace PRIVITIA.Welfare.Common.Net
{
    public interface IWebClient
    {
        ICredentials Credentials { get; set; }
        Encoding Encoding { get; set; }
        WebHeaderCollection Headers { get; set; }
        NameValueCollection QueryString { get; set; }
        WebHeaderCollection ResponseHeaders { get; }

        Stream OpenRead(Uri uri);
        /// <summary>
        /// Without a method argument, OpenWrite uses POST.
        /// </summary>
        Stream OpenWrite(Uri uri, string method = "POST");
    }

    public interface IWebClientFactory
    {
        IWebClient CreateWebClient();
    }
}
