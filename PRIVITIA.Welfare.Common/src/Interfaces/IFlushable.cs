/*
 * Lets callers flush any implementing type through one method, without knowing the type.
 */
namespace PRIVITIA.Welfare.Common.Interfaces
{
    public interface IFlushable
    {
        void Flush();
    }
}
