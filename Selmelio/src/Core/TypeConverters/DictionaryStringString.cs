/*
 * Returns fixed defaults for a string-to-string dictionary: empty text, zero for each number type,
 * false, and DateTimeExtensions.Never. Its entries are never looked at, so an empty, filled or
 * null dictionary converts the same way.
 */
using System.Collections.Generic;

namespace Selmelio.Core.TypeConverters {
	public class DictionaryStringString : TypeConverter<Dictionary<string, string>> {
		public override string ToString(Dictionary<string, string> v) {
			return string.Empty;
		}

		public override int ToInteger(Dictionary<string, string> s) {
			return 0;
		}

		public override double ToDouble(Dictionary<string, string> s) {
			return 0;
		}

		public override long ToLong(Dictionary<string, string> s) {
			return 0;
		}

		public override decimal ToDecimal(Dictionary<string, string> s) {
			return 0;
		}

		public override float ToFloat(Dictionary<string, string> s) {
			return 0;
		}

		public override bool ToBool(Dictionary<string, string> v) {
			return false;
		}

		public override System.DateTime ToDateTime(Dictionary<string, string> v) {
			return DateTimeExtensions.Never;
		}
	}
}
