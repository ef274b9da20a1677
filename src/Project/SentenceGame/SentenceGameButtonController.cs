/*
 * Runs a sentence-building minigame in Unity UI. A question shows a sentence, and the player
 * reorders vertically stacked word plates (WordPlaceRect) by dropping one plate on another to swap
 * them, or on an insert slot between plates to move it. The controller holds every scene reference
 * and all shared state: the question queue, the plate, icon and spacer lists, timers and scores.
 * Nested state objects, switched only through ChangeState, drive the flow Wait → Question → Main,
 * then Main to Answer, Pause or Menu, and finally Finish. Question clears the field and rebuilds
 * it with CoResetField, Main ticks the time limit, and Answer grades the plates from top to bottom
 * against the question's answer blocks. A second flow, active when isOrganization is set and the
 * content case is SENTENCESCRAMBLE, gives each question a 30-second limit, adds period and
 * question-mark ending buttons, and adds up answer time; both flows end in EndConnect, which loads
 * a result scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using ToolSystem.Math;
using Project.Common;
using Project.Home;
using Project.Quest;

namespace Project.SentenceGame
{
	/// <summary>
	/// Owns the scene UI and all game state, and the nested state classes reach its private fields
	/// through their context reference. Every branch that tests the isOrganization, Sentence and
	/// SENTENCESCRAMBLE condition switches between the default scored game and the per-question
	/// timed flow.
	/// </summary>
	public class SentenceGameButtonController : PrefabObjectBase
	{
		//* コンポーネント *//
		[SerializeField] private LayoutUGUINumber levelNumber;
		/// <summary>
		/// Shows totalScore; UpdateScore and CoUpdateScore tween it towards the new total instead
		/// of jumping.
		/// </summary>
		[SerializeField] private LayoutUGUINumber scoreNumber;
		/// <summary>
		/// The time gauge is driven by animation frame, from 0 at elapsedTime 0 to 200 at
		/// limitTime.
		/// </summary>
		[SerializeField] private UguiInfoComponent timeGauge;
		[SerializeField] private UguiInfoComponent pauseButton;
		/// <summary>
		/// The toggle that opens and closes the side menu; MenuSentenceGameState flips isMenuOpen
		/// and keeps the toggle's isOn in step with it.
		/// </summary>
		[SerializeField] private UguiInfoComponent menuToggle;
		[SerializeField] private UguiInfoComponent pauseFnt;
		[SerializeField] private UguiInfoComponent timesUpFnt;
		[SerializeField] private UguiInfoComponent sideMenu;
		/// <summary>
		/// The answer button for the default flow; the SENTENCESCRAMBLE flow uses the period and
		/// question buttons on the lower panel instead.
		/// </summary>
		[SerializeField] private UguiInfoComponent answerButton;
		[SerializeField] private LayoutUGUINumber correctNumber;
		/// <summary>
		/// Anchor for the time-limit warning prefab in the default flow, placed at the pause
		/// button's sibling slot in Start.
		/// </summary>
		[SerializeField] private UguiInfoComponent remainTimeDummy;
		[SerializeField] private Text jpWordText;
		[SerializeField] private LayoutUGUIButton m_retireButton;
		[SerializeField] private LayoutUGUIButton m_helpButton;
		[SerializeField] private GameObject wordRect;
		[SerializeField] private GameObject previewArea;
		[SerializeField] private GameObject lockPreviewArea;
		[SerializeField] private GameObject dummyPlateArea;
		[SerializeField] private GameObject insertIconArea;
		[SerializeField] private GameObject wordPlaceRectPrefab;
		[SerializeField] private GameObject wordPlacePrefab;
		[SerializeField] private GameObject insertIconPrefab;
		//* Parts *//
		[SerializeField] private GameObject layoutCurrentQuestionsNumberBase;
		/// <summary>
		/// Shows the 1-based number of the current question, taken as syntaxBuildWork.m_QuestionNum
		/// + 1.
		/// </summary>
		[SerializeField] private LayoutUGUINumber layoutCurrentQuestionsNumber;
		[SerializeField] private GameObject layoutCorrectAnswersNumberBase;
		[SerializeField] private LayoutUGUINumber layoutCorrectAnswersNumber;
		[SerializeField] private LayoutUGUINumber layoutTotalQuestionsNumber;
		[SerializeField] private GameObject layoutTotalTimeNumberBase;
		/// <summary>
		/// Total answer time is kept in hundredths of a second and split across two number widgets:
		/// whole seconds here, and the two-digit hundredths in the decimal widget.
		/// </summary>
		[SerializeField] private LayoutUGUINumber layoutTotalTimeIntegerNumber;
		[SerializeField] private LayoutUGUINumber layoutTotalTimeDecimalNumber;
		[SerializeField] private GameObject layoutLowerPanelBase;
		[SerializeField] private UguiInfoComponent layoutLowerPanelPauseButton;
		[SerializeField] private UguiInfoComponent layoutLowerPanelPeriodButton;
		[SerializeField] private UguiInfoComponent layoutLowerPanelQuestionButton;
		[SerializeField] private UguiInfoComponent layoutLowerPanelTimeGauge;
		[SerializeField] private UguiInfoComponent layoutLowerPanelRemainTimeDummy;
		/// <summary>
		/// The Maru and Batu views are result marks laid over the period and question buttons; the
		/// SENTENCESCRAMBLE grading enables one of them to show whether the chosen sentence ending
		/// was right.
		/// </summary>
		[SerializeField] private UguiInfoComponent layoutLowerPanelPeriodButtonMaru;
		[SerializeField] private UguiInfoComponent layoutLowerPanelPeriodButtonBatu;
		[SerializeField] private UguiInfoComponent layoutLowerPanelQuestionButtonMaru;
		[SerializeField] private UguiInfoComponent layoutLowerPanelQuestionButtonBatu;

		//* プログラム *//
		private MiniGameApiData isMiniGameApiData;
		/// <summary>
		/// The single dim overlay shared by pause and menu. CreateFilter and CreateFilterORG do
		/// nothing while it exists, and RemoveFilter destroys it and sets it back to null.
		/// </summary>
		private GameObject m_blackFilter;

		/// <summary>
		/// One entry per specified block of the current question. After the rebuild, the list order
		/// is not the sibling order, so code that needs position looks plates up by sibling index
		/// or sorts them by world y.
		/// </summary>
		private List<WordPlaceRect> wordPlaceRectList = new List<WordPlaceRect>();
		private List<WordPlaceRect> previewWordRectList = new List<WordPlaceRect>();
		private Coroutine updateScoreCoroutine;
		private Coroutine updateTimeCoroutine;

		/// <summary>
		/// The visible insert icons under insertIconArea, one more than the number of plates (one
		/// leading icon plus one after each plate). It is filled in step with dummyInsertIconList,
		/// so index i in both lists refers to the same slot.
		/// </summary>
		private List<InsertIcon> onInsertIconList = new List<InsertIcon>();
		/// <summary>
		/// The plate currently being dragged, or null when no drag is in progress. Most drag and
		/// drop handlers return early when it is null.
		/// </summary>
		private WordPlaceRect hasWordPlaceRect;
		/// <summary>
		/// Sibling index of the dragged plate when the drag began; the swap in CoWordPlaceRect_Drop
		/// moves the target plate back to this slot.
		/// </summary>
		private int dragStartSiblingIndex;
		/// <summary>
		/// Maps each invisible spacer in wordRect to its visible InsertIcon. Handlers pass the
		/// spacer around, and the dictionary indexer throws if a spacer has no entry.
		/// </summary>
		private Dictionary<GameObject, InsertIcon> dummyToInsertIcon = new Dictionary<GameObject, InsertIcon>();
		/// <summary>
		/// Invisible spacers that sit between the plates inside wordRect. After every rearrangement
		/// they are reset to even sibling indices 0, 2, 4 and so on, which leaves the plates at the
		/// odd indices.
		/// </summary>
		private List<GameObject> dummyInsertIconList = new List<GameObject>();

		/// <summary>
		/// Queue of questions still to play. CoResetField removes the front entry for each round;
		/// in the default flow it is refilled from SentenceDataManager once it runs empty.
		/// </summary>
		private List<QuestionByLevel> questionList;
		/// <summary>
		/// The full correct sentence for the current question, punctuation blocks included; grading
		/// filters out ",", "?" and "." before comparing plate by plate.
		/// </summary>
		private List<QuestionByLevel.AnswerBlock> answerBlockList;
		/// <summary>
		/// The spacer whose icon was entered most recently. WordPlaceRect_EndDrag uses it to
		/// complete a drop on the top or bottom slot.
		/// </summary>
		private GameObject lastEnterDummyInsertIcon;
		/// <summary>
		/// Transparent full-screen button placed as the last sibling. It is switched on to swallow
		/// input during animations and field rebuilds, and the Question state also uses its click
		/// to skip the question delay.
		/// </summary>
		private GameObject m_clearFilter;
		/// <summary>
		/// Time limit in seconds: 30 in the SENTENCESCRAMBLE flow, otherwise taken from
		/// MiniGameStart.
		/// </summary>
		public int limitTime;
		/// <summary>
		/// Seconds counted towards limitTime, clamped so it never goes past it. In the default flow
		/// it carries across questions; the SENTENCESCRAMBLE flow resets it after each answer.
		/// </summary>
		private float elapsedTime;
		/// <summary>
		/// Value of elapsedTime on the previous tick, so the 30-seconds-left warning fires on the
		/// tick that crosses limitTime - 30 rather than on every tick after it.
		/// </summary>
		private float preElapsedTime;
		/// <summary>
		/// Running score, capped at 9999999 by UpdateScore.
		/// </summary>
		public int totalScore;
		/// <summary>
		/// Accumulated answer time in hundredths of a second, capped at 99999.
		/// </summary>
		public float totalTime;
		/// <summary>
		/// Number of plates in the current question; used to pick the advice layout index and as a
		/// score multiplier.
		/// </summary>
		public int plateCount;
		/// <summary>
		/// Seconds spent on the current question; it is reset to 0 after each answer.
		/// </summary>
		public float answerTime;
		public string advice = "";
		/// <summary>
		/// The ending the player picked in the SENTENCESCRAMBLE flow. The click handlers set at
		/// most one of these two flags, and CoResetField clears both for each new question.
		/// </summary>
		public bool isButtonPeriod;
		public bool isButtonQuestion;
		/// <summary>
		/// Set by the debug button; CoStateIn4SyntaxBuild then lays out the correct answer before
		/// grading and clears the flag.
		/// </summary>
		private bool isDebugSeikai;

		/// <summary>
		/// The question currently on the field, which CoResetField sets when it removes it from the
		/// queue.
		/// </summary>
		public QuestionByLevel isSelectQuestion;
		/// <summary>
		/// Counts wrong answers on the current question in the default flow and is reset after a
		/// correct one; in the SENTENCESCRAMBLE flow it is incremented after every graded answer.
		/// </summary>
		public int isErrorCount;

		/// <summary>
		/// Whether the side menu is open; each entry into MenuSentenceGameState and each CloseMenu
		/// call flips it.
		/// </summary>
		private bool isMenuOpen;
		/// <summary>
		/// Re-entry guard shared by the retire, help and menu handlers, so that only one of these
		/// popups or menu transitions runs at a time.
		/// </summary>
		private bool m_isClick;
		/// <summary>
		/// Current state object; it is null only before the first ChangeState, which is when State
		/// reports None.
		/// </summary>
		private SentenceGameStateBase currentState;
		/// <summary>
		/// Duration in seconds of the plate move animations, and the time the drop coroutines wait
		/// before they restore layout and input.
		/// </summary>
		private float moveTime = 0.4f;
		/// <summary>
		/// World positions the plates move to after an insert, ordered from top to bottom.
		/// </summary>
		private List<Vector3> movePosList = new List<Vector3>();
		/// <summary>
		/// Per-session results for the SENTENCESCRAMBLE flow: counters, total time and one
		/// QuestionInfo per answered question.
		/// </summary>
		public SyntaxBuildWork syntaxBuildWork = new SyntaxBuildWork();


		//デバッグ用ボタンセットの作成
		private void SetDebug()
		{
			//時間切れデバッグボタン
			RectTransform timeUpButtonRect = InterfaceButton.Make("timeUp", InterfaceRectTransformType.UpperRight
				, new Vector2(-50f, -150f), new Vector2(100f, 100f), "timeUp");
			// Debug-only buttons: one that pushes the clock close to the limit, and a set that
			// shows and resizes the hit areas of the insert icons.
			timeUpButtonRect.SetParent(transform, false);
			timeUpButtonRect.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			timeUpButtonRect.gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				// Jumps to five seconds before the limit. With limitTime 60 and preElapsedTime 10,
				// the next Main tick sees 10 <= 30 and 55 >= 30, so the 30-seconds-left warning
				// also fires.
				elapsedTime = limitTime - 5;
			});

			//吸い込みサイズデバッグボタン
			Vector2 defaultHitObjSize = insertIconPrefab.GetComponent<RectTransform>().sizeDelta;
			// The lambdas below all capture this one local variable, so the minus and plus buttons
			// change the same height, and the label on this button shows the current value.
			RectTransform HitObjbutton = InterfaceButton.Make("hitObjDisp", InterfaceRectTransformType.UpperLeft
				, new Vector2(150f, -50f), new Vector2(100f, 100f), defaultHitObjSize.y.ToString());
			HitObjbutton.SetParent(transform, false);
			HitObjbutton.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);

			HitObjbutton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				// Switches each insert icon's image between fully clear and half-transparent gray,
				// so the real hit areas can be seen.
				foreach (var x in onInsertIconList)
				{
					var hit = x.GetComponent<Image>();
					Color color = Color.gray;
					color.a = 0.5f;
					if (hit.color == Color.clear)
					{
						hit.color = color;
					}
					else
					{
						hit.color = Color.clear;
					}
				}
			});

			RectTransform minusbutton = InterfaceButton.Make("minus", InterfaceRectTransformType.UpperLeft
				, new Vector2(50f, -50f), new Vector2(100f, 100f), "-");
			minusbutton.SetParent(transform, false);
			minusbutton.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);

			minusbutton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				// Only the height changes; the width keeps the prefab value, and every insert icon
				// that exists is resized. Icons created later by CreateInsertIcon still use the
				// prefab size.
				defaultHitObjSize.y--;
				HitObjbutton.GetComponentInChildren<Text>().text = defaultHitObjSize.y.ToString();
				foreach (var x in onInsertIconList)
				{
					x.GetComponent<RectTransform>().sizeDelta = defaultHitObjSize;
				}
			});

			RectTransform plusbutton = InterfaceButton.Make("plus", InterfaceRectTransformType.UpperLeft
				, new Vector2(250f, -50f), new Vector2(100f, 100f), "+");
			plusbutton.SetParent(transform, false);
			plusbutton.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);

			plusbutton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				defaultHitObjSize.y++;
				HitObjbutton.GetComponentInChildren<Text>().text = defaultHitObjSize.y.ToString();
				foreach (var x in onInsertIconList)
				{
					x.GetComponent<RectTransform>().sizeDelta = defaultHitObjSize;
				}
			});

		}

		/// <summary>
		/// Setup runs in this order: result and statistics reset, button wiring for the current
		/// flow, layout settings, time limit, level and question loading, validation, and then
		/// either an error popup or the Wait state.
		/// </summary>
		private void Start()
		{
			// Clears the previous result before anything else; when isOrganization is set, the
			// quota is then read into the new result.
			PlayData.Instance.GameResultClear();
			if (PlayData.Instance.isOrganization)
			{
				PlayData.Instance.GameResult.Noruma = DataManager.Instance.GetMiniGameQuotaOrg(PlayData.Instance.PlayGameInfo.smallItem.id);
			}
			if (PlayData.Instance.isDebugBuild)
			{
				PlayData.Instance.statistics = new Statistics();
				PlayData.Instance.statisticsList = new List<Statistics>();
			}
			m_clearFilter = null;
			// The toggle is wired and set to on here; MenuSentenceGameState later drives isOn from
			// isMenuOpen.
			menuToggle.GetComponent<LayoutUGUIToggle>().onClick.AddListener(MenuButton_OnClick);
			menuToggle.GetComponentInChildren<Toggle>().isOn = true;
			m_helpButton.onClick.AddListener(HelpButton_OnClick);
			m_retireButton.onClick.AddListener(RetireButton_OnClick);

			// api
			isMiniGameApiData = gameObject.AddComponent<MiniGameApiData>();
			// レイアウトの順番を整える
			sideMenu.transform.SetAsLastSibling();
			// SENTENCESCRAMBLE flow: both ending flags are cleared, the result marks are hidden,
			// and the lower-panel pause, period and question buttons get their handlers. The
			// default pause and answer buttons get none.
			if (PlayData.Instance.isOrganization // 法人であり
				&& PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				&& PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // 法人用構文ビルドであれば
			{
				isButtonPeriod = false;
				isButtonQuestion = false;
				// The Maru and Batu marks stay hidden until CoStateIn4SyntaxBuild shows the one
				// that matches the chosen ending.
				layoutLowerPanelPeriodButtonMaru.View.enabled	= false;
				layoutLowerPanelPeriodButtonBatu.View.enabled	= false;
				layoutLowerPanelQuestionButtonMaru.View.enabled	= false;
				layoutLowerPanelQuestionButtonBatu.View.enabled	= false;
				layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().Reset();
				layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().Reset();
				layoutLowerPanelPauseButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PauseButton_OnClick);
				layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswerPeriod_OnClick);
				layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswerQuestion_OnClick);
				remainTimeDummy.View.enabled = false;
				// Moves the warning anchor into the lower-panel pause button's sibling slot, so
				// ShowTimeLimitIcon's prefab appears there in this flow.
				layoutLowerPanelRemainTimeDummy.transform.SetSiblingIndex(layoutLowerPanelPauseButton.transform.GetSiblingIndex());
				layoutLowerPanelRemainTimeDummy.View.MoveX = -10f;
			}
			else
			{
				pauseButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PauseButton_OnClick);
				answerButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswer_OnClick);
				remainTimeDummy.View.enabled = true;
				remainTimeDummy.transform.SetSiblingIndex(pauseButton.transform.GetSiblingIndex());
				remainTimeDummy.View.MoveX = -10f;
			}

			// wordRectの設定
			var setting = wordRect.GetComponent<VerticalLayoutGroup>();
			// Plates keep their own size, are centered, and have no gap between them. CoResetField
			// works out the wordRect offsets from plate and icon heights alone, so any spacing
			// here would throw that calculation off.
			setting.childForceExpandHeight = false;
			setting.childForceExpandWidth = false;
			setting.childAlignment = TextAnchor.MiddleCenter;
			setting.spacing = 0f;

			bool isSentenceSyntax = false;
			if (PlayData.Instance.isOrganization && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
			{
				// Each question in this flow gets its own 30 seconds; elapsedTime and answerTime
				// are reset after every answer.
				limitTime = 30; // 制限時間は30秒とする
				if (syntaxBuildWork is null)
				{
					syntaxBuildWork = new SyntaxBuildWork();
				}
				syntaxBuildWork.m_LimitTime = limitTime;
				syntaxBuildWork.m_QuestionNum = 0;
				syntaxBuildWork.m_TotalAnserNum = 0;
				syntaxBuildWork.m_TotalQuestionNum = 0;
				syntaxBuildWork.m_TotalAnserTime = 0;
				// The result list is created only when missing, so any entries already in it are
				// kept, while the counters above are set to zero.
				if (syntaxBuildWork.m_QuestionInfoList is null)
				{
					syntaxBuildWork.m_QuestionInfoList = new List<SyntaxBuildWork.QuestionInfo>();
				}

				// 構文ビルドで使用するゲーム画面UI
				layoutCurrentQuestionsNumberBase.GetComponent<UguiInfoComponent>().View.X = -1f;
				// Shows question 1 before any question has been answered.
				layoutCurrentQuestionsNumber.SetNumber(syntaxBuildWork.m_QuestionNum + 1);
				layoutTotalTimeIntegerNumber.SetNumber(0);
				layoutTotalTimeDecimalNumber.SetNumber(0);
				layoutCorrectAnswersNumber.SetNumber(0);
				isSentenceSyntax = true;
			}
			else
			{
				// The default flow uses the limit from the minigame start data as one clock for
				// the whole game.
				limitTime	= PlayData.Instance.MiniGameStart.limitTime;
			}

			// 構文ビルドで使用/未使用で制御するゲーム画面UIの制御
			layoutCurrentQuestionsNumberBase.GetComponent<UguiInfoComponent>().View.enabled		= isSentenceSyntax;	// 構文ビルドの未解答数：レイアウトOnOff
			layoutCorrectAnswersNumberBase.GetComponent<UguiInfoComponent>().View.enabled			= isSentenceSyntax;	// 構文ビルドの正解数  ：レイアウトOnOff
			layoutTotalTimeNumberBase.GetComponent<UguiInfoComponent>().View.enabled				= isSentenceSyntax;	// 構文ビルドの合計時間：レイアウトOnOff
			layoutLowerPanelBase.GetComponent<UguiInfoComponent>().View.enabled						= isSentenceSyntax;	// 構文ビルド用レイアウトルート
			// The pause and time-up texts stay hidden until the Pause and Finish states switch
			// them on.
			pauseFnt.View.enabled = false;
			timesUpFnt.View.enabled = false;

			// 法人の場合
			if (PlayData.Instance.isOrganization)
			{
				//ゲームのレベルをサーバー通信で取得
				PlayData.Instance.PlayGameInfo.smallItem.level = DataManager.Instance.GetMiniGameLevelOrg(PlayData.Instance.PlayGameInfo.smallItem.id);
				Debug.Log("PlayData.Instance.PlayGameInfo.smallItem.id " +PlayData.Instance.PlayGameInfo.smallItem.id);
			}
			


			// When isOrganization is set, the level was just replaced by DataManager's value, so
			// both the level display and the question lookup below use that value.
			levelNumber.SetNumber(PlayData.Instance.PlayGameInfo.smallItem.level);
			// May return null or an empty list; both cases are sent to the error popup below.
			questionList = SentenceDataManager.Instance().GetQuestionInfoByLevel(PlayData.Instance.PlayGameInfo.smallItem.level);

			// 法人の構文ビルドか
			if (PlayData.Instance.isOrganization && questionList != null)
			{
				// 構文ビルドで使用する問題総数をゲーム画面のUIにセットしたい
				syntaxBuildWork.m_TotalQuestionNum = questionList.Count;
				// The total shown here is the number of questions in the level.
				// SyntaxBuildSaveResultInfo later overwrites m_TotalQuestionNum with the number
				// still queued.
				layoutTotalQuestionsNumber.SetNumber(syntaxBuildWork.m_TotalQuestionNum);
			}

			jpWordText.text = "";
			// Loading fails when the list is null or empty, or when any block refers to a
			// select-word list that SentenceDataManager cannot find. A selectWordID of 0 means a
			// fixed word with no list.
			var IsError = false;
			if (questionList == null)
			{
				IsError = true;
			}
			else if (0 == questionList.Count)
			{
				IsError = true;
			}
			else
			{
				// Checks every block of every question; the inner break ends the current
				// question's loop, and the check on IsError below stops the outer loop as well.
				for (int i = 0; i < questionList.Count; ++i)
				{
					for (int j = 0; j < questionList[i].specifiedList.Count; ++j)
					{
						var sl = questionList[i].specifiedList[j];
						if (0 != sl.selectWordID)
						{
							if (null == SentenceDataManager.Instance().GetSelectWordInfoList(sl.selectWordID))
							{
								IsError = true;
								break;
							}
						}
					}

					if (IsError)
					{
						break;
					}
				}
			}
			//コネクト失敗時の処理がないので画面遷移
			if (IsError)
			{
				// On OK, the popup is released and the game returns to Home, to the organization
				// top page when isOrganization is set, otherwise to the played category.
				PopupManager.ShowErrorPopup("データの取得に失敗しました。",
					okAction: () =>
					{
						Release();
						if (PlayData.Instance.isOrganization)
						{
							PlayData.Instance.isPageTopORG = true;
						}
						else
						{
							PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
						}
						SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
					});
			}
			else
			{
				// Works on a new list, so the Shuffle here and the removals in CoResetField do not
				// change the list object the data manager returned.
				questionList = new List<QuestionByLevel>(questionList);
				if (!PlayData.Instance.isQuestRandomDebug)
				{
					// Question order stays as loaded when isQuestRandomDebug is set.
					questionList.Shuffle(); // 問題をシャッフル
				}
				// Must run before ChangeState, because the Wait, Question and Answer states switch
				// the clear filter on and off and attach listeners to it.
				CreateClearFilter();
				ChangeState(SentenceGameStateBase.GameState.Wait);

				// デバッグ用ボタンの作成
				if (PlayData.Instance.isDebugBuild)
				{
					// Default games get the time and hit-area debug buttons; isOrganization games
					// get only the auto-solve button.
					if (!PlayData.Instance.isOrganization)
					{
						SetDebug();
					}
					else
					{
						SetDebug4SyntaxBuild();
					}
				}
			}
			FontUpdate();
		}

		/// <summary>
		/// During a drag, handles the top and bottom insert slots here, because the pointer can be
		/// beyond the list where the icons' own enter and exit events are not reliable. After that
		/// it hands the frame to the current state.
		/// </summary>
		void Update()
		{
			if (hasWordPlaceRect != null)
			{
				// Sibling layout is spacer, plate, spacer, ... spacer, so index 0 is the first
				// spacer, 1 the first plate, childCount-2 the last plate and childCount-1 the last
				// spacer.
				var firstDummyInserIcon = dummyInsertIconList.Find(x => x.transform.GetSiblingIndex() == 0);
				var firstWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == 1);
				var vFirstDummyInsertIconPos = (Vector2)firstDummyInserIcon.transform.position;
				var lastDummyInserIcon = dummyInsertIconList.Find(x => x.transform.GetSiblingIndex() == wordRect.transform.childCount - 1);
				var lastWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == wordRect.transform.childCount - 2);
				var vLastDummyInsertIconPos = (Vector2)lastDummyInserIcon.transform.position;
				var vPointer = Vector2.zero;
				// No touch and no mouse button held means the drag ended without an EndDrag event,
				// so the drag is forced closed and the plates are reset.
				if (Input.touchCount == 0 && Input.GetMouseButton(0) == false)
				{
					hasWordPlaceRect.WordPlace_EndDrag(true); // endDragを呼ばずSiblingIndexを設定すると何故か例外が飛ぶので
					wordPlaceRectList.ForEach(x => x.ResetPlate());
					return;
				}
				else
				{
					// A touch takes priority over the mouse position.
					vPointer = (Input.touchCount == 0 ? (Vector2)Input.mousePosition : Input.GetTouch(0).position);
				}

				// Every icon updates its left or right look from the dragged object's position.
				onInsertIconList.ForEach(x => x.SetLeftOrRightView((Vector2)hasWordPlaceRect.GetDragObjPosition()));
				// The pointer is above the first spacer: the top slot is offered unless the
				// dragged plate is already first (index 1) or the first plate is locked.
				// lastEnterDummyInsertIcon is set so that EndDrag can finish the drop there.
				if (vPointer.y > vFirstDummyInsertIconPos.y && hasWordPlaceRect.transform.GetSiblingIndex() != 1 && !firstWordPlaceRect.IsLock)
				{
					lastEnterDummyInsertIcon = firstDummyInserIcon;
					InsertIcon_Enable(firstDummyInserIcon);
					InsertIcon_Disable(lastDummyInserIcon);
				}
				else if (vPointer.y < vLastDummyInsertIconPos.y && hasWordPlaceRect.transform.GetSiblingIndex() != wordRect.transform.childCount - 2 && !lastWordPlaceRect.IsLock)
				{
					lastEnterDummyInsertIcon = lastDummyInserIcon;
					InsertIcon_Enable(lastDummyInserIcon);
					InsertIcon_Disable(firstDummyInserIcon);
				}
				else
				{
					// マウスタッチによる座標判定が機能しなかったのでRayCast可能か判定しています。
					PointerEventData pointer = new PointerEventData(EventSystem.current);
					// Falls back to a UI raycast at the pointer, to check whether the pointer is
					// over the top or bottom icon itself.
					pointer.position = vPointer;
					List<RaycastResult> results = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointer, results);
					// Same rules as above: the top slot is offered only when the dragged plate is
					// not already first and the first plate is not locked.
					if (results.Exists(x => x.gameObject == dummyToInsertIcon[firstDummyInserIcon].gameObject) && hasWordPlaceRect.transform.GetSiblingIndex() != 1 && !firstWordPlaceRect.IsLock)
					{
						InsertIcon_Enable(firstDummyInserIcon);
						InsertIcon_Disable(lastDummyInserIcon);
					}
					else if (results.Exists(x => x.gameObject == dummyToInsertIcon[lastDummyInserIcon].gameObject) && hasWordPlaceRect.transform.GetSiblingIndex() != wordRect.transform.childCount - 2 && !lastWordPlaceRect.IsLock)
					{
						InsertIcon_Enable(lastDummyInserIcon);
						InsertIcon_Disable(firstDummyInserIcon);
					}
					else
					{
						// The pointer is over neither end slot, so both end icons are hidden;
						// middle icons are handled by their own enter and exit events.
						InsertIcon_Disable(firstDummyInserIcon);
						InsertIcon_Disable(lastDummyInserIcon);
					}
				}
			}

			// 現状態ごとの処理
			if (currentState != null)
			{
				// Runs after the drag handling, so a drag forced closed earlier in this frame has
				// already reset the plates before the state ticks.
				currentState.Update();
			}
		}

		private void FontUpdate()
		{
			Font_Ctr.Instance.SetFontParam(jpWordText, Font_Ctr.FNSC_SENTENCE_SCRAMBLE, Font_Ctr.LOC_SENTENCE_QUES, Font_Ctr.FontType.AUTO);
			Font_Ctr.Instance.SetFontParam(jpWordText, Font_Ctr.FNSC_SENTENCE_SCRAMBLE, Font_Ctr.LOC_SENTENCE_QUES, Font_Ctr.FontType.AUTO);
		}

		/// <summary>
		/// Creates one insert slot as a pair: a visible InsertIcon under insertIconArea that
		/// receives pointer events, and an invisible spacer of the same size inside wordRect that
		/// takes up the slot in the vertical layout. The spacer is the key for every later lookup.
		/// </summary>
		private InsertIcon CreateInsertIcon()
		{
			var insertIcon = Instantiate<GameObject>(insertIconPrefab);
			insertIcon.SetParent(insertIconArea, false);
			var image = insertIcon.GetComponent<Image>();
			image.enabled = true;
			image.raycastTarget = true;
			image.color = Color.clear;
			// レイアウト非表示
			var layout = insertIcon.GetComponentInChildren<LayoutUGUIRuntime>();
			// The icon starts with its layout children hidden and IsUpdate false;
			// CoInsertIcon_Drop ignores drops while IsUpdate is false.
			layout.SetActiveChildren(false);
			layout.IsUpdate = false;

			// The spacer is appended to wordRect, so creating the icons in the same order as the
			// plates gives the spacer, plate, spacer order.
			GameObject insertIconDummy = new GameObject("insertIconDummy");
			var rectTransform = insertIconDummy.AddComponent<RectTransform>();
			rectTransform.sizeDelta = ((insertIcon.transform as RectTransform).sizeDelta);
			rectTransform.SetParent(wordRect.transform, false);
			// Registered in both the dictionary and the list before the event lambdas are built,
			// so the lambdas can refer to the spacer.
			dummyToInsertIcon[insertIconDummy] = insertIcon.GetComponent<InsertIcon>();
			dummyInsertIconList.Add(insertIconDummy);

			// Enter, exit and drop events on the icon are forwarded with the spacer, so the
			// handlers can read the slot's sibling index in wordRect.
			EventTrigger eventTrigger = insertIcon.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry()
			{
				eventID = EventTriggerType.PointerEnter
			};
			entry.callback.AddListener((BaseEventData x) =>
			{
				// Rectに入るとアイコンを表示する
				InsertIcon_PointerEnter(insertIconDummy);
			});
			eventTrigger.triggers.Add(entry);
			entry = new EventTrigger.Entry()
			{
				eventID = EventTriggerType.PointerExit
			};
			entry.callback.AddListener((BaseEventData x) =>
			{
				// Rectを抜けるとアイコンを消す
				InsertIcon_PointerExit(insertIconDummy);
			});
			eventTrigger.triggers.Add(entry);
			entry = new EventTrigger.Entry()
			{
				eventID = EventTriggerType.Drop
			};
			// A drop on the icon moves the dragged plate into this slot; the coroutine itself
			// checks that a drag is in progress and that the icon is showing.
			entry.callback.AddListener((BaseEventData eventBase) =>
			{
				// Rectをオーバーしてドロップすると予めDropしちゃう
				StartCoroutine(CoInsertIcon_Drop(eventBase, insertIconDummy));
			});
			eventTrigger.triggers.Add(entry);

			// Returns the InsertIcon component from the dictionary, the same object the caller
			// adds to onInsertIconList.
			return dummyToInsertIcon[insertIconDummy];
		}

		/// <summary>
		/// フィールドを初期化
		/// </summary>
		private void ResetField()
		{
			// Starts the rebuild without waiting for it; the caller goes on while the coroutine
			// lays out and animates the plates over several frames.
			StartCoroutine(CoResetField());
		}

		/// <summary>
		/// Destroys every plate, icon, spacer and leftover child of lockPreviewArea and
		/// dummyPlateArea, and empties the lists, so the next CoResetField starts from an empty
		/// field. The clear and dim overlays are not touched.
		/// </summary>
		public void ClearObject()
		{
			foreach (var x in onInsertIconList)
			{
				Destroy(x.gameObject);
			}

			foreach (var x in wordPlaceRectList)
			{
				Destroy(x.gameObject);
			}

			foreach (var x in dummyInsertIconList)
			{
				Destroy(x.gameObject);
			}

			// The lists are cleared after the loops, because Destroy only takes effect at the end
			// of the frame and the loops still read the lists.
			dummyToInsertIcon.Clear();
			dummyInsertIconList.Clear();
			wordPlaceRectList.Clear();
			onInsertIconList.Clear();
			// The padding rows that CoResetField moved into dummyPlateArea are removed here as
			// well.
			foreach (Transform x in lockPreviewArea.transform)
			{
				Destroy(x.gameObject);
			}

			foreach (Transform x in dummyPlateArea.transform)
			{
				Destroy(x.gameObject);
			}
		}

		/// <summary>
		/// Builds one question's field: it takes the next question, creates the plates and insert
		/// slots, shuffles the movable plates, pads wordRect above and below, waits frames for the
		/// layout to settle, puts siblings back in interleaved order, and plays the entry
		/// animation. Input is blocked from start to end by the clear filter.
		/// </summary>
		private IEnumerator CoResetField()
		{
			if (PlayData.Instance.isOrganization // 法人であり
				&& PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				&& PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // 法人用構文ビルドであれば
			{
				isButtonPeriod = false;
				isButtonQuestion = false;
				layoutLowerPanelPeriodButtonMaru.View.enabled = false;
				layoutLowerPanelPeriodButtonBatu.View.enabled = false;
				layoutLowerPanelQuestionButtonMaru.View.enabled = false;
				layoutLowerPanelQuestionButtonBatu.View.enabled = false;
				layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().Reset();
				layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().Reset();
				// Both ending buttons are made selectable again for the new question.
				layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
				layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
				// This flow never refills the queue, so an empty queue ends the game.
				if (questionList is null || questionList.Count == 0)
				{
					// 問題数がゼロであれば抜ける
					ChangeState(SentenceGameStateBase.GameState.Finish);
					yield break;
				}
				// 次の問題番号をViewに通知
				layoutCurrentQuestionsNumber.SetNumber(syntaxBuildWork.m_QuestionNum + 1);
			}
			m_clearFilter.SetActive(true);
			// Removes the front question, the same one GetQuestion returned to the Question state
			// a moment earlier.
			var currentQuestion = questionList[0];
			questionList.RemoveAt(0);
			isSelectQuestion = currentQuestion;

			((RectTransform)wordRect.transform).offsetMax = Vector2.zero;
			((RectTransform)wordRect.transform).offsetMin = Vector2.zero;
			((RectTransform)lockPreviewArea.transform).offsetMax = Vector2.zero;
			((RectTransform)lockPreviewArea.transform).offsetMin = Vector2.zero;
			((RectTransform)insertIconArea.transform).offsetMax = Vector2.zero;
			((RectTransform)insertIconArea.transform).offsetMin = Vector2.zero;

			// In the default flow, the queue is refilled with every question of the level once it
			// runs empty, so play continues until the clock runs out.
			if (!(PlayData.Instance.isOrganization // 法人であり
				&& PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				&& PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)) // 法人用構文ビルドでなければ
			{
				if (questionList.Count == 0)
				{
					questionList = new List<QuestionByLevel>(SentenceDataManager.Instance().GetQuestionInfoByLevel(PlayData.Instance.PlayGameInfo.smallItem.level));
				}
			}

			// データ取得失敗時の処理
			for (int i = 0; i < currentQuestion.specifiedList.Count; ++i)
			{
				// A missing select-word list stops the build before any plate is created.
				var sl = currentQuestion.specifiedList[i];
				if (0 != sl.selectWordID)
				{
					if (null == SentenceDataManager.Instance().GetSelectWordInfoList(sl.selectWordID))
					{
						yield break;
					}
				}
			}

			// The prompt text, the answer blocks, the plate count and the advice all come from the
			// question just removed from the queue.
			jpWordText.text = currentQuestion.question;
			answerBlockList = currentQuestion.answerList;
			plateCount = currentQuestion.specifiedList.Count;
			advice = currentQuestion.comment;
			// The answer blocks without ",", "?" and "." are indexed by i in the block loop below,
			// so the locked-block branch relies on specifiedList entries matching these answer
			// blocks one to one.
			var correctAnswerList = answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");
			// The leading insert slot; each plate then adds one after itself, so N plates get N+1
			// slots.
			onInsertIconList.Add(CreateInsertIcon());
			// パターンブロック作成
			for (int i = 0; i < currentQuestion.specifiedList.Count; i++)
			{
				var sl = currentQuestion.specifiedList[i];
				// Each block gets its own scrollable rect, which holds one plate per choice; the
				// select object of that rect is the word that counts in grading.
				var pageScrollRect = Instantiate<GameObject>(wordPlaceRectPrefab).GetComponent<PageScrollRect>();
				pageScrollRect.transform.SetParent(wordRect.transform, false);
				pageScrollRect.SetClearFilter(m_clearFilter);
				pageScrollRect.controller = this;
				var wordPlaceRect = pageScrollRect.GetComponent<WordPlaceRect>();
				// The drag and drop callbacks all run on this controller, which is what keeps
				// hasWordPlaceRect shared between plates.
				wordPlaceRect.PointerDrag = WordPlaceRect_Drag;
				wordPlaceRect.EndDrag = WordPlaceRect_EndDrag;
				wordPlaceRect.PointerEnter = WordPlaceRect_PointerEnter;
				wordPlaceRect.PointerExit = WordPlaceRect_PointerExit;
				wordPlaceRect.BeginDrag = WordPlaceRect_BeginDrag;
				wordPlaceRect.Drop = WordPlaceRect_Drop;
				wordPlaceRect.controller = this;

				//* プレビュー用wordRect作成 *//
				wordPlaceRect.SetCloneParentObj(this.gameObject);

				//* フォントサイズの取得 *//
				wordPlacePrefab.GetComponentInChildren<WordPlace>().FontUpdate();
				// Text area size is read from the prefab after a font update, so every rect pages
				// with the same plate width.
				pageScrollRect.SetDefaultTextAreaSize(wordPlacePrefab.GetComponentInChildren<WordPlace>().GetTextAreaSize());

				//* ロックブロックの生成 *//
				if (sl.isLock) // ロックならブロック移動できないようにする
				{
					// Locked blocks are pinned; later code treats IsLock plates as immovable in
					// shuffles, insert checks and drops.
					wordPlaceRect.SiblingLock();
				}
				wordPlaceRectList.Add(wordPlaceRect);

				//* 他者ブロックの生成 *//
				if (sl.selectWordID == 0) // 製作者が作ったブロック
				{
					// A fixed word gets a single plate with selectWordID and correctID set to 0,
					// so grading compares its word text, case-insensitively.
					var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
					puzzlePlate.SetParent(pageScrollRect.content.gameObject, false);
					QuestionByLevel.AnswerBlock answer = new QuestionByLevel.AnswerBlock();
					answer.word = sl.word;
					answer.selectWordID = 0;
					answer.correctID = 0;
					var wordPlace = puzzlePlate.GetComponentInChildren<WordPlace>();
					wordPlace.answerBlock = answer;
					wordPlace.SetWordText(sl.word);
				}
				else // ロックブロック関連
				{
					var selectWordInfoList = SentenceDataManager.Instance().GetSelectWordInfoList(sl.selectWordID);

					// ロックブロックはタマゴブロック１個だけ生成
					if (sl.isLock)
					{
						// A locked choice block shows only its correct word. correctID is 1-based:
						// a correctID of 3 picks selectWordInfoList[2].
						var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
						puzzlePlate.SetParent(pageScrollRect.content.gameObject, false);
						QuestionByLevel.AnswerBlock answer = new QuestionByLevel.AnswerBlock();
						answer.word = selectWordInfoList[correctAnswerList[i].correctID - 1].word;
						answer.selectWordID = sl.selectWordID;
						answer.correctID = correctAnswerList[i].correctID;
						puzzlePlate.GetComponentInChildren<WordPlace>().answerBlock = answer;
					}
					else // タマゴブロック
					{
						// アンサーブロック
						for (int num = 0; num < selectWordInfoList.Count; ++num)
						{
							// An open choice block gets one plate per choice, in list order, with
							// correctID num + 1.
							var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
							puzzlePlate.SetParent(pageScrollRect.content.gameObject, false);
							QuestionByLevel.AnswerBlock answer = new QuestionByLevel.AnswerBlock();
							answer.word = selectWordInfoList[num].word;
							answer.selectWordID = sl.selectWordID;
							answer.correctID = num + 1;
							puzzlePlate.GetComponentInChildren<WordPlace>().answerBlock = answer;
						}

						// ダミーブロック
						int dummyNum = 0;
						// Adds repeated choices until the count is at least 5 and a multiple of
						// the number of choices. With 2 choices the count goes 2 → 6, adding
						// choices 1, 2, 1, 2; with 3 it goes 3 → 6; with 7 nothing is added.
						while (pageScrollRect.content.childCount < 5 || pageScrollRect.content.childCount % selectWordInfoList.Count != 0)
						{
							var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
							QuestionByLevel.AnswerBlock answer = new QuestionByLevel.AnswerBlock();
							var index = dummyNum % selectWordInfoList.Count;
							answer.word = selectWordInfoList[index].word;
							answer.selectWordID = sl.selectWordID;
							answer.correctID = index + 1;
							puzzlePlate.GetComponentInChildren<WordPlace>().answerBlock = answer;
							puzzlePlate.SetParent(pageScrollRect.content.gameObject, false);
							++dummyNum;
						}

						// ダミーのSiblingIndexが何故か０と１が逆順になっているのでSiblingIndexを入れ替えておく
						if (pageScrollRect.content.childCount != 0)
						{
							// Each call moves the current last child to the front, so two calls
							// move the last two children to the front and keep their order: [a, b,
							// …, y, z] becomes [y, z, a, b, …].
							pageScrollRect.content.GetChild(pageScrollRect.content.childCount - 1).SetAsFirstSibling();
							pageScrollRect.content.GetChild(pageScrollRect.content.childCount - 1).SetAsFirstSibling();
						}
					}
				}
				// The slot after this plate, so spacers and plates alternate in wordRect.
				onInsertIconList.Add(CreateInsertIcon());
			}

			wordPlaceRectList.ForEach(x => x.IsVisible = false); // 一度すべて非表示状態にする（表示限界値を超えないように）

			// 左余白を消すSortをかける
			var normalWordPlaceRects = wordPlaceRectList.FindAll(x => x.IsLock == false); // ロック以外を保存
			// Locked plates are taken out with their original list indices and put back at those
			// indices after the shuffle, so only unlocked plates change position.
			var lockWordPlaceRects = new List<WordPlaceRect>();
			var lockWordPlaceRectsIndexs = new List<int>();
			for (int i = 0; i < wordPlaceRectList.Count; i++)
			{
				if (wordPlaceRectList[i].IsLock) // ロック
				{
					lockWordPlaceRectsIndexs.Add(i);
					lockWordPlaceRects.Add(wordPlaceRectList[i]);
				}
			}
			// Removal and shuffle leave only the movable plates, still in creation order in
			// normalWordPlaceRects, for the comparison below.
			wordPlaceRectList.RemoveAll(x => x.IsLock); // ロック以外削除
			wordPlaceRectList.Shuffle(); // ロック以外をシャッフル
			// isSame stays true only when the shuffle left every movable plate where it was
			// created.
			var isSame = true;
			// シャッフルした結果、前の順番と同じ場合シャッフルし直す
			for (int i = 0; i < wordPlaceRectList.Count; i++)
			{
				if (wordPlaceRectList[i].gameObject != normalWordPlaceRects[i].gameObject)
				{
					isSame = false;
				}
			}
			// 完全にシャッフルしたとは言えないが、同じ並びにはならんはず
			if (isSame)
			{
				// The int overload's upper bound is exclusive, so num is between 1 and Count-1 and
				// the swap with index 0 always changes the order when there are at least two
				// movable plates. With one movable plate, num is 1, the check fails and nothing
				// changes.
				var num = UnityEngine.Random.Range(1, wordPlaceRectList.Count);
				if (wordPlaceRectList.Count > num)
				{
					var temp = wordPlaceRectList[0];
					wordPlaceRectList[0] = wordPlaceRectList[num];
					wordPlaceRectList[num] = temp;
				}
			}
			for (int i = 0; i < lockWordPlaceRects.Count; i++)
			{
				// Reinserting in ascending original index puts each locked plate back at its slot.
				// For example, locks at indices 0 and 3 in a list of five go to 0 first, then to
				// 3.
				wordPlaceRectList.Insert(lockWordPlaceRectsIndexs[i], lockWordPlaceRects[i]);
			}

			// ダミーのWordRect生成
			List<GameObject> dummyObj = new List<GameObject>();
			// Padding rows fill the column up to about ten plates, rounded down to an even number
			// and split evenly above and below. With 5 words, 10 - 5 = 5 becomes 4, so there are 2
			// rows on each side. With 11 or more words the count is negative and both loops run
			// zero times.
			int dummyWordRectCount = 10 - correctAnswerList.Count;
			if (dummyWordRectCount % 2 != 0)
			{
				--dummyWordRectCount;
			}

			// Each padding row (one plate plus one spacer) adds its full height to the offset on
			// its side, so wordRect later shrinks by exactly the padding above and below.
			Vector2 offsetMax = Vector2.zero;
			Vector2 offsetMin = Vector2.zero;
			var wordPlaceRectSize = (wordPlaceRectPrefab.transform as RectTransform).sizeDelta;
			var insertIconSize = (insertIconPrefab.transform as RectTransform).sizeDelta;
			// Each row is moved to the first sibling, so it sits above everything built so far.
			for (int i = 0; i < dummyWordRectCount / 2; i++)
			{
				offsetMax.y -= wordPlaceRectSize.y;
				offsetMax.y -= insertIconSize.y;
				var wordPlaceRect = Instantiate<GameObject>(wordPlaceRectPrefab).GetComponent<WordPlaceRect>();
				wordPlaceRect.isDummy = true;
				wordPlaceRect.gameObject.SetParent(wordRect, false);
				wordPlaceRect.transform.SetAsFirstSibling();
				dummyObj.Add(wordPlaceRect.gameObject);
				GameObject insertIconDummy = new GameObject("insertIconDummy");
				var rectTransform = insertIconDummy.AddComponent<RectTransform>();
				rectTransform.sizeDelta = ((insertIconPrefab.transform as RectTransform).sizeDelta);
				rectTransform.SetParent(wordRect.transform, false);
				rectTransform.SetAsFirstSibling();
				dummyObj.Add(rectTransform.gameObject);
			}
			// These rows are moved to the last sibling, so they sit below the real plates.
			for (int i = 0; i < dummyWordRectCount / 2; i++)
			{
				offsetMin.y += wordPlaceRectSize.y;
				offsetMin.y += insertIconSize.y;
				var wordPlaceRect = Instantiate<GameObject>(wordPlaceRectPrefab).GetComponent<WordPlaceRect>();
				wordPlaceRect.isDummy = true;
				wordPlaceRect.gameObject.SetParent(wordRect, false);
				wordPlaceRect.transform.SetAsLastSibling();
				dummyObj.Add(wordPlaceRect.gameObject);
				GameObject insertIconDummy = new GameObject("insertIconDummy");
				var rectTransform = insertIconDummy.AddComponent<RectTransform>();
				rectTransform.sizeDelta = ((insertIconPrefab.transform as RectTransform).sizeDelta);
				rectTransform.SetParent(wordRect.transform, false);
				rectTransform.SetAsLastSibling();
				dummyObj.Add(rectTransform.gameObject);
			}

			// ロックブロックのアイコンとプレートをロック表示にする
			for (int i = 0; i < wordPlaceRectList.Count; i++)
			{
				// After the shuffle and reinsertion, the locked plates get the lock icon and plate
				// look.
				if (wordPlaceRectList[i].IsLock)
				{
					wordPlaceRectList[i].SetIcon(WordPlace.Icon.Lock);
					wordPlaceRectList[i].SetPlate(WordPlace.Plate.Lock);
				}
			}

			// WordRectが親になると領域は設定した通り座標が移動するが中身はそうではない。
			// 設定後の座標に戻すまで1Frame待つ。
			yield return null;
			((RectTransform)wordRect.transform).offsetMax = offsetMax;
			((RectTransform)wordRect.transform).offsetMin = offsetMin;
			((RectTransform)lockPreviewArea.transform).offsetMax = offsetMax;
			((RectTransform)lockPreviewArea.transform).offsetMin = offsetMin;
			((RectTransform)insertIconArea.transform).offsetMax = offsetMax;
			((RectTransform)insertIconArea.transform).offsetMin = offsetMin;
			// The padding objects move to dummyPlateArea with worldPositionStays false, so they
			// keep their local values there, and wordRect is left with only real plates and
			// spacers inside its smaller area.
			dummyObj.ForEach(x => x.SetParent(dummyPlateArea, false));
			// Sibilingの設定が正常に動かないので整える。
			yield return null;
			// Reversing and then moving each plate to the front puts plates in the original list
			// order. For [A, B, C] the reversed order is [C, B, A], and moving C, then B, then A
			// to the front gives A, B, C. The list itself stays reversed, so list order and
			// sibling order differ after this.
			wordPlaceRectList.Reverse(); // なんか降順になっているのでSiblingIndexの設定前に逆転
			// WordPlaceRectのSiblingIndexを降順に再設定
			for (int i = 0; i < wordPlaceRectList.Count; i++)
			{
				wordPlaceRectList[i].transform.SetAsFirstSibling();
			}
			// InserIconのSiblingIndex
			int insertIconNum = 0;
			// Putting spacer k at index 2k interleaves them: s0 A s1 B s2 C s3.
			foreach (var insertIcon in dummyInsertIconList)
			{
				insertIcon.transform.SetSiblingIndex(insertIconNum);
				insertIconNum += 2;
			}

			// Plates were hidden during the layout passes and are shown only once siblings are
			// final.
			wordPlaceRectList.ForEach(x => x.IsVisible = true); // 表示限界値の問題が解決したので表示

			// プレートのアニメーション予告
			foreach (var x in wordPlaceRectList.OrderBy(x => x.transform.GetSiblingIndex()))
			{
				// Each unlocked plate starts its four enter animations, and the one-frame yield
				// per plate staggers the rows from top to bottom.
				if (!x.IsLock)
				{
					for (int num = 0; num < 4; num++)
					{
						StartCoroutine(x.PlayIndexPlateEnterAnim(num));
					}
				}
				// This yield also runs for locked plates, so the stagger follows the sibling order
				// of the whole column.
				yield return null;
			}

			for (int i = 0; i < dummyInsertIconList.Count; i++)
			{
				// 遅延して初期化するのでDropIcon同士の距離がおかしくなるのを防ぐ
				onInsertIconList[i].transform.position = dummyInsertIconList[i].transform.position;
			}
			// Input is unblocked only after the entry animations have started and the icons have
			// been placed at their spacers.
			m_clearFilter.SetActive(false);
		}

		/// <summary>
		/// Builds a display copy of a plate rect under parent for the swap animation. It copies at
		/// most the first four children of the source content, with their icon and answer block.
		/// </summary>
		private WordPlaceRect CloneWordPlaceRect(WordPlaceRect obj, GameObject parent)
		{
			var pageScrollRect = Instantiate<GameObject>(wordPlaceRectPrefab).GetComponent<WordPlaceRect>();
			var content = obj.GetComponent<PageScrollRect>().content;
			pageScrollRect.gameObject.SetParent(parent, false);
			var pageScrollRectEntity = pageScrollRect.GetComponent<PageScrollRect>();
			int place = 0;
			foreach (Transform x in content)
			{
				var icon = x.GetComponentInChildren<WordPlace>().CurrentIcon;
				var answer = x.GetComponentInChildren<WordPlace>().answerBlock;
				var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
				var wordPlace = puzzlePlate.GetComponentInChildren<WordPlace>();
				wordPlace.SetIcon(icon);
				wordPlace.answerBlock = answer;
				wordPlace.transform.parent.gameObject.SetParent(pageScrollRectEntity.content.gameObject, false);

				place++;
				// Stops after four copies, whatever the number of choices.
				if (place == 4)
				{
					break;
				}
			}
			return pageScrollRect;
		}

		/// <summary>
		/// Builds a single-plate copy of the selected word with the same answer block and icon.
		/// Callers set its position afterwards.
		/// </summary>
		private WordPlace CloneWordPlace(WordPlace wordPlace, GameObject parent)
		{
			var puzzlePlate = Instantiate<GameObject>(wordPlacePrefab);
			puzzlePlate.transform.position = wordPlace.transform.parent.position;
			puzzlePlate.SetParent(parent, false);
			var clonePlace = puzzlePlate.GetComponentInChildren<WordPlace>();
			clonePlace.answerBlock = wordPlace.answerBlock;
			clonePlace.SetIcon(wordPlace.CurrentIcon);
			return clonePlace;
		}

		private void Release()
		{
			PopupManager.ReleasePopup();
			Debug.Log("ポップアップ破棄完了");
		}

		/// <summary>
		/// Sends the end-of-game result and loads the result scene only if the request succeeded.
		/// The score sent in the default flow is scaled by levelMagnification: a score of 1200 with
		/// a magnification of 1.5 gives 1800.
		/// </summary>
		private IEnumerator EndConnect(int score, int timeUp = 0)
		{
			int totalScore = (int)(score * PlayData.Instance.MiniGameStart.levelMagnification);

			// 法人
			if (PlayData.Instance.isOrganization)
			{
				// The isOrganization path waits for MiniGameEndORG and then stores the time,
				// correct-answer and question counts for ResultORG.
				yield return isMiniGameApiData.MiniGameEndORG();
				if (isMiniGameApiData.isSuccess)
				{
					Release();
					PlayData.Instance.MiniGameEnd.score         = score;
					// Rebuilds total time in hundredths from the two displays: 12 seconds and 34
					// hundredths give 1234.
					PlayData.Instance.MiniGameEnd.totalScore    = layoutTotalTimeIntegerNumber.Number * 100 + layoutTotalTimeDecimalNumber.Number;
					PlayData.Instance.MiniGameEnd.correctNum    = layoutCorrectAnswersNumber.Number;
					PlayData.Instance.MiniGameEnd.questionsNum  = layoutTotalQuestionsNumber.Number;
					SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
				}
			}
			else
			{
				// The default path sends the item id, the scaled score and the time-up flag.
				yield return isMiniGameApiData.MiniGameEnd(PlayData.Instance.PlayGameInfo.smallItem.id, totalScore, timeUp);
				if (isMiniGameApiData.isSuccess)
				{
					Release();
					PlayData.Instance.MiniGameEnd.score = score;
					PlayData.Instance.MiniGameEnd.totalScore = totalScore;
					SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
				}
			}
		}

		/// <summary>
		/// Creates the clear filter only once: a fully transparent, screen-sized Image plus Button,
		/// made the last child of this transform so it covers the game UI, and left inactive until
		/// a caller turns it on.
		/// </summary>
		private void CreateClearFilter()
		{
			if (m_clearFilter == null)
			{
				//空のゲームオブジェクトを作る
				m_clearFilter = new GameObject();
				//親を設定
				m_clearFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
				//名前設定
				m_clearFilter.name = "clearFilter";
				//UIのImageコンポーネントを追加（透明な背景を表示するため）
				m_clearFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
				//背景が画面に収まるように設定
				var rectTransform = m_clearFilter.GetComponent<RectTransform>();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
				// ボタン追加
				m_clearFilter.AddComponent<Button>();
				// Reparenting with worldPositionStays false keeps the stretch anchors and zero
				// offsets set above relative to the new parent.
				m_clearFilter.transform.SetParent(transform, false);
				m_clearFilter.transform.SetAsLastSibling();
				m_clearFilter.SetActive(false);
			}
		}

		/// <summary>
		/// Creates the dim overlay once. It covers the screen at 25% black, runs action on click,
		/// and is placed at the given transform's sibling index, which pushes that transform one
		/// place up so it is drawn above the overlay and stays clickable.
		/// </summary>
		private void CreateFilter(UnityEngine.Events.UnityAction action, Transform SetSiblingTransform)
		{
			if (m_blackFilter == null)
			{
				//空のゲームオブジェクトを作る
				m_blackFilter = new GameObject();
				//親を設定
				m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
				//名前設定
				m_blackFilter.name = "blackFilter";
				//UIのImageコンポーネントを追加（黒背景を表示するため）
				m_blackFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.25f);
				//黒背景が画面に収まるように設定
				var rectTransform = m_blackFilter.GetComponent<RectTransform>();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
				// ボタン追加
				Button button = m_blackFilter.AddComponent<Button>();
				// The action is attached only when the overlay is created; if one already exists,
				// this call changes nothing.
				button.onClick.AddListener(action);
				m_blackFilter.transform.SetParent(transform, false);
				m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex());
			}
		}

		/// <summary>
		/// Same overlay as CreateFilter, but placed inside the lower panel, so the lower-panel
		/// pause button drawn after it stays usable.
		/// </summary>
		private void CreateFilterORG(UnityEngine.Events.UnityAction action, Transform SetSiblingTransform)
		{
			if (m_blackFilter == null)
			{
				//空のゲームオブジェクトを作る
				m_blackFilter = new GameObject();
				//親を設定
				m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
				//名前設定
				m_blackFilter.name = "blackFilter";
				//UIのImageコンポーネントを追加（黒背景を表示するため）
				m_blackFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.25f);
				//黒背景が画面に収まるように設定
				var rectTransform = m_blackFilter.GetComponent<RectTransform>();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
				// ボタン追加
				Button button = m_blackFilter.AddComponent<Button>();
				button.onClick.AddListener(action);
				// Keeps the world position while reparenting into the lower panel.
				m_blackFilter.transform.SetParent(layoutLowerPanelBase.transform, true);
				m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex());
			}
		}

		/// <summary>
		/// Destroys the overlay and clears the field, so the next CreateFilter or CreateFilterORG
		/// call builds a new one.
		/// </summary>
		private void RemoveFilter()
		{
			if (m_blackFilter != null)
			{
				Destroy(m_blackFilter.gameObject);
				m_blackFilter = null;
			}
		}

		/// <summary>
		/// Grading starts only from Main; ChangeState also refuses Answer from any other state.
		/// </summary>
		private void CheckAnswer_OnClick()
		{
			if (State != SentenceGameStateBase.GameState.Answer)
			{
				ChangeState(SentenceGameStateBase.GameState.Answer);
			}
		}

		/// <summary>
		/// Records the period ending before grading. The pressed button's second SetValid argument
		/// is true and the other's is false, which is how the pick is shown; CoResetField
		/// re-enables both for the next question.
		/// </summary>
		private void CheckAnswerPeriod_OnClick()
		{
			isButtonPeriod = true;
			isButtonQuestion = false;
			layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
			layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(false, false);

			if (State != SentenceGameStateBase.GameState.Answer)
			{
				ChangeState(SentenceGameStateBase.GameState.Answer);
			}
		}

		/// <summary>
		/// Records the question-mark ending, the mirror of CheckAnswerPeriod_OnClick.
		/// </summary>
		private void CheckAnswerQuestion_OnClick()
		{
			isButtonPeriod = false;
			isButtonQuestion = true;
			layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(false, false);
			layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
			if (State != SentenceGameStateBase.GameState.Answer)
			{
				ChangeState(SentenceGameStateBase.GameState.Answer);
			}
		}

		/// <summary>
		/// Pause toggles: entering Pause while already paused resumes play, because
		/// PauseSentenceGameState checks whether the dim overlay exists.
		/// </summary>
		public void PauseButton_OnClick()
		{
			ChangeState(SentenceGameStateBase.GameState.Pause);
		}

		/// <summary>
		/// Ignored while a menu transition or popup guarded by m_isClick is running.
		/// </summary>
		public void MenuButton_OnClick()
		{
			if (m_isClick == false)
			{
				ChangeState(SentenceGameStateBase.GameState.Menu);
			}
		}

		public Text GetQuestionText()
		{
			return jpWordText;
		}

		/// <summary>
		/// Returns the front of the queue, which is the question CoResetField is about to remove,
		/// so the Question state can show its text before the field is rebuilt. Throws if the queue
		/// is empty.
		/// </summary>
		public string GetQuestion()
		{
			return questionList[0].question;
		}

		/// <summary>
		/// Number of questions still queued, after the current one was removed.
		/// </summary>
		public int GetQuestionNum()
		{
			return questionList.Count;
		}

		private void WordPlaceRect_Drag(Vector3 pointer)
		{
		}

		/// <summary>
		/// Ends a drag. isForced is true when Update or Main.StateOut closes the drag, and then the
		/// pending edge drop is skipped. Otherwise, if the last entered slot was the top or bottom
		/// one, the drop is completed here because the pointer may be outside the icon.
		/// </summary>
		private void WordPlaceRect_EndDrag(WordPlaceRect wordPlaceRect, bool isForced)
		{
			wordPlaceRectList.ForEach(x => x.ResetButton());
			wordPlaceRectList.ForEach(x => x.SetButtonEnable());

			// もし挿入した後にロックブロックならブロック位置を戻す
			if (lastEnterDummyInsertIcon != null && !isForced)
			{
				// Sibling index 0 is the top spacer and childCount-1 the bottom one; a middle slot
				// gets its drop from its icon's Drop event instead.
				if (lastEnterDummyInsertIcon.transform.GetSiblingIndex() == 0 ||
				lastEnterDummyInsertIcon.transform.GetSiblingIndex() == wordRect.transform.childCount - 1)
				{
					StartCoroutine(CoInsertIcon_Drop(null, lastEnterDummyInsertIcon));
				}
			}
			// All slot icons are hidden once the drag ends.
			dummyInsertIconList.ForEach(x => InsertIcon_Disable(x));

			if (hasWordPlaceRect != null)
			{
				// Blocks input while the dropped plate plays its settle animation; the callback
				// unblocks it.
				m_clearFilter.SetActive(true);
				SoundManager.Instance.PlaySE(SoundManager.AudioData.PlateDrop, false);
				StartCoroutine(hasWordPlaceRect.PlayPlateInAnim(() =>
				{
					m_clearFilter.SetActive(false);
				}));
			}
			// Cleared after the checks above, which need the dragged plate.
			hasWordPlaceRect = null;

			onInsertIconList.ForEach(x => x.RaycastTarget = true);
			foreach (var x in dummyInsertIconList)
			{
				// DropはWordPlaceRect.OnDrop()で行うのでRaycastしないように。
				dummyToInsertIcon[x].GetComponent<Image>().raycastTarget = false;
			}
		}

		/// <summary>
		/// Starts a drag: plate buttons are disabled, the selected word gets the preview plate, the
		/// start index is saved, and only the slots allowed by CheckInsertIconEnable accept
		/// raycasts.
		/// </summary>
		private void WordPlaceRect_BeginDrag(WordPlaceRect wordPlaceRect)
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.CatchPlate, false);
			wordPlaceRectList.ForEach(x => x.SetButtonDisable());

			wordPlaceRect.GetSelectObject().GetComponentInChildren<WordPlace>().SetPlate(WordPlace.Plate.Preview);
			hasWordPlaceRect = wordPlaceRect;
			dragStartSiblingIndex = wordPlaceRect.transform.GetSiblingIndex();
			// CheckInsertIconEnable reads hasWordPlaceRect, so it must already be set before this
			// loop.
			foreach (var x in dummyInsertIconList)
			{
				dummyToInsertIcon[x].GetComponent<Image>().raycastTarget = CheckInsertIconEnable(x);
			}
		}

		/// <summary>
		/// Highlights a possible swap target during a drag. Any lit slot icon is hidden first, so a
		/// slot and a plate are never offered at the same time.
		/// </summary>
		private void WordPlaceRect_PointerEnter(WordPlaceRect wordPlaceRect)
		{
			if (lastEnterDummyInsertIcon != null)
			{
				InsertIcon_Disable(lastEnterDummyInsertIcon);
			}
			if (hasWordPlaceRect == null)
			{
				return;
			}
			if (wordPlaceRect.IsLock)
			{
				return;
			}
			// The dragged plate keeps its preview look; every other unlocked plate under the
			// pointer gets the select look.
			if (wordPlaceRect != hasWordPlaceRect)
			{
				wordPlaceRect.SetPlate(WordPlace.Plate.Select);
			}
		}

		/// <summary>
		/// Puts the normal look back on a plate the pointer has left; locked plates and the dragged
		/// plate keep their own look.
		/// </summary>
		private void WordPlaceRect_PointerExit(WordPlaceRect wordPlaceRect)
		{
			if (wordPlaceRect.IsLock)
			{
				return;
			}
			if (wordPlaceRect != hasWordPlaceRect)
			{
				wordPlaceRect.SetPlate(WordPlace.Plate.Normal);
			}
		}

		private void WordPlaceRect_Drop(WordPlaceRect wordPlaceRect, PointerEventData eventData)
		{
			StartCoroutine(CoWordPlaceRect_Drop(wordPlaceRect, eventData));
		}

		/// <summary>
		/// Swaps the dropped-on plate with the dragged one and animates it using throw-away copies,
		/// blocking input for moveTime.
		/// </summary>
		private IEnumerator CoWordPlaceRect_Drop(WordPlaceRect wordPlaceRect, PointerEventData eventData)
		{
			// A drop that arrives after the drag was already closed is ignored.
			if (hasWordPlaceRect == null)
			{
				yield break;
			}
			m_clearFilter.SetActive(true);
			// The two sibling moves swap the plates whichever one is lower. With the dragged plate
			// at 3 and the target at 7, the target moves to 3, which shifts the dragged plate to
			// 4, and the dragged plate then moves to 7.
			int i = wordPlaceRect.transform.GetSiblingIndex();
			wordPlaceRect.transform.SetSiblingIndex(dragStartSiblingIndex);
			wordPlaceRect.GetSelectObject().GetComponentInChildren<WordPlace>().SetIcon(WordPlace.Icon.Non);
			hasWordPlaceRect.transform.SetSiblingIndex(i);
			hasWordPlaceRect.GetSelectObject().GetComponentInChildren<WordPlace>().SetIcon(WordPlace.Icon.Non);

			// The originals are hidden and copies move instead: the target's copy slides from its
			// old spot to the dragged plate's new spot, while the dragged plate's copy plays the
			// drop-in animation at the target's old spot.
			var cloneObj = CloneWordPlaceRect(wordPlaceRect, previewArea);
			cloneObj.transform.position = wordPlaceRect.transform.position;
			var hasWordPlaceClone = CloneWordPlace(hasWordPlaceRect.GetSelectObject().GetComponentInChildren<WordPlace>(), previewArea);
			hasWordPlaceClone.transform.position = wordPlaceRect.transform.position;

			wordPlaceRect.SetPlate(WordPlace.Plate.Normal);
			wordPlaceRect.IsVisible = false;
			hasWordPlaceRect.IsVisible = false;
			// Kept in a local because hasWordPlaceRect is cleared before the animation callback
			// runs.
			var tmphasWordPlaceRect = hasWordPlaceRect;
			StartCoroutine(cloneObj.CoMove(tmphasWordPlaceRect.transform.position, moveTime));
			hasWordPlaceRect = null;

			SoundManager.Instance.PlaySE(SoundManager.AudioData.PlateDrop, false);
			// The dragged plate is shown again and its copy destroyed when the drop-in animation
			// finishes.
			StartCoroutine(hasWordPlaceClone.PlayPlateInAnim(() =>
			{
				tmphasWordPlaceRect.IsVisible = true;
				Destroy(hasWordPlaceClone.transform.parent.gameObject);
			}));

			// After the move time the target is shown again and its copy destroyed. Which of these
			// two finishes first depends on the drop-in animation's length.
			yield return new WaitForSeconds(moveTime);
			wordPlaceRect.IsVisible = true;
			Destroy(cloneObj.gameObject);
			m_clearFilter.SetActive(false);
		}

		/// <summary>
		/// Decides whether a slot is a legal place for the dragged plate. It returns false when no
		/// drag is in progress, when the slot is next to the dragged plate (which would be no
		/// move), or when a locked plate is in the way.
		/// </summary>
		private bool CheckInsertIconEnable(GameObject insertIconDummy)
		{
			if (hasWordPlaceRect == null)
			{
				return false;
			}
			bool result = true;

			int index = insertIconDummy.transform.GetSiblingIndex();
			int upWordPlaceRectIndex = index - 1;
			int downWordPlaceRectIndex = index + 1;
			// End slots have only one neighbour plate: the top slot is refused if the first plate
			// is locked, and the bottom slot if the last plate is locked.
			if (index == 0)
			{
				result = !wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == downWordPlaceRectIndex).IsLock;
			}
			else if (index == wordRect.transform.childCount - 1)
			{
				result = !wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == upWordPlaceRectIndex).IsLock;
			}
			else
			{
				// 上下のブロックを見てロックされているかチェックロックされており、かつ、ブロックを移動できないときはオフ
				var upWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == upWordPlaceRectIndex);
				var downWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == downWordPlaceRectIndex);
				// A slot between two locked plates is never offered.
				if (upWordPlaceRect.IsLock && downWordPlaceRect.IsLock)
				{
					result = false;
				}
				else
				{
					// A locked plate just above the slot blocks a plate dragged from higher up,
					// and a locked plate just below blocks one dragged from lower down. With a
					// lock at 5 and the dragged plate at 1, slot 6 is refused.
					if (upWordPlaceRect.IsLock && hasWordPlaceRect.transform.GetSiblingIndex() < upWordPlaceRectIndex)
					{
						result = false;
					}
					if (downWordPlaceRect.IsLock && hasWordPlaceRect.transform.GetSiblingIndex() > downWordPlaceRectIndex)
					{
						result = false;
					}
				}
			}

			// With the dragged plate at 5, slots 4 and 6 are refused, since dropping there leaves
			// the order unchanged.
			if (Mathf.Abs(index - hasWordPlaceRect.transform.GetSiblingIndex()) == 1)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Shows the slot's icon and remembers the slot as the last one entered, but only during a
		/// drag.
		/// </summary>
		private void InsertIcon_PointerEnter(GameObject insertIconDummy)
		{
			if (hasWordPlaceRect == null)
			{
				return;
			}
			lastEnterDummyInsertIcon = insertIconDummy;
			InsertIcon_Enable(insertIconDummy);
		}

		/// <summary>
		/// Hides a middle slot's icon when the pointer leaves it; the end icons are left alone
		/// because Update controls them.
		/// </summary>
		private void InsertIcon_PointerExit(GameObject insertIconDummy)
		{
			if (hasWordPlaceRect == null || insertIconDummy == null)
			{
				return;
			}

			int insertIconDummyNum = Mathf.Abs(insertIconDummy.transform.GetSiblingIndex());
			// Sibling 0 and childCount-1 are the end slots.
			if (insertIconDummyNum == 0 || insertIconDummyNum == wordRect.transform.childCount - 1) // 押されるのが一番上か一番下ならfalse
			{
			}
			else
			{
				InsertIcon_Disable(insertIconDummy);
			}
		}

		/// <summary>
		/// Shows the icon at the spacer's world position, so the icon lines up with its slot in the
		/// layout.
		/// </summary>
		private void InsertIcon_Enable(GameObject insertIconDummy)
		{
			dummyToInsertIcon[insertIconDummy].IconEnable(insertIconDummy.transform.position);
		}

		private void InsertIcon_Disable(GameObject insertIconDummy)
		{
			dummyToInsertIcon[insertIconDummy].IconDisable();
		}

		/// <summary>
		/// Moves the dragged plate into a slot, then puts the locked plates back in place and
		/// animates every plate to its new row. The vertical layout is switched off during the
		/// animation and input is blocked until it ends.
		/// </summary>
		private IEnumerator CoInsertIcon_Drop(BaseEventData eventBase, GameObject insertIconDummy)
		{
			if (hasWordPlaceRect is null)
			{
				yield break;
			}
			// A drop on an icon that is not showing (IsUpdate false) is ignored.
			if (!(dummyToInsertIcon[insertIconDummy].GetComponentInChildren<LayoutUGUIRuntime>().IsUpdate))
			{
				yield break;
			}
			m_clearFilter.SetActive(true);
			var moveBeforeIndex = new List<int>();
			// Sibling indices before the move, in list order, to find which plates change rows.
			wordPlaceRectList.ForEach(x => { moveBeforeIndex.Add(x.transform.GetSiblingIndex()); });
			// 先にドロップしてから不具合が起きないように値を書き換えておく
			hasWordPlaceRect.gameObject.transform.SetSiblingIndex(insertIconDummy.transform.GetSiblingIndex());
			int insertIconNum = 0;
			foreach (var insertIcon in dummyInsertIconList)
			{
				insertIcon.transform.SetSiblingIndex(insertIconNum);
				insertIconNum += 2;
			}

			// アニメーション
			{
				// wordPlaceRectがドロップしたIconの上か下かで並び変えblockの移動先の順を変える
				List<WordPlaceRect> sortList;
				// Locked plates are put back starting from the far end in the direction of the
				// move, so that each one's return is not undone by the next.
				if (hasWordPlaceRect.transform.GetSiblingIndex() < insertIconDummy.transform.GetSiblingIndex())
				{
					sortList = wordPlaceRectList.FindAll(x => x.IsLock == true).OrderBy(x => x.transform.position.y).ToList();
				}
				else
				{
					sortList = wordPlaceRectList.FindAll(x => x.IsLock == true).OrderBy(x => -(x.transform.position.y)).ToList();
				}

				// ロックブロックを集めて位置を戻す
				List<WordPlaceRect> lockWordPlaceRect = new List<WordPlaceRect>();
				// After each locked plate returns to its index, the spacers are reset again so the
				// spacer, plate, spacer order holds throughout.
				foreach (var x in sortList)
				{
					if (x.IsLock)
					{
						lockWordPlaceRect.Add(x);
					}
					x.SetLockSiblingIndex();
					insertIconNum = 0;
					foreach (var insertIcon in dummyInsertIconList)
					{
						insertIcon.transform.SetSiblingIndex(insertIconNum);
						insertIconNum += 2;
					}
				}

				//アイコンセットする/しないの判定(ロック移動前のインデックス値と違えばドロップアイコンリセットする)
				for (int i = 0; i < wordPlaceRectList.Count; i++)
				{
					// A plate whose row changed loses its grading icon, since an earlier grading
					// result no longer applies to it.
					if (wordPlaceRectList[i].transform.GetSiblingIndex() != moveBeforeIndex[i])
					{
						wordPlaceRectList[i].GetSelectObject().GetComponentInChildren<WordPlace>().SetIcon(WordPlace.Icon.Non);
					}
				}

				// 動かしたらVerticalLayoutGroupの配置を無効にする
				wordRect.GetComponent<VerticalLayoutGroup>().enabled = false;

				// ロック移動のアニメーション
				sortList = new List<WordPlaceRect>(wordPlaceRectList.OrderBy(x => x.transform.GetSiblingIndex()));
				// アニメーション用に複製を作る
				var tmphasWordPlaceRect = hasWordPlaceRect;
				WordPlace hasWordPlaceClone = null;
				// The dragged plate gets a copy on top of the preview layer for the drop-in
				// animation.
				hasWordPlaceClone = CloneWordPlace(hasWordPlaceRect.GetSelectObject().GetComponentInChildren<WordPlace>(), previewArea);
				hasWordPlaceClone.transform.parent.SetAsLastSibling(); // レイヤーの一番上になるように
				var lockWordPlaceDummyList = new List<GameObject>();
				// Each locked plate leaves an empty placeholder at its sibling slot and moves to
				// lockPreviewArea, so it stays still while the other plates slide. After the wait
				// it goes back to the placeholder's slot.
				foreach (var x in lockWordPlaceRect)
				{
					var dummy = new GameObject("dummy");
					dummy.AddComponent<RectTransform>();
					dummy.SetParent(wordRect, false);
					dummy.transform.SetSiblingIndex(x.transform.GetSiblingIndex());
					lockWordPlaceDummyList.Add(dummy);
					x.gameObject.SetParent(lockPreviewArea, false);
				}

				// 移動リスト作成
				movePosList = wordPlaceRectList.OrderBy(x => -(x.transform.position.y)).Select(x => x.transform.position).ToList();
				// The layout is disabled, so positions are still the old rows. The plate that is
				// i-th in the new sibling order slides to the i-th row from the top, and the
				// dropped plate is placed there at once with its copy on top.
				for (int i = 0; i < sortList.Count; i++)
				{
					sortList[i].SetButtonDisable();
					if (sortList[i].gameObject != tmphasWordPlaceRect.gameObject)
					{
						StartCoroutine(sortList[i].CoMove(movePosList[i], moveTime));
					}
					else if (sortList[i].gameObject == tmphasWordPlaceRect.gameObject)
					{
						// ドロップしたブロックは移動アニメーションさせず位置だけ合わせる
						hasWordPlaceRect.gameObject.transform.position = movePosList[i];
						hasWordPlaceClone.transform.parent.position = movePosList[i];
						sortList[i].transform.position = movePosList[i];
					}
				}

				//* 移動終了 *//
				hasWordPlaceRect = null;
				tmphasWordPlaceRect.IsVisible = false;
				// プレートを入れるSE
				SoundManager.Instance.PlaySE(SoundManager.AudioData.PlateDrop, false);
				StartCoroutine(hasWordPlaceClone.PlayPlateInAnim(() =>
				{
					tmphasWordPlaceRect.IsVisible = true;
					Destroy(hasWordPlaceClone.transform.parent.gameObject);
				}));

				// After the move time, the locked plates go back to their placeholder slots and
				// the placeholders are destroyed.
				yield return new WaitForSeconds(moveTime);
				for (int i = 0; i < lockWordPlaceRect.Count; i++)
				{
					lockWordPlaceRect[i].gameObject.SetParent(wordRect, false);
					lockWordPlaceRect[i].transform.SetSiblingIndex(lockWordPlaceDummyList[i].transform.GetSiblingIndex());
					Destroy(lockWordPlaceDummyList[i]);
				}
				// Locked plates are shown and plate buttons re-enabled once every plate is in
				// place.
				lockWordPlaceRect.ForEach(x => x.IsVisible = true);
				sortList.ForEach(x => x.SetButtonEnable()); // ここにbuttonEnableを使わないと何故かロックボタンを押したときにMouseDown処理が呼ばれる
			}

			// VerticalLayoutGroupの配置を有効に戻す
			wordRect.GetComponent<VerticalLayoutGroup>().enabled = true;
			// Both this and the layout being switched back on happen only after the animation
			// wait.
			m_clearFilter.SetActive(false);
		}

		/// <summary>
		/// Debug button that solves the current question: while in Main it sets isDebugSeikai and
		/// starts grading, and CoStateIn4SyntaxBuild then lays out the correct answer first.
		/// </summary>
		private void SetDebug4SyntaxBuild()
		{
			// 正解デバッグ

			isDebugSeikai = false;

			//「正解」デバッグボタン
			RectTransform seikai = InterfaceButton.Make("seikai", InterfaceRectTransformType.UpperLeft
				, new Vector2(50f, -204f), new Vector2(100f, 100f), "正解");
			seikai.SetParent(transform, false);
			seikai.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			seikai.gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				Debug.Log("デバッグモード：構文ビルド：問題スキップ");
				if (State == SentenceGameStateBase.GameState.Main)
				{
					// デバッグ：正解ブロックを並べる
					isDebugSeikai = true;	// SentenceGameButtonController.AnswerSentenceGameState 側の処理でデバッグボタン制御する
					ChangeState(SentenceGameStateBase.GameState.Answer);
				}
			});
		}

		/// <summary>
		/// Asks for confirmation before retiring. m_isClick stays set while the popup is open, and
		/// Cancel clears it; after OK it stays set, so further clicks are ignored while
		/// RetireConnect runs.
		/// </summary>
		public void RetireButton_OnClick()
		{
			if (m_isClick == false)
			{
				m_isClick = true;
				if (PopupManager.IsExistPopUp() == false)
				{
					SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

					string text = "リタイアしますか？";
					// The extra notice is added only when the item has a battery value above 0.
					if (0 < PlayData.Instance.PlayGameInfo.smallItem.battery)
					{
						text += "\n※バッテリー及びゴールドは\n消費されます。";
					}
					PopupManager.GetOkCancelPopupSmall(text,
						() =>
						{
							StartCoroutine(RetireConnect());
						},
						() =>
						{
							PopupManager.ReleasePopup();
							m_isClick = false;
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
		/// Opens the how-to-play popup when no other popup is open, and clears the guard at once in
		/// both branches.
		/// </summary>
		public void HelpButton_OnClick()
		{
			if (m_isClick == false)
			{
				m_isClick = true;
				if (PopupManager.IsExistPopUp() == false)
				{
					SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
					PopupManager.GetHowToPlayPopup(12, true, null);
					m_isClick = false;
				}
				else
				{
					m_isClick = false;
				}
			}
		}

		/// <summary>
		/// isOrganization games return to Home without a server call; the default flow waits for
		/// the retire request and leaves only if it succeeded.
		/// </summary>
		private IEnumerator RetireConnect()
		{
			if (PlayData.Instance.isOrganization)
			{
				// 法人
				Release();
				PlayData.Instance.isPageTopORG = true;
				SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
			}
			else
			{
				// 在宅
				yield return isMiniGameApiData.MiniGameRetire(PlayData.Instance.PlayGameInfo.smallItem.id);
				if (isMiniGameApiData.isSuccess)
				{
					Release();
					PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
					SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
				}
			}
		}

		/// <summary>
		/// Reports None before the first state is set, so callers such as the debug button can test
		/// the state without a null check.
		/// </summary>
		public SentenceGameStateBase.GameState State
		{
			get
			{
				if (currentState == null)
				{
					return SentenceGameStateBase.GameState.None;
				}
				return currentState.State;
			}
		}

		/// <summary>
		/// Builds a new state object for every change, so state fields such as isSkip always start
		/// fresh. The old state's StateOut runs before the new state's StateIn.
		/// </summary>
		private void ChangeState(SentenceGameStateBase.GameState newState)
		{
			bool isChange = true;
			SentenceGameStateBase nextState = null;
			switch (newState)
			{
				case SentenceGameStateBase.GameState.Wait:
					nextState = new WaitSentenceGameState(this);
					break;
				case SentenceGameStateBase.GameState.Question:
					nextState = new QuestionSentenceGameState(this);
					break;
				case SentenceGameStateBase.GameState.Main:
					nextState = new MainSentenceGameState(this);
					break;
				// Answer is accepted only from Main; otherwise the call is dropped and the current
				// state stays.
				case SentenceGameStateBase.GameState.Answer:
					// 解答はメイン状態からのみ
					if (currentState.State == SentenceGameStateBase.GameState.Main)
					{
						nextState = new AnswerSentenceGameState(this);
					}
					else
					{
						isChange = false;
					}
					break;
				case SentenceGameStateBase.GameState.Finish:
					nextState = new FinishSentenceGameState(this);
					break;
				case SentenceGameStateBase.GameState.Pause:
					// Pause and Menu may also be entered from themselves, which is how a second
					// press closes them.
					if (currentState.State == SentenceGameStateBase.GameState.Main || currentState.State == SentenceGameStateBase.GameState.Pause)
					{
						nextState = new PauseSentenceGameState(this);
					}
					else
					{
						isChange = false;
					}
					break;
				case SentenceGameStateBase.GameState.Menu:
					if (currentState.State == SentenceGameStateBase.GameState.Main || currentState.State == SentenceGameStateBase.GameState.Menu)
					{
						nextState = new MenuSentenceGameState(this);
					}
					else
					{
						isChange = false;
					}
					break;
				default:
					nextState = null;
					break;
			}

			// A refused change leaves the current state untouched and skips StateOut.
			if (isChange)
			{
				if (currentState != null)
				{
					currentState.StateOut();
				}
				currentState = nextState;
				currentState.StateIn();
			}
		}

		/// <summary>
		/// Base for the game states. Each state holds the controller as context and a fixed
		/// GameState tag set in the constructor, and overrides StateIn, StateOut or Update as
		/// needed.
		/// </summary>
		public class SentenceGameStateBase
		{
			public enum GameState
			{
				None,
				Wait,
				Pause,
				Menu,
				Question,
				Main,
				Answer,
				Finish,
			}
			private GameState state;
			protected SentenceGameButtonController context;
			public GameState State => state;

			public SentenceGameStateBase(SentenceGameButtonController cxt, GameState st)
			{
				context = cxt;
				state = st;
			}

			public virtual void StateIn()
			{
			}
			public virtual void StateOut()
			{
			}
			public virtual void Update()
			{
			}
		}

		/// <summary>
		/// First state after Start: input is disabled and the touch-to-start prefab is shown; the
		/// game waits for it to be destroyed and then moves to Question.
		/// </summary>
		public class WaitSentenceGameState : SentenceGameStateBase
		{
			public WaitSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Wait)
			{
			}

			public override void StateIn()
			{
				context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);
				context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(false);
				context.answerButton.GetComponent<LayoutUGUIButton>().SetValid(false);
				context.StartCoroutine(ShowTouchToStart());
			}
			public override void StateOut()
			{
			}
			public IEnumerator ShowTouchToStart()
			{
				// The state waits on this instance; the loop ends when Unity reports the destroyed
				// object as null.
				GameObject touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", context.transform.parent);
				while (touch != null)
				{
					// ここはToStartが消えるまで待機します。
					foreach (var x in context.wordPlaceRectList)
					{
						// Plate text stays hidden every frame while the prompt is up.
						x.IsTextVisible = false;
					}
					yield return null;
				}

				// In-game BGM is started only in the default flow.
				if (!PlayData.Instance.isOrganization)
				{
					SoundManager.Instance.PlayBGM(SoundManager.AudioData.MiniGame);
				}
				context.ChangeState(GameState.Question);
			}
		}

		/// <summary>
		/// Shows the next question's text, then rebuilds the field and moves to Main. A tap on the
		/// clear filter skips the 0.5-second pause.
		/// </summary>
		public class QuestionSentenceGameState : SentenceGameStateBase
		{
			bool isSkip;
			public QuestionSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Question)
			{
			}

			public override void StateIn()
			{
				isSkip = false;
				// The listener is added on every entry and removed in ShowQuestionText once the
				// text is set, so taps do not pile up listeners across questions.
				context.m_clearFilter.GetComponent<Button>().
					onClick.AddListener(() => {
						GameObject.Find("uGuiCanvas").GetComponent<TextControl>().ForcePreview();
						isSkip = true;
					});
				context.StartCoroutine(ShowQuestionText());
			}

			public override void StateOut()
			{
			}

			/// <summary>
			/// Order: ends the game if the SENTENCESCRAMBLE queue is empty, clears the old field,
			/// waits a frame for the Destroy calls to take effect, shows the text, then rebuilds.
			/// </summary>
			private IEnumerator ShowQuestionText()
			{
				context.m_clearFilter.SetActive(true);

				// 構文ビルドの問題数がゼロだったとき
				if (PlayData.Instance.isOrganization // 法人であり
				    && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				    && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE
				    && context.GetQuestionNum() <= 0) // 法人用構文ビルドで問題数が０以下であれば
				{
					context.ChangeState(GameState.Finish);
					yield break;
				}

				// Must run before ResetField, because ClearObject empties the lists that
				// CoResetField fills.
				context.ClearObject();
				yield return new WaitForEndOfFrame();
				// Reads the front of the queue, the question ResetField is about to remove.
				context.GetQuestionText().text = context.GetQuestion();
				context.m_clearFilter.GetComponent<Button>().onClick.RemoveAllListeners();

				if (!isSkip)
				{
					yield return new WaitForSeconds(0.5f);
				}
				// ResetField is not waited on: Main starts one frame later while CoResetField is
				// still laying out and animating, and CoResetField switches the clear filter off
				// again at its end.
				context.ResetField();
				yield return null;
				context.m_clearFilter.SetActive(false);
				context.ChangeState(GameState.Main);
			}
		}

		/// <summary>
		/// The play state: it enables the answer, pause and menu controls and makes plates usable,
		/// and its Update runs the clock.
		/// </summary>
		public class MainSentenceGameState : SentenceGameStateBase
		{
			public MainSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Main)
			{
			}
			/// <summary>
			/// Every plate's text, pictogram and button are switched back on, undoing what Wait,
			/// Pause or Menu switched off.
			/// </summary>
			public override void StateIn()
			{
				context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);
				context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(true);
				context.answerButton.GetComponent<LayoutUGUIButton>().SetValid(true);
				foreach (var x in context.wordPlaceRectList)
				{
					x.IsTextVisible = true;
					x.IsPictgramVisible = true;
					x.SetButtonEnable();
				}
				context.jpWordText.enabled = true;
			}
			/// <summary>
			/// A drag in progress when leaving Main is force-ended, so no plate stays half-dragged
			/// in another state.
			/// </summary>
			public override void StateOut()
			{
				context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);
				context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(false);
				context.answerButton.GetComponent<LayoutUGUIButton>().SetValid(false);
				if (context.hasWordPlaceRect != null)
				{
					context.hasWordPlaceRect.WordPlace_EndDrag(true); // endDragを呼ばずSiblingIndexを設定すると何故か例外が飛ぶので
				}
			}

			/// <summary>
			/// Ticks the game clock. Once elapsedTime is clamped to exactly limitTime, the next
			/// tick goes to Finish. For example, with a limit of 60, 59.99 + 0.02 is clamped to 60
			/// and the following frame changes state. The gauge frame is 200 × elapsed/limit, so 15
			/// of 60 seconds shows frame 50.
			/// </summary>
			public override void Update()
			{
				// 警告確認
				if (isUpdate4SyntaxBuild())
				{
					return;
				}

				// The clock does not advance outside Main, so Pause, Menu and Answer stop time.
				if (context.elapsedTime <= context.limitTime)//時間制だった場合のみ
				{
					// Equality is reached only through the clamp below, so Finish follows one
					// frame after the limit.
					if (context.limitTime == context.elapsedTime)
					{
						context.ChangeState(GameState.Finish);
					}
					else
					{
						// answerTime advances with the clock and is reset per question by the
						// answer handlers.
						context.elapsedTime += Time.deltaTime;
						if (context.elapsedTime > context.limitTime)
						{
							context.elapsedTime = context.limitTime;
						}

						//解答時間計測
						context.answerTime += Time.deltaTime;

						// The warning fires on the tick where elapsedTime reaches 30 seconds
						// before the limit, and is skipped while a warning prefab already exists.
						if (context.preElapsedTime <= context.limitTime - 30 &&
							context.elapsedTime >= context.limitTime - 30 &&
							!ResourceAccessor.Exist("oth_time_limit_layout_root"))
						{

							context.StartCoroutine(ShowTimeLimitIcon(30));
						}

						// Saved so the crossing check above sees each threshold only once.
						context.preElapsedTime = context.elapsedTime;
					}

					// 残り時間ゲージ更新
					var per = context.elapsedTime / context.limitTime;
					(context.timeGauge.View as AbsoluteLayout).StartAllAnimGoStopFrame((int)(200f * per), (int)(200f * per));

				}
			}

			/// <summary>
			/// Shows the time-limit warning prefab under the anchor for the current flow for one
			/// second, then clears it.
			/// </summary>
			private IEnumerator ShowTimeLimitIcon(int remainTime)
			{
				GameObject anim = ResourceAccessor.GetCommonPrefab("oth_time_limit_layout_root", context.gameObject.transform);
				var component = anim.GetComponent<CommonPartsController>();
				if (PlayData.Instance.isOrganization // 法人であり
				   && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				   && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
				{
					// In the SENTENCESCRAMBLE flow the lower-panel anchor is used; otherwise the
					// anchor next to the default pause button.
					anim.SetParent(context.layoutLowerPanelRemainTimeDummy.gameObject, false);
					component.SetTimeLimit(context.layoutLowerPanelRemainTimeDummy.gameObject, remainTime);
				}
				else
				{
					anim.SetParent(context.remainTimeDummy.gameObject, false);
					component.SetTimeLimit(context.remainTimeDummy.gameObject, remainTime);
				}
				yield return new WaitForSeconds(1.0f);
				ResourceAccessor.Clear("oth_time_limit_layout_root");
			}

			/// <summary>
			/// SENTENCESCRAMBLE version of the clock: reaching the limit starts Answer, which
			/// grades the question as wrong, instead of Finish, and both gauges are updated. It
			/// returns true in this flow so that Update skips the default clock.
			/// </summary>
			private bool isUpdate4SyntaxBuild()
			{
				// 警告確認時はTickしない
				if (PlayData.Instance.isOrganization // 法人であり
				    && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				    && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
				{
					// With limitTime 30 the warning threshold limitTime - 30 is 0, so the crossing
					// check passes on any tick where preElapsedTime is still at or below 0.
					if (context.elapsedTime <= context.limitTime)//時間制だった場合のみ
					{
						if (context.limitTime == context.elapsedTime)
						{
							// A time-out still goes through grading, and CoStateIn4SyntaxBuild
							// marks it wrong because elapsedTime equals limitTime.
							context.ChangeState(GameState.Answer);
						}
						else
						{
							context.elapsedTime += Time.deltaTime;
							if (context.elapsedTime > context.limitTime)
							{
								context.elapsedTime = context.limitTime;
							}

							//解答時間計測
							context.answerTime += Time.deltaTime;

							if (context.preElapsedTime <= context.limitTime - 30 &&
								context.elapsedTime >= context.limitTime - 30 &&
								!ResourceAccessor.Exist("oth_time_limit_layout_root"))
							{

								context.StartCoroutine(ShowTimeLimitIcon(30));
							}

							context.preElapsedTime = context.elapsedTime;
						}

						// 残り時間ゲージ更新
						var per = context.elapsedTime / context.limitTime;
						(context.timeGauge.View as AbsoluteLayout).StartAllAnimGoStopFrame((int)(200f * per), (int)(200f * per));
						(context.layoutLowerPanelTimeGauge.View as AbsoluteLayout).StartAllAnimGoStopFrame((int)(200f * per), (int)(200f * per));

					}

					// Returns true even when the clock is not ticking, so the default branch never
					// runs in this flow.
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Grades the plates. The default flow updates the score or adds a time penalty and returns
		/// to Question or Main; the SENTENCESCRAMBLE flow also checks the chosen ending, records
		/// the result and always moves to the next question.
		/// </summary>
		public class AnswerSentenceGameState : SentenceGameStateBase
		{
			public AnswerSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Answer)
			{
			}
			/// <summary>
			/// The flow check picks one coroutine; both start with the clear filter on, blocking
			/// drags during grading.
			/// </summary>
			public override void StateIn()
			{
				// 法人の構文ビルドを処理する場合
				if (PlayData.Instance.isOrganization // 法人であり
				    && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				    && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // 法人用構文ビルドであれば
				{
					context.StartCoroutine(CoStateIn4SyntaxBuild());
					return;
				}

				// 在宅ミニゲームの処理フロー
				context.StartCoroutine(CoStateIn());
			}
			/// <summary>
			/// Grades plates by screen position, top to bottom, against the answer blocks without
			/// punctuation, with 0.2 seconds per plate. The answer counts as correct only if every
			/// plate matches.
			/// </summary>
			private IEnumerator CoStateIn()
			{
				context.m_clearFilter.SetActive(true);
				// Sorting by negated world y gives top to bottom, whatever the sibling or list
				// order.
				List<WordPlaceRect> sortList = context.wordPlaceRectList.OrderBy(x => -(x.transform.position.y)).ToList();
				bool isCorrect = true;
				// アニメーションのためにSortする
				var answerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");

				// Index i of sortList is compared with answer block i, so the plate count must
				// equal the number of non-punctuation answer blocks.
				for (int i = 0; i < sortList.Count; i++)
				{
					var wordPlace = sortList[i].GetSelectObject().GetComponentInChildren<WordPlace>();
					var answerBlock = wordPlace.answerBlock;
					wordPlace.SetIcon(WordPlace.Icon.Incorrect);
					// A choice plate needs both the right choice group (selectWordID) and the
					// right choice (correctID); a fixed word plate is compared by text, ignoring
					// case.
					if (answerBlock.selectWordID != 0) // ロックあり
					{
						if (answerBlock.selectWordID == answerBlockList[i].selectWordID)
						{
							// ロック正解なら次の処理
							wordPlace.SetIcon(WordPlace.Icon.Incorrect2);
							// Icons step up as checks pass: Incorrect, then Incorrect2 for the
							// right group with the wrong choice, then Correct.
							if (answerBlock.correctID == answerBlockList[i].correctID)
							{
								// 正解
								SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.PlateCollect);
								wordPlace.SetIcon(WordPlace.Icon.Correct);
								// Correct plates are locked with SiblingLock, as fixed blocks are
								// at setup, so they stay put if the answer is retried.
								sortList[i].SiblingLock();
							}
							else
							{
								isCorrect = false;
							}
						}
						else
						{
							isCorrect = false;
						}
					}
					else
					{
						if (answerBlock.word.ToLower() == answerBlockList[i].word.ToLower())
						{
							SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.PlateCollect);
							wordPlace.SetIcon(WordPlace.Icon.Correct);
							sortList[i].SiblingLock();
						}
						else
						{
							isCorrect = false;
						}
					}
					wordPlace.PlayIconAnim();
					yield return new WaitForSeconds(0.2f);
				}

				// A short pause after the last plate before the result effect.
				yield return new WaitForSeconds(0.4f);

				if (isCorrect)
				{
					// For isOrganization, every correct answer records the question id and its
					// miss count, and the miss count starts over.
					if (PlayData.Instance.isOrganization)
					{
						//付点情報を作成
						OrgGame orgGame = new OrgGame();

						//問題IDを格納する
						orgGame.Id = context.isSelectQuestion.id;
						//デフォルトはtimeUpさせない
						orgGame.timeUp = 0;
						//付点数を格納
						orgGame.Count = context.isErrorCount;
						//加点情報を初期化
						context.isErrorCount = 0;
						//付点情報を配列に格納
						PlayData.Instance.AddORGameInfo(orgGame);

						//2回以上不正解だった場合
						if (orgGame.Count >= 2)
						{
							// An error entry is added only when the question took two or more
							// misses before the correct answer.
							string answerStr = "";
							context.answerBlockList.ForEach(x =>
							{
								answerStr += x.word + " ";
							});

							answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

							OrgPlayError orgPlayError = new OrgPlayError();

							orgPlayError.Id = context.isSelectQuestion.id;
							orgPlayError.answerEn = answerStr;
							orgPlayError.answerJp = context.GetQuestionText().text;
							orgPlayError.errorEn = "";
							orgPlayError.errorJp = "";
							orgPlayError.score = orgGame.Count;
							// The number used is the correct-answer count before CorrectAnswer
							// increments it, plus one.
							orgPlayError.isNo = context.correctNumber.Number + 1;

							PlayData.Instance.GameResult.orgPlayError.Add(orgPlayError);
						}

					}


					context.StartCoroutine(CorrectAnswer());
				}
				else
				{
					// A miss counts towards the next OrgGame record and adds a time penalty; the
					// field is not rebuilt, so the player retries on the same plates.
					++context.isErrorCount;
					context.StartCoroutine(IncorrectAnswer());
				}
			}

			/// <summary>
			/// Three bonus sounds at about 0.12, 0.22 and 0.32 seconds after the call, started
			/// without waiting.
			/// </summary>
			private IEnumerator PlayBonusSound()
			{
				yield return new WaitForSeconds(0.12f);
				SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.SentenceBonus);
				yield return new WaitForSeconds(0.1f);
				SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.SentenceBonus);
				yield return new WaitForSeconds(0.1f);
				SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.SentenceBonus);
			}

			/// <summary>
			/// Shows the answer with its advice, scores it, and moves to the next question, keeping
			/// the game clock running.
			/// </summary>
			private IEnumerator CorrectAnswer()
			{
				string answerStr = "";
				context.answerBlockList.ForEach(x =>
				{
					answerStr += x.word + " ";
				});
				// Incremented before the effect and the score, so both use the new count.
				context.correctNumber.SetNumber(context.correctNumber.Number + 1);
				GameObject anim = ResourceAccessor.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
				answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

				// Layout index passed to CorrectAnswerAdvice: 2 for up to six plates, 3 for more,
				// and 4 whenever there is advice text.
				int index = context.plateCount <= 6 ? 2 : 3;
				if (!string.IsNullOrEmpty(context.advice))
				{
					index = 4;
				}

				yield return anim.GetComponent<AnswerEffect>().CorrectAnswerAdvice(context.correctNumber.Number, answerStr, context.GetQuestionText().text, context.advice, index);
				// Time bonus: (limitTime / 10, integer division) × plates seconds, minus
				// answerTime floored to tenths, × 10, never below 0. With limit 60, 4 plates and
				// 12.56 seconds: 24 - 12.5 = 11.5, giving 115.
				int constTime = (context.limitTime / 10) * context.plateCount;
				double justTime = Math.Floor(context.answerTime * 10) / 10.0;
				int zanTimeScore = (int)((constTime - justTime) * 10);
				if (zanTimeScore < 0)
				{
					zanTimeScore = 0;
				}
				// Streak part: 50 per correct answer so far. On the third correct answer with the
				// numbers above, (115 + 150) × 4 = 1060.
				int correctScore = context.correctNumber.Number * 50;
				int num = context.plateCount;
				int thisQuestionScore = ((zanTimeScore) + (correctScore)) * num;
				UpdateScore(thisQuestionScore);
				context.StartCoroutine(PlayBonusSound());
				yield return anim.GetComponent<AnswerEffect>().ScoreBonus(zanTimeScore, correctScore, num, 1f);
				
				ResourceAccessor.Clear("root_q_answer_layout_root");

				if (PlayData.Instance.isDebugBuild)
				{
					var statistics = new Statistics();
					statistics.question = answerStr;
					statistics.score = thisQuestionScore;
					statistics.missCount = PlayData.Instance.statistics.missCount;
					statistics.answerTime = context.answerTime;
					PlayData.Instance.statisticsList.Add(statistics);
					PlayData.Instance.statistics = new Statistics();
				}

				// Only the per-question time is reset; in the default flow elapsedTime keeps
				// running towards the game limit.
				context.answerTime = 0;

				// 法人の場合は所要時間も初期化
				if (PlayData.Instance.isOrganization)
				{
					// When isOrganization is set, the clock restarts for each question.
					context.elapsedTime = 0;
				}

				context.ChangeState(GameState.Question);
			}
			/// <summary>
			/// Adds the penalty seconds to the clock, shows the penalty effect and returns to Main
			/// on the same field. With a penalty of 3, 58 of 60 seconds becomes 61, is clamped to
			/// 60, and the next Main tick finishes the game.
			/// </summary>
			private IEnumerator IncorrectAnswer()
			{
				context.elapsedTime += PlayData.Instance.MiniGameStart.penaltySec;
				if (context.elapsedTime > context.limitTime)
				{
					context.elapsedTime = context.limitTime;
				}

				GameObject anim = ResourceAccessor.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
				yield return anim.GetComponent<AnswerEffect>().Penalty(PlayData.Instance.MiniGameStart.penaltySec, 0.5f);
				ResourceAccessor.Clear("root_q_answer_layout_root");

				if (PlayData.Instance.isDebugBuild)
				{
					PlayData.Instance.statistics.missCount++;
				}
				context.m_clearFilter.SetActive(false);

				// Input is unblocked just before Main, after the penalty effect.
				context.ChangeState(GameState.Main);
			}

			/// <summary>
			/// Adds to the score with the cap. If no tween is running, a 1-second tween starts. If
			/// one is running, it is stopped and the display jumps to the new total.
			/// </summary>
			private void UpdateScore(int addScore)
			{
				context.totalScore += addScore;
				// 最大値を超えている
				if (context.totalScore > 9999999)
				{
					context.totalScore = 9999999;
				}

				if (context.updateScoreCoroutine == null)
				{
					context.updateScoreCoroutine = context.StartCoroutine(CoUpdateScore(addScore));
				}
				else
				{
					context.StopCoroutine(context.updateScoreCoroutine);
					context.scoreNumber.SetNumber(context.totalScore);
					context.updateScoreCoroutine = null;
				}
			}

			/// <summary>
			/// Tweens the display linearly from the number shown to totalScore over one second, and
			/// clears the coroutine handle when done, so the next UpdateScore starts a fresh tween.
			/// </summary>
			private IEnumerator CoUpdateScore(int addScore)
			{
				int dispNum = context.scoreNumber.Number;
				float elapsedTime = 0;
				float lerpTime = 1;
				while (true)
				{
					elapsedTime += Time.deltaTime;
					elapsedTime = Mathf.Min(elapsedTime, lerpTime);

					var easingFunc = Tween.Evaluate(Tween.EasingFunc.Linear, dispNum, context.totalScore, elapsedTime / lerpTime);
					context.scoreNumber.SetNumber((int)easingFunc);

					// The exact comparison works because elapsedTime is clamped to lerpTime above.
					if (elapsedTime == lerpTime)
					{
						context.updateScoreCoroutine = null;
						yield break;
					}
					yield return null;
				}
			}

			public override void StateOut()
			{
			}

			/// <summary>
			/// Debug solver: places the plates in the correct order and turns each choice plate so
			/// the correct word is centred. It then locks them, sets their icons, and sets the
			/// ending flag that matches the correct sentence.
			/// </summary>
			IEnumerator CoSeikai4SyntaxBuild(bool isIconNon)
			{
				// Marks plates already matched to an answer block, so that repeated words map to
				// different plates.
				List<bool> isEffectFlags = new List<bool>(); // 正解を表示した時に光らせるエフェクト用のフラグ
				for (int i = 0; i < context.wordPlaceRectList.Count; ++i)
				{
					isEffectFlags.Add(false);
				}

				List<WordPlaceRect> sortWordPlaceRectList = new List<WordPlaceRect>();

				// For each answer word in order, the first unmatched plate is taken: same choice
				// group for a choice block, or the same text (ignoring case) for a fixed word.
				List<QuestionByLevel.AnswerBlock> tmpAnswerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");
				for (int i = 0; i < tmpAnswerBlockList.Count; ++i)
				{
					bool isHit = false;
					for (int j = 0; j < context.wordPlaceRectList.Count; ++j)
					{
						if (true != isEffectFlags[j])
						{
							var answerBlock = context.wordPlaceRectList[j].GetSelectObject().GetComponentInChildren<WordPlace>().answerBlock;
							if (0 != tmpAnswerBlockList[i].selectWordID)
							{
								if (tmpAnswerBlockList[i].selectWordID == answerBlock.selectWordID)
								{
									// 選択可能な単語の正解を探す
									var selectWordInfoList = SentenceDataManager.Instance().GetSelectWordInfoList(tmpAnswerBlockList[i].selectWordID);
									// A choice rect with one child is a locked block that shows
									// only its correct word, so its pages are not reordered.
									int childCount = context.wordPlaceRectList[j].GetComponentInChildren<PageScrollRect>().content.childCount;
									int correctNumber = -1;
									int viewCenterNumber = -1;
									Debug.Log("childCount=" + childCount);
									for (int num = 0; num < selectWordInfoList.Count; ++num)
									{
										if (tmpAnswerBlockList[i].word == selectWordInfoList[num].word)
										{
											if (childCount != 1)
											{
												correctNumber = num;
												// The correct word goes to the middle page, index
												// count / 2; with 5 choices that is page 2.
												viewCenterNumber = (selectWordInfoList.Count / 2);
											}
											else
											{
												correctNumber = num;
												viewCenterNumber = 0;
											}
											break;
										}
									}

									if (correctNumber == -1)
									{
										Debug.Log("選択可能な単語ブロックの正解番号が見つからなかった！");
									}
									else if (childCount != 1)
									{
										for (int view = 0; view < selectWordInfoList.Count; ++view)
										{
											// Page view shows choice correctNumber + (view -
											// centre), wrapped around. With 5 choices and the
											// correct one at 3, pages 0–4 show choices 1, 2, 3, 4,
											// 0, which puts choice 3 in the middle.
											int viewIndex = correctNumber + (view - viewCenterNumber);
											if (viewIndex < 0)
											{
												viewIndex = selectWordInfoList.Count + viewIndex;
											}
											else if (viewIndex >= selectWordInfoList.Count)
											{
												viewIndex -= selectWordInfoList.Count;
											}
											// Finds the child holding that choice's word and moves
											// it to page view. Text is anchored right left of the
											// centre and left right of it, so the neighbours frame
											// the centred word.
											for (int wordNum = 0; wordNum < selectWordInfoList.Count; ++wordNum)
											{
												var wp = context.wordPlaceRectList[j].GetComponentInChildren<PageScrollRect>().content.
													GetChild(wordNum).GetComponentInChildren<WordPlace>();
												if (selectWordInfoList[viewIndex].word == wp.answerBlock.word)
												{
													if (viewCenterNumber > view)
													{
														wp.SetWordTextAnchor(TextAnchor.MiddleRight);
													}
													else if (viewCenterNumber < view)
													{
														wp.SetWordTextAnchor(TextAnchor.MiddleLeft);
													}
													else
													{
														wp.SetWordTextAnchor(TextAnchor.MiddleCenter);
													}
													// Only the first selectWordInfoList.Count children
													// are searched, so padding copies past that range
													// stay where they are.
													context.wordPlaceRectList[j].GetComponentInChildren<PageScrollRect>().content.
													GetChild(wordNum).transform.SetSiblingIndex(view);
													break;
												}
											}
										}
									}
									// Choice plates are recorded in answer order, even when no
									// centre page was found.
									sortWordPlaceRectList.Add(context.wordPlaceRectList[j]);
									isEffectFlags[j] = true;
									isHit = true;
									break;
								}
							}
							else
							{
								if (tmpAnswerBlockList[i].word.ToLower() == answerBlock.word.ToLower())
								{
									sortWordPlaceRectList.Add(context.wordPlaceRectList[j]);
									isEffectFlags[j] = true;
									isHit = true;
									break;
								}
							}
						}
					}
					if (false == isHit)
					{
						Debug.Log("正解と同じ単語ブロックが見つからなかった！");
					}
				}

				// Matched plates take the odd sibling indices in answer order and the spacers the
				// even ones, giving the interleaved column in solved order.
				for (int i = 0; i < sortWordPlaceRectList.Count; ++i)
				{
					sortWordPlaceRectList[i].transform.SetSiblingIndex(i * 2 + 1);
				}
				for (int i = 0; i < context.dummyInsertIconList.Count; ++i)
				{
					context.dummyInsertIconList[i].transform.SetSiblingIndex(i * 2);
				}
															
				// The placed plates are all locked, so the grading that follows keeps them in
				// place.
				for (int i = 0; i < sortWordPlaceRectList.Count; ++i)
				{
					sortWordPlaceRectList[i].SiblingLock(); // ロックする
				}

				// sortWordPlaceRectListの各rectのsiblingIndexの値を確定させるために一旦リターンする
				yield return	new WaitForEndOfFrame();

				// Waits for the frame to end so sibling order is settled, then sets the icons in
				// answer order.
				for (int i = 0; i < sortWordPlaceRectList.Count; ++i)
				{
					var wordPlace = sortWordPlaceRectList[i].GetSelectObject().GetComponentInChildren<WordPlace>();
					var answerBlock = wordPlace.answerBlock;
					wordPlace.SetIconView(true);
					wordPlace.SetIcon(WordPlace.Icon.Incorrect); // 一旦デフォルトのアイコンを改装
					if (0 != answerBlock.selectWordID)
					{
						if (answerBlock.selectWordID == tmpAnswerBlockList[i].selectWordID)
						{
							// The choice plate's answer block is overwritten with the correct
							// choice, so the grading that follows sees a match.
							answerBlock.correctID   = tmpAnswerBlockList[i].correctID;
							answerBlock.word        = tmpAnswerBlockList[i].word;
							if (true == isIconNon)
							{
								wordPlace.SetIcon(WordPlace.Icon.Non);
							}
							else
							{
								wordPlace.SetIcon(WordPlace.Icon.Lock);
							}
						}
					}
					else
					{
						if (answerBlock.word.ToLower() == tmpAnswerBlockList[i].word.ToLower())
						{
							if (true == isIconNon)
							{
								wordPlace.SetIcon(WordPlace.Icon.Non);
							}
							else
							{
								wordPlace.SetIcon(WordPlace.Icon.Lock);
							}
						}
					}
					wordPlace.PlayIconAnim();
				}

				// 句読点の設定
				string tempAnswerStr = "";
				context.answerBlockList.ForEach(x =>
				{
					tempAnswerStr += x.word + " ";
				});
				tempAnswerStr = tempAnswerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
				tempAnswerStr = tempAnswerStr.TrimEnd();
				Debug.Log("デバッグモード用：tempAnswerStr = " + tempAnswerStr);
				// Sets the flag for the correct ending; the other flag is not touched.
				if (tempAnswerStr.EndsWith("."))
				{
					context.isButtonPeriod = true;
				}
				else if (tempAnswerStr.EndsWith("?"))
				{
					context.isButtonQuestion = true;
				}
			}

			/// <summary>
			/// SENTENCESCRAMBLE grading: optional debug solve, plate check, time-out check, ending
			/// check, result recording, then a correct or incorrect effect. Both branches go to the
			/// next question.
			/// </summary>
			private IEnumerator CoStateIn4SyntaxBuild()
			{
				context.m_clearFilter.SetActive(true);
				// Waits for the debug solver to finish before grading.
				if (context.isDebugSeikai)
				{
					Debug.Log("デバッグモードの「正解」ボタンが押下！");
					// デフォルトアイコン
					yield return context.StartCoroutine(CoSeikai4SyntaxBuild(true));	// 正解ブロックをならべる
					context.isDebugSeikai = false;
				}

				string anserText = "";

				// アンサーブロックの正誤判定
				List<WordPlaceRect> sortList = context.wordPlaceRectList.OrderBy(x => -(x.transform.position.y)).ToList();
				bool isCorrect = true;
				// アニメーションのためにSortする

				// 「, 」「. 」「? 」を除いた正解文字列リストを作る。
				var answerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");

				// Builds the player's sentence from the plates top to bottom while grading each
				// one as the default flow does.
				for (int i = 0; i < sortList.Count; i++)
				{
					// Each word is followed by a space; TrimEnd later removes the last one before
					// the chosen ending is added.
					anserText += sortList[i].GetSelectObject().GetComponentInChildren<WordPlace>().answerBlock.word + " ";
					var wordPlace = sortList[i].GetSelectObject().GetComponentInChildren<WordPlace>();
					var answerBlock = wordPlace.answerBlock;
					wordPlace.SetIconView(true);
					wordPlace.SetIcon(WordPlace.Icon.Incorrect); // 一旦デフォルトのアイコンを改装
					if (answerBlock.selectWordID != 0) // ロックあり
					{
						if (answerBlock.selectWordID == answerBlockList[i].selectWordID)
						{
							// ロック正解なら次の処理
							wordPlace.SetIcon(WordPlace.Icon.Incorrect2);
							if (answerBlock.correctID == answerBlockList[i].correctID)
							{
								// 正解
								SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.PlateCollect);
								wordPlace.SetIcon(WordPlace.Icon.Correct);
								sortList[i].SiblingLock();
							}
							else
							{
								isCorrect = false;
							}
						}
						else
						{
							isCorrect = false;
						}
					}
					// ロックなし
					else
					{
						if (answerBlock.word.ToLower() == answerBlockList[i].word.ToLower())
						{
							SoundManager.Instance.PlayOneShotSE(SoundManager.AudioData.PlateCollect);
							wordPlace.SetIcon(WordPlace.Icon.Correct);
							sortList[i].SiblingLock();
						}
						else
						{
							isCorrect = false;
						}
					}
					wordPlace.PlayIconAnim();
					yield return new WaitForSeconds(0.2f);
				}

				// 制限時間に達していたら不正解
				if (context.limitTime == context.elapsedTime)
				{
					// Reaching the limit makes the answer wrong even if every plate matched.
					isCorrect = false;
				}

				// 文末句読点の判定
				// anserText の末尾に空白がある場合」は取り除く
				anserText = anserText.TrimEnd();

				// チェックボタンのToggle指定情報を反映
				if (context.isButtonPeriod && !context.isButtonQuestion)
				{
					// 文末が「.」
					anserText += ".";
				}
				else if (!context.isButtonPeriod && context.isButtonQuestion)
				{
					// 文末が「?」
					anserText += "?";
				}

				// 正解文字列
				string tempAnswerStr = "";
				context.answerBlockList.ForEach(x =>
				{
					tempAnswerStr += x.word + " ";
				});
				tempAnswerStr = tempAnswerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

				// 末尾の空白を取り除く
				tempAnswerStr = tempAnswerStr.TrimEnd();

				Debug.Log("tempAnswerStr = " + tempAnswerStr);
				// The chosen ending is compared with the correct sentence's last character. A mark
				// is shown only when a button was pressed; pressing neither leaves isCorrect as
				// the plate and time checks set it.
				if (tempAnswerStr.EndsWith("."))
				{
					// 正解の文末が「.」
					if (context.isButtonPeriod)
					{
						// 正解と解答の文末が共に「.」:正解
						context.layoutLowerPanelPeriodButtonMaru.View.enabled = true;
						context.layoutLowerPanelPeriodButtonMaru.View.StartAnimIn();
					}
					else if (context.isButtonQuestion)
					{
						// 正解が「.」、解答が「?」:不正解
						context.layoutLowerPanelQuestionButtonBatu.View.enabled = true;
						context.layoutLowerPanelQuestionButtonBatu.View.StartAnimIn();
						isCorrect = false;
					}
				}
				else if (tempAnswerStr.EndsWith("?"))
				{
					// 正解の文末が「?」
					if (context.isButtonQuestion)
					{
						// 正解と解答の文末が共に「?」:正解
						context.layoutLowerPanelQuestionButtonMaru.View.enabled = true;
						context.layoutLowerPanelQuestionButtonMaru.View.StartAnimIn();
					}
					else if (context.isButtonPeriod)
					{
						// 正解が「?」、解答が「.」:不正解
						context.layoutLowerPanelPeriodButtonBatu.View.enabled = true;
						context.layoutLowerPanelPeriodButtonBatu.View.StartAnimIn();
						isCorrect = false;
					}
				}

				// 取得情報の登録
				SyntaxBuildSaveResultInfo(isCorrect, anserText);

				// A short pause so the plate icons and the ending mark can be seen before the
				// effect.
				yield return new WaitForSeconds(0.4f);

				// With isOrganization, every graded question adds an OrgGame record and an error
				// entry with the correctness, the player's sentence and answerTime, whether
				// correct or not.
				if (PlayData.Instance.isOrganization)
				{
					//付点情報を作成
					OrgGame orgGame = new OrgGame();

					//問題IDを格納する
					orgGame.Id = context.isSelectQuestion.id;
					//デフォルトはtimeUpさせない
					orgGame.timeUp = 0;
					//付点数を格納
					orgGame.Count = context.isErrorCount;
					//付点情報を配列に格納
					PlayData.Instance.AddORGameInfo(orgGame);

					{
						string answerStr = "";
						context.answerBlockList.ForEach(x =>
						{
							answerStr += x.word + " ";
						});

						answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

						OrgPlayError orgPlayError = new OrgPlayError();

						orgPlayError.Id = context.isSelectQuestion.id;
						orgPlayError.answerEn = answerStr;
						orgPlayError.answerJp = context.GetQuestionText().text;
						orgPlayError.errorEn = "";
						orgPlayError.errorJp = "";
						orgPlayError.score = orgGame.Count;
						// Uses the question number on display, which still shows this question
						// because CoResetField updates it only for the next one.
						orgPlayError.isNo = context.layoutCurrentQuestionsNumber.Number;
						orgPlayError.crrect = isCorrect;
						orgPlayError.isString = anserText;
						orgPlayError.time = context.answerTime;

						PlayData.Instance.GameResult.orgPlayError.Add(orgPlayError);
					}
				}



				// Incremented after the records above are written.
				context.isErrorCount++;

				if (isCorrect)
				{
					context.StartCoroutine(CorrectAnswer4SyntaxBuild());
				}
				else
				{
					context.StartCoroutine(IncorrectAnswer4SyntaxBuild());
				}
			}
			/// <summary>
			/// Updates the correct count, shows the answer with advice, and adds this question's
			/// answerTime to the total time. The point values are computed only for debug
			/// statistics.
			/// </summary>
			private IEnumerator CorrectAnswer4SyntaxBuild()
			{
				string answerStr = "";
				context.answerBlockList.ForEach(x =>
				{
					answerStr += x.word + " ";
				});
				// m_TotalAnserNum was already incremented by SyntaxBuildSaveResultInfo, so the
				// display already counts this answer.
				context.layoutCorrectAnswersNumber.SetNumber(context.syntaxBuildWork.m_TotalAnserNum);

				GameObject anim = ResourceAccessor.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
				answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

				int index = context.plateCount <= 6 ? 2 : 3;

				if (!string.IsNullOrEmpty(context.advice))
				{
					index = 4;
				}

				// m_QuestionNum was also incremented already, so the effect receives the 1-based
				// number of this question.
				yield return anim.GetComponent<AnswerEffect>().CorrectAnswerAdvice(context.syntaxBuildWork.m_QuestionNum, answerStr, context.GetQuestionText().text, context.advice, index);
				// Same formula as CorrectAnswer, but here the result only goes into the debug
				// statistics.
				int constTime = (context.limitTime / 10) * context.plateCount;
				double justTime = Math.Floor(context.answerTime * 10) / 10.0;
				int zanTimeScore = (int)((constTime - justTime) * 10);
				if (zanTimeScore < 0)
				{
					zanTimeScore = 0;
				}
				int correctScore = context.correctNumber.Number * 50;
				int num = context.plateCount;
				int thisQuestionScore = ((zanTimeScore) + (correctScore)) * num;
				// 構文ビルドは制限時間からの減点へ変更
				float elapsedTime = context.answerTime;

				// Total time grows by the seconds spent on this question, right or wrong.
				UpdateTime4SyntaxBuild(elapsedTime);

				ResourceAccessor.Clear("root_q_answer_layout_root");

				// デバッグ
				if (PlayData.Instance.isDebugBuild)
				{
					var statistics = new Statistics();
					statistics.question = answerStr;
					statistics.score = thisQuestionScore;
					statistics.missCount = PlayData.Instance.statistics.missCount;
					statistics.answerTime = context.answerTime;
					PlayData.Instance.statisticsList.Add(statistics);
					PlayData.Instance.statistics = new Statistics();
				}

				// Both clocks restart so the next question gets its full 30 seconds.
				context.answerTime = 0;
				context.elapsedTime = 0;
				context.ChangeState(GameState.Question);
			}
			/// <summary>
			/// Shows the incorrect effect for 2 seconds, adds the time spent to the total, resets
			/// both clocks and moves to the next question; there is no retry.
			/// </summary>
			private IEnumerator IncorrectAnswer4SyntaxBuild()
			{
				// 時間制限を超えて実行した場合でも時間制限の数値内に収める
				if (context.elapsedTime > context.limitTime)
				{
					context.elapsedTime = context.limitTime;
				}

				GameObject anim = ResourceAccessor.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
				// Only the effect plays here; the correct sentence string built below is not
				// shown.
				yield return anim.GetComponent<AnswerEffect>().Incorrect(2f);
				ResourceAccessor.Clear("root_q_answer_layout_root");

				if (PlayData.Instance.isDebugBuild)
				{
					PlayData.Instance.statistics.missCount++;
				}

				// 構文ビルドは制限時間からの減点へ変更
				float elapsedTime = context.answerTime;

				// Time counts towards the total whatever the answer was.
				UpdateTime4SyntaxBuild(elapsedTime);

				string answerStr = "";
				context.answerBlockList.ForEach(x =>
				{
					answerStr += x.word + " ";
				});
				anim = ResourceAccessor.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
				answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

				ResourceAccessor.Clear("root_q_answer_layout_root");
				// Unblocks input before Question, which switches the filter on again at its start.
				context.m_clearFilter.SetActive(false);
				context.answerTime = 0;
				context.elapsedTime = 0;
				context.ChangeState(GameState.Question);
			}

			/// <summary>
			/// Adds seconds to the total in hundredths (12.345 seconds adds 1234.5) with a cap of
			/// 99999. If a tween is running, it is stopped and the display jumps: a total of 1234.5
			/// shows 12 and 34.
			/// </summary>
			private void UpdateTime4SyntaxBuild(float addTime)
			{
				// 記録時間を1/100秒単位に変換
				float bufSec = addTime * 100.0f;

				// 記録更新
				context.totalTime += bufSec;
				// 最大値を超えている
				if (context.totalTime > (99999.0f))
				{
					context.totalTime = 99999.0f;
				}

				// Only one tween runs at a time; its handle is cleared when it finishes or is
				// stopped.
				if (context.updateTimeCoroutine == null)
				{
					context.updateTimeCoroutine = context.StartCoroutine(CoUpdateTime4SyntaxBuild(bufSec));
				}
				else
				{
					context.StopCoroutine(context.updateTimeCoroutine);
					// Integer division and modulo of the truncated total give the seconds and
					// hundredths shown.
					int totalTimeInt = (int)(context.totalTime) / 100;
					int totalTimeDec = (int)(context.totalTime) % 100;
					context.layoutTotalTimeIntegerNumber.SetNumber(totalTimeInt);
					context.layoutTotalTimeDecimalNumber.SetNumber(totalTimeDec);
					context.updateTimeCoroutine = null;
				}
			}

			/// <summary>
			/// Tweens the time display linearly over one second, from the value shown, rebuilt from
			/// the two widgets, to totalTime.
			/// </summary>
			private IEnumerator CoUpdateTime4SyntaxBuild(float addTime)
			{
				// The start value is the display, not totalTime, so a stopped tween carries on
				// from what the player saw.
				int dispNum = context.layoutTotalTimeIntegerNumber.Number * 100 + context.layoutTotalTimeDecimalNumber.Number;
				float elapsedTime = 0;
				float lerpTime = 1;
				while (true)
				{
					elapsedTime += Time.deltaTime;
					elapsedTime = Mathf.Min(elapsedTime, lerpTime);

					// Each frame the tweened hundredths are split again into seconds and the
					// two-digit hundredths.
					var easingFunc = Tween.Evaluate(Tween.EasingFunc.Linear, dispNum, context.totalTime, elapsedTime / lerpTime);
					int totalTimeInt = (int)easingFunc / 100;
					int totalTimeDec = (int)easingFunc % 100;
					context.layoutTotalTimeIntegerNumber.SetNumber(totalTimeInt);
					context.layoutTotalTimeDecimalNumber.SetNumber(totalTimeDec);
					if (elapsedTime == lerpTime)
					{
						context.updateTimeCoroutine = null;
						yield break;
					}
					yield return null;
				}
			}

			/// <summary>
			/// 構文ビルド：取得結果登録情報を登録
			/// </summary>
			/// <param name="isCorrect">解答結果</param>
			/// <param name="anserText">解答結果文字列</param>
			private void SyntaxBuildSaveResultInfo(bool isCorrect, string anserText)
			{
				// 正解数カウント用
				int correctCount = 0;

				// Copies the limit and records one QuestionInfo with the result, the prompt, the
				// correct and player sentences, and elapsedTime. It then updates the counters and
				// queues the record to send to the server.
				context.syntaxBuildWork.m_LimitTime = context.limitTime;

				//* 結果情報を構造体に保存
				SyntaxBuildWork.QuestionInfo tmpInfo = new SyntaxBuildWork.QuestionInfo();
				// The question number before the increment below; the stored info and the log use
				// the new value.
				int tmpQuestionNum = context.syntaxBuildWork.m_QuestionNum;

				tmpInfo.m_AnserResult = isCorrect;
				tmpInfo.m_QuestionText = context.isSelectQuestion.question;

				// 正解文を作る
				tmpInfo.m_CorrectAnserText = "";
				context.answerBlockList.ForEach(x =>
				{
					tmpInfo.m_CorrectAnserText += x.word + " ";
				});
				tmpInfo.m_CorrectAnserText = tmpInfo.m_CorrectAnserText.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

				// プレイヤーの解答文
				tmpInfo.m_AnserText = anserText;

				// 一問あたりの解答時間
				tmpInfo.m_ElapsedTime = context.elapsedTime;

				// Appended in answer order, so list index k holds question k + 1.
				context.syntaxBuildWork.m_QuestionInfoList.Add(tmpInfo);


				// m_QuestionNum becomes the number of questions answered, which also makes it the
				// 1-based number of this question.
				context.syntaxBuildWork.m_QuestionNum = (tmpQuestionNum + 1);
				if (isCorrect)
				{
					// 正解
					context.syntaxBuildWork.m_TotalAnserNum++;
					correctCount = 1;
				}

				// 累積回答時間
				context.syntaxBuildWork.m_TotalAnserTime += context.answerTime;
				// Holds the number still queued, not answered, since GetQuestionNum counts the
				// remaining queue.
				context.syntaxBuildWork.m_TotalQuestionNum = context.GetQuestionNum();

				// 時間切れのときは時間切れ文字列にする

				string answerStr = tmpInfo.m_AnserText;
				// A time-out is sent as the time-up text instead of the player's sentence.
				// answerTime is compared here, while m_ElapsedTime uses elapsedTime, which is
				// clamped to the limit.
				if (context.answerTime >= context.limitTime)
				{
					answerStr = DefineText.ANSWER_TEXT_TIMEUP;
				}
				Debug.Log("問題番号=" + (context.syntaxBuildWork.m_QuestionNum));
				Debug.Log("解答結果=" + (tmpInfo.m_AnserResult));
				Debug.Log("問題分=" + (tmpInfo.m_QuestionText));
				Debug.Log("正解文=" + (tmpInfo.m_CorrectAnserText));
				Debug.Log("解答文=" + (answerStr));
				Debug.Log("解答時間=" + (tmpInfo.m_ElapsedTime));
				Debug.Log("トータル解答時間=" + (context.syntaxBuildWork.m_TotalAnserTime));
				Debug.Log("正解数/問題総数=" + context.syntaxBuildWork.m_TotalAnserNum + "/" + context.syntaxBuildWork.m_TotalQuestionNum);

				// サーバへ送信情報を登録
				int resTimeMs = (int)(tmpInfo.m_ElapsedTime * 1000);
				// Response time goes to the server in milliseconds: 12.3456 seconds becomes 12345.
				PlayData.Instance.AddORGameInfo2(context.syntaxBuildWork.m_QuestionNum, correctCount, resTimeMs, tmpInfo.m_QuestionText, tmpInfo.m_CorrectAnserText, answerStr);
			}

			private void CheckAnswer_OnClick()
			{
				// 連続クリック対応
				context.answerButton.GetComponent<LayoutUGUIButton>().onClick.RemoveListener(CheckAnswer_OnClick);
				// 解答処理
				context.ChangeState(GameState.Question);
			}
		}

		/// <summary>
		/// Final state: plays the end effect for the current flow and then calls EndConnect, which
		/// loads the result scene if the request succeeds.
		/// </summary>
		public class FinishSentenceGameState : SentenceGameStateBase
		{
			public FinishSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Finish)
			{
			}
			/// <summary>
			/// Reached from Main's time-out in the default flow, or from an empty queue in the
			/// SENTENCESCRAMBLE flow.
			/// </summary>
			public override void StateIn()
			{
				// 法人の構文ビルドの終了処理：
				//	-> ここに来る時は、状態：「Answer」まで処理を終了している前提
				if (PlayData.Instance.isOrganization // 法人であり
				    && PlayData.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence // 文章作成ミニゲームであり
				    && PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // 法人用構文ビルドであれば
				{
					context.StartCoroutine(GameClearEffect4SyntaxBuild());
					return;
				}

				context.StartCoroutine(GameClearEffect());
			}
			public override void StateOut()
			{
			}

			/// <summary>
			/// Adds a debug statistic for the unfinished question, dims the screen under the
			/// time-up text, plays it for two seconds and sends the result.
			/// </summary>
			private IEnumerator GameClearEffect()
			{
				if (PlayData.Instance.isDebugBuild)
				{
					string answerStr = "";
					context.answerBlockList.ForEach(x =>
					{
						answerStr += x.word + " ";
					});

					var statistics = new Statistics();
					statistics.question = answerStr;
					statistics.missCount = PlayData.Instance.statistics.missCount;
					statistics.answerTime = context.answerTime;
					PlayData.Instance.statisticsList.Add(statistics);
				}
				// The empty action makes taps on the overlay do nothing; the time-up text is drawn
				// above it.
				context.CreateFilter(() => { }, context.timesUpFnt.transform);
				context.timesUpFnt.View.enabled = true;
				var view = context.timesUpFnt.View as AbsoluteLayout;
				SoundManager.Instance.PlaySE(SoundManager.AudioData.Timeup, false);
				view.StartAllAnimGoStop("go_in", "st_in");
				yield return new WaitForSeconds(2.0f);
				// timeUp is 1 only when no question was answered correctly.
				yield return context.EndConnect(context.totalScore, context.correctNumber.Number > 0 ? 0 : 1);
			}

			/// <summary>
			/// Same as GameClearEffect, but with the end animation prefab; it waits until that
			/// animation reports it has stopped, then destroys it before sending.
			/// </summary>
			private IEnumerator GameClearEffect4SyntaxBuild()
			{
				if (PlayData.Instance.isDebugBuild)
				{
					string answerStr = "";
					context.answerBlockList.ForEach(x =>
					{
						answerStr += x.word + " ";
					});

					var statistics = new Statistics();
					statistics.question = answerStr;
					statistics.missCount = PlayData.Instance.statistics.missCount;
					statistics.answerTime = context.answerTime;
					PlayData.Instance.statisticsList.Add(statistics);
				}
				// The overlay is placed under the time-up text, although that text is not shown in
				// this flow.
				context.CreateFilter(() => { }, context.timesUpFnt.transform);

				GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", context.transform);
				goodWork.transform.SetAsLastSibling();
				// Polled once a frame until the animation stops.
				while (goodWork.GetComponent<QuestEndAnimation>().IsPlaying())
				{
					yield return null;
				}
				ResourceAccessor.Clear("root_quest_end_anim_layout_root");
				UnityEngine.Object.Destroy(goodWork.gameObject);

				// Sends totalScore and the same time-up rule; EndConnect's isOrganization branch
				// sends the time and answer counts instead of the score.
				yield return context.EndConnect(context.totalScore, context.correctNumber.Number > 0 ? 0 : 1);
			}
		}

		/// <summary>
		/// Pause works as a toggle: entering without an overlay pauses, entering with one resumes
		/// and moves straight back to Main.
		/// </summary>
		public class PauseSentenceGameState : SentenceGameStateBase
		{
			public PauseSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Pause)
			{
			}

			/// <summary>
			/// Plate text, pictograms and buttons and the prompt are hidden while paused; the clock
			/// stops because this state has no Update.
			/// </summary>
			public override void StateIn()
			{
				SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
				context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(true);
				foreach (var x in context.wordPlaceRectList)
				{
					x.IsTextVisible = false;
					x.IsPictgramVisible = false;
					x.SetButtonDisable();
				}
				context.jpWordText.enabled = false;
				// No overlay means the game is not paused yet, so it pauses: the looping pause
				// text is shown, the menu toggle is locked, and the overlay goes under the pause
				// button so the button can be pressed again.
				if (context.m_blackFilter == null)
				{
					context.pauseFnt.View.enabled = true;
					(context.pauseFnt.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 49);
					context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false, false);
					if (PlayData.Instance.isOrganization)
					{
						// isOrganization games put the overlay under the lower-panel pause button,
						// which is the one wired in that flow.
						context.CreateFilterORG(() => { }, context.layoutLowerPanelPauseButton.transform);
					}
					else
					{
						context.CreateFilter(() => { }, context.pauseButton.transform);
					}
				}
				else
				{
					// Resuming removes the overlay, hides the pause text, unlocks the menu and
					// goes back to Main, whose StateIn shows the plates again.
					context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true, true);
					context.pauseFnt.View.enabled = false;
					context.RemoveFilter();
					context.ChangeState(GameState.Main);
				}
			}
			public override void StateOut()
			{
			}
		}

		/// <summary>
		/// Side menu state: each entry flips isMenuOpen; opening slides the menu in under a dim
		/// overlay, and closing slides it out and returns to Main.
		/// </summary>
		public class MenuSentenceGameState : SentenceGameStateBase
		{
			public MenuSentenceGameState(SentenceGameButtonController context) : base(context, GameState.Menu)
			{
			}

			/// <summary>
			/// Hides plates and the prompt as pause does; time stops because this state has no
			/// Update.
			/// </summary>
			public override void StateIn()
			{
				context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);
				foreach (var x in context.wordPlaceRectList)
				{
					x.IsTextVisible = false;
					x.IsPictgramVisible = false;
					x.SetButtonDisable();
				}
				context.jpWordText.enabled = false;
				// A second entry from Menu flips the flag back and closes the menu.
				context.isMenuOpen = !(context.isMenuOpen);
				context.menuToggle.GetComponent<Toggle>().isOn = context.isMenuOpen;
				context.StartCoroutine(MenuButton());
			}
			public override void StateOut()
			{
			}

			/// <summary>
			/// m_isClick guards the 0.2-second animation so overlapping toggles are ignored, and
			/// the toggle is locked during it. If the guard is already set, nothing runs and the
			/// flag flipped in StateIn stays flipped.
			/// </summary>
			private IEnumerator MenuButton()
			{
				if (context.m_isClick == false)
				{
					context.m_isClick = true;
					context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false, true);
					// Opening places the dim overlay under sideMenu, so the menu stays usable and
					// a tap elsewhere calls CloseMenu.
					if (context.isMenuOpen)
					{
						// ボタンにフィルタを被せる
						context.CreateFilter(CloseMenu, context.sideMenu.transform);

						// サイドメニュー表示
						(context.sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("st_wait", "st_stop_k01");
						yield return new WaitForSeconds(0.2f);
					}
					else
					{
						// サイドメニュー消す
						(context.sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("go_out_k01", "st_out_k01");
						yield return new WaitForSeconds(0.2f);
						context.RemoveFilter();
						context.ChangeState(GameState.Main);
					}

					// Runs after both branches; in the closing branch, Main has already been
					// entered.
					context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true, true);
					context.m_isClick = false;
				}
			}

			/// <summary>
			/// Overlay tap: flips the flag and runs MenuButton again in this same state, which
			/// slides the menu out and returns to Main.
			/// </summary>
			private void CloseMenu()
			{
				if (context.m_isClick == false)
				{
					context.isMenuOpen = !(context.isMenuOpen);
					context.menuToggle.GetComponent<Toggle>().isOn = true;
					context.StartCoroutine(MenuButton());
				}
			}
		}
	}
}
