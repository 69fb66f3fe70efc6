/*
 * Keeps one row per known concrete type. The constructor builds a lookup on the type-name column
 * and calls the abstract Create(Type), in FullName order, for each type in Types that has no row
 * yet. TryGet queries the row for a given type and returns it cast to that type. No default type
 * is passed, so records whose type name is empty or not in Types are dropped from queries.
 */
using System.Collections.Concurrent;
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public abstract class DbItemsAbstractSingletons<T, TModel>
    : DbItemsAbstracts<T, TModel> where T : DbItem where TModel : DbItemData<T>
{
    protected abstract T Create(Type type);

    /// <summary>
    /// CreateSingletons runs in this constructor, so a subclass's Create(Type) runs before the
    /// subclass constructor body has set its own members.
    /// </summary>
    public DbItemsAbstractSingletons(Ado.Database database, string tableName) : base(database, tableName, null)
    {
        ByType = Lookups.Create<string>(TypeNameKey);
        CreateSingletons();
    }

    private DbItemsLookup<string> ByType { get; }

    private void CreateSingletons()
    {
        ConcurrentDictionary<string, Type> types = [];
        foreach (var type in Types.Values.ToArray())
        {
            if (!ByType.TryGetValue(type.FullName, out var _))
            {
                types.TryAdd(type.FullName, type);
            }
        }
        foreach (var type in types.Values.OrderBy(t => t.FullName!).ToArray())
        {
            Create(type);
        }
    }

    public bool TryGet<TItem>(out TItem? item)
        where TItem : T
    {
        var dict = new Dictionary<string, string>()
        {
            { TypeNameKey, typeof(TItem).FullName! }
        };
        // Queries the table directly rather than through the ByType cache.
        var items = base.Query(dict);
        if (items.Length == 0)
        {
            item = default;
            return false;
        }
        item = items[0] as TItem;
        // False when the row's instance is not a TItem, e.g. when CreateInstance returned null.
        if (item is null) return false;
        return true;
    }
}
