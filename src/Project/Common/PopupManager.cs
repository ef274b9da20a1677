/*
 * Creates and removes the game's uGUI popups. Each popup is identified by a prefab key string. The
 * key goes to ResourceAccessor.GetPrefab when the popup is made and to ResourceAccessor.PopupClear
 * or ResourceAccessor.Exist when it is removed or looked up, so a getter and its release method
 * must use exactly the same key. Every new popup is made through GetPopup, which picks the parent,
 * moves the object to the front and turns the EventSystem on. Some getters then fetch a controller
 * component from the new object and hand it data or button callbacks; buttons given no callback
 * fall back to ReleasePopup, which clears a fixed list of keys at once. Error popups are held in
 * one static field so that repeated errors reuse one object, and the Solvitra check in
 * ShowErrorPopup decides which error prefab is used.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using UnityEngine.EventSystems;

namespace Project.Common
{
    /// <summary>
    /// ポップアップ管理クラス
    /// </summary>
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the one error popup shared by GetErrorPopup, GetErrorDownloadPopup,
        /// GetPopupErrorSmall and GetPopupErrorLarge. Whichever of them runs first while it is null
        /// decides which prefab fills it, and the others then return that same object until a
        /// release sets it back to null; only GetErrorPopup and GetErrorDownloadPopup put a new
        /// popup in place of a Solvitra error popup held there.
        /// </summary>
        private static GameObject m_errorPopupObj;

        // 生成する親
        static Transform GetParentTran()
        {
            // GameObject.Find searches by name among active objects only, so an active object
            // named uGuiCanvas must exist. If it doesn't, Find returns null and reading .transform
            // throws. The search runs again on every call that gives no parent.
            return GameObject.Find("uGuiCanvas").transform;
        }

        // EventSystem有効にする
        static void EventSystemEnable()
        {
            // Popup buttons receive clicks only through an enabled EventSystem, so this turns the
            // one found back on in case it is disabled. FindObjectOfType returns null when the
            // scene has none, and the next line then throws.
            EventSystem eventScript = FindObjectOfType<EventSystem>();
            eventScript.enabled = true;
        }

        // ポップアップの取得(汎用)
        static GameObject GetPopup(string key, Transform parentTran = null)
        {
            // A null parent means the shared canvas; a caller that passes its own parent gets the
            // popup nested under that object instead.
            if (parentTran == null)
            {
                parentTran = GetParentTran();
            }

            // The key given here is the same one the release methods later pass to PopupClear and
            // IsExistPopUp passes to Exist, so changing it in one place needs the same change in
            // the others.
            GameObject popupObj = ResourceAccessor.GetPrefab(key, parentTran);

            if (popupObj != null)
            {
                // In uGUI the last sibling is drawn last, so the new popup sits above the parent's
                // other children, including popups opened before it.
                popupObj.transform.SetAsLastSibling();
            }

            // This runs even when GetPrefab gave null, and that null is returned to the caller as
            // it is.
            EventSystemEnable();

            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : root_popup_s_layout_root
        /// </summary>
        public static GameObject GetPopupSmall(Transform parentTran = null)
        {
            // GetErrorPopup and both small-popup helpers below also create their popups through
            // this method, so all of them share this key and ReleasePopupS.
            return GetPopup("root_popup_s_layout_root", parentTran);
        }

        // ログイン
        /// <summary>
        /// ポップアップ取得 : ログイン : LoginPopup
        /// </summary>
        public static GameObject GetLoginPopup(Transform parentTran = null)
        {
            // No release method in this class passes LoginPopup, so ReleasePopup leaves it in
            // place and IsExistPopUp does not report it.
            return GetPopup("LoginPopup", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : ログイン : solvitra_PW_forgotl_popup
        /// </summary>
        public static GameObject GetSolvitra_PW_FrogetPopUp(Transform parentTran = null)
        {
            // The key is spelled solvitra_PW_forgotl_popup and must match the prefab as written;
            // no release method here clears it.
            return GetPopup("solvitra_PW_forgotl_popup", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : ログイン : changeAccount_popup
        /// </summary>
        public static GameObject GetChangeAccountPopUp(Transform parentTran = null)
        {
            // Like the login popup, changeAccount_popup has no release method in this class.
            return GetPopup("changeAccount_popup", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : root_popup_s_Download_layout_root
        /// </summary>
        public static GameObject GetDownloadPopupSmall(Transform parentTran = null)
        {
            // This key is cleared only through ReleaseErrorDownloadPopup, which acts only while
            // the shared error field is set, and IsExistPopUp does not check it.
            return GetPopup("root_popup_s_Download_layout_root", parentTran);
        }

        /// <summary>
        /// ポップアップ取得(OK表示のみ)
        /// </summary>
        /// <param name="message">ポップアップに表示するメッセージ</param>
        /// <param name="okAction">アクションを付けることができます</param>
        public static void GetOkPopupSmall(string message, UnityEngine.Events.UnityAction okAction = null)
        {
            // An Empty title and the Normal info level give a plain notice, in contrast with the
            // Error title and level that ShowErrorPopup uses.
            PopupS_Controller.TitleType titleType = PopupS_Controller.TitleType.Empty;
            PopupS_Controller.InfoLevel infoType = PopupS_Controller.InfoLevel.Normal;

            GameObject popupObj = GetPopupSmall();
            // GetComponent returns null if the small prefab has no PopupS_Controller, and the
            // OkPopup call below would then throw.
            PopupS_Controller popupCtrl = popupObj.GetComponent<PopupS_Controller>();

            // Without an okAction the OK button runs ReleasePopup, which clears every popup in its
            // list, not only this one. When an okAction is given, ReleasePopup is not attached
            // here at all.
            popupCtrl.OkPopup(
                titleType,
                infoType,
                message,
                (okAction != null) ? okAction : ReleasePopup);
        }

        /// <summary>
        /// ポップアップ取得(OK, Cancel表示)
        /// </summary>
        /// <param name="message">ポップアップに表示するメッセージ</param>
        /// <param name="okAction">アクションを付けることができます</param>
        /// <param name="cancelAction">アクションを付けることができます</param>
        public static void GetOkCancelPopupSmall(string message, UnityEngine.Events.UnityAction okAction,UnityEngine.Events.UnityAction cancelAction)
        {
            PopupS_Controller.TitleType titleType = PopupS_Controller.TitleType.Empty;
            PopupS_Controller.InfoLevel infoType = PopupS_Controller.InfoLevel.Normal;

            GameObject popupObj = GetPopupSmall();
            PopupS_Controller popupCtrl = popupObj.GetComponent<PopupS_Controller>();

            // Each button falls back to ReleasePopup on its own. For example, with okAction set
            // and cancelAction null, OK runs okAction and Cancel runs ReleasePopup.
            popupCtrl.OkCancelPopup(
                titleType,
                infoType,
                message,
                (okAction != null) ? okAction : ReleasePopup,
                (cancelAction != null) ? cancelAction : ReleasePopup
                );
        }

        /// <summary>
        /// ポップアップ取得 : root_popup_m_layout_root
        /// 汎用ボタン２の中ポップアップ
        /// </summary>
        public static GameObject GetPopupMiddle(Transform parentTran = null)
        {
            // ShowConnectRetryPopup also creates its popup through this key, and ReleasePopupM
            // clears it.
            return GetPopup("root_popup_m_layout_root", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : root_popup_l_layout_root
        /// </summary>
        public static GameObject GetPopupLarge(Transform parentTran = null)
        {
            // ReleasePopupL passes the same key.
            return GetPopup("root_popup_l_layout_root", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : root_popup_num_layout_root
        /// あめを売るときの数字を入力する画面
        /// </summary>
        public static GameObject GetPopupNum(Item item, UnityEngine.Events.UnityAction<int> sellAction, Transform parentTran = null)
        {
            // The popup is created first and then filled through PopupNum.SellSetup. The sell
            // callback is passed on unchanged, and the int it later receives comes from PopupNum.
            GameObject popupObj = GetPopup("root_popup_num_layout_root", parentTran);

            PopupNum popupNum = popupObj.GetComponent<PopupNum>();
            popupNum.SellSetup(item, sellAction);

            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : クエスト詳細
        /// </summary>
        public static GameObject GetPopupQuestDetail(SmallItem smallItem, Transform parentTran = null)
        {
            GameObject popupObj = GetPopup("root_popup_quest_detail_layout_root", parentTran);
            PopupQuestDetail popupCtrl = popupObj.GetComponent<PopupQuestDetail>();
            // Setup runs in the same call as creation, so the caller receives a popup that already
            // shows smallItem.
            popupCtrl.Setup(smallItem);
            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : クエスト詳細グループ課題設定
        /// </summary>
        public static GameObject GetPopupQuestDetailGroup(WebApiManager.OrganizationLessonListResponse.ContentList smallItem, bool inChild, int inCnt, Transform parentTran = null)
        {
            // ReleasePopupQuestDetailGroup is the only method that clears this key; ReleasePopup
            // does not call it and IsExistPopUp does not check it.
            GameObject popupObj = GetPopup("root_popup_quest_detail_group_layout_root", parentTran);
            PopupQuestDetailGroup popupCtrl = popupObj.GetComponent<PopupQuestDetailGroup>();
            // SetRole receives the content entry, the inChild flag and the inCnt count exactly as
            // passed in.
            popupCtrl.SetRole(smallItem, inChild, inCnt);
            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : ギルドクエスト詳細
        /// </summary>
        public static GameObject GetPopupGuildQuestDetail(GuildQuest guildQuest, Transform parentTran = null)
        {
            // As with the group popup, only ReleasePopupGuildQuestDetail clears this key, and
            // neither ReleasePopup nor IsExistPopUp covers it.
            GameObject popupObj = GetPopup("root_popup_quest_detail_guild_layout_root", parentTran);
            PopupGuildQuestDetail popupCtrl = popupObj.GetComponent<PopupGuildQuestDetail>();
            popupCtrl.Setup(guildQuest);
            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : ゼニーチャージ
        /// </summary>
        public static GameObject GetPopupCharge(Transform parentTran = null)
        {
            // IsExistPopUp does not check root_charge_layout_root, so an open charge popup is not
            // reported there, though ReleasePopup clears it.
            return GetPopup("root_charge_layout_root", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : アイテム詳細
        /// </summary>
        public static GameObject GetPopupItemDetail(Item item, UnityEngine.Events.UnityAction<int> sellAction, Transform parentTran = null)
        {
            GameObject popupObj = GetPopup("root_popup_item_detail_layout_root", parentTran);
            PopupItemDetailController popupCtrl = popupObj.GetComponent<PopupItemDetailController>();
            // This follows the same pattern as GetPopupNum, but PopupItemDetailController.SetUp
            // receives the item and sell callback.
            popupCtrl.SetUp(item, sellAction);
            return popupObj;
        }

        /// <summary>
        /// ポップアップ取得 : ショップ絞込み項目選択画面
        /// </summary>
        public static GameObject GetPopupStoreSelect(Transform parentTran = null)
        {
            return GetPopup("root_popup_store_select_layout_root", parentTran);
        }

        /// <summary>
        /// エラー用ポップアップ取得
        /// </summary>
        public static GameObject GetErrorPopup(Transform parentTran = null)
        {
            // When an error popup already exists, it is reused, and parentTran is ignored. A
            // second error only replaces what the existing popup shows. A Solvitra error popup
            // held here has no PopupS_Controller, so a new small popup takes its place.
            if (m_errorPopupObj == null || m_errorPopupObj.GetComponent<PopupS_Controller>() == null)
            {
                m_errorPopupObj = GetPopupSmall(parentTran);
            }

            return m_errorPopupObj;
        }

        /// <summary>
        /// ダウンロード用エラーポップアップ取得
        /// </summary>
        public static GameObject GetErrorDownloadPopup(Transform parentTran = null)
        {
            // This shares its field with GetErrorPopup. If a small error popup already exists,
            // that object is returned instead of the download prefab; a Solvitra error popup is
            // replaced, as in GetErrorPopup.
            if (m_errorPopupObj == null || m_errorPopupObj.GetComponent<PopupS_Controller>() == null)
            {
                m_errorPopupObj = GetDownloadPopupSmall(parentTran);
            }

            return m_errorPopupObj;
        }

        /// <summary>
        /// エラー用ポップアップ表示
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="okAction">クリックイベント</param>
        public static void ShowErrorPopup(string message, UnityEngine.Events.UnityAction okAction = null, Transform parentTran = null)
        {
            //Solvitra判定
            if (PlayData.Instance.CheckSolvitra())
            {
                // For Solvitra the error goes through the Solvitra small error popup. When
                // OK is pressed, that popup is released before the caller's action runs, so the
                // action can open a new popup without the old one still being there.
                GameObject solvitraErrorObj = GetPopupErrorSmall();
                // DataRepair is called below on this object, so it must carry a
                // Solvitra_PopupController. When the shared field holds a popup made by
                // GetErrorPopup, that object lacks one, so a fresh Solvitra small popup is created
                // instead; that new popup is not stored in the field.
                if (solvitraErrorObj.GetComponent<Solvitra_PopupController>() == null)
                {
                    solvitraErrorObj = GetPopup("solvitra_error_small_popup");
                }
                // The message goes in the third argument and the wrapped OK callback in the
                // fourth; the other five arguments are null.
                solvitraErrorObj.GetComponent<Solvitra_PopupController>().DataRepair(null, null, message, () =>
                {
                    ReleasePopupErrorSmall();
                    // ?.Invoke skips a null okAction, so with no action, pressing OK only releases
                    // the popup.
                    okAction?.Invoke();
                }, null, null, null);
                // The Solvitra path returns here, so the generic error popup below is never
                // created for it.
                return;
            }

            // The Error title and level set this apart from GetOkPopupSmall's plain notice.
            PopupS_Controller.TitleType titleType = PopupS_Controller.TitleType.Error;
            PopupS_Controller.InfoLevel infoType = PopupS_Controller.InfoLevel.Error;
            // The shared error popup is reused. If it was first made by GetErrorDownloadPopup,
            // the object returned here is that one; one made by a Solvitra getter is not.
            GameObject popupObj = GetErrorPopup(parentTran);
            // Without an okAction, OK runs ReleasePopup. That call reaches ReleaseErrorPopup,
            // which sets m_errorPopupObj to null, so the next error builds a new popup rather than
            // reusing this one.
            popupObj.GetComponent<PopupS_Controller>().OkPopup(
                titleType,
                infoType,
                message,
                (okAction == null) ? ReleasePopup : okAction);

        }

        /// <summary>
        /// リトライポップアップ表示
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="cancelAction">キャンセル時のイベント</param>
        /// <param name="okAction">リトライ時のイベント</param>
        public static void ShowConnectRetryPopup(string message, UnityEngine.Events.UnityAction cancelAction = null, UnityEngine.Events.UnityAction okAction = null, Transform parentTran = null)
        {
            // Unlike the small-popup helpers, null actions are not replaced with ReleasePopup
            // here; they are passed on as they are.
            var g = GetPopupMiddle(parentTran);
            // ConnectRetryPopup takes the OK action first and the cancel action second, which is
            // the reverse of this method's own parameter order.
            g.GetComponent<PopupM_Controller>().ConnectRetryPopup(okAction, cancelAction, message);
        }

        /// <summary>
        /// ポップアップ取得
        /// ヘルプポップアップ呼出し:
        /// </summary>
        /// <param name="isForced">強制ポップアップフラグ(true:強制)</param>
        public static bool GetHowToPlayPopup(int helpType, bool isForced = false, Transform parentTran = null)
        {
            // ヘルプ表示判定
            bool isEnableDisp = false;
            // A forced call skips the check. Otherwise the popup is shown only when
            // GetHelpRedisplay(helpType) returns false. For example, with helpType 3 and
            // GetHelpRedisplay(3) returning true, isEnableDisp is false, nothing is created and
            // the method returns false.
            if (isForced == true)
            {
                // 強制ポップアップの場合、無条件で表示
                isEnableDisp = true;
            }
            else
            {
                // ヘルプ表示判定
                isEnableDisp = (PlayData.Instance.GetHelpRedisplay(helpType) == false);
                // This logs the help type and the decision on each non-forced call.
                Debug.Log(";" + helpType + ":" + isEnableDisp);
            }

            // ヘルプ表示判定(ヘルプに未表示の場合)
            if (isEnableDisp == true)
            {
                // SetUp is given the isForced flag only. The method returns true exactly when this
                // popup has been created.
                GetPopup("root_popup_full_layout_root", parentTran).GetComponent<PopupHowToPlayController>().SetUp(isForced);
            }

            // 処理結果
            return isEnableDisp;

        }

        /// <summary>
        /// ポップアップ取得
        /// ヘルプポップアップ呼出し(ヘルプ種別指定)
        /// </summary>
        /// <param name="helpType">ヘルプ種別</param>
        public static void GetHowToPlayPopup(PlayData.HelpType helpType,  Transform parentTran = null)
        {
            // This overload always creates the popup, with no redisplay check, and passes the
            // HelpType to SetUp. Both overloads share the key that ReleasePopupHowToPlay clears.
            GetPopup("root_popup_full_layout_root", parentTran).GetComponent<PopupHowToPlayController>().SetUp(helpType);
        }

        //------------Solvitra用---------------------

        /// <summary>
        /// ライトキャッチ（solvitra_blackfilter)
        /// </summary>
        public static GameObject GetSolvitra_BlackFilter(Transform parentTran = null)
        {
            // Like every getter here, this creates a new instance each time it is called. None of
            // the Solvitra getters check whether the popup already exists.
            return GetPopup("solvitra_blackfilter", parentTran);
        }

        /// <summary>
        /// ダウンロードスタート（solvitra_download_start_popup)
        /// </summary>
        public static GameObject GetSolvitra_DownloadStartPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_download_start_popup", parentTran);
        }

        /// <summary>
        /// ダウンロードスタート（solvitra_home_inquiry)
        /// </summary>
        public static GameObject GetSolvitra_HomeInquiryPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_inquiry", parentTran);
        }

        /// <summary>
        /// 規約同意画面 （solvitra_home_normallogin_privacypolicy)
        /// </summary>
        public static GameObject GetSolvitra_HomeNormalLoginPrivacypolicy(Transform parentTran = null)
        {
            // ReleasePopup does not clear this key, though IsExistPopUp checks it; only
            // ReleasePopupSolvitra_HomeNormalLoginPrivacypolicy removes it.
            return GetPopup("solvitra_home_normallogin_privacypolicy", parentTran);
        }

        /// <summary>
        /// 注意（コンテンツフォルダ存在テスト）(solvitra_home_ok_medium)
        /// </summary>
        public static GameObject GetSolvitra_HomeOkMediumPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_ok_medium", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : 組織アカウント入力ポップアップ
        /// </summary>
        public static GameObject GetOrganizationUserInputPopUpp(Transform parentTran = null)
        {
            // No release method in this class passes OrganizationUserInputPopUp.
            return GetPopup("OrganizationUserInputPopUp", parentTran);
        }

        /// <summary>
        /// ポップアップ取得 : 通知ポップアップ（２行文）
        /// </summary>
        public static GameObject GetSolvitra_HomeOkMedium2Popup(Transform parentTran = null)
        {
            // Only ReleasePopupSolvitra_HomeOkMedium2 clears this key; neither ReleasePopup nor
            // IsExistPopUp covers it.
            return GetPopup("solvitra_home_ok_medium2", parentTran);
        }

        /// <summary>
        /// 情報量が少ない場合のOKポップアップ
        /// </summary>
        public static GameObject GetSolvitra_HomeOkSmallPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_ok_small", parentTran);
        }

        /// <summary>
        /// ホームOKポップアップ
        /// </summary>
        public static GameObject GetSolvitra_HomeOkVariablePopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_ok_variable", parentTran);
        }

        /// <summary>
        /// キャンセル・ダウンロード開始ポップアップ（solvitra_home_okcancel_large)
        /// </summary>
        public static GameObject GetSolvitra_HomeOkCancelLargePopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_okcancel_large", parentTran);

        }

        /// <summary>
        /// キャンセル・ダウンロード開始ポップアップ（solvitra_home_okcancel_medium)
        /// </summary>
        public static GameObject GetSolvitra_HomeOkCancelMediumPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_okcancel_medium", parentTran);
        }

        /// <summary>
        /// キャンセル・ダウンロード開始ポップアップ（solvitra_home_okcancel_small)
        /// </summary>
        public static GameObject GetSolvitra_HomeOkCancelSmallPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_okcancel_small", parentTran);
        }

        /// <summary>
        /// キャンセル・ダウンロード開始ポップアップ（solvitra_home_okcancel_small2)
        /// </summary>
        public static GameObject GetSolvitra_HomeOkCancelSmall2Popup(Transform parentTran = null)
        {
            // Only ReleasePopupSolvitra_HomeOkCancelSmall2 clears this key; ReleasePopup and
            // IsExistPopUp leave it out.
            return GetPopup("solvitra_home_okcancel_small2", parentTran);
        }

        /// <summary>
        /// 購入リストアーリンクポップアップ (solvitra_home_purchase)
        /// </summary>
        public static GameObject GetSolvitra_HomePurchase(Transform parentTran = null)
        {
            // IsExistPopUp checks this key, but ReleasePopup does not clear it;
            // ReleasePopupSolvitra_HomePurchase must be called directly.
            return GetPopup("solvitra_home_purchase", parentTran);
        }

        /// <summary>
        /// 購入リストアーリンクポップアップ (solvitra_home_purchase_restore)
        /// </summary>
        public static GameObject GetSolvitra_HomePurchaseRestore(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_purchase_restore", parentTran);
        }

        /// <summary>
        /// お問い合わせポップアップ（solvitra_home_support)
        /// </summary>
        public static GameObject GetSolvitra_HomeSupportPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_support", parentTran);
        }

        /// <summary>
        /// 引継ぎポップアップ（solvitra_home_transition)
        /// </summary>
        public static GameObject GetSolvitra_HomeTransitionPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_transition", parentTran);
        }

        /// <summary>
        /// 引継ぎポップアップ（solvitra_home_transition_handovercheck)
        /// </summary>
        public static GameObject GetSolvitra_HomeTransitionHandovercheckPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_transition_handovercheck", parentTran);
        }

        /// <summary>
        /// ユーザー登録（solvitra_home_userregistration)
        /// </summary>
        public static GameObject GetSolvitra_HomeUserRegistration(Transform parentTran = null)
        {
            return GetPopup("solvitra_home_userregistration", parentTran);
        }

        /// <summary>
        /// 発行生徒コード変更（solvitra_mypage_studentcodechange)
        /// </summary>
        public static GameObject GetSolvitra_MyPageStudentCodeChangePopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_mypage_studentcodechange", parentTran);
        }

        /// <summary>
        /// ニックネーム変更（solvitra_mypage_usernamechange)
        /// </summary>
        public static GameObject GetSolvitra_MyPageUsernameChangePopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_mypage_usernamechange", parentTran);
        }

        /// <summary>
        /// おしらせポップアップ(solvitra_news)
        /// </summary>
        public static GameObject GetSolvitra_NewsPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_news", parentTran);
        }

        /// <summary>
        /// Okポップアップ(コンテンツ)（solvitra_ok_medium)
        /// </summary>
        public static GameObject GetSolvitra_OkMediumPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_ok_medium", parentTran);
        }

        /// <summary>
        /// Okキャンセルポップアップ(importボタン)（solvitra_okcancel_small)
        /// </summary>
        public static GameObject GetSolvitra_OkCancelSmallPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_okcancel_small", parentTran);
        }

        /// <summary>
        /// Okキャンセルポップアップ(Additionaltableボタン)（solvitra_okcancel_blue_small)
        /// </summary>
        public static GameObject GetSolvitra_OkCancelSmallBluePopup(Transform parentTran = null)
        {
            // ReleasePopupSolvitra_OkcancelBlueSmall is the only release for this key, and
            // IsExistPopUp does not check it.
            return GetPopup("solvitra_okcancel_blue_small", parentTran);
        }

        /// <summary>
        /// オプションポップアップ「Additional table」用　（okcancel_materialadd)
        /// </summary>
        public static GameObject GetOkCancelMaterialAddPopup(Transform parentTran = null)
        {
            return GetPopup("okcancel_materialadd", parentTran);
        }

        /// <summary>
        /// マイクラス切替ポップアップ（class_change_popup)
        /// </summary>
        public static GameObject GetClassChangePopup(Transform parentTran = null)
        {
            // Only ReleasePopup_ClassChange clears class_change_popup; ReleasePopup and
            // IsExistPopUp leave it out.
            return GetPopup("class_change_popup", parentTran);
        }

        /// <summary>
        /// 教材選択画面（solvitra_org_camerasetting)
        /// </summary>
        public static GameObject GetSolvitra_OrgCamerasettingPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_org_camerasetting", parentTran);
        }

        /// <summary>
        /// 学習ポータルポップアップ（solvitra_study_portal)
        /// </summary>
        public static GameObject GetSolvitra_StudyPortalPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_study_portal", parentTran);
        }

        /// <summary>
        /// 退会ポップアップ（solvitra_study_retire)
        /// </summary>
        public static GameObject GetSolvitra_StudyRetirePopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_study_retire", parentTran);
        }

        /// <summary>
        /// おはなししようキャンセルポップアップ（solvitra_speech_okcancel_small)
        /// </summary>
        public static GameObject GetSolvitra_SpeechOkCancelSmallPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_speech_okcancel_small", parentTran);
        }

        /// <summary>
        /// AI会話おわり（solvitra_AIConversation_end)
        /// </summary>
        public static GameObject GetSolvitra_AIConversationOkCancelSmallPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_AIConversation_end", parentTran);
        }

        /// <summary>
        /// ログイン前ポップアップ（solvitra_group_login_before_popup)
        /// </summary>
        public static GameObject GetSolvitra_LoginBeforeOkPopup(Transform parentTran = null)
        {
            return GetPopup("solvitra_group_login_before_popup", parentTran);
        }
        public static GameObject GetLogOutPopup(Transform parentTran = null)
        {
            // No release method in this class passes LogOutPopup.
            return GetPopup("LogOutPopup", parentTran);
        }
        /// <summary>
        /// エラーポップアップ取得 : 小（solvitra_error_small_popup)
        /// </summary>
        public static GameObject GetPopupErrorSmall(Transform parentTran = null)
        {
            // This uses the same field as GetErrorPopup, so once any error popup exists, this
            // returns it instead of the Solvitra small prefab.
            if (m_errorPopupObj == null)
            {
                m_errorPopupObj = GetPopup("solvitra_error_small_popup", parentTran);
            }
            return m_errorPopupObj;
        }

        /// <summary>
        /// エラーポップアップ取得 : 大（solvitra_error_large_popup)
        /// </summary>
        public static GameObject GetPopupErrorLarge(Transform parentTran = null)
        {
            // The large prefab is created only while the shared field is null. Any error popup
            // already held is returned as it is, whichever prefab made it.
            if (m_errorPopupObj == null)
            {
                m_errorPopupObj = GetPopup("solvitra_error_large_popup", parentTran);
            }
            return m_errorPopupObj;
        }

        /// <summary>
        /// 通知（solvitra_empty_small_popup)
        /// </summary>
        public static GameObject GetPopupEmptySmall(Transform parentTran = null)
        {
            return GetPopup("solvitra_empty_small_popup", parentTran);
        }

        /// <summary>
        /// 通知（solvitra_empty_midium_popup)
        /// </summary>
        public static GameObject GetPopupEmptyMidium(Transform parentTran = null)
        {
            return GetPopup("solvitra_empty_midium_popup", parentTran);
        }


        //-------------解放処理


        /// <summary>
        /// ポップアップ解放 : サイズ : 小
        /// </summary>
        public static void ReleasePopupS()
        {
            // GetErrorPopup's popup was created with this same key. This call leaves
            // m_errorPopupObj unchanged.
            ResourceAccessor.PopupClear("root_popup_s_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : サイズ : 中
        /// </summary>
        public static void ReleasePopupM()
        {
            // ShowConnectRetryPopup's popup uses this key too.
            ResourceAccessor.PopupClear("root_popup_m_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : サイズ : 大
        /// </summary>
        public static void ReleasePopupL()
        {
            ResourceAccessor.PopupClear("root_popup_l_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : 品数
        /// </summary>
        public static void ReleasePopupNum()
        {
            ResourceAccessor.PopupClear("root_popup_num_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : クエスト詳細
        /// </summary>
        public static void ReleasePopupQuestDetail()
        {
            ResourceAccessor.PopupClear("root_popup_quest_detail_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : クエストグループ
        /// </summary>
        public static void ReleasePopupQuestDetailGroup()
        {
            ResourceAccessor.PopupClear("root_popup_quest_detail_group_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : ギルドクエスト詳細
        /// </summary>
        public static void ReleasePopupGuildQuestDetail()
        {
            ResourceAccessor.PopupClear("root_popup_quest_detail_guild_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : ゼニーチャージ
        /// </summary>
        public static void ReleasePopupCharge()
        {
            ResourceAccessor.PopupClear("root_charge_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : アイテム詳細
        /// </summary>
        public static void ReleasePopupItemDetail()
        {
            ResourceAccessor.PopupClear("root_popup_item_detail_layout_root");
        }

        /// <summary>
        /// ポップアップ解放 : ショップ絞込み画面
        /// </summary>
        public static void ReleasePopupStoreSelect()
        {
            ResourceAccessor.PopupClear("root_popup_store_select_layout_root");
        }

        /// <summary>
        /// エラー用ポップアップを解放
        /// </summary>
        public static void ReleaseErrorPopup()
        {
            // Nothing is cleared while the field is null, so a plain small popup from
            // GetPopupSmall is left alone by this call. Setting the field to null makes the next
            // error getter create a new popup.
            if (m_errorPopupObj != null)
            {
                ResourceAccessor.PopupClear("root_popup_s_layout_root");
                m_errorPopupObj = null;
            }
        }

        /// <summary>
        ///  DL用ポップアップ解除
        /// </summary>
        public static void ReleaseErrorDownloadPopup()
        {
            if (m_errorPopupObj != null)
            {
                // This works like ReleaseErrorPopup, but with the download key: nothing happens
                // while the field is null, and the field is set to null after clearing.
                ResourceAccessor.PopupClear("root_popup_s_Download_layout_root");
                m_errorPopupObj = null;
            }
        }

        // おあそびヘルプの解放
        public static void ReleasePopupHowToPlay()
        {
            // Both GetHowToPlayPopup overloads create their popup with this key.
            ResourceAccessor.PopupClear("root_popup_full_layout_root");
        }

        //------------解放Solvitra用---------------------

        /// <summary>
        /// ダウンロードスタートポップアップ（solvitra_download_start_popup)
        /// </summary>
        public static void ReleasePopupSolvitra_DownloadStart()
        {
            ResourceAccessor.PopupClear("solvitra_download_start_popup");
        }

        /// <summary>
        /// ダウンロードスタートポップアップ（solvitra_home_inquiry)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeInquiry()
        {
            ResourceAccessor.PopupClear("solvitra_home_inquiry");
        }

        /// <summary>
        /// 規約同意ポップアップ （solvitra_home_normallogin_privacypolicy)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeNormalLoginPrivacypolicy()
        {
            ResourceAccessor.PopupClear("solvitra_home_normallogin_privacypolicy");
        }

        /// <summary>
        /// 注意（コンテンツフォルダ存在テスト）(solvitra_home_ok_medium)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkMedium()
        {
            ResourceAccessor.PopupClear("solvitra_home_ok_medium");
        }

        /// <summary>
        /// 通知（solvitra_home_ok_medium2)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkMedium2()
        {
            ResourceAccessor.PopupClear("solvitra_home_ok_medium2");
        }

        /// <summary>
        /// ホームOKポップアップ
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkVariable()
        {
            ResourceAccessor.PopupClear("solvitra_home_ok_variable");
        }

        /// <summary>
        /// 通知（solvitra_home_ok_small)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkSmall()
        {
            ResourceAccessor.PopupClear("solvitra_home_ok_small");
        }

        /// <summary>
        /// 通知（solvitra_home_okcancel_large)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkCancelLarge()
        {
            ResourceAccessor.PopupClear("solvitra_home_okcancel_large");
        }

        /// <summary>
        /// 通知（solvitra_home_okcancel_medium)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkCancelMedium()
        {
            ResourceAccessor.PopupClear("solvitra_home_okcancel_medium");
        }

        /// <summary>
        /// 通知（solvitra_home_okcancel_small)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkCancelSmall()
        {
            ResourceAccessor.PopupClear("solvitra_home_okcancel_small");
        }

        /// <summary>
        /// 通知（solvitra_home_okcancel_small2)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeOkCancelSmall2()
        {
            ResourceAccessor.PopupClear("solvitra_home_okcancel_small2");
        }

        /// <summary>
        /// 購入リストアの選択ポップアップ (solvitra_home_purchase)
        /// </summary>
        public static void ReleasePopupSolvitra_HomePurchase()
        {
            ResourceAccessor.PopupClear("solvitra_home_purchase");
        }

        /// <summary>
        /// 購入リストアはポップアップ (solvitra_home_purchase_restore)
        /// </summary>
        public static void ReleasePopupSolvitra_HomePurchaseRestore()
        {
            ResourceAccessor.PopupClear("solvitra_home_purchase_restore");
        }

        /// <summary>
        /// お問い合わせポップアップ（solvitra_home_support)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeSupport()
        {
            ResourceAccessor.PopupClear("solvitra_home_support");
        }

        /// <summary>
        /// 引継ぎポップアップ（solvitra_home_transition)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeTransition()
        {
            ResourceAccessor.PopupClear("solvitra_home_transition");
        }

        /// <summary>
        /// 引継ぎポップアップ（solvitra_home_transition_handovercheck)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeTransitionHandovercheck()
        {
            ResourceAccessor.PopupClear("solvitra_home_transition_handovercheck");
        }

        /// <summary>
        /// ユーザー登録（solvitra_home_userregistration)
        /// </summary>
        public static void ReleasePopupSolvitra_HomeUserRegistration()
        {
            ResourceAccessor.PopupClear("solvitra_home_userregistration");
        }

        /// <summary>
        /// 発行生徒コード変更（solvitra_mypage_studentcodechange)
        /// </summary>
        public static void ReleasePopupSolvitra_MyPageStudentCodeChange()
        {
            ResourceAccessor.PopupClear("solvitra_mypage_studentcodechange");
        }

        /// <summary>
        /// ニックネーム変更（solvitra_mypage_usernamechange)
        /// </summary>
        public static void ReleasePopupSolvitra_MyPageUsernameChange()
        {
            ResourceAccessor.PopupClear("solvitra_mypage_usernamechange");
        }

        /// <summary>
        /// Okポップアップ（solvitra_ok_medium)
        /// </summary>
        public static void ReleasePopupSolvitra_OkMedium()
        {
            ResourceAccessor.PopupClear("solvitra_ok_medium");
        }

        /// <summary>
        /// Okキャンセルポップアップ小（solvitra_okcancel_small)
        /// </summary>
        public static void ReleasePopupSolvitra_OkCancelSmall()
        {
            ResourceAccessor.PopupClear("solvitra_okcancel_small");
        }

        /// <summary>
        /// Okキャンセルポップアップ小の青色（solvitra_okcancel_blue_small)
        /// </summary>
        public static void ReleasePopupSolvitra_OkcancelBlueSmall()
        {
            ResourceAccessor.PopupClear("solvitra_okcancel_blue_small");
        }

        /// <summary>
        /// オプションポップアップ「Additional table」用　（okcancel_materialadd)
        /// </summary>
        public static void ReleasePopup_OkcancelMaterialAdd()
        {
            ResourceAccessor.PopupClear("okcancel_materialadd");
        }

        /// <summary>
        /// Okキャンセルポップアップ小 マイクラス切替用
        /// </summary>
        public static void ReleasePopup_ClassChange()
        {
            ResourceAccessor.PopupClear("class_change_popup");
        }

        /// <summary>
        /// 教材選択画面（solvitra_org_camerasetting)
        /// </summary>
        public static void ReleasePopupSolvitra_OrgCamerasetting()
        {
            ResourceAccessor.PopupClear("solvitra_org_camerasetting");
        }

        /// <summary>
        /// 学習ポータルポップアップ（solvitra_study_portal)
        /// </summary>
        public static void ReleasePopupSolvitra_StudyPortal()
        {
            ResourceAccessor.PopupClear("solvitra_study_portal");
        }

        /// <summary>
        /// 退会ポップアップ（solvitra_study_retire)
        /// </summary>
        public static void ReleasePopupSolvitra_StudyRetire()
        {
            ResourceAccessor.PopupClear("solvitra_study_retire");
        }

        /// <summary>
        /// おはなししようキャンセルポップアップ（solvitra_speech_okcancel_small)
        /// </summary>
        public static void ReleasePopupSolvitra_SpeechOkCancelSmall()
        {
            ResourceAccessor.PopupClear("solvitra_speech_okcancel_small");
        }

        /// <summary>
        /// AI会話おわり（solvitra_AIConversation_end)
        /// </summary>
        public static void ReleasePopupSolvitra_AIConversationOkCancelSmall()
        {
            ResourceAccessor.PopupClear("solvitra_AIConversation_end");
        }

        /// <summary>
        /// ログイン前ポップアップ（solvitra_group_login_before_popup)
        /// </summary>
        public static void ReleasePopupSolvitra_LoginBeforeOkPopup()
        {
            ResourceAccessor.PopupClear("solvitra_group_login_before_popup");
        }

        /// <summary>
        /// エラーポップアップ解放 : 小（solvitra_error_small_popup)
        /// </summary>
        public static void ReleasePopupErrorSmall()
        {
            // ShowErrorPopup calls this when the Solvitra error popup's OK is pressed. Unlike
            // ReleaseErrorPopup, it does not set m_errorPopupObj to null.
            ResourceAccessor.PopupClear("solvitra_error_small_popup");
        }

        /// <summary>
        /// エラーポップアップ解放 : 大（solvitra_error_large_popup)
        /// </summary>
        public static void ReleasePopupErrorLarge()
        {
            ResourceAccessor.PopupClear("solvitra_error_large_popup");
        }

        /// <summary>
        ///  solvitra_empty_small_popup
        /// </summary>
        public static void ReleasePopupEmptySmall()
        {
            ResourceAccessor.PopupClear("solvitra_empty_small_popup");
        }

        /// <summary>
        /// solvitra_empty_midium_popup
        /// </summary>
        public static void ReleasePopupEmptyMidium()
        {
            ResourceAccessor.PopupClear("solvitra_empty_midium_popup");
        }

        //-------------解放処理


        /// <summary>
        /// 全てのポップアップの一括解放
        /// シーン変更時に呼び出してください
        /// </summary>
        public static void ReleasePopup()
        {
            // Each listed key is cleared in turn; popups whose keys are not listed stay in place.
            // Examples are those from GetPopupQuestDetailGroup, GetPopupGuildQuestDetail,
            // GetLoginPopup, GetLogOutPopup, GetSolvitra_BlackFilter, GetSolvitra_HomePurchase and
            // GetClassChangePopup.
            ReleasePopupS();
            ReleasePopupM();
            ReleasePopupL();
            ReleasePopupNum();
            ReleasePopupQuestDetail();
            ReleasePopupCharge();
            ReleasePopupItemDetail();
            ReleasePopupStoreSelect();
            // This passes root_popup_s_layout_root again, after ReleasePopupS above, and sets
            // m_errorPopupObj to null when it is set.
            ReleaseErrorPopup();
            ReleasePopupHowToPlay();

            //------------solvitra_用---------------------
            ReleasePopupSolvitra_DownloadStart();
            ReleasePopupSolvitra_HomeInquiry();
            ReleasePopupSolvitra_HomeOkMedium();
            ReleasePopupSolvitra_HomeOkVariable();
            ReleasePopupSolvitra_HomeOkSmall();
            ReleasePopupSolvitra_HomeOkCancelLarge();
            ReleasePopupSolvitra_HomeOkCancelMedium();
            ReleasePopupSolvitra_HomeOkCancelSmall();
            ReleasePopupSolvitra_HomeSupport();
            ReleasePopupSolvitra_HomeTransition();
            ReleasePopupSolvitra_MyPageUsernameChange();
            ReleasePopupSolvitra_OkMedium();
            ReleasePopupSolvitra_OkCancelSmall();
            ReleasePopupSolvitra_OrgCamerasetting();
            ReleasePopupSolvitra_StudyPortal();
            ReleasePopupSolvitra_StudyRetire();
            ReleasePopupSolvitra_SpeechOkCancelSmall();
            ReleasePopupSolvitra_AIConversationOkCancelSmall();
            ReleasePopupSolvitra_LoginBeforeOkPopup();
            // These two clear the Solvitra error keys; the shared field is handled by
            // ReleaseErrorPopup above.
            ReleasePopupErrorSmall();
            ReleasePopupErrorLarge();
            ReleaseErrorDownloadPopup();
            ReleasePopupEmptySmall();
            ReleasePopupEmptyMidium();
        }

        /// <summary>
        /// いずれかのポップアップが表示されているか
        /// </summary>
        /// <returns>true:生成済み, false:未生成</returns>
        public static bool IsExistPopUp()
        {
            // The || chain stops at the first key that exists. Only the listed keys count. Popups
            // from the quest detail, quest detail group, guild quest, charge, download small,
            // login, logout and class change getters are not checked, among others.
            return ResourceAccessor.Exist("root_popup_s_layout_root") ||
                   ResourceAccessor.Exist("root_popup_m_layout_root") ||
                   ResourceAccessor.Exist("root_popup_l_layout_root") ||
                   ResourceAccessor.Exist("root_popup_num_layout_root") ||
                   ResourceAccessor.Exist("root_popup_store_select_layout_root") ||
                   ResourceAccessor.Exist("root_popup_item_detail_layout_root") ||
                   ResourceAccessor.Exist("root_popup_full_layout_root") ||
                   ResourceAccessor.Exist("solvitra_download_start_popup") ||
                   ResourceAccessor.Exist("solvitra_home_inquiry") ||
                   ResourceAccessor.Exist("solvitra_home_normallogin_privacypolicy") ||
                   ResourceAccessor.Exist("solvitra_home_ok_medium") ||
                   ResourceAccessor.Exist("solvitra_home_ok_small") ||
                   ResourceAccessor.Exist("solvitra_home_okcancel_large") ||
                   ResourceAccessor.Exist("solvitra_home_okcancel_medium") ||
                   ResourceAccessor.Exist("solvitra_home_purchase") ||
                   ResourceAccessor.Exist("solvitra_home_purchase_restore") ||
                   ResourceAccessor.Exist("solvitra_home_support") ||
                   ResourceAccessor.Exist("solvitra_home_transition") ||
                   ResourceAccessor.Exist("solvitra_home_transition_handovercheck") ||
                   ResourceAccessor.Exist("solvitra_home_userregistration") ||
                   ResourceAccessor.Exist("solvitra_mypage_studentcodechange") ||
                   ResourceAccessor.Exist("solvitra_mypage_usernamechange") ||
                   ResourceAccessor.Exist("solvitra_ok_medium") ||
                   ResourceAccessor.Exist("solvitra_okcancel_small") ||
                   ResourceAccessor.Exist("solvitra_org_camerasetting") ||
                   ResourceAccessor.Exist("solvitra_study_portal") ||
                   ResourceAccessor.Exist("solvitra_study_retire") ||
                   ResourceAccessor.Exist("solvitra_speech_okcancel_small") ||
                   ResourceAccessor.Exist("solvitra_home_ok_variable") ||
                   ResourceAccessor.Exist("solvitra_AIConversation_end") ||
                   ResourceAccessor.Exist("solvitra_group_login_before_popup") ||
                   ResourceAccessor.Exist("solvitra_error_small_popup") ||
                   ResourceAccessor.Exist("solvitra_error_large_popup") ||
                   ResourceAccessor.Exist("solvitra_empty_small_popup") ||
                   ResourceAccessor.Exist("solvitra_empty_midium_popup");
        }

        /// <summary>
        /// エラーポップアップの表示確認
        /// </summary>
        public static bool IsExistErrorPopUp()
        {
            // This reads only the static field, not ResourceAccessor. UnityEngine.Object overloads
            // ==, so a popup destroyed elsewhere also compares equal to null, and this then
            // returns false even if no release method ran.
            return m_errorPopupObj != null;
        }

    }
}
