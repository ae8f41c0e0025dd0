/*
 * Builds a parameter file of import commands from a list of meta script entries, then runs the
 * MetaConsole executable on it for one subsystem and domain. RunScripts first fills the per-run
 * fields: subsystem, customer name, log and error paths, and message gateway credentials.
 * CreateImportScript then filters each entry by level and rewrites the script file in place
 * through EditMetaScript and the subsystem editors. It writes one argument line for each script
 * file that exists. After the process exits, the presence of the error file decides whether the
 * install context's file cache is cleared or saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup;

public class MetaTask : IScriptTask
{
    /// <summary>
    /// Used only to make the log and error file names unique per install.
    /// </summary>
    private readonly string _installId;
    private ILog Log { get; }
    private IInstallContext InstallContext { get; }

    private IInstallationParameters InstallationParameters
        => InstallContext.InstallationParameters;

    /// <summary>
    /// Suffix of the parameter file name, which is prefixed with the subsystem, for example
    /// "IfoMetaImport.prm".
    /// </summary>
    private const string ImportParameterFile = "MetaImport.prm";
    /// <summary>
    /// Set by RunScripts and read by EditMetaScripts to pick the subsystem editor, so RunScripts
    /// must run first.
    /// </summary>
    private SubSystem _system;
    private readonly string _scriptPath;
    /// <summary>
    /// The license name with diacritics removed, substituted for the [Kundnamn] placeholder in
    /// InMovit scripts.
    /// </summary>
    private string _customerName = string.Empty;
    /// <summary>
    /// Substituted into message gateway user scripts; stays empty when neither the domain
    /// parameters nor the license supply a value.
    /// </summary>
    private string _wmgUsername = string.Empty;
    private string _wmgPassword = string.Empty;
    private string _metaErrorFile = string.Empty;
    private string _metaLogFile = string.Empty;

    /// <summary>
    /// Keys handed to MetaScriptFilter.Filter for every rewritten script when the installation has
    /// the Paas role.
    /// </summary>
    private readonly HashSet<string> _paasFilteredKeys = new()
    {
        "Public.Address.bonnie",
        "Public.Address.clyde"
    };

    public MetaTask(IInstallContext installContext)
    {
        _installId = installContext.InstallId;
        Log = installContext.Log;
        InstallContext = installContext;
        // Scripts and parameter files are resolved under the Domains\{domain} subfolder of this
        // ServerDirectory\Imp\ path.
        _scriptPath = Path.GetFullPath(InstallContext.ServerDirectory + "\\Imp\\");
    }

    public void RunScripts(SubSystem system, IEnumerable<string> scripts, string domain)
    {
        _system = system;
        _customerName = InstallContext.GetLicenseForDomain(domain).Namn.RemoveDiacritics();
        // For example, system Ifo with install id 7 gives metaimport_ifo_7.log and
        // metaimport_ifo_7.err in the install log directory; both paths go into every import line.
        _metaLogFile =
            Path.Combine(
                InstallContext.InstallLogDirectory,
                $"metaimport_{_system.ToString().ToLowerInvariant()}_{_installId}.log");
        _metaErrorFile =
            Path.Combine(
                InstallContext.InstallLogDirectory,
                $"metaimport_{_system.ToString().ToLowerInvariant()}_{_installId}.err");

        // For example, domain D1 and system Voo give ...\Imp\Domains\D1\VooMetaImport.prm.
        var metaParameterFile = Path.GetFullPath($"{_scriptPath}\\Domains\\{domain}\\{_system}{ImportParameterFile}");
        var license = InstallContext.GetLicenseForDomain(domain);
        _wmgUsername = InstallationParameters.GetDomainValue(domain, "WMGUsername", "");
        _wmgPassword = InstallationParameters.GetDomainPassword(domain, "WMGPassword", "");

        // The license fallback is tried only when a domain value is missing. Only the section
        // matching the current subsystem is read, and only when both its user and password are
        // non-blank.
        if (string.IsNullOrEmpty(_wmgUsername) || string.IsNullOrEmpty(_wmgPassword))
        {
            if (_system.Equals(SubSystem.Voo) &&
                !string.IsNullOrWhiteSpace(license.GetValue("VOO_SMS", "User")) &&
                !string.IsNullOrWhiteSpace(license.GetValue("VOO_SMS", "Password")))
            {
                _wmgUsername = license.GetValue("VOO_SMS", "User");
                _wmgPassword = license.GetValue("VOO_SMS", "Password");
            }

            if (_system.Equals(SubSystem.Ifo) &&
                !string.IsNullOrWhiteSpace(license.GetValue("IFO_SMS", "User")) &&
                !string.IsNullOrWhiteSpace(license.GetValue("IFO_SMS", "Password")))
            {
                _wmgUsername = license.GetValue("IFO_SMS", "User");
                _wmgPassword = license.GetValue("IFO_SMS", "Password");
            }

            if (_system.Equals(SubSystem.Bou) &&
                !string.IsNullOrWhiteSpace(license.GetValue("BOU_SMS", "User")) &&
                !string.IsNullOrWhiteSpace(license.GetValue("BOU_SMS", "Password")))
            {
                _wmgUsername = license.GetValue("BOU_SMS", "User");
                _wmgPassword = license.GetValue("BOU_SMS", "Password");
            }
        }

        // allDomains is false here, so domain scripts always get a /domain: argument naming this
        // domain's meta domain.
        CreateImportScript(domain, scripts, metaParameterFile, false);

        RunProcess($"/parameterFile:\"{metaParameterFile}\"");

        // The outcome is read only from the error file: if it exists the file cache is cleared,
        // otherwise the cache is saved.
        if (File.Exists(_metaErrorFile))
        {
            InstallContext.FileCache.Clear();
        }
        else
        {
            InstallContext.FileCache.Save();
        }
    }

    private void CreateImportScript(string domain, IEnumerable<string> scripts, string metaParameterFile,
        bool allDomains)
    {
        // Creating the folder first lets StreamWriter open the file for a domain folder that does
        // not exist yet.
        var directory = Path.GetDirectoryName(metaParameterFile);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Any earlier parameter file is overwritten.
        using (var metaScriptFile = new StreamWriter(metaParameterFile, false, Encoding.Default))
        {
            foreach (var script in scripts)
            {
                if (!ShouldScriptBeRun(script)) continue;
                var scriptName = string.Empty;
                // The script file is rewritten here, before the existence and cache checks, so a
                // script the cache already reports is still edited but not imported.
                var outScript = EditMetaScript(script, domain);
                if (IsDomainScript(script))
                {
                    var metaDomain = InstallationParameters.GetMetaDomain(domain);
                    scriptName = "|/domain:" + metaDomain + " ";
                }

                // With allDomains set, the /domain: argument is replaced by /alldomains.
                if (IsDomainScript(script) & allDomains)
                {
                    scriptName = "|/alldomains ";
                }

                // Arguments are separated by "|", for example "|/serviceurl:U
                // |/import:C:\...\Foo.meta |/domain:M |/LOGFILE:... |/ERRORFILE:...".
                var argument = "|/serviceurl:" + InstallationParameters.MetaServiceUri() + " |/import:" + outScript +
                               " " + scriptName + "|/LOGFILE:" + _metaLogFile + " |/ERRORFILE:" + _metaErrorFile;

                if (File.Exists(outScript))
                {
                    // Scripts that the file cache already reports are left out of the parameter
                    // file.
                    if (!InstallContext.FileCache.Exist(outScript))
                    {
                        metaScriptFile.WriteLine(argument);
                    }
                }
                else
                {
                    Log.TraceMsg(LogEventType.Information, "Skipping import of metascript {0} for domain {1}, file does not exist", outScript, domain);
                }
            }
        }
    }

    /// <summary>
    /// Lines starting with ";" never run. Entries with no "/", no "from" after the last "/", or no
    /// "=" after that always run. Otherwise the text after the last "=" is compared with the level
    /// using an invariant-culture string compare. For example, "Foo.meta /from=5.2" runs at level
    /// "5.3" but not at "5.1"; an empty value is skipped.
    /// </summary>
    private bool ShouldScriptBeRun(string script)
    {
        var str = script;

        if (str.StartsWith(";"))
        {
            return false;
        }

        if (!str.Contains("/"))
        {
            return true;
        }

        str = str.Substring(str.LastIndexOf("/", StringComparison.InvariantCulture));
        if (!str.ToLower().Contains("from"))
        {
            return true;
        }

        str = str.Substring(str.ToLower().LastIndexOf("from", StringComparison.InvariantCulture));
        if (!str.Contains("="))
        {
            return true;
        }

        str = str.Substring(str.LastIndexOf("=", StringComparison.InvariantCulture) + 1).Trim();

        // Feature packages are measured against the level of the existing installation instead of
        // the package's own level.
        var level = InstallContext.PackageInformation.IsFeaturePackage()
            ? InstallContext.ExistingInstallationInfo.LevelString
            : InstallContext.PackageInformation.Level;

        if (!string.IsNullOrEmpty(str) && string.Compare(level, str, StringComparison.InvariantCulture) >= 0)
        {
            return true;
        }

        Log.TraceMsg(LogEventType.Debug, "Script skipped: {0}", script);
        return false;
    }

    private static bool IsDomainScript(string script)
    {
        // The test ignores case, so "/Domain" also matches.
        return script.ToLower().Contains("/domain");
    }

    /// <summary>
    /// Only text from the last "/" onward is removed, so "Foo.meta /domain" becomes "Foo.meta".
    /// That name is resolved under the domain folder, and the returned path is used whether or not
    /// the file exists.
    /// </summary>
    private string EditMetaScript(string inScript, string domain)
    {
        if (inScript.Contains("/"))
        {
            var start = inScript.LastIndexOf('/');
            if (start >= 0)
            {
                inScript = inScript.Remove(start, inScript.Length - start).TrimEnd();
            }
        }

        inScript = inScript.Trim();

        var outScript = Path.GetFullPath(_scriptPath + "\\Domains\\" + domain + "\\" + inScript);
        // Subsystem editors match against this lowercased name; the Velletec editor compares with
        // ==, so its literal has to be lowercase.
        inScript = inScript.ToLower();
        if (File.Exists(outScript))
        {
            var scriptContent = GetScriptContent(outScript);

            var fileContentResult = EditMetaScripts(inScript, domain, scriptContent);

            // A null result, from a failed generic expansion, leaves the file untouched.
            if (fileContentResult != null)
            {
                if (InstallationParameters.HasRoles(ServerRole.Paas))
                    MetaScriptFilter.Filter(fileContentResult, _paasFilteredKeys);

                File.WriteAllText(outScript, fileContentResult.ToString());
            }
        }

        return outScript;
    }

    /// <summary>
    /// Each subsystem editor returns a non-null result only for the file names it knows. Any other
    /// name, or a subsystem without an editor, falls through to generic placeholder expansion.
    /// </summary>
    protected StringBuilder? EditMetaScripts(string inScript, string domain, StringBuilder script)
    {
        StringBuilder? result = null;
        switch (_system)
        {
            case SubSystem.Velletec:
                result = EditVelletecMetaScripts(script, inScript, domain);
                break;
            case SubSystem.Ifo:
                result = EditIfoMetaScripts(script, inScript);
                break;
            case SubSystem.Bou:
                result = EditBouMetaScripts(script, inScript);
                break;
            case SubSystem.Voo:
                result = EditVooMetaScripts(script, inScript);
                break;
        }

        return result ?? EditGenericMetaScripts(script, domain);
    }

    private StringBuilder? EditGenericMetaScripts(StringBuilder script, string domain)
    {
        // Expansion always uses the Common subsystem configuration for the domain, whatever
        // _system is, and includes meta-script-only variables.
        var environmentConfig = InstallContext.CreateEnvironmentConfigRepository(SubSystem.Common, domain);
        environmentConfig.IncludeMetaScriptOnlyVariables = true;

        var metaScriptExpander = new MetaScriptExpander(environmentConfig);

        // Returning null tells EditMetaScript not to rewrite the file.
        if (!metaScriptExpander.Expand(script)) return null;

        return script;
    }

    private StringBuilder? EditVooMetaScripts(StringBuilder script, string inScript)
    {
        if (inScript.Equals("ecinmovitversions.meta",
                StringComparison.InvariantCultureIgnoreCase) ||
            inScript.Equals("ecinmovitversions_testenvironment.meta",
                StringComparison.InvariantCultureIgnoreCase))
        {
            return EditInMovitScripts(script);
        }

        if (inScript.Equals("commonMessagegatewayuservoo.meta",
                StringComparison.InvariantCultureIgnoreCase))
        {
            return EditWmgServer(script);
        }

        return null;
    }

    private StringBuilder? EditBouMetaScripts(StringBuilder script, string inScript)
    {
        if (inScript.Equals("cebasedomain.meta",
                StringComparison.InvariantCultureIgnoreCase))
        {
            return EditCeBaseDomain(script);
        }

        if (inScript.Equals("commonMessagegatewayuserbou.meta",
                StringComparison.InvariantCultureIgnoreCase))
        {
            return EditWmgServer(script);
        }

        return null;
    }

    private StringBuilder? EditIfoMetaScripts(StringBuilder script, string inScript)
    {
        if (inScript.Equals("commonMessagegatewayUserfc.meta",
                StringComparison.InvariantCultureIgnoreCase))
        {
            return EditWmgServer(script);
        }

        return null;
    }

    private StringBuilder? EditVelletecMetaScripts(StringBuilder script, string inScript, string domain)
    {
        if (inScript == "commonintegrations.meta")
        {
            return EditCommonIntegrations(script, domain);
        }

        return null;
    }

    private void RunProcess(string arguments)
    {
        // Blocks until MetaConsole exits. The copy under TargetDirectory is preferred, and the
        // Xtensions copy under ServerDirectory is used only when the first is missing and the
        // fallback exists.
        using var info = new System.Diagnostics.Process();
        const string metaConsolePath = "\\Applications\\PRIVITIA.Welfare.Common.MetaConsole\\privitia.welfare.common.metaconsole.exe";
        var fileName = Path.GetFullPath(InstallContext.TargetDirectory + metaConsolePath);
        var fallbackPath = Path.GetFullPath(InstallContext.ServerDirectory + "\\Xtensions\\PRIVITIA.Welfare.Common.MetaConsole\\privitia.welfare.common.metaconsole.exe");
        if (!File.Exists(fileName) && File.Exists(fallbackPath))
        {
            fileName = fallbackPath;
        }
        Log.TraceMsg(LogEventType.Information, "{0} {1}", fileName, arguments);
        info.StartInfo.FileName = fileName;
        info.StartInfo.CreateNoWindow = true;
        info.StartInfo.Arguments = arguments;
        // UseShellExecute must be false for CreateNoWindow to take effect.
        info.StartInfo.UseShellExecute = false;
        info.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

        info.Start();
        info.WaitForExit();
    }

    private static StringBuilder GetScriptContent(string outScript)
    {
        using (var metaScriptFile = new StreamReader(outScript, Encoding.Default))
        {
            return new StringBuilder(metaScriptFile.ReadToEnd());
        }
    }

    private StringBuilder? EditCommonIntegrations(StringBuilder scriptContent, string domain)
    {
        scriptContent.Replace("[LIFECARE_DIRECTORY]", InstallContext.TargetDirectory);
        scriptContent.Replace("[DOMAIN]", domain);
        return scriptContent;
    }

    private StringBuilder? EditInMovitScripts(StringBuilder scriptContent)
    {
        // For example, "U" or "z" gives "_test", "D" gives "_demo", and any other value or a
        // missing one gives an empty suffix.
        var env = InstallationParameters.GetValue("EnvironmentIdentifier", "").ToLowerInvariant();
        var apkType = env switch
        {
            "u" => "_test",
            "z" => "_test",
            "d" => "_demo",
            _ => string.Empty
        };

        scriptContent.Replace("[Kundnamn]", _customerName);
        scriptContent.Replace("[ApkType]", apkType);
        return scriptContent;
    }

    /// <summary>
    /// The script is rebuilt line by line, and only lines naming the gateway Username or Password
    /// keys change. When either credential is blank, their AddDomainValue| becomes
    /// AddDomainValueOnce|. The placeholders are replaced in every case, possibly with empty
    /// strings.
    /// </summary>
    private StringBuilder? EditWmgServer(StringBuilder scriptContent)
    {
        var sr = new StringReader(scriptContent.ToString());
        var sb = new StringBuilder();
        string line;
        while ((line = sr.ReadLine()) != null)
        {
            if (line.Contains("Common.Services.MessageGateway.Agent.Configuration.Username") ||
                line.Contains("Common.Services.MessageGateway.Agent.Configuration.Password"))
            {
                if (string.IsNullOrWhiteSpace(_wmgUsername) || 
                    string.IsNullOrWhiteSpace(_wmgPassword))
                {
                    line = line.Replace("AddDomainValue|", "AddDomainValueOnce|");
                }

                line = line.Replace("[Username]", _wmgUsername)
                    .Replace("[Password]", _wmgPassword);
            }

            sb.AppendLine(line);
        }

        return sb;
    }
    
    private StringBuilder? EditCeBaseDomain(StringBuilder scriptContent)
    {
        // Fills [M3SERVER_FOLDER] with the server directory.
        scriptContent.Replace("[M3SERVER_FOLDER]", InstallContext.ServerDirectory);
        return scriptContent;
    }
}
