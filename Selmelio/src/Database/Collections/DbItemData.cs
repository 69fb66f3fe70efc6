/*
 * Base for model objects that turn their own public properties into column-to-string maps for
 * inserting and updating rows. GetProperties picks either only [JsonProperty] properties or every
 * property without [JsonIgnore], depending on IsJsonPropertyEnabled. Column names come from the
 * JsonProperty name or the lowercased property name. ToCreate drops empty values; ToUpdate keeps
 * only values that differ from the item.
 */
using Selmelio.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;

namespace Selmelio.Database.Collections;

public class DbItemData<T> : iSerializable where T : DbItem
{
    public virtual bool IsJsonPropertyEnabled() => true;

    public virtual Dictionary<string, string> ToCreate()
    {
        var value = new Dictionary<string, string>();
        foreach (var pair in GetProperties())
        {
            // An attribute without a name, or no attribute, falls back to the lowercased property
            // name, e.g. "Title" becomes "title".
            var name = pair.Value.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
            if (name.IsEmpty()) name = pair.Key.ToLower();
            var dbval = pair.Value.GetDatabaseValue(this);
            if (!dbval.IsEmpty())
                value[name] = dbval;
        }
        return value;
    }

    public virtual Dictionary<string, string> ToUpdate(T item)
    {
        var props = typeof(T).StringablePublicProperties();
        var value = new Dictionary<string, string>();
        foreach (var pair in GetProperties())
        {
            var name = pair.Value.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
            if (name.IsEmpty()) name = pair.Key.ToLower();
            // A null property means "leave unchanged", so only set fields take part in an update.
            // The compared value is the database form from GetDatabaseValue.
            var localVal = pair.Value.GetValue(this).ToNullableString();
            if (localVal is null) continue;
            localVal = pair.Value.GetDatabaseValue(this);
            // If the item type has a property with the same lowercased name, compare with that
            // property's database value; otherwise compare with the raw record field under the
            // column name.
            if (props.TryGetValue(pair.Value.Name.ToLower(), out var itemProp))
            {
                var existingVal = itemProp.GetDatabaseValue(item)!;
                if (!localVal.Equals(existingVal))
                    value[name] = localVal;
            }
            else
            {
                if (item.Data.Get(name) != localVal)
                    value[name] = localVal;
            }
        }
        return value;
    }

    /// <summary>
    /// A failing result makes DbItems.Create delete the just-inserted row and return the error.
    /// </summary>
    public virtual AsyncResult OnCreate(T item) => AsyncResult.Success;
    public virtual void OnUpdate(T item) { }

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
}
