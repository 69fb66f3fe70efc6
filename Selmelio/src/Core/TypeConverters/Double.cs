/*
 * Converts a double with plain C# casts, so conversions to int and long drop the fraction toward
 * zero; for example, 2.9 becomes 2 and -2.9 becomes -2.
 */
using System;
using Selmelio.Core;

namespace Selmelio.Core.TypeConverters {
	public class Double : TypeConverter<double> {

		public override string ToString(double v) {
			return v.ToString();
		}

		public override int ToInteger(double s) {
			return (int)s;
		}

		public override double ToDouble(double s) {
			return s;
		}

		public override long ToLong(double s) {
			return (long)s;
		}

		public override decimal ToDecimal(double s) {
			return (decimal)s;
		}

		public override float ToFloat(double s) {
			return (float)s;
		}

		/// <summary>
		/// Only exactly 1.0 counts as true, so 2.0 or 0.5 give false.
		/// </summary>
		public override bool ToBool(double v) {
			return v == 1;
		}

		public override DateTime ToDateTime(double v) {
			return DateTimeExtensions.Never;
		}

	}
}
