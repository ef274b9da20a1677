/*
 * Fills one row of six collection cells from a CollectionColumnData. A cell is shown only when its
 * entry exists and has an id above zero, and the whole row is hidden when no cell qualifies.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace  Project.Home
{

	public class CollectionColumnController : MonoBehaviour ,IScrollItem
	{
		[SerializeField]
		private GameObject[] m_cellObjects;
		
		/// <summary>
		/// Data of any other type is ignored, and the row is left as it was.
		/// </summary>
		public void UpdateItemData(object data)
		{
			if(data is CollectionColumnData) {
				CollectionColumnData columnData = (CollectionColumnData)data;

				// Stays false when all six slots are null or have an id of 0 or less, which hides
				// the row below.
				bool columnFlag = false;

				// カラムの個々のセル含めて
            	for(int i = 0; i < 6; i++) {
					if(columnData.m_columnDataList[i] != null) {

						if(columnData.m_columnDataList[i].m_id > 0) {
							columnFlag = true;
							m_cellObjects[i].SetActive(true);
							m_cellObjects[i].GetComponent<CollectionCellController>().ViewUpdate(columnData.m_columnDataList[i]);
						} else {
							m_cellObjects[i].SetActive(false);
						}
					}else{
						m_cellObjects[i].SetActive(false);
					}
				}
				gameObject.SetActive(columnFlag);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
