/*
 * Converts between ServerRole flags and text. It parses parameter lists into a flag combination,
 * lists the defined roles, and maps roles to deployment role names and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public static class ServerRoleUtils
{
/// <summary>
/// Each item from SplitParameter is parsed ignoring case and ORed in, so "webserver" gives
/// WebServer. An unknown item throws with the item named and the parse error inside. No items
/// returns None.
/// </summary>
public static ServerRole Parse(string value)
{
    var resultRole = ServerRole.None;

    foreach (var item in value.SplitParameter())
    {
        try
        {
            var indexedRole = (ServerRole)Enum.Parse(typeof(ServerRole), item, true);

            resultRole |= indexedRole;
        }
        catch(Exception ex)
        {
            throw new Exception($"Unknown server role {item}", ex);
        }
    }

    return resultRole;
}

/// <summary>
/// Lists every defined value except None.
/// </summary>
public static IEnumerable<ServerRole> GetValues()
{
    return Enum.GetValues(typeof(ServerRole)).Cast<ServerRole>().Where(role => role != ServerRole.None);
}

/// <summary>
/// ORs five roles together and leaves out PaasServer.
/// </summary>
public static ServerRole AllServerRoles => ServerRole.CoreServer
                                           | ServerRole.ApplicationServer
                                           | ServerRole.IntranetServer
                                           | ServerRole.WebServer
                                           | ServerRole.ComputeServer;

/// <summary>
/// Maps each set flag to a deployment name in a fixed order, so WebServer | CoreServer gives
/// ["Public","Core"].
/// </summary>
public static IEnumerable<string> GetDeploymentRoles(this ServerRole serverRole)
{
    var deploymentRoles = new List<string>();

    if (serverRole.HasFlag(ServerRole.WebServer))
    {
        deploymentRoles.Add("Public");
    }

    if (serverRole.HasFlag(ServerRole.ApplicationServer))
    {
        deploymentRoles.Add("Private");
    }

    if (serverRole.HasFlag(ServerRole.IntranetServer))
    {
        deploymentRoles.Add("Intranet");
    }

    if (serverRole.HasFlag(ServerRole.CoreServer))
    {
        deploymentRoles.Add("Core");
    }

    if (serverRole.HasFlag(ServerRole.ComputeServer))
    {
        deploymentRoles.Add("Compute");
    }

    if (serverRole.HasFlag(ServerRole.PaasServer))
    {
        deploymentRoles.Add("PaaS");
    }

    return deploymentRoles;
}

/// <summary>
/// Reverse lookup that ignores case. "all" matches any role value, even None, and unknown names
/// give false. A null name throws.
/// </summary>
public static bool HasDeploymentRole(this ServerRole serverRole, string deploymentRole)
{
    return deploymentRole.ToLowerInvariant() switch
    {
        "public" => serverRole.HasFlag(ServerRole.WebServer),
        "private" => serverRole.HasFlag(ServerRole.ApplicationServer),
        "intranet" => serverRole.HasFlag(ServerRole.IntranetServer),
        "core" => serverRole.HasFlag(ServerRole.CoreServer),
        "compute" => serverRole.HasFlag(ServerRole.ComputeServer),
        "paas" => serverRole.HasFlag(ServerRole.PaasServer),
        "all" => true,
        _ => false,
    };
}
}
}
