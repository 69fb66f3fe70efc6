using System;
using System.Linq;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database
{
    public class DatabaseTableColumn : iSerializable
    {
        [JsonIgnore]
        public DatabaseTable Table { get; }

        [JsonIgnore]
        private DatabaseTableColumnData Data { get; }

        [JsonProperty("name")]
        public string Name
        {
            get => Data.Name;
        }

        public DatabaseTableColumn(DatabaseTable table, DatabaseTableColumnData data)
        {
            Table = table;
            Data = data;
        }

        [JsonIgnore]
        public DatabaseTableColumnTypes Type
        {
            get => Data.Type;
            set
            {
                // Setting the current type again does nothing; otherwise the table is altered
                // before the cached type changes, and a failed alter leaves it as it was.
                if (value != Data.Type)
                {
                    if (!Table.Database.Execute(Table.Database.AlterTableAlterColumnStatement(Table.Name, Name, value), out var _))
                        return;
                    Data.Type = value;
                    Table.Database.Log($"Changed Column Type: " + Table.Name + ":" +Name + " to " + value.ToName());
                }
            }
        }

        public bool AllowNulls => Data.AllowNulls;

        public bool IsAutoIncrement => Data.IsAutoIncrement;

        public bool IsReadOnly => Data.IsReadOnly;

        [JsonProperty("type")]
        public string TypeName => Table.Database.ToType(Type, Size);

        [JsonProperty("size")]
        public int Size
        {
            get => Data.Size;
            set
            {
                // Size only ever grows, only for String columns, and only while flex is enabled.
                if (Type != DatabaseTableColumnTypes.String) // If the column is not a text/string column then we are not changing the column length.
                    return;
                if (Table.Database.IsFlexEnabled == false) // If flex is disabled then no action is to be performed.
                    return;
                if (Data.Size > value) // Making a text column smaller? Not allowed within Flex.
                    return;
                // Text columns under 255 jump straight to 255. A column of 20 asked for 40 becomes
                // 255.
                if (value < 255 &&
                    Data.Size < 255)
                {
                    ChangeSizeTo(255);
                    return; // Text columns with a size less than 255 is considered a 255 char text column.
                }
                if (value == Data.Size) // Not changing anything.
                    return;
                ChangeSizeTo(value);
            }
        }

        private void ChangeSizeTo(int size)
        {
            if (Table.Database.IsFlexEnabled == false) 
                return;
            // The cached size changes only after the ALTER succeeds; a failure is logged and the
            // old size kept.
            if (Table.Database.Execute(
                    Table.Database.AlterTableAlterColumnStatement(Table.Name, this.Name, DatabaseTableColumnTypes.String, size), 
                    out var error) == false)
            {
                Table.Database.Log($"{Table.Name}/{Name}: Error changing column size to {size} from {Data.Size} because {error}");
                return;
            }
            Data.Size = size;
            Table.Database.Log($"Changed column size: " + Table.Name + "/" + this.Name + " size=" +size);
        }

        public void GrowToFit(string value)
        {
            // value must not be null, since its Length is read.
            if (Table.Database.IsFlexEnabled == false) // Flex is not activated.
                return;
            if (Type != DatabaseTableColumnTypes.String) // Type is not a textstring.
                return;
            // Text over 3999 characters switches the column to LongString instead of widening it.
            // After that, further calls stop at the type check.
            if (value.Length > 3999)
            {
                Type = DatabaseTableColumnTypes.LongString;
                return;
            }
            if (value.Length > this.Size)
            {
                // Leaves one spare character: a 300-character value makes the column 301. Shorter
                // values still become 255 through the Size setter.
                Size = value.Length + 1;
            }
        }

        public DatabaseTableColumnData Export()
        {
            // Only name, type text and size are exported; the null, auto-increment and read-only
            // flags are not.
            return new DatabaseTableColumnData
            {
                Name = this.Name,
                DatabaseType = TypeName,
                Size = this.Size
            };
        }
    }

}
