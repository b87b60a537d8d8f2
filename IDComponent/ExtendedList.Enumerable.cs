using System.Collections;
using System.Collections.Generic;

namespace IDComponent
{
    /// <summary>The list's items can be enumerated (a copy, so the list may change meanwhile) and given at creation.</summary>
    public partial class ExtendedList<T> : IEnumerable<T>
    {
        public ExtendedList()
        {
        }

        public ExtendedList(IEnumerable<T> collection)
        {
            items.AddRange(collection);
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (items)
                return new List<T>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
