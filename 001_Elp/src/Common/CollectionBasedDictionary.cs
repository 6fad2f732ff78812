/*
 * Implements IDictionary over a KeyedCollection of key-value pairs. Entries keep their insertion
 * order and index positions, while lookups use the base class's key table, which is keyed by each
 * pair's Key through GetKeyForItem. Every write goes through the base Add, SetItem or InsertItem,
 * so a derived class that overrides those hooks sees every change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Elp.Common
{
	public class CollectionBasedDictionary<TKey, TValue> : KeyedCollection<TKey, KeyValuePair<TKey, TValue>>, IDictionary<TKey, TValue>
	{
		public CollectionBasedDictionary()
			: base()
		{
		}
		
		public CollectionBasedDictionary(IDictionary<TKey, TValue> dict)
        {
            foreach (var e in dict)
			{
				this.Add(e);
			}
		}

		public CollectionBasedDictionary(IEqualityComparer<TKey> comparer)
			: base(comparer)
		{
		}

		public CollectionBasedDictionary(IDictionary<TKey, TValue> dict,
									IEqualityComparer<TKey> comparer)
								: base(comparer)
		{
			foreach (var pair in dict)
			{
				this.Add(pair);
			}
		}

		public ICollection<TKey> Keys
		{
			get
			{
				// Dictionary is null while the base has no lookup table, for example before the
				// first add, so an empty array is returned then.
				if (this.Dictionary == null)
				{
					return Enumerable.Empty<TKey>().ToArray();
				}

				return this.Dictionary.Keys;
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				if (this.Dictionary == null)
				{
					return Enumerable.Empty<TValue>().ToArray();
				}

				return this.Dictionary.Values.Select(x => x.Value).ToArray();
			}
		}

		/// <summary>
		/// The getter throws only when no lookup table exists; a missing key otherwise yields
		/// default(TValue). The setter replaces an existing pair at its current position through
		/// SetItem, or appends at Count through InsertItem, so updating a value keeps its position.
		/// </summary>
		public TValue this[TKey key]
		{
			get
			{
				if (this.Dictionary == null)
				{
					throw new KeyNotFoundException("NoKeys");
				}

				KeyValuePair<TKey, TValue> pair;
				if (!this.Dictionary.TryGetValue(key, out pair))
				{
					return default(TValue);
				}

				return pair.Value;
			}
			set
			{
				KeyValuePair<TKey, TValue> pair = new KeyValuePair<TKey, TValue>(key, value);

				KeyValuePair<TKey, TValue> sourcePair;
				if (this.Dictionary != null && this.Dictionary.TryGetValue(key, out sourcePair))
				{
					// KeyValuePair equality compares both key and value, so IndexOf finds the
					// stored pair.
					var index = this.Items.IndexOf(sourcePair);
					this.SetItem(index, pair);
				}
				else
				{
					this.InsertItem(this.Count, pair);
				}
			}
		}

		public void Add(TKey key, TValue value)
		{
			KeyValuePair<TKey, TValue> pair = new KeyValuePair<TKey, TValue>(key, value);
			this.Add(pair);
		}

		public bool ContainsKey(TKey key)
		{
			bool status = false;

			// A null key returns false without reaching the lookup table.
			if (key != null && this.Dictionary != null)
			{
				status = this.Dictionary.ContainsKey(key);
			}

			return status;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			KeyValuePair<TKey, TValue> pair;

			if (this.Dictionary == null)
			{
				value = default(TValue);
				return false;
			}

			var retValue = this.Dictionary.TryGetValue(key, out pair);
			// On a miss, pair is default, so value becomes default(TValue).
			value = pair.Value;

			return retValue;
		}

		protected override TKey GetKeyForItem(KeyValuePair<TKey, TValue> item)
		{
			return item.Key;
		}

		/// <summary>
		/// Routes to KeyedCollection.Remove(TKey), which removes the entry with that key.
		/// </summary>
		bool IDictionary<TKey, TValue>.Remove(TKey key)
		{
			return base.Remove(key);
		}
	}
}
