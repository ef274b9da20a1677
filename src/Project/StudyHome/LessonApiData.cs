/*
 * Wraps the lesson start and end web calls for a study session. LessonStart applies speech
 * settings and requests organization start with the affiliation and teaching-material ids from
 * PlayData. On a zero response code it keeps the response and copies its feature flags into
 * PlayData, plus the ticket counts for AITALK content. LessonEnd first reports the text-to-speech
 * counter, then requests organization end and keeps its response and studyEnd on success. Finally
 * it sends the voice recognition setting if it differs from the Temp value. Callers read the
 * response fields after the coroutine finishes, and null means the call did not succeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Project.Common;
using Project.Home;

namespace Project.StudyHome
{
    public class LessonApiData : MonoBehaviour
    {
        /// <summary> 機能設定アピクラス </summary>
        private SettingApiData isSettingApiData;
        /// <summary> 授業開始イベント </summary>
        public WebApiManager.OrganizationStartResponse isOrganizationStartResponse = null;
        /// <summary> 授業終了イベント </summary>
        public WebApiManager.OrganizationEndResponse isOrganizationEndResponse = null;

        /// <summary>
        /// 授業開始Web通信
        /// </summary>
        /// <param name="contentCase">コンテンツ種別</param>
        /// <param name="contentID">コンテンツID</param>
        /// <returns></returns>
        public IEnumerator LessonStart(int contentCase, int contentID)
        {
            // Called before the request, so it runs whether or not the start call succeeds.
            AzureSpeechServiceManager.SetSetting();

            // Cleared first so a failed call leaves null rather than the previous lesson's
            // response.
            isOrganizationStartResponse = null;

            WebApiManager.OrganizationStartResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            // The callbacks only copy the response or error into locals, and the yield waits for
            // the request coroutine to finish before they are checked below.
            yield return WebApiManager.Instance.OrganizationStart(contentCase,
                                                                    contentID,
                                                                    PlayData.Instance.isAffiliationID,
                                                                    PlayData.Instance.isTeachingMaterialsID,
                                                                    ((WebApiManager.OrganizationStartResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                    {
                                                                        webApiManagerRespons = res;
                                                                        apiConnection = apiRet;
                                                                    }),
                                                                    ((WebApiManager.Error error) =>
                                                                    {
                                                                        webApiManagerError = error;
                                                                    }));

            // Success needs a non-null response with responseCode 0; in any other case the field
            // stays null and PlayData is not updated.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0)
            {
                isOrganizationStartResponse = webApiManagerRespons;
                PlayData.Instance.isisChildCheckEnabled = webApiManagerRespons.isKJE;
                PlayData.Instance.isMicBoostEnabled = webApiManagerRespons.isMicBoost;
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = webApiManagerRespons.isVoiceRecognition;
                // Ticket counts and the eternal flag are taken only for AITALK content, judged by
                // the current game's isOrgCase rather than the contentCase argument.
                if(PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                {
                    PlayData.Instance.remainingTicket = webApiManagerRespons.remainingTicket;
                    PlayData.Instance.exTicket = webApiManagerRespons.exRemainingTicket;
                    PlayData.Instance.isEternal = webApiManagerRespons.eternalFlag;
                }
                PlayData.Instance.IsUseWhisper = webApiManagerRespons.isWhisper;
            }
        }

        /// <summary>
        /// 授業終了Web通信
        /// </summary>
        /// <returns></returns>
        public IEnumerator LessonEnd()
        {
            // The TTS counter is reported before the end request. The local count is cleared only
            // in its success callback, and its error callback does nothing, so the end request
            // still runs after a failure.
            yield return WebApiManager.Instance.AzureTTSCounter(
                                                                    ((WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                    {
                                                                        AzureSpeechServiceManager.ClearCount();
                                                                    }),
                                                                    ((WebApiManager.Error error) =>
                                                                    {
                                                                    }));
            // As in LessonStart, cleared so a failed end call leaves null.
            isOrganizationEndResponse = null;

            WebApiManager.OrganizationEndResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            yield return WebApiManager.Instance.OrganizationEnd(PlayData.Instance.isAffiliationID,
                                                                    PlayData.Instance.isTeachingMaterialsID,
                                                                    PlayData.Instance.ORGEndRequest,
                                                                    ((WebApiManager.OrganizationEndResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                    {
                                                                        webApiManagerRespons = res;
                                                                        apiConnection = apiRet;
                                                                    }),
                                                                    ((WebApiManager.Error error) =>
                                                                    {
                                                                        webApiManagerError = error;
                                                                    }));

            // On failure PlayData.StudyEnd keeps whatever value it had before.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0)
            {
                isOrganizationEndResponse = webApiManagerRespons;
                PlayData.Instance.StudyEnd = webApiManagerRespons.studyEnd;
            }

            // A new SettingApiData component is added to this GameObject on each LessonEnd call.
            isSettingApiData = gameObject.AddComponent<SettingApiData>();
            // The setting is sent only when the current value differs from the Temp copy, as 1 for
            // enabled and 0 otherwise; for example, current true against Temp false sends 1.
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled
                != PlayData.Instance.isVoiceRecognitionSwitchingEnabledTemp)
            {
                yield return isSettingApiData.SettingVoice(
                    PlayData.Instance.isVoiceRecognitionSwitchingEnabled == true ? 1 : 0);
            }
        }
    }
}
