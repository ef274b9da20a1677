/// <summary>
/// aString1とaString2のJaro-Winkler距離を返す。
/// 0～1の値をとり、値が大きいほど似ている。
/// その他は係数0.1、最大修正文字数は4で固定。
/// </summary>
namespace Project.Common
{
    using System;

    public static class JaroWinklerDistance
    {
        /// <summary>
        /// 類似度。
        /// </summary>
        private static readonly double mWeightThreshold = 0.7;

        /// <summary>
        /// 最大修正文字数。
        /// </summary>
        private static readonly int mNumChars = 4;

        public static double distance(string aString1, string aString2)
        {
            // Distance is the complement of proximity, so identical strings give 0.
            return 1.0 - proximity(aString1, aString2);
        }

        public static double proximity(String aString1, String aString2)
        {
            var lLen1 = aString1.Length;
            var lLen2 = aString2.Length;
            if (lLen1 == 0)
            {
                // Two empty strings count as identical. A null argument throws at the Length reads
                // above.
                return lLen2 == 0 ? 1.0d : 0.0d;
            }

            // Characters match only inside this window. For lengths 8 and 6 it is 8/2-1 = 3, so
            // position i checks positions i-3 through i+3 of the second string.
            var lSearchRange = Math.Max(0, Math.Max(lLen1, lLen2) / 2 - 1);
            var lMatched1 = new bool[lLen1];
            var lMatched2 = new bool[lLen2];

            var lNumCommon = 0;
            for (var i = 0; i < lLen1; ++i)
            {
                var lStart = Math.Max(0, i - lSearchRange);
                var lEnd = Math.Min(i + lSearchRange + 1, lLen2);
                for (var j = lStart; j < lEnd; ++j)
                {
                    // Each character of the second string can match only once, and the first free
                    // one in the window is taken.
                    if (lMatched2[j]) continue;
                    if (aString1[i] != aString2[j]) continue;
                    lMatched1[i] = true;
                    lMatched2[j] = true;
                    ++lNumCommon;
                    break;
                }
            }
            // An empty second string also ends here, because its search window is empty.
            if (lNumCommon == 0) return 0.0d;

            var lNumHalfTransposed = 0;
            {
                var i = 0;
                for (var j = 0; j < lLen1; ++j)
                {
                    if (!lMatched1[j]) continue;
                    while (!lMatched2[i]) ++i;
                    // The matched characters of both strings are walked in order, and each
                    // position where they differ counts as half a transposition.
                    if (aString1[j] != aString2[i]) ++lNumHalfTransposed;
                    ++i;
                }
            }
            var lNumTransposed = lNumHalfTransposed / 2;

            // http://alias-i.com/lingpipe/docs/api/com/aliasi/spell/JaroWinklerDistance.html
            var lNumCommonD = (double)lNumCommon;
            // For MARTHA and MARHTA there are 6 matches and 2 half-transpositions, which make 1
            // transposition, so the weight is (1 + 1 + 5/6) / 3 ≈ 0.944.
            var lWeight = lNumCommonD / lLen1
                          + lNumCommonD / lLen2
                          + (lNumCommon - lNumTransposed) / lNumCommonD;
            lWeight /= 3.0;
            // Weights of 0.7 or less get no prefix boost.
            if (lWeight <= mWeightThreshold) return lWeight;

            var lMax = Math.Min(mNumChars, Math.Min(aString1.Length, aString2.Length));
            int lPos;
            for (lPos = 0; lPos < lMax; ++lPos)
            {
                if (aString1[lPos] != aString2[lPos])
                {
                    break;
                }
            }
            if (lPos == 0) return lWeight;

            // In the example the shared prefix MAR gives lPos 3, so the result is 0.944 + 0.3 ×
            // 0.056 ≈ 0.961. The prefix counts at most 4 characters, so the result never exceeds
            // 1.
            return lWeight + 0.1 * lPos * (1.0 - lWeight);
        }
    }
}
