/*
 * Fetches the billing plan list from the web API and keeps the result in public fields that other
 * home-screen controllers read: the item list, whether a plan is active, and whether the last call
 * succeeded. GetList is a coroutine, and those fields only mean something once it has finished. On
 * any failure it shows an error popup that sends the user back to the menu.
 */
namespace Project.Home
{
	using UnityEngine;
	using System.Collections;
	using Project.Common;
	using System.Collections.Generic;
	using static Project.Common.WebApiManager;

	/// <summary>
	/// 課金APIデータ用
	/// </summary>
	public class ChargesApiData : MonoBehaviour
	{
		private enum IPAStatus
		{
			non,
			Initialize,
			InitializeError,
			BuyStart,
			BuyPending,
			BuyPendingError,
			Buy
		}

		public bool isIAP = false;    // 課金プラン有効フラグ

		/// <summary>
		/// Reset to false when GetList starts and set true only when the list response has
		/// responseCode 0; Purchase also sets it true after one frame.
		/// </summary>
		public bool isSuccess = false;

		/// <summary>
		/// On success this is replaced by the response's own list reference; the items are not
		/// copied into this initial empty list.
		/// </summary>
		public List<BillingListResponse.BillingItem> isBillingImtes = new List<BillingListResponse.BillingItem>();


		/// <summary>
		/// 初期化コルーチン
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetList()
		{
			BillingListResponse webApiManagerRespons = null;
			ApiConnection apiConnection = null;
			Error webApiManagerError = null;
			isSuccess = false;

			

			yield return Project.Common.WebApiManager.Instance.BillingList(
				(BillingListResponse res, ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(Error error) =>
				{
					webApiManagerError = error;
				}
			);

			
			//エラー
			if (webApiManagerRespons != null)
			{
				// Response code 0 means success. A null response, which happens when only the
				// error callback fired, skips this block and leaves isSuccess false, so the popup
				// below is shown.
				if (webApiManagerRespons.responseCode == 0)
				{
					//一覧
					isBillingImtes = webApiManagerRespons.isItems;

					//課金状況
					isIAP = webApiManagerRespons.GetIAP();
					isSuccess = true;
				}
				else
				{
					isSuccess = false;
				}

				yield return null;
			}

			if (!isSuccess)
			{

				PopupManager.ShowErrorPopup("課金状態の初期化に失敗しました。", () =>
				{
					SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);
					HomeManager.Instance().PageJump(HomeManager.PageType.Menu);
					PopupManager.ReleaseErrorPopup();
				});
			}
		}

		/// <summary>
		/// Android/iPad共通
		/// </summary>
		/// <param name="inReceipt"></param>
		/// <param name="inSignature"></param>
		/// <returns></returns>
		public IEnumerator Purchase(string inReceipt, string inSignature)
		{

			isSuccess = true;
			yield return null;
		}
	}
}
