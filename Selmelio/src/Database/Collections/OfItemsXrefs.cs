/*
 * Stores link rows between two kinds of item, each row carrying the two item ids in the columns
 * named by Item1Key and Item2Key. Three lookups built in the constructor index rows by first id,
 * by second id and by the combined pair key, and the queries here go through them. Removing a link
 * sets IsEnabled to false (the single-pair Remove also calls Delete), so reads such as IsLinked,
 * AllFor and Join filter on IsEnabled, and Add revives a disabled row for a pair rather than
 * creating another.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

/// <summary>
/// Newtonsoft.Json setting: items of this collection are written as references, and reference loops
/// are skipped during serialization.
/// </summary>
[JsonObject(ItemIsReference = true, ItemReferenceLoopHandling = ReferenceLoopHandling.Ignore)]
public abstract class OfItemsXrefs<T1, T2, TItem> : OfItems<TItem> where T1 : OfItem where T2 : OfItem where TItem : OfItemXref<T1, T2>
{
    public string Item1Key { get; }
    public string Item2Key { get; }

    private static string GetKey(int item1Id, int item2Id)
    {
        // Pair key; for example, ids 3 and 8 give "3_8". Order matters, so the first-side id must
        // come first.
        return $"{item1Id}_{item2Id}";
    }

    private string ToKey(TItem v)
    {
        return GetKey(v.Data.Get<int>(Item1Key), v.Data.Get<int>(Item2Key));
    }

    public OfItemsXrefs(Database database, string tableName, string item1Key, string item2Key) : base(database, tableName)
    {
        Item1Key = item1Key;
        Item2Key = item2Key;
        For1Lookup = Lookups.CreateGroup(v => v.Data.Get<int>(Item1Key));
        For2Lookup = Lookups.CreateGroup(v => v.Data.Get<int>(Item2Key));
        // ByKeyLookup returns a single row per pair key, while the two group lookups can hold many
        // rows per id.
        ByKeyLookup = Lookups.Create(v => ToKey(v), null, null);
    }

    public OfItemsLookupGroup<int> For1Lookup { get; }
    public OfItemsLookupGroup<int> For2Lookup { get; }

    private OfItemsLookup<string> ByKeyLookup { get; }

    /// <summary>
    /// This overload and the other argument-swapped ones below let callers pass the two items in
    /// either order.
    /// </summary>
    public bool IsLinked(T2 item2, T1 item1) => IsLinked(item1, item2);

    public bool IsLinked(T1 item1, T2 item2)
    {
        if (!Get(item1, item2, out var xref))
        {
            return false;
        }

        // A row that exists but is disabled counts as not linked.
        return xref.IsEnabled;
    }

    public IEnumerable<TItem> AllFor(T1 item)
    {
        if (For1Lookup.TryGetValue(item.Id, out var values))
        {
            return values.Where(i => i.IsEnabled);
        }

        return [];
    }

    public IEnumerable<TItem> AllFor(T2 item)
    {
        if (For2Lookup.TryGetValue(item.Id, out var values))
        {
            return values.Where(i => i.IsEnabled);
        }

        return [];
    }

    private TItem Create(T1 item1, T2 item2)
    {
        return Create(new Dictionary<string, string>
        {
            { "active", "1" },
            { Item1Key, item1.Id.ToString() },
            { Item2Key, item2.Id.ToString() }
        });
    }

    public bool Get(T1 item1, T2 item2, out TItem xref)
    {
        return ByKeyLookup.TryGetValue(GetKey(item1.Id, item2.Id), out xref);
    }

    public TItem Add(T1 item1, T2 item2)
    {
        // An existing row for the pair is reused and re-enabled, so adding the same pair twice
        // returns the same row.
        if (Get(item1, item2, out var xref))
        {
            if (!xref.IsEnabled)
            {
                xref.IsEnabled = true;
            }

            return xref;
        }

        return Create(item1, item2);
    }

    public TItem Add(T2 item2, T1 item1)
    {
        return Add(item1, item2);
    }

    public void Add(T1 item1, T2[] item2s)
    {
        foreach (var item2 in item2s)
        {
            Add(item1, item2);
        }
    }

    public void Add(T2 item2, T1[] item1s)
    {
        foreach (var item1 in item1s)
        {
            Add(item1, item2);
        }
    }

    public bool Remove(T2 item2, T1 item1, out string? errorMessage)
    {
        return Remove(item1, item2, out errorMessage);
    }

    public bool Remove(T1 item1, T2 item2, out string? errorMessage)
    {
        if (!Get(item1, item2, out var xref))
        {
            errorMessage = null;
            // A missing or already disabled link counts as removed successfully, with no error
            // message.
            return true;
        }

        if (!xref.IsEnabled)
        {
            errorMessage = null;
            return true;
        }

        xref.IsEnabled = false;
        // The row is disabled before Delete, so even if Delete fails it reads as unlinked.
        return Delete(xref, out errorMessage);
    }

    public void Remove(T1 item1, T2[] item2s)
    {
        if (!For1Lookup.TryGetValue(item1.Id, out var values))
        {
            return;
        }

        foreach (var item2 in item2s)
        {
            // The batch removals only set IsEnabled to false and do not call Delete; ToArray
            // collects the matches before any row is changed.
            foreach (var xref in values.Where(x => x.Data.Get<int>(Item2Key) == item2.Id && x.IsEnabled).ToArray())
            {
                xref.IsEnabled = false;
            }
        }
    }

    internal void Remove(T1 item1, int[] item2s)
    {
        if (!For1Lookup.TryGetValue(item1.Id, out var values))
        {
            return;
        }

        foreach (var id in item2s)
        {
            foreach (var xref in values.Where(x => x.Data.Get<int>(Item2Key) == id && x.IsEnabled).ToArray())
            {
                xref.IsEnabled = false;
            }
        }
    }

    public void Remove(T2 item2, T1[] item1s)
    {
        if (!For2Lookup.TryGetValue(item2.Id, out var values))
        {
            return;
        }

        foreach (var item1 in item1s)
        {
            foreach (var xref in values.Where(x => x.Data.Get<int>(Item1Key) == item1.Id && x.IsEnabled))
            {
                xref.IsEnabled = false;
            }
        }
    }

    internal void Remove(T2 item2, int[] item1s)
    {
        if (!For2Lookup.TryGetValue(item2.Id, out var values))
        {
            return;
        }

        foreach (var id in item1s)
        {
            foreach (var xref in values.Where(x => x.Data.Get<int>(Item1Key) == id && x.IsEnabled))
            {
                xref.IsEnabled = false;
            }
        }
    }

    public ConcurrentDictionary<int, T1> Join(T2 forItem, OfItems<T1> master)
    {
        if (!For2Lookup.TryGetValue(forItem.Id, out var values))
        {
            // A forItem with no link rows yields an empty dictionary.
            return [];
        }

        var joined = new ConcurrentDictionary<int, T1>();
        values.Process(x =>
        {
            // Only enabled rows whose other id is present in master.All are included, and TryAdd
            // keeps one entry per item id.
            if (x.IsEnabled && master.All.TryGetValue(x.Data.Get<int>(Item1Key), out var item1))
            {
                joined.TryAdd(item1.Id, item1);
            }
        });

        return joined;
    }

    public ConcurrentDictionary<int, T2> Join(T1 forItem, OfItems<T2> master)
    {
        if (!For1Lookup.TryGetValue(forItem.Id, out var values))
        {
            return [];
        }

        var joined = new ConcurrentDictionary<int, T2>();
        values.Process(x =>
        {
            if (x.IsEnabled && master.All.TryGetValue(x.Data.Get<int>(Item2Key), out var item2))
            {
                joined.TryAdd(item2.Id, item2);
            }
        });

        return joined;
    }
}

[JsonObject(ItemIsReference = true, ItemReferenceLoopHandling = ReferenceLoopHandling.Ignore)]
public abstract class OfItemXref<T1, T2, T3>(Record data) : OfItem(data);

/// <summary>
/// Base for link rows between two item types; OfItemsXrefs requires its TItem to derive from this
/// with the same T1 and T2.
/// </summary>
[JsonObject(ItemIsReference = true, ItemReferenceLoopHandling = ReferenceLoopHandling.Ignore)]
public abstract class OfItemXref<T1, T2>(Record data) : OfItem(data);
