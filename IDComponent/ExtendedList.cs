/*
 * A list guarded by a lock on its inner List that raises an event after each add, each successful
 * remove and each clear. Each change holds the lock only while it edits the list, and the event is
 * raised after the lock is released, so handlers see the list already changed.
 */
using System;
using System.Collections.Generic;

namespace IDComponent
{
    public class ListChangedEventArgs<T> : EventArgs
    {
        public T item { get; set; }
        public IEnumerable<T> collection { get; set; }
    }

    /// <summary>
    /// A list that raises an event on every change. Clear raises ItemsCleared even when the list
    /// is already empty.
    /// </summary>
    public partial class ExtendedList<T>
    {
        /// <summary>
        /// Also serves as the lock object for every member, including the enumerator's copy.
        /// </summary>
        private readonly List<T> items = new List<T>();

        public event EventHandler<ListChangedEventArgs<T>> ItemAdded;
        public event EventHandler<ListChangedEventArgs<T>> ItemRemoved;
        public event EventHandler<ListChangedEventArgs<T>> ItemRangeRemoved;
        public event EventHandler<EventArgs> ItemsCleared;

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        public void Add(T item)
        {
            lock (items)
                items.Add(item);
            // The handler runs outside the lock, so other threads are not held up while it runs.
            ItemAdded?.Invoke(this, new ListChangedEventArgs<T> { item = item });
        }

        public bool Remove(T item)
        {
            bool removed;
            lock (items)
                removed = items.Remove(item);
            // List.Remove drops only the first equal item, and ItemRemoved fires only when
            // something was actually removed.
            if (removed)
                ItemRemoved?.Invoke(this, new ListChangedEventArgs<T> { item = item });
            return removed;
        }

        public bool Contains(T item)
        {
            lock (items)
                return items.Contains(item);
        }

        public void Clear()
        {
            lock (items)
                items.Clear();
            ItemsCleared?.Invoke(this, EventArgs.Empty);
        }
    }
}
