/*
 * Wraps one table of an Ado database. It holds the columns read when the table is constructed and
 * turns the rows from the database's Select calls into DatabaseTableRecord objects. It also
 * forwards inserts, deletes and column additions to the owning Database by table name. Failures
 * are written to the database log rather than thrown.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Database.Ado;

/// <summary>
/// One table of an Ado database, read and written through the database's table-name calls.
/// </summary>
public class DatabaseTable
{
    public DatabaseTable(Database database, string name)
    {
        Database = database;
        Name = name;
        // A failed column read is only logged. The table is still built, with an empty column set.
        if (!database.GetColumns(name, out var columns, out var errorMessage))
            database.Log($"[{name}] could not read the columns because {errorMessage}");
        Columns = new ConcurrentDictionary<string, DatabaseTableColumnData>((columns ?? new()).ToDictionary(c => c.Name, c => c));
    }

    public string Name { get; }
    public Database Database { get; }
    public ConcurrentDictionary<string, DatabaseTableColumnData> Columns { get; }

    public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query) => Query(query, null, null);

    public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query, int limit) => Query(query, null, limit);

    public IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string>? query, string? orderBy) => Query(query, orderBy, null);

    /// <summary>
    /// The public Query overloads all land here, and null stands for no filter, no ordering or no
    /// limit.
    /// </summary>
    private IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string>? query, string? orderBy, int? limit)
    {
        if (!Database.Select(this, query, orderBy, limit, out var records, out var errorMessage))
        {
            Database.Log(errorMessage);
            // On failure an empty sequence is returned, so callers can only tell an error from an
            // empty result through the log.
            return new DatabaseTableRecord[0];
        }
        // Select is deferred, so the rows are wrapped as they are enumerated and each enumeration
        // makes new record objects.
        return records.Select(r => new DatabaseTableRecord(this, r));
    }

    public IEnumerable<DatabaseTableRecord> Query(string sqlStatement)
    {
        if (!Database.Select(sqlStatement, null, false, out var records, out var errorMessage))
        {
            Database.Log(errorMessage);
            return new DatabaseTableRecord[0];
        }
        return records.Select(r => new DatabaseTableRecord(this, r));
    }

    public bool Insert(Dictionary<string, string> values, out DatabaseTableRecord record, out string errorMessage)
    {
        // On failure record is null and errorMessage carries the database's reason.
        record = Database.Insert(Name, values, out var inserted, out errorMessage) ? new DatabaseTableRecord(this, inserted) : null;
        return record != null;
    }

    public bool Delete(Record record, out string errorMessage) => Database.Delete(Name, record.Id, out errorMessage);

    /// <summary>
    /// Adds the column, typed after TValueType, when the table does not have it yet.
    /// </summary>
    public void CreateColumnIfNecessary<TValueType>(string columnName)
    {
        // This is an exact, case-sensitive match against the names read at construction or added
        // below. The database itself is not asked again.
        if (Columns.ContainsKey(columnName))
            return;
        // The generic value type is mapped to a column type, and the result is cast to the Ado
        // column type enum.
        var type = (DatabaseTableColumnTypes)Selmelio.Database.DatabaseTableColumns.GetDatabaseTableColumnType<TValueType>();
        // Columns is updated only when the alter succeeds, so a failed addition is tried again on
        // the next call.
        if (Database.Execute($"alter table {Name} add {columnName} {Database.ToType(type, 255)}", out var errorMessage))
            Columns[columnName] = new DatabaseTableColumnData { Name = columnName, Type = type, Size = 255 };
        else
            Database.Log(errorMessage);
    }
}
