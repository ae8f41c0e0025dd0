namespace WE.Api.Models.V1.Requests
{
    using System;
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Defines parameters which can be used to list domain objects with delta parameters.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class InternalDeltaListRequest : InternalListRequest, IDeltaRequest
    {
        /// <summary>
        /// Type="datetime" The request includes only results for which the system's last-modified timestamp is greater than the specified This is an exclusive threshold.
        /// </summary>
        [DataMember]
        public DateTime? gt { get; set; }

        /// <summary>
        /// Type="datetime" The request includes only results for which the system's last-modified timestamp is less than the specified This is an exclusive threshold.
        /// </summary>
        [DataMember]
        public DateTime? lt { get; set; }
    }
}
