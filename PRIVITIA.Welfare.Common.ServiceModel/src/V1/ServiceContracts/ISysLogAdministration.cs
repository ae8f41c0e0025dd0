/*
 * Administration contract for reading stored logs. It lists domains, browses items through a
 * filter, fetches items by correlation id, lists search criteria and reads the details of one
 * item. It sets no contract namespace or name, so WCF defaults apply, and it declares no typed
 * faults.
 */
using PRIVITIA.Welfare.Common.ServiceModel.Security;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract]
    public interface ISysLogAdministration
    {
        [OperationContract]
        DomainsResponse GetDomains(AuthenticatedMessage request);

        [OperationContract]
        BrowseLogItemsResponse BrowseLogItems(SysLogFilterRequest request);

        [OperationContract]
        BrowseLogItemsResponse GetLogItemsFromCorrelationId(CorrelationIdRequest request);

        /// <summary>
        /// Returns lists of sources, hosts and log levels for an external domain request.
        /// </summary>
        [OperationContract]
        SearchCriteriasResponse GetSearchCriterias(ExternalDomainRequest request);

        [OperationContract]
        ItemDetailsResponse GetItemDetails(ItemRequest request);
    }
}
