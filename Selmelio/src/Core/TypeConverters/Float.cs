/*
 * Two converters, for float and decimal, are built from plain casts. Integer results drop the
 * fraction toward zero, only a value exactly equal to 1 counts as true, and no number maps to a
 * date.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class Float : TypeConverter<float> {
		public override string ToString(float v) {
			return v.ToString();
		}

		public override int ToInteger(float s) {
			return (int)s;
		}

		public override double ToDouble(float s) {
			return s;
		}

		public override long ToLong(float s) {
			return (long)s;
		}

		public override decimal ToDecimal(float s) {
			// The cast to decimal throws OverflowException for NaN, for infinity, or for
			// magnitudes beyond decimal's range.
			return (decimal)s;
		}

		public override float ToFloat(float s) {
			return s;
		}

		public override bool ToBool(float v) {
			return v == 1;
		}

		public override DateTime ToDateTime(float v) {
			return DateTimeExtensions.Never;
		}
	}


	public class Decimal : TypeConverter<decimal> {
		public override string ToString(decimal v) {
			return v.ToString();
		}

		public override int ToInteger(decimal s) {
			// Casting a decimal to int throws OverflowException when the truncated value falls
			// outside int's range, as 3000000000 does.
			return (int)s;
		}

		public override double ToDouble(decimal s) {
			return (double)s;
		}

		public override long ToLong(decimal s) {
			return (long)s;
		}

		public override decimal ToDecimal(decimal s) {
			return s;
		}

		public override float ToFloat(decimal s) {
			return (float)s;
		}

		public override bool ToBool(decimal v) {
			return v == 1;
		}

		public override System.DateTime ToDateTime(decimal v) {
			return DateTimeExtensions.Never;
		}
	}
}
