/*
 * Defines the SOAP fault body carrying an error id, an error message and a correlation id. The
 * explicit contract namespace and name fix its wire identity apart from the CLR type.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts
{
    [DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V2", Name = "FaultContract")]
    public class FaultContract
    {
        public FaultContract(int errorId, string errorMessage, string correlationId)
        {
            this.ErrorId = errorId;
            this.ErrorMessage = errorMessage;
            this.CorrelationId = correlationId;
        }

        /// <summary>
        /// IsRequired makes deserialization fail when the element is absent, and Order fixes the
        /// element sequence as ErrorId, ErrorMessage, CorrelationId.
        /// </summary>
        [DataMember(IsRequired = true, Name = "ErrorId", Order = 1)]
        public int ErrorId { get; set; }

        [DataMember(IsRequired = true, Name = "ErrorMessage", Order = 2)]
        public string ErrorMessage { get; set; }

        [DataMember(IsRequired = true, Name = "CorrelationId", Order = 3)]
        public string CorrelationId { get; set; }
    }
}
