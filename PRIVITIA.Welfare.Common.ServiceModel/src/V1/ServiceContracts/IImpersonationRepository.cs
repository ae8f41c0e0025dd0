/*
 * Contract that returns a run-as principal for a source principal and a session.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "ImpersonationRepository")]
    public interface IImpersonationRepository
    {
        /// <summary>
        /// Takes two plain string parameters rather than a request object, and declares no typed
        /// fault.
        /// </summary>
        [OperationContract]
        GetRunAsPrincipalResponse GetRunAsPricipal(string sourcePrincipalId, string sessionId);
    }
}
