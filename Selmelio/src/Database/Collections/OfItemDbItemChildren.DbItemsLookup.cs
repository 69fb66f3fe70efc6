/*
 * Builds a keyed lookup over the table and item factory of the children's master collection, and
 * keeps the children collection it was made for.
 */
namespace Selmelio.Database.Collections
{
    public partial class OfItemDbItemChildren<TParent, TMaster, T, TModel>
    {
        public partial class DbItemsLookup<TKey>
        {
            public DbItemsLookup(OfItemDbItemChildren<TParent, TMaster, T, TModel> master, string key) : base(master.Master.Table, key, master.Master.CreateInstance)
            {
                Master = master;
            }
        }
    }
}
