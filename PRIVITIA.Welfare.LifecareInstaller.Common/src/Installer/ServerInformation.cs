/*
 * Holds a server's name, role flags, and operating system name and version.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public class ServerInformation
{
public string Name { get; set; }
public ServerRole ServerRole { get; set; }
public string OsName { get; set; }
public string OsVersion { get; set; }
}
}
