/*
 * Treats a null double? as zero, false, null text or Never, and otherwise casts the unwrapped
 * value.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class DoubleNullable : TypeConverter<double?> {
		public override string ToString(double? v) {
			return v == null ? null : v.ToString();
		}

		public override int ToInteger(double? s) {
			return (s == null) ? 0 : (int)(double)s;
		}

		public override double ToDouble(double? s) {
			return (s == null) ? 0.0 : (double)s;
		}

		public override long ToLong(double? s) {
			return (s == null) ? 0 : (long)(double)s;
		}

		public override decimal ToDecimal(double? s) {
			return (s == null) ? 0 : (decimal)(double)s;
		}

		public override float ToFloat(double? s) {
			return (s == null) ? 0f : (float)(double)s;
		}

		public override bool ToBool(double? v) {
			return v == null ? false : (v == 1);
		}

		/// <summary>
		/// A present value is truncated and read as a count of DateTime ticks, so 1.5 gives one
		/// tick past DateTime.MinValue, and a negative value makes the constructor throw.
		/// </summary>
		public override DateTime ToDateTime(double? v) {
			return (v == null) ? DateTimeExtensions.Never : new DateTime((long)(double)v);
		}

	}
}
