/*
 * Names the two facilities a logger can be created for.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public enum SysLogFacility
    {
        Application,
        Security,

        // The legacy name of Security (one value): audit entries go to the security log.
        Audit = Security
    }
}
