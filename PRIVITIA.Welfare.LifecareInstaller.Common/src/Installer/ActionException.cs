/*
 * Exception type for failed installer actions, carrying a message and optionally the underlying
 * cause.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class ActionException : Exception
	{
		public ActionException(string message) : base(message) { }

		public ActionException(string message, Exception exception) : base(message, exception) { }
	}
}
