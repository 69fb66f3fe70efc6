/*
 * Base for converters from one source type T to a fixed set of primitive targets; subclasses
 * supply each per-target conversion, and To<TOut> picks one at runtime from the requested type.
 */
using System;

namespace Selmelio.Core.TypeConverters
{
    public abstract class TypeConverter<T> : iTypeConverter
    {
        public abstract string ToString(T v);

        public abstract int ToInteger(T v);
        public abstract double ToDouble(T v);
        public abstract long ToLong(T v);
        public abstract bool ToBool(T v);
        public abstract decimal ToDecimal(T v);
        public abstract float ToFloat(T v);
        public abstract DateTime ToDateTime(T v);
        /// <summary>
        /// The default goes through ToDateTime and the implicit DateTime-to-DateTimeOffset
        /// conversion, which uses the local offset unless the DateTime kind is UTC.
        /// </summary>
        public virtual DateTimeOffset ToDateTimeOffset(T v) { return ToDateTime(v); }

        public Type Type { get; } = typeof(T);

        public TypeConverter()
        {
        }

        public bool To<TOut>(dynamic value, out TOut output)
        {
            // Type here binds to the static System.Type.GetTypeCode despite the Type property of
            // the same name. Because value is dynamic, each call returns dynamic and is converted
            // to TOut at runtime.
            switch (Type.GetTypeCode(typeof(TOut)))
            {
                case TypeCode.String:
                    output = ToString(value);
                    return true;
                case TypeCode.Int32:
                    output = ToInteger(value);
                    return true;
                case TypeCode.Double:
                    output = ToDouble(value);
                    return true;
                case TypeCode.Int64:
                    output = ToLong(value);
                    return true;
                case TypeCode.Boolean:
                    output = ToBool(value);
                    return true;
                case TypeCode.Decimal:
                    output = ToDecimal(value);
                    return true;
                case TypeCode.DateTime:
                    output = ToDateTime(value);
                    return true;
                default:
                    // float (TypeCode.Single) has no case above, and DateTimeOffset reports
                    // TypeCode.Object, so both are matched by exact type here.
                    if (typeof(TOut) == typeof(float))
                    {
                        output = ToFloat(value);
                        return true;
                    }
                    else if (typeof(TOut) == typeof(DateTimeOffset))
                    {
                        output = ToDateTimeOffset(value);
                        return true;
                    }
                    else
                    {
                        // Unsupported targets log the converter, source and target types plus a
                        // stack trace, then report failure with default output.
                        Console.WriteLine(GetType().FullName + ": Could not convert: " + value.GetType().FullName + " to " + typeof(TOut).FullName + ", StackTrace: " + new System.Diagnostics.StackTrace().ToString());
                        output = default;
                        return false;
                    }
            }
        }
    }
}
