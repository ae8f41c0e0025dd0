/*
 * Declares serializable fault types for identity and token services. Each is a thin subclass of
 * V2.FaultContract that passes an error id, a message and, where offered, a correlation id
 * straight to the base constructor, adding no state or members of its own.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts
{
    /// <summary>
    /// Unlike the other two faults, this one has no constructor that takes a correlation id.
    /// </summary>
    [DataContract]
    public class IdentityFactoryFault : V2.FaultContract
    {
        public IdentityFactoryFault(int errorId, string message) : base(errorId, message)
        {
        }
    }

    [DataContract]
    public class TokenServiceFault : V2.FaultContract
    {
        public TokenServiceFault(int errorId, string message) : base(errorId, message)
        {
        }

        public TokenServiceFault(int errorId, string message, string correlationId) : base(errorId, message, correlationId)
        {
        }
    }

    [DataContract]
    public class IdentityManagerFault : V2.FaultContract
    {
        public IdentityManagerFault(int errorId, string message) : base(errorId, message)
        {
        }

        public IdentityManagerFault(int errorId, string message, string correlationId) : base(errorId, message, correlationId)
        {
        }
    }
}
