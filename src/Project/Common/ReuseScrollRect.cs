/*
 * Shows a long data list with a fixed pool of cells. Callers set the scroll view and prefab with
 * SetScrollRect, fill data with ClearItemData and AddItemDataOnly, then call AddItemUpData to
 * create cells and size Content. UpdateItems turns Content's y offset into the first visible data
 * index, then moves each pooled cell to its row and either gives it data or hides it. It runs on
 * scroll changes, after AddItemUpData and MovePositionAt, and in the next Update after new cells
 * are made. Cells must implement IScrollItem and share the prefab's height.
 */
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// 長いリストを少数のセルの使い回しで表示するスクロール。データは AddItemDataOnly で積み、AddItemUpData で反映する
    /// </summary>
    public class ReuseScrollRect : MonoBehaviour
    {
        /// <summary>並べる向き（呼び出し側は縦だけ）</summary>
        public enum Direction
        {
            Vertical,
        }

        public ScrollRectEx isScrollRectEx;

        private GameObject m_itemPrefab;
        /// <summary>
        /// The pool never holds more cells than the data count at the time AddItemUpData runs, and
        /// it never shrinks.
        /// </summary>
        private int m_instantiatedItemCount = 10;
        private float m_itemSize;
        /// <summary>
        /// -1 matches no real top index, so the first unforced update still lays out the cells.
        /// </summary>
        private int m_topIndex = -1;
        private List<object> m_itemDatas = new List<object>();
        private List<RectTransform> m_items = new List<RectTransform>();
        private bool m_isRefresh;

        /// <summary>
        /// 対象のスクロールとセルのプレハブ（IScrollItem を持つ）を設定する
        /// </summary>
        public void SetScrollRect(ScrollRectEx scrollRect, GameObject itemPrefab, Direction direction)
        {
            isScrollRectEx = scrollRect;
            m_itemPrefab = itemPrefab;
            // The row height comes from the prefab's sizeDelta.y, so the prefab needs a fixed
            // height rather than a stretched one.
            m_itemSize = itemPrefab.GetComponent<RectTransform>().sizeDelta.y;
            scrollRect.onValueChanged.AddListener(pos => UpdateItems(false));
        }

        /// <summary>
        /// 作るセルの数（画面に入る数より少し多く）
        /// </summary>
        public void SetInstantiatedItemCount(int count)
        {
            m_instantiatedItemCount = count;
        }

        public void ClearItemData()
        {
            m_itemDatas.Clear();
        }

        public void AddItemDataOnly(object data)
        {
            m_itemDatas.Add(data);
        }

        public int GetDataCount()
        {
            return m_itemDatas.Count;
        }

        /// <summary>
        /// 積んだデータを表示に反映する（セルが無ければ作り、Content の長さをデータ数に合わせる）
        /// </summary>
        public void AddItemUpData()
        {
            RectTransform content = isScrollRectEx.content;
            // Example: with 10 pool slots and 3 data entries, only 3 cells are made; adding 20
            // more entries later creates 7 more.
            while (m_items.Count < Mathf.Min(m_instantiatedItemCount, m_itemDatas.Count))
            {
                GameObject obj = Instantiate(m_itemPrefab, content, false);
                m_items.Add(obj.GetComponent<RectTransform>());
                m_isRefresh = true;
            }

            // Content's height is row height times data count, so 25 rows of 100 give 2500. Cells
            // are placed downward from Content's origin.
            content.sizeDelta = new Vector2(content.sizeDelta.x, m_itemSize * m_itemDatas.Count);
            UpdateItems(true);
        }

        /// <summary>
        /// 作ったばかりのセルは Start 前の中身の更新を受け付けないことがある（CollectionCellController）ので、次のフレームで入れ直す
        /// </summary>
        private void Update()
        {
            if (m_isRefresh)
            {
                m_isRefresh = false;
                UpdateItems(true);
            }
        }

        /// <summary>
        /// index 番目のデータが先頭に来る位置へ移動する
        /// </summary>
        public void MovePositionAt(int index)
        {
            RectTransform content = isScrollRectEx.content;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, index * m_itemSize);
            UpdateItems(false);
        }

        /// <summary>
        /// Content の位置から先頭のデータ番号を求め、各セルを位置に並べて中身を入れ替える
        /// </summary>
        private void UpdateItems(bool force)
        {
            if (m_items.Count == 0 || m_itemSize <= 0f)
            {
                return;
            }
            // Example: with 100-unit rows and Content at y 250, top is 2, so the cells show data 2
            // to 11. A negative y while overscrolling at the top clamps to 0.
            int top = Mathf.Max(0, Mathf.FloorToInt(isScrollRectEx.content.anchoredPosition.y / m_itemSize));
            // Without force, scrolling within the same row skips the relayout.
            if (!force && top == m_topIndex)
            {
                return;
            }
            m_topIndex = top;

            for (int i = 0; i < m_items.Count; i++)
            {
                int dataIndex = top + i;
                RectTransform item = m_items[i];
                // Cells are placed by data index rather than pool slot, so the whole pool moves
                // down as a block instead of wrapping single cells.
                item.anchoredPosition = new Vector2(item.anchoredPosition.x, -dataIndex * m_itemSize);

                IScrollItem scrollItem = item.GetComponent<IScrollItem>();
                if (dataIndex < m_itemDatas.Count)
                {
                    item.gameObject.SetActive(true);
                    scrollItem.UpdateItemData(m_itemDatas[dataIndex]);
                }
                else
                {
                    // Hiding is left to the cell itself; the scroll view reactivates the cell when
                    // it next has data.
                    scrollItem.Hide();
                }
            }
        }
    }
}
