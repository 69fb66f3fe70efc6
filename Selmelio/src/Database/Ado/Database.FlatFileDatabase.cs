/*
 * Implements the generic ADO.NET operations on top of a few provider hooks. Subclasses supply the
 * connection, the command, parameter binding, the insert suffix and the create-table SQL, while
 * this class builds the SQL text and runs it. Each operation opens its own connection and command
 * inside using blocks, so no connection state is shared between calls and disposal happens even
 * when a call throws. Rows travel as column-name-to-string dictionaries whose values are bound as
 * @key parameters. Failures are caught and returned as false or as an AsyncResult message that
 * embeds the SQL text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database.Ado;

public abstract partial class Database<TConnection, TCommand> : Database
    where TConnection : System.Data.Common.DbConnection
    where TCommand : System.Data.Common.DbCommand
{
    /// <summary>
    /// Creates the command for the SQL text on a connection the caller has already opened; every
    /// caller disposes the command before the connection.
    /// </summary>
    protected abstract TCommand GetCommand(string sqlStatement, TConnection connection);

    /// <summary>
    /// Binds one parameter; callers pass the name already prefixed with @.
    /// </summary>
    protected abstract void AddWithValueTo(TCommand command, string key, string value);
    protected abstract TConnection GetConnection();
    /// <summary>
    /// Appended as a separate statement after the insert in Insert and InsertAsync; the scalar that
    /// this batch returns is read as the new row id.
    /// </summary>
    protected abstract string GetInsertIntoSuffix();
    protected abstract string GetCreateTableStatement(string tableName);


    /// <summary>
    /// Nothing is set up here; the base Database constructor runs first and creates Tables.
    /// </summary>
    public Database()
    {
    }

    public override bool Execute(string sqlStatement, out string errorMessage)
    {
        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using TCommand command = GetCommand(sqlStatement, connection);

            command.ExecuteNonQuery();

            connection.Close();

            errorMessage = null;

            return true;
        }
        catch (Exception ex)
        {
            // The SQL is wrapped in brackets ahead of the exception text, e.g. "[drop table t]
            // failed because ..." so the failing statement is visible to the caller.
            errorMessage = $"[{sqlStatement}] failed because {ex.Message}";

            return false;
        }
    }
    public override async Task<AsyncResult> ExecuteAsync(string sqlStatement)
    {
        try
        {
            using TConnection connection = GetConnection();

            // Open is synchronous; only the command execution is awaited.
            connection.Open();

            using TCommand command = GetCommand(sqlStatement, connection);
            await command.ExecuteNonQueryAsync();

            connection.Close();

            return AsyncResult.Success;
        }
        catch (Exception ex)
        {
            return new AsyncResult($"[{sqlStatement}] failed because {ex.Message}");
        }
    }

    /// <summary>
    /// Used to trace the start, end and failure of each Select; output appears only when
    /// IsDebugEnabled is set.
    /// </summary>
    protected void LogDebug(string text)
    {
        if (IsDebugEnabled)
            Log(text);
    }

    /// <summary>
    /// Identity by default so subclasses can quote identifiers; Select applies it to column names
    /// and Delete to the table name, while parameter names always use the raw key.
    /// </summary>
    protected virtual string Bracketify(string name)
    {
        return name;
    }

    public override bool Select(DatabaseTable table,
                Dictionary<string, string> query,
                string orderBy,
                int? limit,
                out Dictionary<string, string>[] records,
                out string errorMessage)
    {
        var selectStatement = new StringBuilder("select ");

        // A null, zero or negative limit adds no TOP clause; a limit of 10 on columns a,b gives
        // "select  top 10 a,b from T".
        if (limit.HasValue && limit > 0)
            selectStatement.Append($" top {limit}");

        selectStatement.Append($" {string.Join(",", table.Columns.Keys.Select(Bracketify))}");
        selectStatement.Append($" from {table.Name}");

        // Each query pair becomes an equality test joined by "and", e.g. {a:1, b:2} with the
        // default Bracketify gives " where (a=@a and b=@b)"; the values are bound later as
        // parameters.
        if (query != null && query.Any())
        {
            selectStatement.Append($" where ({string.Join(" and ", query.Select(p => Bracketify(p.Key) + "=@" + p.Key))})");
        }

        if (!orderBy.IsEmpty())
        {
            // orderBy is appended as raw SQL text, and a non-empty value also makes the results
            // keep the reader's row order.
            selectStatement.Append($" order by {orderBy}");
        }

        // The index hook runs before the query whenever query is non-null, even when it is empty;
        // the default implementation does nothing.
        if (query != null)
            CreateIndexIfNecessary(table.Name, query.Keys.ToArray());

        return Select(selectStatement.ToString(), query, orderBy.IsEmpty() == false, out records, out errorMessage);
    }

    protected virtual void CreateIndexIfNecessary(string tableName, string[] columns)
    {
    }

    /// <summary>
    /// Runs any row-returning SQL: the full result is loaded into a DataTable while the connection
    /// is open and converted to dictionaries after it closes.
    /// </summary>
    public override bool Select(
        string sqlStatement,
        Dictionary<string, string> parameters,
        bool isOrdered,
        out Dictionary<string, string>[] records,
        out string errorMessage)
    {
        LogDebug($"{sqlStatement} start");

        var dataTable = new DataTable();

        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using TCommand command = GetCommand(sqlStatement, connection);
            if (parameters != null)
                foreach (var p in parameters)
                {
                    AddWithValueTo(command, "@" + p.Key, p.Value.OrDefault(string.Empty));
                }

            // CommandTimeout is in seconds, so a select may run for up to three minutes.
            command.CommandTimeout = 180;

            using (var dataReader = command.ExecuteReader(CommandBehavior.Default))
                dataTable.Load(dataReader);

            connection.Close();

            records = ToBag(dataTable, isOrdered);

            LogDebug($"{sqlStatement} end");

            errorMessage = null;
            return true;
        }
        catch (Exception ex)
        {
            // records is null on failure, so callers must check the return value before reading
            // it.
            records = null;
            LogDebug($"{sqlStatement} fail");
            errorMessage = $"[{sqlStatement}] select failed because {ex.Message}";
            return false;
        }
    }

    /// <summary>
    /// Turns each row into a column-name-to-string dictionary; database nulls become empty strings
    /// because DBNull.ToString() returns an empty string.
    /// </summary>
    protected virtual Dictionary<string, string>[] ToBag(DataTable dataTable, bool isOrdered)
    {
        if (isOrdered == false)
        {
            // Unordered rows are converted in parallel into a ConcurrentBag, so the array order
            // need not match the reader's order.
            var bag = new ConcurrentBag<Dictionary<string, string>>();
            Parallel.ForEach(dataTable.AsEnumerable(), row => bag.Add(row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]?.ToString())));
            return bag.ToArray();
        }
        else
        {
            // Ordered results are walked sequentially, so the ORDER BY sequence is kept in the
            // array.
            var bag = new List<Dictionary<string, string>>();
            foreach (DataRow row in dataTable.Rows)
                bag.Add(row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]?.ToString()));
            return bag.ToArray();
        }
    }

    public override bool Insert(string tableName, Dictionary<string, string> values, out Dictionary<string, string> record, out string errorMessage)
    {
        var sqlStatement = new StringBuilder("insert into " + tableName);

        // With no values the column list is left out, giving "insert into T;SUFFIX;".
        if (values.Any())
            sqlStatement.Append($" ({string.Join(",", values.Select(v => v.Key))}) VALUES ({string.Join(",", values.Select(v => "@" + v.Key))})");

        sqlStatement.Append($";{GetInsertIntoSuffix()};");

        int? id = 0;
        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using (TCommand command = GetCommand(sqlStatement.ToString(), connection))
            {
                foreach (var value in values)
                {
                    // Each value passes through OrDefault(string.Empty) and then the GetValue
                    // hook, so a subclass can reshape values per table and column before they are
                    // bound.
                    AddWithValueTo(command, "@" + value.Key, GetValue(tableName, value.Key, value.Value.OrDefault(string.Empty)));
                }

                command.CommandTimeout = 90000;

                // Convert.ToInt32 turns a null scalar into 0 and throws on a non-numeric result,
                // which the catch below then reports.
                id = System.Convert.ToInt32(command.ExecuteScalar());
            }

            connection.Close();
        }
        catch (Exception ex)
        {
            errorMessage = $"[{tableName}][{sqlStatement.ToString()}] insert into failed because {ex.Message}";
            record = null;
            return false;
        }


        if (id == null)
        {
            record = null;
            errorMessage = "failed to get id - id was null";
            return false;
        }

        // A zero id counts as failure, so an insert succeeds only when the table yields a non-zero
        // id.
        if (id == 0)
        {
            record = null;
            errorMessage = "failed to get id - id was 0";
            return false;
        }

        // The input values are copied first and "id" is set afterwards, so any id the caller
        // passed is overwritten by the generated one.
        record = new Dictionary<string, string>().Extend(values);

        record["id"] = id.ToString();

        errorMessage = null;

        return true;
    }

    /// <summary>
    /// Conversion hook applied to each value before binding in the insert and update paths; the
    /// default returns the value unchanged.
    /// </summary>
    protected virtual string GetValue(string tableName, string key, string value)
    {
        return value;
    }

    /// <summary>
    /// Uses the same statement, binding and id checks as Insert, but awaits ExecuteScalarAsync and
    /// reports through AsyncResult; its timeout is 90 seconds.
    /// </summary>
    public override async Task<AsyncResult<Dictionary<string, string>>> InsertAsync(string tableName, Dictionary<string, string> values)
    {
        var sqlStatement = new StringBuilder("insert into " + tableName);

        if (values.Any())
            sqlStatement.Append($" ({string.Join(",", values.Select(v => v.Key))}) VALUES ({string.Join(",", values.Select(v => "@" + v.Key))})");

        sqlStatement.Append($";{GetInsertIntoSuffix()};");

        int? id = 0;
        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using (TCommand command = GetCommand(sqlStatement.ToString(), connection))
            {
                foreach (var value in values)
                {
                    AddWithValueTo(command, "@" + value.Key, GetValue(tableName, value.Key, value.Value.OrDefault(string.Empty)));
                }

                command.CommandTimeout = 90;

                var result = await command.ExecuteScalarAsync();
                id = System.Convert.ToInt32(result);
            }

            connection.Close();
        }
        catch (Exception ex)
        {
            return new AsyncResult<Dictionary<string, string>>($"[{tableName}][{sqlStatement.ToString()}] insert into failed because {ex.Message}");
        }

        if (id == null)
        {
            return new AsyncResult<Dictionary<string, string>>("failed to get id - id was null");
        }

        if (id == 0)
        {
            return new AsyncResult<Dictionary<string, string>>("failed to get id - id was 0");
        }


        var record = new Dictionary<string, string>().Extend(values);

        record["id"] = id.ToString();

        return new AsyncResult<Dictionary<string, string>>(record);
    }

    /// <summary>
    /// Inserts without the provider suffix and without reading a scalar, so no id check applies and
    /// no record is returned.
    /// </summary>
    public override async Task<AsyncResult> InsertNonQueryAsync(string tableName, Dictionary<string, string> values)
    {
        var sqlStatement = new StringBuilder("insert into " + tableName);

        if (values.Any())
            sqlStatement.Append($" ({string.Join(",", values.Select(v => v.Key))}) VALUES ({string.Join(",", values.Select(v => "@" + v.Key))})");

        sqlStatement.Append($";");

        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using (TCommand command = GetCommand(sqlStatement.ToString(), connection))
            {
                foreach (var value in values)
                {
                    AddWithValueTo(command, "@" + value.Key, GetValue(tableName, value.Key, value.Value.OrDefault(string.Empty)));
                }

                command.CommandTimeout = 90;

                await command.ExecuteNonQueryAsync();
            }

            connection.Close();
        }
        catch (Exception ex)
        {
            return new AsyncResult($"[{tableName}][{sqlStatement.ToString()}] insert into failed because {ex.Message}");
        }

        return AsyncResult.Success;
    }

    public override bool Update(string tableName, int id, Dictionary<string, string> values, out string errorMessage)
    {
        // For values {a, b, id} and id 7 this builds "update T set a=@a,b=@b WHERE id=7"; the id
        // argument is inlined as an integer and an "id" key is kept out of the set list.
        var updateStatement = new StringBuilder("update " + tableName + " set ")
            .Append(string.Join(",", values.Where(p => p.Key.ToLower() != "id").Select(p => $"{p.Key}=@{p.Key}")))
            .Append($" WHERE id={id}");

        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using TCommand command = GetCommand(updateStatement.ToString(), connection);
            foreach (var value in values.Where(i => i.Key != "id"))
            {
                AddWithValueTo(command, "@" + value.Key, GetValue(tableName, value.Key, value.Value.OrDefault(string.Empty)));
            }

            command.CommandTimeout = 90000;

            command.ExecuteNonQuery();

            connection.Close();
        }
        catch (Exception ex)
        {
            errorMessage = $"[{updateStatement.ToString()}] update {tableName} set failed because {ex.Message}";
            // Unlike the insert paths, a failed update is also written to Log.
            Log(errorMessage);
            return false;
        }

        errorMessage = null;
        return true;
    }

    public override bool Delete(string tableName, int id, out string errorMessage)
    {
        // Delete goes through Execute, so it uses its own connection and returns Execute's result
        // and message; the table name passes through Bracketify and the id is inlined.
        var updateStatement = $"DELETE FROM {Bracketify(tableName)} where id={id}";

        return Execute(updateStatement, out errorMessage);
    }

    public override bool CreateTable(string tableName, out string errorMessage)
    {
        // The statement comes from the provider; the start and a successful finish are logged,
        // while failures are only returned in errorMessage.
        var statement = GetCreateTableStatement(tableName);

        Log($"[CreateTable][{tableName}]");
        try
        {
            using TConnection connection = GetConnection();

            connection.Open();

            using TCommand command = GetCommand(statement, connection);
            command.ExecuteNonQuery();

            connection.Close();

            Log($"[CreateTable][{tableName}] table created");
            errorMessage = null;
            return true;
        }
        catch (Exception ex)
        {
            errorMessage = $"[CreateTable][{statement}] {tableName} failed because {ex.Message}";
            return false;
        }
    }
}
