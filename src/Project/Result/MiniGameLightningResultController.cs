/*
 * Runs the result screen of the lightning-touch mini game from the end-of-game data in
 * PlayData.Instance.MiniGameEnd. Start wires the buttons, creates an invisible full-screen skip
 * filter and starts EntryPage. EntryPage fills the accuracy, count, time and score displays, then
 * plays the root layout's animation segments one after another, waiting for each to stop. Tapping
 * the filter runs SkipRoot instead, which stops EntryPage and jumps to the same end state. The
 * Next button then advances in steps: with a nonzero judgement it runs ResultPerform (reward,
 * experience gauge, level-up popup) and on a later press ResultList; with a zero judgement it goes
 * straight to ResultList, which builds a scrolling list of answers and sets up the follow-up
 * buttons. The flags isButton, isNextFlg and isListStarted keep each step from running twice.
 */
using BestHTTP.WebSocket;
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Result
{
    /// <summary>
    /// リザルトのコントローラークラスです。
    /// </summary>
    public class MiniGameLightningResultController : PrefabObjectBase
    {
        #region メンバ変数:Editor定義
        /// <summary>
        /// Level of the played item; EntryPage sets it from PlayGameInfo.smallItem.level.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_level;
        /// <summary>
        /// Mini-game title text; EntryPage writes a fixed literal here rather than a value from
        /// data.
        /// </summary>
        [SerializeField]
        public Text m_miniGameNameText;
        /// <summary>
        /// Shows the item name taken from PlayGameInfo.smallItem.smallItemName.
        /// </summary>
        [SerializeField]
        public Text m_categpryNameText;
        /// <summary>
        /// Outcome banner: EntryPage and SkipRoot play state "01" for a nonzero judgement and "02"
        /// for zero, and ResultPerform or ResultList later fades it out through a CanvasGroup.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_effect;
        /// <summary>
        /// Played for a nonzero judgement, from st_wait to st_stop, and then looped between logo
        /// and loen.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_completeEffect;
        /// <summary>
        /// Counterpart of m_completeEffect, used when judgement is zero.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_failedEffect;

        /// <summary>
        /// Ranking rows filled by SetBestScore for ranks 1, 2 and 3; rows without data are switched
        /// to state "non".
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_firstScore;
        [SerializeField]
        public LayoutUGUINumber m_secondScore;
        [SerializeField]
        public LayoutUGUINumber m_thirdScore;
        /// <summary>
        /// Marker for this play's row, moved by SetBestScore to the state for rank minus one; it is
        /// hidden again unless isHighScoreUpdate is 1.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_highScoreLine;
        /// <summary>
        /// Anchor for the "new" badge; SetBestScore instantiates the common badge prefab under it
        /// only when isHighScoreUpdate is 1.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_highScoreNewPos;

        /// <summary>
        /// Carries a LayoutUGUINumber that ResultPerform sets to the experience gained.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_expCount;
        [SerializeField]
        public UguiInfoComponent m_expMark;
        /// <summary>
        /// Experience bar; Start adds a GaugeController to its GameObject, and its child views
        /// other than those whose ID contains "symbol" are shown or hidden depending on whether the
        /// gauge holds any points.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_expBar;

        /// <summary>
        /// Carries a LayoutUGUINumber for the reward amount, chosen in ResultPerform by reward item
        /// type.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_rewardCount;
        [SerializeField]
        public UguiInfoComponent m_rewardMark;
        /// <summary>
        /// Receives the reward thumbnail from DataManager in ResultPerform.
        /// </summary>
        [SerializeField]
        public ImageEx m_rewardIcon;
        [SerializeField]
        public UguiInfoComponent m_rewardEffect;

        /// <summary>
        /// Moves from the score page to the reward page and then to the answer list; the order is
        /// decided in NextButton_OnClick.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_nextButton;
        /// <summary>
        /// Opens the following item; ResultList disables it unless Chknext finds an entry to offer.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_othNextButton;
        /// <summary>
        /// Reopens the detail popup of the item just played.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_retryButton;
        /// <summary>
        /// Returns to the Home scene at the played category.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_listTopButton;
        /// <summary>
        /// Opens how-to-play popup 14, but only while no popup is open.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_helpButton;

        //グループをまたぐスクロールする際perefab化してscrollContentにインスタンス
        [SerializeField]
        public Transform scrollContent;
        /// <summary>
        /// Row prefab instantiated once per answer entry in ResultList; it must carry an
        /// OrgResultListController.
        /// </summary>
        [SerializeField]
        public GameObject objectPrefab;
        [SerializeField]
        public GameObject objectNumPrefab;

        /// <summary>
        /// Accuracy number for a zero judgement, clamped to 0..99.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber answerRateNum;
        /// <summary>
        /// Accuracy number for a nonzero judgement, clamped to 0..100 and shown inside
        /// answerRateRainbowController.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber answerRateRainbowNum;
        [SerializeField]
        public UguiInfoComponent answerRateRainbowController;

        /// <summary>
        /// Question count, with -1 shown as 0 and anything from 100 up shown as 99.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_questionNum;
        [SerializeField]
        public LayoutUGUINumber m_correctNum;
        /// <summary>
        /// Alternate correct-count display used when the clamped correct count equals the clamped
        /// question count.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_correctRainbowView;
        [SerializeField]
        public LayoutUGUINumber m_correctRainbowNum;

        /// <summary>
        /// Current total-time digit cells. SetClearTime writes one digit per cell, Few2 holding the
        /// lowest digit and Int0 the highest; the Point cell is only ever hidden, never given a
        /// digit.
        /// </summary>
        [SerializeField]
        UguiInfoComponent totalTimeTbl;
        [SerializeField]
        UguiInfoComponent totalTimeInt0;
        [SerializeField]
        UguiInfoComponent totalTimeInt1;
        [SerializeField]
        UguiInfoComponent totalTimeInt2;
        [SerializeField]
        UguiInfoComponent totalTimePoint;
        [SerializeField]
        UguiInfoComponent totalTimeFew1;
        [SerializeField]
        UguiInfoComponent totalTimeFew2;

        /// <summary>
        /// Best total-time digit cells, filled by SetBestClearTime in the same digit order as the
        /// current-time cells; this group has no point cell.
        /// </summary>
        [SerializeField]
        UguiInfoComponent bestTotalTimeInt0;
        [SerializeField]
        UguiInfoComponent bestTotalTimeInt1;
        [SerializeField]
        UguiInfoComponent bestTotalTimeInt2;
        [SerializeField]
        UguiInfoComponent bastTotalTimeFew1;
        [SerializeField]
        UguiInfoComponent bastTotalTimeFew2;

        /// <summary>
        /// Current average-time digit cells filled by SetAveTime: Few2, Few1, Int2 and Int1 from
        /// the lowest digit up, four digits in all.
        /// </summary>
        [SerializeField]
        UguiInfoComponent averageTimeTbl;
        [SerializeField]
        UguiInfoComponent averageTimeInt1;
        [SerializeField]
        UguiInfoComponent averageTimeInt2;
        [SerializeField]
        UguiInfoComponent averageTimePoint;
        [SerializeField]
        UguiInfoComponent averageTimeFew1;
        [SerializeField]
        UguiInfoComponent averageTimeFew2;

        /// <summary>
        /// Best average-time digit cells filled by SetBestAveTime in the same order as the current
        /// average cells.
        /// </summary>
        [SerializeField]
        UguiInfoComponent bestAverageTimeInt1;
        [SerializeField]
        UguiInfoComponent bestAverageTimeInt2;
        [SerializeField]
        UguiInfoComponent bastAverageTimeFew1;
        [SerializeField]
        UguiInfoComponent bestAverageTimeFew2;

        /// <summary>
        /// Score line written by EntryPage as "Lv{level} {score}", the level taken from
        /// PlayGameInfo.isLitningLevel.
        /// </summary>
        [SerializeField]
        public Text scoreNum;
        [SerializeField]
        public Text comboCountNum;
        [SerializeField]
        public Text comboScoreNum;
        /// <summary>
        /// Bonus count shows lighningCount plus lighningCount2, capped at 99.
        /// </summary>
        [SerializeField]
        public Text bonusCountNum;
        [SerializeField]
        public Text bonusScoreNum;
        /// <summary>
        /// Grand total from MiniGameEnd.totalScore, capped at 99,999,999.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber totalScoreNum;

        [SerializeField]
        public LayoutUGUINumber[] minigame_score;
        [SerializeField]
        public LayoutUGUINumber[] minigame_timeBonusScore;
        [SerializeField]
        public UguiInfoComponent[] minigame_levelMultiplier;
        [SerializeField]
        public LayoutUGUINumber[] minigame_totalScore;

        /// <summary>
        /// Hidden in the Inspector because Start assigns a component added at runtime; ResultList
        /// uses it for the pack-list request.
        /// </summary>
        [HideInInspector]
        public Project.Home.MiniGameApiData isMiniGameApiData;
        #endregion
        #region メンバ変数
        /// <summary>
        /// ゲージの状態遷移管理
        /// </summary>
        GaugeController m_expGaugeCtrl;
        /// <summary>
        /// ミニゲーム終了データ変数
        /// </summary>
        MiniGameEnd m_miniGameEnd;
        /// <summary>
        /// Root layout of the screen. Every animation wait polls its last child view, so a segment
        /// counts as finished when that view stops playing.
        /// </summary>
        AbsoluteLayout m_root;
        /// <summary>
        /// Kept so SkipRoot can pass the same enumerator to StopCoroutine; a fresh EntryPage() call
        /// would not match the running coroutine.
        /// </summary>
        IEnumerator m_mainCoroutine;
        /// <summary>
        /// Invisible full-screen button that starts SkipRoot; set to null once destroyed, either by
        /// EntryPage before the high-score segment or by SkipRoot at its end.
        /// </summary>
        GameObject m_skipButton;
        /// <summary>
        /// Set on the first tap of the skip filter, so later taps do not start SkipRoot again.
        /// </summary>
        bool isSkip = false;
        /// <summary>
        /// Becomes true when ResultPerform or ResultList finishes; for a nonzero judgement it
        /// switches the Next button from ResultPerform to ResultList.
        /// </summary>
        bool isNextFlg = false;
        /// <summary>
        /// Set when ResultPerform starts, so further Next presses during its animations start
        /// nothing.
        /// </summary>
        bool isButton = false;
        /// <summary>
        /// Set at the start of ResultList; a second call returns at once, so the answer rows are
        /// built only once.
        /// </summary>
        bool isListStarted = false;
        /// <summary>
        /// Entry following the played pack, stored by Chknext; OthNextButton_OnClick opens it only
        /// when it is not null.
        /// </summary>
        public Project.Common.SmallItem isNextData = null;
        #endregion

        //=========================================================================
        // unity lifecycle
        //=========================================================================

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Start()
        {
            // Added at runtime, so the component exists before ResultList starts its pack-list
            // request.
            isMiniGameApiData = gameObject.AddComponent<Project.Home.MiniGameApiData>();
            // Input.multiTouchEnabled is a global Unity setting, so switching it off here also
            // holds after this screen until something sets it back.
            Input.multiTouchEnabled = false;
            // ResultPerform and GaugeUp drive this controller; ResultPerform waits until
            // isComponent() reports it ready before the first SetupGauge.
            m_expGaugeCtrl = m_expBar.gameObject.AddComponent<GaugeController>();
            // Needs a LayoutUGUIRuntime on the same GameObject; its layout root holds all the
            // named animation segments played below.
            m_root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            // Each button object must also carry a LayoutUGUIButton, otherwise GetComponent
            // returns null and the AddListener call throws.
            m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextButton_OnClick);
            m_othNextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(OthNextButton_OnClick);
            m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(RetryButton_OnClick);
            m_listTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ListTopButton_OnClick);
            m_helpButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(HelpButton_OnClick);

            // Cached reference to the end-of-game data; most methods read it through this field,
            // while the score lines in EntryPage read PlayData.Instance.MiniGameEnd directly.
            m_miniGameEnd = PlayData.Instance.MiniGameEnd;
            // Created before EntryPage starts, so a tap during the very first animation can
            // already skip.
            CreateSkipButton();

            // Debug builds add a half-transparent "Debug Menu" button, for the Sentence type only,
            // that opens the DebugMiniGameResult prefab over the letterbox.
            if (PlayData.Instance.isDebugBuild)
            {
                if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Sentence)
                {
                    RectTransform rect = InterfaceButton.Make("ResultDebug", InterfaceRectTransformType.MiddleCenter, new Vector2(325, 617), new Vector2(100, 100), "Debug Menu");
                    rect.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                    rect.gameObject.GetComponent<Button>().onClick.AddListener(delegate
                    {
                        // Each press instantiates a new copy of the debug prefab, and
                        // SetAsLastSibling draws it above the existing children.
                        var go = Instantiate(Resources.Load<GameObject>("Debug/Prefabs/DebugMiniGameResult"));
                        go.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform.transform, false);
                        go.transform.SetAsLastSibling();
                    });
                    rect.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
                }
            }

            // EntryPage runs as a coroutine; keeping the enumerator lets SkipRoot stop it partway
            // through.
            m_mainCoroutine = EntryPage();
            StartCoroutine(m_mainCoroutine);
        }

        /// <summary>
        /// リザルトの表示演出を順に再生します。
        /// </summary>
        /// <returns></returns>
        public IEnumerator EntryPage()
        {
            // BGM再生
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Result);
            // These fixed child paths must match the prefab hierarchy; Transform.Find returns null
            // for a missing path, and the chained GetComponent call then throws.
            this.transform.Find("tbl_result_subtitle (AbsoluteLayout)/result_subtitle (ImageView)").GetComponent<UguiInfoImageComponent>().View.StartAnimGoStop("03");
            this.transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_mode_select_image (AbsoluteLayout)/mode_select_image (ImageView)").GetComponent<UguiInfoImageComponent>().View.StartAnimGoStop("non");
            ((AbsoluteLayout)this.transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_scene_type (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
            this.transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_topic_title_fnt (AbsoluteLayout)/topic_title_fnt (ImageView)").GetComponent<UguiInfoImageComponent>().View.StartAnimGoStop("06");
            ((AbsoluteLayout)this.transform.Find("oth_button_00 (AbsoluteLayout)/tbl_to_btn (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("06");


            // Level and item name come from PlayGameInfo.smallItem, while the score line further
            // down uses PlayGameInfo.isLitningLevel.
            m_level.SetNumber(PlayData.Instance.PlayGameInfo.smallItem.level);
            m_miniGameNameText.text = "瞬間タッチ" ;
            m_categpryNameText.text = PlayData.Instance.PlayGameInfo.smallItem.smallItemName;


            //ゲーム結果表示
            int accuracyRate = m_miniGameEnd.accuracy;
            // A zero judgement shows the plain number capped at 99; a nonzero one plays the
            // rainbow variant capped at 100. Example: accuracy 105 shows as 99 when judgement is 0
            // and as 100 otherwise, and -3 shows as 0 in both cases.
            if (m_miniGameEnd.judgement == 0)
            {
                if (accuracyRate < 0)
                {
                    accuracyRate = 0;
                }
                else if (accuracyRate > 99)
                {
                    accuracyRate = 99;
                }
                
                answerRateNum.SetNumber(1);

                Debug.Log("answerRateNum : " + accuracyRate.ToString());
                answerRateNum.SetNumber(accuracyRate);
            }
            else
            {
                if (accuracyRate < 0)
                {
                    accuracyRate = 0;
                }
                else if (accuracyRate > 100)
                {
                    accuracyRate = 100;
                }
                ((AbsoluteLayout)this.answerRateRainbowController.View).StartAllAnimGoStop("01");
                Debug.Log("answerRateRainbowController : " + accuracyRate.ToString());
                answerRateRainbowNum.SetNumber(1);
                answerRateRainbowNum.SetNumber(accuracyRate);
            }

            // 出題数
            Debug.Log("m_miniGameEnd.questionsNum : " + m_miniGameEnd.questionsNum.ToString());
            // The value -1 maps to 0 and values of 100 or more map to 99, so the shown count stays
            // within 0..99.
            int viewQuestionsNum = m_miniGameEnd.questionsNum;
            if (m_miniGameEnd.questionsNum == -1)
            {
                viewQuestionsNum = 0;
            }
            else if (viewQuestionsNum >= 100)
            {
                viewQuestionsNum = 99;
            }
            m_questionNum.SetNumber(viewQuestionsNum);

            //正解数
            int viewCorrectNum = m_miniGameEnd.correctNum;
            if (m_miniGameEnd.correctNum == -1)
            {
                viewCorrectNum = 0;
            }
            else if (viewCorrectNum >= 100)
            {
                viewCorrectNum = 99;
            }
            // Compares the clamped values, so 150 questions with 120 correct both show as 99 and
            // take the rainbow branch.
            if(viewQuestionsNum == viewCorrectNum)
            {
                ((AbsoluteLayout)this.m_correctRainbowView.View).StartAllAnimGoStop("01");
                Debug.Log("m_miniGameEnd.correctNum 1: " + viewCorrectNum.ToString());
                m_correctRainbowNum.SetNumber(1);
                m_correctRainbowNum.SetNumber(viewCorrectNum);
            }
            else
            {
                m_correctNum.SetNumber(1);
                Debug.Log("m_miniGameEnd.correctNum 2: " + viewCorrectNum.ToString());
                m_correctNum.SetNumber(viewCorrectNum);
            }


            // A bestTime of 0 plays table state "01" and fills only the current time; any other
            // value plays "00" and fills both the current and the best time. The current time
            // comes from ORGEndRequest.minigameTotalTime, not from MiniGameEnd.
            if (m_miniGameEnd.bestTime == 0)
            {
                ((AbsoluteLayout)this.totalTimeTbl.View).StartAllAnimGoStop("01");
                SetClearTime(PlayData.Instance.ORGEndRequest.minigameTotalTime);
            }
            else
            {
                ((AbsoluteLayout)this.totalTimeTbl.View).StartAllAnimGoStop("00");

                SetClearTime(PlayData.Instance.ORGEndRequest.minigameTotalTime);
                SetBestClearTime(m_miniGameEnd.bestTime);
                
            }

            // Same split for the average: with a zero best average, the seconds cell inside
            // tbl_time_sec_onoff1 loses its UguiInfoComponent and moves to x 102, and only the
            // current average is set.
            if(m_miniGameEnd.bestAverageTime == 0)
            {
                ((AbsoluteLayout)this.averageTimeTbl.View).StartAllAnimGoStop("01");
                var workObj = this.averageTimeTbl.transform.Find("tbl_time_sec_onoff1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                ((AbsoluteLayout)workObj.View).StartAllAnimGoStop("00");
                if (workObj != null)
                {
                    var fewObj = workObj.transform.Find("time_sec (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    // Destroy here removes only the UguiInfoComponent and leaves its GameObject,
                    // so the RectTransform fetched next still exists and can be repositioned.
                    Destroy(fewObj);

                    var fewTrans = fewObj.GetComponent<RectTransform>();
                    fewTrans.anchoredPosition = new Vector2(102, 0f);
                }

                SetAveTime(m_miniGameEnd.averageTime);
            }
            else
            {
                averageTimeTbl.View.StartAnimGoStop("00");
                SetAveTime(m_miniGameEnd.averageTime);
                SetBestAveTime(m_miniGameEnd.bestAverageTime);
            }




            // Scores are capped at 99,999,999 before display. Example: level 3 and score 1234567
            // give "Lv3 1,234,567", the group separator following the current culture's number
            // format.
            int workScore = Project.Common.PlayData.Instance.MiniGameEnd.score;
            if (workScore >= 100000000)
            {
                workScore = 99999999;
            }

            string scoreStr = string.Format("Lv{0} {1:#,0}", Project.Common.PlayData.Instance.PlayGameInfo.isLitningLevel.level, workScore);

            scoreNum.text = scoreStr;
            // Best fit lets long values shrink, with 23 as the largest font size.
            scoreNum.resizeTextForBestFit = true;
            scoreNum.resizeTextMaxSize = 23;




            // Combo count is capped at 99 and right-aligned.
            int workcCmboCount = Project.Common.PlayData.Instance.MiniGameEnd.comboCount;
            if (workcCmboCount >= 100)
            {
                workcCmboCount = 99;
            }

            comboCountNum.text = workcCmboCount.ToString();
            comboCountNum.alignment = TextAnchor.MiddleRight;


            int workComboScore = Project.Common.PlayData.Instance.MiniGameEnd.comboScore;
            if (workComboScore >= 100000000)
            {
                workComboScore = 99999999;
            }

            string comboScoreStr = String.Format("{0:#,0}", workComboScore);
            comboScoreNum.text = comboScoreStr.ToString();
            comboScoreNum.resizeTextForBestFit = true;
            comboScoreNum.resizeTextMaxSize = 23;



            // The two lightning counts are summed before capping, so 60 and 50 show as 99.
            int workBonusCount = Project.Common.PlayData.Instance.MiniGameEnd.lighningCount + Project.Common.PlayData.Instance.MiniGameEnd.lighningCount2;
            if(workBonusCount >= 100)
            {
                workBonusCount = 99;
            }

            bonusCountNum.text = workBonusCount.ToString();

            int workBonusScore = Project.Common.PlayData.Instance.MiniGameEnd.lighningScore;
            if (workBonusScore >= 100000000)
            {
                workBonusScore = 99999999;
            }

            string bonusScoreStr = String.Format("{0:#,0}", workBonusScore);
            bonusScoreNum.text = bonusScoreStr;
            bonusScoreNum.resizeTextForBestFit = true;
            bonusScoreNum.resizeTextMaxSize = 23;




            int workTotalScore = Project.Common.PlayData.Instance.MiniGameEnd.totalScore;
            if (workTotalScore >= 100000000)
            {
                workTotalScore = 99999999;
            }
            totalScoreNum.SetNumber(1);
            totalScoreNum.SetNumber(workTotalScore);


            #region 表示
            // The root plays its segments in a fixed order, bonus1 to bonus4 and then total, each
            // started only after the previous one stops. SkipRoot bypasses the rest of this order
            // by stopping this coroutine.
            m_root.StartAllAnimGoStop("go_bonus1_start", "go_bonus1_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_bonus2_start", "go_bonus2_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_bonus3_start", "go_bonus3_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_bonus4_start", "go_bonus4_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_total_start", "go_total_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            // Judgement picks both the banner state and the effect: nonzero plays "01", the
            // complete effect and ResultComplete; zero plays "02", the failed effect and
            // ResultFailed.
            var wkView = m_effect.View as AbsoluteLayout;
            Debug.Log("judgement " + m_miniGameEnd.judgement.ToString());
            if (m_miniGameEnd.judgement != 0)
            {
                wkView.StartAllAnimGoStop("01");
                var wkVies = m_completeEffect.View as AbsoluteLayout;
                // The sound runs on its own coroutine so it plays one second later while the
                // effect continues; stopping EntryPage does not stop it.
                StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultComplete));
                wkVies.StartAllAnimGoStop("st_wait", "st_stop");
                // Waits on every view of the effect, not only the last one, before switching to
                // the endless logo loop.
                while (wkVies.IsPlayingAll())
                {
                    yield return null;
                }
                wkVies.StartAllAnimLoop("logo", "loen");
            }
            else
            {
                wkView.StartAllAnimGoStop("02");
                var wkVies = m_failedEffect.View as AbsoluteLayout;
                StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultFailed));
                wkVies.StartAllAnimGoStop("st_wait", "st_stop");
                while (wkVies.IsPlayingAll())
                {
                    yield return null;
                }
                wkVies.StartAllAnimLoop("logo", "loen");
            }

            // The sequence no longer needs skipping from here, so the filter is removed; Destroy
            // takes effect at the end of the frame, and the extra yield lets it pass before the
            // high-score segment.
            if (m_skipButton != null)
            {
                Destroy(m_skipButton.gameObject);
                m_skipButton = null;
                yield return null;
            }
            // The ranking is filled before go_highscore plays, so the rows appear with their
            // values.
            SetBestScore();
            m_root.StartAllAnimGoStop("go_highscore", "go_highscore_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            // The last segment is started but not awaited; the coroutine ends here, and later
            // progress comes from the Next button.
            m_root.StartAllAnimGoStop("go_next", "go_next_end");
            #endregion
        }

        /// <summary>
        /// クリアタイム設定
        /// </summary>
        /// <param name="inData"></param>
        public void SetClearTime(int inData)
        {
            // A zero judgement shows no time and ignores inData: the lowest digit cell loses its
            // UguiInfoComponent and gets a fixed texture region, position and a 22 by 22 size, and
            // every other cell is hidden.
            if (m_miniGameEnd.judgement == 0)
            {
                var wktry = totalTimeFew2.GetComponent<RawImageEx>();
                var wkrect = totalTimeFew2.GetComponent<RectTransform>();
                // The RawImageEx and RectTransform fetched before Destroy stay usable, because
                // only the UguiInfoComponent is removed, at the end of the frame.
                Destroy(totalTimeFew2);
                wktry.uvRect = new Rect(0.27734374f, 0.5869141f, 0.021484374f, 0.021484374f);
                wkrect.anchoredPosition = new Vector2(-6f, 8f);
                wkrect.sizeDelta = new Vector2(22, 22);

                totalTimeFew1.View.enabled = false;
                totalTimePoint.View.enabled = false;
                totalTimeInt2.View.enabled = false;
                totalTimeInt1.View.enabled = false;
                totalTimeInt0.View.enabled = false;
            }
            else
            {
                Debug.Log("SetBestClearTime " + inData.ToString());
                float clearTime = inData;
                // Adding 5 and then dropping the last digit rounds to the nearest ten. Example:
                // 12345 becomes 12350 and then 1235; the digits 5, 3, 2, 1 and 0 go to Few2, Few1,
                // Int2, Int1 and Int0, and Int0 is hidden because it is 0.
                clearTime += 5f;

                // The cap leaves at most five digits after the division: 999999 becomes 99999, and
                // every cell shows 9.
                if (clearTime >= 1000000)
                {
                    clearTime = 999999.0f;
                }

                // The cast applies to clearTime before the division, so the fraction is dropped
                // first and the division is an integer one.
                int ClearTime = (int)clearTime / 10;
                Debug.Log("cell val " + ClearTime.ToString());
                int workTimeInt = ClearTime % 10;
                ClearTime /= 10;
                // Each cell receives its digit as a two-character animation label, so a 7 plays
                // "07".
                totalTimeFew2.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = ClearTime % 10;
                ClearTime /= 10;
                totalTimeFew1.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = ClearTime % 10;
                ClearTime /= 10;
                totalTimeInt2.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = ClearTime % 10;
                ClearTime /= 10;
                totalTimeInt1.View.StartAnimGoStop(workTimeInt.ToString("00"));

                // ClearTime now holds only the digits above Int1, so Int1 is hidden only when both
                // it and the Int0 digit are 0. Example: 5350 gives 0 for both and hides both;
                // 105350 shows Int1 as 0 because the Int0 digit is 1.
                if (((ClearTime % 10) == 0) && (workTimeInt == 0))
                {
                    totalTimeInt1.View.enabled = false;
                }

                workTimeInt = ClearTime % 10;
                ClearTime /= 10;
                totalTimeInt0.View.StartAnimGoStop(workTimeInt.ToString("00"));

                if (workTimeInt == 0)
                {
                    totalTimeInt0.View.enabled = false;
                }
            }
        }

        /// <summary>
        /// クリアタイム設定(ベスト)
        /// </summary>
        /// <param name="inData"></param>
        public void SetBestClearTime(int inData)
        {
            // Same rounding and digit split as the timed branch of SetClearTime, written to the
            // best-time cells; there is no zero branch here, and EntryPage calls this only for a
            // non-zero bestTime.
            Debug.Log("SetBestClearTime " + inData.ToString());
            float bestClearTime = inData;
            bestClearTime += 5f;

            if (bestClearTime >= 1000000)
            {
                bestClearTime = 999999.0f;
            }

            int BestClearTime = (int)bestClearTime / 10;
            Debug.Log("cell val " + BestClearTime.ToString());
            int workTimeInt = BestClearTime % 10;
            BestClearTime /= 10;
            bastTotalTimeFew2.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestClearTime % 10;
            BestClearTime /= 10;
            bastTotalTimeFew1.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestClearTime % 10;
            BestClearTime /= 10;
            bestTotalTimeInt2.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestClearTime % 10;
            BestClearTime /= 10;
            bestTotalTimeInt1.View.StartAnimGoStop(workTimeInt.ToString("00"));

            if (((BestClearTime % 10) == 0) && (workTimeInt == 0))
            {
                bestTotalTimeInt1.View.enabled = false;
            }

            workTimeInt = BestClearTime % 10;
            BestClearTime /= 10;
            bestTotalTimeInt0.View.StartAnimGoStop(workTimeInt.ToString("00"));

            if (workTimeInt == 0)
            {
                bestTotalTimeInt0.View.enabled = false;
            }
        }

        /// <summary>
        /// アベレージタイム設定
        /// </summary>
        /// <param name="inData"></param>
        public void SetAveTime(float inData)
        {
            Debug.Log("SetAveTime "+inData.ToString());

            // An average of exactly 0 blanks the display the same way as the zero-judgement branch
            // of SetClearTime.
            if (inData == 0)
            {
                var wktry = averageTimeFew2.GetComponent<RawImageEx>();
                var wkrect = averageTimeFew2.GetComponent<RectTransform>();
                Destroy(averageTimeFew2);
                wktry.uvRect = new Rect(0.27734374f, 0.5869141f, 0.021484374f, 0.021484374f);
                wkrect.anchoredPosition = new Vector2(-6f, 8f);
                wkrect.sizeDelta = new Vector2(22, 22);

                averageTimeFew1.View.enabled = false;
                averageTimePoint.View.enabled = false;
                averageTimeInt2.View.enabled = false;
                averageTimeInt1.View.enabled = false;
            }
            else
            {
                // Works like SetClearTime with one digit fewer: the cap of 99999 leaves four
                // digits after dividing by 10. Example: 2345.7 becomes 2350.7, then 235; Few2 gets
                // 5, Few1 3, Int2 2 and Int1 0, and Int1 is hidden.
                float aveTime = inData;
                aveTime += 5f;

                if (aveTime >= 100000)
                {
                    aveTime = 99999.0f;
                }

                int AveTime = (int)aveTime / 10;
                Debug.Log("cell val " + AveTime.ToString());
                int workTimeInt = AveTime % 10;
                AveTime /= 10;
                averageTimeFew2.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = AveTime % 10;
                AveTime /= 10;
                averageTimeFew1.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = AveTime % 10;
                AveTime /= 10;
                averageTimeInt2.View.StartAnimGoStop(workTimeInt.ToString("00"));

                workTimeInt = AveTime % 10;
                AveTime /= 10;
                averageTimeInt1.View.StartAnimGoStop(workTimeInt.ToString("00"));

                // The highest average cell is hidden whenever its digit is 0; there is no higher
                // cell to check.
                if (workTimeInt == 0)
                {
                    averageTimeInt1.View.enabled = false;
                }
            }
        }

        /// <summary>
        /// アベレージタイム設定(ベスト)
        /// </summary>
        /// <param name="inData"></param>
        public void SetBestAveTime(float inData)
        {
            // Mirrors the timed path of SetAveTime for the best-average cells; EntryPage calls it
            // only when bestAverageTime is non-zero.
            Debug.Log("SetBestAveTime " + inData.ToString());
            float bestAveTime = inData;
            bestAveTime += 5f;

            if (bestAveTime >= 100000)
            {
                bestAveTime = 99999.0f;
            }

            int BestAveTime = (int)bestAveTime / 10;
            Debug.Log("cell val " + BestAveTime.ToString());
            int workTimeInt = BestAveTime % 10;
            BestAveTime /= 10;
            bestAverageTimeFew2.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestAveTime % 10;
            BestAveTime /= 10;
            bastAverageTimeFew1.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestAveTime % 10;
            BestAveTime /= 10;
            bestAverageTimeInt2.View.StartAnimGoStop(workTimeInt.ToString("00"));

            workTimeInt = BestAveTime % 10;
            BestAveTime /= 10;
            bestAverageTimeInt1.View.StartAnimGoStop(workTimeInt.ToString("00"));

            if (workTimeInt == 0)
            {
                bestAverageTimeInt1.View.enabled = false;
            }
        }

        /// <summary>
        /// ベストリザルトを表示します。
        /// </summary>
        private void SetBestScore()
        {
            // The first grandchild of each ranking row is reset to "non" before any data is
            // applied.
            m_firstScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
            m_secondScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
            m_thirdScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");

            // Rows beyond the entry count are hidden by count alone, so two entries hide only the
            // third row; the loop below fills the others by rank.
            if (m_miniGameEnd.scoreInfoList.Count == 0)
            {
                ((AbsoluteLayout)m_firstScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                ((AbsoluteLayout)m_secondScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                ((AbsoluteLayout)m_thirdScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
            }
            else if (m_miniGameEnd.scoreInfoList.Count == 1)
            {
                ((AbsoluteLayout)m_secondScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                ((AbsoluteLayout)m_thirdScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
            }
            else if (m_miniGameEnd.scoreInfoList.Count == 2)
            {
                ((AbsoluteLayout)m_thirdScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
            }

            foreach (var wkData in m_miniGameEnd.scoreInfoList)
            {
                // A rank with a score of 0 hides its row instead of showing a zero.
                switch (wkData.rank)
                {
                    case 1:
                        if (wkData.score == 0)
                        {
                            ((AbsoluteLayout)m_firstScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                        }
                        else
                        {
                            m_firstScore.SetNumber(wkData.score);
                        }
                        break;

                    case 2:
                        if (wkData.score == 0)
                        {
                            ((AbsoluteLayout)m_secondScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                        }
                        else
                        {
                            m_secondScore.SetNumber(wkData.score);
                        }
                        break;

                    case 3:
                        if (wkData.score == 0)
                        {
                            ((AbsoluteLayout)m_thirdScore.GetComponent<UguiInfoComponent>().View).StartAllAnimGoStop("non");
                        }
                        else
                        {
                            m_thirdScore.SetNumber(wkData.score);
                        }
                        break;
                    default:
                        // Inside the switch, continue moves on to the next entry of the foreach,
                        // so ranks other than 1 to 3 also skip the this-play marker below.
                        continue;
                }

                // The entry flagged as this play moves the marker and the badge anchor to the
                // state for rank minus one, so rank 2 plays "01".
                if (wkData.isThisTime == 1)
                {
                    this.m_highScoreLine.View.StartAnimGoStop((wkData.rank -1).ToString("00"));
                    this.m_highScoreNewPos.View.StartAnimGoStop((wkData.rank - 1).ToString("00"));

                    if( m_miniGameEnd.isHighScoreUpdate == 1)
                    {
                        // The badge is loaded from the common prefabs with the anchor as parent
                        // and then positioned on the anchor.
                        CommonPartsController commonPartsController = ResourceAccessor.GetCommonPrefab("oth_tbl_new_layout_root", this.m_highScoreNewPos.transform).GetComponent<CommonPartsController>();
                        commonPartsController.SetPos(this.m_highScoreNewPos.gameObject);
                    }
                }
            }

            // Without a high-score update the marker set in the loop is hidden again, so it stays
            // visible only when isHighScoreUpdate is 1.
            if (m_miniGameEnd.isHighScoreUpdate != 1)
            {
                this.m_highScoreLine.View.StartAnimGoStop("non");
            }
        }

        /// <summary>
        /// 表示するスコアをカウントアップさせます。
        /// </summary>
        /// <returns></returns>
        private IEnumerator ScoreCounter(LayoutUGUINumber number, int score)
        {
            // The shown value climbs with a growing step, showing 0, 1, 12, 33, 64 and so on, as
            // the step rises by 10 each frame; the exact score is set once the count reaches or
            // passes it. A score of 0 or less skips the loop and is shown at once.
            int workScore = 0;
            int addCnt = 1;
            int addScore = 10;
            while (workScore < score)
            {
                number.SetNumber(workScore);
                workScore += addCnt;
                addCnt += addScore;
                yield return null;
            }
            number.SetNumber(score);
        }

        private IEnumerator DelayPlaySE1(SoundManager.AudioData audio)
        {
            // WaitForSeconds uses scaled time, so the delay follows Time.timeScale.
            yield return new WaitForSeconds(1f);
            SoundManager.Instance.PlaySE(audio);
        }

        /// <summary>
        /// Nextボタン押下時の処理を行います。
        /// </summary>
        public void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // For a nonzero judgement the first press starts ResultPerform, presses while it runs
            // do nothing, and once isNextFlg is set a press starts ResultList. A zero judgement
            // goes straight to ResultList, which guards itself against repeats.
            if (m_miniGameEnd.judgement != 0)
            {
                if (isNextFlg)
                {
                    StartCoroutine(ResultList());
                }
                else
                {
                    if (!isButton)
                    {
                        isButton = true;
                        StartCoroutine(ResultPerform());
                    }

                }
            }
            else
            {
                StartCoroutine(ResultList());
            }
        }

        IEnumerator ResultPerform()
        {
            // The score page slides out, and the reward page is filled only after that animation
            // stops.
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_expCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.getExp);
            // Item type 1 shows pointNum and types 2 and 3 show itemNum; any other type leaves the
            // count as it was.
            switch (m_miniGameEnd.reward.itemType)
            {
                case 1:
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.reward.pointNum);
                    break;
                case 2:
                case 3:
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.reward.itemNum);
                    break;
            }


            m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(m_miniGameEnd.reward.itemType, m_miniGameEnd.reward.itemId, m_miniGameEnd.reward.pointType);
            ((AbsoluteLayout)m_rewardEffect.View).StartAllAnimLoopFrame(0, 59);
            ((AbsoluteLayout)m_rewardMark.View).StartAllAnimGoStop("01");
            // Started without waiting: the fade and gauge setup below run while it plays, and the
            // later wait on the root catches its end.
            m_root.StartAllAnimGoStop("go_in_k02", "go_reward");
            m_rewardMark.transform.Find("num_l_mark (ImageView)").GetComponent<UguiInfoComponent>().View.MoveX = -10;

            {
                // The outcome banner fades from alpha 1 to 0 over 0.1 seconds, and a CanvasGroup
                // is added only if one is missing. At 60 frames per second this takes about six
                // frames; alpha is forced to 0 after the loop because the last lerp step stops
                // short of it.
                CanvasGroup canvas = m_effect.gameObject.GetComponent<CanvasGroup>();
                if (canvas == null)
                {
                    canvas = m_effect.gameObject.AddComponent<CanvasGroup>();
                }

                float timeDelta = 0.0f;
                while (timeDelta < 0.1f)
                {
                    canvas.alpha = Mathf.Lerp(1.0f, 0.0f, timeDelta / 0.1f);
                    timeDelta += Time.deltaTime;
                    yield return null;
                }
                canvas.alpha = 0.0f;
            }


            // The gauge controller added in Start may not be ready at once, so SetupGauge is
            // called only after isComponent() returns true.
            while (!m_expGaugeCtrl.isComponent())
            {
                yield return null;
            }
            m_expGaugeCtrl.SetupGauge(false);

            float gageVal = 0;
            int wkPoint = 0;
            int wkMaxPoint = 0;
            // Start value of the gauge: without a level-up it is current experience minus the
            // amount just gained, over isExpMax; with a level-up it is the stored bkNowExp over
            // bkExpMax. Example: isExp 700, getExp 200 and isExpMax 1000 give 500 / 1000 = 0.5. A
            // negative start is clamped to 0.
            if (m_miniGameEnd.isLevelUp == 0)
            {
                wkPoint = PlayData.Instance.isExp - m_miniGameEnd.getExp;
                wkMaxPoint = PlayData.Instance.isExpMax;
            }
            else
            {
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
                wkMaxPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
            }
            wkPoint = wkPoint < 0 ? 0 : wkPoint;

            gageVal = (float)wkPoint / (float)wkMaxPoint;
            m_expGaugeCtrl.SetValue(gageVal);
            var wkView = m_expBar.View as AbsoluteLayout;

            // Views whose ID contains "symbol" are left alone; the rest are hidden when the start
            // value is 0 and shown otherwise.
            for (int i = 0; i < wkView.viewCount; i++)
            {
                if (wkView[i].ID.Contains("symbol"))
                {
                    continue;
                }

                wkView[i].enabled = wkPoint > 0 ? true : false;
            }


            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }


            // Short pause after the reward page finishes, before the gauge starts to rise.
            yield return new WaitForSeconds(0.3f);

            yield return StartCoroutine(GaugeUp());
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ItemNormal);
            // After the gauge run the reward segment plays on to st_in_k02, and isNextFlg makes
            // the next press of Next open the list.
            m_root.StartAllAnimGoStop("go_reward", "st_in_k02");
            isNextFlg = true;
        }

        /// <summary>
        /// 読み上げリストに画面切り替えるます
        /// </summary>
        /// <returns></returns>
        IEnumerator ResultList()
        {
            // The guard is set before the first yield, so a second call started during the
            // animations returns at once.
            if (isListStarted)
            {
                yield break;
            }
            isListStarted = true;
            // The banner fade here is needed only for a zero judgement; with a nonzero judgement
            // this coroutine runs only after ResultPerform has set isNextFlg, and ResultPerform
            // has already faded the banner.
            if (m_miniGameEnd.judgement != 0)
            {
                m_root.StartAllAnimGoStop("go_out_k02", "st_out_k02");
            }
            else
            {
                m_root.StartAllAnimGoStop("go_out_k03", "st_out_k03");
                {
                    CanvasGroup canvas = m_effect.gameObject.GetComponent<CanvasGroup>();
                    if (canvas == null)
                    {
                        canvas = m_effect.gameObject.AddComponent<CanvasGroup>();
                    }

                    float timeDelta = 0.0f;
                    while (timeDelta < 0.1f)
                    {
                        canvas.alpha = Mathf.Lerp(1.0f, 0.0f, timeDelta / 0.1f);
                        timeDelta += Time.deltaTime;
                        yield return null;
                    }
                    canvas.alpha = 0.0f;
                }
            }

            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            // Rows stack vertically with 10 units of spacing and 20 units of left and bottom
            // padding; rows keep their own sizes, and the ContentSizeFitter grows the content to
            // their summed height, so the scroll range follows the number of rows.
            VerticalLayoutGroup vLayoutGroup = scrollContent.GetComponent<VerticalLayoutGroup>();
            if (vLayoutGroup == null)
            {
                vLayoutGroup = scrollContent.gameObject.AddComponent<VerticalLayoutGroup>();
            }
            vLayoutGroup.padding = new RectOffset(20, 0, 0, 20);
            vLayoutGroup.spacing = 10;
            vLayoutGroup.childControlWidth = false;
            vLayoutGroup.childControlHeight = false;
            vLayoutGroup.childForceExpandWidth = false;
            vLayoutGroup.childForceExpandHeight = true;

            ContentSizeFitter sizeFitter = scrollContent.GetComponent<ContentSizeFitter>();
            if (sizeFitter == null)
            {
                sizeFitter = scrollContent.gameObject.AddComponent<ContentSizeFitter>();
            }
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            sizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;

            RectTransform contentRect = scrollContent.GetComponent<RectTransform>();

            Debug.Log("");
            List<OrgPlayError> orgPlayErrorList = new List<OrgPlayError>();
            //まずはエラーを３件優先して表示
            int Errcount = 0;
            // First pass takes the first three incorrect entries in their original order.
            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect == false)
                {
                    orgPlayErrorList.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    Errcount++;
                    if (Errcount >= 3)
                    {
                        break;
                    }
                }
            }
            //エラー内で、早い順にソートして表示
            orgPlayErrorList.Sort(CompareByTime);

            List<OrgPlayError> orgPlayCorrectList = new List<OrgPlayError>();
            int Corcount = 0;
            // Second pass collects correct entries in original order but stops once it passes the
            // third incorrect entry, so later correct entries are left out. Example: C1 E1 C2 E2
            // E3 C3 keeps E1, E2 and E3 from the first pass and C1 and C2 here.
            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect == true)
                {
                    orgPlayCorrectList.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                }
                else
                {
                    Corcount++;
                    if (Corcount >= 3)
                    {
                        break;
                    }
                }
            }

            orgPlayCorrectList.Sort(CompareByTime);
            //正解も、早い順にソートして表示
            orgPlayErrorList.AddRange(orgPlayCorrectList);

            // The shared result list is replaced by the filtered and ordered one, so anything
            // reading GameResult.orgPlayError afterwards sees at most three incorrect entries
            // followed by the kept correct ones.
            PlayData.Instance.GameResult.orgPlayError = orgPlayErrorList;

            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                // Each entry becomes one row: a base rect under the content, the row prefab, a
                // header with the question text, a header with the answer text, and a side box
                // with a mark and, for correct entries, the time. hight tracks the running y
                // offset downward from -39 and becomes the row height at the end.
                RectTransform listRect = InterfaceUI.CreateUI(contentRect, "base");
                InterfaceRectTransform.SetType(listRect, InterfaceRectTransformType.UpperLeft, new Vector2(0, 0), new Vector2(750, 154));


                float hight = -39f;
                float adjust = 0;
                GameObject orgListObject = GameObject.Instantiate(objectPrefab);
                orgListObject.transform.SetParent(listRect, false);
                OrgResultListController orgResult = orgListObject.GetComponent<OrgResultListController>();


                bool isHighScore = false;
                // Any non-zero score selects the high-score variant in SetRole.
                if (PlayData.Instance.GameResult.orgPlayError[i].score != 0)
                {
                    isHighScore = true;
                }
                orgListObject.GetComponent<OrgResultListController>().SetRole(Project.Common.PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.GameResult.orgPlayError[i].isNo, 0, isHighScore);
                InterfaceRectTransform.SetType(orgListObject.GetComponent<RectTransform>(), InterfaceRectTransformType.UpperCenter, new Vector2(-20, 0), new Vector2(616f + 80, 0));
                Image nJaGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_ans_02");
                nJaGO.raycastTarget = false;
                InterfaceRectTransform.SetType(nJaGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20f, hight), new Vector2(616f + 80, (float)30f));
                hight -= 30;
                adjust = 0;
                Image textNaseBGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_base_01");
                textNaseBGO.raycastTarget = false;
                InterfaceRectTransform.SetType(textNaseBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20, hight - 40), new Vector2(616f + 80, 120));
                textNaseBGO.type = Image.Type.Sliced;
                string vicname = PlayData.Instance.GameResult.orgPlayError[i].isString;
                // A null or empty question text is replaced by "SOUND ONLY".
                if (String.IsNullOrEmpty(vicname))
                {
                    vicname = "SOUND ONLY";
                }
                Text nTextNaseGO = InterfaceUI.CreateText(textNaseBGO.rectTransform, "text", vicname);
                nTextNaseGO.lineSpacing = 0.5f;
                nTextNaseGO.verticalOverflow = VerticalWrapMode.Overflow;
                nTextNaseGO.fontSize = 28;
                nTextNaseGO.color = new Color32(68, 53, 53, 255);
                Outline nTextNaseGOout = nTextNaseGO.gameObject.AddComponent<Outline>();
                nTextNaseGOout.effectColor = nTextNaseGO.color;
                nTextNaseGOout.effectDistance = new Vector2(0.5f, -0.5f);

                // The question background first gets a fixed size while the text inside is
                // measured, and is resized below to fit that text.
                InterfaceRectTransform.SetType(textNaseBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-14, 0), new Vector2(616 - 14 + 80, 67));

                nTextNaseGO.rectTransform.sizeDelta = new Vector2(616 - 14 + 80, nTextNaseGO.preferredHeight);

                InterfaceRectTransform.SetType(nTextNaseGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(14, -(nTextNaseGO.rectTransform.sizeDelta.y / 2 + 4)), new Vector2(616 - 14 + 80, nTextNaseGO.rectTransform.sizeDelta.y));
                // The question block height is the text's preferred height plus 4, plus another
                // 10. Example: a 40-unit text gives adjust 54, centres the background at hight -
                // 27 + 15, and moves hight from -69 to -123.
                adjust += nTextNaseGO.rectTransform.sizeDelta.y + 4;

                adjust += 10f;
                InterfaceRectTransform.SetType(textNaseBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20, (hight - adjust / 2 + 15)), new Vector2(616f + 80, adjust));

                hight -= adjust;

                Image nEnGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_ans_00");
                nEnGO.raycastTarget = false;
                InterfaceRectTransform.SetType(nEnGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20f, hight), new Vector2(616f + 80, (float)30f));
                hight -= 30;
                adjust = 0;
                Image textAsBGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_base_02");
                textAsBGO.raycastTarget = false;
                InterfaceRectTransform.SetType(textAsBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20, hight - 40), new Vector2(616f + 80, 120));
                textAsBGO.type = Image.Type.Sliced;

                string fullstring = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                Text nTextAsGO = InterfaceUI.CreateText(textAsBGO.rectTransform, "text", fullstring.ToString());
                nTextAsGO.lineSpacing = 0.5f;
                nTextAsGO.verticalOverflow = VerticalWrapMode.Overflow;
                nTextAsGO.fontSize = 28;
                nTextAsGO.color = new Color32(68, 53, 53, 255);
                Outline nTextAsGOout = nTextAsGO.gameObject.AddComponent<Outline>();
                nTextAsGOout.effectColor = nTextAsGO.color;
                nTextAsGOout.effectDistance = new Vector2(0.5f, -0.5f);

                // The answer text is narrower than the question text (592 against 682 units) and
                // left-aligned.
                nTextAsGO.rectTransform.sizeDelta = new Vector2(616 - 24, nTextAsGO.preferredHeight);
                InterfaceRectTransform.SetType(nTextAsGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-31, -(nTextAsGO.rectTransform.sizeDelta.y / 2 + 4)), new Vector2(616 - 24, nTextAsGO.rectTransform.sizeDelta.y));
                adjust += nTextAsGO.rectTransform.sizeDelta.y + 4;
                nTextAsGO.alignment = TextAnchor.UpperLeft;
                Image textBGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_base_00");

                textBGO.raycastTarget = false;
                // The side box is placed from hight before the answer block height is subtracted,
                // so it lines up with the top of the answer block.
                InterfaceRectTransform.SetType(textBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(268.5f + 20, hight + 30 - 37 - 4), new Vector2(75, 111));
                textBGO.type = Image.Type.Sliced;
                Image ansNumGO = InterfaceUI.CreateImage(listRect, "title", "Textures/group_result_list/g_r_l_ans_03");
                ansNumGO.raycastTarget = false;
                InterfaceRectTransform.SetType(ansNumGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(268.5f + 20, hight + 30), new Vector2(71, 30));
                ansNumGO.type = Image.Type.Sliced;
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect == true)
                {

                    Image markMO = InterfaceUI.CreateImage(textBGO.rectTransform, "title", "Textures/group_result_list/g_r_l_ans_04");
                    markMO.raycastTarget = false;
                    InterfaceRectTransform.SetType(markMO.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(48, 48));
                    markMO.type = Image.Type.Sliced;


                    // Correct entries show their time with two decimals: anything above 99.99
                    // shows as 99.99, otherwise 0.005 is added before formatting. Example: 3.214
                    // becomes 3.219 and prints "3.22".
                    float orgTime = PlayData.Instance.GameResult.orgPlayError[i].time;
                    if (orgTime > 99.99f)
                    {
                        orgTime = 99.99f;
                    }
                    else
                    {
                        orgTime += 0.005f;
                    }
                    Text aveTimeCGO = InterfaceUI.CreateText(textBGO.rectTransform, "text", orgTime.ToString("f2"));
                    aveTimeCGO.fontSize = 22;
                    aveTimeCGO.alignment = TextAnchor.MiddleCenter;
                    InterfaceRectTransform.SetType(aveTimeCGO.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(0, -40), new Vector2(75, 100));
                }
                else
                {
                    Image markMO = InterfaceUI.CreateImage(textBGO.rectTransform, "title", "Textures/group_result_list/g_r_l_ans_05");
                    markMO.raycastTarget = false;
                    InterfaceRectTransform.SetType(markMO.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(0, -15), new Vector2(48, 48));
                    markMO.type = Image.Type.Sliced;
                }
                // The answer block is at least 81 units tall. Example: a 40-unit answer gives
                // adjust 44, raised to 81; the background sits at hight - 40.5 + 15, and following
                // the question example hight ends at -234, making the row 696 by 234.
                if (adjust < 81)
                {
                    adjust = 81;
                }




                InterfaceRectTransform.SetType(textAsBGO.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-20f, hight - adjust / 2 + 15), new Vector2(616f + 80, adjust));
                hight -= adjust;
                // Row size is set last from the accumulated height; the VerticalLayoutGroup does
                // not control child heights, so it uses this size as given.
                InterfaceRectTransform.SetType(listRect, InterfaceRectTransformType.UpperLeft, new Vector2(0, 0), new Vector2(616f + 80, -hight));
            }


            ///次へボタン・初プレイボタンの選定
            if (m_miniGameEnd.judgement != 0)
            {
                //次クエ検索

                yield return isMiniGameApiData.MiniGamePackList(PlayData.Instance.PlayGameInfo.isLitningPattern.id);


                // Only a nonzero judgement requests the pack list by isLitningPattern.id; the
                // other-next button stays enabled only when the request succeeds and Chknext finds
                // a following entry, and every other path disables it.
                if (isMiniGameApiData.isSuccess)
                {
                    PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse = isMiniGameApiData.isMiniGamePackListResponse;
                    if (Chknext() == false)
                    {
                        m_othNextButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                    }

                }
                else
                {
                    m_othNextButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                }

            }
            else
            {
                m_othNextButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }

            // The list page slides in only after the rows and buttons are ready.
            m_root.StartAllAnimGoStop("go_in_k04", "st_in_k04");

            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            // While help 14 is not yet flagged as shown, its how-to-play popup opens by itself;
            // the EventSystem is off from just before it opens until no popup remains, then
            // switched back on.
            if (Project.Common.PlayData.Instance.GetHelpRedisplay(14) == false)
            {
                UnityEngine.Object.FindObjectOfType<EventSystem>().enabled = false;
                Project.Common.PopupManager.GetHowToPlayPopup(14, false);

                while (Project.Common.PopupManager.IsExistPopUp())
                {
                    yield return null;
                }

                UnityEngine.Object.FindObjectOfType<EventSystem>().enabled = true;
            }

            // Setting isNextFlg here marks the list as shown; a later Next press does not rebuild it.
            isNextFlg = true;
        }

        /// <summary>
        /// 次のアイテム存在チェック
        /// </summary>
        /// <returns></returns>
        bool Chknext()
        {
            // Finds the played pack's position in the response list; the loop has no break, so the
            // last matching index wins.
            int nowissmallItemNo = -1;
            for (int i = 0; i < Project.Common.PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse.miniGameList.Count; i++)
            {
                if (Project.Common.PlayData.Instance.PlayGameInfo.isLitningPack.id == Project.Common.PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse.miniGameList[i].id)
                {
                    nowissmallItemNo = i;
                }
            }

            // Returns false when the pack is missing, when it is the last entry, or when the
            // following entry has isUnLock set to true; otherwise it stores the following entry in
            // isNextData. Example: the pack at index 2 of 5, with entry 3 having isUnLock false,
            // stores entry 3 and returns true.
            if (nowissmallItemNo == -1)
            {
                return false;
            }
            if (nowissmallItemNo == Project.Common.PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse.miniGameList.Count - 1)
            {
                return false;
            }

            if (Project.Common.PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse.miniGameList[nowissmallItemNo + 1].isUnLock == true)
            {
                return false;
            }
            isNextData = Project.Common.PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse.miniGameList[nowissmallItemNo + 1];
            return true;
        }

        /// <summary>
        /// 早い順に
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        static int CompareByTime(Project.Common.OrgPlayError a, Project.Common.OrgPlayError b)
        {
            // Orders larger realTime first, and breaks ties by smaller isNo first. Example:
            // realTimes 2.0, 5.0 and 3.0 sort to 5.0, 3.0, 2.0.
            if (a.realTime == b.realTime)
            {
                if (a.isNo < b.isNo)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }

            }
            else if (a.realTime > b.realTime)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// ゲージのアップ演出処理を行います。
        /// </summary>
        /// <returns></returns>
        private IEnumerator GaugeUp()
        {
            // Moves the experience bar one step per frame through three states: 0 fills the rest
            // of the first level from the stored start, 1 fills whole intermediate levels, and 2
            // fills the final level up to userInfo.nowExp and then shows the level-up popup if
            // there was one. Without a level-up it starts directly in state 2, from current
            // experience minus the amount gained.
            int wkPoint = 0;
            int wkLevel = 0;
            float gageVal = 0;
            bool endFlg = false;
            int status = 0;

            if (m_miniGameEnd.isLevelUp == 0)
            {
                status = 2;
                wkPoint = PlayData.Instance.isExp - m_miniGameEnd.getExp;
            }
            else
            {
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
            }
            wkPoint = wkPoint < 0 ? 0 : wkPoint;
            // Counts levels as the bar wraps; states 0 and 1 end once it reaches
            // levelUpReward.updateLevel. Example: level 5, updateLevel 7, bkExpMax 1000 and start
            // 600: state 0 fills 600 to 1000 in 20 frames and reaches 6, state 1 fills a whole bar
            // in 50 frames and reaches 7, then state 2 runs.
            wkLevel = PlayData.Instance.isLevel;

            while (!endFlg)
            {
                switch (status)
                {
                    case 0:

                        var wkView = m_expBar.View as AbsoluteLayout;

                        for (int i = 0; i < wkView.viewCount; i++)
                        {
                            if (wkView[i].ID.Contains("symbol"))
                            {
                                continue;
                            }

                            wkView[i].enabled = true;
                        }

                        // The bar advances one fiftieth of the old maximum each frame, so a full
                        // bar takes about 50 frames. Example: maximum 1000 adds 20 per frame. If
                        // the maximum is below 50 the step is 1.
                        wkPoint += Math.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        // Clamped so the ratio stops at 1 before the wrap below resets the bar to
                        // 0.
                        if (wkPoint > PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        }
                        gageVal = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(gageVal);
                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0);
                            wkLevel += 1;
                            if (wkLevel >= m_miniGameEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                            else
                            {
                                status = 1;
                            }
                        }
                        break;
                    case 1:
                        // Intermediate levels use bkExpMax as well, the same maximum as the first
                        // level.
                        wkPoint += Math.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        if (wkPoint > PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        }
                        gageVal = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(gageVal);
                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0);
                            wkLevel += 1;
                            if (wkLevel >= m_miniGameEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                        }
                        break;
                    case 2:

                        // Fill pieces are hidden while the bar is at 0; since this is checked each
                        // frame, they appear on the frame after it moves.
                        var wkView2 = m_expBar.View as AbsoluteLayout;

                        for (int i = 0; i < wkView2.viewCount; i++)
                        {
                            if (wkView2[i].ID.Contains("symbol"))
                            {
                                continue;
                            }

                            wkView2[i].enabled = wkPoint > 0 ? true : false;
                        }
                        // The step is one fiftieth of userInfo.maxExp, at least 1, and the bar
                        // stops at nowExp. Example: a nowExp of 0 clamps the first step back to 0
                        // and ends the run on that frame.
                        wkPoint += Math.Max(1, m_miniGameEnd.userInfo.maxExp / 50);
                        if (wkPoint > m_miniGameEnd.userInfo.nowExp)
                        {
                            wkPoint = m_miniGameEnd.userInfo.nowExp;
                        }
                        gageVal = (float)wkPoint / (float)m_miniGameEnd.userInfo.maxExp;
                        m_expGaugeCtrl.SetValue(gageVal);
                        if (wkPoint >= m_miniGameEnd.userInfo.nowExp)
                        {
                            // With a level-up the popup appears 0.3 seconds after the bar stops,
                            // and this coroutine, and ResultPerform with it, waits until no popup
                            // remains.
                            if (m_miniGameEnd.isLevelUp == 1)
                            {
                                yield return new WaitForSeconds(0.3f);
                                LevelUpPopup();
                                while (PopupManager.IsExistPopUp())
                                {
                                    yield return null;
                                }
                            }
                            endFlg = true;
                        }
                        break;
                }
                // One state step per frame; this yield also runs once more after endFlg is set.
                yield return null;
            }
        }

        public void LevelUpPopup()
        {
            // Shows the base and updated levels with the reward list in the middle popup; its
            // close callback calls ReleasePopup, which ends GaugeUp's wait on IsExistPopUp.
            var gameObject = PopupManager.GetPopupMiddle();
            gameObject.GetComponent<PopupM_Controller>().ShowLevelUpPopup(m_miniGameEnd.levelUpReward.baseLevel, m_miniGameEnd.levelUpReward.updateLevel, m_miniGameEnd.levelUpReward.rewardList, () =>
            {
                PopupManager.ReleasePopup();
            });
        }

        /// <summary>
        /// 次の単元ボタンを押下した場合の処理を行います。
        /// </summary>
        public void OthNextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Does nothing until Chknext has stored a following entry.
            if(isNextData != null)
            {
                PopupManager.GetPopupQuestDetail(isNextData);
            }
        }

        /// <summary>
        /// 再プレイボタンを押下した場合の処理を行います。
        /// </summary>
        public void RetryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Opens the quest detail for the item just played.
            PopupManager.GetPopupQuestDetail(PlayData.Instance.PlayGameInfo.smallItem);
        }

        /// <summary>
        /// 単語リストボタンを押下した場合の処理を行います。
        /// </summary>
        public void ListTopButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Stores the played category as the page to show, then loads Home with the loading
            // transition.
            PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// ヘルプボタンを押下した場合の処理を行います。
        /// </summary>
        private void HelpButton_OnClick()
        {
            // Ignored while any popup is open, including the first-time help that ResultList
            // opens.
            if (!PopupManager.IsExistPopUp())
            {
                HelpProccess();
            }
        }

        /// <summary>
        /// ヘルプを表示します。
        /// </summary>
        private void HelpProccess()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Shows help 14 with true, whereas the first-time display in ResultList passes false.
            PopupManager.GetHowToPlayPopup(14, true);
        }

        /// <summary>
        /// スキップボタンを作成する
        /// </summary>
        private void CreateSkipButton()
        {
            // Builds a transparent Image with a Button, stretched over its parent, so any tap on
            // the screen hits it; a colour with alpha 0 hides it while it still receives raycasts.
            if (m_skipButton == null)
            {
                m_skipButton = new GameObject();
                // Parented to uGuiCanvas while being built; it is moved under this object once the
                // button is wired.
                m_skipButton.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_skipButton.name = "skipFilter";
                m_skipButton.AddComponent<Image>().color = new Color(0, 0, 0, 0);
                RectTransform rectTransform = m_skipButton.GetComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;

                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                m_skipButton.AddComponent<Button>().onClick.AddListener(() =>
                {
                    if (!isSkip)
                    {
                        isSkip = true;
                        StartCoroutine(SkipRoot());
                    }
                });
                // Reparenting with worldPositionStays false keeps the zero offsets relative to
                // this object, and last sibling puts it above the other children so taps reach it
                // first.
                m_skipButton.transform.SetParent(this.transform, false);
                m_skipButton.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// rootViewの演出のスキップ処理を行います。
        /// </summary>
        /// <returns></returns>
        IEnumerator SkipRoot()
        {
            // Stops EntryPage wherever it is, jumps the root to the end of the bonus and total
            // segments, and sets the outcome effect straight to st_stop with its sound and no
            // one-second delay.
            StopCoroutine(m_mainCoroutine);
            m_root.StartAllAnimGoStop("go_bonus1_end");
            m_root.StartAllAnimGoStop("go_total_anim_end");
            var wkView = m_effect.View as AbsoluteLayout;
            AbsoluteLayout wkVies = null;
            if (m_miniGameEnd.judgement != 0)
            {
                wkView.StartAllAnimGoStop("01");
                wkVies = m_completeEffect.View as AbsoluteLayout;
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ResultComplete);
            }
            else
            {
                wkView.StartAllAnimGoStop("02");
                wkVies = m_failedEffect.View as AbsoluteLayout;
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ResultFailed);
            }
            wkVies.StartAllAnimGoStop("st_stop");
            wkVies.StartAllAnimLoop("logo", "loen");
            // From here it matches the end of EntryPage: ranking, the awaited high-score segment,
            // then the last segment without waiting.
            SetBestScore();
            m_root.StartAllAnimGoStop("go_highscore", "go_highscore_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_next", "go_next_end");

            // Removing the filter ends skipping for good; isSkip stays true.
            Destroy(m_skipButton.gameObject);
            m_skipButton = null;
        }

    }


}
