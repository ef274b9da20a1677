/*
 * Wraps three mission Web API calls as coroutines that a caller yields on and then inspects
 * through isSuccess and the public lists. Each call resets isSuccess to false and waits for the
 * matching WebApiManager coroutine. Results are captured through callbacks. Success requires a
 * response object whose responseCode is 0. The list call replaces the daily and achievement lists,
 * while the two reward calls pass the returned user info into PlayData.
 */
using Project.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home {

    public class MissionApiData : MonoBehaviour
    {
        /// <summary>
        /// These start empty and are replaced only on a successful MissionList. A failed call
        /// leaves the previous lists in place.
        /// </summary>
        public List<WebApiManager.MissionListResponse.DailyList> dailyLists = new List<WebApiManager.MissionListResponse.DailyList>();
        public List<WebApiManager.MissionListResponse.AchieveList> achieveLists = new List<WebApiManager.MissionListResponse.AchieveList>();

        /// <summary>
        /// One flag is shared by all three calls. Read it right after yielding on a call and before
        /// starting another, or the next call's reset will overwrite it.
        /// </summary>
        public bool isSuccess;

        public System.Collections.IEnumerator MissionList()
        {
            WebApiManager.MissionListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            isSuccess = false;
            yield return WebApiManager.Instance.MissionList(((res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }), ((error) =>
            {
                webApiManagerError = error;
            }));

            // When only the error callback fired, no response exists and isSuccess stays false
            // from the reset above.
            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;

                if (isSuccess)
                {
                    // The lists are swapped for the response's own list objects rather than merged
                    // into the existing ones.
                    dailyLists = webApiManagerRespons.dailyLists;
                    achieveLists = webApiManagerRespons.achievementLists;
                }
            }
        }

        /// <summary>
        /// The daily reward request sends the mission number, the mission id and the reward token
        /// that MissionList supplied for that daily entry.
        /// </summary>
        public System.Collections.IEnumerator MissionReward(int dailyMissionId, int missionId, string rewardToken)
        {
            WebApiManager.MissionRewardResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            isSuccess = false;
            yield return WebApiManager.Instance.MissionReward(dailyMissionId, missionId, rewardToken ,((res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }), ((error) =>
            {
                webApiManagerError = error;
            }));

            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;

                if (isSuccess)
                {
                    // On success the player data is refreshed from the returned user info, so
                    // point or item totals follow the reward.
                    PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.responseUserInfo);
                }
            }
        }

        /// <summary>
        /// The achievement reward needs only the achievement id. It has the same success rule and
        /// PlayData update as MissionReward.
        /// </summary>
        public System.Collections.IEnumerator AchieveReward(int achieveId)
        {
            WebApiManager.AchieveRewardResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            isSuccess = false;
            yield return WebApiManager.Instance.AchieveReward(achieveId, ((res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }), ((error) =>
            {
                webApiManagerError = error;
            }));

            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;

                if (isSuccess)
                {
                    PlayData.Instance.ResponseDataToPlayData(webApiManagerRespons.responseUserInfo);
                }
            }
        }
    }
}
