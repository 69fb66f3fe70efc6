/*
 * Holds an index's name, table and columns; Hash identifies it by lower-cased table and column
 * list, ignoring the name, so "Users" with Email,Name gives "users:email,name" before ToMD5.
 */
using Selmelio.Core;

namespace Selmelio.Database.SqlStatements
{
    public class CreateIndex
    {
        public CreateIndex(string name, DatabaseTable table, string[] columns)
        {
            Name = name;
            Table = table.Name;
            Columns = columns;
        }

        public string Table { get; }
        public string Name { get; set; }
        public string[] Columns { get; set; }

        public string Hash()
        {
            return $"{Table.ToLower()}:{Columns.Join(",").ToLower()}".ToMD5();
        }
    }
}
