/*
 * Creates loggers, or builders for them, from an optional facility, a source and a domain
 * identifier.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public interface ISysLoggerFactory
    {
        ISysLogger CreateLogger(SysLogFacility? facility, string source, string domainId);

        ISysLoggerBuilder CreateLoggerBuilder(SysLogFacility? facility, string source, string domainId);
    }
}
