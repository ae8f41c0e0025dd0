namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Represents a request with paging parameters.
    /// </summary>
    public interface IPagingRequest
    {
        /// <summary>
        /// Type="uint32"The maximum number of entities to be returned. Zero value indicated the default limit of 100 entities will apply.
        /// </summary>
        int? limit { get; set; }

        /// <summary>
        /// Type="uint32"The number of entities to be skipped from the result set to the first entity to be returned. Negative values should not be used. If not specified, zero is used and the result set starts from the first available entity.
        /// </summary>
        int? offset { get; set; }
    }
}
