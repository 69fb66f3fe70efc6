/*
 * Treats a null int? as zero, false or Never, and otherwise unwraps it before converting. The text
 * comes from Nullable's ToString, which gives an empty string for null.
 */
using System;


namespace Selmelio.Core.TypeConverters {
	public class IntegerNullable : TypeConverter<int?> {
		public override string ToString(int? v) {
			return v.ToString();
		}

		public override int ToInteger(int? s) {
			return (s == null) ? 0 : (int)s;
		}

		public override double ToDouble(int? s) {
			return (s == null) ? 0 : (double)s;
		}

		public override long ToLong(int? s) {
			return (s == null) ? 0 : (long)s;
		}

		public override decimal ToDecimal(int? s) {
			return (s == null) ? 0 : (decimal)s;
		}

		public override float ToFloat(int? s) {
			return (s == null) ? 0 : (int)s;
		}

		public override bool ToBool(int? v) {
			return v == null ? false : (v == 1);
		}

		public override DateTime ToDateTime(int? v) {
			// A present value is taken as a tick count, so 0 gives DateTime.MinValue and a
			// negative value makes the constructor throw.
			return (v == null) ? DateTimeExtensions.Never : new DateTime((long)v);
		}
	}
}
