/*
 * A view of the cross references of one T1 parent: All, Add and Remove forward to the DbItemsXrefs
 * master with the parent on the T1 side, and Invalidate does nothing.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;
public class DbItemsCategoryXrefsAs1<T1, T1Model, T2, T2Model>
    (T1 parent, DbItemsXrefs<T1, T1Model, T2, T2Model> master)
    where T1 : DbItem where T1Model : DbItemData<T1>
    where T2 : DbItem where T2Model : DbItemData<T2>
{
    public T1 Parent { get; } = parent;
    public DbItemsXrefs<T1, T1Model, T2, T2Model> Master { get; } = master;
    public T2[] All() => Master.GetAll(Parent);
    public void Add(T2 item) => Master.Create(Parent, item);
    public void Remove(T2 item) => Master.Delete(Parent, item);
    /// <summary>
    /// Removes each item in turn, each one through its own master Delete call.
    /// </summary>
    public void Remove(T2[] items)
    {
        foreach (var item in items)
        {
            Remove(item);
        }
    }
    public void Invalidate()
    {
    }
}
