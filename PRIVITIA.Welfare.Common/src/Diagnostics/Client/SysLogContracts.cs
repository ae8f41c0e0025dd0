/*
 * Internal syslog level and facility enums; levels run from 0, most severe, to 7, and Security is
 * 1 here, not 2 as in the LogService contract.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Diagnostics.Client
{
    [DataContract]
    internal enum SysLogLevel
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Information = 6,
        Debug= 7
    }

    [DataContract]
    internal enum SysLogFacility
    {
        Application = 0,
        Security = 1
    }
}
