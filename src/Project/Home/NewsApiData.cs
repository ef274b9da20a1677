/*
 * Fetches one page of notices into newsList, keeping only those this user should see, and tracks
 * page numbers and the last-seen notice id. A notice is kept when the account type is None or its
 * group-student flag is 1, and it has no end date or one not yet passed. Notices at or above
 * PlayData's LastNoticeID are marked new. LastNoticeID is then moved past the first notice in the
 * response. In connection-debug mode the list is cleared and one frame passes with no request.
 */
using Project.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home {

    public class NewsApiData : MonoBehaviour
    {
        public List<News> newsList = new List<News>();
        /// <summary>
        /// Holds the page to request and is overwritten by the page number the server reports.
        /// </summary>
        public int isPageNo = 1;
        public int isMaxPageNo;

        public bool isSuccess;

        public System.Collections.IEnumerator NoticeList()
        {
            // The list is cleared before the request, so a failed call leaves it empty.
            newsList.Clear();

            // This path does not reset isSuccess, so the value from the last real request remains.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                WebApiManager.NoticeListResponse webApiManagerRespons = null;
                WebApiManager.ApiConnection apiConnection = null;
                WebApiManager.Error webApiManagerError = null;
                isSuccess = false;
                yield return WebApiManager.Instance.NoticeList(isPageNo, ((res, apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                }), ((error) =>
                {
                    webApiManagerError = error;
                }));

                if (webApiManagerRespons != null)
                {
                    // The page numbers and notices are read whenever a response exists, even when
                    // responseCode is not 0.
                    isSuccess = webApiManagerRespons.responseCode == 0;

                    isPageNo = webApiManagerRespons.pageNo;
                    isMaxPageNo = webApiManagerRespons.maxPage;

                    foreach (WebApiManager.NoticeListResponse.NoticeList data in webApiManagerRespons.noticeLists)
                    {
                        if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()) ||
                            data.groupStudentNoticeFlg == 1)
                        {
                            // 日付を見て、掲載されてなかったら読み込まない
                            if (data.endDate != null)
                            {
                                // endDate is null when a notice has no end. Otherwise it is
                                // converted to local time and compared with the device clock.
                                DateTime isEndData = ToolSystem.Utility.GetLocalDateTime((long)data.endDate);
                                if (DateTime.Now > isEndData)
                                {
                                    continue;
                                }
                            }          
                            News news = new News();
                            news.newsTitle = data.title;
                            news.newsType = data.type;
                            news.newsText = data.body;
                            // For example, with LastNoticeID 40, notice 42 is new and notice 39 is
                            // not.
                            if (data.noticeId >= PlayData.Instance.LastNoticeID)
                            {
                                news.isNew = true;
                            }
                            else
                            {
                                news.isNew = false;
                            }

                            DateTime time = ToolSystem.Utility.GetLocalDateTime((long)data.postingStartDate);
                            news.updateDate = time.ToString("yyyy/MM/dd HH:mm:ss");

                            newsList.Add(news);
                        }
                    }

                    // The id only moves forward, and an equal id also advances it. For example, a
                    // first notice id of 42 with LastNoticeID 40 sets it to 43, so that notice is
                    // no longer new on the next fetch.
                    if (webApiManagerRespons.noticeLists.Count != 0 && PlayData.Instance.LastNoticeID <= webApiManagerRespons.noticeLists[0].noticeId)
                    {
                        PlayData.Instance.LastNoticeID = webApiManagerRespons.noticeLists[0].noticeId + 1;
                    }
                }
            }
        }
    }
}
