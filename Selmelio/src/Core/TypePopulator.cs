/*
 * Converts between objects of T and string dictionaries whose keys are property names or, where a
 * DatabaseColumnAttribute is present, its lowercased Name. The constructor builds one action per
 * supported property of T, once for each populator. Populate and CreateInstance run those actions
 * to parse each value into its property, choosing the parser by the property's exact type.
 * ToDataDictionary goes the other way through the static DePopulators table: it turns each
 * supported property into text and leaves out empty results. Properties of any type outside these
 * tables are skipped in both directions.
 */
using System.Data;
using System.Reflection;

namespace Selmelio.Core
{
    /// <summary>
    /// Gives every TypePopulator&lt;T&gt; a shared non-generic base type.
    /// </summary>
    public abstract class TypePopulator
    {
        protected TypePopulator() { }
    }

    public class TypePopulator<T> : TypePopulator where T : class
    {
        public TypePopulator()
        {
            // TypeMappings must be set first, because PopulatorsGetter reads it while building the
            // actions.
            TypeMappings = TypeMappingsGetter();
            Populators = PopulatorsGetter();
        }

        public void Populate(T item, Dictionary<string, string> data)
        {
            // Actions run in property order. If two properties map to the same key, each of them
            // reads that one value.
            foreach (var action in Populators)
            {
                action(data, item);
            }
        }

        Dictionary<Type, Action<Dictionary<string, string>, string, PropertyInfo, T>> TypeMappings { get; }

        /// <summary>
        /// Nullable types share the non-nullable handlers, since the boxed value SetValue receives
        /// fits either property type; a missing or empty key sets them to null instead.
        /// </summary>
        Dictionary<Type, Action<Dictionary<string, string>, string, PropertyInfo, T>> TypeMappingsGetter()
        {
            return new Dictionary<Type, Action<Dictionary<string, string>, string, PropertyInfo, T>>()
            {
                { typeof(string), StringPopulator },
                { typeof(int), IntegerPopulator },
                { typeof(double), DoublePopulator },
                { typeof(DateTime), DateTimePopulator },
                { typeof(bool), BoolPopulator },
                { typeof(long), LongPopulator },
                { typeof(decimal), DecimalPopulator },
                { typeof(TimeSpan), TimeSpanPopulator },

                { typeof(int?), IntegerPopulator },
                { typeof(double?), DoublePopulator },
                { typeof(DateTime?), DateTimePopulator },
                { typeof(bool?), BoolPopulator },
                { typeof(long?), LongPopulator },
                { typeof(decimal?), DecimalPopulator },
                { typeof(TimeSpan?), TimeSpanPopulator },
            };
        }

        Action<Dictionary<string, string>, T>[] Populators { get; }
        Action<Dictionary<string, string>, T>[] PopulatorsGetter()
        {
            List<Action<Dictionary<string, string>, T>> list = new();

            foreach (var pair in typeof(T).StringablePublicProperties())
            {
                string key = pair.Key;
                var props = pair.Value;
                if(props.IsDefined(typeof(DatabaseColumnAttribute)))
                {
                    var attr = props.GetCustomAttribute<DatabaseColumnAttribute>();
                    // Lowercasing makes the key match the one ToDataDictionary writes for the same
                    // attribute; an attribute named CustomerId reads the key customerid.
                    key = attr.Name.ToLower();
                }
                // Types absent from TypeMappings get no action, so those properties keep whatever
                // value the instance already had.
                if (!TypeMappings.TryGetValue(props.PropertyType, out var mapping))
                    continue;

                // Nullability is worked out once here rather than for each record; it is true for
                // int? and false for int.
                var nullable = Nullable.GetUnderlyingType(props.PropertyType) != null;
                // The lambda captures this iteration's key, props and mapping, so each action
                // stays bound to its own property after the loop ends.
                list.Add((record, item) => {
                    if (nullable && record.Get(key).IsEmpty())
                        props.SetValue(item, null);
                    else
                        mapping(record, key, props, item);
                });
            }

            return list.ToArray();
        }

        static void StringPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get(key));
        }

        static void IntegerPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<int>(key));
        }

        static void DoublePopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<double>(key));
        }

        static void DateTimePopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<DateTime>(key));
        }

        static void BoolPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<bool>(key));
        }

        static void LongPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<long>(key));
        }

        static void DecimalPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<decimal>(key));
        }

        static void TimeSpanPopulator(Dictionary<string, string> record, string key, PropertyInfo propertyInfo, T item)
        {
            propertyInfo.SetValue(item, record.Get<TimeSpan>(key));
        }

        /// <summary>
        /// Nullable types have their own handlers here, unlike in TypeMappings, because reading a
        /// null value has to yield string.Empty rather than fail on an unboxing cast.
        /// </summary>
        static readonly Dictionary<Type, Func<T, PropertyInfo, string>> DePopulators = new()
        {
            { typeof(string), StringDepopulator },
            { typeof(int), IntDepopulator },
            { typeof(double), DoubleDepopulator },
            { typeof(DateTime), DateDepopulator },
            { typeof(bool), BoolDepopulator },
            { typeof(long), LongDepopulator },
            { typeof(decimal), DecimalDepopulator },
            { typeof(TimeSpan), TimeSpanDepopulator },

            { typeof(int?), IntDepopulatorNullable },
            { typeof(double?), DoubleDepopulatorNullable },
            { typeof(DateTime?), DateDepopulatorNullable },
            { typeof(bool?), BoolDepopulatorNullable },
            { typeof(long?), LongDepopulatorNullable },
            { typeof(decimal?), DecimalDepopulatorNullable },
            { typeof(TimeSpan?), TimeSpanDepopulatorNullable },
        };

        static string StringDepopulator(T item, PropertyInfo prop)
        {
            // May return null, which then goes through ToDataDictionary's IsEmpty check.
            return prop.GetValue(item) as string;
        }

        static string IntDepopulator(T item, PropertyInfo prop)
        {
            // The property type matched int exactly, so this unboxing cast receives a boxed int.
            return ((int)prop.GetValue(item)).ToString();
        }

        static string IntDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as int?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.ToString();
        }

        static string DoubleDepopulator(T item, PropertyInfo prop)
        {
            // ToString() formats with the current culture, so 1.5 can come out as 1,5 depending on
            // the thread's culture.
            return ((double)prop.GetValue(item)).ToString();
        }

        static string DoubleDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as double?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.ToString();
        }

        static string LongDepopulator(T item, PropertyInfo prop)
        {
            return ((long)prop.GetValue(item)).ToString();
        }

        static string LongDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as long?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.ToString();
        }

        static string DecimalDepopulator(T item, PropertyInfo prop)
        {
            return ((decimal)prop.GetValue(item)).ToString();
        }

        static string DecimalDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as decimal?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.ToString();
        }

        static string BoolDepopulator(T item, PropertyInfo prop)
        {
            // The value is written through ToInteger rather than as True or False.
            return ((bool)prop.GetValue(item)).ToInteger().ToString();
        }

        static string BoolDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as bool?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.ToInteger().ToString();
        }

        static string DateDepopulator(T item, PropertyInfo prop)
        {
            var data = (DateTime)prop.GetValue(item);
            // A DateTime that IsNever accepts produces no entry.
            if (data.IsNever())
                return string.Empty;

            return data.ToDatabaseDateTime();
        }

        static string DateDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as DateTime?;
            if (!data.HasValue)
                return string.Empty;
            
            if (data.Value.IsNever())
                return string.Empty;

            return data.Value.ToDatabaseDateTime();
        }

        static string TimeSpanDepopulator(T item, PropertyInfo prop)
        {
            // The value is stored as total seconds, so 1 minute 30 seconds becomes 90 and 1.5
            // seconds becomes 1.5.
            return ((TimeSpan)prop.GetValue(item)).TotalSeconds.ToString();
        }

        static string TimeSpanDepopulatorNullable(T item, PropertyInfo prop)
        {
            var data = prop.GetValue(item) as TimeSpan?;
            if (!data.HasValue)
                return string.Empty;

            return data.Value.TotalSeconds.ToString();
        }

        public Dictionary<string, string> ToDataDictionary(T item)
        {
            Dictionary<string, string> dict = new();

            // This uses the runtime type, so an instance of a subclass of T also contributes the
            // subclass's supported properties, whereas Populate reads only typeof(T).
            foreach (var pair in item.GetType().StringablePublicProperties())
            {
                string key = pair.Key;
                if (pair.Value.IsDefined(typeof(DatabaseColumnAttribute)))
                {
                    var attr = pair.Value.GetCustomAttribute<DatabaseColumnAttribute>();
                    key = attr.Name.ToLower();
                }

                if (!DePopulators.TryGetValue(pair.Value.PropertyType, out var depopulator))
                    continue;

                var value = depopulator(item, pair.Value);

                // Missing nullable values and never-dates come back as string.Empty and, like any
                // text that IsEmpty accepts, produce no key.
                if (value.IsEmpty())
                    continue;

                // The indexer assignment means that a later property mapped to the same key
                // overwrites an earlier one.
                dict[key] = value;
            }

            return dict;
        }

        public T CreateInstance(Dictionary<string, string> data)
        {
            // Activator.CreateInstance needs a public parameterless constructor and throws
            // MissingMethodException without one. The null-forgiving operator only quiets the
            // compiler, since the created object is a T.
            T item = (Activator.CreateInstance(typeof(T)) as T)!;
            this.Populate(item, data);
            return item;
        }
    }
}
