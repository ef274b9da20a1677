/*
 * Runs a conversation lesson scene driven by a growing command list. Start reads a prompt JSON
 * from an asset bundle, builds the speech-to-text and chat connections from it, parses a short
 * built-in scenario and starts the ExecuteCommand coroutine. ExecuteCommand walks ScenarioList by
 * index while commands append more entries, so the scenario turns into a loop. Showing a reply
 * appends an expression, Voice and idle step. After voice playback, either Record, Char and Send
 * or the ending steps are appended. Recording goes through JuliusManager, and the recorded file is
 * transcribed and answered asynchronously. Flags such as sendEndFlag, waitFlag, voicePlaying and
 * isRecording let async methods and UI buttons release the waiting coroutine.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Project.Common.WebApiManager;
using static Project.Common.ScenarioData;

namespace Project.Common
{
    /// <summary>
    /// Expects a child transform named "Main" under this object, which several commands look up
    /// with transform.Find. The image effects also look up a scene object named "uGuiCanvas".
    /// </summary>
    public class AITalkMainController : MonoBehaviour
    {
        //判定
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
        /// Tells CreateTextureObject where to load a texture from. BackGround textures come from
        /// the scenario background set, and Image textures come from the per-scenario image set,
        /// which needs m_scenarioName and m_scenarioType.
        /// </summary>
        private enum TextureObjectType
        {
            BackGround,
            Image,
        }

        /// <summary>
        /// Instantiated once by CommandStart and parented under "Main". Its components supply the
        /// text, choice and button controllers that every later command uses.
        /// </summary>
        [SerializeField] protected GameObject m_mainPrefab;
        protected GameObject m_mainObj;

        /// <summary>
        /// Replaced by JsonDataToScenarioData. Its ScenarioList keeps growing at run time through
        /// addRecordDetails, addEmotionDetails and addEndDetail while ExecuteCommand is still
        /// indexing into it.
        /// </summary>
        private ScenarioData m_scenarioData = new ScenarioData();
        private ScenarioData.ScenarioDetails m_scenarioDetails = new ScenarioData.ScenarioDetails();
        private List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();
        private List<ScenarioData.ScenarioDetails> m_notHiddenChoiceList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Collects speaker and text entries in the order they are shown. OpenLog hands this same
        /// list instance to the log view.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
        private List<ScenarioData.ScenarioDetails> m_randomList = new List<ScenarioData.ScenarioDetails>();
        private Dictionary<string, string> m_playersVoiceDictionary = new Dictionary<string, string>();
        private RetireRequest m_retire = new RetireRequest();

        [SerializeField] protected TexUVFilePack m_titleTexUVFilePack;

        //処理
        private IEnumerator m_scenarioCoroutine;
        private ScenarioData.ScenarioDetails m_juliusChoice;
        protected string m_defaultChoice;
        protected Status m_scenarioStatus = Status.Ready;
        protected Status m_beforeStatus = Status.Ready;
        protected bool isStatusChange;
        private Status m_bkStatus = Status.Ready;
        private int m_juliusIndex;
        protected int m_failedCount;
        protected bool isJudge;
        protected bool isSkip;
        protected bool m_voicePlayEndFlg;
        protected float m_voicePlayTime;
        protected float m_deltaTime;
        protected float m_volumeCnt;
        private const float RATIO = 0.5f;
        private string m_scenarioName;
        private GameObject m_juliusDebugObject;

        [SerializeField] private TexUVFilePack m_logTexUVFilePack;

        //キャラ用設定
        [HideInInspector]
        protected GameObject m_charImageObjects;
        protected AITalkButtonController m_micEventCtrl;
        protected TextControl m_textControl;
        protected ChoiceControl m_choiceControl;

        public bool isMicOn { get; set; }
        protected const string FAILED_MOTION = "F06M09";
        public DataManager.ScenarioType m_scenarioType;

        protected List<ChatGPTPhonemeInfo> m_phonemeDataList = new List<ChatGPTPhonemeInfo>();
        /// <summary>
        /// Created by CommandRecord with part 2 and the phoneme data, then completed by CommandSend
        /// with the transcribed text and its order number. This is why a Send step must follow a
        /// Record step.
        /// </summary>
        private ChatGPTPhonemeInfo phonemeInfo;
        protected bool isPhonemeSend;

        protected string isOrgAnswerText = "";
        private bool isNotSpeak;
        private EventSystem m_eventSystem;
        private int isOrgSpeakCnt;
        private Text titleText;
        public bool isRestartPushToTalk;
        /// <summary>
        /// Holds the bundle loaded in Start that carries the "prompt" text asset, so it can be
        /// unloaded if Start finds one already held.
        /// </summary>
        private AssetBundle m_scenarioAssetBundle;
        /// <summary>
        /// Both connections are created in Start from the prompt data and used later by CommandSend
        /// and ChatGPTFirstConnection.
        /// </summary>
        private WhisperConnection whisperConnection;
        private ChatGPTConnection chatGPTConnection;
        private StudyEnd studyEnd;
        /// <summary>
        /// Filled by CommandRecord after a successful judgement. CommandSend reads the recording
        /// file path from it.
        /// </summary>
        private JuliusResult juliusResult;
        /// <summary>
        /// The latest chat reply, written by ChatGPTFirstConnection or CommandSend. It is read
        /// afterwards by ChatGPTResultView and CommandVoiceText for its text, emotion and isCheck
        /// values.
        /// </summary>
        private ChatGPTConnection.ChatGPTReturnResponseModel textResult;
        /// <summary>
        /// ExecuteCommand sets this to true and then yields every frame until an async request
        /// method sets it to false on success. On an exception it stays true, and the error popup
        /// moves the app to another scene instead.
        /// </summary>
        private bool sendEndFlag = true;

        //---


        string aiScenario = "{" +
                                        "\"Ver\":1," +
                                        "\"SVer\":1," +
                                        "\"Name\":\"101060109\"," +
                                        "\"IPA\":\"0\"," +
                                        "\"Player\":\"EmmyTeacher\"," +
                                        "\"Config\":{" +
                                            "\"BackGrounds\":[" +
                                                "{" +
                                                    "\"Name\":\"back\"," +
                                                    "\"FileName\":\"0044\"" +
                                                "}" +
                                            "]," +
                                            "\"Characters\":[" +
                                                "\"Lindsey\"," +
                                                "\"Ralph\"," +
                                                "\"EmmyTeacher\"," +
                                                "\"Alicia\"," +
                                                "\"Daniel\"," +
                                                "\"Ted\"," +
                                                "\"AliciaUniform\"," +
                                                "\"LindseyCasual\"" +
                                            "]," +
                                            "\"Particles\":[" +
                                                "\"par1\"," +
                                                "\"par2\"," +
                                                "\"par3\"" +
                                            "]," +
                                            "\"Effects\":[" +
                                                "\"GoLeft\"," +
                                                "\"GoRight\"," +
                                                "\"None\"," +
                                                "\"Fade\"" +
                                            "]," +
                                            "\"Positions\":[" +
                                                "{" +
                                                    "\"Name\":\"BackGround\"," +
                                                    "\"CenterX\":0," +
                                                    "\"CenterY\":0," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":0" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"Center\"," +
                                                    "\"CenterX\":0," +
                                                    "\"CenterY\":-150," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":0" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"Left\"," +
                                                    "\"CenterX\":-150," +
                                                    "\"CenterY\":-150," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":0" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"Right\"," +
                                                    "\"CenterX\":150," +
                                                    "\"CenterY\":-150," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":0" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"LeftFront\"," +
                                                    "\"CenterX\":-150," +
                                                    "\"CenterY\":-150," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":1" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"RightFront\"," +
                                                    "\"CenterX\":150," +
                                                    "\"CenterY\":-150," +
                                                    "\"ScaleX\":1," +
                                                    "\"ScaleY\":1," +
                                                    "\"Depth\":1" +
                                                "}" +
                                            "]," +
                                            "\"Sounds\":[" +
                                                "{" +
                                                    "\"Name\":\"bgm1\"," +
                                                    "\"FileName\":\"bgm1.wav\"" +
                                                "}," +
                                                "{" +
                                                    "\"Name\":\"bgm2\"," +
                                                    "\"FileName\":\"bgm2.wav\"" +
                                                "}" +
                                            "]," +
                                            "\"Images\":[" +
                                            "]" +
                                        "}," +
                                        "";


        /// <summary>
        /// First block of the prompt JSON. It holds the opening prompt and the last_question value,
        /// both passed to the ChatGPTConnection constructor.
        /// </summary>
        [Serializable]
        public class First
        {
            public string prompt;
            public string last_question;
        }

        /// <summary>
        /// Second block of the prompt JSON. max_count is read as a string and turned into an int
        /// with int.Parse in Start, so the JSON value must hold only digits.
        /// </summary>
        [Serializable]
        public class Second
        {
            public string prompt;
            public string max_count;
        }

        /// <summary>
        /// Target type for JsonUtility when reading the prompt text. logit_bias is not filled by
        /// JsonUtility; Start parses it line by line and assigns it afterwards.
        /// </summary>
        [Serializable]
        public class LoadData
        {
            public First first;
            public Second second;
            /// <summary>
            /// Maps token id to bias value. Start builds it from the lines inside the logit_bias
            /// block of the prompt file.
            /// </summary>
            public Dictionary<int, int> logit_bias;
            public float temperature;
            /// <summary>
            /// Stays the empty string when the prompt JSON has no model field, and is passed on
            /// unchanged to ChatGPTConnection.
            /// </summary>
            public string model = "";
        }

        /// <summary>
        /// CommandSend stamps the user utterance and then the reply with consecutive values.
        /// Starting from 1, the first exchange gets 1 and 2, the next gets 3 and 4, and so on. The
        /// opening reply from ChatGPTFirstConnection is not stamped.
        /// </summary>
        public int speechOrderCount = 1;//発話順の初期値

        //-------


        // Start is called before the first frame update
        void Start()
        {
            // Setup runs in a fixed order. Complete the scenario JSON, reset game state, load and
            // parse the prompt, create the connections, parse the scenario, initialize Julius, and
            // only then start the command coroutine that depends on all of these.
            Debug.LogWarning("自由英会話 コンテンツを開始します。");

            Debug.LogWarning("VoiceText Use : " + PlayData.Instance.isIAP);

            //デバッグログの時
            if (PlayData.Instance.isDebugBuild)
            {
                Debug.Log("デバッグログ検証：AITalkMainController.cs");
                PlayData.Instance.DebugAzureTTSLogButton(new Vector2(150f, -50));
                //音声再生・認識操作
                PlayData.Instance.DebugVoiceLogButton(new Vector2(50f, -150), new Vector2(0f, -310f));
                //音声キャッシュ系操作
                PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(50f, -250));
            }

            // The aiScenario field ends just after the Config object with a trailing comma. This
            // append adds the ScenarioList array and the closing brace that make it one complete
            // JSON object. The rows give the opening sequence: set up the UI, show the background,
            // request the first reply, bring in the character, then show the reply.
            aiScenario += "\"ScenarioList\":[" +
                                        "\"Start;\"," +

                                        "\"BackGround;back;BackGround\"," +
                                        "\"ChatGPTInit;\"," +

                                        "\"Char;EmmyTeacher;F01W01;In;Fade;Center;1\"," +
                                        "\"ChatGPTResultView\"" +
                                    "]}";

            //EventSystemの取得
            m_eventSystem = GameObject.FindObjectOfType<EventSystem>();

            //マルチタッチの制御
            Input.multiTouchEnabled = false;

            //クエスト情報を削除
            PlayData.Instance.GameResultClear();
            //Live2Dモデルの管理クラスを初期化
            ModelManager.Init();
            //studyEndの初期化
            studyEnd = new StudyEnd();

            //シナリオの取得
            if (m_scenarioAssetBundle != null)
            {
                // Runs only when this instance already holds a prompt bundle. That bundle is
                // released before a new one is fetched.
                AssetBundleManager.Instance.UnloadAssetBundle("prompt", true);
                m_scenarioAssetBundle = null;
            }
            string teachingMaterialsID = PlayData.Instance.isTeachingMaterialsID.ToString();
            string orgID = PlayData.Instance.isContentID.ToString();
            // The bundle name is built from two ids. For example, teaching material 12 and content
            // 34 give "org_12_34".
            string scenarioName = "org_" + teachingMaterialsID + "_" + orgID;
            Debug.Log("start scenario : " + scenarioName);

            //プロンプトデータ
            m_scenarioAssetBundle = AssetBundleManager.Instance.GetAssetBundle(scenarioName);
            // If the bundle has no asset named "prompt", pro is null, the warning below is logged
            // and json stays empty.
            TextAsset pro = (TextAsset)m_scenarioAssetBundle.LoadAsset("prompt");

            //共通部分の初期化
            string json = "";
            Dictionary<int, int> bias = new Dictionary<int, int>();

            //データを読み進めていく
            if (pro != null)
            {
                json = pro.text;
                Debug.Log(json);


            }
            else
            {
                Debug.LogWarning("データの読み込みに失敗しました。");
            }

            //Jsonデータ解体用変数
            string extraText = "";
            // True while the reader is inside a logit_bias block that spans several lines. Those
            // lines go into bias instead of extraText.
            bool flag = false;

            //区分文字を発見するたびに処理の切り替え
            using (StringReader sr = new StringReader(json))
            {
                // Reads the prompt text one line at a time. The hand-written parsing therefore
                // depends on each logit_bias entry and each closing brace sitting on its own line.
                while (sr.Peek() != -1)
                {
                    string line = sr.ReadLine();

                    //<max_count>の行からカンマを除く
                    if (line.Contains("\"max_count\""))
                    {
                        // Removes every comma on the line that holds the "max_count" key before
                        // the line is kept for JsonUtility.
                        line = line.Replace(",", "");

                    }

                    //logit_bias解析
                    if (line.Contains("\"logit_bias\""))
                    {
                        //区分文字と同じ行に”}”があるのか確認
                        if (line.Contains("}"))
                        {
                            //logit_biasが閉じた合図＝通常の解析用に変更
                            flag = false;
                        }
                        else
                        {
                            //logit_biasが続いている合図
                            flag = true;
                        }
                    }
                    else if (flag)
                    {
                        // A line containing "}" ends the bias block. That closing line is dropped
                        // rather than added to extraText.
                        if (line.Contains("}"))
                        {
                            //logit_biasが閉じた合図＝通常の解析用に変更
                            flag = false;
                        }
                        else
                        {
                            // Takes the first two signed numbers of up to six digits each from the
                            // line. For example, the line "1234": -100, gives the matches 1234 and
                            // -100, which become key 1234 with value -100.
                            MatchCollection matches = Regex.Matches(line, @"-?[0-9]{1,6}");

                            // Dictionary.Add throws if the same token id appears twice, and
                            // matches[1] throws if the line holds fewer than two numbers.
                            bias.Add(int.Parse(matches[0].Value), int.Parse(matches[1].Value));
                        }
                    }
                    else
                    {
                        // Every line outside the logit_bias block is kept with a CRLF, rebuilding
                        // the JSON text without the bias entries.
                        extraText += line + "\r\n";
                    }
                }
            }

            //解体した文章でインスタンスの作成
            LoadData data = JsonUtility.FromJson<LoadData>(extraText);
            // Replaces whatever JsonUtility left in logit_bias with the dictionary parsed by hand
            // above.
            data.logit_bias = bias;

            Debug.Log("first.prompt : " + data.first.prompt);
            Debug.Log("second.prompt : " + data.second.prompt);
            Debug.Log("last_question : " + data.first.last_question);
            Debug.Log("max_count : " + data.second.max_count);
            Debug.Log("temperature : " + data.temperature);


            //インスタンスの生成

            whisperConnection = new WhisperConnection();
            // The connection keeps the two prompts, the last question, the bias table, the max
            // count, the temperature and the model. The max count is parsed from its string form
            // here and throws if it is not an integer.
            chatGPTConnection = new ChatGPTConnection(
                data.first.prompt,
                data.second.prompt,
                data.first.last_question,
                data.logit_bias,
                int.Parse(data.second.max_count),
                data.temperature,
                data.model);

            // Must run after the ScenarioList append above, because it parses aiScenario into
            // m_scenarioData, which ExecuteCommand then walks.
            JsonDataToScenarioData(aiScenario);

            JuliusManager.Instance.Initialize();

            // The same setting that picks automatic or push-to-talk recording in CommandRecord
            // also sets Julius's tail margin and long-input rejection.
            JuliusManager.Instance.ChangeTailmargin(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);
            JuliusManager.Instance.ChangeRejectLongAI(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);

            // Started last so that the connections, scenario data and Julius are ready before the
            // first command runs.
            StartCommandCoroutine();
        }

        /// <summary>
        /// シナリオデータを1行ごとに分割する
        /// </summary>
        /// <param name="jsonScenario">Jsonで記述されたシナリオデータ</param>

        protected void JsonDataToScenarioData(string jsonScenario)
        {
            // Copies the header fields from the JSON and turns each ScenarioList string into a
            // ScenarioDetails object. A row whose Extract helper returns false shows a popup that
            // returns to Home and stops the parse. All the helpers shown return true.
            ScenarioDataForJson jsonData = JsonUtility.FromJson<ScenarioDataForJson>(jsonScenario);

            m_scenarioData = new ScenarioData();
            m_scenarioData.Version = jsonData.Ver;
            m_scenarioData.ScenarioVersion = jsonData.SVer;
            m_scenarioData.Name = jsonData.Name;
            m_scenarioData.IPA = jsonData.IPA.Equals("1");
            m_scenarioData.Player = jsonData.Player;
            m_scenarioData.Config = jsonData.Config;

            bool result = true;
            int lineNo = 1;
            foreach (string row in jsonData.ScenarioList)
            {
                ScenarioDetails scenarioDetail = new ScenarioDetails();

                // Fields are separated by semicolons and field 0 is the command. For example,
                // "Char;EmmyTeacher;F01W01;In;Fade;Center;1" splits into seven fields for
                // ExtractCharaInfo. "ChatGPTResultView" has no semicolon, so the whole string
                // becomes the command.
                string[] rowInfo = row.Split(';');
                scenarioDetail.Command = rowInfo[0];
                // Matches on the upper-cased command. Commands without extra fields (Start, End,
                // Record, Send, Voice, Wait and the ChatGPT ones) only keep their Command text,
                // and ExecuteCommand matches them case-insensitively later.
                switch (scenarioDetail.Command.ToUpper())
                {
                    case "BACKGROUND":
                        result = ExtractBackgroundInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "IMAGE":
                        result = ExtractImageInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "INTRO":
                        result = ExtractIntroInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "CHAR":
                        result = ExtractCharaInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "SENTENCE":
                        result = ExtractSentenceInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "RANDOMSENTENCE":
                        result = ExtractRondomSentenceInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "LABEL":
                        result = ExtractLabelInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "SWITCH":
                        result = ExtractSwitchInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "GOTO":
                        result = ExtractGoToInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "EFFECT":
                        result = ExtractEffectInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "HELP":
                        result = ExtractHelpInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "HELPSENTENCE":
                        result = ExtractHelpSentenceInfo(ref scenarioDetail, rowInfo);
                        break;
                    case "START":
                        break;
                    case "END":
                        break;
                    case "SPEAK":
                        break;
                    case "RECORD":
                        break;
                    case "NEXT":
                        break;
                    case "SEND":
                        break;
                    case "VOICE":
                        break;
                    case "WAIT":
                        break;
                    case "ChatGPTInit":
                        break;
                    case "ChatGPTResultView":
                         break;
                }

                // result keeps its last value across rows, and the failure branch is entered only
                // when the helper for the current row returned false.
                if (!result)
                {
                    string errorMessage;
                    if (PlayData.Instance.isDebugBuild)
                    {
                        errorMessage = lineNo.ToString() + "行目の " + scenarioDetail.Command + " に不備があります。";
                    }
                    else
                    {
                        errorMessage = "シナリオデータの読込に失敗しました。";
                    }

                    PopupManager.ShowErrorPopup(errorMessage, () =>
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    });
                    // Leaves the loop, so the failing row and any rows after it are not added.
                    // lineNo counts from 1 in the debug message.
                    break;
                }

                m_scenarioData.ScenarioList.Add(scenarioDetail);

                lineNo++;
            }

            // An empty list means nothing will run, so the player is sent back to Home through a
            // popup.
            if (m_scenarioData.ScenarioList.Count == 0)
            {
                PopupManager.ShowErrorPopup("シナリオデータの読込に失敗しました。", () =>
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                });
            }
        }

        /// <summary>
        /// メインコルーチン開始
        /// </summary>
        protected void StartCommandCoroutine()
        {
            // Keeps the enumerator in a field so the running scenario coroutine can be referred to
            // later.
            m_scenarioCoroutine = ExecuteCommand();
            StartCoroutine(m_scenarioCoroutine);
        }

        /// <summary>
        /// 取得したシナリオデータを実行する
        /// </summary>
        public IEnumerator ExecuteCommand()
        {
            // Count is read again on every pass. Commands appended during execution by
            // addEmotionDetails, addRecordDetails or addEndDetail are therefore picked up in the
            // same loop, and the loop ends only when no more steps are appended.
            for (int i = 0; i < m_scenarioData.ScenarioList.Count; i++)
            {
                m_scenarioDetails = m_scenarioData.ScenarioList[i];
                Debug.Log(m_scenarioDetails.Command);


                //背景
                if (ScenarioData.Command.BackGround.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    CommandBackGround(m_scenarioDetails);
                }
                //スタート
                if (ScenarioData.Command.Start.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Must be the first command, because CommandStart creates m_micEventCtrl,
                    // m_textControl and m_charImageObjects, which the other commands and the wait
                    // checks at the end of this loop use.
                    yield return StartCoroutine(CommandStart());

                }

                if (ScenarioData.Command.Char.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // With IsWait the scenario holds until the character's move or animation
                    // finishes. Otherwise the character coroutine runs in parallel and the next
                    // command starts at once.
                    if (m_scenarioDetails.IsWait)
                    {
                        yield return StartCoroutine(CommandChar(m_scenarioDetails));
                    }
                    else
                    {
                        StartCoroutine(CommandChar(m_scenarioDetails));
                    }
                }
                if (ScenarioData.Command.Sentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandSentence(m_scenarioDetails));
                }

                //End
                if (ScenarioData.Command.End.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandEnd());
                }

                //Record
                if ("Record".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return StartCoroutine(CommandRecord());
                }

                // 送信
                if ("Send".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // CommandSend is async void and cannot be yielded on, so the coroutine polls
                    // sendEndFlag each frame until the method clears it.
                    sendEndFlag = true;
                    CommandSend();
                    while (sendEndFlag)
                    {
                        yield return null;
                    }
                }

                // 音声合成
                if ("VOICE".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    yield return CommandVoiceText();
                }

                // 待ち
                if ("WAIT".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Yielding the nested IEnumerator runs the four-second wait to completion,
                    // which clears waitFlag. The following poll is then already satisfied.
                    waitFlag = true;
                    yield return CommandWait();
                    while (waitFlag)
                    {
                        yield return null;
                    }
                }

                // ChatGPT初回呼び出し
                if ("ChatGPTInit".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Sends the opening request with no user text and waits for
                    // ChatGPTFirstConnection to clear sendEndFlag. The flag is set back to true
                    // afterwards.
                    sendEndFlag = true;
                    ChatGPTFirstConnection();
                    while (sendEndFlag)
                    {
                        yield return null;
                    }
                    sendEndFlag = true;
                }

                // ChatGPT結果表示
                if ("ChatGPTResultView".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // Shows the first reply and appends the expression, voice and idle steps that
                    // start the conversation loop.
                    yield return ChatGPTResultView();
                }

                // ストップ中は処理を止める
                while (m_micEventCtrl.GetScenarioStatus() == AITalkButtonController.Status.Stop)
                {
                    // After each command the scenario holds while the button controller reports
                    // Stop, which Pause sets and Resume clears by setting Speak.
                    yield return null;
                }


                //メニューが閉じられるまで、一時停止
                while (m_micEventCtrl.getMenuOpen())
                {
                    // Also holds while the menu is open, so no new command starts behind the menu.
                    yield return null;
                }
            }
            yield return null;
        }


        //背景設定
        private void CommandBackGround(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // Finds the background by the row's Name among Config.BackGrounds. An unknown name is
            // logged and ignored.
            BackGround bg = m_scenarioData.Config.BackGrounds.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (bg == null)
            {
                Debug.Log("指定された背景は存在しません。");
                return;
            }

            // Creates the object as "BG_" plus the name under the "Main" transform, or reuses an
            // existing child with that name.
            GameObject imageObject = CreateTextureObject(TextureObjectType.BackGround, "BG_" + bg.Name, bg.FileName, 
                                                         transform.Find("Main").transform);
            Position position = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
            if (position != null)
            {
                imageObject.transform.localPosition = new Vector2(position.CenterX, position.CenterY);
                imageObject.transform.localScale = new Vector2(position.ScaleX, position.ScaleY);
                // Takes position, scale and draw order from the Position entry named in the row.
                // For example, the built-in "BackGround" entry gives (0, 0), scale 1 and sibling
                // index 0.
                imageObject.transform.SetSiblingIndex(position.Depth);
            }
            else
            {
                // Without a matching Position the background sits at the origin with scale 1 as
                // the first sibling, so it is drawn behind its siblings.
                imageObject.transform.localPosition = new Vector3(0, 0, 0);
                imageObject.transform.localScale = new Vector3(1, 1, 1);
                imageObject.transform.SetSiblingIndex(0);
            }
        }



        //画像作成
        private IEnumerator CommandImage(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // Places a named image from Config.Images and then runs TextureEffect to animate it
            // in, out or across, according to the row's Move, Effect and Position.
            ScenarioData.Image img = m_scenarioData.Config.Images.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (img == null)
            {
                Debug.Log("指定された画像は存在しません。");
                yield break;
            }

            // Images go into the character container when it exists, otherwise into the main UI
            // object.
            GameObject imageObject = CreateTextureObject(TextureObjectType.Image, "IMG_" + img.Name, img.FileName, 
                                                         m_charImageObjects != null ? m_charImageObjects.transform : m_mainObj.transform);
            //エフェクト呼び出し
            yield return StartCoroutine(TextureEffect(imageObject, scenarioDetail.Move, scenarioDetail.Effect, scenarioDetail.Position));
        }

        //テクスチャオブジェクト作成
        private GameObject CreateTextureObject(TextureObjectType inType,
                                               string name, 
                                               string fileName, 
                                               Transform parent)
        {
            // Falls back to this object's transform when no parent is given.
            if (parent == null)
            {
                parent = transform;
            }

            GameObject go = null;

            // A child with the same name is reused as it is, with no new texture loaded. Repeating
            // a command for the same name therefore returns the object created earlier.
            Transform tf = parent.Find(name);
            if (tf == null)
            {
                go = new GameObject();
                go.name = name;
                go.transform.SetParent(parent);
                Texture texture = null;
                switch(inType)
                {
                    case TextureObjectType.BackGround:
                        texture = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;
                    case TextureObjectType.Image:
                        // In quest debug mode the image comes from the debug source. Both paths
                        // are keyed by scenario name, file name and scenario type.
                        if (PlayData.Instance.isQuestDebug)
                        {
                            texture = DataManager.Instance.GetScenarioTextureImageDebug(m_scenarioName, fileName, m_scenarioType);
                        }
                        else
                        {
                            texture = DataManager.Instance.GetScenarioTextureImage(m_scenarioName, fileName, m_scenarioType);
                        }
                        break;
                    default:
                        texture = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;
                }

                if (texture == null)
                {
                    Debug.Log("指定されたテクスチャは存在しません。");
                }

                go.AddComponent<RawImage>().texture = texture;
                // Sizes the RawImage to the texture's pixel width and height.
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
            }
            else
            {
                go = tf.gameObject;
            }


            return go;
        }

        /// <summary>
        /// Animates an image object by Move (In, Out or Move) and by a named Effect. Each slide
        /// advances by one tenth of the summed absolute start and end X per frame, and the
        /// coroutine finishes when the slide or fade is done.
        /// </summary>
        public IEnumerator TextureEffect(GameObject imageObj,
                                         string imageMove, 
                                         string imageEffect, 
                                         string imagePosition)
        {
            //Imageのエフェクトを取得
            var effect = m_scenarioData.Config.Effects.Find(x => x.Equals(imageEffect));
            if (effect == null)
            {
                // An effect not listed in Config.Effects is treated as None.
                effect = ScenarioData.SceneEffect.None.ToString();
            }
            //IMGのPositionを取得
            var pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(imagePosition));
            float moveSpeed = 0f;
            float startPos = 0f;
            float endPos = 0f;
            switch (imageMove)
            {
                case nameof(ScenarioData.Move.In):
                    // In mode sets alpha to 0 and starts a 0.5 second cross-fade to 1. The
                    // optional slide runs alongside, and the coroutine waits for the fade before
                    // finishing.
                    imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0f);
                    imageObj.gameObject.GetComponent<RawImage>().CrossFadeAlpha(1f, 0.5f, false);

                    if (pos != null)
                    {
                        //画像の倍率を取得
                        imageObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                        //depthの位置
                        imageObj.transform.SetSiblingIndex(pos.Depth);
                        ///中央のX座標
                        endPos = pos.CenterX;

                        switch (effect)
                        {
                            // GoLeft starts at half the canvas width and steps left until X falls
                            // below the target. For example, a 1280 wide canvas and CenterX -150
                            // give a start of 640 and a step of (640 + 150) / 10 = 79.
                            case nameof(SceneEffect.GoLeft):
                                //長さがcanvasの半分にする
                                startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
                                //画像を外のX座標に移動
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
                                //2つの座標の差を10フレームで移動する
                                moveSpeed = (System.Math.Abs(startPos) + System.Math.Abs(endPos)) / 10;
                                //目的地に到達するまで
                                while (startPos >= endPos)
                                {
                                    //左に移動
                                    imageObj.transform.Translate(-moveSpeed, 0, 0);
                                    //画像の位置を更新
                                    startPos = imageObj.transform.localPosition.x;
                                    //1フレーム待機
                                    yield return null;
                                }
                                break;
                            // GoRight mirrors GoLeft. It starts at minus half the canvas width and
                            // steps right while X is still below the target, and afterwards the
                            // position is snapped to the exact center.
                            case nameof(SceneEffect.GoRight):
                                startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2 * -1.0f;
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
                                moveSpeed = (System.Math.Abs(startPos) + System.Math.Abs(endPos)) / 10;
                                while (startPos < endPos)
                                {
                                    imageObj.transform.Translate(moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;
                        }
                        //画像の中心をposの位置に移動
                        imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
                    }

                    //フェードイン終了までループ
                    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() < 1)
                    {
                        //1フレーム待機
                        yield return null;
                    }
                    break;

                // Out mode fades to 0 over 0.5 seconds and destroys the object once alpha reaches
                // 0.
                case nameof(ScenarioData.Move.Out):
                    if (imageObj != null)
                    {
                        imageObj.GetComponent<RawImage>().CrossFadeAlpha(0f, 0.5f, false);
                        if (effect.Equals(nameof(SceneEffect.None)))
                        {
                            // With no effect the object just fades out in place.
                            while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                            {
                                //1フレーム待機
                                yield return null;
                            }
                        }
                        else
                        {
                            // With an effect the object slides by a tenth of the distance to half
                            // the canvas width each frame, until the fade ends.
                            startPos = imageObj.transform.localPosition.x;
                            //キャンバスの幅の半分を終点とする
                            endPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
                            //移動速度を計算
                            moveSpeed = (System.Math.Abs(startPos) + System.Math.Abs(endPos)) / 10;

                            //透明になるまで
                            while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                            {
                                switch (effect)
                                {
                                    case nameof(SceneEffect.GoLeft):
                                        imageObj.transform.Translate(-moveSpeed, 0, 0);
                                        break;

                                    case nameof(SceneEffect.GoRight):
                                        imageObj.transform.Translate(moveSpeed, 0, 0);
                                        break;

                                    // Fade only fades, with no movement.
                                    case nameof(SceneEffect.Fade):
                                        break;
                                }
                                //1フレーム待機
                                yield return null;
                            }
                        }

                        // The object is destroyed after the loop, so callers must not use it after
                        // an Out.
                        Destroy(imageObj.gameObject);
                    }
                    break;

                // Move slides only when a Position is found and the object is not already at its
                // X. Effects other than GoLeft and GoRight leave it where it is.
                case nameof(ScenarioData.Move.Move):
                    if (imageObj != null && pos != null && imageObj.transform.localPosition.x != pos.CenterX)
                    {
                        startPos = imageObj.transform.localPosition.x;
                        endPos = pos.CenterX;
                        //移動速度を計算
                        moveSpeed = (System.Math.Abs(startPos) + System.Math.Abs(endPos)) / 10;

                        switch (effect)
                        {
                            case nameof(SceneEffect.GoLeft):
                                while (startPos >= endPos)
                                {
                                    imageObj.transform.Translate(-moveSpeed, 0, 0);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }
                                break;
                            case nameof(SceneEffect.GoRight):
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

        //Titleを呼び出すコマンド
        public virtual IEnumerator CommandIntro(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // Shows the title layout with the row's Japanese text and plays its wait and exit
            // animations in turn. The layout is then cleared and destroyed, so the caller can
            // continue only after the title has gone.
            GameObject title = ResourceAccessor.GetPrefab("root_place_title_layout_root", transform.Find("Main").transform);
            titleText = title.GetComponentInChildren<Text>(true);
            FontUpdate();
            titleText.text = scenarioDetail.JapaneseText;

            LayoutUGUIRuntime runtime = title.GetComponent<LayoutUGUIRuntime>();
            yield return StartCoroutine(SetTexture(runtime, m_titleTexUVFilePack));

            GameObject blackPanel = new GameObject();
            // Adds a semi-transparent black panel stretched over the whole title object to darken
            // what lies behind it.
            blackPanel.transform.SetParent(title.transform, false);
            blackPanel.name = "blackFilter";
            UnityEngine.UI.Image blackImage = blackPanel.AddComponent<UnityEngine.UI.Image>();
            blackImage.color = new Color(0f, 0f, 0f, 0.3f);

            RectTransform rect= blackPanel.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0f, 0f);
            rect.anchorMax = new Vector2(1f, 1f);
            rect.offsetMin = new Vector2(0f, 0f);
            rect.offsetMax = new Vector2(0f, 0f);
            // As the first sibling the panel is drawn before, and so behind, the title's other
            // children.
            blackPanel.transform.SetAsFirstSibling();

            AbsoluteLayout abs = runtime.Layout.Root;
            // Each animation pair is started and then polled every frame until IsPlayingAll is
            // false, so the exit animation begins only after the wait animation has ended.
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

            // Releases the resource cache entry as well as destroying the instance.
            ResourceAccessor.Clear("root_place_title_layout_root");
            Destroy(title);
        }

        protected IEnumerator SetTexture(LayoutUGUIRuntime runtime, TexUVFilePack texUVFilePack)
        {
            // Builds the UV manager from the pack and pastes the textures used by the layout. If
            // IsReady is false after Initialize, it yields one frame before collecting textures.
            runtime.Initialize(new TexUVListManager[] { texUVFilePack.CreateUvManager() });
            if (!runtime.IsReady)
            {
                yield return null;
            }
            LayoutUGUIRuntime.TextureSet[] texSet = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVFilePack });
            runtime.PasteTexture(texSet);
            runtime.IsUpdate = true;
        }

        private void FontUpdate()
        {
            // Picks a font preset from the current content case. Any case other than the three
            // listed returns early and leaves titleText's font unchanged.
            int fontSelect = 0;
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    fontSelect = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    fontSelect = Font_Ctr.FNSC_INTERVIEW;
                    break;
                case OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    fontSelect = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                default:
                    return;
            }
            Font_Ctr.Instance.SetFontParam(titleText, fontSelect, Font_Ctr.LOC_TITLE, Font_Ctr.FontType.AUTO);
        }

        public virtual IEnumerator CommandStart()
        {
            // Creates the main UI under "Main" with worldPositionStays false, so it keeps its
            // prefab-local layout. It also adds the AudioSource used by this controller.
            m_mainObj = Instantiate(m_mainPrefab);
            m_mainObj.transform.SetParent(transform.Find("Main"), false);
            m_audioSource = gameObject.AddComponent<AudioSource>();

            m_textControl = m_mainObj.GetComponentInChildren<TextControl>(true);
            m_choiceControl = m_mainObj.GetComponentInChildren<ChoiceControl>(true);
            m_micEventCtrl = m_mainObj.GetComponent<AITalkButtonController>();

            m_micEventCtrl.SetStatus(AITalkButtonController.Status.Play);
            m_micEventCtrl.setSkipButtonEnable(false);
            m_micEventCtrl.SpeekTextClear();

            AbsoluteLayout abs = m_mainObj.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            // Starts a frame animation, called with 2 and 10, on each direct child AbsoluteLayout
            // except the one with ID "tbl_btnset".
            for (int i = 0; i < abs.viewCount; i++)
            {
                ViewBase vb = abs[i];
                if (vb is AbsoluteLayout)
                {
                    if (!vb.ID.Equals("tbl_btnset"))
                    {
                        abs[i].StartAnimGoStopFrame(2, 10);
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Creates the container that CommandChar and CommandImage parent into. As the first
            // sibling of the main UI it is drawn behind the UI panels.
            m_charImageObjects = new GameObject();
            m_charImageObjects.name = "charImageObjects";
            m_charImageObjects.transform.SetParent(m_mainObj.transform, false);
            m_charImageObjects.transform.SetAsFirstSibling();

            // Makes sure Julius is not left running from before. StopJulius does nothing when it
            // is already idle.
            yield return StopJulius();
        }

        IEnumerator CommandChar(ScenarioData.ScenarioDetails scenarioDetail)
        {
            Debug.LogWarning("キャラを開始します。");
            // Characters are found by name plus "Render" inside the character container. Whether
            // one exists decides what In, Out and Move do.
            Transform charTrans = m_charImageObjects.transform.Find(scenarioDetail.Name + "Render");
            // Holds the effect name only if the row's effect is listed in Config.Effects,
            // otherwise null.
            string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(scenarioDetail.Effect));
            float startPos = 0f;
            float endPos = 0f;
            switch (scenarioDetail.Move.ToUpper())
            {
                 case "IN":
                    // In only creates the character when it is not on screen yet. For a character
                    // already present, the whole branch is skipped.
                    if (charTrans == null)
                    {
                        // On a failed model load the popup is shown and the command ends without
                        // placing anything.
                        GameObject charObj = ModelManager.LoadAndCreateTexture(scenarioDetail.Name);
                        if (charObj == null)
                        {
                            PopupManager.ShowErrorPopup("Live2Dモデルのロードに失敗しました");
                            break;
                        }
                        charTrans = charObj.transform;
                        if (m_charImageObjects != null)
                        {
                            charTrans.SetParent(m_charImageObjects.transform, true);
                        }
                        else
                        {
                            charTrans.SetParent(m_mainObj.transform, true);
                        }
                        // Index 0 puts a new character behind the others before its Position depth
                        // is applied below.
                        charTrans.SetSiblingIndex(0);
                        charTrans.localPosition = new Vector3(0, 0, 0);
                        charTrans.localScale = new Vector3(1, 1, 1);

                        //移動制御コンポーネントを追加
                        CharMoveControl ctrl = charTrans.gameObject.AddComponent<CharMoveControl>();
                        var pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
                        if (pos != null)
                        {
                            // GoLeft starts the model half its own width to the right, and GoRight
                            // the same distance to the left. For example, an 800 wide model starts
                            // at X 400 or X -400, and any other effect starts directly at the
                            // Position's CenterX.
                            switch (effect.ToUpper())
                            {
                                case "GOLEFT":
                                    startPos = charTrans.GetComponent<RectTransform>().sizeDelta.x / 2;
                                    break;
                                case "GORIGHT":
                                    startPos = charTrans.GetComponent<RectTransform>().sizeDelta.x / 2 * -1.0f;
                                    break;
                                default:
                                    startPos = pos.CenterX;
                                    break;
                            }

                            charTrans.transform.localPosition = new Vector2(startPos, pos.CenterY);
                            charTrans.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                            charTrans.SetSiblingIndex(pos.Depth);

                            // Movement is set up when the start differs from the target, or for
                            // Fade even without a distance. The built-in "Fade" entry at "Center"
                            // therefore still runs an In move from 0 to 0.
                            if (startPos != pos.CenterX || effect != null && effect.ToUpper().Equals(ScenarioData.SceneEffect.Fade.ToString().ToUpper()))
                            {
                                ctrl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.In, charTrans.localPosition.x, pos.CenterX);
                                if (scenarioDetail.IsWait)
                                {
                                    yield return StartCoroutine(ctrl.MoveMonitoring());
                                }
                                else
                                {
                                    StartCoroutine(ctrl.MoveMonitoring());
                                }
                            }
                        }

                        //モーション指定が無ければ、F01W01のモーションを設定
                        if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                        {
                            // A motion that ModelManager rejects shows a popup but does not stop
                            // the scenario.
                            if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                            {
                                PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                            }
                        }
                        else
                        {
                            // With no motion given, a new character gets "F01W01".
                            ModelManager.ChangeAnimation(scenarioDetail.Name, "F01W01");
                        }
                    }
                    break;
                 case "OUT":
                    if (charTrans != null)
                    {
                        if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                        {
                            ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion);
                        }

                        // Out moves the model one full width off to the left for GoLeft, or to the
                        // right for GoRight. Any other effect leaves endPos at 0.
                        switch (effect.ToUpper())
                        {
                            case "GOLEFT":
                                endPos = charTrans.GetComponent<RectTransform>().sizeDelta.x * -1.0f;
                                break;
                            case "GORIGHT":
                                endPos = charTrans.GetComponent<RectTransform>().sizeDelta.x;
                                break;
                        }
                        // Uses the CharMoveControl added when the character came in, so Out
                        // applies only to characters created by In.
                        charTrans.GetComponent<CharMoveControl>().SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Out, charTrans.localPosition.x, endPos);
                        if (scenarioDetail.IsWait)
                        {
                            yield return StartCoroutine(charTrans.GetComponent<CharMoveControl>().MoveMonitoring());
                        }
                        else
                        {
                            StartCoroutine(charTrans.GetComponent<CharMoveControl>().MoveMonitoring());
                        }
                    }
                    break;
                case "MOVE":
                    if (charTrans != null)
                    {
                        // Move always applies the Position's scale and depth, but only animates
                        // when the X coordinate differs.
                        var pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
                        if (pos != null)
                        {
                            charTrans.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                            charTrans.SetSiblingIndex(pos.Depth);
                            if (charTrans.localPosition.x != pos.CenterX)
                            {
                                CharMoveControl ctrl = charTrans.GetComponent<CharMoveControl>();
                                ctrl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Move, charTrans.localPosition.x, pos.CenterX);
                                if (scenarioDetail.IsWait)
                                {
                                    yield return StartCoroutine(ctrl.MoveMonitoring());
                                }
                                else
                                {
                                    StartCoroutine(ctrl.MoveMonitoring());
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
                    }
                    break;
                default:
                    // An empty Move, as in every appended Char step, lands here and only changes
                    // the motion. With IsWait set, it waits for the animation to end.
                    if (charTrans != null)
                    {
                        if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                        {
                            if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                            {
                                PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                            }
                            else if (scenarioDetail.IsWait)
                            {
                                yield return StartCoroutine(ModelManager.WaitAnimEnd());
                            }
                        }
                    }
                    else
                    {
                        // A Char step for a character not on screen only raises this popup.
                        PopupManager.ShowErrorPopup("キャラの移動制御が設定されていません。");
                    }
                    break;
            }

            Debug.LogWarning("キャラを終了します。");
        }

        public virtual IEnumerator CommandSentence(ScenarioData.ScenarioDetails scenarioDetail)
        {
            //発話者がPlayerの場合
            if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name))
            {
                // An empty name or "Player" goes to the lower text area with the Japanese text.
                m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), scenarioDetail.JapaneseText);
            }
            else
            {
                m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));
                if (!string.IsNullOrEmpty(scenarioDetail.EnglishText))
                {
                    if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                    {
                        // In Try mode the English line is hidden and replaced by "SOUND ONLY".
                        m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                        {
                            Debug.Log("CommandSentence(): 日本語なし");
                        }
                        m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), scenarioDetail.EnglishText);
                    }
                }
            }
            // Logs the row whatever the speaker is.
            AddLog(scenarioDetail);

            float playTime = 2.0f;
            // Each sentence stays on screen for a fixed 2 seconds before the command can finish.
            yield return new WaitForSeconds(playTime);

            //エフェクトの終了まで待機
            if (scenarioDetail.IsWait)
            {
                // With IsWait the command also waits for the named character's move control, if
                // such a child is found under the main object.
                Transform charTrans = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
                if (charTrans != null)
                {
                    yield return StartCoroutine(charTrans.GetComponent<CharMoveControl>().MoveMonitoring());
                }
            }
        }

        public virtual IEnumerator CommandRecord()
        {
            // Loops until one recording passes the controller's judgement. The menu can interrupt
            // at several points, and a failed judgement re-enables the talk button and goes round
            // again.
            while (true)
            {
                //一時停止中は待機
                while (m_micEventCtrl.getMenuOpen())
                {
                    yield return null;
                }

                string test = "";

                Debug.LogWarning("CommandRecord!");

                // Automatic mode starts Julius at once and shows the level gauge, leaving the
                // recording's end to Julius.
                if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
                {
                    Debug.LogWarning("★start auto");
                    //自由英会話は自動計測で取る
                    JuliusManager.Instance.StartJulius(false);
                    StartCoroutine(m_micEventCtrl.MetaerGage());
                    m_micEventCtrl.ChangeMicStatus(AITalkButtonController.MicStatus.auto);
                    m_micEventCtrl.SetStatus(AITalkButtonController.Status.Speak);
                    sendEndFlag = true;
                }
                else
                {
                    // Manual mode waits for a first setRecordingStatus(true) from the button to
                    // start and a second one to stop. isRecording is cleared first so that a stale
                    // press is not taken as the start.
                    isRecording = false;

                    Debug.LogWarning("★start manual");

                    m_micEventCtrl.ChangeMicStatus(AITalkButtonController.MicStatus.push);
                    m_micEventCtrl.SetStatus(AITalkButtonController.Status.Speak);

                    while (true)
                    {
                        if (isRecording)
                        {
                            Debug.LogWarning("★push button 1");

                            isRecording = false;
                            break;
                        }
                        else if (m_micEventCtrl.getMenuOpen())
                        {
                            Debug.LogWarning("★open menu");

                            break;
                        }
                        yield return null;
                    }

                    // If the menu opened before recording began, the loop restarts, which first
                    // waits for the menu to close.
                    if (m_micEventCtrl.getMenuOpen())
                    {
                        Debug.LogWarning("★record continue");

                        continue;
                    }

                    Debug.LogWarning("★start manual record");

                    // Clears the first press so that only a new press ends the recording. The
                    // second wait also ends when the menu opens or the controller raises its
                    // auto-stop flag.
                    isRecording = false;
                    JuliusManager.Instance.StartJulius(false);
                    StartCoroutine(m_micEventCtrl.MetaerGage());

                    while (true)
                    {
                        if (isRecording)
                        {
                            Debug.LogWarning("★push button 2");
                            break;
                        }
                        else if (m_micEventCtrl.getMenuOpen())
                        {
                            Debug.LogWarning("★open menu");
                            break;
                        }
                        else if (m_micEventCtrl.getAutoStopFlag())
                        {
                            Debug.LogWarning("★Auto stop");
                            break;
                        }
                        yield return null;
                    }

                    // Stops Julius however the wait ended, so the result below always belongs to
                    // this take.
                    JuliusManager.Instance.Stop(false);

                    Debug.LogWarning("★end manual record");
                }


                // The result is read only once Julius has stamped a RecEnd time. DateTime.MinValue
                // means the recording has not ended yet.
                while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
                {
                    yield return null;
                }

                // The judgement itself is made by the button controller, and this method only
                // reads the flag.
                if (m_micEventCtrl.getJudgeFlag())
                {
                    Debug.Log("Recording Success");
                    juliusResult = JuliusManager.Instance.GetResult();
                    if (juliusResult.isPass2.Count > 0)
                    {
                        // Uses only the first second-pass candidate, upper-cased and trimmed, and
                        // stays empty when there is none. The value is logged only.
                        test = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
                    }

                    Debug.Log("JuliusCheckForSayItDescribeThePictures:ユーザー発話文字列=" + test);

                    phonemeInfo = new ChatGPTPhonemeInfo();
                    phonemeInfo.part = 2;
                    // Waits for the phoneme data through the callback before finishing, so the
                    // later Send step finds phonemeInfo complete.
                    yield return juliusResult.GetPhoneme(r => { phonemeInfo.phoneme = r; });


                    JuliusManager.Instance.Stop(false);
                    break;
                }
                else
                {

                    Debug.Log("Recording Failed");

                    // After a failed take the talk button is enabled again, and the loop waits
                    // while the controller reports Stop before trying again.
                    m_micEventCtrl.StartTalkButtonActive(true);

                    while (m_micEventCtrl.GetScenarioStatus() == AITalkButtonController.Status.Stop)
                    {
                        yield return null;
                    }
                }
            }
            yield return null;
        }


        /// <summary>
        /// 採点結果の評価
        /// </summary>
        /// <param name="score">採点結果</param>
        /// <returns></returns>
        private IEnumerator EvaluationValid(int score)
        {
            // Hides the evaluation animator's object for one frame, sets the first sprite of
            // m_evalSpriteList and shows the object again. The list must hold at least one sprite.
            m_evalOncemoreAnimator.gameObject.SetActive(false);
            yield return null;

            m_evalOncemoreImage.sprite = m_evalSpriteList[0];

            m_evalOncemoreAnimator.gameObject.SetActive(true);
        }

        [SerializeField]
        private UnityEngine.UI.Image m_evalOncemoreImage;
        [SerializeField]
        private Animator m_evalOncemoreAnimator;

        [SerializeField]
        private List<Sprite> m_evalSpriteList;

        AudioSource m_audioSource;

        /// <summary>
        /// Called by the UI when the talk button is pressed. CommandRecord's manual loops consume
        /// the true value and reset it.
        /// </summary>
        public void setRecordingStatus(bool newbool)
        {
            isRecording = newbool;
        }

        bool isRecording;
        /// <summary>
        /// Turns the last recording into one conversation turn and appends the expression, Voice
        /// and idle steps for the reply. It clears sendEndFlag only when every step succeeds.
        /// </summary>
        public async void CommandSend()
        {
            Debug.LogWarning("送信を開始します。");

            m_micEventCtrl.SetButtonInteractable(false);
            m_micEventCtrl.ChangeMicStatus(AITalkButtonController.MicStatus.justawait);

            //録音結果を送信
            string filePath = juliusResult.GetRecordingFilePath();

            Debug.LogWarning("CommandSend : init");

            // The recording is transcribed first, then the text is shown, logged and sent to the
            // chat model. A failure in any of these steps lands in the catch block.
            try
            {
                //extraTextにWhisperの出力を格納
                string extraText = await whisperConnection.RequestAsync("https://api.openai.com/v1/audio/transcriptions", filePath, null);

                Debug.LogWarning("CommandSend : Whisper end");

                // The transcription is shown in the lower talk text before the reply arrives.
                m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), extraText);



                //ユーザの発話分をLogに追加
                ScenarioData.ScenarioDetails user = new ScenarioData.ScenarioDetails();
                user.EnglishText = extraText;
                user.Name = "Player";
                AddLog(user);

                Debug.LogWarning("CommandSend : User Text end");

                //ユーザの発話情報を追加
                phonemeInfo.recognitionText = extraText;
                // The user turn gets the current order number and the reply gets the next one.
                // With speechOrderCount at 3, the user text is 3, the reply is 4, and the counter
                // ends at 5.
                phonemeInfo.speechOrder = speechOrderCount;
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeInfo);
                speechOrderCount++;


                // The reply becomes the shared textResult that the appended Voice step plays.
                textResult = await chatGPTConnection.RequestAsync(extraText);

                Debug.LogWarning("CommandSend : ChatGPT end");

                //ChatGPTの返答情報を追加
                var phonemeInfo_ = new ChatGPTPhonemeInfo();
                phonemeInfo_.part = 1;
                phonemeInfo_.recognitionText = textResult.text;
                phonemeInfo_.speechOrder = speechOrderCount;
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeInfo_);
                // Right after this, addEmotionDetails appends a Char step with the emotion's
                // motion, a Voice step and an idle Char step.
                speechOrderCount++;

                //感情を表すテキスト
                addEmotionDetails(textResult.emotion);

                m_micEventCtrl.SpeekUpperTextClear();
                
                //発話者名を表示
                m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName("EmmyTeacher"));

                //返答を表示
                m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);

                //感情テキスト
                if (PlayData.Instance.isDebugBuild)
                {
                    m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion);
                }

                // Clears the recorded wave data once it has been used.
                JuliusManager.Instance.GetResult().ClearWaveFile();

                Debug.LogWarning("CommandSend : Live2D Text end");

                //Chat文章のLogに追加
                user = new ScenarioData.ScenarioDetails();
                user.EnglishText = textResult.text;
                user.Name = "EmmyTeacher";
                AddLog(user);

                // Clearing the flag lets ExecuteCommand move on to the steps appended above.
                sendEndFlag = false;
            }
            catch (System.Exception f)
            {
                // Any failure shows a network error popup whose OK button goes to the Boot scene.
                // sendEndFlag stays true, so the scenario does not advance.
                Debug.LogError("Error Message: " + f.Message);
                PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Error,
                                                     PopupS_Controller.InfoLevel.Error,
                                                     MultilingualString.GetString(MultilingualString.StringType.error_network),
                                                     () =>
                                                     {
                                                         PopupManager.ReleasePopupS();
                                                         SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                                     },
                                                     false);
            }

        }

        /// <summary>
        /// Waits the voice play time rounded up to whole seconds, for example 3.2 seconds becomes
        /// 4, then clears voicePlaying for CommandVoiceText.
        /// </summary>
        public async void waitVoiceEnd()
        {
            Debug.Log("Wait Time : " + (int)Math.Ceiling(VoiceManager.GetPlayTime()));
            await UniTask.Delay(TimeSpan.FromSeconds((int)Math.Ceiling(VoiceManager.GetPlayTime())));
            voicePlaying = false;
            Debug.Log("Wait Time End");
        }

        bool voicePlaying = false;

        /// <summary>
        /// Speaks the current reply with the character's AudioSource. It then decides whether the
        /// conversation goes on with another Record, Char and Send, or ends.
        /// </summary>
        public virtual IEnumerator CommandVoiceText()
        {
            m_micEventCtrl.SetButtonInteractable(false);
            m_micEventCtrl.ChangeMicStatus(AITalkButtonController.MicStatus.justawait);

            //AzureTTSで音声を再生
            bool result = false;
            AudioSource audioSource = ModelManager.GetAudioSource("EmmyTeacher");
            voicePlaying = true;
            // PlayVoice reports success through the callback into result, which is used only for
            // the log below.
            yield return VoiceManager.PlayVoice("EmmyTeacher",textResult.text, audioSource, (bool res) =>
            {
                result = res;
            });

            // Fire-and-forget timer. The do-while loop below yields at least one frame and then
            // polls voicePlaying until the timer clears it.
            waitVoiceEnd();

            do
            {
                yield return null;
            }
            while (voicePlaying == true);

            if (!result)
            {
                Debug.Log("AzureTTSで音声を再生できませんでした。");
            }
            else
            {
                Debug.Log("AzureTTS 完了");
            }

            // When the reply is flagged isCheck, the ending steps are appended and the mic button
            // is disabled. Otherwise the next recording turn is appended, placed after the idle
            // Char step already queued.
            if (textResult.isCheck)
            {
                Debug.Log("会話カウントを超えました。");
                addEndDetail();

                m_micEventCtrl.setTestFlag(true);
                m_micEventCtrl.MicButtonSetValid(false);
            }
            else
            {
                //返答を録音するコマンドを追加
                addRecordDetails();
            }

            yield return null;
        }

        /// <summary>
        /// Plays the end animation and releases resources. It then stores the study result, posts
        /// the collected phoneme list and loads the result scene. The API callbacks are empty, so
        /// the scene changes whatever the response is.
        /// </summary>
        public virtual IEnumerator CommandEnd()
        {
            m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), "Good Job!");

            yield return QuestEndEffect();

            //全ダイアログを解放する
            yield return StartCoroutine(Release());
            // Unity runs a started coroutine up to its first yield at once, so studyEnd's fields
            // are set before it is assigned to PlayData on the next line.
            StartCoroutine(SetDummyStudyEnd());
            PlayData.Instance.StudyEnd = studyEnd;

            AiTalkGameEndApiRequest request = new AiTalkGameEndApiRequest();
            request.phoneameList = PlayData.Instance.GameResult.chatGPTPhonemeList;
            // Sends the phoneme list gathered by AddChatGPTPhonemeInfo over the whole session,
            // together with the affiliation and teaching-material ids.
            yield return WebApiManager.Instance.AiTalkGameEnd(
                PlayData.Instance.isAffiliationID,
                PlayData.Instance.isTeachingMaterialsID,
                request,
                (AiTalkGameEndResponse res, ApiConnection apiRet) =>
                {

                },
                (Error error) =>
                {

                }
            );


            // Runs after the request coroutine finishes.
            SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// Cleared by CommandWait after four seconds and polled by ExecuteCommand for the Wait
        /// step.
        /// </summary>
        bool waitFlag = true;
        public IEnumerator CommandWait()
        {
            // Wait steps last a fixed four seconds.
            yield return new WaitForSeconds(4);
            waitFlag = false;
        }

        /// <summary>
        /// Requests the opening reply with no user text and stores it in textResult. Its phoneme
        /// entry is part 1 with no speech order.
        /// </summary>
        public async void ChatGPTFirstConnection()
        {
            try
            {
                textResult = await chatGPTConnection.RequestAsync(null);
                // The flag is cleared before the phoneme entry is added. Both happen in the same
                // continuation, so ExecuteCommand, which polls on later frames, sees both done.
                sendEndFlag = false;

                //ChatGPTの返答情報を追加
                var phonemeInfo_ = new ChatGPTPhonemeInfo();
                phonemeInfo_.part = 1;
                phonemeInfo_.recognitionText = textResult.text;
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeInfo_);
            }
            catch (System.Exception f)
            {
                // On failure a popup sends the player to Boot, and sendEndFlag stays true.
                Debug.LogError("Error Message: " + f.Message);
                PopupManager.ShowErrorPopup("ネットワークに接続できませんでした。",
                () =>
                {
                    PopupManager.ReleasePopup();
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                });
            }
        }

        /// <summary>
        /// Shows the opening reply and queues the expression, Voice and idle steps for it. It then
        /// briefly stops the controller and Julius, and sets the status back to Play before
        /// returning, so ExecuteCommand's Stop wait does not hold.
        /// </summary>
        public IEnumerator ChatGPTResultView()
        {
            //感情を表すテキスト
            addEmotionDetails(textResult.emotion);

            m_micEventCtrl.SpeekUpperTextClear();

            //発話者名を表示
            m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName("EmmyTeacher"));

            //返答を表示
            m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);

            //感情テキスト
            if (PlayData.Instance.isDebugBuild)
            {
                m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion);
            }

            //Chat文章のLogに追加
            ScenarioData.ScenarioDetails user = new ScenarioData.ScenarioDetails();
            user.EnglishText = textResult.text;
            user.Name = "EmmyTeacher";
            AddLog(user);

            //Juliusを停止
            m_micEventCtrl.SetStatus(AITalkButtonController.Status.Stop);
            // Waits until any running recognition has fully stopped before setting the status back
            // to Play.
            yield return StopJulius();
            //再開する
            m_micEventCtrl.SetStatus(AITalkButtonController.Status.Play);

            yield return null;
        }

        //仮のスタディエンド
        IEnumerator SetDummyStudyEnd()
        {
            // Copies middleItemName from the StudyEnd held by PlayData before it is replaced, and
            // sets talkEval and judgement to 1.
            studyEnd.middleItemName = PlayData.Instance.StudyEnd.middleItemName;
            studyEnd.talkEval = 1;
            studyEnd.judgement = 1;

            yield return null;
        }

        IEnumerator QuestEndEffect()
        {
            // Shows the end animation in front of the other UI and waits each frame until it stops
            // playing.
            GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform.Find("Main").transform);
            goodWork.transform.SetAsLastSibling();

            while (goodWork.GetComponent<Project.Quest.QuestEndAnimation>().IsPlaying())
            {
                yield return null;
            }

            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
        }

        public IEnumerator Release()
        {
            // Releases popups, all character models, the voice text file and the scenario bundle
            // that DataManager holds, in that order, within one call.
            PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");
            ModelManager.AllUnLoadLive2DModel();
            Debug.Log("Live2Dモデル破棄完了");

            //音声再生を終了
            VoiceText.EndVoiceTextFile();
            Debug.Log("VoiceText終了");

            //Jsonデータの破棄
            DataManager.Instance.UnloadScenarioAssetBundle();
            Debug.Log("シナリオJsonのAssetBundleをUnload");

            yield return null;
        }

        /// <summary>
        /// Entries are shared by reference with the log view, which receives this list when OpenLog
        /// runs.
        /// </summary>
        protected void AddLog(ScenarioData.ScenarioDetails details)
        {
            m_talkLogList.Add(details);
        }

        private bool ExtractBackgroundInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Background rows: name, then Position name.
            detail.Name = rowInfo[1];
            detail.Position = rowInfo[2];
            return true;
        }

        private bool ExtractImageInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Image rows: name, Move, Effect, Position. A row with fewer than five fields throws
            // at the array index.
            detail.Name = rowInfo[1];
            detail.Move = rowInfo[2];
            detail.Effect = rowInfo[3];
            detail.Position = rowInfo[4];
            return true;
        }

        private bool ExtractIntroInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Intro rows: Japanese title text, then a wait flag where only "1" means true.
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        private bool ExtractCharaInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Char rows need seven fields: name, motion, Move, Effect, Position and a wait flag.
            detail.Name = rowInfo[1];
            detail.Motion = rowInfo[2];
            detail.Move = rowInfo[3];
            detail.Effect = rowInfo[4];
            detail.Position = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            return true;
        }

        private bool ExtractSentenceInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Sentence rows need seven fields, and an eighth field, when present, is the voice
            // file name.
            detail.Name = rowInfo[1];
            detail.JapaneseText = rowInfo[2];
            detail.EnglishText = rowInfo[3];
            detail.VoiceText = rowInfo[4];
            detail.JuliusText = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            if (rowInfo.Length >= 8)
            {
                detail.VoiceFile = rowInfo[7];
            }
            return true;
        }

        private bool ExtractRondomSentenceInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Random sentence rows need nine fields: the sentence fields, a float percentage
            // parsed with float.Parse and a label. A tenth field, when present, is the voice file.
            detail.Name = rowInfo[1];
            detail.JapaneseText = rowInfo[2];
            detail.EnglishText = rowInfo[3];
            detail.VoiceText = rowInfo[4];
            detail.JuliusText = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            detail.Percentage = float.Parse(rowInfo[7]);
            detail.Label = rowInfo[8];
            if (rowInfo.Length >= 10)
            {
                detail.VoiceFile = rowInfo[9];
            }
            return true;
        }

        private bool ExtractLabelInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            return true;
        }

        private bool ExtractSwitchInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Switch rows need ten fields, with an optional eleventh holding an integer speechID.
            // Field 8 is the point value and field 9 the random flag.
            detail.Name = rowInfo[1];
            detail.IsHidden = rowInfo[2].Equals("1");
            detail.JapaneseText = rowInfo[3];
            detail.EnglishText = rowInfo[4];
            detail.VoiceText = rowInfo[5];
            detail.JuliusText = rowInfo[6];
            detail.Label = rowInfo[7];
            detail.IsRandom = rowInfo[9].Equals("1");
            if (rowInfo.Length >= 11)
            {
                detail.speechID = int.Parse(rowInfo[10]);
            }

            //ポイントが数値でない場合
            if (!int.TryParse(rowInfo[8], out detail.Point))
            { 
                // A non-numeric point counts as 0. Only "-" also clears addSwitchCntFlag, so "-"
                // gives 0 without counting and "x" gives 0 but still counts.
                detail.Point = 0;

                //"-"の場合はカウントしない
                if ("-".Equals(rowInfo[8]))
                {
                    detail.addSwitchCntFlag = false;
                }
            }
            return true;
        }

        private bool ExtractGoToInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            detail.Label = rowInfo[1];
            return true;
        }

        private bool ExtractEffectInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            detail.Effect = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        private bool ExtractHelpInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            detail.Expression = rowInfo[2];
            detail.Motion = rowInfo[3];
            detail.Move = rowInfo[4];
            return true;
        }

        private bool ExtractHelpSentenceInfo(ref ScenarioDetails detail, string[] rowInfo)
        {
            // Help sentences always name "EmmyTeacher" as the speaker, whatever the row says.
            detail.Name = "EmmyTeacher";
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        private string getEmotionText(int emotionIndex)
        {
            string setelText;

            // Maps the emotion index from the chat reply to a motion code for the Char step and
            // logs the label in each case. Index 5 uses FAILED_MOTION, and -1 or any other value
            // gets the default motion.
            switch (emotionIndex)
            {
                case 1:
                    Debug.Log("emotion : Interest");
                    setelText = "F01M05";
                    break;
                case 2:
                    Debug.Log("emotion : Joy");
                    setelText = "F02M03";
                    break;
                case 3:
                    Debug.Log("emotion : Surprise");
                    setelText = "F06M16";
                    break;
                case 4:
                    Debug.Log("emotion : Acceptance");
                    setelText = "F01M02";
                    break;
                case 5:
                    Debug.Log("emotion : Apprehension");
                    setelText = FAILED_MOTION;
                    break;
                case -1:

                default:
                    Debug.Log("emotion : Default");
                    setelText = "F01M01";
                    break;
            }
            return setelText;
        }

        public IEnumerator startJulius()
        {

            // Starts recognition and the level gauge without waiting for either, then yields one
            // frame.
            JuliusManager.Instance.StartJulius(false);
            StartCoroutine(m_micEventCtrl.MetaerGage());
            Debug.Log("-- 音声入力受付開始 --");
            yield return null;

        }

        public IEnumerator StopJulius()
        {
            // Acts only while Julius is starting or recognizing. Otherwise it just yields one
            // frame.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Start ||
                JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // UI input is disabled while Julius shuts down, so no button can start a new take
                // mid-stop.
                m_eventSystem.enabled = false;

                Debug.Log("■ Juliusを停止 ■");

                JuliusManager.Instance.Stop(false);

                // Waits until Julius reports Initialize before turning input back on.
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }

                m_eventSystem.enabled = true;
            }
            yield return null;
        }

        /// <summary>
        /// ログを開く
        /// </summary>
        public IEnumerator OpenLog()
        {
            Debug.LogWarning("start OpenLog");

            // Opens the conversation log in front of the other UI, textures it and fills it from
            // m_talkLogList.
            GameObject logObj = ResourceAccessor.GetPrefab("root_quest_conv_log_layout_root", transform.Find("Main").transform);
            logObj.transform.SetAsLastSibling();
            logObj.transform.localPosition = new Vector3(0, 0, 0);
            logObj.transform.localScale = new Vector3(1, 1, 1);

            Debug.LogWarning("OpenLog : SetTexture");
            LayoutUGUIRuntime runtime = logObj.GetComponent<LayoutUGUIRuntime>();
            yield return StartCoroutine(SetTexture(runtime, m_logTexUVFilePack));

            Debug.LogWarning("OpenLog : SetLogList");
            logObj.GetComponent<LogControl>().SetLogList(m_talkLogList);
            // A destroyed Unity object compares equal to null, so this waits until the log view
            // closes itself.
            while (logObj != null)
            {
                yield return null;
            }

            Debug.LogWarning("OpenLog : wait End");
            //ログ表示が連続で呼ばれないように調整
            yield return new WaitForSeconds(0.5f);

            // The 0.5 second pause before this cleanup keeps the log from being reopened at once.
            ResourceAccessor.Clear("root_quest_conv_log_layout_root");
        }

        public IEnumerator Pause()
        {
            // Setting Stop holds ExecuteCommand between commands. Julius is then stopped before
            // the button sound plays.
            m_micEventCtrl.SetStatus(AITalkButtonController.Status.Stop);
            yield return StopJulius();

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        }

        public void Resume()
        {
            // Setting Speak ends the Stop wait in ExecuteCommand and CommandRecord.
            m_micEventCtrl.SetStatus(AITalkButtonController.Status.Speak);
        }

        private void addRecordDetails()
        {
            // Appends one conversation turn: record the answer, play a Char motion while the reply
            // is prepared, then Send. Its empty Move means CommandChar only changes the motion.
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();
            //Record
            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Record";
            m_scenarioData.ScenarioList.Add(detail);

            //音声作成までの首かしげ
            detail = new ScenarioData.ScenarioDetails();
            // IsWait is false, so Send starts while the motion plays.
            detail.Command = "Char";
            detail.Name = "EmmyTeacher";
            detail.Motion = "F06M05";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            //ChatGPTに送信
            detail = new ScenarioData.ScenarioDetails();
            // Send relies on the Record step before it having set juliusResult and phonemeInfo.
            detail.Command = "Send";
            m_scenarioData.ScenarioList.Add(detail);
        }

        private void addEmotionDetails(int emotionIndex)
        {
            // Appends the steps that present a reply: an emotion motion, the Voice step, then a
            // return to the idle motion.
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();
            //感情表現
            //表情モーションを再生
            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = "EmmyTeacher";
            detail.Motion = getEmotionText(emotionIndex);
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            // The Voice step plays textResult and appends either the next turn or the ending.
            detail.Command = "Voice";
            m_scenarioData.ScenarioList.Add(detail);
            //待機モーションに戻す
            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = "EmmyTeacher";
            detail.Motion = "F02W01";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);
        }

        private void addEndDetail()
        {
            // Appends the ending: a waited closing motion, a four-second Wait, the idle motion,
            // then End.
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();
            //お礼を言って退場するエンディング作成
            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = "EmmyTeacher";
            detail.Motion = "F02M03";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            // This step waits for the motion to end, through CommandChar's default branch.
            detail.IsWait = true;
            m_scenarioData.ScenarioList.Add(detail);

            //待機
            detail = new ScenarioData.ScenarioDetails();
            // Handled in ExecuteCommand through waitFlag and CommandWait.
            detail.Command = "Wait";
            m_scenarioData.ScenarioList.Add(detail);


            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = "EmmyTeacher";
            detail.Motion = "F02W01";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            //フェーズエンドに移行
            detail = new ScenarioData.ScenarioDetails();
            // End plays the end effect, sends the results and leaves for the result scene.
            detail.Command = "End";
            m_scenarioData.ScenarioList.Add(detail);
        }

        public bool IsPopupExist()
        {
            // True when a popup is open or the log layout is still loaded.
            return PopupManager.IsExistPopUp() || ResourceAccessor.Exist("root_quest_conv_log_layout_root");
        }

        public void QuitQuest()
        {
            // Starts the quit sequence as a coroutine so Release can yield.
            StartCoroutine(Quit());
        }

        IEnumerator Quit()
        {
            // Stops recognition first so that no recording is left running while resources are
            // released.
            JuliusManager.Instance.Stop(false);

            yield return StartCoroutine(Release());
            //仮のスタディエンド
            StartCoroutine(SetDummyStudyEnd());

            yield return null;

            // Sets the home page flags before loading Home. Unlike CommandEnd, this path does not
            // assign studyEnd to PlayData.
            PlayData.Instance.isPageTop = PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

    }
}
