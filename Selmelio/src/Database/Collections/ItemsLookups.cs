/*
 * Registers every lookup and lookup group over one item source, along with cached derived values
 * that depend on it. Each factory method builds a lookup that shares the same Master, and groups
 * also share IdGetter, then adds it to All so that later change notifications reach it. OnCreate,
 * OnDelete and Invalidate forward to every registered lookup and then drop every cached value, to
 * be recomputed on its next read. OnUpdate forwards to the lookups but leaves the cached values as
 * they are.
 */
using System.Collections.Concurrent;
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public class ItemsLookups<T> where T : class
{
    public ItemsLookups(Func<IEnumerable<T>> master, Func<T, int> idGetter)
    {
        Master = master;
        IdGetter = idGetter;
    }

    private Func<IEnumerable<T>> Master { get; }
    private Func<T, int> IdGetter { get; }
    /// <summary>
    /// Loops iterate a ToArray snapshot, so a lookup registered during a notification does not
    /// receive that notification.
    /// </summary>
    internal ConcurrentBag<IItemsLookup<T>> All { get; } = [];
    private ConcurrentBag<Cached> CachedLookups { get; } = [];

    /// <summary>
    /// Unlike the group factories, the single-value lookups are not given IdGetter.
    /// </summary>
    public ItemsLookup<T, string> Create(Func<T, string> keyGetter, Func<string, string>? keyNormalizer = null, Func<string, bool>? keyValidator = default)
    {
        var value = new ByStringLookup<T>(Master, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }
    public ItemsLookup<T, int> Create(Func<T, int> keyGetter, Func<int, int>? keyNormalizer = null, Func<int, bool>? keyValidator = default)
    {
        var value = new ByIntegerLookup<T>(Master, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    public ItemsLookup<T, TKey> Create<TKey>(Func<T, TKey> keyGetter, Func<TKey, TKey>? keyNormalizer = null, Func<TKey, bool>? keyValidator = default)
    {
        var value = new ItemsLookup<T, TKey>(Master, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    public ItemsLookupGroup<T, string> CreateGroup(Func<T, string> keyGetter, Func<string, string>? keyNormalizer = null, Func<string, bool>? keyValidator = default)
    {
        var value = new ByStringLookupGroup<T>(Master, IdGetter, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    /// <summary>
    /// Validator-only overload; keys are used without normalizing.
    /// </summary>
    public ItemsLookupGroup<T, int> CreateGroup(Func<T, int> keyGetter, Func<int, bool>? keyValidator = default)
    {
        var value = new ByIntegerLookupGroup<T>(Master, IdGetter, keyGetter, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    /// <summary>
    /// Passing true replaces the default validator, which rejects 0, with one that accepts every
    /// key. Passing false leaves it null so the default applies: an item with key 0 is then indexed
    /// only when allowZeroValues is true.
    /// </summary>
    public ItemsLookupGroup<T, int> CreateGroup(Func<T, int> keyGetter, bool allowZeroValues, Func<int, int>? keyNormalizer = null)
    {
        Func<int, bool>? keyValidator = default;
        if (allowZeroValues)
        {
            keyValidator = _ => true;
        }
        var value = new ByIntegerLookupGroup<T>(Master, IdGetter, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    public ItemsLookupGroup<T, int> CreateGroup(Func<T, int> keyGetter, Func<int, int>? keyNormalizer = default, Func<int, bool>? keyValidator = default)
    {
        var value = new ByIntegerLookupGroup<T>(Master, IdGetter, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    public ItemsLookupGroup<T, int> CreateGroup(Func<T, int> keyGetter)
    {
        var value = new ByIntegerLookupGroup<T>(Master, IdGetter, keyGetter);
        All.Add(value);
        return value;
    }

    public ItemsLookupGroup<T, TKey> CreateGroup<TKey>(Func<T, TKey> keyGetter, Func<TKey, TKey>? keyNormalizer = default, Func<TKey, bool>? keyValidator = default)
    {
        var value = new ItemsLookupGroup<T, TKey>(Master, IdGetter, keyGetter, keyNormalizer: keyNormalizer, keyValidator: keyValidator);
        All.Add(value);
        return value;
    }

    public void OnCreate(T item)
    {
        foreach(var lookup in All.ToArray())
        {
            lookup.OnCreate(item);
        }
        ClearCachedLookups();
    }

    public void OnUpdate(T item)
    {
        foreach (var lookup in All.ToArray())
        {
            lookup.OnUpdate(item);
        }
    }

    public void OnDelete(T item)
    {
        foreach (var lookup in All.ToArray())
        {
            lookup.OnDelete(item);
        }
        ClearCachedLookups();
    }

    /// <summary>
    /// Ten or more items trigger a full invalidation instead of per-item removal. For example,
    /// deleting 10 items drops every index, while deleting 9 patches each lookup.
    /// </summary>
    public void OnDelete(T[] items)
    {
        if (items.Length > 9)
        {
            Invalidate();
            return;
        }
        foreach (var lookup in All.ToArray())
        {
            lookup.OnDelete(items);
        }
        ClearCachedLookups();
    }

    /// <summary>
    /// A refresh rebuilds everything lazily rather than patching.
    /// </summary>
    public void OnRefresh()
    {
        Invalidate();
    }

    public void Invalidate()
    {
        foreach (var lookup in All.ToArray())
        {
            lookup.Invalidate();
        }
        ClearCachedLookups();
    }

    public void ClearCachedLookups()
    {
        foreach(var cachedLookup in CachedLookups.ToArray())
        {
            cachedLookup.Invalidate();
        }
    }

    /// <summary>
    /// The getter runs when the value is next read after creation or after ClearCachedLookups.
    /// </summary>
    public Cached<TLookup> AddCachedLookup<TLookup>(Func<TLookup> getter)
    {
        var value = new Cached<TLookup>(getter);
        CachedLookups.Add(value);
        return value;
    }
}
