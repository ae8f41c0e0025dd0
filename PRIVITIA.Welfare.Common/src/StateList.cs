/*
 * A change set: a list of items, each with the state that says what a save does with it (added,
 * modified, deleted, unchanged), and after a save the result and message the server gave for it.
 * Items added through Add are New; items a list is built from are Persisted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// One item of a <see cref="StateList{T}"/> with its state and save result.
    /// </summary>
    public class StateListItem<T>
    {
        public T Item;
        public ItemState State;
        public ItemResult Result;
        public string ResultMessage;
    }

    /// <summary>
    /// A list of items that keeps the state of each item.
    /// </summary>
    public class StateList<T> : ICollection<T>
    {
        private readonly LinkedList<StateListItem<T>> m_list = new LinkedList<StateListItem<T>>();

        public StateList()
        {
        }

        /// <summary>
        /// Creates a list of items that are already stored (state Persisted)
        /// </summary>
        public StateList(IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (T item in items)
                m_list.AddLast(new StateListItem<T> { Item = item, State = ItemState.Persisted });
        }

        /// <summary>
        /// The items with their states, in the order they were added
        /// </summary>
        public LinkedList<StateListItem<T>> RawList
        {
            get { return m_list; }
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds a new item (state New)
        /// </summary>
        public void Add(T item)
        {
            m_list.AddLast(new StateListItem<T> { Item = item, State = ItemState.New });
        }

        /// <summary>
        /// Sets the state of an item in the list
        /// </summary>
        public void SetItemState(T item, ItemState state)
        {
            StateListItem<T> stateItem = Find(item);
            if (stateItem == null)
                throw new ArgumentException("The item is not in the list", "item");
            stateItem.State = state;
        }

        public void Clear()
        {
            m_list.Clear();
        }

        public bool Contains(T item)
        {
            return Find(item) != null;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (StateListItem<T> stateItem in m_list)
                array[arrayIndex++] = stateItem.Item;
        }

        public bool Remove(T item)
        {
            StateListItem<T> stateItem = Find(item);
            return stateItem != null && m_list.Remove(stateItem);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_list.Select(stateItem => stateItem.Item).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private StateListItem<T> Find(T item)
        {
            return m_list.FirstOrDefault(stateItem => EqualityComparer<T>.Default.Equals(stateItem.Item, item));
        }
    }
}
