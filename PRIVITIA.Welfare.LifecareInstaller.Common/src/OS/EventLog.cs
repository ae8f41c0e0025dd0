/*
 * IEventLog over the Windows Application event log (under Mono: wherever Mono's EventLog writes).
 * The event log is the log's last resort, so a failure to write it is not passed on to the caller.
 */
using System;
using System.Diagnostics;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public class EventLog : IEventLog
	{
		private const string Source = "LifecareInstaller";

		public void WriteError(string format, params object[] args)
		{
			Write(EventLogEntryType.Error, null, format, args);
		}

		public void WriteError(Exception exception, string format, params object[] args)
		{
			Write(EventLogEntryType.Error, exception, format, args);
		}

		public void WriteWarning(string format, params object[] args)
		{
			Write(EventLogEntryType.Warning, null, format, args);
		}

		public void WriteWarning(Exception exception, string format, params object[] args)
		{
			Write(EventLogEntryType.Warning, exception, format, args);
		}

		private static void Write(EventLogEntryType type, Exception exception, string format, object[] args)
		{
			var message = args == null || args.Length == 0 ? format : string.Format(format, args);
			if (exception != null) message += Environment.NewLine + exception;
			try
			{
				System.Diagnostics.EventLog.WriteEntry(Source, message, type);
			}
			catch (Exception)
			{
			}
		}
	}
}
