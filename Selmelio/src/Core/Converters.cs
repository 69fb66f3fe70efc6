/*
 * Converts loosely typed values (dynamic, object, nullable) into numbers, booleans, strings,
 * dates, time spans and arrays. Most scalar conversions hand the value to
 * TypeConverters.TypeConverters.To<T>, while the array helpers choose a branch from the full name
 * of the value's runtime type. The generic To<T> chooses a branch from the full name of the target
 * type and routes to those helpers. IsNotEmpty looks up a table of per-type predicates, built
 * once, and applies the matching one to the value's ToString text. ToDictionary uses the same
 * string conversion to flatten an object's public properties.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;

namespace Selmelio.Core
{
    public static class Converters
    {
        /// <summary>
        /// Returned as the result text by IsNotEmptyOriginal when no branch matches.
        /// </summary>
        private const string     Empty = "";
        /// <summary>
        /// Numbers are tested as text, so only values whose ToString is exactly "0" count as empty;
        /// a decimal with scale, such as 0.00m, prints "0.00" and counts as not empty.
        /// </summary>
        private const string     Zero  = "0";

        private static readonly Type     String     = typeof(string);
        private static readonly Type     Integer    = typeof(int);
        private static readonly Type     Double     = typeof(double);
        private static readonly Type     Float      = typeof(float);
        private static readonly Type     Long       = typeof(long);
        private static readonly Type     Decimal    = typeof(decimal);
        private static readonly Type     Bool       = typeof(bool);
        private static readonly Type     DateTime   = typeof(System.DateTime);
        private static readonly Type     Single     = typeof(float);
        private static readonly Type     DBNull     = typeof(DBNull);
        private static readonly Type     Int16      = typeof(short);

        /// <summary>
        /// A null nullable gives false, the same as an explicit false.
        /// </summary>
        public static bool ToBool(this bool? v) => v.HasValue && v.Value;

        /// <summary>
        /// A null nullable gives 0.
        /// </summary>
        public static int ToInteger(this int? v)
        {
            if (v.HasValue)
            {
                return v.Value;
            }

            return 0;
        }

        public static bool IsString(dynamic value) => value.GetType() == typeof(string);
        public static int ToInteger(dynamic value) => TypeConverters.TypeConverters.To<int>(value);

        public static double ToDouble(int? value) => TypeConverters.TypeConverters.To<double>(value);
        public static double ToDouble(dynamic value) => TypeConverters.TypeConverters.To<double>(value);

        public static float  ToFloat(dynamic value)  => TypeConverters.TypeConverters.To<float>(value);
        public static long   ToLong(dynamic value)   => TypeConverters.TypeConverters.To<long>(value);
        
        public static bool IsBoolean(dynamic value) => value.GetType() == typeof(bool);

        public static bool ToBoolean(dynamic value) => TypeConverters.TypeConverters.To<bool>(value);

        /// <summary>
        /// An enum has no TypeConverter and is written as its number, as ToNullableString writes it.
        /// </summary>
        public static string ToString(dynamic value) => value is Enum ? ToNullableString(value) : TypeConverters.TypeConverters.To<string>(value);

        public static DateTime ToDateTime(dynamic value) => TypeConverters.TypeConverters.To<DateTime>(value);

        public static DateTimeOffset ToDateTimeOffset(dynamic value) => TypeConverters.TypeConverters.To<DateTimeOffset>(value);

        /// <summary>
        /// The string is split on ':' and the count of parts picks the fields, filled from the
        /// largest unit down; for example "2:15:00" gives three parts, read as 2 hours, 15 minutes
        /// and 0 seconds.
        /// </summary>
        public static TimeSpan ToTimeSpan(string value)
        {
            var items = value.Split(':').ToIntegerList();
            switch (items.Count)
            {
                case 0 : return new TimeSpan();
                case 1 : return new TimeSpan(0, 0, items[0]); // seconds
                case 2 : return new TimeSpan(0, items[0], items[1]); // minutes seconds
                case 3 : return new TimeSpan(items[0], items[1], items[2]); // hours minutes seconds
                case 4 : return new TimeSpan(items[0], items[1], items[2], items[3]); // days hours minutes seconds
            }

            // Five or more parts fall through to a zero TimeSpan, the same as no parts.
            return new TimeSpan();
        }

        /// <summary>
        /// Unlike ToString, a null value returns null here instead of going to TypeConverters.
        /// </summary>
        public static string ToNullableString(this object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value.GetType().IsEnum)
            {
                // Enums are written as their numeric value, not their name, whatever their
                // underlying type.
                return ((Enum)value).ToString("D");
            }

            // Non-enum values take the TypeConverters path through ToString.
            return ToString(value);
        }

        /// <summary>
        /// Keys are exact runtime types, and each predicate receives the value's ToString text, not
        /// the value itself.
        /// </summary>
        private static ConcurrentDictionary<Type, System.Func<string, bool>> IsNotEmptyHandlersGetter()
        {
            var handlers = new ConcurrentDictionary<Type, System.Func<string, bool>>();
            handlers.TryAdd(String,     value => !value.IsEmpty());
            handlers.TryAdd(Integer,    value => value != Zero);
            handlers.TryAdd(Double,     value => value != Zero);
            handlers.TryAdd(Float,      value => value != Zero);
            handlers.TryAdd(Long,       value => value != Zero);
            handlers.TryAdd(Decimal,    value => value != Zero);
            // Single and Float are both typeof(float), so this TryAdd finds the key already
            // present and adds nothing; the Float entry is the one used.
            handlers.TryAdd(Single,     value => value != Zero);
            handlers.TryAdd(Int16,      value => value != Zero);
            // Booleans and dates always count as present, so false and DateTime.MinValue are still
            // not empty.
            handlers.TryAdd(Bool,       value => true);
            handlers.TryAdd(DateTime,   value => true);
            // A DBNull value always counts as empty.
            handlers.TryAdd(DBNull,     value => false);

            return handlers;
        }

        /// <summary>
        /// Built once when the class initialises and only read afterwards, so concurrent callers
        /// share it.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, System.Func<string, bool>> IsNotEmptyHandlers = IsNotEmptyHandlersGetter(); 
        /// <summary>
        /// The lookup uses the exact runtime type, so a type missing from the table (uint, Guid, an
        /// enum) returns false with a null result. A null value throws on GetType.
        /// </summary>
        public static bool IsNotEmpty(object value, out string result)
        {
            if (IsNotEmptyHandlers.TryGetValue(value.GetType(), out var handler))
            {
                // The text is set before the predicate runs, so the caller still gets "0" for an
                // integer 0 even though the method returns false.
                result = value.ToString();
                return handler(result);
            }

            result = null;
            return false;
        }

        private static List<Type> Numerics = new() { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(short), typeof(ushort), 
                                                     typeof(double), typeof(decimal), typeof(float) };

        /// <summary>
        /// The same tests as IsNotEmpty written as an if-chain, with two differences: an unmatched
        /// type leaves result as "" rather than null, and short and DBNull have no branch, so both
        /// return false.
        /// </summary>
        public static bool IsNotEmptyOriginal(object value, out string result)
        {
            var type = value.GetType();
            result = Empty;

            if (type == String)
            {
                result = (string)value;
                return !result.IsEmpty();
            }
            else if (type == Integer || type == Double || type == Float || type == Long || type == Decimal || type == Single)
            {
                result = value.ToString();
                return result != Zero;
            }
            else if (type == Bool || type == DateTime)
            {
                result = value.ToString();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Only an array type qualifies; the answer then comes from whether its element type is
        /// marked serializable.
        /// </summary>
        public static bool IsSerializableArray(dynamic obj)
        {
            Type type = obj.GetType();
            if (!type.IsArray)
            {
                return false;
            }

            return type.GetElementType().IsSerializable;
        }
        /// <summary>
        /// Null gives false, and otherwise the answer comes from the runtime type's serializable
        /// flag.
        /// </summary>
        public static bool IsSerializable(this object obj)
        {
            if (obj == null)
            { 
                return false;
            }

            return obj.GetType().IsSerializable;
        }

        /// <summary>
        /// Every interface the runtime type implements, inherited ones included, is compared by
        /// full name, such as "System.IDisposable", using IsSameAs.
        /// </summary>
        public static bool HasInterface(object obj, string hasType)
        {
            if (obj == null)
            { 
                return false;
            }

            return obj.GetType().GetInterfaces().Any(i => i.FullName.IsSameAs(hasType));
        }


        /// <summary>
        /// Calculate a string representing a concatenated contact details
        /// Such as to be usable as a hash key to uniquely identify a contact
        /// </summary>
        public static string ContactHash(string firstname, string lastname, string phone, string address1, string city, string provinceCode, string countryCode) 
            => (firstname.Trim() + lastname.Trim() + phone.Trim() + address1.Trim() + city.Trim() + provinceCode.Trim() + countryCode.Trim()).ToLowerInvariant().ToMD5();

        /// <summary>
        /// A single int is wrapped and an int[] is returned as the same instance. Element arrays
        /// and comma-separated strings go through ToInteger one item at a time, so "1,2,3" gives
        /// [1, 2, 3].
        /// </summary>
        public static int[] ToIntegerArray(dynamic value)
        {
            switch (((Type)value.GetType()).FullName)
            {
                case "System.Int32"    : return new int[] { (int)value };
                case "System.Int32[]"  : return (int[])value;
                case "System.Double[]" : var doubles = new List<int>(); foreach (var o in (double[])value) doubles.Add(ToInteger(o)); return doubles.ToArray();
                case "System.Int64[]"  : var longs   = new List<int>(); foreach (var o in (long[])value)   longs.Add(ToInteger(o));   return longs.ToArray();
                case "System.String[]" : var strings = new List<int>(); foreach (var o in (string[])value) strings.Add(ToInteger(o)); return strings.ToArray();
                case "System.String"   : var comma   = new List<int>(); foreach (var o in ((string)value).Split(',')) comma.Add(ToInteger(o)); return comma.ToArray();
            }

            // Any other type, including a single long or double and any List<int>, gives an empty
            // array rather than an error.
            return new int[] { };
        }

        public static double[] ToDoubleArray(dynamic value)
        {
            switch (((Type)value.GetType()).FullName)
            {
                case "System.Double"   : return new double[] { (double)value };
                case "System.Double[]" : return (double[])value;
                case "System.Int32[]"  : var ints = new List<double>(); foreach (var o in (int[])value)     ints.Add(ToDouble(o));   return ints.ToArray();
                case "System.Int32"    :
                case "System.Int64"    : return new double[] { ToDouble(value) };
                case "System.Int64[]"  : var longs = new List<double>(); foreach (var o in (long[])value)  longs.Add(ToDouble(o));  return longs.ToArray();
                case "System.String[]" : var strings = new List<double>(); foreach (var o in (string[])value) strings.Add(ToDouble(o)); return strings.ToArray();
                case "System.String"   : var comma = new List<double>(); foreach (var o in ((string)value).Split(',')) comma.Add(ToDouble(o)); return comma.ToArray();
            }

            // Unlisted types give an empty array.
            return new double[] { };
        }

        /// <summary>
        /// Splitting on ',' does not trim, so "a, b" gives "a" and " b".
        /// </summary>
        public static string[] ToStringArray(dynamic value)
        {
            Type type = value.GetType();
            switch (type.FullName)
            {
                case "System.String[]" : return (string[])value;
                case "System.String"   : return ((string)value).Split(',');
            }

            // Any other collection, such as a list of strings, gives each item as a string.
            if (value is System.Collections.IEnumerable items)
                return items.Cast<object>().Select(i => ToString(i)).ToArray();

            // Only non-enumerable values reach this cast, because a string[] or any other
            // collection has already returned above.
            try
            {
                return (string[])value;
            }
            catch
            {
                // A failed cast is logged to the console, and the method then returns an empty
                // array instead of throwing.
                Console.WriteLine("Converters.ToStringArray(): No converter is configured for type: " + type.FullName);
            }

            return new string[] {};
        }

        /// <summary>
        /// Dispatches on the target type's full name. Array targets go to the array helpers, and
        /// scalar targets go to the matching To* helper.
        /// </summary>
        public static T To<T>(dynamic value)
        {
            // Null is replaced by an empty string, so To<string>(null) returns "" through the
            // exact-type check below.
            if(value == null)
                value = string.Empty;

            // When the runtime type already equals T, the value is returned unchanged with no
            // conversion.
            if(value.GetType() == typeof(T)) 
                return (T)value;

            // Target types not listed here go to the cast in the default branch.
            switch (typeof(T).FullName)
            {
                case "System.Int32[]"        : return (T)Converters.ToIntegerArray(value);
                case "System.Int32" : return (T)Converters.ToInteger(value);
                case "System.Int64"         :
                case "System.Long"  : return (T)Converters.ToLong(value);
                case "System.Double" : return (T)Converters.ToDouble(value);
                case "System.Single" : return (T)Converters.ToFloat(value);
                // Decimal has no helper of its own in this class and goes straight to
                // TypeConverters.
                case "System.Decimal" : return (T)TypeConverters.TypeConverters.To<decimal>(value);
                case "System.DateTime"      : return (T)Converters.ToDateTime(value);
                case "System.DateTimeOffset" : return (T)Converters.ToDateTimeOffset(value);
                case "System.Boolean"       : return (T)Converters.ToBoolean(value);
                case "System.String" : return (T)Converters.ToString(value);
                case "System.String[]"        : return (T)Converters.ToStringArray(value);

                // Here a dynamic cast is tried. If it throws, for example To<Guid>("x"), the
                // failure is logged and default(T) is returned, not an exception.
                default:
                    try
                    {
                        return (T)value;    // Invalid cast will use any custom conversion operator if present...
                    }
                    catch
                    {
                        System.Console.WriteLine("Converters.To(): No converter is configured for type: " + typeof(T).FullName);
                        return default(T);
                    }
            }            
        }

        private static readonly string INTEGER = typeof(int).FullName;
        private static readonly string LIST_INT = typeof(List<int>).FullName;

        /// <summary>
        /// Only properties whose type passes IsStringable are included. Each value goes through
        /// ToString, so enums are stored as their numbers, and each entry is keyed by the name that
        /// PublicProperties pairs with the property.
        /// </summary>
        public static Dictionary<string,string> ToDictionary(this object obj)
        {
            var dictionary = new Dictionary<string, string>();

            foreach(var each in obj.GetType().PublicProperties().Where(pair => pair.Value.PropertyType.IsStringable()))
            {
                dictionary.Set(each.Key, ToString(each.Value.GetValue(obj)));
            }

            return dictionary;
        }
    }
}
