/*
 * Defines the provider-neutral database contract, including execute, select, insert, update,
 * delete and column operations that report results as a bool with an error message or as an
 * AsyncResult. It also holds the logging and table listing that every provider shares. The
 * constructor creates Tables with a reference back to this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database.Ado;

public abstract partial class Database//Core
{
    protected Database()
    {
        Tables = new DatabaseTables(this);
    }

    /// <summary>
    /// Controls LogDebug output in derived classes; it is off by default.
    /// </summary>
    protected bool IsDebugEnabled { get; set; } = false;
    public DatabaseTables Tables { get; }

    public abstract bool Execute(string sqlStatement, out string errorMessage);
    public abstract Task<AsyncResult> ExecuteAsync(string sqlStatement);

    public abstract bool Select(DatabaseTable table,
        Dictionary<string, string> query,
        string orderBy,
        int? limit,
        out Dictionary<string, string>[] records,
        out string errorMessage);

    public abstract bool Select(
        string sqlStatement,
        Dictionary<string, string> parameters,
        bool isOrdered,
        out Dictionary<string, string>[] records,
        out string errorMessage);

    public abstract bool Insert(string tableName, Dictionary<string, string> values, out Dictionary<string, string> record, out string errorMessage);

    public abstract Task<AsyncResult<Dictionary<string, string>>> InsertAsync(string tableName, Dictionary<string, string> values);

    public abstract Task<AsyncResult> InsertNonQueryAsync(string tableName, Dictionary<string, string> values);

    public abstract bool Update(string tableName, int id, Dictionary<string, string> values, out string errorMessage);

    public abstract bool Delete(string tableName, int id, out string errorMessage);

    public abstract bool GetColumns(string tableName, out List<DatabaseTableColumnData> result, out string errorMessage);

    public abstract bool ChangeColumnSize(DatabaseTable table, DatabaseTableColumnData column, int size,
        out string errorMessage);

    /// <summary>
    /// Read from Hooks on each call, so a logger set later still receives messages.
    /// </summary>
    private Action<string> Logger => Hooks.Logger;

    public virtual void Log(string text)
    {
        // Text goes to the hook logger when one is set and is also written to the console.
        Logger?.Invoke(text);

        Console.WriteLine(text);
    }

    protected abstract string GetSelectTablesStatement();

    /// <summary>
    /// Column read from each row of the table-listing query; a provider whose statement names that
    /// column differently changes this value.
    /// </summary>
    protected string TableNameColumn { get; set; } = "name";
    internal string[] GetTables()
    {
        // The query runs unordered, so table names come back in no set order; on failure the error
        // is logged and an empty array returned, and rows with an empty name are dropped.
        var result = Select(GetSelectTablesStatement(), null,false,out Dictionary<string,string>[] records, out string errorMessage);

        if (!result)
        {
            Log($"[GetTables] error getting list of tables because {errorMessage}");
            return new string[0];
        }

        return records.Select(i=>i.Get(TableNameColumn)).Where(i=>!i.IsEmpty()).ToArray();
    }
}
