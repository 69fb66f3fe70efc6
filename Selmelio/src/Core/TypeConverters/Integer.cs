/*
 * Passes an int through or widens it to long, double, float and decimal. A float keeps only about
 * seven significant digits, so 16777217 becomes 16777216. Only 1 counts as true.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class Integer : TypeConverter<int> {
		public override string ToString(int v) {
			return v.ToString();
		}

		public override int ToInteger(int s) {
			return s;
		}

		public override double ToDouble(int s) {
			return s;
		}

		public override long ToLong(int s) {
			return s;
		}

		public override decimal ToDecimal(int s) {
			return (decimal)s;
		}
		public override float ToFloat(int s) {
			return s;
		}

		public override bool ToBool(int v) {
			return (v == 1);
		}

		public override DateTime ToDateTime(int v) {
			return DateTimeExtensions.Never;
		}
	}
}
