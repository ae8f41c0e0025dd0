using System;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Thrown when configuration values could not be written; Result holds the state of every written item.
    /// </summary>
    public class ConfigurationWriterException : ConfigurationException
    {
        public ConfigurationWriterException(string message, StateList<ConfigurationValue> result)
            : base(message)
        {
            Result = result;
        }

        public StateList<ConfigurationValue> Result { get; private set; }
    }
}
