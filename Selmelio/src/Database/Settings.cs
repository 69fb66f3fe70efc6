/*
 * Loads the settings from a JSON file when it exists, otherwise starts empty, and Write saves them
 * whole as indented JSON.
 */
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;

namespace Selmelio.Database
{
    /// <summary>
    /// The database's settings, kept in a JSON file: each table's configuration.
    /// </summary>
    public class Settings
    {
        public Settings(string path)
        {
            Path = path;
            if (File.Exists(path))
                JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        /// <summary>
        /// Not written to the file.
        /// </summary>
        [JsonIgnore]
        public string Path { get; }

        public ConcurrentDictionary<string, TableConfiguration> Tables { get; set; } = new();

        /// <summary>
        /// Names are lowercased, so "Users" and "users" share one configuration. An unknown table
        /// gets a new one whose id field is "id".
        /// </summary>
        public TableConfiguration GetTableConfiguration(string tableName) => Tables.GetOrAdd(tableName.ToLower(), _ => new TableConfiguration());

        public void Write() => File.WriteAllText(Path, JsonConvert.SerializeObject(this, Formatting.Indented));
    }

    public class TableConfiguration
    {
        public string IdField { get; set; } = "id";
    }
}
