/*
 * Wraps the mini-lesson web API calls as coroutines with the same pattern as the mini-game calls.
 * Each skips everything in PlayData's debug-connection mode, resets isSuccess, yields on the
 * WebApiManager request, then sets isSuccess from responseCode == 0 and stores the results. The
 * lesson list goes into this component's lessonList, while start and end results go into PlayData.
 * End and retire first send the TTS counter and clear AzureSpeechServiceManager's count when it
 * succeeds.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Project.Common;


namespace Project.Home
{
    public class MiniLessonApiData : MonoBehaviour
    {
        //============================================================================================================
        public IEnumerator GetMiniLessonList()
        {
            // Returning here skips the isSuccess reset, so isSuccess and lessonList keep the
            // previous call's values.
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniLessonListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            yield return WebApiManager.Instance.MiniLessonList
            (
                (WebApiManager.MiniLessonListResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Replaced rather than appended, even on a non-zero responseCode; a null response
                // leaves the old list untouched.
                this.lessonList.Clear();
                this.lessonList.AddRange(webApiManagerRespons.lessonList);
            }
        }
        //============================================================================================================
        public IEnumerator MiniLessonStart(int lessonId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniLessonStartResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            yield return WebApiManager.Instance.MiniLessonStart
            (
                lessonId,
                (WebApiManager.MiniLessonStartResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;

                // isKJE from the response is copied into isisChildCheckEnabled whenever a response
                // arrives, regardless of responseCode.
                PlayData.Instance.isisChildCheckEnabled = webApiManagerRespons.isKJE;
            }


        }
        //============================================================================================================
        public IEnumerator MiniLessonEnd()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }
            // The counter step is awaited before the end request, and its failure is ignored, so
            // the end request is sent either way.
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {

                }
            );
            WebApiManager.MiniLessonEndResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // Sends PlayData.MiniLessonEndRequest, which must be filled before this coroutine
            // starts.
            yield return WebApiManager.Instance.MiniLessonEnd
            (
                PlayData.Instance.MiniLessonEndRequest,
                (WebApiManager.MiniLessonEndResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;

                // The lesson end result goes into PlayData.StudyEnd, the same field the
                // organization game end calls write, and its userInfo is then applied to PlayData.
                PlayData.Instance.StudyEnd = webApiManagerRespons.miniLessonEnd;

                PlayData.Instance.ResponseDataToPlayData( webApiManagerRespons.miniLessonEnd.userInfo);
            }
        }
        //============================================================================================================
        public IEnumerator MiniLessonRetire(RetireRequest retire)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            yield return WebApiManager.Instance.AzureTTSCounter(
             (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
             {
                 AzureSpeechServiceManager.ClearCount();
             },
             (WebApiManager.Error error) =>
             {

             }
         );
            

            WebApiManager.MiniLessonRetireResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // The caller supplies the retire request directly; only isSuccess is updated from the
            // response.
            yield return WebApiManager.Instance.MiniLessonRetire
            (
                retire,
                (WebApiManager.MiniLessonRetireResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
            }
        }
        //============================================================================================================

        public List<LessonInfo> lessonList = new List<LessonInfo>();

        /// <summary>
        /// Reflects only the most recent request of this component and stays false after any call
        /// that got no response.
        /// </summary>
        public bool isSuccess;

    
    }
}
