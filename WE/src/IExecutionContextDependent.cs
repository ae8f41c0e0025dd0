/*
 * Lets an object receive a factory supplying its current IExecutionContext.
 */
using System;
using PRIVITIA.Welfare.Common;

namespace WE
{
    public interface IExecutionContextDependent
    {
        Func<IExecutionContext> GetExecutionContext { get; set; }
    }
}
