/*
 * Sends account requests to the game server and runs the two login flows, ID plus password and QR
 * code, that route the player to the next scene. Each request coroutine packs its arguments into a
 * positional object array and serializes it with LitJson. It then yields the shared Connect
 * coroutine, collects the result through a callback into locals, parses a typed response and hands
 * it to the caller's callback. AccountLogin_IDPW and AccountLogin_QR first finish any pending
 * logout, then call the private six-parameter AccountLogin. That method calls the raw login
 * request, copies the reply into PlayData.Instance and UserDataSave, and may show an update popup.
 * The public flow then reads PlayData flags such as IsLoginAccountType and bRegistrationScene to
 * pick a scene, so the login must finish before that routing runs.
 */
using BestHTTP.JSON.LitJson;
using Cysharp.Threading.Tasks;
using Project;
using System;
using System.Collections;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AccountType = Project.Common.PlayData.LoginAccountType;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        /// api URL
        /// </summary>
        public const string apiUri = "/api";
        /// <summary>
        /// auth URL
        /// </summary>
        public const string authUri = "/api/auth";
        /// <summary>
        /// account URL
        /// </summary>
        public const string accountUri = "/api/account";
        //素材アンケートリクエスト用
        public const string materialUri = "/api/material";
        /// <summary>
        /// organization URL
        /// </summary>
        public const string organizationUri = "/api/organization";
        /// <summary>
        /// home URL
        /// </summary>
        public const string homeUri = "/api/home";
        /// <summary>
        /// pbox URL
        /// </summary>
        public const string pboxUri = "/api/pbox";
        /// <summary>
        /// notice URL
        /// </summary>
        public const string noticeUri = "/api/notice";
        /// <summary>
        /// mission URL
        /// </summary>
        public const string missionUri = "/api/mission";
        /// <summary>
        /// friend URL
        /// </summary>
        public const string friendUri = "/api/friend";
        /// <summary>
        /// inventory URL
        /// </summary>
        public const string inventoryUri = "/api/inventory";
        /// <summary>
        /// gacha URL
        /// </summary>
        public const string gachaUri = "/api/gacha";
        /// <summary>
        /// quest URL
        /// </summary>
        public const string questUri = "/api/quest";
        /// <summary>
        /// MiniLesson URL
        /// </summary>
        public const string miniLessonUri = "/api/training";
        /// <summary>
        /// story URL
        /// </summary>
        public const string storyUri = "/api/story";
        /// <summary>
        /// sayit URL
        /// </summary>
        public const string sayitUri = "/api/sayit";
        /// <summary>
        /// roleplay URL
        /// </summary>
        public const string roleplayUri = "/api/roleplay";
        /// <summary>
        /// spkng_tr URL
        /// </summary>
        public const string spkngTrUri = "/api/spkng_tr";
        /// <summary>
        /// collaboration URL
        /// </summary>
        public const string collaborationUri = "/api/collaboration";
        /// <summary>
        /// profile URL
        /// </summary>
        public const string profileUri = "/api/profile";
        /// <summary>
        /// record URL
        /// </summary>
        public const string recordUri = "/api/record";
        /// <summary>
        /// guild URL
        /// </summary>
        public const string guildUri = "/api/guild";
        /// <summary>
        /// setting URL
        /// </summary>
        public const string settingUri = "/api/setting";
        /// <summary>
        /// billing URL
        /// </summary>
        public const string billingUri = "/api/billing";
        /// <summary>
        /// minigame URL
        /// </summary>
        public const string miniGameUri = "/api/minigame";
        /// <summary>
        /// studymap URL
        /// </summary>
        public const string studyMapUri = "/api/studymap";
        //修了証発行
        public const string admincmdUri = "/api/admincmd";
        /// <summary>
        /// api 接続 時間制限
        /// </summary>
        public const float API_TIME_OUT = 10.0f;
        /// <summary>
        /// アセットバンドル 接続 時間制限
        /// </summary>
        public const float AB_TIME_OUT = 5.0f;

        public const int TRY_COUNT = 6;




        // 課金設定をするリンク
        private const string GOOGLE_PLAY_SUBSCRIPTION_DEEPLINK = "https://play.google.com/store/account/subscriptions";
        private const string ITUNES_SUBSCRIPTION_DEEPLINK = "itms-apps://apps.apple.com/account/subscriptions";
        private const string MICROSOFT_SUBSCRIPTION_DEEPLINK = "https://account.microsoft.com/services/";
        // アプリ更新のストアリンク(Microsoft Store のダウンロードと更新)
        private const string MICROSOFT_STORE_UPDATE_LINK = "ms-windows-store://downloadsandupdates";

        // FAQリンク
        private const string HOMEPAGE_FAQ_LINK = "https://app-site.example/faq/";
        private const string PRIVACY_POLICY = "https://company-site.example/priv/";

        // 重複レシート決済認証エラー用ポップアップ
        const string DUPLICATION_RECEIPT_ERROR_POPUP_PATH = "Prefabs/UI/root_popup_support_cont15_layout_root";
        const string DUPLICATION_RECEIPT_ERROR_POPUP_RESTORE_PATH = "Prefabs/UI/root_popup_support_cont16_layout_root";

        // セッションID
        string m_SessionId;
        int m_ReqCnt;


        /// <summary>
        /// account API "change_addcode"  請求
        /// </summary>
        /// <param name="studentCode"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountAddCode(string studentCode, Action<AccountAddCodeResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // The server reads arguments by position. LitJson serializes the array as a JSON
            // array, so a studentCode of "S01" becomes the body ["S01"].
            object[] reqData = { studentCode };

            // Coroutines cannot return values, so Connect reports through the lambda below into
            // these locals. They stay null if the callback never fires.
            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            // The meaning of the seven flags is decided inside Connect. This call passes true for
            // the last one, while the change_ methods below pass false for the same endpoint
            // paths.
            yield return Connect(g_ServerUri + accountUri + "/change_addcode",
                       JsonMapper.ToJson(reqData), true, true, true, true, true, true, true,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));

            // Parsing runs whether or not the call succeeded. The check below picks out a reply
            // that succeeded but could not be parsed.
            AccountAddCodeResponse accountAddCodeResponse = AccountAddCodeResponse.ParseResult(webApiResult);
            if (webApiResult != null && webApiResult.isSuccess && accountAddCodeResponse == null)
            {
                // The generic unknown-error popup is awaited before the caller hears back. The
                // callback still runs afterwards with a null response.
                yield return ShowErrorPopup(ERROR_UNKNOWN, "", null);
            }
            // The callback runs on every path, failure included, so callers must null-check the
            // response and the connection.
            result?.Invoke(accountAddCodeResponse, webApiConnect);
        }




        /// <summary>
        /// account API "change_addname"  請求
        /// </summary>
        /// <param name="nickname"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountAddName(string nickname, Action<AccountAddNameResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Same request pattern as AccountAddCode. The body for nickname "Taro" is ["Taro"].
            object[] reqData = { nickname };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/change_addname",
                       JsonMapper.ToJson(reqData), true, true, true, true, true, true, true,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));

            // A successful call whose reply fails to parse is again turned into the unknown-error
            // popup.
            AccountAddNameResponse accountAddNameResponse = AccountAddNameResponse.ParseResult(webApiResult);
            if (webApiResult != null && webApiResult.isSuccess && accountAddNameResponse == null)
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "", null);
            }
            // Runs on failure too, with a null response.
            result?.Invoke(accountAddNameResponse, webApiConnect);
        }




        /// <summary>
        /// account API "change_addcode" 変更
        /// </summary>
        /// <param name="code"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountChangeAddcode(string code, Action<AccountChangeAddcodeResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Posts to the same change_addcode path as AccountAddCode, but with the last Connect
            // flag false and without the unknown-error popup.
            object[] reqData = { code };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/change_addcode", JsonMapper.ToJson(reqData), true, true, true, true, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));
            // A null parse result goes straight to the caller with no popup of its own.
            AccountChangeAddcodeResponse response = AccountChangeAddcodeResponse.ParseResult(webApiResult);

            result?.Invoke(response, webApiConnect);
        }




        /// <summary>
        /// account API "change_addname" 変更
        /// </summary>
        /// <param name="code"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountChangeAddname(string code, Action<AccountChangeAddnameResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Uses the same change_addname path as AccountAddName, with the last flag false.
            object[] reqData = { code };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/change_addname", JsonMapper.ToJson(reqData), true, true, true, true, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));
            // A null result is passed through unchanged, as in AccountChangeAddcode.
            AccountChangeAddnameResponse response = AccountChangeAddnameResponse.ParseResult(webApiResult);

            result?.Invoke(response, webApiConnect);
        }




        /// <summary>
        /// account API "change_password" 変更
        /// </summary>
        /// <param name="code"></param>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountChangePassword(string code, Action<AccountChangePasswordResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Only the single value is sent; the body for "pw1" is ["pw1"].
            object[] reqData = { code };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/change_password", JsonMapper.ToJson(reqData), true, true, true, true, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));
            // The caller gets either the parsed response or null.
            AccountChangePasswordResponse response = AccountChangePasswordResponse.ParseResult(webApiResult);

            result?.Invoke(response, webApiConnect);
        }




        /// <summary>
        /// account API "confirm" 請求
        /// </summary>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountConfirm(string loginId, string accountId, string pw, int appVer, Action<AccountConfirmResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Order is loginId, accountId, pw, appVer. Reordering breaks the server's positional
            // reading; for example ("", "A1", "pw", 5) becomes ["","A1","pw",5].
            object[] reqData = { loginId, accountId, pw, appVer };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            // The third and fourth flags are false here, as in the raw login call, unlike the
            // account-change calls.
            yield return Connect(g_ServerUri + accountUri + "/confirm", JsonMapper.ToJson(reqData), true, true, false, false, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));
            // The login flows read accountType, id and name from this response.
            AccountConfirmResponse response = AccountConfirmResponse.ParseResult(webApiResult);

            result?.Invoke(response, webApiConnect);
        }




        /// <summary>
        /// account API "delete"  請求
        /// </summary>
        /// <param name="result"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public IEnumerator AccountDelete(Action<AccountDeleteResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // An empty array serializes to [], so the request carries no arguments.
            object[] reqData = {};

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/delete", JsonMapper.ToJson(reqData), true, true, true, true, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));

            // The callback receives the parse result even when the call failed.
            AccountDeleteResponse accountDeleteResponse = AccountDeleteResponse.ParseResult(webApiResult);

            result?.Invoke(accountDeleteResponse, webApiConnect);
        }


        /// <summary>
        /// The raw login request. It is called only through the six-parameter overload, which
        /// supplies versions, device id and push token.
        /// </summary>
        private IEnumerator AccountLogin(string inLoginId, string accountId, string pw, int inAppVersion, int inDataVersion, string deviceId, string inPushToken, Action<AccountLoginResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Runs before every login request, so each login starts from InitReqCnt's state.
            InitReqCnt();
            // Seven positional values. The ID+PW path sends an empty login id, and the QR path
            // sends an empty account id and password.
            object[] reqData = { inLoginId, accountId, pw, inAppVersion, inDataVersion, deviceId, inPushToken };

            ApiResult webApiResult = null;
            ApiConnection webApiConnect = null;
            yield return Connect(g_ServerUri + accountUri + "/login", JsonMapper.ToJson(reqData), true, true, false, false, true, true, false,
                       (ret, apiRet) => { webApiResult = ret; webApiConnect = apiRet; },
                       new ErrorHandler(errorHandler, false));

            // The result is handed back even when null; the caller checks its own error local
            // first.
            AccountLoginResponse accountLoginResponse = AccountLoginResponse.ParseResult(webApiResult);
            result?.Invoke(accountLoginResponse, webApiConnect);
        }

        // ID+PWログイン呼び出し
        public IEnumerator AccountLogin_IDPW(string accountId, string pw, bool isConfirm = true)
        {
            // Starts true so that login still happens when isConfirm is false or the confirm reply
            // is null.
            bool isLoginCall = true;
            bool isError = false;
            // Set when the logout error code is "-101", which triggers the re-login recovery
            // below.
            bool is101Error = false;

            //ログアウト
            if (PlayData.Instance.isLogOutFlow)
            {
                // Cleared before logging out so the nested AccountLogin_IDPW or AccountLogin_QR
                // calls below skip this branch and cannot recurse again.
                PlayData.Instance.isLogOutFlow = false;
                // The success callback does nothing. Only errors change the flow here.
                yield return AccountLogout(() => { }, (error) => 
                {
                    isError = true;
                    is101Error = error.errorCode.Equals("-101");
                });

                if (isError)
                {
                    // On "-101", the player logs back in with the saved credentials, then logs out
                    // again. Only if that second logout succeeds does the flow continue.
                    if (is101Error)
                    {
                        if (PlayData.Instance.IsLoginID_PW)
                        {
                            // These are stored by the login overload for DedicatedTerminal
                            // accounts.
                            string tempAccountId = PlayData.Instance.SaveAccountID;
                            string tempPw = PlayData.Instance.SaveAccountPW;

                            // isConfirm false skips the confirm request, so the saved credentials
                            // go straight to login.
                            yield return Instance.AccountLogin_IDPW(tempAccountId, tempPw, false);
                        }
                        else
                        {
                            string tempId = PlayData.Instance.LoginId;

                            // QR re-login uses the saved LoginId with isShowTerm true.
                            yield return Instance.AccountLogin_QR("", tempId, true);
                        }

                        bool isRetryError = false;
                        // The retry logout decides whether the login can go on.
                        yield return Instance.AccountLogout((response, connect) => { }, (error) => { isRetryError = true; });
                        if (!isRetryError)
                        {
                            // The account state is cleared and isError is reset, so the login
                            // below proceeds.
                            PlayData.Instance.ResetAccount();
                            isError = false;
                        }
                        else
                        {
                            // The retry logout failed. The player returns to Boot, and isError
                            // stays true so the method stops below.
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                    }
                    else
                    {
                        // Any error code other than "-101" sends the player to Boot and ends the
                        // flow.
                        SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                    }
                }
                else
                {
                    // A clean logout clears account state before the new login.
                    PlayData.Instance.ResetAccount();
                }
            }

            // Reached after any logout failure that was not recovered.
            if (isError)
            {
                //ここからの処理はしない
                yield break;
            }

            // In the registration scene, an account that is already registered is refused. It
            // matches if accountId equals any saved UserCode or the current UserCode; for example,
            // "A1" being saved triggers the popup.
            if (PlayData.Instance.bRegistrationScene)
            {
                bool isCheck = false;
                // The list is fetched again on each iteration and on each comparison.
                for (int i = 0; i < UserDataSave.Instance.GetUserDataList().Count; i++)
                {
                    if (accountId == UserDataSave.Instance.GetUserDataList()[i].UserCode)
                    {
                        isCheck = true;
                        break;
                    }
                }
                if (accountId == PlayData.Instance.UserCode)
                {
                    isCheck = true;
                }

                if (isCheck)
                {
                    // The popup tells the player the account is already registered.
                    GameObject popup = PopupManager.GetPopupEmptyMidium(null);
                    // OK releases the popup, sets IsSolvitraFlag and returns to InputLogin.
                    popup.GetComponent<Solvitra_PopupController>().DataRepair(null, null, "既に登録済みのアカウントです。" + System.Environment.NewLine + "別のアカウントをご利用ください。", () =>
                    {
                        PopupManager.ReleasePopup();
                        PlayData.Instance.IsSolvitraFlag = true;
                        SceneChanger.LoadScene(SceneChanger.Scene.InputLogin, SceneChanger.TransType.Loading);
                    },null,null,null);
                    // The coroutine ends right after showing the popup and does not wait for OK.
                    yield break;
                }
            }

            // Sent so the server can judge the client version.
            int appVer = PlayData.GetAppVersion();

            // The confirm step learns the account type and organization before deciding whether to
            // log in.
            if (isConfirm)
            {
                yield return AccountConfirm("", accountId, pw, appVer, (res,api) => 
                {
                    // A null reply leaves isLoginCall true, so login still happens.
                    if (res == null) return;
                    // This flag drives the no-login branch at the end of the method.
                    PlayData.Instance.isAccountConfirmDedicatedTerminal = res.accountType == ((int)AccountType.DedicatedTerminal);
                    // Credentials are kept in PlayData for later use.
                    PlayData.Instance.saveForLater_ID = accountId;
                    PlayData.Instance.saveForLater_PW = pw;

                    PlayData.Instance.accountConfirmOrganizationID = res.id;
                    PlayData.Instance.accountConfirmOrganizationName = res.name;

                    // Login proceeds only for SharedTerminalPersonal, or when id is 0. A
                    // DedicatedTerminal reply with id 12 skips login and goes to
                    // OrganizationRegistConf.
                    isLoginCall = (res.accountType == ((int)AccountType.SharedTerminalPersonal)) || (res.id == 0);
                },(error) => 
                {
                    // Any confirm error stops the flow below and leaves scene changes to the error
                    // handling.
                    isError = true;
                });
            }
            if (isError)
            {
                yield break;
            }

            // Set before login, so a later -101 recovery takes the ID+PW branch.
            PlayData.Instance.IsLoginID_PW = true;


            if (isLoginCall)
            {
                // True when either the account id or the password is empty.
                PlayData.Instance.IsLoginIrregular = string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(pw);
                // The login id and organization code are empty on this path, and isLogOut is
                // false.
                yield return AccountLogin("", accountId, pw, "", false, false);

                // In registration the overload has already loaded AccountManagement, or it failed.
                if (PlayData.Instance.bRegistrationScene)
                {
                    yield break;
                }
                // The flag is consumed here so the next login does not stop early.
                if (PlayData.Instance.IsLogOutError)
                {
                    PlayData.Instance.IsLogOutError = false;
                    yield break;
                }

                // 団体ファイル
                if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()))
                {
                    // Shared-terminal accounts always go to organization registration, skipping
                    // the terms check.
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistConf, SceneChanger.TransType.Loading);
                    yield break;
                }

                // Terms are shown when the local version is behind the server's; for example, 3 <
                // 4 opens the terms popup chain. The check is skipped when the bundle info list is
                // null.
                if (AssetBundleManager.Instance.isAssetBundleInfoList != null && PlayData.Instance.TermVer < AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer)
                {
                    // Needs a GameObject named uGuiCanvas in the active scene.
                    var prefab = ResourceAccessor.GetPrefab("solvitra_registconfirm_popup", GameObject.Find("uGuiCanvas").transform);
                    prefab.GetComponent<Solvitra_PopupController>().DataRepair(null, null, null, () => 
                    { 
                        var prefab2 = ResourceAccessor.GetPrefab("solvitra_organizationregistconfirm", GameObject.Find("uGuiCanvas").transform);
                        // Agreeing records consent through CheckAuthAgree. Declining returns the
                        // player to Title.
                        prefab2.GetComponent<Solvitra_OrganizationRegistConfirm>().DataRepair(DataManager.Instance.GetTermsStrings(), () =>  
                        {
                            // Started as a separate coroutine, so this login coroutine does not
                            // wait for it.
                            StartCoroutine(CheckAuthAgree());
                        }, () => 
                        {
                            PlayData.Instance.IsSolvitraFlag = true;
                            SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                        });
                    },null,null,null);
                }
                else if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()) == true)
                {
                    // An account with no organization goes to general registration.
                    PlayData.Instance.IsSolvitraFlag = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.GeneralRegistList, SceneChanger.TransType.Loading);
                }
                else if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.DedicatedTerminal.ToString()) == true)
                {
                    // The school flag comes from the stored login response.
                    PlayData.Instance.IsSolvitraFlag = PlayData.Instance.accountLoginResponseData.isSchool;

                    // MaterialList is used when changing material, otherwise
                    // PlayUseOrganizationNo.
                    SceneChanger.Scene scene = (PlayData.Instance.bChangeMaterialScene ? SceneChanger.Scene.MaterialList : SceneChanger.Scene.PlayUseOrganizationNo);
                    if (PlayData.Instance.bRegistrationScene)
                    {
                        // Registration overrides both choices and uses the Base transition below.
                        scene = SceneChanger.Scene.AccountManagement;
                    }
                    SceneChanger.TransType trans = (PlayData.Instance.bRegistrationScene ? SceneChanger.TransType.Base : SceneChanger.TransType.Loading);
                    SceneChanger.LoadScene(scene, trans);
                }
                else
                {
                    // Any other account type falls back to Title.
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                }
            }
            else
            {
                // Login was skipped after confirm. A DedicatedTerminal account with an
                // organization goes to organization registration.
                if (PlayData.Instance.isAccountConfirmDedicatedTerminal)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistConf, SceneChanger.TransType.Loading);
                }
            }
        }

        // QR認証ログイン呼び出し
        public IEnumerator AccountLogin_QR(string organizationCode, string inLoginId, bool isShowTerm = false)
        {
            // Tracks the same logout failure cases as in AccountLogin_IDPW.
            bool isError = false;
            bool is101Error = false;

            //ログアウト
            if (PlayData.Instance.isLogOutFlow)
            {
                // Cleared first so the nested re-logins below skip the logout branch.
                PlayData.Instance.isLogOutFlow = false;
                yield return AccountLogout(() => { }, (error) => {
                    isError = true;
                    // "-101" selects the re-login recovery.
                    is101Error = error.errorCode.Equals("-101");
                });

                if (isError)
                {
                    if (is101Error)
                    {
                        if (PlayData.Instance.IsLoginID_PW)
                        {
                            string tempAccountId = PlayData.Instance.SaveAccountID;
                            string tempPw = PlayData.Instance.SaveAccountPW;

                            // The saved credentials are reused without the confirm step.
                            yield return Instance.AccountLogin_IDPW(tempAccountId, tempPw, false);
                        }
                        else
                        {
                            string tempId = PlayData.Instance.LoginId;

                            // Re-login with the saved LoginId and the terms check enabled.
                            yield return Instance.AccountLogin_QR("", tempId, true);
                        }

                        bool isRetryError = false;
                        // This second logout decides whether the flow continues.
                        yield return Instance.AccountLogout((response, connect) => { }, (error) => { isRetryError = true; });
                        if (!isRetryError)
                        {
                            // The account is reset and the flow goes on to the QR login.
                            PlayData.Instance.ResetAccount();
                            isError = false;
                        }
                        else
                        {
                            // The retry failed, so the player returns to Boot and the flow stops.
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }
                    }
                    else
                    {
                        // Any other logout error also returns the player to Boot.
                        SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                    }
                }
                else
                {
                    // A clean logout clears the account state first.
                    PlayData.Instance.ResetAccount();
                }
            }

            // Stops after any logout failure that was not recovered.
            if (isError)
            {
                //ここからの処理はしない
                yield break;
            }

            // True when no login id was read.
            PlayData.Instance.IsLoginIrregular = string.IsNullOrEmpty(inLoginId);
            // The account id and password are empty. The organization code is passed through for
            // storage.
            yield return AccountLogin(inLoginId, "", "", organizationCode, false, false);

            // The overload has already handled registration scenes.
            if (PlayData.Instance.bRegistrationScene)
            {
                yield break;
            }
            // The flag is consumed so the next login is not cut short.
            if (PlayData.Instance.IsLogOutError)
            {
                PlayData.Instance.IsLogOutError = false;
                yield break;
            }

            // Terms are offered only when isShowTerm is true and the local term version is behind
            // the server's.
            if ((AssetBundleManager.Instance.isAssetBundleInfoList != null && PlayData.Instance.TermVer < AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer) && isShowTerm)
            {
                // Stays true while the terms screens are open and is cleared by either choice.
                PlayData.Instance.isTermVer = true;
                var prefab = ResourceAccessor.GetPrefab("solvitra_registconfirm_popup", GameObject.Find("uGuiCanvas").transform);
                prefab.GetComponent<Solvitra_PopupController>().DataRepair(null, null, null, () =>
                {
                    var prefab2 = ResourceAccessor.GetPrefab("solvitra_organizationregistconfirm", GameObject.Find("uGuiCanvas").transform);
                    prefab2.GetComponent<Solvitra_OrganizationRegistConfirm>().DataRepair(DataManager.Instance.GetTermsStrings(), () =>
                    {
                        PlayData.Instance.isTermVer = false;
                        // Consent is recorded and the scene is chosen in CheckAuthAgree.
                        StartCoroutine(CheckAuthAgree());
                    }, () =>
                    {
                        PlayData.Instance.isTermVer = false;
                        // Declining the terms returns the player to Title.
                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                    });
                }, null, null, null);
            }
            else if (PlayData.Instance.bChangeMaterialScene)
            {
                // MaterialList only when isShowTerm is true, otherwise Title.
                SceneChanger.LoadScene(isShowTerm ? SceneChanger.Scene.MaterialList : SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
            }
            else
            {
                //プレイ場合は学習者画面に飛ぶ
                SceneChanger.Scene scene = (isShowTerm ? SceneChanger.Scene.PlayUseOrganizationNo : SceneChanger.Scene.Title);
                // Registration always goes to AccountManagement.
                if (PlayData.Instance.bRegistrationScene)
                {
                    scene = SceneChanger.Scene.AccountManagement;
                }

                // Registration uses the Base transition; everything else uses Loading.
                SceneChanger.TransType trans = (PlayData.Instance.bRegistrationScene ? SceneChanger.TransType.Base : SceneChanger.TransType.Loading);
                SceneChanger.LoadScene(scene, trans);
            }
        }

        /// <summary>
        /// Performs the login and stores its result. It returns without a scene change on error, so
        /// callers decide what follows.
        /// </summary>
        private IEnumerator AccountLogin(string inLoginId, string accountId, string pw, string organizationCode, bool isShowTerm = false, bool isLogOut = false)
        {
            AccountLoginResponse webApiLoginRespons = null;
            ApiConnection apiConnect = null;
            Error error = null;
            // Sent as the app version.
            int appMustVer = PlayData.GetAppVersion();
            // The data version currently held in PlayData.
            int dataMustVer = PlayData.Instance.DataVersion;

            // Forwarded to the server with the login.
            string token = PlayData.GetPushToken();

            //ログイン処理
            string devideId = (PlayData.Instance.bRegistrationScene ? "" : PlayData.Instance.DeviceID);//登録・変更からのログインの場合、deviceidは'空'を投げる
            // The response, the connection and any error are captured through callbacks.
            yield return AccountLogin(inLoginId, accountId, pw, appMustVer, dataMustVer, devideId, token, (res, apiRet) =>
            {
                webApiLoginRespons = res; apiConnect = apiRet;
            }, (err) =>
            {
                error = err;
            });

            // On error, PlayData is left untouched and nothing else happens here.
            if (error != null)
            {
                yield break;
            }

            // Stored even when null, and read later by the DedicatedTerminal routing.
            PlayData.Instance.accountLoginResponseData = webApiLoginRespons;

            // A null reply without an error skips to the scene check at the end.
            if (webApiLoginRespons != null)
            {
                // Registration with an account already signed in stores the new account as a
                // separate UserData entry. The current PlayData session is not overwritten.
                if(PlayData.Instance.bRegistrationScene && (string.IsNullOrEmpty(PlayData.Instance.UserCode) == false))
                {
                    UserData userdata = new UserData();
                    userdata.UserCode = webApiLoginRespons.userCode;
                    // True only for DedicatedTerminal accounts.
                    userdata.LoginStatus = webApiLoginRespons.accountType == ((int)AccountType.DedicatedTerminal);
                    userdata.LoginID = inLoginId;
                    userdata.Password = pw;
                    userdata.OrganizationName = webApiLoginRespons.organizationName;
                    userdata.OrganizationCode = organizationCode;
                    userdata.OrganizationID = webApiLoginRespons.organizationID;
                    userdata.SessionId = webApiLoginRespons.sessionId;
                    userdata.DeviceID = webApiLoginRespons.devId;

                    // DedicatedTerminal with organization 0 maps to None, any other organization
                    // to DedicatedTerminal, and every other type to SharedTerminalPersonal.
                    if(webApiLoginRespons.accountType == ((int)AccountType.DedicatedTerminal))
                    {
                        if (webApiLoginRespons.organizationID == 0)
                        { //ライセンス認証も登録（学習者）もしていない状態
                            userdata.LoginAccountType = PlayData.LoginAccountType.None.ToString();
                        }
                        else
                        {//入力ファイルの場合
                            userdata.LoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
                        }
                    }
                    else
                    {
                        userdata.LoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonal.ToString();
                    }

                    // An empty password marks the entry as a QR login in SetUserData.
                    if (string.IsNullOrEmpty(pw))
                    {
                        //QR
                        UserDataSave.Instance.SetUserData(userdata, true);
                    }
                    else
                    {
                        //ID+PW
                        UserDataSave.Instance.SetUserData(userdata, false);
                    }
                    // Persists the user data after the new entry has been set.
                    UserDataSave.Instance.SaveData(UserDataSave.Instance.GetUserData());

                    // Organization data is reset and the registration-complete popup is awaited
                    // before moving to AccountManagement.
                    PlayData.Instance.InitOrganization();
                    PlayData.Instance.IsSolvitraFlag = true;
                    yield return OrganizationAccountWithPersonalIdentification();

                    SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, SceneChanger.TransType.Loading);

                    yield break;
                }

                // The reply is copied into PlayData for the current session.
                PlayData.Instance.TermVer = webApiLoginRespons.TermVer;
                PlayData.Instance.UserID = webApiLoginRespons.userId;
                PlayData.Instance.DeviceID = webApiLoginRespons.devId;
                PlayData.Instance.SessionId = webApiLoginRespons.sessionId;
                PlayData.Instance.UserCode = webApiLoginRespons.userCode;
                PlayData.Instance.MailOrganizationID = webApiLoginRespons.organizationID;
                PlayData.Instance.MailOrganizationName = webApiLoginRespons.organizationName;//ユーザーのデフォルトグループ（間違いではない）


                // The saved entry for this user code gets the new session id.
                UserDataSave.Instance.SessionIdChange(PlayData.Instance.UserCode);

                if (webApiLoginRespons.accountType == ((int)AccountType.DedicatedTerminal))
                {
                    // Kept for the -101 re-login in AccountLogin_IDPW. They are empty strings on
                    // the QR path.
                    PlayData.Instance.SaveAccountID = accountId;
                    PlayData.Instance.SaveAccountPW = pw;
                    // Organization 0 means the account is neither licensed nor registered as a
                    // learner.
                    if (webApiLoginRespons.organizationID == 0)//id=>0
                    { //ライセンス認証も登録（学習者）もしていない状態
                        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
                    }
                    else
                    {
                        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();//入力
                        PlayData.Instance.isIAP = true;
                    }
                    //スタジオ専用
                    PlayData.Instance.OrganizationCode = organizationCode;
                    // The QR read result supplies LoginId when one exists.
                    if (PlayData.Instance.isQRReaderControllerReadResult != null)
                    {
                        PlayData.Instance.LoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
                    }
                    PlayData.Instance.LoginStatus = true;
                }
                else
                {
                    // Every account type other than DedicatedTerminal becomes
                    // SharedTerminalPersonal.
                    PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonal.ToString();
                    PlayData.Instance.isIAP = true;
                }
                // Only 1 enables the flag; 0 or any other value disables it.
                PlayData.Instance.KJEAcousticModelControlFlag = webApiLoginRespons.kjeAcousticModelFlag == 1 ? true : false;
                PlayData.Instance.PhonemeSendProbability = webApiLoginRespons.phonemeSendProbability;

                // 団体かどうか
                if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()) == false)
                {
                    // Shared-terminal accounts keep their existing IsSolvitraFlag.
                    PlayData.Instance.IsSolvitraFlag = webApiLoginRespons.isSchool;
                }

                // Feature flags taken from the login reply.
                PlayData.Instance.IsPaidAccount = webApiLoginRespons.isAzureTTS;
                PlayData.Instance.IsWhisperAccount = webApiLoginRespons.isWhisper;

                // The shared-terminal login id is likewise taken from the QR read result.
                if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonal.ToString() && PlayData.Instance.isQRReaderControllerReadResult != null)
                {
                    PlayData.Instance.LoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
                }

                // Registration without an existing account ends in AccountManagement, skipping the
                // update popup.
                if (PlayData.Instance.bRegistrationScene)
                {
                    PlayData.Instance.InitOrganization();
                    PlayData.Instance.IsSolvitraFlag = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, SceneChanger.TransType.Loading);
                    yield break;
                }
                else
                {
                    // Both callers in this file pass false, so this early exit is not taken from
                    // them.
                    if (isLogOut)
                    {
                        //ログアウト時は、アプリ更新ポップアップ表示不要のため遷移だけして処理終了します。
                        //毎回ログアウト時アプリ更新ポップアップが表示されるのは変なので、このような対応になっています。
                        yield break;
                    }
                }

                // retButton is set by either button, and isStore only by the store button.
                bool retButton = false;
                bool isStore = false;
                // Only a newVerFlg of 1 shows the update prompt.
                if (webApiLoginRespons.newVerFlg == 1)
                {
                    var popup = PopupManager.GetSolvitra_OkCancelSmallBluePopup(null).GetComponent<Solvitra_PopupController>();
                    popup.SetOkButtonName("ストアへ");
                    popup.SetCancelButtonName("あとで");
                    popup.DataRepair("アップデート", null, "新しいバージョンがあります。\nアップデートしてください。", () => 
                    {
                        retButton = true;
                        isStore = true;
                        PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall();
                    }, () => 
                    { 
                        retButton = true;
                        PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall();
                    },null,null);

                    // Polls once per frame until a button is pressed.
                    while (!retButton)
                    {
                        yield return null;
                    }
                    if (isStore)
                    {
                        // Opens the store update page; the login flow then continues.
                        Application.OpenURL(MICROSOFT_STORE_UPDATE_LINK);
                    }
                }
            }

            //フラグによって、シーンの遷移先を分ける
            if (SceneManager.GetActiveScene().name != "Title")
            {
                // Outside Title, a DedicatedTerminal login outside AccountManagement shows the
                // completion popup and waits. This also runs when the reply was null, using the
                // IsLoginAccountType set by an earlier login.
                if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.DedicatedTerminal.ToString()))
                {
                    if (SceneManager.GetActiveScene().name != SceneChanger.Scene.AccountManagement.ToString())
                    {
                        yield return OrganizationAccountWithPersonalIdentification();
                    }
                }
            }
        }

        public IEnumerator CheckAuthAgree()
        {
            // The caller must have checked that isAssetBundleInfoList is non-null, as both login
            // flows do before starting this.
            int termVersion = AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer;
            // Both callbacks are empty, so the scene change below happens even if recording
            // consent fails.
            yield return WebApiManager.Instance.AuthAgree(termVersion, (res, api) =>
            {
            }, (error) =>
            {
            });
           
            // Choosing general mode on Title carries over into isGeneralMode.
            if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
            {
                PlayData.Instance.isGeneralMode = true;
            }
            {
                // This block always runs: registration goes to AccountManagement, otherwise
                // PlayUseOrganizationNo.
                var scene = (PlayData.Instance.bRegistrationScene ? SceneChanger.Scene.AccountManagement : SceneChanger.Scene.PlayUseOrganizationNo);
                SceneChanger.LoadScene(scene, SceneChanger.TransType.Loading); 
            }
        }

        /// <summary>
        /// Shows a completion popup and yields until the player taps it.
        /// </summary>
        IEnumerator OrganizationAccountWithPersonalIdentification()
        {
            // Set by either tap target below.
            bool isPush = false;

            // Loaded from Resources and placed under uGuiCanvas, which must exist.
            GameObject popup = Instantiate(Resources.Load("Prefabs/UI/solvitra_group_login_comp_popup"), GameObject.Find("uGuiCanvas").transform) as GameObject;
            // The prefab's first Button closes the wait.
            popup.GetComponentInChildren<Button>().onClick.AddListener(() => 
            {
                isPush = true;
            });
            // A transparent Button added to the child named Image lets a tap on the image finish
            // too. Transition None keeps its look unchanged.
            Button button = popup.transform.Find("Image").gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(() => 
            {
                isPush = true;
            });

            Text label = popup.transform.gameObject.GetComponentInChildren<Text>();
            // Registration shows the account-registration-complete text without wrapping;
            // otherwise it shows the organization-registration text with wrapping.
            label.horizontalOverflow = PlayData.Instance.bRegistrationScene ? HorizontalWrapMode.Overflow : HorizontalWrapMode.Wrap;
            label.text = PlayData.Instance.bRegistrationScene ? "アカウント登録完了" : "団体登録完了";

            // Polls once per frame until a tap.
            while (!isPush)
            {
                yield return null;
            }
        }
    }
}
