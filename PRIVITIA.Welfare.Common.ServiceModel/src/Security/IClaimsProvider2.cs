/*
 * WCF service contract with a single task-based operation that returns a ClaimsResponse for a
 * GetClaimsRequest.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    [ServiceContract]
    public interface IClaimsProvider2
    {
        [OperationContract]
        Task<ClaimsResponse> GetClaimsAsync(GetClaimsRequest request);
    }
}
