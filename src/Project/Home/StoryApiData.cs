/*
 * Coroutine wrappers around WebApiManager's Story calls for the episode list, scene list, story
 * start, end, retire and the character lock list. Outside connect-debug mode, each method resets
 * isSuccess, waits for its request and captures the response through the success callback. It then
 * fills episodeList, sceneList or charLockList, or writes the results into PlayData. Callers run a
 * method as a coroutine and read isSuccess and the public fields once it has finished. StoryEnd
 * and StoryRetire send the Azure TTS counter before their own request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Project.Common;

namespace Project.Home
{
	public class StoryApiData : MonoBehaviour
	{
		#region field
		/// <summary>公開されているエピソードリスト</summary>
		public List<EpisodeInfo> episodeList = new List<EpisodeInfo>();

		/// <summary>公開されているシーンリスト</summary>
		public List<SceneInfo> sceneList = new List<SceneInfo>();

		/// <summary>StoryEpisodelistレスポンスデータ</summary>
		public WebApiManager.StoryEpisodelistResponse isStoryEpisodeResponse;

		/// <summary>Scenelistレスポンスデータ</summary>
		public WebApiManager.StoryScenelistResponse isStorySceneResponse;

		/// <summary>story_startレスポンスデータ</summary>
		public WebApiManager.StoryStartResponse isStoryStartResponse;

		/// <summary>story_endレスポンスデータ</summary>
		public WebApiManager.StoryEndResponse isStoryEndResponse;

		/// <summary>API通信が成功したかどうか</summary>
		public bool isSuccess = false;

        /// <summary>
        /// Only StoryCharList assigns this field, so it stays null until that call gets a response;
        /// StorySelectController checks for that null before reading it.
        /// </summary>
        public List<CharLock> charLockList;
        #endregion



        #region unlock-unload
        #endregion



        #region public
        /// <summary>
        /// StoryのCharacterのEpisodeListを取得
        /// </summary>
        /// <param name="chara">キャラクターマスタ</param>
        public IEnumerator GetEpisodeList(PlayData.Character chara)
		{
			// The early return comes before the reset, so in connect-debug mode isSuccess keeps
			// its previous value.
			if(PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.StoryEpisodelistResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			isSuccess = false;
			// The character enum is sent as its integer value, the same integer that charLockList
			// entries carry as charId.
			yield return WebApiManager.Instance.StoryEpisodelist(
				(int)chara,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection        = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			// A response with a nonzero code still replaces episodeList; an error leaves the list
			// as it was.
			if(webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;
				episodeList.Clear();
				episodeList.AddRange(webApiManagerRespons.episodeLists);
			}
		}

		/// <summary>
		/// エピソードのシーンリスト
		/// </summary>
		/// <param name="episodeId">エピソードID</param>
		public IEnumerator GetSceneList(int episodeId)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.StoryScenelistResponse)null;
			var apiConnection = (WebApiManager.ApiConnection)null;
			var webApiManagerError = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.StoryScenelist(
				episodeId,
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
				sceneList.Clear();
				// The scene list is filled from the response's topicLists field.
				sceneList.AddRange(webApiManagerRespons.topicLists);
			}
		}

		/// <summary>
		/// エピソード開始
		/// </summary>
		/// <param name="storyId">ストーリーID</param>
		public IEnumerator StoryStart(int storyId)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			var webApiManagerRespons = (WebApiManager.StoryStartResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.StoryStart(
				storyId,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			if(webApiManagerRespons != null)
			{
				// isKJE is copied into PlayData.isisChildCheckEnabled for any response, whatever
				// its responseCode.
				isSuccess = webApiManagerRespons.responseCode == 0;

				//お子様対応
				PlayData.Instance.isisChildCheckEnabled = webApiManagerRespons.isKJE;
			}
		}

		/// <summary>
		/// エピソード終了
		/// </summary>
		public IEnumerator StoryEnd()
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			// クリアカウント送信
			yield return WebApiManager.Instance.AzureTTSCounter((res, apiRet) => { AzureSpeechServiceManager.ClearCount(); },
				(error) => { });

			// Reached whether or not the TTS counter call succeeded. Its error callback does
			// nothing, and the count is cleared only on success.
			var webApiManagerRespons = (WebApiManager.StoryEndResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			isSuccess = false;
			// The request body is PlayData.StoryEndRequest, so it must be populated before
			// StoryEnd runs.
			yield return WebApiManager.Instance.StoryEnd(
				PlayData.Instance.StoryEndRequest,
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

				// StudyEnd is stored before its userInfo is merged into PlayData.
				PlayData.Instance.StudyEnd = webApiManagerRespons.studyEnd;
				PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.studyEnd.userInfo);
			}
		}

		/// <summary>
		/// ストーリーをリタイア
		/// </summary>
		/// <param name="retire">リタイアリクエスト</param>
		public IEnumerator StoryRetire(RetireRequest retire)
		{
			if (PlayData.Instance.isConnectDebug)
			{
				Debug.Log("デバッグモードは無し");
				yield break;
			}

			// クリアカウント送信
			yield return WebApiManager.Instance.AzureTTSCounter((res, apiRet) => { AzureSpeechServiceManager.ClearCount(); },
				(error) => { });

			// Retire sends the caller's RetireRequest and applies only responseUserInfo, leaving
			// StudyEnd as it was.
			var webApiManagerRespons = (WebApiManager.StoryRetireResponse)null;
			var apiConnection        = (WebApiManager.ApiConnection)null;
			var webApiManagerError   = (WebApiManager.Error)null;

			isSuccess = false;
			yield return WebApiManager.Instance.StoryRetire(
				retire,
				(res, apiRet) =>
				{
					webApiManagerRespons = res;
					apiConnection        = apiRet;
				},
				(error) => { webApiManagerError = error;  }
			);

			if(webApiManagerRespons != null)
			{
				isSuccess = webApiManagerRespons.responseCode == 0;
				PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.responseUserInfo);
			}
		}

        /// <summary>
        /// キャラクターリスト
        /// </summary>
        public IEnumerator StoryCharList()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

            var webApiManagerRespons = (WebApiManager.StoryCharListResponse)null;
            var apiConnection = (WebApiManager.ApiConnection)null;
            var webApiManagerError = (WebApiManager.Error)null;

            // Takes no parameters and, unlike the other methods, assigns the response's list to
            // charLockList by reference instead of clearing and refilling a list.
            isSuccess = false;
            yield return WebApiManager.Instance.StoryCharList(
                (res, apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;
                // If the response carries no list, charLockList becomes null, and
                // StorySelectController then refuses every character with its popup.
                charLockList = webApiManagerRespons.m_charLockList;
            }
        }
		#endregion
	}
}
