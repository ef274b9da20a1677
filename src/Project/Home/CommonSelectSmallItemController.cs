/*
 * Drives a scrolling list of small items for the selected category, with a middle item placed over
 * a marker and a go-to-top control. Start registers fade callbacks, sets up the scroll content's
 * vertical layout, and records the scroll view's world rect. It then creates the go-to-top object
 * and the middle item, and starts a coroutine that builds the list over several frames. Scrolling
 * calls each cell's VisibleCheck against the stored rect. When the coroutine ends it may add a
 * spacer cell, gives the go-to-top control the child count, scrolls to the top and sets isReady.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
	public class CommonSelectSmallItemController : Common.PrefabObjectBase
    {
		[SerializeField] public UguiInfoComponent m_main;
		[SerializeField] public ScrollRectEx m_scrollArea;
		[SerializeField] public GameObject m_middleItemPrefab;
		[SerializeField] public GameObject m_middleItemPos;
		[SerializeField] public GameObject m_gotoTopPrefab;
		[SerializeField] public GameObject m_gotoTopPos;
		[SerializeField] public GameObject m_smallItemPrefab;
		/// <summary>
		/// World-space rect of the scroll view, assigned once in Start and not updated afterwards.
		/// </summary>
		private Rect m_viewAreaRect;

		private GameObject gotoTopObject;

		public void ScrollArea_OnValueChanged(Vector2 value)
		{
			// Stopping one short of childCount leaves out the trailing spacer, which has no
			// SmallSelectController. When there is no spacer, the last item cell is left out
			// instead.
			for (int i = 0; i < m_scrollArea.content.childCount - 1; i++)
			{
				m_scrollArea.content.GetChild(i).GetComponent<SmallSelectController>().VisibleCheck(m_viewAreaRect);
			}
		}

		private void Start()
        {
			HomeManager.Instance().SetFadeInAction(FadeInAction);
			HomeManager.Instance().SetFadeOutAction(FadeOutAction);

			m_scrollArea.horizontal = false;
			m_scrollArea.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
			m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);

			//--- コンテンツを更新できるようにしておく
			VerticalLayoutGroup vlg = m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
			vlg.padding = new RectOffset(15, 0, 0, 0);
			vlg.spacing = 10f;
			vlg.childControlWidth = false;
			vlg.childControlHeight = false;
			vlg.childForceExpandWidth = true;
			vlg.childForceExpandHeight = false;
			ContentSizeFitter csf = m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>();
			csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			//--- ビューエリア取得
			m_viewAreaRect = RectTransformExtension.GetWorldRect(m_scrollArea.GetComponent<RectTransform>(), Vector2.one);

			//--- ページトップへ戻る作成
			gotoTopObject = Instantiate(m_gotoTopPrefab);
			gotoTopObject.transform.SetParent(this.transform, false);
			// The go-to-top control gets its anchor object and this scroll rect now. Its item
			// count is supplied only when the coroutine has finished building cells.
			gotoTopObject.GetComponent<CommonPartsController>().SetScrollRect(m_gotoTopPos, m_scrollArea);

			m_main.View.StartAnimGoStop("st_wait_k01");

			//--- 選択済みアイテムを作成
			CreateMiddleItem();

			//--- 残り分の作成は処理負荷が掛かるため、ロードしながら作成する
			StartCoroutine(CreateSmallItem());
		}

		//-------------------------------------------------------
		//	アニメーションをシーケンスに登録するメソッド
		//-------------------------------------------------------
		//--- FadeInが終わったときのアクション
		public void FadeInAction()
		{
			ScrollAnimation(true);
		}

		//--- FadeOutが終わったときのアクション
		public void FadeOutAction()
		{
			ScrollAnimation(false);
		}

		//--- 共通アニメーション処理
		private void ScrollAnimation(bool isEntry)
		{
			//--- 上部のアニメーション
			if (isEntry)
			{
				// Entry and exit only animate the header view; the list cells are not animated
				// here.
				m_main.View.StartAnimGoStop("st_wait_k01", "st_stop");
				return;
			}
			m_main.View.StartAnimGoStop("go_out", "st_out");
		}

		//--- 中央に飾り用アイテムを挿入する
		private void CreateMiddleItem()
		{
			GameObject MiddleItemObject = Instantiate(m_middleItemPrefab);
			MiddleItemObject.transform.SetParent(this.transform, false);
			SetPos(MiddleItemObject, m_middleItemPos);

			//--- 選択済みアイテムに情報をセット
			MiddleItemObject.GetComponent<MiddleSelectController>().SetSelectedMiddleItem(Common.PlayData.Instance.PlayGameInfo.middleItem);
		}

		/// <summary>
		/// A MiniLesson training type, or any category not handled by the switch, leaves the list
		/// empty, so no cells and no spacer are made.
		/// </summary>
		private IEnumerator CreateSmallItem()
		{
			//--- リストの作成
			List<SmallItem> smallItemList = new List<SmallItem>();
			PlayData.Category playDataCategory = PlayData.Instance.SelectedCategory;
			// Quest topics, scenes, packs and role-play topics are all added as SmallItem, so one
			// cell prefab serves every category.
			switch (playDataCategory)
			{
				case PlayData.Category.Quest:
					var questTopicList = HomeManager.Instance().isQuestApiData.questTopicList;
					foreach (var topicInfo in questTopicList)
					{
						smallItemList.Add(topicInfo);
					}
					break;
				case PlayData.Category.Story:
					var stotyList = HomeManager.Instance().isStoryApiData.sceneList;
					foreach (var sceneInfo in stotyList)
					{
						smallItemList.Add(sceneInfo);
					}
					break;
				case PlayData.Category.Training:
					if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
					{
						var packList = HomeManager.Instance().isSayItApiData.packList;
						foreach (var packInfo in packList)
						{
							smallItemList.Add(packInfo);
						}
					}
					else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
					{
						var SpeachTrainingList = HomeManager.Instance().isSpkngTrApiData.spkngTrTopicList;
						foreach (var topicInfo in SpeachTrainingList)
						{
							smallItemList.Add(topicInfo);
						}
					}
					else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.MiniLesson)
					{
					}
					else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
					{
						var roleplayTopicList = HomeManager.Instance().isRolePlayApiData.roleplayTopicList;
						Debug.Log(roleplayTopicList.Count);
						foreach (var roleplayTopic in roleplayTopicList)
						{
							smallItemList.Add(roleplayTopic);
						}
					}
					break;
				case PlayData.Category.Special:
					var collaboTopicList = HomeManager.Instance().isCollaborationApiData.collaboTopicList;
					foreach (var topicInfo in collaboTopicList)
					{
						smallItemList.Add(topicInfo);
					}
					break;
			}

			//--- ボタンを作成
			int CntMax = 0;
			RectTransform cellRect = null;
			foreach (var smallItem in smallItemList)
			{
				GameObject button = Instantiate(m_smallItemPrefab);
				cellRect = button.GetComponent<RectTransform>();
				button.transform.SetParent(m_scrollArea.content.transform, false);
				button.GetComponent<SmallSelectController>().SetSmallItem(smallItem);

				//--- 10個ごとに処理画面へ一旦戻す
				CntMax++;
				// After every 10 cells the coroutine waits one frame. For example, 23 items are
				// built as 10, 10 and 3 over three frames, and the finishing steps run in the same
				// frame as the last 3.
				if (CntMax == 10)
				{
					CntMax = 0;
					yield return null;
				}
			}

			//--- 末尾に空のセルを追加する
			if (cellRect != null)
            {
				// With more than five items, a blank object the size of the last cell is appended,
				// adding one cell's height of space after the final item.
				if (smallItemList.Count > 5)
                {
					GameObject empty = new GameObject("empty");
					empty.transform.SetParent(m_scrollArea.content.transform, false);
					RectTransform rect = empty.AddComponent<RectTransform>();
					rect.sizeDelta = cellRect.sizeDelta;
				}
			}

			//--- トップへ戻るボタンにアイテム数を教える
			gotoTopObject.GetComponent<CommonPartsController>().SetContentCount(m_scrollArea.content.childCount);

			//--- 最初は一番上にしておく
			m_scrollArea.verticalNormalizedPosition = 1f;

			//--- 作成終わり
			isReady = true;
		}

		//--- タイトルバーを参考に作成
		//--- ScreenPointToWorldPointInRectangle
		public void SetPos(GameObject baseObj,GameObject rectObj)
        {
			// Copies anchors, pivot and size from the reference rect. It then turns the
			// reference's world position into a screen point and back into a world point on that
			// rect's plane.
			RectTransform BaseRect = rectObj.GetComponent<RectTransform>();
			baseObj.GetComponent<RectTransform>().anchorMin = BaseRect.anchorMin;
			baseObj.GetComponent<RectTransform>().anchorMax = BaseRect.anchorMax;
			baseObj.GetComponent<RectTransform>().pivot = BaseRect.pivot;
			baseObj.GetComponent<RectTransform>().sizeDelta = BaseRect.sizeDelta;

			// This needs an active object named "Main Camera" that has a Camera component.
			Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
			Vector2 screenSpacePos = RectTransformUtility.WorldToScreenPoint(camera, BaseRect.position);
			Vector3 worldSpacePos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(BaseRect, screenSpacePos, camera, out worldSpacePos);
			baseObj.GetComponent<RectTransform>().position = worldSpacePos;
		}
    }
}
