/*
 * Declares the fault type named by every gateway operation; its constructor leaves the correlation
 * id empty.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts
{
    [DataContract]
    public class MessageServiceFault : FaultContract
    {
        public MessageServiceFault(int errorId, string message)
            : base(errorId, message, String.Empty) { }
    }
}
