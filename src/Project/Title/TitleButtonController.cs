/*
 * Runs the title screen's login buttons and the login flow at startup. Start plays the intro
 * animations, wires the support, hand-over, general and organization buttons, fills the version
 * and code texts, and launches InitializeStart. A general-login tap sets tapFlag, and Update turns
 * it into CoInitializeStart once no fade is running. CoInitializeStart loads asset bundles, then
 * branches on the account type, login status and login ID stored in PlayData into login, continue
 * or new-user requests, followed by terms and registration popups and a scene change. The
 * organization button runs CoOnOrganizationRegist, which picks one of three registration scenes by
 * QrType, and isOnClickBack acts as a busy flag shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Project.Common;

namespace Project.Title
{
    /// <summary>
    /// Start reads a LayoutUGUIRuntime component from the same GameObject, so the object must carry
    /// one. Clicks on the object itself are forwarded to the public onClick event through
    /// IPointerClickHandler.
    /// </summary>
    public class TitleButtonController : PrefabObjectBase, IPointerClickHandler
    {
        /// <summary>
        /// Receives "DATA Ver." text from SetText and InitializeAssetBundle once a nonzero
        /// DataVersion is known. In debug builds SetText also clones it as the template for the
        /// build-version label.
        /// </summary>
        [SerializeField] public Text m_versionText;
        /// <summary>
        /// Start fills this with the application version ("APP Ver. ..."), not with a user ID.
        /// </summary>
        [SerializeField] public Text m_idText;

        /// <summary>
        /// Holds either the user code or the lesson-mode label, with the device ID appended in
        /// parentheses when one exists.
        /// </summary>
        [SerializeField] public Text m_codeText;
        [SerializeField] public LayoutUGUIButton m_supportButton;
        [SerializeField] public LayoutUGUIButton m_dataHandOverButton;
        /// <summary>
        /// General-mode login; its click goes to OnClickBG. LateUpdate hides it when _isClose is
        /// true.
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_normalLogin;
        /// <summary>
        /// Organization login; its click goes to OnOrganizationRegist. LateUpdate recentres it
        /// horizontally when the general button is hidden.
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_organizationLogin;
        /// <summary>
        /// Start casts its View to AbsoluteLayout and plays clip "00" on all of it, so the view
        /// must be of that type.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_loginButtonTbl;

        /// <summary>
        /// Instantiated by ShowSupport; its SupportStart component must accept a close callback
        /// through Setup.
        /// </summary>
        [SerializeField] public GameObject m_supportPopupPrefab;
        /// <summary>
        /// Used both by the hand-over button (no mode set) and by the organization flow, which sets
        /// Mode_CreateInfo and drives HandOverCoroutine itself.
        /// </summary>
        [SerializeField] public GameObject m_handOverInputPrefab;

        /// <summary>
        /// Handle to the open small popup. Null means none is open, and ShowUserRegistration opens
        /// a new one only in that case.
        /// </summary>
        private GameObject m_popupSObj;
        /// <summary>
        /// Handle to the open large (terms) popup, with the same null-means-closed rule that
        /// ShowTerms relies on.
        /// </summary>
        private GameObject m_popupLObj;

        /// <summary>
        /// Busy flag. Handlers check it before starting a flow; flows set it when they begin and
        /// clear it on failure, cancel or popup close so the buttons work again.
        /// </summary>
        private bool isOnClickBack = false;
        /// <summary>
        /// Set by OnClickBG. Update consumes it to start CoInitializeStart, unless the terms loop
        /// in CoInitializeAuthAgree is waiting for it.
        /// </summary>
        private bool tapFlag = false;
        /// <summary>
        /// True while CoInitializeAuthAgree waits for a tap, so that Update leaves tapFlag for that
        /// loop.
        /// </summary>
        private bool isWaitingTap = false;

        private Action _purchaseMicrosoftStoreRetry;
        private bool _isPurchaseMicrosoftStoreRetryEnd;


        /// <summary>
        /// Filled by AuthContinue by casting the server's integer. For example, 1 becomes Agree; a
        /// value outside 0–2 falls into CoInitializeStart's default branch, which wipes the stored
        /// account.
        /// </summary>
        private ContinuePoint m_continuePoint = ContinuePoint.Start;
        /// <summary>
        /// Added as a component in Start, before InitializeStart asks it for storage and mic
        /// permissions.
        /// </summary>
        RuntimePermissionController isRuntimePermissionController;

        /// <summary>
        /// Captured from the registration popup's input field just before the popup is released,
        /// then sent by AuthRegist.
        /// </summary>
        private string m_NickName = "";

        /// <summary>
        /// Resources path of the TextAsset shown as the first-time organization prompt in
        /// CoOnOrganizationRegist.
        /// </summary>
        private const string FIRST_ORG_DIALOG_TEXT_PATH = "First_Organization_Dialog";

        /// <summary>
        /// Registration step to resume from after AuthContinue. The declaration order makes Start
        /// 0, Agree 1 and Regist 2, matching the cast from the server value.
        /// </summary>
        public enum ContinuePoint
        {
            Start,
            Agree,
            Regist,
        }

        /// <summary>
        /// When true, AuthLogin skips the new-version store popup. Only the QR-login branch of
        /// InitializeStart sets it to true.
        /// </summary>
        private bool isOrganizationLogin = false;

        /// <summary>
        /// Computed once in Start by GetGeneralModeClose and read every frame by LateUpdate.
        /// </summary>
        private bool _isClose = false;
        
        /// <summary>
        /// Order matters: the permission controller is added before the InitializeStart coroutine
        /// needs it, and the texts are cleared before SetText runs inside that coroutine.
        /// </summary>
        void Start()
        {
            isRuntimePermissionController = gameObject.AddComponent<RuntimePermissionController>();

            // Plays the "st_in" clip on every view of the root layout.
            ToolSystem.Gfx.AbsoluteLayout root = GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>().Layout.Root;
            for (int i = 0; i < root.viewCount; ++i)
                root[i].StartAnimGoStop("st_in");

            m_supportButton.onClick.AddListener(() => OnClickSupportBtn());
            m_dataHandOverButton.onClick.AddListener(() => OnClickHandOverBtn());
            // On a Chromebook, data hand-over is disabled and the general-login button is forced
            // valid.
            if (PlayData.IsChromeBook())
            {
                m_dataHandOverButton.SetValid(false);
                m_normalLogin.SetValid(true);
            }
            // When general mode is closed, LateUpdate later hides the general button even though
            // it is set valid here.
            _isClose = GetGeneralModeClose();
            if (_isClose)
            {
                m_normalLogin.SetValid(true);
            }

            m_normalLogin.onClick.AddListener(() => OnClickBG());
            m_organizationLogin.onClick.AddListener(() => OnOrganizationRegist());


            (m_loginButtonTbl.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("00");

            // Cleared first so that a field with no data stays blank; Overflow lets long values
            // spill past the text rect instead of wrapping.
            m_idText.text = "";
            m_versionText.text = "";
            m_codeText.text = "";
            m_idText.horizontalOverflow = HorizontalWrapMode.Overflow;
            m_versionText.horizontalOverflow = HorizontalWrapMode.Overflow;
            m_codeText.horizontalOverflow = HorizontalWrapMode.Overflow;
            // Reset here and set again only from the isSchoolFlag of a QR check response.
            PlayData.Instance.IsSolvitraFlag = false;

            if(!string.IsNullOrEmpty(Application.version))
            {
                m_idText.text = "APP Ver. " + Application.version;
            }
            // Starts the startup check; a tap handled by Update can begin CoInitializeStart while
            // this is still running.
            StartCoroutine(InitializeStart());
        }

        /// <summary>
        /// Returns true when the general-login button should be hidden. With no control-flag key
        /// stored it is hidden; for an account type of None it depends on isIAP (for example, isIAP
        /// true gives false and the button stays); any other type follows GeneralModeControlFlag.
        /// </summary>
        private bool GetGeneralModeClose()
        {
            if (!PlayData.Instance.IsGeneralModeControlFlagKey())
            {
                return true;
            }

            if (PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()))
            {
                return !PlayData.Instance.isIAP;
            }
            else
            {
                return PlayData.Instance.GeneralModeControlFlag;
            }
        }
        
        /// <summary>
        /// Applied every frame while _isClose holds: the organization button's x is set to 0
        /// (keeping y and z) and the general button is deactivated.
        /// </summary>
        private void LateUpdate()
        {
            if (_isClose)
            {
                var position = m_organizationLogin.transform.localPosition;
                m_organizationLogin.transform.localPosition = new Vector3(0, position.y, position.z);
                m_normalLogin.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns a general-login tap into the login flow once no fade is running. Returns early
        /// while the terms loop owns tapFlag.
        /// </summary>
        void Update()
        {
            if (!tapFlag || isWaitingTap)
            {
                return;
            }

            if (FadeManager.IsFade() == false)
            {
                // tapFlag is cleared right after starting the coroutine, so one tap starts
                // CoInitializeStart once.
                StartCoroutine(CoInitializeStart(false));
                tapFlag = false;
            }
        }

        /// <summary>
        /// 起動時テキスト設定
        /// </summary>
        private void SetText()
        {
            // バージョン
            if (PlayData.Instance.DataVersion != 0)
            {
                // A DataVersion of 0 is treated as unknown and leaves the text blank.
                m_versionText.text = "DATA Ver. " + PlayData.Instance.DataVersion.ToString();
            }

            // ID
            if (!string.IsNullOrEmpty(PlayData.Instance.UserCode))
            {
                Debug.Log("UserCode = " + PlayData.Instance.UserCode);
                Debug.Log("UserID = " + PlayData.Instance.UserID.ToString());
                // An account with an organization code, or of the SharedTerminalPersonal or
                // SharedTerminalPersonalOLD type, shows the lesson-mode label instead of its user
                // code.
                if (!string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) || PlayData.Instance.IsLoginAccountType == "SharedTerminalPersonal" ||
                    PlayData.Instance.IsLoginAccountType == "SharedTerminalPersonalOLD")
                {
                    m_codeText.text = "授業モード";
                }
                else
                {
                    // A general account shows its code only after a completed login (LoginStatus
                    // true).
                    if (PlayData.Instance.LoginStatus)
                    {
                        m_codeText.text = PlayData.Instance.UserCode;
                    }
                }
            }
            if (!string.IsNullOrEmpty(PlayData.Instance.DeviceID))
            {
                // Appended with +=, so the device ID appears even when no code or label was
                // written above.
                m_codeText.text += "(端末ID:" + PlayData.Instance.DeviceID + ")";
            }

            if (PlayData.Instance.isDebugBuild)
            {
                // The clone copies every component of the version text, so the UguiInfoComponent
                // is removed from the copy before it is repositioned.
                Text VersionBuildText = UnityEngine.Object.Instantiate(m_versionText, gameObject.transform);
                var uguiInfoComponent = VersionBuildText.GetComponent<UguiInfoComponent>();
                UnityEngine.Object.Destroy(uguiInfoComponent);
                VersionBuildText.alignment = TextAnchor.UpperLeft;
                var rectTransform = VersionBuildText.gameObject.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0, 1);
                rectTransform.anchorMax = new Vector2(0, 1);
                // Anchored to the top-left corner and offset to (7, -70) from it.
                rectTransform.anchoredPosition = new Vector2(7, -70);
                // Alpha is forced to 1 so the label is opaque whatever the source text's alpha is.
                VersionBuildText.color = new Color(VersionBuildText.color.r, VersionBuildText.color.g, VersionBuildText.color.b, 1);
                VersionBuildText.text = "Build Ver. " + GetVersionCode();
            }
        }

        public static string GetVersionCode()
        {
            return "-1";
        }

        #region タップ
        /// <summary>
        /// Copied from PlayData.isQRCodeLoginID in InitializeStart. When non-empty, startup goes on
        /// to an automatic organization login instead of waiting for a tap.
        /// </summary>
        private string isQRLogiinID = "";
        /// <summary>
        /// The click sound plays even while busy; the support popup opens only when no other flow
        /// holds isOnClickBack.
        /// </summary>
        public void OnClickSupportBtn()
        {
            Debug.Log("サポ－トボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            if (!isOnClickBack)
            {
                ShowSupport();
            }
        }

        /// <summary>
        /// Refuses hand-over for organization accounts of the dedicated kinds and explains the
        /// reset path in a popup; other accounts get the hand-over popup.
        /// </summary>
        public void OnClickHandOverBtn()
        {
            Debug.Log("データ引継ぎボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            if (!isOnClickBack)
            {
                // Blocks only when an organization code exists and the type is DedicatedTerminal,
                // SharedTerminalNoPersonal or SharedTerminalPersonalOLD; for example,
                // SharedTerminalPersonal with a code passes through.
                if (!String.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && (
                        PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.DedicatedTerminal
                            .ToString()) ||
                        PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType
                            .SharedTerminalNoPersonal.ToString()) || PlayData.Instance.IsLoginAccountType.Equals(
                            PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())))
                {
                    PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(
                        PopupM_Controller.TitleType.Support, () => { PopupManager.ReleasePopup(); },
                        "現在団体モード（専用）のアカウントをご利用中のためデータ引き継ぎはできません。\n" +
                        "データ引き継ぎを行える状態にするには、\n" +
                        "「サポート」から「団体アカウントリセット」を行ってください。",
                        false);
                    
                    return;
                }

                ShowDataHandOver();
            }

        }

        /// <summary>
        /// The play mode is recorded as organization before the coroutine starts, and only when no
        /// other flow is busy.
        /// </summary>
        public void OnOrganizationRegist()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            if (!isOnClickBack)
            {
                PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.OrganizationMode;
                StartCoroutine(CoOnOrganizationRegist());
            }
        }

        /// <summary>
        /// Organization-registration flow: optional first-time prompt and hand-over offer, asset
        /// bundle load, optional hand-over password creation, the organization environment request,
        /// then a scene chosen by QrType. Each failure or cancel clears isOnClickBack and stops.
        /// </summary>
        private IEnumerator CoOnOrganizationRegist()
        {
            var popupWait = true;
            var bHandOver = false;
            // The prompt appears only on a non-Chromebook device with no organization code and an
            // account type that is empty, None or General.
            if (!PlayData.IsChromeBook() && string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && (string.IsNullOrEmpty(PlayData.Instance.IsLoginAccountType) || PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.None.ToString() || PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.General.ToString()))
            {
                popupWait = true;
                
                // タブレットの初回起動時かつ未ログイン状態の場合のみ、団体ログインを促すダイアログを表示する。
                var firstOrgDialogTextAsset = Resources.Load<TextAsset>(FIRST_ORG_DIALOG_TEXT_PATH);
                // The body text comes from the TextAsset at FIRST_ORG_DIALOG_TEXT_PATH; the OK
                // callback ends the wait below.
                PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(
                    PopupM_Controller.TitleType.Support,
                    () => { popupWait = false ; PopupManager.ReleasePopup(); },
                    firstOrgDialogTextAsset.text,
                    false);
                
                // Polls once per frame until the OK callback clears popupWait.
                while (popupWait){
                    yield return null;
                }

                // 継続確認
                var continueResult = false;
                // Without a stored login ID there is nothing to continue, so continueResult stays
                // false and the hand-over question is skipped.
                if (!string.IsNullOrEmpty(PlayData.Instance.LoginId))
                {
                    // 継続確認
                    yield return SupportStart.ContinueCheck((result) => { continueResult = result; });
                }
                
                // データ引き継ぎの確認
                if (continueResult == true)
                {
                    popupWait = true;
                    // Yes sets bHandOver, so the hand-over password popup runs later; No continues
                    // straight to QR registration.
                    PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().YesNoPopup(
                        PopupM_Controller.TitleType.Support,
                        "個人用で使用していたアカウントがあります。\n" +
                        "二次元コードを読み込むと団体用のアカウントに置き換わるため\n" +
                        "二次元コードを読み込む前に「引き継ぎパスワード」を作成してください。\n" +
                        "「引き継ぎパスワード」を作成しますか？\n" +
                        "※「No」を選ぶと二次元コード読み込み画面に進みます。",
                        () => { PopupManager.ReleasePopup(); popupWait = false; bHandOver = true; },
                        () => { popupWait = false ; PopupManager.ReleasePopup(); },
                        PopupM_Controller.ButtonType.YesNo);
                    
                    while (popupWait){
                        yield return null;
                    }
                }
            }

            if (PlayData.Instance.isDebugBuild)
            {
                PlayData.Instance.isDebugEvalEdit = true;
            }

            // Set before the asset bundle load so that further taps are ignored while the flow
            // runs.
            isOnClickBack = true;

            yield return InitializeAssetBundle();

            // InitializeAssetBundle does not report failure itself, so the status is checked here.
            if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
            {
                isOnClickBack = false;
                yield break;
            }

            bool error = false;

            if (bHandOver)
            {
                // Runs the hand-over popup in CreateInfo mode, repeating its coroutine until it
                // reports the End state.
                GameObject handOverinputPopup = Instantiate(m_handOverInputPrefab);
                if (handOverinputPopup)
                {
                    handOverinputPopup.SetParent(GameObject.Find("uGuiCanvas/Main"), false);
                    var handOverInputPopup = handOverinputPopup.GetComponent<HandOverInputPopup>();
                    handOverInputPopup.SetMode(HandOverInputPopup.Mode.Mode_CreateInfo);
                    while (handOverInputPopup.handOverState != HandOverInputPopup.HandOverState.HandOverState_End)
                    {
                        yield return handOverInputPopup.HandOverCoroutine();
                    }

                    bool bCancel = handOverInputPopup.CancelFlag;
                    // Destroyed with a 0.1 s delay after its CancelFlag has been read; a cancel
                    // ends the whole flow.
                    Destroy(handOverInputPopup.gameObject, 0.1f);
                    if (bCancel)
                    {
                        isOnClickBack = false;
                        yield break;
                    }
                }
            }

            // OrganizationEnvStart calls back only on an error. Any code other than "-232" aborts,
            // while "-232" is allowed to continue.
            yield return OrganizationEnvStart((errorCode) =>
            {
                if (!errorCode.Equals("-232"))
                {
                    error = true;
                }
            });

            if (error)
            {
                isOnClickBack = false;
                yield break;
            }

#region QRコード対応

            // Chooses the registration route: with no organization code it is QRCode; with a code
            // and a login ID of type SharedTerminalPersonalOLD it is QRCodeOrganization; every
            // other case with a code is Affiliation.
            QrType isQrType = QrType.QRCode;
            {
                Debug.Log("Login_OrganizationCode:" + PlayData.Instance.OrganizationCode);
                Debug.Log("Login_LoginId:" + PlayData.Instance.LoginId);
                Debug.Log("Login_IsLoginAccountType:" + PlayData.Instance.IsLoginAccountType);
                if(string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
                {
                    isQrType = QrType.QRCode;
                }
                else
                {
                    if(!string.IsNullOrEmpty(PlayData.Instance.LoginId))
                    {
                        if(PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())
                        {
                            isQrType = QrType.QRCodeOrganization;
                        }
                        else
                        {
                            isQrType = QrType.Affiliation;
                        }
                    }
                    else
                    {
                        isQrType = QrType.Affiliation;
                    }
                }


                // Affiliation must be confirmed by the server with qrFlag equal to 1, and the
                // response also sets IsSolvitraFlag.
                if(isQrType == QrType.Affiliation)
                {
                    bool isQRcode = false;
                    yield return WebApiManager.Instance.OrganizationCheckQRCode(PlayData.Instance.LoginId, "ACCOUNT_TYPE_EXCLUSIVE",
                    (WebApiManager.OrganizationCheckQRCodeResponse response, WebApiManager.ApiConnection apiConnection ) =>
                    {
                        isQRcode = response.qrFlag == 1;
                        PlayData.Instance.IsSolvitraFlag = response.isSchoolFlag;

                    }, (WebApiManager.Error errorcode) =>
                    {
                    });
                    // If the request failed, the success callback never ran and isQRcode stays
                    // false, so this also leads to the invalid-code popup and the Boot scene.
                    if(!isQRcode)
                    {
                        ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。", () =>
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }, true);
                        yield break;
                    }
                }
            }

            Debug.Log("isQrType:" + isQrType.ToString() + ":" + PlayData.Instance.OrganizationCode + ":" + PlayData.Instance.LoginId);
            // Both QR routes need the camera. A denial reloads the Title scene instead of opening
            // the scanner scene.
            if (isQrType == QrType.QRCode)
            {
                bool isBrake = false;

                yield return isRuntimePermissionController.CheckPermissionCamera(() => isBrake = true);
                if (isBrake == true)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                    yield break;
                }

                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegist, SceneChanger.TransType.Loading);
            }
            else if (isQrType == QrType.QRCodeOrganization )
            {
                bool isBrake = false;
                yield return isRuntimePermissionController.CheckPermissionCamera(() => isBrake = true);
                if (isBrake == true)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                    yield break;
                }

                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistQR, SceneChanger.TransType.Loading);
            }
            else if(isQrType == QrType.Affiliation)
            {
                // Affiliation goes to the organization list scene without a camera check.
                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
            }



#endregion
        }

        /// <summary>
        /// Marks the flow busy and sets tapFlag. On a non-Chromebook device it selects general
        /// mode, and Update then starts CoInitializeStart.
        /// </summary>
        public void OnClickBG()
        {
            Debug.Log("背景が押された");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            if (isOnClickBack)
            {
                return;
            }
            isOnClickBack = true;
            tapFlag = true;
            if (!PlayData.IsChromeBook())
            {
                PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.GeneralMode;
                return;
            }
            // On a Chromebook the dialog clears both flags again, so no login starts from this
            // tap.
            ChromeTitleDialog();
        }

        /// <summary>
        /// Shows the text from DataManager's title-dialog asset (Substring(0) keeps all of it) and
        /// frees the buttons at once instead of waiting for OK.
        /// </summary>
        private void ChromeTitleDialog()
        {
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(
               PopupM_Controller.TitleType.Support,
               () => { PopupManager.ReleasePopupM(); },
               DataManager.Instance.GetWindowsTitleDialogText().text.Substring(0), true);
            isOnClickBack = false;
            tapFlag = false;
        }
        #endregion

        #region コルーチン
        /// <summary>
        /// Starts the manager and polls each frame until its status leaves init. On Success it
        /// stores the bundle version as DataVersion and updates the label; callers check for Fail
        /// themselves.
        /// </summary>
        private IEnumerator InitializeAssetBundle()
        {
            AssetBundleManager.Instance.Initialize();
            while (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.init) yield return null;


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
        /// Set by the "-232" error handlers. After the request, the caller re-runs
        /// CoInitializeStart(true). If "-232" arrives again during that retry (nextStart true), it
        /// is turned into an error instead, so at most one retry happens.
        /// </summary>
        private bool isReStart = false;
        /// <summary>
        /// 起動時コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitializeStart()
        {
            Debug.Log("起動時コルーチン");
            // Cleared at every title start; reads of isOrganization happen outside this class.
            PlayData.Instance.isOrganization = false;
            SetText();

            // Read and cleared together, so a login check requested before entering the title runs
            // once.
            bool bLoginCheck = PlayData.Instance.bLoginCheck;
            PlayData.Instance.bLoginCheck = false;
            bool isBarke = false;
            // A storage or mic permission denial reloads the Title scene and stops here.
            yield return StartCoroutine(isRuntimePermissionController.CheckPermissionStorageMic(() => isBarke = true));
            if (isBarke == true)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                yield break;
            }

            // The QR login ID is moved into this object and cleared in PlayData so it is used
            // once.
            if (!string.IsNullOrEmpty(PlayData.Instance.isQRCodeLoginID))
            {
                isQRLogiinID = PlayData.Instance.isQRCodeLoginID;
                PlayData.Instance.isQRCodeLoginID = "";
            }


            // With no QR login ID and no pending login check, the screen just fades in and waits
            // for a tap (tapFlag is reset so stale taps do nothing).
            if (string.IsNullOrEmpty(isQRLogiinID))
            {
                if (!bLoginCheck)
                {
                    Debug.Log("");
                    tapFlag = false;
                    isOrganizationLogin = false;
                    if (FadeManager.IsFade())
                    {
                        FadeManager.FadeIn();
                    }
                    yield break;
                }
            }

            //待ち
            yield return null;

            // フェードアウト中の場合は待つ
            FadeManager.FadeOut();
            // FadeOut is started and polled until the fade ends before the automatic login begins.
            while (FadeManager.IsFade())
            {
                yield return null;
            }

            PlayData.Instance.isStoreNo = 1;

            // Marks this as an organization login, so AuthLogin will not show the store popup.
            isOrganizationLogin = true;
            Debug.Log("QRコードのログインIDが切り替わっている状態です！！！");
            yield return CoInitiializeAuthLoginCheckedGeneralModeControlFlag(PlayData.Instance.LoginId, false);
        }

        /// <summary>
        /// nextStart is true when this run is the retry after a "-232" error; a second "-232" then
        /// ends in an error instead of another retry.
        /// </summary>
        private IEnumerator CoInitializeStart(bool nextStart)
        {
            yield return InitializeAssetBundle();
            // On an asset bundle failure, only the busy flag is cleared and nothing else runs.
            if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
            {
                isOnClickBack = false;
            }
            if (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.Fail)
            {
                // Snapshot of the login ID and account type taken before any request can change
                // them.
                string isLoginID = PlayData.Instance.LoginId;
                string isLoginAccountType = PlayData.Instance.IsLoginAccountType;

                // Any account type other than None: with an organization code, the QR check
                // decides between the list scene and Boot; without one, SharedTerminalPersonal
                // goes into the organization flow, and any other type is rejected with a popup
                // that returns to Boot.
                if (!isLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString()))
                {
                    if (!string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
                    {
                        bool isQRFlag = false;
                        yield return WebApiManager.Instance.OrganizationCheckQRCode(isLoginID, "ACCOUNT_TYPE_EXCLUSIVE",
                        (WebApiManager.OrganizationCheckQRCodeResponse response, WebApiManager.ApiConnection apiConnection) =>
                        {
                            isQRFlag = response.qrFlag == 1;
                            PlayData.Instance.IsSolvitraFlag = response.isSchoolFlag;
                        }, (WebApiManager.Error errorcode) =>
                        {
                        });
                        if (isQRFlag)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
                        }
                        else
                        {
                            ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。", () =>
                            {
                                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                            }, true);
                            yield break;
                        }
                    }
                    else if (isLoginAccountType.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()))
                    {
                        // Started rather than yielded, so this coroutine ends while the
                        // organization flow keeps running.
                        StartCoroutine(CoOnOrganizationRegist());
                    }
                    else
                    {
                        ApiPopupController.Instance.ShowOkPopup("不正なアカウントデータを検知しました。\nタイトルに戻ります。", () =>
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        }, true);
                    }
                }
                else if (PlayData.Instance.LoginStatus)
                {
                    // Already logged in as a general account: the play mode is cleared and the
                    // login request is sent directly.
                    UnityEngine.Debug.Log("一般モード制御フラグ判定なし１");
                    PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.None;
                    yield return CoInitializeAuthLogin(isLoginID, nextStart);
                }
                else if (!string.IsNullOrEmpty(PlayData.Instance.LoginId))
                {
                    // A login ID exists but login was not completed, so the server is asked where
                    // registration left off.
                    bool error = false;
                    yield return AuthContinue((inError) =>
                    {
                        //再起動
                        if (inError.Equals("-232"))
                        {
                            isReStart = true;
                            //再起動かつ再起動中の場合、エラーとする。
                            if (nextStart)
                            {

                                error = true;
                                isReStart = false;
                                ApiPopupController.Instance.ShowOkPopup(MultilingualString.GetString(MultilingualString.StringType.error_network), () =>
                                {
                                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                });
                                return;
                            }
                        }
                        else
                        {
                            error = true;
                        }

                    });

                    // A "-232" on the first attempt restarts the whole decision with nextStart
                    // true.
                    if (isReStart)
                    {
                        yield return CoInitializeStart(true);
                        yield break;
                    }

                    if (error)
                    {
                        yield break;
                    }

                    //団体でなかったが引き継ぎ切り替えの場合
                    if (!string.IsNullOrEmpty(PlayData.Instance.LoginId) && string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
                    {
                        if (isLoginAccountType.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()))
                        {
                            yield return CoInitiializeAuthLoginCheckedGeneralModeControlFlag(PlayData.Instance.LoginId, nextStart);
                            yield break;
                        }
                    }



                    // Resumes from the server's continue point. Start logs in again, Agree runs
                    // terms then registration, and Regist runs registration only.
                    PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.None;
                    switch (m_continuePoint)
                    {
                        case ContinuePoint.Start:
                            yield return CoInitializeAuthLogin(PlayData.Instance.LoginId, nextStart);
                            break;
                        case ContinuePoint.Agree:
                            yield return CoInitializeAuthAgree();
                            yield return CoInitializeAuthRegist();
                            break;
                        case ContinuePoint.Regist:
                            yield return CoInitializeAuthRegist();
                            break;
                        // Unknown continue point: the stored account, IAP and login fields are
                        // wiped and a fresh AuthStart is sent, with the same "-232" retry rule as
                        // above.
                        default:
                            PlayData.Instance.LoginId = "";
                            PlayData.Instance.GeneralModeControlFlag = false;
                            PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
                            PlayData.Instance.LoginStatus = false;
                            PlayData.Instance.UserCode = "";
                            PlayData.Instance.OrganizationCode = "";
                            PlayData.Instance.isIAP = false;
                            PlayData.Instance.isIAPInitRun = false;
                            PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;

                            PlayData.Instance.isIAPSignature = "";

                            PlayData.Instance.isIAPPayload = "";

                            yield return AuthStart((errorCode) =>
                            {

                                if (errorCode.Equals("-232"))
                                {
                                    isReStart = true;
                                    //再起動かつ再起動中の場合、エラーとする。
                                    if (nextStart)
                                    {
                                        error = true;
                                        isReStart = false;
                                        return;
                                    }
                                }
                                else
                                {
                                    error = true;
                                }

                            });

                            if (isReStart)
                            {
                                yield return CoInitializeStart(true);
                                yield break;
                            }

                            // The network popup is skipped if a scene change is already under way.
                            if (error)
                            {
                                //トップにある程度メッセージは表示しているので、シーン移動中は追加メッセージを表さない。
                                if (SceneController.Instance.isChangeScene)
                                    yield break;

                                ApiPopupController.Instance.ShowOkPopup(MultilingualString.GetString(MultilingualString.StringType.error_network), () =>
                                {
                                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                                });
                                yield break;
                            }

                            yield return CoInitializeAuthAgree();
                            yield return CoInitializeAuthRegist();
                            break;
                    }
                    yield break;
                }
                else
                {
                    // No login ID at all: this is a new user, so AuthStart creates one and then
                    // terms and registration follow.
                    bool error = false;
                    PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.None;

                    yield return AuthStart((errorCode) =>
                    {

                        if (errorCode.Equals("-232"))
                        {
                            isReStart = true;
                            //再起動かつ再起動中の場合、エラーとする。
                            if (nextStart)
                            {
                                error = true;
                                isReStart = false;
                                return;
                            }
                        }
                        else
                        {
                            error = true;
                        }

                    });

                    // Either a single retry, a network error popup (unless a scene change is
                    // running), or terms and registration when the request succeeded.
                    if (isReStart)
                    {
                        yield return CoInitializeStart(true);
                    }
                    else if (error)
                    {
                        //トップにある程度メッセージは表示しているので、シーン移動中は追加メッセージを表さない。
                        if (!SceneController.Instance.isChangeScene)
                        {
                            ApiPopupController.Instance.ShowOkPopup(MultilingualString.GetString(MultilingualString.StringType.error_network), () =>
                            {
                                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                            });
                        }
                    }
                    else
                    {
                        yield return CoInitializeAuthAgree();
                        yield return CoInitializeAuthRegist();
                    }
                }


            }
        }

        /// <summary>
        /// ログインコルーチン
        /// </summary>
        /// <param name="nextStart"></param>
        /// <returns></returns>
        private IEnumerator CoInitializeAuthLogin(string inLiginID,bool nextStart)
        {
            // isReStart is reset first, so a value left over from an earlier request cannot
            // trigger a retry here.
            bool isToStore = false;
            isReStart = false;
            bool error = false;
            yield return AuthLogin(inLiginID, () =>
            {
                isToStore = true;
            }, (string inError) =>
            {
                //再起動
                if (inError.Equals("-232"))
                {
                    isReStart = true;
                    //再起動かつ再起動中の場合、エラーとする。
                    if (nextStart)
                    {

                        error = true;
                        isReStart = false;
                        ApiPopupController.Instance.ShowOkPopup(MultilingualString.GetString(MultilingualString.StringType.error_network), () =>
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                        });
                        return;
                    }
                }
                else
                {
                    error = true;
                }

            });

            // The user chose the store in the new-version popup, so the Boot scene is loaded
            // before any other outcome is looked at.
            if (isToStore)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                yield break;
            }

            if (isReStart)
            {
                yield return CoInitializeStart(true);
                yield break;
            }

            if (!error)
            {
                // If general mode is still selected, the Title scene is reloaded instead of
                // continuing to download.
                if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                    yield break;
                }

                Debug.Log("termVersion : " + AssetBundleManager.Instance.isAssetBundleInfoList.termVersion.ToString() + " : " + PlayData.Instance.ContractVersion.ToString());
                // Terms are shown again when the bundle's terms version differs from the version
                // the user last agreed to (for example, 3 against a stored 2); inRetry true
                // changes how agreement is sent.
                if (AssetBundleManager.Instance.isAssetBundleInfoList.termVersion != PlayData.Instance.ContractVersion)
                    yield return CoInitializeAuthAgree(true);

                // Reached after any re-agreement has finished, so the Download scene starts with
                // the current terms recorded.
                SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// 同意コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoInitializeAuthAgree(bool inRetry = false)
        {
            // Loops until agreement is recorded. Each pass shows the terms; a cancel or an
            // agreement that is not recorded falls through to a tap wait, after which the terms
            // are shown again.
            while (true)
            {
                bool isEnd = false;
                bool isCancel = false;
                bool isError = false;

                ShowTerms(
                    () => isEnd = true,
                    () => { isCancel = true; });

                while (isEnd == false) yield return null;

                // isCancel is set inside the same callback that ends the wait, so its value is
                // already final when this check runs.
                if (isCancel == false)
                {
                    //再起動時は、バージョンは必要ではない。
                    if (inRetry)
                    {
                        //それでも再送信サーバーは送る。
                        if (AssetBundleManager.Instance.isAssetBundleInfoList.termReServer == (int)AssetBundleManager.TermReServerType.REServerON)
                        {
                            yield return AuthAgree(() => isError = true);
                            if (!isError)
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
                        //ここに入ってきた場合は、バージョンコードは必要
                        yield return AuthAgree(() => isError = true);
                        if (!isError)
                        {
                            PlayData.Instance.ContractVersion = AssetBundleManager.Instance.isAssetBundleInfoList.termVersion;
                            break;
                        }
                    }
                }

                // Reached when the terms were cancelled or the agreement was not recorded.
                Debug.Log("タップ待ち");
                // tapFlag is cleared first, so only a tap made after this point counts. Update
                // leaves it to this loop while it waits.
                tapFlag = false;
                isWaitingTap = true;
                while (true)
                {
                    Debug.Log("タップ待ち2");
                    if (tapFlag == true)
                    {
                        tapFlag = false;
                        isWaitingTap = false;
                        break;
                    }

                    yield return null;
                }
            }
        }

        /// <summary>
        /// 登録コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoInitializeAuthRegist()
        {
            bool isEnd;
            bool isError;
            do
            {
                isEnd = false;
                isError = false;
                // okAction ends the wait, and the same popup callback stores m_NickName before
                // releasing the popup. The coroutine resumes on a later frame, so AuthRegist sees
                // the entered name.
                ShowUserRegistration(() => isEnd = true);
                while (isEnd == false)
                    yield return null;

                yield return AuthRegist(() => isError = true);

            } while (isError == true);

            PlayData.Instance.LoginStatus = true;
            SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
        }

        #endregion

        #region ポップアップ
        /// <summary>
        /// Opens the terms popup only when none is open. Both buttons call OnClickAction to end the
        /// caller's wait; the back button also runs backAction and clears isOnClickBack.
        /// </summary>
        private void ShowTerms(UnityEngine.Events.UnityAction OnClickAction, UnityEngine.Events.UnityAction backAction)
        {
            if (m_popupLObj == null)
            {
                m_popupLObj = GetPopupL();
                m_popupLObj.GetComponent<PopupL_Controller>().TermsPopup(() =>
                {
                    OnClickAction();
                    if (m_popupLObj != null)
                    {
                        ReleasePopupL();
                    }
                }
                ,()=>
                {
                    OnClickAction();
                    backAction();
                    if (m_popupLObj != null)
                    {
                        ReleasePopupL();
                        isOnClickBack = false;
                    }
                }
                );
            }
        }

        /// <summary>
        /// Opens the nickname popup only when no small popup is open; confirming ends the caller's
        /// wait and stores the entered text.
        /// </summary>
        private void ShowUserRegistration(UnityEngine.Events.UnityAction okAction)
        {
            if (m_popupSObj == null)
            {
                m_popupSObj = GetPopupS();
                m_popupSObj.GetComponent<PopupS_Controller>().UserRegistrationPopup(() =>
                {
                    okAction();
                    if (m_popupSObj != null)
                    {
                        // The input text is read before ReleasePopupS, because the release clears
                        // m_popupSObj.
                        m_NickName = m_popupSObj.GetComponent<PopupS_Controller>().GetInputFieldText();
                        ReleasePopupS();
                    }
                });
            }
        }

        private void ShowSupport()
        {
            // The buttons stay blocked until SupportStart invokes the callback passed to Setup.
            isOnClickBack = true;
            GameObject supportPopupGO = UnityEngine.Object.Instantiate(m_supportPopupPrefab);
            supportPopupGO.transform.SetParent(gameObject.transform, false);
            // Made the last sibling so it is drawn above the other title elements.
            supportPopupGO.transform.SetAsLastSibling();
            supportPopupGO.GetComponent<SupportStart>().Setup(() => { isOnClickBack = false; });
        }

        // データ引継ぎ選択群表示
        private void ShowDataHandOver()
        {
            // Parented under "uGuiCanvas/Main" with no mode set and without touching
            // isOnClickBack, unlike the organization flow's use of the same prefab.
            GameObject go = UnityEngine.Object.Instantiate(m_handOverInputPrefab);
            go.SetParent(GameObject.Find("uGuiCanvas/Main"), false);
        }
        #endregion

        #region 通信
        /// <summary>
        /// New-user start request. The callbacks fill locals; on success the new login ID, user
        /// code, user ID and session ID go to PlayData and WebApiManager. On error the code is
        /// passed to errorAction.
        /// </summary>
        private IEnumerator AuthStart(UnityEngine.Events.UnityAction<string> errorAction)
        {
            WebApiManager.AuthStartResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            int playDataAppVersion = PlayData.GetAppVersion();
            int assetDataVersion = PlayData.Instance.DataVersion;
            string pushToken = PlayData.GetPushToken();

            yield return WebApiManager.Instance.AuthStart(
                playDataAppVersion, assetDataVersion, pushToken, (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; }, (error) => { webApiManagerError = error; });

            if (webApiManagerRespons != null)
            {
                PlayData.Instance.LoginId = webApiManagerRespons.loginId;
                Debug.Log("PlayData.Instance.LoginId:" + PlayData.Instance.LoginId);
                PlayData.Instance.UserCode = webApiManagerRespons.usercode;
                Debug.Log("PlayData.Instance.UserCode:" + PlayData.Instance.UserCode);
                PlayData.Instance.UserID = webApiManagerRespons.userId;
                Debug.Log("PlayData.Instance.UserID:" + PlayData.Instance.UserID.ToString());
                WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                // Logs only whether a session ID was set, not its value.
                Debug.Log("WebApiManager.Instance.sessionId:" + (string.IsNullOrEmpty(WebApiManager.Instance.sessionId) ? "(empty)" : "(set)"));
            }

            if (webApiManagerError != null)
            {
                errorAction(webApiManagerError.errorCode);
            }
        }

        /// <summary>
        /// Sends the server-side terms version taken from the asset bundle info.
        /// </summary>
        private IEnumerator AuthAgree(UnityEngine.Events.UnityAction errorAction)
        {
            WebApiManager.AuthAgreeResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            int verServer = AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer;

            yield return WebApiManager.Instance.AuthAgree(verServer, (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; }, (error) => { webApiManagerError = error; });
        }

        /// <summary>
        /// Sends m_NickName and stores the returned name and phoneme send probability. An error
        /// clears the busy flag and calls errorAction, which makes CoInitializeAuthRegist show the
        /// popup again.
        /// </summary>
        private IEnumerator AuthRegist(UnityEngine.Events.UnityAction errorAction)
        {
            WebApiManager.AuthRegistResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            string isNickNmae = m_NickName;

            yield return WebApiManager.Instance.AuthRegist(isNickNmae, (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; }, (error) => { webApiManagerError = error; });
            if (webApiManagerRespons != null)
            {
                PlayData.Instance.Nickname = webApiManagerRespons.isName;
                PlayData.Instance.PhonemeSendProbability = webApiManagerRespons.phonemeSendProbability;
            }
            if (webApiManagerError != null)
            {
                errorAction();
                isOnClickBack = false;
            }
        }

        /// <summary>
        /// Login request with an empty push token. On success it stores the user ID, session,
        /// nickname, IAP state and phoneme probability; on error it passes the code to errorAction.
        /// </summary>
        private IEnumerator AuthLogin(string inLoginId, UnityEngine.Events.UnityAction storeAction,UnityEngine.Events.UnityAction<string>errorAction)
        {
            WebApiManager.AuthLoginResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            string playDataLoginID = inLoginId;
            int playDataAppVersion = PlayData.GetAppVersion();
            int assetDataVersion = PlayData.Instance.DataVersion;
            string pushToken = "";

            yield return WebApiManager.Instance.AuthLogin(
                playDataLoginID,
                playDataAppVersion,
                assetDataVersion,
                pushToken,
                (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (error) => { webApiManagerError = error; });

            if (webApiManagerRespons != null)
            {
                // Unless newVerFlg is Old or this is an organization login, the store popup is
                // shown and the coroutine waits for either button. Only the store button calls
                // storeAction.
                if (webApiManagerRespons.newVerFlg != WebApiManager.NewVerFlgType.Old && !isOrganizationLogin)
                {
                    bool retButton = false;
                    PopupManager.GetErrorPopup().GetComponent<PopupS_Controller>().StorePopup(()=>
                    {
                        retButton = true;
                        storeAction();
                    },() =>
                    {
                        retButton = true;
                    });
                    do
                    {
                        yield return null;
                    } while (retButton == false);
                }
                PlayData.Instance.UserID = webApiManagerRespons.userId;
                WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                PlayData.Instance.Nickname = webApiManagerRespons.isName;
                PlayData.Instance.isIAP = webApiManagerRespons.GetIAP();
                PlayData.Instance.PhonemeSendProbability = webApiManagerRespons.phonemeSendProbability;
            }

            if (webApiManagerError != null)
            {
                errorAction(webApiManagerError.errorCode);
            }
        }

        /// <summary>
        /// Resume request for a login ID whose registration was not finished. It stores the
        /// continue point, user ID and session; on error the code goes to errorAction.
        /// </summary>
        private IEnumerator AuthContinue(UnityEngine.Events.UnityAction<string> errorAction)
        {
            WebApiManager.AuthContinueResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            string playDataLoginID = PlayData.Instance.LoginId;
            int playDataAppVersion = PlayData.GetAppVersion();
            int assetDataVersion = PlayData.Instance.DataVersion;
            string pushToken = "";

            yield return WebApiManager.Instance.AuthContinue(playDataLoginID, playDataAppVersion, assetDataVersion, pushToken, (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; }, (error) => { webApiManagerError = error; });
            if (webApiManagerRespons != null)
            {
                m_continuePoint = (ContinuePoint)webApiManagerRespons.continuePoint;
                Debug.Log("ContinuePoint:"+m_continuePoint.ToString());
                PlayData.Instance.UserID = webApiManagerRespons.userID;
                Debug.Log("PlayData.Instance.UserID:" + PlayData.Instance.UserID.ToString());
                WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                Debug.Log("WebApiManager.Instance.sessionId:" + (string.IsNullOrEmpty(WebApiManager.Instance.sessionId) ? "(empty)" : "(set)"));
            }

            if (webApiManagerError != null)
            {
                errorAction(webApiManagerError.errorCode);
            }
        }

        /// <summary>
        /// The response is not used; only an error code is reported back through errorAction.
        /// </summary>
        private IEnumerator OrganizationEnvStart(UnityEngine.Events.UnityAction<string> errorAction)
        {
            WebApiManager.OrganizationEnvResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            yield return WebApiManager.Instance.OrganizationEnv( (res, apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                                                     (error) => { webApiManagerError = error; });

            if (webApiManagerError != null)
            {
                errorAction(webApiManagerError.errorCode);
            }
        }
        #endregion

        private GameObject GetPopupS()
        {
            return PopupManager.GetPopupSmall();
        }

        private GameObject GetPopupM()
        {
            return PopupManager.GetPopupMiddle();
        }

        private GameObject GetPopupL()
        {
            return PopupManager.GetPopupLarge();
        }


        /// <summary>
        /// The handle is cleared so ShowUserRegistration can open a new popup.
        /// </summary>
        private void ReleasePopupS()
        {
            PopupManager.ReleasePopupS();
            m_popupSObj = null;
        }

        /// <summary>
        /// The handle is cleared so ShowTerms can open a new popup.
        /// </summary>
        private void ReleasePopupL()
        {
            PopupManager.ReleasePopupL();
            m_popupLObj = null;
        }

        /// <summary>
        /// Invoked by OnPointerClick for any pointer click that reaches this object.
        /// </summary>
        public UnityEvent onClick;
        public void OnPointerClick(PointerEventData eventData)
        {
            onClick.Invoke();
        }
        
        /*
         * 団体の為に新設
         */
        private enum QrType{
            /// <summary>
            /// Route to the OrganizationRegist scene, after a camera permission check.
            /// </summary>
            QRCode,
            /// <summary>
            /// Route to the OrganizationRegistQR scene, after a camera permission check.
            /// </summary>
            QRCodeOrganization,
            /// <summary>
            /// Route to the OrganizationRegistList scene, after a server check of the login ID's QR
            /// flag.
            /// </summary>
            Affiliation,
        }
        
        /// <summary>
        /// Stops accounts whose GeneralModeControlFlag is set with a popup that returns to Boot;
        /// otherwise clears the play mode and performs the normal login with the given ID.
        /// </summary>
        private IEnumerator CoInitiializeAuthLoginCheckedGeneralModeControlFlag(string loginId, bool nextStart)
        {
            if (PlayData.Instance.GeneralModeControlFlag == true)
            {
                ApiPopupController.Instance.ShowOkPopup("現在ご利用中の団体モードのアカウントでは一般モードをプレイすることは出来ません。",
                    () => { SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base); });
                yield break;
            }
            PlayData.Instance.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.None;
            yield return CoInitializeAuthLogin(loginId, nextStart);
        }
    }
}
