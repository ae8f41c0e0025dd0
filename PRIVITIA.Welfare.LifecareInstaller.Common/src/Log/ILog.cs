/*
 * Declares the installer log. Trace calls take an event type, a format and arguments, optionally
 * with an exception. Entries come back as HTML, plain text or a LogItem list.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
    public interface ILog
    {
		/// <summary>
		/// Lets JetBrains tooling check the placeholders in fmt against args.
		/// </summary>
		[StringFormatMethod("fmt")]
		void TraceMsg(LogEventType logType, string fmt, params object[] args);

		[StringFormatMethod("fmt")]
		void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args);

        string GetHtmlLog();

        string GetPlainTextLog();

        List<LogItem> GetMessageList();

        string LogPath { get; }
    }
}
