/*
 * Runs a timed vocabulary card game as a Unity component. Each question shows a word or plays a
 * voice, lays out up to five answer cards, and scores the tap; after the last question the code
 * sends the results and loads a result scene. Play is driven by small nested state objects.
 * ChangeState creates a fresh one on every transition, calling StateOut on the old state before
 * StateIn on the new one, and Update forwards each frame to the current state. The usual order is
 * Wait, Question, Main, Answer, then back to Question or on to Finish, with Pause, Menu and Retry
 * branching off Main. The states share the controller's fields, such as CurrentQuestionCount, the
 * score counters, the card list and PlayData.Instance.GameResult.orgPlayError, which holds one
 * record per question in play order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ToolSystem.Gfx;
using System;
using ToolSystem;

using Project.Common;
using Project.Home;

namespace Project.VocabularyGame
{
    /// <summary>
    /// 単語ゲームのゲーム制御用クラス
    /// </summary>
    public class VocabularyGameButtonController : PrefabObjectBase
    {
        /// <summary>
        /// メニュー表示フラグ
        /// </summary>
        private bool isMenuOpen = false;
        /// <summary>
        /// ボタンクリックフラグ
        /// </summary>
        private bool m_isClick = false;
        /// <summary>
        /// ステート
        /// </summary>
        VocabularyGameStateBase currentState;
        /// <summary>
        /// 音声再生フラグ
        /// </summary>
        private bool m_isPlayVoice = false;


        /// <summary>
        /// Number of card buttons Start instantiates into AnswerCanvas. CoResetField fills only the
        /// first isSelect of them, so every question's isSelect has to be no larger than this
        /// count.
        /// </summary>
        [SerializeField] private int MaxAnswerPanelNum = 5;                 //回答ボタン数
        /// <summary>
        /// Filled once in Start, one entry per created card. The list index is the slot number that
        /// carutaTap receives, that CorrectIndex refers to and that isTapCarutaCount stores.
        /// </summary>
        public List<VocabularyCarutaData> isCarutas = new List<VocabularyCarutaData>();    //回答ボタン配列     

        /// <summary>
        /// 残り時間
        /// </summary>
        [SerializeField]
        private TimerScript TimeGauge;
        /// <summary>
        /// 連続正解数
        /// </summary>
        [SerializeField]
        private GameObject ConsecutiveCorrect;
        /// <summary>
        /// Shows the streak text, for example "3問 連続正解". The Answer state writes it and shows its
        /// parent object from the second consecutive correct answer on.
        /// </summary>
        [SerializeField]
        private Text ConsecutiveCorrectText;
        /// <summary>
        /// ポーズボタン
        /// </summary>
        [SerializeField]
        private Button PauseButton;

        /// <summary>
        /// しかけo
        /// </summary>
        [SerializeField]
        private UguiInfoComponent timesUpFnt;
        /// <summary>
        /// しかけｘ
        /// </summary>
        [SerializeField]
        private UguiInfoComponent gameOverFnt;
        /// <summary>
        /// メニュー
        /// </summary>
        [SerializeField]
        private UguiInfoComponent sideMenu;

        /// <summary>
        /// 問題
        /// </summary>
        [SerializeField]
        private Text wordText;
        /// <summary>
        /// 音声ボタン
        /// </summary>
        [SerializeField] private SoundButtonScript SoundButton;

        /// <summary>
        /// 問題総数
        /// </summary>
        [SerializeField]
        private Text questionTotalNumber;
        /// <summary>
        /// 現在の問題番目
        /// </summary>
        [SerializeField]
        private Text questionCurrentNumber;


        /// <summary>
        /// Parent of the card buttons. CoResetField moves it relative to answerCanvasInitPosition
        /// depending on how many cards the question shows.
        /// </summary>
        [SerializeField] private RectTransform AnswerCanvas;

        /// <summary>
        /// Brought to the top of its siblings and enabled only for answers faster than isBaseTime2.
        /// It is disabled again once the correct-answer animation has ended.
        /// </summary>
        [SerializeField]
        private RawImage ExcellentImage;

        /// <summary>
        /// API component added in Start and used for the retire call and for sending results in
        /// EndConnect. Its isSuccess decides whether the result scene is loaded.
        /// </summary>
        private MiniGameApiData isMiniGameApiData;

        /// <summary>
        /// Added and initialised in Start. Supplies the question list, the timing and scoring
        /// parameters, card texts by id, and voice playback.
        /// </summary>
        private VocabularyDataManager _vocabularyDataManager;

        /// <summary>
        /// Tinted overlay that sits behind the side menu and exists only while the menu is open.
        /// PauseVocabularyGameState checks whether it is null to tell that the menu was open.
        /// </summary>
        private GameObject m_blackFilter = null;
        /// <summary>
        /// Only read in UpdateScore, which stops and clears it before the next score is added.
        /// </summary>
        private Coroutine updateScoreCoroutine = null;
        /// <summary>
        /// Full-screen transparent raycast target: while it is active, taps do not reach the cards.
        /// SetInputActive and the Answer state switch it on and off.
        /// </summary>
        private GameObject InputBlocker = null;

        

        /// <summary>
        /// かるた表示サイズ
        /// </summary>
        [SerializeField] protected Vector2 m_defaultSize = new Vector2(240f, 107f);
        /// <summary>
        /// Card size used by pictureCarutaSet; unlike m_defaultSize it is not exposed to the
        /// Inspector.
        /// </summary>
        protected Vector2 m_pictureSize = new Vector2(270f, 180f);
        /// <summary>
        /// かるたのスペース
        /// </summary>
        [SerializeField] protected float m_cardMarginSize = 40.0f;


        /// <summary>
        /// Average width of one character of the current card's text. carutaSet recomputes it for
        /// each card and passes it to WordWrapCheck.
        /// </summary>
        private float m_charSize = 12f;//CSV操作で作りたす


        //▽▽▽▽データはここから設定する様にする
        ///<summary>
        ///制限時間
        ///</summary>
        public int limitTime = 10;
        ///<summary>
        ///経過時間
        ///</summary>
        private float elapsedTime = 0;
        /// <summary>
        /// トータルスコア
        /// </summary>
        public int totalScore = 0;
        /// <summary>
        /// スコア
        /// </summary>
        public int score = 0;
        /// <summary>
        /// 最大コンボ数
        /// </summary>
        public int MaxComboCount = 0;
        /// <summary>
        /// 瞬間点数
        /// </summary>
        public int lighningScore = 0;
        /// <summary>
        /// 瞬間カウント
        /// </summary>
        public int lighningCount = 0;
        /// <summary>
        /// 瞬間カウント2
        /// </summary>
        public int lighningCount2 = 0;
        /// <summary>
        /// 回答時間
        /// </summary>
        public float answerTime = 0;
        //▲▲▲▲▲データはここまで


        /// <summary>
        /// 正解インデックス
        /// </summary>
        public int CorrectIndex = 0;

        /// <summary>
        /// タップしているかのフラグ
        /// </summary>
        public bool isTap = false;


        /// <summary>
        /// 問題リスト
        /// </summary>
        public List<Question> QuestionList;

        /// <summary>
        /// AudioSource
        /// </summary>
        public AudioSource isAudioSource;

        /// <summary>
        /// ミス回数カウント
        /// </summary>
        public int isMissCount = 0;
        /// <summary>
        /// 現在の問題の何問目カウント
        /// </summary>
        public int CurrentQuestionCount = 0;
        /// <summary>
        /// 正解数カウント
        /// </summary>
        public int CorrectCount = 0;
        /// <summary>
        /// コンボ数カウント
        /// </summary>
        public int ComboCount = 0;

        /// <summary>
        /// Captured in Start after the cards are added. CoResetField restores it or offsets from
        /// it, so the shift for five-card questions does not accumulate from question to question.
        /// </summary>
        Vector3 answerCanvasInitPosition;      // AnswerCanvasの初期位置

        /// <summary>
        /// かるたリストのインデックス
        /// </summary>
        /// <remarks>
        /// 複数のかるたから選ばれたときのために持っておく
        /// </remarks>
        public int isTapCarutaCount = 0;




        #region ボタン関連処理

        /// <summary>
        /// 右上のリタイアボタンが押された時
        /// </summary>
        public void RetireButton_OnClick()
        {
            // m_isClick is a guard shared with HelpButton_OnClick and the menu coroutine: while it
            // is set, a second tap does nothing. Every path clears it again except OK, which leads
            // on to a scene change.
            if (!m_isClick)
            {
                m_isClick = true;
                // Only one popup is allowed at a time: if another popup is already showing, the
                // click is dropped and the guard is reset.
                if (PopupManager.IsExistPopUp() == false)
                {
                    string strMessage = "リタイアしますか？";
                    // The battery note is appended only when the current item's battery value is
                    // positive. For example, a battery of 2 gives the two-line message and a
                    // battery of 0 gives the plain question.
                    if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
                    {
                        strMessage += "\n※バッテリーは消費されます。";
                    }
                    // OK starts the retire sequence as a coroutine on this component. Cancel
                    // closes the popup and re-arms the buttons.
                    PopupManager.GetOkCancelPopupSmall(strMessage, () =>
                    {
                        StartCoroutine(RetireConnect());
                    }, () =>
                    {
                        // Releasing the popup before clearing the guard means the next click finds
                        // no popup and can open a new one.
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
        /// Opens the how-to-play popup under the same one-popup rule as the retire button. The
        /// guard is released immediately because nothing else has to wait for this popup.
        /// </summary>
        public void HelpButton_OnClick()
        {
            if (!m_isClick)
            {
                m_isClick = true;
                if (PopupManager.IsExistPopUp() == false)
                {
                    PopupManager.GetHowToPlayPopup(13);
                    m_isClick = false;
                }
                else
                {
                    m_isClick = false;
                }
            }
        }

        /// <summary>
        /// Leaves the game for the home scene. Organization play skips the server call and sets the
        /// flag for the organization top tab. Otherwise the retire API call for the current item is
        /// awaited first, and the home tab is set to the game's category. Popups are released
        /// before the scene load in both cases.
        /// </summary>
        private IEnumerator RetireConnect()
        {
            if (PlayData.Instance.isOrganization)
            {
                // リタイア完了後は「もっと学習する」タブに遷移
                Release();
                PlayData.Instance.isPageTopORG = true;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                // リタイア完了後は前回のタブに遷移
                yield return isMiniGameApiData.MiniGameRetire(PlayData.Instance.PlayGameInfo.smallItem.id);

                Release();
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// Same steps as RetireConnect, but started from the pause popup's OK button instead of the
        /// retire button's popup.
        /// </summary>
        private IEnumerator PauseRetireConnect()
        {
            if (PlayData.Instance.isOrganization)
            {
                // リタイア完了後は「もっと学習する」タブに遷移
                Release();
                PlayData.Instance.isPageTopORG = true;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                // リタイア完了後は前回のタブに遷移
                yield return isMiniGameApiData.MiniGameRetire(PlayData.Instance.PlayGameInfo.smallItem.id);

                Release();
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }


        /// <summary>
        /// もう一度ボタン
        /// </summary>
        public void RetryButton_OnClick()
        {
            // Start wires the sound button to this handler, so the button replays the current
            // question. The request is ignored while an answer is being judged, and ChangeState
            // further limits Retry to the Main and Pause states.
            if (!isTap)
            {
                Debug.Log("Vocabulary: RetryButton_OnClick(): ステート: " + VocabularyGameStateBase.GameState.Retry.ToString());
                ChangeState(VocabularyGameStateBase.GameState.Retry);
            }
        }

        #endregion


        #region ゲーム状態制御関連処理
        /// <summary> ゲーム状態 </summary>
        public VocabularyGameStateBase.GameState State
        {
            get
            {
                // Reports None before the first transition, which Start makes only after data
                // loading succeeds.
                if (currentState == null)
                {
                    return VocabularyGameStateBase.GameState.None;
                }
                return currentState.State;
            }
        }
        /// <summary>
        /// ゲーム状態変更関数
        /// </summary>
        /// <param name="newState">新たに何の状態に変化させるのか</param>
        private void ChangeState(VocabularyGameStateBase.GameState newState)
        {
            // Transitions to Wait, Question, Main and Finish are accepted from any state. The
            // guarded cases below compare against the current state and drop the request silently
            // when it does not match.
            bool isValidChange = true;	//新しいステートに変更できるのか？のフラグ

            VocabularyGameStateBase state = null;
            switch (newState)
            {
                case VocabularyGameStateBase.GameState.Wait: state = new WaitVocabularyGameState(this); break;          // 待機
                case VocabularyGameStateBase.GameState.Question: state = new QuestionVocabularyGameState(this); break;  //質問
                case VocabularyGameStateBase.GameState.Main: state = new MainVocabularyGameState(this); break;          //メインゲーム
                                                                                                                        //現在のステートがMainであれば遷移する
                case VocabularyGameStateBase.GameState.Answer:
                    // Answer is reachable only from Main. If a tap and a time-out both request it,
                    // the second request finds Answer already current and is ignored, so a
                    // question is judged once.
                    if (currentState.State == VocabularyGameStateBase.GameState.Main) { state = new AnswerVocabularyGameState(this); }
                    else { isValidChange = false; }
                    break;   	                                     //正解発表（正解不正解どちらも）
                case VocabularyGameStateBase.GameState.Finish: state = new FinishVocabularyGameState(this); break;       //ゲーム終了（クリア：全問正解したとき・ゲームオーバー)
                                                                                                                          //現在のステートがMainかPauseなら遷移する
                case VocabularyGameStateBase.GameState.Pause:
                    // Because Pause is accepted while already paused, a repeated request creates a
                    // fresh pause state and popup.
                    if (currentState.State == VocabularyGameStateBase.GameState.Main ||
                        currentState.State == VocabularyGameStateBase.GameState.Pause)
                    { state = new PauseVocabularyGameState(this); }
                    else { isValidChange = false; }
                    break; 	                       //ポーズ
                                                       //現在のステートがMainかMenuなら遷移する
                case VocabularyGameStateBase.GameState.Menu:
                    // Accepting Menu while in Menu is how the menu closes: the new Menu state
                    // flips isMenuOpen back and runs the closing branch of its coroutine.
                    if (currentState.State == VocabularyGameStateBase.GameState.Main ||
                        currentState.State == VocabularyGameStateBase.GameState.Menu)
                    { state = new MenuVocabularyGameState(this); }
                    else { isValidChange = false; }
                    break; 	                       //ポップアップメニュー
                                                       //現在のステートがMainかPauseなら遷移する
                case VocabularyGameStateBase.GameState.Retry:
                    // Retry replays the question from Main or while paused; from Question, Answer
                    // or an open menu it is refused.
                    if (currentState.State == VocabularyGameStateBase.GameState.Main ||
                        currentState.State == VocabularyGameStateBase.GameState.Pause)
                    { state = new RetryVocabularyGameState(this); }
                    else { isValidChange = false; }
                    break; 	                       //もう一度
                default: state = null; break;
            }

            //遷移可能なら
            if (isValidChange)
            {
                // The old state's StateOut runs before the new state's StateIn. So exit work, such
                // as Main disabling the pause button, happens before the next state can enable it
                // again.
                if (currentState != null)
                {
                    currentState.StateOut();
                }

                currentState = state;
                currentState.StateIn();

                Debug.Log("Change " + newState.ToString());
            }
        }
        #endregion


        #region プロパティ
        /// <summary>
        /// Set by the Question state when a question starts. The Menu coroutine reads it to decide
        /// whether to disable the sound button around the menu and enable it again afterwards.
        /// </summary>
        public bool isPlayVoice
        {
            get
            {
                return m_isPlayVoice;
            }
            set
            {
                m_isPlayVoice = value;
            }
        }

        /// <summary>
        /// Returns the question at CurrentQuestionCount. Once the counter has passed the end of the
        /// list, it returns the first question instead of throwing; for example, with 10 questions
        /// and a counter of 10 it yields index 0.
        /// </summary>
        public Question isSelectQuestion
        {
            get
            {
                if (QuestionList.Count > CurrentQuestionCount)
                {
                    return QuestionList[CurrentQuestionCount];
                }
                else
                {
                    return QuestionList[0];
                }
            }
        }
        #endregion


        /// <summary>
        /// デバッグビルド時に生成するデバッグ正解ボタン
        /// </summary>
        private void SetDebug()
        {
            // Debug builds only: adds a half-transparent button at the upper left that simulates a
            // tap on card slot 0 while the game is in Main.
            RectTransform answerButton = InterfaceButton.Make("answer", InterfaceRectTransformType.UpperLeft
                , new Vector2(50f, -150f), new Vector2(100f, 100f), "正解");
            answerButton.SetParent(transform, false);
            answerButton.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            var buttonActualWork = answerButton.gameObject;
            buttonActualWork.GetComponent<Button>().onClick.AddListener(() =>
            {
                if ((currentState.State == VocabularyGameStateBase.GameState.Main))
                {
                    //正解
                    carutaTap(0);
                }

            });
        }


        #region 初期化・更新・開放 関連処理

        /// <summary>
        /// The setup order matters here. Results are cleared, the data manager loads, and the UI
        /// and timer are prepared. Only when loading succeeded are the cards built, the questions
        /// copied and shuffled, the result records created and the Wait state entered.
        /// </summary>
        private void Start()
        {
            // ゲーム結果変数の初期化
            PlayData.Instance.GameResultClear();

            // The data manager is created as a component on this object. Init's boolean result
            // gates every later data-dependent step in Start.
            _vocabularyDataManager = transform.gameObject.AddComponent<VocabularyDataManager>();
            var initResult = _vocabularyDataManager.Init();

            // ノルマ達成率を記録
            if (initResult)
            {
                // The norm rate is truncated to an int; for example, an isPercent of 79.9 stores
                // 79.
                PlayData.Instance.GameResult.Noruma = (int)_vocabularyDataManager.isQuestionParameter.isPercent;
            }
            //デバッグビルドの場合ログファイルのセット
            if (PlayData.Instance.isDebugBuild)
            {
                // Creates fresh statistics holders for debug builds. FinishVocabularyGameState
                // appends one entry to statisticsList at the end of the game.
                PlayData.Instance.statistics = new Statistics();
                PlayData.Instance.statisticsList = new List<Statistics>();
            }

            // Pause is wired here in code. Menu and Retry requests arrive through
            // MenuButton_OnClick and the sound button.
            PauseButton.onClick.AddListener(PauseButton_OnClick);
            isMiniGameApiData = gameObject.AddComponent<MiniGameApiData>();

            //ボトムメニューの設定
            SoundButton.AddClickEvent(RetryButton_OnClick);
            //音声ボタンも使用設定に応じて使用
            SoundButton.SetEnable(false);

            // limitTime is the question time truncated to whole seconds, while the gauge gets the
            // exact value; for example, 10.5 gives limitTime 10 and a 10.5-second gauge. The gauge
            // stays paused until Main starts it.
            if (initResult)
            {
                limitTime = (int)_vocabularyDataManager.isQuestionParameter.isTime;
                TimeGauge.SetTime = _vocabularyDataManager.isQuestionParameter.isTime;
                //とりあえず停止しておく
                TimeGauge.Pause();
            }
            //終了画像を非表示
            timesUpFnt.View.enabled = false;
            gameOverFnt.View.enabled = false;

            // A dedicated AudioSource on this object. Question voices are played into it, and the
            // Question and Retry states poll its isPlaying flag.
            isAudioSource = gameObject.AddComponent<AudioSource>();

            //最初は非表示状態から始める
            wordText.text = "";

            wordText.lineSpacing = 0.9f;

            SetFontStatus();

            AverageTimeSet(0);
            //タイムアタックスコア初期化
            TotalTimeTimeSet(0);

            if (initResult)
            {
                questionTotalNumber.text = "/" + _vocabularyDataManager.QuestionList.Count.ToString() + "問";
            }
            // The current number starts at "0". ShowQuestionText increments it by parsing this
            // label, so the label must stay numeric.
            questionCurrentNumber.text = "0";

            // On a loading failure no cards or states are created, and the error popup takes over
            // after a short delay.
            if (initResult == false)
            {
                StartCoroutine(EndPopup());
                return;
            }
            else
            {
                //回答ボタン（かるた)リストの作成
                for (int i = 0; i < MaxAnswerPanelNum; i++)
                {
                    // Each card is a fresh prefab instance, parented to AnswerCanvas without
                    // keeping its world position, so the canvas decides where it sits.
                    Button iBtn = Instantiate(Resources.Load<Button>("Prefabs/150_LightningGame/VocabularyButton"));
                    iBtn.transform.SetParent(AnswerCanvas, false);
                    // Each card's data component gets this controller as its context. The order of
                    // Add makes the list index the card's slot number.
                    VocabularyCarutaData iData = iBtn.gameObject.GetComponent<VocabularyCarutaData>();
                    iData.Init();
                    iData.context = this;
                    isCarutas.Add(iData);
                }
                answerCanvasInitPosition = AnswerCanvas.localPosition;
                // Works on a copy of the manager's list, so shuffling changes only the play order
                // used here. CurrentQuestionCount indexes this copy.
                QuestionList = new List<Question>(_vocabularyDataManager.QuestionList);

                //シャッフルフラグが有効で出題順デバッグがOFF時
                if (!PlayData.Instance.isQuestRandomDebug)
                {
                    // The shuffle runs only when the ordering debug flag is off and the shuffle
                    // parameter is non-zero; otherwise questions play in data order.
                    if (_vocabularyDataManager.isQuestionParameter.isQuestionShuffle != 0)
                    {
                        QuestionList.Shuffle();
                        Debug.Log("問題をシャッフル");
                    }
                }
                Debug.Log("出題順デバッグフラグ: " + PlayData.Instance.isQuestRandomDebug.ToString() + ", シャッフルフラグ: " + _vocabularyDataManager.isQuestionParameter.isQuestionShuffle.ToString());
                Debug.Log("瞬間タッチ: データシャッフル" + ((!PlayData.Instance.isQuestRandomDebug && _vocabularyDataManager.isQuestionParameter.isQuestionShuffle != 0) ? "有効" : "無効"));

                // The input blocker exists before any state runs, so CoResetField and the Answer
                // state can switch it from the first question on.
                CreateClearFilter();

                // Builds one result record per question after the shuffle, so record i belongs to
                // the i-th question played and can be indexed with CurrentQuestionCount.
                for (int i = 0; i < QuestionList.Count; i++)
                {
                    OrgPlayError orgIdPlay = new OrgPlayError();

                    // Id starts as the correct answer's id; a wrong tap later overwrites it with
                    // the tapped card's id.
                    orgIdPlay.Id = QuestionList[i].isCorrect;
                    orgIdPlay.isString = QuestionList[i].isString;
                    // Voice-only questions have empty text, so the voice text is stored as the
                    // question string instead.
                    if (string.IsNullOrEmpty(orgIdPlay.isString))
                    {
                        orgIdPlay.isString = QuestionList[i].isVoiceText;
                    }
                    orgIdPlay.answerEn = _vocabularyDataManager.GetCarutaText(QuestionList[i].isCorrect);
                    orgIdPlay.answerJp = "";
                    orgIdPlay.errorEn = "";
                    orgIdPlay.errorJp = "";
                    orgIdPlay.crrect = false;
                    // Both times start at the full limit. A timed-out question keeps them, a
                    // correct answer overwrites both with the tap time, and a wrong answer
                    // overwrites only realTime. EndConnect relies on this to label time-outs.
                    orgIdPlay.time = _vocabularyDataManager.isQuestionParameter.isTime;
                    orgIdPlay.realTime = _vocabularyDataManager.isQuestionParameter.isTime;
                    // The question number is 1-based; for example, the third question played gets
                    // 3.
                    orgIdPlay.isNo = i + 1;
                    orgIdPlay.VoiceText = QuestionList[i].isVoiceText;

                    orgIdPlay.lightningIsNo = QuestionList[i].IsNo;

                    PlayData.Instance.GameResult.orgPlayError.Add(orgIdPlay);
                }

                // Wait is the first state. It holds until the scene transition has finished and
                // then moves to Question.
                ChangeState(VocabularyGameStateBase.GameState.Wait);

                //デバッグ用ボタン作成
                if (PlayData.Instance.isDebugBuild)
                {
                    SetDebug();

                    //デバッグ時のみロググループを表示するボタンを生成
                    PlayData.Instance.DebugAzureTTSLogButton(new Vector2(50f, -250f));
                    //デバッグ時のみ音声再生失敗の報告ボタンを生成するボタンを生成
                    PlayData.Instance.DebugVoiceLogButton(new Vector2(50f, -350f), new Vector2(0f, -410f));
                    //デバッグ時のみ音声キャッシュファイル消去ボタンを生成
                    PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(150f, -350f));
                }
            }
        }

        private void SetFontStatus()
        {
        }


        /// <summary>
        /// エラーでポップアップ表示するサンプル
        /// </summary>
        /// <returns></returns>
        private IEnumerator EndPopup()
        {
            // The one-second delay comes before the popup. Debug builds show the data manager's
            // own error message instead of the generic one.
            yield return new WaitForSeconds(1f);

            var errorMessage = "データの取得に失敗しました。";

            // デバッグ情報
            if (PlayData.Instance.isDebugBuild)
            {
                errorMessage = _vocabularyDataManager.errorMessage;
            }
            Debug.Log("エラーダイアログ表示" + (PlayData.Instance.isDebugBuild ? "(デバッグビルド): " : ": ") + errorMessage);
            PopupManager.ShowErrorPopup
            (
                errorMessage,
                () =>
                {
                    // Closing the error popup releases popups and returns home, to the
                    // organization top tab or to the game's category: the same targets as
                    // retiring.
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
                },
                null
            );
        }


        /// <summary>
        /// 平均タイム初期化
        /// </summary>
        /// <param name="inData">平均タイム</param>
        public void AverageTimeSet(float inData)
        {
        }

        /// <summary>
        /// トータルタイム初期化
        /// </summary>
        /// <param name="inData">トータルタイム</param>
        public void TotalTimeTimeSet(float inData)
        {
            float correctTime = inData * 100;
            if (inData >= 10000)
            {
                correctTime = 99.99f;
            }
        }

        /// <summary>
        /// 経過時間などの変数のリセットと,かるたを非表示にする
        /// </summary>
        public void ClearObject()
        {
            // Resets the per-question clock that Main advances and resets the gauge, then hides
            // every card. The Question state calls this before laying out a new question.
            elapsedTime = 0;
            TimeGauge.TimerReset();

            for (int i = 0; i < isCarutas.Count; i++)
            {
                isCarutas[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// かるたをカードにセットしなおす
        /// </summary>
        private void ResetField()
        {
            // Card layout runs as its own coroutine, so the caller continues without waiting for
            // input to be enabled again.
            StartCoroutine(CoResetField());
        }

        /// <summary>
        /// Shows again only the cards that the last layout enabled. Used when Main is entered and
        /// after a retry.
        /// </summary>
        private void ReViewField()
        {
            for (int i = 0; i < isCarutas.Count; i++)
            {
                if (isCarutas[i].isEnable)
                {
                    isCarutas[i].gameObject.SetActive(true);
                }
            }
        }

        private IEnumerator CoResetField()
        {
            var select = isSelectQuestion;
            // 表示かるたの個数に応じてAnswerCanvasの位置を調整
            if (select.isSelect == 5)
            {
                // With five cards the canvas is raised by a fixed offset from its start position.
                // Any other count restores the start position, so repeated questions never stack
                // the shift.
                Vector3 con = answerCanvasInitPosition;
                int rev = 127;
                con.y += rev;
                AnswerCanvas.localPosition = con;
            }
            else
            {
                AnswerCanvas.localPosition = answerCanvasInitPosition;
            }
            //操作を停止
            SetInputActive(false);
            //正解カルタの位置を決める
            CorrectIndex = UnityEngine.Random.Range(0, select.isSelect);
            // The correct slot is drawn with the int overload of Random.Range, whose upper bound
            // is exclusive, so it lies in 0 to isSelect-1. The distractor ids are copied and
            // shuffled, giving each question a new order; the list needs at least isSelect-1
            // entries.
            var HardIndex = new List<int>(select.isIncorrect);
            HardIndex.Shuffle();
            // Example with isSelect 3 and CorrectIndex 1: slot 0 takes the first shuffled
            // distractor, slot 1 the correct id, slot 2 the next distractor, and slots 3 and 4 are
            // marked disabled.
            for (int i = 0; i < isCarutas.Count; i++)
            {
                if (i < select.isSelect)
                {
                    int Id = select.isCorrect;
                    if ((CorrectIndex) != i)
                    {
                        Id = HardIndex[0];
                        HardIndex.RemoveAt(0);
                    }
                    isCarutas[i].QuestionText.text = _vocabularyDataManager.GetCarutaText(Id);
                    isCarutas[i].Id = Id;
                    isCarutas[i].isEnable = true;
                }
                else
                {
                    isCarutas[i].isEnable = false;
                }
            }
            // Only enabled cards are activated; the unused slots stay hidden from ClearObject.
            for (int i = 0; i < isCarutas.Count; i++)
            {
                if (isCarutas[i].isEnable)
                {
                    isCarutas[i].gameObject.SetActive(true);
                }
            }
            // Waiting one frame before switching off the blocker keeps taps off the cards until a
            // frame after they were activated.
            yield return null;
            //操作を再開
            SetInputActive(true);
        }

        /// <summary>
        /// かるたの位置をランダムにセットする
        /// </summary>
        public void carutaSet(VocabularyCarutaData data, Vector2 startPoint, Vector2 pointSize)
        {

            // Sizes one text card to its word and drops it at a random point inside the rectangle
            // that starts at startPoint and spans pointSize, with y growing downward. Width
            // follows three cases. The card keeps the default size when text plus margin is
            // narrower than the default width. It takes the area width, with left-aligned
            // wrapping, when text plus margin exceeds that width. Otherwise it uses text width
            // plus margin.
            RectTransform cardRT = data.gameObject.GetComponent<RectTransform>();
            Text uiText = cardRT.Find("Text").GetComponent<Text>();

            // Alignmentを中央に
            uiText.alignment = TextAnchor.MiddleCenter;
            var textRT = cardRT.Find("Text").GetComponent<RectTransform>();

            // データ（単語文字列）１文字あたりの平均文字幅
            m_charSize = data.QuestionText.preferredWidth / data.QuestionText.text.Length;

            // デフォルトカードサイズ以内に単語文字列が収まる
            if (data.QuestionText.preferredWidth + m_cardMarginSize < m_defaultSize.x)
            {
                // Example with margin 40 and default width 240: a preferred width of 150 gives
                // 190, which is below 240, so the card keeps the default 240x107.
                cardRT.sizeDelta = m_defaultSize;
                Debug.Log($"carutaSet: デフォルトサイズ内に収まる");
            }
            // デフォルトカードサイズを超えて単語文字列が配置可能スペースを超える
            else if (data.QuestionText.preferredWidth + m_cardMarginSize > pointSize.x)
            {
                // サイズ抑制
                cardRT.sizeDelta = new Vector2(pointSize.x, m_defaultSize.y);

                // Alignmentを左寄せにして折り返し
                uiText.alignment = TextAnchor.MiddleLeft;
                // The left inset is half the margin, which is 20 with the default margin, so
                // wrapped text starts clear of the card edge.
                textRT.offsetMin = new Vector2(m_cardMarginSize * 0.5f, 0);
                textRT.offsetMax = Vector2.zero;

                // 改行が発生するときは行長に合わせて詰める（≒透明な垂れ下がり判定部が少なくなる
                int vsblLength = WordWrapCheck(data, pointSize.x, m_cardMarginSize, m_charSize);

                // 見やすそうなLengthが求まったらそれでスケール
                if (vsblLength > 0)
                {
                    // Shrinks the card to the line length found by WordWrapCheck; for example, 8
                    // characters at 20 units each plus a 40 margin gives a width of 200. A result
                    // of 0 or less leaves the area width in place.
                    cardRT.sizeDelta = new Vector2((float)vsblLength * m_charSize + m_cardMarginSize, m_defaultSize.y);
                    Debug.Log(cardRT.sizeDelta.ToString() + "にリサイズ");
                }

                Debug.Log($"carutaSet: 画面サイズオーバー");
            }
            // 収めるには大きすぎるけどデフォルトサイズよりは大きい表示状態から中間くらいに
            else
            {
                // Between the two limits the card grows with the text; for example, a preferred
                // width of 300 plus a 40 margin gives 340 when the area is wider than that.
                cardRT.sizeDelta = new Vector2(data.QuestionText.preferredWidth + m_cardMarginSize, m_defaultSize.y);
                Debug.Log($"carutaSet: 横サイズ調整");
            }

            // Both ranges keep the card's centre at least half the card's size inside the area, so
            // the card stays within it. Example with startPoint (0,0), an area of 500x400 and a
            // 240x107 card: x is drawn from 120 to 380 and y from -53.5 to -346.5.
            float cardPosY = 0f;
            float cardPosX = 0f;

            //↓↓ランダム配置
            cardPosY = UnityEngine.Random.Range(startPoint.y - cardRT.sizeDelta.y / 2, startPoint.y - pointSize.y + cardRT.sizeDelta.y / 2);
            cardPosX = UnityEngine.Random.Range(startPoint.x + cardRT.sizeDelta.x / 2, startPoint.x + pointSize.x - cardRT.sizeDelta.x / 2);

            cardRT.anchoredPosition = new Vector2(cardPosX, cardPosY);
        }

        /// <summary>
        /// かるたの位置をランダムにセットする(画像)
        /// </summary>
        public void pictureCarutaSet(VocabularyCarutaData data, Vector2 startPoint, Vector2 pointSize)
        {

            // Picture cards skip text measuring. Each one gets m_pictureSize and is placed with
            // the same centre-inside-area rule as carutaSet.
            RectTransform cardRT = data.gameObject.GetComponent<RectTransform>();

            cardRT.sizeDelta = m_pictureSize;

            float cardPosY = 0f;
            float cardPosX = 0f;

            //↓↓ランダム配置
            cardPosY = UnityEngine.Random.Range(startPoint.y - cardRT.sizeDelta.y / 2, startPoint.y - pointSize.y + cardRT.sizeDelta.y / 2);
            cardPosX = UnityEngine.Random.Range(startPoint.x + cardRT.sizeDelta.x / 2, startPoint.x + pointSize.x - cardRT.sizeDelta.x / 2);

            cardRT.anchoredPosition = new Vector2(cardPosX, cardPosY);
        }

        /// <summary>
        /// WordWarpが自然になるようカード幅を調整する
        /// </summary>
        private int WordWrapCheck(VocabularyCarutaData data, float cardSizeX, float margin, float normalSize)
        {
            // Finds how many characters fit on the first line when breaking at spaces. The limit
            // is (cardSizeX - margin) / normalSize characters. The loop keeps the last space index
            // below that limit and returns the index minus one, or -1 when no space qualifies.
            int num = 0;
            int stock = 0;

            // Example: "apple pie crust" with width 240, margin 40 and 20 units per character
            // gives a limit of 10. The spaces at 5 and 9 both pass and the next search finds none,
            // so 9 - 1 = 8 is returned.
            while (num != -1)
            {
                num = data.QuestionText.text.IndexOf(" ", num);

                // Advancing num past the found space makes the next IndexOf search start after it.
                // The loop stops at the first space beyond the limit, or when no space remains.
                if (num > -1 && num < (cardSizeX - margin) / normalSize)
                {
                    stock = num;
                    num++;
                    Debug.Log($"carutaSet: IndexOf: {stock.ToString()} 文字目に空白");
                }
                else
                {
                    break;
                }
            }
            Debug.Log($"carutaSet: IndexOf: 最大折り返し: {(stock - 1).ToString()}");
            return stock - 1;
        }

        #endregion


        #region 回答に関する処理
        /// <summary>
        /// ボタン（かるた）を押したとき
        /// </summary>
        /// <param name="inCount">タップされたかるたのインデックス</param>
        public void carutaTap(int inCount)
        {
            // Locks all cards first, then tries to enter Answer. If ChangeState refuses because
            // the game is not in Main, the lock and the tap flag are undone so the cards work
            // again.
            isTap = true;

            //とりあえず問題出してる間は押せなくする（isTap）
            for (int i = 0; i < isCarutas.Count; i++)
            {
                isCarutas[i].isEnable = false;
            }

            // A tap during Answer is ignored, and the cards stay locked until the next layout
            // enables them again.
            if (currentState.State != VocabularyGameStateBase.GameState.Answer)
            {
                //選択した文字列を格納しておく
                PlayData.Instance.GameResult.orgPlayError[CurrentQuestionCount].isAnser = isCarutas[inCount].QuestionText.text;
                // Stores the tapped text in this question's record before the switch. The slot is
                // what the Answer state compares with CorrectIndex.
                isTapCarutaCount = inCount;
                ChangeState(VocabularyGameStateBase.GameState.Answer);

                if (currentState.State != VocabularyGameStateBase.GameState.Answer)
                {
                    isTap = false;

                    //有効に戻す
                    for (int i = 0; i < isCarutas.Count; i++)
                    {
                        isCarutas[i].isEnable = true;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Every scene change in this class goes through this popup release first.
        /// </summary>
        private void Release()
        {
            //ポップアップ削除
            PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");
        }

        /// <summary>
        /// Sends the game results and moves to the result scene. Each record in orgPlayError
        /// becomes one entry holding its recorded time in milliseconds and a count of 1 for correct
        /// or 0 otherwise. Organization play also sends ids, texts and the chosen answer, and it
        /// uses the organization result scene.
        /// </summary>
        private IEnumerator EndConnect()
        {
            if (PlayData.Instance.isOrganization)
            {

                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    var orgGame = new OrgGame();
                    orgGame.Id = PlayData.Instance.GameResult.orgPlayError[i].Id;
                    // time holds the limit for unanswered and wrong questions and the tap time for
                    // correct ones; for example, 3.25 s becomes 3250.
                    orgGame.timeUp = (int)(PlayData.Instance.GameResult.orgPlayError[i].time * 1000);
                    // realTime differs from time for wrong answers, where it holds the tap time.
                    // It decides below whether a miss was a time-out.
                    var time = (int)(PlayData.Instance.GameResult.orgPlayError[i].realTime * 1000);
                    var AnswerEn = PlayData.Instance.GameResult.orgPlayError[i].isAnser;

                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect)
                    {
                        orgGame.Count = 1;

                    }
                    else
                    {
                        orgGame.Count = 0;

                        // A miss whose realTime reached the limit is reported with the time-up
                        // text. For example, with a limit of 10 and realTime still at its initial
                        // 10, 10000 >= 10000 holds; a wrong tap at 3.2 s keeps the tapped text.
                        if (time >= (limitTime * 1000))
                        {
                            AnswerEn = DefineText.ANSWER_TEXT_TIMEUP;
                        }
                    }
                    PlayData.Instance.AddORGameInfo(orgGame);
                    // Sends the question number, correct count, time, question string, correct
                    // answer text, and the chosen answer or time-up text for this record.
                    PlayData.Instance.AddORGameInfo2(PlayData.Instance.GameResult.orgPlayError[i].isNo, orgGame.Count, orgGame.timeUp, PlayData.Instance.GameResult.orgPlayError[i].isString, PlayData.Instance.GameResult.orgPlayError[i].answerEn,AnswerEn);
                }

                float TotalTime = 0;
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    TotalTime += PlayData.Instance.GameResult.orgPlayError[i].time;
                    Debug.Log("Total " + TotalTime.ToString() + ";" + i.ToString());
                }
                // The recorded times are summed in seconds and converted once. Adding 5 ms before
                // the int cast drops the fraction, so a 7.75 s total reports 7755.
                PlayData.Instance.AddMinigameTotalTime((int)((TotalTime + 0.005) * 1000));

                // Waits for the organization end call. When isSuccess is false, nothing below runs
                // and no scene is loaded from here.
                yield return isMiniGameApiData.MiniGameEnd2ORG();

                if (isMiniGameApiData.isSuccess)
                {
                    //コルーチン終了後のオブジェクト破棄
                    Release();

                    PlayData.Instance.MiniGameEnd.score = score;
                    PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                    PlayData.Instance.MiniGameEnd.comboCount = MaxComboCount;
                    PlayData.Instance.MiniGameEnd.lighningScore = lighningScore;
                    PlayData.Instance.MiniGameEnd.lighningCount = lighningCount;
                    PlayData.Instance.MiniGameEnd.lighningCount2 = lighningCount2;
                    // The combo share is what remains of totalScore after the time-scaled base
                    // points and the fast-tap bonuses, floored at zero; for example, a total of
                    // 520 with score 400 and bonus 60 leaves 60.
                    int tmpScore = (totalScore - score - PlayData.Instance.MiniGameEnd.lighningScore);
                    if (tmpScore < 0) {
                        tmpScore = 0;
                    }
                    PlayData.Instance.MiniGameEnd.comboScore = tmpScore;

                    //リザルト画面に遷移
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
                }
            }
            else
            {

                // Non-organization play sends only the time and correct count per question, and
                // the end call receives totalScore.
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    var orgGame = new OrgGame();
                    orgGame.timeUp = (int)(PlayData.Instance.GameResult.orgPlayError[i].time * 1000);
                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect)
                    {
                        orgGame.Count = 1;
                    }
                    else
                    {
                        orgGame.Count = 0;
                    }
                    PlayData.Instance.AddGameInfo(orgGame);
                }

                float TotalTime = 0;
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    TotalTime += PlayData.Instance.GameResult.orgPlayError[i].time;
                    Debug.Log("Total " + TotalTime.ToString() + ";" + i.ToString());
                }
                PlayData.Instance.AddMinigameTotalTime((int)((TotalTime + 0.005) * 1000));

                yield return isMiniGameApiData.MiniGameEnd2(totalScore);

                if (isMiniGameApiData.isSuccess)
                {
                    //コルーチン終了後のオブジェクト破棄
                    Release();

                    PlayData.Instance.MiniGameEnd.score = score;
                    PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                    PlayData.Instance.MiniGameEnd.comboCount = MaxComboCount;
                    PlayData.Instance.MiniGameEnd.lighningScore = lighningScore;
                    PlayData.Instance.MiniGameEnd.lighningCount = lighningCount;
                    PlayData.Instance.MiniGameEnd.lighningCount2 = lighningCount2;
                    int tmpScore = (totalScore - score - PlayData.Instance.MiniGameEnd.lighningScore);
                    if (tmpScore < 0) {
                        tmpScore = 0;
                    }
                    PlayData.Instance.MiniGameEnd.comboScore = tmpScore;

                    //リザルト画面に遷移
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Builds the input blocker once. It is first parented to the canvas found by name, then
        /// moved under this controller, stretched to fill it and put last among its siblings, so it
        /// is drawn and hit-tested above the cards.
        /// </summary>
        private void CreateClearFilter()
        {
            //filterゲームオブジェクトがなければ生成
            if (InputBlocker == null)
            {
                //uGUIの最上位のCanvasを親オブジェクトにすることでフィルターが最前面ににくるようになる
                InputBlocker = new GameObject();
                InputBlocker.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                InputBlocker.name = "InputBlocker";

                Image iImage = InputBlocker.AddComponent<Image>();
                // Fully transparent but still a raycast target, so it swallows taps without being
                // seen.
                iImage.color = new Color(0, 0, 0, 0f);
                iImage.raycastTarget = true;


                //位置と大きさの設定
                RectTransform rectTransform = InputBlocker.GetComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                InputBlocker.transform.SetParent(transform, false);
                InputBlocker.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// 黒背景フィルターの作成
        /// </summary>
        /// <param name="action">フィルター押下時の処理</param>
        /// <param name="SetSiblingTransform">ヒエラルキーの位置を決める際基準にするtransform</param>
        private void CreateFilter(UnityAction action, Transform SetSiblingTransform)
        {
            //filterゲームオブジェクトがなければ生成
            if (m_blackFilter == null)
            {
                //uGUIの最上位のCanvasを親オブジェクトにすることでフィルターが最前面ににくるようになる
                m_blackFilter = new GameObject();
                // Built only when none exists, so repeated opens reuse one overlay until
                // RemoveFilter destroys it.
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_blackFilter.name = "blackFilter";

                //Imageの追加
                Image iImage = m_blackFilter.AddComponent<Image>();
                // A quarter-opacity black tint. The Button added below runs the given action when
                // the tint is tapped, and the menu uses this to close itself.
                iImage.color = new Color(0, 0, 0, 0.25f);

                //位置と大きさの設定
                RectTransform rectTransform = m_blackFilter.GetComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;

                //イベントの登録
                m_blackFilter.AddComponent<Button>().onClick.AddListener(action);


                m_blackFilter.transform.SetParent(transform, false);
                // Takes the side menu's sibling index. When both share a parent, this inserts the
                // overlay just before the menu, so it covers the game but not the menu.
                m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex());
            }
        }

        /// <summary>
        /// 黒背景フィルターの削除
        /// </summary>
        private void RemoveFilter()
        {
            //フィルターが生成されていれば削除、そしてフィルターをnullに
            if (m_blackFilter != null)
            {
                // Clearing the reference matters because PauseVocabularyGameState and CreateFilter
                // test it for null.
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// ポーズボタンが押されたとき
        /// </summary>
        public void PauseButton_OnClick()
        {
            // Always requests Pause; ChangeState accepts it only from Main or Pause.
            ChangeState(VocabularyGameStateBase.GameState.Pause);
        }

        /// <summary>
        /// メニューボタンが押されたとき
        /// </summary>
        public void MenuButton_OnClick()
        {
            // Blocked while m_isClick is set, which the menu coroutine holds during its open and
            // close animations.
            if (!m_isClick)
            {
                ChangeState(VocabularyGameStateBase.GameState.Menu);
            }
        }

        /// <summary>
        /// 問題文字列を取得します。
        /// </summary>
        /// <returns></returns>
        public Text GetQuestionText()
        {
            // Gives the states the question label they write the text or "SOUND ONLY" into.
            return wordText;
        }

        /// <summary>
        /// Returns the text of the current question, or an empty string once the counter is past
        /// the end. An empty result is how the Question and Retry states detect a voice-only
        /// question.
        /// </summary>
        public string GetQuestion()
        {
            var result = string.Empty;
            if (QuestionList.Count > CurrentQuestionCount)
            {
                Debug.Log("isQuesconCount " + CurrentQuestionCount.ToString() + ":" + QuestionList[CurrentQuestionCount].isString);
                result = QuestionList[CurrentQuestionCount].isString;
            }
            return result;
        }


        #region 入力を受けつけるかどうか

        /// <summary>
        /// 入力を受けつけるかどうか
        /// </summary>
        /// <param name="active"></param>
        public void SetInputActive(bool active)
        {
            // Does nothing before Start has created the blocker. Passing false activates the
            // blocker and so disables input.
            if (InputBlocker == null)
            {
                return;
            }
            InputBlocker.SetActive(!active);
        }

        /// <summary>
        /// かるたを非表示にする
        /// </summary>
        public void ResetCarutas()
        {
            //すべてのかるたを非表示に設定
            foreach (var iData in isCarutas)
            {
                // Reset is called on every card, used or unused, once an answer has been judged.
                iData.Reset();
            }
        }

        #endregion


        /// <summary>
        /// Only the current state receives per-frame updates. Among the states here only Main
        /// overrides Update, so the per-question clock runs only in Main.
        /// </summary>
        private void Update()
        {
            if (currentState != null)
            {
                currentState.Update();
            }
        }


        #region クラス：回答関連処理

        /// <summary>
        /// Judges the tap stored in isTapCarutaCount: -1 means the time ran out, CorrectIndex means
        /// correct, and any other slot is wrong. It plays the matching animation and updates the
        /// score, combo, miss count and this question's record. It then advances
        /// CurrentQuestionCount and moves on to the next question or to Finish.
        /// </summary>
        public class AnswerVocabularyGameState : VocabularyGameStateBase
        {
            public AnswerVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Answer)
            { }

            /// <summary>
            /// StartCoroutine runs the coroutine up to its first yield at once. So for a correct
            /// tap the score is computed from the gauge time before Pause here is called, within
            /// the same frame.
            /// </summary>
            public override void StateIn()
            {
                // 正解ステートに入ったとき
                context.StartCoroutine(CoStateIn());

                //最後のタップの時間からスコアを計算する
                context.TimeGauge.Pause();

                VoiceManager.StopVoice();
            }

            private IEnumerator CoStateIn()
            {
                Debug.Log("context.isTapCarutaCount" + context.isTapCarutaCount.ToString());

                //操作をブロックする
                context.InputBlocker.SetActive(true);

                // 正解かるた、正解アニメーション
                context.isCarutas[context.CorrectIndex].Success();

                // Time-out path: no card was tapped, so after the correct card is highlighted only
                // the incorrect animation plays. The record keeps its initial full-limit times.
                if (context.isTapCarutaCount == -1) //時間切れ
                {
                    // 不正解アニメーション
                    GameObject answer = CreateAnswer(false) as GameObject;
                    yield return new WaitUntil(() => IsAnimEnd(answer));
                    UnityEngine.Object.Destroy(answer);

                    // The bounds check keeps a missing record from throwing. Records are created
                    // one per question, so it normally passes.
                    if (context.CurrentQuestionCount < PlayData.Instance.GameResult.orgPlayError.Count)
                    {
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].crrect = false;
                    }

                    // ミス回数
                    context.isMissCount++;
                    // コンボリセット
                    context.ComboCount = 0;
                    // コンボ表記オフ
                    if (context.ConsecutiveCorrect.activeSelf)
                    {
                        context.ConsecutiveCorrect.SetActive(false);
                    }
                    //次の問題へ
                    context.CurrentQuestionCount++;
                }
                else if (context.isTapCarutaCount == context.CorrectIndex)                        //正解
                {
                    // 正解数カウント
                    context.CorrectCount++;

                    // Scoring for a correct tap. bumpScale runs from 2 for an instant tap down to
                    // 1 at the limit, using the controller clock; for example, base 100, time 10
                    // and 4 s elapsed give 1 + 6/10 = 1.6, and (int)(160 + 0.5) = 160. The gauge
                    // time then chooses the tier: under isBaseTime2 adds isBonusPoint2, under
                    // isBaseTime adds isBonusPoint, and slower taps get no bonus. Each tier also
                    // adds isComboBase times the current ComboCount.
                    var addScore = 0;

                    //回答時間、正解時の点数
                    {
                        //基本点
                        int iScore = context._vocabularyDataManager.isParameter.isBasePoint;

                        //経過時間（max:question.time/min:0）
                        float bumpScale = 0f;
                        //ゲームオーバーでない場合
                        bumpScale = 1 + (context._vocabularyDataManager.isQuestionParameter.isTime - context.elapsedTime) / context._vocabularyDataManager.isQuestionParameter.isTime;

                        iScore = (int)(iScore * bumpScale + 0.5f);

                        GameObject answer = CreateAnswer(true) as GameObject;
                        var evalMark = answer.GetComponent<VocabularyGameEvalmarkController>();

                        // Tiers are checked fastest first, so a tap under isBaseTime2 gets only
                        // the higher bonus. For example, with thresholds of 1 and 2 seconds, a 0.8
                        // s tap lands here and a 1.5 s tap in the next branch.
                        if (context.TimeGauge.ElapsedTime < context._vocabularyDataManager.isParameter.isBaseTime2)
                        {
                            context.ExcellentImage.transform.SetAsLastSibling();
                            context.ExcellentImage.enabled = true;

                            // Combo points use ComboCount before this answer is counted. On the
                            // third correct answer in a row ComboCount is 2, which adds 2 ×
                            // isComboBase; with ComboCount 0 the combo term is zero.
                            if (context.ComboCount == 0)
                            {
                                addScore = context._vocabularyDataManager.isParameter.isBonusPoint2 + iScore;
                            }
                            else
                            {
                                addScore = context._vocabularyDataManager.isParameter.isBonusPoint2 + iScore + context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount;
                            }

                            // A negative bonus setting still changes addScore but adds nothing to
                            // lighningScore, which EndConnect subtracts when it derives the combo
                            // score.
                            int ibonusPonit = context._vocabularyDataManager.isParameter.isBonusPoint2;
                            if (ibonusPonit < 0) {
                                ibonusPonit = 0;
                            }
                            context.lighningScore += ibonusPonit;
                            context.lighningCount2++;

                            Debug.Log("スコアログ" +
                                      " 問題 " + context.CurrentQuestionCount.ToString() +
                                      " コンボ回数 " + (context.ComboCount - 1).ToString() +
                                      " タッチ時間 " + context.TimeGauge.ElapsedTime.ToString() +
                                      " 瞬間タッチ２ " +
                                      " タイム補正値 " + bumpScale.ToString() +
                                      " ベース点数 " + iScore.ToString() +
                                      " コンボ点数 " + (context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount).ToString() +
                                      " ボーナス点 " + context._vocabularyDataManager.isParameter.isBonusPoint2.ToString() +
                                      " 総合点数 " + addScore.ToString()
                                     );
                        }
                        else if (context.TimeGauge.ElapsedTime < context._vocabularyDataManager.isParameter.isBaseTime)
                        {
                            if (context.ComboCount == 0)
                            {
                                addScore = context._vocabularyDataManager.isParameter.isBonusPoint + iScore;
                            }
                            else
                            {
                                addScore = context._vocabularyDataManager.isParameter.isBonusPoint + iScore + context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount;
                            }
                            int ibonusPonit = context._vocabularyDataManager.isParameter.isBonusPoint;
                            if (ibonusPonit < 0) {
                                ibonusPonit = 0;
                            }
                            context.lighningScore += ibonusPonit;
                            context.lighningCount++;

                            Debug.Log("スコアログ" +
                                      " 問題 " + context.CurrentQuestionCount.ToString() +
                                      " コンボ回数 " + (context.ComboCount - 1).ToString() +
                                      " タッチ時間 " + context.TimeGauge.ElapsedTime.ToString() +
                                      " 瞬間タッチ " +
                                      " タイム補正値 " + bumpScale.ToString() +
                                      " ベース点数 " + iScore.ToString() +
                                      " コンボ点数 " + (context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount).ToString() +
                                      " ボーナス点 " + context._vocabularyDataManager.isParameter.isBonusPoint.ToString() +
                                      " 総合点数 " + addScore.ToString()
                                     );
                        }
                        else
                        {
                            // Slower than both thresholds: only the time-scaled base points and
                            // the combo points count, and no fast-tap counter moves.
                            if (context.ComboCount == 0)
                            {
                                addScore = iScore;
                            }
                            else
                            {
                                addScore = iScore + context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount;
                            }

                            Debug.Log("スコアログ" +
                                      " 問題 " + context.CurrentQuestionCount.ToString() +
                                      " コンボ回数 " + (context.ComboCount - 1).ToString() +
                                      " タッチ時間 " + context.TimeGauge.ElapsedTime.ToString() +
                                      " 通常タッチ " +
                                      " タイム補正値 " + bumpScale.ToString() +
                                      " ベース点数 " + iScore.ToString() +
                                      " コンボ点数 " + (context._vocabularyDataManager.isParameter.isComboBase * context.ComboCount).ToString() +
                                      " 総合点数 " + addScore.ToString()
                                     );
                        }

                        // score keeps only the time-scaled base points; the total takes addScore.
                        context.score += iScore;
                        UpdateScore(addScore);

                        // The next steps wait until the correct-answer animation has played once;
                        // meanwhile the input blocker stays on.
                        yield return new WaitUntil(() => IsAnimEnd(answer));
                        UnityEngine.Object.Destroy(answer);
                    }

                    context.ExcellentImage.enabled = false;

                    yield return null;

                    // A correct answer stores the gauge time as both time and realTime, replacing
                    // the initial limit values.
                    if (context.CurrentQuestionCount < PlayData.Instance.GameResult.orgPlayError.Count)
                    {
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].time = context.TimeGauge.ElapsedTime;
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].realTime = context.TimeGauge.ElapsedTime;
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].crrect = true;
                    }

                    //最大コンボ数を記録
                    if (context.MaxComboCount < context.ComboCount)
                    {
                        context.MaxComboCount = context.ComboCount;
                    }

                    //コンボ数加算
                    context.ComboCount++;
                    // The streak banner appears from the second consecutive correct answer; after
                    // three in a row it shows 3.
                    if (context.ComboCount >= 2) {
                        if (!context.ConsecutiveCorrect.activeSelf)
                        {
                            context.ConsecutiveCorrect.SetActive(true);
                        }
                        context.ConsecutiveCorrectText.text = string.Format("{0}問 連続正解", context.ComboCount);
                    }

                    //次の問題へ
                    context.CurrentQuestionCount++;
                }
                else                                                       //不正解
                {
                    // 正解しなかったかるた、不正解
                    context.isCarutas[context.isTapCarutaCount].Failed();

                    // 不正解アニメーション
                    if (context.isTapCarutaCount < context.isSelectQuestion.isSelect)
                    {
                        // Slots below isSelect are the ones the layout filled, so a tap on a shown
                        // card plays the incorrect animation.
                        GameObject answer = CreateAnswer(false) as GameObject;
                        yield return new WaitUntil(() => IsAnimEnd(answer));
                        UnityEngine.Object.Destroy(answer);
                    }

                    if (context.CurrentQuestionCount < PlayData.Instance.GameResult.orgPlayError.Count)
                    {
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].crrect = false;

                        // A wrong answer replaces the record's id with the tapped card's id and
                        // stores that card's text as errorEn. time keeps the limit, while realTime
                        // gets the tap time.
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].Id = context.isCarutas[context.isTapCarutaCount].Id;
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].errorEn = context._vocabularyDataManager.GetCarutaText(context.isCarutas[context.isTapCarutaCount].Id);
                        PlayData.Instance.GameResult.orgPlayError[context.CurrentQuestionCount].realTime = context.TimeGauge.ElapsedTime;
                    }

                    // ミス回数
                    context.isMissCount++;
                    // コンボリセット
                    context.ComboCount = 0;
                    // コンボ表記オフ
                    if (context.ConsecutiveCorrect.activeSelf)
                    {
                        context.ConsecutiveCorrect.SetActive(false);
                    }

                    //次の問題へ
                    context.CurrentQuestionCount++;
                }
                // The tap flag clears only after the animations. The input blocker stays active
                // until the next question's layout switches it off, or stays on if the game
                // finishes.
                context.isTap = false;
                ChangeState();
            }

            /// <summary>
            /// Hides the cards and chooses the next state: another Question while
            /// CurrentQuestionCount is below the list size, otherwise Finish. For example, with 10
            /// questions, the counter reaching 10 ends the game.
            /// </summary>
            private void ChangeState()
            {
                //かるたを非表示
                context.ResetCarutas();

                //問題が残っていれば次の問題、なければゲーム終了
                if (context.QuestionList.Count > context.CurrentQuestionCount)
                {
                    context.ChangeState(GameState.Question);
                }
                else
                {
                    context.ChangeState(GameState.Finish);
                }
            }


            /// <summary>
            /// Adds to the total and caps it at 9999999, so 9999950 + 120 gives 9999999. Any
            /// running score animation coroutine is stopped.
            /// </summary>
            private void UpdateScore(int addScore)
            {
                context.totalScore += addScore;
                //表示上限に。１０００万↑足すなよ！
                if (context.totalScore > 9999999)
                {
                    context.totalScore = 9999999;
                }
                //アニメーション用コルーチンをいったん止める
                if (context.updateScoreCoroutine != null)
                {
                    context.StopCoroutine(context.updateScoreCoroutine);
                    context.updateScoreCoroutine = null;
                }
            }

            /// <summary>
            /// Instantiates the correct or incorrect animation prefab and parents it under the
            /// controller's child named game_camvas, keeping its local layout. The caller destroys
            /// it after IsAnimEnd.
            /// </summary>
            private object CreateAnswer(bool success)
            {
                GameObject answer = null;
                if (success)
                {
                    answer = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/Envsion/Vocabulary/Play/Anim/correct/correct"));
                }
                else
                {
                    answer = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/Envsion/Vocabulary/Play/Anim/incorrect/Incorrect"));
                }
                Transform gameCanvas = context.transform.Find("game_camvas");
                answer.transform.SetParent(gameCanvas, false);
                return answer;
            }

            private bool IsAnimEnd(GameObject anserObj)
            {
                // アニメーションが終わったか
                var anim = anserObj.transform.GetChild(0).GetComponent<Animator>();
                // normalizedTime counts completed loops of the current animator state on layer 0.
                // A value above 1 means the first play-through of the first child's animation has
                // ended.
                return 1 < anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }

            public override void StateOut()
            {
                // 正解ステートが終わったとき
            }
        }

        #endregion

        #region クラス：ゲーム終了間際関連処理
        /// <summary>
        /// Final state: records a debug statistics entry in debug builds, waits two seconds, then
        /// runs EndConnect to send the results and change scenes.
        /// </summary>
        public class FinishVocabularyGameState : VocabularyGameStateBase
        {
            public FinishVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Finish)
            { }

            public override void StateIn()
            {
                context.StartCoroutine(GameClearEffect());
            }

            public override void StateOut()
            { }

            private IEnumerator GameClearEffect()
            {
                if (PlayData.Instance.isDebugBuild)
                {
                    //統計データ記録
                    string num = "";
                    Statistics data = new Statistics();
                    data.question = num;
                    data.missCount = PlayData.Instance.statistics.missCount;
                    data.answerTime = context.answerTime;
                    PlayData.Instance.statisticsList.Add(data);
                }

                var missCount = context.isMissCount;

                // 演出終了＋終了コネクト
                yield return new WaitForSeconds(2f);
                // Yielding the IEnumerator runs EndConnect as a nested coroutine, so this state's
                // coroutine ends only after EndConnect does.
                yield return context.EndConnect();
            }
        }
        #endregion

        #region クラス：メインゲーム関連処理
        /// <summary>
        /// The answering phase: cards are shown, the gauge runs and the per-question clock advances
        /// every frame. A time-out is signalled by setting isTapCarutaCount to -1 and requesting
        /// Answer.
        /// </summary>
        public class MainVocabularyGameState : VocabularyGameStateBase
        {
            public MainVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Main)
            { }

            public override void StateIn()
            {
                //ポーズボタンを有効にする
                context.PauseButton.interactable = true;

                //かるたリスト表示
                context.ReViewField();

                //問題表示
                context.wordText.enabled = true;

                // 経時
                //TimeGauge.maxValue を問題ごとにセットするイメージ
                // 問題ごとに制限時間を取得
                context.TimeGauge.StartTimer();
                // A time-out can arrive from this gauge event or from Update. Whichever comes
                // second is refused by ChangeState, because Answer is then current.
                context.TimeGauge.OnTimerEnd += OnTimerEnd;
            }

            /// <summary>
            /// Leaving Main disables pause; Menu and Pause enable it themselves as needed.
            /// </summary>
            public override void StateOut()
            {
                //ポーズボタンを無効にする
                context.PauseButton.interactable = false;
            }

            public override void Update()
            {
                // The clock is clamped to limitTime, and the time-out fires on the following
                // frame. For example, with a limit of 10, 9.99 + 0.02 is clamped to 10, and the
                // next frame's check 10 < 10 fails.
                if (context.elapsedTime < context.limitTime)
                {
                    context.elapsedTime += Time.deltaTime;
                    if (context.elapsedTime > context.limitTime)
                    {
                        context.elapsedTime = context.limitTime;
                    }
                    float rate = context.elapsedTime / context.limitTime;
                }
                else
                {
                    //最後のタップの時間からスコアを計算する
                    context.isTapCarutaCount = -1;
                    context.ChangeState(GameState.Answer);
                    return;
                }
            }

            private void OnTimerEnd()
            {
                //最後のタップの時間からスコアを計算する
                context.isTapCarutaCount = -1;
                context.ChangeState(GameState.Answer);
            }
        }
        #endregion

        #region クラス：メニュー関連処理
        /// <summary>
        /// Opens or closes the side menu. isMenuOpen lives on the controller and is flipped on
        /// every entry, so a first MenuButton_OnClick opens the menu and a second one, accepted as
        /// Menu from Menu, closes it.
        /// </summary>
        public class MenuVocabularyGameState : VocabularyGameStateBase
        {
            public MenuVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Menu)
            { }

            /// <summary>
            /// Cards and question text are hidden while the menu state is current; Main shows them
            /// again when it is re-entered.
            /// </summary>
            public override void StateIn()
            {
                //ポーズボタンを有効にする
                context.PauseButton.interactable = true;

                //かるたが見えないように
                for (int i = 0; i < context.isCarutas.Count; i++)
                {
                    context.isCarutas[i].gameObject.SetActive(false);
                }

                //問題見えないように
                context.wordText.enabled = false;

                //メニュー開けた状態にもどす
                context.isMenuOpen = !context.isMenuOpen;
                context.StartCoroutine(MenuButton());
            }

            public override void StateOut()
            { }

            private IEnumerator MenuButton()
            {
                // m_isClick keeps menu animations from overlapping: while one run is in progress,
                // CloseMenu and MenuButton_OnClick do nothing.
                if (!context.m_isClick)
                {
                    context.m_isClick = true;
                    //ポーズボタンを無効にする
                    context.PauseButton.interactable = false;
                    // Opening adds the tappable tint behind the menu and plays the open animation.
                    // Closing plays the exit animation, waits 0.2 s for it, removes the tint and
                    // returns to Main.
                    if (context.isMenuOpen)
                    {
                        context.CreateFilter(CloseMenu, context.sideMenu.transform);
                        (context.sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("st_wait", "st_stop_k01");
                        if (context.isPlayVoice)
                        {
                            context.SoundButton.SetEnable(false);                     //押せないように
                            Debug.Log("MenuVocabularyGameState: MenuButton(): 音声ボタンOFF");
                            yield return new WaitForSeconds(0.2f);     //終わるのを待って
                        }
                    }
                    else
                    {
                        (context.sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("go_out_k01", "st_out_k01");
                        yield return new WaitForSeconds(0.2f);         //出るのを待って
                        context.RemoveFilter();
                        context.ChangeState(GameState.Main);
                        if (context.isPlayVoice)
                        {
                            yield return new WaitForSeconds(0.2f);     //フェードを待って
                            context.SoundButton.SetEnable(true);
                            Debug.Log("MenuVocabularyGameState: MenuButton(): 音声ボタンON");
                        }
                    }
                    //ポーズボタンを有効にする
                    context.PauseButton.interactable = true;
                    context.m_isClick = false;
                }
            }

            /// <summary>
            /// Tapping the tint closes the menu by flipping isMenuOpen itself and rerunning the
            /// coroutine, without creating a new state.
            /// </summary>
            private void CloseMenu()
            {
                if (!context.m_isClick)
                {
                    context.isMenuOpen = !context.isMenuOpen;
                    context.StartCoroutine(MenuButton());
                }
            }
        }
        #endregion

        #region クラス：ポーズ処理
        /// <summary>
        /// Shows the retire confirmation popup and pauses the gauge. OK leaves the game through
        /// PauseRetireConnect; Cancel releases the popup and returns to Main.
        /// </summary>
        public class PauseVocabularyGameState : VocabularyGameStateBase
        {
            private Solvitra_PopupController _popupController;

            public PauseVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Pause)
            { }

            public override void StateIn()
            {
                //ストップはここ

                GameObject popup = PopupManager.GetSolvitra_StudyRetirePopup();
                _popupController = popup.GetComponent<Solvitra_PopupController>();
                _popupController.DataRepair("学習を中断しますか？"
                                            , null
                                            , null
                     , OnOk, OnCancel, "やめる", "学習を続ける"
                );

                context.TimeGauge.Pause();
                context.PauseButton.interactable = true;
                // An existing black filter means the menu was open, so the filter is removed and
                // the state switches straight back to Main.
                if (context.m_blackFilter == null)
                {
                    context.PauseButton.interactable = false;
                }
                else
                {
                    context.PauseButton.interactable = true;
                    context.RemoveFilter();
                    context.ChangeState(GameState.Main);
                }
            }

            public override void StateOut()
            { }

            private void OnOk()
            {
                context.StartCoroutine(context.PauseRetireConnect());
            }

            private void OnCancel()
            {
                context.PauseButton.interactable = true;
                context.RemoveFilter();
                context.ChangeState(GameState.Main);

                _popupController.Release();
            }
        }
        #endregion

        #region クラス：クリア基準関連処理
        /// <summary>
        /// Presents one question. It enables the sound button, bumps the visible question number
        /// and clears the field, then plays the voice and waits for it to start. Finally it shows
        /// the text or "SOUND ONLY", lays out the cards and enters Main.
        /// </summary>
        public class QuestionVocabularyGameState : VocabularyGameStateBase
        {
            public QuestionVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Question)
            { }

            public override void StateIn()
            {
                //音声ボタンも使用設定に応じて使用
                context.SoundButton.SetEnable(false);

                var getQuestion = context.GetQuestion();
                Debug.Log("QuestionVocabularyGameState :" + getQuestion + ":" + context.isSelectQuestion.isVoiceFile + ":" + context.isSelectQuestion.isVoiceText);
                // Each branch enables the sound button and marks the question as voiced; they
                // differ only in their log output.
                if (string.IsNullOrEmpty(getQuestion))
                {
                    context.SoundButton.SetEnable(true);
                    context.isPlayVoice = true;
                    Debug.Log("Vocabulary: StateIn(): サウンドオンリー: " + true.ToString());
                }
                else if (string.IsNullOrEmpty(context.isSelectQuestion.isVoiceFile))
                {
                    Debug.Log("Vocabulary: StateIn(): ファイルなし");
                    context.SoundButton.SetEnable(true);
                    context.isPlayVoice = true;
                    Debug.Log("Vocabulary: StateIn(): ファイルなし: ボイスあり");
                }
                else
                {
                    context.SoundButton.SetEnable(true);
                    context.isPlayVoice = true;
                    Debug.Log("Vocabulary: StateIn(): ファイルあり: ボタンON");
                }
                context.StartCoroutine(ShowQuestionText());
            }

            public override void StateOut()
            {
            }

            private IEnumerator ShowQuestionText()
            {
                // 問題数表記
                int currentNum = int.Parse(context.questionCurrentNumber.text);
                // The counter is parsed from the label, so "3" becomes "4". Start sets the label
                // to "0", so the first question shows 1.
                currentNum += 1;
                context.questionCurrentNumber.text = currentNum.ToString();
                yield return null;

                context.ClearObject();

                yield return new WaitForEndOfFrame();

                if (string.IsNullOrEmpty(context.GetQuestion()))
                {
                    Debug.Log("Vocabulary: テキストなし");
                    
                    context.GetQuestionText().text = "SOUND ONLY";

                    bool playResult = false;
                    Debug.Log("Question: SetPlaySound()");
                    // PlayQuestionVoice reports success through the callback. Only on success does
                    // the loop wait until the AudioSource actually reports playing; after a failed
                    // play the code continues at once.
                    yield return context._vocabularyDataManager.PlayQuestionVoice(context.isSelectQuestion, context.isAudioSource, (bool x) => { playResult = x; });
                    //音声が再生されているか調べて、されていなかったら、
                    if (playResult)
                    {
                        while (context.isAudioSource.isPlaying == false) { yield return null; }
                    }
                }
                else
                {
                    Debug.Log("Vocabulary: テキストあり");
                    bool playResult = false;
                    Debug.Log("Question: SetPlaySound()");
                    yield return context._vocabularyDataManager.PlayQuestionVoice(context.isSelectQuestion, context.isAudioSource, (bool x) => { playResult = x; });
                    //音声が再生されているか調べて、されていなかったら、
                    if (playResult)
                    {
                        while (context.isAudioSource.isPlaying == false) { yield return null; }
                    }
                    // For text questions, the text appears only once the voice has started or
                    // failed.
                    context.GetQuestionText().text = context.GetQuestion();

                }

                // ResetField starts the layout coroutine and returns. The state switches to Main
                // one frame later, while the layout enables input on its own schedule.
                context.ResetField();

                yield return null;

                context.ChangeState(GameState.Main);
            }
            /// <summary>
            /// Passes the question text to the TextControl on the canvas found by name and waits
            /// while it reports isMonitored.
            /// </summary>
            public IEnumerator SetViewText()
            {
                Debug.Log("Question: SetViewText()");
                TextControl textCtrl = GameObject.Find("uGuiCanvas").GetComponent<TextControl>();
                textCtrl.SetMonitoringText(context.GetQuestionText(), context.GetQuestion());
                while (textCtrl.isMonitored)
                {
                    yield return null;
                }
            }
        }
        #endregion

        #region 再実行処理
        /// <summary>
        /// Replays the current question without moving on. It pauses the gauge, hides the cards,
        /// plays the voice again and restores the text, then shows the same cards and returns to
        /// Main after 0.2 s. Its base is given GameState.Question, so State reports Question while
        /// it runs.
        /// </summary>
        public class RetryVocabularyGameState : VocabularyGameStateBase
        {
            public RetryVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Question)
            { }

            public override void StateIn()
            {
                Debug.Log("OverrideStateIn");
                //操作できないようにする
                context.SoundButton.SetEnable(false);

                //時間止める
                context.TimeGauge.Pause();
                Debug.Log("Vocabulary: StateIn()");
                context.StartCoroutine(ShowQuestionText());
            }

            public override void StateOut()
            {

            }


            //Mainステートの中の問題ステートの中のStateInをオーバーライドしているため
            private IEnumerator ShowQuestionText()
            {

                // Every card is hidden for the replay, including the ones ReViewField will show
                // again afterwards.
                Debug.Log("Vocabulary: ShowQuestionText()");
                for (int i = 0; i < context.isCarutas.Count; i++)
                {
                    Debug.Log("Vocabulary: ShowQuestionText(): かるた非表示");
                    context.isCarutas[i].gameObject.SetActive(false);
                }

                yield return new WaitForEndOfFrame();

                if (string.IsNullOrEmpty(context.GetQuestion()))
                {
                    Debug.Log("Vocabulary: ShowQuestionText(): テキストなし");

                    context.GetQuestionText().text = "SOUND ONLY";

                    bool playResult = false;
                    Debug.Log("Retry: SetPlaySound()");
                    yield return context._vocabularyDataManager.PlayQuestionVoice(context.isSelectQuestion, context.isAudioSource, (bool x) => { playResult = x; });
                    //音声が再生されているか調べて、されていなかったら、
                    if (playResult)
                    {
                        while (context.isAudioSource.isPlaying == false) { yield return null; }
                    }
                }
                else
                {
                    Debug.Log("Vocabulary: ShowQuestionText(): テキストあり");
                    bool playResult = false;
                    Debug.Log("Retry: SetPlaySound()");

                    yield return context._vocabularyDataManager.PlayQuestionVoice(context.isSelectQuestion, context.isAudioSource, (bool x) => { playResult = x; });
                    //音声が再生されているか調べて、されていなかったら、
                    if (playResult)
                    {
                        while (context.isAudioSource.isPlaying == false) { yield return null; }
                    }
                    context.GetQuestionText().text = context.GetQuestion();
                }

                // Unlike the Question state, no new layout is drawn, so the same cards and the
                // same correct slot come back.
                context.ReViewField();

                yield return new WaitForSeconds(0.2f);
                context.ChangeState(GameState.Main);
                // The sound button is enabled again only after Main has been entered.
                context.SoundButton.SetEnable(true);
            }

            public IEnumerator SetViewText()
            {
                Debug.Log("Retry: SetViewText()");
                TextControl textCtrl = GameObject.Find("uGuiCanvas").GetComponent<TextControl>();
                textCtrl.SetMonitoringText(context.GetQuestionText(), context.GetQuestion());
                while (textCtrl.isMonitored)
                {
                    yield return null;
                }
            }
        }
        #endregion

        #region 基底クラス：ゲーム状態
        /// <summary>
        /// ゲーム状態基底クラス
        /// </summary>
		public class VocabularyGameStateBase
        {
            /// <summary> ゲーム状態一覧 </summary>
            public enum GameState
            {
                None = 0,
                Wait,		//ロード待ち
                Pause,		//一時停止
                Menu,		//ポップアップメニュー
                Question,	//問題提示
                Main,		//メイン
                Answer,     //正解不正解の判定
                Finish,     //ゲーム終了（リトライ）
                Retry,		//もう一度遊ぶ
            }

            private GameState state;
            public GameState State { get { return state; } }
            /// <summary>
            /// The controller shared by all states. As nested classes, the states reach its private
            /// fields and methods through it.
            /// </summary>
            protected VocabularyGameButtonController context;

            //コンストラクタ
            public VocabularyGameStateBase(VocabularyGameButtonController cxt, GameState st)
            {
                this.context = cxt;
                this.state = st;
            }
            //ステートに入ったとき
            public virtual void StateIn()
            { }
            //ステートから抜けたとき
            public virtual void StateOut()
            { }
            //ステート毎の更新処理
            public virtual void Update()
            { }
        }
        #endregion

        #region クラス：待機処理
        /// <summary>
        /// ゲーム準備中状態クラス
        /// </summary>
        public class WaitVocabularyGameState : VocabularyGameStateBase
        {
            public WaitVocabularyGameState(VocabularyGameButtonController context)
                : base(context, GameState.Wait)
            { }

            /// <summary>
            /// Disables pause, then waits one frame at a time until the scene controller finishes
            /// its scene change, and then starts the first question.
            /// </summary>
            public override void StateIn()
            {
                //ポーズボタンを無効にする
                context.PauseButton.interactable = false;
                context.StartCoroutine(Wait());
            }

            private IEnumerator Wait()
            {
                while (SceneController.Instance.isChangeScene)
                {
                    yield return null;
                }

                context.ChangeState(GameState.Question);
            }

            public override void StateOut()
            { }
        }
        #endregion

    }
}
