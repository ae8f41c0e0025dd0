/*
 * A module or provider that adds its own checks to a diagnostics run (see CommonWebDiagnostics).
 */
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHasDiagnostics
    {
        void PerformDiagnostics(DiagnosticsResult result);
    }
}
