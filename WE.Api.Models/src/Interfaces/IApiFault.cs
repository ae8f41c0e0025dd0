namespace WE.Api.Models.Interfaces
{
    using WE.Api.Models.V1.Faults;

    /// <summary>
    /// Represents an API specific fault.
    /// </summary>
    public interface IApiFault
    {
        /// <summary>
        /// Gets the HTTP status code.
        /// </summary>
        int Status { get; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets the correlation ID of the fault.
        /// </summary>
        string CorrelationId { get; }
    }
}
