/*
 * Accumulates per-utterance scores in four lists and reports each one as its mean times 100. A
 * shared warning counter lowers the pronunciation and fluency results. A single instance is
 * created lazily and initialized when created; Initialize clears the lists, the counter and the
 * skip flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Project.Common
{
    public class ScoreManager
    {
        private static ScoreManager _instance;

        private readonly List<float> isPronunciations = new List<float>(); // 発音
        private readonly List<float> isImpressions = new List<float>();  // 印象
        private readonly List<float> isFluencys = new List<float>();   // 流暢性
        private readonly List<float> isPropers = new List<float>();  // 適切さ

        public bool isSkip = false;

        #region 警告回数 発音：超えると0点  流暢性: 超えると0点
        /// <summary>
        /// Shared by GetPronunciation and GetFluency. Each warning subtracts 0.05 from either mean,
        /// but pronunciation drops to 0 above 10 warnings, while fluency does so only above 20.
        /// </summary>
        public int isWarning = 0;
        #endregion

        public static ScoreManager GetInstance()
        {
            if (ScoreManager._instance == null)
            {
                ScoreManager._instance = new ScoreManager();
                _instance.Initialize();
            }

            return ScoreManager._instance;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            isSkip = false;
            isWarning = 0;
            isPronunciations.Clear();
            isImpressions.Clear();
            isFluencys.Clear();
            isPropers.Clear();
        }

        public float GetPronunciation()
        {
            float value = 0;
            // More than 10 warnings gives 0. Otherwise each warning takes 0.05 off the mean, and
            // the result is clamped at 0, as for fluency. Average throws if nothing was set.
            if (isWarning > 10)
            {
                value = 0;
            }
            else
            {
                value = isPronunciations.Average();
                value -= isWarning * 0.05f;
                if (value < 0)
                {
                    value = 0;
                }
            }

            return value * 100;
        }

        public float GetImpression()
        {
            // No warning deduction here; Average throws InvalidOperationException when
            // SetImpression has never been called since Initialize.
            return isImpressions.Average() * 100; ;
        }

        public float GetFluency()
        {
            float value = 0;
            if (isWarning > 20)
            {
                value = 0;
            }
            else
            {
                value = isFluencys.Average();
                // Example: a mean of 0.8 with 4 warnings gives 0.8 - 0.2 = 0.6, returned as 60; 25
                // warnings give 0 without reading the list.
                value -= isWarning * 0.05f;
                if (value < 0)
                {
                    value = 0;
                }
            }

            return value * 100;
        }

        public float GetProper()
        {
            // Plain mean times 100; it needs at least one SetProper call since Initialize.
            return isPropers.Average() * 100; ;
        }

        /// <summary>
        /// Values are appended unchecked, and each call adds one utterance to the mean.
        /// </summary>
        public void SetPronunciation(float inVolue)
        {
            isPronunciations.Add(inVolue);
        }

        public void SetImpression(float inVolue)
        {
            isImpressions.Add(inVolue);
        }

        public void SetFluency(float inVolue)
        {
            isFluencys.Add(inVolue);
        }

        public void SetProper(float inVolue)
        {
            isPropers.Add(inVolue);
        }

    }
}
