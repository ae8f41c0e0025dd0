/*
 * Keeps installer metadata about IIS applications in the system configuration, under one key group
 * per application named with ConfigurationItem.SafeKey of the package name. Name, source, movable
 * flag and comma-joined override roles are shared by all hosts, while installed and diagnosed
 * flags are stored per host under EnvironmentUtil.Hostname. Every write goes through AddValues,
 * which imports the key schema and retries once if the first write throws. Removals go through
 * RemoveValues, which deletes only keys that exist. ListMovableIisApplications reads the group
 * back and rebuilds each application from the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Lang;
using PRIVITIA.Welfare.Common.Meta;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public class MovableIisApplicationsHelper
{
private readonly IConfigurationReader2 _systemReader;
private readonly IConfigurationWriter _systemWriter;

/// <summary>
/// Format patterns for per-application keys. {0} is the safe package name and, in the host keys,
/// {1} is the safe host name. Each one matches a wildcard pattern in MetaSchema.
/// </summary>
private const string OverrideRolesMetaKey = "LifecareInstaller.IisApplication.{0}.OverrideRoles";
private const string MovableMetaKey = "LifecareInstaller.IisApplication.{0}.Movable";
private const string NameMetaKey = "LifecareInstaller.IisApplication.{0}.Name";
private const string SourceMetaKey = "LifecareInstaller.IisApplication.{0}.Source";
private const string InstalledMetaKey = "LifecareInstaller.IisApplication.{0}.Host.{1}.Installed";
private const string DiagnosedMetaKey = "LifecareInstaller.IisApplication.{0}.Host.{1}.Diagnosed";

/// <summary>
/// Schema lines imported by AddMetaSchema that declare the type of each key pattern above. Keep
/// them in step with the format constants.
/// </summary>
private const string MetaSchema = @"AddMetaKey|LifecareInstaller.IisApplication.*.OverrideRoles|String|Internal|Global|1
AddMetaKey|LifecareInstaller.IisApplication.*.Movable|Bool|Internal|Global|1
AddMetaKey|LifecareInstaller.IisApplication.*.Name|String|Internal|Global|1
AddMetaKey|LifecareInstaller.IisApplication.*.Source|String|Internal|Global|1
AddMetaKey|LifecareInstaller.IisApplication.*.Host.*.Installed|Bool|Internal|Global|1
AddMetaKey|LifecareInstaller.IisApplication.*.Host.*.Diagnosed|Bool|Internal|Global|1";

public MovableIisApplicationsHelper(IConfigurationReader2 systemReader, IConfigurationWriter systemWriter)
{
    _systemReader = systemReader;
    _systemWriter = systemWriter;
}

/// <summary>
/// The returned sequence is lazy, so configuration is read and Map runs again each time it is
/// enumerated. Entries whose Name key is blank map to null and are dropped, along with non-movable
/// ones.
/// </summary>
public IEnumerable<IisApplication> ListMovableIisApplications()
{
    if (!_systemReader.ContainsKey("LifecareInstaller.IisApplication"))
    {
        return Enumerable.Empty<IisApplication>();
    }

    return _systemReader["LifecareInstaller.IisApplication"].Select(Map).Where(application => application is not null && application.Movable);
}

public void SetOverrideRoles(IEnumerable<IisApplication> iisApplications)
{
    var values = new List<KeyValuePair<string, string>>();

    // Only movable applications with at least one override role are written. All others keep
    // whatever value is already stored.
    foreach (var application in iisApplications.Where(iisApp => iisApp.Movable && iisApp.OverrideRoles.Any()))
    {
        var key = string.Format(OverrideRolesMetaKey, ConfigurationItem.SafeKey(application.Name));
        var value = string.Join(",", application.OverrideRoles);
        values.Add(new KeyValuePair<string, string>(key, value));
    }

    AddValues(values);
}

private void SetOverrideRoles(string packageName, IEnumerable<string> roles)
{
    var values = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>(string.Format(OverrideRolesMetaKey, ConfigurationItem.SafeKey(packageName)), string.Join(",", roles))
    };

    AddValues(values);
}

/// <summary>
/// Merges roles into an existing override list and ignores case when checking for duplicates:
/// stored "Web" plus ["web","Api"] gives "Web,Api". If no list is stored yet, it returns without
/// writing, so it never creates one.
/// </summary>
public void RegisterOverrideRoles(string packageName, IEnumerable<string> roles)
{
    var currentRoles = GetOverrideRoles(packageName).ToList();

    if (currentRoles.Count == 0)
    {
        return;
    }

    foreach (var role in roles)
    {
        if (!currentRoles.Contains(role, StringComparison.InvariantCultureIgnoreCase))
        {
            currentRoles.Add(role);
        }
    }

    SetOverrideRoles(packageName, currentRoles);
}

public void RemoveOverrideRoles(string packageName)
{
    var key = string.Format(OverrideRolesMetaKey, ConfigurationItem.SafeKey(packageName));

    List<string> keys = new() { key };

    RemoveValues(keys);
}

/// <summary>
/// Removes matching roles, ignoring case. Stored "A,B" minus ["a"] is rewritten as "B", while
/// removing both deletes the key instead of storing an empty string.
/// </summary>
public void RemoveOverrideRoles(string packageName, IEnumerable<string> roles)
{
    var currentRoles = GetOverrideRoles(packageName).ToList();

    foreach (var role in roles)
    {
        if (currentRoles.Contains(role, StringComparison.InvariantCultureIgnoreCase))
        {
            currentRoles.Remove(role, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    if (currentRoles.Any())
    {
        var values = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(string.Format(OverrideRolesMetaKey, ConfigurationItem.SafeKey(packageName)), string.Join(",", currentRoles))
        };

        AddValues(values);
    }
    else
    {
        RemoveOverrideRoles(packageName);
    }
}

public void RegisterIisApplication(string packageName, string sourceFileName, bool movable)
{
    var values = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>(string.Format(NameMetaKey, ConfigurationItem.SafeKey(packageName)), packageName),
        new KeyValuePair<string, string>(string.Format(SourceMetaKey, ConfigurationItem.SafeKey(packageName)), sourceFileName),
        new KeyValuePair<string, string>(string.Format(MovableMetaKey, ConfigurationItem.SafeKey(packageName)), movable.ToString())
    };

    AddValues(values);
}

/// <summary>
/// Removes only the name, source and movable keys. Override roles and per-host flags stay until
/// their own removal methods run.
/// </summary>
public void UnregisterIisApplication(string packageName)
{
    var keys = new List<string>
    {
        string.Format(NameMetaKey, ConfigurationItem.SafeKey(packageName)),
        string.Format(SourceMetaKey, ConfigurationItem.SafeKey(packageName)),
        string.Format(MovableMetaKey, ConfigurationItem.SafeKey(packageName))
    };

    RemoveValues(keys);
}

/// <summary>
/// Splits on commas without trimming, so "A,B" yields ["A","B"]. A missing or empty value yields an
/// empty sequence.
/// </summary>
public IEnumerable<string> GetOverrideRoles(string packageName)
{
    var rolesString = GetOverrideRolesString(packageName);

    if (!string.IsNullOrEmpty(rolesString))
    {
        return rolesString.Split(',');
    }
    else
    {
        return Enumerable.Empty<string>();
    }
}

private string GetOverrideRolesString(string packageName)
{
    var key = string.Format(OverrideRolesMetaKey, ConfigurationItem.SafeKey(packageName));

    // The success flag is ignored. A missing key leaves roles null, which becomes an empty string.
    _ = _systemReader.TryGetString(key, out var roles);

    return roles ?? string.Empty;
}

/// <summary>
/// Writes the flag only for the machine running this code, keyed by its host name.
/// </summary>
public void SetInstalled(string packageName, bool installed)
{
    var values = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>(string.Format(InstalledMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname)), installed.ToString())
    };

    AddValues(values);
}

public void SetDiagnosed(string packageName, bool diagnosed)
{
    var values = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>(string.Format(DiagnosedMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname)), diagnosed.ToString())
    };

    AddValues(values);
}

public bool IsInstalled(string packageName)
{
    var key = string.Format(InstalledMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname));

    // The non-short-circuit & gives true only when the read succeeds and the value is true, so a
    // missing key reads as false.
    return _systemReader.TryGetBool(key, out var installed) & installed;
}

public bool IsDiagnosed(string packageName)
{
    var key = string.Format(DiagnosedMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname));

    return _systemReader.TryGetBool(key, out var diagnosed) & diagnosed;
}

public void RemoveInstalledDiagnosedFlags(string packageName)
{
    var installedKey = string.Format(InstalledMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname));
    var diagnosedKey = string.Format(DiagnosedMetaKey, ConfigurationItem.SafeKey(packageName), ConfigurationItem.SafeKey(EnvironmentUtil.Hostname));

    List<string> keys = new() { installedKey, diagnosedKey };

    RemoveValues(keys);
}

/// <summary>
/// If the first attempt throws for any reason, the schema is imported and the whole list is written
/// again, including values already added. A second failure propagates.
/// </summary>
private void AddValues(List<KeyValuePair<string, string>> values)
{
    try
    {
        AddValuesNoRetry(values);
    }
    catch (Exception)
    {
        // Perhaps the lifecare installer schema doesn't exist yet. If so, we add it here
        AddMetaSchema();
        // Then we rerun addvalues that should want to work now
        AddValuesNoRetry(values);
    }
}

private void AddValuesNoRetry(IEnumerable<KeyValuePair<string, string>> values)
{
    foreach (var kvp in values)
    {
        // Every value goes to the "*-*" scope with CustomerAdmin state. A single Flush follows the
        // loop rather than one per value.
        _systemWriter.AddValue("*-*", State.CustomerAdmin, kvp.Key, kvp.Value);
    }

    _systemWriter.Flush();
}

/// <summary>
/// Absent keys are skipped. Flush runs only if at least one key was removed, so removing only
/// absent keys writes nothing.
/// </summary>
private void RemoveValues(IEnumerable<string> keys)
{
    var changes = false;

    foreach (var key in keys)
    {
        if (_systemReader.ContainsKey(key))
        {
            _systemWriter.RemoveValue("*-*", key);
            changes = true;
        }
    }

    if (changes)
    {
        _systemWriter.Flush();
    }
}

/// <summary>
/// Imports the MetaSchema text into the system domain through a CommandProcessor.
/// </summary>
private static void AddMetaSchema()
{
    var commandProcessor = new CommandProcessor(new ExecutionContext());
    var stringReader = new System.IO.StringReader(MetaSchema);

    commandProcessor.Import(PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.DomainId, stringReader, true);
}

/// <summary>
/// Builds an application from the keys of one child item, using the item's own name as the key
/// segment. Returns null when the Name key is missing or blank.
/// </summary>
private IisApplication Map(IConfigurationItem item)
{
    //to find out if the key is in config or not 
    string name;
    _systemReader.TryGetString(string.Format(NameMetaKey, item.Name), out name);

    bool movable;
    _systemReader.TryGetBool(string.Format(MovableMetaKey, item.Name), out movable);

    string source;
    _systemReader.TryGetString(string.Format(SourceMetaKey, item.Name), out source);

    if (!string.IsNullOrWhiteSpace(name))
    {
        return new IisApplication
        {
            Name = name,
            Movable = movable,
            OverrideRoles = GetOverrideRoles(name),
            Source = source,
            InstalledHosts = GetInstalledHosts(item.Name, item["Host"])
        };
    }
    else
    {
        return null;
    }
}

/// <summary>
/// Yields the names of host children whose Installed key reads true, so hosts with only a Diagnosed
/// flag are left out. A missing Host item yields no hosts, and the result is lazy.
/// </summary>
private IEnumerable<string> GetInstalledHosts(string name, IConfigurationItem configurationHostItem)
{
    if (configurationHostItem is null)
    {
        return Enumerable.Empty<string>();
    }

    return configurationHostItem.Items.Where(hostItem =>
            {
                return _systemReader.TryGetBool(string.Format(InstalledMetaKey, name, hostItem.Name), out var installed) & installed;
            }).Select(hostItem => hostItem.Name);
}
}
}
