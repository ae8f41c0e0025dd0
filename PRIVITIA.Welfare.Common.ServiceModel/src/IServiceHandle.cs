/*
 * Disposable wrapper that exposes a service of type T; the out variance lets a handle of a derived
 * service stand in for a handle of its base.
 */
using System;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public interface IServiceHandle<out T> : IDisposable
    {
        T Service { get; }
    }
}
