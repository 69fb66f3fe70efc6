/*
 * Keeps named integer orders for one record as a JSON object stored in a single field under Key.
 * The object is parsed once into a cached dictionary. Update changes it and writes the whole
 * object back, and Invalidate drops the cache so the next read parses the field again.
 */
using Selmelio.Core;
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace Selmelio.Database.Collections
{
    public class OfItemListOrders
    {
        public const string Key = "__listorders__";

        private Record Record { get; }
        public OfItemListOrders(Record record)
        {
            this.Record = record;
            All = new Cached<ConcurrentDictionary<string, int>>(ListOrdersGetter);
        }

        private string Json
        {
            get
            {
                return Record.Data.Get(Key);
            }
        }

        private Cached<ConcurrentDictionary<string, int>> All { get; }

        /// <summary>
        /// Text not starting with { or JSON that fails to parse yields an empty map, so every key
        /// then reads as 0.
        /// </summary>
        private ConcurrentDictionary<string, int> ListOrdersGetter()
        {
            if (!Json.StartsWith("{"))
            {
                return new ConcurrentDictionary<string, int>();
            }

            try
            {
                return JsonConvert.DeserializeObject<ConcurrentDictionary<string, int>>(Json);
            }
            catch
            {
                return new ConcurrentDictionary<string, int>();
            }
        }

        public void Invalidate()
        {
            All.Invalidate();
        }

        /// <summary>
        /// Unchanged values skip the write; since missing keys read 0, setting 0 on a new key
        /// stores nothing.
        /// </summary>
        public void Update(string key, int listorder)
        {
            if (Get(key) == listorder)
            {
                return;
            }

            All.Value[key] = listorder;
            Write();
        }

        public int Get(string key)
        {
            if (All.Value.TryGetValue(key, out var value))
            {
                return value;
            }

            return 0;
        }

        private void Write()
        {
            Record.Update(Key, JsonConvert.SerializeObject(All.Value));
        }
    }
}
