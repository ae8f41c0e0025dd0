/*
 * Severities numbered as in syslog: lower values are more severe, with Emergency as 0.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public enum SysLogLevel
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Information = 6,
        Debug = 7
    }
}
