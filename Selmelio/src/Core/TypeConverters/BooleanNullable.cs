/*
 * Converter for bool?: ToString writes null as "False", and the numeric forms are 1 or 0 according
 * to Converters.ToBool. ToDateTime always returns DateTimeExtensions.Never.
 */
using System;

namespace Selmelio.Core.TypeConverters
{
    public class BooleanNullable : TypeConverter<bool?>
	{
        public override string ToString(bool? v) => v == null ? false.ToString() : v.ToString();
        public override int ToInteger(bool? s) => Converters.ToBool(s).ToInteger();
        public override double ToDouble(bool? s) => Converters.ToBool(s) ? 1 : 0;
        public override long ToLong(bool? s) => Converters.ToBool(s) ? 1 : 0;
        public override decimal ToDecimal(bool? s) => Converters.ToBool(s) ? 1 : 0;
        public override float ToFloat(bool? s) => Converters.ToBool(s) ? 1 : 0;
        public override bool ToBool(bool? v) => Converters.ToBool(v);
        public override DateTime ToDateTime(bool? v) => DateTimeExtensions.Never;
    }
}
