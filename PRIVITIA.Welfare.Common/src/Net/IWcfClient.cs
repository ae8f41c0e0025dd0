/*
 * Creates disposable WCF client wrappers that expose the typed Channel; the execution context is
 * optional and null by default.
 */
using System;

namespace PRIVITIA.Welfare.Common.Net
{
    public interface IWcfClientFactory<out T>
    {
        IWcfClient<T> Create(IExecutionContext context = null);
    }

    public interface IWcfClient<out T> : IDisposable
    {
        T Channel { get; }
    }
}
