/*
 * Converts a bool into the other forms that TypeConverter<T> asks for, mapping false to 0 and true
 * to 1 in every numeric type and in text.
 */
namespace Selmelio.Core.TypeConverters {
	public class Boolean : TypeConverter<bool> {
		public override string ToString(bool v) {
			if (v == false) {
				return "0";
			}
			return "1";
		}

		public override int ToInteger(bool s) {
			return (s == false) ? 0 : 1;
		}

		public override double ToDouble(bool s) {
			return (s == false) ? 0 : 1;
		}

		public override long ToLong(bool s) {
			return (s == false) ? 0 : 1;
		}

		public override decimal ToDecimal(bool s) {
			return (s == false) ? 0 : 1;
		}

		public override float ToFloat(bool s) {
			return (s == false) ? 0 : 1;
		}

		public override bool ToBool(bool v) {
			return v;
		}

		/// <summary>
		/// A bool carries no date, so this always gives DateTimeExtensions.Never.
		/// </summary>
		public override System.DateTime ToDateTime(bool v) {
			return DateTimeExtensions.Never;
		}
	}
}
