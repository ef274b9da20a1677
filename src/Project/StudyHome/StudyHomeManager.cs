/*
 * Builds the homework home screen. On start it clears game results, frees unused assets, and then
 * loads the shared background and one of two home layouts under the main UI parent. The Solvitra
 * flag in PlayData decides which layout is used. Both layouts get the same StudyHomeApiController,
 * which is added to this GameObject.
 */
namespace Project.StudyHome
{
	using UnityEngine;
	using System.Collections;
	using Project.Common;
	using Project.Home;

	/// <summary>
	/// 宿題Home管理クラス
	/// </summary>
	public class StudyHomeManager : MonoBehaviour
	{
		#region Fields
		/// <summary>親オブジェクト</summary>
		Transform parentTransform;
		/// <summary>宿題Home共通背景コントローラー</summary>
		CommonBgControllerStudy commonBgControllerStudy;
		/// <summary>宿題Homeコントローラー</summary>
		StudyHomeController stydyHomeController;
		/// <summary>宿題Home管理クラス　API取得を行うクラス</summary>
		StudyHomeApiController isStudyHomeApiController;
		#endregion

		private void Start()
		{
			PlayData.Instance.GameResultClear();

			// Unused assets are unloaded and a garbage collection is forced before the new prefabs
			// load.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			//親取得
			parentTransform = this.GetComponent<InitializeUI>().GetMain();
			StartCoroutine(LoadBaseObject());
		}

		/// <summary>
		/// ロード共通オブジェクト
		/// </summary>
		/// <returns></returns>
		IEnumerator LoadBaseObject()
		{

			GameObject ret = ResourceAccessor.GetPrefab("root_common_bg_layout_root", parentTransform);
			// The general background controller is destroyed so that only the study background
			// controller on the same prefab stays in use, and that one is enabled.
			Destroy(ret.GetComponent<Project.Home.CommonBgController>());
			commonBgControllerStudy = ret.GetComponent<Project.Home.CommonBgControllerStudy>();
			commonBgControllerStudy.enabled = true;

			if (PlayData.Instance.IsSolvitraFlag)
			{
				// The API controller is added only if none exists yet, so repeat loads reuse it.
				if (null == isStudyHomeApiController)
				{
					isStudyHomeApiController = gameObject.AddComponent<StudyHomeApiController>();
				}

				StudyHomeEnvsionManager studyHomeEnvsionManager = ResourceAccessor.GetPrefab("root_solvitra_home_layout_root", parentTransform).GetComponent<StudyHomeEnvsionManager>();
				studyHomeEnvsionManager.SetStudyHomeApiController(isStudyHomeApiController);
			}
			else
			{
				stydyHomeController = ResourceAccessor.GetPrefab("root_home_2_layout_root", parentTransform).GetComponent<StudyHomeController>();

				if (null == isStudyHomeApiController)
				{
					isStudyHomeApiController = gameObject.AddComponent<StudyHomeApiController>();
				}
				stydyHomeController.isStudyHomeApiController = isStudyHomeApiController;
				stydyHomeController.commonBgControllerStudy = commonBgControllerStudy;
			}
			yield return null;
		}
	}
}
