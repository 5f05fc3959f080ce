using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace netExtensionLib.Collections
{
    /// <summary>
    /// Sorts an observable collection by the items' own order (IComparable): it is cleared (Reset)
    /// and the items are added back in order, so views that mirror Add/Remove/Reset follow.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        public static void SortCollection<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            var sorted = collection.OrderBy(i => i).ToList();
            collection.Clear();
            foreach (var item in sorted)
                collection.Add(item);
        }
    }
}
