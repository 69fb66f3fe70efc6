/*
 * Grades how well one item's phrases match a search term. The constructor cleans the phrases once,
 * by stripping punctuation if the term asks for it, then trimming and lowercasing. It also joins
 * the term's words into Text. Get checks excluded words first. It then tries whole-phrase tests on
 * the primary phrases, then on all phrases, and finally counts single-word hits. GetScore pairs
 * that tier with a weighted sum that orders items within the same tier.
 */
namespace Selmelio.Module.Search
{
    using Selmelio.Core;
    using System;
    using System.Linq;

    /// <summary>
    /// Ranks an item's phrases for a term: exact, close, starts-with and all-words matches on the
    /// primary phrases outrank the same on all phrases; close matches count only when closeness is on.
    /// </summary>
    public class RelevanceGetter
    {
        public RelevanceGetter(Term term, Phrases itemPhrases)
        {
            Term = term;
            Primary = Clean(itemPhrases.Primary);
            // All starts with the primary phrases, so every test run on All also covers them.
            All = Primary.Concat(Clean(itemPhrases.Secondary)).ToArray();
            Text = term.Words.Select(w => w.Value).Join(" ");
        }

        private Term Term { get; }
        private string[] Primary { get; }
        private string[] All { get; }
        private string Text { get; }

        /// <summary>
        /// A null array counts as empty, and phrases for which IsEmpty holds are dropped before
        /// cleaning.
        /// </summary>
        private string[] Clean(string[] phrases) => (phrases ?? new string[0]).Where(p => !p.IsEmpty()).Select(p => (Term.StripPunctuation ? p.StripPunctuation() : p).Trim().ToLower()).ToArray();

        private static string[] WordsOf(string[] phrases) => phrases.SelectMany(p => p.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();

        public Relevance Get()
        {
            var words = WordsOf(All);
            // An excluded word in any phrase, primary or secondary, wins over every other check,
            // even when the term has no words.
            if (words.Any(w => Term.ExcludedWords.Any(e => e.IsSameAs(w))))
                return Relevance.ContainsExcludedWord;
            if (Term.Words.Length == 0)
                return Relevance.None;

            var primary = Get(Primary);
            if (primary != Relevance.None)
                return primary + (Relevance.PrimaryExactMatch - Relevance.ExactMatch);
            var all = Get(All);
            if (all != Relevance.None)
                return all;

            var found = Term.Words.Count(w => IsFound(w, All));
            var close = Term.IsClosenessEnabled ? Term.Words.Count(w => words.Any(w.IsCloseTo)) : 0;
            if (close > 0 && Term.Words.All(w => IsFound(w, All) || words.Any(w.IsCloseTo)))
                return Relevance.ContainsAllOrCloseWords;
            if (close > 0)
                return Relevance.ContainsCloseWords;
            return found > 0 ? Relevance.ContainsSomeWords : Relevance.None;
        }

        private Relevance Get(string[] phrases)
        {
            if (phrases.Any(p => p == Text))
                return Relevance.ExactMatch;
            if (Term.IsClosenessEnabled && phrases.Any(p => p.IsCloseTo(Text)))
                return Relevance.CloseMatch;
            // Prefix matching needs Text to be at least MinimumWordLength long, so a very short
            // term does not match every phrase it starts.
            if (Text.Length >= Term.MinimumWordLength && phrases.Any(p => p.StartsWith(Text)))
                return Relevance.StartsWith;
            if (Term.Words.All(w => IsFound(w, phrases)))
                return Relevance.ContainsAllWords;
            return Relevance.None;
        }

        private static bool IsFound(Term.Word word, string[] phrases) => word.GetRelevance(phrases) > Term.Word.WordRelevances.None;

        public RelevanceScore GetScore()
        {
            var primary = Primary.Concat(WordsOf(Primary)).ToArray();
            var all = All.Concat(WordsOf(All)).ToArray();
            // Each word is scored against whole phrases and split words. A word found in a primary
            // phrase counts in both sums, and the first sum is doubled.
            var score = Term.Words.Sum(w => 2 * (int)w.GetRelevance(primary) + (int)w.GetRelevance(all));
            return new RelevanceScore(Get(), score);
        }
    }
}
