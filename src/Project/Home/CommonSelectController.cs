/*
 * Builds the genre selection list inside a scroll view and wires each entry to open quest
 * selection. On Start it clears the selected genre and plays the intro animation on the top-level
 * layout views. It then registers fade callbacks with the home manager, adds a vertical layout and
 * size fitter to the scroll content, and loads one prefab per genre. The fade callbacks replay
 * entry or exit animations on the same views. Clicking an entry plays a sound, stores its genre in
 * the shared play data and jumps to the quest select page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ToolSystem.Gfx;

namespace Project.Home
{
	public class CommonSelectController : Common.PrefabObjectBase
	{
		//--- PUBLIC ---
		[SerializeField] public ScrollRectEx m_scrollRect1;

		//-------------------------------------------------------
		//	初期化処理
		//-------------------------------------------------------
		private void Start()
		{
			//--- PlayDataを初期化しておく
			Common.PlayData.Instance.SelectedQuestGenre = Common.PlayData.QuestGenre.Non;

			//--- 初期６個のアニメーション
			AbsoluteLayout root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
			// Only direct children of the layout root are visited, and only those that are
			// AbsoluteLayout nodes get the animation; other view types are skipped.
			for (int node_idx = 0; node_idx < root.viewCount; node_idx++)
			{
				ViewBase viewbase = root[node_idx];
				if (viewbase is AbsoluteLayout)
				{
					viewbase.StartAnimGoStop("st_in_k03");
				}
			}

			//--- アニメーションのアクションをセット
			HomeManager.Instance().SetFadeInAction(FadeInAction);
			// HomeManager.Instance() is dereferenced without a null check, so this controller
			// needs a live home manager when it starts.
			HomeManager.Instance().SetFadeOutAction(FadeOutAction);

			//--- コンテンツを更新できるようにしておく
			VerticalLayoutGroup vlg = m_scrollRect1.content.gameObject.AddComponent<VerticalLayoutGroup>();
			vlg.padding = new RectOffset(0, 0, 0, 0);
			vlg.spacing = 0f;
			vlg.childAlignment = TextAnchor.UpperLeft;
			vlg.childControlWidth = false;
			vlg.childControlHeight = false;
			vlg.childForceExpandWidth = true;
			vlg.childForceExpandHeight = false;
			ContentSizeFitter csf = m_scrollRect1.content.gameObject.AddComponent<ContentSizeFitter>();
			csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			LoadCellList();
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
			AbsoluteLayout root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
			for (int node_idx = 0; node_idx < root.viewCount; node_idx++)
			{
				ViewBase viewbase = root[node_idx];
				if (viewbase is AbsoluteLayout)
				{
					// Entry plays the k04 animation pair and exit the k03 pair, on the same
					// AbsoluteLayout children that Start animated.
					if (isEntry)
					{
						viewbase.StartAnimGoStop("go_in_k04", "st_in_k04");
					}
					else
					{
						viewbase.StartAnimGoStop("go_in_k03", "st_in_k03");
					}
				}
			}
		}

		//--- シーンごとのアイテムを作成する
		private void LoadCellList()
		{
			// This list and the prefab names are paired by index: list00 goes with FoodDrinks and
			// list07 with Transportation, so both must keep the same length and order.
			List<Common.PlayData.QuestGenre> genreList = new List<Common.PlayData.QuestGenre>() { Common.PlayData.QuestGenre.FoodDrinks,
				Common.PlayData.QuestGenre.Traveling,
				Common.PlayData.QuestGenre.Emergency,
				Common.PlayData.QuestGenre.Shopping,
				Common.PlayData.QuestGenre.Fashion,
				Common.PlayData.QuestGenre.Hobby,
				Common.PlayData.QuestGenre.Communication,
				Common.PlayData.QuestGenre.Transportation};

			string[] prefabNameList = {"oth_study_select_list00_layout_root",
				"oth_study_select_list01_layout_root",
				"oth_study_select_list02_layout_root",
				"oth_study_select_list03_layout_root",
				"oth_study_select_list04_layout_root",
				"oth_study_select_list05_layout_root",
				"oth_study_select_list06_layout_root",
				"oth_study_select_list07_layout_root"};

			// The loop is bounded by the prefab name count, so a name added without a matching
			// genre makes the genreList lookup throw.
			for (int cnt = 0; cnt < prefabNameList.Length; ++cnt)
			{
				GameObject go = Common.ResourceAccessor.GetPrefab(prefabNameList[cnt], m_scrollRect1.content);

				//--- ボタンにアクションを追加する
				Common.PlayData.QuestGenre genre = genreList[cnt];
				// The genre is copied into a per-iteration local, so each listener keeps its own
				// value; capturing cnt instead would read 8 at click time, past the end of the
				// list.
				go.GetComponentInChildren<LayoutUGUIButton>().onClick.AddListener(
					delegate
					{
						Common.SoundManager.Instance.PlaySE(Common.SoundManager.AudioData.ButtonSelect);
						Common.PlayData.Instance.SelectedQuestGenre = genre;
						HomeManager.Instance().PageJump(HomeManager.PageType.QuestSelect);
					});
			}
		}
	}
}
