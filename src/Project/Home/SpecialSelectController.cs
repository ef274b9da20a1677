/*
 * Drives the special-mode selection page. Start wires the buttons, plays the idle animation and
 * registers Entry and Exit with HomeManager as the fade-in and fade-out actions. A button press
 * plays the select sound, stores the chosen SpecialType in PlayData and calls HomeManager's
 * PageJump.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
	public class SpecialSelectController : PrefabObjectBase
	{
		#region field
		/// <summary>ベースView</summary>
		[SerializeField] public UguiInfoComponent m_mainView;

		/// <summary>旅行案内係Button</summary>
		[SerializeField] public LayoutUGUIButton m_touristButton;

		/// <summary>コラボ会社役Button</summary>
		[SerializeField] public LayoutUGUIButton m_collaboButton;
		#endregion

		private void Start()
		{
			// ボタントリガー
			m_touristButton.onClick.AddListener(() =>
			{
				SpecialButton_OnClick(PlayData.SpecialType.TouristInformation);
			});

			// コラボは存在無し
			m_collaboButton.onClick.AddListener(() =>
			{
				SpecialButton_OnClick(PlayData.SpecialType.Collaboration);
			});
			// The collaboration button is destroyed right after its listener is added, so only the
			// tourist button stays on screen to call SpecialButton_OnClick.
			Destroy(m_collaboButton.gameObject);

			// ぱかどりさん
			m_mainView.View.StartAnimGoStop("st_wait_k01");

			// フェードストート
			HomeManager.Instance().SetFadeInAction(Entry);
			HomeManager.Instance().SetFadeOutAction(Exit);
		}

		private void Entry()
		{
			// UI
			m_mainView.View.StartAnimGoStop("st_wait_k01",  "st_stop");
		}

		private void Exit()
		{
			// UI
			m_mainView.View.StartAnimGoStop("go_out",  "st_out");
		}

		/// <summary>
		/// ボタン押下
		/// </summary>
		private void SpecialButton_OnClick(PlayData.SpecialType type)
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

			// The choice goes into the PlayData singleton before PageJump runs, so it is already
			// set when the jump happens.
			PlayData.Instance.SelectedSpecialType = type;
			Debug.Log("スペシャル: " + type.ToString() + " を選択");
			HomeManager.Instance().PageJump(HomeManager.PageType.SpecialSelect);
		}
	}
}
