/*
 * Widens a short into each numeric type through Convert, which cannot overflow because every short
 * fits in each target type. No value maps to a date.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class Int16 : TypeConverter<short> {
		public override string ToString(short v) {
			return v.ToString();
		}

		public override int ToInteger(short s) {
			return Convert.ToInt32(s);
		}

		public override double ToDouble(short s) {
			return Convert.ToDouble(s);
		}

		public override long ToLong(short s) {
			return Convert.ToInt64(s);
		}

		public override decimal ToDecimal(short s) {
			return Convert.ToDecimal(s);
		}

		public override float ToFloat(short s) {
			return Convert.ToSingle(s);
		}

		public override bool ToBool(short v) {
			return v.Equals(1);
		}

		public override DateTime ToDateTime(short v) {
			return DateTimeExtensions.Never;
		}
	}
}
