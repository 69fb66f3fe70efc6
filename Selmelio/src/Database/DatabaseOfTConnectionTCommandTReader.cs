/*
 * Runs database work over one ADO.NET provider. WithConnection opens a new connection for each
 * call, and WithCommand builds a command on it through the provider's GetCommand; both are
 * disposed before the method returns. Any exception is caught and turned into a false result with
 * a message, and WithCommand puts the SQL text in front of that message. Reads load their rows
 * into a DataTable, so callers get the rows after the connection has closed. A derived class
 * supplies the connection, command, parameter binding and SQL dialect, and Flush and Shutdown do
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Selmelio.Core;
using Selmelio.Database.SqlStatements;

namespace Selmelio.Database
{
    /// <summary>
    /// The Database contract over one ADO.NET provider's connection, command and reader; the
    /// provider's class gives the connection, the parameters and its SQL dialect.
    /// </summary>
    public abstract class Database<TConnection, TCommand, TReader> : Database
        where TConnection : DbConnection
        where TCommand : DbCommand
        where TReader : DbDataReader
    {
        protected Database(bool isReadOnlyMode)
        {
            IsReadOnly = isReadOnlyMode;
            // The table set gets this database with the same connection, command and reader types.
            Tables = new DatabaseTables<TConnection, TCommand, TReader>(this);
        }

        public bool StrictMode { get; set; }
        public bool IsFlexEnabled { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public abstract Ado.Database AdoDatabase { get; }
        public abstract Settings Settings { get; }
        public DatabaseTables Tables { get; }
        public UpdateQueue UpdateQueue { get; } = new();
        public Action<Update.Serializable> OnCreate { get; set; }
        public Action<Update.Serializable> OnDelete { get; set; }

        protected Action<string> Logger => Hooks.Logger;

        /// <summary>
        /// Does nothing when no logger is hooked in.
        /// </summary>
        public void Log(string text) => Logger?.Invoke(text);

        /// <summary>
        /// Trace goes to the same sink as Log.
        /// </summary>
        public void Trace(string text) => Log(text);

        protected abstract TConnection GetConnection();
        protected abstract TCommand GetCommand(string sqlStatement, TConnection connection);
        protected abstract void AddWithValueTo(TCommand command, string key, string value);

        public abstract IEnumerable<DatabaseTableData> Definitions();
        public abstract string AlterTableAddFieldStatement(string table, string columnName, DatabaseTableColumnTypes type, int size);
        public abstract string AlterTableAlterColumnStatement(string table, string columnName, DatabaseTableColumnTypes type, int size);
        /// <summary>
        /// Uses a size of 255.
        /// </summary>
        public string AlterTableAlterColumnStatement(string table, string columnName, DatabaseTableColumnTypes type) => AlterTableAlterColumnStatement(table, columnName, type, 255);
        public abstract string CreateTableStatement(string table, DatabaseTableColumnData[] columns);
        public abstract string DeleteFromStatement(string table, string clause);
        public abstract string QuoteValue(DatabaseTableColumnTypes columnType, string value);
        public abstract string ToType(DatabaseTableColumnTypes type, int size);
        public abstract DatabaseTableColumnTypes ToType(string columnType);
        public abstract string ToString(Insert statement);
        public abstract string ToString(CreateIndex statement);
        protected abstract string ToString(Select statement);
        public abstract bool Insert(Insert statement, out int id, out string errorMessage);

        /// <summary>
        /// Returns the first definition whose name IsSameAs the given one, or null when none does.
        /// Definitions is called again on every call.
        /// </summary>
        public DatabaseTableData TableDataFor(string tableName) => Definitions().FirstOrDefault(d => d.Name.IsSameAs(tableName));

        /// <summary>
        /// The connection is disposed when the using scope ends, also when the callback throws. Any
        /// exception from GetConnection, Open or the callback gives false with its message. On
        /// success errorMessage is null.
        /// </summary>
        public bool WithConnection(Action<TConnection> callback, out string errorMessage)
        {
            try
            {
                using var connection = GetConnection();
                connection.Open();
                callback(connection);
                errorMessage = null;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Wraps the callback in the typed overload, so both overloads share one error handling.
        /// </summary>
        public bool WithConnection(Action<DbConnection> callback, out string errorMessage) => WithConnection((TConnection connection) => callback(connection), out errorMessage);

        /// <summary>
        /// The command is disposed inside the callback, so it goes before its connection. On
        /// failure the message gets the SQL in front, for example "[select 1] failed because …".
        /// </summary>
        private bool WithCommand(string sqlStatement, Action<TCommand> callback, out string errorMessage)
        {
            if (WithConnection((TConnection connection) =>
            {
                using var command = GetCommand(sqlStatement, connection);
                callback(command);
            }, out errorMessage))
                return true;
            errorMessage = $"[{sqlStatement}] failed because {errorMessage}";
            return false;
        }

        public bool WithCommand(string sqlStatement, Action<DbCommand> callback, out string errorMessage) => WithCommand(sqlStatement, (TCommand command) => callback(command), out errorMessage);

        /// <summary>
        /// The count of affected rows is discarded.
        /// </summary>
        public bool Execute(string sql, out string errorMessage) => WithCommand(sql, (TCommand command) => command.ExecuteNonQuery(), out errorMessage);

        public bool ExecuteWithRowsAffected(string sqlStatement, out int rowsAffected, out string errorMessage)
        {
            // A local holds the count because a lambda cannot capture an out parameter. It stays 0
            // when the command fails.
            var rows = 0;
            var result = WithCommand(sqlStatement, (TCommand command) => rows = command.ExecuteNonQuery(), out errorMessage);
            rowsAffected = rows;
            return result;
        }

        /// <summary>
        /// Returns 0 when the command fails, including when the result is DBNull, where
        /// Convert.ToInt32 throws and the exception is caught. A zero result can therefore be a
        /// real 0 or a failure, so only errorMessage tells them apart.
        /// </summary>
        public int ExecuteScalar(string sql, out string errorMessage)
        {
            var value = 0;
            WithCommand(sql, (TCommand command) => value = Convert.ToInt32(command.ExecuteScalar()), out errorMessage);
            return value;
        }

        public bool WithDataReader(string sqlStatement, Action<DbDataReader> callback, out string errorMessage) => WithDataReader(sqlStatement, CommandBehavior.Default, callback, out errorMessage);

        /// <summary>
        /// The reader is disposed before its command and connection.
        /// </summary>
        public bool WithDataReader(string sqlStatement, CommandBehavior behavior, Action<DbDataReader> callback, out string errorMessage)
        {
            return WithCommand(sqlStatement, (TCommand command) =>
            {
                using var reader = command.ExecuteReader(behavior);
                callback(reader);
            }, out errorMessage);
        }

        /// <summary>
        /// The whole result is loaded first, so the callbacks run after the connection has closed.
        /// Exceptions thrown by the callback are not caught here. On failure the callback is never
        /// called.
        /// </summary>
        public bool WithDataRow(Select selectStatement, Action<DataRow> callback, out string errorMessage)
        {
            var table = new DataTable();
            if (!WithDataReader(ToString(selectStatement), reader => table.Load(reader), out errorMessage))
                return false;
            foreach (DataRow row in table.Rows)
                callback(row);
            return true;
        }

        /// <summary>
        /// A failure is only logged, so a caller cannot tell it from an empty result.
        /// </summary>
        public IEnumerable<T> Select<T>(string selectStatement, Func<DataRow, T> producer)
        {
            var table = new DataTable();
            if (!WithDataReader(selectStatement, reader => table.Load(reader), out var errorMessage))
                Log(errorMessage);
            // ToList runs the producer right away, once for each row.
            return table.Rows.Cast<DataRow>().Select(producer).ToList();
        }

        public IEnumerable<Dictionary<string, string>> Select(Select selectStatement) => Select(ToString(selectStatement), row => row.ToDictionary());

        public ConcurrentBag<Dictionary<string, string>> Select(Select selectStatement, ParallelOptions options) => new(Select(selectStatement));

        /// <summary>
        /// Rows whose columns equal the query's values, as parameters.
        /// </summary>
        public bool Select(DatabaseTable table, Dictionary<string, string> query, string orderBy, int? limit, out Dictionary<string, string>[] records, out string errorMessage)
        {
            // For the query {a, b} the where clause is "a=@a and b=@b". A null or empty query
            // gives an empty clause, a null orderBy gives "", and a null limit gives 0.
            var select = table.NewSelectStatement(query == null || !query.Any() ? "" : query.Keys.Select(k => $"{k}=@{k}").Join(" and "), orderBy ?? "", limit ?? 0);
            // The query values become the parameter values, and the result counts as ordered only
            // when orderBy is not empty.
            return Select(ToString(select), query, !orderBy.IsEmpty(), out records, out errorMessage);
        }

        public bool Select(string sql, Dictionary<string, string> parameters, bool isOrdered, out Dictionary<string, string>[] records, out string errorMessage)
        {
            return AdoDatabase.Select(sql, parameters, isOrdered, out records, out errorMessage);
        }

        public bool Update(DatabaseTable table, int id, ColumnValues values, out string errorMessage) => Updater(table, id, values, out errorMessage);

        public virtual bool Updater(DatabaseTable table, int id, ColumnValues values, out string errorMessage)
        {
            var sql = $"update {table.Name} set {values.Keys.Select(k => $"{k}=@{k}").Join(",")} where {table.IdField}={id}";
            return WithCommand(sql, (TCommand command) =>
            {
                foreach (var value in values)
                    AddWithValueTo(command, value.Key, value.Value);
                command.ExecuteNonQuery();
            }, out errorMessage);
        }

        public bool InsertMany(DatabaseTable table, string[] columns, List<string[]> records, out string errorMessage)
        {
            // For the columns [name, size] the statement is "insert into t (name,size) values
            // (@p0,@p1)"; every record reuses it.
            var sql = $"insert into {table.Name} ({columns.Join(",")}) values ({columns.Select((c, i) => "@p" + i).Join(",")})";
            return WithConnection((TConnection connection) =>
            {
                // All records go in one transaction committed at the end. If any record throws,
                // the transaction is disposed without a commit, ADO.NET rolls it back, and the
                // method returns false.
                using var transaction = connection.BeginTransaction();
                foreach (var record in records)
                {
                    // Each record gets a new command bound to the transaction. A record with fewer
                    // values than there are columns throws on record[i], which rolls the whole
                    // batch back.
                    using var command = GetCommand(sql, connection);
                    command.Transaction = transaction;
                    for (var i = 0; i < columns.Length; i++)
                        AddWithValueTo(command, "p" + i, record[i]);
                    command.ExecuteNonQuery();
                }
                transaction.Commit();
            }, out errorMessage);
        }

        /// <summary>
        /// The error message is discarded, so a failed count reads as 0 records.
        /// </summary>
        public int GetRecordsCount(DatabaseTable table) => ExecuteScalar($"select count(*) from {table.Name}", out _);

        /// <summary>
        /// Every write goes to the database at once, so there is nothing to flush or stop.
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Like Flush, there is nothing to release, since each connection is closed after its call.
        /// </summary>
        public void Shutdown()
        {
        }
    }
}
