/*
 * Adds an in-place random shuffle for any IList, using Unity's random generator.
 */
using System.Collections.Generic;

namespace Project.Common
{
    public static class ListExtension
    {
        /// <summary>
        /// 並びをその場で無作為に入れ替える（Fisher–Yates）
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // The int overload of Range excludes its max, so i + 1 lets j equal i; for
                // example, i = 3 picks from 0 to 3.
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
