/*
 * Adapts an audit-log REST client to IAuditlogGateway. GetDomains returns the meta-domain ids from
 * the client's filter options, and Browse fetches one page and wraps it in a single AuditLogItem.
 * GetSearchInformation returns an empty result without calling the client.
 */
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class AuditLogRestClientGateway : IAuditlogGateway
    {
        private AuditLogBrowserRestClient _restClient;

        public AuditLogRestClientGateway(AuditLogBrowserRestClient restClient)
        {
            _restClient = restClient;
        }

        public IEnumerable<string> GetDomains()
        {
            return _restClient.GetFilteroptions().MetaDomainIds;
        }

        public IEnumerable<AuditLogItem> Browse(AuditFilter auditFilter, int offset, int count, bool includeOptions, string domain)
        {
            var auditLogs = _restClient.BrowseAuditLogItems(auditFilter, offset, count);
            // The result always holds exactly one item, and its FilterOptions is a fresh empty
            // object rather than options from the server.
            return new List<AuditLogItem>()
            {
                new AuditLogItem()
                {
                    AuditFilter = auditFilter,
                    FilterOptions = new AuditFilterOptions(),
                    LogList = new AuditLogList
                    {
                        Count = count,
                       Logs = auditLogs.Logs,
                       Offset = offset,
                        TotalCount = auditLogs.TotalCount
                    }
                }
            };
        }

        public SearchInformationResult GetSearchInformation(string domain)
        {
            return new SearchInformationResult();
        }
    }
}
