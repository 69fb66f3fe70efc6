/*
 * Renders a SQL delete for Table and Where; an empty Where yields an empty string, and the default
 * condition can match no row since id cannot be both 1 and 2.
 */
using Selmelio.Core;

namespace Selmelio.Database.SqlStatements
{
    public class Delete
    {
        public string Table { get; set; }
        public string Where { get; set; } = $"id = 1 and id = 2";

        public override string ToString()
        {
            if (Where.IsEmpty())
            {
                return "";
            }

            return $"delete from {Table} where ({Where})";
        }
    }
}
