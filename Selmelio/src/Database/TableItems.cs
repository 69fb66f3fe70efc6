/*
 * Base repository that turns table records into typed items through the abstract CreateInstance. A
 * single create inserts a dictionary, either the model's ToCreate output or one passed in, and
 * wraps the resulting record. Get loads a record by id. A batch create sends all rows in one
 * insert, with the column list taken from the first model.
 */
using Selmelio.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Database
{
    public abstract class TableItems<T, TModel>
        where T : TableItem
        where TModel : TableItemModel<T>
    {
        private static readonly TableInsertOptions DatabaseInsertOptions = new()
        {
            // Do not publish messages from a table insert
            // Let the cache invalidation subscriptions call it
            NotifySubscriptions = false
        };

        public abstract T CreateInstance(DatabaseTableRecord record);

        public TableItems(DatabaseTable table)
        {
            Table = table;
        }

        public DatabaseTable Table { get; }

        public virtual bool Create(TModel model, out T item, out string errorMessage)
        {
            return Create(model.ToCreate(), out item, out errorMessage);
        }

        public virtual bool Create(Dictionary<string, string> data, out T item, out string errorMessage)
        {
            // On failure the item is default and errorMessage comes from the insert.
            if (!Table.Records.Insert(data, DatabaseInsertOptions, out var record, out errorMessage))
            {
                item = default;
                return false;
            }

            item = CreateInstance(record);

            return true;
        }

        public bool Get(int id, out T item)
        {
            if (Table.Records.Get(id, out var record))
            {
                item = CreateInstance(record);
                return true;
            }

            item = default;
            return false;
        }

        /// <summary>
        /// An empty array succeeds at once with a null message and no insert.
        /// </summary>
        public virtual bool Create(TModel[] items, out string errorMessage)
        {
            if (!items.Any())
            {
                errorMessage = null;
                return true;
            }

            // Columns come from the first model's ToDictionary, so keys that appear only in later
            // models are dropped, and each row is aligned to this column order.
            var keys = items.First().ToDictionary().Keys.ToArray();

            var values = new List<string[]>();
            foreach(var item in items)
            {
                var d = item.ToDictionary();
                var itemValues = new List<string>();
                foreach(var key in keys)
                {
                    itemValues.Add(d.Get(key));
                }
                values.Add(itemValues.ToArray());
            }
            
            // Uses the table's default insert options, not DatabaseInsertOptions.
            return Table.Records.Insert(keys, values, out errorMessage);
        }
    }
}
