/*
 * Writes formatted error and warning entries. Each kind has a second overload that also takes an
 * exception.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface IEventLog
	{
		void WriteError(string format, params object[] args);
		void WriteError(Exception exception, string format, params object[] args);

		void WriteWarning(string format, params object[] args);
		void WriteWarning(Exception exception, string format, params object[] args);
	}
}
