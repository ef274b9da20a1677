/*
 * Loads the root_group_login_layout_root prefab under uGuiCanvas/Main at scene start and, if an
 * OrganizationRegistController is attached, calls SetQRCode on it.
 */
using UnityEngine;
using Project.Common;

namespace Project.OrganizationRegist
{
	/// <summary>
	/// 組織登録TOP用JSスタ – ト
	/// </summary>
	public class OrganizationRegistStart : MonoBehaviour
	{
		void Start()
		{
			GameObject prefabParent = GameObject.Find ("uGuiCanvas/Main");
			GameObject resourceObj = ResourceAccessor.GetPrefab ("root_group_login_layout_root", prefabParent.transform);

			OrganizationRegistController orgCon = resourceObj.GetComponent<OrganizationRegistController> ();
			if (orgCon != null) {
				orgCon.SetQRCode ();
			}
		}

		void Update()
		{
		}
	}
}
