/*
 * Creates a fresh REST audit log client on each call without a base URI, so its address comes from
 * the domain configuration.
 */
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Log {
    class RestAuditLogServiceClientFactory : IWcfClientFactory<Contracts.LogService.V1.IAuditLog> {
        public IWcfClient<Contracts.LogService.V1.IAuditLog> Create(IExecutionContext context = null) {
            return new RestAuditLogServiceClient(context);
        }
    }
}
