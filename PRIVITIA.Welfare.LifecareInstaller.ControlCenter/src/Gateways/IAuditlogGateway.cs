/*
 * Declares per-domain audit log access: Browse returns items that match an AuditFilter, limited by
 * offset and count, GetSearchInformation returns the search options for a domain, and GetDomains
 * lists the domains.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IAuditlogGateway
    {
        IEnumerable<AuditLogItem> Browse(AuditFilter auditFilter, int offset, int count, bool includeOptions, string domain);
        SearchInformationResult GetSearchInformation(string domain);
        IEnumerable<string> GetDomains();
    }
}
