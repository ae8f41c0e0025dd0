using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// The diagnostic endpoints of an installation, read from configuration.
    /// </summary>
    public interface IDiagnosticInfo
    {
        IEnumerable<DiagnosticHost> FindHosts(string serviceName);

        IEnumerable<DiagnosticHost> FindOtherHosts(string serviceName);

        IEnumerable<DiagnosticEndpointInfo> DiagnosticEndpoints { get; }
    }
}
