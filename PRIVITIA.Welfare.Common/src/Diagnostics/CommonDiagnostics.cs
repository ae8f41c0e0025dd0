/*
 * Runs start-up health checks into a shared DiagnosticsResult: first a check of the number and
 * date separators of four Nordic cultures, then the configuration diagnostics, then the syslog
 * diagnostics. Each stage appends its findings to the result. PerformDiagnostics stops after the
 * first stage that leaves result.IsOperational false, so the later stages add nothing. The culture
 * check records every separator it reads as a message before judging them, so a failing step still
 * shows the actual values.
 */
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Provides methods and utilities to assist with diagnosing and debugging common core areas
    /// </summary>
    public static class CommonDiagnostics
    {
        /// <summary>
        /// Performs diagnostics by executing various diagnostic tests and storing the results in the provided result object.
        /// </summary>
        /// <param name="result">The diagnostic result object to store the test results.</param>
        /// <returns>
        /// <c>true</c> if all diagnostic tests pass; otherwise, <c>false</c>.
        /// </returns>
        public static bool PerformDiagnostics(DiagnosticsResult result)
        {
            Checkculture_sv_SEttings(result);
            if (!result.IsOperational) return false;

            Configuration.ConfigurationManager.PerformDiagnostics(result);
            if (!result.IsOperational) return false;

            SysLogBase.PerformDiagnostics(result);
            if (!result.IsOperational) return false;

            return true;
        }

        /// <summary>
        /// Reports only through the step it adds: three messages per culture and one Succeeded
        /// flag.
        /// </summary>
        private static void Checkculture_sv_SEttings(DiagnosticsResult result)
        {
            var step = new DiagnosticStep("Culture settings");
            result.Steps.Add(step);
            step.Description = "Verifying that culture settings";
            step.Hint = "These settings can be modified for each user under the Localization settings in the control panel";




            // GetCultureInfo returns cached, read-only instances, so reading their formats here
            // changes no culture in use.
            var swedish = CultureInfo.GetCultureInfo("sv-SE");
            var finnish = CultureInfo.GetCultureInfo("fi-FI");
            var norwegianBokmål = CultureInfo.GetCultureInfo("nb-NO");
            var norwegianNynorsk = CultureInfo.GetCultureInfo("nn-NO");

            // The messages are added before the check, so the step lists all twelve values even
            // when the check fails.
            AddCultureMessage(swedish, step);
            AddCultureMessage(finnish, step);
            AddCultureMessage(norwegianBokmål, step);
            AddCultureMessage(norwegianNynorsk, step);






            // Succeeds only if all four cultures use ',' as decimal separator and char 160 as the
            // first group-separator character, with '-' as date separator for sv-SE and '.' for
            // the other three. The && chain stops at the first mismatch. Example: an sv-SE date
            // separator of '/' makes the step fail whatever the other cultures hold.
            step.Succeeded =
                // Check swedish
            swedish.NumberFormat.NumberDecimalSeparator == "," &&
            swedish.NumberFormat.NumberGroupSeparator[0] == ((char)160) &&
            swedish.DateTimeFormat.DateSeparator == "-" &&
            // Check Finnish
            finnish.NumberFormat.NumberDecimalSeparator == "," &&
            finnish.NumberFormat.NumberGroupSeparator[0] == ((char)160) &&
            finnish.DateTimeFormat.DateSeparator == "." &&
            // Norwegian (bokmål)
            norwegianBokmål.NumberFormat.NumberDecimalSeparator == "," &&
            norwegianBokmål.NumberFormat.NumberGroupSeparator[0] == ((char)160) &&
            norwegianBokmål.DateTimeFormat.DateSeparator == "." &&
            // Norwegian (nynorsk)
            norwegianNynorsk.NumberFormat.NumberDecimalSeparator == "," &&
            norwegianNynorsk.NumberFormat.NumberGroupSeparator[0] == ((char)160) &&
            norwegianNynorsk.DateTimeFormat.DateSeparator == ".";

        }

        /// <summary>
        /// Writes three lines for the culture, each prefixed with its display name and its name.
        /// </summary>
        private static void AddCultureMessage(CultureInfo culture, DiagnosticStep step)
        {
            step.Messages.Add(string.Format("Culture {0} ({1}): NumberDecimalSeparator = '{2}'",
                culture.DisplayName, culture.Name, culture.NumberFormat.NumberDecimalSeparator));

            // Also prints the numeric code of the first group-separator character, since that
            // character may not be visible in the text; an empty separator prints 0. Example: a
            // separator of char 160 yields '#160'.
            step.Messages.Add(string.Format("Culture {0} ({1}): NumberGroupSeparator = '{2}' #{3}",
                culture.DisplayName, culture.Name, culture.NumberFormat.NumberGroupSeparator,
                string.IsNullOrEmpty(culture.NumberFormat.NumberGroupSeparator) ? 0 : (int)culture.NumberFormat.NumberGroupSeparator[0]));

            step.Messages.Add(string.Format("Culture {0} ({1}): DateSeparator = '{2}'",
                culture.DisplayName, culture.Name, culture.DateTimeFormat.DateSeparator));
        }
    }
}
