/*
 * Caches a table's columns by lowercased name and adds missing columns to the database on demand.
 * The cache is built from the table's schema data on first read and rebuilt after Invalidate.
 * Create runs the database's ALTER TABLE statement and then inserts the new column into the live
 * cache, so callers see it without a reload. GetOrCreate checks the cache, then takes a
 * per-instance lock and checks again before creating, so concurrent GetOrCreate calls for one name
 * create it once. The Ensure overloads do nothing unless the database has flex mode on; otherwise
 * they create the named columns and let existing ones grow to fit the given values.
 */
using System;
using Selmelio.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Selmelio.Database
{
    using Selmelio.Core;

    public class DatabaseTableColumns
    {
        /// <summary>
        /// Shared by all instances; only the log line in the sized Create overload depends on it.
        /// </summary>
        public static bool NotifyOnColumnCreates { get; set; } = true;

        public DatabaseTable Table { get; }

        /// <summary>
        /// Guards the create path of the GetOrCreate overloads; plain reads go through the
        /// concurrent dictionary without it.
        /// </summary>
        private object GetOrCreateLocker = new object();

        public DatabaseTableColumns(DatabaseTable table)
        {
            this.Table = table;

            // Wrapped in Cached so the column list is built on first use and can be rebuilt after
            // Invalidate.
            _All = new Cached<ConcurrentDictionary<string, DatabaseTableColumn>>(AllGetter);
        }

        private Cached<ConcurrentDictionary<string, DatabaseTableColumn>> _All { get; }

        public ConcurrentDictionary<string, DatabaseTableColumn> All
        {
            get
            {
                return _All.Value;
            }
        }

        /// <summary>
        /// Calls InvalidateSchema on the table before reading Table.Data.Columns. Columns that are
        /// not LongString are added first, and TryAdd keeps the first entry for a key, so when two
        /// schema columns differ only in case the other type wins. For example, Body as String and
        /// body as LongString leave the String one under 'body'.
        /// </summary>
        private ConcurrentDictionary<string, DatabaseTableColumn> AllGetter()
        {
            Table.InvalidateSchema();

            var res = new ConcurrentDictionary<string, DatabaseTableColumn>();
            foreach (var column in Table.Data.Columns.Where(c => c.Type != DatabaseTableColumnTypes.LongString))
            {
                res.TryAdd(column.Name.ToLower(), new DatabaseTableColumn(Table, column));
            }

            foreach (var column in Table.Data.Columns.Where(c => c.Type == DatabaseTableColumnTypes.LongString))
            {
                res.TryAdd(column.Name.ToLower(), new DatabaseTableColumn(Table, column));
            }

            return res;
        }

        /// <summary>
        /// The next read of All calls AllGetter again and rebuilds the dictionary from the table's
        /// schema data.
        /// </summary>
        public void Invalidate()
        {
            _All.Invalidate();
        }

        /// <summary>
        /// Leaves out the id field and any column whose stored name starts with listorder_ or
        /// custom_; StartsWith here is case-sensitive.
        /// </summary>
        public IEnumerable<DatabaseTableColumn> Exportable => All.Values.Where(n => n.Name != Table.IdField && !n.Name.StartsWith("listorder_") && !n.Name.StartsWith("custom_"));

        public override string ToString() => All.Keys.Join(",");

        /// <summary>
        /// Lookups ignore case because both the cache keys and the name are lowercased.
        /// </summary>
        public bool Get(string name, out DatabaseTableColumn column)
        {
            return All.TryGetValue(name.ToLower(), out column);
        }

        /// <summary>
        /// Returns only success or failure; the column and the error text are discarded.
        /// </summary>
        public bool GetOrCreate(string name, DatabaseTableColumnTypes type = DatabaseTableColumnTypes.String)
        {
            return GetOrCreate(name, type, out _, out _);
        }

        /// <summary>
        /// The unlocked lookup serves the common case, and the second lookup under the lock stops
        /// two threads from both creating the column. The caller's type is used, with a size of
        /// 255.
        /// </summary>
        public bool GetOrCreate(string name, DatabaseTableColumnTypes type, out DatabaseTableColumn? col, out string? errorMessage)
        {
            if (Get(name, out col))
            {
                errorMessage = null;
                return true;
            }

            lock (GetOrCreateLocker)
            {
                if (Get(name, out col))
                {
                    errorMessage = null;
                    return true;
                }
                return Create(name, type, out col, out errorMessage);
            }
        }

        /// <summary>
        /// Gets a column from cache, if it exists. Otherwise creates the column and returns it.
        /// </summary>
        public bool GetOrCreate(string name, out DatabaseTableColumn? column, out string? errorMessage)
        {
            // Same double-checked pattern, but Create picks the type by guessing from the name.
            if (Get(name, out column))
            {
                errorMessage = null;
                return true;
            }

            lock (GetOrCreateLocker)
            {
                if (Get(name, out column))
                {
                    errorMessage = null;
                    return true;
                }
                return Create(name, out column, out errorMessage);
            }
        }

        public bool Contains(string name)
        {
            return All.ContainsKey(name.ToLower());
        }

        /// <summary>
        /// Tries every name even after a failure and collects one line per failed column;
        /// errorMessage is an empty string when all succeed.
        /// </summary>
        public bool Create(string[] columns, out string errorMessage)
        {
            StringBuilder error = new StringBuilder();
            bool result = true;
            foreach (var name in columns)
            {
                if (!GetOrCreate(name, out _, out var err))
                {
                    result = false;
                    error.AppendLine($"Error creating column {name} because {err}");
                }
            }
            errorMessage = error.ToString();
            return result;
        }

        public bool Create(string name, out DatabaseTableColumn? column, out string? errorMessage)
        {
            // The type comes from GuessTypeFrom and the size is fixed at 255.
            return Create(name, GuessTypeFrom(name), 255, out column, out errorMessage);
        }

        /// <summary>
        /// Matches a few known names after lowercasing; any other name, such as 'colour', falls
        /// back to String.
        /// </summary>
        private DatabaseTableColumnTypes GuessTypeFrom(string name)
        {
            name = name.ToLower();
            switch (name)
            {
                case "active":
                case "body":
                    return DatabaseTableColumnTypes.LongString;
                case "name":
                case "spid":
                case "gsid":
                case "sid":
                    return DatabaseTableColumnTypes.String;
                case "price":
                    return DatabaseTableColumnTypes.Float;
                case "dateadded":
                case "startdate":
                case "lastupdated":
                case "enddate":
                    return DatabaseTableColumnTypes.Date;
                default:
                    return DatabaseTableColumnTypes.String;
            }
        }

        public bool Create(string name, DatabaseTableColumnTypes type, out DatabaseTableColumn? column, out string? errorMessage)
        {
            // Logs unconditionally, then creates the column with size 255.
            Table.Database.Log("Adding Table Column (A): table=" + Table.Name + ", column=" + name);
            return Create(name, type, 255, out column, out errorMessage);
        }


        /// <summary>
        /// This overload takes no lock, so callers that need a single creation per name go through
        /// GetOrCreate.
        /// </summary>
        public bool Create(string name, DatabaseTableColumnTypes type, int size, out DatabaseTableColumn? column, out string? errorMessage)
        {
            // A read-only database refuses schema changes before the name is even checked.
            if (Table.Database.IsReadOnly)
            {
                errorMessage = "This database is read-only";
                column = null;
                return false;
            }

            if (name.IsEmpty())
            {
                errorMessage = "Could not create column in table: " + Table.Name + " because no column name given.";
                column = null;
                return false;
            }

            // An existing column counts as success without touching the database.
            if (Get(name, out column))
            {
                errorMessage = null;
                return true;
            }

            if (NotifyOnColumnCreates)
            {
                Table.Database.Log("Adding Table Column: table=" + Table.Name + ", column=" + name);
            }
            // The statement text comes from the database; if it fails, nothing is added to the
            // cache.
            if (!Table.Database.Execute(Table.Database.AlterTableAddFieldStatement(Table.Name, name, type, size), out errorMessage))
            {
                errorMessage = "Error creating column because " + errorMessage;
                return false;
            }
            // The new column goes straight into the live cache so later lookups find it without a
            // rebuild; TryAdd keeps any entry already present under that key.
            column = new DatabaseTableColumn(Table, new DatabaseTableColumnData() { Name = name, Type = type, Size = size });
            All.TryAdd(name.ToLower(), column);
            return true;
        }

        /// <summary>
        /// With flex mode off this returns success without checking anything. Otherwise it creates
        /// every key, then calls GrowToFit for each non-null value whose column is cached. Failures
        /// are collected while the loop continues.
        /// </summary>
        public bool Ensure(IEnumerable<ColumnValue> values, out string? errorMessage)
        {
            if (!Table.Database.IsFlexEnabled)
            {
                errorMessage = null;
                return true;
            }

            StringBuilder error = new StringBuilder();
            bool result = true;
            try
            {
                if (!Create(values.Select(i => i.Key).ToArray(), out var createError))
                {
                    error.Append(createError);
                    result = false;
                }

                // Null values have nothing to fit and are skipped.
                foreach (var pair in values.Where(p => p.Value != null))
                {
                    if (All.ContainsKey(pair.Key.ToLower()))
                    {
                        if (GetOrCreate(pair.Key.ToLower(), out var column, out var err) && column is DatabaseTableColumn c)
                        {
                            c.GrowToFit(pair.Value!);
                        }
                        else
                        {
                            error.AppendLine($"Error creating column {pair.Key.ToLower()} because {err}");
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the work, and its message replaces any errors collected so
                // far.
                errorMessage = "Error in Table.Columns.Ensure() because " + ex.Message;
                return false;
            }
            errorMessage = error.ToString();
            return result;
        }

        /// <summary>
        /// Same steps as the ColumnValue overload, taking names and values from a dictionary.
        /// </summary>
        public bool Ensure(Dictionary<string, string?> values, out string? errorMessage)
        {
            if (!Table.Database.IsFlexEnabled)
            {
                errorMessage = null;
                return true;
            }

            StringBuilder error = new StringBuilder();
            bool result = true;
            try
            {
                if (!Create(values.Keys.ToArray(), out var createError))
                {
                    error.Append(createError);
                    result = false;
                }

                foreach (var pair in values.Where(p => p.Value != null))
                {
                    if (All.ContainsKey(pair.Key.ToLower()))
                    {
                        if (GetOrCreate(pair.Key.ToLower(), out var column, out var err) && column is DatabaseTableColumn c)
                        {
                            c.GrowToFit(pair.Value!);
                        }
                        else
                        {
                            error.AppendLine($"Error creating column {pair.Key.ToLower()} because {err}");
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error in Table.Columns.Ensure() because " + ex.Message;
                return false;
            }
            errorMessage = error.ToString();
            return result;
        }

        /// <summary>
        /// Only creates columns; no sizes are adjusted because no values are given.
        /// </summary>
        public bool Ensure(string[] columns, out string? errorMessage)
        {
            if (!Table.Database.IsFlexEnabled)
            {
                errorMessage = null;
                return true;
            }

            StringBuilder error = new StringBuilder();
            bool result = true;
            try
            {
                // Names are compared with the cache keys as given; GetOrCreate lowercases and
                // returns columns that already exist, so an existing name in different case is not
                // created again.
                foreach (var columnName in columns.Where(p => !All.ContainsKey(p)))
                {
                    if (!GetOrCreate(columnName, out _, out var err))
                    {
                        error.AppendLine($"Error creating column {columnName} because {err}");
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error in Table.Columns.Ensure() because " + ex.Message;
                return false;
            }
            errorMessage = error.ToString();
            return result;
        }

        /// <summary>
        /// Creates a column of size 10, with its type picked from TValueType; any failure is
        /// ignored.
        /// </summary>
        public void CreateIfNecessary<TValueType>(string columnName)
        {
            if (All.ContainsKey(columnName))
                return;
            Create(columnName,  GetDatabaseTableColumnType<TValueType>(), 10, out _, out _);

        }

        /// <summary>
        /// Maps by exact type, so nullable types such as int? and every unlisted type fall through
        /// to String; bool maps to Integer, which matches Updater storing booleans as integers.
        /// </summary>
        internal static DatabaseTableColumnTypes GetDatabaseTableColumnType<TValueType>()
        {
            Type type = typeof(TValueType);
            if (type == typeof(int) || type == typeof(long) || type == typeof(bool))
                return DatabaseTableColumnTypes.Integer;
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return DatabaseTableColumnTypes.Float;
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                return DatabaseTableColumnTypes.Date;
            return DatabaseTableColumnTypes.String;
        }
    }
}
