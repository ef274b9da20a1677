using UnityEngine;
using Project.Common;
using static Project.Common.SceneChanger;

namespace Project.OrganizationRegist
{
	/// <summary>
	/// 組織登録一覧用JSスタ – ト
	/// </summary>
	public class OrganizationRegistListStart : MonoBehaviour
	{
		/// <summary>
		/// Chooses the list screen from PlayData.Instance.IsSolvitraFlag, which CheckQR in
		/// QRReaderController sets from the server's isSchoolFlag.
		/// </summary>
		private void Start()
		{
			//リストに表示
			if (!PlayData.Instance.IsSolvitraFlag) {
				GameObject prefabParent = GameObject.Find ("uGuiCanvas/Main");
				GameObject resourceObj = ResourceAccessor.GetPrefab ("root_group_login_class_layout_root", prefabParent.transform);

				// The controller is optional on the prefab; without it the layout still shows but
				// no affiliation data is set.
				OrganizationRegistController orgCon = resourceObj.GetComponent<OrganizationRegistController> ();
				if (orgCon != null) {
					orgCon.SetAffiliation ();
				}
			}
			//教材一覧
			else {
				GameObject prefabParent = GameObject.Find ("uGuiCanvas/Main");
				// The material list prefab is only instantiated; it gets no setup call here.
				GameObject resourceObj = ResourceAccessor.GetPrefab ("solvitra_teachingmaterial_list", prefabParent.transform);
			}
		}
	}
}
