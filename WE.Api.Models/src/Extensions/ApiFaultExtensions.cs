namespace WE.Api.Models.Extensions
{
    using Interfaces;

    /// <summary>
    /// Provides extension methods for ApiFault type.
    /// </summary>
    public static class ApiFaultExtensions
    {
        /// <summary>
        /// Determines whether the API fault has been logged or not.
        /// </summary>
        /// <param name="source"> The API fault. </param>
        /// <returns> True if the API fault has been logged. </returns>
        public static bool IsLogged(this IApiFault source)
        {
            return !string.IsNullOrEmpty(source?.CorrelationId);
        }
    }
}
