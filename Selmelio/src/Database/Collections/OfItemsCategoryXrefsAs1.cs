/*
 * Presents the items linked to one parent through a cross-reference collection as a category, with
 * the parent on the first side of each link. Reads come from Xrefs.Join and Xrefs.IsLinked. Each
 * change goes to Xrefs first, then patches the cached Lookup when one exists, and calls
 * InvalidateArrays only if Lookup changed. Batch adds also give new items list-order positions
 * under a key made for this parent.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public abstract class OfItemsCategoryXrefsAs1<TParent, T, TXrefItem>
    : OfItemsCategory<TParent, T>, iOfItemsCategoryXrefs<T> where TParent : OfItem where T : OfItem where TXrefItem : OfItemXref<TParent, T>
{
    public OfItemsCategoryXrefsAs1(TParent parent, OfItems<T> items, OfItemsXrefs<TParent, T, TXrefItem> xrefs)
        : base(parent, items, string.Empty)
    {
        Xrefs = xrefs;
        // Each parent gets its own order key; for example, a spid of "ab-cd" and Id 7 give
        // "listorder_ab_cd_7".
        ListOrderKey = ListOrderPrefix + Parent.GetSpid().DoReplace("-", "_") + "_" + parent.Id.ToString();
    }

    public OfItemsXrefs<TParent, T, TXrefItem> Xrefs { get; }

    public const string ListOrderPrefix = "listorder_";

    /// <summary>
    /// Parent is the first side of each link, so this uses the Join overload that groups by
    /// first-side id and returns matching second-side items from Master.
    /// </summary>
    internal override ConcurrentDictionary<int, T> LookupGetter()
    {
        return Xrefs.Join(Parent, Master);
    }

    public override IEnumerable<T> AllGetter()
    {
        return Xrefs.Join(Parent, Master).Values;
    }

    public override bool IsMatch(T item)
    {
        return Xrefs.IsLinked(Parent, item);
    }

    public void Add(T[] items)
    {
        Xrefs.Add(Parent, items);
        // Xrefs has already been changed, and when no lookup is cached there is nothing more to
        // update.
        if (!IsLookupCreated())
        {
            return;
        }

        var max = 0;
        if (Ordered.LastOrDefault() is { } last)
        {
            // New items continue after the current last ordered item: if its order is 4, three
            // added items get 5, 6 and 7.
            max = last.ListOrders.Get(ListOrderKey) + 1;
        }

        var updated = false;
        foreach (var item in items)
        {
            if (Lookup.TryAdd(item.Id, item))
            {
                item.ListOrders.Update(ListOrderKey, max);
                updated = true;
            }

            // The counter advances even for items already in Lookup, so such items leave gaps in
            // the numbering.
            max += 1;
        }

        if (updated)
        {
            InvalidateArrays();
        }
    }

    public virtual void Add(T item)
    {
        Xrefs.Add(Parent, item);
        if (!IsLookupCreated())
        {
            return;
        }

        if (Lookup.TryAdd(item.Id, item))
        {
            InvalidateArrays();
        }
    }

    public virtual bool Remove(T item, out string? errorMessage)
    {
        // When the xref removal fails, the cached lookup is left untouched and the error message
        // is passed on.
        if (!Xrefs.Remove(Parent, item, out errorMessage))
        {
            return false;
        }

        if (!IsLookupCreated())
        {
            return true;
        }

        if (Lookup.TryRemove(item.Id, out _))
        {
            InvalidateArrays();
        }

        return true;
    }

    public void Remove(int[] itemIds)
    {
        Xrefs.Remove(Parent, itemIds);
        if (!IsLookupCreated())
        {
            return;
        }

        var updated = false;
        foreach (var itemId in itemIds)
        {
            if (Lookup.TryRemove(itemId, out _))
            {
                updated = true;
            }
        }

        if (updated)
        {
            InvalidateArrays();
        }
    }

    public void Remove(T[] items)
    {
        Xrefs.Remove(Parent, items);
        if (!IsLookupCreated())
        {
            return;
        }

        var updated = false;
        foreach (var item in items)
        {
            if (Lookup.TryRemove(item.Id, out _))
            {
                updated = true;
            }
        }

        if (updated)
        {
            InvalidateArrays();
        }
    }

    void iOfItemsCategoryXrefs<T>.Add(T item)
    {
        Add(item);
    }

    bool iOfItemsCategoryXrefs<T>.Remove(T item, out string? errorMessage)
    {
        return Remove(item, out errorMessage);
    }

    bool iOfItemsCategoryXrefs<T>.Contains(T item)
    {
        return IsMatch(item);
    }
}
