/*
 * Drives a scrolling list screen that shows either a word book or a sentence book, chosen from the
 * current home page when the object starts. Start parses a comma-separated master text into pack
 * lists, marks rows whose ids appear in the home manager's API lists as favorites, and sorts them
 * into label-headed buckets: 27 for words and 12 for sentences. UpdateLoad shows the first bucket,
 * and Update then feeds the remaining buckets to a ReuseScrollRect, at most 5000 rows of one
 * bucket per frame. Search, letter picking and category picking clear the list and restart that
 * paging through the shared isStatus, isStatusCount, isCount and isSearchWord fields. The add,
 * delete and reset coroutines call the API data object and change favorite flags, the selected
 * count and the list only when it reports success.
 */
namespace Project.Home {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using ToolSystem.Gfx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Project.Common;

    /// <summary>
    /// 音読本コントローラー
    /// </summary>
    public class SayItBookController : PrefabObjectBase {
        /// <summary>
        /// Row template passed to ReuseScrollRect when Start finds the vocabulary page. The
        /// sentence page uses the next prefab instead, so each instance builds rows from only one
        /// of the two.
        /// </summary>
        [SerializeField]
        private GameObject m_vocabularyItemPrefab;
        [SerializeField]
        private GameObject m_sentenceItemPrefab;
        /// <summary>
        /// Instantiated by ChoiceButton_OnClick on the sentence page and parented under the main
        /// canvas, with at most one live instance at a time.
        /// </summary>
        [SerializeField]
        private GameObject m_sentencePopupPrefab;
        private ScrollRectEx m_scrollRectEx = null;
        private UguiInfoComponent m_scrollArea = null;
        private LayoutUGUIButton m_resetButton = null;
        private LayoutUGUIButton m_choiceButton = null;
        private LayoutUGUINumber m_selectDenominator = null; // 選択中分母
        private LayoutUGUINumber m_selectMolecule = null; // 選択中分子
        private InputField m_searchInputField = null;
        /// <summary>
        /// Holds the sentence popup created by ChoiceButton_OnClick. While it refers to a live
        /// object, further presses create no second popup.
        /// </summary>
        private GameObject m_sentenceInstance = null;
        private SayItBookType m_bookType;
        private HomeManager m_homeManager = null;
        /// <summary>
        /// Added as a component in Start after the scroll view is found, and shared by every method
        /// that fills or refreshes the list. Rows are appended with AddItemDataOnly, and
        /// AddItemUpData is called once after each batch.
        /// </summary>
        private Common.ReuseScrollRect isReuseScrollRect = null;
        /// <summary>
        /// Count shown as the numerator. UpdateLoad seeds it from the API list count, each
        /// successful add or delete moves it by one, and a successful reset sets it to zero.
        /// </summary>
        private int m_selectNum;
        /// <summary>
        /// Written to the denominator display once in UpdateLoad.
        /// </summary>
        private const int SelectMax = 20;
        /// <summary>
        /// True while Update is feeding rows in any non-idle state. It becomes false when the state
        /// is Non or when an add or delete coroutine finishes. Other code reads or sets it through
        /// the public IsCoroutineGuard property.
        /// </summary>
        private bool isCoroutineGuard = true;
        public bool IsCoroutineGuard { get => isCoroutineGuard; set => isCoroutineGuard = value; }
        /// <summary>
        /// Last seen playing state of the scroll area's view, so that Update touches the
        /// EventSystem only when the state changes, not every frame.
        /// </summary>
        private bool bkIsPlaying = false;
        // 音読本データ保持用
        Dictionary<VocabularyData.AlphabetData, List<VocabularyNodeNodeData>> isVocabularyDatas = new Dictionary<VocabularyData.AlphabetData, List<VocabularyNodeNodeData>>();
        /// <summary>
        /// One list per bucket, with a label row at index 0 followed by the data rows. The
        /// vocabulary dictionary above has the same shape keyed by letter. VocabularyDataDeploy or
        /// SentenceDataDeploy fills them.
        /// </summary>
        Dictionary<SentenceData.Category, List<SentenceNodeNodeData>> isSentenceDatas = new Dictionary<SentenceData.Category, List<SentenceNodeNodeData>>();

        /// <summary>
        /// Rows parsed from the master by LoadData and split by their category column. The Deploy
        /// methods mark favorites on these rows and turn them into node data.
        /// </summary>
        List<SayItPackData> vocabularyPackDataList = new List<SayItPackData>();
        List<SayItPackData> sentencePackDataList = new List<SayItPackData>();
        
        /// <summary>
        /// Letter index last confirmed in the word select popup. It is passed back to SetupInfo so
        /// that the popup reopens on the previous choice. It starts at 0.
        /// </summary>
        int m_alphabetNumber = 0;
        /// <summary>
        /// Paging state read by Update every frame. Init fills all buckets in order, One finishes a
        /// single bucket, StartsWith continues a prefix search, and Non idles.
        /// </summary>
        private Status isStatus;
        /// <summary>
        /// Index of the bucket being fed, cast to AlphabetData or SentenceData.Category. Vocabulary
        /// paging ends when it reaches 27 and sentence paging when it reaches 12.
        /// </summary>
        private int isStatusCount;
        /// <summary>
        /// Row offset already processed inside the current bucket. It is reset to 0 whenever paging
        /// moves to the next bucket.
        /// </summary>
        private int isCount;

        /// <summary>
        /// 音読本の種類
        /// </summary>
        public enum SayItBookType {
            /// <summary>
            /// 単語帳
            /// </summary>
            Vocaburaly,

            /// <summary>
            /// 文帳
            /// </summary>
            Sentence,
        }

        private enum Status {
            Non,
            Init,
            One,
            StartsWith,
        }

        /// <summary>
        /// Order matters here. Child components and listeners come first, then the list component,
        /// then LoadData. The Deploy methods that follow read the pack lists LoadData fills, as
        /// well as the home manager's API lists.
        /// </summary>
        void Start() {
            m_homeManager = HomeManager.Instance();

            // Each path must match the prefab's child names exactly. Transform.Find returns null
            // for a missing child, and the GetComponent call on it would then throw.
            m_scrollRectEx = transform.Find("oth_sayit_book_scr (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ToolSystem.Gfx.ScrollRectEx>();
            m_scrollArea = transform.Find("oth_sayit_book_scr (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            m_resetButton = transform.Find("oth_sayit_book_scr (AbsoluteLayout)/bt_reset (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_choiceButton = transform.Find("bt_c_btn_circ02 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_selectDenominator = transform.Find("oth_sayit_book_scr (AbsoluteLayout)/num_l_left_2 (AbsoluteLayout)").GetComponent<LayoutUGUINumber>();
            m_selectMolecule = transform.Find("oth_sayit_book_scr (AbsoluteLayout)/num_l_left_1 (AbsoluteLayout)").GetComponent<LayoutUGUINumber>();
            m_searchInputField = transform.Find("inp_base00 (AbsoluteLayout)/input_search (TextView)").GetComponent<InputField>();
            m_searchInputField.gameObject.AddComponent<InputFieldSurrogate>();
            
            m_resetButton.onClick.AddListener(ResetButton_OnClick);
            m_choiceButton.onClick.AddListener(ChoiceButton_OnClick);
            m_searchInputField.onEndEdit.AddListener(SearchInputField_OnEndEdit);

            // ItemScrollComponent2のoffsetXが効かないため、anchoredPositionを指定しています。
            RectTransform vocabularyListRect = m_scrollRectEx.content.gameObject.GetComponent<RectTransform>();
            vocabularyListRect.anchoredPosition = new Vector2(-10.0f, vocabularyListRect.anchoredPosition.y);

            isReuseScrollRect = gameObject.AddComponent<Common.ReuseScrollRect>();

            // 暫定でロードしてアプリに組み込んでいます。
            LoadData();

            // The current home page decides the book type, the row prefab and which bucket set is
            // built.
            if(m_homeManager.GetNowPage() == HomeManager.PageType.SayItBookVocabulary) {
                m_bookType = SayItBookType.Vocaburaly;
                isReuseScrollRect.SetScrollRect(m_scrollRectEx, m_vocabularyItemPrefab, Common.ReuseScrollRect.Direction.Vertical);

                // ボキャブラリーマスター作成
                VocabularyDataDeploy();
            } else if(m_homeManager.GetNowPage() == HomeManager.PageType.SayItBookSentence) {
                m_bookType = SayItBookType.Sentence;
                isReuseScrollRect.SetScrollRect(m_scrollRectEx, m_sentenceItemPrefab, Common.ReuseScrollRect.Direction.Vertical);

                // センテンスマスター作成
                SentenceDataDeploy();
            }

            // The first rows are shown only after the layout runtime reports ready, so loading
            // continues in a coroutine instead of in Start.
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// Waits for the layout, fills the first bucket synchronously, then hands the remaining
        /// buckets to Update by switching the state to Init.
        /// </summary>
        IEnumerator UpdateLoad() {
            LayoutUGUIRuntime runtime = GetComponent<LayoutUGUIRuntime>();
            while(true) {
                if(runtime.IsReady == true) {
                    break;
                }

                yield return null;
            }

            for(int i = 0;i < runtime.Layout.Root.viewCount;i++) {
                runtime.Layout.Root[i].StartAnimGoStop("dummy");
            }

            // The counter starts from the number of items the API data already lists as
            // registered. For example, 7 registered words show 7 over 20.
            if(m_bookType == SayItBookType.Vocaburaly) {
                m_selectNum = m_homeManager.isSayItApiData.wordList.Count;
            } else if(m_bookType == SayItBookType.Sentence) {
                m_selectNum = m_homeManager.isSayItApiData.sentenceList.Count;
            }

            m_selectMolecule.SetNumber(m_selectNum);
            m_selectDenominator.SetNumber(SelectMax);

            if(m_bookType == SayItBookType.Vocaburaly) {
                // Only the first bucket is filled here, up to 5000 rows. The rest arrives through
                // Update over later frames.
                List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[VocabularyData.AlphabetData.A];
                isCount = 0;

                for(int i = 0; i < vocaList.Count; i++) {
                    isReuseScrollRect.AddItemDataOnly(vocaList[i]);
                    isCount++;

                    if(isCount >= 5000) {
                        isStatusCount = 0;
                        break;
                    }
                }

                if(isCount >= vocaList.Count) {
                    isStatusCount++;
                    isCount = 0;
                }
            } else if(m_bookType == SayItBookType.Sentence) {
                List<SentenceNodeNodeData> sentenceList = isSentenceDatas[SentenceData.Category.Tell];
                isCount = 0;

                for(int i = 0; i < sentenceList.Count; i++) {
                    isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                    isCount++;

                    if(isCount >= 5000) {
                        isStatusCount = 0;
                        break;
                    }
                }

                if(isCount >= sentenceList.Count) {
                    isStatusCount++;
                    isCount = 0;
                }
            }

            GC.Collect();
            // A single refresh after the whole first batch, not one per row.
            isReuseScrollRect.AddItemUpData();

            // Update's Init state continues from bucket index 1 onward.
            isStatusCount = 1;
            isStatus = Status.Init;


            // Plays the wait and stop animation on every root view once the first rows are in
            // place.
            for(int i = 0;i < runtime.Layout.Root.viewCount;i++) {
                runtime.Layout.Root[i].StartAnimGoStop("st_wait_k01", "st_stop");
            }

        }

        /// <summary>
        /// Runs every frame. It first blocks input while the view animates, then advances whichever
        /// paging state is active for the current book type.
        /// </summary>
        void Update() {
            // 再生中の時は入力を受け付けないように制御
            if(bkIsPlaying != m_scrollArea.View.IsPlaying()) {
                bkIsPlaying = m_scrollArea.View.IsPlaying();
                UnityEngine.EventSystems.EventSystem EventSystemObject =
                    GameObject.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
                // Disabling the scene's EventSystem stops all UI input while the scroll area
                // animates, for example during the fade out and fade in around a search. It is
                // enabled again on the first frame the animation has stopped.
                EventSystemObject.enabled = !bkIsPlaying;
            }

            if(m_bookType == SayItBookType.Vocaburaly) {
                switch(isStatus) {
                    case Status.Non:
                        isCoroutineGuard = false;
                        break;
                    case Status.Init:
                        isCoroutineGuard = true;

                        // Init walks all 27 letter buckets. When the index reaches 27, the state
                        // drops to Non and isReady is set.
                        if(isStatusCount < 27) {
                            List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)isStatusCount];
                            // Each frame handles at most 5000 rows of the current bucket, starting
                            // at isCount. For example, a bucket of 12000 rows takes three frames,
                            // covering rows 0 to 4999, 5000 to 9999 and 10000 to 11999, before the
                            // index moves on.
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < vocaList.Count; i++) {
                                // A bucket that holds only its label row (Count 1) adds nothing,
                                // so letters with no words get no heading.
                                if(vocaList.Count > 1) {
                                    isReuseScrollRect.AddItemDataOnly(vocaList[i]);
                                }

                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            // A bucket counts as finished only when isCount has passed its last
                            // row. Otherwise the same bucket continues next frame from isCount.
                            if(isCount >= vocaList.Count) {
                                isStatusCount++;
                                isCount = 0;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            isReady = true;
                        }
                        break;
                    // Same batching as Init but confined to the current bucket. When the bucket is
                    // exhausted, the state becomes Non without advancing isStatusCount.
                    case Status.One:
                        m_searchInputField.interactable = false;
                        isCoroutineGuard = true;

                        if(isStatusCount < 27) {
                            List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)isStatusCount];
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < vocaList.Count; i++) {
                                isReuseScrollRect.AddItemDataOnly(vocaList[i]);
                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            if(isCount >= vocaList.Count) {
                                isStatus = Status.Non;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            m_searchInputField.interactable = true;
                        }
                        break;
                    // Continues a prefix search through the following buckets, using the
                    // isSearchWord stored by SearchCoroutine. The search field stays disabled
                    // until the index passes the last bucket.
                    case Status.StartsWith:
                        m_searchInputField.interactable = false;
                        isCoroutineGuard = true;

                        if(isStatusCount < 27) {
                            List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)isStatusCount];
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < vocaList.Count; i++) {
                                // Index 0 is the label row and is never tested. Matching is
                                // ordinal and case-insensitive, so "Ap" matches both "apple" and
                                // "APPLE".
                                if(i != 0 && vocaList[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase)) {
                                    // The bucket's label row is inserted once, just before its
                                    // first match, so buckets with no match get no heading.
                                    // isLabelCreate is cleared when the bucket ends.
                                    if(isLabelCreate == false && vocaList[0] != null) {
                                        isLabelCreate = true;
                                        isReuseScrollRect.AddItemDataOnly(vocaList[0]);
                                    }

                                    isReuseScrollRect.AddItemDataOnly(vocaList[i]);
                                }

                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            if(isCount >= vocaList.Count) {
                                isStatusCount++;
                                isCount = 0;
                                isLabelCreate = false;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            m_searchInputField.interactable = true;
                        }
                        break;
                    default:
                        isStatus = Status.Non;
                        m_searchInputField.interactable = true;
                        break;
                }
            } else if(m_bookType == SayItBookType.Sentence) {
                // Mirrors the vocabulary branch, but over 12 category buckets instead of 27 letter
                // buckets.
                switch(isStatus) {
                    case Status.Non:
                        isCoroutineGuard = false;
                        break;
                    case Status.Init:
                        isCoroutineGuard = true;

                        // Stops after category index 11, when isStatusCount reaches 12.
                        if(isStatusCount < 12) {
                            List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)isStatusCount];
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < sentenceList.Count; i++) {
                                if(sentenceList.Count > 1) {
                                    isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                                }

                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            if(isCount >= sentenceList.Count) {
                                isStatusCount++;
                                isCount = 0;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            isReady = true;
                        }
                        break;
                    // Finishes a single category that CreateNodeCoroutine could not complete in
                    // one pass. The state becomes Non at the end of that category instead of
                    // moving to the next one.
                    case Status.One:
                        m_searchInputField.interactable = false;
                        isCoroutineGuard = true;

                        if(isStatusCount < 12) {
                            List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)isStatusCount];
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < sentenceList.Count; i++) {
                                isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            if(isCount >= sentenceList.Count) {
                                isStatus = Status.Non;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            m_searchInputField.interactable = true;
                        }
                        break;
                    case Status.StartsWith:
                        m_searchInputField.interactable = false;
                        isCoroutineGuard = true;

                        if(isStatusCount < 12) {
                            List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)isStatusCount];
                            int tmpCount = isCount + 5000;

                            for(int i = isCount; i < sentenceList.Count; i++) {
                                // In this state, matching sentences are added without their
                                // category's label row.
                                if(i != 0 && sentenceList[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase)) {
                                    isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                                }

                                isCount++;

                                if(isCount >= tmpCount) {
                                    break;
                                }
                            }

                            isReuseScrollRect.AddItemUpData();

                            if(isCount >= sentenceList.Count) {
                                isStatusCount++;
                                isCount = 0;
                            }

                            GC.Collect();
                        } else {
                            isStatus = Status.Non;
                            m_searchInputField.interactable = true;
                        }
                        break;
                    default:
                        isStatus = Status.Non;
                        m_searchInputField.interactable = true;
                        break;
                }
            }
        }

        /// <summary>
        /// リセットボタンが押下された時のイベント処理.
        /// </summary>
        private void ResetButton_OnClick() {
            // The click sound plays even when the press is then ignored, either because the view
            // is animating or because a popup is already open.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if(m_scrollArea.View.IsPlaying()) {
                return;
            }

            string title = string.Empty;

            if(m_bookType == SayItBookType.Vocaburaly) {
                title = "登録中の単語をリセットします\nよろしいですか？";
            } else if(m_bookType == SayItBookType.Sentence) {
                title = "登録中のセンテンスをリセットします\nよろしいですか？";
            }

            // Returns without opening a second popup if one is already shown.
            if(m_homeManager.IsExistPopUp()) {
                return;
            }
            // OK starts the reset coroutine and closes the popup. Cancel only closes it.
            m_homeManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkCancelPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal,
                title,
               () => {
                   StartCoroutine(FavoriteResetCoroutine());
                   m_homeManager.ReleasePopupS();
               },
               () => {
                   m_homeManager.ReleasePopupS();
               }
           );
        }

        /// <summary>
        /// Calls the reset API for the current book type. Only on success does it clear every
        /// favorite flag in the buckets, zero the counter, refresh the list and show a
        /// confirmation.
        /// </summary>
        IEnumerator FavoriteResetCoroutine() {
            // This first yield suspends the coroutine, so ReleasePopupS in the OK callback runs
            // before the reset request starts and before the result popup is requested.
            yield return null;
            if(m_bookType == SayItBookType.Vocaburaly) {
                yield return m_homeManager.isSayItApiData.SayItWordReset();
            } else if(m_bookType == SayItBookType.Sentence) {
                yield return m_homeManager.isSayItApiData.SayItSentenceReset();
            }
            // On failure nothing local changes and no popup is shown here.
            if(m_homeManager.isSayItApiData.isSuccess) {
                m_selectNum = 0;
                m_selectMolecule.SetNumber(m_selectNum);

                if(m_bookType == SayItBookType.Vocaburaly) {
                    // Every bucket is cleared, including the label rows, whose flag is already
                    // false.
                    for(int i = 0; i < 27; i++) {
                        List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)i];

                        for(int j = 0; j < vocaList.Count; j++) {
                            vocaList[j].isFavorite = false;
                        }
                    }
                    isReuseScrollRect.AddItemUpData();
                } else if(m_bookType == SayItBookType.Sentence) {
                    for(int i = 0; i < 12; i++) {
                        List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)i];
                        for(int j = 0; j < sentenceList.Count; j++) {
                            sentenceList[j].isFavorite = false;
                        }
                    }
                    isReuseScrollRect.AddItemUpData();
                }
                m_homeManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "リセットしました。", () => {
                    m_homeManager.ReleasePopupS();
                }, false);
            }
        }
        /// <summary>
        /// 即時ボタンが押下された時のイベント処理.
        /// </summary>
        private void ChoiceButton_OnClick() {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if(m_scrollArea.View.IsPlaying()) {
                return;
            }

            // Words open a letter picker, while sentences open the separate sentence popup prefab.
            if(m_bookType == SayItBookType.Vocaburaly) {
                CreateChoicePopup();
            } else if(m_bookType == SayItBookType.Sentence) {
                // Unity's overloaded == treats a destroyed object as null. A new popup is
                // therefore created once the previous one is destroyed, and a live one is never
                // duplicated.
                if(m_sentenceInstance == null) {
                    m_sentenceInstance = Instantiate(m_sentencePopupPrefab);
                    // Attached with worldPositionStays false so it keeps its prefab layout. It is
                    // made the last sibling so it draws above the canvas's other children.
                    m_sentenceInstance.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
                    m_sentenceInstance.transform.SetAsLastSibling();
                }
            }
        }

        // 選択中ポップアップ生成
        private void CreateChoicePopup() {
            GameObject popup = m_homeManager.GetPopupSmall();

            // On OK, the picked letter is stored and its enum name becomes the search word. For
            // example, AlphabetData.A searches for words starting with "A", case-insensitively.
            // Both callbacks release the popup.
            popup.GetComponent<PopupS_Controller>().WordSelectPopup(() => {
                m_alphabetNumber = popup.GetComponent<WordPopupController>().GetCurrentAlphabet();
                StartCoroutine(SearchCoroutine(((VocabularyData.AlphabetData)m_alphabetNumber).ToString()));
                m_homeManager.ReleasePopupS();
            },
            () => {
                m_homeManager.ReleasePopupS();
            });

            // Opens the picker on the letter chosen last time, or on index 0 at first.
            popup.GetComponent<WordPopupController>().SetupInfo((VocabularyData.AlphabetData)m_alphabetNumber);
        }

        /// <summary>
        /// センテンスカテゴリに該当するセンテンスを再生成する。
        /// </summary>
        /// <param name="category">センテンスカテゴリ</param>
        public void CreateSentenceCategoryNode(SentenceData.Category category) {
            // Public entry point that replaces the list with one sentence category.
            StartCoroutine(CreateNodeCoroutine(category));
        }

        /// <summary>
        /// センテンスカテゴリに該当するセンテンスを再生成するコルーチン
        /// </summary>
        /// <param name="category">センテンスカテゴリ</param>
        IEnumerator CreateNodeCoroutine(SentenceData.Category category) {
            // Fades the list out and waits for the animation to end before replacing rows.
            // Afterwards it scrolls to the top and fades back in.
            ViewBase view = m_scrollArea.View;
            view.StartAnimGoStop("go_out", "st_out");

            while(true) {
                if(view.IsPlaying() == false) {
                    break;
                }
                yield return null;
            }

            // All rows are dropped before refilling, so the list shows only this category.
            isReuseScrollRect.ClearItemData();

            List<SentenceNodeNodeData> sentenceList = isSentenceDatas[category];
            isStatusCount = (int)category;
            isCount = 0;

            for(int i = 0; i < sentenceList.Count; i++) {
                // As in Update, a category that holds only its label row adds nothing.
                if(sentenceList.Count > 1) {
                    isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                }

                isCount++;

                if(isCount >= 5000) {
                    isStatusCount = 0;
                    break;
                }
            }

            // If the 5000-row limit stopped the loop, Update's One state finishes this category on
            // later frames.
            if(isCount < sentenceList.Count) {
                isStatus = Status.One;
            }

            isReuseScrollRect.AddItemUpData();

            // In a ScrollRect, 1 is the top of the vertical range, so the new rows start from the
            // beginning.
            m_scrollRectEx.verticalNormalizedPosition = 1;
            view.StartAnimGoStop("go_in", "st_stop");
        }

        /// <summary>
        /// Prefix shared between SearchCoroutine and Update's StartsWith state, which keeps
        /// matching later buckets against it.
        /// </summary>
        private string isSearchWord;
        /// <summary>
        /// Tracks whether the current bucket's label row has already been added during a prefix
        /// search.
        /// </summary>
        private bool isLabelCreate = false;

        /// <summary>
        /// 検索文字列変更確定時のイベント処理.
        /// </summary>
        /// <param name="str">検索文字列</param>
        private void SearchInputField_OnEndEdit(string str) {
            // Empty input leaves the current list unchanged.
            if(string.IsNullOrEmpty(str)) {
                return;
            }

            // Ignored while the view animates, as in the button handlers.
            if(m_scrollArea.View.IsPlaying()) {
                return;
            }

            StartCoroutine(SearchCoroutine(str));
        }

        /// <summary>
        /// Fades out and clears the list, then scans the first bucket synchronously for rows whose
        /// English text starts with the word. It then sets StartsWith so that Update scans the
        /// following buckets.
        /// </summary>
        IEnumerator SearchCoroutine(string searchWord) {
            isSearchWord = searchWord;
            ViewBase view = m_scrollArea.View;
            view.StartAnimGoStop("go_out", "st_out");

            while(true) {
                if(view.IsPlaying() == false) {
                    break;
                }
                yield return null;
            }

            isReuseScrollRect.ClearItemData();

            if(m_bookType == SayItBookType.Vocaburaly) {
                // The scan starts at the bucket GetInitials assigns to the word, so buckets before
                // it are never scanned. When that index is 26, no rows are added and the state is
                // not changed here.
                isStatusCount = (int)VocabularyData.GetInitials(isSearchWord);

                if(isStatusCount != 26) {
                    List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)isStatusCount];
                    bool tmpLabel = false;
                    isCount = 0;

                    for(int i = 0; i < vocaList.Count; i++) {
                        if(vocaList[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase)) {
                            // Uses a local flag instead of isLabelCreate, so the label row goes in
                            // once, before the first match of this bucket.
                            if(tmpLabel == false && vocaList[0] != null && isStatusCount != 26 && isStatusCount != 27) {
                                tmpLabel = true;
                                isReuseScrollRect.AddItemDataOnly(vocaList[0]);
                            }

                            isReuseScrollRect.AddItemDataOnly(vocaList[i]);
                        }

                        isCount++;

                        if(isCount >= 5000) {
                            isStatusCount = 0;
                            break;
                        }
                    }

                    // For example, a 300-row bucket is finished in this pass. isStatusCount then
                    // moves to the next bucket, and Update starts there at row 0.
                    if(isCount >= vocaList.Count) {
                        isStatusCount++;
                        isCount = 0;
                    }

                    isStatus = Status.StartsWith;
                }
            } else if(m_bookType == SayItBookType.Sentence) {
                // Sentences are not bucketed by text, so the scan starts at category 0 and Update
                // walks the remaining categories.
                isStatusCount = 0;
                List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)isStatusCount];
                isCount = 0;

                for(int i = 0; i < sentenceList.Count; i++) {
                    if(sentenceList[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase)) {
                        // The category label row goes in before the first match, guarded by
                        // isLabelCreate.
                        if(isLabelCreate == false && sentenceList[0] != null) {
                            isLabelCreate = true;
                            isReuseScrollRect.AddItemDataOnly(sentenceList[0]);
                        }

                        isReuseScrollRect.AddItemDataOnly(sentenceList[i]);
                    }

                    isCount++;

                    if(isCount >= 5000) {
                        isStatusCount = 0;
                        break;
                    }
                }

                if(isCount >= sentenceList.Count) {
                    isStatusCount++;
                    isCount = 0;
                }

                isStatus = Status.StartsWith;
            }

            // A single refresh after the synchronous batch, then the view returns to the top and
            // fades in.
            isReuseScrollRect.AddItemUpData();

            m_scrollRectEx.verticalNormalizedPosition = 1;
            view.StartAnimGoStop("go_in", "st_stop");
        }

        /// <summary>
        /// 単語登録コルーチン
        /// </summary>
        /// <param name="id">単語ID</param>
        /// <returns></returns>
        public IEnumerator WordAdd(int id) {
            // Waits for the API call to finish before reading isSuccess.
            yield return m_homeManager.isSayItApiData.SayItWordAdd(id);

            // On success, the counter rises by one. The first row with this id, searched bucket by
            // bucket, is marked favorite, and the list is refreshed so that the row shows it.
            if(m_homeManager.isSayItApiData.isSuccess){
                m_selectNum++;
                m_selectMolecule.SetNumber(m_selectNum);
                bool breakLoop = false;

                for(int i = 0; i < 27; i++) {
                    List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)i];
                    for(int j = 0; j < vocaList.Count; j++) {
                        if(vocaList[j].isID == id) {
                            vocaList[j].isFavorite = true;
                            breakLoop = true;
                            break;
                        }
                    }
                    if(breakLoop) {
                        break;
                    }
                }
                isReuseScrollRect.AddItemUpData();
            }

            // Cleared whether or not the call succeeded.
            isCoroutineGuard = false;
        }

        /// <summary>
        /// 単語削除コルーチン
        /// </summary>
        /// <param name="id">単語ID</param>
        /// <returns></returns>
        public IEnumerator WordDel(int id) {
            yield return m_homeManager.isSayItApiData.SayItWordDel(id);

            if(m_homeManager.isSayItApiData.isSuccess) {
                // Mirrors WordAdd. The counter drops by one, and the first row with this id loses
                // its favorite flag.
                m_selectNum--;
                m_selectMolecule.SetNumber(m_selectNum);
                bool breakLoop = false;

                for(int i = 0; i < 27; i++) {
                    List<VocabularyNodeNodeData> vocaList = isVocabularyDatas[(VocabularyData.AlphabetData)i];
                    for(int j = 0; j < vocaList.Count; j++) {
                        if(vocaList[j].isID == id) {
                            vocaList[j].isFavorite = false;
                            breakLoop = true;
                            break;
                        }
                    }
                    if(breakLoop) {
                        break;
                    }
                }
                isReuseScrollRect.AddItemUpData();
            }

            isCoroutineGuard = false;
        }

        /// <summary>
        /// センテンス登録コルーチン
        /// </summary>
        /// <param name="id">センテンスID</param>
        /// <returns></returns>
        public IEnumerator SentenceAdd(int id) {
            // Same flow as WordAdd over the 12 sentence categories. SentenceDel below mirrors
            // WordDel in the same way.
            yield return m_homeManager.isSayItApiData.SayItSentenceAdd(id);

            if(m_homeManager.isSayItApiData.isSuccess) {
                m_selectNum++;
                m_selectMolecule.SetNumber(m_selectNum);
                bool breakLoop = false;

                for(int i = 0; i < 12; i++) {
                    List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)i];
                    for(int j = 0; j < sentenceList.Count; j++) {
                        if(sentenceList[j].isID == id) {
                            sentenceList[j].isFavorite = true;
                            breakLoop = true;
                            break;
                        }
                    }
                    if(breakLoop) {
                        break;
                    }
                }
                isReuseScrollRect.AddItemUpData();
            }

            isCoroutineGuard = false;
        }

        /// <summary>
        /// センテンス削除コルーチン
        /// </summary>
        /// <param name="id">センテンスID</param>
        /// <returns></returns>
        public IEnumerator SentenceDel(int id) {
            yield return m_homeManager.isSayItApiData.SayItSentenceDel(id);

            if(m_homeManager.isSayItApiData.isSuccess) {
                m_selectNum--;
                m_selectMolecule.SetNumber(m_selectNum);
                bool breakLoop = false;

                for(int i = 0; i < 12; i++) {
                    List<SentenceNodeNodeData> sentenceList = isSentenceDatas[(SentenceData.Category)i];
                    for(int j = 0; j < sentenceList.Count; j++) {
                        if(sentenceList[j].isID == id) {
                            sentenceList[j].isFavorite = false;
                            breakLoop = true;
                            break;
                        }
                    }
                    if(breakLoop) {
                        break;
                    }
                }
                isReuseScrollRect.AddItemUpData();
            }

            isCoroutineGuard = false;
        }

        // 単語データ構築専用
        private void VocabularyDataDeploy() {
            // Each of the 27 letter buckets is created with a label row that has id 0 and the enum
            // name as its Japanese text. Dictionary.Add throws on a repeated key, so this method
            // can run only once per instance.
            for(int i = 0; i < 27; i++) {
                VocabularyData.AlphabetData tmpAlphabet = (VocabularyData.AlphabetData)i;
                List<VocabularyNodeNodeData> tmpVocaDataList = new List<VocabularyNodeNodeData>();
                VocabularyNodeNodeData tmpVocaData = new VocabularyNodeNodeData();
                tmpVocaData.isID = 0;
                tmpVocaData.isStatus = VocabularyNodeNodeData.Status.lavel;
                tmpVocaData.isJp = tmpAlphabet.ToString();
                tmpVocaData.isEn = string.Empty;
                tmpVocaData.isEnSound = string.Empty;
                tmpVocaData.isFavorite = false;
                tmpVocaDataList.Add(tmpVocaData);
                isVocabularyDatas.Add(tmpAlphabet, tmpVocaDataList);
            }

            // Registered words from the API. Each id sets isFavorite on the first pack row with
            // the same uniqueID. With n API ids and m pack rows, this takes up to n×m comparisons.
            List<SayItVocabraly> loadData = m_homeManager.isSayItApiData.wordList;

            bool tmpFlag = false;
            for(int j = 0;j < loadData.Count; j++) {
                tmpFlag = false;
                for(int i = 0;i < vocabularyPackDataList.Count;i++) {
                    if(loadData[j].id == vocabularyPackDataList[i].uniqueID) {
                        tmpFlag = true;
                        vocabularyPackDataList[i].isFavorite = true;
                    }

                    if(tmpFlag == true) {
                        break;
                    }
                }
            }

            // Rows are appended after the label row in master order, so each bucket keeps the
            // order of the text.
            for(int i = 0; i < vocabularyPackDataList.Count; i++) {
                VocabularyNodeNodeData tmpVocaData = new VocabularyNodeNodeData();
                SayItPackData saveData = vocabularyPackDataList[i];
                tmpVocaData.isID = saveData.uniqueID;
                tmpVocaData.isStatus = VocabularyNodeNodeData.Status.SayItOff;
                tmpVocaData.isJp = saveData.japanese;
                tmpVocaData.isEn = saveData.english;
                tmpVocaData.isEnSound = string.Empty;
                tmpVocaData.isFavorite = saveData.isFavorite;
                // The bucket comes from the English text. Rows that GetInitials maps to Non never
                // appear in the list.
                VocabularyData.AlphabetData tmpAlphabet = VocabularyData.GetInitials(tmpVocaData.isEn);

                if(tmpAlphabet != VocabularyData.AlphabetData.Non) {
                    isVocabularyDatas[tmpAlphabet].Add(tmpVocaData);
                }
            }
        }

        // センテンスデータ構築専用
        private void SentenceDataDeploy() {
            // Twelve category buckets, each with a label row named by GetCategoryName.
            for(int i = 0; i < 12; i++) {
                SentenceData.Category tmpCategory = (SentenceData.Category)i;
                List<SentenceNodeNodeData> tmpSentenceDataList = new List<SentenceNodeNodeData>();
                SentenceNodeNodeData tmpSentenceData = new SentenceNodeNodeData();
                tmpSentenceData.isID = 0;
                tmpSentenceData.isStatus = SentenceNodeNodeData.Status.lavel;
                tmpSentenceData.isJp = SentenceData.GetCategoryName(tmpCategory);
                tmpSentenceData.isEn = "";
                tmpSentenceData.isFavorite = false;
                tmpSentenceDataList.Add(tmpSentenceData);
                isSentenceDatas.Add(tmpCategory, tmpSentenceDataList);
            }

            List<SayItSentence> loadData = m_homeManager.isSayItApiData.sentenceList;

            bool tmpFlag = false;

            for(int j = 0; j < loadData.Count; j++) {
                tmpFlag = false;
                for(int i = 0; i < sentencePackDataList.Count; i++) {
                    if(loadData[j].id == sentencePackDataList[i].uniqueID) {
                        tmpFlag = true;
                        sentencePackDataList[i].isFavorite = true;
                    }

                    if(tmpFlag == true) {
                        break;
                    }
                }
            }

            for(int i = 0; i < sentencePackDataList.Count; i++) {
                SentenceNodeNodeData tmpSentenceData = new SentenceNodeNodeData();
                SayItPackData saveData = sentencePackDataList[i];
                tmpSentenceData.isID = saveData.uniqueID;
                tmpSentenceData.isStatus = SentenceNodeNodeData.Status.SayItOff;
                tmpSentenceData.isEn = saveData.english;
                tmpSentenceData.isJp = saveData.japanese;
                tmpSentenceData.isFavorite = saveData.isFavorite;
                // The category id column is converted to its string form for GetCategory. Rows
                // that map to Non are dropped.
                SentenceData.Category tmpCategory = SentenceData.GetCategory(saveData.cateID.ToString());
                if(tmpCategory != SentenceData.Category.Non) {
                    isSentenceDatas[tmpCategory].Add(tmpSentenceData);
                }
            }
        }

        // 検索用ファイル読込
        private void LoadData() {
            // データクリア
            vocabularyPackDataList.Clear();
            sentencePackDataList.Clear();

            // Reads the master as text. If it is missing, both pack lists stay empty and the
            // Deploy methods build buckets holding only label rows.
            var data = DataManager.Instance.GetSayItMaster();
            if(data != null) {
                List<string[]> datas = new List<string[]>();
                var stringReader = new StringReader(data.text);

                // Peek returns -1 at the end of the text, so reading continues until every line
                // has been consumed.
                while(stringReader.Peek() > -1) {
                    string line = stringReader.ReadLine();
                    // Fields are split on the three characters quote, comma, quote, so the outer
                    // quotes stay on the end fields. For example, the line "12","5","apple" splits
                    // into "12 with a leading quote, 5, and apple" with a trailing quote.
                    datas.Add(line.Split(new string[] { "\",\"" }, System.StringSplitOptions.None));
                }

                // The first three lines are skipped. Every later line needs at least six fields,
                // or seven for sentence rows, or the index throws.
                for(int j = 3; j < datas.Count; j++) {
                    SayItPackData tmpData = new SayItPackData();
                    int tmpNum = 0;
                    // The leading quote of the first field is removed before parsing. int.TryParse
                    // writes 0 when parsing fails, so a bad value becomes 0 rather than the
                    // previous field's number.
                    int.TryParse(datas[j][0].Replace("\"", ""), out tmpNum);
                    tmpData.uniqueID = tmpNum;
                    int.TryParse(datas[j][1], out tmpNum);
                    tmpData.category = tmpNum;
                    tmpData.english = datas[j][2];
                    tmpData.japanese = datas[j][3];
                    int.TryParse(datas[j][4], out tmpNum);
                    tmpData.dictID = tmpNum;
                    int.TryParse(datas[j][5], out tmpNum);
                    tmpData.packID = tmpNum;

                    // 単語
                    if(tmpData.category == 5) {
                        // Category 5 rows become vocabulary entries and category 6 rows become
                        // sentence entries. Any other value is only logged, and the row is
                        // dropped.
                        vocabularyPackDataList.Add(tmpData);
                    // 文章
                    } else if(tmpData.category == 6) {
                        // Only sentence rows read the seventh column.
                        int.TryParse(datas[j][6], out tmpNum);
                        tmpData.cateID = tmpNum;
                        sentencePackDataList.Add(tmpData);
                    // エラー（ありえないけど）
                    } else {
                        Debug.Log("該当区分以外の値がある");
                    }
                }
            }
        }

        /// <summary>
        /// マスターデータの各カテゴリ格納先クラス
        /// </summary>
        public class SayItPackData {
            /// <summary>
            /// Compared with the ids in the API word and sentence lists, and copied into the node
            /// as its id.
            /// </summary>
            public int uniqueID;
            /// <summary>
            /// Row type from the master, where 5 means a word and 6 a sentence.
            /// </summary>
            public int category;
            public string english = string.Empty;
            public string japanese = string.Empty;
            public int dictID;
            public int packID;
            /// <summary>
            /// Set only for sentence rows and passed to SentenceData.GetCategory.
            /// </summary>
            public int cateID;
            /// <summary>
            /// Set by the Deploy methods when an API list contains this row's id, then copied into
            /// the node data.
            /// </summary>
            public bool isFavorite;
        }
    }
}
