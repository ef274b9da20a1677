/*
 * Runs one phonics word-building mini-game screen. Start prepares the result data and UI, loads
 * the phonics data and builds a field of pipes (one slot per phonics unit of a target word) and 18
 * letter balls, then waits for a touch-to-start prefab to go away before play begins. The player
 * drags balls into pipes through pointer callbacks set on every pipe and ball. Once every pipe
 * holds a ball, CoCheckAnswer spells the word and either sends the ball back or plays the
 * fireworks sequence, adds score and fills one quota slot. The GameState field, set only through
 * ChangeState, decides which inputs are enabled, and Update runs the clock only in Playing when no
 * clear sequence is running. The game ends when five words are answered or time runs out, and
 * EndConnect adds a time bonus and loads a result or home scene depending on the organization
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx.Async;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using ToolSystem.Math;
using Project.Common;
using Project.Quest;
using Project.Home;


namespace Project.PhonicsGame
{

    /// <summary>
    /// ファンクションボタンの挙動を管理するクラス
    /// </summary>
    public class PhonicsGameButtonController : PrefabObjectBase
    {
        /// <summary>
        /// バー系の見た目
        /// </summary>
        [SerializeField] private GameObject pipePrefab;

        /// <summary>
        /// ボールの見た目
        /// </summary>
        [SerializeField] private GameObject ballPrefab;

        /// <summary>
        /// 花火フォント
        /// </summary>
        [SerializeField] private GameObject fireworksFontPrefab;

        /// <summary>
        /// ヒントオブジェクト
        /// </summary>
        [SerializeField] private GameObject hintPrefab;

        /// <summary>
        /// ヒントエフェクト
        /// </summary>
        [SerializeField] private GameObject hintEffectPrefab;

        /// <summary>
        /// レベルを表示するUI
        /// </summary>
        [SerializeField] private LayoutUGUINumber levelNumber;

        /// <summary>
        /// スコアを表示するUI
        /// </summary>
        [SerializeField] private LayoutUGUINumber scoreNumber;

        /// <summary>
        /// ノルマ系の親
        /// </summary>
        private List<UguiInfoComponent> norma = new List<UguiInfoComponent>();

        /// <summary>
        /// ボールの親
        /// </summary>
        [SerializeField] private List<RectTransform> sphereContent = new List<RectTransform>();

        /// <summary>
        /// バーの親
        /// </summary>
        [SerializeField] private RectTransform pipeContent;

        /// <summary>
        /// 制限時間を表示するゲージ
        /// </summary>
        [SerializeField] private UguiInfoComponent timeGauge;

        /// <summary>
        /// ボール返しボタン
        /// </summary>
        [SerializeField] private UguiInfoComponent ballResetButton;

        /// <summary>
        /// ポーズボタン
        /// </summary>
        [SerializeField] private UguiInfoComponent pauseButton;

        /// <summary>
        /// メニューボタン
        /// </summary>
        [SerializeField] private UguiInfoComponent menuToggle;

        /// <summary>
        /// サイドメニュー
        /// </summary>
        [SerializeField] private UguiInfoComponent sideMenu;

        /// <summary>
        /// 背景エフェクト
        /// </summary>
        [SerializeField] private UguiInfoComponent bgEff;

        /// <summary>
        /// ポーズフォント
        /// </summary>
        [SerializeField] private UguiInfoComponent pauseFnt;

        /// <summary>
        /// タイムリミットフォント
        /// </summary>
        [SerializeField] private UguiInfoComponent timesUpFnt;

        /// <summary>
        /// バー系の最初の花火演出
        /// </summary>
        [SerializeField] private MainFireworks mainFireworks;

        /// <summary>
        /// バー系の花火演出２
        /// </summary>
        [SerializeField] private RandomFireworks randomFireworks;

        /// <summary>
        /// 最終演出
        /// </summary>
        [SerializeField] private BonusFireworks bonusFireworks;

        /// <summary>
        /// タイトル含めた単語が表示されるエリア
        /// </summary>
        [SerializeField] private UguiInfoComponent wordArea;

        /// <summary>
        /// 日本語訳が表示されるエリア
        /// </summary>
        [SerializeField] private Text translateWordArea;

        /// <summary>
        /// 解答したときのメッセージを出すエリア
        /// </summary>
        [SerializeField] private Text answerMessage;

        /// <summary>
        /// 残り時間ダミー
        /// </summary>
        [SerializeField] private UguiInfoComponent remainTimeDummy;

        /// <summary>
        /// リタイアボタン
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_retireButton;

        /// <summary>
        /// ヘルプボタン
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_helpButton;

        /// <summary>
        /// ノルマ演出
        /// </summary>
        [SerializeField] private UguiInfoComponent normaSet;
        
        /// <summary>
        /// ボールの放出元パイプ
        /// </summary>
        private AlphabetPipeInfo currentBallOutPipe;

        /// <summary>
        /// 保持しているボール
        /// </summary>
        private AlphabetBallInfo hasBall;

        /// <summary>
        /// 正解した個数
        /// </summary>
        private int correctNum = 0;

        /// <summary>
        /// 経過時間
        /// </summary>
        private float elapsedTime;

        /// <summary>
        /// ひとつ前のフレームでの経過時間
        /// </summary>
        private float preElapsedTime;

        /// <summary>
        /// 解答するごとに0になる時間
        /// </summary>
        private float currectAnswerTime = 0;
        
        /// <summary>
        /// タイムリミット
        /// </summary>
        [SerializeField] private float limitTime = 180;

        /// <summary>
        /// フォニックスヒントボタンを使ったときにかかる時間
        /// </summary>
        private float hintButtonCostTime = 5f;

        /// <summary>
        /// メニューが開いているかどうか
        /// </summary>
        private bool isMenuOpen;

        /// <summary>
        /// MiniGameApiDataの拡張クラス
        /// </summary>
        private MiniGameApiData isMiniGameApiData;

        /// <summary>
        /// 総合スコア
        /// </summary>
        private int totalScore;

        /// <summary>
        /// パイプのリスト
        /// </summary>
        private List<AlphabetPipeInfo> pipeObjectList = new List<AlphabetPipeInfo>();

        /// <summary>
        /// ボールのリスト
        /// </summary>
        private List<AlphabetBallInfo> ballObjectList = new List<AlphabetBallInfo>();

        /// <summary>
        /// アルファベットのパイプの縦の数
        /// </summary>
        private int verticalNum = 3;

        /// <summary>
        /// アルファベットのパイプの横の数
        /// </summary>
        private int horizontalNum = 6;

        /// <summary>
        /// ノルマ個数
        /// </summary>
        private int clearNormaNum = 5;

        /// <summary>
        /// 候補に上がってくる答えのリスト
        /// </summary>
        private List<CorrectWord> candidateAnswerList = new List<CorrectWord>();

        /// <summary>
        /// 現在答えとなっている２つの答え
        /// </summary>
        private CorrectWord[] currentAnswer = new CorrectWord[2];

        /// <summary>
        /// 正解した答えのリスト
        /// </summary>
        private List<CorrectWord> correctAnswerList = new List<CorrectWord>();

        /// <summary>
        /// 現在の単語形式 (-1が指定なしになりマジックナンバーになります)
        /// </summary>
        private int wordFormat = -1;

        /// <summary>
        /// Guard shared by the menu, retire and help handlers, so a tap is ignored while one of
        /// them is still being handled. MenuButton clears it after 0.2 seconds. The retire and help
        /// handlers clear it when no popup opens or when the popup is cancelled.
        /// </summary>
        private bool m_isClick;

        /// <summary>
        /// クリア演出を行っているか
        /// </summary>
        private bool isFireworksAnim;

        /// <summary>
        /// 単語数によるポイント
        /// </summary>
        private int wordNumPoint = 100;

        /// <summary>
        /// フォニックス数によるポイント
        /// </summary>
        private int phonicsNumPoint = 300;

        /// <summary>
        /// 現在のゲームのステート
        /// </summary>
        private GameState currentState = GameState.NonStart;

        /// <summary>
        /// 花火の演出
        /// </summary>
        public enum FireworksPattern
        {
            /// <summary>
            /// CoCheckAnswer picks the pattern from the letter count of the answered word: fewer
            /// than 4 letters gives Low, 4 to 7 gives Middle, and 8 or more gives High. Only High
            /// also fires the pipe pillars and their sound.
            /// </summary>
            Low,
            Middle,
            High,
        }

        /// <summary>
        /// スコアの演出用のコルーチン変数
        /// </summary>
        private Coroutine updateScoreCoroutine;

        /// <summary>
        /// ゲームのモードのステート
        /// </summary>
        public enum GameState
        {
            /// <summary>
            /// ゲーム開始前
            /// </summary>
            NonStart,

            /// <summary>
            /// ゲーム中
            /// </summary>
            Playing,

            /// <summary>
            /// メニュー画面開いている
            /// </summary>
            Menu,

            /// <summary>
            /// ポーズ画面開いている
            /// </summary>
            Pause,

            /// <summary>
            /// ヒントを出している
            /// </summary>
            Hint,

            /// <summary>
            /// 正負判定を行っている
            /// </summary>
            CheckAnswer,

            /// <summary>
            /// 正解演出を行っている
            /// </summary>
            CorrectAnswer,

            /// <summary>
            /// 不正解演出を行っている
            /// </summary>
            IncorrectAnswer,

            /// <summary>
            /// ゲーム終了
            /// </summary>
            Finish,
        }

        /// <summary>
        /// 現在のヒントの文字を開放した数
        /// </summary>
        private int currentHintNum = 0;

        /// <summary>
        /// 英単語「phonics」用ヒント機能クラス
        /// </summary>
        private PhonicsHintController hintObj;

        /// <summary>
        /// ゲーム内のフィルター
        /// </summary>
        private GameObject m_blackFilter;

        /// <summary>
        /// ヒントが出た時、演出後に出るフィルター
        /// </summary>
        private GameObject m_clearFilter;

        /// <summary>
        /// デバックをオンにしていると出てくるボタンのリスト
        /// </summary>
        private List<GameObject> debugUIList = new List<GameObject>();

        /// <summary>
        /// デバッグ用 単語
        /// </summary>
        private Text debugText;

        /// <summary>
        /// デバック時に利用可能なボールのリスト
        /// </summary>
        private List<int> debugPhonicsBalls = new List<int>();

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        private void Start()
        {
            // リザルト用リザルトデータの生成
            PlayData.Instance.GameResultClear();
            // The result quota is fixed at 5, the same count as clearNormaNum, which
            // CorrectAnswerState compares against to finish the game.
            PlayData.Instance.GameResult.Noruma = 5;

            // 音用のコンポーネントを先に付けておく
            this.gameObject.AddComponent<AudioSource>();

            // Both texts stay hidden until PauseButton_OnClick or GameTimesupEffect enables them.
            pauseFnt.View.enabled = false;
            timesUpFnt.View.enabled = false;

            // For organization play, the level of the selected item is replaced from DataManager
            // before levelNumber displays it. InitializePhonics and the redraw in
            // CreateCorrectAnswerList read the level back from levelNumber.Number, so this
            // assignment has to come first.
            if (PlayData.Instance.isOrganization) {
                PlayData.Instance.PlayGameInfo.smallItem.level = DataManager.Instance.GetMiniGameLevelOrg(PlayData.Instance.PlayGameInfo.smallItem.id);
                Debug.Log("PlayData.Instance.PlayGameInfo.smallItem.id " + PlayData.Instance.PlayGameInfo.smallItem.id.ToString());
            }
            // levelNumber is both the on-screen level and the level that every later
            // candidate-word lookup uses.
            levelNumber.SetNumber( PlayData.Instance.PlayGameInfo.smallItem.level );

            // ノルマ
            foreach (Transform data in normaSet.transform) {
                // Every child of normaSet is taken as one quota slot. After the reverse, index 0
                // is the last child in the hierarchy, and CorrectAnswerState fills slots from
                // index 0 upward.
                norma.Add(data.GetComponent<UguiInfoComponent>());
            }
            // The list is reversed here, before any slot is set up, so the setup loop and
            // CorrectAnswerState use the same order.
            norma.Reverse();
            (normaSet.View as AbsoluteLayout).StartAllAnimGoStop("04");

            // Each slot starts on animation "00" with an empty white label. CorrectAnswerState
            // later switches the first correctNum slots to "01" and writes the answered words into
            // them.
            for (var i = 0; i < norma.Count; i++) {
                // 初期状態のアニメーションを設定する
                var normaView = norma[i].transform.Find( "mg_f_norma1 (AbsoluteLayout)" ).GetComponent<UguiInfoComponent>();
                ( normaView.View as AbsoluteLayout ).StartAllAnimGoStop("00");
				// The label is looked up again through the slot's parent, so the text sits beside
				// the animated slot view and not inside it.
				normaView.transform.parent.GetComponentInChildren<Text>().GetComponent<UguiInfoComponent>().View.Col = Color.white;
				normaView.transform.parent.GetComponentInChildren<Text>().text = "";
            }

            // テキストの初期化
            Color col;
            // The parse result is ignored and col keeps whatever was parsed. The first value
            // colours the message text.
            ColorUtility.TryParseHtmlString("#111941ff", out col);
            answerMessage.GetComponent<UguiInfoComponent>().View.Col = col;
            // col is reused for a second value, which becomes the Outline colour. The Outline
            // component is added only here, once per screen.
            ColorUtility.TryParseHtmlString("#ffffffff", out col);
            answerMessage.text = "";
            // The message starts empty. The duplicate-answer, correct-split and not-enough-time
            // paths each fill it, play the parent's "go_in" animation and clear it again
            // afterwards.
            answerMessage.gameObject.AddComponent<Outline>().effectColor = col;

            // 最初に並べる位置
            for (var i = 0; i < 3; i++) {
                // The first three sphereContent entries are the ball rows that ResetField fills
                // six at a time. The list therefore needs at least three entries, or this loop
                // throws.
                var grid = sphereContent[i].GetComponent<HorizontalLayoutGroup>();
                grid.childForceExpandHeight = false;
                grid.childForceExpandWidth = true;
                grid.childAlignment = TextAnchor.UpperCenter;
            }

            // ボールを戻すボタン
            // リスナー登録
            ballResetButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(BallResetButton_OnClick);
            // 使えなくしておく
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);

            // ポーズボタン
            pauseButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PauseButton_OnClick);

            // メニューボタン
            menuToggle.GetComponent<LayoutUGUIToggle>().onClick.AddListener(MenuButton_OnClick);
            // The toggle starts on. MenuButton_OnClick and CloseMenu keep it in step with
            // isMenuOpen afterwards.
            menuToggle.GetComponentInChildren<Toggle>().isOn = true;
            // The side menu is moved to the end of the sibling order, so it draws above everything
            // else under the same parent.
            sideMenu.transform.SetAsLastSibling();

            // The dummy takes pauseFnt's sibling slot and is shifted 10 units left.
            // ShowTimeLimitIcon places the remaining-time icon under this dummy.
            remainTimeDummy.transform.SetSiblingIndex( pauseFnt.transform.GetSiblingIndex() );
            remainTimeDummy.View.MoveX = -10f;
            
            // 使えなくしておく
            menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);

            // リタイアボタンの初期化
            m_retireButton.onClick.AddListener( RetireButton_OnClick );

            // ヘルプボタンの初期化
            m_helpButton.onClick.AddListener( HelpButton_OnClick );

            // 通信用コンポーネントの追加
            isMiniGameApiData = this.gameObject.AddComponent<MiniGameApiData>();

            (bgEff.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 105);

            // デバッグ用UI作成
            if (PlayData.Instance.isDebugBuild) {
                // The debug buttons are built before the first ResetField. This means debugText
                // already exists when CreateCorrectAnswerList writes the first pair of words into
                // it.
                SetDebug();
            }

            // フォニックスデータの取得
            if (InitializePhonics()) {
                // The field is built only when the phonics data loaded. On failure no pipes, balls
                // or touch-to-start appear, and the state stays NonStart, so Update never advances
                // the clock.
                ResetField();

                // ボールの文字を見えなくする
                foreach (var ball in ballObjectList) {
                    // Ball letters are hidden until ShowTouchToStart reveals them, so the field
                    // cannot be read before the game starts.
                    ball.HideFont();
                }

                // TouchToStartの生成
                StartCoroutine( ShowTouchToStart() );
            }

            // フィルター作成
            CreateClearFilter();
            // The transparent full-screen filter starts inactive. HintButton_OnClick turns it on
            // to swallow taps while a hint plays.
            m_clearFilter.SetActive(false);
        }

        /// <summary>
        /// Waits, one frame at a time, until the touch-to-start prefab has been destroyed. This
        /// uses Unity's overloaded null check, which treats a destroyed object as null. After that
        /// it enters Playing, starts the mini-game music and shows the ball letters.
        /// </summary>
        public IEnumerator ShowTouchToStart()
        {
            // ToutchToStart
            var touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", transform);
            while(touch != null) {
                yield return null;
            }
            // Entering Playing runs PlayingState, which enables the menu toggle, pipes, balls and
            // pause button. Before this point none of them respond.
            ChangeState(GameState.Playing);
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.MiniGame);

            foreach (var ball in ballObjectList) {
                ball.ShowFont();
            }
            yield break;
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {
            // The clock runs only in Playing. Pause, Menu, CheckAnswer and the other states freeze
            // both elapsedTime and the per-answer timer.
            if (currentState == GameState.Playing) {
                // While a correct-answer sequence is playing, the clock is frozen even if the
                // state has already switched back to Playing.
                if (!isFireworksAnim) {
                    elapsedTime += UnityEngine.Time.deltaTime;
                    currectAnswerTime += UnityEngine.Time.deltaTime;
                    // elapsedTime is clamped, so it never passes limitTime. The equality check
                    // then fires exactly once, because Finish leaves Playing. Example with
                    // limitTime 180: 179.99 + 0.02 clamps to 180 and the game finishes.
                    elapsedTime = Mathf.Min(elapsedTime, limitTime);
                    // The exact comparison works because Mathf.Min returns limitTime itself once
                    // the sum reaches or passes it.
                    if (limitTime == elapsedTime) {
                        // 残り時間を0秒
                        elapsedTime = limitTime;

                        // ゲーム終了状態に遷移
                        ChangeState(GameState.Finish);
                    }
                }

                // Detects the frame on which elapsedTime crosses 30 seconds before the limit (150
                // with the default 180), using the previous frame's value. The Exist check
                // prevents a second icon while the first is still showing.
                if (preElapsedTime <= limitTime - 30f && elapsedTime >= limitTime - 30f
                    && !ResourceAccessor.Exist("oth_time_limit_layout_root")) {
                    StartCoroutine(ShowTimeLimitIcon(30));
                }
                // Stored every Playing frame, so the next frame's crossing test compares against
                // this frame.
                preElapsedTime = elapsedTime;
            } else {
               // Outside Playing the clock is only clamped. A hint can add time while paused, so
               // without this the gauge could read past the limit.
               elapsedTime = Mathf.Min(elapsedTime, limitTime);
            }

            // ゲージ
            float ratio = elapsedTime / limitTime;
			(timeGauge.View as AbsoluteLayout).StartAllAnimGoStopFrame((int)( 200f * ratio ),  (int)( 200f * ratio ));
        }

        /// <summary>
        /// 残り時間の表示を再生する
        /// </summary>
        private IEnumerator ShowTimeLimitIcon(int remainTime) {
            // The icon comes from the common prefab set, is moved under remainTimeDummy, and gets
            // the remaining seconds to display.
            var commonPrefab = ResourceAccessor.GetCommonPrefab("oth_time_limit_layout_root", gameObject.transform);
            var panel = commonPrefab.GetComponent<CommonPartsController>();
            // The final false argument keeps the icon's local layout when it is reparented under
            // the dummy.
            commonPrefab.SetParent( remainTimeDummy.gameObject, false );
            panel.SetTimeLimit( remainTimeDummy.gameObject, remainTime );
            yield return new WaitForSeconds(1f);

            // The icon is cleared by the same name that Update checks with Exist. A new warning
            // can only appear after this clear.
            ResourceAccessor.Clear("oth_time_limit_layout_root");
        }

        /// <summary>
        /// デバック用UIを設置する関数
        /// </summary>
        private void SetDebug() {
            // 解答ボタン
            var button = InterfaceButton.Make("answer",
                                                InterfaceRectTransformType.UpperLeft,
                                                new Vector2( 115f, -550f ),
                                                new Vector2(230, 100),
                                                "");
            // Each debug button is built with a fixed anchor, offset and size, added under this
            // object, and given a half-transparent image. It is also recorded in debugUIList, so
            // CoCheckAnswer can hide it during answer checks.
            button.SetParent(this.transform, false);
            button.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            var bt = button.gameObject.GetComponent<Button>();
            debugText = button.GetComponentInChildren<Text>();
            debugText.enabled = false;
            // The answer button only toggles the visibility of debugText, which
            // CreateCorrectAnswerList fills with the phonics units of the two current words.
            bt.onClick.AddListener(() => {
                debugText.enabled = !debugText.enabled;
            });
            debugUIList.Add(button.gameObject);
            
            // 残り時間をタイムアップ直前にするボタン
            button = InterfaceButton.Make("timeUp",
                                            InterfaceRectTransformType.UpperRight,
                                            new Vector2( -50f, -150f ),
                                            new Vector2(100, 100),
                                            "timeUp");
            button.SetParent(this.transform, false);
            button.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            bt = button.gameObject.GetComponent<Button>();
            bt.onClick.AddListener(() => {
                // Sets the clock to 5 seconds before the limit, so Update triggers the time-up
                // ending 5 seconds later while in Playing.
                elapsedTime = limitTime - 5f;
            });
            debugUIList.Add(button.gameObject);
            
            // リセットボタン
            button = InterfaceButton.Make("reset",
                                            InterfaceRectTransformType.UpperRight,
                                            new Vector2( -50f, -300f ),
                                            new Vector2(100, 100),
                                            "reset");
            button.SetParent(this.transform, false);
            button.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            bt = button.gameObject.GetComponent<Button>();
            bt.onClick.AddListener(() => {
                // Rebuilds the field with a new word pair. Score, quota and the answered-word list
                // are left as they are.
                ResetField();
            });
            debugUIList.Add(button.gameObject);

            // バー系に表示される単語を選定するボタン
            var phonicsDebug = InterfaceButton.Make("c-on-d-u-c-t",
                                            InterfaceRectTransformType.UpperRight,
                                            new Vector2( -100f, -450f ),
                                            new Vector2(200, 100),
                                            "debugBall off");
            phonicsDebug.SetParent(this.transform, false);
            phonicsDebug.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
            var debugButton = phonicsDebug.gameObject.GetComponent<Button>();
            // changeCount is captured by the click closure and survives between clicks. Clicks
            // load sets 1, 2, 3 and 4, then clear, then start again at set 1.
            int changeCount = 1;
            debugButton.onClick.AddListener(() => {
                // The list is cleared on every click so sets never pile up. ResetField adds these
                // image IDs as extra balls only on the next field build, and only in debug builds.
                // Each click also renames the button after the chosen set.
                debugPhonicsBalls.Clear();
                if (changeCount == 0) {
                    // 解除
                    phonicsDebug.GetComponentInChildren<Text>().text = "debugBall off";
                } else if (changeCount == 1) {
                    debugPhonicsBalls.Add(2);
                    debugPhonicsBalls.Add(210);
                    debugPhonicsBalls.Add(3);
                    debugPhonicsBalls.Add(20);
                    debugPhonicsBalls.Add(2);
                    debugPhonicsBalls.Add(19);
                    phonicsDebug.GetComponentInChildren<Text>().text = "c-on-d-u-c-t";
                } else if (changeCount == 2) {
                    debugPhonicsBalls.Add(104);
                    debugPhonicsBalls.Add(4);
                    debugPhonicsBalls.Add(21);
                    debugPhonicsBalls.Add(0);
                    debugPhonicsBalls.Add(188);
                    phonicsDebug.GetComponentInChildren<Text>().text = "pr-e-v-a-il";
                } else if (changeCount == 3) {
                    debugPhonicsBalls.Add(104);
                    debugPhonicsBalls.Add(14);
                    debugPhonicsBalls.Add(2);
                    debugPhonicsBalls.Add(161);
                    debugPhonicsBalls.Add(248);
                    phonicsDebug.GetComponentInChildren<Text>().text = "pr-o-c-ed-ure";
                } else if (changeCount == 4) {
                    debugPhonicsBalls.Add(104);
                    debugPhonicsBalls.Add(14);
                    debugPhonicsBalls.Add(226);
                    debugPhonicsBalls.Add(203);
                    debugPhonicsBalls.Add(4);
                    phonicsDebug.GetComponentInChildren<Text>().text = "pr-e-se-nc-e";
                }

                // Wraps the counter back to 0 after set 4, so the click after set 4 switches the
                // extra balls off.
                if (changeCount == 4) {
                    changeCount = 0;
                } else {
                    changeCount++;
                }

            });
            // The set-cycling button joins the other debug buttons, so it is also hidden and shown
            // around answer checks.
            debugUIList.Add(phonicsDebug.gameObject);
            // ファンクション一覧終わり
        }

        /// <summary>
        /// 花火演出を再生する関数
        /// </summary>
        /// <param name="pattern">演出の時間のパターン</param>
        /// <returns></returns>
        private IEnumerator CoDebugFire(FireworksPattern pattern, bool piller = true)
        {
            // Plays the same fireworks ending as a correct answer, with no scoring and no word
            // display.
            Debug.Log(pattern);
            mainFireworks.Fire(pattern);
            randomFireworks.Fire(pattern);

            // The pillar flag lets a caller skip the pipe pillars even for the High pattern.
            if (pattern == FireworksPattern.High && piller) {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksPipe, false);
                foreach (var pipe in pipeObjectList) {
                    pipe.FirePiller();
                }
            }

            // The bonus fireworks start only after the main fireworks finish. They use whatever
            // info was last passed to SetInfo.
            while (mainFireworks.IsPlaying) {
                yield return null;
            }

            bonusFireworks.Fire();
        }

        /// <summary>
        /// フォニックスの初期化
        /// </summary>
        /// <returns></returns>
        private bool InitializePhonics()
        {
            // Returns true only when the phonics data loads, the candidate list for the displayed
            // level is not null, and the full answer list is not null. Start builds the field only
            // on true.
            var isLoad = true;
            if (PhonicsDataManager.Instance().LoadPhonicsData()) {
                // The candidates are copied into a new list. CreateCorrectAnswerList narrows this
                // copy with FindAll and CoCheckAnswer removes answered words from it, and neither
                // change reaches the manager's list.
                candidateAnswerList = new List<CorrectWord>(PhonicsDataManager.Instance().GetCorrectAnswer(levelNumber.Number));

                // The full answer list is required as well, because CoCheckAnswer looks up every
                // spelled word in it.
                if (candidateAnswerList == null) {
                    Debug.Log(string.Format("レベル{0}の正解候補の取得に失敗", levelNumber.Number));
                    isLoad = false;
                } else if (PhonicsDataManager.Instance().GetAllCorrectAnswer() == null) {
                    Debug.Log("全正解単語の取得に失敗");
                    isLoad = false;
                }
            } else {
                Debug.Log("フォニックスデータの取得に失敗");
                isLoad = false;
            }

            // Every failure only logs and returns false. The caller decides not to build the
            // field.
            return isLoad;
        }

        /// <summary>
        /// ステートを取得する
        /// </summary>
        public GameState GetState()
        {
            return currentState;
        }

        /// <summary>
        /// スコアをカウントアップする
        /// </summary>
        /// <param name="addScore"></param>
        private void UpdateScore(int addScore)
        {
            // The running total is capped at 9,999,999 before the display is updated.
            totalScore += addScore;
            if (totalScore > 9999999) {
                totalScore = 9999999;
            }
            Debug.Log("TotalScore : " + totalScore);

            // With no count-up running, a one-second count-up starts from the number currently
            // shown. If one is already running, it is stopped, the display jumps straight to the
            // new total, and no new animation starts.
            if (updateScoreCoroutine == null ) {
                updateScoreCoroutine = StartCoroutine(CoUpdateScore(addScore));
            } else {
                StopCoroutine( updateScoreCoroutine );
                scoreNumber.SetNumber(totalScore);
                updateScoreCoroutine = null;
            }
        }
        private IEnumerator CoUpdateScore(int addScore)
        {
            // Counts linearly from the shown number to totalScore over one second. totalScore is
            // read every frame, so a total that changes mid-animation is picked up. Example: shown
            // 1000, total 1600, after 0.5 s the display reads 1300.
            int dispNum = scoreNumber.Number;
            var elapsedTime = 0f;
            var lerpTime = 1f;
            while (true) {
                elapsedTime += Time.deltaTime;
                elapsedTime = Mathf.Min(elapsedTime, lerpTime);
                // The tween value is truncated to an int for display. The last frame uses exactly
                // totalScore because the time is clamped to lerpTime.
                var result = Tween.Evaluate(Tween.EasingFunc.Linear, (float)dispNum, (float)totalScore, elapsedTime / lerpTime);
                scoreNumber.SetNumber((int)result);
                // The coroutine clears its own handle when it ends, so the next UpdateScore starts
                // a fresh count-up.
                if (elapsedTime == lerpTime) {
                    updateScoreCoroutine = null;
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 正解候補をランダムに選出する関数
        /// </summary>
        private CorrectWord[] CreateCorrectAnswerList()
        {
            // With no candidates, an error popup is shown. Its callback releases popups and voice,
            // sets the home page flag from the game category and loads the home scene.
            if (candidateAnswerList.Count == 0) {
                PopupManager.ShowErrorPopup("単語データが足りません。", () => {
                    Release();

                    PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                    SceneChanger.LoadScene( SceneChanger.Scene.Home, SceneChanger.TransType.Loading );
                });
            }

            // 初期化
            var copyCandidateAnswerList = new List<CorrectWord>(candidateAnswerList);
            // Slot 0 is the target word, which sets the pipe count and the hints. Slot 1 is a
            // second word whose units are also turned into balls, so the field holds units of
            // both.
            var selectWord = new CorrectWord[2];
            // The first index is drawn from the full candidate list and is also used to remove
            // that word from the copy later.
            var randomNum = UnityEngine.Random.Range(0, candidateAnswerList.Count);;
            
            // 正解
            selectWord[0] = copyCandidateAnswerList[randomNum];

            // 単語形式決め
            // 初回のみ
            if (wordFormat == -1) {
                // Runs only on the first call of the session and fixes wordFormat from the first
                // word drawn. 0 means no fixed unit. Any other value n means unit n-1 is
                // pre-filled in its pipe, and every later word must share it.
                wordFormat = selectWord[0].wordFormat;
                if (wordFormat != 0) {
                    // Candidates are narrowed to words with the same unit count whose unit at the
                    // fixed position maps to the same image ID. Example: wordFormat 2 and target
                    // units [a,b,c] keep only 3-unit words whose second unit has the same image as
                    // b.
                    var formatPhonicsID = selectWord[0].phonicsIdList[wordFormat - 1];
                    int formatImageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(formatPhonicsID);

                    // This FindAll replaces the session's candidate list itself. Every later field
                    // of this session draws only from words that match this first pattern.
                    candidateAnswerList = candidateAnswerList.FindAll(x => {
                        if (selectWord[0].phonicsIdList.Count != x.phonicsIdList.Count) {
                            return false;
                        }
                        int label = PhonicsDataManager.Instance().GetPhonicsIDToImageID(x.phonicsIdList[wordFormat - 1]);
                        return formatImageID == label;
                    }); // フォニックスの問題の場合、フォニックスIDだけ揃えた文字列だけで構成する
                    copyCandidateAnswerList = new List<CorrectWord>(candidateAnswerList);
                    randomNum = UnityEngine.Random.Range(0, copyCandidateAnswerList.Count);
                    selectWord[0] = copyCandidateAnswerList[randomNum];
                }
                // The target is removed from the copy, so slot 1 is drawn from the remaining
                // words.
                copyCandidateAnswerList.RemoveAt(randomNum);

                // もし、正解候補が足りないと判断したら
                if (candidateAnswerList.Count < 5 ) {
                    Debug.Log("単語データが足りていない単語が選ばれました\n再抽選します。");
                    var list = PhonicsDataManager.Instance().GetCorrectAnswer(levelNumber.Number);
                    // The loop keeps working on the list that the last narrowing produced, so each
                    // pass can only shrink it further.
                    while (list.Count != 0) {
                        randomNum = UnityEngine.Random.Range(0, list.Count);
                        selectWord[0] = list[randomNum];
                        wordFormat = selectWord[0].wordFormat;

                        // 候補を絞る。
                        if (wordFormat != 0) {
                            var formatPhonicsID = selectWord[0].phonicsIdList[wordFormat - 1];
                            int formatImageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(formatPhonicsID);

                            list = list.FindAll(x => {
                                if (selectWord[0].phonicsIdList.Count != x.phonicsIdList.Count) {
                                    return false;
                                }
                                int label = PhonicsDataManager.Instance().GetPhonicsIDToImageID(x.phonicsIdList[wordFormat - 1]);
                                return formatImageID == label;
                            });
                        }

                        // 絞って5つ以上候補が出てきたら、そのままその単語を利用する
                        if (list.Count > 5) {
                            candidateAnswerList = list;
                            break;
                        }

                        // 再抽選
                        list.Remove(selectWord[0]);
                    }

                    // If no acceptable format was found, the error popup sends the player home.
                    // Organization play sets the organization top-page flag; other play sets the
                    // category flag.
                    if (candidateAnswerList.Count < 5) {
                        PopupManager.ShowErrorPopup("単語データが足りません。", () => {
                            Release();
                            if (PlayData.Instance.isOrganization) {
                                PlayData.Instance.isPageTopORG = true;
                            } else {
                                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                            }

                            SceneChanger.LoadScene( SceneChanger.Scene.Home, SceneChanger.TransType.Loading );
                        });
                    } else{
                        // 選び直す
                        copyCandidateAnswerList = new List<CorrectWord>(candidateAnswerList);
                        randomNum = UnityEngine.Random.Range(0, copyCandidateAnswerList.Count);
                        selectWord[0] = copyCandidateAnswerList[randomNum];
                    }
                }

                // 不正解候補 フォニックスで見ている場合はフォニックスの数で絞る
            } else {
                // Later calls reuse the fixed wordFormat and the already narrowed candidates. They
                // draw the target and remove it from the copy.
                randomNum = UnityEngine.Random.Range(0, copyCandidateAnswerList.Count);
                selectWord[0] = copyCandidateAnswerList[randomNum];
                copyCandidateAnswerList.RemoveAt(randomNum);
            }

            // With no fixed unit, the second word is restricted to words with the same non-zero
            // unit count as the target.
            if (wordFormat == 0) {
                copyCandidateAnswerList = copyCandidateAnswerList.FindAll( x => {
                    if (x.phonicsIdList.Count == 0) {
                        return false;
                    }
                    return selectWord[0].phonicsIdList.Count == x.phonicsIdList.Count;
                });
            }

            // When no second word is left, the target is used in both slots. Its units are then
            // turned into balls twice.
            if (copyCandidateAnswerList.Count != 0) {
                // 不正解
                randomNum = UnityEngine.Random.Range(0, copyCandidateAnswerList.Count);
                selectWord[1] = copyCandidateAnswerList[randomNum];
            } else {
                selectWord[1] = selectWord[0];
                Debug.Log("正解候補が足りません");
            }
            
            // In debug builds the debug text gets the target's units on the first line and the
            // second word's units on the next. Every unit is followed by a comma.
            if (debugText != null) {
                var str = "";
                for (int i = 0; i < selectWord[0].phonicsIdList.Count; i++) {
                    var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(selectWord[0].phonicsIdList[i]);
                    str += PhonicsDataManager.Instance().GetImageIDToWord(imageID) + ",";
                }
                debugText.text =  str  + "\n";

                str = "";
                for (int i = 0; i < selectWord[1].phonicsIdList.Count; i++) {
                    var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(selectWord[1].phonicsIdList[i]);
                    str += PhonicsDataManager.Instance().GetImageIDToWord(imageID) + ",";
                }
                debugText.text +=  str;
            }

            return selectWord;
        }

        /// <summary>
        /// フィールドをリセットを行う関数
        /// </summary>
        void ResetField()
        {
            // フィールドをリセット
            {
                // Hint progress restarts for each new field. The old hint object is destroyed and
                // a fresh one is created below.
                currentHintNum = 0;

                // ヒント削除
                if (hintObj != null) {
                    // hintObj may already be null, because CoCheckAnswer destroys it at the start
                    // of a correct-answer sequence.
                    Destroy(hintObj.gameObject);
                    hintObj = null;
                }

                // ヒント生成
                var obj = Instantiate(hintPrefab);
                obj.SetParent(this.gameObject, false);
                // The hint is placed at mainFireworks' sibling index, so it sits just beneath the
                // fireworks in draw order, at a fixed anchored position.
                obj.transform.SetSiblingIndex( mainFireworks.transform.GetSiblingIndex() );
                (obj.transform as RectTransform).anchoredPosition = new Vector2(319, 190);
                hintObj = obj.GetComponent<PhonicsHintController>();
                // Each hint click starts a new HintButton_OnClick coroutine. The transparent
                // filter it turns on keeps further taps from reaching the hint while it runs.
                hintObj.onClick.AddListener(() => {
                    StartCoroutine(HintButton_OnClick());
                });

                hintObj.hintText[0].text = "";
                hintObj.hintText[1].text = "";
                // The hint shows its time cost, the same 5 seconds that HintButton_OnClick adds to
                // both timers.
                hintObj.SetTimeText(hintButtonCostTime);

                for (int i = 0; i < 3; i++) {
                    // The three ball-row layout groups are switched on before balls are moved into
                    // them, so the rows lay out the new balls.
                    sphereContent[i].GetComponent<HorizontalLayoutGroup>().enabled = true;
                }

                // 今回使わないパイプは消す
                foreach (Transform delItem in pipeContent.transform) {
                    // Every child of pipeContent is destroyed, including the hidden spacer pipe.
                    // Unity's Destroy takes effect at the end of the frame, so looping over the
                    // children while destroying them is allowed.
                    Destroy(delItem.gameObject);
                }

                // 今回使わないボールは消す
                foreach (var ball in ballObjectList) {
                    // Each ball component sits on a child of the ball prefab's root, so the root
                    // is what gets destroyed.
                    Destroy(ball.transform.parent.gameObject);
                }

                // The lists are cleared after the destroy calls. From here on, all pipe and ball
                // lookups see only the new field.
                pipeObjectList.Clear();
                ballObjectList.Clear();

                // 最初の生成
                {
                    // 正解候補取得
                    var answer = CreateCorrectAnswerList();

                    // パイプの生成
                    var createPipeCount = answer[0].phonicsIdList.Count;

                    // The pipe row never stretches its children, centres them at the top, and has
                    // zero spacing when there are 7 pipes and 10 otherwise. The width is forced to
                    // 750.
                    var pipeContentGroup = pipeContent.GetComponent<HorizontalLayoutGroup>();
                    pipeContentGroup.childForceExpandHeight = false;
                    pipeContentGroup.childForceExpandWidth = false;
                    // With seven pipes the spacing drops to 0, and later the seven-pipe row also
                    // skips the centring shift.
                    pipeContentGroup.spacing = createPipeCount == 7 ? 0 : 10;
                    pipeContentGroup.childAlignment = TextAnchor.UpperCenter;
                    pipeContent.sizeDelta = new Vector2(750, pipeContent.sizeDelta.y); // アンチエイリアスの影響でサイズは750

                    for (var i = 0; i < createPipeCount; i++) {
                        var go = Instantiate(pipePrefab);
                        go.GetComponent<RectTransform>().SetParent(pipeContent, false);
                        var infoPipe = go.GetComponent<AlphabetPipeInfo>();
                        // Every pipe reports enter, exit, down and drop to this controller. These
                        // four callbacks hold all the drag-and-drop logic.
                        infoPipe.PointerEnter = PipePointerEnter;
                        infoPipe.PointerExit = PipePointerExit;
                        infoPipe.PointerDown = PipePointerDown;
                        infoPipe.PointerDrop = PipePointerDrop;

                        // When a unit is fixed, the pipe at index wordFormat-1 is locked with that
                        // unit's image. Example: wordFormat 1 locks the first pipe.
                        if (wordFormat != 0 && i == wordFormat - 1) {
                            infoPipe.LockBall(PhonicsDataManager.Instance().GetPhonicsIDToImageID(answer[0].phonicsIdList[wordFormat - 1]));
                        }
                        pipeObjectList.Add(infoPipe);
                    }

                    // 左詰めに見えるので位置をずらす
                    pipeContent.transform.localPosition = new Vector3(0, 0, 0);
                    // An odd pipe count gets one hidden spacer pipe appended. The spacer is not in
                    // pipeObjectList, so fill checks and answers ignore it. Except with 7 pipes,
                    // the row is also shifted right by half of the last pipe's width minus 5.
                    // Example: width 105 shifts it by 50.
                    if (createPipeCount %2 != 0) {
                        if (createPipeCount != 7) {
                            // 一個ダミーを設置する分、ずれてしまので一定ずらす
                            var changePosX = pipeObjectList.Last().transform.GetComponent<RectTransform>().sizeDelta.x;
                            changePosX -= 5; // prefered幅で計算しているから、gridの間分の5ピクセル引く
                            pipeContent.transform.localPosition = new Vector3(changePosX / 2, 0, 0);
                        }
                        // The spacer's table view is hidden and it is marked as a dummy. Only its
                        // layout slot matters.
                        var goDummy = Instantiate(pipePrefab);
                        var dummyInfoPipe = goDummy.GetComponent<AlphabetPipeInfo>();
                        dummyInfoPipe.tblPipe.View.enabled = false;
                        dummyInfoPipe.isDummy = true;
                        goDummy.GetComponent<RectTransform>().SetParent(pipeContent, false);
                    }

                    // ２文字ずつボールを生成する
                    currentAnswer = answer;
                    // Balls are made from every unit of both words, except the fixed unit, which
                    // its locked pipe already holds. Example: wordFormat 2 and two 4-unit words
                    // give 3 + 3 = 6 balls.
                    for (int i = 0; i < 2; i++) {
                        for (int j = 0; j < answer[i].phonicsIdList.Count; j++ ) {
                            int imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(answer[i].phonicsIdList[j]);
                            // ヒント文字を生成しない
                            if (wordFormat != 0 && j != (wordFormat - 1)) {
                                CreateAlphabetBall(imageID);
                            } else if (wordFormat == 0) {
                                CreateAlphabetBall(imageID);
                            }
                        }
                    }

                    // デバック機能
                    if (PlayData.Instance.isDebugBuild) {
                        // In debug builds the chosen debug set adds its image IDs as extra balls
                        // before the random fill.
                        for (var i = 0; i < debugPhonicsBalls.Count; i++) {
                            CreateAlphabetBall( debugPhonicsBalls[i] );
                        }
                    }

                    // ランダムでフィールドに生成
                    for (int i = ballObjectList.Count; i < 18; i++) {
                        // The field is topped up to 18 balls with weighted random picks. If the
                        // answer and debug balls already reach 18, none are added.
                        CreateAlphabetBall(GetRandomWord());
                    }

                    // ボールシャッフル
                    ballObjectList.Shuffle();
                    // After the shuffle, balls are handed out row by row, up to horizontalNum per
                    // row across verticalNum rows. Placement stops after 18.
                    var index = 0;
                    for (var i = 0; i < verticalNum; i++) {
                        for (var j = 0; j < horizontalNum; j++) {
                            // The index check guards against a list shorter than 18. Rows are left
                            // short instead of reading past the end.
                            if (index < ballObjectList.Count) {
                            ballObjectList[index].transform.parent.GetComponent<RectTransform>().SetParent(sphereContent[i], false);
                            index++;
                            }
                        }
                    }
                }
            }

            // フィールドをリセット終わり
        }

        /// <summary>
        /// 正解単語とそうでない単語の比較をし、正どちらかに当てはまらない文字列を抜き出した文字列を生成する
        /// </summary>
        /// <param name="pipeObjectStr">Pipeの文字が入っている文字列配列</param>
        /// <param name="correctWordStr">正解単語の文字列配列</param>
        /// <returns></returns>
        private List<string> FindNotPhonics(List<string> pipeObjectStr, List<string> correctWordStr) {
            // Builds one record per character on each side, holding the unit index, that unit's
            // length and the position inside the unit. A character is a miss when its length or
            // position differs from the correct side at the same flat index. Example: pipes
            // [c,on,d] against correct [co,n,d] miss the first three characters and return
            // ["c","on"].
            var correctWordStrlist = new List<PhonicsCharBlock>();
            var pipeObjectStrlist = new List<PhonicsCharBlock>();
            for (int i  = 0; i < correctWordStr.Count; i++) {
                for (int j = 0; j < correctWordStr[i].Length; j++) {
                    var data = new PhonicsCharBlock();
                    data.arrayNum = i;
                    data.joinNum = correctWordStr[i].Length;
                    data.num = j;
                    correctWordStrlist.Add(data);
                }
            }
            for (int i  = 0; i < pipeObjectStr.Count; i++) {
                for (int j = 0; j < pipeObjectStr[i].Length; j++) {
                    var data = new PhonicsCharBlock();
                    data.arrayNum = i;
                    data.joinNum = pipeObjectStr[i].Length;
                    data.num = j;
                    pipeObjectStrlist.Add(data);
                }
            }
            var miss = new List<PhonicsCharBlock>();
            // The two lists are compared by flat character position, and correctWordStrlist is indexed with the
            // pipe side's index, so the pipe side must not have more characters than the correct
            // side. When the spelled word equals the correct word, both sides have the same count.
            for (int i = 0; i < pipeObjectStrlist.Count; i++) {
                // Only the unit shape is compared, not the letters. The caller already matched the
                // full spelling, so equal letters are assumed.
                if (pipeObjectStrlist[i].joinNum != correctWordStrlist[i].joinNum  ||
                    pipeObjectStrlist[i].num != correctWordStrlist[i].num ) {
                    miss.Add(pipeObjectStrlist[i]);
                }
            }
            // Missed characters are grouped by pipe unit index. Their letters are concatenated,
            // giving one string per pipe unit that contains any miss.
            var dict = new Dictionary<int, string>();
            for (int i = 0; i < miss.Count; i++) {
                if (dict.ContainsKey(miss[i].arrayNum)) {
                    dict[miss[i].arrayNum] += pipeObjectStr[miss[i].arrayNum][miss[i].num].ToString();
                } else {
                    dict[miss[i].arrayNum] = pipeObjectStr[miss[i].arrayNum][miss[i].num].ToString();
                }
            }
            // The result holds pipe-side unit strings. CoCheckAnswer compares each pipe's unit
            // against them to decide which pipes get no rule text.
            var notPhonicsList = new List<string>();
            foreach (KeyValuePair<int, string> pair in dict) {
                notPhonicsList.Add(pair.Value);
            }
            return notPhonicsList;
        }

        /// <summary>
        /// Per-character record used only by FindNotPhonics: arrayNum is the unit index, joinNum
        /// the unit length, num the position inside the unit.
        /// </summary>
        private struct PhonicsCharBlock
        {
            public int arrayNum;
            public int joinNum;
            public int num;                
        }

        /// <summary>
        /// 現在の解答の状態を確認する関数
        /// </summary>
        private IEnumerator CoCheckAnswer(AlphabetPipeInfo selePipe)
        {
            // Entering CheckAnswer disables the menu toggle, the reset button, and every pipe and
            // ball, so the field cannot change during the check.
            ChangeState(GameState.CheckAnswer);
            // デバッグ文字削除
            if (PlayData.Instance.isDebugBuild) {
                foreach (var except in debugUIList) {
                    except.SetActive(false);
                }
            }

            // The check waits half a second, so the last drop can be seen before the result plays.
            yield return new WaitForSeconds(0.5f);

            // The spelled word joins each pipe's unit string in pipe order. The spacer pipe is not
            // part of pipeObjectList.
            var wordStr = "";
            for (int i = 0; i < pipeObjectList.Count; i++) {
                wordStr += PhonicsDataManager.Instance().GetImageIDToWord(pipeObjectList[i].ImageID);
            }

            // The spelling is looked up among all correct answers, not only the current target.
            // Any listed word the player spells is accepted.
            var correctWord = PhonicsDataManager.Instance().GetAllCorrectAnswer().Find(word => word.word == wordStr);

            // 一度回答した単語があるかどうか調べる
            var isAlreadySame = correctAnswerList.Exists(x => x.word == wordStr);

            // ミスったところを記録しておくリスト
            var missList = new List<string>();

            // もし、回答した単語が存在したとき
            if (!isAlreadySame && correctWord != null) {
                // When the word is valid and new, the player's unit split and the answer's unit
                // split are built as string lists for FindNotPhonics.
                var phonicsList = new List<string>();
                var answerList = new List<string>();
                // 回答した内容
                for (int i = 0; i < pipeObjectList.Count; i++) {
                    var str = PhonicsDataManager.Instance().GetImageIDToWord(pipeObjectList[i].ImageID);
                    phonicsList.Add(str);
                }
                // 正解した文字列
                for (int i = 0; i < correctWord.phonicsIdList.Count; i++) {
                    var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(correctWord.phonicsIdList[i]);
                    var str = PhonicsDataManager.Instance().GetImageIDToWord(imageID);
                    answerList.Add(str);
                }

                // A non-empty miss list means the letters are right but some pipes split the word
                // into units differently from the answer.
                missList = FindNotPhonics(phonicsList, answerList);

                // Organization play records the answered word's id with zero time-up and count,
                // plus an entry holding the English and Japanese word. That entry scores 0 when
                // the split differed and 100 otherwise.
                if (PlayData.Instance.isOrganization) {
                    // 問題番号お渡し
                    var orgGame = new OrgGame();
                    orgGame.Id = correctWord.id;
                    orgGame.timeUp = 0;
                    orgGame.Count = 0; // なぜか、0
                    PlayData.Instance.AddORGameInfo(orgGame);
                    //　間違い問題格納
                    var orgError = new OrgPlayError();
                    orgError.Id = correctWord.id;
                    orgError.answerEn = correctWord.word;
                    orgError.answerJp = correctWord.jpWord;
                    orgError.errorEn = "";
                    orgError.errorJp = "";
                    // Only the split decides this score. The answer is already known to be a
                    // valid, new word.
                    if (missList.Count > 0) {
                        orgError.score = 0;
                    } else {
                        orgError.score = 100; // 正解
                    }
                    PlayData.Instance.GameResult.orgPlayError.Add(orgError);
                }
            }

            // 不正解の場合
            if (correctWord == null || isAlreadySame) {
                // Invalid or repeated words play the incorrect sound and return only the ball in
                // the pipe that got the last drop. The other pipes keep their balls.
                SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionIncorrect, false);
                // ボールを戻す
                selePipe.BallReturn(false);

                // 一度正解している場合は
                if (isAlreadySame) {
                    // A repeated word shows a message, waits for its "go_in" animation to finish,
                    // then clears the text and resets the animation to frame 0.
                    answerMessage.text = string.Format("「{0}」は既に解答されています。", wordStr);
                    var answerMessageAni = (answerMessage.transform.parent.GetComponent<UguiInfoComponent>().View as AbsoluteLayout);
                    answerMessageAni.StartSiblingAnimGoStop("go_in");
                    while (answerMessageAni.IsPlayingAll()) {
                        yield return null;
                    }
                    answerMessage.text = "";
                    answerMessageAni.StartSiblingAnimGoStopFrame(0, 0);
                }
                // プレイ中状態に戻す
                ChangeState(GameState.Playing);
                // デバッグ文字表示
                if (PlayData.Instance.isDebugBuild) {
                    foreach (var except in debugUIList) {
                        except.SetActive(true);
                    }
                }
                // The wrong-answer path ends here, after returning to Playing and showing the
                // debug buttons again. The score and quota stay as they were.
                yield break;
            }
            // 正解の場合以下を行う
             
            // ヒント用のに使っているオブジェクトを削除する
            yield return hintObj.CoOutAnim();
            // The hint object is removed after its out animation. ResetField creates a new one for
            // the next field.
            Destroy(hintObj.gameObject);
            hintObj = null;

            // 花火のエフェクトを光りやすくする処理
            {
                // The main fireworks colour is switched before any pipe fires.
                mainFireworks.SetPhonicsColor();
            }

            // 残り時間ゲージへの処理を止める
            isFireworksAnim = true;

            {
                // テーブルと文字列演出を行った回数
                var wordLimit = correctWord.word.Length;
                // wordCount indexes fireworksFontList, which holds one font per letter of the
                // answered word. Each unit advances it by its letter count.
                var wordCount = 0;

                // リザルト上に表示するための変数
                var phonicsNum = 0;
                // Remembers the font picked when the first unit with the silent-E rule appears.
                // Every later unit with that rule fires it again with the accent.
                FireworksFont triangleTailFont = null;

                // The AudioSource added in Start plays the per-unit and whole-word voices.
                AudioSource audioSource = this.GetComponent<AudioSource>();
                var fireworksFontList = new List<FireworksFont>();

                for (int i = 0; i < wordLimit; i++) {
                    // One fireworks font prefab is created per letter under wordArea. All of them
                    // are destroyed once the main fireworks end.
                    var fwFont = Instantiate(fireworksFontPrefab);
                    fwFont.SetParent(wordArea.gameObject, false);
                    var fireworksFont = fwFont.GetComponentInChildren<FireworksFont>();
                    fireworksFontList.Add(fireworksFont);
                }

                // pipeCount tracks how many pipes the normal path has already fired while matching
                // pipes to answer units.
                var pipeCount = 0;

                // Two ways to present the answer. When the split differed, the sequence follows
                // the player's pipes. Otherwise it follows the answer's units and also plays a
                // voice for each unit.
                if (missList.Count > 0 ) {
                    // パイプごとに演出する
                    for (int i = 0; i < pipeObjectList.Count; i++) {
                        // Each pipe fires with the fireworks sound, and the loop waits for that
                        // pipe's animations before showing its letters.
                        SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksFire, false);
                        pipeObjectList[i].Fire();
                        while (pipeObjectList[i].IsPlayingAll) {
                            yield return null;
                        }

                        // 間違った文字が入ってたら
                        var isAccent = false;

                        // The pipe's unit string drives the letters shown and the rule lookup on
                        // this path.
                        var phonicsWordStr = PhonicsDataManager.Instance().GetImageIDToWord(pipeObjectList[i].ImageID);

                        // A pipe whose unit is in the miss list shows no rule text and no accent.
                        if (missList.Contains(phonicsWordStr)) {
                            translateWordArea.text = "";
                        } else {
                            // For a correctly split unit, the first answer unit with the same
                            // string is found and its rule from the phonics data list is shown.
                            var data = correctWord.phonicsIdList.GetEnumerator();
                            while (data.MoveNext()) {
                                var data_phonicsID = data.Current;
                                var data_imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(data_phonicsID);
                                var data_phonicsWordStr = PhonicsDataManager.Instance().GetImageIDToWord(data_imageID);

                                if (phonicsWordStr.Equals(data_phonicsWordStr )) {
                                    // Ruleを探し出す
                                    var tempData = PhonicsDataManager.Instance().GetPhonicsDataList().Find( x => x.phonicsId == data_phonicsID );
                                    // The rule of the matching unit is shown right away. The first
                                    // silent-E case below clears it again.
                                    translateWordArea.text = tempData.rule;
                                    // 再生してアクセントを付ける必要があるか判断
                                    if ( phonicsWordStr.Length != 1 || (tempData.rule == "サイレントE" && triangleTailFont != null) ) {
                                        // The accent applies to multi-letter units, or to a
                                        // silent-E unit once a remembered font exists.
                                        isAccent = true;
                                    }

                                    // サイレントEである場合、前の文字に三角を追加する
                                    if (triangleTailFont != null && tempData.rule == "サイレントE") {
                                        // A later silent-E unit fires the remembered font again
                                        // with the accent.
                                        triangleTailFont.Fire(true);
                                    }

                                    // もし、子音ではなくサイレントでなかったら
                                    if (triangleTailFont == null && tempData.rule == "サイレントE") {
                                      // On the first silent-E unit, the font at the current letter
                                      // is remembered, and its rule text and accent are dropped.
                                      triangleTailFont = fireworksFontList[wordCount];
                                      translateWordArea.text = "";
                                      isAccent = false;
                                    }
                                    break;
                                }
                            }
                        }

                        // The unit's letters go into consecutive fonts. Every letter of a unit
                        // fires with that unit's accent flag.
                        for (int j = 0; j < phonicsWordStr.Length; j++) {
                            fireworksFontList[wordCount].Alphabet = phonicsWordStr[j].ToString();
                            fireworksFontList[wordCount].Fire(isAccent);
                            wordCount++;
                        }

                        // phonicsNum counts the accented units and becomes the phonics part of the
                        // score below.
                        if (isAccent) {
                            phonicsNum++;
                        }
                    }
                } else {
                    // 通常演出
                    for (int i = 0; i < correctWord.phonicsIdList.Count; i++) {
                        // The normal path walks the answer's units, firing one sound per unit.
                        SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksFire, false);
                        // 該当するIDを探して、単語を作る
                        var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(correctWord.phonicsIdList[i]);
                        var phonicsStr = PhonicsDataManager.Instance().GetImageIDToWord(imageID);
                        var addStr = "";
                        // Pipes are fired and their strings joined until the result equals this
                        // unit, or the pipes run out. With an identical split, exactly one pipe is
                        // used per unit.
                        while (addStr != phonicsStr && pipeCount < pipeObjectList.Count) {
                            addStr += PhonicsDataManager.Instance().GetImageIDToWord(pipeObjectList[pipeCount].ImageID);
                            pipeObjectList[pipeCount].Fire();
                            pipeCount++;
                        }
                        // Waits on the last pipe fired for this unit before showing its letters.
                        while (pipeObjectList[pipeCount - 1].IsPlayingAll) {
                            yield return null;
                        }
                        // 正しい単語を取得し、それに合わせて文字を生成する
                        var targetPhonicsID = correctWord.phonicsIdList[i];

                        // 該当するIDを探す
                        var data = PhonicsDataManager.Instance().GetPhonicsDataList().Find( x => x.phonicsId == targetPhonicsID );

                        // The rule record found above for this unit's phonics id decides the
                        // accent and the rule text.
                        var isAccent = false;

                        var phonicsWordStr = PhonicsDataManager.Instance().GetImageIDToWord(imageID);

                        for (int j = 0; j < phonicsWordStr.Length; j++) {
                            fireworksFontList[wordCount].Alphabet = phonicsWordStr[j].ToString();
                            // Once set for a unit, the accent stays on for the rest of its
                            // letters. Example: a two-letter unit accents both letters.
                            if (phonicsWordStr.Length != 1 || (data.rule == "サイレントE" && triangleTailFont != null) ) {
                                isAccent = true;
                            }
                            fireworksFontList[wordCount].Fire(isAccent);
                            wordCount++;
                        }

                        // アクセントを付けていたらフォニックス数に加算する(gラベルが中途半端で付けられているので)
                        if (isAccent) {
                            // Only accented units add to phonicsNum.
                            phonicsNum++;
                        }

                        // サイレントEを付ける
                        if (triangleTailFont != null && data.rule == "サイレントE") {
                            // A silent-E unit after the first one fires the remembered font with
                            // the accent.
                            triangleTailFont.Fire(true);
                        }


                        // サイレントEをチェック（最初の文字がサイレントEになっつの高さを合わせるためのチェック
                        if (triangleTailFont == null && data.rule == "サイレントE") {
                            // The first silent-E unit remembers the last font written, its own
                            // final letter, and hides its rule text. Every other unit shows its
                            // rule.
                            triangleTailFont = fireworksFontList[wordCount - 1];
                            translateWordArea.text = ""; // 解説を表示させない
                        } else {
                            // The rule text is overwritten per unit, so only the last unit's rule
                            // remains when the letter animations end.
                            translateWordArea.text = data.rule;
                        }

                        // Audioに読み上げさせる
                        PhonicsDataManager.Instance().PlayPhonicsVoice(correctWord.phonicsIdList[i], audioSource);
                    }
                }
                // 文字の演出が終わるまで待つ
                while (fireworksFontList.Last().IsPlaying) {
                    // Waits for the last letter's animation, then half a second more, before the
                    // rule text is cleared.
                    yield return null;
                }
                // This pause lets the last rule text stay readable before the area is cleared.
                yield return new WaitForSeconds(0.5f);

                translateWordArea.text = "";

                // 単語の長さで花火の演出を決める
                var pattern = FireworksPattern.Low;
                // The fireworks size follows the letter count: 3 letters gives Low, 5 gives
                // Middle, 9 gives High.
                if (wordLimit >= 8) {
                    pattern = FireworksPattern.High;
                } else if (wordLimit >= 4) {
                    pattern = FireworksPattern.Middle;
                }

                // 日本語訳の長さでエフェクトのラベルを決める
                var effLabel = "00";
                // The effect label follows the Japanese translation's length: up to 6 characters
                // uses "00", 7 to 12 uses "01", and 13 or more uses "02".
                if (correctWord.jpWord.Length >= 13) {
                    effLabel = "02";
                } else if (correctWord.jpWord.Length >= 7) {
                    effLabel = "01";
                }
                // The label and the translation colour are both set before the fireworks fire.
                mainFireworks.SetTranslateWordAreaEffLabel(effLabel);
                mainFireworks.SetTranslateWordColor();

                // 単語を読み上げる
                PhonicsDataManager.Instance().PlayVoice(correctWord.word, audioSource);
                // The big fireworks start only after the whole-word voice has finished playing.
                yield return new WaitUntil(() => !audioSource.isPlaying);

                // The main and random fireworks use the same pattern chosen from the letter count.
                mainFireworks.Fire(pattern);
                randomFireworks.Fire(pattern);

                // The High pattern also fires every pipe's pillar with its own sound.
                if (pattern == FireworksPattern.High) {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksPipe, false);
                    foreach (var pipe in pipeObjectList) {
                        pipe.FirePiller();
                    }
                }
                // A short delay lets the fireworks start before the translation appears.
                yield return new WaitForSeconds(0.1f);

                // 日本語訳の表示
                translateWordArea.text = correctWord.jpWord;

                // When the split differed, the correct split is shown as "[unit] " pieces and the
                // animation is awaited before the text is cleared.
                if (missList.Count > 0) {
                    var anstr = "";
                    foreach (var phorID in correctWord.phonicsIdList ) {
                        var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(phorID);
                        anstr += "[" + PhonicsDataManager.Instance().GetImageIDToWord(imageID) + "] ";
                    }

                    // The message lists the answer's units in order, each one bracketed and
                    // followed by a space.
                    answerMessage.text = "正しくは " + anstr;
                    var answerMessageAni = (answerMessage.transform.parent.GetComponent<UguiInfoComponent>().View as AbsoluteLayout);
                    answerMessageAni.StartSiblingAnimGoStop("go_in");
                    while (answerMessageAni.IsPlayingAll()) {
                        yield return null;
                    }
                    answerMessage.text = "";
                    answerMessageAni.StartSiblingAnimGoStopFrame(0, 0);
                }

                // The correct sound and the scoring wait until the main fireworks have finished.
                while (mainFireworks.IsPlaying) {
                    yield return null;
                }

                // The correct-answer sound plays after the fireworks end, and the letter fonts are
                // removed next.
                SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect, false);

                // 文字を生成したオブジェクトの削除
                foreach (var fwFont in fireworksFontList) {
                    // Each font sits under a prefab root, and the root is destroyed so the whole
                    // letter object goes.
                    Destroy(fwFont.transform.parent.gameObject);
                }

                // The bonus info carries the letter count, 100 points per letter, the time
                // multiplier and 300 points per accented unit.
                var bonusInfo = new BonusFireworks.Info();
                bonusInfo.letterNum = wordLimit;
                bonusInfo.letterPoint =  wordLimit * wordNumPoint;

                // 解答にかかった時間の計算
                var timeMagnification = (30f - currectAnswerTime) / 3;
                // The multiplier is (30 - seconds since the last answer) / 3, clamped between 1
                // and 9.9. Example: 6 s gives 8.0, 27 s or more gives 1, 0.1 s gives 9.97 and is
                // capped to 9.9.
                timeMagnification = Mathf.Max(timeMagnification, 1f);
                timeMagnification = Mathf.Min(timeMagnification, 9.9f);

                bonusInfo.answerTimeScale = timeMagnification;
                bonusInfo.phonicsNum = phonicsNum;
                bonusInfo.phonicsPoint = phonicsNum * phonicsNumPoint;

                // The score for this word is built from the same bonus values that the bonus
                // fireworks display.
                var score = 0;

                // スコア演出を行う
                score += bonusInfo.letterPoint + bonusInfo.phonicsPoint;
                // The product is truncated to an int. Example: 5 letters, 2 accented units, 6 s
                // gives (500 + 600) × 8 = 8800.
                score = (int)(score * bonusInfo.answerTimeScale);
                // The score is added now, so the count-up runs while the bonus fireworks play.
                UpdateScore( score );

                bonusFireworks.SetInfo(bonusInfo);
                bonusFireworks.Fire();

                // The per-answer timer resets, the word leaves the candidates and joins the
                // answered list only after the bonus fireworks end.
                while (bonusFireworks.IsPlayingAll) {
                    yield return null;
                }

                // 解答にかかった時間のリセット
                currectAnswerTime = 0f;

                // 花フォント非表示
                (wordArea.View as AbsoluteLayout).StartAnimGoStopFrame(0, 0);

                // 生成しない単語のリストに格納
                candidateAnswerList.RemoveAll(x => correctWord.word == x.word);

                // 正解の単語達を格納
                correctAnswerList.Add(correctWord);

                // 日本語訳の非表示
               (translateWordArea.transform.parent.transform.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAnimGoStopFrame(0, 0);
                // The translation text is cleared after its area has been reset to frame 0.
                translateWordArea.text = "";
            }

            // 各種Stateに遷移
            ChangeState(GameState.CorrectAnswer);
            // ChangeState(CorrectAnswer) runs CorrectAnswerState, and from it Playing or Finish,
            // synchronously. The PlayingState it triggers still sees isFireworksAnim true, so it
            // skips enabling pipes, balls and the reset button. The clock resumes only from this
            // line on.
            isFireworksAnim = false;
            // デバッグ文字表示
            if (PlayData.Instance.isDebugBuild) {
                foreach (var except in debugUIList) {
                    except.SetActive(true);
                }
            }
        }

        /// <summary>
        /// ノルマをクリアしたか判断し、その後の処理を行う関数
        /// </summary>
        private void FinishState() {
            // ゲームの時間が経過したらタイムアットテキストを流す
            if (limitTime <= elapsedTime) {
                // Reaching the time limit takes the time-up ending, which reports timeUp 1.
                // Meeting the quota takes the clear ending.
                StartCoroutine(GameTimesupEffect());
            } else {
                StartCoroutine(GameClearEffect());
            }
        }

        /// <summary>
        /// タイムアップした時演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator GameTimesupEffect() {

            // フォニックスコンプリート用演出
            CreateFilter(() => {}, timesUpFnt.transform);
            // A black filter is placed just under the time-up text, blocking taps to the field.
            // The text animates for 2 seconds, then the end processing runs.
            timesUpFnt.View.enabled = true;
            var anim = (timesUpFnt.View as AbsoluteLayout);

            // The time-up sound plays together with the text's in animation.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.Timeup, false);
            anim.StartAllAnimGoStop("go_in", "st_in");
            yield return new WaitForSeconds(2.0f);
            Debug.Log("時間切れ");
            // Reports the game as timed out to the end processing.
            yield return EndConnect(totalScore, 1);
        }

        /// <summary>
        /// ゲーム終了時演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator GameClearEffect() {

            // フォニックスコンプリート用演出
            CreateFilter(() => {}, timesUpFnt.transform);
            // The clear path plays the quest-end animation prefab on top, waits until it stops,
            // clears and destroys it, then ends with timeUp 0.
            var goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform);
            goodWork.transform.SetAsLastSibling();
            var anim = goodWork.GetComponent<QuestEndAnimation>();

            // The end processing begins only after the clear animation has finished.
            while (anim.IsPlaying()) {
                yield return null;
            }
            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
            Destroy(goodWork.gameObject);
            Debug.Log("リザルトへ");
            // The default timeUp of 0 marks this as a clear, not a time-out.
            yield return EndConnect(totalScore);
        }

        /// <summary>
        /// ゲームのモードのステートに応じた初期化を行う関数
        /// </summary>
        /// <param name="state">次遷移するステート</param>
        private void ChangeState(GameState state)
        {
            // The state is stored before its handler runs. A handler can call ChangeState again
            // (CorrectAnswer goes on to Playing or Finish), so currentState ends at the last state
            // entered.
            currentState = state;
            // NonStart, Hint and IncorrectAnswer have no handler. Entering them only changes the
            // stored state.
            switch (currentState) {
                case GameState.Playing:
                    PlayingState();
                    break;

                case GameState.CorrectAnswer:
                    CorrectAnswerState();
                    break;

                case GameState.Menu:
                    MenuState();
                    break;

                case GameState.CheckAnswer:
                    CheckAnswerState();
                    break;

                case GameState.Pause:
                    PauseState();
                    break;

                case GameState.Finish:
                    FinishState();
                    break;
            }
        }

        /// <summary>
        /// 花火をポーズさせる
        /// </summary>
        private void FireworksPause()
        {
            // Pausing stops every pipe's animation, the main and bonus fireworks, and the runtime
            // of each letter under wordArea by setting its time scale to 0.
            for (var i = 0; i < pipeObjectList.Count; i++) {
                pipeObjectList[i].AnimPause();
            }
            mainFireworks.AnimPause();
            bonusFireworks.AnimPause();

            // Each child of wordArea is a letter font root, and its runtime in children is what
            // gets frozen.
            foreach (Transform data in wordArea.transform) {
                var infoView = data.GetComponentInChildren<LayoutUGUIRuntime>();
                infoView.TimeScale = 0f;
            }
        }

        /// <summary>
        /// 花火をプレイさせる
        /// </summary>
        private void FireworksResume()
        {
            // Resuming mirrors FireworksPause: it resumes the same objects and sets the letter
            // time scale back to 1.
            for (var i = 0; i < pipeObjectList.Count; i++) {
                pipeObjectList[i].AnimResume();
            }
            mainFireworks.AnimResume();
            bonusFireworks.AnimResume();

            foreach (Transform data in wordArea.transform) {
                var infoView = data.GetComponentInChildren<LayoutUGUIRuntime>();
                infoView.TimeScale = 1f;
            }
        }

        /// <summary>
        /// ゲームモードがポーズ状態のときに用いる関数
        /// </summary>
        private void PauseState() {
            // その他の要素を使えないようにする
            menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);
            // Pause disables the menu toggle and the reset button, freezes the effects, and makes
            // every pipe and ball ignore raycasts.
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);

            // Effects are frozen so the pause also holds any running answer sequence.
            FireworksPause();

            foreach (var pipe in pipeObjectList) {
                pipe.RaycastTarget = false;
            }

            // ボールを触れなくする
            foreach (var obj in ballObjectList) {
                obj.RaycastTarget = false;
            }
        }

        /// <summary>
        /// ゲームモードが解答確認中のときに用いる関数
        /// </summary>
        private void CheckAnswerState()
        {
            // その他の要素を使えないようにする
            menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(false);
            // Same input lock as Pause, but the effects keep playing so the answer sequence can
            // run.
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);

            foreach (var pipe in pipeObjectList) {
                pipe.RaycastTarget = false;
            }
            
            // ボールを触れなくする
            foreach (var obj in ballObjectList) {
                obj.RaycastTarget = false;
            }
        }

        /// <summary>
        /// ゲームモードがメニュー状態のときに用いる関数
        /// </summary>
        private void MenuState() {            
            // The menu state blocks pipes, balls and the reset button. The menu toggle stays
            // enabled so the menu can be closed.
            foreach (var pipe in pipeObjectList) {
                pipe.RaycastTarget = false;
            }
            foreach (var obj in ballObjectList) {
                obj.RaycastTarget = false;
            }
            // The reset button is disabled while the menu is open, so balls cannot be returned
            // from behind it.
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);
        }

        /// <summary>
        /// ゲームモードがプレイ中状態のときに用いる関数
        /// </summary>
        private void PlayingState()
        {

            // Entering Playing always resumes the effects and shows the ball letters, which pause,
            // the menu and touch-to-start hide.
            FireworksResume();

            // ボールの文字を表示する
            foreach (var obj in ballObjectList) {
                obj.ShowFont();
            }

            // enumの値を代える
            if (!isFireworksAnim) {
                // Field input comes back only when no answer sequence is running.
                menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);
                foreach (var pipe in pipeObjectList) {
                    pipe.RaycastTarget = true;
                }
                foreach (var obj in ballObjectList) {
                    obj.RaycastTarget = true;
                }
                // The reset button is enabled only if at least one pipe holds a ball.
                ballResetButton.GetComponent<LayoutUGUIButton>().SetValid( pipeObjectList.Exists(pipe => pipe.inBall != null) );
            }
            // Pause stays available in every Playing entry, even during an answer sequence.
            pauseButton.GetComponent<LayoutUGUIButton>().SetValid(true);
        }

        /// <summary>
        /// ゲームモードが正解時に用いる関数
        /// </summary>
        private void CorrectAnswerState()
        {
            // その他の要素を使えないようにする
            correctNum++;
            // correctNum counts answered words. The reset button is disabled until the next field
            // is ready.
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);

            // スコアUIの下にある進捗ゲージにUIを入れていく
            for (var i = 0; i < correctNum; i++) {
                // Every slot up to correctNum is redrawn with "01" and the matching word.
                // correctAnswerList grows by one word per correct answer, so its index i matches
                // slot i.
                var normaView = norma[i].transform.Find( "mg_f_norma1 (AbsoluteLayout)" ).GetComponent<UguiInfoComponent>();
                (normaView.View as AbsoluteLayout).StartAllAnimGoStop("01");
                normaView.transform.parent.GetComponentInChildren<Text>().GetComponent<UguiInfoComponent>().View.Col = Color.white;
                // The slot label shows the answered English word, taken from correctAnswerList at
                // the same index.
                normaView.transform.parent.GetComponentInChildren<Text>().text = $"{correctAnswerList[i].word}";
            }

            menuToggle.GetComponent<LayoutUGUIToggle>().SetValid(true);
            
            // At the fifth word the game finishes. Otherwise play resumes and a new field is
            // built.
            if (correctNum == clearNormaNum) {
                ChangeState(GameState.Finish);
            }
            else {
                // Playing is entered before ResetField, so PlayingState still acts on the old
                // pipes and balls, which ResetField then destroys and rebuilds.
                ChangeState(GameState.Playing);
                ResetField();
            }
        }

        /// <summary>
        /// ボールを持っている状態でパイプにポインターが入ったときに呼ばれる関数
        /// </summary>
        /// <param name="pipeInfo"></param>
        private void PipePointerEnter(AlphabetPipeInfo pipeInfo) {
            // タッチしていないので何もしない
            if (Input.touchCount == 0) {
                // Pipe hover only reacts while a touch is down. With no touches the callback
                // returns immediately.
                return;
            }
            // Only the first touch is checked, and a finished or cancelled touch is ignored.
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                return;
            }

            // While a ball is held, the hovered pipe plays its ball-in animation and previews the
            // held ball's image.
            if (hasBall != null) {
                pipeInfo.PlayBallInAnim();
                pipeInfo.pointerOverEffect = true;
                pipeInfo.inBallEff.isVisible = true;
                pipeInfo.inBallEff.SetImageID(hasBall.ImageID);
                pipeInfo.inBallEff.SetPreviewPos();

                // When the held ball came out of a pipe, that pipe previews the hovered pipe's
                // ball to show the swap, or hides its preview when the hovered pipe is empty and
                // is not the origin.
                if (currentBallOutPipe != null) {
                    if (pipeInfo.inBall != null) {
                        currentBallOutPipe.inBallEff.isVisible = true;
                        currentBallOutPipe.inBallEff.SetImageID(pipeInfo.inBall.ImageID);
                        currentBallOutPipe.inBallEff.SetPreviewPos();
                    } else {
                        if (pipeInfo != currentBallOutPipe) {
                            currentBallOutPipe.inBallEff.isVisible = false;
                            currentBallOutPipe.inBallEff.SetInBallPos();
                        }
                    }
                }
            }
        }

        private void PipePointerExit(AlphabetPipeInfo pipeInfo) {
            // On exit, a pipe other than the origin goes back to previewing its real content, and
            // the origin's preview is hidden.
            pipeInfo.pointerOverEffect = false;

            // The origin is skipped here because its preview is reset separately below.
            if (currentBallOutPipe != pipeInfo && hasBall != null) {
                // 入っているボールをそのまま反映する
                if (pipeInfo.inBall == null) {
                    pipeInfo.inBallEff.isVisible = false;
                } else {
                    pipeInfo.inBallEff.SetImageID(pipeInfo.inBall.ImageID);
                    pipeInfo.inBallEff.isVisible = true;
                    pipeInfo.inBallEff.SetInBallPos();
                }
            }
            // The origin's preview is hidden on every exit, so a swap preview never outlasts the
            // hover.
            if (currentBallOutPipe != null) {
                currentBallOutPipe.inBallEff.isVisible = false;
                currentBallOutPipe.inBallEff.SetInBallPos();
            }
        }

        /// <summary>
        /// パイプを押したときに呼ばれる関数（入っているボールを取り出す）
        /// </summary>
        private void PipePointerDown(AlphabetPipeInfo pipeInfo) {
            // A pipe releases its ball only when it has one and nothing is held. The pipe is then
            // remembered as the origin for a later swap or drop.
            if (pipeInfo.inBall != null && hasBall == null) {
                pipeInfo.inBallEff.SetImageID(pipeInfo.inBall.ImageID);
                // The pipe's preview is set to its ball's image before the ball comes out.
                pipeInfo.BallOut();

                // ボール返しボタンを使えるようにする
                ballResetButton.GetComponent<LayoutUGUIButton>().SetValid( pipeObjectList.Exists(pipe => pipe.inBall != null) );

                // 射出した場所を一意にする
                currentBallOutPipe = pipeInfo;
            }
        }

        /// <summary>
        /// ボールを持っている状態でパイプから離したときに呼ばれる関数（最後に保持したパイプを観察）
        /// </summary>
        private void PipePointerDrop(AlphabetPipeInfo pipeInfo) {
            // A drop with no held ball is ignored.
            if (hasBall == null) {
                return;
            }
            // Dropping onto an occupied pipe with a known origin swaps the two balls between the
            // target and the origin pipe.
            if (currentBallOutPipe != null && pipeInfo.inBall != null) {
                // The origin is looked up again in pipeObjectList by its GameObject.
                var outPipe = pipeObjectList.Find(x => x.gameObject == this.currentBallOutPipe.gameObject);
                // The swap passes the origin and the held ball to the target pipe, which exchanges
                // the balls.
                pipeInfo.BallSwap(outPipe, hasBall);

                // ヒントを生成したら、他のパイプの文字もわからなくなるので表示させる
                for (int i=0; i<pipeObjectList.Count; i++) {
                    // 現在置いたヒントボールをcurrentBallOutPipeに、前置いたヒントボールをoutPipeに設置しているので、
                    // 入れ替えたパイプとボールのないパイプ以外を戻す
                    if (pipeObjectList[i].gameObject != outPipe.gameObject && pipeObjectList[i].gameObject != pipeInfo.gameObject) {
                        // Every pipe except the two involved previews its real content. An ImageID
                        // of -1 marks an empty pipe, which hides its preview.
                        if (pipeObjectList[i].ImageID != -1) {
                            pipeObjectList[i].inBallEff.isVisible = true;
                            pipeObjectList[i].inBallEff.SetImageID(pipeObjectList[i].ImageID);
                        } else {
                            pipeObjectList[i].inBallEff.isVisible = false;
                        }
                        pipeObjectList[i].inBallEff.SetInBallPos();
                    }
                }
            } else {
                // Otherwise the held ball goes into the target pipe and the other pipes' previews
                // are refreshed the same way.
                pipeInfo.BallIn(hasBall, false);

                // ヒントを消したら、他のパイプの文字もわからなくなるので表示させる
                for (int i=0; i<pipeObjectList.Count; i++) {
                    // The target pipe is skipped because it has just received the ball.
                    if (pipeObjectList[i].gameObject != pipeInfo.gameObject) {
                        if (pipeObjectList[i].ImageID != -1) {
                            pipeObjectList[i].inBallEff.isVisible = true;
                            pipeObjectList[i].inBallEff.SetImageID(pipeObjectList[i].ImageID);
                        } else {
                            pipeObjectList[i].inBallEff.isVisible = false;
                        }
                        pipeObjectList[i].inBallEff.SetInBallPos();
                    }
                }
                // ボールが全てのパイプにあれば、解答チェック
                if (!pipeObjectList.Exists(pipe => pipe.ImageID == -1)) {
                    // When no pipe in pipeObjectList reports an ImageID of -1, every slot is
                    // filled and the answer check starts. The check's wrong path sends back this
                    // pipe's ball.
                    StartCoroutine(CoCheckAnswer(pipeInfo));
                } else {
                    // ボール返しボタンを使えるようにする
                    ballResetButton.GetComponent<LayoutUGUIButton>().SetValid( pipeObjectList.Exists(pipe => pipe.inBall != null) );
                }
            }
            // 保持しているもを初期化
            hasBall = null;
            // The held ball and origin are cleared after every drop that had a ball, so the next
            // pickup starts clean.
            currentBallOutPipe = null;
        }

        /// <summary>
        /// ボールを押したときに呼ぶ（他のボールを保持しているか調べる）
        /// </summary>
        private void BallPointerDown(AlphabetBallInfo ballInfo) {
            // The first ball pressed becomes the held ball with a catch sound. Presses on other
            // balls are ignored until it is released.
            if (hasBall == null) {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.CatchBall, false);
                hasBall = ballInfo;
            }
        }

        /// <summary>
        /// ボールを戻す
        /// </summary>
        private void BallPointerUp(AlphabetBallInfo pointerUpBall, Vector3 touchPos) {
            // Releasing while holding sends the released ball back and clears the held ball and
            // origin. Then every pipe's preview is reset.
            if (hasBall != null) {
                // The false argument is passed to the ball's return, and the ball handles its own
                // return animation.
                pointerUpBall.ReturnBall(false);

                currentBallOutPipe = null;
                hasBall = null;

                foreach (var pipeInfo in pipeObjectList) {
                    // 安全策  ボールから画面を触れて、すぐガイドが動けないようにする
                    pipeInfo.inBallEff.SetInBallPos();
                    pipeInfo.pointerOverEffect = false;
                    // Locked pipes keep their preview as it is. Other pipes show their ball's
                    // image or hide an empty preview.
                    if (!pipeInfo.isLock) {
                        if (pipeInfo.inBall != null) {
                            pipeInfo.inBallEff.isVisible = true;
                            pipeInfo.inBallEff.SetImageID( pipeInfo.inBall.ImageID );
                        } else {
                            pipeInfo.inBallEff.isVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// フィルター画面を作る
        /// </summary>
        private void CreateFilter(UnityAction action, Transform SetSiblingTransform) {
            // Only one black filter exists at a time. PauseButton_OnClick opens the pause only
            // when none exists.
            if (m_blackFilter == null) {

                // Canvas生成
                m_blackFilter = new GameObject();
                // The filter is first put under the canvas found by name and named, then
                // reparented under this object.
                m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_blackFilter.name = "blackFilter";

                // Padding除き最大サイズに伸ばす
                var image = m_blackFilter.AddComponent<Image>();
                // A 25% black image stretched to the full rect, with zero offsets, so it covers
                // the whole parent area.
                image.color = new Color(0,0,0, 0.25f);
                var rectTransform = m_blackFilter.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(1, 1);
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);

                // クリックイベント追加
                var onClickEvent = new UnityAction(action);
                // The click action decides what a tap on the filter does. The menu passes
                // CloseMenu, while pause and the endings pass an empty action that only swallows
                // taps.
                var button = m_blackFilter.AddComponent<Button>();
                button.onClick.AddListener(onClickEvent);
                // The final false argument keeps local values, so the stretched anchors fill this
                // object's rect.
                m_blackFilter.transform.SetParent(this.transform, false);
                // The filter takes the given element's sibling index, which pushes that element
                // one place up. The filter draws just beneath it and above everything earlier.
                m_blackFilter.transform.SetSiblingIndex(SetSiblingTransform.GetSiblingIndex());
            }
        }

        /// <summary>
        /// フィルター画面を削除
        /// </summary>
        private void RemoveFilter() {
            // Removing clears the field, so CreateFilter and the pause check in
            // PauseButton_OnClick see that no filter exists.
            if (m_blackFilter != null) {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// クリアフィルターを作成
        /// </summary>
        private void CreateClearFilter() {
            // Built once. A fully transparent, full-size image with a button that has no listener,
            // used to swallow taps while a hint plays.
            if (m_clearFilter == null) {

                // Canvas生成
                m_clearFilter = new GameObject();
                m_clearFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_clearFilter.name = "clearFilter";

                // Padding除き最大サイズに伸ばす
                var image = m_clearFilter.AddComponent<Image>();
                // The image is clear, so the filter blocks taps without changing the picture.
                image.color = Color.clear;
                var rectTransform = m_clearFilter.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(1, 1);
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);

                // The button exists only to catch taps. No listener is added to it.
                var button = m_clearFilter.AddComponent<Button>();
                m_clearFilter.transform.SetParent(this.transform, false);
                // Placed last among this object's children, so it sits above everything else here.
                m_clearFilter.transform.SetAsLastSibling();
                m_clearFilter.SetActive(false);
            }
        }
        /// <summary>
        /// ボール返すボタンを押したときに発動
        /// </summary>
        public void BallResetButton_OnClick() {
            // Every pipe returns its ball, the ball rows move to one index before the level
            // panel's parent, and the reset button is disabled until a pipe is filled again.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ReturnBall, false);
            foreach (var pipe in pipeObjectList) {
                pipe.BallReturn(true);
            }
            foreach (var sphere in sphereContent) {
                // Each row is put at the sibling index just before the level panel's parent.
                sphere.SetSiblingIndex(levelNumber.transform.parent.GetSiblingIndex() - 1);
            }
            ballResetButton.GetComponent<LayoutUGUIButton>().SetValid(false);
        }

        /// <summary>
        /// Calls fadeAct once per frame with a value rising linearly from 0 to 255 over transTime
        /// seconds. The last call passes exactly 255 because time is clamped.
        /// </summary>
        private IEnumerator Fade(float transTime, float s, float e, UnityAction<float> fadeAct) {
            var time = 0f;
            while (true) {
                time += Time.deltaTime;
                time = Mathf.Min(time, transTime);
                // The tween always runs from 0 to 255. Example with 0.8 s: at 0.4 s the value is
                // 127.5.
                var result = Tween.Evaluate(Tween.EasingFunc.Linear, 0f, 255f, time / transTime);
                fadeAct( result );

                if (time == transTime) {
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// ヒントボタンを押したときに発動
        /// </summary>
        public IEnumerator HintButton_OnClick() {
            // The transparent filter goes on at once, so more taps cannot start overlapping hints.
            m_clearFilter.SetActive(true);
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            // ゲーム終了タイミングで押されたら何もしない
            if (elapsedTime + hintButtonCostTime >= limitTime) {
                // A hint is refused when its cost would reach the limit. Example: 176 + 5 ≥ 180.
                // The filter is turned off and a message plays instead.
                m_clearFilter.SetActive(false);

                answerMessage.text = "残り時間が足りません" ;
                var answerMessageAni = (answerMessage.transform.parent.GetComponent<UguiInfoComponent>().View as AbsoluteLayout);
                answerMessageAni.StartSiblingAnimGoStop("go_in");
                while (answerMessageAni.IsPlayingAll()) {
                    yield return null;
                }
                answerMessage.text = "";
                answerMessageAni.StartSiblingAnimGoStopFrame(0, 0);
                yield break;
            }

            #region 内部コルーチン
            // Wraps text in a rich-text colour tag using the given colour code.
            Func<string, string, string> GetColorTagStr = (str, colorCode) => {
                return "<color=" + colorCode + ">" + str + "</color>";
            };

            // Builds the placeholder for units from hintNum to the end. The fixed unit is written
            // out in the locked-unit colour, and every other unit becomes " ○".
            Func<CorrectWord, int, string> GetEmptyStr = (correctWord, hintNum) => {
                var str = "";
                for (int i = hintNum; i < correctWord.phonicsIdList.Count; i++) {
                    // Inside the placeholder only the fixed unit is revealed, since its pipe is
                    // already locked.
                    if (wordFormat != 0 && (wordFormat - 1) == i) {
                        var imageID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(correctWord.phonicsIdList[i]);
                        str += " " + GetColorTagStr(PhonicsDataManager.Instance().GetImageIDToWord(imageID), "#ffd144ff");
                    } else {
                        str += " ○";
                    }
                }
                return str;
            };
            #endregion

            // 演出開始
            ChangeState(GameState.Pause);
            // Pause is entered first, so the clock and field freeze while the hint effect plays
            // for the cost in whole seconds.
            var hintEffect = Instantiate(hintEffectPrefab).GetComponent<HintEffect>();
            hintEffect.gameObject.SetParent( this.gameObject, false );
            hintEffect.transform.SetAsLastSibling();
            // The effect is created last among the children, and the coroutine waits for its
            // animation to finish.
            yield return hintEffect.PlayAnim((int)hintButtonCostTime);
            Destroy(hintEffect.gameObject);

            // The hint panel is enabled only after the effect has been destroyed.
            hintObj.HintEnable();

            // 時間を足す
            elapsedTime += hintButtonCostTime;
            // The cost is added to both timers, so a hint also lowers the time multiplier.
            // Update's clamp and time-up check apply on the next Playing frame.
            currectAnswerTime += hintButtonCostTime;

            var phonicsID = 0;
            // On the first hint with the first unit fixed, that unit is skipped, so the first
            // revealed unit is the second.
            if (hintObj.hintText[0].text.Length == 0 && wordFormat == 1 ) {
                currentHintNum++;
            }
            hintObj.hintText[0].text = "";
            hintObj.hintText[1].text = "";

            // Both hint lines are rebuilt for the already revealed units of the two current words.
            // The fixed unit uses the locked-unit colour, multi-letter units one colour, and
            // single letters another.
            for (int i = 0; i < currentHintNum; i++) {
                phonicsID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(currentAnswer[0].phonicsIdList[i]);
                var addHint1 = PhonicsDataManager.Instance().GetImageIDToWord(phonicsID);
                phonicsID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(currentAnswer[1].phonicsIdList[i]);
                var addHint2 = PhonicsDataManager.Instance().GetImageIDToWord(phonicsID);

                // Revealed units use the same colour scheme as the unit fading in below.
                if (wordFormat != 0 && (wordFormat - 1) == i) {
                    hintObj.hintText[0].text += GetColorTagStr(addHint1, "#ffd144ff") + " ";
                    hintObj.hintText[1].text += GetColorTagStr(addHint2, "#ffd144ff") + " ";
                } else {
                    // The colour depends only on the unit's length. The two words are coloured
                    // independently.
                    var colorCode1 = addHint1.Length == 1 ? "#ffffffff" : "#ff4803ff";
                    var colorCode2 = addHint2.Length == 1 ? "#ffffffff" : "#ff4803ff";
                    hintObj.hintText[0].text += GetColorTagStr(addHint1, colorCode1) + " ";
                    hintObj.hintText[1].text += GetColorTagStr(addHint2, colorCode2) + " ";
                }
            }

            // The next unit of each word is faded in. Its colour code has six digits so the fade
            // alpha can be appended.
            phonicsID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(currentAnswer[0].phonicsIdList[currentHintNum]);
            var afterStr1 = PhonicsDataManager.Instance().GetImageIDToWord(phonicsID);
            var colorCode1_2 = afterStr1.Length == 1 ? "#ffffff" : "#ff4803";
            phonicsID = PhonicsDataManager.Instance().GetPhonicsIDToImageID(currentAnswer[1].phonicsIdList[currentHintNum]);
            var afterStr2 = PhonicsDataManager.Instance().GetImageIDToWord(phonicsID);
            var colorCode2_2 = afterStr2.Length == 1 ? "#ffffff" : "#ff4803";

            // ヒントをふわっと出現
            var beforeStr1 = hintObj.hintText[0].text;
            var beforeStr2 = hintObj.hintText[1].text;
            // While fading, each line is its earlier text, plus the new unit with the current
            // alpha, plus the placeholder for the rest.
            yield return Fade(0.8f, 0f, 255f, result => {
                // The alpha is written as two lowercase hex digits. Example: 127.5 truncates to
                // 127 and becomes "7f".
                var alhStr = ((int)result).ToString("x2");
                hintObj.hintText[0].text = beforeStr1 + GetColorTagStr(afterStr1, colorCode1_2 + alhStr) + GetEmptyStr(currentAnswer[0], currentHintNum + 1);
                hintObj.hintText[1].text = beforeStr2 + GetColorTagStr(afterStr2, colorCode2_2 + alhStr) + GetEmptyStr(currentAnswer[1], currentHintNum + 1);
            });

            // Moves past the unit just revealed, and past the fixed unit if it comes next.
            // Example: wordFormat 3 after revealing index 1 moves to 3.
            currentHintNum++;
            // The extra step skips the locked position, so it is never revealed as a new hint.
            if (wordFormat != 0 && (wordFormat - 1) == currentHintNum ) {
                currentHintNum++;
            }

            // ヒントボタンをdisabled
            if ( currentHintNum >= currentAnswer[0].phonicsIdList.Count ) {
                // The button is disabled once the target word has no units left to reveal.
                hintObj.HintButtonDisable();
            }
            // Play resumes and the transparent filter is removed, so the field accepts taps again.
            ChangeState(GameState.Playing);
            m_clearFilter.SetActive(false);
        }



        /// <summary>
        /// ポーズボタンを押したときに発動
        /// </summary>
        public void PauseButton_OnClick() {
            // Pause opens only when no black filter exists, which rules out an open menu or an
            // ending. It closes only from the Pause state.
            if (m_blackFilter == null) {
                // ポーズを開く
                foreach (var obj in ballObjectList) {
                    obj.HideFont();
                }
                ChangeState(GameState.Pause);
                pauseFnt.View.enabled = true;

                (pauseFnt.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 49);

                // The pause filter sits just under the pause text with an empty action, so taps on
                // it do nothing.
                CreateFilter(()=>{}, pauseFnt.transform);
            } else if (currentState == GameState.Pause) {
                // ポーズを閉じる
                foreach (var obj in ballObjectList) {
                    obj.ShowFont();
                }
                // Closing goes back to Playing, which shows the letters again, before the text is
                // hidden and the filter removed.
                ChangeState(GameState.Playing);
                pauseFnt.View.enabled = false;

                RemoveFilter();
            }
        }
        
        /// <summary>
        /// メニューボタンを押したときに発動
        /// </summary>
        public void MenuButton_OnClick() {
            // StartCoroutine runs MenuButton up to its first yield immediately, so it reads
            // isMenuOpen before this handler flips it.
            if (!m_isClick) {
                // Opening or closing starts first, then the flag and the toggle are updated to the
                // new value.
                StartCoroutine( MenuButton() );
                isMenuOpen = !isMenuOpen;
                menuToggle.GetComponent<Toggle>().isOn = isMenuOpen;
            }
        }

        private IEnumerator MenuButton() {
            // Blocks further menu, retire and help taps for 0.2 seconds while the side menu
            // animates.
            m_isClick = true;
            // 開く
            if (!isMenuOpen) {
                // Opening adds a filter under the side menu that closes the menu when tapped,
                // hides the ball letters and enters Menu.
                CreateFilter(CloseMenu, sideMenu.transform);

                foreach (var obj in ballObjectList) {
                    obj.HideFont();
                }
                (sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("st_wait", "st_stop_k01");
                ChangeState(GameState.Menu);
            }
            // 閉じる
            else {
                (sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("go_out_k01", "st_out_k01");
                ChangeState(GameState.Playing);
                RemoveFilter();
            }
            // The click guard is held for this delay, so quick repeated taps do not double-toggle
            // the menu.
            yield return new WaitForSeconds(0.2f);
            m_isClick = false;
        }

        /// <summary>
        /// メニューを閉じる
        /// </summary>
        private void CloseMenu() {
            (sideMenu.View as AbsoluteLayout).StartAllAnimGoStop("go_out_k01", "st_out_k01");
            // Closes from a tap on the filter. It mirrors the close branch of MenuButton, flips
            // isMenuOpen back and turns the toggle on.
            ChangeState(GameState.Playing);
            // The toggle is set back to on, the same value it had at start.
            menuToggle.GetComponent<Toggle>().isOn = true;
            isMenuOpen = !isMenuOpen;
            
            RemoveFilter();
        }

        /// <summary>
        /// リタイアボタンを押したときに発動
        /// </summary>
        public void RetireButton_OnClick() {
            // Shows a confirm popup only when no popup is open. OK starts RetireConnect and leaves
            // the click guard set. Cancel releases the popup and clears the guard.
            if (!m_isClick) {
                m_isClick = true;
                if (!PopupManager.IsExistPopUp()) {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
                    var message = "リタイアしますか？";
                    // When the item has a battery cost above zero, an extra line is added to the
                    // message.
                    if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0) {
                        message = message + "\n※バッテリー及びゴールドは\n消費されます。";
                    }
                    // The confirm popup's OK callback starts the retire processing, and the cancel
                    // callback closes the popup.
                    PopupManager.GetOkCancelPopupSmall( message, () => {
                        StartCoroutine( RetireConnect() );
                    }, () => {
                        // Cancelling releases the popup and clears the click guard so the buttons
                        // work again.
                        PopupManager.ReleasePopup();
                        m_isClick = false;
                    });
                } else {
                    m_isClick = false;
                }
            }
        }
        
        
        /// <summary>
        /// ヘルプボタンを押したときに発動
        /// </summary>
        public void HelpButton_OnClick() {
            // The help popup opens only when no popup is open. The guard is cleared right away in
            // both branches.
            if (!m_isClick) {
                m_isClick = true;
                if (!PopupManager.IsExistPopUp()) {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
                    // The how-to-play popup is opened with the arguments 10, true and no callback.
                    PopupManager.GetHowToPlayPopup( 10, true, null );
                    m_isClick = false;
                } else {
                    m_isClick = false;
                }
            }
        }
        

        /// <summary>
        /// 終了処理
        /// </summary>
        private void Release() {

            // Run before every scene change out of this screen: it releases popups and ends the
            // voice text.
            PopupManager.ReleasePopup();
            Debug.Log("ポップアップ破棄完了");

            // Voice text is ended after the popups are released.
            VoiceText.EndVoiceTextFile();
            Debug.Log("VoiceText終了");
        }

        

        /// <summary>
        /// リタイア時のDB通信
        /// </summary>
        private IEnumerator RetireConnect()
        {
            // Organization play goes home without a server call. Otherwise MiniGameRetire runs,
            // and the scene changes only when it reports success.
            if (PlayData.Instance.isOrganization) {
                Release();
                PlayData.Instance.isPageTopORG = true;
                SceneChanger.LoadScene( SceneChanger.Scene.Home, SceneChanger.TransType.Loading );
            } else {
                // Waits for the retire request to complete before checking isSuccess.
                yield return isMiniGameApiData.MiniGameRetire( PlayData.Instance.PlayGameInfo.smallItem.id );
                if (isMiniGameApiData.isSuccess) {
                    Release();
                    PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                    SceneChanger.LoadScene( SceneChanger.Scene.Home, SceneChanger.TransType.Loading );
                }
            }
        }

        /// <summary>
        /// DB通信終了
        /// </summary>
        /// <returns></returns>
        private IEnumerator EndConnect(int score, int timeUp = 0)
        {
            // The time bonus is 300 per remaining second. Example: 40 s left, score 8800 and
            // magnification 1.5 give (8800 + 12000) × 1.5 = 31200.
            var timeBonus = (limitTime - elapsedTime) * 300f;
            // This local total hides the field of the same name and uses the unrounded bonus.
            var totalScore = (int)((score + timeBonus) * PlayData.Instance.MiniGameStart.levelMagnification);
            Debug.Log("TOTALSCORE : " + totalScore + ": " + score + ": " + timeBonus + " : " + PlayData.Instance.MiniGameStart.levelMagnification);
            if (PlayData.Instance.isOrganization) {
                //通信を送らずにリザルトに送る
                var timeBonus2 = (int)(timeBonus + 0.5f);
                totalScore = (int)((score + timeBonus2) * PlayData.Instance.MiniGameStart.levelMagnification);
                Debug.Log("TOTALSCORE : " + totalScore + ": " + score + ": " + timeBonus + " : " + PlayData.Instance.MiniGameStart.levelMagnification);

                // Test users skip the server. correctNum is the count of recorded organization
                // games, and judgement is 1 when it reaches 5.
                if (PlayData.Instance.isOrgTestFlg) {
                    // 診断ユーザの場合
                    PlayData.Instance.StudyEnd = new StudyEnd();
                    // The count comes from the organization end request's game list, not from this
                    // screen's correctNum.
                    PlayData.Instance.StudyEnd.correctNum = PlayData.Instance.ORGEndRequest.minigameList.Count;
                    if (PlayData.Instance.StudyEnd.correctNum >= 5) {
                        PlayData.Instance.StudyEnd.judgement = 1;
                    } else {
                        PlayData.Instance.StudyEnd.judgement = 0;
                    }
                    //クリア情報を渡す↓
                    Release();
                    PlayData.Instance.MiniGameEnd.score = score;
                    PlayData.Instance.MiniGameEnd.timeBonusScore = timeBonus2;
                    PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                    PlayData.Instance.StudyEnd.questionsNum = 5;
                    SceneChanger.LoadScene( SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading );
                } else {
                    // 機構の場合
                    yield return isMiniGameApiData.MiniGameEndORG();

                    // The organization result scene loads only if the end request succeeded, with
                    // the same score fields and a question count of 5.
                    if (isMiniGameApiData.isSuccess) {
                        //クリア情報を渡す↓
                        Release();
                        PlayData.Instance.MiniGameEnd.score = score;
                        PlayData.Instance.MiniGameEnd.timeBonusScore = timeBonus2;
                        PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                        PlayData.Instance.StudyEnd.questionsNum = 5;
                        //遷移↓
                        SceneChanger.LoadScene( SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading );
                    }
                }
            } else {
                // The normal path reports the item id, the magnified total and the time-up flag.
                // On success it stores the score, the truncated bonus and the total, then loads
                // the result scene.
                yield return isMiniGameApiData.MiniGameEnd( PlayData.Instance.PlayGameInfo.smallItem.id, totalScore, timeUp );

                if (isMiniGameApiData.isSuccess) {
                    //クリア情報を渡す↓
                    Release();
                    PlayData.Instance.MiniGameEnd.score = score;
                    // Here the bonus is truncated, while the organization path rounds it.
                    PlayData.Instance.MiniGameEnd.timeBonusScore = (int)timeBonus;
                    PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                    //遷移↓
                    SceneChanger.LoadScene( SceneChanger.Scene.Result, SceneChanger.TransType.Loading );
                }
            }
        }

        /// <summary>
        /// Alphabetボールを生成する関数
        /// </summary>
        private void CreateAlphabetBall(int imageID) {
            // The ball component lives in a child of the prefab instance. ResetField destroys that
            // child's parent when clearing the field.
            var ball = Instantiate(ballPrefab).GetComponentInChildren<AlphabetBallInfo>();
            ball.SetImageID(imageID);
            // Each ball gets the level panel's parent as its sibling reference, the same transform
            // that BallResetButton_OnClick places the ball rows next to.
            ball.setSiblingTransform = levelNumber.transform.parent;
            ball.PointerDown = BallPointerDown;
            ball.PointerUp = BallPointerUp;
            ballObjectList.Add(ball);
        }

        /// <summary>
        /// ランダムな機率でゲーム内に使う候補になる文字を返す
        /// </summary>
        private int GetRandomWord() {

            // Weighted draw of an image ID. num stays 0 if the loop reaches no entry.
            var num = 0;
            
            // 正規化された抽選
            var randNum = UnityEngine.Random.Range(0f, PhonicsDataManager.Instance().GetPhonicsProbabilityAllSum());
            // The weights are sorted in ascending order and a random value is drawn in the range 0
            // to their reported total.
            var phonicsProbabilityDataList = PhonicsDataManager.Instance().GetPhonicsProbabilityDataList().OrderBy(x => x.probability).ToList();

            // 抽選
            for (int i = 0; i < phonicsProbabilityDataList.Count; i++) {
                // The draw subtracts each weight until the value falls below the current one.
                // Example: weights 1, 1, 2 and a value of 1.5 reach the second entry.
                if (randNum < phonicsProbabilityDataList[i].probability) {
                    num = phonicsProbabilityDataList[i].imageId;

                    // 確率が同じ番号をランダムで選択できるように、条件を満たす要素だけ抜き出す
                    var extraction = phonicsProbabilityDataList.FindAll(x => x.probability == phonicsProbabilityDataList[i].probability);
                    var select = UnityEngine.Random.Range(0, extraction.Count);
                    num = extraction[select].imageId;

                    break;
                } else {
                    // Subtracting the passed weight keeps the value relative to the entries not
                    // yet checked.
                    randNum -= phonicsProbabilityDataList[i].probability;
                }
            }

            // The chosen image ID is used directly for CreateAlphabetBall.
            return num;
        }
    }
}
