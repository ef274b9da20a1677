/*
 * Drives one shared large popup layout that is reconfigured for each use: each public popup method
 * picks a title state, a button state and sometimes a content state, clears the text fields, fills
 * in its content, and stores the callbacks that the matching buttons will run. Initialize must run
 * first, since it wires each button's click to a handler that plays the select sound and hands the
 * stored callback to ClosePopup from PopupBase. Title, button and content views are switched by
 * passing state names such as "04" or "non" to StartAnimGoStop. The callback fields, the
 * OK-closing flag and the extra click action are instance state shared across calls, so a value
 * stored by one popup method remains until another overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using Hypertext;
using Project.Home;

namespace Project.Common
{
    /// <summary>
    /// The class keeps no record of which popup is showing, only the callbacks and flags stored by
    /// the last popup methods called on this instance.
    /// </summary>
    public class PopupL_Controller : PopupBase
    {

        //=========================================================================
        /// <summary>
        /// タイトルタイプ(※popup_01.psd において未使用)
        /// </summary>
        public enum TitleType
        {
            /// <summary>
            /// SetTitle formats these values as two-digit view names, so Support selects "00" and
            /// Help, at value 10, selects "10"; Empty selects "non" instead.
            /// </summary>
            Support = 0,
            News,
            Charge,
            Select,
            Tutorial,
            ItemDetail,
            Hint,
            Factory,
            Terms,
            Oppt,
            Help,
            Law,
            Empty,
        }
        /// <summary>
        /// 表示タイプ(※popup_01.psd において未使用)
        /// </summary>
        public enum DisplayType
        {
            /// <summary>
            /// SetDisplayType formats these as two-digit view names, e.g. GachaItem is 5 and
            /// selects "05", while Non selects "non" rather than "07".
            /// </summary>
            Terms = 0,
            TextAll,
            News,
            NewsList,
            ItemDetail,
            GachaItem,
            ProfileIcon,
            Non,
        }
        /// <summary>
        /// ボタンタイプ
        /// </summary>
        public enum PopupType
        {
            /// <summary>
            /// SetPopupButton sends the value as a two-digit name to every button view, so OK gives
            /// "00" and Purchase_NoRestore gives "09".
            /// </summary>
            OK = 0,
            Close,
            YesNo,
            Factory,
            OkCancel,
            /// <summary>
            /// Gacha is an alias of OkCancel with value 4, so both select "04"; Agree continues
            /// from it as 5.
            /// </summary>
            Gacha = OkCancel,
            Agree,
            Sell,
            Empty,
            Purchase,
            Purchase_NoRestore,
        }


        //=========================================================================
        #region --- ● ユニティエディタ設定項目(変数)

        // タイトル背景部分
        [SerializeField] public UguiInfoComponent m_titleBack;
        // タイトルテキスト部分
        [SerializeField] public UguiInfoComponent m_titleText;
        // 表示中身
        [SerializeField] public UguiInfoComponent m_displayType;
        // アイテム詳細
        [SerializeField] public UguiInfoComponent m_itemDetail;

        // 利用規約用
        [SerializeField] public Text m_agreeText;
        /// <summary>
        /// Holds the message for GeneralDiaLogPopup and ErrorPopup, and is the template that
        /// TermsPopup and SetLawPopup clone into their scroll content.
        /// </summary>
        [SerializeField] public Text m_allText;
        // アイテム詳細用
        [SerializeField] public Text m_explainText1;
        /// <summary>
        /// NoticePopup and NewsPopup replace the component behind this field with a link-aware one
        /// and reassign the field, so later writes go to the new component on the same GameObject.
        /// </summary>
        [SerializeField] public Text m_explainText2;
        [SerializeField] public Text m_explainText3;
        [SerializeField] public Text m_explainText4;
        [SerializeField] public Text m_itemNameText;
        [SerializeField] public Text m_itemNameJpText;
        /// <summary>
        /// Scroll panel reused by the notice, news and help popups; SetDisplayType hides it for
        /// every display type other than News and NewsList.
        /// </summary>
        [SerializeField] public GameObject m_noticePanel;
        // ボタン
        [SerializeField] public UguiInfoComponent m_okButton;
        [SerializeField] public UguiInfoComponent m_closeButton;
        [SerializeField] public UguiInfoComponent m_yesButton;
        [SerializeField] public UguiInfoComponent m_noButton;
        [SerializeField] public UguiInfoComponent m_cancelButton;
        [SerializeField] public UguiInfoComponent m_agreeButton;
        [SerializeField] public UguiInfoComponent m_backButton;
        [SerializeField] public UguiInfoComponent m_factoryButton;

        // イコン変更用
        [SerializeField] public GameObject m_iconListContent;
        #endregion
        #region --- ● メンバ変数(初期化不要、生成タイミングによっては代入禁止)
        // ボタンは一つずつ
        // メインボタンのイベント
        UnityAction m_okAction;
        /// <summary>
        /// One callback slot per button, filled by the popup methods and handed to ClosePopup by
        /// the matching click handler, so each new popup's value replaces the previous one.
        /// </summary>
        UnityAction m_closeAction;
        UnityAction m_yesAction;
        UnityAction m_noAction;
        UnityAction m_cancelAction;
        UnityAction m_backAction;
        UnityAction m_factoryAction;
        UnityAction m_agreeAction;
        // ボタンを押したら動くアクション
        UnityAction m_buttonClickAction;


        // 完了時に動かすか
        private bool isRunAfterClosing = true;
        #endregion
        #region --- ● メンバ関数(オーバーライド系)
        /// <summary>
        /// 初期化
        /// ボタンが決定時の処理を決める
        /// </summary>
        public override void Initialize()
        {

            // ボタン処理はここで
            m_okButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);
            // Listeners are added, not replaced, so calling Initialize more than once on the same
            // instance makes each click run its handler once per call.
            m_closeButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CloseButton_OnClick);
            m_yesButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(YesButton_OnClick);
            m_noButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NoButton_OnClick);
            m_backButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(BackButton_OnClick);
            m_cancelButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
            m_factoryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FactoryButton_OnClick);
            m_agreeButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(AgreeButton_OnClick);

            // The second explanation text is truncated vertically and given a fitter set to
            // preferred height, so its RectTransform grows with its text; the fitter stays on the
            // GameObject even after ReplaceHyperLinkText swaps the Text component.
            GameObject gObj = m_explainText2.gameObject;
            m_explainText2.verticalOverflow = VerticalWrapMode.Truncate;
            ContentSizeFitter contentSizeFitter = gObj.AddComponent<ContentSizeFitter>();
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            
        }
        #endregion
        #region --- ● メンバ関数(独自定義系)
        /// <summary>
        /// 汎用ダイアログ(メッセージ「OK」のみ表示)
        /// </summary>
        /// <param name="message">表示文</param>
        /// <param name="okAction">ボタン押下時処理[OK]</param>
        public void GeneralDiaLogPopup(string message, UnityAction okAction)
        {
            SetTitle(TitleType.News);
            SetPopupButton(PopupType.OK);
            // ClearText runs before new text is written, so text left by an earlier popup on this
            // instance is blanked first.
            ClearText();
            m_allText.text = message;
            m_allText.alignment = TextAnchor.MiddleCenter;

            // What OK does with this callback depends on isRunAfterClosing: while it is true the
            // callback is handed to ClosePopup.
            m_okAction = okAction;
        }

        /// <summary>
        /// 利用規約ポップアップ
        /// </summary>
        /// <param name="agreeAction">ボタン押下時処理[同意する]</param>
        /// <param name="backAction">ボタン押下時処理[戻る]</param>
        public void TermsPopup(UnityAction agreeAction, UnityAction backAction)
        {
            SetTitle(TitleType.Terms);
            SetPopupButton(PopupType.Agree);
            SetDisplayType(DisplayType.Terms);
            ClearText();

            m_agreeAction = agreeAction;
            m_backAction = backAction;

            // The scroll view is found by its child name under the content view; if that object is
            // renamed, Find returns null and GetComponent throws.
            ScrollRect scrollRect = m_displayType.gameObject.transform.Find("scroll_area3 (ScrollView)").GetComponent<ScrollRectEx>();
            // Stretching the content anchors over the viewport and then letting the layout group
            // and fitter set the preferred height gives a scroll area as tall as the terms text.
            scrollRect.content.anchorMin = Vector2.zero;
            scrollRect.content.anchorMax = Vector2.one;

            VerticalLayoutGroup lg = scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            // Padding is 20 left and right and 10 top and bottom; with childControlWidth the
            // cloned text is as wide as the content minus 40.
            lg.padding = new RectOffset(20, 20, 10, 10);
            lg.childControlWidth = true;
            lg.childControlHeight = true;
            lg.childForceExpandWidth = false;
            lg.childForceExpandHeight = false;

            ContentSizeFitter fitter = scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            string lawText = DataManager.Instance.GetTermsStrings();
            // m_allText is cloned after ClearText, so the copy starts blank before it is given the
            // terms text, and SetActive(true) shows it even if the template object is inactive.
            GameObject txt = GameObject.Instantiate(m_allText.gameObject);
            txt.SetParent(scrollRect.content.gameObject, false);
            txt.name = "Text_agree";
            txt.GetComponent<Text>().text = lawText;
            m_agreeText.text = "利用規約を確認後、\n『同意する』を押してください。";
            txt.SetActive(true);
        }

        /// <summary>
        /// ガチャラインナップポップアップ(出現数一覧)
        /// </summary>
        public void GachaLineupPopup(List<int> itemData, UnityAction closeAction)
        {
            SetTitle(TitleType.Factory);
            SetPopupButton(PopupType.Close);
            SetDisplayType(DisplayType.GachaItem);
            ClearText();

            GameObject scrollView = m_displayType.gameObject.transform.Find("scroll_area2 (ScrollView)").gameObject;
            // GachaLineupController is added to the named scroll view and given the item list to
            // build the lineup.
            scrollView.AddComponent<GachaLineupController>().Setup(itemData);

            // CloseButton_OnClick invokes this lambda before ClosePopup to disable the content
            // view; no method here clears it, so it stays set for later popups on this instance.
            m_buttonClickAction = () => m_displayType.View.enabled = false;
            m_closeAction = closeAction;
        }

        /// <summary>
        /// お知らせポップアップ
        /// </summary>
        /// <param name="message">表示文</param>
        /// <param name="noticeObj">表示オブジェクト</param>
        /// <param name="closeAction">ボタン押下時処理[閉じる]</param>
        public void NoticePopup(string message, GameObject noticeObj, UnityAction closeAction)
        {
            SetTitle(TitleType.News);
            SetDisplayType(DisplayType.News);
            SetPopupButton(PopupType.Close);
            ClearText();

            // The Text component is swapped for a RegexHypertext before writing, so URLs in the
            // message become clickable.
            m_explainText2 = ReplaceHyperLinkText(m_explainText2);
            // Spaces become no-break spaces (U+00A0), so line wrapping does not break the text at
            // them.
            m_explainText2.text = message.Replace(" ", "\u00A0");

            // Parenting with worldPositionStays false keeps local values, which are then
            // overwritten: centre anchors and pivot with local position (10, 425).
            noticeObj.transform.SetParent(transform.Find("scroll_big (AbsoluteLayout)").transform, false);
            RectTransform rectTransform = noticeObj.transform as RectTransform;
            rectTransform.localScale = new Vector3(1, 1, 1);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.localPosition = new Vector3(10f, 425f, 0f);
            // As the last sibling the panel draws above its siblings, and a normalized position of
            // 1 scrolls it to the top.
            m_noticePanel.transform.SetAsLastSibling();
            m_noticePanel.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            // The scroll bar child is found by its cloned name and sized to 10.22 by 748;
            // HelpPopup uses 850 for its taller panel.
            RectTransform noticeScroll = m_noticePanel.transform.Find("scroll_area (ScrollbarV_ri)(Clone)").GetComponent<RectTransform>();
            noticeScroll.anchoredPosition = Vector2.zero;
            noticeScroll.sizeDelta = new Vector2(10.22f, 748f);

            m_closeAction = closeAction;
        }

        /// <summary>
        /// お知らせ(一覧)ポップアップ
        /// </summary>
        /// <param name="message">表示文</param>
        /// <param name="newsNodeObj">表示オブジェクト</param>
        /// <param name="closeAction">ボタン押下時処理[閉じる]</param>
        public void NewsPopup(string message, GameObject newsNodeObj, UnityAction closeAction)
        {
            SetTitle(TitleType.News);
            SetDisplayType(DisplayType.NewsList);
            SetPopupButton(PopupType.Close);
            ClearText();

            m_explainText2 = ReplaceHyperLinkText(m_explainText2);
            m_explainText2.text = message.Replace(" ", "\u00A0");

            newsNodeObj.transform.SetParent(transform.Find("scroll_big (AbsoluteLayout)").transform, false);
            RectTransform rectTransform = newsNodeObj.transform as RectTransform;
            rectTransform.localScale = new Vector3(1, 1, 1);
            // Unlike NoticePopup, the object is anchored at the parent's top-left corner, with a
            // centre pivot and local position (-355, 430).
            rectTransform.anchorMax = new Vector2(0f, 1f);
            rectTransform.anchorMin = new Vector2(0f, 1f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.localPosition = new Vector3(-355f, 430f, 0f);
            m_noticePanel.transform.SetAsLastSibling();
            m_noticePanel.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            RectTransform noticeScroll = m_noticePanel.transform.Find("scroll_area (ScrollbarV_ri)(Clone)").GetComponent<RectTransform>();
            noticeScroll.anchoredPosition = Vector2.zero;
            noticeScroll.sizeDelta = new Vector2(10.22f, 748f);

            m_closeAction = closeAction;
        }

        /// <summary>
        /// ヘルプポップアップ
        /// </summary>
        /// <param name="message">表示文</param>
        /// <param name="closeAction">ボタン押下時処理[閉じる]</param>
        public void HelpPopup(string message, UnityAction closeAction)
        {
            SetTitle(TitleType.Help);
            SetPopupButton(PopupType.Close);
            ClearText();

            // HelpPopup does not call SetDisplayType, so the notice panel keeps the active state
            // and content view an earlier call left; here only its text, size, position and scroll
            // are set.
            m_explainText2.text = message.Replace(" ", "\u00A0");
            // Panel is 685 by 850 at local position (-340, 400), and the scroll bar below is set
            // to the same 850 height.
            m_noticePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(685, 850);
            m_noticePanel.transform.localPosition = new Vector3(-340, 400, 0);
            m_noticePanel.transform.SetAsLastSibling();
            m_noticePanel.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            RectTransform noticeScroll = m_noticePanel.transform.Find("scroll_area (ScrollbarV_ri)(Clone)").GetComponent<RectTransform>();
            noticeScroll.anchoredPosition = Vector2.zero;
            noticeScroll.sizeDelta = new Vector2(10.22f, 850f);

            m_closeAction = closeAction;
        }

        /// <summary>
        /// イコン変更ポップアップ
        /// </summary>
        /// <param name="iconList">変更できるイコンリスト</param>
        /// <param name="okAction">ボタン押下時処理[OK]</param>
        /// <param name="cancelAction">ボタン押下時処理[キャンセル]</param>
        public void IconChangePopup(List<Item> iconList, UnityAction okAction, UnityAction cancelAction)
        {
            SetTitle(TitleType.Select);
            SetPopupButton(PopupType.OkCancel);
            SetDisplayType(DisplayType.ProfileIcon);
            ClearText();

            // Four fixed columns of 178 by 178 cells with -2 horizontal spacing, so neighbours
            // overlap by 2 and a full row is 4 × 178 − 3 × 2 = 706 wide, filled left to right from
            // the top-left.
            GridLayoutGroup layout = m_iconListContent.AddComponent<GridLayoutGroup>();
            layout.cellSize = new Vector2(178f, 178f);
            layout.startCorner = GridLayoutGroup.Corner.UpperLeft;
            layout.startAxis = GridLayoutGroup.Axis.Horizontal;
            layout.childAlignment = TextAnchor.UpperLeft;
            layout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            layout.constraintCount =4;
            layout.spacing = new Vector2(-2f, 0f);
            // The fitter grows the content height with the number of rows, e.g. 9 icons give 3
            // rows of 178.
            ContentSizeFitter contentSizeFitter = m_iconListContent.AddComponent<ContentSizeFitter>();
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            SetIcon(iconList);
            // OK starts disabled and stays so until SetValidOkButton(true) is called on this
            // popup.
            SetValidOkButton(false);
            // With isRunAfterClosing false, OkButton_OnClick runs the OK callback directly and
            // leaves the popup open; no method here sets it back to true, so this holds for the
            // rest of this instance's life.
            isRunAfterClosing = false;

            // Cancel runs this lambda before ClosePopup, hiding the content view.
            m_buttonClickAction = () => m_displayType.View.enabled = false;
            m_okAction = okAction;
            m_cancelAction = cancelAction;
        }

        /// <summary>
        /// エラーポップアップ(メッセージ「閉じる」のみ表示)
        /// </summary>
        /// <param name="message">表示文</param>
        /// <param name="closeAction">ボタン押下時処理[閉じる]</param>
        public void ErrorPopup(string message, UnityAction closeAction)
        {
            // Empty selects "non" for both title views, so the error shows with no title.
            SetTitle(TitleType.Empty);
            SetPopupButton(PopupType.Close);
            ClearText();
            m_allText.text = message;
            m_allText.alignment = TextAnchor.MiddleCenter;

            m_closeAction = closeAction;
        }

        /// <summary>
        /// イコンのセットアップ
        /// </summary>
        /// <param name="iconList">設定するイコンのリストデータ</param>
        private void SetIcon(List<Item> iconList)
        {
            // Cell indices start at 1 and rise by one per item, so three icons get 1, 2 and 3; an
            // empty list adds no cells.
            int index = 1;
            PopupIconCellController cellController;
            foreach (Item icon in iconList)
            {
                // Each cell comes from the common prefab under the grid content, where the
                // GridLayoutGroup added by IconChangePopup positions it.
                GameObject cell = ResourceAccessor.GetCommonPrefab("oth_inventory_icon_list_layout_root", m_iconListContent.transform);
                cellController = cell.GetComponent<PopupIconCellController>();
                cellController.SetUp(index, icon, PopupIconCellController.CellType.Profile);
                index++;
            }
        }

        /// <summary>
        /// OKボタンを押下可能状態に変更
        /// </summary>
        /// <param name="value">有効無効</param>
        public void SetValidOkButton(bool value)
        {
            // IconChangePopup calls this with false, so OK stays disabled until it is called again
            // with true.
            m_okButton.GetComponent<LayoutUGUIButton>().SetValid(value);
        }

        public void OpptPleasePopup(UnityAction okAction)
        {
            // Oppt title with a single OK button; fixed instructions go into explainText3 and a
            // data-use notice into explainText4.
            SetTitle(TitleType.Oppt);
            SetPopupButton(PopupType.OK);
            ClearText();

            m_explainText3.text =
            "【アリシアからのお願い】\n" +
            "私が質問した後、マイクのマークが緑色に代わって、\n" +
            "「AUTO」になったら、ゆっくり話しかけてみて\n" +
            "ください。\n" +
            "マイクの下の文字が「AUTO/SPEAK!」から\n" +
            "「Listening...」になったら、あなたの言葉を\n" +
            "確認中です。少し待ってください。\n" +
            "もし私に「Bad...」と表示されたなら、\n" +
            "うまく認識できなかった時なので、\n" +
            "もう一度話しかけてみてください。\n\n" +
            "私の質問を聞き逃してしまった時は\n" +
            "以下の4つのうちどれかを言ってみてください。\n" +
            "もう一度質問します。\n" +
            "「Pardon?」\n" +
            "「Excuse me?」\n" +
            "「One more time,please」\n" +
            "「Could you say that again?」";

            m_explainText4.text =
            "本コンテンツは、英語力の判定を目的として制作\n" +
            "されたもので、解答データ、発音データについて\n" +
            "今後の研究、精度向上のために利用させて\n" +
            "いただきます。";

            m_okAction = okAction;
        }

        public void SetLawPopup(UnityAction closeAction)
        {
            SetTitle(TitleType.Law);
            SetPopupButton(PopupType.Close);
            // ProfileIcon is reused so the icon list content becomes the container for the law
            // text, laid out as one vertical column.
            SetDisplayType(DisplayType.ProfileIcon);
            ClearText();

            m_closeAction = closeAction;
            RectTransform contentRectTransform = m_iconListContent.GetComponent<RectTransform>();
            contentRectTransform.anchorMin = Vector2.zero;
            contentRectTransform.anchorMax = Vector2.one;
            VerticalLayoutGroup lg = contentRectTransform.gameObject.AddComponent<VerticalLayoutGroup>();
            // Unlike TermsPopup, childControlWidth is false, so the cloned text keeps its own
            // width while its height follows its preferred size.
            lg.childControlWidth = false;
            lg.childControlHeight = true;
            lg.childForceExpandWidth = false;
            lg.childForceExpandHeight = false;
            ContentSizeFitter fitter = m_iconListContent.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;


            string lawStr = string.Empty;
            TextAsset lawText = DataManager.Instance.GetIAPLaw();
            // Adding the TextAsset to a string calls its ToString, which gives the asset's text; a
            // null asset concatenates as an empty string, so the popup then shows no law text.
            lawStr += lawText;

            GameObject txt = GameObject.Instantiate(m_allText.gameObject);
            txt.SetParent(contentRectTransform.gameObject, false);
            txt.name = "txt_law";
            txt.GetComponent<Text>().text = lawStr;
            txt.SetActive(true);
        }

        /// <summary>
        /// タイトル設定
        /// </summary>
        /// <param name="type">タイトルタイプ</param>
        private void SetTitle(TitleType type)
        {
            // Both title views switch together: the back uses "00" for any non-empty title and the
            // text uses the enum value, e.g. Law gives "11"; Empty gives "non" to both.
            m_titleBack.View.StartAnimGoStop((type == TitleType.Empty) ? "non" : "00");
            m_titleText.View.StartAnimGoStop((type == TitleType.Empty) ? "non" : ((int)type).ToString("00"));
        }

        /// <summary>
        /// ボタン設定
        /// </summary>
        /// <param name="type">ボタンタイプ</param>
        private void SetPopupButton(PopupType type)
        {
            // One state name goes to all eight button views, e.g. OkCancel sends "04" to every one
            // of them.
            string view = ((int)type).ToString("00");

            m_okButton.View.StartAnimGoStop(view);
            m_closeButton.View.StartAnimGoStop(view);
            m_yesButton.View.StartAnimGoStop(view);
            m_noButton.View.StartAnimGoStop(view);
            m_backButton.View.StartAnimGoStop(view);
            m_cancelButton.View.StartAnimGoStop(view);
            m_factoryButton.View.StartAnimGoStop(view);
            m_agreeButton.View.StartAnimGoStop(view);
        }

        /// <summary>
        /// 表示タイプ設定
        /// </summary>
        /// <param name="type">表示タイプ</param>
        private void SetDisplayType(DisplayType type)
        {
            // Nonの場合は「non」
            string view = (type == DisplayType.Non) ? "non" : ((int)type).ToString("00");
            // The content view is cast to AbsoluteLayout, and each of its child views is switched
            // to the same state.
            AbsoluteLayout layout = m_displayType.View as AbsoluteLayout;
            for(int i = 0; i < layout.viewCount; i++)
            {
                layout[i].StartAnimGoStop(view);
            }

            // お知らせポップアップ以外はお知らせパネルを非表示
            if (type != DisplayType.News && type != DisplayType.NewsList) m_noticePanel.SetActive(false);
        }

        /// <summary>
        /// リンクテキスト対応に変更
        /// </summary>
        /// <param name="text">変更テキスト</param>
        /// <returns>RegexHypertext</returns>
        private Text ReplaceHyperLinkText(Text text)
        {
            GameObject gObj = text.gameObject;
            // The old Text is destroyed immediately rather than at frame end, so the Text-derived
            // RegexHypertext can be added to the same GameObject right away, since a GameObject
            // holds only one Graphic.
            GameObject.DestroyImmediate(text);

            RegexHypertext rhText = gObj.gameObject.AddComponent<RegexHypertext>();
            Color linkColor;
            // "#0000eeff" parses to opaque blue, the colour given to links.
            ColorUtility.TryParseHtmlString("#0000eeff", out linkColor);
            // Matches http or https URLs made of printable non-space ASCII with at least one dot;
            // a click opens the match through Application.OpenURL.
            rhText.OnClick(@"https?://(?:[!-~]+\.)+[!-~]+", linkColor, url =>
            {
                Application.OpenURL(url);
            });

            // Copies every writable property declared on Text from the old component onto the
            // new one, so font, size and alignment set in the editor carry over. DeclaredOnly
            // skips inherited properties.
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (PropertyInfo info in typeof(Text).GetProperties(flags))
            {
                // Read-only properties are skipped, since SetValue throws on a property with no
                // setter.
                if (!info.CanWrite) continue;

                Debug.Log(info.Name);
                info.SetValue(rhText, info.GetValue(text, null), null);
            }
            rhText.color = m_explainText2.color;
            return rhText;
        }

        /// <summary>
        /// 表示テキストのクリア
        /// </summary>
        private void ClearText()
        {
            // Blanks all eight text fields, including whichever component m_explainText2 currently
            // refers to, which may be the hyperlink one.
            m_agreeText.text = "";
            m_allText.text = "";
            m_explainText1.text = "";
            m_explainText2.text = "";
            m_explainText3.text = "";
            m_explainText4.text = "";
            m_itemNameText.text = "";
            m_itemNameJpText.text = "";
        }

        /// <summary>
        /// Every handler plays the select sound first; OK then hands its callback to ClosePopup, or
        /// while isRunAfterClosing is false invokes the callback itself and leaves the popup open,
        /// so in that mode the callback must be set.
        /// </summary>
        public void OkButton_OnClick()
        {
            Debug.Log("OK押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if (isRunAfterClosing)
            {
                ClosePopup(m_okAction);
            }
            else
            {
                m_okAction();
            }
        }

        /// <summary>
        /// Close and Cancel run m_buttonClickAction, when set, before ClosePopup, hiding the
        /// content view for popups that set it; the other handlers skip it.
        /// </summary>
        public void CloseButton_OnClick()
        {
            Debug.Log("閉じる押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if (m_buttonClickAction != null)
            {
                m_buttonClickAction();
            }
            ClosePopup(m_closeAction);
        }

        /// <summary>
        /// Yes, No, Back, Factory and Agree each hand ClosePopup whatever callback was last stored
        /// for that button on this instance.
        /// </summary>
        public void YesButton_OnClick()
        {
            Debug.Log("Yes押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            ClosePopup(m_yesAction);
        }

        public void NoButton_OnClick()
        {
            Debug.Log("No押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            ClosePopup(m_noAction);
        }
        public void CancelButton_OnClick()
        {
            Debug.Log("Cancel押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            if (m_buttonClickAction != null)
            {
                m_buttonClickAction();
            }
            ClosePopup(m_cancelAction);
        }
        public void BackButton_OnClick()
        {
            Debug.Log("Back押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            ClosePopup(m_backAction);
        }
        public void FactoryButton_OnClick()
        {
            Debug.Log("Factory押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            ClosePopup(m_factoryAction);
        }
        public void AgreeButton_OnClick()
        {
            Debug.Log("同意する押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            ClosePopup(m_agreeAction);
        }
        #endregion
    }
}
