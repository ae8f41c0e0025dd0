/*
 * Thrown when the user (or a failure that cannot be retried) aborts the running installation step.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common
{
	public class AbortException : Exception
	{
		public AbortException(string message) : base(message) { }

		public AbortException(string message, Exception exception) : base(message, exception) { }
	}
}
