/*
 * Maps DBNull, the value that stands for a database null, to empty text, zero in each number type,
 * false, and DateTimeExtensions.Never.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class Null : TypeConverter<DBNull> {
		public override string ToString(DBNull v) {
			return string.Empty;
		}

		public override int ToInteger(DBNull s) {
			return 0;
		}

		public override double ToDouble(DBNull s) {
			return 0;
		}

		public override long ToLong(DBNull s) {
			return 0;
		}

		public override decimal ToDecimal(DBNull s) {
			return 0;
		}

		public override float ToFloat(DBNull s) {
			return 0;
		}

		public override bool ToBool(DBNull v) {
			return false;
		}

		public override System.DateTime ToDateTime(DBNull v) {
			return DateTimeExtensions.Never;
		}
	}
}
