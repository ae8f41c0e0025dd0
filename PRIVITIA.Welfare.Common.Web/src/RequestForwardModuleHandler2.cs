/*
 * Forwards selected incoming ASP.NET requests to a backend service and ends the pipeline so that
 * nothing else answers them. Init hooks OnBeginRequest, which skips excluded requests, loads the
 * mapping configuration once per process, and picks the first mapping whose Identifier occurs in
 * the request URL. It builds the target URL from that mapping, or from the meta-service base for
 * providerws.asmx, and hands the request to a RequestDispatcher. The first constructor call probes
 * for three performance counters and stores the result in static state. Counter and PendingCounter
 * read that state and do nothing unless all three counters were found.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestForwardModuleHandler2
    {
        /// <summary>
        /// Category shared by the existence probe in the constructor and by both counter helper
        /// classes.
        /// </summary>
        public const string CategoryName = "WE.RequestForwardModule";
        private ConfigurationReader _reader;
        /// <summary>
        /// Static, so every handler instance shares it; it is only assigned while still null, so
        /// mapping changes made after the first load are not picked up.
        /// </summary>
        private static RequestForwardModuleConfig _mConfig;
        private readonly IHttpModuleHelper _mHelper;
        /// <summary>
        /// Starts as CheckExists so the first handler constructed runs the probe; after that it
        /// holds Exists or NotExist for the life of the process.
        /// </summary>
        private static CountersStateT _countersState = CountersStateT.CheckExists;
        private static readonly object Sync = new object();

        public enum CountersStateT
        {
            CheckExists,
            Exists,
            NotExist
        }

        public static CountersStateT CountersState
        {
            get => _countersState;
            set => _countersState = value;
        }

        public RequestForwardModuleHandler2(IHttpModuleHelper helper)
        {
            _mHelper = helper;

            // Double-checked locking: the unlocked test keeps later constructions cheap, and the
            // test repeated inside the lock lets only one thread run the probe.
            if (CountersState != CountersStateT.CheckExists)
                return;

            lock (Sync)
            {
                if (CountersState != CountersStateT.CheckExists)
                    return;
                // Set before probing so that if any CounterExists call throws, the swallowed
                // exception leaves counters disabled and the probe is not retried.
                CountersState = CountersStateT.NotExist;

                try
                {
                    // All three counters must exist; if any is missing, every Counter.Set and
                    // PendingCounter becomes a no-op.
                    if (PerformanceCounterCategory.CounterExists("PendingResponseRequests", CategoryName) &&
                        PerformanceCounterCategory.CounterExists("PendingStreamRequests", CategoryName) &&
                        PerformanceCounterCategory.CounterExists("CurrentConnections", CategoryName))
                        CountersState = CountersStateT.Exists;
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// OnBeginRequest only runs once this is called, so the handler forwards nothing before
        /// Init.
        /// </summary>
        public void Init(IHttpApplication application)
        {
            application.BeginRequest += OnBeginRequest;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            new SysLog("PRIVITIA.Welfare.Common.Web.RequestForwardModuleHandler", "")
                .ReportDebug(nameof(OnBeginRequest));
            var app = (HttpApplication) sender;

            // Returns early for a null application or the operational web service path; throws if
            // MetaServiceUri is absent from appSettings.
            if (IsRequestInValid(app))
                return;

            GetMappings();

            // With an empty mapping list even providerws.asmx requests are left to the normal
            // pipeline, because this return comes before the providerws test.
            if (_mConfig.Mappings.Count < 1)
                return;

            // find the first match if any, if found perform forwarding if not rely on handling provider service url
            var mapUrl = _mConfig.Mappings.Find(
                m => app.Request.Url.AbsoluteUri.IndexOf(m.Identifier, StringComparison.InvariantCultureIgnoreCase) != -1
            );

            // A request with no matching mapping whose raw URL contains providerws.asmx still goes
            // on; GetActualUrl then ignores the null mapping.
            if (mapUrl == null && app.Request.RawUrl.IndexOf("providerws.asmx",
                    StringComparison.InvariantCultureIgnoreCase) == -1)
                return;

            var actualUrl = GetActualUrl(app, mapUrl);

            // The using block disposes the dispatcher even when the wait throws.
            using (var dispatcher = new RequestDispatcher(app.Request, app.Response, actualUrl))
            {
                dispatcher.BeginDispatch();
                try
                {
                    // An ApplicationException from the wait is logged together with its Data
                    // entries, and then its inner exception is thrown in its place.
                    dispatcher.WaitAndEnsureSuccess(300000);
                }
                catch (ApplicationException ex)
                {
                    LogException(ex);
                    throw ex.InnerException;
                }
            }

            // Ends the request after a successful dispatch, so later pipeline stages and the page
            // handler do not write to the response.
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Copies each Data entry into the log as a named information item before reporting the
        /// error.
        /// </summary>
        private void LogException(ApplicationException exception)
        {
            var syslog = new SysLog("RequestForwardModule", GetDomainId());

            foreach (var key in exception.Data.Keys)
                syslog.AddInformation(key.ToString(), exception.Data[key].ToString());

            syslog.ReportError(exception.Message, exception);
        }

        /// <summary>
        /// The providerws.asmx test comes first, so it wins even when a mapping also matched.
        /// </summary>
        private string GetActualUrl(HttpApplication app, Mapping mapUrl)
        {
            string actualUrl;

            if (app.Request.RawUrl.IndexOf("providerws.asmx",
                    StringComparison.InvariantCultureIgnoreCase) != -1)
                //providerws has no mapping.
                actualUrl = ConfigurationManager.MetaServiceUri + "/providerws.asmx";
            else
                actualUrl = GetServiceUrl(mapUrl, app.Request.RawUrl);
            return actualUrl;
        }

        /// <summary>
        /// Uses the helper's SafeDomain when it has a value, otherwise the system domain id.
        /// </summary>
        private string GetDomainId()
        {
            return string.IsNullOrEmpty(_mHelper.SafeDomain)
                ? ConfigurationManager.SystemDomain.DomainId
                : _mHelper.SafeDomain;
        }

        /// <summary>
        /// The reader is created per handler instance, while the deserialized config is static and
        /// loaded once.
        /// </summary>
        private void GetMappings()
        {
            if (_reader == null)
            {
                _reader = ConfigurationManager.GetReader("*");
            }

            if (_mConfig == null)
            {
                var serializer = new ConfigurationSerializer2(ConfigurationManager.Instance,
                    ConfigurationManager.SystemDomainId);
                _mConfig = serializer.Deserialize<RequestForwardModuleConfig>("Flow.RequestForwardModule");
            }
        }

        /// <summary>
        /// A true result means "do not forward". The operational path must appear at the very start
        /// of Path: "/ws/v1/OperationalWS.asmx/Op" is skipped, but "/x/ws/v1/operationalws.asmx" is
        /// not.
        /// </summary>
        private bool IsRequestInValid(HttpApplication app)
        {
            if (app == null)
                return true;

            if (app.Request.Path.IndexOf("/ws/v1/operationalws.asmx", StringComparison.InvariantCultureIgnoreCase) == 0)
                return true;

            // Checks the raw appSettings entry, while GetActualUrl reads the base address through
            // the project ConfigurationManager.
            if (System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"] == null)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportError("MetaService Uri must be set");
                throw new Exception("MetaService Uri must be set");
            }

            return false;
        }

        private void ReturnError(Exception ex, HttpApplication app, string path, string errorMessage)
        {
            HttpWebResponse response = null;

            try
            {
                if (ex.GetType() == typeof(WebException))
                {
                    var exWeb = (WebException) ex;
                    response = (HttpWebResponse) exWeb.Response;
                    if (response == null)
                        throw exWeb; // respond with original exception
                    PrepareResponse(response, app);
                    errorMessage = string.Format("{0} returned WebException: {1}, Url: {2}, Status: {3}.", errorMessage,
                        exWeb.Message, path, exWeb.Status);
                }
                else
                {
                    errorMessage = string.Format("{0} returned Exception: {1}, Url: {2}", errorMessage, ex.Message, path);
                }

                new SysLog("RequestForwardModule", GetDomainId()).ReportError(errorMessage, ex);
            }
            finally
            {
                if (response != null)
                    CloseNoThrowOn1229(response);
            }

            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        private void CloseNoThrowOn1229(HttpWebResponse response)
        {
            try
            {
                response.Close();
            }
            catch (HttpListenerException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportDebug(nameof(CloseNoThrowOn1229), ex);
                // An ErrorCode 1229 listener exception can occur here; ignoring it is safe.
                if (ex.ErrorCode != 1229)
                    throw;
            }
            catch (InvalidOperationException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportDebug(
                    $"{nameof(CloseNoThrowOn1229)} InvalidOperationException ignored", ex);
                // failure on close is ok.
            }
        }

        private static void PrepareResponse(HttpWebResponse newResponse, HttpApplication app)
        {
            app.Response.ContentType = newResponse.ContentType;
            app.Response.ContentEncoding = Encoding.UTF8;

            var bytes = new byte[1048576];
            Stream inputStream;
            using (new PendingCounter("PendingStreamRequests"))
            {
                inputStream = newResponse.GetResponseStream();
            }

            using (inputStream)
            {
                bytes.Initialize();
                //Read block of bytes
                while (true)
                {
                    if (inputStream != null)
                    {
                        var length = inputStream.Read(bytes, 0, bytes.Length);
                        //See if the end has been reached
                        if (length == 0)
                            break;
                        //Write the data to the current output stream.
                        app.Response.OutputStream.Write(bytes, 0, length);
                    }
                }

                app.Response.OutputStream.Close();
            }
        }

        /// <summary>
        /// Replaces everything up to the end of the first case-insensitive Identifier match with
        /// the resolved base. Example: rawUrl "/app/Orders/list?id=1" and Identifier "/orders" give
        /// index 4 and path "/list?id=1", and the result is base + AppendToUri + "/list?id=1". If
        /// the Identifier is not in the raw URL, the whole raw URL is appended.
        /// </summary>
        private string GetServiceUrl(Mapping mapUrl, string rawUrl)
        {
            var startIndex = rawUrl.IndexOf(mapUrl.Identifier, StringComparison.InvariantCultureIgnoreCase);
            var path = startIndex == -1 ? rawUrl : rawUrl.Substring(startIndex + mapUrl.Identifier.Length);
            // RedirectUri is looked up through the reader rather than used as a literal address.
            var url = _reader.ReadUri(mapUrl.RedirectUri);
            return url + mapUrl.AppendToUri + path;
        }

        private HttpWebResponse GetResponse(HttpWebRequest newRequest, string url)
        {
            HttpWebResponse response = null;

            try
            {
                //counters
                Counter.Set("CurrentConnections", newRequest.ServicePoint.CurrentConnections);

                using (new PendingCounter("PendingResponseRequests"))
                {
                    response = (HttpWebResponse) newRequest.GetResponse();
                }
            }
            catch (WebException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId())
                    .ReportError(
                        string.Format("Response returned WebException: {0}, Url: {1}, Status: {2}", ex.Message, url,
                            ex.Status), ex);
                response = (HttpWebResponse) ex.Response;
                _mHelper.CurrentHttpContext.Response.StatusCode = response != null ? (int) response.StatusCode : 500;
            }
            catch (Exception ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportError(
                    string.Format("Response returned Exception: {0}, Url: {1}", ex.Message, url), ex);
                _mHelper.CurrentHttpContext.Response.StatusCode = 500;
            }

            return response;
        }

        private static HttpWebRequest PrepareRequest(HttpApplication app, string url)
        {
            var bytes = app.Request.BinaryRead(app.Request.TotalBytes);
            var newRequest = (HttpWebRequest) WebRequest.Create(url);
            newRequest.ContentLength = app.Request.ContentLength;
            newRequest.ContentType = app.Request.ContentType;
            newRequest.Method = app.Request.RequestType;
            newRequest.AllowAutoRedirect = false;
            newRequest.UseDefaultCredentials = true;
            newRequest.UserAgent = app.Request.UserAgent;
            newRequest.Referer = url;

            if (app.Request.AcceptTypes != null && app.Request.AcceptTypes.Length > 0)
                newRequest.MediaType = app.Request.AcceptTypes[0];
            Helper.CopyHeaders(app.Request.Headers, newRequest.Headers);

            if (HttpMethod.MethodWithBody(newRequest.Method))
                using (var stream = newRequest.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                    stream.Close();
                }

            return newRequest;
        }

        /// <summary>
        /// Adds one step that is already marked succeeded; no counter or configuration check runs
        /// here.
        /// </summary>
        public void PerformDiagnostics(DiagnosticsResult result)
        {
            var step = new DiagnosticStep("RequestForwardModule") {Description = "Checking existence", Succeeded = true};
            result.Steps.Add(step);
        }

        /// <summary>
        /// Writes an absolute value to the counter instance named after the IIS site, and does
        /// nothing unless the probe found all counters.
        /// </summary>
        internal class Counter
        {
            public static void Set(string counterName, int value)
            {
                if (CountersState != CountersStateT.Exists)
                    return;

                // A PerformanceCounter is created and disposed on every call.
                using (var counter = new PerformanceCounter())
                {
                    counter.CategoryName = CategoryName;
                    counter.CounterName = counterName;
                    counter.InstanceName = HostingEnvironment.ApplicationHost.GetSiteName();
                    counter.ReadOnly = false;
                    counter.RawValue = value;
                }
            }
        }

        /// <summary>
        /// Increments its counter on construction and decrements it on Dispose, so the value counts
        /// operations currently inside a using block.
        /// </summary>
        internal class PendingCounter : IDisposable
        {
            private readonly PerformanceCounter _counter;

            public PendingCounter(string counterName)
            {
                // When counters are disabled, _counter stays null and Dispose returns without
                // doing anything.
                if (CountersState != CountersStateT.Exists)
                    return;

                _counter = new PerformanceCounter
                {
                    CategoryName = CategoryName,
                    CounterName = counterName,
                    InstanceName = HostingEnvironment.ApplicationHost.GetSiteName(),
                    ReadOnly = false
                };
                _counter.Increment();
            }

            public void Dispose()
            {
                if (_counter == null)
                    return;

                _counter.Decrement();
                _counter.Close();
            }
        }
    }
}
