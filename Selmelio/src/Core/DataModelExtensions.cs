/*
 * Reflection helpers that fill gaps in one model from another and turn a model's
 * JsonProperty-marked properties into string maps for creating or updating records. Merge copies
 * scalar values only into null targets, then appends missing list items and missing dictionary
 * keys, so data already in current wins. ToCreate emits each non-empty database value under its
 * JSON name. The two ToUpdate overloads emit only values that differ from a current state, held
 * either in a map keyed by lowercase property name or on a live object with a getter fallback.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Selmelio.Core
{
    public static class DataModelExtensions
    {
        /// <summary>
        /// A non-null value in current is never overwritten, and a null in other never clears
        /// anything; e.g. current {A=null, B="x"} and other {A="y", B="z"} leave current as {A="y",
        /// B="x"}. Properties come from the compile-time TModel, not the runtime type, so members
        /// declared only on a subclass are not visited.
        /// </summary>
        public static void Merge<TModel>(this TModel current, TModel other) where TModel : iSerializable
        {
            foreach (var pair in typeof(TModel).StringablePublicProperties().Where(p => p.Value.CanRead && p.Value.CanWrite))
            {
                var otherValue = pair.Value.GetValue(other);
                if (otherValue == null)
                {
                    continue;
                }
                var currentValue = pair.Value.GetValue(current);
                if (currentValue != null)
                {
                    continue;
                }
                pair.Value.SetValue(current, otherValue);
            }

            // Collection properties are merged item by item after the scalar pass.
            MergeLists(current, other);
            MergeDictionaries(current, other);
        }

        /// <summary>
        /// A null or empty list in other is ignored. A null list in current receives the same list
        /// object as other, when the property has a setter. Otherwise items not already found by
        /// Contains are appended in order, so current [1,2] merged with other [2,3,3] gives
        /// [1,2,3].
        /// </summary>
        private static void MergeLists<TModel>(TModel current, TModel other) where TModel : iSerializable
        {
            foreach (var pair in typeof(TModel).PublicProperties().Where(p => p.Value.PropertyType.HasInterface(typeof(IList))))
            {
                var currentList = pair.Value.GetValue(current) as IList;
                var otherList = pair.Value.GetValue(other) as IList;
                if (otherList == null || otherList.Count == 0)
                {
                    continue;
                }
                if (currentList == null)
                {
                    if (pair.Value.CanWrite) pair.Value.SetValue(current, pair.Value.GetValue(other));
                    continue;
                }
                foreach (object item in otherList)
                {
                    if (!currentList.Contains(item))
                    {
                        currentList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Keys already present in current keep their values and only absent keys are copied, so
        /// current {a:1} merged with other {a:2, b:3} gives {a:1, b:3}. A null current dictionary
        /// takes other's dictionary object when the property is writable.
        /// </summary>
        private static void MergeDictionaries<TModel>(TModel current, TModel other) where TModel : iSerializable
        {
            foreach (var pair in typeof(TModel).PublicProperties().Where(p => p.Value.PropertyType.HasInterface(typeof(IDictionary<string, string>))))
            {
                var currentDictionary = pair.Value.GetValue(current) as IDictionary<string, string>;
                var otherDictionary = pair.Value.GetValue(other) as IDictionary<string, string>;
                if (otherDictionary == null || otherDictionary.Count == 0)
                {
                    continue;
                }
                if (currentDictionary == null)
                {
                    if (pair.Value.CanWrite) pair.Value.SetValue(current, pair.Value.GetValue(other));
                    continue;
                }
                foreach (var otherItem in otherDictionary)
                {
                    if (!currentDictionary.ContainsKey(otherItem.Key))
                    {
                        currentDictionary[otherItem.Key] = otherItem.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Each value is converted by GetDatabaseValue and stored under the attribute's
        /// PropertyName rather than the C# name; values for which IsEmpty is true are left out.
        /// </summary>
        public static Dictionary<string, string> ToCreate(this iSerializable item)
        {
            var result = new Dictionary<string, string>();
            foreach (var p in item.GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute))))
            {
                var attr = p.Value.GetCustomAttribute<JsonPropertyAttribute>();
                var val = p.Value.GetDatabaseValue(item);
                if (val.IsEmpty()) continue;
                result[attr.PropertyName] = val;
            }
            return result;
        }

        /// <summary>
        /// Returns only changed fields. A property whose raw value gives null from ToNullableString
        /// is skipped, so a null can never clear a field. The lookup key is the lowercased C#
        /// property name while the output key is the JSON name, and a property absent from
        /// currentValues is always included. E.g. Name="Bob" with currentValues["name"]="Bob" is
        /// omitted; Name="Rob" yields result[json name]="Rob".
        /// </summary>
        public static Dictionary<string, string> ToUpdate(this iSerializable data, Dictionary<string, string> currentValues)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in data.GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute))))
            {
                var attr = pair.Value.GetCustomAttribute<JsonPropertyAttribute>();
                var newValueActual = pair.Value.GetValue(data).ToNullableString();
                if (newValueActual == null) continue;
                var newValue = pair.Value.GetDatabaseValue(data);
                if (currentValues.TryGetValue(pair.Value.Name.ToLower(), out string currentValue))
                {
                    if (newValue == currentValue) continue;
                }
                result[attr.PropertyName] = newValue;
            }
            return result;
        }

        /// <summary>
        /// Same rules as the map-based overload, but the current state is a live T: when T has a
        /// property found under the lowercased C# name, its database value is compared; otherwise
        /// propertyValueGetter is asked using the JSON name.
        /// </summary>
        public static Dictionary<string, string> ToUpdate<T>(this iSerializable data, T item, Func<T, string, string> propertyValueGetter)
        {
            var typeProperties = typeof(T).StringablePublicProperties();
            var result = new Dictionary<string, string>();
            foreach (var pair in data.GetType().StringablePublicProperties().Where(p => p.Value.IsDefined(typeof(JsonPropertyAttribute))))
            {
                var attr = pair.Value.GetCustomAttribute<JsonPropertyAttribute>();
                var newValueActual = pair.Value.GetValue(data).ToNullableString();
                if (newValueActual == null) continue;
                var newValue = pair.Value.GetDatabaseValue(data);
                if (typeProperties.TryGetValue(pair.Value.Name.ToLower(), out PropertyInfo currentValueProperty))
                {
                    var currentValue = currentValueProperty.GetDatabaseValue(item);
                    if (newValue.Equals(currentValue)) continue;
                    result[attr.PropertyName] = newValue;
                    continue;
                }

                // Fallback for fields that T does not expose as a matching property; DataModel
                // passes its own GetPropertyValue here.
                var curValue = propertyValueGetter(item, attr.PropertyName);
                if (newValue != curValue)
                {
                    result[attr.PropertyName] = newValue;
                }
            }
            return result;
        }
    }
}
