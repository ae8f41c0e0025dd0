namespace WE.Api.Models.V1.Requests
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Request to specific domain by domain and key.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class DomainAndKeyRequest : DomainRequest, IKeyRequest
    {
        /// <summary>
        /// Gets or sets key.
        /// Defines export operation that is requested. Valid values are "logonTypes", "modifiedTime" and "userinfo".
        /// </summary>
        [DataMember]
        [Required]
        public string key { get; set; }
    }
}
