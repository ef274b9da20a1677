/*
 * Holds sample sentences for speech synthesis testing in two parallel lists, where the same index
 * gives the Japanese and English versions of one sentence. Both lists are public and mutable, so
 * edits must keep their lengths equal.
 */
using System.Collections.Generic;

namespace Project.Common
{
    /// <summary>
    /// 音声合成テスト画面で読み上げる文（日本語と英語は同じ並び）
    /// </summary>
    public static class VoiceTextWorkData
    {
        public static List<string> JapaneseWordList = new List<string>
        {
            "こんにちは。",
            "はじめまして。",
            "ありがとう。",
            "また明日。",
        };

        public static List<string> EnglishWordList = new List<string>
        {
            "Hello.",
            "Nice to meet you.",
            "Thank you.",
            "See you tomorrow.",
        };
    }
}
