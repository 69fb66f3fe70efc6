/*
 * Base for input models that turn their public properties carrying JsonProperty into
 * column-to-value dictionaries keyed by the JSON property name. ToCreate includes every non-empty
 * value. ToUpdate includes only values the model actually sets that differ from the item's current
 * stored value. The AddTo helpers put a fallback value into such a dictionary when the model
 * leaves a field empty.
 */
using Selmelio.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Selmelio.Database
{
    public abstract class TableItemModel<T> where T : TableItem
    {
        // Converts the object to a dictionary for storage into the database
        // Called on creating a new item
        public virtual Dictionary<string, string> ToCreate()
        {
            var value = new Dictionary<string, string>();
            // Properties without JsonProperty are ignored, so they never reach the database.
            foreach (var p in GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute))))
            {
                var jsonPropertyAttribute = p.Value.GetCustomAttribute<JsonPropertyAttribute>();
                var databaseValue = p.Value.GetDatabaseValue(this);
                // Empty values are left out of the insert entirely rather than written as empty
                // strings.
                if (!databaseValue.IsEmpty())
                {
                    value[jsonPropertyAttribute.PropertyName] = databaseValue;
                }
            }
            return value;
        }

        // Converts the object to a dictionary for updating the database
        // Only values that differ from the item are included
        public virtual Dictionary<string, string> ToUpdate(T item)
        {
            var itemProperties = typeof(T).StringablePublicProperties();
            var value = new Dictionary<string, string>();
            foreach (var p in GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute))))
            {
                var jsonPropertyAttribute = p.Value.GetCustomAttribute<JsonPropertyAttribute>();

                // Get the value from the model
                var modelString = p.Value.GetValue(this).ToNullableString();

                // If the model null? then skip it
                if (modelString == null) continue;

                var databaseValue = p.Value.GetDatabaseValue(this);

                // Get the property from the item to compare with what's being set on the model
                if (itemProperties.TryGetValue(p.Value.Name.ToLower(), out var itemProperty))
                {
                    // The model property is matched to the item's property by lower-cased name.
                    var itemDatabaseValue = itemProperty.GetDatabaseValue(item);

                    // Both sides are compared as database strings, so a model value of 5 against a
                    // stored 5 adds nothing.
                    if (!databaseValue.Equals(itemDatabaseValue))
                    {
                        value[jsonPropertyAttribute.PropertyName] = databaseValue;
                    }
                }
                else if (item.Data.Get(jsonPropertyAttribute.PropertyName) != databaseValue)
                {
                    // With no matching item property, the value is compared against the raw stored
                    // data under the JSON name.
                    value[jsonPropertyAttribute.PropertyName] = databaseValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Writes the fallback only when the regular value is empty and the fallback itself is not.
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
            if (!regularValue.HasValue && ifEmptyValue.HasValue)
            {
                u[key] = ifEmptyValue.ToString();
            }
        }

        /// <summary>
        /// Also requires the current stored value to be empty, so an existing value is never
        /// overwritten by the fallback.
        /// </summary>
        public void AddToUpdateIfEmpty(Dictionary<string, string> u, string key, string regularValue, string ifEmptyValue, string currentValue)
        {
            if (regularValue.IsEmpty() && !ifEmptyValue.IsEmpty() && currentValue.IsEmpty())
            {
                u[key] = ifEmptyValue;
            }
        }

        /// <summary>
        /// A current value below 1 counts as empty: a regular value of null, a fallback of 3 and a
        /// current value of 0 write "3".
        /// </summary>
        public void AddToUpdateIfEmpty(Dictionary<string, string> u, string key, int? regularValue, int? ifEmptyValue, int currentValue)
        {
            if (!regularValue.HasValue && ifEmptyValue.HasValue && currentValue < 1)
            {
                u[key] = ifEmptyValue.ToString();
            }
        }
    }
}
