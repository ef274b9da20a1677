/*
 * Builds a debug-only screen where a tester can fire each server API call by hand and read back
 * what was sent and received. Start calls SetDebug only in debug builds. SetDebug stacks two
 * scroll views: the upper one holds labelled input fields, registered in isStatusParameterInput,
 * and buttons whose handlers call StartRequest or StartRequestHash; the lower one is for output.
 * Those methods start a coroutine only while isStatus is non, so one request runs at a time. The
 * coroutine reads the fields, calls WebApiManager, stores the sent and received text in
 * isStartString and isEndString, and sometimes updates PlayData. Update watches isStatus and
 * rebuilds the output rows from those two strings whenever it changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Events;
using Project.Common;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System;
using System.Text;
using ToolSystem;

namespace Project.Communication
{
    /// <summary>
    /// MonoBehaviour that owns the whole debug panel. isCanvas must be assigned before Start runs,
    /// because SetDebug reads its RectTransform and its CanvasScaler. Every other field is filled
    /// in by SetDebug or by the request coroutines.
    /// </summary>
    public class CommunicationStart : MonoBehaviour
    {

        /// <summary>
        /// Progress of the current request. A coroutine moves it from non to Send, then in Request
        /// to Response, then back to non. Update redraws the output whenever the value differs from
        /// isOutStatus, so each state has to last at least one frame to be drawn.
        /// </summary>
        private enum Status
        {
            non,
            Send,
            Response
        }

        /// <summary>
        /// Maps each input slot to the InputField created for it. It is filled only by SetInputText
        /// and SetInputTextChear during SetDebug. Each key can be added once, because
        /// Dictionary.Add throws on a duplicate key. The request cases read it with the indexer,
        /// which throws KeyNotFoundException for a slot that was never created.
        /// </summary>
        private Dictionary<CommunicationParameterInput, InputField> isStatusParameterInput = new Dictionary<CommunicationParameterInput, InputField>();
        /// <summary>
        /// Names the input slots the request cases read from. SetDebug registers each value except
        /// non exactly once. A new field needs both a value here and one SetInputText or
        /// SetInputTextChear call with it; registering the same value twice would throw in
        /// Dictionary.Add.
        /// </summary>
        private enum CommunicationParameterInput
        {
            non,
            hash,
            command,
            authAppVer,
            authDataVer,
            authPsthToken,
            authKiyakuVer,
            authNikName,
            authLoginId,
            userId,
            userCode,
            level,
            material,
            gold,
            stamina,
            exp,
            iine,
            storeNo,
            storeExtension,
            PboxPageNo,
            PboxUniqueID,
            NoticePageNo,
            FriendPageNo,
            FriendUserCode,
            FriendActivity,
            InventoryUniqueID,
            InventoryNum,
            InventoryMySetNo,
            InventoryMySetName,
            InventoryInterior,
            ShopId,
            TotalGridNum,
            TotalInteriorScore,
            InstallationList,
            InstallationCnt,
            RemovalList,
            RemovalCnt,
            GachaID,
            GachaPlayType,
            RecordDaysAgo,
        }
        /// <summary>
        /// Rows currently shown in the output scroll view. SetText appends to it, and DelTextAll
        /// destroys and clears them, so each redraw starts from an empty panel apart from the fixed
        /// title row SetDebug adds.
        /// </summary>
        private List<RectTransform> isOutTexts = new List<RectTransform>();


        /// <summary>
        /// Canvas the debug UI is built on. SetDebug also repositions its RectTransform and reads
        /// its CanvasScaler, so the canvas must carry one.
        /// </summary>
        public Canvas isCanvas;
        /// <summary>
        /// Upper scroll view holding every input and button. Its content is the parent each
        /// SetButton call in SetDebug receives.
        /// </summary>
        private ScrollRect isScrollrect;
        /// <summary>
        /// Lower scroll view used only for output; SetText adds rows to its content. It stays null
        /// in non-debug builds, which is harmless because Update never draws there unless a request
        /// changes isStatus.
        /// </summary>
        private ScrollRect isOutPutScrollRect;
        /// <summary>
        /// Written only by the RequestHash and Request coroutines. StartRequest and
        /// StartRequestHash refuse to start another coroutine unless this is non, so button clicks
        /// during a running request are ignored.
        /// </summary>
        private Status isStatus = Status.non;
        /// <summary>
        /// Last status Update drew. It starts equal to isStatus, so nothing is drawn until the
        /// first request moves isStatus away from non.
        /// </summary>
        private Status isOutStatus = Status.non;
        /// <summary>
        /// Text shown under the sent-string heading, usually the ApiConnection debug string. It
        /// isn't cleared when a request starts, so a call that yields no ApiConnection, such as the
        /// transport tests, leaves the previous request's text on screen.
        /// </summary>
        private string isStartString = "";
        /// <summary>
        /// Text shown under the received-string heading: a raw response, a formatted summary, or a
        /// hash. Like isStartString, it keeps its old value when a request doesn't set it.
        /// </summary>
        private string isEndString = "";
        /// <summary>
        /// Builds the screen only when PlayData reports a debug build. Otherwise no controls exist,
        /// isStatus never leaves non, and Update never reaches SetOutout, so the null output scroll
        /// view is never touched.
        /// </summary>
        private void Start()
        {
            if (PlayData.Instance.isDebugBuild)
            {
                SetDebug();
            }
        }
        /// <summary>
        /// Builds the whole panel in one pass. It adds a base panel with a vertical layout, the
        /// input scroll view with all sections, and then the output scroll view. The order matters:
        /// the output view is the second child of the base panel, so it is laid out below the
        /// inputs. Also, isScrollrect must be set before the first SetButton that reads
        /// isScrollrect.content.
        /// </summary>
        private void SetDebug()
        {
            // Adds a clear image as the first child of the canvas, then re-anchors the canvas's
            // own RectTransform with the Free type and the two offset vectors given.
            RectTransform lrectTransform = isCanvas.GetComponent<RectTransform>();
            InterfaceUI.CreateImage(lrectTransform, "debugBg", "Textures/000_Common/img_color").color = Color.clear;
            InterfaceRectTransform.SetType(lrectTransform, InterfaceRectTransformType.Free, new Vector2(0, -50), new Vector2(0, -100));
            // The scaler's reference resolution sizes the base panel below, so the canvas must
            // carry a CanvasScaler. GetComponent would return null otherwise, and the SetType call
            // would throw a NullReferenceException.
            CanvasScaler lCanvasScaler = isCanvas.gameObject.GetComponent<CanvasScaler>();

            // Base panel sized to the reference resolution. Both scroll views are its children, so
            // its VerticalLayoutGroup stacks them top to bottom in creation order.
            RectTransform lBase = InterfaceUI.CreateUI(lrectTransform, "gameObject");
            InterfaceRectTransform.SetType(lBase, InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), lCanvasScaler.referenceResolution);
            VerticalLayoutGroup rect = lBase.gameObject.AddComponent<VerticalLayoutGroup>();
            // RectOffset takes left, right, top, bottom. The negative bottom of -460 enlarges the
            // area the layout group fills, so the stacked scroll views extend past the panel's
            // lower edge by that amount.
            rect.padding = new RectOffset(10, 10, 10, -460);
            rect.spacing = 10;
            // Upper scroll view. Every section below adds its rows to lScroll.content, and buttons
            // go to isScrollrect.content, which is the same object once the next line has run.
            ScrollRect lScroll = InterfaceUI.CreateScrollView(lBase, "scrollrect", true);
            // Must be assigned here, before any SetButton call. Those calls pass
            // isScrollrect.content as an argument, which is evaluated when SetDebug runs, not when
            // the button is clicked; a null isScrollrect at that point would throw.
            isScrollrect = lScroll;
            // Gives the upper scroll view's Image a mostly transparent tint, so the scene behind
            // stays visible.
            lScroll.GetComponent<Image>().color = new Color(255, 255, 255, 0.15686275f);
            // CreateScrollView is expected to have put a VerticalLayoutGroup on the content
            // object. GetComponent fetches it so that padding and spacing apply to every row added
            // below.
            VerticalLayoutGroup lgrp = lScroll.content.gameObject.GetComponent<VerticalLayoutGroup>();
            lgrp.padding = new RectOffset(10, 10, 10, 10);
            lgrp.spacing = 10;

            // Fixed title row at the top of the input list. Its LayoutElement asks the layout
            // group for a 540 by 40 slot, the same size the input and button rows use.
            RectTransform object1 = InterfaceUI.CreateUI(lScroll.content, "Text");
            LayoutElement testLayout = object1.gameObject.AddComponent<LayoutElement>();
            testLayout.preferredWidth = 540;
            testLayout.preferredHeight = 40;
            Text text = InterfaceUI.CreateText(object1, "title", "通信試験");
            text.color = Color.white;
            text.resizeTextForBestFit = true;

            // An empty title row serves as a spacer between the title and the back button.
            SetInputTitle(lScroll.content, "");

            // Returns to the debug scene through SceneChanger. This button isn't gated by
            // isStatus, so it can be pressed while a request coroutine is still running.
            SetButton("メニューに戻る", lScroll.content, () =>
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
            });
            SetInputTitle(lScroll.content, "");

            // Each section follows the same layout: a separator row, a header row with a tinted
            // background, labelled inputs, and then buttons whose handlers pass one
            // CommunicationParameter value to StartRequest.
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "ハッシュ値試験", LayoutType.header);
            SetInputTitle(lScroll.content, "ハッシュ値");
            // Free-text field, the Chear variant, prefilled with a sample string. RequestHash
            // hashes whatever text the field holds when the button is pressed, not this initial
            // value.
            SetInputTextChear(CommunicationParameterInput.hash, lScroll.content, "[0,123,\"なまえ\",4,[1111,2222,3333],5,6]2");

            // Goes through StartRequestHash rather than StartRequest. Hashing shares the
            // one-at-a-time guard but never passes through the Response state.
            SetButton("上記値を、ハッシュ化する", isScrollrect.content, () =>
            {
                StartRequestHash();
            });


            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "チートコード", LayoutType.header);
            SetInputTitle(lScroll.content, "チートコマンド");
            // Free-text command field. The cheat case sends its text unchanged as the admin
            // command, so typing errors go to the server as typed.
            SetInputTextChear(CommunicationParameterInput.command, lScroll.content, "");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "チートコマンド開始");
            // Runs the typed command. The two label rows below document the formats the other
            // buttons also build: addp followed by a point type and an amount, and addfurn
            // followed by an item ID and a count.
            SetButton("↑入力コマンド実行↑", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat);
            });
            SetInputTitle(lScroll.content, "ポイントを付与　p1 ポイント種別 p2 数量：addp p1 p2 ");
            SetInputTitle(lScroll.content, "家具をプレゼントボックスに付与　p1 家具ID p2 数量：addfurn p1 p2 ");
            SetInputTitle(lScroll.content, "バッテリー全回復");
            // Sends a fixed command rather than the typed one. The cheat0 case hardcodes its
            // command string.
            SetButton("実行", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat0);
            });
            SetInputTitle(lScroll.content, "各ポイント + 10,000");
            // The cheat1 case sends addp three times, once each for point types 1, 2 and 3, with
            // 10000 each.
            SetButton("実行", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat1);
            });
            SetInputTitle(lScroll.content, "家具を一つプレゼント");
            // The cheat2 case picks one furniture ID at random from InteriorManager and gives a
            // random count.
            SetButton("実行", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat2);
            });
            SetInputTitle(lScroll.content, "家具を全部プラス１");
            // The cheat3 case sends one random addfurn per entry in the furniture list, so a list
            // of 50 items produces 50 sequential server calls.
            SetButton("実行", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat3);
            });
            SetInputTitle(lScroll.content, "ログイン時間を36時間巻き戻し");
            // The cheat4 case sends the fixed rewind 36 command.
            SetButton("実行", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.cheat4);
            });

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "初回フロー", LayoutType.header);

            SetInputTitle(lScroll.content, "アプリバージョン");
            // The version fields are prefilled from PlayData when the screen is built and never
            // refreshed afterwards. The auth cases parse them with int.TryParse, so a blank or
            // non-numeric entry is sent as 0.
            SetInputText(CommunicationParameterInput.authAppVer, lScroll.content, Project.Common.PlayData.GetVersion().ToString());
            SetInputTitle(lScroll.content, "データバージョン");
            SetInputText(CommunicationParameterInput.authDataVer, lScroll.content, Project.Common.PlayData.Instance.DataVersion.ToString());
            SetInputTitle(lScroll.content, "プッシュ通知トークン");
            // Free-text field prefilled with the stored push token. The authStart, authLogin and
            // authContinue cases all send this field's current text, so an edit here changes every
            // auth call.
            SetInputTextChear(CommunicationParameterInput.authPsthToken, lScroll.content, Project.Common.PlayData.GetPushToken());
            SetInputTitle(lScroll.content, "規約バージョン");
            SetInputText(CommunicationParameterInput.authKiyakuVer, lScroll.content, Project.Common.PlayData.Instance.ContractVersion.ToString());
            SetInputTitle(lScroll.content, "ニックネーム");
            // Free-text nickname field. authRegist sends it, and authRegist and authLogin both
            // overwrite it with the name the server returns.
            SetInputTextChear(CommunicationParameterInput.authNikName, lScroll.content, Project.Common.PlayData.Instance.Nickname);
            SetInputTitle(lScroll.content, "ログインID");
            // Shown for reference and refreshed by authStart. authLogin and authContinue take the
            // login ID from PlayData.LoginId rather than from this field, so editing the field
            // doesn't change what they send.
            SetInputText(CommunicationParameterInput.authLoginId, lScroll.content, Project.Common.PlayData.Instance.LoginId);
            SetInputTitle(lScroll.content, "ユーザーID");
            // authStart refreshes this field and the user code field from its response.
            // authContinue updates PlayData.UserID but not this field.
            SetInputText(CommunicationParameterInput.userId, lScroll.content, Project.Common.PlayData.Instance.UserID.ToString());
            SetInputTitle(lScroll.content, "ユーザーコード");
            SetInputText(CommunicationParameterInput.userCode, lScroll.content, Project.Common.PlayData.Instance.UserCode.ToString());
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "初回起動:");
            // The first step of the auth sequence. Its response provides the session ID that
            // WebApiManager keeps for later calls, and the login ID that authLogin and
            // authContinue read from PlayData.
            SetButton("初回起動　api auth start", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.authStart);
            });

            SetInputTitle(lScroll.content, "規約同意:");
            // Sends the number parsed from the terms-version field.
            SetButton("規約同意　api auth agree", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.authAgree);
            });

            SetInputTitle(lScroll.content, "ニックネーム:");
            // Sends the nickname field. On success it stores the returned name and a probability
            // value in PlayData.
            SetButton("ニックネーム　api auth regist", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.authRegist);
            });

            SetInputTitle(lScroll.content, "ログイン:");
            // Logs in with PlayData.LoginId and the version and push-token fields.
            SetButton("ログイン　api auth login", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.authLogin);
            });

            SetInputTitle(lScroll.content, "コンテニュー:");
            SetButton("コンテニュー　api auth continue", isScrollrect.content, () =>
            {
                // Continues with PlayData.LoginId. On success it replaces the user ID and the
                // session ID.
                StartRequest(CommunicationParameter.authContinue);
            });



            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "ホーム画面", LayoutType.header);
            SetInputTitle(lScroll.content, "レベル");
            // These home values are snapshots of PlayData taken when SetDebug ran. Of this group,
            // only the store number field is read by a request, the homeShop case.
            SetInputText(CommunicationParameterInput.level, lScroll.content, Project.Common.PlayData.Instance.isLevel.ToString());
            SetInputTitle(lScroll.content, "所持マテリアル");
            SetInputText(CommunicationParameterInput.material, lScroll.content, Project.Common.PlayData.Instance.isMaterial.ToString());
            SetInputTitle(lScroll.content, "所持ゴールド");
            SetInputText(CommunicationParameterInput.gold, lScroll.content, Project.Common.PlayData.Instance.isMoney.ToString());
            SetInputTitle(lScroll.content, "スタミナ 現在／最大値");
            // Passes false for isInputNumber because the text contains " / ". SetInputText then
            // switches the field to Standard content, so the separator can be shown and edited.
            SetInputText(CommunicationParameterInput.stamina, lScroll.content, Project.Common.PlayData.Instance.isStamina + " / " + Project.Common.PlayData.Instance.isStaminaMax, false);
            SetInputTitle(lScroll.content, "経験値 現在／最大値");
            // Experience uses the same current / max text and Standard content type as stamina.
            SetInputText(CommunicationParameterInput.exp, lScroll.content, Project.Common.PlayData.Instance.isExp + " / " + Project.Common.PlayData.Instance.isExpMax, false);
            SetInputTitle(lScroll.content, "イイネポイント");
            SetInputText(CommunicationParameterInput.iine, lScroll.content, Project.Common.PlayData.Instance.isNice.ToString());
            SetInputTitle(lScroll.content, "選択中の店舗番号");
            SetInputText(CommunicationParameterInput.storeNo, lScroll.content, Project.Common.PlayData.Instance.isStoreNo.ToString());
            SetInputTitle(lScroll.content, "店舗拡張数");
            SetInputText(CommunicationParameterInput.storeExtension, lScroll.content, Project.Common.PlayData.Instance.isStoreExtension.ToString());
            SetInputTitle(lScroll.content, "ショップデータ");
            SetButton("ホーム画面　api home shop", isScrollrect.content, () =>
            {
                // Sends the store number parsed from the field, or 0 if the field is blank.
                StartRequest(CommunicationParameter.homeShop);
            });



            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "プレゼント画面", LayoutType.header);
            SetInputTitle(lScroll.content, "現在のページNo");
            // The pbox fields start blank, and int.TryParse turns a blank into 0, so page 0 and ID
            // 0 are sent until something is typed.
            SetInputText(CommunicationParameterInput.PboxPageNo, lScroll.content, "");
            SetInputTitle(lScroll.content, "ユニークID");
            SetInputText(CommunicationParameterInput.PboxUniqueID, lScroll.content, "");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "プレゼントボックスの中身一覧");
            SetButton("PBOX画面　api pbox list", isScrollrect.content, () =>
            {
                // Lists the present box for the page number field.
                StartRequest(CommunicationParameter.pboxList);
            });
            SetInputTitle(lScroll.content, "個別受け取り");
            SetButton("PBOX画面　api pbox get", isScrollrect.content, () =>
            {
                // Reads both pbox fields and passes two integers to PboxGet.
                StartRequest(CommunicationParameter.pboxGet);
            });
            SetInputTitle(lScroll.content, "まとめて受け取り");
            SetButton("PBOX画面　api pbox getall", isScrollrect.content, () =>
            {
                // Takes no input; it calls PboxGetAll with only the two callbacks.
                StartRequest(CommunicationParameter.pboxGetAll);
            });




            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "お知らせ画面", LayoutType.header);
            SetInputTitle(lScroll.content, "現在のページNo");
            // Page number for the notice list. A blank field is sent as page 0.
            SetInputText(CommunicationParameterInput.NoticePageNo, lScroll.content, "");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "おしらせ 一覧");
            SetButton("お知らせ画面　api notice list", isScrollrect.content, () =>
            {
                // Calls NoticeList with the parsed page number.
                StartRequest(CommunicationParameter.noticeList);
            });

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "フレンド画面", LayoutType.header);
            SetInputTitle(lScroll.content, "現在のページNo");
            // Friend fields, registered in the dictionary like every other slot.
            SetInputText(CommunicationParameterInput.FriendPageNo, lScroll.content, "");
            SetInputTitle(lScroll.content, "相手のユーザコード");
            SetInputText(CommunicationParameterInput.FriendUserCode, lScroll.content, "");
            SetInputTitle(lScroll.content, "現在のページNo");
            SetInputText(CommunicationParameterInput.FriendActivity, lScroll.content, "");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "フレンド一覧 一覧");
            SetButton("フレンド一覧　api friend list", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.friendList);
            });
            SetButton("ユーザコード一覧　api friend input", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.friendInput);
            });
            SetButton("フレンド確定　api friend join", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.friendJoin);
            });
            SetButton("フレンド解消　api friend release", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.friendRelease);
            });
            SetButton("イイね押下　api friend line", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.friendLine);
            });


            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "所持アイテム画面", LayoutType.header);


            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "ユニークID");
            // The numeric inventory fields default to "0", so int.TryParse reads 0 until something
            // else is typed.
            SetInputText(CommunicationParameterInput.InventoryUniqueID, lScroll.content, "0");
            SetInputTitle(lScroll.content, "個数(売却数)");
            SetInputText(CommunicationParameterInput.InventoryNum, lScroll.content, "0");
            SetInputTitle(lScroll.content, "マイセットNo");
            SetInputText(CommunicationParameterInput.InventoryMySetNo, lScroll.content, "0");
            SetInputTitle(lScroll.content, "マイセット名");
            // The free-text inventory fields pass false, so their content type becomes Standard
            // and they accept names, interior data and commas.
            SetInputText(CommunicationParameterInput.InventoryMySetName, lScroll.content, "", false);
            SetInputTitle(lScroll.content, "インテリアデータ");
            SetInputText(CommunicationParameterInput.InventoryInterior, lScroll.content, "", false);
            SetInputTitle(lScroll.content, "ショップID");
            SetInputText(CommunicationParameterInput.ShopId, lScroll.content, "0");
            SetInputTitle(lScroll.content, "合計設置グリッド数");
            SetInputText(CommunicationParameterInput.TotalGridNum, lScroll.content, "0");
            SetInputTitle(lScroll.content, "合計インテリアスコア");
            SetInputText(CommunicationParameterInput.TotalInteriorScore, lScroll.content, "0");
            // Comma-separated item IDs to install. The InventorySave case pairs it position by
            // position with the count field below; for example "101,102" with "1,2" gives the
            // pairs [101,1] and [102,2].
            SetInputTitle(lScroll.content, "設置家具(カンマ区切り)");
            SetInputText(CommunicationParameterInput.InstallationList, lScroll.content, "", false);
            SetInputTitle(lScroll.content, "設置家具数(カンマ区切り)");
            SetInputText(CommunicationParameterInput.InstallationCnt, lScroll.content, "", false);
            // Removal IDs and counts are paired the same way as the installation fields. The lists
            // must have the same length and contain only integers, or the whole list is dropped.
            SetInputTitle(lScroll.content, "撤去家具(カンマ区切り)");
            SetInputText(CommunicationParameterInput.RemovalList, lScroll.content, "", false);
            SetInputTitle(lScroll.content, "撤去家具数(カンマ区切り)");
            SetInputText(CommunicationParameterInput.RemovalCnt, lScroll.content, "", false);

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "【API】");
            SetInputTitle(lScroll.content, "(パラメータ不要)");
            SetButton("所持アイテム一覧", isScrollrect.content, () =>
            {
                // Needs no parameters. The output is a formatted summary of five sections.
                StartRequest(CommunicationParameter.InventoryList);
            });
            SetInputTitle(lScroll.content, "(パラメータ不要)");
            SetButton("所持家具一覧", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.InventoryFurnlist);
            });
            SetInputTitle(lScroll.content, "(ユニークID、売却数)");
            SetButton("所持アイテム販売", isScrollrect.content, () =>
            {
                // Sells using the unique ID and count fields.
                StartRequest(CommunicationParameter.InventorySale);
            });
            SetInputTitle(lScroll.content, "(ユニークID:10010,10020,10030)");
            SetButton("スタミナ回復", isScrollrect.content, () =>
            {
                // Sends only the unique ID field. The label above lists example IDs to type in.
                StartRequest(CommunicationParameter.InventoryRecovery);
            });
            SetInputTitle(lScroll.content, "(ショップID、設置家具、撤去家具)");
            SetButton("インテリアデータ保存", isScrollrect.content, () =>
            {
                // Sends the shop ID, interior text, grid and score totals, and the parsed install
                // and removal pairs.
                StartRequest(CommunicationParameter.InventorySave);
            });
            SetInputTitle(lScroll.content, "(マイセットNo)");
            SetButton("マイセット呼出", isScrollrect.content, () =>
            {
                // The my-set read, save and delete buttons all use the my-set number field. Save
                // also sends the name and interior fields.
                StartRequest(CommunicationParameter.InventoryMysetRead);
            });
            SetInputTitle(lScroll.content, "(マイセットNo、マイセット名、インテリア)");
            SetButton("マイセット保存", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.InventoryMysetSave);
            });
            SetInputTitle(lScroll.content, "(マイセットNo)");
            SetButton("マイセット削除", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.InventoryMysetDelete);
            });





            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "ガチャ画面", LayoutType.header);
            SetInputTitle(lScroll.content, "ガチャID");
            SetInputText(CommunicationParameterInput.GachaID, lScroll.content, "");
            SetInputTitle(lScroll.content, "ガチャタイプ　１単ガチャ、２連ガチャ");
            // Gacha type field, defaulting to "0". Its label gives 1 and 2 as the values to type.
            SetInputText(CommunicationParameterInput.GachaPlayType, lScroll.content, "0");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "ガチャ");
            SetButton("ガチャ一覧　api gacha list", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.GachaList);
            });
            SetButton("ガチャプレイ　api gacha play", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.GachaPlay);
            });

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "レコード", LayoutType.header);
            SetInputTitle(lScroll.content, "何日前");
            // Number of days back. The RecordHistory case parses it and passes it to
            // RecordHistory; a blank field becomes 0.
            SetInputText(CommunicationParameterInput.RecordDaysAgo, lScroll.content, "");
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "レコード");
            SetButton("レコードメイン画面　api record grade", isScrollrect.content, () =>
            {
                // Needs no input. The output lists grade and play-count fields rather than the raw
                // response.
                StartRequest(CommunicationParameter.RecordGrade);
            });

            SetButton("プレイ履歴　api record history", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.RecordHistory);
            });

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "課金", LayoutType.header);
            SetInputTitle(lScroll.content, "＝＝＝＝＝＝");
            SetInputTitle(lScroll.content, "課金");
            SetButton("課金リスト　api billing list", isScrollrect.content, () =>
            {
                // Lists purchasable items. The output is the raw response followed by one block
                // per item.
                StartRequest(CommunicationParameter.BillingList);
            });
            SetButton("課金　Android通知　api billing purchase android", isScrollrect.content, () =>
            {
                // Calls the Android purchase notification with fixed arguments, ignoring the input
                // fields.
                StartRequest(CommunicationParameter.BillingPurchaseAndroid);
            });
            SetButton("課金　Android通知　api billing purchase iOS", isScrollrect.content, () =>
            {
                // Calls the iOS purchase notification with a fixed argument and also echoes the
                // debug and raw text through DebugViewLog.
                StartRequest(CommunicationParameter.BillingPurchaseiOS);
            });

            SetInputTitle(lScroll.content, "＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝", LayoutType.separator);
            SetInputTitle(lScroll.content, "通信", LayoutType.header);
            // These three buttons exercise the transport directly instead of WebApiManager. None
            // of them writes isStartString or isEndString, so the output panel shows only the
            // status change and the previous request's text.
            SetButton("通信テスト WWW", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.WWWTest);
            });
            SetButton("通信テスト Get", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.GetTest);
            });
            SetButton("通信テスト Post", isScrollrect.content, () =>
            {
                StartRequest(CommunicationParameter.PostTest);
            });

            // Created after every control, so it is laid out below the input scroll view in the
            // base panel's vertical layout. SetText adds all output rows to its content.
            ScrollRect lOutPutScroll = InterfaceUI.CreateScrollView(lBase, "scrollrect", true);
            isOutPutScrollRect = lOutPutScroll;
            lOutPutScroll.GetComponent<Image>().color = new Color(255, 255, 255, 0.15686275f);
            // Same padding and spacing as the input list, so output rows line up with the controls
            // above.
            VerticalLayoutGroup lOutPutgrp = lOutPutScroll.content.gameObject.GetComponent<VerticalLayoutGroup>();
            lOutPutgrp.padding = new RectOffset(10, 10, 10, 10);
            lOutPutgrp.spacing = 10;

            // Fixed title row of the output panel. It isn't added to isOutTexts, so DelTextAll
            // never removes it and it stays above every redraw.
            RectTransform lOutPut20 = InterfaceUI.CreateUI(lOutPutScroll.content, "Text");
            LayoutElement lOutPutLayout = lOutPut20.gameObject.AddComponent<LayoutElement>();
            lOutPutLayout.preferredWidth = 540;
            lOutPutLayout.preferredHeight = 40;
            Text lOutPutTet = InterfaceUI.CreateText(lOutPut20, "title", "通信試験 出力結果");
            lOutPutTet.color = Color.white;
            lOutPutTet.resizeTextForBestFit = true;
        }




        /// <summary>
        /// Starts the hash coroutine only when no other request or hash is running. A click while
        /// busy is dropped rather than queued.
        /// </summary>
        private void StartRequestHash()
        {
            if (isStatus == Status.non)
            {
                StartCoroutine(RequestHash());
            }
        }
        /// <summary>
        /// Converts the hash field's text to UTF-8 bytes and stores the result of
        /// WebApiManager.CreateHash in isEndString. The field text itself goes to isStartString.
        /// The sequence runs over three frames: Update draws the Send state with the old strings,
        /// sees no change in the middle frame, and then draws the final non state with the new
        /// strings.
        /// </summary>
        private IEnumerator RequestHash()
        {
            isStatus = Status.Send;
            // This yield gives Update one frame in which isStatus differs from isOutStatus, so the
            // Send state is drawn before the hash is computed.
            yield return null;
            isStartString = isStatusParameterInput[CommunicationParameterInput.hash].text;
            // CreateHash receives the UTF-8 encoding, so a non-ASCII character contributes two to
            // four bytes to the input. For example, "a" gives one byte and a three-byte kana gives
            // three.
            isEndString = WebApiManager.Instance.CreateHash(Encoding.UTF8.GetBytes(isStartString));
            yield return null;
            // This returns straight to non without passing through Response. The next Update
            // therefore draws the non state, which is when the new strings first appear.
            isStatus = Status.non;

        }






        /// <summary>
        /// One value per request button. Request switches on it to choose which WebApiManager call
        /// to make and how to show the result.
        /// </summary>
        private enum CommunicationParameter
        {
            non,
            cheat,
            cheat0,
            cheat1,
            cheat2,
            cheat3,
            cheat4,
            authStart,
            authAgree,
            authRegist,
            authLogin,
            authContinue,
            homeShop,
            noticeList,
            pboxList,
            pboxGet,
            pboxGetAll,
            friendList,
            friendInput,
            friendJoin,
            friendRelease,
            friendLine,
            InventoryList,
            InventoryFurnlist,
            InventorySale,
            InventoryRecovery,
            InventorySave,
            InventoryMysetRead,
            InventoryMysetSave,
            InventoryMysetDelete,
            GachaList,
            GachaPlay,
            RecordGrade,
            RecordHistory,
            BillingList,
            BillingPurchaseAndroid,
            BillingPurchaseiOS,
            WWWTest,
            GetTest,
            PostTest,
        }
        /// <summary>
        /// Starts Request only when isStatus is non. While a request runs, every button routed here
        /// does nothing, which keeps the shared strings and status consistent.
        /// </summary>
        private void StartRequest(CommunicationParameter inParameter)
        {
            if (isStatus == Status.non)
            {
                StartCoroutine(Request(inParameter));
            }
        }
        /// <summary>
        /// Runs one request chosen by inParameter. It sets Send and yields so the output shows that
        /// state, runs the matching case, then sets Response and yields one frame so the result is
        /// drawn, and finally sets non. Most cases capture the result through the success and error
        /// callbacks into locals, copy the ApiConnection debug string and the response text into
        /// the shared strings, and report or log any error.
        /// </summary>
        private IEnumerator Request(CommunicationParameter inParameter)
        {
            isStatus = Status.Send;
            // Lets Update draw the Send state, still with the previous strings, before the case
            // starts its call.
            yield return null;

            // A value with no matching case leaves the switch immediately, and the status sequence
            // below still runs; the non case has nothing to do.
            switch (inParameter)
            {
                case CommunicationParameter.non:
                    break;
                // Sends the typed command through AdmincmdCheat. The cheat cases share this shape:
                // three locals that the callbacks fill, a yield that waits for the call, and then
                // three independent checks. The ApiConnection gives the sent text, the response
                // gives the raw text and new stats, and the error is reported last.
                case CommunicationParameter.cheat:
                    {
                        // Declared null so the checks below can tell which callbacks actually ran.
                        // If neither runs, all three stay null and nothing below changes any
                        // state.
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        // Yielding the routine returned by AdmincmdCheat makes Unity wait until it
                        // finishes. The lambdas capture these locals, so their values are settled
                        // by the time the checks run.
                        yield return WebApiManager.Instance.AdmincmdCheat(isStatusParameterInput[CommunicationParameterInput.command].text,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        // Only the ApiConnection carries the sent-request text. Without it,
                        // isStartString keeps the previous request's value.
                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        // On success the raw response becomes the received text, and the user's
                        // stats are copied into PlayData so other screens see the changed values.
                        // The home-screen fields on this panel keep the numbers they were built
                        // with.
                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            // The last stamina timestamp is copied along with the stamina values,
                            // so PlayData keeps both consistent with the server's latest stamina
                            // state.
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;

                        }

                        // Checked after both strings are set, so the output already holds the
                        // request and any raw response when the error is reported.
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            ( ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }

                    break;
                case CommunicationParameter.cheat0:
                    {
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        // Sends a fixed command instead of the command field, then handles the
                        // result exactly like the cheat case.
                        yield return WebApiManager.Instance.AdmincmdCheat("stmnmax",
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }

                    break;
                case CommunicationParameter.cheat1:
                    {
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        // The first of three sequential addp calls, for point types 1, 2 and 3.
                        // All three reuse the same locals, so each success replaces the strings
                        // and PlayData values left by the one before.
                        yield return WebApiManager.Instance.AdmincmdCheat("addp 1 10000",
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                        // The second call starts only after the first has finished, because each
                        // yield waits for its routine. The calls never overlap.
                        yield return WebApiManager.Instance.AdmincmdCheat("addp 2 10000",
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                        // The third call. The output the user finally sees and the values left in
                        // PlayData come from this last response.
                        yield return WebApiManager.Instance.AdmincmdCheat("addp 3 10000",
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }


                    break;
                case CommunicationParameter.cheat2:
                    {
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        //家具マスターから、家具を取得する
                        var list = InteriorManager.Instance.GetList();
                        // Collects the itemId of every entry in InteriorManager's list, so a
                        // random pick can index it as a plain string list.
                        List<string> ary = new List<string>();
                        foreach (var item in list)
                        {
                            ary.Add(item.itemId);

                        }

                        //家具をランダムで１個追加する
                        string lString = "addfurn " + ary[UnityEngine.Random.Range(0, ary.Count)] + " " + UnityEngine.Random.Range(1,10);



                        // The command is "addfurn", a random ID and a random count.
                        // UnityEngine.Random.Range with int arguments excludes its maximum, so
                        // with 5 IDs the index is 0 to 4 and the count is 1 to 9. Indexing the ID
                        // list requires it to hold at least one entry.
                        yield return WebApiManager.Instance.AdmincmdCheat(lString,
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }


                    }


                    break;
                case CommunicationParameter.cheat3:
                    {
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        //家具マスターから、家具を取得する
                        var list = InteriorManager.Instance.GetList();
                        List<string> ary = new List<string>();
                        foreach (var item in list)
                        {
                            ary.Add(item.itemId);

                        }


                        // Loops once per collected ID, but each pass draws its ID at random, so an
                        // ID can be picked more than once or not at all. A list of 3 IDs gives
                        // exactly 3 addfurn calls.
                        foreach (var item in ary)
                        {
                            //家具をランダムで１個追加する
                            string lString = "addfurn " + ary[UnityEngine.Random.Range(0, ary.Count)] + " " + UnityEngine.Random.Range(1, 10);
                            // Each call waits for the previous one, so the calls run strictly one
                            // after another. The on-screen strings and PlayData end up reflecting
                            // the last pass.
                            yield return WebApiManager.Instance.AdmincmdCheat(lString,
                                (res, apiRet) =>
                                {
                                    webApiManagerRespons = res;
                                    apiConnection = apiRet;
                                },
                                (error) =>
                                {
                                    webApiManagerError = error;
                                });

                            if (apiConnection != null)
                            {
                                isStartString = apiConnection.GetDebugString();
                            }

                            if (webApiManagerRespons != null)
                            {
                                isEndString = webApiManagerRespons.responseRawData;

                                PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                                PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                                PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                                PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                                PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                                PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                                PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                                PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                                PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                            }
                            if (webApiManagerError != null)
                            {
                                //アラートでエラーを通知
                                (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                            }

                        }




                    }


                    break;
                case CommunicationParameter.cheat4:
                    {
                        WebApiManager.AdmincmdCheatResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        //家具マスターから、家具を取得する
                        var list = InteriorManager.Instance.GetList();
                        List<string> ary = new List<string>();
                        foreach (var item in list)
                        {
                            ary.Add(item.itemId);

                        }


                        // Sends the fixed rewind command with the value 36, which matches this
                        // button's label of a 36-hour rewind.
                        string lString = "rewind 36";
                        yield return WebApiManager.Instance.AdmincmdCheat(lString,
                                (res, apiRet) =>
                                {
                                    webApiManagerRespons = res;
                                    apiConnection = apiRet;
                                },
                                (error) =>
                                {
                                    webApiManagerError = error;
                                });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.isLevel = webApiManagerRespons.userLevel;
                            PlayData.Instance.isStamina = webApiManagerRespons.nowStamina;
                            PlayData.Instance.isStaminaMax = webApiManagerRespons.maxStamina;
                            PlayData.Instance.isLastStaminaTimestamp = webApiManagerRespons.lastStaminaTimestamp;
                            PlayData.Instance.isExp = webApiManagerRespons.nowExp;
                            PlayData.Instance.isExpMax = webApiManagerRespons.maxExp;
                            PlayData.Instance.isMoney = webApiManagerRespons.goldPoint;
                            PlayData.Instance.isMaterial = webApiManagerRespons.materiaPoint;
                            PlayData.Instance.isNice = webApiManagerRespons.howNicePoint;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }


                    }


                    break;
                // First-launch registration. It parses the app and data version fields, reads the
                // push token text, and calls AuthStart. On success it stores the new identity in
                // PlayData and the session ID in WebApiManager, then mirrors the identity into the
                // on-screen fields.
                case CommunicationParameter.authStart:
                    {
                        WebApiManager.AuthStartResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        int lisInputversion = 0;
                        // TryParse leaves 0 in the out variable when parsing fails. For example, a
                        // field containing "1.2" or an empty string sends version 0.
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authAppVer].text, out lisInputversion);
                        int lisInputMasterVer = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authDataVer].text, out lisInputMasterVer);
                        string lisPushToken = isStatusParameterInput[CommunicationParameterInput.authPsthToken].text;

                        // The session ID set below is held by WebApiManager, so later calls to
                        // WebApiManager depend on this call, or on authContinue, having succeeded
                        // first.
                        yield return WebApiManager.Instance.AuthStart(lisInputversion, lisInputMasterVer, lisPushToken,
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            // These PlayData writes are what authLogin and authContinue read
                            // later, especially LoginId, so running authStart changes what those
                            // buttons send.
                            PlayData.Instance.LoginId = webApiManagerRespons.loginId;
                            PlayData.Instance.UserCode = webApiManagerRespons.usercode;
                            PlayData.Instance.UserID = webApiManagerRespons.userId;
                            WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;

                            // Refreshes the identity fields so the screen matches what was just
                            // stored. Without this step they would keep the values captured when
                            // SetDebug built the panel.
                            isStatusParameterInput[CommunicationParameterInput.authLoginId].text = webApiManagerRespons.loginId;
                            isStatusParameterInput[CommunicationParameterInput.userId].text = webApiManagerRespons.userId.ToString();
                            isStatusParameterInput[CommunicationParameterInput.userCode].text = webApiManagerRespons.usercode.ToString();

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Sends the parsed terms version. On success only the received text is updated;
                // PlayData isn't changed.
                case CommunicationParameter.authAgree:
                    {
                        WebApiManager.AuthAgreeResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        int lisInputKiyakuVer = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authKiyakuVer].text, out lisInputKiyakuVer);


                        // The routine is stored first and yielded on the next step; the result is
                        // the same as yielding the call directly, as the other cases do.
                        var lVar = WebApiManager.Instance.AuthAgree(lisInputKiyakuVer,
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        yield return lVar;

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }
                    break;
                // Registers the nickname typed in the field. On success it saves the returned name
                // and a probability value from the response into PlayData.
                case CommunicationParameter.authRegist:
                    {
                        WebApiManager.AuthRegistResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        string lNickName = isStatusParameterInput[CommunicationParameterInput.authNikName].text;


                        var lVar = WebApiManager.Instance.AuthRegist(lNickName,
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        yield return lVar;

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            PlayData.Instance.Nickname = webApiManagerRespons.isName;

                            PlayData.Instance.PhonemeSendProbability = webApiManagerRespons.phonemeSendProbability;
                            // Writes the server's version of the name back into the field, so
                            // whatever the server returned replaces the typed name.
                            isStatusParameterInput[CommunicationParameterInput.authNikName].text = webApiManagerRespons.isName;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }
                    break;
                // Logs in with the stored login ID plus the parsed versions and the push token. On
                // success the returned name replaces both PlayData.Nickname and the nickname
                // field.
                case CommunicationParameter.authLogin:
                    {
                        WebApiManager.AuthLoginResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        // Taken from PlayData, not from the login ID field, so it is whatever
                        // authStart last stored.
                        string lInputLoginid = PlayData.Instance.LoginId;

                        int lisInputVersion = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authAppVer].text, out lisInputVersion);

                        int lisInputMasterVer = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authDataVer].text, out lisInputMasterVer);

                        string lisPushToken = isStatusParameterInput[CommunicationParameterInput.authPsthToken].text;

                        yield return WebApiManager.Instance.AuthLogin(lInputLoginid, lisInputVersion, lisInputMasterVer, lisPushToken,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            PlayData.Instance.Nickname = webApiManagerRespons.isName;
                            isStatusParameterInput[CommunicationParameterInput.authNikName].text = webApiManagerRespons.isName;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }
                    }
                    break;
                // Continues an existing account with the stored login ID, versions and push token.
                // On success it saves the returned point value, replaces PlayData.UserID and sets
                // the new session ID on WebApiManager.
                case CommunicationParameter.authContinue:
                    {

                        WebApiManager.AuthContinueResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        string lInputLoginid = PlayData.Instance.LoginId;
                        int lisInputversion = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authAppVer].text, out lisInputversion);
                        int lisInputMasterVer = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.authDataVer].text, out lisInputMasterVer);
                        string lisPushToken = isStatusParameterInput[CommunicationParameterInput.authPsthToken].text;

                        yield return WebApiManager.Instance.AuthContinue(lInputLoginid, lisInputversion, lisInputMasterVer, lisPushToken,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            PlayData.Instance.ContainmentPoint = webApiManagerRespons.continuePoint;
                            PlayData.Instance.UserID = webApiManagerRespons.userID;
                            // The session ID is replaced here just as in authStart, so later calls
                            // use the session from whichever of the two ran last.
                            WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Requests the shop data for the store number typed in the home section. Only the
                // raw response is shown.
                case CommunicationParameter.homeShop:
                    {
                        WebApiManager.HomeShopResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        int lstoreNo = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.storeNo].text, out lstoreNo);

                        yield return WebApiManager.Instance.HomeShop(lstoreNo,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Requests one page of the present box. A blank page field is sent as 0.
                case CommunicationParameter.pboxList:
                    {
                        WebApiManager.PboxListResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int PboxPageNo = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.PboxPageNo].text, out PboxPageNo);


                        yield return WebApiManager.Instance.PboxList(PboxPageNo,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Parses the two pbox fields and passes them to PboxGet in the order written. Only
                // the raw response is shown.
                case CommunicationParameter.pboxGet:
                    {
                        WebApiManager.PboxGetResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        int PboxPageNo = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.PboxUniqueID].text, out PboxPageNo);
                        int lisUniqueId = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.PboxPageNo].text, out lisUniqueId);


                        yield return WebApiManager.Instance.PboxGet(PboxPageNo, lisUniqueId,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Takes no input. PboxGetAll receives only the callbacks, and the result is shown
                // as raw text.
                case CommunicationParameter.pboxGetAll:
                    {
                        WebApiManager.PboxGetAllResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        yield return WebApiManager.Instance.PboxGetAll(
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                        }

                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                // Requests one page of notices using the parsed page number field.
                case CommunicationParameter.noticeList:
                    {
                        WebApiManager.NoticeListResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int NoticePageNo = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.NoticePageNo].text, out NoticePageNo);

                        yield return WebApiManager.Instance.NoticeList(NoticePageNo,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            //アラートでエラーを通知
                            (ErrorCode.NET_ERROR).Throw(webApiManagerError.debugMessage);
                        }

                    }
                    break;
                case CommunicationParameter.friendList:
                    {

                    }
                    break;
                case CommunicationParameter.friendInput:
                    {

                    }
                    break;
                case CommunicationParameter.friendJoin:
                    {

                    }
                    break;
                case CommunicationParameter.friendRelease:
                    {

                    }
                    break;
                case CommunicationParameter.friendLine:
                    {

                    }
                    break;
                // Fetches the whole inventory and shows a readable summary. The errors from this
                // case and every case after it are only written to Debug.Log, not raised through
                // ErrorCode, so the status sequence always finishes.
                case CommunicationParameter.InventoryList:
                    {
                        WebApiManager.InventoryListResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        yield return WebApiManager.Instance.InventoryList(
                            (res, apiRet) =>
                            {
                                webApiManagerRespons = res;
                                apiConnection = apiRet;
                            },
                            (error) =>
                            {
                                webApiManagerError = error;
                            });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            // isEndString is rebuilt from here as a readable summary that starts
                            // with the response code. The output panel shows this summary rather
                            // than the raw response.
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";

                            isEndString += "◆所持家具一覧：\n";
                            // An empty list prints a single no-data line instead of dividers, so
                            // every section heading is followed by something.
                            if (webApiManagerRespons.isHaveFurnitures.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                // Each entry adds a divider and three lines: unique ID, item ID
                                // and count.
                                foreach (var item in webApiManagerRespons.isHaveFurnitures)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　ユニークID：" + item.uniqueId + "\n";
                                    isEndString += "　アイテムID：" + item.itemId + "\n";
                                    isEndString += "　所持個数：" + item.num + "\n";
                                }

                                // One closing divider follows the last entry, so N entries produce
                                // N+1 divider lines. For example, 2 items give 3 dividers.
                                isEndString += "------------------------------\n";
                            }
                            isEndString += "◆NEWタブ用所持家具一覧：\n";
                            // Same layout as the section above, for the furniture list shown in
                            // the new-items tab.
                            if (webApiManagerRespons.isNewHaveFurnitures.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isNewHaveFurnitures)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　ユニークID：" + item.uniqueId + "\n";
                                    isEndString += "　アイテムID：" + item.itemId + "\n";
                                    isEndString += "　所持個数：" + item.num + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }
                            // Consumable items use the same three-line entry format.
                            isEndString += "◆所持消費アイテム一覧：\n";
                            if (webApiManagerRespons.isHaveItems.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isHaveItems)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　ユニークID：" + item.uniqueId + "\n";
                                    isEndString += "　アイテムID：" + item.itemId + "\n";
                                    isEndString += "　所持個数：" + item.num + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }
                            // Icons reuse the entry shape, with itemId labelled as the icon ID.
                            isEndString += "◆所持ユーザアイコン一覧：\n";
                            if (webApiManagerRespons.isHaveIcons.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isHaveIcons)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　ユニークID：" + item.uniqueId + "\n";
                                    isEndString += "　アイコンID：" + item.itemId + "\n";
                                    isEndString += "　所持個数：" + item.num + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }
                            // My-set entries print the set number, name and interior data instead
                            // of an ID and count.
                            isEndString += "◆マイセットデータ：\n";
                            if (webApiManagerRespons.isMySets.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isMySets)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　マイセット番号：" + item.mySetNo + "\n";
                                    isEndString += "　セット名：" + item.mySetName + "\n";
                                    isEndString += "　インテリアデータ：" + item.interiorData + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }

                        }
                        // Only logs a fixed message; the error's debug text isn't shown, so the
                        // output panel may just keep the previous received text.
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Like InventoryList, but the response has only the furniture and my-set sections,
                // which are formatted the same way.
                case CommunicationParameter.InventoryFurnlist:
                    {
                        WebApiManager.InventoryFurnListResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;


                        yield return WebApiManager.Instance.InventoryFurnList(
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";

                            isEndString += "◆所持家具一覧：\n";
                            if (webApiManagerRespons.isHaveFurnitures.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isHaveFurnitures)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　ユニークID：" + item.uniqueId + "\n";
                                    isEndString += "　アイテムID：" + item.itemId + "\n";
                                    isEndString += "　所持個数：" + item.num + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }

                            isEndString += "◆マイセットデータ：\n";
                            if (webApiManagerRespons.isMySets.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isMySets)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　マイセット番号：" + item.mySetNo + "\n";
                                    isEndString += "　セット名：" + item.mySetName + "\n";
                                    isEndString += "　インテリアデータ：" + item.interiorData + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Sells the given number of the item with the typed unique ID. The summary lists
                // the response code and the user's stats returned by the call, and PlayData isn't
                // updated.
                case CommunicationParameter.InventorySale:
                    {
                        WebApiManager.InventorySaleResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        // A blank or non-numeric ID or count is sent as 0.
                        int UniqueId = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryUniqueID].text, out UniqueId);

                        int num = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryNum].text, out num);

                        yield return WebApiManager.Instance.InventorySale(UniqueId, num,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                            // Each line reads a flat field of the sale response. The recovery case
                            // below reads the same stats through a nested user-info object
                            // instead.
                            isEndString += "ユーザレベル：" + webApiManagerRespons.userLevel.ToString() + "\n";
                            isEndString += "現在のスタミナ：" + webApiManagerRespons.nowStamina.ToString() + "\n";
                            isEndString += "最大のスタミナ：" + webApiManagerRespons.maxStamina.ToString() + "\n";
                            isEndString += "最終スタミナ更新日時：" + webApiManagerRespons.lastStaminaTimestamp.ToString() + "\n";
                            isEndString += "現在の経験値：" + webApiManagerRespons.nowExp.ToString() + "\n";
                            isEndString += "最大の経験値：" + webApiManagerRespons.maxExp.ToString() + "\n";
                            isEndString += "マテリアルポイント：" + webApiManagerRespons.materiaPoint.ToString() + "\n";
                            isEndString += "ゴールドポイント：" + webApiManagerRespons.goldPoint.ToString() + "\n";
                            isEndString += "いいねポイント：" + webApiManagerRespons.howNicePoint.ToString() + "\n";
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Uses the item with the typed unique ID to recover stamina. The summary shows the
                // user stats from the response's nested user info, and PlayData isn't updated here
                // either.
                case CommunicationParameter.InventoryRecovery:
                    {
                        WebApiManager.InventoryRecoveryResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int UniqueId = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryUniqueID].text, out UniqueId);

                        yield return WebApiManager.Instance.InventoryRecovery(UniqueId,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                            isEndString += "ユーザレベル：" + webApiManagerRespons.responseUserInfo.level.ToString() + "\n";
                            isEndString += "現在のスタミナ：" + webApiManagerRespons.responseUserInfo.battery.ToString() + "\n";
                            isEndString += "最大のスタミナ：" + webApiManagerRespons.responseUserInfo.maxBattery.ToString() + "\n";
                            isEndString += "最終スタミナ更新日時：" + webApiManagerRespons.responseUserInfo.batteryDate.ToString() + "\n";
                            isEndString += "現在の経験値：" + webApiManagerRespons.responseUserInfo.nowExp.ToString() + "\n";
                            isEndString += "最大の経験値：" + webApiManagerRespons.responseUserInfo.maxExp.ToString() + "\n";
                            // The three point totals come from the nested currency object of the
                            // user info.
                            isEndString += "マテリアルポイント：" + webApiManagerRespons.responseUserInfo.currency.material.ToString() + "\n";
                            isEndString += "ゴールドポイント：" + webApiManagerRespons.responseUserInfo.currency.gold.ToString() + "\n";
                            isEndString += "いいねポイント：" + webApiManagerRespons.responseUserInfo.currency.iinePoint.ToString() + "\n";
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Saves an interior layout. It parses the shop ID and both totals, takes the
                // interior text unchanged, and builds the install and removal lists as pairs of
                // integers before calling InventorySave. Only the response code is shown.
                case CommunicationParameter.InventorySave:
                    {
                        WebApiManager.InventorySaveResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int ShopId = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.ShopId].text, out ShopId);

                        string Interior = isStatusParameterInput[CommunicationParameterInput.InventoryInterior].text;
                        // Total grid count, parsed with the same fall-back to 0 as every other
                        // numeric field.
                        int TotalDrid = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.TotalGridNum].text, out TotalDrid);

                        int TotalScore = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.TotalInteriorScore].text, out TotalScore);


                        // Each element is a two-item array holding an ID and its count. The list
                        // stays empty when the ID field is blank or the fields don't pair up.
                        List<int[]> Installation = new List<int[]>();

                        // A blank ID field skips the parsing entirely, so an empty install list is
                        // sent.
                        if (!String.IsNullOrEmpty(isStatusParameterInput[CommunicationParameterInput.InstallationList].text))
                        {
                            //全部入ってたら
                            var itemIDary = isStatusParameterInput[CommunicationParameterInput.InstallationList].text.Split(',');
                            // Split on an empty count field still returns one empty element. For
                            // example, IDs "101" with counts "" give lengths 1 and 1 and pass the
                            // length check here.
                            var itemCntary = isStatusParameterInput[CommunicationParameterInput.InstallationCnt].text.Split(',');
                            // The ID and count fields must split into the same number of parts.
                            // For example, "1,2,3" against "1,2" fails here and the list stays
                            // empty.
                            if (0 < itemIDary.Length && itemIDary.Length == itemCntary.Length)
                            {
                                //数値であること
                                List<int> list1 = new List<int>();
                                // Parts that aren't integers are skipped rather than stored, so
                                // the two lists can end up different in length even after the
                                // check above.
                                foreach (var item in itemIDary)
                                {
                                    int temp = 0;
                                    if (int.TryParse(item, out temp))
                                    {
                                        list1.Add(temp);
                                    }
                                }
                                List<int> list2 = new List<int>();

                                foreach (var item in itemCntary)
                                {
                                    int temp = 0;
                                    if (int.TryParse(item, out temp))
                                    {
                                        list2.Add(temp);
                                    }
                                }
                                // A second length check after parsing. For example, IDs "101,x"
                                // and counts "1,2" give [101] and [1,2], so nothing is added. IDs
                                // "101" with counts "" give [101] and [], so nothing is added
                                // either.
                                if (list1.Count == list2.Count)
                                {
                                    for (int i = 0; i < list1.Count; i++)
                                    {
                                        // Pairs matching positions. For example, [101,102] and
                                        // [1,2] become [101,1] and [102,2].
                                        int[] fg = {
                                            list1[i],
                                            list2[i],
                                        };
                                        Installation.Add(fg);
                                    }

                                }
                            }
                        }
                        // Removal pairs follow the same rules as the installation pairs, using the
                        // removal fields.
                        List<int[]> Remoal = new List<int[]>();

                        if (!String.IsNullOrEmpty(isStatusParameterInput[CommunicationParameterInput.RemovalList].text))
                        {
                            //全部入ってたら
                            var itemIDary = isStatusParameterInput[CommunicationParameterInput.RemovalList].text.Split(',');
                            var itemCntary = isStatusParameterInput[CommunicationParameterInput.RemovalCnt].text.Split(',');
                            if (0 < itemIDary.Length && itemIDary.Length == itemCntary.Length)
                            {
                                //数値であること
                                List<int> list1 = new List<int>();
                                foreach (var item in itemIDary)
                                {
                                    int temp = 0;
                                    if (int.TryParse(item, out temp))
                                    {
                                        list1.Add(temp);
                                    }
                                }
                                List<int> list2 = new List<int>();

                                foreach (var item in itemCntary)
                                {
                                    int temp = 0;
                                    if (int.TryParse(item, out temp))
                                    {
                                        list2.Add(temp);
                                    }
                                }
                                if (list1.Count == list2.Count)
                                {
                                    for (int i = 0; i < list1.Count; i++)
                                    {
                                        int[] fg = {
                                            list1[i],
                                            list2[i],

                                        };
                                        Remoal.Add(fg);
                                    }

                                }
                            }
                        }

                        // The lists become arrays of two-element arrays. Either array can be empty
                        // when its field was blank or didn't pair up.
                        yield return WebApiManager.Instance.InventorySave(ShopId, Interior, TotalDrid, TotalScore, Installation.ToArray(), Remoal.ToArray(),
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Reads the my-set with the typed number and shows only its interior data.
                case CommunicationParameter.InventoryMysetRead:
                    {
                        WebApiManager.InventoryMySetReadResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int num = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryMySetNo].text, out num);

                        yield return WebApiManager.Instance.InventoryMySetRead(num,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "インテリアデータ：" + webApiManagerRespons.interiorData + "\n";


                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Saves the typed number, name and interior text as a my-set. The summary lists
                // the response code and every my-set the response returns.
                case CommunicationParameter.InventoryMysetSave:
                    {
                        WebApiManager.InventoryMySetSaveResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int num = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryMySetNo].text, out num);
                        string name = isStatusParameterInput[CommunicationParameterInput.InventoryMySetName].text;
                        string inter = isStatusParameterInput[CommunicationParameterInput.InventoryInterior].text;
                        yield return WebApiManager.Instance.InventoryMySetSave(num, name, inter,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";

                            isEndString += "◆マイセットデータ：\n";
                            if (webApiManagerRespons.isMySets.Count <= 0)
                            {
                                isEndString += "　データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.isMySets)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　マイセット番号：" + item.mySetNo + "\n";
                                    isEndString += "　セット名：" + item.mySetName + "\n";
                                    isEndString += "　インテリアデータ：" + item.interiorData + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Deletes the my-set with the typed number. Only the response code is shown.
                case CommunicationParameter.InventoryMysetDelete:
                    {
                        WebApiManager.InventoryMySetDeleteResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int num = 0;
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.InventoryMySetNo].text, out num);
                        yield return WebApiManager.Instance.InventoryMySetDelete(num,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Fetches grade data. The summary shows the four scores and the play and clear
                // counts for each content type. The raw response isn't shown in this case.
                case CommunicationParameter.RecordGrade:
                    {
                        WebApiManager.RecordGradeResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;

                        yield return WebApiManager.Instance.RecordGrade(
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                            isEndString += "発音評価：" + webApiManagerRespons.gradeData.pronunciationEval.ToString() + "\n";
                            isEndString += "印象評価：" + webApiManagerRespons.gradeData.impressionEval.ToString() + "\n";
                            isEndString += "流暢評価：" + webApiManagerRespons.gradeData.fluencyEval.ToString() + "\n";
                            isEndString += "総合評価：" + webApiManagerRespons.gradeData.judgement.ToString() + "\n";
                            isEndString += "クエストプレイ回数：" + webApiManagerRespons.gradeData.questPlayCount.ToString() + "\n";
                            isEndString += "クエストクリア回数：" + webApiManagerRespons.gradeData.questClearCount.ToString() + "\n";
                            isEndString += "ストーリープレイ回数：" + webApiManagerRespons.gradeData.storyPlayCount.ToString() + "\n";
                            isEndString += "ストーリークリア回数：" + webApiManagerRespons.gradeData.storyClearCount.ToString() + "\n";
                            isEndString += "ミニレッスンプレイ回数：" + webApiManagerRespons.gradeData.miniLessonPlayCount.ToString() + "\n";
                            isEndString += "ミニレッスンクリア回数：" + webApiManagerRespons.gradeData.miniLessonClearCount.ToString() + "\n";
                            isEndString += "発話トレーニングプレイ回数：" + webApiManagerRespons.gradeData.speechTrainingPlayCount.ToString() + "\n";
                            isEndString += "発話トレーニングクリア回数：" + webApiManagerRespons.gradeData.speechTrainingClearCount.ToString() + "\n";
                            isEndString += "SayItプレイ回数：" + webApiManagerRespons.gradeData.sayItPlayCount.ToString() + "\n";
                            isEndString += "SayItクリア回数：" + webApiManagerRespons.gradeData.sayItClearCount.ToString() + "\n";
                            isEndString += "ロールプレイプレイ回数：" + webApiManagerRespons.gradeData.rolePlayPlayCount.ToString() + "\n";
                            // The last line has no trailing newline, unlike the other summaries.
                            isEndString += "ロールプレイクリア回数：" + webApiManagerRespons.gradeData.rolePlayClearCount.ToString();
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Fetches play history for the day offset typed in the days-ago field. The summary
                // shows the response code, the date returned, and one block per history entry.
                case CommunicationParameter.RecordHistory:
                    {
                        WebApiManager.RecordHistoryResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        int lpage = 0;
                        // Parsed from the days-ago field into lpage and passed as the first
                        // argument to RecordHistory.
                        int.TryParse(isStatusParameterInput[CommunicationParameterInput.RecordDaysAgo].text, out lpage);
                        yield return WebApiManager.Instance.RecordHistory(lpage,
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = "レスポンスコード：" + webApiManagerRespons.responseCode.ToString() + "\n";
                            isEndString += "年月日:" + webApiManagerRespons.date + "\n";
                            // An empty history prints one no-data line without dividers, matching
                            // the inventory summaries.
                            if (webApiManagerRespons.historyList.Count <= 0)
                            {
                                isEndString += "データがありません。\n";
                            }
                            else
                            {
                                foreach (var item in webApiManagerRespons.historyList)
                                {
                                    isEndString += "------------------------------\n";
                                    isEndString += "　コンテンツ区分：" + item.contentCategory.ToString() + "\n";
                                    isEndString += "　コンテンツ名：" + item.contentName + "\n";
                                    isEndString += "　LPTまたはQCR：" + item.mode.ToString() + "\n";
                                    isEndString += "　発音スコア：" + item.pronunciation.ToString() + "\n";
                                    isEndString += "　印象スコア：" + item.impression.ToString() + "\n";
                                    isEndString += "　流暢スコア：" + item.fluency.ToString() + "\n";
                                    isEndString += "　会話内容スコア：" + item.talkScore.ToString() + "\n";
                                    isEndString += "　総合：" + item.overall.ToString() + "\n";
                                    isEndString += "　正解数：" + item.correctNum + "\n";

                                    // The play time is converted through Utility.GetLocalDateTime
                                    // before formatting, so the time shown follows the device's
                                    // local time.
                                    var ldate = Utility.GetLocalDateTime(item.playTime);

                                    // The year is zero-padded to four digits and the other parts
                                    // to two. For example, hour 9 and minute 5 print as 09:05.
                                    string st = string.Format("{0:0000}/{1:00}/{2:00}　{3:00}:{4:00}", ldate.Year, ldate.Month, ldate.Day, ldate.Hour, ldate.Minute);

                                    isEndString += "　プレイ日時：" + st + "\n";
                                }

                                isEndString += "------------------------------\n";
                            }



                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Shows the raw response followed by one block per item. The blocks are numbered
                // from 0 by the loop counter.
                case CommunicationParameter.BillingList:
                    {
                        WebApiManager.BillingListResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        yield return WebApiManager.Instance.BillingList(
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                            // The items are appended after the raw text rather than replacing it,
                            // so both appear in the output.
                            for (int i = 0; i < webApiManagerRespons.isItems.Count; i++)
                            {
                                isEndString += "カウンタ：" + i.ToString() + "\n";
                                isEndString += "プロダクトID：" + webApiManagerRespons.isItems[i].productID + "\n";
                                isEndString += "期間：" + webApiManagerRespons.isItems[i].period + "\n";
                                isEndString += "値段：" + webApiManagerRespons.isItems[i].price + "\n";
                                isEndString += "ステータス：" + webApiManagerRespons.isItems[i].status + "\n";
                            }

                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Sends the Android purchase notification with fixed arguments and shows the raw
                // response.
                case CommunicationParameter.BillingPurchaseAndroid:
                    {
                        WebApiManager.BillingPurchaseAndroidResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        yield return WebApiManager.Instance.BillingPurchaseAndroid("", "",
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;

                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Sends the iOS purchase notification. The debug and raw strings also go to
                // DebugViewLog with 3f as the second argument, so they appear there as well as on
                // the output panel.
                case CommunicationParameter.BillingPurchaseiOS:
                    {
                        WebApiManager.BillingPurchaseiOSResponse webApiManagerRespons = null;
                        WebApiManager.ApiConnection apiConnection = null;
                        WebApiManager.Error webApiManagerError = null;
                        yield return WebApiManager.Instance.BillingPurchaseiOS("",
                        (res, apiRet) =>
                        {
                            webApiManagerRespons = res;
                            apiConnection = apiRet;
                        },
                        (error) =>
                        {
                            webApiManagerError = error;
                        });

                        if (apiConnection != null)
                        {
                            DebugViewLog.PrintLog(apiConnection.GetDebugString(), 3f);
                            isStartString = apiConnection.GetDebugString();
                        }

                        if (webApiManagerRespons != null)
                        {
                            isEndString = webApiManagerRespons.responseRawData;
                            DebugViewLog.PrintLog(webApiManagerRespons.responseRawData, 3f);
                        }
                        if (webApiManagerError != null)
                        {
                            Debug.Log("エラー");
                        }
                    }
                    break;
                // Sends a request built with the plain UnityWebRequest constructor and waits for
                // it by polling. The response is discarded, and neither output string is changed.
                case CommunicationParameter.WWWTest:
                    {
                        UnityWebRequest lWww = new UnityWebRequest("http://imgcc.naver.jp/640x960x4d9df37cd65cba9548c6e9e7.jpg");
                        // SendWebRequest starts the transfer. The loop below checks isDone once
                        // per frame until the request finishes.
                        lWww.SendWebRequest();

                        while (!lWww.isDone)
                        {
                            yield return null;
                        }

                        lWww = null;
                    }




                    break;
                // Sends a GET request with a custom User-Agent and writes three forms of that
                // header to the log. The response is discarded.
                case CommunicationParameter.GetTest:
                    {
                        UnityWebRequest lGet = UnityWebRequest.Get("http://imgcc.naver.jp/640x960x4d9df37cd65cba9548c6e9e7.jpg");
                        // The header is "identifier/version (OS; model)". The regex then removes
                        // parentheses, double quotes and backslashes, and any character outside
                        // printable ASCII 0x20 to 0x7E. For example, identifier a.b, version 1.2,
                        // OS "OS 10" and model Dev"1 give "a.b/1.2 OS 10; Dev1".
                        lGet.SetRequestHeader("User-Agent", Regex.Replace(string.Format("{0}/{1} ({2}; {3})", Application.identifier, Application.version, SystemInfo.operatingSystem, SystemInfo.deviceModel), "[()\"\\\\]|[^\u0020-\u007E]", ""));
                        // These three logs show the raw parts, the formatted string before
                        // filtering, and the filtered string actually sent, so a change made by
                        // the regex can be seen.
                        Debug.Log(":" + Application.identifier + ":" + Application.version + ":" + SystemInfo.operatingSystem + ":" + SystemInfo.deviceModel);
                        Debug.Log(":" + string.Format("{0}/{1} ({2}; {3})", Application.identifier, Application.version, SystemInfo.operatingSystem, SystemInfo.deviceModel));
                        Debug.Log(":" + Regex.Replace(string.Format("{0}/{1} ({2}; {3})", Application.identifier, Application.version, SystemInfo.operatingSystem, SystemInfo.deviceModel), "[()\"\\\\]|[^\u0020-\u007E]", ""));

                        // Yielding the operation returned by SendWebRequest waits for the request
                        // to complete.
                        yield return lGet.SendWebRequest();

                        lGet = null;

                    }
                    break;
                // Posts a one-byte body through BaseWebConnector and waits for it, giving up after
                // five seconds of real time. Nothing is written to the output strings.
                case CommunicationParameter.PostTest:
                    {
                        byte[] formData = { 0x01 };

                        var www = BaseWebConnector.Post("http://imgcc.naver.jp/kaze/", formData);

                        // BaseWebConnector's Send routine is started as its own coroutine, so this
                        // case polls isDone instead of yielding it.
                        StartCoroutine(www.Send());
                        // realtimeSinceStartup isn't scaled by Time.timeScale, so the five-second
                        // limit holds even when the game is paused. For example, a start at 12.0 s
                        // sets the limit to 17.0 s.
                        float lTimeout = Time.realtimeSinceStartup + 5f;
                        while (!www.isDone)
                        {
                            // On timeout the loop stops waiting, but the coroutine started above
                            // isn't stopped; only the wait ends.
                            if (Time.realtimeSinceStartup >= lTimeout)
                            {
                                break;
                            }
                            yield return null;
                        }
                        www = null;
                    }
                    break;
            }
            // Reached after every case, including the empty ones, so each request ends by passing
            // through Response and then non.
            isStatus = Status.Response;
            // One frame in the Response state lets Update draw the output with the strings the
            // case just set.
            yield return null;

            // Moving back to non triggers one more redraw with the same strings and reopens
            // StartRequest and StartRequestHash.
            isStatus = Status.non;




        }
        /// <summary>
        /// Adds a 500 by 40 row holding one Text. It is used for every title, label and separator
        /// in the input list and, through SetText, for each output row. layoutType chooses the
        /// horizontal offset and whether the row gets a tinted background. layoutMinHeight and
        /// layoutMiniheightNum let a row grow to a minimum height for long text.
        /// </summary>
        private RectTransform SetInputTitle(RectTransform inCanvas, string inText, LayoutType layoutType = LayoutType.param, bool layoutMinHeight = false, float layoutMiniheightNum = 180, bool bestfit = true)
        {
            RectTransform lParameter = InterfaceUI.CreateUI(inCanvas, "text");
            LayoutElement lLayout = lParameter.gameObject.AddComponent<LayoutElement>();
            lLayout.preferredWidth = 500;
            lLayout.preferredHeight = 40;
            // Only applied when asked. The output rows use this to reserve 180, 512 or 2048 units
            // of height.
            if (layoutMinHeight)
            {
                lLayout.minHeight = layoutMiniheightNum;
            }
            // Header rows get a semi-transparent Image behind the text so they stand out from the
            // parameter labels.
            if (layoutType == LayoutType.header)
            {
                lParameter.gameObject.AddComponent<Image>().color = new Color(255, 255, 255, 0.4f);
            }
            Text lParameterText = InterfaceUI.CreateText(lParameter, "title", inText);
            lParameterText.color = Color.white;
            lParameterText.resizeTextForBestFit = true;
            float lFloat = 0;
            // Chooses the second vector passed to SetType: 0 for separators, -40 for headers, -80
            // for parameter labels and -20 for output rows. none keeps 0.
            switch (layoutType)
            {
                case LayoutType.separator:
                    lFloat = 0;
                    break;

                case LayoutType.header:
                    lFloat = -40;
                    break;
                case LayoutType.param:
                    lFloat = -80;
                    break;
                case LayoutType.result:
                    lFloat = -20;
                    break;
                default:
                    break;
            }
            InterfaceRectTransform.SetType(lParameterText.rectTransform, InterfaceRectTransformType.Free, new Vector2(0, 0), new Vector2(lFloat, 0));
            // Best-fit was switched on just above. This line applies the caller's choice, so only
            // output rows created with bestfit false keep the fixed size of 22.
            lParameterText.resizeTextForBestFit = bestfit;
            lParameterText.fontSize = 22;
            return lParameter;
        }

        /// <summary>
        /// Row style for SetInputTitle. separator, header and param are used in the input list, and
        /// result is used by SetText for output rows.
        /// </summary>
        private enum LayoutType
        {
            none, separator, header, param, result
        }

        /// <summary>
        /// Adds a 540 by 40 row holding an input field made from the InputField prefab, sets its
        /// starting text, and registers it under inParameter. When isInputNumber is true, the
        /// prefab's own content type is kept; passing false switches it to Standard so text such as
        /// "10 / 20" or commas can be entered.
        /// </summary>
        private void SetInputText(CommunicationParameterInput inParameter, RectTransform inCanvas, string isStart, bool isInputNumber = true)
        {
            //入力欄を追加
            RectTransform lParameter = InterfaceUI.CreateUI(inCanvas, "label");
            LayoutElement lLayout = lParameter.gameObject.AddComponent<LayoutElement>();
            lLayout.preferredWidth = 540;
            lLayout.preferredHeight = 40;

            // Resources.Load returns null if the prefab isn't found under a Resources folder, and
            // Instantiate then throws, so the prefab path must exist.
            InputField lPRefab = Instantiate(
                   UnityEngine.Resources.Load<InputField>("Prefabs/000_Common/UI/InputField"));
            // worldPositionStays is true, so the field keeps its world position when reparented.
            // The SetType call below then places it in the middle of the row.
            lPRefab.transform.SetParent(lParameter, true);
            if (!isInputNumber)
            {
                lPRefab.contentType = InputField.ContentType.Standard;
            }
            InterfaceRectTransform.SetType(lPRefab.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(270, 40));
            // The starting text is set after any content type change, so the field shows the
            // initial value in its final mode.
            lPRefab.text = isStart;

            // Registering here is what lets the request cases find the field. A slot registered
            // twice throws ArgumentException from Dictionary.Add.
            isStatusParameterInput.Add(inParameter, lPRefab);
        }
        /// <summary>
        /// Same as SetInputText but built from the InputFieldChear prefab, and the content type is
        /// never changed. The code uses it for the hash, command, push token and nickname fields.
        /// </summary>
        private void SetInputTextChear(CommunicationParameterInput inParameter, RectTransform inCanvas, string isStart)
        {
            //入力欄を追加
            RectTransform lParameter = InterfaceUI.CreateUI(inCanvas, "label");
            LayoutElement lLayout = lParameter.gameObject.AddComponent<LayoutElement>();
            lLayout.preferredWidth = 540;
            lLayout.preferredHeight = 40;

            InputField lPRefab = Instantiate(
                   UnityEngine.Resources.Load<InputField>("Prefabs/000_Common/UI/InputFieldChear"));
            lPRefab.transform.SetParent(lParameter, true);
            InterfaceRectTransform.SetType(lPRefab.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(270, 40));
            lPRefab.text = isStart;

            isStatusParameterInput.Add(inParameter, lPRefab);
        }

        /// <summary>
        /// Adds a 540 by 40 row with a 300 by 40 button inside it, and wires inAction to the
        /// button's click event.
        /// </summary>
        private void SetButton(string inTitle, RectTransform inCanvas, UnityAction inAction)
        {

            RectTransform lButton = InterfaceUI.CreateUI(inCanvas, "Button");
            LayoutElement lLayoutt = lButton.gameObject.AddComponent<LayoutElement>();
            lLayoutt.preferredWidth = 540;
            lLayoutt.preferredHeight = 40;


            RectTransform lBt = InterfaceButton.Make("Button", InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(300, 40), inTitle);
            // worldPositionStays is false here, so the button keeps the local layout
            // InterfaceButton.Make gave it.
            lBt.SetParent(lButton, false);
            // Each button gets exactly one listener, the lambda passed in from SetDebug.
            lBt.gameObject.GetComponent<Button>().onClick.AddListener(inAction);
        }
        /// <summary>
        /// Polls isStatus once per frame and redraws the output only when it has changed since the
        /// last draw. This is why each status the coroutines set needs at least one frame.
        /// </summary>
        private void Update()
        {

            if (isStatus != isOutStatus)
            {
                // Recorded before redrawing, so a change made later in the same frame is noticed
                // on the next Update.
                isOutStatus = isStatus;
                DelTextAll();
                SetOutout();

            }
        }
        /// <summary>
        /// Rebuilds the output panel with three rows: the current status, the sent string and the
        /// received string. It runs once per status change.
        /// </summary>
        private void SetOutout()
        {
            JuliusManager.Instance.GetResult();
            // The status row keeps best-fit and the default minimum height of 180.
            SetText("[出力結果] " + isStatus.ToString(), false, 180, true);
            // The sent string gets a minimum height of 512 and the received string 2048. Both turn
            // best-fit off, so long text keeps a readable size and the scroll view grows instead.
            SetText("[送信文字列]\n" + isStartString, true, 512, false);
            SetText("[受信文字列]\n" + isEndString, true, 2048, false);

        }
        /// <summary>
        /// Adds one result-style row to the output scroll view and records it in isOutTexts, so
        /// DelTextAll can remove it before the next redraw.
        /// </summary>
        private RectTransform SetText(string addText,
                                bool layoutMinHeight = false, float layoutMiniheightNum = 180, bool bestfit = true)
        {
            var retAlert = SetInputTitle(isOutPutScrollRect.content, addText, LayoutType.result, layoutMinHeight, layoutMiniheightNum, bestfit);
            isOutTexts.Add(retAlert);
            return retAlert;
        }

        /// <summary>
        /// Destroys every recorded output row and empties the list. Unity defers Destroy to the end
        /// of the frame, so the old rows vanish in the same frame the new ones appear.
        /// </summary>
        private void DelTextAll()
        {
            for (int i = 0; i < isOutTexts.Count; i++)
            {
                Destroy(isOutTexts[i].gameObject);
            }
            isOutTexts.Clear();
        }
    }
}
