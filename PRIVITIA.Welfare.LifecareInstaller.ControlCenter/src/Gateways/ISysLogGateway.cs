/*
 * Read access to the system log: a domain's entries browsed by time span, host, level, source,
 * correlation id and application key, up to count items. It also gives a domain's search
 * information and the list of domains.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface ISysLogGateway
    {
        IEnumerable<SysLogItem> Browse(string domain, DateTime from, DateTime to, string host, string logLevel, string source, string correlationId, int count, string applicationKey);
        SearchInformationResult GetSearchInformation(string domain);
        IEnumerable<string> GetDomains();
    }
}
