/*
 * Groups the diagnostic hosts configured for one named service; the list is created empty and
 * filled by its owner.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class DiagnosticEndpointInfo
    {
        public string Name { get; set; }
        public List<DiagnosticHost> Endpoints { get; private set; }

        public DiagnosticEndpointInfo()
        {
            Endpoints = new List<DiagnosticHost>();
        }
    }
}
