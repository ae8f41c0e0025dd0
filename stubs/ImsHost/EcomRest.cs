// Stand-in for the proprietary IMS integration host's REST "ecom" reads, as 023's ServiceAgent builds them:
// IISHost/rest/ecom/{domain}/allM/{date}/{schools}/{inc|exl}/{units} (GET, the memberships as at the end of that day),
// .../updatedM/{from}/{to}/{schools}/{inc|exl}/{units} (GET, the memberships changed from one day to the other, both
// whole days) and .../all/{date}/{schools}/{inc|exl}/{units} (POST, the groups, memberships and members as at that day)
// from the in-memory ImsStore as XML, filtered by unit (group description). The units come from the path.
using System;
using System.Globalization;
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

        public static readonly XmlSerializer ObjectsSerializer = new XmlSerializer(typeof(Enterprise));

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
                // domain / kind / date (from [/ to]) / schools / inc|exl / units
                // the raw path, split before unescaping: Mono's Url is built from the unescaped path (an escaped '#' ends it)
                var path = context.Request.RawUrl;
                var parts = path.Substring(path.IndexOf(Path, StringComparison.Ordinal) + Path.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
                var kind = parts.Length > 1 ? parts[1] : null;
                var dates = kind == "updatedM" ? 2 : 1;
                if (!(kind == "allM" || kind == "updatedM" || kind == "all") || context.Request.HttpMethod != (kind == "all" ? "POST" : "GET")
                    || parts.Length != 5 + dates || !TryParseDay(parts[2], out var from) || !TryParseDay(parts[1 + dates], out var to))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }
                var include = parts[3 + dates] == "inc";
                var units = parts[4 + dates].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var end = ImsServices.EndOfDay(to);
                var body = new MemoryStream();
                var writer = new StreamWriter(body, new UTF8Encoding(false));
                if (kind == "all")
                    ObjectsSerializer.Serialize(writer, _store.GetObjects(include, units, end));
                else
                    MembershipsSerializer.Serialize(writer, _store.GetMemberships(include, units, kind == "allM" ? DateTime.MinValue : from, end));
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = body.Length;
                body.WriteTo(response.OutputStream);
            }
        }

        private static bool TryParseDay(string text, out DateTime day)
        {
            return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
