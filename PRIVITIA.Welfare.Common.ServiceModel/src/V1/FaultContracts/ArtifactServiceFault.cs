/*
 * Typed fault detail for the artifact service operations. It adds no members to V2.FaultContract
 * and passes the error id, message and correlation id straight to the base constructor.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V2;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts
{
    [DataContract]
    public class ArtifactServiceFault : V2.FaultContract
    {
        public ArtifactServiceFault(int errorId, string message, string correlationId)
            : base(errorId, message, correlationId)
        {
        }
    }
}
