/*
 * Describes a select against one table, with columns, filter, order, limit and an optional
 * function. Built from a DatabaseTable, it lists every known column and uses the table's id field;
 * built from a bare name, it selects * and uses "id".
 */
using Selmelio.Core;

namespace Selmelio.Database.SqlStatements
{
    public class Select
    {
        public Select(DatabaseTable table)
        {
            Table = table.Name;
            IdField = table.IdField;
            Columns = table.Columns.All.Keys.Join(",");
        }

        public Select(string tableName)
        {
            Table = tableName;
            IdField = "id";
        }

        public string Table { get; }

        public string Columns { get; set; } = "*";

        public int Limit { get; set; }
        
        public string Where { get; set; } = "";

        public string IdField { get; }

        public string OrderBy { get; set; } = "";

        public string Function { get; set; }
    }
}
