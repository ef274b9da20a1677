/*
 * Runs the support popup's buttons. Start wires each button and sets the logout, clear and
 * data-repair buttons' enabled state and alpha from PlayData's login fields and the cache folder.
 * Data repair deletes the cache folder's files and resets voice caches. Logout calls the server;
 * after a -101 not-logged-in error it logs in again with stored credentials and retries once, then
 * either switches to the first saved account or resets the account. Subscription cancel and
 * account deletion branch on the account type. Only a general account reaches the server deletion,
 * which clears the PlayData login fields on success. Logout, clearing and deletion end by loading
 * the Boot scene.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Support popup: data repair, inquiry mail, logout, clearing stored accounts, subscription cancel and account deletion.
/// Each button is wired in Start; availability depends on the current PlayData login state.
/// </summary>
public class Solvitra_PopupSupportStart : Solvitra_PopupController
{
    [SerializeField]
    private Button m_dataRepairButton;
    [SerializeField]
    private Image m_dataRepairImage;
    [SerializeField]
    private Text m_dataRepairText;

    [SerializeField]
    private Button m_inquiryButton;

    [SerializeField]
    private Button m_logoutButton;
    [SerializeField]
    private Image m_logoutImage;
    [SerializeField]
    private Text m_logoutText;

    [SerializeField]
    private Button m_subscriptionCancelButton;

    [SerializeField]
    private Button m_clearButton;
    [SerializeField]
    private Image m_clearImage;
    [SerializeField]
    private Text m_clearText;

    [SerializeField]
    private Button m_accountDeleteButton;

    /// <summary>
    /// Body text of the result popup shown after the server accepts the account deletion.
    /// </summary>
    private string ACCOUNT_SUCSESS_DELETE_LOG = "アカウントを削除しました";

    /// <summary>
    /// Body text of the result popup shown when the deletion request reports an error.
    /// </summary>
    private string ACCOUNT_FAILURE_DELETE_LOG = "アカウントの削除に失敗しました";

    DateTime? _expireTime = null;

    private bool _isCheck;

    /// <summary>
    /// Guards AccountDelete against repeated taps. It is set when the button is pressed and cleared
    /// by each of the three popups AccountDelete can open, so a second tap is ignored only until a
    /// popup is shown. AccountClearButton_OnClick clears it too.
    /// </summary>
    private bool _isButtonPushed;

    /// <summary>
    /// The enabled states are computed once here from PlayData. Only the data-repair button is
    /// re-evaluated later, when the repair-complete popup is confirmed.
    /// </summary>
    public override void Start()
    {
        base.Start();

        // データ修復
        m_dataRepairButton.onClick.AddListener(DataRepairButton_OnClick);
        // お問い合わせ
        m_inquiryButton.onClick.AddListener(InquiryButton_OnClick);
        // アカウント削除ボタンの押下処理を設定
        m_accountDeleteButton.onClick.AddListener(AccountDeleteButton_OnClick);
        // サブスクリプション解約
        m_subscriptionCancelButton.onClick.AddListener(SubscriptionCancelButton_OnClick);
        // ログアウト
        SetDataRepairInteractable();
        // Removes runtime listeners so that only the handler added at the end of Start runs on
        // this button.
        m_logoutButton.onClick.RemoveAllListeners();
        // Logout is enabled when an organization code exists. It is also enabled for an
        // ID/password login with a non-None account type or a saved account ID, but even then it
        // is disabled when both the organization code and the user code are empty. Otherwise only
        // a non-None account type enables it. Example: ID/password login, type None, saved ID
        // "abc", no organization or user code takes the first branch and ends disabled.
        if (!string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) ||
            (PlayData.Instance.IsLoginID_PW && (PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.None.ToString() ||
            !string.IsNullOrEmpty(PlayData.Instance.SaveAccountID))))
        {
            m_logoutButton.interactable = true;
            if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && string.IsNullOrEmpty(PlayData.Instance.UserCode))
            {
                m_logoutButton.interactable = false;
            }
        }
        else
        {
            m_logoutButton.interactable = PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.None.ToString();
        }

        m_clearButton.onClick.AddListener(AccountClearButton_OnClick);
        // Clearing stored accounts needs a user code; a null or empty code disables the button.
        if (!string.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            m_clearButton.interactable = true;
        }
        else
        {
            m_clearButton.interactable = false;
        } 

        // Color is a struct, so the copies are edited and assigned back. Disabled buttons are
        // drawn at 0.6 alpha and enabled ones at full alpha.
        Color clearButtonImageColor = m_clearImage.color;
        Color clearButtonTextColor = m_clearText.color;

        if (m_clearButton.interactable)
        {
            clearButtonImageColor.a = 1;
            clearButtonTextColor.a = 1;
        }
        else
        {
            clearButtonImageColor.a = 0.6f;
            clearButtonTextColor.a = 0.6f;
        }

        m_clearImage.color = clearButtonImageColor;
        m_clearText.color = clearButtonTextColor;

        Color logoutButtonImageColor = m_logoutImage.color;
        Color logoutButtonTextColor = m_logoutText.color;

        if (m_logoutButton.interactable)
        {
            logoutButtonImageColor.a = 1;
            logoutButtonTextColor.a = 1;
        }
        else
        {
            logoutButtonImageColor.a = 0.6f;
            logoutButtonTextColor.a = 0.6f;
        }

        m_logoutImage.color = logoutButtonImageColor;
        m_logoutText.color = logoutButtonTextColor;

        // A disabled Button does not invoke onClick, so this listener only fires when the rules
        // above enabled logout.
        m_logoutButton.onClick.AddListener(LogOutButton_OnClick);
    }

    /// <summary>
    /// データ修復押下
    /// </summary>
    void DataRepairButton_OnClick()
    {
        Debug.Log("データ修復押下");

        // OK runs the cache clear as a coroutine, which releases this popup only after the clear
        // finishes; cancel just releases it.
        PopupManager.GetSolvitra_HomeOkCancelLargePopup().GetComponent<Solvitra_PopupController>().DataRepair(null,
            "データ修復には\n時間がかかることがあります",
            "ログインできないなど、アプリに不具合が生じた場合、データ復旧をすると回復する可能性があります。\n\n" +
            "データ復旧には時間がかかる場合がございます。\n" +
            "また、データをダウンロードしますので、Wi-Fiで行うことをお勧めします。データ復旧を行いますか？",
        () =>
        {
            StartCoroutine(CacheClear());
        }, () =>
        {
            PopupManager.ReleasePopupSolvitra_HomeOkCancelLarge();
        });
    }

    /// <summary>
    /// データ修復 Ok押下
    /// </summary>
    /// <returns></returns>
    private IEnumerator CacheClear()
    {
        // Unity runs the nested IEnumerator to completion before the confirmation popup is
        // released.
        yield return CacheClearProcess();

        PopupManager.ReleasePopupSolvitra_HomeOkCancelLarge();
    }

    /// <summary>
    /// キャッシュクリア処理
    /// </summary>
    /// <returns></returns>
    IEnumerator CacheClearProcess()
    {
        Debug.Log("キャッシュクリア");

        // Only files directly in the cache folder are removed; Directory.GetFiles does not descend
        // into subfolders, and the folder itself is kept.
        string dir = FileUtil.GetCachePath();

        if (Directory.Exists(dir))
        {
            string[] fileName = Directory.GetFiles(dir);
            foreach (var name in fileName)
            {
                // File.Delete throws on a read-only file, so the attributes are reset first.
                File.SetAttributes(name, FileAttributes.Normal);

                File.Delete(name);
            }

            // キャッシュファイルのキャパシティ初期化
            VoiceSaveCapacityManager.DeleteCacheFile();

            // 音声ファイル削除
            AzureSpeechServiceManager.DeleteFiles();

            // Confirming the done popup re-checks the cache folder so that the repair button
            // reflects what remains.
            PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "データ修復", "データ修復が完了しました", () =>
            {
                PopupManager.ReleasePopupSolvitra_HomeOkSmall();
                SetDataRepairInteractable();
            }, null);
        }
        else
        {
            // With no cache folder nothing is deleted and no popup opens, yet CacheClear still
            // releases the confirmation popup.
            yield break;
        }

    }

    /// <summary>
    /// データ修復キャッシュの有無確認
    /// </summary>
    private void SetDataRepairInteractable()
    {
        // Applies the enabled flag and the matching alpha (1 or 0.6) to both the image and the
        // text.
        void SetInteractable(bool interactable)
        {
            m_dataRepairButton.interactable = interactable;

            Color buttonImageColor = m_dataRepairImage.color;
            Color buttonTextColor = m_dataRepairText.color;

            if (m_dataRepairButton.interactable)
            {
                buttonImageColor.a = 1;
                buttonTextColor.a = 1;
            }
            else
            {
                buttonImageColor.a = 0.6f;
                buttonTextColor.a = 0.6f;
            }

            m_dataRepairImage.color = buttonImageColor;
            m_dataRepairText.color = buttonTextColor;
        }

        // The button is enabled only when the cache folder exists and holds at least one file
        // directly inside it.
        string dir = FileUtil.GetCachePath();

        if (!Directory.Exists(dir))
        {
            SetInteractable(false);
            return;
        }

        if (Directory.GetFiles(dir).Length == 0)
        {
            SetInteractable(false);
            return;
        }

        SetInteractable(true);
    }

    /// <summary>
    /// お問い合わせ押下
    /// </summary>
    void InquiryButton_OnClick()
    {
        Debug.Log("お問い合わせ押下");

        string text = "サポートセンターへのお問い合わせは、下記の「お問い合わせ」ボタンを押してください。\n\n" +
            "端末のメールアプリが起動します。本文中に記載されているユーザーコードは消さずに、お問い合わせ内容をご記入ください。\n\n" +
            "＜注意事項＞\n" +
            "お問い合わせ内容によっては、お時間をいただく場合がございます。\n" +
            "・普段ご使用になられているメールアドレスで送信してください。\n" +
            "・PCメールからの受信を可能な状態にしてください。\n" +
            "・ドメイン「@brightway.example」のメール受信許可設定をお願いします。\n\n" +
            "＜せいとのみなさんへ＞\n" +
            "アプリでおかしなことがあったら、せんせいにそうだんして、おといあわせをしてください。";

        var popup = PopupManager.GetSolvitra_HomeInquiryPopup().GetComponent<Solvitra_PopupController>();
        popup.SetOkNotClose();
        // OK builds the support mail and hands it to the device's mail app; the cancel callback
        // releases the inquiry popup.
        popup.DataRepair(null,
            "お問い合わせ",
            text,
            () =>
            {
                MailOpen();
            }, () => {
                PopupManager.ReleasePopupSolvitra_HomeInquiry();
            });

    }

    /// <summary>
    /// ログアウト押下
    /// </summary>
    void LogOutButton_OnClick()
    {
        Debug.Log("ログアウト押下");
        // The closure captures isPush, so repeated OK taps on one logout popup start the coroutine
        // only once. Each new popup gets a fresh flag.
        bool isPush = false;

        GameObject popup = PopupManager.GetLogOutPopup();
        // The popup shows the organization name as its title and the user code as its body.
        popup.GetComponent<Solvitra_PopupController>().DataRepair(null, PlayData.Instance.MailOrganizationName, PlayData.Instance.UserCode, 
            () => {
                if (isPush)
                {
                    return;
                }
                isPush = true;
                Debug.Log("押しました");
                StartCoroutine(LogOutYesCoroutine(PlayData.Instance.OrganizationCode, PlayData.Instance.LoginId));
            }, () => {
                popup.GetComponent<Solvitra_PopupController>().Release();
            });

    }

    IEnumerator LogOutYesCoroutine(string organizationCode, string loginId)
    {
        // Error code -101 means the server sees no login. That case re-logs in and retries the
        // logout, while any other error goes to Boot without touching local account data.
        bool is101Error = false;
        bool isError = false;
        yield return WebApiManager.Instance.AccountLogout(() => {
            // success
        }, error => {
            is101Error = error.errorCode.Equals("-101");  // 未ログインエラー
            isError = true;
        });

        if (isError)
        {
            if (is101Error)
            {
                bool isRetryError = false;
                // Marks the logout error in PlayData before the re-login calls run.
                PlayData.Instance.IsLogOutError = true;
                if (PlayData.Instance.IsLoginID_PW)
                {
                    var saveAccountID = PlayData.Instance.SaveAccountID;
                    var saveAccountPW = PlayData.Instance.SaveAccountPW;
                    // ID/password logins re-authenticate with the saved ID and password; any other
                    // login uses the QR login with the current login ID.
                    yield return WebApiManager.Instance.AccountLogin_IDPW(saveAccountID, saveAccountPW, false);
                }
                else
                {
                    var cLoginId = PlayData.Instance.LoginId;
                    yield return WebApiManager.Instance.AccountLogin_QR("", cLoginId, true);
                }

                // The retry's outcome decides the path: success runs the normal local logout, and
                // a second failure goes straight to Boot.
                yield return WebApiManager.Instance.AccountLogout((response, connect) =>
                {
                    // success
                }, error =>
                {
                    isRetryError = true;
                });

                if (!isRetryError)
                {
                    LogoutProcess();
                }
                else
                {
                    // 致命的なので一旦ロードスタート
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }
            }
            else
            {
                // Loads Boot with the loading transition; local account fields stay as they are.
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            }
        }
        else
        {
            //QRとIDPWを区別して削除
            Debug.LogWarning("削除");
            LogoutProcess();
        }

        yield return null;
    }

    /// <summary>
    /// ログアウト
    /// </summary>
    private void LogoutProcess()
    {
        // With no saved accounts PlayData is reset. Otherwise the first saved account becomes the
        // current login, and DataDelete is then called with its user code. QR accounts keep the
        // login ID and organization code and clear the password; ID/password accounts clear those
        // two and take the saved password.
        if (UserDataSave.Instance.IsAccountCountNone())
        {
            PlayData.Instance.ResetAccount();
        }
        else
        {
            List<UserData> user = UserDataSave.Instance.GetUserDataList();
            PlayData playdata = PlayData.Instance;
            if (user[0].IsQR)
            {
                playdata.LoginId = user[0].LoginID;
                playdata.OrganizationCode = user[0].OrganizationCode;
                playdata.SaveAccountPW = "";
                playdata.IsLoginID_PW = false;
            }
            else
            {
                playdata.LoginId = "";
                playdata.OrganizationCode = "";
                playdata.SaveAccountPW = user[0].Password;
                playdata.IsLoginID_PW = true;
            }
            playdata.SaveAccountID = user[0].UserCode;
            playdata.UserCode = user[0].UserCode;
            playdata.LoginStatus = user[0].LoginStatus;
            playdata.IsLoginAccountType = user[0].LoginAccountType;
            playdata.MailOrganizationName = user[0].OrganizationName;
            playdata.MailOrganizationID = user[0].OrganizationID;
            playdata.SessionId = user[0].SessionId;
            playdata.DeviceID = user[0].DeviceID;
            UserDataSave.Instance.DataDelete(playdata.UserCode);
        }



        // Confirming the result popup releases it and restarts from the Boot scene.
        PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, null, "ログアウトしました", () =>
        {
            PopupManager.ReleasePopupSolvitra_HomeOkSmall();
            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
        });        
    }

    /// <summary>
    /// Clears only local account data through ResetAccount, with no server call. The confirmation
    /// popup is released before the result popup opens, and confirming the result loads Boot.
    /// </summary>
    void AccountClearButton_OnClick()
    {        
        _isButtonPushed = false;

        string popupTitle = "端末内のアカウント情報を削除";

        string popupText = Environment.NewLine + "端末内のアカウント情報を削除します。" + Environment.NewLine + "アカウント管理者や運営より、" + 
                    Environment.NewLine + "ご案内があった場合のみご利用下さい。";
      
        PopupManager.GetSolvitra_HomeOkCancelMediumPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, popupTitle, popupText, () =>
        {
            PopupManager.ReleasePopupSolvitra_HomeOkCancelMedium();

            PlayData.Instance.ResetAccount();
            PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "", "端末内のアカウント情報を削除しました。", () =>
            {
                PopupManager.ReleasePopupSolvitra_HomeOkSmall();
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            });

        }, () =>
        {
            PopupManager.ReleasePopupSolvitra_HomeOkCancelMedium();
            return;
        });
    }

    /// <summary>
    /// アカウント削除押下
    /// </summary>
    void AccountDeleteButton_OnClick()
    {
        Debug.Log("アカウント削除押下");

        // ボタンが押されたら処理をしない
        if (_isButtonPushed) return;
        _isButtonPushed = true;

        // AccountDelete opens its popup without waiting on any request, so the guard is lifted
        // almost at once.
        StartCoroutine(AccountDelete());  
    }

    /// <summary>
    /// サブスクリプション解約押下
    /// </summary>
    void SubscriptionCancelButton_OnClick()
    {
        Debug.Log("サブスクリプション解約押下");
        StartCoroutine(SubscriptionCancel());
    }

    /// <summary>
    /// As the support screen's subscription cancel: without an account, or for an organization account, only the guide
    /// is shown. A general account's contract is checked with the server first; unpaid shows the no-contract text, and
    /// only a purchase opens the purchase popup with its contract.
    /// </summary>
    IEnumerator SubscriptionCancel()
    {
        if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && string.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            SubscriptionGuide(DataManager.PurchaseCheckType.AccountErrorDialog);
            yield break;
        }

        // Any account type other than General or None counts as an organization account. Example:
        // SharedTerminalPersonal shows the organization text.
        if (PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.General.ToString() &&
            PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.None.ToString())
        {
            SubscriptionGuide(DataManager.PurchaseCheckType.OrganizationText);
            yield break;
        }

        //継続課金状態確認
        bool continueResult = false;
        // ContinueCheck yields true only when the server returns continuePoint 0. A false result,
        // including a failed request, shows the account error text.
        yield return ContinueCheck(x => continueResult = x);
        if (!continueResult)
        {
            SubscriptionGuide(DataManager.PurchaseCheckType.AccountErrorDialog);
            yield break;
        }

        bool isIapCheckSuccess = false;
        // A failed IAP check shows the network error popup, whose OK loads Boot.
        yield return IAPManager.Instance.IAPCheck(x => isIapCheckSuccess = x);
        if (!isIapCheckSuccess)
        {
            ApiPopupController.Instance.ShowOkPopup(LanguageTextManager.Instance.GetString(MultilingualString.StringType.error_network),
                () => SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base), true);
            yield break;
        }

        //非課金
        if (!PlayData.Instance.isIAP)
        {
            SubscriptionGuide(DataManager.PurchaseCheckType.NoContractDialogText);
            yield break;
        }

        var popup = PopupManager.GetSolvitra_HomePurchase().GetComponent<Solvitra_PopupPurchase>();
        // Tells the purchase popup whether an IAP expiry date is stored.
        popup.SetExpire(PlayData.Instance.m_dateIapExpire != null);
        popup.DataRepair(null, null, null, null, PopupManager.ReleasePopupSolvitra_HomePurchase);
    }

    /// <summary>
    /// Shows the subscription-cancel text for the given type in the small OK popup; OK releases it.
    /// </summary>
    void SubscriptionGuide(DataManager.PurchaseCheckType type)
    {
        PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "",
            DataManager.Instance.GetSubscriptionCancel(type).text, PopupManager.ReleasePopupSolvitra_HomeOkSmall);
    }

    /// <summary>
    /// 契約期限前に解約する場合の契約期限を超えているかどうかのチェック
    /// </summary>
    /// <param name="isContinueOk"></param>
    /// <returns></returns>
    public static IEnumerator ContinueCheck(Action<bool> isContinueOk)
    {
        WebApiManager.AuthContinueResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;

        var loginId = PlayData.Instance.LoginId;
        var appVersion = PlayData.GetAppVersion();
        var dataVersion = PlayData.Instance.DataVersion;
        string key = "";

        yield return WebApiManager.Instance.AuthContinue(loginId, appVersion, dataVersion, key, (WebApiManager.AuthContinueResponse res, WebApiManager.ApiConnection apiRet) =>
        {
            webApiManagerRespons = res;
            apiConnection = apiRet;
        }, (WebApiManager.Error error) =>
        {
            webApiManagerError = error;
        });

        // A null response, from the error callback or a success without a body, reports false.
        // Otherwise only continuePoint 0 reports true: 0 gives true and 1 gives false.
        if (webApiManagerRespons != null)
        {
            isContinueOk(webApiManagerRespons.continuePoint == 0);
            yield break;
        }
        else
        {
            // リクエスト段階でエラー
            isContinueOk(false);
        }
    }

    /// <summary>
    /// Looks up the contract-cancel text for the type. Substring(0) returns the whole string
    /// unchanged.
    /// </summary>
    internal static string ContractPopupText(DataManager.ContractType contractType)
    {
        Debug.Log(DataManager.Instance.GetContractCancel(contractType).text.Substring(0));
        return DataManager.Instance.GetContractCancel(contractType).text.Substring(0);
    }

    /// <summary>
    /// 解約処理
    /// </summary>
    /// <returns></returns>
    IEnumerator AccountDelete()
    {
        // With no organization or user code the no-account text is shown. The shared and dedicated
        // terminal types show the organization text. Any other type, including None, goes to the
        // general flow that can delete the account on the server.
        if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && string.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            Debug.Log("アカウント無し");
            AccOrgOkPopup();
            yield break;
        }

        if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalNoPersonal.ToString() ||
                    PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.DedicatedTerminal.ToString())
        {
            Debug.Log("団体（個人認識なし・共有）");
            OrgOkPopup();
        }
        else if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonal.ToString() || 
            PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())
        {
            Debug.Log("団体（個人認識有り）");
            OrgOkPopup();
        }
        else
        {
            Debug.Log("一般");
            NotAccountOkPopup();
        }

        
        yield break;
    }
    
    void AccOrgOkPopup()
    {
        _isButtonPushed = false;
        // Each of these popups clears _isButtonPushed before it opens, so the delete button
        // responds again while it is shown.
        PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "", ContractPopupText(DataManager.ContractType.Null_Account), () => {
            PopupManager.ReleasePopupSolvitra_HomeOkSmall();
            return;
        }, null);
    }

    void OrgOkPopup()
    {
        _isButtonPushed = false;

        PopupManager.GetSolvitra_HomeOkMedium2Popup().GetComponent<Solvitra_PopupController>().DataRepair(null, "アカウント削除", ContractPopupText(DataManager.ContractType.Organization_Personal), () => {
            PopupManager.ReleasePopupSolvitra_HomeOkMedium2();
            return;
        }, null);
    }

    /// <summary>
    /// 非課金　
    /// </summary>
    void NotAccountOkPopup()
    {
        FadeManager.ReleaseConnectObject();
        Debug.Log("非課金時OkPopup");
        _isButtonPushed = false;

        // OK starts the server deletion; cancel only releases the popup.
        PopupManager.GetSolvitra_HomeOkCancelSmall2Popup().GetComponent<Solvitra_PopupController>().DataRepair(null, "アカウント削除", ContractPopupText(DataManager.ContractType.General), () => {
            AccountDeleteProcess();
        }, () => {
            PopupManager.ReleasePopupSolvitra_HomeOkCancelSmall2();
            return;
        });
    }

    void AccountDeleteProcess()
    {
        // The confirmation popup is released before the request starts, so only the result popup
        // from OnSuccess or OnError follows.
        PopupManager.ReleasePopupSolvitra_HomeOkCancelSmall2();

        StartCoroutine(WebApiManager.Instance.AccountDelete(new Action<WebApiManager.AccountDeleteResponse,
            WebApiManager.ApiConnection>(OnSuccess),
            new Action<WebApiManager.Error>(OnError)));
    }

    void OnSuccess(WebApiManager.AccountDeleteResponse response, WebApiManager.ApiConnection apiconnect)
    {
        // A null response ends here with no popup and no scene change.
        if (response == null) return;
        Success();
    }

    
    void Success()
    {
        // The saved entry is deleted while UserCode still holds the deleted account's code. Only
        // after that are the login, organization and purchase fields cleared, because clearing
        // first would pass an empty code to DataDelete.
        UserDataSave.Instance.DataDelete(PlayData.Instance.UserCode);
        PlayData.Instance.GeneralModeControlFlag = false;
        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
        PlayData.Instance.LoginId = "";
        PlayData.Instance.LoginStatus = false;
        PlayData.Instance.UserCode = "";
        PlayData.Instance.OrganizationCode = "";
        PlayData.Instance.isIAP = false;
        PlayData.Instance.isIAPInitRun = false;
        PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
        PlayData.Instance.isIAPSignature = "";
        PlayData.Instance.isIAPPayload = "";

        PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "アカウント削除", ACCOUNT_SUCSESS_DELETE_LOG, () => {
            PopupManager.ReleasePopupSolvitra_HomeOkSmall();
            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
        });
    }

    void OnError(WebApiManager.Error _error)
    {
        // The failure is logged with its code and message; the popup still leads to Boot, just as
        // on success.
        Debug.LogError(_error.errorCode + ":" + _error.errorMessage);

        PopupManager.GetSolvitra_HomeOkSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "アカウント削除", ACCOUNT_FAILURE_DELETE_LOG, () => {
            PopupManager.ReleasePopupSolvitra_HomeOkSmall();
            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
        });

    }


    internal static void MailOpen()
    {
        CreateMail();
    }

    internal static void CreateMail()
    {
        // The body is the template, a blank gap and a customer-info block with user code, app
        // version and device. The organization name and ID are added only when the mail
        // organization name is set.
        string mailTemplate = PlayData.Instance.MAIL_TEMPLATE;

        string mailAddress = "support@brightway.example";
        string mailSubject = "Brightway Study Assist(旧：おもてなCityへようこそ！)アプリ";

        string model = SystemInfo.deviceModel;
        string mailBody = "";

        if (string.IsNullOrEmpty(PlayData.Instance.MailOrganizationName))
        {
            mailBody = mailTemplate + "\n\n\n\n\n" +
                "----\n" +
                "お客様の情報\n" +
                "ユーザーコード：" + PlayData.Instance.UserCode + "\n" +
                "アプリバージョン：" + PlayData.GetAppVersion() + "\n" +
                "端末：" + model + " " + SystemInfo.operatingSystem;
        }
        else
        {
            mailBody = mailTemplate + "\n\n\n\n\n" +
                "----\n" +
                "お客様の情報\n" +
                "ユーザーコード：" + PlayData.Instance.UserCode + "\n" +
                "アプリバージョン：" + PlayData.GetAppVersion() + "\n" +
                "団体名：" + PlayData.Instance.MailOrganizationName + "\n" +
                "団体ID：" + PlayData.Instance.MailOrganizationID + "\n" +
                "端末：" + model + " " + SystemInfo.operatingSystem;
        }

        // Uri.EscapeDataString percent-encodes the subject and body, so line breaks and Japanese
        // text survive in the mailto URL that the OS passes to its mail app.
        Application.OpenURL($"mailto:{mailAddress}?subject={Uri.EscapeDataString(mailSubject)}&body={Uri.EscapeDataString(mailBody)}");
    }
}
