/*
 * Wraps one database Record as an item: Id comes from the record, Name and IsEnabled read and
 * write the "name" and "active" fields straight through it, and the list-order view is built from
 * the same record through a Cached factory.
 */
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database.Collections;

public class DbItem : IDbItem
{
    internal const string NameKey = "name";

    public DbItem(Record record)
    {
        Data = record;
        _ListOrders = new Cached<OfItemListOrders>(() => new OfItemListOrders(Data));
    }

    public Record Data { get; }

    public int Id => Data.Id;

    public virtual string? Name
    {
        get => Data.Get(NameKey);
        set => Data.Update(NameKey, value);
    }

    public virtual bool IsEnabled
    {
        get => Data.Get("active").ToBool();
        set => Data.Update("active", value);
    }

    private Cached<OfItemListOrders> _ListOrders { get; }
    public virtual OfItemListOrders ListOrders => _ListOrders.Value;
}
