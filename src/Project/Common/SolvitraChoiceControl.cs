/*
 * Shows the answer choices for one dialogue step in a one-, two- or three-choice layout, marks the
 * one the player picked, and otherwise replays the answer as an extra hidden entry. A caller fills
 * the texts with SetChoiceText, which also records each slot's English answer in m_answerList. It
 * then plays the in-animation with ChoiceIn. After a pick, HideOtherChoice matches the chosen
 * English text against m_answerList by slot index and dims the other entries. When no slot
 * matches, or the debug hidden-choice flag is set, it starts ShowHiddenChoice, which writes the
 * answer into the third slot of the triple layout and sets isHiddenChoice. That flag makes the
 * next ChoiceOut play the out-animation on the single-choice view, and it makes the next
 * SetChoiceText re-enable the third sample-voice button. In debug edit mode, Start adds buttons
 * whose clicks copy a slot's English answer into DebugSelectSentence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EasingCore;
using ToolSystem;
using ToolSystem.Gfx;
using System;
using System.Linq;
namespace Project.Common
{
    /// <summary>
    /// Shows one, two or three answer choices, animates them in and out, marks the picked one and
    /// can replay a hidden choice. Fields prefixed m_env are used only when
    /// PlayData.Instance.IsSolvitraFlag is set; the other Text fields are used otherwise.
    /// </summary>
    public class SolvitraChoiceControl : MonoBehaviour
    {
        #region 変数定義

        #region エンビジョンコメント欄
        [Header("Solvitra")]
        [SerializeField] private GameObject m_envPlayerSpeakObj;
        /// <summary>
        /// Receives EnglishText in Learn mode and EditEnglishText in Practice mode. In Test mode it
        /// keeps the empty string left by ClearChoiceText.
        /// </summary>
        [SerializeField] private Text m_envSingleChoiceTextEn;
        [SerializeField] private Text m_envSingleChoiceTextJp;
        /// <summary>
        /// SetChoiceText activates this for TYPE_1P before it checks the Solvitra flag, so it is
        /// touched in both modes.
        /// </summary>
        [SerializeField] private GameObject m_envButtonSingleSampleVoice;  //ボタン //お手本
        /// <summary>
        /// Indexed by answer slot. HideOtherChoice deactivates the entries of slots that were not
        /// picked.
        /// </summary>
        [SerializeField] private List<GameObject> m_envButtonDoubleSampleVoice;  //ボタン //お手本
        /// <summary>
        /// Indexed by answer slot. ShowHiddenChoice reactivates entry 2 and makes its Button
        /// non-interactable, and SetChoiceText makes it interactable again once isHiddenChoice is
        /// set.
        /// </summary>
        [SerializeField] private List<GameObject> m_envButtonTripleSampleVoice;  //ボタン //お手本
        /// <summary>
        /// The array lengths drive the loops in SetChoiceText, which read choiceList[i] for each
        /// index, so the choice list passed in needs at least that many entries.
        /// </summary>
        [SerializeField] private Text[] m_envDoubleChoiceTextEnList = new Text[2];

        [SerializeField] private Text[] m_envDoubleChoiceTextJpList = new Text[2];

        [SerializeField] private Text[] m_envTripleChoiceTextEnList = new Text[3];

        [SerializeField] private Text[] m_envTripleChoiceTextJpList = new Text[3];
        /// <summary>
        /// Turned off by every Solvitra SetChoiceText call. HideOtherChoice turns it on when the
        /// single choice, or the last slot of the two- or three-choice layout, is the one picked.
        /// </summary>
        [SerializeField] private Image m_envButtomHighLight;

        /// <summary>
        /// Indexed by the idx values computed in Start, which range from 0 to 2. Its entries are
        /// hidden in Solvitra mode when debug edit is off.
        /// </summary>
        [SerializeField] private Button[] m_envDebugButton = new Button[3];
        /// <summary>
        /// Two separators between rows. The two-choice layout shows only [0] and the three-choice
        /// layout shows both. HideOtherChoice widens one or both of them, depending on the picked
        /// slot.
        /// </summary>
        [SerializeField] private Image[] m_envBorderImage = new Image[2];
        /// <summary>
        /// Width written into a border's sizeDelta.x when HideOtherChoice marks a pick. Only the x
        /// component changes; the height is kept.
        /// </summary>
        float m_envSelectBorderSize = 718;

        #endregion

        #region 旧式
        /// <summary>
        /// The visibility of these non-Solvitra texts is toggled through the UguiInfoComponent on
        /// each Text's parent (View.enabled), not through SetActive.
        /// </summary>
        [SerializeField] private Text[] m_DoubleChoiceTextEnList = new Text[2];

        [SerializeField] private Text[] m_DoubleChoiceTextJpList = new Text[2];

        [SerializeField] private Text[] m_TripleChoiceTextEnList = new Text[3];

        [SerializeField] private Text[] m_TripleChoiceTextJpList = new Text[3];
        #endregion
        /// <summary>
        /// Shown, together with m_mySelfObj, by SetMySelfText. SetChoiceText hides m_mySelfObj
        /// again when it is assigned.
        /// </summary>
        [SerializeField] private Text m_mySelfText;
        [SerializeField] private GameObject m_mySelfObj;
        /// <summary>
        /// Optional; Start hides it only when it is assigned and both PlayData flags are set.
        /// </summary>
        [SerializeField] private GameObject m_charaObj;

        /// <summary>
        /// Animation state names passed to StartAnimGoStop. MYSELF is also the starting value of
        /// mAnimName and the state played on the picked entry's talk_choice_anim.
        /// </summary>
        public const string MYSELF = "00";
        public const string SINGLE_CHOICE = "01";
        public const string DOUBLE_CHOICE = "02";
        public const string TRIPLE_CHOICE = "03";

        /// <summary>
        /// The state that Start plays on all four views. ChoiceSelect overwrites it.
        /// </summary>
        private string mAnimName = MYSELF;
        /// <summary>
        /// Set by ShowHiddenChoice and cleared by SetChoiceText. While it is true, ChoiceOut
        /// animates the COMMENT (single-choice) view instead of the type it was given.
        /// </summary>
        bool isHiddenChoice = false;
        /// <summary>
        /// Holds a reference to the list from the last SetChoiceText call, not a copy.
        /// DebugChoice_OnClick searches it.
        /// </summary>
        public List<ScenarioData.ScenarioDetails> m_choiceList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// English answers in slot order, rebuilt by each SetChoiceText call. HideOtherChoice
        /// compares enValue against it by index; for example, with answers "A","B","C" and enValue
        /// "B", only slot 1 is kept and slots 0 and 2 are dimmed.
        /// </summary>
        private List<string> m_answerList = new List<string>();

        [Space(25)]
        [SerializeField] private UguiInfoComponent m_choice_1pView;
        [SerializeField] private UguiInfoComponent m_choice_2pView;
        [SerializeField] private UguiInfoComponent m_choice_3pView;

        [SerializeField] private Text m_SingleChoiceTextEn;
        [SerializeField] private Text m_SingleChoiceTextJp;

        [SerializeField] private Text m_CommentText;

        [SerializeField] private UguiInfoComponent m_myselfView;

        /// <summary>
        /// Reset to an empty string in Start when debug edit is on, and filled by
        /// DebugChoice_OnClick.
        /// </summary>
        public string DebugSelectSentence { get; set; }

        /// <summary>
        /// SetAnimation maps COMMENT onto the same single-choice view as TYPE_1P.
        /// </summary>
        public enum CHOICE_TYPE
        {
            TYPE_1P,
            TYPE_2P,
            TYPE_3P,
            COMMENT,
            NONE
        }

        public CHOICE_TYPE type = CHOICE_TYPE.TYPE_1P;

        #endregion

        // Use this for initialization
        void Start()
        {
            // Brings all four views into the mAnimName state (MYSELF unless ChoiceSelect ran
            // earlier) so that they start out consistent.
            m_myselfView.View.StartAnimGoStop(mAnimName);
            m_choice_1pView.View.StartAnimGoStop(mAnimName);
            m_choice_2pView.View.StartAnimGoStop(mAnimName);
            m_choice_3pView.View.StartAnimGoStop(mAnimName);

            //デバック用 - 選択肢エディット
            if (PlayData.Instance.isDebugEvalEdit == true)
            {
                // The number of debug buttons follows the 1P view's child count. In Solvitra mode
                // that count must not exceed m_envDebugButton.Length, or indexing it throws.
                for (int i = 0; i < m_choice_1pView.transform.childCount; i++)
                {
                    RectTransform trans;
                    // Builds a 50x50 "◆" button anchored upper-left at offset (30,-70). Passing
                    // false to SetParent keeps those local values relative to the choice child
                    // instead of its world position.
                    trans = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft, new Vector2(30, -70), new Vector2(50, 50), "◆");
                    trans.SetParent(m_choice_1pView.transform.GetChild(i).transform, false);
                    // Placing the button last among its siblings draws it over the choice's other
                    // content.
                    trans.SetAsLastSibling();
                    var buttonComponent = trans.gameObject.GetComponent<Button>();

                    var childobj = m_choice_1pView.transform.GetChild(i);
                    var childobjName = childobj.name;

                    // Copying i into idx gives each lambda its own value. A lambda capturing the
                    // loop variable would see the value left after the loop finished.
                    int idx = i;
                    buttonComponent.onClick.AddListener(() =>
                    {
                        DebugChoice_OnClick(CHOICE_TYPE.TYPE_1P, idx);
                    });

                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        // Each of the three loops adds a listener to the same m_envDebugButton
                        // entries, so one button can run several listeners. They all resolve the
                        // same sentence, because DebugChoice_OnClick uses only idx and ignores the
                        // type.
                        m_envDebugButton[idx].gameObject.SetActive(true);
                        m_envDebugButton[idx].onClick.AddListener(() =>
                        {
                            DebugChoice_OnClick(CHOICE_TYPE.TYPE_1P, idx);
                        });
                    }
                }

                for (int i = 0; i < 2; i++)
                {
                    RectTransform trans;
                    trans = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft, new Vector2(30, -70), new Vector2(50, 50), "◆");
                    trans.SetParent(m_choice_2pView.transform.GetChild(i).transform, false);
                    trans.SetAsLastSibling();
                    var buttonComponent = trans.gameObject.GetComponent<Button>();

                    var childobj = m_choice_2pView.transform.GetChild(i);
                    var childobjName = childobj.name;

                    // Maps the children in reverse: child 0 goes to answer slot 1 and child 1 to
                    // slot 0.
                    int idx = 1 - i;
                    buttonComponent.onClick.AddListener(() =>
                    {
                        DebugChoice_OnClick(CHOICE_TYPE.TYPE_2P, idx);
                    });
                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        m_envDebugButton[idx].gameObject.SetActive(true);
                        m_envDebugButton[idx].onClick.AddListener(() =>
                        {
                            DebugChoice_OnClick(CHOICE_TYPE.TYPE_2P, idx);
                        });
                    }
                }

                for (int i = 0; i < 3; i++)
                {
                    RectTransform trans;
                    trans = InterfaceButton.Make("DebugSelectButton", InterfaceRectTransformType.UpperLeft, new Vector2(30, -70), new Vector2(50, 50), "◆");
                    trans.SetParent(m_choice_3pView.transform.GetChild(i).transform, false);
                    trans.SetAsLastSibling();
                    var buttonComponent = trans.gameObject.GetComponent<Button>();

                    var childobj = m_choice_3pView.transform.GetChild(i);
                    var childobjName = childobj.name;

                    // Child i maps to answer slot 2 - i; for example, child 0 goes to slot 2 and
                    // child 2 to slot 0.
                    int idx = 2 - i;
                    buttonComponent.onClick.AddListener(() =>
                    {
                        DebugChoice_OnClick(CHOICE_TYPE.TYPE_3P, idx);
                    });

                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        m_envDebugButton[idx].gameObject.SetActive(true);
                        m_envDebugButton[idx].onClick.AddListener(() =>
                        {
                            DebugChoice_OnClick(CHOICE_TYPE.TYPE_3P, idx);
                        });
                    }
                }

                // Empty until a debug button is pressed, so a reader can tell when nothing was
                // picked.
                DebugSelectSentence = "";
            }
            else
            {
                if (PlayData.Instance.IsSolvitraFlag == true)
                {
                    // Outside debug edit, the Solvitra debug buttons are hidden so they cannot be
                    // pressed.
                    for (int i = 0; i < m_envDebugButton.Length; i++)
                    {
                        m_envDebugButton[i].gameObject.SetActive(false);
                    }
                }
            }


            // The character object is hidden only when Solvitra mode and IsNoChangeScenarioChara
            // are both set. The null check lets scenes without one pass.
            if(PlayData.Instance.IsSolvitraFlag && PlayData.Instance.IsNoChangeScenarioChara &&  m_charaObj != null)
            {
                m_charaObj.SetActive(false);
            }

            //端末サイズに合わせてフォント変更
            if (PlayData.Instance.IsSolvitraFlag == false)
            {
                // Solvitra layouts keep their own font settings. Only the other layout is resized
                // for the device.
                FontUpdate();
            }
        }

        private void FontUpdate()
        {
            // The default case returns before any SetFontParam call, so content cases not listed
            // leave every font untouched.
            var fnsc = 0;
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    fnsc = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    fnsc = Font_Ctr.FNSC_TOEIC_QUIZ_1;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                    fnsc = Font_Ctr.FNSC_TOEIC_QUIZ_2;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    fnsc = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    fnsc = Font_Ctr.FNSC_INTERVIEW;
                    break;
                default:
                    return;
            }

            // Each Text gets the same scale value plus a location constant specific to its slot
            // and language.
            Font_Ctr.Instance.SetFontParam(m_SingleChoiceTextEn, fnsc, Font_Ctr.LOC_DOWN_WINDOW_1PC_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_SingleChoiceTextJp, fnsc, Font_Ctr.LOC_DOWN_WINDOW_1PC_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextEnList[0], fnsc, Font_Ctr.LOC_DOWN_WINDOW_2PC1_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextEnList[1], fnsc, Font_Ctr.LOC_DOWN_WINDOW_2PC2_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextJpList[0], fnsc, Font_Ctr.LOC_DOWN_WINDOW_2PC1_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_DoubleChoiceTextJpList[1], fnsc, Font_Ctr.LOC_DOWN_WINDOW_2PC2_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[0], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC1_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[1], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC2_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextEnList[2], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC3_ENG, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[0], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC1_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[1], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC2_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_TripleChoiceTextJpList[2], fnsc, Font_Ctr.LOC_DOWN_WINDOW_3PC3_JPN, Font_Ctr.FontType.AUTO);
            Font_Ctr.Instance.SetFontParam(m_CommentText, fnsc, Font_Ctr.LOC_DOWN_MESSAGE, Font_Ctr.FontType.AUTO);
        }

        public IEnumerator ChoiceIn(CHOICE_TYPE type)
        {
            // Waits on SetAnimation, which returns 0.02 s after it starts the animation, so the
            // caller resumes then and not when the animation ends.
            yield return StartCoroutine(SetAnimation(type, true));
        }

        public IEnumerator ChoiceOut(CHOICE_TYPE type)
        {
            // The texts are emptied before the out-animation starts, so the exit animation plays
            // with blank entries.
            ClearChoiceText();

            // After a hidden choice was shown, the exit runs on the COMMENT (single-choice) view
            // whatever type the caller passed.
            if (isHiddenChoice == true)
            {
                type = CHOICE_TYPE.COMMENT;
            }

            yield return StartCoroutine(SetAnimation(type, false));
        }

        IEnumerator SetAnimation(CHOICE_TYPE type, bool isPreview)
        {
            // Chooses the layout for the type. When animating in, it first sets every child's
            // talk_choice_anim to "non", which clears the MYSELF state that HideOtherChoice or
            // ShowHiddenChoice started on a picked entry.
            AbsoluteLayout anim = null;

            switch (type)
            {
                case CHOICE_TYPE.TYPE_1P:
                case CHOICE_TYPE.COMMENT:
                    anim = m_choice_1pView.View as AbsoluteLayout;
                    if (isPreview == true)
                    {
                        for (int i = 0; i < m_choice_1pView.transform.childCount; i++)
                        {
                            if (PlayData.Instance.IsSolvitraFlag == true)
                            {
                                m_envPlayerSpeakObj.SetActive(true);
                            }

                            // FindDeep searches the child's descendants by that name, and children
                            // without such an object are skipped.
                            var obj = m_choice_1pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)");
                            if (obj != null)
                            {
                                obj.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_2P:
                    anim = m_choice_2pView.View as AbsoluteLayout;
                    if (isPreview == true)
                    {
                        if (PlayData.Instance.IsSolvitraFlag == true)
                        {
                            m_envPlayerSpeakObj.SetActive(true);
                        }

                        for (int i = 0; i < m_choice_2pView.transform.childCount; i++)
                        {
                            var obj = m_choice_2pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)");
                            if (obj != null)
                            {
                                obj.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_3P:
                    anim = m_choice_3pView.View as AbsoluteLayout;
                    if (isPreview == true)
                    {
                        if (PlayData.Instance.IsSolvitraFlag == true)
                        {
                            m_envPlayerSpeakObj.SetActive(true);
                        }

                        for (int i = 0; i < m_choice_3pView.transform.childCount; i++)
                        {
                            var obj = m_choice_3pView.transform.GetChild(i).gameObject.FindDeep("talk_choice_anim (AbsoluteLayout)");
                            if (obj != null)
                            {
                                obj.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
                            }
                        }
                    }
                    break;
            }

            if (isPreview == true)
            {
                // Entering passes "go_in" and "st_stop" to the layout; leaving passes "go_out" and
                // "st_out".
                anim.StartAllAnimGoStop("go_in", "st_stop");
            }
            else
            {
                anim.StartAllAnimGoStop("go_out", "st_out");
            }

            // The coroutine ends after this short fixed wait, whatever the length of the
            // animation.
            yield return new  WaitForSeconds(0.02f);
        }

        public void ChoiceSelect(string name)
        {
            // Switches all four views to the same state name and remembers it in mAnimName.
            // ShowHiddenChoice calls this with TRIPLE_CHOICE to bring up the triple layout.
            m_myselfView.View.StartAnimGoStop(name);
            m_choice_1pView.View.StartAnimGoStop(name);
            m_choice_2pView.View.StartAnimGoStop(name);
            m_choice_3pView.View.StartAnimGoStop(name);
            mAnimName = name;
        }

        public void SetMySelfText(string text)
        {
            // Replaces the choice area with the player's own line. m_mySelfText's GameObject is
            // activated explicitly in case it was hidden separately from m_mySelfObj.
            m_envPlayerSpeakObj.SetActive(false);
            m_mySelfObj.SetActive(true);
            m_mySelfText.text = text;
            m_mySelfText.gameObject.SetActive(true);
        }

        public void SetChoiceText(CHOICE_TYPE type, List<ScenarioData.ScenarioDetails> choiceList)
        {
            // This must run before isHiddenChoice is reset below, because it undoes the
            // non-interactable state that ShowHiddenChoice put on sample-voice button 2.
            if (isHiddenChoice == true)
            {
                m_envButtonTripleSampleVoice[2].GetComponent<Button>().interactable = true;
            }
            isHiddenChoice = false;

            // Rebuilding the answer list here keeps the slot indexes used by HideOtherChoice and
            // DebugChoice_OnClick in line with the new choices.
            m_answerList.Clear();
            m_choiceList = choiceList;

            // Clearing first means Test mode, which writes no English text, shows empty English
            // fields instead of the previous step's.
            ClearChoiceText();

            if (PlayData.Instance.IsSolvitraFlag == true)
            {
                m_envPlayerSpeakObj.SetActive(true);
            }
            
            

            if(m_mySelfObj != null) m_mySelfObj.SetActive(false);

            switch (type)
            {
                case CHOICE_TYPE.TYPE_1P:
                    // This is activated for TYPE_1P before the mode check, so it runs in both
                    // modes.
                    m_envButtonSingleSampleVoice.SetActive(true);

                    // A single choice adds exactly one answer, at index 0.
                    m_answerList.Add(choiceList[0].EnglishText);

                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        if (PlayData.Instance.LPTMode == PlayData.LPT.Learn )
                        {
                            m_envSingleChoiceTextEn.text = choiceList[0].EnglishText;
                        }
                        else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice )
                        {
                            m_envSingleChoiceTextEn.text = choiceList[0].EditEnglishText;
                        }
                        else if (PlayData.Instance.LPTMode == PlayData.LPT.Test )
                        {
                            // テストモードは選択ボタンが非表示
                        }

                        // The parent Image marks the picked entry. It is turned off here and
                        // turned on again by HideOtherChoice.
                        var imgComp = m_envSingleChoiceTextEn.transform.parent.gameObject.GetComponent<Image>();

                        if (imgComp != null)
                        {
                            imgComp.enabled = false;
                        }

                        // Solvitra single choice uses the triple layout, so slots 1 and 2 are
                        // hidden to leave one entry.
                        m_envTripleChoiceTextEnList[1].transform.parent.gameObject.SetActive(false);
                        m_envTripleChoiceTextEnList[2].transform.parent.gameObject.SetActive(false);

                        m_envBorderImage[0].transform.gameObject.SetActive(false);
                        m_envBorderImage[1].transform.gameObject.SetActive(false);

                        if (m_envButtomHighLight.enabled == true)
                        {
                            m_envButtomHighLight.enabled = false;
                        }

                        // The Japanese text is written in every mode, including Test, where the
                        // English stays empty.
                        m_envSingleChoiceTextJp.text = choiceList[0].JapaneseText;
                    }
                    else
                    {
                        if (PlayData.Instance.LPTMode == PlayData.LPT.Learn )
                        {
                            m_SingleChoiceTextEn.text = choiceList[0].EnglishText;
                        }
                        else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice )
                        {
                            m_SingleChoiceTextEn.text = choiceList[0].EditEnglishText;
                        }
                        else if (PlayData.Instance.LPTMode == PlayData.LPT.Test)
                        {
                            // テストモードは選択ボタンが非表示
                        }

                        m_SingleChoiceTextJp.text = choiceList[0].JapaneseText;
                    }
                    break;
                case CHOICE_TYPE.TYPE_2P:
                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        //IMG差し替え
                        m_envTripleChoiceTextEnList[2].transform.parent.gameObject.SetActive(false);
                        m_envBorderImage[0].transform.gameObject.SetActive(true);
                        m_envBorderImage[1].transform.gameObject.SetActive(false);

                        if (m_envButtomHighLight.enabled == true)
                        {
                            m_envButtomHighLight.enabled = false;
                        }

                        // The loop runs over both slots, so choiceList must hold at least two
                        // entries. In Test mode the English parents are not activated and the
                        // English text is not set; the Japanese loop below still activates its
                        // parents.
                        for (int i = 0; i < m_envDoubleChoiceTextEnList.Length; i++)
                        {
                            m_envButtonDoubleSampleVoice[i].SetActive(true);

                            m_answerList.Add(choiceList[i].EnglishText);

                            var imgComp = m_envDoubleChoiceTextEnList[i].transform.parent.gameObject.GetComponent<Image>();

                            if (imgComp != null)
                            {
                                imgComp.enabled = false;
                            }
                            if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                            {
                                m_envDoubleChoiceTextEnList[i].transform.parent.gameObject.SetActive(true);
                                m_envDoubleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                            }
                            else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice)
                            {
                                m_envDoubleChoiceTextEnList[i].transform.parent.gameObject.SetActive(true);
                                m_envDoubleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                            }
                        }

                        for (int i = 0; i < m_envDoubleChoiceTextJpList.Length; i++)
                        {
                            m_envDoubleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                            m_envDoubleChoiceTextJpList[i].transform.parent.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // HideOtherChoice disables the parent views of unpicked entries, so Learn
                        // and Practice re-enable them each time. In Test mode they keep their
                        // previous state.
                        for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                        {
                            m_answerList.Add(choiceList[i].EnglishText);

                            if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                            {
                                m_DoubleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                                m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                            }
                            else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice )
                            {
                                m_DoubleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                                m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                            }
                            else if (PlayData.Instance.LPTMode == PlayData.LPT.Test )
                            {
                                // テストモードは選択ボタンが非表示
                            }
                        }

                        for (int i = 0; i < m_DoubleChoiceTextJpList.Length; i++)
                        {
                            m_DoubleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                            m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                        }
                    }
                    
                    break;
                case CHOICE_TYPE.TYPE_3P:
                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        //IMG差し替え
                        m_envBorderImage[0].transform.gameObject.SetActive(true);
                        m_envBorderImage[1].transform.gameObject.SetActive(true);

                        if (m_envButtomHighLight.enabled == true)
                        {
                            m_envButtomHighLight.enabled = false;
                        }

                        // The loop runs over three slots, so choiceList needs at least three
                        // entries. Every slot's sample-voice button is activated, including slot
                        // 2, which ShowHiddenChoice may have changed.
                        for (int i = 0; i < m_envTripleChoiceTextEnList.Length; i++)
                        {
                            m_envButtonTripleSampleVoice[i].SetActive(true);

                            m_answerList.Add(choiceList[i].EnglishText);

                            var imgComp = m_envTripleChoiceTextEnList[i].transform.parent.gameObject.GetComponent<Image>();

                            if (imgComp != null)
                            {
                                imgComp.enabled = false;
                            }

                            if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                            {
                                m_envTripleChoiceTextEnList[i].transform.parent.gameObject.SetActive(true);
                                m_envTripleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                            }
                            else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice )
                            {
                                m_envTripleChoiceTextEnList[i].transform.parent.gameObject.SetActive(true);
                                m_envTripleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                            }
                                else if (PlayData.Instance.LPTMode == PlayData.LPT.Test)
                            {
                                // テストモードは選択ボタンが非表示
                            }
                        }

                        for (int i = 0; i < m_envTripleChoiceTextJpList.Length; i++)
                        {
                            m_envTripleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                            m_envTripleChoiceTextJpList[i].transform.parent.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // These non-Solvitra texts follow the same per-mode rules as the Solvitra
                        // ones, but visibility is controlled through the parent's
                        // UguiInfoComponent view.
                        for (int i = 0; i < m_TripleChoiceTextEnList.Length; i++)
                        {

                            m_answerList.Add(choiceList[i].EnglishText);
                            if (PlayData.Instance.LPTMode == PlayData.LPT.Learn)
                            {
                                m_TripleChoiceTextEnList[i].text = choiceList[i].EnglishText;
                                m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                            }
                            else if (PlayData.Instance.LPTMode == PlayData.LPT.Practice )
                            {
                                m_TripleChoiceTextEnList[i].text = choiceList[i].EditEnglishText;
                                m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                            }
                                else if (PlayData.Instance.LPTMode == PlayData.LPT.Test)
                            {
                                // テストモードは選択ボタンが非表示
                            }

                        }

                        for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                        {
                            m_TripleChoiceTextJpList[i].text = choiceList[i].JapaneseText;
                            m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                        }
                    }
                    break;
            }
        }

        public void SetChoiceText(CHOICE_TYPE type, List<QuestionDetails> choiceList)
        {
            // Converts question answers into scenario details so that the main overload handles
            // both sources. Only the English and Japanese texts are copied, and EditEnglishText is
            // left as constructed.
            List<ScenarioData.ScenarioDetails> scenarioDetails = new List<ScenarioData.ScenarioDetails>();

            foreach (var detail in choiceList)
            {
                var s = new ScenarioData.ScenarioDetails();
                s.JapaneseText = detail.answerJp;
                s.EnglishText = detail.answerEn;
                scenarioDetails.Add(s);
            }

            SetChoiceText(type, scenarioDetails);
        }

        public void ClearChoiceText()
        {
            // Clears only the text set for the current mode and does not restore any visibility,
            // highlight or border state.
            if (PlayData.Instance.IsSolvitraFlag == true)
            {
                m_envPlayerSpeakObj.SetActive(false);
                m_envSingleChoiceTextEn.text = "";
                m_envSingleChoiceTextJp.text = "";

                for (int i = 0; i < m_envDoubleChoiceTextEnList.Length; i++)
                {
                    m_envDoubleChoiceTextEnList[i].text = "";
                }

                for (int i = 0; i < m_envDoubleChoiceTextJpList.Length; i++)
                {
                    m_envDoubleChoiceTextJpList[i].text = "";
                }

                for (int i = 0; i < m_envTripleChoiceTextEnList.Length; i++)
                {
                    m_envTripleChoiceTextEnList[i].text = "";
                }

                for (int i = 0; i < m_envTripleChoiceTextJpList.Length; i++)
                {
                    m_envTripleChoiceTextJpList[i].text = "";
                }
            }
            else
            {
                m_SingleChoiceTextEn.text = "";
                m_SingleChoiceTextJp.text = "";

                for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                {
                    m_DoubleChoiceTextEnList[i].text = "";
                }

                for (int i = 0; i < m_DoubleChoiceTextJpList.Length; i++)
                {
                    m_DoubleChoiceTextJpList[i].text = "";
                }

                for (int i = 0; i < m_TripleChoiceTextEnList.Length; i++)
                {
                    m_TripleChoiceTextEnList[i].text = "";
                }

                for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                {
                    m_TripleChoiceTextJpList[i].text = "";
                }
            }
        }

        public void HideOtherChoice(CHOICE_TYPE type, string enValue, string jpValue)
        {
            // Becomes true once some slot matches enValue, and it is always set for TYPE_1P. If it
            // is still false at the end, the answer matched no slot and is replayed as a hidden
            // choice; for example, answers "A","B","C" with enValue "D" dim all three slots and
            // then show "D" in slot 2.
            bool isEnvRetryFlag = false;
            switch (type)
            {
                case CHOICE_TYPE.TYPE_1P:
                    if (PlayData.Instance.IsSolvitraFlag == true)
                    {
                        var imgComp = m_envSingleChoiceTextEn.transform.parent.gameObject.GetComponent<Image>();

                        // In Learn mode the English field already holds EnglishText. Practice
                        // (EditEnglishText) and Test (empty) get the chosen value written in.
                        if (PlayData.Instance.LPTMode != PlayData.LPT.Learn)
                        {
                            m_envSingleChoiceTextEn.text = enValue;
                        }
                        
                        if (imgComp != null)
                        {
                            imgComp.enabled = true;
                        }

                        m_envButtomHighLight.enabled = true;
                    }

                    // The non-Solvitra texts are written in both modes so the 1P animation below
                    // has content.
                    m_SingleChoiceTextEn.text = enValue;
                    m_SingleChoiceTextJp.text = jpValue;

                    var txtList1P = m_SingleChoiceTextEn.transform.parent.transform;
                    // The animation component is found by a fixed path under the Text's parent and
                    // set to MYSELF to mark the entry as picked.
                    var comp1P =  txtList1P.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    comp1P.View.StartAnimGoStop(MYSELF);

                    isEnvRetryFlag = true;
                    break;
                case CHOICE_TYPE.TYPE_2P:
                    for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                    {
                        // Uses exact, case-sensitive string equality against the answer stored for
                        // that slot, so enValue must be one of the English texts that
                        // SetChoiceText recorded to count as a pick.
                        if (m_answerList[i].Equals(enValue) == false )
                        {
                            //透明にして選べなくする
                            m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_envDoubleChoiceTextEnList[i].text = "";
                            m_envDoubleChoiceTextJpList[i].text = "";
                            m_envButtonDoubleSampleVoice[i].SetActive(false);
                        }
                        else
                        {
                            if (PlayData.Instance.IsSolvitraFlag == true)
                            {
                                var imgComp = m_envDoubleChoiceTextEnList[i].transform.parent.gameObject.GetComponent<Image>();
                                if (PlayData.Instance.LPTMode != PlayData.LPT.Learn)
                                {
                                    m_envDoubleChoiceTextEnList[i].text = enValue;
                                }
                                
                                if (imgComp != null)
                                {
                                    imgComp.enabled = true;
                                }

                                // Picking either slot widens border 0. Picking slot 1 also turns
                                // on the bottom highlight.
                                if (i == 0)
                                {
                                    RectTransform borderRect;
                                    borderRect = m_envBorderImage[0].gameObject.GetComponent<RectTransform>();
                                    Vector2 v = borderRect.sizeDelta;
                                    v.x = m_envSelectBorderSize;
                                    borderRect.sizeDelta = v;
                                }
                                else
                                {
                                    m_envButtomHighLight.enabled = true;
                                    RectTransform borderRect;
                                    borderRect = m_envBorderImage[0].gameObject.GetComponent<RectTransform>();
                                    Vector2 v = borderRect.sizeDelta;
                                    v.x = m_envSelectBorderSize;
                                    borderRect.sizeDelta = v;
                                }
                            }

                            m_DoubleChoiceTextEnList[i].text = enValue;
                            m_DoubleChoiceTextJpList[i].text = jpValue;

                            var txtList2P = m_DoubleChoiceTextEnList[i].transform.parent.transform;
                            var comp2P = txtList2P.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                            comp2P.View.StartAnimGoStop(MYSELF);

                            isEnvRetryFlag = true;
                        }
                    }
                    break;
                case CHOICE_TYPE.TYPE_3P:

                    for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                    {
                        if (m_answerList[i].Equals(enValue) == false )
                        {
                            //消えているtext回り
                            m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_envTripleChoiceTextEnList[i].text = "";
                            m_envTripleChoiceTextJpList[i].text = "";
                            m_envButtonTripleSampleVoice[i].SetActive(false);
                        }
                        else
                        {
                            if (PlayData.Instance.IsSolvitraFlag == true)
                            {
                                var imgComp = m_envTripleChoiceTextEnList[i].transform.parent.gameObject.GetComponent<Image>();
                                if (PlayData.Instance.LPTMode != PlayData.LPT.Learn)
                                {
                                    m_envTripleChoiceTextEnList[i].text = enValue;
                                }
                                
                                if (imgComp != null)
                                {
                                    imgComp.enabled = true;
                                }

                                // Slot 0 widens border 0, slot 1 widens both borders, and slot 2
                                // widens border 1 and turns on the bottom highlight.
                                if (i == 0)
                                {
                                    RectTransform borderRect;
                                    borderRect = m_envBorderImage[0].gameObject.GetComponent<RectTransform>();
                                    Vector2 v = borderRect.sizeDelta;
                                    v.x = m_envSelectBorderSize;
                                    borderRect.sizeDelta = v;
                                }
                                else if (i == 1)
                                {
                                    foreach (var child in m_envBorderImage)
                                    {
                                        RectTransform borderRect;
                                        borderRect = child.gameObject.GetComponent<RectTransform>();
                                        Vector2 v = borderRect.sizeDelta;
                                        v.x = m_envSelectBorderSize;
                                        borderRect.sizeDelta = v;
                                    }

                                }
                                else
                                {
                                    m_envButtomHighLight.enabled = true;
                                    RectTransform borderRect;
                                    borderRect = m_envBorderImage[1].gameObject.GetComponent<RectTransform>();
                                    Vector2 v = borderRect.sizeDelta;
                                    v.x = m_envSelectBorderSize;
                                    borderRect.sizeDelta = v;
                                }
                            }
                            
                            
                            m_TripleChoiceTextEnList[i].text = enValue;
                            m_TripleChoiceTextJpList[i].text = jpValue;
                            var txtList3P = m_TripleChoiceTextEnList[i].transform.parent.transform;
                            var comp3P = txtList3P.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                            comp3P.View.StartAnimGoStop(MYSELF);

                            isEnvRetryFlag = true;
                        }
                    }
                    break;
            }

            // The debug hidden-choice mode forces the hidden-choice path. It dims every entry of
            // the two- and three-choice layouts and resets the flag. For TYPE_1P it only resets
            // the flag, so the marked single entry stays.
            if(PlayData.Instance.DebugHiddenChoice == true)
            {
                switch (type)
                {
                    case CHOICE_TYPE.TYPE_1P:
                        isEnvRetryFlag = false;
                        break;
                    case CHOICE_TYPE.TYPE_2P:
                        for (int i = 0; i < m_DoubleChoiceTextEnList.Length; i++)
                        { 
                                //消えているtext回り
                                m_DoubleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                                m_DoubleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }

                        isEnvRetryFlag = false;
                        break;
                    case CHOICE_TYPE.TYPE_3P:
                        for (int i = 0; i < m_TripleChoiceTextJpList.Length; i++)
                        {
                            //消えているtext回り
                            m_TripleChoiceTextEnList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                            m_TripleChoiceTextJpList[i].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                        }

                        isEnvRetryFlag = false;
                        break;
                }

                enValue = "xxxxxxxxxxxxxxxxxxx";
                jpValue = "非表示選択肢の文章";
            }

            //再生して消えていく 3pのパーツで表示をする
            if (isEnvRetryFlag == false)
            {
                // Started without waiting, so HideOtherChoice returns before the hidden entry's
                // in-animation begins.
                StartCoroutine(ShowHiddenChoice(enValue, jpValue));
            }
        }

        IEnumerator ShowHiddenChoice(string enValue, string jpValue)
        {
            // Logs each time the hidden-choice path runs.
            Debug.Log("非表示選択肢");

            // Set first so that a later ChoiceOut uses the COMMENT view and the next SetChoiceText
            // makes button 2 interactable again.
            isHiddenChoice = true;

            // The hidden answer always goes in the third slot of the triple layout, whatever type
            // the step originally used.
            var idx = 2;

            // Re-enables the slot 2 views that HideOtherChoice may have disabled.
            m_TripleChoiceTextEnList[idx].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
            m_TripleChoiceTextJpList[idx].transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;

            // Writes both text sets so the entry shows in either mode.
            m_envTripleChoiceTextEnList[idx].text = enValue;
            m_envTripleChoiceTextJpList[idx].text = jpValue;
            m_TripleChoiceTextEnList[idx].text = enValue;
            m_TripleChoiceTextJpList[idx].text = jpValue;

            var txtList3P = m_TripleChoiceTextEnList[idx].transform.parent.transform;
            var comp3P = txtList3P.transform.Find("tbl_talk_choice (AbsoluteLayout)/talk_choice_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            comp3P.View.StartAnimGoStop(MYSELF);

            // The sample-voice button is shown but disabled for the hidden entry.
            m_envButtonTripleSampleVoice[idx].SetActive(true);
            m_envButtonTripleSampleVoice[idx].GetComponent<Button>().interactable = false;

            var imgComp = m_envTripleChoiceTextEnList[idx].transform.parent.gameObject.GetComponent<Image>();
            if (imgComp != null)
            {
                imgComp.enabled = true;
            }

            // Switches every view to the triple state. ChoiceIn below then plays the in-animation,
            // which sets each triple child's talk_choice_anim to "non".
            ChoiceSelect(TRIPLE_CHOICE);

            // Yielding the nested enumerator makes Unity run ChoiceIn to completion before this
            // coroutine ends.
            yield return ChoiceIn(CHOICE_TYPE.TYPE_3P);
        }

        public void DebugChoice_OnClick(CHOICE_TYPE type, int idx)
        {
            // Takes the English answer stored for slot idx and returns the EnglishText of the
            // first m_choiceList entry equal to it. The type argument is not used, and
            // SetChoiceText must have recorded at least idx + 1 answers.
            DebugSelectSentence = m_choiceList.Where(x => x.EnglishText.Equals(m_answerList[idx])).ToList()[0].EnglishText;
        }
    }
}
