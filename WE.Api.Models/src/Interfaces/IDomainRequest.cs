namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Represents a request to specific domain.
    /// </summary>
    public interface IDomainRequest
    {
        /// <summary>
        /// Gets or sets domain.
        /// </summary>
        string domain { get; set; }
    }
}
