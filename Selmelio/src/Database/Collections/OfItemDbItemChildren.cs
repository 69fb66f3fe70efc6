/*
 * Exposes the children of one parent record that live in a shared master collection, by querying
 * the master with the parent's id under ParentKey. Create sets the parent id through the
 * overridable SetParentId, saves through the master and then stores a list-order position taken
 * from a locally cached running maximum. Update and Delete pass straight through to the master.
 * The nested lookup types build queries that add the same parent filter to a single-column match.
 */
using Selmelio.Core;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Database.Collections
{
    public partial class OfItemDbItemChildren<TParent, TMaster, T, TModel>
        where TParent : OfItem
        where TMaster : DbItems<T, TModel>
        where T : DbItem
        where TModel : DbItemData<T>
    {
        /// <summary>
        /// Highest list order handed out so far; null until first computed from All. It is assigned
        /// only by the two list-order methods, so invalidation does not reset it.
        /// </summary>
        private int? _LastListOrder;

        /// <summary>
        /// Name under which each child's position is stored in its ListOrders; subclasses may set a
        /// different one.
        /// </summary>
        public string ListOrderKey { get; protected set; } = "listorder";

        public OfItemDbItemChildren(TParent parent, TMaster master, string parentKey)
        {
            Parent = parent;
            Master = master;
            ParentKey = parentKey;
            // Lookups hold this instance so that their queries include the parent filter.
            Lookups = new DbItemsLookups(this);
        }

        public TParent Parent { get; }
        public TMaster Master { get; }
        protected string ParentKey { get; }
        public DbItemsLookups Lookups { get; }

        protected int ParentId => Parent.Id;
        protected string OrderByKey { get; private set; }

        /// <summary>
        /// Stores the sort column and has the table create it with type TValueType if it is
        /// missing.
        /// </summary>
        protected void SetOrderByKey<TValueType>(string columnName)
        {
            OrderByKey = columnName;
            Master.Table.CreateColumnIfNecessary<TValueType>(columnName);
        }
        
        protected Dictionary<string, string> GetBaseQuery()
        {
            return new Dictionary<string, string>
            {
                [ParentKey] = Parent.Id.ToString()
            };
        }

        /// <summary>
        /// Queries the master on every call and sorts by OrderByKey, which stays null until
        /// SetOrderByKey is called.
        /// </summary>
        public virtual T[] All()
        {
            return Master.Query(GetBaseQuery(), OrderByKey);
        }

        /// <summary>
        /// Runs a fresh query on each read and sorts the result by list order.
        /// </summary>
        public T[] Ordered => OrderedGetter(All()).ToArray();
        
        protected virtual IOrderedEnumerable<T> OrderedGetter(IEnumerable<T> items)
        {
            return items.OrderBy(i => i.ListOrders.Get(ListOrderKey));
        }

        /// <summary>
        /// Both id and parent must match, so an id that belongs to another parent returns false.
        /// </summary>
        public virtual bool Get(int id, out T item)
        {
            var query = new Dictionary<string, string>
            {
                ["id"] = id.ToString(),
                [ParentKey] = ParentId.ToString()
            };

            var items = Master.Query(query);
            if (items.Length == 0)
            {
                item = default;
                return false;
            }

            item = items[0];

            return true;
        }

        /// <summary>
        /// For children with list orders 1, 4 and 2 this caches 4; with no children it caches 0.
        /// </summary>
        int GetLastListOrder()
        {
            if (!_LastListOrder.HasValue)
            {
                var last = All().OrderByDescending(i => i.ListOrders.Get(ListOrderKey)).FirstOrDefault();
                _LastListOrder = last != null ? last.ListOrders.Get(ListOrderKey) : 0;
            }
            return _LastListOrder.Value;
        }

        /// <summary>
        /// The cache is bumped before the record exists, so from a cached 4 this returns 5 and
        /// caches 5 even if the create later fails.
        /// </summary>
        int GetNextListOrder()
        {
            var value = GetLastListOrder() + 1;

            _LastListOrder = value;
            
            return value;
        }

        /// <summary>
        /// The parent id is set before the master create, and the list order is written only after
        /// a successful create, onto the returned record.
        /// </summary>
        public virtual AsyncResult<T> Create(TModel data)
        {
            SetParentId(data, ParentId);

            var listOrder = GetNextListOrder();

            var r = Master.Create(data);

            if (!r)
            {
                // On failure the master's result is returned as it stands, without a list order.
                return r;
            }

            r.Data.ListOrders.Update(ListOrderKey, listOrder);

            return r;
        }

        public virtual bool Update(T item, TModel data)
        {
            return Update(item, data, out var _);
        }

        public virtual bool Update(T item, TModel data, out string errorMessage)
        {
            return Master.Update(item, data, out errorMessage);
        }

        public virtual bool Delete(T item, out string errorMessage)
        {
            return Master.Delete(item, out errorMessage);
        }

        public virtual bool Delete(T[] items, out string errorMessage)
        {
            return Master.Delete(items, out errorMessage);
        }

        public virtual void OnInvalidateArrays()
        {
        }

        protected virtual void SetParentId(TModel model, int key)
        {
        }

        /// <summary>
        /// Calls the OnInvalidateArrays hook, which does nothing unless overridden.
        /// </summary>
        public virtual void InvalidateArrays()
        {
            OnInvalidateArrays();
        }

        public virtual void Invalidate()
        {
            InvalidateArrays();
        }

        public partial class DbItemsLookup<TKey> : Selmelio.Database.Collections.DbItemsLookup<TKey, T>
        {
            OfItemDbItemChildren<TParent, TMaster, T, TModel> Master { get; }

            /// <summary>
            /// Matches the lookup's Key column to the value v, limited to the current parent's id.
            /// </summary>
            protected override Dictionary<string, string> GetQuery(string v)
            {
                return new Dictionary<string, string>
                {
                    [Key] = v,
                    [Master.ParentKey] = Master.Parent.Id.ToString()
                };
            }
        }

        public class DbItemsLookups
        {
            public DbItemsLookups(OfItemDbItemChildren<TParent, TMaster, T, TModel> master)
            {
                Master = master;
            }

            OfItemDbItemChildren<TParent, TMaster, T, TModel> Master { get; }

            public DbItemsLookup<TKey> Create<TKey>(string key)
            {
                return new DbItemsLookup<TKey>(Master, key);
            }
        }

    }
}
