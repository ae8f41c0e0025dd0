/*
 * Writes a message to the Windows event log as an Error entry under the given source.
 */
using System.Diagnostics;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    class EventLogGateway
    {
        public static void ReportToErrorLog(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Error);
        }
    }
}
