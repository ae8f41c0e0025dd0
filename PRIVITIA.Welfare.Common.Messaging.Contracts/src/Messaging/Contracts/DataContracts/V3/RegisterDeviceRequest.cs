/*
 * Carries what a client sends to register a device: person and domain ids, actor kind, application
 * name, device and notification ids, and platform with its version. Enum members left unset hold
 * None, because it is their zero value.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3
{
    [DataContract]
    public class RegisterDeviceRequest
    {
        [DataMember]
        public string PersonId { get; set; }

        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public Actor Actor { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public string NotificationId { get; set; }

        [DataMember]
        public Platform Platform { get; set; }

        [DataMember]
        public string PlatformVersion { get; set; }

    }
}
