/*
 * XML-serialized description of one deployable application, read from an element named IisApp. The
 * constructor sets the values used when the XML omits an element: clean deploy on, install on
 * cloud and on premises, auto-start boot, and empty lists. Members marked XmlIgnore (ZipName,
 * Version, SiteConfig, the parsed runtime-context list) are set or derived in code. The slot
 * helpers append ".DeploymentSlot" to app pool names, physical paths, the app path and the
 * operational web service URL, and GetProdPhysicalPath strips it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.Entities;

[XmlRoot("IisApp")]
public class IisAppConfig
{
    private const string SlotName = ".DeploymentSlot";

    public string BuildId { get; set; }
    public string TeamName { set; get; }
    public bool CleanDeploy { get; set; }

    [XmlArray]
    [XmlArrayItem("Item")]
    public List<string> ExcludeFromCleanDeploy { get; set; }

    public bool ReplaceCustomFiles { get; set; }

    /// <summary>
    /// Reads and replaces only the last entry of Roles, and adds when Roles is empty. For example,
    /// Roles {A, B} with Role = "C" becomes {A, C}.
    /// </summary>
    public string Role
    {
        get { return Roles.LastOrDefault(); }
        set
        {
            if (Roles.Count > 0)
            {
                Roles.RemoveAt(Roles.Count - 1);
            }

            Roles.Add(value);
        }
    }

    [XmlArray]
    [XmlArrayItem("Role")]
    public List<string> Roles { get; set; }

    [XmlArray]
    [XmlArrayItem("ExcludeRole")]
    public List<string> ExcludeRoles { get; set; }

    [XmlArray("Countries")]
    [XmlArrayItem("Country")]
    public List<string> Countries { get; set; }

    public bool InstallOnCloud { get; set; }
    public bool InstallOnPremises { get; set; }
    public bool AllowDirectoryBrowse { get; set; }

    public IisAppType Type { get; set; }
    public bool ExtractToInstallationPath { get; set; }

    public OperationalWsConfig OperationalWs { get; set; }

    [XmlArray]
    [XmlArrayItem("PerformanceCounter")]
    public List<PerformanceCounterInfo> PerformanceCounters { get; set; }

    [XmlArray("BusinessUnits")]
    [XmlArrayItem("BusinessUnit")]
    public List<string> BusinessUnits { get; set; }

    public string AppPool { get; set; }

    [XmlArray]
    [XmlArrayItem("AuthenticationMethod")]
    public List<IisAuthenticationConfig> AuthenticationMethods { get; set; }

    public IisClientCertificateMethod ClientCertificate { get; set; }

    [XmlElement("RequireSSL")]
    public bool RequireSsl { get; set; }

    public string Site { get; set; }

    [XmlArray] [XmlArrayItem("Protocol")] public List<string> EnabledProtocols { get; set; }

    [XmlArray] [XmlArrayItem("HttpResponseHeader")] public List<HttpResponseHeader> HttpResponseHeaders { get; set; }

    public int UploadReadAheadSize { set; get; }
    public string DisplayName { get; set; }
    public string Executable { set; get; }
    public ServiceBootFlag BootFlag { get; set; }
    public bool DelayedStart { get; set; }
    public bool MultiDomain { get; set; }
    public NetshConfig Netsh { set; get; }
    public int Restart1DelaySeconds { set; get; }
    public int Restart2DelaySeconds { set; get; }
    public int Restart3DelaySeconds { set; get; }
    public int ResetFailCountAfterSeconds { set; get; }

    public string Name { get; set; }

    [XmlArray]
    [XmlArrayItem("OldName")]
    public List<string> OldNames { get; set; }

    public string DatabaseIdentifier { get; set; }

    public string DatabaseSchema { get; set; }

    public string DatabaseTargetLevel { get; set; }

    public string DatabaseFamily { get; set; }

    public string FeatureTrigger { get; set; }

    public string DatabaseInstallFile { get; set; }

    public bool InstallationUserInTss { get; set; }

    public bool ReadCommittedSnapshot { get; set; }

    [XmlArray]
    [XmlArrayItem("DatabaseRole")]
    public List<string> DatabaseInstallationUserRoles { get; set; }

    [XmlArray]
    [XmlArrayItem("DatabaseRole")]
    public List<string> DatabaseApplicationUserRoles { get; set; }

    /// <summary>
    /// Raw comma-separated text from the XML; read the parsed form through
    /// RegisterVisibleInRuntimeContext.
    /// </summary>
    [XmlElement("RegisterVisibleInRuntimeContext")]
    public string RegisterVisibleInRuntimeContextFlatValue { get; set; }

    [XmlIgnore]
    public List<string> RegisterVisibleInRuntimeContext
    {
        // Splits on commas and trims each part, so "A, B ,C" gives [A, B, C]. Null or blank text
        // gives an empty list. Empty parts, as in "A,,B", are kept as empty strings. A new list is
        // built on each read, so editing it does not change the stored text.
        get
        {
            List<string> registerVisibleInRuntimeContext = new List<string>();

            if (String.IsNullOrWhiteSpace(RegisterVisibleInRuntimeContextFlatValue))
            {
                return registerVisibleInRuntimeContext;
            }

            if (RegisterVisibleInRuntimeContextFlatValue.Contains(","))
            {
                var values = RegisterVisibleInRuntimeContextFlatValue.Split(',');
                registerVisibleInRuntimeContext.AddRange(values.Select(v => v.Trim()));
            }
            else
            {
                registerVisibleInRuntimeContext.Add(RegisterVisibleInRuntimeContextFlatValue.Trim());
            }

            return registerVisibleInRuntimeContext;
        }
    }

    public bool Movable { get; set; }

    [XmlElement("IisAppPool")]
    public IisAppPoolConfig AppPoolConfig { get; set; }

    [XmlIgnore]
    public string ZipName { get; set; }

    public string Path { get; set; }
    public string PhysicalPath { get; set; }

    [XmlIgnore]
    public string Version { get; set; }

    [XmlIgnore]
    public IisSiteConfig SiteConfig { get; set; }

    public bool SlotDeploy { get; set; }

    public IisAppConfig()
    {
        AuthenticationMethods = new List<IisAuthenticationConfig>();
        BootFlag = ServiceBootFlag.AutoStart;
        DelayedStart = false;
        CleanDeploy = true;
        ExcludeFromCleanDeploy = new List<string>();
        Roles = new List<string>();
        ExcludeRoles = new List<string>();
        EnabledProtocols = new List<string>();
        PerformanceCounters = new List<PerformanceCounterInfo>();
        OldNames = new List<string>();
        OperationalWs = new OperationalWsConfig();
        Countries = new List<string>();
        InstallOnCloud = true;
        InstallOnPremises = true;
        AllowDirectoryBrowse = false;
        Netsh = new NetshConfig();
        BusinessUnits = new List<string>();
    }

    /// <summary>
    /// For example, "MyPool" gives "MyPool.DeploymentSlot".
    /// </summary>
    public static string GetSlotApplicationPoolName(string appPoolName)
    {
        return $"{appPoolName}{SlotName}";
    }

    /// <summary>
    /// Trailing slashes and backslashes are removed first, so "C:\Apps\X\" gives
    /// "C:\Apps\X.DeploymentSlot". Throws on null.
    /// </summary>
    public static string GetSlotPhysicalPath(string physicalPath)
    {
        return $"{(physicalPath.TrimEnd('/', '\\'))}{SlotName}";
    }

    /// <summary>
    /// Trims trailing separators, then removes every ".DeploymentSlot" occurrence, so
    /// "C:\Apps\X.DeploymentSlot\" gives "C:\Apps\X".
    /// </summary>
    public static string GetProdPhysicalPath(string slotPhysicalPath)
    {
        return $"{(slotPhysicalPath.TrimEnd('/', '\\'))}".Replace(SlotName, string.Empty);
    }

    /// <summary>
    /// There is no check for an existing suffix, so each call appends it again.
    /// </summary>
    public void SetSlotPath()
    {
        Path += SlotName;
    }

    public void SetSlotOperationalPath()
    {
        var uri = new Uri(OperationalWs.Path);

        var segments = uri.AbsolutePath.TrimStart('/').Split('/');
        var directorySegment = segments.FirstOrDefault();
        if (directorySegment == null)
        {
            return;
        }

        directorySegment += SlotName;
        var newUri = $"/{directorySegment}/{string.Join("/", segments.Skip(1))}";

        var builder = new UriBuilder(uri) { Path = newUri };
        OperationalWs.Path = builder.Uri.ToString();
    }
}
