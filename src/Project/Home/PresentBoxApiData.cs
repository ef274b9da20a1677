/*
 * Loads present-box data from the web API through coroutines that the caller must run to
 * completion before reading this component's public fields. Each request hands two callbacks to
 * WebApiManager: one captures the response into a local and the other captures an error. After the
 * yield, the fields are updated only if a response arrived. isSuccess is reset to false before
 * each request and becomes true only when a response came back with responseCode 0. When
 * PlayData.isConnectDebug is set, no request is made and isSuccess keeps its previous value.
 */
using System.Collections.Generic;
using System.Collections;
using static Project.Common.PackInfo;
using UnityEngine;
using Project.Common;

namespace Project.Home
{
	public class PresentBoxApiData : MonoBehaviour
	{
		/// <summary>
		/// Sent to PboxList when PresentBox runs with isStart false, and overwritten with the
		/// server's pageNo whenever a list response arrives.
		/// </summary>
		public int isPageNo = 1; //ページ番号
		/// <summary>
		/// Stays 0 until the first list response stores maxPage.
		/// </summary>
		public int isMaxPageNo = 0; //max値

		/// <summary>
		/// Rebuilt by PresentBox: it is cleared first, so it is empty after an error, a null
		/// response or debug mode.
		/// </summary>
		public List<PresentData> isDatas = new List<PresentData>();
		public WebApiManager.PboxGetAllResponse isPboxGetAllResponse = null;
		public WebApiManager.PboxGetResponse isPboxGetResponse = null;
		public bool isSuccess = false; //受信成功判定
		
		public IEnumerator PresentBox(bool isStart = true)
		{
			// Clearing happens before the debug check, so debug mode also ends with an empty list.
			this.isDatas.Clear();

			if (PlayData.Instance.isConnectDebug)
			{
				yield return null;
			} else 
			{

			WebApiManager.PboxListResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			this.isSuccess = false;
			// isStart selects PboxListStart, which takes no page, over PboxList, which requests
			// the stored isPageNo.
			if (isStart)
			{
				yield return WebApiManager.Instance.PboxListStart(
			                                          (WebApiManager.PboxListResponse res, WebApiManager.ApiConnection apiRet) =>
			                                          {
					webApiManagerRespons = res;
					apiConnection = apiRet;
			                                          },
			                                          (WebApiManager.Error error) =>
			                                          {
					webApiManagerError = error;
			                                          });
				
			}
			else 
			{
				yield return WebApiManager.Instance.PboxList(this.isPageNo,
			                                          (WebApiManager.PboxListResponse res, WebApiManager.ApiConnection apiRet) =>
			                                          {
					webApiManagerRespons = res;
					apiConnection = apiRet;
			                                          },
			                                          (WebApiManager.Error error) =>
			                                          {
					webApiManagerError = error;
			                                          });
				
			}
			
			// An error leaves the response null, so the list stays empty and isSuccess stays
			// false; the captured error is not exposed. A response with a non-zero code still
			// updates the page numbers and fills the list.
			if (webApiManagerRespons != null)
			{
				this.isSuccess = (webApiManagerRespons.responseCode == 0);
				//後々ページ繰りするために保存しておく
				this.isPageNo = webApiManagerRespons.pageNo;
				this.isMaxPageNo = webApiManagerRespons.maxPage;
				foreach (WebApiManager.PboxListResponse.PboxList pbox in webApiManagerRespons.pboxLists)
				{
					var p = new PresentData();
					p.presentTitle = pbox.comment;
					p.cellNo = pbox.uniqueId;
					// Each item records the page it came from, so it can be passed back later with
					// its cellNo, for example to PresentBoxGet.
					p.pageNo = webApiManagerRespons.pageNo;
					p.itemType = pbox.type;
					p.itemId = pbox.id;
					p.itemNum = pbox.num;
					p.pointType = pbox.pointType;
					p.pointNum = pbox.pointNum;
					this.isDatas.Add(p);
				}
			}

			}
		}

		public IEnumerator PresentBoxAll()
		{
			if (PlayData.Instance.isConnectDebug)
			{
				yield return null;
			} else 
			{
				WebApiManager.PboxGetAllResponse webApiManagerRespons = null;
				WebApiManager.ApiConnection apiConnection = null;
				WebApiManager.Error webApiManagerError = null;
				this.isSuccess = false;
				yield return WebApiManager.Instance.PboxGetAll(
				(WebApiManager.PboxGetAllResponse res, WebApiManager.ApiConnection apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				});
				
				// Cleared first, so a failed call never leaves the previous response readable.
				this.isPboxGetAllResponse = null;
				if (webApiManagerRespons != null)
				{
					this.isSuccess = (webApiManagerRespons.responseCode == 0);
					this.isPboxGetAllResponse = webApiManagerRespons;
					// The user info in the response is pushed into PlayData even when responseCode
					// is non-zero.
					PlayData.Instance.ResponseDataToPlayData(this.isPboxGetAllResponse.responseUserInfo);
				}
			}
		}

		/// <summary>
		/// Takes the uniqueId and pageNo that PresentBox stores as an item's cellNo and pageNo.
		/// </summary>
		public IEnumerator PresentBoxGet(int uniqueId, int pageNo)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				yield return null;
			} else 
			{

			WebApiManager.PboxGetResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;
			this.isSuccess = false;
			yield return WebApiManager.Instance.PboxGet(uniqueId, pageNo,
			                                (WebApiManager.PboxGetResponse res, WebApiManager.ApiConnection apiRet) =>
			                                {
				webApiManagerRespons = res;
				apiConnection = apiRet;
			                                },
			                                (WebApiManager.Error error) =>
			                                {
				webApiManagerError = error;
			                                });
			
			// Reset before the check for the same reason as in PresentBoxAll.
			this.isPboxGetResponse = null;
			if (webApiManagerRespons != null)
			{
				this.isSuccess = (webApiManagerRespons.responseCode == 0);
				this.isPboxGetResponse = webApiManagerRespons;
				PlayData.Instance.ResponseDataToPlayData(this.isPboxGetResponse.responseUserInfo);

			}
			}
		}
	
	}
	
}
