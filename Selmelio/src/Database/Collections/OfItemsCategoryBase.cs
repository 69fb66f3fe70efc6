/*
 * Keeps a per-parent view of a master item collection, where a child is any master item whose
 * parent key equals this parent's key by IsEqual. The constructor subscribes to Master, so master
 * create, update, delete, list-order and refresh events reach the OnMaster handlers. Those
 * handlers patch Lookup, forward the change to the keyed indexes in Lookups, and invalidate the
 * Ordered and Displayable arrays and the caches added through AddCacheable. Every handler does
 * nothing until Lookup has been built once, because its first build reads the current contents of
 * Master anyway. The nested lookup and lookup-group classes index children by a further key,
 * either one child or a group of children per key, and OfItemsLookups keeps them in step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database.Collections
{
    public abstract class OfItemsCategoryBase<TKey, TParent, T> where TParent : OfItem where T : OfItem
    {
        /// <summary>
        /// Key under which each item's ListOrders stores its position; changing ListOrderKey makes
        /// OrderedGetter and SetListOrder read and write a different slot.
        /// </summary>
        public const string DefaultListOrderKey = "listorder";
        public string ListOrderKey { get; set; } = DefaultListOrderKey;

        /// <summary>
        /// IsMatch relies on this to decide whether a master item belongs to this parent.
        /// </summary>
        public abstract bool IsEqual(TKey key1, TKey key2);
        public OfItems<T> Master { get; }
        public TParent Parent { get; }
        public TKey ParentId { get; }
        internal Func<TParent, TKey> ParentKeyGetter { get; }
        internal Func<T, TKey> ChildParentIdGetter { get; }
        internal Func<T, TKey> ChildIdGetter { get; }
        internal Func<TKey, TKey> KeyNormalizer { get; } = k => k;
        /// <summary>
        /// Extra caches registered through AddCacheable; ClearLegacyLookups invalidates every one
        /// of them.
        /// </summary>
        private ConcurrentBag<Cached> Cacheables { get; } = new ConcurrentBag<Cached>();
        public OfItemsCategoryBase(TParent parent, OfItems<T> master, Func<TParent, TKey> parentKeyGetter, Func<T, TKey> childParentIdGetter, Func<T, TKey> childIdGetter, Func<TKey, TKey> keyNormalizer = null)
        {
            Parent = parent;
            Master = master;

            ParentKeyGetter = parentKeyGetter;
            ChildParentIdGetter = childParentIdGetter;
            ChildIdGetter = childIdGetter;

            // Read once, so IsMatch compares against this value for the life of the object, even
            // if the parent's key changes later.
            ParentId = ParentKeyGetter(Parent);

            // A null keyNormalizer keeps the identity default.
            if (keyNormalizer != null)
            {
                KeyNormalizer = keyNormalizer;
            }

            _Lookup = new Cached<ConcurrentDictionary<int, T>>(LookupGetter);
            // Lazy creates OfItemsLookups on the first read of Lookups.
            _Lookups = new Lazy<OfItemsLookups>(() => new OfItemsLookups(this));
            _Displayable = new Cached<T[]>(DisplayableGetter);
            _Ordered = new Cached<T[]>(OrderedGetter);

            // Subscribed last, after every cache field above is set, because the master callbacks
            // read _Lookup and Lookups.
            Master.Subscribe(CreateMasterCallback());
        }
        private Lazy<OfItemsLookups> _Lookups { get; }
        public OfItemsLookups Lookups => _Lookups.Value;
        #region "callbacks"
        /// <summary>
        /// Maps each master event to its handler here, in the order the OfItemOnCrud constructor
        /// takes them: create, update, delete, list order, refresh.
        /// </summary>
        private OfItemOnCrud<T> CreateMasterCallback()
        {
            return new OfItemOnCrud<T>(
                        OnMasterCreate
                    ,   OnMasterUpdate
                    ,   OnMasterDelete
                    ,   OnMasterListOrderItemUpdated
                    ,   OnMasterRefresh
                );
        }
        /// <summary>
        /// A matching item is added to Lookup and to every keyed index, then Ordered, Displayable
        /// and the extra caches are invalidated; an item of another parent is ignored.
        /// </summary>
        internal virtual void OnMasterCreate(T item)
        {
            // No Lookup yet means nothing to patch: its first build reads the new item from
            // Master.
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            if (IsMatch(item))
            {
                // TryAdd leaves an existing entry under the same Id in place.
                Lookup.TryAdd(item.Id, item);
                Lookups.OnCreate(item);
                InvalidateArrays();
                ClearLegacyLookups();
            }
        }
        /// <summary>
        /// A child is an item whose parent key equals ParentId by IsEqual; AllGetter,
        /// OnMasterCreate and OnMasterUpdate filter through this.
        /// </summary>
        public virtual bool IsMatch(T item)
        {
            return IsEqual(ParentId, ChildParentIdGetter(item));
        }
        /// <summary>
        /// A known item that still matches is only passed to the keyed indexes, which re-index it
        /// if its key changed; an item that neither matches nor is known is ignored.
        /// </summary>
        internal virtual void OnMasterUpdate(T item)
        {
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            if (IsMatch(item))
            {
                // An item that now belongs to this parent joins it as a created one does.
                if (!Lookup.ContainsKey(item.Id))
                    OnMasterCreate(item);
                else
                    Lookups.OnUpdate(item);
            }
            else if (Lookup.TryRemove(item.Id, out T removed))
            {
                // An item that no longer belongs to this parent is dropped from Lookup, the keyed
                // lookups and the arrays.
                Lookups.OnDelete(removed);
                InvalidateArrays();
                ClearLegacyLookups();
            }
        }
        /// <summary>
        /// Ids not in Lookup, such as those of other parents, are skipped. Each removed item goes
        /// to Lookups one at a time, and the arrays and extra caches are invalidated once, only if
        /// something was removed; for example, ids {4, 7} with only 7 here give one removal and one
        /// invalidation.
        /// </summary>
        public virtual void OnMasterDelete(int[] ids)
        {
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            bool changeMade = false;
            foreach (int id in ids)
            {
                if (Lookup.TryRemove(id, out T removed))
                {
                    Lookups.OnDelete(removed);
                    changeMade = true;
                }
            }

            if (changeMade)
            {
                InvalidateArrays();
                ClearLegacyLookups();
            }
        }
        /// <summary>
        /// Lookup and the keyed indexes keep their contents; only the ordered arrays depend on list
        /// position, and only a change to one of this parent's children matters.
        /// </summary>
        internal virtual void OnMasterListOrderItemUpdated(T item)
        {
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            if (Lookup.ContainsKey(item.Id))
            {
                InvalidateArrays();
            }
        }
        internal virtual void OnMasterRefresh()
        {
            Invalidate();
        }
        /// <summary>
        /// Clears Lookup, the arrays, the keyed indexes and the extra caches so that each is
        /// rebuilt from Master. The early return is enough because the arrays and the keyed indexes
        /// all fill from All, which builds Lookup, so if Lookup was never built they hold nothing
        /// either.
        /// </summary>
        public virtual void Invalidate()
        {
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            _Lookup.Invalidate();
            InvalidateArrays();
            ClearCache();
            Lookups.OnRefresh();
            ClearLegacyLookups();
        }
        #endregion
        #region "lookup"
        /// <summary>
        /// Lets code in the assembly tell whether the master handlers are active; each returns
        /// early while this is false.
        /// </summary>
        internal bool IsLookupCreated()
        {
            return _Lookup.IsValueCreated;
        }
        private Cached<ConcurrentDictionary<int, T>> _Lookup { get; }
        public ConcurrentDictionary<int, T> Lookup => _Lookup.Value;
        /// <summary>
        /// Scans every item in Master.All and keeps the matches; if two items share an Id, TryAdd
        /// keeps the first one seen.
        /// </summary>
        internal virtual ConcurrentDictionary<int, T> LookupGetter()
        {
            ConcurrentDictionary<int, T> lookup = new ConcurrentDictionary<int, T>();
            foreach (T templateBehavior in AllGetter())
            {
                lookup.TryAdd(templateBehavior.Id, templateBehavior);
            }

            return lookup;
        }
        #endregion
        #region "cache"
        /// <summary>
        /// Unlike Invalidate, this leaves the keyed indexes in Lookups as they are.
        /// </summary>
        public virtual void ClearCache()
        {
            if (!_Lookup.IsValueCreated)
            {
                return;
            }

            InvalidateArrays();
            _Lookup.Invalidate();
            ClearLegacyLookups();
        }
        /// <summary>
        /// Displayable is built from Ordered, so both are dropped together.
        /// </summary>
        public void InvalidateArrays()
        {
            _Ordered.Invalidate();
            _Displayable.Invalidate();
        }
        /// <summary>
        /// Called by the master handlers when a child joins or leaves, and by Invalidate and
        /// ClearCache; list-order changes do not reach it.
        /// </summary>
        public void ClearLegacyLookups()
        {
            foreach (Cached cacheable in Cacheables)
            {
                cacheable.Invalidate();
            }
        }
        /// <summary>
        /// Wraps the caller's getter in a Cached and registers it with ClearLegacyLookups; the
        /// returned object is the one to read. Registrations are never removed, so each call adds
        /// one more cache that every later change invalidates.
        /// </summary>
        public Cached<TLookup> AddCacheable<TLookup>(Func<TLookup> getter)
        {
            Cached<TLookup> cached = new Cached<TLookup>(getter);
            Cacheables.Add(cached);
            return cached;
        }
        #endregion

        // ------------------------------------------------------
        // OfItemCategory Data
        // ------------------------------------------------------
        public virtual IEnumerable<T> All => _Lookup.Value.Values;
        /// <summary>
        /// LookupGetter fills Lookup from this full scan of Master.All, and All then reads Lookup
        /// instead of scanning again.
        /// </summary>
        public virtual IEnumerable<T> AllGetter()
        {
            return Master.All.Values.Where( i => this.IsMatch( i ) );
        }
        #region "Displayable"
        private Cached<T[]> _Displayable { get; }
        public T[] Displayable => _Displayable.Value;
        /// <summary>
        /// Ordered children whose IsEnabled is true, kept in list order.
        /// </summary>
        public virtual T[] DisplayableGetter()
        {
            return Ordered.Where(i => i.IsEnabled).ToArray();
        }
        #endregion
        public T Get(int id)
        {
            return _Lookup.Value.Get(id);
        }
        /// <summary>
        /// Returns false with a default item when the id is not one of this parent's children.
        /// </summary>
        public bool Get(int id, out T item)
        {
            return _Lookup.Value.TryGetValue(id, out item);
        }
        /// <summary>
        /// Deletes through Master first and returns Master's error if that fails. On success the
        /// keyed indexes and Lookup are patched only when Lookup is built and holds the item, and
        /// the arrays are invalidated in every success case.
        /// </summary>
        public virtual bool Delete(T item, out string errorMessage)
        {
            if (!Master.Delete(item, out errorMessage))
            {
                return false;
            }

            if (
                        _Lookup.IsValueCreated
                    &&  _Lookup.Value.ContainsKey(item.Id)
                )
            {
                Lookups.OnDelete(item);
                _Lookup.Value.TryRemove(item.Id, out _);
            }
            InvalidateArrays();

            return true;
        }
        /// <summary>
        /// An empty array succeeds with a null errorMessage and does not call Master. Otherwise the
        /// items found in Lookup are removed and sent to Lookups in one batch; for example, 12
        /// items of which 10 are children pass 10 items, which is over the batch limit of nine, so
        /// every keyed index is rebuilt instead.
        /// </summary>
        public virtual bool Delete(T[] items, out string errorMessage)
        {
            if (!items.Any())
            {
                errorMessage = null;
                return true;
            }

            if (!Master.Delete(items, out errorMessage))
            {
                return false;
            }

            if (_Lookup.IsValueCreated)
            {
                var deleted = new List<T>();
                foreach (T item in items)
                {
                    if (_Lookup.Value.ContainsKey(item.Id))
                    {
                        deleted.Add(item);
                        _Lookup.Value.TryRemove(item.Id, out _);
                    }
                }
                if (deleted.Any())
                {
                    Lookups.OnDelete(deleted.ToArray());
                }
            }
            InvalidateArrays();

            return true;
        }
        public bool Contains(int id)
        {
            return _Lookup.Value.ContainsKey(id);
        }
        /// <summary>
        /// Gives each child whose field is empty a new token from Master; children that already
        /// have a value keep it.
        /// </summary>
        public void GenerateTokensOn(string field)
        {
            var missingTokens = this.All.Where( i => i.Data.Get(field).IsEmpty() );

            foreach (var missingToken in missingTokens)
            {
                missingToken.Data.Update(field, GenerateNewToken(field));
            }
        }
        public string GenerateNewToken(string field)
        {
            return Master.GenerateNewToken(field);
        }
        #region Ordered
        private Cached<T[]> _Ordered { get; }
        public T[] Ordered => _Ordered.Value;
        /// <summary>
        /// Sorts the children by their ListOrders entry under ListOrderKey; OrderBy is stable, so
        /// ties keep the order in which All enumerates them.
        /// </summary>
        public virtual T[] OrderedGetter()
        {
            return this.All.OrderBy(t => t.ListOrders.Get(ListOrderKey)).ToArray();
        }
        /// <summary>
        /// One lock per category, so concurrent SetListOrder calls cannot interleave their
        /// renumbering.
        /// </summary>
        private object SetListOrderLocker = new object();
        public virtual void SetListOrder(T item, T before)
        {
            lock (SetListOrderLocker)
            {
                // Calls OrderedGetter rather than Ordered, so the sort uses the current ListOrders
                // values instead of a cached array; the result, with item and before, goes to the
                // SetListOrder extension.
                T[] items = this.OrderedGetter().SetListOrder(item, before);


                int arrayIndex = 0;
                foreach (T i in items)
                {
                    // Every item in the returned array is renumbered from zero, not just the moved
                    // one; for example, three items get 0, 1 and 2, which removes gaps and
                    // duplicates left in the old values.
                    i.ListOrders.Update(ListOrderKey, arrayIndex);
                    arrayIndex++;
                }

                // Only this category's arrays are invalidated; nothing here notifies Master.
                InvalidateArrays();
            }
        }
        #endregion
        // ------------------------------------------------------
        // OfItemCategoryLookups
        // ------------------------------------------------------
        #region OfItemsLookup
        public class ByStringLookup : OfItemsLookup<string>
        {
            public ByStringLookup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, string> keyGetter, Func<string, string> keyNormalizer = null) : base(master, keyGetter, keyNormalizer)
            {
            }
            /// <summary>
            /// Strings that IsEmpty reports as empty are not indexed, so items with no value for
            /// this key are left out.
            /// </summary>
            public override bool IsValid(string key)
            {
                return !key.IsEmpty();
            }
        }
        public class ByIntegerLookup : OfItemsLookup<int>
        {
            public ByIntegerLookup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, int> keyGetter, Func<int, int> keyNormalizer = null) : base(master, keyGetter, keyNormalizer)
            {
            }
            /// <summary>
            /// Zero counts as no key, so items whose key is 0 are not indexed.
            /// </summary>
            public override bool IsValid(int key)
            {
                return key != 0;
            }
        }
        /// <summary>
        /// Maps one normalized key to one child, built from the category's All and patched by the
        /// On methods once built. When two children share a key, TryAdd keeps whichever is added
        /// first, and Parallel.ForEach makes that order unpredictable.
        /// </summary>
        public class OfItemsLookup<TTKey> : OfItems<T>.OfItemsLookup<TTKey>, IItemsLookup<T, TTKey>
        {
            public OfItemsLookup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null)
            {
                Master = master;
                KeyGetter = keyGetter;
                KeyNormalizer = keyNormalizer;
                _All = new Cached<ConcurrentDictionary<TTKey, T>>(AllGetter);
            }

            private OfItemsCategoryBase<TKey, TParent, T> Master { get; }
            private Func<T, TTKey> KeyGetter { get; }
            private Func<TTKey, TTKey> KeyNormalizer { get; }
            #region All
            private Cached<ConcurrentDictionary<TTKey, T>> _All { get; }
            private ConcurrentDictionary<TTKey, T> All => _All.Value;
            /// <summary>
            /// Reading Master.All builds the category's Lookup if needed; the ConcurrentDictionary
            /// accepts the parallel adds.
            /// </summary>
            private ConcurrentDictionary<TTKey, T> AllGetter()
            {
                var newAll = new ConcurrentDictionary<TTKey, T>();
                var masterAll = Master.All;

                void TryAdd(T item)
                {
                    if (GetKey(item, out var key))
                    {
                        newAll.TryAdd(NormalizeKey(key), item);
                    }
                }
                Parallel.ForEach(masterAll,  item => TryAdd(item));
                return newAll;
            }
            /// <summary>
            /// Only null is rejected by default; an int key is never null, so ByIntegerLookup
            /// rejects zero instead.
            /// </summary>
            public virtual bool IsValid(TTKey key)
            {
                return !Equals(key, null);
            }
            /// <summary>
            /// Keys are normalized both when stored and when queried, so, for example, a
            /// lower-casing normalizer makes queries match regardless of case.
            /// </summary>
            private TTKey NormalizeKey(TTKey key)
            {
                return KeyNormalizer == null ? key : KeyNormalizer(key);
            }
            public void Invalidate()
            {
                _All.Invalidate();
            }
            public virtual bool TryGetValue(TTKey key, out T item)
            {
                return All.TryGetValue(NormalizeKey(key), out item);
            }
            public void OnCreate(T item)
            {
                OnCreateOrUpdate(item);
            }
            public void OnUpdate(T item)
            {
                // An item not stored under its current key changed key: its old key is dropped.
                if (_All.IsValueCreated && !(GetKey(item, out var key) && All.TryGetValue(key, out var stored) && stored == item))
                    foreach (var old in All.Where(p => p.Value == item).ToArray()) All.TryRemove(old);
                // TryAdd leaves in place any entry another item already holds under the same key.
                OnCreateOrUpdate(item);
            }
            /// <summary>
            /// The key is normalized before it is validated, so a normalizer that turns a value
            /// into an empty string or zero excludes that item.
            /// </summary>
            private bool GetKey(T item, out TTKey key)
            {
                key = NormalizeKey(KeyGetter(item));
                return IsValid(key);
            }
            /// <summary>
            /// No index built yet means nothing to patch: the first build reads the item from All.
            /// </summary>
            private void OnCreateOrUpdate(T item)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                if (GetKey(item, out var key))
                {
                    All.TryAdd(key, item);
                }
            }
            public void OnRefresh()
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                Invalidate();
            }
            public void OnDelete(T item)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                if (GetKey(item, out var key))
                {
                    All.TryRemove(key, out _);
                }
            }
            /// <summary>
            /// Batch form of OnDelete; items whose key is not valid are skipped.
            /// </summary>
            public void OnDelete(T[] items)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                foreach (T item in items)
                {
                    if (GetKey(item, out var key))
                    {
                        All.TryRemove(key, out _);
                    }
                }
            }
            public bool ContainsKey(TTKey key)
            {
                return All.ContainsKey(NormalizeKey(key));
            }
            #endregion
            public TTKey[] Keys()
            {
                return All.Keys.ToArray();
            }
        }
        public class ByStringLookupGroup : OfItemsLookupGroup<string>
        {
            public ByStringLookupGroup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, string> keyGetter, Func<string, string> keyNormalizer = null) : base(master, keyGetter, keyNormalizer)
            {
            }
            /// <summary>
            /// Empty strings do not form a group.
            /// </summary>
            public override bool IsValid(string key)
            {
                return !key.IsEmpty();
            }
        }
        public class ByIntegerLookupGroup : OfItemsLookupGroup<int>
        {
            public ByIntegerLookupGroup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, int> keyGetter, Func<int, int> keyNormalizer = null) : base(master, keyGetter, keyNormalizer)
            {
            }
            /// <summary>
            /// Zero does not form a group.
            /// </summary>
            public override bool IsValid(int key)
            {
                return key != 0;
            }
        }
        /// <summary>
        /// Maps each valid key to the children sharing it, each group a dictionary by Id. A group
        /// stays in place after its last item leaves, so Keys can list keys whose Count is 0.
        /// </summary>
        public class OfItemsLookupGroup<TTKey> : OfItems<T>.OfItemsLookupGroup<TTKey>, IItemsLookupGroup<T, TTKey>
        {
            public OfItemsLookupGroup(OfItemsCategoryBase<TKey, TParent, T> master, Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null)
            {
                Master = master;
                KeyGetter = keyGetter;
                KeyNormalizer = keyNormalizer;
                _All = new Cached<ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>>>(AllGetter);
            }

            private OfItemsCategoryBase<TKey, TParent, T> Master { get; }
            public Func<T, TTKey> KeyGetter { get; }
            public Func<TTKey, TTKey> KeyNormalizer { get; }
            #region All
            private Cached<ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>>> _All { get; }
            private ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>> All => _All.Value;
            /// <summary>
            /// Groups All by normalized key, then fills the groups in parallel and drops groups
            /// with invalid keys; for example, string keys "a", "a", "b" and "" give group a with
            /// two items and group b with one.
            /// </summary>
            private ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>> AllGetter()
            {
                ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>> all = new ConcurrentDictionary<TTKey, ConcurrentDictionary<int, T>>();
                var masterAll = Master.All;

                void TryAdd(IGrouping<TTKey, T> group)
                {
                    if (IsValid(group.Key))
                    {
                        ConcurrentDictionary<int, T> items = new ConcurrentDictionary<int, T>();
                        foreach (T item in group)
                        {
                            items.TryAdd(item.Id, item);
                        }
                        all.TryAdd(group.Key, items);
                    }
                }
                Parallel.ForEach(masterAll.GroupBy( i => GetKey(i) ),  group => TryAdd(group));
                return all;
            }
            public virtual bool IsValid(TTKey key)
            {
                return !Equals(key, null);
            }
            private TTKey NormalizeKey(TTKey key)
            {
                return KeyNormalizer == null ? key : KeyNormalizer(key);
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
            /// Returns a snapshot array of the group; a key whose group exists but is empty still
            /// returns true with an empty array.
            /// </summary>
            public virtual bool TryGetValue(TTKey key, out T[] items)
            {
                if (!All.TryGetValue(NormalizeKey(key), out var itemDic))
                {
                    items = null;
                    return false;
                }
                items = itemDic.Values.ToArray();
                return true;
            }
            public void OnCreate(T item)
            {
                OnCreateOrUpdate(item);
            }
            public void OnUpdate(T item)
            {
                // An item missing from the group of its current key changed key: it leaves its old group.
                if (_All.IsValueCreated && !(GetKey(item, out var key) && All.TryGetValue(key, out var items) && items.ContainsKey(item.Id)))
                    foreach (var group in All.Values) group.TryRemove(item.Id, out _);
                // Adds the item to the group of its current key; TryAdd does nothing if it is
                // already there.
                OnCreateOrUpdate(item);
            }
            /// <summary>
            /// Unlike the out form, this does not validate, so AllGetter and OnDelete(T[]) filter
            /// by IsValid themselves.
            /// </summary>
            private TTKey GetKey(T item)
            {
                return NormalizeKey(KeyGetter(item));
            }
            private bool GetKey(T item, out TTKey key)
            {
                key = NormalizeKey(KeyGetter(item));
                return IsValid(key);
            }
            private void OnCreateOrUpdate(T item)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                if (GetKey(item, out var key))
                {
                    // A key with no group yet starts one.
                    All.GetOrAdd(key, _ => new ConcurrentDictionary<int, T>()).TryAdd(item.Id, item);
                }
            }
            public void OnRefresh()
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                Invalidate();
            }
            /// <summary>
            /// Removes the item only from the group of its current key; the group stays even if it
            /// is left empty.
            /// </summary>
            public void OnDelete(T item)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }

                if (
                            GetKey(item, out var key)
                        &&  All.TryGetValue(key, out var items)
                    )
                {
                    items.TryRemove(item.Id, out _);
                }
            }
            /// <summary>
            /// Groups the deleted items by key so each group is looked up in All once; for example,
            /// five items under two keys cost two lookups.
            /// </summary>
            public void OnDelete(T[] items)
            {
                if (!_All.IsValueCreated)
                {
                    return;
                }


                foreach (var group in items.GroupBy(i => GetKey(i)).Where(g => IsValid(g.Key)).ToArray())
                {
                    if (All.TryGetValue(group.Key, out var groups))
                    {
                        foreach (var item in group.ToArray())
                        {
                            groups.TryRemove(item.Id, out _);
                        }
                    }
                }
            }
            #endregion
            /// <summary>
            /// Hands out the stored group dictionary itself, so later patches show through it.
            /// </summary>
            public bool TryGetDictionary(TTKey key, out ConcurrentDictionary<int, T> d)
            {
                return All.TryGetValue(NormalizeKey(key), out d);
            }
            public TTKey[] Keys()
            {
                return All.Keys.ToArray();
            }
            /// <summary>
            /// Returns 0 both for an unknown key and for a group emptied by deletes.
            /// </summary>
            public int Count(TTKey key)
            {
                if (!All.TryGetValue(NormalizeKey(key), out var groups))
                {
                    return 0;
                }
                return groups.Count;
            }
        }
        /// <summary>
        /// Registry of every keyed index and group made for this category. The category forwards
        /// each child change here, each change is passed to all of them, and on create, delete and
        /// invalidate the legacy cached lookups are then cleared.
        /// </summary>
        public class OfItemsLookups
        {
            public OfItemsLookups(OfItemsCategoryBase<TKey, TParent, T> master)
            {
                Master = master;
            }

            private OfItemsCategoryBase<TKey, TParent, T> Master { get; }
            /// <summary>
            /// Registrations are never removed; each Create or CreateGroup call adds an index that
            /// every later change updates.
            /// </summary>
            private ConcurrentBag<IItemsLookup<T>> All { get; } = new ConcurrentBag<IItemsLookup<T>>();
            #region Create Lookups
            /// <summary>
            /// String keys use ByStringLookup, which skips empty keys; the int overload uses
            /// ByIntegerLookup, which skips zero; the generic overload keeps only the null check.
            /// </summary>
            public OfItemsLookup<string> Create(Func<T, string> keyGetter, Func<string, string> keyNormalizer = null)
            {
                var lookup = new ByStringLookup(Master, keyGetter, keyNormalizer);

                All.Add(lookup);
                return lookup;
            }
            public OfItemsLookup<int> Create(Func<T, int> keyGetter, Func<int, int> keyNormalizer = null)
            {
                var lookup = new ByIntegerLookup(Master, keyGetter, keyNormalizer);

                All.Add(lookup);
                return lookup;
            }
            public OfItemsLookup<TTKey> Create<TTKey>(Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null)
            {
                var lookup = new OfItemsLookup<TTKey>(Master, keyGetter, keyNormalizer);

                All.Add(lookup);
                return lookup;
            }
            #endregion
            #region Create Groups
            /// <summary>
            /// Same key rules as Create, but each key holds a group of children.
            /// </summary>
            public OfItemsLookupGroup<string> CreateGroup(Func<T, string> keyGetter, Func<string, string> keyNormalizer = null)
            {
                var group = new ByStringLookupGroup(Master, keyGetter, keyNormalizer);

                All.Add(group);
                return group;
            }
            public OfItemsLookupGroup<int> CreateGroup(Func<T, int> keyGetter, Func<int, int> keyNormalizer = null)
            {
                var group = new ByIntegerLookupGroup(Master, keyGetter, keyNormalizer);

                All.Add(group);
                return group;
            }
            public OfItemsLookupGroup<TTKey> CreateGroup<TTKey>(Func<T, TTKey> keyGetter, Func<TTKey, TTKey> keyNormalizer = null)
            {
                var group = new OfItemsLookupGroup<TTKey>(Master, keyGetter, keyNormalizer);

                All.Add(group);
                return group;
            }
            #endregion
            public void OnCreate(T item)
            {
                foreach (var lookup in All.ToArray())
                {
                    lookup.OnCreate(item);
                }
                ClearCachedLookups();
            }
            /// <summary>
            /// Unlike create and delete, an update does not clear the legacy cached lookups.
            /// </summary>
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
            public void OnDelete(T[] items)
            {
                // Above nine items, a full Invalidate replaces per-item removal: 10 items clear
                // every index to be rebuilt on next read, while 9 are removed one by one.
                if (items.Length > 9)
                {
                    this.Invalidate();
                    return;
                }

                foreach (var lookup in All.ToArray())
                {
                    lookup.OnDelete(items);
                }
                ClearCachedLookups();
            }
            public void OnRefresh()
            {
                this.Invalidate();
            }
            public void Invalidate()
            {
                foreach (var lookup in All.ToArray())
                {
                    lookup.Invalidate();
                }
                ClearCachedLookups();
            }

            // legacy
            private ConcurrentBag<Cached> CachedLookups { get; } = new ConcurrentBag<Cached>();
            public void ClearCachedLookups()
            {
                foreach (var cachedLookup in CachedLookups.ToArray())
                {
                    cachedLookup.Invalidate();
                }
            }
            /// <summary>
            /// Works like the category's AddCacheable, but this registry clears it on create,
            /// delete and invalidate, not on update.
            /// </summary>
            public Cached<TLookup> AddCachedLookup<TLookup>(Func<TLookup> getter)
            {
                var cached = new Cached<TLookup>(getter);
                CachedLookups.Add(cached);
                return cached;
            }
        }
        #endregion
    }
}
