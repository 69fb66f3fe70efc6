/*
 * Converts dynamic values to a requested type by looking up a converter object registered for the
 * value's exact runtime type. The converter classes in a fixed list are each instantiated once
 * into a concurrent dictionary, keyed by the Type each instance reports. IsConverted finds the
 * converter and delegates to it, and To wraps IsConverted to return default on failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Selmelio.Core.TypeConverters
{
    public static class TypeConverters
    {
        public static TypeCode GetTypeCode(this Type type)
        {
            return Type.GetTypeCode(type);
        }

        public static double? ToDouble(this int? value)
        {
            if (value == null)
                return null;
            return Convert.ToDouble(value);
        }

        private static readonly Type[] ConverterTypes = new[]
        {
                typeof(Boolean),
                typeof(BooleanNullable),
                typeof(DateTime_),
                typeof(DateTimeNullable_),
                typeof(Decimal),
                typeof(Double),
                typeof(DoubleNullable),
                typeof(Float),
                typeof(Integer),
                typeof(IntegerNullable),
                typeof(Long),
                typeof(String),
                typeof(Int16),
                typeof(Byte),
                typeof(Null),
                typeof(StringBuilder_),
                typeof(TimeSpan_),
                typeof(DateTimeOffset_),
        };
        /// <summary>
        /// This initializer reads ConverterTypes, so it depends on that array being declared above
        /// it: static initializers run in textual order.
        /// </summary>
        private static ConcurrentDictionary<Type, iTypeConverter> Converters { get; } = ConvertersGetter();
        private static ConcurrentDictionary<Type, iTypeConverter> ConvertersGetter()
        {
            ConcurrentDictionary<Type, iTypeConverter> result = new ConcurrentDictionary<Type, iTypeConverter>();
            foreach (var type in ConverterTypes)
            {
                iTypeConverter instance = (iTypeConverter)Activator.CreateInstance(type);
                // If two converters report the same Type, the later one in the list replaces the
                // earlier.
                result[instance.Type] = instance;
            }
            return result;
        }
        static List<string> Messages = new List<string>();

        public static T To<T>(dynamic value)
        {
            T output;
            if (IsConverted<T>(value, out output))
            {
                return output;
            }
            // A failed conversion and a real default result, such as 0 for int, look the same to
            // the caller.
            return default(T);
        }
        public static bool IsConverted<T>(dynamic value, out T output)
        {
            if (ReferenceEquals(null, value))
            {
                // Null becomes an empty string so that GetType below can be called and the lookup
                // uses the string's type.
                value = string.Empty;
            }
            Type itemType = value.GetType();
            iTypeConverter converter;
            // The lookup matches the exact type only, so a subclass of a registered type finds no
            // converter.
            if (Converters.TryGetValue(itemType, out converter))
            {

                if (converter.To<T>(value, out output))
                    return true;
            }
            output = default(T);
            return false;
        }

        public static bool IsAvailableFor(Type type)
        {
            return Converters.ContainsKey(type);
        }


    }
}
