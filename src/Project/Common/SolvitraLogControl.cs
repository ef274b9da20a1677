/*
 * Builds a scrollable conversation log from a list of scenario lines and lets the player replay a
 * line's voice. SetLogList copies the lines and starts PreviewLog, which runs CreateHistory for
 * each line in list order before its first yield, then one frame later scrolls to the bottom.
 * CreateHistory clones one node per line, shows the NPC, player or monologue part by speaker name,
 * fills the node's Text children, and in Solvitra mode wires a button to
 * ExamplePlayButton_OnClick, which plays the voice through VoiceManager. The fields isCharIcon and
 * buttomSprite carry over from one CreateHistory call to the next, so the order of the lines
 * changes how bubbles are drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
namespace Project.Common
{
    /// <summary>
    /// Solvitraログ画面コントロールクラス
    /// </summary>
    public class SolvitraLogControl : MonoBehaviour
    {
        [SerializeField] Button m_envCloseButton;
        Button m_envExamplePlayButton;

        [SerializeField] GameObject m_ParentContent;
        [SerializeField] GameObject m_HistoryNode;
        [SerializeField] GameObject m_AITalkHistoryNode;
        /// <summary>
        /// Indexed by the int value of CharIndex, so the inspector list must follow the enum order
        /// and hold at least nine sprites; Daniel reads index 8.
        /// </summary>
        [SerializeField] private List<Sprite> m_CharIcons;
        private bool isBreak = false;

        /// <summary>
        /// Looked up in Start among the parent's children; it may be null, which
        /// ExamplePlayButton_OnClick checks before use.
        /// </summary>
        protected SolvitraAITalkButtonController m_micEventCtrl;

        private IEnumerator m_ExampleCoroutine;

        private AudioSource voiceAudio = null;

        /// <summary>
        /// Child names matched by Find or by name comparison; the prefabs must use these exact
        /// names, because a failed Find returns null and the following gameObject access throws.
        /// </summary>
        private const string NODE_NPC_OBJ_NAME = "Npc";
        private const string NODE_PLAYER_OBJ_NAME = "Player";
        private const string NODE_MONOLOGUE_OBJ_NAME = "Monologue";
        private const string NODE_FACE_IMAGE_OBJ_NAME = "FaceImage";
        private const string NODE_CHAR_NAME_OBJ_NAME = "CharName";
        private const string NODE_SENTENCE_OBJ_NAME = "Sentence";
        private const string NODE_SENTENCE_EN_OBJ_NAME = "SentenceEN";
        private const string NODE_SENTENCE_JP_OBJ_NAME = "SentenceJP";
        private const string NODE_SENTENCE_ALL_OBJ_NAME = "SentenceAll";
        private const string NODE_BUTTON_VOICE_OBJ_NAME = "voiceIcon";

        /// <summary>
        /// Gett is the slot used for the name "Geppetto".
        /// </summary>
        private enum CharIndex
        {
            Alicia,
            Emmy,
            Ralph,
            Lindsey,
            LindseyCasual,
            Ted,
            John,
            Gett,
            Daniel
        }
        //キャラ表示
        private bool isCharIcon = false;

        private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
        /// <summary>
        /// Saved from the bottom part of the first bubble in a run of lines with no Japanese text,
        /// and put on the top part of later bubbles in that run; it stays null until the first such
        /// line.
        /// </summary>
        private Sprite buttomSprite;
        /// <summary>
        /// Adds the layout components at runtime: children keep their own sizes, are stacked 16
        /// units apart with 48 units of bottom padding, and the content resizes to fit them, which
        /// sets the ScrollRect's scroll range.
        /// </summary>
        private void Start()
        {
            m_micEventCtrl = transform.parent.GetComponentInChildren<SolvitraAITalkButtonController>();
            this.m_envCloseButton.onClick.AddListener(this.LogCloseButton_OnClick);

            //NPC,Playerオブジェクトのパディングを設定する
            VerticalLayoutGroup content_layout = m_ParentContent.gameObject.AddComponent<VerticalLayoutGroup>();
            content_layout.childControlWidth = false;
            content_layout.childControlHeight = false;
            content_layout.childForceExpandWidth = false;
            content_layout.childForceExpandHeight = false;
            content_layout.padding.bottom = 48;
            content_layout.spacing = 16;
            ContentSizeFitter fitter = m_ParentContent.gameObject.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        }

        /// <summary>
        /// The list is replaced, but nodes already created under m_ParentContent stay, so each call
        /// adds new nodes after them.
        /// </summary>
        public void SetLogList(List<ScenarioData.ScenarioDetails> list)
        {
            this.m_talkLogList.Clear();
            this.m_talkLogList.AddRange(list);
            Debug.LogWarning("SetLogList : SetLogList");
            StartCoroutine(PreviewLog());
        }

        private IEnumerator PreviewLog()
        {
            Debug.LogWarning("PreviewLog : CreateHistory");
            foreach (ScenarioData.ScenarioDetails time in m_talkLogList)
            {
                this.CreateHistory(time);
            }
            // Waiting one frame lets the layout resize the content before scrolling; 0 is the
            // bottom, so the newest line is shown.
            yield return null;
            // Expects the ScrollRect on the content's grandparent; if it is missing, GetComponent
            // returns null and this line throws.
            this.m_ParentContent.transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        }

        private void CreateHistory(ScenarioData.ScenarioDetails details)
        {
            GameObject node;
            // AITALK lessons use their own node prefab; every other case uses the standard one.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
            {
                node = UnityEngine.Object.Instantiate(this.m_AITalkHistoryNode);
            }
            else
            {
                node = UnityEngine.Object.Instantiate(this.m_HistoryNode);
            }
            node.transform.SetParent(m_ParentContent.transform);
            node.transform.localScale = new Vector3(1f, 1f, 1f);
            //ヘルプ文を警告色で表示する
            bool isHelpSentence = false;
            
            //会話か独白の場合、丸吹き出しが左になる
            bool isPlayer = false;
            //フォントタイプを決める特殊文字
            int keepFont = 0;

            // AITALK and any other case not listed get -1, which skips the font change at the end
            // of the Text loop.
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    keepFont = Font_Ctr.FNSC_INTRODUCTION;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    keepFont = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    keepFont = Font_Ctr.FNSC_INTERVIEW;
                    break;
                default:
                    keepFont = -1;
                    break;
            }
            // An empty Name makes the line a monologue: the NPC and player parts are hidden and
            // Monologue stays as the prefab has it.
            if (string.IsNullOrEmpty(details.Name))
            {
                node.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                node.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
            }
            else if (NODE_PLAYER_OBJ_NAME.Equals(details.Name))
            {
                isPlayer = true;
                // A player line clears isCharIcon, so the next NPC line in the Solvitra layout
                // shows its portrait again.
                if (this.isCharIcon)
                {
                    this.isCharIcon = false;
                }
                node.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                node.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
            }
            else
            {
                isPlayer = false;
                node.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
                node.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
                //喋ったキャラによって画像を表示する
                Image icon = node.GetComponentsInChildren<Image>().Where(x => x.name.Equals(NODE_FACE_IMAGE_OBJ_NAME)).ToArray()[0];
                // Matches the name returned by GetCharName, not details.Name; an unknown name
                // falls to the default and shows Emmy.
                switch (PlayData.GetCharName(details.Name))
                {
                    case "Alicia":
                        icon.sprite = m_CharIcons[(int)CharIndex.Alicia];
                        break;
                    case "Ralph":
                        icon.sprite = m_CharIcons[(int)CharIndex.Ralph];
                        break;
                    case "Lindsey":
                        // The casual sprite is chosen from the playing character's English name,
                        // not from the line itself.
                        if (PlayData.Instance.m_playCharacterNameEn == "LindseyCasual")
                        {
                            icon.sprite = m_CharIcons[(int)CharIndex.LindseyCasual];
                        }
                        else
                        {
                            icon.sprite = m_CharIcons[(int)CharIndex.Lindsey];
                        }
                        break;
                    case "Ted":
                        icon.sprite = m_CharIcons[(int)CharIndex.Ted];
                        break;
                    case "Emmy":
                        icon.sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                    case "John":
                        icon.sprite = m_CharIcons[(int)CharIndex.John];
                        break;
                    case "Geppetto":
                        icon.sprite = m_CharIcons[(int)CharIndex.Gett];
                        break;
                    case "Daniel":
                        icon.sprite = m_CharIcons[(int)CharIndex.Daniel];
                        break;

                    default:
                        icon.sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                }
                // Command must be non-null here, since Equals is called on it; only NPC lines can
                // become help sentences.
                if (details.Command.Equals("HelpSentence"))
                {
                    isHelpSentence = true;
                }
            }
            string text = "";
            // -1 means no text role has been recognised yet, and it keeps the font call below from
            // running.
            int fontName = -1;
            //残りのUIを取得する
            foreach (Text obj in node.GetComponentsInChildren<Text>())
            {
                if (isHelpSentence)
                {
                    //ヘルプ文の場合
                    //キャラ名称を一括で日本語表示にする
                    if (obj.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                    {
                        text = PlayData.GetCharName(details.Name);
                        fontName = Font_Ctr.LOC_TALK_LOG_NAME;
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_OBJ_NAME) ||
                        obj.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME) ||
                        obj.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME))
                    {
                        // A help sentence hides the three normal sentence fields and shows only
                        // SentenceAll, filled with the Japanese text.
                        obj.gameObject.SetActive(false);
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME))
                    {
                        obj.gameObject.SetActive(true);
                        text = details.JapaneseText;
                        fontName = Font_Ctr.LOC_TALK_LOG_TEXT_ALL;
                    }
                }
                else
                {
                    //通常会話文
                    if (obj.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                    {
                        text = PlayData.GetCharName(details.Name);
                        fontName = Font_Ctr.LOC_TALK_LOG_NAME;
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_OBJ_NAME))
                    {
                        // Example: EnglishText "" and JapaneseText "はい" shows "はい"; any non-empty
                        // English text wins.
                        text = string.IsNullOrEmpty(details.EnglishText) ? details.JapaneseText : details.EnglishText;
                        fontName = Font_Ctr.LOC_TALK_LOG_MONOLOGUE_TEXT;
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME))
                    {
                        text = details.EnglishText;
                        if (isPlayer)
                        {
                            fontName = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_EN;
                        }
                        else
                        {
                            fontName = Font_Ctr.LOC_TALK_LOG_TEXT_EN;
                        }

                        // isCharIcon here still holds the previous line's value when SentenceEN is
                        // visited before SentenceJP, so a continuation line gets an English text
                        // width of 580.
                        if (PlayData.Instance.IsSolvitraFlag && isCharIcon)
                        {
                            var sz = obj.gameObject.GetComponent<RectTransform>().sizeDelta;
                            sz.x = 580.0f;
                            obj.gameObject.GetComponent<RectTransform>().sizeDelta = sz;
                        }
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME))
                    {
                        text = details.JapaneseText;
                        if (isPlayer)
                        {
                            fontName = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_JP;
                        }
                        else
                        {
                            fontName = Font_Ctr.LOC_TALK_LOG_TEXT_JP;
                        }
                        if (PlayData.Instance.IsSolvitraFlag)
                        {
                            // In the Solvitra layout, a line with no Japanese text hides the JP
                            // text and the voice button, widens the bubble parts to 656 and greys
                            // them, and marks the next line as a continuation.
                            if (text == "")
                            {
                                obj.gameObject.SetActive(false);

                                // Takes the first Button named voiceIcon; the node must have one,
                                // or indexing the empty array throws.
                                node.GetComponentsInChildren<Button>().Where(x => x.name.Equals(NODE_BUTTON_VOICE_OBJ_NAME)).ToArray()[0].gameObject.SetActive(false);

                                //吹き出し変更
                                foreach (Image img in node.GetComponentsInChildren<Image>())
                                {
                                    // Bubble parts are found by GameObject name; only top, center
                                    // and buttom are resized and tinted.
                                    if (img.gameObject.name == "top" || img.gameObject.name == "center" || img.gameObject.name == "buttom")
                                    {
                                        var sz = img.gameObject.GetComponent<RectTransform>().sizeDelta;
                                        sz.x = 656.0f;
                                        img.gameObject.GetComponent<RectTransform>().sizeDelta = sz;
                                        img.color = _charSentenceColor;
                                        // Example: three NPC lines in a row with empty
                                        // JapaneseText. The first sees isCharIcon false, so it
                                        // keeps its face, saves its bottom sprite and sets the
                                        // flag. The second and third put that sprite on their top
                                        // part and hide their face. A player line, or a line with
                                        // Japanese text, clears the flag again.
                                        if (img.gameObject.name == "buttom" && !isCharIcon)
                                        {
                                            buttomSprite = img.sprite;
                                        }
                                        if (img.gameObject.name == "top" && isCharIcon)
                                        {
                                            img.sprite = buttomSprite;
                                            var rot = img.gameObject.GetComponent<RectTransform>().rotation;
                                            rot.x = 180.0f;
                                            img.gameObject.GetComponent<RectTransform>().rotation = rot;
                                        }
                                    }
                                }
                                if (isCharIcon)
                                {
                                    //キャラアイコンを非表示にする
                                    node.GetComponentsInChildren<Image>().Where(x => x.name.Equals(NODE_FACE_IMAGE_OBJ_NAME)).ToArray()[0].gameObject.SetActive(false);
                                }
                                // Set only after the bubble loop, so the checks inside that loop
                                // still see the previous line's state.
                                this.isCharIcon = true;
                            }
                            else
                            {
                                this.isCharIcon = false;
                            }
                        }
                    }
                    if (obj.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME))
                    {
                        // Normal lines never use SentenceAll, so it is hidden here.
                        obj.gameObject.SetActive(false);
                    }
                }

                // Fonts are only changed outside Solvitra mode, and only for a known content case
                // and a known text role.
                if (text != null)
                {
                    obj.text = text;
                    if(keepFont != -1 && fontName != -1 && !PlayData.Instance.IsSolvitraFlag)
                    {
                        Font_Ctr.Instance.SetFontParam(obj, keepFont, fontName, Font_Ctr.FontType.AUTO);
                    }
                }
            }
            // Only the first Button found in the node gets the listener. The lambda captures
            // details, so each node replays its own line. AITALK passes EnglishText as the spoken
            // text; other cases pass VoiceText.
            if (PlayData.Instance.IsSolvitraFlag)
            {
                Button btn = node.transform.GetComponentInChildren<Button>();
                if (btn != null)
                {
                    btn.onClick.AddListener(() =>
                    {
                        if(PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                        {
                            StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.EnglishText, details.VoiceFile, true));
                        }
                        else
                        {
                            StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.VoiceText, details.VoiceFile, true));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The button sound plays only outside Solvitra mode. An AudioSource must be on this
        /// object, or reading isPlaying throws. Destroying the object also ends the coroutines
        /// started on it.
        /// </summary>
        public void LogCloseButton_OnClick()
        {
            if (!PlayData.Instance.IsSolvitraFlag)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            }

            AudioSource chara = GetComponent<AudioSource>();
            if (chara.isPlaying)
            {
                chara.Stop();
            }
            Destroy(gameObject);
        }
        /// <summary>
        /// Light grey tint applied to the bubble parts of lines that have no Japanese text.
        /// </summary>
        private Color _charSentenceColor = new Color(0.9f, 0.9f, 0.9f, 1.0f);

        /// <summary>
        /// The talk button is turned off first, and this method never turns it back on.
        /// </summary>
        private IEnumerator ExamplePlayButton_OnClick(string charName, string text, string voiceFile, bool isLog = false)
        {
            Debug.LogWarning("キャラクター名 : " + charName);
            Debug.LogWarning("発話内容 : " + text);
            if (m_micEventCtrl != null)
            {
                m_micEventCtrl.TalkButtonActive(false);
            }

            bool result = false;
            if (isLog)
            {
                // With isLog, a press is ignored while this object's AudioSource is still playing,
                // so replays never overlap; a missing source is passed on to PlayVoice as null.
                AudioSource source = GetComponent<AudioSource>();
                if(source != null)
                {
                    if (source.isPlaying)
                    {
                        yield break;
                    }
                }
                yield return VoiceManager.PlayVoice(PlayData.Instance.PlayGameId.ToString(), voiceFile, GetScenarioType(), charName, text, source, (bool res) => { result = res; });
            }
            else
            {
                // Outside the log, the voice plays on the AudioSource that ModelManager returns
                // for the character.
                var audioSource = ModelManager.GetAudioSource(charName);
                yield return VoiceManager.PlayVoice(PlayData.Instance.PlayGameId.ToString(), voiceFile, GetScenarioType(), charName, text, audioSource, (bool res) => { result = res; });
            }
        }

        //選択中のカテゴリからシナリオ種別を決める
        internal static DataManager.ScenarioType GetScenarioType()
        {
            // Static, so it reads only PlayData.Instance and not this component. Training becomes
            // RolePlay when the selected training type is RolePlay, and any category without a
            // case falls back to Quest.
            switch (PlayData.Instance.SelectedCategory)
            {
                case PlayData.Category.Quest:
                    return DataManager.ScenarioType.Quest;
                case PlayData.Category.Story:
                    return DataManager.ScenarioType.Story;
                case PlayData.Category.Training:
                    if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                    {
                        return DataManager.ScenarioType.RolePlay;
                    }
                    return DataManager.ScenarioType.Training;
                case PlayData.Category.Special:
                    return DataManager.ScenarioType.Special;
                default:
                    return DataManager.ScenarioType.Quest;
            }
        }
    }
}
