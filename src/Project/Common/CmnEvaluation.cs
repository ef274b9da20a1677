/*
 * Shows one evaluation result for a score as a coroutine. It hides both result objects and waits
 * one frame. Then it activates either the PERFECT object or the shared animated object, after
 * giving that object the sprite for the score's band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 共通の評価表示（PERFECT / EXCELLENT / Great / Nice / oncemore）。シナリオ画面と同じ点数の帯で一枚を出す
    /// </summary>
    public class CmnEvaluation : MonoBehaviour
    {
        [SerializeField]
        GameObject m_evalPERFECT = null;
        [SerializeField]
        Image m_evalOncemoreImage = null;
        [SerializeField]
        Animator m_evalOncemoreAnimator = null;
        /// <summary>
        /// EvalKind の順に並べたスプライト
        /// </summary>
        [SerializeField]
        List<Sprite> m_evalSpriteList = null;

        private enum EvalKind
        {
            oncemore,
            Nice,
            Great,
            EXCELLENT,
        }

        /// <summary>
        /// スコア表示: 80以上 PERFECT、負 oncemore、0–29 Nice、30–59 Great、60–79 EXCELLENT
        /// </summary>
        public IEnumerator EvaluationValid(int score)
        {
            // 一度消してから出し直し、アニメーションを頭から再生させる
            m_evalOncemoreAnimator.gameObject.SetActive(false);
            m_evalPERFECT.SetActive(false);
            yield return null;
            if (score >= 80)
            {
                m_evalPERFECT.SetActive(true);
            }
            else
            {
                // Example: 45 is not below 0 or 30 but is below 60, so kind is Great (index 2). A
                // score of 75 gives EXCELLENT, and -1 gives oncemore.
                EvalKind kind = score < 0 ? EvalKind.oncemore : score < 30 ? EvalKind.Nice : score < 60 ? EvalKind.Great : EvalKind.EXCELLENT;
                // m_evalSpriteList needs at least four sprites, because the EXCELLENT index is 3.
                m_evalOncemoreImage.sprite = m_evalSpriteList[(int)kind];
                m_evalOncemoreAnimator.gameObject.SetActive(true);
            }
        }
    }
}
