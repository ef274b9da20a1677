/*
 * Drives the sound panel inside the settings scroll view. Start finds its child objects by path,
 * attaches gauges and sliders to the voice, BGM and SE frames, and hooks value-changed listeners
 * to them and to the cache-size slider. It then sizes the panel by account type and recomputes the
 * parent layout before configuring the sliders. Each slider listener converts the 0–100 slider
 * value into the 0–1 volume kept in PlayData and refreshes the label and gauge; the cache slider
 * stores a whole number of megabytes. The clear button deletes cached voice and speech files and
 * shows a confirmation popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    /// <summary>
    /// Panel controller; it expects to be parented under the content set up by SettingController.
    /// </summary>
    public class SoundSettingController : PrefabObjectBase
    {
        /// <summary>
        /// Taken from the parent content, where SettingController adds them, so the panel can force
        /// a relayout after changing its height.
        /// </summary>
        private VerticalLayoutGroup m_verticalLayoutGroup;//コンテンツ
        private ContentSizeFitter m_parentContentSizeFitter;//コンテンツ
        private RectTransform m_rectTransform;//レイアウト

        //Text
        private Text m_voiceText;
        private Text m_bgmText;
        private Text m_seText;
        /// <summary>
        /// Shows the cache size in megabytes next to the cache slider.
        /// </summary>
        private Text m_cacheText;//キャッシュ利用量テキスト

        //count用
        private GaugeController m_voiceGaugeController;
        private Slider m_voiceSlider;
        private RectTransform m_voiceSliderHandleRect;
        private GaugeController m_bgmGaugeController;
        private Slider m_bgmSlider;
        private RectTransform m_bgmSliderHandleRect;
        private GaugeController m_seGaugeController;
        private Slider m_seSlider;
        private RectTransform m_seSliderHandleRect;
        /// <summary>
        /// Lives under cache/gage and already exists in the prefab, unlike the volume sliders,
        /// which are added in Start.
        /// </summary>
        private Slider m_cacheSlider;//キャッシュ利用量スライダー
        private GameObject m_cacheSliderBack;//キャッシュ利用量スライダーバックグランド
        private GameObject m_cacheSliderParent;
        private Button m_cacheClearButton;//キャッシュクリアボタン

        /// <summary>
        /// Order matters here: listeners are attached before the sliders receive their values, so
        /// the initial values pass through the listeners too.
        /// </summary>
        private void Start()
        {
            //Layout取得
            m_verticalLayoutGroup = gameObject.transform.parent.GetComponent<VerticalLayoutGroup>();
			m_parentContentSizeFitter = gameObject.transform.parent.GetComponent<ContentSizeFitter>();
			m_rectTransform = gameObject.GetComponent<RectTransform>();

			//Text設定
			m_voiceText = gameObject.transform.Find("txt_B_voice (TextView)").GetComponent<Text>();
            m_bgmText = gameObject.transform.Find("txt_B_bgm (TextView)").GetComponent<Text>();
            m_seText = gameObject.transform.Find("txt_B_se (TextView)").GetComponent<Text>();
            Transform _cache = gameObject.transform.Find("cache");
            Transform _cacheGage = _cache.Find("gage");
            m_cacheText = _cacheGage.Find("text").Find("value").GetComponent<Text>();//キャッシュ容量数字テキスト

            //Component取得
            m_voiceGaugeController = gameObject.transform.Find("frm_gage_voice (AbsoluteLayout)").gameObject.AddComponent<GaugeController>();
            m_voiceSlider = gameObject.transform.Find("frm_gage_voice (AbsoluteLayout)").gameObject.AddComponent<Slider>();
            m_bgmGaugeController = gameObject.transform.Find("frm_gage_bgm (AbsoluteLayout)").gameObject.AddComponent<GaugeController>();
            m_bgmSlider = gameObject.transform.Find("frm_gage_bgm (AbsoluteLayout)").gameObject.AddComponent<Slider>();
            m_seGaugeController = gameObject.transform.Find("frm_gage_se (AbsoluteLayout)").gameObject.AddComponent<GaugeController>();
            m_seSlider = gameObject.transform.Find("frm_gage_se (AbsoluteLayout)").gameObject.AddComponent<Slider>();
            m_cacheSlider = _cacheGage.Find("frm_gage_cache").GetComponent<Slider>();
            m_cacheSliderBack = gameObject.transform.Find("s_base").gameObject;//キャッシュ容量スライダー背景
            m_cacheSliderParent = _cache.gameObject;//キャッシュ容量スライダー親オブジェクト

            //Text設定
            m_voiceText.text = (PlayData.Instance.VolumeVoice * 100).ToString();
            m_bgmText.text = (PlayData.Instance.VolumeBGM * 100).ToString();
            m_seText.text = (PlayData.Instance.VolumeSE * 100).ToString();
            m_cacheText.text = PlayData.Instance.VoiceMaxCacheSizeMB.ToString();//キャッシュ容量数値テキスト

            // These handles are reused as each slider's handleRect and are pinned vertically in
            // Update.
            m_voiceSliderHandleRect = m_voiceSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)").GetComponent<RectTransform>();
            m_bgmSliderHandleRect = m_bgmSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)").GetComponent<RectTransform>();
            m_seSliderHandleRect = m_seSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)").GetComponent<RectTransform>();

            m_cacheClearButton = _cache.Find("cacheClearButton").GetComponent<Button>();
            // Setting a slider's value later raises these listeners whenever the value changes,
            // which writes the value back to PlayData.
            m_voiceSlider.onValueChanged.AddListener(VoiceSlider_OnValueChanged);
            m_bgmSlider.onValueChanged.AddListener(BGMSlider_OnValueChanged);
            m_seSlider.onValueChanged.AddListener(SESlider_OnValueChanged);
            m_cacheSlider.onValueChanged.AddListener(CacheSlider_OnValueChanged);//キャッシュ容量調整スライダー
            m_cacheClearButton.onClick.AddListener(CacheClear);//キャッシュクリアボタンメソッド割り当て


            // Paid accounts get a 940-high panel with the cache controls shown; others get 520
            // with them hidden. The parent layout is then recalculated so the scroll content
            // matches the new height.
            if (PlayData.Instance.IsPaidAccount)
            {
                m_rectTransform.sizeDelta = new Vector2(m_rectTransform.sizeDelta.x, 940f);
                m_cacheSliderBack.SetActive(true);
                m_cacheSliderParent.SetActive(true);
                m_verticalLayoutGroup.CalculateLayoutInputVertical();
                m_parentContentSizeFitter.SetLayoutVertical();
                
            }
            else
            {
                m_rectTransform.sizeDelta = new Vector2(m_rectTransform.sizeDelta.x, 520f);
                m_cacheSliderBack.SetActive(false);
                m_cacheSliderParent.SetActive(false);
                m_verticalLayoutGroup.CalculateLayoutInputVertical();
                m_parentContentSizeFitter.SetLayoutVertical();
            }

            // No yield comes before the setup calls, so the sliders are configured during Start
            // itself.
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// 読み込み完了まで待機
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateLoad()
        {

            VoiceSliderSetting();
            BGMSliderSetting();
            SESliderSetting();
            CacheSliderSetting();//キャッシュ容量調整スライダー設定

            yield return null;
        }


        /// <summary>
        /// Slider moves the handle through its anchors; resetting the anchored position every frame
        /// keeps the handle 14 units below its track.
        /// </summary>
        private void Update()
        {
            m_voiceSliderHandleRect.anchoredPosition = new Vector2(0, -14);
            m_bgmSliderHandleRect.anchoredPosition = new Vector2(0, -14);
            m_seSliderHandleRect.anchoredPosition = new Vector2(0, -14);
        }


        /// <summary>
        /// ボイスボリュームスライダー設定
        /// </summary>
        private void VoiceSliderSetting()
        {
            // The handle image is made a raycast target and used as the slider's target graphic,
            // so dragging the mark moves the slider.
            RawImageEx rawImageEx = m_voiceSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)/image (ImageView)").
                GetComponent<RawImageEx>();

            rawImageEx.raycastTarget = true;
            // Width 293 sets the drag track length; the height of 1 leaves the visible size to the
            // handle image.
            m_voiceSlider.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(293, 1);

            // The gauge takes the 0–1 volume, while the slider works in whole steps from 0 to 100.
            m_voiceGaugeController.SetValue(PlayData.Instance.VolumeVoice);
            m_voiceSlider.targetGraphic = rawImageEx;
            m_voiceSlider.handleRect = m_voiceSliderHandleRect;
            m_voiceSlider.minValue = 0;
            m_voiceSlider.maxValue = 100;
            m_voiceSlider.wholeNumbers = true;
            // With wholeNumbers on, a stored 0.333 becomes 33. If that differs from the current
            // value, the listener stores 0.33 back into PlayData.
            m_voiceSlider.value = PlayData.Instance.VolumeVoice * 100;
        }

        /// <summary>
        /// BGMボリュームスライダー設定
        /// </summary>
        private void BGMSliderSetting()
        {
            RawImageEx rawImageEx = m_bgmSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)/image (ImageView)").
                GetComponent<RawImageEx>();

            rawImageEx.raycastTarget = true;
            m_bgmSlider.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(293, 1);

            m_bgmGaugeController.SetValue(PlayData.Instance.VolumeBGM);
            m_bgmSlider.targetGraphic = rawImageEx;
            m_bgmSlider.handleRect = m_bgmSliderHandleRect;
            m_bgmSlider.minValue = 0;
            m_bgmSlider.maxValue = 100;
            m_bgmSlider.wholeNumbers = true;
            m_bgmSlider.value = PlayData.Instance.VolumeBGM * 100;
        }

        /// <summary>
        /// SEボリュームスライダー設定
        /// </summary>
        private void SESliderSetting()
        {
            RawImageEx rawImageEx = m_seSlider.gameObject.transform.Find("bar_mark (AbsoluteLayout)/image (ImageView)").
                GetComponent<RawImageEx>();

            rawImageEx.raycastTarget = true;
            m_seSlider.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(293, 1);

            m_seGaugeController.SetValue(PlayData.Instance.VolumeSE);
            m_seSlider.targetGraphic = rawImageEx;
            m_seSlider.handleRect = m_seSliderHandleRect;
            m_seSlider.minValue = 0;
            m_seSlider.maxValue = 100;
            m_seSlider.wholeNumbers = true;
            m_seSlider.value = PlayData.Instance.VolumeSE * 100;

        }

        /// <summary>
        /// キャッシュ使用容量スライダー
        /// </summary>
        private void CacheSliderSetting()
        {
            // The cache limit is chosen in whole megabytes from 0 to 50.
            m_cacheSlider.minValue = 0;
            m_cacheSlider.maxValue = 50;
            m_cacheSlider.wholeNumbers = true;
            m_cacheSlider.value = PlayData.Instance.VoiceMaxCacheSizeMB;
        }

        private void VoiceSlider_OnValueChanged(float Value)
        {
            m_voiceText.text = Value.ToString();
            // Converts the slider scale back to a volume; for example, 75 becomes 0.75.
            float volume = Value / 100;
            PlayData.Instance.VolumeVoice = volume;
            m_voiceGaugeController.SetValue(volume);
        }

        private void BGMSlider_OnValueChanged(float Value)
        {
            m_bgmText.text = Value.ToString();
            float volume = Value / 100;
            PlayData.Instance.VolumeBGM = volume;
            m_bgmGaugeController.SetValue(volume);
            // Only the BGM change is pushed to SoundManager right away; voice and SE changes are
            // just stored in PlayData.
            Common.SoundManager.Instance.BGMVolume();
        }

        private void SESlider_OnValueChanged(float Value)
        {
            m_seText.text = Value.ToString();
            float volume = Value / 100;
            PlayData.Instance.VolumeSE = volume;
            m_seGaugeController.SetValue(volume);
        }

        /// <summary>
        /// キャッシュ利用量スライダー
        /// </summary>
        /// <param name="Value"></param>
        private void CacheSlider_OnValueChanged(float Value)
        {
            // The cast drops any fraction, though wholeNumbers already keeps the value integral.
            m_cacheText.text = ((int)Value).ToString();
            PlayData.Instance.VoiceMaxCacheSizeMB = ((int)Value);
        }

        private void CacheClear()
        {
            // Removes the cached voice files and the files kept by AzureSpeechServiceManager
            // before telling the user.
            VoiceSaveCapacityManager.DeleteCacheFile();
            AzureSpeechServiceManager.DeleteFiles();

            // Shows a single-button popup confirming the clear; the OK action releases the small
            // popup again.
            PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(
                PopupS_Controller.TitleType.Empty,
                PopupS_Controller.InfoLevel.Normal,
                "キャッシュをクリアしました",
                () => { PopupManager.ReleasePopupS(); }, false);
        }
    }
}
