/*
 * Parses text into numbers, booleans and dates, returning zero, false or DateTimeExtensions.Never
 * when the text is empty or does not parse. Parsing follows the current culture, so text such as
 * "1,5" can read differently on machines set to different cultures.
 */
using System;
using Selmelio.Core;

namespace Selmelio.Core.TypeConverters {
	public class String : TypeConverter<string> {
		public override string ToString(string v) {
			return (v == null) ? string.Empty : v;
		}

		public override int ToInteger(string s) {
			if (s.IsEmpty()) {
				return 0;
			}
			int i;
			// Text with a fraction or outside int's range fails here and gives 0; "2.5" and
			// "3000000000" both do.
			if (Int32.TryParse(s, out i)) {
				return i;
			} else {
				return 0;
			}
		}

		public override double ToDouble(string s) {
			if (s.IsEmpty()) {
				return 0;
			}
			double d;
			if (double.TryParse(s, out d)) {
				return d;
			} else {
				return 0;
			}

		}

		public override long ToLong(string s) {
			if (s.IsEmpty()) {
				return 0;
			}
			long l;
			if (Int64.TryParse(s, out l)) {
				return l;
			} else {
				return 0;
			}
		}

		public override decimal ToDecimal(string s) {
			if (s.IsEmpty()) {
				return 0;
			}
			decimal d;
			if (decimal.TryParse(s, out d)) {
				return d;
			} else {
				return 0;
			}
		}

		public override float ToFloat(string s) {
			if (s.IsEmpty()) {
				return 0;
			}
			Single d;
			if (Single.TryParse(s, out d)) {
				return d;
			} else {
				return 0;
			}
		}


		public override bool ToBool(string v) {
			if (v.IsEmpty()) {
				return false;
			}
			// Exact spellings are checked first. After lowering, "TRUE", "Yes" and "y" give true,
			// while "FALSE" or "2" give false.
			if (v == "0" || v == "false" || v == "False") {
				return false;
			}
			if (v == "1") {
				return true;
			}
			v = v.ToLower();
			return (v == "true" || v == "y" || v == "yes");
		}

		public override DateTime ToDateTime(string v) {
			if (v.IsEmpty()) {
				return DateTimeExtensions.Never;
			}
			// If the general parse throws, text with a T and a trailing Z goes to
			// FromUniversalDate. Other text containing a T is parsed again after DoReplace("T", "
			// ").
			try {
				return DateTime.Parse(v);
			} catch { }
			if (v.Contains("T") && v.EndsWith("Z")) {
				return DateTimeExtensions.FromUniversalDate(v);
			}
			if (v.Contains("T")) {
				v = v.DoReplace("T", " ");
				try {
					return DateTime.Parse(v);
				} catch { }
			}
			return DateTimeExtensions.Never;
		}

		public override DateTimeOffset ToDateTimeOffset(string v) {
			// There is no empty check here. Null or unparseable text is caught and gives Never as
			// a DateTimeOffset.
			try {
				return DateTimeOffset.Parse(v);
			} catch {
				return new DateTimeOffset(DateTimeExtensions.Never);
			}
		}
	}
}
