namespace Selmelio.Database.Ado;

/// <summary>
/// A column of an Ado table: its name, type and size.
/// </summary>
public class DatabaseTableColumnData
{
    public string Name { get; set; }
    public DatabaseTableColumnTypes Type { get; set; }
    public int Size { get; set; }
}
