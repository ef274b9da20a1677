/*
 * Runs one AI conversation session: Start reads a prompt asset from an asset bundle, builds the
 * Whisper and ChatGPT connections, turns a built-in JSON scenario into a command list and starts
 * ExecuteCommand as a coroutine. ExecuteCommand walks m_scenarioData.ScenarioList by index while
 * the list keeps growing, because addRecordDetails, addEmotionDetails and addEndDetail append new
 * commands during play. That makes the session loop through Record, Char, Send, Char, Voice, Char
 * and back to Record, until a reply has isCheck set and End is queued instead. The async methods
 * CommandSend and ChatGPTFirstConnection report completion only by clearing sendEndFlag, which the
 * coroutine polls each frame. Between commands, the status of the button controller created in
 * CommandStart gates progress.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using Cysharp.Threading.Tasks;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

namespace Project.Common
{
    public class SolvitraAITalkMainController : MonoBehaviour
    {
        /** 背景Sprite仮画像 */
        [SerializeField] protected Sprite m_backGround;
        /** レイアウトUGUIのメイン画面プレハブ */
        [SerializeField] protected GameObject m_mainPrefab;
        /** メイン画面生成後の */
        protected GameObject m_mainObj;
        /** タイトルテクスチャUVファイル */
        [SerializeField] protected TexUVFilePack m_titleTexUVFilePack;
        /** ログテクスチャUVファイル */
        [SerializeField] TexUVFilePack m_logTexUVFilePack;
        /** シナリオデータ */
        private ScenarioData m_scenarioData = new ScenarioData();
        /** シナリオデータ１行 */
        private ScenarioData.ScenarioDetails m_scenarioDetails = new ScenarioData.ScenarioDetails();
        /** コマンド実行コルーチン */
        private IEnumerator m_scenarioCoroutine = null;
        /** 選択肢の情報を格納 */
        private List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();
        /** 表示されている（隠しオプション指定されていない）選択肢のリスト */
        private List<ScenarioData.ScenarioDetails> m_notHiddenChoiceList = new List<ScenarioData.ScenarioDetails>();
        /** デフォルト選択肢名 */
        protected string m_defaultChoice;
        /** ランダム用 */
        private List<ScenarioData.ScenarioDetails> m_randomList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Session-local conversation log handed to the log screen by OpenLog; AddLog also mirrors
        /// every entry into PlayData's shared log.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
        private Dictionary<string, string> m_playersVoiceDictionary = new Dictionary<string, string>();

        protected Status m_scenarioStatus;
        protected Status m_beforeStatus;
        protected bool isStatusChange = false;
        Status m_bkStatus;
        int m_juliusIndex;
        /** チェック失敗回数 */
        protected int m_failedCount = 0;
        /** Juliusで取ったランダムを格納（後でトークに渡す） */
        private ScenarioData.ScenarioDetails m_juliusChoice;

        /** シナリオをスキップするフラグ */
        protected bool isSkip = false;
        /** 音声の再生が終了したか */
        protected bool m_voicePlayEndFlg = false;
        /** 音声の再生時間の格納用 */
        protected float m_voicePlayTime = 0;
        /** 音声再生の割合計算 */
        protected float m_deltaTime = 0f;
        /** VoiceTextの再生時間格納用 */
        protected float m_volumeCnt;
        /** ボタンを押した時の明るさの割合 */
        const float RATIO = 0.5f;
        /** シナリオファイル名 */
        string m_scenarioName;

        private GameObject m_juliusDebugObject;
        [HideInInspector] protected GameObject m_charImageObjects;

        /// <summary>
        /// Taken from the main prefab in CommandStart, so it is null until the Start command has
        /// run; every later command and the polling loop in ExecuteCommand depend on it.
        /// </summary>
        protected SolvitraAITalkButtonController m_micEventCtrl;
        protected TextControl m_textControl;
        protected ChoiceControl m_choiceControl;

        private RetireRequest m_retire = new RetireRequest();

        /// <summary>Julius結果保存用リスト</summary>
        protected List<ChatGPTPhonemeInfo> m_phonemeDataList = new List<ChatGPTPhonemeInfo>();

        /// <summary>音声言語指標(PhAT)正解/不正解用モーション</summary>
        protected const string FAILED_MOTION = "F06M09";

        //会話方式 UAZU
        public DataManager.ScenarioType m_scenarioType;

        /// <summary>
        /// Built in CommandRecord with part 2 and the phoneme callback result, then completed in
        /// CommandSend with the raw recognized text and the speech order before it is stored in
        /// PlayData.
        /// </summary>
        private ChatGPTPhonemeInfo phonemeInfo;
        protected bool isPhonemeSend;
        private bool isNotSpeak;
        private Text titleText;
        public bool isRestartPushToTalk;
        /// <summary>
        /// Prompt bundle loaded in Start from the id built out of the teaching-material and content
        /// ids; Start releases any previously held bundle before loading.
        /// </summary>
        private AssetBundle m_scenarioAssetBundle;
        private WhisperConnection whisperConnection;
        private ChatGPTConnection chatGPTConnection;
        [SerializeField] private Image m_evalOncemoreImage;
        [SerializeField] private Animator m_evalOncemoreAnimator;
        [SerializeField] private List<Sprite> m_evalSpriteList;
        /// <summary>
        /// Deserialized NG-word list; it stays null when DataManager has no NG-word asset, and
        /// CommandSend then shows the recognized text unmasked.
        /// </summary>
        private ForbiddenWord m_forbiddenWord;
        private AudioSource m_audioSource;
        /// <summary>
        /// Result of the latest recording, set by CommandRecord and read by CommandSend for the
        /// recorded file path, so a Send command needs a Record command before it.
        /// </summary>
        private JuliusResult juliusResult;

        // 自由会話エンヴィジョン対応
        protected string isOrgAnswerText = "";

        /// <summary>
        /// Scenario header in JSON, left open with a trailing comma; Start appends the ScenarioList
        /// member and the closing brace, and only after that is the string parsed by
        /// JsonDataToScenarioData.
        /// </summary>
        private string aiScenario = "{\"Ver\":1,\"SVer\":1,\"Name\":\"101060109\",\"IPA\":\"0\",\"Player\":\"EmmyTeacher\",\"Config\":{\"BackGrounds\":[{\"Name\":\"back\",\"FileName\":\"0044\"}],\"Characters\":[\"Lindsey\",\"Ralph\",\"EmmyTeacher\",\"Alicia\",\"Daniel\",\"Ted\",\"AliciaUniform\",\"LindseyCasual\"],\"Particles\":[\"par1\",\"par2\",\"par3\"],\"Effects\":[\"GoLeft\",\"GoRight\",\"None\",\"Fade\"],\"Positions\":[{\"Name\":\"BackGround\",\"CenterX\":0,\"CenterY\":0,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Center\",\"CenterX\":0,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Left\",\"CenterX\":-150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Right\",\"CenterX\":150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"LeftFront\",\"CenterX\":-150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":1},{\"Name\":\"RightFront\",\"CenterX\":150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":1}],\"Sounds\":[{\"Name\":\"bgm1\",\"FileName\":\"bgm1.wav\"},{\"Name\":\"bgm2\",\"FileName\":\"bgm2.wav\"}],\"Images\":[]},";
        /// <summary>
        /// Starts at 1 and is incremented after the user utterance and again after the AI reply in
        /// CommandSend, so user turns get 1, 3, 5 and replies get 2, 4, 6; the opening reply from
        /// ChatGPTFirstConnection gets no order value.
        /// </summary>
        public int speechOrderCount = 1;
        /// <summary>
        /// Set true by ExecuteCommand when a Wait command starts and cleared by CommandWait after
        /// its delay; the coroutine spins on it.
        /// </summary>
        bool waitFlag = true;

        /// <summary>最初の会話のプロンプトのデータ型定義</summary>
        [Serializable]
        public class First
        {
            /** AIへの条件文 */
            public string prompt;
            /** シチュエーション終了時のAIの発話 */
            public string last_question;
        }

        /// <summary>シチュエーション終了前の会話のプロンプトのデータ型定義</summary>
        [Serializable]
        public class Second
        {
            /** AIへの条件文 */
            public string prompt;
            /** 会話数 */
            public string max_count;
        }

        /// <summary>プロンプトのデータ型定義</summary>
        [Serializable]
        public class LoadData
        {
            /** AIのデフォルトキャラ名 */
            public string defaultCharacter;
            /** 1ターン目 */
            public First first;
            /** 会話を続ける時 */
            public Second second;
            /// <summary>
            /// JsonUtility does not fill Dictionary fields, so Start strips the logit_bias block
            /// from the text, parses it by hand and assigns the result here after deserialization.
            /// </summary>
            public Dictionary<int, int> logit_bias;
            public float temperature;
            public string model = "";
        }

        public enum Status
        {
            Ready,
            Play,
            Recording,
            Stop,
            Speak,
            End
        }

        // NGワード設定データのクラス
        [Serializable]
        public class ForbiddenWord
        {
            public List<string> forbidden_word;
        }
        public bool isMicOn { get; set; } = false;

        /// <summary>
        /// Result record created in Start; CommandEnd copies the previous middleItemName into it
        /// and stores it in PlayData.
        /// </summary>
        private StudyEnd studyEnd;

        /// <summary>
        /// Chooses the heading font set from the organization content case and applies it to
        /// titleText; for any other case it returns without touching the text. It relies on
        /// titleText having been assigned, which CommandIntro does just before calling it.
        /// </summary>
        private void FontUpdate()
        {
            var fontCtrType = 0;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                // ロールプレイ シチュエーション一覧への見出し
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    fontCtrType = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                // 面接練習 場面一覧への見出し
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    fontCtrType = Font_Ctr.FNSC_INTERVIEW;
                    break;
                // 自社紹介・商品説明 シーン一覧への見出し
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    fontCtrType = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                default:
                    return;
            }

            // 見出しテキスト
            Font_Ctr.Instance.SetFontParam(titleText, fontCtrType, Font_Ctr.LOC_TITLE, Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// Loads and prepares everything before the scenario runs; the order matters because the
        /// ChatGPT connection needs the parsed prompt and ExecuteCommand needs the scenario list.
        /// </summary>
        private void Start()
        {
            Debug.LogWarning("自由英会話 コンテンツを開始します。");
            // PlayData.Instance.isIAP可視化
            Debug.LogWarning("VoiceText Use : " + PlayData.Instance.isIAP);

            // Debug builds only: adds on-screen log buttons at fixed offsets.
            if (PlayData.Instance.isDebugBuild)
            {
                PlayData.Instance.DebugAzureTTSLogButton(new Vector2(150f, -50f));
                PlayData.Instance.DebugVoiceLogButton(new Vector2(50f, -150f), new Vector2(0f, -310f));
                PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(50f, -250f));
            }

            // Closes the scenario JSON: the command list is Start, BackGround, ChatGPTInit, a Char
            // entrance with a Fade at the Center position, and ChatGPTResultView; everything after
            // that is appended at run time.
            aiScenario += "\"ScenarioList\":[\"Start;\",\"BackGround;back;BackGround\",\"ChatGPTInit;\",\"Char;EmmyTeacher;F01W01;In;Fade;Center;1\",\"ChatGPTResultView\"]}";
            // Cached so StopJulius can block UI input while recognition shuts down.
            m_eventSystem = FindObjectOfType<EventSystem>();
            Input.multiTouchEnabled = false;
            PlayData.Instance.GameResultClear();

            ModelManager.Init();

            // Clears the shared log so the result screen only sees lines from this session.
            PlayData.Instance.m_talkLogList.Clear();
            studyEnd = new StudyEnd();

            // アセットバンドル準備
            if (m_scenarioAssetBundle != null)
            {
                // Releases a bundle still held by this component before the prompt bundle is
                // fetched again.
                AssetBundleManager.Instance.UnloadAssetBundle("prompt", true);
                m_scenarioAssetBundle = null;
            }

            // アセットバンドルからデータ読込

            string promptId = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + PlayData.Instance.isContentID;

            // The prompt id has the form "org_<material id>_<content id>", for example material 3
            // and content 7 give "org_3_7".
            Debug.Log("start scenario : " + promptId);

            m_scenarioAssetBundle = AssetBundleManager.Instance.GetAssetBundle(promptId);

            // When the bundle has no "prompt" asset, jsonData stays empty and only a warning is
            // logged.
            TextAsset promtTxt = (TextAsset)m_scenarioAssetBundle.LoadAsset("prompt");
            string jsonData = "";
            Dictionary<int, int> biasInfo = new Dictionary<int, int>();

            if (promtTxt != null)
            {
                jsonData = promtTxt.text;
                Debug.Log(jsonData);
            }
            else
            {
                Debug.LogWarning("データの読み込みに失敗しました。");
            }


            // 文字列からデータ部を抜き出す
            string stringData = "";
            // Copies the prompt text line by line into stringData, leaving out the logit_bias
            // block, whose number pairs are collected into biasInfo instead; record marks that the
            // reader is inside that block.
            StringReader reader = new StringReader(jsonData);
            bool record = false;
            while (reader.Peek() != -1)
            {
                string line = reader.ReadLine();

                // Every comma on a line that mentions max_count is removed, for example
                // "\"max_count\": \"10\"," becomes "\"max_count\": \"10\"".
                if (line.Contains("\"max_count\""))
                {
                    line = line.Replace(",", "");
                }

                // The logit_bias line itself is never copied; if it already holds a closing brace
                // the bias object is inline and recording stays off, otherwise the following lines
                // are read as entries.
                if (line.Contains("\"logit_bias\""))
                {
                    if (line.Contains("}"))//logit bias がないとき
                    {
                        record = false;
                    }
                    else
                    {
                        record = true;
                    }
                }
                else if (record == true)
                {
                    // The closing brace ends the block and is not copied either.
                    if (line.Contains("}"))
                    {
                        record = false;
                    }
                    else
                    {
                        // Takes the first two signed integers of up to six digits from the entry
                        // line, for example "\"1234\": -100," gives biasInfo[1234] = -100; a line
                        // with fewer than two numbers throws, and a repeated key makes
                        // Dictionary.Add throw.
                        MatchCollection mc = Regex.Matches(line, @"-?[0-9]{1,6}");
                        biasInfo.Add(int.Parse(mc[0].Value), int.Parse(mc[1].Value));
                    }
                }

                else
                {
                    // Lines outside the bias block are kept with CRLF endings so JsonUtility gets
                    // the rest of the prompt JSON.
                    stringData = stringData + line + "\r\n";
                }
            }

            // JsonUtility leaves logit_bias unset, so the hand-parsed dictionary is assigned right
            // after.
            LoadData data = JsonUtility.FromJson<LoadData>(stringData);
            data.logit_bias = biasInfo;


            Debug.Log("first.prompt : " + data.first.prompt);
            Debug.Log("second.prompt : " + data.second.prompt);
            Debug.Log("last_question : " + data.first.last_question);
            Debug.Log("max_count : " + data.second.max_count);
            Debug.Log("temperature : " + data.temperature);
            Debug.Log("model : " + data.model);


            whisperConnection = new WhisperConnection();
            // max_count is stored as text and parsed here; a non-numeric value makes int.Parse
            // throw and stops Start before the scenario begins.
            chatGPTConnection = new ChatGPTConnection(data.first.prompt, data.second.prompt, data.first.last_question, data.logit_bias, int.Parse(data.second.max_count), data.temperature, data.model);

            // Parses the completed built-in scenario; its commands run on the player's chosen
            // character, not on the names written in it.
            JsonDataToScenarioData(aiScenario);

            // Julius is initialized here and later started per Record command; the tail margin and
            // long-input rejection follow the auto or manual voice recognition setting.
            JuliusManager.Instance.Initialize();
            JuliusManager.Instance.ChangeTailmargin(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);
            // AI外国語会話用の関数
            JuliusManager.Instance.ChangeRejectLongAI(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);

            TextAsset NGWord = DataManager.Instance.GetNGWord();
            // A missing NG-word asset leaves m_forbiddenWord null.
            m_forbiddenWord = NGWord != null ? JsonConvert.DeserializeObject<ForbiddenWord>(NGWord.ToString()) : null;
            // Starts ExecuteCommand; Start itself ends before the first command runs.
            StartCommandCoroutine();
        }

        /**
         * <summary>JsonデータをシナリオDictionaryに登録</summary>
         * <param name="jsonScenario">Jsonのシナリオデータ</param>
         */
        protected void JsonDataToScenarioData(string jsonScenario)
        {
            // Copies the header fields into a new ScenarioData, then converts each
            // "Command;arg;arg" string into a ScenarioDetails row.
            ScenarioDataForJson scenarioData = JsonUtility.FromJson<ScenarioDataForJson>(jsonScenario);
            m_scenarioData = new ScenarioData();
            m_scenarioData.Version = scenarioData.Ver;
            m_scenarioData.ScenarioVersion = scenarioData.SVer;
            m_scenarioData.Name = scenarioData.Name;
            // IPA is true only for the exact string "1".
            m_scenarioData.IPA = scenarioData.IPA.Equals("1");
            m_scenarioData.Player = scenarioData.Player;
            m_scenarioData.Config = scenarioData.Config;

            // Keeps the result of the last argument extractor; commands without an extractor leave
            // it unchanged.
            bool isExecution = true;
            int cnt = 1;
            foreach (string commandLine in scenarioData.ScenarioList)
            {
                ScenarioData.ScenarioDetails scenarioDetail = new ScenarioData.ScenarioDetails();
                // Fields are separated by ';', so "Char;EmmyTeacher;F01W01;In;Fade;Center;1" gives
                // seven parts with Command "Char" and IsWait "1", while "Start;" gives "Start" and
                // one empty part.
                string[] rowInfo = commandLine.Split(';');
                scenarioDetail.Command = rowInfo[0];

                //------------------------------------------------
                //第一要素をもとに第二要素以降格納
                switch (scenarioDetail.Command.ToUpper())
                {
                    case "BACKGROUND":
                        isExecution = ExtractBackgroundInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "IMAGE":
                        isExecution = ExtractImageInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "INTRO":
                        isExecution = ExtractIntroInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "CHAR":
                        isExecution = ExtractCharaInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "SENTENCE":
                        isExecution = ExtractSentenceInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "RANDOMSENTENCE":
                        isExecution = ExtractRondomSentenceInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "LABEL":
                        isExecution = ExtractLabelInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "SWITCH":
                        isExecution = ExtractSwitchInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "GOTO":
                        isExecution = ExtractGoToInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "EFFECT":
                        isExecution = ExtractEffectInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "HELP":
                        isExecution = ExtractHelpInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "HELPSENTENCE":
                        isExecution = ExtractHelpSentenceInfo(ref scenarioDetail, in rowInfo);
                        break;
                    case "START": break;
                    case "END": break;
                    case "SPEAK": break;
                    case "RECORD": break;
                    case "NEXT": break;
                    case "SEND": break;
                    case "VOICE": break;
                    case "WAIT": break;
                    // 自由会話エンヴィジョン対応
                    case "ChatGPTInit": break;
                    case "ChatGPTResultView": break;
                }


                // On a failed row a popup returns to Home; the debug message carries the 1-based
                // row count, and the loop stops, so rows before the bad one stay in the list.
                if (!isExecution)
                {
                    string popupMessage = "";
                    if (PlayData.Instance.isDebugBuild)
                    {
                        popupMessage = cnt + "行目の " + scenarioDetail.Command + " に不備があります。";
                    }
                    else
                    {
                        popupMessage = "シナリオデータの読込に失敗しました。";
                    }

                    PopupManager.ShowErrorPopup(popupMessage, delegate ()
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    }, null);
                    break;
                }
                m_scenarioData.ScenarioList.Add(scenarioDetail);
                // 1-based count of the rows accepted so far, used only in the debug popup text.
                cnt++;
            }

            // An empty command list also sends the player back to Home.
            if (m_scenarioData.ScenarioList.Count == 0)
            {
                PopupManager.ShowErrorPopup("シナリオデータの読込に失敗しました。", delegate ()
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }, null);
            }
        }

        /** コマンドの実行をコルーチンで開始 */
        protected void StartCommandCoroutine()
        {
            // The enumerator is kept in m_scenarioCoroutine before it is started.
            m_scenarioCoroutine = ExecuteCommand();
            StartCoroutine(m_scenarioCoroutine);
        }


        /** 自由会話エンヴィジョン対応 送信フラグ */
        bool sendEndFlag = false;
        bool isCharTurn = false;

        /// <summary>
        /// Reports whether a Send or ChatGPTInit request is still in flight.
        /// </summary>
        public bool GetSendEndFlag()
        {
            return sendEndFlag;
        }

        /// <summary>
        /// True from the start of a Send until CommandVoiceText has finished playing the reply.
        /// </summary>
        public bool GetCharTurnFlag()
        {
            return isCharTurn;
        }

        /** シナリオのコマンドを実行する */
        public IEnumerator ExecuteCommand()
        {
            // Count is read again on every pass, so commands that addEmotionDetails,
            // addRecordDetails and addEndDetail append during play also run. Each command name is
            // checked with its own case-insensitive if, and Start must be the first command
            // because the wait loops at the end of the body use m_micEventCtrl, which CommandStart
            // creates.
            for (int commandCount = 0; commandCount < m_scenarioData.ScenarioList.Count; commandCount++)
            {
                m_scenarioDetails = m_scenarioData.ScenarioList[commandCount];

                //バックグラウンドならば処理に分岐
                //Backgroundcommand
                Debug.Log(m_scenarioDetails.Command);
                // BackGround runs synchronously and does not wait for anything.
                if (ScenarioData.Command.BackGround.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : BackGround");
                    CommandBackGround(m_scenarioDetails);
                }

                //StartCommandの判定
                if (ScenarioData.Command.Start.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : Start");
                    yield return StartCoroutine(CommandStart());
                }

                //キャラコマンドの判定
                //CharCommand
                if (ScenarioData.Command.Char.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    // The row's Name is replaced by the player's chosen character, for example id
                    // 9 gives "EmmyTeacher"; an unknown id gives an empty name.
                    m_scenarioDetails.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
                    Debug.Log("シナリオコマンド : Char");

                    // With IsWait the scenario waits for the character command; otherwise it runs
                    // alongside the next commands.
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
                    Debug.Log("シナリオコマンド : Sentence");
                    yield return StartCoroutine(CommandSentence(m_scenarioDetails));
                }

                if (ScenarioData.Command.End.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : End");
                    yield return StartCoroutine(CommandEnd());
                }

                if ("Record".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : Recode");
                    yield return StartCoroutine(CommandRecord());
                }

                // 自由会話エンヴィジョン対応
                if ("Send".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : Send");
                    // Both flags are raised before CommandSend starts; CommandSend is async void,
                    // so the loop below is the only way to wait for it, and sendEndFlag is cleared
                    // only on success.
                    sendEndFlag = true;
                    isCharTurn = true;
                    CommandSend();
                    while (sendEndFlag)
                    {
                        yield return null;
                    }
                }

                if ("VOICE".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : Voice");
                    // The Voice command waits for the reply audio and queues either the next
                    // Record round or the End sequence.
                    yield return CommandVoiceText();
                }
                if ("WAIT".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : Wait");
                    // CommandWait itself waits four seconds and then clears waitFlag, so this loop
                    // normally ends right after it returns.
                    waitFlag = true;
                    yield return CommandWait();
                    while (waitFlag)
                    {
                        yield return null;
                    }
                }
                // 自由会話エンヴィジョン対応
                if ("ChatGPTInit".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : ChatGPTInit");
                    // Same handshake as Send: ChatGPTFirstConnection clears sendEndFlag once the
                    // opening reply has arrived.
                    sendEndFlag = true;
                    ChatGPTFirstConnection();
                    while (sendEndFlag)
                    {
                        yield return null;
                    }
                }

                if ("ChatGPTResultView".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : ChatGPTResultView");
                    // Shows the opening reply and queues its emotion commands, then enables the
                    // speak bar on the controller.
                    yield return ChatGPTResultView();
                    m_micEventCtrl.EnableSpeakBar();
                }

                // Holds the scenario while the controller is in Stop (set by Pause) and while its
                // menu is open, after every command.
                while (m_micEventCtrl.GetScenarioStatus() == SolvitraAITalkButtonController.Status.Stop)
                {
                    Debug.Log("シナリオコマンド : Stop");
                    yield return null;
                }
                while (m_micEventCtrl.getMenuOpen())
                {
                    yield return null;
                }
            }
            yield return null;
        }

        /** 背景テクスチャの表示 */
        private void CommandBackGround(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // Looks the background up by name in the scenario config; an unknown name is only
            // logged.
            ScenarioData.BackGround backGround = m_scenarioData.Config.BackGrounds.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (backGround == null)
            {
                Debug.Log("指定された背景は存在しません。");
                return;
            }

            // The parent is the main prefab instance under "Main", which exists only after
            // CommandStart, so BackGround must come after Start.
            GameObject backGroundObj = CreateTextureObject(TextureObjectType.BackGround, "BG_" + backGround.Name, backGround.FileName, transform.Find("Main/root_solvitra_aitalk_story_layout_root(Clone)").transform);
            ScenarioData.Position posInfo = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
            if (posInfo != null)
            {
                backGroundObj.transform.localPosition = new Vector2(posInfo.CenterX, posInfo.CenterY);
                backGroundObj.transform.localScale = new Vector2(posInfo.ScaleX, posInfo.ScaleY);
                backGroundObj.transform.SetSiblingIndex(posInfo.Depth);
            }
            else
            {
                backGroundObj.transform.localPosition = new Vector3(0, 0, 0);
                backGroundObj.transform.localScale = new Vector3(1, 1, 1);
                backGroundObj.transform.SetSiblingIndex(0);
            }
            // The texture loaded by CreateTextureObject is replaced by the serialized background
            // sprite's texture.
            backGroundObj.GetComponent<RawImage>().texture = m_backGround.texture;
            RectTransform rectTransform = backGroundObj.GetComponent<RectTransform>();
            // A fixed size of 750 by 422 and an anchored Y of 456 are set after the position and
            // scale from the config.
            rectTransform.sizeDelta = new Vector2(750, 422);
            (rectTransform.transform as RectTransform).anchoredPosition = new Vector2(0, 456);
        }

        /** 画像テクスチャの表示 */
        private IEnumerator CommandImage(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // An image name missing from the config ends the coroutine without creating anything.
            ScenarioData.Image image = m_scenarioData.Config.Images.Find(x => x.Name.Equals(scenarioDetail.Name));
            if (image == null)
            {
                Debug.Log("指定された画像は存在しません。");
                yield break;
            }

            // Images go into the character container when it exists, otherwise under the main
            // object.
            GameObject imageObj = CreateTextureObject(TextureObjectType.Image, "IMG_" + image.Name, image.FileName, m_charImageObjects != null ? m_charImageObjects.transform : m_mainObj.transform);
            yield return StartCoroutine(TextureEffect(imageObj, scenarioDetail.Move, scenarioDetail.Effect, scenarioDetail.Position));
        }

        private enum TextureObjectType
        {
            BackGround,
            Image
        }

        /**
         * <summary>テクスチャのオブジェクトを作成 or 取得する</summary>
         * <param name="inType">作成テクスチャのタイプ</param>
         * <param name="name">テクスチャオブジェクトの名前</param>
         * <param name="fileName">表示するテクスチャの名前</param>
         * <param name="parent">親キャンバス</param>
         */
        private GameObject CreateTextureObject(TextureObjectType inType, string name, string fileName, Transform parent)
        {
            // A null parent falls back to this component's transform.
            if (parent == null)
            {
                parent = transform;
            }

            GameObject obj = null;
            // An existing child with the same name is reused as it is, so its texture is not
            // reloaded even if fileName differs.
            Transform objTransform = parent.Find(name);
            if (objTransform == null)
            {
                obj = new GameObject();
                obj.name = name;
                obj.transform.SetParent(parent);

                Texture tex = null;
                switch (inType)
                {
                    case TextureObjectType.BackGround:
                        tex = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;
                    case TextureObjectType.Image:
                        // Quest debug mode loads images through the debug path with the same
                        // scenario name and type.
                        if (PlayData.Instance.isQuestDebug)
                        {
                            tex = DataManager.Instance.GetScenarioTextureImageDebug(m_scenarioName, fileName, m_scenarioType);
                        }
                        else
                        {
                            tex = DataManager.Instance.GetScenarioTextureImage(m_scenarioName, fileName, m_scenarioType);
                        }

                        break;
                    default:
                        tex = DataManager.Instance.GetScenarioTextureBackground(fileName);
                        break;
                }

                // A missing texture is only logged; the RawImage is still added, and its size is
                // left at the default.
                if( tex == null)
                { 
                    Debug.Log("指定されたテクスチャは存在しません。");
                }

                obj.AddComponent<RawImage>().texture = tex;
                if (tex != null)
                {
                    obj.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.width, tex.height);
                }
            }
            else
            {
                obj = objTransform.gameObject;
            }

            return obj;
        }

        public IEnumerator TextureEffect(GameObject imageObj, string imageMove, string imageEffect, string imagePosition)
        {

            // Effects not listed in the scenario config are treated as "None".
            string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(imageEffect));
            if (effect == null)
            {
                effect = "None";
            }
            ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(imagePosition));
            float moveSpeed = 0f;
            float startPos = 0f;
            float endPos = 0f;
            switch (imageMove)
            {
                // "In" fades the alpha from 0 to 1 over 0.5 seconds; with a known position it also
                // slides in from outside the canvas for GoLeft and GoRight, then snaps to the
                // exact center.
                case "In":
                    imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0f);
                    imageObj.gameObject.GetComponent<RawImage>().CrossFadeAlpha(1f, 0.5f, false);
                    if (pos != null)
                    {
                        imageObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
                        imageObj.transform.SetSiblingIndex(pos.Depth);
                        endPos = pos.CenterX;
                        switch (effect)
                        {
                            case "GoLeft":
                                // GoLeft starts half a canvas width to the right; the step is a
                                // tenth of |start|+|end|, so on a 750-wide canvas with CenterX
                                // -150 the image starts at 375 and moves 52.5 per frame until it
                                // passes -150.
                                startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2f;
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY); //画面の外に設置
                                moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10f;
                                while (startPos >= endPos)
                                {
                                    imageObj.transform.Translate(-moveSpeed, 0f, 0f);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }

                                break;
                            case "GoRight":
                                // GoRight mirrors GoLeft: it starts half a canvas width to the
                                // left and moves right until it reaches CenterX.
                                startPos = (GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2f) * -1f;
                                imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY); //画面の外に設置
                                moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10f;
                                while (startPos < endPos)
                                {
                                    imageObj.transform.Translate(moveSpeed, 0f, 0f);
                                    startPos = imageObj.transform.localPosition.x;
                                    yield return null;
                                }

                                break;
                        }
                        imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
                    }
                    // The coroutine holds until the fade-in has fully reached alpha 1.
                    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() < 1f)
                    {
                        yield return null;
                    }
                    break;
                // "Out" fades to 0 over 0.5 seconds, slides the image each frame for GoLeft or
                // GoRight while it is still visible, waits for the fade to end and then destroys
                // the object.
                case "Out":
                    if (imageObj != null)
                    {
                        imageObj.GetComponent<RawImage>().CrossFadeAlpha(0f, 0.5f, false);
                        if (!effect.Equals("None"))
                        {
                            startPos = imageObj.transform.localPosition.x;
                            endPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2f;
                            moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10f;
                            while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                            {
                                switch (effect)
                                {
                                    case "GoLeft":
                                        imageObj.transform.Translate(-moveSpeed, 0f, 0f);
                                        break;
                                    case "GoRight":
                                        imageObj.transform.Translate(moveSpeed, 0f, 0f);
                                        break;
                                    case "Fade":
                                        break;
                                }
                                yield return null;
                            }
                        }

                        while (imageObj.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
                        {
                            yield return null;
                        }

                        Destroy(imageObj.gameObject);
                    }
                    break;
                // "Move" only acts when a position is known and the X differs; GoLeft and GoRight
                // slide, and any other effect snaps straight to the target.
                case "Move":

                    if (imageObj != null)
                    {
                        if (pos != null)
                        {
                            if (imageObj.transform.localPosition.x != pos.CenterX)
                            {
                                startPos = imageObj.transform.localPosition.x;
                                endPos = pos.CenterX;
                                moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10f;
                                switch (effect)
                                {
                                    case "GoLeft":
                                        while (startPos >= endPos)
                                        {
                                            imageObj.transform.Translate(-moveSpeed, 0f, 0f);
                                            startPos = imageObj.transform.localPosition.x;
                                            yield return null;
                                        }

                                        break;
                                    case "GoRight":
                                        while (startPos < endPos)
                                        {
                                            imageObj.transform.Translate(moveSpeed, 0f, 0f);
                                            startPos = imageObj.transform.localPosition.x;
                                            yield return null;
                                        }
                                        break;
                                }
                                imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
                            }
                        }
                    }

                    break;
            }

            yield return null;
        }

        /** タイトル表示のコマンド */
        public virtual IEnumerator CommandIntro(ScenarioData.ScenarioDetails scenarioDetail)
        {
            // Builds the title layout under "Main", shows the row's text with the content-specific
            // font, plays the wait and out animations in turn, then frees the layout.
            GameObject title = ResourceAccessor.GetPrefab("root_place_title_layout_root", transform.Find("Main"));
            titleText = title.GetComponentInChildren<Text>(true);
            FontUpdate();
            titleText.text = scenarioDetail.JapaneseText;
            LayoutUGUIRuntime runtime = title.GetComponent<LayoutUGUIRuntime>();

            yield return StartCoroutine(SetTexture(runtime, m_titleTexUVFilePack));
            // A 30% black full-size overlay, placed as first sibling so it sits behind the title
            // content.
            GameObject blackFilter = new GameObject();
            blackFilter.transform.SetParent(title.transform, false);
            blackFilter.name = "blackFilter";
            blackFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.3f);
            RectTransform blackFilterRT = blackFilter.GetComponent<RectTransform>();
            blackFilterRT.anchorMin = new Vector2(0f, 0f);
            blackFilterRT.anchorMax = new Vector2(1f, 1f);
            blackFilterRT.offsetMin = new Vector2(0f, 0f);
            blackFilterRT.offsetMax = new Vector2(0f, 0f);
            blackFilter.transform.SetAsFirstSibling();

            AbsoluteLayout abs = runtime.Layout.Root;
            // Each animation is waited for with IsPlayingAll before the next starts, so the title
            // stays up for the whole wait animation.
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

        /** AbsoluteLayoutにFilePackをセットし画像を描画する */
        protected IEnumerator SetTexture(LayoutUGUIRuntime runtime, TexUVFilePack texUVFilePack)
        {
            // After Initialize, waits a single frame if the runtime is not ready, then pastes the
            // textures; it does not loop until ready.
            runtime.Initialize(new TexUVListManager[] { texUVFilePack.CreateUvManager() });
            if (!runtime.IsReady)
            {
                yield return null;
            }

            LayoutUGUIRuntime.TextureSet[] cutin = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVFilePack });
            runtime.PasteTexture(cutin);
            runtime.IsUpdate = true;
        }

        /** メイン画面の生成 */
        public virtual IEnumerator CommandStart()
        {
            // Creates the main UI from the prefab and takes its text, choice and button
            // controllers; every later command depends on these references.
            m_mainObj = Instantiate(m_mainPrefab);
            m_mainObj.transform.SetParent(transform.Find("Main"), false);
            // Audio source added to this component for the session.
            m_audioSource = gameObject.AddComponent<AudioSource>();
            m_textControl = m_mainObj.GetComponentInChildren<TextControl>(true);
            m_choiceControl = m_mainObj.GetComponentInChildren<ChoiceControl>(true);
            m_micEventCtrl = m_mainObj.GetComponent<SolvitraAITalkButtonController>();
            m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Play);
            m_micEventCtrl.setSkipButtonEnable(false);
            m_micEventCtrl.SpeekTextClear();

            AbsoluteLayout layoutRoot = m_mainObj.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            // Plays frames 2 to 10 on each child AbsoluteLayout except the button set
            // "tbl_btnset", then waits half a second.
            for (int i = 0; i < layoutRoot.viewCount; i++)
            {
                ViewBase view = layoutRoot[i];
                if (view is AbsoluteLayout && !view.ID.Equals("tbl_btnset"))
                {
                    layoutRoot[i].StartAnimGoStopFrame(2, 10);
                }
            }
            yield return new WaitForSeconds(0.5f);

            // Container for character models, placed as first sibling so models render behind the
            // rest of the main UI.
            m_charImageObjects = new GameObject();
            m_charImageObjects.name = "charImageObjects";
            m_charImageObjects.transform.SetParent(m_mainObj.transform, false);
            m_charImageObjects.transform.SetAsFirstSibling();
            // Ends with any running recognition stopped, so no input is taken before the first
            // Record command.
            yield return StopJulius();
        }

        /** キャラクターの表示に関するコマンド */
        private IEnumerator CommandChar(ScenarioData.ScenarioDetails scenarioDetail)
        {
            Debug.LogWarning("キャラを開始します。");

            // Characters are found by the child name "<Name>Render" in the character container.
            Transform trans = m_charImageObjects.transform.Find(scenarioDetail.Name + "Render");
            // Null when the effect is not listed in the scenario config.
            string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(scenarioDetail.Effect));
            float endPos = 0;
            // The rows generated at run time have an empty Move and so take the default branch,
            // which only changes the motion.
            switch (scenarioDetail.Move.ToUpper())
            {
                case "IN":
                    // "IN" only builds a model when none is present; a character already on screen
                    // is left as it is.
                    if (trans == null)
                    {
                        {
                            // キャラ作成
                            GameObject mObj = ModelManager.LoadAndCreateTexture(scenarioDetail.Name);
                            GameObject cObj = ModelManager.GetLive2DObject(scenarioDetail.Name);

                            if (cObj != null)
                            {
                                if (scenarioDetail.Name == "John")
                                {
                                    cObj.transform.localPosition = new Vector3(cObj.transform.localPosition.x, -0.35f, cObj.transform.localPosition.z);
                                }
                                if (scenarioDetail.Name == "Geppetto")
                                {
                                    cObj.transform.localPosition = new Vector3(cObj.transform.localPosition.x, 0.9f, cObj.transform.localPosition.z);
                                }
                                else if (scenarioDetail.Name == "Daniel")
                                {
                                    cObj.transform.localPosition = new Vector3(cObj.transform.localPosition.x, 0.5f, cObj.transform.localPosition.z);
                                }
                            }

                            // A failed load shows a popup and ends this command.
                            if (mObj == null)
                            {
                                PopupManager.ShowErrorPopup("Live2Dモデルのロードに失敗しました");
                                yield break;
                            }

                            // The model is parented to the character container, or to the main
                            // object without one, then its local position and scale are reset
                            // before positioning.
                            trans = mObj.transform;
                            if (m_charImageObjects != null)
                            {
                                trans.SetParent(m_charImageObjects.transform, true);
                            }
                            else
                            {
                                trans.SetParent(m_mainObj.transform, true);
                            }

                            trans.SetSiblingIndex(0);
                            trans.localPosition = new Vector3(0f, 0f, 0f);
                            trans.localScale = new Vector3(1f, 1f, 1f);

                            CharMoveControl ctrl = trans.gameObject.AddComponent<CharMoveControl>();
                            ScenarioData.Position posInfo = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));

                            // The start X is half the model width to the right for GoLeft, to the
                            // left for GoRight, or CenterX otherwise; Y is CenterY+220, so the
                            // Center position with CenterY -150 gives 70.
                            if (posInfo != null)
                            {
                                // 目標座標
                                endPos = posInfo.CenterX;

                                switch (effect.ToUpper())
                                {
                                    case "GOLEFT":
                                        endPos = trans.GetComponent<RectTransform>().sizeDelta.x / 2f;
                                        break;
                                    case "GORIGHT":
                                        endPos = (trans.GetComponent<RectTransform>().sizeDelta.x / 2f) * -1f;
                                        break;
                                }
                                trans.transform.localPosition = new Vector2(endPos, posInfo.CenterY + 220);
                                // 立ち絵位置設定
                                trans.transform.localScale = new Vector2(posInfo.ScaleX, posInfo.ScaleY);
                                // depth設定
                                trans.SetSiblingIndex(posInfo.Depth);

                                // 移動イベント発生（現在位置から目標まで移動、すでに目標にいる場合何もしない）
                                if ((endPos != posInfo.CenterX) || (effect != null && effect.ToUpper().Equals("FADE")))
                                {
                                    ctrl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.In, trans.localPosition.x, posInfo.CenterX);
                                    //バックが終わるまで待つ処理の判定
                                    if (scenarioDetail.IsWait == true)
                                    {
                                        yield return StartCoroutine(ctrl.MoveMonitoring());
                                    }
                                    else
                                    {
                                        StartCoroutine(ctrl.MoveMonitoring());
                                    }
                                    // キャラ状態の文字列を置換
                                    m_micEventCtrl.SetCharacterName();
                                }
                            }

                            //モーションが指名されていたら，moveのモーション再生を待たないでモーション描画
                            if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                            {
                                if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                                {
                                    PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                                }
                            }
                            else
                            {
                                //初期モーション設定
                                ModelManager.ChangeAnimation(scenarioDetail.Name, "F01W01");
                            }
                        }
                    }
                    break;
                // "OUT" moves the model one full width to the left for GoLeft or right for
                // GoRight; for any other effect the target stays 0.
                case "OUT":
                    {
                        if (trans != null)
                        {
                            if (!string.IsNullOrEmpty(scenarioDetail.Motion))
                            {
                                ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion);
                            }

                            switch (effect.ToUpper())
                            {
                                case "GOLEFT":
                                    endPos = trans.GetComponent<RectTransform>().sizeDelta.x * -1f;
                                    break;
                                case "GORIGHT":
                                    endPos = trans.GetComponent<RectTransform>().sizeDelta.x;
                                    break;
                            }
                            trans.GetComponent<CharMoveControl>().SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Out, trans.localPosition.x, endPos);

                            if (scenarioDetail.IsWait == true)
                            {
                                yield return StartCoroutine(trans.GetComponent<CharMoveControl>().MoveMonitoring());

                            }
                            else
                            {
                                StartCoroutine(trans.GetComponent<CharMoveControl>().MoveMonitoring());
                            }
                        }

                        break;
                    }
                // "MOVE" applies the target scale and depth first, then slides only if the X
                // differs from the target CenterX.
                case "MOVE":
                    {
                        if (trans != null)
                        {
                            ScenarioData.Position movePosInfo = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
                            if (movePosInfo != null)
                            {
                                // 立ち絵位置設定
                                trans.transform.localScale = new Vector2(movePosInfo.ScaleX, movePosInfo.ScaleY);
                                // depth設定
                                trans.SetSiblingIndex(movePosInfo.Depth);

                                // 現在位置から目標まで移動
                                if (trans.localPosition.x != movePosInfo.CenterX)
                                {
                                    CharMoveControl moveCtrl = trans.GetComponent<CharMoveControl>();
                                    moveCtrl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Move, trans.localPosition.x, movePosInfo.CenterX);
                                    if (scenarioDetail.IsWait == true)
                                    {
                                        yield return StartCoroutine(moveCtrl.MoveMonitoring());
                                    }
                                    else
                                    {
                                        StartCoroutine(moveCtrl.MoveMonitoring());
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(scenarioDetail.Motion) && !ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                            {
                                PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                            }
                        }

                        break;
                    }

                // Motion-only change: an empty motion does nothing, a valid one plays and with
                // IsWait the command waits for the animation to end, and a missing character shows
                // a popup.
                default:
                    {
                        if (trans != null)
                        {
                            if (string.IsNullOrEmpty(scenarioDetail.Motion))
                            {
                                break;
                            }

                            if (ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
                            {

                                if (scenarioDetail.IsWait == true)
                                {
                                    yield return StartCoroutine(ModelManager.WaitAnimEnd());
                                }
                            }
                            else
                            {
                                PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
                            }
                        }
                        else
                        {
                            PopupManager.ShowErrorPopup("キャラの移動制御が設定されていません。");
                        }
                    }
                    break;

            }
            Debug.LogWarning("キャラを終了します。");
        }

        /** 文章表示に関するコマンド */
        public virtual IEnumerator CommandSentence(ScenarioData.ScenarioDetails scenarioDetail)
        {

            // Rows with no name or the name "Player" go to the lower text; others show the
            // character name and, if present, the English line, which Try mode replaces with
            // "SOUND ONLY".
            if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name))
            {
                m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), scenarioDetail.JapaneseText);
            }
            else
            {
                m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));
                if (!string.IsNullOrEmpty(scenarioDetail.EnglishText))
                {
                    if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                    {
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
            // Logged before the fixed two-second pause that follows every sentence.
            AddLog(scenarioDetail);
            yield return new WaitForSeconds(2.0f);

            if (scenarioDetail.IsWait)
            {
                // With IsWait, also waits for a running move on a "<Name>Render" child directly
                // under the main object.
                Transform trans = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
                if (trans != null)
                {
                    yield return StartCoroutine(trans.GetComponent<CharMoveControl>().MoveMonitoring());
                }
            }
        }

        public virtual IEnumerator CommandRecord()
        {
            string test = "";

            Debug.LogWarning("CommandRecord!");
            // In auto mode Julius starts listening here together with the level meter; in manual
            // mode the mic switches to push-to-talk and recording waits for the button.
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                Debug.LogWarning("★start auto");
                JuliusManager.Instance.StartJulius();
                //録音ゲージ表示用
                StartCoroutine(m_micEventCtrl.MetaerGage());//録音ゲージ表示用
                m_micEventCtrl.ChangeMicStatus(SolvitraAITalkButtonController.MicStatus.auto);
                m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Speak);
            }
            else
            {
                isRecording = false;
                Debug.LogWarning("★start manual");
                m_micEventCtrl.ChangeMicStatus(SolvitraAITalkButtonController.MicStatus.push);
                m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Speak);
            }

            while (!m_micEventCtrl.IsAnswer)//録音が終わりまで待つ
            {
                yield return null;
            }

            Debug.Log("Recording Success");
            juliusResult = JuliusManager.Instance.GetResult();
            // The first second-pass result, upper-cased and trimmed, is used only in the log
            // message.
            if (juliusResult.isPass2.Count > 0)
            {
                test = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log("JuliusCheckForSayItDescribeThePictures:ユーザー発話文字列=" + test);

            // Starts the phoneme record for the user's turn as part 2; CommandSend fills in the
            // text and order.
            phonemeInfo = new ChatGPTPhonemeInfo();
            phonemeInfo.part = 2;

            // Waits for the phoneme data before stopping Julius.
            yield return juliusResult.GetPhoneme(r =>
            {
                phonemeInfo.phoneme = r;
            });
            // Julius is stopped and IsAnswer reset so the next Record waits for a fresh answer.
            JuliusManager.Instance.Stop();
            m_micEventCtrl.IsAnswer = false;

            yield return null;
        }

        // 音声認識正常時と異常時の評価
        private IEnumerator EvaluationValid(int score)
        {
            // 一回アニメーションコンポーネントを隠してからでなければ効かない
            m_evalOncemoreAnimator.gameObject.SetActive(false);
            // The image is set to sprite index 0 while the animator object is off for one frame.
            yield return null;
            m_evalOncemoreImage.sprite = m_evalSpriteList[0];
            m_evalOncemoreAnimator.gameObject.SetActive(true);
        }

        /// <summary>
        /// Set from outside by setRecordingStatus and cleared when a manual recording starts.
        /// </summary>
        private bool isRecording = false;
        public void setRecordingStatus(bool newbool)
        {
            isRecording = newbool;
        }
        //自由会話エンヴィジョン対応
        ChatGPTConnection.ChatGPTReturnResponseModel textResult;

        //自由会話エンヴィジョン対応
        public async void CommandSend()
        {
            // Transcribes the last recording, masks NG words for display and logging, then sends
            // the unmasked text to ChatGPT and queues the reply's emotion, voice and idle
            // commands. Being async void, it reports success only by clearing sendEndFlag.
            Debug.LogWarning("送信を開始します。");

            // WhisperAPI実行時はボタンをグレーにする
            m_micEventCtrl.SetButtonInteractable(false);
            m_micEventCtrl.ChangeMicStatus(SolvitraAITalkButtonController.MicStatus.justawait);

            // The recording path comes from the result of the preceding Record command.
            string path = juliusResult.GetRecordingFilePath();
            Debug.LogWarning("CommandSend : init");
            try
            {
                string requestUrl = "https://transcribe.example/openai/deployments/gpt-4o-transcribe/audio/transcriptions?api-version=2025-03-01-preview";
                Debug.Log("WhisperAPI:"+requestUrl);
                // The fixed transcription endpoint, the recording path and a null third argument
                // go to the Whisper connection, which returns the recognized text.
                string userText = await whisperConnection.RequestAsync(requestUrl, path, null);
                Debug.LogWarning("CommandSend : Whisper end");

                string afterUserText = userText;

                // NGWord設定ファイル読み込み & 失敗したか判定する
                if (m_forbiddenWord != null && m_forbiddenWord.forbidden_word.Count > 0)
                {
                    // Words are split on single spaces; each is lower-cased and, when it contains
                    // a comma, period or question mark, its last character is dropped before the
                    // lookup, so "Heck?" is checked as "heck".
                    string[] splittedUserText = userText.Split(" ");
                    string showText = "";

                    for (int i = 0; i < splittedUserText.Length; i++)
                    {
                        var splittedText = splittedUserText[i];
                        var noSignSplittedText = splittedText.ToLower();

                        // 記号が存在する時は削除して再判定
                        Match signMatch = Regex.Match(noSignSplittedText, ",|\\.|\\?");
                        string checkStr = signMatch.Success ? noSignSplittedText.Substring(0, noSignSplittedText.Length - 1) : noSignSplittedText;

                        // 大文字小文字を無視して検索
                        if (string.IsNullOrEmpty(m_forbiddenWord.forbidden_word.FirstOrDefault(x => x.Contains(checkStr) && x.Length == checkStr.Length)))
                        {
                            showText += splittedUserText[i];
                        }
                        else
                        {
                            showText += "······";
                            if (signMatch.Success)
                            {
                                showText += signMatch.Value;
                            }
                        }

                        // Spaces are put back only between words, so the masked text has as many
                        // words as the input.
                        if (i + 1 < splittedUserText.Length)
                        {
                            showText += " ";
                        }
                    }

                    afterUserText = showText;
                }

                Debug.LogWarning("置換:" + afterUserText);
                // Only the display and the log get the masked text; the phoneme record and the
                // ChatGPT request below use the raw text.
                m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), afterUserText);
                ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();
                detail.EnglishText = afterUserText;

                detail.Name = "Player";
                AddLog(detail);
                Debug.LogWarning("CommandSend : User Text end");

                phonemeInfo.recognitionText = userText;
                phonemeInfo.speechOrder = speechOrderCount;
                // The user turn is stored with the current order value before the counter moves
                // on, for example 1, and the reply then gets 2.
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeInfo);

                speechOrderCount++;

                // Sends the raw recognized text as the next turn.
                textResult = await chatGPTConnection.RequestAsync(userText);
                Debug.LogWarning("CommandSend : ChatGPT end");

                ChatGPTPhonemeInfo phonemeSentence = new ChatGPTPhonemeInfo();
                phonemeSentence.part = 1;
                phonemeSentence.recognitionText = textResult.text;
                phonemeSentence.speechOrder = speechOrderCount;
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeSentence);

                speechOrderCount++;

                // Appends Char, Voice and Char commands right after the current Send, so
                // ExecuteCommand plays the reply next.
                addEmotionDetails(textResult.emotion);

                m_micEventCtrl.SpeekUpperTextClear();
                m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(SetPlayCharName(PlayData.Instance.m_playCharacterID)));
                m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);
                if (PlayData.Instance.isDebugBuild)
                {
                    m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion);
                }

                // The recording file is cleared once it has been transcribed.
                JuliusManager.Instance.GetResult().ClearWaveFile();
                Debug.LogWarning("CommandSend : Live2D Text end");

                ScenarioData.ScenarioDetails detail2 = new ScenarioData.ScenarioDetails();
                detail2.EnglishText = textResult.text;

                detail2.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
                AddLog(detail2);

                // 音声認識終了の目印
                sendEndFlag = false;
            }
            catch(Exception e)
            {
                // On any failure the flag stays set, the popup offers no retry, and closing it
                // reloads the Boot scene.
                Debug.LogError("Error Message: " + e.Message);
                PopupManager.ShowErrorPopup("ネットワークに接続できませんでした。", () =>
                {
                    // リトライしない
                    PopupManager.ReleasePopup();
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }, null);
            }
        }

        /** TTSの音量によって処理待ちをする */
        public async void waitVoiceEnd()
        {
            // Waits the TTS play time rounded up to whole seconds, for example 3.2 seconds gives
            // 4, then clears voicePlaying; being async void it does not block the caller.
            Debug.Log("Wait Time : " + (int)Math.Ceiling(VoiceManager.GetPlayTime()));
            await UniTask.Delay(TimeSpan.FromSeconds((int)Math.Ceiling(VoiceManager.GetPlayTime())));
            voicePlaying = false;
            Debug.Log("Wait Time End");
        }

        /// <summary>
        /// Set by the voice commands and cleared by waitVoiceEnd; the commands spin on it after
        /// PlayVoice returns.
        /// </summary>
        public bool voicePlaying = false;

        public virtual IEnumerator CommandVoiceText()
        {
            // キャラの音声再生までの間はボタンをグレーにする
            m_micEventCtrl.SetButtonInteractable(false);
            m_micEventCtrl.ChangeMicStatus(SolvitraAITalkButtonController.MicStatus.justawait);

            bool result = false;

            AudioSource playerVoici = ModelManager.GetAudioSource(SetPlayCharName(PlayData.Instance.m_playCharacterID));
            voicePlaying = true;
            // Speaks the latest reply with the player's character voice; the callback reports
            // whether playback worked.
            yield return VoiceManager.PlayVoice(SetPlayCharName(PlayData.Instance.m_playCharacterID), textResult.text, playerVoici, (bool res) =>
             {
                 result = res;
             });

            // 再生中はボタンをグレーにする
            waitVoiceEnd();

            do
            {
                yield return null;
            } while (voicePlaying);

            if (!result)
            {
                Debug.Log("AzureTTSで音声を再生できませんでした。");
            }
            else
            {
                Debug.Log("AzureTTS 完了");
            }

            // 終了したらCHARの応答待ちを解除
            isCharTurn = false;

            // 2つ目の返答を聞いたら、終了メッセージを出力
            if (textResult.isCheck == true)
            {
                Debug.Log("会話カウントを超えました。");
                addEndDetail();

                // フォロー会話発生時にUIからボタンを操作してしまうので、管理する
                m_micEventCtrl.setTestFlag(true);
                m_micEventCtrl.MicButtonSetValid(false);
            }
            else
            {
                addRecordDetails();
            }
            yield return null;
        }

        // 録音が終了したらスキップボタンを有効化する機能を廃止
        public void DeActiveButton()
        {
            // Turns off both the solvitra buttons and the talk button on the controller.
            m_micEventCtrl.SolvitraSetButtonInteractable(false);
            m_micEventCtrl.TalkButtonActive(false);
        }

        /// <summary>
        /// Plays the latest reply again with the same wait as CommandVoiceText, but queues no
        /// commands and leaves isCharTurn unchanged.
        /// </summary>
        public virtual IEnumerator CommandRepeatVoiceText()
        {
            Debug.LogWarning("RepeatVoiceTextを開始します。");

            // キャラの音声再生までの間はボタンをグレーにする
            m_micEventCtrl.SolvitraSetButtonInteractable(false);
            m_micEventCtrl.TalkButtonActive(false);

            bool result = false;

            AudioSource playerVoici = ModelManager.GetAudioSource(SetPlayCharName(PlayData.Instance.m_playCharacterID));
            voicePlaying = true;
            yield return VoiceManager.PlayVoice(SetPlayCharName(PlayData.Instance.m_playCharacterID), textResult.text, playerVoici, (bool res) =>
            {
                result = res;
            });

            // 再生中はボタンをグレーにする
            waitVoiceEnd();

            do
            {
                yield return null;
            } while (voicePlaying);

            if (!result)
            {
                Debug.Log("AzureTTSで音声を再生できませんでした。");
            }
            else
            {
                Debug.Log("AzureTTS 完了");
            }

            yield return null;
        }
        public virtual IEnumerator CommandEnd()
        {
            // Stops recognition, stores the result record, sends the phoneme list, releases the
            // session's resources, reports the TTS count and loads the result scene.
            JuliusManager.Instance.Stop();

            // Keeps the middle item name from the StudyEnd already in PlayData, or null if there
            // is none.
            studyEnd.middleItemName = PlayData.Instance.StudyEnd?.middleItemName;
            PlayData.Instance.StudyEnd = studyEnd;

            // AI外国語会話通信
            WebApiManager.AiTalkGameEndApiRequest request = new WebApiManager.AiTalkGameEndApiRequest();
            request.phoneameList = PlayData.Instance.GameResult.chatGPTPhonemeList;
            // Both callbacks ignore the outcome, so a failed request does not stop the end
            // sequence.
            yield return WebApiManager.Instance.AiTalkGameEnd(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, request,
                (res, apiRet) =>
                {
                    return;
                },
                (error) =>
                {
                    return;
                });
            yield return StartCoroutine(Release());
            // Started without waiting; it fills talkEval and judgement with 1 while the rest of
            // CommandEnd goes on.
            StartCoroutine(SetDummyStudyEnd());

            // Julius clearing runs in the background and is not waited for before the scene
            // change.
            StartCoroutine(WaitJuliusClear()); //Juliusが解放されるまで待つ処理

            //↓トーク終了時の課金判定
            yield return WebApiManager.Instance.AzureTTSCounter(
                (res, apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                    return;
                },
                (error) =>
                {
                    return;
                });
            //結果確認用画面へ遷移
            SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.SolvitraTalkEnd);
        }

        public IEnumerator CommandWait()
        {
            // Fixed four-second pause that ends by clearing waitFlag for ExecuteCommand.
            yield return new WaitForSeconds(4f);
            waitFlag = false;
        }

        // 自由会話エンヴィジョン対応
        public async void ChatGPTFirstConnection()
        {
            try
            {
                // The opening request has no user text; once the reply arrives, sendEndFlag is
                // cleared and the reply is stored as part 1 with no speech order.
                textResult = await chatGPTConnection.RequestAsync(null);
                sendEndFlag = false;

                ChatGPTPhonemeInfo phonemeSentence = new ChatGPTPhonemeInfo();
                phonemeSentence.part = 1;
                phonemeSentence.recognitionText = textResult.text;
                PlayData.Instance.AddChatGPTPhonemeInfo(phonemeSentence);
            }
            catch (Exception e)
            {
                // Same handling as in CommandSend: no retry, and the Boot scene reloads with
                // sendEndFlag still set.
                Debug.LogError("Error Message: " + e.Message);
                PopupManager.ShowErrorPopup("ネットワークに接続できませんでした。", () =>
                {
                    // リトライしない
                    PopupManager.ReleasePopup();
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }, null);
            }
        }

        public IEnumerator ChatGPTResultView()
        {
            // Shows the opening reply and queues its emotion, voice and idle commands after the
            // current row.
            addEmotionDetails(textResult.emotion);

            m_micEventCtrl.SpeekUpperTextClear();
            m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(SetPlayCharName(PlayData.Instance.m_playCharacterID)));
            m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);
            if (PlayData.Instance.isDebugBuild)
            {
                m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion);
            }
            ScenarioData.ScenarioDetails detail2 = new ScenarioData.ScenarioDetails();
            detail2.EnglishText = textResult.text;
            detail2.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            AddLog(detail2);

            // The controller is set to Stop while recognition shuts down, then back to Play.
            m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Stop);
            yield return StopJulius();
            m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Play);

            yield return null;
        }

        private IEnumerator SetDummyStudyEnd()
        {
            // Reads StudyEnd from PlayData, which CommandEnd has already set to this same object;
            // a null StudyEnd there makes this throw.
            studyEnd.middleItemName = PlayData.Instance.StudyEnd.middleItemName;
            studyEnd.talkEval = 1;
            studyEnd.judgement = 1;
            yield return null;
        }

        // 会話終了時の「Good  work」演出
        private IEnumerator QuestEndEffect()
        {
            // Shows the end animation as the last sibling under "Main" and waits until it stops
            // before freeing the prefab.
            GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform.Find("Main").transform);
            goodWork.transform.SetAsLastSibling();
            while (goodWork.GetComponent<Project.Quest.QuestEndAnimation>().IsPlaying())
            {
                yield return null;
            }
            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
        }

        /* コンテンツ終了時の破棄処理 */
        public IEnumerator Release()
        {
            // Frees popups, Live2D models, VoiceText and the scenario asset bundle in that order,
            // one frame in total.
            PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");
            ModelManager.AllUnLoadLive2DModel();
            Debug.Log("Live2Dモデル破棄完了");

            //VoiceTextを解放する。
            VoiceText.EndVoiceTextFile();
            Debug.Log("VoiceText終了");

            //// Jsonのデータ破棄
            DataManager.Instance.UnloadScenarioAssetBundle();
            Debug.Log("シナリオJsonのAssetBundleをUnload");
            yield return null;
        }

        /** スクリプトの文章コマンドの情報格納 */
        protected void AddLog(ScenarioData.ScenarioDetails details)
        {
            // Each entry goes into both the session log and the shared log in PlayData.
            m_talkLogList.Add(details);
            PlayData.Instance.m_talkLogList.Add(details);
        }

        /**
         * <summary>Backgroundコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractBackgroundInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, Position; a row shorter than three fields throws.
            detail.Name = rowInfo[1];
            detail.Position = rowInfo[2];
            return true;
        }

        /**
         * <summary>Imageコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractImageInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, Move, Effect, Position.
            detail.Name = rowInfo[1];
            detail.Move = rowInfo[2];
            detail.Effect = rowInfo[3];
            detail.Position = rowInfo[4];
            return true;
        }

        /**
         * <summary>Introコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractIntroInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: title text, wait flag; the wait flag is true only for "1".
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        /**
         * <summary>Charaコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractCharaInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, Motion, Move, Effect, Position, wait flag; all seven fields are
            // required.
            detail.Name = rowInfo[1];
            detail.Motion = rowInfo[2];
            detail.Move = rowInfo[3];
            detail.Effect = rowInfo[4];
            detail.Position = rowInfo[5];
            detail.IsWait = rowInfo[6].Equals("1");
            return true;
        }

        /**
         * <summary>Sentenceコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, Japanese, English, voice text, Julius text, wait flag, and an optional
            // voice file as the eighth field.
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

        /**
         * <summary>RandomSentenceコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractRondomSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Same as Sentence plus a percentage and a label; the percentage is read with
            // float.Parse, which follows the current culture and throws on bad input.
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

        /**
         * <summary>Labelコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractLabelInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            detail.Name = rowInfo[1];
            return true;
        }

        /**
         * <summary>Switchコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractSwitchInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, hidden flag, Japanese, English, voice text, Julius text, label, point,
            // random flag, and an optional numeric speech id as the eleventh field.
            detail.Name = rowInfo[1];
            detail.IsHidden = rowInfo[2].Equals("1");
            detail.JapaneseText = rowInfo[3];
            detail.EnglishText = rowInfo[4];
            detail.VoiceText = rowInfo[5];
            detail.JuliusText = rowInfo[6];
            detail.Label = rowInfo[7];
            detail.IsRandom = rowInfo[9].Equals("1");
            // A non-numeric point becomes 0; only "-" also clears addSwitchCntFlag, while other
            // text leaves it as it was.
            if (!int.TryParse(rowInfo[8], out detail.Point))
            {
                detail.Point = 0;
                if (rowInfo[8].Equals("-"))
                {
                    detail.addSwitchCntFlag = false;
                }
            }
            if (rowInfo.Length >= 11)
            {
                detail.speechID = int.Parse(rowInfo[10]);
            }
            return true;
        }

        /**
         * <summary>GoToコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractGoToInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: target label only.
            detail.Label = rowInfo[1];
            return true;
        }

        /**
         * <summary>Effectコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractEffectInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: effect name, wait flag.
            detail.Effect = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        /**
         * <summary>Helpコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractHelpInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // Layout: Name, expression, Motion, Move.
            detail.Name = rowInfo[1];
            detail.Expression = rowInfo[2];
            detail.Motion = rowInfo[3];
            detail.Move = rowInfo[4];
            return true;
        }

        /**
         * <summary>HelpSentenceコマンドの引数設定</summary>
         * <param name="detail">格納する構造体</param>
         * <param name="rowInfo">格納するコマンドの行情報</param>
         */
        private bool ExtractHelpSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
        {
            // The name always comes from the player's chosen character; the row only carries text
            // and the wait flag.
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.JapaneseText = rowInfo[1];
            detail.IsWait = rowInfo[2].Equals("1");
            return true;
        }

        // 感情を返答する連絡要素をここで算出
        private string getEmotionText(int emotionIndex)
        {
            // Maps the reply's emotion index 1 to 5 to a motion name, with 5 sharing
            // FAILED_MOTION; any other index, including 0 or a negative one, gives "F01M01".
            string motion;

            switch (emotionIndex)
            {
                case 1: // 興味
                    Debug.Log("emotion : Interest");
                    motion = "F01M05";
                    break;

                case 2: // 喜び
                    Debug.Log("emotion : Joy");
                    motion = "F02M03";
                    break;

                case 3: // 驚き
                    Debug.Log("emotion : Surprise");
                    motion = "F06M16";
                    break;

                case 4: // 受容
                    Debug.Log("emotion : Acceptance");
                    motion = "F01M02";
                    break;

                case 5: // 不安
                    Debug.Log("emotion : Apprehension");
                    motion = FAILED_MOTION;
                    break;

                default: // デフォルト
                    Debug.Log("emotion : Default");
                    motion = "F01M01";
                    break;
            }

            return motion;
        }

        // 外部連携用の関数を追記
        public IEnumerator startJulius()
        {
            // Starts recognition and the level meter, then ends after one frame.
            JuliusManager.Instance.StartJulius();

            //検知出力確認用処理
            StartCoroutine(m_micEventCtrl.MetaerGage());
            Debug.Log("-- 音声入力受付開始 --");

            yield return null;
        }
        public IEnumerator StopJulius()
        {
            // Acts only while Julius is started or recognizing; UI input is disabled until the
            // status is back at Initialize, so no button reacts during shutdown.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                m_eventSystem.enabled = false;
                Debug.Log("■ Juliusを停止 ■");
                JuliusManager.Instance.Stop();

                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
                {
                    yield return null;
                }
                m_eventSystem.enabled = true;
            }
            yield return null;
        }

        public IEnumerator OpenLog()
        {
            Debug.LogWarning("start OpenLog");
            // Opens the log screen with the live session list and waits until that object is
            // destroyed, which Unity reports as null, then frees the prefab after half a second.
            GameObject logObj = ResourceAccessor.GetPrefab("root_solvitra_quest_conv_log_layout_root", transform.Find("Main").transform);
            logObj.transform.SetAsLastSibling();
            logObj.transform.localPosition = new Vector3(0, 0, 0);
            logObj.transform.localScale = new Vector3(1, 1, 1);
            Debug.LogWarning("OpenLog : SetTexture");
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

        public IEnumerator Pause(bool isPlaySE = true)
        {
            // Stops the scenario through the controller status, which holds ExecuteCommand, then
            // stops recognition and plays the select sound unless told not to.
            m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Stop);
            yield return StopJulius();
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            }
        }

        /// <summary>
        /// Non-coroutine form of startJulius with the same effect.
        /// </summary>
        public void StartJulius()
        {
            JuliusManager.Instance.StartJulius();

            //検知出力確認用処理
            StartCoroutine(m_micEventCtrl.MetaerGage());
            Debug.Log("-- 音声入力受付開始 --");
        }

        public void Resume()
        {
            Debug.Log("Resumeで復帰");
            // Calls the parameterless SetStatus first, then Speak, and then restarts listening in
            // auto mode or returns the mic to push-to-talk.
            m_micEventCtrl.SetStatus();
            m_micEventCtrl.SetStatus(SolvitraAITalkButtonController.Status.Speak);
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                StartJulius();
            }
            else
            {
                m_micEventCtrl.ChangeMicStatus(SolvitraAITalkButtonController.MicStatus.push);
            }

        }
        private void addRecordDetails()
        {
            // Appends Record, a Char row with motion "F06M05" and no move, and Send, which
            // together form one user turn for ExecuteCommand.
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Record";
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.Motion = "F06M05";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Send";
            m_scenarioData.ScenarioList.Add(detail);
        }

        private void addEmotionDetails(int emotionIndex)
        {
            // Appends a Char row with the emotion motion, a Voice row that speaks the reply, and a
            // Char row returning to "F02W01".
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.Motion = getEmotionText(emotionIndex);
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Voice";
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.Motion = "F02W01";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);
        }

        private void addEndDetail()
        {
            // Appends the closing sequence: motion "F02M03" waited to its end, a four-second Wait,
            // motion "F02W01", and End.
            ScenarioData.ScenarioDetails detail = new ScenarioData.ScenarioDetails();

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.Motion = "F02M03";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = true;
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Wait";
            m_scenarioData.ScenarioList.Add(detail);


            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "Char";
            detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            detail.Motion = "F02W01";
            detail.Move = "";
            detail.Effect = "";
            detail.Position = "";
            detail.IsWait = false;
            m_scenarioData.ScenarioList.Add(detail);

            detail = new ScenarioData.ScenarioDetails();
            detail.Command = "End";
            m_scenarioData.ScenarioList.Add(detail);
        }

        /// <summary>
        /// True while any popup is open or the named log layout exists.
        /// </summary>
        public bool IsPopupExist()
        {
            // This checks the "root_quest_conv_log_layout_root" prefab, while OpenLog opens
            // "root_solvitra_quest_conv_log_layout_root".
            return PopupManager.IsExistPopUp() || ResourceAccessor.Exist("root_quest_conv_log_layout_root");
        }

        public void QuitQuest()
        {
            // Leaves the session without the end API calls; the coroutine runs on this component.
            StartCoroutine(Quit());
        }

        private IEnumerator Quit()
        {
            // Stops recognition and releases resources like CommandEnd, then sets the page-top
            // flags before loading Home.
            JuliusManager.Instance.Stop();

            yield return StartCoroutine(Release());
            StartCoroutine(SetDummyStudyEnd());

            yield return null;
            // ホームへ戻る前にページトップの設定
            PlayData.Instance.isPageTop = PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        /** キャラIDから参照先キャラ名を返す */
        public string SetPlayCharName(int charID)
        {
            // Maps player character ids 1 to 14 to model names; any other id, including 0, gives
            // an empty string.
            string charName = "";
            switch (charID)
            {
                case 1: //アリシア
                    charName = "Alicia";
                    break;
                case 2: //エミィ
                    charName = "Emmy";
                    break;
                case 3: //ラルフ
                    charName = "Ralph";
                    break;
                case 4: //リンジー
                    charName = "Lindsey";
                    break;
                case 5: //ダニエル
                    charName = "Daniel";
                    break;

                case 6: //制服アリシア
                    charName = "AliciaUniform";
                    break;
                case 7: //リンジー普段着
                    charName = "LindseyCasual";
                    break;
                case 8: //テッド
                    charName = "Ted";
                    break;
                case 9: //教員Ver.エミィ
                    charName = "EmmyTeacher";
                    break;
                case 10:    //アリシア就活スーツver
                    charName = "AliciaSuit";
                    break;
                case 11:    //エミィ就活スーツver
                    charName = "EmmyScarf";
                    break;
                case 12:    //アリシア就活スーツver
                    charName = "AliciaScarf";
                    break;

                case 13:    //ジョン
                    charName = "John";
                    break;
                case 14:    //ゼペット
                    charName = "Geppetto";
                    break;
                default:
                    charName = "";
                    break;
            }
            return charName;
        }

        //自由会話エンヴィジョン対応
        EventSystem m_eventSystem;
        int isOrgSpeakCnt = 0;

        public IEnumerator WaitJuliusClear()
        {
            // Clears Julius and waits until its status reaches Non.
            JuliusManager.Instance.Clear();

            while (JuliusManager.GetStatus() != JuliusManager.Status.Non)
            {
                yield return null;
            }

            Debug.Log("Julius解放完了");
        }

        public string GetScenarioCommand()
        {
            // Lower-cased command of the row ExecuteCommand is running now, updated at the start
            // of each command.
            return m_scenarioDetails.Command.ToLower();
        }
    }
}
