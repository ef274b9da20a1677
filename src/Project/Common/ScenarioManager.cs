/*
 * Runs a scripted conversation scene. JsonDataToScenarioData turns a JSON scenario, whose entries
 * are semicolon-separated command rows, into ScenarioDetails. The ExecuteCommand coroutine then
 * walks that list: it shows backgrounds, characters, intro titles and lines, and at a Switch block
 * it shows the choices and waits for the player to speak. Update runs a small state machine over
 * Status, where each state's Init hook runs once on the frame a change is seen and its Proccess
 * hook runs every frame. Speech goes through JuliusManager; JuliusCheck scores the utterance, and
 * JuliusResult_Callback either reopens input or calls ReStartScenario, which resumes the same
 * paused enumerator so execution continues after the Switch. The fields m_juliusIndex,
 * m_choiceList, m_juliusChoice and m_defaultChoice tie parsing, choice display, recognition and
 * label jumps together, so a Switch block must precede its Speak row and every jump target must
 * exist as a Label row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Project.Quest;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Project.Common
{

	/// <summary>
	/// シナリオ全体の進行管理
	/// </summary>
	public class ScenarioManager : MonoBehaviour
	{
		/// <summary>
		/// Layout prefab that CommandStart instantiates under the "Main" child; its
		/// ScenarioController, TextControl and ChoiceControl components are what the status hooks
		/// and most commands drive.
		/// </summary>
		[SerializeField]
		protected GameObject m_mainPrefab = null;
		
		/// <summary>
		/// Stays null until a Start row runs, so any script row that shows text, choices or images
		/// must come after Start.
		/// </summary>
		protected GameObject m_mainObj = null;
		
		/// <summary>
		/// Texture pack that CommandIntro pastes onto the intro title layout through SetTexture.
		/// </summary>
		[SerializeField]
		protected ToolSystem.Gfx.TexUVFilePack m_titleTexUVFilePack;
		/// <summary>
		/// Texture pack that OpenLog pastes onto the conversation log layout through SetTexture.
		/// </summary>
		[SerializeField]
		private ToolSystem.Gfx.TexUVFilePack m_logTexUVFilePack;
		

		// -----------

		private IEnumerator m_scenarioCoroutine = null;
		/// <summary>
		/// Parsed scenario, replaced as a whole by JsonDataToScenarioData; its ScenarioList index
		/// is the cursor that ExecuteCommand, ScenarioJump and the Switch and RandomSentence
		/// gatherers move.
		/// </summary>
		private ScenarioData m_scenarioData = new ScenarioData();
		/// <summary>
		/// Row currently being executed; StatusPlayProccess reads its Command each frame to decide
		/// whether the line timer runs.
		/// </summary>
		private ScenarioData.ScenarioDetails m_scenarioDetails = new ScenarioData.ScenarioDetails();
		/// <summary>
		/// Cases of the current Switch block without its Default row, in display order and possibly
		/// shuffled; JuliusCheck builds its answer list from it in the same order, so a recognised
		/// index maps straight back into it.
		/// </summary>
		private List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();
		/// <summary>
		/// Cases of the current Switch block whose IsHidden is false; its count of 1 to 3 picks the
		/// choice layout type, and PlayVoiceChecking indexes it by button number.
		/// </summary>
		private List<ScenarioData.ScenarioDetails> m_notHiddenChoiceList = new List<ScenarioData.ScenarioDetails>();
		/// <summary>
		/// Lines collected for OpenLog; the stored objects are the scenario rows themselves, so a
		/// choice renamed to "Player" before logging stays renamed in ScenarioList.
		/// </summary>
		private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
		/// <summary>
		/// Recognised choice, set by JuliusCheck, DummyJuliusCheck or SetJuliusChoice and reset to
		/// null by a failed JuliusCheck; the Speak row reads its Label to decide where to jump.
		/// </summary>
		private ScenarioData.ScenarioDetails m_juliusChoice = null;
		/// <summary>
		/// Consecutive RandomSentence rows gathered by CommandRandomSentence; a later
		/// RandomSentenceSpeak row draws one of them by Percentage.
		/// </summary>
		private List<ScenarioData.ScenarioDetails> m_randomList = new List<ScenarioData.ScenarioDetails>();
		/// <summary>
		/// Maps a player line's VoiceText to the sample voice file name built while parsing; a
		/// VoiceText seen again keeps the name of its first row.
		/// </summary>
		private Dictionary<string, string> m_playersVoiceDictionary = new Dictionary<string, string>();
		/// <summary>
		/// Label of the Default case of the most recent Switch block that had one; the Speak row
		/// jumps here when the player skipped. It is only written when a Default row is found, so a
		/// block without Default keeps the previous label.
		/// </summary>
		protected string m_defaultChoice = null;

		/// <summary>
		/// Changed through SetStatus everywhere except the End row, which writes it directly and so
		/// does not update m_bkStatus.
		/// </summary>
		protected Status m_scenarioStatus = Status.Ready;	// シナリオの進行状態
		/// <summary>
		/// Status seen on the previous frame; Update compares it with m_scenarioStatus to detect a
		/// change.
		/// </summary>
		protected Status m_beforeStatus = Status.Ready;
		/// <summary>
		/// Raised by Update when a change is seen and cleared by the matching state branch, which
		/// makes each state's Init hook run once per change.
		/// </summary>
		protected bool isStatusChange = false;
		/// <summary>
		/// Every effective SetStatus stores the outgoing status here, so it holds the status before
		/// the latest change; Resume and PushResume restore it.
		/// </summary>
		private Status m_bkStatus;//ポーズボタンを押す前のステータス
		/// <summary>
		/// ExecuteCommand fills id and lpt at the start of a run, and Retire adds retirePart before
		/// RetireConnect sends it.
		/// </summary>
		private RetireRequest m_retire = new RetireRequest();//リタイア送信データ
		/// <summary>
		/// Zero-based count of Speak rows passed so far; it indexes JuliusManager's loaded
		/// dictionary list and is recomputed from the top of the script on every ScenarioJump.
		/// </summary>
		private int m_juliusIndex = 0;	// JuliusのIndex
		
		/// <summary>
		/// Raised by each JuliusCheck that matches no choice; from the third miss onward the skip
		/// button is switched on.
		/// </summary>
		protected int m_failedCount = 0;		// 認識失敗回数
		protected List<PhonemeInfo> m_phonemeDataList = new List<PhonemeInfo>();	// 音素保持用リスト
		/// <summary>
		/// Set only when recognition reaches the listening stage, so the End state scores an
		/// utterance only if one was actually heard and otherwise just exits Julius.
		/// </summary>
		protected bool isJudge = false;	// ジャッジ表示フラグ
		/// <summary>
		/// Set by ScenarioSkip and consumed by the next Speak row, which jumps to m_defaultChoice
		/// instead of m_juliusChoice's label and then clears it.
		/// </summary>
		protected bool isSkip = false; // スキップ押下
		/// <summary>
		/// When false, StatusSpeakInit does not start Julius, and the debug evaluation branch
		/// accepts a typed sentence instead.
		/// </summary>
		public bool isMicOn { get; set; } // 音声認識のオン/オフ

		/// <summary>
		/// Set by StatusPlayProccess once the line timer expires; CommandSentence and
		/// CommandHelpSentence wait in a loop until it is true.
		/// </summary>
		protected bool m_voicePlayEndFlg = false;		// 完了フラグ
		/// <summary>
		/// Seconds a line should stay up, padding included; StatusPlayProccess treats 0 or less as
		/// no timing and ends the wait at once.
		/// </summary>
		protected float m_voicePlayTime = 0f;	// セリフ再生時間
		/// <summary>
		/// Seconds counted toward m_voicePlayTime; it only advances while the status is Play, so a
		/// pause also pauses the line timer.
		/// </summary>
		protected float m_deltaTime = 0f;		// 経過時間

		/// <summary>
		/// Recognised text handed over by JuliusResult_Callback; the Speak row uses it as the
		/// organisation answer text and clears it afterwards.
		/// </summary>
		protected string isOrgAnswerText = ""; // Julius認識が回答変更した際に生きる回答テキスト

		/// <summary>
		/// Microphone meter level; it climbs by 0.1 per frame while input volume is positive and
		/// wraps to 0 once it exceeds 1.
		/// </summary>
		protected float m_volumeCnt = 0.0f;

		/// <summary>
		/// In Practice mode CommandSwitch masks Math.Ceiling(wordCount * RATIO) words of each
		/// choice, for example 2 of 4 words or 3 of 5 words.
		/// </summary>
		private const float RATIO = 0.5f;	// ランダムに取得した数が0.5の率で再生用音声に置き換わる

		/// <summary>
		/// Scenario key passed to StartScenario and used for every asset, texture and voice lookup.
		/// </summary>
		private string m_scenarioName = null;

		
		// ----- 以下デバッグ用

		private GameObject m_juliusDebugObject;//Julius実行用ボタンオブジェクト


		/// <summary>
		/// Container that CommandStart creates as the first child of the main object; characters
		/// and images are parented to it, and as the first sibling it is drawn before the rest of
		/// the main layout.
		/// </summary>
		[HideInInspector]
		protected GameObject m_charImageObjects = null;

		// ---
		protected ScenarioController m_scenarioCtrl = null;
		/// <summary>
		/// Found in the main object by CommandStart; it sets all dialogue text and gives the
		/// preview end time used for line timing.
		/// </summary>
		protected TextControl m_textControl = null;
		/// <summary>
		/// Found in the main object by CommandStart; CommandSentence switches it to the "00" layout
		/// for player lines.
		/// </summary>
		protected ChoiceControl m_choiceControl = null;

		/// <summary>
		/// Motion that JuliusResult_Callback applies to every loaded character after a failed
		/// recognition, before the previous motion is restored.
		/// </summary>
		protected const string FAILED_MOTION = "F06M09";		// 認識失敗のモーション

		/// <summary>
		/// Picked from the selected category by StartScenario; data, dictionary, texture and voice
		/// lookups all pass it.
		/// </summary>
		public DataManager.ScenarioType m_scenarioType = DataManager.ScenarioType.Quest;

		/// <summary>
		/// Result of PlayData.AddPhonemeCheck at start; when true and Whisper is off, JuliusCheck
		/// also gathers phoneme data.
		/// </summary>
		protected bool isPhonemeSend = false;//音素情報を取得するかどうか
		
		/// <summary>
		/// Set by LoadJuliusDictionary when no dictionary loads and the script has no rows whose
		/// Command is exactly "Switch"; the End row then releases and returns home without the end
		/// effect or EndScenario.
		/// </summary>
		private bool isNotSpeak = false;
		
		/// <summary>
		/// Found in Start; StopJulius switches it off while Julius stops, so taps are ignored
		/// during the stop.
		/// </summary>
		private EventSystem m_eventSystem;
		
		/// <summary>
		/// Only raised in organisation mode, after a Speak row whose choices include a 100-point
		/// case; its value is copied into each error record's isNo.
		/// </summary>
		private int isOrgSpeakCnt = 0;//回答で有利な選択肢にいかなったらインクリメントして、正解だったらリセットする回答回数
		
		
		
		/// <summary>
		/// English texts of the current choices, saved when a Switch enables its dictionary so that
		/// calllback_MicModeChange can apply the same tail margin again with the new mode.
		/// </summary>
		private List<string> changeTailMarginTexts = new List<string>();
		
		/// <summary>
		/// Text component found in the intro title prefab; FontUpdate styles it.
		/// </summary>
		private UnityEngine.UI.Text titleText;
		
		/// <summary>
		/// When true during Speak with the mic off, StatusSpeakProccess turns the idle mic icon
		/// back to push once Julius is back in Initialize and auto mode is off, then clears the
		/// flag.
		/// </summary>
		public bool isRestartPushToTalk = false;
		
		/// <summary>
		/// Created in Start; JuliusCheck only uses it when PlayData.IsUseWhisper is set.
		/// </summary>
		private WhisperConnection whisperConnection = null;

		private void Awake()
		{
			// Runs before Start, so voice input is on unless something switches it off later.
			isMicOn = true;
		}

		/// <summary>
		/// 初期処理
		/// </summary>
		public void Start()
		{
			// 複数タップはしない設定に
			m_eventSystem=FindObjectOfType<EventSystem>();
			// Input.multiTouchEnabled is a global Unity setting, so single-touch input stays in
			// force for everything while and after this scene runs.
			Input.multiTouchEnabled = false;
			
			// Results are cleared before the scenario starts, since the rest of this class appends
			// to GameResult's lists.
			PlayData.Instance.GameResultClear();

			// Models and the Whisper connection must exist before ScenarioInit, because the
			// coroutine started there runs its first rows at once, up to its first yield.
			ModelManager.Init();
			whisperConnection = new WhisperConnection();

			// シナリオに定義されている声ファイルを取得しておく
			// 発話内容(VoiceText)とファイル名の辞書を作成
			{
				// ScenarioInit leads to StartScenario, which loads data and dictionaries and
				// starts ExecuteCommand.
				ScenarioInit();
				// Queried after loading; JuliusCheck uses it to decide whether to gather phoneme
				// data.
				isPhonemeSend = PlayData.Instance.AddPhonemeCheck();

				DebugScoreEditButton();//デバッグスコア表示ボタン表示

				// The debug voice-level tool gets two callbacks: one pauses, the other reloads the
				// dictionaries and re-enables the current part's dictionary before resuming. The
				// enable is needed because LoadJuliusDictionary leaves every loaded dictionary
				// disabled.
				if (PlayData.Instance.isDebugBuild)
				{
					PlayData.Instance.DebugJuliusVoiceLevelEdit(() =>
					{
				
						StartCoroutine(Pause());
				
					}, () =>
					{
						LoadJuliusDictionary();
						JuliusManager.Instance.EnableDictionary(
							JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
                
                
						Resume();
					});
					// Debug log buttons, only in debug builds, at fixed screen offsets.
					PlayData.Instance.DebugWhisperLogButton(new Vector2(50,-600));
					PlayData.Instance.DebugAzureTTSLogButton(new Vector2(150,-600));
					PlayData.Instance.DebugVoiceLogButton(new Vector2(50,-700),new Vector2(0,-760));
					PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(150,-700));
				}
			}
		}

		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		public void Update()
		{
			//ステータス変化チェック
			if (m_beforeStatus != m_scenarioStatus)
			{
				isStatusChange = true;
			}
			// Taking the snapshot before the switch means a SetStatus made later in the frame is
			// seen next frame. For example, SetStatus(Speak) from the coroutine makes the next
			// Update find Play≠Speak, run StatusSpeakInit once and then StatusSpeakProccess.
			m_beforeStatus = m_scenarioStatus;


			// Ready has no branch, so no hook runs until CommandStart sets Play.
			switch (m_scenarioStatus)
			{
				// 進行中
				case Status.Play:
					if(isStatusChange)
					{
						isStatusChange = false;
						StatusPlayInit();
					}
					StatusPlayProccess();
					break;

				// 音声入力受付
				case Status.Recording:
					if(isStatusChange)
					{
						isStatusChange = false;
						StatusRecordingInit();
					}
					StatusRecordingProccess();
					break;

				// 停止中
				case Status.Stop:
					if(isStatusChange)
					{
						isStatusChange = false;
						StatusStopInit();
					}
					StatusStopProccess();
					break;
			
				// 音声入力受付中
				case Status.Speak:
					if(isStatusChange)
					{
						isStatusChange = false;
						StatusSpeakInit();
					}
					StatusSpeakProccess();
					break;

				// 終了
				case Status.End:
					if(isStatusChange)
					{
						isStatusChange = false;
						StatusEndInit();
					}
					StatusEndProccess();
					break;
			}
		}

		/// <summary>
		/// クエスト開始
		/// </summary>
		protected virtual void ScenarioInit()
		{
			// The default takes the scenario name from the selected game id; subclasses can
			// override where the name comes from.
			StartScenario(PlayData.Instance.PlayGameId.ToString());
		}

		private void FontUpdate()
		{
			// Only the three organisation content cases set a font; any other case returns and
			// leaves the title font as it is.
			int fontSetNumber = 0;
			switch (PlayData.Instance.PlayGameInfo.isOrgCase)
			{
				case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
					fontSetNumber = Font_Ctr.FNSC_ROLE_PLAYING;
					break;
				case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
					fontSetNumber = Font_Ctr.FNSC_INTERVIEW;
					break;
				case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
					fontSetNumber = Font_Ctr.FNSC_INTRODUCTION;
					break;
				default:
					return;
			}
			Font_Ctr.Instance.SetFontParam(titleText,fontSetNumber, Font_Ctr.LOC_TITLE);
		}

		
		/// <summary>
		/// シナリオ開始
		/// </summary>
		/// <param name="scenarioName">シナリオファイル名</param>
		public void StartScenario(string scenarioName)
		{
			Debug.Log("PlayVoiceChecking: シナリオ開始"+scenarioName);
			m_scenarioName = scenarioName;
			// The category is mapped to a scenario type before LoadScenario because the asset
			// lookup needs it; a category without a case keeps the previous type, Quest by
			// default.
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
					else {
						m_scenarioType = DataManager.ScenarioType.Training;
					}
					break;
				
				case PlayData.Category.Special:
					m_scenarioType = DataManager.ScenarioType.Special;
					break;
			}
			// LoadScenario has already shown its error popup, so the method just stops here.
			if (!LoadScenario(m_scenarioName))
			{
				return;
			}
			
			// A dictionary failure records an entry pairing the current dictionary index with 1 in
			// the error list, then ends through FatalError.
			if (!LoadJuliusDictionary())
			{
				int[] errorData = {GetJuliusDictIndex(), 1};
				PlayData.Instance.GameResult.errorList.Add(errorData);
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
				return;
			}

			// カレントのシナリオを再生
			StartCommandCoroutine();
		}

		/// <summary>
		/// コマンド実行コルーチンスタート
		/// </summary>
		protected void StartCommandCoroutine()
		{
			// The enumerator is kept in a field so the Switch handling can stop it and
			// ReStartScenario can resume the same one, continuing after the point it paused
			// instead of starting over.
			m_scenarioCoroutine = ExecuteCommand();
			StartCoroutine(m_scenarioCoroutine);
			Debug.Log("開始");
		}
		
		/// <summary>
		/// 致命的エラーが発生した時
		/// </summary>
		public void FatalError()
		{
			// Dropping the reference before EndErrorScenario means no later ReStartScenario has an
			// enumerator to resume.
			m_scenarioCoroutine = null;
			StartCoroutine(EndErrorScenario());
		}

		
		/// <summary>
		/// シナリオのロード
		/// </summary>
		/// <param name="scenarioName">シナリオ名</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		public bool LoadScenario(string scenarioName)
		{
			bool ret = false;

			//　JSONデータ読込
			string txt = "";
			// Debug quests read the text through a separate debug source; otherwise a TextAsset
			// for the name and m_scenarioType is used, and a missing asset leaves txt empty.
			if (PlayData.Instance.isQuestDebug)
			{
				txt = DataManager.Instance.GetScenarioTextDebug(scenarioName);
			}
			else
			{
				TextAsset textAsset = DataManager.Instance.GetScenarioText(scenarioName,m_scenarioType);
				if (textAsset != null)
				{
					txt = textAsset.text;
				}
			}

			// JSON解析
			if (String.IsNullOrEmpty(txt))
			{
                // An empty or missing script shows a popup that returns to Home and makes the
                // method return false.
                PopupManager.ShowErrorPopup("シナリオデータが見つかりませんでした。",
                    () => SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading));
			}
			else
			{
				JsonDataToScenarioData(txt);

				ret = true;
			}

			return ret;
		}
		
		/// <summary>
		/// Jsonデータからシナリオ情報を抽出・保持
		/// </summary>
		/// <param name="jsonScenario"></param>
		protected void JsonDataToScenarioData(string jsonScenario)
		{
			// Json→Scenario Data
			ScenarioDataForJson scenarioDataForJson = JsonUtility.FromJson<ScenarioDataForJson>(jsonScenario);

			// A fresh ScenarioData replaces the old one, so rows are never mixed across loads; IPA
			// is true only for the exact string "1".
			m_scenarioData = new ScenarioData();
			m_scenarioData.Version = scenarioDataForJson.Ver;
			m_scenarioData.ScenarioVersion = scenarioDataForJson.SVer;
			m_scenarioData.Name = scenarioDataForJson.Name;
			m_scenarioData.IPA = scenarioDataForJson.IPA.Equals("1");
			m_scenarioData.Player = scenarioDataForJson.Player;
			m_scenarioData.Config = scenarioDataForJson.Config;

			bool isSuccess = true;
			// One-based count of rows added so far, used in the debug message; if the third row
			// fails, the message names row 3.
			int rowInfo = 1;

			foreach (string scenario in scenarioDataForJson.ScenarioList)
			{
				ScenarioData.ScenarioDetails scenarioDetail = new ScenarioData.ScenarioDetails();
				// Field 0 is the command, matched case-insensitively. A command with no case here,
				// and Start, End and Speak, is still added with only Command filled in.
				string[] rowInfomation = scenario.Split(';');
				scenarioDetail.Command = rowInfomation[0];
				
				Debug.Log("コマンド: "+scenarioDetail.Command.ToUpper());
				switch (scenarioDetail.Command.ToUpper())
				{
					// 使用する背景画像ファイル名称と位置
					case "BACKGROUND":
						isSuccess = ExtractBackgroundInfo(ref scenarioDetail, rowInfomation);
						break;

					// 使用する画像名称と位置
					case "IMAGE":
						isSuccess = ExtractImageInfo(ref scenarioDetail, rowInfomation);
						break;

					// 導入タイトルのテキスト
					case "INTRO":
						isSuccess = ExtractIntroInfo(ref scenarioDetail, rowInfomation);
						break;

					// キャラクターの動作
					case "CHAR":
						isSuccess = ExtractCharaInfo(ref scenarioDetail, rowInfomation);
						break;
				
					case "SENTENCE":
						isSuccess = ExtractSentenceInfo(ref scenarioDetail, rowInfomation);
						break;
				
					case "RANDOMSENTENCE":
						isSuccess = ExtractRondomSentenceInfo(ref scenarioDetail, rowInfomation);
						break;
					
					case "LABEL":
						isSuccess = ExtractLabelInfo(ref scenarioDetail, rowInfomation);
						break;

					case "SWITCH":
						isSuccess = ExtractSwitchInfo(ref scenarioDetail, rowInfomation);		
						break;

					case "GOTO":
						isSuccess = ExtractGoToInfo(ref scenarioDetail, rowInfomation);
						break;

					case "EFFECT":
						isSuccess = ExtractEffectInfo(ref scenarioDetail, rowInfomation);
						break;

					// ヘルプ表示のオン/オフ
					case "HELP":
						isSuccess = ExtractHelpInfo(ref scenarioDetail, rowInfomation);
						break;

					case "HELPSENTENCE":
						isSuccess = ExtractHelpSentenceInfo(ref scenarioDetail, rowInfomation);
						break;

					case "START":
						break;

					case "END":
						break;
					
					case "SPEAK":
						break;
				}

				// The first failed row stops parsing; rows before it stay in ScenarioList, and a
				// popup sends the player home.
				if (!isSuccess)
				{
					string errorMessage = "";
					if (PlayData.Instance.isDebugBuild)
					{
						errorMessage = rowInfo.ToString()+"行目の "+scenarioDetail.Command+" に不備があります。";
					}
					else
					{
						errorMessage = "シナリオデータの読込に失敗しました。";
					}
					PopupManager.ShowErrorPopup(errorMessage,
						() => SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading));
					break;
				}
				
				m_scenarioData.ScenarioList.Add(scenarioDetail);
				rowInfo++;
			}

			// An empty list after parsing also sends the player home.
			if (m_scenarioData.ScenarioList.Count==0)
			{
                PopupManager.ShowErrorPopup("シナリオデータの読込に失敗しました。",
                    () => SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading));
			}

			// プレイヤーの会話音声を取得
			if (isSuccess)
			{
				int index = 1;
				// The filter keeps rows that have a VoiceText and are either Switch rows named
				// "CASE" or Sentence rows named "PLAYER", in script order, because && binds
				// tighter than ||.
				var switchDetails = m_scenarioData.ScenarioList.Where(x => 
					!string.IsNullOrEmpty(x.VoiceText) && (x.Command.ToUpper().Equals("SWITCH") && x.Name.ToUpper().Equals("CASE")
					|| x.Command.ToUpper().Equals("SENTENCE") && x.Name.ToUpper().Equals("PLAYER"))).ToList();

				StringBuilder sb = new StringBuilder();
				foreach(ScenarioData.ScenarioDetails scenarioDetail in switchDetails)
				{
					if (!m_playersVoiceDictionary.ContainsKey(scenarioDetail.VoiceText))
					{

						// The builder is reused, so it is emptied for each name.
						sb.Length = 0;

						// On these platform and organisation settings hidden choices get no sample
						// voice entry; in the other branch a hidden choice is registered under the
						// number the next visible line will also use.
						if (PlayData.IsChromeBook()||PlayData.Instance.isOrganization&&!PlayData.Instance.isVoiceText||PlayData.IsAndroidOrganization())
						{
							// Names follow "{Name}_Player_{n}_w_0"; for scenario "Q1" the first
							// visible player line becomes "Q1_Player_1_w_0".
							sb.AppendFormat("{0}_{1}_{2}", m_scenarioData.Name, "Player", index + "_w_0");
							if (scenarioDetail.IsHidden)
							{
								Debug.Log("PlayVoiceChecking: "+scenarioDetail.VoiceText+ " は非表示選択肢なのでスキップ");
							}
							else
							{
								m_playersVoiceDictionary.Add(scenarioDetail.VoiceText, sb.ToString());
								Debug.Log("PlayVoiceChecking: "+m_scenarioData.Name+", "+m_scenarioData.Player+", "+index+", "+ scenarioDetail.VoiceText+", "+sb.ToString());
							}
						}
						else
						{
							sb.AppendFormat("{0}_{1}_{2}", m_scenarioData.Name, "Player", index + "_w_0");
							m_playersVoiceDictionary.Add(scenarioDetail.VoiceText, sb.ToString());
							Debug.Log("PlayVoiceChecking: "+m_scenarioData.Name+", "+m_scenarioData.Player+", "+index+", "+ scenarioDetail.VoiceText+", "+sb.ToString());
						}
					}
					
					// The number advances only for visible rows, and also for a VoiceText already
					// registered, so numbering follows the position of visible player lines.
					if (!scenarioDetail.IsHidden)
					{
						index++;
					}
				}
			}
		}
		
		/// <summary>
		/// 背景情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractBackgroundInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// Each extractor reads fixed field positions, so a row must carry at least as many
			// fields as the highest index read; every extractor shown returns true.
			detail.Name = rowInfo[1];
			detail.Position = rowInfo[2];
			return true;
		}
		
		/// <summary>
		/// 画像情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractImageInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			detail.Name = rowInfo[1];
			detail.Move = rowInfo[2];
			detail.Effect = rowInfo[3];
			detail.Position = rowInfo[4];
			return true;
		}
		
		/// <summary>
		/// イントロ情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractIntroInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// Intro rows: field 1 is the title text, field 2 is "1" to make ExecuteCommand wait
			// for the intro to finish.
			detail.JapaneseText = rowInfo[1];
			detail.IsWait =  rowInfo[2].Equals("1");
			return true;
		}
		
		/// <summary>
		/// キャラの操作情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractCharaInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// Char rows: name, motion, move, effect, position, then the wait flag in field 6.
			detail.Name = rowInfo[1];
			detail.Motion = rowInfo[2];
			detail.Move = rowInfo[3];
			detail.Effect = rowInfo[4];
			detail.Position = rowInfo[5];
			detail.IsWait = rowInfo[6].Equals("1");
			return true;
		}
		
		/// <summary>
		/// 文章情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// Sentence rows: speaker name, Japanese, English, voice text, Julius text and wait
			// flag, plus an optional voice file name in field 7.
			detail.Name = rowInfo[1];
			detail.JapaneseText = rowInfo[2];
			detail.EnglishText = rowInfo[3];
			detail.VoiceText = rowInfo[4];
			detail.JuliusText = rowInfo[5];
			detail.IsWait= rowInfo[6].Equals("1");
			if (rowInfo.Length >= 8)
			{
				detail.VoiceFile = rowInfo[7];
			}
			return true;
		}

		/// <summary>
		/// ランダムに文章出力する情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractRondomSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// RandomSentence rows: Sentence fields 1 to 6, then Percentage in field 7 as a weight
			// between 0 and 1, a jump label in field 8 and an optional voice file in field 9.
			detail.Name = rowInfo[1];
			detail.JapaneseText = rowInfo[2];
			detail.EnglishText = rowInfo[3];
			detail.VoiceText = rowInfo[4];
			detail.JuliusText = rowInfo[5];
			detail.IsWait= rowInfo[6].Equals("1");
			detail.Percentage = float.Parse(rowInfo[7]);
			detail.Label = rowInfo[8];
			if (rowInfo.Length >= 10)
			{
				detail.VoiceFile = rowInfo[9];
			}
			return true;
		}

		/// <summary>
		/// ラベル情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractLabelInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			detail.Name = rowInfo[1];
			return true;
		}

		/// <summary>
		/// スイッチ情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractSwitchInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// Switch rows: name (CASE or DEFAULT), hidden flag, Japanese, English, voice text,
			// Julius text, jump label, point, random flag, and an optional speech id in field 10.
			detail.Name = rowInfo[1];
			detail.IsHidden = rowInfo[2].Equals("1");
			detail.JapaneseText = rowInfo[3];
			detail.EnglishText = rowInfo[4];
			detail.VoiceText = rowInfo[5];
			detail.JuliusText = rowInfo[6];
			detail.Label = rowInfo[7];
			// The random flag is read from field 9 while the point sits in field 8, so field order
			// matters.
			detail.IsRandom = rowInfo[9].Equals("1");
			if (rowInfo.Length >= 11)
			{
				detail.speechID = int.Parse(rowInfo[10]);
			}
			
			// A non-numeric point becomes 0; a "-" also clears addSwitchCntFlag, so the whole
			// block is left out of SwitchCount. For example "-" gives Point 0 and no count, while
			// "abc" gives Point 0 and still counts.
			if(!int.TryParse(rowInfo[8],out detail.Point))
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
		/// 遷移先取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractGoToInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			detail.Label = rowInfo[1];
			return true;
		}

		/// <summary>
		/// エフェクト情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractEffectInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			detail.Effect = rowInfo[1];
			detail.IsWait = rowInfo[2].Equals("1");
			return true;
		}
		
		/// <summary>
		/// ヘルプ情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractHelpInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			detail.Name = rowInfo[1];
			detail.Expression = rowInfo[2];
			detail.Motion = rowInfo[3];
			detail.Move = rowInfo[4];
			return true;
		}
		
		/// <summary>
		/// ヘルプ台詞情報の取得
		/// </summary>
		/// <param name="detail">シナリオ詳細情報</param>
		/// <param name="rowInfo">生データ</param>
		/// <returns>true : 正常終了  false : 異常終了</returns>
		private bool ExtractHelpSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
		{
			// HelpSentence rows get a fixed speaker name, so field 1 is the text and field 2 the
			// wait flag.
			detail.Name = "Emmy";
			detail.JapaneseText = rowInfo[1];
			detail.IsWait = rowInfo[2].Equals("1");
			return true;
		}
		
		/// <summary>
		/// Julius辞書ファイル編集処理
		/// </summary>
		/// <returns></returns>
		private bool LoadJuliusDictionary()
		{
			// Initialize runs first so dictionaries from an earlier load are not mixed in.
			bool isSuccess = true;
			// Juliusの辞書ファイルのロード・連結
			JuliusManager.Instance.Initialize();

			// Switch句の数取得
			int dicCnt = m_scenarioData.ScenarioList
				.Where(x => !String.IsNullOrEmpty(x.JuliusText)).ToList().Count;
			
			StringBuilder builder = new StringBuilder();
			
			// Names are probed in order "{Name}_Dict1", "{Name}_Dict2", and so on, up to the
			// number of rows with a JuliusText. Loading stops at the first missing file, so with 5
			// such rows and only Dict1 and Dict2 present, two dictionaries load.
			for (int dicNo = 1; dicNo <= dicCnt; dicNo++)
			{
				builder.Length = 0;
				builder.AppendFormat("{0}_Dict{1}", m_scenarioData.Name, dicNo);
				if (!JuliusManager.Instance.ExistsDictionaryFile(m_scenarioData.Name, builder.ToString(),
					m_scenarioType))
				{
					// ロードできない辞書を発見したら終了
					break;
				}
				JuliusManager.Instance.SetDictionary(m_scenarioData.Name, builder.ToString(), m_scenarioType);
				Debug.Log(builder.ToString()+" を辞書登録");
			}

			Debug.Log("ロードした辞書の件数:"+JuliusManager.Instance.GetLoadDictionarys.Count);
			
			// With no dictionary loaded, the load fails only when some row's Command is exactly
			// "Switch"; otherwise the scenario is marked as having no speaking part.
			if (JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
			{
				if (m_scenarioData.ScenarioList.Where(x => x.Command.Equals("Switch")).ToList().Count != 0)
				{
					Debug.Log("ロードできない辞書があった");
					isSuccess = false;
				}
				else
				{
					isNotSpeak = true;
				}
			}
			else
			{
				// 最後に必要な辞書を有効化して終了する(MultiPartになるので前のは無効化しておく)
				for (int index = 0; index < JuliusManager.Instance.GetLoadDictionarys.Count; index++)
				{
					JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[index]);
				}
			}

			return isSuccess;
		}

		/// <summary>
		/// シナリオ名の取得
		/// </summary>
		/// <returns>シナリオ名</returns>
		public string GetScenarioName()
		{
			return m_scenarioName;
		}

		/// <summary>
		/// 現在のシナリオデータを取得
		/// </summary>
		/// <returns>現在のシナリオデータ</returns>
		public ScenarioData GetScenarioData()
		{
			return m_scenarioData;
		}

		/// <summary>
		/// 現在のシナリオ詳細情報を取得
		/// </summary>
		/// <returns>現在のシナリオ詳細情報</returns>
		public ScenarioData.ScenarioDetails GetScenarioDetails()
		{
			return m_scenarioDetails;
		}

		/// <summary>
		/// シナリオ進行状態の取得
		/// </summary>
		/// <returns>シナリオ進行状態</returns>
		public Status GetScenarioStatus()
		{
			return m_scenarioStatus;
		}
		
		/// <summary>
		/// シナリオ進行状態の更新
		/// </summary>
		/// <param name="st">シナリオ進行状態</param>
		public void SetStatus(Status st)
		{
			// Setting the current status again is ignored, so m_bkStatus is not overwritten with
			// the same value and Update sees no change.
			if(m_scenarioStatus == st)
			{
				return;
			}

			m_bkStatus = m_scenarioStatus;
			m_scenarioStatus = st;
		}

		/// <summary>
		/// 対応する再生音声ファイル名を取得
		/// </summary>
		/// <param name="key">シナリオ中のボイステキスト</param>
		/// <returns>対応する再生音声ファイル名</returns>
		public string GetPlayerVoiceFile(string key)
		{
			string ret = "";
			Debug.Log("PlayVoiceChecking: ファイル名: "+key+" をサーチ");
			// An unknown key returns an empty string, which callers treat as "no sample file".
			if (m_playersVoiceDictionary.ContainsKey(key))
			{
				ret = m_playersVoiceDictionary[key];
				Debug.Log("["+key+ "] に相当するファイル名を取得："+ret);
			}
			else
			{
				Debug.Log("["+key+ "] に相当するファイルがない");
			}
			
			return ret;
		}

		/// <summary>
		/// 現在の辞書Indexを取得
		/// </summary>
		/// <returns>辞書Index</returns>
		protected int GetJuliusDictIndex()
		{
			return m_juliusIndex;
		}
		
		/// <summary>
		/// 戦闘音声認識パートを取得
		/// </summary>
		/// <returns>戦闘音声認識パート</returns>
		protected int GetSpeakPart()
		{
			// Speak parts are numbered from 1, so dictionary index 0 is part 1.
			return m_juliusIndex + 1;
		}

		/// <summary>
		/// 選択肢を取得
		/// </summary>
		/// <returns></returns>
		public List<ScenarioData.ScenarioDetails> GetChoiceList()
		{
			return m_choiceList;
		}

		/// <summary>
		/// 選択された選択肢を登録
		/// </summary>
		/// <param name="value"></param>
		public void SetJuliusChoice(ScenarioData.ScenarioDetails value)
		{
			this.m_juliusChoice = value;
		}

		/// <summary>
		/// Play用初期処理
		/// </summary>
		protected virtual void StatusPlayInit()
		{
			// 音声入力スキップ可
			m_scenarioCtrl.SkipButtonPreview(false);

			// マイクアイコンの警告表示を消す
			m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.justawait);
		}

		/// <summary>
		/// Play 処理
		/// </summary>
		protected virtual void StatusPlayProccess()
		{
			// The line timer runs only for these exact, case-sensitive command names. If the timer
			// is not running or has already fired, the flag is raised at once, so a line with
			// m_voicePlayTime 0 ends on the next Play frame.
			if(GetScenarioDetails().Command.Equals("Sentence") || GetScenarioDetails().Command.Equals("RandomSentenceSpeak") || GetScenarioDetails().Command.Equals("HelpSentence"))
			{
				if (!m_voicePlayEndFlg && (m_voicePlayTime > 0f))
				{
					// Example: with m_voicePlayTime 4.5, the flag is raised on the first frame
					// where the summed deltas reach 4.5 seconds, and the time is reset to 0.
					m_deltaTime += Time.deltaTime;

					if (m_deltaTime >= m_voicePlayTime)
					{
						m_voicePlayEndFlg = true;
						m_voicePlayTime = 0f;
					}
				}
				else
				{
					m_voicePlayEndFlg = true;
				}
			}
		}
		
		/// <summary>
		/// 録音用初期処理
		/// </summary>
		protected virtual void StatusRecordingInit()
		{
		}
		
		/// <summary>
		/// 録音 処理
		/// </summary>
		protected virtual void StatusRecordingProccess()
		{
		}
		
		/// <summary>
		/// 停止用 初期処理
		/// </summary>
		protected virtual void StatusStopInit()
		{
			// マイクアイコンの警告表示を消す
			m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.justawait);
		}

		/// <summary>
		/// 停止 処理
		/// </summary>
		protected virtual void StatusStopProccess()
		{
			// While stopped, a recognition that finishes in the background is closed so it is not
			// scored later.
			if (JuliusManager.GetStatus() == JuliusManager.Status.End)
			{
				JuliusManager.Instance.Exit();
			}
		}
		
		/// <summary>
		/// 音声入力受付用 初期処理
		/// </summary>
		protected virtual void StatusSpeakInit()
		{
			// 音声入力スキップ不可
			m_scenarioCtrl.SkipButtonPreview(true);

			// マイクアイコンを通常状態に戻す
			m_scenarioCtrl.SetDefaultMicStatus();

			// In Try mode the sample voice button is hidden while the player answers.
			if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
			{
				m_scenarioCtrl.SampleVoiceButtonPreview(false);
			}

			// With the mic off, Julius is not started here; Resume or a push-to-talk control
			// starts it later.
			if (isMicOn)
			{
				StartJulius();
			}
		}

		/// <summary>
		/// 音声入力受付 処理
		/// </summary>
		protected virtual void StatusSpeakProccess()
		{
			// 音声入力オンの場合
			if (isMicOn)
			{
				// Only Recognition, ToEnd and End need action; the earlier Julius states just
				// wait.
				switch (JuliusManager.GetStatus())
				{
					case JuliusManager.Status.Non:
						break;
					case JuliusManager.Status.Initialize:
						break;
					case JuliusManager.Status.Start:
						break;

					// 認識中（録音中）
					case JuliusManager.Status.Recognition:
						// 録音中は一度だけマイクのステータスを録音中にする
						if (m_scenarioCtrl.GetMicStatus() != ScenarioController.MicStatus.listening)
						{
							// isJudge marks that real input was heard, which the End case relies
							// on to decide between scoring and a plain exit.
							isJudge = true;
							m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.listening);
						}

						if (JuliusManager.Instance.GetVolume() > 0)
						{
							if (m_volumeCnt > 1f)
							{
								m_volumeCnt = 0f;
							}
							m_scenarioCtrl.ChangeMicVolume(m_volumeCnt);
							m_volumeCnt += 0.1f;
						}

						break;
					// ToEnd shows the judging icon only for manual, unpaused input; auto mode
					// shows it once End is reached.
					case JuliusManager.Status.ToEnd:
						// 自動録音中の場合、採点中アイコンを表示する
						if (m_scenarioCtrl.IsAutoMode() || m_scenarioCtrl.isPause) break;

						m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.judging);
						break;
					case JuliusManager.Status.End:
						Debug.Log("-- 音声入力受付終了 --");
						// With input heard, scoring runs as a coroutine and reports back to
						// JuliusResult_Callback; without it Julius is simply exited.
						if (isJudge)
						{
							isJudge = false;

							if (m_scenarioCtrl.IsAutoMode())
							{
								m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.judging);
							}
							StartCoroutine(JuliusCheck(JuliusResult_Callback));
						}
						else
						{
							JuliusManager.Instance.Exit();
						}

						// A pause that ended recognition leaves the mic icon in push state and
						// clears the controller's pause flag.
						if (m_scenarioCtrl.isPause)
						{
							m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.push);
							m_scenarioCtrl.isPause = false;
						}
						break;
				}
			}
			else
			{
				// ポーズボタンでジュリアスが終了したのでプッシュトークボタンを押せるようにマイクアイコン状態を戻す
				if (JuliusManager.GetStatus() == JuliusManager.Status.Initialize && m_scenarioCtrl.GetMicStatus() == ScenarioController.MicStatus.justawait && isRestartPushToTalk && !m_scenarioCtrl.IsAutoMode())
				{
					// The flag is cleared so the icon is switched back only once per pause.
					isRestartPushToTalk = false;
					m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.push);
				}

				// ポーズ中にジュリアスの認識が終了したのでジュリアスを終了する
				if(JuliusManager.GetStatus() == JuliusManager.Status.End)
				{
					// A recognition that finished while the mic was off is closed without scoring.
					JuliusManager.Instance.Exit();
					m_scenarioCtrl.ChangeMicStatus(ScenarioController.MicStatus.justawait);
				}
			}


			// --------------
			// デバッグ用の機能が動作しているかチェック
			// --------------
			#region デバッグ用
			if (PlayData.Instance.isDebugEvalEdit)
			{
				// Debug evaluation: with the mic off a sentence typed into ChoiceControl is judged
				// by DummyJuliusCheck, and a match resumes the scenario as a correct answer would.
				// With the mic on, any typed sentence is discarded.
				var usrControl=m_mainObj.GetComponentInChildren<ChoiceControl>();
				if (isMicOn)
				{
					// 発話中のみ対象
					usrControl.DebugSelectSentence = "";
				}
				else
				{
					if (!String.IsNullOrEmpty(usrControl.DebugSelectSentence))
					{
						Debug.Log("ScenarioManager: デバッグJulius判定: "+usrControl.DebugSelectSentence);
						if (DummyJuliusCheck(usrControl.DebugSelectSentence))
						{
							m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);
		
							ReStartScenario();		
						}
						usrControl.DebugSelectSentence = "";
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Julius判定の終了を検知した場合の処理
		/// </summary>
		/// <param name="result">判定結果</param>
		/// <param name="recogText">認識テキスト</param>
		private void JuliusResult_Callback(bool result, string recogText)
		{
			// The recognised text is stored for the organisation answer record that the Speak row
			// builds.
			this.isOrgAnswerText = recogText;
			m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);

			if (!result)
			{
				// 不正解だったときの処理
				string bkMotion = ModelManager.GetJustBeforeMotionAnime();

				// キャラの音声対応アニメーションの操作
				var loadedCharNames = ModelManager.GetLoadedCharName();
				// On a miss every loaded character plays the failure motion; SetMotion then
				// restores the motion that was playing before.
				foreach (var loadedCharName in loadedCharNames)
				{
					ModelManager.ChangeAnimation(loadedCharName, FAILED_MOTION);
				}


				m_scenarioCtrl.StartCoQestionIconSayagain(false);
				StartCoroutine(SetMotion(bkMotion));
				
				// Auto mode restarts listening right away; in manual mode the player has to press
				// the mic again.
				if (m_scenarioCtrl.IsAutoMode())
				{
					JuliusManager.Instance.StartJulius();
					StartCoroutine(m_scenarioCtrl.MetaerGage());
				}
				// マイクアイコンを通常状態に戻す
				m_scenarioCtrl.SetDefaultMicStatus();
				Debug.Log("-- 音声入力受付再開 --");
			}
			else
			{
				// 正解した時の処理
				ReStartScenario();
			}
		}

		/// <summary>
		/// モーション設定
		/// </summary>
		/// <param name="bkMotion"></param>
		/// <returns></returns>
		private IEnumerator SetMotion(string bkMotion)
		{
			// After the previous motion has played through, the controller is told Julius may
			// restart.
			yield return ModelManager.SetMotion(bkMotion);
			yield return ModelManager.WaitAnimEnd();
			m_scenarioCtrl.IsJuliusRestart = true;
		}

		/// <summary>
		/// 終了用 初期処理
		/// </summary>
		protected virtual void StatusEndInit()
		{
			// ボタンがタップできないようにする
			m_scenarioCtrl.SetButtonInteractable(false);
		}

		/// <summary>
		/// 終了用 処理
		/// </summary>
		protected virtual void StatusEndProccess()
		{
		}

		/// <summary>
		/// シナリオコマンド処理
		/// </summary>
		/// <returns></returns>
		public IEnumerator ExecuteCommand()
		{
			// Per-run counters are reset before the first row, and the retire request gets the
			// current item id and LPT mode.
			PlayData.Instance.SpeechCount = 0;
			PlayData.Instance.SwitchCount = 0;
			PlayData.Instance.QuestionCount = 0;
			m_retire.id = PlayData.Instance.PlayGameInfo.smallItem.id;
			m_retire.lpt = (int)PlayData.Instance.PlayGameInfo.lptMode;


			// Command handlers and jumps assign index to the last row they consumed or to the
			// label row, and the loop's index++ then moves to the row after it.
			for (int index = 0; index < m_scenarioData.ScenarioList.Count; index++)
			{
				// Any debug notice from the previous row is removed before the next row runs.
				ReleaseDebugLog();

				m_scenarioDetails = m_scenarioData.ScenarioList[index];

				Debug.Log("★"+m_scenarioDetails.Command.ToLower()+"★");

				// CommonInitialize is an empty hook here, called before every row.
				CommonInitialize();

				// 背景情報
				if (ScenarioData.Command.BackGround.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					CommandBackGround(m_scenarioDetails);
				}
				
				// イントロコール
				if (ScenarioData.Command.Intro.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					// With the wait flag off, the intro runs alongside the following rows.
					if (m_scenarioDetails.IsWait)
					{
						yield return StartCoroutine(CommandIntro(m_scenarioDetails));
					}
					else
					{
						StartCoroutine(CommandIntro(m_scenarioDetails));
					}
				}

				// 初期処理
				if (ScenarioData.Command.Start.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					yield return StartCoroutine(CommandStart());
				}

				// 画像
				if (ScenarioData.Command.Image.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					yield return StartCoroutine(CommandImage(m_scenarioDetails));
				}

				// キャラクター
				if (ScenarioData.Command.Char.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					if (m_scenarioDetails.IsWait)
					{
						yield return StartCoroutine(CommandChar(m_scenarioDetails));
					}
					else
					{
						StartCoroutine(CommandChar(m_scenarioDetails));
					}
				}

				// 文章
				if (ScenarioData.Command.Sentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					yield return StartCoroutine(CommandSentence(m_scenarioDetails));
				}

				// ランダムにしゃべる役割の一文
				if (ScenarioData.Command.RandomSentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					// The returned index is the last consecutive RandomSentence row, so the group
					// is skipped as a whole.
					index = CommandRandomSentence(m_scenarioDetails, index);
					
				}

				if (ScenarioData.Command.RandomSentenceSpeak.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()) && m_randomList.Count > 0)
				{
					int targetIdx = 0;
					float totalPercent = 0.0f;
					// Picks a line by cumulative Percentage. With weights 0.3 and 0.7 and a draw
					// of 0.5, the totals are 0.3 and then 1.0, so the second line is chosen. A
					// draw above the sum of the weights keeps targetIdx at 0.
					float randum = UnityEngine.Random.Range(0.0f, 1.0f);
					for (int i = 0; i < m_randomList.Count; i++)
					{
						totalPercent += m_randomList[i].Percentage;
						if (randum <= totalPercent)
						{
							targetIdx = i;
							break;
						}
					}
					yield return StartCoroutine(CommandSentence(m_randomList[targetIdx]));
					if (!String.IsNullOrEmpty(m_randomList[targetIdx].Label))
					{
						// The chosen line's label sends execution to that Label row; with no
						// label, the loop simply goes on after the Speak row.
						index = ScenarioJump(m_randomList[targetIdx].Label);
					}
				}

				// スイッチ
				if (ScenarioData.Command.Switch.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					// CommandSwitch shows the choices and returns the index of the last case row,
					// so the loop skips the whole block.
					index = CommandSwitch(m_scenarioDetails, index);
					
					//スイッチケースが変わったための処理
					if(GetSpeakPart()==1 && !PlayData.Instance.GetHelpRedisplay((int)HelpView.HELP_TYPE.SPEAK_FIRST))
					{
						// Before the first speaking part, unless PlayData's redisplay check for
						// this help returns true, buttons are locked, and the how-to-play popup is
						// shown and waited on.
						m_scenarioCtrl.SetButtonInteractable(false);
						
						yield return new WaitForSeconds(0.5f);
						PopupManager.GetHowToPlayPopup((int)(HelpView.HELP_TYPE.SPEAK_FIRST));

						while(PopupManager.IsExistPopUp())
						{
							yield return null;
						}

						m_scenarioCtrl.SetButtonInteractable(true);
					}
					
					
					// Phoneme records start empty for each choice block and are filled by
					// JuliusCheck and CheckPlayTime.
					m_phonemeDataList = new List<PhonemeInfo>();
					
					// A pause that started during the popup is held here before input begins.
					while(m_scenarioStatus == Status.Stop)
					{
						yield return null;
					}
					
					Debug.Log("入力待ち");
					// Speech training uses Recording, whose hooks are empty here; everything else
					// uses Speak, which starts Julius in its Init hook.
					if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining){
					//発話用チュートリアルの処理
						SetStatus(ScenarioManager.Status.Recording);
					}else{
						SetStatus(Status.Speak);
					}

					//&&コルーチンを止める
					StopCoroutine(m_scenarioCoroutine);
					
					// The StopCoroutine call above only takes effect at this coroutine's next
					// yield, so the dictionary steps below still run this frame. The coroutine
					// then halts at the end of the loop body until ReStartScenario resumes it, and
					// the Speak row follows.
					Debug.Log("今から発話するパート：" + GetSpeakPart());
					bool isSuccess = false;
					
					// A missing dictionary for this part counts as a failure; it happens when a
					// jump puts more Speak rows before this Switch than dictionaries were loaded.
					if(m_juliusIndex >= JuliusManager.Instance.GetLoadDictionarys.Count)
					{
						isSuccess = false;
						Debug.Log("ロードした辞書数と発話回数が合わない");
					}
					else
					{
						isSuccess = 
							JuliusManager.Instance.EnableDictionary(
								JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
									List<string> traimMarginTextOld = new List<string>();
									List<ScenarioData.ScenarioDetails> traimMarginTextNew = GetChoiceList();
									// PlayData's switching setting decides the mode passed to the
									// tail margin and reject calls; calllback_MicModeChange passes
									// the auto flag instead.
									bool isUseRejectshort = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;  
									// Several choices pass the whole English text list; a single
									// choice passes its one text. The same texts are saved for
									// later mode changes.
									if(traimMarginTextNew.Count()>1){
										foreach (var traimMarginText in traimMarginTextNew){
											traimMarginTextOld.Add(traimMarginText.EnglishText);
										}
										changeTailMarginTexts.Clear();
										changeTailMarginTexts = traimMarginTextOld;
										JuliusManager.Instance.ChangeTailmargin(traimMarginTextOld, isUseRejectshort);
										JuliusManager.Instance.ChangeRejectLong(isUseRejectshort);
									}else {
										changeTailMarginTexts.Clear();
										changeTailMarginTexts.Add(traimMarginTextNew[0].EnglishText);
										JuliusManager.Instance.ChangeTailmargin(traimMarginTextNew[0].EnglishText, isUseRejectshort);
										JuliusManager.Instance.ChangeRejectLong(isUseRejectshort);
									}
					}
					
					if(!isSuccess)
					{
						// Setting End and then Stop leaves Stop as the current status and End as
						// the one Resume would restore. The error entry pairs the speak part with
						// 1.
						SetStatus(ScenarioManager.Status.End);
						SetStatus(Status.Stop);

						int[] errorData = {GetSpeakPart(), 1};
						PlayData.Instance.GameResult.errorList.Add(errorData);
						PopupManager.ShowErrorPopup("Julius辞書の有効化に失敗しました。", FatalError);
					}
				}
				
				// The part number is read before the Speak row's jump, because ScenarioJump
				// recomputes m_juliusIndex.
				int speakID = GetSpeakPart();
				// 待機
				if (ScenarioData.Command.Speak.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					Debug.Log("音声入力後再開");


					// Recognition is closed and this part's dictionary disabled before moving on;
					// if there is no dictionary for this index, the scenario ends through
					// FatalError.
					JuliusManager.Instance.Exit();
					
					if (JuliusManager.Instance.GetLoadDictionarys.Count > m_juliusIndex)
					{
						JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
					}
					else
					{
						PopupManager.ShowErrorPopup("発話の数とJulius辞書の数が一致しません。", FatalError);
					}
					// The one-second pause lets the result show before the jump.
					yield return new WaitForSeconds(1);

					// The skip state is copied because isSkip is cleared below, while the
					// organisation records still need to know whether this answer was skipped.
					bool tempSkip = isSkip;
					if (isSkip)
					{
						// A skip jumps to the Default label and logs the matching case from
						// m_choiceList as the player's line; the Default row itself is not in that
						// list, so a case must share its label for the log entry to be found.
						index = ScenarioJump(m_defaultChoice);
						isSkip = false;
						ScenarioData.ScenarioDetails choice = m_choiceList.Find(x => x.Label.Equals(m_defaultChoice));
						if (choice != null)
						{
							choice.Name = "Player";
							AddLog(choice);
						}
						else
						{
                            PopupManager.ShowErrorPopup("デフォルト遷移先が見つかりませんでした。", FatalError);
						}
					}
					else
					{
						//採点中の場合待機する
						yield return new WaitWhile(() => m_scenarioCtrl.IsEvaluating);
						
						// Without a skip, the method waits until the controller has finished
						// evaluating, then follows the recognised choice's label and logs it as a
						// player line.
						index = ScenarioJump(m_juliusChoice.Label);
						
						m_juliusChoice.Name = "Player";
						AddLog(m_juliusChoice);
					}
					
					
					Debug.Log("Skip " + isSkip + ":m_choiceList : " + m_choiceList);
					
					
					//団体カウント
					if (PlayData.Instance.isOrganization)
					{
						// In organisation mode the counter is raised when the choice block offered
						// a 100-point case, whatever the player said.
						Debug.Log("団体カウント");
						if (m_choiceList.Count == 1)//『Interview』のワーキングランチが成功なのかを調べる用
						{
							Debug.Log("☆☆問題のチョイスが一個だった！！");
							if (m_choiceList[0].Point == 100)
							{
								Debug.Log("団体: 単数: 100点");
								isOrgSpeakCnt += 1;
							}
						}
						else
						{
							ScenarioData.ScenarioDetails choice = null;
							for (int i = 0; i < m_choiceList.Count; i++)
							{
								if (m_choiceList[i].Point == 100)
								{
									choice = m_choiceList[i];
									break;
								}
							}

							if (choice != null)
							{
								Debug.Log("ErrorCnt Up" + isOrgSpeakCnt);
								isOrgSpeakCnt += 1;
							}
						}
					}

					// Outside organisation mode, an unskipped answer below 100 points is recorded
					// as an error together with the block's first 100-point case as the model
					// answer; blocks without such a case record nothing.
					if (!PlayData.Instance.isOrganization){
						if (!tempSkip)//skip以外
						{
							if (m_juliusChoice.Point == 100)
							{
								Debug.Log("100 点の時も何もしない");
							}
							else
							{
								Debug.Log("m_choiceList " + m_choiceList);
								ScenarioData.ScenarioDetails choice = null;
								for (int i = 0; i < m_choiceList.Count; i++)
								{
									if (m_choiceList[i].Point == 100)
									{
										choice = m_choiceList[i];
										break;
									}
								}

								if (choice != null)
								{
									Debug.Log("PlayData.Instance.GameResult.orgPlayError " +
									          PlayData.Instance.GameResult.orgPlayError);
									Debug.Log("ErrorCnt " + isOrgSpeakCnt);
									OrgPlayError setError = new OrgPlayError();
									setError.Id = m_juliusChoice.speechID;
									setError.answerEn = choice.EnglishText;
									setError.answerJp = choice.JapaneseText;
									setError.errorEn = m_juliusChoice.EnglishText;
									setError.errorJp = m_juliusChoice.JapaneseText;
									setError.score = m_juliusChoice.Point;
									setError.isNo = isOrgSpeakCnt;
									setError.VoiceText = choice.VoiceText;
									PlayData.Instance.GameResult.orgPlayError.Add(setError);
								}
							}
						}
					} else{
						Debug.Log("☆★★START");
						Debug.Log("m_choiceList.Count = " + m_choiceList.Count);
					for (int i = 0; i < m_choiceList.Count; i++)
					{
						Debug.Log("m_choiceList[" + i + "].JapaneseText = " + m_choiceList[i].JapaneseText);
						Debug.Log("m_choiceList[" + i + "].EnglishText = " + m_choiceList[i].EnglishText);
						Debug.Log("m_choiceList[" + i + "].JuliusText = " + m_choiceList[i].JuliusText);
						Debug.Log("m_choiceList[" + i + "].Point = " + m_choiceList[i].Point);
						Debug.Log("m_choiceList[" + i + "].VoiceText = " + m_choiceList[i].VoiceText);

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
							// The organisation path builds one question record per speaking part:
							// inputStatus 1 means answered correctly, 0 means not.
							int inputStatus = 0;
							string questionText = "";
							string correctText = "";
							string answerText = "";
							OrgPlayError setError = new OrgPlayError();
							int InterviewPointTopIdx = -1;

							//インタビューの100の質問をピックアップする（点数で）
							if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION)
							{
								// For interview and simulation content this finds the first
								// 100-point case, or -1 if there is none. For points [50, 100, 0]
								// it gives 1.
								InterviewPointTopIdx = 0;
								for (; InterviewPointTopIdx < m_choiceList.Count; InterviewPointTopIdx++)
								{
									if (m_choiceList[InterviewPointTopIdx].Point == 100)
										break;
								}
								if (InterviewPointTopIdx == m_choiceList.Count)
									InterviewPointTopIdx = -1;
							}
							Debug.Log("★★★InterviewPointTopIdx=" + InterviewPointTopIdx);
							bool isRecogText = false;

							// A skipped answer records status 0, the skip answer text, and as the
							// question the first 100-point case for interview and simulation
							// content, or the first choice for other content.
							if (tempSkip)
							{
								inputStatus = 0;
								if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
								{
									questionText = "";
									correctText = "";
									if (InterviewPointTopIdx > -1)
									{
										questionText = m_choiceList[InterviewPointTopIdx].JapaneseText;
										if (string.IsNullOrEmpty(questionText))
											questionText = DefineText.QUESTION_TEXT_BASE;
										correctText = m_choiceList[InterviewPointTopIdx].EnglishText;
										isRecogText = true;
									}
								}
								else
								{
									questionText = m_choiceList[0].JapaneseText;
									if (string.IsNullOrEmpty(questionText))
										questionText = DefineText.QUESTION_TEXT_BASE;
									correctText = m_choiceList[0].EnglishText;
									isRecogText = true;
								}

								answerText = DefineText.ANSWER_TEXT_SKIP;
							}
							else
							{
								Debug.Log("m_choiceList " + m_choiceList);
								ScenarioData.ScenarioDetails choice = null;
								for (int i = 0; i < m_choiceList.Count; i++)
								{
									if (m_choiceList[i].Point == 100)
									{
										choice = m_choiceList[i];
										break;
									}
								}

								if (m_juliusChoice != null)
								{
									// A non-100 answer is added to orgPlayError when the block has
									// a 100-point model answer.
									if (m_juliusChoice.Point != 100 && choice != null)
									{
										Debug.Log("PlayData.Instance.GameResult.orgPlayError " +
										          PlayData.Instance.GameResult.orgPlayError);
										Debug.Log("ErrorCnt " + isOrgSpeakCnt);
										setError.Id = m_juliusChoice.speechID;
										setError.answerEn = choice.EnglishText;
										setError.answerJp = choice.JapaneseText;
										setError.errorEn = m_juliusChoice.EnglishText;
										setError.errorJp = m_juliusChoice.JapaneseText;
										setError.score = m_juliusChoice.Point;
										setError.isNo = isOrgSpeakCnt;
										setError.VoiceText = choice.VoiceText;
										PlayData.Instance.GameResult.orgPlayError.Add(setError);
									}

									if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
									{
										if(choice != null)
										{
											// Interview content accepts any positive score, while
											// simulation needs exactly 100. A 50-point answer is
											// correct for an interview but gives status 0 with the
											// 100-point case as the correct text in a simulation.
											if ((m_juliusChoice.Point > 0 && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW) || (m_juliusChoice.Point == 100 && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION))
											{
												inputStatus = 1;
												questionText = m_juliusChoice.JapaneseText;
												if (string.IsNullOrEmpty(questionText))
													questionText = DefineText.QUESTION_TEXT_BASE;
												correctText = m_juliusChoice.EnglishText;
												answerText = correctText;
											}
											else
											{
												inputStatus = 0;
												questionText = choice.JapaneseText;
												if (string.IsNullOrEmpty(questionText))
													questionText = DefineText.QUESTION_TEXT_BASE;
												correctText = choice.EnglishText;
												answerText = m_juliusChoice.EnglishText;
												// An empty recognised text, or one containing the
												// phoneme marker, is recorded as unrecognizable.
												if (string.IsNullOrEmpty(answerText))
												{
													answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
												}
												else if (answerText.Contains(DefineText.PHWORD))
												{
													//音素認識文字
													Debug.Log(string.Format(DefineText.PHWORD_LOG, answerText));
													answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
												}
											}


											isRecogText = true;
										}
									}
									else
									{
										// Other organisation content records any recognised choice
										// as correct, with its own English text as both correct
										// and given answer.
										inputStatus = 1;
										questionText = m_juliusChoice.JapaneseText;
										if (string.IsNullOrEmpty(questionText))
											questionText = DefineText.QUESTION_TEXT_BASE;
										correctText = m_juliusChoice.EnglishText;
										answerText = "";
										if (inputStatus == 1)
											answerText = correctText;
										else
											answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;

										isRecogText = true;
									}
								}
								else
								{
									// No recognised choice on this path records status 0, an
									// unrecognizable answer, and the 100-point case or first
									// choice as the question.
									inputStatus = 0;

									if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
									{
										questionText = "";
										correctText = "";
										if (InterviewPointTopIdx > -1)
										{
											questionText = m_choiceList[InterviewPointTopIdx].JapaneseText;
											if (string.IsNullOrEmpty(questionText))
												questionText = DefineText.QUESTION_TEXT_BASE;
											correctText = m_choiceList[InterviewPointTopIdx].EnglishText;
											isRecogText = true;
										}
									}
									else
									{
										questionText = m_choiceList[0].JapaneseText;
										if (string.IsNullOrEmpty(questionText))
											questionText = DefineText.QUESTION_TEXT_BASE;
										correctText = m_choiceList[0].EnglishText;
										isRecogText = true;
									}

									answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
								}
							}

							// When the callback stored a recognised text, it replaces the answer
							// text. Its converted form is what gets logged as the user's words,
							// and an empty or phoneme-marker result is recorded as unrecognizable.
							if (isRecogText)
							{
								var userAnsText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;

								if (!String.IsNullOrEmpty(isOrgAnswerText))
								{
									answerText = isOrgAnswerText;
									userAnsText = PlayData.ConvertUserSpeekingConstString(answerText);

									if (string.IsNullOrEmpty(userAnsText))
									{
										answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
									}
									else if (userAnsText.Contains(DefineText.PHWORD))
									{
										//音素認識文字
										Debug.Log(string.Format(DefineText.PHWORD_LOG, answerText));
										answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
									}
								}

								Debug.LogFormat("ユーザー発話結果=" + answerText);
								Debug.LogFormat("Julius認識テキスト=" + userAnsText);

								// The part number saved before the jump is used here, so the
								// record refers to the part just answered.
								PlayData.Instance.AddORGQuestionInfo(inputStatus, questionText, correctText, answerText, userAnsText, speakID);
								Debug.Log("★正解・不正解フラグ = " + inputStatus);
								Debug.Log("★問題テキスト = " + questionText);
								Debug.Log("★正解テキスト = " + correctText);
								Debug.Log("★回答テキスト = " + answerText);
								Debug.Log("★Julius認識テキスト = " + userAnsText);
								Debug.Log("★発話パート = " + speakID);
							}
					}

					// Cleared so a later part without recognition does not reuse this answer.
					isOrgAnswerText = "";
					

					// Julius認識に渡す用の音素情報登録
					if (m_phonemeDataList.Count > 0)
					{
						// Phoneme records gathered for this part are handed to PlayData once the
						// answer is settled.
						foreach (var item in m_phonemeDataList)
						{
							if(string.IsNullOrEmpty(item.phoneme)) yield return null;
							PlayData.Instance.AddPhonemeInfo(item);
							Debug.Log("音素を追加 part:"+item.part+" 正解:"+item.isCorrect);
						}
					}
					
					
					yield return new WaitForSeconds(0.5f);

					// スイッチ時の選択肢終了処理
					ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
					// The layout type follows the visible choice count; a count outside 1 to 3
					// falls back to the single-choice type.
					switch (m_notHiddenChoiceList.Count)
					{
						case 1:
							type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
							break;
						case 2:
							type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
							break;
						case 3:
							type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
							break;
					}
					
					m_scenarioCtrl.ExitQuestMessage();

					ChoiceControl choiceCtrl=m_mainObj.GetComponentInChildren<ChoiceControl>();
					yield return StartCoroutine(choiceCtrl.ChoiceOut(type));
					
					// "non" switches the choice layout off after the exit animation.
					choiceCtrl.ChoiceSelect("non");
				}

				// 行き先固定ジャンプ
				if (ScenarioData.Command.Goto.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					// A Goto row jumps unconditionally; the loop then continues after the Label
					// row.
					index = ScenarioJump(m_scenarioDetails.Label);
				}

				// ヘルプ表示オン/オフ
				if (ScenarioData.Command.Help.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					yield return StartCoroutine(CommandHelp(m_scenarioDetails));
				}
				
				// ヘルプ会話
				if (ScenarioData.Command.HelpSentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					yield return StartCoroutine(CommandHelpSentence(m_scenarioDetails));
				}

				// 一旦終了フラグを立てる
				if(ScenarioData.Command.End.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
				{
					// End is written directly, bypassing SetStatus, so m_bkStatus keeps the status
					// before it.
					m_scenarioStatus = Status.End;
					// A scenario with no speaking part releases resources and returns home itself,
					// after storing the category so the home screen opens at the right page.
					if (isNotSpeak)
					{
						m_scenarioCoroutine = null;
						yield return Release();
						// クエスト終了後にホームメニューからクエスト再選択が発生する不具合対応(開始時点の選択クエストに戻ってしまう)
						PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
						SceneChanger.LoadScene(SceneChanger.Scene.Home,SceneChanger.TransType.Loading);
					}
					else
					{
						// The end effect plays only when SkipPart is 0, that is, when ScenarioSkip
						// has not recorded a skipped part.
						if (PlayData.Instance.SkipPart == 0)
						{
							yield return QuestEndEffect();
						}

						m_scenarioCoroutine = null;
						StartCoroutine(EndScenario());
					}

					// ここでコルーチンを止めておかないと再び最初からコマンド実行するので止めておく
					break;
				}
				
				// 停止中ならここでストップ
				while (GetScenarioStatus() == Status.Stop)
				{
					// A pause holds the script between rows; a pause in the middle of a row only
					// holds that row's own waits.
					yield return null;
				}

				// One frame passes between rows.
				yield return null;
			}
		}

		/// <summary>
		/// 背景表示
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		private void CommandBackGround(ScenarioData.ScenarioDetails scenarioDetail)
		{
			// A background name missing from Config only shows a debug notice and draws nothing.
			ScenarioData.BackGround background = m_scenarioData.Config.BackGrounds.Find(x => x.Name.Equals(scenarioDetail.Name));
			if (background == null)
			{
				ShowDebugLog("背景定義が見つかりませんでした。");
				return;
			}

			// The object is named "BG_"+name under "Main", so a second row with the same
			// background reuses the existing object and only repositions it.
			GameObject obj = CreateTextureObject(TextureObjectType.BackGround,"BG_"+background.Name,background.FileName,transform.Find("Main"));

			// A named position sets center, scale and draw order; otherwise the background sits at
			// the origin at scale 1 as the first sibling, drawn behind its siblings.
			ScenarioData.Position position = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
			if (position != null)
			{
				obj.transform.localPosition = new Vector2(position.CenterX, position.CenterY);
				obj.transform.localScale = new Vector2(position.ScaleX, position.ScaleY);
				obj.transform.SetSiblingIndex(position.Depth);
			}
			else
			{
				obj.transform.localPosition = new Vector3(0f, 0f, 0f);
				obj.transform.localScale = new Vector3(1f, 1f, 1f);
				obj.transform.SetSiblingIndex(0);
			}
		}
		
		/// <summary>
		/// 画像操作
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		/// <returns></returns>
		private IEnumerator CommandImage(ScenarioData.ScenarioDetails scenarioDetail)
		{
			// The image name must exist in Config.Images; otherwise a debug notice is shown and
			// nothing is drawn.
			ScenarioData.Image image = m_scenarioData.Config.Images.Find(x => x.Name.Equals(scenarioDetail.Name));
			if (image == null)
			{
				ShowDebugLog("画像定義が見つかりませんでした。");
				yield break;
			}
			
			// Images go into the character container when it exists, otherwise under the main
			// object; since objects are looked up by the name "IMG_"+name, In, Move and Out rows
			// for one image all act on one object.
			GameObject obj = CreateTextureObject(TextureObjectType.Image,"IMG_"+image.Name,image.FileName,m_charImageObjects?m_charImageObjects.transform:m_mainObj.transform);
			
			yield return StartCoroutine(TextureEffect(obj,scenarioDetail.Move,scenarioDetail.Effect,scenarioDetail.Position));
		}

		/// <summary>
		/// テクスチャを配置してオブジェクトを作成
		/// </summary>
		/// <param name="inType">テクスチャの種類</param>
		/// <param name="name">オブジェクト名称</param>
		/// <param name="fileName">ファイル名</param>
		/// <param name="parent">親オブジェクト(null可)</param>
		/// <returns>オブジェクト</returns>
		private GameObject CreateTextureObject(TextureObjectType inType, string name, string fileName, Transform parent)
		{
			// A null parent falls back to this manager's transform.
			if(parent == null)
			{
				parent = transform;
			}

			GameObject obj = null;
			// An existing child with the same name is returned unchanged, without loading its
			// texture again.
			Transform targetObj = parent.Find(name);

			if(targetObj == null)
			{
				obj = new GameObject();
				obj.name = name;
				obj.transform.SetParent(parent);

				// Asset Bundleの背景画像を使用する
				Texture tex = null;
				// Backgrounds come from the shared background set, while scenario images are
				// looked up by scenario name and type, through the debug source in debug quests.
				switch (inType)
				{
					case TextureObjectType.BackGround:
						tex = DataManager.Instance.GetScenarioTextureBackground(fileName);
						break;
					case TextureObjectType.Image:
						if (PlayData.Instance.isQuestDebug)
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
				if (tex == null)
				{
					ShowDebugLog("画像が取得できませんでした。");
				}

				// RawImage is a uGUI Graphic, so adding it gives the object a RectTransform, which
				// the size code below depends on.
				RawImage rawImage = obj.AddComponent<RawImage>();
				rawImage.texture = tex;

				RectTransform rect = obj.GetComponent<RectTransform>();
				// The size is taken from the texture only when it was loaded.
				if (tex != null)
				{
					rect.sizeDelta = new Vector2(tex.width, tex.height);
				}
			}
			else
			{
				obj = targetObj.gameObject;
			}
			
			return obj;
		}

		/// <summary>
		/// テクスチャ(画像)の演出
		/// </summary>
		/// <param name="imageObj">テクスチャ(画像)のオブジェクト</param>
		/// <param name="imageMove">移動方法</param>
		/// <param name="imageEffect">演出エフェクト</param>
		/// <param name="imagePosition">画像の位置</param>
		public IEnumerator TextureEffect(GameObject imageObj, string imageMove, string imageEffect, string imagePosition)
		{
			// An effect not listed in Config.Effects is treated as "None".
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
				case "In":
					// "In" starts fully transparent and fades to opaque over 0.5 seconds; the
					// method returns only after the alpha reaches 1.
					imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0f);
					imageObj.gameObject.GetComponent<RawImage>().CrossFadeAlpha(1f, 0.5f, false);
					// ポジションが設定されているなら位置を設定して処理しない
					if (pos != null)
					{
						imageObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
						imageObj.transform.SetSiblingIndex(pos.Depth);
						endPos = pos.CenterX;

						switch (effect)
						{
							case "GoLeft":
								// GoLeft starts at the right edge, half the canvas width, and
								// moves left by (|start| + |end|) / 10 per frame until it passes
								// the target. On a canvas 1920 wide with a target of -200, it
								// starts at 960 and moves 116 per frame, for roughly ten frames.
								startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
								imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
								moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
								while (startPos >= endPos)
								{
									imageObj.transform.Translate(moveSpeed * -1f, 0f, 0f);
									startPos = imageObj.transform.localPosition.x;
									yield return null;
								}
								break;

							case "GoRight":
								// GoRight mirrors GoLeft, starting at minus half the canvas width
								// and moving right until it reaches the target.
								startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2 * -1;
								imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
								moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
								while (startPos < endPos)
								{
									imageObj.transform.Translate(moveSpeed, 0f, 0f);
									startPos = imageObj.transform.localPosition.x;
									yield return null;
								}
								break;
						}

						// After sliding, the image snaps to the exact configured center, since the
						// last step can overshoot.
						imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
					}
		
					while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() < 1f)
					{
						yield return null;
					}
					break;

				case "Out":
					if (imageObj != null)
					{
						// "Out" fades over 0.5 seconds, sliding each frame for GoLeft or GoRight,
						// and destroys the object once fully transparent; "Fade" only fades.
						imageObj.GetComponent<RawImage>().CrossFadeAlpha(0f, 0.5f, false);

						if (!effect.Equals("None"))
						{
							startPos = imageObj.transform.localPosition.x;
							endPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
							moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
							while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
							{
								switch (effect)
								{
									case "GoLeft":
										imageObj.transform.Translate(moveSpeed * -1f, 0f, 0f);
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
						else
						{
							while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0f)
							{
								yield return null;
							}
						}
						Destroy(imageObj.gameObject);
					}
					break;

				case "Move":
					// "Move" needs both an object and a configured position and only acts when x
					// differs; only GoLeft and GoRight animate, and no snap to the target follows.
					if (imageObj != null && pos != null)
					{
						if (imageObj.transform.localPosition.x != pos.CenterX)
						{
							startPos = imageObj.transform.localPosition.x;
							endPos = pos.CenterX;
							moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;

							switch (effect)
							{
								case "GoLeft":
									while (startPos >= endPos)
									{
										imageObj.transform.Translate(moveSpeed * -1f, 0f, 0f);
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
						}
					}
					break;
			}
			yield return null;
		}
		
		/// <summary>
		/// イントロの表示
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		/// <returns></returns>
		public virtual IEnumerator CommandIntro(ScenarioData.ScenarioDetails scenarioDetail)
		{
			// タイトルを配置
			// テキストとアニメーション終了と同時に消す
			{
				// The title prefab is placed under "Main"; the font, the text and then the
				// textures are set before it is shown.
				GameObject title = ResourceAccessor.GetPrefab("root_place_title_layout_root",transform.Find("Main"));

				titleText = title.GetComponentInChildren<Text>(true);

				FontUpdate();
				
				titleText.text = scenarioDetail.JapaneseText;
				
				ToolSystem.Gfx.LayoutUGUIRuntime runTime = title.GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();
				yield return StartCoroutine(SetTexture(runTime, m_titleTexUVFilePack));

				//黒帯を付ける
				GameObject blackFilter = new GameObject();
				blackFilter.transform.SetParent(title.transform, false);
				blackFilter.name = "blackFilter";
				// コンポーネントを追加して色を付ける
				Image image = blackFilter.AddComponent<Image>();
				image.color = new Color(0f, 0f, 0f, 0.30f);  // RGBAで黒帯の色と透明度を指定
				// 画面全体に広がるように RectTransform を設定
				RectTransform rectTransform = blackFilter.GetComponent<RectTransform>();
				rectTransform.anchorMin = new Vector2(0, 0);  // 左下に固定
				rectTransform.anchorMax = new Vector2(1, 1);  // 右上に固定（画面幅いっぱい）
				rectTransform.offsetMin = new Vector2(0, 0);  // オフセットを調整
				rectTransform.offsetMax = new Vector2(0, 0);
				blackFilter.transform.SetAsFirstSibling();

				
				// 初期状態 : 表示しっぱなし
				// ・アニメーション設定
				AbsoluteLayout root = runTime.Layout.Root;

				// The title waits through its wait animation, then plays its exit animation, and
				// the prefab's resources are cleared before the object is destroyed.
				root.StartAllAnimGoStop("st_wait_k01", "st_stop");

				// アニメーションがすべて完了するまで待つ
				while (root.IsPlayingAll())
				{
					yield return null;
				}

				// 退出アニメーション
				root.StartAllAnimGoStop("go_out", "st_out");

				// アニメーションがすべて完了するまで待つ
				while (root.IsPlayingAll())
				{
					yield return null;
				}

				ResourceAccessor.Clear("root_place_title_layout_root");
				// オブジェクト自体消去
				Destroy(title.gameObject);
			}
		}

		/// <summary>
		/// 初期処理
		/// </summary>
		public virtual IEnumerator CommandStart()
		{
			// This row builds the main UI that all later commands need.
			m_mainObj = Instantiate(m_mainPrefab);
			m_mainObj.transform.SetParent(transform.Find("Main"),false);
			
			// The AudioSource added here is the one PlayVoiceChecking plays sample voices through.
			gameObject.AddComponent<AudioSource>();
			
			m_textControl = m_mainObj.GetComponentInChildren<TextControl>(true);
			m_choiceControl = m_mainObj.GetComponentInChildren<ChoiceControl>(true);
			m_scenarioCtrl = m_mainObj.GetComponent<ScenarioController>();
			m_scenarioCtrl.SkipButtonPreview(false);
			m_scenarioCtrl.SpeekTextClear();
			// Mic mode changes from the controller come back through calllback_MicModeChange to
			// update Julius settings.
			m_scenarioCtrl.Callback_MicModeChange = calllback_MicModeChange;
			
			// OPPT role play hides the menu button.
			if (PlayData.Instance.SelectedCategory == PlayData.Category.Training &&
			    PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay &&
			    PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
			{
				m_scenarioCtrl.MenuButtonPreview(false);
			}

			LayoutUGUIRuntime mainLayoutUGUIRuntime = m_mainObj.GetComponent<LayoutUGUIRuntime>();
			
			AbsoluteLayout root = mainLayoutUGUIRuntime.Layout.Root;
			
			// Each AbsoluteLayout child of the root, except "tbl_btnset", plays a frame-range
			// animation.
			for (int j = 0; j < root.viewCount; j++)
			{
				ViewBase view = root[j];
				if (view is AbsoluteLayout && !view.ID.Equals("tbl_btnset"))
				{
					root[j].StartAnimGoStopFrame(2,10);
				}
			}
			
			// Half a second after the animation starts, the character container is created and
			// Play is set; until then Update runs no Play hooks.
			yield return new WaitForSeconds(0.5f);
			
			m_charImageObjects = new GameObject();
			m_charImageObjects.name = "charImageObjects";
			m_charImageObjects.transform.SetParent(m_mainObj.transform, false);
			m_charImageObjects.transform.SetAsFirstSibling();
			
			SetStatus(ScenarioManager.Status.Play);
		}
		
		protected IEnumerator SetTexture(LayoutUGUIRuntime runtime, TexUVFilePack texUVFilePack)
		{
			// The runtime is given a UV manager made from the pack, then the textures it uses are
			// collected and pasted, and it is flagged for update.
			runtime.Initialize(new TexUVListManager[] { texUVFilePack.CreateUvManager() });
			// 一度は必ず置かなければならない
			if (!runtime.IsReady){
				yield return null;
			}
			LayoutUGUIRuntime.TextureSet[] texSet = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVFilePack });
			runtime.PasteTexture(texSet);
			runtime.IsUpdate = true;
		}


		private enum TextureObjectType
		{
			BackGround,
			Image,
		}

		/// <summary>
		/// キャラクターの表示と動作
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		private IEnumerator CommandChar(ScenarioData.ScenarioDetails scenarioDetail)
		{
			// Characters are found by the name Name+"Render" directly under the character
			// container.
			Transform charTransform = m_charImageObjects.transform.Find(scenarioDetail.Name+"Render");
			
			string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(scenarioDetail.Effect));
			float endPos = 0;
			// Move names are matched case-insensitively; an unknown Move only changes the motion
			// of a character already on screen.
			switch (scenarioDetail.Move.ToUpper())
			{
				case "IN":
					// 同名のキャラがすでに表示されていたら出さない
					if (charTransform != null)
					{
						// Entering a character already present does nothing, so repeated In rows
						// are harmless.
						yield break;
					}
				
					//キャラ作成
					GameObject o = ModelManager.LoadAndCreateTexture(scenarioDetail.Name,"");

					// Two characters get a fixed vertical offset on their Live2D object, applied
					// before the load result is checked.
					GameObject live2Dchar = ModelManager.GetLive2DObject(scenarioDetail.Name);
					//ジェペットとジョンの表示位置を中央に戻す
					if (live2Dchar != null){
						
						if(scenarioDetail.Name == "John")
							live2Dchar.transform.localPosition = new Vector3(live2Dchar.transform.localPosition.x, -0.5f, live2Dchar.transform.localPosition.z);

						if(scenarioDetail.Name == "Geppetto")
							live2Dchar.transform.localPosition = new Vector3(live2Dchar.transform.localPosition.x, 0f, live2Dchar.transform.localPosition.z);
					}

					// A failed model load shows a popup and ends the row without placing anything.
					if (o == null)
					{
						PopupManager.ShowErrorPopup("Live2Dモデルのロードに失敗しました");
						yield break;
					}
					
					charTransform = o.transform;
					// Placed as the first child of its parent and reset to the local origin at
					// scale 1 before the configured position is applied.
					if(m_charImageObjects!=null)
						charTransform.SetParent(m_charImageObjects.transform,true);
					else
						charTransform.SetParent(m_mainObj.transform,true);
					charTransform.SetSiblingIndex(0);
					charTransform.localPosition = new Vector3(0, 0, 0);
					
					charTransform.localScale= new Vector3(1, 1, 1);
					// Every character that enters gets a CharMoveControl, which Out, Move and
					// CommandSentence use later.
					CharMoveControl charControl =  charTransform.gameObject.AddComponent<CharMoveControl>();
					
					ScenarioData.Position position = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
					if (position != null)
					{
						// GoLeft starts the character at plus half its own width and GoRight at
						// minus half, then it slides to the configured center. With center 0 and a
						// width of 800, GoLeft starts at 400 and moves to 0.
						endPos = position.CenterX;
						// effect is null when the script's effect is not in Config.Effects; no
						// offset is applied then.
						switch (effect?.ToUpper())
						{
							case "GOLEFT":
								endPos = charTransform.GetComponent<RectTransform>().sizeDelta.x / 2;
								break;
							case "GORIGHT":
								endPos = charTransform.GetComponent<RectTransform>().sizeDelta.x / 2 * -1;
								break;
						}
						charTransform.transform.localPosition = new Vector2(endPos, position.CenterY);
						charTransform.transform.localScale = new Vector2(position.ScaleX, position.ScaleY);
						charTransform.SetSiblingIndex(position.Depth);

						//エフェクト設定がない or Fade設定以外が指定されている
						if (endPos != position.CenterX || (effect != null && effect.ToUpper().Equals("FADE")))
						{
							// A move is run when the start differs from the target or the effect
							// is Fade; with IsWait the row waits for it to finish, otherwise it
							// runs alongside.
							charControl.SetMoveInfo(scenarioDetail.Name,CharMoveControl.InOut.In,charTransform.localPosition.x,position.CenterX);
							if (scenarioDetail.IsWait)
							{
								yield return StartCoroutine(charControl.MoveMonitoring());
							}
							else
							{
								StartCoroutine(charControl.MoveMonitoring());
							}
						}
					}

					// モーション設定
					if (!String.IsNullOrEmpty(scenarioDetail.Motion))
					{
						// An unknown motion shows a popup and ends the row; with no motion given,
						// a fixed default motion is used.
						if (!ModelManager.ChangeAnimation( scenarioDetail.Name, scenarioDetail.Motion))
						{
							PopupManager.ShowErrorPopup("キャラのモーションが不正です。 "+scenarioDetail.Motion);
							yield break;
						}
					}
					else
					{
						ModelManager.ChangeAnimation( scenarioDetail.Name, "F01W01");
					}
					break;
				
				case "OUT":
					if (charTransform == null)
					{
						yield break;
					}
					
					if (!string.IsNullOrEmpty(scenarioDetail.Motion))
					{
						ModelManager.ChangeAnimation( scenarioDetail.Name, scenarioDetail.Motion);
					}
					
					// Out slides by one full width to the left or right; with any other effect
					// endPos stays 0, and the move info still receives it as the target.
					switch (effect?.ToUpper())
					{
						case "GOLEFT":
							endPos = charTransform.GetComponent<RectTransform>().sizeDelta.x * -1;
							break;
						case "GORIGHT":
							endPos = charTransform.GetComponent<RectTransform>().sizeDelta.x ;
							break;
					}
					
					charTransform.GetComponent<CharMoveControl>().SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Out,charTransform.localPosition.x,endPos);

					if (scenarioDetail.IsWait)
					{
						yield return StartCoroutine(charTransform.GetComponent<CharMoveControl>().MoveMonitoring());
					}
					else
					{
						StartCoroutine(charTransform.GetComponent<CharMoveControl>().MoveMonitoring());
					}
					break;
				
				case "MOVE":
					if (charTransform != null)
					{
						ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
						
						if (pos != null)
						{
							charTransform.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
							charTransform.SetSiblingIndex(pos.Depth);
							
							// Move sets scale and depth, and slides only when the x position
							// differs from the target.
							if (charTransform.localPosition.x != pos.CenterX)
							{
								CharMoveControl moveControl = charTransform.GetComponent<CharMoveControl>();
								moveControl.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Move, charTransform.localPosition.x, pos.CenterX);

								if (scenarioDetail.IsWait)
								{
									yield return StartCoroutine(moveControl.MoveMonitoring());
								}
								else
								{
									StartCoroutine(moveControl.MoveMonitoring());
								}
							}
						}
					}
					else
					{
						yield break;
					}
					
					// モーション設定
					if (!String.IsNullOrEmpty(scenarioDetail.Motion))
					{
						if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
						{
							PopupManager.ShowErrorPopup("キャラのモーションが不正です。 "+scenarioDetail.Motion);
							yield break;
						}
					}
					break;

				default:
					if (charTransform != null)
					{
						if (String.IsNullOrEmpty(scenarioDetail.Motion))
						{
							yield break;
						}
						
						if (!ModelManager.ChangeAnimation( scenarioDetail.Name, scenarioDetail.Motion))
						{
							PopupManager.ShowErrorPopup("キャラのモーションが不正です。 "+scenarioDetail.Motion);
							yield break;
						}
						
						// For a plain motion change, IsWait waits for the animation to end.
						if(scenarioDetail.IsWait)
						{
							yield return StartCoroutine(ModelManager.WaitAnimEnd());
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
		/// 文章表示
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		public virtual IEnumerator CommandSentence(ScenarioData.ScenarioDetails scenarioDetail)
		{
			//プレイヤー以外の声はアクターさんの台詞
			if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name))
			{
				// Player lines and unnamed lines use the "00" choice layout and the lower text
				// area; they play no voice and are not logged here.
				m_choiceControl.ChoiceSelect("00");

				// 選択肢部分を使用
				m_textControl.SetText(m_scenarioCtrl.GetUnderTalkText(), scenarioDetail.JapaneseText);
				
				
			}
			else // キャラの表示
			{
				//--------------------
				// プレイテキストの表示
				//--------------------
				m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));

				if (!String.IsNullOrEmpty(scenarioDetail.EnglishText))
				{
					// In Try mode the English line is replaced by "SOUND ONLY" and the Japanese
					// line is not touched.
					if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
					{
						m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
					}
					else
					{
						// With no Japanese text, SetNoVoice is called for the speaker before the
						// English text is shown.
						if (String.IsNullOrEmpty(scenarioDetail.JapaneseText))
						{
							//日本語対応
							m_textControl.SetNoVoice(scenarioDetail.Name);
							Debug.Log("CommandSentence(): 日本語なし");
						}

						m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), scenarioDetail.EnglishText);
					}
				}
				
				if (PlayData.Instance.LPTMode != PlayData.LPT.Try)
				{
					if (!String.IsNullOrEmpty(scenarioDetail.JapaneseText))
					{
						m_scenarioCtrl.GetUpperTalkTextJp().text = scenarioDetail.JapaneseText;
					}
					else
					{
						m_scenarioCtrl.GetUpperTalkTextJp().text = "";
					}
				}
				
				//--------------------
				// 台詞音声の再生
				//--------------------
				bool isVoicePlayed = false;;
				m_voicePlayTime = 0f;
				// A character without an AudioSource shows a debug notice, and the line is then
				// timed by text alone.
				AudioSource audioSource = ModelManager.GetAudioSource(scenarioDetail.Name);
				if (audioSource == null)
				{
					ShowDebugLog("キャラの音源を取得できませんでした。");
				}
				else
				{
					// PlayVoice reports through the callback whether playback started; the clip
					// length is read only when it did.
					yield return VoiceManager.PlayVoice(GetScenarioName(), scenarioDetail.VoiceFile,
					m_scenarioType, scenarioDetail.Name,
					scenarioDetail.VoiceText, audioSource, (bool res) => { isVoicePlayed = res; });
				}

				//---------------
				// キャラクター音声再生成功で再生時間を取得
				//---------------
				if (isVoicePlayed)
				{
					m_voicePlayTime = VoiceManager.GetPlayTime();
				}

				// Log表示のためにシナリオデータに保存しておく
				AddLog(scenarioDetail);
			}

			// 再生終了待ち
			m_deltaTime = 0f;
			m_voicePlayEndFlg = false;
			bool extendedWaitTimeFlg = false;	// 再生時間延長フラグ
			float textWaitDelta= 2f;
			
			// Organisation mode uses its configured text wait in place of 2 seconds.
			if (PlayData.Instance.isOrganization)
			{
				textWaitDelta = PlayData.Instance.isOrgTextWaitDeltaTime;
			}



			// With a voice, the wait is its length plus 2 seconds. If the text preview would end
			// later than that, an extra text wait follows once the preview is done. A 3-second
			// voice with a 6-second preview waits 5 seconds, then for the preview, then 2 more
			// seconds.
			if (m_voicePlayTime > 0)
			{
				// ちょっと音声伸ばす
				m_voicePlayTime += 2f;

				Debug.Log("m_voicePlayTime : " + m_voicePlayTime);
				Debug.Log("m_textControl.GetPreviewEndTime() : " + m_textControl.GetPreviewEndTime());

				if(m_voicePlayTime < m_textControl.GetPreviewEndTime())
				{
					extendedWaitTimeFlg = true;
				}
			}
			else
			{
				// Without a voice, the wait is the preview end time plus the text wait, for
				// example 4 + 2 = 6 seconds.
				m_voicePlayTime = m_textControl.GetPreviewEndTime() + textWaitDelta;
			}
			
			// The flag is raised by StatusPlayProccess, so this wait only progresses while the
			// status is Play.
			while (!m_voicePlayEndFlg)
			{
				yield return null;
			}
			
			// The line is not done until TextControl has finished monitoring its text.
			while(m_textControl.isMonitored)
			{
				yield return null;
			}

			if(extendedWaitTimeFlg)
			{
				//発話した際にジュリアスが起動してしまう問題対策
				yield return new WaitForSeconds(textWaitDelta);
			}
			
			// With IsWait the row also waits for the speaker's move or fade to finish, when a
			// character with that name is found directly under the main object.
			if (scenarioDetail.IsWait)
			{
				Transform charTransform = m_mainObj.transform.Find(scenarioDetail.Name+"Render");
				if (charTransform != null)
				{
					// キャラの移動・フェードインアウトが終わるまで待つ
					yield return StartCoroutine(charTransform.GetComponent<CharMoveControl>().MoveMonitoring());
				}
			}
		}
		
		/// <summary>
		/// ランダムに文章を出力する設定
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細</param>
		/// <param name="idx">シナリオデータのインデックス</param>
		/// <returns>シナリオデータのインデックス</returns>
		private int CommandRandomSentence(ScenarioData.ScenarioDetails scenarioDetail, int idx)
		{
			// Starts a new group with this row and adds each following row whose Command is
			// exactly "RandomSentence". For rows 10 to 12 followed by a RandomSentenceSpeak row,
			// it returns 12 with three lines in the list.
			m_randomList = new List<ScenarioData.ScenarioDetails>();
			m_randomList.Add(scenarioDetail);
			while (ScenarioData.Command.RandomSentence.ToString().Equals(m_scenarioData.ScenarioList[idx + 1].Command))
			{
				idx++;
				scenarioDetail = m_scenarioData.ScenarioList[idx];
				m_randomList.Add(scenarioDetail);
			}

			return idx;
		}


		/// <summary>
		/// Switch句
		/// </summary>
		/// <param name="scenarioDetail"></param>
		protected virtual int CommandSwitch(ScenarioData.ScenarioDetails scenarioDetail, int idx)
		{
			// The count flag is combined with AND over the block, so one case with a "-" point
			// keeps the whole block out of SwitchCount.
			bool isAddSwitchCntFlag = scenarioDetail.addSwitchCntFlag;
			m_choiceList.Clear();
			m_choiceList.Add(scenarioDetail);
			// Only following rows whose Command is exactly "Switch" join the block, and the
			// returned index is the last of them.
			while (ScenarioData.Command.Switch.ToString().Equals(m_scenarioData.ScenarioList[idx + 1].Command))
			{
				idx++;
				scenarioDetail = m_scenarioData.ScenarioList[idx];

				// A Default row supplies the skip target and is removed from the choices below.
				if (scenarioDetail.Name.ToUpper().Equals("DEFAULT"))
				{
					m_defaultChoice = scenarioDetail.Label;
				}

				isAddSwitchCntFlag &= scenarioDetail.addSwitchCntFlag;
				m_choiceList.Add(scenarioDetail);
			}
			
			// Defaultを除く
			m_choiceList = m_choiceList.FindAll(x => !x.Name.ToUpper().Equals("DEFAULT")).ToList();

			// scenarioDetail now holds the block's last row, so its random flag decides the
			// shuffle: each position swaps with a random position anywhere in the list.
			if (scenarioDetail.IsRandom)
			{
				for (int i = 0; i < m_choiceList.Count; i++)
				{
					var tmp = m_choiceList[i];
					int idy = UnityEngine.Random.Range(0, m_choiceList.Count);
					m_choiceList[i] = m_choiceList[idy];
					m_choiceList[idy] = tmp;
				}
			}

			// Practice mode writes a masked copy of each English text into EditEnglishText, each
			// masked word becoming underscores of the same length, for example "like" → "____".
			// One or two words mask only the first word; longer texts mask distinct random
			// positions.
			if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)
			{
				for (int i = 0; i < m_choiceList.Count; i++)
				{
					var words = m_choiceList[i].EnglishText.Split(' ');
					var maskCount = Math.Ceiling(words.Length * RATIO);
					int[] maskIndexs = new int[(int)maskCount];
					if (maskCount <= 1)
					{
						maskIndexs[0] = 0;
					}
					else
					{
						for (int num = 0; num < maskIndexs.Length; num++)
						{
							bool ret = false;
							int ranNum = 0;
						
							while (!ret)
							{
								ranNum = UnityEngine.Random.Range(0, words.Length);
								// A position already in maskIndexs is drawn again, so no word is
								// masked twice.
								if (ToolSystem.ArrayExtension.IndexOf<int>(maskIndexs, ranNum) < 0)
								{
									//次に使用したら使えないようにする
									maskIndexs[num] = ranNum;
									ret = true;
								}
							}
						}
					}

					foreach (int index in maskIndexs)
					{
						string rep = "";
						for (int charIdx = 0; charIdx < words[index].Length; charIdx++)
						{
							rep += "_";
						}
						words[index] = rep;
					}

					string result = "";
					foreach (var word in words)
					{
						result = result + word + " ";
					}
					m_choiceList[i].EditEnglishText = result.TrimEnd();
				}
			}

			ChoiceControl choiceCtrl=m_mainObj.GetComponentInChildren<ChoiceControl>();

			// 非表示以外のリスト
			m_notHiddenChoiceList = m_choiceList.FindAll(x => !x.IsHidden);
			
			// Hidden cases make the controller show the quest message, as does the debug
			// hidden-choice flag when there are none.
			if (m_choiceList.Count != m_notHiddenChoiceList.Count)
			{
				//クエスト中の求める動作+メッセージの表示
				m_scenarioCtrl.ShowQuestMessage();
			}

			if (PlayData.Instance.DebugHiddenChoice && m_choiceList.Count == m_notHiddenChoiceList.Count)
			{
				m_scenarioCtrl.ShowQuestMessage();
			}
			
			if (choiceCtrl != null)
			{
				// Visible counts of 1, 2 and 3 select layouts "01", "02" and "03"; more than three
				// shows an error popup that returns home.
				switch (m_notHiddenChoiceList.Count)
				{
					case 1:
						// シナリオ台詞と回答パーツを流用
						choiceCtrl.ChoiceSelect("01");
						StartCoroutine(choiceCtrl.ChoiceIn(ChoiceControl.CHOICE_TYPE.TYPE_1P));
						choiceCtrl.SetChoiceText(ChoiceControl.CHOICE_TYPE.TYPE_1P, m_notHiddenChoiceList);
						break;
					case 2:
						choiceCtrl.ChoiceSelect("02");
						StartCoroutine(choiceCtrl.ChoiceIn(ChoiceControl.CHOICE_TYPE.TYPE_2P));
						choiceCtrl.SetChoiceText(ChoiceControl.CHOICE_TYPE.TYPE_2P, m_notHiddenChoiceList);
						break;
					case 3:
						choiceCtrl.ChoiceSelect("03");
						StartCoroutine(choiceCtrl.ChoiceIn(ChoiceControl.CHOICE_TYPE.TYPE_3P));
						choiceCtrl.SetChoiceText(ChoiceControl.CHOICE_TYPE.TYPE_3P, m_notHiddenChoiceList);
						break;
				}
				
				if (m_notHiddenChoiceList.Count > 3)
				{
					PopupManager.ShowErrorPopup("シナリオ不備が見つかりました。\nホームに戻ります。",
							() =>
							{
								// ポップアップを破棄する
								PopupManager.ReleasePopup();
								// ローディングシーン呼び出し
								SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
							});
				}
				
				// The question and switch counters only advance when the ChoiceControl was found.
				if (PlayData.Instance.isOrganization == true)
				{
					PlayData.Instance.QuestionCount += 1;
				}
				
				// スイッチ回数インクリメント
				if (isAddSwitchCntFlag)
				{
					PlayData.Instance.SwitchCount += 1;
				}
			}

			return idx;
		}

		/// <summary>
		/// ヘルプコールの表示
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		/// <returns></returns>
		public virtual IEnumerator CommandHelp(ScenarioData.ScenarioDetails scenarioDetail)
		{
			// A help row with Move "Out" closes the help window; any other value sets its name,
			// expression and motion.
			if (scenarioDetail.Move == "Out")
			{
				// 表示を消す
				yield return StartCoroutine(m_scenarioCtrl.EmmyWindow(false));
			}
			else
			{
				Debug.Log("エミーの動作:"+scenarioDetail.Name+"/"+scenarioDetail.Expression+"/"+scenarioDetail.Motion);
				m_scenarioCtrl.SetEmmyMotion(scenarioDetail.Name, scenarioDetail.Expression, scenarioDetail.Motion);
			}
		}

		/// <summary>
		/// ヘルプ文章の表示
		/// </summary>
		/// <param name="scenarioDetail">シナリオ詳細情報</param>
		public virtual IEnumerator CommandHelpSentence(ScenarioData.ScenarioDetails scenarioDetail)
		{
			Debug.Log("エミーの言葉："+scenarioDetail.JapaneseText);
			// The help line stays up for its preview time plus 1.5 seconds, timed by
			// StatusPlayProccess, and is logged afterwards.
			m_textControl.SetText(m_scenarioCtrl.GetEmmyText(), scenarioDetail.JapaneseText);

			// 再生終了待ち
			m_deltaTime = 0f;
			m_voicePlayEndFlg = false;
			m_voicePlayTime = m_textControl.GetPreviewEndTime()+1.5f;
			while (!m_voicePlayEndFlg)
			{
				yield return null;
			}
			AddLog(scenarioDetail);
		}

		/// <summary>
		/// Julius結果判定処理
		/// </summary>
		/// <param name="resultCallback"></param>
		/// <returns></returns>
		public IEnumerator JuliusCheck(Action<bool,string> resultCallback=null)
		{
			string recogText = "";
			// The recording file list is cleared first, and the best second-pass candidate is
			// upper-cased and trimmed; with no candidate the text stays empty.
			JuliusResult juliusResult = JuliusManager.Instance.GetResult();
			// 最終結果取得
			juliusResult.ClearWaveFile();    // 録音のファイルパスリストをクリア
			if (juliusResult.isPass2.Count() > 0)
			{
				
				recogText = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
			}
			Debug.Log("JuliusCheck:ユーザー発話結果="+recogText);

			// Julius終了イベントが呼ばれたタイミングをチェック
			while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd).Equals(DateTime.MinValue))
			{
				// Scoring waits until Julius has recorded its recording-end event time.
				yield return null;
			}
			
			// 正解かどうかを比較
			List<string> answerList = new List<string>();
			// Answers are built in m_choiceList order, hidden cases included, so the index
			// returned by either checker maps straight to m_choiceList.
			foreach (ScenarioData.ScenarioDetails info in m_choiceList)
			{
				answerList.Add(info.JuliusText);
			}
			
			//　母音音素情報を作成
			PhonemeInfo phonemeInfo = null;
			
			// 判定
			int index = 0;

			// With Whisper on, phoneme data is always gathered, the recording is sent with the
			// answer list, and Whisper's text decides the choice; without it, phonemes are
			// gathered only when isPhonemeSend is set, and the Julius result decides the choice.
			if (PlayData.Instance.IsUseWhisper)
			{
				if (phonemeInfo == null)
				{
					phonemeInfo = new PhonemeInfo();
				}
				phonemeInfo.part = GetSpeakPart();
				yield return juliusResult.GetPhoneme(r => phonemeInfo.phoneme = r);
				yield return whisperConnection.WhisperRequest(JuliusManager.Instance.GetResult().GetRecordingFilePath(),answerList);
				index = whisperConnection.CheckAnser(answerList, whisperConnection.WhisperText,recogText);
			}
			else
			{
				if (isPhonemeSend)
				{
					if (phonemeInfo == null)
					{
						phonemeInfo = new PhonemeInfo();
					}
					phonemeInfo.part = GetSpeakPart();
					yield return juliusResult.GetPhoneme(r => phonemeInfo.phoneme = r);
				}
				index = juliusResult.CheckAnser(answerList);
			}

			// Without a speech-stop event time, the result counts as no match, whatever the
			// checker returned.
			if (juliusResult.GetEventTime(JuliusResult.EventTime.SpeechStop).Equals(DateTime.MinValue))
			{
				Debug.Log(string.Format(@"JuliusResult.EventTime.SpeechStop：{0}, DateTime.MinValue{1}",
					juliusResult.GetEventTime(JuliusResult.EventTime.SpeechStop), DateTime.MinValue));
				Debug.Log("Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
				index = -1;
			}

			if (index >= 0)
			{
				// ジュリアスの判定結果設定
				m_juliusChoice = m_choiceList[index];
				Debug.Log("「"+m_juliusChoice.EnglishText+ "」を選択 index = " + index);

				ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
				switch (m_notHiddenChoiceList.Count)
				{
					case 1:
						type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
						break;
					case 2:
						type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
						break;
					case 3:
						type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
						break;
				}
				var choiceControl = m_mainObj.GetComponentInChildren<ChoiceControl>();

				// The other choices are hidden so only the recognised one stays on screen.
				choiceControl.HideOtherChoice(type, m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);
				
				float pronunciation = juliusResult.GetPronunciation(m_juliusChoice.JuliusText);
				float impression = juliusResult.GetImpression();
				float fluency = 0.0F;
				float playTime = 0f;
				bool UseSmpVoice = false;
				
				// get the time of playing the voice file
				string audioFile = GetPlayerVoiceFile(m_juliusChoice.VoiceText);
				// The fluency reference length comes from the sample voice when one exists.
				// Otherwise it is estimated as text length × 0.08 seconds for texts with spaces,
				// or × 0.15 for single words: "Thank you very much" gives 19 × 0.08 = 1.52
				// seconds, "Hello" gives 5 × 0.15 = 0.75.
				if (String.IsNullOrEmpty(audioFile))
				{
					float textTime = GetChoiceList()[index].EnglishText.Contains(" ") ? 0.08f : 0.15f;
					playTime = (GetChoiceList()[index].EnglishText.Length) * textTime;
					Debug.LogFormat($"サンプル音声ファイルの再生時間(文字数 * {textTime})：{playTime}");
					UseSmpVoice = true;
				}
				else
				{
					AudioClip ac = DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), audioFile, m_scenarioType);

					if (ac != null)
					{
						playTime = ac.length;
						UseSmpVoice = true;
						Debug.Log("サンプル音声ファイルの再生時間：" + playTime);
					}
				}
				
				// playTime == 0はキャラクターの再生音声がない場合
				if (UseSmpVoice == false && PlayData.Instance.isVoiceText && !PlayData.IsChromeBook()&& !PlayData.IsAndroidOrganization())
				{
					// When a file name was found but its clip could not be loaded, the reference
					// length is measured from a synthesized WAV instead, on platforms where
					// VoiceText is used; if that request fails, it stays 0.
					VoiceText.CreateVoiceFile(this.m_scenarioData.Player, m_juliusChoice.VoiceText,
						"play");

					var uri = "file://" + VoiceText.GetVoiceFilePath();

					using (var req = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.WAV))
					{
						req.SendWebRequest();

						while (req.isDone == false)
						{
							yield return null;
						}

						if (req.error == null)
						{
							AudioClip ac = DownloadHandlerAudioClip.GetContent(req);
							playTime = ac.length;
						}
					}
				
					Debug.Log("流暢採点用の音声ファイルの再生時間をVoiceTextから取得：" + playTime);
				}

				fluency = juliusResult.GetFluency(playTime);

				// The conversation score is the chosen case's point, stored with the three voice
				// scores in PlayData.
				int score = m_juliusChoice.Point;

				Debug.Log($"JuliusCheck(): 発話：{pronunciation} 印象：{impression} 流暢：{fluency} 会話：{m_juliusChoice.Point} 会話ポイント：{score}");
				// ゲーム進行で使用する数字を登録
				PlayData.Instance.SetQuestResult(pronunciation, impression, fluency,score);

				// 音素情報を保存
				if (phonemeInfo != null)
				{
					phonemeInfo.isCorrect = true;
					
					// A mistake record for the same part found by PlayData.CheckMistakeInfo is
					// replaced by this correct one.
					var tmp = PlayData.Instance.CheckMistakeInfo(m_phonemeDataList, phonemeInfo.part);
					if (tmp != null)
					{
						m_phonemeDataList.Remove(tmp);
					}
					m_phonemeDataList.Add(phonemeInfo);
				}
			}
			else
			{
				Debug.Log("どの選択肢にも該当しない");
				// From the third miss onward the skip button is enabled.
				m_failedCount++;
				if(m_failedCount >= 3)
				{
					m_scenarioCtrl.SkipButtonStateChange(true);
				}

				if(phonemeInfo != null)
				{
					float playTime = 0f;
					string maxLengthPlayerSpeak = "";
					// The shortest VoiceText among the choices is used as the length reference for
					// the failed attempt.
					foreach (ScenarioData.ScenarioDetails info in m_choiceList)
					{
						if (String.IsNullOrEmpty(maxLengthPlayerSpeak) || maxLengthPlayerSpeak.Length > info.VoiceText.Length)
						{
							maxLengthPlayerSpeak = info.VoiceText;
						}
					}
					bool isGetTime = false;
					String audioFile = GetPlayerVoiceFile(maxLengthPlayerSpeak);
					if (!String.IsNullOrEmpty(audioFile))
					{
						AudioClip ac = DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), audioFile, m_scenarioType);

						if (ac != null)
						{
							playTime = ac.length;
							isGetTime = true;
						}
					}

					if (!isGetTime && PlayData.Instance.isVoiceText)
					{
						VoiceText.CreateVoiceFile(this.m_scenarioData.Player, maxLengthPlayerSpeak,
							"play");

						var uri = "file://" + VoiceText.GetVoiceFilePath();

						using (var req = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.WAV))
						{
							req.SendWebRequest();

							while (req.isDone == false)
							{
								yield return null;
							}

							if (req.error == null)
							{
								AudioClip ac = DownloadHandlerAudioClip.GetContent(req);
								playTime = ac.length;
							}
						}
					}
					// A miss with phoneme data is kept only if it passes the length check in
					// CheckPlayTime.
					yield return CheckPlayTime(phonemeInfo, playTime);
				}

				// Clearing the choice and setting Score to -1 makes the callback report failure.
				m_juliusChoice = null;
				PlayData.Instance.Score = -1;
			}
			resultCallback(m_juliusChoice != null, recogText);
		}

		private IEnumerator CheckPlayTime(PhonemeInfo info,float playTime)
		{
			// Waits a second before asking Julius to compare the recorded phoneme length with the
			// reference.
			yield return new WaitForSeconds(1);

			bool result = false;
			yield return JuliusManager.Instance.GetResult().CheckPhonemePlayTime(playTime, () => result = true, () => result = false);
			Debug.Log("再生時間チェック: "+result);
			if (!result)
			{
				Debug.Log("発話音声の再生時間が短すぎるので破棄");
			}
			else
			{
				// A passing attempt removes the oldest stored record before being added.
				if (m_phonemeDataList.Count > 0)
				{
					m_phonemeDataList.RemoveAt(0);
				}
				
				m_phonemeDataList.Add(info);
			}
		}

		/// <summary>
		/// Label句へ移動
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private int ScenarioJump(string value)
		{
			bool isSuccess = false;
			// The Speak part is recounted from the top of the script: every Speak row before the
			// target label adds 1. With two Speak rows before the label, m_juliusIndex becomes 2
			// and the next Switch enables the third dictionary.
			m_juliusIndex = 0;
			
			ScenarioData.ScenarioDetails detail;
			
			int idx = 0;
			while (!isSuccess)
			{
				// Search runs while idx < Count - 1, so the last row is never checked as a label.
				if (idx < m_scenarioData.ScenarioList.Count - 1)
				{
					detail = m_scenarioData.ScenarioList[idx];

					if (ScenarioData.Command.Label.ToString().Equals(detail.Command) && detail.Name.Equals(value))
					{
						isSuccess = true;
					}
					else
					{
						if (detail.Command.Equals(ScenarioData.Command.Speak.ToString()))
						{
							m_juliusIndex++;
						}
						idx++;
					}
				}
				else
				{
					// A missing label shows a popup that returns home, and the returned index is
					// where the search stopped.
					string errorMessage = "";
					if (PlayData.Instance.isDebugBuild)
					{
						errorMessage = "遷移先のLabelが見つかりませんでした。";
					}
					else
					{
						errorMessage = "シナリオ不備が見つかりました。\nホームに戻ります。";
					}
					PopupManager.ShowErrorPopup(errorMessage,
						()=>
						{
							// ポップアップを破棄する
							PopupManager.ReleasePopup();
							// ローディングシーン呼び出し
							SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
						});
					isSuccess = true;
				}
			}
			
			return idx;
		}

		/// <summary>
		/// クエスト終了時のコール
		/// </summary>
		/// <returns></returns>
		public IEnumerator EndScenario()
		{
			// Resources are released before EndConnect, a hook that does nothing here and that
			// subclasses override.
			yield return Release();
			yield return EndConnect();
		}
		
		protected virtual IEnumerator EndConnect()
		{
			yield return null;
		}
		
		/// <summary>
		/// 非正常クエスト終了
		/// </summary>
		/// <returns></returns>
		public IEnumerator EndErrorScenario()
		{
			yield return Release();

			// After an error, debug quests return to the debug scene and normal play returns to
			// Home.
			if (PlayData.Instance.isQuestDebug)
			{
				SceneChanger.LoadScene(SceneChanger.Scene.Debug); 
			}
			else
			{
				SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
			}
		}
		
		/// <summary>
		/// ユーザコントロールイベント応答
		/// </summary>
		public IEnumerator Release()
		{
			// Release order: popups, Live2D models, the VoiceText session and the scenario asset
			// bundle, then Julius, which is awaited.
			PopupManager.ReleasePopup();
			Debug.Log("ポップアップ破棄完了");

			ModelManager.AllUnLoadLive2DModel();
			Debug.Log("Live2Dモデル破棄完了");

			VoiceText.EndVoiceTextFile();
			Debug.Log("VoiceText終了");
			
			DataManager.Instance.UnloadScenarioAssetBundle();
			Debug.Log("シナリオJsonのAssetBundleをUnload");

			//Juliusが解放されるまで待つ
			yield return WaitJuliusClear();
			Debug.Log("Julius解放完了");
		}
		
		/// <summary>
		/// Juliusが開放されるまで待つ
		/// </summary>
		/// <returns></returns>
		private IEnumerator WaitJuliusClear()
		{
			JuliusManager.Instance.Clear();
			
			// Clear is asynchronous; the wait ends when Julius reports Non.
			while(JuliusManager.GetStatus() != JuliusManager.Status.Non)
			{
				yield return null;
			}
		}

		public virtual void CommonInitialize()
		{
			
		}

		/// <summary>
		/// Juliusリスタート処理
		/// </summary>
		protected void ReStartScenario()
		{
			// The same enumerator is resumed, so execution continues after the point where it
			// paused, and the controller is told recognition succeeded and may restart.
			m_scenarioCtrl.isRestartJulius = false;
			SetStatus(ScenarioManager.Status.Play);
			StartCoroutine(m_scenarioCoroutine);
			m_scenarioCtrl.IsJuliusRestart = true;
			m_scenarioCtrl.IsCorrect = true;
		}

		/// <summary>
		/// 選択文言の音声再生
		/// </summary>
		/// <param name="btnIndex">ボタンインデックス</param>
		/// <returns></returns>
		public IEnumerator PlayVoiceChecking(int btnIndex)
		{
			bool result = false;
			
			// Julius is stopped before the sample plays, then the method waits until the
			// AudioSource added in CommandStart stops playing.
			yield return StartCoroutine(StopJulius());

			// btnIndex counts visible choices only, so it indexes m_notHiddenChoiceList.
			string audioFileName = GetPlayerVoiceFile(m_notHiddenChoiceList[btnIndex].VoiceText);
			yield return VoiceManager.PlayVoice(GetScenarioName(), audioFileName, m_scenarioType,
				PlayData.Instance.GetSampleVoiceActor(), m_notHiddenChoiceList[btnIndex].VoiceText, GetComponent<AudioSource>(),(bool res) => {result = res;});
			Debug.Log("PlayVoiceChecking: 再生結果: "+result);

			if (result)
			{
				// 終わるまで待つ
				while (GetComponent<AudioSource>().isPlaying)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Julius開始
		/// </summary>
		public void StartJulius()
		{
			// Starts listening and the controller's meter gauge together.
			JuliusManager.Instance.StartJulius();
			StartCoroutine(m_scenarioCtrl.MetaerGage());

			Debug.Log("-- 音声入力受付開始 --");
		}
		
		/// <summary>
		/// Julius中断
		/// </summary>
		public IEnumerator StopJulius()
		{
			// Only a running or recognising Julius is stopped; input stays disabled until Julius
			// is back in Initialize.
			if(JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
			{
				m_eventSystem.enabled = false;
				Debug.Log("■ Juliusを停止 ■");
				
				// マイク入力音声の取得を終了する
				JuliusManager.Instance.Stop(false);
					
				while(JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
				{
					yield return null;
				}
				Debug.Log("■ julius停止完了 ■: " + m_scenarioCtrl.IsClick);
				m_eventSystem.enabled = true;
			}
			
			
			
			yield return null;
		}

		IEnumerator QuestEndEffect()
		{
			{
				// 終了演出を配置
				GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root",transform.Find("Main"));
				// The end animation is placed on top and awaited before its resources are cleared.
				goodWork.transform.SetAsLastSibling();				
				
				while (goodWork.GetComponent<QuestEndAnimation>().IsPlaying())
				{
					yield return null;
				}
			}
			ResourceAccessor.Clear("root_quest_end_anim_layout_root");
		}

		public GameObject Get_CharImageObjects()
		{
			return m_charImageObjects;
		}

		public bool DummyJuliusCheck(string sentence)
		{
			JuliusManager.Instance.GetResult().ClearWaveFile();	// 録音のファイルパスリストをクリア
			// 選択肢登録処理を削除
			JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);

			// 偽の音声認識は設定したファイルに置き換え
			if (m_notHiddenChoiceList.Where(x => x.EnglishText.Equals(sentence)).ToList().Count > 0)
			{
				m_juliusChoice = m_notHiddenChoiceList.Where(x => x.EnglishText.Equals(sentence)).ToList()[0];
				// 選択したことにする
				Debug.Log("「"+m_juliusChoice.EnglishText+ "」を選択したことにする");
			}
			else
			{
				// 該当するシナリオなし
				Debug.Log("該当するシナリオ内容なし");
				return false;
			}
			
			ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
			switch (m_notHiddenChoiceList.Count)
			{
				case 1:
					type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
					break;
				case 2:
					type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
					break;
				case 3:
					type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
					break;
			}
			m_mainObj.GetComponentInChildren<ChoiceControl>()
				.HideOtherChoice(type, m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);

			// Scores come from the debug sliders instead of a recording.
			float pronunciation = PlayData.Instance.DebugPronunciation;
			float impression = PlayData.Instance.DebugImpression;
			float fluency = PlayData.Instance.DebugFluency;
			int score = m_juliusChoice.Point;
			
			Debug.Log("DummyJuliusCheck: 日本語: " + m_juliusChoice.JapaneseText+"\n英語: " + m_juliusChoice.EnglishText + "\n得点: " + m_juliusChoice.Point + "\n確率: " + m_juliusChoice.Percentage);
			Debug.Log($"DummyJuliusCheck: 発話：{pronunciation} 印象：{impression} 流暢：{fluency} 会話：{m_juliusChoice.Point} 会話ポイント：{score}");
			PlayData.Instance.SetQuestResult(pronunciation, impression, fluency, score);
			
			return m_juliusChoice != null;

		}
		//デバッグ用中間ボタンのスライダーの値参照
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
		
		public void SetChoiceEffect()
		{
			Debug.Log("選択肢処理開始");
			ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
			// The layout type follows the visible choice count, and the other choices are hidden
			// around m_juliusChoice, which must be set.
			switch (m_notHiddenChoiceList.Count)
			{
				case 1:
					type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
					break;
				case 2:
					type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
					break;
				case 3:
					type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
					break;
			}

			ChoiceControl comp = m_mainObj.GetComponentInChildren<ChoiceControl>();
			Debug.Log("ChoiceControlを取得: "+comp);
			if (comp != null)
			{
				comp.HideOtherChoice(type,m_juliusChoice.EnglishText, m_juliusChoice.JapaneseText);
			}
			Debug.Log("選択肢処理終了");
		}

		/// <summary>
		/// 選択肢退場
		/// </summary>
		/// <param name="waitTime">退場からの待機時間</param>
		/// <returns></returns>
		public IEnumerator SetHideChoice(float waitTime)
		{

			ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;

			switch (m_notHiddenChoiceList.Count)
			{
				case 1:
					type = ChoiceControl.CHOICE_TYPE.TYPE_1P;
					break;
				case 2:
					type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
					break;
				case 3:
					type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
					break;
			}

			// The quest message and choices leave after the given delay, and the choice layout is
			// then switched off.
			yield return new WaitForSeconds(waitTime);
			m_scenarioCtrl.ExitQuestMessage();

			// スイッチ時の選択肢終了処理
			Debug.Log("選択肢を退場させる");
			ChoiceControl choiceCtrl=m_mainObj.GetComponentInChildren<ChoiceControl>();
			yield return StartCoroutine(choiceCtrl.ChoiceOut(type));
					
			choiceCtrl.ChoiceSelect("non");
		}

		/// <summary>
		/// Julius マイクモードチェンジのコールバック
		/// </summary>
		private void calllback_MicModeChange(bool isAuto){
			// Before the first Switch there are no saved texts, so a mode change does nothing.
			if(changeTailMarginTexts.Count()<=0)return;
			if(changeTailMarginTexts.Count()>1){
				JuliusManager.Instance.ChangeTailmargin(changeTailMarginTexts,isAuto);
				JuliusManager.Instance.ChangeRejectLong(isAuto);
			}else{
				JuliusManager.Instance.ChangeTailmargin(changeTailMarginTexts[0],isAuto);
				JuliusManager.Instance.ChangeRejectLong(isAuto);
			}
		}

		/// <summary>
		/// ログにシナリオ詳細情報を保存
		/// </summary>
		/// <param name="details">シナリオ詳細情報</param>
		protected void AddLog(ScenarioData.ScenarioDetails details)
		{
			m_talkLogList.Add(details);
		}

		/// <summary>
		/// summaryの呼び出し
		/// </summary>
		/// <returns></returns>
		public IEnumerator OpenLog()
		{
			{
				// ログ画面を配置
				GameObject logObj = ResourceAccessor.GetPrefab("root_quest_conv_log_layout_root", transform.Find("Main"));
				// The log layout is placed on top at the origin, its textures are pasted, and it
				// is filled with every line logged so far.
				logObj.transform.SetAsLastSibling();
			
				// Logの設定
				logObj.transform.localPosition = new Vector3(0f, 0f, 0f);
				logObj.transform.localScale = new Vector3(1f, 1f, 1f);
				ToolSystem.Gfx.LayoutUGUIRuntime logLayoutUGUIRuntime = logObj.GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();
				yield return StartCoroutine(SetTexture(logLayoutUGUIRuntime, m_logTexUVFilePack));

				logObj.GetComponent<LogControl>().SetLogList(m_talkLogList);

				
				// The wait ends when the log object is destroyed, then after half a second its
				// resources are cleared.
				while((logObj != null))
				{
					yield return null;
				}
			}
			yield return new WaitForSeconds(0.5f);
			
			ResourceAccessor.Clear("root_quest_conv_log_layout_root");
		}

		/// <summary>
		/// ポーズ
		/// </summary>
		public IEnumerator Pause()
		{
			// Stop freezes the line timer and the script between rows, then Julius is stopped and
			// a button sound plays.
			SetStatus(ScenarioManager.Status.Stop);
			yield return StopJulius();
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
		}
		
		/// <summary>
		/// ポーズ解除
		/// </summary>
		public void Resume()
		{
			// Restores the status from before the pause and restarts listening if it was Speak;
			// PushResume restores it without starting Julius.
			SetStatus(m_bkStatus);
			if (GetScenarioStatus() == ScenarioManager.Status.Speak)
			{
				StartJulius();
			}
		}

		/// <summary>
		/// ポーズ解除
		/// </summary>
		public void PushResume()
		{
			SetStatus(m_bkStatus);
		}

		/// <summary>
		/// クエスト終了
		/// </summary>
		public void QuitQuest()
		{
			StartCoroutine(Quit());
		}

		/// <summary>
		/// クエスト終了処理
		/// </summary>
		private IEnumerator Quit()
		{
			// Resources are released before leaving, to the debug scene in debug quests or
			// otherwise through Retire.
			yield return Release();
			
			if (PlayData.Instance.isQuestDebug)
			{
				SceneChanger.LoadScene(SceneChanger.Scene.Debug); 
			}
			else
			{
				StartCoroutine(Retire());
			}
		}
		
		/// <summary>
		/// クエストリタイア
		/// </summary>
		private IEnumerator Retire()
		{
			// The retire part is the 1-based Speak part in progress; RetireConnect does nothing
			// here.
			m_retire.retirePart = m_juliusIndex + 1;

			// リタイア判定
			yield return RetireConnect(m_retire);
		}

		protected virtual IEnumerator RetireConnect(RetireRequest request)
		{
			yield return null;
		}

		/// <summary>
		/// スキップ
		/// </summary>
		public IEnumerator Skip()
		{
			Debug.Log("スキップ押下: Skip()");
			// Julius is stopped before skipping, so no late result is scored.
			yield return StartCoroutine(StopJulius());
			ScenarioSkip();
		}

		public void ScenarioSkip()
		{
			Debug.Log("スキップ押下: ScenarioSkip(): "+GetScenarioStatus());
			if (GetScenarioStatus() != ScenarioManager.Status.End)
			{
				// Skip acts only while answering or paused. It records the part number, sets
				// isSkip for the Speak row, resumes the script and closes popups; the double-tap
				// lock is cleared in every case.
				if (GetScenarioStatus() == ScenarioManager.Status.Speak|| GetScenarioStatus() == ScenarioManager.Status.Stop)
				{
					Debug.Log("スキップ");
					PlayData.Instance.SkipPart = m_juliusIndex+1;
					isSkip = true;
					ReStartScenario();
					PopupManager.ReleasePopupM();
				}
			}
			m_scenarioCtrl.IsClick = false;
			Debug.Log("2度押しロック: "+m_scenarioCtrl.IsClick);

		}

		/// <summary>
		/// ポップアップ等ゲーム進行を止めるものに使用するフラグ
		/// </summary>
		/// <returns>true : 処理中　false : 処理なし</returns>
		public bool IsPopupExist()
		{
			// A popup or an open conversation log counts as something that blocks play.
			return PopupManager.IsExistPopUp() || ResourceAccessor.Exist("root_quest_conv_log_layout_root");
		}

		/// <summary>
		/// スコア修正用ボタンを表示
		/// </summary>
		public void DebugScoreEditButton()
		{
			// With debug evaluation on, and not in OPPT role play, a half-transparent button opens
			// the debug score panel, and all three debug scores start at 100.
			if (PlayData.Instance.isDebugEvalEdit && PlayData.Instance.SelectedRolePlayType!=PlayData.RolePlayType.OPPT)
			{
				RectTransform rootTransform = InterfaceButton.Make("ScenarioDebugButton", InterfaceRectTransformType.UpperLeft, new Vector2(50, -500), new Vector2(100, 100), "Score\nEdit");
				rootTransform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
				rootTransform.SetAsLastSibling();
				rootTransform.gameObject.GetComponent<Button>().onClick.AddListener(()=>
				{
					Instantiate((GameObject)Resources.Load("Debug/Prefabs/DebugScore")).SetParent(GameObject.Find("uGuiCanvas"), false);
				});
				rootTransform.gameObject.AddComponent<CanvasGroup>().alpha = 0.5F;

				// スコア初期値
				PlayData.Instance.DebugPronunciation = 100f;
				PlayData.Instance.DebugImpression = 100f;
				PlayData.Instance.DebugFluency = 100f;
			}			
		}

		/// <summary>
		/// デバッグ用の情報表示
		/// <param name="message">表示メッセージ</param>
		/// </summary>
		public void ShowDebugLog(string message)
		{
			// Debug builds only: the notice banner is created once under "uGuiCanvas/Main" and
			// then reused, its text being replaced on each call.
			if (PlayData.Instance.isDebugBuild)
			{
				if (GameObject.Find("uGuiCanvas/Main/DebugWindow") == null)
				{
					Image debugWindow = new GameObject("DebugWindow").AddComponent<Image>();
					debugWindow.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
					debugWindow.color = new Color(0, 0, 128, 0.5f);
					var rect = debugWindow.GetComponent<RectTransform>();
					rect.anchorMin = new Vector2(0, 1);
					rect.anchorMax = new Vector2(1, 1);
					rect.pivot = new Vector2(0.5f, 0.5f);
					rect.sizeDelta = new Vector2(0, 50);
					debugWindow.transform.localPosition = new Vector3(0, 437, 0);
					
					Text debugLog = new GameObject("debugLog").AddComponent<Text>();
					debugLog.transform.SetParent(debugWindow.transform, false);
					debugLog.color = new Color(255, 255, 255,1.0f);
					debugLog.font = Resources.Load<Font>("Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R");
					debugLog.fontSize = 20;
					debugLog.lineSpacing = 0.7f;
					debugLog.text = "- notice -\n" + message;
					var rectLog = debugLog.GetComponent<RectTransform>();
					rectLog.anchorMin = new Vector2(0, 0);
					rectLog.anchorMax = new Vector2(1, 1);
					rectLog.pivot = new Vector2(0.5f, 0.5f);
					rectLog.sizeDelta = new Vector2(0, 0);
				}
				else
				{
					GameObject.Find("uGuiCanvas/Main/DebugWindow").GetComponentInChildren<Text>().text = "- notice -\n" + message;
				}

				Debug.Log(message);
			}
		}

		private void ReleaseDebugLog()
		{
			// ExecuteCommand calls this before every row, so a notice lasts only until the next
			// row starts.
			if (PlayData.Instance.isDebugBuild)
			{
				GameObject debugWindow = GameObject.Find("uGuiCanvas/Main/DebugWindow");
				if (debugWindow != null)
				{
					GameObject.Destroy(debugWindow.gameObject);
					debugWindow = null;
				}
			}
		}

		/// <summary>
		/// シナリオの進行状態
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// The explicit numbers fix each status's integer value.
			/// </summary>
			Ready = 0,
			Play = 1,
			Recording = 2,
			Stop = 3,
			Speak = 4,
			End = 5,
		}
	}
}
