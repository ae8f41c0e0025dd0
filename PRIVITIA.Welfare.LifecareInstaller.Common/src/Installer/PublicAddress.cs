/*
 * Holds a key and a value as two settable strings.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public class PublicAddress
{
public string Key { get; set; }
public string Value { get; set; }
}
}
