/*
 * Two converters for DateTime and DateTime? pass the date through for ToDateTime and ToString, but
 * answer zero or false for every numeric and boolean conversion. The nullable one maps null to
 * null text and to DateTimeExtensions.Never.
 */
using System;


namespace Selmelio.Core.TypeConverters {
	public class DateTime_ : TypeConverter<DateTime> {
		
		public override string ToString(DateTime v) {
			// ToString() uses the current culture's default format, so the same date gives
			// different text on machines set to different cultures.
			return v.ToString();
		}

		public override int ToInteger(DateTime s) {
			return 0;
		}

		public override double ToDouble(DateTime s) {
			return 0;
		}

		public override long ToLong(DateTime s) {
			return 0;
		}

		public override decimal ToDecimal(DateTime s) {
			return 0;
		}

		public override float ToFloat(DateTime s) {
			return 0;
		}

		public override bool ToBool(DateTime v) {
			return false;
		}

		public override DateTime ToDateTime(DateTime v) {
			return v;
		}
	}

	public class DateTimeNullable_ : TypeConverter<DateTime?> {

		public override string ToString(DateTime? v) {
			return v == null ? null : v.ToString();
		}

		public override int ToInteger(DateTime? s) {
			return 0;
		}

		public override double ToDouble(DateTime? s) {
			return 0;
		}

		public override long ToLong(DateTime? s) {
			return 0;
		}

		public override decimal ToDecimal(DateTime? s) {
			return 0;
		}

		public override float ToFloat(DateTime? s) {
			return 0;
		}

		public override bool ToBool(DateTime? v) {
			return false;
		}

		public override DateTime ToDateTime(DateTime? v) {
			// A missing value becomes Never rather than default(DateTime).
			if (v == null) {
				return DateTimeExtensions.Never;
			}
			return (DateTime)v;
		}
	}
}
