/*
 * Shows and edits the microphone recognition level stored in
 * PlayData.Instance.m_iMicRecognitionLv, using a Slider that is added at runtime. Start finds the
 * child views by name, adds the Slider and registers its change handler, forces a canvas update,
 * and then configures the slider. Configuring it sets the value, so the handler is already
 * registered when that happens. The stored level runs from 0 to 4, and the label shows it plus
 * one.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// @file MicRecognitionLevelSettingController.cs
    /// @brif マイク認識レベル設定CellControllerクラス
    /// </summary>
    public class MicRecognitionLevelSettingController : PrefabObjectBase
    {
        /// <summary>
        /// 音声認識レベルText
        /// </summary>
        private Text m_voiceLevelText = null;

        /// <summary>
        /// 音声認識レベルSlider
        /// </summary>
        private Slider m_voiceSlider = null;

        /// <summary>
        /// 音声認識レベルSliderのつまみRect
        /// </summary>
        private RectTransform m_voiceSliderHandleRect = null;

        /// <summary>
        /// 音声認識レベルSliderのバーRect
        /// </summary>
        private RectTransform m_voiceSliderFillRect = null;

        private void Start()
        {
            this.m_voiceLevelText = this.gameObject.transform.Find("txt_B_voiceLevel (TextView)").GetComponent<Text>();
            // The Slider is created here rather than found, so it has no handle, fill, range or
            // value until VoiceSliderSetting runs.
            this.m_voiceSlider = this.gameObject.transform.Find("frm_gage_voiceLevel (AbsoluteLayout)").gameObject.AddComponent<Slider>();
            this.m_voiceLevelText.text = (PlayData.Instance.m_iMicRecognitionLv + 1).ToString();
            this.m_voiceSliderHandleRect = this.m_voiceSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)").GetComponent<RectTransform>();
            this.m_voiceSliderFillRect = this.m_voiceSlider.gameObject.transform.Find("bar00 (AbsoluteLayout)").GetComponent<RectTransform>();
            this.m_voiceSlider.onValueChanged.AddListener(this.VoiceSlider_OnValueChanged);

            // Rebuilds the layout of every canvas before the handle and fill rects are handed to
            // the slider.
            Canvas.ForceUpdateCanvases();

            this.VoiceSliderSetting();
        }

        private void Update()
        {
            // Runs every frame and overwrites whatever anchoredPosition the slider or the layout
            // gave the handle, holding it at (0, -14) from its anchors.
            this.m_voiceSliderHandleRect.anchoredPosition = new Vector2(0, -14);
        }

        /// <summary>
        /// 音声認識レベルSlider設定
        /// </summary>
        private void VoiceSliderSetting()
        {
            var raw = this.m_voiceSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)/image (ImageView)").GetComponent<RawImageEx>();
            raw.raycastTarget = true;
            this.m_voiceSlider.targetGraphic = raw;
            this.m_voiceSlider.handleRect = this.m_voiceSliderHandleRect;
            this.m_voiceSlider.fillRect = this.m_voiceSliderFillRect;
            this.m_voiceSlider.minValue = 0.0f;
            // With wholeNumbers and a range of 0 to 4, the slider has five steps, which the label
            // shows as 1 to 5.
            this.m_voiceSlider.maxValue = 4.0f;
            this.m_voiceSlider.wholeNumbers = true;
            // Setting value raises onValueChanged when it differs from the current value. For
            // example, a stored level of 2 runs the handler, which writes 2 back and sets the
            // label to "3".
            this.m_voiceSlider.value = PlayData.Instance.m_iMicRecognitionLv;
        }

        /// <summary>
        /// 音声認識レベルSliderトグル押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void VoiceSlider_OnValueChanged(float value)
        {
            this.m_voiceLevelText.text = (value + 1).ToString();
            Debug.Log(value);
            // The cast loses nothing because wholeNumbers keeps the value integral.
            PlayData.Instance.m_iMicRecognitionLv = (int)value;
        }
    }

}
