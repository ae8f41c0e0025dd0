/*
 * A distinct ConfigurationException type with three constructors, each passing its arguments
 * unchanged to the base class.
 */
using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public class InvalidKeyException : ConfigurationException
    {
        public InvalidKeyException()
            : base()
        {
        }

        public InvalidKeyException(string message)
            : base(message)
        {
        }

        public InvalidKeyException(string message, Exception innerException)
            : base(message, innerException)
        { 
        }
    }
}
