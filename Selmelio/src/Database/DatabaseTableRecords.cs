/*
 * Reads and writes a table's rows through the DatabaseTable it wraps. It turns result dictionaries
 * into records and decides when an insert is announced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmelio.Core;

namespace Selmelio.Database
{
    /// <summary>
    /// The rows of a table, read from and written to the database.
    /// </summary>
    public class DatabaseTableRecords
    {
        public DatabaseTableRecords(DatabaseTable table)
        {
            Table = table;
        }

        public DatabaseTable Table { get; }

        public IEnumerable<T> Fetch<T>(string where, Func<Record, T> producer)
        {
            // Each record's id comes from the table's configured id field. The producer runs only
            // as the result is enumerated, once for each row on each enumeration.
            return Table.Select(Table.NewSelectStatement(where)).Select(values => producer(new DatabaseTableRecord(Table, values.Get(Table.IdField).ToInteger(), values)));
        }

        /// <summary>
        /// Subscribers of the table hear of the new record when the options ask for it.
        /// </summary>
        public bool Insert(Dictionary<string, string> values, TableInsertOptions options, out DatabaseTableRecord record, out string errorMessage)
        {
            if (!Table.Insert(values, options, out record, out errorMessage))
                return false;
            // The notification is sent only after a successful insert, as an Added change covering
            // the single new record.
            if (options.NotifySubscriptions)
                Table.Notify(new DatabaseTableRecordCallback(DatabaseTableRecordCallbackTypes.Added, new[] { record }, false));
            return true;
        }

        public bool Insert(string[] columns, List<string[]> values, out string errorMessage)
        {
            return Table.InsertMany(columns, values, out errorMessage);
        }

        public bool Get(int id, out DatabaseTableRecord record)
        {
            // Queries by the id field. When no row has the id, the record is null and the method
            // returns false.
            record = Table.Query(new Dictionary<string, string> { { Table.IdField, id.ToString() } }).FirstOrDefault();
            return record != null;
        }
    }
}
