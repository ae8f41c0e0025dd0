namespace WE.Api.Models.V1.Requests
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Generic request to specific domain.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class DomainRequest : IDomainRequest
    {
        /// <summary>
        /// Gets or sets domain.
        /// </summary>
        [DataMember]
        [Required]
        public string domain { get; set; }
    }
}
