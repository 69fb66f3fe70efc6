/*
 * Keeps an in-memory cache of the rows of one table, where each row holds a serialized object in
 * its "json" column. All is filled on first use by deserializing each row and attaching its
 * Record, and Lookups index those values by Id. Create, Sync and Receive write to both the table
 * and the cache, and Delete removes from both and notifies Lookups.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public abstract class Serializables<T> where T : Serializable
{
    public Serializables(Database database, string tableName)
    {
        Table = database.Tables.GetOrCreate(tableName);
        _All = new(AllGetter);
        // Lookups read All.Values, so they are invalidated after bulk changes to All, as
        // OnSyncCompleted and ClearCache do.
        _Lookups = new Lazy<ItemsLookups<T>>(() => new ItemsLookups<T>(() => All.Values, i => i.Id));
    }

    public DatabaseTable Table { get; }

    private Cached<ConcurrentDictionary<int, T>> _All { get; }

    public ConcurrentDictionary<int, T> All => _All.Value;

    private ConcurrentDictionary<int, T> AllGetter()
    {
        var dict = new ConcurrentDictionary<int, T>();
        Table.Records.Fetch("", d => CreateInstance(d)!).Process(item =>
        {
            // Rows that fail to deserialize come back null and are skipped, as are objects with an
            // Id of zero or less.
            if (item != null && item.Id > 0)
            {
                dict.TryAdd(item.Id, item);
            }
        });

        return dict;
    }

    private Lazy<ItemsLookups<T>> _Lookups { get; }

    public ItemsLookups<T> Lookups => _Lookups.Value;

    public bool Get(int id, out T? item)
    {
        return All.TryGetValue(id, out item);
    }

    public virtual bool Deserialize(Record record, out T? data, out string? errorMessage)
    {
        try
        {
            data = JsonConvert.DeserializeObject<T>(record.Get("json"));
            if (data == null)
            {
                errorMessage = "data is null after serialization";
                return false;
            }

            errorMessage = null;
            return true;
        }
        catch (Exception ex)
        {
            data = null;
            errorMessage = ex.Message;
            return false;
        }
    }

    private T? CreateInstance(Record record)
    {
        if (Deserialize(record, out var data, out var errorMessage))
        {
            data!.Record = record;
            return data;
        }

        return null;
    }


    public void Refresh()
    {
        _All.Invalidate();
    }

    public virtual bool Create(T item, out string? errorMessage)
    {
        var dict = new Dictionary<string, string>
        {
            { "id", item.Id.ToString() },
            { "json", item.ToJson() }
        };

        if (!Table.Insert(dict, true, out var record, out errorMessage))
        {
            return false;
        }

        item.Record = record!;
        // The item is cached only after the insert succeeds; if that Id is already cached, TryAdd
        // keeps the cached object.
        All.TryAdd(item.Id, item);
        return true;
    }

    public virtual string PluralItemsLabel()
    {
        return GetType().Name;
    }

    public void Sync(T[]? itemsFromServer, Action<double, string> logger)
    {
        if (itemsFromServer == null)
        {
            // A null list returns early, but an empty array syncs nothing and then deletes every
            // cached item, because none of them appears in synced.
            return;
        }

        var synced = new ConcurrentDictionary<int, T>();
        itemsFromServer.ForEach(pct => logger(pct, $"Syncing {PluralItemsLabel()}..."), item =>
        {
            // Server items with an Id of zero or less are neither stored nor recorded in synced.
            if (item.Id > 0)
            {
                CreateOrUpdate(item);
                synced.TryAdd(item.Id, item);
            }
        });

        var deleteItems = new List<T>();
        foreach (var item in All.Values.ToArray())
        {
            if (!synced.ContainsKey(item.Id))
            {
                deleteItems.Add(item);
            }
        }

        if (deleteItems.Count > 0)
        {
            Delete(deleteItems.Select(i => i.Id).ToArray());
        }

        OnSyncCompleted();
    }

    private void CreateOrUpdate(T itemFromServer)
    {
        if (All.TryGetValue(itemFromServer.Id, out var dbItem))
        {
            // The server copy takes over the existing record, writes its JSON into it and replaces
            // the cached object, so earlier references no longer match All.
            itemFromServer.Record = dbItem.Record;
            itemFromServer.Update();
            All.TryUpdate(itemFromServer.Id, itemFromServer, dbItem);
        }
        else
        {
            Create(itemFromServer, out _);
        }
    }

    public virtual void OnSyncCompleted()
    {
        Lookups.Invalidate();
    }

    public virtual void OnSynced(T item)
    {
    }

    internal virtual void Receive(T itemFromServer)
    {
        CreateOrUpdate(itemFromServer);
    }

    /// <summary>
    /// Returns the same items it was given, after each one has been created or updated.
    /// </summary>
    internal virtual T[] Receive(T[] datas)
    {
        var update = new List<T>();
        foreach (var data in datas)
        {
            CreateOrUpdate(data);
            update.Add(data);
        }

        return update.ToArray();
    }

    public void Delete(int id)
    {
        // The table row is deleted first, and Lookups are told only when the id was cached.
        Table.Delete(id);
        if (All.TryRemove(id, out var item))
        {
            Lookups.OnDelete(item);
        }
    }

    public void Delete(int[] ids)
    {
        Table.Delete(ids);
        foreach (var id in ids)
        {
            if (All.TryRemove(id, out var item))
            {
                Lookups.OnDelete(item);
            }
        }
    }

    public void ClearCache()
    {
        // Deletes every cached row from the table as well, not just the in-memory copies.
        Delete(All.Keys.ToArray());
        All.Clear();
        Lookups.Invalidate();
    }
}
