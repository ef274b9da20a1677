/*
 * Runs the support popup on the title screen. Start finds six buttons by their hierarchy path,
 * attaches click handlers based on the stored organization code and the platform, and then plays
 * an idle animation once the layout runtime is ready. Each handler plays a sound, then either
 * opens a PopupManager dialog or starts a coroutine that calls the web API and writes to the
 * PlayData singleton. Data repair deletes files from the cache folder, while organization reset
 * and account deletion clear login and purchase fields and reload the Boot scene. Subscription
 * cancel runs a chain of checks and then instantiates one of the serialized popups. Call Setup
 * with a close callback before the close button can be used, because CloseButton_OnClick invokes
 * that callback directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;
using Project.Home;
using static Project.Common.DataManager;
using static Project.Common.PlayData;
using static Project.Common.WebApiManager;
using UnityEngine.Events;
using BestHTTP.SecureProtocol.Org.BouncyCastle.Ocsp;
using System;
using System.IO;

namespace Project.Title
{
    /// <summary>
    /// OptionSetting overrides the base hook to add the dimming layer; Start and UpdateLoad run
    /// later through Unity's normal lifecycle.
    /// </summary>
    public class SupportStart : PrefabObjectBase
    {
        /// <summary>
        /// Popup prefabs assigned in the inspector. The subscription flow and its helpers
        /// instantiate some of them and parent each one to the object named uGuiCanvas.
        /// </summary>
        [SerializeField]
        public GameObject m_dataRepairpPopup;
        [SerializeField]
        public GameObject m_inquiryPopup;
        [SerializeField]
        public GameObject m_orgAccountResetPopup;
        [SerializeField]
        public GameObject m_PurchaseCheckPopup;
        [SerializeField]
        public GameObject m_PurchaseCheckPopup_Restore;
        [SerializeField]
        public GameObject m_PurchaseNotExpirePopup;
        [SerializeField]
        public GameObject m_PurchaseNotExpirePopup_Restore;
        [SerializeField]
        public GameObject m_PurchaseCheck_NoPremium;
        [SerializeField]
        public GameObject m_SubscribedAccountErrorDialog;
        [SerializeField]
        public GameObject m_PurchaseCheck_Org;


        /// <summary>
        /// Inquiry form background and input. InquiryButton_OnClick activates only the ones that
        /// are assigned.
        /// </summary>
        [SerializeField]
        public GameObject m_inquiryNewBg;
        [SerializeField]
        public GameObject m_inquiryNewInput;

        //アカウント削除文
        private string ACCOUNT_SUCSESS_DELETE_LOG = "アカウントを削除しました";
        /// <summary>
        /// DeleteError shows this failure text in the small OK popup, and DeleteCompate shows the
        /// success text above.
        /// </summary>
        private string ACCOUNT_FAILURE_DELETE_LOG = "アカウントの削除に失敗しました";


        /// <summary>
        /// Button references are resolved by path in Start, so they stay null until Start has run.
        /// </summary>
        LayoutUGUIButton m_dataRepairButton;
        LayoutUGUIButton m_inquiryButton;
        LayoutUGUIButton m_orgAccountResetButton;
        LayoutUGUIButton m_accountDeleteButton;
        LayoutUGUIButton m_subscriptionCancelButton;
        LayoutUGUIButton m_closeButton;
        /// <summary>
        /// Set by Setup and invoked first thing in CloseButton_OnClick.
        /// </summary>
        UnityAction m_closeAction;
        /// <summary>
        /// Fetched in UpdateLoad and read again by CloseButton_OnClick to play the exit animation.
        /// </summary>
        LayoutUGUIRuntime m_runtime;

        private DateTime? _expireTime = null;
        private bool _isCheck = false;

        /// <summary>
        /// After the base setup, adds a full-screen black image at 0.5 alpha so everything behind
        /// this popup is dimmed.
        /// </summary>
        public override void OptionSetting()
        {
            base.OptionSetting();
            //ブラックフィルター
            GameObject baseLayer = new GameObject();
            baseLayer.SetParent(gameObject, false);
            // Becoming the first sibling makes uGUI draw the filter before, and therefore under,
            // the rest of the popup content.
            baseLayer.transform.SetAsFirstSibling();
            baseLayer.name = "blackFilter";
            baseLayer.AddComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            RectTransform baseLayerRect = baseLayer.GetComponent<RectTransform>();
            // Anchors at 0,0 and 1,1 with zero offsets make the rect exactly match the parent's
            // size.
            baseLayerRect.anchorMin = new Vector2(0.0f, 0.0f);
            baseLayerRect.anchorMax = new Vector2(1.0f, 1.0f);
            baseLayerRect.offsetMin = new Vector2(0.0f, 0.0f);
            baseLayerRect.offsetMax = new Vector2(0.0f, 0.0f);
        }

        void Start()
        {
            // Each path must match the prefab hierarchy exactly. Transform.Find returns null for a
            // missing path, and the chained GetComponent call would then throw.
            m_dataRepairButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_p_s_00 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_inquiryButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_p_s_01 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_orgAccountResetButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_p_s_02 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_closeButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_close (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_accountDeleteButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_p_s_03 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_subscriptionCancelButton = this.gameObject.transform.Find("scroll_popup_support (AbsoluteLayout)/bt_p_s_04 (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();


            m_dataRepairButton.onClick.AddListener(DataRepairButton_OnClick);
            m_inquiryButton.onClick.AddListener(InquiryButton_OnClick);
            m_closeButton.onClick.AddListener(CloseButton_OnClick);
            // Organization reset is clickable only when an organization code is stored. Otherwise
            // every listener is removed so a click does nothing, and SetValid gets false as its
            // second argument instead of true.
            if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
            {
                m_orgAccountResetButton.SetValid(true, false);
                m_orgAccountResetButton.onClick.RemoveAllListeners();
            }
            else
            {
                m_orgAccountResetButton.SetValid(true, true);
                m_orgAccountResetButton.onClick.AddListener(OrgAccountResetButton_OnClick);
            }

            // On Chromebook the subscription-cancel and account-delete buttons get no listeners
            // and are passed false through SetValid.
            if(!PlayData.IsChromeBook())
            {
                m_subscriptionCancelButton.onClick.AddListener(SubscriptionCancelButton_OnClick);
                m_accountDeleteButton.onClick.AddListener(AccountDeleteButton_OnClick);
            }
            else
            {
                m_subscriptionCancelButton.SetValid(false);
                m_accountDeleteButton.SetValid(false);
            }
            // Starts the idle animation in a coroutine, because the layout runtime may not be
            // ready during Start.
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// Waits at most one frame for the runtime: this is an if, not a loop. It then starts the
        /// st_wait_k01 to st_stop animation on every top-level AbsoluteLayout view.
        /// </summary>
        private IEnumerator UpdateLoad()
        {
            this.m_runtime = this.GetComponent<LayoutUGUIRuntime>();
            if (!this.m_runtime.IsReady)
                yield return null;

            // Only direct children of the layout root are checked, and views that are not
            // AbsoluteLayout are skipped.
            var root = this.m_runtime.Layout.Root;
            for (var i = 0; i < root.viewCount; i++)
            {
                var view = root[i];
                if (view is AbsoluteLayout)
                    view.StartAnimGoStop("st_wait_k01", "st_stop");
            }
        }

        /// <summary>
        /// Stores the callback that CloseButton_OnClick invokes; a later call replaces an earlier
        /// one.
        /// </summary>
        public void Setup(UnityAction closeAction)
        {
            m_closeAction = closeAction;
        }

        //データ修復
        private void DataRepairButton_OnClick()
        {
            // Opens the middle data-repair popup. Confirming starts OKButtonCoroutine, and
            // cancelling only releases the popup.
            Debug.Log("データ修復押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            //データ修復ポップアップ表示
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().DataRepairPopup(() =>
            {
                StartCoroutine(OKButtonCoroutine());
            }, () =>
            {
                PopupManager.ReleasePopupM();
            });
        }

        /// <summary>
        /// Releases the middle popup only after CacheClear has finished, so the completion popup
        /// opened inside CacheClear is already up when the repair popup goes away.
        /// </summary>
        private IEnumerator OKButtonCoroutine()
        {
            yield return CacheClear();
            PopupManager.ReleasePopupM();           //最後に削除
        }

        /// <summary>
        /// Deletes every file directly inside the cache path. Subfolders are untouched because
        /// GetFiles is not recursive. If the folder does not exist it returns early and no
        /// completion popup appears.
        /// </summary>
        private IEnumerator CacheClear()
        {
            Debug.Log("キャッシュクリア");
            //キャッシュパスを取得
            string tmpCachePath = FileUtil.GetCachePath();
            if (!Directory.Exists(tmpCachePath))
            {
                yield break;
            }

            foreach (var item in Directory.GetFiles(tmpCachePath))
            {
                // Resetting attributes to Normal clears a read-only flag that would otherwise make
                // File.Delete throw.
                File.SetAttributes(item, FileAttributes.Normal);
                File.Delete(item);
            }
            // Shown only after the loop has deleted all files without an exception.
            PopupManager.GetOkPopupSmall("データ修復が完了しました");
        }

        //お問い合わせ
        private void InquiryButton_OnClick()
        {
            // Shows the inquiry input and its background, then registers an event on the
            // background's CommonBgController that hides both again.
            Debug.Log("お問い合わせ押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            //一時的にお問い合わせフォームを表示
            if (m_inquiryNewInput != null)
            {
                m_inquiryNewInput.SetActive(true);
            }
            if (m_inquiryNewBg != null)
            {
                m_inquiryNewBg.SetActive(true);
                // isWait is captured by the closure, so within one click's registration the hide
                // runs only the first time the event fires.
                bool isWait = false;
                m_inquiryNewBg.GetComponent<CommonBgController>().SetEvent(() =>
                {
                    if (!isWait)
                    {
                        isWait = true;
                        m_inquiryNewInput.SetActive(false);
                        m_inquiryNewBg.SetActive(false);
                    }
                });
            }
        }

        //団体アカウントリセット
        private void OrgAccountResetButton_OnClick()
        {
            // Confirming the reset popup starts DeleteQRCode with the organization code and login
            // id as they are at that moment; cancelling only releases the popup.
            Debug.Log("団体アカウントリセット押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            //団体アカウントのリセットポップアップ表示
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OrgAccountResetPopup(() =>
            {
                StartCoroutine(DeleteQRCode(PlayData.Instance.OrganizationCode, PlayData.Instance.LoginId));
            }, () =>
            {
                PopupManager.ReleasePopupM();
            });
        }

        //団体QRコード登録削除API
        public IEnumerator DeleteQRCode(string organizationCode, string loginId)
        {
            // Calls OrganizationDeleteNotify with the app version, data version and push token.
            // The success and error callbacks only store their arguments in locals, which are
            // inspected after the yield returns.
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;

            int appVer = GetAppVersion();
            int dataVersion = PlayData.Instance.DataVersion;
            string gcmRegistId = GetPushToken();

            OrganizationDeleteNotifyResponse webApiManagerRespons = null;

            yield return WebApiManager.Instance.OrganizationDeleteNotify(organizationCode, loginId, appVer, dataVersion, gcmRegistId,
                        (OrganizationDeleteNotifyResponse res, ApiConnection apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (Error error) =>
                        {
                            webApiManagerError = error;
                        });
            // Any error sends the player to the Title scene with PlayData left unchanged.
            if (webApiManagerError != null)
            {
                //通信失敗。タイトル画面へ遷移
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);

            }
            else
            {
                // On success, clears the organization, login, user and IAP fields, sets isStoreNo
                // to 1, clears the QR login id, resets the network-mode flag and sets the account
                // type to None.
                PlayData.Instance.OrganizationCode = "";
                if (string.IsNullOrEmpty(PlayData.Instance.LoginId))
                {
                    PlayData.Instance.LoginStatus = false;
                }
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

                //団体に加入している場合、団体で使用するネットワークモード制御フラグを false 作品一覧に制御フラグを戻す
                PlayData.Instance.GeneralModeControlFlag = false;
                PlayData.Instance.IsLoginAccountType = LoginAccountType.None.ToString();

                //リセット完了ポップアップを表示
                PopupManager.GetOkPopupSmall("団体アカウントのリセットを行いました", () =>
                {
                    // Dismissing the confirmation releases the popup and reloads the Boot scene,
                    // so startup runs again with the cleared data.
                    PopupManager.ReleasePopup();
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                });
            }
            yield return null;
        }

        //閉じる
        private void CloseButton_OnClick()
        {
            // Invokes the close callback, plays go_out to st_out on each top-level AbsoluteLayout
            // and destroys this object after 0.1 seconds, which lets the exit animation begin
            // before removal.
            Debug.Log("閉じる押下");
            m_closeAction.Invoke();
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            var root = m_runtime.Layout.Root;
            for (var i = 0; i < root.viewCount; i++)
            {
                var view = root[i];
                if (view is AbsoluteLayout)
                    view.StartAnimGoStop("go_out", "st_out");
            }
            GameObject.Destroy(this.gameObject, 0.1f);
        }

        //アカウント削除
        public void AccountDeleteButton_OnClick()
        {
            Debug.Log("アカウント削除押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The account type decision needs a server round trip, so it runs as a coroutine.
            StartCoroutine(AccountDeleteButtonExe());
        }
        /// <summary>
        /// Chooses one of four popups. The no-account popup appears when both organization and user
        /// codes are empty or when ContinueCheck reports false. Dedicated and shared-no-personal
        /// types get one organization notice, the two shared-personal types get another, and any
        /// other type enters the general flow.
        /// </summary>
        private IEnumerator AccountDeleteButtonExe()
        {

            if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) &&
            string.IsNullOrEmpty(PlayData.Instance.UserCode))
            {
                //アカウント無し
                Debug.Log("アカウント無し");
                AccountDeletePopup_NoAccount();
                yield break;
            }

            //継続課金状態確認
            bool continueResult = false;

            // ContinueCheck reports through a callback, so the result is copied into a local and
            // read after the yield.
            yield return ContinueCheck(x =>
            {
                continueResult = x;
            });

            if (continueResult == false)
            {
                //アカウント無し
                Debug.Log("アカウント無し");
                AccountDeletePopup_NoAccount();
                yield break;
            }
            else if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalNoPersonal.ToString() ||
                PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.DedicatedTerminal.ToString())//団体(個人認識なし)
            {
                //団体(個人認識なし)
                Debug.Log("団体（個人認識なし・共有）");
                // The dedicated and shared popups both show the Organization_Personal contract
                // text, and their OK button only releases the popup.
                AccountDeletePopup_Dedicated();
                yield break;
            }
            else if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonal.ToString() ||
            PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())//団体（共有）
            {
                Debug.Log("団体（個人認識有り）");
                AccountDeletePopup_Shared();
                yield break;
            }
            else
            {
                Debug.Log("一般");
                // The general flow is started as a separate coroutine rather than awaited, so this
                // coroutine ends right away.
                StartCoroutine(AccountDeletePopup_General());
            }

            yield break;
        }

        //サブスクリプション解約
        public void SubscriptionCancelButton_OnClick()
        {
            Debug.Log("サブスクリプション解約押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(SubscriptionCancelButtonExe());
        }

        /// <summary>
        /// Checks run in this order: account codes, account type, network reachability, asset
        /// bundle load, IAP text presence, ContinueCheck, IAPCheck, then IAP initialization if
        /// needed. The first step that fails either shows its popup or simply stops.
        /// </summary>
        private IEnumerator SubscriptionCancelButtonExe()
        {
            // The connection indicator created here is released only in the first no-account
            // branch below.
            FadeManager.CreateConnectObject();

            if (string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) &&
            string.IsNullOrEmpty(PlayData.Instance.UserCode))
            {
                //アカウント無し
                Debug.Log("アカウント無し");
                FadeManager.ReleaseConnectObject();
                SubscriptionCancelPopup_NoAccount();
                yield break;
            }

            // Any account type other than General and None counts as an organization account and
            // gets the organization popup.
            if (PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.General.ToString())
            {
                if (PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.None.ToString())
                {
                    //団体アカウント
                    Debug.Log("団体アカウント");
                    SubscriptionOrgPopup();
                    yield break;
                }
            }

            //機内モードOFF
            if (!WebApiManager.Instance.IsNetworkReachable())
            {
                //ポップアップの中で呼び出している機内モードチェック関数が使用できない。
                yield break;
            }

            //AssetBundle初期化実行
            AssetBundleManager.Instance.Initialize();

            //バンドル読み込み確認
            while (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.Success)
            {
                // Polls once per frame until the bundle status is Success. A Fail status ends the
                // flow without any popup.
                if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
                {
                    yield break;
                }
                yield return null;
            }

            // Missing IAP text gets the same dialog as a missing account.
            if (!DataManager.Instance.IsExistIAPText())
            {
                //バンドル無し
                Debug.Log("バンドル無し");
                SubscriptionCancelPopup_NoAccount();
                yield break;
            }

            //継続課金状態確認
            bool continueResult = false;

            yield return ContinueCheck(x =>
            {
                continueResult = x;
            });

            // A false ContinueCheck result, including any API error, also leads to the no-account
            // dialog.
            if (continueResult == false)
            {
                //アカウント無し
                Debug.Log("アカウント無し");
                SubscriptionCancelPopup_NoAccount();
                yield break;
            }

            // IAPCheck also reports through a callback, so its result is read after the yield.
            bool isIapCheckSuccess = false;

            yield return IAPManager.Instance.IAPCheck(x =>
            {
                isIapCheckSuccess = x;
            });

            FadeManager.CreateConnectObject();
            // A failed IAP check shows the localized network error, and OK reloads the Boot scene.
            if (!isIapCheckSuccess)
            {
                //エラー
                ApiPopupController.Instance.ShowOkPopup(LanguageTextManager.Instance.GetString(MultilingualString.StringType.error_network),
                    () =>
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                    }, true);
                yield break;
            }

            GameObject popup = new GameObject();
            // With no active purchase recorded in PlayData, the no-premium popup is shown and the
            // flow ends.
            if (!PlayData.Instance.isIAP)
            {
                //非課金
                popup = Instantiate(m_PurchaseCheck_NoPremium);
                popup.SetParent(GameObject.Find("uGuiCanvas"), false);
                yield break;
            }

            // IAP is initialized only while isIAPInitRun is false. The flag is set once the status
            // reaches Initialize, so later runs skip this block until PlayData clears it. An
            // InitializeError status ends the flow with the network error popup.
            if (!PlayData.Instance.isIAPInitRun)
            {
                //IAP初期化実行
                IAPManager.Instance.StartInit();

                do
                {
                    // Yields before the first status check, so StartInit always gets at least one
                    // frame.
                    yield return null;
                    if (IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.InitializeError)
                    {
                        //エラー
                        ApiPopupController.Instance.ShowOkPopup(LanguageTextManager.Instance.GetString(MultilingualString.StringType.error_network),
                            () =>
                            {
                                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                            }, true);
                        yield break;
                    }
                }
                while (IAPManager.Instance.isIPAStatus != IAPManager.IPAStatus.Initialize);
                PlayData.Instance.isIAPInitRun = true;
            }
            //有効期限の有無に関わらず、有課金は自動更新解約。
            if (PlayData.Instance.m_dateIapExpire != null)
            {
                // A stored expiry date selects the purchase-check popup and a null one selects the
                // not-expire popup. Both cases are active purchases, so either way cancellation
                // continues there.
                popup = Instantiate(m_PurchaseCheckPopup);
            }
            else
            {
                popup = Instantiate(m_PurchaseNotExpirePopup);
            }

            popup.SetParent(GameObject.Find("uGuiCanvas"), false);
        }

        /// <summary>
        /// Used for a missing account, missing IAP text and a false continue check.
        /// </summary>
        private void SubscriptionCancelPopup_NoAccount()
        {
            GameObject popup = Instantiate(m_SubscribedAccountErrorDialog);
            popup.SetParent(GameObject.Find("uGuiCanvas"), false);
        }

        /// <summary>
        /// Shown for every account type other than General and None.
        /// </summary>
        private void SubscriptionOrgPopup()
        {
            GameObject popup = Instantiate(m_PurchaseCheck_Org);
            popup.SetParent(GameObject.Find("uGuiCanvas"), false);
        }

        //継続課金状態確認
        public static IEnumerator ContinueCheck(Action<bool> isContinueOk)
        {
            // Calls AuthContinue with the stored login id and an empty push token. It reports true
            // only when a response arrives with continuePoint equal to 0, so continuePoint 0 gives
            // true and 1 gives false. No response, as after an error, reports false.
            AuthContinueResponse webApiManagerRespons = null;
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;
            string loginCode = PlayData.Instance.LoginId;
            int appVer = GetAppVersion();
            int dataVer = PlayData.Instance.DataVersion;
            // The push token is left empty here, unlike DeleteQRCode, which sends GetPushToken.
            string gcmRegistId = "";


            yield return WebApiManager.Instance.AuthContinue(loginCode, appVer, dataVer, gcmRegistId,
                        (AuthContinueResponse res, ApiConnection apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (Error error) =>
                        {
                            webApiManagerError = error;
                        });
            // The response is checked instead of the error, so any call that yields no response is
            // reported as false.
            if (webApiManagerRespons != null)
            {
                isContinueOk(webApiManagerRespons.continuePoint == 0);
                yield break;
            }
            else
            {
                isContinueOk(false);
            }
        }

        /// <summary>
        /// Runs IAPCheck, and on failure shows the network error and reloads Boot. With no purchase
        /// it asks for confirmation using the General contract text, and Yes leads to
        /// AccountDeleteConfirm. With a purchase it waits for the asset bundle and starts IAP
        /// initialization, without opening a popup here.
        /// </summary>
        IEnumerator AccountDeletePopup_General()
        {
            bool isIapCheckSuccess = false;

            yield return IAPManager.Instance.IAPCheck(x =>
            {
                isIapCheckSuccess = x;
            });

            // Creates the connection indicator after the check. Only the no-purchase branch below
            // releases it.
            FadeManager.CreateConnectObject();
            if (!isIapCheckSuccess)
            {
                ApiPopupController.Instance.ShowOkPopup(LanguageTextManager.Instance.GetString(MultilingualString.StringType.error_network),
                    () =>
                    {
                        SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                    }, true);
                yield break;
            }

            //非課金端末
            if (!PlayData.Instance.isIAP)
            {
                // Releases the connection indicator before the Yes/No popup so the user can
                // interact with it.
                FadeManager.ReleaseConnectObject();
                Debug.Log("非課金時OkPopup");
                PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().YesNoPopup(PopupM_Controller.TitleType.Support, GetContractText(ContractType.General), () => { AccountDeleteConfirm(); }, () =>
                {
                    PopupManager.ReleasePopupM();
                });

                yield break;
            }

            //AssetBundle初期化実行
            AssetBundleManager.Instance.Initialize();

            //バンドル読み込み確認
            while (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.Success)
            {
                // A Fail status ends the general flow without any popup.
                if (AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Fail)
                {
                    yield break;
                }
                yield return null;
            }

            Debug.Log("isStatus:" + AssetBundleManager.Instance.isStatus);
            //IAP初期化実行
            IAPManager.Instance.StartInit();

            // StartInit is not awaited, and this coroutine ends immediately after calling it.
            yield break;
        }

        //団体（共有）
        private void AccountDeletePopup_Shared()
        {
            // OK only releases the popup. Organization accounts are never deleted from this
            // screen.
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support, () => { PopupManager.ReleasePopup(); }, GetContractText(ContractType.Organization_Personal), false);
        }

        //団体(個人認識なし)
        private void AccountDeletePopup_Dedicated()
        {
            // Same text and behaviour as AccountDeletePopup_Shared.
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support, () => { PopupManager.ReleasePopup(); }, GetContractText(ContractType.Organization_Personal), false);
        }

        //アカウント無し
        private void AccountDeletePopup_NoAccount()
        {
            // Shows the Null_Account contract text, and OK only releases the popup.
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support, () => { PopupManager.ReleasePopup(); }, GetContractText(ContractType.Null_Account), false);
        }

        /// <summary>
        /// Loads the contract-cancel asset for the given type from DataManager, logs its text and
        /// returns it. Substring(0) yields the full text.
        /// </summary>
        private string GetContractText(ContractType contractType)
        {
            string text = DataManager.Instance.GetContractCancel(contractType).text;
            Debug.Log(text.Substring(0));
            return text.Substring(0);
        }

        /// <summary>
        /// Second confirmation step. It closes the first middle popup and asks again with the
        /// General_Premium_Confirm text, and Yes calls AccountDelete.
        /// </summary>
        private void AccountDeleteConfirm()
        {
            PopupManager.ReleasePopupM();
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().YesNoPopup(PopupM_Controller.TitleType.Support, GetContractText(ContractType.General_Premium_Confirm), () => { AccountDelete(); }, () =>
            {
                PopupManager.ReleasePopupM();
            });
        }

        /// <summary>
        /// Releases the small popup, then runs AccountDeleteApi with DeleteCompate as the success
        /// callback and DeleteError as the failure callback.
        /// </summary>
        private void AccountDelete()
        {
            Debug.Log("UserCode:" + PlayData.Instance.UserCode);
            PopupManager.ReleasePopupS();
            StartCoroutine(WebApiManager.Instance.AccountDeleteApi(DeleteCompate, DeleteError));
        }

        /// <summary>
        /// Clears the account type, network-mode flag, login, user, organization and IAP fields in
        /// PlayData. It then shows the success message, and OK reloads the Boot scene.
        /// </summary>
        private void DeleteCompate()
        {
            //団体に加入している場合、団体で使用するネットワークモード制御フラグを false 作品一覧に制御フラグを戻す
            PlayData.Instance.GeneralModeControlFlag = false;
            PlayData.Instance.IsLoginAccountType = LoginAccountType.None.ToString();
            PlayData.Instance.LoginId = "";
            PlayData.Instance.LoginStatus = false;
            PlayData.Instance.UserCode = "";
            PlayData.Instance.OrganizationCode = "";
            PlayData.Instance.isIAP = false;
            PlayData.Instance.isIAPInitRun = false;
            PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
            PlayData.Instance.isIAPSignature = "";
            PlayData.Instance.isIAPPayload = "";

            //タイトルへ飛ぶ
            PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, ACCOUNT_SUCSESS_DELETE_LOG, () => { PopupManager.ReleasePopup(); SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base); }, false);

        }

        /// <summary>
        /// Logs the error code and message, shows the failure message and reloads Boot on OK,
        /// leaving PlayData unchanged.
        /// </summary>
        private void DeleteError(WebApiManager.Error _error)
        {
            Debug.LogError(_error.errorCode + ":" + _error.errorMessage);
            PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, ACCOUNT_FAILURE_DELETE_LOG, () => { PopupManager.ReleasePopup(); SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base); }, false);
        }
    }

}
