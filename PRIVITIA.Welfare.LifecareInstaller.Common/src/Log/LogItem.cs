/*
 * One recorded message with its severity; only Error and Critical count as errors.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
    public class LogItem
    {
        public LogEventType Type { get; set; }

        public string Message { get; set; }

        public string Callstack { get; set; }

        public bool IsErrorMessage()
        {
            return Type == LogEventType.Error || Type == LogEventType.Critical;
        }
    }
}
