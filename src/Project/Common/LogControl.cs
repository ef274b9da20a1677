/*
 * Builds and shows a scrollable conversation log from scenario lines. Start wires the close button
 * and gives the content object a vertical layout and a size fitter. SetLogList copies the lines
 * and starts a coroutine that instantiates one row prefab per line, then resets the scroll
 * position after one frame. For each row, the speaker kind (narration, player or NPC) decides
 * which child blocks stay active, the NPC face sprite and which texts are filled, while the
 * current content case picks both the row prefab and the font set. Closing plays a button sound
 * and destroys the log object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;

namespace Project.Common
{
    public class LogControl : MonoBehaviour
    {
        /// <summary>
        /// The order must match the sprites in m_CharIcons, because each member's numeric value is
        /// used as an index into that list.
        /// </summary>
        private enum CharIndex
        {
            Alicia,
            Ralph,
            Lindsey,
            Daniel,
            Ted,
            Emmy
        };

        // 各キャラクター画像
        [SerializeField] private List<Sprite> m_CharIcons;

        // 閉じるボタン
        [SerializeField] private LayoutUGUIButton m_closeButton;

        // ViewPort上に更新
        [SerializeField] private GameObject m_ParentContent;

        // ログ専用Prefab
        [SerializeField] private GameObject m_HistoryNode;

        // AI対話ログ専用Prefab
        [SerializeField] private GameObject m_AITalkHistoryNode;

        private const string NODE_NPC_OBJ_NAME = "Npc";
        private const string NODE_PLAYER_OBJ_NAME = "Player";
        private const string NODE_MONOLOGUE_OBJ_NAME = "Monologue";
        private const string NODE_FACE_IMAGE_OBJ_NAME = "FaceImage";
        private const string NODE_CHAR_NAME_OBJ_NAME = "CharName";
        private const string NODE_SENTENCE_OBJ_NAME = "Sentence";
        private const string NODE_SENTENCE_EN_OBJ_NAME = "SentenceEN";
        private const string NODE_SENTENCE_JP_OBJ_NAME = "SentenceJP";
        private const string NODE_SENTENCE_ALL_OBJ_NAME = "SentenceAll";
        /// <summary>
        /// Own copy of the lines to show; SetLogList refills it and PreviewLog reads it.
        /// </summary>
        private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();

        private void Start()
        {
            m_closeButton.onClick.AddListener(LogCloseButton_OnClick);

            // Control and force-expand are all off, so children keep their prefab sizes and the
            // group only stacks them vertically.
            var vlg = m_ParentContent.gameObject.AddComponent<VerticalLayoutGroup>();
            vlg.childControlWidth = false;
            vlg.childControlHeight = false;
            vlg.childForceExpandWidth = false;
            vlg.childForceExpandHeight = false;

            // Preferred-size fitting makes the content grow with its rows, which gives the scroll
            // view the full log height to scroll over.
            var csf = m_ParentContent.gameObject.AddComponent<ContentSizeFitter>();
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        /// <summary>
        /// Earlier rows are not removed here, so each call appends a fresh set of rows after any
        /// that were already built.
        /// </summary>
        public void SetLogList(List<ScenarioData.ScenarioDetails> list)
        {
            // Clearing and then copying means later changes to the caller's list do not change
            // what is shown.
            m_talkLogList.Clear();
            m_talkLogList.AddRange(list);

            StartCoroutine(PreviewLog());
        }

        private IEnumerator PreviewLog()
        {
            foreach (var details in m_talkLogList)
            {
                CreateHistory(details);
            }
            // Waiting one frame lets the layout group and size fitter compute the new content
            // height; setting the scroll position earlier would use the old size.
            yield return null;

            // Requires the content's parent to carry a ScrollRectEx; the vertical position is set
            // to the 0 end of its range.
            m_ParentContent.transform.parent.GetComponent<ScrollRectEx>().verticalNormalizedPosition = 0f;
        }

        private void CreateHistory(ScenarioData.ScenarioDetails details)
        {
            GameObject obj;
            // AI talk rows use their own prefab; every other content case shares the standard
            // history prefab.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
            {
                obj = Instantiate(m_AITalkHistoryNode);
            }
            else
            {
                obj = Instantiate(m_HistoryNode);
            }
            // SetParent keeps the world transform by default, which can leave the row scaled by
            // its new parent, so the local scale is reset to 1 afterwards.
            obj.transform.SetParent(m_ParentContent.transform);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            bool helpSentenceFlg = false;
            bool playerFlg = false;
            int fontNameType = 0;
            string text;
            int fontParamType;

            // Only introduction, role playing and interview have a font set; any other case, AI
            // talk included, leaves -1, and then no font parameters are applied below.
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    fontNameType = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    fontNameType = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    fontNameType = Font_Ctr.FNSC_INTERVIEW;
                    break;
                default:
                    fontNameType = -1;
                    break;
            }

            // An empty name is treated as narration, so only the Monologue block stays active.
            if (string.IsNullOrEmpty(details.Name))
            {
                obj.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                obj.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
            }
            else if (details.Name.Equals(NODE_PLAYER_OBJ_NAME))
            {   //Playerの発言
                // The literal speaker name Player marks the player's own line; only the Player
                // block is kept, and the flag later selects the player font styles.
                playerFlg = true;

                obj.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                obj.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
            }
            else
            {
                playerFlg = false;

                // Any other name is an NPC line, so Player and Monologue are hidden before the
                // face is set.
                obj.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
                obj.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);

                // Player and Monologue were just deactivated, and GetComponentsInChildren skips
                // inactive objects by default, so only FaceImage images outside those blocks are
                // found; the prefab must have at least one, or the index below fails.
                var faceImgComps = obj.GetComponentsInChildren<Image>().Where(x => x.name.Equals(NODE_FACE_IMAGE_OBJ_NAME)).ToArray();

                var faceImgComp = faceImgComps[0];
                // The name is mapped through PlayData.GetCharName before matching, and any result
                // outside the six known names falls back to the Emmy icon.
                switch (PlayData.GetCharName(details.Name))
                {
                    case "Alicia":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Alicia];
                        break;
                    case "Ralph":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Ralph];
                        break;
                    case "Lindsey":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Lindsey];
                        break;
                    case "Daniel":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Daniel];
                        break;
                    case "Ted":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Ted];
                        break;
                    case "Emmy":
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                    default:
                        faceImgComp.sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                }

                // Only NPC lines can become help sentences; Command must be non-null here because
                // Equals is called on it.
                if (details.Command.Equals("HelpSentence"))
                {
                    helpSentenceFlg = true;
                }
            }

            // text and fontParamType are set once before the loop and change only when a child's
            // name matches, so a value can carry over to the next Text component.
            text = "";
            fontParamType = -1;
            // Like the image search, this finds only Text components on active objects, so texts
            // inside the hidden blocks are skipped.
            Text[] comps = obj.GetComponentsInChildren<Text>();
            foreach (var t in comps)
            {
                // A help sentence shows the speaker name and the Japanese text in SentenceAll and
                // hides the three single-language sentence texts.
                if (helpSentenceFlg)
                {
                    if (t.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                    {
                        text = PlayData.GetCharName(details.Name);
                        fontParamType = Font_Ctr.LOC_TALK_LOG_NAME;
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_OBJ_NAME)
                        || t.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME)
                        || t.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME))
                    {
                        t.gameObject.SetActive(false);
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME))
                    {
                        t.gameObject.SetActive(true);
                        text = details.JapaneseText;
                        fontParamType = Font_Ctr.LOC_TALK_LOG_TEXT_ALL;
                    }
                }
                else
                {
                    if (t.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                    {
                        text = PlayData.GetCharName(details.Name);
                        fontParamType = Font_Ctr.LOC_TALK_LOG_NAME;
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_OBJ_NAME))
                    {
                        // The monologue sentence uses English when present and Japanese otherwise;
                        // for example, an empty EnglishText with JapaneseText set shows the
                        // Japanese line.
                        text = !string.IsNullOrEmpty(details.EnglishText) ? details.EnglishText : details.JapaneseText;
                        fontParamType = Font_Ctr.LOC_TALK_LOG_MONOLOGUE_TEXT;
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME))
                    {
                        text = details.EnglishText;
                        // Player and NPC lines use different font parameter sets for the same
                        // English or Japanese field.
                        if (playerFlg)
                        {
                            fontParamType = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_EN;
                        }
                        else
                        {
                            fontParamType = Font_Ctr.LOC_TALK_LOG_TEXT_EN;
                        }
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME))
                    {
                        text = details.JapaneseText;
                        if (playerFlg)
                        {
                            fontParamType = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_JP;
                        }
                        else
                        {
                            fontParamType = Font_Ctr.LOC_TALK_LOG_TEXT_JP;
                        }
                    }
                    if (t.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME))
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                // A null text, such as a missing EnglishText, leaves that component's text and
                // font as they are in the prefab.
                if (text == null)
                {
                    continue;
                }
                if (PlayData.Instance.isDebugWrap == false)
                {
                    // Unless the debug wrap flag is on, ordinary spaces become no-break spaces, so
                    // line wrapping does not split the line at word gaps.
                    text = text.Replace(" ", "\u00A0");
                }
                t.text = text;
                // Font parameters need both a font set from the content case and a parameter type
                // from a matched child name.
                if (fontNameType != -1 && fontParamType != -1)
                {
                    Font_Ctr.Instance.SetFontParam(
                        t,
                        fontNameType,
                        fontParamType,
                        Font_Ctr.FontType.AUTO
                    );
                }
            }
        }

        public void LogCloseButton_OnClick()
        {
            // Plays the select sound before destroying the GameObject this component is on.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Destroy(this.gameObject);
        }
    }
}
