/*
 * Runs the account management screen, keeping the active account's fields in the PlayData
 * singleton and saved accounts in the UserDataSave list. Start first syncs PlayData with the saved
 * list, then picks the empty or populated panel, fills the header texts, wires the buttons and
 * moves them into place. Switching swaps a chosen saved entry with the session account and reloads
 * the scene. Logout goes through the web API, promotes the first saved entry and deletes it from
 * the list. Adding or logging in waits for asset bundle setup first, and the shared m_isPush flag
 * stops a second tap while any of these runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using static Project.Common.SceneChanger;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene component for the account screen; the PlayData fields it writes are read by later scenes
/// such as InputLogin.
/// </summary>
public class AccountManagement : MonoBehaviour
{
    //--- SerializeField ---
    // アカウント関連表示
    [SerializeField]
    private Text m_accountIdText;
    [SerializeField]
    private Text m_organizationNameText;
    [SerializeField]
    private Text m_organizationIDText;

    //--- SerializeField ---
    // ボタンシステム
    /// <summary>
    /// 戻るボタン
    /// </summary>
    [SerializeField]
    private Button m_backBtn;
    /// <summary>
    /// ログアウトボタン
    /// </summary>
    [SerializeField]
    private Button m_logoutButton;
    /// <summary>
    /// アカウント追加ボタン(アカウントボタンが8個時は表示しない)
    /// </summary>
    [SerializeField]
    private Button m_accountAddButton;
    /// <summary>
    /// アカウント追加ボタン(アカウント登録情報0時)
    /// </summary>
    [SerializeField]
    private Button m_noAccountAddButton;
    /// <summary>
    /// アカウントボタン(【アカウント登録数】8)
    /// </summary>
    [SerializeField]
    private Button[] m_accountButtons;
    /// <summary>
    /// Parallel to m_accountButtons by index; SetButton writes UserCode and OrganizationName, on
    /// two lines, into each entry it uses.
    /// </summary>
    [SerializeField]
    private Text[] m_accountButtonTexts;
    /// <summary>
    /// Logs in the account currently held in PlayData through LoginCheck; it is wired only when at
    /// least one account exists.
    /// </summary>
    [SerializeField]
    private Button m_loginButton;

    //--- SerializeField ---
    // UI
    /// <summary>
    /// アカウント登録情報0のUI
    /// </summary>
    [SerializeField]
    private GameObject m_noAccountUI;
    /// <summary>
    /// アカウント登録情報1以上UI
    /// </summary>
    [SerializeField]
    private GameObject m_accountExistsUI;
    /// <summary>
    /// アカウント
    /// </summary>
    [SerializeField]
    private GameObject m_accountTop;

    /// <summary>
    /// Added as a component in Start and used only on the QR registration path, to ask for camera
    /// permission.
    /// </summary>
    private RuntimePermissionController isRuntimePermissionController;

    /// <summary>
    /// Shared double-tap guard: every button handler returns at once while it is true. It is
    /// cleared only on cancel and on some failures. A scene load leaves it set, but the reloaded
    /// scene starts a new instance with it false.
    /// </summary>
    private bool m_isPush = false;
    // ゲストログインかどうか
    private bool m_isGusetFlag = false;

    // Start is called before the first frame update
    private void Start()
    {
        isRuntimePermissionController = gameObject.AddComponent<RuntimePermissionController>();
        // Entering the screen clears the registration and general-user flags; the registration
        // paths set bRegistrationScene again, and the guest path sets isCreateGeneral.
        PlayData.Instance.bRegistrationScene = false;
        PlayData.Instance.IsSolvitraFlag = true;
        PlayData.Instance.isCreateGeneral = false;
        PlayData.Instance.isLogOutFlow = false;
        Debug.Log("管理画面には遷移していますよ");
        //ボタン順番入替え
        AccountInsertion();
        //UI(アカウント表示UI, アカウント未登録UI)
        SetUI();
        //アカウント情報
        SetText();

        // SetButton calls IsAccountCountNone, which reads the PlayData.UserCode that
        // AccountInsertion may have filled, so it must run after it; ButtonSwap then moves the
        // buttons SetButton activated.
        SetButton();
        ButtonSwap();
    }

    /// <summary>
    /// Switches to saved slot num. It snapshots the session account, loads slot num into PlayData,
    /// and, if the old session user has no entry in the list, writes the snapshot into slot num and
    /// saves it, so the two trade places. Each branch with a non-empty list reloads this scene; a
    /// null or empty list shows an error popup instead.
    /// </summary>
    private void CoOnOrganizationRegist(int num)
    {
        List<UserData> userData = UserDataSave.Instance.GetUserDataList();
        PlayData playdata = PlayData.Instance;
        PlayData.Instance.bRegistrationScene = true;
        if (userData != null && userData.Count > 0)
        {
            // Snapshot of the session before it is overwritten; IsQR is the inverse of
            // IsLoginID_PW, which matches how UserData marks QR entries.
            UserData idleData = new UserData();
            //今ログイン中のデータ
            idleData.UserCode = playdata.UserCode;
            idleData.LoginStatus = playdata.LoginStatus;
            idleData.LoginID = playdata.LoginId;
            idleData.Password = playdata.SaveAccountPW;
            idleData.LoginAccountType = playdata.IsLoginAccountType;
            idleData.OrganizationName = playdata.MailOrganizationName;
            idleData.OrganizationCode = playdata.OrganizationCode;
            idleData.OrganizationID = playdata.MailOrganizationID;
            idleData.SessionId = playdata.SessionId;
            idleData.DeviceID = playdata.DeviceID;
            idleData.IsQR = !playdata.IsLoginID_PW;

            //ここから入れ替え
            if (userData[num].IsQR)
            {
                // QR accounts carry LoginID and OrganizationCode and no password; ID/password
                // accounts carry only the password, with the QR fields blanked.
                playdata.LoginId = userData[num].LoginID;
                playdata.OrganizationCode = userData[num].OrganizationCode;
                playdata.SaveAccountPW = "";
                playdata.IsLoginID_PW = false;
            }
            else
            {
                playdata.LoginId = "";
                playdata.OrganizationCode = "";
                playdata.SaveAccountPW = userData[num].Password;
                playdata.IsLoginID_PW = true;
            }

            //ここから入れ替え
            playdata.SaveAccountID = userData[num].UserCode;
            // SaveAccountID and UserCode both take the slot's UserCode; the ID/password logins in
            // LoginCheck and AccountLogout send SaveAccountID as the ID.
            playdata.UserCode = userData[num].UserCode;
            playdata.LoginStatus = userData[num].LoginStatus;
            playdata.IsLoginAccountType = userData[num].LoginAccountType;
            playdata.MailOrganizationName = userData[num].OrganizationName;
            playdata.MailOrganizationID = userData[num].OrganizationID;
            playdata.SessionId = userData[num].SessionId;
            playdata.DeviceID = userData[num].DeviceID;



            //ここから被っていないか検索して入れ替える
            if (!string.IsNullOrEmpty(idleData.UserCode))
            {
                //被っていないかチェック
                bool is_same_account = false;
                // Linear search by UserCode. If the old session user already has an entry, the
                // list is left untouched and slot num keeps the account that was just loaded.
                for (int i = 0; i < userData.Count; i++)
                {
                    if (userData[i].UserCode == idleData.UserCode)
                    {
                        is_same_account = true;
                        break;
                    }
                }

                if (!is_same_account)
                {
                    //入れ替え前のアカウント内のデータ更新
                    if (idleData.IsQR)
                    {
                        // Same credential rule as above, applied in reverse, to store the old
                        // session account in slot num.
                        userData[num].LoginID = idleData.LoginID;
                        userData[num].OrganizationCode = idleData.OrganizationCode;
                        userData[num].Password = "";
                    }
                    else
                    {
                        userData[num].Password = idleData.Password;
                        userData[num].LoginID = "";
                        userData[num].OrganizationCode = "";
                    }

                    userData[num].UserCode = idleData.UserCode;
                    userData[num].LoginStatus = idleData.LoginStatus;
                    userData[num].LoginAccountType = idleData.LoginAccountType;
                    userData[num].OrganizationName = idleData.OrganizationName;
                    userData[num].OrganizationID = idleData.OrganizationID;
                    userData[num].SessionId = idleData.SessionId;
                    userData[num].DeviceID = idleData.DeviceID;
                    userData[num].IsQR = idleData.IsQR;
                    // Only this one slot is saved; the scene reload then rebuilds the buttons from
                    // the updated list.
                    UserDataSave.Instance.SaveData(userData[num]);
                    SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, TransType.Loading);
                    return;
                }
                else
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, TransType.Loading);
                    return;
                }
            }
            else
            {
                // With no session user there is nothing to store; PlayData already holds slot num,
                // and the list is left as it is.
                SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, TransType.Loading);
                return;
            }
        }
        else
        {
            PopupManager.GetPopupErrorSmall(null).GetComponent<Solvitra_PopupController>().DataRepair(null, null, " アカウントが登録されていません", () =>
            {
                PopupManager.ReleasePopupErrorSmall();
            }, null);
        }
    }

    /// <summary>
    /// True only when the saved list is empty and no session user is set, so a signed-in account
    /// with an empty list still counts as having accounts.
    /// </summary>
    private bool IsAccountCountNone()
    {
        return UserDataSave.Instance.IsAccountCountNone() && string.IsNullOrEmpty(PlayData.Instance.UserCode);
    }

    private void SetUI()
    {
        if (m_noAccountUI != null && m_accountExistsUI != null)
        {
            // Exactly one of the two panels is shown; if either reference is missing, both keep
            // their state from the scene.
            m_noAccountUI.gameObject.SetActive(IsAccountCountNone());
            m_accountExistsUI.gameObject.SetActive(!IsAccountCountNone());
        }
    }

    /// <summary>
    /// Moves the add button behind the used account buttons by swapping its position with each
    /// button in turn. With two accounts, B0 goes to the add button's spot, B1 to B0's old spot,
    /// and the add button to B1's old spot. The saved count must not exceed
    /// m_accountButtons.Length.
    /// </summary>
    private void ButtonSwap()
    {
        for (int i = 0; i < UserDataSave.Instance.GetUserDataList().Count; i++)
        {
            Vector3 temp = m_accountButtons[i].transform.position;

            m_accountButtons[i].transform.position = m_accountAddButton.transform.position;
            m_accountAddButton.transform.position = temp;
        }
    }

    // アカウント表示
    private void SetText()
    {
        PlayData playdata = PlayData.Instance;

        if (playdata != null)
        {
            // An empty UserCode hides the whole account header; otherwise the organization texts
            // depend on the login type.
            m_accountIdText.text = playdata.UserCode;
            if (string.IsNullOrEmpty(m_accountIdText.text))
            {
                m_accountTop.SetActive(false);
            }
            else
            {
                // Guests show GUEST and no ID; accounts with no organization name hide both texts;
                // all others show the name and ID.
                if (playdata.IsLoginAccountType == PlayData.LoginAccountType.None.ToString())
                {
                    m_organizationNameText.text = "GUEST";
                    m_organizationIDText.gameObject.SetActive(false);
                }
                else if (string.IsNullOrEmpty(playdata.MailOrganizationName))
                {
                    m_organizationNameText.gameObject.SetActive(false);
                    m_organizationIDText.gameObject.SetActive(false);
                }
                else
                {
                    m_organizationNameText.text = playdata.MailOrganizationName;
                    m_organizationIDText.text = playdata.MailOrganizationID.ToString();
                }
            }
        }
    }

    /// <summary>
    /// 管理ボタン
    /// </summary>
    private void SetButton()
    {
        //共通---------------------------
        //--- 戻るボタン ---
        m_backBtn.onClick.AddListener(() =>
        {
            // Back is wired in both panel states and goes to the title screen.
            if (m_isPush) return;
            m_isPush = true;
            //トップ画面へ遷移
            SceneChanger.LoadScene(Scene.Title, TransType.Loading);
        });

        // Login, logout, add and the account buttons are wired only in the populated state; the
        // empty state wires only m_noAccountAddButton.
        if (IsAccountCountNone() == false)
        {
            //--- ログインボタン ---
            m_loginButton.onClick.AddListener(() =>
            {
                if (m_isPush) return;
                m_isPush = true;
                PlayData.Instance.bRegistrationScene = false;
                //ローディングへ
                StartCoroutine(LoginCheck());

            });

            //--- ログアウトボタン---
            m_logoutButton.onClick.AddListener(() =>
            {
                if (m_isPush) return;

                m_isPush = true;

                LogOutButtonOnClick();
            });

            //--- アカウント追加ボタン---
            //アカウント最大値8までの表示
            if (!UserDataSave.Instance.IsAccountCountMax())
            {
                // When IsAccountCountMax is true, the add button is hidden instead of wired,
                // though ButtonSwap still moves it.
                m_accountAddButton.onClick.AddListener(() =>
                {
                    if (m_isPush) return;
                    m_isPush = true;

                    SetLoginSetting();
                });
            }
            else
            {
                m_accountAddButton.gameObject.SetActive(false);
            }
            //アカウント変更ボタン
            List<string> text = new List<string>();
            List<UserData> userData = UserDataSave.Instance.GetUserDataList();
            if (text != null)
            {
                for (int i = 0; i < userData.Count; i++)
                {
                    text.Add(userData[i].UserCode + Environment.NewLine + userData[i].OrganizationName);
                }
                for (int i = 0; i < userData.Count; i++)
                {
                    // buttonNum copies i so that each closure keeps its own index; capturing the
                    // loop variable itself would give every button the final value.
                    int buttonNum = i;
                    m_accountButtons[i].onClick.AddListener(() =>
                    {
                        if (m_isPush) return;
                        m_isPush = true;
                        CoOnOrganizationRegist(buttonNum);
                    });
                    m_accountButtons[i].gameObject.SetActive(true);
                    m_accountButtonTexts[i].text = text[i];
                    if (string.IsNullOrEmpty(m_accountButtonTexts[i].text))
                    {
                        m_accountButtons[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            //--- アカウント追加ボタン---
            m_noAccountAddButton.onClick.AddListener(() =>
            {
                if (m_isPush) return;
                m_isPush = true;

                SetLoginSetting();
            });
        }
    }

    /// <summary>
    /// Shows the logout confirmation with the organization name and user code. The local isPush
    /// blocks a second confirm tap, while cancel releases the popup and clears m_isPush so the
    /// screen works again.
    /// </summary>
    private void LogOutButtonOnClick()
    {
        Debug.Log("ログアウト押下");
        bool isPush = false;
        var popup = PopupManager.GetLogOutPopup(null);
        popup.GetComponent<Solvitra_PopupController>().DataRepair(null, PlayData.Instance.MailOrganizationName, PlayData.Instance.UserCode, () =>
        {
            if (isPush) return;
            isPush = true;
            Debug.Log("押しました");
            StartCoroutine(AccountLogout(PlayData.Instance.OrganizationCode, PlayData.Instance.LoginId));
        }, () =>
        {
            popup.GetComponent<Solvitra_PopupController>().Release();
            m_isPush = false;
        });
    }

    /// <summary>
    /// Logs out through the web API. Error -101 sets IsLogOutError, logs in again with the stored
    /// ID/password or QR LoginId, and retries the logout once. Success of either attempt leads to
    /// LogoutProcess. A failed retry goes to Boot, and any other error goes to Boot with a loading
    /// transition.
    /// </summary>
    private IEnumerator AccountLogout(string organizationCode, string loginId)
    {
        bool is101Error = false;
        bool isError = false;
        yield return WebApiManager.Instance.AccountLogout(() =>
        {

        }, (WebApiManager.Error error) =>
        {
            is101Error = error.errorCode.Equals("-101");
            isError = true;
        });

        if (isError)
        {
            if (is101Error)
            {
                //101エラー
                PlayData.Instance.IsLogOutError = true;
                if (PlayData.Instance.IsLoginID_PW)
                {
                    var id = PlayData.Instance.SaveAccountID;
                    var pw = PlayData.Instance.SaveAccountPW;
                    yield return WebApiManager.Instance.AccountLogin_IDPW(id, pw, false);
                }
                else
                {
                    var qr = PlayData.Instance.LoginId;
                    yield return WebApiManager.Instance.AccountLogin_QR("", qr, true);
                }
                bool isRetryError = false;
                PlayData.Instance.IsSolvitraFlag = true;
                PlayData.Instance.isCreateGeneral = false;
                yield return WebApiManager.Instance.AccountLogout(
            (WebApiManager.AccountLogoutResponse response, WebApiManager.ApiConnection connect) =>
            {
            }, (WebApiManager.Error error) =>
            {
                isRetryError = true;
            });
                if (!isRetryError)
                {
                    LogoutProcess();

                }
                else
                {
                    SceneChanger.LoadScene(Scene.Boot, TransType.Base);
                }
            }
            else
            {
                 SceneChanger.LoadScene(SceneChanger.Scene.Boot, TransType.Loading);
            }
        }
        else
        {
            Debug.LogWarning("削除");
            LogoutProcess();
        }
        yield return null;
    }


    /// <summary>
    /// Starts asset bundle initialization and polls once per frame until the status leaves init, so
    /// it never ends while the status stays init. On Success the bundle list version is stored in
    /// PlayData.DataVersion; callers check for Fail themselves.
    /// </summary>
    private IEnumerator InitializeAssetBundle()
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
        if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail) {
            yield return null;
		}else if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success) {
			PlayData.Instance.DataVersion = AssetBundleManager.Instance.isAssetBundleInfoList.version;
		}
    }

    /// <summary>
    /// Opens the registration popup. The first button registers by ID/password, the QR button by
    /// QR, cancel only clears m_isPush, and the guest option goes through GuestLogin. Each choice
    /// releases the popup before its coroutine starts.
    /// </summary>
    private void SetLoginSetting()
    {
        var popup = PopupManager.GetLoginPopup(null);
        LoginPopUp loginPop = popup.GetComponent<LoginPopUp>();
        loginPop.DataRepair(null, "アカウント情報を登録", null, () =>
        {
            loginPop.Release();
            StartCoroutine(CoOnOrganizationRegist(false));
        }, () =>
        {
            loginPop.Release();
            m_isPush = false;
        }, "ID・パスワードで登録", "二次元コードで登録");
        loginPop.SetOnClickQRcodeLogin(() =>
        {
            loginPop.Release();
            StartCoroutine(CoOnOrganizationRegist(true));
        });
        loginPop.GuestLogin = GuestLogin;
    }

    /// <summary>
    /// 企業登録処理
    /// </summary>
    /// <param name="isQR">QRログインかどうか</param>
    private IEnumerator CoOnOrganizationRegist(bool isQR)
    {
        // Registration flow: set the registration flag, wait for asset bundles, check the
        // organization environment, check camera permission for QR, then load the ID/password or
        // QR login scene. Asset bundle failure and environment errors clear m_isPush and stay on
        // this screen.
        PlayData.Instance.bRegistrationScene = true;
        if (PlayData.Instance.isDebugBuild == true)
        {
            // Debug builds also turn on isDebugEvalEdit.
            PlayData.Instance.isDebugEvalEdit = true;
        }
        m_isPush = true;
        yield return InitializeAssetBundle();
        if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail) {
            //エラー処理
            m_isPush = false;
            yield break;
		}

        bool error = false;
        yield return OrganizationEnvStart((inError) =>
        {
            // Any error code other than -232 blocks registration; -232 and no error both continue.
            if (!inError.Equals("-232"))
            {
                error = true;
                m_isPush = false;
            };
        });
        if (!error)
        {
            // ランタイムパーミッション関数
            bool isBrake = false;
            if (isQR)
            {
                // The callback runs only when camera permission is refused, which sends the user
                // to the title screen instead of the QR reader.
                yield return isRuntimePermissionController.CheckPermissionCamera(() =>
                {
                    isBrake = true;
                });
            }
            if (isBrake)
            {
                //カメラの許可が下りていない場合は止める
                SceneChanger.LoadScene(SceneChanger.Scene.Title, TransType.Base);
                yield break;
            }
            Scene scene = isQR ? SceneChanger.Scene.BarcodeLoginReader : SceneChanger.Scene.InputLogin;

            //遷移
            if (scene == SceneChanger.Scene.InputLogin && m_isGusetFlag)
            {
                // Guests use the ID/password scene with isCreateGeneral set, which makes
                // InputLogin show its general-user panel.
                PlayData.Instance.isCreateGeneral = true;
            }

            SceneChanger.LoadScene(scene, TransType.Loading);
        }
    }

    /// <summary>
    /// 組織環境情報取得
    /// </summary>
    private IEnumerator OrganizationEnvStart(UnityAction<string> errorAction)
    {
        // Calls the organization environment API and passes on only the error code; the response
        // and connection stay local and are not returned.
        WebApiManager.OrganizationEnvResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;

        yield return WebApiManager.Instance.OrganizationEnv((WebApiManager.OrganizationEnvResponse res, WebApiManager.ApiConnection apiRet) =>
        {
            webApiManagerRespons = res;
            apiConnection = apiRet;
        }, (WebApiManager.Error error) =>
        {
            webApiManagerError = error;
        });

        if (webApiManagerError != null)
        {
            errorAction(webApiManagerError.errorCode);
        }
    }

    /// <summary>
    /// Syncs PlayData with the saved list on entry. With no session user, slot 0 becomes the
    /// session account. With a session user, IsLoginID_PW is first inferred from whether a password
    /// is stored, and then, if the user code is found in the list, all fields are refreshed from
    /// that entry.
    /// </summary>
    private void AccountInsertion()
    {
        var userData = UserDataSave.Instance.GetUserDataList();
        var playData = PlayData.Instance;
        Debug.Log("アカウント差し込み");
        if (userData != null && playData != null)
        {
            if (string.IsNullOrEmpty(playData.UserCode))
            {
                if (userData.Count > 0)
                {
                    if (userData[0].IsQR)
                    {
                        playData.LoginId = userData[0].LoginID;
                        playData.OrganizationCode = userData[0].OrganizationCode;
                        playData.SaveAccountPW = "";
                        playData.IsLoginID_PW = false;
                    }
                    else
                    {
                        playData.LoginId = "";
                        playData.OrganizationCode = "";
                        playData.SaveAccountPW = userData[0].Password;
                        playData.IsLoginID_PW = true;
                    }

                    playData.SaveAccountID = userData[0].UserCode;
                    playData.UserCode = userData[0].UserCode;
                    playData.LoginStatus = userData[0].LoginStatus;
                    playData.IsLoginAccountType = userData[0].LoginAccountType;
                    playData.MailOrganizationName = userData[0].OrganizationName;
                    playData.MailOrganizationID = userData[0].OrganizationID;
                    playData.SessionId = userData[0].SessionId;
                    playData.DeviceID = userData[0].DeviceID;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(playData.SaveAccountPW))
                {
                    playData.IsLoginID_PW = false;
                }
                else
                {
                    playData.IsLoginID_PW = true;
                }

                if (userData.Count > 0)
                {
                    for (int i = 0; i < userData.Count; i++)
                    {
                        if (userData[i].UserCode == playData.UserCode)
                        {
                            if (userData[i].IsQR)
                            {
                                playData.LoginId = userData[i].LoginID;
                                playData.OrganizationCode = userData[i].OrganizationCode;
                                playData.SaveAccountPW = "";
                                playData.IsLoginID_PW = false;
                            }
                            else
                            {
                                playData.LoginId = "";
                                playData.OrganizationCode = "";
                                playData.SaveAccountPW = userData[i].Password;
                                playData.IsLoginID_PW = true;
                            }

                            // UserCode already equals the entry's code here, so SaveAccountID and
                            // UserCode end up with the same value.
                            playData.SaveAccountID = playData.UserCode;
                            playData.UserCode = userData[i].UserCode;
                            playData.LoginStatus = userData[i].LoginStatus;
                            playData.IsLoginAccountType = userData[i].LoginAccountType;
                            playData.MailOrganizationName = userData[i].OrganizationName;
                            playData.MailOrganizationID = userData[i].OrganizationID;
                            playData.SessionId = userData[i].SessionId;
                            playData.DeviceID = userData[i].DeviceID;

                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs after a successful logout. With no saved accounts, PlayData is reset; otherwise slot 0
    /// is loaded into the session and its entry is deleted. Either way, an OK popup reloads this
    /// scene.
    /// </summary>
    private void LogoutProcess()
    {
        if (UserDataSave.Instance.IsAccountCountNone())
        {
            //アカウントが0人の状態でログアウトした場合
            PlayData.Instance.ResetAccount();
        }
        else
        {
            var userData = UserDataSave.Instance.GetUserDataList();
            var playData = PlayData.Instance;
            if (userData[0].IsQR)
            {
                playData.LoginId = userData[0].LoginID;
                playData.OrganizationCode = userData[0].OrganizationCode;
                playData.SaveAccountPW = "";
                playData.IsLoginID_PW = false;
            }
            else
            {
                playData.LoginId = "";
                playData.OrganizationCode = "";
                playData.SaveAccountPW = userData[0].Password;
                playData.IsLoginID_PW = true;
            }

            //ここから入れ替え
            playData.SaveAccountID = userData[0].UserCode;
            playData.UserCode = userData[0].UserCode;
            playData.LoginStatus = userData[0].LoginStatus;
            playData.IsLoginAccountType = userData[0].LoginAccountType;
            playData.MailOrganizationName = userData[0].OrganizationName;
            playData.MailOrganizationID = userData[0].OrganizationID;
            playData.SessionId = userData[0].SessionId;
            playData.DeviceID = userData[0].DeviceID;

            // Deletes by the UserCode just copied from slot 0, which is the promoted account's own
            // entry.
            UserDataSave.Instance.DataDelete(playData.UserCode);
        }

        var popup = PopupManager.GetSolvitra_HomeOkSmallPopup(null);
        popup.GetComponent<Solvitra_PopupController>().DataRepair(null, null, "ログアウトしました", () =>
        {
            PopupManager.ReleasePopupSolvitra_HomeOkSmall();
            SceneChanger.LoadScene(Scene.AccountManagement, TransType.Loading);
        }, null);
    }

    /// <summary>
    /// Sets the guest flag, then uses the ID/password registration flow; the flag matters only once
    /// that flow reaches the InputLogin scene.
    /// </summary>
    private void GuestLogin()
    {
        m_isGusetFlag = true;
        StartCoroutine(CoOnOrganizationRegist(false));
    }

    /// <summary>
    /// Logs in the session account after asset bundles load. Dedicated accounts log in again with
    /// their stored credentials; other accounts go to InputLogin for ID/password or to
    /// OrganizationRegist for QR. On asset bundle failure, only m_isPush is cleared.
    /// </summary>
    private IEnumerator LoginCheck()
    {
        yield return InitializeAssetBundle();
        if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
        {
            m_isPush = false;
        }
        if (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.Fail)
        {
            var dedicate = PlayData.Instance.IsDedicatedAccount();
            if (PlayData.Instance.IsLoginID_PW)
            {
                // ID PW
                //通常ログイン
                if (dedicate)
                {
                    var id = PlayData.Instance.SaveAccountID;
                    var pw = PlayData.Instance.SaveAccountPW;
                    yield return WebApiManager.Instance.AccountLogin_IDPW(id, pw, false);
                }
                else
                {
                    SceneChanger.LoadScene(Scene.InputLogin, TransType.Loading);
                }
            }
            else
            {
                //QR
                if (dedicate)
                {
                    var qr = PlayData.Instance.LoginId;
                    yield return WebApiManager.Instance.AccountLogin_QR("", qr, true);
                }
                else
                {
                    SceneChanger.LoadScene(Scene.OrganizationRegist, TransType.Loading);
                }
            }
        }
    }
}

/// <summary>
/// One saved account as handled by UserDataSave. IsQR decides which credentials are filled: LoginID
/// and OrganizationCode for QR, Password otherwise, as the copy code in AccountManagement keeps.
/// </summary>
[Serializable]
public class UserData
{
    public string UserCode;
    public bool LoginStatus;
    public string LoginID;
    public string Password;
    public string LoginAccountType;
    public bool IsQR;//QR登録かどうか
    public string OrganizationName;
    public string OrganizationCode;
    public int OrganizationID;
    public string SessionId;
    public string DeviceID;
}
