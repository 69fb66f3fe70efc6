/*
 * Scopes a master DbItems collection to one parent item by adding "ParentKey = parent id" to every
 * query, so All, Get and nested lookups see only that parent's children. Create stamps the parent
 * id through SetParentId, inserts through the master and then writes the next list order onto the
 * new item. Update and Delete pass straight to the master. The next list order is kept in memory
 * after its first computation from the children.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public class DbItemChildren<TParent, TMaster, T, TModel>
    where TParent : IDbItem
    where TMaster : DbItems<T, TModel>
    where T : DbItem
    where TModel : DbItemData<T>
{
    public DbItemChildren(TParent parent, TMaster master, string parentKey)
    {
        Parent = parent;
        Master = master;
        ParentKey = parentKey;
        Lookups = new(this);
    }

    public TParent Parent { get; }
    public TMaster Master { get; }
    protected string ParentKey { get; }
    /// <summary>
    /// Names the entry in each item's ListOrders that Ordered, GetLastListOrder and Create read and
    /// write. Subclasses may change it.
    /// </summary>
    public string ListOrderKey { get; protected set; } = "listorder";
    public DbItemChildren<TParent, TMaster, T, TModel>.DbItemsLookups Lookups { get; }

    protected int ParentId => Parent.Id;
    protected string? OrderByKey
    {
        get; private set;
    }

    /// <summary>
    /// The column name becomes the ORDER BY for All. The column is also created in the master table
    /// with TValueType's type if missing, so call this before the first All for it to take effect.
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
            { ParentKey, Parent.Id.ToString() }
        };
    }

    public virtual T[] All()
    {
        return Master.Query(GetBaseQuery(), OrderByKey);
    }

    /// <summary>
    /// Sorts in memory by each child's list-order value, smallest first, and does not use
    /// OrderByKey.
    /// </summary>
    public T[] Ordered => [.. All().OrderBy(i => i.ListOrders.Get(ListOrderKey))];

    protected virtual IOrderedEnumerable<T> OrderedGetter(IEnumerable<T> items) => items.OrderByDescending(i => i.Id);

    /// <summary>
    /// Matches both id and parent, so an id that exists under another parent returns false. It
    /// queries the table directly and does not use the master's id cache.
    /// </summary>
    public virtual bool Get(int id, out T item)
    {
        var query = new Dictionary<string, string>
        {
            { "id", id.ToString() },
            { ParentKey, ParentId.ToString() }
        };
        var items = Master.Query(query);
        if (items.Length == 0)
        {
            item = default!;
            return false;
        }
        item = items[0];
        return true;
    }

    /// <summary>
    /// Null until first use. GetLastListOrder then fills it from the highest list order among the
    /// children (0 when there are none). After that, GetNextListOrder only increments it in memory.
    /// Example: children at 3 and 7 give 8, then 9; with no children the first is 1.
    /// </summary>
    private int? _LastListOrder = default;
    private int GetLastListOrder()
    {
        if (!_LastListOrder.HasValue)
        {
            var lastItem = All().OrderByDescending(i => i.ListOrders.Get(ListOrderKey)).FirstOrDefault();
            _LastListOrder = lastItem is null ? 0 : lastItem.ListOrders.Get(ListOrderKey);
        }
        return _LastListOrder!.Value;
    }
    private int GetNextListOrder()
    {
        var value = GetLastListOrder() + 1;
        _LastListOrder = value;
        return value;
    }
    public virtual AsyncResult<T> Create(TModel data)
    {
        SetParentId(data, ParentId);
        // The number is taken before the insert, so a failed create still uses it up. If 8 fails,
        // the next successful child gets 9.
        var listorder = GetNextListOrder();
        var result = Master.Create(data);
        if (!result) { return result; }
        // Written only after a successful insert, onto the new item's ListOrders under
        // ListOrderKey.
        result.Data.ListOrders.Update(ListOrderKey, listorder);
        return result;
    }
    public virtual bool Update(T item, TModel data) => this.Update(item, data, out _);
    public virtual bool Update(T item, TModel data, out string errorMessage)
    {
        return Master.Update(item, data, out errorMessage);
    }
    public virtual bool Delete(T item, out string errorMessage) => Master.Delete(item, out errorMessage);
    public virtual bool Delete(T[] items, out string errorMessage) => Master.Delete(items, out errorMessage);
    public virtual void OnInvalidateArrays() { }
    /// <summary>
    /// Does nothing by default. Unless a subclass writes the parent id into the model, nothing in
    /// this class puts ParentKey into the created record.
    /// </summary>
    protected virtual void SetParentId(TModel model, int key) { }
    public virtual void InvalidateArrays() => OnInvalidateArrays();
    public virtual void Invalidate() => InvalidateArrays();

    public class DbItemsLookup<TKey> : Selmelio.Database.Collections.DbItemsLookup<TKey, T>
    {
        private DbItemChildren<TParent, TMaster, T, TModel> Master { get; }

        /// <summary>
        /// Uses the master's table and CreateInstance, so looked-up items get the same type
        /// resolution as master queries.
        /// </summary>
        public DbItemsLookup(DbItemChildren<TParent, TMaster, T, TModel> master, string key) : base(master.Master.Table, key, master.Master.CreateInstance)
        {
            Master = master;
        }

        /// <summary>
        /// Adds the parent filter so a key only matches a child of this parent.
        /// </summary>
        protected override Dictionary<string, string> GetQuery(string v)
        {
            return new Dictionary<string, string>
            {
                { Key, v },
                { Master.ParentKey, Master.Parent.Id.ToString() }
            };
        }
    }

    /// <summary>
    /// Unlike DbItems.DbItemsLookups, this does not keep the lookups it creates, so
    /// DbItems.Invalidate never clears their caches.
    /// </summary>
    public class DbItemsLookups(DbItemChildren<TParent, TMaster, T, TModel> master)
    {
        private DbItemChildren<TParent, TMaster, T, TModel> Master { get; } = master;

        public DbItemChildren<TParent, TMaster, T, TModel>.DbItemsLookup<TKey> Create<TKey>(string key)
        {
            return new DbItemChildren<TParent, TMaster, T, TModel>.DbItemsLookup<TKey>(Master, key);
        }
    }
}
