/*
 * Wraps the mini-game web API calls as Unity coroutines that a caller yields on. Each one follows
 * the same shape. It returns at once when PlayData's isConnectDebug is set, resets the shared
 * isSuccess flag, and yields on the matching WebApiManager request while lambdas capture the
 * response. If a response arrived, it sets isSuccess from responseCode == 0 and copies the payload
 * into this component's fields or into PlayData.Instance. The end and retire calls first send the
 * TTS counter request. Because every call writes one isSuccess field, read it right after the
 * coroutine you waited on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Common;


/**
 * çµè(0)
 * ã¬ãã«(1)
 * ãã¿ã¼ã³(2)
 * ãã³ã³ã·ãã·ã§ã³(3)
 * User ã®ãæç¬
 * 
 * 
 * ç®±ã®åç´
 * 
 * 
 */

namespace Project.Home
{
    /// <summary>
    /// ããã·ã£ãWebAPIãéãã¦ãã¼ã¿ãåãåãã¯ã©ã¹ã
    /// </summary>
    public class MiniGameApiData : MonoBehaviour
    {
        //============================================================================================================
        /// <summary>
        /// çµè(0),ã¬ãã«(1),ãã¿ã¼ã³(2),ãã³ã³ã·ãã·ã§ã³(3)
        /// User ã®ãæç¬
        /// </summary>
        public IEnumerator MiniGameLevelList(int miniGameType)
        {
            // In debug-connection mode the method ends before isSuccess is reset, so isSuccess and
            // miniGameLevelList keep whatever the previous call left in them.
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            // These locals are filled only by the callbacks below; they stay null until
            // WebApiManager invokes one, and the error callback only records its argument.
            WebApiManager.MiniGameLevelListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            // Reset before the request so that any path that produces no response, such as the
            // error callback, leaves isSuccess false.
            this.isSuccess = false;
            // Yields until the request coroutine finishes; the success lambda captures the
            // response and connection, the failure lambda stores the error.
            yield return WebApiManager.Instance.MiniGameLevelList
            (
                miniGameType,
                (WebApiManager.MiniGameLevelListResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            // A non-null response is processed even when responseCode is non-zero: isSuccess
            // becomes false but the list is still replaced.
            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Clearing before AddRange makes the list mirror only the last received
                // miniGameList instead of accumulating across calls, e.g. 5 old entries and 3 new
                // ones leave 3.
                this.miniGameLevelList.Clear();
                this.miniGameLevelList.AddRange(webApiManagerRespons.miniGameList);
            }
        }
        //============================================================================================================
        public IEnumerator MiniGameLevelList2()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniGameLevelList2Response webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // Takes no argument, unlike MiniGameLevelList, and the whole response object is kept
            // rather than copied into a list.
            yield return WebApiManager.Instance.MiniGameLevelList2
            (
                (WebApiManager.MiniGameLevelList2Response res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Stored regardless of responseCode, so check isSuccess before trusting its
                // contents; on a null response the previous value remains.
                this.isMiniGameLevelList2Response        = webApiManagerRespons;
            }
        }
        //============================================================================================================
        public IEnumerator MiniGamePatternList(int miniGameLevel)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniGamePatternListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // The request is scoped by miniGameLevel, and the full response is kept in
            // isMiniGamePatternListResponse.
            yield return WebApiManager.Instance.MiniGamePatternList
            (
                miniGameLevel,
                (WebApiManager.MiniGamePatternListResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Overwritten on any non-null response, including a non-zero responseCode; a null
                // response leaves the earlier one in place.
                this.isMiniGamePatternListResponse = webApiManagerRespons;
            }
        }
        //============================================================================================================
        /// <summary>
        /// User ã®ãæç¬
        /// </summary>
        public IEnumerator MiniGamePackList(int miniGamePattren)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniGamePackListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            yield return WebApiManager.Instance.MiniGamePackList
            (
                miniGamePattren,
                (WebApiManager.MiniGamePackListResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;

                // Logs the entry count of the response's miniGameList, e.g. "MiniGamePackList 12"
                // for twelve entries.
                Debug.Log("MiniGamePackList " + webApiManagerRespons.miniGameList.Count.ToString());

                // Kept whole so callers read the pack list from isMiniGamePackListResponse after
                // the coroutine ends.
                this.isMiniGamePackListResponse = webApiManagerRespons;

            }
        }
        //------------------------------------------------------------------------------------------------------------
        public IEnumerator MiniGameStart(int miniGameId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniGameStartResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            yield return WebApiManager.Instance.MiniGameStart
            (
                miniGameId,
                (WebApiManager.MiniGameStartResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Unlike the list calls, PlayData.MiniGameStart is written only on responseCode 0,
                // so a rejected start leaves the previous start data in place.
                if (this.isSuccess)
                {
                    PlayData.Instance.MiniGameStart = webApiManagerRespons.minigameStart;
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// MiniGameStart2
        /// </summary>
        public IEnumerator MiniGameStart2(int packid)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            WebApiManager.MiniGameStart2Response webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // Same flow as MiniGameStart but keyed by packid and sent through MiniGameStart2; both
            // write PlayData.MiniGameStart, so whichever call finished last decides its value.
            yield return WebApiManager.Instance.MiniGameStart2
            (
                packid,
                (WebApiManager.MiniGameStart2Response res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                if (this.isSuccess)
                {
                    PlayData.Instance.MiniGameStart = webApiManagerRespons.minigameStart;
                }
            }
        }
        //============================================================================================================
        public IEnumerator MiniGameEnd(int miniGameId, int score, int timeUp = 0)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }

            // The TTS counter request is awaited first; the speech count is cleared only when its
            // success callback fires, and a failure is swallowed, so the end request below is sent
            // either way.
            yield return WebApiManager.Instance.AzureTTSCounter
            (
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) => {
                AzureSpeechServiceManager.ClearCount();
            },
                (WebApiManager.Error error) => {  }
            );

            WebApiManager.MiniGameEndResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            // Reset after the counter call, so isSuccess reflects only the MiniGameEnd request,
            // not the counter.
            this.isSuccess = false;
            // timeUp defaults to 0 and is forwarded along with the id and score.
            yield return WebApiManager.Instance.MiniGameEnd
            (
                miniGameId,
                score,
                timeUp,
                (WebApiManager.MiniGameEndResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // The experience backups are copied before ResponseDataToPlayData applies the new
                // userInfo, so bkNowExp and bkExpMax hold the values PlayData had before this
                // response.
                PlayData.Instance.PlayGameInfo.bkNowExp = PlayData.Instance.isExp;
                PlayData.Instance.PlayGameInfo.bkExpMax = PlayData.Instance.isExpMax;
                // These writes happen whenever a response exists, including a non-zero
                // responseCode, unlike MiniGameStart.
                PlayData.Instance.MiniGameEnd = webApiManagerRespons.miniGameEnd;
                // Only exactly 1 counts as a time-up: timeUp 0 gives false, 1 gives true, and any
                // other value such as 2 gives false.
                PlayData.Instance.MiniGameEnd.isTimeUp = timeUp == 1;

                // Runs last, so the user info is applied after the end result and the exp backups
                // are in place.
                PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.miniGameEnd.userInfo);
            }
        }
        //============================================================================================================
        public IEnumerator MiniGameRetire(int miniGameId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }




            // Same counter step as in MiniGameEnd: awaited, clearing the count on success and
            // ignoring failure before the retire request goes out.
            yield return WebApiManager.Instance.AzureTTSCounter
            (
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) => {
                AzureSpeechServiceManager.ClearCount();
            },
                (WebApiManager.Error error) => {}
            );


            WebApiManager.MiniGameRetireResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            yield return WebApiManager.Instance.MiniGameRetire
            (
                miniGameId,
                (WebApiManager.MiniGameRetireResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // Retire stores no end result; it only sets isSuccess and applies responseUserInfo
                // to PlayData.
                PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.responseUserInfo);
            }
        }
        //============================================================================================================
        public IEnumerator MiniGameEndORG()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }
            #region AzureSpeechData.txt
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {

                }
            );
            #endregion
            WebApiManager.OrganizationGameEndResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // The organization end takes its inputs from PlayData (isAffiliationID,
            // isTeachingMaterialsID, ORGEndRequest), so those must be filled before starting this
            // coroutine.
            yield return WebApiManager.Instance.OrganizationGameEnd
            (
                PlayData.Instance.isAffiliationID,
                PlayData.Instance.isTeachingMaterialsID,
                PlayData.Instance.ORGEndRequest,
                (WebApiManager.OrganizationGameEndResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                // The result goes into PlayData.StudyEnd rather than MiniGameEnd, and no user info
                // is applied here.
                PlayData.Instance.StudyEnd = webApiManagerRespons.studyEnd;
            }
        }
        //------------------------------------------------------------------------------------------------------------
        public IEnumerator MiniGameEnd2ORG()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }
            #region AzureSpeechData.txt
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {

                }
            );
            #endregion
            WebApiManager.OrganizationGameEnd2Response webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // Same flow as MiniGameEndORG but through OrganizationGameEnd2 and its response type;
            // both write PlayData.StudyEnd.
            yield return WebApiManager.Instance.OrganizationGameEnd2
            (
                PlayData.Instance.isAffiliationID,
                PlayData.Instance.isTeachingMaterialsID,
                PlayData.Instance.ORGEndRequest,
                (WebApiManager.OrganizationGameEnd2Response res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                PlayData.Instance.StudyEnd = webApiManagerRespons.studyEnd;
            }
        }
        //============================================================================================================
        public IEnumerator MiniGameEnd2(int score)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield break;
            }
            #region AzureSpeechData.txt
            yield return WebApiManager.Instance.AzureTTSCounter(
                (WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    AzureSpeechServiceManager.ClearCount();
                },
                (WebApiManager.Error error) =>
                {

                }
            );
            #endregion
            WebApiManager.MiniGameEnd2Response webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            this.isSuccess = false;
            // Sends PlayData.ORGEndRequest together with the score passed in; ORGEndRequest must
            // be prepared before this coroutine starts.
            yield return WebApiManager.Instance.MiniGameEnd2
            (
                PlayData.Instance.ORGEndRequest,
                score,
                (WebApiManager.MiniGameEnd2Response res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );

            if (webApiManagerRespons != null)
            {
                this.isSuccess = webApiManagerRespons.responseCode == 0;
                PlayData.Instance.PlayGameInfo.bkNowExp = PlayData.Instance.isExp;
                PlayData.Instance.PlayGameInfo.bkExpMax = PlayData.Instance.isExpMax;
                // Unlike MiniGameEnd, isTimeUp is not set here, so the stored miniGameEnd keeps
                // whatever the response object carries.
                PlayData.Instance.MiniGameEnd = webApiManagerRespons.miniGameEnd;
                PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.miniGameEnd.userInfo);
            }
        }
        //============================================================================================================

        public List<MiniGameInfo> miniGameLevelList = new List<MiniGameInfo>();
        /// <summary>
        /// Outcome of the most recent request: true only when a response arrived with responseCode
        /// 0; shared by every coroutine in this component.
        /// </summary>
        public bool isSuccess;
        /// <summary>
        /// Last non-null response from MiniGameLevelList2; null until that call has received one.
        /// </summary>
        public WebApiManager.MiniGameLevelList2Response isMiniGameLevelList2Response;
        /// <summary>
        /// Last non-null response from MiniGamePatternList; null until that call has received one.
        /// </summary>
        public WebApiManager.MiniGamePatternListResponse isMiniGamePatternListResponse;
        /// <summary>
        /// Last non-null response from MiniGamePackList; null until that call has received one.
        /// </summary>
        public WebApiManager.MiniGamePackListResponse isMiniGamePackListResponse;
    }
}
