/*
 * A logger whose source is the type T, so that it can be asked for by type.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public interface ISysLogger<out T> : ISysLogger
    {
    }
}
