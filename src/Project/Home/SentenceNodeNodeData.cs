/*
 * Holds one sentence row: its ID, English and Japanese text, audio file name, favourite flag and
 * display state.
 */
using UnityEngine;

namespace Project.Home
{
    public class SentenceNodeNodeData
    {
        public enum Status
        {
            lavel = 0,
            NormalOff,
            NormalOn,
            SayItOff,
            SayItOn,
        }

        public Status isStatus;
        public int isID;
        public string isJp;
        public string isEn;
        public bool isFavorite; // お気に入り
        public string fileName;
    }
}
