/*
 * Wraps one table of a provider-generic database and sends every read and write through its
 * Database, which renders and runs the SQL. Each write first checks Database.IsReadOnly. A failed
 * insert can add the missing columns through Columns.Ensure and retry once when flex mode is on.
 * Successful inserts and single-id deletes are announced through Database.OnCreate and
 * Database.OnDelete. Configuration, schema data, columns and records are built on first use, and
 * Refresh and InvalidateSchema invalidate the schema and column state. Changes received from
 * elsewhere go to the OnExternalNotification callbacks, and Notify passes table events to the
 * callbacks registered with Subscribe.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using Selmelio.Database;
using Selmelio.Database.SqlStatements;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database
{
    /// <summary>
    /// With OptIn serialization, Json.NET writes only members marked with JsonProperty, and none of
    /// the members below carry it. ItemIsReference makes Json.NET write child objects as
    /// references, and loops back to an object already being written are skipped.
    /// </summary>
    [JsonObject(
        ItemIsReference = true,
        ItemReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        MemberSerialization = MemberSerialization.OptIn
     )]
    public class DatabaseTable<TConnection, TCommand, TReader> : DatabaseTable
        where TConnection : DbConnection
        where TCommand : DbCommand
        where TReader : DbDataReader
    {
        /// <summary>
        /// Its value is appended to every line written through Log, so log output shows whether the
        /// table was newly created.
        /// </summary>
        public bool IsNewlyCreated { get; set; }

        public Database<TConnection, TCommand, TReader> Database { get; }
        /// <summary>
        /// The explicit interface member returns the same typed Database, so callers that hold only
        /// the non-generic DatabaseTable see the same instance.
        /// </summary>
        Database DatabaseTable.Database { get { return Database; } }

        public string Name { get; }
        /// <summary>
        /// The getter lowercases the configured name. Every WHERE clause, lookup and the id written
        /// back after an insert therefore use the lowercase form.
        /// </summary>
        public string IdField
        {
            get
            {
                return Configuration.IdField.ToLower();
            }
            set
            {
                // Empty values and unchanged values are ignored, so the settings are written only
                // on a real change. The compare is against the stored value and not the lowercased
                // one, so a case-only change still counts as a change and is saved.
                if (!value.IsEmpty() && Configuration.IdField != value)
                {
                    Database.Log($"Table [{Name}] id field set to [{value}]");
                    Configuration.IdField = value;
                    Database.Settings.Write();
                }
            }
        }

        public bool IsLazy { get; set; }
        /// <summary>
        /// A ConcurrentBag, so callbacks can be added from several threads. ReceiveExternalCreate
        /// and ReceiveExternalDelete go through a snapshot of it.
        /// </summary>
        public ConcurrentBag<DatabaseTableCallback> OnExternalNotification { get; } = new ConcurrentBag<DatabaseTableCallback>();
        /// <summary>
        /// A public field, not a property. Refresh replaces it with a new empty bag, so code that
        /// held the old bag keeps the old contents.
        /// </summary>
        public ConcurrentBag<string> SelectStatementsLoaded = new ConcurrentBag<string>();

        private ConcurrentBag<Action<DatabaseTableRecordCallback>> Subscriptions { get; } = new ConcurrentBag<Action<DatabaseTableRecordCallback>>();
        /// <summary>
        /// Serializes concurrent DeDupe calls on this table object, so two runs cannot collect and
        /// delete the same duplicates at the same time.
        /// </summary>
        private object DeDupeLocker = new object();

        public DatabaseTableLookups Lookups { get; }

        /// <summary>
        /// The constructor does no database work. Columns and records are Lazy with thread-safe
        /// initialization, and configuration and table data are Cached wrappers around calls on
        /// Database. The data passed in is kept as a fallback until the schema is invalidated.
        /// </summary>
        public DatabaseTable(Database<TConnection, TCommand, TReader> database, DatabaseTableData data)
        {
            Database = database;
            Name = data.Name;

            Lookups = new DatabaseTableLookups(this);
            _Configuration = new Cached<TableConfiguration>(() => Database.Settings.GetTableConfiguration(Name));

            _OriginalData = data;
            _Data = new Cached<DatabaseTableData>(() => Database.TableDataFor(Name));

            _Columns = new Lazy<DatabaseTableColumns>(() => new DatabaseTableColumns(this), true);
            _Records = new Lazy<DatabaseTableRecords>(() => new DatabaseTableRecords(this), true);
        }

        private Cached<TableConfiguration> _Configuration { get; }
        public TableConfiguration Configuration
        {
            get
            {
                return _Configuration.Value;
            }
        }

        private DatabaseTableData _OriginalData;

        private Cached<DatabaseTableData> _Data { get; }
        /// <summary>
        /// Prefers the data fetched from Database.TableDataFor and falls back to the constructor's
        /// snapshot. After InvalidateSchema clears that snapshot, this can return null when the
        /// fetch yields null.
        /// </summary>
        public DatabaseTableData Data { get { return _Data.Value == null ? _OriginalData : _Data.Value; } }

        private Lazy<DatabaseTableColumns> _Columns { get; }
        public DatabaseTableColumns Columns { get { return _Columns.Value; } }

        private Lazy<DatabaseTableRecords> _Records { get; }
        public DatabaseTableRecords Records { get { return _Records.Value; } }

        /// <summary>
        /// Builds a record from the received id and values and hands it to each OnCreate callback.
        /// Unlike Insert, it does not raise Database.OnCreate, so a received change is not
        /// broadcast again.
        /// </summary>
        public void ReceiveExternalCreate(Update.Serializable data)
        {
            var record = new DatabaseTableRecord(this, data.Id, data.Values);
            foreach (var callback in OnExternalNotification.ToArray())
                callback.OnCreate.Invoke(record);
        }

        public void ReceiveExternalDelete(int id)
        {
            foreach (var callback in OnExternalNotification.ToArray())
                callback.OnDelete.Invoke(id);
        }

        /// <summary>
        /// The same column list string that every NewSelectStatement overload puts in its SELECT.
        /// </summary>
        public string AllFields { get { return Columns.ToString(); } }

        public IEnumerable<Dictionary<string, string>> Select()
        {
            return Database.Select(NewSelectStatement());
        }

        /// <summary>
        /// The error text from WithDataRow is discarded, so a failed query looks the same to the
        /// caller as one that returned no rows.
        /// </summary>
        public void Select(string where, string orderBy, int limit, Action<DataRow> callback)
        {
            string error;
            Database.WithDataRow(NewSelectStatement(where, orderBy, limit), row => callback(row), out error);
        }

        /// <summary>
        /// The limit of 1 means the callback runs at most once. The result stays null when no row
        /// matches or the query fails.
        /// </summary>
        public DataRow First(string where, string orderBy)
        {
            DataRow result = null;
            string error;
            Database.WithDataRow(NewSelectStatement(where, orderBy, 1), row => result = row, out error);
            return result;
        }

        public void Log(string text)
        {
            Database.Log(text + ", new=" + IsNewlyCreated + ", table=" + Name);
        }

        public ConcurrentBag<Dictionary<string, string>> Select(Select selectStatement, ParallelOptions options)
        {
            return Database.Select(selectStatement, options);
        }

        public IEnumerable<Dictionary<string, string>> Select(Select selectStatement)
        {
            return Database.Select(selectStatement);
        }

        /// <summary>
        /// Uses the full overload and throws away the record it builds.
        /// </summary>
        public bool Insert(Dictionary<string, string> values, TableInsertOptions options, out string errorMessage)
        {
            return Insert(values, options, out _, out errorMessage);
        }

        public bool Insert(Dictionary<string, string> values, out DatabaseTableRecord record, out string errorMessage)
        {
            return Insert(values, TableInsertOptions.Default, out record, out errorMessage);
        }
        /// <summary>
        /// On success, the new id is written into the caller's dictionary under the lowercase
        /// IdField, and the record wraps that same dictionary. An empty dictionary is also changed,
        /// because the "name" key is added to it.
        /// </summary>
        public bool Insert(Dictionary<string, string> values, TableInsertOptions options, out DatabaseTableRecord record, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                record = null;
                return false;
            }

            if (values.Count == 0) values["name"] = string.Empty; // hack: fixes bug when inserting all rows the same.

            if (Database.Insert(new Insert(this, values), out int id, out errorMessage))
            {
                values[IdField] = id.ToString();
                record = new DatabaseTableRecord(this, id, values);
                Database.OnCreate?.Invoke(new Update.Serializable { Table = Name, Id = record.Id, Values = record.Data });
                return true;
            }
            else
            {
                // Without flex mode, the first failure is final, and errorMessage still holds the
                // text from the failed insert.
                if (!Database.IsFlexEnabled)
                {
                    record = null;
                    return false;
                }

                // Flex mode tries to create every column named in the values and then retries the
                // insert exactly once. A second failure is logged and returned as false.
                if (!Columns.Ensure(values.Keys.ToArray(), out errorMessage))
                {
                    errorMessage = $"Columns.Ensure failed while attempting to insert data into table={Name} because {errorMessage}, data={values.ToFormattedJson()}";
                    record = null;
                    return false;
                }
                else
                {
                    if (Database.Insert(new Insert(this, values), out id, out errorMessage))
                    {
                        values[IdField] = id.ToString();
                        record = new DatabaseTableRecord(this, id, values);
                        Database.OnCreate?.Invoke(new Update.Serializable { Table = Name, Id = record.Id, Values = record.Data });
                        return true;
                    }
                    else
                    {
                        Log($"Error inserting data into table={Name} because {errorMessage}, data={values.ToFormattedJson()}");
                        record = null;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every non-nullable, writable column that the caller left out an empty string, so
        /// the INSERT supplies a value for it.
        /// </summary>
        private void FillNonNullableValues(Dictionary<string, string> values)
        {
            foreach (var column in Columns.All.Values.Where(i => !i.AllowNulls && !i.IsReadOnly && !values.ContainsKey(i.Name)))
                values[column.Name] = string.Empty;
        }

        /// <summary>
        /// Removes values for read-only columns. The id column is exempt, so a caller-supplied id
        /// survives for an identity insert.
        /// </summary>
        private void StripReadonlyValues(Dictionary<string, string> values)
        {
            foreach (var column in Columns.All.Values.Where(i => !i.Name.IsSameAs(IdField) && i.IsReadOnly && values.ContainsKey(i.Name)))
                values.TryRemove(column.Name);
        }

        /// <summary>
        /// Differs from the options overload in three ways: it fills required columns with empty
        /// strings, strips read-only values before the first attempt, and sets IsIdentityInsertOn
        /// on both the first insert and the retry.
        /// </summary>
        public bool Insert(Dictionary<string, string> values, bool enableInsertIdentity, out DatabaseTableRecord record, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                record = null;
                return false;
            }

            if (values.Count == 0)
                values["name"] = string.Empty; // hack: fixes bug when inserting all rows the same
            // Filling comes before stripping. A column that is both read-only and non-nullable is
            // never filled, because the filter skips read-only columns.
            FillNonNullableValues(values);
            StripReadonlyValues(values);
            if (Database.Insert(new Insert(this, values)
            {
                IsIdentityInsertOn = enableInsertIdentity
            }, out int id, out errorMessage))
            {
                values[IdField] = id.ToString();
                record = new DatabaseTableRecord(this, id, values);
                Database.OnCreate?.Invoke(new Update.Serializable { Table = Name, Id = record.Id, Values = record.Data });
                return true;
            }
            else
            {
                if (!Database.IsFlexEnabled)
                {
                    record = null;
                    return false;
                }

                if (!Columns.Ensure(values.Keys.ToArray(), out errorMessage))
                {
                    errorMessage = $"Columns.Ensure failed while attempting to insert data into table={Name} because {errorMessage}, data={values.ToFormattedJson()}";
                    record = null;
                    return false;
                }
                else
                {
                    if (Database.Insert(new Insert(this, values)
                    {
                        IsIdentityInsertOn = enableInsertIdentity
                    }, out id, out errorMessage))
                    {
                        values[IdField] = id.ToString();
                        record = new DatabaseTableRecord(this, id, values);
                        Database.OnCreate?.Invoke(new Update.Serializable { Table = Name, Id = record.Id, Values = record.Data });
                        return true;
                    }
                    else
                    {
                        Log($"Error inserting data into table={Name} because {errorMessage}, data={values.ToFormattedJson()}");
                        record = null;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the read-only check happens here. Batching and column handling are left to
        /// Database.InsertMany, and no OnCreate event is raised.
        /// </summary>
        public bool InsertMany(string[] columns, List<string[]> records, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            return Database.InsertMany(this, columns, records, out errorMessage);
        }

        /// <summary>
        /// Renders the SQL once and reuses the same text for the retry. No record is built and no
        /// OnCreate event is raised. The retry after Columns.Ensure is not gated on IsFlexEnabled.
        /// </summary>
        public bool InsertQuick(Insert statement, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            string sql = Database.ToString(statement);

            if (Database.Execute(sql, out errorMessage))
            {
                return true;
            }
            else
            {
                if (!Columns.Ensure(statement.Values, out errorMessage))
                {
                    errorMessage = $"Error InsertQuick because Columns.Ensure failed because {errorMessage}";
                    return false;
                }
                else
                {
                    if (!Database.Execute(sql, out errorMessage))
                    {
                        errorMessage = $"Error InsertQuick because {errorMessage}";
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        public bool InsertQuick(Dictionary<string, string> values, out string errorMessage)
        {
            return InsertQuick(new Insert(this, values), out errorMessage);
        }

        public bool Delete(int id, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }

            // The row is matched only by IdField equal to the id. OnDelete fires only after the
            // statement succeeds.
            if (!Database.Execute(Database.DeleteFromStatement(Name, IdField + "=" + id), out errorMessage))
            {
                return false;
            }
            else
            {
                Database.OnDelete?.Invoke(new Update.Serializable { Table = Name, Id = id });
                return true;
            }
        }

        public bool Delete(int id)
        {
            string errorMessage;
            return Delete(id, out errorMessage);
        }

        public bool Delete(int[] ids)
        {
            string errorMessage;
            return Delete(ids, out errorMessage);
        }

        /// <summary>
        /// An empty array returns true before the read-only check, so it succeeds even on a
        /// read-only database. This overload never raises OnDelete.
        /// </summary>
        public bool Delete(int[] ids, out string errorMessage)
        {
            if (!ids.Any())
            {
                errorMessage = null;
                return true;
            }

            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }

            // Fewer than 1000 ids go out as one DELETE whose WHERE clause chains "id=…" terms with
            // OR. For example, 3 ids give "id=1 OR id=2 OR id=3".
            if (ids.Length < 1000)
            {
                return Database.Execute(Database.DeleteFromStatement(Name, ids.Select(id => $"{IdField}={id}").Join(" OR ")), out errorMessage);
            }
            else
            {
                var i = 0;
                var total = ids.Length;
                var batchSize = 990; //max is 1000 but just to be safe
                var complete = false;
                errorMessage = null;
                var allOk = true;

                // Batch i covers ids from i*990 onward. For 2500 ids, the batches hold 990, 990
                // and 520 ids, and the fourth pass gets an empty batch and stops. A failed batch
                // does not stop later ones, and errorMessage keeps the text of the last failure.
                while (!complete)
                {
                    var batch = ids.Skip(i * batchSize).Take(batchSize).ToArray();

                    if (batch.Length == 0)
                    {
                        complete = true;
                    }
                    else
                    {
                        string errorMessageInner;
                        if (!Database.Execute(Database.DeleteFromStatement(Name, batch.Select(id => $"{IdField}={id}").Join(" OR ")), out errorMessageInner))
                        {
                            errorMessage = errorMessageInner;
                            allOk = false;
                        }
                    }

                    i++;
                }

                return allOk;
            }
        }

        /// <summary>
        /// Wraps the raw dictionary in ColumnValues for this table. The overload it calls checks
        /// read-only mode again.
        /// </summary>
        public bool Update(int id, Dictionary<string, string> values, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            return Update(id, new ColumnValues(this, values), out errorMessage);
        }

        public bool Update(int id, ColumnValues values, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            if (!Database.Update(this, id, values, out errorMessage))
            {
                // Prefixes the table name so that callers logging errors from several tables can
                // tell which one failed.
                errorMessage = Name + ": Error in Update() because " + errorMessage;
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Changes only structure and no rows. Each column's DatabaseType is mapped to Type when it
        /// is set, and the column is fetched or created. A failure on one column is recorded and
        /// the loop goes on, so the message can list several columns.
        /// </summary>
        public bool Update(DatabaseTableData tableData, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            var allOk = true;
            var sb = new StringBuilder();

            foreach (var column in tableData.Columns)
            {
                if (!column.DatabaseType.IsEmpty())
                    column.Type = Database.ToType(column.DatabaseType);

                if (!Columns.GetOrCreate(column.Name, out _, out var columnError))
                {
                    allOk = false;
                    sb.AppendLine($"{Name}: Error in Update() because could not get/create column {column.Name} because {columnError}");
                }
            }

            errorMessage = sb.ToString();
            return allOk;
        }

        public IEnumerable<DatabaseTableRecord> Query()
        {
            return Query(null, null, null);
        }

        public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query)
        {
            return Query(query, null, null);
        }

        public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query, int limit)
        {
            return Query(query, null, limit);
        }

        /// <summary>
        /// A non-null query first has its keys created as columns, and failure yields an empty
        /// result rather than an error. The Select over the results is deferred, so each
        /// enumeration builds new record objects, with ids parsed from IdField.
        /// </summary>
        public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query, string orderBy, int? limit)
        {
            string errorMessage;
            if (query != null && !Columns.Ensure(query, out errorMessage))
            {
                return new DatabaseTableRecord[0];
            }
            Dictionary<string, string>[] selection;
            if (!Database.Select(this, query, orderBy, limit, out selection, out errorMessage))
                return new DatabaseTableRecord[0];
            return selection.Select(i => new DatabaseTableRecord(this, i.Get(IdField).ToInteger(), i));
        }

        public IEnumerable<DatabaseTableRecord> Query(string selectStatement)
        {
            Dictionary<string, string>[] selection;
            if (!Database.Select(selectStatement, null, false, out selection, out _))
                return new DatabaseTableRecord[0];
            return selection.Select(i => new DatabaseTableRecord(this, i.Get(IdField).ToInteger(), i));
        }

        /// <summary>
        /// The NewSelectStatement overloads differ only in which of Where, OrderBy and Limit they
        /// set. Each one selects the full Columns list.
        /// </summary>
        public Select NewSelectStatement()
        {
            return new Select(this)
            {
                Columns = Columns.ToString(),
            };
        }

        public Select NewSelectStatement(string where)
        {
            return new Select(this)
            {
                Columns = Columns.ToString(),
                Where = where
            };
        }

        public Select NewSelectStatement(string where, string orderBy)
        {
            return new Select(this)
            {
                Columns = Columns.ToString(),
                Where = where,
                OrderBy = orderBy
            };
        }

        public Select NewSelectStatement(string where, string orderBy, int limit)
        {
            return new Select(this)
            {
                Columns = Columns.ToString(),
                Where = where,
                OrderBy = orderBy,
                Limit = limit
            };
        }

        /// <summary>
        /// Pages are zero-based and ordered by id from newest to oldest, in SQL Server syntax. With
        /// perPage=20, page 0 uses top(20), and page 2 skips 40 rows and fetches the next 20.
        /// </summary>
        public IEnumerable<T> FetchRecords<T>(int perPage, int pageNumber, Func<DataRow, T> producer)
        {
            string sql;
            if(pageNumber == 0)
            {
                sql = $"select top({perPage}) {Columns.ToString()} from {Name} order by {IdField} desc";
            }
            else
            {
                sql = $"select {Columns.ToString()} from {Name} order by {IdField} desc offset {pageNumber * perPage} rows fetch next {perPage} rows only";
            }

            return Database.Select(sql, producer);
        }

        /// <summary>
        /// Only columns in Columns.Exportable are included, each turned into its exported form.
        /// </summary>
        public DatabaseTableData Export()
        {
            return new DatabaseTableData
            {
                Name = Name,
                Columns = Columns.Exportable.Select(c => c.Export()).ToList()
            };
        }

        public void Subscribe(Action<DatabaseTableRecordCallback> callback)
        {
            Subscriptions.Add(callback);
        }

        /// <summary>
        /// Null entries are skipped. Each callback runs in its own try, so an exception from one
        /// subscriber is swallowed and does not stop the rest.
        /// </summary>
        public void Notify(DatabaseTableRecordCallback bundle)
        {
            foreach (var callback in Subscriptions.Where(b => b != null))
            {
                try
                {
                    callback.Invoke(bundle);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The order matters. Structure is invalidated and the loaded-statement bag is reset before
        /// the Refreshed event goes out, so subscribers that react to it see the cleared state.
        /// </summary>
        public void Refresh()
        {
            RefreshStructure();
            SelectStatementsLoaded = new ConcurrentBag<string>();
            Notify(new DatabaseTableRecordCallback(DatabaseTableRecordCallbackTypes.Refreshed, null, true));
        }

        public void RefreshStructure()
        {
            InvalidateSchema();
            Columns.Invalidate();
        }

        /// <summary>
        /// Clearing _OriginalData keeps Data from falling back to the constructor snapshot. From
        /// then on it reflects only what Database.TableDataFor returns.
        /// </summary>
        public void InvalidateSchema()
        {
            _OriginalData = null;
            _Data.Invalidate();
        }

        /// <summary>
        /// Returns 0 at once in read-only mode. IdField is added to the column list when missing,
        /// so every row has an id to delete by.
        /// </summary>
        public int DeDupe(List<string> columnsToSelect, Func<DataRow, string> uniqueKeyGetter)
        {
            if(Database.IsReadOnly)
            {
                return 0;
            }

            lock (DeDupeLocker)
            {
                columnsToSelect.ToLower();
                if (!columnsToSelect.Contains(IdField))
                    columnsToSelect.Add(IdField);

                var toRemove = new List<int>();
                var keys = new List<string>();
                var total = 0;

                Select("", string.Join(",", columnsToSelect), 0, row =>
                {
                    var id = row.Get<int>(IdField);
                    var key = uniqueKeyGetter(row);

                    // The first row seen for each key is kept, and every later row with that key
                    // is queued for removal. For keys a, b, a, a, the third and fourth rows are
                    // removed, which returns 2 when both deletes succeed.
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        toRemove.Add(id);
                    }

                    total++;
                });

                // Each duplicate is removed with its own statement, and only the rows actually
                // removed are counted.
                var removed = 0;
                foreach (var remove in toRemove)
                    if (Database.Execute($"DELETE FROM {Name} where {IdField}={remove}", out string errorMessage))
                        removed++;

                return removed;
            }
        }

        /// <summary>
        /// Asks for at most one id above zero. The table counts as empty when none comes back, so
        /// rows with an id of zero or less are ignored.
        /// </summary>
        public bool IsEmpty()
        {
            Select select = new Select(this)
            {
                Columns = IdField,
                Where = $"{IdField} > 0",
                Limit = 1
            };

            return !Database.Select(select).Any();
        }

        /// <summary>
        /// Indexes are remembered per table object by the statement's hash. A repeat request
        /// returns true without any SQL being run.
        /// </summary>
        public bool CreateIndex(CreateIndex statement, out string errorMessage)
        {
            if (Database.IsReadOnly)
            {
                errorMessage = "Database is in read-only mode";
                return false;
            }
            var hash = statement.Hash();

            // The first check skips the lock for indexes already created. The second check inside
            // the lock handles two callers that both passed the first check.
            if (_SessionIndexes.ContainsKey(hash))
            {
                errorMessage = null;
                return true;
            }

            lock (CreateIndexLocker)
            {
                if (_SessionIndexes.ContainsKey(hash))
                {
                    errorMessage = null;
                    return true;
                }

                var sql = Database.ToString(statement);
                var result = Database.Execute(sql, out errorMessage);
                // The hash is recorded only when the statement succeeded, so a failed index is
                // tried again by a later call. Only Refresh-independent state is kept here;
                // nothing below clears it.
                if (result)
                {
                    _SessionIndexes.TryAdd(hash, statement);
                    Log($"Created index [{statement.Name}] on table [{Name}] successfully.");
                }

                return result;
            }
        }

        public bool CreateIndex(string name, string[] columns, out string errorMessage)
        {
            return CreateIndex(new CreateIndex(name, this, columns), out errorMessage);
        }

        /// <summary>
        /// Lives as long as this table object. Nothing in Refresh or InvalidateSchema clears it.
        /// </summary>
        private ConcurrentDictionary<string, CreateIndex> _SessionIndexes { get; } = new ConcurrentDictionary<string, CreateIndex>();
        private object CreateIndexLocker = new object();

    }

    /// <summary>
    /// Holds only a reference to its table. The constructor is internal, so code outside this
    /// assembly cannot create one.
    /// </summary>
    public class DatabaseTableLookups
    {
        private DatabaseTable Table { get; }

        internal DatabaseTableLookups(DatabaseTable table)
        {
            Table = table;
        }
    }

    /// <summary>
    /// An abstract base with only a protected parameterless constructor. A derived type adds all
    /// behaviour.
    /// </summary>
    public abstract class DatabaseTableLookup<T>
    {
        protected DatabaseTableLookup()
        {
        }
    }
}
