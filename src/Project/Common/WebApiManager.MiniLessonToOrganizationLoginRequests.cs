using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using LitJson = BestHTTP.JSON.LitJson;

//*** サーバー通信管理
namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
//--------------------------------------------------------------------------------------
// ミニレッスン
//--------------------------------------------------------------------------------------
        /// <summary>
        /// ミニレッスン一覧取得　
        /// </summary>
        public IEnumerator MiniLessonList(Action<MiniLessonListResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // An empty object array serializes to an empty JSON array, so this list request
            // carries no parameters in its body.
            var Sendmessage = new object[] {  };
            // Both locals start as null and are filled only through the Connect callback, so they
            // stay null if that callback never runs.
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // Yielding Connect makes the coroutine resume only after the request has finished. The
            // lambda copies the raw result and the connection into the locals, and the caller's
            // errorHandler reaches Connect wrapped in ErrorHandler.
            yield return Connect(g_ServerUri + "/api/training/advice_list", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            // ParseResult converts the raw result into the typed response, and a null from it is
            // how a failed or malformed reply appears in the checks below.
            var response = MiniLessonListResponse.ParseResult(webApiManagerRespons);

            // This separates a reported success whose body could not be parsed from an ordinary
            // failure. Only when isSuccess is true and parsing gave null is the generic popup
            // shown.
            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                // The coroutine waits for the popup before it continues, so the callback runs only
                // after the popup step.
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }
            // With no callback the method ends here, although the request has already been sent
            // and any popup shown. Otherwise the callback receives the parsed response, which may
            // be null, together with the connection.
            if (result == null) yield break;
            result(response, apiConnection);
        }
        
        /// <summary>
        /// ミニレッスン リタイア
        /// </summary>
        /// <param name="miniLessonRetire"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator MiniLessonRetire( RetireRequest miniLessonRetire, Action<MiniLessonRetireResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The body is a JSON array, so the receiving side can tell the values apart only by
            // position: id, then retirePart, then failedList. Reordering the elements would change
            // which value lands in which slot.
            var Sendmessage = new object[] { miniLessonRetire.id, miniLessonRetire.retirePart, miniLessonRetire.failedList };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/training/advice_retire", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            // Unlike the list call, no ERROR_UNKNOWN popup is raised here, so a null parse result
            // goes straight to the callback.
            var response = MiniLessonRetireResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }

        /// <summary>
        /// ミニレッスン開始
        /// </summary>
        /// <param name="lessonId">ミニレッスンID</param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator MiniLessonStart( int lessonId, Action<MiniLessonStartResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The lesson ID is the only element, so an ID of 12 is sent as the body [12].
            var Sendmessage = new object[] { lessonId };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/training/advice_start", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = MiniLessonStartResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }

//--------------------------------------------------------------------------------------
// アチーブ・ミッション
//--------------------------------------------------------------------------------------
        /// <summary>
        /// アチーブ達成報酬取得
        /// </summary>
        /// <param name="achieveId">アチーブメントID</param>
        public IEnumerator AchieveReward(int achieveId, Action<AchieveRewardResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The achievement ID is the only element of the array body.
            var Sendmessage = new object[] { achieveId };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/mission/a_reward", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            // No popup is raised for a successful reply that does not parse, so the caller has to
            // handle a null response.
            var response = AchieveRewardResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }

        /// <summary>
        /// デイリー達成度取得
        /// </summary>
        public IEnumerator MissionList(Action<MissionListResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // No parameters are sent, and the body is an empty JSON array.
            var Sendmessage = new object[] {  };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/mission/list", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = MissionListResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }

        /// <summary>
        /// ミッション報酬取得
        /// </summary>
        /// <param name="dailyMissionNo">本日の配信No</param>
        /// <param name="missionId">ミッションID</param>
        /// <param name="rewardToken">リワードトークン</param>

        public IEnumerator MissionReward(int dailyMissionNo, int missionId, string rewardToken, Action<MissionRewardResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The order is fixed as dailyMissionNo, missionId, rewardToken, and the positions must
            // match what the endpoint reads.
            var Sendmessage = new object[] { dailyMissionNo, missionId, rewardToken };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/mission/m_reward", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            // As with the other mission calls, an unparsable reply reaches the callback as null
            // without a popup.
            var response = MissionRewardResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }


//--------------------------------------------------------------------------------------
// お知らせ
//--------------------------------------------------------------------------------------
        /// <summary>
        /// お知らせ一覧
        /// </summary>
        public IEnumerator NoticeList( int inPage, Action<NoticeListResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            var Sendmessage = new object[] {  };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/notice/list", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            // A null response is passed to the callback without an error popup.
            var response = NoticeListResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }


//--------------------------------------------------------------------------------------
// QRコード・塾確認
//--------------------------------------------------------------------------------------
        /// <summary>
        /// QRコードチェック
        /// </summary>
        /// <param name="loginId">ログインID（この段階では未認証）</param>
	    /// <param name="affiliationCode">塾コード</param>
        public IEnumerator OrganizationCheckQRCode(string loginId, string affiliationCode, Action<OrganizationCheckQRCodeResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // InitReqCnt runs before the request is built, as it does in the confirm, settings,
            // login and withdrawal calls in this file.
            InitReqCnt();

            // loginId goes first and affiliationCode second in the array body.
            var Sendmessage = new object[] { loginId, affiliationCode};
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // Sent without the session and user headers. The parsed response carries the outcome.
            yield return Connect(g_ServerUri + "/api/organization/check_qrcode", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationCheckQRCodeResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response,apiConnection);
        }

        /// <summary>
        /// 塾チェック・確認
        /// </summary>
        /// <param name="organizationCode">塾コード</param>
	    /// <param name="affiliationCode">所属コード</param>
        /// <param name="loginId">先生ログインID</param>
        public IEnumerator OrganizationConfirm(string organizationCode, string affiliationCode, string loginId, Action<OrganizationConfirmResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            InitReqCnt();

            // The order is organizationCode, affiliationCode, loginId, and OrganizationConfirm2
            // sends the same three values in the same order.
            var Sendmessage = new object[] { organizationCode, affiliationCode, loginId};
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // The third and fourth Connect flags are false here, as in the QR code check, rather
            // than true as in the lesson and mission calls.
            yield return Connect(g_ServerUri + "/api/organization/confirm", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationConfirmResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response,apiConnection);
        }

	/// <summary>
        /// 塾チェック・確認2
        /// </summary>
        /// <param name="organizationCode">塾コード</param>
	/// <param name="affiliationCode">所属コード</param>
        /// <param name="loginId">先生ログインID</param>
        public IEnumerator OrganizationConfirm2(string organizationCode, string affiliationCode, string loginId, Action<OrganizationConfirm2Response,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Same reset and headers as OrganizationConfirm. Only the endpoint and response type
            // differ.
            InitReqCnt();

            var Sendmessage = new object[] { organizationCode, affiliationCode, loginId};
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/organization/confirm2", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationConfirm2Response.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response,apiConnection);
        }

//--------------------------------------------------------------------------------------
// レッスン終了
//--------------------------------------------------------------------------------------
        /// <summary>
        /// レッスン終了
        /// </summary>
        /// \param inIsOrgCase	教室個別フラグ
        /// \param inOrgClassId 授業コード
        /// \param inSkipPart	スキップ検知回数
        /// \param inPronunciation	発音評価
        /// \param inImpression	印象評価
        /// \param inFluency	流暢さ評価
        /// \param inTalkScore	発話スコア
        /// \param inAnswerCnts	問題正解数
        /// \param inNotAnswerList	正解意見リスト（Array型）
        /// \param inPhonemeList
        /// \param inErrorList
        /// \param inQuesttionList	各問題ごとの結果データ
        /// \param inLpt	語句発音検知時間
        /// \param outSkipPart	来月スキップ検知回数
        /// \param outAverage	各項目の平均値
        /// \param outTalkRank	先月発話数順位
        /// \param outPronunciationAverage	全体平均：発音
        /// \param outImpressionAverage	全体平均：印象
        /// \param outFluencyAverage	全体平均：流暢さ
        /// \param outTalkAverage	全体平均：発話スコア
        public IEnumerator OrganizationEnd(int classRoomId, int materialId, ORGEndRequest request,
            Action<OrganizationEndResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The first two elements come from the PlayData singleton, not from the request:
            // isOrgCase cast to int, then the current PlayGameId. The lesson results follow in a
            // fixed order and classRoomId and materialId go last, so these positions must stay
            // aligned with what the endpoint reads.
            var Sendmessage = new object[] { (
            int) PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.PlayGameId, request.skipPart,
                request.pronunciation, request.impression, request.fluency, request.talkScore, request.answerCnts,
                request.notAnswerList, request.phonemeList, request.errorList, request.questtionList, request.lpt,
                classRoomId, materialId};
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // This call sets all seven flags to true, unlike the organization check calls, which
            // set the third and fourth to false.
            yield return Connect(g_ServerUri + "/api/organization/end", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationEndResponse.ParseResult(webApiManagerRespons);
            // A successful call whose reply does not parse shows ERROR_UNKNOWN, and the callback
            // then receives the null response.
            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }
            if (result == null) yield break;
            result(response,apiConnection);
        }

//--------------------------------------------------------------------------------------
// 設定
//--------------------------------------------------------------------------------------
        /// <summary>
        /// 環境設定
        /// </summary>
        public IEnumerator OrganizationEnv(Action<OrganizationEnvResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Settings are fetched with a fresh request counter and without the session and user
            // headers.
            InitReqCnt();

            // No parameters are sent, and the body is an empty array.
            var Sendmessage = new object[] {  };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/organization/env", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationEnvResponse.ParseResult(webApiManagerRespons);

            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }
            
            if (result == null) yield break;
            result(response,apiConnection);
        }

       
    //--------------------------------------------------------------------------------------
    // キャラ選択
    //--------------------------------------------------------------------------------------
        /// <summary>
        /// 所属お気に入りリスト取得
        /// </summary>
        /// <param name="favoriteCharacter">お気に入りやする：1、しない：0</param>
        public IEnumerator GetFavoriteCharacterList(int favoriteCharacter, Action<OrganizationFavoriteCharacterListResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // favoriteCharacter is sent unchanged as the only element, so a value of 1 gives the
            // body [1].
            var Sendmessage = new object[] { favoriteCharacter };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // A reply that does not parse reaches the callback as null, without a popup.
            yield return Connect(g_ServerUri + "/api/organization/favorite_character_list", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationFavoriteCharacterListResponse.ParseResult(webApiManagerRespons);
            if (result == null) yield break;
            result(response, apiConnection);
        }

    //--------------------------------------------------------------------------------------
    // 教室ゲームレッスン終了
    //--------------------------------------------------------------------------------------

        /// <summary>
        /// ゲームレッスン終了
        /// </summary>
        /// \param inIsOrgCase	教室個別フラグ
        /// \param inOrgClassId 授業コード
        /// \param inNoruma		のるまステージ
        /// \param inMinigameList2		遊びの習慣 全体
        /// \param outSkipPart	来月スキップ検知回数
        /// \param outAverage	各項目の平均値
        /// \param outTalkRank	先月発話数順位
        /// \param outPronunciationAverage	全体平均：発音
        /// \param outImpressionAverage	全体平均：印象
        /// \param outFluencyAverage	全体平均：流暢さ
        /// \param outTalkAverage	全体平均：発話スコア

        public IEnumerator OrganizationGameEnd(int classRoomId, int materialId, ORGEndRequest request,
            Action<OrganizationGameEndResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The leading pair taken from PlayData is the same as in OrganizationEnd. Noruma and
            // minigameList2 follow, with classRoomId and materialId last.
            var Sendmessage = new object[] { (
                    int) PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.PlayGameId, request.Noruma,
                request.minigameList2, classRoomId, materialId };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/organization/gameend", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationGameEndResponse.ParseResult(webApiManagerRespons);

            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }
            if (result == null) yield break;
            result(response,apiConnection);
        }

        /// <summary>
        /// This differs from OrganizationGameEnd in the endpoint, the response type and one extra
        /// element. minigameTotalTime sits between Noruma and minigameList2, so every later
        /// position shifts by one.
        /// </summary>
        public IEnumerator OrganizationGameEnd2(int classRoomId, int materialId, ORGEndRequest request,
            Action<OrganizationGameEnd2Response,ApiConnection> result, Action<Error> errorHandler = null)
        {
            var Sendmessage = new object[] { (
                    int) PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.PlayGameId, request.Noruma,
                request.minigameTotalTime, request.minigameList2, classRoomId, materialId };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            yield return Connect(g_ServerUri + "/api/organization/gameend2", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationGameEnd2Response.ParseResult(webApiManagerRespons);

            // An unparsable successful reply shows ERROR_UNKNOWN, and the coroutine waits for the
            // popup before it calls back.
            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }
            if (result == null) yield break;
            result(response,apiConnection);
        }

	//--------------------------------------------------------------------------------------
	// 塾機能	-教室ダウンロードレッスン-
	//--------------------------------------------------------------------------------------
        /// <summary>
        /// 教室ダウンロードレッスン一覧取得
        /// </summary>
        public IEnumerator OrganizationLessonList(int inAffiliationID, int classRoomId, int materialId, Action<OrganizationLessonListResponse,ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The affiliation ID, classroom ID and material ID are sent in that order.
            var Sendmessage = new object[] { inAffiliationID, classRoomId, materialId };
            var webApiManagerRespons = (ApiResult)null;
            var apiConnection = (ApiConnection)null;
            // The raw result is kept alongside the parsed response so the check below can tell a
            // success with an unreadable body from a failed call.
            yield return Connect(g_ServerUri + "/api/material/lesson_list", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret,apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
            var response = OrganizationLessonListResponse.ParseResult(webApiManagerRespons);

            if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "");
            }

            if (result == null) yield break;
            result(response, apiConnection);
        }

	//--------------------------------------------------------------------------------------
    // ログイン機能	-教室-

    /// <summary>
    /// ログイン
    /// </summary>
    /// \param inApkVer	現在の端末のアプリケーションバージョン
    /// \param inLoginId 保護者／先生のID
    /// \param outAccountId	ログインID
    /// \param outLoginStatus	ログインステータス
    /// \param outNickname	ニックネーム
    /// \param outNewVerFlg	新バージョンフラグ

    #nullable enable
    public IEnumerator OrganizationLogin(string organizationCode, string loginId, int inAppVersion, int inDataVersion, string inPushToken,
        Action<OrganizationLoginResponse?,ApiConnection> result, Action<Error> errorHandler = null) {
        // InitReqCnt runs first, as in the other organization login and withdrawal calls.
        InitReqCnt();
        // The body order is organizationCode, loginId, app version, data version, push token.
        // OrganizationLogin2 keeps the same order in its first five slots.
        var Sendmessage = new object[] { organizationCode, loginId, inAppVersion, inDataVersion, inPushToken };
        var webApiManagerRespons = (ApiResult)null;
        var apiConnection = (ApiConnection)null;
        // Login is sent without the session and user headers; the caller reads the outcome from
        // the parsed response or the error callback.
        yield return Connect(g_ServerUri + "/api/organization/login", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret, apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
        var response = OrganizationLoginResponse.ParseResult(webApiManagerRespons);

        if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
        {
            yield return ShowErrorPopup(ERROR_UNKNOWN, "");
        }
        // Without a callback the method returns before the device ID is stored.
        // PlayData.Instance.DeviceID is therefore updated only when result is non-null and the
        // response parsed.
        if (result == null) yield break;
        if (response != null) {
            // The server-issued devId is copied into PlayData before the callback runs, so the
            // callback already sees the new value.
            PlayData.Instance.DeviceID = response.devId;
        }
        result(response,apiConnection);
    }
    #nullable restore

    /// <summary>
    /// 脱退通知
    /// </summary>
    #nullable enable
    public IEnumerator OrganizationDeleteNotify(string organizationCode, string loginId, int inAppVersion, int inDataVersion, string inPushToken,
        Action<OrganizationDeleteNotifyResponse?,ApiConnection> result, Action<Error> errorHandler = null) {
        InitReqCnt();
        // The body is the single-element array [loginId].
        var Sendmessage = new object[] { loginId };
        var webApiManagerRespons = (ApiResult)null;
        var apiConnection = (ApiConnection)null;
        // Unlike login, the withdrawal notice is sent with the session and user headers.
        yield return Connect(g_ServerUri + "/api/organization/delete_notify", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret, apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
        // The nullable annotation on the callback's response type signals that the callback can
        // receive null when the call fails or the reply does not parse.
        var response = OrganizationDeleteNotifyResponse.ParseResult(webApiManagerRespons);

        if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
        {
            yield return ShowErrorPopup(ERROR_UNKNOWN, "");
        }
        if (result == null) yield break;
        result(response, apiConnection);
    }
    #nullable restore

    /// <summary>
    /// ログイン
    /// </summary>
    /// \param inApkVer	現在の端末のアプリケーションバージョン
    /// \param inLoginId 保護者／先生のID
    /// \param outAccountId	ログインID
    /// \param outLoginStatus	ログインステータス
    /// \param outNickname	ニックネーム
    /// \param outNewVerFlg	新バージョンフラグ
    public IEnumerator OrganizationLoginSequence(string organizationCode, string loginId, UnityEngine.Events.UnityAction storeAction, UnityEngine.Events.UnityAction<string>  isErrorAction)
    {
        // isRetry is written by the first attempt's error callback and read after that attempt
        // completes, so at most two login attempts run.
        bool isRetry = false;
        // StartCoroutine runs SendOrganizationLogin as its own coroutine, and yielding it suspends
        // this one until the attempt has finished, including any update prompt or withdrawal
        // handling.
        yield return StartCoroutine(SendOrganizationLogin(organizationCode, loginId,storeAction, (string errorcode) =>
        {
            // Error code -232 is held back from isErrorAction and causes one retry, while any
            // other code is forwarded at once and no retry follows. For example, -232 on both
            // attempts reports the second -232 to the caller.
            if (errorcode.Equals("-232"))
            {
                isRetry = true;
            }
            else
            {
                isErrorAction.Invoke(errorcode);
            }
        }));

        if (isRetry)
        {
            // The second attempt forwards every error code, including -232, so the sequence never
            // loops.
            yield return StartCoroutine(SendOrganizationLogin(organizationCode, loginId, storeAction, (string errorcode) =>
            {
                isErrorAction.Invoke(errorcode);
            }));
        }
    }

    /// <summary>
    /// Runs one organization login and applies its outcome: on success, an optional new-version
    /// prompt and saving the response; on error -11991, the withdrawal path. Results come back
    /// through the three locals that the OrganizationLogin callbacks fill.
    /// </summary>
    private IEnumerator SendOrganizationLogin(string organizationCode, string loginId, UnityEngine.Events.UnityAction storeAction,UnityEngine.Events.UnityAction<string> isErrorAction)
    {
        WebApiManager.OrganizationLoginResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;
        // The app version, data version and push token are read from PlayData just before the
        // request is sent.
        int ver = PlayData.GetAppVersion();
        var dataVer = PlayData.Instance.DataVersion;
        var pushToken = PlayData.GetPushToken();
        // Yielding the IEnumerator returned by Instance.OrganizationLogin runs it as a nested
        // coroutine. Because a result callback is supplied, a parsed devId is stored in PlayData
        // during that call.
        yield return Instance.OrganizationLogin(organizationCode, loginId, ver, dataVer, pushToken,
            (OrganizationLoginResponse res, ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
            (error) => webApiManagerError = error);

        // The response and the error are checked independently, so if both were set, both blocks
        // would run in turn.
        if (webApiManagerRespons != null)
        {
            Solvitra_PopupController solvitra;
            // A nonzero newVerFlg makes the user answer the update prompt before the response is
            // saved and this coroutine continues.
            if (webApiManagerRespons.newVerFlg != 0)
            {
                // This waits for any running fade to end before starting FadeIn, then waits for
                // FadeIn to finish, so the popup opens on a settled screen.
                while (FadeManager.IsFade())
                {
                    yield return null;
                }

                FadeManager.FadeIn();

                while (FadeManager.IsFade())
                {
                    yield return null;
                }
                // retButton is set by whichever popup button is pressed, and the loop below polls
                // it.
                bool retButton = false;
                // The Solvitra flag chooses the popup style. In both styles, either button sets
                // retButton. Only the Solvitra cancel path also releases its popup here.
                if (PlayData.Instance.IsSolvitraFlag){
                    solvitra = PopupManager.GetSolvitra_OkCancelSmallBluePopup().GetComponent<Solvitra_PopupController>();
                    // The OK label is set before DataRepair fills in the title, the message and
                    // the two button callbacks.
                    solvitra.SetOkButtonName("ストアへ");
                    solvitra.DataRepair("アップデート", "", "新しいバージョンがあります。\nアップデートしてください。",
                            () => {
                                retButton = true;
                                // retButton is set before storeAction runs, and the wait loop sees
                                // it at its next frame check.
                                storeAction.Invoke();
                            },
                            () => { retButton = true; PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall(); },
                            null, null);                    
                }else{
                    PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().StorePopup(
                        () => {
                          retButton = true;
                          storeAction.Invoke();
                        }
                        , () => { retButton = true; }
                    );
                }
                
                

                // This polls once per frame until either button sets retButton. There is no
                // timeout, so the coroutine stays here until the user chooses.
                do
                {
                    yield return null;
                } while (!retButton);

                // FadeOut is started without waiting for it to end.
                FadeManager.FadeOut();
            }

            // The response is saved in PlayData whether or not the update prompt appeared; when it
            // did appear, saving happens only after the prompt is closed.
            PlayData.Instance.isOrganizationLoginResponse = webApiManagerRespons;
        }

        if (webApiManagerError != null)
        {
            // Error -11991 leads to a withdrawal notice instead of being forwarded. The error
            // object is kept in errorTMP because webApiManagerError is reset and reused for the
            // notice call's own error.
            if (webApiManagerError.errorCode.Equals("-11991"))
            {
                WebApiManager.Error errorTMP = webApiManagerError;
                WebApiManager.OrganizationDeleteNotifyResponse webApiManagerRespons2 = null;
                apiConnection = null;
                webApiManagerError = null;
                ver = PlayData.GetAppVersion();
                dataVer = PlayData.Instance.DataVersion;
                pushToken = PlayData.GetPushToken();
                // The notice sends the login ID stored in PlayData, not the loginId argument of
                // this method.
                yield return Instance.OrganizationDeleteNotify(organizationCode, PlayData.Instance.LoginId, ver, dataVer, pushToken,
                    (OrganizationDeleteNotifyResponse res, ApiConnection apiRet) => { webApiManagerRespons2 = res; apiConnection = apiRet; },
                    (error) => webApiManagerError = error);

                // If the notice fails, only the notice's error code is forwarded, and the saved
                // login state is left as it was.
                if (webApiManagerError != null)
                {
                    isErrorAction.Invoke(webApiManagerError.errorCode);
                }
                else
                {
                    // After a successful notice, the saved organization, login, user, purchase and
                    // QR login fields in PlayData are reset, isStoreNo is set to 1, and the
                    // account type becomes None.
                    PlayData.Instance.OrganizationCode = "";
                    if (string.IsNullOrEmpty(PlayData.Instance.LoginId))
                    {
                        PlayData.Instance.LoginStatus = false;
                    }
                    PlayData.Instance.isStoreNo = 1;
                    PlayData.Instance.LoginId = "";
                    PlayData.Instance.LoginStatus = false;
                    PlayData.Instance.UserCode = "";
                    PlayData.Instance.OrganizationCode = "";
                    PlayData.Instance.isIAP = false;
                    PlayData.Instance.isIAPInitRun = false;
                    PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
                    PlayData.Instance.isIAPSignature = "";
                    PlayData.Instance.isIAPPayload = "";
                    PlayData.Instance.isQRCodeLoginID = "";
                    PlayData.Instance.GeneralModeControlFlag = false;
                    PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
                    // The original -11991 error is shown marked with ClientBehavior.Title, and
                    // isErrorAction is not called on this path.
                    errorTMP.isClientBehavior = WebApiManager.Error.ClientBehavior.Title;
                    yield return ShowErrorPopup(errorTMP, "");
                }
            }
            else
            {
                // Codes other than -11991 go straight to isErrorAction. When called from
                // OrganizationLoginSequence, this is where -232 is caught for the retry.
                isErrorAction.Invoke(webApiManagerError.errorCode);
            }
        }
    }

    /// <summary>
    /// 先生ログイン
    /// </summary>
    /// <returns></returns>
    public IEnumerator OrganizationLogin2(string loginId, int inAppVersion, int inDataVersion, string inPushToken, string inPassWord, Action<OrganizationLoginResponse2,ApiConnection> result, Action<Error> errorHandler = null)
    {
        InitReqCnt();

        // The first slot is an empty string in the position where OrganizationLogin sends the
        // organization code, and the password is appended as the sixth element.
        var Sendmessage = new object[] { "", loginId, inAppVersion, inDataVersion, inPushToken, inPassWord };
        var webApiManagerRespons = (ApiResult)null;
        var apiConnection = (ApiConnection)null;
        // The request is sent with the third and fourth flags false, like OrganizationLogin.
        yield return Connect(g_ServerUri + "/api/organization/login2", LitJson.JsonMapper.ToJson(Sendmessage), true, true, false, false, true, true, true, (ret, apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
        var response = OrganizationLoginResponse2.ParseResult(webApiManagerRespons);

        if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
        {
            yield return ShowErrorPopup(ERROR_UNKNOWN, "");
        }
        if (result == null) yield break;
        // As in OrganizationLogin, devId is stored only when a callback was given and the response
        // parsed.
        if (response != null)
        {
            PlayData.Instance.DeviceID = response.devId;
        }
        result(response, apiConnection);
    }

    /// <summary>
    /// 脱退通知
    /// </summary>
    public IEnumerator OrganizationDeleteNotify2(string organizationCode, string loginId, int inAppVersion, int inDataVersion, string inPushToken, 
        Action<OrganizationDeleteNotifyResponse2,ApiConnection> result, Action<Error> errorHandler = null)
    {
        InitReqCnt();

        var Sendmessage = new object[] { loginId };
        var webApiManagerRespons = (ApiResult)null;
        var apiConnection = (ApiConnection)null;
        // This uses the same endpoint, flags and single-element body as OrganizationDeleteNotify,
        // and only the response type differs.
        yield return Connect(g_ServerUri + "/api/organization/delete_notify", LitJson.JsonMapper.ToJson(Sendmessage), true, true, true, true, true, true, true, (ret, apiRet) => { webApiManagerRespons = ret; apiConnection = apiRet; }, errorHandler: new ErrorHandler(errorHandler));
        var response = OrganizationDeleteNotifyResponse2.ParseResult(webApiManagerRespons);

        if ((webApiManagerRespons != null) && (webApiManagerRespons.isSuccess) && (response == null))
        {
            yield return ShowErrorPopup(ERROR_UNKNOWN, "");
        }
        if (result == null) yield break;
        result(response, apiConnection);
    }

    /// <summary>
    /// 先生ログイン	-教室-
    /// </summary>
    public IEnumerator OrganizationLoginSequence2(string loginId, UnityEngine.Events.UnityAction storeAction, UnityEngine.Events.UnityAction<string> isErrorAction)
    {
        // This follows the same two-attempt rule as OrganizationLoginSequence, built on
        // SendOrganizationLogin2 with only a login ID. A -232 on the first attempt causes one more
        // try, and any other code, or any code on the second try, reaches isErrorAction.
        bool isRetry = false;
        yield return StartCoroutine(SendOrganizationLogin2(loginId, storeAction, (string errorcode) =>
        {
            if (errorcode.Equals("-232"))
            {
                isRetry = true;
            }
            else
            {
                isErrorAction.Invoke(errorcode);
            }
        }));

        if (isRetry)
        {
            yield return StartCoroutine(SendOrganizationLogin2(loginId, storeAction, (string errorcode) =>
            {
                isErrorAction.Invoke(errorcode);
            }));
        }
    }

    }
}
