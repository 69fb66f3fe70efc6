/*
 * Converts a long by implicit widening or by casts. In unchecked code the cast to int keeps only
 * the low 32 bits, so 4294967297 becomes 1. Only 1 counts as true.
 */
using System;
using Selmelio.Core;

namespace Selmelio.Core.TypeConverters {
	public class Long : TypeConverter<long> {

		public override string ToString(long v) {
			return v.ToString();
		}

		public override int ToInteger(long s) {
			return (int)s;
		}

		public override double ToDouble(long s) {
			return s;
		}

		public override long ToLong(long s) {
			return s;
		}

		public override decimal ToDecimal(long s) {
			return (decimal)s;
		}

		public override float ToFloat(long s) {
			return s;
		}

		public override bool ToBool(long v) {
			return v == 1;
		}

		public override DateTime ToDateTime(long v) {
			return DateTimeExtensions.Never;
		}
	}
}
