/*
 * Declares five asynchronous meta searches, each with its own request type, all answering with a
 * SearchResponse and taking a CancellationToken that defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    public interface ISearchWS
    {
        Task<SearchResponse> SearchNodeAsync(SearchNodeRequest request, CancellationToken cancellationToken = default);
        Task<SearchResponse> SearchKeyAsync(SearchKeyRequest request, CancellationToken cancellationToken = default);
        Task<SearchResponse> SearchAsync(SearchRequest request, CancellationToken cancellationToken = default);
        Task<SearchResponse> SearchValueAsync(SearchValueRequest request, CancellationToken cancellationToken = default);
        Task<SearchResponse> SearchAllAsync(SearchAllRequest request, CancellationToken cancellationToken = default);
    }
}
