/*
 * Sorts an ObservableCollection in place by moving items instead of building a new collection, so
 * bound views receive Move notifications. Each public method builds the target order with LINQ,
 * and SortEnumrable walks that order, moving each item from its current index to its index in the
 * sorted list.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Elp.Common {
    public static class ObservableCollectionExtension {
        public static ObservableCollection<T> Sort<T, TKey>(this ObservableCollection<T> collection, System.Func<T, TKey> keySelector, System.Collections.Generic.IComparer<TKey> comparer) {
            var ordered = collection.OrderBy(keySelector, comparer);
            return SortEnumrable<T>(collection, ordered);
        }

        private static ObservableCollection<T> SortEnumrable<T>(ObservableCollection<T> collection, System.Collections.Generic.IEnumerable<T> enumrable) {
            var sortedList = enumrable.ToList();

            for (var i = 0; i < sortedList.Count; i++) {
                // Items are placed in sorted order, so every position before the current one is
                // already final. For example, [c,a,b] sorted to [a,b,c]: a moves from 1 to 0
                // giving [a,c,b], b moves from 2 to 1 giving [a,b,c], and c stays at 2.
                var from = i;
                while (!EqualityComparer<T>.Default.Equals(collection[from], sortedList[i])) from++;
                collection.Move(from, i);
            }

            return collection;
        }

        public static ObservableCollection<T> SortDescending<T, TKey>(this ObservableCollection<T> collection, System.Func<T, TKey> keySelector) {
            var ordered = collection.OrderByDescending(keySelector);
            return SortEnumrable<T>(collection, ordered);
        }

        public static ObservableCollection<T> SortaAcending<T, TKey>(this ObservableCollection<T> collection, System.Func<T, TKey> keySelector) {
            var ordered = collection.OrderBy(keySelector);
            return SortEnumrable<T>(collection, ordered);
        }
    }
}
