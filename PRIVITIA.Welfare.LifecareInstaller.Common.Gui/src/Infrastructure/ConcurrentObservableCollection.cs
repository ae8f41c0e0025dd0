/*
 * An ObservableCollection that may be changed from worker threads: when the thread that created it has
 * a dispatcher (the UI thread), every change runs on that dispatcher, so bound views see it there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure
{
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

        public ConcurrentObservableCollection()
        {
        }

        public ConcurrentObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void InsertItem(int index, T item)
        {
            OnDispatcher(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            OnDispatcher(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            OnDispatcher(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            OnDispatcher(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            OnDispatcher(() => base.ClearItems());
        }

        private void OnDispatcher(Action action)
        {
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(action);
            }
        }
    }
}
