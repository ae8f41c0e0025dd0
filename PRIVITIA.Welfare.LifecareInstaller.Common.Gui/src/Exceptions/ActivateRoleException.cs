/*
 * Plain exception type: a message and, optionally, the inner exception that caused it; it adds no
 * members.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions
{
    public class ActivateRoleException : Exception
    {
        public ActivateRoleException(string message) : base(message) { }

        public ActivateRoleException(string message, Exception innerException) : base(message, innerException) { }
    }
}
