/*
 * Holds the target table and the column values to insert, wrapped in ColumnValues bound to that
 * same table; identity insert is off unless set.
 */
using System.Collections.Generic;

namespace Selmelio.Database.SqlStatements
{
    public class Insert
    {
        public Insert(DatabaseTable table, Dictionary<string, string> values)
        {
            Table = table;
            Values = new ColumnValues(Table, values);
        }

        public DatabaseTable Table { get; }
        public bool IsIdentityInsertOn { get; set; } = false;
        public ColumnValues Values { get; }
    }
}
