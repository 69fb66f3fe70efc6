/*
 * Pairs a column name and raw value with the column's type and quoted value, both fixed at
 * construction from the table.
 */
using System;
using Selmelio.Core;

namespace Selmelio.Database
{
    public class ColumnValue
    {
        public ColumnValue()
        {
            
        }

        public ColumnValue(DatabaseTable table, string columnName, string value)
        {
            this.Key = columnName;
            this.Value = value;
            // Unknown column names fall back to String.
            if (table.Columns.Get(columnName, out var column))
            {
                this.ColumnType = column.Type;
            }
            else
            {
                this.ColumnType = DatabaseTableColumnTypes.String;
            }
            // Quoting uses the resolved type, with "''" passed to OrDefault.
            this.QuotedValue = table.Database.QuoteValue(ColumnType, this.Value).OrDefault("''");
        }

        public string Key { get; set; }

        public string Value { get; set; }

        public string QuotedValue { get; set; }

        public DatabaseTableColumnTypes ColumnType { get; set; } 
    }
}
