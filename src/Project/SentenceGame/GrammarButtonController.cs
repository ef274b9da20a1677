/*
 * Runs a Unity sentence-building mini game. Each question's word blocks become vertically stacked
 * plates that the player reorders by dragging, and where a block offers several words the player
 * scrolls that plate to pick one. Nested state classes (Wait, Question, Main, Answer, Pause, Menu,
 * Finish) share this controller as their context and read and write its fields directly.
 * ChangeState swaps them, calling StateOut on the old state and StateIn on the new one, and Update
 * forwards every frame to the current state. Start checks and shuffles the questions and then
 * enters Wait. Each Question entry removes the head question and has CoResetField build plates,
 * insert slots and padding. Answer compares plates, in on-screen order, with the answer blocks
 * left after removing punctuation. The organization sentence-scramble mode adds a per-question
 * timer, period and question-mark buttons, and per-answer result records, and Finish reports to
 * the server before loading a result scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ToolSystem;
using ToolSystem.Math;
using ToolSystem.Gfx;

using SCD = Project.Common.SentenceDataManager;
using QuestionByLevel = Project.Common.QuestionByLevel;
using PD = Project.Common.PlayData;
using DM = Project.Common.DataManager;
using RA = Project.Common.ResourceAccessor;
using SM = Project.Common.SoundManager;
using PM = Project.Common.PopupManager;

using Project.Common;

namespace Project.SentenceGame
{
    public class GrammarButtonController : PrefabObjectBase
    {

        [SerializeField]
        LayoutUGUIButton m_retireButton;
        /// <summary>
        /// Start attaches HelpButton_OnClick to this button; the retire handler is attached to the
        /// public retireButton instead.
        /// </summary>
        [SerializeField]
        LayoutUGUIButton m_helpButton;
        //静的参照
        [SerializeField]
        GameObject wordRect;

        /// <summary>
        /// Parent of the temporary copy of the dragged plate's selected cell that
        /// CoInsertIcon_DragDrop creates. That copy is destroyed before the move delay starts.
        /// </summary>
        [SerializeField]
        GameObject previewArea;

        /// <summary>
        /// During a rearrange animation, locked plates are moved here so the disabled layout of
        /// wordRect cannot shift them. CoResetField gives it the same offsets as wordRect, so both
        /// areas cover the same rectangle.
        /// </summary>
        [SerializeField]
        GameObject lockPreviewArea;

        /// <summary>
        /// Receives the hidden padding plates and spacers that CoResetField builds. ClearObject
        /// destroys all of its children at the start of each question.
        /// </summary>
        [SerializeField]
        GameObject dummyPlateArea;

        /// <summary>
        /// Holds the visible InsertIcon hit objects, one for each gap between plates. Its sibling
        /// order is swapped with wordRect: the icons are above the plates while a drag runs, and
        /// below them otherwise.
        /// </summary>
        [SerializeField]
        GameObject insertIconArea;

        //プレハブ
        [SerializeField]
        GameObject wordPlaceRectPrefab;

        /// <summary>
        /// Prefab for one word cell inside a plate's scroll content. Its GrammarWordPlace component
        /// sits on a child, so the code reaches it with GetComponentInChildren and moves the whole
        /// cell through transform.parent.
        /// </summary>
        [SerializeField]
        GameObject wordPlacePrefab;

        /// <summary>
        /// This prefab's size is used twice: as the size of the invisible layout spacers, and as
        /// the base size of the visible icons, which CreateInsertIcon makes three times taller.
        /// </summary>
        [SerializeField]
        GameObject insertIconPrefab;

        /// <summary>
        /// Its wait flag stops the clock in the Main state. RetireButton_OnClick sets it while the
        /// popup is open, and the scramble answer coroutines set it too.
        /// </summary>
        [SerializeField]
        public Timebar timebar;

        //構文ビルド作業パネルのヘッダテキスト系
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent timeGauge;            // timeUpもここにあるので、画像変更スクリプトにも影響がある
        /// <summary>
        /// Pause button in the header, used outside the scramble mode. The Main state enables it on
        /// entry and disables it on exit.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent pauseButton;
        /// <summary>
        /// Header menu toggle. Start sets it on and attaches MenuButton_OnClick to it, and the Menu
        /// state drives its isOn value from isMenuOpen.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent menuToggle;
        /// <summary>
        /// "Time up" layout. It stays hidden until GameClearEffect enables it and plays its go_in
        /// and st_in animations.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent timesUpFnt;
        /// <summary>
        /// Check-answer button in the header, used outside the scramble mode. It is valid only
        /// while the Main state is active.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent answerButton;
        /// <summary>
        /// Text that is read with int.Parse and rewritten. Each Question entry adds one to it, and
        /// CorrectAnswer and IncorrectAnswer4SyntaxBuild parse it, so it must always hold an
        /// integer string.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private Text correctNumber;
        /// <summary>
        /// Shows the current question text. It is hidden while the game is paused or the menu is
        /// open, so the question cannot be read then.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private Text jpWordText;

        // 構文ビルド下部パネルのヘッダボタン系
        [SerializeField] // added for 構文ビルド作業パネル
        private int layoutCorrectAnswersNumber;
        /// <summary>
        /// In organization mode Start sets this text to a slash, the total question count and a
        /// counter suffix.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private Text layoutTotalQuestionsNumber;
        /// <summary>
        /// Shown only in the scramble mode. Start sets its View.enabled from the same flag as the
        /// lower panel.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private GameObject layoutTotalTimeNumberBase;
        /// <summary>
        /// Together with the decimal counter below, shows a total time in hundredths of a second,
        /// split as value / 100 and value % 100. EndConnect rebuilds the value as integer * 100 +
        /// decimal.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private LayoutUGUINumber layoutTotalTimeIntegerNumber;
        [SerializeField] // added for 構文ビルド作業パネル
        private LayoutUGUINumber layoutTotalTimeDecimalNumber;
        /// <summary>
        /// Shown only in the scramble mode. CreateFilterORG also places the black pause filter
        /// inside it.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private GameObject layoutLowerPanelBase;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelPauseButton;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelPeriodButton;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelQuestionButton;
        /// <summary>
        /// Placeholder in the lower panel. In the scramble mode the 30-second warning icon is
        /// reparented under it and positioned with it.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelRemainTimeDummy;
        /// <summary>
        /// The four mark layouts on the period and question buttons are hidden at Start and at each
        /// field reset. CoStateIn4SyntaxBuild shows one of them when a mark is judged.
        /// </summary>
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelPeriodButtonMaru;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelPeriodButtonBatu;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelQuestionButtonMaru;
        [SerializeField] // added for 構文ビルド作業パネル
        private ToolSystem.Gfx.UguiInfoComponent layoutLowerPanelQuestionButtonBatu;
        /// <summary>
        /// Parent under which the correct or incorrect result animation is created in the scramble
        /// mode.
        /// </summary>
        public GameObject ansAnimObjParent; // added for 構文ビルド作業パネル
        /// <summary>
        /// While this is not null, Update counts fAnserWaitCount. Once the animation has finished
        /// and more than AnserWaitTime has passed, Update destroys it and moves to the next
        /// question. Unity compares a destroyed object as equal to null, so the check stops by
        /// itself on the next frame.
        /// </summary>
        public GameObject ansAnimObj;       // added for 構文ビルド作業パネル
        public GameObject correctAnimPrefab; // added for 構文ビルド作業パネル
        public GameObject incorrectAnimPrefab; // added for 構文ビルド作業パネル
        /// <summary>
        /// Panel showing the correct sentence after a scramble answer. Update hides it when the
        /// result animation is removed.
        /// </summary>
        public GameObject ansPanel; // added for 構文ビルド作業パネル
        public Text ansText; // added for 構文ビルド作業パネル

        /// <summary>
        /// Image whose sprite switches to the pushed sprite on a period-button press and returns to
        /// the default sprite 0.4 seconds later.
        /// </summary>
        public Image periodButtonImage; // added for 構文ビルド下部パネル
        public Sprite periodDefaultButtonSprite; // added for 構文ビルド下部パネル
        public Sprite periodPushButtonSprite; // added for 構文ビルド下部パネル
        public Image questionButtonImage; // added for 構文ビルド下部パネル
        public Sprite questionDefaultButtonSprite; // added for 構文ビルド下部パネル
        public Sprite questionPushButtonSprite; // added for 構文ビルド下部パネル
        

        /// <summary>
        /// Start attaches RetireButton_OnClick to this button through a lambda.
        /// </summary>
        public Button retireButton;

        /// <summary>
        /// Component that Start adds. EndConnect and RetireConnect wait for its calls, then read
        /// isSuccess to decide whether to leave the scene.
        /// </summary>
        Project.Home.MiniGameApiData isMiniGameApiData;

        /// <summary>
        /// The current question's plates. After CoResetField this list is in reverse screen order,
        /// so code that needs screen order sorts it by sibling index or by world y.
        /// </summary>
        List<GrammarWordPlaceRect> wordPlaceRectList = new List<GrammarWordPlaceRect>();
        /// <summary>
        /// The dim pause or time-up overlay. There is at most one: CreateFilter and CreateFilterORG
        /// do nothing while it exists, and the Pause state uses its presence to tell a first press
        /// from a second.
        /// </summary>
        GameObject m_blackFilter = null;

        List<GrammarWordPlaceRect> previewWordRectList = new List<GrammarWordPlaceRect>();
        /// <summary>
        /// Visible insert icons. Index i pairs with dummyInsertIconList[i] because CreateInsertIcon
        /// adds the spacer and its caller adds the icon in the same step. CoResetField relies on
        /// this pairing to place icons over spacers.
        /// </summary>
        List<InsertIcon> onInsertIconList = new List<InsertIcon>();
        /// <summary>
        /// Invisible spacers inside wordRect, one in each gap. Every rearrangement puts them at
        /// sibling indices 0, 2, 4, and so on, so plates always sit at the odd indices between
        /// them.
        /// </summary>
        List<GameObject> dummyInsertIconList = new List<GameObject>();
        /// <summary>
        /// Maps each spacer to its visible icon. The enable, disable, raycast and drag-move code
        /// all go from spacer to icon through this map.
        /// </summary>
        Dictionary<GameObject, InsertIcon> dummyToInsertIcon = new Dictionary<GameObject, InsertIcon>();
        Coroutine updateScoreCoroutine;
        Coroutine updateTimeCoroutine;
        /// <summary>
        /// The plate being dragged, or null when there is no drag. Update runs the drag tracking
        /// only while it is set, and every drop or end handler sets it back to null.
        /// </summary>
        GrammarWordPlaceRect hasWordPlaceRect;
        int dragStartSiblingIndex;

        /// <summary>
        /// Questions still to be asked. CoResetField removes the head on each question, and
        /// GetQuestion reads the head just before that removal.
        /// </summary>
        List<Project.Common.QuestionByLevel> questionList;
        /// <summary>
        /// Answer blocks of the current question, punctuation included. The answer checks filter
        /// out ",", "?" and "." so they can compare with plates by index.
        /// </summary>
        List<Project.Common.QuestionByLevel.AnswerBlock> answerBlockList;
        /// <summary>
        /// The slot the dragged plate last entered. WordPlaceRect_Drag moves the plate there, and
        /// WordPlaceRect_EndDrag uses it for the top and bottom slots.
        /// </summary>
        GameObject lastEnterDummyInsertIcon;
        /// <summary>
        /// A transparent full-screen button. While active it blocks input during builds, answers
        /// and moves. In the Question state a click on it skips the text delay.
        /// </summary>
        GameObject m_clearFilter = null;
        Image m_plateArrow = null;
        /// <summary>
        /// Time limit in seconds. Start sets it to 30 in the scramble mode, where it applies to
        /// each question, and otherwise takes it from MiniGameStart.
        /// </summary>
        public int limitTime = 0;
        /// <summary>
        /// Seconds counted while the Main state runs, clamped to limitTime. It is reset after each
        /// scramble answer and after each organization correct answer; otherwise it keeps growing
        /// across questions, and wrong answers add penalty seconds to it.
        /// </summary>
        float elapsedTime = 0.0f;
        /// <summary>
        /// The previous frame's elapsedTime. The Main state shows the warning icon only on the
        /// frame where the clock crosses limitTime - 30.
        /// </summary>
        float preElapsedTime = 0.0f;   //1フレーム前に経過した時間  
        /// <summary>
        /// Score total, capped at 9,999,999 by UpdateScore.
        /// </summary>
        public int totalScore = 0;
        /// <summary>
        /// Total time in hundredths of a second, capped at 99,999 by UpdateTime4SyntaxBuild.
        /// </summary>
        public float totalTime = 0;
        /// <summary>
        /// Number of specified blocks in the current question. It multiplies the score and chooses
        /// the answer animation type.
        /// </summary>
        public int plateCount = 0;
        /// <summary>
        /// Read for the time bonus and for result records. It is reset to 0 after each normal-mode
        /// correct answer.
        /// </summary>
        public float answerTime = 0;

        /// <summary>
        /// Only one of these two flags is true after a button press. CoSeikai4SyntaxBuild can set
        /// one directly from the sentence's last character.
        /// </summary>
        public bool isButtonPeriod = false;          //Checkアンサーボタンで「○」ボタンを選択したかどうかのフラグ  
        public bool isButtonQuestion = false;        //Checkアンサーボタンで「？」ボタンを選択したかどうかのフラグ  

        /// <summary>
        /// Total question count shown in the lower panel and sent in the organization result.
        /// </summary>
        int totalQuestionsNumber = 0;

        /// <summary>
        /// Set by the debug correct button just before Answer is entered, so that
        /// CoStateIn4SyntaxBuild first arranges the plates correctly. It is cleared after that
        /// arrangement.
        /// </summary>
        bool isDebugSeikai = false;
        /// <summary>
        /// Comment text of the current question. When it is not empty, CorrectAnswer uses animation
        /// type 4.
        /// </summary>
        public string advice = "";
        /// <summary>
        /// Set once Update has locked the plates for the current Answer state.
        /// CoStateIn4SyntaxBuild clears it so the lock runs again on the next answer; CoStateIn
        /// sets it, as a miss there goes back to Main with the plates still movable.
        /// </summary>
        bool isAnswer = false;

        /// <summary>
        /// True while CoInsertIcon_DragDrop is animating. WordPlaceRect_Drag starts no new move
        /// until it returns to false.
        /// </summary>
        bool isMove = false;
        /// <summary>
        /// Used both as the duration of each plate's move and as the wait before the layout group
        /// is turned back on.
        /// </summary>
        float moveTime = 0.1f;
        /// <summary>
        /// World positions of the plates before a move, sorted from top to bottom. The i-th plate
        /// in the new order moves to the i-th position.
        /// </summary>
        List<Vector3> movePosList = new List<Vector3>();

        /// <summary>
        /// Collects per-question scramble results: limit, question number, correct count, total
        /// answer time and one QuestionInfo for each answer.
        /// </summary>
        public SyntaxBuildWork syntaxBuildWork = new SyntaxBuildWork();
        /// <summary>
        /// Counts seconds since a scramble result animation appeared. Update compares it with
        /// AnserWaitTime and resets it to 0 when the animation is removed.
        /// </summary>
        float fAnserWaitCount = 0;
        const float AnserWaitTime = 2.0f;

        /// <summary>
        /// The question currently on screen. Its id and text go into the result records.
        /// </summary>
        public Common.QuestionByLevel isSelectQuestion = null;
        /// <summary>
        /// In normal mode this counts wrong tries and is reset after a correct answer. In the
        /// scramble mode it is increased after every answer.
        /// </summary>
        public int isErrorCount = 0;       //挑戦回数カウント用

        /// <summary>
        /// Flipped on every Menu state entry. When it becomes false, MenuButton returns to Main.
        /// </summary>
        bool isMenuOpen = false;
        /// <summary>
        /// Shared guard that keeps the menu, retire and help handlers from starting again while one
        /// of them is running.
        /// </summary>
        bool m_isClick = false;

        /// <summary>
        /// Base class for the states. The state value is fixed when the object is built.
        /// ChangeState calls StateOut on the old state and StateIn on the new one, and the
        /// controller's Update calls Update each frame.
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

            GameState state = GameState.None;
            protected GrammarButtonController context;
            public GameState State { get { return state; } }

            public SentenceGameStateBase(GrammarButtonController cxt, GameState st)
            {
                context = cxt;
                state = st;
            }

            public virtual void StateIn() { }
            public virtual void StateOut() { }
            public virtual void Update() { }
        }

        /// <summary>
        /// Stays null until Start's ChangeState(Wait). Update checks for null, but ChangeState and
        /// the click handlers read currentState.State directly, so they need Start to have reached
        /// that call.
        /// </summary>
        SentenceGameStateBase currentState = null;
        public SentenceGameStateBase CurrentState { get { return currentState; } }

        //デバッグ用ボタン
        void SetDebug()
        {
            //タイムアップ
            RectTransform back = Common.InterfaceButton.Make("timeUp", Common.InterfaceRectTransformType.UpperRight, new Vector2(-50, -150), new Vector2(100, 100), "timeUp");
            // Debug-only buttons added by Start when it does not show the data error popup. This
            // one is semi-transparent and, when clicked, moves the clock close to the limit.
            back.SetParent(transform, false);
            back.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            back.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Leaves five seconds on the clock. With a limit of 120 the clock becomes 115, so
                // the Main state crosses the 90-second mark and shows the warning icon, provided
                // the clock was still at or below 90.
                elapsedTime = limitTime - 5;
            });

            //ヒットオブジェクト
            Vector2 defaultHitObjSize = insertIconPrefab.GetComponent<RectTransform>().sizeDelta;
            // The label shows the height of the insert icon prefab. The minus and plus buttons
            // below share the captured defaultHitObjSize, so each press changes the same height by
            // one and applies it to every current icon, which also undoes the tripled height from
            // CreateInsertIcon.
            RectTransform HitObjbutton = Common.InterfaceButton.Make("hitObjDisp", Common.InterfaceRectTransformType.UpperLeft, new Vector2(150, -50), new Vector2(100, 100), defaultHitObjSize.y.ToString());
            HitObjbutton.SetParent(transform, false);
            HitObjbutton.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            HitObjbutton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Switches every icon's hit area between fully transparent and half-transparent
                // gray, so the drop zones can be seen.
                foreach (InsertIcon item in onInsertIconList)
                {
                    Image img = item.GetComponent<Image>();
                    Color col = Color.gray;
                    col.a = 0.5f;
                    if (img.color == Color.clear)
                    {
                        img.color = col;
                    }
                    else
                    {
                        img.color = Color.clear;
                    }
                }
            });

            RectTransform minus = Common.InterfaceButton.Make("minus", Common.InterfaceRectTransformType.UpperLeft, new Vector2(50, -50), new Vector2(100, 100), "-");
            minus.SetParent(transform, false);
            minus.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            minus.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Changes the shared captured size, updates the label and resizes all current
                // icons. The next question's icons are again created from the prefab.
                defaultHitObjSize.y -= 1;
                HitObjbutton.GetComponentInChildren<Text>().text = defaultHitObjSize.y.ToString();
                foreach (InsertIcon item in onInsertIconList)
                {
                    item.GetComponent<RectTransform>().sizeDelta = defaultHitObjSize;
                }
            });

            RectTransform plus = Common.InterfaceButton.Make("plus", Common.InterfaceRectTransformType.UpperLeft, new Vector2(250, -50), new Vector2(100, 100), "+");
            plus.SetParent(transform, false);
            plus.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            plus.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                defaultHitObjSize.y += 1;
                HitObjbutton.GetComponentInChildren<Text>().text = defaultHitObjSize.y.ToString();
                foreach (InsertIcon item in onInsertIconList)
                {
                    item.GetComponent<RectTransform>().sizeDelta = defaultHitObjSize;
                }
            });
        }

        // Use this for initialization
        void Start()
        {
            // Setup that runs once, before any state. It clears the results, picks the timer and
            // button set for the mode, loads and checks the questions, then either shows an error
            // popup that returns to Home, or shuffles the questions and starts the state machine.
            PD.Instance.GameResultClear();

            if (PD.Instance.isOrganization)
            {
                // Organization play stores the quota for this item in the game result.
                PD.Instance.GameResult.Noruma = DM.Instance.GetMiniGameQuotaOrg(PD.Instance.PlayGameInfo.smallItem.id);
            }

            if (PD.Instance.isDebugBuild)
            {
                // Debug builds start with an empty per-question statistics record and list, which
                // the Answer and Finish states fill.
                PD.Instance.statistics = new Statistics();
                PD.Instance.statisticsList = new List<Statistics>();
            }

            m_clearFilter = null;
            menuToggle.GetComponent<LayoutUGUIToggle>().onClick.AddListener(MenuButton_OnClick);
            // The menu toggle starts on. MenuSentenceGameState later sets isOn from isMenuOpen.
            menuToggle.GetComponentInChildren<Toggle>().isOn = true;

            m_helpButton.onClick.AddListener(HelpButton_OnClick);
            // The API component is added at runtime, so EndConnect and RetireConnect depend on
            // Start having run.
            isMiniGameApiData = gameObject.AddComponent<Project.Home.MiniGameApiData>();

            retireButton.onClick.AddListener(() =>
            {
                RetireButton_OnClick();
            });

            //On時の処理                
            if (PD.Instance.isOrganization && // added 構文ビルド作業パネル
                PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence && // added 構文ビルド作業パネル
                PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // added 構文ビルド作業パネル
            {
                // The scramble mode uses the lower panel: pause, period and question buttons with
                // their result marks hidden. Other modes attach pause and check to the header
                // buttons instead, so only one set of handlers exists.
                isButtonPeriod = false;
                isButtonQuestion = false;

                layoutLowerPanelPeriodButtonMaru.View.enabled = false;
                layoutLowerPanelPeriodButtonBatu.View.enabled = false;
                layoutLowerPanelQuestionButtonMaru.View.enabled = false;
                layoutLowerPanelQuestionButtonBatu.View.enabled = false;

                layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().Reset();
                layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().Reset();
                layoutLowerPanelPauseButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PauseButton_OnClick);

                layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswerPeriod_OnClick); // added 構文ビルド作業パネル
                layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswerQuestion_OnClick); // added 構文ビルド作業パネル
            }
            else
            {
                // Outside the scramble mode the answer is checked with a single button, and no end
                // mark is judged.
                pauseButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PauseButton_OnClick);
                answerButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CheckAnswer_OnClick);
            }

            // No forced expansion and zero spacing, so plates and spacers stack edge to edge.
            // CoResetField places icons over spacers by copying their world positions.
            VerticalLayoutGroup vlg = wordRect.GetComponent<VerticalLayoutGroup>();
            vlg.childForceExpandHeight = false;
            vlg.childForceExpandWidth = false;
            vlg.childAlignment = TextAnchor.MiddleCenter;
            vlg.spacing = 0;

            bool layoutLeftTimeAndPanelFlag = false; // added 構文ビルド作業パネル

            //お題を読む時間と１分くらいの余白を追加  
            if (PD.Instance.isOrganization &&
                PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                // In the scramble mode the limit is 30 seconds per question. syntaxBuildWork is
                // created if missing and its totals are cleared, and the total-time display starts
                // at 0.00.
                limitTime = 30;

                if (syntaxBuildWork == null)
                {
                    syntaxBuildWork = new SyntaxBuildWork();
                }
                syntaxBuildWork.m_LimitTime = limitTime;
                syntaxBuildWork.m_TotalQuestionNum = 0;
                syntaxBuildWork.m_TotalAnserTime = 0.0f;
                if (syntaxBuildWork.m_QuestionInfoList == null)
                {
                    syntaxBuildWork.m_QuestionInfoList = new List<SyntaxBuildWork.QuestionInfo>();
                }
                layoutTotalTimeIntegerNumber.SetNumber(0);
                layoutTotalTimeDecimalNumber.SetNumber(0);
                layoutCorrectAnswersNumber = 0;
                layoutLeftTimeAndPanelFlag = true; // added 構文ビルド作業パネル
            }
            else
            {
                // Other modes take the limit from MiniGameStart; that limit covers the whole game,
                // because elapsedTime carries over between questions there.
                limitTime = PD.Instance.MiniGameStart.limitTime;
            }

            layoutTotalTimeNumberBase.GetComponent<UguiInfoComponent>().View.enabled = layoutLeftTimeAndPanelFlag; // added 構文ビルド作業パネル
            layoutLowerPanelBase.GetComponent<UguiInfoComponent>().View.enabled = layoutLeftTimeAndPanelFlag; // added 構文ビルド作業パネル

            // The bar is set to the chosen limit, and the time-up text stays hidden until Finish.
            timebar.SetTime(limitTime);
            timesUpFnt.View.enabled = false;

            if (PD.Instance.isOrganization)
            {
                // Organization play replaces the item's level with the organization level before
                // the questions are loaded by level below.
                PD.Instance.PlayGameInfo.smallItem.level = DM.Instance.GetMiniGameLevelOrg(PD.Instance.PlayGameInfo.smallItem.id);

                Debug.Log("PlayData.Instance.PlayGameInfo.smallItem.id " + PD.Instance.PlayGameInfo.smallItem.id.ToString());
            }

            // All questions for the current level. A null or empty result, or any question whose
            // selectWordID has no word list, sends the player to the error popup.
            questionList = SCD.Instance().GetQuestionInfoByLevel(PD.Instance.PlayGameInfo.smallItem.level);

            if (PD.Instance.isOrganization && questionList != null)
            {
                syntaxBuildWork.m_TotalQuestionNum = questionList.Count;
                totalQuestionsNumber = syntaxBuildWork.m_TotalQuestionNum;
                // Organization play shows the total count once here. Later questions do not change
                // this text.
                layoutTotalQuestionsNumber.text = "/" + totalQuestionsNumber.ToString() + "問";
            }

            jpWordText.text = "";

            // Checks each specified block of each question. The inner and outer breaks stop at the
            // first block with a nonzero selectWordID that has no word list.
            var errorFlag = false;

            if (questionList == null)
            {
                errorFlag = true;
            }
            else if (questionList.Count == 0)
            {
                errorFlag = true;
            }
            else
            {
                for (int count = 0; count < questionList.Count; count++)
                {
                    for (int specifiedCount = 0; specifiedCount < questionList[count].specifiedList.Count; specifiedCount++)
                    {
                        var specified = questionList[count].specifiedList[specifiedCount];
                        if ((specified.selectWordID != 0) && (SCD.Instance().GetSelectWordInfoList(specified.selectWordID) == null))
                        {
                            errorFlag = true;
                            break;
                        }
                    }
                    if (errorFlag)
                    {
                        break;
                    }
                }
            }

            if (errorFlag)
            {
                // On data failure the popup's callback releases popups, marks which home page to
                // show (the organization top, or this category) and loads Home. No state is ever
                // entered in that case.
                PM.ShowErrorPopup("データの取得に失敗しました。", () => {
                    Release();

                    if (PD.Instance.isOrganization)
                    {
                        PD.Instance.isPageTopORG = true;
                    }
                    else
                    {
                        PD.Instance.isPageTop = PD.Instance.PlayGameInfo.category;
                    }
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }, null);
            }
            else
            {
                // A new list is made, so later Shuffle and RemoveAt calls change only this
                // controller's list. The order is randomized unless the random-question debug flag
                // is set.
                questionList = new List<QuestionByLevel>(questionList);
                if (!PD.Instance.isQuestRandomDebug)
                {
                    questionList.Shuffle();
                }

                // Must come before ChangeState(Wait). Wait moves to Question inside the same call,
                // and the Question state attaches a listener to m_clearFilter at once.
                CreateClearFilter();

                // Start finishes the Wait → Question transition synchronously here, so the first
                // question's setup begins within Start.
                ChangeState(SentenceGameStateBase.GameState.Wait);
                if (PD.Instance.isDebugBuild) {
                    if (!PD.Instance.isOrganization)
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

        // Update is called once per frame
        void Update()
        {
            //ドラッグ中の入れ替え処理  
            if (hasWordPlaceRect != null)
            {
                // While a plate is dragged, the top and bottom slots are handled here instead of
                // by pointer events. With n plates and n + 1 spacers, wordRect has 2n + 1
                // children: the top spacer is at index 0, the first plate at 1, the last plate at
                // 2n - 1 and the bottom spacer at 2n. For example, 3 plates give 7 children and
                // the last plate is at 5.
                GameObject firstDummyInserIcon = dummyInsertIconList.Find(x => x.transform.GetSiblingIndex() == 0);
                GrammarWordPlaceRect firstWord = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == 1);
                Vector2 firstDummyInserIconPos = firstDummyInserIcon.transform.position;

                GameObject lastDummyInserIcon = dummyInsertIconList.Find(x => x.transform.GetSiblingIndex() == wordRect.transform.childCount - 1);
                GrammarWordPlaceRect lastWord = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == wordRect.transform.childCount - 2);
                Vector2 lastDummyInserIconPos = lastDummyInserIcon.transform.position;

                Vector2 mousePosition = Vector3.zero;
                // With no touches and the mouse button up, the drag ended without a drop event.
                // The drag is force-ended and every plate's look is reset.
                if (Input.touchCount == 0)
                {
                    if (!Input.GetMouseButton(0))
                    {
                        hasWordPlaceRect.WordPlace_EndDrag(true);
                        wordPlaceRectList.ForEach(x => x.ResetPlate());
                        return;
                    }
                }

                // Touch input takes priority. Only the first touch is followed.
                mousePosition = (Input.touchCount == 0) ? (Vector2)Input.mousePosition : Input.GetTouch(0).position;

                // Each icon is told where the dragged object is, so it can show on which side the
                // insertion would happen.
                onInsertIconList.ForEach(x => x.SetLeftOrRightView((Vector2)hasWordPlaceRect.GetDragObjPosition()));


                // Pointer above the top spacer: the top slot is highlighted and remembered, so the
                // next drag callback moves the plate there. This is skipped when the dragged plate
                // is already first or the first plate is locked.
                if (mousePosition.y > firstDummyInserIconPos.y &&
                    hasWordPlaceRect.transform.GetSiblingIndex() != 1 &&
                    !firstWord.IsLock)
                {
                    lastEnterDummyInsertIcon = firstDummyInserIcon;
                    InsertIcon_Enable(firstDummyInserIcon);
                    InsertIcon_Disable(lastDummyInserIcon);
                }
                else if (mousePosition.y < lastDummyInserIconPos.y &&
                         hasWordPlaceRect.transform.GetSiblingIndex() != wordRect.transform.childCount - 2 &&
                         !lastWord.IsLock)
                {
                    lastEnterDummyInsertIcon = lastDummyInserIcon;
                    InsertIcon_Enable(lastDummyInserIcon);
                    InsertIcon_Disable(firstDummyInserIcon);
                }
                else
                {
                    // Between those limits, a raycast decides whether the pointer is over the top
                    // or bottom icon. These branches highlight the icon without setting
                    // lastEnterDummyInsertIcon; middle slots are handled by the icons' own enter
                    // and exit events.
                    PointerEventData cursor = new PointerEventData(EventSystem.current);
                    cursor.position = mousePosition;
                    List<RaycastResult> results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(cursor, results);
                    if (results.Exists(x => x.gameObject == dummyToInsertIcon[firstDummyInserIcon].gameObject) &&
                            hasWordPlaceRect.transform.GetSiblingIndex() != 1 &&
                            !firstWord.IsLock)
                    {
                        InsertIcon_Enable(firstDummyInserIcon);
                        InsertIcon_Disable(lastDummyInserIcon);
                    }
                    else if (results.Exists(x => x.gameObject == dummyToInsertIcon[lastDummyInserIcon].gameObject) &&
                             hasWordPlaceRect.transform.GetSiblingIndex() != wordRect.transform.childCount - 2 &&
                             !lastWord.IsLock)
                    {
                        InsertIcon_Enable(lastDummyInserIcon);
                        InsertIcon_Disable(firstDummyInserIcon);
                    }
                    else
                    {
                        InsertIcon_Disable(firstDummyInserIcon);
                        InsertIcon_Disable(lastDummyInserIcon);
                    }
                }

            }

            // The state update runs after the drag tracking, so a state change made during this
            // frame's drag handling is seen on the same frame.
            if (currentState != null) { currentState.Update();}
            // Runs once per Answer entry while isAnswer is false. It disables the plates' buttons,
            // locks their positions and gives every cell the Lock look.
            if (currentState != null && currentState.State == SentenceGameStateBase.GameState.Answer && !isAnswer)
            {
                isAnswer = true;
                foreach (GrammarWordPlaceRect placeRect in wordPlaceRectList)
                {
                    placeRect.SetBottonActive(false);
                    placeRect.SiblingLock();
                    GameObject content = placeRect.transform.Find("Viewport/Content").gameObject;
                    for (int i = 0; i < content.transform.childCount; i++)
                    {
                        content.transform.GetChild(i).GetComponentInChildren<GrammarWordPlace>().ChangePlate(GrammarWordPlace.PlateState.Lock, true);
                    }
                }

                // Puts wordRect after insertIconArea among their siblings, so the locked plates
                // are drawn above the icons and receive raycasts.
                int w = wordRect.transform.GetSiblingIndex();
                int i2 = insertIconArea.transform.GetSiblingIndex();
                if (w < i2)
                {
                    insertIconArea.transform.SetSiblingIndex(w);
                    wordRect.transform.SetSiblingIndex(i2);
                }
            }

            // Both conditions must hold: the animator must have finished one run, and more than 2
            // seconds must have passed. A 1.2-second animation therefore still stays until the
            // counter passes 2.0. Afterwards the per-question clock restarts and the next Question
            // begins.
            if (ansAnimObj != null) // 構文ビルド作業パネル
            {
                AnimatorStateInfo animInfo = ansAnimObj.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
                fAnserWaitCount += Time.deltaTime;
                if (animInfo.normalizedTime >= 1.0f && AnserWaitTime < fAnserWaitCount)
                {
                    Destroy(ansAnimObj);
                    elapsedTime = 0;
                    fAnserWaitCount = 0;
                    ChangeState(SentenceGameStateBase.GameState.Question);
                    ansPanel.SetActive(false);
                }
            }
        }

        private void FontUpdate()
        {
        }

        /// <summary>
        /// Remaining questions. In the scramble mode the Question state ends the game when this is
        /// 0 or less.
        /// </summary>
        public int GetQuestionNum()
        {
            return questionList.Count;
        }

        /// <summary>
        /// Builds one slot as a pair: a visible, initially transparent icon in insertIconArea, and
        /// an invisible spacer of the prefab size in wordRect. The pair is linked through
        /// dummyToInsertIcon, and the spacer goes into dummyInsertIconList. The caller adds the
        /// returned icon to onInsertIconList, which keeps the two lists' indices paired.
        /// </summary>
        InsertIcon CreateInsertIcon()
        {
            var InsertIconPlace = GameObject.Instantiate(insertIconPrefab);
            InsertIconPlace.SetParent(insertIconArea, false);

            var InsertIconImage = InsertIconPlace.GetComponent<Image>();
            InsertIconImage.enabled = true;
            InsertIconImage.raycastTarget = true;
            InsertIconImage.color = Color.clear;

            LayoutUGUIRuntime graphic = InsertIconPlace.GetComponentInChildren<LayoutUGUIRuntime>();
            graphic.SetActiveChildren(false);
            // The icon's graphics start hidden and not updating. CoInsertIcon_DragDrop refuses to
            // move a plate to a slot while this IsUpdate flag is false.
            graphic.IsUpdate = false;

            GameObject insertIconDummy = new GameObject("insertIconDummy");
            RectTransform insertIconDummyRect = insertIconDummy.AddComponent<RectTransform>();
            // The spacer takes the prefab size before the icon is enlarged, so the layout spacing
            // stays at the prefab height.
            insertIconDummyRect.sizeDelta = (InsertIconPlace.transform as RectTransform).sizeDelta;
            insertIconDummyRect.SetParent(wordRect.transform, false);

            dummyToInsertIcon[insertIconDummy] = InsertIconPlace.GetComponent<InsertIcon>();

            dummyInsertIconList.Add(insertIconDummy);

            // Only the hit area grows: a prefab 40 units high gives a 120-unit icon that is easier
            // to hit while the spacer stays at 40.
            InsertIconPlace.GetComponent<RectTransform>().sizeDelta = new Vector2((InsertIconPlace.transform as RectTransform).sizeDelta.x, (InsertIconPlace.transform as RectTransform).sizeDelta.y * 3);

            EventTrigger et = InsertIconPlace.AddComponent<EventTrigger>();
            var ey = new EventTrigger.Entry();
            ey.eventID = EventTriggerType.PointerEnter;
            ey.callback.AddListener((x) =>
            {
                InsertIcon_PointerEnter(insertIconDummy);
            });
            et.triggers.Add(ey);

            ey = new EventTrigger.Entry();
            ey.eventID = EventTriggerType.PointerExit;
            ey.callback.AddListener((x) =>
            {
                InsertIcon_PointerExit(insertIconDummy);
            });
            et.triggers.Add(ey);


            ey = new EventTrigger.Entry();
            //eventTriggerの実行タイプにDropを指定  
            ey.eventID = EventTriggerType.Drop;
            //eventTriggerの実行時に使うメソッドを指定  
            ey.callback.AddListener((eventBase) =>
            {
                // Dropping onto an icon only ends the drag state. The reorder already happened
                // during the drag, in CoInsertIcon_DragDrop.
                StartCoroutine(CoInsertIcon_Drop(eventBase, insertIconDummy));
            });
            et.triggers.Add(ey);

            return dummyToInsertIcon[insertIconDummy];
        }

        /// <summary>
        /// Returns at once. CoResetField runs over several frames and turns m_clearFilter off
        /// itself when it finishes.
        /// </summary>
        void ResetField()
        {
            StartCoroutine(CoResetField());
        }

        /// <summary>
        /// Destroys the previous question's icons, plates, spacers and padding, and clears the
        /// lists and the map that refer to them. Destroy takes effect at the end of the frame, so
        /// ShowQuestionText waits for the end of the frame before rebuilding.
        /// </summary>
        public void ClearObject()
        {
            foreach (InsertIcon icon in onInsertIconList)
            {
                Destroy(icon.gameObject);
            }

            foreach (GrammarWordPlaceRect wordPlaceRect in wordPlaceRectList)
            {
                Destroy(wordPlaceRect.gameObject);
            }

            foreach (GameObject dummy in dummyInsertIconList)
            {
                Destroy(dummy);
            }

            dummyToInsertIcon.Clear();

            dummyInsertIconList.Clear();

            wordPlaceRectList.Clear();
            onInsertIconList.Clear();

            foreach (Transform child in lockPreviewArea.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in dummyPlateArea.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Builds one question's field. It takes the next question, makes a plate and a following
        /// slot for each specified block, shuffles the unlocked plates around the locked ones, adds
        /// hidden padding and offsets, then over later frames orders the siblings, plays the entry
        /// animations and places the icons.
        /// </summary>
        IEnumerator CoResetField()
        {
            // 構文ビルドの場合は仕様が違うので

            if (PD.Instance.isOrganization &&
                PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                // In the scramble mode the end-mark buttons are cleared and made valid again for
                // the new question, and an exhausted list ends the game instead of building.
                isButtonPeriod = false;
                isButtonQuestion = false;

                layoutLowerPanelPeriodButtonMaru.View.enabled = false;
                layoutLowerPanelPeriodButtonBatu.View.enabled = false;
                layoutLowerPanelQuestionButtonMaru.View.enabled = false;
                layoutLowerPanelQuestionButtonBatu.View.enabled = false;

                layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().Reset();
                layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().Reset();
                layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
                layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);

                if ((questionList == null) || // 構文ビルドの場合はクイズデータが0個になった可能性がある
                    (questionList.Count == 0)) // 構文ビルドの場合はクイズデータが0個になった可能性がある
                {
                    ChangeState(SentenceGameStateBase.GameState.Finish); // タイムアップへ
                    yield break; // 打ち切り
                }
            }


            // Blocks input until the last line of this coroutine, which runs after every plate's
            // entry animation has started.
            m_clearFilter.SetActive(true);
            // Removing the head here is why GetQuestion, called just before, returns the question
            // being built.
            QuestionByLevel question = questionList[0];
            questionList.RemoveAt(0);

            isSelectQuestion = question;

            (wordRect.transform as RectTransform).offsetMin = Vector2.zero;
            (wordRect.transform as RectTransform).offsetMax = Vector2.zero;
            (lockPreviewArea.transform as RectTransform).offsetMin = Vector2.zero;
            (lockPreviewArea.transform as RectTransform).offsetMax = Vector2.zero;
            (insertIconArea.transform as RectTransform).offsetMin = Vector2.zero;
            (insertIconArea.transform as RectTransform).offsetMax = Vector2.zero;

            // Outside the scramble mode an empty list is refilled, in level order, from the data
            // manager, so questions never run out before the timer does.
            if (!(PD.Instance.isOrganization &&
                 PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                 PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE))
            {
                if (questionList.Count == 0)
                {
                    questionList = new List<QuestionByLevel>(SCD.Instance().GetQuestionInfoByLevel(PD.Instance.PlayGameInfo.smallItem.level));
                }
            }

            // If a word list is missing, the build stops. The question has already been removed,
            // and the filter stays active.
            foreach (QuestionByLevel.SpecifiedBlock specified in question.specifiedList)
            {
                if ((specified.selectWordID != 0) && (SCD.Instance().GetSelectWordInfoList(specified.selectWordID) == null))
                {
                    //読み込み失敗  
                    yield break;
                }
            }

            jpWordText.text = question.question;

            answerBlockList = question.answerList;
            plateCount = question.specifiedList.Count;
            advice = question.comment;

            // The answer blocks without punctuation, in order. Index i matches the i-th specified
            // block and the i-th plate from the top; for example "I", "like", "it", "." gives
            // three entries.
            List<QuestionByLevel.AnswerBlock> realAnswerBlockList = answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");


            // The first slot comes before any plate; each plate then adds the slot after it, so n
            // plates give n + 1 slots.
            onInsertIconList.Add(CreateInsertIcon());

            for (int i = 0; i < question.specifiedList.Count; i++)
            {
                QuestionByLevel.SpecifiedBlock specifiedBlock = question.specifiedList[i];

                // Each plate receives the controller's drag, drop and pointer callbacks, and its
                // copies are created under this controller.
                GrammarPageScrollRect wordPlaceRect = GameObject.Instantiate(wordPlaceRectPrefab).GetComponent<GrammarPageScrollRect>();
                wordPlaceRect.transform.SetParent(wordRect.transform, false);
                wordPlaceRect.SetClearFilter(m_clearFilter);
                wordPlaceRect.controller = this;
                GrammarWordPlaceRect wordPlaceRectScript = wordPlaceRect.GetComponent<GrammarWordPlaceRect>();
                wordPlaceRectScript.PointerDrag = new UnityEngine.Events.UnityAction<Vector3>(WordPlaceRect_Drag);
                wordPlaceRectScript.EndDrag = new UnityEngine.Events.UnityAction<GrammarWordPlaceRect, bool>(WordPlaceRect_EndDrag);
                wordPlaceRectScript.PointerEnter = new UnityEngine.Events.UnityAction<GrammarWordPlaceRect>(WordPlaceRect_PointerEnter);
                wordPlaceRectScript.PointerExit = new UnityEngine.Events.UnityAction<GrammarWordPlaceRect>(WordPlaceRect_PointerExit);
                wordPlaceRectScript.BeginDrag = new UnityEngine.Events.UnityAction<GrammarWordPlaceRect>(WordPlaceRect_BeginDrag);
                wordPlaceRectScript.Drop = new UnityEngine.Events.UnityAction<GrammarWordPlaceRect, PointerEventData>(WordPlaceRect_Drop);

                wordPlaceRectScript.controller = this;
                wordPlaceRectScript.SetCloneParentObj(this.transform.gameObject);

                if (specifiedBlock.isLock)
                {
                    wordPlaceRectScript.SiblingLock();
                }

                wordPlaceRectList.Add(wordPlaceRectScript);

                // A block with selectWordID 0 is a fixed word in a single cell. Its AnswerBlock
                // has both IDs set to 0, so the answer check compares the words without regard to
                // case.
                if (specifiedBlock.selectWordID == 0)
                {
                    GameObject wordPlace = GameObject.Instantiate(wordPlacePrefab);
                    wordPlace.SetParent(wordPlaceRect.content.gameObject, false);
                    QuestionByLevel.AnswerBlock answerBlock = new QuestionByLevel.AnswerBlock();
                    answerBlock.word = specifiedBlock.word;
                    answerBlock.selectWordID = 0;
                    answerBlock.correctID = 0;
                    GrammarWordPlace GrammarWordPlace = wordPlace.GetComponentInChildren<GrammarWordPlace>();
                    if (GrammarWordPlace != null)
                    {
                        GrammarWordPlace.FontUpdate();
                        wordPlaceRect.SetDefaultTextAreaSize(GrammarWordPlace.GetTextAreaSize());
                        GrammarWordPlace.answerBlock = answerBlock;
                        GrammarWordPlace.SetWordText(specifiedBlock.word);
                    }
                }
                else
                {
                    // A locked choice block shows only the correct word. correctID counts from 1,
                    // so correctID 2 selects optionalGroup[1].
                    List<Common.WordInfo> optionalGroup = SCD.Instance().GetSelectWordInfoList(specifiedBlock.selectWordID);
                    if (specifiedBlock.isLock)
                    {
                        GameObject wordPlace = GameObject.Instantiate(wordPlacePrefab);
                        wordPlace.SetParent(wordPlaceRect.content.gameObject, false);
                        QuestionByLevel.AnswerBlock answerBlock = new QuestionByLevel.AnswerBlock();

                        answerBlock.word = optionalGroup[realAnswerBlockList[i].correctID - 1].word;
                        answerBlock.selectWordID = specifiedBlock.selectWordID;
                        answerBlock.correctID = realAnswerBlockList[i].correctID;

                        wordPlace.GetComponentInChildren<GrammarWordPlace>().answerBlock = answerBlock;

                    }
                    else
                    {
                        // An unlocked choice block gets one cell per option in list order, with
                        // correctID j + 1 marking which option each cell holds.
                        for (int j = 0; j < optionalGroup.Count; j++)
                        {
                            GameObject wordPlace = GameObject.Instantiate(wordPlacePrefab);
                            wordPlace.SetParent(wordPlaceRect.content.gameObject, false);
                            QuestionByLevel.AnswerBlock answerBlock = new QuestionByLevel.AnswerBlock();
                            answerBlock.word = optionalGroup[j].word;
                            answerBlock.selectWordID = specifiedBlock.selectWordID;
                            answerBlock.correctID = j + 1;
                            wordPlace.GetComponentInChildren<GrammarWordPlace>().answerBlock = answerBlock;
                        }

                        // Options are repeated in a cycle until there are at least 5 cells and the
                        // cell count is a multiple of the option count. Two options stop at 6,
                        // three at 6, one at 5, and seven stay at 7.
                        int offset = 0;
                        while (wordPlaceRect.content.childCount < 5 || (wordPlaceRect.content.childCount % optionalGroup.Count != 0))
                        {
                            GameObject wordPlace = GameObject.Instantiate(wordPlacePrefab);

                            QuestionByLevel.AnswerBlock answerBlock = new QuestionByLevel.AnswerBlock();
                            answerBlock.word = optionalGroup[offset % optionalGroup.Count].word;
                            answerBlock.selectWordID = specifiedBlock.selectWordID;
                            answerBlock.correctID = offset % optionalGroup.Count + 1;

                            wordPlace.GetComponentInChildren<GrammarWordPlace>().answerBlock = answerBlock;
                            wordPlace.SetParent(wordPlaceRect.content.gameObject, false);
                            offset++;
                        }

                        // The last cell is moved to the front twice. For A, B, C, A, B, C this
                        // gives B, C, A, B, C, A, so the first option ends up at index 2.
                        if (wordPlaceRect.content.childCount != 0)
                        {
                            wordPlaceRect.content.GetChild(wordPlaceRect.content.childCount - 1).SetAsFirstSibling();

                            wordPlaceRect.content.GetChild(wordPlaceRect.content.childCount - 1).SetAsFirstSibling();
                        }

                        wordPlaceRectScript.SetBottonActive(true);

                    }
                }

                onInsertIconList.Add(CreateInsertIcon());
            }

            // Plates stay hidden while their order and offsets change. They become visible again
            // just before their entry animations.
            wordPlaceRectList.ForEach(x => x.IsVisible = false);

            // The unlocked plates in the original order are kept so the shuffle can be compared
            // with it. Locked plates and their indices are remembered, so they can go back to the
            // same places.
            List<GrammarWordPlaceRect> sortWordPlaceRectList = wordPlaceRectList.FindAll(x => !x.IsLock);
            List<GrammarWordPlaceRect> lockRect = new List<GrammarWordPlaceRect>();
            List<int> insertLockIndex = new List<int>();

            for (int i = 0; i < wordPlaceRectList.Count; i++)
            {
                if (wordPlaceRectList[i].IsLock)
                {
                    insertLockIndex.Add(i);
                    lockRect.Add(wordPlaceRectList[i]);
                }
            }

            // Only unlocked plates are shuffled. If the result equals the original order, the
            // first plate is swapped with one chosen at random from index 1 up to the count minus
            // one. With a single unlocked plate no swap is possible.
            wordPlaceRectList.RemoveAll(x => x.IsLock);
            wordPlaceRectList.Shuffle();

            bool isListMatch = true;
            for (int i = 0; i < wordPlaceRectList.Count; i++)
            {
                if (wordPlaceRectList[i].gameObject != sortWordPlaceRectList[i].gameObject)
                {
                    isListMatch = false;
                }
            }

            if (isListMatch)
            {
                int rand = UnityEngine.Random.Range(1, wordPlaceRectList.Count);
                if (wordPlaceRectList.Count > rand)
                {
                    GrammarWordPlaceRect buf = wordPlaceRectList[0];
                    wordPlaceRectList[0] = wordPlaceRectList[rand];
                    wordPlaceRectList[rand] = buf;
                }
            }

            // The locked indices are in increasing order, so each Insert puts a locked plate back
            // exactly where it was. For example, locks at 0 and 3 among 5 plates return to 0 and
            // 3.
            for (int i = 0; i < lockRect.Count; i++)
            {
                wordPlaceRectList.Insert(insertLockIndex[i], lockRect[i]);
            }

            List<GameObject> dummyObj = new List<GameObject>();
            // Padding count: 10 minus the real answer blocks, made even, with half placed above
            // and half below. Five blocks give 5, then 4: two pairs above and two below. More than
            // 10 blocks give a negative count and create nothing.
            int createNum = 10 - realAnswerBlockList.Count;
            if (createNum % 2 != 0)
            {
                createNum--;
            }

            Vector2 offsetMax = Vector2.zero;
            Vector2 offsetMin = Vector2.zero;
            Vector2 wordPlaceSize = (wordPlaceRectPrefab.transform as RectTransform).sizeDelta;
            Vector2 InsertIconSize = (insertIconPrefab.transform as RectTransform).sizeDelta;

            // Each pair of a hidden plate and a spacer adds its height to the offset. A plate 80
            // high and an icon 40 high with two pairs give offsetMax.y = -240 and offsetMin.y =
            // +240, which shrinks the areas by that much at the top and the bottom.
            for (int i = 0; i < createNum / 2; i++)
            {
                //ダミーのワードを作る  
                offsetMax.y -= wordPlaceSize.y;

                offsetMax.y -= InsertIconSize.y;
                GameObject g = GameObject.Instantiate(wordPlaceRectPrefab);

                GrammarWordPlaceRect rect = g.GetComponent<GrammarWordPlaceRect>();
                rect.isDummy = true;
                rect.gameObject.SetParent(wordRect, false);
                rect.transform.SetAsFirstSibling();
                g.SetActive(false);
                dummyObj.Add(rect.gameObject);

                GameObject insertIconDummy = new GameObject("insertIconDummy");
                RectTransform insertIconDummyRect = insertIconDummy.AddComponent<RectTransform>();
                insertIconDummyRect.sizeDelta = (insertIconPrefab.transform as RectTransform).sizeDelta;
                insertIconDummyRect.SetParent(wordRect.transform, false);
                insertIconDummyRect.SetAsFirstSibling();
                insertIconDummy.SetActive(false);
                dummyObj.Add(insertIconDummyRect.gameObject);
            }

            for (int i = 0; i < createNum / 2; i++)
            {
                //ダミーのワードを作る  
                offsetMin.y += wordPlaceSize.y;

                offsetMin.y += InsertIconSize.y;
                GameObject g = GameObject.Instantiate(wordPlaceRectPrefab);

                GrammarWordPlaceRect rect = g.GetComponent<GrammarWordPlaceRect>();
                rect.isDummy = true;
                rect.gameObject.SetParent(wordRect, false);
                rect.transform.SetAsLastSibling();
                g.SetActive(false);
                dummyObj.Add(rect.gameObject);

                GameObject insertIconDummy = new GameObject("insertIconDummy");
                RectTransform insertIconDummyRect = insertIconDummy.AddComponent<RectTransform>();
                insertIconDummyRect.sizeDelta = (insertIconPrefab.transform as RectTransform).sizeDelta;
                insertIconDummyRect.SetParent(wordRect.transform, false);
                insertIconDummyRect.SetAsLastSibling();
                insertIconDummy.SetActive(false);
                dummyObj.Add(insertIconDummyRect.gameObject);
            }

            // Locked plates take the Lock look right away. Their cells are not changed.
            for (int i = 0; i < wordPlaceRectList.Count; i++)
            {
                if (wordPlaceRectList[i].IsLock)
                {
                    wordPlaceRectList[i].ChangePlate(GrammarWordPlace.PlateState.Lock, false);
                }
            }

            // After one frame the same offsets are applied to all three areas, so icons, plates
            // and the lock preview area stay aligned.
            yield return null;
            (wordRect.transform as RectTransform).offsetMin = offsetMin;
            (wordRect.transform as RectTransform).offsetMax = offsetMax;
            (lockPreviewArea.transform as RectTransform).offsetMin = offsetMin;
            (lockPreviewArea.transform as RectTransform).offsetMax = offsetMax;
            (insertIconArea.transform as RectTransform).offsetMin = offsetMin;
            (insertIconArea.transform as RectTransform).offsetMax = offsetMax;

            // The padding objects leave wordRect, so during play wordRect holds only plates and
            // spacers, as the index arithmetic in Update requires.
            dummyObj.ForEach((x => x.SetParent(dummyPlateArea, false)));

            yield return null;

            // Reversing the list and then moving each plate to the front gives the pre-reverse
            // order on screen. For P0, P1, P2 the reversed list is P2, P1, P0; moving each to the
            // front leaves P0, P1, P2 at the top. The list itself stays reversed.
            wordPlaceRectList.Reverse();
            for (int i = 0; i < wordPlaceRectList.Count; i++)
            {
                wordPlaceRectList[i].transform.SetAsFirstSibling();
            }

            // Spacers then go to the even indices, which leaves the plates at the odd ones.
            int sibling = 0;
            foreach (GameObject item in dummyInsertIconList)
            {
                item.transform.SetSiblingIndex(sibling);
                sibling += 2;
            }

            wordPlaceRectList.ForEach(x => x.IsVisible = true);

            // Entry animations start in screen order, one frame apart. Unlocked plates animate
            // their first four cells.
            foreach (GrammarWordPlaceRect wordPlace in wordPlaceRectList.OrderBy(x => x.transform.GetSiblingIndex()))
            {
                if (!wordPlace.IsLock)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        StartCoroutine(wordPlace.PlayIndexPlateEnterAnim(i));
                    }
                }
                yield return null;
            }

            // Icons take their spacers' world positions. This depends on the lists' indices being
            // paired and on the layout having settled during the frames above.
            for (int i = 0; i < dummyInsertIconList.Count; i++)
            {
                onInsertIconList[i].transform.position = dummyInsertIconList[i].transform.position;
            }

            m_clearFilter.SetActive(false);
        }

        /// <summary>
        /// Builds a plate under parent that copies the first four cells of obj, taking over each
        /// cell's icon and answerBlock.
        /// </summary>
        GrammarWordPlaceRect CloneWordPlaceRect(GrammarWordPlaceRect obj, GameObject parent)
        {
            GrammarWordPlaceRect wordPlaceRect = GameObject.Instantiate(wordPlaceRectPrefab).GetComponent<GrammarWordPlaceRect>();

            //Answer画面のプレートプレビューを作成  
            RectTransform wordRect = obj.GetComponent<GrammarPageScrollRect>().content;
            wordPlaceRect.gameObject.SetParent(parent, false);

            GrammarPageScrollRect wordPlaceScrollRect = wordPlaceRect.GetComponent<GrammarPageScrollRect>();

            int count = 0;
            foreach (RectTransform wordPlace in wordRect)
            {
                var clone = wordPlace.GetComponentInChildren<GrammarWordPlace>();
                GrammarWordPlace clonePlace = GameObject.Instantiate(wordPlacePrefab).GetComponentInChildren<GrammarWordPlace>();

                clonePlace.SetIcon(clone.CurrentIcon);
                QuestionByLevel.AnswerBlock answerBlock = wordPlace.GetComponentInChildren<GrammarWordPlace>().answerBlock;
                clonePlace.answerBlock = answerBlock;

                // The GrammarWordPlace sits on a child of the prefab root, so the whole cell is
                // reparented through its parent.
                clonePlace.transform.parent.gameObject.SetParent(wordPlaceScrollRect.content.gameObject, false);

                count++;

                if (count == 4)
                {
                    break;
                }
            }

            return wordPlaceRect;
        }

        /// <summary>
        /// Creates one cell under parent with the source cell's answerBlock and icon.
        /// CoInsertIcon_DragDrop sets its position again after calling this.
        /// </summary>
        GrammarWordPlace CloneWordPlace(GrammarWordPlace wordPlace, GameObject parent)
        {
            GameObject boxParent = GameObject.Instantiate(wordPlacePrefab);
            boxParent.transform.position = wordPlace.transform.parent.position;
            boxParent.SetParent(parent, false);
            GrammarWordPlace clonePlace = boxParent.GetComponentInChildren<GrammarWordPlace>();
            clonePlace.answerBlock = wordPlace.answerBlock;
            clonePlace.SetIcon(wordPlace.CurrentIcon);
            return clonePlace;
        }

        void Release()
        {
            Common.PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");
        }

        /// <summary>
        /// Ends the game with the server. Outside organization play, the score times
        /// levelMagnification is sent along with the timeUp flag. Organization play sends nothing
        /// from here and stores the total time (integer * 100 + decimal, so 12 and 34 give 1234),
        /// the correct count and the question count. Only a successful call leaves the scene.
        /// </summary>
        IEnumerator EndConnect(int score, int timeUp = 0)
        {
            int totalScore = (int)(score * PD.Instance.MiniGameStart.levelMagnification);
            if (PD.Instance.isOrganization)
            {
                yield return isMiniGameApiData.MiniGameEndORG();

                if (isMiniGameApiData.isSuccess)
                {
                    Release();
                    PD.Instance.MiniGameEnd.score = score;
                    PD.Instance.MiniGameEnd.totalScore = (layoutTotalTimeIntegerNumber.Number * 100) + layoutTotalTimeDecimalNumber.Number;
                    PD.Instance.MiniGameEnd.correctNum = layoutCorrectAnswersNumber;
                    PD.Instance.MiniGameEnd.questionsNum = totalQuestionsNumber;
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
                }
            }
            else
            {
                yield return isMiniGameApiData.MiniGameEnd(PD.Instance.PlayGameInfo.smallItem.id, totalScore, timeUp);

                if (isMiniGameApiData.isSuccess)
                {
                    Release();
                    PD.Instance.MiniGameEnd.score = score;
                    PD.Instance.MiniGameEnd.totalScore = totalScore;
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// Creates a full-screen button with a transparent image once. Placed as the last sibling
        /// under the controller, it covers everything while active, and it starts inactive.
        /// </summary>
        void CreateClearFilter()
        {
            if (m_clearFilter == null)
            {
                m_clearFilter = new GameObject();
                m_clearFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);

                m_clearFilter.name = "clearFilter";
                Image img = m_clearFilter.AddComponent<Image>();
                img.color = new Color(0, 0, 0, 0);

                RectTransform rt = m_clearFilter.GetComponent<RectTransform>();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;

                m_clearFilter.AddComponent<Button>();

                m_clearFilter.transform.SetParent(this.transform, false);
                m_clearFilter.transform.SetAsLastSibling();

                m_clearFilter.SetActive(false);
            }
        }

        /// <summary>
        /// Creates one 25%-dark full-screen button. It is inserted at the given transform's sibling
        /// index, which moves that transform up by one, so the transform is drawn above the dimming
        /// and everything before it is dimmed.
        /// </summary>
        void CreateFilter(UnityEngine.Events.UnityAction action, Transform SetSiblingTransform)
        {
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();

                //親を固定  
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);

                m_blackFilter.name = "blackFilter";
                Image img = m_blackFilter.AddComponent<Image>();
                img.color = new Color(0, 0, 0, 0.25f);

                RectTransform rt = m_blackFilter.GetComponent<RectTransform>();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;

                Button button = m_blackFilter.AddComponent<Button>();
                button.onClick.AddListener(action);

                m_blackFilter.transform.SetParent(this.transform, false);
                m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex() + 0);
            }
        }

        /// <summary>
        /// Same overlay, but parented to the lower panel while keeping its world position, with its
        /// index taken from a lower-panel transform.
        /// </summary>
        void CreateFilterORG(UnityEngine.Events.UnityAction action, Transform SetSiblingTransform)
        {
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();


                //親を固定  
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);

                m_blackFilter.name = "blackFilter";
                Image img = m_blackFilter.AddComponent<Image>();
                img.color = new Color(0, 0, 0, 0.25f);

                RectTransform rt = m_blackFilter.GetComponent<RectTransform>();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;

                Button button = m_blackFilter.AddComponent<Button>();
                button.onClick.AddListener(action);

                m_blackFilter.transform.SetParent(this.layoutLowerPanelBase.transform, true);
                m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex() + 0);
            }
        }

        /// <summary>
        /// Destroys the overlay and clears the field, which allows the next CreateFilter call to
        /// make a new one.
        /// </summary>
        void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                GameObject.Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// ChangeState itself accepts Answer only from Main. This check also skips a repeated
        /// Answer request.
        /// </summary>
        void CheckAnswer_OnClick()
        {
            if (currentState.State != SentenceGameStateBase.GameState.Answer)
            {
                ChangeState(SentenceGameStateBase.GameState.Answer);
            }
        }

        // Checkアンサーボタンの「○」がタップされた時に実行されるメソッド(Question_Jr_P014)
        void CheckAnswerPeriod_OnClick()
        {
            // Records which end mark the player chose before Answer reads the flags. The pushed
            // button's look is kept, and the other button is made invalid.
            isButtonPeriod = true;
            isButtonQuestion = false;

            layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(false, false);

            // ○ボタン押下時にボタンの点滅(少しこれ見よがしに点滅させる為のもので、大した意味はない)
            periodButtonImage.sprite = periodPushButtonSprite;

            if (currentState.State != SentenceGameStateBase.GameState.Answer)
            {
                ChangeState(SentenceGameStateBase.GameState.Answer);
            }

            // The pushed sprite returns to the default after 0.4 seconds, whatever state follows.
            StartCoroutine(CheckAnswerPeriod_OnClickEnd());
        }

        // Checkアンサーボタンの「○」がタップされた時にボタンの表示を戻すのに使用するコルーチン
        private IEnumerator CheckAnswerPeriod_OnClickEnd()
        {
            yield return new WaitForSeconds(0.4f);

            periodButtonImage.sprite = periodDefaultButtonSprite;

            yield break;
        }

        // Checkアンサーボタンの「?」がタップされた時に実行されるメソッド(Question_Jr_P014)
        void CheckAnswerQuestion_OnClick()
        {
            isButtonPeriod = false;
            isButtonQuestion = true;

            layoutLowerPanelPeriodButton.GetComponent<LayoutUGUIButton>().SetValid(false, false);
            layoutLowerPanelQuestionButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);

            // ?ボタン押下時にボタンの点滅(少しこれ見よがしに点滅させる為のもので、大した意味はない)
            questionButtonImage.sprite = questionPushButtonSprite;

            if (currentState.State != SentenceGameStateBase.GameState.Answer)
            {
                ChangeState(SentenceGameStateBase.GameState.Answer);
            }

            StartCoroutine(CheckAnswerQuestion_OnClickEnd());
        }

        // Checkアンサーボタンの「?」がタップされた時にボタンの表示を戻すのに使用するコルーチン
        private IEnumerator CheckAnswerQuestion_OnClickEnd()
        {
            yield return new WaitForSeconds(0.4f);

            questionButtonImage.sprite = questionDefaultButtonSprite;

            yield break;
        }

        /// <summary>
        /// Pause is accepted only from Main or Pause. A press while paused builds a new Pause
        /// state, which sees the existing filter and returns to Main.
        /// </summary>
        public void PauseButton_OnClick()
        {
            ChangeState(SentenceGameStateBase.GameState.Pause);
        }

        /// <summary>
        /// Ignored while the retire, help or menu handlers hold m_isClick.
        /// </summary>
        public void MenuButton_OnClick()
        {
            if (!m_isClick)
            {
                ChangeState(SentenceGameStateBase.GameState.Menu);
            }
        }

        public Text GetQuestionText()
        {
            return jpWordText;
        }

        /// <summary>
        /// Reads the head of the remaining list. ShowQuestionText calls this before ResetField
        /// removes that head, so it returns the question about to be built.
        /// </summary>
        public string GetQuestion()
        {
            return questionList[0].question;
        }

        /// <summary>
        /// Called on every drag step. Once a slot has been entered and no move is running, the
        /// plate moves there during the drag, and the move's own checks decide whether it really
        /// happens.
        /// </summary>
        void WordPlaceRect_Drag(Vector3 pointer)
        {
            if (lastEnterDummyInsertIcon != null)
            {
                if ((!isMove))
                {
                    StartCoroutine(CoInsertIcon_DragDrop(null, lastEnterDummyInsertIcon));
                }
            }

        }

        /// <summary>
        /// Ends a drag. Plate buttons are reset; unless the end was forced, ending over the top or
        /// bottom slot still calls the drop handler. All slots are hidden, the plates go back above
        /// the icons, the drag reference is cleared and the slot icons stop catching raycasts.
        /// </summary>
        void WordPlaceRect_EndDrag(GrammarWordPlaceRect wordPlaceRect, bool isForced)
        {
            wordPlaceRectList.ForEach(x => x.ResetButton());
            wordPlaceRectList.ForEach(x => x.SetButtonEnable());

            if (lastEnterDummyInsertIcon != null)
            {
                if (!isForced &&
                (lastEnterDummyInsertIcon.transform.GetSiblingIndex() == 0 ||
                lastEnterDummyInsertIcon.transform.GetSiblingIndex() == wordRect.transform.childCount - 1))
                {
                    StartCoroutine(CoInsertIcon_Drop(null, lastEnterDummyInsertIcon));
                }
            }
            dummyInsertIconList.ForEach(x => InsertIcon_Disable(x));

            int w = wordRect.transform.GetSiblingIndex();
            int i2 = insertIconArea.transform.GetSiblingIndex();
            if (i2 > w)
            {
                insertIconArea.transform.SetSiblingIndex(w);
                wordRect.transform.SetSiblingIndex(i2);
            }

            hasWordPlaceRect = null;
            onInsertIconList.ForEach(x => x.RaycastTarget = true);
            foreach (GameObject insertIcon in dummyInsertIconList)
            {
                dummyToInsertIcon[insertIcon].GetComponent<Image>().raycastTarget = false;
            }

            if (m_clearFilter.activeInHierarchy)
            {
                m_clearFilter.SetActive(false);
            }
        }

        /// <summary>
        /// Starts a drag. Every plate's buttons are disabled and the selected cell is grayed. The
        /// two areas swap order so the icons are drawn above the plates, and each icon catches
        /// raycasts only where CheckInsertIconEnable allows a drop.
        /// </summary>
        void WordPlaceRect_BeginDrag(GrammarWordPlaceRect wordPlaceRect)
        {
            wordPlaceRectList.ForEach(x => x.SetButtonDisable());

            wordPlaceRect.GetSelectObject().GetComponentInChildren<GrammarWordPlace>().ChangePlate(GrammarWordPlace.PlateState.GrayOut, false);

            hasWordPlaceRect = wordPlaceRect;
            dragStartSiblingIndex = wordPlaceRect.transform.GetSiblingIndex();

            int w = wordRect.transform.GetSiblingIndex();
            int i = insertIconArea.transform.GetSiblingIndex();
            insertIconArea.transform.SetSiblingIndex(w);
            wordRect.transform.SetSiblingIndex(i);

            foreach (GameObject insertIconDummy in dummyInsertIconList)
            {
                dummyToInsertIcon[insertIconDummy].GetComponent<Image>().raycastTarget = CheckInsertIconEnable(insertIconDummy);
            }
        }

        /// <summary>
        /// Entering any plate hides the last highlighted slot, so a highlight does not stay visible
        /// over a plate.
        /// </summary>
        void WordPlaceRect_PointerEnter(GrammarWordPlaceRect wordPlaceRect)
        {
            if (lastEnterDummyInsertIcon != null)
            {
                InsertIcon_Disable(lastEnterDummyInsertIcon);
            }
        }

        /// <summary>
        /// Locked plates and the dragged plate keep their look; any other plate goes back to
        /// Default when the pointer leaves it.
        /// </summary>
        void WordPlaceRect_PointerExit(GrammarWordPlaceRect wordPlaceRect)
        {
            if (wordPlaceRect.IsLock)
            {
                return;
            }

            if (wordPlaceRect != hasWordPlaceRect)
            {
                wordPlaceRect.ChangePlate(GrammarWordPlace.PlateState.Default, false);
            }
        }

        /// <summary>
        /// A drop on a plate swaps the two areas back and then ends the drag through
        /// CoWordPlaceRect_Drop.
        /// </summary>
        void WordPlaceRect_Drop(GrammarWordPlaceRect wordPlaceRect, PointerEventData eventData)
        {
            int w = wordRect.transform.GetSiblingIndex();
            int i2 = insertIconArea.transform.GetSiblingIndex();
            insertIconArea.transform.SetSiblingIndex(w);
            wordRect.transform.SetSiblingIndex(i2);
            StartCoroutine(CoWordPlaceRect_Drop(wordPlaceRect, eventData));
        }

        IEnumerator CoWordPlaceRect_Drop(GrammarWordPlaceRect wordPlaceRect, PointerEventData eventData)
        {
            hasWordPlaceRect = null;
            m_clearFilter.SetActive(false);

            yield break;
        }

        /// <summary>
        /// Decides whether a slot may take the dragged plate. The spacer at index s lies between
        /// the plate at s - 1 and the plate at s + 1. The top slot is refused if the plate below it
        /// is locked, and the bottom slot if the plate above it is locked. A middle slot is refused
        /// when both neighbours are locked, or when a locked neighbour stands between it and the
        /// dragged plate. Slots next to the dragged plate are always refused: with the plate at 3,
        /// slots 2 and 4 would not move it.
        /// </summary>
        bool CheckInsertIconEnable(GameObject insertIconDummy)
        {
            if (hasWordPlaceRect == null)
            {
                return false;
            }

            bool result = true;

            int siblingIndex = insertIconDummy.transform.GetSiblingIndex();
            int upWordPlaceRectIndex = siblingIndex - 1;
            int downWordPlaceRectIndex = siblingIndex + 1;

            if (siblingIndex == 0)
            {
                GrammarWordPlaceRect downWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == downWordPlaceRectIndex);

                result = !downWordPlaceRect.IsLock;
            }
            else if (siblingIndex == wordRect.transform.childCount - 1)
            {
                GrammarWordPlaceRect upWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == upWordPlaceRectIndex);

                result = !upWordPlaceRect.IsLock;
            }
            else
            {
                GrammarWordPlaceRect upWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == upWordPlaceRectIndex);
                GrammarWordPlaceRect downWordPlaceRect = wordPlaceRectList.Find(x => x.transform.GetSiblingIndex() == downWordPlaceRectIndex);
                if (upWordPlaceRect.IsLock && downWordPlaceRect.IsLock)
                {
                    result = false;
                }
                else
                {
                    if (upWordPlaceRect.IsLock)//現時点で上のオブジェクトがlock状態かつ  
                    {
                        if (hasWordPlaceRect.transform.GetSiblingIndex() < upWordPlaceRectIndex)//ドラッグしているオブジェクトのインデックスが上のオブジェクトより小さい  
                        {
                            result = false;
                        }
                    }
                    if (downWordPlaceRect.IsLock)
                    {
                        if (hasWordPlaceRect.transform.GetSiblingIndex() > downWordPlaceRectIndex)
                        {
                            result = false;
                        }
                    }
                }
            }

            //もとの場所に戻す挿入口は非表示
            if (Mathf.Abs(siblingIndex - hasWordPlaceRect.transform.GetSiblingIndex()) == 1)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Ignored when there is no drag. The entered slot is remembered and all slots' raycast
        /// flags are recomputed for the current position before it is highlighted.
        /// </summary>
        void InsertIcon_PointerEnter(GameObject insertIconDummy)
        {
            if (hasWordPlaceRect == null)
            {
                return;
            }

            lastEnterDummyInsertIcon = insertIconDummy;

            foreach (GameObject insertIcon in dummyInsertIconList)
            {
                dummyToInsertIcon[insertIcon].GetComponent<Image>().raycastTarget = CheckInsertIconEnable(insertIcon);
            }
            InsertIcon_Enable(insertIconDummy);
        }

        /// <summary>
        /// The top and bottom slots keep their highlight when the pointer leaves, because Update
        /// manages them from the pointer position.
        /// </summary>
        void InsertIcon_PointerExit(GameObject insertIconDummy)
        {
            if (hasWordPlaceRect == null || insertIconDummy == null)
            {
                return;
            }

            int siblingIndex = Mathf.Abs(insertIconDummy.transform.GetSiblingIndex());

            if (siblingIndex == 0 || siblingIndex == wordRect.transform.childCount - 1)
            {
                return;
            }
            InsertIcon_Disable(insertIconDummy);
        }

        void InsertIcon_Enable(GameObject insertIconDummy)
        {
            dummyToInsertIcon[insertIconDummy].IconEnable(insertIconDummy.transform.position);
        }

        void InsertIcon_Disable(GameObject insertIconDummy)
        {
            dummyToInsertIcon[insertIconDummy].IconDisable();
        }

        /// <summary>
        /// Only ends the drag and lifts the input block. The order was already changed by
        /// CoInsertIcon_DragDrop.
        /// </summary>
        IEnumerator CoInsertIcon_Drop(BaseEventData eventBase, GameObject insertIconDummy)
        {
            hasWordPlaceRect = null;
            m_clearFilter.SetActive(false);

            yield break;
        }

        /// <summary>
        /// Moves the dragged plate into a slot and animates the others. For plates P0, P1, P2 at 1,
        /// 3, 5, moving P0 to the spacer at 6 and then putting the spacers back at 0, 2, 4, 6
        /// leaves P1, P2, P0 at 1, 3, 5. Locked plates are put back in place and hidden behind
        /// placeholders, the other plates move to their new places in moveTime, and then the layout
        /// takes over again.
        /// </summary>
        IEnumerator CoInsertIcon_DragDrop(BaseEventData eventBase, GameObject insertIconDummy)
        {
            if (hasWordPlaceRect == null)
            {
                yield break;
            }

            if (!dummyToInsertIcon[insertIconDummy].GetComponentInChildren<LayoutUGUIRuntime>().IsUpdate)
            {
                yield break;
            }

            // Blocks input and further moves until the last lines of this coroutine.
            isMove = true;
            m_clearFilter.SetActive(true);

            // Stores each plate's index in list order, so plates that moved can be found after the
            // reorder.
            List<int> moveBeforeIndex = new List<int>();
            wordPlaceRectList.ForEach(x => moveBeforeIndex.Add(x.transform.GetSiblingIndex()));

            hasWordPlaceRect.gameObject.transform.SetSiblingIndex(insertIconDummy.transform.GetSiblingIndex());
            int sibling = 0;
            foreach (GameObject insertIcon in dummyInsertIconList)
            {
                insertIcon.transform.SetSiblingIndex(sibling);
                sibling += 2;
            }

            List<GrammarWordPlaceRect> sortList;
            // Locked plates are repositioned one by one, from the bottom or the top depending on
            // the move's direction, and the spacers return to the even indices after each one.
            if (hasWordPlaceRect.transform.GetSiblingIndex() < insertIconDummy.transform.GetSiblingIndex())
            {
                sortList = wordPlaceRectList.FindAll(x => x.IsLock).OrderBy(x => x.transform.position.y).ToList<GrammarWordPlaceRect>();
            }
            else
            {
                sortList = wordPlaceRectList.FindAll(x => x.IsLock).OrderBy(x => -x.transform.position.y).ToList<GrammarWordPlaceRect>();
            }

            List<GrammarWordPlaceRect> lockWordPlaceRect = new List<GrammarWordPlaceRect>();
            foreach (GrammarWordPlaceRect sortRect in sortList)
            {
                if (sortRect.IsLock)
                {
                    lockWordPlaceRect.Add(sortRect);
                }

                sortRect.SetLockSiblingIndex();

                sibling = 0;
                foreach (GameObject insertIcon in dummyInsertIconList)
                {
                    insertIcon.transform.SetSiblingIndex(sibling);
                    sibling += 2;
                }
            }

            // A plate whose position changed loses its result icon from an earlier answer.
            for (int i = 0; i < wordPlaceRectList.Count; i++)
            {
                if (wordPlaceRectList[i].transform.GetSiblingIndex() != moveBeforeIndex[i])
                {
                    wordPlaceRectList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>().SetIcon(GrammarWordPlace.Icon.Non);
                }
            }

            // The layout group is turned off so the positions set below hold during the move.
            wordRect.GetComponent<VerticalLayoutGroup>().enabled = false;
            sortList = wordPlaceRectList.OrderBy(x => x.transform.GetSiblingIndex()).ToList();
            GrammarWordPlaceRect buf = hasWordPlaceRect;

            GrammarWordPlace clone = null;
            // A copy of the selected cell is created in previewArea and moved last, so it is drawn
            // on top. It is destroyed before the wait below.
            clone = CloneWordPlace(hasWordPlaceRect.GetSelectObject().GetComponentInChildren<GrammarWordPlace>(), previewArea);
            clone.transform.parent.SetAsLastSibling();
            clone.transform.parent.SetAsLastSibling();

            List<GameObject> lockWordPlaceDummyList = new List<GameObject>();
            // Each locked plate leaves wordRect and an empty placeholder takes its index, so the
            // moving plates cannot push it. Its position after the move is read from that
            // placeholder.
            foreach (GrammarWordPlaceRect lockSortRect in lockWordPlaceRect)
            {
                GameObject dummy = new GameObject("dummy");
                dummy.AddComponent<RectTransform>();
                dummy.SetParent(wordRect, false);
                dummy.transform.SetSiblingIndex(lockSortRect.transform.GetSiblingIndex());
                lockWordPlaceDummyList.Add(dummy);
                lockSortRect.gameObject.SetParent(lockPreviewArea, false);
            }

            // Plate positions from top to bottom. The i-th plate in the new sibling order moves to
            // the i-th position. The dragged plate and its copy jump there at once; the others
            // move in moveTime.
            movePosList = wordPlaceRectList.OrderBy(x => -x.transform.position.y).Select(x => x.transform.position).ToList<Vector3>();

            for (int i = 0; i < sortList.Count; i++)
            {
                sortList[i].SetButtonDisable();

                if (sortList[i].gameObject != buf.gameObject)
                {
                    StartCoroutine(sortList[i].CoMove(movePosList[i], moveTime));
                }
                else
                {
                    if (sortList[i].gameObject == buf.gameObject)
                    {
                        hasWordPlaceRect.gameObject.transform.position = movePosList[i];
                        clone.transform.parent.position = movePosList[i];
                        sortList[i].transform.position = movePosList[i];
                    }
                }
            }

            buf.IsVisible = false;
            buf.IsVisible = true;
            Destroy(clone.transform.parent.gameObject);
            // After the move, locked plates return to their placeholders' indices, the
            // placeholders are destroyed, and buttons, layout and input come back.
            yield return new WaitForSeconds(moveTime);

            for (int i = 0; i < lockWordPlaceRect.Count; i++)
            {
                lockWordPlaceRect[i].gameObject.SetParent(wordRect, false);
                lockWordPlaceRect[i].transform.SetSiblingIndex(lockWordPlaceDummyList[i].transform.GetSiblingIndex());
                Destroy(lockWordPlaceDummyList[i]);
            }

            lockWordPlaceRect.ForEach(x => x.IsVisible = true);
            sortList.ForEach(x => x.SetButtonEnable());

            wordRect.GetComponent<VerticalLayoutGroup>().enabled = true;

            isMove = false;
            m_clearFilter.SetActive(false);
        }

        /// <summary>
        /// 構文ビルドのデバッグ用ボタン
        /// </summary>
        private void SetDebug4SyntaxBuild()
        {
            // Debug button for the scramble mode. It works only in Main and sets isDebugSeikai
            // before entering Answer, so the answer coroutine first arranges the correct sentence.
            isDebugSeikai = false;
            //「構文ビルド」の正解ボタン
            RectTransform back = Common.InterfaceButton.Make("seikai", Common.InterfaceRectTransformType.UpperLeft, new Vector2(50, -204), new Vector2(100, 100), "正解");
            back.SetParent(transform, false);
            back.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            back.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("デバッグモード：構文ビルド：問題スキップ");
                if (currentState.State == SentenceGameStateBase.GameState.Main)
                {
                    isDebugSeikai = true;
                    ChangeState(SentenceGameStateBase.GameState.Answer);
                }
            }
            );
        }

        /// <summary>
        /// Pauses the timer and opens the retire confirmation. Confirming runs RetireConnect.
        /// Cancelling clears the guard, restarts the timer and closes the popup. If another popup
        /// is already open, only the guard is cleared.
        /// </summary>
        public void RetireButton_OnClick()
        {
            if (!m_isClick)
            {
                m_isClick = true;

                // ポップアップ表示中はタイマーとめる
                timebar.SetWaitFlag(true);

                if (!Project.Common.PopupManager.IsExistPopUp())
                {
                    Project.Common.PopupManager.GetSolvitra_StudyRetirePopup(null).GetComponent<Solvitra_PopupController>().DataRepair(
                        "学習を中断しますか?",
                        null,
                        null,
                        () =>
                        {
                            StartCoroutine(RetireConnect());
                        },
                        () =>
                        {
                            m_isClick = false;
                            timebar.SetWaitFlag(false);
                            Project.Common.PopupManager.ReleasePopup();
                        },
                        null,
                        "学習を続ける");

                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// Opens the how-to-play popup with a select sound when no popup is open. The guard is
        /// cleared right away, so it only prevents calls from inside the handler.
        /// </summary>
        public void HelpButton_OnClick()
        {
            if (!m_isClick)
            {
                m_isClick = true;

                if (!Project.Common.PopupManager.IsExistPopUp())
                {
                    Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);

                    Project.Common.PopupManager.GetHowToPlayPopup(12, true, null);

                    m_isClick = false;
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// Organization play returns to its home top without a server call. Other play reports the
        /// retire and leaves only if the call succeeds.
        /// </summary>
        IEnumerator RetireConnect()
        {
            if (PD.Instance.isOrganization)
            {
                Release();
                PD.Instance.isPageTopORG = true;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                yield return isMiniGameApiData.MiniGameRetire(PD.Instance.PlayGameInfo.smallItem.id);

                if (isMiniGameApiData.isSuccess)
                {
                    Release();
                    PD.Instance.isPageTop = PD.Instance.PlayGameInfo.category;
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// Returns None before the first state exists, so callers can read it at any time.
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
        /// Creates a new state object for each accepted change. Answer is accepted only from Main,
        /// and Pause and Menu only from Main or themselves. A refused request keeps the current
        /// state and calls no hooks. currentState is assigned before StateIn, so a StateIn that
        /// changes state again sees itself as the current state.
        /// </summary>
        void ChangeState(SentenceGameStateBase.GameState newState)
        {
            bool isChange = true;
            SentenceGameStateBase sentenceGameStateBase = null;
            switch (newState)
            {
                case SentenceGameStateBase.GameState.Wait:
                    {
                        sentenceGameStateBase = new WaitSentenceGameState(this);
                        break;
                    }
                case SentenceGameStateBase.GameState.Question:
                    sentenceGameStateBase = new QuestionSentenceGameState(this);
                    break;
                case SentenceGameStateBase.GameState.Main:
                    sentenceGameStateBase = new MainSentenceGameState(this);
                    break;
                case SentenceGameStateBase.GameState.Answer:
                    if (currentState.State == SentenceGameStateBase.GameState.Main)
                    {
                        sentenceGameStateBase = new AnswerSentenceGameState(this);
                    }
                    else
                    {
                        isChange = false;
                    }
                    break;
                case SentenceGameStateBase.GameState.Finish:
                    sentenceGameStateBase = new FinishSentenceGameState(this);
                    break;
                case SentenceGameStateBase.GameState.Pause:
                    if (currentState.State == SentenceGameStateBase.GameState.Main || currentState.State == SentenceGameStateBase.GameState.Pause)
                    {
                        sentenceGameStateBase = new PauseSentenceGameState(this);
                    }
                    else
                    {
                        isChange = false;
                    }
                    break;
                case SentenceGameStateBase.GameState.Menu:
                    if (currentState.State == SentenceGameStateBase.GameState.Main || currentState.State == SentenceGameStateBase.GameState.Menu)
                    {
                        sentenceGameStateBase = new MenuSentenceGameState(this);
                    }
                    else
                    {
                        isChange = false;
                    }
                    break;
                default:
                    sentenceGameStateBase = null;
                    break;
            }
            if (isChange)
            {
                if (currentState != null) { currentState.StateOut(); }
                currentState = sentenceGameStateBase;
                currentState.StateIn();
            }
        }

        /// <summary>
        /// Shows the next question. It clears the old field, increases the counter, sets the text,
        /// waits half a second unless the player tapped, builds the field and enters Main.
        /// </summary>
        public class QuestionSentenceGameState : SentenceGameStateBase
        {
            bool isSkip = false;
            public QuestionSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Question)
            {
            }

            public override void StateIn()
            {
                isSkip = false;
                // Tapping the input block during the first frames finishes the text display at
                // once and skips the half-second wait. The listener is removed before that wait
                // starts.
                context.m_clearFilter.GetComponent<Button>().onClick.AddListener(() => {
                    Common.TextControl C_TextControl = null;
                    C_TextControl = GameObject.Find("uGuiCanvas").GetComponent<Common.TextControl>();
                    C_TextControl.ForcePreview();
                    isSkip = true;
                });

                context.StartCoroutine(ShowQuestionText());
            }

            public override void StateOut()
            {
            }

            IEnumerator ShowQuestionText()
            {
                context.m_clearFilter.SetActive(true);

                // In the scramble mode, no remaining questions ends the game here. Normal mode
                // never gets here with an empty list, because CoResetField refills it.
                if (PD.Instance.isOrganization &&
                    PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                    PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE
                    && context.GetQuestionNum() <= 0) // 問題が0個になっちゃってないか？
                {
                    context.ChangeState(SentenceGameStateBase.GameState.Finish);
                    yield break;
                }
                context.ClearObject();

                // Waits until the end of the frame so ClearObject's deferred destroys are done
                // before the new field is built.
                yield return new WaitForEndOfFrame();

                //正解数を変更する  
                int check = int.Parse(context.correctNumber.text);
                // Adds one each time a question is shown, so the first question changes "0" to
                // "1". CorrectAnswer reads this value as its correct count.
                context.correctNumber.text = (check + 1).ToString();

                //日本語文を遅延表示したい場合はここから  
                Text jpText;
                jpText = context.GetQuestionText();
                jpText.text = context.GetQuestion();

                context.m_clearFilter.GetComponent<Button>().onClick.RemoveAllListeners();

                if (!isSkip)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                // ResetField returns at once. After one frame this state lifts the input block and
                // enters Main while the build coroutine may still run.
                context.ResetField();
                yield return null;


                context.m_clearFilter.SetActive(false);

                context.ChangeState(SentenceGameStateBase.GameState.Main);
                yield break;
            }
        }

        /// <summary>
        /// The playing state. Header controls and plate buttons are enabled, and the clock runs
        /// each frame until it reaches the limit.
        /// </summary>
        public class MainSentenceGameState : SentenceGameStateBase
        {
            public MainSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Main)
            {
            }

            public override void StateIn()
            {
                context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);
                context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(true);
                context.answerButton.GetComponent<LayoutUGUIButton>().SetValid(true);

                foreach (GrammarWordPlaceRect wordPlace in context.wordPlaceRectList)
                {
                    wordPlace.IsTextVisible = true;
                    wordPlace.IsPictgramVisible = true;
                    wordPlace.SetButtonEnable();
                }

                context.jpWordText.enabled = true;
                context.timebar.Reset();
            }

            /// <summary>
            /// Leaving Main disables the header controls and force-ends any drag, so no plate is
            /// left held in another state.
            /// </summary>
            public override void StateOut()
            {
                context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);
                context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                context.answerButton.GetComponent<LayoutUGUIButton>().SetValid(false);

                if (context.hasWordPlaceRect != null)
                {
                    context.hasWordPlaceRect.WordPlace_EndDrag(true);
                }
            }

            /// <summary>
            /// Outside the scramble mode, reaching the limit ends the game. The clamp makes that
            /// happen: with a limit of 60, 59.99 plus a 0.02 frame gives 60.01, which is clamped to
            /// 60, and on the next frame the two are equal, so Finish starts. The clock does not
            /// move while the timebar wait flag is set or while another state runs.
            /// </summary>
            public override void Update()
            {
                if (isUpdate4SyntaxBuild()) // added 構文ビルド作業パネル
                {
                    return;
                }

                if (context.elapsedTime <= context.limitTime)
                {
                    if (context.limitTime == context.elapsedTime)
                    {
                        context.ChangeState(SentenceGameStateBase.GameState.Finish);
                    }
                    else
                    {
                        if (!context.timebar.GetWaitFlag())
                        {
                            context.elapsedTime += Time.deltaTime;
                        }

                        if (context.elapsedTime > context.limitTime)
                        {
                            context.elapsedTime = context.limitTime;
                        }

                        //制限時間30秒を切ったら、残り30秒アイコンを表示する  
                        if ((context.preElapsedTime <= (context.limitTime - 30)) &&
                            ((context.limitTime - 30) <= context.elapsedTime) &&
                            !Common.ResourceAccessor.Exist("oth_time_limit_layout_root"))
                        {
                            context.StartCoroutine(ShowTimeLimitIcon(30));
                        }

                        context.preElapsedTime = context.elapsedTime;
                    }
                }
            }

            /// <summary>
            /// Loads the shared warning icon under the controller and removes it after 1 second. In
            /// the scramble mode it is moved under the lower panel placeholder and given the
            /// remaining time.
            /// </summary>
            IEnumerator ShowTimeLimitIcon(int remainTime)
            {
                GameObject obj = Common.ResourceAccessor.GetCommonPrefab("oth_time_limit_layout_root", context.gameObject.transform);

                CommonPartsController C_CommonPartsController = obj.GetComponent<Common.CommonPartsController>();

                if (PD.Instance.isOrganization &&
                    PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                    PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
                {
                    obj.SetParent(context.layoutLowerPanelRemainTimeDummy.gameObject, false);
                    C_CommonPartsController.SetTimeLimit(context.layoutLowerPanelRemainTimeDummy.gameObject, remainTime);
                }

                yield return new WaitForSeconds(1.0f);
                Common.ResourceAccessor.Clear("oth_time_limit_layout_root");
                yield break;
            }

            /// <summary>
            /// The scramble-mode clock runs the same steps but sends Answer at the limit, where the
            /// answer is forced wrong. Since the limit is 30 there, the warning test needs
            /// preElapsedTime at or below 0, which holds only while preElapsedTime is still 0.
            /// Returning true skips the normal-mode clock.
            /// </summary>
            private bool isUpdate4SyntaxBuild() // added 構文ビルド作業パネル
            {
                if (PD.Instance.isOrganization &&
                    PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence &&
                    PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
                {
                    if (context.elapsedTime <= context.limitTime)
                    {
                        if (context.limitTime == context.elapsedTime)
                        {
                            context.ChangeState(SentenceGameStateBase.GameState.Answer);
                        }
                        else
                        {
                            if (!context.timebar.GetWaitFlag())
                            {
                                context.elapsedTime += Time.deltaTime;
                            }

                            if (context.elapsedTime > context.limitTime)
                            {
                                context.elapsedTime = context.limitTime;
                            }

                            //制限時間30秒を切ったら、残り30秒アイコンを表示する  
                            if ((context.preElapsedTime <= (context.limitTime - 30)) &&
                                ((context.limitTime - 30) <= context.elapsedTime) &&
                                !Common.ResourceAccessor.Exist("oth_time_limit_layout_root"))
                            {
                                context.StartCoroutine(ShowTimeLimitIcon(30));
                            }

                            context.preElapsedTime = context.elapsedTime;
                        }
                    }

                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// The Menu state hides the plates and question text and disables plate buttons. Each entry
        /// flips isMenuOpen, so a second press, accepted from Menu, turns it false and MenuButton
        /// goes back to Main after 0.2 seconds.
        /// </summary>
        public class MenuSentenceGameState : SentenceGameStateBase
        {
            public MenuSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Menu)
            {

            }

            public override void StateIn()
            {
                //Menuボタン押下時に呼び出される。  
                context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);

                foreach (GrammarWordPlaceRect wordPlace in context.wordPlaceRectList)
                {
                    wordPlace.IsTextVisible = false;
                    wordPlace.IsPictgramVisible = false;
                    wordPlace.SetButtonDisable();
                }

                context.jpWordText.enabled = false;

                context.isMenuOpen = !context.isMenuOpen;
                context.menuToggle.GetComponent<Toggle>().isOn = context.isMenuOpen;

                context.StartCoroutine(MenuButton());

            }

            public override void StateOut()
            {
            }

            /// <summary>
            /// Holds m_isClick and makes the toggle invalid for 0.2 seconds. When the menu has been
            /// closed, it removes any overlay and returns to Main before the toggle becomes valid
            /// again.
            /// </summary>
            IEnumerator MenuButton()
            {
                if (!context.m_isClick)
                {
                    context.m_isClick = true;
                    context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false, true);

                    if (context.isMenuOpen)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.2f);
                        context.RemoveFilter();
                        context.ChangeState(SentenceGameStateBase.GameState.Main);
                    }

                    context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true, true);

                    context.m_isClick = false;

                }
            }

            /// <summary>
            /// Flips the menu flag, sets the toggle on and runs the same wait and return sequence,
            /// unless another handler holds the guard.
            /// </summary>
            void CloseMenu()
            {
                if (!context.m_isClick)
                {
                    context.isMenuOpen = !context.isMenuOpen;

                    context.menuToggle.GetComponent<Toggle>().isOn = true;

                    context.StartCoroutine(MenuButton());

                }
            }

        }

        /// <summary>
        /// Pause hides the plates and question text. The clock stops because only Main advances it.
        /// The first press creates a dim overlay with no click action; the second press finds the
        /// overlay, removes it and returns to Main.
        /// </summary>
        public class PauseSentenceGameState : SentenceGameStateBase
        {
            public PauseSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Pause)
            {
            }

            public override void StateIn()
            {
                SM.Instance.PlaySE(SM.AudioData.ButtonSelect);
                context.pauseButton.GetComponent<LayoutUGUIButton>().SetValid(true);
             
                foreach (GrammarWordPlaceRect wordPlace in context.wordPlaceRectList)
                {
                    wordPlace.IsTextVisible = false;
                    wordPlace.IsPictgramVisible = false;
                    wordPlace.SetButtonDisable();
                }
                context.jpWordText.enabled = false;
                

                if (context.m_blackFilter == null)
                {
                    context.menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false, false);
                    if (PD.Instance.isOrganization)
                    {
                        context.CreateFilterORG(() =>
                        {
                        }, context.layoutLowerPanelPauseButton.transform);
                    }
                    else
                    {
                        context.CreateFilter(() =>
                    {
                    }, context.pauseButton.transform);
                    }
                }
                else
                {
                    LayoutUGUIToggle pauseButton = context.menuToggle.GetComponent<LayoutUGUIToggle>();
                    pauseButton.SetValid(true, true);
                    context.RemoveFilter();
                    context.ChangeState(SentenceGameStateBase.GameState.Main);
                }

            }

            public override void StateOut()
            {
            }
        }

        /// <summary>
        /// Disables the header controls, starts the game music outside organization play and moves
        /// straight to Question. The coroutine runs up to its first yield inside StartCoroutine, so
        /// Wait is left within its own StateIn.
        /// </summary>
        public class WaitSentenceGameState : SentenceGameStateBase
        {
            public WaitSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Wait)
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
                if(!PD.Instance.isOrganization)
                {
                    SM.Instance.PlayBGM(SM.AudioData.MiniGame);
                }

                context.ChangeState(SentenceGameStateBase.GameState.Question);
                yield return null;
            }
        }

        /// <summary>
        /// Checks the answer: the scramble mode uses CoStateIn4SyntaxBuild and other modes use
        /// CoStateIn.
        /// </summary>
        public class AnswerSentenceGameState : SentenceGameStateBase
        {
            public AnswerSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Answer)
            {
            }

            public override void StateIn()
            {
                if (Project.Common.PlayData.Instance.isOrganization && // added 構文ビルド作業パネル
                  PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence && // added 構文ビルド作業パネル
                  PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) // added 構文ビルド作業パネル
                {
                    context.StartCoroutine(CoStateIn4SyntaxBuild()); // added 構文ビルド作業パネル
                }
                else // added 構文ビルド作業パネル
                {
                    context.StartCoroutine(CoStateIn());
                }
            }

            /// <summary>
            /// Plates are sorted by world y from the top, and the i-th plate is compared with the
            /// i-th answer block without punctuation. A choice plate must match both selectWordID
            /// and correctID; a fixed plate must match the word regardless of case. Each correct
            /// plate is locked, and one wrong plate makes the whole answer wrong. Icons are shown
            /// 0.2 seconds apart, so four plates take 0.8 seconds plus the final 0.4.
            /// </summary>
            IEnumerator CoStateIn()
            {
                context.m_clearFilter.SetActive(true);
                // Keeps Update from locking every plate: only the right ones are locked below.
                context.isAnswer = true;

                List<GrammarWordPlaceRect> sortList = context.wordPlaceRectList.OrderBy(x => -x.transform.position.y).ToList<GrammarWordPlaceRect>();

                bool isCorrect = true;

                List<QuestionByLevel.AnswerBlock> realAnswerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");

                for (int i = 0; i < sortList.Count; i++)
                {
                    GrammarWordPlace place = sortList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>();
                    QuestionByLevel.AnswerBlock block = place.answerBlock;

                    place.SetIcon(GrammarWordPlace.Icon.Incorrect);

                    //最初の一つ目のプレートが置かれたアニメの前にSEを再生する  
                    if (block.selectWordID != 0)
                    {
                        if (block.selectWordID == realAnswerBlockList[i].selectWordID)
                        {
                            place.SetIcon(GrammarWordPlace.Icon.Incorrect);
                            if (block.correctID == realAnswerBlockList[i].correctID)
                            {
                                SM.Instance.PlayOneShotSE(SM.AudioData.PlateCollect);
                                place.SetIcon(GrammarWordPlace.Icon.Correct);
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
                        if (block.word.ToLower() == realAnswerBlockList[i].word.ToLower())
                        {
                            SM.Instance.PlayOneShotSE(SM.AudioData.PlateCollect);
                            place.SetIcon(GrammarWordPlace.Icon.Correct);
                            sortList[i].SiblingLock();
                        }
                        else
                        {
                            isCorrect = false;
                        }
                    }

                    place.PlayIconAnim();

                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(0.4f);

                if (isCorrect)
                {
                    if (Project.Common.PlayData.Instance.isOrganization) //メッセージ情報設定追加
                    {
                        Project.Common.OrgGame og = new Project.Common.OrgGame();
                        og.Id = context.isSelectQuestion.id;
                        og.timeUp = 0;
                        og.Count = context.isErrorCount;
                        context.isErrorCount = 0;
                        Project.Common.PlayData.Instance.AddORGameInfo(og);

                        if (og.Count >= 2)
                        {
                            string answerStr1 = "";
                            context.answerBlockList.ForEach(x =>
                            {
                                answerStr1 += x.word + " ";
                            });
                            answerStr1 = answerStr1.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

                            Project.Common.OrgPlayError oge = new Project.Common.OrgPlayError();
                            oge.Id = context.isSelectQuestion.id;
                            oge.answerEn = answerStr1;
                            oge.answerJp = context.GetQuestionText().text;
                            oge.errorEn = "";
                            oge.errorJp = "";
                            oge.score = og.Count;
                            Project.Common.PlayData.Instance.GameResult.orgPlayError.Add(oge);
                        }
                    }

                    context.StartCoroutine(CorrectAnswer());
                }
                else
                {
                    // A wrong answer increases the try count and applies the time penalty. The
                    // plates already judged correct stay locked for the next try.
                    context.isErrorCount = context.isErrorCount + 1;
                    context.StartCoroutine(IncorrectAnswer());
                }
            }

            /// <summary>
            /// Plays the bonus sound three times, at about 0.12, 0.22 and 0.32 seconds.
            /// </summary>
            IEnumerator PlayBonusSound()
            {
                yield return new WaitForSeconds(0.12f);
                SM.Instance.PlayOneShotSE(SM.AudioData.SentenceBonus);

                yield return new WaitForSeconds(0.1f);
                SM.Instance.PlayOneShotSE(SM.AudioData.SentenceBonus);

                yield return new WaitForSeconds(0.1f);
                SM.Instance.PlayOneShotSE(SM.AudioData.SentenceBonus);
            }

            /// <summary>
            /// Shows the correct sentence, then scores the question. With a limit of 120 (12 per
            /// plate), 5 plates, an answer time of 20.5 and a counter of 3, the time bonus is (12 *
            /// 5 - 20.5) * 10 = 395, the correct bonus is 150 and the multiplier is 5, giving (395
            /// + 150) * 5 = 2725. A negative time bonus counts as 0. Animation type 2 is used for 6
            /// plates or fewer, 3 for more, and 4 when there is advice.
            /// </summary>
            IEnumerator CorrectAnswer()
            {
                string answerStr = "";
                context.answerBlockList.ForEach(x => { answerStr += x.word + " "; });

                int correctNum = int.Parse(context.correctNumber.text);

                GameObject answer = RA.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
                answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                int AnimType = context.plateCount <= 6 ? 2 : 3;

                if(!string.IsNullOrEmpty(context.advice))
                {
                    AnimType = 4;
                }

                //正解数が一つ上がるのを見せるのに1秒程度かかる、そのあいだに次の処理を実行する  
                yield return answer.GetComponent<AnswerEffect>().CorrectAnswerAdvice(correctNum, answerStr, context.GetQuestionText().text, context.advice, AnimType);
                int timeLimit = context.limitTime / 10;
                // The answer time is cut to one decimal place before use, so 20.57 becomes 20.5.
                double time = Math.Floor(context.answerTime * 10) / 10;
                
                int timeBonus = (int)((timeLimit * context.plateCount - time) * 10);
                if(timeBonus < 0)
                {
                    timeBonus = 0;
                }

                int correctBonus = correctNum * 50;

                int bonus = context.plateCount;

                int thisQuestionScore = (timeBonus + correctBonus) * bonus;
                UpdateScore(thisQuestionScore);

                context.StartCoroutine(PlayBonusSound());
                yield return answer.GetComponent<AnswerEffect>().ScoreBonus(timeBonus, correctBonus, bonus, 1.0f);

                //IEnumeratorのままでは待たずに最後まで処理される。（処理順が飛んだことに気づきにくい可能性あり）  
                RA.Clear("root_q_answer_layout_root");

                //デバッグ用のデータ集計
                if (PD.Instance.isDebugBuild)
                {
                    Statistics statistics = new Statistics();
                    statistics.question = answerStr;
                    statistics.score = thisQuestionScore;
                    statistics.missCount = PD.Instance.statistics.missCount;
                    statistics.answerTime = context.answerTime;
                    PD.Instance.statisticsList.Add(statistics);
                    PD.Instance.statistics = new Statistics();
                }

                // Only organization play restarts the clock for each question. Otherwise the time
                // left carries over to the next question.
                context.answerTime = 0.0f;
                if (PD.Instance.isOrganization)
                {
                    context.elapsedTime = 0.0f;
                }

                context.ChangeState(SentenceGameStateBase.GameState.Question);
            }

            /// <summary>
            /// Adds the penalty and clamps it to the limit. With a limit of 60, a clock at 57 and a
            /// 5-second penalty, the clock becomes 60, so the next Main update ends the game.
            /// Without that, play returns to Main with the plates still movable.
            /// </summary>
            IEnumerator IncorrectAnswer()
            {
                context.elapsedTime += PD.Instance.MiniGameStart.penaltySec;
                if (context.elapsedTime > context.limitTime)
                {
                    context.elapsedTime = context.limitTime;
                }

                GameObject answer = RA.GetPrefab("root_q_answer_layout_root", GameObject.Find("uGuiCanvas").transform);
                yield return answer.GetComponent<AnswerEffect>().Penalty(PD.Instance.MiniGameStart.penaltySec, 0.5f);
                RA.Clear("root_q_answer_layout_root");

                //デバッグ用のデータ集計
                if (PD.Instance.isDebugBuild)
                {
                    PD.Instance.statistics.missCount++;
                }

                context.m_clearFilter.SetActive(false);
                context.ChangeState(SentenceGameStateBase.GameState.Main);
            }

            /// <summary>
            /// Adds to the total, capped at 9,999,999. The counting coroutine starts when none is
            /// running; if one is running, it is stopped and its handle cleared instead.
            /// </summary>
            void UpdateScore(int addScore)
            {
                context.totalScore += addScore;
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
                    context.updateScoreCoroutine = null;
                }
            }

            /// <summary>
            /// Counts up to one second. The clamp makes the equality test end the loop exactly, and
            /// clearing the handle lets the next UpdateScore start a new run.
            /// </summary>
            IEnumerator CoUpdateScore(int addScore)
            {
                int dispNum = 0;
                float elapsedTime = 0;
                float lerpTime = 1.0f;

                while (true)
                {
                    elapsedTime += Time.deltaTime;
                    elapsedTime = Mathf.Min(elapsedTime, lerpTime);

                    Tween.Evaluate(Tween.EasingFunc.Linear, dispNum, context.totalScore, elapsedTime / lerpTime);

                    if (elapsedTime == lerpTime)
                    {
                        context.updateScoreCoroutine = null;
                        break;
                    }

                    yield return null;
                }

                yield break;
            }

            public override void StateOut()
            {
            }

            // added 構文ビルド作業パネル
            IEnumerator CoSeikai4SyntaxBuild(bool isIconNon)
            {
                List<bool> isSort = new List<bool>();
                for (int i = 0; i < context.wordPlaceRectList.Count; ++i)
                {
                    isSort.Add(false);
                }

                List<GrammarWordPlaceRect> sortWordPlaceRectList = new List<GrammarWordPlaceRect>();

                List<QuestionByLevel.AnswerBlock> tmpAnswerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != ".");

                for (int i = 0; i < tmpAnswerBlockList.Count; i++)
                {
                    bool breakFlag = false;

                    for (int j = 0; j < context.wordPlaceRectList.Count; j++)
                    {
                        if (isSort[j])
                        {
                            continue;
                        }

                        QuestionByLevel.AnswerBlock tmp = context.wordPlaceRectList[j].GetSelectObject().GetComponentInChildren<GrammarWordPlace>().answerBlock;

                        if (tmpAnswerBlockList[i].selectWordID != 0)
                        {
                            if (tmpAnswerBlockList[i].selectWordID != tmp.selectWordID) // 正解のプレートと同じ選択肢IDかどうかを判定
                            {
                                continue;
                            }

                            List<Common.WordInfo> optionalGroup = SCD.Instance().GetSelectWordInfoList(tmpAnswerBlockList[i].selectWordID);
                            int childCount = context.wordPlaceRectList[j].GetComponentInChildren<GrammarPageScrollRect>().content.childCount;

                            // 選択肢としてあるもの（リンゴとかバナナ）の中でと正解文に当てはまる選択肢文字列（リンゴ）が同じである配列番号を検知
                            int anserCorrectIDIndex = -1;
                            int anserCorrectIDCenter = -1;
                            Debug.Log("childCount=" + childCount);
                            for (int count = 0; count < optionalGroup.Count; count++)
                            {
                                if (tmpAnswerBlockList[i].word == optionalGroup[count].word)
                                {
                                    if (childCount != 1)
                                    {
                                        anserCorrectIDIndex = count;
                                        anserCorrectIDCenter = (optionalGroup.Count / 2);
                                        break;
                                    }
                                    else // plate数１の場合（例：（食事の前） 10:（　）　←　plateが1個）　は别処理とします 
                                    {
                                        anserCorrectIDIndex = count;
                                        anserCorrectIDCenter = 0;
                                        break;
                                    }
                                }
                            }

                            if (-1 == anserCorrectIDIndex)
                            {
                                Debug.Log("選択可能な単語ブロックの正解番号が見つからなかった！");
                            }
                            else if (childCount != 1)
                            {
                                for (int k = 0; k < optionalGroup.Count; k++)
                                {
                                    // Option k is placed at slot k, with the correct word at the
                                    // middle and wraparound at both ends. For options A, B, C, D
                                    // with the correct word A: the center is 2 and k = 0..3 gives
                                    // indices -2, -1, 0, 1, which wrap to 2, 3, 0, 1, so the cells
                                    // become C, D, A, B with A in the middle. Cells before the
                                    // middle are aligned right, cells after it left.
                                    int optionalGroupIndex = (anserCorrectIDIndex) + k - anserCorrectIDCenter;

                                    // 配列番号の折り返し処理
                                    if (optionalGroupIndex < 0)
                                    {
                                        optionalGroupIndex = optionalGroup.Count + optionalGroupIndex;
                                    }
                                    else if (optionalGroup.Count <= optionalGroupIndex)
                                    {
                                        optionalGroupIndex = optionalGroupIndex - optionalGroup.Count;
                                    }


                                    for (int l = 0; l < optionalGroup.Count; l++)
                                    {
                                        GrammarWordPlace grammarWordPlace = context.wordPlaceRectList[j].GetComponentInChildren<GrammarPageScrollRect>().content.GetChild(l).GetComponentInChildren<GrammarWordPlace>();
                                        if (optionalGroup[optionalGroupIndex].word == grammarWordPlace.answerBlock.word) // 正解文を中心に複数個ある選択可能な単語ブロックを探索
                                        {
                                            // scrollRectの上に配置するとき
                                            if (anserCorrectIDCenter > k) // anserCorrectIDの中心(anserCorrectIDCenter)より、中間点が小さかったら (上に配置)
                                            {
                                                grammarWordPlace.SetWordTextAnchor(TextAnchor.MiddleRight);
                                            }
                                            // scrollRectの下に配置するとき
                                            else if (anserCorrectIDCenter < k) // anserCorrectIDの中心(anserCorrectIDCenter)より、中間点が高かったら (下に配置)
                                            {
                                                grammarWordPlace.SetWordTextAnchor(TextAnchor.MiddleLeft);
                                            }
                                            // scrollRectの中央に配置するとき
                                            else
                                            {
                                                grammarWordPlace.SetWordTextAnchor(TextAnchor.MiddleCenter);
                                            }

                                            context.wordPlaceRectList[j].GetComponentInChildren<GrammarPageScrollRect>().content.GetChild(l).SetSiblingIndex(k);
                                            break;
                                        }
                                    }
                                }
                            }

                            sortWordPlaceRectList.Add(context.wordPlaceRectList[j]);
                            isSort[j] = true;
                            breakFlag = true;
                            break;

                        }
                        else if (tmpAnswerBlockList[i].word.ToLower() == tmp.word.ToLower())
                        {
                            sortWordPlaceRectList.Add(context.wordPlaceRectList[j]);
                            isSort[j] = true;
                            breakFlag = true;
                            break;
                        }
                    }

                    if (false == breakFlag)
                    {
                        Debug.Log("正解と同じ単語ブロックが見つからなかった！");
                    }
                }

                for (int i = 0; i < sortWordPlaceRectList.Count; i++)
                {
                    sortWordPlaceRectList[i].transform.SetSiblingIndex((i * 2) + 1);
                }
                for (int i = 0; i < context.dummyInsertIconList.Count; i++)
                {
                    context.dummyInsertIconList[i].transform.SetSiblingIndex(i * 2);
                }

                for (int i = 0; i < sortWordPlaceRectList.Count; i++)
                {
                    sortWordPlaceRectList[i].SiblingLock();
                }

                // 構文ビルド用：スクロールバーを中央に持ってくるには1frame待つ必要がある。
                yield return new WaitForEndOfFrame();

                for (int i = 0; i < sortWordPlaceRectList.Count; i++)
                {
                    GrammarWordPlace place = sortWordPlaceRectList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>();
                    QuestionByLevel.AnswerBlock block = place.answerBlock;

                    place.SetIconView(true);
                    place.SetIcon(GrammarWordPlace.Icon.Incorrect);

                    if (block.selectWordID != 0)
                    {
                        if (block.selectWordID == tmpAnswerBlockList[i].selectWordID)
                        {
                            block.correctID = tmpAnswerBlockList[i].correctID;
                            block.word = tmpAnswerBlockList[i].word;
                            if (isIconNon)
                            {
                                place.SetIcon(GrammarWordPlace.Icon.Non);
                            }

                        }
                    }
                    else
                    {
                        if (block.word.ToLower() == tmpAnswerBlockList[i].word.ToLower())
                        {
                            if (isIconNon)
                            {
                                place.SetIcon(GrammarWordPlace.Icon.Non);
                            }

                        }
                    }

                    place.PlayIconAnim();
                }

                string tempAnswerStr = "";
                context.answerBlockList.ForEach(x => { tempAnswerStr += x.word + " "; });
                tempAnswerStr = tempAnswerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                tempAnswerStr = tempAnswerStr.TrimEnd();
                Debug.Log("デバッグモード用：tempAnswerStr = " + tempAnswerStr);
                // The end-mark flag is set from the last character of the correct sentence, so the
                // debug answer also counts as a correct period or question-mark choice.
                if (tempAnswerStr.EndsWith("."))
                {
                    context.isButtonPeriod = true;
                }
                else if (tempAnswerStr.EndsWith("?"))
                {
                    context.isButtonQuestion = true;
                }
            }

            // added 構文ビルド作業パネル
            IEnumerator CoStateIn4SyntaxBuild()
            {
                context.m_clearFilter.SetActive(true);
                // Also lets the controller's Update lock every plate on its next frame while this
                // state is active.
                context.isAnswer = false;


                if (context.isDebugSeikai)
                {
                    Debug.Log("デバッグモードの「正解」ボタンが押下！");
                    yield return context.StartCoroutine(CoSeikai4SyntaxBuild(true));
                    context.isDebugSeikai = false;
                }


                string anserText = ""; // added 構文ビルド作業パネル

                List<GrammarWordPlaceRect> sortList = context.wordPlaceRectList.OrderBy(x => -x.transform.position.y).ToList<GrammarWordPlaceRect>();

                bool isCorrect = true;

                int countSoundEffect = 0; // added 構文ビルド作業パネル
                List<QuestionByLevel.AnswerBlock> realAnswerBlockList = context.answerBlockList.FindAll(x => x.word != "," && x.word != "?" && x.word != "."); // added for support 構文ビルド

                for (int i = 0; i < sortList.Count; i++)
                {
                    anserText += sortList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>().answerBlock.word + " "; // added 構文ビルド作業パネル

                    GrammarWordPlace place = sortList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>();
                    QuestionByLevel.AnswerBlock block = place.answerBlock;

                    place.SetIconView(true); // added 構文ビルド作業パネル
                    place.SetIcon(GrammarWordPlace.Icon.Incorrect);

                    //最初の一つ目のプレートが置かれたアニメの前にSEを再生する  
                    if (block.selectWordID != 0)
                    {
                        if (block.selectWordID == realAnswerBlockList[i].selectWordID)
                        {
                            place.SetIcon(GrammarWordPlace.Icon.Incorrect);
                            if (block.correctID == realAnswerBlockList[i].correctID)
                            {
                                if (countSoundEffect == 0)
                                {
                                    countSoundEffect++;
                                    SM.Instance.PlayOneShotSE(SM.AudioData.PlateCollect); // changed 構文ビルド用に効果音を「SentenceIcon」から「PlateCollect」に変更要望有
                                }

                                place.SetIcon(GrammarWordPlace.Icon.Correct);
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
                        if (block.word.ToLower() == realAnswerBlockList[i].word.ToLower())
                        {
                            if (countSoundEffect == 0)
                            {
                                countSoundEffect++;
                                SM.Instance.PlayOneShotSE(SM.AudioData.PlateCollect);
                            }
                            place.SetIcon(GrammarWordPlace.Icon.Correct);
                            sortList[i].SiblingLock();
                        }
                        else
                        {
                            isCorrect = false;
                        }
                    }
                }

                // Time-out answers are wrong even when every plate matches.
                if (context.limitTime == context.elapsedTime) // 時間切れを強制的にバツにしている
                {
                    isCorrect = false;
                }

                anserText = anserText.TrimEnd(); // added 構文ビルド作業パネル

                // The mark is added only when exactly one flag is set: "this is a pen" with the
                // period chosen becomes "this is a pen.". With no choice, nothing is added.
                if (context.isButtonPeriod && !context.isButtonQuestion)
                {
                    anserText += ".";
                }
                else if (!context.isButtonPeriod && context.isButtonQuestion)
                {
                    anserText += "?";
                }

                string tempAnswerStr = "";
                context.answerBlockList.ForEach(x => { tempAnswerStr += x.word + " "; });
                tempAnswerStr = tempAnswerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                tempAnswerStr = tempAnswerStr.TrimEnd();
                Debug.Log("tempAnswerStr = " + tempAnswerStr);

                // The correct sentence's final character decides the mark. The matching button
                // shows a circle; the other button shows a cross and makes the answer wrong. With
                // no button chosen, no mark is shown and the result does not change.
                if (tempAnswerStr.EndsWith("."))
                {
                    if (context.isButtonPeriod)
                    {
                        context.layoutLowerPanelPeriodButtonMaru.View.enabled = true;
                        context.layoutLowerPanelPeriodButtonMaru.View.StartAnimIn();

                    }
                    else if (context.isButtonQuestion)
                    {
                        context.layoutLowerPanelQuestionButtonBatu.View.enabled = true;
                        context.layoutLowerPanelQuestionButtonBatu.View.StartAnimIn();

                        isCorrect = false;
                    }
                }
                else if (tempAnswerStr.EndsWith("?"))
                {
                    if (context.isButtonQuestion)
                    {
                        context.layoutLowerPanelQuestionButtonMaru.View.enabled = true;
                        context.layoutLowerPanelQuestionButtonMaru.View.StartAnimIn();
                    }
                    else if (context.isButtonPeriod)
                    {
                        context.layoutLowerPanelPeriodButtonBatu.View.enabled = true;
                        context.layoutLowerPanelPeriodButtonBatu.View.StartAnimIn();

                        isCorrect = false;
                    }
                }

                SyntaxBuildSaveResultInfo(isCorrect, anserText);

                if (isCorrect)
                {
                    for (int i = 0; i < sortList.Count; i++)
                    {
                        sortList[i].GetSelectObject().GetComponentInChildren<GrammarWordPlace>().SetIcon(GrammarWordPlace.Icon.Non);
                    }
                }

                yield return new WaitForSeconds(0.4f);

                // This mode always records an error entry, including correct answers, together
                // with the result, the typed sentence and answerTime. og.Count is taken before the
                // increment below, so the first answer records 0 and the second 1.
                if (Project.Common.PlayData.Instance.isOrganization) //メッセージ情報設定追加
                {
                    Project.Common.OrgGame og = new Project.Common.OrgGame();
                    og.Id = context.isSelectQuestion.id;
                    og.timeUp = 0;
                    og.Count = context.isErrorCount;
                    Project.Common.PlayData.Instance.AddORGameInfo(og);
                    {
                        string answerStr1 = "";
                        context.answerBlockList.ForEach(_x =>
                        {
                            answerStr1 += _x.word + " ";
                        });
                        answerStr1 = answerStr1.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");

                        Project.Common.OrgPlayError oge = new Project.Common.OrgPlayError();
                        oge.Id = context.isSelectQuestion.id;
                        oge.answerEn = answerStr1;
                        oge.answerJp = context.GetQuestionText().text;
                        oge.errorEn = "";
                        oge.errorJp = "";
                        oge.score = og.Count;
                        oge.crrect = isCorrect;

                        oge.isString = anserText;
                        oge.time = context.answerTime;

                        Project.Common.PlayData.Instance.GameResult.orgPlayError.Add(oge);
                    }
                }

                context.isErrorCount++;
                if (isCorrect)
                {
                    // These coroutines only show the result. Update removes the animation and
                    // moves to the next question.
                    context.StartCoroutine(CorrectAnswer4SyntaxBuild());
                }
                else
                {
                    context.StartCoroutine(IncorrectAnswer4SyntaxBuild());
                }
            }

            // added 構文ビルド作業パネル
            IEnumerator CorrectAnswer4SyntaxBuild()
            {
                context.ansAnimObj = GameObject.Instantiate(context.correctAnimPrefab);
                context.ansAnimObj.transform.SetParent(context.ansAnimObjParent.transform, false);
                Animator animator = context.ansAnimObj.GetComponentInChildren<Animator>();
                animator.Update(Time.deltaTime);
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0); // 0:Layer番号

                context.ansPanel.SetActive(true);

                string answerStr = "";
                context.answerBlockList.ForEach(x => { answerStr += x.word + " "; });
                answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                context.ansText.lineSpacing = 0.7f;
                context.ansText.text = answerStr;

                context.timebar.SetWaitFlag(true);

                yield return new WaitForSeconds(animInfo.length);
                context.layoutCorrectAnswersNumber = context.layoutCorrectAnswersNumber + 1;
            }

            /// <summary>
            /// Same display with the incorrect animation. The correct count stays the same.
            /// </summary>
            IEnumerator IncorrectAnswer4SyntaxBuild()
            {
                context.ansAnimObj = GameObject.Instantiate(context.incorrectAnimPrefab);
                context.ansAnimObj.transform.SetParent(context.ansAnimObjParent.transform, false);
                Animator animator = context.ansAnimObj.GetComponentInChildren<Animator>();
                animator.Update(Time.deltaTime);
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);

                context.ansPanel.SetActive(true);
                string answerStr = "";
                context.answerBlockList.ForEach(x => { answerStr += x.word + " "; });
                answerStr = answerStr.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                context.ansText.lineSpacing = 0.7f;
                context.ansText.text = answerStr;

                context.timebar.SetWaitFlag(true);
                int correctNum = int.Parse(context.correctNumber.text);
                yield return new WaitForSeconds(animInfo.length);
            }

            // added 構文ビルド作業パネル
            void UpdateTime4SyntaxBuild(float addTime)
            {
                float f_addTime = addTime * 100;

                context.totalTime += f_addTime;
                if (context.totalTime > 99999)
                {
                    context.totalTime = 99999;
                }

                if (context.updateTimeCoroutine == null)
                {
                    context.updateTimeCoroutine = context.StartCoroutine(CoUpdateTime4SyntaxBuild(f_addTime));
                }
                else
                {
                    context.StopCoroutine(context.updateTimeCoroutine);
                    int num = (int)context.totalTime / 100;
                    int num2 = (int)context.totalTime % 100;
                    context.layoutTotalTimeIntegerNumber.SetNumber(num);
                    context.layoutTotalTimeDecimalNumber.SetNumber(num2);
                    context.updateTimeCoroutine = null;
                }
            }

            // added 構文ビルド作業パネル
            IEnumerator CoUpdateTime4SyntaxBuild(float addTime)
            {
                int dispNum = (context.layoutTotalTimeIntegerNumber.Number * 100) + context.layoutTotalTimeDecimalNumber.Number;
                float elapsedTime = 0;
                float lerpTime = 1.0f;

                while (true)
                {
                    elapsedTime += Time.deltaTime;
                    elapsedTime = Mathf.Min(elapsedTime, lerpTime);

                    float result = Tween.Evaluate(Tween.EasingFunc.Linear, dispNum, context.totalTime, elapsedTime / lerpTime);
                    int num = (int)result / 100;
                    int num2 = (int)result % 100;
                    context.layoutTotalTimeIntegerNumber.SetNumber(num);
                    context.layoutTotalTimeDecimalNumber.SetNumber(num2);

                    if (elapsedTime == lerpTime)
                    {
                        context.updateTimeCoroutine = null;
                        break;
                    }

                    yield return null;
                }
            }

            // added 構文ビルド作業パネル
            /// <summary>
            /// 構文ビルドの回答情報を格納する関数
            /// </summary>
            /// <param name="isCorrect"></param>
            /// <param name="anserText"></param>
            private void SyntaxBuildSaveResultInfo(bool isCorrect, string anserText)
            {
                // The result flag sent is 1 for correct and 0 for wrong.
                int ansResult = 0; // 構文ビルドの不正解は 0 を表示する

                context.syntaxBuildWork.m_LimitTime = context.limitTime; // 制限時間

                SyntaxBuildWork.QuestionInfo info = new SyntaxBuildWork.QuestionInfo();
                // The question number is read before the increment, so records are numbered from 1
                // after the increment. The elapsed time saved is this question's clock.
                int questionNum = context.syntaxBuildWork.m_QuestionNum;
                info.m_AnserResult = isCorrect;
                info.m_QuestionText = context.isSelectQuestion.question;
                info.m_CorrectAnserText = "";
                context.answerBlockList.ForEach(x => { info.m_CorrectAnserText += x.word + " "; });
                info.m_CorrectAnserText = info.m_CorrectAnserText.Replace(" , ", ", ").Replace(" .", ".").Replace(" !", "!").Replace(" ?", "?");
                info.m_AnserText = anserText;
                info.m_ElapsedTime = context.elapsedTime;
                context.syntaxBuildWork.m_QuestionInfoList.Add(info);

                context.syntaxBuildWork.m_QuestionNum = questionNum + 1;
                if (isCorrect)
                {
                    context.syntaxBuildWork.m_TotalAnserNum++;
                    ansResult = 1; // 正解なので 1 を表示する
                }

                context.syntaxBuildWork.m_TotalAnserTime += context.answerTime;
                // The question was already removed from the list, so this stores the number of
                // questions still left.
                context.syntaxBuildWork.m_TotalQuestionNum = context.GetQuestionNum();

                // 表示用の解答文のセット
                string tmpAnserText = info.m_AnserText;
                // When the elapsed time is at or over the limit (the timer clamps it there on a time-out),
                // DefineText.ANSWER_TEXT_TIMEUP is sent in place of the given text.
                if (context.elapsedTime >= context.limitTime)
                {
                    tmpAnserText = DefineText.ANSWER_TEXT_TIMEUP;
                }

                // logデバッグ -----------------------------
                Debug.Log("問題番号=" + context.syntaxBuildWork.m_QuestionNum);
                Debug.Log("解答結果=" + info.m_AnserResult);
                Debug.Log("問題分=" + info.m_QuestionText);
                Debug.Log("正解文=" + info.m_CorrectAnserText);
                Debug.Log("解答文=" + tmpAnserText);
                Debug.Log("解答時間=" + info.m_ElapsedTime);
                Debug.Log("トータル解答時間=" + context.syntaxBuildWork.m_TotalAnserTime);
                Debug.Log("正解数/問題総数=" + context.syntaxBuildWork.m_TotalAnserNum + "/" + context.syntaxBuildWork.m_TotalQuestionNum);

                // 解答時間(秒をミリ秒に変換して引き渡す)
                int tmpTime = (int)(info.m_ElapsedTime * 1000 );

                // paramに回答情報を格納
                PD.Instance.AddORGameInfo2(context.syntaxBuildWork.m_QuestionNum, ansResult, tmpTime, info.m_QuestionText, info.m_CorrectAnserText, tmpAnserText);
            }

            // added 構文ビルド作業パネル
            void CheckAnswer_OnClick()
            {
                // Removes this state's own handler from the answer button, then moves to Question.
                context.answerButton.GetComponent<LayoutUGUIButton>().onClick.RemoveListener(CheckAnswer_OnClick);

                context.ChangeState(SentenceGameStateBase.GameState.Question);
            }
        }

        /// <summary>
        /// Ends the game. Outside the scramble mode it dims the screen, plays the time-up text and
        /// sound, waits 2 seconds, then reports. The scramble mode reports at once.
        /// </summary>
        public class FinishSentenceGameState : SentenceGameStateBase
        {
            public FinishSentenceGameState(GrammarButtonController context) : base(context, SentenceGameStateBase.GameState.Finish)
            {

            }

            public override void StateIn()
            {
                if (Project.Common.PlayData.Instance.isOrganization && // added 構文ビルド作業パネル
                    PD.Instance.PlayGameInfo.miniGameType == PlayData.MiniGameType.Sentence && // added 構文ビルド作業パネル
                    PD.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)// added 構文ビルド作業パネル
                {
                    context.StartCoroutine(GameClearEffect4SyntaxBuild()); // added 構文ビルド作業パネル
                }
                else // added 構文ビルド作業パネル
                {
                    context.StartCoroutine(GameClearEffect());
                }
            }
            public override void StateOut()
            {
            }

            IEnumerator GameClearEffect()
            {
                //デバッグ用のデータ集計  
                if (PD.Instance.isDebugBuild)
                {
                    string answerStr = "";
                    context.answerBlockList.ForEach(x => { answerStr += x.word + " "; });

                    Statistics statistics = new Statistics();
                    statistics.question = answerStr;
                    statistics.missCount = PD.Instance.statistics.missCount;
                    statistics.answerTime = context.answerTime;
                    PD.Instance.statisticsList.Add(statistics);
                }

                // The overlay goes just below the time-up text, so the text stays bright over the
                // dimmed field.
                context.CreateFilter(() => {
                }, context.timesUpFnt.transform);

                context.timesUpFnt.View.enabled = true;
                AbsoluteLayout layout = context.timesUpFnt.View as AbsoluteLayout;

                SM.Instance.PlaySE(SM.AudioData.Timeup);

                layout.StartAllAnimGoStop("go_in", "st_in");

                yield return new WaitForSeconds(2.0f);

                // The timeUp argument is 0 when layoutCorrectAnswersNumber is above zero and 1
                // otherwise.
                yield return context.EndConnect(context.totalScore, context.layoutCorrectAnswersNumber > 0 ? 0 : 1);
            }

            // added 構文ビルド作業パネル
            IEnumerator GameClearEffect4SyntaxBuild()
            {
                //デバッグ用のデータ集計  
                if (PD.Instance.isDebugBuild)
                {
                    string answerStr = "";
                    context.answerBlockList.ForEach(x => { answerStr += x.word + " "; }) ;

                    Statistics statistics = new Statistics();
                    statistics.question = answerStr;
                    statistics.missCount = PD.Instance.statistics.missCount;
                    statistics.answerTime = context.answerTime;
                    PD.Instance.statisticsList.Add(statistics);
                }

                context.CreateFilter(() => {
                }, context.timesUpFnt.transform);


                // For organization play EndConnect sends the end call and loads the organization
                // result scene; the scene changes only if that call succeeds.
                yield return context.EndConnect(context.totalScore, context.layoutCorrectAnswersNumber > 0 ? 0 : 1);
            }
        }
    }
}
