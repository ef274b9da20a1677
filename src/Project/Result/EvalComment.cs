using System.Collections.Generic;

namespace Project.Result
{
    /// <summary>
    /// リザルトのコメント文。評価は 1 (S) が一番良く 5 (D) まで、6 以上は評価なし
    /// </summary>
    public static class EvalComment
    {
        public class CommentData
        {
            public string commentJp = "";
        }

        // 総合ランク (1〜5) ごとの本文
        static Dictionary<int, string> s_rankComments;
        // 一番低い項目への一言: 0 発音 / 1 印象 / 2 流暢さ / 3 会話
        static string[] s_adviceComments;

        /// <summary>
        /// コメント表を作る（何度呼んでも同じ）
        /// </summary>
        public static void Initialize()
        {
            if (s_rankComments != null)
            {
                return;
            }
            s_rankComments = new Dictionary<int, string>
            {
                { 1, "すばらしい！完璧な英語でした。" },
                { 2, "とても上手に話せました。" },
                { 3, "よくできました。この調子で続けましょう。" },
                { 4, "もう少しです。お手本をよく聞いてみましょう。" },
                { 5, "くり返し練習してみましょう。" },
            };
            s_adviceComments = new[]
            {
                "発音をお手本に近づけてみましょう。",
                "もっと気持ちをこめて話してみましょう。",
                "止まらずに、なめらかに話してみましょう。",
                "場面に合った答えを選んでみましょう。",
            };
        }

        /// <summary>
        /// 発音・印象・流暢さ・会話の評価からコメントを選ぶ
        /// </summary>
        public static CommentData GetCommnent(int pronunciationEval, int impressionEval, int fluencyEval, int talkEval)
        {
            Initialize();
            var data = new CommentData();
            int[] evals = { pronunciationEval, impressionEval, fluencyEval, talkEval };
            int sum = 0, count = 0, worst = -1;
            for (int i = 0; i < evals.Length; i++)
            {
                if (evals[i] < 1 || evals[i] > 5)
                {
                    continue;
                }
                sum += evals[i];
                count++;
                if (worst < 0 || evals[i] > evals[worst])
                {
                    worst = i;
                }
            }
            if (count == 0)
            {
                data.commentJp = "お疲れ様でした。";
                return data;
            }
            int rank = (sum + count / 2) / count;
            data.commentJp = s_rankComments[rank];
            // 全部がSでなければ一番低い項目の一言を添える
            if (evals[worst] > 1)
            {
                data.commentJp += "\n" + s_adviceComments[worst];
            }
            return data;
        }

        /// <summary>
        /// 組織版（会話系）
        /// </summary>
        public static string GetCommnentORG(int pronunciationEval, int impressionEval, int fluencyEval, int talkEval)
        {
            return GetCommnent(pronunciationEval, impressionEval, fluencyEval, talkEval).commentJp;
        }

        /// <summary>
        /// 組織版 並べ替え（judgement 0 が通常、それ以外は全問正解）
        /// </summary>
        public static string GetCommnentORG_SentenceScramble(int judgement)
        {
            return judgement == 0 ? "文の順番を考えながら、もう一度並べてみましょう。" : "すばらしい！すべての文を正しく並べられました。";
        }

        /// <summary>
        /// 組織版 フォニックス（正解数）
        /// </summary>
        public static string GetCommnentORG_PhonicsFestival(int correctNum)
        {
            if (correctNum <= 0)
            {
                return "音をよく聞いて、もう一度ちょうせんしよう。";
            }
            return correctNum + "問正解！この調子で音と文字をつなげていこう。";
        }

        /// <summary>
        /// 組織版 瞬間タッチ
        /// </summary>
        public static string GetCommnentORG_LIGHTNING(int judgement)
        {
            return judgement == 0 ? "すばやく正しい答えを選べるように練習しましょう。" : "すばらしい！すばやく正確に答えられました。";
        }

        /// <summary>
        /// 組織版 書き取り
        /// </summary>
        public static string GetCommnentORG_LETSWRITE(int judgement)
        {
            return judgement == 0 ? "お手本をよく見て、ていねいに書いてみましょう。" : "すばらしい！とてもきれいに書けました。";
        }

        /// <summary>
        /// 組織版 AI会話
        /// </summary>
        public static string GetCommnentORG_AITALK(int judgement)
        {
            return judgement == 0 ? "いろいろな言い方で会話を続けてみましょう。" : "すばらしい！会話をしっかり続けられました。";
        }
    }
}
