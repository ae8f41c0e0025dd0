/*
 * Setup failure exception whose constructors pass the message and cause unchanged to Exception.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Exceptions
{
    [Serializable]
    public class LifecareInstallerException : Exception
    {
        public LifecareInstallerException(string message)
            : base(message) { }

        /// <summary>
        /// The cause becomes InnerException, keeping its own stack trace.
        /// </summary>
        public LifecareInstallerException(string message, Exception exception)
            : base(message, exception) { }
    }
}
