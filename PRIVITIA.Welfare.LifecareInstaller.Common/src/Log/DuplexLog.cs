/*
 * An ILog that passes each trace entry to both logs with the same arguments, the first before the
 * second, while the log's path and every read of its contents come only from the first. Whatever
 * the second log holds is never read back through this class.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
    /// <summary>
    /// Writes every entry to two logs: the first (the log file) also answers for the log's contents and path.
    /// </summary>
    public class DuplexLog : ILog
    {
        private readonly ILog _first;
        private readonly ILog _second;

        public DuplexLog(ILog first, ILog second)
        {
            _first = first;
            _second = second;
        }

        public string LogPath => _first.LogPath;

        public void TraceMsg(LogEventType logType, string fmt, params object[] args)
        {
            // If the first log throws, the second call is never reached and the entry is missing
            // from the second log.
            _first.TraceMsg(logType, fmt, args);
            _second.TraceMsg(logType, fmt, args);
        }

        public void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args)
        {
            _first.TraceMsg(logType, e, fmt, args);
            _second.TraceMsg(logType, e, fmt, args);
        }

        public string GetHtmlLog()
        {
            return _first.GetHtmlLog();
        }

        public string GetPlainTextLog()
        {
            return _first.GetPlainTextLog();
        }

        public List<LogItem> GetMessageList()
        {
            return _first.GetMessageList();
        }
    }
}
