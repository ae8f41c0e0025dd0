/*
 * Breaks a ServerRole combination into its defined values and formats them as a list, comma-joined
 * text or a readable phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public static class ServerRoleExtensions
{
/// <summary>
/// Tests every defined value except None, so any declared composite value whose bits are all set is
/// listed too.
/// </summary>
public static List<ServerRole> Split(this ServerRole serverRole)
{
    return Enum.GetValues(serverRole.GetType())
               .Cast<ServerRole>()
               .Where(role => role != ServerRole.None && serverRole.HasFlag(role))
               .ToList();
}

public static List<string> ToList(this ServerRole serverRole)
{
    return serverRole.Split().Select(s => s.ToString()).ToList();
}

public static string ToFlagsString(this ServerRole serverRole)
{
    return string.Join(",", serverRole.ToList());
}

/// <summary>
/// Enum.IsDefined matches exact declared values, so a combination of several flags counts only if
/// the enum declares it.
/// </summary>
public static bool IsDefined(this ServerRole serverRole)
{
    return serverRole != ServerRole.None && Enum.IsDefined(typeof(ServerRole), serverRole);
}

/// <summary>
/// Lower-cases each role, drops a trailing "server", and joins the roles with commas and a final
/// "and". CoreServer then WebServer give "core and web server" before StringUtil.ToFirstUpper, and
/// None gives empty text.
/// </summary>
public static string ToFriendlyString(this ServerRole serverRole)
{
    var roles = serverRole.ToList();
    var result = string.Empty;

    for (var i = 0; i < roles.Count; i++)
    {
        var role = roles[i].ToLower();
        var descriptor = role.EndsWith("server", StringComparison.InvariantCultureIgnoreCase) ? role.Substring(0, role.Length - 6) : role;

        if (i == 0)
        {
            result += descriptor;
        }
        else if (i == roles.Count - 1)
        {
            result += " and " + descriptor;
        }
        else
        {
            result += ", " + descriptor;
        }
    }

    if (!string.IsNullOrWhiteSpace(result))
    {
        result += " server";
    }

    return StringUtil.ToFirstUpper(result);
}
}
}
