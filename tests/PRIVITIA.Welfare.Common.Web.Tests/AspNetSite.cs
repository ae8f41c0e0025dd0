/*
 * Test host: an ASP.NET application (System.Web.Hosting) in a temporary folder, with the given
 * Web.config, served to real HTTP requests on 127.0.0.1 by the part's own HttpListener. The
 * listener runs inside the application's AppDomain (SiteGateway) and hands each request to
 * HttpRuntime through ListenerWorkerRequest, so the registered IHttpModules run as under IIS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Hosting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    public sealed class AspNetSite : IDisposable
    {
        private readonly SiteGateway _gateway;

        /// <param name="meta">Settings under the meta configuration's Common node</param>
        public AspNetSite(string webConfig, string meta)
        {
            Folder = Path.Combine(Path.GetTempPath(), "h012site-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(Folder, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            Port = FreePort();
            WriteFile("Web.config", webConfig);
            // the meta configuration's Common node: the given settings, and SysLog into syslog.txt
            WriteFile("meta.xml", "<Meta><Common><Services><SysLog><SysLogServiceUri>" + new Uri(Path.Combine(Folder, "syslog.txt")) +
                "</SysLogServiceUri></SysLog></Services>" + meta + "</Common></Meta>");
            _gateway = (SiteGateway)ApplicationHost.CreateApplicationHost(typeof(SiteGateway), "/", Folder);
            _gateway.Start("http://127.0.0.1:" + Port + "/");
        }

        public string Folder { get; private set; }

        public int Port { get; private set; }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        public void WriteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(Folder, name), text.Replace("{folder}", Folder).Replace("{port}", Port.ToString()));
        }

        /// <summary>
        /// Sends a GET and gives the status code, the Location header and the body
        /// </summary>
        public Tuple<int, string, string> Get(string path, IDictionary<string, string> headers = null, string userAgent = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url(path));
            request.AllowAutoRedirect = false;
            request.UserAgent = userAgent;
            if (headers != null)
                foreach (var header in headers)
                    request.Headers[header.Key] = header.Value;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return Tuple.Create((int)response.StatusCode, response.Headers["Location"], reader.ReadToEnd());
        }

        public void Dispose()
        {
            _gateway.Stop();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application's AppDomain: listens with the part's HttpListener and runs
    /// every accepted request through HttpRuntime.
    /// </summary>
    public class SiteGateway : MarshalByRefObject, IContextHandler
    {
        private HttpListener _listener;

        public void Start(string prefix)
        {
            _listener = new HttpListener("AspNetSite");
            _listener.Add(prefix);
            _listener.Start(this, 4);
        }

        public void Completed(System.Net.HttpListenerContext context)
        {
            System.Web.HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
        }

        void IContextHandler.Stop()
        {
        }

        public void Stop()
        {
            _listener.Stop();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
