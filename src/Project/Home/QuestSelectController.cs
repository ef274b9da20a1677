/*
 * Builds a vertical scrolling list with one button per quest place. The places come from
 * HomeManager's QuestApiData, which must already be filled, and are sorted by orderNo. Start sets
 * up the layout components and records the viewport rectangle, then launches a coroutine that adds
 * one item per frame and marks the page ready when done. Every scroll makes each item check its
 * visibility against that stored rectangle.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// アレスタ：シナリオ選択 コントローラークラス
    /// </summary>
    public class QuestSelectController : PrefabObjectBase
    {
        /// <summary>
        /// World-space rectangle of the scroll viewport, taken once in Start and passed to every
        /// item for visibility checks. It does not follow later resizes.
        /// </summary>
        protected Rect m_viewAreaRect;

        [SerializeField] private UguiInfoComponent m_genreIllust;
        [SerializeField] protected ScrollRectEx m_scrollArea;
        [SerializeField] protected GameObject m_middleItemPrefab;

        protected void Start()
        {
            m_scrollArea.horizontal = false;
            m_scrollArea.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);

            // レイアウトグループを追加する
            VerticalLayoutGroup layout = m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.childControlWidth = false;
            layout.childControlHeight = false;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;
            layout.padding.left = 4;
            layout.padding.bottom = 10;

            // コンテントサイズフィッターを追加する
            ContentSizeFitter sizeFitter = m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>();
            sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // アニメーション開始
            m_genreIllust.View.StartAnimGoStop(((int)PlayData.Instance.SelectedQuestGenre - 1).ToString("00"));

            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            StartCoroutine(CreateMiddleItem());
        }

        // 中分類ボタンを作成する
        private IEnumerator CreateMiddleItem()
        {
            // The places are sorted into a new list, so the order shown here does not change
            // questPlaceList itself.
            List<PlaceInfo> list = HomeManager.Instance().isQuestApiData.questPlaceList.OrderBy(x => x.orderNo).ToList();
            foreach (PlaceInfo data in list)
            {
                GameObject work = GameObject.Instantiate(m_middleItemPrefab);
                work.transform.SetParent(m_scrollArea.content.transform, false);
                work.GetComponent<MiddleSelectController>().SetScenarioInfo(data, m_viewAreaRect);
                // Yielding null spreads the item creation over frames, one item per frame.
                yield return null;
            }
            // After all items are added, the view jumps to the top (1 is the top in ScrollRect).
            m_scrollArea.verticalNormalizedPosition = 1.0f;

            // isReady turns true only after the coroutine has added every item.
            isReady = true;
        }

        /// <summary>
        /// シナリオリストスクロール時のイベントリスナー
        /// </summary>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            for (int i = 0; i < m_scrollArea.content.transform.childCount; i++)
            {
                // Every child of the content must carry MiddleSelectController; a child without it
                // would make this line throw NullReferenceException.
                m_scrollArea.content.transform.GetChild(i).GetComponent<MiddleSelectController>().VisibleCheck(m_viewAreaRect);
            }
        }
    }
}
