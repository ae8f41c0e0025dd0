/*
 * Gathers audit details as key and value pairs and logs them with a status, category and method.
 * An IAuditable's details dictionary can go straight to the second AddInformation.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Log
{
    public interface IAuditLog
    {
        void AddInformation(string key, string value);

        void AddInformation(IEnumerable<KeyValuePair<string, string>> keyValuePairs);

        void Log(AuditStatus status, string category, string method);
    }

    public interface IAuditable
    {
        string GetAuditName();

        Dictionary<string, string> GetAuditDetails();
    }
}
