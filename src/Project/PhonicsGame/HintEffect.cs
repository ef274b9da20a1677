/*
 * Coroutine that shows a hint number with an intro animation: it sets the number, starts the
 * layout's animations, hides the object for one frame through a CanvasGroup, then waits until
 * baseObj's layout stops playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;
using UnityEngine.UI;
using Project.Common;
using UnityEngine.Playables;

namespace Project.PhonicsGame
{
    /// <summary>
    /// ヒントのエフェクト管理
    /// </summary>
    public class HintEffect : PrefabObjectBase
    {
        #region SerializeField

        [SerializeField]
        private UguiInfoComponent baseObj = default;
        [SerializeField]
        private LayoutUGUINumber timeUgui = default;

        private CanvasGroup canvasGroup = default;
        #endregion

        /// <summary>
        /// Hinのアニメ再生
        /// </summary>
        public IEnumerator PlayAnim(int time)
        {


            // Reuses an existing CanvasGroup so repeated calls do not add more of them.
            if (base.gameObject.GetComponent<CanvasGroup>() == null)
            {
                this.canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
            }
            this.timeUgui.SetNumber(time);
            this.GetComponent<LayoutUGUIRuntime>().Layout.Root.StartAllAnimGoStop("go_in_k01", "st_stop_k01");

            // Alpha stays at 0 through the frame in which the animations start and returns to 1 on
            // the next frame, so that frame is not drawn.
            canvasGroup.alpha = 0;
            yield return null;
            canvasGroup.alpha = 1f;

            // baseObj's View must be an AbsoluteLayout. The coroutine ends only once that layout
            // stops playing, so a caller yielding on PlayAnim waits for the whole animation.
            var abs = (baseObj.View as AbsoluteLayout);
            while (abs.IsPlaying())
            {
                yield return null;
            }
        }
    }
}
