/*
 * Prepares purchase buttons for the charge screen from the billing list that the home manager's
 * ChargesApiData has fetched; PlanInfo holds the display texts for one plan.
 */
namespace Project.Home
{
	using UnityEngine;
	using ToolSystem.Gfx;
	using System.Collections.Generic;
	using Project.Common;

    /// <summary>
    /// 課金ボタンコントローラー
    /// </summary>
    public class ChargesButtonGroupController : MonoBehaviour
	{
		/// <summary>プレファブ</summary>
		[SerializeField]
		private GameObject m_buttonObjectPrefab = null;

		/// <summary>
		/// 区切り線プレファブ
		/// </summary>
		[SerializeField]
		private GameObject m_linePrefab = null;

		private List<PlanInfo> m_chargesInfoList = new List<PlanInfo>();

		//HomeManagerから受け取る
		ChargesApiData isRecordApiData;

		/// <summary>
		/// 表示物設定
		/// </summary>
		public void SetStart()
		{
			// The data is read from HomeManager, so ChargesApiData.GetList must have completed
			// first, otherwise the item list is still the initial empty one.
			isRecordApiData = HomeManager.Instance().isChargesApiData;

			/*
			 * 課金ボタン設定用 以下
			 */
			m_chargesInfoList.Clear();

			for (int i = 0; i < isRecordApiData.isBillingImtes.Count; i++)
			{
				IAPManager.Instance.isIAPTextDatas.ContainsKey(isRecordApiData.isBillingImtes[i].productID);
			}
		}
	}

	/// <summary>
	/// 課金情報
	/// </summary>
	public class PlanInfo
	{
		//ボタン表示が閉じますよって時
		public bool isButtonClose;

		// インスペクター表示用
		public string planName = string.Empty;         // 表示プラン名(課金画面左側に現れる情報)
		public string feeValue = string.Empty;         // 金額
		public string explain = string.Empty;           // 説明
	}
}
