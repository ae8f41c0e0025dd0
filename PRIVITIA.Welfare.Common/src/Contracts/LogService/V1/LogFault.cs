/*
 * Fault detail with a code, a message and a correlation id; the explicit contract Name fixes its
 * wire name even if the class is renamed.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1", Name = "LogFault")]
    public class LogFault
    {
        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }
    }
}
