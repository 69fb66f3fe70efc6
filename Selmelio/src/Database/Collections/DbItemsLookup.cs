/*
 * Finds items by the value of one column, and creates that column with TKey's type if it is
 * missing. TryGetValue caches found items by the value's string form until Invalidate clears them;
 * misses are not cached, so they query again. TryGetValues always queries and never caches.
 * Subclasses override GetQuery to add filters such as a parent id.
 */
using System.Collections.Concurrent;
using Selmelio.Core;
using Selmelio.Database.Ado;

namespace Selmelio.Database.Collections;

public class DbItemsLookup<TKey, TValue> : IDbItemsLookup where TValue : DbItem
{
    public DbItemsLookup(Ado.DatabaseTable table, string key, Func<Record, TValue> itemInitializer)
    {
        Table = table;
        Key = key;
        ItemInitializer = itemInitializer;
        table.CreateColumnIfNecessary<TKey>(key);
    }

    protected Ado.DatabaseTable Table { get; }
    protected string Key { get; }
    private Func<Record, TValue> ItemInitializer { get; }
    private ConcurrentDictionary<string, TValue> Cache { get; } = [];

    public bool TryGetValue(int v, out TValue? result)
    {
        // 0 is treated as "no key" and returns false without querying.
        if (v == 0)
        {
            result = default;
            return false;
        }
        return TryGetValue(v.ToString(), out result);
    }

    public bool TryGetValue(string v, out TValue? result)
    {
        if (v.IsEmpty())
        {
            result = default;
            return false;
        }
        // A cached hit returns the same object until Invalidate; DbItems.Delete triggers that for
        // lookups it registered.
        if (Cache.TryGetValue(v, out result)) { return true; }
        var records = Table.Query(GetQuery(v), 1).ToArray();
        if (records.Length == 0)
        {
            result = default;
            return false;
        }
        result = ItemInitializer(records[0]);
        // If two callers race on the same key, TryAdd keeps the first object in the cache, but
        // each caller gets back the item it built.
        Cache.TryAdd(v, result);
        return true;
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing matches.
    /// </summary>
    public bool TryGetValues(string v, out TValue[]? result)
    {
        var records = Table.Query(GetQuery(v)).ToArray();
        if (records.Length == 0)
        {
            result = null;
            return false;
        }
        result = records.Select(ItemInitializer).ToArray();
        return true;
    }

    public bool ContainsKey(string key) => TryGetValue(key, out var _);

    protected virtual Dictionary<string, string> GetQuery(string v)
    {
        return new Dictionary<string, string>
        {
            { Key, v }
        };
    }

    public void Invalidate()
    {
        Cache.Clear();
    }
}
