/*
 * Logs a fault with an optional exception. The type is contravariant, so a logger for a base fault
 * type also serves derived fault types.
 */
using System;

namespace WE.Api.Common.Interfaces
{
    public interface IFaultLogger<in TFault>
    {
        void Log(TFault fault, Exception exception = null);
    }
}
