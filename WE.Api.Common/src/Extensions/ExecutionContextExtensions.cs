using System.Security.Claims;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Security.Claims;

namespace WE.Api.Common.Extensions
{
    /// <summary>Defines helper methods for <see cref="IExecutionContext"/>.</summary>
    public static class ExecutionContextExtensions
    {
        /// <summary>
        /// Gets the value of either a claim from <see cref="ClaimsPrincipal"/> or a property from <see cref="IExecutionContext"/>. If no value was found, the result would be empty string.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="claimType">Claim type.</param>
        /// <param name="propertyKey">Property key.</param>
        public static string GetValueOrEmpty(this IExecutionContext context, string claimType, string propertyKey)
        {
            TryGetValue(context, claimType, propertyKey, out var value);

            return value ?? string.Empty;
        }

        /// <summary>
        /// Gets the value of either a claim from <see cref="ClaimsPrincipal"/> or a property from <see cref="IExecutionContext"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="claimType">Claim type.</param>
        /// <param name="propertyKey">Property key.</param>
        /// <param name="value">The value.</param>
        public static bool TryGetValue(this IExecutionContext context, string claimType, string propertyKey, out string value)
        {
            value = null;

            if (context == null)
            {
                return false;
            }

            value = context.CurrentPrincipal?.FindFirst(claimType)?.Value;

            if (string.IsNullOrEmpty(value))
            {
                context.Properties?.TryGetValue(propertyKey, out value);
            }

            return !string.IsNullOrEmpty(value);
        }
    }
}
