using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    /// <summary>
    /// The request represents an anonymous request that may be used by unauthenticated users.
    /// </summary>
    [MessageContract]
    public class AnonymousRequest
    {
        /// <summary>
        /// The authenticated message's DomainId property
        /// </summary>
        [MessageHeader(Name = "AnonymousRequest", Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
        public string DomainId { get; set; }
    }
}
