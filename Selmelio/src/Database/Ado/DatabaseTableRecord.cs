/*
 * Represents one row as a string dictionary with its id. Updates write to the database first and
 * then merge into the local copy. Refresh reloads the row by id through the owning table.
 */
using System.Collections.Generic;
using System.Linq;
using Selmelio.Core;

namespace Selmelio.Database.Ado;

/// <summary>
/// One row of an Ado table; updates and refreshes go through its table's database.
/// </summary>
public class DatabaseTableRecord : Record
{
    public DatabaseTableRecord(DatabaseTable table, Dictionary<string, string> values)
    {
        Table = table;
        Data = values;
        // The id is read from the "id" entry of the row values.
        Id = values.Get<int>("id");
    }

    public DatabaseTable Table { get; }

    public override string TableName => Table.Name;

    public override bool Update(Dictionary<string, string> values, out string errorMessage)
    {
        if (!Table.Database.Update(Table.Name, Id, values, out errorMessage))
            return false;
        // The local data is merged only after the database accepted the update, so it does not run
        // ahead of the stored row.
        Data.Extend(values);
        return true;
    }

    public override void Refresh()
    {
        // If the row is no longer found, Data is left as it was.
        if (Table.Query(new Dictionary<string, string> { { "id", Id.ToString() } }).FirstOrDefault() is { } fresh)
            Data = fresh.Data;
    }
}
