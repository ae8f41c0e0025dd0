/*
 * Serves one HTTP exchange on a free loopback port, so a test can point a client at BaseUrl and
 * then check what that client sent. The constructor picks the port, starts the listener and gives
 * the single request to a background task. That task stores the request in Request and writes back
 * the answer function's result as UTF-8 XML. Dispose waits for the task before it closes the
 * listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Meta.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 answering one request with what the given function makes of it
    /// (method, path and body); Request holds what was asked.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Task _serving;

        public string BaseUrl { get; }
        public string Request { get; private set; }

        public LocalServer(Func<string, string> answer)
        {
            // Binding port 0 lets the OS pick a free port; the probe is stopped at once so the
            // HttpListener can take that number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _serving = Task.Run(() =>
            {
                HttpListenerContext context = _listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Method, path and body are joined by single spaces, e.g. "POST /x.asmx
                // <soap:Envelope ...".
                Request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body;
                byte[] bytes = Encoding.UTF8.GetBytes(answer(Request));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
        }

        public void Dispose()
        {
            // Waits up to 10 seconds for the served exchange, so the answer is written before the
            // listener closes.
            _serving.Wait(10000);
            _listener.Close();
        }
    }
}
