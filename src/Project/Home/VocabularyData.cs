namespace Project.Home
{
    /// <summary>
    /// Initial-letter buckets of the word book and the mapping from a word to its bucket.
    /// </summary>
    public class VocabularyData
    {
        /// <summary>
        /// A..Z are 0..25; Non (26) means no letter bucket, so the book builds 27 buckets.
        /// </summary>
        public enum AlphabetData
        {
            A = 0, B, C, D, E, F, G, H, I, J, K, L, M,
            N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
            Non,
        }

        //頭文字で返す
        public static AlphabetData GetInitials(string word)
        {
            if (string.IsNullOrWhiteSpace(word))
            {
                return AlphabetData.Non;
            }
            char c = char.ToUpperInvariant(word.TrimStart()[0]);
            if (c < 'A' || c > 'Z')
            {
                return AlphabetData.Non;
            }
            return (AlphabetData)(c - 'A');
        }
    }
}
