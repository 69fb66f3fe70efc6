/*
 * Formats and converts numeric values for display and arithmetic: money strings, zero-padded
 * digits, percentages, readable byte sizes, page counts and rounding to five cents. Every method
 * is a stateless extension. Several overloads fall back to a simpler form, such as
 * ToMoneyFormat(bool) calling ToMoneyFormat(). PennyRound adds the result of PennyRoundDelta,
 * which reads the last character of the two-decimal money string.
 */
namespace Selmelio.Core
{
	public static class DoubleExtensions
	{
		/// <summary>
		/// The value is cast to decimal before rounding, so formatting works on the rounded
		/// decimal. Math.Round on decimal rounds halves to even, and the cast throws
		/// OverflowException for NaN, infinity or magnitudes beyond decimal.
		/// </summary>
		public static string ToMoneyFormat( this double value )
		{
			return System.Math.Round((decimal)value, 2).ToString("F2");
		}
		public static string ToMoneyFormat( this double value, int digits)
		{
			return System.Math.Round((decimal)value, digits).ToString($"F{digits}");
		}
		public static string ToMoneyFormat( this double value, bool withCommas )
		{
			if(withCommas)
				return $"{System.Math.Round((decimal)value, 2):n}";
			return value.ToMoneyFormat();
		}
		public static string ToMoneyFormat( this double value, bool withCommas, int digits )
		{
			if(withCommas)
				return System.Math.Round((decimal)value, digits).ToString($"N{digits}");
			return value.ToMoneyFormat(digits);
		}
		public static string FormatDigits( this double fVar, int fDigits )
		{
			string sRet = string.Empty;
			int iStep = 1;
			// iStep starts at 10^(fDigits-1), and one zero is prepended for each power of ten the
			// value falls below. For 7 with fDigits 3, both 100 and 10 exceed 7, giving "007"; 45
			// stops at 10 and gives "045".
			for( int i = 0; i <= fDigits - 2; i++ )
				iStep = iStep * 10;
			while( iStep >= 10 )
			{
				if( fVar < iStep )
				{
					sRet = "0" + sRet;
					iStep = iStep / 10;
				}
				else
					iStep = 0;
			}
			sRet += fVar.ToString();
			return sRet;
		}
		public static bool ToBool( this double value )
		{
			if (value > 0)
				return true;
			return false;
		}

		public static bool ToBool( this long value )
		{
			if (value > 0)
				return true;
			return false;
		}
		public static string Quote( this double fValue )
		{
			return fValue.ToString();
		}
		public static string Quote( this long fValue )
		{
			return fValue.ToString();
		}
		public static int ToInteger( this double value )
		{
			// Convert.ToInt32 rounds to the nearest integer with halves to even (2.5 gives 2, 3.5
			// gives 4) and throws OverflowException outside the int range.
			return System.Convert.ToInt32(value);
		}
		public static int ToInteger( this long value )
		{
			return System.Convert.ToInt32(value);
		}
		public static double ToDouble( this long value)
		{
			return System.Convert.ToDouble(value);
		}
		public static double ToPercentageOf(this double value, double total)
		{
			// If either operand is zero the method returns 0 without dividing. Otherwise
			// Math.Round rounds halves to even, so 25 of 200 (12.5) gives 12.
			if (value == 0 || total == 0)
				return 0.00;
			return System.Math.Round((value / total) * 100);
		}
		public static double ToPercentageOf(this double value, double total, int decimals)
		{
			if (value == 0 || total == 0)
				return 0.00;
			return System.Math.Round((value / total) * 100, decimals);
		}
		public static double ToPercentageOf( this double value, int total )
		{
			return value.ToPercentageOf(IntExtensions.ToDouble(total));
		}
		public static string ToFriendlySize( this int size )
		{
			return ((double)size).ToFriendlySize();
		}
		public static string ToFriendlySize( this long size )
		{
			return size.To<double>().ToFriendlySize();
		}
		public static string ToFriendlySize( this double size )
		{
			string size2 = string.Empty;
			// Zero and negative sizes both yield "0 b". Gb keeps one decimal and mb and kb keep
			// none. The kb branch needs strictly more than 1024, so exactly 1024 prints as "1024
			// b".
			if( size > 0 )
				if( size >= System.Math.Pow( 1024, 3 ) )
					size2 = System.Math.Round( ( size / System.Math.Pow( 1024, 3 ) ), 1 ).ToString() + @" gb";
				else if( size >= System.Math.Pow( 1024, 2 ) )
					size2 = System.Math.Round( ( size / System.Math.Pow( 1024, 2 ) ), 0 ).ToString() + @" mb";
				else if( size > 1024 )
					size2 = System.Math.Round( ( size / 1024 ), 0 ).ToString() + @" kb";
				else
					size2 = size.ToString() + @" b";
			else
				size2 = @"0 b";
			return size2;
		}

		public static double OrDefault(this double val, double defaultValueIfEmpty)
		{
			// Zero is treated as empty and replaced by the default.
			return val == 0 ? defaultValueIfEmpty : val;
		}

		public static long OrDefault( this long val, long defaultValueIfEmpty )
		{
			return val == 0 ? defaultValueIfEmpty : val;
		}
		public static string AsFormatted( this double val)
		{
			return string.Format("{0:n0}", val);
		}

		public static bool IsBetween(this long val, long starts, long ends)
		{
			return val >= starts && val <=ends;
		}

		public static double ToPageCount(this double itemsCount, double perPage)
		{
			// Zero items still report one page; otherwise the result is the ceiling, so 45 items
			// at 20 per page gives 3.
			if (itemsCount == 0)
				return 1;
			return System.Math.Ceiling(itemsCount / perPage);
		}
		public static int ToPageCount( this int itemsCount, int perPage )
		{
			if (itemsCount == 0)
				return 1;
			return Converters.ToInteger(System.Math.Ceiling(Converters.ToDouble(itemsCount) / Converters.ToDouble(perPage)));
		}


		public static double PennyRoundDelta(this double amount)
		{
			// Each delta moves the last cent digit to 0 or 5. For example, 2.33 ends in "3", gets
			// +0.02 and becomes 2.35, while 2.36 gets -0.01 and becomes 2.35.
			return StringExtensions.Right(amount.ToMoneyFormat(), 1) switch
			{
				"1" or "6" => -0.01,
				"2" or "7" => -0.02,
				"3" or "8" => 0.02,
				"4" or "9" => 0.01,
				_ => 0,
			};
		}
		public static double PennyRound(this double amount)
		{
			return amount + amount.PennyRoundDelta();
		}
	}
}
