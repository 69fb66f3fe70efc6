/*
 * Keeps an in-memory index from a normalized key to the items that share it, with each key's items
 * held in an inner dictionary by item id. The index is built lazily from the master source the
 * first time it is read, through a Cached wrapper, and Invalidate drops it so the next read
 * rebuilds it. Reads normalize the caller's key the same way stored keys were normalized. The
 * OnCreate, OnUpdate and OnDelete hooks patch an index that has already been built and do nothing
 * before that, since a later build reads the master anyway. Keys rejected by the validator are
 * never indexed.
 */
using Selmelio.Core;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Selmelio.Database.Collections
{
    /// <summary>
    /// Group keyed by string whose default validator rejects empty keys, so items without a key
    /// value are not indexed.
    /// </summary>
    public class ByStringLookupGroup<T> : ItemsLookupGroup<T, string> where T : class
    {
        public ByStringLookupGroup(System.Func<System.Collections.Generic.IEnumerable<T>> master, System.Func<T, int> idGetter, System.Func<T, string> keyGetter, System.Func<string, string> keyNormalizer = null, System.Func<string, bool> keyValidator = null) : base(master, idGetter, keyGetter, keyNormalizer, keyValidator)
        {
        }

        internal override bool DefaultKeyValidator(string key)
        {
            return !key.IsEmpty();
        }
    }

    /// <summary>
    /// Group keyed by integer whose default validator treats 0 as no key, so items with key 0 are
    /// left out unless a custom validator accepts them.
    /// </summary>
    public class ByIntegerLookupGroup<T> : ItemsLookupGroup<T, int> where T : class
    {
        public ByIntegerLookupGroup(System.Func<System.Collections.Generic.IEnumerable<T>> master, System.Func<T, int> idGetter, System.Func<T, int> keyGetter, System.Func<int, int> keyNormalizer = null, System.Func<int, bool> keyValidator = null) : base(master, idGetter, keyGetter, keyNormalizer, keyValidator)
        {
        }

        internal override bool DefaultKeyValidator(int key)
        {
            return key != 0;
        }
    }

    /// <summary>
    /// The outer dictionary maps each normalized key to an inner dictionary of id to item, so
    /// within one key only one item per id is kept.
    /// </summary>
    public class ItemsLookupGroup<T, TKey> : IItemsLookupGroup<T, TKey>, IItemsLookup<T> where T: class
    {
        /// <summary>
        /// Called again on every rebuild, so it must return the full current set of items.
        /// </summary>
        System.Func<System.Collections.Generic.IEnumerable<T>> Master { get; }
        System.Func<T, int> GetId { get; }
        public System.Func<T, TKey> KeyGetter { get; }
        public System.Func<TKey, TKey> KeyNormalizer { get; }
        System.Func<TKey, bool> IsValid { get; }

        public ItemsLookupGroup(System.Func<System.Collections.Generic.IEnumerable<T>> master, System.Func<T, int> idGetter, System.Func<T, TKey> keyGetter, System.Func<TKey, TKey> keyNormalizer = null, System.Func<TKey, bool> keyValidator = null)
        {
            Master = master;
            GetId = idGetter;
            KeyGetter = keyGetter;
            KeyNormalizer = keyNormalizer;
            // A caller-supplied validator replaces the virtual default entirely; otherwise the
            // subclass override of DefaultKeyValidator decides.
            if(keyValidator == null)
            {
                IsValid = DefaultKeyValidator;
            }
            else
            {
                IsValid = keyValidator;
            }
            // Only the cache object is made here; AllGetter first runs when All is read.
            _All = new Cached<ConcurrentDictionary<TKey, ConcurrentDictionary<int, T>>>(AllGetter);
        }

        Cached<ConcurrentDictionary<TKey, ConcurrentDictionary<int, T>>> _All { get; }

        ConcurrentDictionary<TKey, ConcurrentDictionary<int, T>> All => _All.Value;

        ConcurrentDictionary<TKey, ConcurrentDictionary<int, T>> AllGetter()
        {
            var d = new ConcurrentDictionary<TKey, ConcurrentDictionary<int, T>>();
            // GroupBy uses GetKey, which applies the normalizer, so a lower-casing normalizer puts
            // "Red" and "Red " apart but "Red" and "red" into one group. Groups are filled in
            // parallel, which is why the outer dictionary is concurrent.
            Parallel.ForEach(Master().GroupBy(i => GetKey(i)), (group) =>
            {
                if(IsValid(group.Key))
                {                    
                    var innerD = new ConcurrentDictionary<int, T>();

                    foreach (var item in group)
                    {
                        // TryAdd keeps the first item seen for an id and ignores later ones.
                        innerD.TryAdd(GetId(item), item);
                    }

                    d.TryAdd(group.Key, innerD);
                }
            });
            return d;
        }

        internal virtual bool DefaultKeyValidator(TKey key)
        {
            // For a value-type TKey this comparison is always true, so the base default accepts
            // every key.
            return key != null;
        }

        /// <summary>
        /// Returns a snapshot array and builds the index first if it has not been built.
        /// </summary>
        public TKey[] Keys()
        {
            return All.Keys.ToArray();
        }

        TKey NormalizeKey(TKey key)
        {
            if(KeyNormalizer == null)
            {
                return key;
            }
            return KeyNormalizer(key);
        }
        
        public void Invalidate()
        {
            _All.Invalidate();
        }

        public bool ContainsKey(TKey key)
        {
            return All.ContainsKey(NormalizeKey(key));
        }

        public virtual bool TryGetDictionary(TKey key, out ConcurrentDictionary<int, T> d)
        {
            return All.TryGetValue(NormalizeKey(key), out d);
        }

        /// <summary>
        /// The items array is a copy of the group's values, in no guaranteed order; on a miss it is
        /// null and the result is false.
        /// </summary>
        public virtual bool TryGetValue(TKey key, out T[] items)
        {            
            if(!All.TryGetValue(NormalizeKey(key), out var d))
            {
                items = null;
                return false;
            }

            items = d.Values.ToArray();
            return true;
        }

        /// <summary>
        /// An unknown key counts as 0 items.
        /// </summary>
        public virtual int Count(TKey key)
        {
            if (All.TryGetValue(NormalizeKey(key), out var d))
            {
                return d.Count;
            }

            return 0;
        }

        public void OnCreate(T item)
        {
            OnCreateOrUpdate(item);
        }

        /// <summary>
        /// Every group is scanned because the item's old key is not known. An item whose new key is
        /// invalid is also removed everywhere and then not re-added. An item already in its current
        /// group is left as stored, since TryAdd does not overwrite.
        /// </summary>
        public void OnUpdate(T item)
        {
            // An item missing from the group of its current key changed key: it leaves its old group.
            if (_All.IsValueCreated && !(GetKey(item, out var key) && All.TryGetValue(key, out var d) && d.ContainsKey(GetId(item))))
                foreach (var group in All.Values) group.TryRemove(GetId(item), out _);
            OnCreateOrUpdate(item);
        }

        /// <summary>
        /// Normalizes without validating; validity is checked separately where it matters.
        /// </summary>
        TKey GetKey(T item)
        {
            return NormalizeKey(KeyGetter(item));
        }

        bool GetKey(T item, out TKey key)
        {
            key = NormalizeKey(KeyGetter(item));
            return IsValid(key);
        }

        /// <summary>
        /// The item is only added under its current valid key; ids already present in that group
        /// are not replaced.
        /// </summary>
        private void OnCreateOrUpdate(T item)
        {
            // With no index built there is nothing to patch; the later build will include the
            // item.
            if (!_All.IsValueCreated) return;
            if(!GetKey(item, out var key))
            {
                return;
            }

            // Adds to an existing group or starts a new one.
            if (All.TryGetValue(key, out var d))
            {
                d.TryAdd(GetId(item), item);
            }
            else
            {
                // The new group is filled before it is offered to GetOrAdd, so if it wins it is
                // published already holding the item and the next TryAdd is a no-op.
                d = new ConcurrentDictionary<int, T>();

                d.TryAdd(GetId(item), item);

                // If another thread added the same key first, the item joins that group.
                All.GetOrAdd(key, d).TryAdd(GetId(item), item);
            }
        }

        /// <summary>
        /// Drops a built index so it is rebuilt on the next read; an unbuilt one is left alone.
        /// </summary>
        public void OnRefresh()
        {
            if (!_All.IsValueCreated) return;
            Invalidate();
        }

        /// <summary>
        /// Removes the item only from the group of its current key, so an entry left under an older
        /// key stays there.
        /// </summary>
        public void OnDelete(T item)
        {
            if (!_All.IsValueCreated) return;
            if (GetKey(item, out var key))
            {
                if(All.TryGetValue(key, out var d))
                {
                    d.TryRemove(GetId(item), out _);
                }
            }
        }

        /// <summary>
        /// Items are grouped by normalized key, invalid keys are skipped, and each group's ids are
        /// removed from the matching indexed group.
        /// </summary>
        public void OnDelete(T[] items)
        {
            if (!_All.IsValueCreated) return;
            foreach (var group in items.GroupBy(i => GetKey(i)).Where(g => IsValid(g.Key)).ToArray())
            {
                if (All.TryGetValue(group.Key, out var d))
                {
                    foreach(var i in group.ToArray())
                    {
                        d.TryRemove(GetId(i), out _);
                    }
                }
            }
        }
    }
}
