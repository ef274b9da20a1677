/*
 * Shows a gacha's item lineup in a reusable vertical scroll list with three items per row. Setup
 * must be called before Start, because Start builds the rows only once, from the sorted list. Ids
 * are ordered by their ten-thousands digit from high to low, then by id from low to high. They are
 * packed three to a GachaLineupColumnData row and handed to a ReuseScrollRect that keeps eight row
 * objects alive.
 */
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
	public class GachaLineupController : MonoBehaviour
	{
		private ReuseScrollRect isReuseScrollRect;

		private List<int> m_sortItemIdList = new List<int>();

		private List<GachaLineupColumnData> m_gachaLineupColumnLists = new List<GachaLineupColumnData>();

		private void Start()
		{
			LoadData();
			GameObject gachaLineupColumn = DataManager.Instance.GetGachaLineupColumn();
			isReuseScrollRect = base.gameObject.AddComponent<ReuseScrollRect>();
			isReuseScrollRect.SetScrollRect(base.gameObject.GetComponent<ToolSystem.Gfx.ScrollRectEx>(), gachaLineupColumn, ReuseScrollRect.Direction.Vertical);
			isReuseScrollRect.SetInstantiatedItemCount(8);
			for (int i = 0; i < m_gachaLineupColumnLists.Count; i++)
			{
				isReuseScrollRect.AddItemDataOnly(m_gachaLineupColumnLists[i]);
			}
			isReuseScrollRect.AddItemUpData();
		}

		public void Setup(List<int> itemIdList)
		{
			m_sortItemIdList = (from a in itemIdList.OrderByDescending(delegate(int a)
				{
					// Integer division gives the ten-thousands digit: 31005 yields 3 and 12000
					// yields 1, so 31005 sorts first.
					return Mathf.FloorToInt(a / 10000 % 10);
				})
				.ThenBy((int a) => a)
				select a).ToList();
		}

		private void LoadData()
		{
			int slot = 0;
			GachaLineupColumnData gachaLineupColumnData = new GachaLineupColumnData();
			for (int i = 0; i < m_sortItemIdList.Count; i++)
			{
				gachaLineupColumnData.itemId[slot] = m_sortItemIdList[i];
				slot++;
				if (slot >= 3)
				{
					m_gachaLineupColumnLists.Add(gachaLineupColumnData);
					slot = 0;
					gachaLineupColumnData = new GachaLineupColumnData();
				}
				// Seven ids give rows of 3, 3 and 1, and this adds the final partial row. When the
				// count is a multiple of three, slot is 0 here, so no empty row is added; an empty
				// list adds no rows.
				if (i + 1 >= m_sortItemIdList.Count && slot != 0)
				{
					m_gachaLineupColumnLists.Add(gachaLineupColumnData);
				}
			}
		}
	}
}
