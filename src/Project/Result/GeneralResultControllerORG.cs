/*
 * Drives the result screen shown after an organisation lesson: it reads the finished play from the
 * PlayData singleton and fills a prebuilt UI layout with it. Start wires the buttons, caches the
 * layout root and the StudyEnd data, and then runs EntryPage. EntryPage picks a score table from
 * the content case, fills counts, ratings, times and scores, sets the comment and plays the
 * judgement effect. ResultPerform runs from the next button, or at once for Solvitra play. It
 * reorders the orgPlayError list for some cases and builds one panel per entry under
 * scrollContent, with optional model-voice buttons that CoModelPlayVoice handles. All button
 * handlers share the isTap flag, so only one action runs at a time, and the retry, next and footer
 * buttons hand off to a popup or a scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;
using Project.WriteWordsGame;

namespace Project.Result
{
    /// <summary>
    /// Result screen for organisation lessons. The screen runs in two stages. EntryPage shows the
    /// score tables. ResultPerform then builds the scrolling list of every question. For Solvitra
    /// play, both stages are started from Start.
    /// </summary>
    public class GeneralResultControllerORG : Common.PrefabObjectBase
    {

        /// <summary>
        /// The fields under this header are used only when PlayData.Instance.IsSolvitraFlag is set.
        /// Start switches m_envResultobj on for that play and leaves it alone otherwise.
        /// </summary>
        [Header("Solvitra")]
        [SerializeField]
        GameObject m_envResultobj;

        /// <summary>
        /// Row template cloned once per orgPlayError entry in ResultPerform for Solvitra
        /// sentence-scramble play. It must contain the child paths under Node/center that
        /// ResultPerform looks up, because the result of each Find is used straight away to set a
        /// Text or Image.
        /// </summary>
        [SerializeField]
        GameObject m_envResultPrefab;

        /// <summary>
        /// Parent for the cloned Solvitra rows. Start adds the layout group and size fitter to it,
        /// and ResultPerform reads a ScrollRect from its grandparent, so it must sit exactly two
        /// levels below a ScrollRect.
        /// </summary>
        [SerializeField]
        GameObject m_envParentContent;

        /// <summary>
        /// Index 0 is the correct-answer mark and index 1 is the wrong-answer mark, chosen per
        /// Solvitra row in ResultPerform.
        /// </summary>
        [SerializeField]
        private Sprite[] m_envJudgSprite = new Sprite[2];

        /// <summary>
        /// m_icon below shows the content icon. EntryPage casts its View to AbsoluteLayout and
        /// picks a state per content case, for example "03" for SIMULATION, and the pattern-7
        /// branch hides it for WRITEWORDS.
        /// </summary>
        [Space(25)]

        [SerializeField]
        public UguiInfoComponent m_icon;

        [SerializeField]
        public UguiInfoComponent m_subTitle;

        /// <summary>
        /// Mode badge. EntryPage sets it from the lpt value as lpt minus one, from the SayIt mode
        /// through SetQCRPatern, or to "non" for cases without a mode.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_lptMode;

        /// <summary>
        /// Heading text that EntryPage sets to a fixed label per content case, for example "ROLE
        /// PLAYING" or "瞬間タッチ". FontUpdate styles it with the scene-name location of the matching
        /// font scene.
        /// </summary>
        [SerializeField]
        public Text m_middleNameText;

        /// <summary>
        /// Each named case in EntryPage fills it from StudyEnd.middleItemName. Some cases also look
        /// for a UguiInfoComponent on the same object and switch it to state "01" only when one is
        /// present.
        /// </summary>
        [SerializeField]
        public Text m_smallNameText;

        /// <summary>
        /// Selects which score table is visible. EntryPage first starts a state from "00" to "06"
        /// according to the pattern, and near its end plays st_wait or st_wait_k01 into
        /// go_judgement.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_evalType;

        /// <summary>
        /// Table shown for patterns 0 and 7. For pattern 7, EntryPage finds fixed child names under
        /// it and disables their views, so those children must exist under this object.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_00Eval;

        [SerializeField]
        public UguiInfoComponent m_01Eval;

        [SerializeField]
        public UguiInfoComponent m_02Eval;

        [SerializeField]
        public UguiInfoComponent m_03Eval;

        [SerializeField]
        public UguiInfoComponent m_04Eval;

        [SerializeField]
        public UguiInfoComponent m_05Eval;

        [SerializeField]
        public UguiInfoComponent m_06Eval;

        //速度数値
        [SerializeField]
        public LayoutUGUINumber answerRateNum;
        /// <summary>
        /// answerRateNum and answerRateRainbowNum show StudyEnd.accuracy for table 5 only.
        /// Judgement 0 uses the plain number clamped to 0 to 99; any other judgement switches
        /// answerRateRainbowController to "01" and uses the rainbow number clamped to 0 to 100.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber answerRateRainbowNum;
        [SerializeField]
        public UguiInfoComponent answerRateRainbowController;
        //時間数値
        [SerializeField]
        private UguiInfoComponent totalTimeInt0_ORGSS;
        /// <summary>
        /// The *_ORGSS cells hold one digit each of the SENTENCESCRAMBLE total score: Int0 is the
        /// ten-thousands digit, Int1 thousands, Int2 hundreds, Few1 tens and Few2 ones. Point is
        /// touched only on the fail view, where it is hidden.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent totalTimeInt1_ORGSS;
        [SerializeField]
        private UguiInfoComponent totalTimeInt2_ORGSS;
        [SerializeField]
        private UguiInfoComponent totalTimePoint_ORGSS;
        [SerializeField]
        private UguiInfoComponent totalTimeFew1_ORGSS;
        [SerializeField]
        private UguiInfoComponent totalTimeFew2_ORGSS;
        /// <summary>
        /// Frame around the clear-time cells of table 5. State "01" is used when no best time is
        /// stored and "00" when one is, before SetClearTime and SetBestClearTime fill the digits.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent totalTimeTbl;
        /// <summary>
        /// Clear-time digits that SetClearTime writes from the highest cell, Int0, to the lowest,
        /// Few2. The point sits between Int2 and Few1, so an input of 12345 reads 12.35 once the
        /// zero in Int0 is hidden.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent totalTimeInt0;
        [SerializeField]
        private UguiInfoComponent totalTimeInt1;
        [SerializeField]
        private UguiInfoComponent totalTimeInt2;
        [SerializeField]
        private UguiInfoComponent totalTimePoint;
        [SerializeField]
        private UguiInfoComponent totalTimeFew1;
        [SerializeField]
        private UguiInfoComponent totalTimeFew2;
        /// <summary>
        /// Same digit layout for the stored best time, filled by SetBestClearTime. The fields
        /// spelled bast belong to this set as well.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent bestTotalTimeInt0;
        [SerializeField]
        private UguiInfoComponent bestTotalTimeInt1;
        [SerializeField]
        private UguiInfoComponent bestTotalTimeInt2;
        [SerializeField]
        private UguiInfoComponent bastTotalTimeFew1;
        [SerializeField]
        private UguiInfoComponent bastTotalTimeFew2;
        //平均時間数値
        [SerializeField]
        private UguiInfoComponent averageTimeTbl;
        //平均時間数値
        [SerializeField]
        private UguiInfoComponent averageTimeInt1;
        /// <summary>
        /// Average-time digits written by SetAveTime: Int1, Int2, the point, Few1 and Few2. That
        /// gives four digits with two after the point, and this set has no Int0 cell.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent averageTimeInt2;
        [SerializeField]
        private UguiInfoComponent averageTimePoint;
        [SerializeField]
        private UguiInfoComponent averageTimeFew1;
        [SerializeField]
        private UguiInfoComponent averageTimeFew2;
        /// <summary>
        /// Best average-time digits, filled by SetBestAveTime in the same four-cell layout.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent bestAverageTimeInt1;
        [SerializeField]
        private UguiInfoComponent bestAverageTimeInt2;
        [SerializeField]
        private UguiInfoComponent bastAverageTimeFew1;
        [SerializeField]
        private UguiInfoComponent bestAverageTimeFew2;

        //ミニゲーム画面スコア
        [SerializeField]
        public Text scoreNum;          //獲得スコア
        /// <summary>
        /// scoreNum and the four texts that follow are written only when tblCnt is 5, as plain
        /// strings rather than LayoutUGUINumber digits. Scores get thousands separators and
        /// best-fit sizing up to 23, and counts are capped at 99.
        /// </summary>
        [SerializeField]
        public Text comboCountNum;     //コンボ数
        [SerializeField]
        public Text comboScoreNum;     //コンボスコア
        [SerializeField]
        public Text bonusCountNum;     //ボーナス数
        [SerializeField]
        public Text bonusScoreNum;     //ボーナススコア

        /// <summary>
        /// Total score of table 5, capped at SCORE_LIMIT before SetNumber.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber totalScoreNum; //獲得合計スコア

        /// <summary>
        /// Indexed by tblCnt, and only indexes 3 and 4 are ever written, so when those tables can
        /// appear these arrays need at least five entries.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber[] minigame_score;
        /// <summary>
        /// Only index 4 is written, from MiniGameEnd.timeBonusScore capped at SCORE_LIMIT.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber[] minigame_timeBonusScore;
        /// <summary>
        /// Each entry must hold the children numx_l_ws_1 and numx_l_ws_2, each with a num_l_ws
        /// child, plus tbl_reward_item_mark. EntryPage finds them by path to draw the level factor
        /// and moves the mark to fit one or two integer digits.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] minigame_levelMultiplier;
        [SerializeField]
        public LayoutUGUINumber[] minigame_totalScore; //終了時獲得スコア

        /// <summary>
        /// These per-table arrays are indexed by tblCnt, which runs from 0 to 6. The question,
        /// correct and rainbow arrays are written for tables 0, 3, 4, 5 and 6, and again by the
        /// SENTENCESCRAMBLE block, so each needs an entry at every index that can occur.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber[] m_questionNums;  //問題数
        [SerializeField]
        public LayoutUGUINumber[] m_correctNums;  //正解数
        /// <summary>
        /// State "01" switches a table to the all-correct display, and the count then goes to
        /// m_correctRainbowNums instead of m_correctNums. Table 3 also sets "00" explicitly for the
        /// normal display.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] m_correctRainbowView;
        [SerializeField]
        public LayoutUGUINumber[] m_correctRainbowNums; //各問題ごと正解数
        /// <summary>
        /// Together with m_impressionEval and m_fluencyEval, written only for tables 0, 1 and 2,
        /// from the three StudyEnd ratings converted to state names.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] m_pronunciatis;
        [SerializeField]
        public UguiInfoComponent[] m_impressionEval;

        [SerializeField]
        public UguiInfoComponent[] m_fluencyEval;

        /// <summary>
        /// Written when tblCnt is 0, 1 or 7, from StudyEnd.talkEval converted to a state name.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] m_contentEvaluations;

        /// <summary>
        /// m_Effects and m_Effects2 are indexed by tblCnt. At its end, EntryPage plays exactly one
        /// of them according to judgement and pattern, waits for the one-shot part, and then loops
        /// it.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] m_Effects;
        //例文クリア演出再生後表示
        [SerializeField]
        public UguiInfoComponent[] m_completeEffects;
        //例文再チャレンジ演出再生後表示
        [SerializeField]
        public UguiInfoComponent[] m_tryAgeinEffects;
        //演出（レインボー）
        [SerializeField]
        public UguiInfoComponent[] m_Effects2;

        /// <summary>
        /// Starts ResultPerform. EntryPage disables its view when it decides that no list follows.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_nextButton;
        /// <summary>
        /// Reopens the current lesson's detail popup through RetryButton. CoModelPlayVoice makes it
        /// invalid while a voice plays.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_retryButton;
        /// <summary>
        /// Opens the next lesson's popup. It is made invalid when there is no lesson list or the
        /// current index is the last one.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_nextQuestButton;
        /// <summary>
        /// Put into state "06" when the closing buttons are shown: by EntryPage when no list
        /// follows, and by ResultPerform after the list is built.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_returnButtons;

        /// <summary>
        /// Footer button that leaves to the Home scene, or to the Debug scene when a result-effect
        /// debug mode is set.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_trainingTopButton;
        /// <summary>
        /// EntryPage plays go_in_k02 into st_stop_k02 on it when no list follows.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_buttonController;
        /// <summary>
        /// EntryPage resizes it to 420 by 142 and fills it through TextControl with the comment
        /// EvalComment picks for the content case.
        /// </summary>
        [SerializeField]
        public Text m_commentJp;    //日本語コメント

        //アイテム
        [SerializeField]
        public Transform scrollContent;
        /// <summary>
        /// Header row cloned once per list entry. It must carry an OrgResultListController, whose
        /// SetRole receives the content case, a row number, a score and a check flag.
        /// </summary>
        [SerializeField]
        public GameObject objectPrefab;
        [SerializeField]
        public GameObject objectNumPrefab;

        /// <summary>
        /// Taken from PlayData in Start before either coroutine runs. EntryPage and the time
        /// setters read judgement, ratings and times from it, and the INTERVIEW path in EntryPage
        /// writes the question and correct counts into it.
        /// </summary>
        StudyEnd m_studyEnd;

        /// <summary>
        /// Root layout of this prefab's LayoutUGUIRuntime, set in Start. EntryPage and
        /// ResultPerform both drive its animation states, so Start must run before either of them.
        /// </summary>
        AbsoluteLayout m_root;

        /// <summary>
        /// Upper bound for every score shown, which keeps values within eight digits.
        /// </summary>
        private const int SCORE_LIMIT = 99999999;
        /// <summary>
        /// Cap for question, correct, combo and bonus counts. It also caps accuracy on the plain
        /// display and the integer part of the level factor.
        /// </summary>
        private const int QUESTION_NUM_LIMIT = 99;
        /// <summary>
        /// Per-row cap for clear times in the judge column. Smaller values get 0.005 added before
        /// they are formatted with two decimals.
        /// </summary>
        private const float CLEAR_TIME_LIMIT = 99.99f;
        /// <summary>
        /// Resources folder prefix that CreatePanelImage puts before every image name.
        /// </summary>
        private const string IMAGE_PATH = "Textures/group_result_list/";
        /// <summary>
        /// Added to the numeric content case to form the font scene id that SetFontStatus uses in
        /// the list. For a case value of 5 the id is 3005.
        /// </summary>
        private const int RESULT_REV_ID = 3000;

        /// <summary>
        /// Set by EntryPage. When true, a per-question list is expected, and EntryPage leaves the
        /// closing button setup to ResultPerform.
        /// </summary>
        private bool isListButton;
        /// <summary>
        /// Shared lock for all button handlers. It is set when an action starts and cleared at the
        /// end of ResultPerform or RetryButton, so taps in between only play the click sound.
        /// </summary>
        private bool isTap;

        /// <summary>
        /// Runs once when the screen opens. It prepares the Solvitra layout if needed, registers
        /// four button handlers, caches the layout root and StudyEnd, sets fonts, and adds the
        /// AudioSource, in that order. It then starts EntryPage, which runs on its own until its
        /// first yield, so the table state is already chosen when ResultPerform starts for Solvitra
        /// play.
        /// </summary>
        void Start()
        {
            // The Solvitra layout components are added at runtime here. If the prefab already
            // carried a VerticalLayoutGroup, AddComponent would return null and the following
            // setters would throw.
            if (PlayData.Instance.IsSolvitraFlag)
            {
                // エンビジョンならresultObjをactive
                m_envResultobj.SetActive(true);
                // prefab配置される親オブジェクトのcomponentを定義
                var verticalLayoutGroup = m_envParentContent.gameObject.AddComponent(typeof(VerticalLayoutGroup)) as VerticalLayoutGroup;
                // The rows get their heights from their preferred heights, but the group leaves
                // their widths and scale alone and does not stretch them to fill spare space.
                verticalLayoutGroup.childControlWidth = false;
                verticalLayoutGroup.childControlHeight = true;
                verticalLayoutGroup.childScaleWidth = false;
                verticalLayoutGroup.childScaleHeight = false;
                verticalLayoutGroup.childForceExpandWidth = false;
                verticalLayoutGroup.childForceExpandHeight = false;
                // Padding and spacing stack the Solvitra rows with 32 pixels above and below and
                // 16 pixels between rows. The ContentSizeFitter lets the content grow with them so
                // the ScrollRect can scroll.
                verticalLayoutGroup.padding.top = 32;
                verticalLayoutGroup.padding.bottom = 32;
                verticalLayoutGroup.spacing = 16;

                var contentSizeFitter = m_envParentContent.gameObject.AddComponent(typeof(ContentSizeFitter)) as ContentSizeFitter;
                contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            // Turns multi-touch off for the whole application, which together with isTap keeps
            // button input to one touch at a time.
            Input.multiTouchEnabled = false;

            // Must run before EntryPage or ResultPerform, because both animate m_root.
            m_root = GetComponent<LayoutUGUIRuntime>().Layout.Root;

            //ボタン登録
            m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextButton_OnClick);
            // Each handler plays the click sound first and only then checks isTap, so a blocked
            // tap still sounds.
            m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(RetryButton_OnClick);
            m_nextQuestButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextQuestionButton_OnClick);
            m_trainingTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);

            //お手本再生関連の制御のためのデータ
            m_studyEnd = PlayData.Instance.StudyEnd;

            // Solvitra layouts skip the per-content font setup.
            if (!PlayData.Instance.IsSolvitraFlag)
            {
                FontUpdate();
            }

            // CoModelPlayVoice looks this AudioSource up with GetComponent and does nothing when
            // none is found, so model-voice playback depends on this line.
            gameObject.AddComponent<AudioSource>();

            // ここからエンビ用の処理
            StartCoroutine(EntryPage());
            // Solvitra goes straight to the list stage in parallel with EntryPage instead of
            // waiting for the next button.
            if (PlayData.Instance.IsSolvitraFlag)
            {
                StartCoroutine(ResultPerform());
            }
        }

        /// <summary>
        /// Chooses a Font_Ctr scene id from the content case and applies it to the heading, topic
        /// and comment texts. Cases without a font scene, such as SIMULATION, GIVEEXAMPLE or
        /// WRITEWORDS, return early and leave the texts untouched.
        /// </summary>
        private void FontUpdate()
        {
            // sceneId stays 0 only on the default path, and that path returns before any
            // SetFontParam call.
            var sceneId = 0;
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    sceneId = Font_Ctr.FNSC_INTRODUCTION_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                    sceneId = Font_Ctr.FNSC_READING_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
                    sceneId = Font_Ctr.FNSC_PICTURE_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
                    sceneId = Font_Ctr.FNSC_NUMBER_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
                    sceneId = Font_Ctr.FNSC_PRONUNCIATION_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
                    sceneId = Font_Ctr.FNSC_TRANSLATION_WORDS_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
                    sceneId = Font_Ctr.FNSC_TRANSLATION_SENTENS_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    sceneId = Font_Ctr.FNSC_TOEIC_QUIZ_1_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                    sceneId = Font_Ctr.FNSC_TOEIC_QUIZ_2_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    sceneId = Font_Ctr.FNSC_ROLE_PLAYING_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    sceneId = Font_Ctr.FNSC_INTERVIEW_RESULT;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                    sceneId = Font_Ctr.FNSC_LIGHTNING_GAME_RESULT;
                    // The two LIGHTNING cases also style the five score texts of table 5 with the
                    // same scene id, before the three common calls below.
                    Font_Ctr.Instance.SetFontParam(
                        scoreNum,
                        sceneId,
                        Font_Ctr.LOC_RESULT_EVAL_SCORE1,
                        Font_Ctr.FontType.AUTO);
                    Font_Ctr.Instance.SetFontParam(
                        comboCountNum,
                        sceneId,
                        Font_Ctr.LOC_RESULT_EVAL_COMBOMAX,
                        Font_Ctr.FontType.AUTO);
                    Font_Ctr.Instance.SetFontParam(
                        comboScoreNum,
                        sceneId,
                        Font_Ctr.LOC_RESULT_EVAL_SCORE2,
                        Font_Ctr.FontType.AUTO);
                    Font_Ctr.Instance.SetFontParam(
                        bonusCountNum,
                        sceneId,
                        Font_Ctr.LOC_RESULT_EVAL_QNUM,
                        Font_Ctr.FontType.AUTO);
                    Font_Ctr.Instance.SetFontParam(
                        bonusScoreNum,
                        sceneId,
                        Font_Ctr.LOC_RESULT_EVAL_SCORE3,
                        Font_Ctr.FontType.AUTO);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    sceneId = Font_Ctr.FNSC_SENTENCE_SCRAMBLE_RESULT;
                    break;
                default:
                    return;
            }

            // The three common calls below run for every case that matched a font scene.
            Font_Ctr.Instance.SetFontParam(
                m_middleNameText,
                sceneId,
                Font_Ctr.LOC_RESULT_EVAL_SCENE_NAME,
                Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(
                m_smallNameText,
                sceneId,
                Font_Ctr.LOC_RESULT_EVAL_TOPIC_NAME,
                Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(
                m_commentJp,
                sceneId,
                Font_Ctr.LOC_RESULT_EVAL_CHARA_WORDS_JPN,
                Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// First stage of the screen. It decides whether a list follows, maps the content case to a
        /// pattern and a table index, fills that table, sets the comment and buttons, and finally
        /// plays the judgement effect. Frames pass between the steps, and the last step waits
        /// inside the effect loop until the one-shot animation is over.
        /// </summary>
        public IEnumerator EntryPage()
        {
            // The default is no list. Only the cases below or a non-empty orgPlayError turn it on.
            isListButton = false;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS:
                    // These three cases always get a list, even when orgPlayError is empty.
                    isListButton = true;
                    break;
                default:
                    Debug.Log("その他リザルト画面: カウント数: " + PlayData.Instance.GameResult.orgPlayError.Count);
                    // Other cases get a list only when the play recorded entries. A count of 2
                    // enables it, while 0 keeps the closing buttons on this page.
                    if (PlayData.Instance.GameResult.orgPlayError.Count != 0)
                    {
                        isListButton = true;
                    }
                    break;

            }


            // pattrn selects the table state in the next switch and, through tblCnt, which array
            // slots are filled. Cases not listed below keep 0.
            int pattrn = 0;
            //画像切り替え指定

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION:
                    //School Facility
                    m_middleNameText.text = "SIMULATION";
                    // SIMULATION shares the LPT rule with READING and ROLEPLAYING.
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;//レベルを擬似的に入れる

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("03");
                    // The badge state is lpt minus one with two digits: lpt 1 gives "00" and lpt 3
                    // gives "02".
                    m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));

                    // lpt 3 selects the pattern-1 table, and any other lpt the pattern-2 table.
                    if (m_studyEnd.lpt == 3)
                    {
                        pattrn = 1;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    //School Facility
                    m_middleNameText.text = "INTRODUCTION";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    // The optional UguiInfoComponent on the topic text switches to "01" only when
                    // it exists. The same check is repeated in several cases below.
                    UguiInfoComponent uguiInfoINTRODUCTION = m_smallNameText.GetComponent<UguiInfoComponent>();
                    if (uguiInfoINTRODUCTION != null)
                    {
                        uguiInfoINTRODUCTION.View.StartAnimGoStop("01");
                    }

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("01");
                    // INTRODUCTION always takes pattern 2 and hides the mode badge with state
                    // "non".
                    m_lptMode.View.StartAnimGoStop("non");

                    pattrn = 2;

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                    //READING
                    m_middleNameText.text = "READING";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("01");
                    m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));

                    if (m_studyEnd.lpt == 3)
                    {
                        pattrn = 1;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
                    //PICTURE
                    m_middleNameText.text = "PICTURE";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;
                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("00");
                    Debug.Log("PlayData.Instance.SelectedSayItMode " + PlayData.Instance.SelectedSayItMode);
                    // SetQCRPatern sets the badge from the SayIt mode. Quiz mode then selects the
                    // pattern-0 table, and every other mode selects pattern 2. PICTURE, NUMBER,
                    // PRONUNCIATION, both TRANSLATION cases and TOEICQUIZ2 follow this rule.
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
                    //NUMBER
                    m_middleNameText.text = "NUMBER";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("00");
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
                    //PronunciationChecker
                    m_middleNameText.text = "PRONUNCIATION";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;
                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("00");
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;

                case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
                    //GIVE EXAMPLE
                    m_middleNameText.text = "GIVE EXAMPLE";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    UguiInfoComponent uguiInfoGIVEEXAMPLE = m_smallNameText.GetComponent<UguiInfoComponent>();
                    if (uguiInfoGIVEEXAMPLE != null)
                    {
                        uguiInfoGIVEEXAMPLE.View.StartAnimGoStop("01");
                    }

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("00");
                    m_lptMode.View.StartAnimGoStop("non");

                    // GIVEEXAMPLE always takes pattern 2, whatever the mode.
                    pattrn = 2;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
                    //TRANSLATION
                    m_middleNameText.text = "TRANSLATION";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("00");
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
                    //TRANSLATION_Sentences
                    m_middleNameText.text = "TRANSLATION";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("01");
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    //TOEICQUIZ1
                    m_middleNameText.text = "TOEIC QUIZ 1";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    SetQCRPatern();

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("04");

                    // TOEICQUIZ1 takes pattern 0 regardless of the SayIt mode, unlike TOEICQUIZ2
                    // below.
                    pattrn = 0;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                    //TOEICQUIZ2
                    m_middleNameText.text = "TOEIC QUIZ 2";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("04");
                    SetQCRPatern();

                    if (PlayData.Instance.SelectedSayItMode == PlayData.SayItMode.Quiz)
                    {
                        pattrn = 0;
                    }
                    else
                    {
                        pattrn = 2;
                    }

                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    //ROLE PLAYING
                    m_middleNameText.text = "ROLE PLAYING";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("02");
                    m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));

                    if (m_studyEnd.lpt == 3)
                    {
                        pattrn = 1;
                    }
                    else
                    {
                        pattrn = 2;
                    }
                    Debug.Log("LPT: T..1, LP..2: " + pattrn);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    //INTERVIEW
                    m_middleNameText.text = "INTERVIEW";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    UguiInfoComponent uguiInfoINTERVIEW = m_smallNameText.GetComponent<UguiInfoComponent>();
                    if (uguiInfoINTERVIEW != null)
                    {
                        uguiInfoINTERVIEW.View.StartAnimGoStop("01");
                    }

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("04");
                    m_lptMode.View.StartAnimGoStop("non");

                    // INTERVIEW always takes pattern 0. Its question and correct counts are
                    // replaced later from SwitchCount and MaxPointCount.
                    pattrn = 0;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    //SENTENCE SCRAMBLE
                    if (!PlayData.Instance.isOrganization)
                    {
                        // Both branches set the same texts and states, and only the pattern
                        // differs: 3 when isOrganization is false and 6 when it is true.
                        m_middleNameText.text = "SENTENCE SCRAMBLE";
                        m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                        UguiInfoComponent uguiInfoTRANSLATCall = m_smallNameText.GetComponent<UguiInfoComponent>();
                        if (uguiInfoTRANSLATCall != null)
                        {
                            uguiInfoTRANSLATCall.View.StartAnimGoStop("01");
                        }

                        ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("05");
                        m_lptMode.View.StartAnimGoStop("non");

                        pattrn = 3;
                    }
                    else
                    {

                        m_middleNameText.text = "SENTENCE SCRAMBLE";
                        m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                        UguiInfoComponent uguiInfoTRANSLATCall = m_smallNameText.GetComponent<UguiInfoComponent>();
                        if (uguiInfoTRANSLATCall != null)
                        {
                            uguiInfoTRANSLATCall.View.StartAnimGoStop("01");
                        }

                        ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("05");
                        m_lptMode.View.StartAnimGoStop("non");

                        pattrn = 6;
                    }
                    break;

                case WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
                    //PHONICS FESTIVAL
                    m_middleNameText.text = "PHONICS FESTIVAL";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    UguiInfoComponent uguiInfoPHONICSFESTIVAL = m_smallNameText.GetComponent<UguiInfoComponent>();
                    if (uguiInfoPHONICSFESTIVAL != null)
                    {
                        uguiInfoPHONICSFESTIVAL.View.StartAnimGoStop("01");
                    }

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("05");
                    m_lptMode.View.StartAnimGoStop("non");

                    // PHONICSFESTIVAL takes pattern 4, the only table that also shows a time
                    // bonus.
                    pattrn = 4;
                    break;
                // The two LIGHTNING cases share everything except the heading text.
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                    //LIGHTNING
                    if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING)
                        m_middleNameText.text = "瞬間タッチ";
                    else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE)
                        m_middleNameText.text = "瞬間タッチ PICTURE";

                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    UguiInfoComponent uguiInfoLIGHTNING = m_smallNameText.GetComponent<UguiInfoComponent>();
                    if (uguiInfoLIGHTNING != null)
                    {
                        uguiInfoLIGHTNING.View.StartAnimGoStop("01");
                    }

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("05");
                    m_lptMode.View.StartAnimGoStop("non");

                    // Pattern 5 is the table with accuracy, clear and average times, combo and
                    // bonus figures.
                    pattrn = 5;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS:
                    //WriteWordS
                    m_middleNameText.text = "Let's Write";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    // WRITEWORDS sets no icon state here, and the pattern-7 branch later hides the
                    // icon for it.
                    m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));

                    pattrn = 7;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK:
                    //AITALK
                    m_middleNameText.text = "SIMULATION";
                    m_smallNameText.text = PlayData.Instance.StudyEnd.middleItemName;

                    ((AbsoluteLayout)m_icon.View).StartAllAnimGoStop("03");
                    m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));

                    // AITALK shares pattern 7 with WRITEWORDS but keeps its icon.
                    pattrn = 7;
                    break;
                // Non and any unlisted case set no texts and keep pattern 0.
                case WebApiManager.OrganizationLessonListResponse.ContentCase.Non:
                    break;
                default:
                    break;
            }

            // tblCnt indexes the per-table arrays. It equals pattrn except that pattern 7 maps to
            // 0, so WRITEWORDS and AITALK reuse the slots of table 0.
            int tblCnt = 1;//表示ビューのタイミング
            switch (pattrn)
            {
                //通常評価
                case 0:
                    tblCnt = 0;

                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("00");

                    break;
                //LPT
                case 1:
                    tblCnt = 1;

                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("01");
                    Debug.Log("tblCnt: " + tblCnt);

                    break;
                //ミニゲーム
                case 2:
                    tblCnt = 2;

                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("02");

                    break;

                //Phonics_Festival
                case 3:
                    tblCnt = 3;
                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("03");

                    break;
                //Phonics_RushHours
                case 4:
                    tblCnt = 4;
                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("04");

                    break;
                //Phonics_瞬間
                case 5:
                    tblCnt = 5;
                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("05");

                    break;
                //WriteWord
                case 6:
                    tblCnt = 6;
                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("06");
                    break;
                //AITALK
                case 7:
                    // Pattern 7 reuses table 0's state "00" and then hides parts of m_00Eval by
                    // child name.
                    tblCnt = 0;

                    ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("00");

                    string[] nonNameList = new string[] {
                    "g_r_line_s_1 (ImageView)",
                    "g_r_line_s_2 (ImageView)",
                    "g_r_line_s_3 (ImageView)",
                    "study_result_base_line_2 (ImageView)",
                    "result_type_10 (ImageView)",
                    "result_type_11 (ImageView)",
                    "result_type_12 (ImageView)",
                    "result_type_13 (ImageView)",
                    "tbl_eval_1 (AbsoluteLayout)",
                    "tbl_eval_2 (AbsoluteLayout)",
                    "tbl_eval_3 (AbsoluteLayout)"
                    };
                    // Each name must exist under m_00Eval, because Transform.Find returns null for
                    // a missing child and GetComponent would then be called on null. The truth
                    // test on graphic only covers a child that lacks the component.
                    for (int i = 0; i < nonNameList.Length; i++)
                    {
                        string nonName = nonNameList[i];
                        UguiInfoComponent graphic = m_00Eval.transform.Find(nonName).GetComponent<UguiInfoComponent>();
                        if (graphic)
                        {
                            graphic.View.enabled = false;
                        }
                    }

                    // WRITEWORDS is the only case that reaches this with a value other than
                    // AITALK, so the icon is hidden for WRITEWORDS alone.
                    if (PlayData.Instance.PlayGameInfo.isOrgCase != WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                    {
                        m_icon.View.enabled = false;
                    }

                    // Outside the Try LPT mode, three more parts of the table are hidden.
                    if (PlayData.Instance.LPTMode != PlayData.LPT.Try)
                    {
                        nonNameList = new string[] {
                        "oth_result_numset (AbsoluteLayout)",
                        "study_result_base_line_1 (ImageView)",
                        "result_type_08 (ImageView)"
                        };
                        for (int i = 0; i < nonNameList.Length; i++)
                        {
                            string nonName = nonNameList[i];
                            UguiInfoComponent graphic = m_00Eval.transform.Find(nonName).GetComponent<UguiInfoComponent>();
                            if (graphic)
                            {
                                graphic.View.enabled = false;
                            }
                        }
                    }
                    break;
            }
            // One frame passes between setting the table states and filling in the numbers.
            yield return null;

            // The count block runs for tables 0, 3, 4, 5 and 6, which also covers pattern 7
            // through table 0.
            var isNameUpDate = false;
            if (tblCnt == 0) { isNameUpDate = true; }
            if (tblCnt == 3) { isNameUpDate = true; }
            if (tblCnt == 4) { isNameUpDate = true; }
            if (tblCnt == 5) { isNameUpDate = true; }
            if (tblCnt == 6) { isNameUpDate = true; }
            var request = PlayData.Instance.ORGEndRequest;
            if (isNameUpDate)
            {
                // Table 3 takes the else branch. It shows only the correct count and chooses the
                // all-correct display from judgement instead of comparing counts.
                if (tblCnt != 3)//WriteWord以外
                {
                    // The INTERVIEW counts come from PlayData's SwitchCount and MaxPointCount and
                    // are written into m_studyEnd before they are displayed.
                    if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW)
                    {
                        //Interview
                        m_studyEnd.questionsNum = PlayData.Instance.SwitchCount;
                        m_studyEnd.correctNum = PlayData.Instance.MaxPointCount;
                        Debug.Log("Interview: カウント:正解数: " + m_studyEnd.correctNum);
                    }
                    //更新
                    Debug.Log("m_studyEnd.questionsNum : " + m_studyEnd.questionsNum);
                    // SENTENCESCRAMBLE takes its question count from MiniGameEnd. A StudyEnd
                    // question count of -1 shows 0, and counts above 99 show as 99.
                    var workQ = m_studyEnd.questionsNum;
                    if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
                    {
                        workQ = PlayData.Instance.MiniGameEnd.questionsNum;
                    }
                    if (m_studyEnd.questionsNum == -1)
                    {
                        workQ = 0;
                    }
                    else if (workQ > QUESTION_NUM_LIMIT)
                    {
                        workQ = QUESTION_NUM_LIMIT;
                    }
                    m_questionNums[tblCnt].SetNumber(workQ);

                    // The correct count is clamped the same way: -1 shows 0 and anything above 99
                    // shows 99.
                    var workN = m_studyEnd.correctNum;
                    if (m_studyEnd.correctNum == -1)
                    {
                        workN = 0;
                    }
                    else if (workN > QUESTION_NUM_LIMIT)
                    {
                        workN = QUESTION_NUM_LIMIT;
                    }
                    // Equal question and correct counts switch to the all-correct display, so 10
                    // of 10 shows the rainbow number while 9 of 10 keeps the normal one.
                    if (workQ == workN)
                    {
                        ((AbsoluteLayout)m_correctRainbowView[tblCnt].View).StartAllAnimGoStop("01");
                        //レインボー
                        Debug.Log("m_studyEnd.correctNum 1: 3択: " + workN);
                        m_correctRainbowNums[tblCnt].SetNumber(1);
                        m_correctRainbowNums[tblCnt].SetNumber(workN);
                    }
                    else
                    {
                        m_correctNums[tblCnt].SetNumber(1);
                        Debug.Log("m_studyEnd.correctNum 2: 3択: " + workN);
                        m_correctNums[tblCnt].SetNumber(workN);
                    }
                }
                else
                {
                    var workN = m_studyEnd.correctNum;
                    if (m_studyEnd.correctNum == -1)
                    {
                        workN = 0;
                    }
                    else if (workN > QUESTION_NUM_LIMIT)
                    {
                        workN = QUESTION_NUM_LIMIT;
                    }
                    // For table 3, a judgement of 1 alone selects the all-correct display, and any
                    // other value sets state "00".
                    if (m_studyEnd.judgement == 1)
                    {
                        ((AbsoluteLayout)m_correctRainbowView[tblCnt].View).StartAllAnimGoStop("01");
                        //レインボー
                        Debug.Log("m_studyEnd.correctNum 1: " + workN);
                        m_correctRainbowNums[tblCnt].SetNumber(workN);
                    }
                    else
                    {
                        ((AbsoluteLayout)m_correctRainbowView[tblCnt].View).StartAllAnimGoStop("00");
                        m_correctNums[tblCnt].SetNumber(1);
                        Debug.Log("m_studyEnd.correctNum 2: " + workN);
                        m_correctNums[tblCnt].SetNumber(workN);
                    }
                }
            }

            // Speech ratings are shown only for tables 0, 1 and 2.
            isNameUpDate = false;
            if (tblCnt == 0) { isNameUpDate = true; }
            if (tblCnt == 1) { isNameUpDate = true; }
            if (tblCnt == 2) { isNameUpDate = true; }
            if (isNameUpDate)
            {
                Debug.Log("発話評価: " + isNameUpDate);
                //発話評価
                var iris = m_studyEnd.pronunciationEval;
                var getComm = "";
                if (iris <= 5)
                {
                    getComm = (iris - 1).ToString("00");
                }
                else
                {
                    getComm = iris.ToString("00");
                }
                m_pronunciatis[tblCnt].View.StartAnimGoStop(getComm);
                Debug.Log("発音ランク: " + iris);

                //印象評価
                var much = m_studyEnd.impressionEval;
                var commu = "";
                if (much <= 5)
                {
                    commu = (much - 1).ToString("00");
                }
                else
                {
                    commu = much.ToString("00");
                }
                m_impressionEval[tblCnt].View.StartAnimGoStop(commu);
                Debug.Log("印象ランク: " + much);

                //流暢評価
                var used = m_studyEnd.fluencyEval;
                var uses = "";
                if (used <= 5)
                {
                    uses = (used - 1).ToString("00");
                }
                else
                {
                    uses = used.ToString("00");
                }
                m_fluencyEval[tblCnt].View.StartAnimGoStop(uses);
                Debug.Log("流暢ランク: " + used);


            }

            // The content rating block runs when tblCnt is 0, 1 or 7.
            isNameUpDate = false;
            if (tblCnt == 0) { isNameUpDate = true; }
            if (tblCnt == 1) { isNameUpDate = true; }
            if (tblCnt == 7) { isNameUpDate = true; }
            if (isNameUpDate)
            {
                //コンテンツ評価
                var exports = m_studyEnd.talkEval;
                // talkEval values 1 to 4 become states "00" to "03", and a value above 4 keeps its
                // own number, so 5 becomes "05".
                var exportss = "";
                if (exports <= 4)
                {
                    exportss = (exports - 1).ToString("00");
                }
                else if (exports == -1)
                {
                    //例外
                    exports = 3;
                    exportss = exports.ToString("00");

                }
                else
                {
                    exportss = exports.ToString("00");
                }
                m_contentEvaluations[tblCnt].View.StartAnimGoStop(exportss);
                Debug.Log("会話内容ランク: " + exports);
            }

            // The mini-game score block runs for tables 3 and 4 only.
            isNameUpDate = false;
            if (tblCnt == 3) { isNameUpDate = true; }
            if (tblCnt == 4) { isNameUpDate = true; }
            if (isNameUpDate)
            {
                //獲得スコアをセット
                //加算スコアをセット
                minigame_score[tblCnt].SetNumber(1);
                var score = PlayData.Instance.MiniGameEnd.score;
                if (score > SCORE_LIMIT) score = SCORE_LIMIT;
                minigame_score[tblCnt].SetNumber(score);

                //タイムボーナス
                if (tblCnt == 4)
                {
                    // The time bonus appears only on table 4 and is capped like the score.
                    minigame_timeBonusScore[tblCnt].SetNumber(1);
                    var timeBonus = PlayData.Instance.MiniGameEnd.timeBonusScore;
                    if (timeBonus > SCORE_LIMIT) timeBonus = SCORE_LIMIT;
                    minigame_timeBonusScore[tblCnt].SetNumber(timeBonus);
                }

                //レベル係数
                //strMagnification = 1.7290

                string[] strMagnification = PlayData.Instance.MiniGameStart.levelMagnification.ToString().Split('.');
                // The level factor is split at the dot of its ToString() text, so 1.5 gives "1"
                // and "5". Both digit cells are reset to "00" first.
                minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_1 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop("00");
                minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop("00");
                Debug.Log("strMagnification " + strMagnification.Length);
                // A fraction part is shown in the numx_l_ws_1 cell only when it parses to less
                // than 10, so 1.5 shows 05 there while 1.729 leaves the cell at 00.
                if (strMagnification.Length == 2)
                {
                    int point = 0;
                    int.TryParse(strMagnification[1], out point);
                    if (point < 10)
                    {
                        minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_1 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(point.ToString("00"));
                    }

                }

                // The integer part goes to numx_l_ws_2. A failed parse leaves 0, and values of 100
                // or more are capped at 99.
                var formCnt = 0;
                int.TryParse(strMagnification[0], out formCnt);

                if (formCnt >= 100)
                {
                    formCnt = QUESTION_NUM_LIMIT;
                }

                /////num_x
                if (formCnt < 10)
                {
                    // With a single integer digit, the digit cell shows it, and the mark is moved
                    // to x -75 and turned 45 degrees.
                    minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(formCnt.ToString("00"));

                    UguiInfoComponent cc1 = minigame_levelMultiplier[tblCnt].transform.Find("tbl_reward_item_mark (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    RectTransform trc1 = cc1.GetComponent<RectTransform>();
                    // The mark's UguiInfoComponent is destroyed, and its RectTransform, fetched
                    // just before, is then placed directly. Destroy takes effect at the end of the
                    // frame.
                    Destroy(cc1);
                    trc1.anchoredPosition = new Vector2(-75, 0);
                    trc1.localRotation = Quaternion.Euler(0, 0, 45);

                }
                else
                {
                    // With two digits, for example 12, the tens digit 1 is drawn in numx_l_ws_2
                    // first. One frame passes, and then that cell is cloned to x -77 so the copy
                    // keeps showing the tens.
                    Debug.Log("1０を超えた");

                    int temp = formCnt / 10;
                    Debug.Log(temp);
                    minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(temp.ToString("00"));

                    yield return null;

                    GameObject cloneObject = Instantiate(minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_2 (AbsoluteLayout)").gameObject) as GameObject;
                    // ↑(sourceObject)で指定したオブジェクトを元にObjectのコピーを作成する
                    cloneObject.transform.SetParent(minigame_levelMultiplier[tblCnt].transform, false);
                    cloneObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-77, 0);

                    // The clone's digit image loses its UguiInfoComponent, is moved to (-12, 16),
                    // and has its uvRect x shifted by the tens value times a fixed step.
                    UguiInfoComponent cc2 = cloneObject.transform.Find("num_l_ws (ImageView)").GetComponent<UguiInfoComponent>();
                    Debug.Log("cmp1 " + cc2 + ":" + cloneObject.name);
                    RectTransform trc2 = cc2.GetComponent<RectTransform>();
                    Destroy(cc2);

                    trc2.anchoredPosition = new Vector2(-12, 16);

                    var zsp1 = trc2.GetComponent<RawImageEx>();
                    RawImageEx ssp1 = zsp1;
                    ssp1.uvRect = new Rect(
                        zsp1.uvRect.x + temp * 0.025390629f, zsp1.uvRect.y,
                        zsp1.uvRect.width, zsp1.uvRect.height
                    );

                    // The original cell then switches to the ones digit, 2 in the example, and the
                    // mark moves further left to x -103 to make room for two digits.
                    int tempNum = formCnt % 10;
                    minigame_levelMultiplier[tblCnt].transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(tempNum.ToString("00"));

                    UguiInfoComponent cc3 = minigame_levelMultiplier[tblCnt].transform.Find("tbl_reward_item_mark (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    RectTransform trc3 = cc3.GetComponent<RectTransform>();
                    Destroy(cc3);

                    trc3.anchoredPosition = new Vector2(-103, 0);
                    trc3.localRotation = Quaternion.Euler(0, 0, 45);
                }

                //獲得合計スコアをセット
                minigame_totalScore[tblCnt].SetNumber(1);
                // The total score is capped at SCORE_LIMIT like the other scores.
                var score2 = PlayData.Instance.MiniGameEnd.totalScore;
                if (score2 > SCORE_LIMIT) score2 = SCORE_LIMIT;
                minigame_totalScore[tblCnt].SetNumber(score2);
            }




            // Table 5 fills accuracy, the clear and average times, and the plain-text score
            // figures.
            if (tblCnt == 5)
            {

                //速度
                var answerRate = m_studyEnd.accuracy;
                // Judgement 0 uses the plain accuracy number capped at 99, and any other judgement
                // uses the rainbow number capped at 100. Negative values show 0 on both.
                if (m_studyEnd.judgement == 0)
                {
                    if (answerRate < 0)
                    {
                        answerRate = 0;
                    }
                    else if (answerRate > QUESTION_NUM_LIMIT)
                    {
                        answerRate = QUESTION_NUM_LIMIT;
                    }
                    answerRateNum.SetNumber(1);
                    Debug.Log("answerRateNum : " + answerRate);
                    answerRateNum.SetNumber(answerRate);
                }
                else
                {
                    if (answerRate < 0)
                    {
                        answerRate = 0;
                    }
                    else if (answerRate > 100)
                    {
                        answerRate = 100;
                    }
                    ((AbsoluteLayout)answerRateRainbowController.View).StartAllAnimGoStop("01");
                    Debug.Log("answerRateRainbowController : " + answerRate);
                    answerRateRainbowNum.SetNumber(1);
                    answerRateRainbowNum.SetNumber(answerRate);
                }

                // 最速ベストタイム
                if (m_studyEnd.bestTime == 0)
                {
                    //ベストがない
                    ((AbsoluteLayout)totalTimeTbl.View).StartAllAnimGoStop("01");
                    // A bestTime of 0 means no stored best. State "01" then shows only the current
                    // time, while the else branch draws both the current and the best time.
                    SetClearTime(PlayData.Instance.ORGEndRequest.minigameTotalTime);

                }
                else
                {
                    ((AbsoluteLayout)totalTimeTbl.View).StartAllAnimGoStop("00");
                    SetClearTime(PlayData.Instance.ORGEndRequest.minigameTotalTime);
                    SetBestClearTime(m_studyEnd.bestTime);

                }


                //平均タイム
                //平均時間未達成
                if (m_studyEnd.bestAverageTime == 0)
                {
                    ((AbsoluteLayout)averageTimeTbl.View).StartAllAnimGoStop("01");
                    // averTime is used before the null test below, so this child must exist. Its
                    // time_sec child loses its UguiInfoComponent and is placed at x 102.
                    UguiInfoComponent averTime = averageTimeTbl.transform.Find("tbl_time_sec_onoff1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    ((AbsoluteLayout)averTime.View).StartAllAnimGoStop("00");
                    if (averTime != null)
                    {
                        UguiInfoComponent cc6 = averTime.transform.Find("time_sec (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                        RectTransform trc6 = cc6.GetComponent<RectTransform>();
                        Destroy(cc6);
                        trc6.anchoredPosition = new Vector2(102, 0);
                    }
                    SetAveTime(m_studyEnd.averageTime);
                }
                else
                {
                    // With a stored best average, the table shows both the current and the best
                    // average.
                    averageTimeTbl.View.StartAnimGoStop("00");
                    SetAveTime(m_studyEnd.averageTime);
                    SetBestAveTime(m_studyEnd.bestAverageTime);
                }

                //獲得スコア（ミニゲームのスコア * レベル係数 + 正解率点）
                //ScoreAccuracy
                var score = PlayData.Instance.MiniGameEnd.score;
                if (score > SCORE_LIMIT) score = SCORE_LIMIT;
                // The {0:#,0} format adds group separators, so 1234567 reads 1,234,567 under a
                // culture that groups with commas.
                string formattedScore = string.Format("{0:#,0}", score);
                scoreNum.text = formattedScore;
                // Best-fit sizing lets long formatted scores shrink, with 23 as the largest size.
                scoreNum.resizeTextForBestFit = true;
                scoreNum.resizeTextMaxSize = 23;

                //獲得コンボ数MAX
                var comCount = PlayData.Instance.MiniGameEnd.comboCount;
                // A combo count of 100 or more is shown as 99.
                if (comCount >= 100)
                {
                    comCount = QUESTION_NUM_LIMIT;
                }
                comboCountNum.text = comCount.ToString();

                //獲得ボーナススコア（コンボスコア + 瞬間スコア）
                //獲得コンボスコア
                //獲得瞬間スコア

                var comScore = PlayData.Instance.MiniGameEnd.comboScore;
                if (comScore > SCORE_LIMIT) comScore = SCORE_LIMIT;
                string formattedComboScore = string.Format("{0:#,0}", comScore);
                comboScoreNum.text = formattedComboScore.ToString();
                comboScoreNum.resizeTextForBestFit = true;
                comboScoreNum.resizeTextMaxSize = 23;

                // The bonus count adds both lightning counters before the 99 cap, so 60 and 50
                // show as 99.
                var lightNum = PlayData.Instance.MiniGameEnd.lighningCount + PlayData.Instance.MiniGameEnd.lighningCount2;
                if (lightNum >= 100)
                {
                    lightNum = QUESTION_NUM_LIMIT;
                }
                bonusCountNum.text = lightNum + "";

                var lightScore = PlayData.Instance.MiniGameEnd.lighningScore;
                if (lightScore > SCORE_LIMIT) lightScore = SCORE_LIMIT;
                string formattedlightScore = string.Format("{0:#,0}", lightScore);
                bonusScoreNum.text = formattedlightScore;
                bonusScoreNum.resizeTextForBestFit = true;
                bonusScoreNum.resizeTextMaxSize = 23;

                //合計得点
                var totalScore = PlayData.Instance.MiniGameEnd.totalScore;
                if (totalScore > SCORE_LIMIT) totalScore = SCORE_LIMIT;
                totalScoreNum.SetNumber(1);
                totalScoreNum.SetNumber(totalScore);
            }

            // SENTENCESCRAMBLE fills its counts from MiniGameEnd into the table chosen above, 3 or
            // 6, and draws the total score into the *_ORGSS digit cells.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                // These MiniGameEnd values overwrite whatever the count block set for the same
                // table index.
                var questionsNum = PlayData.Instance.MiniGameEnd.questionsNum;
                var correctNum = PlayData.Instance.MiniGameEnd.correctNum;
                var totalScore = PlayData.Instance.MiniGameEnd.totalScore;

                var miniStrNum = 0;
                if (questionsNum < 0)
                {
                    miniStrNum = 0;
                }
                else if (questionsNum > QUESTION_NUM_LIMIT)
                {
                    miniStrNum = QUESTION_NUM_LIMIT;
                }
                else
                {
                    miniStrNum = questionsNum;
                }
                m_questionNums[tblCnt].SetNumber(miniStrNum);

                if (correctNum < 0)
                {
                    miniStrNum = 0;
                }
                else if (correctNum > QUESTION_NUM_LIMIT)
                {
                    miniStrNum = QUESTION_NUM_LIMIT;
                }
                else
                {
                    miniStrNum = correctNum;
                }
                if (questionsNum == correctNum)
                {
                    ((AbsoluteLayout)m_correctRainbowView[tblCnt].View).StartAllAnimGoStop("01");
                    //レインボー
                    m_correctRainbowNums[tblCnt].SetNumber(1);
                    m_correctRainbowNums[tblCnt].SetNumber(correctNum);
                }
                else
                {
                    m_correctNums[tblCnt].SetNumber(1);
                    m_correctNums[tblCnt].SetNumber(correctNum);
                }

                // The total is capped at 99999 to fit the five digit cells, and a negative total
                // shows 0.
                if (totalScore < 0)
                {
                    miniStrNum = 0;
                }
                else if (totalScore >= 100000)
                {
                    miniStrNum = 99999;
                }
                else
                {
                    miniStrNum = totalScore;
                }

                // Judgement 0 replaces the score with the fail mark. The ones cell loses its
                // UguiInfoComponent and takes a fixed uvRect, position and size, and every other
                // digit cell is hidden.
                if (m_studyEnd.judgement == 0)
                {
                    //FAILビュー
                    var cc4 = totalTimeFew2_ORGSS.GetComponent<RawImageEx>();
                    var tr4 = totalTimeFew2_ORGSS.GetComponent<RectTransform>();
                    Destroy(totalTimeFew2_ORGSS);

                    cc4.uvRect = new Rect(0.2773438f, 0.5869141f, 0.02148438f, 0.02148438f);
                    tr4.anchoredPosition = new Vector2(-6, 8);
                    tr4.sizeDelta = new Vector2(22, 22);

                    //数値
                    totalTimeFew1_ORGSS.View.enabled = false;
                    totalTimePoint_ORGSS.View.enabled = false;
                    totalTimeInt2_ORGSS.View.enabled = false;
                    totalTimeInt1_ORGSS.View.enabled = false;
                    totalTimeInt0_ORGSS.View.enabled = false;
                }
                else
                {
                    // Splits the total into five digits from the ones upward, so 1234 gives 4, 3,
                    // 2, 1 and 0. A zero ten-thousands digit hides Int0, and a zero thousands
                    // digit then also hides Int1, so 560 keeps only the three lower digit cells.
                    var valCell = miniStrNum % 10;
                    var val1Cell = miniStrNum / 10 % 10;
                    var val2Cell = miniStrNum / 100 % 10;
                    var val3Cell = miniStrNum / 1000 % 10;
                    var val4Cell = miniStrNum / 10000 % 10;

                    totalTimeFew2_ORGSS.View.StartAnimGoStop(valCell.ToString("00"));
                    totalTimeFew1_ORGSS.View.StartAnimGoStop(val1Cell.ToString("00"));
                    totalTimeInt2_ORGSS.View.StartAnimGoStop(val2Cell.ToString("00"));
                    totalTimeInt1_ORGSS.View.StartAnimGoStop(val3Cell.ToString("00"));
                    totalTimeInt0_ORGSS.View.StartAnimGoStop(val4Cell.ToString("00"));
                    if (val4Cell == 0)
                    {
                        totalTimeInt0_ORGSS.View.enabled = false;
                        if (val3Cell == 0)
                        {
                            totalTimeInt1_ORGSS.View.enabled = false;
                        }
                    }
                }
            }

            // A frame passes before the comment and buttons are set.
            yield return null;

            //見た目調整

            var rts = m_commentJp.GetComponent<RectTransform>();

            rts.sizeDelta = new Vector2(420, 142);
            string get = "";
            // Mini-game cases get a comment keyed by judgement or, for PHONICSFESTIVAL, by the
            // correct count. Every other case passes the four StudyEnd ratings to GetCommnentORG.
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    get = EvalComment.GetCommnentORG_SentenceScramble(m_studyEnd.judgement);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
                    get = EvalComment.GetCommnentORG_PhonicsFestival(m_studyEnd.correctNum);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                    get = EvalComment.GetCommnentORG_LIGHTNING(m_studyEnd.judgement);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS:
                    get = EvalComment.GetCommnentORG_LETSWRITE(m_studyEnd.judgement);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK:
                    get = EvalComment.GetCommnentORG_AITALK(m_studyEnd.judgement);
                    break;
                default:
                    get = EvalComment.GetCommnentORG(
                        m_studyEnd.pronunciationEval,
                        m_studyEnd.impressionEval,
                        m_studyEnd.fluencyEval,
                        m_studyEnd.talkEval);
                    break;
            }
            // A TextControl must be on this GameObject, because it writes the chosen comment into
            // m_commentJp.
            GetComponent<TextControl>().SetText(m_commentJp, get);

            // Plays the table's evaluation animation on the root before the buttons and effects.
            m_root.StartAllAnimGoStop("go_eval_pattern", "st_stop_k01");

            // Without a list, this page is final: retry and next-lesson are shown and the next
            // button is hidden.
            if (!isListButton)
            {
                ((AbsoluteLayout)m_returnButtons.View).StartAllAnimGoStop("06");
                ((AbsoluteLayout)m_buttonController.View).StartAllAnimGoStop("go_in_k02", "st_stop_k02");
                m_retryButton.View.enabled = true;
                m_nextButton.View.enabled = false;
                m_nextQuestButton.View.enabled = true;
                // Next-lesson becomes invalid when no lesson list exists or when the current index
                // is the last one. For index 4 of 5 lessons, 4 + 1 >= 5 holds.
                if (PlayData.Instance.isOrganizationLessonLists == null)
                {
                    //null = アイテム全部終わった
                    m_nextQuestButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                }
                else if (PlayData.Instance.isOrganizationCount + 1 >= PlayData.Instance.isOrganizationLessonLists.contens.Count)
                {
                    //コンテンツ全部終わった
                    m_nextQuestButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                }
            }

            // Patterns 5 and 6 use the k01 wait state, and all other patterns use the plain one.
            if (pattrn == 6)
            {
                ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("st_wait_k01", "go_judgement");
            }
            else if (pattrn == 5)
            {
                ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("st_wait_k01", "go_judgement");
            }
            else
            {
                ((AbsoluteLayout)m_evalType.View).StartAllAnimGoStop("st_wait", "go_judgement");
            }

            // estab picks the effect: judgement 0 gives m_Effects2 and any other value gives
            // m_Effects, and pattern 1 reverses this choice.
            var estab = false;
            if (m_studyEnd.judgement == 0)
            {//ノーマル
                estab = true;
            }
            else
            {
                estab = false;
            }

            if (pattrn == 1)
            {
                if (m_studyEnd.judgement == 0)
                {//LPTの場合はトライアルが一番
                    estab = false;
                }
                else
                {
                    estab = true;
                }
            }

            if (estab)
            {//ノーマル
                // Both branches play st_wait into st_stop, poll once per frame until no one-shot
                // animation is running, and then loop logo into loen.
                yield return null;

                //FirstEffectをループ再生
                ((AbsoluteLayout)m_Effects2[tblCnt].View).StartAllAnimGoStop("st_wait", "st_stop");
                //演出（虹）再生終了待ち
                while (((AbsoluteLayout)m_Effects2[tblCnt].View).IsPlayingAllNotLoop())
                {
                    yield return null;
                }
                Debug.Log("m_Effects3");

                ((AbsoluteLayout)m_Effects2[tblCnt].View).StartAllAnimLoop("logo", "loen");
            }
            else
            {
                yield return null;

                //FirstEffectをループ再生
                ((AbsoluteLayout)m_Effects[tblCnt].View).StartAllAnimGoStop("st_wait", "st_stop");
                //演出（虹）再生終了待ち
                while (((AbsoluteLayout)m_Effects[tblCnt].View).IsPlayingAllNotLoop())
                {
                    yield return null;
                }
                Debug.Log("m_Effects4");

                ((AbsoluteLayout)m_Effects[tblCnt].View).StartAllAnimLoop("logo", "loen");
            }
            Debug.Log(pattrn + ":" + m_studyEnd.pronunciationEval + ":" + m_studyEnd.impressionEval + ":" + m_studyEnd.fluencyEval);

            StartCoroutine(DelayPlayBGM());
        }

        /// <summary>
        /// Draws a clear time into the totalTime cells. Judgement 0 shows the fail mark and hides
        /// the digits. Otherwise 5 is added and the last digit dropped, so the lowest shown digit
        /// rounds half up: 12345 becomes 1235 and reads 12.35. Inputs from 999995 up are clamped to
        /// 999999 first.
        /// </summary>
        public void SetClearTime(int inData)
        {
            if (m_studyEnd.judgement == 0)
            {
                //FAILビュー
                var cc4 = totalTimeFew2.GetComponent<RawImageEx>();
                var tr4 = totalTimeFew2.GetComponent<RectTransform>();
                // The component is destroyed, and the image and rect fetched just before are set
                // by hand to the fail mark's uvRect, position and size.
                Destroy(totalTimeFew2);

                cc4.uvRect = new Rect(0.2773438f, 0.5869141f, 0.02148438f, 0.02148438f);
                tr4.anchoredPosition = new Vector2(-6, 8);
                tr4.sizeDelta = new Vector2(22, 22);

                //数値
                totalTimeFew1.View.enabled = false;
                totalTimePoint.View.enabled = false;
                totalTimeInt2.View.enabled = false;
                totalTimeInt1.View.enabled = false;
                totalTimeInt0.View.enabled = false;
            }
            else
            {
                Debug.Log("SetBestClearTime " + inData);
                var work1 = (float)inData;
                work1 += 5.0f;
                if (work1 >= 1000000)
                {
                    work1 = 999999;
                }
                // work2 holds up to five digits for the cells below, taken off from the lowest one
                // at a time with % 10 and / 10.
                var work2 = (int)(work1) / 10;
                Debug.Log("cell val " + work2);
                var val0Cell = work2 % 10;
                work2 /= 10;
                //数値
                totalTimeFew2.View.StartAnimGoStop(val0Cell.ToString("00"));

                var val1Cell = work2 % 10;
                work2 /= 10;
                totalTimeFew1.View.StartAnimGoStop(val1Cell.ToString("00"));

                var val2Cell = work2 % 10;
                work2 /= 10;
                totalTimeInt2.View.StartAnimGoStop(val2Cell.ToString("00"));

                var val3Cell = work2 % 10;
                work2 /= 10;

                totalTimeInt1.View.StartAnimGoStop(val3Cell.ToString("00"));
                // Int1 is hidden only when it and the digit above it are both zero. An input of
                // 1234 reads 1.23 with Int1 and Int0 hidden, while 102340 keeps a 0 in Int1 and
                // reads 102.34.
                if (work2 % 10 == 0 && val3Cell == 0)
                {
                    totalTimeInt1.View.enabled = false;
                }

                var val4Cell = work2 % 10;
                work2 /= 10;
                totalTimeInt0.View.StartAnimGoStop(val4Cell.ToString("00"));
                if (val4Cell == 0)
                {
                    totalTimeInt0.View.enabled = false;
                }
            }
        }

        /// <summary>
        /// Uses the same rounding, clamping and digit order as SetClearTime, writes to the
        /// best-time cells, and has no fail view.
        /// </summary>
        public void SetBestClearTime(int inData)
        {
            Debug.Log("SetBestClearTime " + inData);
            var work1 = (float)inData;
            work1 += 5.0f;
            if (work1 >= 1000000)
            {
                work1 = 999999;
            }
            var work2 = (int)(work1) / 10;
            Debug.Log("cell val " + work2);
            var val0Cell = work2 % 10;
            work2 /= 10;
            //数値
            bastTotalTimeFew2.View.StartAnimGoStop(val0Cell.ToString("00"));

            var val1Cell = work2 % 10;
            work2 /= 10;
            bastTotalTimeFew1.View.StartAnimGoStop(val1Cell.ToString("00"));

            var val2Cell = work2 % 10;
            work2 /= 10;
            bestTotalTimeInt2.View.StartAnimGoStop(val2Cell.ToString("00"));

            var val3Cell = work2 % 10;
            work2 /= 10;
            bestTotalTimeInt1.View.StartAnimGoStop(val3Cell.ToString("00"));
            if (work2 % 10 == 0 && val3Cell == 0)
            {
                bestTotalTimeInt1.View.enabled = false;
            }

            var val4Cell = work2 % 10;
            work2 /= 10;
            bestTotalTimeInt0.View.StartAnimGoStop(val4Cell.ToString("00"));
            if (val4Cell == 0)
            {
                bestTotalTimeInt0.View.enabled = false;
            }
        }

        /// <summary>
        /// Draws the average time into four cells, and an input of exactly 0 shows the fail mark.
        /// Otherwise 5 is added and the fraction and last digit are dropped: 2345.7 becomes 2350.7,
        /// then 235, and reads 2.35 with Int1 hidden.
        /// </summary>
        public void SetAveTime(float inData)
        {
            Debug.Log("SetAveTime " + inData);

            if (inData == 0)
            {
                //FAILビュー
                var cc4 = averageTimeFew2.GetComponent<RawImageEx>();
                var tr4 = averageTimeFew2.GetComponent<RectTransform>();
                Destroy(averageTimeFew2);

                cc4.uvRect = new Rect(0.2773438f, 0.5869141f, 0.02148438f, 0.02148438f);
                tr4.anchoredPosition = new Vector2(-6, 8);
                tr4.sizeDelta = new Vector2(22, 22);

                //数値
                averageTimeFew1.View.enabled = false;
                averageTimePoint.View.enabled = false;
                averageTimeInt2.View.enabled = false;
                averageTimeInt1.View.enabled = false;
            }
            else
            {
                var work1 = (float)inData;
                work1 += 5.0f;
                // Values from 99995 up are clamped so that four digits are enough.
                if (work1 >= 100000)
                {
                    work1 = 99999;
                }
                var work2 = (int)(work1) / 10;
                Debug.Log("cell val " + work2);
                var val0Cell = work2 % 10;
                work2 /= 10;
                //数値
                averageTimeFew2.View.StartAnimGoStop(val0Cell.ToString("00"));

                var val1Cell = work2 % 10;
                work2 /= 10;
                averageTimeFew1.View.StartAnimGoStop(val1Cell.ToString("00"));

                var val2Cell = work2 % 10;
                work2 /= 10;
                averageTimeInt2.View.StartAnimGoStop(val2Cell.ToString("00"));

                var val3Cell = work2 % 10;
                work2 /= 10;
                averageTimeInt1.View.StartAnimGoStop(val3Cell.ToString("00"));
                // Only Int1 can be hidden here, when the leading digit is zero.
                if (val3Cell == 0)
                {
                    averageTimeInt1.View.enabled = false;
                }
            }
        }

        /// <summary>
        /// Same conversion as SetAveTime for the best-average cells, with no zero check and no fail
        /// view.
        /// </summary>
        public void SetBestAveTime(float inData)
        {
            Debug.Log("SetBestAveTime " + inData);
            var work1 = (float)inData;
            work1 += 5.0f;
            if (work1 >= 100000)
            {
                work1 = 99999;
            }
            var work2 = (int)(work1) / 10;
            Debug.Log("cell val " + work2);
            var val0Cell = work2 % 10;
            work2 /= 10;
            //数値
            bestAverageTimeFew2.View.StartAnimGoStop(val0Cell.ToString("00"));

            var val1Cell = work2 % 10;
            work2 /= 10;
            bastAverageTimeFew1.View.StartAnimGoStop(val1Cell.ToString("00"));

            var val2Cell = work2 % 10;
            work2 /= 10;
            bestAverageTimeInt2.View.StartAnimGoStop(val2Cell.ToString("00"));

            var val3Cell = work2 % 10;
            work2 /= 10;
            bestAverageTimeInt1.View.StartAnimGoStop(val3Cell.ToString("00"));
            if (val3Cell == 0)
            {
                bestAverageTimeInt1.View.enabled = false;
            }
        }

        /// <summary>
        /// Counts a number up over frames with a step that grows by 10 each frame. For a score of
        /// 50 it shows 0, 1, 12 and 33 and then jumps to 50. A score of 0 or less skips the loop
        /// and is set at once.
        /// </summary>
        private IEnumerator ScoreCounter(LayoutUGUINumber number, int score)
        {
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

        /// <summary>
        /// Maps the SayIt mode to a badge state: Quiz gives "03", Repeat "04", Check "05" and
        /// anything else "00".
        /// </summary>
        private void SetQCRPatern()
        {
            switch (PlayData.Instance.SelectedSayItMode)
            {
                case PlayData.SayItMode.Quiz:
                    m_lptMode.View.StartAnimGoStop("03");
                    break;
                case PlayData.SayItMode.Check:
                    m_lptMode.View.StartAnimGoStop("05");
                    break;
                case PlayData.SayItMode.Repeat:
                    m_lptMode.View.StartAnimGoStop("04");
                    break;
                default:
                    m_lptMode.View.StartAnimGoStop("00");
                    break;
            }
        }

        private IEnumerator DelayPlayBGM()
        {
            yield return new WaitForSeconds(1.5f);
        }

        /// <summary>
        /// Plays the given sound one second after the coroutine starts.
        /// </summary>
        private IEnumerator DelayPlaySE1(SoundManager.AudioData audio)
        {
            yield return new WaitForSeconds(1.0f);

            SoundManager.Instance.PlaySE(audio);
        }

        /// <summary>
        /// Plays ResulSE16 0.2 seconds after the coroutine starts.
        /// </summary>
        private IEnumerator DelayPlaySE2()
        {
            yield return new WaitForSeconds(0.2f);

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ResulSE16);
        }

        /// <summary>
        /// Starts go_in_k01 into st_in_k01 on the given view after 0.7 seconds. DelayEffect2 does
        /// the same with the k02 states.
        /// </summary>
        private IEnumerator DelayEffect1(ViewBase effect)
        {
            yield return new WaitForSeconds(0.7f);

            effect.StartAnimGoStop("go_in_k01", "st_in_k01");
        }

        private IEnumerator DelayEffect2(ViewBase effect)
        {
            yield return new WaitForSeconds(0.7f);

            effect.StartAnimGoStop("go_in_k02", "st_in_k02");
        }

        /// <summary>
        /// The click sound plays on every tap, but ResultPerform starts only when no other action
        /// holds isTap, and ResultPerform clears the lock when it finishes.
        /// </summary>
        public void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!isTap)
            {
                isTap = true;
                StartCoroutine(ResultPerform());
            }
        }


        /// <summary>
        /// Voice buttons created by the current ResultPerform run. CoModelPlayVoice disables and
        /// re-enables all of them around playback.
        /// </summary>
        private System.Collections.Generic.List<LayoutUGUIButton> listVoicePlayBtn = new System.Collections.Generic.List<LayoutUGUIButton>();
        /// <summary>
        /// Runs playback as a coroutine so the UI keeps updating while the voice plays.
        /// </summary>
        private void ModelPlayButton_OnClick(OrgPlayError orgPlayError)
        {
            StartCoroutine(CoModelPlayVoice(orgPlayError));
        }

        //お手本の再生
        private IEnumerator CoModelPlayVoice(OrgPlayError orgPlayError)
        {
            //音声データ設定
            AudioSource audioSource = this.gameObject.GetComponent<AudioSource>();
            // Without the AudioSource added in Start, nothing happens and no button is touched.
            if (audioSource)
            {
                //ボタンを無効にする（連打保護、再生しきるまで抜けれない）
                m_retryButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                LayoutUGUIButton nextQuestButton = m_nextQuestButton.GetComponent<LayoutUGUIButton>();
                // The current validity of the next-lesson button is remembered so that it is
                // re-enabled only if it was valid before. It may already be invalid at the end of
                // the lesson list.
                bool isNextQuestButtonTouch = nextQuestButton.IsValidTouch;
                if (isNextQuestButtonTouch)
                {
                    nextQuestButton.SetValid(false);
                }

                // The footer and every voice button are disabled along with retry, so no scene
                // change or second playback can start while a voice is playing.
                m_trainingTopButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                for (int i = 0; i < listVoicePlayBtn.Count; i++)
                {
                    listVoicePlayBtn[i].SetValid(false);
                }

                //音声データ取得
                bool bIsVoiceFile = false;
                // The clip comes from the bundle for the content case and may be null, in which
                // case no fallback action is passed.
                var clip = GetModelPlayVoiceAudioClip(orgPlayError);
                audioSource.volume = PlayData.Instance.VolumeVoice;
                // PlayVoice receives the sample voice actor, the entry's VoiceText and this
                // AudioSource, and reports through the callback whether a voice file was used. The
                // optional action plays the bundled clip with PlayOneShot.
                yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), orgPlayError.VoiceText, audioSource, (bool res) => { bIsVoiceFile = res; }, clip != null ? () => { audioSource.PlayOneShot(clip); } : (System.Action)null);
                // The coroutine waits for the AudioSource to stop only when a voice file was
                // reported. Otherwise it goes straight on to re-enabling the buttons.
                if (bIsVoiceFile)
                {
                    while (audioSource.isPlaying)
                    {
                        yield return null;
                    }
                }
                else
                {
                    Debug.Log("音声ファイルがない");
                }

                //音声再生終了
                //ボタンを有効にする
                m_retryButton.GetComponent<LayoutUGUIButton>().SetValid(true);
                m_trainingTopButton.GetComponent<LayoutUGUIButton>().SetValid(true);
                // Retry and footer were re-enabled unconditionally just above, while the
                // next-lesson button comes back only as remembered.
                if (isNextQuestButtonTouch)
                {
                    nextQuestButton.SetValid(true);
                }
                for (int i = 0; i < listVoicePlayBtn.Count; i++)
                {
                    listVoicePlayBtn[i].SetValid(true);
                }
            }
        }

        /// <summary>
        /// お手本の音声データを取得する
        /// </summary>
        /// <param name="orgPlayError"></param>
        /// <returns></returns>
        private AudioClip GetModelPlayVoiceAudioClip(OrgPlayError orgPlayError)
        {

            // READING looks up the reading bundle by entry number. The LIGHTNING cases build a
            // clip name such as q_7_w_0 from lightningIsNo and the small item id. WRITEWORDS
            // passes the entry number as text, and all other cases use the entry Id.
            AudioClip getVoice = null;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                    getVoice = DataManager.Instance.GetSpkngTrAudioClipORG(PlayData.Instance.PlayGameId, orgPlayError.isNo, 1);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                    //Lightning
                    string LightningAoiceNemel = "q_" + orgPlayError.lightningIsNo + "_w_" + "0";//全部通常はα固定
                    getVoice = DataManager.Instance.GetLightningAudioClip(LightningAoiceNemel, PlayData.Instance.PlayGameInfo.smallItem.id);
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS:
                    //Lets　Write
                    getVoice = DataManager.Instance.GetWriteWordsVoice(PlayData.Instance.PlayGameId, orgPlayError.isNo.ToString());
                    break;
                default:
                    //通常
                    getVoice = DataManager.Instance.GetSayItAudioClip_ChromeMp3(PlayData.Instance.PlayGameId, orgPlayError.Id, 1);
                    break;
            }
            return getVoice;
        }

        /// <summary>
        /// Sort order for the LIGHTNING lists: a larger realTime comes first, so 5 sorts before 3,
        /// and on equal realTime the smaller isNo comes first.
        /// </summary>
        private static int CompareByTime(OrgPlayError a, OrgPlayError b)
        {
            if (a.realTime == b.realTime) {
                return a.isNo < b.isNo? -1 : 1;
            }
            return (a.realTime > b.realTime)? -1 : 1;
        }

        /// <summary>
        /// Second stage of the screen. It plays m_root out and prepares scrollContent, then
        /// reorders the entries for some content cases. It builds one panel per orgPlayError entry
        /// with a header row, answer bands for the content case and an optional voice button.
        /// Finally it shows the closing buttons and clears isTap.
        /// </summary>
        private IEnumerator ResultPerform()
        {
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");
            // Building waits, one frame at a time, until the out animation has finished.
            while (m_root.IsPlaying()) { yield return null; }

            Debug.Log("ResultPerform");

            // Unlike Start, the layout group and size fitter are reused when already present and
            // added only when missing.
            VerticalLayoutGroup vg = scrollContent.GetComponent<VerticalLayoutGroup>();
            if (vg == null)
            {
                vg = scrollContent.gameObject.AddComponent(typeof(VerticalLayoutGroup)) as VerticalLayoutGroup;
            }

            // Panels stack 20 pixels apart, with 20 pixels of padding on the left and bottom. The
            // group does not drive child sizes, so each panel keeps the size set at the end of its
            // loop pass.
            vg.padding = new RectOffset(20, 0, 0, 20);
            vg.spacing = 20;
            vg.childControlWidth = false;
            vg.childControlHeight = false;
            vg.childForceExpandWidth = true;
            vg.childForceExpandHeight = true;

            ContentSizeFitter sf = scrollContent.GetComponent<ContentSizeFitter>();
            if (sf == null)
            {
                sf = scrollContent.gameObject.AddComponent(typeof(ContentSizeFitter)) as ContentSizeFitter;
            }
            sf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            // The content height follows the summed preferred heights, so the scroll view can
            // reach every panel.
            sf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            RectTransform myRect = scrollContent.GetComponent<RectTransform>();

            // SENTENCESCRAMBLE entries are regrouped with wrong ones first and then correct ones,
            // keeping their order inside each group. The result replaces PlayData's list, which
            // the loop and the voice listeners read later.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                //作り直し
                List<OrgPlayError> tmp = new List<OrgPlayError>();
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect == false)
                    {
                        tmp.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    }
                }
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect == true)
                    {
                        tmp.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    }
                }
                PlayData.Instance.GameResult.orgPlayError = tmp;
            }

            // For LIGHTNING, tmp1 keeps the first three wrong entries, and tmp2 keeps the correct
            // entries found before the third wrong entry, because that loop stops there. For W C W
            // C W C the result is the three Ws sorted, then the first two Cs sorted.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE)
            {
                //作り直し(1位から3位取得)
                List<OrgPlayError> tmp1 = new List<OrgPlayError>();
                int group1_cnt = 0;
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect == false)   //不正解
                    {
                        tmp1.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                        group1_cnt += 1;
                        if (group1_cnt >= 3)
                            break;
                    }
                }
                // Each group is sorted by CompareByTime before the two are joined.
                tmp1.Sort(CompareByTime);
                List<OrgPlayError> tmp2 = new List<OrgPlayError>();
                int group2_cnt = 0;
                for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
                {
                    if (PlayData.Instance.GameResult.orgPlayError[i].crrect == true)    //正解
                    {
                        tmp2.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    }
                    else
                    {
                        group2_cnt += 1;
                        if (group2_cnt >= 3)
                            break;
                    }
                }
                tmp2.Sort(CompareByTime);
                tmp1.AddRange(tmp2);
                PlayData.Instance.GameResult.orgPlayError = tmp1;
            }

            //お手本再生関連
            GameObject prefab = ResourceAccessor.GetOriginalPrefab("root_playvoice_layout_root");
            // Voice buttons apply to every content case except TOEICQUIZ1, TOEICQUIZ2, INTERVIEW
            // and SENTENCESCRAMBLE. READING loads the reading bundle, the LIGHTNING cases load
            // nothing here, and the rest load the SayIt bundle.
            bool isMakeCheckVoiceBtn = IsMakeCheckVoiceBtn();
            listVoicePlayBtn.Clear();
            if (isMakeCheckVoiceBtn)
            {
                switch (PlayData.Instance.PlayGameInfo.isOrgCase)
                {
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                        DataManager.Instance.LoadSpeachTrainingAssetBundleORG(PlayData.Instance.PlayGameId);
                        break;
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                        break;
                    default:
                        DataManager.Instance.LoadSayItAssetBundle(PlayData.Instance.PlayGameId);
                        break;
                }
            }

            // One panel is built per entry of the list, which may have been rebuilt above.
            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                Debug.Log("PlayData.Instance.GameResult.orgPlayError : " + PlayData.Instance.GameResult.orgPlayError[i].isNo
                    + ": " + PlayData.Instance.GameResult.orgPlayError[i].crrect
                    + ": " + PlayData.Instance.GameResult.orgPlayError[i].time
                    + " : " + PlayData.Instance.GameResult.orgPlayError[i].realTime);

                // Each entry gets its own ResultPanelBase under scrollContent. It is sized 750 by
                // 154 at first and resized to 696 by the used height once its bands are placed.
                RectTransform ResultPanelBase = InterfaceUI.CreateUI(myRect, "ResultPanelBase");
                InterfaceRectTransform.SetType(ResultPanelBase, InterfaceRectTransformType.UpperLeft, new Vector2(0, 0), new Vector2(750, 154));

                // height is the running y for the next band. It starts at -39 below the header row
                // and decreases as bands are added, and -height is the panel height at the end.
                float height = -39;
                float detaHeight = 0;

                // The objectPrefab clone becomes the header row at the top of this panel.
                var resultoClone = Instantiate(objectPrefab);
                resultoClone.transform.SetParent(ResultPanelBase, false);
                // The header row's controller gets different arguments per case. PHONICSFESTIVAL
                // numbers rows by position from 1 and flags a nonzero score, SENTENCESCRAMBLE
                // passes isNo and the entry score, LIGHTNING passes isNo and flags a nonzero
                // score, and others pass only isNo.
                var resultList = resultoClone.GetComponent<OrgResultListController>();
                //たまったやつをセットやね
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL)
                {
                    Debug.Log("ミニゲーム: 花火のやつ: ボタン作成開始");

                    //花火の演目の場合
                    var nowCheck = false;
                    if (PlayData.Instance.GameResult.orgPlayError[i].score != 0)
                    {
                        nowCheck = true;
                    }
                    resultList.SetRole(PlayData.Instance.PlayGameInfo.isOrgCase, i + 1, 0, nowCheck);
                }
                else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
                {
                    Debug.Log("ミニゲーム: 単語並び替えるやつ: ボタン作成開始");

                    //単語並び替え
                    resultList.SetRole(PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.GameResult.orgPlayError[i].isNo, PlayData.Instance.GameResult.orgPlayError[i].score, false);
                }
                else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING ||
                    PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE)
                {
                    Debug.Log("ミニゲーム: かるたのやつ: ボタン作成開始");

                    //かるた表示の場合
                    var nowCheck = false;
                    if (PlayData.Instance.GameResult.orgPlayError[i].score != 0)
                    {
                        nowCheck = true;
                    }
                    resultList.SetRole(PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.GameResult.orgPlayError[i].isNo, 0, nowCheck);
                }
                else
                {
                    Debug.Log("ミニゲーム以外: ボタン作成開始");

                    //それ以外表示の場合
                    resultList.SetRole(PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.GameResult.orgPlayError[i].isNo, 0, false);
                }
                InterfaceRectTransform.SetType(resultoClone.GetComponent<RectTransform>(), InterfaceRectTransformType.UpperCenter,
                        new Vector2(-20, 0), new Vector2(696, 0));//強制的にサイズ０にしてみる

                int pattrn;
                Debug.Log("ボタンセルの位置調整が完了");

                // Font scene id for the list texts: the content case number plus RESULT_REV_ID.
                // WRITEWORDS overrides it with its own value further down.
                pattrn = (int)PlayData.Instance.PlayGameInfo.isOrgCase + RESULT_REV_ID;

                Debug.Log("コンテンツ区分ごとの処理: 区分: " + PlayData.Instance.PlayGameInfo.isOrgCase);
                switch (PlayData.Instance.PlayGameInfo.isOrgCase)
                {
                    //イントロダクション・シミュレーション
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    {
                        // Each band is a 30-pixel label image followed by a background whose
                        // height is set once its texts are measured.
                        CreatePanelImage(ResultPanelBase, "Answer_Icon", "g_r_l_ans_00", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Answer_Back1 = CreatePanelImage(true, ResultPanelBase, "Answer_Back", "g_r_l_base_01", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testEn = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                        var EnText = CreatePanelText(true, Image_Answer_Back1.rectTransform, "Answer_Text_En", testEn, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        // Answer texts get a dark colour and an outline in the same colour, offset
                        // by half a pixel.
                        EnText.color = new Color32(68, 53, 53, 255);
                        var zx1 = EnText.gameObject.AddComponent<Outline>();
                        zx1.effectColor = EnText.color;
                        zx1.effectDistance = new Vector2(0.5f, -0.5f);
                        // The background is set to 682 by 67 before measuring, and its final size
                        // is applied once detaHeight is known.
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        // The text height becomes its preferredHeight at a width of 682, and the
                        // text is centred 4 pixels below the top of the band.
                        EnText.rectTransform.sizeDelta = new Vector2(682, EnText.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText.rectTransform.sizeDelta.y)
                            );
                        // detaHeight sums text heights plus gaps. For an English text 40 high and
                        // a Japanese text 30 high it becomes 40 + 4 + 30 + 30 = 104.
                        detaHeight += EnText.rectTransform.sizeDelta.y + 4;
                        //詳細
                        var testJP = PlayData.Instance.GameResult.orgPlayError[i].answerJp;
                        var JPText = CreatePanelText(true, Image_Answer_Back1.rectTransform, "Answer_Text_Jp", testJP, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(JPText, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_JPN);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        JPText.rectTransform.sizeDelta = new Vector2(682, JPText.preferredHeight);
                        // The Japanese text sits 14 pixels below the English one.
                        InterfaceRectTransform.SetType(
                            JPText.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(detaHeight + 14 + JPText.rectTransform.sizeDelta.y / 2))), new Vector2(682, JPText.rectTransform.sizeDelta.y)
                            );
                        detaHeight += JPText.rectTransform.sizeDelta.y + 30;

                        // The background is centred at height - detaHeight / 2 + 15 with the
                        // measured height, so with height -69 and detaHeight 104 its centre lands
                        // at -106.
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;

                        // The second band repeats this layout with the entry's errorEn and errorJp
                        // on a different background.
                        CreatePanelImage(ResultPanelBase, "YourAnswer_Icon", "g_r_l_ans_01", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Answer_Back2 = CreatePanelImage(true, ResultPanelBase, "YourAnswer_Back", "g_r_l_base_00", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testEn2 = PlayData.Instance.GameResult.orgPlayError[i].errorEn;
                        var EnText2 = CreatePanelText(true, Image_Answer_Back2.rectTransform, "YourAnswer_Text_En", testEn2, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText2, pattrn, Font_Ctr.LOC_RESULT_REV_YOUR_ANSWER_TEXT_ENG);
                        EnText2.color = new Color32(68, 53, 53, 255);
                        var zx2 = EnText2.gameObject.AddComponent<Outline>();
                        zx2.effectColor = EnText2.color;
                        zx2.effectDistance = new Vector2(0.5f, -0.5f);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        EnText2.rectTransform.sizeDelta = new Vector2(682, EnText2.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText2.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText2.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText2.rectTransform.sizeDelta.y + 4;
                        //詳細
                        var testJP2 = PlayData.Instance.GameResult.orgPlayError[i].errorJp;
                        var JPText2 = CreatePanelText(true, Image_Answer_Back2.rectTransform, "YourAnswer_Text_Jp", testJP2, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(JPText2, pattrn, Font_Ctr.LOC_RESULT_REV_YOUR_ANSWER_TEXT_JPN);
                        JPText2.color = new Color32(68, 53, 53, 255);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        JPText2.rectTransform.sizeDelta = new Vector2(682, JPText2.preferredHeight);
                        InterfaceRectTransform.SetType(
                            JPText2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(detaHeight + 14 + JPText2.rectTransform.sizeDelta.y / 2))), new Vector2(682, JPText2.rectTransform.sizeDelta.y)
                            );
                        detaHeight += JPText2.rectTransform.sizeDelta.y + 30;

                        InterfaceRectTransform.SetType(
                            Image_Answer_Back2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;
                        break;
                    }
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:

                        // The quiz-type cases show only the correct-answer band, with slightly
                        // narrower texts.
                        CreatePanelImage(ResultPanelBase, "Answer_Icon", "g_r_l_ans_00", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Answer_Back = CreatePanelImage(true, ResultPanelBase, "Answer_Back", "g_r_l_base_02", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var test = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                        var EnText_1 = CreatePanelText(true, Image_Answer_Back.rectTransform, "Answer_Text_En", test, new Vector2(-14, 0), new Vector2(652, 67));
                        SetFontStatus(EnText_1, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        EnText_1.color = new Color32(68, 53, 53, 255);
                        var zx3 = EnText_1.gameObject.AddComponent<Outline>();
                        zx3.effectColor = EnText_1.color;
                        zx3.effectDistance = new Vector2(0.5f, -0.5f);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        EnText_1.rectTransform.sizeDelta = new Vector2(682, EnText_1.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText_1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-2, -(EnText_1.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(652, EnText_1.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText_1.rectTransform.sizeDelta.y + 4;
                        //詳細
                        var test2 = PlayData.Instance.GameResult.orgPlayError[i].answerJp;
                        var JPText_1 = CreatePanelText(true, Image_Answer_Back.rectTransform, "Answer_Text_Jp", test2, new Vector2(-14, 0), new Vector2(660, 67));
                        SetFontStatus(JPText_1, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_JPN);
                        JPText_1.color = new Color32(68, 53, 53, 255);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        JPText_1.rectTransform.sizeDelta = new Vector2(682, JPText_1.preferredHeight);
                        InterfaceRectTransform.SetType(
                            JPText_1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(3, -(detaHeight + 14 + JPText_1.rectTransform.sizeDelta.y / 2))), new Vector2(660, JPText_1.rectTransform.sizeDelta.y)
                            );
                        detaHeight += JPText_1.rectTransform.sizeDelta.y + 30;

                        InterfaceRectTransform.SetType(
                            Image_Answer_Back.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;

                        break;
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                        // In Solvitra play the row is filled from orgPlayRecord, and break skips
                        // the built-in bands, so this entry's ResultPanelBase keeps only its
                        // header row.
                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            //エンビジョン用リザルトを配置
                            GameObject envResult = Instantiate(m_envResultPrefab);
                            // Solvitra rows go into their own content instead of ResultPanelBase.
                            // orgPlayRecord is indexed with the orgPlayError index, so it needs at
                            // least as many entries.
                            envResult.transform.SetParent(m_envParentContent.transform);
                            envResult.transform.localScale = new Vector3(1, 1, 1);
                            // Moves the ScrollRect two levels above the content to its bottom end,
                            // 0, after each row is added.
                            m_envParentContent.transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
                            // Rows are labelled by position, so the first row reads 問1.
                            envResult.transform.Find("Node/center/JPText/question/questionText").gameObject.GetComponent<Text>().text = string.Format("問{0}", i + 1);
                            Image envJudgImage = envResult.transform.Find("Node/center/JPText/question/answer").gameObject.GetComponent<Image>();
                            // correctIncorrectFlag is converted with Convert.ToBoolean, and true
                            // picks sprite 0, the correct-answer mark.
                            if (System.Convert.ToBoolean(PlayData.Instance.GameResult.orgPlayRecord[i].correctIncorrectFlag))
                            {
                                envJudgImage.sprite = m_envJudgSprite[0];
                            }
                            else
                            {
                                envJudgImage.sprite = m_envJudgSprite[1];
                            }
                            envResult.transform.Find("Node/center/JPText/ScentenceJP").gameObject.GetComponent<Text>().text = PlayData.Instance.GameResult.orgPlayRecord[i].questionText;
                            envResult.transform.Find("Node/center/CorrectENText/correctEN").gameObject.GetComponent<Text>().text = PlayData.Instance.GameResult.orgPlayRecord[i].correctText;
                            envResult.transform.Find("Node/center/AnswerENText/answerEN").gameObject.GetComponent<Text>().text = PlayData.Instance.GameResult.orgPlayRecord[i].answerText;
                            break;
                        }

                        //問題
                        detaHeight = 0;
                        // Without Solvitra, the scramble panel has three bands: the question from
                        // answerJp, the correct answer from answerEn, and the player's answer with
                        // a judge column.
                        CreatePanelImage(ResultPanelBase, "Question_Icon", "g_r_l_ans_02", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Question_Back3 = CreatePanelImage(true, ResultPanelBase, "Question_Back", "g_r_l_base_01", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testJP_3 = PlayData.Instance.GameResult.orgPlayError[i].answerJp;
                        var JPText_3 = CreatePanelText(true, Image_Question_Back3.rectTransform, "Question_Text_Jp", testJP_3, new Vector2(-24, 0), new Vector2(662, 67));
                        SetFontStatus(JPText_3, pattrn, Font_Ctr.LOC_RESULT_REV_QUESTION_TEXT_ENG);
                        JPText_3.color = new Color32(68, 53, 53, 255);
                        var zx_3q = JPText_3.gameObject.AddComponent<Outline>();
                        zx_3q.effectColor = JPText_3.color;
                        zx_3q.effectDistance = new Vector2(0.5f, -0.5f);
                        InterfaceRectTransform.SetType(
                            Image_Question_Back3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        JPText_3.rectTransform.sizeDelta = new Vector2(662, JPText_3.preferredHeight);
                        InterfaceRectTransform.SetType(
                            JPText_3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(4, -(JPText_3.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(662, JPText_3.rectTransform.sizeDelta.y)
                            );
                        detaHeight += JPText_3.rectTransform.sizeDelta.y + 4;
                        // Single-text bands get 10 extra pixels of bottom margin.
                        detaHeight += 10;

                        InterfaceRectTransform.SetType(
                            Image_Question_Back3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;

                        //正解
                        CreatePanelImage(ResultPanelBase, "Answer_Icon", "g_r_l_ans_00", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Answer_Back3 = CreatePanelImage(true, ResultPanelBase, "Answer_Back", "g_r_l_base_00", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testEn_3 = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                        var EnText_3 = CreatePanelText(true, Image_Answer_Back3.rectTransform, "Answer_Text", testEn_3, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText_3, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        EnText_3.color = new Color32(68, 53, 53, 255);
                        var zx_3a = EnText_3.gameObject.AddComponent<Outline>();
                        zx_3a.effectColor = EnText_3.color;
                        zx_3a.effectDistance = new Vector2(0.5f, -0.5f);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        EnText_3.rectTransform.sizeDelta = new Vector2(682, EnText_3.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText_3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText_3.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText_3.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText_3.rectTransform.sizeDelta.y + 4;
                        detaHeight += 10;

                        InterfaceRectTransform.SetType(
                            Image_Answer_Back3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;

                        //あなたの答え
                        CreatePanelImage(ResultPanelBase, "YourAnswer_Icon", "g_r_l_ans_01", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Sliced);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_YourAnswer_Back3 = CreatePanelImage(true, ResultPanelBase, "YourAnswer_Back", "g_r_l_base_02", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        // The player's-answer band shows isString.
                        var testYour_3 = PlayData.Instance.GameResult.orgPlayError[i].isString;
                        var YourText_3 = CreatePanelText(true, Image_YourAnswer_Back3.rectTransform, "YourAnswer_Text", testYour_3, new Vector2(-51, 0), new Vector2(607, 67));
                        SetFontStatus(YourText_3, pattrn, Font_Ctr.LOC_RESULT_REV_YOUR_ANSWER_TEXT_JPN);
                        YourText_3.color = new Color32(68, 53, 53, 255);
                        var zx_3y = YourText_3.gameObject.AddComponent<Outline>();
                        zx_3y.effectColor = YourText_3.color;
                        zx_3y.effectDistance = new Vector2(0.5f, -0.5f);
                        YourText_3.rectTransform.sizeDelta = new Vector2(607, YourText_3.preferredHeight);
                        InterfaceRectTransform.SetType(
                            YourText_3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-23, -(YourText_3.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(607, YourText_3.rectTransform.sizeDelta.y)
                            );
                        detaHeight += YourText_3.rectTransform.sizeDelta.y + 4;
                        YourText_3.alignment = TextAnchor.MiddleLeft;
                        YourText_3.color = new Color32(68, 53, 53, 255);
                        var zx_3z = YourText_3.gameObject.AddComponent<Outline>();
                        zx_3z.effectColor = YourText_3.color;
                        zx_3z.effectDistance = new Vector2(0.5f, -0.5f);
                        YourText_3.rectTransform.sizeDelta = new Vector2(592, YourText_3.preferredHeight);
                        InterfaceRectTransform.SetType(
                            YourText_3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-31, -(YourText_3.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(592, YourText_3.rectTransform.sizeDelta.y)
                            );
                        detaHeight += YourText_3.rectTransform.sizeDelta.y + 4;
                        YourText_3.alignment = TextAnchor.MiddleLeft;

                        // The judge column is 75 by 111 at x 288.5, with its label image 30 pixels
                        // above the player's-answer band.
                        var judgeImage_3 = CreatePanelImage(true, ResultPanelBase, "Judge_Back", "g_r_l_base_00", new Vector2(288.5f, height + 30 - 37 - 4), new Vector2(75, 111), Image.Type.Sliced);
                        CreatePanelImage(ResultPanelBase, "Judge_Icon", "g_r_l_ans_03", new Vector2(288.5f, height + 30), new Vector2(71, 30), Image.Type.Sliced);
                        if (PlayData.Instance.GameResult.orgPlayError[i].crrect)
                        {
                            CreatePanelImage(true, judgeImage_3.rectTransform, "Judge_Mark", "g_r_l_ans_04",
                                Vector2.zero, Vector2.one * 48, Image.Type.Sliced, InterfaceRectTransformType.MiddleCenter);
                            // A correct entry shows its time capped at 99.99. Below the cap, 0.005
                            // is added before formatting with two decimals, so 3.454 becomes 3.459
                            // and shows 3.46.
                            var clearTime_3 = PlayData.Instance.GameResult.orgPlayError[i].time;
                            if (clearTime_3 > CLEAR_TIME_LIMIT) clearTime_3 = CLEAR_TIME_LIMIT; else clearTime_3 = clearTime_3 + 0.005f;
                            var clearTimeText_3 = CreatePanelText(true, judgeImage_3.rectTransform, "Judge_Text", clearTime_3.ToString("f2"), new Vector2(0, -40), new Vector2(75, 100));
                            SetFontStatus(clearTimeText_3, pattrn, Font_Ctr.LOC_RESULT_REV_CLEAR_TIME, TextAnchor.MiddleCenter, VerticalWrapMode.Truncate);
                        }
                        else
                        {
                            // A wrong entry shows only the other mark, 15 pixels lower, with no
                            // time.
                            CreatePanelImage(true, judgeImage_3.rectTransform, "Judge_Mark", "g_r_l_ans_05",
                                new Vector2(0, -15), Vector2.one * 48, Image.Type.Sliced, InterfaceRectTransformType.MiddleCenter);
                        }
                        // The band is at least 81 pixels high.
                        if (detaHeight < 81)
                        {
                            detaHeight = 81;
                        }
                        InterfaceRectTransform.SetType(
                            Image_YourAnswer_Back3.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                        );
                        height -= detaHeight;

                        break;
                    // PHONICSFESTIVAL draws one answer band without a label, and the background is
                    // made the first sibling so it renders behind the panel's other children.
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
                        detaHeight = 0;
                        Image Image_Panel_Back4 = CreatePanelImage(true, ResultPanelBase, "PanelBack", "g_r_l_base_00", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        Image_Panel_Back4.rectTransform.SetAsFirstSibling();
                        var testEn_4 = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                        var EnText_4 = CreatePanelText(true, Image_Panel_Back4.rectTransform, "Answer_Text_En", testEn_4, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText_4, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        EnText_4.color = new Color32(68, 53, 53, 255);
                        var zx_4 = EnText_4.gameObject.AddComponent<Outline>();
                        zx_4.effectColor = EnText_4.color;
                        zx_4.effectDistance = new Vector2(0.5f, -0.5f);
                        EnText_4.rectTransform.sizeDelta = new Vector2(682, EnText_4.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText_4.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText_4.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText_4.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText_4.rectTransform.sizeDelta.y + 4;
                        //詳細
                        var testJP_4 = PlayData.Instance.GameResult.orgPlayError[i].answerJp;
                        var JPText_4 = CreatePanelText(true, Image_Panel_Back4.rectTransform, "Answer_Text_Jp", testJP_4, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(JPText_4, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_JPN);
                        JPText_4.color = new Color32(68, 53, 53, 255);
                        InterfaceRectTransform.SetType(
                            Image_Panel_Back4.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                            );
                        JPText_4.rectTransform.sizeDelta = new Vector2(682, JPText_4.preferredHeight);
                        InterfaceRectTransform.SetType(
                            JPText_4.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(detaHeight + 14 + JPText_4.rectTransform.sizeDelta.y / 2))), new Vector2(682, JPText_4.rectTransform.sizeDelta.y)
                            );
                        detaHeight += JPText_4.rectTransform.sizeDelta.y + 30;

                        InterfaceRectTransform.SetType(
                            Image_Panel_Back4.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;
                        break;
                    // GIVEEXAMPLE adds no bands, so its panel keeps only the header row.
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
                        break;
                    // The LIGHTNING panel has a question band from isString and an answer band
                    // from answerEn with the judge column, laid out like the scramble panel.
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNINGPICTURE:
                    {
                        //Band2
                        CreatePanelImage(ResultPanelBase, "Question_Icon", "g_r_l_ans_02", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        Image Image_Answer_Back2 = CreatePanelImage(true, ResultPanelBase, "Question_Back", "g_r_l_base_01", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        // An empty or null isString shows "SOUND ONLY" as the question.
                        var testEn = string.IsNullOrEmpty(PlayData.Instance.GameResult.orgPlayError[i].isString) ? "SOUND ONLY" : PlayData.Instance.GameResult.orgPlayError[i].isString;
                        var EnText = CreatePanelText(true, Image_Answer_Back2.rectTransform, "Question_Text", testEn, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText, pattrn, Font_Ctr.LOC_RESULT_REV_QUESTION_TEXT_ENG);
                        EnText.color = new Color32(68, 53, 53, 255);
                        var zx2 = EnText.gameObject.AddComponent<Outline>();
                        zx2.effectColor = EnText.color;
                        zx2.effectDistance = new Vector2(0.5f, -0.5f);
                        EnText.rectTransform.sizeDelta = new Vector2(682, EnText.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText.rectTransform.sizeDelta.y + 4;
                        detaHeight += 10;

                        Debug.Log("背景高さ: " + height + ", テクスチャ: " + detaHeight);
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                            );
                        height -= detaHeight;

                        //Band1
                        CreatePanelImage(ResultPanelBase, "Answer_Icon", "g_r_l_ans_00", new Vector2(-20, height), new Vector2(696, 30), Image.Type.Simple);
                        height -= 30;
                        detaHeight = 0;
                        // The answer band leaves room on the right for the judge column, so its
                        // text is 592 wide at x -31.
                        Image Image_Answer_Back1 = CreatePanelImage(true, ResultPanelBase, "Answer_Back", "g_r_l_base_02", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testEn2 = PlayData.Instance.GameResult.orgPlayError[i].answerEn;
                        var EnText2 = CreatePanelText(true, Image_Answer_Back1.rectTransform, "Answer_Text", testEn2, new Vector2(-31, -(Image_Answer_Back1.rectTransform.sizeDelta.y / 2 + 4)), new Vector2(592, Image_Answer_Back1.rectTransform.sizeDelta.y));
                        SetFontStatus(EnText2, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        EnText2.color = new Color32(68, 53, 53, 255);
                        var zx1 = EnText2.gameObject.AddComponent<Outline>();
                        zx1.effectColor = EnText2.color;
                        zx1.effectDistance = new Vector2(0.5f, -0.5f);
                        EnText2.rectTransform.sizeDelta = new Vector2(592, EnText2.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText2.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-31, -(EnText2.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(592, EnText2.rectTransform.sizeDelta.y)
                            );
                        detaHeight += EnText2.rectTransform.sizeDelta.y + 4;

                        // The judge column and the time rule match the scramble panel: a correct
                        // entry shows a time capped at 99.99, with 0.005 added otherwise.
                        var dayImage = CreatePanelImage(true, ResultPanelBase, "Judge_Back", "g_r_l_base_00", new Vector2(288.5f, height + 30 - 37 - 4), new Vector2(75, 111), Image.Type.Sliced);
                        CreatePanelImage(ResultPanelBase, "Judge_Icon", "g_r_l_ans_03", new Vector2(288.5f, height + 30), new Vector2(71, 30), Image.Type.Sliced);
                        //正解数
                        //time
                        if (PlayData.Instance.GameResult.orgPlayError[i].crrect)
                        {
                            CreatePanelImage(true, dayImage.rectTransform, "Judge_Mark", "g_r_l_ans_04",
                                Vector2.zero, Vector2.one * 48, Image.Type.Sliced, InterfaceRectTransformType.MiddleCenter);
                            var clearTimed = PlayData.Instance.GameResult.orgPlayError[i].time;
                            if (clearTimed > CLEAR_TIME_LIMIT) clearTimed = CLEAR_TIME_LIMIT; else clearTimed = clearTimed + 0.005f;
                            var clearTimeText = CreatePanelText(true, dayImage.rectTransform, "Judge_Text", clearTimed.ToString("f2"), new Vector2(0, -40), new Vector2(75, 100));
                            SetFontStatus(clearTimeText, pattrn, Font_Ctr.LOC_RESULT_REV_CLEAR_TIME, TextAnchor.MiddleCenter, VerticalWrapMode.Truncate);
                        }
                        else
                        {
                            CreatePanelImage(true, dayImage.rectTransform, "Judge_Mark", "g_r_l_ans_05",
                                new Vector2(0, -15), Vector2.one * 48, Image.Type.Sliced, InterfaceRectTransformType.MiddleCenter);
                        }
                        if (detaHeight < 81)
                        {
                            detaHeight = 81;
                        }
                        InterfaceRectTransform.SetType(
                            Image_Answer_Back1.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                        );
                        Debug.Log("Answer_Back 最終サイズ: " + height + " - " + detaHeight + " / 2 + 15");
                        height -= detaHeight;

                        break; 
                    }
                    //WriteWord
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS:

                        //Band1
                        var indata = PlayData.Instance.GameResult.orgPlayError[i];
                        pattrn = 3403; //ID指定していてもダメだったので強引な仕様の変更をしました
                        // WRITEWORDS first draws an answer band with answerEn and answerJp, then
                        // the area of letter images.
                        var writeWordsImage = CreatePanelImage(true, ResultPanelBase, "Answer_Back", "g_r_l_base_00", new Vector2(-20, height - 40), new Vector2(696, 120), Image.Type.Sliced);
                        var testEn_10 = indata.answerEn;
                        var EnText_10 = CreatePanelText(true, writeWordsImage.rectTransform, "Answer_Text_En", testEn_10, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(EnText_10, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_ENG);
                        EnText_10.color = new Color32(68, 53, 53, 255);
                        var zx_10 = EnText_10.gameObject.AddComponent<Outline>();
                        zx_10.effectColor = EnText_10.color;
                        zx_10.effectDistance = new Vector2(0.5f, -0.5f);
                        InterfaceRectTransform.SetType(
                            writeWordsImage.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                        );
                        EnText_10.rectTransform.sizeDelta = new Vector2(682, EnText_10.preferredHeight);
                        InterfaceRectTransform.SetType(
                            EnText_10.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(EnText_10.rectTransform.sizeDelta.y / 2 + 4))), new Vector2(682, EnText_10.rectTransform.sizeDelta.y)
                        );
                        detaHeight += EnText_10.rectTransform.sizeDelta.y + 4;
                        //詳細
                        var testJP_10 = indata.answerJp;
                        var JPText_10 = CreatePanelText(true, writeWordsImage.rectTransform, "Answer_Text_Jp", testJP_10, new Vector2(-14, 0), new Vector2(682, 67));
                        SetFontStatus(JPText_10, pattrn, Font_Ctr.LOC_RESULT_REV_ANSWER_TEXT_JPN);
                        InterfaceRectTransform.SetType(
                            writeWordsImage.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-14, 0)), new Vector2(682, 67)
                        );
                        JPText_10.rectTransform.sizeDelta = new Vector2(682, JPText_10.preferredHeight);
                        InterfaceRectTransform.SetType(
                            JPText_10.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(14, -(detaHeight + 14 + JPText_10.rectTransform.sizeDelta.y / 2))), new Vector2(682, JPText_10.rectTransform.sizeDelta.y)
                        );
                        detaHeight += JPText_10.rectTransform.sizeDelta.y + 30;

                        InterfaceRectTransform.SetType(
                            writeWordsImage.rectTransform, InterfaceRectTransformType.UpperCenter,
                            (new Vector2(-20, height - detaHeight / 2 + 15)), new Vector2(696, detaHeight)
                        );
                        height -= detaHeight;

                        // 90 pixels are reserved before the letter area, and 80 more are taken
                        // below it after the letters.
                        height -= 90;

                        //文字の分解
                        writeWordsImage = InterfaceUI.CreateImage(ResultPanelBase, "WriteWord_Area", "Textures/writewords/base_white");
                        // writeWordsImage now refers to the white letter area, whose RectTransform
                        // becomes the parent of every letter image.
                        writeWordsImage.raycastTarget = false;
                        writeWordsImage.type = Image.Type.Simple; //iPhone対応のため
                        // Answers of 12 or more characters get an 860-wide area scaled to 0.8,
                        // which is 688 pixels on screen.
                        InterfaceRectTransform.SetType(
                            writeWordsImage.rectTransform, InterfaceRectTransformType.UpperCenter,
                            new Vector2(-20, height), new Vector2(indata.answerEn.Length >= 12 ? 860 : 696, 169)
                        );
                        if (indata.answerEn.Length >= 12)
                        {
                            writeWordsImage.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                        }

                        //正解画像貼り付け
                        var tmpRt = writeWordsImage.rectTransform;
                        var moji_str = indata.answerEn;
                        float CellWidth = 0;
                        // CellWidth is the x of the next letter. nowNextWidth remembers the
                        // previous advance, and marginFlg marks that this advance differed from
                        // mojiWidthBase.
                        int nowWidth = 0, nextWidth = 0, nowNextWidth = 0, resWidth = 0;
                        bool marginFlg = false;
                        // Each character gets its sample texture as a sprite pivoted at its left
                        // middle, scaled by a fixed factor and placed at CellWidth.
                        for (int l = 0; l < moji_str.Length; l++)//文字数分分解
                        {
                            var testMark = moji_str[l];
                            // Each character must have a sample texture, because its width and
                            // height set both the sprite rect and the scaled image size.
                            var correctTexture = (Texture2D)DataManager.Instance.GetWriteWordsSampleTexture(testMark);
                            var correctSprite = Sprite.Create(correctTexture, new Rect(0, 0, correctTexture.width, correctTexture.height), new Vector2(0f, 0.5f));
                            var correctImage = InterfaceUI.CreateImage(tmpRt, "sampleAlphabet" + l, correctSprite,
                                InterfaceRectTransformType.MiddleLeft, new Vector2(CellWidth, 2), new Vector2(correctTexture.width * 0.27586207f, correctTexture.height * 0.27586207f));

                            //WordsGame WriteWord.cs準拠、横位置調整を行う
                            if ((l + 1) < moji_str.Length)
                            {
                                // The advance after each letter except the last comes from the
                                // width table. It is normally mojiWidthBase, but a candidate width
                                // val1 that differs from the base is used instead and sets
                                // marginFlg. On the next letter, if val1 equals the base again,
                                // the previous advance is repeated, except at index 1.
                                var test2_10 = moji_str[l + 1];
                                nowWidth = WriteWordButtonController.mojiWidthDic[testMark.ToString()];
                                nextWidth = WriteWordButtonController.mojiWidthDic[test2_10.ToString()];
                                resWidth = WriteWordButtonController.mojiWidthBase;

                                if (marginFlg)
                                {
                                    if (l != 1)
                                    {
                                        resWidth = nowNextWidth;
                                    }
                                    //マージン消去
                                    marginFlg = false;
                                }

                                // For the first letter, val1 is the next letter's width when the
                                // base is larger than it, and the first letter's own width
                                // otherwise. Later letters always use the next letter's width.
                                // With base 100 and widths 100, 100, 80, 100 the advances are 100,
                                // 80 and 80 before scaling.
                                var val1 = (l == 0) ? (WriteWordButtonController.mojiWidthBase > nextWidth ? nextWidth : nowWidth) : nextWidth;
                                if (val1 > WriteWordButtonController.mojiWidthBase)
                                {
                                    resWidth = val1;
                                    marginFlg = true;
                                }
                                else if (val1 < WriteWordButtonController.mojiWidthBase)
                                {
                                    resWidth = val1;
                                    marginFlg = true;
                                }

                                CellWidth += (resWidth) * 0.27586207f;
                                nowNextWidth = resWidth;
                            }
                            // letswriteAnswerInfo is indexed by character position, so it needs
                            // one entry per character of answerEn. A skipped letter is drawn red
                            // and gets no mark, and any other letter is drawn black with the
                            // hanamaru image 85 pixels above it.
                            if (indata.letswriteAnswerInfo[l].skip == false)
                            {
                                correctImage.color = Color.black;
                            }
                            else
                            {
                                //スキップの場合は赤
                                correctImage.color = Color.red;
                            }
                            correctImage.rectTransform.pivot = new Vector2(0f, 0.5f);

                            if (indata.letswriteAnswerInfo[l].skip == false)
                            {
                                var hanamaru = InterfaceUI.CreateImage(correctImage.rectTransform, "GJMark", "Textures/writewords/hanamaru");
                                hanamaru.raycastTarget = false;
                                hanamaru.type = Image.Type.Simple; //iPhone対応のため
                                InterfaceRectTransform.SetType(
                                    hanamaru.rectTransform, InterfaceRectTransformType.MiddleCenter,
                                    (new Vector2(0, 85)), new Vector2(50, 40)
                                     );
                            }
                        }

                        height -= 80;

                        break;

                    default:
                        break;
                }
                // The panel's final height is -height, the distance from its top to the bottom of
                // the last band, and the layout group stacks it under the previous panel.
                InterfaceRectTransform.SetType(ResultPanelBase, InterfaceRectTransformType.UpperLeft,
                        new Vector2(0, 0), new Vector2(696, -height));

                // A voice button is added only when voice playback applies to the case and this
                // entry has VoiceText.
                if (isMakeCheckVoiceBtn && !string.IsNullOrEmpty(PlayData.Instance.GameResult.orgPlayError[i].VoiceText))
                {
                    //ボタン表示
                    GameObject playVoiceBtn = Instantiate(prefab);
                    // The new clone has no parent yet, so this sets its local position, which
                    // SetParent with worldPositionStays false keeps.
                    playVoiceBtn.transform.position = new Vector3(650,-34, 0);
                    playVoiceBtn.transform.SetParent(ResultPanelBase, false);

                    // idx copies the loop index because a C# for-loop variable is shared by all
                    // iterations, and without the copy every listener would see the final i. The
                    // listener reads the entry from PlayData when clicked.
                    int idx = i;
                    LayoutUGUIButton layoutUGUIButton = playVoiceBtn.GetComponentInChildren<LayoutUGUIButton>();
                    //お手本再生
                    layoutUGUIButton.onClick.AddListener(() => ModelPlayButton_OnClick(PlayData.Instance.GameResult.orgPlayError[idx]));
                    listVoicePlayBtn.Add(layoutUGUIButton);
                }
            }

            ((AbsoluteLayout)m_returnButtons.View).StartAllAnimGoStop("06");
            // After the list, the closing buttons appear, with the same next-lesson rule as in
            // EntryPage.
            m_root.StartAllAnimGoStop("go_in_k02", "st_stop_k02");
            m_retryButton.View.enabled = true;
            m_nextQuestButton.View.enabled = true;
            if (PlayData.Instance.isOrganizationLessonLists == null)
            {
                //null = アイテム全部終わった
                m_nextQuestButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
            else if (PlayData.Instance.isOrganizationCount + 1 >= PlayData.Instance.isOrganizationLessonLists.contens.Count)
            {
                //コンテンツ全部終わった
                m_nextQuestButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            }

            // Releases the lock taken by NextButton_OnClick. The Solvitra start path reaches this
            // too without having set it.
            isTap = false;
        }

        /// <summary>
        /// The two overloads differ only in returning the Image, and the bool parameter just
        /// selects that overload without being read. The image comes from IMAGE_PATH plus
        /// imageName, ignores raycasts, and is anchored by anchorType at pos with size.
        /// </summary>
        public void CreatePanelImage(RectTransform baseObject, string objName, string imageName, Vector2 pos, Vector2 size, Image.Type imageType = Image.Type.Simple, InterfaceRectTransformType anchorType = InterfaceRectTransformType.UpperCenter)
        {
            var image = InterfaceUI.CreateImage(baseObject, objName, IMAGE_PATH + imageName);
            image.raycastTarget = false;
            image.type = imageType;
            InterfaceRectTransform.SetType(image.rectTransform, anchorType, pos, size);
        }

        public Image CreatePanelImage(bool getData, RectTransform baseObject, string objName, string imageName, Vector2 pos, Vector2 size, Image.Type imageType = Image.Type.Simple, InterfaceRectTransformType anchorType = InterfaceRectTransformType.UpperCenter)
        {
            var image = InterfaceUI.CreateImage(baseObject, objName, IMAGE_PATH + imageName);
            image.raycastTarget = false;
            image.type = imageType;
            InterfaceRectTransform.SetType(image.rectTransform, anchorType, pos, size);
            return image;
        }

        /// <summary>
        /// Text counterparts of the image helpers: the text is anchored middle-centre, and the bool
        /// overload returns it so callers can measure and restyle it.
        /// </summary>
        public void CreatePanelText(RectTransform baseObject, string objName, string textkey, Vector2 pos, Vector2 size)
        {
            InterfaceRectTransform.SetType(InterfaceUI.CreateText(baseObject, objName, textkey).rectTransform, InterfaceRectTransformType.MiddleCenter, pos, size);
        }

        public Text CreatePanelText(bool gaetData, RectTransform baseObject, string objName, string textkey, Vector2 pos, Vector2 size)
        {
            Text text =  InterfaceUI.CreateText(baseObject, objName, textkey);
            InterfaceRectTransform.SetType(text.rectTransform, InterfaceRectTransformType.MiddleCenter, pos, size);
            return text;
        }

        /// <summary>
        /// Sets alignment and vertical overflow before Font_Ctr applies its font parameters. The
        /// defaults are left-middle alignment with overflow, and the judge times pass centred
        /// alignment with truncation.
        /// </summary>
        private void SetFontStatus(
            Text text,
            int sceneID,
            int locationID,
            TextAnchor alignment = TextAnchor.MiddleLeft,
            VerticalWrapMode wrapMode = VerticalWrapMode.Overflow)
        {

            text.alignment = alignment;
            text.verticalOverflow = wrapMode;

            Font_Ctr.Instance.SetFontParam(text, sceneID, locationID, Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// Retry passes isOrganizationCount, so RetryButton reopens the popup of the current
        /// lesson.
        /// </summary>
        public void RetryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!isTap)
            {
                isTap = true;

                StartCoroutine(RetryButton(PlayData.Instance.isOrganizationCount));
            }
        }

        /// <summary>
        /// Passes the following index, and RetryButton opens nothing when that index is past the
        /// end of the list.
        /// </summary>
        public void NextQuestionButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!isTap)
            {
                isTap = true;

                StartCoroutine(RetryButton(PlayData.Instance.isOrganizationCount + 1));
            }
        }

        /// <summary>
        /// Opens the detail popup for lesson cnt. Retry passes the current index and Next passes
        /// the following one. An index beyond the list, or a null list, opens nothing.
        /// </summary>
        private IEnumerator RetryButton(int cnt)
        {

            yield return null;

            if (PlayData.Instance.isOrganizationLessonLists != null && cnt < PlayData.Instance.isOrganizationLessonLists.contens.Count)
            {
                // The popup receives the lesson entry at cnt, isOrgChild, the index itself and a
                // null last argument.
                PopupManager.GetPopupQuestDetailGroup(PlayData.Instance.isOrganizationLessonLists.contens[cnt],
                    PlayData.Instance.isOrgChild, cnt, null);
            }

            yield return null;

            // isTap is released two frames after the tap, whether or not a popup opened.
            isTap = false;
        }

        /// <summary>
        /// The lock is never released here, because both paths leave the scene.
        /// </summary>
        public void FooterButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!isTap)
            {
                isTap = true;

                // Any result-effect debug setting other than non goes to the Debug scene without
                // unloading bundles.
                if (PlayData.Instance.isResultEffectDebug != PlayData.ResultEffect.non)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
                }
                else
                {
                    // Unloads the bundle kind that ResultPerform loaded for voice playback: the
                    // reading bundle for READING, and the SayIt bundle for the other voice-capable
                    // cases.
                    if (IsMakeCheckVoiceBtn())
                    {
                        switch (PlayData.Instance.PlayGameInfo.isOrgCase)
                        {
                            case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                                DataManager.Instance.UnLoadSpeachTrainingAssetBundleORG();
                                break;
                            default:
                                DataManager.Instance.UnloadSayItAssetBundle();
                                break;
                        }
                    }
                    PlayData.Instance.isPageTop = PlayData.Category.Non;
                    PlayData.Instance.isPageTopORG = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// お手本が再生できるものかを判定する
        /// </summary>
        /// <returns></returns>
        private bool IsMakeCheckVoiceBtn()
        {
            // The cases listed here return false and get neither voice buttons nor bundle loading.
            // Every other case, including Non, returns true.
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    return false;
            }
            return true;
        }
    }
}
