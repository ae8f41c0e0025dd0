// Stand-in for the proprietary IMS integration host's REST "ecom" reads
// (IISHost/rest/ecom/{domain}/allM/{from}/{schools}/{inc|exl}/{units}, as 023's ServiceAgent builds them):
// the memberships of the in-memory ImsStore as XML, filtered by unit (group description).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace ImsHost
{
    public class EcomRest : IDisposable
    {
        public const string Path = "PRIVITIA.Welfare.CustomSolutions.Integration.IISHost/rest/ecom/";

        public static readonly XmlSerializer MembershipsSerializer = new XmlSerializer(typeof(MembershipDType[]), new XmlRootAttribute("Memberships"));

        private readonly HttpListener _listener = new HttpListener();
        private readonly ImsStore _store;

        public EcomRest(string url, ImsStore store)
        {
            _store = store;
            _listener.Prefixes.Add(url + Path);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }
            using (var response = context.Response)
            {
                // domain / kind / from / schools / inc|exl / units
                var path = context.Request.Url.AbsolutePath;
                var parts = Uri.UnescapeDataString(path.Substring(path.IndexOf(Path, StringComparison.Ordinal) + Path.Length)).Split('/');
                if (context.Request.HttpMethod != "GET" || parts.Length != 6 || parts[1] != "allM")
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }
                var units = parts[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var body = new MemoryStream();
                MembershipsSerializer.Serialize(new StreamWriter(body, new UTF8Encoding(false)), _store.GetMemberships(parts[4] == "inc", units));
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = body.Length;
                body.WriteTo(response.OutputStream);
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
