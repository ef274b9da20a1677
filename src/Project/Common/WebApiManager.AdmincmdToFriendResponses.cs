/*
 * Turns the server's positional JSON payloads into typed response objects for the admin cheat, AI
 * talk, auth, billing, collaboration, TTS counter and friend endpoints, all nested in the partial
 * WebApiManager. Each ParseResult returns null for a null or unsuccessful ApiResult, then copies
 * responseCode. Those that read the payload move a running cursor through result.responseData from
 * index 1, cast each JsonData element to int or string, and flatten nested arrays with
 * OfType<JsonData>() so they can be read by their own cursor. Any exception during parsing is
 * logged with Debug.LogError and becomes null, so a failed call and a malformed payload look the
 * same to callers. Fields are matched only by position, so inserting or reordering an element on
 * the server shifts every later field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BestHTTP.JSON.LitJson;

namespace Project.Common
{
    /// <summary>
    /// WebApiManager
    /// </summary>
    /// <remarks>
    /// サーバAPI発行
    /// </remarks>
    public partial class WebApiManager : MonoBehaviour
    {
        #region App Admincmd

        /// <summary>
        /// Admincmd Cheat API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AdmincmdCheatResponse
        {
            /// <summary>
            /// Taken from result.responseCode through an int cast, not from the payload array.
            /// </summary>
            public int responseCode;
            public int userLevel;
            public int nowStamina;
            public int maxStamina;
            public int lastStaminaTimestamp;
            public int nowExp;
            public int maxExp;
            public int materiaPoint;
            public int goldPoint;
            public int howNicePoint;
            /// <summary>
            /// A new instance holds an empty string here rather than null, and ParseResult replaces
            /// it with the server's raw response text.
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AdmincmdCheatResponse ParseResult(ApiResult result)
            {
                // A null result, or one flagged unsuccessful, returns null before responseData is
                // touched. This is the same value a parse failure returns below.
                if (result == null || !result.isSuccess) return null;
                try
                {
                    AdmincmdCheatResponse webApiResult = new AdmincmdCheatResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Payload position 1 is a nested array holding the user's status. It is turned
                    // into a list so its elements can be read by position with the local index.
                    var responseData = result.responseData[wIndex].OfType<JsonData>().ToList();
                    int index = 0;
                    // The six integers are read in order from positions 0 to 5. A missing element
                    // or a non-integer value throws, and the catch turns the whole result into
                    // null.
                    webApiResult.userLevel = (int)responseData[index++]; // 010 : ユーザーレベル
                    webApiResult.nowStamina = (int)responseData[index++]; // 011 : 現在体力ポイント
                    webApiResult.maxStamina = (int)responseData[index++]; // 012 : 最大体力ポイント
                    webApiResult.lastStaminaTimestamp = (int)responseData[index++]; // 012 : 最終回復合わせ時刻
                    webApiResult.nowExp = (int)responseData[index++]; // 013 : 現在ＥＸＰ
                    webApiResult.maxExp = (int)responseData[index++]; // 014 : 最大ＥＸＰ
                    // Position 6 of the status array is itself an array holding the currency
                    // counts.
                    var currency = responseData[index++].OfType<JsonData>().ToList();
                    // The currency cursor starts at 1, so element 0 is never read. For example,
                    // the currency array [c0, 120, 3400, 15] gives materiaPoint 120, goldPoint
                    // 3400 and howNicePoint 15.
                    int wCurrencyIndex = 1;
                    webApiResult.materiaPoint = (int)currency[wCurrencyIndex++]; //015 : マテリアの所持数
                    webApiResult.goldPoint = (int)currency[wCurrencyIndex++]; //015 : ゴールドの所持数
                    webApiResult.howNicePoint = (int)currency[wCurrencyIndex++]; //016 : 英会話ポイントの所持数
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    // Index and cast failures end up here. They are logged to the Unity console
                    // and reported to the caller only as null.
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        #endregion
        #region App AiTalkGame

        /// <summary>
        /// AiTalkGame End API と控えめな評価 API のレスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AiTalkGameEndResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AiTalkGameEndResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Only the status code and the raw text are copied, and no payload element is
                    // read. A successful result therefore parses whatever its contents are.
                    return new AiTalkGameEndResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// AiTalkGame End API と控えめな評価 API のリクエスト
        /// </summary>
        public class AiTalkGameEndApiRequest
        {
            /// <summary>
            /// A plain request holder with no parsing; callers fill its public fields before
            /// sending.
            /// </summary>
            public int contentCase = 0;         //コンテンツケース(0:AI定型、1:AIフリーオーダー)
            public int contentID = 0;
            /// <summary>
            /// nEvaluation and nJudgement default to 1, not 0, so a request whose caller never sets
            /// them still carries 1 for both.
            /// </summary>
            public int nEvaluation = 1;
            public int nJudgement = 1;
            /// <summary>
            /// The field initializer reads PlayData.Instance.LPTMode when each request object is
            /// constructed. The value is fixed at that moment, and a later change of the mode does
            /// not reach an existing request.
            /// </summary>
            public int lpt = (int)PlayData.Instance.LPTMode;
            /// <summary>
            /// Starts as an empty list, not null, so callers can add entries straight away. Each
            /// entry is an untyped object array.
            /// </summary>
            public List<object[]> phoneameList = new List<object[]>();
        }

        #endregion
        #region App Auth

        /// <summary>
        /// ゲーム利用認証 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthAgreeResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthAgreeResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Like the AI talk end response, it keeps only the code and the raw text.
                    return new AuthAgreeResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 連続ログイン加算 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthContinueResponse
        {
            public int responseCode;
            public int continuePoint;
            public int userID;
            public string sessionId;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthContinueResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // The code is set in the initializer before any payload element is read, but
                    // the object is discarded if a later read throws.
                    AuthContinueResponse webApiResult = new AuthContinueResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // The three values sit directly at payload positions 1, 2 and 3, not in a
                    // nested array. The casts int, int, string must match the element types the
                    // server sends at those positions.
                    webApiResult.continuePoint = (int)result.responseData[wIndex++];
                    webApiResult.userID = (int)result.responseData[wIndex++];
                    webApiResult.sessionId = (string)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// newVerFlg の値（Old 以外は新しいバージョンあり）
        /// </summary>
        public static class NewVerFlgType
        {
            /// <summary>
            /// The newVerFlg value that the summary treats as no newer version; any other value
            /// counts as a newer version being available.
            /// </summary>
            public const int Old = 0;
        }

        /// <summary>
        /// OTP認証 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthLoginResponse
        {
            public int responseCode;
            public int userId;
            public string sessionId;
            public int newVerFlg;
            public string isName;
            public int isIAP;
            public int phonemeSendProbability;
            public string responseRawData = "";


            /// <summary>
            /// Returns true only when isIAP is exactly 1. A default 0 from an unparsed instance, or
            /// any other value, gives false.
            /// </summary>
            public bool GetIAP()
            {
                bool enable = false;
                if (isIAP == 1)
                {
                    enable = true;
                }
                return enable;
            }

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthLoginResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    AuthLoginResponse webApiResult = new AuthLoginResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;
                    // Positions 1 to 5 are required and are read in the order userId, sessionId,
                    // newVerFlg, isName, isIAP. A shorter payload throws and the parse returns
                    // null.
                    webApiResult.userId = (int)result.responseData[wIndex++];
                    webApiResult.sessionId = (string)result.responseData[wIndex++];
                    webApiResult.newVerFlg = (int)result.responseData[wIndex++];
                    webApiResult.isName = (string)result.responseData[wIndex++];
                    webApiResult.isIAP = (int)result.responseData[wIndex++];
                    // Position 6 is optional. With a payload Count of 6 the cursor is already 6,
                    // so phonemeSendProbability keeps its default 0. With a Count of 7 it is read
                    // from position 6.
                    if (wIndex < result.responseData.Count)
                    {
                        webApiResult.phonemeSendProbability = (int)result.responseData[wIndex++];
                    }
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// データ移行対象アカウント確認 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthMigrateChkResponse
        {
            public int responseCode;
            public string nickname;
            public int level;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthMigrateChkResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Reads a string at position 1 and an int at position 2. If the types are
                    // swapped, the cast throws and the result is null.
                    AuthMigrateChkResponse webApiResult = new AuthMigrateChkResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    webApiResult.nickname = (string)result.responseData[wIndex++];
                    webApiResult.level = (int)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// データ移行認証 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthMigrationResponse
        {
            public int responseCode;
            public string newLoginId;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthMigrationResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    AuthMigrationResponse webApiResult = new AuthMigrationResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Only one value is read, the string at position 1. Any elements after it are
                    // ignored.
                    webApiResult.newLoginId = (string)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 新規登録(ニックネーム登録) API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthRegistResponse
        {
            public int responseCode;
            public string isName;
            public int phonemeSendProbability;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthRegistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    AuthRegistResponse webApiResult = new AuthRegistResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;
                    // The name at position 1 is required, while the probability after it has the
                    // same optional handling as in the login response.
                    webApiResult.isName = (string)result.responseData[wIndex++];
                    // With a payload Count of 2 only isName is read and phonemeSendProbability
                    // stays 0. With a Count of 3 position 2 is read as well.
                    if (wIndex < result.responseData.Count)
                    {
                        webApiResult.phonemeSendProbability = (int)result.responseData[wIndex++];
                    }
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 新規登録 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class AuthStartResponse
        {
            public int responseCode;
            public string loginId;
            public string usercode;
            public int userId;
            public string sessionId;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AuthStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    AuthStartResponse webApiResult = new AuthStartResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Four required values at positions 1 to 4, in the order loginId, usercode,
                    // userId, sessionId. The two strings come before the two identifiers of the
                    // session.
                    webApiResult.loginId = (string)result.responseData[wIndex++];
                    webApiResult.usercode = (string)result.responseData[wIndex++];
                    webApiResult.userId = (int)result.responseData[wIndex++];
                    webApiResult.sessionId = (string)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        #endregion
        #region App Billing
        /// <summary>
        /// Microsoft Store トークン発行 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class BillingMicrosoftStoreTokenResponse
        {
            public int responseCode;
            public string token;

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static BillingMicrosoftStoreTokenResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Reads position 1 directly without a cursor. This response has no raw text
                    // field, so only the code and the token survive parsing.
                    BillingMicrosoftStoreTokenResponse webApiResult = new BillingMicrosoftStoreTokenResponse() { responseCode = (int)result.responseCode, token = (string)result.responseData[1] };
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// プレミアム商品一覧取得 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class BillingListResponse
        {
            public int responseCode;
            /// <summary>
            /// Initialized to an empty list, so an empty product array still yields a usable list
            /// rather than null.
            /// </summary>
            public List<BillingItem> isItems = new List<BillingItem>();
            public int isIAP;
            public string responseRawData = "";

            /// <summary>
            /// One product row, filled from a five-element array in the order productID, period,
            /// price, comment, status.
            /// </summary>
            public class BillingItem
            {
                public string productID;
                public string period;
                public int price;
                public string comment;
                public int status;
            }

            /// <summary>
            /// Uses the same rule as the login response: true only for 1. The server's 2 (IAP
            /// disabled) and the unparsed default 0 both give false.
            /// </summary>
            public bool GetIAP()
            {
                bool enable = false;
                if (isIAP == 1)
                {
                    enable = true;
                }
                return enable;
            }

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static BillingListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    BillingListResponse webApiResult = new BillingListResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;

                    //商品一覧情報
                    var isItemDataList = result.responseData[wIndex++].OfType<JsonData>().ToList();
                    // Payload position 1 is the array of product rows. Each row is an array read
                    // by its own index, and rows are added to isItems in the order the server
                    // sends them.
                    foreach (var list in isItemDataList)
                    {
                        // Writes each row's JSON to the Unity console before the row is parsed.
                        Debug.Log(list.ToJson() ?? "");
                        int index = 0;
                        BillingListResponse.BillingItem data = new BillingListResponse.BillingItem();
                        data.productID = (string)list[index++];
                        data.period = (string)list[index++];
                        // price is cast to int, so a row whose price element is not an integer
                        // fails the whole parse.
                        data.price = (int)list[index++];
                        data.comment = (string)list[index++];
                        data.status = (int)list[index++];
                        webApiResult.isItems.Add(data);
                    }
                    // Logs the row count and the cursor, which is 2 here because only position 1
                    // has been consumed. The IAP flag is then read from position 2.
                    Debug.Log(isItemDataList.Count + ":" + wIndex);

                    // 1:IAP有効、2:IAP無効 
                    webApiResult.isIAP = (int)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 課金 Android レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class BillingPurchaseAndroidResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static BillingPurchaseAndroidResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Keeps only the code and the raw text, and reads no payload element.
                    BillingPurchaseAndroidResponse webApiResult = new BillingPurchaseAndroidResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 課金 Ios レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class BillingPurchaseiOSResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static BillingPurchaseiOSResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Built the same way as the Android purchase response: code and raw text only.
                    BillingPurchaseiOSResponse webApiResult = new BillingPurchaseiOSResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Microsoft Store 課金 API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class BillingPurchaseMicrosoftStoreResponse
        {
            public int responseCode;

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static BillingPurchaseMicrosoftStoreResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // This response has no raw text field, so only the status code is kept.
                    BillingPurchaseMicrosoftStoreResponse webApiResult = new BillingPurchaseMicrosoftStoreResponse() { responseCode = (int)result.responseCode };
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        #endregion
        #region App Collaboration

        /// <summary>
        /// Collabolist API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class CollaborationCollabolistResponse
        {
            public int responseCode;
            /// <summary>
            /// Starts empty, so a payload with no places gives an empty list rather than null.
            /// </summary>
            public List<PlaceInfo> placeLists = new List<PlaceInfo>();
            public string responseRawData = "";

            // データ解析
            public static CollaborationCollabolistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    CollaborationCollabolistResponse webApiResult = new CollaborationCollabolistResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;
                    // Position 1 is an array of place rows. Each row is four elements read in the
                    // order placeId, Japanese name, English name, orderNo. Places are kept in
                    // server order, and orderNo is stored without being used for sorting here.
                    foreach (var list in result.responseData[wIndex++].OfType<JsonData>())
                    {
                        int index = 0;
                        PlaceInfo place = new PlaceInfo();
                        place.placeId = (int)list[index++];
                        place.placeNameJp = (string)list[index++];
                        place.placeNameEn = (string)list[index++];
                        place.orderNo = (int)list[index++];
                        webApiResult.placeLists.Add(place);
                    }
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// StudyEnd API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class CollaborationEndResponse
        {
            public int responseCode;
            /// <summary>
            /// Created together with the response, so ParseResult can assign the members of
            /// studyEnd directly.
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();
            public string responseRawData = "";

            // データ解析
            public static CollaborationEndResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    CollaborationEndResponse webApiResult = new CollaborationEndResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;
                    // Positions 1 to 10 are scalar study results in a fixed order: item numbers
                    // and names, lpt, then the four evaluations and the judgement.
                    webApiResult.studyEnd.middleItemNo = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.middleItemName = (string)result.responseData[wIndex++];
                    webApiResult.studyEnd.smallItemNo = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.smallItemName = (string)result.responseData[wIndex++];
                    webApiResult.studyEnd.lpt = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.pronunciationEval = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.impressionEval = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.fluencyEval = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.talkEval = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.judgement = (int)result.responseData[wIndex++];

                    // Position 11 is the first-clear reward. An empty array leaves studyEnd.reward
                    // as it was. A non-empty one must have at least five integers, or the parse
                    // fails.
                    var firstReward = result.responseData[wIndex++].OfType<JsonData>().ToList();
                    if (firstReward.Count > 0)
                    {
                        int rewardindex = 0;
                        webApiResult.studyEnd.reward.itemType = (int)firstReward[rewardindex++];
                        webApiResult.studyEnd.reward.itemId = (int)firstReward[rewardindex++];
                        webApiResult.studyEnd.reward.itemNum = (int)firstReward[rewardindex++];
                        webApiResult.studyEnd.reward.pointType = (int)firstReward[rewardindex++];
                        webApiResult.studyEnd.reward.pointNum = (int)firstReward[rewardindex++];
                    }

                    // The gained EXP and the level-up flag come right after the reward array, at
                    // positions 12 and 13.
                    webApiResult.studyEnd.getExp = (int)result.responseData[wIndex++];
                    webApiResult.studyEnd.isLevelUp = (int)result.responseData[wIndex++];
                    //level up check
                    //reward
                    var levelUpReward = result.responseData[wIndex++].OfType<JsonData>().ToList();
                    // A non-empty level-up array holds the base level, the new level, then an
                    // array of five-element reward arrays. For example, [3, 4, [[1, 20, 1, 0, 0]]]
                    // gives baseLevel 3, updateLevel 4 and one reward. An empty array leaves
                    // levelUpReward unassigned.
                    if (levelUpReward.Count > 0)
                    {
                        int rewardIndex = 0;
                        LevelUpReward reward = new LevelUpReward();
                        reward.baseLevel = (int)levelUpReward[rewardIndex++];
                        reward.updateLevel = (int)levelUpReward[rewardIndex++];
                        foreach (var list in levelUpReward[rewardIndex++].OfType<JsonData>())
                        {
                            int index = 0;
                            Reward data = new Reward();
                            data.itemType = (int)list[index++];
                            data.itemId = (int)list[index++];
                            data.itemNum = (int)list[index++];
                            data.pointType = (int)list[index++];
                            data.pointNum = (int)list[index++];
                            reward.rewardList.Add(data);
                        }
                        webApiResult.studyEnd.levelUpReward = reward;
                    }

                    // The next position holds the user status array, with the same layout as the
                    // retire and cheat responses: six integers followed by a currency array.
                    var userInfo = result.responseData[wIndex++].OfType<JsonData>().ToList();
                    int infoIndex = 0;
                    webApiResult.studyEnd.userInfo.level = (int)userInfo[infoIndex++];
                    webApiResult.studyEnd.userInfo.battery = (int)userInfo[infoIndex++];
                    webApiResult.studyEnd.userInfo.maxBattery = (int)userInfo[infoIndex++];
                    webApiResult.studyEnd.userInfo.batteryDate = (int)userInfo[infoIndex++];
                    webApiResult.studyEnd.userInfo.nowExp = (int)userInfo[infoIndex++];
                    webApiResult.studyEnd.userInfo.maxExp = (int)userInfo[infoIndex++];

                    var currency = userInfo[infoIndex++].OfType<JsonData>().ToList();
                    // As in the other currency arrays, element 0 is skipped, and materials, gold
                    // and iine points come from elements 1, 2 and 3.
                    int currencyIndex = 1;
                    webApiResult.studyEnd.userInfo.currency.material = (int)currency[currencyIndex++];
                    webApiResult.studyEnd.userInfo.currency.gold = (int)currency[currencyIndex++];
                    webApiResult.studyEnd.userInfo.currency.iinePoint = (int)currency[currencyIndex++];

                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Retire API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class CollaborationRetireResponse
        {
            public int responseCode;
            /// <summary>
            /// Created together with the response, so the parser can write into its members and its
            /// currency directly.
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();
            public string responseRawData = "";

            // データ解析
            public static CollaborationRetireResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    CollaborationRetireResponse webApiResult = new CollaborationRetireResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Payload position 1 is the nested status array. The code labels on the lines
                    // that follow are kept as they are.
                    var responseUserData = result.responseData[wIndex++].OfType<JsonData>().ToList();
                    int index = 0;
                    webApiResult.responseUserInfo.level = (int)responseUserData[index++]; // 012 : ユーザーレベル
                    webApiResult.responseUserInfo.battery = (int)responseUserData[index++]; // 012 : 現在バッテリー(EP)
                    webApiResult.responseUserInfo.maxBattery = (int)responseUserData[index++]; // 013 : 最大バッテリー(EP)
                    webApiResult.responseUserInfo.batteryDate = (int)responseUserData[index++]; // 013 : バッテリー回復情報取得日時 
                    webApiResult.responseUserInfo.nowExp = (int)responseUserData[index++]; // 016 : 現在ＥＸＰ
                    webApiResult.responseUserInfo.maxExp = (int)responseUserData[index++]; // 017 : 最大ＥＸＰ
                    var currency = responseUserData[index++].OfType<JsonData>().ToList();
                    // Starts at 1, so the first currency element is skipped, the same as in the
                    // cheat and study end parsers.
                    int wCurrencyIndex = 1;
                    webApiResult.responseUserInfo.currency.material = (int)currency[wCurrencyIndex++]; //015 : マテリアの所持数
                    webApiResult.responseUserInfo.currency.gold = (int)currency[wCurrencyIndex++]; //015 : ゴールドの所持数
                    webApiResult.responseUserInfo.currency.iinePoint = (int)currency[wCurrencyIndex++]; //016 : 英会話ポイントの所持数
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// start API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class CollaborationStartResponse
        {
            public int responseCode;
            public bool isKJE;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static CollaborationStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    CollaborationStartResponse webApiResult = new CollaborationStartResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Turned into a bool by comparing with 1, so 0, 2 or any other integer gives
                    // false.
                    webApiResult.isKJE = (int)result.responseData[wIndex++] == 1;
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Topiclist API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class CollaborationTopiclistResponse
        {
            public int responseCode;
            /// <summary>
            /// Starts empty, so a payload with no topics yields an empty list.
            /// </summary>
            public List<TopicInfo> topicLists = new List<TopicInfo>();
            public string responseRawData = "";

            // データ解析
            public static CollaborationTopiclistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    CollaborationTopiclistResponse webApiResult = new CollaborationTopiclistResponse();
                    webApiResult.responseCode = (int)result.responseCode;
                    int wIndex = 1;
                    // Gives each topic its 1-based position in the server list, independent of
                    // questId. For example, the third row gets topicNo 3.
                    int topicNo = 1;
                    foreach (var list in result.responseData[wIndex++].OfType<JsonData>())
                    {
                        int index = 0;
                        TopicInfo topic = new TopicInfo();
                        topic.topicNo = topicNo;
                        topic.questId = (int)list[index++];
                        topic.questName = (string)list[index++];
                        topic.battery = (int)list[index++];
                        topic.level = (int)list[index++];
                        topic.topicType = (int)list[index++];
                        topic.sceneName = (string)list[index++];
                        // The cast of a JSON null to string gives null, and the Replace call on
                        // the next line would then throw and null the whole parse.
                        topic.comment = ((string)list[index++]);
                        // Replaces each two-character sequence of backslash and n in the text with
                        // a real line break.
                        topic.comment = topic.comment.Replace("\\n", "\n");
                        // The completion flag is read here but tested only after the three
                        // per-mode clear flags, because those flags follow it in the row.
                        int clear = (int)list[index++];
                        topic.isLearnClear = (int)list[index++] == 1 ? true : false;
                        topic.isPracticeClear = (int)list[index++] == 1 ? true : false;
                        topic.isTryClear = (int)list[index++] == 1 ? true : false;
                        // After the clear flags each row has two slots, a first-clear reward and a
                        // list of per-mode rewards, and only one of them is read. The unread slot
                        // is stepped over with index++, so the premium flag always comes from the
                        // same position.
                        if (clear == 0) // 完了していない
                        {
                            topic.isClear = false;
                            var firstReward = list[index++].OfType<JsonData>().ToList();
                            // The first-clear reward is read only when it has exactly five
                            // elements. Otherwise FirstReward is left untouched, and the topic
                            // still counts as not cleared.
                            if (firstReward.Count == 5)
                            {
                                int rewardindex = 0;
                                topic.FirstReward.itemType = (int)firstReward[rewardindex++];
                                topic.FirstReward.itemId = (int)firstReward[rewardindex++];
                                topic.FirstReward.itemNum = (int)firstReward[rewardindex++];
                                topic.FirstReward.pointType = (int)firstReward[rewardindex++];
                                topic.FirstReward.pointNum = (int)firstReward[rewardindex++];
                            }
                            // Steps over the per-mode reward slot without reading it.
                            index++;
                        }
                        else // 完了
                        {
                            topic.isClear = true;
                            // Steps over the first-clear reward slot without reading it.
                            index++;
                            var rewards = list[index++].OfType<JsonData>();
                            int rewardCount = 0;
                            // Rewards are placed by their position. The first entry goes to
                            // LearnReward, the second to PracticeReward and the third to
                            // TryReward. Any further entries are built but not stored.
                            foreach (var rewardData0 in rewards)
                            {
                                Reward reward = new Reward();
                                var rewardData = rewardData0.OfType<JsonData>().ToList();
                                // An entry that doesn't have exactly five elements leaves a
                                // default Reward, which is still stored in the matching slot.
                                if (rewardData0.Count == 5)
                                {
                                    int rewardindex = 0;
                                    reward.itemType = (int)rewardData[rewardindex++];
                                    reward.itemId = (int)rewardData[rewardindex++];
                                    reward.itemNum = (int)rewardData[rewardindex++];
                                    reward.pointType = (int)rewardData[rewardindex++];
                                    reward.pointNum = (int)rewardData[rewardindex++];
                                }
                                switch (rewardCount)
                                {
                                    // LEARN
                                    case 0: topic.LearnReward = reward; break;
                                    // PRACTICE
                                    case 1: topic.PracticeReward = reward; break;
                                    // Try
                                    case 2: topic.TryReward = reward; break;
                                }
                                rewardCount++;
                            }
                        }

                        // プレミアムロック
                        topic.isPremiumLock = (int)list[index++] == 1 ? true : false;
                        // Topics are added in server order, which matches their topicNo values.
                        webApiResult.topicLists.Add(topic);
                        topicNo++;
                    }
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        #endregion

        #region AzureTTSCounter

        public class AzureTTSCounterResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static AzureTTSCounterResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Only the code and the raw text are kept. Unlike the other response types,
                    // this class has no Serializable attribute.
                    return new AzureTTSCounterResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        #endregion

        #region Friend
        /// <summary>
        /// Friend iine API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class FriendIineResponse
        {
            public int responseCode;
            public int bonus;
            public int remnantNum;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static FriendIineResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    FriendIineResponse webApiResult = new FriendIineResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Positions 1 and 2 hold bonus and remnantNum, the same layout the friend line
                    // response reads.
                    webApiResult.bonus = (int)result.responseData[wIndex++];
                    webApiResult.remnantNum = (int)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Friend input API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class FriendInputResponse
        {
            public int responseCode;
            public string nikname;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static FriendInputResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    FriendInputResponse webApiResult = new FriendInputResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Reads the string at position 1 into the field spelled nikname. Callers must
                    // use that spelling.
                    webApiResult.nikname = (string)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Friend join API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class FriendJoinResponse
        {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static FriendJoinResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    // Keeps only the code and the raw text, and reads no payload element.
                    return new FriendJoinResponse() { responseCode = (int)result.responseCode, responseRawData = result.responseRawData };
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Friend line API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public class FriendLineResponse
        {
            public int responseCode;
            public int bonus;
            public int remnantNum;
            public string responseRawData = "";

            /// <summary>
            /// 解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static FriendLineResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    FriendLineResponse webApiResult = new FriendLineResponse() { responseCode = (int)result.responseCode };
                    int wIndex = 1;
                    // Uses the same two-integer layout as the iine response. The two types differ
                    // only in their class.
                    webApiResult.bonus = (int)result.responseData[wIndex++];
                    webApiResult.remnantNum = (int)result.responseData[wIndex++];
                    webApiResult.responseRawData = result.responseRawData;
                    return webApiResult;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Friend list API レスポンスデータ
        /// </summary>
        [System.Serializable]
        public partial class FriendListResponse
        {
            /// <summary>
            /// A partial class whose fields here have no initializers, so userCode starts as null
            /// and the integers start at 0 until something assigns them.
            /// </summary>
            public int responseCode;
            public int maxPage;
            public int pageNo;
            public int friendNum;
            public int friendMax;
            public string userCode;
        }
        #endregion
    }
}
