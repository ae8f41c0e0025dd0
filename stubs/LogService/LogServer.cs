// Stand-in for the log service's HTTP side, on http://127.0.0.1:<port>/ (an HttpListener):
// - the writers: api/syslog/v1/items (001 Diagnostics.Client.SysLogClient), SysLogWS.asmx WriteLogItems over SOAP
//   (001's SysLog dispatcher), api/auditlog/v1/items (RestAuditLogServiceClient), api/apilog/v1/items and
//   api/apilog/administration/v1/archive|delete|deletearchive (RestApiLogServiceClient);
// - the readers in 001 Diagnostics/ServiceAgents/REST: api/syslog/browse/v1|v2/..., api/syslog-legacy/browse/v1/...,
//   api/syslog/administration/v1/delete, api/auditlog/browse/v1/..., api/apilog/browse/v1/...;
// - the identity provider's REST/V1/IdentityProvider.aspx/createartifact/<identityKey>/<n>, which the readers'
//   AuthDataFactory calls (through the meta address mak://clyde) for the artifact they send as
//   "Authorization: Artifact <a>"; the authenticated readers' routes accept only artifacts issued here (else 401),
//   or, when it is given the identity provider's address (IdentityProvider), those that the identity provider
//   resolves (its REST ResolveArtifact), so that mak://clyde may name the identity provider itself.
// A filter or body that cannot be read answers 400 Bad Request, an unknown item 404 Not Found.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace LogService
{
    public class LogServer : IDisposable
    {
        private const string SysLogWsNamespace = "http://telrano.com/welfare/common/syslog/v1";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private readonly ConcurrentDictionary<string, string> _artifacts = new ConcurrentDictionary<string, string>();

        public LogStore Store { get; } = new LogStore();
        public string Url { get; }

        /// <summary>The identity provider's root address (http://host:port/), or null: artifacts are issued here.</summary>
        public string IdentityProvider { get; set; }

        public LogServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "LogService" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                Route(context.Request, response);
            }
            catch (BadFilterException ex)
            {
                Text(response, HttpStatusCode.BadRequest, ex.Message);
            }
            catch (SerializationException ex)
            {
                Text(response, HttpStatusCode.BadRequest, ex.Message);
            }
            catch (XmlException ex)
            {
                Text(response, HttpStatusCode.BadRequest, ex.Message);
            }
            catch (Exception ex)
            {
                Text(response, HttpStatusCode.InternalServerError, ex.Message);
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private void Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            var post = request.HttpMethod == "POST";

            if (post && path.EndsWith("/SysLogWS.asmx", StringComparison.OrdinalIgnoreCase))
            {
                WriteLogItemsSoap(request, response);
                return;
            }

            var idp = Regex.Match(path, @"/REST/V1/IdentityProvider\.aspx/createartifact/([^/]+)/(\d+)$", RegexOptions.IgnoreCase);
            if (post && idp.Success)
            {
                CreateArtifacts(Uri.UnescapeDataString(idp.Groups[1].Value), int.Parse(idp.Groups[2].Value), response);
                return;
            }

            var at = path.IndexOf("/api/", StringComparison.OrdinalIgnoreCase);
            var api = at < 0 ? string.Empty : path.Substring(at + 1).ToLowerInvariant();
            var query = request.QueryString;
            Match m;

            if (post && api == "api/syslog/v1/items")
            {
                Store.AddSysLog(Read<PostedSysLogItem[]>(request).Select(LogStore.FromPosted).ToList());
                response.StatusCode = (int)HttpStatusCode.NoContent;
            }
            else if ((m = Regex.Match(api, @"^api/syslog/browse/v[12]/(.+)$")).Success && Authenticated(request, response))
                SysLogBrowse(m.Groups[1].Value, post, request, response);
            else if ((m = Regex.Match(api, @"^api/syslog-legacy/browse/v1/(.+)$")).Success)
                SysLogBrowse(m.Groups[1].Value, post, request, response);
            else if (post && api == "api/syslog/administration/v1/delete" && Authenticated(request, response))
                Json(response, Store.DeleteSysLog(Read<SysLogFilter>(request)));
            else if (post && api == "api/auditlog/v1/items")
            {
                // the calling address (?callingIp=) is not part of an entry as the readers see it
                Store.AddAudit(Read<AuditLog[]>(request));
                response.StatusCode = (int)HttpStatusCode.NoContent;
            }
            else if (post && api == "api/auditlog/browse/v1/items" && Authenticated(request, response))
                Json(response, Store.BrowseAudit(Read<AuditFilter>(request), Int(query["offset"], "offset"), Int(query["count"], "count")));
            else if (post && api == "api/auditlog/browse/v1/itemcount" && Authenticated(request, response))
                Json(response, Store.CountAudit(Read<AuditFilter>(request)));
            else if (!post && api == "api/auditlog/browse/v1/filteroptions" && Authenticated(request, response))
                Json(response, Store.AuditOptions());
            else if (post && api == "api/apilog/v1/items")
            {
                Store.AddApiLog(Read<ApiLogEntryJson[]>(request));
                response.StatusCode = (int)HttpStatusCode.NoContent;
            }
            else if (post && (m = Regex.Match(api, @"^api/apilog/administration/v1/(archive|delete|deletearchive)$")).Success)
            {
                var olderThan = Date(query["olderThan"], "olderThan");
                var operation = m.Groups[1].Value;
                Json(response, operation == "archive" ? Store.ArchiveApiLog(olderThan) : Store.DeleteApiLog(olderThan, operation == "deletearchive"));
            }
            else if (post && api == "api/apilog/browse/v1/entries" && Authenticated(request, response))
                Json(response, Store.BrowseApiLog(Read<ApiLogFilterJson>(request), Bool(query["includeProperties"], "includeProperties"),
                    Int(query["offset"], "offset"), Int(query["count"], "count")));
            else if (post && api == "api/apilog/browse/v1/count" && Authenticated(request, response))
                Json(response, Store.CountApiLog(Read<ApiLogFilterJson>(request)));
            else if (!post && api == "api/apilog/browse/v1/entrybyid" && Authenticated(request, response))
            {
                var entry = Store.ApiLogEntryById(Int(query["id"], "id"));
                if (entry == null)
                    Text(response, HttpStatusCode.NotFound, "no API log entry " + query["id"]);
                else
                    Json(response, entry);
            }
            else if (!post && api == "api/apilog/browse/v1/filteroptions" && Authenticated(request, response))
                Json(response, Store.ApiLogOptions());
            else if (response.StatusCode != (int)HttpStatusCode.Unauthorized)
                Text(response, HttpStatusCode.NotFound, request.HttpMethod + " " + path + " is not served");
        }

        private void SysLogBrowse(string operation, bool post, HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            switch (operation + (post ? " POST" : " GET"))
            {
                case "logitems POST":
                    Json(response, Store.BrowseSysLog(Read<SysLogFilter>(request)));
                    break;
                case "logitems GET":
                    if (string.IsNullOrEmpty(query["correlationId"]))
                        throw new BadFilterException("correlationId is missing");
                    Json(response, Store.SysLogByCorrelationId(query["correlationId"]));
                    break;
                case "item-details GET":
                    var item = Store.SysLogItemById(Int(query["itemId"], "itemId"));
                    if (item == null)
                        Text(response, HttpStatusCode.NotFound, "no SysLog item " + query["itemId"]);
                    else
                        Json(response, new ItemDetails { Message = item.Message, Content = item.Content });
                    break;
                case "search-criterias GET":
                    var domainId = query["domainId"];
                    Json(response, new SearchCriterias
                    {
                        LogLevels = Store.SysLogValues(domainId, i => i.LogLevel.ToString()),
                        Hosts = Store.SysLogValues(domainId, i => i.HostName),
                        Sources = Store.SysLogValues(domainId, i => i.Source),
                        ApplicationKeys = Store.SysLogValues(domainId, i => i.ApplicationKey),
                    });
                    break;
                case "domains GET":
                    Json(response, Store.SysLogValues(null, i => i.Domain));
                    break;
                case "hosts GET":
                    Json(response, Store.SysLogValues(null, i => i.HostName));
                    break;
                case "sources GET":
                    Json(response, Store.SysLogValues(null, i => i.Source));
                    break;
                case "loglevels GET":
                    Json(response, Store.SysLogValues(null, i => i.LogLevel.ToString()));
                    break;
                default:
                    Text(response, HttpStatusCode.NotFound, operation + " is not served");
                    break;
            }
        }

        // ---------------- SysLogWS (SOAP 1.1, document/literal, wrapped)

        private void WriteLogItemsSoap(HttpListenerRequest request, HttpListenerResponse response)
        {
            var document = new XmlDocument();
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                document.LoadXml(reader.ReadToEnd());
            var ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            ns.AddNamespace("l", SysLogWsNamespace);
            var call = document.SelectSingleNode("/s:Envelope/s:Body/l:WriteLogItems", ns);
            if (call == null)
                throw new XmlException("not a WriteLogItems call");

            var items = new List<SysLogItem>();
            foreach (XmlElement e in call.SelectNodes("l:logItems/l:SysLogItem", ns))
            {
                Func<string, string> text = name => e[name, SysLogWsNamespace]?.InnerText;
                var context = new List<SysLogItemContext>();
                foreach (XmlElement c in e.SelectNodes("l:SysLogItemContext/l:SysLogItemContext", ns))
                    context.Add(new SysLogItemContext { Key = c["Key", SysLogWsNamespace]?.InnerText, Value = c["Value", SysLogWsNamespace]?.InnerText });
                items.Add(new SysLogItem
                {
                    Context = context,
                    Domain = text("Domain"),
                    SubDomain = text("SubDomain"),
                    LogTime = XmlConvert.ToDateTime(text("LogTime"), XmlDateTimeSerializationMode.RoundtripKind),
                    LogLevel = Parse<SysLogLevel>(text("LogLevel")),
                    Facility = Parse<SysLogFacility>(text("Facility")),
                    Source = text("Source"),
                    Message = text("Message"),
                    MessageCount = Math.Max(1, string.IsNullOrEmpty(text("MessageCount")) ? 1 : XmlConvert.ToInt32(text("MessageCount"))),
                    Content = text("Content"),
                    ContentType = text("ContentType"),
                    AssemblyName = text("AssemblyName"),
                    ActiveActor = text("ActiveActor"),
                    ActiveUser = text("ActiveUser"),
                    HostName = text("HostName"),
                    CorrelationId = text("CorrelationId"),
                });
            }
            Store.AddSysLog(items);

            var body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<WriteLogItemsResponse xmlns=\"" + SysLogWsNamespace + "\"><WriteLogItemsResult><Code>Success</Code><Text>" +
                SecurityElement.Escape(items.Count + " items kept") + "</Text></WriteLogItemsResult></WriteLogItemsResponse></soap:Body></soap:Envelope>";
            Send(response, HttpStatusCode.OK, "text/xml; charset=utf-8", body);
        }

        private static T Parse<T>(string name) where T : struct
        {
            T value;
            if (name == null || !Enum.TryParse(name, false, out value))
                throw new XmlException(typeof(T).Name + " '" + name + "'");
            return value;
        }

        // ---------------- artifacts

        private void CreateArtifacts(string identityKey, int count, HttpListenerResponse response)
        {
            var lines = new StringBuilder();
            for (var i = 1; i <= count; i++)
            {
                var artifact = Guid.NewGuid().ToString("N");
                _artifacts[artifact] = identityKey;
                lines.Append("Artifact_" + i + "=" + artifact + "\n");
            }
            Send(response, HttpStatusCode.OK, "text/plain; charset=utf-8", lines.ToString());
        }

        private bool Authenticated(HttpListenerRequest request, HttpListenerResponse response)
        {
            var header = request.Headers["Authorization"] ?? string.Empty;
            string identityKey;
            var artifact = header.StartsWith("Artifact ") ? header.Substring("Artifact ".Length).Trim() : null;
            if (artifact != null && (IdentityProvider == null ? _artifacts.TryGetValue(artifact, out identityKey) : Resolves(artifact)))
                return true;
            Text(response, HttpStatusCode.Unauthorized, "an artifact issued by this service is needed");
            return false;
        }

        private bool Resolves(string artifact)
        {
            var request = WebRequest.Create(IdentityProvider.TrimEnd('/') + "/REST/V1/IdentityProvider.aspx/ResolveArtifact/" + Uri.EscapeDataString(artifact));
            request.Method = "POST";
            request.ContentLength = 0;
            try
            {
                using (request.GetResponse())
                    return true;
            }
            catch (WebException e) when (e.Response != null)
            {
                e.Response.Dispose();
                return false;
            }
        }

        // ---------------- reading and writing

        private static DataContractJsonSerializer Serializer(Type type)
        {
            return new DataContractJsonSerializer(type, new DataContractJsonSerializerSettings { DateTimeFormat = new DateTimeFormat("o") });
        }

        private static T Read<T>(HttpListenerRequest request)
        {
            T value;
            try
            {
                value = (T)Serializer(typeof(T)).ReadObject(request.InputStream);
            }
            catch (Exception ex) when (!(ex is SerializationException))
            {
                // e.g. a date not in the round-trip ("o") form the clients write
                throw new BadFilterException((ex.InnerException ?? ex).Message);
            }
            if (value == null)
                throw new BadFilterException("the body is empty");
            return value;
        }

        private static void Json<T>(HttpListenerResponse response, T value)
        {
            using (var stream = new MemoryStream())
            {
                Serializer(typeof(T)).WriteObject(stream, value);
                Send(response, HttpStatusCode.OK, "application/json; charset=utf-8", Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        private static void Text(HttpListenerResponse response, HttpStatusCode status, string text)
        {
            Send(response, status, "text/plain; charset=utf-8", text);
        }

        private static void Send(HttpListenerResponse response, HttpStatusCode status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = (int)status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static int Int(string text, string name)
        {
            int value;
            if (!int.TryParse(text, out value) || value < 0)
                throw new BadFilterException(name + " '" + text + "'");
            return value;
        }

        private static bool Bool(string text, string name)
        {
            bool value;
            if (!bool.TryParse(text, out value))
                throw new BadFilterException(name + " '" + text + "'");
            return value;
        }

        private static DateTime Date(string text, string name)
        {
            DateTime value;
            if (!DateTime.TryParse(text, null, System.Globalization.DateTimeStyles.RoundtripKind, out value))
                throw new BadFilterException(name + " '" + text + "'");
            return value;
        }
    }
}
