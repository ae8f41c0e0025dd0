namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Represents a query/search request.
    /// </summary>
    public interface IQueryRequest
    {
        /// <summary>
        /// Gets or sets q.
        /// </summary>
        string q { get; set; }
    }
}
