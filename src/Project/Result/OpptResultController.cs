/*
 * Shows the result screen for a role-play quiz round, built from what the PlayData singleton
 * holds. Start caches the root layout, wires two buttons and calls EntryPage, which fills the
 * labels, counts correct answers and starts a coroutine that adds one scroll-list row per
 * question. The next button plays an exit animation and waits for it to finish before the entry
 * animation of the second page, while the top button plays its exit animation and loads the Home
 * scene. Both handlers use m_root, so Start has to run before any click.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ToolSystem.Gfx;
using UnityEngine.UI;

using Project.Common;

namespace Project.Result
{
    /// <summary>
    /// Screen controller whose serialized references are set in the prefab; every list may be
    /// empty, in which case its loop simply does nothing.
    /// </summary>
    public class OpptResultController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_subTitle = null;
        [SerializeField]
        private List<UguiInfoComponent> m_titleBg = null;
        [SerializeField]
        private List<UguiInfoComponent> m_title = null;
        [SerializeField]
        private List<UguiInfoComponent> m_no = null;

        [SerializeField]
        private List<Text> m_opptTitle = null;
        [SerializeField]
        private List<Text> m_opptAnswer = null;
        [SerializeField]
        private Text m_opptExposition = null;
        [SerializeField]
        private Text m_commentJp = null;

        [SerializeField]
        private UguiInfoComponent m_nextButton = null;
        [SerializeField]
        private UguiInfoComponent m_returnButtons = null;
        [SerializeField]
        private UguiInfoComponent m_trainingTopButton = null;

        [SerializeField]
        private ScrollRectEx m_scrollRect = null;
        [SerializeField]
        private GameObject m_opptNodePrefab = null;

        /// <summary>
        /// Root of the runtime layout, cached in Start and shared by the entry, next and top-button
        /// animations.
        /// </summary>
        private AbsoluteLayout m_root;

        private void Start()
        {
            Input.multiTouchEnabled = false;

            // Requires a LayoutUGUIRuntime on the same object; without one this line throws before
            // the buttons are wired.
            m_root = GetComponent<LayoutUGUIRuntime>().Layout.Root;

            m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextButton_OnClick);
            m_trainingTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(TrainingTopButton_OcClick);

            // Runs only after the listeners are attached, so the screen is fully populated on the
            // first frame it is active.
            EntryPage();
        }

        private void EntryPage()
        {
            m_subTitle.View.StartAnimGoStop("05");

            foreach (var item in m_titleBg)
            {
                item.View.StartAnimGoStop("03");
            }

            foreach (var item in m_title)
            {
                item.View.StartAnimGoStop("05");
            }

            foreach (var item in m_no)
            {
                (item.View as AbsoluteLayout).StartAllAnimGoStop("non");
            }

            foreach (var item in m_opptTitle)
            {
                item.text = PlayData.Instance.PlayGameInfo.smallItem.smallItemName;
            }

            // An answer counts as correct only when its first element is 1; for first entries 1,
            // 0, 1 the label reads "正解数：2/3".
            var correct = 0;
            foreach (var item in PlayData.Instance.GameResult.answerList)
            {
                if (item[0] == 1)
                {
                    correct += 1;
                }
            }

            foreach (var item in m_opptAnswer)
            {
                item.text = "正解数：" + correct.ToString() + "/" + PlayData.Instance.GameResult.answerList.Count.ToString();
            }

            m_opptExposition.text = "この画面のまま\n端末を担当者へ返却してください。";
            m_commentJp.text = "　お疲れ様でした。";

            (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop("02");
            // Rows are added over several frames, so the root animation below starts before the
            // list is complete.
            StartCoroutine(SetQuestionList());

            m_root.StartAllAnimGoStop("st_wait_k01", "st_stop_k01");
        }

        /// <summary>
        /// Configures the scroll content as a vertical stack that resizes to its rows, then creates
        /// the rows one per frame.
        /// </summary>
        private IEnumerator SetQuestionList()
        {
            m_scrollRect.horizontal = false;
            m_scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            var layoutGroup = m_scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            layoutGroup.childControlWidth = false;
            layoutGroup.childControlHeight = false;
            // Children keep their own height but are stretched to the content width.
            layoutGroup.childForceExpandWidth = true;
            layoutGroup.childForceExpandHeight = false;

            var layout = m_scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            // Content height follows the rows' preferred size, so the list becomes scrollable once
            // it grows taller than the viewport.
            layout.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Rows are built only when the question and answer lists have the same length;
            // otherwise the list stays empty and only a log line is written.
            if (PlayData.Instance.GameResult.questionList.Count == PlayData.Instance.GameResult.answerList.Count)
            {
                for (int i = 0; i < PlayData.Instance.GameResult.questionList.Count; i++)
                {
                    var opptResultItem = Instantiate(m_opptNodePrefab);
                    opptResultItem.transform.SetParent(m_scrollRect.content.transform, false);
                    // Rows are numbered from 1 and receive the same first answer element that
                    // EntryPage uses for its count.
                    opptResultItem.GetComponent<OpptResultListController>().SetQuestionInfo(i + 1, PlayData.Instance.GameResult.questionList[i], PlayData.Instance.GameResult.answerList[i][0]);

                    // Yielding after each row spreads the instantiation cost across frames.
                    yield return null;
                }
            }
            else
            {
                Debug.Log("問題数と解答数が一致しない");
            }
        }

        public void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            StartCoroutine(ResultNext());
        }

        private IEnumerator ResultNext()
        {
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");

            // Polls every frame so the second page's entry animation does not cut off the exit
            // animation.
            while (m_root.IsPlaying())
            {
                yield return null;
            }

            m_root.StartAllAnimGoStop("go_in_k02", "st_stop_k02");
        }

        public void TrainingTopButton_OcClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            m_root.StartAllAnimGoStop("go_out_k02", "st_out_k02");

            // Stores the played category so the Home scene can open on the matching page.
            PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }
    }
}
