using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller
{
    /// <summary>
    /// Writes the installer's log, without Verbose and Debug entries, to the console. It is the second
    /// log of a DuplexLog whose first, the log file, answers for the log's contents and path.
    /// </summary>
    public class ConsoleLog : ILog
    {
        private readonly IConsole _console;

        public ConsoleLog(IConsole console)
        {
            _console = console;
        }

        public string LogPath => null;

        public void TraceMsg(LogEventType logType, string fmt, params object[] args)
        {
            Write(logType, string.Format(fmt, args));
        }

        public void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args)
        {
            Write(logType, string.Format(fmt, args));
        }

        private void Write(LogEventType logType, string text)
        {
            if (logType != LogEventType.Verbose && logType != LogEventType.Debug)
                _console.WriteLine(logType + ": " + text.Trim());
        }

        public string GetHtmlLog() => string.Empty;

        public string GetPlainTextLog() => string.Empty;

        public List<LogItem> GetMessageList() => new List<LogItem>();
    }
}
