/*
 * Runs a conversation panel that shows one, two or three answer choices, each in English and
 * Japanese, and animates them in and out. Start plays the stored animation on all four views. It
 * can add debug pick buttons, then applies the fonts. SetChoiceText fills the slots and records
 * each choice's original English text in m_answerList. HideOtherChoice then matches a chosen
 * English string against that list and keeps only the matching slot. When nothing is kept,
 * ShowHiddenChoice shows the text through the single-choice layout and sets isHiddenChoice, which
 * makes the next ChoiceOut animate that comment layout out. ChoiceIn and ChoiceOut are coroutines
 * that both go through SetAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class ChoiceControl : MonoBehaviour
    {
        #region varible


        /// <summary>
        /// The 1p, 2p and 3p views are the layout roots for the one-, two- and three-choice panels.
        /// Start and ChoiceSelect send the same animation name to all three and to m_myselfView.
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_choice_1pView;
        [SerializeField]
        private UguiInfoComponent m_choice_2pView;
        [SerializeField]
        private UguiInfoComponent m_choice_3pView;
        [SerializeField]
        private Text m_SingleChoiceTextEn;
        [SerializeField]
        private Text m_SingleChoiceTextJp;
        /// <summary>
        /// The text arrays are read by their Length in SetChoiceText, ClearChoiceText and
        /// HideOtherChoice. Each choice list passed in must have at least that many entries, and
        /// the En and Jp arrays of a panel are indexed in step.
        /// </summary>
        [SerializeField]
        private Text[] m_DoubleChoiceTextEnList = new Text[2];
        [SerializeField]
        private Text[] m_DoubleChoiceTextJpList = new Text[2];
        [SerializeField]
        private Text[] m_TripleChoiceTextEnList = new Text[3];
        [SerializeField]
        private Text[] m_TripleChoiceTextJpList = new Text[3];
        [SerializeField]
        private Text m_CommentText;
        [SerializeField]
        private UguiInfoComponent m_myselfView;

        /// <summary>
        /// These strings are animation names passed to StartAnimGoStop. MYSELF is the starting
        /// value of mAnimName and is played on a matched choice's anim child. SINGLE_CHOICE is what
        /// ShowHiddenChoice switches the views to.
        /// </summary>
        public const string MYSELF = "00";
        public const string SINGLE_CHOICE = "01";
        public const string DOUBLE_CHOICE = "02";
        public const string TRIPLE_CHOICE = "03";

        /// <summary>
        /// TYPE_1P, TYPE_2P and TYPE_3P pick the panel to fill or animate. COMMENT reuses the 1p
        /// view in SetAnimation, which is how a hidden choice is shown as a comment.
        /// </summary>
        public enum CHOICE_TYPE
        {
            TYPE_1P,
            TYPE_2P,
            TYPE_3P,
            COMMENT,
            NONE,
        }
        public CHOICE_TYPE type;

        //　デバック用　選択した選択肢のを持つやつ
        public string DebugSelectSentence { get; set; }

        //　アニメーションナンバー
        private string mAnimName = MYSELF;

        /// <summary>
        /// SetChoiceText replaces this reference with the caller's list. DebugChoice_OnClick
        /// searches it by English text.
        /// </summary>
        public List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();

        //　解答文
        private List<string> m_answerList = new List<string>();
        //　フラグ
        private bool isHiddenChoice;

        #endregion

        /// <summary>
        /// Unityの関数。最初のフレームの開始時に1度だけ呼び出される。
        /// </summary>
        void Start()
        {
            // Plays mAnimName on every view. If ChoiceSelect ran before Start, its stored name is
            // replayed here instead of MYSELF, so all four views begin in the same state.
            m_myselfView.View.StartAnimGoStop(mAnimName);
            m_choice_1pView.View.StartAnimGoStop(mAnimName);
            m_choice_2pView.View.StartAnimGoStop(mAnimName);
            m_choice_3pView.View.StartAnimGoStop(mAnimName);

            #region　デバック
            // In debug mode a small "◆" button is added to the upper left of each choice child.
            // The 1p view gets one per child, while the 2p and 3p views are assumed to have at
            // least 2 and 3 children. Each button records which answer index it stands for.
            if (PlayData.Instance.isDebugEvalEdit)
            {

                //　選択した選択肢のやつ取得　デバッグ用
                // 1p
                for (int i = 0; i < m_choice_1pView.transform.childCount; i++)
                {
                    var rect = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft,
                        new Vector2(30, -70), new Vector2(50, 50), "◆");

                    rect.SetParent(m_choice_1pView.transform.GetChild(i).transform, false);
                    rect.SetAsLastSibling();
                    var button = rect.gameObject.GetComponent<Button>();
                    // Copies the loop counter, because a C# for-loop variable is shared across
                    // iterations. A lambda capturing i directly would see its final value.
                    var idx = i;
                    button.onClick.AddListener(()=> DebugChoice_OnClick(CHOICE_TYPE.TYPE_1P, idx));
                }
                // 2p
                for (int i = 0; i < 2; i++)
                {
                    var rect = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft,
                        new Vector2(30, -70), new Vector2(50, 50), "◆");

                    rect.SetParent(m_choice_2pView.transform.GetChild(i).transform, false);
                    rect.SetAsLastSibling();
                    var button = rect.gameObject.GetComponent<Button>();
                    // The 2p children map to answers in reverse order: child 0 gives index 1 and
                    // child 1 gives index 0.
                    var idx = 1 - i;
                    button.onClick.AddListener(()=> DebugChoice_OnClick(CHOICE_TYPE.TYPE_2P, idx));
                }
                // 3p
                for (int i = 0; i < 3; i++)
                {
                    var rect = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft,
                        new Vector2(30, -70), new Vector2(50, 50), "◆");

                    rect.SetParent(m_choice_3pView.transform.GetChild(i).transform, false);
                    rect.SetAsLastSibling();
                    var button = rect.gameObject.GetComponent<Button>();
                    // The same reversal applies for three choices: child 0 gives index 2, child 1
                    // gives 1 and child 2 gives 0.
                    var idx = 2 - i;
                    button.onClick.AddListener(()=> DebugChoice_OnClick(CHOICE_TYPE.TYPE_3P, idx));
                }
                // Starts the debug pick empty until a button sets it through DebugChoice_OnClick.
                DebugSelectSentence = "";
            }
            #endregion

            FontUpdate();
        }

        #region フォント系
        //----------------------------------------
        //！フォント変更
        //----------------------------------------
        private void FontUpdate()
        {
            // Maps the lesson content case to a font set number. Any case not listed returns early
            // and leaves every Text with its current font.
            int fntNo = 0;
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    fntNo = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    fntNo = Font_Ctr.FNSC_TOEIC_QUIZ_1;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                    fntNo = Font_Ctr.FNSC_TOEIC_QUIZ_2;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    fntNo = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    fntNo = Font_Ctr.FNSC_INTERVIEW;
                    break;
                default:
                    return;
            }

            // Every Text gets the same font number but its own location constant, chosen by panel
            // size, slot position and language.
            Font_Ctr.Instance.SetFontParam(m_SingleChoiceTextEn, fntNo, Font_Ctr.LOC_DOWN_WINDOW_1PC_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_SingleChoiceTextJp, fntNo, Font_Ctr.LOC_DOWN_WINDOW_1PC_JPN, Font_Ctr.FontType.AUTO);

            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextEnList[0], fntNo, Font_Ctr.LOC_DOWN_WINDOW_2PC1_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextEnList[1], fntNo, Font_Ctr.LOC_DOWN_WINDOW_2PC2_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextJpList[0], fntNo, Font_Ctr.LOC_DOWN_WINDOW_2PC1_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextJpList[1], fntNo, Font_Ctr.LOC_DOWN_WINDOW_2PC2_JPN, Font_Ctr.FontType.AUTO);

            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[0], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC1_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[1], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC2_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[2], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC3_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[0], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC1_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[1], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC2_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[2], fntNo, Font_Ctr.LOC_DOWN_WINDOW_3PC3_JPN, Font_Ctr.FontType.AUTO);

            // The comment text gets a message location rather than a choice-window one.
            Font_Ctr.Instance.SetFontParam(m_CommentText, fntNo, Font_Ctr.LOC_DOWN_MESSAGE, Font_Ctr.FontType.AUTO);
        }
        #endregion

        #region 演出

        /// <summary>
        /// 選択肢リスト イン演出
        /// </summary>
        /// <param name="type">選択肢のタイプ</param>
        /// <returns></returns>
        public IEnumerator ChoiceIn(CHOICE_TYPE type)
        {
            // Waits for SetAnimation, so the caller resumes only after the in animations were
            // started and the 0.02 second wait has passed.
            yield return StartCoroutine( SetAnimation(type, true) );
        }

        /// <summary>
        /// 選択肢リスト アウト演出
        /// </summary>
        /// <param name="type">選択肢のタイプ</param>
        /// <returns></returns>
        public IEnumerator ChoiceOut(CHOICE_TYPE type)
        {
            // Texts are cleared before the out animation. If the last display went through
            // ShowHiddenChoice, the comment (1p) layout is animated out instead of the requested
            // type. Only SetChoiceText resets isHiddenChoice, so this redirect holds until the
            // next choices are set.
            ClearChoiceText();
            if (isHiddenChoice)
            {
                type = CHOICE_TYPE.COMMENT;
            }
            yield return StartCoroutine( SetAnimation(type, false) );
        }

        /// <summary>
        /// 演出設定(共通処理)
        /// </summary>
        /// <param name="type">choiceのタイプ</param>
        /// <param name="isPreview">
        /// true  選択肢:IN 会話:OUT
        /// false 選択肢:OUT 会話:IN
        /// </param>
        private IEnumerator SetAnimation(CHOICE_TYPE type, bool isPreview)
        {
            // Picks the layout for the type. On the in direction, each child's talk_choice_anim is
            // first reset to "non", which clears a MYSELF highlight left from an earlier
            // HideOtherChoice. After that, go_in/st_stop or go_out/st_out is played on the whole
            // layout.
            AbsoluteLayout choiceType = null;
            switch (type)
            {
                case CHOICE_TYPE.TYPE_1P:
                // COMMENT falls through to the 1p layout, because hidden choices are written into
                // the single-choice texts.
                case CHOICE_TYPE.COMMENT:
                    choiceType = m_choice_1pView.View as AbsoluteLayout;
                    if (isPreview) {
                        for (int i = 0; i < m_choice_1pView.transform.childCount; i++)
                        {
                            var anim = m_choice_1pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)", false);
                            // Children without a talk_choice_anim object are skipped.
                            if( anim != null)
                            {
                                anim.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_2P:
                    choiceType = m_choice_2pView.View as AbsoluteLayout;
                    if (isPreview) {
                        for (int i = 0; i < m_choice_2pView.transform.childCount; i++)
                        {
                            var anim = m_choice_2pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)", false);
                            if( anim != null)
                            {
                                anim.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_3P:
                    choiceType = m_choice_3pView.View as AbsoluteLayout;
                    if (isPreview) {
                        for (int i = 0; i < m_choice_3pView.transform.childCount; i++)
                        {
                            var anim = m_choice_3pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)", false);
                            if( anim != null)
                            {
                                anim.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
            }
            // choiceType is only set by the three listed branches, and the calls below rely on it
            // being an AbsoluteLayout.
            if (isPreview)
            {
                choiceType.StartAllAnimGoStop("go_in", "st_stop");
            }
            else
            {
                choiceType.StartAllAnimGoStop("go_out", "st_out");
            }
            // The short wait gives callers that yield on ChoiceIn or ChoiceOut a point to resume
            // after the animations have been started.
            yield return new WaitForSeconds( 0.02f );
        }
        #endregion

        #region 選択肢　テキスト設定

        /// <summary>
        /// 選択肢画像 アニメーション設定
        /// </summary>
        /// <param name="name">アニメーション名</param>
        public void ChoiceSelect(string name)
        {
            // Plays the name on all four views and stores it in mAnimName, which Start replays if
            // it has not run yet.
            m_myselfView.View.StartAnimGoStop(name);
            m_choice_1pView.View.StartAnimGoStop(name);
            m_choice_2pView.View.StartAnimGoStop(name);
            m_choice_3pView.View.StartAnimGoStop(name);
            mAnimName = name;
        }

        /// <summary>
        /// 選択肢のテキスト設定
        /// </summary>
        /// <param name="type">選択肢のタイプ</param>
        /// <param name="choiceList">選択肢のシナリオデータリスト</param>
        public void SetChoiceText( CHOICE_TYPE type, List<ScenarioData.ScenarioDetails> choiceList )
        {
            // Clears the hidden-choice flag, so a following ChoiceOut animates the real panel
            // again.
            isHiddenChoice = false;

            // m_answerList is rebuilt on every call from the original EnglishText, even in
            // Practice mode where EditEnglishText is displayed. HideOtherChoice therefore matches
            // against the unedited sentence.
            m_answerList.Clear();
            m_choiceList = choiceList;
            ClearChoiceText();
            // For one choice only choiceList[0] is read, so an empty list throws. If LPTMode is
            // neither Learn nor Practice, the English text stays cleared but the answer is still
            // recorded.
            if (type == CHOICE_TYPE.TYPE_1P)
            {
                m_answerList.Add(choiceList[0].EnglishText);
                if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                {
                    m_SingleChoiceTextEn.text = choiceList[0].EnglishText;
                }
                else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)     //演習
                {
                    m_SingleChoiceTextEn.text = choiceList[0].EditEnglishText;
                }

                m_SingleChoiceTextJp.text = choiceList[0].JapaneseText;
            }
            else if (type == CHOICE_TYPE.TYPE_2P)
            {
                // Each slot's view is re-enabled here because HideOtherChoice may have disabled it
                // in an earlier round. For example, with two choices in Learn mode and answers
                // "Yes"/"No", both English slots are filled and enabled.
                for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                {
                    m_answerList.Add(choiceList[i].EnglishText);
                    if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                    {
                        m_DoubleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                        m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                    }
                    else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)     //演習
                    {
                        m_DoubleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                        m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                    }
                }
                // The Japanese texts and their views are set whatever LPTMode is.
                for (int i = 0; i < m_DoubleChoiceTextJpList.Length; i++)
                {
                    m_DoubleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                    m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                }
            }
            else if (type == CHOICE_TYPE.TYPE_3P)
            {
                for (int i = 0; i < m_TripleChoiceTextEnList.Length; i++)
                {
                    m_answerList.Add(choiceList[i].EnglishText);
                    if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                    {
                        m_TripleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                        m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                    }
                    else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)     //演習
                    {
                        m_TripleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                        m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                    }
                }
                // Same as the two-choice case, for three slots, reading choiceList[0] to
                // choiceList[2].
                for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                {
                    m_TripleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                    m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                }
            }
        }

        /// <summary>
        /// 選択肢のテキスト設定
        /// </summary>
        /// <param name="type">選択肢のタイプ</param>
        /// <param name="choiceList">選択肢のクイズデータリスト</param>
        public void SetChoiceText( CHOICE_TYPE type, List<QuestionDetails> choiceList )
        {
            // Converts quiz answers into ScenarioDetails so the scenario overload does all the
            // display work. Only JapaneseText and EnglishText are assigned, not EditEnglishText.
            List<ScenarioData.ScenarioDetails> list = new List<ScenarioData.ScenarioDetails>();
            foreach (var item in choiceList)
            {
                ScenarioData.ScenarioDetails details = new ScenarioData.ScenarioDetails();
                details.JapaneseText = item.answerJp;
                details.EnglishText = item.answerEn;
                list.Add( details );
            }
            SetChoiceText(type, list);
        }
        
        /// <summary>
        /// テキストクリア
        /// </summary>
        public void ClearChoiceText()
        {
            // Only text is cleared. Enabled states and animations of the slot views are left as
            // they are.
            m_SingleChoiceTextEn.text = "";
            m_SingleChoiceTextJp.text = "";
            for ( int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
            {
                m_DoubleChoiceTextEnList[i].text = "";
            }
            for ( int i = 0; i < m_DoubleChoiceTextJpList.Length; i++)
            {
                m_DoubleChoiceTextJpList[i].text = "";
            }
            for ( int i = 0; i < m_TripleChoiceTextEnList.Length; i++)
            {
                m_TripleChoiceTextEnList[i].text = "";
            }
            for ( int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
            {
                m_TripleChoiceTextJpList[i].text = "";
            }
        }
        #endregion

        #region 非表示選択肢

        /// <summary>
        /// 他の会話タイプを非表示にして選択肢を表示
        /// </summary>
        /// <param name="type">選択肢のタイプ</param>
        /// <param name="enValue">英語テキスト</param>
        /// <param name="jpValue">日本語テキスト</param>
        public void HideOtherChoice(CHOICE_TYPE type, string enValue, string jpValue)
        {
            // isShow records whether a slot displayed the chosen text. If it stays false, the text
            // is shown as a comment through ShowHiddenChoice.
            bool isShow = false; //　表示した時にtrueを返す　falseは非表示する
            switch (type)
            {
                case CHOICE_TYPE.TYPE_1P:
                    // For one choice the given text always replaces the slot's content and that
                    // slot is highlighted, with no comparison against m_answerList.
                    m_SingleChoiceTextEn.text = enValue;
                    m_SingleChoiceTextJp.text = jpValue;
                    // 非表示判定　他は非表示に　該当する選択肢　テキストを設定し表示させる
                    m_SingleChoiceTextEn.transform.parent.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)")
                      .GetComponent<UguiInfoComponent>().View.StartAnimGoStop(MYSELF);
                    isShow = true;
                    break;
                case CHOICE_TYPE.TYPE_2P:
                    // Compares enValue with each recorded answer using exact, case-sensitive
                    // string equality. m_answerList must have been filled by SetChoiceText for the
                    // same type. For example, with answers ["Yes","No"] and "No", slot 0 is
                    // disabled and slot 1 shows and highlights "No". With "Maybe", both are
                    // disabled and isShow stays false. Duplicate answers would leave every
                    // matching slot shown.
                    for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                    {
                        if (!m_answerList[i].Equals(enValue))
                        {
                            m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }
                        else
                        {
                            m_DoubleChoiceTextEnList[i].text = enValue;
                            m_DoubleChoiceTextJpList[i].text = jpValue;
                            m_DoubleChoiceTextEnList[i].transform.parent.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)")
                                .GetComponent<UguiInfoComponent>().View.StartAnimGoStop(MYSELF);
                            isShow = true;
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_3P:
                    // Same matching as the two-choice case, over three slots.
                    for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                    {
                        if (!m_answerList[i].Equals(enValue))
                        {
                            m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }
                        else
                        {
                            m_TripleChoiceTextEnList[i].text = enValue;
                            m_TripleChoiceTextJpList[i].text = jpValue;
                            m_TripleChoiceTextEnList[i].transform.parent.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)")
                                .GetComponent<UguiInfoComponent>().View.StartAnimGoStop(MYSELF);
                            isShow = true;
                        }
                    }
                    break;
            }

            // The debug hidden-choice setting forces the comment path. For 2p and 3p it disables
            // every slot, and for 1p it only clears isShow, leaving the slot text already set. In
            // every case it replaces both texts with fixed debug text.
            if (PlayData.Instance.DebugHiddenChoice)
            {
                switch (type)
                {
                    case CHOICE_TYPE.TYPE_1P:
                        isShow = false;
                        break;
                    case CHOICE_TYPE.TYPE_2P:
                        for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                        {
                            m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }
                        isShow = false;
                        break;
                    case CHOICE_TYPE.TYPE_3P:
                        for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                        {
                            m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }
                        isShow = false;
                        break;
                }
                //「答えを聞く」で文章変更
                enValue = "xxxxxxxxxxxxxxxxxxx";
                jpValue = "非表示選択肢の文章";
            }


            // The coroutine is started without waiting, so this method returns before the
            // comment's in animation has run.
            if (!isShow)
            {
                StartCoroutine(ShowHiddenChoice(enValue, jpValue));
            }
        }

        /// <summary>
        /// 表示されていない選択肢は、選択肢アニメーションを使ってコメントとして表示する。
        /// </summary>
        /// <param name="enValue">英語テキストベース</param>
        /// <param name="jpValue">日本語テキストベース</param>
        /// <returns></returns>
        private IEnumerator ShowHiddenChoice( string enValue, string jpValue )
        {
            // Sets isHiddenChoice so the next ChoiceOut animates the comment layout.
            Debug.Log("非表示選択肢");
            isHiddenChoice = true;
            // Writes the text into the single-choice slot and highlights its anim child. It then
            // switches all views to the SINGLE_CHOICE animation and runs the in animation for the
            // COMMENT type, which uses the 1p layout.
            this.m_SingleChoiceTextEn.text = enValue;
            this.m_SingleChoiceTextJp.text = jpValue;
            m_SingleChoiceTextEn.transform.parent.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)")
                .GetComponent<UguiInfoComponent>().View.StartAnimGoStop(MYSELF);

            ChoiceSelect(SINGLE_CHOICE);
            yield return ChoiceIn(CHOICE_TYPE.COMMENT );
        }
        #endregion

        #region DEBUG

        /// <summary>
        /// 会話の選択肢を選択
        /// </summary>
        /// <param name="type"></param>
        public void DebugChoice_OnClick(CHOICE_TYPE type, int idx)
        {
            //　選択したテキストを拾う
            DebugSelectSentence = m_choiceList.Where(x => x.EnglishText.Equals(m_answerList[idx])).ToList()[0].EnglishText;
        }
        #endregion
    }
}
