namespace WE.Api.Models.V1.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Role information used in user's assertion.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class Role
    {
        /// <summary>
        /// Gets or sets role identifier.
        /// </summary>
        [DataMember]
        [MaxLength(32)]
        [Required]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets role name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
    }
}
