/*
 * Describes a named, typed diagnostic endpoint with the hosts serving it and the package names it
 * covers. Both lists start empty.
 */
using System;
using System.Collections.Generic;

namespace WE.Deploy.Entities;

public class DiagnosticEndpoint
{
    public string Name { get; set; }
    public string Type { get; set; }
    public List<DiagnosticHostEndpoint> Hosts { get; private set; }
    public List<string> Packages { get; private set; }

    public DiagnosticEndpoint()
    {
        Hosts = new List<DiagnosticHostEndpoint>();
        Packages = new List<string>();
    }
}
