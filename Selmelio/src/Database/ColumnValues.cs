/*
 * Keeps a row's column values as a list whose keys match through IsSameAs, so duplicate keys can
 * coexist; lookups read the first match and removals drop every match.
 */
using System.Collections.Generic;
using System.Linq;
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database
{
    public class ColumnValues : List<ColumnValue>
    {
        public ColumnValues()
        {
            
        }

        /// <summary>
        /// Entries keep the dictionary's enumeration order, which the Keys, Values and QuotedValues
        /// arrays then share index by index.
        /// </summary>
        public ColumnValues(DatabaseTable table, Dictionary<string, string> values)
        {
            foreach (var item in values)
            {
                Add(new ColumnValue(table, item.Key, item.Value));
            }
        }

        public bool ContainsKey(string key)
        {
            return this.Any(i => i.Key.IsSameAs(key));
        }

        public void Remove(string key)
        {
            // Matches are copied with ToArray first, since removing from the list while
            // enumerating it would throw.
            foreach (var item in this.Where(i => i.Key.IsSameAs(key)).ToArray())
            {
                Remove(item);
            }
        }

        public bool TryGetValue(string key, out ColumnValue item)
        {
            item = this.FirstOrDefault(i => i.Key.IsSameAs(key));
            return item != null;
        }

        public string Get(string key)
        {
            if (TryGetValue(key, out var item))
            {
                return item.Value;
            }
            // A missing key gives an empty string, while a present key may still return a null
            // Value.
            return string.Empty;
        }
        public string[] Keys
        {
            get => this.Select(i => i.Key).ToArray();
        }

        public string[] Values
        {
            get => this.Select(i => i.Value).ToArray();
        }

        public string[] QuotedValues
        {
            get => this.Select(i => i.QuotedValue).ToArray();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public ColumnValues StripNullValues()
        {
            // Mutates this list in place and returns the same list for chaining.
            foreach (var item in this.Where(i=>i.Value == null).ToArray())
            {
                this.Remove(item);
            }
            return this;
        }
    }
}
