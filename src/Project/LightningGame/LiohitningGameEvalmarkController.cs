/*
 * Shows answer-result feedback. The Corect variants play a sound, write the combo count and answer
 * time into UI number cells, then run an animation chosen by combo. Incorect only plays a sound
 * and animates, and CorectOnly only animates. ShowAnimation resets the layout to st_wait, plays
 * the entry range to its stop state, holds for the given seconds, then plays the exit range. Each
 * coroutine ends only after the exit animation finishes, so a caller yielding on it waits for the
 * whole sequence.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;

namespace Project.LightningGame
{
    public class LiohitningGameEvalmarkController : PrefabObjectBase
    {
        #region 共通表示

        // ベースになるレイアウト(キャンバスをそろえるため)
        [SerializeField]
        private LayoutUGUIRuntime m_base;

        [SerializeField]
        private UguiInfoComponent totalTimeInt1 = null;

        [SerializeField]
        private UguiInfoComponent totalTimeInt2 = null;

        [SerializeField]
        private UguiInfoComponent totalTimeFew1 = null;

        [SerializeField]
        private UguiInfoComponent totalTimeFew2 = null;

        [SerializeField]
        private LayoutUGUINumber isComboCount = null;

        public void SetAnswerTime(float inData)
        {
            Debug.Log("SetAnswerTime ;" + inData.ToString());
            // Converts seconds to hundredths and caps the value at 9999, so anything from 100 s up
            // shows 99.99. The int cast truncates, so 12.345 becomes 1234.
            float t_Min = inData * 100f;
            if (t_Min >= 10000) t_Min = 9999;
            int t_i = (int)(t_Min);
            Debug.Log("cell val " + t_i.ToString());

            // Digits are peeled from the lowest place. For 1234 the cells get 4, 3, 2 and 1, each
            // passed as a zero-padded string such as "04".
            int t_fw2 = t_i % 10; t_i /= 10;
            totalTimeFew2.View.StartAnimGoStop(t_fw2.ToString("00"));

            int t_fw1 = t_i % 10; t_i /= 10;
            totalTimeFew1.View.StartAnimGoStop(t_fw1.ToString("00"));


            int t_iw2 = t_i % 10; t_i /= 10;
            totalTimeInt2.View.StartAnimGoStop(t_iw2.ToString("00"));
            int t_iw1 = t_i % 10; t_i /= 10;
            totalTimeInt1.View.StartAnimGoStop(t_iw1.ToString("00"));
            // Hides the tens cell when the time is under 10 s, so 5.07 shows without a leading
            // zero. It is enabled again when the time is 10 s or more.
            if (t_iw1 == 0)
            {
                //桁無しの表示はオフ
                totalTimeInt1.View.enabled = false;
            }
            else
            {
                totalTimeInt1.View.enabled = true;
            }
        }
        /// <summary>
        //コンボ表示セット
        /// </summary>
        private void SetAnswerCombo(int inCnt)
        {
            // Caps the combo at 99 so the count never needs more than two digits.
            if (inCnt >= 100) inCnt = 99;
            isComboCount.SetNumber(inCnt);
        }

        public IEnumerator Corect(float sec, int combo, float wait = 0.5f)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect_P1);

            // Combo and time are written before the animation starts, so the values are already in
            // place when the result enters. Combo 0 selects animation 6, and any other combo
            // selects 5.
            SetAnswerCombo(combo);
            SetAnswerTime(sec);
            //コンボ
            if (combo == 0) { yield return ShowAnimation(6, wait); }
            else { yield return ShowAnimation(5, wait); }
        }

        public IEnumerator Corect1(float sec, int combo, float wait = 0.5f)
        {
            // Same flow as Corect with a different sound. Combo 0 plays animation 2, otherwise 1.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect_P3);

            SetAnswerCombo(combo);
            SetAnswerTime(sec);
            //コンボ
            if (combo == 0) { yield return ShowAnimation(2, wait); }
            else { yield return ShowAnimation(1, wait); }
        }

        public IEnumerator Corect2(float sec, int combo, float wait = 0.5f)
        {
            // Same flow again. Combo 0 plays animation 4, otherwise 3.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect);

            SetAnswerCombo(combo);
            SetAnswerTime(sec);
            //コンボ
            if (combo == 0) { yield return ShowAnimation(4, wait); }
            else { yield return ShowAnimation(3, wait); }
        }

        public IEnumerator CorectOnly( float wait = 0.5f)
        {
            // Leaves the sound, combo and time cells untouched and only plays animation 7.
            yield return ShowAnimation(7, wait);
        }

        public IEnumerator Incorect(float wait = 0.5f)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionIncorrect);

            yield return ShowAnimation(8, wait);
        }

        // アニメーションの開催
        // st_wait 待機状態に移行するか
        private IEnumerator ShowAnimation(int no, float wait, bool st_wait = true)
        {
            // Labels zero-pad single-digit numbers, so 5 gives go_in_k05 and st_stop_k05. From 10
            // up the number is used as is, so 12 gives go_in_k12.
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

            Debug.Log("ShowAnim 1 " + no.ToString());
            if (st_wait)
            {
                m_base.Layout.Root.StartAllAnimGoStop("st_wait");
            }

            // Waits one frame after the st_wait reset before starting the entry range.
            yield return null;
            //表示アニメ
            m_base.Layout.Root.StartAllAnimGoStop(entryFromLabel, entryToLabel);
            while (m_base.Layout.Root.IsPlayingAll())
            {
                yield return null;
            }

            // Holds the result on screen for the wait seconds once the entry animation has
            // finished.
            yield return new WaitForSeconds(wait);

            Debug.Log("ShowAnim2 " + no.ToString());
            m_base.Layout.Root.StartAllAnimGoStop(exitFromLabel, exitToLabel);

            while (m_base.Layout.Root.IsPlayingAll())
            {
                yield return null;
            }
            Debug.Log("ShowAnim3 " + no.ToString());

        }
        #endregion
    }
}
