/*
 * Drives the on-screen controls of a spoken conversation scenario: the recognition mode (automatic
 * listening or push-to-talk), the microphone state display, the side menu and talk log, retire and
 * help popups, sample and repeat voice playback, score displays and recording playback.
 * PlayData.Instance.IsSolvitraFlag picks one of two button sets, the m_env fields or the
 * UguiInfoComponent set, and many methods update both. ChangeMicStatus is the hub: handlers and
 * coroutines request a MicStatus, and it reconfigures buttons, banners and meters around the
 * JuliusManager recognizer and the SolvitraScenarioManager taken from the root transform in Start.
 * Shared flags such as isAutoMode, isPush, m_isClick, isPlayVoice and IsWaitVoice coordinate the
 * many coroutines that wait on each other. OptionSetting has to run before Start, and Start before
 * any handler, because they cache m_toggleMenuButton and m_scenarioManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using ToolSystem.Gfx;

namespace Project.Common
{
    /// <summary>
    /// Needs an AudioSource on its own GameObject for sample and recording playback, and a
    /// SolvitraScenarioManager on the root transform, which Start looks up and every state change
    /// reads.
    /// </summary>
    public class SolvitraScenarioController : PrefabObjectBase
    {
        /// <summary>
        /// ChangeMicText formats the ordinal as two digits to pick an animation, so the order
        /// matters: speak is "00", listening "01", justawait "02", judging "03", auto "04", push
        /// "05", non "06".
        /// </summary>
        public enum MicStatus { speak, listening, justawait, judging, auto, push, non };   // マイクの状態
        /// <summary>
        /// ChangeMicColor turns the ordinal into an animation name, so ok is "00", listen "01",
        /// noListen "02" and wait "03".
        /// </summary>
        public enum MicColor { ok, listen, noListen, wait};   // マイクの色
        /// <summary>
        /// ChangeMicMark uses the ordinal the same way: ok plays "00", wait "01" and non "02".
        /// </summary>
        public enum MicMark { ok, wait, non}; // マイクの図形
        /// <summary>
        /// Records which banner is showing so ShowSpeakNow and ShowPushToTalk return at once when
        /// asked to show a banner that is already in, or hide when nothing is in.
        /// </summary>
        public enum SpeakIconStatus { non, SpeakNow, PushtoTalk };
        /// <summary>
        /// Ordinals index m_evalSpriteList in EvaluationValid. Only oncemore through EXCELLENT
        /// (indices 0 to 3) are read there, because scores of 80 or more show m_evalPERFECT
        /// instead.
        /// </summary>
        private enum EvalKind { oncemore, Nice, Great, EXCELLENT, PERFECT };
        /// <summary>
        /// Ordinals 0 to 4 index every rank sprite list through GetRank and GetRankSprite, so each
        /// of those lists needs five entries, ordered from D to S.
        /// </summary>
        private enum EvalRankKind { D, C, B, A, S };
        /// <summary>
        /// Indexes m_miniCharaRankImageList and m_miniCharaCircleImageList, so those lists are
        /// ordered pronunciation, fluency, impression.
        /// </summary>
        private enum EvalMiniCharaRank { Pronunciation, Fluency, Impression };
        /// <summary>
        /// Indexes m_miniCharaExpressionImageList. The Sad slot gets the pronunciation sprite,
        /// Laugh the fluency one and Smile the impression one.
        /// </summary>
        private enum EvalMiniCharaExpressionKind { Sad, Laugh, Smile };

        [Header("Solvitra")]
        [SerializeField] private GameObject m_envMainObj;

        [SerializeField] private Text m_envCharTextEn;
        [SerializeField] private Text m_envCharTextJp;

        // お手本音声ボタン
        [SerializeField] private Button m_envButtonSingleSampleVoice;
        [SerializeField] private List<Button> m_envButtonDoubleSampleVoice;
        [SerializeField] private List<Button> m_envButtonTripleSampleVoice;

        [SerializeField] private Button m_envAutoButton;
        [SerializeField] private Button m_envPushToTalkButton;
        [SerializeField] private Button m_envEndToTalkButton;

        [SerializeField] private GameObject m_envDisableButtonObj;
        [SerializeField] private GameObject m_envShadow;
        [SerializeField] private GameObject m_envShadowAndroid;
        [SerializeField] private GameObject m_envShadowIos;

        [SerializeField] private GameObject m_envAutoObj;
        [SerializeField] private GameObject m_envPushToTalkObj;
        [SerializeField] private GameObject m_envMicVolumeObj;
        [SerializeField] private GameObject m_envLoadingObj;

        // スキップボタン
        [SerializeField] private Button m_envSkipButton;

        // モード切替
        [SerializeField] private Button m_envToNormalModeButton;
        /// <summary>
        /// The two draggable mode-switch buttons. m_envToNormalModeButton is shown in auto mode and
        /// m_envToRealModeButton in push mode, and a release within 10 units of
        /// m_envModeChangeButtonEnd's x position switches mode.
        /// </summary>
        [SerializeField] private GameObject m_envToRealModeButton;
        [SerializeField] private GameObject m_envModeChangeFillter;
        [SerializeField] private GameObject m_envModeChangeObj;
        [SerializeField] private Image m_envSwipBG;
        [SerializeField] private Image m_envSwipArrow;
        [SerializeField] private Text m_envToNormalModeText;
        [SerializeField] private Text m_envToRealModeText;
        [SerializeField] private GameObject m_envModeChangeButtonEnd;

        // 結果画面
        [SerializeField] private GameObject m_envEvaluationObj;

        // Button Op
        [SerializeField] private Button m_envTalkLogButton;   // 会話ログ
        [SerializeField] private Button m_envTalkTextButton;   // 台詞表示
        [SerializeField] private Button m_envRepeatButton;   // 再発話
        [SerializeField] private Button m_envEndButton;  // 終了

        [SerializeField] private GameObject m_envCharSpeakObj;
        [SerializeField] private GameObject m_envPlayerSpeakObj;

        //　キャラクター名表示
        [SerializeField] private Text m_envCharacterName;
        [SerializeField] private GameObject m_envCharcterNamePanel;


        /// <summary>
        /// In the Solvitra layout Start disables these images and hit checks and hides
        /// m_envDisableMic.
        /// </summary>
        [SerializeField] private RawImageEx[] m_envDisableImage;
        [SerializeField] private LayoutUGUIHitOnly[] m_envMenuHitCheck;

        [SerializeField] private GameObject m_envDisableMic;

        /// <summary>
        /// The normal-mode button's starting anchored position, taken in Start. Both drag buttons
        /// snap back to it after a release, and m_defaultIconPushPos, 7 units to its right, is the
        /// left clamp while dragging.
        /// </summary>
        private Vector3 m_defaultIconPos = Vector3.zero;
        private Vector3 m_defaultIconPushPos = Vector3.zero;

        /// <summary>
        /// Set by modeChangeButtonDownEvent and cleared on release. While it is set, Update calls
        /// ModeChangeButton_OnHold every frame to move the button.
        /// </summary>
        private bool isModeChangeButtonDown = false;
        /// <summary>
        /// Keeps a second press from starting while the first is still opening the menu.
        /// modeChangeButtonUpEvent waits for it to clear before it acts.
        /// </summary>
        private bool isMenuOpening = false;
        private bool isMenuClosing = false;
        /// <summary>
        /// True from a completed swipe until MicStateChange(bool) finishes its half-second tail.
        /// MenuButton skips pausing the scenario while it is set, and the release coroutine waits
        /// on it before closing the menu.
        /// </summary>
        private bool isChangeMode = false;

        /// <summary>
        /// Remembers whether the user turned the character speech bubble on, so Start leaves it
        /// visible in Try mode.
        /// </summary>
        private bool isTalkTextButton = false;

        SolvitraEvaluationManager m_evaluationManager = null;

        [Space(25)]

        [SerializeField] private TextAsset m_objfile;

        // マイクの状態
        private MicStatus m_micStatus = MicStatus.non;

        // 認識ボタンの状態
        private bool isAutoMode = true;

        // 録音モード
        public bool isRecording = true;

        // オブジェクト   
        [SerializeField] private UguiInfoComponent m_upperSpeak;
        [SerializeField] private UguiInfoComponent m_underSpeak;
        [SerializeField] private UguiInfoComponent m_footerButtons;
        [SerializeField] private UguiInfoComponent m_sideMenu;
        [SerializeField] private UguiInfoComponent m_emmyWindow;
        [SerializeField] private UguiInfoComponent m_emmyFace;
        [SerializeField] private UguiInfoComponent m_emmySign;
        [SerializeField] private UguiInfoComponent m_emmyFrame;
        [SerializeField] private Text m_emmyText;
        [SerializeField] private Text m_speekerName;
        [SerializeField] private Text m_upperTalkTextEn;
        [SerializeField] private Text m_upperTalkTextJp;
        [SerializeField] private Text m_underTalkText;
        [SerializeField] private Button m_skipButton;
        [SerializeField] private List<UguiInfoComponent> m_skipButtonPartsList;
        [SerializeField] private UguiInfoComponent m_micOnButton;
        [SerializeField] private UguiInfoComponent m_micOffButton;
        [SerializeField] private UguiInfoComponent m_micChangeEffect;
        [SerializeField] private UguiInfoComponent m_speakNow;
        [SerializeField] private UguiInfoComponent m_pushToTalk;

        [SerializeField] private UguiInfoComponent m_autoButton;
        [SerializeField] private UguiInfoComponent m_autoButtonColor;
        [SerializeField] private UguiInfoComponent m_autoButtonFrame;
        [SerializeField] private UguiInfoComponent m_autoButtonEffect;
        [SerializeField] private UguiInfoComponent m_autoButtonText;
        [SerializeField] private UguiInfoComponent m_autoButtonMark;

        [SerializeField] private UguiInfoComponent m_pushButton;
        [SerializeField] private Button m_startToTalkButton;
        [SerializeField] private Button m_endToTalkButton;
        [SerializeField] private Button m_autoObjectButton;
        [SerializeField] private Animator m_startToTalkAnimator;
        [SerializeField] private Animator m_endToTalkAnimator;
        [SerializeField] private Animator m_autoObjectAnimator;
        [SerializeField] private GameObject m_micWait;
        [SerializeField] private GameObject m_micSpeak;
        [SerializeField] private Animator m_micSpeakAnimator;
        [SerializeField] private GameObject m_mic;
        [SerializeField] private GameObject m_meterGage;
        [SerializeField] private List<GameObject> m_meterGageList;

        [SerializeField] private UguiInfoComponent m_pushButtonColor;
        [SerializeField] private UguiInfoComponent m_pushButtonFrame;
        [SerializeField] private UguiInfoComponent m_pushButtonEffect;
        [SerializeField] private UguiInfoComponent m_pushButtonText;
        [SerializeField] private UguiInfoComponent m_pushButtonMark;

        // サイドメニューボタン
        [SerializeField] private UguiInfoComponent m_menuButton;
        [SerializeField] private UguiInfoComponent m_logButton;
        [SerializeField] private UguiInfoComponent m_retireButton;
        [SerializeField] private UguiInfoComponent m_helpButton;

        // 認識設定ボタン
        [SerializeField] private Button m_autoRecognitionButton;
        [SerializeField] private GameObject m_autoButtonparent;
        [SerializeField] private Animator m_autoPopupAnimator;
        [SerializeField] private Button m_autoPopupOnButton;
        [SerializeField] private Button m_autoPopupOffButton;

        // お手本音声ボタン
        [SerializeField] private UguiInfoComponent m_buttonSingleSampleVoice;
        [SerializeField] private List<UguiInfoComponent> m_buttonDoubleSampleVoice;
        [SerializeField] private List<UguiInfoComponent> m_buttonTripleSampleVoice;

        // 結果画面
        [SerializeField] private UguiInfoComponent m_eval;
        [SerializeField] private GameObject m_evalPERFECT;
        [SerializeField] private Image m_evalOncemoreImage;
        [SerializeField] private Animator m_evalOncemoreAnimator;
        [SerializeField] private List<Sprite> m_evalSpriteList;
        [SerializeField] private Animator m_miniCharaEvalAnimator;
        [SerializeField] private List<Image> m_miniCharaRankImageList;
        [SerializeField] private List<Sprite> m_miniCharaRankSpriteList;
        [SerializeField] private List<Image> m_miniCharaExpressionImageList;
        [SerializeField] private List<Sprite> m_miniCharaExpressionPronunciationSpriteList;
        [SerializeField] private List<Sprite> m_miniCharaExpressionFluencySpriteList;
        [SerializeField] private List<Sprite> m_miniCharaExpressionImpressionSpriteList;
        [SerializeField] private List<Image> m_miniCharaCircleImageList;
        [SerializeField] private List<Sprite> m_miniCharaCircleSpriteList;
        
        // 録音ボタン
        [SerializeField] private UguiInfoComponent m_buttonSet;
        [SerializeField] private UguiInfoComponent m_recordingButton;  // 録音する
        [SerializeField] private UguiInfoComponent m_modelPlayButton;  // お手本再生
        [SerializeField] private UguiInfoComponent m_recordPlayButton;  // 録音再生

        // ?アイコン
        [SerializeField] private List<UguiInfoComponent> m_questionIcoSayagainList;

        // ポーズフラグ
        [SerializeField]
        private bool _isStopPause = false;

        // サイドメニューボタン
        private LayoutUGUIToggle m_toggleMenuButton;

        /// <summary>
        /// Called with the new isAutoMode value after either MicStateChange overload has switched
        /// mode.
        /// </summary>
        public Action<bool> Callback_MicModeChange = null;

        /// <summary>
        /// Added as a component in Start and used to send the recognition-mode setting when a
        /// change leaves it different from the value at startup.
        /// </summary>
        private Project.Home.SettingApiData isSettingApiData;
        private SpeakIconStatus m_speakIconStatus = SpeakIconStatus.non;
        private SolvitraScenarioManager m_scenarioManager;
        /// <summary>
        /// Set while a push-to-talk release is being processed. It blocks a new press and repeated
        /// releases, and it is cleared when ReleaseSpeakButton ends or when justawait is entered.
        /// </summary>
        private bool isPush = false; // 押しっぱかどうか
        private bool isMenuOpen = false;
        /// <summary>
        /// One click lock shared by the menu, log, retire, help and skip handlers. Each handler
        /// sets it, and it is cleared later by whichever coroutine ends that action, so a handler
        /// that never clears it keeps the others blocked.
        /// </summary>
        private bool m_isClick = false;
        /// <summary>
        /// Set by RetireCloseCheck once the background menu-open has finished. CloseRetire waits
        /// for it so the menu is not closed before it has fully opened.
        /// </summary>
        private bool m_isRetireCloseCheck = false;

        /// <summary>
        /// True while a sample, repeat or model voice is playing. MenuButton(false) then skips
        /// resuming, CloseRetire skips re-enabling buttons, and WaitVoiceEnd waits until it clears.
        /// </summary>
        private bool isPlayVoice = false;    // 発音例実行検知
        /// <summary>
        /// Written by EmmyWindow and SetEmmyMotion to reflect whether the window was last shown or
        /// hidden.
        /// </summary>
        private bool isShowEmmy = false;     // エミーの表示状態
        private bool isQuestMessage = false; // クエスト導入中の時

        /// <summary>
        /// The dimming overlay created by CreateFilter while the side menu is open. Clicking it
        /// calls CloseMenu, and RemoveFilter destroys it.
        /// </summary>
        private GameObject m_blackFilter = null; // メニューを開いた時用
        /// <summary>
        /// Created fresh on each AutoButtonOptionSetting call and destroyed when the
        /// recognition-mode popup closes.
        /// </summary>
        private GameObject m_autoButtonBlackFilter = null; // 認識設定メニュー開いた時用
        private AudioClip recordingAudioClip;
        /// <summary>
        /// Blocks a second mode switch while one is running. MicOnOffButton_OnClick sets it, and
        /// both MicStateChange overloads clear it at their end.
        /// </summary>
        private bool IsMicOnOffChange = false;

        /// <summary>
        /// Set when the app pauses while the recognizer runs in auto mode. While it stays set,
        /// LostFocusCheck keeps calling StartJulius until the call reports success.
        /// </summary>
        public bool isRestartJulius = false;

        public bool IsClick
        {
            get { return m_isClick;}
            set { m_isClick = value;}
        }

        private QuestMessageController m_questMessageCtr = new QuestMessageController();
        /// <summary>
        /// Set when the app returns to the foreground. While it is set, Update does nothing but
        /// LostFocusCheck, which clears it once the mic state has been restored.
        /// </summary>
        public bool isLostFocus { get; private set; }
        /// <summary>
        /// Starts true. ReleaseSpeakButton clears it when it stops an active recognition, and
        /// StartEndTalkButtonChange(true) waits until some other code sets it back. In the push
        /// state it, or isFocus, allows the full button reset.
        /// </summary>
        public bool IsJuliusRestart = true;
        /// <summary>
        /// Cleared whenever the push state is fully reset. While it is set,
        /// StartEndTalkButtonChange(true) skips restoring the default mic status and only clears
        /// the flag.
        /// </summary>
        public bool IsCorrect = false; // 正解したかどうか
        /// <summary>
        /// True while WaitVoiceEnd runs. Opening the menu and releasing the mode-switch button both
        /// wait for it.
        /// </summary>
        private bool IsWaitVoice = false;
        public bool IsEvaluating = false;// 評価中かどうか
        /// <summary>
        /// Set when the app pauses mid push-to-talk. The next judging transition then skips all its
        /// UI changes and clears the flag.
        /// </summary>
        public bool isPause = false;

        /// <summary>
        /// Set when the recognizer stops without a button release, through StopJuliusAction. The
        /// next full push reset shows the start button again and hides the mic icons.
        /// </summary>
        private bool isAutoStop = false; // 自動録音中に離されたら

        /// <summary>
        /// Cleared when the listening state is entered.
        /// </summary>
        public bool isRecovery = false;   // 復帰
        /// <summary>
        /// Set by LogDialog so that MenuButton(false) does not force the Play status after the log
        /// closes, and cleared there.
        /// </summary>
        private bool isOpenLog = false;   // ログを開いたかどうか

        /// <summary>
        /// Cached in Start only in the Solvitra layout. Together with endRectTransform they are
        /// read only by the mode-switch drag code, which runs only in that layout.
        /// </summary>
        private RectTransform normalRectTransform;
        private RectTransform realRectTransform;
        private RectTransform endRectTransform;

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns. Nothing happens when _isStopPause is set or the recognizer has not passed
        /// Initialize. On pause a running recognizer is stopped, and the state needed for a later
        /// restart is recorded. On return the mic is forced to justawait, the menu is locked, and
        /// isLostFocus hands recovery to LostFocusCheck in Update.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (_isStopPause) return;//ポーズフラグがOnならば処理を抜ける

            if (JuliusManager.GetStatus() == JuliusManager.Status.Non ||
                JuliusManager.GetStatus() == JuliusManager.Status.Initialize) return;

            if (pauseStatus)
            {
                if (JuliusManager.GetStatus() == JuliusManager.Status.Start ||
                    JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
                {
                    JuliusManager.Instance.Stop(false);
                    // A hidden Solvitra push button means the user is mid-press. The start button
                    // is restored, and isPause makes the judging transition that follows a no-op.
                    if (!isAutoMode && !m_envPushToTalkButton.gameObject.activeSelf)
                    {
                        StartTalkButtonActive(true);
                        isPause = true;
                    }

                    // Auto mode restarts the recognizer from LostFocusCheck. Push mode leaves the
                    // restart to the scenario manager through isRestartPushToTalk.
                    isRestartJulius = isAutoMode;
                    m_scenarioManager.isRestartPushToTalk = !isAutoMode;
                }
            }
            else
            {
                // Recovery begins from a locked state. LostFocusCheck moves to auto or push once
                // the recognizer reports the matching status.
                ChangeMicStatus(MicStatus.justawait);
                m_toggleMenuButton.SetValid(false);
                isLostFocus = true;
            }
        }

        /// <summary>
        /// Caches the menu toggle and starts it on, then parks both banners on their "non"
        /// animation so nothing shows until ShowSpeakNow or ShowPushToTalk runs. Start and
        /// ChangeMicStatus both use m_toggleMenuButton, which is assigned only here, so this has to
        /// run first.
        /// </summary>
        public override void OptionSetting()
        {
            m_toggleMenuButton = m_menuButton.GetComponent<LayoutUGUIToggle>();

            m_toggleMenuButton.Toggle.isOn = true;

            m_speakNow.View.StartAnimGoStop("non");
            m_pushToTalk.View.StartAnimGoStop("non");

        }

        // Use this for initialization
        void Start()
        {
            //アドバイザー吹き出しはオフ
            if (PlayData.Instance.LPTMode == PlayData.LPT.Try && !isTalkTextButton && m_envCharSpeakObj.gameObject.activeInHierarchy)
            { 
                // In Try mode the bubble starts hidden unless the user has already turned it on
                // with the talk-text button.
                m_envCharSpeakObj.gameObject.SetActive(false);
            }

            isSettingApiData = gameObject.AddComponent<Project.Home.SettingApiData>();

            foreach (Text text in GetComponentsInChildren<Text>(true))
            {
                if (text.name.Contains("jpn"))
                {
                    // Every child Text whose name contains "jpn" is recoloured. Each of those
                    // Texts must carry a UguiInfoComponent, because the result of GetComponent is
                    // used without a check.
                    text.GetComponent<UguiInfoComponent>().View.Col = new UnityEngine.Color(69.0f / 255.0f, 56.0f / 255.0f, 55.0f / 255.0f);
                }

                if (PlayData.Instance.IsSolvitraFlag)
                {
                    text.lineSpacing = 1.0f;
                }

            }

            // ?アイコンは初回非表示
            foreach (UguiInfoComponent go in m_questionIcoSayagainList)
            {
                go.View.enabled = false;
            }

            m_scenarioManager = transform.root.GetComponent<SolvitraScenarioManager>();
            // Snapshot of the recognition setting at scene start. The auto popup handlers send the
            // setting to the server only when the value they end with differs from this snapshot.
            PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            // マイクボタン操作
            if (!PlayData.Instance.IsSolvitraFlag)
            {
                //　スキップボタン操作
                m_skipButton.onClick.AddListener(SkipButton_OnClick);

                // マイクの状態を押下
                m_micOnButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(MicOnOffButton_OnClick);
                // Both mic mode buttons share one handler, which flips the mode whichever one is
                // pressed.
                m_micOffButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(MicOnOffButton_OnClick);

                // サイドメニュー操作
                m_toggleMenuButton.onClick.AddListener(() => { MenuButton_OnClick(); });
                // The log, retire and help items share the m_isClick lock, so only one of them can
                // be in progress at a time.
                m_logButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { LogButton_OnClick(); });
                m_retireButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RetireButton_OnClick(); });
                m_helpButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { HelpButton_OnClick(); });

                // 認識設定ボタン操作
                m_autoRecognitionButton.onClick.AddListener(() => { AutoButton_OnClick(); });
                m_autoPopupOnButton.onClick.AddListener(() => { AutoPopupOnButton_OnClick(); });
                m_autoPopupOffButton.onClick.AddListener(() => { AutoPopupOffButton_OnClick(); });

                // Recordingボタン操作
                m_recordingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordingButton_OnClick(); });
                m_modelPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { ModelPlayButton_OnClick(); });
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordPlayButton_OnClick(); });

                // エミー初期化
                ResourceAccessor.GetPrefab("oth_message_layout_root", m_emmyWindow.transform.parent);

                // マイクボタンの押下判定をセット
                var trigger = m_pushButton.gameObject.AddComponent<EventTrigger>();
                // The push button gets raw pointer events instead of a click, so holding it down
                // starts recognition and lifting the finger releases it.
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                entry.callback.AddListener((x) => SpeakButton_OnPointerDown());   // マイクボタン押下

                trigger.triggers.Add(entry);
                var entryUp = new EventTrigger.Entry();
                entryUp.eventID = EventTriggerType.PointerUp;
                entryUp.callback.AddListener((x) => SpeakButton_OnPointerUp());   // マイクボタン離す
                trigger.triggers.Add(entryUp);

                // ボタン
                m_startToTalkButton.onClick.AddListener(SpeakButton_OnPointerDown);   // マイクボタン押下
                // The end-talk button's click also releases, which gives a tap-to-start,
                // tap-to-stop path next to the hold gesture.
                m_endToTalkButton.onClick.AddListener(() => { SpeakButton_OnPointerUp(); });   // マイクボタン押下

            }
            else
            {
                // The Solvitra layout uses its own m_env buttons, so the images and hit checks of
                // the other layout are switched off.
                for (int i = 0; i < m_envDisableImage.Length; i++)
                {
                    m_envDisableImage[i].enabled = false;
                }

                for (int j = 0; j < m_envMenuHitCheck.Length; j++)
                {
                    m_envMenuHitCheck[j].enabled = false;
                }

                m_envDisableMic.SetActive(false);
                m_envShadowAndroid.SetActive(true);

                // The talk log is emptied at scene start, so the repeat-voice button only finds
                // lines spoken in this session.
                PlayData.Instance.m_talkLogList.Clear();

                m_evaluationManager = m_envEvaluationObj.GetComponent<SolvitraEvaluationManager>();

                //プッシュツートークボタン
                m_envPushToTalkButton.onClick.AddListener(SpeakButton_OnPointerDown);   // マイクボタン押下
                m_envEndToTalkButton.onClick.AddListener(() => { SpeakButton_OnPointerUp(); });  // マイクボタン

                m_envSkipButton.onClick.AddListener(SkipButton_OnClick);

                m_envTalkLogButton.onClick.AddListener(() => { LogButton_OnClick(); });

                //リタイヤ
                m_envEndButton.onClick.AddListener(() => { RetireButton_OnClick(); });

                //台詞表示
                m_envTalkTextButton.onClick.AddListener(() => { TalkTextButton_OnClick(); });

                //再発話
                m_envRepeatButton.onClick.AddListener(() => { StartCoroutine(RepeatVoiceButton_OnClick()); });

                //モード切替
                var modetrigger = m_envToNormalModeButton.gameObject.AddComponent<EventTrigger>();
                // Both mode buttons share the same down and up handlers. Which way the switch goes
                // is decided later from isAutoMode, not from which button was pressed.
                var modeentry = new EventTrigger.Entry();
                modeentry.eventID = EventTriggerType.PointerDown;
                modeentry.callback.AddListener((x) => ModeChangeButton_OnDown());   // マイクボタン押下
                modetrigger.triggers.Add(modeentry);
                var modeentryUp = new EventTrigger.Entry();
                modeentryUp.eventID = EventTriggerType.PointerUp;
                modeentryUp.callback.AddListener((x) => ModeChangeButton_OnUp());   // マイクボタン離す
                modetrigger.triggers.Add(modeentryUp);

                var modetriggerReal = m_envToRealModeButton.gameObject.AddComponent<EventTrigger>();
                var modeentryReal = new EventTrigger.Entry();
                modeentryReal.eventID = EventTriggerType.PointerDown;
                modeentryReal.callback.AddListener((x) => ModeChangeButton_OnDown());   // マイクボタン押下
                modetriggerReal.triggers.Add(modeentryReal);
                var modeentryUpReal = new EventTrigger.Entry();
                modeentryUpReal.eventID = EventTriggerType.PointerUp;
                modeentryUpReal.callback.AddListener((x) => ModeChangeButton_OnUp());   // マイクボタン離す
                modetriggerReal.triggers.Add(modeentryUpReal);

                //切り替えボタン
                normalRectTransform = m_envToNormalModeButton.GetComponent<RectTransform>();
                realRectTransform = m_envToRealModeButton.GetComponent<RectTransform>();
                endRectTransform = m_envModeChangeButtonEnd.GetComponent<RectTransform>();

                m_defaultIconPos = normalRectTransform.anchoredPosition;
                // For example, a default x of 100 gives a left drag limit of 107.
                m_defaultIconPushPos = new Vector3(m_defaultIconPos.x + 7f, m_defaultIconPos.y, m_defaultIconPos.z);
            }

            // When the recognizer stops on its own, this records isAutoStop through the isRelease
            // == false path and does not run the release sequence.
            JuliusManager.Instance.StopJuliusAction = () => {
                SpeakButton_OnPointerUp(false);
            };

			// Keeps each animator's state when its object is deactivated, so a button shown again
			// resumes from where its in/out animation left it.
			m_startToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_endToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_autoObjectAnimator.keepAnimatorStateOnDisable = true;
            m_micSpeakAnimator.keepAnimatorStateOnDisable = true;

            // Moves the popup two levels up the hierarchy and to the end of its siblings, so it
            // draws above this controller's UI.
            m_autoPopupAnimator.transform.SetParent(transform.parent.parent);
            m_autoPopupAnimator.transform.SetAsLastSibling();

            // 発音例ボタン
            m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(0); });
            // Each list passes the index within its own list, so the second double button and the
            // second triple button both request sample 1. The single button always requests 0.
            for (int i = 0; i < m_buttonDoubleSampleVoice.Count; i++)
            {
                var idx = i;
                m_buttonDoubleSampleVoice[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(idx); });
            }
            for (int i = 0; i < m_buttonTripleSampleVoice.Count; i++)
            {
                var idx = i;
                m_buttonTripleSampleVoice[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { SpeakExampleButton_OnClick(idx); });
            }

            if (PlayData.Instance.IsSolvitraFlag)
            {
                // In the Solvitra layout only the triple env buttons get listeners here.
                for (int i = 0; i < m_envButtonTripleSampleVoice.Count; i++)
                {
                    var idx = i;
                    m_envButtonTripleSampleVoice[i].onClick.AddListener(() => { SpeakExampleButton_OnClick(idx); });
                }
            }

            m_upperSpeak.View.StartAnimGoStop("st_wait", "st_stop");

            // The SpeakingCheck and OPPT role plays hide the lower speech panel and never start
            // its wait animation.
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training &&
                PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay &&
                (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck ||
                PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT))
            {
                m_underSpeak.View.enabled = false;
            }
            else
            {
                m_underSpeak.View.StartAnimGoStop("st_wait", "st_stop");
            }

            // With isFirst true the coroutine only parks every question icon at Y 10000, off
            // screen, until SetQuestionIconSayagain places them.
            StartCoQestionIconSayagain(true);

            // The mode is read from PlayData before the first justawait, because that transition
            // hides the Speak Now or Push to Talk banner according to isAutoMode.
            MicOnOffButton_Init();
            ChangeMicStatus(MicStatus.justawait);
            // The mic mode buttons stay disabled and greyed until some later call enables them.
            MicButtonSetValid(false);
            m_footerButtons.View.StartAnimGoStop("st_wait", "st_stop");
            m_sideMenu.View.StartAnimGoStop("st_wait", "st_stop");

            //フォントサイズ更新
            if (!PlayData.Instance.IsSolvitraFlag)
                FontUpdate();

        }

        /// <summary>
        /// Each frame after layout, the auto-recognition button group is moved horizontally to the
        /// retire button's x, keeping its own y and z.
        /// </summary>
        private void LateUpdate()
        {
            // Runs every frame in both layouts, so m_autoButtonparent and m_retireButton must be
            // assigned even when IsSolvitraFlag is set.
            Vector3 tran = m_autoButtonparent.transform.position;
            tran.x = m_retireButton.transform.position.x;
            m_autoButtonparent.transform.position = tran;
        }

        /// <summary>
        /// While focus recovery is pending nothing else runs, so the mode-switch drag stops until
        /// LostFocusCheck clears isLostFocus.
        /// </summary>
        void Update()
        {
            if (isLostFocus)
            {
                LostFocusCheck();
                return;
            }

            if (PlayData.Instance.IsSolvitraFlag)
            {
                ModeChangeButton_OnHold();
            }
        }

        /// <summary>
        /// Maps the lesson's content case to a Font_Ctr size parameter and applies it to the upper
        /// Japanese and English lines, the speaker name and the message text. GIVEEXAMPLE and any
        /// unlisted case return first and leave the fonts unchanged.
        /// </summary>
        private void FontUpdate()
        {
            int prm = 0;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION: prm = Font_Ctr.FNSC_INTRODUCTION; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.READING: prm = Font_Ctr.FNSC_READING; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE: prm = Font_Ctr.FNSC_PICTURE; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER: prm = Font_Ctr.FNSC_NUMBER; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION: prm = Font_Ctr.FNSC_PRONUNCIATION; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words: prm = Font_Ctr.FNSC_TRANSLATION_WORDS; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences: prm = Font_Ctr.FNSC_TRANSLATION_SENTENS; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1: prm = Font_Ctr.FNSC_TOEIC_QUIZ_1; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2: prm = Font_Ctr.FNSC_TOEIC_QUIZ_2; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING: prm = Font_Ctr.FNSC_ROLE_PLAYING; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW: prm = Font_Ctr.FNSC_INTERVIEW; break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE: return;
                default: return;
            }

            // The getters return the m_env Texts in the Solvitra layout, but Start calls this
            // method only outside it.
            Font_Ctr.Instance.SetFontParam(GetUpperTalkTextJp(), prm, Font_Ctr.LOC_UP_WINDOW_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetUpperTalkTextEn(), prm, Font_Ctr.LOC_UP_WINDOW_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetSpeekerText(), prm, Font_Ctr.LOC_UP_WINDOW_NAME, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(GetEmmyText(), prm, Font_Ctr.LOC_DOWN_MESSAGE, Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// Called every frame while isLostFocus is set. A pending restart takes the first frames:
        /// the same frame returns after each StartJulius call, and the flag clears once a call
        /// reports true. After that, auto mode waits for the Start status and push mode waits for
        /// Initialize while the mic is still in justawait.
        /// </summary>
        private void LostFocusCheck()
        {
            // LoginFailにてjuliusが復帰不能になった際のリスタート
            if (isRestartJulius)
            {
                bool isResult = JuliusManager.Instance.StartJulius(false);
                if (isResult)
                {
                    Debug.Log("Juliusの起動開始");
                    isRestartJulius = false;
                }

                return;
            }

            if (IsAutoMode())
            {
                // 開始位置－オートモード時
                if(JuliusManager.GetStatus() == JuliusManager.Status.Start)
                {
                    ChangeMicStatus(MicStatus.auto);
                    m_toggleMenuButton.SetValid(true);

                    // In auto mode isLostFocus stays set until the recognizer reaches Start, so
                    // recovery is checked again every frame.
                    isLostFocus = false;
                }
            }
            else
            {
                // 開始位置－プッシュ時
                if (JuliusManager.GetStatus() == JuliusManager.Status.Initialize &&
                    GetMicStatus() == MicStatus.justawait)
                {
                    // isFocus is true so the push branch runs its full reset even when
                    // IsJuliusRestart is false.
                    ChangeMicStatus(MicStatus.push, true);
                    m_toggleMenuButton.SetValid(true);
                    isLostFocus = false;
                }
            }
        }

        /// <summary>
        /// 自動認識－プッシュトーク　チェンジデジグ
        /// </summary>
        public void MicOnOffButton_Init()
        {
            // Both mode buttons are locked during setup and unlocked at the end, so a tap cannot
            // hit a half-configured state.
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            
            // isAutoMode is always reloaded from the persisted setting here, replacing its true
            // initial value.
            isAutoMode = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            AbsoluteLayout myAbs = null;
            if (isAutoMode)
            {
                myAbs = m_micOnButton.View as AbsoluteLayout;
            }
            else
            {
                myAbs = m_micOffButton.View as AbsoluteLayout;
            }

            // "00" is the auto-mode frame and "01" the push-mode frame. The same convention is
            // used by the push, auto and mic buttons in MicStateChange.
            m_micOnButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            myAbs.StartAllAnimGoStop("st_wait_k01");

            m_pushButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_autoButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");

            // Only one talk control is visible: the start button in push mode, or the auto
            // indicator in auto mode.
            m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            m_autoObjectButton.gameObject.SetActive(isAutoMode);
            // The auto indicator is shown but its Button component is disabled, so it does not
            // react to clicks.
            m_autoObjectButton.enabled = false;

            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envPushToTalkButton.transform.parent.gameObject.SetActive(!isAutoMode);
                m_envDisableButtonObj.SetActive(!isAutoMode);

                m_envAutoButton.transform.parent.gameObject.SetActive(isAutoMode);
                m_envAutoButton.interactable = false;
            }

            // The scenario manager is told the mic is on exactly when auto mode is selected.
            m_scenarioManager.isMicOn = isAutoMode;
            Debug.Log(m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");

            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
        }

        /// <summary>
        /// マイクの状態を変える
        /// </summary>
        public void MicOnOffButton_OnClick()
        {
            // A click that arrives while a switch is still running is dropped. The coroutine
            // clears the flag as its last step.
            if (IsMicOnOffChange) return;
            IsMicOnOffChange = true;
            StartCoroutine(MicStateChange());
        }

        /// <summary>
        /// Switches to the opposite mode. The recognizer is stopped first if it was listening. The
        /// current button's off animation is then played and waited for, the buttons are swapped,
        /// subscribers are notified, and recognition restarts only if it had been running and the
        /// scenario is still in Speak.
        /// </summary>
        private IEnumerator MicStateChange()
        {
			bool IsRestart = false;

            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

            // Only auto or push means recognition was active or could start. In any other state
            // the mode flips without a restart.
            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
				IsRestart = true;
                ChangeMicStatus(MicStatus.justawait);
                yield return m_scenarioManager.StopJulius();
            }

            // オートモード反転
            isAutoMode = !isAutoMode;
            // The new mode is saved in PlayData, so MicOnOffButton_Init picks it up the next time
            // it runs.
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isAutoMode;

            m_micChangeEffect.View.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");

            AbsoluteLayout beforeAbs;
            AbsoluteLayout afterAbs;
            if (isAutoMode)
            {
                beforeAbs = m_micOffButton.View as AbsoluteLayout;
                afterAbs = m_micOnButton.View as AbsoluteLayout;
            }
            else
            {
                beforeAbs = m_micOnButton.View as AbsoluteLayout;
                afterAbs = m_micOffButton.View as AbsoluteLayout;
            }

            beforeAbs.StartAllAnimGoStop("go_bot_mic_off_k01", "st_bot_mic_off_k01");
            // Waits for the outgoing button's animation to finish before the buttons swap.
            while (beforeAbs.IsPlayingAll())
            {
                yield return null;
            }

            m_micOnButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            afterAbs.StartAllAnimGoStop("st_wait_k01");

            if (Callback_MicModeChange != null)
                Callback_MicModeChange(isAutoMode);

            // After a switch to push mode no recognizer is started. The push state waits for the
            // user to press.
            if (IsRestart && m_scenarioManager.GetScenarioStatus() == SolvitraScenarioManager.Status.Speak)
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

            m_pushButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_autoButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");

            m_scenarioManager.isMicOn = isAutoMode;
            Debug.Log(m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");

            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);

            IsMicOnOffChange = false;
        }

        /// <summary>
        /// Sets an explicit mode; the auto popup and the Solvitra swipe use this overload. The
        /// recognizer is always stopped. The method then waits for any voice and any popup to
        /// finish, restarts recognition only if the scenario is in Speak, and holds isChangeMode
        /// for another half second.
        /// </summary>
        private IEnumerator MicStateChange(bool value)
        {
            bool IsRestart = false;

            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
                ChangeMicStatus(MicStatus.justawait);
            }

            // シナリオ用認識が入っていたらリセット
            if (JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // Drops the judge request and the partial result of an in-progress recognition, so
                // speech from before the switch is not scored.
                m_scenarioManager.isJudge = false;
                JuliusResult.GetInstance().Initialize();
            }

            // IsRestart is set unconditionally, so the restart further down depends only on the
            // scenario status.
            IsRestart = true;

            yield return m_scenarioManager.StopJulius();

            // オートモード反転
            isAutoMode = value;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = value;


            if (Callback_MicModeChange != null)
                Callback_MicModeChange(isAutoMode);

            m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            m_autoObjectButton.gameObject.SetActive(isAutoMode);

            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envPushToTalkButton.transform.parent.gameObject.SetActive(!isAutoMode);
                m_envPushToTalkButton.gameObject.SetActive(!isAutoMode);
                m_envAutoButton.transform.parent.gameObject.SetActive(isAutoMode);
                m_envAutoButton.gameObject.SetActive(isAutoMode);

                // The Solvitra auto button is clickable only in Speak. Outside Speak the disabled
                // overlay is shown on top of it.
                if (m_scenarioManager.GetScenarioStatus() == SolvitraScenarioManager.Status.Speak)
                {
                    m_envAutoButton.interactable = true;
                }
                else
                {
                    m_envAutoButton.interactable = false;
                    m_envDisableButtonObj.gameObject.SetActive(true);
                }


                m_envMicVolumeObj.SetActive(false);
            }

            // Waits for character and sample voices, which may also move the scenario into Speak
            // before the status check below.
            yield return WaitVoiceEnd();

            if (PopupManager.IsExistPopUp())
            {
                while (PopupManager.IsExistPopUp())
                {
                    yield return null;
                }
            }


            // マイクの状態によって、自動認識再開をする
            if (IsRestart)
            {
                Debug.Log("シナリオステータス : " + m_scenarioManager.GetScenarioStatus());
                // For example, a switch made during a character line waits through WaitVoiceEnd,
                // finds the status is now Speak and starts listening in auto mode.
                if (m_scenarioManager.GetScenarioStatus() == SolvitraScenarioManager.Status.Speak)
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
            }

            m_scenarioManager.isMicOn = isAutoMode;

            Debug.Log(m_scenarioManager.isMicOn ? "マイクON" : "マイクOFF");

            // The half-second delay keeps isChangeMode set, and modeChangeButtonUpEvent waits on
            // that flag before it closes the menu.
            yield return new WaitForSeconds(0.5f);
            isChangeMode = false;
            IsMicOnOffChange = false;
        }

        /// <summary>
        /// Speak Now!
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShowSpeakNow(bool isIn)
        {
            // The guards compare only against the shared m_speakIconStatus, so a repeated in or
            // out request returns without replaying animations.
            if (m_speakIconStatus == SpeakIconStatus.SpeakNow && isIn) yield break;
            if (m_speakIconStatus == SpeakIconStatus.non && !isIn) yield break;

            if (isIn)
            {
                m_speakIconStatus = SpeakIconStatus.SpeakNow;
            }
            else
            {
                m_speakIconStatus = SpeakIconStatus.non;
            }
            
            Debug.Log("Speak Now! を" + (isIn ? "出す" : "しまう"));
            // Both banner components are moved to their "00" graphics, then m_speakNow plays the
            // in or out sequence.
            m_speakNow.View.StartAnimGoStop("00");
            m_pushToTalk.View.StartAnimGoStop("00");
            yield return SetSpeakAnimation(m_speakNow, isIn);
        }

        /// <summary>
        /// Push to Talk!
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShowPushToTalk(bool isIn)
        {
            
            // Same dedupe as ShowSpeakNow, using the PushtoTalk status.
            if (m_speakIconStatus == SpeakIconStatus.PushtoTalk && isIn) yield break;
            if (m_speakIconStatus == SpeakIconStatus.non && !isIn) yield break;

            if (isIn)
            {
                m_speakIconStatus = SpeakIconStatus.PushtoTalk;
            }
            else
            {
                m_speakIconStatus = SpeakIconStatus.non;
            }

            Debug.Log("Push to Talk! を" + (isIn ? "出す" : "しまう"));
            // "01" switches both components to the Push to Talk graphics before the animation runs
            // on m_pushToTalk.
            m_speakNow.View.StartAnimGoStop("01");
            m_pushToTalk.View.StartAnimGoStop("01");
            yield return SetSpeakAnimation(m_pushToTalk, isIn);
        }

        /// <summary>
        /// Plays the in or out sequence on every child view and waits until all have stopped. An in
        /// then starts the idle loop, and an out parks both banners on "non".
        /// </summary>
        private IEnumerator SetSpeakAnimation(UguiInfoComponent comp, bool isIn)
        {
            AbsoluteLayout abs = comp.View as AbsoluteLayout;

            if (isIn)
            {
                abs.StartAllAnimGoStop("go_in", "st_in");
                while (abs.IsPlayingAll())
                {
                    yield return null;
                }

                // The idle loop runs from the "logo" frame to "loen" until the out sequence
                // replaces it.
                abs.StartAllAnimLoop("logo", "loen");
            }
            else
            {
                abs.StartAllAnimGoStop("go_out", "st_out");
                while (abs.IsPlayingAll())
                {
                    yield return null;
                }

                // Both banners are reset, whichever one was shown, so the next show starts clean.
                m_speakNow.View.StartAnimGoStop("non");
                m_pushToTalk.View.StartAnimGoStop("non");
            }
        }

        ///<summary>
        /// プッシュトークのマイクボタンを押したときの判定
        ///</summary>
        public void SpeakButton_OnPointerDown()
        {
            // シナリオ状態がスピーク、マイクの状態が押下可能時
            if (m_scenarioManager.GetScenarioStatus() == SolvitraScenarioManager.Status.Speak &&
                m_micStatus == MicStatus.push && !isPush)
            {
                // Runs only in Speak, with the mic in push and no release in progress. For
                // example, a tap while judging is ignored because the mic status is judging, not
                // push.
                Debug.Log("押しっぱ");
                // Entering speak swaps the start button for the end button through
                // StartEndTalkButtonChange(false).
                ChangeMicStatus(MicStatus.speak);
                m_scenarioManager.StartJulius();
 
                m_scenarioManager.isMicOn = true;

            }
        }

        ///<summary>
        ///プッシュトークのマイクボタンを離したときの判定
        ///</summary>
        public void SpeakButton_OnPointerUp(bool isRelease = true)
        {
            // The recognizer-stopped callback passes false. It only records isAutoStop, and only
            // when no release is running, so the button swap is left to the next push reset.
            if (!isRelease)
            {
                if (!isPush)
                {
                    isAutoStop = true;
                }

                return;
            }

            // Only speak or listening can be released. isPush ensures a double tap starts one
            // release coroutine.
            if (m_micStatus == MicStatus.speak || m_micStatus == MicStatus.listening)
            {
                if (!isPush)
                {
                    isPush = true;
                    StartCoroutine(ReleaseSpeakButton());
                }
            }
        }


        /// <summary>
        /// Ends a push-to-talk turn. If recognition had started it moves to judging, stops the
        /// recognizer and waits for Initialize. Otherwise it waits for the recognizer to reach
        /// Start, or for the scenario to leave Speak, before stopping it. Then it swaps the end
        /// button back to the start button.
        /// </summary>
        private IEnumerator ReleaseSpeakButton()
        {
            // One frame of delay. A justawait transition in that frame clears isPush, and the
            // check below then abandons the release.
            yield return null;

            // 2回押されていたら処理スキップ
            if (!isPush) yield break;

            Debug.Log("EventTime:SpeechStop_" + System.DateTime.Now.ToString());
            // Stamps the release time into the recognizer's result record.
            JuliusManager.Instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStop, System.DateTime.Now);

            if (JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // Clearing this makes StartEndTalkButtonChange(true) wait until other code sets it
                // back before it restores the start button.
                IsJuliusRestart = false;
                ChangeMicStatus(MicStatus.judging);
                yield return StartCoroutine(m_scenarioManager.StopJulius());

                // Waits for the recognizer to fully return to Initialize, so the next press cannot
                // start it while it is still shutting down.
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
            }
            else
            {
                // juliusworkerが開始します待ち
                while (m_scenarioManager.GetScenarioStatus() == SolvitraScenarioManager.Status.Speak &&
                       JuliusManager.GetStatus() != JuliusManager.Status.Start)
                {
                    yield return null;
                }

                // Stopping right after Start covers a release that comes before recognition has
                // produced anything.
                yield return StartCoroutine(m_scenarioManager.StopJulius());
            }

            // Started, not awaited: the button swap animates while isPush clears and the mic is
            // marked off.
            StartCoroutine(StartEndTalkButtonChange(true));

            isPush = false;
            Debug.Log("離した");

            m_scenarioManager.isMicOn = false;
        }

        /// <summary>
        /// デフォルトのマイクの状態
        /// </summary>
        public void SetDefaultMicStatus(bool isFocus = false)
        {
            // isFocus is passed through so callers can force the full push reset even when the
            // status is already push.
            if (isAutoMode)
            {
                ChangeMicStatus(MicStatus.auto, isFocus);
            }
            else
            {
                ChangeMicStatus(MicStatus.push, isFocus);
            }
        }

        /// <summary>
        /// マイクの状態に設定
        /// </summary>
        public void MicButtonSetValid(bool value)
        {
            // Both buttons get the same validity, but only the button for the current mode is
            // tinted active or waiting.
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            if (value)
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
        /// 入力認識ボタンの状態を変更
        /// </summary>
        public void ChangeMicStatus(MicStatus status, bool isFocus = false)
        {
            // 選択された表示の状態 押下は除く
            // isFocus＝何も状態でも必ず実行する
            if (m_micStatus == status && !isFocus)
                return;

            // solvitra用
            if (PlayData.Instance.IsSolvitraFlag &&
                m_micStatus == MicStatus.judging &&
                status == MicStatus.listening)
                return;

            // Two guards come before this. A repeat of the current status is ignored unless
            // isFocus forces it. In the Solvitra layout a listening request while judging is
            // ignored, so the judging UI stays in place.
            m_micStatus = status;
            Debug.Log(m_micStatus.ToString() + "にする！");

            switch (status)
            {
                // Speak is the pressed state: menus lock, the mic shows ok, and the start button
                // animates out while the end button comes in.
                case MicStatus.speak:
                    SetButtonInteractable(false);
                    ChangeMicText(MicStatus.speak);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0.0f);
                    // Not awaited, so the rest of this case runs while the buttons animate.
                    StartCoroutine(StartEndTalkButtonChange(false));

                    m_envShadow.SetActive(true);
                    m_envSkipButton.gameObject.SetActive(false);
                    Debug.LogWarning("受付中-----------------------------------");
                    break;
                // Listening is shown after speech is detected. The Solvitra skip button is
                // disabled in auto mode and hidden in push mode.
                case MicStatus.listening:
                    isRecovery = false;
                    SetButtonInteractable(false);
                    ChangeMicText(MicStatus.listening);
                    ChangeMicColor(MicColor.listen);
                    ChangeMicMark(MicMark.ok);

                    MicStatusChange(false);

                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        if (isAutoMode)
                        {
                            m_envSkipButton.interactable = false;
                        }
                        else
                        {
                            m_envSkipButton.gameObject.SetActive(false);
                        }
                    }

                    Debug.LogWarning("聞き取り中-----------------------------------");
                    break;
                // Justawait is the locked state between turns. It hides the banner for the current
                // mode, clears isPush and isMicOn, hides the Solvitra loading indicator, and
                // disables the push, skip, sample voice and mic mode buttons.
                case MicStatus.justawait:
                    if (isAutoMode)
                    {
                        StartCoroutine(ShowSpeakNow(false));
                    }
                    else
                    {
                        StartCoroutine(ShowPushToTalk(false));

                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            m_envDisableButtonObj.SetActive(true);
                            m_envShadow.SetActive(false);
                        }
                    }

                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        if (m_envLoadingObj.gameObject.activeInHierarchy)
                            m_envLoadingObj.SetActive(false);

                    }

                    if (isPush)
                        isPush = false;
                    if (m_scenarioManager.isMicOn)
                        m_scenarioManager.isMicOn = false;

                    m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

                    // The general buttons are enabled first and the skip, sample voice and mic
                    // mode buttons are disabled after that, so the menu, log and retire stay
                    // usable while talking is blocked.
                    SetButtonInteractable(true);

                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        SolvitraSetButtonInteractable(false);
                    }

                    m_skipButton.interactable = false;
                    m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().SetValid(false);
                    foreach (var func in m_buttonDoubleSampleVoice)
                    {
                        func.GetComponent<LayoutUGUIButton>().SetValid(false);
                    }
                    foreach (var func in m_buttonTripleSampleVoice)
                    {
                        func.GetComponent<LayoutUGUIButton>().SetValid(false);
                    }

                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        m_envButtonSingleSampleVoice.interactable = false;
                        foreach (var func in m_envButtonDoubleSampleVoice)
                        {
                            func.interactable = false;
                        }
                        foreach (var func in m_envButtonTripleSampleVoice)
                        {
                            func.interactable = false;
                        }

                        if (isAutoMode)
                        {
                            m_envSkipButton.interactable = false;
                            m_envAutoObj.SetActive(true);
                        }
                        else
                        {
                            m_envSkipButton.gameObject.SetActive(false);
                            m_envPushToTalkObj.SetActive(true);
                            m_envEndToTalkButton.gameObject.SetActive(false);
                        }
                    }

                    // Puts the Solvitra swipe button for the current mode back on screen.
                    SetModeChangeButtonActive(true);

                    MicButtonSetValid(false);
                    ChangeMicText(MicStatus.justawait);
                    ChangeMicColor(MicColor.wait);
                    ChangeMicMark(MicMark.non);
                    ChangeMicVolume(0.0f);
                    TalkButtonActive(false);
                    MicStatusChange(false);
                    MicActiveChange(false);
                    Debug.LogWarning("受付不可-----------------------------------");
                    break;
                // Judging shows the waiting display and, in the Solvitra layout, the loading
                // indicator in place of the talk control. isPause turns one judging request into a
                // no-op and is cleared in both cases.
                case MicStatus.judging:

                    if (!isPause)
                    {
                        SetButtonInteractable(false);
                        ChangeMicText(MicStatus.judging);
                        ChangeMicColor(MicColor.listen);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0.0f);
                        TalkButtonActive(false);
                        MicStatusChange(true);
                        MicActiveChange(false);

                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            if (isAutoMode)
                            {
                                m_envAutoObj.SetActive(false);
                            }
                            else
                            {
                                m_envPushToTalkObj.SetActive(false);
                            }

                            m_envMicVolumeObj.SetActive(false);
                            m_envLoadingObj.SetActive(true);
                        }

                        Debug.LogWarning("採点中-----------------------------------");
                    }
                    isPause = false;
                    break;
                // Auto is the listening-ready state in auto mode: buttons are enabled, the Speak
                // Now banner is shown and the mic is marked on.
                case MicStatus.auto:
                    // Runs in parallel and only logs while a popup is open. It does not delay the
                    // rest of this case.
                    StartCoroutine(WaitClosePopup());
                    StartCoroutine(ShowSpeakNow(true));
                    SetButtonInteractable(true);
                    ChangeMicText(MicStatus.auto);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0.0f);

                    // Keeps the scenario manager's mic flag in step with auto mode.
                    if (!m_scenarioManager.isMicOn)
                        m_scenarioManager.isMicOn = true;

                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        m_envToNormalModeButton.gameObject.SetActive(true);
                        m_envToRealModeButton.gameObject.SetActive(false);

                        if (m_envLoadingObj.activeInHierarchy)
                            m_envLoadingObj.SetActive(false);

                        if (!m_envAutoObj.activeInHierarchy)
                            m_envAutoObj.SetActive(true);
                    }

                    TalkButtonActive(true);
                    MicStatusChange(true, false);
                    MicActiveChange(true);
                    Debug.Log(m_envAutoButton.interactable);
                    Debug.LogWarning("自動認識中-----------------------------------");
                    break;
                // Push means ready to press. The push button is always re-enabled, but the rest of
                // the reset runs only on the first entry after a restart or when forced with
                // isFocus.
                case MicStatus.push:
                    StartCoroutine(WaitClosePopup());
                    StartCoroutine(ShowPushToTalk(true));
                    m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
                    SetButtonInteractable(true);
                    ChangeMicText(MicStatus.push);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0.0f);

                    // 初回のみと復帰の場合
                    if (IsJuliusRestart || isFocus)
                    {
                        m_envShadow.SetActive(true);

                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            m_envLoadingObj.SetActive(false);

                            if(!m_envPushToTalkObj.activeInHierarchy)
                                m_envPushToTalkObj.SetActive(true);

                            m_envPushToTalkButton.gameObject.SetActive(true);
                            m_envPushToTalkButton.interactable = true; // ボタン有効

                            m_envToNormalModeButton.gameObject.SetActive(false);
                            m_envToRealModeButton.gameObject.SetActive(true);
                            m_envDisableButtonObj.SetActive(false);

                            m_envEndToTalkButton.gameObject.SetActive(false);
                            m_envSkipButton.gameObject.SetActive(true);
                            m_envSkipButton.interactable = true;
                        }

                        IsCorrect = false;
                        TalkButtonActive(true);

                        // The mic icons are shown only when the end-talk button or the auto
                        // indicator is on screen.
                        if (m_endToTalkButton.gameObject.activeSelf || 
                            m_autoObjectButton.gameObject.activeSelf)
                        {
                            MicStatusChange(true, false);
                            MicActiveChange(true);
                        }

                        // After the recognizer stopped by itself, the start button is restored and
                        // the mic icons hidden instead of the meter display.
                        if (isAutoStop)
                        {
                            StartTalkButtonActive(true);
                            MicStatusChange(false);
                        }

                        isAutoStop = false;
                        Debug.LogWarning("押下可能-----------------------------------");
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets only whether the talk controls accept input. In the Solvitra layout it also shows
        /// or hides the skip button.
        /// </summary>
        private void TalkButtonActive(bool isActive)
        {
            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envPushToTalkButton.interactable = isActive;
                m_envAutoButton.interactable = isActive;

                m_envSkipButton.gameObject.SetActive(isActive);
                m_envSkipButton.interactable = isActive;
            }
            else
            {
                m_startToTalkButton.interactable = isActive;
                m_endToTalkButton.interactable = isActive;
                m_autoObjectButton.interactable = isActive;
            }
        }

        /// <summary>
        /// 「押下中」「マイク音量（スマホ）」の開始と終了切り替える
        /// </summary>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public IEnumerator StartEndTalkButtonChange(bool isStart)
        {
            // Swaps the push-to-talk start and end buttons with their animations: false brings in
            // the end button and true brings back the start button. Auto mode has no such buttons
            // and returns at once.
            if (isAutoMode)
            {
                yield break;
            }

            if (!isStart)
            {
                // Outside solvitra, the out-animation is skipped when the start button is already
                // hidden. Solvitra does not wait for animations to finish.
                if (!PlayData.Instance.IsSolvitraFlag && !m_startToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }
                // The yield below lets the animator apply the new state, so normalizedTime refers
                // to "Start_out" and not to the previous clip.
                m_startToTalkAnimator.Play("Start_out");
                yield return null;

                if (!PlayData.Instance.IsSolvitraFlag)
                {
                    yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
                }

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                m_endToTalkButton.interactable = true;

                if (PlayData.Instance.IsSolvitraFlag)
                {
                    m_envPushToTalkButton.gameObject.SetActive(isStart);
                    m_envShadow.SetActive(!isStart);

                    m_envEndToTalkButton.gameObject.SetActive(!isStart);
                    m_envEndToTalkButton.interactable = true;
                }

                m_endToTalkAnimator.Play("End_in");

                // The end button stays disabled until its in animation finishes, so it cannot be
                // released mid-animation outside Solvitra.
                m_endToTalkButton.enabled = false;

                MicActiveChange(true);
                MicStatusChange(true, false);

                yield return null;

                if (!PlayData.Instance.IsSolvitraFlag)
                {
                    yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
                }

                m_endToTalkButton.enabled = true;

            }
            else
            {
                // Nothing to swap back when the end button is already hidden.
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                MicActiveChange(false);
                MicStatusChange(false);

                // Waits for the release path to signal that the recognizer may be restarted before
                // the start button returns.
                if (!IsJuliusRestart)
                {
                    yield return new WaitWhile(() => IsJuliusRestart == false);
                }

                m_endToTalkAnimator.Play("End_out");
                yield return null;

                // Unlike the start branch, both waits here also run in the Solvitra layout.
                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

                m_endToTalkButton.enabled = true;

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                m_startToTalkButton.interactable = true;

                m_startToTalkAnimator.Play("Start_in");
                m_startToTalkButton.enabled = false;

                MicActiveChange(false);
                MicStatusChange(false);

                yield return null;

                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

                m_startToTalkButton.enabled = true;

                // When the turn was answered correctly, the default mic state is not restored, and
                // the flag is cleared for the next turn.
                if (!IsCorrect)
                {
                    SetDefaultMicStatus(true);
                    SetButtonInteractable(true);
                    m_envPushToTalkButton.enabled = true;
                }

                // エミー正解時の判定
                if (IsCorrect)
                {
                    IsCorrect = false;
                }
            }
        }

        /// <summary>
        /// 押下系ボタンの有効
        /// </summary>
        public void StartTalkButtonActive(bool isActive)
        {
            // Swaps the buttons at once, with no wait for animation, and hides the mic icons.
            // OnApplicationPause and the push reset use it.
            if (isAutoMode)
            {
                return;
            }

            m_startToTalkButton.gameObject.SetActive(isActive);
            m_endToTalkButton.gameObject.SetActive(!isActive);
            m_startToTalkButton.interactable = true;

            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envPushToTalkButton.gameObject.SetActive(isActive);
                m_envEndToTalkButton.gameObject.SetActive(!isActive);
                m_envPushToTalkButton.interactable = true;
            }

            m_startToTalkAnimator.Play("Start_in");
            MicActiveChange(false);
            MicStatusChange(false);
        }
        
        /// <summary>
        /// マイク音量（スマホ）
        /// マイクの表示変更
        /// </summary>
        private void MicStatusChange(bool isAllActive, bool isMicWait = true)
        {
            // With isAllActive false both mic icons are hidden. Otherwise exactly one shows: the
            // waiting icon when isMicWait is true, and the speaking icon when it is false.
            if(!isAllActive)
            {
                m_micWait.SetActive(false);
                m_micSpeak.SetActive(false);
                return;
            }

            m_micWait.SetActive(isMicWait);
            m_micSpeak.SetActive(!isMicWait);
            
        }

        /// <summary>
        /// マイクのアクティブ
        /// </summary>
        /// <param name="isActive"></param>
        private void MicActiveChange(bool isActive)
        {
            // マイク
            m_mic.SetActive(isActive);
            // Hiding the gauge also switches off each bar, so bars do not reappear lit the next
            // time the gauge is shown.
            m_meterGage.SetActive(isActive);
            if(!isActive)
                MetaerGageActive(false);
        }

        /// <summary>
        /// マイク音量（スマホ）
        /// 認識音量の表示
        /// </summary>
        public IEnumerator MetaerGage()
        {
            // Runs while the recognizer is in Start or Recognition and updates the volume bars
            // each frame. For example, with 8 bars each bar covers 1200 / 8 = 150. A volume of 650
            // gives 650 / 150 = 4, minus 1, so bars 0 to 3 light. A volume of 2000 is capped at
            // 1200 and gives level 7, so all 8 light. Below 150 the level is -1 and none light.
            while (JuliusManager.GetStatus() == JuliusManager.Status.Start || 
                   JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // 音量表示
                float juliusVolume = JuliusManager.Instance.GetVolume();
                int juliusVolumeMax = 1200;
                int eachVal = juliusVolumeMax / m_meterGageList.Count();
                float dVal = Math.Min(juliusVolume, juliusVolumeMax);
                int level = (int)(dVal / eachVal) - 1;
                // This is the volume as a 0–1 fraction of the 1200 cap, used as the scale of the
                // solvitra volume object. For example, 650 / 1200 ≈ 0.54.
                float howMuch = dVal / juliusVolumeMax;

                // The Solvitra volume object is scaled and shown only while listening, and hidden
                // and zero-scaled otherwise.
                if (PlayData.Instance.IsSolvitraFlag)
                {
                    if (m_micStatus == MicStatus.listening)
                    {
                        m_envMicVolumeObj.SetActive(true);
                        m_envMicVolumeObj.gameObject.transform.localScale = new Vector3(howMuch, howMuch);
                    }
                    else
                    {
                        m_envMicVolumeObj.SetActive(false);
                        m_envMicVolumeObj.gameObject.transform.localScale = new Vector3(0, 0);
                    }
                }

                for (int i = 0; i < m_meterGageList.Count(); i++)
                {
                    if (i <= level)
                    {
                        if (!m_meterGageList[i].activeSelf)
                            m_meterGageList[i].SetActive(true);
                    }
                    else
                    {
                        if (m_meterGageList[i].activeSelf)
                            m_meterGageList[i].SetActive(false);
                    }
                }

                yield return null;
            }
            
            // ジャッジ時に音量バーが残ってしまうのを解消
            foreach (GameObject img in m_meterGageList)
            {
                // When recognition ends, any bar still lit is turned off, so the last level does
                // not stay on screen during judging.
                if (img.activeSelf)
                    img.SetActive(false);
            }
        }

        private void MetaerGageActive(bool isActive)
        {
            // Sets every bar to the same state. MicActiveChange uses it to clear all bars.
            for (int i = 0; i < m_meterGageList.Count; i++)
            {
                m_meterGageList[i].SetActive(isActive);
            }
        }

        /// <summary>
        /// マイク色変更
        /// </summary>
        public void ChangeMicColor(MicColor status)
        {
            // Each child view of the auto and push colour and frame layouts plays the two-digit
            // ordinal. For example, MicColor.listen plays "01" on all four layouts.
            AbsoluteLayout abs = m_autoButtonColor.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            abs = m_autoButtonFrame.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            abs = m_pushButtonColor.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            abs = m_pushButtonFrame.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// マイクのテキスト変更
        /// </summary>
        public void ChangeMicText(MicStatus status)
        {
            // For example, MicStatus.push plays "05" on every child of both text layouts.
            AbsoluteLayout abs = m_autoButtonText.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            abs = m_pushButtonText.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        public void ChangeMicMark(MicMark status)
        {
            // For example, MicMark.non plays "02" on every child of both mark layouts.
            AbsoluteLayout abs = m_autoButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            abs = m_pushButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// マイクの音量
        /// </summary>
        /// <param name="rate">音量 0-1</param>
        public void ChangeMicVolume(float rate)
        {
            // Maps a 0 to 1 rate to a frame from 0 to 100. For example, 0.37 gives frame 37,
            // played as a single-frame range on both effect layouts.
            int frame = (int)(rate * 100);
            m_autoButtonEffect.View.StartAnimGoStopFrame(frame, frame);
            m_pushButtonEffect.View.StartAnimGoStopFrame(frame, frame);
        }

        /// <summary>
        /// サイドメニューをクリックしたとき
        /// </summary>
        public void MenuButton_OnClick()
        {
            // A click while m_isClick is set only flips the toggle. Otherwise this always opens
            // the menu, and closing goes through CloseMenu or the log flow.
            if (!m_isClick)
            {
                StartCoroutine(MenuButton(true));
            }

            m_toggleMenuButton.Toggle.isOn = !isMenuOpen;
        }

        private IEnumerator MenuButton(bool isOpen)
        {
            // Opening hides the question icons, adds the dim overlay outside the Solvitra layout,
            // waits for any voice and then pauses the scenario unless a mode switch is running.
            // Closing resumes recognition when a turn is waiting, removes the overlay and returns
            // to Play when no choices are showing. Both end with a 0.2 s delay before the menu
            // state updates and m_isClick is released.
            m_isClick = true;

            AbsoluteLayout abs = m_sideMenu.View as AbsoluteLayout;
            // 開く
            if (isOpen)
            {
                foreach (UguiInfoComponent go in m_questionIcoSayagainList)
                {
                    go.View.enabled = false;
                }

                if (!PlayData.Instance.IsSolvitraFlag)
                {
                    CreateFilter(() =>
                    {
                        CloseMenu();
                    });
                }

                // The open branch plays "st_wait" up to "st_stop" on each child view.
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("st_wait", "st_stop");
                }

                // しゃべってたら待つ
                while (IsWaitVoice)
                {
                    yield return null;
                }

                Debug.Log("停止前のシナリオステータス : " + m_scenarioManager.GetScenarioStatus());
                // During a swipe switch the scenario is not paused, because MicStateChange(bool)
                // is stopping and restarting the recognizer itself.
                if (!isChangeMode)
                {
                    yield return m_scenarioManager.Pause(false, false);
                }

                Debug.Log("停止後のシナリオステータス : " + m_scenarioManager.GetScenarioStatus());
            }
            else
            {
                // Resuming requires that no voice is playing, the mic is not already ready (auto
                // or push), the scenario is not in Speak and choices are showing. For example,
                // closing the menu while judging with choices on screen resumes listening.
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("go_out", "st_out");
                }

                // 各ボタンがアクティブ＆シナリオステータスがスピーク以外＆スキップで進めないなら
                if (!isPlayVoice &&
                    m_micStatus != MicStatus.push && m_micStatus != MicStatus.auto &&
                    m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Speak && 
                    m_scenarioManager.GetChoiceList().Count() != 0)
                {
                    // おしっぱor自動で判定日なって再開
                    if (isAutoMode)
                    {
                        m_scenarioManager.Resume();
                    }
                    else
                    {
                        m_scenarioManager.PushResume();
                    }
                }

                // Removing the overlay is all CloseMenu does for it; this close branch also
                // removes it.
                RemoveFilter();

                // A close after the talk log skips the Play reset and only clears isOpenLog.
                if (!isOpenLog)
                {
                    if (m_scenarioManager.GetChoiceList().Count() == 0)
                    {
                        m_scenarioManager.SetStatus(SolvitraScenarioManager.Status.Play);
                    }
                }
                else
                {
                    isOpenLog = false;
                }

                Debug.Log("メニューを閉じた後のシナリオステータス : " + m_scenarioManager.GetScenarioStatus());
            }

            yield return new WaitForSeconds(0.2f);
            Debug.Log("表示中の選択肢の数 : " + m_scenarioManager.GetChoiceList().Count());
            // isMenuOpen is updated only after the delay, so MenuButton_OnClick reads the old
            // value until the animation has settled.
            isMenuOpen = isOpen;
            m_isClick = false;
        }

        private void CreateFilter(UnityEngine.Events.UnityAction action)
        {
            // Builds the overlay only if none exists, so repeated opens reuse the same one. It is
            // a black image at 25% opacity stretched over the whole canvas, with a Button that
            // runs the given action.
            if (m_blackFilter == null)
            {
                // It is first parented to the "uGuiCanvas" object so the RectTransform gets a UI
                // parent, then moved under this controller.
                m_blackFilter = new GameObject();
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_blackFilter.name = "blackFilter";

                m_blackFilter.AddComponent<Image>().color = new Color(0, 0, 0, 0.25f);

                RectTransform r = m_blackFilter.GetComponent<RectTransform>();
                r.anchorMin = Vector2.zero;
                r.anchorMax = Vector2.one;
                r.offsetMin = Vector2.zero;
                r.offsetMax = Vector2.zero;

                m_blackFilter.AddComponent<Button>().onClick.AddListener(action);

                // worldPositionStays is false, so the stretched anchors and zero offsets stay
                // relative to the new parent.
                m_blackFilter.transform.SetParent(transform, false);
                // Taking the side menu's sibling index pushes the menu one place later, so the
                // overlay draws just beneath the menu and above everything before it.
                m_blackFilter.transform.SetSiblingIndex(m_sideMenu.transform.GetSiblingIndex());
            }
        }

        private void CloseMenu()
        {
            // Runs when the overlay is tapped. It slides the menu out, resumes recognition in the
            // current mode and removes the overlay. Unlike MenuButton(false), it resumes whatever
            // the scenario state is.
            Debug.Log("メニューを閉じる");
            AbsoluteLayout abs = m_sideMenu.View as AbsoluteLayout;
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
            // The open state is flipped, not set to false.
            isMenuOpen = !isMenuOpen;
            RemoveFilter();
        }

        private void RemoveFilter()
        {
            // Destroys the overlay if there is one, so it is safe to call when none exists.
            if(m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// 会話ログを押下時
        /// </summary>
        public void LogButton_OnClick()
        {
            // Takes the click lock and opens the log if no popup is open. LogDialog releases the
            // lock after the log and the menu have closed. If a popup is open the lock is dropped
            // at once.
            if (!m_isClick)
            {
                m_isClick = true;
                if (!m_scenarioManager.IsPopupExist())
                {
                    if (!PlayData.Instance.IsSolvitraFlag)
                    {
                        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                    }

                    // Both Solvitra swipe buttons are hidden so a mode switch cannot start over
                    // the log.
                    m_envToNormalModeButton.gameObject.SetActive(false);
                    m_envToRealModeButton.SetActive(false);

                    // The pause and the log run as separate coroutines started in the same frame.
                    StartCoroutine(MenuButtonLog(true));
                    StartCoroutine(LogDialog());
                }
                else
                {
                    m_isClick = false;
                }
            }   
        }

        private IEnumerator RetireCloseCheck()
        {
            // Opens the menu, which pauses the scenario behind the retire popup, and marks the
            // open finished so CloseRetire can go ahead.
            m_isRetireCloseCheck = false;

            yield return StartCoroutine(MenuButton(true));

            m_isRetireCloseCheck = true;
        }

        /// <summary>
        /// 終了を押したとき
        /// </summary>
        public void RetireButton_OnClick()
        {
            // Takes the click lock. The Solvitra layout shows its own confirm popup and keeps the
            // lock until CloseRetire releases it. The other layout shows a small OK/cancel popup
            // whose cancel releases the lock. With a popup already open the lock is dropped.
            if (!m_isClick)
            {
                m_isClick = true;

                if (!m_scenarioManager.IsPopupExist())
                {
                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        Debug.Log("終了ボタン押下");

                        // The volume object is hidden, and the talk and side buttons disabled, for
                        // as long as the confirm popup is open.
                        m_envMicVolumeObj.SetActive(false);

                        // 処理をしているので、裏でMenu開く動きをする
                        StartCoroutine(RetireCloseCheck());
                        SolvitraSetButtonInteractable(false);
                        TalkButtonActive(false);
                        var po = PopupManager.GetSolvitra_SpeechOkCancelSmallPopup();
                        var pc = po.GetComponent<Solvitra_PopupController>();

                        // OK stops the scenario's AudioSource and quits the quest. Cancel starts
                        // CloseRetire.
                        pc.SetPushCheck();
                        pc.DataRepair(null, "終了しますか?", "会話を中断し、コンテンツ一覧画面に\n移ります。",
                                      () =>
                                      {
                                          m_scenarioManager.GetComponent<AudioSource>().Stop();
                                          m_scenarioManager.QuitQuest();
                                      },
                                      () => { StartCoroutine(CloseRetire()); },
                                      null, null);
                        return;
                    }
                    else
                    {
                        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                    }


                    string mes = "リタイアしますか？";
                    // For example, a battery count of 2 adds a second line telling the user the
                    // battery is used.
                    if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
                    {
                        mes += "\n※バッテリーは消費されます。";
                    }

                    PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>()
                        .OkCancelPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, mes,
                        () =>
                        {
                            if (!PlayData.Instance.IsSolvitraFlag)
                            {
                                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                            }

                            m_scenarioManager.QuitQuest();
                        },
                        () =>
                        {
                            if (!PlayData.Instance.IsSolvitraFlag)
                            {
                                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                            }

                            // Cancel releases the popup and the lock. OK quits and leaves the lock
                            // set.
                            PopupManager.ReleasePopup();
                            m_isClick = false;
                        });
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// ヘルプボタン押下
        /// </summary>
        private void HelpButton_OnClick()
        {
            // The lock is taken and released within this call, so it only blocks the help popup
            // while another handler holds the lock.
            Debug.Log("ヘルプボタン押下: HelpButton_OnClick(): " + m_isClick);
            if (!m_isClick)
            {
                m_isClick = true;
                if (!m_scenarioManager.IsPopupExist())
                {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

                    PopupManager.GetHowToPlayPopup(2);
                }
                m_isClick = false;
            }
        }

        /// <summary>
        /// 認識設定ボタン
        /// </summary>
        private void AutoButton_OnClick()
        {
            // ポップアップが出ていなければ設定ポップアップを開く
            if (!PopupManager.IsExistPopUp())
            {
                // The overlay must be created before the popup is shown, so the popup can be
                // placed after it in sibling order.
                AutoButtonOptionSetting();
                AutoProccess();
            }
        }

        public void AutoButtonOptionSetting()
        {
            // A new overlay is created on each call without reusing the previous one. It has no
            // Button, so tapping it does not close the popup.
            m_autoButtonBlackFilter = new GameObject();
            m_autoButtonBlackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            m_autoButtonBlackFilter.name = "PopupBlackFilter";

            m_autoButtonBlackFilter.AddComponent<Image>().color = new Color(0, 0, 0, 0.3f);

            RectTransform r = m_autoButtonBlackFilter.GetComponent<RectTransform>();
            r.anchorMin = new Vector2(0, 0);
            r.anchorMax = new Vector2(1, 1);
            r.offsetMin = new Vector2(0, 0);
            r.offsetMax = new Vector2(0, 0);

            // The overlay moves to last, then the popup moves after it, so the popup draws above
            // the overlay.
            m_autoButtonBlackFilter.transform.SetAsLastSibling();

            m_autoPopupAnimator.transform.SetAsLastSibling();

        }

        private void AutoProccess()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_autoPopupAnimator.gameObject.SetActive(true);
        }

        private void AutoPopupOnButton_OnClick()
        {
            // ポップアップが出ていなければ設定ポップアップを開く
            if (!PopupManager.IsExistPopUp())
            {
                // Acts only if auto recognition is currently off. The setting is written at once,
                // the switch coroutine is started, and the server is updated only when the result
                // differs from the startup snapshot. For example, a snapshot of false and a choice
                // of on sends 1.
                if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;

                    StartCoroutine(MicStateChange(true));

                    if(PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                    }
                }

                // The popup closes whether or not the mode changed.
                StartCoroutine(AutoRecognitionPopupClose());
            }
        }

        private void AutoPopupOffButton_OnClick()
        {
            // ポップアップが出ていなければ設定ポップアップを開く
            if (!PopupManager.IsExistPopUp())
            {
                // Mirror of the on handler: only turns auto recognition off when it is on, and
                // sends 0 only if that differs from the startup snapshot.
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;

                    StartCoroutine(MicStateChange(false));

                    if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                    }
                }

                StartCoroutine(AutoRecognitionPopupClose());
            }
        }

        private IEnumerator AutoRecognitionPopupClose()
        {
            // Plays the appear animation backwards, waits one frame so the state info refers to
            // it, and deactivates the popup only when it has finished.
            m_autoPopupAnimator.Play("Popup_appear_animation_reverse");
            yield return null;
            yield return new WaitWhile(() => m_autoPopupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
            m_autoPopupAnimator.gameObject.SetActive(false);
            // Destroys the overlay from the most recent AutoButtonOptionSetting call.
            Destroy(m_autoButtonBlackFilter);
        }

        /// <summary>
        /// 会話ログ
        /// </summary>
        private IEnumerator LogDialog()
        {
            // Marks the close as a log close, waits for the scenario manager's log to close, then
            // closes the menu before it releases the click lock.
            isOpenLog = true;
            yield return StartCoroutine(m_scenarioManager.OpenLog());
            yield return StartCoroutine(MenuButton(false));

            m_isClick = false;
        }

        /// ***** Skipボタン処理 ***** ///
        /// <summary>
        /// Skipボタンを押したときの判定
        /// </summary>
        public void SkipButton_OnClick()
        {
            // Sets the click lock and starts the scenario manager's skip. The lock is not released
            // here, so later skip, menu or log clicks are ignored until some other code clears it.
            if (!m_isClick)
            {
                m_scenarioManager.isPartSkip = true;

                m_isClick = true;
                Debug.Log("Skipボタンが押された");
                StartCoroutine(m_scenarioManager.Skip());

                Debug.Log("2度押し: " + m_isClick);
            }
            else
            {
                Debug.Log("Skipボタンがキャンセルされた");
            }
        }

        /// ***** 発音例ボタン処理 ***** ///
        /// <summary>
        /// 発音ボタンを押した時に実行する内容
        /// </summary>
        public void SpeakExampleButton_OnClick(int btnIndex)
        {
            // The index is the position within the button's own list, as registered in Start.
            StartCoroutine(PlaySampleVoice(btnIndex));
        }

        public IEnumerator PlaySampleVoice(int btnIndex)
        {
            // Locks the UI and the mic, plays the sample for the given index through the scenario
            // manager, waits for any popup, then restores the default mic state and resumes
            // recognition in the current mode.
            SetButtonInteractable(false);

            Debug.Log("発音例ボタン押下：" + btnIndex);

            ChangeMicStatus(MicStatus.justawait);

            // Set for the whole playback, so WaitVoiceEnd and the menu close wait for it or skip
            // resuming.
            isPlayVoice = true;

            MicButtonSetValid(false);


            yield return m_scenarioManager.PlayVoiceChecking(btnIndex);
            isPlayVoice = false;

            if (PopupManager.IsExistPopUp())
            {
                while (PopupManager.IsExistPopUp())
                {
                    yield return null;
                }
            }

            // Restored after popups close, so a popup raised during playback keeps the mic locked.
            SetDefaultMicStatus();
            MicButtonSetValid(true);

            if (isAutoMode)
            {
                m_scenarioManager.Resume();
            }
            else
            {
                m_scenarioManager.PushResume();
            }

            SetButtonInteractable(true);

        }

        /// ***** ボタンを押下可能にする処理 ***** ///
        /// <summary>
        /// Skipボタンのパーツの表示状態を押下中の表示にするか押下前の表示にするか
        /// </summary>
        /// ※Skipボタンの画像だけを置き換えて、Skipボタンを非表示にしていたりしている場合は機能しない
        public void SkipButtonPreview(bool isPreview)
        {
            // Every Image under the skip button is switched, including its own if it has one,
            // along with whether it takes raycasts.
            foreach (Image img in m_skipButton.GetComponentsInChildren<Image>())
            {
                img.enabled = isPreview;
                img.raycastTarget = isPreview;
            }
                

            m_skipButton.enabled = isPreview;
        }       

        /// <summary>
        /// サイドメニューを表示にするか非表示にするかを切り替える処理
        /// </summary>
        public void MenuButtonPreview(bool isPreview)
        {
            // Only the menu button's view is toggled; its input state is unchanged.
            m_menuButton.View.enabled = isPreview;
        }

        /// <summary>
        /// お手本ボタンを表示にするか非表示にするかを切り替える処理
        /// </summary>
        public void SampleVoiceButtonPreview(bool isPreview)
        {
            // Shows or hides the sample voice buttons. The Solvitra env buttons are shown or
            // hidden through their GameObjects.
            m_buttonSingleSampleVoice.View.enabled = isPreview;
            foreach(UguiInfoComponent comp in m_buttonDoubleSampleVoice)
            {
                comp.View.enabled = isPreview;
            }
            foreach (UguiInfoComponent comp in m_buttonTripleSampleVoice)
            {
                comp.View.enabled = isPreview;
            }

            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envButtonSingleSampleVoice.gameObject.SetActive(isPreview);

                foreach (Button btn in m_envButtonDoubleSampleVoice)
                {
                    btn.gameObject.SetActive(isPreview);
                }

                foreach (Button btn in m_envButtonTripleSampleVoice)
                {
                    btn.gameObject.SetActive(isPreview);
                }
            }
        }

        /// <summary>
        /// エミーを出す
        /// </summary>
        public IEnumerator EmmyWindow(bool isIn)
        {
            // Plays the in or out animation on each child view, then waits until the last child
            // reports it is playing.
            AbsoluteLayout abs = m_emmyWindow.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                if (isIn)
                {
                    //初期設定
                    abs[i].StartAnimGoStop("st_wait", "st_stop");
                }
                else
                {
                    abs[i].StartAnimGoStop("st_stop", "st_out");
                }
            }

            // The loop ends once the last view has started playing, not once it has finished, so
            // the half-second wait below is what lets the animation run.
            while (!abs[abs.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            isShowEmmy = isIn;
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// エミーの表情とフレームを変える
        /// </summary>
        public void SetEmmyMotion(string frame, string face, string sign)
        {
            // Chooses a frame index by adding a face base of 0, 6 or 12 to a sign offset from 0 to
            // 5. For example, "Smile" with "Heart" gives 6 + 5 = 11, which plays "11" on the face
            // and sign and "go_in_k06" on their parents. An unknown face or sign string counts as
            // 0.
            int _face = 0;
            int _sign = 0;

            switch (face)
            {
                // The face string is compared exactly, so only the spelling "Nomal" maps here. Any
                // other value also gives 0.
                case "Nomal": _face = 0; break;
                case "Smile": _face = 6; break;
                case "Troubled": _face = 12; break;
                    
            }

            switch (sign)
            {
                case "Nothing": _sign = 0; break;
                case "Question": _sign = 1; break;
                case "Exclamation": _sign = 2; break;
                case "ExQuestion": _sign = 3; break;
                case "Flash": _sign = 4; break;
                case "Heart": _sign = 5; break;
            }

            // The message text is cleared and every window child is snapped to "st_stop" before
            // the new expression is applied.
            m_emmyText.text = "";
            AbsoluteLayout abs = m_emmyWindow.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop("st_stop");
            }

            //データセット
            m_emmyFace.View.StartAnimGoStop((_face + _sign).ToString("00"));
            m_emmyFace.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k0" + (_sign + 1), "st_stop_k0" + (_sign + 1));
            m_emmySign.View.StartAnimGoStop((_face + _sign).ToString("00"));
            m_emmySign.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k0" + (_sign + 1), "st_stop_k0" + (_sign + 1));

            // Only the exact string "Normal" uses frame "00" and the k01 in-animation. Any other
            // frame value uses "01" and k02.
            if (frame.Equals("Normal"))
            {
                m_emmyFrame.View.StartAnimGoStop("00");
                m_emmyFrame.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k01", "st_stop_k01");
            }
            else
            {
                m_emmyFrame.View.StartAnimGoStop("01");
                m_emmyFrame.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in_k02", "st_stop_k02");
            }

            isShowEmmy = true;

        }

        /// エミーのテキスト取得
        public Text GetEmmyText()
        {
            return m_emmyText;
        }

        /// <summary>
        /// クエスト関連情報をエミーで流す
        /// </summary>
        public void ShowQuestMessage()
        {
            // Only sets the flag; nothing in this class reads it.
            isQuestMessage = true;
        }
        
        /// <summary>
        /// クエスト関連情報を流しをやめる
        /// </summary>
        public void ExitQuestMessage()
        {
            if (isQuestMessage)
            {
                isQuestMessage = false;
            }
            
        }

        /// <summary>
        /// 評価
        /// </summary>
        public void Evaluation(int score)
        {
            // The Solvitra layout locks the UI, puts the mic in justawait and shows the rank
            // panel. The other layout runs the score banner and the mini character display in
            // parallel.
            if (PlayData.Instance.IsSolvitraFlag)
            {
                SetButtonInteractable(false);
                ChangeMicStatus(MicStatus.justawait);
                SolvitraEvaluationValid();
            }
            else
            {
                StartCoroutine(EvaluationValid(score));
                StartCoroutine(EvaluationMiniCharaValid(score));
            }
        }
        private void SolvitraEvaluationValid()
        {
            // Maps a 0 to 1 score to a rank ordinal with 0.2-wide bands. For example, 0.55 gives B
            // (2) and exactly 0.8 gives S (4).
            int GetRank(float rankScorre)
            {
                if (rankScorre < 0.2)
                {
                    return (int)EvalRankKind.D;
                }
                if (rankScorre < 0.4)
                {
                    return (int)EvalRankKind.C;
                }
                if (rankScorre < 0.6)
                {
                    return (int)EvalRankKind.B;
                }
                if (rankScorre < 0.8)
                {
                    return (int)EvalRankKind.A;
                }
                return (int)EvalRankKind.S;
            };

            // The ranks are passed in the order pronunciation, impression, fluency.
            m_evaluationManager.SetInfo(
                GetRank(PlayData.Instance.Pronunciation),
                GetRank(PlayData.Instance.Impression),
                GetRank(PlayData.Instance.Fluency)
                );

            m_envEvaluationObj.SetActive(true);
            // The panel animation restarts from time 0 on each call, if the panel has an Animator.
            Animator anim = m_envEvaluationObj.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play("SolvitraEvaluationAnim", 0, 0f);
            }
        }

        private IEnumerator EvaluationValid(int score)
        {
            // Both result objects are hidden and a frame passes before one is shown, so the chosen
            // one re-enters and replays its animation.
            m_evalOncemoreAnimator.gameObject.SetActive(false);
            m_evalPERFECT.SetActive(false);

            yield return null;

            // Scores of 80 or more show the PERFECT object. Lower scores choose a sprite: below 0
            // is once more, 0 to 29 Nice, 30 to 59 Great, 60 to 79 EXCELLENT. For example, 45
            // shows Great.
            if (score >= 80)
            {
                // EvalPerfect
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
                    m_evalOncemoreImage.sprite = m_evalSpriteList[(int)EvalKind.Nice]; ;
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

        private IEnumerator EvaluationMiniCharaValid(int score)
        {
            // 0以下は非表示
            if (score < 0)
            {
                // A negative score shows no mini character display.
                yield break;
            }

            // Evalオブジェクトが動くと演出がバグるため,オブジェクトを非アクティブ後1F後にアクティブにする
            if (m_miniCharaEvalAnimator.gameObject.activeSelf)
            {
                m_miniCharaEvalAnimator.gameObject.SetActive(false);
            }

            yield return null;
            m_miniCharaEvalAnimator.gameObject.SetActive(true);

            // Starts the animator from its "New State" state, after the sprites below are set.
            m_miniCharaEvalAnimator.Play("New State");
            // Each score picks its rank sprite from one shared list with the GetRankSprite
            // thresholds. For example, a pronunciation of 0.35 shows the C sprite.
            m_miniCharaRankImageList[(int)EvalMiniCharaRank.Pronunciation].sprite = GetRankSprite(m_miniCharaRankSpriteList, PlayData.Instance.Pronunciation);
            m_miniCharaRankImageList[(int)EvalMiniCharaRank.Fluency].sprite = GetRankSprite(m_miniCharaRankSpriteList, PlayData.Instance.Fluency);
            m_miniCharaRankImageList[(int)EvalMiniCharaRank.Impression].sprite = GetRankSprite(m_miniCharaRankSpriteList, PlayData.Instance.Impression);

            // Unlike the rank and circle rows, each expression slot draws from its own sprite
            // list.
            m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Sad].sprite = GetRankSprite(m_miniCharaExpressionPronunciationSpriteList, PlayData.Instance.Pronunciation);
            m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Laugh].sprite = GetRankSprite(m_miniCharaExpressionFluencySpriteList, PlayData.Instance.Fluency);
            m_miniCharaExpressionImageList[(int)EvalMiniCharaExpressionKind.Smile].sprite = GetRankSprite(m_miniCharaExpressionImpressionSpriteList, PlayData.Instance.Impression);

            m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Pronunciation].sprite = GetRankSprite(m_miniCharaCircleSpriteList, PlayData.Instance.Pronunciation);
            m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Fluency].sprite = GetRankSprite(m_miniCharaCircleSpriteList, PlayData.Instance.Fluency);
            m_miniCharaCircleImageList[(int)EvalMiniCharaRank.Impression].sprite = GetRankSprite(m_miniCharaCircleSpriteList, PlayData.Instance.Impression);

            // 再生終了を判定するための判定
            IsEvaluating = true;
            // Animatorに要素が入るまで1F待つ
            yield return null;

            // IsEvaluating stays true until the first animator layer's normalized time reaches 1,
            // which other code can poll to know when the display has finished.
            yield return new WaitWhile(() => m_miniCharaEvalAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

            IsEvaluating = false;

        }

        /// <summary>
        /// Plays a two-stage frame range on the evaluation layout, with 1.7 s between stages, by
        /// score band. For example, a score of 65 plays frames 32–45 and then 54–61, and a negative
        /// score plays 122–129 and then 129–144.
        /// </summary>
        private IEnumerator CoEvaluation(int score)
        {
            Debug.Log("CoEvaluation4 " + score);

            AbsoluteLayout evalAbs = m_eval.View as AbsoluteLayout;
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

            // The second range starts only after this fixed delay, whatever the first range's
            // length.
            yield return new WaitForSeconds(1.7f);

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

        ////////////////////////////
        ////　ボタン押下可能変更　////
        ////////////////////////////

        public void SetButtonInteractable(bool value)
        {
            // Sets the mic mode, skip, menu, log, retire, help, auto and sample buttons together,
            // and in the Solvitra layout the env skip, log, text, repeat and triple sample buttons
            // too.
            MicButtonSetValid(value);

            m_skipButton.interactable = value;
            m_toggleMenuButton.SetValid(value);

            m_logButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_retireButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_helpButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            m_autoRecognitionButton.interactable = value;
            m_buttonSingleSampleVoice.GetComponent<LayoutUGUIButton>().SetValid(value);
            foreach (var func in m_buttonDoubleSampleVoice)
            {
                func.GetComponent<LayoutUGUIButton>().SetValid(value);
            }
            foreach (var func in m_buttonTripleSampleVoice)
            {
                func.GetComponent<LayoutUGUIButton>().SetValid(value);
            }

            // The env single and double sample buttons are not set here;
            // ChangeMicStatus(justawait) disables them.
            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envSkipButton.interactable = value;

                m_envTalkLogButton.interactable = value;
                m_envTalkTextButton.interactable = value;
                m_envRepeatButton.interactable = value;

                foreach (var func in m_envButtonTripleSampleVoice)
                {
                    func.interactable = value;
                }

            }

            // The SpeakingCheck role play disables the log button even when value is true.
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training &&
                  PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay &&
                  PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
            {
                m_logButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
        }

        /// <summary>
        /// 現在のマイクの状態取得
        /// </summary>
        /// <returns>マイクの状態の状態値</returns>
        public MicStatus GetMicStatus()
        {
            return m_micStatus;
        }

        /// <summary>
        /// 現在の認識ボタンの状態取得
        /// </summary>
        /// <returns>認識ボタンの状態値</returns>
        public bool IsAutoMode()
        {
            return isAutoMode;
        }

        //キャラの名前TEXT
        public Text GetSpeekerText()
        {
            // Like the two getters below, returns the Solvitra Text when IsSolvitraFlag is set and
            // the other layout's Text otherwise, so callers need not check the layout.
            return PlayData.Instance.IsSolvitraFlag ? m_envCharacterName : m_speekerName;
        }
        public Text GetUpperTalkTextEn()
        {
            return PlayData.Instance.IsSolvitraFlag ? m_envCharTextEn : m_upperTalkTextEn;
        }

        public Text GetUpperTalkTextJp()
        {
            return PlayData.Instance.IsSolvitraFlag ? m_envCharTextJp : m_upperTalkTextJp;
        }

        /// <summary>
        /// キャラの台詞テキスト操作
        /// </summary>
        /// <returns></returns>
        public Text GetUnderTalkText()
        {
            // There is no Solvitra counterpart, so this always returns the lower speech Text.
            return m_underTalkText;
        }
        public void SpeekTextClear()
        {
            // The other layout's Texts are always cleared; the Solvitra ones only in that layout.
            m_speekerName.text = "";
            m_upperTalkTextEn.text = "";
            m_upperTalkTextJp.text = "";
            m_underTalkText.text = "";

            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_envCharTextEn.text = "";
                m_envCharTextJp.text = "";
                m_envCharacterName.text = "";
            }
        }

        public void SkipButtonStateChange(bool isPurple)
        {
            // Only switches when there are exactly three parts. With more or fewer it does
            // nothing.
            if (m_skipButtonPartsList.Count == 3)
            {
                foreach (UguiInfoComponent comp in m_skipButtonPartsList)
                {
                    comp.View.StartAnimGoStop(isPurple ? "01" : "00");
                }
            }
        }
        
        public void ReStartJulius()
        {
            // Only auto mode starts the recognizer. Push mode just returns to the push state and
            // waits for a press.
            if (isAutoMode)
            {
                m_scenarioManager.StartJulius();

            }
            SetDefaultMicStatus();
        }

        /// <summary>
        /// ?アイコン
        /// </summary>
        public void SetQuestionIconSayagain(bool disp = false)
        {
            // Places one question icon over each loaded character that has a child named after it
            // with "Render" appended, offset by a table keyed on the character's name. Names not
            // in the table use an offset of 160, 1000. For example, a child at local x -200 with
            // the default offset gets an icon at x -40, y 1000.
            Dictionary<string, Vector2> offsetList = new Dictionary<string, Vector2>();

            offsetList.Add("Alicia", new Vector2(106, 946));
            offsetList.Add("Ralph", new Vector2(120, 1022));
            offsetList.Add("Lindsey", new Vector2(124, 962));
            offsetList.Add("Daniel", new Vector2(112, 800));
            offsetList.Add("Ted", new Vector2(130, 1000));
            offsetList.Add("Emmy", new Vector2(104, 962));

            if (disp)
            {
                // index counts only the characters that got an icon, so the icons fill the list in
                // order and at most three are placed.
                int index = 0;
                foreach(string name in ModelManager.GetLoadedCharName())
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        Transform _charObjectChild = m_scenarioManager.Get_CharImageObjects().transform.Find(name + "Render");
                        if (_charObjectChild != null)
                        {
                            // Each placed icon's component and view are enabled and its animation
                            // reset to "non".
                            m_questionIcoSayagainList[index].enabled = true;
                            m_questionIcoSayagainList[index].View.enabled = true;
                            m_questionIcoSayagainList[index].View.StartAnimGoStop("non");

                            // カルの場合　PlayDataから取得する
                            string charName = PlayData.GetCharName(name);
                            // The x offset is added to the child's local x, but y is taken from
                            // the table as an absolute value.
                            if (offsetList.ContainsKey(charName))
                            {
                                m_questionIcoSayagainList[index].RectTrans.anchoredPosition = new Vector2(_charObjectChild.localPosition.x + offsetList[charName].x, offsetList[charName].y);
                            }
                            else
                            {
                                m_questionIcoSayagainList[index].RectTrans.anchoredPosition = new Vector2(_charObjectChild.localPosition.x + 160f, 1000f);
                            }

                            index++;

                            // Stops after the third icon, so the list needs at least three entries
                            // when three such characters are loaded.
                            if (index >= 3)
                            {
                                return;
                            }
                        }
                    }
                }
               
            }
            else
            {
                // Hiding disables only the views; the components stay enabled.
                foreach (UguiInfoComponent go in m_questionIcoSayagainList)
                {
                    go.View.enabled = false;
                }
            }
        }
        
        /// <summary>
        /// With isFirst true it parks every icon, enabled, at Y 10000 with no offsets. Otherwise it
        /// shows the icons after 0.2 s and hides them 1.5 s later.
        /// </summary>
        private IEnumerator CoQestionIconSayagain(bool isFirst = false)
        {
            if (isFirst)
            {
                foreach (UguiInfoComponent go in m_questionIcoSayagainList)
                {
                    go.View.enabled = true;
                    go.View.TransformData.X = 0;
                    go.View.TransformData.Y = 10000f;
                    go.View.TransformData.CenterX = 0;
                    go.View.TransformData.CenterY = 0;
                    go.View.TransformData.MoveX = 0;
                    go.View.TransformData.MoveY = 0;
                }
            }
            else
            {
                // キャラの吹き出しが出るのと同期を取るのに0.2s
                yield return new WaitForSeconds(0.2f);
                // Positions are worked out when the icons are shown, so they follow where the
                // characters are at that moment.
                SetQuestionIconSayagain(true);
                yield return new WaitForSeconds(1.5f);
                SetQuestionIconSayagain(false);
            }
        }

        public void StartCoQestionIconSayagain(bool isFirst = false)
        {
            StartCoroutine(CoQestionIconSayagain(isFirst));
        }

        /// <summary>
        /// Starts the mode-switch press handling as a coroutine, because it may open the menu and
        /// wait on it.
        /// </summary>
        private void ModeChangeButton_OnDown()
        {
            StartCoroutine(modeChangeButtonDownEvent());
        }

        /// <summary>
        /// Called every frame from Update while the press is held. It hides the current mode's
        /// prompt, then moves the current mode's button along x by the distance from its world x to
        /// the pointer x, clamped between m_defaultIconPushPos.x and the end marker's x.
        /// </summary>
        private void ModeChangeButton_OnHold()
        {
            if (isModeChangeButtonDown)
            {
                Vector3 preTouchPos = Input.mousePosition;

                if (isAutoMode)
                {
                    if (m_envAutoObj.activeInHierarchy)
                        m_envAutoObj.SetActive(false);

                    // For example, with the pointer 30 units right of the button, the anchored x
                    // grows by 30, then is clamped at the end marker.
                    float addx = preTouchPos.x - m_envToNormalModeButton.transform.position.x;

                    normalRectTransform.anchoredPosition += new Vector2(addx, 0);

                    if (normalRectTransform.anchoredPosition.x <= m_defaultIconPushPos.x)
                        normalRectTransform.anchoredPosition = new Vector2(m_defaultIconPushPos.x, normalRectTransform.anchoredPosition.y);
                    if (normalRectTransform.anchoredPosition.x >= endRectTransform.anchoredPosition.x)
                        normalRectTransform.anchoredPosition = new Vector2(endRectTransform.anchoredPosition.x, normalRectTransform.anchoredPosition.y);
                }
                else
                {
                    if (m_envPushToTalkObj.activeInHierarchy)
                        m_envPushToTalkObj.SetActive(false);

                    float addx = preTouchPos.x - m_envToRealModeButton.transform.position.x;

                    realRectTransform.anchoredPosition += new Vector2(addx, 0);

                    if (realRectTransform.anchoredPosition.x <= m_defaultIconPushPos.x)
                        realRectTransform.anchoredPosition = new Vector2(m_defaultIconPushPos.x, realRectTransform.anchoredPosition.y);
                    if (realRectTransform.anchoredPosition.x >= endRectTransform.anchoredPosition.x)
                        realRectTransform.anchoredPosition = new Vector2(endRectTransform.anchoredPosition.x, realRectTransform.anchoredPosition.y);
                }


                // A mouse release is also detected here, so ModeChangeButton_OnUp can run from
                // both this check and the EventTrigger PointerUp. The release coroutine acts only
                // while isModeChangeButtonDown is still set.
                if (Input.GetMouseButtonUp(0))
                {
                    ModeChangeButton_OnUp();
                }
            }
        }

        /// <summary>
        /// Starts the release handling as a coroutine, because it waits on the press handling, on
        /// voices and on the mode switch.
        /// </summary>
        private void ModeChangeButton_OnUp()
        {
            StartCoroutine(modeChangeButtonUpEvent());
        }

        private void SolvitraAutoOnButton_OnClick()
        {
            // Swipe version of the auto-on popup button. It turns auto on only when it is off, and
            // contacts the server only when the value differs from the startup snapshot.
            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;

                StartCoroutine(MicStateChange(true));

                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// Swipe version of the auto-off popup button, with the same rules reversed.
        /// </summary>
        private void SolvitraAutoOffButton_OnClick()
        {
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;

                StartCoroutine(MicStateChange(false));

                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                }
            }
        }

        private void TalkTextButton_OnClick()
        {
            // Toggles the character speech bubble and records the choice in isTalkTextButton,
            // which Start reads.
            if (m_envCharSpeakObj.gameObject.activeInHierarchy)
            {
                isTalkTextButton = false;
                m_envCharSpeakObj.gameObject.SetActive(false);
            }
            else
            {
                isTalkTextButton = true;
                m_envCharSpeakObj.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 再発話
        /// </summary>
        IEnumerator RepeatVoiceButton_OnClick()
        {
            // Replays the most recent line in the talk log not spoken by "Player". It does nothing
            // if the log is empty or holds only player lines.
            if (PlayData.Instance.m_talkLogList.Count == 0)
                yield break;

            ScenarioData.ScenarioDetails npc;
            npc = PlayData.Instance.m_talkLogList.Where(x => !x.Name.Equals("Player")).LastOrDefault();

            if (npc == null)
                yield break;

            // The UI and the mic are locked before playback and restored at the end, unless a
            // popup is open then.
            SetButtonInteractable(false);

            Debug.Log("再発話ボタン押下");

            ChangeMicStatus(MicStatus.justawait);

            MicButtonSetValid(false);

            bool result = false;

            // The voice plays on the AudioSource of the character chosen by PlayData's play
            // character ID. If that source is missing, no voice plays but the UI is still
            // restored.
            AudioSource audio = ModelManager.GetAudioSource(m_scenarioManager.SetPlayCharName(PlayData.Instance.m_playCharacterID));
            if (audio != null)
            {
                // The scenario is paused before the replay, so the recognizer does not pick up the
                // character's voice.
                yield return m_scenarioManager.Pause(false, false);

                isPlayVoice = true;
                // The callback reports whether VoiceManager could start the clip. Only on success
                // does the coroutine wait for the source to stop playing.
                yield return VoiceManager.PlayVoice(m_scenarioManager.GetScenarioName(), m_scenarioManager.scenarioDetailVoiceFile, m_scenarioManager.m_scenarioType, npc.Name, npc.VoiceText, audio, (res) =>
                {
                    result = res;
                });

                if (!result)
                {
                    Debug.LogWarning("音声を再生できませんでした。");
                    isPlayVoice = false;
                }
                else
                {
                    while (audio.isPlaying)
                    {
                        yield return null;
                    }
                    Debug.LogWarning("音声再生を完了しました");
                    isPlayVoice = false;
                }
            }
            else
            {
                Debug.LogWarning("キャラの音源を取得できませんでした。");
            }

            // A popup that appeared during playback ends the coroutine here, leaving the buttons
            // and mic locked.
            if (PopupManager.IsExistPopUp())
                yield break;


            SetDefaultMicStatus();
            MicButtonSetValid(true);

            if (isAutoMode)
            {
                m_scenarioManager.Resume();
            }
            else
            {
                m_scenarioManager.PushResume();
            }

            SetButtonInteractable(true);
        }

        /// <summary>
        /// 会話ログを押下時
        /// </summary>
        IEnumerator MenuButtonLog(bool isOpen)
        {
            // ログを開くとき
            if (isOpen)
            {
                // Opening the log pauses the scenario. The close branch instead waits for the
                // recognizer to reach Initialize and then resumes. LogButton_OnClick only calls
                // the open branch.
                yield return m_scenarioManager.Pause(false, false);
            }
            // ログを閉じて、シナリオに戻るとき
            else
            {
                Debug.Log("会話ログ閉じる : " + JuliusManager.GetStatus());
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }

                m_scenarioManager.Resume();
            }

            // After a short delay, auto mode also waits until the recognizer has recorded a
            // SpeechReady time, which is DateTime.MinValue until then, before isMenuOpen is
            // updated.
            yield return new WaitForSeconds(0.2f);

            // 裏でユーザが発言するのが再開されるのを待つ
            if (isAutoMode)
            {
                while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.SpeechReady) == System.DateTime.MinValue)
                {
                    yield return null;
                }
            }

            isMenuOpen = isOpen;
        }

        private IEnumerator CloseRetire()
        {
            // メニューが開くまで待つ
            while (!m_isRetireCloseCheck)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(MenuButton(false));

            PopupManager.ReleasePopup();

            // Solvitra buttons are re-enabled only outside Play and only when no voice is playing.
            if (m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Play && !isPlayVoice)
            {
                SolvitraSetButtonInteractable(true);
                TalkButtonActive(true);
            }

            // Releases the click lock taken by RetireButton_OnClick in the Solvitra layout.
            m_isClick = false;
        }

        public void SolvitraSetButtonInteractable(bool value)
        {
            // Only the Solvitra log, talk-text and repeat buttons; the talk controls are set
            // through TalkButtonActive.
            m_envTalkLogButton.interactable = value;
            m_envTalkTextButton.interactable = value;
            m_envRepeatButton.interactable = value;
        }

        public void SetCharacterName()
        {
            // Only shows the name panel; the name itself comes from elsewhere.
            m_envCharcterNamePanel.SetActive(true);
        }

        public void SetCharaSpeakObj(bool isActive)
        {
            m_envCharSpeakObj.SetActive(isActive);
        }

        public void SetModeChangeButtonActive(bool isActive)
        {
            // Shows or hides only the swipe button for the current mode; the other one is not
            // touched.
            if (isAutoMode)
            {
                m_envToNormalModeButton.gameObject.SetActive(isActive);
            }
            else
            {
                m_envToRealModeButton.gameObject.SetActive(isActive);
            }

        }

        /// <summary>
        /// 再発話と発音例の音声終了を待ちます
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitVoiceEnd()
        {
            // Waits for the character voice on the play character's AudioSource, then for
            // isPlayVoice to clear, then 0.5 s. Then, when choices are showing, the player speak
            // object is active and no part skip is set, it moves the scenario to Speak.
            IsWaitVoice = true;

            //Boolが入らなかったのでAudioSourceで判定
            //お手本と再発話はこれじゃないといけない
            AudioSource audio = ModelManager.GetAudioSource(m_scenarioManager.SetPlayCharName(PlayData.Instance.m_playCharacterID));
            // A missing AudioSource skips only this wait; the isPlayVoice wait still runs.
            if (audio != null)
            {

                while (audio.isPlaying)
                {
                    Debug.Log("再発話終了まで待機");
                    yield return null;
                }
            }
            else
            {
                Debug.Log("キャラの音源を取得できませんでした。");
            }

            if (isPlayVoice)
            {
                while (isPlayVoice)
                {
                    Debug.Log("お手本音声終了まで待機");
                    yield return null;
                }
            }
            else
            {
                Debug.Log("お手本音声のAudioSourceを取得できませんでした。");
            }



            yield return new WaitForSeconds(0.5f);

            // 選択肢があった場合は、選択言語再生
            // 入力待ちになると選択言語スキップボタンが設置したのでエラーが出る
            if (m_scenarioManager.GetChoiceList().Count() != 0 && m_envPlayerSpeakObj.activeInHierarchy && !m_scenarioManager.isPartSkip)
            {
                m_scenarioManager.SetStatus(SolvitraScenarioManager.Status.Speak);
            }
            // IsWaitVoice is cleared last, so menu and swipe code waiting on it see the Speak
            // status change first.
            IsWaitVoice = false;
        }

        /// <summary>
        /// 表示しているポップアップのリリースを待つ
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitClosePopup()
        {
            // Yields each frame until no popup is open. ChangeMicStatus starts it without waiting
            // on it.
            if (PopupManager.IsExistPopUp())
            {
                Debug.Log("ポップアップ終了待ち");

                while (PopupManager.IsExistPopUp())
                {
                    yield return null;
                }

                Debug.Log("ポップアップ終了");
            }
        }

        //////////////////////////
        ////　録音シミュレート　////
        //////////////////////////
        #region Recording

        // rec状態
        private void RecordingButton_OnClick()
        {
            // isRecording starts true, so recording is ignored until InitRecordingButton clears
            // it, and it becomes true again on each recording.
            if (isRecording)
            {
                return;
            }

            Debug.Log("録音");
            isRecording = true;

            ReStartJulius();
            // The pressed button's name selects the branch in RecordingButtonSetValid that
            // disables the other two recording buttons.
            RecordingButtonSetValid(false, m_recordingButton.name);

            SetButtonInteractable(false);
        }

        // お手本再生
        private void ModelPlayButton_OnClick()
        {
            // isPlayVoice doubles as the lock for model and recording playback, so neither can
            // start while any voice is playing.
            if (isPlayVoice)
            {
                return;
            }

            Debug.Log("お手本再生");
            isPlayVoice = true;

            StartCoroutine(PlayModelVoice());
        }

        IEnumerator PlayModelVoice()
        {
            // Disables the other recording buttons, the UI and the mic, plays the model voice,
            // then re-enables them and resumes recognition in the current mode.
            RecordingButtonSetValid(false, m_modelPlayButton.name);
            SetButtonInteractable(false);

            MicButtonSetValid(false);

            yield return PlayVoiceChecking();

            RecordingButtonSetValid(true, m_modelPlayButton.name);

            SetButtonInteractable(true);

            MicButtonSetValid(true);

            if (isAutoMode)
            {
                m_scenarioManager.Resume();
            }
            else
            {
                m_scenarioManager.PushResume();
            }

            // Cleared only after resuming, so code checking isPlayVoice sees the playback as
            // running until then.
            isPlayVoice = false;
        }

        IEnumerator PlayVoiceChecking()
        {
            // Plays the voice file for the first choice's text on this object's AudioSource and
            // waits while it plays. It needs at least one choice in the list.
            bool result = false;

            string path = m_scenarioManager.GetPlayerVoiceFile(m_scenarioManager.GetChoiceList()[0].VoiceText);
            yield return VoiceManager.PlayVoice(m_scenarioManager.GetScenarioName(), path, m_scenarioManager.m_scenarioType, PlayData.Instance.GetSampleVoiceActor(), m_scenarioManager.GetChoiceList()[0].VoiceText, GetComponent<AudioSource>(), (res) =>
            {
                result = res;
            });

            // If VoiceManager reports failure, a debug message is logged and the coroutine returns
            // without waiting.
            if (result)
            {
                while (GetComponent<AudioSource>().isPlaying)
                {
                    yield return 0;
                }
            }
            else
            {
                m_scenarioManager.ShowDebugLog("音声の再生に失敗しました。");
            }
        }


        // 録音再生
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

        IEnumerator PlayRecordingVoice()
        {
            // Loads the last recording from its file path, plays it if the load worked, then waits
            // until this object's AudioSource stops before re-enabling the buttons.
            RecordingButtonSetValid(false, m_recordPlayButton.name);
            SetButtonInteractable(false);


            AudioSource audioSource = GetComponent<AudioSource>();

            yield return StartLoadRecordingFile();
            AudioClip recordingFile = GetRecordingFile();
            
        
            if (recordingFile != null)
            {
                // The volume comes from the voice volume setting in PlayData.
                GetComponent<AudioSource>().volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(recordingFile, 1f);
            }
            else
            {
                UnityEngine.Debug.Log("録音した音声ファイルがない");
            }

            // do-while waits at least one fixed update before checking isPlaying, so a clip just
            // started with PlayOneShot is already reported as playing.
            do
            {
                yield return new WaitForFixedUpdate();
            }
            while (GetComponent<AudioSource>().isPlaying);

            RecordingButtonSetValid(true, m_recordPlayButton.name);
            SetButtonInteractable(true);

            isPlayVoice = false;

        }

        public IEnumerator StartLoadRecordingFile()
        {
            // Cleared first, so a failed load leaves null rather than the previous clip.
            recordingAudioClip = null;
            // The recognizer's recording path is loaded as a WAV through a file URL. The using
            // block disposes the request after the clip is taken.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + JuliusManager.Instance.GetResult().GetRecordingFilePath(), AudioType.WAV))
            {
                www.SendWebRequest();
                while (!www.isDone) yield return null;

                // Only a request with no error sets the clip; otherwise GetRecordingFile returns
                // null.
                if (www.error == null)
                {
                    recordingAudioClip = DownloadHandlerAudioClip.GetContent(www);
                }
            }
        }

        public AudioClip GetRecordingFile()
        {
            return recordingAudioClip;
        }

        /// <summary>
        /// 復帰時の録音ボタンを初期か
        /// </summary>
        public void InitRecordingButton()
        {
            //録音モード
            isRecording = false;

            // リソースは説明してない状態にしておく
            AbsoluteLayout recAbs = m_recordingButton.View as AbsoluteLayout;
            // Resets the recording button graphics and enables all three recording buttons, then
            // locks everything else. The justawait transition runs between the two
            // SetButtonInteractable calls, and the false call comes last.
            recAbs.StartAllAnimGoStop("st_wait_k01");
            m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(true);

            SetButtonInteractable(true);
            ChangeMicStatus(MicStatus.justawait);
            SetButtonInteractable(false);
            MicButtonSetValid(false);

            // Started, not awaited, so this method returns before the recognizer has stopped.
            StartCoroutine(m_scenarioManager.StopJulius());

        }

        /// <summary>
        /// 録音オプション用のボタンの操作
        /// </summary>
        public void RecordingButtonSetValid(bool value, string name = "")
        {
            // Branches by GameObject name to find which button is acting. The other two buttons
            // get value and their wait graphic. The acting button's graphic is reset only when
            // value is true, and its own validity is unchanged. An empty name resets and sets all
            // three.
            if (name.Equals(m_modelPlayButton.name))
            {
                AbsoluteLayout Abs = m_recordingButton.View as AbsoluteLayout;
                AbsoluteLayout modelPlayAbs = m_modelPlayButton.View as AbsoluteLayout;
                AbsoluteLayout recordPlayAbs = m_recordPlayButton.View as AbsoluteLayout;

                Abs.StartAllAnimGoStop("st_wait_k01");
                recordPlayAbs.StartAllAnimGoStop("st_wait_k01");

                if (value)
                {
                    modelPlayAbs.StartAllAnimGoStop("st_wait_k01");
                }

                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }
            if (name.Equals(m_recordingButton.name))
            {
                AbsoluteLayout Abs = m_modelPlayButton.View as AbsoluteLayout;
                AbsoluteLayout modePlayAbs = m_recordingButton.View as AbsoluteLayout;
                AbsoluteLayout recordPlayAbs = m_recordPlayButton.View as AbsoluteLayout;

                recordPlayAbs.StartAllAnimGoStop("st_wait_k01");
                Abs.StartAllAnimGoStop("st_wait_k01");
                if (value)
                {
                    modePlayAbs.StartAllAnimGoStop("st_wait_k01");
                }

                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }
            if (name.Equals(m_recordPlayButton.name))
            {
                AbsoluteLayout Abs = m_modelPlayButton.View as AbsoluteLayout;
                AbsoluteLayout recordingAbs = m_recordingButton.View as AbsoluteLayout;
                AbsoluteLayout recordPlayAbs = m_recordPlayButton.View as AbsoluteLayout;

                Abs.StartAllAnimGoStop("st_wait_k01");
                recordingAbs.StartAllAnimGoStop("st_wait_k01");
                if (value)
                {
                    recordPlayAbs.StartAllAnimGoStop("st_wait_k01");
                }

                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            }
            // The default empty name is the only case that sets all three buttons, as used for a
            // full reset.
            if (string.IsNullOrEmpty(name))
            {
                AbsoluteLayout recModAbs = m_modelPlayButton.View as AbsoluteLayout;
                AbsoluteLayout recAbs = m_recordingButton.View as AbsoluteLayout;
                AbsoluteLayout recPrjAbs = m_recordPlayButton.View as AbsoluteLayout;

                recModAbs.StartAllAnimGoStop("st_wait_k01");
                recAbs.StartAllAnimGoStop("st_wait_k01");
                recPrjAbs.StartAllAnimGoStop("st_wait_k01");
                m_modelPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordingButton.GetComponent<LayoutUGUIButton>().SetValid(value);
                m_recordPlayButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            }
        }


        /// <summary>
        /// Same bands as GetRank in SolvitraEvaluationValid, returning the sprite at the rank
        /// ordinal. For example, 0.19 gives list[0] (D) and 0.8 gives list[4] (S), so the list
        /// needs five entries.
        /// </summary>
        internal static Sprite GetRankSprite(List<Sprite> list, float rankScorre)
        {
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
            return list[(int)EvalRankKind.S];

        }
        #endregion

        ////////////////////
        ////　モード切替　////
        ////////////////////
        #region modeChange

        private IEnumerator modeChangeButtonDownEvent()
        {

            // リアルモード：実行中や通常への切り替え時実行不可
            if (isAutoMode)
            {
                // In auto mode a press on a non-interactable normal button is ignored. Any press
                // while a previous press is still opening the menu is also ignored.
                Debug.Log("モード切替ボタン押下 : m_envToNormalModeButton.interactable " + m_envToNormalModeButton.interactable);

                if (!m_envToNormalModeButton.interactable)
                {
                    yield break;
                }
            }

            Debug.Log("モード切替ボタン押下 : isMenuOpening " + isMenuOpening);
            if (isMenuOpening)
            {
                yield break;
            }

            Debug.Log("モード切替ボタン押下 : isMenuClosing " + isMenuClosing);

            // isMenuOpening stays set until the menu has opened, so the release coroutine waits
            // for it.
            isMenuOpening = true;
            isModeChangeButtonDown = true;
            m_envModeChangeFillter.SetActive(true);
            m_envModeChangeObj.SetActive(true);

            // Shows the hint text for the direction of the switch: toward normal mode from auto,
            // toward the other mode from push.
            if (isAutoMode)
            {
                UnityEngine.Debug.Log("リアルモードアイコンが押された");
                m_envToNormalModeText.gameObject.SetActive(true);
                m_envToRealModeText.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Debug.Log("通常モードアイコンが押された");
                m_envToNormalModeText.gameObject.SetActive(false);
                m_envToRealModeText.gameObject.SetActive(true);
            }

            // The menu is opened, which pauses the scenario, only when the scenario is not in
            // Play.
            if (m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Play)
            {
                yield return MenuButton(true);
            }

            isMenuOpening = false;

        }

        private IEnumerator modeChangeButtonUpEvent()
        {
            // Waits until the press has finished opening the menu and any voice has ended, so a
            // quick release does not overtake it.
            while (isMenuOpening)
            {
                yield return null;
            }

            isMenuClosing = true;

            // 音声待ち
            while (IsWaitVoice)
            {
                yield return null;
            }

            // The switch logic runs only if the button is still marked as pressed, so a second
            // release for the same press only clears isMenuClosing.
            if (isModeChangeButtonDown)
            {
                isModeChangeButtonDown = false;
                m_envModeChangeFillter.SetActive(false);
                m_envModeChangeObj.SetActive(false);
                // isChangeMode is set again only on a completed swipe, so a short drag does not
                // wait for a mode switch.
                isChangeMode = false;

                if (isAutoMode)
                {
                    UnityEngine.Debug.Log("リアルモードアイコンを離した");

                    // The switch happens when the button is released within 10 units of the end
                    // marker. For example, with the marker at x 300, a release at 295 switches and
                    // a release at 280 snaps the button back.
                    if (Math.Abs(normalRectTransform.anchoredPosition.x - endRectTransform.anchoredPosition.x) <= 10)
                    {
                        isChangeMode = true;
                        normalRectTransform.anchoredPosition = m_defaultIconPos;
                        // Turning auto off starts MicStateChange(false), which clears isChangeMode
                        // when it ends.
                        SolvitraAutoOffButton_OnClick();
                        m_envAutoObj.SetActive(false);
                        m_envAutoButton.gameObject.SetActive(false);
                        m_envPushToTalkObj.SetActive(true);
                        m_envDisableButtonObj.SetActive(true);

                        m_envToNormalModeButton.gameObject.SetActive(false);
                        m_envToRealModeButton.gameObject.SetActive(true);

                        UnityEngine.Debug.Log("通常モードに切替");
                    }
                    else
                    {
                        // On a short drag the button snaps back and the auto prompt returns.
                        // Outside Play the coroutine also waits for any voice to finish.
                        normalRectTransform.anchoredPosition = m_defaultIconPos;

                        m_envAutoObj.SetActive(true);

                        if (m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Play)
                        {
                            yield return WaitVoiceEnd();
                        }
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("通常モードアイコンを離した");

                    // Mirror of the auto case: a release near the end marker switches to auto mode
                    // and swaps the visible swipe button.
                    if (Math.Abs(realRectTransform.anchoredPosition.x - endRectTransform.anchoredPosition.x) <= 10)
                    {
                        isChangeMode = true;
                        realRectTransform.anchoredPosition = m_defaultIconPos;

                        SolvitraAutoOnButton_OnClick();
                        m_envPushToTalkObj.SetActive(false);

                        m_envAutoObj.SetActive(true);

                        if (!m_envAutoButton.gameObject.activeSelf)
                            m_envAutoButton.gameObject.SetActive(true);

                        if (m_envAutoButton.interactable)
                            m_envAutoButton.interactable = false;

                        m_envToRealModeText.gameObject.SetActive(false);
                        m_envToRealModeButton.gameObject.SetActive(false);

                        m_envToNormalModeButton.gameObject.SetActive(true);

                        UnityEngine.Debug.Log("リアル英会話モード切替");
                    }
                    else
                    {
                        // On a short drag the button snaps back and the push prompt returns, with
                        // the same voice wait outside Play.
                        realRectTransform.anchoredPosition = m_defaultIconPos;
                        m_envPushToTalkObj.SetActive(true);

                        if (m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Play)
                        {
                            yield return WaitVoiceEnd();
                        }
                    }
                }

                // モード切替動作中はスキップされた場合も考えて入れてある
                while (isChangeMode)
                {
                    yield return null;
                }

                // 選択肢が出ていない時は、切り替え終わったら通常メニューから復帰をする
                if (m_scenarioManager.GetScenarioStatus() != SolvitraScenarioManager.Status.Play)
                {
                    // The menu opened on the press is closed once the switch has finished. In Play
                    // it was never opened, so it is not closed.
                    yield return MenuButton(false);
                }
            }

            // Cleared last. Nothing in this class reads isMenuClosing.
            isMenuClosing = false;
        }
        #endregion
    }
}
