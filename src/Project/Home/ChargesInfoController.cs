/*
 * Opens the legal information popup from the detail button on the charge screen, unless another
 * popup is already showing.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
	/// <summary>
	/// 課金インフォメーションのコントローラ
	/// </summary>
	public class ChargesInfoController : PrefabObjectBase
	{
		/// <summary>プラス説明ボタン</summary>
		[SerializeField]
		private LayoutUGUIButton m_detailButton = null;

		/// <summary>
		/// 開始処理
		/// </summary>
		private void Start()
		{
			m_detailButton.onClick.AddListener(DetailButton_OnClick);
		}

		/// <summary>
		/// プラス表面が押された場合の処理
		/// </summary>
		private void DetailButton_OnClick()
		{
			// The sound plays on every press, even when an open popup blocks the action below.
			SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);

			//ポップアップ表示中はボタン制御を行わない
			if (!HomeManager.Instance().IsExistPopUp())
			{
				//ポップアップ表示
				HomeManager.Instance().GetPopupLarge().GetComponent<PopupL_Controller>().SetLawPopup(()=> 
				{
					// Closing the popup releases it through PopupManager.
					PopupManager.ReleasePopup();
				});
			}
		}
	}
}
