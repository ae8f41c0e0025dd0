/*
 * Sends audit log records to the log service's REST API and acts as its own channel for the audit
 * contract. Log builds the target URL from a base address, either passed in or read from the
 * current domain's configuration under the same key as the API log client. It then appends the
 * items path and an optional callingIp query value and posts the records as a JSON array. A
 * response other than 200 or 204 causes an exception. No state changes after construction, so
 * Dispose has nothing to release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Log {
    // IAuditLog and AuditLog of this namespace hide the service contract's, so those are named in full.
    class RestAuditLogServiceClient : IWcfClient<Contracts.LogService.V1.IAuditLog>,
                                           Contracts.LogService.V1.IAuditLog {
        const string MetaAddressKey = "log_service";

        readonly IExecutionContext _context;
        readonly Uri _logServiceUri;

        Contracts.LogService.V1.IAuditLog IWcfClient<Contracts.LogService.V1.IAuditLog>.Channel => this;

        public RestAuditLogServiceClient(IExecutionContext context)
            : this(context, null) {
        }

        public RestAuditLogServiceClient(IExecutionContext context, Uri logServiceUri) {
            // A null context is replaced by a new ExecutionContext, which then supplies the domain
            // for the configuration lookup.
            _context = context ?? new ExecutionContext();
            _logServiceUri = logServiceUri;
        }

        public void Dispose() {
            // nothing to release
        }

        public void Log(IEnumerable<Contracts.LogService.V1.AuditLog> logs, string callingIp) {
            var uri = GetLogServiceUri("api/auditlog/v1/items", callingIp);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            Trace.WriteLine(string.Format("[{0}] {1}: {2}", GetType().Name, request.Method, uri));

            // No surrogate is used, unlike the API log client, so records are sent under their own
            // data contracts, with only DateTime values switched to the o round-trip format.
            var serializer = new DataContractJsonSerializer(typeof(IEnumerable<Contracts.LogService.V1.AuditLog>), new DataContractJsonSerializerSettings {
                DateTimeFormat = new DateTimeFormat("o"),
            });
            using (var stream = request.GetRequestStream()) {
                serializer.WriteObject(stream, logs);
            }
            using (var response = (HttpWebResponse)request.GetResponse()) {
                if (!(response.StatusCode.Equals(HttpStatusCode.OK) ||
                      response.StatusCode.Equals(HttpStatusCode.NoContent)))
                    throw new Exception(string.Format("Failed to log audit logs. Status code: {0}", response.StatusCode));
            }
        }

        /// <summary>
        /// callingIp is added only when it is non-empty, and it overwrites any callingIp already on
        /// the base URI. Base path joining follows the same one-slash rule, so /logs gives
        /// /logs/api/auditlog/v1/items.
        /// </summary>
        private Uri GetLogServiceUri(string apiPath, string callingIp = null) {
            var uriBuilder = new UriBuilder(GetLogServiceUri());
            uriBuilder.Path = uriBuilder.Path.EndsWith('/') ? uriBuilder.Path + apiPath : $"{uriBuilder.Path}/{apiPath}";

            if (string.IsNullOrEmpty(callingIp) == false) {
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                query["callingIp"] = callingIp;
                uriBuilder.Query = query.ToQueryString();
            }

            return uriBuilder.Uri;
        }

        private Uri GetLogServiceUri() {
            if (_logServiceUri != null)
                return _logServiceUri;

            ConfigurationManager.GetReader(_context.CurrentDomain).TryReadUri("mak://" + MetaAddressKey, out Uri logServiceUri);
            if (logServiceUri == null)
                throw new ApplicationException(
                    "The meta address key '" + MetaAddressKey + "' is missing or incorrect " +
                    "for domain '" + _context.CurrentDomain.DomainId + "'.");
            return logServiceUri;
        }
    }
}
