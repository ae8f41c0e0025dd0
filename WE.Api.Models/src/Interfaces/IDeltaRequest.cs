namespace WE.Api.Models.Interfaces
{
    using System;

    /// <summary>
    /// Represents a request with delta parameters.
    /// </summary>
    public interface IDeltaRequest
    {
        /// <summary>
        /// Type="datetime" The request includes only results for which the system's last-modified timestamp is greater than the specified This is an exclusive threshold.
        /// </summary>
        DateTime? gt { get; set; }

        /// <summary>
        /// Type="datetime" The request includes only results for which the system's last-modified timestamp is less than the specified This is an exclusive threshold.
        /// </summary>
        DateTime? lt { get; set; }
    }
}
