/*
 * Plain exception type like the others here: a message and an optional inner exception, nothing
 * more.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions
{
    public class LoginException : Exception
    {
        public LoginException(string message) : base(message) { }

        public LoginException(string message, Exception innerException) : base(message, innerException) { }
    }
}
