/*
 * Drives the organization registration and login screens. Which branch Start runs depends on
 * isStatusType, set by one of the SetX methods: it opens a camera QR reader, builds a confirmation
 * view for a scanned code, or runs the organization login and lets the user pick an organization
 * and affiliation from lists the server returns. Each QR reader created here reports to
 * QRReadSuccess, which stores the result in PlayData, checks for duplicate accounts and hands off
 * to CheckQRCode or DeleteQRCode; these call the server and change scene. State moves between
 * scenes through PlayData.Instance fields such as isQRReaderControllerReadResult, LoginId and the
 * login responses. The Affiliation coroutine waits on flags that list-button callbacks clear, and
 * that is how a user's choice resumes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Project.Common;
using Project.Home;

using ToolSystem.Gfx;
using System.Linq;
using ToolSystem;
using UnityEngine.Events;
using static Project.Common.WebApiManager;
using static Project.Common.WebApiManager.OrganizationLoginResponse;
using static Project.Common.WebApiManager.OrganizationLoginResponse2;
using Debug = UnityEngine.Debug;
using ApiConnection = Project.Common.WebApiManager.ApiConnection;
using Error = Project.Common.WebApiManager.Error;

namespace Project.OrganizationRegist
{
    /// <summary>
    /// One MonoBehaviour serves several scene variants, so most fields are used only by some
    /// StatusType branches. Inspector references that a branch leaves unused can stay unset, but
    /// every field a chosen branch touches must be assigned or Start throws.
    /// </summary>
    public class OrganizationRegistController : PrefabObjectBase
    {
        /// <summary>
        /// Picks the branch Start takes. Start reads it only once, so a SetX call made after Start
        /// has run does not switch the screen. CheckQRCode reads it again to decide where a
        /// successful scan leads.
        /// </summary>
        public enum StatusType {
            QRCode,
            Confirmation,
            Affiliation,
            QRCodeOrganization,
            QRCodeNomal
        }
        /// <summary>
        /// Public so the caller that creates this prefab can set it directly. The SetX methods are
        /// the usual way because some of them also clear the stored scan result.
        /// </summary>
        public StatusType isStatusType;

        [SerializeField]
        GameObject m_cameraImage;

        [SerializeField]
        UguiInfoComponent m_titleTable;

        [SerializeField]
        Text m_titleText;

        [SerializeField]
        LayoutUGUIButton m_cancelButton;

        [SerializeField]
        LayoutUGUIButton m_revampCancelButton;

        [SerializeField]
        Transform m_dummyObject;

        [SerializeField]
        Transform m_scrollContent;

        /// <summary>
        /// Added at runtime in Start rather than assigned in the inspector. SettingLoad depends on
        /// Start having run first, or this is null.
        /// </summary>
        SettingApiData isSettingApiData;

        /// <summary>
        /// Clears the shared scan result so that a stale result from an earlier scan cannot feed
        /// CheckQRCode, Affiliation or Send2Action. Call it before Start, since Start copies the
        /// status only once.
        /// </summary>
        public void SetQRCode()
        {
            isStatusType = StatusType.QRCode;
            PlayData.Instance.isQRReaderControllerReadResult = null;
        }
        /// <summary>
        /// Does not clear the stored scan result, because the Confirmation branch of Start reads
        /// the result left by the previous scan.
        /// </summary>
        public void SetConfirmation()
        {
            isStatusType = StatusType.Confirmation;
        }
        /// <summary>
        /// Also keeps the stored scan result. The Affiliation branch prefers its login id over
        /// PlayData.Instance.LoginId when the result is present.
        /// </summary>
        public void SetAffiliation()
        {
            isStatusType = StatusType.Affiliation;
        }

        /// <summary>
        /// Same reset as SetQRCode. In this mode a successful check goes to OrganizationRegistList
        /// instead of the confirmation scene.
        /// </summary>
        public void SetQRCodeOrganization()
        {
            isStatusType = StatusType.QRCodeOrganization;
            PlayData.Instance.isQRReaderControllerReadResult = null;
        }
        /// <summary>
        /// Same reset as SetQRCode. In this mode a successful check goes to the confirmation scene
        /// or back to Title, depending on isQRCodeLoginID and the play mode.
        /// </summary>
        public void SetQRCodeNomal()
        {
            isStatusType = StatusType.QRCodeNomal;
            PlayData.Instance.isQRReaderControllerReadResult = null;
        }

        private const string OrganizationInputPrefabName = "oth_code_layout_root";
        /// <summary>
        /// Prefab loaded through ResourceAccessor.GetPrefab by the Confirmation branch. It must
        /// carry a CodeCheckController on its root, because GetComponent is called on the returned
        /// object.
        /// </summary>
        private const string OrganizationCheckPrefabName = "oth_code_check_layout_root";
        /// <summary>
        /// Terms popup that ShowTeam opens after its first confirmation popup. Its root needs a
        /// Solvitra_OrganizationRegistConfirm component.
        /// </summary>
        private const string OrganizationregistconfirmName = "solvitra_organizationregistconfirm";

        /// <summary>
        /// Row template cloned once per list entry in Affiliation. Each clone must have a
        /// BtCellButtonController, which receives the entry data and the callback to run when
        /// tapped.
        /// </summary>
        [SerializeField]
        GameObject listButtonPrefab;

        /// <summary>
        /// The Affiliation branch of Start deactivates these three objects, so the QR-screen
        /// background, bar and button do not show behind the login lists.
        /// </summary>
        [SerializeField]
        GameObject m_hideBG;

        [SerializeField]
        GameObject m_hideBar;

        [SerializeField]
        GameObject m_hideButton;

        /// <summary>
        /// Error or notice object. It starts hidden and is shown only in the Confirmation cases
        /// where only an organization is named or the terminal is a dedicated account.
        /// </summary>
        [SerializeField]
        GameObject m_Error;

        /// <summary>
        /// Reader currently running. The camera switch callbacks stop it, destroy its object and
        /// replace it, so older captures of this field must not be kept.
        /// </summary>
        QRReaderController QRReaderController;

        RuntimePermissionController isRuntimePermissionController;

        /// <summary>
        /// Camera picker popup, created lazily on the first press of the camera button and reused
        /// after that. It is null until then, which is what the null check before Instantiate
        /// relies on.
        /// </summary>
        CameraChange _cameraChangePop;

        /// <summary>
        /// Maps an index into isAffiliations to that entry's OrganizationID, holding one entry per
        /// distinct organization. The key keeps the link back to the full entry for the list
        /// button.
        /// </summary>
        Dictionary<int, int> dictOrg = new Dictionary<int, int>();
        /// <summary>
        /// Same shape as dictOrg, but it holds the distinct affiliationIDs that belong to the
        /// organization being shown. It is rebuilt on each pass of the selection loop in
        /// Affiliation.
        /// </summary>
        Dictionary<int, int> dictAff = new Dictionary<int, int>();

        // -----------------------------------------------------------------------------------------
        private void Start()
        {
            // Created before the switch below so that the Affiliation coroutine, which Start
            // launches, can call SettingLoad on it.
            isSettingApiData = gameObject.AddComponent<SettingApiData>();

            // Hidden first; some Confirmation cases below turn it back on.
            if (m_Error != null)
            {
                m_Error.SetActive(false);
            }

            Debug.Log("isStatusType:" + isStatusType.ToString());

            // Keeps the login-by-ID/PW flag as it was before the QR screen clears it. The cancel
            // lambda closes over this local and restores the value only during the logout flow, so
            // cancelling a scan started from logout does not lose that state.
            bool beforeFlag = false;
            switch (isStatusType)
            {
                case StatusType.QRCode:
                    SetTitleType(TitleType.QRCode);
                    beforeFlag = PlayData.Instance.IsLoginID_PW;
                    PlayData.Instance.IsLoginID_PW = false;
                        
                    m_revampCancelButton.onClick.AddListener(() => {
                        if (PlayData.Instance.isLogOutFlow)
                        {
                            PlayData.Instance.IsLoginID_PW = beforeFlag;
                        }

                        // When registering, cancel returns to the organization registration scene
                        // with no transition; otherwise it returns to Title through the loading
                        // transition.
                        var nextScene = PlayData.Instance.bRegistrationScene ? 
                            // 団体端末情報登録_団体登録へ
                            SceneChanger.Scene.OrganizationRegist              
                            // タイトルへ
                            : SceneChanger.Scene.Title;
                        var transType = PlayData.Instance.bRegistrationScene ?
                            SceneChanger.TransType.Non
                            : SceneChanger.TransType.Loading;
                        SceneChanger.LoadScene(nextScene, transType);
                    });

                    Debug.Log ("StatusType.QRCode");
                    // The reader is built with the default empty device name, so SetDeviceName
                    // receives an empty string on first open.
                    QRReaderController = CreateQRReader ();
                    // The camera switch button is added only when there is more than one camera.
                    // With zero or one device the reader keeps the default camera and nothing else
                    // is created.
                    if (WebCamTexture.devices.Length > 1) {
                        var prefab = Resources.Load("Prefabs/000_Common/CameraChange/CameraChangeButton") as GameObject;
                        var cameraChangePopObj = Instantiate(prefab, m_revampCancelButton.transform.parent);
                        var button = cameraChangePopObj.GetComponent<Button>();
                        // Placed relative to the cancel button and under the same parent. For
                        // example, a cancel button at local (0, 0) puts the switch button at (638,
                        // -1230).
                        var pos = m_revampCancelButton.transform.localPosition;
                        pos.x += 638;
                        pos.y += -1230;
                        button.transform.localPosition = pos;
                        button.onClick.AddListener(() => {
                            // The picker is instantiated under the object named uGuiCanvas once
                            // and cached. That object must exist in the scene or Find returns null
                            // and the Instantiate call fails.
                            if (_cameraChangePop == null)
                            {
                                var popup = Instantiate(Resources.Load("Prefabs/UI/solvitra_org_camerasetting"), GameObject.Find("uGuiCanvas").transform) as GameObject;
                                _cameraChangePop = popup.GetComponentInChildren<CameraChange>();
                            }
                            // Passes every device name, a callback run with the chosen name, and
                            // the current device so the picker can mark it. The callback stops and
                            // destroys the running reader before creating one for the chosen
                            // device, so two readers never capture at the same time.
                            _cameraChangePop.Open(QRReaderController.Devices.Select(x => x.name).ToArray(), (name) => {
                                this.QRReaderController.WebCamStop();
                                Destroy(this.QRReaderController.gameObject);
                                this.QRReaderController = CreateQRReader (name);
                                // Moves the switch button one place later among its siblings,
                                // which changes its draw order relative to the object that
                                // followed it.
                                var index = button.transform.GetSiblingIndex();
                                button.transform.SetSiblingIndex(index + 1);
                            }, this.QRReaderController._deviceName);
                        });
                    }
                    break;
                case StatusType.Confirmation:
                    // Title tab index 1 is shown for the confirmation view; see SetTitleType for
                    // the index-to-child mapping.
                    SetTitleType(TitleType.Organization);
                    m_revampCancelButton.onClick.AddListener (() => { 
                        SceneChanger.LoadScene (SceneChanger.Scene.Title, SceneChanger.TransType.Loading); 
                    });
                    
                    // The check view is instantiated under m_dummyObject. Everything below
                    // configures that one instance and wires its buttons.
                    GameObject obj = ResourceAccessor.GetPrefab(OrganizationCheckPrefabName, m_dummyObject);
                    CodeCheckController codeCheckController = obj.GetComponent<CodeCheckController>();
                    // Local copy of the stored scan result. It is captured by the lambdas below,
                    // so a later scan that replaces PlayData's result does not change what these
                    // buttons send.
                    QRReaderController.ReadResult result = PlayData.Instance.isQRReaderControllerReadResult;
                    // ID/password login path. The view is filled from account login data held in
                    // PlayData, not from a scanned code.
                    if(PlayData.Instance.IsLoginID_PW)
                    {
                        codeCheckController.SetView(true);
                        // For a dedicated terminal account, the organization name is shown and the
                        // register button logs in again with the saved ID and password through the
                        // parameterless AccountLogin.
                        if (PlayData.Instance.isAccountConfirmDedicatedTerminal)
                        {
                            if (m_Error != null)
                            {
                                m_Error.SetActive(true);
                            }
                            codeCheckController.ChangeButtonEnable(true);
                            codeCheckController.SetOrganizationName(PlayData.Instance.accountConfirmOrganizationName);
                            codeCheckController.RegistOnClick.AddListener( () => StartCoroutine( AccountLogin() ) );
                        }
                        else
                        {
                            codeCheckController.ChangeButtonEnable(false);
                            codeCheckController.RegistOnClick.AddListener(() =>
                            {
                                // A stored accepted terms version lower than the server's means
                                // the user must agree to new terms first, so ShowTeam opens the
                                // terms flow. Otherwise the user goes straight on, for example
                                // with TermVer 3 and server 3.
                                if (PlayData.Instance.TermVer < AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer)
                                {
                                    ShowTeam();
                                }
                                else
                                {
                                    if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                                    {
                                        PlayData.Instance.isGeneralMode = true;
                                    }

                                    // The school flag comes from the account login response, and
                                    // it must be set before the scene change because the next
                                    // scene reads it.
                                    PlayData.Instance.IsSolvitraFlag = PlayData.Instance.accountLoginResponseData.isSchool;
                                    // bChangeMaterialScene sends the user to Setting instead of
                                    // Home.
                                    var nextScene = PlayData.Instance.bChangeMaterialScene ?
                                        SceneChanger.Scene.Setting
                                        : SceneChanger.Scene.Home;
                                    SceneChanger.LoadScene(nextScene, SceneChanger.TransType.Loading);
                                }
                            });
                        }
                    }
                    else
                    {
                        // With no stored scan result, nothing below runs and the check view keeps
                        // its prefab defaults, with no buttons wired.
                        if (result != null)
                            {
                                // Chooses the layout from which names the code holds. Organization
                                // only shows the organization view and the error object;
                                // organization and affiliation show both names; any other
                                // combination, including both empty, hides the view.
                                if (!string.IsNullOrEmpty(result.organizationName) && string.IsNullOrEmpty(result.affiliationName))
                                {
                                    if (m_Error != null)
                                    {
                                        m_Error.SetActive(true);
                                    }
                                    codeCheckController.SetView(true);
                                    codeCheckController.SetViewType(CodeCheckController.ViewType.Organization);
                                    codeCheckController.SetOrganizationName(result.organizationName);

                                }
                                else if (!string.IsNullOrEmpty(result.organizationName) && !string.IsNullOrEmpty(result.affiliationName))
                                {
                                    codeCheckController.SetView(true);
                                    codeCheckController.SetViewType(CodeCheckController.ViewType.OrganizationAffilation);
                                    codeCheckController.SetOrganizationName(result.organizationName);
                                    codeCheckController.SetAffiliationName(result.affiliationName);
                                }else
                                {
                                    codeCheckController.SetView(false);
                                }

                                // When CheckQRCode flagged a school account, the names returned by
                                // the server replace the names read from the code, and the view is
                                // shown even if the case above hid it.
                                if (PlayData.Instance.IsSolvitraFlag)
                                {
                                    codeCheckController.SetView(true);
                                    codeCheckController.SetOrganizationName(PlayData.Instance.SolvitraQRReaderOrganizationName);
                                    codeCheckController.SetAffiliationName(PlayData.Instance.SolvitraQRReaderAffiliationName);
                                }

                                // A code with no organization or affiliation code but with a login
                                // id is the shared QR type. It uses the start button with the
                                // register button disabled; every other code uses the register
                                // button. Both paths call AccountLogin with isShowTerm true and
                                // the codes taken from the local copy of the result.
                                if (string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.organizationCode) && string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.affiliationCode) && !string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.loginId))
                                {
                                    codeCheckController.ChangeButtonEnable(false);
                                    codeCheckController.StartOnClick.AddListener(() => StartCoroutine(AccountLogin(result.organizationCode, result.loginId,true)));
                                }
                                else
                                {
                                    codeCheckController.ChangeButtonEnable(true);
                                    codeCheckController.RegistOnClick.AddListener(() => StartCoroutine(AccountLogin(result.organizationCode, result.loginId,true)));
                                }
                            }
                    }

                    break;
                case StatusType.Affiliation:
                    // Hides the QR-screen chrome so only the list UI built later by the
                    // Affiliation coroutine is visible.
                    m_hideBG.SetActive(false);
                    m_hideBar.SetActive(false);
                    m_hideButton.SetActive(false);

                    string loginid = "";
                    // A fresh scan takes priority; with no stored result, the login id saved in
                    // PlayData is used.
                    if (PlayData.Instance.isQRReaderControllerReadResult != null) {
                        loginid = PlayData.Instance.isQRReaderControllerReadResult.loginId;
                    } else {
                        loginid = PlayData.Instance.LoginId;
                    }
                    StartCoroutine(Affiliation(loginid));
                    break;
                case StatusType.QRCodeOrganization:
                    SetTitleType (TitleType.QRCode);
                    // The next scene is decided now, at Start, and captured by the cancel lambda,
                    // so later changes to bRegistrationScene do not affect where cancel goes.
                    bool isBRegistrationScene = PlayData.Instance.bRegistrationScene;
                    var nextScene2 = isBRegistrationScene ? 
                        // 団体端末情報登録_団体登録へ
                        SceneChanger.Scene.OrganizationRegist              
                        // タイトルへ
                        : SceneChanger.Scene.Title;
                    m_revampCancelButton.onClick.AddListener(() => SceneChanger.LoadScene(nextScene2, SceneChanger.TransType.Loading));
                    Debug.Log ("StatusType.QRCodeOrganization");
                    QRReaderController = CreateQRReader ();
                    // Sets isSend to false on this reader only. A reader recreated by the camera
                    // switch below gets whatever default CreateQRReader gives it.
                    QRReaderController.isSend = false;
                    
                    if (WebCamTexture.devices.Length > 1) {
                        var prefab = Resources.Load("Prefabs/000_Common/CameraChange/CameraChangeButton") as GameObject;
                        var cameraChangePopObj = Instantiate(prefab, m_revampCancelButton.transform.parent);
                        var button = cameraChangePopObj.GetComponent<Button>();
                        var pos = m_revampCancelButton.transform.localPosition;
                        pos.x += 638;
                        pos.y += -1230;
                        button.transform.localPosition = pos;
                        button.onClick.AddListener(() => {
                            if (_cameraChangePop == null)
                            {
                                var popup = Instantiate(Resources.Load("Prefabs/UI/solvitra_org_camerasetting"), GameObject.Find("uGuiCanvas").transform) as GameObject;
                                _cameraChangePop = popup.GetComponentInChildren<CameraChange>();
                            }
                            _cameraChangePop.Open(QRReaderController.Devices.Select(x => x.name).ToArray(), (name) => {
                                QRReaderController.WebCamStop();
                                Destroy(QRReaderController.gameObject);
                                QRReaderController = CreateQRReader (name);
                                int idx = button.transform.GetSiblingIndex(); //アクティブにして画面手前に表示
                                button.transform.SetSiblingIndex(idx + 1);
                            }, this.QRReaderController._deviceName);
                        });
                    }
                    break;
                case StatusType.QRCodeNomal:
                    // The plain QR mode shows the same title as QRCode, but it has no camera
                    // switch button and cancel always goes to Title.
                    SetTitleType (TitleType.QRCode);
                    m_revampCancelButton.onClick.AddListener (() => { 
                        SceneChanger.LoadScene (SceneChanger.Scene.Title, SceneChanger.TransType.Loading); 
                    });
                    Debug.Log ("StatusType.QRCodeNomal");
                    QRReaderController = CreateQRReader ();
                    break;
            }
        }

        /// <summary>
        /// Each value's integer is used as an index into the title list built in SetTitleType, so
        /// the order here must match the order of the Find calls there.
        /// </summary>
        public enum TitleType
        {
            QRCode,
            Organization,
            Affiliation,
            OrgSelect,
        }

        /// <summary>
        /// Collects the four title children in a fixed order, disables all of them, then enables
        /// the one at the index of titleType and plays the matching animation. For example,
        /// Affiliation (2) enables the third child, c_f_fnt_title01, and plays "02". A missing
        /// child name makes Find return null and GetComponent throw.
        /// </summary>
        private void SetTitleType(TitleType titleType)
        {
            List<UguiInfoComponent> titles = new List<UguiInfoComponent>();
            titles.Add(m_titleTable.transform.Find("txt_title_font (TextView)").GetComponent<UguiInfoComponent>());
            titles.Add(m_titleTable.transform.Find("c_f_fnt_title00 (AbsoluteLayout)").GetComponent<UguiInfoComponent>());
            titles.Add(m_titleTable.transform.Find("c_f_fnt_title01 (AbsoluteLayout)").GetComponent<UguiInfoComponent>());
            titles.Add(m_titleTable.transform.Find("c_f_fnt_title02 (AbsoluteLayout)").GetComponent<UguiInfoComponent>());

            foreach(var title in titles)
            {
                title.View.enabled = false;
            }

            switch (titleType)
            {
                case TitleType.QRCode:
                    titles[((int)TitleType.QRCode)].View.enabled = true;

                    // The same QRCode title is reused with two texts: one while registering
                    // (bRegistrationScene) and one for plain reading.
                    m_titleText.text = PlayData.Instance.bRegistrationScene ? "二次元コードで登録" : "二次元コード読み取り";
                    (m_titleTable.View as AbsoluteLayout).StartAllAnimGoStop("00");
                    break;
                case TitleType.Organization:
                    titles[((int)TitleType.Organization)].View.enabled = true;
                    (m_titleTable.View as AbsoluteLayout).StartAllAnimGoStop("01");
                    break;
                case TitleType.Affiliation:
                    titles[((int)TitleType.Affiliation)].View.enabled = true;
                    (m_titleTable.View as AbsoluteLayout).StartAllAnimGoStop("02");
                    break;
                case TitleType.OrgSelect:
                    titles[((int)TitleType.OrgSelect)].View.enabled = true;
                    (m_titleTable.View as AbsoluteLayout).StartAllAnimGoStop("03");
                    break;
            }
        }

        /// <summary>
        /// Clones the camera image prefab, tells the reader which device to open (empty means the
        /// default), and subscribes QRReadSuccess so that every reader made here reports to this
        /// controller. The clone is parented under this object with worldPositionStays false, so it
        /// keeps its prefab local layout.
        /// </summary>
        private QRReaderController CreateQRReader (string deviceName="")
        {
            var obj = Instantiate(m_cameraImage) ;

            var qrReader = obj.GetComponent<QRReaderController> () ;
            qrReader.SetDeviceName(deviceName);
            qrReader.readSuccess.AddListener (QRReadSuccess) ;
            // Parenting also ties the reader's lifetime to this controller's object.
            ToolSystem.GameObjectExtension.SetParent(obj, gameObject, false);
            return qrReader ;
        }

        /// <summary>
        /// Shared guard and fade marker. It blocks repeated registration starts while a request
        /// runs, and it tells the Affiliation coroutine that a fade-out is still waiting for a
        /// FadeIn; the FadeIn blocks check it and clear it.
        /// </summary>
        bool isConnection = false;
        /// -----------------------------------------------------------------------------------------
        /// <summary>
        /// QRコードチェック
        /// </summary>
        /// -----------------------------------------------------------------------------------------
        /// <param name="なし"></param>
        /// -----------------------------------------------------------------------------------------
        /// <returns>なし</returns>
        /// -----------------------------------------------------------------------------------------
        private IEnumerator CheckQRCode ()
        {
            string tempOrganizationCode = null;
            string tempAffiliationCode = null;
            string tempLoginId = null;
            string affiliationCode = "";

            bool isCheckQR = false;

            // With no stored result, every temp value stays null and isCheckQR stays false, so the
            // server check is skipped and only the routing below runs.
            if (PlayData.Instance.isQRReaderControllerReadResult != null) {

                tempOrganizationCode = PlayData.Instance.isQRReaderControllerReadResult.organizationCode;
                tempAffiliationCode = PlayData.Instance.isQRReaderControllerReadResult.affiliationCode;
                tempLoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
                isCheckQR = PlayData.Instance.isQRReaderControllerReadResult.isCheckQR;
            }


            if (isCheckQR == true) {
                // Only a login id, with no organization or affiliation code, marks a shared QR
                // account; anything else is sent as an exclusive account. The chosen string is
                // also reused below to route the QRCode status.
                if (string.IsNullOrEmpty(tempOrganizationCode) && string.IsNullOrEmpty(tempAffiliationCode) && !string.IsNullOrEmpty(tempLoginId))
                {
                    affiliationCode = "ACCOUNT_TYPE_SHARED_QR";
                } else
                {
                    affiliationCode = "ACCOUNT_TYPE_EXCLUSIVE";
                }

                bool isQRcode = false;

                // The coroutine waits for the request to finish. The error callback is empty, so a
                // failed request leaves isQRcode false and falls into the invalid-code popup
                // below.
                yield return WebApiManager.Instance.OrganizationCheckQRCode(
                    tempLoginId,
                    affiliationCode,
                    (OrganizationCheckQRCodeResponse response, ApiConnection apiConnection) => {
                        // Only a qrFlag of exactly 1 counts as valid; 0 or any other value is
                        // rejected.
                        isQRcode = response.qrFlag == 1;
                        // These names and the school flag are read later by the Confirmation view,
                        // which shows them in place of the names in the code when IsSolvitraFlag
                        // is set.
                        PlayData.Instance.SolvitraQRReaderOrganizationName = response.organizationName;
                        PlayData.Instance.SolvitraQRReaderAffiliationName = response.affiliationName;
                        PlayData.Instance.IsSolvitraFlag = response.isSchoolFlag;
                    },
                    (Error errorcode) => {
                    });

                // Shows the invalid QR code message; OK restarts from Boot. yield break stops the
                // routing below so no second scene change starts.
                if (isQRcode == false)
                {
                    ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。", 
                    () => SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base),
                    true);
                    yield break;
                }
            }

            if (isStatusType == StatusType.QRCode)
            {
                // A shared QR code on the QRCode screen logs in at once with an empty organization
                // code. Other codes, and codes that skipped the check (affiliationCode stays
                // empty), go to the confirmation scene.
                if (affiliationCode == "ACCOUNT_TYPE_SHARED_QR") //個人端末(1台使用)
                {
                    yield return AccountLogin(string.Empty, tempLoginId);
                }
                else
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistConf, SceneChanger.TransType.Base);
                }
            }
            else if (isStatusType == StatusType.QRCodeOrganization)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Base);
            }
            else if ( isStatusType == StatusType.QRCodeNomal )
            {
                // In plain QR mode, the confirmation scene is used only when a QR login id is
                // stored and Title was left in general mode; otherwise the user returns to Title.
                if (PlayData.Instance.isQRCodeLoginID != null && PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistConf, SceneChanger.TransType.Base);
                }
                else
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
                }
            }
        }
        /// -----------------------------------------------------------------------------------------
        /// <summary>
        /// QRコード読み取り完了
        /// </summary>
        /// -----------------------------------------------------------------------------------------
        /// <param name="result">QRコード解析結果</param>
        /// -----------------------------------------------------------------------------------------
        /// <returns>なし</returns>
        /// -----------------------------------------------------------------------------------------
        private void QRReadSuccess (QRReaderController.ReadResult result)
        {
            PlayData.Instance.isQRReaderControllerReadResult = result;

            // 読み取ったID・団体が、すでに登録してある場合は
            // 再登録させない
            // ユーザーに注意喚起する
            if (PlayData.Instance.bRegistrationScene == true)
            {
                bool isAccountExist = false;

                foreach (var user in UserDataSave.Instance.GetUserDataList())
                {
                    if (result.loginId == user.LoginID)
                    {
                        isAccountExist = true;
                        break;
                    }
                }

                // 既存ユーザーチェックの結果を参照して戻す処理を実行
                if (isAccountExist == true || result.loginId == PlayData.Instance.LoginId)
                {
                    PopupManager.GetPopupEmptyMidium()
                        .GetComponent<Solvitra_PopupController>().DataRepair(
                            bodyText: $"既に登録済みのアカウントです。{System.Environment.NewLine}別のアカウントをご利用ください。",
                            okAction: () =>
                            {
                                PopupManager.ReleasePopup();
                                // Sets IsSolvitraFlag to true before reloading the registration
                                // scene, so the reloaded scene starts with the school flag on.
                                PlayData.Instance.IsSolvitraFlag = true;
                                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegist, SceneChanger.TransType.Loading);
                            });
                    // Returning here means neither DeleteQRCode nor CheckQRCode starts for the
                    // duplicate code.
                    return;
                }
            }

            // One-shot flag, set by the release prompt in OrganizationRegist. It is cleared before
            // the coroutine starts, so only the next read after that prompt is treated as a
            // release; later reads go to CheckQRCode.
            if (PlayData.Instance.DeleteQRCodeExecuteFlag)
            {
                PlayData.Instance.DeleteQRCodeExecuteFlag = false;
                StartCoroutine(DeleteQRCode(result.organizationCode,result.loginId));
            }
            else
            {
                StartCoroutine(CheckQRCode());
            }
        }

        /// -----------------------------------------------------------------------------------------
        /// <summary>
        /// QRコード・団体アカウント解除
        /// </summary>
        /// -----------------------------------------------------------------------------------------
        /// <param name="なし"></param>
        /// -----------------------------------------------------------------------------------------
        /// <returns>なし</returns>
        /// -----------------------------------------------------------------------------------------
        public IEnumerator DeleteQRCode(string organizationCode, string loginId)
        {
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            WebApiManager.OrganizationDeleteNotifyResponse webApiManagerRespons = null;

            int appVersion = PlayData.GetAppVersion();
            int dataVersion = PlayData.Instance.DataVersion;
            string pushToken = PlayData.GetPushToken();

            yield return WebApiManager.Instance.OrganizationDeleteNotify(organizationCode,loginId, appVersion, dataVersion, pushToken,
                (WebApiManager.OrganizationDeleteNotifyResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => { webApiManagerError = error; }
            );
            // Only the error callback decides failure; the response object is not checked.
            if(webApiManagerError != null)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
            }
            else
            {
                PlayData.Instance.OrganizationCode = "";
                // LoginStatus is set to false a few lines below anyway, so after a successful
                // release the status ends false whatever this check finds.
                if (String.IsNullOrEmpty(PlayData.Instance.LoginId))
                {
                    PlayData.Instance.LoginStatus = false;
                }

                // The store number is reset to 1 together with the other account fields.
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
                // The account type is stored as the enum name string (None here), matching how the
                // other branches store it.
                PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();

                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
            }
            yield return null;
        }

        /// <summary>
        /// Shows the error message and yields frame by frame until OK is pressed. When the error
        /// asks for a title return, OK also starts loading Boot before the wait ends.
        /// </summary>
        private System.Collections.IEnumerator ShowErrorPopup(Error error)
        {
            bool retButton = false;
            ApiPopupController.Instance.ShowOkPopup(error.errorMessage,() => {
                if (error.isClientBehavior == WebApiManager.Error.ClientBehavior.Title)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }
                retButton = true;
            },true);
            do
            {
                yield return null;
            } while (retButton == false);
        }

        /// <summary>
        /// Ignored while isConnection is set, which stops a double tap from starting two
        /// registrations. Before registering, the user is warned when the terminal already stores a
        /// login: one for a different organization, or one with no organization. Cancel at the
        /// warning returns to Title.
        /// </summary>
        private void RegistButton_Click(QRReaderController.ReadResult result)
        {
            if (isConnection == true)
            {
                return;
            }
            // Example: stored LoginId "a" and OrganizationCode "X" with a scanned code for "Y"
            // shows the replace-account warning. The same organization code skips both warnings.
            if (string.IsNullOrEmpty(PlayData.Instance.LoginId) == false && string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) == false && PlayData.Instance.OrganizationCode != result.organizationCode)
            {
                PopupManager.GetSolvitra_HomeOkCancelSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "団体アカウントの登録", "この端末には既に別の団体アカウントが保存されて\nいます。\n団体登録を行うとアカウントが初期化され\nます。",
                    okAction: () => { 
                        PopupManager.ReleasePopup();
                        // Shared QR codes (login id only) just show the completion popup; all
                        // other codes go through OrganizationRegist. isConnection is set only on
                        // the register path.
                        if (string.IsNullOrEmpty(result.organizationCode) && string.IsNullOrEmpty(result.affiliationCode) && !string.IsNullOrEmpty(result.loginId))
                        {
                            Debug.Log("新QRコードのアカウントタイプが「共用端末個人識別あり」その２");
                            StartCoroutine(OrganizationAccountWithPersonalIdentification(result.loginId));
                        }
                        else
                        {
                            isConnection = true;
                            StartCoroutine(this.OrganizationRegist(result.organizationCode, result.affiliationCode, result.loginId, result.isNewQR));
                        }
                    },
                    cancelAction: () => {
                        PopupManager.ReleasePopup();
                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                    });
            }
            else if(string.IsNullOrEmpty(PlayData.Instance.LoginId) == false && string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
            {
                //ディクテーション端末へ登録
                PopupManager.GetSolvitra_HomeOkCancelSmallPopup().GetComponent<Solvitra_PopupController>().DataRepair(null, "団体アカウントの登録", "この端末には既にアカウントが保存されて\nいます。\n団体登録を行うとアカウントが初期化され\nます。",
                    okAction: () => { 
                        PopupManager.ReleasePopup();
                        if (string.IsNullOrEmpty(result.organizationCode) && string.IsNullOrEmpty(result.affiliationCode) && !string.IsNullOrEmpty(result.loginId))
                        {
                            Debug.Log("新QRコードのアカウントタイプが「共用端末個人識別あり」その１");
                            StartCoroutine(OrganizationAccountWithPersonalIdentification(result.loginId));
                        }
                        else
                        {
                            isConnection = true;
                            StartCoroutine(this.OrganizationRegist(result.organizationCode, result.affiliationCode, result.loginId, result.isNewQR));
                        }
                    },
                    cancelAction: () => {
                        PopupManager.ReleasePopup();
                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                        
                    });
            }
            else if (string.IsNullOrEmpty(result.organizationCode) && string.IsNullOrEmpty(result.affiliationCode) && !string.IsNullOrEmpty(result.loginId))
            {
                Debug.Log("新QRコードのアカウントタイプが「共用端末個人識別あり」その３");
                StartCoroutine(OrganizationAccountWithPersonalIdentification(result.loginId));
            }
            else
            {
                isConnection = true;
                StartCoroutine(this.OrganizationRegist(result.organizationCode, result.affiliationCode, result.loginId, result.isNewQR));
            }
        }

        /// <summary>
        /// Makes no server call. It only shows the registration complete popup and wires both its
        /// button and its image to open OrganizationRegistList.
        /// </summary>
        IEnumerator OrganizationAccountWithPersonalIdentification(string loginId)
        {
            GameObject obj = Instantiate(Resources.Load("Prefabs/UI/solvitra_group_login_comp_popup") , GameObject.Find("uGuiCanvas").transform) as GameObject;
            obj.GetComponentInChildren<Button>().onClick.AddListener(() => {
                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
            });

            // Adds a Button to the child named Image with no visual transition, so a tap anywhere
            // on that image also continues. A popup without a child named Image makes Find return
            // null and this line throw.
            Button objImage = obj.transform.Find("Image").gameObject.AddComponent<Button>();
            objImage.transition = Selectable.Transition.None;
            objImage.onClick.AddListener(() =>
            {
                SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
            });

            yield return  null;
        }

        /// <summary>
        /// A code matching the fixed literals below, with an empty affiliation code, is not
        /// registered; it starts the release flow instead. Any other code is sent to the server
        /// once and retried once on error "-232". The request used depends on isNewQR.
        /// </summary>
        IEnumerator OrganizationRegist (string organizationCode,string affiliationCode, string loginId,bool isNewQR)
        {
            // organizationCode and loginId must be non-null here, since Equals is called on them
            // directly.
            if (organizationCode.Equals("xxxxxxxx") && string.IsNullOrEmpty(affiliationCode) && loginId.Equals("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx"))
            {
                PopupManager.GetOkPopupSmall($"解除するアカウントを設定して下さい。",
                () =>
                {
                    PopupManager.ReleasePopup();
                    // Makes the next scan go to DeleteQRCode through QRReadSuccess after the title
                    // scene is loaded.
                    PlayData.Instance.DeleteQRCodeExecuteFlag = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistTitle, SceneChanger.TransType.Loading);
                });

                yield return null;
            }
            else
            {
                isConnection = true;
                bool isRetry = false;
                if (isNewQR)
                {
                    // The nested coroutine is waited on, so isRetry is already set by its error
                    // callback when the check below runs.
                    yield return StartCoroutine(SendOrganizationRegist2(organizationCode, affiliationCode, loginId, (string errorcode) => {
                        if (errorcode.Equals("-232"))
                        {
                            //リトライ対象のエラー
                            isRetry = true;
                        }

                    }));

                    // At most one retry. The retry's error callback is empty, so a second failure
                    // only leaves the user where they are.
                    if(isRetry)
                    {
                        //リトライ実施
                        yield return StartCoroutine(SendOrganizationRegist2(organizationCode, affiliationCode, loginId, (string errorcode) => {
                        }));
                    }
                }
                else
                {
                    // Older codes use the first registration request, with the same single retry
                    // on "-232".
                    yield return StartCoroutine(SendOrganizationRegist(organizationCode, affiliationCode, loginId, (string errorcode) => {
                        if (errorcode.Equals("-232"))
                        {
                            //リトライ対象のエラー
                            isRetry = true;
                        }
                    }));

                    if (isRetry)
                    {
                        //リトライ実施
                        yield return StartCoroutine(SendOrganizationRegist(organizationCode, affiliationCode, loginId, (string errorcode) => {
                        }));
                    }
                }
                // Cleared after both attempts finish, so RegistButton_Click accepts taps again
                // only then.
                isConnection = false;
            }
        }

        /// <summary>
        /// Sends one registration request. On a response it stores the organization code, login
        /// state, user code and id, resets in-app purchase state and shows the completion popup. On
        /// an error it passes the error code to isErrorAction and changes nothing else.
        /// </summary>
        private IEnumerator SendOrganizationRegist(string organizationCode, string affiliationCode, string loginId, UnityAction<string> isErrorAction)
        {
            WebApiManager.OrganizationRegistResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            int appVersion = PlayData.GetAppVersion();
            int dataVersion = PlayData.Instance.DataVersion;
            string pushToken = PlayData.GetPushToken();

            yield return WebApiManager.Instance.OrganizationRegist(appVersion, dataVersion, pushToken, organizationCode, affiliationCode, loginId,
                (WebApiManager.OrganizationRegistResponse res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => {

                    webApiManagerError = error;
                }
            );

            if (webApiManagerRespons != null)
            {
                Debug.Log("isSaveLoginId : " + webApiManagerRespons.isSaveLoginId.ToString());
                Debug.Log("webApiManagerRespons.loginId : " + webApiManagerRespons.loginId);
                Debug.Log("webApiManagerRespons.UserCode : " + webApiManagerRespons.usercode);
                Debug.Log("webApiManagerRespons.UserID : " + webApiManagerRespons.userId.ToString());
                PlayData.Instance.OrganizationCode = organizationCode;
                // When the server says to keep the login id, the returned id is stored. When it
                // does not, the account is marked as the old shared personal type, the login id is
                // cleared, and the account still counts as logged in.
                if (webApiManagerRespons.isSaveLoginId)
                {
                    PlayData.Instance.LoginId = webApiManagerRespons.loginId;
                    PlayData.Instance.LoginStatus = true;
                }
                else
                {
                    PlayData.Instance.GeneralModeControlFlag = false;
                    PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString();
                    PlayData.Instance.LoginId = "";
                    PlayData.Instance.LoginStatus = true;
                }
                PlayData.Instance.UserCode = webApiManagerRespons.usercode;
                PlayData.Instance.UserID = webApiManagerRespons.userId;

                Debug.Log("★★UserCode=" + PlayData.Instance.UserCode);
                // In-app purchase state is reset so purchase handling starts again for the new
                // account.
                PlayData.Instance.isIAP = false;
                PlayData.Instance.isIAPInitRun = false;
                PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
                PlayData.Instance.isIAPSignature = "";
                PlayData.Instance.isIAPPayload = "";
                
                GameObject obj = Instantiate(Resources.Load("Prefabs/UI/solvitra_group_login_comp_popup") , GameObject.Find("uGuiCanvas").transform) as GameObject;
                // In general play mode, both ways out of the popup also switch general mode on
                // before opening the list scene.
                obj.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    if (Project.Common.PlayData.Instance.isTitleSelectedPlayMode == Project.Common.PlayData.TttleSelectedPlayMode.GeneralMode)
                    {
                        Project.Common.PlayData.Instance.isGeneralMode = true;
                    }
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
                });

                Button objImage = obj.transform.Find("Image").gameObject.AddComponent<Button>();
                objImage.transition = Selectable.Transition.None;
                objImage.onClick.AddListener(() =>
                {
                    if (Project.Common.PlayData.Instance.isTitleSelectedPlayMode == Project.Common.PlayData.TttleSelectedPlayMode.GeneralMode)
                    {
                        Project.Common.PlayData.Instance.isGeneralMode = true;
                    }
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
                });
            }

            // Checked separately from the response, so if both callbacks ran, the stored data
            // stays and the error is still reported.
            if(webApiManagerError != null)
            {
                //エラー時の処理を返す
                isErrorAction.Invoke(webApiManagerError.errorCode);
            }
        }

        /// <summary>
        /// Same flow as SendOrganizationRegist, but with the second registration request and
        /// response type. Its completion popup does not switch general mode on.
        /// </summary>
        private IEnumerator SendOrganizationRegist2(string organizationCode, string affiliationCode, string loginId, UnityAction<string> isErrorAction)
        {
            WebApiManager.OrganizationRegist2Response webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            int appVersion = PlayData.GetAppVersion();
            int dataVersion = PlayData.Instance.DataVersion;
            string pushToken = PlayData.GetPushToken();

            yield return WebApiManager.Instance.OrganizationRegist2(appVersion, dataVersion, pushToken, organizationCode, affiliationCode, loginId,
                (WebApiManager.OrganizationRegist2Response res, WebApiManager.ApiConnection apiRet) => { webApiManagerRespons = res; apiConnection = apiRet; },
                (WebApiManager.Error error) => {

                    webApiManagerError = error;
                }
            );

            if (webApiManagerRespons != null)
            {
                Debug.Log("isSaveLoginId : " + webApiManagerRespons.isSaveLoginId.ToString());
                Debug.Log("webApiManagerRespons.loginId : " + webApiManagerRespons.loginId);
                Debug.Log("webApiManagerRespons.UserCode : " + webApiManagerRespons.usercode);
                Debug.Log("webApiManagerRespons.UserID : " + webApiManagerRespons.userId.ToString());
                PlayData.Instance.OrganizationCode = organizationCode;
                if (webApiManagerRespons.isSaveLoginId)
                {
                    PlayData.Instance.LoginId = webApiManagerRespons.loginId;
                    PlayData.Instance.LoginStatus = true;
                }
                else
                {
                    PlayData.Instance.GeneralModeControlFlag = false;
                    PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString();
                    PlayData.Instance.LoginId = "";
                    PlayData.Instance.LoginStatus = true;
                }
                PlayData.Instance.UserCode = webApiManagerRespons.usercode;
                PlayData.Instance.UserID = webApiManagerRespons.userId;

                Debug.Log("★★UserCode=" + PlayData.Instance.UserCode);
                PlayData.Instance.isIAP = false;
                PlayData.Instance.isIAPInitRun = false;
                PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
                PlayData.Instance.isIAPSignature = "";
                PlayData.Instance.isIAPPayload = "";

                GameObject obj = Instantiate(Resources.Load("Prefabs/UI/solvitra_group_login_comp_popup") , GameObject.Find("uGuiCanvas").transform) as GameObject;
                obj.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
                });

                Button objImage = obj.transform.Find("Image").gameObject.AddComponent<Button>();
                objImage.transition = Selectable.Transition.None;
                objImage.onClick.AddListener(() =>
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
                });
            }

            if (webApiManagerError != null)
            {
                //エラー時の処理を返す
                isErrorAction.Invoke(webApiManagerError.errorCode);
            }
        }

        /// <summary>
        /// Logs in with the scanned or stored codes. The shared QR form uses the second login
        /// sequence; every other form uses the first. Depending on the result it goes to Boot,
        /// shows a network error, opens Download, or builds organization and affiliation lists and
        /// waits for the user's choice. It fades out first and fades back in at the points where
        /// the UI needs to be seen.
        /// </summary>
        IEnumerator Affiliation(string loginId)
        {
            Debug.Log("Affiliation " + loginId);
            // Set together with the fade-out. Every FadeIn block below runs only while this is
            // true and clears it, so the screen fades in exactly once.
            isConnection = true;

            bool isToStore = false;
            bool isError = false;
            FadeManager.FadeOut();
            {
                string tempOrganizationCode;
                string tempAffiliationCode;
                string tempLoginId;
                // A stored scan takes priority over the saved organization code, affiliation code
                // and login id.
                if (PlayData.Instance.isQRReaderControllerReadResult != null)
                {
                    tempOrganizationCode = PlayData.Instance.isQRReaderControllerReadResult.organizationCode;
                    tempAffiliationCode = PlayData.Instance.isQRReaderControllerReadResult.affiliationCode;
                    tempLoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
                }
                else
                {
                    tempOrganizationCode = PlayData.Instance.OrganizationCode;
                    tempAffiliationCode = PlayData.Instance.affilationCode;
                    tempLoginId = PlayData.Instance.LoginId;
                }
                Debug.Log("団体ID：" + tempOrganizationCode);
                Debug.Log("所属ID：" + tempAffiliationCode);
                Debug.Log("ログインID：" + tempLoginId);

                bool isLogin2 = false;

                // Login id alone means the shared personal account type and selects sequence 2.
                // Its data comes back through PlayData.Instance.isOrganizationLoginResponse2, not
                // through these callbacks.
                if (string.IsNullOrEmpty(tempOrganizationCode) && string.IsNullOrEmpty(tempAffiliationCode) && !string.IsNullOrEmpty(tempLoginId))
                {
                    isLogin2 = true;

                    // Both sequences report only through flags. The first callback sets isToStore,
                    // the second sets isError; when neither runs, the stored login response is
                    // used below.
                    yield return WebApiManager.Instance.OrganizationLoginSequence2(tempLoginId,
                            () =>
                            {
                                isToStore = true;
                            },
                            (string errorcode) =>
                            {
                                isError = true;
                            }

                        );
                }
                else
                {
                    isLogin2 = false;
                    yield return WebApiManager.Instance.OrganizationLoginSequence(tempOrganizationCode, tempLoginId,
                           () =>
                           {
                               isToStore = true;
                           },
                           (string errorcode) =>
                           {
                               isError = true;
                           }
                       );
                }

                while (FadeManager.IsFade()) yield return null;

                // Store handling takes priority over everything else and restarts from Boot.
                if (isToStore)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }
                else if (isError)
                {
                    // Clears bLoginCheck, then shows the network error string; OK returns to Boot.
                    PlayData.Instance.bLoginCheck = false;
                    ApiPopupController.Instance.ShowOkPopup(MultilingualString.GetString(MultilingualString.StringType.error_network), 
                    () => SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base),
                    true);
                }
                else if (isLogin2 == false)
                {
                    // A null response leaves everything as is and only the final fade-in runs.
                    if (PlayData.Instance.isOrganizationLoginResponse != null)
                    {
                        PlayData.Instance.UserID = PlayData.Instance.isOrganizationLoginResponse.userId;
                        WebApiManager.Instance.sessionId = PlayData.Instance.isOrganizationLoginResponse.sessionId;


                        PlayData.Instance.isOrganizationID = PlayData.Instance.isOrganizationLoginResponse.organizationID;
                        PlayData.Instance.isAffiliationID = PlayData.Instance.isOrganizationLoginResponse.affiliationID;
                        PlayData.Instance.isTeachingMaterialsID = PlayData.Instance.isOrganizationLoginResponse.teachingMaterialsId;

                        // The server sends these flags as numbers; only 1 turns them on, so 0 or 2
                        // both give false.
                        PlayData.Instance.GeneralModeControlFlag = PlayData.Instance.isOrganizationLoginResponse.generalModeControlFlag == 1 ? true : false;

                        PlayData.Instance.KJEAcousticModelControlFlag = PlayData.Instance.isOrganizationLoginResponse.kjeAcousticModelFlag == 1 ? true : false;

                        PlayData.Instance.LoginId = tempLoginId;
                        Debug.Log("☆☆☆ログインID保存確認用（なし、専用）☆☆☆=" + PlayData.Instance.LoginId);

                        // All three codes present means a dedicated terminal, unless registration
                        // already marked the account as the old shared personal type, which is
                        // kept. Any other combination is stored as a shared terminal without
                        // personal identification.
                        if (!string.IsNullOrEmpty(tempOrganizationCode) && !string.IsNullOrEmpty(tempAffiliationCode) && !string.IsNullOrEmpty(tempLoginId))
                        {
                            if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())
                            {
                                Debug.Log(" ログインアカウントタイプ：共有端末個人識別ありのQRコード旧版:" + PlayData.Instance.IsLoginAccountType);
                            }
                            else
                            {
                                PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
                                Debug.Log(" ログインアカウントタイプ：専用端末:" + PlayData.Instance.IsLoginAccountType);
                            }
                        }
                        else
                        {
                            PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalNoPersonal.ToString();
                            Debug.Log(" ログインアカウントタイプ：共用端末個人識別なし:" + PlayData.Instance.IsLoginAccountType);
                        }


                        PlayData.Instance.isIAP = true;
                        PlayData.Instance.PhonemeSendProbability = PlayData.Instance.isOrganizationLoginResponse.phonemeSendProbability;

                        // Server settings are loaded only outside general mode.
                        if (PlayData.Instance.isTitleSelectedPlayMode != PlayData.TttleSelectedPlayMode.GeneralMode)
                        {
                            yield return SettingLoad();
                        }

                        // In general mode this starts loading Title. The coroutine still continues
                        // with the lines below, so the list UI may be built while Title is
                        // loading.
                        yield return CoReturnTitle();

                        // More than one affiliation shows a list and waits for a tap handled by
                        // Send. With one, the first entry's id fills isAffiliationID if the
                        // response left it 0, and Download opens at once.
                        if (PlayData.Instance.isOrganizationLoginResponse.isAffiliations.Count > 1)
                        {

                            // Left padding 20 and spacing 20. Children keep their own width and
                            // height, and the content fitter grows the container to its preferred
                            // height so the scroll view can scroll through all rows.
                            VerticalLayoutGroup verticalLayoutGroup = m_scrollContent.GetComponent<VerticalLayoutGroup>();
                            if (verticalLayoutGroup == null)
                            {
                                verticalLayoutGroup = m_scrollContent.gameObject.AddComponent<VerticalLayoutGroup>();
                            }
                            verticalLayoutGroup.padding = new RectOffset(20, 0, 0, 0);
                            verticalLayoutGroup.spacing = 20;
                            verticalLayoutGroup.childControlWidth = false;
                            verticalLayoutGroup.childControlHeight = false;
                            verticalLayoutGroup.childForceExpandWidth = false;
                            verticalLayoutGroup.childForceExpandHeight = true;

                            ContentSizeFitter contentSizeFitter = m_scrollContent.GetComponent<ContentSizeFitter>();
                            if (contentSizeFitter == null)
                            {
                                contentSizeFitter = m_scrollContent.gameObject.AddComponent<ContentSizeFitter>();
                            }
                            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                            SetTitleType(TitleType.Affiliation);
                            // Replaces any cancel handler left from earlier so cancel only returns
                            // to Title.
                            m_cancelButton.onClick.RemoveAllListeners();
                            m_cancelButton.onClick.AddListener(() => {
                                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                            });

                            for (int i = 0; i < PlayData.Instance.isOrganizationLoginResponse.isAffiliations.Count; i++)
                            {
                                var obj = Instantiate(listButtonPrefab);
                                obj.transform.SetParent(m_scrollContent, false);
                                // Each row gets its own AffiliationClass entry; tapping it shows
                                // the confirm popup in Send.
                                obj.GetComponent<BtCellButtonController>().SetRole(PlayData.Instance.isOrganizationLoginResponse.isAffiliations[i], (data) => Send(data));
                            }
                            PopupManager.ReleasePopup();
                        }
                        else
                        {
                            PopupManager.ReleasePopup();

                            if (PlayData.Instance.isAffiliationID == 0)
                            {
                                PlayData.Instance.isAffiliationID = PlayData.Instance.isOrganizationLoginResponse.isAffiliations[0].affiliationID;
                            }
                            PlayData.Instance.isOrganization = true;
                            SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                        }
                    }
                }
                else
                {
                    // Shared personal login: data comes from the second response type, including
                    // the user code, which the first response path does not set.
                    if (PlayData.Instance.isOrganizationLoginResponse2 != null)
                    {
                        // This account type has no organization code, so the stored one is cleared
                        // before the ids are copied.
                        PlayData.Instance.OrganizationCode = "";
                        PlayData.Instance.UserID = PlayData.Instance.isOrganizationLoginResponse2.userId;
                        WebApiManager.Instance.sessionId = PlayData.Instance.isOrganizationLoginResponse2.sessionId;


                        PlayData.Instance.isOrganizationID = PlayData.Instance.isOrganizationLoginResponse2.organizationID;
                        PlayData.Instance.isAffiliationID = PlayData.Instance.isOrganizationLoginResponse2.affiliationID;
                        PlayData.Instance.isTeachingMaterialsID = PlayData.Instance.isOrganizationLoginResponse2.teachingMaterialsId;
                        PlayData.Instance.UserCode = PlayData.Instance.isOrganizationLoginResponse2.userCode;
                        PlayData.Instance.LoginId = tempLoginId;
                        Debug.Log("☆☆☆ログインID保存確認用（あり）☆☆☆=" + PlayData.Instance.LoginId);

                        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonal.ToString();
                        Debug.Log(" ログインアカウントタイプ：共用端末個人識別あり:" + PlayData.Instance.IsLoginAccountType);

                        PlayData.Instance.isIAP = true;
                        PlayData.Instance.PhonemeSendProbability = PlayData.Instance.isOrganizationLoginResponse2.phonemeSendProbability;

                        PlayData.Instance.GeneralModeControlFlag = PlayData.Instance.isOrganizationLoginResponse2.generalModeControlFlag == 1 ? true : false;

                        PlayData.Instance.KJEAcousticModelControlFlag = PlayData.Instance.isOrganizationLoginResponse2.kjeAcousticModelFlag == 1 ? true : false;



                        if (PlayData.Instance.isTitleSelectedPlayMode != PlayData.TttleSelectedPlayMode.GeneralMode)
                        {
                            yield return SettingLoad();
                        }

                        yield return CoReturnTitle();

                        // Reset before the checks below. isMultipleGroups keeps the selection loop
                        // running; isMultipleOrg tells the affiliation cancel button to go back to
                        // the organization step instead of to Title.
                        isMultipleGroups = false;  //連続登録用フラグ
                        isMultipleOrg = false;     //団体の連続登録用フラグ
                        // An empty affiliation list goes straight to Download and leaves
                        // isMultipleGroups false, so the loop below is skipped.
                        if (PlayData.Instance.isOrganizationLoginResponse2.isAffiliations.Count > 0)
                        {
                            VerticalLayoutGroup verticalLayoutGroup = m_scrollContent.GetComponent<VerticalLayoutGroup>();
                            if (verticalLayoutGroup == null)
                            {
                                verticalLayoutGroup = m_scrollContent.gameObject.AddComponent<VerticalLayoutGroup>();
                            }
                            verticalLayoutGroup.padding = new RectOffset(20, 0, 0, 0);
                            verticalLayoutGroup.spacing = 20;
                            verticalLayoutGroup.childControlWidth = false;
                            verticalLayoutGroup.childControlHeight = false;
                            verticalLayoutGroup.childForceExpandWidth = false;
                            verticalLayoutGroup.childForceExpandHeight = true;

                            ContentSizeFitter contentSizeFitter = m_scrollContent.GetComponent<ContentSizeFitter>();
                            if (contentSizeFitter == null)
                            {
                                contentSizeFitter = m_scrollContent.gameObject.AddComponent<ContentSizeFitter>();
                            }
                            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                            isMultipleGroups = true;
                        }
                        else
                        {
                            PlayData.Instance.isOrganization = true;
                            SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                        }

                        // Each pass first lets the user pick an organization if the list holds
                        // more than one, then an affiliation inside it. A pass ends when an
                        // affiliation is fixed (the loop flag is cleared) or when cancel goes back
                        // to the organization step.
                        while (isMultipleGroups)
                        {
                            isLoginWait = false;   //処理済みの一時停止フラグのリセット
                            isOrgSel = false;
                            //団体の指定があれば
                            int listCount = PlayData.Instance.isOrganizationLoginResponse2.isAffiliations.Count;
                            // Keeps the first index for each distinct organization id. Example:
                            // entries with organization ids [5, 5, 7] give dictOrg {0:5, 2:7}, so
                            // two organization buttons are built, from entries 0 and 2.
                            dictOrg.Clear();
                            //idに団体コード
                            for (int i = 0; i < listCount; i++)
                            {
                                var orgId = PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[i].OrganizationID;
                                //最初は無条件登録
                                if (dictOrg.Count == 0)
                                {
                                    dictOrg.Add(i, orgId);
                                }
                                else
                                {
                                    //以降は重複のない状態で登録
                                    bool isRegistChecked = false;
                                    foreach (var one in dictOrg)
                                    {
                                        if (one.Value == orgId)
                                        {
                                            isRegistChecked = true;
                                            break;
                                        }
                                    }
                                    if (!isRegistChecked)
                                    {
                                        dictOrg.Add(i, orgId);
                                    }
                                }
                            }
                            //団体のリストアップが完了

                            //団体の登録数が2以上だったら
                            if (dictOrg.Count > 1)
                            {
                                // Switches the title to organization selection and rebuilds the
                                // cancel action. In both play modes cancel goes to Title.
                                isMultipleOrg = true;
                                //ページ切り替え処理
                                SetTitleType(TitleType.OrgSelect);
                                m_cancelButton.onClick.RemoveAllListeners();
                                m_cancelButton.onClick.AddListener(() => {
                                    if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                                    {
                                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                    }
                                    else
                                    {
                                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                    }
                                });
                                foreach(var btn in dictOrg)
                                {
                                    var obj = Instantiate(listButtonPrefab);
                                    obj.transform.SetParent(m_scrollContent, false);
                                    // The third argument marks the row as an organization row;
                                    // tapping it goes to Send2Org with the full entry found
                                    // through the dictionary key.
                                    obj.GetComponent<BtCellButtonController>().SetRole2(PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[btn.Key], (data) => Send2Org(data), true);
                                }
                                // Set only after the rows exist. Send2Org's OK clears it, which
                                // releases the wait below; its cancel leaves it set and only
                                // re-enables taps.
                                isOrgSel = true;
                                // The first list shown in this coroutine fades the screen in.
                                // Later passes find isConnection already false and skip it.
                                if (isConnection)
                                {
                                    FadeManager.FadeIn();
                                    while (FadeManager.IsFade()) yield return null;
                                    isConnection = false;
                                }
                            }
                            PopupManager.ReleasePopup();
                            //団体指定があったら待つ
                            while (isOrgSel)
                                yield return null;
                            
                            //ここまで来たら団体が決まっている

                            isLoginWait = false;   //処理済みの一時停止フラグのリセット
                            isAffSel = false;
                            //選択された団体のみ表示する
                            int orgCode = 0; //団体指定されていない時表示する団体
                            // Filters by the organization chosen in Send2Org, or by the id already
                            // set from the login response. If that id is 0 or less, the first
                            // entry's organization is used. Example: isOrganizationID 0 and entry
                            // 0 in organization 5 gives orgCode 5.
                            if(PlayData.Instance.isOrganizationID > 0)
                            {
                                orgCode = PlayData.Instance.isOrganizationID;
                            }
                            dictAff.Clear();
                            for (int i = 0; i < listCount; i++)
                            {

                                var orgId = PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[i].OrganizationID;
                                var affId = PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[i].affiliationID;
                                var tmiId = PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[i].teachingMaterialsId;

                                if (i == 0 && orgCode == 0)
                                {
                                    orgCode = orgId;
                                }

                                // Keeps the first index for each distinct affiliation id inside
                                // orgCode. Example: entries (org 5, aff 1), (5, 1), (5, 2), (7, 3)
                                // with orgCode 5 give dictAff {0:1, 2:2}.
                                if (orgCode == orgId)
                                {
                                    //最初は無条件登録
                                    if (dictAff.Count == 0)
                                    {
                                        dictAff.Add(i,affId);
                                    }
                                    else
                                    {
                                        //以降は重複のない状態で登録
                                        bool isRegistChecked = false;
                                        foreach (var one in dictAff)
                                        {
                                            if (one.Value == affId)
                                            {
                                                isRegistChecked = true;
                                                break;
                                            }
                                        }
                                            if (!isRegistChecked)
                                            {
                                                dictAff.Add(i, affId);
                                            }
                                    }
                                }
                            }

                            //所属の登録数が2以上だったら
                            if (dictAff.Count > 1)
                            {
                                // With several affiliations, cancel depends on isMultipleOrg.
                                // After an organization choice it removes the rows and clears
                                // isAffSel, so the loop runs again and rebuilds the organization
                                // list. With a single organization it returns to Title.
                                SetTitleType(TitleType.Affiliation);
                                m_cancelButton.onClick.RemoveAllListeners();
                                m_cancelButton.onClick.AddListener(() => {
                                    if(isMultipleOrg)
                                    {
                                        foreach (Transform tr in m_scrollContent.transform)
                                        {
                                            Destroy(tr.gameObject);
                                        }
                                        isAffSel = false;
                                    }
                                    else
                                    {
                                        if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
                                        {
                                            SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                        }
                                        else
                                        {
                                            SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                        }
                                    }
                                });
                                foreach (var btn in dictAff)
                                {
                                    var obj = Instantiate(listButtonPrefab);
                                    obj.transform.SetParent(m_scrollContent, false);
                                    // False marks an affiliation row; tapping it goes to Send2Aff
                                    // with the entry found through the key.
                                    obj.GetComponent<BtCellButtonController>().SetRole2(PlayData.Instance.isOrganizationLoginResponse2.isAffiliations[btn.Key], (data) => Send2Aff(data), false);
                                }
                                isAffSel = true;
                                if (isConnection)
                                {
                                    FadeManager.FadeIn();
                                    while (FadeManager.IsFade()) yield return null;
                                    isConnection = false;
                                }
                            }
                            else if (dictAff.Count == 1)   //登録数が1だったら次へ進む
                            {
                                Debug.Log("団体ID="+PlayData.Instance.isOrganizationID + ", 所属ID="+PlayData.Instance.isAffiliationID);
                                PlayData.Instance.isOrganization = true;
                                SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                                foreach (Transform tr in m_scrollContent.transform)
                                {
                                    Destroy(tr.gameObject);
                                }
                                isAffSel = false;
                                isMultipleGroups = false;  //連続登録のループを抜ける
                            }
                            // Any popup still open, such as the organization confirmation, is
                            // closed before the wait.
                            PopupManager.ReleasePopup();
                            //団体指定があったら待つ
                            while (isAffSel)
                                yield return null;
                            if (isConnection)
                            {
                                FadeManager.FadeIn();
                                while (FadeManager.IsFade()) yield return null;
                                isConnection = false;
                            }
                        }
                    }
                }
                // Covers paths that never showed a list, such as Boot, the network error or
                // Download, so the fade-out started above is always followed by a fade-in here
                // when still pending.
                if (isConnection)
                {
                    FadeManager.FadeIn();
                    while (FadeManager.IsFade()) yield return null;
                    isConnection = false;
                }
            }
        }

        /// <summary>
        /// Loads the server-side settings. If loading fails nothing changes. When the server marks
        /// the mic settings as changed, its boost and voice recognition values replace the local
        /// ones. Otherwise each local value that differs from the server's is sent back as 1 or 0.
        /// Example: local boost on and server off sends SettingMic(1).
        /// </summary>
        IEnumerator SettingLoad()
        {
            yield return isSettingApiData.SettingLoad();

            if (!isSettingApiData.isSuccess)
            {
                yield break;
            }

            if (isSettingApiData.isSettingInfo.isMicSettingChange)
            {
                // The update calls are started with StartCoroutine and not waited on, so
                // SettingLoad can finish before they do.
                StartCoroutine(isSettingApiData.SettingUpdateMicUpdate(0));
                PlayData.Instance.isMicBoostEnabled = isSettingApiData.isSettingInfo.isMicBoost;
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isSettingApiData.isSettingInfo.isVoiceRecognition;
            }
            else
            {
                if (PlayData.Instance.isMicBoostEnabled != isSettingApiData.isSettingInfo.isMicBoost)
                {
                    StartCoroutine(isSettingApiData.SettingMic(PlayData.Instance.isMicBoostEnabled ? 1 : 0));
                }

                if(PlayData.Instance.isVoiceRecognitionSwitchingEnabled != isSettingApiData.isSettingInfo.isVoiceRecognition)
                {
                    StartCoroutine(isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// In general mode it sets bLoginCheck and starts loading Title; in other modes it does
        /// nothing. It ends at once in both cases.
        /// </summary>
        private IEnumerator CoReturnTitle()
        {

            if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
            {
                PlayData.Instance.bLoginCheck = true;
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
            }
            yield break;
        }

        /// <summary>
        /// Set when a row's confirm popup opens, so a second tap cannot open another popup. Each
        /// cancel clears it, and so does each step of the selection loop.
        /// </summary>
        bool isLoginWait = false;
        /// <summary>
        /// isOrgSel and isAffSel hold the Affiliation coroutine in its wait loops until Send2Org or
        /// Send2Aff confirms, or until the affiliation cancel goes back to the organization step.
        /// </summary>
        bool isOrgSel = false;
        bool isAffSel = false;
        bool isMultipleGroups = false;//所属連続登録フラグ
        bool isMultipleOrg = false;//団体複数フラグ

        /// <summary>
        /// Confirms the affiliation chosen from the first login response's list. OK stores its
        /// affiliation, teaching material and font ids, then opens Download; cancel closes the
        /// popup and re-enables taps.
        /// </summary>
        private void Send(AffiliationClass data)
        {

            if (isLoginWait)
            {
                return;
            }

            isLoginWait = true;
            string text = "";
            //フォントIDが-1だったら取得できなかったということなので、デフォルトのフォントにしておく
            if (data.fontId <= -1)
            {
                data.fontId = 0;
            }
            // text stays empty, so only the affiliation name and the start message are shown.
            PopupManager.GetOkCancelPopupSmall(data.affiliationName + "\nGROUP MODE を開始します。" + text,
                okAction: () =>
                {
                    PopupManager.ReleasePopup();
                    PlayData.Instance.isAffiliationID = data.affiliationID;
                    PlayData.Instance.isTeachingMaterialsID = data.teachingMaterialsId;
                    PlayData.Instance.fontID = data.fontId;

                    Debug.Log("PlayData.Instance.fontID:"+data.fontId.ToString());

                    Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID.ToString());
                    PlayData.Instance.isOrganization = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                }
                , cancelAction: () =>
                {
                    PopupManager.ReleasePopup();
                    isLoginWait = false;
                })
            ;
        }
        /// <summary>
        /// Asks the user to confirm the organization. OK stores the entry through Send2Action and
        /// clears isOrgSel, which resumes the Affiliation loop at the affiliation step; cancel only
        /// re-enables taps.
        /// </summary>
        private void Send2Org(OrganizationLoginResponse2.AffiliationClass2 data)
        {

            if (isLoginWait)
            {
                return;
            }

            isLoginWait = true;
            PopupManager.GetOkCancelPopupSmall(data.OrganizationName + "団体でよろしいですか？",
                okAction: () =>
                {
                    Send2Action(data);
                    //所属ID、教材ID、アカウント
                    isOrgSel = false;
                }
                , cancelAction: () =>
                {
                    PopupManager.ReleasePopup();
                    isLoginWait = false;
                })
            ;
        }

        /// <summary>
        /// Final confirmation of an affiliation in the second login flow. OK stores the entry,
        /// opens Download and clears both loop flags, so the Affiliation coroutine leaves its
        /// selection loop.
        /// </summary>
        private void Send2Aff(OrganizationLoginResponse2.AffiliationClass2 data)
        {

            if (isLoginWait)
            {
                return;
            }

            isLoginWait = true;
            string text = "";
            //フォントIDが-1だったら取得できなかったということなので、デフォルトのフォントにしておく
            if (data.fontId <= -1)
            {
                data.fontId = 0;
            }
            PopupManager.GetOkCancelPopupSmall(data.OrganizationName + "\n" + data.affiliationName + "\nGROUP MODE を開始します。" + text,
                okAction: () =>
                {
                    Send2Action(data);

                    PlayData.Instance.isOrganization = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                    //所属決定があった場合
                    isAffSel = false;
                    isMultipleGroups = false;//連続登録のループを抜ける
                }
                , cancelAction: () =>
                {
                    PopupManager.ReleasePopup();
                    isLoginWait = false;
                })
            ;
        }
        /// <summary>
        /// Closes the popup, stores the entry's organization, affiliation, teaching material and
        /// font ids, takes the login id from the stored scan when there is one, and destroys every
        /// row so the next list starts empty.
        /// </summary>
        private void Send2Action(OrganizationLoginResponse2.AffiliationClass2 data)
        {
            PopupManager.ReleasePopup();

            PlayData.Instance.isOrganizationID = data.OrganizationID;
            PlayData.Instance.isAffiliationID = data.affiliationID;
            PlayData.Instance.isTeachingMaterialsID = data.teachingMaterialsId;
            PlayData.Instance.fontID = data.fontId;

            Debug.Log("フォントID＝" + data.fontId.ToString());
            Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID.ToString());

            if (PlayData.Instance.isQRReaderControllerReadResult != null)
            {
                PlayData.Instance.LoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
            }

            // Destroy runs at the end of the frame, so the rows are gone before the Affiliation
            // loop builds the next list on a later frame.
            foreach (Transform tr in m_scrollContent.transform)
            {
                Destroy(tr.gameObject);
            }
        }

        /// <summary>
        /// Logs in again with the ID and password saved for later in PlayData; used by the
        /// dedicated-terminal confirmation button.
        /// </summary>
        private IEnumerator AccountLogin()
        {
            yield return WebApiManager.Instance.AccountLogin_IDPW(PlayData.Instance.saveForLater_ID, PlayData.Instance.saveForLater_PW);
        }

        /// <summary>
        /// Logs in with scanned QR data. isShowTerm is passed through to the login call;
        /// CheckQRCode calls this for shared QR codes without setting it, so it is false there.
        /// </summary>
        private IEnumerator AccountLogin(string organizationCode, string loginId, bool isShowTerm = false)
        {
            yield return WebApiManager.Instance.AccountLogin_QR(organizationCode, loginId, isShowTerm);
        }

        /// <summary>
        /// Two-step terms flow. The first popup's OK opens the terms popup filled with the current
        /// terms text, whose OK sends the agreement through CheckAuthAgree and whose cancel returns
        /// to Title. Both popups are created under the object named uGuiCanvas.
        /// </summary>
        private void ShowTeam()
        {
            var popup = ResourceAccessor.GetPrefab("solvitra_registconfirm_popup", GameObject.Find("uGuiCanvas").transform);
            popup.GetComponent<Solvitra_PopupController>().DataRepair(
                bodyText: null, okAction: () => {

                    var popup2 = ResourceAccessor.GetPrefab(OrganizationregistconfirmName, GameObject.Find("uGuiCanvas").transform);
                    popup2.GetComponent<Solvitra_OrganizationRegistConfirm>().DataRepair(DataManager.Instance.GetTermsStrings(),
                        okAction: () => {
                            StartCoroutine(CheckAuthAgree());
                        }, 
                        cancelAction: () => SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading));
                });
        }

        /// <summary>
        /// Records agreement to the server's current terms version. Both callbacks are empty, so
        /// the next scene opens whether or not the request succeeded. The school flag is copied
        /// from the account login response, and the next scene is the registration scene while
        /// registering, otherwise Home.
        /// </summary>
        public IEnumerator CheckAuthAgree()
        {
            yield return WebApiManager.Instance.AuthAgree(AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer,
                (AuthAgreeResponse res, ApiConnection api) => { },
                (Error error) => { });
            if (PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
            {
                PlayData.Instance.isGeneralMode = true;
            }

            PlayData.Instance.IsSolvitraFlag = PlayData.Instance.accountLoginResponseData.isSchool;
            SceneChanger.LoadScene(PlayData.Instance.bRegistrationScene ? 
                // 団体端末情報登録_団体登録へ
                SceneChanger.Scene.OrganizationRegist              
                : SceneChanger.Scene.Home, 
                SceneChanger.TransType.Loading);
        }
    }
}
