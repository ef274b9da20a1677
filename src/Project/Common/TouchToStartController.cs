/*
 * Shows a touch-to-start screen and waits for a tap. Start adds a full-screen Image and Button
 * behind the layout, tints it, and picks a mini-game label animation from PlayData. It then runs
 * the intro coroutine. isPlaying blocks taps until the intro ends. A tap plays a sound and starts
 * the exit coroutine, which holds isPlaying until the exit animation completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{

    /// <summary>
    /// タッチしてスタートシーン管理スクリプト
    /// </summary>
    public class TouchToStartController : PrefabObjectBase
    {
        [SerializeField]
        private ToolSystem.Gfx.RawImageEx minigameText;

        private Button m_panelButton;
        /// <summary>
        /// Starts true, so taps before EnterTouchToStart finishes are ignored.
        /// </summary>
        private bool isPlaying = true;

        private void Start()
        {
            // ボタンを生成する
            GameObject panelButton = new GameObject();
            panelButton.name = "PanelButton";

            panelButton.transform.SetParent(transform, false);
            Image panelImage = panelButton.AddComponent<Image>();

            // Mini-game screens get a 25% black tint. Other screens use zero alpha, so the panel
            // is invisible but still takes clicks.
            if (PlayData.Instance.SelectedCategory == PlayData.Category.MiniGame)
            {
                panelImage.color = new Color(0, 0, 0, 0.25f);
                string gameName = "";
                switch (PlayData.Instance.SelectedMiniGameType)
                {
                    case PlayData.MiniGameType.Phonics:
                        {
                            // This string is passed to StartAnimGoStop on the mini-game label.
                            gameName = "00";
                            break;
                        }
                    case PlayData.MiniGameType.Sentence:
                        {
                            gameName = "01";
                            break;
                        }
                    case PlayData.MiniGameType.Lightning:
                        {
                            gameName = "02";
                            break;
                        }
                }
                // A mini-game type outside the three cases leaves the name empty, which hides the
                // label.
                if (!string.IsNullOrEmpty(gameName))
                {
                    minigameText.GetComponent<ToolSystem.Gfx.UguiInfoComponent>().View.StartAnimGoStop(gameName);
                }
                else
                {
                    minigameText.enabled = false;
                }
            }
            else
            {
                panelImage.color = new Color(255, 255, 255, 0);
                minigameText.enabled = false;
            }


            RectTransform panelRect = panelButton.GetComponent<RectTransform>();
            // Corner anchors with zero offsets stretch the panel over its parent.
            panelRect.anchorMin = new Vector2(0, 0);
            panelRect.anchorMax = new Vector2(1, 1);
            panelRect.offsetMin = new Vector2(0, 0);
            panelRect.offsetMax = new Vector2(0, 0);

            panelButton.transform.SetAsFirstSibling(); //最背面に表示する

            this.m_panelButton = panelButton.AddComponent<Button>();
            m_panelButton.targetGraphic = panelImage;
            m_panelButton.onClick.AddListener(PanelButton_OnClick);

            StartCoroutine(EnterTouchToStart());
        }

        private IEnumerator EnterTouchToStart()
        {
            isPlaying = true;
            ToolSystem.Gfx.AbsoluteLayout abs = GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>().Layout.Root;
            abs.StartAllAnimGoStop("st_out");
            yield return new WaitForSeconds(1);
            abs.StartAllAnimGoStop("go_in", "st_stop");
            while (abs.IsPlayingAll())
            {
                yield return null;
            }
            // The logo loop starts only after every go_in animation stops; only then are taps
            // accepted.
            abs.StartAllAnimLoop("logo", "loen");
            isPlaying = false;
        }


        private IEnumerator GoOutTouchToStart()
        {
            // Set before waiting for the touch sound to end, so repeat taps during the exit are
            // ignored.
            isPlaying = true;
            //SE再生待ち
            while (SoundManager.Instance.IsPlaying(SoundManager.AudioData.TouchToStart))
            {
                yield return null;
            }

            ToolSystem.Gfx.AbsoluteLayout abs = GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>().Layout.Root;
            abs.StartAllAnimGoStop("go_out", "st_out");
            while (abs.IsPlayingAll())
            {
                yield return null;
            }
            isPlaying = false;

            //レイアウトデータが再利用されるので削除
            ResourceAccessor.Clear("root_touch_to_start_layout_root");
        }

        public bool IsPlaying()
        {
            return isPlaying;
        }


        public void PanelButton_OnClick()
        {
            // Taps during either animation are dropped.
            if (!isPlaying)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.TouchToStart, false);
                StartCoroutine(GoOutTouchToStart());
            }
        }
    }
}
