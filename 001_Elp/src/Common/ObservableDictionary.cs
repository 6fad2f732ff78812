/*
 * Adds collection and property change events to CollectionBasedDictionary by overriding the
 * KeyedCollection hooks. Every add, replace, removal and clear passes through InsertItem, SetItem,
 * RemoveItem or ClearItems. Each hook calls the base first and then raises CollectionChanged with
 * the matching action, index and items. Insert writes through the inherited indexer, which chooses
 * between SetItem and InsertItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Elp.Common
{
	public class ObservableDictionary<TKey, TValue> :
								CollectionBasedDictionary<TKey, TValue>, INotifyPropertyChanged, INotifyCollectionChanged
	{
		public ObservableDictionary()
			: base()
		{
		}

		public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
			: base(dictionary)
		{
		}

		public ObservableDictionary(IEqualityComparer<TKey> comparer)
			: base(comparer)
		{
		}

		public ObservableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
			: base(dictionary, comparer)
		{
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// The explicit interface event forwards to the public virtual event, so both ways of
		/// subscribing share one handler list.
		/// </summary>
		event PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				PropertyChanged += value;
			}
			remove
			{
				PropertyChanged -= value;
			}
		}

		public virtual void OnPropertyChanged(string propname)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propname));
			}
		}

		public virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}

		/// <summary>
		/// Throws for a null key. Returns without writing or notifying when the key already maps to
		/// an equal value; otherwise the indexer replaces the value or appends a new pair.
		/// </summary>
		public void Insert(TKey key, TValue value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			TValue item;
			if (this.TryGetValue(key, out item))
			{
				if (Object.Equals(item, value))
				{
					return;
				}

				this[key] = value;
			}
			else
			{
				this[key] = value;
			}
		}

		protected override void SetItem(int index, KeyValuePair<TKey, TValue> item)
		{
			// The old pair is read before the base overwrites it so that the Replace event can
			// carry both pairs.
			KeyValuePair<TKey, TValue> originalItem = this[index];
			base.SetItem(index, item);
			OnCollectionReplaced(item, originalItem);
		}

		protected override void InsertItem(int index, KeyValuePair<TKey, TValue> item)
		{
			TValue tmpValue;

			// Adding a key that is already present becomes a removal followed by an insert at the
			// old position, raising Remove and then Add instead of the base's duplicate-key
			// exception. For example, with keys [a,b,c], adding b again removes index 1, and the
			// recursive call inserts the new pair at 1.
			if (this.Count > 0 && this.TryGetValue(item.Key, out tmpValue))
			{
				KeyValuePair<TKey, TValue> pair = new KeyValuePair<TKey, TValue>(item.Key, tmpValue);
				var tmpIndex = this.Items.IndexOf(pair);
				this.RemoveItem(tmpIndex);
				this.InsertItem(tmpIndex, item);
			}
			else
			{
				base.InsertItem(index, item);
				OnCollectionAdded(item, index);
			}
		}

		protected override void RemoveItem(int index)
		{
			// Read before removal so that the Remove event can report the item.
			KeyValuePair<TKey, TValue> removedItem = this[index];
			base.RemoveItem(index);
			OnCollectionRemoved(removedItem, index);
		}

		protected override void ClearItems()
		{
			// Reset carries no items, so listeners must re-read the whole collection.
			base.ClearItems();
			OnCollectionReset();
		}

		private void OnCollectionAdded(KeyValuePair<TKey, TValue> changedItem, int startingIndex)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItem, startingIndex));
		}

		private void OnCollectionRemoved(KeyValuePair<TKey, TValue> changedItem, int startingIndex)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, changedItem, startingIndex));
		}
		
		private void OnCollectionMoved(KeyValuePair<TKey, TValue> changedItem, int index, int oldIndex)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, changedItem, index, oldIndex));
		}

		private void OnCollectionReplaced(KeyValuePair<TKey, TValue> newItem, KeyValuePair<TKey, TValue> oldItem)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem));
		}

		private void OnCollectionReset()
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
