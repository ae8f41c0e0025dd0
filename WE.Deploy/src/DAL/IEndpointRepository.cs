/*
 * Contract for storing and reading diagnostic endpoints. IIS app configs are saved (with an
 * optional category) or removed whole. Endpoints can be looked up by name, type or host, and
 * host-specific entries are keyed by endpoint name plus host name.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Data;
using PRIVITIA.Welfare.Common.Data.Configuration;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public interface IEndpointRepository
    {
        bool Available { get; }
        void Save(IisAppConfig appConfig, string category = null);
        void Remove(IisAppConfig appConfig);
        IEnumerable<DiagnosticEndpoint> ReadEndpointsByType(string type);
        DiagnosticEndpoint ReadEndpoint(string name);
        IEnumerable<DiagnosticEndpoint> ReadEndpointsByHost(string hostName);
        void DeleteEndpoint(string endpoint);
        DiagnosticHostEndpoint ReadHostEndpoint(string name, string hostName);
        void DeleteHostEndpoint(string endpoint, string hostName);
        IEnumerable<DiagnosticHostEndpoint> ReadHostEndpoints();
    }
}
