/*
 * Turns model property values into the strings written to the database and fills placeholders in
 * text from a Record. Booleans and enums become integer strings, and their null forms become an
 * empty string. Every other value goes through Converters.ToString, and any exception there also
 * yields an empty string.
 */
using Selmelio.Database;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace Selmelio.Core
{
    public static class DatabaseExtensions
    {
        public static string PopulatePlaceholders(this string data, Record dict)
        {
            // Every key of the record is substituted in turn, each value read as a string through
            // Get<string>.
            foreach (var key in dict.Data.Keys.ToArray())
            {
                var value = dict.Get<string>(key);
                data = data.PopulatePlaceholder(key, value);
            }

            return data;
        }

        private static readonly Type BoolNullable = typeof(bool?);
        private static readonly Type Bool = typeof(bool);

        public static string GetDatabaseValue(this PropertyInfo prop, object instance)
        {
            // A plain bool also goes through the nullable helper, since a boxed bool unboxes as
            // bool?; only bool? can produce the empty string.
            if (prop.PropertyType == BoolNullable || prop.PropertyType == Bool)
            {
                return instance.DatabaseValueForNullableBool(prop);
            }

            if (prop.PropertyType.IsEnum)
            {
                var x = (int)prop.GetValue(instance);
                return x.ToString();
            }

            // Checked after plain enums because IsEnum is false for a Nullable of an enum type.
            if (prop.PropertyType.IsNullableEnum())
            {
                return instance.DatabaseValueForNullableEnum(prop);
            }

            // Any conversion failure is swallowed here and returned as an empty string.
            try
            {
                return Converters.ToString(prop.GetValue(instance));
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string DatabaseValueForNullableBool(this object instance, PropertyInfo prop)
        {
            var x = (bool?)prop.GetValue(instance);
            if (x == null) return string.Empty;
            return x.ToInteger().ToString();
        }

        private static string DatabaseValueForNullableEnum(this object instance, PropertyInfo prop)
        {
            if (prop.GetValue(instance) == null) return string.Empty;

            return ((int)prop.GetValue(instance)).ToString();
        }
    }
}
