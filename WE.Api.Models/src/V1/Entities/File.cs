namespace WE.Api.Models.V1.Entities
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class represents file object
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class File
    {
        /// <summary>
        /// Gets or sets file name with extension.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets file binary content data
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets or sets file media type (MIME-content-type)
        /// </summary>
        [DataMember]
        public string MediaType { get; set; }

        /// <summary>
        /// Gets or sets creation datetimeoffset of file
        /// </summary>
        [DataMember]
        public DateTimeOffset? CreationTime { get; set; }

        /// <summary>
        /// Gets or sets last modified datetimeoffset of file
        /// </summary>
        [DataMember]
        public DateTimeOffset? LastModifiedTime { get; set; }

        /// <summary>
        /// Gets or sets last read/accessed datetimeoffset of file
        /// </summary>
        [DataMember]
        public DateTimeOffset? LastReadTime { get; set; }
    }
}
