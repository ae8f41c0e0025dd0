/*
 * Names the two facilities a logger can be created for.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public enum SysLogFacility
    {
        Application,
        Security
    }
}
