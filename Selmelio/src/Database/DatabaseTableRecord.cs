/*
 * Defines insert options, create/delete callbacks, and a row record whose updates reach its table
 * before its cached values.
 */
using System;

namespace Selmelio.Database
{
    public class TableInsertOptions
    {
        public bool NotifySubscriptions { get; set; } 

        /// <summary>
        /// The static Default notifies subscriptions, while a newly constructed instance leaves
        /// NotifySubscriptions false.
        /// </summary>
        public static TableInsertOptions Default { get; } = new TableInsertOptions
        {
            NotifySubscriptions = true, 
        };
    }

    public class DatabaseTableCallback 
    {
        public DatabaseTableCallback(Action<DatabaseTableRecord> onCreate, Action<int> onDelete)
        {
            OnCreate = onCreate;
            OnDelete = onDelete;
        }

        
        public Action<DatabaseTableRecord> OnCreate { get;}

        public Action<int> OnDelete { get; }
    }

}

namespace Selmelio.Database
{
    /// <summary>
    /// One row of a table; updates and refreshes go through its table.
    /// </summary>
    public class DatabaseTableRecord : Record
    {
        public DatabaseTableRecord(DatabaseTable table, int id, System.Collections.Generic.Dictionary<string, string> values)
        {
            Table = table;
            Id = id;
            Data = values;
        }

        public DatabaseTable Table { get; }

        public override string TableName => Table.Name;

        public override bool Update(System.Collections.Generic.Dictionary<string, string> values, out string errorMessage)
        {
            // The table is written first; on failure the cached Data stays unchanged and
            // errorMessage comes from the table.
            if (!Table.Update(Id, values, out errorMessage))
                return false;
            // Only after success are the given values merged into Data via Extend.
            Selmelio.Core.CollectionExtensions.Extend(Data, values);
            return true;
        }

        public override void Refresh()
        {
            // If Records.Get finds no row for this Id, Data is left as it was.
            if (Table.Records.Get(Id, out var fresh))
                Data = fresh.Data;
        }
    }
}
