/*
 * Picks the runtime context for security decisions by handing RuntimeContext.GetCurrent a fixed
 * order of contexts and a fallback.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;
    using System.Linq;
    using Configuration;

    /// <summary>
    ///     Provides the runtime context to use with regards to the priorities that are
    ///     used for security by considering the current <see cref="RuntimeContext"/>.
    /// </summary>
    public class SecurityRuntimeContext
    {
        /// <summary>
        /// Order of preference: Public, Intranet, Private, Core. It is built once by the static
        /// constructor and shared by all callers.
        /// </summary>
        private static readonly IEnumerable<RuntimeContext> SecurityPriority;

        static SecurityRuntimeContext()
        {
            SecurityPriority = new[] { RuntimeContext.Public, RuntimeContext.Intranet, RuntimeContext.Private, RuntimeContext.Core };
        }

        /// <summary>
        /// Current <see cref="RuntimeContext"/>, or the first in the list if not set.
        /// </summary>
        public static RuntimeContext GetCurrent()
        {
            // SecurityPriority.First() evaluates to Public, so the second argument is always
            // Public.
            return RuntimeContext.GetCurrent(SecurityPriority, SecurityPriority.First());
        }
    }
}
