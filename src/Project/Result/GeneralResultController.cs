/*
 * Runs the result screen shown after a study session. Start wires the buttons, adds one API-data
 * component that matches the played category or training type, takes the StudyEnd record from
 * PlayData, and then starts EntryPage. EntryPage fills in the titles and the comment, and animates
 * one evaluation row per frame. It then plays the judgement effect and waits for it to finish
 * before it shows the return buttons (on a failed or no-grade result) or leaves the Next step.
 * Next runs ResultPerform: it swaps the layout to the reward view and animates the exp gauge
 * through GaugeUp, which may step through level-ups and open a level-up popup. Retry asks the API
 * component made in Start for fresh data and opens a detail popup, while the footer buttons leave
 * for Home.
 */
using BestHTTP.JSON;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Project.Common;
using Project.Home;
using UnityEngine.Networking;
using Newtonsoft.Json;
using static Project.Common.PlayData;

namespace Project.Result
{
    /// <summary>
    /// Every field marked SerializeField is set in the inspector. The is*ApiData fields are filled
    /// at runtime by Start, which creates at most one of them per screen, so the others stay null.
    /// </summary>
    public class GeneralResultController : PrefabObjectBase
    {
        //UI
        [SerializeField]
        public UguiInfoComponent m_subTitle;

        /// <summary>
        /// Shows frame "non" when m_studyEnd.lpt is 0. Otherwise it shows lpt - 1 as two digits, so
        /// lpt 3 gives "02". A Speaking Check role play hides it again with "non".
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_lptMode;

        /// <summary>
        /// Its View is cast to AbsoluteLayout in EntryPage. Frames "00", "02", "03" or "non" are
        /// chosen there from the category and the training type.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_middleTitle;
        /// <summary>
        /// Shows middleItem.orderNo + 100, so orderNo 5 is shown as 105. SayIt, MiniLesson and
        /// Speaking Check never set it.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_middleNo;
        [SerializeField]
        public Text m_middleNameText;

        /// <summary>
        /// In quests the frame comes from topicType: 1 gives "00", 2 gives "01", 3 and 4 both give
        /// "02". SayIt uses "03" and every other case uses "00".
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_smallTitleBg;
        [SerializeField]
        public UguiInfoComponent m_smallTitle;
        [SerializeField]
        public LayoutUGUINumber m_smallNo;
        [SerializeField]
        public Text m_smallNameText;

        /// <summary>
        /// Background frame for the evaluation block. It is chosen separately from the row set
        /// picked for m_fourEval, m_threeEval or m_correctEval.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_evalType;
        /// <summary>
        /// Row set used when talkEval is not 7, outside training and in role play.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_fourEval;
        /// <summary>
        /// Row set used when talkEval is 7, and always for SpeachTraining, MiniLesson and SayIt
        /// GiveExamples.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_threeEval;
        /// <summary>
        /// Row set for SayIt types other than GiveExamples, and for any training type not listed in
        /// EntryPage.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_correctEval;

        /// <summary>
        /// These two numbers are filled only while building row index 3, and only for training that
        /// is not role play.
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_questionNum;
        [SerializeField]
        public UguiInfoComponent m_correctNum;

        /// <summary>
        /// Background effect for the judgement. Judgement 1 uses frame "00", 2 uses "01", and 3 or
        /// any other value uses "02".
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_Effect;
        [SerializeField]
        public UguiInfoComponent m_perfectEffect;
        [SerializeField]
        public UguiInfoComponent m_completeEffect;
        [SerializeField]
        public UguiInfoComponent m_failedEffect;
        [SerializeField]
        public UguiInfoComponent m_noGradeEffect;

        /// <summary>
        /// Exp count, mark and bar are filled by ResultPerform after the Next button. m_expBar also
        /// gets a GaugeController added in Start.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_expCount;
        [SerializeField]
        public UguiInfoComponent m_expMark;
        /// <summary>
        /// Children whose ID does not contain "symbol" are the scale marks. They are turned on or
        /// off with the gauge value.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_expBar;

        /// <summary>
        /// Filled in ResultPerform from reward.pointNum or reward.itemNum, depending on
        /// reward.itemType.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_rewardCount;
        [SerializeField]
        public UguiInfoComponent m_rewardMark;
        /// <summary>
        /// Sprite comes from DataManager.GetThumbnail, using the reward's item type, item id and
        /// point type.
        /// </summary>
        [SerializeField]
        public ImageEx m_rewardIcon;
        [SerializeField]
        public UguiInfoComponent m_rewardEffect;

        /// <summary>
        /// Disabled in EntryPage when judgement is above 2, and also in result-effect debug mode.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_nextButton;
        [SerializeField]
        public UguiInfoComponent m_retryButton;

        /// <summary>
        /// Frame "06" is used for Training. Other categories use the category's int value as two
        /// digits. It is shown either at the end of EntryPage on a failed result or at the end of
        /// ResultPerform.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_returnButtons;
        [SerializeField]
        public UguiInfoComponent m_questTopButton;
        [SerializeField]
        public UguiInfoComponent m_trainingTopButton;
        [SerializeField]
        public UguiInfoComponent m_storyTopButton;
        [SerializeField]
        public UguiInfoComponent m_miniGameTopButton;
        [SerializeField]
        public UguiInfoComponent m_specialTopButton;

        [SerializeField]
        public Text m_commentJp;

        /// <summary>
        /// Only the field matching the current category is non-null. Each Reload coroutine reads
        /// the field that Start created for the same category.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Project.Home.QuestApiData isQuestApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.StoryApiData isStoryApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.MiniLessonApiData isMiniLessonApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.SayItApiData isSayItApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.SpkngTrApiData isSpkngTrApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.RoleplayApiData isRoleplayApiData;
        [UnityEngine.HideInInspector]
        public Project.Home.CollaborationApiData isCollaborationApiData;

        //ゲーム側で一時的に持たせておくパラメータ
        private GaugeController m_expGaugeCtrl;

        /// <summary>
        /// Reference taken once in Start from PlayData.Instance.StudyEnd. Every score, title name,
        /// exp and reward value on this screen is read through it.
        /// </summary>
        private StudyEnd m_studyEnd;

        /// <summary>
        /// Root layout of this prefab. Its go/st animations drive the move from the evaluation view
        /// to the reward view.
        /// </summary>
        private AbsoluteLayout m_root;

        /// <summary>
        /// Every assignment here has to happen before EntryPage starts at the end, because
        /// EntryPage and the later coroutines read m_studyEnd, m_root and m_expGaugeCtrl without
        /// checking them.
        /// </summary>
        private void Start()
        {
            // ゲージを引くために、マルチタップを無効にする
            Input.multiTouchEnabled = false;

            //ゲージコンポーネントを取得
            m_expGaugeCtrl = m_expBar.gameObject.AddComponent<GaugeController>();

            //レイアウト取得
            m_root = GetComponent<LayoutUGUIRuntime>().Layout.Root;

            //ボタン登録
            if (!PlayData.Instance.isQuestDebug)
            {
                // In normal play each button gets its own handler. The five footer buttons share
                // FooterButton_OnClick, which picks its target from PlayData rather than from
                // which button was pressed.
                m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextButton_OnClick);
                m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(RetryButton_OnClick);
                m_questTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);
                m_trainingTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);
                m_storyTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);
                m_miniGameTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);
                m_specialTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FooterButton_OnClick);
            }
            else
            {
                // In quest-debug mode every button, Next and Retry included, only loads the Debug
                // scene.
                m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_questTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_trainingTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_storyTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_miniGameTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
                m_specialTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReturnDebugMenu);
            }

            //インスタンスを確定
            if (PlayData.Instance.PlayGameInfo.category == Category.Quest)
            {
                // The component is added to this GameObject, so it lives as long as the result
                // screen.
                isQuestApiData = gameObject.AddComponent<QuestApiData>();
            }
            else if (PlayData.Instance.PlayGameInfo.category == Category.Story)
            {
                isStoryApiData = gameObject.AddComponent<StoryApiData>();
            }
            else if (PlayData.Instance.PlayGameInfo.category == Category.Training)
            {
                // Training uses SelectedTrainingType to choose here. A training type not named in
                // these branches gets no API component.
                if (PlayData.Instance.SelectedTrainingType == TrainingType.SayIt)
                {
                    isSayItApiData = gameObject.AddComponent<SayItApiData>();
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.SpeachTraining)
                {
                    isSpkngTrApiData = gameObject.AddComponent<SpkngTrApiData>();
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.MiniLesson)
                {
                    isMiniLessonApiData = gameObject.AddComponent<MiniLessonApiData>();
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.RolePlay)
                {
                    isRoleplayApiData = gameObject.AddComponent<RoleplayApiData>();
                }
            }
            else if (PlayData.Instance.PlayGameInfo.category == Category.Special)
            {
                // Special is served by CollaborationApiData, which ReloadSpecialTopic later uses.
                isCollaborationApiData = gameObject.AddComponent<CollaborationApiData>();
            }

            // Taken before EntryPage starts, which reads it straight away.
            m_studyEnd = PlayData.Instance.StudyEnd;

            // Runs as a coroutine because it yields between rows and waits for the judgement
            // animation.
            StartCoroutine(EntryPage());
        }
        //---

        public IEnumerator EntryPage()
        {
            //ヘッダー
            m_subTitle.View.StartAnimGoStop(((int)PlayData.Instance.PlayGameInfo.category).ToString("00"));

            //ハブ生
            if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training &&
                PlayData.Instance.PlayGameInfo.trainingInfo.trainingType == PlayData.TrainingType.RolePlay &&
                PlayData.Instance.PlayGameInfo.trainingInfo.rolePlayType == PlayData.RolePlayType.OPPT)
            {
                // Earlier in EntryPage the header subtitle is set from the category's int value as
                // two digits, so 2 gives "02". For an OPPT role play this second call overrides it
                // with "05".
                m_subTitle.View.StartAnimGoStop("05");
            }

            //ハブ生タイトル
            if (m_studyEnd.lpt == 0)
            {
                // An lpt of 0 has no frame of its own. Any other value is shifted down by one to
                // pick the frame.
                m_lptMode.View.StartAnimGoStop("non");
            }
            else
            {
                // Two-digit format, so lpt 1 plays "00" and lpt 12 plays "11".
                m_lptMode.View.StartAnimGoStop((m_studyEnd.lpt - 1).ToString("00"));
            }

            //中タイトル
            AbsoluteLayout middleTitleAbs = m_middleTitle.View as AbsoluteLayout;
            // Each case sets the middle title frame, number and name, then the small title, its
            // background, number and name. Categories not listed leave every title unchanged.
            switch (PlayData.Instance.PlayGameInfo.category)
            {
                case PlayData.Category.Quest:
                    middleTitleAbs.StartAllAnimGoStop("00");
                    // The 100 offset is added to every middle number shown, here and in the Story,
                    // SpeachTraining, role play and Special branches.
                    m_middleNo.SetNumber(PlayData.Instance.PlayGameInfo.middleItem.orderNo + 100);
                    m_middleNameText.text = m_studyEnd.middleItemName;

                    //小タイトル
                    m_smallTitle.View.StartAnimGoStop("00");

                    // Only topicType values 1 to 4 change the small title background. Any other
                    // value keeps whatever frame the view already has.
                    if (PlayData.Instance.PlayGameInfo.smallItem.topicType == 1)
                    {
                        // TALKIT
                        m_smallTitleBg.View.StartAnimGoStop("00");
                    }
                    else if(PlayData.Instance.PlayGameInfo.smallItem.topicType == 2)
                    {
                        // DictationIt
                        m_smallTitleBg.View.StartAnimGoStop("01");
                    }
                    else if (PlayData.Instance.PlayGameInfo.smallItem.topicType == 3)
                    {
                        // OPPT
                        m_smallTitleBg.View.StartAnimGoStop("02");
                    }
                    else if (PlayData.Instance.PlayGameInfo.smallItem.topicType == 4)
                    {
                        // ミニゲーム FillBlanks
                        m_smallTitleBg.View.StartAnimGoStop("02");
                    }
                    // Small number and name come from m_studyEnd, not from PlayGameInfo.smallItem.
                    m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                    m_smallNameText.text = m_studyEnd.smallItemName;
                    break;
                case PlayData.Category.Story:
                    middleTitleAbs.StartAllAnimGoStop("02");
                    m_middleNo.SetNumber(PlayData.Instance.PlayGameInfo.middleItem.orderNo + 100);
                    m_middleNameText.text = m_studyEnd.middleItemName;

                    //小タイトル
                    m_smallTitle.View.StartAnimGoStop("02");
                    m_smallTitleBg.View.StartAnimGoStop("00");
                    m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                    m_smallNameText.text = m_studyEnd.smallItemName;
                    break;
                case PlayData.Category.Training:
                    if (PlayData.Instance.SelectedTrainingType == TrainingType.SayIt)
                    {
                        middleTitleAbs.StartAllAnimGoStop("03");
                        // The middle name is looked up in SayItNameDictionary by the selected
                        // SayIt type, so that type must be a key. No middle number is set, and the
                        // small number view is hidden with "non" instead.
                        m_middleNameText.text = PlayData.SayItNameDictionary[PlayData.Instance.SelectedSayItType];

                        //小タイトル
                        m_smallTitle.View.StartAnimGoStop("04");
                        m_smallTitleBg.View.StartAnimGoStop("03");
                        (m_smallNo.transform.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                        m_smallNameText.text = m_studyEnd.smallItemName;                        
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.SpeachTraining)
                    {
                        middleTitleAbs.StartAllAnimGoStop("00");
                        m_middleNo.SetNumber(PlayData.Instance.PlayGameInfo.middleItem.orderNo + 100);
                        m_middleNameText.text = m_studyEnd.middleItemName;

                        //小タイトル
                        m_smallTitle.View.StartAnimGoStop("00");
                        m_smallTitleBg.View.StartAnimGoStop("00");
                        m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                        m_smallNameText.text = m_studyEnd.smallItemName;
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.MiniLesson)
                    {
                        // MiniLesson hides the middle title frames and shows a fixed name. It
                        // still shows the small number.
                        middleTitleAbs.StartAllAnimGoStop("non");
                        m_middleNameText.text = "Mini Lesson";

                        //小タイトル
                        m_smallTitle.View.StartAnimGoStop("03");
                        m_smallTitleBg.View.StartAnimGoStop("00");
                        m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                        m_smallNameText.text = m_studyEnd.smallItemName;
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.RolePlay)
                    {
                        // Speaking Check also hides the lpt mode, which EntryPage already set
                        // earlier. No middle number is set for it.
                        if (PlayData.Instance.SelectedRolePlayType == RolePlayType.SpeakingCheck)
                        {
                            m_lptMode.View.StartAnimGoStop("non");
                            middleTitleAbs.StartAllAnimGoStop("non");
                            m_middleNameText.text = "Speaking Check";
                        }
                        else
                        {
                            middleTitleAbs.StartAllAnimGoStop("00");
                            m_middleNo.SetNumber(PlayData.Instance.PlayGameInfo.middleItem.orderNo + 100);
                            m_middleNameText.text = m_studyEnd.middleItemName;
                        }
                        
                        //小タイトル
                        m_smallTitle.View.StartAnimGoStop("00");
                        m_smallTitleBg.View.StartAnimGoStop("00");
                        m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                        m_smallNameText.text = m_studyEnd.smallItemName;
                    }
                    break;
                case PlayData.Category.Special:
                    middleTitleAbs.StartAllAnimGoStop("00");
                    m_middleNo.SetNumber(PlayData.Instance.PlayGameInfo.middleItem.orderNo + 100);
                    m_middleNameText.text = m_studyEnd.middleItemName;

                    //小タイトル
                    m_smallTitle.View.StartAnimGoStop("00");
                    m_smallTitleBg.View.StartAnimGoStop("00");
                    m_smallNo.SetNumber(m_studyEnd.smallItemNo);
                    m_smallNameText.text = m_studyEnd.smallItemName;
                    break;
            }

            //コメント
            m_commentJp.GetComponent<RectTransform>().sizeDelta = new Vector2(420f, 142f);
            // Initialize runs before every lookup, so the comment table is prepared each time the
            // screen opens.
            EvalComment.Initialize();
            // The comment is chosen from all four scores together: pronunciation, impression,
            // fluency and talk.
            var comment = EvalComment.GetCommnent(m_studyEnd.pronunciationEval, m_studyEnd.impressionEval, m_studyEnd.fluencyEval, m_studyEnd.talkEval);
            GetComponent<TextControl>().SetText(m_commentJp, comment.commentJp);

            //Failed以下だったらNextを無効にしておく。
            if (m_studyEnd.judgement > 2)
            {
                // Judgement 1 and 2 keep Next. Judgement 3, and any higher value that the switch
                // below treats as no grade, switch its view off.
                m_nextButton.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            // Starts the root layout in its first wait/stop state, before the rows play.
            m_root.StartAllAnimGoStop("st_wait_k01", "st_stop_k01");

            yield return null;

            //---

            //評価エフェクト
            AbsoluteLayout evalTypeAbs = m_evalType.View as AbsoluteLayout;
            // Chooses the frame of the evaluation background. Training uses "01" or "02" by type,
            // with role play following talkEval. All other categories use "01" when talkEval is 7
            // and "00" otherwise.
            if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training)
            {
                if (PlayData.Instance.SelectedTrainingType == TrainingType.SpeachTraining)
                {
                    evalTypeAbs.StartAllAnimGoStop("01");
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.MiniLesson)
                {
                    evalTypeAbs.StartAllAnimGoStop("01");
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.RolePlay)
                {
                    // Role play uses the same talkEval test as non-training categories, and
                    // matches the row set chosen further down.
                    evalTypeAbs.StartAllAnimGoStop(m_studyEnd.talkEval == 7 ? "01" : "00");
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.SayIt)
                {
                    if (PlayData.Instance.SelectedSayItType == SayItType.GiveExamples)
                    {
                        evalTypeAbs.StartAllAnimGoStop("01");
                    }
                    else
                    {
                        evalTypeAbs.StartAllAnimGoStop("02");
                    }
                }
                else
                {
                    evalTypeAbs.StartAllAnimGoStop("02");
                }
            }
            else
            {
                //MiniGameかスピーチの場合の設定
                evalTypeAbs.StartAllAnimGoStop(m_studyEnd.talkEval == 7 ? "01" : "00");
            }

            //Sim/Impの場合
            AbsoluteLayout evalEffectAbs = m_studyEnd.talkEval != 7 ? m_fourEval.View as AbsoluteLayout : m_threeEval.View as AbsoluteLayout;
            // The first pick above, based only on talkEval, holds for non-training categories.
            // Training replaces it by type. Types not listed, and SayIt other than GiveExamples,
            // use the correct-count rows.
            if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training)
            {
                if (PlayData.Instance.SelectedTrainingType == TrainingType.SpeachTraining)
                {
                    evalEffectAbs = m_threeEval.View as AbsoluteLayout;
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.MiniLesson)
                {
                    evalEffectAbs = m_threeEval.View as AbsoluteLayout;
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.SayIt)
                {
                    if (PlayData.Instance.SelectedSayItType == SayItType.GiveExamples)
                    {
                        evalEffectAbs = m_threeEval.View as AbsoluteLayout;
                    }
                    else
                    {
                        evalEffectAbs = m_correctEval.View as AbsoluteLayout;
                    }
                }
                else if (PlayData.Instance.SelectedTrainingType == TrainingType.RolePlay)
                {
                    evalEffectAbs = m_studyEnd.talkEval != 7 ? m_fourEval.View as AbsoluteLayout : m_threeEval.View as AbsoluteLayout;
                }
                else
                {
                    evalEffectAbs = m_correctEval.View as AbsoluteLayout;
                }
            }

            // Played once, before the rows start to appear.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ResulSE15);

            // Declared outside the loop, so its value carries between rows. When row 3 takes the
            // correct-count branch it is not assigned, and it keeps the fluency value from row 2.
            int rank = 0;
            // One iteration per row view. Row 0 reads pronunciationEval, 1 impressionEval, 2
            // fluencyEval, and 3 either talkEval or the correct-count display.
            for (int i = 0; i < evalEffectAbs.viewCount; i++)
            {
                switch (i)
                {
                    case 0:
                        rank = m_studyEnd.pronunciationEval;
                        break;
                    case 1:
                        rank = m_studyEnd.impressionEval;
                        break;
                    case 2:
                        rank = m_studyEnd.fluencyEval;
                        break;
                    case 3:
                        if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training &&
                            PlayData.Instance.PlayGameInfo.trainingInfo.trainingType != PlayData.TrainingType.RolePlay)
                        {
                            LayoutUGUINumber wkObj = null;
                            // When every question was answered correctly, m_correctNum plays frame
                            // "01" and its first child shows the number. Otherwise its second
                            // child is used.
                            if (m_studyEnd.questionsNum == m_studyEnd.correctNum)
                            {
                                (m_correctNum.View as AbsoluteLayout).StartAllAnimGoStop("01");

                                wkObj = m_correctNum.transform.GetChild(0).GetComponent<LayoutUGUINumber>();
                            }
                            else
                            {
                                wkObj = m_correctNum.transform.GetChild(1).GetComponent<LayoutUGUINumber>();
                            }

                            // Total question count goes in its own number view, next to the
                            // correct count shown in the chosen child.
                            m_questionNum.SetNumber(m_studyEnd.questionsNum);
                            wkObj.SetNumber(m_studyEnd.questionsNum);
                            wkObj.SetNumber(m_studyEnd.correctNum);
                        }
                        else
                        {
                            rank = m_studyEnd.talkEval;
                        };
                        break;
                }

                // Only rows with exactly four children get the badge, effect and rank
                // sub-animations. Any other row gets only the row animation below.
                AbsoluteLayout eaabs = evalEffectAbs[i] as AbsoluteLayout;
                if (eaabs.viewCount == 4)
                {
                    for (int j = 0; j < eaabs.viewCount; j++)
                    {
                        string wk = "";
                        switch (j)
                        {
                            case 0:
                                (eaabs[j] as AbsoluteLayout)[0].StartAnimGoStop(rank <= 2 ? "01" : "00");
                                break;
                            case 1:
                                AbsoluteLayout wkEAabs = eaabs[j] as AbsoluteLayout;
                                // Ranks 1 and 2 start the k02 animations on the first three
                                // children right away. Higher ranks instead run child 3's k01
                                // animation 0.7 s later, through DelayEffect1.
                                if (rank <= 2)
                                { 
                                    wkEAabs[0].StartAnimLoop("go_in_k02", "st_in_k02");
                                    wkEAabs[1].StartAnimGoStop("go_in_k02", "st_in_k02");
                                    wkEAabs[2].StartAnimGoStop("go_in_k02", "st_in_k02");
                                }
                                else
                                {
                                    //エフェクト1
                                    StartCoroutine(DelayEffect1(wkEAabs[3]));
                                }
                                break;
                            case 2:
                                // Turns rank into a frame name. Ranks up to 5 shift down one, so 3
                                // gives "02" and 5 gives "04". Above 5 the rank is used as is, so
                                // 6 gives "06", and no rank maps to "05".
                                if (rank <= 5)
                                {
                                    wk = (rank - 1).ToString("00");
                                }
                                else
                                {
                                    wk = rank.ToString("00");
                                }
                                (eaabs[j] as AbsoluteLayout)[0].StartAnimGoStop(wk);
                                break;
                            // Child 3 is driven by case 1 above, so this case only skips it.
                            case 3:
                                continue;
                        }
                    }
                }

                // Each row starts its wait/in animation and then yields one frame, so the rows
                // appear one after another.
                evalEffectAbs[i].StartAnimGoStop("st_wait_k01", "st_in");

                yield return null;
            }

            AbsoluteLayout effectAbs = m_Effect.View as AbsoluteLayout;
            AbsoluteLayout judgeAbs;
            // Judgement 1, 2 and 3 each have their own effect layout and delayed sound. Any other
            // value falls to the no-grade case.
            switch (m_studyEnd.judgement)
            {
                case 1:
                    effectAbs.StartAllAnimGoStop("00");
                    judgeAbs = m_perfectEffect.View as AbsoluteLayout;
                    judgeAbs.StartAllAnimGoStop("st_wait", "st_stop");

                    //SE
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultPearfect));
                    break;
                case 2:
                    effectAbs.StartAllAnimGoStop("01");
                    judgeAbs = m_completeEffect.View as AbsoluteLayout;
                    judgeAbs.StartAllAnimGoStop("st_wait", "st_stop");

                    //SE
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultComplete));
                    break;
                case 3:
                    effectAbs.StartAllAnimGoStop("02");
                    judgeAbs = m_failedEffect.View as AbsoluteLayout;
                    judgeAbs.StartAllAnimGoStop("st_wait", "st_stop");

                    //SE
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultFailed));
                    break;
                // No-grade reuses the failed layout, adds frame "01" on m_noGradeEffect, and plays
                // no judgement sound.
                default:
                    effectAbs.StartAllAnimGoStop("02");
                    m_noGradeEffect.View.StartAnimGoStop("01");
                    judgeAbs = m_failedEffect.View as AbsoluteLayout;
                    judgeAbs.StartAllAnimGoStop("st_wait", "st_stop");
                    break;
            }

            // Holds the coroutine until every judgement animation has stopped. Buttons and BGM
            // only come after the effect ends.
            while (judgeAbs.IsPlayingAll())
            {
                yield return null;
            }

            // Plays ResulSE16 0.2 s after the judgement effect ends.
            StartCoroutine(DelayPlaySE2());

            // In result-effect debug mode the return buttons always slide in, and Next is switched
            // off whatever the judgement was.
            if(PlayData.Instance.isResultEffectDebug != PlayData.ResultEffect.non)
            {
                m_returnButtons.View.StartAnimGoStop("go_reward", "st_stop_k02");

                //Nextは消しておく
                m_nextButton.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            else
            {
                // A failed or no-grade result skips the reward step, so the return buttons appear
                // now. On judgement 1 or 2 they appear only at the end of ResultPerform.
                if (m_studyEnd.judgement > 2)
                {
                    if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training)
                    {
                        (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop("06");
                    }
                    else
                    {
                        (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop(((int)PlayData.Instance.PlayGameInfo.category).ToString("00"));
                    }

                    // The slide-in runs on the parent of m_returnButtons, which must carry a
                    // UguiInfoComponent.
                    m_returnButtons.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_reward", "st_stop_k02");
                }
            }

            // BGM starts 1.5 s later, in every branch.
            StartCoroutine(DelayPlayBGM());
            // Judgement 4 leaves the judgement layout stopped. Every other value loops it between
            // "logo" and "loen".
            if (m_studyEnd.judgement != 4)
            {
                judgeAbs.StartAllAnimLoop("logo", "loen");
            }
        }

        /// <summary>
        /// Waits 1.5 s, then switches BGM to the result track.
        /// </summary>
        private IEnumerator DelayPlayBGM()
        {
            yield return new WaitForSeconds(1.5f);

            //BGM
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Result);
        }

        /// <summary>
        /// Plays the given sound 1 s after being started. EntryPage uses it for the judgement
        /// sounds.
        /// </summary>
        private IEnumerator DelayPlaySE1(SoundManager.AudioData audio)
        {
            yield return new WaitForSeconds(1f);

            //SE
            SoundManager.Instance.PlaySE(audio);
        }

        /// <summary>
        /// Fixed 0.2 s delay before ResulSE16.
        /// </summary>
        private IEnumerator DelayPlaySE2()
        {
            yield return new WaitForSeconds(0.2f);

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ResulSE16);
        }

        /// <summary>
        /// After 0.7 s, plays the k01 in-animation on the given view. EntryPage uses it for rows
        /// with a rank above 2.
        /// </summary>
        private IEnumerator DelayEffect1(ViewBase effect)
        {
            yield return new WaitForSeconds(0.7f);

            effect.StartAnimGoStop("go_in_k01", "st_in_k01");
        }

        /// <summary>
        /// Same 0.7 s delay as DelayEffect1, but with the k02 animation pair.
        /// </summary>
        private IEnumerator DelayEffect2(ViewBase effect)
        {
            yield return new WaitForSeconds(0.7f);

            effect.StartAnimGoStop("go_in_k02", "st_in_k02");
        }

        /*****************************************************/
        /* Public                                            */
        /*****************************************************/

        public void NextButton_OnClick()
        {
            //SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Each click starts a new ResultPerform coroutine after the select sound.
            StartCoroutine(ResultPerform());
        }

        /// <summary>
        /// Moves out of the evaluation view and fills the exp and reward values. It then animates
        /// the exp gauge to its final value and finally shows the return buttons.
        /// </summary>
        private IEnumerator ResultPerform()
        {
            //次のレイアウトにトランジション
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");

            // Waits for the out transition to finish before the reward view's numbers are written.
            while (m_root.IsPlaying())
            {
                yield return null;
            }

            m_expCount.GetComponent<LayoutUGUINumber>().SetNumber(m_studyEnd.getExp);

            // itemType 1 shows pointNum, and 2 and 3 show itemNum. Any other type leaves the count
            // as it was.
            switch(m_studyEnd.reward.itemType)
            {
                case 1:
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_studyEnd.reward.pointNum);
                    break;
                case 2:
                case 3:
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_studyEnd.reward.itemNum);
                    break;
            }

            // The icon is set in every case, including item types that got no count above.
            m_rewardIcon.sprite = Project.Common.DataManager.Instance.GetThumbnail(m_studyEnd.reward.itemType, m_studyEnd.reward.itemId, m_studyEnd.reward.pointType);

            (m_rewardEffect.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 59);

            (m_rewardMark.View as AbsoluteLayout).StartAllAnimGoStop("01");

            m_root.StartAllAnimGoStop("go_in_k02", "go_reward");
            // Finds the mark's child by its exact object name. Renaming that child in the prefab
            // breaks this lookup.
            m_rewardMark.transform.Find("num_l_mark (ImageView)").GetComponent<UguiInfoComponent>().View.MoveX = -10f;

            // The GaugeController added in Start may not be ready yet, so this waits a frame at a
            // time until isComponent reports true.
            while (!m_expGaugeCtrl.isComponent())
            {
                yield return null;
            };

            // Sets the starting fill before any growth. It uses the same start point as GaugeUp.
            m_expGaugeCtrl.SetupGauge(false);
            float basePoint = 0f;
            int wkPoint = 0;
            int wkMax = 0;
            // Without a level-up the bar starts at the exp held before this session, over
            // isExpMax. For example, isExp 120, getExp 50 and isExpMax 200 give 70 / 200 = 0.35.
            // With a level-up it starts from the saved bkNowExp over bkExpMax.
            if (m_studyEnd.isLevelUp == 0)
            {
                wkPoint = PlayData.Instance.isExp - m_studyEnd.getExp;
                wkMax = PlayData.Instance.isExpMax;
            }
            else
            {
                //レベル上げがあるときはモーダル最後の経験値に
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
                wkMax = PlayData.Instance.PlayGameInfo.bkExpMax;
            }
            // A gain larger than the current exp would go negative, so the start is clamped to 0.
            wkPoint = wkPoint < 0 ? 0 : wkPoint;
            // Both values are cast to float before dividing, so the result is a fraction between 0
            // and 1 rather than an integer quotient.
            basePoint = (float)wkPoint / (float)wkMax;
            m_expGaugeCtrl.SetValue(basePoint);

            //base経験値目盛りを表示する
            AbsoluteLayout gaugeAbs = m_expBar.View as AbsoluteLayout;
            // The scale marks show only when the bar starts above 0. "symbol" children always keep
            // their state.
            for (int i = 0; i < gaugeAbs.viewCount; i++)
            {
                if (!gaugeAbs[i].ID.Contains("symbol"))
                {
                    gaugeAbs[i].enabled = wkPoint > 0 ? true : false;
                }
            }

            yield return new WaitForSeconds(0.3f);

            // Waits for GaugeUp to finish, including any level-up popup, before the sound and the
            // buttons.
            yield return StartCoroutine(GaugeUp());

            //SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ItemNormal);

            // Same frame choice as in EntryPage: "06" for Training, otherwise the category number.
            if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training)
            {
                (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop("06");
            }
            else
            {
                (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop(((int)PlayData.Instance.PlayGameInfo.category).ToString("00"));
            }
            m_root.StartAllAnimGoStop("go_reward", "st_stop_k02");
        }

        /// <summary>
        /// Frame-by-frame state machine. Status 0 is the first level-up fill and turns the scale
        /// marks on. Status 1 repeats fills for further levels. Status 2 fills from the last start
        /// up to userInfo.nowExp over userInfo.maxExp, then ends. Each loop iteration advances one
        /// frame.
        /// </summary>
        private IEnumerator GaugeUp()
        {
            int wkPoint = 0;
            int wkLevel = 0;
            float basePoint = 0f;

            bool endFlg = false;
            int status = 0;

            if (m_studyEnd.isLevelUp == 0)
            {
                // Without a level-up the level stages are skipped, and the final fill runs
                // straight from the pre-session exp.
                status = 2;
                wkPoint = PlayData.Instance.isExp - m_studyEnd.getExp;
            }
            else
            {
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
            }
            wkPoint = wkPoint < 0 ? 0 : wkPoint;
            // Level counter starting at the current isLevel. Each full bar adds one until it
            // reaches levelUpReward.updateLevel.
            wkLevel = PlayData.Instance.isLevel;

            while (!endFlg)
            {
                switch (status)
                {
                    case 0:
                        AbsoluteLayout gaugeAbs0 = m_expBar.View as AbsoluteLayout;
                        for (int k = 0; k < gaugeAbs0.viewCount; k++)
                        {
                            if (!gaugeAbs0[k].ID.Contains("symbol"))
                            {
                                gaugeAbs0[k].enabled = true;
                            }
                        }

                        // Step is bkExpMax / 50 but at least 1. bkExpMax 200 gives 4 per frame, so
                        // an empty-to-full bar takes 50 frames. bkExpMax 30 gives 0, which is
                        // raised to 1.
                        wkPoint += Mathf.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        if (wkPoint > PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        }
                        basePoint = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(basePoint);

                        // A full bar resets to empty and counts one level. For example, isLevel 3
                        // with updateLevel 5 goes to status 1 after the first fill and to status 2
                        // after the second.
                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0f);

                            // Both the first and the later level fills use the same bkExpMax as
                            // their bar size.
                            wkLevel++;
                            if (wkLevel >= m_studyEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                            else
                            {
                                status = 1;
                            }
                        }

                        break;
                    // Same fill as status 0, without turning the scale marks on again. It stays
                    // here until wkLevel reaches updateLevel.
                    case 1:
                        wkPoint += Mathf.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        if (wkPoint > PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        }
                        basePoint = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(basePoint);

                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0f);

                            wkLevel++;
                            if (wkLevel >= m_studyEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                        }
                        break;
                    // Scale marks follow wkPoint again, so they stay hidden while the bar is at 0
                    // after a reset.
                    case 2:
                        AbsoluteLayout gaugeAbs2 = m_expBar.View as AbsoluteLayout;
                        for (int k = 0; k < gaugeAbs2.viewCount; k++)
                        {
                            if (!gaugeAbs2[k].ID.Contains("symbol"))
                            {
                                gaugeAbs2[k].enabled = wkPoint > 0 ? true : false;
                            }
                        }

                        // Step is maxExp / 50 but at least 1, and it stops at nowExp. For example,
                        // maxExp 300 gives 6 per frame, and nowExp 40 from 0 takes 7 frames, since
                        // 42 is clamped to 40.
                        wkPoint += Mathf.Max(1, m_studyEnd.userInfo.maxExp / 50);
                        if (wkPoint > m_studyEnd.userInfo.nowExp)
                        {
                            wkPoint = m_studyEnd.userInfo.nowExp;
                        }
                        basePoint = (float)wkPoint / (float)m_studyEnd.userInfo.maxExp;
                        m_expGaugeCtrl.SetValue(basePoint);

                        // Reaching nowExp ends the loop. When isLevelUp is 1, the popup runs
                        // first.
                        if (wkPoint >= m_studyEnd.userInfo.nowExp)
                        {
                            // Only an isLevelUp of exactly 1 opens the popup. The loop then waits
                            // until PopupManager reports no popup, so later steps resume after it
                            // is closed.
                            if (m_studyEnd.isLevelUp == 1)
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

                // Every state advances once per frame, which sets the visible speed of the gauge.
                yield return null;
            }
        }

        /// <summary>
        /// Passes the base level, the new level and the reward list from levelUpReward.
        /// PopupManager.ReleasePopup is handed over as the close callback.
        /// </summary>
        public void LevelUpPopup()
        {
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().ShowLevelUpPopup(m_studyEnd.levelUpReward.baseLevel, m_studyEnd.levelUpReward.updateLevel, m_studyEnd.levelUpReward.rewardList, PopupManager.ReleasePopup);
        }

        /// <summary>
        /// Plays the select sound, then reopens the played item's detail popup through fresh API
        /// data. In result-effect debug mode it reloads the Result scene instead.
        /// </summary>
        public void RetryButton_OnClick()
        {
            //SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Debug mode replays the result screen itself, with the Base transition.
            if (PlayData.Instance.isResultEffectDebug != ResultEffect.non)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Base);
            }
            else
            {
                if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Quest)
                {
                    StartCoroutine(ReloadQuestTopic());
                }
                else if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Story)
                {
                    StartCoroutine(ReloadStoryScene());
                }
                else if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Training)
                {
                    if (PlayData.Instance.SelectedTrainingType == TrainingType.SayIt)
                    {
                        // SayIt, and any category not matched below, open the detail popup
                        // straight from PlayGameInfo.smallItem with no request.
                        PopupManager.GetPopupQuestDetail(PlayData.Instance.PlayGameInfo.smallItem);
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.SpeachTraining)
                    {
                        StartCoroutine(ReloadSpeachTrainingTopic());
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.MiniLesson)
                    {
                        StartCoroutine(ReloadMiniLessonUnit());
                    }
                    else if (PlayData.Instance.SelectedTrainingType == TrainingType.RolePlay)
                    {
                        StartCoroutine(ReloadRoleplayTopic());
                    }
                }
                else if (PlayData.Instance.PlayGameInfo.category == PlayData.Category.Special)
                {
                    StartCoroutine(ReloadSpecialTopic());
                }
                else
                {
                    PopupManager.GetPopupQuestDetail(PlayData.Instance.PlayGameInfo.smallItem);
                }
            }
        }

        /// <summary>
        /// Each Reload coroutine follows the same pattern. It yields the API call on the component
        /// made in Start; then, if isSuccess is set, it opens the detail popup for the entry whose
        /// id matches PlayGameId. When isSuccess is false, nothing is shown.
        /// </summary>
        private IEnumerator ReloadQuestTopic()
        {
            yield return isQuestApiData.GetTopicList(PlayData.Instance.PlayGameInfo.middleItem.id);

            if (isQuestApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isQuestApiData.questTopicList.Where(x => x.questId == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        private IEnumerator ReloadStoryScene()
        {
            yield return isStoryApiData.GetSceneList(PlayData.Instance.PlayGameInfo.middleItem.id);

            if (isStoryApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isStoryApiData.sceneList.Where(x => x.id == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        private IEnumerator ReloadSpeachTrainingTopic()
        {
            // Also sends the selected speech training type as an int, together with the middle
            // item id.
            yield return isSpkngTrApiData.GetTopicList(PlayData.Instance.PlayGameInfo.middleItem.id, (int)PlayData.Instance.SelectedSpeachTrainingType);

            if (isSpkngTrApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isSpkngTrApiData.spkngTrTopicList.Where(x => x.questId == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        private IEnumerator ReloadMiniLessonUnit()
        {
            yield return isMiniLessonApiData.GetMiniLessonList();

            if (isMiniLessonApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isMiniLessonApiData.lessonList.Where(x => x.lessonId == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        private IEnumerator ReloadRoleplayTopic()
        {
            // Interview and JobTrial request by SelectedMiddleItemId, and Speaking Check by
            // SelectRolePlaySubCategoryId. Any other role play type sends no request.
            if (PlayData.Instance.SelectedRolePlayType == RolePlayType.Interview || PlayData.Instance.SelectedRolePlayType == RolePlayType.JobTrial)
            {
                yield return isRoleplayApiData.GetTopicList(PlayData.Instance.SelectedMiddleItemId);
            }
            else if (PlayData.Instance.SelectedRolePlayType == RolePlayType.SpeakingCheck)
            {
                yield return isRoleplayApiData.GetTopicList(PlayData.Instance.SelectRolePlaySubCategoryId);
            }

            // With no request made, this test sees whatever isSuccess the component already holds.
            if (isRoleplayApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isRoleplayApiData.roleplayTopicList.Where(x => x.questId == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        private IEnumerator ReloadSpecialTopic()
        {
            yield return isCollaborationApiData.GetTopicList(PlayData.Instance.PlayGameInfo.middleItem.id);

            if (isCollaborationApiData.isSuccess)
            {
                PopupManager.GetPopupQuestDetail(isCollaborationApiData.collaboTopicList.Where(x => x.questId == PlayData.Instance.PlayGameId).ToList()[0]);
            }
        }

        /// <summary>
        /// Plays the select sound. It then goes to the Debug scene in result-effect debug mode, or
        /// to Home in normal play.
        /// </summary>
        public void FooterButton_OnClick()
        {
            //SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (PlayData.Instance.isResultEffectDebug != ResultEffect.non)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
            }
            else
            {
                // Stores the played category in isPageTop before Home is loaded with the Loading
                // transition.
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;

                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// Used for every button when quest debug is on. It skips the select sound and loads the
        /// Debug scene.
        /// </summary>
        private void ReturnDebugMenu()
        {
            SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
        }
    }
}
