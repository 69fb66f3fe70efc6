using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Selmelio.Core;

namespace Selmelio.Database.Collections
{
    /// <summary>
    /// Non-generic base of every OfItems collection.
    /// </summary>
    public abstract class OfItems
    {
    }

    /// <summary>
    /// The items of one table, cached by id, with keyed lookups and groups and OfItemOnCrud
    /// subscribers told of every create, update, delete and refresh.
    /// </summary>
    public abstract class OfItems<T> : OfItems where T : OfItem
    {
        protected OfItems(Database database, string tableName)
        {
            Table = database.Tables.GetOrCreate(tableName);
            _All = new Cached<ConcurrentDictionary<int, T>>(AllGetter);
            Lookups = new OfItemsLookups(this);
            // Rows added or removed through the table, here or elsewhere, reach the cache too.
            Table.Subscribe(OnTableNotification);
            Table.OnExternalNotification.Add(new DatabaseTableCallback(record => OnCreated(CreateInstance(record)), id => OnDeleted(All.TryGetValue(id, out var item) ? new[] { item } : new T[0])));
        }

        public DatabaseTable Table { get; }

        private Cached<ConcurrentDictionary<int, T>> _All { get; }
        public ConcurrentDictionary<int, T> All => _All.Value;

        private ConcurrentDictionary<int, T> AllGetter() => new(Table.Query().Select(CreateInstance).ToDictionary(i => i.Id));

        public OfItemsLookups Lookups { get; }

        private ConcurrentBag<OfItemOnCrud<T>> Subscriptions { get; } = new();

        public virtual T CreateInstance(Record record)
        {
            return (T)Activator.CreateInstance(typeof(T), record);
        }

        public void Subscribe(OfItemOnCrud<T> callback)
        {
            Subscriptions.Add(callback);
        }

        /// <summary>
        /// Null when the table refuses the row; the reason is logged.
        /// </summary>
        public T Create(Dictionary<string, string> values)
        {
            // All is read before the insert, so the created item is the one that All keeps.
            _ = All;
            if (!Table.Insert(values, out var record, out var errorMessage))
            {
                Table.Log($"Error creating item because {errorMessage}");
                return null;
            }
            var item = CreateInstance(record);
            OnCreated(item);
            return item;
        }

        public bool Delete(T item, out string errorMessage) => Delete(new[] { item }, out errorMessage);

        public bool Delete(T[] items, out string errorMessage)
        {
            if (!Table.Delete(items.Select(i => i.Id).ToArray(), out errorMessage))
                return false;
            OnDeleted(items);
            return true;
        }

        /// <summary>
        /// A random token of 16 characters that no item has in the field.
        /// </summary>
        public string GenerateNewToken(string field)
        {
            string token;
            do token = 16.RandomString();
            while (All.Values.Any(i => i.Data.Get(field) == token));
            return token;
        }

        private void OnCreated(T item)
        {
            if (_All.IsValueCreated && !All.TryAdd(item.Id, item))
                return;
            Lookups.OnCreate(item);
            foreach (var subscription in Subscriptions.ToArray())
                subscription.OnCreate(item);
        }

        private void OnDeleted(T[] items)
        {
            if (_All.IsValueCreated)
                foreach (var item in items)
                    All.TryRemove(item.Id, out _);
            Lookups.OnDelete(items);
            var ids = items.Select(i => i.Id).ToArray();
            foreach (var subscription in Subscriptions.ToArray())
                subscription.OnDelete(ids);
        }

        private void OnTableNotification(DatabaseTableRecordCallback notification)
        {
            if (notification.Type == DatabaseTableRecordCallbackTypes.Refreshed)
            {
                _All.Invalidate();
                Lookups.OnRefresh();
                foreach (var subscription in Subscriptions.ToArray())
                    subscription.OnRefresh();
            }
            else if (notification.Type is DatabaseTableRecordCallbackTypes.Added or DatabaseTableRecordCallbackTypes.MultipleAdded)
            {
                foreach (var record in notification.Records)
                    OnCreated(CreateInstance(record));
            }
        }

        /// <summary>
        /// The lookups and groups over the items, kept current with them.
        /// </summary>
        public class OfItemsLookups
        {
            internal OfItemsLookups(OfItems<T> master)
            {
                Master = master;
                Items = new ItemsLookups<T>(() => master.All.Values, i => i.Id);
            }

            private OfItems<T> Master { get; }
            private ItemsLookups<T> Items { get; }

            public OfItemsLookup<string> Create(Func<T, string> keyGetter, Func<string, string> keyNormalizer = null, Func<string, bool> keyValidator = null)
            {
                return new OfItemsLookup<string>(Items.Create(keyGetter, keyNormalizer, keyValidator));
            }

            public OfItemsLookupGroup<TTKey> CreateGroup<TTKey>(Func<T, TTKey> keyGetter)
            {
                return new OfItemsLookupGroup<TTKey>(Items.CreateGroup(keyGetter));
            }

            public void OnCreate(T item) => Items.OnCreate(item);

            /// <summary>
            /// The lookups and the master's subscribers hear of the update.
            /// </summary>
            public void OnUpdate(T item)
            {
                Items.OnUpdate(item);
                foreach (var subscription in Master.Subscriptions.ToArray())
                    subscription.OnUpdate(item);
            }

            public void OnDelete(T[] items) => Items.OnDelete(items);

            public void OnRefresh() => Items.OnRefresh();
        }

        /// <summary>
        /// One item per key; a derived lookup keeps its own index.
        /// </summary>
        public class OfItemsLookup<TTKey>
        {
            protected OfItemsLookup()
            {
            }

            internal OfItemsLookup(ItemsLookup<T, TTKey> lookup)
            {
                Lookup = lookup;
            }

            private ItemsLookup<T, TTKey> Lookup { get; }

            public virtual bool TryGetValue(TTKey key, out T item) => Lookup.TryGetValue(key, out item);
        }

        /// <summary>
        /// The items under each key; a derived group keeps its own index.
        /// </summary>
        public class OfItemsLookupGroup<TTKey>
        {
            protected OfItemsLookupGroup()
            {
            }

            internal OfItemsLookupGroup(ItemsLookupGroup<T, TTKey> group)
            {
                Group = group;
            }

            private ItemsLookupGroup<T, TTKey> Group { get; }

            public Func<T, TTKey> KeyGetter => Group.KeyGetter;

            public virtual bool TryGetValue(TTKey key, out T[] items) => Group.TryGetValue(key, out items);

            public virtual bool TryGetDictionary(TTKey key, out ConcurrentDictionary<int, T> d) => Group.TryGetDictionary(key, out d);
        }
    }

    /// <summary>
    /// The items of a master collection that belong to one parent, by the parent's id in the key
    /// field.
    /// </summary>
    public abstract class OfItemsCategory<TParent, T> : OfItemsCategoryBase<int, TParent, T> where TParent : OfItem where T : OfItem
    {
        protected OfItemsCategory(TParent parent, OfItems<T> items, string key) : base(parent, items, p => p.Id, c => c.Data.Get<int>(key), c => c.Id)
        {
        }

        public override bool IsEqual(int key1, int key2) => key1 == key2;
    }
}
