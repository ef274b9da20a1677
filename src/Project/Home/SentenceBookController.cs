/*
 * Drives the sentence book list, a reusable vertical scroll list filled from SentenceManager's
 * per-category data at no more than 5000 rows per frame. Three fill modes share the counters
 * isStatusCount (the category index) and isCount (the row offset within that category). Init loads
 * the remaining categories after the first Tell batch, One finishes a single category chosen from
 * the popup, and StartsWith keeps only rows whose English text begins with the search word. Update
 * advances the mode held in isStatus and sets Non when it is done; CreateSentence and
 * SearchSentence reset the counters before their first batch.
 */
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class SentenceBookController : Project.Common.PrefabObjectBase
    {
        //シーン選択ボタン
        [SerializeField] public LayoutUGUIButton m_sceneChoiceButton;
        //検索欄
        [SerializeField] public InputField m_serachInputField;
        //scrollarea
        [SerializeField] public UguiInfoComponent m_scrollArea;
        //スクロールエリアをラップしたオブジェクト
        [SerializeField] public ScrollRectEx m_scrollRect;
        //センテンスパーツ
        [SerializeField] public GameObject m_nodePrefab;
        //ポップアップ
        [SerializeField] public GameObject m_popupPrefab;
        //キーボード誤操作防止用のobject
        [SerializeField] public GameObject[] m_inputMasks;

        /// <summary>
        /// Selects what Update does each frame; Non means no batch is pending.
        /// </summary>
        private enum Status
        {
            Non = 0,    //待機状態

            Init,       //初期状態
            One,        //カテゴリーを絞る
            StartsWith, //文が絞る
        }

        /// <summary>
        /// Component added in Start that holds the list rows; each batch calls AddItemDataOnly per
        /// row, then AddItemUpData once.
        /// </summary>
        private ReuseScrollRect isReuseScrollRect;

        private LayoutUGUIRuntime m_runtime;

        //ポップアップを保存
        private GameObject m_popupInstance = null;

        private Status isStatus = SentenceBookController.Status.Non;

        //渡されるリストの絞り
        private int isStatusCount = 0;

        //繰り返し呼ばれる回数を絞る
        private int isCount = 0;
        

        //検索ワード
        private string isSearchWord;

        //検索の先頭文字が被らないようにするため
        private bool isLabelCreate = false;

        // Use this for initialization
        void Start()
        {
            m_runtime = this.GetComponent<LayoutUGUIRuntime>();

            //シーンボタンの追加
            m_sceneChoiceButton.onClick.AddListener(SceneChoiceButton_OnClick);

            m_serachInputField.onEndEdit.AddListener(SerachInputField_OnEndEdit);
            m_serachInputField.gameObject.AddComponent<Project.Common.InputFieldSurrogate>();
            
            //ポジションの調整
            m_scrollRect.horizontal = false;
            m_scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            RectTransform rect = m_scrollRect.content.gameObject.GetComponent<RectTransform>();
            // Only x is moved, to -10; the content keeps its current y.
            rect.anchoredPosition = new Vector2(-10, rect.anchoredPosition.y);
            isReuseScrollRect = this.gameObject.AddComponent<ReuseScrollRect>();
            isReuseScrollRect.SetScrollRect(m_scrollRect, m_nodePrefab, ReuseScrollRect.Direction.Vertical);

            //センテンス集のレイアウト右側をシャッターで閉じるようにアニメーションをセットする
            if (Project.Common.PlayData.Instance.isOrganization){ StudyHome.StudyHomeController.Instance().SetFadeOutAction(() => ExitSentenceBook()); }
            else { HomeManager.Instance().SetFadeOutAction(() => ExitSentenceBook()); }

            //音声の再生
            this.gameObject.AddComponent<AudioSource>();

            //アニメーションの再生
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// 準備ができるまで待って初回処理を行う
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateLoad()
        {
            // リソースの準備が出来る
            while (!m_runtime.IsReady)
            {
                yield return null;
            }

            // First frame fills up to 5000 rows of Tell; the remaining rows are loaded in Update.
            List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[SentenceData.Category.Tell];
            // Worked example: if Tell has 12,000 rows, this loop stops at 5000 with isStatusCount
            // 0, and Update resumes Tell at row 5000, reaching 10,000 and then 12,000 before it
            // moves to category 1. If Tell has 300 rows, the loop ends at 300, isStatusCount
            // becomes 1 and isCount 0, so Update starts on the next category.
            isCount = 0;
            for (int i = 0; i < datas.Count; i++)
            {
                isReuseScrollRect.AddItemDataOnly(datas[i]);
                isCount++;
                if (isCount >= 5000) { isStatusCount = 0; break; }
            }
            if (isCount >= datas.Count)
            {
                isStatusCount++;
                isCount = 0;
            }
            isReuseScrollRect.AddItemUpData();

            //アニメーション
            EntrySentenceBook();

            //センテンスブックのセットアップ
            if (isCount == 0) { isStatusCount = 1; }
            // Init is set only after the first batch and the entry animation, so Update starts
            // batching on the following frames.
            isStatus = SentenceBookController.Status.Init;
        }

        void Update()
        {
            switch (isStatus)
            {
                case SentenceBookController.Status.Init:
                // Init walks the categories after Tell in order and takes up to 5000 rows of the
                // current one per frame, starting from offset isCount.
                if (isStatusCount < (int)SentenceData.Category.Non)
                {
                    List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[(SentenceData.Category)isStatusCount];
                    int dataCount = isCount + 5000;
                    for (int i = isCount; i < datas.Count; i++)
                    {
                        // A category that holds only its label row adds nothing, so it gets no
                        // header in the full list; isCount still advances, so the category
                        // completes.
                        if (datas.Count > 1) { isReuseScrollRect.AddItemDataOnly(datas[i]); }
                        isCount++;
                        if (isCount >= dataCount) { break; }
                    }
                    isReuseScrollRect.AddItemUpData();
                    if (isCount >= datas.Count)
                    {
                        isStatusCount++;
                        isCount = 0;
                    }
                    // A full garbage collection is forced after each batch, so it runs once per
                    // frame while loading.
                    GC.Collect();
                }
                else
                {
                    isStatus = SentenceBookController.Status.Non;
                    // isReady is not declared in this class; it is set here only after Init has
                    // passed the last category.
                    isReady = true;
                }
                break;

                case SentenceBookController.Status.One:
                    m_serachInputField.interactable = false;
                    // CreateSentence set isStatusCount to the chosen category, and this branch
                    // never advances it, so One only finishes that one category.
                    if (isStatusCount < (int)SentenceData.Category.Non)
                {
                    List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[(SentenceData.Category)isStatusCount];
                    int dataCount = isCount + 5000;
                    for (int i = isCount; i < datas.Count; i++)
                    {
                        isReuseScrollRect.AddItemDataOnly(datas[i]);
                        isCount++;
                        if (isCount >= dataCount) { break; }
                    }
                    isReuseScrollRect.AddItemUpData();
                    if (isCount >= datas.Count)
                    {
                        isStatus = SentenceBookController.Status.Non;
                        m_serachInputField.interactable = true;
                    }
                    GC.Collect();
                }
                else
                {
                    isStatus = SentenceBookController.Status.Non;
                    m_serachInputField.interactable = true;
                }
                break;

                case SentenceBookController.Status.StartsWith:
                   m_serachInputField.interactable = false;
                if (isStatusCount < (int)SentenceData.Category.Non)
                {
                    List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[(SentenceData.Category)isStatusCount];
                    int dataCount = isCount + 5000;
                    for (int i = isCount; i < datas.Count; i++)
                    {
                        // Index 0 is the category's label row; it is never tested as a match and
                        // is added only as the header before the first match. Matching ignores
                        // case, so "can" matches "Can I...".
                        if (i != 0 && datas[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase))
                        {
                            //検索先頭文字が被らないように
                            if (!isLabelCreate && datas[0] != null)
                            {
                                isLabelCreate = true;
                                isReuseScrollRect.AddItemDataOnly(datas[0]);
                            }
                            isReuseScrollRect.AddItemDataOnly(datas[i]);
                        }
                        isCount++;
                        if (isCount >= dataCount) { break; }
                    }
                    isReuseScrollRect.AddItemUpData();
                    if (isCount >= datas.Count)
                    {
                        isStatusCount++;
                        isCount = 0;
                        // Reset so the next category can emit its own header on its first match; a
                        // category with no matches gets no header.
                        isLabelCreate = false;
                    }
                    GC.Collect();
                }
                else
                {
                    isStatus = SentenceBookController.Status.Non;
                    m_serachInputField.interactable = true;
                }
                break;

                case SentenceBookController.Status.Non:
                break;

                default:
                // Any unexpected state falls back to Non with the search field enabled again.
                isStatus = SentenceBookController.Status.Non;
                m_serachInputField.interactable = true;
                break;
            }
        }

        //入場アニメーション
        private void EntrySentenceBook()
        {
            //アニメーション開始
            // UI写真入りのアニメーション開始
            AbsoluteLayout layout = m_runtime.Layout.Root;
            for (int i = 0; i < layout.viewCount; i++)
            {
                ViewBase viewBase = layout[i];
                if (viewBase is AbsoluteLayout)
                {
                    viewBase.StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }
        }

        //退場アニメーション
        private void ExitSentenceBook()
        {
            //センテンスリストのオンのデータはオフにしておく
            for (int i = 0; i < (int)SentenceData.Category.Non; i++)
            {
                // Reads the static dictionary directly rather than through
                // SentenceManager.Instance, so this does not start a load. Only NormalOn rows
                // become NormalOff; SayIt states and labels keep their values.
                List<SentenceNodeNodeData> datas = SentenceManager.isDatas[(SentenceData.Category)i];
                for (int j = 0; j < datas.Count; j++)
                {
                    if (datas[j].isStatus == SentenceNodeNodeData.Status.NormalOn)
                    {
                        datas[j].isStatus = SentenceNodeNodeData.Status.NormalOff;
                    }
                }
            }

            // UI写真入りのアニメーション開始
            AbsoluteLayout layout = m_runtime.Layout.Root;
            // The exit animation goes to the same AbsoluteLayout entries as the entry animation.
            for (int i = 0; i < layout.viewCount; i++)
            {
                ViewBase viewBase = layout[i];
                if (viewBase is AbsoluteLayout)
                {
                    viewBase.StartAnimGoStop("go_out", "st_out");
                }
            }
        }

        /// <summary>
        /// カテゴリ選択からきた際に呼び出される
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private IEnumerator CreateSentence(SentenceData.Category category)
        {
            //他のウインドウが開かれている時は動かさない
            while (m_popupInstance != null) { yield return null; }

            //アニメーション
            m_scrollArea.View.StartAnimGoStop("go_out", "st_out");
            // The popup wait above matters because a cell calls OpenSentence before it cancels the
            // popup, which is destroyed 0.1 seconds later; Unity then compares the destroyed
            // object equal to null. This loop then waits for the list's exit animation to finish
            // before the rows are cleared.
            while (m_scrollArea.View.IsPlaying())
            {
                yield return null;
            }

            //スクロール
            isReuseScrollRect.ClearItemData();
            List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[category];
            // Records the chosen category so that state One can continue with it.
            isStatusCount = (int)category;
            isCount = 0;
            for (int i = 0; i < datas.Count; i++)
            {
                // As in Init, a category with only its label row shows nothing; otherwise its
                // label heads the list.
                if (datas.Count > 1) { isReuseScrollRect.AddItemDataOnly(datas[i]); }
                isCount++;
                // The first batch stops at 5000 rows; if the list is longer, loading continues
                // in state One.
                if (isCount >= 5000) { break; }
            }
            // Lists of 5000 rows or fewer are complete here. Longer ones switch to One, which
            // continues from offset isCount; for example, 7,200 rows show 5000 now and the other
            // 2,200 on the next frame.
            if (isCount < datas.Count)
            {
                isStatus = SentenceBookController.Status.One;
            }
            isReuseScrollRect.AddItemUpData();

            //スクロールを最上段にもどす
            m_scrollRect.verticalNormalizedPosition = 1.0f;

            //アニメーション
            m_scrollArea.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// 文の検索に呼び出される
        /// </summary>
        /// <param name="searchWord"></param>
        /// <returns></returns>
        private IEnumerator SearchSentence(string searchWord)
        {
            //言葉登録
            isSearchWord = searchWord;

            //アニメーション
            m_scrollArea.View.StartAnimGoStop("go_out", "st_out");
            while (m_scrollArea.View.IsPlaying())
            {
                yield return null;
            }

            //スクロール
            isReuseScrollRect.ClearItemData();
            // The search always starts with Tell, and Update goes on through the later categories
            // in state StartsWith.
            List<SentenceNodeNodeData> datas = SentenceManager.Instance.GetData()[SentenceData.Category.Tell];
            isStatusCount = 0;
            isCount = 0;
            for (int i = 0; i < datas.Count; i++)
            {
                // This loop includes index 0, but the label's English text is empty, so it can
                // match only an empty word, which OnEndEdit never passes.
                if (datas[i].isEn.StartsWith(isSearchWord, StringComparison.OrdinalIgnoreCase))
                {
                    //検索先頭文字が被らないように
                    if (!isLabelCreate && datas[0] != null)
                    {
                        isLabelCreate = true;
                        isReuseScrollRect.AddItemDataOnly(datas[0]);
                    }
                    isReuseScrollRect.AddItemDataOnly(datas[i]);
                }
                isCount++;
                if (isCount >= 5000) { isStatusCount = 0; break; }
            }
            if (isCount >= datas.Count)
            {
                isStatusCount++;
                isCount = 0;
                isLabelCreate = false;
            }
            // Set even when Tell finished in this batch, because the later categories still have
            // to be scanned.
            isStatus = SentenceBookController.Status.StartsWith;
            isReuseScrollRect.AddItemUpData();

            //スクロールを最上段にもどす
            m_scrollRect.verticalNormalizedPosition = 1.0f;

            //アニメーション
            m_scrollArea.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }


        /// <summary>
        /// 文リスト表示
        /// </summary>
        /// <param name="category"></param>
        public void OpenSentence(SentenceData.Category category)
        {
            StartCoroutine(CreateSentence(category));
        }

        /// <summary>
        /// ボタンからのシーン呼び出し
        /// </summary>
        private void SceneChoiceButton_OnClick()
        {
            SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);

            // Only one popup can exist at a time, and none opens while the list animation plays;
            // m_popupInstance compares equal to null once the popup has been destroyed.
            if (m_popupInstance == null && !m_scrollArea.View.IsPlaying())
            {
                m_popupInstance = GameObject.Instantiate(m_popupPrefab);
                // The popup is parented under the main canvas and moved last so it draws above its
                // siblings.
                m_popupInstance.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
                m_popupInstance.transform.SetAsLastSibling();
            }
        }

        private void SerachInputField_OnEndEdit(string str)
        {
            // Empty input and input submitted while the list animation plays are ignored.
            if (!string.IsNullOrEmpty(str) && !m_scrollArea.View.IsPlaying())
            {
                StartCoroutine(SearchSentence(str));
            }
        }

        public void ChangeVoiceButton(bool isActive)
        {
            for (int i = 0; i < m_inputMasks.Length; i++)
            {
                // The masks are shown while the row buttons are disabled and hidden while they are
                // enabled.
                m_inputMasks[i].SetActive(!isActive);
            }
            // Passing true includes rows on inactive objects, so those are switched as well.
            foreach (SentenceNodeManager manager in m_scrollRect.content.GetComponentsInChildren<SentenceNodeManager>(true))
            {
                manager.ChangeTouchButton(isActive);
            }
        }

        public void PlaySentenceVoice(string fileName)
        {
            StartCoroutine(CoPlaySentenceVoice(fileName));
        }
        private IEnumerator CoPlaySentenceVoice(string fileName)
        {
            AudioSource audioSource = gameObject.GetComponent<AudioSource>();
            AudioClip clip = DataManager.Instance.GetSentenceAudioClip(fileName);
            // With no clip nothing new starts; if the source isn't already playing, the loop below
            // ends at once and the buttons are enabled again.
            if (clip != null)
            {
                audioSource.clip = clip;
                audioSource.Play();
                ChangeVoiceButton(false);
            }

            while (audioSource.isPlaying)
            {
                yield return null;
            }
            // Runs after playback ends: it restores the buttons, hides the masks and then clears
            // the clip.
            ChangeVoiceButton(true);
            audioSource.clip = null;
        }
    }
}
