/*
 * Fetches the unit list and the lesson list for the study home screen through WebApiManager, using
 * affiliation, organization and teaching-material ids from PlayData. Each coroutine clears its
 * public result field, then waits for the request. It stores the response only when it is non-null
 * with responseCode 0. Callers yield on the coroutine and then treat a null field as failure. The
 * two methods share no state besides PlayData and can run independently.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Project.Common;


namespace Project.StudyHome
{
    public class StudyHomeApiController : MonoBehaviour
    {
        /// <summary> 単元名一覧のWeb通信結果 </summary>
        public WebApiManager.OrganizationUnitListResponse isOrganizationUnitListResponse = null;
        /// <summary> レッスン一覧のWeb通信結果 </summary>
        public WebApiManager.OrganizationLessonListResponse isOrganizationLessonListResponse = null;


        /// <summary>
        /// 単元名一覧Web通信
        /// </summary>
        public IEnumerator UnitList()
        {
            // Reset before the request so a stale list is not read after a failed call.
            isOrganizationUnitListResponse = null;

            WebApiManager.OrganizationUnitListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            // The second argument is a fixed 0. The callbacks only capture the response or error
            // into locals, which are checked after the yield.
            yield return WebApiManager.Instance.OrganizationUnitList2(PlayData.Instance.isAffiliationID,
                                                                        0,
                                                                        PlayData.Instance.isOrganizationID,
                                                                        ((WebApiManager.OrganizationUnitListResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                        {
                                                                            webApiManagerRespons = res;
                                                                            apiConnection = apiRet;
                                                                        }),
                                                                        ((WebApiManager.Error error) =>
                                                                        {
                                                                            webApiManagerError = error;
                                                                        }));

            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0)
            {
                isOrganizationUnitListResponse = webApiManagerRespons;
            }
        }

        /// <summary>
        /// レッスン一覧Web通信
        /// </summary>
        public IEnumerator LessonList(int unitId, int classroomID = 0, int materialId = 0)
        {
            // Cleared for the same reason as in UnitList.
            isOrganizationLessonListResponse = null;

            WebApiManager.OrganizationLessonListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            // Only unitId comes from the caller here; the affiliation and teaching-material ids
            // are read from PlayData.
            yield return WebApiManager.Instance.OrganizationLessonList(unitId,
                                                                        PlayData.Instance.isAffiliationID,
                                                                        PlayData.Instance.isTeachingMaterialsID,
                                                                        ((WebApiManager.OrganizationLessonListResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                        {
                                                                            webApiManagerRespons = res;
                                                                            apiConnection = apiRet;
                                                                        }),
                                                                        ((WebApiManager.Error error) =>
                                                                        {
                                                                            webApiManagerError = error;
                                                                        }));

            // A missing response or a non-zero responseCode leaves the field null, the same
            // outcome as a network error.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0)
            {
                isOrganizationLessonListResponse = webApiManagerRespons;
            }
        }
    }
}
