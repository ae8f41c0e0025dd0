namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

public class DatabaseSoftwareInformation
{
    /// <summary>
    /// The software name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The software version
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// The software level
    /// </summary>
    public string Level { get; set; }

    /// <summary>
    /// The software edition
    /// </summary>
    public string Edition { get; set; }
}
