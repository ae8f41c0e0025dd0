using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller
{
    /// <summary>
    /// Writes the installer's log to the log file and, without Verbose and Debug entries, to the
    /// console; the log file answers for the log's contents and path.
    /// </summary>
    public class ConsoleLog : ILog
    {
        private readonly IConsole _console;
        private readonly ILog _file;

        public ConsoleLog(IConsole console, ILog file)
        {
            _console = console;
            _file = file;
        }

        public string LogPath => _file.LogPath;

        public void TraceMsg(LogEventType logType, string fmt, params object[] args)
        {
            _file.TraceMsg(logType, fmt, args);
            Write(logType, string.Format(fmt, args));
        }

        public void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args)
        {
            _file.TraceMsg(logType, e, fmt, args);
            Write(logType, string.Format(fmt, args));
        }

        private void Write(LogEventType logType, string text)
        {
            if (logType != LogEventType.Verbose && logType != LogEventType.Debug)
                _console.WriteLine(logType + ": " + text.Trim());
        }

        public string GetHtmlLog()
        {
            return _file.GetHtmlLog();
        }

        public string GetPlainTextLog()
        {
            return _file.GetPlainTextLog();
        }

        public List<LogItem> GetMessageList()
        {
            return _file.GetMessageList();
        }
    }
}
