using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Configuration exception object
    /// Defines all expected exceptions for the configuration objects
    /// </summary>
    public class ConfigurationException : Exception
    {
        /// <summary>
        /// Default constructor 
        /// </summary>
        public ConfigurationException() { }

        /// <summary>
        /// Optional messaging constructor
        /// </summary>
        /// <param name="message"></param>
        public ConfigurationException(string message) : base(message) { }

        /// <summary>
        /// Optimal message followed by inner exception handling constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
