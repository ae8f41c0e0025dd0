/*
 * Adds a predicate-based Remove to ObservableCollection that returns how many items it removed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui
{
    public static class ObservableCollectionUtil
    {
        public static int Remove<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // Matches are copied to a list first, because removing items while Where still
            // enumerates the collection would throw; each removal raises its own change
            // notification.
            var itemsToBeRemoved = coll.Where(condition).ToList();

            foreach (var itemToBeRemoved in itemsToBeRemoved)
            {
                coll.Remove(itemToBeRemoved);
            }

            return itemsToBeRemoved.Count;
        }
    }
}
