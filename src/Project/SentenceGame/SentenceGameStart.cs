/*
 * Chooses and spawns the sentence mini-game at scene start. When PlayData has both isOrganization
 * and IsSolvitraFlag set, it instantiates grammarPrefab; otherwise it instantiates miniGamePrefab.
 * Either instance is then placed under the canvas object at uGuiCanvas/Main.
 */
using System.Collections;
using UnityEngine;


namespace Project.SentenceGame
{
	public class SentenceGameStart : MonoBehaviour
	{
		// 生成するミニゲームのPrefab
		[SerializeField] private GameObject miniGamePrefab;
		[SerializeField] private GameObject grammarPrefab;

		// 自身のゲームオブジェクト
		private GameObject miniGameObject;

		// スタート処理
		private void Start()
		{
			// 生成と親を設定
			if (Common.PlayData.Instance.isOrganization && Common.PlayData.Instance.IsSolvitraFlag) {
				miniGameObject = Instantiate(grammarPrefab);
			}
			else {
				miniGameObject = Instantiate(miniGamePrefab);
			}
			// Passing false to SetParent keeps the prefab's own local layout instead of its world
			// position; the path must resolve when Start runs.
			miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
		}


		//テストプレイ用クイックスタート
		private IEnumerator QuickStart() {
			Application.targetFrameRate = 30;

			Common.AssetBundleManager.Instance.Initialize();
			Common.PlayData.Instance.isOrganization = true;
			Common.PlayData.Instance.isTeachingMaterialsID = 90010036;
			Common.PlayData.Instance.PlayGameInfo.smallItem.id = 71410073;
			Common.PlayData.Instance.PlayGameInfo.miniGameType = Common.PlayData.MiniGameType.Sentence;
			Common.PlayData.Instance.PlayGameInfo.isOrgCase = Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE;
			// Every PlayData value above is in place before the one-second wait and before the
			// prefab is created.
			yield return new WaitForSeconds(1f);

			// 生成と親を設定
			miniGameObject = Instantiate(miniGamePrefab);
			miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
		}
	}
}
