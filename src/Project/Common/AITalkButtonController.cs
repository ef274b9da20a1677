/*
 * Drives the speech controls of the conversation screen: the manual start and end talk buttons,
 * the auto-listening indicator, the mic-mode switch, the menu, log, retire and skip buttons, and
 * the volume meter. Scenario state is set from outside through SetStatus and picked up by Update,
 * which applies a mic state through ChangeMicStatus on each change. ChangeMicStatus is the central
 * switch: it sets the controls' clips, enables or disables them, and shows the icons, naming clips
 * by enum values written as two digits. Speech capture belongs to JuliusManager and
 * AITalkMainController: a press calls setRecordingStatus, and a release runs ReleaseSpeakButton,
 * which stops the engine, waits for its recording-end stamp and then swaps the buttons back. The
 * shared m_isClick flag lets only one of the menu, log and retire actions run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// AI会話ボタン
/// </summary>
namespace Project.Common
{
    public class AITalkButtonController : PrefabObjectBase
    {
        #region SerializeField
        [SerializeField] TextAsset m_objfile;
        [SerializeField] UguiInfoComponent m_upperSpeak;
        [SerializeField] UguiInfoComponent m_underSpeak;
        [SerializeField] UguiInfoComponent m_footerButtons;
        [SerializeField] UguiInfoComponent m_sideMenu;
        [SerializeField] UguiInfoComponent m_emmyWindow;
        [SerializeField] UguiInfoComponent m_emmyFace;
        [SerializeField] UguiInfoComponent m_emmySign;
        [SerializeField] UguiInfoComponent m_emmyFrame;
        [SerializeField] Text m_emmyText;
        [SerializeField] Text m_speekerName;
        [SerializeField] Text m_upperTalkTextEn;
        [SerializeField] Text m_underTalkText;
        [SerializeField] Text m_emotionText;

        [SerializeField] Button m_skipButton;
        /// <summary>
        /// SkipButtonStateChange acts only when this list holds exactly three parts, and in the
        /// next state it gives the third part a different clip from the first two.
        /// </summary>
        [SerializeField] List<UguiInfoComponent> m_skipButtonPartsList;

        [SerializeField] UguiInfoComponent m_micOnButton;
        [SerializeField] UguiInfoComponent m_micOffButton;
        [SerializeField] UguiInfoComponent m_micChangeEffect;

        [SerializeField] UguiInfoComponent m_speakNow;
        [SerializeField] UguiInfoComponent m_pushToTalk;

        [SerializeField] UguiInfoComponent m_autoButton;
        [SerializeField] UguiInfoComponent m_autoButtonColor;
        [SerializeField] UguiInfoComponent m_autoButtonFrame;
        [SerializeField] UguiInfoComponent m_autoButtonEffect;
        [SerializeField] UguiInfoComponent m_autoButtonText;
        [SerializeField] UguiInfoComponent m_autoButtonMark;

        [SerializeField] UguiInfoComponent m_pushButton;
        [SerializeField] Button m_startToTalkButton;
        [SerializeField] Button m_endToTalkButton;
        [SerializeField] Button m_autoObjectButton;
        [SerializeField] Animator m_startToTalkAnimator;
        [SerializeField] Animator m_endToTalkAnimator;
        [SerializeField] Animator m_autoObjectAnimator;

        [SerializeField] GameObject m_micWait;
        [SerializeField] GameObject m_micSpeak;
        [SerializeField] Animator m_micSpeakAnimator;

        [SerializeField] GameObject m_mic;
        [SerializeField] GameObject m_meterGage;
        /// <summary>
        /// Segments of the volume meter, in ascending order. MetaerGage lights a leading run of
        /// this list, and the list's count sets the volume step (1200 divided by the count).
        /// </summary>
        [SerializeField] List<GameObject> m_meterGageList;

        [SerializeField] UguiInfoComponent m_pushButtonColor;
        [SerializeField] UguiInfoComponent m_pushButtonFrame;
        [SerializeField] UguiInfoComponent m_pushButtonEffect;
        [SerializeField] UguiInfoComponent m_pushButtonText;
        [SerializeField] UguiInfoComponent m_pushButtonMark;

        [SerializeField] UguiInfoComponent m_menuButton;
        [SerializeField] UguiInfoComponent m_logButton;
        [SerializeField] UguiInfoComponent m_retireButton;
        [SerializeField] UguiInfoComponent m_helpButton;

        [SerializeField] Button m_autoRecognitionButton;
        [SerializeField] GameObject m_autoButtonparent;

        [SerializeField] Animator m_autoPopupAnimator;
        [SerializeField] Button m_autoPopupOnButton;
        [SerializeField] Button m_autoPopupOffButton;

        [SerializeField] UguiInfoComponent m_buttonSingleSampleVoice;
        [SerializeField] List<UguiInfoComponent> m_buttonDoubleSampleVoice;
        [SerializeField] List<UguiInfoComponent> m_buttonTripleSampleVoice;

        [SerializeField] UguiInfoComponent m_eval;
        [SerializeField] GameObject m_evalPERFECT;
        [SerializeField] Image m_evalOncemoreImage;
        [SerializeField] Animator m_evalOncemoreAnimator;
        [SerializeField] List<Sprite> m_evalSpriteList;

        [SerializeField] Animator m_miniCharaEvalAnimator;
        [SerializeField] List<Image> m_miniCharaRankImageList;
        [SerializeField] List<Sprite> m_miniCharaRankSpriteList;
        [SerializeField] List<Image> m_miniCharaExpressionImageList;
        [SerializeField] List<Sprite> m_miniCharaExpressionPronunciationSpriteList;
        [SerializeField] List<Sprite> m_miniCharaExpressionFluencySpriteList;
        [SerializeField] List<Sprite> m_miniCharaExpressionImpressionSpriteList;
        [SerializeField] List<Image> m_miniCharaCircleImageList;
        [SerializeField] List<Sprite> m_miniCharaCircleSpriteList;

        [SerializeField] UguiInfoComponent m_buttonSet;
        [SerializeField] UguiInfoComponent m_recordingButton;
        [SerializeField] UguiInfoComponent m_modelPlayButton;
        [SerializeField] UguiInfoComponent m_recordPlayButton;
        [SerializeField] List<UguiInfoComponent> m_questionIcoSayagainList;

        #endregion
        #region privateField
        /// <summary>
        /// マイク状態
        /// </summary>
        private MicStatus m_micStatus = MicStatus.non;
        /// <summary>
        /// オートモードかどうか
        /// </summary>
        private bool isAutoMode = true;

        /// <summary>
        /// 状態
        /// </summary>
        public bool isRecording = true;

        /// <summary>
        /// Assigned only in OptionSetting. Start and SetButtonInteractable use it without a check,
        /// so OptionSetting has to run before either of them.
        /// </summary>
        private LayoutUGUIToggle m_toggleMenuButton;

        /// <summary>
        /// Invoked by the animated toggle MicStateChange() with the new mode (true means auto),
        /// after the button animation and before listening is restarted. MicStateChange(bool) does
        /// not invoke it.
        /// </summary>
        public Action<bool> Callback_MicModeChange;
        /// <summary>
        /// Replaced in Start by the controller component of the message layout prefab loaded there.
        /// </summary>
        QuestMessageController m_questMessageCtr = new QuestMessageController();
        /// <summary>
        /// Exposes m_isClick. Setting it to true from outside blocks the menu, log and retire
        /// handlers until it is cleared.
        /// </summary>
        public bool IsClick
        {
            get { return m_isClick; }
            set { m_isClick = value; }
        }
        /// <summary>
        /// Both button-swap coroutines wait on this before playing the end button's out animation,
        /// so the end button stays on screen while it is false.
        /// </summary>
        public bool IsJuliusRestart = true;
        /// <summary>
        /// Cleared on entering push. If it is true when a swap back to the start button finishes,
        /// the talk buttons are made non-interactable and it is cleared again.
        /// </summary>
        public bool IsCorrect = false;

        public bool isLostFocus { private set; get; }

        /// <summary>
        /// One-level backup for SetStatus(). It holds the status that the latest effective
        /// SetStatus(st) replaced.
        /// </summary>
        private Status m_bkStatus;
        private ScenarioManager m_scenarioManager;
        /// <summary>
        /// True from the first release handled by SpeakButton_OnPointerUp until ReleaseSpeakButton
        /// finishes. The justawait state also clears it, and that makes a ReleaseSpeakButton still
        /// in its first frame exit early.
        /// </summary>
        private bool isPush;
        /// <summary>
        /// Flipped by RecordPlayButton_OnClick and cleared when PlayRecordingVoice finishes.
        /// </summary>
        private bool isPlayVoice;
        private bool isShowEmmy;
        private bool isQuestMessage;
        /// <summary>
        /// Makes a second mic-mode tap do nothing while MicStateChange() is still animating.
        /// MicStateChange() clears it at its end.
        /// </summary>
        private bool IsMicOnOffChange;
        public bool isRestartJulius;
        public bool IsEvaluating;
        public bool isPause;
        /// <summary>
        /// Update compares m_scenarioStatus with m_beforeStatus every frame. A difference sets this
        /// flag, so each status's entry action runs once.
        /// </summary>
        protected bool isStatusChange;
        protected Status m_scenarioStatus;
        protected Status m_beforeStatus;
        /// <summary>
        /// Set on the first Recognition frame of StatusSpeakProccess and cleared when End is seen.
        /// getJudgeFlag reports it.
        /// </summary>
        private bool isJudge;
        /// <summary>
        /// Position of the volume effect, from 0 to about 1, advanced by StatusSpeakProccess while
        /// the engine reports volume above zero.
        /// </summary>
        protected float m_volumeCnt;
        private bool testFlag = true;
        /// <summary>
        /// ReleaseSpeakButton sets this and then waits for a button-swap coroutine to clear it.
        /// Only a swap that runs to its last step clears it.
        /// </summary>
        private bool endTalkWaitFlag = true;
        #endregion
        #region publicsetup
        //◆ 呼び出し元
        // ExecOptionSetting
        //◆ 概要
        // 画像表示オプション設定
        //◆ 引数(左から順に)
        //    コールバック
        // 無し
        //◆ 戻り値
        // 無し
        //◆ 依存クラス
        // 無し
        //◆ 備考
        // 無し
        public override void OptionSetting()
        {
            // The menu toggle starts on, and both prompt views start on their hidden clip "non",
            // so ShowSpeakNow and ShowPushToTalk can animate them in later.
            this.m_toggleMenuButton = this.m_menuButton.GetComponent<LayoutUGUIToggle>();
            this.m_toggleMenuButton.Toggle.isOn = true;
            this.m_speakNow.View.StartAnimGoStop("non");
            this.m_pushToTalk.View.StartAnimGoStop("non");
        }
        #endregion
        private void OnApplicationPause(bool pauseStatus)
        {
            // Before JuliusManager has left Non or Initialize, pause and resume are ignored. After
            // that they are only logged.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Non || JuliusManager.GetStatus() == JuliusManager.Status.Initialize)
            {
                return;
            }
            if (pauseStatus)
            {
                Debug.Log("バックグラウンドへ遷移");
            }
            else
            {
                Debug.Log("バックグラウンドから復帰");
            }
        }

        /// <summary>
        /// Runs after every Update, so the auto-button group follows the retire button's current x
        /// each frame. Its y and z are kept.
        /// </summary>
        private void LateUpdate()
        {
            Vector3 position = this.m_autoButtonparent.transform.position;
            position.x = this.m_retireButton.transform.position.x;
            this.m_autoButtonparent.transform.position = position;
        }

        /// <summary>
        /// Changes made through SetStatus take effect here on the next frame. A status that changes
        /// and changes back between two frames is never seen. Each case runs its entry action once,
        /// guarded by isStatusChange. Speak also polls the engine every frame. Ready has no case.
        /// </summary>
        public void Update()
        {
            if (m_beforeStatus != m_scenarioStatus)
            {
                Debug.LogWarning("● " + m_beforeStatus.ToString() + " -> " + m_scenarioStatus.ToString());
                isStatusChange = true;
                m_beforeStatus = m_scenarioStatus;
            }

            switch (m_scenarioStatus)
            {
                case Status.Speak:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        // Entering Speak puts the mic into the waiting state for the current mode:
                        // auto or push.
                        SetDefaultMicStatus();
                    }
                    StatusSpeakProccess();
                    break;
                case Status.Play:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        ChangeMicStatus(MicStatus.justawait);
                    }
                    break;
                case Status.Recording:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                    }
                    break;
                case Status.Stop:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        ChangeMicStatus(MicStatus.justawait);
                    }
                    // While the screen is stopped, a recognition session that reaches End is
                    // exited here instead of being judged.
                    if (JuliusManager.GetStatus() == JuliusManager.Status.End)
                    {
                        JuliusManager.Instance.Exit();
                    }
                    break;
                case Status.End:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        SetButtonInteractable(false);
                    }
                    break;
            }
        }


        public bool getJudgeFlag()
        {
            return isJudge;
        }
        /// <summary>
        /// Called every frame while in Speak. The first Recognition frame switches to listening.
        /// After that, while volume is above zero, m_volumeCnt rises by 0.1 each frame and drops
        /// back to 0 once it passes 1, so ChangeMicVolume shows frames 0, 10, 20 and so on up to
        /// about 100, then 0 again. On End, a session that was heard (isJudge) moves to judging. A
        /// session that never reached Recognition is just exited.
        /// </summary>
        protected virtual void StatusSpeakProccess()
        {
            switch (JuliusManager.GetStatus())
            {
                case JuliusManager.Status.Recognition:
                    if (!isJudge)
                    {
                        isJudge = true;
                        ChangeMicStatus(MicStatus.listening);
                    }
                    if (JuliusManager.Instance.GetVolume() > 0)
                    {
                        if (m_volumeCnt > 1)
                        {
                            m_volumeCnt = 0;
                        }
                        ChangeMicVolume(m_volumeCnt);
                        m_volumeCnt += 0.1f;
                    }
                    break;
                case JuliusManager.Status.End:
                    if (isJudge)
                    {
                        isJudge = false;
                        ChangeMicStatus(MicStatus.judging);

                        if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                        {
                            ChangeMicStatus(MicStatus.judging);
                        }
                    }
                    else
                    {
                        JuliusManager.Instance.Exit();
                    }
                    break;
            }
        }
        #region 初期化処理関連
        /// <summary>
        /// Component added in Start. The auto popup handlers pass the new recognition preference to
        /// its SettingVoice coroutine as 1 or 0.
        /// </summary>
        private Project.Home.SettingApiData isSettingApiData = null;
        [SerializeField] private RecordingEvent _recordingEvent = null;

        /// <summary>
        /// Found on the root object in Start. Recording, pausing, the log, stopping and starting
        /// the engine, and quitting all go through it.
        /// </summary>
        private AITalkMainController m_aiController;

        private void Start()
        {
            isSettingApiData = gameObject.AddComponent<Project.Home.SettingApiData>();

            _recordingEvent = GetComponent<RecordingEvent>();

            m_aiController = transform.root.GetComponent<AITalkMainController>();

            //テキストの色を変更
            this.GetComponentsInChildren<Text>(true).ToList().ForEach(element =>
            {
                // Every child Text whose name contains "jpn", active or not, is recoloured through
                // its UguiInfoComponent view to one fixed opaque colour. Each such Text must carry
                // that component, because the lookup result is used directly.
                if (element.name.Contains("jpn"))
                {
                    element.GetComponent<UguiInfoComponent>().View.Col = new Color(0.27058825f, 0.21960784f, 0.21568628f, 1);
                }

            });
            m_questionIcoSayagainList.ForEach(element =>
            {
                element.View.enabled = false;
            });
            // Snapshot of the recognition preference when the screen starts. The auto popup
            // handlers call SettingVoice only when the new value differs from this snapshot.
            PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            // スキップボタンのセットアップ
            this.m_skipButton.onClick.AddListener(SkipButton_OnClick);

            // マイクのセットアップ
            this.m_micOnButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(MicOnOffButton_OnClick);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(MicOnOffButton_OnClick);

            this.m_toggleMenuButton.onClick.AddListener(() => { MenuButton_OnClick(); });

            this.m_logButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { LogButton_OnClick(); });

            //◆自動切替の切替ボタン
            this.m_autoRecognitionButton.onClick.AddListener(() => { AutoButton_OnClick(); });
            //◆切り替えボタンの押下設定         
            this.m_autoPopupOnButton.onClick.AddListener(() =>
            {
                AutoPopupOnButton_OnClick();
            });
            this.m_autoPopupOffButton.onClick.AddListener(() =>
            {
                AutoPopupOffButton_OnClick();
            });

            this.m_retireButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RetireButton_OnClick(); });


            // ボタンセットインスタンス作成
            this.m_recordingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { RecordingButton_OnClick(); });
            this.m_modelPlayButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { ModelPlayButton_OnClick(); });



            // Loads the message layout under m_emmyWindow's parent and takes its controller,
            // replacing the instance from the field initializer.
            var prefab = ResourceAccessor.GetPrefab("oth_message_layout_root", this.m_emmyWindow.transform.parent);
            this.m_questMessageCtr = prefab.GetComponent<QuestMessageController>();


            // 発話ボタン
            EventTrigger eve = this.m_pushButton.gameObject.AddComponent<EventTrigger>();

            //▼タッチ
            EventTrigger.Entry Pointerdown = new EventTrigger.Entry();
            Pointerdown.eventID = EventTriggerType.PointerDown;
            Pointerdown.callback.AddListener((BaseEventData x) =>
            {
                SpeakButton_OnPointerDown();
            });
            eve.triggers.Add(Pointerdown);
            //▼リリース
            EventTrigger.Entry Pointerup = new EventTrigger.Entry();
            Pointerup.eventID = EventTriggerType.PointerUp;
            Pointerup.callback.AddListener((BaseEventData x) =>
            {
                SpeakButton_OnPointerUp();
            });
            eve.triggers.Add(Pointerup);

            // 会話開始（プッシュ）ボタン
            this.m_startToTalkButton.onClick.AddListener(SpeakButton_OnPointerDown);

            // 会話停止ボタン
            this.m_endToTalkButton.onClick.AddListener(() =>
            {
                this.SpeakButton_OnPointerUp();
            });

            // When the engine stops by itself, the release handler runs with isRelease set to
            // false. If no release is being handled yet, it only marks isAutoStop for the next
            // push state.
            JuliusManager.Instance.StopJuliusAction = () =>
            {
                this.SpeakButton_OnPointerUp(false);
            };

            // These animators keep their state when their objects are deactivated, so a button
            // hidden in the middle of a swap comes back in the same state and does not reset.
            m_startToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_endToTalkAnimator.keepAnimatorStateOnDisable = true;
            m_autoObjectAnimator.keepAnimatorStateOnDisable = true;
            m_micSpeakAnimator.keepAnimatorStateOnDisable = true;

            // Moves the auto popup up to the grandparent and to last sibling, so it draws above
            // this controller's hierarchy. AutoButtonOptionSetting repeats the last-sibling step
            // after it adds its dim overlay.
            this.m_autoPopupAnimator.transform.SetParent(this.gameObject.transform.parent.parent);
            this.m_autoPopupAnimator.transform.SetAsLastSibling();

            // 発話
            this.m_upperSpeak.View.StartAnimGoStop("st_wait", "st_stop");
            this.m_underSpeak.View.StartAnimGoStop("st_wait", "st_stop");

            // ボタン
            this.MicOnOffButton_Init();
            this.SetButtonInteractable(false);
            this.MicButtonSetValid(false);
            this.m_footerButtons.View.StartAnimGoStop("st_wait", "st_stop");

            // サイドメニュー
            this.m_sideMenu.View.StartAnimGoStop("st_wait", "st_stop");

            // スキップボタン
            SkipButtonStateChange(SkipStatus.next);

            SkipButtonPreview(false);
        }

        public void setSkipButtonEnable(bool newBool)
        {
            m_skipButton.interactable = newBool;
        }

        /// <summary>
        /// Affects only the manual start button and the auto indicator. The end button is left as
        /// it is.
        /// </summary>
        public void setMicButtonEnable(bool newBool)
        {
            m_startToTalkButton.interactable = newBool;
            m_autoObjectButton.interactable = newBool;
        }

        public void SetDefaultMicStatus()
        {
            if (this.isAutoMode)
            {
                this.ChangeMicStatus(MicStatus.auto);
            }
            else
            {
                this.ChangeMicStatus(MicStatus.push);
            }
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive returns only Images on active objects.
        /// Raycast is switched together with visibility, so a hidden skip button cannot be hit.
        /// </summary>
        public void SkipButtonPreview(bool isPreview)
        {
            var imageList = this.m_skipButton.GetComponentsInChildren<Image>();
            foreach (var image in imageList)
            {
                image.enabled = isPreview;
                image.raycastTarget = isPreview;
            }
        }

        /// <summary>
        /// Skip uses the same toggle as playback of the recorded voice.
        /// </summary>
        public void SkipButton_OnClick()
        {
            RecordPlayButton_OnClick();
        }

        public void MicOnOffButton_OnClick()
        {
            if (IsMicOnOffChange)
            {
                return;
            }
            IsMicOnOffChange = true;
            StartCoroutine(MicStateChange());

        }

        public void RecordingButton_OnClick()
        {
        }

        public void ModelPlayButton_OnClick()
        {

        }

        /// <summary>
        /// Only flips isPlayVoice and logs. A call while it is true resets it to false; any other
        /// call sets it to true.
        /// </summary>
        public void RecordPlayButton_OnClick()
        {
            if (isPlayVoice)
            {
                Debug.Log("Voice Playing");
                isPlayVoice = false;
                return;
            }

            Debug.Log("録音再生");
            isPlayVoice = true;
        }

        /// <summary>
        /// Locks the buttons, loads the recording, plays it once at the player's voice volume, and
        /// polls at each fixed step until the AudioSource is no longer playing. It then unlocks the
        /// buttons and clears isPlayVoice. With no clip, it logs and the loop ends as soon as the
        /// source reports it is not playing.
        /// </summary>
        private System.Collections.IEnumerator PlayRecordingVoice()
        {
            SetButtonInteractable(false);


            //声を出す処理
            AudioSource audioSource = GetComponent<AudioSource>();

            #region

            yield return StartLoadRecordingFile();

            var audio = GetRecordingFile();

            if (audio != null)
            {
                GetComponent<AudioSource>().volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(audio, 1.0f);
            }
            else
            {
                Debug.Log("録音した音声ファイルがない");
            }
            do
            {
                yield return (new WaitForFixedUpdate());
                //音源ファイルが再生中はループ
            } while (GetComponent<AudioSource>().isPlaying);

            SetButtonInteractable(true);
            isPlayVoice = false;

            #endregion
        }

        /// <summary>
        /// Clears the cached clip first, so after a failed request GetRecordingFile returns null
        /// rather than an earlier recording. The request is polled every frame until it is done,
        /// and the using block disposes it.
        /// </summary>
        public IEnumerator StartLoadRecordingFile()
        {
            //録音した声
            recordingAudioClip = null;

            // The path comes from the engine's current result, and AudioType.WAV makes Unity
            // decode the file as WAV.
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
        private AudioClip recordingAudioClip;
        public AudioClip GetRecordingFile()
        {
            return this.recordingAudioClip;
        }

        //◆ 押した
        public void SpeakButton_OnPointerDown()
        {
            if (SpeakButton_PushStartFlag)
            {
                return;
            }
            SpeakButton_PushStartFlag = true;
            Debug.LogWarning("◆Start Recording");
            //録音開始
            m_aiController.setRecordingStatus(true);

            ChangeMicStatus(MicStatus.speak);

            SpeakButton_PushStartFlag = false;
        }

        /// <summary>
        /// Re-entry guard for the press handler.
        /// </summary>
        bool SpeakButton_PushStartFlag = false;
        /// <summary>
        /// True while a release is being handled. It is cleared when ReleaseSpeakButton ends or
        /// exits early, or at once for an engine stop that came with no release.
        /// </summary>
        bool SpeakButton_PushEndFlag = false;

        /// <summary>
        /// Set when the engine stops before any release. The next push state puts the start button
        /// back and clears it.
        /// </summary>
        bool isAutoStop = false;
        public bool getAutoStopFlag()
        {
            return isAutoStop;
        }

        //◆ 話すのの解除
        public void SpeakButton_OnPointerUp(bool isRelease = true)
        {
            Debug.LogWarning("◆End Recording");
            // A second release while one is still being handled is ignored.
            if (SpeakButton_PushEndFlag)
            {
                return;
            }
            SpeakButton_PushEndFlag = true;

            // Stop started by the engine (isRelease false) while isPush is false.
            if (!isRelease && !isPush)
            {
                isAutoStop = true;
                SpeakButton_PushEndFlag = false;
                return;
            }

            // Only the first release starts judging. If isPush is already true, the end guard
            // stays set until that coroutine clears it.
            if (!isPush)
            {
                Debug.LogWarning("◆first push");
                isPush = true;
                StartCoroutine(ReleaseSpeakButton());
            }
        }

        /// <summary>
        /// Phoneme data for the latest release is filled in by ReleaseSpeakButton through the
        /// GetPhoneme callback.
        /// </summary>
        JuliusResult juliusResult;
        PhonemeInfo phonemeInfo;
        /// <summary>
        /// Order matters. Wait one frame, show judging, and exit if justawait cleared isPush in the
        /// meantime. Then stamp SpeechStop and stop the engine. Wait until RecEnd is stamped
        /// (MinValue means not yet), and in manual mode resume command recording. Fetch the
        /// phonemes, then start the swap back to the start button and wait for it to clear
        /// endTalkWaitFlag. Only after that are isPush, the controller's isMicOn and the end guard
        /// cleared.
        /// </summary>
        private IEnumerator ReleaseSpeakButton()
        {
            yield return null;

            // しゃべり終わった処理
            ChangeMicStatus(MicStatus.judging);

            if (!isPush)
            {
                Debug.LogWarning("◆End ReleaseSpeakButton");
                SpeakButton_PushEndFlag = false;
                yield break;
            }
            Debug.LogWarning("◆Start ReleaseSpeakButton");

            //リリースしたタイミングを取得
            Debug.Log("EventTime:SpeechStop_" + System.DateTime.Now.ToString());
            JuliusManager.Instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStop, System.DateTime.Now);

            //リリースした
            JuliusManager.Instance.Stop(false);

            //録音終了通知を受け取る必要がある　(この処理が無いと、まだ発話中（！）が残ってる状態になる。)
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == System.DateTime.MinValue)
            {
                yield return null;
            }
            //録音再開！
            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                Debug.LogWarning("◆commandrecord resume");
                m_aiController.setRecordingStatus(true);
            }

            //Pass2結果(パス1の次点の認識結果は以下のように行う)
            JuliusResult result = JuliusManager.Instance.GetResult();


            if (result.isPass2.Count > 0)
            {
                string pass2_Result0 = result.isPass2[0].GetStrResult();
                pass2_Result0 = pass2_Result0.ToUpper();
                pass2_Result0 = pass2_Result0.TrimStart();
                pass2_Result0 = pass2_Result0.TrimEnd();


            }

            //発音データの取得が終わるまで待つ
            phonemeInfo = new PhonemeInfo();
            phonemeInfo.part = 0;
            yield return result.GetPhoneme((string r) =>
            {
                phonemeInfo.phoneme = r;
            });

            //ボタン状態を変更することを通知する
            endTalkWaitFlag = true;

            Debug.LogWarning("★★手動切り替え");
            // In manual mode, ChangeTalkButton(true) swaps the end button back to the start button
            // and clears endTalkWaitFlag at its last step.
            StartCoroutine(ChangeTalkButton(true));

            while (true)
            {
                if (!endTalkWaitFlag)
                {
                    break;
                }
                yield return null;
            }
            isPush = false;
            Debug.Log("離した");

            m_aiController.isMicOn = false;
            SpeakButton_PushEndFlag = false;
        }

        public void setTestFlag(bool newBool)
        {
            testFlag = newBool;
        }

        public bool getTestFlag()
        {
            return testFlag;
        }

        /// <summary>
        /// Puts the mode controls straight into their resting look, with no switch animation, and
        /// keeps both mode buttons invalid until setup is done. Views use clip "00" for auto and
        /// "01" for manual, and only the button for the current mode gets the wait clip. The start
        /// button exists only in manual mode and the auto indicator only in auto mode. The
        /// indicator's Button component is disabled, so it is shown but does not react to clicks.
        /// </summary>
        public void MicOnOffButton_Init()
        {
            this.m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

            this.isAutoMode = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

            AbsoluteLayout abs1 = null;
            if (this.isAutoMode)
            {
                var afterAbs = this.m_micOffButton.View;
                abs1 = this.m_micOnButton.View as AbsoluteLayout;
            }
            else
            {
                var beforeAbs = this.m_micOnButton.View;
                abs1 = this.m_micOffButton.View as AbsoluteLayout;
            }
            this.m_micOnButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");
            this.m_micOffButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");

            abs1.StartAllAnimGoStop("st_wait_k01");

            this.m_pushButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");
            this.m_autoButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");

            this.m_startToTalkButton.gameObject.SetActive(!this.isAutoMode);
            this.m_autoObjectButton.gameObject.SetActive(this.isAutoMode);
            this.m_autoObjectButton.enabled = false;

            this.m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
        }

        /// <summary>
        /// Animated toggle behind the mic on and off buttons. If the mic was waiting for speech
        /// (push or auto), it first drops to justawait and waits for StopJulius to finish. It then
        /// flips and stores the mode, plays the outgoing button's off animation to its end, gives
        /// both buttons the new mode's clip, and calls Callback_MicModeChange. Listening is
        /// restarted only if the mic was waiting and the scenario is still in Speak: auto starts
        /// the engine and enters auto, and manual enters push. isMicOn ends equal to the new mode.
        /// </summary>
        private System.Collections.IEnumerator MicStateChange()
        {
            bool IsRestart = false;
            this.m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

            if (this.m_micStatus == MicStatus.push || this.m_micStatus == MicStatus.auto)
            {
                IsRestart = true;
                ChangeMicStatus(MicStatus.justawait);
                yield return this.m_aiController.StopJulius();
            }

            this.isAutoMode = !this.isAutoMode;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = this.isAutoMode;

            //エフェクトから先に開始
            this.m_micChangeEffect.View.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");

            AbsoluteLayout beforeAbs;
            AbsoluteLayout afterAbs;
            if (this.isAutoMode)
            {
                beforeAbs = this.m_micOffButton.View as AbsoluteLayout;
                afterAbs = this.m_micOnButton.View as AbsoluteLayout;
            }
            else
            {
                beforeAbs = this.m_micOnButton.View as AbsoluteLayout;
                afterAbs = this.m_micOffButton.View as AbsoluteLayout;
            }

            beforeAbs.StartAllAnimGoStop("go_bot_mic_off_k01", "st_bot_mic_off_k01");
            while (beforeAbs.IsPlayingAll())
            {
                yield return null;
            }


            this.m_micOnButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");
            this.m_micOffButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");


            afterAbs.StartAllAnimGoStop("st_wait_k01");



            if (this.Callback_MicModeChange != null)
            {
                this.Callback_MicModeChange(this.isAutoMode);
            }
            if (IsRestart && this.GetScenarioStatus() == Status.Speak)
            {
                if (this.isAutoMode)
                {
                    StartCoroutine(this.m_aiController.startJulius());
                    this.ChangeMicStatus(MicStatus.auto);
                }
                else
                {
                    this.ChangeMicStatus(MicStatus.push);
                }
            }

            this.m_pushButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");
            this.m_autoButton.View.StartAnimGoStop(!this.isAutoMode ? "01" : "00");

            this.m_aiController.isMicOn = this.isAutoMode;

            Debug.Log(m_aiController.isMicOn ? "マイクON" : "マイクOFF");

            this.m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(true);
            IsMicOnOffChange = false;
        }

        /// <summary>
        /// Sets the mode to a given value with no button animation. The auto popup and
        /// initializedJulius use it. Like the toggle, it first stops a waiting mic. It then stores
        /// the value and passes the mode to ChangeTailmargin and ChangeRejectLongAI. The mode's
        /// state is entered and then replaced by justawait, so it finishes with the mic waiting and
        /// the right talk control shown. The push step also clears isAutoStop. It neither calls
        /// Callback_MicModeChange nor changes isMicOn.
        /// </summary>
        private System.Collections.IEnumerator MicStateChange(bool value)
        {
            if (this.m_micStatus == MicStatus.push || this.m_micStatus == MicStatus.auto)
            {
                ChangeMicStatus(MicStatus.justawait);
                yield return this.m_aiController.StopJulius();
            }

            this.isAutoMode = value;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = value;

            JuliusManager.Instance.ChangeTailmargin(isAutoMode);
            JuliusManager.Instance.ChangeRejectLongAI(isAutoMode);

            if (this.isAutoMode)
            {
                this.ChangeMicStatus(MicStatus.auto);
            }
            else
            {
                this.ChangeMicStatus(MicStatus.push);
            }

            this.m_startToTalkButton.gameObject.SetActive(!this.isAutoMode);
            this.m_autoObjectButton.gameObject.SetActive(this.isAutoMode);

            ChangeMicStatus(MicStatus.justawait);

            IsMicOnOffChange = false;
        }

        /// <summary>
        /// A request for the state already held returns at once, so each branch runs only on a real
        /// change. Branches pick text, colour and mark clips from the enum number (judging is 3, so
        /// the text clip is "03"). They also set the effect frame, which buttons respond, and which
        /// mic icons show. speak and listening lock the screen buttons; auto and push unlock them.
        /// </summary>
        public void ChangeMicStatus(MicStatus status)
        {
            if (m_micStatus == status)
            {
                return;
            }
            m_micStatus = status;
            Debug.Log(m_micStatus + "にする！");

            switch (status)
            {
                case MicStatus.speak:
                    SetButtonInteractable(false);
                    ChangeMicText(status);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0f);

                    //Buttonの切り替え
                    //startbuttonの無効化
                    StartCoroutine(this.StartEndTalkButtonChange(false));

                    Debug.LogWarning("speak -----------------------------------");
                    break;
                case MicStatus.listening:
                    //◆ しゃべる

                    SetButtonInteractable(false);
                    ChangeMicText(status);
                    ChangeMicColor(MicColor.listen);
                    ChangeMicMark(MicMark.ok);
                    this.MicStatusChange(false);

                    Debug.LogWarning("listening -----------------------------------");
                    break;
                case MicStatus.justawait:
                    if (this.isAutoMode)
                    {
                        // Hides the prompt that belongs to the current mode.
                        StartCoroutine(this.ShowSpeakNow(false));
                    }
                    else
                    {
                        StartCoroutine(this.ShowPushToTalk(false));
                    }
                    // Clearing isPush here makes a ReleaseSpeakButton still in its first frame
                    // exit early.
                    if (this.isPush)
                    {
                        this.isPush = false;
                    }
                    //発話ボタンを無効にする
                    this.m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                    // SetButtonInteractable(true) also enables the mode buttons, and
                    // MicButtonSetValid(false) below turns them off again. The net result is that
                    // menu, log, retire, help and auto are on, while skip, push, talk and mode
                    // buttons are off.
                    SetButtonInteractable(true);
                    //スキップボタンを無効にする
                    this.m_skipButton.interactable = false;

                    MicButtonSetValid(false);
                    ChangeMicText(status);
                    ChangeMicColor(MicColor.wait);
                    ChangeMicMark(MicMark.non);
                    ChangeMicVolume(0f);
                    TalkButtonActive(false);
                    this.MicStatusChange(false);
                    this.MicActiveChange(false);

                    Debug.LogWarning("justawait -----------------------------------");
                    break;
                case MicStatus.judging:
                    // While paused, the judging visuals are skipped. The pause flag is reset below
                    // in either case, so one pause suppresses a single judging change.
                    if (!isPause)
                    {
                        // 判定処理中
                        SetButtonInteractable(false);
                        ChangeMicText(status);
                        ChangeMicColor(MicColor.listen);
                        ChangeMicMark(MicMark.ok);
                        ChangeMicVolume(0f);
                        TalkButtonActive(false);
                        this.MicStatusChange(true);
                        this.MicActiveChange(false);

                        Debug.LogWarning("judging -----------------------------------");
                    }
                    isPause = false;
                    break;
                case MicStatus.auto:
                    //◆ スピークノウ出して
                    StartCoroutine(this.ShowSpeakNow(true));
                    SetButtonInteractable(true);
                    ChangeMicText(status);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0f);
                    TalkButtonActive(true);
                    // Shows the speak icon, not the wait icon, together with the mic and meter.
                    this.MicStatusChange(true, false);
                    this.MicActiveChange(true);

                    Debug.LogWarning("auto -----------------------------------");
                    break;
                case MicStatus.push:


                    StartCoroutine(this.ShowPushToTalk(true));

                    // 発話ボタンを有効にする
                    this.m_pushButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);

                    SetButtonInteractable(true);
                    ChangeMicText(status);
                    ChangeMicColor(MicColor.ok);
                    ChangeMicMark(MicMark.ok);
                    ChangeMicVolume(0f);
                    IsCorrect = false;

                    //投げる前にボタンを有効にしている
                    TalkButtonActive(true);

                    // Mic icons come back only if a talk control (end button or auto indicator) is
                    // active.
                    if (this.m_endToTalkButton.gameObject.activeSelf || this.m_autoObjectButton.gameObject.activeSelf)
                    {
                        this.MicStatusChange(true, false);
                        this.MicActiveChange(true);
                    }
                    // The engine stopped before any release, so the start button returns at once
                    // without the swap animation and the mic icons are hidden.
                    if (this.isAutoStop)
                    {
                        this.StartTalkButtonActive(true);
                        this.MicStatusChange(false);
                    }
                    this.isAutoStop = false;

                    Debug.LogWarning("push -----------------------------------");
                    break;

            }
        }

        /// <summary>
        /// ボタンの有効無効
        /// </summary>
        /// <param name="value"></param>
        public void SetButtonInteractable(bool value)
        {
            // Covers the mode, menu, log, retire, help and auto-recognition buttons. The talk,
            // push and skip buttons are not affected.
            Debug.LogWarning("▲ 全ボタン変更 : " + value);
            MicButtonSetValid(value);
            // メニューボタンを無効にする
            this.m_toggleMenuButton.SetValid(value);
            this.m_logButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            // リタイアボタンを無効にする。...リプレイの時リタイアボタンはない
            this.m_retireButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            this.m_helpButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            this.m_autoRecognitionButton.interactable = value;

            //ロールプレイ会話チェックの場合
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay && PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
            {
                //ログボタン
                this.m_logButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
        }

        /// <summary>
        /// Every child view of the auto and push text layouts plays the status number as a
        /// two-digit clip name. For example, MicStatus.push (5) plays "05".
        /// </summary>
        public void ChangeMicText(MicStatus status)
        {
            var abs = this.m_autoButtonText.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            {
                var abs2 = this.m_pushButtonText.View as AbsoluteLayout;
                for (int i = 0; i < abs2.viewCount; i++)
                {
                    abs2[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }
        }

        /// <summary>
        /// Uses the same naming as the text clips. MicColor.wait (3) plays "03" on the colour and
        /// frame layouts of both the auto and push buttons.
        /// </summary>
        public void ChangeMicColor(MicColor status)
        {
            var abs = this.m_autoButtonColor.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            {
                var abs1 = this.m_autoButtonFrame.View as AbsoluteLayout;
                for (int i = 0; i < abs1.viewCount; i++)
                {
                    abs1[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }

            {
                var abs2 = this.m_pushButtonColor.View as AbsoluteLayout;
                for (int i = 0; i < abs2.viewCount; i++)
                {
                    abs2[i].StartAnimGoStop(((int)status).ToString("00"));
                }

                var abs3 = this.m_pushButtonFrame.View as AbsoluteLayout;
                for (int i = 0; i < abs3.viewCount; i++)
                {
                    abs3[i].StartAnimGoStop(((int)status).ToString("00"));
                }
            }


        }

        /// <summary>
        /// MicMark.non (2) plays "02" on the mark layouts of both buttons.
        /// </summary>
        public void ChangeMicMark(MicMark status)
        {
            var abs = this.m_autoButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < abs.viewCount; i++)
            {
                abs[i].StartAnimGoStop(((int)status).ToString("00"));
            }

            var abs1 = this.m_pushButtonMark.View as AbsoluteLayout;
            for (int i = 0; i < abs1.viewCount; i++)
            {
                abs1[i].StartAnimGoStop(((int)status).ToString("00"));
            }
        }

        /// <summary>
        /// The rate becomes frame rate*100, truncated, so 0.35 gives frame 35. The same frame is
        /// passed as start and stop, so the effect holds still on it. The state switches pass 0.
        /// </summary>
        public void ChangeMicVolume(float rate)
        {
            var frame = (int)(rate * 100);

            this.m_autoButtonEffect.View.StartAnimGoStopFrame(frame, frame);

            this.m_pushButtonEffect.View.StartAnimGoStopFrame(frame, frame);

        }
        #endregion

        #region マイクボタンの制御

        /// <summary>
        /// Animated swap between the manual start and end buttons. It does nothing in auto mode or
        /// when the outgoing button's object is inactive. Each animation is started, one frame is
        /// waited, and then it waits until normalizedTime reaches 1. The incoming button's
        /// component stays disabled while its in-animation plays, so a tap partway through does
        /// nothing. On the way back it also waits for IsJuliusRestart. endTalkWaitFlag is cleared
        /// only when it reaches its last step.
        /// </summary>
        public System.Collections.IEnumerator StartEndTalkButtonChange(bool isStart)
        {
            if (this.isAutoMode)
            {
                yield break;
            }

            if (!isStart)
            {
                if (!m_startToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                //◆ きりかえ

                m_startToTalkAnimator.Play("Start_out");

                // In the frame Play is called, GetCurrentAnimatorStateInfo still reports the
                // previous state, so one frame is skipped before the normalizedTime check.
                yield return null;
                yield return new WaitWhile(() => this.m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);

                this.m_endToTalkButton.interactable = true;

                m_endToTalkAnimator.Play("End_in");

                this.m_endToTalkButton.enabled = false;

                this.MicActiveChange(true);

                this.MicStatusChange(true, false);

                yield return null;
                yield return new WaitWhile(() => this.m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_endToTalkButton.enabled = true;

            }
            else
            {
                //　発話終了
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                this.MicActiveChange(false);
                this.MicStatusChange(false);

                if (!this.IsJuliusRestart)
                {
                    yield return new WaitUntil(() => this.IsJuliusRestart);
                }
                //◆ きりかえ

                this.m_endToTalkAnimator.Play("End_out");
                yield return null;
                yield return new WaitWhile(() => this.m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_endToTalkButton.enabled = true;

                this.m_startToTalkButton.gameObject.SetActive(isStart);
                this.m_endToTalkButton.gameObject.SetActive(!isStart);

                // The start button comes back clickable here. ChangeTalkButton leaves it
                // non-interactable instead.
                this.m_startToTalkButton.interactable = true;

                this.m_startToTalkAnimator.Play("Start_in");

                m_startToTalkButton.enabled = false;

                this.MicActiveChange(false);
                this.MicStatusChange(false);

                yield return null;
                yield return new WaitWhile(() => this.m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_startToTalkButton.enabled = true;

                //スキップしてたら発話状態にする
                if (this.IsCorrect)
                {
                    this.TalkButtonActive(false);
                    this.IsCorrect = false;
                }

            }
            endTalkWaitFlag = false;

        }

        /// <summary>
        /// 手動のときの会話ボタンの切り替え。
        /// </summary>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public System.Collections.IEnumerator ChangeTalkButton(bool isStart)
        {
            //★自動の時は何もしない
            if (this.isAutoMode)
            {
                yield break;
            }

            // Same sequence as StartEndTalkButtonChange. ReleaseSpeakButton calls it with true and
            // waits on endTalkWaitFlag, which this clears only after the start button's
            // in-animation ends.
            if (!isStart)
            {
                // ◆　発話開始前の処理 ★
                if (!m_startToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                //◆ きりかえ
                m_startToTalkAnimator.Play("Start_out");

                yield return null;
                yield return new WaitWhile(() => this.m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                m_startToTalkButton.gameObject.SetActive(isStart);
                m_endToTalkButton.gameObject.SetActive(!isStart);

                this.m_endToTalkButton.interactable = true;

                m_endToTalkAnimator.Play("End_in");

                this.m_endToTalkButton.enabled = false;

                this.MicActiveChange(true);

                this.MicStatusChange(true, false);

                yield return null;
                yield return new WaitWhile(() => this.m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_endToTalkButton.enabled = true;

            }
            else
            {
                //　発話終了
                Debug.LogWarning("isStart = true");
                if (!m_endToTalkAnimator.gameObject.activeSelf)
                {
                    yield break;
                }

                this.MicActiveChange(false);
                this.MicStatusChange(false);

                if (!this.IsJuliusRestart)
                {
                    yield return new WaitUntil(() => this.IsJuliusRestart);
                }
                //◆ きりかえ
                this.m_endToTalkAnimator.Play("End_out");
                yield return null;
                yield return new WaitWhile(() => this.m_endToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_endToTalkButton.enabled = true;

                this.m_startToTalkButton.gameObject.SetActive(isStart);
                this.m_endToTalkButton.gameObject.SetActive(!isStart);

                // Unlike StartEndTalkButtonChange, the start button returns non-interactable.
                // TalkButtonActive(true), called for example by ChangeMicStatus(push), or
                // setMicButtonEnable(true) makes it clickable again.
                this.m_startToTalkButton.interactable = false;

                this.m_startToTalkAnimator.Play("Start_in");

                m_startToTalkButton.enabled = false;

                this.MicActiveChange(false);
                this.MicStatusChange(false);

                yield return null;
                yield return new WaitWhile(() => this.m_startToTalkAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

                this.m_startToTalkButton.enabled = true;

                //スキップしてたら発話状態にする
                if (this.IsCorrect)
                {
                    this.TalkButtonActive(false);
                    this.IsCorrect = false;
                }

            }
            endTalkWaitFlag = false;
        }

        #region マイク表示の切り替え

        /// <summary>
        /// オートのときのみ、処理が入る
        /// </summary>
        /// <param name="isActive"></param>
        public void MicActiveChangeAI(bool isActive)
        {
            // Switches only the mic object and leaves the meter and the icons as they are.
            m_mic.SetActive(isActive);
        }

        private void MicActiveChange(bool isActive)
        {
            this.m_mic.SetActive(isActive);
            this.m_meterGage.SetActive(isActive);
            // Hiding also switches off each meter segment, so after a later show the meter stays
            // empty until MetaerGage lights it.
            if (!isActive)
            {
                this.MetaerGageActive(false);
            }
        }

        /// <summary>
        /// false hides both icons. true shows exactly one: the wait icon by default, or the speak
        /// icon when isMicWait is false.
        /// </summary>
        private void MicStatusChange(bool isAllActive, bool isMicWait = true)
        {
            if (!isAllActive)
            {
                this.m_micWait.SetActive(false);
                this.m_micSpeak.SetActive(false);
            }
            else
            {
                this.m_micWait.SetActive(isMicWait);
                this.m_micSpeak.SetActive(!isMicWait);
            }
        }

        /// <summary>
        /// 会話ボタン制御
        /// </summary>
        /// <param name="isActive"></param>
        private void TalkButtonActive(bool isActive)
        {
            // Sets only interactable. Whether these controls are shown is decided elsewhere.
            this.m_startToTalkButton.interactable = isActive;
            this.m_endToTalkButton.interactable = isActive;
            this.m_autoObjectButton.interactable = isActive;
        }

        #endregion
        #region ゲージメーターの制御

        private void MetaerGageActive(bool isActive)
        {
            for (int i = 0; i < m_meterGageList.Count; i++)
            {
                this.m_meterGageList[i].SetActive(isActive);
            }
        }

        #endregion
        #endregion

        #region 「Speak Now!」「Push to Talk!」のアイコン制御

        /// <summary>
        /// Which prompt is currently shown: none, Speak Now or Push to Talk. ShowSpeakNow and
        /// ShowPushToTalk read it to skip redundant animations.
        /// </summary>
        private SpeakIconStatus m_speakIconStatus = SpeakIconStatus.non;

        /// <summary>
        /// Skips only two requests: showing while Speak Now is already up, and hiding while nothing
        /// is shown. Hiding while Push to Talk is up still runs. The state is updated before the
        /// animation ends. Both prompt views are set to variant "00" before m_speakNow animates.
        /// </summary>
        public System.Collections.IEnumerator ShowSpeakNow(bool isIn)
        {
            if (m_speakIconStatus == SpeakIconStatus.SpeakNow && isIn)
            {
                //★Speak Now!を出したいが、Speak Now!が出ている場合
                //何もしない
            }
            else if (m_speakIconStatus == SpeakIconStatus.non && !isIn)
            {
                //★Speak Now!を引っ込めたいが、何も表示がない場合
                //何もしない
            }
            else
            {
                Debug.Log("Speak Now! を" + (isIn ? "出す" : "しまう"));
                if (isIn)
                {
                    this.m_speakIconStatus = SpeakIconStatus.SpeakNow;
                }
                else
                {
                    this.m_speakIconStatus = SpeakIconStatus.non;
                }

                this.m_speakNow.View.StartAnimGoStop("00");
                this.m_pushToTalk.View.StartAnimGoStop("00");
                yield return this.SetSpeakAnimation(this.m_speakNow, isIn);
            }
        }

        /// <summary>
        /// speakアニメーションをset　＊共通化
        /// </summary>
        /// <param name="comp"></param>
        /// <param name="isIn"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator SetSpeakAnimation(UguiInfoComponent comp, bool isIn)
        {
            // In: plays go_in, waits until every child view stops, then loops logo to loen. Out:
            // plays go_out, waits, then sets both prompt views to "non", the hidden clip that
            // OptionSetting also uses.
            var abs = comp.View as AbsoluteLayout;
            if (isIn)
            {
                // 出す
                abs.StartAllAnimGoStop("go_in", "st_in");
                while (abs.IsPlayingAll())
                {
                    yield return null;
                }
                abs.StartAllAnimLoop("logo", "loen");
            }
            else
            {
                // しまう
                abs.StartAllAnimGoStop("go_out", "st_out");

                while (abs.IsPlayingAll())
                {
                    yield return null;
                }

                this.m_speakNow.View.StartAnimGoStop("non");
                this.m_pushToTalk.View.StartAnimGoStop("non");
            }
        }

        /// <summary>
        /// Works like ShowSpeakNow but for m_pushToTalk, using variant "01" on both views.
        /// </summary>
        public System.Collections.IEnumerator ShowPushToTalk(bool isIn)
        {
            if (m_speakIconStatus == SpeakIconStatus.PushtoTalk && isIn)
            {
                //★Push to Talk!を出したいが、Push to Talk!が出ている場合
                //何もしない
                Debug.Log("case 1");
            }
            else if (m_speakIconStatus == SpeakIconStatus.non && !isIn)
            {
                //★Push to Talk!を引っ込めたいが、何も表示がない場合
                //何もしない
                Debug.Log("case 2");
            }
            else
            {
                Debug.Log(("Push to Talk! を" + (isIn ? "出す" : "しまう")));
                if (isIn)
                {
                    this.m_speakIconStatus = SpeakIconStatus.PushtoTalk;
                }
                else
                {
                    this.m_speakIconStatus = SpeakIconStatus.non;
                }
                this.m_speakNow.View.StartAnimGoStop("01");
                this.m_pushToTalk.View.StartAnimGoStop("01");

                yield return this.SetSpeakAnimation(this.m_pushToTalk, isIn);
            }
        }

        #endregion
        #region 各ボタンの有効無効

        /// <summary>
        /// Validity is set on both mode buttons, but only the button for the current mode is
        /// recoloured: the active colour when enabling and the wait colour when disabling.
        /// </summary>
        public void MicButtonSetValid(bool value)
        {
            this.m_micOnButton.GetComponent<LayoutUGUIButton>().SetValid(value);
            this.m_micOffButton.GetComponent<LayoutUGUIButton>().SetValid(value);

            if (value)
            {
                if (this.isAutoMode)
                {
                    this.m_micOnButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_ACTIVE_COLOR);
                }
                else
                {
                    this.m_micOffButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_ACTIVE_COLOR);
                }
            }
            else
            {
                if (this.isAutoMode)
                {
                    this.m_micOnButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_WAIT_COLOR);
                }
                else
                {
                    this.m_micOffButton.View.SetColor(SpeechDefineValue.MIC_MODE_BUTTON_WAIT_COLOR);
                }
            }
        }

        /// <summary>
        /// Returns to the start button at once, without animation, in manual mode only. The end
        /// button is hidden immediately, and the start button plays only its in-animation.
        /// </summary>
        public void StartTalkButtonActive(bool isActive)
        {
            if (this.isAutoMode)
            {
                return;
            }

            m_startToTalkButton.gameObject.SetActive(isActive);
            m_endToTalkButton.gameObject.SetActive(!isActive);

            this.m_startToTalkButton.interactable = true;

            this.m_startToTalkAnimator.Play("Start_in");

            this.MicActiveChange(false);
            this.MicStatusChange(false);
        }

        #endregion
        #region スキップボタン

        /// <summary>
        /// next plays "00", "00" and "02" on the three parts and shows m_nextSprite. Any other
        /// state plays its own number on every part (purple is 1, so "01") and shows m_skipSprite.
        /// </summary>
        public void SkipButtonStateChange(SkipStatus status)
        {
            if (this.m_skipButtonPartsList.Count == 3)
            {
                if (status != SkipStatus.next)
                {
                    this.m_skipButtonPartsList.ForEach((comp) =>
                    {
                        comp.View.StartAnimGoStop(((int)status).ToString("00"));
                    });
                    this.m_skipImage.sprite = this.m_skipSprite;
                }
                else
                {
                    this.m_skipButtonPartsList[0].View.StartAnimGoStop("00");
                    this.m_skipButtonPartsList[1].View.StartAnimGoStop("00");
                    this.m_skipButtonPartsList[2].View.StartAnimGoStop("02");
                    this.m_skipImage.sprite = this.m_nextSprite;
                    Debug.Log("Nextに変えます。");
                }
            }
        }

        [SerializeField] Image m_skipImage;
        [SerializeField] Sprite m_skipSprite;
        [SerializeField] Sprite m_nextSprite;

        #endregion
        /// ============================================================
        #region 外部用テキスト取得

        public Text GetSpeekerText()
        {
            return this.m_speekerName;
        }

        public Text GetUpperTalkTextEn()
        {
            return this.m_upperTalkTextEn;
        }

        public Text GetEmotionText()
        {
            return this.m_emotionText;
        }

        public Text GetUnderTalkText()
        {
            return this.m_underTalkText;
        }

        public void SpeekTextClear()
        {
            this.m_speekerName.text = "";
            this.m_upperTalkTextEn.text = "";
            this.m_underTalkText.text = "";
            this.m_emotionText.text = "";
        }

        public void SpeekUpperTextClear()
        {
            // Keeps m_underTalkText and clears the speaker, upper and emotion texts.
            this.m_speekerName.text = "";
            this.m_upperTalkTextEn.text = "";
            this.m_emotionText.text = "";
        }
        #endregion

        #region ゲージメーター

        /// <summary>
        /// Relights the meter every frame while the engine is in Start or Recognition, then turns
        /// every segment off. Volume is capped at 1200 and split into integer steps. With 10
        /// segments the step is 120, so volume 500 gives 500/120 = 4, minus 1 = 3, and segments 0
        /// to 3 light. Volume below 120 lights none, and 1200 or more lights all of them. SetActive
        /// is called only when a segment's state changes.
        /// </summary>
        public System.Collections.IEnumerator MetaerGage()
        {
            while (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                float juliusVolume = JuliusManager.Instance.GetVolume();

                var max = 1200;
                int maxStep = max / this.m_meterGageList.Count();
                int between = (int)(Math.Min(juliusVolume, max) / maxStep) - 1;

                for (int i = 0; i < this.m_meterGageList.Count(); i++)
                {
                    if (i <= between)
                    {
                        if (!this.m_meterGageList[i].activeSelf)
                        {
                            this.m_meterGageList[i].SetActive(true);
                        }
                    }
                    else
                    {
                        if (this.m_meterGageList[i].activeSelf)
                        {
                            this.m_meterGageList[i].SetActive(false);
                        }
                    }
                }

                yield return null;
            }

            foreach (var meter in this.m_meterGageList)
            {
                if (meter.activeSelf)
                {
                    meter.SetActive(false);
                }
            }
        }
        #endregion
        #region ステータス変更
        //==============================================================
        public Status GetScenarioStatus()
        {
            return this.m_scenarioStatus;
        }

        /// <summary>
        /// A request for the same status is ignored, so the backup does not end up equal to the
        /// current status. Only one step is kept: after Speak, Stop, End, SetStatus() returns to
        /// Stop, not Speak.
        /// </summary>
        public void SetStatus(Status st)
        {
            if (m_scenarioStatus == st)
            {
                return;
            }

            this.m_bkStatus = this.m_scenarioStatus;
            this.m_scenarioStatus = st;
        }

        /// <summary>
        /// Restores the backup without updating it, so a second call stays on the same status.
        /// </summary>
        public void SetStatus()
        {
            this.m_scenarioStatus = this.m_bkStatus;
        }
        #endregion
        #region ボタン処理

        /// = メニューボタン =
        private bool isMenuOpen = false;
        bool m_isClick = false;

        /// ◆ メニューボタンが押された時の処理 ◆ 
        public void MenuButton_OnClick()
        {
            // Clicks that arrive while the menu coroutine is running are dropped, but the toggle
            // below is still set.
            if (!this.m_isClick)
            {
                StartCoroutine(this.MenuButton());
            }

            // isMenuOpen still holds its value from before the click, because MenuButton flips it
            // only after its 0.2 s wait.
            this.m_toggleMenuButton.Toggle.isOn = !this.isMenuOpen;
        }

        /// <summary>
        /// Opening hides the say-again icons, adds the dim overlay (a tap on it closes the menu),
        /// plays the side menu's views and waits for the main controller to pause. Closing plays
        /// the out animation, resumes and removes the overlay. After a 0.2 s wait it flips
        /// isMenuOpen and releases m_isClick, so taps during that wait do nothing.
        /// </summary>
        private System.Collections.IEnumerator MenuButton()
        {

            // (連打するとコルーチン遅延時に複数フレームで動くので、それを防ぐ)
            // isClick = true になったとき連打しても機能しないようになる
            m_isClick = true;

            var menuButton = this.m_sideMenu.View as AbsoluteLayout;

            //　ダイアローグが開く時
            if (!isMenuOpen)
            {
                m_questionIcoSayagainList.ForEach(element =>
                {
                    element.View.enabled = false;
                });

                CreateFilter(new UnityAction(this.CloseMenu));

                // ドタバタ表示  
                for (var i = 0; i < menuButton.viewCount; i++)
                {
                    menuButton[i].StartAnimGoStop("st_wait", "st_stop");
                }
                yield return this.m_aiController.Pause();
            }
            else
            {
                for (var i = 0; i < menuButton.viewCount; i++)
                {
                    menuButton[i].StartAnimGoStop("go_out", "st_out");
                }
                this.m_aiController.Resume();
                this.RemoveFilter();
            }
            yield return new WaitForSeconds(0.2f);

            isMenuOpen = !isMenuOpen;
            this.m_isClick = false;
        }

        /// <summary>
        /// Opening pauses through the main controller. Closing waits until the engine is back in
        /// Initialize and then resumes. In auto mode it also waits for the SpeechReady stamp before
        /// setting isMenuOpen, so that field can lag behind what is on screen.
        /// </summary>
        private System.Collections.IEnumerator MenuButtonLog(bool isOpen)
        {
            if (isOpen)
            {
                yield return this.m_aiController.Pause();
            }
            else
            {
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
                this.m_aiController.Resume();
            }

            yield return new WaitForSeconds(0.2f);

            if (this.isAutoMode)
            {
                while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.SpeechReady) == DateTime.MinValue)
                {
                    yield return null;
                }
            }
            isMenuOpen = isOpen;
        }
        //▼ ポップアップとかダイアログ出るときに会話ボタンの選択解除するために
        //ポップアップとかダイアログ出るとき
        GameObject m_blackFilter = null;
        /// <summary>
        /// Created on every auto-button press and destroyed by AutoRecognitionPopupClose.
        /// </summary>
        GameObject m_autoButtonBlackFilter = null;
        /// <summary>
        /// Builds at most one full-screen dim overlay; if one already exists it returns. The
        /// overlay is a quarter-opaque black Image stretched over its parent with zero offsets,
        /// plus a Button that runs the given action on tap. It is built under the object named
        /// "uGuiCanvas" and then moved under this controller with its local values kept. It takes
        /// the side menu's sibling index, which places it just behind the side menu and in front of
        /// the siblings before it.
        /// </summary>
        private void CreateFilter(UnityAction action)
        {
            if (m_blackFilter != null)
            {
                return;
            }
            this.m_blackFilter = new GameObject();
            this.m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
            this.m_blackFilter.name = "blackFilter";
            Image image = m_blackFilter.AddComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0.25f);
            // Adding the Image gives the object a RectTransform, so this lookup finds one.
            RectTransform rect = m_blackFilter.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            Button button = m_blackFilter.AddComponent<Button>();
            button.onClick.AddListener(action);
            this.m_blackFilter.transform.SetParent(this.transform, false);
            this.m_blackFilter.transform.SetSiblingIndex(this.m_sideMenu.transform.GetSiblingIndex());
        }

        /// ◆ ダイアローグを閉じる ◆ 
        private void CloseMenu()
        {
            // Used as the overlay's tap action. It closes without MenuButton's 0.2 s wait or the
            // m_isClick check, sets the status back to Speak and flips isMenuOpen.
            var menuButton = this.m_sideMenu.View as AbsoluteLayout;

            for (int i = 0; i < menuButton.viewCount; i++)
            {
                menuButton[i].StartAnimGoStop("go_out", "st_out");
            }
            this.SetStatus(Status.Speak);

            this.m_toggleMenuButton.Toggle.isOn = true;
            isMenuOpen = !isMenuOpen;

            this.RemoveFilter();
        }

        public bool getMenuOpen()
        {
            return isMenuOpen;
        }

        /// ◆ ダイアローグが閉じる時 ◆ 
        private void RemoveFilter()
        {
            // Setting the field to null lets CreateFilter build a new overlay next time.
            if (m_blackFilter != null)
            {
                Destroy(this.m_blackFilter.gameObject);
                this.m_blackFilter = null;
            }
        }

        //▼ = ログボタン
        public void LogButton_OnClick()
        {
            // Takes m_isClick and releases it at once if a popup already exists. Otherwise it
            // holds the flag until OpenLog completes.
            if (!this.m_isClick)
            {
                this.m_isClick = true;
                if (this.m_aiController.IsPopupExist())
                {
                    this.m_isClick = false;
                    return;
                }

                // クリック音再生
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

                StartCoroutine(this.LogDialog());
            }
        }

        /// ◆ ログダイアログ ◆ 
        private System.Collections.IEnumerator LogDialog()
        {
            yield return this.StartCoroutine(this.m_aiController.OpenLog());
            this.m_isClick = false;
        }

        /// <summary>
        /// ▼ = 自動切り替えボタン
        /// </summary>
        void AutoButton_OnClick()
        {
            // Does nothing while any popup is open. Otherwise it dims the screen and shows the
            // explanation popup.
            if (PopupManager.IsExistPopUp()) { return; }
            this.AutoButtonOptionSetting();
            this.AutoProccess();
        }

        /// <summary>
        /// A 30% black overlay is stretched over the canvas and made last sibling. The popup is
        /// then moved to last among its own siblings, so when both share a parent the popup draws
        /// above the overlay.
        /// </summary>
        public void AutoButtonOptionSetting()
        {
            this.m_autoButtonBlackFilter = new GameObject();
            this.m_autoButtonBlackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            this.m_autoButtonBlackFilter.name = "PopupBlackFilter";
            Image image = m_autoButtonBlackFilter.AddComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0.3f);
            RectTransform rect = m_autoButtonBlackFilter.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0, 0);
            rect.anchorMax = new Vector2(1, 1);
            rect.offsetMin = new Vector2(0, 0);
            rect.offsetMax = new Vector2(0, 0);

            this.m_autoButtonBlackFilter.transform.SetAsLastSibling();
            this.m_autoPopupAnimator.transform.SetAsLastSibling();
        }

        /// <summary>
        /// ◆ 自動切り替えの説明表示
        /// </summary>
        void AutoProccess()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            this.m_autoPopupAnimator.gameObject.SetActive(true);
        }

        /// <summary>
        /// ◆ オートモード開始ボタン押下処理
        /// </summary>
        void AutoPopupOnButton_OnClick()
        {
            // Acts only when auto is currently off. MicStateChange(true) applies the mode, and
            // SettingVoice receives 1 only if the value differs from the snapshot taken in Start.
            // Unless another popup blocked the click, the popup then closes whether or not
            // anything changed.
            if (PopupManager.IsExistPopUp())
            {
                return;
            }

            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;

                StartCoroutine(this.MicStateChange(true));

                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true ? 1 : 0));
                }
            }

            StartCoroutine(this.AutoRecognitionPopupClose());
        }

        /// <summary>
        /// ◆ OFF
        /// </summary>
        void AutoPopupOffButton_OnClick()
        {
            // Acts only when auto is currently on. MicStateChange(false) applies the mode, and
            // SettingVoice receives 0 only if the value differs from the snapshot taken in Start.
            if (PopupManager.IsExistPopUp())
            {
                return;
            }

            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;

                StartCoroutine(this.MicStateChange(false));

                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
                {
                    StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true ? 1 : 0));
                }
            }

            StartCoroutine(this.AutoRecognitionPopupClose());
        }

        /// <summary>
        /// オートボタン
        /// </summary>
        public void initializedJulius()
        {
            // Applies the stored preference through the unanimated MicStateChange(bool).
            if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                StartCoroutine(this.MicStateChange(false));
            }
            else
            {
                StartCoroutine(this.MicStateChange(true));
            }
        }

        /// <summary>
        /// 自動切り替え閉じる処理
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator AutoRecognitionPopupClose()
        {
            this.m_autoPopupAnimator.Play("Popup_appear_animation_reverse");
            yield return null; //次の行でアニメーション切り替わるため、0秒待ちは動作が安定しない
            yield return new WaitWhile(() => this.m_autoPopupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1); //会話ボタン復活アニメーション終わるまで待つ
            // The popup is hidden only after the reverse animation ends, and then the overlay from
            // AutoButtonOptionSetting is destroyed.
            this.m_autoPopupAnimator.gameObject.SetActive(false);
            Destroy(this.m_autoButtonBlackFilter);
        }
        /// <summary>
        /// ◆ リタイアボタンを押下しました
        /// </summary>
        public void RetireButton_OnClick()
        {
            // OK quits the quest and leaves m_isClick set. Cancel releases the popup and
            // m_isClick.
            if (!this.m_isClick)
            {
                this.m_isClick = true;
                if (this.m_aiController.IsPopupExist())
                {
                    this.m_isClick = false;
                    return;
                }

                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

                string message = "リタイアしますか？";
                // バッテリーを所持していたら
                if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
                {
                    message += "\n※バッテリーは消費されます。";
                }
                //確認ダイアログを開く
                PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkCancelPopup(
                    PopupS_Controller.TitleType.Empty,
                    PopupS_Controller.InfoLevel.Normal,
                    message,
                    new UnityAction(() => { this.m_aiController.QuitQuest(); }),//◆ 確認
                    new UnityAction(() => { PopupManager.ReleasePopup(); this.m_isClick = false; })//ミニポップアップは１つ。
                    );
            }
        }

        /// <summary>
        /// Ordered from the lowest result (oncemore) to the highest (PERFECT).
        /// </summary>
        private enum EvalKind : int
        {
            oncemore = 0,
            Nice = 1,
            Great = 2,
            EXCELLENT = 3,
            PERFECT = 4,
        }

        private enum EvalMiniCharaExpressionKind : int
        {
            Sad = 0,
            Laugh = 1,
            Smile = 2,
        }

        private enum EvalMiniCharaRank : int
        {
            Pronunciation = 0,
            Fluency = 1,
            Impression = 2,
        }

        private enum EvalRankKind : int
        {
            D = 0,
            C = 1,
            B = 2,
            A = 3,
            S = 4,
        }

        /// <summary>
        /// ChangeMicColor uses these numbers as two-digit clip names, so renumbering changes which
        /// clip plays.
        /// </summary>
        public enum MicColor : int
        {
            ok = 0,
            listen = 1,
            noListen = 2,
            wait = 3,
        }

        /// <summary>
        /// ChangeMicMark uses these numbers as clip names "00" to "02".
        /// </summary>
        public enum MicMark : int
        {
            ok = 0,
            wait = 1,
            non = 2,
        }

        /// <summary>
        /// ChangeMicText uses these numbers as clip names, for example speak as "00" and push as
        /// "05".
        /// </summary>
        public enum MicStatus : int
        {
            speak = 0,
            listening = 1,
            justawait = 2,
            judging = 3,
            auto = 4,
            push = 5,
            non = 6,
        }

        /// <summary>
        /// next is handled separately by SkipButtonStateChange. white and purple are played as clip
        /// numbers "00" and "01".
        /// </summary>
        public enum SkipStatus : int
        {
            white = 0,
            purple = 1,
            next = 2,
        }

        public enum SpeakIconStatus : int
        {
            non = 0,
            SpeakNow = 1,
            PushtoTalk = 2,
        }

        /// <summary>
        /// Update has an entry action for every value except Ready.
        /// </summary>
        public enum Status : int
        {
            Ready = 0,
            Play = 1,
            Recording = 2,
            Stop = 3,
            Speak = 4,
            End = 5,
        }
    }
        #endregion
}
