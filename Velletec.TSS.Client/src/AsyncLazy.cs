/*
 * Runs an async factory once and hands every caller the same task, but when that task fails it
 * swaps in a fresh Lazy so the next Task read starts a new attempt. Callers already holding the
 * failed task still see its exception.
 */
using System;
using System.Threading.Tasks;

namespace Velletec.TSS.Client;

internal sealed class AsyncLazy<T>
{
    private readonly object _sync = new();
    private readonly Func<Task<T>> _valueFactory;
    private Lazy<Task<T>> _instance;

    public AsyncLazy(Func<Task<T>> valueFactory)
    {
        _ = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));

        _valueFactory = RetryOnFailure(valueFactory);
        _instance = new Lazy<Task<T>>(_valueFactory);
    }

    public bool IsStarted
    {
        get { lock (_sync) { return _instance.IsValueCreated; } }
    }

    public Task<T> Task
    {
        get { lock (_sync) { return _instance.Value; } }
    }

    private Func<Task<T>> RetryOnFailure(Func<Task<T>> valueFactory)
    {
        return async () =>
        {
            try
            {
                return await valueFactory.Invoke();
            }
            catch
            {
                // Builds the replacement from _valueFactory, the wrapped factory, so later
                // attempts also reset on failure.
                lock (_sync) { _instance = new Lazy<Task<T>>(_valueFactory); }
                throw;
            }
        };
    }
}
