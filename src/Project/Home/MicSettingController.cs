/*
 * Lets the user change microphone boost, the child-voice dictionary and automatic voice
 * recognition, plus Whisper mode for accounts that allow it. Start finds the toggles and labels by
 * name, seeds each toggle, plays its state animation and only then registers the handlers, so
 * seeding sends no request. Each handler plays a click sound and starts a coroutine. The coroutine
 * sends the setting through StudyHomeController when PlayData.isOrganization is set and through
 * HomeManager otherwise. PlayData changes only when that API object reports isSuccess. The first
 * three toggles are inverted: isOn means the feature is off.
 */
using System.Collections;
using Project.Common;
using Project.StudyHome;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// @file MicSettingController.cs
    /// @brif マイク設定CellControllerクラス
    /// </summary>
    public class MicSettingController : PrefabObjectBase
    {
        /// <summary>
        /// Row holding the Whisper switch; it is shown only when PlayData.IsWhisperAccount is true.
        /// </summary>
        [SerializeField] private GameObject _whisperObj;
        
        /// <summary>
        /// A plain button, not a toggle; each click asks the server for the opposite of the stored
        /// Whisper flag.
        /// </summary>
        [SerializeField] private Button m_whisperSwitchingToggle;

        /// <summary>
        /// Shows the Whisper state: Start plays the instant state, and each request ends with the
        /// animated one.
        /// </summary>
        [SerializeField] private Animator m_whisperSwitchingToggleAnimator;
        
        /// <summary>
        /// マイク感度UpgradeToggle
        /// </summary>
        private LayoutUGUIToggle m_micBoostToggle = null;

        /// <summary>
        /// 年齢別音声認識変更Toggle
        /// </summary>
        private LayoutUGUIToggle m_childRecognitionToggle = null;
        
        /// <summary>
        /// 音声認識のON/OFF切り替えトグル
        /// </summary>
        private LayoutUGUIToggle m_voiceRecognitionSwitchingToggle = null;

        /// <summary>
        /// マイク感度UpgradeToggleText
        /// </summary>
        private Text m_micBoostText = null;

        /// <summary>
        /// 年齢別音声認識変更ToggleText
        /// </summary>
        private Text m_childRecognitionText = null;

        /// <summary>
        /// 音声認識のON/OFF切り替えトグルText
        /// </summary>
        private Text m_voiceRecognitionSwitchingText = null;

        /// <summary>
        /// WhisperSwitchingText
        /// </summary>
        private Text m_whisperSwitchingText = null;

        public MicSettingController()
        {
        }
        
        /// <summary>
        /// Fixed explanation strings that Start copies into the four description labels.
        /// </summary>
        private readonly string MicBoostExplain = "マイクが自分の声に反応しにくい時はONにしてください。\n自分の声が小さい時、反応しやすくなります。\n周りの音にも、より反応するようになるので\n静かな場所に移動してください。";
        private readonly string ChildRecognitionExplain = "小さなお子様などがプレイする時はONにすることで\nより正確な判定が行えます。\n発話する方の年齢や声の高さに合わせて変更してください。";
        private readonly string VoiceRecognitionSwitchingExplain = "ONにすると、音声を自動で認識します。\n周りが騒がしいときや、うまく認識されないときは、OFFにしてプレイしてみてください。";
        private readonly string WhisperSwitchingExplain = "ONにすると、音声認識の精度が高くなります。\nただし、音声認識のレスポンスが遅くなります。";

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            this.m_micBoostToggle = this.gameObject.transform.Find("tgl_swc1_1 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
            this.m_childRecognitionToggle = this.gameObject.transform.Find("tgl_swc1_2 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
            this.m_voiceRecognitionSwitchingToggle = this.gameObject.transform.Find("tgl_swc1_3 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
            this.m_micBoostText = this.gameObject.transform.Find("txt_explain1 (TextView)").GetComponent<Text>();
            this.m_childRecognitionText = this.gameObject.transform.Find("txt_explain2 (TextView)").GetComponent<Text>();
            this.m_voiceRecognitionSwitchingText = this.gameObject.transform.Find("txt_explain3 (TextView)").GetComponent<Text>();
            this.m_whisperSwitchingText = this.gameObject.transform.Find("whisper_obj").gameObject.transform.Find("txt_explain4 (TextView)").GetComponent<Text>();
            // The toggle is on when boost is disabled. The coroutine undoes this inversion before
            // storing the flag.
            this.m_micBoostToggle.Toggle.isOn = !PlayData.Instance.isMicBoostEnabled;
            
            if (PlayData.Instance.isOrganization){
                // The child toggle is seeded from isDict on the active controller's settings API
                // data, not from PlayData.
                this.m_childRecognitionToggle.Toggle.isOn = !StudyHomeController.Instance().isSettingApiData.isSettingInfo.isDict;
            }
            else
            {
                this.m_childRecognitionToggle.Toggle.isOn = !HomeManager.Instance().isSettingApiData.isSettingInfo.isDict;
            }
            // Same inversion: the toggle is on when automatic recognition is disabled.
            this.m_voiceRecognitionSwitchingToggle.Toggle.isOn = !PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            // Whisperモードトグル初期化
            m_whisperSwitchingToggleAnimator.Play(PlayData.Instance.IsUseWhisper ? "setting_toggle_on" : "setting_toggle_off");
            
            this.m_micBoostToggle.onValueChanged.AddListener(this.MicBoostToggle_OnValueChanged);
            this.m_childRecognitionToggle.onValueChanged.AddListener(this.ChildRecognitionToggle_OnValueChanged);
            this.m_voiceRecognitionSwitchingToggle.onValueChanged.AddListener(this.VoiceRecognitionSwitchingToggle_OnValueChanged);
            // Whisper uses onClick, so its handler receives no value and reads the stored flag
            // instead.
            this.m_whisperSwitchingToggle.onClick.AddListener(this.WhisperSwitchingToggle_OnValueChanged);


            this.m_micBoostText.text = this.MicBoostExplain;
            this.m_childRecognitionText.text = this.ChildRecognitionExplain;
            this.m_voiceRecognitionSwitchingText.text = this.VoiceRecognitionSwitchingExplain;
            this.m_whisperSwitchingText.text = this.WhisperSwitchingExplain;
            
            // アニメーション制御
            string states = PlayData.Instance.isMicBoostEnabled ? "st_bot_on_k01" : "st_bot_off_k01";
            // Plays the boost state on every child view of the toggle's layout: "st_bot_on_k01"
            // when boost is enabled, which is when the toggle is off.
            var absolute = this.m_micBoostToggle.gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                absolute[i].StartAnimGoStop(states);
            }

             // Uses the toggle's own state, so isOn (isDict false) plays the off animation.
             states = (this.m_childRecognitionToggle.Toggle.isOn) ? "st_bot_off_k01" : "st_bot_on_k01";
            absolute = this.m_childRecognitionToggle.gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                absolute[i].StartAnimGoStop(states);
            }

            // Same mapping as boost: an enabled flag, shown by an off toggle, plays the on
            // animation.
            states = PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? "st_bot_on_k01" : "st_bot_off_k01";
            absolute = this.m_voiceRecognitionSwitchingToggle.gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                absolute[i].StartAnimGoStop(states);    
            }

            // Set last; the Whisper handlers are registered even while the row is hidden.
            _whisperObj.SetActive(PlayData.Instance.IsWhisperAccount);
        }

        /// <summary>
        /// マイク感度UpgradeToggle押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void MicBoostToggle_OnValueChanged(bool value)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // value is the toggle's new isOn, which the coroutine turns into the API parameter.
            this.StartCoroutine(this.MicRecognitionCoroutine(value));
        }

        /// <summary>
        /// 認識向上コルーチン
        /// </summary>
        /// <param name="isUse">有効かどうか</param>
        /// <returns></returns>
        private IEnumerator MicRecognitionCoroutine(bool isUse)
        {
            // For example, switching the toggle on gives isUse true, sends 0 and, on success,
            // stores isMicBoostEnabled as false. Switching it off sends 1 and stores true.
            int isUseParam = (isUse) ? 0 : 1;
            if (PlayData.Instance.isOrganization){
                // The request is yielded, so isSuccess is read only after it finishes. If it did
                // not succeed, PlayData keeps its previous value.
                yield return StudyHomeController.Instance().isSettingApiData.SettingMic(isUseParam);
                if (StudyHomeController.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isMicBoostEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
            else{
                yield return HomeManager.Instance().isSettingApiData.SettingMic(isUseParam);
                if (HomeManager.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isMicBoostEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
        }

        /// <summary>
        /// 年齢別音声認識変更Toggle押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void ChildRecognitionToggle_OnValueChanged(bool value)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            this.StartCoroutine(this.ChildRecognitionCoroutine(value));
        }

        /// <summary>
        /// 辞書コルーチン
        /// </summary>
        /// <param name="isUse">有効かどうか</param>
        /// <returns></returns>
        private IEnumerator ChildRecognitionCoroutine(bool isUse)
        {
            
            // Same inverted mapping as boost: toggle on sends 0 and, on success, stores false in
            // isisChildCheckEnabled.
            int isUseParam = (isUse) ? 0 : 1;
            if (PlayData.Instance.isOrganization){
                yield return StudyHomeController.Instance().isSettingApiData.SettingDict(isUseParam);
                if (StudyHomeController.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isisChildCheckEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
            else{
                yield return HomeManager.Instance().isSettingApiData.SettingDict(isUseParam);
                if (HomeManager.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isisChildCheckEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
        }

        /// <summary>
        /// 音声認識のON/OFF切り替えトグル押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void VoiceRecognitionSwitchingToggle_OnValueChanged(bool value)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            this.StartCoroutine(this.VoiceRecognitionCoroutine(value));
        }

        /// <summary>
        /// 音声認識ON/OFFコルーチン
        /// </summary>
        /// <param name="isUse">有効かどうか</param>
        /// <returns></returns>
        private IEnumerator VoiceRecognitionCoroutine(bool isUse)
        {
            // Toggle on sends 0 and, on success, stores false in
            // isVoiceRecognitionSwitchingEnabled; toggle off sends 1 and stores true.
            int isUseParam = (isUse) ? 0 : 1;
            if (PlayData.Instance.isOrganization)
            {
                yield return StudyHomeController.Instance().isSettingApiData.SettingVoice(isUseParam);
                if (StudyHomeController.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
            else
            {
                yield return HomeManager.Instance().isSettingApiData.SettingVoice(isUseParam);
                if (HomeManager.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = ((isUse) ? 0 : 1) == 1;    
                }
            }
        }

        private void WhisperSwitchingToggle_OnValueChanged()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Passes the currently stored flag rather than a new value, so every click requests
            // the flip.
            this.StartCoroutine(this.WhisperCoroutine(PlayData.Instance.IsUseWhisper));
        }

        private IEnumerator WhisperCoroutine(bool isUse)
        {
            // For example, IsUseWhisper false sends 1 and, on success, stores true.
            var isUseParam = (isUse) ? 0 :  1;
            if (PlayData.Instance.isOrganization)
            {
                yield return StudyHomeController.Instance().isSettingApiData.SettingWhisper(isUseParam);
                if (StudyHomeController.Instance().isSettingApiData.isSuccess)
                {
                    PlayData.Instance.IsUseWhisper = ((isUse) ? 0 : 1) == 1;
                }
            }
            else
            {
                yield return HomeManager.Instance().isSettingApiData.SettingWhisper(isUseParam);
                if (HomeManager.Instance().isSettingApiData.isSuccess)
                {
                    PlayData.Instance.IsUseWhisper = ((isUse) ? 0 : 1) == 1;    
                }
            }
            
            // Runs whether or not the request succeeded, so the animation follows the stored flag.
            // After a failed request it replays the unchanged state.
            m_whisperSwitchingToggleAnimator.Play(PlayData.Instance.IsUseWhisper ? "setting_toggle_on_anime" : "setting_toggle_off_anime");
        }
    }
}
