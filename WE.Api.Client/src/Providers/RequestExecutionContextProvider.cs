/*
 * Recovers an execution context stored on an HttpRequestMessage under the "ExecutionContext"
 * property key, for providers keyed by request.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using System.Net.Http;

namespace WE.Api.Client.Providers
{
    public class RequestExecutionContextProvider :
        IProvider<IExecutionContext, HttpRequestMessage>
    {
        #region Public Methods

        public IExecutionContext Get(HttpRequestMessage httpRequest)
        {
            // Returns null when the key is missing or the stored value is not an
            // IExecutionContext.
            return httpRequest.Properties.TryGetValue(
                "ExecutionContext",
                out var executionContext) ?
                    executionContext as IExecutionContext :
                    default(IExecutionContext);
        }

        #endregion
    }
}
