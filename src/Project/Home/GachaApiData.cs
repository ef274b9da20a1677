/*
 * Runs the gacha list and gacha play web API calls as coroutines and keeps their results in public
 * fields, which callers read after yielding on the coroutine. Each call clears its list, sets
 * isSuccess to false, waits for WebApiManager, and copies results in only if a response arrived.
 * isSuccess becomes true only when responseCode is 0. GachaPlay also passes the returned user info
 * to PlayData. On error it runs the caller's errorAction and then shows an error popup whose OK
 * button goes to the factory page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Project.Common;

namespace Project.Home
{
	public class GachaApiData : MonoBehaviour
	{
		public List<GachaItem> isGachaLists = new List<GachaItem>();

		public List<WebApiManager.GachaPlayResponse.Item> isGachaPlays = new List<WebApiManager.GachaPlayResponse.Item>();

		public bool isGuildBonus;

		public bool isSuccess;

		public IEnumerator GachaList()
		{
			isGachaLists.Clear();
			WebApiManager.GachaListResponse response = null;
			WebApiManager.ApiConnection con = null;
			WebApiManager.Error error = null;
			isSuccess = false;
			yield return WebApiManager.Instance.GachaList(delegate(WebApiManager.GachaListResponse res, WebApiManager.ApiConnection apiRet)
			{
				response = res;
				con = apiRet;
			}, delegate(WebApiManager.Error err)
			{
				error = err;
			});
			if (response != null)
			{
				isSuccess = (response.responseCode == 0);
				// The field now refers to the response's own list; if no response arrived, the
				// list stays empty from the Clear above.
				isGachaLists = response.isItems;
				isGuildBonus = response.isGuildBonus;
			}
		}

		public IEnumerator GachaPlay(int gachaID, int gachaType, UnityAction errorAction)
		{
			isGachaPlays.Clear();
			WebApiManager.GachaPlayResponse response = null;
			WebApiManager.ApiConnection con = null;
			WebApiManager.Error error = null;
			isSuccess = false;
			yield return WebApiManager.Instance.GachaPlay(gachaID, gachaType, delegate(WebApiManager.GachaPlayResponse res, WebApiManager.ApiConnection apiRet)
			{
				response = res;
				con = apiRet;
			}, delegate(WebApiManager.Error err)
			{
				error = err;
			});
			if (response != null)
			{
				isSuccess = (response.responseCode == 0);
				isGachaPlays = response.isItems;
				// The play response carries updated user info, which is applied to PlayData as
				// soon as the play returns.
				PlayData.Instance.ResponseDataToPlayData(response.responseUserInfo);
			}
			if (error != null)
			{
				// The caller's action runs before the error popup appears.
				errorAction();
				HomeManager.Instance().GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Error, PopupS_Controller.InfoLevel.Error, error.errorMessage, delegate
				{
					HomeManager.Instance().ReleasePopupS();
					HomeManager.Instance().PageJump(HomeManager.PageType.Factory);
				}, false);
			}
		}
	}
}
