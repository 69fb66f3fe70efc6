/*
 * Parses a StringBuilder's current text the same way as the String converter, with the same zero,
 * false and Never fallbacks, but recognises fewer boolean spellings.
 */
using System;
using Selmelio.Core;
using System.Text;

namespace Selmelio.Core.TypeConverters {
	public class StringBuilder_ : TypeConverter<StringBuilder> {
		public override string ToString(StringBuilder v) {
			return (v == null) ? string.Empty : v.ToString();
		}

		public override int ToInteger(StringBuilder s) {
			if (s.IsEmpty()) {
				return 0;
			}
			int i;
			if (Int32.TryParse(s.ToString(), out i)) {
				return i;
			} else {
				return 0;
			}
		}

		public override double ToDouble(StringBuilder s) {
			if (s.IsEmpty()) {
				return 0;
			}
			double d;
			if (double.TryParse(s.ToString(), out d)) {
				return d;
			} else {
				return 0;
			}

		}

		public override long ToLong(StringBuilder s) {
			if (s.IsEmpty()) {
				return 0;
			}
			long l;
			if (Int64.TryParse(s.ToString(), out l)) {
				return l;
			} else {
				return 0;
			}
		}

		public override decimal ToDecimal(StringBuilder s) {
			if (s.IsEmpty()) {
				return 0;
			}
			decimal d;
			if (decimal.TryParse(s.ToString(), out d)) {
				return d;
			} else {
				return 0;
			}
		}

		public override float ToFloat(StringBuilder s) {
			if (s.IsEmpty()) {
				return 0;
			}
			Single d;
			if (Single.TryParse(s.ToString(), out d)) {
				return d;
			} else {
				return 0;
			}
		}


		public override bool ToBool(StringBuilder val) {
			if (val.IsEmpty()) {
				return false;
			}
			// Only "1", "0" and the words true and false as matched by IsSameAs are recognised.
			// "yes", "y" and any other text give false.
			string str = val.ToString();
			if (str == "1") {
				return true;
			}
			if (str == "0") {
				return false;
			}
			if (str.IsSameAs("true")) {
				return true;
			}
			if (str.IsSameAs("false")) {
				return false;
			}
			// Unrecognised text falls through to false, the same answer as "0".
			return false;
		}

		public override DateTime ToDateTime(StringBuilder val) {
			if (val.IsEmpty()) {
				return DateTimeExtensions.Never;
			}
			string str = val.ToString();
			// Uses the same fallback order as the String converter: a general parse, then
			// FromUniversalDate for text with a T and a trailing Z, then a retry after
			// DoReplace("T", " ").
			try {
				return DateTime.Parse(str);
			} catch { }
			if (str.Contains("T") && str.EndsWith("Z")) {
				return DateTimeExtensions.FromUniversalDate(str);
			}
			if (str.Contains("T")) {
				str = str.DoReplace("T", " ");
				try {
					return DateTime.Parse(str);
				} catch { }
			}

			return DateTimeExtensions.Never;
		}
	}
}
