/*
 * Shows one collection cell. Once the attached layout runtime reports ready, ViewUpdate sets the
 * rarity animation and the thumbnail for an opened item. For an unopened item it plays a fixed
 * "05" state and hides the thumbnail.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem.Gfx;

namespace Project.Home
{

public class CollectionCellController : PrefabObjectBase
{
	[SerializeField]
	public ImageEx	m_thumbnail;

	[SerializeField]
	public UguiInfoComponent	m_rareTable;

	bool isRunTimeReady = false;

	/// <summary>
	/// Id of the item currently shown. A value of 0 means none, so the next opened item always
	/// reloads.
	/// </summary>
	private int isId = 0;

	IEnumerator Start()
	{
		LayoutUGUIRuntime isRunTime = this.GetComponent<LayoutUGUIRuntime>();
        while(isRunTime.IsReady == false) {
            yield return null;
        }
        isRunTimeReady = true;
	}

	public void ViewUpdate(CollectionCellData data)
	{
		// Calls that arrive before Start finishes waiting are dropped, not queued.
		if(isRunTimeReady == false) {
            return;
        }

		int tnId = data.m_id;
		if(data.isOpenFlg) {
			// If the id is already shown, the rarity animation and thumbnail are not reloaded.
			if(isId != tnId) {
				isId = tnId;
				// Integer division picks the fifth digit from the right: 31234 / 10000 = 3, then 3
				// % 10 = 3, so animation "02" plays.
				int rarity = Mathf.FloorToInt(tnId/10000%10);
				this.m_rareTable.View.StartAnimGoStop((rarity-1).ToString("00"));

				this.m_thumbnail.gameObject.GetComponent<UguiInfoImageComponent>().View.enabled = true;

				// The previous sprite and its texture are destroyed before the new sprite is
				// assigned.
				if(this.m_thumbnail.sprite != null) {
		            if(this.m_thumbnail.sprite.texture != null) {
		                GameObject.Destroy(this.m_thumbnail.sprite.texture);
		            }
		            GameObject.Destroy(this.m_thumbnail.sprite);
		            this.m_thumbnail.sprite = null;
		        }
				this.m_thumbnail.sprite = DataManager.Instance.GetInteriorTn(tnId.ToString(), true);
			}
		} else {
			isId = 0;
			this.m_rareTable.View.StartAnimGoStop("05");
			this.m_thumbnail.gameObject.GetComponent<UguiInfoImageComponent>().View.enabled = false;
		}		
	}
}

}
