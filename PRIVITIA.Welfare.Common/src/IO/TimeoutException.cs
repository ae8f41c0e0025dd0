/*
 * An exception raised by File.OpenLocked when its retries run out. It derives from Exception, not
 * System.TimeoutException, so it must be caught by this type.
 */
using System;

namespace PRIVITIA.Welfare.Common.IO
{
    public class TimeoutException : Exception
    {
        public TimeoutException(string message)
            : base(message)
        {
        }

        public TimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
