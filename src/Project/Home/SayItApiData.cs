/*
 * Runs the app's Say It server requests as Unity coroutines and keeps their results for the
 * screens that start them. Each public method sets isSuccess to false, yields on the matching
 * WebApiManager.Instance request, and stores the response through its callback in a local. After
 * that request finishes, isSuccess becomes true only if a response arrived with responseCode 0,
 * and the payload is copied into this component's lists or into PlayData.Instance. All calls share
 * the single isSuccess flag, so read it after one coroutine ends and before the next one starts.
 * When PlayData.Instance.isConnectDebug is set, every method returns at once and isSuccess keeps
 * its previous value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Common;

namespace Project.Home
{
	public class SayItApiData : MonoBehaviour
	{
		/// <summary>
		/// Result of the most recent request. A request that ends with no response or with a
		/// nonzero responseCode leaves it false.
		/// </summary>
		public bool isSuccess = false;

		/// <summary>
		/// Filled only by GetPackList, which clears and refills this same list instance, so other
		/// references to it see the new contents.
		/// </summary>
		public List<PackInfo> packList = new List<PackInfo>();

		/// <summary>
		/// Replaced by SayItWordList with the response's list object, so references taken before
		/// that call still point to the old list.
		/// </summary>
		public List<SayItVocabraly> wordList = new List<SayItVocabraly>();

		/// <summary>
		/// Replaced by SayItSentenceList in the same way as wordList.
		/// </summary>
		public List<SayItSentence> sentenceList = new List<SayItSentence>();

	#region タワーダイアログ通信

		/// <summary>
		/// Fetches the packs for a division and level into packList. The list is refilled whenever
		/// a response object arrives, even when responseCode is nonzero. With no response, the
		/// previous contents stay.
		/// </summary>
		public IEnumerator GetPackList( int divisionId, int level )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItPackListResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			// Cleared before the request, so a request that fails or returns nothing reads as a
			// failure.
			isSuccess = false;

			// The yield waits for the nested coroutine to finish. The callbacks fill the locals
			// that are checked after it.
			yield return WebApiManager.Instance.SayItPackList( divisionId, level, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}

				// List.AddRange throws ArgumentNullException if packInfoList is null. In that case
				// the list stays cleared.
				packList.Clear();
				packList.AddRange( webApiManagerRespons.packInfoList );
			}
		}

		/// <summary>
		/// Starts a session for the given pack. It stores questionInfo and the isKJE flag in
		/// PlayData whenever a response arrives, whatever the responseCode.
		/// </summary>
		public IEnumerator SayItStart( int packId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItStartResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItStart( packId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
				PlayData.Instance.PlayGameInfo.questionInfo = webApiManagerRespons.questionInfo;
				PlayData.Instance.isisChildCheckEnabled = webApiManagerRespons.isKJE;
			}
		}

		/// <summary>
		/// Sends two requests in turn. First the speech counter: when it succeeds,
		/// AzureSpeechServiceManager's count is cleared, and when it fails, nothing happens and the
		/// end request is still sent. isSuccess reflects only the second request, whose body is
		/// PlayData.Instance.SayItEndRequest, so that field has to be filled before this runs.
		/// </summary>
		public IEnumerator SayItEnd()
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			yield return WebApiManager.Instance.AzureTTSCounter( ( res, apiRet ) =>
			{
				AzureSpeechServiceManager.ClearCount();
			}, ( error ) =>
			{
			} );

			WebApiManager.SayItEndResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItEnd( PlayData.Instance.SayItEndRequest, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {	
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
				// The end result is kept in PlayData, and then its userInfo is copied into
				// PlayData's user state.
				PlayData.Instance.StudyEnd = webApiManagerRespons.sayitEnd;
				
				PlayData.Instance.ResponseDataToPlayData( webApiManagerRespons.sayitEnd.userInfo );
			}
		}

		/// <summary>
		/// Follows the same two-step pattern as SayItEnd (counter first, then the request), but the
		/// caller supplies the retire request. User state is updated from responseUserInfo.
		/// </summary>
		public IEnumerator SayItRetire( RetireRequest retire )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			yield return WebApiManager.Instance.AzureTTSCounter( ( res, apiRet ) =>
			{
				AzureSpeechServiceManager.ClearCount();
			}, ( error ) =>
			{
			} );

			WebApiManager.SayItRetireResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItRetire( retire, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );


			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
				PlayData.Instance.ResponseDataToPlayData( webApiManagerRespons.responseUserInfo );
			}
		}

	#endregion

	#region マイボキャブラリー通信

		/// <summary>
		/// Loads the saved vocabulary into wordList whenever a response arrives, even with a
		/// nonzero responseCode.
		/// </summary>
		public IEnumerator SayItWordList()
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItWordListResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItWordList( ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {	
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}

				wordList = webApiManagerRespons.vocabularyList;
			}
		}

		/// <summary>
		/// Reports only through isSuccess. wordList does not change here and is refreshed only when
		/// SayItWordList runs again. SayItWordDel and SayItWordReset behave the same way.
		/// </summary>
		public IEnumerator SayItWordAdd( int wordId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItWordAddResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItWordAdd( wordId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {	
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

		public IEnumerator SayItWordDel( int wordId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItWordDelResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItWordDel( wordId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {			
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

		public IEnumerator SayItWordReset()
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItWordResetResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItWordReset( ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
			
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

	#endregion

	#region マイ例文通信

		/// <summary>
		/// Loads the saved sentences into sentenceList whenever a response arrives, whatever the
		/// responseCode.
		/// </summary>
		public IEnumerator SayItSentenceList()
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItSentenceListResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItSentenceList( ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
			
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}

				sentenceList = webApiManagerRespons.sentenceList;
			}
		}

		/// <summary>
		/// Sets only isSuccess. sentenceList changes only when SayItSentenceList runs again, and
		/// the delete and reset methods below do the same.
		/// </summary>
		public IEnumerator SayItSentenceAdd( int sentenceId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItSentenceAddResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItSentenceAdd( sentenceId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

		public IEnumerator SayItSentenceDel( int sentenceId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItSentenceDelResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItSentenceDel( sentenceId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

		public IEnumerator SayItSentenceReset()
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItSentenceResetResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItSentenceReset( ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}

	#endregion

		/// <summary>
		/// Sends the favorite request for a pack and reports only through isSuccess. packList is
		/// not modified.
		/// </summary>
		public IEnumerator SayItFavorite( int packId )
		{
			if (PlayData.Instance.isConnectDebug) yield break;

			WebApiManager.SayItFavoriteResponse webApiManagerRespons = null;
			WebApiManager.ApiConnection apiConnection = null;
			WebApiManager.Error webApiManagerError = null;

			isSuccess = false;

			yield return WebApiManager.Instance.SayItFavorite( packId, ( res, apiRet ) =>
			{
				webApiManagerRespons = res;
				apiConnection = apiRet;
			}, ( error ) =>
			{
				webApiManagerError = error;
			} );

			if (webApiManagerRespons != null) {
				if (webApiManagerRespons.responseCode == 0)
				{
					isSuccess = true;
				}
			}
		}
	}
}
