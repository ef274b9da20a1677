/*
 * Runs the story character selection page. Start binds one button per character, resets the
 * selected character and registers Entry and Exit as HomeManager's fade actions. It also places a
 * lock overlay on the buttons of characters marked locked in the charLockList held by
 * HomeManager's isStoryApiData. A press goes to CharacterButton_OnClick, which opens the episode
 * page only for a character listed as unlocked and otherwise shows a popup.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
	public class StorySelectController : PrefabObjectBase
	{
		#region field
		/// <summary>ベースView</summary>
		[SerializeField] public UguiInfoComponent m_base;

		[SerializeField] public LayoutUGUIButton m_aliciaButton;

		[SerializeField] public LayoutUGUIButton m_ralphButton;

		[SerializeField] public LayoutUGUIButton m_lindseyButton;

		[SerializeField] public LayoutUGUIButton m_danielButton;

		[SerializeField] public LayoutUGUIButton m_tedButton;
		#endregion



		private void Start()
		{
			m_aliciaButton.onClick.AddListener(() =>
			{
				CharacterButton_OnClick(PlayData.Character.Alicia);
			});
			m_ralphButton.onClick.AddListener(() =>
			{
				CharacterButton_OnClick(PlayData.Character.Ralph);
			});
			m_lindseyButton.onClick.AddListener(() =>
			{
				CharacterButton_OnClick(PlayData.Character.Lindsey);
			});
			m_danielButton.onClick.AddListener(() =>
			{
				CharacterButton_OnClick(PlayData.Character.Daniel);
			});
			m_tedButton.onClick.AddListener(() =>
			{
				CharacterButton_OnClick(PlayData.Character.Ted);
			});

			// フェードストート
			HomeManager.Instance().SetFadeInAction(Entry);
			HomeManager.Instance().SetFadeOutAction(Exit);
			// キャラクター初期化
			PlayData.Instance.SelectedStoryCharacter = PlayData.Character.Non;

			// ぱかどりさん
			m_base.View.StartAnimGoStop("st_wait_k01");

			// When the list is null no lock overlays are placed, yet CharacterButton_OnClick still
			// refuses every character.
			if (HomeManager.Instance().isStoryApiData.charLockList != null)
			{
				// Story未解禁のキャラクターにロックを付ける
				foreach(var lockInfo in HomeManager.Instance().isStoryApiData.charLockList)
				{
					if(lockInfo.isLock == true)
					{
						// 未解禁Init
						GameObject obj = ResourceAccessor.GetCommonPrefab("oth_tbl_lock_layout_root");

						// Only Ralph, Lindsey, Daniel and Ted get an overlay. Non, Alicia and any
						// other id go to continue, so Alicia's button never shows a lock here.
						switch (lockInfo.charId)
						{
							case (int)PlayData.Character.Non:
							{
								continue;
							}
							case (int)PlayData.Character.Ralph:
							{
								obj.GetComponent<CommonPartsController>().SetLockPos(m_ralphButton.gameObject);
								m_ralphButton.GetComponent<LayoutUGUIButton>().SetValid(true);
							}
								break;
							case (int)PlayData.Character.Lindsey:
							{
								obj.GetComponent<CommonPartsController>().SetLockPos(m_lindseyButton.gameObject);
								m_lindseyButton.GetComponent<LayoutUGUIButton>().SetValid(true);
							}
								break;
							case (int)PlayData.Character.Daniel:
							{
								obj.GetComponent<CommonPartsController>().SetLockPos(m_danielButton.gameObject);
								m_danielButton.GetComponent<LayoutUGUIButton>().SetValid(true);
							}
								break;
							case (int)PlayData.Character.Ted:
							{
								obj.GetComponent<CommonPartsController>().SetLockPos(m_tedButton.gameObject);
								m_tedButton.GetComponent<LayoutUGUIButton>().SetValid(true);
							}
								break;
							default:
							{
								continue;
							}
						}
					}
				}
			}
		}

		public void Entry()
		{
			// UI
			m_base.View.StartAnimGoStop("st_wait_k01",  "st_stop");
		}

		public void Exit()
		{
			// UI
			m_base.View.StartAnimGoStop("go_out",  "st_out");
		}

		/// <summary>
		/// キャラクターの選択
		/// </summary>
		public void CharacterButton_OnClick(PlayData.Character chara)
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

			// Starts true and is cleared only when an entry matches. Example: if charLockList
			// holds only a Ralph entry with isLock true, pressing Ralph finds no unlocked match
			// and the popup appears; pressing Daniel, who has no entry at all, does the same.
			var lockFlg = true;
			if (HomeManager.Instance().isStoryApiData.charLockList != null)
			{
				foreach(var lockInfo in HomeManager.Instance().isStoryApiData.charLockList)
				{
					if(lockInfo.charId == (int)chara && lockInfo.isLock == false)
					{
						// The character is stored before PageJump, so it is already set when the
						// jump to the episode page happens.
						PlayData.Instance.SelectedStoryCharacter = chara;
						HomeManager.Instance().PageJump(HomeManager.PageType.EpisodeSelect);
						lockFlg = false;
						// Any matching entry with isLock false is enough, even if another entry
						// for the same id is locked.
						break;
					}
				}
			}
			
			if (lockFlg)
			{
				// ポップアップ出す
				PopupManager.GetOkPopupSmall("まだプレイできません。");
			}
			
		}
	}
}
