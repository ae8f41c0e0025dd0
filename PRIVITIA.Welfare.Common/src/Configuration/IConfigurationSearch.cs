/*
 * Offers two ways to search configuration. PerformSearchAsynch reports through onSearchStarted and
 * onSearchCompleted and is stopped with CancelSearch. PerformSearchAsync instead returns the
 * SearchResponse as a Task and is stopped through its CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using MetaSearchType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.SearchType;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IConfigurationSearch
    {
        event ConfigurationSearch.SearchStarted onSearchStarted;
        event ConfigurationSearch.SearchCompleted onSearchCompleted;

        void CancelSearch();
        /// <summary>
        /// SearchType here is not the contract enum, which this file aliases as MetaSearchType;
        /// only the Task-based overload takes that one.
        /// </summary>
        void PerformSearchAsynch(string domain, string searchKey, string treePath, bool searchGrandChildren, List<ConfigurationValueType> typeList, SearchType searchCriteriaList);
        Task<Contracts.MetaService.V1.SearchResponse> PerformSearchAsync(string domain, string searchKey, string treePath, bool searchGrandChildren, List<Contracts.MetaService.V1.ConfigurationValueType> typeList, MetaSearchType searchCriteriaList, CancellationToken cancellationToken = default);
    }
}
