/*
 * Extends the common diagnostics run with the web modules of the current ASP.NET application. Once
 * the shared checks succeed, every loaded module that implements IHasDiagnostics adds its own
 * results to the same DiagnosticsResult.
 */
using System.Web;

using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Web
{
    public static class CommonWebDiagnostics
    {
        /// <summary>
        /// Attempt to add IHasDiagnostics methods
        /// </summary>
        public static bool PerformDiagnostics(DiagnosticsResult result)
        {
            if (!CommonDiagnostics.PerformDiagnostics(result))
            {
                // A failed common run stops here, so no module results are added.
                return false;
            }

            // There is no current context outside a hosted request, for example under the
            // self-hosted listener, so only the common checks run and true is still returned.
            if (HttpContext.Current != null)
            {
                var modules = HttpContext.Current.ApplicationInstance.Modules;

                for (var i = 0; i < modules.Count; i++)
                {
                    if (modules[i] is IHasDiagnostics)
                    {
                        ((IHasDiagnostics) modules[i]).PerformDiagnostics(result);
                    }
                }
            }

            return true;
        }
    }
}
