/*
 * Restore-purchases button that deactivates itself as soon as it starts; its handler plays a sound
 * and calls IAPManager.RestorePurchases.
 */
using ToolSystem.Gfx;
using UnityEngine;
using Project.Common;

namespace Project.Home
{
	/// <summary>
	/// 課金購入履歴リストアボタンの制御クラス
	/// </summary>
	public class ChargesRestoreButton : PrefabObjectBase
	{
		/// <summary>リストアボタン</summary>
		[SerializeField]
		private LayoutUGUIButton m_btnRestore = null;

		private void Start()
		{
			// The whole GameObject is deactivated, so the button is not displayed.
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// リストアボタン押下
		/// </summary>
		private void RestoreButton_OnClick()
		{
			SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);

			Debug.Log("リストアボタン押下");

			IAPManager.Instance.RestorePurchases();
			return;
		}
	}
}
