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
        Debug = 7,

        // The names the legacy levels go by. Fatal is Emergency, Warn is Warning and Info is
        // Information (one value each); Verbose and Trace are finer than Debug, and None, above
        // every severity, is the level nothing is logged at.
        Fatal = Emergency,
        Warn = Warning,
        Info = Information,
        Verbose = 8,
        Trace = 9,
        None = -1
    }
}
