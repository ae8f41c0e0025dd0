/*
 * Checks a RabbitMQ connection by running an external console program with the host, an optional
 * TLS switch, the virtual host and the credentials as quoted arguments. Standard output and error
 * are collected into one text. A zero exit code counts as success, and only then are the static
 * Version and ConnectionVerified set; all instances share these statics.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public class RabbitMqConsole
{
private readonly string _consolePath;
private readonly string _hostName;
private readonly bool _useTls;
private readonly string _virtualHostName;
private readonly string _userName;
private readonly string _password;

public RabbitMqConsole(
    string consolePath,
    string hostName,
    bool useTls,
    string virtualHostName,
    string userName,
    string password)
{
    _consolePath = consolePath;
    _hostName = hostName;
    _useTls = useTls;
    _virtualHostName = virtualHostName;
    _userName = userName;
    _password = password;
}

public static bool ConnectionVerified { get; set; }

public static string Version { get; set; }

public bool ValidateConnection(out string result)
{
    var success = RunConsole(out result);

    if (!success)
    {
        return false;
    }

    Version = GetVersionFromResult(result);
    ConnectionVerified = true;

    return true;
}

/// <summary>
/// Returns the first three-part number after " version: ", so "server version: 3.12.4 ok" gives
/// "3.12.4". If there is none, it returns an empty string.
/// </summary>
private static string GetVersionFromResult(string result)
{
    var version = string.Empty;

    if (result.Contains(" version: "))
    {
        var regex = new Regex(@" version: (\d+\.\d+\.\d+)");
        var match = regex.Match(result);

        if (match.Success)
        {
            version = match.Groups[1].Value.Trim();
        }
    }

    return version;
}

private bool RunConsole(out string result)
{
    var output = new StringBuilder();

    var tls = _useTls ? "-usetls" : "";

    var args = "-hostname " + QuoteArgument(_hostName) +
               " " + tls +
               " -virtualhost " + QuoteArgument(_virtualHostName) +
               " -username " + QuoteArgument(_userName) + " -password " + QuoteArgument(_password);

    var startInfo = new ProcessStartInfo
    {
        FileName = _consolePath,
        Arguments = args,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        UseShellExecute = false,
        CreateNoWindow = true
    };

    using var process = new Process();
    process.StartInfo = startInfo;

    // Both handlers run on other threads and can fire at the same time, so appends are locked.
    // Empty lines are dropped.
    process.OutputDataReceived += (sender, e) =>
    {
        if (!string.IsNullOrEmpty(e.Data))
        {
            lock (output) { output.AppendLine(e.Data); }
        }
    };

    process.ErrorDataReceived += (sender, e) =>
    {
        if (!string.IsNullOrEmpty(e.Data))
        {
            lock (output) { output.AppendLine(e.Data); }
        }
    };

    process.Start();
    process.BeginOutputReadLine();
    process.BeginErrorReadLine();

    // WaitForExit with no timeout blocks until the console ends and the redirected streams are
    // drained, so the output read below is complete.
    process.WaitForExit();

    result = output.ToString();

    return process.ExitCode == 0;
}

/// <summary>
/// Quotes by the usual Windows argument rules. Backslashes before a quote are doubled plus one
/// escape, trailing backslashes are doubled, and others stay. For example, a\"b becomes "a\\\"b",
/// c:\dir\ becomes "c:\dir\\", and null becomes "".
/// </summary>
private static string QuoteArgument(string value)
{
    var builder = new StringBuilder("\"");
    var backslashes = 0;

    foreach (var c in value ?? string.Empty)
    {
        if (c == '\\')
        {
            backslashes++;
            continue;
        }

        if (c == '"')
        {
            builder.Append('\\', backslashes * 2 + 1);
        }
        else
        {
            builder.Append('\\', backslashes);
        }

        builder.Append(c);
        backslashes = 0;
    }

    builder.Append('\\', backslashes * 2);
    builder.Append('"');

    return builder.ToString();
}
}
}
