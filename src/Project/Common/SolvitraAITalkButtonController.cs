/*
 * Drives the on-screen controls of a spoken conversation with a character. It mirrors the speech
 * recogniser's state (JuliusManager) and a scenario status into button visibility,
 * interactability, mic animations and a volume meter, and it turns taps into recogniser starts and
 * stops. Update polls the scenario status each frame; in Speak it runs StatusSpeakProccess, which
 * follows the recogniser through Start, Recognition and End and calls ChangeMicStatus, the one
 * place that repaints the mic UI for a MicStatus. Two input modes share this path: auto mode, and
 * push mode, where SpeakButton_OnPointerDown and SpeakButton_OnPointerUp start and stop the
 * recogniser through the main controller on the root object. The mode lives in isAutoMode, is
 * mirrored into PlayData, and is switched by dragging a mode icon, by a popup or by the mic on/off
 * buttons, while log, repeat and retire pause the conversation through MenuButtonLog and serialise
 * themselves with m_isClick and isTalkRepeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using ToolSystem.Lib;
using ToolSystem.Net;
using ToolSystem.Gfx;

using Project.Common;
using Project.Home;


namespace Project.Common
{
    /// <summary>
    /// AI会話のボタンとかはここで設定する
    /// </summary>
    public class SolvitraAITalkButtonController : PrefabObjectBase
    {
    
    	#region solvitra変数
        /// <summary>
        /// Conversation-screen references: the m_env fields are switched directly with SetActive or
        /// interactable, while most later UguiInfoComponent fields are driven through their View by
        /// animation state names.
        /// </summary>
        [Header("Solvitra")]

        [SerializeField] private Text m_envCharTalkText;    // 文字表示が削減されるテキスト
        [SerializeField] private Text m_envPlayerTalkText;  // ユーザーが話した文章
        [SerializeField] private Text m_envCharacterName;   // キャラクター名
        [SerializeField] private GameObject m_envCharacterNamePanel; //キャラクターネームパネル
        [SerializeField] private GameObject m_envCharSpeak; // キャラクターの吹き出し
        [SerializeField] private GameObject m_envPlayerSpeak;   // ユーザーの吹き出し
        [SerializeField] private GameObject m_envPlayerSpeakBar;    // ボイスの波形
        [SerializeField] private Button m_envLogButton;     // ログ開くボタン
        [SerializeField] private Button m_envTalkTextButton;    // 発言履歴を表示させる
        [SerializeField] private Button m_envRepeatButton;  // 最後のメッセージ繰り返すボタン
        [SerializeField] private Button m_envEndButton;     // 会話を終了するボタン
        [SerializeField] private GameObject m_envMicVolume; // 音声波形
        [SerializeField] private GameObject m_envLoading;   // ローディングの丸いやつ
        [SerializeField] private GameObject m_envAutoObj;   // 自動の内ボタンなどのオブジェクト
        [SerializeField] private Button m_envAutoButton;    // 自動ボタン
        [SerializeField] private GameObject m_envPushToTalkObj; // PusttoTalk内ボタンなどのオブジェクト
        [SerializeField] private Button m_envPushToTalkButton;  // PushToTalkボタン
        [SerializeField] private GameObject m_envShadow;         // スタートストップボタンの影
        [SerializeField] private GameObject m_envShadowAndroid; // スタートストップボタンの影(android)
        [SerializeField] private GameObject m_envShadowIos;   // スタートストップボタンの影(ios)
        [SerializeField] private GameObject m_envRec;           // 会話区切り
        [SerializeField] private GameObject m_envMicDisable;    // マイクOFFによる操作拒否
        [SerializeField] private GameObject m_envModeIcon;      // 通常モードアイコン
        [SerializeField] private GameObject m_envRealModeIcon;  // リアル英会話モードアイコン
        [SerializeField] private GameObject m_envModeChangeObj; // モード切替オブジェクト
        [SerializeField] private Text       m_envRealModeText;  // リアル英会話モードオン
        [SerializeField] private Text       m_envNomalModeText; // 通常モードオン
        [SerializeField] private GameObject m_envFillter;   // フィルター
        /// <summary>
        /// Its anchoredPosition x is the far end of the mode slider; ModeChangeButton_OnHold clamps
        /// the dragged icon to it and modeChangeButtonUpEvent switches mode when the icon is
        /// released within 10 units of it.
        /// </summary>
        [SerializeField] private GameObject m_envModeChangeButtonEnd; // ON/OFF切換終端値
        [SerializeField] private Image      m_envSwipBG;    // 会話中にスワイプ操作できるか示す背景
        [SerializeField] private Image      m_envSwipwArrow;    // 会話中にスワイプ操作できるか示す矢印
        #endregion

        #region Scenario変数
        [Space(25)]
        [SerializeField] private TextAsset m_objfile;

        /// <summary>
        /// Start puts the upper and lower speech views, and later the footer and side menu, into
        /// their st_wait/st_stop states.
        /// </summary>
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
        [SerializeField] private Text m_underTalkText;
        [SerializeField] private Text m_emotionText;

        [SerializeField] private Button m_skipButton;
        /// <summary>
        /// SkipButtonStateChange touches these only when the list holds exactly three entries, and
        /// then addresses parts 0, 1 and 2 by index.
        /// </summary>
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
        /// <summary>
        /// MetaerGage lights these from index 0 upward; the list's Count sets the volume step per
        /// segment, so the list needs at least one entry while the meter runs.
        /// </summary>
        [SerializeField] private List<GameObject> m_meterGageList;

        [SerializeField] private UguiInfoComponent m_pushButtonColor;
        [SerializeField] private UguiInfoComponent m_pushButtonFrame;
        [SerializeField] private UguiInfoComponent m_pushButtonEffect;
        [SerializeField] private UguiInfoComponent m_pushButtonText;
        [SerializeField] private UguiInfoComponent m_pushButtonMark;

        /// <summary>
        /// Which prompt icon is up; ShowSpeakNow and ShowPushToTalk read it to skip showing an icon
        /// that is already up or hiding when nothing is up.
        /// </summary>
        public enum SpeakIconStatus
        {
            non,
            SpeakNow,
            PushtoTalk,
        }

        [SerializeField] private UguiInfoComponent m_menuButton;
        [SerializeField] private UguiInfoComponent m_logButton;
        [SerializeField] private UguiInfoComponent m_retireButton;
        [SerializeField] private UguiInfoComponent m_helpButton;

        [SerializeField] private Button m_autoRecognitionButton;    // AImode Start
        [SerializeField] private GameObject m_autoButtonparent;
        [SerializeField] private Animator m_autoPopupAnimator;
        [SerializeField] private Button m_autoPopupOnButton;
        [SerializeField] private Button m_autoPopupOffButton;       // AImode End

        [SerializeField] private UguiInfoComponent m_buttonSingleSampleVoice;
        [SerializeField] private List<UguiInfoComponent> m_buttonDoubleSampleVoice;
        [SerializeField] private List<UguiInfoComponent> m_buttonTripleSampleVoice;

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

        [SerializeField] private UguiInfoComponent m_buttonSet;
        [SerializeField] private UguiInfoComponent m_recordingButton;
        [SerializeField] private UguiInfoComponent m_modelPlayButton;
        [SerializeField] private UguiInfoComponent m_recordPlayButton;

        [SerializeField] private Image m_skipImage;
        [SerializeField] private Sprite m_skipSprite = null;
        [SerializeField] private Sprite m_nextSprite = null;

        /// <summary>
        /// Exposes the m_isClick guard that the menu, log and retire actions hold while they run,
        /// so other code can read or clear it.
        /// </summary>
        public bool IsClick { get { return m_isClick; } set { m_isClick = value; } }

        [SerializeField] private List<UguiInfoComponent> m_questionIcoSayagainList;
        LayoutUGUIToggle m_toggleMenuButton = null;
        /// <summary>
        /// Last state applied by ChangeMicStatus. Requests for the same state are ignored, and the
        /// field is reset to non when auto or push is refused during the character's turn, so a
        /// later request for that state is applied.
        /// </summary>
        MicStatus m_micStatus = MicStatus.non;
        /// <summary>
        /// True for auto mode, false for push mode; loaded from PlayData in MicOnOffButton_Init,
        /// flipped by MicStateChange() and set by MicStateChange(bool).
        /// </summary>
        public bool isAutoMode = true;  //UI的な話
        public bool isRecording = true; //録音ボタンからのフラグ

        private bool isMenuOpening = false;
        private bool isMenuClosing = false;
        /// <summary>
        /// Set when the app returns from the background; Update then runs LostFocusCheck every
        /// frame until that method clears it.
        /// </summary>
        public bool isLostFocus { get; private set; }
        public bool isTalkLog = false;

        /// <summary>
        /// Ordinals become two-digit animation state names in ChangeMicColor, so ok plays "00" and
        /// wait plays "03"; reordering members changes what is shown.
        /// </summary>
        public enum MicColor
        {
            ok,
            listen,
            noListen,
            wait,
        }

        /// <summary>
        /// Formatted the same way in ChangeMicMark: ok is "00", wait is "01" and non is "02".
        /// </summary>
        public enum MicMark
        {
            ok,
            wait,
            non,
        }

        /// <summary>
        /// Also formatted by ordinal in ChangeMicText, for example justawait becomes "02" and push
        /// "05", so the member order is tied to the text animations.
        /// </summary>
        public enum MicStatus
        {
            speak,
            listening,
            justawait,
            judging,
            auto,
            push,
            non,
        }

        private SpeakIconStatus m_speakIconStatus = SpeakIconStatus.non;

        /// <summary>
        /// white and purple are sent to all three skip parts as "00" and "01"; next has its own
        /// fixed set of states in SkipButtonStateChange.
        /// </summary>
        public enum SkipStatus
        {
            white,
            purple,
            next,
        }

        /// <summary>
        /// Scenario phase set from outside through SetStatus; Update compares it with
        /// m_beforeStatus so that each phase's entry work runs once per change.
        /// </summary>
        public enum Status
        {

            Ready          = 0                           // 準備中
          , Play              = 1                           // 再生中
          , Recording        = 2                           // 録音中
          , Stop                = 3                           // 停止中
          , Speak                = 4                           // 発声中
          , End                  = 5                           // 終了
        }
        enum EvalKind
        {
            oncemore,
            Nice,
            Great,
            EXCELLENT,
            PERFECT,
        }

        enum EvalRankKind
        {
            D,
            C,
            B,
            A,
            S,
        }

        enum EvalMiniCharaExpressionKind
        {
            Sad,
            Laugh,
            Smile,
        }
        enum EvalMiniCharaRank
        {
            Pronunciation,
            Fluency,
            Impression,
        }

        #endregion

        #region プロパティ
        /// <summary>
        /// Status before the last effective SetStatus change; the parameterless SetStatus restores
        /// it, which MenuButtonLog does after the log closes.
        /// </summary>
        Status m_bkStatus = Status.End;               // ステータスの一時的な保持

        private ScenarioManager m_scenarioManager = null;

        /// <summary>
        /// True from the first push-to-talk release until ReleaseSpeakButton finishes; it blocks a
        /// second release coroutine, and the justawait state clears it to cancel a release that is
        /// still waiting its first frame.
        /// </summary>
        bool isPush = false;
        /// <summary>
        /// Written at the end of MenuButton and MenuButtonLog after their waits, and flipped by
        /// CloseMenu; CloseRetire and TalkRepeatButton_OnClick read it.
        /// </summary>
        bool isMenuOpen = false;        
        #endregion

        #region ボタン関連
        bool m_isClick = false;
        bool isPlayVoice = false;
        bool isShowEmmy = false;
        bool isQuestMessage = false;
        private GameObject m_blackFilter = null;
        private GameObject m_autoButtonBlackFilter = null;
        
        private AudioClip recordingAudioClip;
        #endregion

        #region AI関連
        /// <summary>
        /// Guard for MicOnOffButton_OnClick so that only one mode flip runs at a time; both
        /// MicStateChange overloads clear it when they finish.
        /// </summary>
        bool IsMicOnOffChange = false;
        /// <summary>
        /// Set when the app goes to the background in auto mode during Start or Recognition;
        /// LostFocusCheck then calls StartJulius every frame until it succeeds.
        /// </summary>
        public bool isRestartJulius = false;
        /// <summary>
        /// Cleared when a push release stops a running recognition; the isStart branches of
        /// StartEndTalkButtonChange and ChangeTalkButton wait until it is true again before
        /// animating the end button out.
        /// </summary>
        public bool IsJuliusRestart = true;

        /// <summary>
        /// Cleared by the push state; when still true after the start button has animated back in,
        /// the talk buttons are disabled and the flag cleared.
        /// </summary>
        public bool IsCorrect = false;
        bool IsVoicePlay = false;
        public bool IsEvaluating = false;

        /// <summary>
        /// Set when the app goes to the background in push mode before recognition has begun; the
        /// next judging state then skips its UI work, and StatusSpeakProccess switches to push on
        /// End.
        /// </summary>
        public bool isPause = false;
        /// <summary>
        /// Set when the recogniser asks to stop before any release is pending; the next push state
        /// then restores the start button directly and clears it.
        /// </summary>
        bool isAutoStop = false;
        /// <summary>
        /// True from a successful slider switch until MicStateChange(bool) finishes; the menu pause
        /// is skipped while it is set, and modeChangeButtonUpEvent waits for it before closing the
        /// menu.
        /// </summary>
        bool isChangeMode = false;
        /// <summary>
        /// Set when a take is discarded by the mode slider or the retire button during recognition;
        /// on End, StatusSpeakProccess then skips scoring, clears the wave file and clears this
        /// flag.
        /// </summary>
        bool isRecStop = false;

        public bool IsRecStop { get => isRecStop; set => isRecStop = value; }

        /// <summary>
        /// Invoked with the new isAutoMode by MicStateChange() once the outgoing button's animation
        /// has finished.
        /// </summary>
        public Action<bool> Callback_MicModeChange;

        /// <summary>
        /// Added in Start; its SettingVoice coroutine receives 1 for auto on and 0 for off, and
        /// only when the value differs from the snapshot taken in Start.
        /// </summary>
        SettingApiData isSettingApiData;

        /// <summary>
        /// Replaced in Start by the controller of a prefab instantiated under the parent of the
        /// m_emmyWindow view.
        /// </summary>
        QuestMessageController m_questMessageCtr = new QuestMessageController();

        [SerializeField]
        RecordingEvent _recordingEvent;
        #endregion

        #region prefab
        /// <summary>
        /// Found on the root transform in Start; it starts and stops the recogniser, reports the
        /// character's turn, voice playback and popups, and pauses or resumes the conversation.
        /// </summary>
        private SolvitraAITalkMainController m_aiController;
        /// <summary>
        /// One-shot flag set by Update on a status change; each case clears it when it runs its
        /// entry work. In Speak it stays set through the character's turn, so the default mic state
        /// is applied when that turn ends.
        /// </summary>
        protected bool isStatusChange = false;
        protected Status m_scenarioStatus = Status.End;    // シナリオのステータス管理
        protected Status m_beforeStatus = Status.End;
        #endregion

        #region AI関数
        RectTransform normalRectTransform;
        RectTransform realRectTransform;
        RectTransform endRectTransform;
        /// <summary>
        /// Resting position of the mode icon, captured on the first press; Vector3.zero means not
        /// yet captured. The push position sits 7 units to the right and is the left limit while
        /// dragging.
        /// </summary>
        Vector3 m_defaultIconPos = Vector3.zero;
        Vector3 m_defaultIconPushPos = Vector3.zero;
        bool isJudge = false;
        bool _isAnswer = false;
        /// <summary>
        /// Effect level that StatusSpeakProccess advances by 0.1 per frame with volume and wraps to
        /// 0 once it passes 1.
        /// </summary>
        protected float m_volumeCnt = 0.0f;
        public bool IsAnswer { get => _isAnswer; set => _isAnswer = value; }
        /// <summary>
        /// Re-entry guards for the press and release handlers; the release guard stays set until
        /// ReleaseSpeakButton ends or the release is turned into an auto stop.
        /// </summary>
        bool SpeakButton_PushStartFlag = false;
        bool SpeakButton_PushEndFlag = false;
        bool endTalkWaitFlag = true;
        #endregion
        #region Julius結果
        JuliusResult juliusResult = null;
        PhonemeInfo phonemeInfo = null;
        #endregion

        #region override

        /// <summary>
        /// m_toggleMenuButton, which Start and SetButtonInteractable dereference, is assigned only
        /// here. The menu toggle starts on and both prompt icons are parked in their non state.
        /// </summary>
        public override void OptionSetting()
    	{
            m_toggleMenuButton = m_menuButton.GetComponent<LayoutUGUIToggle>();
            m_toggleMenuButton.Toggle.isOn = true;
            m_speakNow.View.StartAnimGoStop("non");
            m_pushToTalk.View.StartAnimGoStop("non");
    	}
        #endregion

    	/// <summary>
    	/// Pauses are ignored while the recogniser is in Non or Initialize. Going to the background
    	/// during Start or Recognition: push mode releases the talk button and auto mode stops the
    	/// recogniser and asks for a restart. Returning shows the waiting state if a restart is
    	/// pending and sets isLostFocus so Update runs LostFocusCheck.
    	/// </summary>
    	private void OnApplicationPause( bool pauseStatus ) {
            if (JuliusManager.GetStatus() == JuliusManager.Status.Non || JuliusManager.GetStatus() == JuliusManager.Status.Initialize) {
                return;
            }

            if ( pauseStatus )
            {
                Debug.Log( "バックグラウンドへ遷移" );

                if (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
                {
                    if (!isAutoMode)
                    {
                        SpeakButton_OnPointerUp();
                        // isPause is true only if the recogniser had not reached Recognition yet;
                        // a release during Recognition goes on to judging normally.
                        isPause = JuliusManager.GetStatus() != JuliusManager.Status.Recognition;
                    }
                    else
                    {
                        JuliusManager.Instance.Stop();
                    }
                    // Only auto mode requests a restart; push mode comes back through the push
                    // branch of LostFocusCheck instead.
                    isRestartJulius = isAutoMode;
                }
            }
            else
            {
                Debug.Log( "バックグラウンドから復帰" );

                if (isRestartJulius)
                {
                    ChangeMicStatus(MicStatus.justawait);
                }
                isLostFocus = true;
            }
        }

        /// <summary>
        /// Juliusの再起動を試みます。
        /// 再起動に失敗した場合、一つ前の状態で立ち上がります。
        /// </summary>
        void LostFocusCheck()
        {
            // 再起動
            if (isRestartJulius)
            {
                // A false result leaves both flags set, so Update retries next frame. On success
                // isLostFocus stays set, and the next frame takes the auto branch, which clears it
                // whether or not the recogniser has reached Start yet.
                if (JuliusManager.Instance.StartJulius())
                {
                    Debug.Log("Juliusの起動開始");
                    isRestartJulius = false;
                }
                else
                {
                    return;
                }
            }
            // AIモードの場合
            else if (isAutoMode)
            {
                if (JuliusManager.GetStatus() == JuliusManager.Status.Start)
                {
                    ChangeMicStatus(MicStatus.auto);
                }
                isLostFocus = false;
            }
            // 一プッシュモードの場合
            else
            {
                ChangeMicStatus(MicStatus.push);
                isLostFocus = false;
            }
            isJudge = false;
        }

        /// <summary>
        /// Runs after Update so the auto button group follows the retire button's current
        /// horizontal position; only x is copied, y and z stay.
        /// </summary>
        void LateUpdate()
        {
            var position = m_autoButtonparent.transform.position;
            position.x = m_retireButton.transform.position.x;
            m_autoButtonparent.transform.position = position;

        }

        void CheckLostFocus()
        {
            if (!isLostFocus)
            {
                return;
            }
            LostFocusCheck();
        }


        /// <summary>
        /// Per frame, in order: recovery after the background, detection of a status change, the
        /// entry work or polling for the current status, then tracking of a held mode slider.
        /// </summary>
        public void Update()
        {
            // フォーカスロスト判定
            CheckLostFocus();

            // ステータス変更チェック
            if ( m_beforeStatus != m_scenarioStatus )
            {
                Debug.LogWarning($"● {m_beforeStatus.ToString()} -> {m_scenarioStatus.ToString()}");
                isStatusChange = true;
                m_beforeStatus = m_scenarioStatus;
            }

            switch( m_scenarioStatus )
            {
                case Status.Ready:        // 00:Ready 準備中
                    break;
                case Status.Play:       // 01:Play  再生中
                    {
                        if (isStatusChange)
                        {
                            isStatusChange = false;
                            ChangeMicStatus(MicStatus.justawait);
                        }

                    }
                    break;
                case Status.Recording:  // 02:Recording  録音中
                    {
                        if (isStatusChange)
                        {
                            isStatusChange = false;

                        }

                    }
                    break;
                case Status.Stop:       // 03:Stop 停止中
                    {
                        if (isStatusChange)
                        {
                            isStatusChange = false;
                            ChangeMicStatus(MicStatus.justawait);
                        }

                        // While stopped, an ended recogniser session is exited on each frame it is
                        // seen in End.
                        if (JuliusManager.GetStatus() == JuliusManager.Status.End)
                        {
                            JuliusManager.Instance.Exit();
                        }
                    }
                    break;
                case Status.Speak:      // 04:Speak 発声中
                    {
                        // Nothing runs during the character's turn, and isStatusChange is left
                        // set, so SetDefaultMicStatus runs once the turn is over, before polling
                        // starts.
                        if (!m_aiController.GetCharTurnFlag())
                        {
                            if (isStatusChange)
                            {
                                isStatusChange = false;
                                SetDefaultMicStatus();
                            }
                            StatusSpeakProccess();
                        }
                    }
                    break;
                case Status.End:        // 05:End 終了
                    {
                        if ( isStatusChange )
                        {
                            isStatusChange = false;
                            // Entering End disables the mic mode, menu, log, retire, help and auto
                            // buttons once.
                            SetButtonInteractable(false);
                        }
                    }
                    break;
            }
            ModeChangeButton_OnHold();
        }

        public bool getJudgeFlag()
        {
            return isJudge;
        }

        /// <summary>
        /// Polled each frame in Speak outside the character's turn. isJudge records that speech was
        /// detected: it is set on the first Recognition frame and decides on End between scoring
        /// and discarding the take.
        /// </summary>
        protected virtual void StatusSpeakProccess()
        {

            switch (JuliusManager.GetStatus())
            {
                case JuliusManager.Status.Start:
                    {
                        // A Start seen after a detection clears isJudge, so the next utterance is
                        // tracked from its beginning.
                        if (isJudge)
                        {
                            isJudge = false;
                            break;
                        }

                        break;
                    }
                case JuliusManager.Status.Recognition:  // 認識終了
                    {
                        if (!isJudge)
                        {
                            _isAnswer = false;
                            isJudge = true;
                            
                            ChangeMicStatus(MicStatus.listening);
                        }
                        // Zero volume leaves the effect unchanged. Otherwise the effect level
                        // climbs 0.1 per frame and wraps once it passes 1, so ChangeMicVolume
                        // receives 0, 0.1, 0.2 and so on, e.g. 0.5 becomes frame 50.
                        if (JuliusManager.Instance.GetVolume() <= 0)
                        {
                            break;
                        }
                        if (m_volumeCnt > 1)
                        {
                            m_volumeCnt = 0;
                        }
                        ChangeMicVolume(m_volumeCnt);
                        m_volumeCnt += 0.1f;
                        break;
                    }

                #region 発言終了処理部分
                case JuliusManager.Status.End:                  // 発言終了処理
                    {
                        Debug.Log("音声入力受付終了 isJudge : " + isJudge + " IsRecStop : " + IsRecStop);
                        // Scoring needs both a detected utterance and no discard. In the other
                        // cases the recogniser is exited; a discarded take also loses its wave
                        // file and the default mic state returns.
                        if (isJudge && !IsRecStop)
                        {
                            isJudge = false;
                            ChangeMicStatus(MicStatus.judging);
                            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                            {
                                ChangeMicStatus(MicStatus.judging);
                            }

                            // 採点開始処理
                            StartCoroutine(JuliusCheck());
                        }
                        else
                        {
                            JuliusManager.Instance.Exit();

                            if (IsRecStop)
                            {
                                IsRecStop = false;
                                JuliusManager.Instance.GetResult().ClearWaveFile();
                                SetDefaultMicStatus();
                            }
                        }
                        // After a background pause in push mode, End returns the UI to push and
                        // clears isPause.
                        if (isPause)
                        {
                            ChangeMicStatus(MicStatus.push);
                            isPause = false;
                        }
                        break;


                    }
                    #endregion
            }
        }

        // Start is called before the first frame update/
        void Start()
        {
            // m_aiController is used by almost every handler below, so these lookups must run
            // before any button can fire.
            isSettingApiData = this.gameObject.AddComponent<SettingApiData>();
            _recordingEvent = GetComponent<RecordingEvent>();
            m_aiController = transform.root.GetComponent<SolvitraAITalkMainController>();

            // Every child Text, including inactive ones, gets line spacing 1; those whose object
            // name contains "jpn" also get a fixed colour set through their UguiInfoComponent
            // view.
            foreach (var i in GetComponentsInChildren<Text>(true))
            {
                if (i.name.Contains("jpn"))
                {
                    i.gameObject.GetComponent<UguiInfoComponent>().View.Col = new Color(0.2705882f, 0.2196078f, 0.2156863f, 1);
                }
                i.lineSpacing = 1.0f;
            }
            foreach (var questIco in m_questionIcoSayagainList)
            {
                questIco.View.enabled = false;
            }
            m_envShadowAndroid.SetActive(true);
            // Snapshot of the auto setting; the auto on/off handlers send SettingVoice only when
            // the current value differs from it.
            PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;
            m_skipButton.onClick.AddListener(SkipButton_OnClick);

            m_toggleMenuButton.onClick.AddListener(() => { MenuButton_OnClick(); });

            m_logButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { LogButton_OnClick(); });
            m_envLogButton.onClick.AddListener(() => { LogButton_OnClick(); });

            m_autoRecognitionButton.onClick.AddListener(() => { AutoButton_OnClick(); });
            m_autoPopupOnButton.onClick.AddListener(() => { AutoPopupOnButton_OnClick(); });
            m_autoPopupOffButton.onClick.AddListener(() => { AutoPopupOffButton_OnClick(); });

            m_envTalkTextButton.onClick.AddListener(() => { TalkTextButton_OnClick(); });
            m_envRepeatButton.onClick.AddListener(() => { StartCoroutine(TalkRepeatButton_OnClick()); });
            m_envEndButton.onClick.AddListener(() => { RetireButton_OnClick(); });

            m_retireButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RetireButton_OnClick(); });

            m_recordingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordingButton_OnClick(); });
            m_modelPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { ModelPlayButton_OnClick(); });

            var questionMessageController = ResourceAccessor.GetPrefab("oth_message_layout_root", m_emmyWindow.transform.parent);
            m_questMessageCtr = questionMessageController.GetComponent<QuestMessageController>();


            // The push button needs separate press and release events, which Button.onClick does
            // not provide, so an EventTrigger with PointerDown and PointerUp entries is added.
            EventTrigger trigger = m_pushButton.gameObject.AddComponent<EventTrigger>();
            var entryPointerDown = new EventTrigger.Entry();
            entryPointerDown.eventID = EventTriggerType.PointerDown;
            entryPointerDown.callback.AddListener((x) => { SpeakButton_OnPointerDown(); });
            trigger.triggers.Add(entryPointerDown);

            var entryPointerUp = new EventTrigger.Entry();
            entryPointerUp.eventID = EventTriggerType.PointerUp;
            entryPointerUp.callback.AddListener((x) => { SpeakButton_OnPointerUp(); });
            trigger.triggers.Add(entryPointerUp);

            normalRectTransform = m_envModeIcon.GetComponent<RectTransform>();
            realRectTransform = m_envRealModeIcon.GetComponent<RectTransform>();
            endRectTransform = m_envModeChangeButtonEnd.GetComponent<RectTransform>();

            // The start and end talk buttons map to press and release, so tapping start begins a
            // take and tapping end finishes it.
            m_startToTalkButton.onClick.AddListener(SpeakButton_OnPointerDown);
            m_endToTalkButton.onClick.AddListener(() => { SpeakButton_OnPointerUp(); });

            m_envPushToTalkButton.onClick.AddListener(EnvSpeakButton_OnClick);


            // A stop requested by the recogniser calls the release path with isRelease false,
            // which becomes an auto stop when no release is pending.
            JuliusManager.Instance.StopJuliusAction = () => {
                SpeakButton_OnPointerUp(false);
            };

            // Keeps the talk animators' state when SetActive hides and shows their objects, so
            // swaps resume where they were.
            m_startToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_endToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_autoObjectAnimator.keepAnimatorStateOnDisable = true;
            m_micSpeakAnimator.keepAnimatorStateOnDisable = true;
            m_envCharSpeak.gameObject.SetActive(true);

            // The auto popup is moved two levels up and made the last sibling, so it is drawn over
            // this panel.
            m_autoPopupAnimator.transform.SetParent(transform.parent.parent);
            m_autoPopupAnimator.transform.SetAsLastSibling();

            m_upperSpeak.View.StartAnimGoStop("st_wait", "st_stop");
            m_underSpeak.View.StartAnimGoStop("st_wait", "st_stop");

            // Initial UI: mode buttons from the saved setting, icon shown, buttons disabled until
            // a status enables them, skip button set to next and hidden.
            MicOnOffButton_Init();
            SetIconInteractable(true);
            SetButtonInteractable(false);
            MicButtonSetValid(false);
            m_footerButtons.View.StartAnimGoStop("st_wait", "st_stop");
            m_sideMenu.View.StartAnimGoStop("st_wait", "st_stop");

            SkipButtonStateChange(SkipStatus.next);
            SkipButtonPreview(false);
        }

        public void setSkipButtonEnable(bool newBool)
        {
            m_skipButton.interactable = newBool;
        }

        public void setMicButtonEnable(bool newBool)
        {
            m_startToTalkButton.interactable = newBool;
            m_autoObjectButton.interactable = newBool;
        }

        /// <summary>
        /// Applies auto or push according to isAutoMode and shows the matching button group; during
        /// the character's turn ChangeMicStatus refuses both states but the groups are still
        /// switched here.
        /// </summary>
        public void SetDefaultMicStatus()
        {
            if (isAutoMode)
            {
                ChangeMicStatus(MicStatus.auto);
                m_envAutoObj.SetActive(true);
                m_envPushToTalkObj.SetActive(false);
            }
            else
            {
                ChangeMicStatus(MicStatus.push);
                m_envAutoObj.SetActive(false);
                m_envPushToTalkObj.SetActive(true);
            }
        }

        //プレビューモードがつくおされたらプレビューモードを作動させる
        public void SkipButtonPreview(bool isPreview)
        {
            // Only active child Images are found; each is shown or hidden together with its
            // raycast target, so a hidden skip button also stops catching taps.
            foreach (var image in m_skipButton.GetComponentsInChildren<Image>())
            {
                image.enabled = isPreview;
                image.raycastTarget = isPreview;
            }
        }

        /// <summary>
        /// The skip button toggles isPlayVoice through RecordPlayButton_OnClick.
        /// </summary>
        public void SkipButton_OnClick()
        {
            RecordPlayButton_OnClick();
        }

        /// <summary>
        /// Ignored while a previous flip is running; the flag is cleared at the end of
        /// MicStateChange().
        /// </summary>
        public void MicOnOffButton_OnClick()
        {
            if (IsMicOnOffChange)
            {
                return;
            }
            else
            {
                IsMicOnOffChange = true;
                StartCoroutine(MicStateChange());
            }

        }

        public void RecordingButton_OnClick()
        {

            
        }

        public void ModelPlayButton_OnClick()
        {

        }

        /// <summary>
        /// Only flips isPlayVoice; PlayRecordingVoice clears it again when playback ends.
        /// </summary>
        public void RecordPlayButton_OnClick()
        {
            if (isPlayVoice)
            {
                Debug.Log("Voice Playing");
                isPlayVoice = false;
            }
            else
            {
                Debug.Log("録音再生");
                isPlayVoice = true;
            }
        }

        /// <summary>
        /// Disables the buttons, loads the last recording and plays it at the voice volume, then
        /// waits on fixed updates until the AudioSource stops before re-enabling the buttons. With
        /// no clip it logs and waits one fixed update.
        /// </summary>
        IEnumerator PlayRecordingVoice()
        {
            SetButtonInteractable(false);

            AudioSource audioSource = this.GetComponent<AudioSource>();
            yield return StartLoadRecordingFile();
            AudioClip clip = GetRecordingFile();
            if (clip != null)
            {
                this.GetComponent<AudioSource>().volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(clip);
            }
            else
            {
                Debug.Log("録音した音声ファイルがない");
            }

            do
            {
                yield return new WaitForFixedUpdate();
            }
            while (this.GetComponent<AudioSource>().isPlaying);
            SetButtonInteractable(true);

            isPlayVoice = false;


        }

        /// <summary>
        /// Loads the recogniser's recording path as a WAV through a file URL and polls every frame
        /// until done. recordingAudioClip is cleared first, so after an error GetRecordingFile
        /// returns null.
        /// </summary>
        public IEnumerator StartLoadRecordingFile()
        {
            recordingAudioClip = null;
            using (var www = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip("file://" + JuliusManager.Instance.GetResult().GetRecordingFilePath(), AudioType.WAV))
            {
                www.SendWebRequest();

                while (!www.isDone)
                {
                    yield return null;
                }

                if (www.error == null)
                {
                    recordingAudioClip = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(www);
                }
            }
        }

        public AudioClip GetRecordingFile()
        {
            return recordingAudioClip;
        }

        /// <summary>
        /// Starts a push-to-talk take: marks recording on the main controller, starts the
        /// recogniser, disables the log, text and repeat buttons and shows speak. The guard is set
        /// and cleared inside this call, so it only blocks re-entry during it.
        /// </summary>
        public void SpeakButton_OnPointerDown()
        {

            if (SpeakButton_PushStartFlag)
            {
                return;
            }
            SpeakButton_PushStartFlag = true;

            Debug.LogWarning("◆Start Recording");

            m_aiController.setRecordingStatus(true);
            m_aiController.StartJulius();


            SolvitraSetButtonInteractable(false);


            ChangeMicStatus(MicStatus.speak);
            SpeakButton_PushStartFlag = false;
        }

        public bool getAutoStopFlag()
        {
            return isAutoStop;
        }

        /// <summary>
        /// A stop from the recogniser (isRelease false) with no release pending becomes an auto
        /// stop and frees the guard. The first real release sets isPush and starts
        /// ReleaseSpeakButton; later calls are dropped by the guard until that coroutine frees it.
        /// </summary>
        public void SpeakButton_OnPointerUp(bool isRelease = true)
        {

            Debug.LogWarning("◆End Recording");

            if (SpeakButton_PushEndFlag)
            {
                return;
            }
            SpeakButton_PushEndFlag = true;

            if (!isRelease && !isPush)
            {
                isAutoStop = true;
                SpeakButton_PushEndFlag = false;
                return;
            }

            if (!isPush)
            {
                Debug.LogWarning("◆first push");
                isPush = true;
                StartCoroutine(ReleaseSpeakButton());
            }
        }

        /// <summary>
        /// The first frame of delay lets a justawait in between cancel the release by clearing
        /// isPush. When recognising, it shows judging, stops the recogniser and waits for
        /// Initialize, leaving the result to StatusSpeakProccess; otherwise it waits while the
        /// status is Speak until the recogniser reaches Start, stops it and returns to push.
        /// </summary>
        private IEnumerator ReleaseSpeakButton()
        {
            yield return null;

            if (!isPush)
            {
                SpeakButton_PushEndFlag = false;
                yield break;
            }

            Debug.Log("EventTime:SpeechStop_" + DateTime.Now);
            Debug.Log("Juliusステータス_" + JuliusManager.GetStatus());

            // The release time is stored in the result before stopping, so the result records when
            // the user let go.
            JuliusManager.Instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStop, DateTime.Now);

            if (JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // Holds the end button's exit animation in ChangeTalkButton until IsJuliusRestart
                // is true again.
                IsJuliusRestart = false;
                ChangeMicStatus(MicStatus.judging);

                yield return StartCoroutine(m_aiController.StopJulius());
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
            }
            else
            {
                //キャラの発言が終わるまでスタートを空ける
                while (GetScenarioStatus() == Status.Speak)
                {
                    if (JuliusManager.GetStatus() == JuliusManager.Status.Start)
                    {
                        break;
                    }
                    yield return null;
                }
                yield return StartCoroutine(m_aiController.StopJulius());
                ChangeMicStatus(MicStatus.push);
                SolvitraSetButtonInteractable(true);
            }

            Debug.Log("離した");
            // Animates the end button back into the start button; this does nothing in auto mode.
            StartCoroutine(ChangeTalkButton(true));
            isPush = false;
            m_aiController.isMicOn = false;
            SpeakButton_PushEndFlag = false;

        }

        /// <summary>
        /// Single toggle button: releases while speaking or listening, presses while in push; taps
        /// in any other state are ignored.
        /// </summary>
        private void EnvSpeakButton_OnClick()
        {
            if (m_micStatus == MicStatus.speak || m_micStatus == MicStatus.listening)
            {
                SpeakButton_OnPointerUp();
            }
            if (m_micStatus == MicStatus.push)
            {
                SpeakButton_OnPointerDown();
            }
        }

        bool testFlag = true;
        public void setTestFlag(bool newBool)
        {
            testFlag = newBool;
        }

        public bool getTestFlag()
        {
            return testFlag;
        }

        /// <summary>
        /// Sets the mode buttons and talk buttons from the saved setting without a transition; both
        /// mode buttons are invalid during the update and valid again at the end. View states "00"
        /// and "01" select auto and push, and only the active mode's layout plays st_wait_k01.
        /// </summary>
        public void MicOnOffButton_Init()
        {
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

            isAutoMode = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            AbsoluteLayout afterAbs = null;
            if (isAutoMode)
            {
                AbsoluteLayout beforeAbs = m_micOffButton.View as AbsoluteLayout;
                afterAbs = m_micOnButton.View as AbsoluteLayout;
            }
            else
            {
                AbsoluteLayout beforeAbs = m_micOnButton.View as AbsoluteLayout;
                afterAbs = m_micOffButton.View as AbsoluteLayout;
            }

            m_micOnButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            afterAbs.StartAllAnimGoStop("st_wait_k01");

            m_pushButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_autoButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");

            m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            m_autoObjectButton.gameObject.SetActive(isAutoMode);
            // The auto object is shown in auto mode but its Button component stays disabled.
            m_autoObjectButton.enabled = false;

            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
        }

        /// <summary>
        /// Flips the mode from the mic on/off buttons. A live mic (push or auto) is first set to
        /// waiting and the recogniser stopped; then the new mode is saved, the outgoing button's
        /// off animation plays to its end, the views are switched and Callback_MicModeChange is
        /// told. The recogniser restarts only when it was live, the status is Speak and the new
        /// mode is auto.
        /// </summary>
        private IEnumerator MicStateChange()
        {
            bool IsRestart = false;

            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);


            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
                IsRestart = true;
                ChangeMicStatus(MicStatus.justawait);
                yield return m_aiController.StopJulius();
            }

            isAutoMode = !isAutoMode;
            
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isAutoMode;

            m_micChangeEffect.View.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");

            AbsoluteLayout afterAbs;
            {
                AbsoluteLayout beforeAbs;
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
                while (beforeAbs.IsPlayingAll())
                {
                    yield return null;
                }

            }

            m_micOnButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_micOffButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            afterAbs.StartAllAnimGoStop("st_wait_k01");

            if (Callback_MicModeChange != null)
            {
                Callback_MicModeChange.Invoke(isAutoMode);
            }

            if (IsRestart && GetScenarioStatus() == Status.Speak)
            {
                if (isAutoMode)
                {
                    m_aiController.StartJulius();
                    ChangeMicStatus(MicStatus.auto);
                }
                else
                {
                    ChangeMicStatus(MicStatus.push);
                }
            }

            m_pushButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            m_autoButton.View.StartAnimGoStop(isAutoMode ? "00" : "01");
            // isMicOn follows the mode: true after switching to auto, false after switching to
            // push.
            m_aiController.isMicOn = isAutoMode;

            Debug.Log(m_aiController.isMicOn ? "マイクON" : "マイクOFF");
            
            m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            IsMicOnOffChange = false;

        }

        /// <summary>
        /// Mode change from the popup, the slider and initializedJulius. It stops a live
        /// recogniser, applies the tail margin and long-input rejection for the mode, waits for
        /// repeat and voice playback to end, applies auto or push and swaps the start and auto
        /// buttons. The half-second wait keeps isChangeMode set, which modeChangeButtonUpEvent
        /// waits on.
        /// </summary>
        private IEnumerator MicStateChange(bool value)
        {
            isAutoMode = value;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = value;

            if (m_micStatus == MicStatus.push || m_micStatus == MicStatus.auto)
            {
                yield return m_aiController.StopJulius();

            }

            JuliusManager.Instance.ChangeTailmargin(isAutoMode);
            JuliusManager.Instance.ChangeRejectLongAI(isAutoMode);

            yield return WaitVoiceEnd();

            if (isAutoMode)
            {
                ChangeMicStatus(MicStatus.auto);
            }
            else
            {
                ChangeMicStatus(MicStatus.push);
            }

            m_startToTalkButton.gameObject.SetActive(!isAutoMode);
            m_autoObjectButton.gameObject.SetActive(isAutoMode);
            
            yield return new WaitForSeconds(0.5f);
            isChangeMode = false;
            IsMicOnOffChange = false;

        }

        /// <summary>
        /// Repaints the mic controls for one state; a request for the current state returns at
        /// once, so callers may repeat it. Each case sets text, colour and mark animations, the
        /// volume effect, which buttons are usable and which overlays show.
        /// </summary>
        public void ChangeMicStatus(MicStatus status)
        {
            if (m_micStatus == status)
            {
                return;
            }
            m_micStatus = status;

            Debug.Log(m_micStatus.ToString() + "にする！");

            switch (status)
            {

                // Shows the volume effect from zero and starts turning the start button into the
                // end button; push mode also shows the shadow and the rec separator.
                case MicStatus.speak:       // 発言開始
                    {
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.ok);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0);
                        m_envMicVolume.SetActive(true);
                        StartCoroutine(StartEndTalkButtonChange(false));
                        if (!isAutoMode)
                        {
                            m_envShadow.SetActive(true);
                            m_envRec.SetActive(true);
                        }
                        Debug.LogWarning("speak -----------------------------------");
                        break;
                    }
                case MicStatus.listening:   // 音声入り始めたあとJulius終了
                    {
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.listen);
                        ChangeMicMark(MicMark.ok);
                        SolvitraSetButtonInteractable(false);
                        
                        // MetaerGage runs while the recogniser is in Start or Recognition, and
                        // grows m_envMicVolume only while this state holds.
                        StartCoroutine(MetaerGage());
                        MicStatusChange(false, true);
                        Debug.LogWarning("listening -----------------------------------");
                        break;
                    }
                // Waiting state: hides the prompt for the mode, cancels a pending release,
                // invalidates the push and mic buttons and disables talk buttons under the
                // mic-disabled overlay. SetButtonInteractable(true) also validates the mic
                // buttons, so MicButtonSetValid(false) has to come after it.
                case MicStatus.justawait:   // 更新した待機状態
                    {
                        if (isAutoMode)
                        {
                            StartCoroutine(ShowSpeakNow(false));
                        }
                        else
                        {
                            StartCoroutine(ShowPushToTalk(false));
                        }
                        if (isPush)
                        {
                            isPush = false;
                        }
                        m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                        SetButtonInteractable(true);
                        SolvitraSetButtonInteractable(false);
                        m_skipButton.interactable = false;
                        MicButtonSetValid(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.wait);
                        ChangeMicMark(MicMark.non);
                        ChangeMicVolume(0);
                        TalkButtonActive(false);
                        MicStatusChange(false, true);
                        MicActiveChange(false);
                        if (isAutoMode)
                        {
                            if (!m_envAutoObj.activeSelf)
                            {
                                m_envAutoObj.SetActive(true);
                            }
                        }
                        else
                        {
                            if (!m_envPushToTalkObj.activeSelf)
                            {
                                m_envPushToTalkObj.SetActive(true);
                            }
                        }
                        m_envPushToTalkButton.interactable = false;
                        m_envShadow.SetActive(false);
                        m_envMicDisable.SetActive(true);
                        Debug.LogWarning("justawait -----------------------------------");
                        break;
                    }
                // After a background pause the UI work is skipped; isPause is cleared either way,
                // so only the first judging after a pause is affected.
                case MicStatus.judging: //認識処理中
                    if (!isPause)
                    {
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.listen);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0);
                        TalkButtonActive(false);
                        MicStatusChange(true, true);
                        MicActiveChange(false);
                        SolvitraSetButtonInteractable(false);
                        if (!isAutoMode)
                        {
                            m_envShadow.SetActive(false);
                            m_envRec.SetActive(false);
                        }
                        m_envMicVolume.SetActive(false);
                        Debug.LogWarning("judging -----------------------------------");
                    }
                    isPause = false;
                    break;
                case MicStatus.auto:    // AIモード時の一プッシュモードのボタン画像
                    {
                        // Mic states for the learner are not shown while it is the character's
                        // turn. m_micStatus is then cleared, so a later call with the same value
                        // is applied.
                        if (!m_aiController.GetCharTurnFlag())
                        {
                            StartCoroutine(ShowSpeakNow(true));

                            SetButtonInteractable(true);
                            ChangeMicText(status);
                            ChangeMicColor(MicColor.ok);

                            ChangeMicMark(MicMark.ok);
                            ChangeMicVolume(0);
                            TalkButtonActive(true);
                            MicStatusChange(true, false);
                            MicActiveChange(true);
                            SolvitraSetButtonInteractable(true);
                            SetIconInteractable(true);
                            m_envMicVolume.SetActive(true);
                            // The volume indicator starts at zero scale; MetaerGage scales it only
                            // in the listening state.
                            m_envMicVolume.gameObject.transform.localScale = new Vector3(0, 0);
                            if (!m_envAutoObj.activeSelf)
                            {
                                m_envAutoObj.SetActive(true);
                            }
                            m_envRealModeIcon.SetActive(true);
                            m_envModeIcon.SetActive(false);
                            if (m_envPushToTalkObj.activeInHierarchy)
                            {
                                m_envPushToTalkObj.SetActive(false);
                            }
                            Debug.LogWarning("auto -----------------------------------");

                        }
                        else
                        {
                            m_micStatus = MicStatus.non;
                        }
                        break;
                    }
                // Besides the push visuals, this validates the push button and clears IsCorrect.
                // The mic and meter are shown only when the end button or the auto object is
                // active.
                case MicStatus.push:    // 通常（一プッシュモード）時のボタン
                    {
                        // キャラのターンじゃなかったら変える
                        if (!m_aiController.GetCharTurnFlag())
                        {
                            StartCoroutine(ShowPushToTalk(true));

                            m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);

                            SetButtonInteractable(true);
                            ChangeMicText(status);
                            ChangeMicColor(MicColor.ok);

                            ChangeMicMark(MicMark.ok);
                            ChangeMicVolume(0);
                            SolvitraSetButtonInteractable(true);
                            SetIconInteractable(true);

                            IsCorrect = false;

                            TalkButtonActive(true);
                            if (m_endToTalkButton.gameObject.activeSelf || m_autoObjectButton.gameObject.activeSelf)
                            {
                                MicStatusChange(true, false);
                                MicActiveChange(true);
                            }

                            // After an auto stop the start button is restored directly and the mic
                            // views hidden; isAutoStop is cleared either way.
                            if (isAutoStop)
                            {
                                StartTalkButtonActive(true);
                                MicStatusChange(false, false);
                            }
                            isAutoStop = false;

                            if (!m_envPushToTalkObj.activeInHierarchy)
                            {
                                m_envPushToTalkObj.SetActive(true);
                            }
                            if (m_envAutoObj.activeInHierarchy)
                            {
                                m_envAutoObj.SetActive(false);
                            }
                            if(m_envRec.activeInHierarchy)
                            {
                                m_envRec.SetActive(false);
                            }
                            m_envPushToTalkButton.interactable = true;
                            m_envShadow.SetActive(true);
                            m_envMicDisable.SetActive(false);
                            m_envRealModeIcon.SetActive(false);
                            m_envModeIcon.SetActive(true);
                            Debug.LogWarning("push -----------------------------------");
                        }
                        else
                        {
                            m_micStatus = MicStatus.non;
                        }
                        break;
                    }
                case MicStatus.non:
                    break;
            }
        }

        /// <summary>
        /// Sets the mode buttons, menu toggle, log, retire, help and auto buttons together. In the
        /// speaking-check role play the log button is turned off afterwards, so enabling leaves it
        /// off there.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            Debug.LogWarning("▲ 全ボタン変更 : " + value);

            MicButtonSetValid(value);

            m_toggleMenuButton.SetValid(value);
            m_logButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_retireButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            m_helpButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            m_autoRecognitionButton.interactable = value;

            if(PlayData.Instance.SelectedCategory == PlayData.Category.Training &&
                PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay && 
                    PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
            {
                m_logButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
            
        }

        /// <summary>
        /// Covers only the log, text and repeat buttons of the conversation screen; talk buttons
        /// are handled by TalkButtonActive.
        /// </summary>
        public void SolvitraSetButtonInteractable(bool value)
        {
            m_envLogButton.interactable = value;
            m_envTalkTextButton.interactable = value;
            m_envRepeatButton.interactable = value;
        }

        /// <summary>
        /// Shows or hides only the current mode's icon; the other mode's icon keeps its state.
        /// </summary>
        public void SetIconInteractable(bool value)
        {
            if (isAutoMode)
            {
                m_envRealModeIcon.SetActive(value);
            }
            else
            {
                m_envModeIcon.SetActive(value);
            }
        }

        /// <summary>
        /// Plays on every child of the auto and push text layouts the state named by the status
        /// ordinal, e.g. listening (1) plays "01".
        /// </summary>
        public void ChangeMicText(MicStatus status)
        {
            {
                AbsoluteLayout abs = m_autoButtonText.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }

            {
                AbsoluteLayout abs = m_pushButtonText.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }

        }

        /// <summary>
        /// Same ordinal scheme for colour and frame on both buttons: wait (3) plays "03" on all
        /// four layouts.
        /// </summary>
        public void ChangeMicColor(MicColor status)
        {
            {
                AbsoluteLayout abs = m_autoButtonColor.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
            {
                AbsoluteLayout abs = m_autoButtonFrame.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
            {
                AbsoluteLayout abs = m_pushButtonColor.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
            {
                AbsoluteLayout abs = m_pushButtonFrame.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
        }

        /// <summary>
        /// Mark state by ordinal on both buttons, e.g. non (2) plays "02".
        /// </summary>
        public void ChangeMicMark(MicMark status)
        {
            {
                AbsoluteLayout abs = m_autoButtonMark.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
            {
                AbsoluteLayout abs = m_pushButtonMark.View as AbsoluteLayout;
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
        }

        /// <summary>
        /// Turns a 0–1 rate into a frame by truncating rate × 100, e.g. 0.5 gives frame 50, and
        /// passes that frame as both start and end to hold both effects on it.
        /// </summary>
        public void ChangeMicVolume(float rate)
        {
            int frame = (int)(rate * 100);
            m_autoButtonEffect.View.StartAnimGoStopFrame(frame, frame);
            m_pushButtonEffect.View.StartAnimGoStopFrame(frame, frame);
        }

        /// <summary>
        /// Push-mode swap of start and end buttons. isStart false: plays Start_out to its end,
        /// swaps, then plays End_in with the end Button disabled so it cannot be tapped
        /// mid-animation. isStart true: hides the mic, waits for IsJuliusRestart, plays End_out,
        /// swaps and plays Start_in the same way. An inactive outgoing button ends the coroutine at
        /// once.
        /// </summary>
        public IEnumerator StartEndTalkButtonChange(bool isStart)
        {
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

                m_startToTalkAnimator.Play("Start_out");
                // One frame lets the Animator enter the new state before normalizedTime is read;
                // without it the finished time of the previous state would end the wait at once.
                yield return null;

                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                m_endToTalkButton.interactable = true;

                m_endToTalkAnimator.Play("End_in");
                m_endToTalkButton.enabled = false;
                
                MicActiveChange(true);
                MicStatusChange(true, false);

                yield return null;
                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_endToTalkButton.enabled = true;
            }
            else
            {
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }
                MicActiveChange(false);
                MicStatusChange(false, true);
                if (!IsJuliusRestart)
                {
                    yield return new WaitWhile(() => !IsJuliusRestart);
                }

                m_endToTalkAnimator.Play("End_out");
                yield return null;

                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_endToTalkButton.enabled = true;

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                m_startToTalkButton.interactable = true;

                m_startToTalkAnimator.Play("Start_in");
                m_startToTalkButton.enabled = false;

                MicActiveChange(false);
                MicStatusChange(false, true);

                yield return null;
                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_startToTalkButton.enabled = true;

                if (IsCorrect)
                {
                    TalkButtonActive(false);
                    IsCorrect = false;
                }

            }
            endTalkWaitFlag = false;
        }

        /// <summary>
        /// Same swap as StartEndTalkButtonChange, started after a release; only the interactable
        /// setting of the returning start button differs.
        /// </summary>
        public IEnumerator ChangeTalkButton(bool isStart)
        {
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

                m_startToTalkAnimator.Play("Start_out");
                yield return null;

                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                m_endToTalkButton.interactable = true;

                m_endToTalkAnimator.Play("End_in");
                m_endToTalkButton.enabled = false;

                MicActiveChange(true);
                MicStatusChange(true, false);

                yield return null;
                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_endToTalkButton.enabled = true;
            }
            else
            {
                Debug.LogWarning("isStart = true");
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                MicActiveChange(false);
                MicStatusChange(false, true);
                if (!IsJuliusRestart)
                {
                    yield return new WaitWhile(() => !IsJuliusRestart);
                }

                m_endToTalkAnimator.Play("End_out");
                yield return null;

                yield return new WaitWhile(() => m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_endToTalkButton.enabled = true;

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);
                // Unlike StartEndTalkButtonChange, the start button comes back interactable only if
                // push status is already applied. Otherwise a later push status turns it on through
                // TalkButtonActive.
                m_startToTalkButton.interactable = m_micStatus == MicStatus.push;

                m_startToTalkAnimator.Play("Start_in");
                m_startToTalkButton.enabled = false;

                MicActiveChange(false);
                MicStatusChange(false, true);

                yield return null;
                yield return new WaitWhile(() => m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

                m_startToTalkButton.enabled = true;

                if (IsCorrect)
                {
                    TalkButtonActive(false);
                    IsCorrect = false;
                }

            }
            endTalkWaitFlag = false;
        }

        public void MicActiveChangeAI(bool isActive)
        {
            m_mic.SetActive(isActive);
        }

        /// <summary>
        /// Shows or hides the mic and the meter; hiding also turns off every meter segment.
        /// </summary>
        private void MicActiveChange(bool isActive)
        {
            m_mic.SetActive(isActive);
            m_meterGage.SetActive(isActive);
            if (!isActive)
            {
                MetaerGageActive(false);
            }
        }

        /// <summary>
        /// With isAllActive false, the wait, speak and loading views are hidden. Otherwise
        /// isMicWait picks wait with loading or speak, and the mode's button group shows only when
        /// not waiting.
        /// </summary>
        private void MicStatusChange(bool isAllActive, bool isMicWait = true)
        {
            if (!isAllActive)
            {
                m_micWait.SetActive(false);
                m_micSpeak.SetActive(false);
                m_envLoading.SetActive(false);
                return;
            }
            m_micWait.SetActive(isMicWait);
            m_micSpeak.SetActive(!isMicWait);
            m_envLoading.SetActive(isMicWait);
            if (isAutoMode)
            {
                m_envAutoObj.SetActive(!isMicWait);
            }
            else
            {
                m_envPushToTalkObj.SetActive(!isMicWait);
            }
        }

        /// <summary>
        /// Sets all five talk buttons and the shadow together; the mic-disabled overlay takes the
        /// opposite state.
        /// </summary>
        public void TalkButtonActive(bool isActive)
        {
            m_startToTalkButton.interactable = isActive;
            m_endToTalkButton.interactable = isActive;
            m_autoObjectButton.interactable = isActive;
            m_envAutoButton.interactable = isActive;
            m_envPushToTalkButton.interactable = isActive;

            m_envShadow.SetActive(isActive);

            if (isActive)
            {
                m_envMicDisable.SetActive(false);
            }
            else
            {
                m_envMicDisable.SetActive(true);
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
        /// A show while speak-now is up, or a hide while nothing is up, ends at once. Otherwise the
        /// icon status is updated, both prompt views are set to "00" and the in or out animation
        /// runs on the speak-now view.
        /// </summary>
        public IEnumerator ShowSpeakNow(bool isIn)
        {

            if (m_speakIconStatus == SpeakIconStatus.SpeakNow & isIn)
            {
                yield break;
            }
            else
            {
                if (m_speakIconStatus == SpeakIconStatus.non && !isIn)
                {
                    yield break;
                }
                if (isIn)
                {
                    m_speakIconStatus = SpeakIconStatus.SpeakNow;
                }
                else
                {
                    m_speakIconStatus = SpeakIconStatus.non;
                }
                Debug.Log("Speak Now! を" + (isIn ? "出す" : "しまう"));
                m_speakNow.View.StartAnimGoStop("00");
                m_pushToTalk.View.StartAnimGoStop("00");
                yield return SetSpeakAnimation(m_speakNow, isIn);
            }
        }

        /// <summary>
        /// In: plays go_in to st_in on every child, waits for all of them, then loops logo to loen.
        /// Out: plays go_out to st_out, waits, then sets both prompt views to non.
        /// </summary>
        private IEnumerator SetSpeakAnimation(UguiInfoComponent comp, bool isIn)
        {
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
        /// Same as ShowSpeakNow for the push prompt, using state "01" and the push view.
        /// </summary>
        public IEnumerator ShowPushToTalk(bool isIn)
        {
            if (m_speakIconStatus == SpeakIconStatus.PushtoTalk & isIn)
            {
                Debug.Log("case 1");
                yield break;
            }
            else
            {
                if (m_speakIconStatus == SpeakIconStatus.non && !isIn)
                {
                    Debug.Log("case 2");
                    yield break;
                }
                if (isIn)
                {
                    m_speakIconStatus = SpeakIconStatus.PushtoTalk;
                }
                else
                {
                    m_speakIconStatus = SpeakIconStatus.non;
                }
                Debug.Log("Push to Talk! を" + (isIn ? "出す" : "しまう"));
                m_speakNow.View.StartAnimGoStop("01");
                m_pushToTalk.View.StartAnimGoStop("01");
                yield return SetSpeakAnimation(m_pushToTalk, isIn);
            }
        }

        /// <summary>
        /// Validates both mode buttons but colours only the current mode's one: active colour when
        /// enabled, wait colour when disabled.
        /// </summary>
        public void MicButtonSetValid(bool value)
        {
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
        /// Push mode only: shows the start button at once with Start_in and no wait, and hides the
        /// mic views; the push state uses it after an auto stop.
        /// </summary>
        public void StartTalkButtonActive(bool isActive)
        {
            if (isAutoMode)
            {
                return;
            }

            m_startToTalkButton.gameObject.SetActive(isActive);
            m_endToTalkButton.gameObject.SetActive(!isActive);
            m_startToTalkButton.interactable = true;

            m_startToTalkAnimator.Play("Start_in");

            MicActiveChange(false);
            MicStatusChange(false, true);
        }

        /// <summary>
        /// With three parts, white or purple play "00" or "01" on every part with the skip sprite,
        /// and next plays "00", "00", "02" with the next sprite. Any other count leaves the button
        /// unchanged.
        /// </summary>
        public void SkipButtonStateChange(SkipStatus status)
        {
            if (m_skipButtonPartsList.Count == 3)
            {
                if (status != SkipStatus.next)
                {
                    m_skipButtonPartsList[0].View.StartAnimGoStop(((int)status).ToString("00"));
                    m_skipButtonPartsList[1].View.StartAnimGoStop(((int)status).ToString("00"));
                    m_skipButtonPartsList[2].View.StartAnimGoStop(((int)status).ToString("00"));

                    m_skipImage.sprite = m_skipSprite;
                }
                else
                {
                    m_skipButtonPartsList[0].View.StartAnimGoStop("00");
                    m_skipButtonPartsList[1].View.StartAnimGoStop("00");
                    m_skipButtonPartsList[2].View.StartAnimGoStop("02");
                    m_skipImage.sprite = m_nextSprite;
                    Debug.Log("Nextに変えます。");
                }
            }
        }

        public Text GetSpeekerText()
        {
            return m_envCharacterName;
        }

        public Text GetUpperTalkTextEn()
        {
            return m_envCharTalkText;
        }

        public Text GetEmotionText()
        {
            return m_emotionText;
        }

        /// <summary>
        /// Before handing out the user's text, makes the user bubble visible and hides the waveform
        /// bar; EnableSpeakBar shows the bar again.
        /// </summary>
        public Text GetUnderTalkText()
        {
            if (!m_envPlayerSpeak.activeInHierarchy)
            {
                m_envPlayerSpeakBar.SetActive(false);
                m_envPlayerSpeak.SetActive(true);
            }
            return m_envPlayerTalkText;
        }

        public void EnableSpeakBar()
        {
            m_envPlayerSpeakBar.SetActive(true);
        }

        /// <summary>
        /// Clears both the scenario texts and the conversation texts; SpeekUpperTextClear leaves
        /// the user's lines in place.
        /// </summary>
        public void SpeekTextClear()
        {
            m_speekerName.text = "";
            m_upperTalkTextEn.text = "";
            m_underTalkText.text = "";
            m_emotionText.text = "";
            m_envCharTalkText.text = "";
            m_envPlayerTalkText.text = "";
            m_envCharacterName.text = "";
        }

        public void SpeekUpperTextClear()
        {
            m_speekerName.text = "";
            m_upperTalkTextEn.text = "";
            m_emotionText.text = "";
            m_envCharTalkText.text = "";
            m_envCharacterName.text = "";
        }

        /// <summary>
        /// Runs each frame while the recogniser is in Start or Recognition. Volume is capped at
        /// 1200 and split into equal steps; segments up to the step index minus one light. With 6
        /// segments the step is 200, so volume 450 gives 450/200 = 2, minus 1 = 1, lighting
        /// segments 0 and 1 and scaling the listening indicator to 0.375. All segments go off when
        /// it ends.
        /// </summary>
        public IEnumerator MetaerGage()
        {
            while (JuliusManager.GetStatus() == JuliusManager.Status.Start ||
                JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                var juliusVolume = JuliusManager.Instance.GetVolume();

                int MaxJuliusVolume = 1200;
                int gageInterval = MaxJuliusVolume / m_meterGageList.Count();

                float baseJuliusVolume = Math.Min(juliusVolume, MaxJuliusVolume);
                int gaveVolume = (int)(baseJuliusVolume / gageInterval) - 1;

                float howMuch = baseJuliusVolume / MaxJuliusVolume;
                if(m_micStatus == MicStatus.listening)
                {
                    m_envMicVolume.SetActive(true);
                    m_envMicVolume.gameObject.transform.localScale = new Vector3(howMuch, howMuch);
                }
                else
                {
                    m_envMicVolume.SetActive(false);
                    m_envMicVolume.gameObject.transform.localScale = new Vector3(0, 0);
                }

                for (int i = 0; i < m_meterGageList.Count(); i++)
                {
                    if (i <= gaveVolume)
                    {
                        if (!m_meterGageList[i].activeSelf)
                        {
                            m_meterGageList[i].SetActive(true);
                        }
                    }
                    else
                    {
                        if (m_meterGageList[i].activeSelf)
                        {
                            m_meterGageList[i].SetActive(false);
                        }
                    }
                }

                yield return null;
            }

            foreach (var item in m_meterGageList)
            {
                if (item.activeSelf)
                {
                    item.SetActive(false);
                }
            }
        }

        #region  ステータス操作系
        public Status GetScenarioStatus()
        {
            return m_scenarioStatus;
        }

        /// <summary>
        /// The previous status is kept in m_bkStatus; setting the current status again is ignored,
        /// so a repeat does not overwrite it.
        /// </summary>
        public void SetStatus(Status st)
        {
            if (m_scenarioStatus == st)
            {
                return;
            }
            m_bkStatus = m_scenarioStatus;
            m_scenarioStatus = st;
        }

        /// <summary>
        /// 変更する前のステータスに戻す
        /// MenuButton_OnClickの時に使用
        /// </summary>
        public void SetStatus()
        {
            m_scenarioStatus = m_bkStatus;
        }
        #endregion

        #region メニューアイコン

        /// <summary>
        /// The menu toggle only resumes the main controller; the side menu animation itself runs
        /// through MenuButton from the mode slider.
        /// </summary>
        public void MenuButton_OnClick()
        {
            m_aiController.Resume();
        }

        /// <summary>
        /// Menuのアニメーション操作
        /// </summary>
        /// <param name="isOpen"></param>
        /// <returns></returns>
        private IEnumerator MenuButton(bool isOpen)
        {
            // Opening hides the question icons, adds the black filter unless
            // PlayData.Instance.IsSolvitraFlag is set, sets the menu views to st_wait and pauses
            // unless a mode change is running. Closing plays go_out, resumes and removes the
            // filter. isMenuOpen changes only after 0.2 seconds, with m_isClick held meanwhile.
            m_isClick = true;

            var abs = m_sideMenu.View as AbsoluteLayout;
            if (isOpen)
            {

                foreach (var questIco in m_questionIcoSayagainList)
                {
                    questIco.View.enabled = false;
                }
                if (!PlayData.Instance.IsSolvitraFlag)
                {
                    CreateFilter(() => CloseMenu());
                }
                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("st_wait", "st_stop");
                }
                if (!isChangeMode)
                {
                    yield return m_aiController.Pause();
                }
            }
            else
            {

                for (int i = 0; i < abs.viewCount; i++)
                {
                    abs[i].StartAnimGoStop("go_out", "st_out");
                }
                m_aiController.Resume();
                RemoveFilter();
            }
            yield return new WaitForSeconds(0.2f);

            isMenuOpen = isOpen;
            m_isClick = false;
        }


        /// <summary>
        /// Menuのアニメーション操作
        /// </summary>
        /// <param name="isOpen"></param>
        /// <returns></returns>
        private IEnumerator MenuButtonLog(bool isOpen)
        {
            // Pause and resume around log, repeat and retire. Opening waits 0.5 seconds and pauses
            // unless a mode change is running. Closing waits for Initialize, for the send flag to
            // drop and 1 second, restores the previous status, waits for voice and popups and 1
            // second more, then resumes unless it is the character's turn.
            if (isOpen)
            {
                yield return new WaitForSeconds(0.5f);

                // Modeを変更して発話機会を押した時にポーズする処理をキャンセルする
                Debug.Log("falseならJuliusを停止 : " + isChangeMode);

                if (!isChangeMode)
                {
                    yield return m_aiController.Pause(false);
                }
            }
            else
            {
                Debug.Log("メニューを閉じたときのjuliusStatus : " + JuliusManager.GetStatus());
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
                Debug.Log("JuliusStatus待機後のマイクステータス : " + m_micStatus);
                Debug.Log("現在のシナリオコマンド : " + m_aiController.GetScenarioCommand());
                while (m_aiController.GetSendEndFlag())
                {
                    yield return null;
                }
                yield return new WaitForSeconds(1.0f);

                Debug.Log("シナリオステータス更新 : " + m_scenarioStatus + " before : " + m_bkStatus);
                SetStatus();

                // 発声待ち
                yield return WaitVoiceEnd();
                
                // ポップアップがなくなるまで待つ
                while (PopupManager.IsExistPopUp())
                {
                    yield return null;
                }

                yield return new WaitForSeconds(1.0f);
                if (!m_aiController.GetCharTurnFlag())
                {
                    m_aiController.Resume();
                }
            }
            yield return new WaitForSeconds(0.2f);

            if (isAutoMode)
            {
                // DateTime.MinValue means SpeechReady has not been recorded yet, so in auto mode
                // isMenuOpen is updated only after the recogniser is ready.
                while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.SpeechReady) == DateTime.MinValue)
                {
                    yield return null;
                }
            }

            isMenuOpen = isOpen;
        }

        private void CreateFilter(UnityAction action)
        {
            // Created only if none exists: a full-screen translucent black Image with a Button
            // that runs action when tapped. It moves under this object at the side menu's sibling
            // index, which pushes the menu after it, so it sits behind the menu.
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_blackFilter.name = "blackFilter";
                m_blackFilter.AddComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.25f);

                RectTransform blackFilterRectTransform = m_blackFilter.GetComponent<RectTransform>();
                blackFilterRectTransform.anchorMin = Vector2.zero;
                blackFilterRectTransform.anchorMax = Vector2.one;
                blackFilterRectTransform.offsetMin = Vector2.zero;
                blackFilterRectTransform.offsetMax = Vector2.zero;

                m_blackFilter.AddComponent<Button>().onClick.AddListener(action);
                m_blackFilter.transform.SetParent(this.transform, false);
                m_blackFilter.transform.SetSiblingIndex(m_sideMenu.transform.GetSiblingIndex());
            }
        }

        /// <summary>
        /// Tapping the filter closes the menu, sets the status back to Speak, resets the toggle,
        /// flips isMenuOpen and removes the filter.
        /// </summary>
        private void CloseMenu()
        {
            var abs = m_sideMenu.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop("go_out", "st_out");
            }
            SetStatus(Status.Speak);
            m_toggleMenuButton.Toggle.isOn = true;
            isMenuOpen = !isMenuOpen;
            RemoveFilter();
        }

        public bool getMenuOpen()
        {
            return isMenuOpen;
        }

        private void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }




        #region ログ関連
        public void LogButton_OnClick()
        {
            // m_isClick serialises the log and retire actions. LogDialog and CloseRetire clear it.
            // If a popup is already present, the log path clears it at once.
            if (!m_isClick)
            {
                m_isClick = true;

                if (!m_aiController.IsPopupExist())
                {
                    // The pause and the log run side by side; LogDialog runs the closing
                    // MenuButtonLog once the log ends and then frees m_isClick.
                    StartCoroutine(MenuButtonLog(true));

                    StartCoroutine(LogDialog());

                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        private IEnumerator LogDialog()
        {
            yield return StartCoroutine(m_aiController.OpenLog());
            yield return StartCoroutine(MenuButtonLog(false));
            m_isClick = false;
        }

        private void TalkTextButton_OnClick()
        {
            // Toggles the character's speech bubble, but only while the character text is not
            // empty.
            bool isActive = !m_envCharSpeak.activeSelf;
            if (m_envCharTalkText.text != "")
            {
                m_envCharSpeak.SetActive(isActive);
            }
        }
        #endregion

        /// <summary>
        /// True while a repeat runs; WaitVoiceEnd, the slider release, retire and CloseRetire wait
        /// on or check it.
        /// </summary>
        bool isTalkRepeat = false;
        /// <summary>
        /// Runs one at a time: deactivates buttons, waits 0.5 seconds, pauses, replays the last
        /// voice text, then after popups close resumes if isMenuOpen is still set, which
        /// MenuButtonLog(true) sets when done.
        /// </summary>
        private IEnumerator TalkRepeatButton_OnClick()
        {
            //一回目を完了させてから二回目に移る
            if (isTalkRepeat)
            {
                yield break;
            }
            isTalkRepeat = true;
            m_aiController.DeActiveButton();
            yield return new WaitForSeconds(0.5f);
            yield return MenuButtonLog(true);
            yield return m_aiController.CommandRepeatVoiceText();
            isTalkRepeat = false;
            while (PopupManager.IsExistPopUp())
            {
                yield return null;
            }
            if (isMenuOpen)
            {
                yield return MenuButtonLog(false);
            }
        }


        #region IconChange

        /// <summary>
        /// Ignored while the previous press is still opening the menu.
        /// </summary>
        public void ModeChangeButton_OnDown()
        {
            if (!isMenuOpening)
            {
                StartCoroutine(modeChangeButtonDownEvent());
            }
        }
        bool m_modeChangeButtonDown = false;
        private IEnumerator modeChangeButtonDownEvent()
        {
            // A take that is being recognised is discarded so End does not score it: IsRecStop is
            // set, isJudge cleared and the wave file cleared.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                m_envMicVolume.SetActive(false);
                IsRecStop = true;
                isJudge = false;
                JuliusManager.Instance.GetResult().ClearWaveFile();
            }
            m_envRec.SetActive(false);
            isMenuOpening = true;
            // Setting this makes Update start tracking the drag through ModeChangeButton_OnHold.
            m_modeChangeButtonDown = true;
            m_envFillter.SetActive(true);
            m_envModeChangeObj.SetActive(true);
            if (isAutoMode)
            {
                Debug.Log("リアルモードアイコンが押された");
                m_envRealModeText.gameObject.SetActive(true);
                // Captured once and then used for both icons; e.g. a resting x of 40 gives a push
                // position x of 47.
                if (m_defaultIconPos == Vector3.zero)
                {
                    m_defaultIconPos = realRectTransform.anchoredPosition;
                    m_defaultIconPushPos = new Vector3(m_defaultIconPos.x + 7.0f, m_defaultIconPos.y, m_defaultIconPos.z);
                }
            }
            else
            {
                Debug.Log("通常モードアイコンが押された");
                m_envNomalModeText.gameObject.SetActive(true);
                if (m_defaultIconPos == Vector3.zero)
                {
                    m_defaultIconPos = normalRectTransform.anchoredPosition;
                    m_defaultIconPushPos = new Vector3(m_defaultIconPos.x + 7.0f, m_defaultIconPos.y, m_defaultIconPos.z);
                }
            }
            // While the character's line is still playing, the side menu is neither opened here
            // nor closed in modeChangeButtonUpEvent.
            if (m_scenarioStatus != Status.Play)
            {
                yield return MenuButton(true);
            }
            isMenuOpening = false;
        }

        /// <summary>
        /// While held, each frame moves the current mode's icon by the pointer's horizontal offset
        /// from it, hides that mode's button group and clamps anchored x between the push position
        /// and the slider end. Releasing mouse button 0 ends the drag.
        /// </summary>
        private void ModeChangeButton_OnHold()
        {
            if (m_modeChangeButtonDown)
            {
                var pos = Input.mousePosition;

                if (isAutoMode)
                {
                    if (m_envAutoObj.activeInHierarchy)
                    {
                        m_envAutoObj.SetActive(false);
                    }
                    var diffX = pos.x - m_envRealModeIcon.transform.position.x;
                    realRectTransform.anchoredPosition += new Vector2(diffX, 0);
                    // With push x 47 and end x 200, a drag out to x 250 is held at 200 and one
                    // back to x 10 is held at 47.
                    if (realRectTransform.anchoredPosition.x <= m_defaultIconPushPos.x)
                    {
                        realRectTransform.anchoredPosition = new Vector2(m_defaultIconPushPos.x, realRectTransform.anchoredPosition.y);
                    }
                    if (realRectTransform.anchoredPosition.x >= endRectTransform.anchoredPosition.x)
                    {
                        realRectTransform.anchoredPosition = new Vector2(endRectTransform.anchoredPosition.x, realRectTransform.anchoredPosition.y);
                    }
                }
                else
                {
                    if (m_envPushToTalkObj.activeInHierarchy)
                    {
                        m_envPushToTalkObj.SetActive(false);
                    }
                    var diffX = pos.x - m_envModeIcon.transform.position.x;
                    normalRectTransform.anchoredPosition += new Vector2(diffX, 0);
                    if (normalRectTransform.anchoredPosition.x <= m_defaultIconPushPos.x)
                    {
                        normalRectTransform.anchoredPosition = new Vector2(m_defaultIconPushPos.x, normalRectTransform.anchoredPosition.y);
                    }
                    if (normalRectTransform.anchoredPosition.x >= endRectTransform.anchoredPosition.x)
                    {
                        normalRectTransform.anchoredPosition = new Vector2(endRectTransform.anchoredPosition.x, normalRectTransform.anchoredPosition.y);
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    ModeChangeButton_OnUp();
                }
            }
        }

        /// <summary>
        /// A second call for the same release finds m_modeChangeButtonDown already cleared and only
        /// resets isMenuClosing and IsRecStop.
        /// </summary>
        public void ModeChangeButton_OnUp()
        {
            StartCoroutine(modeChangeButtonUpEvent());
        }


        private IEnumerator modeChangeButtonUpEvent()
        {

            // Waits for the open coroutine (modeChangeButtonDownEvent) to finish, so closing the menu never overlaps an
            // opening that is still running.
            while (isMenuOpening)
            {
                yield return null;
            }

            isMenuClosing = true;
            if (m_modeChangeButtonDown)
            {
                m_modeChangeButtonDown = false;
                m_envFillter.SetActive(false);
                m_envModeChangeObj.SetActive(false);
                isChangeMode = false;
                if (isAutoMode)
                {
                    Debug.Log("リアルモードアイコンを離した");
                    // A release within 10 units of the slider end switches mode, e.g. end x 200
                    // and icon x 193. The icon snaps back either way; otherwise the group is
                    // restored after any repeat or voice playback ends.
                    if (Math.Abs(realRectTransform.anchoredPosition.x - endRectTransform.anchoredPosition.x) <= 10.0f)
                    {
                        isChangeMode = true;
                        realRectTransform.anchoredPosition = m_defaultIconPos;
                        m_envAutoObj.SetActive(false);
                        m_envRealModeText.gameObject.SetActive(false);
                        m_envPushToTalkObj.SetActive(true);
                        m_envMicDisable.SetActive(true);
                        m_envRealModeIcon.SetActive(false);
                        m_envModeIcon.SetActive(true);
                        SolvitraAutoOffButton_OnClick();
                        Debug.Log("通常モードに切替");
                    }
                    else
                    {
                        realRectTransform.anchoredPosition = m_defaultIconPos;
                        m_envAutoObj.SetActive(true);
                        m_envAutoButton.interactable = false;
						while (isTalkRepeat)
						{
							yield return null;
						}
						while (m_aiController.voicePlaying)
						{
							yield return null;
						}
                    }
                }
                else
                {
                    Debug.Log("通常モードアイコンを離した");
                    if (Math.Abs(normalRectTransform.anchoredPosition.x - endRectTransform.anchoredPosition.x) <= 10.0f)
                    {

                        isChangeMode = true;
                        normalRectTransform.anchoredPosition = m_defaultIconPos;
                        m_envPushToTalkObj.SetActive(false);
                        m_envNomalModeText.gameObject.SetActive(false);
                        m_envAutoObj.SetActive(true);
                        m_envAutoButton.interactable = false;
                        m_envRealModeIcon.SetActive(true);
                        m_envModeIcon.SetActive(false);
                        SolvitraAutoOnButton_OnClick();
                        Debug.Log("リアル英会話モード切替");
                    }
                    else
                    {
                        normalRectTransform.anchoredPosition = m_defaultIconPos;
                        m_envPushToTalkObj.SetActive(true);
						while (isTalkRepeat)
						{
							yield return null;
						}
						while (m_aiController.voicePlaying)
						{
							yield return null;
						}
                    }
                }
                // Waits for MicStateChange(bool) to clear isChangeMode, then closes the menu
                // unless the status is Play, matching the opening condition.
                while (isChangeMode)
                {
                    yield return null;
                }
                if (m_scenarioStatus != Status.Play)
                {
                    yield return MenuButton(false);
                }

            }
            // IsRecStop is also cleared here in case no End consumed it while the slider was open.
            isMenuClosing = false;
            IsRecStop = false;
        }
        #endregion ModeChangeButton
        #region 自動判定ポップアップ
        private void AutoButton_OnClick()
        {
            // The popup opens only when no other popup exists.
            if (!PopupManager.IsExistPopUp())
            {
                AutoButtonOptionSetting();
                AutoProccess();
            }
        }

        public void AutoButtonOptionSetting()
        {
            // A new filter is created on every call; AutoRecognitionPopupClose destroys the one
            // referenced by m_autoButtonBlackFilter.
            m_autoButtonBlackFilter = new GameObject();
            m_autoButtonBlackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            m_autoButtonBlackFilter.name = "PopupBlackFilter";
            //画像のアルファ値を設定して見えるようにする
            m_autoButtonBlackFilter.AddComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.3f);

            RectTransform blackFilterRectTransform = m_autoButtonBlackFilter.GetComponent<RectTransform>();
            blackFilterRectTransform.anchorMin = new Vector2(0, 0);
            blackFilterRectTransform.anchorMax = new Vector2(1, 1);
            blackFilterRectTransform.offsetMin = new Vector2(0, 0);
            blackFilterRectTransform.offsetMax = new Vector2(0, 0);

            //ベースキャンバスの子の一番下にする
            m_autoButtonBlackFilter.transform.SetAsLastSibling();

            m_autoPopupAnimator.transform.SetAsLastSibling();
        }

        private void AutoProccess()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_autoPopupAnimator.gameObject.SetActive(true);
        }

        /// <summary>
        /// Turns auto on only if it is off, writing PlayData first and then running
        /// MicStateChange(true); the server setting is sent only when the value differs from the
        /// Start snapshot. The popup closes either way.
        /// </summary>
        private void AutoPopupOnButton_OnClick()
        {
            if (!PopupManager.IsExistPopUp())
            {
                if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;
                    StartCoroutine(MicStateChange(true));
                    if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        StartCoroutine(isSettingApiData.SettingVoice((PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true) ? 1 : 0));
                    }
                }
                StartCoroutine(AutoRecognitionPopupClose());
            }
        }

        /// <summary>
        /// Slider version of the popup handler, without the popup check and without closing a
        /// popup.
        /// </summary>
        private void SolvitraAutoOnButton_OnClick()
        {
            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;
                StartCoroutine(MicStateChange(true));
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice((PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true) ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// Mirror of the on handler: turns auto off only if on, sends 0 when the value differs from
        /// the snapshot, and closes the popup either way.
        /// </summary>
        private void AutoPopupOffButton_OnClick()
        {
            if (!PopupManager.IsExistPopUp())
            {
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                {
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;
                    StartCoroutine(MicStateChange(false));
                    if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                    {
                        StartCoroutine(isSettingApiData.SettingVoice((PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true) ? 1 : 0));
                    }
                }
                StartCoroutine(AutoRecognitionPopupClose());
            }
        }
        /// <summary>
        /// Slider version of the off handler, without the popup check or close.
        /// </summary>
        private void SolvitraAutoOffButton_OnClick()
        {
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;
                StartCoroutine(MicStateChange(false));
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice((PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true) ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// Applies the saved mode to the recogniser and the UI through MicStateChange(bool),
        /// whichever way it is set.
        /// </summary>
        public void initializedJulius()
        {
            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                StartCoroutine(MicStateChange(false));
            }
            else
            {
                StartCoroutine(MicStateChange(true));
            }
        }
        /// <summary>
        /// Plays the reversed appear animation to its end, then hides the popup and destroys the
        /// filter.
        /// </summary>
        private IEnumerator AutoRecognitionPopupClose()
        {
            m_autoPopupAnimator.Play("Popup_appear_animation_reverse");
            yield return null;
            yield return new WaitWhile(() => m_autoPopupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            m_autoPopupAnimator.gameObject.SetActive(false);
            Destroy(m_autoButtonBlackFilter);
        }
        #endregion AutoButtonSetting
        #region リタイアの選択処理

        /// <summary>
        /// Shares m_isClick with the log button. A running recognition is discarded as in the
        /// slider press, the conversation pauses unless a repeat or voice is playing, buttons are
        /// disabled and an end confirmation opens. OK runs the end command; cancel clears IsRecStop
        /// and runs CloseRetire, which frees m_isClick.
        /// </summary>
        public void RetireButton_OnClick()
        {
            if (!m_isClick)
            {
                m_isClick = true;

                if (!m_aiController.IsPopupExist())
                {
                    if(JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
                    {
                        m_envMicVolume.SetActive(false);
                        IsRecStop = true;
                        isJudge = false;
                        JuliusManager.Instance.GetResult().ClearWaveFile();
                    }
                    m_envRec.SetActive(false);
                    if (!isTalkRepeat)
                    {
                        if (!m_aiController.voicePlaying)
                        {
                            StartCoroutine(MenuButtonLog(true));
                        }
                        
                    }
                    var mes = "リタイアしますか？";
                    if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
                    {
                        mes += "\n※バッテリーは消費されます。";
                    }
                    SolvitraSetButtonInteractable(false);
                    TalkButtonActive(false);
                    PopupManager.GetSolvitra_AIConversationOkCancelSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair("終了しますか?", "", "会話を中断し、結果画面に移ります。", () =>
                     {
                         StartCoroutine(m_aiController.CommandEnd());
                     }, () =>
                     {
                        IsRecStop = false;
                         StartCoroutine(CloseRetire());
                     }, null, null);
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// Releases the popup, and one more when the menu is closed and a popup still exists.
        /// Resume and button re-enabling happen only with no repeat, no voice and not the
        /// character's turn; m_isClick is cleared in every case.
        /// </summary>
        private IEnumerator CloseRetire()
        {
            Debug.Log("IsMenuOpen : " + isMenuOpen);
            if (!isMenuOpen && PopupManager.IsExistPopUp())
            {
                PopupManager.ReleasePopup();
            }
            PopupManager.ReleasePopup();
            if (!isTalkRepeat)
            {
                if (!m_aiController.voicePlaying)
                {
                    if (!m_aiController.GetCharTurnFlag())
                    {
                        yield return MenuButtonLog(false);

                        SolvitraSetButtonInteractable(true);
                        TalkButtonActive(true);
                    }
                }
            }

            m_isClick = false;
        }
        #endregion
        #endregion

        #region ButtonSet

        public void SetCharacterName()
        {
            m_envCharacterNamePanel.SetActive(true);
        }
        #endregion ButtonSet

        #region AI関数

        /// <summary>
        /// Clears the result's wave file, takes the first second-pass result upper-cased and
        /// trimmed for the log, then waits until RecEnd is recorded before setting IsAnswer;
        /// StatusSpeakProccess clears IsAnswer when the next recognition begins.
        /// </summary>
        public IEnumerator JuliusCheck(Action<bool, string> resultCallback = null)
        {
            string userVoice = "";

            JuliusResult juliusResult = JuliusManager.Instance.GetResult();

            {
                juliusResult.ClearWaveFile();

                if (juliusResult.isPass2.Count() > 0)
                {
                    userVoice = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
                }
                Debug.LogFormat("JuliusCheck:ユーザー発話結果=" + userVoice);
            }

            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }
            _isAnswer = true;

        }
        /// <summary>
        /// Waits first for a repeat to end and then for voice playback to stop; used before
        /// applying a mode and before resuming after the log.
        /// </summary>
        private IEnumerator WaitVoiceEnd()
        {

            Debug.Log("音声再生終了待ち " + isTalkRepeat + " : " + m_aiController.voicePlaying);
            while (isTalkRepeat)
            {
                yield return null;
            }
            while (m_aiController.voicePlaying)
            {
                yield return null;
            }
            Debug.Log("音声再生終了");
        }

        /// <summary>
        /// Waits while the main controller's scenario command is send or char.
        /// </summary>
        private IEnumerator WaitCharacterSeak()
        {
            Debug.Log("キャラクターの返答待機");
            while(m_aiController.GetScenarioCommand().Equals("send") ||
                m_aiController.GetScenarioCommand().Equals("char"))
            {
                yield return null;
            }
            Debug.Log("キャラクターの返答待機終了");
        }

        #endregion AI関数

    }

}
