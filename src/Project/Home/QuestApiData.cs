/*
 * Runs the quest-related server calls as Unity coroutines and keeps their results on this
 * component for the caller to read after the coroutine finishes. Each method first returns at once
 * when PlayData.Instance.isConnectDebug is true. Otherwise it clears isSuccess and yields on a
 * WebApiManager request whose success and error callbacks write into local variables. When a
 * response object came back, it sets isSuccess from the response code and copies the payload into
 * a public list or into PlayData. All methods share the one isSuccess flag, so its value belongs
 * to whichever call finished last.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    public class QuestApiData : MonoBehaviour
    {
        /// <summary>
        /// Result flag of the most recent call: it becomes true only when a response arrived with
        /// responseCode IS_OK. The debug early return skips the reset, so a value from an earlier
        /// call stays.
        /// </summary>
        public bool isSuccess = false;
        /// <summary>
        /// Holds the places from the last GetPlaceList response that came back. The list is
        /// replaced as a whole, never merged.
        /// </summary>
        public List<PlaceInfo> questPlaceList = new List<PlaceInfo>();
        /// <summary>
        /// Holds the topics from the last GetTopicList response that came back. The list is
        /// replaced in the same way as questPlaceList.
        /// </summary>
        public List<TopicInfo> questTopicList = new List<TopicInfo>(); 

        /// <summary>
        /// 旅先一覧
        /// </summary>
        public IEnumerator GetPlaceList(int genre)
        {
            // In debug connection mode the coroutine ends here, before isSuccess is reset, so the
            // flag and the place list keep their previous values.
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

            /* Request */

            /* Request Parameter */
            // 旅のジャンル

            /* Response */
            WebApiManager.QuestPlacelistResponse placelistResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag is cleared before the request, so a caller reading it after the yield sees
            // false unless this response reports IS_OK.
            isSuccess = false;

            // The callbacks only store into the locals above; the branches below read those locals
            // after this yield has completed.
            yield return WebApiManager.Instance.QuestPlacelist(
                            genre,
                            (res, _ret) =>
                            {
                                placelistResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (placelistResponse != null)
            {
                // A non-null response with a code other than IS_OK still falls through to the list
                // copy below, with isSuccess left false.
                isSuccess = placelistResponse.responseCode == WebApiManager.ERROR.IS_OK;

                // Clear then AddRange, so the list holds only this response's places;
                // List.AddRange throws ArgumentNullException if placeLists is null.
                questPlaceList.Clear();
                questPlaceList.AddRange(placelistResponse.placeLists);
            }

            /* API 結果エラー */
            else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                // On the error path these values stay in locals and nothing on the component
                // changes, so isSuccess remains false.
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }

        /// <summary>
        /// 話題一覧
        /// </summary>
        /// <param name="placeId"></param>

        public IEnumerator GetTopicList(int placeId)
        {
            // Same debug early return as GetPlaceList; questTopicList and isSuccess keep their
            // earlier values.
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

            /* Request */

            /* Request Parameter */
            // 旅先ID

            /* Response */
            WebApiManager.QuestTopiclistResponse topiclistResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag is reset here so its value reflects only this topic request.
            isSuccess = false;

            // placeId chooses the place whose topics are requested; the callbacks fill the locals
            // checked below.
            yield return WebApiManager.Instance.QuestTopiclist(
                            placeId,
                            (res, _ret) =>
                            {
                                topiclistResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (topiclistResponse != null)
            {
                // The topic list is replaced below even when the code is not IS_OK.
                isSuccess = topiclistResponse.responseCode == WebApiManager.ERROR.IS_OK;

                // As with places, the old topics are dropped before the new ones are added.
                questTopicList.Clear();
                questTopicList.AddRange(topiclistResponse.topicLists);
            }

            /* API 結果エラー */
            else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }

        /// <summary>
        /// 旅始め
        /// </summary>
        public IEnumerator QuestStart(int questId)
        {
            // In debug connection mode no start request is sent, and PlayData's check flag is not
            // touched.
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

            /* Request */

            /* Request Parameter */
            // 旅ID

            /* Response */
            WebApiManager.QuestStartResponse startResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag is cleared so that a failed start is not mistaken for an earlier success.
            isSuccess = false;

            // questId identifies the quest being started on the server.
            yield return WebApiManager.Instance.QuestStart(
                            questId,
                            (res, _ret) =>
                            {
                                startResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (startResponse != null)
            {
                // Success means the response code is IS_OK; the isKJE copy below runs whenever a
                // response object exists.
                isSuccess = startResponse.responseCode == WebApiManager.ERROR.IS_OK;
                // The server's isKJE value is stored in PlayData.Instance.isisChildCheckEnabled
                // for later screens to read.
                PlayData.Instance.isisChildCheckEnabled = startResponse.isKJE;
            }

            /* API 結果エラー */
            else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }

        /// <summary>
        /// 学習記録登録
        /// </summary>
        public IEnumerator QuestEnd()
        {
            // In debug connection mode neither the TTS counter call nor the record call is sent.
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

			/* AzureTTS カウンターAPI */
			/* API 結果成功 */
			/* API 結果エラー */
			yield return WebApiManager.Instance.AzureTTSCounter(
				(res, _ret) =>
				{
					// The TTS counter request goes out before the record request. On success the
					// local count in AzureSpeechServiceManager is cleared; the error handler is
					// empty, so QuestEnd continues to the record call either way.
					AzureSpeechServiceManager.ClearCount();
				},
				(_error) =>
				{
				}
				);


			/* Request */
			/* Request Parameter */
			// 項目名				データ内容					必須	備考
			// questId				旅ID						必須		
			// timeScore			準備に使用した時間（sec）	必須		
			// scoreGoodDes			明るさ（いいね）			必須		
			// scoreSmileDes		エンジョイ度（笑顔）		必須		
			// scorePowerDes		情熱度（パワー）			必須		
			// scoreVoiceDes		声の大きさ					必須		
			// scoreClarityDes		明瞭さ（はっきりさ）		必須		
			// scoreVolumeDes		抑揚						必須		
			// scoreFluencyDes		滑らかさ（なめらかさ）		必須		
			// scoreSpeedDes		話す速さ					必須		
			// scoreHesitationDes	つっかえ（つっかえ）		必須		
			// scoreGaspDes			息切れ（いきぎれ）			必須		
			// scoreLouderDes		声の大きさ（さらにアップ）	必須		
			// isPassDesc			満足度（実績）				必須	
			// totalScore			取得したいいねの数			必須		
			// averageScore			学習記録にある「平均いいね」ボタンの数	必須		
			// comment				実績				必須		
			// totalBonusGood		ボーナスいいねの合計数		必須		

            /* Response */
            WebApiManager.QuestEndResponse endResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The reset comes after the counter call, so isSuccess describes only the QuestEnd
            // request, not the counter.
            isSuccess = false;

            // The request body is PlayData.Instance.QuestEndRequest, which must already hold the
            // fields listed above before this coroutine starts.
            yield return WebApiManager.Instance.QuestEnd(
                            PlayData.Instance.QuestEndRequest,
                            (res, _ret) =>
                            {
                                endResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (endResponse != null)
            {
                // On a response, studyEnd is stored and its userInfo is copied into PlayData. If
                // studyEnd is null, the next line but one throws NullReferenceException.
                isSuccess = endResponse.responseCode == WebApiManager.ERROR.IS_OK;
                PlayData.Instance.StudyEnd = endResponse.studyEnd;
                PlayData.Instance.ResponseDataToPlayData(endResponse.studyEnd.userInfo);
            }

            /* API 結果エラー */
            else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }

        /// <summary>
        /// 中断音声記録登録
        /// </summary>
        public IEnumerator QuestRetire(RetireRequest retire)
        {
            // In debug connection mode neither the counter call nor the retire call is sent.
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

			/* AzureTTS カウンターAPI */
			/* API 結果成功 */
			/* API 結果エラー */
			yield return WebApiManager.Instance.AzureTTSCounter(
				(res, _ret) =>
				{
					// As in QuestEnd, the counter is cleared only when that call succeeds, and a
					// failure does not stop the retire request.
					AzureSpeechServiceManager.ClearCount();
				},
				(_error) =>
				{
				}
				);


			/* Request */
			/* Request Parameter */

			/* Response */
			WebApiManager.QuestRetireResponse retireResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The reset comes after the counter call, so the flag reflects only the retire
            // request.
            isSuccess = false;

            // The caller supplies the RetireRequest body, unlike QuestEnd, which reads its body
            // from PlayData.
            yield return WebApiManager.Instance.QuestRetire(
                            retire,
                            (res, _ret) =>
                            {
                                retireResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

			/* API 結果成功 */
			if (retireResponse != null)
            {
                // A response object triggers the user info copy below whatever its code; only
                // IS_OK sets isSuccess.
                isSuccess = retireResponse.responseCode == WebApiManager.ERROR.IS_OK;
                PlayData.Instance.ResponseDataToPlayData(retireResponse.responseUserInfo);
            }

			/* API 結果エラー */
			else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }
    }
}
