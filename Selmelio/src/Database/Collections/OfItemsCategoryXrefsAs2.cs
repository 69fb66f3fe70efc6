/*
 * Gives the same category view over linked items as the first-side variant, but with the parent on
 * the second side of each cross-reference. Membership and contents are read through Xrefs.Join and
 * Xrefs.IsLinked. Every add or remove updates Xrefs before touching the cached Lookup, and it
 * skips the cache when none has been built. Batch adds place new items after the last ordered one
 * under a per-parent order key.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public abstract class OfItemsCategoryXrefsAs2<T, TParent, TXrefItem>
    : OfItemsCategory<TParent, T>, iOfItemsCategoryXrefs<T>
    where T : OfItem where TParent : OfItem where TXrefItem : OfItemXref<T, TParent>
{
    public OfItemsCategoryXrefsAs2(TParent parent, OfItems<T> items, OfItemsXrefs<T, TParent, TXrefItem> xrefs)
        : base(parent, items, string.Empty)
    {
        Xrefs = xrefs;
        // The key depends on the parent alone; for example, a spid of "ab-cd" and Id 7 give
        // "listorder_ab_cd_7", so one item can hold a different position under each parent.
        ListOrderKey = ListOrderPrefix + Parent.GetSpid().DoReplace("-", "_") + "_" + parent.Id.ToString();
    }

    public OfItemsXrefs<T, TParent, TXrefItem> Xrefs { get; }

    public const string ListOrderPrefix = "listorder_";

    /// <summary>
    /// Parent is the second side of each link here, so the Join overload grouped by second-side id
    /// is used and first-side items are taken from Master.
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
        // When no lookup exists yet, the xref change alone is enough and no order values are
        // written.
        if (!IsLookupCreated())
        {
            return;
        }

        var max = 0;
        if (Ordered.LastOrDefault() is { } last)
        {
            // Numbering resumes one past the last ordered item: with a last order of 9, two new
            // items get 10 and 11.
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

            // The counter still moves for items that were already present, leaving gaps.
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
        // A failed xref removal returns false at once, keeping the cached lookup as it was.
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
