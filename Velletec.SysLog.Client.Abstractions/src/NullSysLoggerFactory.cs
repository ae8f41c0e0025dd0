/*
 * A shared factory that ignores facility, source and domain and always returns the do-nothing
 * logger or builder singleton, so callers can run without any real logging.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public class NullSysLoggerFactory : ISysLoggerFactory
    {
        public static NullSysLoggerFactory Instance { get; } = new NullSysLoggerFactory();

        private NullSysLoggerFactory() { }

        public ISysLogger CreateLogger(SysLogFacility? facility, string source, string domainId) =>
            NullSysLogger.Instance;

        public ISysLoggerBuilder CreateLoggerBuilder(SysLogFacility? facility, string source, string domainId) =>
            NullSysLoggerBuilder.Instance;
    }
}
