using System.Collections.Generic;
using Selmelio.Core;

namespace Selmelio.Database
{
    /// <summary>
    /// One row of a table as a column to value map, with typed getters; writes go back to its table.
    /// </summary>
    public abstract class Record
    {
        public int Id { get; protected set; }

        public Dictionary<string, string> Data { get; protected set; }

        public abstract string TableName { get; }

        public string Get(string key) => Data.Get(key);

        public T Get<T>(string key) => Data.Get<T>(key);

        public void Update<T>(string key, T value) => Update(new Dictionary<string, string> { { key, Converters.ToString(value) } }, out _);

        public abstract bool Update(Dictionary<string, string> values, out string errorMessage);

        public abstract void Refresh();
    }
}
