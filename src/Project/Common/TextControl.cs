/*
 * Reveals a uGUI Text one character at a time. SetMonitoringText splits the sentence into entries:
 * each tag is kept whole, and every other character is wrapped in a transparent color tag. Update
 * then unwraps as many entries as elapsed time allows and writes the joined list to the target
 * whenever that count changes. Once every entry is shown the list is cleared, and the next Update
 * releases the target and flags, which ends MonitorTransEnd. ForcePreview jumps straight to the
 * full text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class TextControl : MonoBehaviour
    {
        /// <summary>
        /// モニタリングを実行するか
        /// </summary>
        public bool isMonitored { get; set; }

        [SerializeField]
        public float intervalForCharacterDisplay = 0.05f; //1文字当たりの表示時間

        /// <summary>
        /// Divides Time.time in Update, so larger values slow the reveal: at 1.8 each character
        /// takes 0.05 × 1.8 = 0.09 real seconds. Start replaces it from PlayData when
        /// isOrganization is set.
        /// </summary>
        public float m_textSpeedRate = 1.8f;

        private Text m_targetText; //対象のテキスト

        private string m_baseText = ""; //元の文

        /// <summary>
        /// One entry per plain character or per whole tag; hidden characters stay in the joined
        /// string, so the line keeps its final layout while revealing.
        /// </summary>
        private List<string> m_sentenceList = new List<string>();  //文にタグを付けたもの

        private char[] m_currentText;  //文

        /// <summary>
        /// Reveal start, in Time.time divided by m_textSpeedRate.
        /// </summary>
        private float m_timeElapsed = 1f;  //表示開始時間

        private float m_timeUntilDisplay; //表示完了までの時間

        private int m_wordIdx; //表示単語

        /// <summary>
        /// -1 makes Update initialize the timing for a new sentence.
        /// </summary>
        private int m_lastUpdateWord = -1; //最後に表示した単語番号

        private bool isTag;     //文にタグをを付けているか（<>で囲った部分は非表示にしたいため）

        /// <summary>
        /// Rich-text color with zero alpha hides a character while it still takes space.
        /// </summary>
        private const string START_TAG = "<color=#ffffff00>"; //開始タグ

        private const string END_TAG = "</color>"; //終了タグ

        private string m_charName = "";

        private bool isNoVoice = false;

        /// <summary>
        /// Counts display changes while isNoVoice is set; it is not reset between sentences.
        /// </summary>
        private int m_talkNum = 0;

        private void Awake()
        {
            isMonitored = false;
        }

        void Start()
        {
            if(PlayData.Instance.isOrganization)
                { 
                m_textSpeedRate = PlayData.Instance.isOrgTextSpeedRate;
            }
        }


        private void Update()
        {
            if (isMonitored)
            {
                // An empty list means the previous frame finished the sentence, or the sentence
                // was empty, so the else branch resets state.
                if (m_sentenceList.Count > 0)
                {
                    //文字数分繰り返す
                    if (m_lastUpdateWord == -1)
                    {
                        //初期化
                        m_wordIdx = 0;
                        m_currentText = m_baseText.ToCharArray();
                        m_timeUntilDisplay = m_currentText.Length * intervalForCharacterDisplay;
                        // Duration uses the base length including tag characters, and the revealed
                        // count is progress times that length, capped at the entry count: "a<b>c"
                        // has length 5 but 3 entries. Example: "ab" at interval 0.05 and rate 1.8
                        // lasts 0.1 scaled seconds; 0.09 real seconds in, progress is 0.5 and 0.5
                        // × 2 = 1 entry shows.
                        m_timeElapsed = (Time.time / m_textSpeedRate);
                    }

                    //文字出力計算
                    int nextUpdateWord = Mathf.Min((int)(Mathf.Clamp01(((Time.time / m_textSpeedRate) - m_timeElapsed) / (m_timeUntilDisplay)) * m_currentText.Length), m_sentenceList.Count);
                    if (nextUpdateWord != m_lastUpdateWord)
                    {
                        for (int i = m_wordIdx; i < nextUpdateWord; i++)
                        {                            
                            // Only wrapped characters both start and end with these tags, so
                            // markup entries are left as written.
                            if (m_sentenceList[i].StartsWith(START_TAG) && m_sentenceList[i].EndsWith(END_TAG))
                            {
                                m_sentenceList[i] = (m_sentenceList[i].Replace(START_TAG, ""));
                                m_sentenceList[i] = (m_sentenceList[i].Replace(END_TAG, ""));
                            }
                        }

                        // The whole list is joined, hidden entries included, so the string length
                        // stays fixed as characters appear.
                        string wordLine = "";
                        foreach (string str in m_sentenceList)
                        {
                            wordLine += str;
                        }

                        if (isNoVoice)
                        {
                            m_talkNum += 1;
                            // Lip sync fires on every fifth display change, not on every
                            // character.
                            if (m_talkNum == 5)
                            {
                                ModelManager.LipSyncControl(m_charName);
                                m_talkNum = 0;
                            }
                        }

                        //文字出力
                        m_targetText.text = wordLine.Replace(@"\","¥");
                        m_wordIdx = nextUpdateWord;
                        m_lastUpdateWord = nextUpdateWord;
                    }

                    // Clearing here lets the next frame's else branch release the target and clear
                    // isMonitored.
                    if (m_lastUpdateWord >= m_sentenceList.Count)
                    {
                        //完了したらリストをクリアする
                        m_sentenceList.Clear();
                        return;
                    }
                }
                else
                {
                    //情報リセット
                    m_baseText = "";
                    m_targetText = null;
                    isMonitored = false;
                    isNoVoice = false;
                }
            }
        }

        /// <summary>
        /// Stays on until the sentence ends or ForcePreview runs; both clear isNoVoice.
        /// </summary>
        public void SetNoVoice(string name)
        {
            m_charName = name;
            isNoVoice = true;
        }

        /// <summary>
        /// テキスト情報をセットする
        /// </summary>
        /// <param name="targetText">対象のテキスト</param>
        /// <param name="text">文</param>
        public void SetMonitoringText(Text targetText, string text)
        {
            // While a sentence is still revealing, new text is ignored; m_targetText is null only
            // before first use or after a reset.
            if (m_targetText == null)
            {
                m_baseText = text;
                m_targetText = targetText;

                ////初期化
                m_targetText.text = "";
                m_sentenceList.Clear();

                //文にタグをつける
                StringBuilder stringBuilder = new StringBuilder();
                string word = "";
                // A '<' starts collecting a tag and '>' closes it, so markup becomes one unwrapped
                // entry and is never hidden.
                foreach (char c in text.ToCharArray())
                {
                    word = c.ToString();
                    if (word.Equals("<"))
                    {
                        //<が来たらタグを追加する
                        stringBuilder.Append(word);
                        isTag = true;
                    }
                    else if (word.Equals(">"))
                    {
                        //>が来たら単語リストに追加する
                        stringBuilder.Append(word);
                        m_sentenceList.Add(stringBuilder.ToString());
                        stringBuilder.Length = 0;
                        isTag = false;
                    }
                    else if (isTag)
                    {
                        stringBuilder.Append(word);
                    }
                    else
                    {
                        if (!PlayData.Instance.isDebugWrap && word.Equals(" "))
                        {
                            word = "\u00A0"; //スペースをもう一つの半角文字に置換してスペースを出す: 文字が折り返し表示しなくなる不具合のため設定
                        }
                        word = string.Format("{0}{1}{2}", START_TAG, word, END_TAG);
                        m_sentenceList.Add(word);
                    }
                }

                m_lastUpdateWord = -1;
                isMonitored = true;
            }
        }

        /// <summary>
        /// バックログ用：動きなし
        /// </summary>
        /// <param name="targetText"></param>
        /// <param name="text"></param>
        public void SetText(Text targetText, string text)
        {
            targetText.text = text;
        }

        /// <summary>
        /// プレビューの終了時間
        /// </summary>
        /// <returns></returns>
        public float GetPreviewEndTime()
        {
            // Real seconds until the full reveal: 10 characters × 0.05 × 1.8 = 0.9. After a reset
            // clears m_baseText, it returns 0.
            return (m_baseText.ToCharArray().Length * intervalForCharacterDisplay * m_textSpeedRate);
        }

        /// <summary>
        /// 文字送りが終わるまで待つ
        /// </summary>
        public System.Collections.IEnumerator MonitorTransEnd()
        {
            // Ends one frame after the list empties, once Update clears isMonitored.
            while (isMonitored)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 強制プレビュー
        /// </summary>
        public void ForcePreview()
        {
            if (m_targetText != null)
            {
                // The entry list is left untouched here; the next SetMonitoringText clears it.
                m_targetText.text = m_baseText;

                //情報リセット
                m_baseText = "";
                m_targetText = null;
                isMonitored = false;
                isNoVoice = false;
            }
        }
    }
}
