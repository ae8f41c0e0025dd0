/*
 * Reads syslog data over REST: search criteria per domain, the domain list, filtered items, one
 * item's details by id, and the items sharing a correlation id.
 */
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface ISysLogBrowserRestClient
    {
        SearchCriterias GetSearchCriterias(string domainId);

        string[] GetDomains();

        SysLogItem[] BrowseLogItems(SysLogFilter filter);

        ItemDetails GetItemDetails(int itemID);

        SysLogItem[] GetLogItemsFromCorrelationId(string correlationId);
    }
}
