/*
 * Runs the three study map requests as coroutines and leaves their results in public fields for
 * the caller to read when the coroutine ends. Each request first clears isSuccess, waits on
 * WebApiManager, and then sets isSuccess from the response code. Only a successful medium or small
 * response replaces the current list and stores that same list under its key, so earlier
 * selections can be shown again from the dictionaries.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// 学習マップ（大・中・小項目）の通信。結果は公開フィールドに入り、中・小項目は選択キーごとにキャッシュする
    /// </summary>
    public class StudyMapApiData : MonoBehaviour
    {
        /// <summary>
        /// Shared by all three requests and reset at the start of each, so it only describes the
        /// request that ran last.
        /// </summary>
        public bool isSuccess = false;
        /// <summary>大項目を一度取得したか（以後は通信しない）</summary>
        public bool isGetMajor = false;

        public int questClearRate;
        public int storyClearRate;
        public int trainingClearRate;
        public int specialClearRate;

        public List<StudyChartMediumItem> mediumItemList = new List<StudyChartMediumItem>();
        public List<StudyChartSmallItem> smallItemList = new List<StudyChartSmallItem>();
        /// <summary>中項目: contents の文字列 → 一覧</summary>
        public Dictionary<string, List<StudyChartMediumItem>> mediumStackDict = new Dictionary<string, List<StudyChartMediumItem>>();
        /// <summary>小項目: contents + subContents の文字列 → 一覧</summary>
        public Dictionary<string, List<StudyChartSmallItem>> smallStackDict = new Dictionary<string, List<StudyChartSmallItem>>();
        /// <summary>選んだ中項目の履歴（戻るボタンで一つ前の親に戻る）</summary>
        public List<int> mediumHistory = new List<int>();

        /// <summary>
        /// 大項目
        /// </summary>
        public IEnumerator Major()
        {
            WebApiManager.StudyMapMajorResponse response = null;
            WebApiManager.Error error = null;
            // Cleared first, so an error, a missing response or a non-OK code all leave it false.
            isSuccess = false;

            yield return WebApiManager.Instance.StudyMapMajor((res, ret) => response = res, (e) => error = e);

            if (response != null)
            {
                // A response with any other code leaves the rates and isGetMajor as they were.
                isSuccess = response.responseCode == WebApiManager.ERROR.IS_OK;
                if (isSuccess)
                {
                    isGetMajor = true;
                    questClearRate = response.questClearRate;
                    storyClearRate = response.storyClearRate;
                    trainingClearRate = response.trainingClearRate;
                    specialClearRate = response.specialClearRate;
                }
            }
            else if (error != null)
            {
                // Errors are only logged; the caller sees them through isSuccess staying false.
                Debug.Log("StudyMapMajor error: " + error.responseMessage);
            }
        }

        /// <summary>
        /// 中項目
        /// </summary>
        public IEnumerator Medium(int contentsId)
        {
            WebApiManager.StudyMapMediumResponse response = null;
            WebApiManager.Error error = null;
            isSuccess = false;

            yield return WebApiManager.Instance.StudyMapMedium(contentsId, (res, ret) => response = res, (e) => error = e);

            if (response != null)
            {
                isSuccess = response.responseCode == WebApiManager.ERROR.IS_OK;
                if (isSuccess)
                {
                    // The list field and the dictionary entry hold the same list object.
                    mediumItemList = response.mediumItemList;
                    // Keyed by the contents id as text, so 5 becomes "5"; a later success for the
                    // same id replaces the entry.
                    mediumStackDict[contentsId.ToString()] = mediumItemList;
                }
            }
            else if (error != null)
            {
                Debug.Log("StudyMapMedium error: " + error.responseMessage);
            }
        }

        /// <summary>
        /// 小項目
        /// </summary>
        public IEnumerator Small(int contentsId, int subContentsId)
        {
            WebApiManager.StudyMapSmallResponse response = null;
            WebApiManager.Error error = null;
            isSuccess = false;

            yield return WebApiManager.Instance.StudyMapSmall(contentsId, subContentsId, (res, ret) => response = res, (e) => error = e);

            if (response != null)
            {
                isSuccess = response.responseCode == WebApiManager.ERROR.IS_OK;
                if (isSuccess)
                {
                    smallItemList = response.smallItemList;
                    // The key joins both ids as text with no separator: contents 4 and
                    // sub-contents 7 give "47".
                    smallStackDict[contentsId.ToString() + subContentsId.ToString()] = smallItemList;
                }
            }
            else if (error != null)
            {
                Debug.Log("StudyMapSmall error: " + error.responseMessage);
            }
        }
    }
}
