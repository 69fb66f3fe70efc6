/*
 * Declares category contracts over OfItem items: get by id, enumerate, delete with an error
 * message and reorder; the xref variant adds add, remove and contains checks.
 */
using System.Collections;
using System.Collections.Concurrent;
using Selmelio.Database.SqlStatements;

namespace Selmelio.Database.Collections
{
	public interface iItemsCategory<T> where T : OfItem
	{
		T Get(int id);

		IEnumerable<T> All { get; }

		bool Delete(T item, out string errorMessage);

		void SetListOrder(T item, T before);
	}

	public interface iOfItemsCategoryXrefs<T> :
		iOfItemsCategory<T>
		where T : OfItem
	{
		void Add(T item);

		bool Remove(T item, out string errorMessage);

		bool Contains(T item);

		bool Contains(int id);
	}

	public interface iOfItemsCategory<T> :
		iItemsCategory<T>,
		iOfItemsCategory
		where T : OfItem
	{
		void ClearCache();

		OfItems<T> Master { get; }
	}

	/// <summary>
	/// This non-generic base lets categories of any item type be invalidated through one type.
	/// </summary>
	public interface iOfItemsCategory
	{
		void Invalidate();
	}

}
