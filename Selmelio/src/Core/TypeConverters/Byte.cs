/*
 * Returns fixed defaults for a byte array in every conversion: empty text, zero in each numeric
 * type, false, and DateTimeExtensions.Never.
 */
using System;

namespace Selmelio.Core.TypeConverters {
	public class Byte : TypeConverter<byte[]> {

		/// <summary>
		/// The array is never read, so null, empty and filled arrays all give the same result.
		/// </summary>
		public override string ToString(byte[] v) {
			return string.Empty;
		}

		public override int ToInteger(byte[] s) {
			return 0;
		}

		public override double ToDouble(byte[] s) {
			return 0;
		}

		public override long ToLong(byte[] s) {
			return 0;
		}

		public override decimal ToDecimal(byte[] s) {
			return 0;
		}

		public override float ToFloat(byte[] s) {
			return 0;
		}

		public override bool ToBool(byte[] v) {
			return false;
		}

		public override System.DateTime ToDateTime(byte[] v) {
			return DateTimeExtensions.Never;
		}
	}
}
