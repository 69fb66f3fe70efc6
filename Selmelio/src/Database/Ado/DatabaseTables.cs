/*
 * Caches DatabaseTable objects by lower-cased name and creates the underlying table the first time
 * a name is asked for.
 */
using System.Collections.Concurrent;
using System.Linq;
using Selmelio.Core;

namespace Selmelio.Database.Ado;

/// <summary>
/// The tables of an Ado database, each created on first use.
/// </summary>
public class DatabaseTables
{
    public DatabaseTables(Database database)
    {
        Database = database;
    }

    private Database Database { get; }
    private ConcurrentDictionary<string, DatabaseTable> All { get; } = new();

    public DatabaseTable GetOrCreate(string tableName)
    {
        // "Users" and "users" share one cache entry.
        tableName = tableName.ToLower();
        return All.GetOrAdd(tableName, name =>
        {
            // A failed create is only logged, and a table object is still returned and cached.
            if (!Database.GetTables().Any(t => t.IsSameAs(name)) && !Database.CreateTable(name, out var errorMessage))
                Database.Log(errorMessage);
            return new DatabaseTable(Database, name);
        });
    }
}
