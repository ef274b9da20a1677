/*
 * Adds the contact box prefab as a child of this object when the screen opens, at a fixed anchored
 * offset of (-20, -210). In organization mode it is added only when the study home's next status
 * is Contact. Otherwise it is added when the home manager's current page is Contact, or always
 * when no home manager instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
	public class CommonInputController : Common.PrefabObjectBase
	{
		[SerializeField] private GameObject m_contactNewPrefab;

		private void Start()
		{
			//--- 連絡ボックス表示
			if (Common.PlayData.Instance.isOrganization)
			{
				if (StudyHome.StudyHomeController.Instance().isNextStatus == StudyHome.StudyHomeController.Status.Contact)
				{
					GameObject go = Instantiate(m_contactNewPrefab);
					// Passing false keeps the prefab's local layout values, so the anchored offset
					// set next is measured relative to this object.
					go.transform.SetParent(this.gameObject.transform, false);
					go.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, -210f);
				}
			}
			else
			{
				if (HomeManager.Instance() != null)
				{
					if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Contact)
					{
						GameObject go = Instantiate(m_contactNewPrefab);
						go.transform.SetParent(this.gameObject.transform, false);
						go.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, -210f);
					}
				}
				else
				{
					GameObject go = Instantiate(m_contactNewPrefab);
					go.transform.SetParent(this.gameObject.transform, false);
					go.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, -210f);
				}
			}
		}
	}
}
