/*
 * Keeps the children of one parent item as a cached view over a shared master collection.
 * LookupGetter takes the master's group for the parent id and keys those items by a normalized
 * child id, and the ordered, displayable and indexed views are all derived from that Lookup.
 * Create, Update and Delete go to the master first and then patch the Lookup, the secondary
 * indexes in Lookups and the cached arrays. The master also calls back on create, update, delete,
 * list-order change and refresh, and each callback does nothing until the Lookup has been built,
 * because the first read then builds it from the master group. List orders for new children come
 * from a cached counter guarded by the same lock that SetListOrder uses.
 */
using Selmelio.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Selmelio.Database.Collections.ByString;

/// <summary>
/// TParent is the owner and T items live in TMaster; a child belongs here when the master lookup
/// group's key for it equals ParentId.
/// </summary>
public abstract class OfItemChildren<TParent, TMaster, T, TModel> where TParent : OfItem
                                                                  where TMaster : OfItems<T, TModel>
                                                                  where T : OfItem
                                                                  where TModel : OfItemModel<T>
{
    /// <summary>
    /// Identity by default. Passing null to the second constructor keeps this default. Applied to
    /// every child id and to the ids given to Get and Contains.
    /// </summary>
    internal Func<string, string> KeyNormalizer { get; } = key => key;

    /// <summary>
    /// The master lookup group is evaluated once here and kept. The child id getter is wrapped so a
    /// null id becomes empty and then passes through KeyNormalizer, which the wrapper reads on each
    /// call, so a normalizer set later by the second constructor still applies.
    /// </summary>
    public OfItemChildren(
        TParent parent,
        TMaster master,
        Func<TMaster, OfItems<T>.OfItemsLookupGroup<string>> lookup,
        Func<TParent, string> parentIdGetter,
        Func<T, string> childIdGetter
    )
    {
        Parent = parent;
        Master = master;
        ChildIdGetter = item => KeyNormalizer(childIdGetter(item) ?? string.Empty);
        ParentIdGetter = parentIdGetter;

        _Lookup = new(LookupGetter);
        // Lazy with thread-safe initialization, so concurrent first reads of Lookups share one
        // registry.
        _Lookups = new(() => new(this), true);
        _Displayable = new(DisplayableGetter);
        _Ordered = new(OrderedGetter);

        Master.Subscribe(CreateMasterCallback());

        Master = master;
        MasterLookup = lookup(master);

        // ById indexes the children by their integer Id through the integer overload, which treats
        // 0 as no key; OnMasterDelete uses it to turn deleted ids back into items.
        ById = Lookups.Create(i => i.Id);
    }

    public OfItemChildren(
        TParent parent,
        TMaster master,
        Func<TMaster, OfItems<T>.OfItemsLookupGroup<string>> lookup,
        Func<TParent, string> parentIdGetter,
        Func<T, string> childIdGetter,
        Func<string, string> keyNormalizer
    ) : this(parent, master, lookup, parentIdGetter, childIdGetter)
    {
        // Runs after the chained constructor, so the wrapped child id getter, Get and Contains all
        // pick this normalizer up; the index lookups take their own normalizers and are not
        // affected.
        if (keyNormalizer != null) KeyNormalizer = keyNormalizer;
    }

    public OfItems<T, TModel> Master { get; }

    private OfItems<T>.OfItemsLookupGroup<string> MasterLookup { get; }
    public TParent Parent { get; }

    /// <summary>
    /// Computed on each read through ParentIdGetter, so LookupGetter and IsMatch see the parent's
    /// current id.
    /// </summary>
    public string ParentId => ParentIdGetter(Parent);

    internal Func<TParent, string> ParentIdGetter { get; }
    internal Func<T, string> ChildIdGetter { get; }
    private Lazy<OfItemsLookups> _Lookups { get; }
    public OfItemsLookups Lookups => _Lookups.Value;

    /// <summary>
    /// Builds the Lookup from the master group for ParentId. No group gives an empty dictionary,
    /// children whose normalized id is empty are skipped, and when two children share an id the one
    /// enumerated last wins, since the indexer overwrites.
    /// </summary>
    internal ConcurrentDictionary<string, T> LookupGetter()
    {
        if (!MasterLookup.TryGetDictionary(ParentId, out var master)) return [];

        var dict = new ConcurrentDictionary<string, T>();

        foreach (var item in master)
        {
            var key = ChildIdGetter(item.Value);
            if (key.IsEmpty()) continue;

            dict[key] = item.Value;
        }

        return dict;
    }

    /// <summary>
    /// KeyNormalizer is not applied here, unlike in Get and Contains.
    /// </summary>
    public bool IsEqual(string key1, string key2) => key1 == key2;

    #region ListOrder

    /// <summary>
    /// <para>
    /// We actually want the handler to call ChildModel.ListOrders.Update("Key")
    /// We also want to make this easy for default, while being flexible.
    /// This controls the Key used by ListOrders.
    /// </para>
    /// </summary>
    public string ListOrderKey { get; set; } = DefaultListOrderKey;
    public const string DefaultListOrderKey = "listorder";

    /// <summary>
    /// Cache of the highest list order handed out; cleared only by ClearCache, not by
    /// InvalidateArrays or SetListOrder.
    /// </summary>
    int? _LastListOrder;

    /// <summary>
    /// Cached after the first call until the cache is cleared. With no children the last order is
    /// 0, so the first child gets 1. Otherwise it is read from the last item in Ordered.
    /// </summary>
    private int LastListOrder()
    {
        if (_LastListOrder.HasValue) return _LastListOrder.Value;

        if (Ordered.Length == 0)
        {
            _LastListOrder = 0;
            return 0;
        }
        else
        {
            // OrderedGetter sorts ascending by this key, so the last item holds the largest order.
            _LastListOrder = Ordered[Ordered.Length - 1].ListOrders.Get(ListOrderKey);
        }

        return _LastListOrder.Value;
    }

    /// <summary>
    /// Runs under SetListOrderLocker so two creates never get the same number: with a last order of
    /// 5 the next calls return 6, then 7, without rereading Ordered.
    /// </summary>
    private int GetNextListOrder()
    {
        lock (SetListOrderLocker)
        {
            var listOrder = LastListOrder() + 1;
            _LastListOrder = listOrder;
            return listOrder;
        }
    }

    #endregion

    #region CREATE

    public virtual T Create(TModel itemData)
    {
        var item = Master.Create(itemData);
        // A child with an empty id is left out of Lookup, as a rebuild leaves it out.
        if (!ChildIdGetter(item).IsEmpty()) Lookup.TryAdd(ChildIdGetter(item), item);
        // TryAdd above leaves an item already stored under the same id in place. Lookups.OnCreate
        // also clears the registry's cached lookups. The list order is set after this and the
        // arrays are invalidated last, so the next read of Ordered sorts the new child at the end.
        Lookups.OnCreate(item);

        item.ListOrders.Update(ListOrderKey, GetNextListOrder());

        InvalidateArrays();

        return item;
    }

    /// <summary>
    /// Empty input returns at once without touching the master. Each item gets its own next list
    /// order in input order, so with a last order of 3 a batch of two gets 4 and 5. The arrays are
    /// invalidated once, after the loop.
    /// </summary>
    public virtual T[] Create(TModel[] itemDatas)
    {
        if (itemDatas.Length == 0) return [];
        List<T> items = [];

        foreach (var itemData in itemDatas)
        {
            var item = Master.Create(itemData);
            if (!ChildIdGetter(item).IsEmpty()) Lookup.TryAdd(ChildIdGetter(item), item);
            Lookups.OnCreate(item);

            item.ListOrders.Update(ListOrderKey, GetNextListOrder());

            items.Add(item);
        }

        InvalidateArrays();
        return items.ToArray();
    }

    #endregion

    #region UPDATE

    /// <summary>
    /// A rejected update returns false and leaves the indexes untouched. An accepted one only
    /// refreshes the secondary indexes, not the Lookup keys or the cached arrays.
    /// </summary>
    public virtual bool Update(T item, TModel data)
    {
        if (!Master.Update(item, data)) return false;
        Lookups.OnUpdate(item);
        return true;
    }

    #endregion

    #region MASTER_CALLBACK

    private OfItemOnCrud<T> CreateMasterCallback() =>
        new(OnMasterCreate, OnMasterUpdate, OnMasterDelete, OnMasterListOrderItemUpdated, OnMasterRefresh);

    internal virtual void OnMasterCreate(T item)
    {
        // An unbuilt Lookup holds nothing that could be stale; its first read builds it from the
        // master group.
        if (!_Lookup.IsValueCreated) return;

        // Items of another parent, or with an empty child id, are ignored, as LookupGetter ignores
        // them.
        if (IsMatch(item) && !ChildIdGetter(item).IsEmpty())
        {
            Lookup.TryAdd(ChildIdGetter(item), item);
            Lookups.OnCreate(item);

            InvalidateArrays();
            ClearLegacyLookups();
        }
    }

    /// <summary>
    /// Compares the master group's own key for the item with ParentId by plain string equality.
    /// </summary>
    public virtual bool IsMatch(T item) => MasterLookup.KeyGetter(item) == ParentId;

    internal virtual void OnMasterUpdate(T item)
    {
        if (!_Lookup.IsValueCreated) return;

        // Contains scans the Lookup's values by equality, so this check grows with the number of
        // children. A child already known here only refreshes the indexes; its Lookup key and the
        // arrays stay.
        if (IsMatch(item))
        {
            // A child that now belongs to this parent joins it as a created one does.
            if (!Lookup.Values.Contains(item))
                OnMasterCreate(item);
            else
                Lookups.OnUpdate(item);
        }
        else if (Lookup.TryRemove(ChildIdGetter(item), out var removed))
        {
            // A child whose parent key no longer matches this parent is dropped from Lookup, the
            // indexes and the arrays.
            Lookups.OnDelete(removed);
            InvalidateArrays();
            ClearLegacyLookups();
        }
    }

    /// <summary>
    /// Ids are resolved through ById before Lookups.OnDelete runs, which matters because ById is
    /// one of those indexes and loses the id once notified. Ids that are not among this parent's
    /// children are skipped, and the arrays and registered caches are cleared once, only when
    /// something was removed.
    /// </summary>
    public virtual void OnMasterDelete(int[] ids)
    {
        if (!_Lookup.IsValueCreated) return;

        bool invalidate = false;

        foreach (var id in ids)
        {
            if (ById.TryGetValue(id, out var item) && Lookup.TryRemove(ChildIdGetter(item), out var value))
            {
                Lookups.OnDelete(value);
                invalidate = true;
            }
        }

        if (invalidate)
        {
            InvalidateArrays();
            ClearLegacyLookups();
        }
    }

    /// <summary>
    /// Only the ordering changed, so the Lookup and the indexes stay as they are; the arrays are
    /// rebuilt only if the item is a child here. The cached last list order is not touched.
    /// </summary>
    internal virtual void OnMasterListOrderItemUpdated(T item)
    {
        if (!_Lookup.IsValueCreated) return;

        if (Lookup.ContainsKey(ChildIdGetter(item))) InvalidateArrays();
    }

    internal virtual void OnMasterRefresh() => Invalidate();

    #endregion

    #region LOOKUPS

    /// <summary>
    /// Drops the arrays, the Lookup with the cached last order, every index and every registered
    /// cache, so the next read rebuilds them from the master. Nothing happens while the Lookup is
    /// unbuilt.
    /// </summary>
    public virtual void Invalidate()
    {
        if (!_Lookup.IsValueCreated) return;

        InvalidateArrays();
        ClearCache();
        Lookups.OnRefresh();
        ClearLegacyLookups();
    }

    internal bool IsLookupCreated() => _Lookup.IsValueCreated;

    private Cached<ConcurrentDictionary<string, T>> _Lookup { get; }

    public ConcurrentDictionary<string, T> Lookup => _Lookup.Value;

    private OfItemsLookup<int> ById { get; }


    /// <summary>
    /// Resets the cached last list order even when the Lookup is unbuilt. The index caches are left
    /// as they are; Invalidate clears them as well.
    /// </summary>
    public virtual void ClearCache()
    {
        _LastListOrder = null;
        if (!_Lookup.IsValueCreated) return;

        InvalidateArrays();
        _Lookup.Invalidate();
        ClearLegacyLookups();
    }

    /// <summary>
    /// Clears only the Ordered and Displayable caches; the Lookup and the indexes stay.
    /// </summary>
    public void InvalidateArrays()
    {
        _Ordered.Invalidate();
        _Displayable.Invalidate();
    }

    /// <summary>
    /// Invalidates every cache handed out by AddCacheable; called from the master callbacks that
    /// change membership, from Invalidate and from ClearCache.
    /// </summary>
    public void ClearLegacyLookups()
    {
        foreach (var item in Cacheables) item.Invalidate();
    }

    private ConcurrentBag<Cached> Cacheables { get; } = [];
    /// <summary>
    /// Registers the cache so it is cleared together with membership changes; the caller keeps the
    /// returned object and reads its value.
    /// </summary>
    public Cached<TLookup> AddCacheable<TLookup>(Func<TLookup> getter)
    {
        var lookup = new Cached<TLookup>(getter);
        Cacheables.Add(lookup);
        return lookup;
    }

    #endregion

    #region VIEWS

    /// <summary>
    /// Reading this builds the Lookup if needed.
    /// </summary>
    public virtual IEnumerable<T> All => _Lookup.Value.Values;

    private Cached<T[]> _Displayable { get; }
    public T[] Displayable => _Displayable.Value;
    /// <summary>
    /// Filters the cached Ordered array, so it keeps list order.
    /// </summary>
    public virtual T[] DisplayableGetter() => Ordered.Where(i => i.IsEnabled).ToArray();

    #endregion

    #region SELECT

    /// <summary>
    /// The id is normalized as child ids are before lookup, so a child is found under the same key
    /// it was stored with.
    /// </summary>
    public T Get(string id) => _Lookup.Value.Get(KeyNormalizer(id));

    public bool Get(string id, out T item) => _Lookup.Value.TryGetValue(KeyNormalizer(id), out item);

    #endregion

    #region DELETE

    /// <summary>
    /// When the master refuses, false is returned with its message and this view is unchanged.
    /// Indexes are notified before the Lookup entry goes, and the arrays are invalidated even when
    /// the Lookup was never built.
    /// </summary>
    public virtual bool Delete(T item, out string errorMessage)
    {
        if (!Master.Delete(item, out errorMessage)) return false;

        if (_Lookup.IsValueCreated && _Lookup.Value.ContainsKey(ChildIdGetter(item)))
        {
            Lookups.OnDelete(item);
            _Lookup.Value.TryRemove(ChildIdGetter(item), out var _);
        }

        InvalidateArrays();

        return true;
    }

    /// <summary>
    /// An empty array succeeds with a null message without calling the master.
    /// </summary>
    public virtual bool Delete(T[] items, out string errorMessage)
    {
        if (!items.Any())
        {
            errorMessage = null!;
            return true;
        }

        if (!Master.Delete(items, out errorMessage)) return false;

        if (_Lookup.IsValueCreated)
        {
            List<T> deleted = [];

            foreach (var item in items)
            {
                if (_Lookup.Value.ContainsKey(ChildIdGetter(item)))
                {
                    deleted.Add(item);
                    _Lookup.Value.TryRemove(ChildIdGetter(item), out var _);
                }
            }

            // Above nine deleted items the registry invalidates every index instead of removing
            // them one by one.
            if (deleted.Any()) Lookups.OnDelete(deleted.ToArray());
        }

        InvalidateArrays();

        return true;
    }

    #endregion

    #region UTILITIES

    public bool Contains(string id) => _Lookup.Value.ContainsKey(KeyNormalizer(id));

    /// <summary>
    /// Fills the field only on children where it is empty, each with its own token from the master;
    /// filled fields are left alone.
    /// </summary>
    public void GenerateTokensOn(string field)
    {
        foreach (var item in All.Where(i => i.Data.Get(field).IsEmpty()))
        {
            item.Data.Update(field, GenerateNewToken(field));
        }
    }

    public string GenerateNewToken(string field) => Master.GenerateNewToken(field);

    #endregion

    #region ORDER

    private Cached<T[]> _Ordered { get; }
    public T[] Ordered => _Ordered.Value;

    /// <summary>
    /// OrderBy is stable, so children with the same order keep the Lookup's enumeration order.
    /// </summary>
    public virtual T[] OrderedGetter() => All.OrderBy(t => t.ListOrders.Get(ListOrderKey)).ToArray();

    /// <summary>
    /// Shared with GetNextListOrder, so renumbering and handing out new orders never interleave.
    /// </summary>
    private object SetListOrderLocker = new();
    /// <summary>
    /// Works on a fresh sort rather than the cached Ordered array, then numbers the sequence
    /// returned by the SetListOrder extension from 0 upward, so three children end with 0, 1 and 2.
    /// The cached last order is left as it is.
    /// </summary>
    public virtual void SetListOrder(T item, T before)
    {
        lock (SetListOrderLocker)
        {
            var items = OrderedGetter().SetListOrder(item, before);
            var i = 0;
            foreach (var mItem in items)
            {
                mItem.ListOrders.Update(ListOrderKey, i);
                i++;
            }
            InvalidateArrays();
        }
    }

    #endregion

    #region INDEX

    /// <summary>
    /// Unique-key index over string keys that ignores empty keys.
    /// </summary>
    public class ByStringLookup : OfItemsLookup<string>
    {
        public ByStringLookup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, string> keyGetter,
            Func<string, string> keyNormalizer = null!)
        : base(master, keyGetter, keyNormalizer) { }
        public override bool IsValid(string key) => !key.IsEmpty();
    }

    /// <summary>
    /// Unique-key index over integer keys that ignores key 0.
    /// </summary>
    public class ByIntegerLookup : OfItemsLookup<int>
    {
        public ByIntegerLookup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, int> keyGetter,
            Func<int, int> keyNormalizer = null!)
            : base(master, keyGetter, keyNormalizer) { }
        public override bool IsValid(int key) => key != 0;
    }

    /// <summary>
    /// Unique-key index over this parent's children. It maps each valid normalized key to one item,
    /// is built lazily from All, and is patched by the create, update and delete notifications
    /// while built.
    /// </summary>
    public class OfItemsLookup<TTKey> : OfItems<T>.OfItemsLookup<TTKey>, IItemsLookup<T, TTKey>
    {
        OfItemChildren<TParent, TMaster, T, TModel> Master { get; }
        Func<T, TTKey> KeyGetter { get; }
        Func<TTKey, TTKey> KeyNormalizer { get; }

        public OfItemsLookup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, TTKey> keyGetter,
            Func<TTKey, TTKey> keyNormalizer = null!
        )
        {
            Master = master;
            KeyGetter = keyGetter;
            KeyNormalizer = keyNormalizer;

            _All = new(AllGetter);
        }

        private Cached<ConcurrentDictionary<TTKey, T>> _All { get; }

        private ConcurrentDictionary<TTKey, T> All => _All.Value;

        /// <summary>
        /// Built in parallel with TryAdd, so when two children share a key only one is kept, and
        /// which one depends on scheduling.
        /// </summary>
        private ConcurrentDictionary<TTKey, T> AllGetter()
        {
            var dict = new ConcurrentDictionary<TTKey, T>();

            Parallel.ForEach(Master.All, item =>
            {
                if (GetKey(item, out var key)) dict.TryAdd(NormalizeKey(key), item);
            });

            return dict;
        }

        /// <summary>
        /// Default rule: any non-null key; the string and integer subclasses narrow it.
        /// </summary>
        public virtual bool IsValid(TTKey key) => key != null;

        /// <summary>
        /// Without a normalizer the key is used unchanged.
        /// </summary>
        private TTKey NormalizeKey(TTKey key)
        {
            return KeyNormalizer == null ? key! : KeyNormalizer(key);
        }

        public void Invalidate()
        {
            _All.Invalidate();
        }

        public virtual bool TryGetValue(TTKey key, out T item)
        {
            return All.TryGetValue(NormalizeKey(key), out item!);
        }

        public void OnCreate(T item)
        {
            OnCreateOrUpdate(item);
        }

        /// <summary>
        /// The removal only runs for a built index, and TryRemove with the pair takes an entry out
        /// only while it still maps to this item.
        /// </summary>
        public void OnUpdate(T item)
        {
            // An item not stored under its current key changed key: its old key is dropped.
            if (_All.IsValueCreated && !(GetKey(item, out var key) && All.TryGetValue(key, out var stored) && stored == item))
                foreach (var old in All.Where(p => p.Value == item).ToArray()) All.TryRemove(old);
            OnCreateOrUpdate(item);
        }

        private bool GetKey(T item, out TTKey key)
        {
            key = NormalizeKey(KeyGetter(item));
            return IsValid(key);
        }

        /// <summary>
        /// TryAdd keeps an item already stored under the key, so a second item with the same key is
        /// not indexed.
        /// </summary>
        private void OnCreateOrUpdate(T item)
        {
            if (!_All.IsValueCreated) return;
            if (GetKey(item, out var key)) All.TryAdd(key, item);
        }

        /// <summary>
        /// Drops the built dictionary so the next read rebuilds it from the children.
        /// </summary>
        public void OnRefresh()
        {
            if (!_All.IsValueCreated) return;
            Invalidate();
        }

        /// <summary>
        /// Works from the item's current key.
        /// </summary>
        public void OnDelete(T item)
        {
            if (!_All.IsValueCreated) return;
            if (GetKey(item, out var key)) All.TryRemove(key, out _);
        }

        public void OnDelete(T[] items)
        {
            if (!_All.IsValueCreated) return;
            foreach (var item in items)
            {
                if (GetKey(item, out var key)) All.TryRemove(key, out _);
            }
        }

        public bool ContainsKey(TTKey key)
        {
            return All.ContainsKey(NormalizeKey(key));
        }

        public TTKey[] Keys() => All.Keys.ToArray();
    }

    #endregion

    #region INDEX_GROUP

    public class ByStringLookupGroup : OfItemsLookupGroup<string>
    {
        public ByStringLookupGroup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, string> keyGetter,
            Func<string, string> keyNormalizer = null!)
        : base(master, keyGetter, keyNormalizer) { }
        public override bool IsValid(string key) => !key.IsEmpty();
    }

    public class ByIntegerLookupGroup : OfItemsLookupGroup<int>
    {
        public ByIntegerLookupGroup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, int> keyGetter,
            Func<int, int> keyNormalizer = null!)
            : base(master, keyGetter, keyNormalizer) { }
        public override bool IsValid(int key) => key != 0;
    }

    /// <summary>
    /// Grouping index that maps each valid normalized key to a dictionary, by item Id, of the
    /// children with that key.
    /// </summary>
    public class OfItemsLookupGroup<TTKey> : OfItems<T>.OfItemsLookupGroup<TTKey>, IItemsLookupGroup<T, TTKey>
    {
        OfItemChildren<TParent, TMaster, T, TModel> Master { get; }
        public Func<T, TTKey> KeyGetter { get; }
        public Func<TTKey, TTKey> KeyNormalizer { get; }

        public OfItemsLookupGroup(
            OfItemChildren<TParent, TMaster, T, TModel> master,
            Func<T, TTKey> keyGetter,
            Func<TTKey, TTKey> keyNormalizer = null!
        )
        {
            Master = master;
            KeyGetter = keyGetter;
            KeyNormalizer = keyNormalizer;

            _All = new(AllGetter);
        }

        private Cached<ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>>> _All { get; }

        private ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>> All => _All.Value;

        /// <summary>
        /// Groups children by normalized key and fills the groups in parallel; within a group a
        /// repeated Id keeps the first item.
        /// </summary>
        private ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>> AllGetter()
        {
            var dict = new ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>>();

            Parallel.ForEach(Master.All.GroupBy(i => GetKey(i)), group =>
            {
                if (IsValid(group.Key))
                {
                    var newDict = new ConcurrentDictionary<int, T>();
                    foreach (var item in group) newDict.TryAdd(item.Id, item);
                    dict.TryAdd(group.Key, newDict);
                }
            });

            return dict;
        }

        public virtual bool IsValid(TTKey key) => key != null;

        private TTKey NormalizeKey(TTKey key)
        {
            return KeyNormalizer == null ? key! : KeyNormalizer(key);
        }

        public void Invalidate()
        {
            _All.Invalidate();
        }

        public bool ContainsKey(TTKey key)
        {
            return All.ContainsKey(NormalizeKey(key));
        }

        /// <summary>
        /// Returns a snapshot array of the group. A group whose members were all deleted stays in
        /// place, so this then returns true with an empty array.
        /// </summary>
        public virtual bool TryGetValue(TTKey key, out T[] items)
        {
            if (!All.TryGetValue(NormalizeKey(key), out var dict))
            {
                items = null!;
                return false;
            }

            items = dict.Values.ToArray();

            return true;
        }

        public void OnCreate(T item)
        {
            OnCreateOrUpdate(item);
        }

        public void OnUpdate(T item)
        {
            // An item missing from the group of its current key changed key: it leaves its old group.
            if (_All.IsValueCreated && !(GetKey(item, out var key) && All.TryGetValue(key, out var dict) && dict.ContainsKey(item.Id)))
                foreach (var group in All.Values) group.TryRemove(item.Id, out _);
            OnCreateOrUpdate(item);
        }

        private TTKey GetKey(T item) => NormalizeKey(KeyGetter(item));

        private bool GetKey(T item, out TTKey key)
        {
            key = NormalizeKey(KeyGetter(item));
            return IsValid(key);
        }

        private void OnCreateOrUpdate(T item)
        {
            if (!_All.IsValueCreated) return;


            // Adds into the group of the key, starting it when the key is new.
            if (GetKey(item, out var key))
            {
                All.GetOrAdd(key, _ => new ConcurrentDictionary<int, T>()).TryAdd(item.Id, item);
            }
        }

        public void OnRefresh()
        {
            if (!_All.IsValueCreated) return;
            Invalidate();
        }

        public void OnDelete(T item)
        {
            if (!_All.IsValueCreated) return;

            if (GetKey(item, out var key) && All.TryGetValue(key, out var dict))
            {
                dict.TryRemove(item.Id, out var _);
            }
        }

        /// <summary>
        /// Groups the items by key so each group dictionary is looked up once; items with invalid
        /// keys, or with keys that have no group, are skipped.
        /// </summary>
        public void OnDelete(T[] items)
        {
            if (!_All.IsValueCreated) return;

            var groups = items
                .GroupBy(i => GetKey(i))
                .Where(g => IsValid(g.Key))
                .ToArray();

            foreach (var group in groups)
            {
                if (All.TryGetValue(group.Key, out var dict))
                {
                    var objs = group.ToArray();
                    foreach (var item in objs)
                    {
                        dict.TryRemove(item.Id, out var _);
                    }
                }
            }
        }

        /// <summary>
        /// Hands back the stored inner dictionary itself, not a copy.
        /// </summary>
        public bool TryGetDictionary(TTKey key, out ConcurrentDictionary<int, T> d) => All.TryGetValue(NormalizeKey(key), out d!);

        public TTKey[] Keys() => All.Keys.ToArray();
        /// <summary>
        /// Gives 0 both when the key has no group and for an emptied group.
        /// </summary>
        public int Count(TTKey key) => All.TryGetValue(NormalizeKey(key), out var items) ? items.Count : 0;
    }

    #endregion

    #region LOOKUPS

    /// <summary>
    /// Registry of every index made for these children. The parent forwards its changes here, and
    /// each call walks a snapshot of the registered indexes.
    /// </summary>
    public class OfItemsLookups
    {
        OfItemChildren<TParent, TMaster, T, TModel> Master { get; }
        private ConcurrentBag<IItemsLookup<T>> All { get; } = [];
        public OfItemsLookups(OfItemChildren<TParent, TMaster, T, TModel> master)
        {
            Master = master;
        }
        /// <summary>
        /// The string overload ignores empty keys, the int overload ignores key 0, and the generic
        /// one ignores only null keys.
        /// </summary>
        public OfItemsLookup<string> Create(Func<T, string> keyGetter, Func<string, string> keyNormalizer = null!)
        {
            var lookup = new ByStringLookup(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }
        public OfItemsLookup<int> Create(Func<T, int> keyGetter, Func<int, int> keyNormalizer = null!)
        {
            var lookup = new ByIntegerLookup(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }
        public OfItemsLookup<TTKey> Create<TTKey>(Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null!)
        {
            var lookup = new OfItemsLookup<TTKey>(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }

        public OfItemsLookupGroup<string> CreateGroup(Func<T, string> keyGetter, Func<string, string> keyNormalizer = null!)
        {
            var lookup = new ByStringLookupGroup(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }
        public OfItemsLookupGroup<int> CreateGroup(Func<T, int> keyGetter, Func<int, int> keyNormalizer = null!)
        {
            var lookup = new ByIntegerLookupGroup(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }
        public OfItemsLookupGroup<TTKey> CreateGroup<TTKey>(Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null!)
        {
            var lookup = new OfItemsLookupGroup<TTKey>(Master, keyGetter, keyNormalizer);
            All.Add(lookup);
            return lookup;
        }

        public void OnCreate(T item)
        {
            foreach (var lookup in All.ToArray()) lookup.OnCreate(item);
            ClearCachedLookups();
        }
        /// <summary>
        /// Updates leave the cached lookups in place; only creates, deletes and invalidation clear
        /// them.
        /// </summary>
        public void OnUpdate(T item)
        {
            foreach (var lookup in All.ToArray()) lookup.OnUpdate(item);
        }
        public void OnDelete(T item)
        {
            foreach (var lookup in All.ToArray()) lookup.OnDelete(item);
            ClearCachedLookups();
        }
        public void OnDelete(T[] items)
        {
            // With ten or more items each index is dropped wholesale, to be rebuilt on its next
            // read; nine or fewer are removed one by one.
            if (items.Length > 9)
            {
                Invalidate();
                return;
            }
            foreach (var lookup in All.ToArray()) lookup.OnDelete(items);
            ClearCachedLookups();
        }
        public void OnRefresh() => Invalidate();
        public void Invalidate()
        {
            foreach (var lookup in All.ToArray()) lookup.Invalidate();
            ClearCachedLookups();
        }

        private ConcurrentBag<Cached> CachedLookups { get; } = [];
        public void ClearCachedLookups()
        {
            foreach (var cache in CachedLookups.ToArray()) cache.Invalidate();
        }
        /// <summary>
        /// Caches registered here are cleared by ClearCachedLookups on each create, delete and
        /// invalidation through this registry.
        /// </summary>
        public Cached<TLookup> AddCachedLookup<TLookup>(Func<TLookup> getter)
        {
            var lookup = new Cached<TLookup>(getter);
            CachedLookups.Add(lookup);
            return lookup;
        }
    }

    #endregion
}
