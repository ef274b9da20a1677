/*
 * Calls the home-related web API endpoints and stores the results, partly in its own public fields
 * and partly in PlayData, ShopEditManager and the header. Each request coroutine clears isSuccess,
 * waits for the WebApiManager call, and sets isSuccess from responseCode 0 if a response arrived;
 * an error only leaves the response null. HomeShopStart runs HomeShop and remembers a callback.
 * HomeShopNon replays the response that HomeShop cached in PlayData without any network call, and
 * it fires that same callback.
 */
namespace Project.Home
{
	using UnityEngine;
	using System.Collections;
	using Project.Common;
	using System.Collections.Generic;
	using UnityEngine.Events;

	/// <summary>
	/// 利用者API通信コントローラー
	/// </summary>
	public class HomeApiController : MonoBehaviour
	{

		/// <summary>店番号</summary>
		public int shopNo = 0;

		/// <summary>増設店舗数</summary>
		public int shopExtentionCount = 0;

		/// <summary>店舗名</summary>
		public string shopName = string.Empty;

		/// <summary>インテリアデータ</summary>
		public string isInteriorData = string.Empty;

		/// <summary>店舗一覧(複数店舗用)</summary>
		public List<WebApiManager.HomeShopListResponse.ShopData> shopDataList = new List<WebApiManager.HomeShopListResponse.ShopData>();

		/// <summary>
		/// 新着お知らせフラグ
		/// </summary>
		public bool isNewNews = false;

		/// <summary>
		/// プレゼントボックスフラグ
		/// </summary>
		public bool isPresent = false;

		/// <summary>
		/// レスポンスフラグ
		/// </summary>
		public bool isSuccess = false;

		/// <summary>
		/// 通信終了後の呼び出しイベント
		/// </summary>
		UnityAction isResponsEvent;


		/// <summary>
		/// 外部接続用
		/// </summary>
		/// <param name="responsEvent"></param>
		public void HomeShopStart(UnityAction responsEvent)
		{
			// The stored callback stays set after this call and is also fired by HomeShopNon.
			isResponsEvent = responsEvent;
			StartCoroutine(HomeShop());
		}

		/// <summary>
		/// API
		/// </summary>
		/// <returns></returns>
		public IEnumerator HomeShop()
		{

			WebApiManager.HomeShopResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			isSuccess = false;

			yield return WebApiManager.Instance.HomeShop(PlayData.Instance.isStoreNo,
				(WebApiManager.HomeShopResponse res, WebApiManager.ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				}
			);

			// Everything below runs whenever a response object arrives, even if responseCode is
			// not 0; only isSuccess records the code.
			if (webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;

				//店番号変更
				PlayData.Instance.isStoreNo = webApiManagerRespons.shopNo;
				// The store name and extension count go into PlayData together with the store
				// number set just above, and that number is what the next HomeShop call sends.
				PlayData.Instance.isStoreName = webApiManagerRespons.shopName;
				PlayData.Instance.isStoreExtension = webApiManagerRespons.isStoreExtension;
				
				isNewNews = webApiManagerRespons.newInfo;
				isPresent = webApiManagerRespons.pboxItem;

				PlayData.Instance.isApiData.startNoticeFlg = webApiManagerRespons.noticeInfo;
				PlayData.Instance.isApiData.loginBonusFlg = webApiManagerRespons.loginBonusInfo;
				PlayData.Instance.isApiData.specialLoginBonusFlg = webApiManagerRespons.spcialLoginBonusInfo;
				PlayData.Instance.isApiData.specialLoginBonusName = webApiManagerRespons.specialLoginBonusName;
				PlayData.Instance.isApiData.popupMessageFlg = webApiManagerRespons.popupMessageInfo;
				// The whole response is cached here so HomeShopNon can apply it again later.
				PlayData.Instance.isApiData.ishomeShopDatas = webApiManagerRespons;

				PlayData.Instance.isStorePossession = webApiManagerRespons.possessionStoreNum;


				//インテリア反映
				string isInterior = webApiManagerRespons.InteriorData;
				// The interior is applied only while ShopEditManager's isInterior flag is false.
				// The flag is set first, so later HomeShop or HomeShopNon calls skip this step
				// until something resets it.
				if (!ShopEditManager.Instance.isInterior)
				{
					ShopEditManager.Instance.isInterior = true;
					// Null or empty interior data initialises the controller with an empty string,
					// and anything else with the server data; Clear runs first in both cases.
					if (string.IsNullOrEmpty(isInterior))
					{
						ShopEditManager.Instance.isInteriorController.Clear();
						ShopEditManager.Instance.isInteriorController.init("");
					}
					else
					{
						ShopEditManager.Instance.isInteriorController.Clear();
						ShopEditManager.Instance.isInteriorController.init(isInterior);
					}
				}

				//外部呼び出し
				if (isResponsEvent != null)
				{
					// The callback runs before stamina and the header are refreshed.
					isResponsEvent();
				}

				PlayData.Instance.StaminaCalculation();
				HomeManager.Instance().SetHeaderInfo();
			}
		}

		/// <summary>
		/// APIデータ戻す
		/// </summary>
		/// <returns></returns>
		public IEnumerator HomeShopNon()
		{

			// Reads the response cached by an earlier HomeShop call. If none was stored, the block
			// below is skipped and isSuccess keeps its previous value.
			WebApiManager.HomeShopResponse webApiManagerRespons = PlayData.Instance.isApiData.ishomeShopDatas;

			// One frame passes before the cached data is applied.
			yield return null;

			if (webApiManagerRespons != null)
			{
				// Unlike HomeShop, this does not update the store fields or the news, present and
				// notice flags.
				isSuccess = webApiManagerRespons.responseCode == 0;

				//インテリア反映
				string isInterior = webApiManagerRespons.InteriorData;
				if (!ShopEditManager.Instance.isInterior)
				{
					ShopEditManager.Instance.isInterior = true;
					if (string.IsNullOrEmpty(isInterior))
					{
						//インテリアがからの状態
						ShopEditManager.Instance.isInteriorController.Clear();
						ShopEditManager.Instance.isInteriorController.init("");
					}
					else
					{
						//マスタ設定
						ShopEditManager.Instance.isInteriorController.Clear();
						ShopEditManager.Instance.isInteriorController.init(isInterior);
					}
				}

				//外部呼び出し
				if (isResponsEvent != null)
				{
					isResponsEvent();
				}

				PlayData.Instance.StaminaCalculation();
				HomeManager.Instance().SetHeaderInfo();
			}
		}

		/// <summary>
		/// 店舗名変更
		/// </summary>
		/// <returns></returns>
		public IEnumerator HomeShopName(string shopName)
		{

			WebApiManager.HomeShopNameResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			isSuccess = false;

			yield return WebApiManager.Instance.HomeShopName(PlayData.Instance.isStoreNo, shopName,
				(WebApiManager.HomeShopNameResponse res, WebApiManager.ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				}
			);

			if (webApiManagerRespons != null)
			{
				// Only isSuccess is set; the new name is not written to PlayData or to shopName.
				isSuccess = webApiManagerRespons.responseCode == 0;
			}
		}

		/// <summary>
		/// 店舗一覧取得
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public IEnumerator HomeShopList(int userId)
		{

			// The list is cleared first, so it stays empty after an error callback that leaves the
			// response null.
			shopDataList.Clear();

			WebApiManager.HomeShopListResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			isSuccess = false;

			yield return WebApiManager.Instance.HomeShopList(userId,
				(WebApiManager.HomeShopListResponse res, WebApiManager.ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				}
			);

			if (webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;

				// It is replaced by the response's list reference whenever a response arrives,
				// whatever its code.
				shopDataList = webApiManagerRespons.shopDatas;
			}
		}

		/// <summary>
		/// 閲覧モード用のAPI
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="storeNo"></param>
		/// <returns></returns>
		public IEnumerator HomeViewMode(int userId, int storeNo)
		{

			WebApiManager.HomeViewModeResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			isSuccess = false;

			yield return WebApiManager.Instance.HomeViewMode(userId, storeNo,
				(WebApiManager.HomeViewModeResponse res, WebApiManager.ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				}
			);

			if (webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;
				// The viewed store's fields change only on code 0, so a failed call keeps the
				// previous store's values.
				if (isSuccess)
				{
					shopNo = webApiManagerRespons.storeNo;
					shopName = webApiManagerRespons.storeName;
					shopExtentionCount = webApiManagerRespons.isStoreExtension;
					isInteriorData = webApiManagerRespons.InteriorData;
				}
			}
		}
	}
}
