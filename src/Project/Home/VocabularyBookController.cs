/*
 * Builds a vocabulary book screen by reading the word master into per-letter lists, then showing
 * them in a reusable vertical scroll list that is rebuilt on each search or letter pick. Start
 * wires the controls, fills the lists once with LoadData, then starts UpdateLoad, which waits for
 * the layout runtime before the first full listing. SearchWord plays the list's out animation,
 * rebuilds it through CreateWordList and plays it back in. Searches are refused while that
 * animation plays. PlayVocabularyVoice plays a word's clip on the AudioSource added in Start.
 */
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// Vocabulary book screen: the words of the word master under their initial letters, narrowed
    /// by a search or a picked letter, each word's voice played from its letter's bundle.
    /// </summary>
    public class VocabularyBookController : Project.Common.PrefabObjectBase
    {
        //頭文字選択ボタン
        [SerializeField] public LayoutUGUIButton m_choiceButton;
        //検索欄
        [SerializeField] public InputField m_searchInputField;
        //scrollarea
        [SerializeField] public UguiInfoComponent m_scrollArea;
        //スクロールエリアをラップしたオブジェクト
        [SerializeField] public ScrollRectEx m_scrollRect;
        //単語パーツ
        [SerializeField] public GameObject m_nodePrefab;

        /// <summary>
        /// Created in Start, so CreateWordList can only run after Start.
        /// </summary>
        private ReuseScrollRect isReuseScrollRect;

        private LayoutUGUIRuntime m_runtime;

        // 頭文字ごとの単語。各リストの先頭はその文字のラベル行
        private Dictionary<VocabularyData.AlphabetData, List<VocabularyNodeNodeData>> isVocabularyDatas = new Dictionary<VocabularyData.AlphabetData, List<VocabularyNodeNodeData>>();

        // 選択中の頭文字（次にポップアップを開いた時もこの文字から）
        private int m_alphabetNumber = 0;

        void Start()
        {
            m_runtime = this.GetComponent<LayoutUGUIRuntime>();

            m_choiceButton.onClick.AddListener(ChoiceButton_OnClick);

            m_searchInputField.onEndEdit.AddListener(SearchInputField_OnEndEdit);
            // The search field gets an InputFieldSurrogate component added at runtime.
            m_searchInputField.gameObject.AddComponent<Project.Common.InputFieldSurrogate>();

            m_scrollRect.horizontal = false;
            // The reuse list is attached and bound to the node prefab before any rows are added.
            isReuseScrollRect = this.gameObject.AddComponent<ReuseScrollRect>();
            isReuseScrollRect.SetScrollRect(m_scrollRect, m_nodePrefab, ReuseScrollRect.Direction.Vertical);

            // The exit animation is registered as the fade-out action of the study home or the
            // regular home, chosen by isOrganization.
            if (Project.Common.PlayData.Instance.isOrganization) { StudyHome.StudyHomeController.Instance().SetFadeOutAction(() => ExitVocabularyBook()); }
            else { HomeManager.Instance().SetFadeOutAction(() => ExitVocabularyBook()); }

            //音声の再生
            this.gameObject.AddComponent<AudioSource>();

            // Runs synchronously, so every letter list exists before UpdateLoad builds the first
            // list.
            LoadData();

            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// 準備ができるまで待って全単語を並べる
        /// </summary>
        private IEnumerator UpdateLoad()
        {
            // Layout and View are used only after the runtime reports ready, checked once per
            // frame.
            while (!m_runtime.IsReady)
            {
                yield return null;
            }

            // An empty search word makes StartsWith true for every word, so all words are listed.
            CreateWordList(string.Empty);

            AbsoluteLayout layout = m_runtime.Layout.Root;
            // Only child views that are AbsoluteLayouts get the entry animation;
            // ExitVocabularyBook plays the out animation on the same views.
            for (int i = 0; i < layout.viewCount; i++)
            {
                if (layout[i] is AbsoluteLayout)
                {
                    layout[i].StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }

            // isReady is set only after the list and the entry animations have started.
            isReady = true;
        }

        /// <summary>
        /// Reads the word master: three header rows, then one word a row, its fields in double
        /// quotes: ID, English, Japanese, voice file. A word whose English does not start with a
        /// letter is left out, as in the say-it book.
        /// </summary>
        private void LoadData()
        {
            // Enum values from 0 up to but not including Non are taken as the letters, so they
            // must run consecutively from 0; Non is the count.
            for (int i = 0; i < (int)VocabularyData.AlphabetData.Non; i++)
            {
                VocabularyData.AlphabetData alphabet = (VocabularyData.AlphabetData)i;
                // Index 0 of each list is this label row, holding the letter name in isJp, so
                // later loops start at 1.
                VocabularyNodeNodeData lavel = new VocabularyNodeNodeData();
                lavel.isStatus = VocabularyNodeNodeData.Status.lavel;
                lavel.isJp = alphabet.ToString();
                lavel.isEn = string.Empty;
                lavel.isEnSound = string.Empty;
                isVocabularyDatas.Add(alphabet, new List<VocabularyNodeNodeData>() { lavel });
            }

            TextAsset csv = DataManager.Instance.GetWordMaster();
            // With no master, each letter keeps only its label, and CreateWordList then shows
            // nothing.
            if (csv == null)
            {
                return;
            }

            StringReader reader = new StringReader(csv.text);
            // Peek returns -1 at the end of the text, which ends the loop; the first three rows
            // are header rows.
            for (int row = 0; reader.Peek() > -1; row++)
            {
                string line = reader.ReadLine();
                if (row < 3)
                {
                    continue;
                }

                // The outer quotes are trimmed and the line is split on the quote-comma-quote
                // sequence, so "12","apple","x","y" gives 12, apple, x, y.
                string[] datas = line.Trim('"').Split(new string[] { "\",\"" }, StringSplitOptions.None);
                VocabularyNodeNodeData data = new VocabularyNodeNodeData();
                // A non-numeric ID leaves isID at 0 rather than failing.
                int.TryParse(datas[0], out data.isID);
                data.isStatus = VocabularyNodeNodeData.Status.Normal;
                data.isEn = datas[1];
                data.isJp = datas[2];
                data.isEnSound = datas[3];

                VocabularyData.AlphabetData alphabet = VocabularyData.GetInitials(data.isEn);
                if (alphabet != VocabularyData.AlphabetData.Non)
                {
                    isVocabularyDatas[alphabet].Add(data);
                }
            }
        }

        /// <summary>
        /// Lists the words that start with the search word (every word for an empty one), each
        /// letter's label row before its first match.
        /// </summary>
        private void CreateWordList(string searchWord)
        {
            // Old rows are cleared so each search starts from an empty list.
            isReuseScrollRect.ClearItemData();
            for (int i = 0; i < (int)VocabularyData.AlphabetData.Non; i++)
            {
                List<VocabularyNodeNodeData> datas = isVocabularyDatas[(VocabularyData.AlphabetData)i];
                bool isLabelCreate = false;
                for (int j = 1; j < datas.Count; j++)
                {
                    // The match is case-insensitive, so the search word "ap" matches "Apple".
                    if (datas[j].isEn.StartsWith(searchWord, StringComparison.OrdinalIgnoreCase))
                    {
                        // A letter's label is added once, just before its first match, so letters
                        // with no match get no label.
                        if (!isLabelCreate)
                        {
                            isLabelCreate = true;
                            isReuseScrollRect.AddItemDataOnly(datas[0]);
                        }
                        isReuseScrollRect.AddItemDataOnly(datas[j]);
                    }
                }
            }
            // Called once after all rows are queued with AddItemDataOnly.
            isReuseScrollRect.AddItemUpData();

            //スクロールを最上段にもどす
            m_scrollRect.verticalNormalizedPosition = 1.0f;
        }

        /// <summary>
        /// 検索（頭文字の選択も）で呼び出される
        /// </summary>
        private IEnumerator SearchWord(string searchWord)
        {
            m_scrollArea.View.StartAnimGoStop("go_out", "st_out");
            // The list is rebuilt only after the out animation ends, so the change happens out of
            // view.
            while (m_scrollArea.View.IsPlaying())
            {
                yield return null;
            }

            CreateWordList(searchWord);

            m_scrollArea.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// Empty input is ignored, and so is input while the list animation is playing.
        /// </summary>
        private void SearchInputField_OnEndEdit(string str)
        {
            // The IsPlaying check keeps a second SearchWord from starting while one is animating.
            if (!string.IsNullOrEmpty(str) && !m_scrollArea.View.IsPlaying())
            {
                StartCoroutine(SearchWord(str));
            }
        }

        /// <summary>
        /// 頭文字選択ポップアップ: the picked letter is searched as the say-it book does.
        /// </summary>
        private void ChoiceButton_OnClick()
        {
            // The click sound plays even when the click is then ignored.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if (m_scrollArea.View.IsPlaying())
            {
                return;
            }

            GameObject popup = PopupManager.GetPopupSmall();
            popup.GetComponent<PopupS_Controller>().WordSelectPopup(() =>
            {
                m_alphabetNumber = popup.GetComponent<WordPopupController>().GetCurrentAlphabet();
                // The name of the picked enum value is passed as the search word.
                StartCoroutine(SearchWord(((VocabularyData.AlphabetData)m_alphabetNumber).ToString()));
                PopupManager.ReleasePopupS();
            },
            () =>
            {
                PopupManager.ReleasePopupS();
            });

            // The popup opens on the last picked letter, starting at value 0.
            popup.GetComponent<WordPopupController>().SetupInfo((VocabularyData.AlphabetData)m_alphabetNumber);
        }

        /// <summary>
        /// Plays a word's voice from the bundle of its initial (vocabularybook_a for "apple").
        /// </summary>
        public void PlayVocabularyVoice(string word, string fileName)
        {
            // The word is lowercased before it is passed with the file name to look up the clip.
            AudioClip clip = DataManager.Instance.GetVocabularyAudioClip(word.ToLowerInvariant(), fileName);
            // When no clip is found, nothing plays and no error is raised.
            if (clip != null)
            {
                // This AudioSource is the one added in Start, and each new clip replaces the one
                // playing.
                AudioSource audioSource = gameObject.GetComponent<AudioSource>();
                audioSource.clip = clip;
                audioSource.Play();
            }
        }

        //退場アニメーション
        private void ExitVocabularyBook()
        {
            AbsoluteLayout layout = m_runtime.Layout.Root;
            for (int i = 0; i < layout.viewCount; i++)
            {
                if (layout[i] is AbsoluteLayout)
                {
                    // Triggered by the fade-out action registered in Start.
                    layout[i].StartAnimGoStop("go_out", "st_out");
                }
            }
        }
    }
}
