/*
 * Turns HTTP responses into typed results and runs the request loop for the web API. ConnectAPI
 * builds headers, posts the body, waits, and wraps the finished request in an ApiResult. On
 * failure it chooses a retry, a popup or a scene change from the error's ClientBehavior and code,
 * then calls the caller's error handler, and it finally passes the last attempt's result to the
 * result callback. ApiResult parses the body as a JSON array whose element 0 is the response code,
 * and each response class's ParseResult reads the later elements by position. DESCBC wraps DES-CBC
 * encryption that takes its key and IV as strings.
 */
namespace Project.Common
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using BestHTTP.JSON.LitJson;
    using UnityEngine.Events;
    using System.Text;

    /// <summary>
    /// DLS2用WebApi処理.
    /// </summary>
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        /// These are the values the server sends in element 0 of the response array. ApiResult
        /// casts any integer to this enum, so codes with no named member, such as the -232 handled
        /// in ConnectAPI, still pass through as unnamed values.
        /// </summary>
        public enum ResponseCode
        {
            /// <summary>
            /// Only this value counts as success in ApiResult.isSuccess; every other code, positive
            /// ones included, produces an Error.
            /// </summary>
            SUCCESSFUL = 0,

            //  サーバ系
            ERROR_SERVER_MAINTENANCE = -1,      // サーバメンテナンス中: {0} 告知パラメータ
            ERROR_SERVER_ERROR = -2,            // サーバエラー

            //  セッション・認証系
            ERROR_SESSION_NOTFOUND = -10, // セッションが存在しません
            ERROR_SESSION_TIMEOUT = -11,            // セッションタイムアウト

            //  クライアントバージョン系
            ERROR_CL_APP_VERSION = -100,            // クライアントバージョンエラー
            ERROR_CL_DATA_VERSION = -101,           // アセットデータバージョン不一致
            ERROR_CL_APPLE_REVIEW = -102,           // Apple Review Mode エラー
            ERROR_CL_STAGING = -103,               // Staging から取得するように

            //  リクエスト系
            ERROR_REQUEST_NOTFOUND = -1000, // リクエストが見つからない
            ERROR_REQUEST_ILLEGAL = -1001,          // リクエストが不正

            //  DB系
            ERROR_DB_CONNECT_ERROR = -2000, // DBに接続できない
            ERROR_DB_SQL_ERROR = -2001,             // SQLエラー

            //  認証関連
            ERROR_AUTH_NGQORD = -10000,       // 禁止ワード
            ERROR_AUTH_NGWORD = -10000,       // 禁止ワード
            ERROR_AUTH_NGCHAR = -10001,       // 使用できない文字
            ERROR_AUTH_NOTFOUND = -10002,     // ユーザー情報が見つからない
            ERROR_AUTH_OVERLEN = -10003,      // 文字数オーバー
            ERROR_AUTH_BANNED = -10004,       // BANされているユーザー
            ERROR_AUTH_MIGRATION = -10005,    // データ移行が必要なユーザー

            //  ホーム関連
            ERROR_HOME_OVERLEN = -20000,    // ホーム文言が半角255文字/全角85文字オーバー
            ERROR_HOME_NGWORD = -20001,     // ホーム文言の禁止ワード
            ERROR_HOME_NGCHAR = -20002,     // ホーム文言に使用できない文字

            ERROR_PBOX_OVER_STACK = -21000, // プレゼントボックス上限超え
            ERROR_PBOX_EMPTY = -21001,      // プレゼントがありません

            ERROR_FRIEND_OVER_LIMIT = -30000,             // 友達登録上限超え
            ERROR_FRIEND_OVER_LIMIT_PTNR = -30001,      // 友達登録上限(パートナー枠含む)超え
            ERROR_FRIEND_CODE_NOT_FOUND = -30002,         // 友達コードが見つからない
            ERROR_FRIEND_CODE_ALREADY = -30003,             // すでに友達
            ERROR_FRIEND_CODE_MYSELF = -30004,             // 自身のコードだった

            ERROR_INVENTORY_MAX_STAMINA = -40000,             // スタミナ最大数オーバー
            ERROR_INVENTORY_STACK_MISMATCH = -40001,          // スタック数不足
            ERROR_INVENTORY_MYSET_NOTFOUND = -40002,          // インテリアセットが見つからない
            ERROR_INVENTORY_MYSET_OVERLENGTH = -40003,        // インテリアセット文字数オーバー
            ERROR_INVENTORY_MYSET_NGWORD = -40004,          // インテリアセット禁止ワードあり

            ERROR_GACHA_NOTFOUND = -50000,           // 指定したガチャが見つからない
            ERROR_GACHA_EXPIRED = -50001,            // 指定したガチャの期間外からの抽選申請
            ERROR_GACHA_NOT_ENOUGH = -50002,         // キャスト数不足
            ERROR_GACHA_PLAY_FAILED = -50003,        // ガチャリクエスト検証不正
            ERROR_GACHA_POINT_STRANGE = -50004,      // クライアントレスポンスの所持ポイントが異常

            ERROR_QUEST_INVALID_PARAM = -60000,           // クエストクリア時のパラメータ不正

            ERROR_PROFILE_BADLEN = -70000,
            ERROR_PROFILE_INVALID_CHARTYPE = -70001,
            ERROR_PROFILE_PREMIUM_ICON = -70002,

            ERROR_GUILD_NOTMEMBER = -80000,                 // 入っていないグループの操作
            ERROR_GUILD_BANNED = -80001,                    // BANされているグループ
            ERROR_GUILD_NAME_EMPTY = -80002,                // 名前がなし
            ERROR_GUILD_OVERLEN = -80003,                   // 名前オーバー
            ERROR_GUILD_NGCHAR = -80004,                    // 使用できない文字
            ERROR_GUILD_CODE_EMPTY = -80005,                // コードがなし
            ERROR_GUILD_CODE_EXPIRE = -80006,               // コードの有効期限切れ
            ERROR_GUILD_CODE_NOTFOUND = -80007,             // コードが見つからない
            ERROR_GUILD_MEMBER_MAX = -80008,                // メンバー上限
            ERROR_GUILD_CLOSED = -80009,                    // グループ解散したグループへの参加リクエスト
            ERROR_GUILD_ALREADY_JOIN = -80010,              // すでに参加済み

            //  課金
            ERROR_BILLING_INVALID_RECEIPT = -90000, // 課金のレシートが不正
            ERROR_BILLING_CANCELED = -90001,        // ビリング申請キャンセル
            ERROR_BILLING_DUPLICATION_ERCEIPT = -90002, // ビリングのレシートが重複
            
        }

        public enum ConnectionType
        {
            Development,
            Staging,
            Production,
            Local,
            Container,
            DevelopmentOld,
            StagingOld,
            ProductionOld,
            MAX,
        }

        /// <summary>
        /// 通信情報管理クラス.
        /// </summary>
        public class ApiConnection
        {
            /// <summary>
            /// ConnectAPI disposes this right after building its ApiResult, so it is already
            /// disposed when this object reaches the result callback.
            /// </summary>
            public BaseWebConnector.Request request;
            /// <summary>
            /// Rewritten on every pass of the ConnectAPI loop, so it holds the URL of the last
            /// attempt.
            /// </summary>
            public string url;
            /// <summary>
            /// Holds the UTF-8 bytes of the posted string.
            /// </summary>
            public byte[] postData;
            public Dictionary<string, string> headers;
            /// <summary>
            /// Replaced after each attempt, so once ConnectAPI finishes it reflects only the final
            /// attempt.
            /// </summary>
            public ApiResult result;

            /// <summary>
            /// Concatenates the URL with every header as key/value pairs and then the post data;
            /// headers must be set first, because a null dictionary makes the foreach throw.
            /// </summary>
            public string GetDebugString()
            {
                var str = url;
                var headerStr = "";
                foreach (var headerKeyValue in this.headers)
                {
                    headerStr += " [Key]:" + headerKeyValue.Key + " [Value]:" + headerKeyValue.Value;
                }
                str = str + headerStr;
                str = str + "[Data]::" + this.postData;

                return str;
            }
        }

        /// <summary>
        /// 結果コード。IS_OK はレスポンスの responseCode と比べる
        /// </summary>
        public struct ERROR
        {
            /// <summary>
            /// Zero, the numeric value of ResponseCode.SUCCESSFUL.
            /// </summary>
            public const int IS_OK = (int)ResponseCode.SUCCESSFUL;
        }

        //  サーバエラー情報格納クラス
        public class Error
        {
            //  エラーコード
            public string errorCode { get; set; }
            //  エラーメッセージ
            public string errorMessage { get; set; }
            /// <summary>
            /// Only the ResponseCode constructor stores the real code here. The string constructor,
            /// which ApiResult uses for server errors, always sets ERROR_SERVER_ERROR, so read
            /// errorCode for the actual value.
            /// </summary>
            public ResponseCode errorResponseCode { get; private set; }
            private bool toStringWithoutErrorCode { get; set; }
            public bool isInternalError { get; set; }
            /// <summary>
            /// Decides how ConnectAPI reacts: Special and Title each have their own code checks,
            /// and every other value falls to the generic popup path.
            /// </summary>
            public ClientBehavior isClientBehavior { get; set; }
            //  失敗したAPIのURLと通信情報（通信エラー時）
            public string failureApi { get; set; }
            public ApiConnection apiConnection { get; set; }
            //  結果コード（呼び出し側は受け取るだけで中を見ない）とメッセージ
            public ERROR responseCode { get { return new ERROR(); } }
            public string responseMessage { get { return errorMessage; } }
            public string debugMessage { get { return ToString(); } }

        //  クライアント挙動種別
            public enum ClientBehavior
            {
            //  非対応
                Non,
            //  タイトルへ遷移する
                Title,
            //  エラーダイアログ
                ErrorDialog,
            //  エラーダイアログ & 操作ロック回線すべて切る
                Stop,
            //  specialページへ遷移する
                Special,
            }

            /// <summary>
            /// Takes the code as text, so it can carry non-numeric codes as well as HTTP status
            /// numbers and server codes.
            /// </summary>
            public Error(
                string errorCode,
                string errorMessage, ClientBehavior inBehavior,
                bool toStringWithoutErrorCode = false,
                bool internalError = false
            )
            {
                this.errorCode = errorCode;
                this.errorMessage = errorMessage;
                errorResponseCode = ResponseCode.ERROR_SERVER_ERROR;
                this.toStringWithoutErrorCode = toStringWithoutErrorCode;
                isInternalError = internalError;
                this.isClientBehavior = inBehavior;
            }

            public Error(
                ResponseCode errorCode,
                string errorMessage, ClientBehavior inBehavior,
                bool toStringWithoutErrorCode = false,
                bool internalError = false
            )
            {
                // The code is kept as its decimal string, so ERROR_SERVER_MAINTENANCE becomes "-1"
                // and compares equal to a server-sent -1 built through the string constructor.
                this.errorCode = ((int)errorCode).ToString();
                this.errorMessage = errorMessage;
                errorResponseCode = errorCode;
                this.toStringWithoutErrorCode = toStringWithoutErrorCode;
                isInternalError = internalError;
                this.isClientBehavior = inBehavior;
            }

            /// <summary>
            /// Appends the code in parentheses on a new line unless the flag is set or the code is
            /// empty; message "Failed" with code "-2" gives "Failed\n(-2)", while an empty code
            /// gives just "Failed".
            /// </summary>
            public override string ToString()
            {
                return this.errorMessage + ((!this.toStringWithoutErrorCode && !string.IsNullOrEmpty(this.errorCode)) ? "\n(" + this.errorCode + ")" : "");
            }

            /// <summary>
            /// Builds a Title-behavior error whose code is the HTTP status as text, so status 500
            /// becomes code "500" and ConnectAPI routes it through its Title branch.
            /// </summary>
            public static Error CreateHttpError(long responseCode, string errorMessage)
            {
                return new Error((responseCode).ToString() ?? "", errorMessage ?? "", ClientBehavior.Title);
            }

            /// <summary>
            /// Checks run in this order: an unfinished request is a timeout, a flagged transport
            /// error is a system error, and any status other than -1 becomes an HTTP error with the
            /// localized network message. Only a request that matches none of these gets
            /// ERROR_UNKNOWN.
            /// </summary>
            public static Error CreateHttpError(BaseWebConnector.Request request)
            {
                if (!request.isDone)
                {
                    // タイムアウト
                    return ERROR_TIMEOUT;
                }
                else if (request.isError)
                {
                    // 通信エラーだけどタイムアウト以外の場合
                    return ERROR_SYSTEM_ERROR;
                }
                else if (request.responseCode != -1)
                {
                    // 通信エラー
                    return CreateHttpError(request.responseCode, MultilingualString.GetString(MultilingualString.StringType.error_network));
                }
                return ERROR_UNKNOWN;
            }

            /// <summary>
            /// Two errors are equal when their code strings match, whatever their message or
            /// behavior.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || !(obj is Error))
                {
                    return false;
                }
                return this.errorCode == ((Error)obj).errorCode;
            }

            /// <summary>
            /// Hashes only the code, to stay consistent with Equals; errorCode must be non-null
            /// here, or the call throws.
            /// </summary>
            public override int GetHashCode()
            {
                return this.errorCode.GetHashCode();
            }
        }

        /// <summary>
        /// Outcome of one request: responseCode is set whenever the body parses as a non-empty JSON
        /// array, and error is set for every non-success outcome. responseData keeps every array
        /// element for the ParseResult methods.
        /// </summary>
        public class ApiResult
        {
            public ResponseCode? responseCode;
            public string responseRawData;
            public List<JsonData> responseData;
            public Error error;

            public ApiResult(BaseWebConnector.Request request)
            {
                Init(request);
            }

            private void InitVars()
            {
                this.responseCode = null;
                this.responseRawData = null;
                this.responseData = null;
                this.error = null;
            }

            private void Init(BaseWebConnector.Request request)
            {
                InitVars();

                // A null request yields ERROR_UNKNOWN, with all other fields left null.
                if (request == null)
                {
                    error = ERROR_UNKNOWN;
                    return;
                }

                // Only a finished request with no error text and a non-null body reaches JSON
                // parsing; anything else is classified by CreateHttpError from the request's
                // state.
                if (request.error == null && request.isDone && request.text != null)
                {
                    this.responseRawData = request.text;

                    try
                    {
                        //  responseRawDataのデータをJsonとして読み込んでいる
                        //  ここから、[0]をResponseCode型、[1]をstring型などの解釈をしている
                        var data = JsonMapper.ToObject(this.responseRawData);
                        // A JSON object or a scalar body falls to ERROR_UNKNOWN, because only an
                        // array fits the positional layout.
                        if (data.IsArray)
                        {
                            this.responseData = new List<JsonData>();
                            for (int i = 0; i < data.Count; i++)
                            {
                                this.responseData.Add(data[i]);
                            }

                            if (this.responseData.Count > 0)
                            {
                                // Element 0 must be numeric; a failed cast lands in the catch
                                // below.
                                this.responseCode = (ResponseCode)(int)this.responseData[0];

                                if (this.responseCode.Value != ResponseCode.SUCCESSFUL)
                                {
                                    var behavior = Error.ClientBehavior.Non;
                                    // The behavior comes from the last decimal digit of the code:
                                    // -102 ends in 2 and gives Special, -11 ends in 1 and gives
                                    // Title, -10000 ends in 0 and gives ErrorDialog, and a code
                                    // such as -40003 keeps Non.
                                    if (((int)responseData[0]).ToString().EndsWith("2"))
                                    {
                                        // Special
                                        behavior = Error.ClientBehavior.Special;
                                    }
                                    else if (((int)responseData[0]).ToString().EndsWith("1"))
                                    {
                                        // Title
                                        behavior = Error.ClientBehavior.Title;
                                    }
                                    else if (((int)responseData[0]).ToString().EndsWith("0"))
                                    {
                                        // ErrorDialog
                                        behavior = Error.ClientBehavior.ErrorDialog;
                                    }
                                    // Element 1 must be a string message; an error array with only
                                    // one element throws here and is reclassified by the catch.
                                    error = new Error(((int)this.responseData[0]).ToString(), (string)this.responseData[1], behavior);
                                }
                            }
                            else
                            {
                                error = ERROR_UNKNOWN;
                            }
                        }
                        else
                        {
                            error = ERROR_UNKNOWN;
                        }
                    }
                    catch
                    {
                        // Reached when the body is not valid JSON or an element has the wrong
                        // type. For a ReceivedBody the request is done, not flagged and reports
                        // status 200, so the result is an HTTP error with code "200".
                        error = Error.CreateHttpError(request);
                    }
                }
                else
                {
                    error = Error.CreateHttpError(request);
                }
            }

            /// <summary>
            /// True only when a code was parsed and equals SUCCESSFUL; a request that failed before
            /// a code was parsed gives false.
            /// </summary>
            public bool isSuccess
            {
                get
                {
                    return this.responseCode != null && this.responseCode.Value == ResponseCode.SUCCESSFUL;
                }
            }
        }

        /// <summary>
        /// 受信したボディを解析する（NetworkHelper 経由の通信用）
        /// </summary>
        public static ApiResult ParseResult(string body)
        {
            // Wraps the body in a request that reports itself finished with status 200, so
            // ApiResult goes straight to JSON parsing; a null body fails the text check and
            // becomes an HTTP error with code "200".
            return new ApiResult(new ReceivedBody(body));
        }

        //  受信済みのボディを、完了したリクエストとして ApiResult に渡す
        private class ReceivedBody : BaseWebConnector.Request
        {
            private readonly string body;
            public ReceivedBody(string body) { this.body = body; }
            public override string url { get; set; }
            /// <summary>
            /// These fixed values steer ApiResult.Init and CreateHttpError past the timeout and
            /// transport-error branches.
            /// </summary>
            public override bool isDone { get { return true; } }
            public override bool isError { get { return false; } }
            public override string text { get { return body; } }
            public override byte[] bytes { get { return body == null ? null : Encoding.UTF8.GetBytes(body); } }
            public override string error { get { return null; } }
            public override long responseCode { get { return 200; } }
            public override void Dispose() { }
            /// <summary>
            /// Nothing is sent, because the body is already present.
            /// </summary>
            public override IEnumerator Send() { yield break; }
            public override void SetRequestHeader(string key, string value) { }
        }

        public class ApiResponse
        {
            public int responseCode;

            /// <summary>
            /// Returns null for a missing or failed result, so a non-null return always carries
            /// SUCCESSFUL as its code.
            /// </summary>
            public static ApiResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var r = new ApiResponse
                    {
                        responseCode = (int)result.responseCode.Value,
                    };
                    return r;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return null;
            }
        }

        public partial class StoryStartResponse
        {
            public string responseRawData = "";

            /// <summary>
            /// Element 1 is read as an integer, and isKJE is true only when it equals 1; any cast
            /// or index failure is logged, and null is returned instead of a partial object.
            /// </summary>
            public static StoryStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    int offset;
                    var r = new StoryStartResponse
                    {
                        responseCode = (int)result.responseCode.Value,
                    };
                    // Data starts right after the response code in element 0.
                    offset = 1;
                    r.isKJE = (int)result.responseData[offset++] == 1;
                    r.responseRawData = result.responseRawData;//生データ
                    return r;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return null;
            }
        }

        [Serializable]
        public class StudyMapMajorResponse
        {
            public int responseCode;
            //全体のクリア率
            public int totalClearRate;
            //カテゴリ別
            public int questClearRate;
            public int storyClearRate;
            public int trainingClearRate;
            public int specialClearRate;
            //生データ
            public string responseRawData = "";

            public static StudyMapMajorResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    int offset;
                    var r = new StudyMapMajorResponse
                    {
                        responseCode = (int)result.responseCode.Value,
                    };
                    offset = 1;
                    // The five rates are read from elements 1 to 5 in this order; a body
                    // [0,80,70,60,50,40] gives total 80, quest 70, story 60, training 50 and
                    // special 40.
                    r.totalClearRate = (int)result.responseData[offset++];
                    r.questClearRate = (int)result.responseData[offset++];
                    r.storyClearRate = (int)result.responseData[offset++];
                    r.trainingClearRate = (int)result.responseData[offset++];
                    r.specialClearRate = (int)result.responseData[offset++];
                    r.responseRawData = result.responseRawData;//生データ
                    return r;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return null;
            }
        }

        [Serializable]
        public class StudyMapMediumResponse
        {
            public int responseCode;
            //中マップ項目
            public List<StudyChartMediumItem> mediumItemList;
            //生データ
            public string responseRawData = "";

            public static StudyMapMediumResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    int offset;
                    var r = new StudyMapMediumResponse();
                    r.responseCode = (int)result.responseCode.Value;
                    offset = 1;
                    r.mediumItemList = new List<StudyChartMediumItem>();
                    // Element 1 is a list of arrays, each holding contentsId, subContentsId,
                    // clearRate and nextView in that order; [0,[[3,1,50,0]]] yields one item with
                    // contentsId 3, subContentsId 1, clearRate 50 and nextView 0.
                    foreach (JsonData item in result.responseData[offset++].OfType<JsonData>())
                    {
                        // Reset for each entry, because each inner array is read from index 0.
                        var setOffset = 0;
                        var mediumItem = new StudyChartMediumItem();
                        mediumItem.contentsId = (int)item[setOffset++];
                        mediumItem.subContentsId = (int)item[setOffset++];
                        mediumItem.clearRate = (int)item[setOffset++];
                        mediumItem.nextView = (int)item[setOffset++];
                        r.mediumItemList.Add(mediumItem);
                    }
                    r.responseRawData = result.responseRawData;//生データ
                    return r;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return null;
            }
        }

        [Serializable]
        public class StudyMapSmallResponse
        {
            public int responseCode;
            //小マップ項目
            public List<StudyChartSmallItem> smallItemList;
            //生データ
            public string responseRawData = "";

            public static StudyMapSmallResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    int offset;
                    var r = new StudyMapSmallResponse();
                    r.responseCode = (int)result.responseCode.Value;
                    offset = 1;
                    r.smallItemList = new List<StudyChartSmallItem>();
                    // Each inner array holds mapIndex, labelName, denominator and molecule in that
                    // order, with labelName the only string; [0,[[2,"A",10,4]]] gives one item
                    // with mapIndex 2, labelName "A", denominator 10 and molecule 4.
                    foreach (JsonData item in result.responseData[offset++].OfType<JsonData>())
                    {
                        var setOffset = 0;
                        var mediumItem = new StudyChartSmallItem();
                        mediumItem.mapIndex = (int)item[setOffset++];
                        mediumItem.labelName = (string)item[setOffset++];
                        mediumItem.denominator = (int)item[setOffset++];
                        mediumItem.molecule = (int)item[setOffset++];
                        r.smallItemList.Add(mediumItem);
                    }
                    r.responseRawData = result.responseRawData;//生データ
                    return r;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return null;
            }
        }

        //リクエスト系パラメータ
        public class ErrorHandler
        {
            //エラーハンドラ
            public Action<Error> errorHandler;
            //エラーダイアログの有無
            public bool shouldShowFatalErrorDialog;

            /// <summary>
            /// The dialog flag defaults to true when it is omitted.
            /// </summary>
            public ErrorHandler(Action<Error> errorHandler, bool shouldShowFatalErrorDialog = true)
            {
                this.errorHandler = errorHandler;
                this.shouldShowFatalErrorDialog = shouldShowFatalErrorDialog;
            }
        }

        /// <summary>
        /// Decrypt reverses Encrypt only when it is given the same key and IV strings, since both
        /// set the same mode and padding.
        /// </summary>
        public static class DESCBC
        {
            /// <summary>
            /// DESを利用して暗号化を行う
            /// </summary>
            /// <param name="key">DESCBCの暗号鍵</param>
            /// <param name="iv">DESCBCの初期化ベクトル</param>
            /// <param name="data">暗号化するデータ</param>
            /// <returns>暗号化されたデータ</returns>
            public static byte[] Encrypt(string key, string iv, byte[] data)
            {
                // The key and IV are the UTF-8 bytes of the given strings, so each must encode to
                // exactly 8 bytes, the DES key and block size, or the assignments throw.
                using (var des = new DESCryptoServiceProvider())
                {
                    des.Padding = PaddingMode.PKCS7;  	//  DESCBCでのパディング方式
                    des.Mode = CipherMode.CBC;      	//  CBCでDESを利用する
                    des.Key = Encoding.UTF8.GetBytes(key);  //  DESの暗号鍵
                    des.IV = Encoding.UTF8.GetBytes(iv);    //  DESの初期化ベクトル
                    using (var encryptor = des.CreateEncryptor())
                    {
                        // Processes the whole buffer in one call and adds PKCS7 padding, so the
                        // output is the input length rounded up to the next multiple of 8,
                        // counting a full extra block when the length is already a multiple: 13
                        // bytes encrypt to 16, and 16 bytes to 24.
                        return encryptor.TransformFinalBlock(data, 0, data.Length);
                    }
                }
            }
            /// <summary>
            /// DESを利用して暗号化を解除を行う
            /// </summary>
            /// <param name="key">DESCBCの暗号鍵</param>
            /// <param name="iv">DESCBCの初期化ベクトル</param>
            /// <param name="data">暗号化解除するデータ</param>
            /// <returns>暗号化解除されたデータ</returns>
            public static byte[] Decrypt(string key, string iv, byte[] data)
            {
                // With a key or IV that differs from the one used for encryption, the PKCS7
                // padding check can fail and throw.
                using (var des = new DESCryptoServiceProvider())
                {
                    des.Padding = PaddingMode.PKCS7;  	//  DESCBCでのパディング方式
                    des.Mode = CipherMode.CBC;        	//  CBCでDESを利用する
                    des.Key = Encoding.UTF8.GetBytes(key);  //  DESの暗号鍵
                    des.IV = Encoding.UTF8.GetBytes(iv);    //  DESの初期化ベクトル
                    using (var decryptor = des.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, 0, data.Length);
                    }
                }
            }
        }

        //通信開始
        //@val errorHandler エラー時に実行する任意のアクション
        public IEnumerator ConnectAPI(String url, String inPostData, bool protver, bool spos, bool sesid, bool uid, bool inReqcnt, bool inReqsig, bool inDevid, ErrorHandler errorHandler, Action<ApiResult, ApiConnection> result)
        {
            //POSTするのであれば、データをbyte列に変換する
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(inPostData);

            //取りまとめ管理するオブジェクトの作成
            ApiConnection connect = new ApiConnection();
            // Reset to false on each attempt; only the timeout and -102 paths turn it on, and the
            // do-while repeats only while it is true.
            bool isReTryRequest = false;
            // Counts attempts from 1, and retries happen only while time is below TRY_COUNT, so
            // there are at most TRY_COUNT attempts in all.
            int time = 0;

            do
            {
                // m_ReqCnt is shared across calls and is bumped before CreateHeader runs on every
                // attempt, retries included.
                m_ReqCnt += 1;
                time++;

                //ヘッダー情報を作成
                Dictionary<string, string> header = CreateHeader(protver, spos, sesid, uid, inReqcnt, inReqsig, inDevid, inPostData);

                // Headers are rebuilt on every pass and stored with the URL and body, so the
                // result callback and the popups see what the last attempt sent.
                connect.url = url;
                connect.postData = postData;
                connect.headers = header;
                isReTryRequest = false;
                // inPostData goes through UTF8.GetBytes, which throws on null, so callers must
                // pass a string; an empty string still posts an empty body.
                if (postData != null)
                {
                    //post処理
                    connect.request = BaseWebConnector.Post(connect.url, postData);
                }
                else
                {
                    //get処理
                    connect.request = BaseWebConnector.Get(connect.url);
                }

                //ヘッダー情報を設定
                foreach (var keyValuePair in header)
                {
                    connect.request.SetRequestHeader(keyValuePair.Key, keyValuePair.Value);
                }

                // Paired with ReleaseConnectObject right after the wait, so the two bracket only
                // the network wait.
                FadeManager.CreateConnectObject();
                //リクエストの送信
                Debug.Log("StartConnection:" + connect.request.url + "\nData:" + ((postData == null) ? "" : System.Text.Encoding.UTF8.GetString(postData)));
                Debug.Log("Headers:" + ((header == null) ? "" : JsonMapper.ToJson(header)));

                // A request still unfinished when this wait ends is classified by CreateHttpError
                // as a timeout.
                yield return WaitForResponse(connect.request, API_TIME_OUT);

                FadeManager.ReleaseConnectObject();
                // Built before Dispose, because ApiResult reads the request's done flag, error
                // text and body.
                connect.result = new ApiResult(connect.request);
                connect.request.Dispose();

                //  ログ
                {
                    // Splits the log into chunks of at most 1023 UTF-8 bytes, each the longest
                    // prefix that fits, so 2500 ASCII characters of log text print as 1023, 1023
                    // and 454.
                    var text = "ConnectResponse:" + connect.result.responseRawData;
                    const int SIZE = 1024 - 1;
                    while (System.Text.Encoding.UTF8.GetByteCount(text) > SIZE)
                    {
                        // TakeWhile measures each growing prefix again and keeps characters while
                        // the prefix still fits.
                        var output = new string(text.TakeWhile((c, i) => Encoding.UTF8.GetByteCount(text.Substring(0, i + 1)) <= SIZE).ToArray());
                        Debug.Log(output);
                        text = text.Substring(output.Length);
                    }
                    Debug.Log(text);
                }

                // Everything below handles a failed attempt; a success skips straight to the loop
                // test, where isReTryRequest is false.
                if (connect.result.error != null)
                {
                    Debug.Log(connect.result.error);
                    Debug.Log("responseRawData:" + connect.result.responseRawData);
                    Debug.Log("errorCode:" + connect.result.error.errorCode);
                    Debug.Log("isClientBehavior:" + connect.result.error.isClientBehavior.ToString());

                    var errorHandleError = connect.result.error;


                    // FindObjectOfType must find an EventSystem, or the next line throws; input is
                    // forced on while the error is handled, and the saved state is restored after
                    // the branches.
                    var eventSys = FindObjectOfType<EventSystem>();
                    var eventSysEnabled = eventSys.enabled;
                    eventSys.enabled = true;
                    // Any error in GeneralMode clears the stored QR login ID, even one that is
                    // later retried.
                    if(PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                    {
                        PlayData.Instance.isQRCodeLoginID = "";
                    }

                    // Matches the literal code string "ERROR_TIMEOUT", which numeric server codes
                    // never equal.
                    if (connect.result.error.errorCode.Equals("ERROR_TIMEOUT"))
                    {
                        if (time < TRY_COUNT)
                        {
                            //５回まで自動再接続する
                            isReTryRequest = true;
                            // continue jumps to the loop test with isReTryRequest true, so a
                            // retried attempt skips the EventSystem restore and the error handler;
                            // those run only for the attempt that ends the loop.
                            continue;
                        }
                        else
                        {
                            // After the last timeout, the error falls through to the behavior
                            // branches like any other error.
                            isReTryRequest = false;
                        }
                    }

                    // Every case label below ends in 2, the digit that ApiResult maps to Special.
                    if (errorHandleError.isClientBehavior == Error.ClientBehavior.Special)
                    {
                        var retButton = false;

                        string networkError = connect.result.error.errorCode;
                        switch (networkError)
                        {
                            //メンテナンス
                            case "-102":
                                //通信リトライ(５回まで)
                                if (time < TRY_COUNT)
                                {
                                    // Retried under the same attempt limit as a timeout; once time
                                    // reaches TRY_COUNT, the case breaks with no popup, and the
                                    // handler still receives the error.
                                    isReTryRequest = true;
                                    continue;
                                }
                                break;
                            case "-232":
                                //変更通知をして、stagingへ接続するようにしてください。
                                m_ReqCnt = 0;
                                string stagingUrl = g_ServerUri;
                                url = connect.url.Replace(stagingUrl, "https://" + errorHandleError.errorMessage);
                                PlayData.Instance.isConnectionType = ConnectionType.Staging;
                                Debug.Log("stagingData : " + stagingData);
                                Debug.Log("url : " + url);
                                Debug.Log("stagingData : " + stagingData);
                                Debug.Log("url : " + url);
                                break;
                            // Shows an update prompt, using the GetSolvitra_OkMediumPopup form
                            // when IsSolvitraFlag is set and the plain OK popup otherwise; both
                            // callbacks set retButton and load the Boot scene.
                            case "-202":
                                retButton = false;
                                if (PlayData.Instance.IsSolvitraFlag)
                                {
                                    var form = PopupManager.GetSolvitra_OkMediumPopup(null).GetComponent<Solvitra_PopupController>();
                                    form.SetOkButtonName("ストアへ");
                                    form.DataRepair(
                                        "アップデート", 
                                        "",
                                        "新しいバージョンがあります。\nアップデートしてください。",
                                        () =>
                                        {
                                            retButton = true;
                                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                        },
                                        null,
                                        null,
                                        null
                                    );
                                }
                                else
                                {
                                    ApiPopupController.Instance.ShowOkPopup("新しいバージョンのアプリにアップデートしてください。", () =>
                                    {
                                        retButton = true;
                                        SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                    }, false);
                                }
                                //ボタンが押されるまで待つ
                                do
                                {
                                    // Yields one frame at a time until the popup callback fires,
                                    // so neither the error handler nor the result callback runs
                                    // before the button is pressed.
                                    yield return null;
                                }
                                while (!retButton);
                                break;
                            // Normalizes the server message before showing it: tabs and spaces are
                            // removed, a literal backslash-n followed by a real newline collapses
                            // to the literal alone, and each literal backslash-n becomes
                            // Environment.NewLine. The text A, space, B, tab, backslash-n,
                            // newline, C ends up as AB, a line break and C.
                            case "-11042":
                                retButton = false;
                                var errorMsg = connect.result.error.errorMessage;
                                errorMsg = errorMsg.Replace("\t", "");
                                // Removing every space also joins words that were separated by
                                // spaces.
                                errorMsg = errorMsg.Replace(" ", "");
                                errorMsg = errorMsg.Replace(@"\n" + "\n", @"\n");
                                errorMsg = errorMsg.Replace(@"\n", Environment.NewLine);

                                ApiPopupController.Instance.ShowLoginBeforePopup(errorMsg, () =>
                                {
                                    retButton = true;
                                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                });
                                //ボタンが押されるまで待つ
                                do
                                {
                                    // Same frame-by-frame wait as in the update case.
                                    yield return null;
                                }
                                while (!retButton);
                                break;

                            // These two codes get no popup, but the error still goes to the
                            // handler below.
                            case "-50012":
                            case "-50002":
                                break;
                            default:
                                // The server error is replaced by ERROR_UNKNOWN before the popup,
                                // so the handler receives ERROR_UNKNOWN rather than the original
                                // code.
                                errorHandleError = ERROR_UNKNOWN;
                                yield return ShowErrorPopup(errorHandleError, url, header);
                                break;
                        }

                    }
                    else if (errorHandleError.isClientBehavior == Error.ClientBehavior.Title)
                    {
                        // Title errors, HTTP status errors among them, are checked in order:
                        // -11991 shows nothing and leaves the loop, -90021 gets the receipt
                        // duplication popup without waiting, -101 shows nothing only when url ends
                        // with /logout, and everything else gets ShowErrorPopup. A status 500
                        // error therefore ends in the generic popup, and in every case the handler
                        // still receives the error.
                        if (connect.result.error.errorCode == "-11991")
                        {
                            //排他エラーは、サーバの処理が終わっていないため、
                            //正常と同じ処理を行う
                            isReTryRequest = false;
                        }
                        else if (connect.result.error.errorCode.Equals("-90021"))
                        {
                            //レシート重複のエラーは、専用ポップアップを表示する
                            DuplicationReceiptErrorPopup();
                        }
                        //  新IDなし
                        else if (connect.result.error.errorCode.Equals("-101") && url.EndsWith("/logout"))
                        {
                            //ログアウト時は何も表示しない
                        }
                        else
                        {
                            // システムエラー
                            yield return ShowErrorPopup(errorHandleError, url, header);
                        }
                    }
                    else
                    {
                        // ErrorDialog, Non and Stop behaviors land here; the popup is skipped only
                        // for code -10000 while IsSolvitraFlag is set.
                        if (!(PlayData.Instance.IsSolvitraFlag && connect.result.error.errorCode.Equals("-10000")))
                        {
                            yield return ShowErrorPopup(errorHandleError, url, header);
                        }
                    }

                    // Restores the input state saved before the branches, after any popup wait
                    // above has finished.
                    eventSys.enabled = eventSysEnabled;
                    //エラーハンドラが呼ばれるため、ここでしか初期化できない！
                    if (errorHandler != null && errorHandler.errorHandler != null)
                    {
                        // The handler receives errorHandleError, which differs from
                        // connect.result.error only in the Special default case.
                        errorHandler.errorHandler(errorHandleError);
                    }
                    errorHandleError = null;
                    eventSys = null;
                    header = null;
                }

            } while (isReTryRequest);

            //結果の報告
            result(connect.result, connect);
        }
    }
}
