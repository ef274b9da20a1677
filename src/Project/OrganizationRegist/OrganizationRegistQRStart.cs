/*
 * Loads the root_group_login_layout_root prefab under uGuiCanvas/Main at scene start and, if it
 * carries an OrganizationRegistController, calls SetQRCodeOrganization on it.
 */
using UnityEngine;
using Project.Common;

namespace Project.OrganizationRegist
{
	/// <summary>
	/// 組織登録TOP用JSスタ – ト
	/// </summary>
	public class OrganizationRegistQRStart : MonoBehaviour
	{
		void Start()
		{
			GameObject prefabParent = GameObject.Find ("uGuiCanvas/Main");
			GameObject resourceObj = ResourceAccessor.GetPrefab ("root_group_login_layout_root", prefabParent.transform);

			OrganizationRegistController orgCon = resourceObj.GetComponent<OrganizationRegistController> ();
			if (orgCon != null) {
				orgCon.SetQRCodeOrganization ();
			}
		}

		void Update()
		{
		}
	}
}
