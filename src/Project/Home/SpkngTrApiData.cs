/*
 * Coroutine wrappers around WebApiManager's SpkngTr calls. Each method waits on its request, keeps
 * the response in a local through the success callback, and then copies the results into the
 * public lists or into PlayData. Callers run a method as a coroutine and read isSuccess and the
 * lists once it has finished. In connect-debug mode every method returns at once without touching
 * any state. The end and retire calls send the Azure TTS counter before their own request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Project.Common;

namespace Project.Home
{
	public class SpkngTrApiData : MonoBehaviour
	{
        #region field
        /// <summary>公開されている場所リスト</summary>
        public List<PlaceInfo> spkngTrPlaceList = new List<PlaceInfo>();

		/// <summary>公開されているトピックリスト</summary>
		public List<TopicInfo> spkngTrTopicList = new List<TopicInfo>();

		/// <summary>API通信が成功したかどうか</summary>
		public bool isSuccess = false;
		#endregion



		#region unlock-unload
		#endregion



		#region public
		/// <summary>
		/// 場所リストを取得
		/// </summary>
		/// <param name="genre">ジャンル</param>
		public IEnumerator GetPlaceList(int genre)
		{
			// The early return comes before the reset below, so in connect-debug mode isSuccess
			// still holds the result of the previous call.
			if(PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.SpkngTrPlacelistResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			// Reset before the request, so a failed call, where only the error callback fires,
			// leaves isSuccess false.
			isSuccess = false;
			yield return WebApiManager.Instance.SpkngTrPlacelist(
			genre,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection        = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			// On error the response stays null and the place list keeps its previous contents. Any
			// response that does arrive replaces the list, even one with a nonzero responseCode.
			if(webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;
				spkngTrPlaceList.Clear();
				spkngTrPlaceList.AddRange(webApiManagerRespons.placeLists);
			}
		}
		/// <summary>
		/// トピックリストを取得
		/// </summary>
		/// <param name="placeId">場所ID</param>
		public IEnumerator GetTopicList(int placeId, int rsc)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.SpkngTrTopiclistResponse)null;
			var apiConnection = (WebApiManager.ApiConnection)null;
			var webApiManagerError = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.SpkngTrTopiclist(
				placeId, rsc,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(error) => { webApiManagerError = error; }
			);

			// Works the same way as GetPlaceList: any response replaces the topic list, and
			// isSuccess is true only for responseCode 0.
			if (webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;
				spkngTrTopicList.Clear();
				spkngTrTopicList.AddRange(webApiManagerRespons.topicLists);
			}
		}

		/// <summary>
		/// 開始
		/// </summary>
		/// <param name="questId">クエストID</param>
		public IEnumerator SpkngTrStart(int questId, int rsc)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.SpkngTrStartResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.SpkngTrStart(
				questId, rsc,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			if(webApiManagerRespons != null)
			{
				// The response's isKJE flag is copied into PlayData.isisChildCheckEnabled even
				// when responseCode is nonzero.
				isSuccess = webApiManagerRespons.responseCode == 0;

				//お子様対応
				PlayData.Instance.isisChildCheckEnabled = webApiManagerRespons.isKJE;
			}
		}

		/// <summary>
		/// Sends the Azure TTS counter first and clears AzureSpeechServiceManager's count only if
		/// that call succeeds. A counter error is ignored and the end request is sent anyway. The
		/// request body comes from PlayData.SpkngTrEndRequest, which must be filled before this
		/// runs.
		/// </summary>
		public IEnumerator SpkngTrEnd()
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			// クリアカウント送信
			yield return WebApiManager.Instance.AzureTTSCounter((res, apiRet) => { AzureSpeechServiceManager.ClearCount(); },
				(error) => { });

			var webApiManagerRespons = (WebApiManager.SpkngTrEndResponse)null;
			var apiConnection = (WebApiManager.ApiConnection)null;
			var webApiManagerError = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.SpkngTrEnd(
				PlayData.Instance.SpkngTrEndRequest,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			if(webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;

				// StudyEnd is stored first, and then its userInfo is merged into PlayData through
				// ResponseDataToPlayData.
				PlayData.Instance.StudyEnd = webApiManagerRespons.studyEnd;
				PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.studyEnd.userInfo);
			}
		}

		/// <summary>
		/// リタイア
		/// </summary>
		/// <param name="retire">リタイアリクエスト</param>
		public IEnumerator SpkngTrRetire(RetireRequest retire)
		{
			// Runs in the same order as SpkngTrEnd: the TTS counter goes out first, then the
			// retire request built by the caller.
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			// クリアカウント送信
			yield return WebApiManager.Instance.AzureTTSCounter((res, apiRet) => { AzureSpeechServiceManager.ClearCount(); },
				(error) => { });

			var webApiManagerRespons = (WebApiManager.SpkngTrRetireResponse)null;
			var apiConnection = (WebApiManager.ApiConnection)null;
			var webApiManagerError = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.SpkngTrRetire(
				retire,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			if(webApiManagerRespons != null)
			{
				// Only responseUserInfo is applied here; retire writes nothing to StudyEnd.
				isSuccess = webApiManagerRespons.responseCode == 0;
				PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.responseUserInfo);
			}
		}
		#endregion



		#region private
		#endregion
	}
}
