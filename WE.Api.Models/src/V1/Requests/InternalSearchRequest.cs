namespace WE.Api.Models.V1.Requests
{
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Defines parameters which can be used to search objects.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class InternalSearchRequest : InternalListRequest, IQueryRequest
    {
        /// <summary>
        /// Gets or sets q.
        /// </summary>
        [DataMember]
        public string q { get; set; }
    }
}
