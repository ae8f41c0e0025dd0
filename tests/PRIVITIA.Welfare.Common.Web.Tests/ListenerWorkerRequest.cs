/*
 * Test host: hands one System.Net listener request to ASP.NET, the way a web server does, and
 * writes ASP.NET's status, headers and body back to the listener response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    /// <summary>
    /// Serves one request: ASP.NET reads it through the Get overrides, then calls SendStatus, the
    /// header methods and SendResponseFromMemory, and finally EndOfRequest, which writes everything
    /// out.
    /// </summary>
    internal class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext _context;
        /// <summary>
        /// Buffers the whole body so its length is known before writing; EndOfRequest sets
        /// Content-Length from it.
        /// </summary>
        private readonly MemoryStream _body = new MemoryStream();

        /// <summary>
        /// The base gets the path without its leading slash and the query without '?', e.g.
        /// /open/page.echo?x=1 gives open/page.echo and x=1; its writer is TextWriter.Null because
        /// the body goes to _body.
        /// </summary>
        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            _context = context;
        }

        // the whole path is the page (SimpleWorkerRequest would split what follows a missing folder off as path info)
        public override string GetUriPath() { return _context.Request.Url.AbsolutePath; }
        public override string GetFilePath() { return _context.Request.Url.AbsolutePath; }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetHttpVerbName() { return _context.Request.HttpMethod; }
        public override string GetRawUrl() { return _context.Request.RawUrl; }
        public override string GetRemoteAddress() { return _context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return _context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return _context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return _context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return _context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            // GetKnownRequestHeaderName turns ASP.NET's header index into its name, which the
            // listener's collection looks up.
            return _context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return _context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // ASP.NET reads known headers by index, so only names with no known index (result
            // below 0), such as X-PersonId, are returned here as name/value pairs.
            return _context.Request.Headers.AllKeys
                .Where(name => GetKnownRequestHeaderIndex(name) < 0)
                .Select(name => new[] { name, _context.Request.Headers[name] }).ToArray();
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _context.Response.StatusCode = statusCode;
            _context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Known headers go through the same method by name, so the skip list covers them too.
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // Skipped because EndOfRequest sets the length through ContentLength64 and the
            // listener handles framing and the connection itself.
            if (name == "Content-Length" || name == "Transfer-Encoding" || name == "Connection")
                return;
            _context.Response.Headers[name] = value;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            _body.Write(data, 0, length);
        }

        /// <summary>
        /// Nothing is sent early: the whole body stays in _body until EndOfRequest.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            // Length first, then the buffered body; Close ends the listener response.
            _context.Response.ContentLength64 = _body.Length;
            _context.Response.OutputStream.Write(_body.ToArray(), 0, (int)_body.Length);
            _context.Response.Close();
        }
    }
}
