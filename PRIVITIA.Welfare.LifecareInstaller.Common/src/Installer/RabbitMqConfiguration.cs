/*
 * Holds RabbitMQ connection settings. IsValid requires a non-empty host, virtual host, user name
 * and password, and ignores UseTls.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public class RabbitMqConfiguration
{
public string HostName { get; set; }
public bool UseTls { get; set; }
public string WelfareVirtualHostName { get; set; }
public string WelfareUserName { get; set; }
public string WelfarePassword { get; set; }

public bool IsValid()
{
    return !string.IsNullOrEmpty(HostName)
           && !string.IsNullOrEmpty(WelfareVirtualHostName)
           && !string.IsNullOrEmpty(WelfareUserName)
           && !string.IsNullOrEmpty(WelfarePassword);
}
}
}
