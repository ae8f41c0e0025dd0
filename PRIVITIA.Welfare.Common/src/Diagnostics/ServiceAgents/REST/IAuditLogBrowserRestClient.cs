/*
 * Mirrors the three IAuditReport operations by signature without inheriting that contract;
 * GetFilteroptions stands for GetFilterOptions.
 */
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface IAuditLogBrowserRestClient
    {
        AuditLogList BrowseAuditLogItems(AuditFilter filter, int offset, int count);
        int BrowseAuditLogCount(AuditFilter filter);
        AuditFilterOptions GetFilteroptions();
    }
}
