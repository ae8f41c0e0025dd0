/*
 * Contract for changing a supplied execution context, with nothing returned to the caller.
 */
using PRIVITIA.Welfare.Common;

namespace WE.Api.Common.Interfaces
{
    public interface IExecutionContextUpdater
    {
        void Update(IExecutionContext context);
    }
}
