/*
 * Runs the role-play server calls as Unity coroutines and keeps their results on this component.
 * Unlike QuestApiData, no method checks the debug connection flag, so each one always sends its
 * request. Each method clears isSuccess and yields on a WebApiManager request whose callbacks
 * write into locals. When a response object came back, it sets isSuccess from the response code
 * and copies the payload into a list or into PlayData. RoleplayEnd and RoleplayRetire first send
 * the TTS counter request. isSuccess is shared by all methods and shows the outcome of the last
 * call that finished.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    public class RoleplayApiData : MonoBehaviour
    {
        /// <summary>
        /// API 取得成功判定
        /// </summary>
        public bool isSuccess = false;

        /// <summary>
        /// カテゴリーリスト
        /// </summary>
        public List<CategoryInfo> categoryList = new List<CategoryInfo>();

        /// <summary>
        /// サブカテゴリーリスト
        /// </summary>
        public List<SubCategoryInfo> subCategoryList = new List<SubCategoryInfo>();

        /// <summary>
        /// ロールプレイトピックリスト
        /// </summary>
        public List<RoleplayTopicInfo> roleplayTopicList = new List<RoleplayTopicInfo>();

        /// <summary>
        /// ロールプレイ カテゴリーリスト
        /// </summary>
        public IEnumerator GetCategoryList()
        {
            /* Request */

            /* Request Parameter */

            /* Response */
            WebApiManager.RoleplayCategorylistResponse roleplayCategorylistResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // There is no debug early return, so this reset always runs before the request.
            isSuccess = false;

            // This request takes no parameter; the callbacks fill the locals checked below.
            yield return WebApiManager.Instance.RoleplayCategoryList(
                            (res, _ret) =>
                            {
                                roleplayCategorylistResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (roleplayCategorylistResponse != null)
            {
                // The category list is replaced below even when the code is not IS_OK; only
                // isSuccess tells the two apart.
                isSuccess = roleplayCategorylistResponse.responseCode == WebApiManager.ERROR.IS_OK;

                // Clear then AddRange, so only this response's categories remain; AddRange throws
                // ArgumentNullException if categoryLists is null.
                categoryList.Clear();
                categoryList.AddRange(roleplayCategorylistResponse.categoryLists);
            }

            /* API 結果エラー */
            else if (error != null)
            {
                /* エラーレスポンス内容 */
                string failureApi = error.failureApi;
                // On the error path these values stay in locals, so isSuccess stays false and
                // categoryList keeps its old content.
                WebApiManager.ERROR responseCode = error.responseCode; ;
                string responseMessage = error.responseMessage;

                /* API 接続情報 ( statusCode 等 ) */
                apiRet = error.apiConnection;
            }
        }

        /// <summary>
        /// ロールプレイ サブカテゴリーリスト
        /// </summary>
        public IEnumerator GetSubCategoryList(int categoryId)
        {
            /* Request */

            /* Request Parameter */

            /* Response */
            WebApiManager.RoleplaySubCategorylistResponse roleplaySubCategorylistResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag reflects only this subcategory request.
            isSuccess = false;

            // categoryId chooses the category whose subcategories are requested.
            yield return WebApiManager.Instance.RoleplaySubCategoryList(
                            categoryId,
                            (res, _ret) =>
                            {
                                roleplaySubCategorylistResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (roleplaySubCategorylistResponse != null)
            {
                // As with categories, a response with any code replaces subCategoryList.
                isSuccess = roleplaySubCategorylistResponse.responseCode == WebApiManager.ERROR.IS_OK;

                // The old subcategories are dropped before the new ones are added.
                subCategoryList.Clear();
                subCategoryList.AddRange(roleplaySubCategorylistResponse.subCategoryLists);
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
        /// ロールプレイトピック一覧
        /// </summary>
        /// <param name="subCategoryId"></param>
        public IEnumerator GetTopicList(int subCategoryId)
        {
            /* Request */

            /* Request Parameter */

            /* Response */
            WebApiManager.RoleplayTopiclistResponse roleplayTopicListResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag reflects only this topic request.
            isSuccess = false;

            // The topics are requested for one subcategory, not for a category.
            yield return WebApiManager.Instance.RoleplayTopicList(
                            subCategoryId,
                            (res, _ret) =>
                            {
                                roleplayTopicListResponse = res;
                                apiRet = _ret;
                            },
                            (_error) =>
                            {
                                error = _error;
                            }
                            );

            /* API 結果成功 */
            if (roleplayTopicListResponse != null)
            {
                // A response with any code replaces roleplayTopicList; only IS_OK sets isSuccess.
                isSuccess = roleplayTopicListResponse.responseCode == WebApiManager.ERROR.IS_OK;

                roleplayTopicList.Clear();
                roleplayTopicList.AddRange(roleplayTopicListResponse.roleplayTopicLists);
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
        /// ロールプレイ始め
        /// </summary>
        public IEnumerator RoleplayStart(int rolePlayId)
        {
            /* Request */

            /* Request Parameter */
            // ロールプレイID

            /* Response */
            WebApiManager.RoleplayStartResponse startResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The flag is cleared so that a failed start does not read as success.
            isSuccess = false;

            // rolePlayId identifies the role play being started.
            yield return WebApiManager.Instance.RoleplayStart(
                            rolePlayId,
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
                // As in QuestApiData.QuestStart, the server's isKJE value is written into PlayData
                // whenever a response object exists.
                isSuccess = startResponse.responseCode == WebApiManager.ERROR.IS_OK;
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
        /// ロールプレイ 学習記録
        /// </summary>
        public IEnumerator RoleplayEnd()
        {

			/* AzureTTS カウンターAPI */
			/* API 結果成功 */
			/* API 結果エラー */
			yield return WebApiManager.Instance.AzureTTSCounter(
				(res, _ret) =>
				{
					// The counter request is sent first. A success clears the local count, and the
					// empty error handler lets the record call go ahead anyway.
					AzureSpeechServiceManager.ClearCount();
				},
				(_error) =>
				{
				}
				);


			/* Request */
			/* Request Parameter */
			// 項目名				データ内容					必須	備考
			// rolePlayId			ロールプレイID				必須		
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
			WebApiManager.RoleplayEndResponse endResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The reset comes after the counter call, so the flag describes only the RoleplayEnd
            // request.
            isSuccess = false;

            // The body is taken from PlayData.Instance.RolePlayEndRequest, which must already hold
            // the fields listed above.
            yield return WebApiManager.Instance.RoleplayEnd(
                            PlayData.Instance.RolePlayEndRequest,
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
                // A response stores studyEnd in PlayData and copies its userInfo there; if
                // studyEnd is null, the user info line throws NullReferenceException.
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
        /// ロールプレイ 中断音声記録
        /// </summary>
        public IEnumerator RoleplayRetire(RetireRequest retire)
        {
			/* AzureTTS カウンターAPI */
			/* API 結果成功 */
			/* API 結果エラー */
			yield return WebApiManager.Instance.AzureTTSCounter(
				(res, _ret) =>
				{
					// As in RoleplayEnd, the counter is cleared only on that call's success, and a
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
			WebApiManager.RoleplayRetireResponse retireResponse = null;

            /* API 接続情報 ( statusCode 等 ) */
            WebApiManager.ApiConnection apiRet = null;

            /* エラー内容 */
            WebApiManager.Error error = null;

            // The reset comes after the counter call, so the flag reflects only the retire
            // request.
            isSuccess = false;

            // The caller supplies the RetireRequest body; RoleplayEnd instead reads its body from
            // PlayData.
            yield return WebApiManager.Instance.RoleplayRetire(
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
                // A response object triggers the user info copy whatever its code; only IS_OK sets
                // isSuccess.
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
