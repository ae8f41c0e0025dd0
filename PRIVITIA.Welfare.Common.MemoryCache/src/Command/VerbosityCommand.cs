/*
 * Sets the log level from a numeric verbosity through SysLogBase: 2 or more maps to Debug, 1 to
 * Informational, and 0 or any negative number to Warning. The reply is always OK.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class VerbosityCommand : CommandBase
    {
        public int Level { get; set; }

        public VerbosityCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            SysLogBase.SetLogLevel(Map(Level));

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[VerbosityCommand(Level={Level})]";
        }

        private LogLevel Map(int level)
        {
            if (level > 1)
                return LogLevel.Debug;

            if (level > 0)
                return LogLevel.Informational;

            return LogLevel.Warning;
        }
    }
}
