/*
 * Reports failed API calls to the user through popups and turns the server's replies to account
 * calls into typed objects. ShowErrorPopup is a coroutine. On any connection other than Production
 * it shows a long debug text; on Production it shows only the error message. An irregular login is
 * sent to LoginIrregularMessage, which clears the stored account. In the other cases the coroutine
 * waits frame by frame until a popup callback sets its local flag. Each nested response class has
 * a static ParseResult that reads responseData by position with a running index and logs and
 * returns null when any read or cast throws. State comes from PlayData.Instance: its connection
 * type, its CheckSolvitra result and its IsLoginIrregular flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project;
using System;
using System.Linq;
using System.Globalization;
using BestHTTP; 
using System.Net.WebSockets;
using UnityEngine.Events;
using Blake2Sharp;
using BestHTTP.JSON.LitJson;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        private static WebApiManager instance = null;

        // サーバ端末判別
        public static readonly string[] dbgStringConnectionType =
        {
            "Develop",  // 開発サーバ.
            "Staging",  // 展示会用サーバ(ステージング).
            "Production",   // 本番サーバ.
            "ContentsTest", // テストコンテンツサーバ.
            "Container",    // Azureコンテナ環境サーバ.
            "DevelopmentOld",   // 過去開発サーバ.
            "StagingOld",   // 過去ステージングサーバ.
            "ProductionOld",    // 過去本番サーバ.
        };

        private static string stagingData = "https://stg-api.service.example";

        public static readonly string protocolVersion = "1";
        public static readonly string debugProtocolVersion = "110";

        /// <summary>
        /// Shared error presets that all use ClientBehavior.Title, so ShowErrorPopup loads the Boot
        /// scene once the user closes their popup. Each message text is looked up once, when the
        /// class's static fields initialize, and is passed to the Error constructor at that point.
        /// </summary>
        public static readonly Error ERROR_UNKNOWN = new Error("ERROR_UNKNOWN", MultilingualString.GetString(MultilingualString.StringType.error_network), Error.ClientBehavior.Title, true, true);
        public static readonly Error ERROR_TIMEOUT = new Error("ERROR_TIMEOUT", MultilingualString.GetString(MultilingualString.StringType.error_timeout), Error.ClientBehavior.Title, true, true);
        public static readonly Error ERROR_SYSTEM_ERROR = new Error("ERROR_SYSTEM_ERROR", MultilingualString.GetString(MultilingualString.StringType.error_systemerror), Error.ClientBehavior.Title, true, true);

        /// <summary>
        /// Must run as a coroutine, through StartCoroutine or by being yielded from another
        /// coroutine. It finishes only after a popup callback sets retButton. The url and headers
        /// are used only in the debug text built on connections other than Production.
        /// </summary>
        System.Collections.IEnumerator ShowErrorPopup(Error error, string url = "", Dictionary<string, string> headers = null)
        {
            // The popup close callbacks set this flag, and the loop at the end of the method polls
            // it once per frame.
            bool retButton = false;

            string errMsg2 = "";

            // Every connection type except Production gets the detailed text: the API address, the
            // headers, and the error code, message and response code.
            if ((PlayData.Instance.isConnectionType != ConnectionType.Production))
            {
                // JsonMapper.ToJson writes the header dictionary as a JSON object, so the header
                // {A: b} shows as {"A":"b"}. When headers is null the Headers section is left
                // empty, and the serializer is not called.
                if (null != headers)
                {
                    errMsg2 = "CallAPI:" + url +
                    "\n\nHeaders:" + JsonMapper.ToJson(headers) +
                    "\n\nerrorCode:" + error.errorCode +
                    "\nerrorMessage:" + error.errorMessage +
                    "\nerrorResponseCode:" + error.errorResponseCode;
                }
                else
                {
                    errMsg2 = "CallAPI:" + url +
                    "\n\nHeaders:" + "" +
                    "\n\nerrorCode:" + error.errorCode +
                    "\nerrorMessage:" + error.errorMessage +
                    "\nerrorResponseCode:" + error.errorResponseCode;
                }

                // The code "-1011" leads to the account-reset message only when PlayData also
                // flags the login as irregular. The same code without that flag falls through to
                // the ordinary popups below.
                if (error.errorCode.Equals("-1011") && PlayData.Instance.IsLoginIrregular)
                {
                    // Yielding the nested enumerator makes this coroutine run
                    // LoginIrregularMessage to its end before it goes on.
                    yield return LoginIrregularMessage();
                }
                else if (PlayData.Instance.CheckSolvitra())
                {
                    // The popup taken here is handed back by ReleasePopupErrorLarge inside the
                    // callback, so each Get is paired with one Release of the same size.
                    var popup = PopupManager.GetPopupErrorLarge();
                    var cons = popup.GetComponent<Solvitra_PopupController>();

                    // The callback does three things in order: it releases the popup, loads the
                    // Boot scene for Title errors, and then sets retButton so that the wait loop
                    // can end.
                    cons.DataRepair(null, null, errMsg2, () => {
                        PopupManager.ReleasePopupErrorLarge();
                        // Only Title behavior changes the scene. For any other behavior the popup
                        // just closes, the coroutine ends, and the caller stays on the current
                        // scene.
                        if (error.isClientBehavior == Error.ClientBehavior.Title)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                        retButton = true;
                    });
                }
                else
                {
                    // This is the fallback when neither the irregular login nor the Solvitra case
                    // applies. It uses the big variant because it carries the multi-line debug
                    // text.
                    ApiPopupController.Instance.ShowOkBigPopup(errMsg2, () => {
                        if (error.isClientBehavior == Error.ClientBehavior.Title)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                        retButton = true;
                    });
                }
                
            }
            else
            {
                // The Production branch checks the same cases in the same order, but the user sees
                // only error.errorMessage and never the URL or headers.
                if (error.errorCode.Equals("-1011") && PlayData.Instance.IsLoginIrregular)
                {
                    yield return LoginIrregularMessage();
                }
                else if (PlayData.Instance.CheckSolvitra())
                {
                    // Here the small pooled popup is used, so the callback must release it with
                    // ReleasePopupErrorSmall rather than the large variant.
                    var popup = PopupManager.GetPopupErrorSmall();
                    var cons = popup.GetComponent<Solvitra_PopupController>();

                    cons.DataRepair(null, null, error.errorMessage, () => {
                        PopupManager.ReleasePopupErrorSmall();
                        if (error.isClientBehavior == Error.ClientBehavior.Title)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                        retButton = true;
                    });
                }
                else
                {
                    // The trailing true is passed to ShowOkPopup just as in IsNetworkReachable.
                    ApiPopupController.Instance.ShowOkPopup(error.errorMessage, () => {
                        if (error.isClientBehavior == Error.ClientBehavior.Title)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                        retButton = true;
                    }, true);
                }
            }
            // The body runs at least once, so the coroutine yields one frame even if a callback
            // already set retButton synchronously. After that it yields one frame at a time until
            // retButton is true.
            do
            {
                yield return null;
            } while (!retButton);
        }

        /// <summary>
        /// Shows a fixed message saying that part of the account information is inconsistent and
        /// that the account data stored on the device will be cleared. The user is asked to contact
        /// the group's account administrator or the operator if login fails. It uses the small
        /// popup on every connection type and waits until the user closes it.
        /// </summary>
        System.Collections.IEnumerator LoginIrregularMessage()
        {
            bool retButton = false;
            // The lines are joined with Environment.NewLine, so the breaks follow the running
            // platform's newline sequence.
            string errMsg2 = "アカウント情報の一部に不整合が見つかりました。" + Environment.NewLine
                        + "この状態を解消するため、端末に保存されている、" + Environment.NewLine 
                        + "アカウント情報のクリアを行います。" + Environment.NewLine 
                        + "ログインできない場合は、団体のアカウント管理者、" + Environment.NewLine 
                        + "運営までお問い合わせください。";
            // The small pooled popup is released inside the callback below, which keeps the Get
            // and Release calls paired.
            var popup = PopupManager.GetPopupErrorSmall();
            var cons = popup.GetComponent<Solvitra_PopupController>();

            cons.DataRepair(null, null, errMsg2, () => {
                PopupManager.ReleasePopupErrorSmall();
                // The account is reset first, then the flag is cleared, and only then is Boot
                // loaded. Boot therefore starts with no stored account and IsLoginIrregular false,
                // so a later "-1011" error takes the ordinary popup path unless the flag is set
                // again.
                PlayData.Instance.ResetAccount();
                PlayData.Instance.IsLoginIrregular = false;
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                retButton = true;
            });
            
            // Same per-frame wait as in ShowErrorPopup. The coroutine ends once the close callback
            // has run.
            do
            {
                yield return null;
            } while (!retButton);
        }

        /// <summary>
        /// Shows the receipt-duplication popup prefab without waiting and without a callback, so
        /// the caller gets nothing back about the user's reaction.
        /// </summary>
        private void DuplicationReceiptErrorPopup()
        {
            // Resources.Load reads the prefab synchronously on every call, and each call creates a
            // new instance, so two calls show two popups.
            var go = Instantiate((GameObject)Resources.Load(DUPLICATION_RECEIPT_ERROR_POPUP_PATH));
            // GameObject.Find looks the canvas up by its hierarchy path on each call. Passing
            // false to SetParent keeps the prefab's local position, rotation and scale under the
            // canvas instead of keeping its world placement.
            go.transform.SetParent(GameObject.Find("uGuiCanvas/").transform, false);
        }

        /// <summary>
        /// Hashes the bytes with BLAKE2b set to a 16-byte digest and returns it as lowercase hex,
        /// so the result is always 32 characters long. The same input gives the same string, and an
        /// empty array still gives a 32-character digest.
        /// </summary>
        public string CreateHash(byte[] data)
        {
            var hash = Blake2B.ComputeHash(
                    data, new Blake2BConfig()
                    {
                        OutputSizeInBytes = 16
                    }
                );

            string str = "";
            // The "x2" format pads each byte to two digits, so 0x05 becomes "05" and not "5".
            // Without the padding the string length and the hash value would both change.
            for (int i = 0; i < hash.Length; i++) str += hash[i].ToString("x2");
            return str;
        }


        public void JumpSubscriptionDeepLink()
        {
        }

        /// <summary>
        /// Opens the FAQ page from the HOMEPAGE_FAQ_LINK constant through Application.OpenURL,
        /// which hands the address to the platform.
        /// </summary>
        public void JumpFaqPage()
        {
            Application.OpenURL(HOMEPAGE_FAQ_LINK);
        }

        /// <summary>
        /// Opens the privacy policy from the PRIVACY_POLICY constant in the same way as
        /// JumpFaqPage.
        /// </summary>
        public void JumpPrivacyPolicy()
        {
            Application.OpenURL(PRIVACY_POLICY);
        }

        
        /// <summary>
        /// Returns false only when Unity reports NotReachable, meaning no network type is present.
        /// A true result says that some network is available, not that the server answers, so the
        /// request itself can still fail. On false the popup is shown and the method returns at
        /// once, without waiting. The scene change to Boot happens only when the user presses OK,
        /// so callers should drop their request on false.
        /// </summary>
        public bool IsNetworkReachable()
        {
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The message comes from LanguageTextManager at call time, unlike the ERROR_*
                // presets, whose text was fetched when the class initialized.
                ApiPopupController.Instance.ShowOkPopup(LanguageTextManager.Instance.GetString(MultilingualString.StringType.error_systemerror), () => {
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }, true);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Holds only the response code and the raw response body. The caller decodes the body
        /// itself.
        /// </summary>
        [System.Serializable]
        public class AccountAddCodeResponse
        {
            public int responseCode;
            public string responseRawData = "";

            public static AccountAddCodeResponse ParseResult(ApiResult result)
            {
                // A null result and an unsuccessful one both give null, so the return value alone
                // does not tell the caller which of the two happened.
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        AccountAddCodeResponse response = new AccountAddCodeResponse();

                        // If reading responseCode.Value throws, the catch below logs the exception
                        // and returns null, just as for a failed request.
                        response.responseCode = (int)result.responseCode.Value;
                        // The raw body is passed on unparsed and is not read from responseData.
                        response.responseRawData = result.responseRawData;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Same shape and parsing as AccountAddCodeResponse: the response code plus the raw body.
        /// </summary>
        [System.Serializable]
        public class AccountAddNameResponse
        {
            public int responseCode;
            public string responseRawData = "";

            public static AccountAddNameResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        AccountAddNameResponse response = new AccountAddNameResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        response.responseRawData = result.responseRawData;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the response code. Null input, an unsuccessful result or an exception give
        /// null.
        /// </summary>
        [System.Serializable]
        public class AccountChangeAddcodeResponse
        {
            public int responseCode;

            public static AccountChangeAddcodeResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountChangeAddcodeResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the response code, parsed in the same way as AccountChangeAddcodeResponse.
        /// </summary>
        [System.Serializable]
        public class AccountChangeAddnameResponse
        {
            public int responseCode;

            public static AccountChangeAddnameResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountChangeAddnameResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the response code, parsed in the same way as the other code-only responses.
        /// </summary>
        [System.Serializable]
        public class AccountChangePasswordResponse
        {
            public int responseCode;

            public static AccountChangePasswordResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountChangePasswordResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Besides the response code, it reads name, id and accountType from positions in
        /// responseData.
        /// </summary>
        [System.Serializable]
        public class AccountConfirmResponse
        {
            public int responseCode;

            public string name;
            public int id;
            public int accountType;

            public static AccountConfirmResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountConfirmResponse();
                        // Index 0 of responseData is skipped. name, id and accountType come from
                        // positions 1, 2 and 3 in that order, so the server's array order is part
                        // of the contract. A missing position or a value of another type throws,
                        // and the parse returns null.
                        int i = 1;

                        response.responseCode = (int)result.responseCode.Value;
                        response.name = (string)result.responseData[i++];
                        response.id = (int)result.responseData[i++];
                        response.accountType = (int)result.responseData[i++];
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the response code, parsed like the other code-only responses.
        /// </summary>
        [System.Serializable]
        public class AccountDeleteResponse
        {
            public int responseCode;

            public static AccountDeleteResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountDeleteResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// The login reply as typed fields. ParseResult fills them from the positional array in
        /// responseData, and AccountRegistResponse.ParseResult also returns this type.
        /// </summary>
        [System.Serializable]
        public class AccountLoginResponse
        {
            public int responseCode;

            public int userId;
            public string sessionId;
            public int newVerFlg;
            public string isName;
            public int phonemeSendProbability;

            public string organizationName;
            public int organizationID;
            public int accountType;
            public int TermVer;

            public bool isClass;
            public bool isClassCode;
            public bool isSchool;

            /// <summary>
            /// One entry of the affiliation array. A time is null when the server sent null or a
            /// string not in the form yyyy-MM-dd HH:mm:ss. teachingMaterialClassList stays null
            /// when the entry's material array is empty.
            /// </summary>
            public class AffiliationData
            {
                public int id;
                public string affiliationName;
                public DateTime? startTime;
                public DateTime? limitTime;
                public List<TeachingMaterialClass> teachingMaterialClassList;
            }

            public List<AffiliationData> affiliationList;

            /// <summary>
            /// One teaching material inside an affiliation. A login row fills both times; a
            /// registration row fills only limitTime.
            /// </summary>
            public class TeachingMaterialClass
            {
                public string teachingMaterialName;
                public int teachingMaterialID;
                public int fontType;
                public DateTime? startTime;
                public DateTime? limitTime;
            }

            public string userCode;
            public string devId;
            public int kjeAcousticModelFlag;

            public string encryptedApiKey;  // 下書き文字拡大ICWS OpenAI APIKey
            public string azureTTSApiKey;   // 自動音声生成TTS Azure APIKey
            
            /// <summary>
            /// One notification row. EndDataTime is null when the row is too short to carry an end
            /// time.
            /// </summary>
            public class NotificationData
            {
                public int ID;                  // 通知ID
                public int Type;                // 通知お知らせ種別
                public string Title;            // お知らせタイトル
                public string Body;             // 本文
                public DateTime? DataTime;      // 通知開始日時
                public DateTime? EndDataTime;   // 通知終了日時
                public int TeacherNoticeFlg;    // 教師からの通知設定
                public int GroupStudentNoticeFlg;   // 生徒への通知設定
                
            }

            // 通知リスト.
            public List<NotificationData> notificationDataList;

            public bool isStudentCode;      //生徒コードがすでに入力されているかを確認する
            public bool isStudentCodeInput; //生徒コードを入力するかを確認する
            public bool isNickName;         //生徒ニックネームがすでに入力されているかを確認する
            public bool isNickNameInput;    //生徒ニックネームを入力するかを確認する
            public bool isAzureTTS;         //自動音声生成TTS Azureを使用するかを確認する
            public bool isWhisper;          //ローカライズ知識確認　音声認識（OpenAI Whisper）を使用する設定を追加

            public string nickName;         // 生徒ニックネーム
            public string studentCode;      // 生徒コード

            //ローカライズ下書き文字拡大
            public string encryptedAzureOpenApiKey;  // Azure OpenAI リソースキー
            public string encryptedAzureApiKey; //AI英作文.Azure OpenAI API ハブキー

            /// <summary>
            /// Reads the whole login array by position. The nested arrays are copied into lists,
            /// the date strings become DateTime? values, and the trailing fields are read only when
            /// the array is long enough. Any exception in any step leads to a logged null, so a
            /// partly built response is never returned.
            /// </summary>
            public static AccountLoginResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountLoginResponse();
                        response.responseCode = (int)result.responseCode.Value;
                        // Reading starts at index 1, and i moves on by one for each field. The
                        // fixed part therefore runs from 1 to 25: userId at 1, TermVer at 9, the
                        // three class and school flags at 10 to 12, the affiliation array at 13,
                        // the notification array at 19, and isWhisper at 25.
                        int i = 1;

                        response.userId = (int)result.responseData[i++];
                        response.sessionId = (string)result.responseData[i++];
                        response.newVerFlg = (int)result.responseData[i++];
                        response.isName = (string)result.responseData[i++];
                        response.phonemeSendProbability = (int)result.responseData[i++];
                        
                        response.organizationName = (string)result.responseData[i++];
                        response.organizationID = (int)result.responseData[i++];
                        response.accountType = (int)result.responseData[i++];
                        response.TermVer = (int)result.responseData[i++];

                        // A flag is true only for exactly 1, so 0, 2 or any other number gives
                        // false. AccountRegistResponse.ParseResult instead treats any non-zero
                        // value as true.
                        response.isClass = ((int)result.responseData[i++] == 1);
                        response.isClassCode = ((int)result.responseData[i++] == 1);
                        response.isSchool = ((int)result.responseData[i++] == 1);

                        // OfType<JsonData> walks the array's elements and drops null entries, so a
                        // null inside the array is skipped rather than parsed. When the list is
                        // empty, affiliationList stays null rather than becoming an empty list, so
                        // callers must check for null.
                        var affiliationList = result.responseData[i++].OfType<JsonData>().ToList();
                        if (affiliationList.Count != 0)
                        {
                            response.affiliationList = new List<AffiliationData>();
                            foreach (var affiliation in affiliationList)
                            {
                                // Each affiliation is itself an array read by position: id, name,
                                // start time, limit time, then its teaching-material array at
                                // index 4.
                                int j = 0;
                                var dat = new AffiliationData();
                                dat.id = (int)affiliation[j++];
                                dat.affiliationName = (string)affiliation[j++];
                                var js1 = affiliation[j++];
                                if (js1 != null)
                                {
                                    // With a null provider, TryParseExact uses the current
                                    // culture. A non-null string in another layout leaves
                                    // startTime at its default null instead of throwing.
                                    if (DateTime.TryParseExact((string)js1, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var sta))
                                        dat.startTime = sta;
                                }
                                else
                                    dat.startTime = null;
                                var js = affiliation[j++];
                                if (js != null)
                                {
                                    if (DateTime.TryParseExact((string)js, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var lim))
                                        dat.limitTime = lim;
                                }
                                else
                                    dat.limitTime = null;



                                // An empty material array leaves teachingMaterialClassList null,
                                // and so does one holding only null entries, because OfType drops
                                // them.
                                var teachingMaterialList = affiliation[j++].OfType<JsonData>().ToList();
                                if (teachingMaterialList.Count != 0)
                                {
                                    dat.teachingMaterialClassList = new List<TeachingMaterialClass>();
                                    foreach (var teachingMaterial in teachingMaterialList)
                                    {
                                        int k = 0;
                                        var mats = new TeachingMaterialClass();
                                        // Material rows are read as id, name, fontType, start time
                                        // and limit time. The id comes before the name, which is
                                        // the reverse of the order in which the fields are
                                        // declared.
                                        mats.teachingMaterialID = (int)teachingMaterial[k++];
                                        mats.teachingMaterialName = (string)teachingMaterial[k++];
                                        mats.fontType = (int)teachingMaterial[k++];

                                        var js3 = teachingMaterial[k++];
                                        if (js3 != null)
                                        {
                                            if (DateTime.TryParseExact((string)js3, "yyyy-MM-dd HH:mm:ss",
                                                    null, DateTimeStyles.None, out var sta))
                                                mats.startTime = sta;
                                        }
                                        else
                                            mats.startTime = null;
                                        var js4 = teachingMaterial[k++];
                                        if (js4 != null)
                                        {
                                            if (DateTime.TryParseExact((string)js4, "yyyy-MM-dd HH:mm:ss",
                                                    null, DateTimeStyles.None, out var lim))
                                                mats.limitTime = lim;
                                        }
                                        else
                                            mats.limitTime = null;
                                        dat.teachingMaterialClassList.Add(mats);
                                    }
                                }
                                response.affiliationList.Add(dat);
                            }
                        }

                        // After the affiliation array the cursor is at 14, so userCode, devId,
                        // kjeAcousticModelFlag and the two encrypted key strings come from
                        // positions 14 to 18. The notification array follows at 19.
                        response.userCode = (string)result.responseData[i++];
                        response.devId = (string)result.responseData[i++];
                        response.kjeAcousticModelFlag = (int)result.responseData[i++];
                        response.encryptedApiKey = (string)result.responseData[i++];
                        response.azureTTSApiKey = (string)result.responseData[i++];
                        
                        // 通知.
                        var NotificationDataList = result.responseData[i++].OfType<JsonData>().ToList();
                        // As with affiliations, an empty notification array leaves
                        // notificationDataList null.
                        if (NotificationDataList.Count != 0)
                        {
                            response.notificationDataList = new List<NotificationData>();
                            foreach (var notification in NotificationDataList)
                            {
                                // A row holds ID, Type, Title, Body and the start time at
                                // positions 0 to 4, then an optional end time, then the teacher
                                // and group-student flags.
                                int j = 0;
                                var dat = new NotificationData();
                                
                                dat.ID = (int)notification[j++];
                                dat.Type = (int)notification[j++];
                                dat.Title = (string)notification[j++];
                                dat.Body = (string)notification[j++];

                                // The start time is checked for null before it is cast to string.
                                var js1 = notification[j++];
                                if (js1 != null)
                                {
                                    if (DateTime.TryParseExact((string)js1, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var sta))
                                        dat.DataTime = sta;
                                }
                                else
                                {
                                    dat.DataTime = null;
                                }

                                // A row of 8 or more elements carries an end time at position 5,
                                // which moves the two flags to 6 and 7. A 7-element row has no end
                                // time, so EndDataTime is null and the flags come from 5 and 6.
                                // For example, [1, 2, "t", "b", null, 0, 1] gives TeacherNoticeFlg
                                // 0 and GroupStudentNoticeFlg 1.
                                if (notification.Count >= 8)
                                {
                                    var js = notification[j++];
                                    if (js != null)
                                    {
                                        if (DateTime.TryParseExact((string)js, "yyyy-MM-dd HH:mm:ss",
                                                    null, DateTimeStyles.None, out var lim))
                                            dat.EndDataTime = lim;
                                    }
                                    else
                                    {
                                        dat.EndDataTime = null;
                                    }
                                }
                                else
                                {
                                    dat.EndDataTime = null;
                                }
                                
                                // These reads use wherever j ended up, so they follow the length
                                // check above. A row shorter than 7 elements throws here, and the
                                // whole login parse returns null.
                                dat.TeacherNoticeFlg = (int)notification[j++];
                                dat.GroupStudentNoticeFlg = (int)notification[j++];
                                
                                response.notificationDataList.Add(dat);
                            }
                        }
                        
                        // These six flags are read without a length check at positions 20 to 25. A
                        // reply that stops before isWhisper throws, and the parse returns null.
                        response.isStudentCode = ((int)result.responseData[i++] == 1);
                        response.isStudentCodeInput = ((int)result.responseData[i++] == 1);
                        response.isNickName = ((int)result.responseData[i++] == 1);
                        response.isNickNameInput = ((int)result.responseData[i++] == 1);
                        response.isAzureTTS = ((int)result.responseData[i++] == 1);

                        response.isWhisper = ((int)result.responseData[i++] == 1);

                        // Count >= i + 1 means that index i exists. The four trailing strings are
                        // optional: with 27 elements only nickName is read, from 26, while
                        // studentCode and both Azure keys stay null. Each check uses the advanced
                        // i, so a missing field also skips every field after it.
                        if (result.responseData.Count >= i + 1)
                        {
                            var jdataNickName = result.responseData[i++];
                            // A null element becomes a null string directly and is not cast.
                            response.nickName = (jdataNickName == null) ? null : (string)jdataNickName;
                        }

                        if (result.responseData.Count >= i + 1)
                        {
                            var jdataStudentCode = result.responseData[i++];
                            response.studentCode = (jdataStudentCode == null) ? null : (string)jdataStudentCode;
                        }
                        
                        if (result.responseData.Count >= i + 1)
                        {
                            var jdataAzureOpenApiKey = result.responseData[i++];
                            response.encryptedAzureOpenApiKey = (jdataAzureOpenApiKey == null) ? null : (string)jdataAzureOpenApiKey;
                        }

                        if (result.responseData.Count >= i + 1)
                        {
                            var jdataAzureAiiApiKey = result.responseData[i++];
                            response.encryptedAzureApiKey = (jdataAzureAiiApiKey == null) ? null : (string)jdataAzureAiiApiKey;
                        }

                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Keeps only the response code, parsed like the other code-only responses.
        /// </summary>
        [System.Serializable]
        public class AccountLogoutResponse
        {
            public int responseCode;

            public static AccountLogoutResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        AccountLogoutResponse response = new AccountLogoutResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as AccountAddCodeResponse: the response code plus the unparsed raw body.
        /// </summary>
        [System.Serializable]
        public class AccountPasswordResponse
        {
            public int responseCode;
            public string responseRawData = "";

            public static AccountPasswordResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var response = new AccountPasswordResponse();

                        response.responseCode = (int)result.responseCode.Value;
                        response.responseRawData = result.responseRawData;
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Declares its own fields, with string times and an isTerm flag. ParseResult below does
        /// not fill an instance of this class; it returns an AccountLoginResponse instead.
        /// </summary>
        [System.Serializable]
        public class AccountRegistResponse
        {
            public int responseCode;

            public int userId;
            public string sessionId;
            public int newVerFlg;
            public string isName;
            public int phonemeSendProbability;
            
            public string organizationName;
            public int organizationID;
            public int accountType;
            public bool isTerm;

            public bool isClass;
            public bool isClassCode;
            public bool isSchool;

            /// <summary>
            /// Times are kept here as strings. The parse below builds
            /// AccountLoginResponse.AffiliationData with DateTime? values instead.
            /// </summary>
            public class AffiliationData
            {
                public int id;
                public string affiliationName;
                public string startTime;
                public string limitTime;
                public List<TeachingMaterialClass> teachingMaterialClassList;
            }

            public List<AffiliationData> affiliationList;

            public class TeachingMaterialClass
            {
                public string teachingMaterialName;
                public int teachingMaterialID;
                public int fontType;
                public string limitTime;
            }

            public List<TeachingMaterialClass> teachingMaterialClassList;

            public string userCode;
            public string devId;
            public int kjeAcousticModelFlag;

            public string encryptedApiKey;  // 下書き文字拡大ICWS OpenAI APIKey
            public string azureTTSApiKey;   // 自動音声生成TTS Azure APIKey

            public class NotificationData
            {
                public int ID;
                public int Type;
                public string Title;
                public string Body;
                public string DataTime;
                public string EndDataTime;
                public int TeacherNoticeFlg;
                public int GroupStudentNoticeFlg;
                
            }

            // 通知リスト.
            public List<NotificationData> notificationDataList;

            /// <summary>
            /// Returns an AccountLoginResponse, so callers get DateTime? times and TermVer rather
            /// than this class's isTerm. The layout matches the login parse up to the notification
            /// array at 19. The student-code, nickname, TTS, Whisper and Azure key fields are not
            /// read here and keep their defaults of false or null.
            /// </summary>
            public static AccountLoginResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                else
                {
                    try
                    {
                        int i = 1;

                        var response = new AccountLoginResponse();
                        response.responseCode = (int)result.responseCode.Value;
                        response.userId = (int)result.responseData[i++];
                        response.sessionId = (string)result.responseData[i++];
                        response.newVerFlg = (int)result.responseData[i++];
                        response.isName = (string)result.responseData[i++];
                        response.phonemeSendProbability = (int)result.responseData[i++];

                        response.organizationName = (string)result.responseData[i++];
                        response.organizationID = (int)result.responseData[i++];
                        response.accountType = (int)result.responseData[i++];
                        response.TermVer = (int)result.responseData[i++];

                        // Here any non-zero number counts as true, so a value of 2 gives true,
                        // while the login parse would give false for it.
                        response.isClass = ((int)result.responseData[i++] == 0 ? false : true);
                        response.isClassCode = ((int)result.responseData[i++] == 0 ? false : true);
                        response.isSchool = ((int)result.responseData[i++] == 0 ? false : true);

                        var affiliationList = result.responseData[i++].OfType<JsonData>().ToList();
                        if (affiliationList.Count != 0)
                        {
                            response.affiliationList = new List<AccountLoginResponse.AffiliationData>();
                            foreach (var affiliation in affiliationList)
                            {
                                int j = 0;
                                var dat = new AccountLoginResponse.AffiliationData();
                                dat.id = (int)affiliation[j++];
                                dat.affiliationName = (string)affiliation[j++];
                                var js1 = affiliation[j++];
                                if (js1 != null)
                                {
                                    if (DateTime.TryParseExact((string)js1, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var sta))
                                        dat.startTime = sta;
                                }
                                else
                                    dat.startTime = null;
                                var js = affiliation[j++];
                                if (js != null)
                                {
                                    if (DateTime.TryParseExact((string)js, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var lim))
                                        dat.limitTime = lim;
                                }
                                else
                                    dat.limitTime = null;



                                // Empty material arrays leave the list null, as in the login
                                // parse.
                                var teachingMaterialList = affiliation[j++].OfType<JsonData>().ToList();
                                if (teachingMaterialList.Count != 0)
                                {
                                    dat.teachingMaterialClassList = new List<AccountLoginResponse.TeachingMaterialClass>();
                                    foreach (var teachingMaterial in teachingMaterialList)
                                    {
                                        int k = 0;
                                        var mats = new AccountLoginResponse.TeachingMaterialClass();
                                        mats.teachingMaterialID = (int)teachingMaterial[k++];
                                        mats.teachingMaterialName = (string)teachingMaterial[k++];
                                        // Registration material rows have four elements: id, name,
                                        // fontType, then a single time that goes to limitTime.
                                        // startTime is not set in this method and stays null. A
                                        // null fontType becomes 0 instead of failing the cast.
                                        var js4 = teachingMaterial[k++];
                                        mats.fontType =js4 != null ? (int)js4 :  0;
                                        var js3 = teachingMaterial[k++];
                                        if (js3 != null)
                                        {
                                            if (DateTime.TryParseExact((string)js3, "yyyy-MM-dd HH:mm:ss",
                                                    null, DateTimeStyles.None, out var lim))
                                                mats.limitTime = lim;
                                        }
                                        else
                                            mats.limitTime = null;
                                        dat.teachingMaterialClassList.Add(mats);
                                    }
                                }
                                response.affiliationList.Add(dat);
                            }
                        }

                        response.userCode = (string)result.responseData[i++];
                        // A null devId becomes an empty string here, while the login parse casts
                        // the element directly.
                        var js2 = result.responseData[i++];
                        response.devId = js2 != null ? (string)js2 : "";
                        response.kjeAcousticModelFlag = (int)result.responseData[i++];
                        response.encryptedApiKey = (string)result.responseData[i++];
                        response.azureTTSApiKey = (string)result.responseData[i++];

                        // 通知.
                        var NotificationDataList = result.responseData[i++].OfType<JsonData>().ToList();
                        if (NotificationDataList.Count != 0)
                        {
                            response.notificationDataList = new List<AccountLoginResponse.NotificationData>();
                            foreach (var notification in NotificationDataList)
                            {
                                int j = 0;
                                var dat = new AccountLoginResponse.NotificationData();
                                
                                dat.ID = (int)notification[j++];
                                dat.Type = (int)notification[j++];
                                dat.Title = (string)notification[j++];
                                dat.Body = (string)notification[j++];

                                var js1 = notification[j++];
                                if (js1 != null)
                                {
                                    if (DateTime.TryParseExact((string)js1, "yyyy-MM-dd HH:mm:ss",
                                                null, DateTimeStyles.None, out var sta))
                                        dat.DataTime = sta;
                                }
                                else
                                {
                                    dat.DataTime = null;
                                }

                                // Uses the same 8-element rule as the login parse: the end time is
                                // present only in rows of 8 or more elements, and the two flags
                                // shift with it.
                                if (notification.Count >= 8)
                                {
                                    var js = notification[j++];
                                    if (js != null)
                                    {
                                        if (DateTime.TryParseExact((string)js, "yyyy-MM-dd HH:mm:ss",
                                                    null, DateTimeStyles.None, out var lim))
                                            dat.EndDataTime = lim;
                                    }
                                    else
                                    {
                                        dat.EndDataTime = null;
                                    }
                                }
                                else
                                {
                                    dat.EndDataTime = null;
                                }
                                
                                dat.TeacherNoticeFlg = (int)notification[j++];
                                dat.GroupStudentNoticeFlg = (int)notification[j++];
                                
                                response.notificationDataList.Add(dat);
                            }
                        }
                        
                        // The reply may end right after the notification array, because no later
                        // index is read.
                        return response;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            
        }

    }
}
