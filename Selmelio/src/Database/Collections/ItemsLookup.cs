/*
 * Keeps keyed indexes over a collection supplied by a master function. Each index is built on
 * first read and then kept current by change notifications. ItemsLookup runs the master through
 * Parallel.ForEach, normalizes and validates each item's key, and stores one item per key in a
 * concurrent dictionary held in _All. OnCreate, OnUpdate, OnDelete and OnRefresh patch or drop
 * that dictionary only once it exists. Before that they do nothing, since the first read builds
 * from the master. The derived lookups change which keys are valid, and ByStringsLookup indexes
 * each item under several keys.
 */
using Selmelio.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selmelio.Database.Collections
{
    /// <summary>
    /// Empty and whitespace-only strings are rejected as keys unless a validator is given.
    /// </summary>
    public class ByStringLookup<T> : ItemsLookup<T, string> where T : class
    {
        public ByStringLookup(System.Func<IEnumerable<T>> master, System.Func<T, string> keyGetter, System.Func<string, string> keyNormalizer = null, System.Func<string, bool> keyValidator = null) : base(master, keyGetter, keyNormalizer, keyValidator)
        {
        }

        internal override bool DefaultValidator(string key)
        {
            return !key.IsEmpty();
        }
    }

    /// <summary>
    /// Each item is indexed under every valid key from KeysGetter. KeyGetter still supplies the
    /// single key that the base class uses in OnUpdate, OnCreate and OnDelete.
    /// </summary>
    public class ByStringsLookup<T> : ItemsLookup<T, string> where T : class
    {
        public ByStringsLookup(System.Func<IEnumerable<T>> master, System.Func<T, string[]> keysGetter, System.Func<T, string> keyGetter, System.Func<string, string> keyNormalizer = null, System.Func<string, bool> keyValidator = null) : base(master, keyGetter, keyNormalizer, keyValidator)
        {
            KeysGetter = keysGetter;
        }

        System.Func<T, string[]> KeysGetter { get; }
            
        internal override ConcurrentDictionary<string, T> AllGetter()
        {
            var dictionary = new ConcurrentDictionary<string, T>();

            // When two items share a key, TryAdd keeps whichever thread got there first, so the
            // winner is not fixed.
            Parallel.ForEach(Master(), (item) =>
            {
                if(GetKeys(item, out var keys))
                {
                    foreach (var key in keys)
                    {
                        dictionary.TryAdd(key, item);
                    }
                }
            });

            return dictionary;
        }

        bool GetKeys(T item, out string[] keys)
        {
            var unnormalized = KeysGetter(item);
            // An item with no keys is skipped. Otherwise each key is normalized, invalid ones are
            // dropped, and the item is skipped if none remain.
            if (unnormalized.Length == 0)
            {
                keys = null;
                return false;
            }

            var list = new List<string>();
            foreach(var u in unnormalized)
            {
                var n = NormalizeKey(u);
                if(IsValid(n))
                {
                    list.Add(n);
                }
            }
            keys = list.ToArray();
            return keys.Length != 0;
        }

        internal override bool DefaultValidator(string key)
        {
            return !key.IsEmpty();
        }

        /// <summary>
        /// This checks the item's whole key set, so OnUpdate keeps every entry the item still owns
        /// and not just its KeyGetter key.
        /// </summary>
        internal override bool HasKey(T item, string key) => GetKeys(item, out var keys) && keys.Contains(key);
    }

    public class ByIntegerLookup<T> : ItemsLookup<T, int> where T : class
    {
        internal ByIntegerLookup(System.Func<IEnumerable<T>> master, System.Func<T, int> keyGetter, System.Func<int, int> keyNormalizer = null, System.Func<int, bool> keyValidator = null) : base(master, keyGetter, keyNormalizer, keyValidator)
        {
        }

        /// <summary>
        /// Zero counts as no key.
        /// </summary>
        internal override bool DefaultValidator(int key)
        {
            return key != 0;
        }
    }
    
    public class ItemsLookup<T, TKey>: IItemsLookup<T> where T: class
    {
        internal System.Func<IEnumerable<T>> Master { get; }
        public System.Func<T, TKey> KeyGetter { get; }
        public System.Func<TKey, TKey> KeyNormalizer { get; } = (TKey k) => k;
        /// <summary>
        /// This default is always replaced in the constructor, by the given validator or by
        /// DefaultValidator. A derived override of DefaultValidator is the one used.
        /// </summary>
        internal System.Func<TKey, bool> IsValid { get; } = (TKey k) => k != null;

        internal ItemsLookup(System.Func<IEnumerable<T>> master, System.Func<T, TKey> keyGetter, System.Func<TKey, TKey> keyNormalizer = null, System.Func<TKey, bool> keyValidator = null)
        {
            Master = master;
            KeyGetter = keyGetter;
            if (keyNormalizer != null)
            {
                KeyNormalizer = keyNormalizer;
            }
            if (keyValidator == null)
            {
                IsValid = DefaultValidator;
            }
            else
            {
                IsValid = keyValidator;
            }
            // The index dictionary comes from AllGetter through _All. IsValueCreated is used below
            // to skip updates while the dictionary is not built.
            _All = new Cached<ConcurrentDictionary<TKey, T>>(AllGetter);
        }

        Cached<ConcurrentDictionary<TKey, T>> _All { get; }

        ConcurrentDictionary<TKey, T> All => _All.Value;

        internal virtual ConcurrentDictionary<TKey, T> AllGetter()
        {
            var dictionary = new ConcurrentDictionary<TKey, T>();

            Parallel.ForEach(Master(), (item) =>
            {
                if(GetKey(item, out var key))
                {
                    dictionary.TryAdd(NormalizeKey(key), item);
                }                
            });

            return dictionary;
        }

        internal virtual bool DefaultValidator(TKey key)
        {
            return key != null;
        }

        /// <summary>
        /// The item's current normalized key is compared with the given key through object.Equals.
        /// </summary>
        internal virtual bool HasKey(T item, TKey key) => GetKey(item, out var current) && Equals(current, key);

        internal TKey NormalizeKey(TKey key)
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

        public virtual bool TryGetValue(TKey key, out T item)
        {
            // The key is normalized first, so lookups match the form the keys were stored in.
            return All.TryGetValue(NormalizeKey(key), out item);
        }

        public void OnCreate(T item)
        {
            OnCreateOrUpdate(item);
        }

        public void OnUpdate(T item)
        {
            // Before the first read there is nothing to patch.
            if (_All.IsValueCreated)
            {
                var isValid = GetKey(item, out var key);
                // An item not stored under its current key changed key or instance: the keys it no
                // longer has are dropped, and it replaces the item stored under its key.
                if (!(isValid && All.TryGetValue(key, out var stored) && stored == item))
                    foreach (var old in All.Where(p => p.Value == item && !HasKey(item, p.Key)).ToArray()) All.TryRemove(old);
                // For an item renamed from "a" to "b", the scan above drops "a" and this line
                // stores the item under "b". OnCreateOrUpdate's TryAdd then finds "b" taken and
                // changes nothing.
                if (isValid) All[key] = item;
            }
            OnCreateOrUpdate(item);
        }

        internal bool GetKey(T item, out TKey key)
        {
            key = NormalizeKey(KeyGetter(item));
            return IsValid(key);
        }

        private void OnCreateOrUpdate(T item)
        {
            if (!_All.IsValueCreated) return;
            if (GetKey(item, out var key))
            {
                // TryAdd keeps an existing entry; OnUpdate has already stored an updated item.
                All.TryAdd(key, item);
            }
        }

        public void OnRefresh()
        {
            if (!_All.IsValueCreated) return;
            // The built dictionary is dropped, so the next read rebuilds it from the master.
            Invalidate();
        }

        public void OnDelete(T item)
        {
            if (!_All.IsValueCreated) return;
            // Whatever is stored under the item's current key is removed, even a different
            // instance. In a ByStringsLookup only the KeyGetter key is removed, not the keys from
            // KeysGetter.
            if (GetKey(item, out var key))
            {
                All.TryRemove(key, out _);
            }
        }

        public void OnDelete(T[] items)
        {
            if (!_All.IsValueCreated) return;
            foreach (var i in items)
            {
                if (GetKey(i, out var key))
                {
                    All.TryRemove(key, out _);
                }
            }
        }

        public bool ContainsKey(TKey key)
        {
            return All.ContainsKey(NormalizeKey(key));
        }

        public TKey[] Keys()
        {
            // Returns a snapshot array, so later index changes do not affect it.
            return All.Keys.ToArray();
        }

        public ConcurrentDictionary<TKey, T> ToDictionary()
        {
            // Returns a copy, so callers can change it without touching the index.
            var d = new ConcurrentDictionary<TKey, T>();
            foreach (var kvp in All)
            {
                d.TryAdd(kvp.Key, kvp.Value);
            }
            return d;
        }
    }
}
