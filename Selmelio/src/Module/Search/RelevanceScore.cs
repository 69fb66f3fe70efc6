namespace Selmelio.Module.Search
{
    using System;

    /// <summary>
    /// The relevance of an item with a score that orders items of the same relevance: the sum of
    /// each word's match in the primary phrases, counted twice, and in the secondary ones.
    /// </summary>
    public class RelevanceScore : IComparable<RelevanceScore>
    {
        public RelevanceScore(Relevance relevance, int score)
        {
            Relevance = relevance;
            Score = score;
        }

        public Relevance Relevance { get; }
        public int Score { get; }

        public int CompareTo(RelevanceScore other)
        {
            var byRelevance = Relevance.CompareTo(other.Relevance);
            return byRelevance != 0 ? byRelevance : Score.CompareTo(other.Score);
        }
    }
}
