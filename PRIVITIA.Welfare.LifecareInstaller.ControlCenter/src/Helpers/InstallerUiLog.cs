/*
 * Collects log entries for a progress page. Entries whose type shares a flag with Shown are stored
 * as LogItem records, and their text is also added to the list the page passed in; other entries
 * are dropped here. The stored items are guarded by a lock and back the HTML, plain-text and list
 * views, each of which reads a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// The log shown on a progress page: each entry at information level or above becomes a line of the list
    /// the page binds; debug and verbose entries go to the log file only.
    /// </summary>
    public class InstallerUiLog : ILog
    {
        /// <summary>
        /// A bit mask tested in Add: an entry is kept when its type has any flag in common with
        /// this set.
        /// </summary>
        private const LogEventType Shown = LogEventType.Information | LogEventType.Start | LogEventType.Stop |
                                           LogEventType.Warning | LogEventType.Error | LogEventType.Critical;

        private readonly ICollection<string> _lines;
        private readonly List<LogItem> _messages = new List<LogItem>();

        public InstallerUiLog(ICollection<string> lines)
        {
            _lines = lines;
        }

        public string LogPath => null;

        public void TraceMsg(LogEventType logType, string fmt, params object[] args)
        {
            // With no arguments, fmt is used as the text itself, so braces in it are not parsed as
            // format items.
            Add(logType, args == null || args.Length == 0 ? fmt : string.Format(fmt, args), null);
        }

        public void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args)
        {
            var text = args == null || args.Length == 0 ? fmt : string.Format(fmt, args);
            // The exception's message follows the text after a space; its stack trace is kept only
            // in the LogItem, not in the page's lines.
            Add(logType, e == null ? text : text + " " + e.Message, e?.StackTrace);
        }

        public string GetHtmlLog()
        {
            return string.Join("<br/>", GetMessageList().Select(m => System.Net.WebUtility.HtmlEncode(m.Message)));
        }

        public string GetPlainTextLog()
        {
            return string.Join(Environment.NewLine, GetMessageList().Select(m => m.Message));
        }

        public List<LogItem> GetMessageList()
        {
            lock (_messages)
            {
                // Returns a copy, so callers can enumerate it while other threads keep adding
                // entries.
                return _messages.ToList();
            }
        }

        private void Add(LogEventType logType, string text, string callstack)
        {
            if ((logType & Shown) == 0)
            {
                return;
            }
            lock (_messages)
            {
                _messages.Add(new LogItem { Type = logType, Message = text, Callstack = callstack });
            }
            _lines.Add(text);
        }
    }
}
