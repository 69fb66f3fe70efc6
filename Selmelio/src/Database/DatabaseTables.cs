/*
 * Keeps a lazily built, name-keyed map of a database's tables and creates new tables through the
 * database's SQL statements. The map is filled from Database.Definitions() on first access, with
 * lowercased names, and grows as Create adds tables. Creation first tries one CREATE TABLE with
 * all columns. If that fails, it creates an empty table and adds the columns one by one. In both
 * cases the new table goes into the map with GetOrAdd, which keeps an entry that is already there.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Selmelio.Database
{
    using Selmelio.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class DatabaseTables<TConnection,TCommand,TReader> : DatabaseTables
        where TConnection : DbConnection
        where TCommand : DbCommand
        where TReader : DbDataReader
    {
        private Database<TConnection, TCommand, TReader> Database { get; }

        public DatabaseTables(Database<TConnection, TCommand, TReader> database)
        {
            this.Database = database;
            // Because this is Lazy, Definitions is queried on the first use of All and not again
            // for this instance.
            _All = ActionExtensions.GetLazy<ConcurrentDictionary<string, DatabaseTable>>(AllGetter);
        }

        private Lazy<ConcurrentDictionary<string, DatabaseTable>> _All { get; }

        public ConcurrentDictionary<string, DatabaseTable> All
        {
            get
            {
                return _All.Value;
            }
        }

        private ConcurrentDictionary<string, DatabaseTable> AllGetter()
        {
            var res = new ConcurrentDictionary<string, DatabaseTable>();
            foreach (var definition in Database.Definitions())
            {
                res.TryAdd(definition.Name.ToLower(), new DatabaseTable<TConnection, TCommand, TReader>(Database, definition));
            }

            return res;
        }

        public bool Get(string tableName, out DatabaseTable? table)
        {
            // The name is lowercased so it matches the keys.
            return All.TryGetValue(tableName.ToLower(), out table);
        }

        public DatabaseTable? Get(string tableName)
        {
            All.TryGetValue(tableName.ToLower(), out var table);
            return table;
        }

        public DatabaseTable? GetOrCreate(string tableName)
        {
            // Lowercasing first means 'Users' and 'users' share one table; an empty name is traced
            // and yields null.
            tableName = tableName.ToLower();

            if (tableName.IsEmpty())
            {
                Database.Trace("table is empty - could not create table.");
                return null;
            }

            if (All.TryGetValue(tableName, out var table))
            {
                return table;
            }

            // Locking on this instance around the second lookup and the create means concurrent
            // callers for a new name create it once.
            lock (this)
            {
                if (All.TryGetValue(tableName, out table))
                {
                    return table;
                }

                return Create(tableName);
            }
        }

        public bool Contains(string tableName)
        {
            return All.ContainsKey(tableName.ToLower());
        }

        public DatabaseTable? Create(string tableName)
        {
            // Uses the default table data for the name; on failure the reason goes to the console
            // and null is returned.
            if (Create(DatabaseTableData.Default(tableName), out var table, out var error))
            {
                return table;
            }
            else
            {
                Console.WriteLine("Error occurred creating table [" + tableName + "] because " + error);
                return null;
            }
        }

        /// <summary>
        /// Create a table. Same as Import only takes the .NET type rather than data.
        /// </summary>
        public bool Create(DatabaseTableData tableData, out DatabaseTable? table, out string? errorMessage)
        {
            // Changes the caller's tableData so the stored name matches its lowercased map key.
            tableData.Name = tableData.Name.ToLower();

            Database.Log("Creating table: " + tableData.Name);
            // If this statement with all columns fails, its errorMessage is overwritten by the
            // fallback below.
            if (Database.Execute(Database.CreateTableStatement(tableData.Name, tableData.Columns.ToArray()), out errorMessage))
            {
                table = new DatabaseTable<TConnection, TCommand, TReader>(Database, tableData) { IsNewlyCreated = true };
                table = All.GetOrAdd(tableData.Name.ToLower(), table);
                return true;
            }

            // Fallback: an empty table first, then one ALTER per column. A failing column stops
            // the loop, leaving the table with only the columns added before it, and nothing is
            // put into the map.
            if (!Database.Execute(Database.CreateTableStatement(tableData.Name, new DatabaseTableColumnData[0]), out errorMessage))
            {
                errorMessage = $"Error creating table {tableData.Name} because {errorMessage}";
                table = null;
                return false;
            }

            foreach (var column in tableData.Columns)
            {
                if (!Database.Execute(Database.AlterTableAddFieldStatement(tableData.Name, column.Name, column.Type, column.Size), out errorMessage))
                {
                    errorMessage = $"Error adding column {column.Name} to table {tableData.Name} because {errorMessage}";
                    table = null;
                    return false;
                }
            }

            // GetOrAdd returns the instance already in the map if another thread added the name
            // first, so all callers share one object.
            table = new DatabaseTable<TConnection, TCommand, TReader>(Database, tableData) { IsNewlyCreated = true };
            table = All.GetOrAdd(tableData.Name.ToLower(), table);
            return true;
        }

        /// <summary>
        /// Create a table. Same as Import only takes the .NET type rather than data.
        /// </summary>
        public bool Create(string tableName, Dictionary<string, DatabaseTableColumnTypes> columnDefs, out DatabaseTable? table, out string? errorMessage)
        {
            // Each column's Size is left at the DatabaseTableColumnData default.
            var td = new DatabaseTableData { Name = tableName.ToLower() };
            foreach (var column in columnDefs)
            {
                td.Columns.Add(new DatabaseTableColumnData() { Type = column.Value, Name = column.Key });
            }
            return Create(td, out table, out errorMessage);
        }

        /// <summary>
        /// Creates a new table, depending on the database flavour.
        /// jsonTableData is a serialized DatabaseTableData holding the table Name and its Columns (Name, Type, Size).
        /// </summary>
        public bool Import(string jsonTableData, out DatabaseTable? table, out string? errorMessage)
        {
            // Deserialization errors, and any exception from Create (including a null result for
            // JSON 'null'), become false with the JSON and the exception text in errorMessage.
            try
            {
                DatabaseTableData tableData = JsonConvert.DeserializeObject<DatabaseTableData>(jsonTableData);
                return Create(tableData, out table, out errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = "Could not deserialize table data: data=" + jsonTableData + ", ex=" + ex.ToString();
                table = null;
                return false;
            }
        }
    }
}
