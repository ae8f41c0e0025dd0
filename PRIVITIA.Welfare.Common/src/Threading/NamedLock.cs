/*
 * Hands out locks keyed by name, so callers that use equal strings exclude each other. While any
 * handle for a name is alive, every handle for it shares one monitor object. The factory keeps a
 * reference count per name in a dictionary. Creating a handle increments the count, and disposing
 * it exits the monitor if held and decrements the count, removing the entry at zero. Handles must
 * be disposed, because the finalizer releases neither the monitor nor the count.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Threading
{
    public sealed class NamedLockFactory
    {
        /// <summary>
        /// Each counter instance also serves as the monitor object, so the dictionary entry's
        /// identity is the lock itself.
        /// </summary>
        private sealed class LockCounter
        {
            private int _counter;

            public void Increment()
            {
                Interlocked.Increment(ref _counter);
            }

            public int Decrement()
            {
                return Interlocked.Decrement(ref _counter);
            }
        }

        private readonly ConcurrentDictionary<string, LockCounter> _locks = new ConcurrentDictionary<string, LockCounter>();

        public INamedLock Create(string name)
        {
            return new NamedLock(this, name);
        }

        public INamedLock CreateAndEnter(string name)
        {
            var result = Create(name);
            result.Enter();
            return result;
        }

        public INamedLock CreateAndEnter(string name, TimeSpan timeout)
        {
            var result = Create(name);
            result.Enter(timeout);
            return result;
        }

        private object GetOrAdd(string name)
        {
            // Holding the dictionary lock makes get-and-increment atomic with the
            // decrement-and-remove in ReleaseOrRemove, so a handle cannot pick up a counter that
            // is being removed.
            lock (_locks)
            {
                var result = _locks.GetOrAdd(name, _ => new LockCounter());

                result.Increment();

                return result;
            }
        }

        private void ReleaseOrRemove(string name)
        {
            lock (_locks)
            {
                if (!_locks.TryGetValue(name, out LockCounter lockCounter))
                {
                    return;
                }

                // Example: with two live handles the count is 2; the first dispose leaves 1 and
                // keeps the entry, and the second reaches 0 and removes it.
                if (lockCounter.Decrement() <= 0)
                {
                    _locks.TryRemove(name, out lockCounter);
                }
            }
        }

        private sealed class NamedLock : INamedLock
        {
            private readonly object _lock;
            private readonly NamedLockFactory _namedLockFactory;
            private bool _disposed;
            private bool _lockTaken;

            public NamedLock(NamedLockFactory namedLockFactory, string name)
            {
                _namedLockFactory = namedLockFactory ?? throw new ArgumentNullException(nameof(namedLockFactory));
                Name = name ?? throw new ArgumentNullException(nameof(name));

                // The count is taken here, before any Enter, so it also covers handles that never
                // lock.
                _lock = namedLockFactory.GetOrAdd(name);
            }

            public string Name { get; }
            public bool LockTaken => _lockTaken;

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            public bool Enter()
            {
                if (!_lockTaken)
                {
                    // A handle that already holds the lock returns true without entering the
                    // monitor a second time.
                    Monitor.Enter(_lock, ref _lockTaken);
                }

                return _lockTaken;
            }

            public bool Enter(TimeSpan timeout)
            {
                if (!_lockTaken)
                {
                    // After a timeout this returns false, and disposing the handle still
                    // decrements the count.
                    Monitor.TryEnter(_lock, timeout, ref _lockTaken);
                }

                return _lockTaken;
            }

            ~NamedLock()
            {
                Dispose(false);
            }

            private void Dispose(bool disposing)
            {
                if (_disposed)
                {
                    return;
                }

                if (disposing)
                {
                    // The monitor is exited while the entry still exists, and only then is the
                    // reference released.
                    Exit();
                    _namedLockFactory.ReleaseOrRemove(Name);
                }

                _disposed = true;
            }

            private void Exit()
            {
                if (!_lockTaken)
                {
                    return;
                }

                Monitor.Exit(_lock);
                _lockTaken = false;
            }
        }
    }
}
