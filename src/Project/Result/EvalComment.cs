/*
 * Maps results to one of five fixed comment strings held in a lazily built list. GetCommnent
 * averages the ratings that lie in 1..5, rounding half up, and uses that average as the list
 * index. Entry 0 is used when no rating is valid or the average falls outside 1..4. The ORG
 * helpers either wrap GetCommnent or pick entry 1, 3 or 0 from a judgement flag or a
 * correct-answer count. GetText calls Initialize itself, so callers need no set-up call first.
 */
using System.Collections.Generic;

namespace Project.Result
{
    /// <summary>
    /// リザルトのコメント文。文は GeneralResultControllerSolvitra の評価の文と同じ: 評価 1〜4 がそれぞれの文、
    /// それ以外（評価なし）は「ナイストライ」
    /// </summary>
    public static class EvalComment
    {
        /// <summary>
        /// Return holder for GetCommnent; commentJp starts as an empty string and is overwritten
        /// with the chosen entry.
        /// </summary>
        public class CommentData
        {
            public string commentJp = "";
        }

        // 評価 0（評価なし）〜4 の文
        static List<string> s_comments;

        /// <summary>
        /// コメント表を作る（何度呼んでも同じ）
        /// </summary>
        public static void Initialize()
        {
            // Returns early once the list exists, so later calls keep the same list and never
            // rebuild it.
            if (s_comments != null)
            {
                return;
            }
            s_comments = new List<string>
            {
                "ナイストライ！\nどんどんチャレンジしていきましょう！",
                "バッチリですね！\n英会話、ぜひ楽しんでください！",
                "しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！",
                "その調子です！\nさらなるレベルアップを目指しましょう！",
                "練習あるのみです！\nぜひもう一度チャレンジしてみてください！",
            };
        }

        static string GetText(int eval)
        {
            Initialize();
            // Indices 1 to 4 pick their own entry; any other value, including 0, 5 and negatives,
            // falls back to entry 0.
            return s_comments[eval >= 1 && eval <= 4 ? eval : 0];
        }

        /// <summary>
        /// 発音・印象・流暢さ・会話の評価（1 が最高、1〜5 が評価あり）の平均（四捨五入）でコメントを選ぶ
        /// </summary>
        public static CommentData GetCommnent(int pronunciationEval, int impressionEval, int fluencyEval, int talkEval)
        {
            // A rating outside 1..5 adds nothing to either the sum or the count, so it does not
            // pull the average.
            int sum = 0, count = 0;
            foreach (int eval in new[] { pronunciationEval, impressionEval, fluencyEval, talkEval })
            {
                if (eval >= 1 && eval <= 5)
                {
                    sum += eval;
                    count++;
                }
            }
            var data = new CommentData();
            // (sum + count / 2) / count rounds the mean half up in integer arithmetic: ratings 1,
            // 2, 2 give (5 + 1) / 3 = 2, and ratings 1, 2 give (3 + 1) / 2 = 2. With no valid
            // rating the index is 0, and an average of 5 also ends at entry 0 through GetText.
            data.commentJp = GetText(count == 0 ? 0 : (sum + count / 2) / count);
            return data;
        }

        /// <summary>
        /// 組織版（会話系）
        /// </summary>
        public static string GetCommnentORG(int pronunciationEval, int impressionEval, int fluencyEval, int talkEval)
        {
            return GetCommnent(pronunciationEval, impressionEval, fluencyEval, talkEval).commentJp;
        }

        // 組織版のゲーム: judgement 0 が通常、それ以外は全問正解（レインボー表示）
        static string GetTextByJudgement(int judgement)
        {
            // Judgement 0 selects entry 3; every other value, negatives included, selects entry 1.
            return GetText(judgement == 0 ? 3 : 1);
        }

        public static string GetCommnentORG_SentenceScramble(int judgement)
        {
            return GetTextByJudgement(judgement);
        }

        /// <summary>
        /// 組織版 フォニックス（正解数。0 なら評価なし）
        /// </summary>
        public static string GetCommnentORG_PhonicsFestival(int correctNum)
        {
            // Any positive count selects entry 3; zero or a negative count selects entry 0.
            return GetText(correctNum > 0 ? 3 : 0);
        }

        public static string GetCommnentORG_LIGHTNING(int judgement)
        {
            return GetTextByJudgement(judgement);
        }

        public static string GetCommnentORG_LETSWRITE(int judgement)
        {
            return GetTextByJudgement(judgement);
        }

        public static string GetCommnentORG_AITALK(int judgement)
        {
            return GetTextByJudgement(judgement);
        }
    }
}
