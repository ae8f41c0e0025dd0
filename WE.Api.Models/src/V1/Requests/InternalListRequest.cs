namespace WE.Api.Models.V1.Requests
{
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Defines parameters which can be used to list domain objects.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class InternalListRequest : DomainRequest, IPagingRequest
    {
        /// <summary>
        /// Gets or sets limit.
        /// </summary>
        [DataMember]
        public int? limit { get; set; }

        /// <summary>
        /// Gets or sets offset.
        /// </summary>
        [DataMember]
        public int? offset { get; set; }
    }
}
