/*
 * Forwards matching ASP.NET requests synchronously to another service and writes that service's
 * reply as the response. On each BeginRequest it skips excluded paths, loads the mapping list
 * once, and picks either the first mapping whose Identifier appears in the URL or the
 * MetaServiceUri target for providerws.asmx; other requests pass through untouched. PrepareRequest
 * copies headers and body into an HttpWebRequest, GetResponse sends it, and PrepareResponse
 * streams the reply back before the request is completed. Failures go to ReturnError. Performance
 * counters, checked for existence once per AppDomain, track connections and pending calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;
using SysLog = PRIVITIA.Welfare.Common.Diagnostics.SysLog;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestForwardModuleHandler
    {
        public const string CategoryName = "WE.RequestForwardModule";

        /// <summary>
        /// Writes an absolute value to a counter instance named after the hosting site. Does
        /// nothing unless the counters were found.
        /// </summary>
        internal class Counter
        {
            public static void Set(string counterName, int value)
            {
                if (CountersState != CountersStateT.Exists)
                    return;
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
        /// Raises a counter on creation and lowers it on Dispose, so a using block counts
        /// operations in flight. When the counters are absent it does nothing.
        /// </summary>
        internal class PendingCounter : IDisposable
        {
            private readonly PerformanceCounter _counter;

            public PendingCounter(string counterName)
            {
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

        /// <summary>
        /// CheckExists means the existence check has not run yet.
        /// </summary>
        public enum CountersStateT
        {
            CheckExists = 0,
            Exists,
            NotExist,
        }

        /// <summary>
        /// Static, so the result of the check is shared by all handlers in the AppDomain.
        /// </summary>
        private static CountersStateT _countersState = CountersStateT.CheckExists;
        public static CountersStateT CountersState
        {
            get
            {
                return _countersState;
            }
            set
            {
                _countersState = value;
            }
        }

        private PRIVITIA.Welfare.Common.Configuration.ConfigurationReader _reader;
        /// <summary>
        /// Static and assigned only by GetMappings, so once loaded the mappings are not reloaded by
        /// this class.
        /// </summary>
        private static RequestForwardModuleConfig _mConfig;
        private readonly IHttpModuleHelper _mHelper;
        private static readonly Object Sync = new Object();

        /// <summary>
        /// Checks, once per AppDomain and with double-checked locking, that all three counters
        /// exist in the category.
        /// </summary>
        public RequestForwardModuleHandler(IHttpModuleHelper helper)
        {
            _mHelper = helper;
            if (CountersState != CountersStateT.CheckExists)
                return;
            lock (Sync)
            {
                if (CountersState != CountersStateT.CheckExists)
                    return;

                // Set before the check, so a failing check leaves the counters disabled and is not
                // retried.
                CountersState = CountersStateT.NotExist;
                try
                {
                    if (PerformanceCounterCategory.CounterExists("PendingResponseRequests", CategoryName) &&
                        PerformanceCounterCategory.CounterExists("PendingStreamRequests", CategoryName) &&
                        PerformanceCounterCategory.CounterExists("CurrentConnections", CategoryName))
                        CountersState = CountersStateT.Exists;
                }
                catch (Exception ex)
                {
                    new SysLog("RequestForwardModule", GetDomainId()).ReportWarning("Failed to check PerformanceCounter exists.", ex);
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only BeginRequest is hooked, so forwarding happens before the normal handler runs.
        /// </summary>
        public void Init(IHttpApplication application)
        {
            application.BeginRequest += OnBeginRequest;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            new SysLog("PRIVITIA.Welfare.Common.Web.RequestForwardModuleHandler", "").
                ReportDebug("OnBeginRequest");
            var app = (HttpApplication)sender;
            // Excluded paths pass through untouched. A missing MetaServiceUri throws from this
            // call instead.
            if (IsRequestInValid(app))
                return;

            GetMappings();
            if (_mConfig.Mappings.Count < 1)
                return;
            
            // The first match wins. Identifier is searched for case-insensitively in the absolute
            // URL.
            var redirectMapping = _mConfig.Mappings.Find(m => (app.Request.Url.AbsoluteUri.IndexOf(m.Identifier, StringComparison.InvariantCultureIgnoreCase) != -1));
            // providerws.asmx requests are forwarded even when no mapping matches.
            if (redirectMapping == null && ((app.Request.RawUrl.IndexOf("providerws.asmx", StringComparison.InvariantCultureIgnoreCase) == -1))) return;

            var rawUrl = GetActualUrl(app, redirectMapping);

            HttpWebRequest newRequest;
            try
            {
                // PrepareRequest also sends the body, so network errors can surface here.
                newRequest = PrepareRequest(app, rawUrl);

            }
            catch (Exception ex)
            {
                ReturnError(ex, app, rawUrl, "Preparing Request");
                return;
            }

            if (newRequest != null)
            {
                HttpWebResponse newResponse = null;
                try
                {
                    newResponse = GetResponse(newRequest, rawUrl);
                    // A WebException that carries an error reply is handled inside GetResponse, so
                    // its body is still relayed here.
                    PrepareResponse(newResponse, app);
                }
                catch (Exception ex)
                {
                    ReturnError(ex, app, rawUrl, "Preparing Response");
                    return;
                }
                finally
                {
                    if (newResponse != null)
                        CloseNoThrowOn1229(newResponse);
                }
            }

            var context = HttpContext.Current;
            // Ends the pipeline so the local handler does not run after the forwarded reply has
            // been written.
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// providerws.asmx takes precedence over any mapping and is sent to MetaServiceUri followed
        /// by /providerws.asmx.
        /// </summary>
        private string GetActualUrl(HttpApplication app, Mapping mapUrl)
        {
            string actualUrl;
            if (app.Request.RawUrl.IndexOf("providerws.asmx", StringComparison.InvariantCultureIgnoreCase) != -1)
                actualUrl = Configuration.ConfigurationManager.MetaServiceUri + "/providerws.asmx";
            else
                actualUrl = GetServiceUrl(mapUrl, app.Request.RawUrl);
            return actualUrl;
        }

        /// <summary>
        /// Domain used for log entries: the helper's SafeDomain, or the system domain when that is
        /// empty.
        /// </summary>
        private string GetDomainId()
        {
            if (string.IsNullOrEmpty(_mHelper.SafeDomain))
            {
                return Configuration.ConfigurationManager.SystemDomain.DomainId;
            }
            return _mHelper.SafeDomain;
        }


        /// <summary>
        /// Loads the reader and the mappings lazily on the first request that gets this far.
        /// </summary>
        private void GetMappings()
        {
            if (_reader == null)
                _reader = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.GetReader("*");
            if (_mConfig == null)
                _mConfig =
                    new Configuration.ConfigurationSerializer2(Configuration.ConfigurationManager.Instance, Configuration.ConfigurationManager.SystemDomainId).
                        Deserialize<RequestForwardModuleConfig>("Flow.RequestForwardModule");
        }

        /// <summary>
        /// Returns true only for a null application or a path starting with
        /// /ws/v1/operationalws.asmx. The IndexOf == 0 comparison makes this a case-insensitive
        /// prefix test.
        /// </summary>
        private bool IsRequestInValid(HttpApplication app)
        {
            if (app == null)
                return true;
            if (app.Request.Path.IndexOf("/ws/v1/operationalws.asmx", StringComparison.InvariantCultureIgnoreCase) == 0)
                return true;
            // MetaServiceUri is required even for mapped requests, so without it every request
            // that reaches this point fails.
            if (System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"] == null)
            {
                new SysLog("RequestForwardModule", GetDomainId()).
                    ReportError("MetaService Uri must be set");
                throw new Exception("MetaService Uri must be set");
            }
            return false;
        }

        /// <summary>
        /// Writes an error reply, logs it and ends the request. An upstream WebException with a
        /// reply has its content type and body relayed; any other exception gives status 500.
        /// </summary>
        private void ReturnError(Exception ex, HttpApplication app, string path, string errorMessage)
        {
            HttpWebResponse response = null;
            try
            {
                if (ex.GetType() == typeof(WebException))
                {
                    var wex = (WebException)ex;
                    response = (HttpWebResponse)wex.Response;
                    // With no reply to relay, the exception leaves ReturnError and the finally
                    // block has nothing to close.
                    if (response == null)
                        throw wex;
                    PrepareResponse(response, app);
                    errorMessage = string.Format("{0} returned WebException: {1}, Url: {2}, Status: {3}.", errorMessage,
                            wex.Message, path, wex.Status);
                }
                else
                {
                    errorMessage = string.Format("{0} returned Exception: {1}, Url: {2}", errorMessage, ex.Message, path);
                    app.Response.StatusCode = 500;
                }
                
                new SysLog("RequestForwardModule", GetDomainId()).
                    ReportError(errorMessage, ex);
            }
            finally
            {
                if (response != null)
                    CloseNoThrowOn1229(response);
            }
            var context = HttpContext.Current;
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Closes a response. InvalidOperationException, and HttpListenerException with code
        /// 0x04C5, are logged at debug level and ignored; other HttpListenerException codes are
        /// rethrown.
        /// </summary>
        private void CloseNoThrowOn1229(HttpWebResponse response)
        {
            try
            {
                response.Close();
            }
            catch (HttpListenerException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportDebug("CloseNoThrowOn1229", ex);
                if (ex.ErrorCode != 0x04C5)
                    throw;
            }
            catch (InvalidOperationException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).ReportDebug("CloseNoThrowOn1229 InvalidOperationException ignored", ex);
            }
        }

        /// <summary>
        /// Copies the content type and the body, in chunks of up to 1 MiB, into the ASP.NET
        /// response, then closes its output stream. The status is set elsewhere.
        /// </summary>
        private static void PrepareResponse(HttpWebResponse newResponse, HttpApplication app)
        {
            app.Response.ContentType = newResponse.ContentType;
            app.Response.ContentEncoding = Encoding.UTF8;
            var data = new byte[1024 * 1024];
            Stream responseStream;
            // The pending counter spans only the call that opens the stream, not the copy.
            using (new PendingCounter("PendingStreamRequests"))
            {
                responseStream = newResponse.GetResponseStream();
            }
            using (responseStream)
            {
                data.Initialize();

                while (true)
                {
                    if (responseStream != null)
                    {
                        var countBytes = responseStream.Read(data, 0, 1024 * 1024);
                        if (countBytes == 0)
                            break;
                        app.Response.OutputStream.Write(data, 0, countBytes);
                    }
                }
                app.Response.OutputStream.Close();
            }
        }

        /// <summary>
        /// Keeps the part of rawUrl after the first Identifier match. Example: Identifier "/svc/",
        /// rawUrl "/app/svc/items?id=1" and AppendToUri "/api/" give a match at index 4 and a tail
        /// from index 9, "items?id=1". The result is the value read for RedirectUri followed by
        /// "/api/items?id=1". With no match in rawUrl, the whole rawUrl is appended.
        /// </summary>
        private string GetServiceUrl(Mapping mapUrl, string rawUrl)
        {
            var indexOf = rawUrl.IndexOf(mapUrl.Identifier, StringComparison.InvariantCultureIgnoreCase);
            var substring = indexOf == -1 ? rawUrl : rawUrl.Substring(indexOf + mapUrl.Identifier.Length);
            return (_reader.ReadString(mapUrl.RedirectUri) + mapUrl.AppendToUri + substring);
        }

        /// <summary>
        /// Sends the request synchronously. An error reply arrives as a WebException; its response
        /// is returned after its status is copied, so the body is still relayed. Without a reply
        /// the WebException is rethrown. Any other exception sets status 500 and returns null.
        /// </summary>
        private HttpWebResponse GetResponse(HttpWebRequest newRequest, string url)
        {
            HttpWebResponse newResponse = null;
            try
            {
                // Records the service point's connection count before the call.
                Counter.Set("CurrentConnections", newRequest.ServicePoint.CurrentConnections);
                using (new PendingCounter("PendingResponseRequests"))
                {
                    newResponse = (HttpWebResponse)newRequest.GetResponse();
                }
            }
            catch (WebException ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).
                    ReportError($"Response returned WebException: {ex.Message}, Url: {url}, Status: {ex.Status}", ex);
                
                newResponse = (HttpWebResponse)ex.Response;
                if (newResponse == null)
                    throw;
                _mHelper.CurrentHttpContext.Response.StatusCode = (int)newResponse.StatusCode;
            }
            catch (Exception ex)
            {
                new SysLog("RequestForwardModule", GetDomainId()).
                    ReportError($"Response returned Exception: {ex.Message}, Url: {url}", ex);
                _mHelper.CurrentHttpContext.Response.StatusCode = 500;
            }

            return newResponse;
        }

        /// <summary>
        /// Reads the whole incoming body into memory first, then builds the upstream request with
        /// the same method, headers and content length, with redirects disabled.
        /// </summary>
        private static HttpWebRequest PrepareRequest(HttpApplication app, string url)
        {
            var buffer = app.Request.BinaryRead(app.Request.TotalBytes);
            var result = (HttpWebRequest)WebRequest.Create(url);
            result.ContentLength = app.Request.ContentLength;
            result.ContentType = app.Request.ContentType;
            result.Method = app.Request.RequestType;
            result.AllowAutoRedirect = false;
            result.UseDefaultCredentials = true;
            result.UserAgent = app.Request.UserAgent;
            // Referer is set to the target URL itself.
            result.Referer = url;
            if (app.Request.AcceptTypes != null && app.Request.AcceptTypes.Length > 0)
                result.MediaType = app.Request.AcceptTypes[0];

            Helper.CopyHeaders(app.Request.Headers, result.Headers);

            // The body is written only for methods that HttpMethod.MethodWithBody accepts. Writing
            // it here sends the request body before GetResponse is called.
            if (HttpMethod.MethodWithBody(result.Method))
            {
                using (var requestStream = result.GetRequestStream())
                {
                    requestStream.Write(buffer, 0, buffer.Length);
                    requestStream.Flush();
                    requestStream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one step that reports success without testing anything.
        /// </summary>
        public void PerformDiagnostics(Diagnostics.DiagnosticsResult result)
        {
            var step = new Diagnostics.DiagnosticStep("RequestForwardModule") {Description = "Checking existence", Succeeded = true};
            result.Steps.Add(step);
        }
    }
}
