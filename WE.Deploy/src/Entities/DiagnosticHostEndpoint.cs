/*
 * One host's diagnostic endpoint address with an authentication flag. It is reported to the audit
 * log through IAuditable as a name plus detail pairs.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Log;

namespace WE.Deploy.Entities;

public class DiagnosticHostEndpoint : IAuditable
{
    public string HostName { get; set; }
    public Uri EndpointAddress { get; set; }
    public bool Authenticate { get; set; }

    public string GetAuditName()
    {
        return string.Format("DiagnosticHostEndpoint-{0}-{1}", HostName, EndpointAddress);
    }

    /// <summary>
    /// EndpointAddress must be set, because ToString is called on it here.
    /// </summary>
    public Dictionary<string, string> GetAuditDetails()
    {
        return new Dictionary<string, string>
        {
            { "Server", HostName },
            { "EndpointAddress", EndpointAddress.ToString() },
            { "Authenticate", Authenticate.ToString() },
        };
    }
}
