/*
 * Two enums with the same five states in the same order, one for diagnostic endpoints and one for
 * install endpoints.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public enum DiagnosticEndpointStatus
    {
        NoStatus,
        Pending,
        Running,
        Success,
        Failure
    }

    public enum InstallEndpointStatus
    {
        NoStatus,
        Pending,
        Running,
        Success,
        Failure
    }
}
