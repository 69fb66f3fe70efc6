/*
 * Checks how Term ranks a search string against Phrases items, each with a primary list holding
 * "1" and a name, plus secondary text. The cases walk the Relevance levels from exact name match
 * down to none, then cover quoted phrases, excluded words, close matches, synonyms and the minimum
 * word length.
 */
using Selmelio.Module.Search;
using Xunit;

namespace Selmelio.Tests;

public class SearchTests
{
	static Phrases Item(string name, params string[] secondary) => new() { Primary = new[] { "1", name }, Secondary = secondary };

	[Fact]
	public void TermRanksNameMatchesAboveSecondaryMatches()
	{
		var term = new Term("Red Apple");
		var byName = Item("Red apple", "fruit");
		var bySecondary = Item("Pie", "made with red apple");
		Assert.Equal(Relevance.PrimaryExactMatch, term.GetRelevance(byName));
		Assert.Equal(Relevance.ContainsAllWords, term.GetRelevance(bySecondary));
		// A name match must outscore a secondary-text match even when both contain all the words.
		Assert.True(term.GetRelevanceScore(byName).CompareTo(term.GetRelevanceScore(bySecondary)) > 0);
		Assert.Equal(Relevance.PrimaryStartsWith, new Term("red").GetRelevance(Item("Red apples")));
		Assert.Equal(Relevance.PrimaryContainsAllWords, new Term("apple red").GetRelevance(Item("Red apple")));
		Assert.Equal(Relevance.ContainsSomeWords, new Term("green apple").GetRelevance(Item("Red apple")));
		Assert.Equal(Relevance.None, new Term("pear").GetRelevance(Item("Red apple")));
		// An exact word outscores a plural that merely contains it.
		Assert.True(new Term("apple").GetRelevanceScore(Item("apple")).CompareTo(new Term("apple").GetRelevanceScore(Item("apples"))) > 0);
	}

	[Fact]
	public void QuotedPhrasesAndExcludedWords()
	{
		var quoted = new Term("\"red apple\" pie");
		Assert.Equal(new[] { "red apple", "pie" }, quoted.Words.Select(w => w.Value));
		Assert.Equal(Relevance.PrimaryContainsAllWords, quoted.GetRelevance(Item("pie with red apple")));
		// Quoted words must appear together and in order; scattered, they count only as some
		// words.
		Assert.Equal(Relevance.ContainsSomeWords, quoted.GetRelevance(Item("red pie apple")));

		var excluding = new Term("apple -green");
		Assert.Equal(new[] { "green" }, excluding.ExcludedWords);
		Assert.Equal(Relevance.ContainsExcludedWord, excluding.GetRelevance(Item("Apple", "green fruit")));
		Assert.Equal(Relevance.PrimaryExactMatch, excluding.GetRelevance(Item("Apple", "red fruit")));
		// The comma after "green" doesn't stop it from being found as an excluded word.
		Assert.Equal(Relevance.ContainsExcludedWord, excluding.GetRelevance(Item("Apple", "green, crisp")));
		Assert.Equal(Relevance.PrimaryExactMatch, new Term("Apple, red").GetRelevance(Item("Apple, red")));
	}

	[Fact]
	public void CloseMatchesCountOnlyWhenClosenessIsOn()
	{
		// A misspelling counts only when the term has a leading tilde or the second constructor
		// argument is true.
		Assert.Equal(Relevance.None, new Term("appel").GetRelevance(Item("apple")));
		Assert.Equal(Relevance.PrimaryCloseMatch, new Term("~appel").GetRelevance(Item("apple")));
		Assert.Equal(Relevance.PrimaryCloseMatch, new Term("appel", true).GetRelevance(Item("apple")));
		Assert.Equal(Relevance.ContainsAllOrCloseWords, new Term("~red appel pie").GetRelevance(Item("red apple tart", "pie")));
		Assert.Equal(Relevance.ContainsCloseWords, new Term("~appel pear").GetRelevance(Item("apple")));
		Assert.False(Selmelio.Core.StringExtensions.IsCloseTo("apple", "orange"));
	}

	[Fact]
	public void SynonymsAndMinimumWordLength()
	{
		// SynonymsGetter is static, so the test swaps it in and restores it in finally, leaving
		// the original in place for other tests.
		var before = Term.SynonymsGetter;
		Term.SynonymsGetter = word => word == "automobile" ? new[] { "car" } : new string[0];
		try
		{
			Assert.Equal(Relevance.PrimaryContainsAllWords, new Term("automobile").GetRelevance(Item("red car")));
			// With this constructor form, the synonym must not produce a match.
			Assert.Equal(Relevance.None, new Term("automobile", 2, true, false, true).GetRelevance(Item("red car")));
		}
		finally
		{
			Term.SynonymsGetter = before;
		}
		// A single letter finds nothing inside a longer word, yet still matches an item that is
		// exactly that letter; two letters already match inside "apple".
		Assert.Equal(Relevance.None, new Term("p").GetRelevance(Item("apple")));
		Assert.Equal(Relevance.PrimaryExactMatch, new Term("p").GetRelevance(Item("p")));
		Assert.Equal(Relevance.PrimaryContainsAllWords, new Term("pp").GetRelevance(Item("apple")));
	}
}
