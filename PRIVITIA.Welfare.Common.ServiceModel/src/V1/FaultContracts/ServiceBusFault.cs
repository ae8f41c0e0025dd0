/*
 * Fault detail built on V2.FaultContract. It adds four string data members: the request URI, the
 * channel, the local URI and the origin.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V2;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts
{
    [DataContract]
    public class ServiceBusFault : V2.FaultContract
    {
        /// <summary>
        /// The base receives only an error id and a message, with no correlation id. The four extra
        /// members start as empty strings instead of null. The DataContractSerializer does not run
        /// constructors, so a received fault that lacks one of these members has null there.
        /// </summary>
        public ServiceBusFault(int errorId, string message) :
            base(errorId, message)
        {
            RequestUri = string.Empty;
            Channel = string.Empty;
            LocalUri = string.Empty;
            Origin = string.Empty;
        }

        /// <summary>
        /// The explicit Name values fix the wire element names, so renaming a property does not
        /// change the serialized form.
        /// </summary>
        [DataMember(Name = "RequestUri")]
        public string RequestUri { get; set; }

        [DataMember(Name = "Channel")]
        public string Channel { get; set; }

        [DataMember(Name = "LocalUri")]
        public string LocalUri { get; set; }

        [DataMember(Name = "Origin")]
        public string Origin { get; set; }
    }
}
