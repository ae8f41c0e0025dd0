/*
 * Declares the contracts for where and as whom code runs: a configuration domain known only by its
 * string id, and an execution context that bundles that domain with the principal, the formatting
 * and UI cultures, the preferred theme and font size, and a free-form property bag.
 */
namespace PRIVITIA.Welfare.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security.Principal;

    public interface IConfigurationDomain
    {
        string DomainId { get; }

        /// <summary>
        /// Gets the id the domain has in cloud services, or null when it has none.
        /// </summary>
        string CloudDomainId { get; }

        /// <summary>
        /// Gets the default culture of the domain.
        /// </summary>
        CultureInfo DefaultCulture { get; }
    }

    /// <summary>
    /// Interface for all execution contexts within the system.
    /// </summary>
    public interface IExecutionContext
    {
        IConfigurationDomain CurrentDomain { get; }

        /// <summary>
        /// Gets the System Principal instance used by the executing code.
        /// </summary>
        IPrincipal CurrentPrincipal { get; }

        /// <summary>
        /// Gets the culture base information of the current context.
        /// </summary>
        CultureInfo CurrentCulture { get; }

        /// <summary>
        /// Gets the UI culture information of the current context.
        /// </summary>
        CultureInfo CurrentUICulture { get; }

        /// <summary>
        /// Gets the preferred UI theme.
        /// </summary>
        String CurrentTheme { get; }

        /// <summary>
        /// Gets the preferred UI font size.
        /// </summary>
        String CurrentFontSize { get; }

        /// <summary>
        /// The type is a concrete Dictionary rather than a read-only view, so any holder of the
        /// context can add, change or remove entries through this getter.
        /// </summary>
        Dictionary<String, String> Properties { get; }
    }
}
