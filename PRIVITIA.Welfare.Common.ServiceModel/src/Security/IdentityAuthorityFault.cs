/*
 * Names a distinct fault type on the V2 fault contract, and its constructor hands the error id,
 * message and correlation id straight to the base.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V2;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    [DataContract]
    public class IdentityAuthorityFault : V2.FaultContract
    {
        public IdentityAuthorityFault(int errorId, string message, string correlationId)
            : base(errorId, message, correlationId)
        {
        }
    }
}
