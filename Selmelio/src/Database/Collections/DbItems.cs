/*
 * Table-backed item collections. The base class resolves its table by name and runs the global
 * instantiation hooks. The generic class turns records into T through CreateInstance and caches
 * Get results by id, misses included. OnQuery refreshes cached ids with fresh objects. Create
 * inserts the model's values, builds the item and runs the model's OnCreate, deleting the row
 * again if that fails. Delete drops the id from the cache and clears every registered lookup.
 */
using System.Collections.Concurrent;
using Selmelio.Core;
using Selmelio.Database.Ado;

namespace Selmelio.Database.Collections;
public abstract class DbItems
{
    public static class Hooks
    {
        /// <summary>
        /// Each action runs inside the base constructor, before derived constructor bodies, so
        /// members set there (such as Lookups) are still null when the action sees the instance.
        /// </summary>
        public static ConcurrentBag<Action<DbItems>> OnInstantiated { get; } = [];

        internal static void _OnInstantiated(DbItems instance)
        {
            foreach (var action in OnInstantiated)
            {
                action.Invoke(instance);
            }
        }
    }

    protected DbItems(Ado.Database database, string tableName)
    {
        Table = database.Tables.GetOrCreate(tableName);
        Hooks._OnInstantiated(this);
    }

    public Ado.DatabaseTable Table { get; }
}

public class DbItems<T, TModel> : DbItems where T : DbItem where TModel : DbItemData<T>
{
    /// <summary>
    /// Stores null for ids found missing, so a miss is remembered and later Gets for that id return
    /// false without querying. Create does not add to this cache.
    /// </summary>
    private ConcurrentDictionary<int, T?> _GetCache { get; } = [];

    public DbItems(Ado.Database database, string tableName) : base(database, tableName)
    {
        Lookups = new DbItemsLookups(this);
    }

    public DbItemsLookups Lookups { get; }

    /// <summary>
    /// Keyed by Id. If two records share an id, TryAdd keeps the first.
    /// </summary>
    public ConcurrentDictionary<int, T> All()
    {
        var dictionary = new ConcurrentDictionary<int, T>();
        foreach (var item in Query((Dictionary<string, string>?)null))
        {
            dictionary.TryAdd(item.Id, item);
        }
        return dictionary;
    }

    /// <summary>
    /// The bool is matched as its integer string from ToInteger.
    /// </summary>
    public T[] Query(string columnName, bool value) => Query(columnName, value.ToInteger().ToString());
    private T[] Query(string columnName, string value)
    {
        return Query(new Dictionary<string, string>()
        {
            { columnName, value }
        });
    }
    public T[] Query(Dictionary<string, string>? query) => Query(query, null);
    public T[] Query(Dictionary<string, string>? query, string? orderByKey)
    {
        if (Table is null) { throw new Exception("Table is null"); }
        var list = new List<T>();
        foreach (var record in Table.Query(query, orderByKey))
        {
            var value = CreateInstance(record);
            // Records for which CreateInstance returns null, such as ones with an unknown type
            // name in DbItemsAbstracts, are left out of the result.
            if (value is not null) list.Add(value);
        }
        var all = list.ToArray();
        OnQuery(all);
        return all;
    }
    public T[] Query(string sqlStatement)
    {
        var list = new List<T>();
        foreach (var record in Table.Query(sqlStatement))
        {
            var value = CreateInstance(record);
            if (value is not null) list.Add(value);
        }
        var all = list.ToArray();
        OnQuery(all);
        return all;
    }

    public virtual AsyncResult<T> Create(TModel data)
    {
        if (!Table.Insert(data.ToCreate(), out var record, out var errorMessage))
        {
            return new AsyncResult<T>(errorMessage);
        }
        var result = CreateInstance(record);
        if (result is null) { return new AsyncResult<T>("[Create] newItem is null"); }
        // OnCreate runs on the stored item. A failure deletes the row and returns its message
        // instead of the item.
        var dataResult = data.OnCreate(result);
        if (!dataResult)
        {
            Delete(result, out _);
            return new AsyncResult<T>(dataResult.ErrorMessage);
        }
        return new AsyncResult<T>(result);
    }

    public T? Get(int id)
    {
        Get(id, out var value);
        return value;
    }
    public bool Get(int id, out T? item)
    {
        // Id 0 is treated as "no item": it returns false without querying or caching.
        if (id == 0)
        {
            item = default;
            return false;
        }
        if (_GetCache.TryGetValue(id, out item))
        {
            // A cached null is a remembered miss and returns false.
            return item is not null;
        }
        var dict = new Dictionary<string, string>
        {
            { "id", id.ToString() }
        };
        var items = Query(dict);
        if (items.Length == 0)
        {
            item = default;
            _GetCache[id] = item;
            return false;
        }
        item = items[0];
        _GetCache[id] = item;
        return true;
    }

    /// <summary>
    /// Only ids already in the cache are refreshed, so queries keep cached objects current but
    /// never grow the cache. Example: if Get(5) cached null and a later query returns id 5, the
    /// cache now holds that item.
    /// </summary>
    private void OnQuery(T?[] items)
    {
        foreach (var item in items)
        {
            if (_GetCache.ContainsKey(item.Id))
            {
                _GetCache[item.Id] = item;
            }
        }
    }

    public bool Update(T item, TModel data) => this.Update(item, data, out _);
    public bool Update(T item, TModel data, out string errorMessage)
    {
        var dict = data.ToUpdate(item);
        // An empty diff is reported as a failure: nothing is written and OnUpdate is not called.
        if (dict.Count == 0) { errorMessage = "[Update] no values to update"; return false; }

        if (!item.Data.Update(dict, out errorMessage))
        {
            return false;
        }
        data.OnUpdate(item);
        return true;
    }

    public bool Delete(T item, out string errorMessage)
    {
        // The cache and all lookups are cleared before the table delete, even when that delete
        // then fails.
        _GetCache.TryRemove(item.Id, out var _);
        Lookups.Invalidate();
        return Table.Delete(item.Data, out errorMessage);
    }
    public virtual bool Delete(T[] items, out string errorMessage)
    {
        // Every item is tried; a failure leaves false and the message of the last failed item.
        errorMessage = null!;
        var result = true;
        foreach (var item in items)
        {
            if (!Delete(item, out var error))
            {
                errorMessage = error;
                result = false;
            }
        }
        return result;
    }
    public virtual T? CreateInstance(Record record)
    {
        // T must have a public constructor taking a Record, or Activator throws.
        return Activator.CreateInstance(typeof(T), record) as T;
    }

    /// <summary>
    /// Draws random tokens until a query finds no row with that value in the column. The token is
    /// not written here, so the caller must store it.
    /// </summary>
    public string GenerateNewToken(string column, int length)
    {
        var token = length.RandomString();
        var query = new Dictionary<string, string>()
        {
            { column, token }
        };
        var tokenResults = Query(query);
        while (tokenResults.Length != 0)
        {
            token = length.RandomString();
            query[column] = token;
            tokenResults = Query(query);
        }
        return token;
    }

    public class DbItemsLookup<TKey> : Selmelio.Database.Collections.DbItemsLookup<TKey, T>
    {
        public DbItemsLookup(DbItems<T, TModel> master, string key) : base(master.Table, key, master.CreateInstance)
        {
        }
    }
    public class DbItemsLookups
    {
        /// <summary>
        /// Every lookup made through Create is kept here so that Invalidate, called from Delete,
        /// can clear its cache.
        /// </summary>
        private ConcurrentBag<IDbItemsLookup> All { get; } = [];

        public DbItemsLookups(DbItems<T, TModel> master)
        {
            Master = master;
        }
        private DbItems<T, TModel> Master { get; }

        public DbItems<T, TModel>.DbItemsLookup<TKey> Create<TKey>(string key)
        {
            var value = new DbItems<T, TModel>.DbItemsLookup<TKey>(Master, key);
            All.Add(value);
            return value;
        }

        public void Invalidate()
        {
            foreach (var lookup in All.ToArray())
            {
                lookup.Invalidate();
            }
        }
    }
}
