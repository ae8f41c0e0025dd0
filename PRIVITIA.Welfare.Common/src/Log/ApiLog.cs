using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Log
{
    /// <summary>
    /// Writes API log entries to the log service of the entry's domain (the system domain when the
    /// entry names no known domain).
    /// </summary>
    public static class ApiLog
    {
        public static void Write(ApiLogEntry logEntry)
        {
            ConfigurationDomain domain;
            if (!ConfigurationManager.TryGetDomain(logEntry.DomainId, out domain))
            {
                domain = ConfigurationManager.SystemDomain;
            }

            using (var client = new RestApiLogServiceClientFactory().Create(new ExecutionContext(domain)))
            {
                client.Channel.Write(new[] { logEntry });
            }
        }
    }
}
