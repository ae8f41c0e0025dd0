using System;

namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// Thrown when a string does not match a regular expression or the value of a string
    /// is not valid
    /// </summary>
    public class InvalidEntityException : EntityException
    {
        public InvalidEntityException()
        {
        }

        public InvalidEntityException(string message)
            : base(message)
        {
        }

        public InvalidEntityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
