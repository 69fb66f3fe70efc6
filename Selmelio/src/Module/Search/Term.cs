/*
 * Turns search text into lower-cased words to match and words to exclude, then scores items
 * against them. The full constructor can strip punctuation and apply the static Modifier. It turns
 * on close matching for a tilde, keeps quoted phrases as single words and sends dash-prefixed
 * words to ExcludedWords. Each Word scores itself against an item's phrases and falls back to the
 * static SynonymsGetter, while whole-term scoring goes through RelevanceGetter.
 */
namespace Selmelio.Module.Search
{
    using Selmelio.Core;
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class Term
    {
        public Term(string term, bool enableCloseMatches) : this(term)
        {
            // A tilde in the text keeps close matching on.
            IsClosenessEnabled |= enableCloseMatches;
        }

        /// <summary>
        /// Defaults to a minimum word length of 2, with punctuation stripping, synonyms and the
        /// modifier all on.
        /// </summary>
        public Term(string term) : this(term, 2)
        {

        }

        public Term(string term, int minimumWordLength) : this(term, minimumWordLength, true, true, true)
        {

        }

        public bool UseSynonyms { get; }
        public bool StripPunctuation { get; }
        public int MinimumWordLength { get; } = 2;

        public Term(string term, int minimumWordLength, bool stripPunctuation, bool useSynonyms, bool allowModifier)
        {
            UseSynonyms = useSynonyms;
            StripPunctuation = stripPunctuation;
            MinimumWordLength = minimumWordLength;
            if (StripPunctuation)
                term = term.StripPunctuation().Strip(",").Strip(".").Strip(":");
            if (allowModifier)
                Value = Modifier(term.Trim().ToLower());
            else
                Value = term.Trim().ToLower();
            // A tilde anywhere in the text turns closeness on, and every tilde is removed, so
            // "car~" searches for "car".
            if (Value.Contains("~"))
            {
                IsClosenessEnabled = true;
                Value = Value.Strip("~");
            }
            string[] all;
            // Example with stripping off: red "big car" -blue gives all = big car, red, -blue.
            // Words then holds big car at index 0 and red at index 1, and -blue feeds
            // ExcludedWords.
            if (Value.Contains("\""))
                all = GetWordsFrom(Value);
            else
                all = Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Words = WordsGetter(all);
            ExcludedWords = all.Where(w => w.StartsWith("-")).Select(w => w.StripStarting("-")).ToArray();
        }

        /// <summary>
        /// Takes words that are already split, without parsing them. Synonyms stay off and the
        /// minimum word length keeps its initializer of 2. A dash-prefixed entry stays in Value but
        /// is dropped from Words.
        /// </summary>
        public Term(string[] words, string[] excludedWords)
        {
            Value = words.Join(" ");
            Words = WordsGetter(words);
            ExcludedWords = excludedWords;
        }

        private Word[] WordsGetter(string[] all)
        {
            // Indexes count only the kept words, so excluded entries leave no gaps.
            int i = 0;
            var list = new System.Collections.Generic.List<Word>();
            foreach (var word in all.Where(w => !w.StartsWith("-")))
            {
                list.Add(new Word(i, word, MinimumWordLength, UseSynonyms));
                i++;
            }
            return list.ToArray();
        }

        internal bool IsClosenessEnabled { get; set; }
        public string Value { get; }

        /// <summary>
        /// Shared by every Term. The default finds no synonyms, so synonym lookup does nothing
        /// until this is replaced.
        /// </summary>
        public static Func<string, string[]> SynonymsGetter { get; set; } = (word) =>
        {
            return new string[0];
        };

        public Word[] Words { get; }
        public string[] ExcludedWords { get; }

        private static string[] GetWordsFrom(string value)
        {
            // The lazy match pairs quotes from left to right. An unpaired quote stays in the text
            // and ends up inside a split word.
            var matches = Regex.Matches(value, "\"(.*?)\"");
            var exactMatches = new string[matches.Count];
            for (int i = 0; i < exactMatches.Length; i++)
            {
                exactMatches[i] = matches[i].Groups[1].Value;
                value = value.Strip("\"" + matches[i].Groups[1].Value + "\"");
            }
            var all = exactMatches.ToList();
            all.AddRange(value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return all.ToArray();
        }

        /// <summary>
        /// Applied only when allowModifier is true, and the default returns the text unchanged.
        /// </summary>
        public static Func<string, string> Modifier { get; set; } = (v) => { return v; };

        public Relevance GetRelevance(Phrases itemPhrases)
        {
            var getter = new RelevanceGetter(this, itemPhrases);
            return getter.Get();
        }

        public RelevanceScore GetRelevanceScore(Phrases itemPhrases)
        {
            var getter = new RelevanceGetter(this, itemPhrases);
            return getter.GetScore();
        }

        public class Word
        {
            private string[] _Synonyms;

            private int MinimumWordLength { get; }
            private bool UseSynonyms { get; }

            public Word(int index, string word, int minimumWordLength, bool useSynonyms)
            {
                this.Index = index;
                this.Value = word;
                this.MinimumWordLength = minimumWordLength;
                this.UseSynonyms = useSynonyms;
            }

            private int Index { get; }
            public string Value { get; }

            internal bool GetSynonyms(out string[] synonyms)
            {
                if (!UseSynonyms)
                {
                    synonyms = new string[0];
                    return false;
                }
                // The first lookup is cached on the Word, even when it is empty, so later calls
                // reuse it.
                if (this._Synonyms == null)
                    synonyms = _Synonyms = SynonymsGetter(Value);
                else synonyms = _Synonyms;
                return synonyms.Length > 0;
            }

            public WordRelevances GetRelevance(string[] itemPhrases)
            {
                // Synonyms are tried only when the word's own text finds nothing. The best synonym
                // score wins because the enum values rise from None to Exact. First cannot fail,
                // because GetSynonyms returns true only for a non-empty list.
                var rel = GetRelevance(Value, itemPhrases);
                if (rel > WordRelevances.None) return rel;

                if (GetSynonyms(out string[] synonyms))
                    return synonyms.Select(s => GetRelevance(s, itemPhrases)).OrderByDescending(rel => rel).First();

                return WordRelevances.None;
            }

            private WordRelevances GetRelevance(string value, string[] itemPhrases)
            {
                if (itemPhrases.Any(w => w.IsSameAs(value)))
                    return WordRelevances.Exact;

                // Substring matching needs the value to reach MinimumWordLength. With the default
                // of 2, "a" can only match exactly, while "ca" counts as Contains inside "Cart"
                // regardless of case.
                if (value.Length >= MinimumWordLength)
                    if (itemPhrases.Any(w => w.Contains(value, StringComparison.InvariantCultureIgnoreCase)))
                        return WordRelevances.Contains;

                return WordRelevances.None;
            }

            public bool IsCloseTo(string word)
            {
                return this.Value.IsCloseTo(word);
            }

            public enum WordRelevances
            {
                None = 0,
                Contains = 2,
                Exact = 3,
            }
        }
    }
}
