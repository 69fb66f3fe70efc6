/*
 * Maps database records to items and builds column changes for them from models. OfItem wraps a
 * Record and reads name and active as columns. It keeps list orders and custom data in JSON fields
 * through helpers that are built lazily and dropped on Reload or OnRefresh. OfItemCustomData holds
 * string pairs as one JSON object and writes it back only when a value differs. OfItemModel and
 * OfItemData turn a model into a full column map for creation, or a map of changed columns for
 * update, plus custom fields. OfItems<T, TModel> applies a model: columns first, then custom data,
 * the model hook and lookups.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Selmelio.Core;
using Selmelio.Database;
using Newtonsoft.Json;

namespace Selmelio.Database.Collections
{
    public abstract class OfItem : IDbItem
    {
        [JsonIgnore]
        public Record Data { get; }

        public OfItem(Record data)
        {
            Data = data;
            // Both helpers are created on first access and rebuilt after Invalidate, so they read
            // the record's current JSON.
            _CustomData = new Cached<OfItemCustomData>(() => new OfItemCustomData(data));
            _ListOrders = new Cached<OfItemListOrders>(() => new OfItemListOrders(Data));
        }

        public virtual int Id => Data.Id;

        public virtual string Name
        {
            get { return Data.Get("name"); }
            set { Data.Update("name", value); }
        }

        /// <summary>
        /// Stored under "listorder" inside the list-order JSON rather than as a column; an unset
        /// order reads 0.
        /// </summary>
        public virtual int ListOrder
        {
            get { return ListOrders.Get("listorder"); }
            set { ListOrders.Update("listorder", value); }
        }

        private Cached<OfItemListOrders> _ListOrders { get; }
        public virtual OfItemListOrders ListOrders
        {
            get { return _ListOrders.Value; }
        }

        /// <summary>
        /// Backed by the "active" column.
        /// </summary>
        public virtual bool IsEnabled
        {
            get { return Data.Get<bool>("active"); }
            set { Data.Update("active", value); }
        }

        [JsonIgnore]
        private Cached<OfItemCustomData> _CustomData { get; }
        public virtual OfItemCustomData CustomData
        {
            get { return _CustomData.Value; }
        }

        /// <summary>
        /// Refreshes the record, then drops both helpers so their next use parses the refreshed
        /// JSON.
        /// </summary>
        public virtual void Reload()
        {
            Data.Refresh(); _ListOrders.Invalidate(); _CustomData.Invalidate();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Primary phrases come from WordsToSearch, the id and name by default; secondary ones are
        /// empty unless overridden.
        /// </summary>
        public virtual Module.Search.Phrases GetSearchPhrases()
        {
            return new Module.Search.Phrases()
            {
                Primary = WordsToSearch(),
                Secondary = SecondarySearchPhrases(),
            };
        }

        public virtual string[] WordsToSearch()
        {
            return new string[] { Id.ToString(), Name };
        }

        public virtual string[] SecondarySearchPhrases()
        {
            return new string[] { };
        }

        /// <summary>
        /// Unlike Reload, only drops the cached helpers and leaves the record as it is.
        /// </summary>
        public virtual void OnRefresh()
        {
            _ListOrders.Invalidate();
            _CustomData.Invalidate();
        }

        public virtual string GetSpid() => Data.TableName;

    }

    public class OfItemCustomData
    {
        /// <summary>
        /// Static and settable: a change applies to every instance at its next read or write.
        /// </summary>
        public static string Key { get; set; } = "__custom__";
        private const string Prefix = "custom_";

        private Record Record { get; }
        public OfItemCustomData(Record record)
        {
            this.Record = record;
            All = new Cached<ConcurrentDictionary<string, string>>(AllGetter);
        }

        private string Json()
        {
            return Record.Data.Get(Key);
        }

        private Cached<ConcurrentDictionary<string, string>> All { get; }

        private ConcurrentDictionary<string, string> AllGetter()
        {
            return Convert(Json());
        }

        /// <summary>
        /// Bools pass through the int overload, so they are stored as integer text.
        /// </summary>
        public void Update(string key, bool value)
        {
            Update(key, value.ToInteger());
        }

        public void Update(string key, int value)
        {
            Update(key, value.ToString());
        }

        public void Update(string key, double value)
        {
            Update(key, value.ToString());
        }

        public void Update(string key, DateTime value)
        {
            Update(key, value.ToString());
        }

        /// <summary>
        /// Compared against Get, which turns missing or null into empty, so setting an empty string
        /// on an absent key writes nothing; otherwise the whole object is written.
        /// </summary>
        public void Update(string key, string value)
        {
            if (Get(key) == value)
            {
                return;
            }

            All.Value[key] = value;
            Write();
        }

        /// <summary>
        /// Applies every differing pair to the cache and writes once at the end. Example: with
        /// stored {a:1}, input {a:1, b:2} changes only b and makes one write; input {a:1} alone
        /// writes nothing.
        /// </summary>
        public void Update(Dictionary<string, string> values)
        {
            var changed = false;

            foreach (var i in values.ToArray())
            {
                if (Get(i.Key) != i.Value)
                {
                    All.Value[i.Key] = i.Value;
                    changed = true;
                }
            }

            if (changed)
            {
                Write();
            }
        }

        public T Get<T>(string key)
        {
            return Get(key).To<T>();
        }

        /// <summary>
        /// Missing keys and null values both come back as an empty string.
        /// </summary>
        public string Get(string key)
        {
            if (All.Value.TryGetValue(key, out var value))
            {
                return value == null ? string.Empty : value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a copy, so changes to it do not reach the cached data.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            var values = new Dictionary<string, string>();

            foreach (var i in All.Value)
            {
                values[i.Key] = i.Value;
            }

            return values;
        }

        private void Write()
        {
            Record.Update(Key, JsonConvert.SerializeObject(All.Value));
        }

        private ConcurrentDictionary<string, string> Upgrade()
        {
            var all = new ConcurrentDictionary<string, string>();

            foreach (var i in Record.Data.Where(p => p.Key.StartsWith(Prefix)).ToArray())
            {
                if (!i.Value.IsEmpty())
                {
                    all.TryAdd(i.Key, i.Value);
                }
            }

            if (all.Any())
            {
                Record.Update(Key, JsonConvert.SerializeObject(all));
            }

            return all;
        }

        internal void Invalidate()
        {
            All.Invalidate();
        }

        /// <summary>
        /// Changes only the cached dictionary, without a write; merged values reach the record when
        /// a later Update writes, and are lost if the cache is invalidated first.
        /// </summary>
        public void Merge(string json)
        {
            foreach (var i in Convert(json))
            {
                All.Value[i.Key] = i.Value;
            }
        }

        /// <summary>
        /// Empty text or {} gives an empty map without parsing; JSON that fails to parse also gives
        /// an empty map.
        /// </summary>
        private static ConcurrentDictionary<string, string> Convert(string json)
        {
            if (json.IsEmpty() || json == "{}")
            {
                return new ConcurrentDictionary<string, string>();
            }

            try
            {
                return JsonConvert.DeserializeObject<ConcurrentDictionary<string, string>>(json);
            }
            catch
            {
                return new ConcurrentDictionary<string, string>();
            }
        }
    }

    /// <summary>
    /// Maps its own public properties to columns through reflection. Each is named by its
    /// JsonProperty name, or else by its lowercased property name.
    /// </summary>
    public abstract class OfItemData<T> : OfItemModel<T>, iSerializable where T : OfItem
    {
        /// <summary>
        /// Every mapped property with a non-empty database value is included. Example:
        /// [JsonProperty("title")] Heading = "X" gives title=X; with IsJsonPropertyEnabled false,
        /// an unattributed Count = 4 gives count=4.
        /// </summary>
        public override Dictionary<string, string> ToCreate()
        {
            var u = new Dictionary<string, string>();

            foreach (var i in GetProperties())
            {
                var name = i.Value.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
                if (name.IsEmpty())
                {
                    name = i.Key.ToLower();
                }

                var value = i.Value.GetDatabaseValue(this);
                if (!value.IsEmpty())
                {
                    u[name] = value;
                }
            }

            // Added last, so merged properties overwrite any same-named entry from the loop.
            foreach (var i in this.GetMergedProperties())
            {
                u[i.Key] = i.Value;
            }

            return u;
        }

        /// <summary>
        /// Emits only columns whose value differs from the item. Properties for which
        /// ToNullableString yields null are skipped, leaving the stored column as it is. Other
        /// values are compared in their database form.
        /// </summary>
        public override Dictionary<string, string> ToUpdate(T item)
        {
            var properties = typeof(T).StringablePublicProperties();
            var u = new Dictionary<string, string>();

            foreach (var i in GetProperties())
            {
                var name = i.Value.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
                if (name.IsEmpty())
                {
                    name = i.Key.ToLower();
                }

                var valueString = i.Value.GetValue(this).ToNullableString();
                if (valueString == null)
                {
                    continue;
                }

                valueString = i.Value.GetDatabaseValue(this);
                // If T has a property found under the lowercased name, the comparison uses that
                // property's database value on item; otherwise it uses the raw record column under
                // the mapped name.
                if (properties.TryGetValue(i.Value.Name.ToLower(), out var p))
                {
                    var t = p.GetDatabaseValue(item);
                    if (!valueString.Equals(t))
                    {
                        u[name] = valueString;
                    }
                }
                else
                {
                    var t = item.Data.Get(name);
                    if (t != valueString)
                    {
                        u[name] = valueString;
                    }
                }
            }

            // Merged properties are added only when they differ from the stored column.
            foreach (var i in this.GetMergedProperties())
            {
                if (item.Data.Get(i.Key) != i.Value)
                {
                    u[i.Key] = i.Value;
                }
            }

            return u;
        }

        /// <summary>
        /// True maps only properties carrying JsonProperty; overriding to false maps every
        /// stringable public property not marked JsonIgnore.
        /// </summary>
        public virtual bool IsJsonPropertyEnabled()
        {
            return true;
        }

        private IEnumerable<KeyValuePair<string, PropertyInfo>> GetProperties()
        {
            if (IsJsonPropertyEnabled())
            {
                return GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute)));
            }
            else
            {
                return GetType().StringablePublicProperties().Where(p => !p.Value.IsDefined(typeof(JsonIgnoreAttribute)));
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

    }

    public abstract class OfItemModel<T> where T : OfItem
    {
        /// <summary>
        /// CustomFields are extra raw columns written with the mapped ones; CustomData goes to the
        /// item's custom-data JSON. Either may be set to null, which the methods below and OfItems
        /// check for.
        /// </summary>
        public Dictionary<string, string> CustomFields { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> CustomData { get; set; } = new Dictionary<string, string>();

        public abstract Dictionary<string, string> ToCreate();
        public abstract Dictionary<string, string> ToUpdate(T item);

        public Dictionary<string, string> ToCreator()
        {
            if (CustomFields == null) return ToCreate();
            var u = ToCreate();
            u.Extend(CustomFields);
            return u;
        }

        /// <summary>
        /// A custom field is added, overwriting any ToUpdate entry, only when it differs from the
        /// stored column; an equal custom field leaves a ToUpdate entry for that key in place.
        /// </summary>
        public Dictionary<string, string> ToUpdater(T item)
        {
            if (CustomFields == null) return ToUpdate(item);

            var u = ToUpdate(item);

            foreach (var i in CustomFields)
            {
                if (item.Data.Get(i.Key) != i.Value)
                {
                    u[i.Key] = i.Value;
                }
            }

            return u;
        }

        /// <summary>
        /// Unlike ToUpdater, empty values are skipped and keys already in u win, so this only fills
        /// gaps with values that differ from the record.
        /// </summary>
        public void AddCustomFieldsTo(Dictionary<string, string> u, T item)
        {
            if (CustomFields == null) return;

            foreach (var i in CustomFields)
            {
                if (i.Value.IsEmpty())
                {
                    continue;
                }

                if (u.ContainsKey(i.Key))
                {
                    continue;
                }

                if (item.Data.Get(i.Key) == i.Value)
                {
                    continue;
                }

                u[i.Key] = i.Value;
            }
        }

        /// <summary>
        /// Each Include overload passes straight to the dictionary Include extension.
        /// </summary>
        public void Include(Dictionary<string, string> u, string key, bool? value, bool existingValue)
        {
            u.Include(key, value, existingValue);
        }

        public void Include(Dictionary<string, string> u, string key, int? value, int existingValue)
        {
            u.Include(key, value, existingValue);
        }

        public void Include(Dictionary<string, string> u, string key, double? value, double existingValue)
        {
            u.Include(key, value, existingValue);
        }

        public void Include(Dictionary<string, string> u, string key, DateTime? value, DateTime existingValue)
        {
            u.Include(key, value, existingValue);
        }

        public void Include<TValue>(Dictionary<string, string> u, string key, TValue value, TValue existingValue)
        {
            u.Include(key, value, existingValue);
        }

        /// <summary>
        /// Adds the fallback only when the regular value is empty and the fallback is not;
        /// otherwise u is left alone.
        /// </summary>
        public void AddToCreateIfEmpty(Dictionary<string, string> u, string key, string regularValue, string ifEmptyValue)
        {
            if (regularValue.IsEmpty() && !ifEmptyValue.IsEmpty())
            {
                u[key] = ifEmptyValue;
            }
        }

        public void AddToCreateIfEmpty(Dictionary<string, string> u, string key, int? regularValue, int? ifEmptyValue)
        {
            if (regularValue == null && ifEmptyValue != null)
            {
                u[key] = ifEmptyValue.ToString();
            }
        }

        /// <summary>
        /// Also requires the stored value to be empty, so an existing value is not overwritten
        /// here.
        /// </summary>
        public void AddToUpdateIfEmpty(Dictionary<string, string> u, string key, string regularValue, string ifEmptyValue, string currentValue)
        {
            if (regularValue.IsEmpty() && !ifEmptyValue.IsEmpty() && currentValue.IsEmpty())
            {
                u[key] = ifEmptyValue;
            }
        }

        /// <summary>
        /// A current value below 1 counts as empty. Example: regular null, fallback 4 and current 0
        /// set u[key]="4", while current 2 leaves u unchanged.
        /// </summary>
        public void AddToUpdateIfEmpty(Dictionary<string, string> u, string key, int? regularValue, int? ifEmptyValue, int currentValue)
        {
            if (regularValue == null && ifEmptyValue != null && currentValue < 1)
            {
                u[key] = ifEmptyValue.ToString();
            }
        }

        /// <summary>
        /// Called by OfItems after the columns and custom data have been written.
        /// </summary>
        public virtual void OnCreate(T item) { }
        public virtual void OnUpdate(T item) { }
    }

    public static class Models
    {
        public static bool IsRefreshEnabled { get; set; } = true;
    }

    public abstract class OfItems<T, TModel> : OfItems<T> where T : OfItem where TModel : OfItemModel<T>
    {
        /// <summary>
        /// Sets IdField after base construction.
        /// </summary>
        public OfItems(Database database, string tableName, string idField) : this(database, tableName)
        {
            Table.IdField = idField;
        }

        public OfItems(Database database, string tableName) : base(database, tableName)
        {
        }

        /// <summary>
        /// Inserts the ToCreator columns, then applies CustomData, which writes only if a value
        /// differs, then calls OnCreate with the new item.
        /// </summary>
        public virtual T Create(TModel model)
        {
            var item = base.Create(model.ToCreator());
            if (model.CustomData != null)
            {
                item.CustomData.Update(model.CustomData);
            }
            model.OnCreate(item);

            return item;
        }

        /// <summary>
        /// Null item or model does nothing and returns false. Columns are written only when
        /// something changed, then custom data, then the model hook, then lookups.
        /// </summary>
        public virtual bool Update(T item, TModel model)
        {
            if (item == null || model == null) return false;

            var u = model.ToUpdater(item);
            if (u.Count > 0)
            {
                // A failed write stops here, before custom data and the hooks.
                if (!item.Data.Update(u, out _)) return false;
            }

            if (model.CustomData != null)
            {
                item.CustomData.Update(model.CustomData);
            }

            model.OnUpdate(item);

            // Reached even when no column or custom value changed, so the hook and lookups run on
            // every successful call.
            Lookups.OnUpdate(item);
            return true;
        }
    }

}
