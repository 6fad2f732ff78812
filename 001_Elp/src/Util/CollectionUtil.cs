/*
 * Helpers for lists and collection change events. The change-event handlers diff new items against
 * old ones and run an action only on items that really arrived or left. The copy helper duplicates
 * page elements through their copy constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Elp.Pages;

namespace Elp.Util {

    public static class CollectionUtil {

        public static List<T> IListToGenericList<T>(this IList list) {
            var ret = new List<T>();
            // A null list gives an empty list; an element that is not of type T throws on cast.
            if (list != null) {
                ret = list.Cast<T>().ToList();
            }
            return ret;
        }

        public static void NewItemsAction<T>(this NotifyCollectionChangedEventArgs e, Action<T> newItemsAction) {
            switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                // For Add, OldItems is null and becomes an empty list, so every non-null new item
                // is passed. For Replace, items present in both lists are skipped.
                DiffItemsAction<T>(e.NewItems, e.OldItems, newItemsAction);
                break;
            case NotifyCollectionChangedAction.Replace:
                DiffItemsAction<T>(e.NewItems, e.OldItems, newItemsAction);
                break;
            default:
                break;
            }
        }

        public static void OldItemsAction<T>(this NotifyCollectionChangedEventArgs e, Action<T> oldItemsAction) {
            switch (e.Action) {
            case NotifyCollectionChangedAction.Remove :
                // Mirror of NewItemsAction: Remove and Replace pass the old items that are not
                // also in NewItems.
                DiffItemsAction<T>(e.OldItems, e.NewItems, oldItemsAction);
                break;
            case NotifyCollectionChangedAction.Replace:
                DiffItemsAction<T>(e.OldItems, e.NewItems, oldItemsAction);
                break;
            default:
                break;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) {
            using (var enumerator = items.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    action(enumerator.Current);
                }
            }
        }

        public static void DiffItemsAction<T>(this IList srcItems, IList exeptItems, Action<T> diffItemsAction) {
            var src = IListToGenericList<T>(srcItems);
            var exept = IListToGenericList<T>(exeptItems);

            // Except also drops duplicates, e.g. src [a, a, b] with exept [b] runs the action
            // once, on a. Nulls are never passed.
            src.Except(exept).Where(i => i != null).ToList().ForEach(diffItemsAction);
        }

        public static void CollectionRemoveAll<T>(this IList<T> collection) { 
            // Removing from the end keeps the remaining indices valid for each RemoveAt.
            for (var idx = collection.Count - 1; idx >= 0; idx--) { 
                collection.RemoveAt(idx); 
            } 
        } 

        public static void CastedCollectionDoAction<T, E>(this IEnumerable<T> collection, Action<E> action) where E : T {
            if (collection != null) { 
                //T型の項目の中で E型と一致するものに対しての処理
                collection.Where(pe => pe is E).Select(pe => (E)pe).ToList().ForEach(lp => {
                    action(lp);
                });
            } 
        }

        public static void CopyTo<T>(this ICollection<T> src, ICollection<T> dst, ICollection<T> ignore = null) where T : PageElement {
            var type = typeof(T);
            // T needs a public constructor taking a T; otherwise copyConstructor is null and the
            // first Invoke throws.
            var copyConstructor = type.GetConstructor(new[] { typeof(T) });
            if (ignore == null) {
                ignore = new Collection<T>();
            }
            //IGNOREを考慮してdstに入れる
            src.Except(ignore).Aggregate(dst, (dstCollection, item) => {
                dstCollection.Add((T)copyConstructor.Invoke(new [] { item }));
                return dstCollection;
            });
        }

    }
}
