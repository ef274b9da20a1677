/*
 * Builds a vertical, scrollable list of episode cells for the selected story character. Start
 * configures the scroll view and adds a layout group and a size fitter to its content. It then
 * plays the character's illustration and name animations and records the scroll view's world rect
 * before starting the CreateMiddleItem coroutine. That coroutine creates one
 * MiddleSelectController cell per episode. Each scroll event asks the cells to recheck their
 * visibility against the recorded rect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    public class EpisodeSelectController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_characterIllust = default;
        [SerializeField]
        private UguiInfoComponent m_characterNameEn = default;
        [SerializeField]
        private ScrollRectEx m_scrollArea = default;
        [SerializeField]
        private GameObject m_middleItemPrefab = default;

        /// <summary>
        /// World-space rect of the scroll view, captured once in Start and passed to every cell for
        /// its visibility checks.
        /// </summary>
        private Rect m_viewAreaRect;

        private void Start()
        {
            m_scrollArea.horizontal = false;
            m_scrollArea.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);

            // レイアウト設定　好きなように
            var layoutGroup = m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            layoutGroup.childControlWidth = false;
            layoutGroup.childControlHeight = false;
            layoutGroup.childForceExpandWidth = true;
            layoutGroup.childForceExpandHeight = false;
            layoutGroup.padding.left = 10;
            var fitter = m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // The animation name is the character enum value minus one, written as two digits. For
            // example, a value of 3 plays "02".
            m_characterIllust.View.StartAnimGoStop(((int)PlayData.Instance.SelectedStoryCharacter - 1).ToString("00"));
            m_characterNameEn.View.StartAnimGoStop(((int)PlayData.Instance.SelectedStoryCharacter - 1).ToString("00"));
            m_characterNameEn.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("st_wait_k01", "st_stop");
            // Must be captured before CreateMiddleItem starts, because each cell receives this
            // rect when it is created.
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            StartCoroutine(CreateMiddleItem());
        }

        private IEnumerator CreateMiddleItem()
        {
            // Episodes are shown in ascending orderNo, whatever order the list holds them in.
            List<EpisodeInfo> episodeList = HomeManager.Instance().isStoryApiData.episodeList.OrderBy(x => x.orderNo).ToList();
            RectTransform nodeRect = null;
            foreach (EpisodeInfo middleItemInfo in episodeList)
            {
                GameObject obj = Instantiate(m_middleItemPrefab);
                nodeRect = obj.GetComponent<RectTransform>();

                obj.transform.SetParent(m_scrollArea.content.transform, false);
                obj.GetComponent<MiddleSelectController>().SetEpisodeInfo(middleItemInfo, m_viewAreaRect);
                // Yields one frame per cell, so a long list is built across several frames rather
                // than all in one.
                yield return 0;
            }

            // With more than five episodes, an empty spacer the size of the last cell is appended.
            // nodeRect is non-null here because the loop ran at least six times.
            if (episodeList.Count > 5)
            {
                GameObject obj = new GameObject("empty");
                obj.transform.SetParent(m_scrollArea.content.transform, false);
                var rect = obj.AddComponent<RectTransform>();
                rect.sizeDelta = nodeRect.sizeDelta;
            }
            // 1.0 is the top of a vertical ScrollRect, so the list opens at its first episode.
            m_scrollArea.verticalNormalizedPosition = 1.0f;
            isReady = true;
        }

        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            // Stops one short of childCount, so the last child is never checked. When a spacer was
            // added, that child is the spacer, which has no MiddleSelectController.
            for (int i = 0; i < m_scrollArea.content.childCount - 1; i++)
            {
                m_scrollArea.content.GetChild(i).GetComponent<MiddleSelectController>().VisibleCheck(m_viewAreaRect);
            }
        }
    }
}
