/*
 * Drives the title screen's login choices. Start wires the buttons, decides from saved PlayData
 * account state which login buttons appear, and launches InitializeStart for labels, permission
 * checks and fades. A background tap sets tapFlag, which Update turns into CoInitializeStart: a
 * free sign-up path that loads asset bundles, loops on the terms popup, then opens the login input
 * scene. The organization button routes by login type to a stored-credential re-login, a
 * login-method popup, or CoOnOrganizationRegist, which checks the environment API and picks a
 * registration scene. isOnClickBack is the shared busy lock that keeps these flows and the support
 * popup from starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;
using System;
using UnityEngine.Networking;

public class Solvitra_TitleButtonController : MonoBehaviour
{
    [SerializeField] Text m_titleText;
    [SerializeField] Text m_versionText;
    [SerializeField] Text m_idText;
    [SerializeField] Text m_codeText;

    [SerializeField] Text m_organization;
    [SerializeField] Text m_organizationName;
    [SerializeField] Button m_supportButton;
    [SerializeField] Button m_dataHandOverButton;
    [SerializeField] Button m_normalLogin;
    [SerializeField] Button m_organizationLogin;
    [SerializeField] Button m_loginChangeBtn;
    [SerializeField] GameObject m_loginConfirmObject;

    /// <summary>
    /// Outside debug builds these test controls are hidden in Start; in debug builds Start
    /// activates only the mp3 toggle and leaves the rest as authored in the scene.
    /// </summary>
    [SerializeField] Toggle m_PaidAccount_Test;
    [SerializeField] Button m_VoiceCacheDelete_Test;
    [SerializeField] GameObject m_VoiceCacheChangeParent_Test;
    [SerializeField] Dropdown m_VoiceCacheChange_Test;
    [SerializeField] Toggle m_isUseMp3Toggle;

    private string m_NickName = "";
    /// <summary>
    /// Holds the QR login ID moved out of PlayData by InitializeStart; only its emptiness is
    /// checked here.
    /// </summary>
    private string isQRLogiinID = "";
    /// <summary>
    /// Shared busy lock, set when a login, sign-up or support flow starts and cleared when it fails
    /// or is cancelled; OnClickSupportBtn, OnOrganizationRegist and OnClickBG do nothing while it
    /// is true.
    /// </summary>
    private bool isOnClickBack = false;

    /// <summary>
    /// tapFlag is the background-tap signal. Update consumes it to start CoInitializeStart unless
    /// isWaitingTap is set; in that case CoInitializeAuthAgree consumes it instead to reopen the
    /// terms popup.
    /// </summary>
    bool tapFlag = false;
    bool isWaitingTap = false;

    /// <summary>
    /// Created in Start before InitializeStart runs; the storage/mic and camera permission checks
    /// below go through it.
    /// </summary>
    Project.Common.RuntimePermissionController isRuntimePermissionController = null;

    // 2023.05.09 起動タップから再開する想定のコードを残しておく
    public enum ContinuePoint
    {
        Start , // 起動タップ→規約同意→教室登録
        Agree , // 規約同意→教室登録
        Regist, // 教室登録
    }
    // 起動ボタンを押した後の再開ポイント
    ContinuePoint m_continuePoint;

    bool isReStart;

    void Start()
    {
        isRuntimePermissionController = this.gameObject.AddComponent<RuntimePermissionController>();

        // セーブデータ初期化がされているか
        UserDataSave.Instance.Initialization();

        PlayData.Instance.bRegistrationScene = false;

        m_supportButton.onClick.AddListener(OnClickSupportBtn);

        m_normalLogin.onClick.AddListener(OnClickBG);
        m_organizationLogin.onClick.AddListener(OnOrganizationRegist);
        // The account-switch button goes straight to account management with a loading transition.
        m_loginChangeBtn.onClick.AddListener(() => { SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement , SceneChanger.TransType.Loading); } );

        // Any saved login (see GetChangeLoingButton) or a stored user code swaps the plain login
        // button for the account-switch button.
        if (GetChangeLoingButton() != LoginType.None || !String.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            m_loginChangeBtn.gameObject.SetActive(true);
            m_normalLogin.gameObject.SetActive(false);
        }
        else
        {
            m_loginChangeBtn.gameObject.SetActive(false);
            m_normalLogin.gameObject.SetActive(true);
        }

        if(PlayData.Instance.isDebugBuild)
        {
            m_isUseMp3Toggle.isOn = PlayData.Instance.IsDebugUseMp3;
            // The handler ignores isActive and inverts the stored flag on each change; toggle and
            // flag agree because the toggle was initialised from that flag just before.
            m_isUseMp3Toggle.onValueChanged.AddListener(
            (bool isActive) =>
            {
                PlayData.Instance.IsDebugUseMp3 = !PlayData.Instance.IsDebugUseMp3;
            });

            m_isUseMp3Toggle.gameObject.SetActive(true);
        }
        else
        {
            m_PaidAccount_Test.gameObject.SetActive(false);
            m_VoiceCacheDelete_Test.gameObject.SetActive(false);
            m_VoiceCacheChangeParent_Test.gameObject.SetActive(false);
            m_isUseMp3Toggle.gameObject.SetActive(false);
        }

        // Decides whether general mode is closed: with no control-flag key saved it is closed;
        // with no account type it is closed unless isIAP is true; otherwise GeneralModeControlFlag
        // decides.
        bool GetGeneralModeClose()
        {
            if (PlayData.Instance.IsGeneralModeControlFlagKey() == false)
            {
                return true;
            }
            if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()))
            {
                return !PlayData.Instance.isIAP;
            }
            return PlayData.Instance.GeneralModeControlFlag;
        }
        // On Chromebook the plain login button is hidden even when the branch above showed it.
        if (PlayData.IsChromeBook())
        {
            m_normalLogin.gameObject.SetActive(false);
        }

        // These PlayData flags are reset on every title start so values left by earlier flows
        // don't carry into this screen's choices.
        PlayData.Instance.IsSolvitraFlag = true;
        PlayData.Instance.isCreateGeneral = false;
        PlayData.Instance.isLogOutFlow = false;
        PlayData.Instance.IsForcedInput = true;
        // LateUpdate also reads _isClose every frame to keep the plain login button hidden; here
        // the button is additionally made non-interactable.
        _isClose = GetGeneralModeClose();
        if (_isClose)
        {
            this.m_normalLogin.interactable = false;
        }

        // Label setup, permission checks and fade handling run in InitializeStart over later
        // frames, after Start returns.
        StartCoroutine(InitializeStart());
    }

    /// <summary>
    /// Maps saved PlayData to a login type. With an account type set, an organization code wins
    /// (Organization_Exclusive), then a SharedTerminalPersonal type (Organization_Share), then
    /// LoginStatus (General); with no account type only LoginStatus counts. Example: type
    /// DedicatedTerminal, empty code, LoginStatus false gives None.
    /// </summary>
    LoginType GetChangeLoingButton()
    {
        string loginID = PlayData.Instance.LoginId;
        string isLoginAccountType = PlayData.Instance.IsLoginAccountType;
        if (!isLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()))
        {
            if (!String.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
            {
                return LoginType.Organization_Exclusive;
            }
            else if (isLoginAccountType.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()))
            {
                return LoginType.Organization_Share;
            }
            else if (PlayData.Instance.LoginStatus)
            {
                return LoginType.General;
            }
        }
        else
        {
            if(PlayData.Instance.LoginStatus)
            {
                return LoginType.General;
            }
        }

        return LoginType.None;
    }

    bool _isClose = false;
    /// <summary>
    /// Reapplied every frame while general mode is closed: the organization button is moved to x =
    /// 0, keeping y and z, and the plain login button is forced hidden even if other code
    /// re-enabled it.
    /// </summary>
    void LateUpdate()
    {
        if (_isClose)
        {
            var localPosition = m_organizationLogin.transform.localPosition;
            m_organizationLogin.transform.localPosition = new Vector3(0, localPosition.y, localPosition.z);
            m_normalLogin.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Nothing happens until OnClickBG sets tapFlag; while CoInitializeAuthAgree waits for a
        // tap it owns the flag, so Update leaves it alone.
        if (!tapFlag || isWaitingTap)
        {
            return;
        }
        // Fade中のInput無視
        if (FadeManager.IsFade())
        {
            return;
        }

        // タップで次に進む。
        StartCoroutine(CoInitializeStart(false));
        // Cleared after starting so each tap starts the coroutine once; a tap made during a fade
        // stays pending and is handled once the fade ends.
        tapFlag = false;
    }

    /// <summary>
    /// Re-logs in a returning General user: after asset bundles load it uses the saved ID and
    /// password when IsLoginID_PW is set, otherwise a QR login with the saved login ID and an empty
    /// URL. It stops quietly if asset loading failed and does not set or clear isOnClickBack.
    /// </summary>
    IEnumerator CoInitializeStartIDPW(bool nextStart)
    {
        // 通信状態チェック
        yield return InitializeAssetBundle();

        if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
        {
            yield break;
        }

        if (PlayData.Instance.IsLoginID_PW)
        {
            string m_id = PlayData.Instance.SaveAccountID;
            string m_pw = PlayData.Instance.SaveAccountPW;
            yield return WebApiManager.Instance.AccountLogin_IDPW(m_id, m_pw, false);
        }
        else
        {
            string url = "";
            string m_id = PlayData.Instance.LoginId;
            yield return WebApiManager.Instance.AccountLogin_QR(url, m_id, true);
        }
    }

    // 起動時処理コルーチン関数
    IEnumerator CoInitializeStart(bool nextStart)
    {
        // 通信状態チェック
        yield return InitializeAssetBundle();

        // Free sign-up path started from Update. On asset failure the busy lock is released so the
        // background can be tapped again; otherwise the terms loop has to end with agreement
        // before InputLogin loads with isCreateGeneral set.
        if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
        {
            isOnClickBack = false;
            yield break;
        }

        PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.None;

        // 接続規約Verチェック
        yield return CoInitializeAuthAgree();

        PlayData.Instance.isCreateGeneral = true;
        // 無料版登録へ
        SceneChanger.LoadScene(SceneChanger.Scene.InputLogin , SceneChanger.TransType.Base);
        yield break;
    }

    //サポートボタン
    public void OnClickSupportBtn()
    {
        Debug.Log("サポ－トボタン押下");

        // Ignored while another flow or the support popup holds the busy lock.
        if (isOnClickBack == true)
            return;

        ShowSupport();
    }

    //通常ログインボタン
    public void OnOrganizationRegist()
    {
        if (isOnClickBack == true)
            return;

        // Routes by saved login state: General re-logs in with stored credentials,
        // Organization_Exclusive goes straight to QR-based organization registration, and
        // Organization_Share or None first ask the user for a login method.
        var loginType = GetChangeLoingButton();
        if (loginType == LoginType.General)
        {
            StartCoroutine(CoInitializeStartIDPW(false));
        }
        else if (loginType == LoginType.Organization_Share)
        {
            SetLoginSetting();
        }
        else if (loginType == LoginType.Organization_Exclusive)
        {
            PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.OrganizationMode;
            StartCoroutine(CoOnOrganizationRegist(true));
        }
        else
        {
            SetLoginSetting();
        }
    }

    /// <summary>
    /// Shows the login-method popup. Both start actions release the popup before
    /// CoOnOrganizationRegist runs, with isQR false from the main start action and true from the QR
    /// action; the cancel action only releases the popup.
    /// </summary>
    private void SetLoginSetting()
    {
        var popUp = PopupManager.GetLoginPopup().GetComponent<LoginPopUp>();
        popUp.DataRepair(null, "学習をはじめる", null
            , () =>
            {
                popUp.Release();
                StartCoroutine(CoOnOrganizationRegist(false)); 
            },
            () => { popUp.Release(); },
            "ID・パスワードではじめる", "二次元コードではじめる");

        popUp.SetOnClickQRcodeLogin( () => 
        {
            popUp.Release();
            StartCoroutine(CoOnOrganizationRegist(true)); 
        });
    }

    /// <summary>
    /// Organization login and registration flow. It takes the busy lock for its whole run and
    /// releases it only on asset failure or an environment API error; every other exit, including
    /// the invalid-QR and permission-denied ones, leaves it set.
    /// </summary>
    IEnumerator CoOnOrganizationRegist(bool isQR)
    {
        if(PlayData.Instance.isDebugBuild)
        {
            PlayData.Instance.isDebugEvalEdit = true;
        }

        isOnClickBack = true;

        // AssetBundleマネージャー初期化(Already中はなにもしない)
        yield return InitializeAssetBundle();

        if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
        {
            isOnClickBack = false;
            yield break;
        }

        // GetCommon calls back only on failure, and code "-232" is let through, so error stays
        // false both on success and on that code; any other code just releases the lock at the
        // end.
        bool error = false;
        yield return GetCommon(inError =>
        {
            if (!inError.Equals("-232"))
            {
                error = true;
            }
        } );
        if (error == false)
        {
            var isQrType = QrType.QRCode;
            // 学校変更時点で初回起動と判定しない
            Debug.Log("Login_OrganizationCode:" + PlayData.Instance.OrganizationCode);
            Debug.Log("Login_LoginId:" + PlayData.Instance.LoginId);
            Debug.Log("Login_IsLoginAccountType:" + PlayData.Instance.IsLoginAccountType);
            // Picks the route: no organization code means fresh QR registration; a login ID with
            // the SharedTerminalPersonalOLD type uses QRCodeOrganization; a QR start with a code
            // is first checked with the server; any other case with a code is Affiliation.
            if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
            {
                isQrType = QrType.QRCode;
            }
            else if (!string.IsNullOrEmpty(PlayData.Instance.LoginId) &&
                     PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())
            {
                isQrType = QrType.QRCodeOrganization;
            }
            else if (!string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && isQR)
            {
                isQrType = QrType.Affiliation;
                /// 保持しているIDと読み込んでいるQRコードのIDが違う
                /// 保持しているIDのアカウントを他の端末が使用していた場合
                /// バックグラウンド処理内でエラークリアする
                bool isQRcode = false;
                // Asks the server whether the saved login ID may log in by QR as an exclusive
                // account. Only qrFlag == 1 counts as valid; the error callback is empty, so a
                // failed call leaves isQRcode false and is treated as invalid.
                yield return WebApiManager.Instance.OrganizationCheckQRCode(PlayData.Instance.LoginId, "ACCOUNT_TYPE_EXCLUSIVE",
                    (WebApiManager.OrganizationCheckQRCodeResponse response, WebApiManager.ApiConnection apiConnection) =>
                    {
                        isQRcode = response.qrFlag == 1;

                        // The response also overwrites IsSolvitraFlag, which Start had set to
                        // true.
                        PlayData.Instance.IsSolvitraFlag = response.isSchoolFlag;
                    },
                    errorcode => { });
                if (!isQRcode)
                {
                    // The OK action sends the app back to the Boot scene; the coroutine ends here
                    // without clearing the busy lock.
                    ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。", () =>
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Boot,
                            SceneChanger.TransType.Base);
                    }, true);
                    yield break;
                }
                // 無料登録学校団体以外でログインしてる状態
            }
            else
            {
                isQrType = QrType.Affiliation;
            }

            // A log-out flow, as set by ChangeAccount, overrides every earlier choice and forces
            // fresh QR registration.
            if (PlayData.Instance.isLogOutFlow)
            {
                isQrType = QrType.QRCode;
            }
            Debug.Log("isQrType:" + isQrType + ":" + PlayData.Instance.OrganizationCode + ":" + PlayData.Instance.LoginId);

            // QRCode and QRCodeOrganization are handled the same way: for a QR start camera
            // permission is checked first and a denial returns to Title; otherwise isQR picks
            // OrganizationRegistList (true) or OrganizationRegistNickName (false).
            switch (isQrType)
            {
                case QrType.QRCode:
                    bool isBrake = false;
                    if (isQR)
                    {
                        yield return isRuntimePermissionController.CheckPermissionCamera(() => isBrake = true);
                    }
                    if (isBrake)
                    {
                        Project.Common.SceneChanger.LoadScene(Project.Common.SceneChanger.Scene.Title, Project.Common.SceneChanger.TransType.Base);
                        yield break;
                    }
                    Project.Common.SceneChanger.LoadScene(isQR ? SceneChanger.Scene.OrganizationRegistList : SceneChanger.Scene.OrganizationRegistNickName, SceneChanger.TransType.Loading);
                    break;
                case QrType.QRCodeOrganization:
                    bool isBrake2 = false;
                    if (isQR)
                    {
                        yield return isRuntimePermissionController.CheckPermissionCamera(() => isBrake2 = true);
                    }
                    if (isBrake2)
                    {
                        Project.Common.SceneChanger.LoadScene(Project.Common.SceneChanger.Scene.Title, Project.Common.SceneChanger.TransType.Base);
                        yield break;
                    }
                    Project.Common.SceneChanger.LoadScene(isQR ? SceneChanger.Scene.OrganizationRegistList : SceneChanger.Scene.OrganizationRegistNickName, SceneChanger.TransType.Loading);
                    break;
                // Affiliation restores the existing session first. With IsLoginID_PW set, only a
                // DedicatedTerminal account re-logs in with the saved ID/PW; without it, the
                // organization code is passed as the URL of a QR login for the saved login ID.
                case QrType.Affiliation:
                    SceneChanger.Scene scene = isQR ? SceneChanger.Scene.OrganizationRegistList : SceneChanger.Scene.OrganizationRegistNickName;
                    if (PlayData.Instance.IsLoginID_PW)
                    {
                        if (Project.Common.PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.DedicatedTerminal.ToString()))
                        {
                            var m_id = PlayData.Instance.SaveAccountID;
                            var m_pw = PlayData.Instance.SaveAccountPW;
                            yield return WebApiManager.Instance.AccountLogin_IDPW(m_id, m_pw, false);
                        }
                    }
                    else if (!String.IsNullOrEmpty(PlayData.Instance.OrganizationCode)) {
                        var url = PlayData.Instance.OrganizationCode;
                        var m_id = PlayData.Instance.LoginId;
                        yield return WebApiManager.Instance.AccountLogin_QR(url, m_id, true);
                    }
                    else
                    {
                        scene = SceneChanger.Scene.OrganizationRegistQR;
                    }
                    // The scene loads only when isTermVer is false; when it is true the coroutine
                    // ends without a scene change and the busy lock stays set.
                    if (!Project.Common.PlayData.Instance.isTermVer)
                    {
                        SceneChanger.LoadScene(scene, SceneChanger.TransType.Loading);
                    }
                    break;
            }
        } else
        {
            isOnClickBack = false;
        }
        yield break;
    }

    /// <summary>
    /// API 学校端末環境
    /// </summary>
    /// <param name="errorAction">Error時の処理</param>
    /// <returns></returns>
    internal static IEnumerator GetCommon(UnityAction<string> errorAction)
    {
        // Calls the organization environment API and waits for it. Response and connection are
        // only captured; errorAction receives the error code only if the error callback fired, so
        // callers hear nothing on success.
        WebApiManager.OrganizationEnvResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;
        yield return WebApiManager.Instance.OrganizationEnv((WebApiManager.OrganizationEnvResponse res, WebApiManager.ApiConnection apiRet) =>
        {
            webApiManagerRespons = res;
            apiConnection = apiRet;
        },
        (WebApiManager.Error error) => { webApiManagerError = error; });

        if (webApiManagerError != null)
        {
            errorAction(webApiManagerError.errorCode);
        }
    }

    /// <summary>
    /// Registration routes chosen in CoOnOrganizationRegist; the first two share the same switch
    /// handling.
    /// </summary>
    private enum QrType
    {
        QRCode,
        QRCodeOrganization,
        Affiliation,
    }

    /// <summary>
    /// Background tap handler for the free sign-up path. It takes the busy lock, so further taps
    /// are ignored until the flow releases it on asset failure or a terms cancel.
    /// </summary>
    public void OnClickBG()
    {
        Debug.Log("背景が押された");

        // バックボタンの判定がfalseの場合のみ▼
        if (isOnClickBack == false)
        {
            isOnClickBack = true;
            // Update picks up tapFlag once no fade is running, then starts the free sign-up flow
            // and clears the flag. A flow waiting after a terms cancel picks it up instead.
            tapFlag = true;

            // Chromeはエラー
            if (PlayData.IsChromeBook())
            {
                // On Chromebook the tap is rejected with an OK popup, and the lock and tapFlag are
                // cleared before this method returns, so Update never sees the tap.
                var popup = PopupManager.GetSolvitra_HomeOkMediumPopup();
                Solvitra_PopupController controller = popup.GetComponent<Solvitra_PopupController>();

                string rawString = DataManager.Instance.GetWindowsTitleDialogText().text.Substring(0);

                controller.DataRepair(null, "", rawString, () =>
                {
                    PopupManager.ReleasePopupSolvitra_HomeOkMedium();
                }, null, null, null);
                isOnClickBack = false;
                tapFlag = false;
                return;
            }
        }
    }

    // 起動時コルーチン関数
    IEnumerator InitializeStart()
    {
        // Startup coroutine. bLoginCheck is read and cleared at once so it applies to this title
        // visit only.
        Debug.Log("起動時コルーチン");

        PlayData.Instance.isOrganization = false;

        // --------------------
        // Versionとデータ名テキストを作る
        // --------------------
        SetText();

        bool bLoginCheck = PlayData.Instance.bLoginCheck;
        PlayData.Instance.bLoginCheck = false;

        bool isBrake = false;

        if (!String.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            PlayData.Instance.InitOrganization();
        }

        // Storage and microphone permissions are checked first; a denial reloads the Title scene
        // and the remaining setup is skipped.
        yield return StartCoroutine(this.isRuntimePermissionController.CheckPermissionStorageMic(() => isBrake = true));
        if (isBrake)
        {
            Project.Common.SceneChanger.LoadScene(Project.Common.SceneChanger.Scene.Title, Project.Common.SceneChanger.TransType.Base);
            yield break;
        }


        // A pending QR login ID is moved from PlayData into this object and cleared there, so it
        // is consumed once.
        if (!String.IsNullOrEmpty(PlayData.Instance.isQRCodeLoginID))
        {
            isQRLogiinID = PlayData.Instance.isQRCodeLoginID;
            PlayData.Instance.isQRCodeLoginID = "";
        }

        // Without a QR login ID or a login check the screen just waits for taps; otherwise it
        // fades out, waits for the fade to finish and sets isStoreNo to 1.
        if (String.IsNullOrEmpty(isQRLogiinID) && !bLoginCheck)
        {
            Debug.Log("");
            tapFlag = false;
            isOrganizationLogin = false;
            if (FadeManager.IsFade() == true)
            {
                FadeManager.FadeIn();
            }
        }
        else
        {
            // One frame is yielded before fading out, then the loop blocks frame by frame until
            // the fade ends.
            yield return null;
            FadeManager.FadeOut();
            while (FadeManager.IsFade())
            {
                yield return null;
            }
            PlayData.Instance.isStoreNo = 1;//学校モード
            isOrganizationLogin = true;
        }
    }

    private bool isOrganizationLogin;

    /// <summary>
    /// テキストをセットする
    /// </summary>
    private void SetText()
    {
        // App version goes to m_idText and data version to m_versionText; an empty version or a
        // zero data version leaves the label as authored.
        if (!String.IsNullOrEmpty(Application.version))
        {
            m_idText.text = "APP Ver. " + Application.version;
        }

        if (PlayData.Instance.DataVersion != 0)
        {
            m_versionText.text = "DATA Ver. " + PlayData.Instance.DataVersion.ToString();
        }

        // The account title stays hidden unless a user code exists and one of the branches below
        // shows it.
        m_titleText.gameObject.SetActive(false);

        if (!String.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            Debug.Log("UserCode = " + PlayData.Instance.UserCode);
            Debug.Log("UserID = " + PlayData.Instance.UserID);

            // Organization-style accounts: an organization code, or account type
            // SharedTerminalPersonal, DedicatedTerminal or SharedTerminalPersonalOLD. Two types
            // are compared as literal strings, the other through the enum name.
            if (!String.IsNullOrEmpty(PlayData.Instance.OrganizationCode) || PlayData.Instance.IsLoginAccountType == "SharedTerminalPersonal" ||
                (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.DedicatedTerminal.ToString() ||
                    PlayData.Instance.IsLoginAccountType == "SharedTerminalPersonalOLD"))
            {
                m_titleText.gameObject.SetActive(true);

                m_titleText.text = "アカウントID <size=32>" + PlayData.Instance.UserCode + "</size>";
                Debug.LogWarning("アカウント対応：" + PlayData.Instance.IsLoginAccountType);

                // Dedicated (専用) for SharedTerminalPersonalOLD, DedicatedTerminal or any logged-in
                // status, otherwise shared (共用); for example SharedTerminalPersonal with
                // LoginStatus false gets 共用.
                if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString() ||
                    PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.DedicatedTerminal.ToString() ||
                    PlayData.Instance.LoginStatus)
                {
                    m_titleText.text +=  " <size=32>" + "専用" + "</size>";
                }
                else
                {
                    m_titleText.text +=  " <size=32>" + "共用" + "</size>";
                }

                // A zero MailOrganizationID shows the label without a number.
                if (PlayData.Instance.MailOrganizationID != 0)
                {
                    m_organization.text = "学校/団体 <size=32>" + PlayData.Instance.MailOrganizationID + "</size>";
                }
                else
                {
                    m_organization.text = "学校/団体";
                }
                m_organizationName.text = PlayData.Instance.MailOrganizationName;
            }
            else
            {
                // Other accounts hide both organization labels and show the account ID only while
                // logged in.
                m_organization.gameObject.SetActive(false);
                //20211216　複数端末醍醐味は「教室名」ではなく、「アカウントID」なので、一旦　false設定
                m_organizationName.gameObject.SetActive(false);
                if (PlayData.Instance.LoginStatus)
                {
                    m_titleText.text =  "アカウントID <size=32>" + PlayData.Instance.UserCode + "</size>";

                    m_titleText.gameObject.SetActive(true);
                }
            }
        }
        if (!String.IsNullOrEmpty(PlayData.Instance.DeviceID))
            m_codeText.text = "端末ID <size=32>" + PlayData.Instance.DeviceID + "</size>";

        // Debug builds clone the data-version label, move it under the same parent, pin it to the
        // top-left corner at (32, -190) with full opacity, and show the build version there.
        if(PlayData.Instance.isDebugBuild)
        {
            Text viewText = Instantiate(m_versionText, this.gameObject.transform);
            viewText.transform.SetParent(m_versionText.transform.parent);

            viewText.alignment = TextAnchor.UpperLeft;
            RectTransform rectTrans = viewText.gameObject.GetComponent<RectTransform>();
            rectTrans.anchorMin = new Vector2(0f, 1f);
            rectTrans.anchorMax = new Vector2(0f, 1f);
            rectTrans.anchoredPosition = new Vector2(32f, -190f);

            viewText.color = new Color(viewText.color.r, viewText.color.g, viewText.color.b, 1f);
            viewText.text = "Build Ver. " + GetVersionCode();
        }
    }

    string GetVersionCode()
    {
        return "-1";
    }

    /// <summary>
    /// Result of GetChangeLoingButton; None is 0, so a default value means no saved login.
    /// </summary>
    private enum LoginType : int
    {
        None = 0,
        General,
        Organization_Share,
        Organization_Exclusive,
    }

    //同意
    void ShowTermsAgreement(UnityAction OnClickAction, UnityAction backAction)
    {
        // Terms popup. Both buttons call OnClickAction first, which ends the wait in
        // CoInitializeAuthAgree; the back button then calls backAction to mark the cancel and
        // releases the busy lock. Both run before the waiting coroutine resumes on a later frame,
        // so it already sees the cancel flag.
        var popup = PopupManager.GetSolvitra_HomeNormalLoginPrivacypolicy();
        Solvitra_PopupController controller = popup.GetComponent<Solvitra_PopupController>();
        controller.SetOkButtonName("同意する");

        controller.DataRepair(null, "利用規約\nプライバシーポリシー", 
            DataManager.Instance.GetTermsStrings(), 
            () => 
            {
                OnClickAction();
                PopupManager.ReleasePopupSolvitra_HomeNormalLoginPrivacypolicy();
            }, 
            () => 
            {
                OnClickAction();
                backAction();
                isOnClickBack = false;
                PopupManager.ReleasePopupSolvitra_HomeNormalLoginPrivacypolicy();
            }, null, null);
    }

    //接続規約Verチェック
    IEnumerator CoInitializeAuthAgree(bool inRetry = false)
    {
        // Repeats until the terms are agreed: each round shows the popup and yields frames until
        // it closes; on agreement the asset-bundle term version is saved as ContractVersion and
        // the loop exits.
        while (true)
        {
            bool isEnd = false;
            bool isCancel = false;
            bool isError = false;

            //メッセージ取得処理
            ShowTermsAgreement(() =>{isEnd = true;}, () =>{isCancel = true;});

            while (isEnd == false)
            {
                yield return null;
            }

            if (!isCancel)
            {
                if (inRetry)
                {
                    if (AssetBundleManager.Instance.isAssetBundleInfoList.termReServer == 1)
                    {
                        if (isError == false)
                        {
                            PlayData.Instance.ContractVersion = AssetBundleManager.Instance.isAssetBundleInfoList.termVersion;
                            break;
                        }
                    }
                    else
                    {
                        PlayData.Instance.ContractVersion = AssetBundleManager.Instance.isAssetBundleInfoList.termVersion;
                        break;
                    }
                }
                else
                {
                    if(isError == false)
                    {
                        PlayData.Instance.ContractVersion = AssetBundleManager.Instance.isAssetBundleInfoList.termVersion;
                        break;
                    }
                }
            }

            // After a cancel the coroutine parks here: isWaitingTap stops Update from starting a
            // second CoInitializeStart, and the next background tap, allowed again because the
            // cancel cleared the lock, reopens the terms popup.
            Debug.Log("タップ待ち");
            // Cleared first so a tap made before the cancel does not count at once.
            tapFlag = false;
            isWaitingTap = true;
            while (true)
            {
                Debug.Log("タップ待ち2");
                if (tapFlag)
                {
                    tapFlag = false;
                    isWaitingTap = false;
                    break;
                }
                else
                {
                    yield return null;
                }
            }
        }
    }

    //接続利用規約等同意API
    internal static IEnumerator OnAuthAgree(UnityAction errorAction)
    {
        // Sends the server term version to the agreement API and waits; the callbacks only store
        // response, connection and error in locals.
        WebApiManager.AuthAgreeResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;
        int version = AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer;

        yield return WebApiManager.Instance.AuthAgree(
          version,
          (WebApiManager.AuthAgreeResponse res, WebApiManager.ApiConnection apiRet) =>
          {
              webApiManagerRespons = res;
              apiConnection = apiRet;
          },
          (WebApiManager.Error error) => { webApiManagerError = error; });
    }

    /// <summary>
    /// Starts asset-bundle initialisation and polls once per frame until the status leaves init.
    /// Callers check for Fail themselves; on Success the bundle's data version is copied into
    /// PlayData and shown when non-zero.
    /// </summary>
    IEnumerator InitializeAssetBundle()
    {
        AssetBundleManager.Instance.Initialize();

        while (true)
        {
            if (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.init)
            {
                break;
            }
            yield return null;
        }

        if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
        {
            yield return null;
        }
        else if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success)
        {
            PlayData.Instance.DataVersion = AssetBundleManager.Instance.isAssetBundleInfoList.version;
            if (PlayData.Instance.DataVersion != 0)
            {
                m_versionText.text = "DATA Ver. " + PlayData.Instance.DataVersion.ToString();
            }
        }
    }

    /// <summary>
    /// Account-switch popup flow. nextStep records the choice (1 sets isLogOutFlow and opens
    /// InputLogin, 2 QR organization login, 3 log-out, 4 account management, -1 close) and is
    /// polled each frame; the popup is released at the end whatever was chosen.
    /// </summary>
    IEnumerator ChangeAccount()
    {
        int nextStep = 0;
        bool isRetry = false;
        bool isError = false;

        var popUpObject = PopupManager.GetChangeAccountPopUp();
        ChangeAccountPopUp popUp = popUpObject.GetComponent<ChangeAccountPopUp>();
        popUp.DataRepair(null, null, null, () => { nextStep = 1; }, () => { nextStep = -1; });
        popUp.QRLoginAction = () => { nextStep = 2; };
        popUp.LoginOutAction = () => { nextStep = 3; };
        popUp.AccountManagement = () => { nextStep = 4; };

        while (nextStep == 0) { yield return null;}

        if (nextStep == 1)
        {
            PlayData.Instance.isLogOutFlow = true;
            SceneChanger.LoadScene(SceneChanger.Scene.InputLogin, SceneChanger.TransType.Base);
        }
        else if (nextStep == 2)
        {
            PlayData.Instance.isLogOutFlow = true;
            StartCoroutine(CoOnOrganizationRegist(true));
        }
        else if (nextStep == 3)
        {
            // Error code "-101" triggers one re-login and a second log-out; any other error loads
            // Title from inside the callback and skips the local cleanup.
            yield return WebApiManager.Instance.AccountLogout(
                (response, connect) => { },
                (Project.Common.WebApiManager.Error error) =>
                {
                    isError = true;
                    if (error.errorCode.Equals("-101"))
                    {
                        isRetry = true;
                    }
                    else
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                    }
                });

            if (isRetry)
            {
                // IsLogOutError is set before re-login, which uses the saved ID/PW or a QR login
                // with the saved login ID.
                PlayData.Instance.IsLogOutError = true;
                if (PlayData.Instance.IsLoginID_PW)
                {
                    var m_id = PlayData.Instance.SaveAccountID;
                    var m_pw = PlayData.Instance.SaveAccountPW;
                    yield return WebApiManager.Instance.AccountLogin_IDPW(m_id, m_pw, false);
                }
                else
                {
                    var m_id = PlayData.Instance.LoginId;
                    yield return WebApiManager.Instance.AccountLogin_QR("", m_id, true);
                }

                var isRetrtError = false;
                yield return WebApiManager.Instance.AccountLogout(
                    (response, connect) => { },
                    (Project.Common.WebApiManager.Error error) =>
                    {
                        isRetrtError = true;
                    });

                // Save data is deleted and the account reset only if the second log-out succeeds;
                // Boot loads either way.
                if (!isRetrtError)
                {
                    UserDataSave.Instance.DataDelete(PlayData.Instance.UserCode);
                    PlayData.Instance.ResetAccount();
                }
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
            }
            else if (isError == false)
            {
                // The first log-out succeeded: the user's save data is deleted by its user code,
                // then the account is reset and Title loads.
                UserDataSave.Instance.DataDelete(PlayData.Instance.UserCode);
                PlayData.Instance.ResetAccount();
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
            }
        }
        else if (nextStep == 4)
        {
            SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, SceneChanger.TransType.Loading);
        }
        popUp.Release();
    }

    private int[] voiceMaxCacheSizes = new int[] { 1, 10, 20, 30, 40, 50 };

    //サポートポップを表示
    private void ShowSupport()
    {
        // The support popup holds the busy lock until its close action releases it.
        isOnClickBack = true;

        var popup = PopupManager.GetSolvitra_HomeSupportPopup();
        {
            // Reparented under this object with worldPositionStays false so it keeps its local
            // layout, and made the last sibling so it draws above the other UI.
            popup.transform.SetParent(gameObject.transform, false);
            popup.transform.SetAsLastSibling();
        }

        Solvitra_PopupController popupController = popup.GetComponent<Solvitra_PopupController>();
        popupController.DataRepair(null, "サポート", null, null, () =>
        {
            isOnClickBack = false;

            PopupManager.ReleasePopupSolvitra_HomeSupport();
        }, null, null);
    }

    private System.Action _purchaseMicrosoftStoreRetry = null;
    private bool _isPurchaseMicrosoftStoreRetryEnd = false;
}
