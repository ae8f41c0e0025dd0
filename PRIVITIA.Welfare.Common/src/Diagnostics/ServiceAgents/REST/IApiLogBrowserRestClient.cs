/*
 * Extends IApiLogBrowser with three methods taking the same arguments as Browse, GetById and
 * BrowseCount, so an implementer provides both sets.
 */
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface IApiLogBrowserRestClient : IApiLogBrowser
    {
        ApiLogBrowseResult BrowseApiLogEntries(ApiLogFilter filter, bool includeProperties, int offset, int count);
        ApiLogEntry GetApiLogEntryById(int apiLogId);
        int BrowseApiLogCount(ApiLogFilter filter);
    }
}
