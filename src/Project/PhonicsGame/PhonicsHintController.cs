/*
 * Drives a hint panel whose layout animations all run through the root layer taken from
 * LayoutUGUIRuntime in Start. Start styles the hint and time texts, plays the idle animation "00",
 * loops both button effects, and wires both buttons to pass their clicks on through onClick.
 * HintEnable plays the entry animations once and sets isTouched, which CoOutAnim checks to decide
 * whether an exit animation is needed. Update shows the button effects only while a button accepts
 * touches and neither is pressed. Start must run before HintEnable or CoOutAnim, since both use
 * root.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.PhonicsGame
{
    /// <summary>
    /// フォニックスゲームのヒントコントローラー.
    /// </summary>
    public class PhonicsHintController : PrefabObjectBase
    {
        // ヒントテキスト.
        public Text[] hintText = new Text[2];

        /// <summary>
        /// Two star effect layers; once the hint is shown, each of their child layouts loops frames
        /// 0 to 24.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent[] starEff = new UguiInfoComponent[2];

        // ヒント表示OFFボタン.
        [SerializeField]
        private LayoutUGUIButton offButton;

        // ヒント表示OFFボタン(EFF).
        [SerializeField]
        private UguiInfoComponent offButtonEff;

        // ヒント表示ONボタン.
        [SerializeField]
        private LayoutUGUIButton onButton;

        // ヒント表示ONボタン(EFF).
        [SerializeField]
        private UguiInfoComponent onButtonEff;

        // ヒント表示ONボタンのUguiInfo.
        private UguiInfoComponent onButtonUguiInfo;

        /// <summary>
        /// Time labels that SetTimeText fills with the same text; their parent views are what
        /// HintButtonDisable hides.
        /// </summary>
        [SerializeField]
        private Text[] timeText = new Text[2];

        /// <summary>
        /// Background of the time display, moved to its time state when the on button is clicked.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent bgTime;

        /// <summary>
        /// Two hint title views, hidden by HintButtonDisable.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent[] hintTitle = new UguiInfoComponent[2];

        // タッチイベント.
        public UnityEvent onClick = new UnityEvent();

        // root.
        // NOTE:AbsoluteLayoutでアニメ再生.
        private AbsoluteLayout root;

        // タッチしたか.
        private bool isTouched;

        /// <summary>
        /// Makes both buttons invalid and hides their effects, both titles and the time labels'
        /// parent views, while leaving the hint texts as they are.
        /// </summary>
        public void HintButtonDisable()
        {
            this.onButton.SetValid(false);
            this.onButtonEff.View.enabled = false;
            this.offButton.SetValid(false);
            this.offButtonEff.View.enabled = false;
            this.hintTitle[0].View.enabled = false;
            this.hintTitle[1].View.enabled = false;
            this.timeText[0].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
            this.timeText[1].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
        }

        /// <summary>
        /// Plays the exit animation and waits half a second only if HintEnable has run; otherwise
        /// it ends at once, so a caller can yield on it in either case.
        /// </summary>
        public IEnumerator CoOutAnim()
        {
            // ヒントをタッチしていた場合に退場アニメーションを挿入.
            if (this.isTouched)
            {
                // 全てのアニメーションを止める.
                this.root.StopAllAnim();

                // 引数のレイアーのアニメを再生.
                this.root.StartAllAnimGoStop("go_out", "st_out");
                yield return new WaitForSeconds(0.5f);
            }
        }

        public void SetTimeText(float time)
        {
            // The cast truncates toward zero, so 5.9 seconds shows as "-5sec".
            this.timeText[0].text = "-" + ((int)time).ToString() + "sec";
            this.timeText[1].text = "-" + ((int)time).ToString() + "sec";
        }

        // 表示を有効にする.
        public void HintEnable()
        {
            // タッチされていない場合のみ.
            if (!this.isTouched)
            {
                // タッチ済みにする.
                this.isTouched = true;

                // hintのアニメを再生.
                this.root.StartAllAnimGoStop("01");
                this.root.StartAllAnimGoStop("go_in", "st_in");
                // Each star effect's view is cast to AbsoluteLayout, and every child layout in it
                // loops from frame 0 to 24.
                for (int i = 0; i < this.starEff.Length; i++)
                {
                    var tmp = this.starEff[i].View as AbsoluteLayout;
                    for (int j = 0; j < tmp.viewCount; j++)
                    {
                        (tmp[j] as AbsoluteLayout).StartAllAnimLoopFrame(0, 24);
                    }
                }
            }
        }

        // Start.
        private void Start()
        {
            // root is assigned only here, so HintEnable and CoOutAnim depend on Start having run
            // first.
            this.root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;

            // Both time labels get a white view colour and a white outline.
            this.timeText[0].GetComponent<UguiInfoComponent>().View.Col = Color.white;
            this.timeText[0].GetComponent<Outline>().effectColor = Color.white;
            this.timeText[1].GetComponent<UguiInfoComponent>().View.Col = Color.white;
            this.timeText[1].GetComponent<Outline>().effectColor = Color.white;

            // Both hint texts get white colour, zero line spacing and bold style.
            this.hintText[0].GetComponent<UguiInfoComponent>().View.Col = Color.white;
            this.hintText[0].lineSpacing = 0;
            this.hintText[0].fontStyle = FontStyle.Bold;
            this.hintText[1].GetComponent<UguiInfoComponent>().View.Col = Color.white;
            this.hintText[1].lineSpacing = 0;
            this.hintText[1].fontStyle = FontStyle.Bold;

            // The panel stays in state "00" until HintEnable plays "01".
            this.root.StartAllAnimGoStop("00");

            (this.onButtonEff.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 34);
            (this.offButtonEff.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 34);

            // The off button only passes the click on to the onClick listeners.
            this.offButton.onClick.AddListener(() =>
            {
                this.onClick.Invoke();
            });

            this.onButtonUguiInfo = this.onButton.GetComponent<UguiInfoComponent>();

            // The on button first moves itself and the time background to their time state, then
            // passes the click on; it uses onButtonUguiInfo, which is cached on the line above.
            this.onButton.onClick.AddListener(() =>
            {
                (this.onButtonUguiInfo.View as AbsoluteLayout).StartAnimGoStop("go_time", "st_in");
                (this.bgTime.View as AbsoluteLayout).StartAnimGoStop("go_time", "st_in");
                this.onClick.Invoke();
            });
        }

        /// <summary>
        /// Controls the button effect visibility every frame, with press taking priority over
        /// touchability.
        /// </summary>
        private void Update()
        {
            // While either button is pressed, both effects are hidden and the remaining checks are
            // skipped.
            if (this.onButton.IsPress == true || this.offButton.IsPress == true)
            {
                this.onButtonEff.View.enabled = false;
                this.offButtonEff.View.enabled = false;
                return;
            }

            if (this.onButton.IsPress == false && this.onButton.IsPress == false)
            {
                // If either button accepts touches, both effects are shown.
                if (this.offButton.IsValidTouch == true || this.onButton.IsValidTouch == true)
                {
                    this.onButtonEff.View.enabled = true;
                    this.offButtonEff.View.enabled = true;
                    return;
                }

                // When neither button accepts touches, both effects stay hidden.
                if (this.offButton.IsValidTouch == false && this.onButton.IsValidTouch == false)
                {
                    this.onButtonEff.View.enabled = false;
                    this.offButtonEff.View.enabled = false;
                }
            }
        }
    }
}
