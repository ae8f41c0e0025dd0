/*
 * Lifecycle of a prerequisite check: pending, running, then valid, warning or invalid.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public enum PrerequisiteStepStatus
    {
        Pending,

        Running,

        Valid,

        Warning,

        Invalid
    }
}
