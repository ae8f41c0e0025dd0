using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Event arguments for LogItemCreated event
    /// </summary>
    public class LogItemCreatedArgs : System.EventArgs
    {
        public SysLogItem SysLogItem;
    }

    /// <summary>
    /// Event arguments for PreCreateLogItem event. The event is fired before SysLog checks whether it is activated in given LogLevel.
    /// </summary>
    public class PreCreateLogItemArgs : System.EventArgs
    {
        public string Domain;
        public string SubDomain;
        public string Source;
        public Facility Facility;
        public LogLevel LogLevel;
        public string Message;
        public string Content;
    }
}
