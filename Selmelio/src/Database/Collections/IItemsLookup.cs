/*
 * Declares lookup contracts over class items: callbacks for create, update, delete and refresh
 * keep an index in step with changes, keyed lookups map one key to one item, and grouped lookups
 * map one key to many items.
 */
using Selmelio.Database.SqlStatements;
using System.Collections.Concurrent;

namespace Selmelio.Database.Collections
{
	public interface IItemsLookup<T> where T : class
	{
		public void OnCreate(T item);

		public void OnUpdate(T item);

		public void Invalidate();

		public void OnRefresh();

		public void OnDelete(T item);

		public void OnDelete(T[] items);
	}

	public interface IDbItemsLookup
	{
		public void Invalidate();
	}

	public interface IItemsLookup<T, TKey> : IItemsLookup<T> where T : class
	{
		public bool ContainsKey(TKey key);

		public bool TryGetValue(TKey key, out T item);

		public TKey[] Keys();
	}

	public interface IItemsLookupGroup<T, TKey> : IItemsLookup<T> where T : class
	{
		public bool TryGetValue(TKey key, out T[] items);

		public bool TryGetDictionary(TKey key, out ConcurrentDictionary<int, T> d);
		
		public TKey[] Keys();

		public int Count(TKey key);

		public bool ContainsKey(TKey key);

		/// <summary>
		/// Function that maps an item to its group key.
		/// </summary>
		public Func<T, TKey> KeyGetter { get; }
	}
}
