/*
 * Caches values produced by a creator function per key, with lock-free reads and copy-on-write
 * inserts.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	internal class ThreadSafeStore<TKey, TValue>
	{
		public ThreadSafeStore(Func<TKey, TValue> creator)
		{
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}
			this._creator = creator;
		}

		public TValue Get(TKey key)
		{
			if (this._store == null)
			{
				return this.AddValue(key);
			}
			TValue tvalue;
			if (!this._store.TryGetValue(key, out tvalue))
			{
				return this.AddValue(key);
			}
			return tvalue;
		}

		/// <summary>
		/// The creator runs outside the lock, so two threads missing the same key may both call it;
		/// the value stored first wins and the other is discarded. Each insert builds a new
		/// dictionary and swaps the reference, so readers in Get never see one being modified.
		/// </summary>
		private TValue AddValue(TKey key)
		{
			TValue value = this._creator(key);
			lock (this._lock)
			{
				if (this._store == null)
				{
					Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
					dictionary[key] = value;
					this._store = dictionary;
				}
				else
				{
					TValue result;
					if (this._store.TryGetValue(key, out result))
					{
						return result;
					}
					Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(this._store);
					dictionary[key] = value;
					this._store = dictionary;
				}
			}
			return value;
		}

		private Dictionary<TKey, TValue> _store;

		private readonly object _lock = new object();

		private readonly Func<TKey, TValue> _creator;
	}
}
