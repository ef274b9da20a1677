/*
 * Shows a scrollable list of past STUDY play history taken from HomeManager's record data, with
 * one list-item prefab instance per entry and a centered placeholder text when there are none.
 * Start builds the first page and registers fade-in and fade-out actions that play the slide
 * animations. The next and previous buttons move a day offset down or up by one and pass it to
 * RecordHistoryUpdate. That method starts a coroutine only when no update is running and no
 * animation is playing. The coroutine refetches, animates out, rebuilds the content, animates in,
 * and then commits the new offset and button states.
 */
using Project.Common;
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    public class HistoryController : PrefabObjectBase
    {
        /// <summary>
        /// ヒストリーのオブジェクト
        /// </summary>
        [SerializeField] private UguiInfoComponent m_base;
        /// <summary>
        /// スクロールバーのオブジェクト
        /// </summary>
        [SerializeField] private ScrollRectEx m_scrollRectEx;
        /// <summary>
        /// 説明のテキストオブジェクト
        /// </summary>
        [SerializeField] private Text m_explainText;
        /// <summary>
        /// 日付のテキストオブジェクト
        /// </summary>
        [SerializeField] private Text m_dateText;
        /// <summary>
        /// 次のボタンオブジェクト
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_nextButton;
        /// <summary>
        /// 前のボタンオブジェクト
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_prevButton;
        /// <summary>
        /// ヒストリーリストのプレハブオブジェクト
        /// </summary>
        [SerializeField] private GameObject m_historyListPrefab;
        /// <summary>
        /// 連打防止のガードフラグ
        /// </summary>
        bool isUpdateGuard;
        /// <summary>
        /// 表示中の日付（何日前か）
        /// </summary>
        private int m_viewDayAgo = 0;
        /// <summary>
        /// Builds the first page from data HomeManager already holds, so that data must be loaded
        /// before this component starts; the offset stays 0 here.
        /// </summary>
        private void Start()
        {
            var data = HomeManager.Instance().isRecordApiData;

            // アニメーションSTOPにする
            m_base.View.StartAnimGoStop("st_wait_k01");

            // 画面移動の関数を設定
            HomeManager.Instance().SetFadeInAction(() =>
            {
                ScrollAnimation(true);
            });

            HomeManager.Instance().SetFadeOutAction(() =>
            {
                ScrollAnimation(false);
            });


            m_nextButton.onClick.AddListener(NextButton_OnClick);
            m_prevButton.onClick.AddListener(PrevButton_OnClick);
            // Only next is disabled at start because offset 0 has no newer day; previous stays
            // usable.
            m_nextButton.SetValid(false);
            m_scrollRectEx.horizontal = false;
            m_scrollRectEx.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            // The layout group and fitter are added at runtime. With child control off, each row
            // keeps its prefab size. The preferred-size vertical fit grows the content with the
            // rows so the view can scroll, and spacing puts 10 units between rows.
            VerticalLayoutGroup layout = m_scrollRectEx.content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.padding = new RectOffset(0, 0, 0, 0);
            layout.spacing = 10;
            layout.childControlWidth = false;
            layout.childControlHeight = false;
            layout.childForceExpandWidth = false;
            layout.childForceExpandHeight = true;
            ContentSizeFitter fit = m_scrollRectEx.content.gameObject.AddComponent<ContentSizeFitter>();
            fit.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            m_explainText.text = "過去7日間の、STUDYプレイ履歴です。";
            m_dateText.text = data.historyDate;
            for (int i = 0; i < data.isHistoryDatas.Count; i++)
            {
                // Each instance is parented with worldPositionStays false, so it takes the
                // content's local space and the layout group positions it.
                GameObject history = Instantiate(m_historyListPrefab);
                history.transform.SetParent(m_scrollRectEx.content, false);
                history.GetComponent<HistoryListController>().SetInfo(
                    data.isHistoryDatas[i]);
            }

            // With an empty list, a 713×829 centered text is placed in the content instead of
            // rows, and it takes no pointer input.
            if(data.isHistoryDatas.Count <= 0)
            {
                var text = Common.InterfaceUI.CreateText(
                   m_scrollRectEx.content,
                   "text_explain",
                   "プレイ履歴はありません",
                   InterfaceRectTransformType.MiddleCenter,
                   Vector2.zero,
                   new Vector2(713f, 829f),
                   new Color(68f / 255f, 53f / 255f, 53f / 255f));
                text.fontSize = 28;
                text.alignment = TextAnchor.MiddleCenter;
                text.raycastTarget = false;
                // An outline in the text's own colour at a half-unit offset makes the glyphs
                // slightly heavier.
                var outLine = text.gameObject.AddComponent<Outline>();
                outLine.effectColor = text.color;
                outLine.effectDistance = new Vector2(0.5f, -0.5f);
            }
        }


        /// <summary>
        /// スクロールのアニメーション
        /// </summary>
        void ScrollAnimation(bool isEntry)
        {
            // True plays the entry go/stop states and false plays the exit states, each through
            // StartAnimGoStop.
            if (isEntry)
            {
                // アニメーション開始
                m_base.View.StartAnimGoStop("go_in","st_in");
            }
            else
            {
                m_base.View.StartAnimGoStop("go_out", "st_out");
            }

        }
        private void ButtonEnableCheck()
        {
            // This method only disables buttons. At offset 0 next is switched off, and at 6 or
            // more previous is switched off. Offsets 1 to 5 keep both buttons as HistoryUpdate
            // left them, so 0 to 6 spans seven days.
            if( m_viewDayAgo <= 0)
            {
                m_nextButton.SetValid(false);
                return;
            }
            
            
            if(m_viewDayAgo >= 6)
            {
                m_prevButton.SetValid(false);
                return;
            }


        }
        void RecordHistoryUpdate(int days)
        {
            // Taps are ignored while an update runs or the view animates, so fetches and rebuilds
            // can't overlap. HistoryUpdate clears the guard whether or not the fetch succeeds.
            if (!isUpdateGuard && !m_base.View.IsPlaying())
            {
                isUpdateGuard = true;
                StartCoroutine(HistoryUpdate(days));
            }
        }
        private IEnumerator HistoryUpdate(int days)
        {
            yield return null;
            // The fetch refills the shared record object; on failure nothing on screen changes and
            // the offset keeps its old value.
            yield return HomeManager.Instance().isRecordApiData.GetHistory(days);
            if (HomeManager.Instance().isRecordApiData.isSuccess)
            {
                // Both buttons are disabled during the swap so no tap lands in the middle of a
                // rebuild.
                m_prevButton.SetValid(false, true);
                m_nextButton.SetValid(false, true);
                ScrollAnimation(false);
                // The old rows are removed only after the exit animation ends, so they stay
                // visible while sliding out.
                while (m_base.View.IsPlaying())
                {
                    yield return null;
                }
                yield return null;

                // Object.Destroy takes effect at the end of the frame, so the children can be
                // destroyed while the content is being iterated.
                foreach (Transform n in m_scrollRectEx.content)
                {
                    GameObject.Destroy(n.gameObject);
                }

                var data = HomeManager.Instance().isRecordApiData;
                m_dateText.text = data.historyDate;
                for (int i = 0; i < data.isHistoryDatas.Count; i++)
                {
                    GameObject history = Instantiate(m_historyListPrefab);
                    history.transform.SetParent(m_scrollRectEx.content, false);
                    history.GetComponent<HistoryListController>().SetInfo(
                        data.isHistoryDatas[i]);
                }

                if (data.isHistoryDatas.Count <= 0)
                {
                    var text = InterfaceUI.CreateText(
                       m_scrollRectEx.content,
                       "text_explain",
                       "プレイ履歴はありません",
                       InterfaceRectTransformType.MiddleCenter,
                       Vector2.zero,
                       new Vector2(713f, 829f),
                       new Color(68f / 255f, 53f / 255f, 53f / 255f));
                    text.fontSize = 28;
                    text.alignment = TextAnchor.MiddleCenter;
                    text.raycastTarget = false;
                    var outLine = text.gameObject.AddComponent<Outline>();
                    outLine.effectColor = text.color;
                    outLine.effectDistance = new Vector2(0.5f, -0.5f);
                }

                // A value of 1 returns the scroll to the top for the new day.
                m_scrollRectEx.verticalNormalizedPosition = 1f;
                ScrollAnimation(true);
                m_prevButton.SetValid(true);
                m_nextButton.SetValid(true);
                // The offset is committed only after a successful fetch. For example, from 0
                // previous requests 1, and m_viewDayAgo becomes 1 only here.
                m_viewDayAgo = days;

                // This runs after both buttons are re-enabled, so it only has to switch off the
                // one at an end of the range.
                ButtonEnableCheck();
            }
            isUpdateGuard = false;
        }

        private void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Next moves one day toward today; for example, offset 3 requests 2.
            int days = m_viewDayAgo - 1;

            RecordHistoryUpdate(days);
        }

        private void PrevButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Previous moves one day further back; at 6 ButtonEnableCheck has already disabled it.
            int days = m_viewDayAgo + 1;
            RecordHistoryUpdate(days);
        }


    }


}
