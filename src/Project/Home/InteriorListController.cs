/*
 * Lists owned furniture from the inventory data in rows of cells. The tab methods set the filter
 * state, SetupTableData rebuilds the data list, Sort orders it and Show recreates the rows. On the
 * new-items tab every owned item is included and sorted by uniqueId descending, ignoring the
 * dropdown. On a classification tab, items are matched through InteriorManager and ordered by the
 * dropdown. ChangeSortKey re-sorts the current data without filtering it again.
 */
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// インテリア一覧: 所持している家具をタブ（新着・分類）で絞り、ソートの選択順に並べて行ごとに表示する。
    /// 行のプレハブは子にセル（ReuseInteriorCellController）を横に並べたもの
    /// </summary>
    public class InteriorListController : MonoBehaviour
    {
        [SerializeField]
        ScrollRectEx m_scrollRect = null;
        [SerializeField]
        GameObject m_rowPrefab = null;
        [SerializeField]
        Dropdown m_sortDropdown = null;
        /// <summary>インベントリ用か編集画面用か</summary>
        [SerializeField]
        InteriorData.IconType m_iconType = InteriorData.IconType.Edit;

        /// <summary>ソートの選択肢の並び</summary>
        private enum SortKey
        {
            DisplayOrder,   // 標準
            Rarity,         // レア度
            Num,            // 所持数
        }

        private List<ReuseInteriorCellData> m_datas = new List<ReuseInteriorCellData>();
        private List<GameObject> m_rows = new List<GameObject>();
        /// <summary>
        /// True selects the new-items tab; m_classification is kept but not used while this is
        /// true.
        /// </summary>
        private bool m_isNewItem = true;
        private InteriorData.Classification m_classification = InteriorData.Classification.Non;

        /// <summary>
        /// 新着タブ: 所持している全部を新しく手に入れた順に出す
        /// </summary>
        public void SetupTableData_Category()
        {
            m_isNewItem = true;
            SetupTableData();
        }

        /// <summary>
        /// サブタブ: 指定の分類だけ出す
        /// </summary>
        public void SetupTableData_Classification(InteriorData.Classification key)
        {
            m_isNewItem = false;
            m_classification = key;
            SetupTableData();
        }

        /// <summary>
        /// ソートの選択が変わった
        /// </summary>
        public void ChangeSortKey()
        {
            Sort();
            Show();
        }

        private void SetupTableData()
        {
            m_datas.Clear();
            foreach (Item item in HomeManager.Instance().isInventoryApiData.isHaveFurnitures)
            {
                if (!m_isNewItem)
                {
                    // Items with no matching format are skipped on classification tabs but still
                    // listed on the new-items tab.
                    InteriorData.InteriorFormat format = InteriorManager.Instance.FindForItemID(item.itemId.ToString());
                    if (format == null || format.classification != m_classification)
                    {
                        continue;
                    }
                }
                // Each cell's data keeps a reference back to this controller.
                m_datas.Add(new ReuseInteriorCellData { m_item = item, m_type = m_iconType, isInteriorListController = this });
            }
            Sort();
            Show();
        }

        private void Sort()
        {
            // The dropdown value is cast straight to SortKey, so the options must follow the
            // enum's order. Without a dropdown, the standard order is used.
            SortKey key = m_sortDropdown != null ? (SortKey)m_sortDropdown.value : SortKey.DisplayOrder;
            m_datas.Sort((a, b) =>
            {
                int result = 0;
                if (m_isNewItem)
                {
                    // Comparing b to a sorts in descending order; for example, uniqueIds 5, 9 and
                    // 7 end up as 9, 7, 5.
                    result = b.m_item.uniqueId.CompareTo(a.m_item.uniqueId);
                }
                else if (key == SortKey.Rarity)
                {
                    result = b.m_item.rarity.CompareTo(a.m_item.rarity);
                }
                else if (key == SortKey.Num)
                {
                    result = b.m_item.num.CompareTo(a.m_item.num);
                }
                // Ties, and the standard key, fall back to ascending displayOrder. For example,
                // two rarity-3 items with orders 20 and 10 list the 10 first.
                return result != 0 ? result : a.m_item.displayOrder.CompareTo(b.m_item.displayOrder);
            });
        }

        /// <summary>
        /// 行を作り直してデータを詰める（最後の行の余りのセルは隠す）
        /// </summary>
        private void Show()
        {
            foreach (GameObject row in m_rows)
            {
                // Destroy takes effect at the end of the frame, so the old rows stay under Content
                // until then.
                Destroy(row);
            }
            m_rows.Clear();

            int index = 0;
            // Each row takes as many items as it has cells. For example, 7 items in 3-cell rows
            // make 3 rows, and the last row shows one item and hides two cells.
            while (index < m_datas.Count)
            {
                GameObject row = Instantiate(m_rowPrefab, m_scrollRect.content, false);
                m_rows.Add(row);
                // Passing true includes inactive cells, so a cell left hidden in the prefab is
                // still filled.
                foreach (ReuseInteriorCellController cell in row.GetComponentsInChildren<ReuseInteriorCellController>(true))
                {
                    if (index < m_datas.Count)
                    {
                        cell.SetData(m_datas[index++]);
                    }
                    else
                    {
                        cell.Hide();
                    }
                }
            }
            // Scrolls back to the top after every rebuild or re-sort.
            m_scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
