/*
 * Drives the answer-evaluation mark: each public coroutine plays a sound, writes the combo count
 * and answer time into layout number slots, then runs one numbered enter, hold and exit animation
 * on the shared layout root. The correct-answer variants differ only in their sound and the
 * animation pair they use, where a zero combo selects the even-numbered pattern and any other
 * combo selects the odd one. Every path ends in ShowAnimation, so all of them drive the same root
 * animations.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Project.VocabularyGame
{
    public class VocabularyGameEvalmarkController : Project.Common.PrefabObjectBase
    {

        [SerializeField]
        LayoutUGUIRuntime
               m_base = null;
        [SerializeField]
        UguiInfoComponent totalTimeInt1 = null;
        [SerializeField]
        UguiInfoComponent totalTimeInt2 = null;
        [SerializeField]
        UguiInfoComponent totalTimeFew1 = null;
        [SerializeField]
        UguiInfoComponent totalTimeFew2 = null;

        [SerializeField]
        LayoutUGUINumber isComboCount = null;

        /// <summary>
        /// 回答時間設定[引数(inData): 値]
        /// </summary>
        public void SetAnswerTime(float inData)
        {
            // Converts seconds to hundredths and splits that integer into four decimal digits,
            // lowest first, with each digit going to its own slot. For 5.5 s the value 550 gives
            // hundredths 0, tenths 5, ones 5 and tens 0, so the tens slot is hidden and 5.50 is
            // shown.
            Debug.Log("SetAnswerTime ;" + inData);
            // 1/100秒の整数値を作る
            float wVal = inData * 100;
            // 万秒を超えた場合には９９９９
            if (inData < 10000.0f) {
            }
			else {
                // Times of 10000 s or more are clamped to 9999 hundredths, which shows as 99.99;
                // there are only four digit slots, so any digit above the tens place is not shown.
                wVal = 9999;
            }
            int mVal = (int)wVal;

            Debug.Log("cell val " + mVal);
            // 1/100秒を算出
            int IntVal = mVal % 10;
            mVal = mVal / 10;
            // Each digit is formatted with "00", so the slot receives a two-character string such
            // as "05".
            totalTimeFew2.View.StartAnimGoStop(IntVal.ToString("00"));

            // 1/10秒を算出
            int FewVal = mVal % 10;
            mVal = mVal / 10;
            totalTimeFew1.View.StartAnimGoStop(FewVal.ToString("00"));
            // 1秒を算出
            int IntVal2 = mVal % 10;
            mVal = mVal / 10;
            totalTimeInt2.View.StartAnimGoStop(IntVal2.ToString("00"));

            // 10秒を算出
            int IntVal1 = mVal % 10;
            mVal = mVal / 10;
            totalTimeInt1.View.StartAnimGoStop(IntVal1.ToString("00"));

            // 先頭が０の場合、非表示にする
            if (IntVal1 == 0)
            {
                // Only the leading slot is ever hidden; it is turned back on below when the
                // time is ten seconds or more.
                totalTimeInt1.View.enabled = false;
            }
            else
            {
                totalTimeInt1.View.enabled = true;
            }
        }

        void SetAnswerCombo(int inCnt)
        {
            // Combos of 100 or more are shown as 99.
            if (inCnt>= 100)
            {
                inCnt = 99;

            }
            isComboCount.SetNumber(inCnt);
        }


        public IEnumerator Corect(float sec,int combo, float wait = 0.5f)
        {
            // 効果音
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.QuestionCorrect_P1, false);
            // コンボ数
            SetAnswerCombo(combo);
            // 回答時間
            SetAnswerTime(sec);

            // A zero combo uses pattern 6 and any other combo uses pattern 5; Corect1 and Corect2
            // choose between 2/1 and 4/3 in the same way.
            if (combo==0)
            {
                yield return ShowAnimation(6, wait);
            }
            else
            {
                yield return ShowAnimation(5, wait);
            }
      
        }
        public IEnumerator Corect1(float sec, int combo, float wait = 0.5f)
        {
            // 効果音
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.QuestionCorrect_P3, false);
            // コンボ数
            SetAnswerCombo(combo);
            // 回答時間
            SetAnswerTime(sec);

            if (combo==0)
            {
                yield return ShowAnimation(2, wait);

            }
            else
            {
                yield return ShowAnimation(1, wait);
            }
        }
        public IEnumerator Corect2(float sec, int combo, float wait = 0.5f)
        {
            // 効果音
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.QuestionCorrect, false);
            // コンボ数
            SetAnswerCombo(combo);
            // 回答時間
            SetAnswerTime(sec);

            if (combo==0)
            {
                yield return ShowAnimation(4, wait);

            }
            else
            {
                yield return ShowAnimation(3, wait);
            }
        }
        /// <summary>
        /// SEがあるので、表示のみ。
        /// </summary>
        /// <param name="wait"></param>
        /// <returns></returns>
        public IEnumerator CorectOnly(float wait = 0.5f)
        {
            // Pattern 7 is shown with no sound of its own, and the time and combo slots are left
            // unchanged.
            yield return ShowAnimation(7, wait);
        }


        public IEnumerator Incorect(float wait = 0.5f)
        {
            // 効果音
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.QuestionIncorrect, false);
            // Incorrect answers use pattern 8 and leave the time and combo slots as they were.
            yield return ShowAnimation(8, wait);
        }

        /// <summary>
        /// Builds four layout labels from the pattern number, zero-padding numbers below 10 so that
        /// 5 gives "go_in_k05" and 12 gives "go_in_k12". It plays the in range up to the stop
        /// state, waits until every root animation has finished, holds for wait seconds, then plays
        /// the out range and ends only after that has also stopped.
        /// </summary>
        IEnumerator ShowAnimation(int no, float wait, bool st_wait = true)
        {
            // ラベルセット
            string entryFromLabel = string.Format("go_in_k0{0}", no);
            string entryToLabel = string.Format("st_stop_k0{0}", no);
            string exitFromLabel = string.Format("go_out_k0{0}", no);
            string exitToLabel = string.Format("st_out_k0{0}", no);

            if (no >= 10)
            {
                entryFromLabel = string.Format("go_in_k{0}", no);
                entryToLabel = string.Format("st_stop_k{0}", no);
                exitFromLabel = string.Format("go_out_k{0}", no);
                exitToLabel = string.Format("st_out_k{0}", no);
            }
            
            Debug.Log("ShowAnim 1 " + no);

            // The root is first set to st_wait so each pattern starts from the waiting state; no
            // caller here passes false.
            if (st_wait == true)
            {
                // 新しく、開始/終了の会話パターンがあり、showメソッドと、closeメソッドで呼ばれるのは不都合なので、仕方なくここに作るが
                // 無理に呼ぶことも無いので、今後共通化した方がいいかもしれない。
                m_base.Layout.Root.StartAllAnimGoStop("st_wait");
            }
            yield return null;
            m_base.Layout.Root.StartAllAnimGoStop(entryFromLabel, entryToLabel);

            // IsPlayingAll is polled once per frame, so the coroutine cannot move on while any
            // root animation is still playing.
            while (m_base.Layout.Root.IsPlayingAll())
                {
                    yield return null;
                }

            yield return new WaitForSeconds(wait);
            Debug.Log("ShowAnim2 " + no);
            m_base.Layout.Root.StartAllAnimGoStop(exitFromLabel, exitToLabel);
                while (m_base.Layout.Root.IsPlayingAll())

                {
                    yield return null;
                }
            Debug.Log("ShowAnim3 " + no);

        }


    }

}
