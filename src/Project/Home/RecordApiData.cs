/*
 * Holds the grade summary and play history fetched through WebApiManager, and provides coroutines
 * that fill these public fields for other controllers to read. Each coroutine clears isSuccess,
 * yields on its request, then copies data from the response. Because both coroutines share
 * isSuccess, it reflects whichever request finished last.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// レコードのApiデータ
    /// </summary>
    public class RecordApiData : MonoBehaviour
    {
        public bool isSuccess;
        public Grade gradeData = new Grade();
        public string historyDate = string.Empty;
        public List<History> isHistoryDatas = new List<History>();

        /// <summary>
        /// グレード
        /// </summary>
        public IEnumerator GetGrade()
        {
            WebApiManager.RecordGradeResponse response = null;
            WebApiManager.ApiConnection con = null;
            WebApiManager.Error error = null;

            // Cleared first, so a missing response leaves the call reported as failed.
            isSuccess = false;
            yield return WebApiManager.Instance.RecordGrade(
                (res, apiRet) =>
                {
                    response = res;
                    con = apiRet;
                },
                (err) =>
                {
                    error = err;
                });

            if (response != null)
            {
                // A response code of 0 counts as success, and only then is gradeData replaced, so
                // a failure keeps the previous grade.
                isSuccess = response.responseCode == 0;

                if (isSuccess)
                {
                    gradeData = response.gradeData;
                }
            }
        }

        /// <summary>
        /// 履歴
        /// </summary>
        public IEnumerator GetHistory(int inDaysAgo)
        {
            WebApiManager.RecordHistoryResponse response = null;
            WebApiManager.ApiConnection con = null;
            WebApiManager.Error error = null;

            isSuccess = false;
            yield return WebApiManager.Instance.RecordHistory(
                inDaysAgo,
                (res, apiRet) =>
                {
                    response = res;
                    con = apiRet;
                },
                (err) =>
                {
                    error = err;
                });

            if (response != null)
            {
                // Unlike GetGrade, the date and list are copied whenever a response arrived, even
                // if responseCode is not 0.
                isSuccess = response.responseCode == 0;
                this.historyDate = response.date;
                this.isHistoryDatas = response.historyList;
            }
        }
    }
}
