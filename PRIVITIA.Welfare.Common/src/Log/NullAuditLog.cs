using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Log
{
    /// <summary>
    /// Audit log that ignores everything written to it, for when auditing is off.
    /// </summary>
    public class NullAuditLog : IAuditLog
    {
        public void AddInformation(string key, string value)
        {
        }

        public void AddInformation(IEnumerable<KeyValuePair<string, string>> keyValuePairs)
        {
        }

        public void Log(AuditStatus status, string category, string method)
        {
        }
    }
}
