/*
 * Names thirteen time units, numbered implicitly from 0 (Millisecond) to 12 (Age).
 */
namespace Selmelio.Core;

public enum TimeIntervals
{
	Millisecond,
	Tick,
	Second,
	Minute,
	Hour,
	Day,
	Week,
	Month,
	Year,
	Decade,
	Century,
	Millennium,
	Age
}
