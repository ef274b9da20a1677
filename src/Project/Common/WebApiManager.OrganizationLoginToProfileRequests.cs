/*
 * Wraps organization login, device-unit registration, contract registration, play-start, ticket,
 * unit-list, achievement-box and profile-icon web API calls as Unity coroutines. Each low-level
 * request method packs its arguments into a positional object array and serializes it with
 * LitJson's JsonMapper. It then yields on Connect with g_ServerUri plus an endpoint path, parses
 * the ApiResult into a typed response, and passes the response and connection to a result
 * callback. The Send* coroutines sit on top: they read version and push-token values from
 * PlayData, run a request, show an update prompt behind a fade when the response sets newVerFlg,
 * store the response on PlayData.Instance, and pass error codes back to the caller.
 */
#pragma warning disable 0162
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;
using BestHTTP.JSON.LitJson;



namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        #region staffdev
        /// <summary>
        /// Sends the login2 request for loginId with an empty password. storeAction runs only when
        /// the user picks the store button in the update prompt, and isErrorAction receives the raw
        /// error code string. The success block and the error block are checked one after the
        /// other, not as if/else, so each runs whenever its own local was filled.
        /// </summary>
        private IEnumerator SendOrganizationLogin2(string loginId, UnityAction storeAction, UnityAction<string> isErrorAction)
        {
            // These locals are filled only by the callbacks below. A local still null after the
            // request means its callback never fired, and the checks that follow rely on that to
            // tell success from failure.
            OrganizationLoginResponse2 webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            //アプリバージョン
            int inAppVersion = PlayData.GetAppVersion();
            //データバージョン
            int inDataVersion = PlayData.Instance.DataVersion;
            //プッシュトークン
            string inPushToken = PlayData.GetPushToken();
            //パスワード
            string inPassWord = "";            

            // Yielding the nested IEnumerator suspends this coroutine until the request coroutine
            // finishes, so the captured locals are set before they are read below.
            yield return WebApiManager.Instance.OrganizationLogin2(loginId, inAppVersion, inDataVersion, inPushToken, inPassWord,
                                                                (WebApiManager.OrganizationLoginResponse2 res, WebApiManager.ApiConnection apiRet) =>
                                                                {
                                                                    // apiConnection is captured but is not read again in
                                                                    // this method.
                                                                    webApiManagerRespons = res; apiConnection = apiRet;
                                                                },
                                                                (WebApiManager.Error error) =>
                                                                {
                                                                    webApiManagerError = error;
                                                                });



            // A null response skips both the update prompt and the write to PlayData, leaving the
            // previously stored login response in place.
            if (webApiManagerRespons != null)
            {
                // Any nonzero newVerFlg triggers the update prompt, whether it is 1 or some other
                // value. Zero goes straight to storing the response.
                if (webApiManagerRespons.newVerFlg != 0)
                {
                    // Waits for any fade already running to finish before starting FadeIn. The
                    // second wait holds the popup back until FadeIn itself has completed.
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    FadeManager.FadeIn();
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    // Set by whichever button callback fires. The popup callbacks run later from
                    // UI events, so the coroutine polls this flag below instead of returning right
                    // away.
                    bool retButton = false;
                    // The Solvitra popup needs its button labels set explicitly and must be
                    // released on cancel. The small popup's StorePopup supplies its own.
                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        Solvitra_PopupController smallPopup = PopupManager.
                                                                GetSolvitra_OkCancelSmallBluePopup().
                                                                GetComponent<Solvitra_PopupController>();
                        smallPopup.SetOkButtonName("ストアへ");
                        smallPopup.SetCancelButtonName("あとで");
                        // The first lambda marks the prompt as answered and runs storeAction. The
                        // second marks it answered and releases the popup. The two nulls passed
                        // after the message and after the callbacks are left as given.
                        smallPopup.DataRepair("アップデート",
                                                null,
                                                "新しいバージョンがあります。\nアップデートしてください。",
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        // storeAction is called directly from the popup
                                                        // callback, so it runs before the coroutine resumes
                                                        // and reaches FadeOut.
                                                        storeAction();
                                                    },
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        // Only the cancel path releases the Solvitra popup
                                                        // here. The store path hands control to storeAction
                                                        // instead.
                                                        PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall();
                                                    },
                                                null,
                                                null);
                    }
                    else
                    {
                        //ストアへ
                        PopupManager.
                            GetPopupSmall().
                            GetComponent<PopupS_Controller>().
                                StorePopup
                                (
                                    () => {
                                            // This is the same contract as the IsSolvitraFlag
                                            // branch: the flag is set first, then storeAction
                                            // runs. The cancel lambda below only sets the flag.
                                            retButton = true;
                                            storeAction();
                                    },
                                    () => { retButton = true; }
                                );
                    }
                    // The do-while yields at least one frame before it checks the flag, then
                    // re-checks once per frame. If neither button is pressed, the coroutine stays
                    // here and never stores the response.
                    do
                    {
                        yield return null;
                    } while (!retButton);
                    // Pairs with the FadeIn above and runs after either choice, including after
                    // storeAction has already been called.
                    FadeManager.FadeOut();
                }

                //ログイン（認証）後の団体情報
                PlayData.Instance.isOrganizationLoginResponse2 = webApiManagerRespons;
            }
            // APIエラーならポップアップ
            if (webApiManagerError != null)
            {
                // Both branches pass the same error code to isErrorAction. The -11991 branch
                // differs only in writing a log line first.
                if (webApiManagerError.errorCode.Equals("-11991")) //団体の利用契約削除（チケット削除）
                {
                    Debug.Log("アプリ内団体情報削除通知:-11991");

                    // isErrorAction is invoked without a null check, so callers must always supply
                    // it.
                    isErrorAction((webApiManagerError.errorCode));
                }
                else
                {
                    //エラーメッセージがある場合は通信をやめてコントローラーに返す
                    isErrorAction((webApiManagerError.errorCode));
                }
            }


        }

        #region ログイン認証（端末１台の追加）
        // 認証ユニットリスト               
        public IEnumerator SendOrganizationLoginAddUnitList2(string loginId, UnityAction storeAction, UnityAction<string> isErrorAction)
        {
            // Same flow as SendOrganizationLogin2, but it calls OrganizationLoginAddUnitList2 and
            // stores the result on isOrganizationLoginAddUnitListResponse2. These locals are
            // filled only by the callbacks in the request below.
            OrganizationLoginAddUnitListResponse2 webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            //アプリバージョン
            int inAppVersion = PlayData.GetAppVersion();
            //データバージョン
            int inDataVersion = PlayData.Instance.DataVersion;
            //プッシュトークン
            string inPushToken = PlayData.GetPushToken();
            //パスワード
            string inPassWord = "";


            // Suspends until OrganizationLoginAddUnitList2 finishes. By then that method has
            // already updated PlayData.Instance.DeviceID whenever the response parsed.
            yield return WebApiManager.Instance.OrganizationLoginAddUnitList2(loginId, inAppVersion, inDataVersion, inPushToken, inPassWord,
                                                                (WebApiManager.OrganizationLoginAddUnitListResponse2 res, WebApiManager.ApiConnection apiRet) =>
                                                                {
                                                                    webApiManagerRespons = res; apiConnection = apiRet;
                                                                },
                                                                (WebApiManager.Error error) =>
                                                                {
                                                                    webApiManagerError = error;
                                                                });


            // A null response leaves isOrganizationLoginAddUnitListResponse2 unchanged.
            if (webApiManagerRespons != null)
            {
                // Nonzero newVerFlg shows the update prompt before the response is stored. Zero
                // stores it immediately.
                if (webApiManagerRespons.newVerFlg != 0)
                {
                    // This pair of waits makes the popup appear only after any earlier fade and
                    // then the new FadeIn have both completed.
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    FadeManager.FadeIn();
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    // Set by either popup button and polled frame by frame below.
                    bool retButton = false;
                    // Only the IsSolvitraFlag popup has its button labels set here. The other
                    // branch relies on StorePopup.
                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        Solvitra_PopupController smallPopup = PopupManager.
                                                                GetSolvitra_OkCancelSmallBluePopup().
                                                                GetComponent<Solvitra_PopupController>();
                        smallPopup.SetOkButtonName("ストアへ");
                        smallPopup.SetCancelButtonName("あとで");
                        // The first callback marks the prompt as answered and calls storeAction.
                        // The second marks it answered and releases this popup.
                        smallPopup.DataRepair("アップデート",
                                                null,
                                                "新しいバージョンがあります。\nアップデートしてください。",
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        storeAction();
                                                    },
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall();
                                                    },
                                                null,
                                                null);
                    }
                    else
                    {
                        //ストアへ
                        PopupManager.
                            GetPopupSmall().
                            GetComponent<PopupS_Controller>().
                                StorePopup
                                (
                                    () => {
                                            // storeAction runs inside the button callback, before
                                            // the polling loop notices retButton.
                                            retButton = true;
                                            storeAction();
                                    },
                                    () => { retButton = true; }
                                );
                    }
                    // Yields at least one frame, then keeps waiting until a button sets retButton.
                    do
                    {
                        yield return null;
                    } while (!retButton);
                    // Ends the fade started before the prompt.
                    FadeManager.FadeOut();
                }

                //ログイン（認証）後の団体情報
                PlayData.Instance.isOrganizationLoginAddUnitListResponse2 = webApiManagerRespons;
            }
            // APIエラーならポップアップ
            if (webApiManagerError != null)
            {
                // As in SendOrganizationLogin2, both branches forward the same error code; -11991
                // only adds a log line.
                if (webApiManagerError.errorCode.Equals("-11991")) //団体の利用契約削除（チケット削除）
                {
                    Debug.Log("アプリ内団体情報削除通知:-11991");

                    isErrorAction((webApiManagerError.errorCode));
                }
                else
                {
                    //エラーメッセージがある場合は通信をやめてコントローラーに返す
                    isErrorAction((webApiManagerError.errorCode));
                }
            }

        }

        //先生ログイン認証ユーニットセット追加
        public IEnumerator OrganizationLoginAddUnitList2(string loginId, int inAppVersion, int inDataVersion, string inPushToken, string inPassWord,
            System.Action<OrganizationLoginAddUnitListResponse2, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Called before building the request, as in the other login and regist calls here. The
            // recommended-contents, start, ticket, unit-list, pbox and profile calls do not call
            // it.
            InitReqCnt();

            // The server receives this as a positional JSON array, so element order matters. For
            // example, loginId "t01", app version 5, data version 3, token "x" and an empty
            // password serialize to ["","t01",5,3,"x",""], with the first slot always an empty
            // string.
            object[] param = {
                "", //団体チケットサブグループID
                loginId, //ログインID
                inAppVersion, //アプリバージョン
                inDataVersion, // データバージョン
                inPushToken, // プッシュ通知トークン
                inPassWord //パスワード
            };
            // Filled by the Connect callback. Either may stay null if that callback is not
            // invoked.
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Connect receives the endpoint URL, the JSON body, seven flags and two handlers. The
            // login and regist calls pass false in the third and fourth flag positions, while the
            // fetch calls pass true there. The caller's errorHandler is wrapped in an ErrorHandler
            // with false.
            yield return Connect
            (
                g_ServerUri + "/api/organization/login2_add_unitlist",
                JsonMapper.ToJson(param),
                true, true, false, false, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // ParseResult is called even when apiResult is still null, and its result may be null.
            WebApiManager.OrganizationLoginAddUnitListResponse2 response = WebApiManager.OrganizationLoginAddUnitListResponse2.ParseResult(apiResult);

            // Only the case where the server reports success but the payload does not parse shows
            // the generic unknown-error popup. The result callback still runs afterwards with a
            // null response.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            // DeviceID is updated only inside this block, so it is saved only when a result
            // callback was supplied and the response parsed.
            if (result != null)
            {
                if (response != null)
                {
                    PlayData.Instance.DeviceID = response.devId;
                }
                // On failure, result is still invoked, with a null response and whatever
                // connection Connect supplied.
                result(response, apiConnection);
            }
        }




        //先生ログイン認証ユーニットセット追加
        //通信:retryあり
        public IEnumerator OrganizationLoginAddUnitListSequence(string organizationCode, string loginId, UnityAction storeAction, UnityAction<string> isErrorAction)
        {
            // Set only by the first attempt's error callback when the code is -232. It allows at
            // most one retry.
            bool isRetry = false;

            // In the first attempt, every error code except -232 goes to the caller. -232 is
            // swallowed and turned into the retry flag.
            yield return StartCoroutine(SendOrganizationLoginAddUnitList(organizationCode, loginId, () => { storeAction(); },
                                                                        (string errorcode) => {
                                                                            // ダイアログIDが変更になっています「機関への接続」のOKボタンを押して通信を再試行してください
                                                                            if (errorcode.Equals("-232"))
                                                                            {
                                                                                isRetry = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                isErrorAction(errorcode);
                                                                            }
                                                                        }));

            // The retry runs once with the same arguments. This time every error, including
            // another -232, is passed to isErrorAction.
            if (isRetry)
            {
                yield return StartCoroutine(SendOrganizationLoginAddUnitList(organizationCode, loginId, () => { storeAction(); },
                                                                (string errorcode) => {
                                                                    isErrorAction(errorcode);
                                                                }));
            }

        }
        /// <summary>
        /// Unlike the 2 variant, this sends organizationCode and no password, and it stores its
        /// result on isOrganizationLoginAddUnitListResponse. Error code -11991 also triggers the
        /// delete-notify and logout handling below.
        /// </summary>
        private IEnumerator SendOrganizationLoginAddUnitList(string organizationCode, string loginId, UnityAction storeAction, UnityAction<string> isErrorAction)
        {
            OrganizationLoginAddUnitListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            //アプリバージョン
            int inAppVersion = PlayData.GetAppVersion();
            //データバージョン
            int inDataVersion = PlayData.Instance.DataVersion;
            //プッシュトークン
            string inPushToken = PlayData.GetPushToken();


            // Suspends until the request finishes. The private OrganizationLoginAddUnitList below
            // also sets DeviceID when the response parses.
            yield return WebApiManager.Instance.OrganizationLoginAddUnitList(organizationCode, loginId, inAppVersion, inDataVersion, inPushToken,
                                                                (WebApiManager.OrganizationLoginAddUnitListResponse res, WebApiManager.ApiConnection apiRet) =>
                                                                {
                                                                    webApiManagerRespons = res; apiConnection = apiRet;
                                                                },
                                                                (WebApiManager.Error error) =>
                                                                {
                                                                    webApiManagerError = error;
                                                                });



            // A null response skips the prompt and leaves the stored response untouched.
            if (webApiManagerRespons != null)
            {
                // A nonzero newVerFlg holds the flow in the update prompt until a button is
                // pressed.
                if (webApiManagerRespons.newVerFlg != 0)
                {
                    // Waits out any running fade, starts FadeIn, then waits for it to finish
                    // before showing the popup.
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    FadeManager.FadeIn();
                    while (FadeManager.IsFade())
                    {
                        yield return null;
                    }
                    // Set by either button callback and polled below.
                    bool retButton = false;
                    if (PlayData.Instance.IsSolvitraFlag)
                    {
                        Solvitra_PopupController smallPopup = PopupManager.
                                                                GetSolvitra_OkCancelSmallBluePopup().
                                                                GetComponent<Solvitra_PopupController>();
                        smallPopup.SetOkButtonName("ストアへ");
                        smallPopup.SetCancelButtonName("あとで");
                        // The first callback records the answer and calls storeAction. The second
                        // records it and releases the popup.
                        smallPopup.DataRepair("アップデート",
                                                null,
                                                "新しいバージョンがあります。\nアップデートしてください。",
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        storeAction();
                                                    },
                                                    () =>
                                                    {
                                                        retButton = true;
                                                        PopupManager.ReleasePopupSolvitra_OkcancelBlueSmall();
                                                    },
                                                null,
                                                null);
                    }
                    else
                    {
                        //ストアへ
                        PopupManager.
                            GetPopupSmall().
                            GetComponent<PopupS_Controller>().
                                StorePopup
                                (
                                    () => {
                                            retButton = true;
                                            storeAction();
                                    },
                                    () => { retButton = true; }
                                );
                    }
                    // Polls once per frame and exits only after a button callback has run.
                    do
                    {
                        yield return null;
                    } while (!retButton);
                    // Closes the fade opened before the prompt, whichever button was chosen.
                    FadeManager.FadeOut();
                }

                //ログイン（認証）後の団体情報
                PlayData.Instance.isOrganizationLoginAddUnitListResponse = webApiManagerRespons;
            }
            // APIエラーならポップアップ
            if (webApiManagerError != null)
            {
                // Unlike the other Send methods, -11991 here triggers a delete-notify request and
                // a local logout instead of forwarding the code to isErrorAction.
                if (webApiManagerError.errorCode.Equals("-11991")) //団体の利用契約削除（チケット削除）
                {
                    // Keeps the original error, because webApiManagerError is cleared next and
                    // reused to capture any error from the delete-notify call.
                    WebApiManager.Error errorTMP = webApiManagerError;

                    // ★★★   アプリ内団体情報削除通知 API   ★★★ //
                    WebApiManager.OrganizationDeleteNotifyResponse webApiManagerRespons2 = null;
                    // Reset so the checks below reflect only the delete-notify call, not the
                    // earlier login request.
                    apiConnection = null;
                    webApiManagerError = null;
                    {
                        // These values are re-read from PlayData rather than reusing the earlier
                        // locals. They are scoped to this block.
                        int inAppVersion2 = PlayData.GetAppVersion();
                        int inDataVersion2 = PlayData.Instance.DataVersion;
                        string inPushToken2 = PlayData.GetPushToken();

                        // This sends PlayData.Instance.LoginId, not the loginId argument. The two
                        // can differ if the caller passed a different ID.
                        yield return WebApiManager.Instance.OrganizationDeleteNotify(organizationCode, PlayData.Instance.LoginId, inAppVersion2, inDataVersion2, inPushToken2,
                                new System.Action<WebApiManager.OrganizationDeleteNotifyResponse, WebApiManager.ApiConnection>((WebApiManager.OrganizationDeleteNotifyResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons2 = res; apiConnection = apiRet; }),
                                new System.Action<WebApiManager.Error>((WebApiManager.Error error) => { webApiManagerError = error; }));
                    }

                    // If the delete-notify call fails, its own error code goes to the caller, the
                    // original -11991 error is dropped, and no stored state is cleared.
                    if (webApiManagerError != null)
                    {
                        //この処理は使われとらん
                        isErrorAction((webApiManagerError.errorCode));
                    }
                    else
                    {
                        // On success, this block clears the organization, login, user-code, IAP
                        // and QR-login fields, sets isStoreNo to 1, and sets the account type to
                        // the name string of LoginAccountType.None.
                        PlayData.Instance.OrganizationCode = "";
                        if (string.IsNullOrEmpty(PlayData.Instance.LoginId))
                        {
                            // Whatever this sets, LoginStatus ends up false, because it is
                            // assigned false again a few lines below.
                            PlayData.Instance.LoginStatus = false;
                        }
                        //個別販売
                        PlayData.Instance.isStoreNo = 1;
                        PlayData.Instance.LoginId = "";
                        PlayData.Instance.LoginStatus = false;
                        PlayData.Instance.UserCode = "";
                        PlayData.Instance.OrganizationCode = "";
                        PlayData.Instance.isIAP = false;
                        //未確認IAP情報のため破棄
                        PlayData.Instance.isIAPInitRun = false;
                        PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
                        PlayData.Instance.isIAPSignature = "";
                        PlayData.Instance.isIAPPayload = "";
                        PlayData.Instance.isQRCodeLoginID = "";
                        PlayData.Instance.GeneralModeControlFlag = false;
                        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();

                        // The kept -11991 error is marked with ClientBehavior.Title before it is
                        // shown. isErrorAction is not called on this path.
                        errorTMP.isClientBehavior = Error.ClientBehavior.Title;

                        // エラーポップアップ
                        yield return ShowErrorPopup(errorTMP, "", null);
                    }

                }
                else
                {
                    //エラーメッセージがある場合は通信をやめてコントローラーに返す
                    isErrorAction((webApiManagerError.errorCode));
                }
            }

        }
        /// <summary>
        /// Low-level request for login_add_unitlist. It mirrors OrganizationLoginAddUnitList2, but
        /// the array starts with organizationCode and has no password slot.
        /// </summary>
        private IEnumerator OrganizationLoginAddUnitList(string organizationCode, string loginId, int inAppVersion, int inDataVersion, string inPushToken,
            System.Action<OrganizationLoginAddUnitListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Called before the request, as in the other login and regist calls.
            InitReqCnt();

            // Five positional values. For example, code "A1", login "t01", versions 5 and 3, and
            // token "x" serialize to ["A1","t01",5,3,"x"].
            object[] param = {
                organizationCode, // 団体・ライセンスコード
                loginId, //ログインID
                inAppVersion, //アプリバージョン
                inDataVersion, // データバージョン
                inPushToken // プッシュ通知トークン
            };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;


            // Uses the same flag pattern as the other login calls, with false in the third and
            // fourth positions.
            yield return Connect
            (
                g_ServerUri + "/api/organization/login_add_unitlist",
                JsonMapper.ToJson(param),
                true, true, false, false, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // May yield null if apiResult is null or does not match the expected shape.
            WebApiManager.OrganizationLoginAddUnitListResponse response = WebApiManager.OrganizationLoginAddUnitListResponse.ParseResult(apiResult);

            // The unknown-error popup appears only when the server reports success but parsing
            // fails.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            // As in the 2 variant, DeviceID is saved only when a callback is supplied and the
            // response parsed. The callback then receives the response, which may be null.
            if (result != null)
            {
                if (response != null)
                {
                    PlayData.Instance.DeviceID = response.devId;
                }
                result(response, apiConnection);
            }
        }
        #endregion
        #region OrganizationRecommendedContentsResponse
        //教材に紐づく団体のオススメ動画一覧取得API
        public IEnumerator GetRecommendedContentsList
            (int teachingMaterialsId, int unitId, int lessonId, int contentsId, System.Action<OrganizationRecommendedContentsResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // The four IDs are sent in this fixed order. For example, 10, 2, 7 and 40 serialize to
            // [10,2,7,40]. This call does not call InitReqCnt.
            object[] param = {
                teachingMaterialsId, //先生用教材データ
                unitId, //ユニットID
                lessonId, //レッスンID
                contentsId, //コンテンツID
            };

            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;
            // All seven Connect flags are true here, unlike the login and regist calls.
            yield return Connect(g_ServerUri + "/api/organization/recommended_contents", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // No unknown-error popup follows this parse, so a success with an unparseable payload
            // reaches the callback only as a null response.
            WebApiManager.OrganizationRecommendedContentsResponse response = WebApiManager.OrganizationRecommendedContentsResponse.ParseResult(apiResult);

            if (result != null)
            {
                // Invoked even on failure, with a possibly null response.
                result(response, apiConnection);
            }
        }
        #endregion
        //団体利用契約登録API
        public IEnumerator OrganizationRegist
            (int inAppVersion, int inDataVersion, string inPushToken,
            string organizationCode, string affilationCode, string loginId,

            System.Action<OrganizationRegistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Called before the request, as in the login calls.
            InitReqCnt();

            // Here the version and token values come first and the codes follow, the reverse of
            // the login arrays. For example, [5,3,"x","ORG","CLS","t01"].
            object[] param = {
                inAppVersion, //アプリバージョン
                inDataVersion, //データバージョン
                inPushToken, //プッシュ通知トークン

                organizationCode, //団体ライセンスコード
                affilationCode, //指定クラスユーザーコード
                loginId
            };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Uses the login-style flag pattern, with false in the third and fourth positions.
            yield return Connect(g_ServerUri + "/api/organization/regist", JsonMapper.ToJson(param), true, true, false, false, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // There is no unknown-error popup after this parse. A null response goes straight to
            // the callback.
            WebApiManager.OrganizationRegistResponse response = WebApiManager.OrganizationRegistResponse.ParseResult(apiResult);

            if (result != null)
            {
                // The callback is the only place the caller sees the outcome, and errors reach the
                // separate errorHandler through Connect.
                result(response, apiConnection);
            }
        }
        /// <summary>
        /// Same arguments and array layout as OrganizationRegist, but it targets regist2 and parses
        /// into OrganizationRegist2Response.
        /// </summary>
        public IEnumerator OrganizationRegist2(int inAppVersion, int inDataVersion, string inPushToken,
            string organizationCode, string affilationCode, string loginId,
            System.Action<OrganizationRegist2Response, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Called before the request, as in OrganizationRegist.
            InitReqCnt();

            // Element order matches OrganizationRegist exactly, so the two endpoints receive
            // identically shaped arrays.
            object[] param = {
                inAppVersion, //アプリバージョン
                inDataVersion, //データバージョン
                inPushToken,   //プッシュ通知トークン
                organizationCode,  //団体ライセンスコード
                affilationCode,     //指定クラスユーザーコード
                loginId             //ログインID
            };

            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Uses the same flags as OrganizationRegist, with false in the third and fourth
            // positions.
            yield return Connect(g_ServerUri + "/api/organization/regist2", JsonMapper.ToJson(param), true, true, false, false, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );

            // No unknown-error popup here. Parse failure shows up only as a null response.
            WebApiManager.OrganizationRegist2Response response = WebApiManager.OrganizationRegist2Response.ParseResult(apiResult);

            if (result != null)
            {
                // Called on both success and failure, provided a callback was supplied.
                result(response, apiConnection);
            }
        }


        #region OrganizationStart
        //プレイ記録開始API
        public IEnumerator OrganizationStart(int contentCase, int contentID, int classRoomId, int materialId, System.Action<OrganizationStartResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Sent as [contentCase, contentID, classRoomId, materialId]. For example, 1, 55, 3 and
            // 8 become [1,55,3,8].
            object[] param = {
                contentCase,
                contentID,
                classRoomId,
                materialId
            };

            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;
            // Uses the all-true flag pattern and does not call InitReqCnt first.
            yield return Connect(g_ServerUri + "/api/organization/start", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // May be null if the request failed or the payload did not match.
            WebApiManager.OrganizationStartResponse response = WebApiManager.OrganizationStartResponse.ParseResult(apiResult);

            // A reported success with an unparseable payload shows the unknown-error popup, then
            // the callback still receives null.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            if (result != null)
            {
                // Receives the parsed response, or null on any failure.
                result(response, apiConnection);
            }
        }
        #endregion

        #region OrganizationTicketInfo
        //団体契約チケット取得API
        public IEnumerator OrganizationTicketInfo(System.Action<OrganizationTicketInfoResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // No arguments are needed. The empty array serializes to [] and is still sent as the
            // body.
            object[] param = { };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Uses the all-true flag pattern shared by the fetch calls.
            yield return Connect(g_ServerUri + "/api/organization/ticket_info", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );

            // May be null when the request failed or the payload did not parse.
            WebApiManager.OrganizationTicketInfoResponse response = WebApiManager.OrganizationTicketInfoResponse.ParseResult(apiResult);

            // A success with no parseable payload triggers the unknown-error popup before the
            // callback.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            if (result != null)
            {
                // The callback runs after any popup has finished, because the popup is yielded
                // first.
                result(response, apiConnection);
            }
        }
        #endregion

        #region OrganizationUnitList
        //団体先生認証情報取得API
        public IEnumerator OrganizationUnitList(int inAffiliationID, System.Action<OrganizationUnitListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // One-element array, for example [12] for affiliation ID 12.
            object[] param = { inAffiliationID };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Same endpoint as OrganizationUnitList2. The server tells the two forms apart only by
            // how many elements the array has.
            yield return Connect(g_ServerUri + "/api/organization/unit_list", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // Both unit-list methods parse into OrganizationUnitListResponse.
            WebApiManager.OrganizationUnitListResponse response = WebApiManager.OrganizationUnitListResponse.ParseResult(apiResult);

            // The unknown-error popup appears only when the server reports success but parsing
            // fails.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            if (result != null)
            {
                // Receives the response or null, after any popup has closed.
                result(response, apiConnection);
            }
        }

        //団体先生認証情報取得API
        public IEnumerator OrganizationUnitList2(int inAffiliationID, int inSubGroupID, int inOrganizationID, System.Action<OrganizationUnitListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Three-element array in the order affiliation, subgroup, organization. For example,
            // 12, 4 and 9 become [12,4,9].
            object[] param = { inAffiliationID, inSubGroupID, inOrganizationID };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Posts to the same unit_list path as OrganizationUnitList, with the longer array.
            yield return Connect(g_ServerUri + "/api/organization/unit_list", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // Parsed into the same response type as the one-argument form.
            WebApiManager.OrganizationUnitListResponse response = WebApiManager.OrganizationUnitListResponse.ParseResult(apiResult);

            // Same success-but-unparsed check as the other fetch calls.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                // 不明なエラー
                yield return ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, "", null);
            }

            if (result != null)
            {
                // Invoked whether or not the request succeeded.
                result(response, apiConnection);
            }
        }
        #endregion
        #region PboxGet
        //実績箱内容取得API
        public IEnumerator PboxGet(int uniqueId, int page, System.Action<PboxGetResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Sent as [uniqueId, page]. For example, 100 and 2 become [100,2].
            object[] param = { uniqueId, page };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Uses the all-true flag pattern.
            yield return Connect(g_ServerUri + "/api/pbox/get", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // This is passed to the callback without an unknown-error check, so a null response
            // may arrive even after a reported success.
            WebApiManager.PboxGetResponse response = WebApiManager.PboxGetResponse.ParseResult(apiResult);

            if (result != null)
            {
                // The callback is the only outcome channel apart from errorHandler.
                result(response, apiConnection);
            }
        }
        #endregion

        #region PboxGetAll
        //実績箱全内容取得API
        public IEnumerator PboxGetAll(System.Action<PboxGetAllResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Empty array, serialized as [].
            object[] param = { };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Posts to getall rather than get, with no page or ID.
            yield return Connect(g_ServerUri + "/api/pbox/getall", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // There is no unknown-error popup. A parse failure reaches the callback as null.
            WebApiManager.PboxGetAllResponse response = WebApiManager.PboxGetAllResponse.ParseResult(apiResult);

            if (result != null)
            {
                // Invoked on success and failure alike when supplied.
                result(response, apiConnection);
            }
        }
        #endregion

        #region PboxList
        //実績箱一覧取得API
        public IEnumerator PboxList(int inPage, System.Action<PboxListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Sent as [inPage]. For example, page 3 becomes [3].
            object[] param = { inPage };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Shares the list endpoint with PboxListStart. This one sends a page number.
            yield return Connect(g_ServerUri + "/api/pbox/list", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // No unknown-error check follows, so a null response can reach the callback.
            WebApiManager.PboxListResponse response = WebApiManager.PboxListResponse.ParseResult(apiResult);

            if (result != null)
            {
                // Receives the response or null.
                result(response, apiConnection);
            }
        }

        //実績箱一覧取得API
        public IEnumerator PboxListStart(System.Action<PboxListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Posts the same list endpoint with an empty array [], without the page argument that
            // PboxList sends.
            object[] param = { };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Same URL and flags as PboxList. Only the body differs.
            yield return Connect(g_ServerUri + "/api/pbox/list", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );
            // Parsed into the same PboxListResponse type as PboxList.
            WebApiManager.PboxListResponse response = WebApiManager.PboxListResponse.ParseResult(apiResult);

            if (result != null)
            {
                // Invoked with the parsed response or null.
                result(response, apiConnection);
            }
        }
        #endregion

        #region ProfileChangeIcon
        //アバター変更API
        public IEnumerator ProfileChangeIcon(int uniqueId, int itemId, System.Action<ProfileChangeIconResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
        {
            // Sent as [uniqueId, itemId]. For example, 100 and 7 become [100,7].
            object[] param = { uniqueId, itemId };
            WebApiManager.ApiResult apiResult = null;
            WebApiManager.ApiConnection apiConnection = null;

            // Uses the all-true flag pattern with the changeicon endpoint.
            yield return Connect(g_ServerUri + "/api/profile/changeicon", JsonMapper.ToJson(param), true, true, true, true, true, true, true,
                (WebApiManager.ApiResult ret, WebApiManager.ApiConnection apiRet) => { apiResult = ret; apiConnection = apiRet; },
                new ErrorHandler(errorHandler, false)
            );

            // No unknown-error check follows. A failed or unparsed result reaches the callback as
            // null.
            WebApiManager.ProfileChangeIconResponse response = WebApiManager.ProfileChangeIconResponse.ParseResult(apiResult);

            if (result != null)
            {
                // The callback gets the response and connection. Errors also go to errorHandler
                // via Connect.
                result(response, apiConnection);
            }
        }
        #endregion
        #endregion
    }
}
