/*
 * Runs one dialogue scenario scene from a JSON script whose rows are semicolon-separated commands.
 * After parsing, ExecuteCommand walks the rows as a single coroutine: it draws backgrounds, images
 * and Live2D characters, plays lines, and stops at each group of Switch choices so the player can
 * answer aloud. Update drives a small state machine on m_scenarioStatus, running each status's
 * Init once on entry and its Proccess every frame; in Speak it follows the Julius recognizer until
 * a result is ready. JuliusCheck scores the utterance, and JuliusResult_Callback either asks again
 * or calls ReStartScenario, which resumes the same enumerator in m_scenarioCoroutine at the Speak
 * row after the choices. The fields m_choiceList, m_juliusChoice and m_juliusIndex carry state
 * between these steps, and m_juliusIndex must match the number of Speak rows already passed.
 */
using Project.Quest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Project.Common
{
    /// <summary>
    /// MonoBehaviour on the scene root. Every layout and background it builds is placed under a
    /// child named "Main", so that child must exist when rows that create UI are run.
    /// </summary>
    public class SolvitraScenarioManager : MonoBehaviour
    {
        /// <summary>
        /// Phase read by Update. Ready does nothing. Play times spoken lines. Speak (or Recording
        /// in speech training) waits on voice input. Stop is the paused or waiting state that
        /// ExecuteCommand and the choice wait both spin on. End locks the buttons.
        /// </summary>
        public enum Status
        {
            Ready,
            Play,
            Recording,
            Stop,
            Speak,
            End,
        }

        /// <summary>
        /// Selects which DataManager loader CreateTextureObject uses: the background loader, or the
        /// per-scenario image loader (which has a debug variant).
        /// </summary>
        private enum TextureObjectType
        {
            BackGround,
            Image,
        }

        /// <summary>
        /// Main UI prefab. CommandStart instantiates it under Main, and the text, choice and
        /// scenario controllers used by almost every command are taken from the copy.
        /// </summary>
        [SerializeField] protected GameObject m_mainPrefab;
        /// <summary>
        /// Sprite whose texture CommandBackGround puts on the background object after creating it.
        /// Whatever the background definition loaded is replaced by this image.
        /// </summary>
        [SerializeField] protected Sprite m_backGround;
        protected GameObject m_mainObj;
        /// <summary>
        /// Texture pack pasted onto the place-title layout by CommandIntro through SetTexture.
        /// </summary>
        [SerializeField] protected TexUVFilePack m_titleTexUVFilePack;
        [SerializeField] private TexUVFilePack m_logTexUVFilePack;
        /// <summary>
        /// Enumerator of the running ExecuteCommand. It is kept so that the Switch handling can
        /// stop the coroutine and ReStartScenario can restart the same enumerator, which continues
        /// from where it halted instead of starting over. It is set to null when the scenario ends
        /// or fails.
        /// </summary>
        public IEnumerator m_scenarioCoroutine;
        /// <summary>
        /// Parsed scenario. JsonDataToScenarioData replaces it with a new instance on every parse,
        /// so readers see only the last script loaded.
        /// </summary>
        private ScenarioData m_scenarioData = new ScenarioData();
        /// <summary>
        /// Row that ExecuteCommand is processing right now. StatusPlayProccess reads its Command to
        /// decide whether to run the line timer, and PlayRepaetVoice reads it to replay the current
        /// voice.
        /// </summary>
        private ScenarioData.ScenarioDetails m_scenarioDetails = new ScenarioData.ScenarioDetails();
        /// <summary>
        /// Choice the recognizer matched, or the one the debug path picked. It is null after a
        /// miss. The Speak row jumps to its Label and logs it as a player line.
        /// </summary>
        private ScenarioData.ScenarioDetails m_juliusChoice;
        /// <summary>
        /// Current Switch group with the Default row removed, hidden choices included. Recognition
        /// returns indices into this list, and the Julius answer list is built from it in this
        /// order.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Shown choices of the current group. Its count of 1, 2 or 3 picks the choice layout type
        /// wherever choices are shown or hidden.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_notHiddenChoiceList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Lines shown in this scene, in order. OpenLog passes this list to the log window; AddLog
        /// also copies each entry into PlayData's log.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Run of consecutive RandomSentence rows gathered by CommandRandomSentence. The next
        /// RandomSentenceSpeak row draws one of them.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_randomList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Maps a VoiceText to the sample voice file name built after parsing, such as
        /// "S1_Player_2_w_0" for the second visible player line of scenario "S1".
        /// GetPlayerVoiceFile reads it for fluency timing and sample playback.
        /// </summary>
        private Dictionary<string, string> m_playersVoiceDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Label of the Default row in the most recent Switch group. When a part is skipped, the
        /// Speak row jumps there and logs the choice that carries this label.
        /// </summary>
        protected string m_defaultChoice;

        protected Status m_scenarioStatus = Status.Ready;
        /// <summary>
        /// Status seen on the previous Update. Comparing it with the current status is how a change
        /// is detected.
        /// </summary>
        protected Status m_beforeStatus;
        /// <summary>
        /// Raised when Update sees a new status and cleared by that status's branch, so the Init of
        /// a status runs exactly once per entry.
        /// </summary>
        protected bool isStatusChange;
        /// <summary>
        /// Status that was active before the most recent SetStatus change. Resume and PushResume
        /// return to it; for example, Speak followed by a Pause that sets Stop leaves Speak here.
        /// </summary>
        private Status m_bkStatus;

        /// <summary>
        /// Index into JuliusManager's loaded dictionaries for the current speaking part. It starts
        /// at 0, and ScenarioJump recomputes it as the number of Speak rows before the target
        /// label. GetSpeakPart adds 1 to give a 1-based part number.
        /// </summary>
        private int m_juliusIndex = 0;
        /// <summary>
        /// Failed recognitions in this scene. It is never reset here, and from the third miss on
        /// JuliusCheck enables the skip button.
        /// </summary>
        protected int m_failedCount;

        /// <summary>
        /// Set the first time the recognizer reaches Recognition while in Speak. When Julius then
        /// reaches End, JuliusCheck runs only if this flag is set; otherwise Julius is simply
        /// exited.
        /// </summary>
        [HideInInspector] public bool isJudge;
        /// <summary>
        /// Set by ScenarioSkip. The following Speak row then jumps to m_defaultChoice instead of
        /// the recognized choice and clears the flag again.
        /// </summary>
        [HideInInspector] public bool isSkip;
        [HideInInspector] public bool isPartSkip;
        /// <summary>
        /// Line timer shared by CommandSentence, CommandHelpSentence and StatusPlayProccess. The
        /// commands set a target time and lower the flag; Play status adds frame time to
        /// m_deltaTime until it reaches the target, then raises the flag the commands are waiting
        /// on.
        /// </summary>
        protected bool m_voicePlayEndFlg;
        protected float m_voicePlayTime;
        protected float m_deltaTime;
        /// <summary>
        /// Mic meter value. It grows by 0.1 on each frame with input volume and goes back to 0 once
        /// it passes 1.
        /// </summary>
        protected float m_volumeCnt;

        /// <summary>
        /// Share of words masked in Practice mode, rounded up. A 5-word choice gets ceil(2.5) = 3
        /// masked words.
        /// </summary>
        private const float RATIO = 0.5f;

        /// <summary>
        /// Name given to StartScenario. It is used again for texture, voice clip and voice playback
        /// lookups.
        /// </summary>
        private string m_scenarioName;

        /// <summary>
        /// Retire request. ExecuteCommand fills its id and lpt at the start of a run, and Retire
        /// adds the part in progress before RetireConnect sends it.
        /// </summary>
        private RetireRequest m_retire = new RetireRequest();

        private GameObject m_juliusDebugObject;
        /// <summary>
        /// Container for character models and images. CommandStart creates it as the first child of
        /// the main object, so everything in it draws behind the UI. CommandChar requires it to
        /// exist.
        /// </summary>
        [HideInInspector] protected GameObject m_charImageObjects;
        protected SolvitraScenarioController m_scenarioCtrl;
        protected TextControl m_textControl;
        protected SolvitraChoiceControl m_choiceControl;
        /// <summary>
        /// Set to true in Awake. When true, entering Speak starts Julius and the mic display
        /// follows recognition; when false, Speak only reacts to a push-to-talk start made
        /// elsewhere.
        /// </summary>
        public bool isMicOn { get; set; }
        /// <summary>
        /// Phoneme records for the current part. They are reset at each Switch group, filled by
        /// JuliusCheck and CheckPlayTime, and handed to PlayData at the Speak row.
        /// </summary>
        protected List<PhonemeInfo> m_phonemeDataList = new List<PhonemeInfo>();
        /// <summary>
        /// Motion played on every loaded character after a failed answer.
        /// </summary>
        protected const string FAILED_MOTION = "F06M09";
        /// <summary>
        /// Raw recognized text of the last judged attempt. The organization report at the Speak row
        /// reads it, and the Speak row clears it afterwards.
        /// </summary>
        protected string isOrgAnswerText = "";
        public DataManager.ScenarioType m_scenarioType;
        /// <summary>
        /// Whether phoneme data is collected when judging without Whisper. Start reads it once from
        /// PlayData.
        /// </summary>
        protected bool isPhonemeSend;
        /// <summary>
        /// Set by LoadJuliusDictionary when no dictionary loaded and the script has no Switch rows.
        /// The End row then skips the end effect and request and goes straight home.
        /// </summary>
        private bool isNotSpeak;
        /// <summary>
        /// EventSystem that StopJulius disables while it waits for Julius to stop, so UI input
        /// cannot arrive mid-stop.
        /// </summary>
        EventSystem m_eventSystem;

        /// <summary>
        /// Counter, raised only in organization play, of answered parts whose group contains a
        /// 100-point choice. Error records copy it into isNo.
        /// </summary>
        int isOrgSpeakCnt = 0;

        /// <summary>
        /// Title text of the intro layout currently shown. FontUpdate styles it.
        /// </summary>
        private Text titleText;

        /// <summary>
        /// Voice file of the last line that CommandSentence played through a character.
        /// </summary>
        public string scenarioDetailVoiceFile = "";

        /// <summary>
        /// The microphone is marked on before Start, so the first Speak status starts recognition
        /// by default.
        /// </summary>
        void Awake()
        {
            isMicOn = true;
        }

        /// <summary>
        /// Resets result data, models and the talk log, and creates the Whisper client before
        /// ScenarioInit. ScenarioInit parses the script and starts the command coroutine, so these
        /// must already exist. Phoneme collection is decided only after that; it is not read until
        /// the first judgement.
        /// </summary>
        public void Start()
        {

            m_eventSystem = FindObjectOfType<EventSystem>();
            // Single touch only, so two fingers cannot press separate controls at once.
            Input.multiTouchEnabled = false;
            PlayData.Instance.GameResultClear();
            ModelManager.Init();
            PlayData.Instance.m_talkLogList.Clear();
            whisperConnection = new WhisperConnection();

            ScenarioInit();

            // Read here and only used by JuliusCheck when Whisper is not used.
            isPhonemeSend = PlayData.Instance.AddPhonemeCheck();
            DebugScoreEditButton();

            // Debug builds add tools. Opening the voice-level editor pauses the scene; closing it
            // reloads every dictionary and resumes. The other buttons open debug logs at fixed
            // screen offsets.
            if (PlayData.Instance.isDebugBuild)
            {
                PlayData.Instance.DebugJuliusVoiceLevelEdit(() =>
                {
                    StartCoroutine(Pause(true));
                }, () =>
                {
                    // LoadJuliusDictionary leaves every dictionary disabled, so the current part's
                    // dictionary has to be enabled again before Resume restarts listening.
                    LoadJuliusDictionary();
                    JuliusManager.Instance.EnableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]); //辞書を再セット
                    Resume();
                });
                PlayData.Instance.DebugAzureTTSLogButton(new UnityEngine.Vector2(150f, -50f));
                PlayData.Instance.DebugWhisperLogButton(new UnityEngine.Vector2(150f, -150f));
                PlayData.Instance.DebugVoiceLogButton(new UnityEngine.Vector2(150f,-250f), new UnityEngine.Vector2(0f, -310f));
                PlayData.Instance.DebugVoiceCacheLogButton(new UnityEngine.Vector2(250f, -250f));
            }
        }

        /// <summary>
        /// Whisper client created in Start. JuliusCheck sends the recording through it when
        /// PlayData.IsUseWhisper is set.
        /// </summary>
        WhisperConnection whisperConnection;
        /// <summary>
        /// Per-frame dispatcher. A change is noticed by comparing with last frame's status, so a
        /// status's Init runs on the first frame spent in it. A status that is set and then
        /// replaced within the same frame never gets its Init; for example, SetStatus(End) followed
        /// by SetStatus(Stop) runs only StatusStopInit.
        /// </summary>
        public void Update()
        {
            if (m_beforeStatus != m_scenarioStatus)
            {
                isStatusChange = true;
            }

            m_beforeStatus = m_scenarioStatus;

            // ステータス毎の処理振り分け
            switch (m_scenarioStatus)
            {
                // Ready returns before any Init. isStatusChange stays as computed, so the first
                // frame in Play still runs StatusPlayInit.
                case Status.Ready: return;
                case Status.Play:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        StatusPlayInit();
                    }
                    StatusPlayProccess();
                    break;
                case Status.Recording:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        StatusRecordingInit();
                    }
                    StatusRecordingProccess();
                    break;
                case Status.Stop:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        StatusStopInit();
                    }
                    StatusStopProccess();
                    break;
                case Status.Speak:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        StatusSpeakInit();
                    }
                    StatusSpeakProccess();
                    break;
                case Status.End:
                    if (isStatusChange)
                    {
                        isStatusChange = false;
                        StatusEndInit();
                    }
                    StatusEndProccess();
                    break;
            }
        }

        /// <summary>
        /// Default start path: the scenario name is the current game id as text. Subclasses can
        /// override it to choose another name or source.
        /// </summary>
        protected virtual void ScenarioInit()
        {
            StartScenario(PlayData.Instance.PlayGameId.ToString());
        }

        /// <summary>
        /// Chooses the title font for the three organization content cases. Any other case returns
        /// at once and leaves the title's font unchanged.
        /// </summary>
        private void FontUpdate()
        {
            int id = 0;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    id = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    id = Font_Ctr.FNSC_INTERVIEW;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    id = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                default:
                    return;
            }

            Font_Ctr.Instance.SetFontParam(titleText, id, Font_Ctr.LOC_TITLE, Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// Sets m_scenarioType from the selected category, with Training split by training type
        /// into RolePlay or Training, then loads the script and its Julius dictionaries, and only
        /// then starts the command coroutine. A category outside these cases keeps the previous
        /// type. A missing script stops here; LoadScenario's popup already sends the player home.
        /// </summary>
        public void StartScenario(string scenarioName)
        {
            Debug.Log("PlayVoiceChecking: シナリオ開始" + scenarioName);
            m_scenarioName = scenarioName;
            switch (PlayData.Instance.SelectedCategory)
            {
                case PlayData.Category.Quest:
                    m_scenarioType = DataManager.ScenarioType.Quest;
                    break;
                case PlayData.Category.Story:
                    m_scenarioType = DataManager.ScenarioType.Story;
                    break;
                case PlayData.Category.Training:
                    if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                    {
                        m_scenarioType = DataManager.ScenarioType.RolePlay;
                    }
                    else
                    {
                        m_scenarioType = DataManager.ScenarioType.Training;
                    }

                    break;
                case PlayData.Category.Special:
                    m_scenarioType = DataManager.ScenarioType.Special;
                    break;
            }

            // A false result means no script text was found, and the popup shown by LoadScenario
            // handles the return home.
            if (!LoadScenario(m_scenarioName))
            {
                return;
            }

            if (!LoadJuliusDictionary())
            {
                // The error entry holds the dictionary index, which is always 0 right after
                // loading, together with the value 1. FatalError is passed as the popup callback.
                int[] errorData = new int[2] { GetJuliusDictIndex(), 1 };
                PlayData.Instance.GameResult.errorList.Add(errorData);

                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
                return;
            }
            StartCommandCoroutine();
        }

        /// <summary>
        /// Keeps the enumerator in a field before starting it, because the Switch handling stops it
        /// and ReStartScenario restarts that same object.
        /// </summary>
        protected void StartCommandCoroutine()
        {
            m_scenarioCoroutine = ExecuteCommand();
            StartCoroutine(m_scenarioCoroutine);
            Debug.Log("開始");
        }

        /// <summary>
        /// Drops the enumerator reference first, then releases everything and leaves the scene
        /// through EndErrorScenario.
        /// </summary>
        public void FatalError()
        {
            m_scenarioCoroutine = null;
            StartCoroutine(EndErrorScenario());
        }

        /// <summary>
        /// Reads the script text, from the debug source in quest debug mode and otherwise from
        /// DataManager by name and type, then parses it. It returns false only when there is no
        /// text, after a popup whose callback loads Home. Parse errors are reported inside
        /// JsonDataToScenarioData, and the method still returns true for them.
        /// </summary>
        public bool LoadScenario(string scenarioName)
        {
            bool res = false;
            string str = "";

            if (PlayData.Instance.isQuestDebug)
            {
                str = DataManager.Instance.GetScenarioTextDebug(scenarioName);
            }
            else
            {
                var assets = DataManager.Instance.GetScenarioText(scenarioName, m_scenarioType);
                if (assets)
                {
                    str = assets.text;
                }
                else
                {
                    str = "";
                }
            }

            if (string.IsNullOrEmpty(str))
            {
                PopupManager.ShowErrorPopup("シナリオデータが見つかりませんでした。", () =>
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                });
            }
            else
            {
                JsonDataToScenarioData(str);
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Builds a new ScenarioData from the JSON wrapper. Each ScenarioList entry is one row,
        /// split on ';', with the command in field 0 and that command's fields after it; for
        /// example "Goto;Next" sets Label to "Next". Rows with an unknown command are kept with
        /// only Command set. When no row failed, the player voice file map is then built.
        /// </summary>
        public void JsonDataToScenarioData(string jsonScenario)
        {
            ScenarioDataForJson scenarioDataJsonWrapper = JsonUtility.FromJson<ScenarioDataForJson>(jsonScenario);
            m_scenarioData = new ScenarioData();
            m_scenarioData.Version = scenarioDataJsonWrapper.Ver;
            m_scenarioData.ScenarioVersion = scenarioDataJsonWrapper.SVer;
            m_scenarioData.Name = scenarioDataJsonWrapper.Name;
            // IPA is true only when the field is exactly "1".
            m_scenarioData.IPA = scenarioDataJsonWrapper.IPA.Equals("1");
            m_scenarioData.Player = scenarioDataJsonWrapper.Player;
            m_scenarioData.Config = scenarioDataJsonWrapper.Config;
            bool res = true;
            // 1-based row counter used only in the debug error message.
            var num = 1;

            foreach (string ScenarioList in scenarioDataJsonWrapper.ScenarioList)
            {
                ScenarioData.ScenarioDetails scenarioDetail = new ScenarioData.ScenarioDetails();
                // Splitting on ';' means field text cannot contain a semicolon; one would shift
                // every field after it.
                string[] rowInfo = ScenarioList.Split(';');
                scenarioDetail.Command = rowInfo[0];
                Debug.Log("コマンド: " +scenarioDetail.Command.ToUpper());
                // Matching here ignores case. CommandSwitch, CommandRandomSentence, ScenarioJump
                // and LoadJuliusDictionary compare Command with the exact enum name, such as
                // "Switch", so those lookups only match rows spelled that way.
                switch (scenarioDetail.Command.ToUpper())
                {
                    case "BACKGROUND":
                        res = ExtractBackgroundInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "IMAGE":
                        res = ExtractImageInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "INTRO":
                        res = ExtractIntroInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "CHAR":
                        res = ExtractCharaInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "SENTENCE":
                        res = ExtractSentenceInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "RANDOMSENTENCE":
                        res = ExtractRondomSentenceInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "LABEL":
                        res = ExtractLabelInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "SWITCH":
                        res = ExtractSwitchInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "GOTO":
                        res = ExtractGoToInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "EFFECT":
                        res = ExtractEffectInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "HELP":
                        res = ExtractHelpInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "HELPSENTENCE":
                        res = ExtractHelpSentenceInfo(ref scenarioDetail, rowInfo);
                        break;

                    case "START":
                    // Start, End and Speak carry no fields beyond the command.
                    case "END":
                    case "SPEAK":
                        break;
                }

                // A failed row ends parsing: that row and the rows after it are not added, and a
                // popup (with the row number in debug builds) sends the player home.
                if (!res)
                {
                    string text = string.Empty;
                    if (PlayData.Instance.isDebugBuild)
                    {
                        text = num.ToString() + "行目の " + scenarioDetail.Command + " に不備があります。";
                    }
                    else
                    {
                        text = "シナリオデータの読込に失敗しました。";
                    }

                    PopupManager.ShowErrorPopup(text, delegate
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    });
                    break;
                }

                m_scenarioData.ScenarioList.Add(scenarioDetail);
                num++;
            }

            // Runs even after a failed row, so an empty result can show this popup in addition to
            // the row error.
            if (m_scenarioData.ScenarioList.Count == 0)
            {
                PopupManager.ShowErrorPopup("シナリオデータの読込に失敗しました。", delegate
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                });
            }

            //全ての処理が正常に変換されたその後処理
            if (res)
            {
                // Counter for file names. It starts at 1 and advances once per visible entry, so
                // names follow the order of visible player lines and choices.
                var count = 1;
                // Rows with voice text that are either Switch rows named CASE or Sentence rows
                // named PLAYER, both compared ignoring case. && binds tighter than ||, which gives
                // exactly these two pairs.
                List<ScenarioData.ScenarioDetails> scenarios = m_scenarioData.ScenarioList.Where(x => !(string.IsNullOrEmpty(x.VoiceText))
                && (x.Command.ToUpper().Equals(ScenarioData.Command.Switch.ToString().ToUpper())
                && x.Name.ToUpper().Equals("CASE") || x.Command.ToUpper().Equals(ScenarioData.Command.Sentence.ToString().ToUpper()) && x.Name.ToUpper().Equals("PLAYER"))).ToList();
                StringBuilder strBuilder = new StringBuilder();
                foreach (ScenarioData.ScenarioDetails item in scenarios)
                {
                    // Only the first occurrence of a VoiceText gets a name; a repeat adds nothing,
                    // but a visible repeat still advances the counter. Example: scenario "S1" with
                    // visible lines A, B, A maps A to "S1_Player_1_w_0" and B to
                    // "S1_Player_2_w_0", and the counter ends at 4.
                    if (!m_playersVoiceDictionary.ContainsKey(item.VoiceText))
                    {
                        strBuilder.Length = 0;
                        // On these platforms or setups, hidden choices get no file name at all.
                        // Otherwise hidden choices are mapped too, using the current counter value
                        // without advancing it.
                        if (PlayData.IsChromeBook() || PlayData.Instance.isOrganization && !PlayData.Instance.isVoiceText || PlayData.IsAndroidOrganization())
                        {
                            strBuilder.AppendFormat("{0}_{1}_{2}", m_scenarioData.Name, "Player", (count.ToString() + "_w_0"));
                            if (item.IsHidden)
                            {
                                Debug.Log("PlayVoiceChecking: " + item.VoiceText + " は非表示選択肢なのでスキップ");
                                continue;
                            }
                            else
                            {
                                m_playersVoiceDictionary.Add(item.VoiceText, strBuilder.ToString());
                                Debug.Log("PlayVoiceChecking: " + m_scenarioData.Name + ", " + m_scenarioData.Player + ", " + count.ToString() + ", " + item.VoiceText + ", " + strBuilder.ToString());
                            }
                        }
                        else
                        {
                            strBuilder.AppendFormat("{0}_{1}_{2}", m_scenarioData.Name, "Player", (count.ToString() + "_w_0"));
                            m_playersVoiceDictionary.Add(item.VoiceText, strBuilder.ToString());
                            Debug.Log("PlayVoiceChecking: " + m_scenarioData.Name + ", " + m_scenarioData.Player + ", " + count.ToString() + ", " + item.VoiceText + ", " + strBuilder.ToString());
                        }
                    }
                    // Only visible entries advance the counter.
                    if (!item.IsHidden)
                    {
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Row: Background;Name;Position. Like every extractor here it reads fields by fixed index
        /// and returns true; a row with fewer fields throws an index exception instead of returning
        /// false.
        /// </summary>
        private bool ExtractBackgroundInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.Position = rowInfo[2];
            return true;
        }

        /// <summary>
        /// Row: Image;Name;Move;Effect;Position. Move is one of In, Out or Move, as handled by
        /// TextureEffect.
        /// </summary>
        private bool ExtractImageInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.Move = rowInfo[2];
            detail.Effect = rowInfo[3];
            detail.Position = rowInfo[4];
            return true;
        }

        /// <summary>
        /// Row: Intro;title text;wait. The intro blocks the scenario only when wait is "1".
        /// </summary>
        private bool ExtractIntroInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        /// <summary>
        /// Row: Char;Name;Motion;Move;Effect;Position;wait. An empty Motion gets a default motion
        /// when the character enters.
        /// </summary>
        private bool ExtractCharaInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.Motion = rowInfo[2];
            detail.Move = rowInfo[3];
            detail.Effect = rowInfo[4];
            detail.Position = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            return true;
        }

        /// <summary>
        /// Row: Sentence;Name;Japanese;English;VoiceText;JuliusText;wait, with an optional eighth
        /// field naming the voice file. A Name of "Player" sends the line to the player's text
        /// area.
        /// </summary>
        private bool ExtractSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.JapaneseText = rowInfo[2];
            detail.EnglishText = rowInfo[3];
            detail.VoiceText = rowInfo[4];
            detail.JuliusText = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            // With only seven fields VoiceFile keeps its default value.
            if (rowInfo.Length >= 8)
            {
                detail.VoiceFile = rowInfo[7];
            }
            return true;
        }

        /// <summary>
        /// Same fields as a Sentence row, then Percentage and a jump Label, with an optional voice
        /// file as field 9. RandomSentenceSpeak sums the Percentage values cumulatively against a
        /// draw between 0 and 1.
        /// </summary>
        private bool ExtractRondomSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.JapaneseText = rowInfo[2];
            detail.EnglishText = rowInfo[3];
            detail.VoiceText = rowInfo[4];
            detail.JuliusText = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            // Parsed with float.Parse, so a non-numeric field throws instead of returning false.
            detail.Percentage = float.Parse(rowInfo[7]);
            detail.Label = rowInfo[8];
            if (rowInfo.Length >= 10)
            {
                detail.VoiceFile = rowInfo[9];
            }
            return true;
        }

        /// <summary>
        /// Row: Label;Name. ScenarioJump finds jump targets by this Name.
        /// </summary>
        private bool ExtractLabelInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            return true;
        }

        /// <summary>
        /// Row: Switch;Name;hidden;Japanese;English;VoiceText;JuliusText;Label;Point;random, with
        /// an optional speechID as field 10. A Name of "Default" marks the skip target. The random
        /// flag of the group's last row decides whether the choices are shuffled.
        /// </summary>
        private bool ExtractSwitchInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.IsHidden = rowInfo[2].Equals("1");
            detail.JapaneseText = rowInfo[3];
            detail.EnglishText = rowInfo[4];
            detail.VoiceText = rowInfo[5];
            detail.JuliusText = rowInfo[6];
            detail.Label = rowInfo[7];
            // Field 9 is read even when field 10 is absent, so every Switch row needs at least ten
            // fields.
            detail.IsRandom = rowInfo[9].Equals("1");
            if (rowInfo.Length >= 11)
            {
                detail.speechID = int.Parse(rowInfo[10]);
            }
            // A Point that is not an integer becomes 0. A Point of exactly "-" also clears
            // addSwitchCntFlag, so the whole group does not add to SwitchCount. Example: a Point
            // of "-" gives 0 points and no count; a Point of "abc" gives 0 and keeps counting.
            if (!int.TryParse(rowInfo[8], out detail.Point)) 
            {
                detail.Point = 0;
                if (rowInfo[8].Equals("-")) 
                {
                    detail.addSwitchCntFlag = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Row: Goto;Label. ExecuteCommand jumps to the Label row with this name.
        /// </summary>
        private bool ExtractGoToInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Label = rowInfo[1];
            return true;
        }

        /// <summary>
        /// Row: Effect;effect name;wait.
        /// </summary>
        private bool ExtractEffectInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Effect = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        /// <summary>
        /// Row: Help;Name;Expression;Motion;Move. A Move of "Out" closes the help window.
        /// </summary>
        private bool ExtractHelpInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.Expression = rowInfo[2];
            detail.Motion = rowInfo[3];
            detail.Move = rowInfo[4];
            return true;
        }

        /// <summary>
        /// Row: HelpSentence;text;wait. The speaker name is fixed here instead of read from the
        /// row.
        /// </summary>
        private bool ExtractHelpSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = "Emmy";
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        /// <summary>
        /// シナリオで使用する Julius 辞書データを読み込み、読み込んだ辞書は一旦すべて無効化する
        /// </summary>
        /// <returns></returns>
        private bool LoadJuliusDictionary()
        {
            // It returns false only when no dictionary loaded and the script has Switch rows.
            // Initialize runs first, so a reload starts from an empty dictionary list.
            bool res = true;
            JuliusManager.Instance.Initialize();

            // Upper bound on the files to try: one per row that has JuliusText. Files are named
            // <scenario>_Dict1, _Dict2 and so on, and loading stops at the first missing number.
            // Example: 6 Julius rows with only Dict1 to Dict3 present loads three dictionaries.
            int num = m_scenarioData.ScenarioList.Where(x => !string.IsNullOrEmpty(x.JuliusText)).ToList().Count;
            var strBuilder = new StringBuilder();
            for (int i = 1; i <= num; i++)
            {
                strBuilder.Length = 0;
                strBuilder.AppendFormat("{0}_Dict{1}", m_scenarioData.Name, i);
                
                if (!JuliusManager.Instance.ExistsDictionaryFile(m_scenarioData.Name, strBuilder.ToString(), m_scenarioType))
                {
                    break;
                }
                
                JuliusManager.Instance.SetDictionary(m_scenarioData.Name, strBuilder.ToString(), m_scenarioType);
                Debug.Log(strBuilder.ToString() + " を辞書登録");
            }

            Debug.Log("ロードした辞書の件数:" + JuliusManager.Instance.GetLoadDictionarys.Count);
            // Loading no dictionary is acceptable only for a script without Switch rows. That case
            // sets isNotSpeak, which makes the End row leave directly.
            if (JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
            {
                // Exact match on "Switch" spelling.
                bool isExist = m_scenarioData.ScenarioList.Where(x => x.Command.Equals(ScenarioData.Command.Switch.ToString())).ToList().Count > 0;
                if (isExist)
                {
                    //辞書が 0 かつ、会話（Switch）があるパターン
                    Debug.Log("ロードできない辞書があった");
                    res = false;
                }
                else
                {
                    isNotSpeak = true;
                }
            }
            else
            {
                //読み込んだ辞書は使用するまで無効にしておく
                for (int i = 0; i < JuliusManager.Instance.GetLoadDictionarys.Count; i++)
                {
                    JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[i]);
                }
            }
            return res;
        }

        public string GetScenarioName()
        {
            return m_scenarioName;
        }

        public ScenarioData GetScenarioData()
        {
            return m_scenarioData;
        }

        public ScenarioData.ScenarioDetails GetScenarioDetails()
        {
            return m_scenarioDetails;
        }

        public Status GetScenarioStatus()
        {
            return m_scenarioStatus;
        }
        /// <summary>
        /// Ignores a request for the current status. Otherwise m_bkStatus takes the status being
        /// left; for example, Speak to Stop leaves m_bkStatus as Speak for Resume.
        /// </summary>
        public void SetStatus(Status st)
        {
            if (m_scenarioStatus == st) return;

            if (m_bkStatus != m_scenarioStatus)
            {
                m_bkStatus = m_scenarioStatus;
            }

            m_scenarioStatus = st;
        }

        /// <summary>
        /// Looks up the file name built during parsing. It returns an empty string when the text
        /// has no entry, and callers treat that as "no sample voice".
        /// </summary>
        public string GetPlayerVoiceFile(string key)
        {
            string res = "";
            Debug.Log("PlayVoiceChecking: ファイル名: " + key + " をサーチ");
            if (m_playersVoiceDictionary.ContainsKey(key))
            {
                res = m_playersVoiceDictionary[key];
                Debug.Log("[" + key + "] に相当するファイル名を取得：" + res);
            }
            else
            {
                Debug.Log("[" + key + "] に相当するファイルがない");
            }
            return res;
        }


        /// <summary>
        /// 0-based index of the dictionary for the current part.
        /// </summary>
        protected int GetJuliusDictIndex()
        {
            return m_juliusIndex;
        }

        /// <summary>
        /// 1-based part number, so dictionary index 0 is part 1. It is used in error entries,
        /// phoneme records, SkipPart and the retire request.
        /// </summary>
        protected int GetSpeakPart()
        {
            return m_juliusIndex + 1;
        }

        public List<ScenarioData.ScenarioDetails> GetChoiceList() { return m_choiceList; }

        /// <summary>
        /// Lets other code set the choice that the next Speak row follows and logs.
        /// </summary>
        public void SetJuliusChoice(ScenarioData.ScenarioDetails value)
        {
            m_juliusChoice = value;
        }

        /// <summary>
        /// On entering Play, the skip button is hidden and the mic display goes back to waiting.
        /// </summary>
        protected virtual void StatusPlayInit()
        {
            Debug.Log("Status : Play");
            m_scenarioCtrl.SkipButtonPreview(false);
            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.justawait, false);
        }

        /// <summary>
        /// Timer for lines that use no recognition. While the flag is down and a play time is set,
        /// it adds frame time and raises the flag once the total reaches the target. With no play
        /// time it raises the flag at once. Example: a target of 5 s at 60 fps ends after about 300
        /// frames.
        /// </summary>
        protected virtual void StatusPlayProccess()
        {
            //Julius使用しないパターン再生時間を計測する
            if (GetScenarioDetails().Command.Equals("Sentence")
                || GetScenarioDetails().Command.Equals("RandomSentenceSpeak")
                || GetScenarioDetails().Command.Equals("HelpSentence"))
            {
                // m_voicePlayTime is zeroed when the timer finishes, so any later frame goes to
                // the immediate-flag branch.
                if (!m_voicePlayEndFlg && m_voicePlayTime > 0.0f)
                {
                    m_deltaTime += Time.deltaTime;
                    if (m_deltaTime >= m_voicePlayTime)
                    {
                        m_voicePlayEndFlg = true;
                        m_voicePlayTime = 0.0f;
                    }
                }
                else
                {
                    m_voicePlayEndFlg = true;
                }
            }
        }

        protected virtual void StatusRecordingInit()
        {
        }

        protected virtual void StatusRecordingProccess()
        {
        }

        /// <summary>
        /// 選択肢の文章が見えている状態
        /// </summary>
        protected virtual void StatusStopInit()
        {
            // Reached on Pause and when choices are waiting. The mic display is reset to waiting.
            Debug.Log("Status : Stop");
            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.justawait, false);
        }

        /// <summary>
        /// While paused, a recognizer that has already finished is closed so it does not keep a
        /// finished session open.
        /// </summary>
        protected virtual void StatusStopProccess()
        {
            if (JuliusManager.GetStatus() == JuliusManager.Status.End)
            {
                JuliusManager.Instance.Exit();
            }
        }

        /// <summary>
        /// Shows the skip button, resets the mic display, and hides the sample voice button in Try
        /// mode. Recognition starts here only when the mic is on; with it off, the push-to-talk
        /// path starts Julius.
        /// </summary>
        protected virtual void StatusSpeakInit()
        {
            m_scenarioCtrl.SkipButtonPreview(true);
            m_scenarioCtrl.SetDefaultMicStatus(false);
            if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
            {
                m_scenarioCtrl.SampleVoiceButtonPreview(false);
            }

            Debug.Log("StatusSpeakInit : isMicOn : " + isMicOn);
            if (isMicOn)
            {
                StartJulius();
            }
        }

        /// <summary>
        /// Follows JuliusManager's status each frame. With the mic on, it updates the mic display
        /// and, at End, judges the attempt if recognition was reached. With the mic off, it offers
        /// the push button when a restart was requested and closes a finished recognizer. Debug
        /// score editing can pick a choice by sentence instead of by voice.
        /// </summary>
        protected virtual void StatusSpeakProccess()
        {
            if (isMicOn)
            {
                switch (JuliusManager.GetStatus())
                {
                    case JuliusManager.Status.Non:
                    case JuliusManager.Status.Initialize:
                    case JuliusManager.Status.Start:
                        break;

                    case JuliusManager.Status.Recognition:
                        // The first Recognition frame marks this attempt for judging and switches
                        // the display to listening.
                        if (m_scenarioCtrl.GetMicStatus() != SolvitraScenarioController.MicStatus.listening)
                        {
                            isJudge = true;
                            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.listening, false);
                        }

                        // While sound is heard the meter cycles 0, 0.1, up to about 1.0, then
                        // starts again from 0.
                        if (JuliusManager.Instance.GetVolume() > 0.0f)
                        {
                            if (m_volumeCnt > 1.0f)
                            {
                                m_volumeCnt = 0.0f;
                            }

                            m_scenarioCtrl.ChangeMicVolume(m_volumeCnt);
                            m_volumeCnt += 0.1f;
                        }

                        break;

                    case JuliusManager.Status.ToEnd:
                        // In auto mode or while paused the display is left unchanged at ToEnd;
                        // auto mode switches to judging at End instead.
                        if (m_scenarioCtrl.IsAutoMode() || m_scenarioCtrl.isPause == true)
                        {
                            break;
                        }

                        m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.judging, false);
                        break;

                    case JuliusManager.Status.End:
                        Debug.Log("-- 音声入力受付終了 --");
                        // Judging runs at most once per attempt because the flag is cleared before
                        // JuliusCheck starts. An End with no Recognition frame just exits Julius.
                        if (isJudge)
                        {
                            isJudge = false;
                            if (m_scenarioCtrl.IsAutoMode())
                            {
                                //Auto モードは表示が変わらないため明示的に変更する
                                m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.judging, false);
                            }

                            //ここで認識単語を認識したかそうでないかの判定
                            StartCoroutine(JuliusCheck(JuliusResult_Callback));
                        }
                        else
                        {
                            JuliusManager.Instance.Exit();
                        }

                        //一時停止ボタンを押していた場合は Push 表示に戻す
                        if (m_scenarioCtrl.isPause == true)
                        {
                            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.push, false);
                            m_scenarioCtrl.isPause = false;
                        }

                        break;
                }
            }
            else
            {
                // Push-to-talk: once Julius is back at Initialize with the waiting display and a
                // restart was requested, the push button reappears. Clearing the flag makes this
                // happen once per request. Auto mode never shows it.
                if (JuliusManager.GetStatus() == JuliusManager.Status.Initialize && m_scenarioCtrl.GetMicStatus() == SolvitraScenarioController.MicStatus.justawait && isRestartPushToTalk
                    && !m_scenarioCtrl.IsAutoMode())
                {
                    this.isRestartPushToTalk = false;
                    m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.push, true);
                }

                // With the mic off, a finished recognizer is closed here and the display goes back
                // to waiting.
                if (JuliusManager.GetStatus() == JuliusManager.Status.End)
                {
                    JuliusManager.Instance.Exit();
                    m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.justawait, false);
                    Debug.Log("Status : SpeakAlways");
                }
            }

            // Debug scoring. With the mic off, a sentence picked in the choice control is judged
            // by DummyJuliusCheck, and a match records the evaluation and resumes the scenario.
            // The pick is cleared after each check, and with the mic on it is always discarded.
            if (PlayData.Instance.isDebugEvalEdit)
            {
                SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();
                if (!isMicOn)
                {
                    if (!string.IsNullOrEmpty(choiceCtrl.DebugSelectSentence))
                    {
                        Debug.Log("SolvitraScenarioManager: デバッグJulius判定: " + choiceCtrl.DebugSelectSentence);
                        if (DummyJuliusCheck(choiceCtrl.DebugSelectSentence))
                        {
                            m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);
                            ReStartScenario();
                        }

                        choiceCtrl.DebugSelectSentence = "";
                    }
                }
                else
                {
                    choiceCtrl.DebugSelectSentence = "";
                }
            }
        }

        /// <summary>
        /// Julius の判定結果を受け取る Callback
        /// </summary>
        /// <param name="result"></param>
        /// <param name="recogText"></param>
        private void JuliusResult_Callback(bool result, string recogText)
        {
            // Keeps the raw recognized text for the organization report written at the Speak row.
            isOrgAnswerText = recogText;
            m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);
            // On a miss, every loaded character plays FAILED_MOTION, the ask-again icon shows, and
            // SetMotion restores the earlier motion. In auto mode listening starts again at once.
            // The coroutine stays stopped, so the same part is asked again.
            if (!result)
            {
                //正解じゃなかったら
                string beforMotion = ModelManager.GetJustBeforeMotionAnime();
                foreach (string name in ModelManager.GetLoadedCharName())
                {
                    ModelManager.ChangeAnimation(name, FAILED_MOTION);
                }
                m_scenarioCtrl.StartCoQestionIconSayagain(false);
                StartCoroutine(SetMotion(beforMotion));
                if (m_scenarioCtrl.IsAutoMode())
                {
                    JuliusManager.Instance.StartJulius(false);
                    StartCoroutine(m_scenarioCtrl.MetaerGage());
                }

                m_scenarioCtrl.SetDefaultMicStatus(false);
                Debug.Log("-- 音声入力受付再開 --");
                return;
            }

            //正解だったら会話のシナリオに即時戻す
            ReStartScenario();
        }

        /// <summary>
        /// Restores the motion that played before the failure and waits for it to finish. Only then
        /// does it tell the controller that Julius may restart, so listening never begins during
        /// the failure animation.
        /// </summary>
        IEnumerator SetMotion(string bkMotion)
        {
            yield return ModelManager.SetMotion(bkMotion);
            yield return ModelManager.WaitAnimEnd();
            m_scenarioCtrl.IsJuliusRestart = true;
        }

        /// <summary>
        /// End locks all buttons, so no pause or skip can act on a finished scenario.
        /// </summary>
        protected virtual void StatusEndInit()
        {
            m_scenarioCtrl.SetButtonInteractable(false);
        }

        protected virtual void StatusEndProccess()
        {
        }

        /// <summary>
        /// Main scenario loop. Each row is tested against every command in turn (these are not
        /// else-if branches), with case-insensitive matching. A jump sets i to the label's index,
        /// so the loop's i++ moves on to the row after the label. At a Switch group the coroutine
        /// stops itself; ReStartScenario resumes it, and it then handles the Speak row that follows
        /// the group, which scores the answer and jumps to the chosen label.
        /// </summary>
        public IEnumerator ExecuteCommand()
        {
            // 会話で話される回数でリセットする
            PlayData.Instance.SpeechCount = 0;

            PlayData.Instance.SwitchCount = 0;

            PlayData.Instance.QuestionCount = 0;

            // The retire request is prepared before any row runs, so quitting at any point can
            // send it.
            m_retire.id = PlayData.Instance.PlayGameInfo.smallItem.id;
            m_retire.lpt = (int)PlayData.Instance.PlayGameInfo.lptMode;

            // SpeakがあるまでScenarioを進める
            for (int i = 0; i < m_scenarioData.ScenarioList.Count; i++)
            {
                //次の Command 実行までの間はデバッグログを非表示にする
                ReleaseDebugLog();

                // Stored in a field because the Play timer and voice replay read the current row.
                m_scenarioDetails = m_scenarioData.ScenarioList[i];
                Debug.Log("★" + m_scenarioDetails.Command.ToLower() + "★");

                // Hook run before every row; it does nothing in this class.
                CommonInitialize();

                if (ScenarioData.Command.BackGround.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    CommandBackGround(m_scenarioDetails);
                }

                // The intro is skipped when IsSolvitraFlag is set. Without the wait flag the title
                // animation runs alongside the following rows.
                if (ScenarioData.Command.Intro.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()) && !(PlayData.Instance.IsSolvitraFlag))
                {
                    if (m_scenarioDetails.IsWait)
                    {
                        yield return StartCoroutine(CommandIntro(m_scenarioDetails));
                    }
                    else
                    {
                        StartCoroutine(CommandIntro(m_scenarioDetails));
                    }
                }

                // Start builds the main UI. Char, Image, Sentence and Switch rows use objects it
                // creates, so Start must come before them.
                if (ScenarioData.Command.Start.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandStart());
                }

                if (ScenarioData.Command.Image.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandImage(m_scenarioDetails));
                }

                if (ScenarioData.Command.Char.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // With IsSolvitraFlag set and character changes allowed, the row's character
                    // becomes the one the player chose. The stored row object itself is renamed,
                    // so later reads of this row see the new name.
                    if (PlayData.Instance.IsSolvitraFlag && !PlayData.Instance.IsNoChangeScenarioChara)
                    {
                        m_scenarioDetails.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
                    }
                    if (m_scenarioDetails.IsWait)
                    {
                        yield return StartCoroutine(CommandChar(m_scenarioDetails));
                    }
                    else
                    {
                        StartCoroutine(CommandChar(m_scenarioDetails));
                    }
                }

                // 通常の台詞
                if (ScenarioData.Command.Sentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Blocks until the line's voice and text timing are done; the wait flag is
                    // handled inside CommandSentence.
                    yield return StartCoroutine(CommandSentence(m_scenarioDetails));
                }

                // ランダムな台詞
                if (ScenarioData.Command.RandomSentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Returns the index of the last RandomSentence row in the run, so the loop
                    // next reaches the row after them, normally RandomSentenceSpeak.
                    i = CommandRandomSentence(m_scenarioDetails, i);
                }

                // ランダムな台詞を話す
                // 確率に沿って台詞を選び、次のシナリオへ進む
                if (ScenarioData.Command.RandomSentenceSpeak.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()) && m_randomList.Count > 0)
                {
                    // Cumulative draw. With shares 0.3, 0.5 and 0.2 and a draw of 0.6, the running
                    // total first reaches or passes 0.6 at 0.8, so index 1 is chosen. If the
                    // shares add up to less than the draw, index 0 is used.
                    int targetIdx = 0;
                    var ratio = 0.0f;
                    var rand = Random.Range(0.0f, 1.0f);

                    for (int j = 0; j < m_randomList.Count; j++)
                    {
                        ratio += m_randomList[j].Percentage;
                        if (rand <= ratio)
                        {
                            targetIdx = j;
                            break;
                        }
                    }

                    yield return StartCoroutine(CommandSentence(m_randomList[targetIdx]));

                    //発話させたら　Label で指定された　遷移先へ行く
                    if (!string.IsNullOrEmpty(m_randomList[targetIdx].Label))
                    {
                        // The jump happens only when the chosen line has a Label; otherwise the
                        // loop simply carries on with the next row.
                        i = ScenarioJump(m_randomList[targetIdx].Label);
                    }
                }

                if (ScenarioData.Command.Switch.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Shows the choices and returns the index of the group's last row, so i now
                    // points at the end of the group.
                    i = CommandSwitch(m_scenarioDetails, i);

                    /* チュートリアルヘルプ表示 */
                    if (GetSpeakPart() == 1 && PlayData.Instance.GetHelpRedisplay(2) == false)
                    {
                        // Only on the first speaking part, and only while GetHelpRedisplay(2) is
                        // false: the buttons stay locked until the how-to popup has closed.
                        m_scenarioCtrl.SetButtonInteractable(false);
                        yield return new WaitForSeconds(0.5f);

                        PopupManager.GetHowToPlayPopup(2);

                        while (PopupManager.IsExistPopUp())
                        {
                            yield return null;
                        }

                        m_scenarioCtrl.SetButtonInteractable(true);
                    }

                    // A fresh phoneme list for this part, replacing the one the previous Speak row
                    // stored.
                    m_phonemeDataList = new List<PhonemeInfo>();

                    // 再開または開始まで待機
                    while (m_scenarioStatus == Status.Stop)
                    {
                        yield return null;
                    }
                    Debug.Log("入力待ち");
                    // Speech training waits in Recording; every other mode waits in Speak, whose
                    // Init starts Julius.
                    if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
                    {
                        SetStatus(Status.Recording);
                    }
                    else
                    {
                        SetStatus(Status.Speak);
                    }

                    // Stops this coroutine itself. Unity ends it at its next yield, at the pause
                    // wait or the frame wait at the bottom of the loop. The enumerator keeps its
                    // place there, so the code below still runs for this group, and
                    // ReStartScenario later continues with the next row.
                    StopCoroutine(m_scenarioCoroutine);

                    Debug.Log("今から発話するパート：" + GetSpeakPart());
                    bool res = false;
                    // Dictionaries are indexed by part. An index at or past the loaded count is
                    // treated as an enabling failure.
                    if (m_juliusIndex >= JuliusManager.Instance.GetLoadDictionarys.Count)
                    {
                        res = false;
                        Debug.Log("ロードした辞書数と発話回数が合わない");
                    }
                    else
                    {
                        //今回の発話に対応する辞書を有効化
                        res = JuliusManager.Instance.EnableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
                        List<string> changeTailMarginTexts = new List<string>();
                        List<ScenarioData.ScenarioDetails> choiseList = GetChoiceList();
                        // Tail margin and long-input rejection are tuned to the expected
                        // sentences, using every choice's English text or the single one. The list
                        // is kept so calllback_MicModeChange can apply it again when the mic mode
                        // changes.
                        bool isAuto = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;

                        if (choiseList.Count() > 1)
                        {
                            foreach (ScenarioData.ScenarioDetails item in choiseList)
                            {
                                changeTailMarginTexts.Add(item.EnglishText);
                            }
                            this.changeTailMarginTexts.Clear();
                            this.changeTailMarginTexts = changeTailMarginTexts;
                            JuliusManager.Instance.ChangeTailmargin(changeTailMarginTexts, isAuto);
                            JuliusManager.Instance.ChangeRejectLong(isAuto);
                        }
                        else
                        {
                            this.changeTailMarginTexts.Clear();
                            this.changeTailMarginTexts.Add(choiseList[0].EnglishText);
                            JuliusManager.Instance.ChangeTailmargin(choiseList[0].EnglishText, isAuto);
                            JuliusManager.Instance.ChangeRejectLong(isAuto);
                        }
                    }

                    // Both SetStatus calls happen in the same frame, so Update only sees Stop, and
                    // m_bkStatus ends as End. The error entry holds the part number and 1, and
                    // FatalError runs when the popup calls back.
                    if (!res)
                    {
                        SetStatus(Status.End);
                        SetStatus(Status.Stop);
                        int[] errorData = new int[2] { GetSpeakPart(), 1 };
                        PlayData.Instance.GameResult.errorList.Add(errorData);

                        PopupManager.ShowErrorPopup("Julius辞書の有効化に失敗しました。", FatalError);

                    }
                }

                // Part number taken before the jump below, because ScenarioJump recomputes
                // m_juliusIndex. The organization report therefore uses the part just answered.
                int speakID = GetSpeakPart();
                // Speak row, reached only after ReStartScenario resumes the loop. Julius is closed
                // and this part's dictionary disabled. After one second the scenario jumps to the
                // default label when skipped, or otherwise to the matched choice's Label, and that
                // choice is logged as a player line.
                if (ScenarioData.Command.Speak.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("音声入力後再開");
                    JuliusManager.Instance.Exit();

                    if (JuliusManager.Instance.GetLoadDictionarys.Count > m_juliusIndex)
                    {
                        //使った辞書を無効にする
                        JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
                    }
                    else
                    {
                        PopupManager.ShowErrorPopup("発話の数とJulius辞書の数が一致しません。", FatalError);
                    }

                    // isSkipがtrueだったら次の遷移先はデフォルトのジャンプ先にする
                    yield return new WaitForSeconds(1.0f);

                    // The skip state is copied before isSkip is cleared, because the scoring below
                    // still needs to know about the skip.
                    var tempSkip = isSkip;
                    if (isSkip)
                    {
                        Debug.Log("isSkip");
                        i = ScenarioJump(m_defaultChoice);
                        isSkip = false;
                        ScenarioData.ScenarioDetails choiceItem = m_choiceList.Find(x => x.Label.Equals(m_defaultChoice));
                        if (choiceItem != null)
                        {
                            choiceItem.Name = "Player";
                            AddLog(choiceItem);
                        }
                        else
                        {
                            PopupManager.ShowErrorPopup("デフォルト遷移先が見つかりませんでした。", FatalError);
                        }
                    }
                    else
                    {
                        // Waits for the controller's evaluation display to finish before jumping
                        // on.
                        yield return new WaitWhile(() => m_scenarioCtrl.IsEvaluating);
                        i = ScenarioJump(m_juliusChoice.Label);
                        //ここから発話内容のログ埋め込み
                        m_juliusChoice.Name = "Player";
                        AddLog(m_juliusChoice);
                    }

                    Debug.Log("Skip " + isSkip + ":m_choiceList : " + m_choiceList);

                    /* 団体の時は正解のある問題数をカウントする */
                    if (PlayData.Instance.isOrganization)
                    {
                        Debug.Log("団体カウント");
                        // A single-choice part counts only when that choice is worth 100. A
                        // multi-choice part counts when any choice is worth 100. The count is
                        // raised before the error records below read it.
                        if (m_choiceList.Count == 1)
                        {
                            Debug.Log("☆☆問題のチョイスが一個だった！！");
                            //正解を見つける
                            if (m_choiceList[0].Point == 100)
                            {
                                Debug.Log("団体: 単数: 100点");
                                isOrgSpeakCnt++;
                            }
                        }
                        else
                        {
                            ScenarioData.ScenarioDetails rechoice = null;
                            for (int j = 0; j < m_choiceList.Count; j++)
                            {
                                if (m_choiceList[j].Point == 100)
                                {
                                    rechoice = m_choiceList[j];
                                    break;
                                }
                            }

                            if (rechoice != null)
                            {
                                Debug.Log("ErrorCnt Up" + isOrgSpeakCnt);
                                isOrgSpeakCnt++;
                            }

                        }
                    }

                    // Outside organization play, a non-skipped answer under 100 points becomes an
                    // error record. The record pairs the chosen texts with the first 100-point
                    // choice and is only made when such a choice exists.
                    if (PlayData.Instance.isOrganization == false)
                    {
                        if (!tempSkip)
                        {
                            if (m_juliusChoice.Point == 100)
                            {
                                Debug.Log("100 点の時も何もしない");
                            }
                            else
                            {
                                Debug.Log("m_choiceList " + m_choiceList);
                                ScenarioData.ScenarioDetails rechoice = null;
                                for (int j = 0; j < m_choiceList.Count; j++)
                                {
                                    if (m_choiceList[j].Point == 100)
                                    {
                                        rechoice = m_choiceList[j];
                                        break;
                                    }
                                }

                                if (rechoice != null)
                                {
                                    Debug.Log("PlayData.Instance.GameResult.orgPlayError " + PlayData.Instance.GameResult.orgPlayError);
                                    Debug.Log("ErrorCnt " + isOrgSpeakCnt);

                                    OrgPlayError error = new OrgPlayError();
                                    error.Id = m_juliusChoice.speechID;
                                    error.answerEn = rechoice.EnglishText;
                                    error.answerJp = rechoice.JapaneseText;
                                    error.errorEn = m_juliusChoice.EnglishText;
                                    error.errorJp = m_juliusChoice.JapaneseText;
                                    error.score = m_juliusChoice.Point;
                                    error.isNo = isOrgSpeakCnt;
                                    error.VoiceText = rechoice.VoiceText;
                                    PlayData.Instance.GameResult.orgPlayError.Add(error);
                                }
                            }

                        }
                    }
                    else
                    {
                        // Organization play writes one question record per part: a 1 or 0 for
                        // correct, the question (the Japanese text, or a base text when it is
                        // empty), the correct English, the answer, the recognized text and the
                        // part number.
                        Debug.Log("☆★★START");
                        Debug.Log("m_choiceList.Count = " + m_choiceList.Count);
                        for (var k = 0; k < m_choiceList.Count; k++)
                        {
                            Debug.Log("m_choiceList[" + k + "].JapaneseText = " + m_choiceList[k].JapaneseText);
                            Debug.Log("m_choiceList[" + k + "].EnglishText = " + m_choiceList[k].EnglishText);
                            Debug.Log("m_choiceList[" + k + "].JuliusText = " + m_choiceList[k].JuliusText);
                            Debug.Log("m_choiceList[" + k + "].Point = " + m_choiceList[k].Point);
                            Debug.Log("m_choiceList[" + k + "].VoiceText = " + m_choiceList[k].VoiceText);
                        }
                        if (m_juliusChoice != null)
                        {
                            Debug.Log("m_juliusChoice.JapaneseText = " + m_juliusChoice.JapaneseText);
                            Debug.Log("m_juliusChoice.EnglishText = " + m_juliusChoice.EnglishText);
                            Debug.Log("m_juliusChoice.JuliusText = " + m_juliusChoice.JuliusText);
                            Debug.Log("m_juliusChoice.Point = " + m_juliusChoice.Point);
                            Debug.Log("m_juliusChoice.VoiceText = " + m_juliusChoice.VoiceText);
                        }

                        Debug.Log("☆★★ENDE");

                        var inputStatus = 0;            //0:不正解  1：正解
                        var questionText = "";              //問題文
                        var correctText = "";
                        var answerText = "";              //回答文
                        var setError = new OrgPlayError();
                        int topIdx = -1;
                        // For INTERVIEW and SIMULATION, topIdx is the first 100-point choice, or
                        // -1 when there is none. Example: points 40, 100, 0 give topIdx 1; points
                        // 40, 50 give -1.
                        if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW ||
                            PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION)
                        {
                            // 100点の選択肢の位置を取っています
                            for (topIdx = 0; topIdx < m_choiceList.Count; topIdx++)
                            {
                                if (m_choiceList[topIdx].Point == 100)
                                {
                                    break;
                                }
                            }
                            if (topIdx == m_choiceList.Count)
                            {
                                topIdx = -1;
                            }
                        }
                        Debug.Log("★★★InterviewPointTopIdx=" + topIdx);

                        bool isRecogText = false;
                        // A skipped part is always counted as wrong. In INTERVIEW and SIMULATION a
                        // record is written only when a 100-point choice exists; the other cases
                        // take the question from the first choice.
                        if (tempSkip)
                        {
                            inputStatus = 0;
                            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION ||
                                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
                            {
                                questionText = "";
                                correctText = "";

                                if (topIdx > -1)
                                {
                                    questionText = m_choiceList[topIdx].JapaneseText;
                                    if (string.IsNullOrEmpty(questionText))
                                    {
                                        questionText = DefineText.QUESTION_TEXT_BASE;
                                    }
                                    correctText = m_choiceList[topIdx].EnglishText;

                                    isRecogText = true;
                                }

                            }
                            else
                            {
                                questionText = m_choiceList[0].JapaneseText;
                                if (string.IsNullOrEmpty(questionText))
                                {
                                    questionText = DefineText.QUESTION_TEXT_BASE;
                                }
                                correctText = m_choiceList[0].EnglishText;

                                isRecogText = true;
                            }
                            answerText = DefineText.ANSWER_TEXT_SKIP;
                        }
                        else
                        {
                            // Answered part: rechoice is the first 100-point choice, or null when
                            // there is none.
                            Debug.Log("m_choiceList " + m_choiceList);
                            ScenarioData.ScenarioDetails rechoice = null;
                            for (int j = 0; j < m_choiceList.Count; j++)
                            {
                                if (m_choiceList[j].Point == 100)
                                {
                                    rechoice = m_choiceList[j];
                                    break;
                                }
                            }

                            if (m_juliusChoice != null)
                            {
                                // A matched answer under 100 points is also kept as an error
                                // record, as long as a correct choice exists to compare it with.
                                if (m_juliusChoice.Point != 100 && rechoice != null)
                                {
                                    Debug.Log("PlayData.Instance.GameResult.orgPlayError " + PlayData.Instance.GameResult.orgPlayError);
                                    Debug.Log("ErrorCnt " + isOrgSpeakCnt);

                                    setError.Id = m_juliusChoice.speechID;
                                    setError.answerEn = rechoice.EnglishText;
                                    setError.answerJp = rechoice.JapaneseText;
                                    setError.errorEn = m_juliusChoice.EnglishText;
                                    setError.errorJp = m_juliusChoice.JapaneseText;
                                    setError.score = m_juliusChoice.Point;
                                    setError.isNo = isOrgSpeakCnt;
                                    setError.VoiceText = rechoice.VoiceText;
                                    PlayData.Instance.GameResult.orgPlayError.Add(setError);
                                }

                                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION ||
                                    PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
                                {
                                    if (rechoice != null)
                                    {
                                        // INTERVIEW accepts any positive score as correct, while
                                        // SIMULATION needs exactly 100. Example: a 50-point answer
                                        // is correct in an interview, but in a simulation it is
                                        // wrong, and the question and correct text come from the
                                        // 100-point choice instead.
                                        if (((m_juliusChoice.Point > 0) && (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)) ||
                                            ((m_juliusChoice.Point == 100) && (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION)))
                                        {
                                            inputStatus = 1;
                                            questionText = m_juliusChoice.JapaneseText;//問題文
                                            if (string.IsNullOrEmpty(questionText))
                                            {
                                                questionText = DefineText.QUESTION_TEXT_BASE;
                                            }
                                            correctText = m_juliusChoice.EnglishText;
                                            answerText = correctText;
                                        }
                                        else
                                        {
                                            inputStatus = 0;
                                            questionText = rechoice.JapaneseText;//問題文
                                            if (string.IsNullOrEmpty(questionText))
                                            {
                                                questionText = DefineText.QUESTION_TEXT_BASE;
                                            }
                                            correctText = rechoice.EnglishText;
                                            answerText = m_juliusChoice.EnglishText;

                                            // An empty answer, or one containing
                                            // DefineText.PHWORD, is reported as unrecognizable
                                            // instead of as its text.
                                            if (string.IsNullOrEmpty(answerText))
                                            {
                                                answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                            }
                                            else if (answerText.Contains(DefineText.PHWORD))
                                            {
                                                Debug.Log(string.Format(DefineText.PHWORD_LOG, answerText));
                                                answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                            }
                                        }

                                        isRecogText = true;
                                    }
                                }
                                else
                                {
                                    // Every other content case treats any matched answer as
                                    // correct and reports its own texts.
                                    inputStatus = 1;
                                    questionText = m_juliusChoice.JapaneseText;//問題文
                                    if (string.IsNullOrEmpty(questionText))
                                    {
                                        questionText = DefineText.QUESTION_TEXT_BASE;
                                    }
                                    correctText = m_juliusChoice.EnglishText;
                                    answerText = "";

                                    // inputStatus was just set to 1, so answerText always becomes the
                                    // English text of the chosen answer.
                                    if (inputStatus == 1)
                                    {
                                        answerText = correctText;
                                    }
                                    else
                                    {
                                        answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                    }
                                    isRecogText = true;
                                }
                            }
                            else
                            {
                                // No match: the answer is counted wrong and reported as
                                // unrecognizable. The question comes from the 100-point choice in
                                // INTERVIEW and SIMULATION, or from the first choice otherwise.
                                inputStatus = 0;

                                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION ||
                                    PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
                                {
                                    questionText = "";
                                    correctText = "";

                                    if (topIdx > -1)
                                    {
                                        questionText = m_choiceList[topIdx].JapaneseText;
                                        if (string.IsNullOrEmpty(questionText))
                                        {
                                            questionText = DefineText.QUESTION_TEXT_BASE;
                                        }
                                        correctText = m_choiceList[topIdx].EnglishText;

                                        isRecogText = true;
                                    }
                                }
                                else
                                {
                                    questionText = m_choiceList[0].JapaneseText;
                                    if (string.IsNullOrEmpty(questionText))
                                    {
                                        questionText = DefineText.QUESTION_TEXT_BASE;
                                    }
                                    correctText = m_choiceList[0].EnglishText;

                                    isRecogText = true;
                                }

                                answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            }
                        }

                        // When raw recognized text exists it replaces the answer. Its converted
                        // form is checked, and if that is empty or contains PHWORD the answer is
                        // reported as unrecognizable again.
                        if (isRecogText)
                        {
                            string userAnsText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            if (!string.IsNullOrEmpty(isOrgAnswerText))
                            {
                                answerText = isOrgAnswerText;
                                userAnsText = PlayData.ConvertUserSpeekingConstString(answerText);
                                if (string.IsNullOrEmpty(userAnsText))
                                {
                                    // うまく取れてませんやり直し
                                    answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                                else if (userAnsText.Contains(DefineText.PHWORD))
                                {
                                    Debug.Log(string.Format(DefineText.PHWORD_LOG, answerText));
                                    answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                            }
                            Debug.LogFormat("ユーザー発話結果=" + answerText);
                            Debug.LogFormat("Julius認識テキスト=" + userAnsText);

                            PlayData.Instance.AddORGQuestionInfo(inputStatus, questionText, correctText, answerText, userAnsText, speakID);
                            Debug.Log("★正解・不正解フラグ = " + inputStatus);
                            Debug.Log("★問題テキスト = " + questionText);
                            Debug.Log("★正解テキスト = " + correctText);
                            Debug.Log("★回答テキスト = " + answerText);
                            Debug.Log("★Julius認識テキスト = " + userAnsText);
                            Debug.Log("★発話パート = " + speakID);

                        }
                    }

                    //回答を終了したので、isOrgAnswerText を "" にする
                    isOrgAnswerText = "";

                    // Copies this part's phoneme records into PlayData. An entry with no phoneme
                    // text costs one extra frame but is still added.
                    if (m_phonemeDataList.Count > 0)
                    {
                        foreach (PhonemeInfo info in m_phonemeDataList)
                        {

                            //判定なしシナリオのSkipでもPhoneme格納
                            if (string.IsNullOrEmpty(info.phoneme))
                            {
                                yield return null;
                            }

                            PlayData.Instance.AddPhonemeInfo(info);
                            Debug.Log("音素を追加 part:" + info.part + " 正解:" + info.isCorrect);
                        }
                    }

                    // The layout type follows the visible choice count; counts outside 1 to 3 keep
                    // TYPE_1P.
                    SolvitraChoiceControl.CHOICE_TYPE choiceType = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                    switch (m_notHiddenChoiceList.Count)
                    {
                        case 1:
                            choiceType = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                            break;
                        case 2:
                            choiceType = SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P;
                            break;
                        case 3:
                            choiceType = SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P;
                            break;
                    }

                    // ここは退場させないとダメ
                    yield return new WaitForSeconds(0.5f);

                    // The hint message and the choices leave before the loop moves on to the jump
                    // target, so the next lines start on a clear screen.
                    m_scenarioCtrl.ExitQuestMessage();

                    SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();
                    yield return StartCoroutine(choiceCtrl.ChoiceOut(choiceType));
                    choiceCtrl.ChoiceSelect("non");
                }

                // Goto: the loop continues at the row after the label.
                if (ScenarioData.Command.Goto.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    i = ScenarioJump(m_scenarioDetails.Label);
                }

                if (ScenarioData.Command.Help.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandHelp(m_scenarioDetails));
                }

                if (ScenarioData.Command.HelpSentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandHelpSentence(m_scenarioDetails));
                }

                // End sets the status directly, leaving m_bkStatus unchanged. A scenario without
                // speech goes home at once. Otherwise the end animation plays only when
                // IsSolvitraFlag is off and no part was skipped, and then EndScenario releases
                // resources and runs EndConnect.
                if (ScenarioData.Command.End.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    m_scenarioStatus = Status.End;

                    if (isNotSpeak) //会話ない場合
                    {
                        m_scenarioCoroutine = null;
                        yield return Release();
                        PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;   //ページトップからの表示に使う
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                        yield break;
                    }

                    if (!(PlayData.Instance.IsSolvitraFlag) && PlayData.Instance.SkipPart == 0) 
                    {
                        yield return QuestEndEffect();
                    }

                    m_scenarioCoroutine = null;
                    StartCoroutine(EndScenario());
                    yield break;
                }

                // ポーズしていたら再開までカウントストップ
                while (GetScenarioStatus() == Status.Stop)
                {
                    // While paused the loop waits here, so no new row starts until the status
                    // leaves Stop.
                    yield return null;
                }

                // Every row takes at least one frame, which lets Update see status changes between
                // rows.
                yield return null;
            }
        }

        /// <summary>
        /// Looks the background up in Config by name and creates or reuses its object under Main.
        /// It is placed by the named Position, or at the origin with scale 1 and depth 0. The
        /// texture and rect are then replaced with m_backGround's texture, a fixed 750×422 size and
        /// anchored y 456, whatever the position said.
        /// </summary>
        private void CommandBackGround(ScenarioData.ScenarioDetails scenarioDetail)
        {
            ScenarioData.BackGround bg = m_scenarioData.Config.BackGrounds.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (bg == null)
            {
                ShowDebugLog("背景定義が見つかりませんでした。");
                return;
            }

            // Objects are named "BG_" plus the definition name, so a second row with the same name
            // reuses the first object.
            GameObject backGroundObj = CreateTextureObject(TextureObjectType.BackGround, "BG_" + bg.Name, bg.FileName, transform.Find("Main").transform);

            ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
            if (pos != null)
            {
                backGroundObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
                backGroundObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                backGroundObj.transform.SetSiblingIndex(pos.Depth);
            }
            else
            {
                backGroundObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                backGroundObj.transform.localScale = new Vector3(1f, 1f, 1f);
                backGroundObj.transform.SetSiblingIndex(0);
            }

            backGroundObj.GetComponent<RawImage>().texture = m_backGround.texture;
            RectTransform rect = backGroundObj.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(750f, 422f);
            (rect.transform as RectTransform).anchoredPosition = new Vector2(0, 456f);
        }

        private IEnumerator CommandImage(ScenarioData.ScenarioDetails scenarioDetail)
        {
            ScenarioData.Image img = m_scenarioData.Config.Images.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (img == null)
            {
                ShowDebugLog("画像定義が見つかりませんでした。");
                yield break;
            }

            // Images go into the character container when it exists and under the main object
            // before that.
            GameObject imageObj = CreateTextureObject(TextureObjectType.Image, "IMG_" + img.Name, img.FileName, m_charImageObjects != null ? m_charImageObjects.transform : m_mainObj.transform);

            yield return StartCoroutine(TextureEffect(imageObj, scenarioDetail.Move, scenarioDetail.Effect, scenarioDetail.Position));
        }

        /// <summary>
        /// Returns an existing child with the same name if there is one, so a repeated row reuses
        /// it without loading the texture again. A new object gets a RawImage sized to the texture;
        /// a missing texture shows the debug notice and leaves the image without a texture. A null
        /// parent falls back to this object.
        /// </summary>
        private GameObject CreateTextureObject(TextureObjectType inType, string name, string fileName, Transform parent)
        {
            if (parent == null)
            {
                parent = transform;
            }

            GameObject texObj = null;
            Transform exists = parent.Find(name);
            if (exists == null)
            {
                texObj = new GameObject();
                texObj.name = name;
                texObj.transform.SetParent(parent);
                Texture tex = null;

                switch (inType)
                {
                    case TextureObjectType.BackGround:
                        tex = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;

                    case TextureObjectType.Image:
                        if(PlayData.Instance.isQuestDebug)
                        {
                            tex = DataManager.Instance.GetScenarioTextureImageDebug(GetScenarioName(), fileName,m_scenarioType);
                        }
                        else
                        {
                            tex = DataManager.Instance.GetScenarioTextureImage(GetScenarioName(), fileName,m_scenarioType);
                        }
                        break;

                    default:
                        tex = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;
                }

                // In debug builds a missing texture only shows a notice; the object is still
                // created and returned.
                if (tex == null)
                {
                    ShowDebugLog("画像が取得できませんでした。");
                }

                texObj.AddComponent<RawImage>().texture = tex;
                if (tex != null)
                {
                    texObj.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.width, tex.height);
                }
            }
            else
            {
                texObj = exists.gameObject;
            }

            return texObj;
        }

        /// <summary>
        /// Animates an image by its move kind. In fades in over 0.5 s and can slide from a screen
        /// edge. Out fades out, slides if an effect is set, and destroys the object. Move slides to
        /// a named position. Unknown effects fall back to None. Each frame moves by one tenth of
        /// the sum of the distances from zero.
        /// </summary>
        public IEnumerator TextureEffect(GameObject imageObj, string imageMove, string imageEffect, string imagePosition)
        {
            // Only effects listed in Config are used; anything else acts as None, which means no
            // slide.
            string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(imageEffect));
            if (effect == null) effect = "None";
            ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(imagePosition));

            float moveSpeed = 0f;
            float startPos = 0f;
            float endPos = 0f;

            switch (imageMove)
            {
                case "In":
                    // アルファ値の初期化（初期化しないとアルファ値が0であるときにアニメーションが行われないので）
                    imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0);
                    // 0.5秒でふわっと画像を浮かび上がらせる
                    imageObj.gameObject.GetComponent<RawImage>().CrossFadeAlpha(1, 0.5f, false);

                    if (pos != null)
                    {
                        imageObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                        imageObj.transform.SetSiblingIndex(pos.Depth);
                        endPos = pos.CenterX;

                        switch (effect)
                        {
                            case "GoLeft":
                                // Starts half a canvas width right of centre. Example: canvas
                                // width 750 and target x -100 give start 375 and a speed of (375 +
                                // 100) / 10 = 47.5, so about ten frames.
                                startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2; // 画像の開始位置
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
                                moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10; // 画像が移動する速さ

                                while (startPos >= endPos)
                                {
                                    imageObj.transform.Translate(-moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;

                            case "GoRight":
                                // Mirror of GoLeft: starts half a canvas width left of centre and
                                // moves right until it reaches the target.
                                startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2 * -1; // 画像の開始位置
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
                                moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10; // 画像が移動する速さ
                                while (startPos < endPos)
                                {
                                    imageObj.transform.Translate(moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;
                        }

                        // Snaps to the exact target after the slide overshoots, or places the
                        // image directly when no slide ran.
                        imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
                    }

                    // Waits for the fade to reach full alpha even when no position was found.
                    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() < 1f)
                    {
                        yield return null;
                    }
                    break;

                case "Out":
                    if (imageObj != null)
                    {
                        imageObj.GetComponent<RawImage>().CrossFadeAlpha(0, 0.5f, false);

                        if (effect.Equals("None"))
                        {
                            while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                            {
                                yield return null;
                            }
                        }
                        else
                        {
                            // Out slides from the current x at a speed based on the current x and
                            // half the canvas width, in the effect's direction, for as long as the
                            // fade lasts, whatever distance that covers.
                            startPos = imageObj.transform.localPosition.x; // 画像の開始位置
                            endPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
                            moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10; // 画像が移動する速さ

                            while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                            {
                                switch (effect)
                                {
                                    case "GoLeft":
                                        imageObj.transform.Translate(-moveSpeed, 0, 0);
                                        break;

                                    case "GoRight":
                                        imageObj.transform.Translate(moveSpeed, 0, 0);
                                        break;
                                }
                                yield return null;
                            }
                        }

                        Destroy(imageObj.gameObject);
                    }
                    break;

                case "Move":
                    // Move does nothing when the position is unknown or the image is already at
                    // the target x. An effect other than GoLeft or GoRight also leaves the image
                    // where it is.
                    if (imageObj != null && pos != null && imageObj.transform.localPosition.x != pos.CenterX)
                    {
                        startPos = imageObj.transform.localPosition.x; // 画像の開始位置
                        endPos = pos.CenterX;
                        moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10; // 画像が移動する速さ
                        switch (effect)
                        {
                            case "GoLeft":
                                while (startPos >= endPos)
                                {
                                    imageObj.transform.Translate(-moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;

                            case "GoRight":
                                while (startPos < endPos)
                                {
                                    imageObj.transform.Translate(moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;
                        }
                    }
                    break;
            }
            yield return null;
        }

        /// <summary>
        /// Shows the place title. It loads the layout prefab under Main, styles and fills the text,
        /// pastes its textures, and adds a black filter at 30% alpha. It then plays the wait
        /// animation and the out animation in turn before freeing the prefab.
        /// </summary>
        public virtual IEnumerator CommandIntro(ScenarioData.ScenarioDetails scenarioDetail)
        {
            GameObject title = ResourceAccessor.GetPrefab("root_place_title_layout_root", transform.Find("Main").transform);
            titleText = title.GetComponentInChildren<Text>(true);
            FontUpdate();
            titleText.text = scenarioDetail.JapaneseText;
            LayoutUGUIRuntime runtime = title.GetComponent<LayoutUGUIRuntime>();
            yield return StartCoroutine(SetTexture(runtime, m_titleTexUVFilePack));

            GameObject obj = new GameObject();
            obj.transform.SetParent(title.transform, false);
            obj.name = "blackFilter";
            // The filter is anchored to the title's full area with no offsets, so it covers the
            // whole title rect.
            obj.AddComponent<Image>().color = new Color(0, 0, 0, 0.3f);

            RectTransform r = obj.GetComponent<RectTransform>();
            r.anchorMin = new Vector2(0f, 0f);
            r.anchorMax = new Vector2(1f, 1f);
            r.offsetMin = new Vector2(0f, 0f);
            r.offsetMax = new Vector2(0f, 0f);
            // As the first sibling, the filter draws behind the title's own content.
            obj.transform.SetAsFirstSibling();

            AbsoluteLayout abs = runtime.Layout.Root;
            abs.StartAllAnimGoStop("st_wait_k01", "st_stop");
            while (abs.IsPlayingAll())
            {
                yield return null;
            }

            abs.StartAllAnimGoStop("go_out", "st_out");
            while (abs.IsPlayingAll())
            {
                yield return null;
            }
            ResourceAccessor.Clear("root_place_title_layout_root");
            Destroy(title.gameObject);
        }

        /// <summary>
        /// Builds the main UI from m_mainPrefab and caches its three controllers. The AudioSource
        /// added here is the one PlayVoiceChecking plays sample voices through. It starts the entry
        /// animation of every sub-layout except the button set, waits 0.5 s, creates the character
        /// container, sets the speaker name and then enters Play.
        /// </summary>
        public virtual IEnumerator CommandStart()
        {
            m_mainObj = Instantiate(m_mainPrefab);
            m_mainObj.transform.SetParent(transform.Find("Main"), false);
            gameObject.AddComponent<AudioSource>();
            m_textControl = m_mainObj.GetComponentInChildren<TextControl>(true);
            m_choiceControl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>(true);
            m_scenarioCtrl = m_mainObj.GetComponent<SolvitraScenarioController>();
            m_scenarioCtrl.SkipButtonPreview(false);
            m_scenarioCtrl.SpeekTextClear();
            // Changing the mic mode applies the stored tail margin texts again.
            m_scenarioCtrl.Callback_MicModeChange = calllback_MicModeChange;
            m_scenarioCtrl.SetCharaSpeakObj(!PlayData.Instance.IsNoChangeScenarioChara);

            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay && PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
            {
                m_scenarioCtrl.MenuButtonPreview(false);
            }

            AbsoluteLayout abs = m_mainObj.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for (int idx = 0; idx < abs.viewCount; ++idx)
            {
                ViewBase v = abs[idx];
                if (v is AbsoluteLayout && !(v.ID.Equals("tbl_btnset")))
                {
                    abs[idx].StartAnimGoStopFrame(2, 10);
                }
            }
            yield return new WaitForSeconds(0.5f);

            m_charImageObjects = new GameObject();
            m_charImageObjects.name = "charImageObjects";
            m_charImageObjects.transform.SetParent(m_mainObj.transform, false);
            m_charImageObjects.transform.SetAsFirstSibling();

            // Speaker name: with fixed characters, the first row that has a Name; otherwise the
            // character the player chose.
            var defaultSentence = m_scenarioData.ScenarioList.FirstOrDefault(x => !string.IsNullOrEmpty(x.Name));
            if (PlayData.Instance.IsNoChangeScenarioChara)
            {
                m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), defaultSentence.Name);
            }
            else
            {
                m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), PlayData.GetCharName(SetPlayCharName(PlayData.Instance.m_playCharacterID)));
            }
            SetStatus(Status.Play);
        }

        /// <summary>
        /// Initializes the layout with the pack's UV data and gives it one extra frame if it is not
        /// ready yet. It then pastes the pack's textures and turns on updating.
        /// </summary>
        protected IEnumerator SetTexture(LayoutUGUIRuntime runtime, TexUVFilePack texUVFilePack)
        {
            runtime.Initialize(new[] { texUVFilePack.CreateUvManager() });

            if (!(runtime.IsReady))
            {
                yield return null;
            }

            LayoutUGUIRuntime.TextureSet[] textureSetArray = runtime.CollectUseTextureSet(new[] { texUVFilePack });
            runtime.PasteTexture(textureSetArray);
            runtime.IsUpdate = true;
        }

        /// <summary>
        /// Handles a character row by its Move value. IN creates the model if it is not present,
        /// OUT moves it away, MOVE slides it to another position, and any other value only changes
        /// the motion. Characters are found as "&lt;Name&gt;Render" under the character container,
        /// so a Char row needs the Start row to have run first.
        /// </summary>
        private IEnumerator CommandChar(ScenarioData.ScenarioDetails scenarioDetail)
        {
            Transform charObj = m_charImageObjects.transform.Find(scenarioDetail.Name + "Render");

            string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(scenarioDetail.Effect));
            if (effect == null) effect = "None";
            float pos = 0;
            float posY = 0;

            switch (scenarioDetail.Move.ToUpper())
            {
                case "IN":
                    // A character already on stage is left as it is, motion included.
                    if (charObj != null) yield break;
                    GameObject newChar = ModelManager.LoadAndCreateTexture(scenarioDetail.Name);
                    GameObject live2dChar = ModelManager.GetLive2DObject(scenarioDetail.Name);
                    // Some models get a fixed vertical offset on their Live2D object, chosen by
                    // name.
                    if (live2dChar != null)
                    {
                        if (scenarioDetail.Name == "John")
                        {
                            live2dChar.transform.localPosition = new Vector3(live2dChar.transform.localPosition.x, -0.3f, live2dChar.transform.localPosition.z);
                        }
                        if (scenarioDetail.Name == "Geppetto")
                        {
                            live2dChar.transform.localPosition = new Vector3(live2dChar.transform.localPosition.x, 0.9f, live2dChar.transform.localPosition.z);
                        }
                        if (scenarioDetail.Name == "Daniel")
                        {
                            live2dChar.transform.localPosition = new Vector3(live2dChar.transform.localPosition.x, 0.5f, live2dChar.transform.localPosition.z);
                        }
                    }
                    if (newChar == null)
                    {
                        PopupManager.ShowErrorPopup("Live2Dモデルのロードに失敗しました");
                        yield break;
                    }

                    charObj = newChar.transform;

                    if (m_charImageObjects != null)
                    {
                        charObj.SetParent(m_charImageObjects.transform, true);
                    }
                    else
                    {
                        charObj.SetParent(m_mainObj.transform, true);
                    }

                    // The model is reset to the origin with scale 1 before the named position is
                    // applied, and stays there if no position matches.
                    charObj.SetSiblingIndex(0);
                    charObj.localPosition = new Vector3(0f, 0f, 0f);
                    charObj.localScale = new Vector3(1f, 1f, 1f);

                    CharMoveControl moveCtrl = charObj.gameObject.AddComponent<CharMoveControl>();
                    ScenarioData.Position position = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));

                    if (position != null)
                    {
                        pos = position.CenterX;

                        // 演習はキャラクターの位置を変更
                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            posY = position.CenterY;
                            // In Solvitra play characters are raised 210 units above the
                            // configured position.
                            posY += 210.0f;
                        }
                        // GoLeft and GoRight start the model half its own width right or left of
                        // centre. CharMoveControl then moves it to CenterX.
                        switch (effect.ToUpper())
                        {
                            case "GOLEFT":
                                pos = charObj.GetComponent<RectTransform>().sizeDelta.x / 2;
                                break;

                            case "GORIGHT":
                                pos = charObj.GetComponent<RectTransform>().sizeDelta.x / 2 * -1;
                                break;
                        }

                        // 演習はキャラクターの位置を変更
                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            charObj.transform.localPosition = new Vector2(pos, posY);
                        }
                        else
                        {
                            charObj.transform.localPosition = new Vector2(pos, position.CenterY);
                        }

                        charObj.transform.localScale = new Vector2(position.ScaleX, position.ScaleY);
                        charObj.SetSiblingIndex(position.Depth);

                        // A move runs only when the start differs from CenterX or the effect is
                        // Fade; otherwise the model simply appears in place.
                        if (pos != position.CenterX || effect != null && effect.ToUpper().Equals("FADE"))
                        {
                            moveCtrl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.In, charObj.localPosition.x, position.CenterX);

                            if (scenarioDetail.IsWait)
                            {
                                yield return StartCoroutine(moveCtrl.MoveMonitoring());
                            }
                            else
                            {
                                StartCoroutine(moveCtrl.MoveMonitoring());
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                    {
                        if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                        {
                            PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                        }
                    }
                    else
                    {
                        // Without a motion the model gets a default motion.
                        ModelManager.ChangeAnimation(scenarioDetail.Name, "F01W01");
                    }

                    m_scenarioCtrl.SetCharacterName();

                    break;

                case "OUT":
                    if (charObj == null) yield break;
                    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                    {
                        ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion);
                    }

                    // The OUT target is one full width left (GoLeft) or right (GoRight); with
                    // neither effect the target is x 0.
                    switch (effect.ToUpper())
                    {
                        case "GOLEFT":
                            pos = charObj.GetComponent<RectTransform>().sizeDelta.x * -1;
                            break;

                        case "GORIGHT":
                            pos = charObj.GetComponent<RectTransform>().sizeDelta.x;
                            break;
                    }

                    // Uses the CharMoveControl that IN attached, so OUT only works on models
                    // created by a Char IN row.
                    charObj.GetComponent<CharMoveControl>().SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Out, charObj.localPosition.x, pos);

                    if (scenarioDetail.IsWait)
                    {
                        yield return StartCoroutine(charObj.GetComponent<CharMoveControl>().MoveMonitoring());
                    }
                    else
                    {
                        StartCoroutine(charObj.GetComponent<CharMoveControl>().MoveMonitoring());
                    }

                    break;

                case "MOVE":
                    if (charObj == null) yield break;
                    ScenarioData.Position targetPos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
                    if (targetPos != null)
                    {
                        charObj.transform.localScale = new Vector2(targetPos.ScaleX, targetPos.ScaleY);
                        charObj.SetSiblingIndex(targetPos.Depth);
                        // Scale and depth change every time; the slide runs only when x differs.
                        if (charObj.localPosition.x != targetPos.CenterX)
                        {
                            CharMoveControl charMove = charObj.GetComponent<CharMoveControl>();
                            charMove.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Move, charObj.localPosition.x, targetPos.CenterX);

                            if (scenarioDetail.IsWait)
                            {
                                yield return StartCoroutine(charMove.MoveMonitoring());
                            }
                            else
                            {
                                StartCoroutine(charMove.MoveMonitoring());
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                    {
                        if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                        {
                            PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                        }
                    }

                    break;

                // Any other Move value changes the motion only, waiting for the animation when the
                // wait flag is set. A missing character shows an error popup.
                default:
                    if (charObj != null)
                    {
                        if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                        {
                            if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                            {
                                PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                            }
                            else
                            {
                                if (scenarioDetail.IsWait)
                                    yield return StartCoroutine(ModelManager.WaitAnimEnd());
                            }
                        }
                    }
                    else
                    {
                        PopupManager.ShowErrorPopup("キャラの移動制御が設定されていません。");
                    }

                    break;
            }
        }

        /// <summary>
        /// For a named non-player speaker it shows the name, the English text (or "SOUND ONLY" in
        /// Try mode) and the Japanese text, and plays the voice through that character's
        /// AudioSource. Player lines and unnamed rows put the Japanese text in the lower area
        /// instead. The line is then logged, and the method waits until StatusPlayProccess raises
        /// the end flag.
        /// </summary>
        public virtual IEnumerator CommandSentence(ScenarioData.ScenarioDetails scenarioDetail)
        {
            if (!string.IsNullOrEmpty(scenarioDetail.Name) && !("Player".Equals(scenarioDetail.Name)))
            {
                m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));

                if (!string.IsNullOrEmpty(scenarioDetail.EnglishText))
                {
                    if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                    {
                        m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                    }
                    else
                    {
                        // Without Japanese text the English is shown larger through SetNoVoice,
                        // and with IsSolvitraFlag the Japanese line is hidden. With Japanese text
                        // it is shown again.
                        if (string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                        {
                            //日本語がない場合は英語を大きめに表示
                            m_textControl.SetNoVoice(scenarioDetail.Name);
                            Debug.Log("CommandSentence(): 日本語なし");
                            if (PlayData.Instance.IsSolvitraFlag)
                            {
                                m_scenarioCtrl.GetUpperTalkTextJp().gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            if (PlayData.Instance.IsSolvitraFlag)
                            {
                                m_scenarioCtrl.GetUpperTalkTextJp().gameObject.SetActive(true);
                            }
                        }
                        m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), scenarioDetail.EnglishText);
                    }
                }

                if (PlayData.Instance.LPTMode != PlayData.LPT.Try)
                {
                    if (!string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                    {
                        m_scenarioCtrl.GetUpperTalkTextJp().text = scenarioDetail.JapaneseText;
                    }
                    else
                    {
                        m_scenarioCtrl.GetUpperTalkTextJp().text = "";
                    }
                }

                // m_voicePlayTime stays 0 unless the voice played successfully, and that chooses
                // the text-based wait below.
                bool isSucceeded = false;
                m_voicePlayTime = 0.0f;
                AudioSource fromSE = ModelManager.GetAudioSource(scenarioDetail.Name);
                if (fromSE == null)
                {
                    ShowDebugLog("キャラの音源を取得できませんでした。");
                }
                else
                {
                    scenarioDetailVoiceFile = scenarioDetail.VoiceFile;
                    yield return VoiceManager.PlayVoice(GetScenarioName(), scenarioDetail.VoiceFile, m_scenarioType, scenarioDetail.Name, scenarioDetail.VoiceText, fromSE, (bool result) =>
                    {
                        isSucceeded = result;
                    });

                    if (isSucceeded)
                    {
                        m_voicePlayTime = VoiceManager.GetPlayTime();
                    }
                }
            }
            else
            {
                m_choiceControl.ChoiceSelect("00");
                m_textControl.SetText(m_scenarioCtrl.GetUnderTalkText(), scenarioDetail.JapaneseText);
            }

            AddLog(scenarioDetail);

            // プレイヤーの演出終了まで待機
            m_deltaTime = 0.0f;
            m_voicePlayEndFlg = false;
            bool isVoicePlus = false;
            // Extra wait in seconds: 2 by default, or the organization setting in organization
            // play.
            float delTime = 2;

            if (PlayData.Instance.isOrganization)
            {
                delTime = PlayData.Instance.isOrgTextWaitDeltaTime;
            }

            // With a voice, the timer target is its length plus 2 s, and if the text finishes
            // later the extra wait is added after it. Without a voice, the target is the text end
            // plus the extra wait. Example: a 1 s voice with text ending at 4 s waits 3 s, then
            // for the text, then 2 s more.
            if (m_voicePlayTime > 0.0f)
            {
                m_voicePlayTime = m_voicePlayTime + 2.0f;

                //テキストの表示終了時間の方が長い場合は、表示終了後に待機時間を追加する
                if (m_voicePlayTime < m_textControl.GetPreviewEndTime())
                {
                    isVoicePlus = true;
                }
            }
            else
            {
                m_voicePlayTime = (m_textControl.GetPreviewEndTime() + delTime);
            }

            // StatusPlayProccess raises this flag. It only counts while the status is Play and the
            // current row is a Sentence, RandomSentenceSpeak or HelpSentence.
            while (!m_voicePlayEndFlg)
            {
                yield return null;
            }

            // Also waits for the text's own display to finish, in case it runs longer than the
            // timer.
            yield return m_textControl.MonitorTransEnd();

            if (isVoicePlus)
            {
                yield return new WaitForSeconds(delTime);
            }

            // Waitがある場合はアニメーション終了まで待機
            if (scenarioDetail.IsWait)
            {
                // With the wait flag, it also waits for any move of this model, looked up directly
                // under the main object.
                Transform charTrans = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
                if (charTrans != null)
                {
                    yield return StartCoroutine(charTrans.GetComponent<CharMoveControl>().MoveMonitoring());
                }
            }
        }

        /// <summary>
        /// Collects this row and every directly following RandomSentence row into m_randomList,
        /// then returns the index of the last one. Example: if rows 10 to 12 are RandomSentence, it
        /// returns 12.
        /// </summary>
        private int CommandRandomSentence(ScenarioData.ScenarioDetails scenarioDetail, int idx)
        {
            m_randomList = new List<ScenarioData.ScenarioDetails>();
            m_randomList.Add(scenarioDetail);

            // Exact spelling compare, so only rows written as "RandomSentence" extend the run.
            while (ScenarioData.Command.RandomSentence.ToString().Equals(m_scenarioData.ScenarioList[idx + 1].Command))
            {
                idx++;
                scenarioDetail = m_scenarioData.ScenarioList[idx];
                m_randomList.Add(scenarioDetail);
            }

            return idx;
        }

        /// <summary>
        /// Gathers a run of Switch rows into m_choiceList, notes and then removes the Default row,
        /// and can shuffle the choices or mask words in Practice mode. It shows the visible choices
        /// with a layout for 1, 2 or 3 of them and returns the index of the run's last row.
        /// SwitchCount goes up only if no row in the run had "-" as its point.
        /// </summary>
        protected virtual int CommandSwitch(ScenarioData.ScenarioDetails scenarioDetail, int idx)
        {
            // Counting starts from the first row's flag, and each later row is AND-ed in.
            var addSwitchCountFlg = scenarioDetail.addSwitchCntFlag;
            //Switch命令はひとまとめで受ける
            m_choiceList.Clear();
            m_choiceList.Add(scenarioDetail);

            while (ScenarioData.Command.Switch.ToString().Equals(m_scenarioData.ScenarioList[idx + 1].Command))
            {
                idx++;
                scenarioDetail = m_scenarioData.ScenarioList[idx];

                // デフォルトの遷移先
                if (scenarioDetail.Name.ToUpper().Equals("DEFAULT"))
                {
                    m_defaultChoice = scenarioDetail.Label;
                }
                // A single "-" row anywhere in the run turns counting off for the whole group.
                addSwitchCountFlg &= scenarioDetail.addSwitchCntFlag;
                m_choiceList.Add(scenarioDetail);
            }

            // ここでDefaultを除外
            m_choiceList = m_choiceList.FindAll(x => !x.Name.ToUpper().Equals("DEFAULT"));

            // ランダムフラグがあれば選択肢の並びをランダムにする
            if (scenarioDetail.IsRandom)
            {
                // The random flag comes from the run's last row. Each position swaps with a random
                // position over the whole list.
                for (int i = 0; i < m_choiceList.Count; i++)
                {
                    ScenarioData.ScenarioDetails switchInfo = m_choiceList[i];
                    int j = UnityEngine.Random.Range(0, m_choiceList.Count);
                    m_choiceList[i] = m_choiceList[j];
                    m_choiceList[j] = switchInfo;
                }
            }

            if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)
            {
                for (int i = 0; i < m_choiceList.Count; i++)
                {
                    string[] wordList = m_choiceList[i].EnglishText.Split(' ');
                    // Words are split on single spaces, so double spaces produce empty words,
                    // which count toward the total.
                    double maskCount = Math.Ceiling(wordList.Length * RATIO);
                    int[] randomInts = new int[(int)maskCount];

                    if (maskCount <= 1)
                    {
                        randomInts[0] = 0;
                    }
                    else
                    {
                        for (int j = 0; j < randomInts.Length; j++)
                        {
                            bool sameCheck = false;
                            int num = 0;
                            while (!sameCheck)
                            {
                                num = UnityEngine.Random.Range(0, wordList.Length);
                                // Draws again until the index is not already in randomInts, so no
                                // word is masked twice.
                                if (randomInts.IndexOf(num) < 0)
                                {
                                    randomInts[j] = num;
                                    sameCheck = true;
                                }
                            }
                        }
                    }

                    // 一文字以上の文をアンダーバーに変換
                    foreach (int num in randomInts)
                    {
                        string hiddenText = "";
                        for (int j = 0; j < wordList[num].Length; j++)
                        {
                            hiddenText = hiddenText + "_";
                        }
                        wordList[num] = hiddenText;
                    }

                    string convertText = "";

                    foreach (string word in wordList)
                    {
                        convertText = convertText + word + " ";
                    }

                    m_choiceList[i].EditEnglishText = convertText.TrimEnd();
                }
            }

            SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();
            // The visible list is taken after shuffling, so displayed order and recognition order
            // come from the same shuffle.
            m_notHiddenChoiceList = m_choiceList.FindAll(x => !x.IsHidden);

            // 選択肢に非表示にする選択肢があればヒントチャットを表示
            if (m_choiceList.Count != m_notHiddenChoiceList.Count)
            {
                m_scenarioCtrl.ShowQuestMessage();
            }
            // A debug flag shows the hint message even when no choice is hidden.
            if (PlayData.Instance.DebugHiddenChoice && m_choiceList.Count == m_notHiddenChoiceList.Count) 
            {
                m_scenarioCtrl.ShowQuestMessage();
            }

            if (choiceCtrl != null)
            {
                isPartSkip = false;

                // Each layout selects its choice set, starts its entry animation without waiting,
                // and fills in the texts.
                switch (m_notHiddenChoiceList.Count)
                {
                    case 1:
                        choiceCtrl.ChoiceSelect("01");
                        StartCoroutine(choiceCtrl.ChoiceIn(SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P));
                        choiceCtrl.SetChoiceText(SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P, m_notHiddenChoiceList);
                        break;
                    case 2:
                        choiceCtrl.ChoiceSelect("02");
                        StartCoroutine(choiceCtrl.ChoiceIn(SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P));
                        choiceCtrl.SetChoiceText(SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P, m_notHiddenChoiceList);
                        break;
                    case 3:
                        choiceCtrl.ChoiceSelect("03");
                        StartCoroutine(choiceCtrl.ChoiceIn(SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P));
                        choiceCtrl.SetChoiceText(SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P, m_notHiddenChoiceList);
                        break;
                }

                // More than three visible choices is a script error: a popup and then a return
                // home.
                if (m_notHiddenChoiceList.Count > 3)
                {
                    PopupManager.ShowErrorPopup("シナリオ不備が見つかりました。\nホームに戻ります。", () =>
                    {
                        PopupManager.ReleasePopup();
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    });
                }
                // In organization play, every Switch group counts as one question.
                if (PlayData.Instance.isOrganization)
                {
                    PlayData.Instance.QuestionCount++;
                }

                if (addSwitchCountFlg) PlayData.Instance.SwitchCount++;
            }

            return idx;
        }

        /// <summary>
        /// A Move of "Out" closes the help window and waits for it to close. Any other value sets
        /// the help character's name, expression and motion without waiting.
        /// </summary>
        public virtual IEnumerator CommandHelp(ScenarioData.ScenarioDetails scenarioDetail)
        {
            if (scenarioDetail.Move == "Out")
            {
                yield return StartCoroutine(m_scenarioCtrl.EmmyWindow(false));
            }
            else
            {
                Debug.Log("エミーの動作:" + scenarioDetail.Name + "/" + scenarioDetail.Expression + "/" + scenarioDetail.Motion);
                m_scenarioCtrl.SetEmmyMotion(scenarioDetail.Name, scenarioDetail.Expression, scenarioDetail.Motion);
            }
        }

        /// <summary>
        /// Shows the help text and holds for its display time plus 1.5 s, counted by
        /// StatusPlayProccess, then logs the text.
        /// </summary>
        public virtual IEnumerator CommandHelpSentence(ScenarioData.ScenarioDetails scenarioDetail)
        {
            Debug.Log("エミーの言葉：" + scenarioDetail.JapaneseText);
            m_textControl.SetText(m_scenarioCtrl.GetEmmyText(), scenarioDetail.JapaneseText);

            // プレイヤーの演出終了まで待機
            m_deltaTime = 0.0f;
            m_voicePlayEndFlg = false;
            // The Play timer only counts while the status is Play, so a pause extends this hold.
            m_voicePlayTime = m_textControl.GetPreviewEndTime() + 1.5f;
            while (!m_voicePlayEndFlg)
            {
                yield return null;
            }
            AddLog(scenarioDetail);
        }

        /// <summary>
        /// Judges the last utterance. It takes the top recognition result (upper-cased and
        /// trimmed), waits for the recognizer's RecEnd time, and matches against every choice's
        /// JuliusText through Whisper or Julius. A found index sets m_juliusChoice and records
        /// pronunciation, impression, fluency and the choice's points. A miss clears
        /// m_juliusChoice, counts the failure and sets Score to -1. The callback gets whether a
        /// choice matched, along with the raw text.
        /// </summary>
        public IEnumerator JuliusCheck(System.Action<bool, string> resultCallback = null)
        {
            string _recogText = "";

            JuliusResult juliusResult = JuliusManager.Instance.GetResult();

            juliusResult.ClearWaveFile();

            // 認識結果
            if (juliusResult.isPass2.Count() > 0)
            {
                // Only the first second-pass result is used; with none, the raw text stays empty.
                _recogText = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log("JuliusCheck:ユーザー発話結果=" + _recogText);

            // 音素を含めた認識が完了するまで待機
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                // The answer list is only built after the full recognition, phonemes included, has
                // finished.
                yield return null;
            }

            // 正解リスト作成
            List<string> _answerList = new List<string>();
            // Built from m_choiceList, so a returned index also points into that list, hidden
            // choices included.
            foreach (ScenarioData.ScenarioDetails item in m_choiceList)
            {
                _answerList.Add(item.JuliusText);
            }
            //ここで正解判定のロジック切り分け
            // （Whisper判定の場合でも音素は取得しておく）
            PhonemeInfo _phonemeInfo = null;
            int ret = 0;
            // Whisper judging always collects phonemes and passes both the Whisper text and the
            // Julius text to CheckAnser. Julius judging collects phonemes only when isPhonemeSend
            // is set.
            if (PlayData.Instance.IsUseWhisper)//Whisper判定時
            {
                _phonemeInfo = new PhonemeInfo();
                _phonemeInfo.part = GetSpeakPart();
                yield return juliusResult.GetPhoneme((string r) => { _phonemeInfo.phoneme = r; });

                yield return whisperConnection.WhisperRequest(JuliusManager.Instance.GetResult().GetRecordingFilePath(), _answerList);
                ret = whisperConnection.CheckAnser(_answerList, whisperConnection.WhisperText, _recogText);
            }
            else 
            {
                if (isPhonemeSend) 
                {
                    _phonemeInfo = new PhonemeInfo();
                    _phonemeInfo.part = GetSpeakPart();
                    yield return juliusResult.GetPhoneme((string r) => { _phonemeInfo.phoneme = r; });
                }
                ret = juliusResult.CheckAnser(_answerList);
            }

            // 発話終了時間が取得できていなかった場合
            if (juliusResult.GetEventTime(JuliusResult.EventTime.SpeechStop).Equals(DateTime.MinValue))
            {

                Debug.Log(String.Format("JuliusResult.EventTime.SpeechStop：{0}, DateTime.MinValue{1}", juliusResult.GetEventTime(JuliusResult.EventTime.SpeechStop), DateTime.MinValue));

                Debug.Log("Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
                // Without a SpeechStop time the attempt counts as no match, whatever text was
                // recognized.
                ret = -1;
            }

            // いずれかの選択肢に該当したかどうかの判定
            if (ret >= 0)
            { 
                //choice用
                m_juliusChoice = m_choiceList[ret];

                // Only the matched choice stays on screen; the other choices are hidden.
                Debug.Log("「" + m_juliusChoice.EnglishText + "」を選択 index = " + ret);

                SolvitraChoiceControl.CHOICE_TYPE type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                switch (m_notHiddenChoiceList.Count)
                {
                    case 1:
                        type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                        break;
                    case 2:
                        type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P;
                        break;
                    case 3:
                        type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P;
                        break;
                }
                m_mainObj.GetComponentInChildren<SolvitraChoiceControl>().HideOtherChoice(type, m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);

                // Pronunciation is scored against the matched choice's JuliusText.
                var pronunciation = juliusResult.GetPronunciation(m_juliusChoice.JuliusText);
                var impression = juliusResult.GetImpression();
                var fluency = 0.0f;
                var voiceFilePlayTime = 0.0f;
                bool voiceFilePlayTimeGot = false;

                //ボイスファイルの名前から再生時間の取得
                string playerVoiceFileName = GetPlayerVoiceFile(m_juliusChoice.VoiceText);
                // Fluency needs a reference length: the sample voice clip. If no file name is
                // mapped, it estimates 0.08 s per character for text with spaces and 0.15 s for
                // text without. Example: "Nice to meet you" has 16 characters, giving 1.28 s.
                if (string.IsNullOrEmpty(playerVoiceFileName))
                {
                    PopupManager.ShowErrorPopup("判定用英文が設定されていません。");
                    //判定用の音声がない場合は文字数から再生時間を算出して流暢さを出す
                    float baistTime = (GetChoiceList()[ret].EnglishText.Contains(" ")) ? 0.08f : 0.15f;
                    // The estimate reads GetChoiceList()[ret], the same entry as m_juliusChoice.
                    voiceFilePlayTime = GetChoiceList()[ret].EnglishText.Length * baistTime;
                    Debug.LogFormat("サンプル音声ファイルの再生時間(文字数 * {0})：{1}", baistTime, voiceFilePlayTime);
                    voiceFilePlayTimeGot = true;
                }
                else
                {
                    AudioClip playerVoice = DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), playerVoiceFileName, m_scenarioType);
                    if (playerVoice != null)
                    {

                        voiceFilePlayTime = playerVoice.length;
                        voiceFilePlayTimeGot = true;
                        Debug.Log("サンプル音声ファイルの再生時間：" + voiceFilePlayTime);
                    }
                }

                // If neither the clip nor the estimate gave a length, it creates a text-to-speech
                // file, where that is allowed, and uses the length of the loaded clip; if loading
                // fails the length stays 0.
                if (!voiceFilePlayTimeGot && PlayData.Instance.isVoiceText && !PlayData.IsChromeBook() && !(PlayData.IsAndroidOrganization()))
                {
                    VoiceText.CreateVoiceFile(m_scenarioData.Player, m_juliusChoice.VoiceText, "play");
                    // ボイスファイルパスからファイル読込み実行
                    using UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip("file://" + VoiceText.GetVoiceFilePath(), UnityEngine.AudioType.WAV);

                    www.SendWebRequest();
                    while (www.isDone == false)
                    {
                        yield return null;
                    }

                    // ボイスファイルパスからclipを取得
                    if (www.error == null)
                    {
                        AudioClip AudioBuf = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(www);
                        voiceFilePlayTime = AudioBuf.length;
                    }

                    Debug.Log("流暢採点用の音声ファイルの再生時間をVoiceTextから取得：" + voiceFilePlayTime);
                }

                //流暢さを出す用
                fluency = juliusResult.GetFluency(voiceFilePlayTime);

                // ポイントを取る方
                int scenarioPoint = m_juliusChoice.Point;

                Debug.Log("JuliusCheck(): 発話：" + pronunciation + " 印象：" + impression + " 流暢：" + fluency + " 会話：" + m_juliusChoice.Point + " 会話ポイント：" + scenarioPoint);

                // QuestResultを保存
                PlayData.Instance.SetQuestResult(pronunciation, impression, fluency, scenarioPoint);

                // A matched answer replaces any earlier record for the same part with one marked
                // correct.
                if (_phonemeInfo != null)
                {
                    _phonemeInfo.isCorrect = true;
                    PhonemeInfo mistake = PlayData.Instance.CheckMistakeInfo(m_phonemeDataList, _phonemeInfo.part);
                    if (mistake != null)
                    {
                        m_phonemeDataList.Remove(mistake);
                    }
                    m_phonemeDataList.Add(_phonemeInfo);
                }
            }
            else
            {
                Debug.Log("どの選択肢にも該当しない");

                // Counts every miss in the scene, including attempts without SpeechStop.
                m_failedCount++;

                // From the third miss on, the skip button is enabled.
                if (m_failedCount >= 3)
                {
                    m_scenarioCtrl.SkipButtonStateChange(true);
                }

                if (_phonemeInfo != null) 
                {
                    // Reference length for a miss: the sample voice of the choice with the
                    // shortest VoiceText, or a text-to-speech file of that text.
                    float voiceFilePlayTime = 0.0f;
                    //文字列が一番短い選択肢の音声の長さを再生時間として使う
                    var selectId = "";
                    // Ties keep the earlier choice, because only a strictly shorter text replaces
                    // the current pick.
                    foreach (ScenarioData.ScenarioDetails choiceItem in m_choiceList)
                    {
                        if (string.IsNullOrEmpty(selectId) || selectId.Length > choiceItem.VoiceText.Length)
                        {
                            selectId = choiceItem.VoiceText;
                        }
                    }
                    var complColored = false;
                    string playerVoiceFileName = GetPlayerVoiceFile(selectId);
                    if (!string.IsNullOrEmpty(playerVoiceFileName))
                    {
                        AudioClip playerVoice = DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), playerVoiceFileName, m_scenarioType);
                        if (playerVoice != null)
                        {
                            voiceFilePlayTime = playerVoice.length;
                            complColored = true;
                        }

                    }

                    if (!complColored && PlayData.Instance.isVoiceText)
                    {
                        VoiceText.CreateVoiceFile(m_scenarioData.Player, selectId, "play");
                        // ボイスファイルパスからファイル読込み実行
                        using UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip("file://" + VoiceText.GetVoiceFilePath(), UnityEngine.AudioType.WAV);

                        www.SendWebRequest();
                        while (www.isDone == false)
                        {
                            yield return null;
                        }

                        // ボイスファイルパスからclipを取得
                        if (www.error == null)
                        {

                            AudioClip AudioBuf = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(www);
                            voiceFilePlayTime = AudioBuf.length;
                        }

                    }

                    // Stores the miss's phonemes only when the recording is long enough compared
                    // with the reference length.
                    yield return CheckPlayTime(_phonemeInfo, voiceFilePlayTime);
                }

                // A miss clears the choice, so the callback's flag is false and the Speak row
                // cannot jump yet.
                m_juliusChoice = null;
                PlayData.Instance.Score = -1f;
            }

            //判定結果をコールバック
            //trueで会話は継続処理
            //falseでやり直し再開処理
            resultCallback(m_juliusChoice != null, _recogText);
        }

        /// <summary>
        /// After a one-second wait, compares the recorded phonemes' play time with playTime. A pass
        /// replaces the oldest stored record with this one; a fail drops it, leaving the list
        /// unchanged.
        /// </summary>
        IEnumerator CheckPlayTime(PhonemeInfo info, float playTime)
        {
            yield return new WaitForSeconds(1.0f);
            bool condition = false;
            yield return JuliusManager.Instance.GetResult().CheckPhonemePlayTime(playTime, () => { condition = true; }, () => { condition = false; });

            Debug.Log("再生時間チェック: " + condition);
            if (!condition)
            {
                Debug.Log("発話音声の再生時間が短すぎるので破棄");
            }
            else
            {
                // Removing index 0 first keeps the list to the most recent failed attempt once one
                // has been stored.
                if (m_phonemeDataList.Count > 0) 
                {
                    m_phonemeDataList.RemoveAt(0);//以前発話したデータを消しておく
                }
                m_phonemeDataList.Add(info);
            }
        }

        /// <summary>
        /// Scans from the first row for a Label row with this Name and counts the Speak rows before
        /// it into m_juliusIndex. Example: a label after two Speak rows gives index 2, which is
        /// part 3. If the scan reaches the last row without finding the label, a popup sends the
        /// player home and the stopping index is returned.
        /// </summary>
        private int ScenarioJump(string value)
        {
            bool result = false;
            m_juliusIndex = 0;
            ScenarioData.ScenarioDetails scenarioDetail;

            int j = 0;
            while (!result)
            {
                // The last row is never examined, so a target label must not be the final row.
                if (j < m_scenarioData.ScenarioList.Count - 1)
                {
                    scenarioDetail = m_scenarioData.ScenarioList[j];
                    if (ScenarioData.Command.Label.ToString().Equals(scenarioDetail.Command) && scenarioDetail.Name.Equals(value))
                    {
                        result = true;
                    }
                    else
                    {
                        if (scenarioDetail.Command.Equals(ScenarioData.Command.Speak.ToString()))
                        {
                            m_juliusIndex++;
                            Debug.Log("Julius辞書の参照インデックスを加算");
                        }
                        j++;
                    }
                }
                else
                {
                    string errorMsg = "";
                    if (PlayData.Instance.isDebugBuild)
                    {
                        errorMsg = "遷移先のLabelが見つかりませんでした。";
                    }
                    else
                    {
                        errorMsg = "シナリオ不備が見つかりました。\nホームに戻ります。";
                    }

                    PopupManager.ShowErrorPopup(errorMsg, () =>
                    {
                        PopupManager.ReleasePopup();
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    });

                    result = true;
                }
            }

            // The caller assigns this to the loop index, and the loop's i++ then runs the row
            // after the label.
            return j;
        }

        /// <summary>
        /// Releases resources, then runs the subclass's end request.
        /// </summary>
        public IEnumerator EndScenario()
        {
            yield return Release();
            yield return EndConnect();
        }

        /// <summary>
        /// Hook for the end-of-scenario request; it does nothing in this class.
        /// </summary>
        protected virtual IEnumerator EndConnect()
        {
            yield return null;
        }

        /// <summary>
        /// After the release, debug quests go back to the debug scene and all others go home.
        /// </summary>
        public IEnumerator EndErrorScenario()
        {
            yield return Release();

            if (PlayData.Instance.isQuestDebug)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
            }
            else
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// Frees popups, Live2D models, the text-to-speech file and the scenario asset bundle, in
        /// that order, then clears Julius and waits until it reports Non.
        /// </summary>
        public IEnumerator Release()
        {
            PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");
            ModelManager.AllUnLoadLive2DModel();
            Debug.Log("Live2Dモデル破棄完了");
            VoiceText.EndVoiceTextFile();
            Debug.Log("VoiceText終了");
            DataManager.Instance.UnloadScenarioAssetBundle();
            Debug.Log("シナリオJsonのAssetBundleをUnload");
            yield return WaitJuliusClear();
        }

        private IEnumerator WaitJuliusClear()
        {
            JuliusManager.Instance.Clear();
            // Clear always ends in Non, so the release counts as finished when Julius reports Non.
            while (JuliusManager.GetStatus() != JuliusManager.Status.Non)
            {
                yield return null;
            }

            Debug.Log("Julius解放完了");
        }

        public virtual void CommonInitialize() { }

        /// <summary>
        /// Set outside this class to ask StatusSpeakProccess to show the push button once Julius is
        /// back at Initialize.
        /// </summary>
        public bool isRestartPushToTalk;
        /// <summary>
        /// Returns to Play and restarts the stored ExecuteCommand enumerator where it stopped, so
        /// the next row handled is the Speak row after the choices. The controller flags are set
        /// afterwards for its own restart and correct display.
        /// </summary>
        public void ReStartScenario()
        {
            m_scenarioCtrl.isRestartJulius = false;
            SetStatus(Status.Play);
            // Starting the stored enumerator continues it; starting a new ExecuteCommand would run
            // the script from the first row again.
            StartCoroutine(m_scenarioCoroutine);
            m_scenarioCtrl.IsJuliusRestart = true;
            m_scenarioCtrl.IsCorrect = true;
        }

        /// <summary>
        /// Pauses without a sound effect and plays the sample voice of a visible choice through
        /// this object's AudioSource, then waits until playback stops. btnIndex indexes
        /// m_notHiddenChoiceList, the order shown on screen.
        /// </summary>
        public IEnumerator PlayVoiceChecking(int btnIndex)
        {
            bool result = false;

            yield return Pause(false);

            string voiceName = GetPlayerVoiceFile(m_notHiddenChoiceList[btnIndex].VoiceText);
            yield return VoiceManager.PlayVoice(GetScenarioName(), voiceName, m_scenarioType, PlayData.Instance.GetSampleVoiceActor(), m_notHiddenChoiceList[btnIndex].VoiceText, GetComponent<AudioSource>(), (res) => { result = res; });
            if (result)
            {
                while (this.GetComponent<AudioSource>().isPlaying)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Starts listening and the controller's input meter together.
        /// </summary>
        public void StartJulius()
        {
            JuliusManager.Instance.StartJulius(false);
            StartCoroutine(m_scenarioCtrl.MetaerGage());
            Debug.Log("-- 音声入力受付開始 --");
        }

        /// <summary>
        /// Acts only while Julius is starting or recognizing. Input is blocked by disabling the
        /// EventSystem until Julius reports Initialize, then unblocked.
        /// </summary>
        public IEnumerator StopJulius()
        {
            if (JuliusManager.GetStatus() == JuliusManager.Status.Start
                || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                m_eventSystem.enabled = false;
                Debug.Log("■ Juliusを停止 ■");
                JuliusManager.Instance.Stop(false);
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
                Debug.Log("■ julius停止完了 ■: " + m_scenarioCtrl.IsClick);
                m_eventSystem.enabled = true;
            }
            yield return null;
        }

        /// <summary>
        /// Plays the quest-end animation on top of every other UI element, waits for it to finish,
        /// then frees the prefab.
        /// </summary>
        private IEnumerator QuestEndEffect()
        {
            GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform.Find("Main").transform);
            goodWork.transform.SetAsLastSibling();

            var questEnd = goodWork.GetComponent<QuestEndAnimation>();
            while (questEnd.IsPlaying())
            {
                yield return null;
            }

            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
        }

        public GameObject Get_CharImageObjects()
        {
            return m_charImageObjects;
        }

        /// <summary>
        /// Debug judging. It disables the current dictionary, picks the first visible choice whose
        /// English text equals the sentence exactly, hides the other choices, and records the debug
        /// scores with that choice's points. When nothing matches it returns false and records
        /// nothing.
        /// </summary>
        public bool DummyJuliusCheck(string sentence)
        {
            JuliusManager.Instance.GetResult().ClearWaveFile();//waveファイルは不要にしておく
            JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);

            //choice用
            if(m_notHiddenChoiceList.Where(x => x.EnglishText.Equals(sentence)).ToList().Count > 0)
            {
                m_juliusChoice = m_notHiddenChoiceList.Where(x => x.EnglishText.Equals(sentence)).ToList()[0];
                Debug.Log("「" + m_juliusChoice.EnglishText + "」を選択したことにする");
            }
            else
            {
                return false;
            }

            SolvitraChoiceControl.CHOICE_TYPE type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
            switch (m_notHiddenChoiceList.Count)
            {
                case 1:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                    break;
                case 2:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P;
                    break;
                case 3:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P;
                    break;
            }
            m_mainObj.GetComponentInChildren<SolvitraChoiceControl>().HideOtherChoice(type, m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);

            float pronunciation = PlayData.Instance.DebugPronunciation;
            float impression = PlayData.Instance.DebugImpression;
            float fluency = PlayData.Instance.DebugFluency;
            int scenarioPoint = m_juliusChoice.Point;
            Debug.Log("DummyJuliusCheck: 日本語: " + m_juliusChoice.JapaneseText + "\n英語: " + m_juliusChoice.EnglishText
                + "\n得点: " + m_juliusChoice.Point + "\n確率: " + m_juliusChoice.Percentage);

            Debug.Log("DummyJuliusCheck: 発話：" + pronunciation + " 印象：" + impression + " 流暢：" + fluency + " 会話：" + m_juliusChoice.Point + " 会話ポイント：" + scenarioPoint);

            // QuestResultを保存
            PlayData.Instance.SetQuestResult(pronunciation, impression, fluency, scenarioPoint);

            return m_juliusChoice != null;
        }

        /// <summary>
        /// Each of these returns the debug score kept in PlayData.
        /// </summary>
        public float GetResultPronunciation()
        {
            return PlayData.Instance.DebugPronunciation;
        }

        public float GetResultImpression()
        {
            return PlayData.Instance.DebugImpression;
        }

        public float GetResultFluency()
        {
            return PlayData.Instance.DebugFluency;
        }

        /// <summary>
        /// Hides every visible choice except the one in m_juliusChoice, so that field must be set
        /// before the call.
        /// </summary>
        public void SetChoiceEffect()
        {
            Debug.Log("選択肢処理開始");

            SolvitraChoiceControl.CHOICE_TYPE type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
            switch (m_notHiddenChoiceList.Count)
            {
                case 1:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                    break;
                case 2:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P;
                    break;
                case 3:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P;
                    break;
            }

            SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();

            Debug.Log("SolvitraChoiceControlを取得: " + choiceCtrl);
            if (choiceCtrl != null)
            {
                choiceCtrl.HideOtherChoice(type, m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);
            }

            Debug.Log("選択肢処理終了");
        }

        /// <summary>
        /// After waitTime seconds, removes the hint message, plays the choices' exit animation and
        /// clears the choice selection.
        /// </summary>
        public IEnumerator SetHideChoice(float waitTime)
        {
            SolvitraChoiceControl.CHOICE_TYPE type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
            switch (m_notHiddenChoiceList.Count)
            {
                case 1:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_1P;
                    break;
                case 2:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_2P;
                    break;
                case 3:
                    type = SolvitraChoiceControl.CHOICE_TYPE.TYPE_3P;
                    break;
            }

            yield return new WaitForSeconds(waitTime);

            m_scenarioCtrl.ExitQuestMessage();

            Debug.Log("選択肢を退場させる");
            SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();
            yield return StartCoroutine(choiceCtrl.ChoiceOut(type));
            choiceCtrl.ChoiceSelect("non");
        }


        /// <summary>
        /// English texts expected for the current part. They are filled at each Switch group and
        /// used again when the mic mode changes.
        /// </summary>
        List<string> changeTailMarginTexts = new List<string>();
        /// <summary>
        /// TailMarginは後置無音を文末に挟み込むもの
        /// </summary>
        /// <param name="isAuto"></param>
        private void calllback_MicModeChange(bool isAuto)
        {
            // Nothing is tuned before the first Switch group; after that it uses the same
            // one-or-many split as ExecuteCommand.
            if (changeTailMarginTexts.Count() <= 0)
            {
                return;
            }

            if (changeTailMarginTexts.Count() > 1)
            {
                JuliusManager.Instance.ChangeTailmargin(changeTailMarginTexts, isAuto);
                JuliusManager.Instance.ChangeRejectLong(isAuto);
            }
            else
            {
                JuliusManager.Instance.ChangeTailmargin(changeTailMarginTexts[0], isAuto);
                JuliusManager.Instance.ChangeRejectLong(isAuto);
            }
        }

        /// <summary>
        /// 現在の台詞の音声を再生し直す
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlayRepaetVoice()
        {
            // Replays the current row's voice through that character's AudioSource and updates
            // m_voicePlayTime to the new length.
            bool isSucceeded = false;
            AudioSource fromSE = ModelManager.GetAudioSource(m_scenarioDetails.Name);
            if (fromSE == null)
            {
                ShowDebugLog("キャラの音源を取得できませんでした。");
            }
            else
            {
                yield return VoiceManager.PlayVoice(GetScenarioName(), m_scenarioDetails.VoiceFile, m_scenarioType, m_scenarioDetails.Name, m_scenarioDetails.VoiceText, fromSE, (bool result) =>
                {
                    isSucceeded = result;
                });

                if (isSucceeded)
                {
                    m_voicePlayTime = VoiceManager.GetPlayTime();
                }
            }

            // Then waits for StatusPlayProccess to raise the line-end flag. This method does not
            // reset the timer or the flag.
            while (!m_voicePlayEndFlg)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Keeps the line for this scene's log window and for PlayData's log. Both lists hold the
        /// same entry objects, so renaming the entry to "Player" shows in both.
        /// </summary>
        protected void AddLog(ScenarioData.ScenarioDetails details)
        {
            m_talkLogList.Add(details);
            PlayData.Instance.m_talkLogList.Add(details);
        }

        /// <summary>
        /// Opens the log layout with this scene's lines, waits until the log object has been
        /// destroyed, then waits 0.5 s more and frees the prefab.
        /// </summary>
        public IEnumerator OpenLog()
        {
            Debug.LogWarning("start OpenLog");
            GameObject logObj = ResourceAccessor.GetPrefab("root_solvitra_quest_conv_log_layout_root", transform.Find("Main").transform);
            logObj.transform.SetAsLastSibling();
            logObj.transform.localPosition = new Vector3(0f, 0f, 0f);
            logObj.transform.localScale = new Vector3(1f, 1f, 1f);
            Debug.LogWarning("OpenLog : SetLogList");
            logObj.GetComponent<SolvitraLogControl>().SetLogList(m_talkLogList);

            while (logObj != null)
            {
                yield return null;
            }
            Debug.LogWarning("OpenLog : wait End");
            yield return new WaitForSeconds(0.5f);
            ResourceAccessor.Clear("root_solvitra_quest_conv_log_layout_root");
        }

        /// <summary>
        /// Does nothing if the status is already Stop. isSkip here is the parameter and not the
        /// field: when it is true the status is left as is and only Julius is stopped. The sound
        /// effect plays only after Julius has stopped.
        /// </summary>
        public IEnumerator Pause(bool isPlaySE = true, bool isSkip = false)
        {
            Debug.Log("Pause_シナリオステータス : Stop");
            if (GetScenarioStatus() == Status.Stop)
            {
                yield break;
            }

            if (!isSkip)
            {
                SetStatus(Status.Stop);
            }

            yield return StopJulius();

            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            }
        }

        /// <summary>
        /// Returns to the status held before the pause. If that status is Speak, listening starts
        /// again.
        /// </summary>
        public void Resume()
        {
            Debug.Log("Resume_bkStatus" + m_bkStatus);
            SetStatus(m_bkStatus);
            if (GetScenarioStatus() == Status.Speak)
            {
                StartJulius();
            }
        }

        /// <summary>
        /// Same as Resume, but leaves Julius stopped for push-to-talk to start it.
        /// </summary>
        public void PushResume()
        {
            Debug.Log("PushResume_bkStatus" + m_bkStatus);
            SetStatus(m_bkStatus);
        }

        #region クエスト中断時の処理

        public void QuitQuest()
        {
            StartCoroutine(Quit());
        }

        /// <summary>
        /// Releases everything first. Debug quests then go to the debug scene; normal play sends
        /// the retire request.
        /// </summary>
        private IEnumerator Quit()
        {
            yield return Release();

            if (PlayData.Instance.isQuestDebug)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
            }
            else
            {
                StartCoroutine(Retire());
            }
        }

        private IEnumerator Retire()
        {
            // retirePart is the 1-based part in progress.
            m_retire.retirePart = GetSpeakPart();
            yield return RetireConnect(m_retire);
        }

        /// <summary>
        /// Hook that sends the retire request; it does nothing in this class.
        /// </summary>
        protected virtual IEnumerator RetireConnect(RetireRequest request)
        {
            yield return null;
        }
        #endregion

        /// <summary>
        /// Stops recognition before skipping, so no result arrives for the skipped part.
        /// </summary>
        public IEnumerator Skip()
        {
            Debug.Log("スキップ押下: Skip()");
            yield return StartCoroutine(StopJulius());
            ScenarioSkip();
        }

        /// <summary>
        /// Acts only in Speak or Stop: it records SkipPart, sets isSkip so the Speak row takes the
        /// default label, and resumes the scenario. The controller's double-press lock is cleared
        /// in every case, even when nothing was skipped.
        /// </summary>
        public void ScenarioSkip()
        {
            Debug.Log("スキップ押下: ScenarioSkip(): " + GetScenarioStatus());
            if (GetScenarioStatus() != Status.End)
            {
                if (GetScenarioStatus() == Status.Speak || GetScenarioStatus() == Status.Stop)
                {
                    Debug.Log("スキップ");
                    PlayData.Instance.SkipPart = GetSpeakPart();
                    isSkip = true;
                    isPartSkip = true;
                    ReStartScenario();
                    PopupManager.ReleasePopupM();
                }
            }

            m_scenarioCtrl.IsClick = false;
            Debug.Log("2度押しロック: " + m_scenarioCtrl.IsClick);
        }

        /// <summary>
        /// ポップアップ表示中のアプリ終了防止
        /// </summary>
        public bool IsPopupExist()
        {
            return PopupManager.IsExistPopUp() || ResourceAccessor.Exist("root_quest_conv_log_layout_root");
        }

        /// <summary>
        /// Active only in debug builds with score editing, and not in OPPT role play. A button
        /// opens the score editor, and all three debug scores start at 100.
        /// </summary>
        public void DebugScoreEditButton()
        {
            if (PlayData.Instance.isDebugEvalEdit && PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.OPPT)
            {
                RectTransform debugBtn = InterfaceButton.Make("ScenarioDebugButton", InterfaceRectTransformType.UpperLeft, new Vector2(50f, -150f), new Vector2(100f, 100f), "Score\nEdit");
                debugBtn.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                debugBtn.SetAsLastSibling();
                debugBtn.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ((GameObject)Instantiate(Resources.Load("Debug/Prefabs/DebugScore"))).SetParent(GameObject.Find("uGuiCanvas"), false);
                });
                debugBtn.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;

                PlayData.Instance.DebugPronunciation = 100.0f;
                PlayData.Instance.DebugImpression = 100.0f;
                PlayData.Instance.DebugFluency = 100.0f;

            }
        }

        /// <summary>
        /// Debug builds only. It creates a notice strip at the top of Main the first time and
        /// afterwards only replaces its text. ExecuteCommand removes the strip before each row.
        /// </summary>
        public void ShowDebugLog(string message)
        {
            if (PlayData.Instance.isDebugBuild)
            {
                if (GameObject.Find("uGuiCanvas/Main/DebugWindow") == null)
                {
                    Image window = new GameObject("DebugWindow").AddComponent<Image>();
                    window.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
                    window.color = new Color(0f, 0f, 128f, 0.5f);
                    RectTransform windowRect = window.GetComponent<RectTransform>();
                    windowRect.anchorMin = new Vector2(0f, 1f);
                    windowRect.anchorMax = new Vector2(1f, 1f);
                    windowRect.pivot = new Vector2(0.5f, 0.5f);
                    windowRect.sizeDelta = new Vector2(0f, 50f);
                    window.transform.localPosition = new Vector3(0f, 437f, 0f);

                    Text debugText = new GameObject("debugLog").AddComponent<Text>();
                    debugText.transform.SetParent(window.transform, false);
                    debugText.color = new Color(255f, 255f, 255f, 1f);
                    debugText.font = Resources.Load<Font>("Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R");
                    debugText.fontSize = 20;
                    debugText.lineSpacing = 0.7f;
                    debugText.text = "- notice -\n" + message;
                    RectTransform messageRect = debugText.GetComponent<RectTransform>();
                    messageRect.anchorMin = new Vector2(0f, 0f);
                    messageRect.anchorMax = new Vector2(1f, 1f);
                    messageRect.pivot = new Vector2(0.5f, 0.5f);
                    messageRect.sizeDelta = new Vector2(0f, 0f);
                }
                else
                {
                    GameObject.Find("uGuiCanvas/Main/DebugWindow").GetComponentInChildren<Text>().text = "- notice -\n" + message;
                }
                Debug.Log(message);
            }
        }

        /// <summary>
        /// Removing the strip before each row means a notice stays visible only until the next row
        /// starts.
        /// </summary>
        private void ReleaseDebugLog()
        {
            if (PlayData.Instance.isDebugBuild)
            {
                GameObject debugWindow = GameObject.Find("uGuiCanvas/Main/DebugWindow");
                if (debugWindow != null)
                {
                    Destroy(debugWindow.gameObject);
                    debugWindow = null;
                }
            }
        }

        /// <summary>
        /// Maps a character id from 1 to 14 to a fixed model name. Any other id gives an empty
        /// string.
        /// </summary>
        public string SetPlayCharName(int charID)
        {
            switch (charID)
            {
                case 1:
                    return "Alicia";
                case 2:
                    return "Emmy";
                case 3:
                    return "Ralph";
                case 4:
                    return "Lindsey";
                case 5:
                    return "Daniel";
                case 6:
                    return "AliciaUniform";
                case 7:
                    return "LindseyCasual";
                case 8:
                    return "Ted";
                case 9:
                    return "EmmyTeacher";
                case 10:
                    return "AliciaSuit";
                case 11:
                    return "EmmyScarf";
                case 12:
                    return "AliciaScarf";
                case 13:
                    return "John";
                case 14:
                    return "Geppetto";
                default:
                    return "";
            }
        }

    }
}
