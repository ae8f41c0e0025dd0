/*
 * Writes one line per request to a daily log file in W3C extended style, using a single shared
 * instance. Open creates the file for the current UTC day, named u_ex plus the yyMMdd date, and
 * writes the header lines. LogEntry must follow Open or it throws. When the UTC date changes,
 * LogEntry reopens with the stored directory, append flag and software name. CreateEntry captures
 * request data into an Entry, and FormatEntry renders its eleven fields in the order of the
 * #Fields header.
 */
using PRIVITIA.Welfare.Common.Web.Helpers;

using System;
using System.Globalization;
using System.IO;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestLogger
    {
        private static RequestLogger _singleton;
        private StreamWriter _logWriter;
        private static DateTime _logDate;
        /// <summary>
        /// The directory, append flag and software name are kept so LogEntry can reopen for a new
        /// day without the caller passing them again.
        /// </summary>
        private static string _filePath;
        private static bool _append;
        private static string _software;
        private static readonly object _sync = new object();
        public static RequestLogger Instance => _singleton ?? (_singleton = new RequestLogger());

        public void Open(string filePath, bool append, string software)
        {
            // A second Open for the same directory is ignored while a writer is open, even if
            // append or software differ.
            if (_filePath == filePath && _logWriter != null)
            {
                return;
            }

            Close();

            var currentDate = DateTime.UtcNow;
            var fileName = $"u_ex{currentDate.ToString("yyMMdd")}.log";
            var path = Path.Combine(filePath,fileName);

            _logDate = currentDate.Date;
            _filePath = filePath;
            _append = append;
            _software = software;
            
            // AutoFlush pushes each line to disk as it is written, so nothing waits for Close.
            _logWriter = new StreamWriter(path, append) {AutoFlush = true};
            // The header lines are written on every open, including when appending to an existing
            // file.
            _logWriter.WriteLine("#Software: " + software);
            _logWriter.WriteLine("#Date: " + DateTime.UtcNow.Date.ToString("dd/MM/yyyy"));
            _logWriter.WriteLine("#Fields: date time s-ip cs-method cs-uri-stem s-port cs-bytes c-ip cs-version sc-status time-taken");
        }

        public void Close()
        {
            if (_logWriter == null)
                return;

            _logWriter.Close();
            _logWriter = null;
        }

        public static Entry CreateEntry(IHttpRequest request, int status)
        {
            return CreateEntry(new LoadBalancedRequestHelper(), request, status);
        }

        public static Entry CreateEntry(ILoadBalancedRequestHelper helper, IHttpRequest request, int status)
        {
            // Falls back to the default helper when null is passed, matching the single-argument
            // overload.
            helper = helper ?? new LoadBalancedRequestHelper();
            var remoteIp = helper.GetRemoteIp(request);
            // "-" marks a missing value in the log line, as it does for missing headers.
            string serverIp = "-", serverPort = "-";

            if (request.LocalEndPoint != null)
            {
                serverIp = request.LocalEndPoint.Address.ToString();
                serverPort = request.LocalEndPoint.Port.ToString();
            }

            // The signature timestamp defaults to an empty string rather than "-", which
            // FormatEntry treats as absent.
            return new Entry
            {
                ClientIp = string.IsNullOrEmpty(remoteIp) ? "-" : remoteIp,
                ContentLength = GetRequestHeader(request.Headers, "Content-Length", "-"),
                Created = request.Created,
                PrivitiaWsbChannelSignatureTimestamp = GetRequestHeader(request.Headers, "privitia_wsb_channelsignature_timestamp"),
                PrivitiaWsbProxyVersion = GetRequestHeader(request.Headers, "privitia_wsb_proxyversion", "-"),
                HttpMethod = request.HttpMethod,
                RawUrl = request.RawUrl,
                ServerIp = serverIp,
                ServerPort = serverPort,
                StatusCode = status
            };
        }

        public void LogRequest(IHttpRequest request, int status)
        {
            var entry = CreateEntry(request, status);
            LogEntry(entry);
        }

        public void LogEntry(Entry entry)
        {
            lock (_sync)
            {
                if (_logWriter == null)
                    throw new InvalidOperationException("Logger is not open");
                // Close sets the writer to null, which defeats Open's early return, so a new file
                // for the new date is created.
                if (DateTime.UtcNow.Date != _logDate)
                {
                    Close();
                    Open(_filePath, _append, _software);
                }
                _logWriter.WriteLine("{0}", FormatEntry(entry, DateTime.UtcNow));
            }
        }

        /// <summary>
        /// The date and time columns come from the channel signature header when it parses exactly
        /// as yyyyMMddHHmmss, and otherwise from utcNow. time-taken always uses utcNow minus
        /// Created, truncated to whole milliseconds: for 1500.7 ms elapsed it is 1500. The
        /// cs-version column carries the proxy version header.
        /// </summary>
        internal static string FormatEntry(Entry entry, DateTime utcNow)
        {
            const DateTimeStyles styles = DateTimeStyles.AdjustToUniversal;
            var format = "yyyyMMddHHmmss";
            var signatureTimestamp = entry.PrivitiaWsbChannelSignatureTimestamp;
            DateTime time;
            if (string.IsNullOrEmpty(signatureTimestamp) || !DateTime.TryParseExact(signatureTimestamp, format, DateTimeFormatInfo.InvariantInfo, styles, out time))
                time = utcNow;
            var timeTaken = (int) (utcNow - entry.Created).TotalMilliseconds;
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}",
                time.ToString("yyyy-MM-dd"),
                time.ToString("HH:mm:ss"),
                entry.ServerIp,
                entry.HttpMethod,
                entry.RawUrl,
                entry.ServerPort,
                entry.ContentLength,
                entry.ClientIp,
                entry.PrivitiaWsbProxyVersion,
                entry.StatusCode,
                timeTaken);
        }

        /// <summary>
        /// A header missing from the collection yields defaultValue, which is an empty string
        /// unless the caller supplies one.
        /// </summary>
        private static string GetRequestHeader(System.Collections.Specialized.NameValueCollection headers, string key, string defaultValue = "")
        {
            return headers[key] ?? defaultValue;
        }

        public class Entry
        {
            public string ClientIp { get; set; }
            public string ContentLength { get; set; }
            public DateTime Created { get; set; }
            public string PrivitiaWsbChannelSignatureTimestamp { get; set; }
            public string PrivitiaWsbProxyVersion { get; set; }
            public string HttpMethod { get; set; }
            public string RawUrl { get; set; }
            public string ServerIp { get; set; }
            public string ServerPort { get; set; }
            public int StatusCode { get; set; }
        }
    }
}
