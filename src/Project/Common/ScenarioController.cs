using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Home;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ToolSystem.Base;
using ToolSystem.Gfx;
using ToolSystem.Net;
using ToolSystem.Util;

namespace Project.Common
{
    /// <summary>
    /// シナリオのコントラーラ
    /// </summary>
    public class ScenarioController : PrefabObjectBase
    {
        [SerializeField]
        TextAsset m_objfile = null;
        [SerializeField]
        UguiInfoComponent m_upperSpeak = null;
        [SerializeField]
        UguiInfoComponent m_underSpeak = null;
        [SerializeField]
        UguiInfoComponent m_footerButtons = null;
        [SerializeField]
        UguiInfoComponent m_sideMenu = null;
        [SerializeField]
        UguiInfoComponent m_emmyWindow = null;
        [SerializeField]
        UguiInfoComponent m_emmyFace = null;
        [SerializeField]
        UguiInfoComponent m_emmySign = null;
        [SerializeField]
        UguiInfoComponent m_emmyFrame = null;

        [SerializeField]
        Text m_emmyText = null;
        [SerializeField]
        Text m_speekerName = null;
        [SerializeField]
        Text m_upperTalkTextEn = null;
        [SerializeField]
        Text m_upperTalkTextJp = null;
        [SerializeField]
        Text m_underTalkText = null;

        [SerializeField]
        Button m_skipButton = null;
        /// <summary>
        /// SkipButtonStateChange acts only when this list holds exactly three parts; with any other
        /// count it changes nothing.
        /// </summary>
        [SerializeField]
        List<UguiInfoComponent> m_skipButtonPartsList = null;

        [SerializeField]
        private UguiInfoComponent m_micOnButton = null;
        [SerializeField]
        private UguiInfoComponent m_micOffButton = null;
        [SerializeField]
        private UguiInfoComponent m_micChangeEffect = null;
        [SerializeField]
        private UguiInfoComponent m_speakNow = null;
        [SerializeField]
        private UguiInfoComponent m_pushToTalk = null;
        [SerializeField]
        private UguiInfoComponent m_autoButton = null;
        [SerializeField]
        private UguiInfoComponent m_autoButtonColor = null;
        [SerializeField]
        private UguiInfoComponent m_autoButtonFrame = null;
        [SerializeField]
        private UguiInfoComponent m_autoButtonEffect = null;
        [SerializeField]
        private UguiInfoComponent m_autoButtonText = null;
        [SerializeField]
        private UguiInfoComponent m_autoButtonMark = null;
        [SerializeField]
        private UguiInfoComponent m_pushButton = null;
        [SerializeField]
        Button m_startToTalkButton = null;
        [SerializeField]
        Button m_endToTalkButton = null;
        [SerializeField]
        Button m_autoObjectButton = null;
        [SerializeField]
        Animator m_startToTalkAnimator = null;
        [SerializeField]
        Animator m_endToTalkAnimator = null;
        [SerializeField]
        Animator m_autoObjectAnimator = null;
        [SerializeField]
        private GameObject m_micWait = null;
        [SerializeField]
        private GameObject m_micSpeak = null;
        [SerializeField]
        private Animator m_micSpeakAnimator = null;
        [SerializeField]
        private GameObject m_mic = null;
        [SerializeField]
        private GameObject m_meterGage = null;
        /// <summary>
        /// Gauge segments in fill order. MetaerGage lights the first ones according to volume and
        /// divides by this count, so the list needs at least one entry.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_meterGageList = null;
        [SerializeField]
        private UguiInfoComponent m_pushButtonColor = null;
        [SerializeField]
        private UguiInfoComponent m_pushButtonFrame = null;
        [SerializeField]
        private UguiInfoComponent m_pushButtonEffect = null;
        [SerializeField]
        private UguiInfoComponent m_pushButtonText = null;
        [SerializeField]
        private UguiInfoComponent m_pushButtonMark = null;

        [SerializeField]
        UguiInfoComponent m_menuButton = null;
        [SerializeField]
        UguiInfoComponent m_logButton = null;
        [SerializeField]
        UguiInfoComponent m_retireButton = null;
        [SerializeField]
        UguiInfoComponent m_helpButton = null;

        [SerializeField]
        Button m_autoRecognitionButton = null;
        [SerializeField]
        GameObject m_autoButtonparent = null;
        [SerializeField]
        private Animator m_autoPopupAnimator = null;
        [SerializeField]
        private Button m_autoPopupOnButton = null;
        [SerializeField]
        private Button m_autoPopupOffButton = null;

        [SerializeField]
        UguiInfoComponent m_buttonSingleSampleVoice = null;
        /// <summary>
        /// Each button in this list plays the sample voice whose index equals its position in the
        /// list, as wired in Start.
        /// </summary>
        [SerializeField]
        List<UguiInfoComponent> m_buttonDoubleSampleVoice = null;
        /// <summary>
        /// Same rule as the two-button set: list position is the sample voice index passed to
        /// SpeakExampleButton_OnClick.
        /// </summary>
        [SerializeField]
        List<UguiInfoComponent> m_buttonTripleSampleVoice = null;

        [SerializeField]
        UguiInfoComponent m_eval = null;
        [SerializeField]
        GameObject m_evalPERFECT = null;
        [SerializeField]
        Image m_evalOncemoreImage = null;
        [SerializeField]
        Animator m_evalOncemoreAnimator = null;
        /// <summary>
        /// Indexed by EvalKind values, so the sprite order must follow that enum; EvaluationValid
        /// reads indexes 0 (oncemore) to 3 (EXCELLENT).
        /// </summary>
        [SerializeField]
        List<Sprite> m_evalSpriteList = null;

        [SerializeField]
        Animator m_miniCharaEvalAnimator = null;
        /// <summary>
        /// Indexed by EvalMiniCharaRank: pronunciation at 0, fluency at 1, impression at 2.
        /// </summary>
        [SerializeField]
        List<Image> m_miniCharaRankImageList = null;
        /// <summary>
        /// GetRankSprite indexes this list by EvalRankKind, so it needs five sprites ordered D, C,
        /// B, A, S. The expression and circle sprite lists follow the same rule.
        /// </summary>
        [SerializeField]
        List<Sprite> m_miniCharaRankSpriteList = null;
        [SerializeField]
        List<Image> m_miniCharaExpressionImageList = null;
        [SerializeField]
        List<Sprite> m_miniCharaExpressionPronunciationSpriteList = null;
        [SerializeField]
        List<Sprite> m_miniCharaExpressionFluencySpriteList = null;
        [SerializeField]
        List<Sprite> m_miniCharaExpressionImpressionSpriteList = null;
        [SerializeField]
        List<Image> m_miniCharaCircleImageList = null;
        [SerializeField]
        List<Sprite> m_miniCharaCircleSpriteList = null;

        [SerializeField]
        private UguiInfoComponent m_buttonSet = null;
        [SerializeField]
        private UguiInfoComponent m_recordingButton = null;
        [SerializeField]
        private UguiInfoComponent m_modelPlayButton = null;
        [SerializeField]
        private UguiInfoComponent m_recordPlayButton = null;
        
        /// <summary>
        /// SetQuestionIconSayagain indexes this list by the number of characters found, up to
        /// three, so it needs at least that many entries.
        /// </summary>
        [SerializeField]
        List<UguiInfoComponent> m_questionIcoSayagainList = null;

        /// <summary>
        /// Assigned only in OptionSetting, yet Start adds a listener to it, so OptionSetting has to
        /// run before Start.
        /// </summary>
        private LayoutUGUIToggle m_toggleMenuButton = null;
        /// <summary>
        /// Raised by both MicStateChange overloads after the mode flag and PlayData are updated;
        /// the argument is true for automatic recognition.
        /// </summary>
        public Action<bool> Callback_MicModeChange;

        private Project.Home.SettingApiData isSettingApiData;

        /// <summary>
        /// Records which of the two mic prompt icons is on screen, so ShowSpeakNow and
        /// ShowPushToTalk can ignore requests that would replay the state already shown.
        /// </summary>
        public enum SpeakIconStatus
        {
            non,
            SpeakNow,
            PushtoTalk,
        }

        /// <summary>
        /// Shared by ShowSpeakNow and ShowPushToTalk; starts at non to match the "non" animation
        /// set in OptionSetting.
        /// </summary>
        private SpeakIconStatus m_speakIconStatus = SpeakIconStatus.non;

        private ScenarioManager m_scenarioManager = null;
        /// <summary>
        /// Set when a release is accepted. It is cleared when ReleaseSpeakButton ends or the mic
        /// goes to justawait. While it is set, pointer down does nothing and further releases are
        /// dropped.
        /// </summary>
        private bool isPush = false;

        /// <summary>
        /// Flips only at the end of the MenuButton coroutine, after its 0.2 s wait, or at once in
        /// CloseMenu.
        /// </summary>
        private bool isMenuOpen = false;

        /// <summary>
        /// シナリオに入ったらtrue（クリックできなくなる）
        /// </summary>
        private bool m_isClick = false;
        /// <summary>
        /// Guard shared by model playback and recorded playback, so only one of them runs at a
        /// time.
        /// </summary>
        private bool isPlayVoice = false;

        /// <summary>
        /// Set by EmmyWindow and SetEmmyMotion and passed to the quest message when it is shown.
        /// </summary>
        private bool isShowEmmy = false;

        private bool isQuestMessage = false;

        /// <summary>
        /// Click-catching overlay behind the side menu; at most one exists, created in CreateFilter
        /// and destroyed in RemoveFilter.
        /// </summary>
        private GameObject m_blackFilter = null;
        /// <summary>
        /// Overlay behind the auto recognition popup; created per button press and destroyed when
        /// the popup closes.
        /// </summary>
        private GameObject m_autoButtonBlackFilter = null;

        #region マイクアイコンの色
        public enum MicColor
        {
            /// <summary>
            /// ChangeMicColor casts these values to int and formats them as two digits, so ok plays
            /// "00", listen "01", noListen "02" and wait "03". Reordering the enum changes which
            /// animation plays.
            /// </summary>
            ok,
            listen,//聞き取り中
            noListen,//聞き込み失敗
            wait,//聞き込みできない状態
        }
        #endregion
        #region マイクアイコンのマーク
        public enum MicMark
        {
            /// <summary>
            /// Formatted the same way by ChangeMicMark: ok "00", wait "01", non "02".
            /// </summary>
            ok,
            wait,
            non
        }
        #endregion
        // マイクアイコンのステータス
        public enum MicStatus
        {
            /// <summary>
            /// ChangeMicText formats these values as two digits, so speak plays "00" and non plays
            /// "06". The declaration order must match the text animation names.
            /// </summary>
            speak,//受付中
            listening,//聞き取り中
            justawait,//受付不可能な状態
            judging,//採点中
            auto,//自動認識
            push,//プッシュトーク
            non,//何もない
        }
        /// <summary>
        /// Starts at non, so the first ChangeMicStatus call with any other status always takes
        /// effect.
        /// </summary>
        private MicStatus m_micStatus = MicStatus.non;
        /// <summary>
        /// Overwritten from PlayData in MicOnOffButton_Init during Start; the true here only holds
        /// before that call.
        /// </summary>
        private bool isAutoMode = true;


        private enum EvalKind
        {
            /// <summary>
            /// Values index m_evalSpriteList in EvaluationValid.
            /// </summary>
            oncemore,
            Nice,
            Great,
            EXCELLENT,
            PERFECT,
        }
        private enum EvalMiniCharaRank
        {
            /// <summary>
            /// Values index the rank and circle image lists of the mini character panel.
            /// </summary>
            Pronunciation,
            Fluency,
            Impression,
        }
        private enum EvalRankKind
        {
            /// <summary>
            /// Values index the sprite lists in GetRankSprite, from D at 0 to S at 4.
            /// </summary>
            D,
            C,
            B,
            A,
            S,
        }
        private enum EvalMiniCharaExpressionKind
        {
            /// <summary>
            /// Values 0 to 2 name the three expression image slots, which EvaluationMiniCharaValid
            /// fills from the pronunciation, fluency and impression lists in that order.
            /// </summary>
            Sad,
            Laugh,
            Smile,
        }
        private AudioClip recordingAudioClip ;
        /// <summary>
        /// Starts true, so RecordingButton_OnClick ignores clicks until InitRecordingButton sets it
        /// to false.
        /// </summary>
        public bool isRecording = true;
        /// <summary>
        /// Cleared in Start for SpeakingCheck role play. SetButtonInteractable checks it on every
        /// call, so later enabling never turns the log button back on.
        /// </summary>
        private bool _isLog = true;

        /// <summary>
        /// Replaced in Start by the component on the instantiated message prefab.
        /// </summary>
        private QuestMessageController m_questMessageCtr = new QuestMessageController();
        public bool IsClick { get { return m_isClick; } set { m_isClick = value; } }

        /// <summary>Julius起動時にサーバー接続が出来ず起動に失敗した場合はtrue</summary>
        public bool IsJuliusRestart = true;

        /// <summary>Juliusの再起動成功時にtrue</summary>
        public bool isRestartJulius = false;

        /// <summary>正解した可能性があるこのタイミングでは次の話者にわたっている可能性がある</summary>
        public bool IsCorrect = false;

        /// <summary>評価画面を開いているときにボタンを取っている可能性があるため</summary>
        public bool IsEvaluating = false;

        /// <summary>ぽーずにしたときにボタン取り直しが必要</summary>
        public bool isPause = false;

        /// <summary>押しっぱの状態のまま評価画面に遷移した時</summary>
        private bool isAutoStop = false;

        /// <summary>アプリがフォーカスを失っているときに再度取り直し済みかどうかを判定する</summary>
        public bool isLostFocus { get; private set; }

        /// <summary>
        /// ポーズ時のシナリオ処理
        /// </summary>
        /// <param name="pauseStatus"></param>
        void OnApplicationPause(bool pauseStatus)
        {
            //詳細説明時はフォーカスを失わないので処理しない
            if (PlayData.Instance.IsSolvitraFlag)
            {
                return;
            }
            // Unity passes true on pause and false on resume. While the recognizer is Non or
            // Initialize, both paths return here, so no restart is queued and isLostFocus stays
            // false.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Non || JuliusManager.GetStatus() == JuliusManager.Status.Initialize)
            {
                return;
            }

            if (pauseStatus)
            {
                //音声取得前に戻ると遷移が行われないため
                if (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
                {
                    // The recognizer is stopped on pause. In press-to-talk mode with the start
                    // button hidden (a press in progress), the start button is shown again and
                    // isPause is set, so the next ChangeMicStatus(judging) leaves the mic UI alone
                    // and only clears isPause.
                    JuliusManager.Instance.Stop(false);
                    if (!isAutoMode && !m_startToTalkButton.gameObject.activeSelf)
                    {
                        StartTalkButtonActive(true);
                        isPause = true;
                    }
                    // The restart duty is split by mode: auto mode marks isRestartJulius for
                    // LostFocusCheck, and press-to-talk mode sets the ScenarioManager flag
                    // isRestartPushToTalk instead.
                    isRestartJulius = isAutoMode;
                    m_scenarioManager.isRestartPushToTalk = !isAutoMode;                    
                }
            }else if (isRestartJulius)
            {
                // On resume with a restart pending, the mic shows that it does not accept input
                // and the menu toggle stays disabled until LostFocusCheck restores them.
                ChangeMicStatus(MicStatus.justawait);
                m_toggleMenuButton.SetValid(false);
            }

            if (!pauseStatus)
            {
                // Set on every resume that got past the early returns; Update then calls
                // LostFocusCheck each frame until that method clears the flag.
                isLostFocus = true;
            }
        }
        /// <summary>
        /// シーン開始時のオプション設定
        /// </summary>
        public override void OptionSetting()
        {
            // Start adds a listener to this toggle, so this method must run before Start.
            m_toggleMenuButton = m_menuButton.GetComponent<LayoutUGUIToggle>();
            m_toggleMenuButton.Toggle.isOn = true;

            // Both prompt icons start in "non", which matches m_speakIconStatus being non.
            m_speakNow.View.StartAnimGoStop("non");
            m_pushToTalk.View.StartAnimGoStop("non");
        }

        /// <summary>
        /// scenarioController初期化
        /// </summary>
        private void Start()
        {
            // Added at runtime; the auto popup handlers use its SettingVoice coroutine to store
            // the voice recognition setting.
            isSettingApiData = gameObject.AddComponent<SettingApiData>();

            //フォント設定
            foreach (Text t in this.GetComponentsInChildren<Text>(true))
            {
                // Every child Text, active or not, whose object name contains "jpn" gets a fixed
                // RGB colour. Each such Text must also carry a UguiInfoComponent, because
                // GetComponent is dereferenced directly.
                if (t.gameObject.name.Contains("jpn"))
                {
                    t.GetComponent<UguiInfoComponent>().View.Col = new Color(69f / 255f, 56f / 255f, 55f / 255f);
                }
            }

            // Question icon views start disabled; the call to StartCoQestionIconSayagain further
            // down re-enables them but places them far away.
            foreach (UguiInfoComponent questionIco in m_questionIcoSayagainList)
            {
                questionIco.View.enabled = false;
            }
            //シナリオコントローラ
            m_scenarioManager = transform.root.GetComponent<ScenarioManager>();

            // Snapshot of the voice setting at scene start; the popup handlers compare against it
            // before calling SettingVoice.
            PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            m_skipButton.onClick.AddListener(() => this.SkipButton_OnClick());

            // Both mic buttons run the same handler, which flips the current mode rather than
            // forcing it on or off.
            m_micOnButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => this.MicOnOffButton_OnClick());
            m_micOffButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => this.MicOnOffButton_OnClick());
            
            m_toggleMenuButton.onClick.AddListener(() => { MenuButton_OnClick(); });
            m_logButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { LogButton_OnClick(); });
            m_retireButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RetireButton_OnClick(); });
            m_helpButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { HelpButton_OnClick(); });

            // The auto recognition button opens a popup; its on and off buttons set the mode
            // explicitly.
            m_autoRecognitionButton.onClick.AddListener(() => { AutoButton_OnClick(); });
            m_autoPopupOnButton.onClick.AddListener(() => { AutoPopupOnButton_OnClick(); });
            m_autoPopupOffButton.onClick.AddListener(() => { AutoPopupOffButton_OnClick(); });

            m_recordingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordingButton_OnClick(); });
            m_modelPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { ModelPlayButton_OnClick(); });
            m_recordPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordPlayButton_OnClick(); });

            // QuestMessagePrefabの登録処理
            GameObject resource = ResourceAccessor.GetPrefab("oth_message_layout_root", m_emmyWindow.transform.parent);
            // The quest message controller comes from a prefab instantiated under the helper
            // window's parent. FontUpdate, called at the end of Start, pushes the font level into
            // it.
            m_questMessageCtr = resource.GetComponent<QuestMessageController>();

            // The push button reacts to press and release separately through an EventTrigger,
            // while the start and end buttons react to clicks.
            EventTrigger pushButton = m_pushButton.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry push = new EventTrigger.Entry();
            push.eventID = EventTriggerType.PointerDown;
            push.callback.AddListener((x) => SpeakButton_OnPointerDown());
            pushButton.triggers.Add(push);
            EventTrigger.Entry release = new EventTrigger.Entry();
            release.eventID = EventTriggerType.PointerUp;
            release.callback.AddListener((x) => SpeakButton_OnPointerUp());
            pushButton.triggers.Add(release);

            // With the start/end button layout, a click on start acts as a press and a click on
            // end acts as a release.
            m_startToTalkButton.onClick.AddListener(SpeakButton_OnPointerDown);
            m_endToTalkButton.onClick.AddListener(() => SpeakButton_OnPointerUp());
            // When JuliusManager invokes StopJuliusAction, the release handler runs with isRelease
            // false. That only records isAutoStop and does not start ReleaseSpeakButton.
            JuliusManager.Instance.StopJuliusAction = () => SpeakButton_OnPointerUp(false);

            // These animators' objects are switched on and off during mode and button swaps.
            // keepAnimatorStateOnDisable keeps their state instead of resetting it on each
            // reactivation.
            m_startToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_endToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_autoObjectAnimator.keepAnimatorStateOnDisable = true;
            m_micSpeakAnimator.keepAnimatorStateOnDisable = true;
            // 親のCanvasに位置を合わせる
            m_autoPopupAnimator.transform.SetParent(this.transform.parent.parent);
            // Moved two levels up and to the last sibling so the popup draws above the other
            // children of that parent.
            m_autoPopupAnimator.transform.SetAsLastSibling();

            //サンプル音声ボタン
            m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(0); });//サンプル音声1個用
            // idx is copied on each iteration because the lambda would otherwise capture the
            // shared loop variable, and every button would then use its final value.
            for (int i = 0; i < m_buttonDoubleSampleVoice.Count; i++)
            {
                int idx = i;
                m_buttonDoubleSampleVoice[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(idx); });//サンプル音声2個用
            }
            for (int i = 0; i < m_buttonTripleSampleVoice.Count; i++)
            {
                int idx = i;
                m_buttonTripleSampleVoice[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(idx); });//サンプル音声3個用
            }
            // 未使用のアニメーションを再生させないように、すべて止める
            m_upperSpeak.View.StartAnimGoStop("st_wait", "st_stop");

            //スピーキングチェックアプリではアンダートークを開始時から出さない
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
            {
                // In role-play training, the SpeakingCheck and OPPT types start with the lower
                // talk window disabled. Every other case plays the same wait/stop pair as the
                // upper window.
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck || 
                    PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
                {
                    m_underSpeak.View.enabled = false;
                }
                else
                {
                    m_underSpeak.View.StartAnimGoStop("st_wait", "st_stop");
                }
            }
            else
            {
                m_underSpeak.View.StartAnimGoStop("st_wait", "st_stop");
            }


            // The first call only enables the question icons and moves them off to Y 10000; it
            // neither waits nor shows them.
            StartCoQestionIconSayagain(true);

            // The mode is read from PlayData before ChangeMicStatus(justawait), so that call hides
            // the prompt icon of the right mode. The mic buttons then stay greyed until something
            // enables them.
            MicOnOffButton_Init();
            ChangeMicStatus(MicStatus.justawait);
            MicButtonSetValid(false);

            m_footerButtons.View.StartAnimGoStop("st_wait", "st_stop");//スキップボタンはシナリオを中断したときにトークウィンドウが見えてしまうので消しておく

            m_sideMenu.View.StartAnimGoStop("st_wait", "st_stop");

            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
            {
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                {
                    // SpeakingCheck role play turns the log off for the whole scene; the next line
                    // applies it to the button at once.
                    _isLog = false;
                }
            }
            m_logButton.GetComponent<LayoutUGUIButton>().SetValid(_isLog);

            // Runs last so the quest message controller fetched above already exists when its font
            // level is set.
            FontUpdate();
        }

        /// <summary>
        /// LateUpdate
        /// </summary>
        private void LateUpdate()
        {
            // Runs after all Update calls each frame. The auto button group takes the retire
            // button's x position; y and z keep their values.
            var pos = m_autoButtonparent.transform.position;
            pos.x = m_retireButton.transform.position.x;
            m_autoButtonparent.transform.position = pos;
        }

        /// <summary>
        /// フォーカス復帰後の確認
        /// </summary>
        void Update()
        {
            if (isLostFocus)
            {
                LostFocusCheck();
            }
        }

        /// <summary>
        /// 教材の種類に応じてフォント設定を行う
        /// </summary>
        void FontUpdate()
        {
            // Each content case maps to its Font_Ctr level. GIVEEXAMPLE and any unlisted case
            // return before a font is set, leaving the texts as authored.
            int noteTextLevel = 0;
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    noteTextLevel = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                    noteTextLevel = Font_Ctr.FNSC_READING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
                    noteTextLevel = Font_Ctr.FNSC_PICTURE;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
                    noteTextLevel = Font_Ctr.FNSC_NUMBER;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
                    noteTextLevel = Font_Ctr.FNSC_PRONUNCIATION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
                    noteTextLevel = Font_Ctr.FNSC_TRANSLATION_WORDS;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
                    noteTextLevel = Font_Ctr.FNSC_TRANSLATION_SENTENS;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    noteTextLevel = Font_Ctr.FNSC_TOEIC_QUIZ_1;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                    noteTextLevel = Font_Ctr.FNSC_TOEIC_QUIZ_2;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    noteTextLevel = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    noteTextLevel = Font_Ctr.FNSC_INTERVIEW;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
                    return;
                default:
                    return;
            }

            // 各テキストにフォントサイズなどを設定する
            Font_Ctr.Instance.SetFontParam(GetUpperTalkTextJp(), noteTextLevel, Font_Ctr.LOC_UP_WINDOW_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetUpperTalkTextEn(), noteTextLevel, Font_Ctr.LOC_UP_WINDOW_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetSpeekerText(), noteTextLevel, Font_Ctr.LOC_UP_WINDOW_NAME, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetEmmyText(), noteTextLevel, Font_Ctr.LOC_DOWN_MESSAGE, Font_Ctr.FontType.AUTO);
            m_questMessageCtr.SetFontInfo(noteTextLevel);
        }

        /// <summary>
        /// アプリがフォーカスを失われたときの処理
        /// </summary>
        private void LostFocusCheck()
        {
            //Juliusの再起動が必要な時、再起動を行う
            if (isRestartJulius)
            {
                // StartJulius reports whether the start began. On false the flag stays set and,
                // because isLostFocus is still true, the attempt repeats next frame. On success
                // the mic is not restored in this frame; the auto branch does that on a later
                // frame once the status reaches Start.
                if(JuliusManager.Instance.StartJulius())
                {
                    Debug.Log("Juliusの起動開始");
                    isRestartJulius = false;
                }
            }
            else
            {
                //自動認識モードか？
                if(IsAutoMode())
                {
                    // In automatic mode the mic is only restored once Julius has reached Start.
                    // Until then the flag stays set, so the check runs again next frame.
                    if (JuliusManager.GetStatus() == JuliusManager.Status.Start)
                    {
                        ChangeMicStatus(MicStatus.auto);
                        m_toggleMenuButton.SetValid(true);
                        isLostFocus = false;
                    }
                }
                else
                {
                    // Press-to-talk needs no running recognizer here, so the mic returns to push
                    // at once and the check ends.
                    ChangeMicStatus(MicStatus.push);
                    m_toggleMenuButton.SetValid(true);
                    isLostFocus = false;
                }
            }
        }
        /// <summary>
        /// マイクON/OFFを初期化
        /// </summary>
        public void MicOnOffButton_Init()
        {
            // Both buttons are locked while their variants are set and unlocked at the end, the
            // same pattern the click path uses.
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            isAutoMode = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;
            // Two visual variants are used: "00" in auto mode and "01" in press-to-talk, applied
            // to both mic buttons, the push button and the auto button. The view of the current
            // mode's button gets st_wait_k01 on all its children.
            var afterAbs = (isAutoMode ? m_micOnButton.View : m_micOffButton.View) as AbsoluteLayout;
            m_micOnButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            afterAbs.StartAllAnimGoStop("st_wait_k01");
            m_pushButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            m_autoButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            
            // Only one talk control is visible per mode. The auto object is shown in auto mode but
            // its Button component is disabled, so it takes no clicks.
            this.m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            this.m_autoObjectButton.gameObject.SetActive(isAutoMode);
            this.m_autoObjectButton.enabled = false;
            // isMicOn mirrors the mode at start; the mic states later switch it on and off.
            this.m_scenarioManager.isMicOn = isAutoMode;
            Debug.Log(this.m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
        }

        private bool IsMicOnOffChange = false;
        /// <summary>
        /// マイクON / OFFボタン押下時の挙動
        /// </summary>
        public void MicOnOffButton_OnClick()
        {
            // Clicks are dropped while a change coroutine runs; both MicStateChange overloads
            // clear this flag at their end.
            if(IsMicOnOffChange)
            {
                return;
            }

            IsMicOnOffChange = true;
            StartCoroutine(MicStateChange());
        }
        /// <summary>
        /// マイクON / OFFボタン押下時
        /// 内部パラメータ変更
        /// </summary>
        /// <returns></returns>
        IEnumerator MicStateChange()
        {
            bool IsRestart = false;
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            // A running mic (push or auto) is stopped first and remembered for restart. In other
            // states the mode flips without touching the recognizer.
            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
                IsRestart = true;
                ChangeMicStatus(MicStatus.justawait);
                yield return m_scenarioManager.StopJulius();
            }

            // Flipped in memory and in PlayData only after the recognizer has stopped, so any
            // restart below uses the new mode.
            this.isAutoMode = !isAutoMode;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isAutoMode;

            //アニメーション遷移
            m_micChangeEffect.View.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
            var beforeAbs = (isAutoMode ? m_micOffButton.View : m_micOnButton.View) as AbsoluteLayout;
            var afterAbs = (isAutoMode ? m_micOnButton.View : m_micOffButton.View) as AbsoluteLayout;
            // The outgoing button finishes its animation before both buttons switch variant, so
            // the swap is not visible halfway through.
            beforeAbs.StartAllAnimGoStop("go_bot_mic_off_k01", "st_bot_mic_off_k01");
            while (beforeAbs.IsPlayingAll())
            {
                yield return null;
            }
            m_micOnButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            afterAbs.StartAllAnimGoStop("st_wait_k01");

            if(Callback_MicModeChange != null)
            {
                Callback_MicModeChange(isAutoMode);
            }

            // A restart happens only if the scenario is still in its Speak phase after the stop.
            // Auto mode restarts the recognizer; press-to-talk only shows the push state and waits
            // for the next press.
            if (IsRestart && m_scenarioManager.GetScenarioStatus() == ScenarioManager.Status.Speak)
            {
                if(isAutoMode)
                {
                    m_scenarioManager.StartJulius();
                    ChangeMicStatus(MicStatus.auto);
                }else
                {
                    ChangeMicStatus(MicStatus.push);
                }
                
            }
            m_pushButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            m_autoButton.View.StartAnimGoStop(isAutoMode ? ("00") : ("01"));
            // isMicOn follows the new mode even when no restart happened.
            this.m_scenarioManager.isMicOn = isAutoMode;
            Debug.Log(this.m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            IsMicOnOffChange = false;
        }

        /// <summary>
        /// マイク切り替えイベントが通知された時の動作
        /// </summary>
        /// <returns></returns>
        IEnumerator MicStateChange(bool value)
        {
            // Popup path: it sets an explicit mode and skips the mic button animations, but runs
            // the same stop and restart sequence as the click path.
            bool IsRestart = false;
            //押しっぱと自動認識は再起動の対象
            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
                IsRestart = true;
                ChangeMicStatus(MicStatus.justawait);
                yield return m_scenarioManager.StopJulius();
            }

            this.isAutoMode = value;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = value;
            
            if (Callback_MicModeChange != null)
            {
                Callback_MicModeChange(isAutoMode);
            }

            if (IsRestart && m_scenarioManager.GetScenarioStatus() == ScenarioManager.Status.Speak)
            {
                if (isAutoMode)
                {
                    m_scenarioManager.StartJulius();
                    ChangeMicStatus(MicStatus.auto);
                }
                else
                {
                    ChangeMicStatus(MicStatus.push);
                }

            }

            // This path also switches the visibility of the start button and the auto object to
            // the new mode.
            this.m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            this.m_autoObjectButton.gameObject.SetActive(isAutoMode);
            this.m_scenarioManager.isMicOn = isAutoMode;
            Debug.Log(this.m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");
            IsMicOnOffChange = false;
        }

        /// <summary>
        /// マイク受付中表示の切り替え
        /// 自動認識の場合、常にtrue
        /// 押しっぱの場合、押している間のみtrue
        /// </summary>
        /// <param name="isIn">アニメーション状態: true => 表示  false => 閉じる</param>
        public IEnumerator ShowSpeakNow(bool isIn)
        {
            // Skips when asked to show while SpeakNow is already up, or to hide while nothing is
            // up. Example: with PushtoTalk showing, ShowSpeakNow(false) still runs, sets the
            // status to non and plays the out animation on the speak-now view.
            if (!(m_speakIconStatus == SpeakIconStatus.SpeakNow && isIn) && !(m_speakIconStatus == SpeakIconStatus.non && !isIn))
            {
                m_speakIconStatus = isIn ? SpeakIconStatus.SpeakNow : SpeakIconStatus.non;
                Debug.Log("Speak Now! を" + (isIn ? "出す" : "しまう"));
                // Both icon views switch to variant "00" before the speak-now view animates;
                // ShowPushToTalk uses "01" in the same way.
                m_speakNow.View.StartAnimGoStop("00");
                m_pushToTalk.View.StartAnimGoStop("00");
                yield return this.SetSpeakAnimation(m_speakNow, isIn);
            }
        }


        /// <summary>
        /// マイク押しっぱ受付中表示の切り替え
        /// 自動認識の場合、常にtrue
        /// 押しっぱの場合、押している間のみtrue
        /// </summary>
        /// <param name="isIn">アニメーション状態: true => 表示  false => 閉じる</param>
        public IEnumerator ShowPushToTalk(bool isIn)
        {
            if (!(m_speakIconStatus == SpeakIconStatus.PushtoTalk && isIn) && !(m_speakIconStatus == SpeakIconStatus.non && !isIn))
            {
                // Same guard and status rule as ShowSpeakNow, but for the PushtoTalk value.
                m_speakIconStatus = isIn ? SpeakIconStatus.PushtoTalk : SpeakIconStatus.non;
                Debug.Log("Push to Talk! を" + (isIn ? "出す" : "しまう"));
                m_speakNow.View.StartAnimGoStop("01");
                m_pushToTalk.View.StartAnimGoStop("01");
                yield return this.SetSpeakAnimation(m_pushToTalk, isIn);
            }
        }

        /// <summary>
        /// マイク認識コンポーネントのアニメーションだけ担当
        /// </summary>
        /// <param name="comp"></param>
        /// <param name="isIn"></param>
        /// <returns></returns>
        private IEnumerator SetSpeakAnimation(UguiInfoComponent comp, bool isIn)
        {
            // On show, it waits for the in animation on all children before starting the logo/loen
            // loop. On hide, it waits for the out animation and then parks both icons in "non".
            var abs = comp.View as AbsoluteLayout;
            if (isIn)
            {
                abs.StartAllAnimGoStop("go_in", "st_in");
                while (abs.IsPlayingAll())
                {
                    yield return null;
                }

                abs.StartAllAnimLoop("logo", "loen");
            }
            else
            {
                abs.StartAllAnimGoStop("go_out", "st_out");
                while (abs.IsPlayingAll())
                {
                    yield return null;
                }

                m_speakNow.View.StartAnimGoStop("non");
                m_pushToTalk.View.StartAnimGoStop("non");
            }
        }



        /// <summary>
        /// 押しっぱ時の処理
        /// </summary>
        public void SpeakButton_OnPointerDown()
        {
            // A press starts recording only in the scenario's Speak phase, with the mic in push
            // state and no release still being processed.
            if (this.m_scenarioManager.GetScenarioStatus() == ScenarioManager.Status.Speak
                && this.m_micStatus == MicStatus.push 
                && !isPush)
            {
                Debug.Log("押しっぱ");
                // ChangeMicStatus(speak) also starts the start-to-end button swap; the recognizer
                // is started after that, and isMicOn is set by hand.
                ChangeMicStatus(MicStatus.speak);
                m_scenarioManager.StartJulius();
                m_scenarioManager.isMicOn = true;
            }
        }

        /// <summary>
        /// 離した時の処理
        /// </summary>
        public void SpeakButton_OnPointerUp(bool isRelease = true)
        {
            // Called with false from StopJuliusAction. With no release in progress it sets
            // isAutoStop, which the push case of ChangeMicStatus later uses to bring back the
            // start button.
            if (!isRelease)
            {
                if(!isPush)
                {
                    isAutoStop = true;
                }
                return;
            }
            // Only a speak or listening mic can be released; isPush makes a second release from
            // the same press do nothing.
            if (m_micStatus == MicStatus.speak || m_micStatus == MicStatus.listening)
            {
                if (!isPush)
                {
                    isPush = true;
                    StartCoroutine(ReleaseSpeakButton());
                }               
            }
        }
        private IEnumerator ReleaseSpeakButton()
        {
            // Waits one frame. A ChangeMicStatus(justawait) issued in the meantime clears isPush,
            // and the release is then dropped here.
            yield return null;
            if (!isPush)
            {
                yield break;
            }
            Debug.Log("EventTime:SpeechStop_" + DateTime.Now);
            JuliusManager.Instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStop, DateTime.Now);
            // Recognition status means speech was captured. IsJuliusRestart is cleared so the push
            // case will not re-enable the talk buttons, the mic shows judging, and the coroutine
            // waits until the recognizer is back at Initialize.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                IsJuliusRestart = false;
                ChangeMicStatus(MicStatus.judging);
                //初期化処理を待ってからフラグを影響で切り替える
                yield return StartCoroutine(m_scenarioManager.StopJulius());
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
            }
            else
            {
                //自動認識がOnならJuliusManager.Status.Startまで待つ
                while (m_scenarioManager.GetScenarioStatus() == ScenarioManager.Status.Speak && JuliusManager.GetStatus() != JuliusManager.Status.Start)
                {
                    yield return null;
                }
                yield return StartCoroutine(m_scenarioManager.StopJulius());

                ChangeMicStatus(MicStatus.push);
            }

            // The end-to-start swap waits inside until IsJuliusRestart is true again, so after a
            // captured answer the start button stays hidden until then.
            StartCoroutine(StartEndTalkButtonChange(true));

            isPush = false;
            Debug.Log("離した");
            // Cleared after every release, matching the true set on press.
            this.m_scenarioManager.isMicOn = false;
        }

        /// <summary>
        /// マイク状態のデフォルトを設定
        /// </summary>
        public void SetDefaultMicStatus()
        {
            // Picks auto or push from the current mode; used after sample playback and by
            // ReStartJulius.
            if (isAutoMode)
            {
                ChangeMicStatus(MicStatus.auto);
            }
            else
            {
                ChangeMicStatus(MicStatus.push);
            }
        }

        /// <summary>
        /// <para>マイク有効をON(true)/OFF(false)する</para>
        /// </summary>
        /// <param name="value"></param>
        public void MicButtonSetValid(bool value)
        {
            // Both buttons get the same validity, but only the current mode's button is tinted:
            // the active colour when enabled, the wait colour when disabled.
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            if(value)
            {
                if (isAutoMode)
                {
                    m_micOnButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_ACTIVE_COLOR);
                }
                else
                {
                    m_micOffButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_ACTIVE_COLOR);
                }
            }
            else
            {
                if (isAutoMode)
                {
                    m_micOnButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_WAIT_COLOR);
                }
                else
                {
                    m_micOffButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_WAIT_COLOR);
                }
            }
        }

        /// <summary>
        /// マイク状態を切り替える
        /// </summary>
        /// <param name="status"></param>
        public void ChangeMicStatus(MicStatus status)
        {
            // A call with the status already held does nothing, so repeats replay no animations.
            // State-specific steps, such as the IsJuliusRestart branch of push, run only on an
            // actual change.
            if(m_micStatus != status)
            {
                m_micStatus = status;
                Debug.Log(m_micStatus.ToString() + "にする！");
                switch (status)
                {
                    case MicStatus.speak:
                        // Speak locks the other buttons, shows the ok look at zero volume and
                        // starts the start-to-end swap, which turns on the mic visuals.
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.ok);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0);
                        StartCoroutine(StartEndTalkButtonChange(false));
                        Debug.LogWarning("受付中-----------------------------------");
                        break;
                    case MicStatus.listening:
                        // Listening keeps the buttons locked and hides the wait and speak images.
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.listen);
                        ChangeMicMark(MicMark.ok);
                        MicStatusChange(false);
                        Debug.LogWarning("聞き取り中-----------------------------------");
                        break;
                    case MicStatus.justawait:
                        // Hides the prompt icon that belongs to the current mode.
                        if (isAutoMode)
                        {
                            StartCoroutine(ShowSpeakNow(false));
                        }
                        else
                        {
                            StartCoroutine(ShowPushToTalk(false));
                        }

                        // Clearing isPush here lets a pending ReleaseSpeakButton drop the release
                        // after its first frame.
                        if (isPush)
                        {
                            isPush = false;
                        }

                        if (m_scenarioManager.isMicOn)
                        {
                            m_scenarioManager.isMicOn = false;
                        }
                        // The push button is disabled, and SetButtonInteractable(true) is followed
                        // by turning skip, sample voice and mic buttons back off. That leaves
                        // menu, log (where allowed), retire, help and auto recognition usable,
                        // with the talk controls non-interactable and the mic hidden.
                        m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                        SetButtonInteractable(true);
                        m_skipButton.interactable = false;
                        m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().SetValid(false);      // サンプル音声ボタン
                        foreach (UguiInfoComponent buttonDouble in m_buttonDoubleSampleVoice)
                        {
                            buttonDouble.GetComponent<LayoutUGUIButton>().SetValid(false);              //サンプル音声ボタン
                        }
                        foreach (UguiInfoComponent buttonTriple in m_buttonTripleSampleVoice)
                        {
                            buttonTriple.GetComponent<LayoutUGUIButton>().SetValid(false);              //サンプル音声ボタン
                        }
                        MicButtonSetValid(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.wait);
                        ChangeMicMark(MicMark.non);
                        ChangeMicVolume(0);
                        TalkButtonActive(false);
                        MicStatusChange(false);
                        MicActiveChange(false);
                        Debug.LogWarning("受付不可-----------------------------------");
                        break;
                    case MicStatus.judging:
                        // When the pause handler has set isPause, judging changes no UI and only
                        // clears the flag, keeping the start button the pause restored.
                        if (!isPause)
                        {
                            SetButtonInteractable(false);
                            ChangeMicText(status);
                            ChangeMicColor(MicColor.listen);
                            ChangeMicMark(MicMark.ok);
                            ChangeMicVolume(0);
                            TalkButtonActive(false);
                            MicStatusChange(true);
                            MicActiveChange(false);

                            Debug.LogWarning("採点中-----------------------------------");
                        }
                        isPause = false;
                        break;
                    case MicStatus.auto:
                        // Auto shows the speak-now icon, enables buttons, switches isMicOn on and
                        // shows the mic with its speak image.
                        this.StartCoroutine(this.ShowSpeakNow(true));    // 呼び出しっぱなしでいい部分はコルーチンのまま
                        SetButtonInteractable(true);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.ok);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0);
                        if (!this.m_scenarioManager.isMicOn)
                        {
                            this.m_scenarioManager.isMicOn = true;
                        }
                        TalkButtonActive(true);
                        MicStatusChange(true, false);
                        MicActiveChange(true);
                        Debug.LogWarning("自動認識中-----------------------------------");
                        break;
                    case MicStatus.push:
                        StartCoroutine(ShowPushToTalk(true));    // 呼び出しっぱなしでいい部分はコルーチンのまま
                        // Push enables the push button and the other buttons, and resets the look
                        // to ok at zero volume.
                        m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
                        SetButtonInteractable(true);
                        
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.ok);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0);
                        // While IsJuliusRestart is false (cleared by ReleaseSpeakButton after a
                        // captured answer), push updates only the text, colour, mark and volume.
                        // The talk controls, mic visuals and IsCorrect reset are left untouched.
                        if (IsJuliusRestart)
                        {
                            IsCorrect = false;
                            TalkButtonActive(true);
                            // The mic and its speak image are turned on only if the end button or
                            // the auto object is already visible.
                            if (m_endToTalkButton.gameObject.activeSelf || m_autoObjectButton.gameObject.activeSelf)
                            {
                                MicStatusChange(true, false);
                                MicActiveChange(true);                                
                            }
                            // After an automatic stop the start button is shown again and both mic
                            // images are hidden; isAutoStop is cleared afterwards whether or not
                            // it was set.
                            if (isAutoStop)
                            {
                                StartTalkButtonActive(true);
                                MicStatusChange(false, false);
                            }
                            isAutoStop = false;
                            Debug.LogWarning("押下可能-----------------------------------");
                        }
                        break;
                    case MicStatus.non:
                    default:
                        break;
                }
            }
        }

        private void TalkButtonActive(bool isActive)
        {
            // All three talk controls share one interactable value.
            m_startToTalkButton.interactable = isActive;
            m_endToTalkButton.interactable = isActive;
            m_autoObjectButton.interactable = isActive;
        }

        public IEnumerator StartEndTalkButtonChange(bool isStart)
        {
            // Does nothing in auto mode, which uses no start/end buttons.
            if (isAutoMode)
            {
                yield break;
            }
            if (!isStart)
            {
                if (!m_startToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }
                // A frame is yielded after Play because the animator reports the new state's
                // normalizedTime only from its next update. WaitWhile then waits until that value
                // reaches 1, one full playthrough.
                m_startToTalkAnimator.Play("Start_out");
                yield return null;
                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

                this.m_startToTalkButton.gameObject.SetActive(isStart);
                this.m_endToTalkButton.gameObject.SetActive(!isStart);
                this.m_endToTalkButton.interactable = true;
                m_endToTalkAnimator.Play("End_in");
                // The end button's component stays disabled while End_in plays, so it cannot be
                // clicked halfway through the animation.
                m_endToTalkButton.enabled = false;
                MicActiveChange(true);
                MicStatusChange(true, false);
                yield return null;
                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
                this.m_endToTalkButton.enabled = true;
            }
            else
            {
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }
                MicActiveChange(false);
                MicStatusChange(false, true);
                // Before the end button leaves, the swap waits for IsJuliusRestart to become true.
                if (!IsJuliusRestart)
                {
                    yield return new WaitWhile(() => !IsJuliusRestart);
                }
                m_endToTalkAnimator.Play("End_out");
                yield return null;
                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
                this.m_endToTalkButton.enabled = true;
                this.m_startToTalkButton.gameObject.SetActive(isStart);
                this.m_endToTalkButton.gameObject.SetActive(!isStart);
                this.m_startToTalkButton.interactable = true;
                m_startToTalkAnimator.Play("Start_in");
                // The start button stays disabled until Start_in has played through.
                m_startToTalkButton.enabled = false;
                MicActiveChange(false);
                MicStatusChange(false, true);
                yield return null;
                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
                this.m_startToTalkButton.enabled = true;
                // If IsCorrect was set while waiting, the talk controls are left non-interactable
                // after the swap and the flag is reset.
                if (IsCorrect)
                {
                    TalkButtonActive(false);
                    IsCorrect = false;
                }
            }
        }

        public void StartTalkButtonActive(bool isActive)
        {
            if (isAutoMode)
            {
                return;
            }

            // An immediate swap without the out animation; used after a pause and after an
            // automatic stop.
            this.m_startToTalkButton.gameObject.SetActive(isActive);
            this.m_endToTalkButton.gameObject.SetActive(!isActive);
            this.m_startToTalkButton.interactable = true;
            m_startToTalkAnimator.Play("Start_in");
            MicActiveChange(false);
            MicStatusChange(false, true);
        }
        private void MicStatusChange(bool isAllActive, bool isMicWait = true)
        {
            // isAllActive false hides both images; true shows exactly one: the wait image when
            // isMicWait is true, the speak image otherwise.
            if (!isAllActive)
            {
                m_micWait.SetActive(false);
                m_micSpeak.SetActive(false);
            }
            else
            {
                m_micWait.SetActive(isMicWait);
                m_micSpeak.SetActive(!isMicWait);
            }
        }
        private void MicActiveChange(bool isActive)
        {
            m_mic.SetActive(isActive);
            m_meterGage.SetActive(isActive);

            // Hiding the mic also switches every gauge segment off.
            if (!isActive)
            {
                MetaerGageActive(false);
            }
        }

        /// <summary>
        /// 音声レート計算
        /// 仕様は要件による
        /// </summary>
        /// <returns></returns>
        public IEnumerator MetaerGage()
        {
            // Runs while the recognizer is at Start or Recognition. Example with 10 segments: num
            // = 120, and a volume of 500 gives 500/120 ≈ 4.17, truncated to 4, minus 1 = 3, so
            // segments 0 to 3 are lit. Volumes below 120 light none; volumes above 1200 are
            // clamped and light all ten.
            while (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                float volume = JuliusManager.Instance.GetVolume();
                int max = 1200;
                int num = max / m_meterGageList.Count();
                int index = (int)(Math.Min(volume, max) / num) - 1;

                for (int i = 0; i < m_meterGageList.Count(); i++)
                {
                    // Only objects whose state actually changes are toggled.
                    if (i <= index)
                    {
                        if (!m_meterGageList[i].activeSelf)
                            m_meterGageList[i].SetActive(true);
                    }
                    else if (m_meterGageList[i].activeSelf)
                    {
                        m_meterGageList[i].SetActive(false);
                    }
                }

                yield return null;
            }
            // Once the recognizer leaves those states, every segment is turned off.
            foreach(GameObject gage in m_meterGageList)
            {
                if(gage.activeSelf)
                    gage.SetActive(false);
            }
        }
        private void MetaerGageActive(bool isActive)
        {
            for (int i = 0; i < m_meterGageList.Count; i++)
            {
                m_meterGageList[i].SetActive(isActive);
            }
        }

        /// <summary>
        /// マイク状態により色を切り替える。
        /// </summary>
        /// <param name="status"></param>
        public void ChangeMicColor(MicColor status)
        {
            // Each value becomes a two-digit animation name. For example, MicColor.wait is 3, so
            // every child of the four colour and frame layouts plays "03".
            var afterAbsAuto = m_autoButtonColor.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsAuto.viewCount; i++)
            {
                afterAbsAuto[i].StartAnimGoStop(((int)status).ToString("00"));
            }
            var afterFrameAuto = m_autoButtonFrame.View as AbsoluteLayout;
            for (int i = 0; i < afterFrameAuto.viewCount; i++)
            {
                afterFrameAuto[i].StartAnimGoStop(((int)status).ToString("00"));
            }
            var afterAbsPush = m_pushButtonColor.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsPush.viewCount; i++)
            {
                afterAbsPush[i].StartAnimGoStop(((int)status).ToString("00"));
            }
            var afterFramePush = m_pushButtonFrame.View as AbsoluteLayout;
            for (int i = 0; i < afterFramePush.viewCount; i++)
            {
                afterFramePush[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// マイク状態により文言を切り替える。
        /// </summary>
        /// <param name="status"></param>
        public void ChangeMicText(MicStatus status)
        {
            // MicStatus.judging is 3, so both text layouts play "03"; auto is 4 and plays "04".
            var afterAbsAuto = m_autoButtonText.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsAuto.viewCount; i++)
            {
                afterAbsAuto[i].StartAnimGoStop(((int)status).ToString("00"));
            }
            var afterAbsPush = m_pushButtonText.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsPush.viewCount; i++)
            {
                afterAbsPush[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// マイク動作中のマークを切り替える。
        /// </summary>
        /// <param name="status"></param>
        public void ChangeMicMark(MicMark status)
        {
            // MicMark.non is 2, so both mark layouts play "02".
            var afterAbsAuto = m_autoButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsAuto.viewCount; i++)
            {
                afterAbsAuto[i].StartAnimGoStop(((int)status).ToString("00"));
            }
            var afterAbsPush = m_pushButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < afterAbsPush.viewCount; i++)
            {
                afterAbsPush[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// マイクボタンのパーティクルを切り替える
        /// </summary>
        /// <param name="rate"></param>
        public void ChangeMicVolume(float rate)
        {
            // The rate is scaled to a frame number and both effects are held on that single frame:
            // 0.35 gives frame 35. Every call in this class passes 0.
            var frame = (int)(rate * 100);
            m_autoButtonEffect.View.StartAnimGoStopFrame(frame, frame);
            m_pushButtonEffect.View.StartAnimGoStopFrame(frame, frame);
        }

        /// <summary>
        /// メニューボタン押下時のメニューの開閉
        /// </summary>
        public void MenuButton_OnClick()
        {
            // A click during an open or close animation is ignored, but the toggle's isOn is still
            // overwritten from isMenuOpen, which a running coroutine has not yet flipped.
            if (!m_isClick)
            {
                StartCoroutine(MenuButton());
            }
            m_toggleMenuButton.Toggle.isOn = !isMenuOpen;
        }
        private IEnumerator MenuButton()
        {
            // m_isClick also blocks skip, log, retire and help while the menu animates.
            m_isClick = true;
            var abs = m_sideMenu.View as AbsoluteLayout;
            //閉じてるなら開く
            if (!isMenuOpen)
            {
                foreach (UguiInfoComponent questionIco in m_questionIcoSayagainList)
                {
                    questionIco.View.enabled = false;
                }

                // The filter's own click closes the menu through CloseMenu.
                this.CreateFilter(this.CloseMenu);
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("st_wait", "st_stop");
                }

                // Waits for the scenario pause before the closing delay.
                yield return m_scenarioManager.Pause();
            }
            else
            {
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("go_out", "st_out");
                }

                // The resume call depends on the mode: Resume in auto, PushResume in
                // press-to-talk.
                if (isAutoMode)
                {
                    m_scenarioManager.Resume();
                }
                else
                {
                    m_scenarioManager.PushResume();
                }

                this.RemoveFilter();
            }
            yield return new WaitForSeconds(0.2f);//押せるようになるまでのちょっとの時間
            isMenuOpen = !isMenuOpen;
            m_isClick = false;
        }

        private void CreateFilter(UnityEngine.Events.UnityAction action)
        {
            // At most one filter exists; opening again while one remains keeps it and does not
            // rebind its action.
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_blackFilter.name = "blackFilter";

                var img = m_blackFilter.AddComponent<Image>();
                // Adding an Image gives the object a RectTransform, which the stretch settings
                // below rely on; alpha 0.25 darkens what lies behind the menu.
                img.color = new Color(0f, 0f, 0f, 0.25f);

                //ボタンコンポーネントを付ける
                var rectTransform = m_blackFilter.GetComponent<RectTransform>();
                // Anchors from 0 to 1 with zero offsets stretch the filter over its whole parent.
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;

                var blackFilter = m_blackFilter.AddComponent<Button>();
                blackFilter.onClick.AddListener(action);

                m_blackFilter.transform.SetParent(this.transform, false);
                // Taking the side menu's sibling index pushes the menu one slot later, so the
                // filter draws just beneath the menu and above the siblings before it.
                m_blackFilter.transform.SetSiblingIndex(m_sideMenu.transform.GetSiblingIndex());
            }
        }
        private void CloseMenu()
        {
            // Filter click path: it closes at once, without the 0.2 s delay and without checking
            // m_isClick, flips isMenuOpen itself and turns the toggle back on.
            var abs = m_sideMenu.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop("go_out", "st_out");
            }
            if (isAutoMode)
            {
                m_scenarioManager.Resume();
            }
            else
            {
                m_scenarioManager.PushResume();
            }
            m_toggleMenuButton.Toggle.isOn = true;
            isMenuOpen = !isMenuOpen;
            RemoveFilter();
        }
        private void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// ログボタンが押されたとき
        /// </summary>
        public void LogButton_OnClick()
        {
            // m_isClick stays set until LogDialog finishes OpenLog. With a popup already open, the
            // click is dropped and the flag cleared.
            if (!m_isClick)
            {
                m_isClick = true;
                if (!m_scenarioManager.IsPopupExist())
                {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
                    StartCoroutine(LogDialog());
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// リタイアボタンが押されたとき
        /// </summary>
        public void RetireButton_OnClick()
        {
            if (!m_isClick)
            {
                m_isClick = true;
                if (!m_scenarioManager.IsPopupExist())
                {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
                    string text = "リタイアしますか？";
                    // A second line is added to the prompt when the current battery count is above
                    // zero.
                    if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
                    {
                        text += "\n※バッテリーは消費されます。";
                    }
                    // OK goes straight to QuitQuest and leaves m_isClick set; cancel releases the
                    // popup and clears the flag.
                    PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkCancelPopup
                        (
                            PopupS_Controller.TitleType.Empty
                            , PopupS_Controller.InfoLevel.Normal
                            , text
                            , m_scenarioManager.QuitQuest
                            , () =>
                            {
                                PopupManager.ReleasePopup(); m_isClick = false;
                            }
                        );
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// ヘルプボタンが押されたとき
        /// </summary>
        private void HelpButton_OnClick()
        {
            Debug.Log("ヘルプボタン押下: HelpButton_OnClick(): " + m_isClick.ToString());
            // The flag is set and cleared in the same call, so it only stops help from opening
            // while another action holds m_isClick.
            if (!m_isClick)
            {
                m_isClick = true;
                if (!m_scenarioManager.IsPopupExist())
                {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
                    PopupManager.GetHowToPlayPopup(2);
                }
                m_isClick = false;
            }
        }

        /// <summary>
        /// 自動認識ボタン押下
        /// </summary>
        private void AutoButton_OnClick()
        {
            // Nothing happens while any popup is open.
            if (!PopupManager.IsExistPopUp())
            {
                AutoButtonOptionSetting();
                AutoProccess();
            }
        }

        /// <summary>
        /// [AutoButtonOptionSetting]
        /// 自動認識ボタンを押した際のフィルターの設定
        /// </summary>
        public void AutoButtonOptionSetting()
        {
            // フィルター生成
            m_autoButtonBlackFilter = new GameObject();
            // A new filter object is created on each call and destroyed at the end of
            // AutoRecognitionPopupClose.
            m_autoButtonBlackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            m_autoButtonBlackFilter.name = "PopupBlackFilter";

            var img = m_autoButtonBlackFilter.AddComponent<Image>();
            img.color = new Color(0f, 0f, 0f, 0.3f);

            //ボタンコンポーネントを付ける
            var rectTransform = m_autoButtonBlackFilter.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0f, 0f);
            rectTransform.anchorMax = new Vector2(1f, 1f);
            rectTransform.offsetMin = new Vector2(0f, 0f);
            rectTransform.offsetMax = new Vector2(0f, 0f);
            // The filter goes last and the popup is then moved after it, so the popup draws above
            // the 30% black filter.
            m_autoButtonBlackFilter.transform.SetAsLastSibling();

            m_autoPopupAnimator.transform.SetAsLastSibling();
        }

        private void AutoProccess()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            // The popup stays open until its on or off button starts AutoRecognitionPopupClose.
            m_autoPopupAnimator.gameObject.SetActive(true);
        }

        private void AutoPopupOnButton_OnClick()
        {
            if (!PopupManager.IsExistPopUp())
            {
                // Acts only when the setting really changes to on; the popup closes either way.
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled == false)
                {
                    //自動音声認識切り替えの有効化状態を変更
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;

                    // Runs the stop and restart sequence with the explicit value.
                    StartCoroutine(MicStateChange(true));

                    //自動音声認識切り替えの有効化状態を保存していない場合
                    //保存処理
                    if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        //自動音声認識切り替えの有効化
                        StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                    }
                }
                StartCoroutine(AutoRecognitionPopupClose());
            }

        }
        private void AutoPopupOffButton_OnClick()
        {
            if (!PopupManager.IsExistPopUp())
            {
                // Mirror of the on handler: acts only when the setting changes to off.
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true)
                {
                    //自動音声認識切り替えの有効化状態を変更
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;

                    StartCoroutine(MicStateChange(false));

                    //自動音声認識切り替えの有効化状態を保存していない場合
                    //保存処理
                    if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        //自動音声認識切り替えの有効化
                        StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                    }
                }
                StartCoroutine(AutoRecognitionPopupClose());
            }
        }

        /// <summary>
        /// [AutoRecognitionPopupClose]
        /// 自動認識ポップアップを閉じるアニメーション
        /// </summary>
        private IEnumerator AutoRecognitionPopupClose()
        {
            // Plays the popup's reverse appear animation, using the same one-frame wait and
            // normalizedTime check as the talk buttons.
            m_autoPopupAnimator.Play("Popup_appear_animation_reverse");
            yield return null;
            yield return new WaitWhile(() => m_autoPopupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

            // 削除
            m_autoPopupAnimator.gameObject.SetActive(false);
            //自動認識ポップアップフィルター削除
            Destroy(m_autoButtonBlackFilter);
        }

        /// <summary>
        /// ログダイアログ
        /// </summary>
        private IEnumerator LogDialog()
        {
            // m_isClick is released only after the log view's coroutine returns.
            yield return StartCoroutine(m_scenarioManager.OpenLog());
            m_isClick = false;
        }

        /// <summary>
        /// スキップボタンが押されたとき
        /// </summary>
        public void SkipButton_OnClick()
        {
            // m_isClick is not cleared here; it stays set after the skip starts.
            if (!m_isClick)
            {
                m_isClick = true;
                Debug.Log("Skipボタンが押された");
                StartCoroutine(m_scenarioManager.Skip());
                Debug.Log("2度押し: " + m_isClick.ToString());
            }
            else
            {
                Debug.Log("Skipボタンがキャンセルされた");
            }
        }

        /// <summary>
        /// 発音例ボタン押下時の発音例ボイスの再生
        /// @param int btnIndex 発音例ボイス再生のボタンのインデックス
        /// </summary>
        public void SpeakExampleButton_OnClick(int btnIndex)
        {
            StartCoroutine(PlaySampleVoice(btnIndex));
        }

        /// <summary>
        /// 発音例ボタンを押して、音声を再生する
        /// @param int btnIndex 発音例ボイス再生のボタンのインデックス
        /// </summary>
        public IEnumerator PlaySampleVoice(int btnIndex)
        {
            // Buttons are locked and the mic goes to justawait, which stops the prompt and mic
            // visuals, before PlayVoiceChecking runs.
            SetButtonInteractable(false);

            Debug.Log("発音例ボタン押下：" + btnIndex);
            ChangeMicStatus(MicStatus.justawait);    // サンプル音声を流すためにマイクを締める
            MicButtonSetValid(false);
            yield return m_scenarioManager.PlayVoiceChecking(btnIndex);
            SetDefaultMicStatus();   // マイク状態をデフォルトに変更する。デフォルトが押しっぱの場合、クリックすると録音状態になる。
            MicButtonSetValid(true);
            // Traced: in auto mode the auto case sets isMicOn, so the recognizer restarts. In
            // press-to-talk, justawait cleared isMicOn and push does not set it, so recording
            // waits for the next press.
            if (m_scenarioManager.GetScenarioStatus() == ScenarioManager.Status.Speak && m_scenarioManager.isMicOn)
            {
                m_scenarioManager.StartJulius();
            }

            SetButtonInteractable(true);
        }

        /// <summary>
        /// スキップボタンを見えなくする
        /// </summary>
        /// <param name="isPreview"></param>
        public void SkipButtonPreview(bool isPreview)
        {
            // Hides every Image under the skip button, including its own, and turns off their
            // raycast targets so hidden parts catch no clicks; interactable is left as it is.
            Image[] skip = m_skipButton.GetComponentsInChildren<Image>();
            foreach (Image skipbutton in skip)
            {
                skipbutton.enabled = isPreview;
                skipbutton.raycastTarget = isPreview;
            }
        }

        /// <summary>
        /// メニューボタンを見えなくする
        /// </summary>
        /// <param name="isPreview"></param>
        public void MenuButtonPreview(bool isPreview)
        {
            m_menuButton.View.enabled = isPreview;
        }

        /// <summary>
        /// サンプル音声ボタンを見えなくする
        /// </summary>
        /// <param name="isPreview"></param>
        public void SampleVoiceButtonPreview(bool isPreview)
        {
            // Shows or hides the single, double and triple sample voice buttons together.
            m_buttonSingleSampleVoice.View.enabled = isPreview;
            foreach (UguiInfoComponent sampleVoiceDouble in m_buttonDoubleSampleVoice)
            {
                sampleVoiceDouble.View.enabled = isPreview;
            }
            foreach (UguiInfoComponent sampleVoiceTriple in m_buttonTripleSampleVoice)
            {
                sampleVoiceTriple.View.enabled = isPreview;
            }
        }

        #region エミーの顔、フキダシの表示
        /// <summary>
        /// エミーの存在自体のon/off
        /// @param bool isIn エミー画像の表示の有無 true：有効, false:無効
        /// </summary>
        public IEnumerator EmmyWindow(bool isIn)
        {
            var abs = m_emmyWindow.View as AbsoluteLayout;
            // Every child view plays the in or out pair.
            for (int i = 0; i < abs.viewCount; i++)
            {
                if (isIn)
                {
                    abs[i].StartAnimGoStop("st_wait", "st_stop");
                }
                else
                {
                    abs[i].StartAnimGoStop("st_stop", "st_out");
                }
            }

            // Waits until the last child view reports playing, then records visibility and adds a
            // fixed 0.5 s wait. viewCount must be at least 1.
            while (!abs[abs.viewCount - 1].IsPlaying())
                yield return null;

            isShowEmmy = isIn;

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// エミー表情の制御：フレーム、顔、記号を切り替える
        /// </summary>
        /// <param name="frame">フレームの状態</param>
        /// <param name="face">顔の表情</param>
        /// <param name="sign">吹き出しの記号</param>
        public void SetEmmyMotion(string frame, string face, string sign)
        {
            // Face and sign pick one cell of a combined sequence: the face gives a base of 0, 6 or
            // 12, and the sign adds 0 to 5. Example: Smile with Exclamation gives 6 + 2 = 8, so
            // the face and sign views play "08". Unknown strings count as 0.
            int faceInt = 0;
            int signInt = 0;

            switch (face)
            {
                case "Nomal":
                    faceInt = 0;
                    break;
                case "Smile":
                    faceInt = 6;
                    break;
                case "Troubled":
                    faceInt = 12;
                    break;
            }

            switch (sign)
            {
                case "Nothing":
                    signInt = 0;
                    break;
                case "Question":
                    signInt = 1;
                    break;
                case "Exclamation":
                    signInt = 2;
                    break;
                case "ExQuestion":
                    signInt = 3;
                    break;
                case "Flash":
                    signInt = 4;
                    break;
                case "Heart":
                    signInt = 5;
                    break;
            }

            // 書かれているテキストを削除
            m_emmyText.text = "";

            var emmyAbs = m_emmyWindow.View as AbsoluteLayout;
            for (int i = 0; i < emmyAbs.viewCount; i++)
            {
                emmyAbs[i].StartAnimGoStop("st_stop");
            }

            // フレームFace
            m_emmyFace.View.StartAnimGoStop((faceInt + signInt).ToString("00"));
            // Parent layouts play the in/stop pair numbered sign + 1; Heart (5) uses "go_in_k06"
            // and "st_stop_k06".
            m_emmyFace.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k0" + (signInt+1).ToString(), "st_stop_k0" + (signInt+1).ToString());
  

            //フレームSign
            m_emmySign.View.StartAnimGoStop((faceInt + signInt).ToString("00"));
            m_emmySign.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k0" + (signInt+1).ToString(), "st_stop_k0" + (signInt+1).ToString());            
                        

            // フレーム
            if (frame.Equals("Normal"))
            {
                // A frame equal to "Normal" picks variant "00" with the k01 pair; any other string
                // picks "01" with the k02 pair.
                m_emmyFrame.View.StartAnimGoStop("00");
                m_emmyFrame.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k01", "st_stop_k01");
            }
            else
            {
                m_emmyFrame.View.StartAnimGoStop("01");
                m_emmyFrame.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k02", "st_stop_k02");
            }

            // Marks the window as shown, which ShowQuestMessage passes on.
            isShowEmmy = true;
        }

        /// <summary>
        /// エミーのフキダシの顔のテキストUIを返す
        /// </summary>
        /// <returns></returns>
        public Text GetEmmyText()
        {
            return m_emmyText;
        }

        /// <summary>
        /// QuestMessageの表示
        /// </summary>
        public void ShowQuestMessage()
        {
            // Moved to first sibling so it draws behind the other children of its parent.
            m_questMessageCtr.gameObject.transform.SetAsFirstSibling();
            Debug.Log("isEmmy:" + isShowEmmy);
            m_questMessageCtr.ShowMessage(this.isShowEmmy);
            isQuestMessage = true;
        }

        /// <summary>
        /// 質問応答モードになった時にQuestMessageを非表示にする
        /// </summary>
        public void ExitQuestMessage()
        {
            // Exits only a message that ShowQuestMessage opened; repeated calls do nothing.
            if (isQuestMessage)
            {
                m_questMessageCtr.ExitMessage();
                isQuestMessage = false;
            }
        }
        #endregion

        #region 評価関連
        /// <summary>
        /// テストスコア
        /// </summary>
        /// <param name="score"></param>
        public void Evaluation(int score)
        {
            // Both coroutines start together: one sets the overall result image, the other the
            // per-metric mini character panel.
            this.StartCoroutine(EvaluationValid(score));
            this.StartCoroutine(EvaluationMiniCharaValid(score));
        }

        /// <summary>
        /// スコア表示
        /// </summary>
        private IEnumerator EvaluationValid(int score)
        {
            // Both result objects are hidden and a frame passes before one is shown again, so
            // reactivation restarts its animation.
            m_evalOncemoreAnimator.gameObject.SetActive(false);
            m_evalPERFECT.SetActive(false);
            yield return null;
            // Score bands: 80 or more shows the PERFECT object. Otherwise a sprite is chosen; for
            // example, 45 falls under 60 and picks Great, and a negative score picks oncemore.
            if (score >= 80)
            {
                m_evalPERFECT.SetActive(true);
            }
            else
            {
                if (score < 0)
                {
                    m_evalOncemoreImage.sprite = m_evalSpriteList[(int)EvalKind.oncemore];
                }
                else if (score < 30)
                {
                    m_evalOncemoreImage.sprite = m_evalSpriteList[(int)EvalKind.Nice];
                }
                else if (score < 60)
                {
                    m_evalOncemoreImage.sprite = m_evalSpriteList[(int)EvalKind.Great];
                }
                else if (score < 80)
                {
                    m_evalOncemoreImage.sprite = m_evalSpriteList[(int)EvalKind.EXCELLENT];
                }
                m_evalOncemoreAnimator.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// ミニキャラ
        /// </summary>
        private IEnumerator EvaluationMiniCharaValid(int score)
        {
            // A negative score shows no mini panel.
            if(score < 0)
            {
                yield break;
            }

            if (this.m_miniCharaEvalAnimator.gameObject.activeSelf)
            {
                this.m_miniCharaEvalAnimator.gameObject.SetActive(false);
            }

            // The frame between deactivating and reactivating restarts the panel's animator.
            yield return null;

            this.m_miniCharaEvalAnimator.gameObject.SetActive(true);

            // Plays "New State" from its start.
            this.m_miniCharaEvalAnimator.Play("New State");

            //ランク
            this.m_miniCharaRankImageList[(int)EvalMiniCharaRank.Pronunciation].sprite = GetRankSprite(this.m_miniCharaRankSpriteList, PlayData.Instance.Pronunciation);
            this.m_miniCharaRankImageList[(int)EvalMiniCharaRank.Fluency].sprite = GetRankSprite(this.m_miniCharaRankSpriteList, PlayData.Instance.Fluency);
            this.m_miniCharaRankImageList[(int)EvalMiniCharaRank.Impression].sprite = GetRankSprite(this.m_miniCharaRankSpriteList, PlayData.Instance.Impression);

            //ミニキャラの表情
            this.m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Sad].sprite = GetRankSprite(this.m_miniCharaExpressionPronunciationSpriteList, PlayData.Instance.Pronunciation);
            this.m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Laugh].sprite = GetRankSprite(this.m_miniCharaExpressionFluencySpriteList, PlayData.Instance.Fluency);
            this.m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Smile].sprite = GetRankSprite(this.m_miniCharaExpressionImpressionSpriteList, PlayData.Instance.Impression);

            //円グラフ
            this.m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Pronunciation].sprite = GetRankSprite(this.m_miniCharaCircleSpriteList, PlayData.Instance.Pronunciation);
            this.m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Fluency].sprite = GetRankSprite(this.m_miniCharaCircleSpriteList, PlayData.Instance.Fluency);
            this.m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Impression].sprite = GetRankSprite(this.m_miniCharaCircleSpriteList, PlayData.Instance.Impression);

            // IsEvaluating stays true from here until the panel animation's normalizedTime reaches
            // 1.
            IsEvaluating = true;
            yield return null;
            
            yield return new WaitWhile(() => this.m_miniCharaEvalAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
            IsEvaluating = false;
        }

        private IEnumerator CoEvaluation(int score)
        {
            Debug.Log("CoEvaluation4 " + score);
            var evalAbs = m_eval.View as AbsoluteLayout;
            // Frame ranges per score band, using the same limits as EvaluationValid: first one
            // range, then after 1.7 s the next. Example: score 70 plays frames 32 to 45, then 54
            // to 61.
            if (score < 0)
            {
                evalAbs.StartAllAnimGoStopFrame(122, 129);
            }
            else if (score < 30)
            {
                evalAbs.StartAllAnimGoStopFrame(92, 105);
            }
            else if (score < 60)
            {
                evalAbs.StartAllAnimGoStopFrame(62, 75);
            }
            else if (score < 80)
            {
                evalAbs.StartAllAnimGoStopFrame(32, 45);
            }
            else
            {
                evalAbs.StartAllAnimGoStopFrame(2, 15);
            }
            yield return new WaitForSeconds(1.70f);
            if (score < 0)
            {
                evalAbs.StartAllAnimGoStopFrame(129, 144);
            }
            else if (score < 30)
            {
                evalAbs.StartAllAnimGoStopFrame(114, 121);
            }
            else if (score < 60)
            {
                evalAbs.StartAllAnimGoStopFrame(84, 91);
            }
            else if (score < 80)
            {
                evalAbs.StartAllAnimGoStopFrame(54, 61);
            }
            else
            {
                evalAbs.StartAllAnimGoStopFrame(24, 31);
            }
            Debug.Log("CoEvaluation5 " + score);
        }
        #endregion

        /// <summary>
        /// ボタンの有効無効を切り替える
        /// @param bool value 切り替え先の状態
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            // The mic buttons follow the value too, with the mode tint from MicButtonSetValid.
            this.MicButtonSetValid(value);

            m_skipButton.interactable = value;
            m_toggleMenuButton.SetValid(value);
            m_logButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_retireButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_helpButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_autoRecognitionButton.interactable = value;
            m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().SetValid(value);             //サンプル音声ボタン
            foreach (UguiInfoComponent buttonDouble in m_buttonDoubleSampleVoice)
            {
                buttonDouble.GetComponent<LayoutUGUIButton>().SetValid(value);                      //サンプル音声ボタン
            }
            foreach (UguiInfoComponent buttonTriple in m_buttonTripleSampleVoice)
            {
                buttonTriple.GetComponent<LayoutUGUIButton>().SetValid(value);                      //サンプル音声ボタン
            }
            // The log button is forced off afterwards in SpeakingCheck role play and whenever
            // _isLog is false, so a true value never enables it in those cases.
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
            {
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                {
                    m_logButton.GetComponent<LayoutUGUIButton>().SetValid(false);                   //SpeakingCheckアプリではログボタンを押せないように無効化している
                }
            }

            if (!_isLog)
            {
                // ログを出さない教材はボタンを押せないように無効化している
                m_logButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }

        }

        public bool IsAutoMode()
        {
            return isAutoMode;
        }

        public MicStatus GetMicStatus()
        {
            return m_micStatus;
        }

        #region テキスト関連

        /// <summary>
        /// 上部メインのキャラクター名テキストのUIを得る
        /// </summary>
        /// <returns></returns>
        public Text GetSpeekerText()
        {
            return m_speekerName;
        }

        /// <summary>
        /// 上部メインの英文テキストのUIを得る
        /// </summary>
        /// <returns></returns>
        public Text GetUpperTalkTextEn()
        {
            return m_upperTalkTextEn;
        }

        /// <summary>
        /// 上部メインの和訳テキストのUIを得る
        /// </summary>
        /// <returns></returns>
        public Text GetUpperTalkTextJp()
        {
            return m_upperTalkTextJp;
        }

        /// <summary>
        /// 下部サブのテキストのUIを得る
        /// </summary>
        /// <returns></returns>
        public Text GetUnderTalkText()
        {
            return m_underTalkText;
        }

        /// <summary>
        /// 上下部分のテキストを非表示にする
        /// </summary>
        public void SpeekTextClear()
        {
            m_speekerName.text = "";
            m_upperTalkTextEn.text = "";
            m_upperTalkTextJp.text = "";
            m_underTalkText.text = "";
        }

        #endregion

        /// <summary>
        /// スキップボタンの色を押せる時と押せない時で切り替える
        /// </summary>
        /// <param name="isPurple">true: スキップをできるようにする時 その他: スキップできないようにする</param>
        public void SkipButtonStateChange(bool isPurple)
        {
            // Acts only with exactly three parts; true plays "01" and false plays "00" on each
            // part.
            if (m_skipButtonPartsList.Count == 3)
            {
                //Anim00紫色
                //Anim01薄紫色
                foreach (UguiInfoComponent skipButtonparts in m_skipButtonPartsList)
                {
                    if (isPurple)
                    {
                        skipButtonparts.View.StartAnimGoStop("01");
                    }
                    else
                    {
                        skipButtonparts.View.StartAnimGoStop("00");
                    }
                }
            }
        }

        /// <summary>
        /// 自動認識ならJuliusを再開し、マイク状態をデフォルトに戻す
        /// </summary>
        public void ReStartJulius()
        {
            // Only auto mode restarts the recognizer; in both modes the mic returns to its default
            // state.
            if (isAutoMode)
            {
                m_scenarioManager.StartJulius();
            }

            //次は単数回答の部分ではく問答モードに移行するので、マイクのモードをデフォルトに戻す。
            SetDefaultMicStatus();
        }

        #region お手本吹き出し

        /// <summary>
        /// お手本吹き出しの表示非表示を切り替える。
        /// </summary>
        /// <param name="disp">表示するかどうか:true(表示する), false(非表示)</param>
        public void SetQuestionIconSayagain(bool disp = false)
        {
            //UI高さ補正用辞書
            Dictionary<string, Vector2> offsetDictionary = new Dictionary<string, Vector2>()
            {
                { "Alicia",     new Vector2(106f, 946f) },
                { "Ralph",      new Vector2(120f, 1022f) },
                { "Lindsey",    new Vector2(124f, 962f) },
                { "Daniel",     new Vector2(112f, 800f) },
                { "Ted",        new Vector2(130f, 1000f) },
                { "Emmy",       new Vector2(104f, 962f) },
            };

            // Icons are filled in order, one per loaded character whose "<name>Render" object
            // exists under the character image root; at most three are placed.
            if (disp)
            {
                // 会話している人の位置に応じて吹き出しを表示していく。
                // ここで参照するcharNameは"Alicia1"や"Ralph1"など、数字も入っている可能性が高いため、
                // オフセット用辞書設定の時には、PlayData.GetCharName()で数字を排除する。
                int idx = 0;
                foreach (string charName in ModelManager.GetLoadedCharName())
                {
                    if (!string.IsNullOrEmpty(charName))
                    {
                        Transform charTransform = m_scenarioManager.Get_CharImageObjects().transform.Find(charName + "Render");
                        if (charTransform != null)
                        {
                            m_questionIcoSayagainList[idx].enabled = true;
                            m_questionIcoSayagainList[idx].View.enabled = true;       // SetActive()=>Monobehaviourをアタッチしている親のLayoutをアクティブにしただけではアニメーションが再生されないため、Viewも直接ActiveにON/OFFする。
                            m_questionIcoSayagainList[idx].View.StartAnimGoStop("non");

                            //キャラクターの名前から数字を排除する
                            string name = PlayData.GetCharName(charName);

                            if (offsetDictionary.ContainsKey(name))
                            {
                                // x is the character's local x plus an offset, and y is fixed.
                                // Example: local x -300 with offset (106, 946) places the icon at
                                // (-194, 946). Names without an entry use +160 and 1000.
                                m_questionIcoSayagainList[idx].RectTrans.anchoredPosition = new Vector2(charTransform.localPosition.x + offsetDictionary[name].x, offsetDictionary[name].y);
                            }
                            else
                            {
                                m_questionIcoSayagainList[idx].RectTrans.anchoredPosition = new Vector2(charTransform.localPosition.x + 160f, 1000f);
                            }
                            // idx advances only for characters actually found, so the icons fill
                            // without gaps.
                            idx++;

                            if (idx >= 3)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Hiding disables each view but leaves its position as it was.
                foreach (UguiInfoComponent questionIco in m_questionIcoSayagainList)
                {
                    questionIco.View.enabled = false;
                }
            }
        }

        /// <summary>
        /// 初回は全ての吹き出しを有効にして画面外に配置する。
        /// それ以外は0.2秒後に吹き出しを表示し、1.5秒後に非表示にする。
        /// </summary>
        /// <param name="isFirst">初回の呼び出しかどうか</param>
        private IEnumerator CoQestionIconSayagain(bool isFirst = false)
        {
            if (isFirst)
            {
                foreach (UguiInfoComponent questionIco in m_questionIcoSayagainList)
                {
                    questionIco.View.enabled = true;

                    // Y at 10000, with the centre and move values zeroed, keeps the enabled icons
                    // far from the visible area.
                    questionIco.View.TransformData.X = 0f;
                    questionIco.View.TransformData.Y = 10000f;
                    questionIco.View.TransformData.CenterX = 0f;
                    questionIco.View.TransformData.CenterY = 0f;
                    questionIco.View.TransformData.MoveX = 0f;
                    questionIco.View.TransformData.MoveY = 0f;
                }
            }
            else
            {
                // Later calls show the icons after 0.2 s and hide them again 1.5 s after that.
                yield return new WaitForSeconds(0.2f);

                SetQuestionIconSayagain(true);
                yield return new WaitForSeconds(1.5f);
                SetQuestionIconSayagain(false);
            }
        }

        /// <summary>
        /// スタートのみのコルーチンのラッパー
        /// </summary>
        public void StartCoQestionIconSayagain(bool isFirst = false)
        {
            StartCoroutine(CoQestionIconSayagain(isFirst));
        }

        #endregion

        #region do you hear?

        /// <summary>
        /// 録音ボタンが押された時
        /// </summary>
        private void RecordingButton_OnClick()
        {
            // isRecording starts true, so clicks are ignored until InitRecordingButton resets it;
            // one recording is taken per reset.
            if (isRecording)
            {
                return;
            }
            Debug.Log("録音");
            isRecording = true;
            // ReStartJulius starts the recognizer only in auto mode; in press-to-talk it sets push
            // and waits for a press.
            ReStartJulius();
            RecordingButtonSetValid(false, m_recordingButton.name);
            SetButtonInteractable(false);
        }

        /// <summary>
        /// お手本再生ボタンが押された時
        /// </summary>
        private void ModelPlayButton_OnClick()
        {
            // Shares isPlayVoice with recorded playback, so neither starts while the other plays.
            if (isPlayVoice)
            {
                return;
            }
            Debug.Log("お手本再生");
            isPlayVoice = true;
            StartCoroutine(PlayModelVoice());
        }

        /// <summary>
        /// お手本音声を再生
        /// </summary>
        private IEnumerator PlayModelVoice()
        {
            // The model button keeps its look while the other two are reset and disabled.
            RecordingButtonSetValid(false, m_modelPlayButton.name);
            SetButtonInteractable(false);

            MicButtonSetValid(false);
            yield return PlayVoiceChecking();
            RecordingButtonSetValid(true, m_modelPlayButton.name);
            SetButtonInteractable(true);
            MicButtonSetValid(true);
            isPlayVoice = false;
        }

        /// <summary>
        /// お手本発音例ボイスを再生する
        /// </summary>
        private IEnumerator PlayVoiceChecking()
        {
            bool result = false;
            // Uses the first choice's VoiceText, so the choice list must not be empty.
            string soundPlayText = m_scenarioManager.GetChoiceList()[0].VoiceText;
            string soundFileName = m_scenarioManager.GetPlayerVoiceFile(soundPlayText);

            // The result arrives through the callback; on success the coroutine waits until the
            // AudioSource stops.
            yield return VoiceManager.PlayVoice(m_scenarioManager.GetScenarioName(), soundFileName, m_scenarioManager.m_scenarioType, PlayData.Instance.GetSampleVoiceActor(), soundPlayText, GetComponent<AudioSource>(), (res) => result = res);

            if (result)
            {
                while (GetComponent<AudioSource>().isPlaying)
                {
                    yield return null;
                }
            }
            else
            {
                m_scenarioManager.ShowDebugLog("音声の再生に失敗しました。");
            }
        }

        /// <summary>
        /// 録音再生ボタンが押された時
        /// </summary>
        private void RecordPlayButton_OnClick()
        {
            if (isPlayVoice)
            {
                return;
            }

            Debug.Log("録音再生");
            isPlayVoice = true;
            StartCoroutine(PlayRecordingVoice());
        }

        /// <summary>
        /// 自分の録音した音声を再生
        /// </summary>
        private IEnumerator PlayRecordingVoice()
        {
            RecordingButtonSetValid(false, m_recordPlayButton.name);
            SetButtonInteractable(false);

            var audioSource = GetComponent<AudioSource>();
            // The file is reloaded on every playback.
            yield return StartLoadRecordingFile();
            AudioClip soundFile = GetRecordingFile();
            if (soundFile != null)
            {
                // The voice volume from PlayData is applied to the source before PlayOneShot.
                GetComponent<AudioSource>().volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(soundFile);
            }
            else
            {
                Debug.Log("録音した音声ファイルがない");
            }

            // The do-while yields at least one fixed update even when nothing was played, then
            // keeps waiting while the source plays.
            do
            {
                yield return new WaitForFixedUpdate();
            } while (GetComponent<AudioSource>().isPlaying);
            
            RecordingButtonSetValid(true, m_recordPlayButton.name);
            SetButtonInteractable(true);
            isPlayVoice = false;
        }

        /// <summary>
        /// 録音した音声ファイルのロード開始
        /// </summary>
        public IEnumerator StartLoadRecordingFile()
        {
            // Cleared first, so a failed load leaves null and playback reports that no file
            // exists.
            recordingAudioClip = null;

            // The path from the recognizer result becomes a file URL read as WAV; the using block
            // disposes the request when done.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + JuliusManager.Instance.GetResult().GetRecordingFilePath(), AudioType.WAV))
            {
                www.SendWebRequest();// WWWの代わりにこちらのメソッド
                while (!www.isDone)
                {
                    yield return null;
                }

                // The clip is taken only when the request finished without an error.
                if (www.error == null)
                {
                    recordingAudioClip = DownloadHandlerAudioClip.GetContent(www);
                }
            }
        }

        /// <summary>
        /// 録音した音声ファイル取得
        /// </summary>
        public AudioClip GetRecordingFile()
        {
            return recordingAudioClip;
        }

        /// <summary>
        /// 録音ボタンをもとの状態に戻す
        /// </summary>
        public void InitRecordingButton()
        {
            // Back to the ready state: isRecording false lets RecordingButton_OnClick act again.
            isRecording = false;
            (m_recordingButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
            m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(true);

            // ChangeMicStatus does nothing if the mic is already justawait, so the explicit calls
            // around it fix the result: the three recording buttons stay enabled while the mic,
            // skip, menu and other scenario buttons end up disabled.
            SetButtonInteractable(true);
            ChangeMicStatus(MicStatus.justawait);
            SetButtonInteractable(false);
            MicButtonSetValid(false);
            // Julius を停止しておく
            StartCoroutine(m_scenarioManager.StopJulius());
        }

        /// <summary>
        /// 録音、お手本、自信録音ボタンの有効無効切替
        /// 自分が押した以外の2つのボタンを無効化する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="name"></param>
        public void RecordingButtonSetValid(bool value, string name = "")
        {
            //お手本ならお手本だけ白を維持
            if (name.Equals(m_modelPlayButton.name))
            {
                (m_recordingButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                (m_recordPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                // Example: called with (false, model button name), the model button keeps its
                // current look while recording and playback are reset and disabled; with true, all
                // three are reset and the other two enabled.
                if (value)
                {
                    (m_modelPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                }

                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }

            //録音なら録音だけ白を維持
            if (name.Equals(m_recordingButton.name))
            {
                (m_modelPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                (m_recordPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                if (value)
                {
                    (m_recordingButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                }

                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }

            //再生なら再生だけ白を維持
            if (name.Equals(m_recordPlayButton.name))
            {
                (m_modelPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                (m_recordingButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                if (value)
                {
                    (m_recordPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                }

                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }

            //名前指定のない時はオールリセットしてVisualStateは置いておく
            if (string.IsNullOrEmpty(name))
            {
                (m_modelPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                (m_recordingButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                (m_recordPlayButton.View as AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");
                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }
        }

        #endregion

        internal static Sprite GetRankSprite(List<Sprite> list, float rankScorre)
        {
            // Thresholds step by 0.2: 0.55 falls under 0.6 and returns list[2] (B), 0.8 and above
            // return S, and negative values return D. The list needs at least five sprites ordered
            // D to S.
            if (rankScorre < 0.2)
            {
                return list[(int)EvalRankKind.D];
            }
            else if (rankScorre < 0.4)
            {
                return list[(int)EvalRankKind.C];
            }
            else if (rankScorre < 0.6)
            {
                return list[(int)EvalRankKind.B];
            }
            else if (rankScorre < 0.8)
            {
                return list[(int)EvalRankKind.A];
            }
            else
            {
                return list[(int)EvalRankKind.S];
            }
        }
    }
}
