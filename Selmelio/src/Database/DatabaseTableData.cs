using System.Collections.Generic;

namespace Selmelio.Database
{
    /// <summary>
    /// A table's name and columns, as created, imported and exported.
    /// </summary>
    public class DatabaseTableData
    {
        public string Name { get; set; }
        public List<DatabaseTableColumnData> Columns { get; set; } = new();

        /// <summary>
        /// A table with a name column, the one a record always has.
        /// </summary>
        public static DatabaseTableData Default(string tableName) => new()
        {
            Name = tableName,
            Columns = { new DatabaseTableColumnData { Name = "name", Type = DatabaseTableColumnTypes.String, Size = 255 } }
        };
    }

    public class DatabaseTableColumnData
    {
        public string Name { get; set; }
        public DatabaseTableColumnTypes Type { get; set; }
        public int Size { get; set; }

        /// <summary>
        /// The type as the database names it.
        /// </summary>
        public string DatabaseType { get; set; }
        public bool AllowNulls { get; set; } = true;
        public bool IsAutoIncrement { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
