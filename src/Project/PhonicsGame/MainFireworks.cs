/*
 * Drives the firework celebration. Start caches each firework's AbsoluteLayout, hides every
 * firework and sets the translated-word label's colour and outline. Fire then shows the firework
 * views its pattern selects and starts randomly chosen numbered animations on the first two or
 * three firework layouts. It also plays "go_in_k02" on the component's own layout. IsPlaying,
 * Fire, pause/resume and the colour setters all use state prepared in Start, so Start must run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ToolSystem;
using ToolSystem.Gfx;

using Project.Common;

namespace Project.PhonicsGame
{
    [DisallowMultipleComponent]

    public class MainFireworks : MonoBehaviour
    {
        [SerializeField]
        private List<UguiInfoComponent> fireworks = new List<UguiInfoComponent>();

        [SerializeField]
        private UguiInfoComponent wordArea = default;

        /// <summary>翻訳文字の表示場所</summary>
        [SerializeField]
        private Text translateWordArea = default;

        [SerializeField]
        private UguiInfoComponent translateWordAreaEff = default;

        /// <summary>
        /// The component's own layout, set in Start. Fire ends by animating it, and pause/resume
        /// scale its views.
        /// </summary>
        private AbsoluteLayout abs = default;

        /// <summary>
        /// Filled in Start in the same order as fireworks, so index i in both lists refers to the
        /// same firework.
        /// </summary>
        private List<AbsoluteLayout> fireworksAbsList = new List<AbsoluteLayout>();

        /// <summary>
        /// Each row gives the animation numbers for firework layouts 0 and 1 in a Middle fire. One
        /// row is chosen at random.
        /// </summary>
        private List<List<int>> normalPattern = new List<List<int>>
        {
            new List<int>{ 0, 4 },
            new List<int>{ 1, 5 },
            new List<int>{ 2, 6 }
        };

        /// <summary>
        /// Each row gives the numbers for layouts 0, 1 and 2 in a High fire. For example, row {5,
        /// 8, 5} starts "05", "08" and "05".
        /// </summary>
        private List<List<int>> highPattern = new List<List<int>>
        {
            new List<int>{ 4, 7, 4 },
            new List<int>{ 5, 8, 5 },
            new List<int>{ 6, 9, 6 }
        };

        public bool IsPlaying { get { return (this.fireworksAbsList[0].IsPlaying()); } }

        /// <summary>
        /// 花火の打ち上げ
        /// </summary>
        public void Fire(PhonicsGameButtonController.FireworksPattern pattern)
        {
            List<int> effectNumList = null;

            // Every view is hidden first, so only the ones the chosen pattern enables stay
            // visible. A pattern with no case leaves all of them hidden.
            for (int fireworkNum = 0; fireworkNum < this.fireworks.Count; fireworkNum++)
            {
                this.fireworks[fireworkNum].View.enabled = false;
            }

            switch (pattern)
            {
                // Both layouts get the same label. Random.Range(0, 3) yields 0, 1 or 2, giving
                // "00", "01" or "02". Low and Middle index up to fireworks[5], so the list needs
                // at least six entries.
                case PhonicsGameButtonController.FireworksPattern.Low:
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion3, false);
                    this.fireworks[0].View.enabled = true;
                    this.fireworks[1].View.enabled = true;
                    this.fireworks[4].View.enabled = true;
                    this.fireworks[5].View.enabled = true;
                    var fireworksNumLow = UnityEngine.Random.Range(0, 3).ToString();
                    this.fireworksAbsList[0].StartAllAnimGoStop("0" + fireworksNumLow);
                    this.fireworksAbsList[1].StartAllAnimGoStop("0" + fireworksNumLow);
                    break;
                case PhonicsGameButtonController.FireworksPattern.Middle:
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion3, false);
                    this.fireworks[0].View.enabled = true;
                    this.fireworks[1].View.enabled = true;
                    this.fireworks[3].View.enabled = true;
                    this.fireworks[4].View.enabled = true;
                    this.fireworks[5].View.enabled = true;
                    // For example, row {1, 5} starts "01" on layout 0 and "05" on layout 1.
                    effectNumList = this.normalPattern[UnityEngine.Random.Range(0, 3)];
                    this.fireworksAbsList[0].StartAllAnimGoStop("0" + effectNumList[0]);
                    this.fireworksAbsList[1].StartAllAnimGoStop("0" + effectNumList[1]);
                    break;
                case PhonicsGameButtonController.FireworksPattern.High:
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion3, false);
                    for (int fireworkNum = 0; fireworkNum < this.fireworks.Count; fireworkNum++)
                    {
                        this.fireworks[fireworkNum].View.enabled = true;
                    }
                    effectNumList = this.highPattern[UnityEngine.Random.Range(0, 3)];
                    this.fireworksAbsList[0].StartAllAnimGoStop("0" + effectNumList[0]);
                    this.fireworksAbsList[1].StartAllAnimGoStop("0" + effectNumList[1]);
                    this.fireworksAbsList[2].StartAllAnimGoStop("0" + effectNumList[2]);
                    break;
            }

            this.abs.StartAllAnimGoStop("go_in_k02");
        }

        public void AnimPause()
        {
            // Zeroes the TimeScale of each view of the component's own layout. The firework
            // layouts are not touched. AnimResume sets the scale back to 1.
            for (int i = 0; i < this.abs.viewCount; i++)
            {
                this.abs[i].TimeScale = 0;
            }

        }


        public void AnimResume()
        {

            for (int i = 0; i < this.abs.viewCount; i++)
            {
                this.abs[i].TimeScale = 1;
            }
        }

        public void SetTranslateWordAreaEffLabel(string label)
        {
            (this.translateWordAreaEff.View as AbsoluteLayout).StartAllAnimGoStop(label);
        }

        /// <summary>
        /// Applies the same fill and outline colours as Start. It only looks up the Outline, so it
        /// relies on the one Start added.
        /// </summary>
        public void SetPhonicsColor()
        {
            Color col = new Color();
            ColorUtility.TryParseHtmlString("#fffde4ff", out col);
            this.translateWordArea.GetComponent<UguiInfoComponent>().View.Col = col;
            ColorUtility.TryParseHtmlString("#ffba34ff", out col);
            this.translateWordArea.gameObject.GetComponent<Outline>().effectColor = col;
        }

        public void SetTranslateWordColor()
        {
            var col = new Color();
            ColorUtility.TryParseHtmlString("#111941ff", out col);
            this.translateWordArea.GetComponent<UguiInfoComponent>().View.Col = col;
            ColorUtility.TryParseHtmlString("#ffffffff", out col);
            this.translateWordArea.gameObject.GetComponent<Outline>().effectColor = col;
        }

        private void Start()
        {
            this.abs = this.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;

            Color col = new Color();
            ColorUtility.TryParseHtmlString("#fffde4ff", out col);
            this.translateWordArea.GetComponent<UguiInfoComponent>().View.Col = col;
            this.translateWordArea.text = "";
            ColorUtility.TryParseHtmlString("#ffba34ff", out col);
            // The Outline is added here. The colour setters only fetch it, so they fail if Start
            // has not run.
            this.translateWordArea.gameObject.AddComponent<Outline>().effectColor = col;

            (this.translateWordAreaEff.View as AbsoluteLayout).StartAnimGoStop("st_stop_k02");

            for (int i = 0; i < this.fireworks.Count; i++)
            {
                // Each firework's view is used as an AbsoluteLayout, and every firework stays
                // hidden until Fire enables it.
                this.fireworksAbsList.Add(this.fireworks[i].View as AbsoluteLayout);
                this.fireworks[i].View.enabled = false;
            }
        }

        private void Update()
        {
        }
    }
}
