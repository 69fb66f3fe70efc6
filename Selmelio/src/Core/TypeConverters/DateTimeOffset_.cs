/*
 * Converter for DateTimeOffset: double, long, decimal and float use the Ticks of its clock time,
 * ToInteger always returns 0 and ToBool false. ToDateTime drops the offset, and ToString uses the
 * default culture-sensitive format.
 */
using System;

namespace Selmelio.Core.TypeConverters
{
    public class DateTimeOffset_ : TypeConverter<DateTimeOffset> // declared primitive
	{
        public override string ToString(DateTimeOffset v) => v.ToString();
        public override int ToInteger(DateTimeOffset s) => 0;
        public override double ToDouble(DateTimeOffset s) => s.Ticks;
        public override long ToLong(DateTimeOffset s) => s.Ticks;
        public override decimal ToDecimal(DateTimeOffset s) => s.Ticks;
        public override float ToFloat(DateTimeOffset s) => s.Ticks;
        public override bool ToBool(DateTimeOffset v) => false;
        public override DateTime ToDateTime(DateTimeOffset v) => v.DateTime;
        public override DateTimeOffset ToDateTimeOffset(DateTimeOffset v) => v;
	}
}
