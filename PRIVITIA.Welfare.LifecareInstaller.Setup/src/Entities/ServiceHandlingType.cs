/*
 * Operations that service handling can perform, including a path check.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
	public enum ServiceHandlingType 
	{
		Install,
		Uninstall,
		Start,
		Stop,
		Restart,
		Pathcheck,
        UninstallTNS
	}
}
