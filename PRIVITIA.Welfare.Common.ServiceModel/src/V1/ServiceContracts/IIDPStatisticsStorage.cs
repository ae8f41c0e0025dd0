/*
 * Service contract with one operation that stores statistics from a StoreStatisticsRequest. It is
 * void but not one-way, so the caller waits for the reply.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "IDPStatisticsStorage")]
    public interface IIDPStatisticsStorage
    {
        [OperationContract]
        void StoreStatistics(StoreStatisticsRequest request);
    }
}
