/*
 * Defines search relevance levels as integers from 14 down to -1, with ContainsExcludedWord alone
 * below zero and no member at 1.
 */
namespace Selmelio.Module.Search
{
	public enum Relevance
	{
		PrimaryExactMatch = 14,
		PrimaryCloseMatch = 13,
		PrimaryStartsWith = 12,
		PrimaryContainsAllWords = 11,
		ExactMatch = 10,
		CloseMatch = 9,
		StartsWith = 8,
		ContainsAllWords = 7,
		ContainsAllOrCloseWords = 6,
		ContainsCloseWords = 5,
		InCategory = 4,
		MatchInDescription = 3,
		ContainsSomeWords = 2,
		None = 0,
		ContainsExcludedWord = -1
	}
}
