/*
 * Wraps the collaborative-learning web API calls as coroutines that a caller runs with
 * StartCoroutine and then reads back through the public fields. Each method returns at once when
 * PlayData's connect-debug flag is on. Otherwise it clears isSuccess, yields on the matching
 * WebApiManager request, and captures the response through the success callback. Only when a
 * response object arrived does it set isSuccess from responseCode being 0 and copy the results
 * into collaboList, collaboTopicList or PlayData. The end and retire calls report the Azure TTS
 * counter before sending their own request. isSuccess is shared by all five methods, so it
 * reflects whichever call finished last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Common;
using ToolSystem.Gfx;

namespace Project.Home
{
    public class CollaborationApiData : MonoBehaviour
    {
        /// <summary>
        /// Set only after a response object arrives and stays false when the error callback fires
        /// instead. In debug mode it is never reset, so it keeps the value from the previous call.
        /// </summary>
        public bool isSuccess = false;
        /// <summary>
        /// Filled by GetCollaboList and replaced in full on each response.
        /// </summary>
        public List<PlaceInfo> collaboList = new List<PlaceInfo>();
        public List<TopicInfo> collaboTopicList = new List<TopicInfo>();

        /// <summary>
        /// 協働学習場所リスト取得
        /// </summary>
        public IEnumerator GetCollaboList(int genre)
        {
            // デバッグ時は飛ばす
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }
            WebApiManager.CollaborationCollabolistResponse isRespons = null;
            WebApiManager.ApiConnection isApiRet = null;
            WebApiManager.Error isError = null;
            // Reset after the debug check, so a caller that reads isSuccess after the coroutine
            // ends sees false on error or when no response object was delivered.
            isSuccess = false;

            // The callbacks only store their arguments. All handling happens after the yield
            // returns, once the request coroutine has finished.
            yield return WebApiManager.Instance.CollaborationCollabolist(genre,
                (WebApiManager.CollaborationCollabolistResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    isRespons = res;
                    isApiRet = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    isError = error;
                }
            );

            // A null response means only the error path ran. The previous list is left as it was
            // and isSuccess stays false.
            if (isRespons != null)
            {
                isSuccess = isRespons.responseCode == 0;
                // The list is cleared and refilled whenever a response object exists, even when
                // responseCode is non-zero, so a failure code still replaces the previous places.
                collaboList.Clear();
                collaboList.AddRange(isRespons.placeLists);
            }
        }

        /// <summary>
        /// 協働学習トピック一覧取得
        /// </summary>
        public IEnumerator GetTopicList(int collaboId)
        {
            // デバッグ時は飛ばす
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }
            WebApiManager.CollaborationTopiclistResponse isRespons = null;
            WebApiManager.ApiConnection isApiRet = null;
            WebApiManager.Error isError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.CollaborationTopiclist(collaboId,
                (WebApiManager.CollaborationTopiclistResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    isRespons = res;
                    isApiRet = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    isError = error;
                }
            );

            if (isRespons != null)
            {
                isSuccess = isRespons.responseCode == 0;
                // Follows the same replacement rule as GetCollaboList: any response object clears
                // the previous topics before the new ones are added.
                collaboTopicList.Clear();
                collaboTopicList.AddRange(isRespons.topicLists);
            }
        }

        /// <summary>
        /// 協働学習開始
        /// </summary>
        public IEnumerator CollaborationStart(int questId)
        {
            // デバッグ時は飛ばす
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }
            WebApiManager.CollaborationStartResponse isRespons = null;
            WebApiManager.ApiConnection isApiRet = null;
            WebApiManager.Error isError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.CollaborationStart(questId,
                (WebApiManager.CollaborationStartResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    isRespons = res;
                    isApiRet = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    isError = error;
                }
            );
            if (isRespons != null)
            {
                isSuccess = isRespons.responseCode == 0;
                // The response's isKJE value is copied into PlayData's isisChildCheckEnabled only
                // when a response object arrived.
                PlayData.Instance.isisChildCheckEnabled = isRespons.isKJE;
            }
        }

        /// <summary>
        /// 協働学習終了
        /// </summary>
        public IEnumerator CollaborationEnd()
        {
            // デバッグ時は飛ばす
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }

            // Reports the TTS usage counter before ending. The local count is cleared only on
            // success, and an error is ignored, so the end request below is sent either way.
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {
                }
            );
            WebApiManager.CollaborationEndResponse isRespons = null;
            WebApiManager.ApiConnection isApiRet = null;
            WebApiManager.Error isError = null;
            isSuccess = false;

            // Sends PlayData.Instance.QuestEndRequest, so that request must be filled in before
            // this coroutine runs.
            yield return WebApiManager.Instance.CollaborationEnd(PlayData.Instance.QuestEndRequest,
                (WebApiManager.CollaborationEndResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    isRespons = res;
                    isApiRet = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    isError = error;
                }
            );
            if (isRespons != null)
            {
                isSuccess = isRespons.responseCode == 0;
                // studyEnd is stored whole, and its userInfo is then applied to PlayData, so the
                // result screen and the user data come from the same response.
                PlayData.Instance.StudyEnd = isRespons.studyEnd;
                PlayData.Instance.ResponseDataToPlayData(isRespons.studyEnd.userInfo);
            }
        }

        /// <summary>
        /// 協働学習中断
        /// </summary>
        public IEnumerator CollaborationRetire(RetireRequest retire)
        {
            // デバッグ時は飛ばす
            if (PlayData.Instance.isConnectDebug == true)
            {
                Debug.Log("デバッグモードは無し");
                yield break;
            }
            // Makes the same counter report as CollaborationEnd. A failure is ignored and the
            // retire request still follows.
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {
                }
            );
            WebApiManager.CollaborationRetireResponse isRespons = null;
            WebApiManager.ApiConnection isApiRet = null;
            WebApiManager.Error isError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.CollaborationRetire(retire,
                (WebApiManager.CollaborationRetireResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    isRespons = res;
                    isApiRet = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    isError = error;
                }
            );
            if (isRespons != null)
            {
                isSuccess = isRespons.responseCode == 0;
                // Unlike CollaborationEnd, only the returned user info is applied to PlayData, and
                // no study-end result is stored.
                PlayData.Instance.ResponseDataToPlayData(isRespons.responseUserInfo);
            }
        }
    }
}
