/*
 * Outcomes returned by ISystemInstaller's PreInstall, Install and PostInstall phases.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public enum ActionHandlerResult
    {
        Success,
        Failure,
        BreakingFailure
    }
}
