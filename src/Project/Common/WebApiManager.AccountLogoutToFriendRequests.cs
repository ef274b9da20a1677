/*
 * Every coroutine here calls one server endpoint: it packs its arguments into an object array,
 * serializes that to a JSON array with LitJson, and yields on Connect with the endpoint path
 * appended to g_ServerUri. Connect's completion lambda stores the ApiResult and ApiConnection in
 * locals, and after the yield each method turns the ApiResult into a typed response with that
 * type's ParseResult and hands both to the caller's callback. Several calls first run InitReqCnt,
 * and some show a generic error popup when the server reports success but parsing gives null. All
 * of them must be run as Unity coroutines, because the callbacks only fire after Connect has
 * finished.
 */
using UnityEngine;
using System.Collections;
using BestHTTP.JSON;
using BestHTTP.JSON.LitJson;
using BestHTTP;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Project.Common
{
	public partial class WebApiManager : MonoBehaviour
	{
		/// <summary>
		/// Logs out with no parameters and passes the parsed response and connection to result once
		/// Connect has finished.
		/// </summary>
		public IEnumerator AccountLogout(System.Action<AccountLogoutResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// An empty array serializes to the JSON text "[]", so the request still carries a
			// body.
			var reqParams = new object[]{  };
			// Both locals are filled only inside Connect's completion lambda. If that lambda never
			// runs, they stay null and ParseResult receives null.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/account/logout", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// Parsing happens after the yield, so the lambda has already run by the time apiResult
			// is read.
			var response = AccountLogoutResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}
		
		/// <summary>
		/// This overload is for callers that need no response data. It makes sure a session exists
		/// before sending the logout request, then calls success with no arguments.
		/// </summary>
		public IEnumerator AccountLogout(System.Action success, System.Action<Error> errorHandler = null)
		{
			// seeionId切れていた場合の再ログイン処理
			if(string.IsNullOrEmpty(PlayData.Instance.SessionId) == true)
			{
				// The organization code and login id are copied from PlayData before the login
				// call and passed into it.
				var OrgCode = PlayData.Instance.OrganizationCode;
				var LoginId = PlayData.Instance.LoginId;
				// The nested coroutine is yielded, so the logout request below is not sent until
				// AccountLogin has finished.
				yield return AccountLogin(
					LoginId
					, ""
					, ""
					, OrgCode
					, false
					, true
					);
			}

			// From here on, the request is the same as in the first overload.
			var reqParams = new object[]{  };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The header flags are the same as the other overload's; the ninth is false in both.
			yield return Connect(g_ServerUri + "/api/account/logout", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// The parsed response is not passed on. success is called once Connect has finished,
			// whatever apiResult holds.
			var response = AccountLogoutResponse.ParseResult(apiResult);
			if(success != null) success();
		}

		
		/// <summary>
		/// Sends the new password as a one-element array, for example "secret" becomes ["secret"].
		/// </summary>
		public IEnumerator AccountPassword(string password, System.Action<AccountPasswordResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ password };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The last flag is true here, unlike in both AccountLogout overloads.
			yield return Connect(g_ServerUri + "/api/account/change_password", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AccountPasswordResponse.ParseResult(apiResult);
			// The popup is shown only when the server reported success and ParseResult still gave
			// null. A failed request skips it and goes straight to the callback.
			if (apiResult != null && apiResult.isSuccess == true && response == null)
			{
				// The popup is yielded, so the caller's callback runs only after it has finished,
				// and it still receives the null response.
				yield return ShowErrorPopup(ERROR_UNKNOWN, "");
			}
			if (result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Registers an account and reports the result as an AccountLoginResponse, which the caller
		/// handles in the same way as a login.
		/// </summary>
		public IEnumerator AccountRegist(int inAppVersion, int inDataVersion, string inPushToken, string pw, int termNum, System.Action<AccountLoginResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// InitReqCnt is called before Connect here, as it is in AuthContinue, AuthLogin,
			// AuthMigrateChk, AuthStart and AccountDeleteApi.
			InitReqCnt();
			// The array is positional. The JSON keeps this order, so if you reorder the items,
			// each value lands in a different slot of the request.
			var reqParams = new object[]{ inAppVersion, inDataVersion, inPushToken, pw, termNum };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The third and fourth flags are false here, as in AuthLogin, AuthMigrateChk,
			// AuthMigration and AuthStart.
			yield return Connect(g_ServerUri + "/api/account/regist", JsonMapper.ToJson(reqParams), true, true, false, false, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// This is parsed with AccountRegistResponse but passed where an AccountLoginResponse
			// is expected. That only compiles if the parse result converts implicitly to that
			// type.
			var response = AccountRegistResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Sends one command string to the admin command endpoint and returns the parsed response.
		/// </summary>
		public IEnumerator AdmincmdCheat(string inCommand, System.Action<AdmincmdCheatResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inCommand };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/admincmd/cheat", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AdmincmdCheatResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Reports the end of an AI talk session. The method combines current play state from
		/// PlayData with the evaluation data in request and the given classroom and material ids.
		/// </summary>
		public IEnumerator AiTalkGameEnd(int classRoomId, int materialId, AiTalkGameEndApiRequest request, System.Action<AiTalkGameEndResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// isOrgCase is cast to int before serializing, so it goes out as a number. PlayGameId
			// comes from PlayData rather than from the caller, so it must be set before this runs.
			var reqParams = new object[]{ (int)PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.PlayGameId, request.nEvaluation, request.nJudgement, request.lpt, request.phoneameList, classRoomId, materialId };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/organization/chatgpt_end", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AiTalkGameEndResponse.ParseResult(apiResult);
			// As in AccountPassword, a successful reply that cannot be parsed gets the
			// unknown-error popup, and then result receives null.
			if (apiResult != null && apiResult.isSuccess == true && response == null)
			{
				yield return ShowErrorPopup(ERROR_UNKNOWN, "");
			}
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Deletes the account of the current PlayData.UserCode. Unlike the other methods, it does
		/// not parse a response, and it reports success only through the completion callback.
		/// </summary>
		public IEnumerator AccountDeleteApi(Action _deleteComplateCallback, Action<Error> _deleteErrorCallback)
		{
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// InitReqCnt is reached through the Instance property rather than called on this
			// object directly.
			Instance.InitReqCnt();
			var reqParams = new object[] { PlayData.Instance.UserCode };
			// The error callback is wrapped in a plain Action<Error> lambda instead of an
			// ErrorHandler, so Connect is given a different handler type here.
			yield return Connect(g_ServerUri + "/api/auth/delete_account", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new Action<Error>(x => _deleteErrorCallback(x)));

			// The completion callback runs only when a result arrived and isSuccess is true. If
			// apiResult is null or unsuccessful, neither callback is called here.
			if (apiResult != null && apiResult.isSuccess)
			{
				_deleteComplateCallback();
			}
		}
		
		/// <summary>
		/// Sends the agreed version number, for example version 3 goes out as the body "[3]".
		/// </summary>
		public IEnumerator AuthAgree(int inVersion, System.Action<AuthAgreeResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inVersion };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/agreement", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthAgreeResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Resumes with an existing login id plus app version, data version and push token, in that
		/// positional order.
		/// </summary>
		public IEnumerator AuthContinue(string inLoginId, int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthContinueResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			var reqParams = new object[]{ inLoginId, inAppVersion, inDataVersion, inPushToken };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Only the third flag is false here, whereas AuthLogin sends both the third and fourth
			// flags as false.
			yield return Connect(g_ServerUri + "/api/auth/continue", JsonMapper.ToJson(reqParams), true, true, false, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthContinueResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Same parameters as AuthContinue, but sent to the login endpoint and parsed as
		/// AuthLoginResponse.
		/// </summary>
		public IEnumerator AuthLogin(string inLoginId, int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthLoginResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			var reqParams = new object[]{ inLoginId, inAppVersion, inDataVersion, inPushToken };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/login", JsonMapper.ToJson(reqParams), true, true, false, false, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthLoginResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}
		
		/// <summary>
		/// Checks a user code and password pair against the migrate check endpoint, before
		/// AuthMigration is called with the same two values.
		/// </summary>
		public IEnumerator AuthMigrateChk(string inUserCode, string inPassWord, System.Action<AuthMigrateChkResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			var reqParams = new object[]{ inUserCode, inPassWord };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/migrate_chk", JsonMapper.ToJson(reqParams), true, true, false, false, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthMigrateChkResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Unlike AuthMigrateChk, this method does not call InitReqCnt before connecting.
		/// </summary>
		public IEnumerator AuthMigration(string inUserCode, string inPassWord, System.Action<AuthMigrationResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inUserCode, inPassWord };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/migration", JsonMapper.ToJson(reqParams), true, true, false, false, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthMigrationResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Sends the name as the only element, with all flags true.
		/// </summary>
		public IEnumerator AuthRegist(string inName, System.Action<AuthRegistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inName };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/regist", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthRegistResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Here reqParams is built before InitReqCnt. The two steps do not depend on each other, so
		/// either order sends the same body.
		/// </summary>
		public IEnumerator AuthStart(int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthStartResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inAppVersion, inDataVersion, inPushToken };
			InitReqCnt();
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/auth/start", JsonMapper.ToJson(reqParams), true, true, false, false, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AuthStartResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Asks the server for a token with an empty body. The result is parsed as
		/// BillingMicrosoftStoreTokenResponse, whose name differs from this method's.
		/// </summary>
		public IEnumerator BillingAzureAdToken(System.Action<BillingMicrosoftStoreTokenResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{  };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/billing/make_azuread_token", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = BillingMicrosoftStoreTokenResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Fetches the billing list with an empty body and returns the parsed response.
		/// </summary>
		public IEnumerator BillingList(System.Action<BillingListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{  };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/billing/list", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = BillingListResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// The Android purchase sends both the receipt and its signature, in that order.
		/// </summary>
		public IEnumerator BillingPurchaseAndroid(string inReceipt, string inSignature, System.Action<BillingPurchaseAndroidResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inReceipt, inSignature };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/billing/purchase_android", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = BillingPurchaseAndroidResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// The iOS purchase sends only the receipt string.
		/// </summary>
		public IEnumerator BillingPurchaseiOS(string inReceipt, System.Action<BillingPurchaseiOSResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inReceipt };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/billing/purchase_ios", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = BillingPurchaseiOSResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Same shape as the iOS purchase, but sent to the Microsoft endpoint and parsed with its
		/// own response type.
		/// </summary>
		public IEnumerator BillingPurchaseMicrosoftStore(string inReceipt, System.Action<BillingPurchaseMicrosoftStoreResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inReceipt };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/billing/purchase_microsoft", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = BillingPurchaseMicrosoftStoreResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Sends the genre number as the only element of the array.
		/// </summary>
		public IEnumerator CollaborationCollabolist(int inGenre, System.Action<CollaborationCollabolistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ inGenre };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/collaboration/collabo_list", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = CollaborationCollabolistResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// PlayGameId from PlayData goes first, followed by the fields of request in a fixed order.
		/// Moving any of them shifts every later position in the JSON array.
		/// </summary>
		public IEnumerator CollaborationEnd(QuestEndRequest request, System.Action<CollaborationEndResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ PlayData.Instance.PlayGameId, request.lpt, request.skipPart, request.pronunciation, request.impression, request.fluency, request.talkScore, request.phonemeList, request.errorList };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/collaboration/end", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = CollaborationEndResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Sends id, lpt, retirePart and failedList from the retire request, in that order.
		/// </summary>
		public IEnumerator CollaborationRetire(RetireRequest collaborationRetire, System.Action<CollaborationRetireResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ collaborationRetire.id, collaborationRetire.lpt, collaborationRetire.retirePart, collaborationRetire.failedList};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/collaboration/retire", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = CollaborationRetireResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Starts a collaboration play for the given quest id.
		/// </summary>
		public IEnumerator CollaborationStart(int questId, System.Action<CollaborationStartResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ questId };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/collaboration/start", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = CollaborationStartResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Lists topics for one collaboration id. An unparseable but successful reply shows the
		/// unknown-error popup before the callback.
		/// </summary>
		public IEnumerator CollaborationTopiclist(int collaboId, System.Action<CollaborationTopiclistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ collaboId };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/collaboration/topic_list", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = CollaborationTopiclistResponse.ParseResult(apiResult);
			if (apiResult != null && apiResult.isSuccess == true && response == null)
			{
				yield return ShowErrorPopup(ERROR_UNKNOWN, "");
			}
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Reports the usage counts from AzureSpeechServiceManager to the server, but only when
		/// both counts are nonzero.
		/// </summary>
		public IEnumerator AzureTTSCounter(System.Action<AzureTTSCounterResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// Either count being zero skips the call. For example, ConnectCount 3 with
			// WordNumCount 0 sends nothing. The counts are compared as floats.
			if (
				(AzureSpeechServiceManager.ConnectCount == 0f) || 
				(AzureSpeechServiceManager.WordNumCount == 0f)
				)
			{
				Debug.Log("AzureTTSの不正利用検知用：AzureTTS未使用なので通信スキップ");
				Debug.Log($"AzureTTSの不正利用検知用：----------------------");
				// yield break ends the coroutine before Connect, so result is never called on this
				// path and the caller gets no callback.
				yield break;
			}

			Debug.Log("AzureTTSの不正利用検知用：通信回数数合計：" + AzureSpeechServiceManager.ConnectCount);
			Debug.Log("AzureTTSの不正利用検知用：文字数合計：" + AzureSpeechServiceManager.WordNumCount);
			// Both totals are sent as a two-element array, connection count first and word count
			// second.
			var reqParams = new object[]{ AzureSpeechServiceManager.ConnectCount, AzureSpeechServiceManager.WordNumCount  };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/organization/azuretts_counter", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = AzureTTSCounterResponse.ParseResult(apiResult);
			// Same unknown-error popup check as the other methods that have one.
			if (apiResult != null && apiResult.isSuccess == true && response == null)
			{
				yield return ShowErrorPopup(ERROR_UNKNOWN, "");
			}
			if(result != null) result(response, apiConnection);
			// The closing separator is logged after the callback, so any log output from the
			// callback appears between it and the totals above.
			Debug.Log($"AzureTTSの不正利用検知用：----------------------");
		}

		/// <summary>
		/// Sends one activity id to the friend endpoint and returns the parsed response.
		/// </summary>
		public IEnumerator FriendIine(int activityId, System.Action<FriendIineResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ activityId };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/friend/iine", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = FriendIineResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

		/// <summary>
		/// Sends the user code of another player as the only element of the array.
		/// </summary>
		public IEnumerator FriendInput(string usercode, System.Action<FriendInputResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			var reqParams = new object[]{ usercode };
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(g_ServerUri + "/api/friend/input", JsonMapper.ToJson(reqParams), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			var response = FriendInputResponse.ParseResult(apiResult);
			if(result != null) result(response, apiConnection);
		}

	}
}
