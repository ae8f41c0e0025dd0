/*
 * Builds audit entries from the execution context's principal, domain and calling-IP property,
 * plus the key/value information gathered since the last entry, and sends each entry on its own to
 * the log service. AddInformation calls append to a list on the instance, and Log moves that list
 * into the next entry and empties it, so information goes with exactly one entry. A new client is
 * created from the factory for every Log call and disposed right after the send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Log
{
    /// <summary>
    /// Writes audit entries for the domain and user of an execution context to the log service.
    /// The added information goes with the next entry and is cleared after it.
    /// </summary>
    public class AuditLog : IAuditLog
    {
        private readonly IExecutionContext _context;
        private readonly IWcfClientFactory<Contracts.LogService.V1.IAuditLog> _clientFactory;
        private readonly List<KeyValuePair<string, string>> _information = new List<KeyValuePair<string, string>>();

        public AuditLog(IExecutionContext context)
            : this(context, new RestAuditLogServiceClientFactory())
        {
        }

        internal AuditLog(IExecutionContext context, IWcfClientFactory<Contracts.LogService.V1.IAuditLog> clientFactory)
        {
            // A null context is replaced by a new default ExecutionContext, so Log still has a
            // context to read the domain and principal from.
            _context = context ?? new ExecutionContext();
            _clientFactory = clientFactory;
        }

        public void AddInformation(string key, string value)
        {
            _information.Add(new KeyValuePair<string, string>(key, value));
        }

        public void AddInformation(IEnumerable<KeyValuePair<string, string>> keyValuePairs)
        {
            _information.AddRange(keyValuePairs);
        }

        public void Log(AuditStatus status, string category, string method)
        {
            var principal = _context.CurrentPrincipal;
            string callingIp;
            // When the property is absent TryGetValue leaves callingIp null, and null is what the
            // service then receives.
            _context.Properties.TryGetValue(AuditDefinitions.UserHostAddress, out callingIp);

            // Status is cast by numeric value, so both AuditStatus enums must keep the same
            // numbering. Context is made with ToArray because Select is lazy: without it, the
            // Clear below would leave the entry with no context.
            var entry = new Contracts.LogService.V1.AuditLog
            {
                Created = DateTime.Now,
                Application = ConfigurationManager.ApplicationKey,
                Category = category,
                Method = method,
                Status = (Contracts.LogService.V1.AuditStatus)status,
                MetaDomainId = _context.CurrentDomain.DomainId,
                UserId = principal != null && principal.Identity != null ? principal.Identity.Name : null,
                Context = _information.Select(i => new Contracts.LogService.V1.AuditContext { Key = i.Key, Value = i.Value }).ToArray(),
            };
            // The list is cleared before the service call, so the information is dropped even when
            // that call throws.
            _information.Clear();

            using (var client = _clientFactory.Create(_context))
            {
                client.Channel.Log(new[] { entry }, callingIp);
            }
        }
    }
}
