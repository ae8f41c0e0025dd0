/*
 * Collects key-value context one pair at a time, then produces a logger.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public interface ISysLoggerBuilder
    {
        ISysLoggerBuilder AddContext(string key, string value);

        ISysLogger Build();
    }
}
