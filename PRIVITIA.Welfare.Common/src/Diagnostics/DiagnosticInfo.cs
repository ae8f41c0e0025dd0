/*
 * Reads the diagnostic endpoints of services from configuration and answers which hosts serve a
 * given service. DiagnosticEndpoints fills the shared _endpoints list from the reader on first
 * use. FindHosts and FindOtherHosts search that list. FindOtherHosts also asks IEnvironmentInfo
 * for the current machine so it can leave that machine out.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class DiagnosticInfo : IDiagnosticInfo
    {
        private readonly IConfigurationReader2 _reader;
        private readonly IEnvironmentInfo _environmentInfo;
        private readonly List<DiagnosticEndpointInfo> _endpoints;
        private const string EndpointsKey = "Houston.Diagnostics.Endpoints";

        public DiagnosticInfo(IConfigurationReader2 reader, IEnvironmentInfo environmentInfo)
        {
            _reader = reader;
            _environmentInfo = environmentInfo;
            _endpoints = new List<DiagnosticEndpointInfo>();
        }

        public IEnumerable<DiagnosticHost> FindHosts(string serviceName)
        {
            // The service name must match exactly, case included, because == is an ordinal
            // comparison.
            var serviceEndpoints = DiagnosticEndpoints.FirstOrDefault(x => x.Name == serviceName);
            if (serviceEndpoints != null)
                return serviceEndpoints.Endpoints;

            //There is no requirement that an installation have diagnostics enabled, and there is no
            //way for a client to determine whether a service is diagnostically enabled or not. 
            return Enumerable.Empty<DiagnosticHost>();
        }

        public IEnumerable<DiagnosticHost> FindOtherHosts(string serviceName)
        {
            var currentHost = _environmentInfo.GetHost();
            // If the current machine is not among the configured environment hosts, no host counts
            // as "other", so the result is empty.
            if (currentHost == null)
                return Enumerable.Empty<DiagnosticHost>();

            // Drops an entry whose name equals the current host's name, or that is the first label
            // of it: with current host "web1.corp", both "web1.corp" and "web1" are dropped.
            return FindHosts(serviceName).Where(x => !x.Name.Equals(currentHost.Name, System.StringComparison.OrdinalIgnoreCase) && !currentHost.Name.StartsWith(x.Name + ".", System.StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<DiagnosticEndpointInfo> DiagnosticEndpoints
        {
            get
            {
                // Loads only while the list is empty, so after the first successful load the
                // configuration is not read again. Configuration that yields no entries is scanned
                // again on each call.
                if (_endpoints.Count == 0 && _reader.ContainsKey(EndpointsKey))
                {
                    foreach (var item in _reader[EndpointsKey].Items)
                    {
                        if (item.ContainsItem("Host"))
                        {
                            // Items without a "Host" child are skipped. The service name comes
                            // from a "Name" child when there is one, and otherwise from the item's
                            // own name.
                            var diagEndpoint = new DiagnosticEndpointInfo { Name = item.ContainsItem("Name") ? item["Name"].GetString() : item.Name };

                            diagEndpoint.Endpoints.AddRange(((IEnumerable<IConfigurationItem>)item["Host"]).Select(MapDiagnosticHostEndpoint).Where(e => e != null));
                            _endpoints.Add(diagEndpoint);
                        }
                    }
                }

                return _endpoints;
            }
        }

        private static DiagnosticHost MapDiagnosticHostEndpoint(IConfigurationItem host)
        {
            // A host missing either child yields null, and the caller filters these out, so
            // incomplete hosts are silently omitted.
            if (!host.ContainsItem("EndpointAddress") || !host.ContainsItem("HostName"))
                return null;

            return new DiagnosticHost
            {
                EndpointAddress = host["EndpointAddress"].GetString(),
                Name = host["HostName"].GetString()
            };
        }
    }
}
