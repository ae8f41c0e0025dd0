// Stand-in for the meta service's web services, as the project's clients call them:
// - SOAP (ASMX, document/literal wrapped, namespace http://PRIVITIA.Welfare.Common.MetaService/V1) at
//   <root>/WS/V1/ProviderWS.asmx and AdministrationWS.asmx, the operations of 001's ProviderWS and 007's
//   AdministrationWS proxies that the code calls; bodies are read and written with the XmlSerializer
//   mapping those proxies use (the request parameter "request", the result "<Operation>Result");
// - REST (JSON) at <root>/WS/V1/api/provider/<operation>, the reads of 001's ProviderWSRestProxy
//   (configuration-tiny, configuration-bulk, domains);
// - the value API of 007's ConfigurationValueRequest at <root>/api/Values/projection, api/schema/projection,
//   api/Values/inject and <root>/REST/<domain>/<culture>/<key parts> (GET reads, POST or PUT injects), in its
//   ConfigurationValueFormats: Xml (the XmlSerializer's array of 001's ConfigurationValue or MetaKey), Csv
//   ("key,value" lines, UTF-32 as ConfigurationValueResponse reads them), Text (the value lines of an exported
//   .meta file, AddSystemValue|state|culture|key|value in the system domain, else AddDomainValue) and
//   MetaScript (the same after the AddMetaKey lines of their keys); an injected script is read by 007's
//   CommandProcessor as its import reads it.
// A refused request answers with a SOAP fault (HTTP 500) or HTTP 400, which the clients raise as
// SoapException or WebException. Each answer is computed from the request and the MetaStore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Meta;
using Agents = PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;

namespace MetaService
{
    public class MetaServiceServer : IDisposable
    {
        public const string Namespace = "http://PRIVITIA.Welfare.Common.MetaService/V1";
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        const string RestPath = "/api/provider/";

        /// <summary>A request the service refuses; answered as a fault.</summary>
        public class RefusedException : Exception
        {
            public RefusedException(string message) : base(message) { }
        }

        class SoapOperation
        {
            public XmlSerializer Request;
            public XmlSerializer Response;
            public Func<object, object> Handle;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, SoapOperation> _soap = new Dictionary<string, SoapOperation>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Func<Stream, object>> _rest = new Dictionary<string, Func<Stream, object>>(StringComparer.OrdinalIgnoreCase);

        public MetaStore Store { get; }

        /// <summary>The root to give as MetaServiceUri (the clients add /WS/V1).</summary>
        public Uri MetaServiceUri { get; }

        public MetaServiceServer(int port, MetaStore store)
        {
            Store = store;
            MetaServiceUri = new Uri("http://127.0.0.1:" + port + "/PRIVITIA.Welfare.Common.MetaService");
            RegisterProvider();
            RegisterAdministration();
            RegisterRest();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        // ---- operations

        void RegisterProvider()
        {
            Soap<Agents.ListDomainsRequest, Agents.ListDomainsResponse>("ProviderWS", "ListDomains", r =>
                new Agents.ListDomainsResponse { Domains = Store.ListDomains().Select(ToInfo).ToArray() });
            Soap<Agents.ListDomainsRequest, Agents.ListDomainsResponse>("ProviderWS", "GetDomain", r =>
                new Agents.ListDomainsResponse { Domains = new[] { ToInfo(Store.ListDomains().FirstOrDefault(d => string.Equals(d.Id, r.Domain, StringComparison.OrdinalIgnoreCase)) ?? throw Unknown(r.Domain)) } });
            Soap<Agents.GetConfigurationRequest, Agents.GetConfigurationResponse>("ProviderWS", "GetConfiguration", r =>
                new Agents.GetConfigurationResponse { ConfigurationValues = Store.Read(Known(r.Domain), r.Key, r.UiCulture, true).ToArray() });
            Soap<Agents.GetConfigurationRequest, Agents.GetConfigurationResponse>("ProviderWS", "GetConfigurationValuesForKey", r =>
                new Agents.GetConfigurationResponse { ConfigurationValues = Store.Values(Known(r.Domain), r.Key, r.Culture).ToArray() });
            Soap<Agents.LoadChangeSetRequest, Agents.LoadChangeSetResponse>("ProviderWS", "ExportChangeSet", r =>
                new Agents.LoadChangeSetResponse { ConfigurationValues = Store.Values(Known(r.Domain)).ToArray() });
            Soap<Agents.SaveChangeSetRequest, Agents.SaveChangeSetResponse>("ProviderWS", "SaveChangeSet", r =>
                new Agents.SaveChangeSetResponse { ConfigurationValues = Store.SaveChangeSet(Known(r.Domain), r.ConfigurationValues) });
            Soap<Agents.UserConfigurationRequest, Agents.UserConfigurationResponse>("ProviderWS", "ReadUserConfiguration", r =>
                new Agents.UserConfigurationResponse { KeyValue = Store.ReadUserConfiguration(Known(r.Domain), r.Identity, r.ApplicationKey, r.Key) });
            Soap<Agents.UserConfigurationRequest, bool>("ProviderWS", "WriteUserConfiguration", r =>
            {
                Store.WriteUserConfiguration(Known(r.Domain), r.Identity, r.ApplicationKey, r.Key, r.KeyValue);
                return true;
            });
        }

        void RegisterAdministration()
        {
            Soap<CreateDomainRequest, StatusResponse>("AdministrationWS", "CreateDomain", r => Status(Store.CreateDomain(r)));
            Soap<DeleteDomainRequest, StatusResponse>("AdministrationWS", "DeleteDomain", r => Status(Store.DeleteDomain(r.DomainId)));
            Soap<RenameDomainRequest, StatusResponse>("AdministrationWS", "RenameDomain", r => Status(Store.RenameDomain(r)));
            Soap<RenameDomainIdRequest, StatusResponse>("AdministrationWS", "RenameDomainId", r => Status(Store.RenameDomainId(r.OldDomainId, r.NewDomainId)));
            Soap<SaveMetaKeyChangeSetRequest, SaveMetaKeyChangeSetResponse>("AdministrationWS", "SaveMetaKeyChangeSet", r =>
                new SaveMetaKeyChangeSetResponse { MetaKeys = Store.SaveMetaKeys(r.MetaKeys) });
            Soap<LoadMetaKeyChangeSetRequest, MetaKeyChangeSetResponse>("AdministrationWS", "LoadMetaKeyChangeSet", r =>
                new MetaKeyChangeSetResponse { MetaKeys = Store.LoadMetaKeys(r.ParentKey, r.Type, r.ShowGrandChildren) });
            Soap<UserConfigurationRequest, StatusResponse>("AdministrationWS", "RemoveUserConfiguration", r =>
                Status(new MetaServiceResult(MetaServiceResultCode.Success)
                {
                    Text = Store.RemoveUserConfiguration(Known(r.Domain), r.Identity, r.ApplicationKey, r.Key) + " user value(s) removed"
                }));
        }

        void RegisterRest()
        {
            Rest<GetConfigurationRequest>("configuration-tiny", r => Tiny(Store.Read(Known(r.Domain), r.Key, r.UiCulture, true)));
            Rest<GetConfigurationRequest>("configuration-values-tiny-for-key", r => Tiny(Store.Values(Known(r.Domain), r.Key, r.Culture)));
            Rest<GetConfigurationRequest>("configuration-bulk", r =>
            {
                string domain = Known(r.Domain);
                return new BulkResponse
                {
                    // every domain's own values below the key (the client falls back to the system domain itself)
                    Domains = Store.DomainsWithValues(r.Key)
                        .Where(d => domain == MetaStore.SystemDomainId || d == MetaStore.SystemDomainId || string.Equals(d, domain, StringComparison.OrdinalIgnoreCase))
                        .Select(d => new BulkDomain { Domain = d, ConfigurationValues = Tiny(Store.Read(d, r.Key, r.UiCulture, false)).ConfigurationValues })
                        .ToArray()
                };
            });
            Rest<ListDomainsRequest>("domains", r => new ListDomainsResponse
            {
                Domains = Store.ListDomains().Select(d => new ConfigurationDomainInfo { DomainId = d.Id, DomainName = d.Name, DomainDescription = d.Description, CssDomain = d.TssDomainId }).ToArray()
            });
        }

        string Known(string domainId)
        {
            if (!Store.IsDomain(domainId))
                throw Unknown(domainId);
            return domainId;
        }

        static RefusedException Unknown(string domainId)
        {
            return new RefusedException("Unknown domain '" + domainId + "'");
        }

        static Agents.ConfigurationDomainInfo ToInfo(MetaStore.Domain d)
        {
            return new Agents.ConfigurationDomainInfo { DomainId = d.Id, DomainName = d.Name, DomainDescription = d.Description, CSSDomain = d.TssDomainId };
        }

        static StatusResponse Status(MetaServiceResult result)
        {
            return new StatusResponse { MetaServiceResult = result };
        }

        // the JSON of the REST reads: types and states by name, as 001's REST surrogates read them
        [DataContract]
        class TinyValue
        {
            [DataMember] public string Key;
            [DataMember] public string Value;
            [DataMember] public string Type;
            [DataMember] public string State;
        }

        [DataContract]
        class TinyResponse
        {
            [DataMember] public TinyValue[] ConfigurationValues;
        }

        [DataContract]
        class BulkDomain
        {
            [DataMember] public string Domain;
            [DataMember] public TinyValue[] ConfigurationValues;
        }

        [DataContract]
        class BulkResponse
        {
            [DataMember] public BulkDomain[] Domains;
        }

        static TinyResponse Tiny(IEnumerable<Agents.ConfigurationValue> values)
        {
            return new TinyResponse
            {
                ConfigurationValues = values.Select(v => new TinyValue { Key = v.Key, Value = v.Value, Type = v.Type.ToString(), State = v.State.ToString() }).ToArray()
            };
        }

        // ---- 007's value API

        class ValueCall
        {
            public bool Schema, Inject, IncludeEmpty;
            public string Domain, Key, Culture;
            public ConfigurationValueFormat Format;
            public ValueFilter Filter;
        }

        static readonly string[] ValueRoutes = { "/api/Values/projection", "/api/schema/projection", "/api/Values/inject" };

        /// <summary>The call of the value API a request makes (null: none), as ConfigurationValueRequest's two url forms give it.</summary>
        static ValueCall ValueCallOf(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            var query = request.QueryString;
            int route = Array.FindIndex(ValueRoutes, r => path.EndsWith(r, StringComparison.OrdinalIgnoreCase));
            if (route >= 0)
                return new ValueCall
                {
                    Schema = route == 1, Inject = route == 2, Domain = query["domain"], Key = query[route == 2 ? "key" : "searchKey"], Culture = query["uiculture"],
                    Format = EnumOf(query["format"], ConfigurationValueFormat.Xml), Filter = EnumOf(query["filter"], ValueFilter.AllValues),
                    IncludeEmpty = query["includeEmptyValues"] != "false"
                };
            int rest = path.IndexOf("/REST/", StringComparison.OrdinalIgnoreCase);
            var parts = rest < 0 ? new string[0] : path.Substring(rest + "/REST/".Length).Split('/');
            if (parts.Length < 2)
                return null;
            var key = string.Join(".", parts.Skip(2)).Trim('.');
            return new ValueCall
            {
                Inject = request.HttpMethod != "GET", Domain = parts[0] == "System" ? MetaStore.SystemDomainId : parts[0], Culture = parts[1],
                Key = key.Length == 0 ? "*" : key + ".*", Format = EnumOf(query["format"], ConfigurationValueFormat.Xml),
                Filter = EnumOf(query["valuefilter"], ValueFilter.AllValues), IncludeEmpty = true
            };
        }

        void AnswerValues(ValueCall call, HttpListenerRequest request, HttpListenerResponse response)
        {
            string answer;
            try
            {
                if (!call.Schema)
                    Known(call.Domain);
                answer = call.Inject ? Inject(call, new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
                    : call.Schema ? Schema(call) : Projection(call);
            }
            catch (RefusedException e)
            {
                Write(response, HttpStatusCode.BadRequest, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.Message));
                return;
            }
            var encoding = call.Format == ConfigurationValueFormat.CSV ? Encoding.UTF32 : new UTF8Encoding(false);
            Write(response, HttpStatusCode.OK, (call.Format == ConfigurationValueFormat.Xml && !call.Inject ? "text/xml" : "text/plain") + "; charset=" + encoding.WebName,
                encoding.GetBytes(answer));
        }

        string Projection(ValueCall call)
        {
            var values = Store.Projection(call.Domain, call.Key, call.Culture, call.Filter).Where(v => call.IncludeEmpty || v.Value.Length > 0).ToList();
            if (call.Format == ConfigurationValueFormat.Xml)
                return Xml(values.ToArray());
            if (call.Format == ConfigurationValueFormat.CSV)
                return Lines(values.Select(v => v.Key + "," + v.Value));
            var verb = call.Domain == MetaStore.SystemDomainId ? "AddSystemValue" : "AddDomainValue";
            var keys = call.Format == ConfigurationValueFormat.MetaScript ? values.Select(v => Store.MetaKeyOf(v.Key)).Distinct() : Enumerable.Empty<MetaKey>();
            return Lines(keys.Select(ExportFile.MetaKeyLine).Concat(values.Select(v => string.Join("|", verb, v.State, v.Culture, v.Key, v.Value))));
        }

        string Schema(ValueCall call)
        {
            var key = call.Key ?? "*";
            var keys = Store.LoadMetaKeys(key == "*" ? null : key.EndsWith(".*") ? key.Substring(0, key.Length - 2) : key, ConfigurationValueType.Undefined, true);
            if (call.Format == ConfigurationValueFormat.Xml)
                return Xml(keys.ToArray());
            return Lines(keys.Select(k => call.Format == ConfigurationValueFormat.CSV ? k.Key + "," + k.Type : ExportFile.MetaKeyLine(k)));
        }

        /// <summary>
        /// Saves the values of a script (Text, MetaScript), of "key,value" or tab-separated lines (Csv: in the call's culture,
        /// Visible as the MetaService page's change scripts write them) or of a projection's XML; a line per meta key and
        /// value tells its result.
        /// </summary>
        string Inject(ValueCall call, string body)
        {
            var lines = new List<string>();
            if (call.Format == ConfigurationValueFormat.Xml || call.Format == ConfigurationValueFormat.CSV)
            {
                var values = call.Format == ConfigurationValueFormat.Xml
                    ? (Agents.ConfigurationValue[])new XmlSerializer(typeof(Agents.ConfigurationValue[])).Deserialize(new StringReader(body))
                    : body.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(new[] { ',', '\t' }, 2))
                        .Select(p => new Agents.ConfigurationValue { Key = p[0], Value = p.Length > 1 ? p[1] : string.Empty, Culture = call.Culture, State = V1.State.Visible }).ToArray();
                Save(call, call.Domain, values.Select(v => new StateListItem<Agents.ConfigurationValue> { Item = v, State = Agents.ItemState.New }), lines);
                return Lines(lines);
            }
            // the script's domain operations (CreateDomain, ...) go through 007's managers to the meta service ConfigurationManager names
            var script = new CommandProcessor(new ExecutionContext()).Parse(call.Domain, new StringReader(body));
            lines.AddRange(script.OperationResult.Select(r => r.Code + " | " + r.Text));
            lines.AddRange(Store.SaveMetaKeys(script.MetaChangeSet.RawList).Select(i => i.Result + " | " + i.Item.Key + " | " + i.ResultMessage));
            Save(call, MetaStore.SystemDomainId, script.SystemValueChangeSet.RawList, lines);
            Save(call, call.Domain, script.DomainValueChangeSet.RawList, lines);
            foreach (var current in script.CurrentDomainResults)
                Save(call, Known(current.Key), current.Value.ValueChangeSet.RawList, lines);
            return Lines(lines);
        }

        /// <summary>Saves values in a domain; a value outside the call's key is refused.</summary>
        void Save(ValueCall call, string domainId, IEnumerable<StateListItem<Agents.ConfigurationValue>> items, List<string> lines)
        {
            var inside = items.ToLookup(i => MetaStore.IsSearchMatch(call.Key, i.Item.Key));
            lines.AddRange(inside[false].Select(i => Agents.ItemResult.RuleViolation + " | " + i.Item.Key + " | Not below " + call.Key));
            lines.AddRange(Store.SaveChangeSet(domainId, inside[true].Select(i => new Agents.StateListItemOfConfigurationValue { Item = i.Item, State = i.State }))
                .Select(i => i.Result + " | " + i.Item.Key + " | " + i.ResultMessage));
        }

        static string Lines(IEnumerable<string> lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        static string Xml<T>(T[] items)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(typeof(T[])).Serialize(writer, items);
            return text.ToString();
        }

        static T EnumOf<T>(string text, T absent) where T : struct
        {
            return text == null ? absent : (T)Enum.Parse(typeof(T), text, true);
        }

        // ---- hosting

        void Soap<TRequest, TResponse>(string service, string operation, Func<TRequest, TResponse> handle)
        {
            var importer = new XmlReflectionImporter(Namespace);
            var request = importer.ImportMembersMapping(operation, Namespace,
                new[] { new XmlReflectionMember { MemberName = "request", MemberType = typeof(TRequest) } }, true);
            var response = importer.ImportMembersMapping(operation + "Response", Namespace,
                new[] { new XmlReflectionMember { MemberName = operation + "Result", MemberType = typeof(TResponse) } }, true);
            var serializers = XmlSerializer.FromMappings(new XmlMapping[] { request, response });
            _soap[service + "/" + operation] = new SoapOperation
            {
                Request = serializers[0],
                Response = serializers[1],
                Handle = r => handle((TRequest)r)
            };
        }

        void Rest<TRequest>(string operation, Func<TRequest, object> handle)
        {
            _rest[operation] = body => handle((TRequest)new DataContractJsonSerializer(typeof(TRequest)).ReadObject(body));
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is InvalidOperationException)
            {
                return;
            }
            using (var response = context.Response)
            {
                // one request a connection: Mono's client may reuse a connection that the listener has closed
                response.KeepAlive = false;
                try
                {
                    var path = context.Request.Url.AbsolutePath;
                    int rest = path.IndexOf(RestPath, StringComparison.OrdinalIgnoreCase);
                    var valueCall = ValueCallOf(context.Request);
                    // A GET to an .asmx address falls through to 405 Method Not Allowed here,
                    // unlike an ASMX service, which by default answers such a GET with its help
                    // page, or with its WSDL when ?wsdl is given.
                    if (valueCall != null)
                        AnswerValues(valueCall, context.Request, response);
                    else if (context.Request.HttpMethod != "POST")
                        response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                    else if (rest >= 0)
                        AnswerRest(path.Substring(rest + RestPath.Length), context.Request.InputStream, response);
                    else if (path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
                        AnswerSoap(Path.GetFileNameWithoutExtension(path), context.Request.InputStream, response);
                    else
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("MetaService stand-in: " + e);
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
            }
        }

        void AnswerRest(string operation, Stream body, HttpListenerResponse response)
        {
            Func<Stream, object> handle;
            if (!_rest.TryGetValue(operation, out handle))
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                return;
            }
            object answer;
            try
            {
                answer = handle(body);
            }
            catch (RefusedException e)
            {
                Write(response, HttpStatusCode.BadRequest, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.Message));
                return;
            }
            var json = new MemoryStream();
            new DataContractJsonSerializer(answer.GetType()).WriteObject(json, answer);
            Write(response, HttpStatusCode.OK, "application/json; charset=utf-8", json.ToArray());
        }

        void AnswerSoap(string service, Stream body, HttpListenerResponse response)
        {
            var reader = XmlReader.Create(body);
            // The operation is picked only by the name of the first element inside a SOAP 1.1
            // Body, and the SOAPAction header is ignored, whereas ASMX routes on SOAPAction by
            // default. A SOAP 1.2 envelope has no Body in this namespace, so ReadStartElement
            // throws and OnRequest answers an empty 500, unlike ASMX, which serves SOAP 1.2 as
            // well by default.
            reader.ReadToFollowing("Body", SoapNamespace);
            reader.ReadStartElement();
            reader.MoveToContent();
            SoapOperation operation;
            if (!_soap.TryGetValue(service + "/" + reader.LocalName, out operation))
            {
                Fault(response, "Operation " + reader.LocalName + " is not served by " + service);
                return;
            }
            object answer;
            try
            {
                answer = operation.Handle(((object[])operation.Request.Deserialize(reader))[0]);
            }
            catch (RefusedException e)
            {
                Fault(response, e.Message);
                return;
            }
            Write(response, HttpStatusCode.OK, "text/xml; charset=utf-8", Envelope(w => operation.Response.Serialize(w, new[] { answer })));
        }

        static void Fault(HttpListenerResponse response, string message)
        {
            Write(response, HttpStatusCode.InternalServerError, "text/xml; charset=utf-8", Envelope(w =>
            {
                w.WriteStartElement("soap", "Fault", SoapNamespace);
                w.WriteElementString("faultcode", "soap:Client");
                w.WriteElementString("faultstring", message);
                w.WriteEndElement();
            }));
        }

        static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return stream.ToArray();
        }

        static void Write(HttpListenerResponse response, HttpStatusCode status, string contentType, byte[] body)
        {
            response.StatusCode = (int)status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
