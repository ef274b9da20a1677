/*
 * Fills one row of the lineup scroll view with up to three item cells from a
 * GachaLineupColumnData. An id of zero or less hides its cell, and the whole row hides when no id
 * is positive. Data of any other type is ignored.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
	public class GachaLineupColumnData
	{
		/// <summary>
		/// Three slots match the loop below; unused slots stay 0 and so are hidden.
		/// </summary>
		public int[] itemId = new int[3];
	}

	public class GachaLineupColumnController : MonoBehaviour, IScrollItem
	{
		[SerializeField]
		private GameObject[] m_cellObjects = null;

		public void UpdateItemData(object data)
		{
			if (data is GachaLineupColumnData)
			{
				GachaLineupColumnData gachaLineupColumnData = (GachaLineupColumnData)data;
				bool anyItem = false;
				for (int i = 0; i < 3; i++)
				{
					int itemId = gachaLineupColumnData.itemId[i];
					if (itemId > 0)
					{
						anyItem = true;
						m_cellObjects[i].SetActive(true);
						m_cellObjects[i].GetComponent<GachaResultData>().LineupSetup(itemId);
					}
					else
					{
						m_cellObjects[i].SetActive(false);
					}
				}
				base.gameObject.SetActive(anyItem);
			}
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}
	}
}
