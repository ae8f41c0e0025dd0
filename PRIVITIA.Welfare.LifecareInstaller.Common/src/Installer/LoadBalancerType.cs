/*
 * Lists the load balancer setups. None is 0, which is the enum's default value.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public enum LoadBalancerType
    {
        None = 0,
        SslTermination = 1,
        Planned = 2,
        AFE = 3
    }
}
