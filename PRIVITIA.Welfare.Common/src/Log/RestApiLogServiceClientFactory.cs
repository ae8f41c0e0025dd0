/*
 * Creates a fresh REST API log client on each call; a null context is replaced by a default inside
 * the client.
 */
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Log {
    class RestApiLogServiceClientFactory : IWcfClientFactory<IApiLog> {
        public IWcfClient<IApiLog> Create(IExecutionContext context = null) {
            return new RestApiLogServiceClient(context);
        }
    }
}
