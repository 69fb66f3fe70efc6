/*
 * Holds the five handlers that item changes are reported to: create, update, delete by an array of
 * ids, list-order change and refresh; each is fixed at construction.
 */
using System;

namespace Selmelio.Database.Collections
{
    public class OfItemOnCrud<T> where T : OfItem
    {
        /// <summary>
        /// Runs the one callback on create and on refresh; update, delete and list-order changes do
        /// nothing.
        /// </summary>
        public OfItemOnCrud(Action callback) : this(
                    item => callback()
                ,   item => { }
                ,   item => { }
                ,   item => { }
                ,   callback
            )
        { }
        public OfItemOnCrud(Action<T> onCreate, Action<T> onUpdate, Action<int[]> onDelete, Action<T> onListOrderUpdated, Action onRefresh)
        {
            OnCreate = onCreate;
            OnUpdate = onUpdate;
            OnDelete = onDelete;
            OnRefresh = onRefresh;
            OnListOrderUpdated = onListOrderUpdated;
        }
        public Action<int[]> OnDelete { get; }
        public Action<T> OnCreate { get; }
        public Action<T> OnUpdate { get; }
        public Action OnRefresh { get; }
        public Action<T> OnListOrderUpdated { get; }
    }
}
