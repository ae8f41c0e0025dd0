/*
 * Answers every request with the same status, content type and body on a free loopback port, and
 * keeps the most recent request's headers for assertions. The constructor starts the serving loop
 * on the thread pool. Dispose closes the listener, which makes the pending GetContextAsync throw
 * and ends the loop.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace WE.Api.Client.Tests
{
    /// <summary>An HttpListener on 127.0.0.1 that answers every request with one status and body, keeping the last request's headers.</summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly int _status;
        private readonly string _contentType;
        private readonly string _body;

        public TestServer(int status, string contentType, string body)
        {
            _status = status;
            _contentType = contentType;
            _body = body;
            // Binding a TcpListener to port 0 lets the system choose a free port, which is then
            // released and given to HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseUri.ToString());
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public Uri BaseUri { get; }
        public NameValueCollection LastHeaders { get; private set; }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Set before the answer is sent, so a test that has received its answer sees this
                // request's headers.
                LastHeaders = context.Request.Headers;
                var bytes = Encoding.UTF8.GetBytes(_body);
                context.Response.StatusCode = _status;
                context.Response.ContentType = _contentType;
                // The length is set before the body is written; an empty body gives 0.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
