/*
 * Writes syslog entries at eight levels, from Emergency to Debug, each with a message alone, a
 * message and content text, or a message and an exception. AddInformation attaches key and value
 * data, and every Report method returns a string.
 */
using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public interface ISysLogBase
    {
        void AddInformation(string key, string value);
        /// <summary>
        /// The level comes as a value here, so one call site can choose it at run time instead of
        /// calling a named method.
        /// </summary>
        string Report(string message, LogLevel level);

        string ReportEmergency(string message);
        string ReportEmergency(string message, string content);
        string ReportEmergency(string message, System.Exception e);

        string ReportAlert(string message);
        string ReportAlert(string message, string content);
        string ReportAlert(string message, System.Exception e);

        string ReportCritical(string message);
        string ReportCritical(string message, string content);
        string ReportCritical(string message, System.Exception e);

        string ReportError(string message);
        string ReportError(string message, string content);
        string ReportError(string message, System.Exception e);

        string ReportWarning(string message);
        string ReportWarning(string message, string content);
        string ReportWarning(string message, System.Exception e);

        string ReportNotice(string message);
        string ReportNotice(string message, string content);
        string ReportNotice(string message, System.Exception e);

        /// <summary>
        /// Only Notice and Information have this subDomain overload, with subDomain placed between
        /// message and content.
        /// </summary>
        string ReportNotice(string message, string subDomain, string content);

        string ReportInformation(string message);
        string ReportInformation(string message, string subDomain, string content);
        string ReportInformation(string message, string content);
        string ReportInformation(string message, System.Exception e);

        string ReportDebug(string message);
        string ReportDebug(string message, string content);
        string ReportDebug(string message, System.Exception e);
    }
}
