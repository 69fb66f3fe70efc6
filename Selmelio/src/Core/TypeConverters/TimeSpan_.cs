/*
 * Converter for TimeSpan that works through the tick count: the string is the ticks as digits, not
 * hh:mm:ss text. ToDateTime counts the ticks from DateTime's minimum value, so one hour becomes
 * 01:00 on that first day, and ToBool is always false.
 */
using System;

namespace Selmelio.Core.TypeConverters
{
    public class TimeSpan_ : TypeConverter<TimeSpan> // declared primitive
	{
        public override string ToString(TimeSpan v) => v.Ticks.ToString();
        public override int ToInteger(TimeSpan s) => DoubleExtensions.ToInteger(s.Ticks);
        public override double ToDouble(TimeSpan s) => DoubleExtensions.ToDouble(s.Ticks);
        public override long ToLong(TimeSpan s) => s.Ticks;
        public override decimal ToDecimal(TimeSpan s) => s.Ticks;
        public override float ToFloat(TimeSpan s) => (float)DoubleExtensions.ToDouble(s.Ticks);
        public override bool ToBool(TimeSpan v) => false;
        public override DateTime ToDateTime(TimeSpan v) => new DateTime(v.Ticks);
	}
}
