namespace Project.Home
{
    /// <summary>
    /// One row in the word list: either an initial-letter label or a word.
    /// </summary>
    public class VocabularyNodeNodeData
    {
        public enum Status
        {
            /// <summary>
            /// Label row marking the start of a letter.
            /// </summary>
            lavel = 0,
            SayItOff,
            /// <summary>
            /// A word of the vocabulary book: its voice plays, it has no favourite.
            /// </summary>
            Normal,
        }

        public Status isStatus;
        public int isID;
        public string isJp;
        public string isEn;
        public string isEnSound;
        public bool isFavorite; // お気に入り
    }
}
