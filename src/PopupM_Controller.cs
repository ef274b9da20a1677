/*
 * Drives one multi-purpose popup window whose title, body layout and button row are picked by
 * playing named states ("00", "01", … or "non") on layout views, with each public *Popup method
 * setting those states, filling the texts and storing the callbacks for its buttons. Initialize
 * must run first so the button listeners and the scroll areas are set up. Button clicks play a
 * sound and pass the matching stored callback to the one-argument ClosePopup. The callback fields,
 * the resize flag and the scroll content persist between popups, so each new popup only overwrites
 * what its own method sets. Scrollable messages are rebuilt as a fresh Text object under the
 * scroll content.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;

using ToolSystem.Gfx;

using UnityEngine;
using UnityEngine.UI;

public class PopupM_Controller : PopupBase
{
	/// <summary>
	/// Body layout choices; the ordinal is formatted as a two-digit state name, so PreviewAll plays
	/// "00", LevelUp "06" and Notice "07", while non plays "non". Reordering members changes which
	/// layout state each one selects.
	/// </summary>
	public enum PopupType : int
	{
		PreviewAll,
		QuestMenu,
		QuestFailed,
		TextAll,
		BatterySelect,
		BatteryCharge,
		LevelUp,
		Notice,
		non,
	}
	/// <summary>
	/// Title choices, mapped to state names by ordinal: Support is "00", Hint "04", Retry "08";
	/// Empty plays "non" rather than "09".
	/// </summary>
	public enum TitleType : int
	{
		Support,
		Charge,
		Select,
		Tutorial,
		Hint,
		recovery,
		LevelUp,
		Notice,
		Retry,
		Empty,
	}
	/// <summary>
	/// Button-row choices, mapped by ordinal: OK is "00", Gacha "03", CancelOk "04", OkCancel "05";
	/// non plays "non".
	/// </summary>
	public enum ButtonType : int
	{
		OK,
		Close,
		YesNo,
		Gacha,
		CancelOk,
		OkCancel,
		non,
	}

    [SerializeField]
    public UguiInfoComponent m_TitleType;
    [SerializeField]
    public UguiInfoComponent m_displayType;
    [SerializeField]
    public UguiInfoComponent m_buttonType;
    [SerializeField]
    public UguiInfoComponent m_allText;
    [SerializeField]
    public UguiInfoComponent m_explainText;
    [SerializeField]
    public UguiInfoComponent m_explain2Text;
    [SerializeField]
    public UguiInfoComponent m_explain3Text;
    [SerializeField]
    public UguiInfoComponent m_explain4Text;
    [SerializeField]
    public UguiInfoComponent m_etcText;
    [SerializeField]
    public UguiInfoComponent m_beforeLevel;
    [SerializeField]
    public UguiInfoComponent m_afterLevel;
    [SerializeField]
    public UguiInfoComponent m_buttonOK;
    [SerializeField]
    public UguiInfoComponent m_buttonCloce;
    [SerializeField]
    public UguiInfoComponent m_buttonYes;
    [SerializeField]
    public UguiInfoComponent m_buttonNo;
    [SerializeField]
    public UguiInfoComponent m_buttonCancel;
    [SerializeField]
    public UguiInfoComponent m_buttonBack;
    [SerializeField]
    public UguiInfoComponent m_buttonQuitQuest;
    [SerializeField]
    public UguiInfoComponent m_buttonChallenging;
    [SerializeField]
    public UguiInfoComponent m_buttonSkip;
    [SerializeField]
    public GameObject m_rewardContent;
    [SerializeField]
    public GameObject m_rewardIcon;
    [SerializeField]
    public ScrollRectEx m_textScrollRect;
    [SerializeField]
    public RectTransform _baseRectTransform = null;
    [SerializeField]
    public RectTransform _displaytypeRectTransform = null;
    [SerializeField]
    public RectTransform _titleRectTransform = null;
    [SerializeField]
    public RectTransform _buttonRectTransform = null;

    /// <summary>
    /// Callbacks handed on when the matching button is clicked. They are kept until overwritten, so
    /// a popup that does not assign one leaves the value from an earlier popup in place.
    /// </summary>
    private UnityEngine.Events.UnityAction m_okAction;
    private UnityEngine.Events.UnityAction m_closeAction;
    private UnityEngine.Events.UnityAction m_yesAction;
    private UnityEngine.Events.UnityAction m_noAction;
    private UnityEngine.Events.UnityAction m_cancelAction;
    private UnityEngine.Events.UnityAction m_backAction;
    private UnityEngine.Events.UnityAction m_gachaAction;
    private UnityEngine.Events.UnityAction m_quitQuestAction;
    private UnityEngine.Events.UnityAction m_skipAction;
    private UnityEngine.Events.UnityAction m_challengingAction;

    /// <summary>
    /// Size, color, object name, font size and line spacing for the Text built under the scroll
    /// content by SetText and ShowNoticePopup.
    /// </summary>
    private readonly Vector2 NOTICE_TEXT_SIZE = new Vector2(535, 524);
    private readonly Color NOTICE_FONT_COLOR = new Color(0.294118f, 0.152941f, 0.023529f);
    private const string NOTICE_TEXT_NAME = "NoticeText";
    private const int NOTICE_TEXT_FONT_SIZE = 28;
    private const float NOTICE_TEXT_LINE_SPACING = 0.7f;

	private const string ORGANIZATION_RESET_EXPLAIN =
		"団体アカウントのリセットを行います。\n\n" +
		"リセットを行うことで、登録されていた\n" +
		"団体アカウントは解除されます。\n\n" +
		"あらたに登録するには\n" +
		"QRが必要となります。\n\n" +
		"リセットを行いますか？";

	private const string DATA_REPAIR_EXPLAIN =
		"ログインできないなど、" +
		"アプリに不具合が生じた場合、" +
		"データ修復をすると回復する可能性があります。\n\n" +
		"データ修復には時間がかかる場合がございます。\n" +
		"また、データをダウンロードしますので、" +
		"Wi-fi通信で行うことをお勧めします。\n\n" +
		"データ修復を行いますか？";

    private const string LEVEL_UP = "レベルアップしました！";
    private const string MATERIAL_CURRENCY = "マテリアル";
    private const string GOLD_CURRENCY = "ゴールド";

    /// <summary>
    /// True while the popup is in the shortened layout set by OkPopup; LateUpdate reads it every
    /// frame.
    /// </summary>
    private bool _isResize = false;
    /// <summary>
    /// Height-restoring copy of the base size, captured only on the first resize so repeated
    /// resized popups do not overwrite it with the shortened size.
    /// </summary>
    private Vector2 _baseSizeDelta;

    /// <summary>
    /// Wires the button listeners and configures both scroll areas; calling it more than once would
    /// add each listener again.
    /// </summary>
    public override void Initialize()
    {
        m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);
        m_buttonCloce.GetComponent<LayoutUGUIButton>().onClick.AddListener(CloseButton_OnClick);
        m_buttonYes.GetComponent<LayoutUGUIButton>().onClick.AddListener(YesButton_OnClick);
        m_buttonNo.GetComponent<LayoutUGUIButton>().onClick.AddListener(NoButton_OnClick);
        m_buttonBack.GetComponent<LayoutUGUIButton>().onClick.AddListener(BackButton_OnClick);
        m_buttonCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
        m_buttonQuitQuest.GetComponent<LayoutUGUIButton>().onClick.AddListener(QuitQuestButton_OnClick);
        m_buttonChallenging.GetComponent<LayoutUGUIButton>().onClick.AddListener(ChallengingButton_OnClick);
        m_buttonSkip.GetComponent<LayoutUGUIButton>().onClick.AddListener(SkipButton_OnClick);

        // The message area scrolls vertically only and stops at its edges.
        m_textScrollRect.horizontal = false;
        m_textScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;
        m_textScrollRect.verticalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.AutoHide;

        // The reward row scrolls horizontally only and is the parent of m_rewardContent.
        var scrollRect = m_rewardContent.transform.parent.GetComponent<ScrollRectEx>();
        scrollRect.vertical = false;
        scrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;
        scrollRect.horizontalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.AutoHide;
        scrollRect.GetComponent<UguiInfoComponent>().View.ScaleX = 1;

        // Reward icons are laid out side by side at their own size, centred in the row.
        var hlg = m_rewardContent.AddComponent<HorizontalLayoutGroup	>();
        hlg.childControlWidth = false;
        hlg.childControlHeight = false;
        hlg.childForceExpandWidth = false;
        hlg.childForceExpandHeight = false;
        hlg.childAlignment = TextAnchor.MiddleCenter;

        // Content is sized to the viewport minus the horizontal scrollbar height; with a 600 by
        // 200 parent and a 20-high scrollbar the content becomes 600 by 180.
        var width = m_rewardContent.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
        var height = m_rewardContent.transform.parent.GetComponent<RectTransform>().sizeDelta.y
            - m_rewardContent.transform.parent.GetComponent<ScrollRectEx>().horizontalScrollbar.GetComponent<RectTransform>().sizeDelta.y;

        m_rewardContent.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    public void SetPopupTitle(TitleType type)
    {
        // For example TitleType.Hint plays "04" on every child view of the title layout, and Empty
        // plays "non".
        string title = type == TitleType.Empty ? "non" : ((int)type).ToString("00");

        AbsoluteLayout absLayout = m_TitleType.View as AbsoluteLayout;
        for (int views = 0; views < absLayout.viewCount; views++)
        {
            absLayout[views].StartAnimGoStop(title);
        }
    }

    public void SetPopupType(PopupType type)
    {
        // Same scheme as the title: PopupType.LevelUp plays "06", non plays "non", on each child
        // view of the body layout.
        string title = type == PopupType.non ? "non" : ((int)type).ToString("00");

        AbsoluteLayout absLayout = m_displayType.View as AbsoluteLayout;
        for (int views = 0; views < absLayout.viewCount; views++)
        {
            absLayout[views].StartAnimGoStop(title);
        }
    }

    public void SetPopupButton(ButtonType buttonType, string message = "")
    {
        // ButtonType.CancelOk plays "04" on each child view of the button layout; the message
        // argument is not read here.
        string title = buttonType == ButtonType.non ? "non" : ((int)buttonType).ToString("00");

        AbsoluteLayout absLayout = m_buttonType.View as AbsoluteLayout;
        for (int views = 0; views < absLayout.viewCount; views++)
        {
            absLayout[views].StartAnimGoStop(title);
        }
    }

    /// <summary>
    /// Shows a single-OK popup with a scrollable message. The four explain texts and the all-text
    /// are cleared and switched to the state named after the title, so Hint gives "04" for all
    /// five.
    /// </summary>
    public void OkPopup(
        TitleType titleType,
        UnityEngine.Events.UnityAction okAction,
        string message,
		bool isReSize = false)
    {
        SetPopupTitle(titleType);

        m_okAction = okAction;
        SetPopupButton(ButtonType.OK);
        m_explainText.GetComponent<Text>().text = string.Empty;
        m_explain2Text.GetComponent<Text>().text = string.Empty;
        m_explain3Text.GetComponent<Text>().text = string.Empty;
        m_explain4Text.GetComponent<Text>().text = string.Empty;
        m_allText.GetComponent<Text>().text = string.Empty;
        m_allText.View.StartAnimGoStop(((int)titleType).ToString("00"));
        m_explainText.View.StartAnimGoStop(((int)titleType).ToString("00"));
        m_explain2Text.View.StartAnimGoStop(((int)titleType).ToString("00"));
        m_explain3Text.View.StartAnimGoStop(((int)titleType).ToString("00"));
        m_explain4Text.View.StartAnimGoStop(((int)titleType).ToString("00"));

        // The message goes into a newly built Text under the scroll content rather than into
        // m_allText.
        StartCoroutine(SetText(message));

		// In resize mode the base is cut to 500 high and LateUpdate pins the positions; leaving
		// resize mode restores the saved size. The flag is written last so the checks above see
		// the previous popup's mode.
		if (isReSize)
		{
			if (!_isResize) _baseSizeDelta = _baseRectTransform.sizeDelta;
			_baseRectTransform.sizeDelta = new Vector2(
				_baseRectTransform.sizeDelta.x,
				500);
		}
		else if (_isResize)
		{
			_baseRectTransform.sizeDelta = _baseSizeDelta;
		}
		_isResize = isReSize;

	}

	/// <summary>
	/// While resized, four anchored Y positions are forced each frame after Update, so any position
	/// set earlier in the frame by other code or animation is overwritten for as long as _isResize
	/// stays true.
	/// </summary>
	void LateUpdate()
	{
		if (!_isResize) return;

		_baseRectTransform.anchoredPosition = new Vector2(
			_baseRectTransform.anchoredPosition.x,
			300);

		_displaytypeRectTransform.anchoredPosition = new Vector2(
			_displaytypeRectTransform.anchoredPosition.x,
			100);

		_titleRectTransform.anchoredPosition = new Vector2(
			_titleRectTransform.anchoredPosition.x,
			291);

		_buttonRectTransform.anchoredPosition = new Vector2(
			_buttonRectTransform.anchoredPosition.x,
			-80);
	}

	/// <summary>
	/// Sets the title, the close callback and the Close row, then writes the message straight into
	/// m_allText; the explain texts and scroll content keep whatever an earlier popup left.
	/// </summary>
	public void ClosePopup(
        TitleType titleType,
        UnityEngine.Events.UnityAction closeAction,
        string message)
    {
        SetPopupTitle(titleType);

        m_closeAction = closeAction;

        SetPopupButton(ButtonType.Close, message);
        m_allText.GetComponent<Text>().text = message;
    }

    /// <summary>
    /// yesAction and noAction are routed to different stored callbacks depending on buttonType:
    /// Close uses only noAction, OK only yesAction, and Gacha or OkCancel use the OK and Cancel
    /// callbacks.
    /// </summary>
    public void YesNoPopup(
        TitleType titleType,
        string message,
        UnityEngine.Events.UnityAction yesAction = null,
        UnityEngine.Events.UnityAction noAction = null,
        ButtonType buttonType = ButtonType.YesNo)
    {
        SetPopupTitle(titleType);

        switch (buttonType)
        {
            case ButtonType.OK:
                m_okAction = yesAction;
                break;
            case ButtonType.Close:
                m_closeAction = noAction;
                break;
            case ButtonType.YesNo:
                m_yesAction = yesAction;
                m_noAction = noAction;
                break;
            case ButtonType.Gacha:
                m_okAction = yesAction;
                m_cancelAction = noAction;
                break;
            case ButtonType.OkCancel:
                m_okAction = yesAction;
                m_cancelAction = noAction;
                break;
            // For CancelOk and non the method returns after setting the title, leaving callbacks,
            // buttons and texts from the previous popup unchanged.
            case ButtonType.CancelOk:
                return;
            default:
                return;
        }

        SetPopupButton(buttonType);

        m_explainText.GetComponent<Text>().text = string.Empty;
        m_explain2Text.GetComponent<Text>().text = string.Empty;
        m_explain3Text.GetComponent<Text>().text = string.Empty;
        m_explain4Text.GetComponent<Text>().text = string.Empty;
        m_allText.GetComponent<Text>().text = string.Empty;
        m_allText.View.StartAnimGoStop(((int)titleType).ToString("00"));
        // The explain texts use the BatterySelect state "04" here, unlike OkPopup, which uses the
        // title's number.
        m_explainText.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain2Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain3Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain4Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));

        // Text is added through the same coroutine as OkPopup, so each call replaces the text
        // object under the scroll content.
        StartCoroutine(SetText(message));
    }

    /// <summary>
    /// テキスト設定
    /// </summary>
    /// <param name="message">テキスト</param>
    /// <returns></returns>
    private IEnumerator SetText(string message)
    {
        //ここでScrollRectEx内のContentの制御している、ScrollRect内にTextを入れると上手く動かないので
        //このスクリプト内でテキストを作成する際はこのコードを使用する

        m_textScrollRect.content.anchorMin = new Vector2(0.5f, 0.5f);
        // Anchors and pivot are centred so the content grows equally up and down as the fitter
        // changes its height.
        m_textScrollRect.content.anchorMax = new Vector2(0.5f, 0.5f);
        m_textScrollRect.content.pivot = new Vector2(0.5f, 0.5f);

        // The layout group is reused if present; the child size is set by the text's own fitter,
        // not the group.
        VerticalLayoutGroup vlg = m_textScrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
        if (vlg == null) vlg = m_textScrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
        vlg.childControlWidth = false;
        vlg.childControlHeight = false;
        vlg.childForceExpandWidth = false;
        vlg.childForceExpandHeight = true;
        vlg.childAlignment = TextAnchor.MiddleCenter;

        // A ContentSizeFitter is added on every call, so repeated popups stack more than one on
        // the content object.
        ContentSizeFitter fitter = m_textScrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        // A new text object is created under the content on every call, and earlier ones are
        // removed here.
        foreach (Transform child in m_textScrollRect.content)
            Destroy(child.gameObject);
        var text = InterfaceUI.CreateText(m_textScrollRect.content, NOTICE_TEXT_NAME, message, InterfaceRectTransformType.MiddleCenter,
            Vector2.zero, NOTICE_TEXT_SIZE, NOTICE_FONT_COLOR);
        text.fontSize = NOTICE_TEXT_FONT_SIZE;
        text.lineSpacing = NOTICE_TEXT_LINE_SPACING;
        // Rich text is on here, so tags in the message are rendered; ShowNoticePopup leaves this
        // setting at the created Text's default.
        text.supportRichText = true;

        var contentFitter = text.gameObject.AddComponent<ContentSizeFitter>();
        contentFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        // Waiting a frame lets the fitters compute the new heights; setting the position before
        // that would use the old content size. A value of 1 scrolls to the top.
        yield return new WaitForEndOfFrame();

        m_textScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Uses CancelOk buttons and writes the message into m_allText directly; the all-text view gets
    /// state "08" (PopupType.non's number, not "non") and the explain texts "04".
    /// </summary>
    public void BillingPopup(
        UnityEngine.Events.UnityAction okAction,
        UnityEngine.Events.UnityAction cancelAction,
        string message)
    {
        SetPopupTitle(TitleType.Hint);

        m_okAction = okAction;
        m_cancelAction = cancelAction;

        SetPopupButton(ButtonType.CancelOk, message);
        m_allText.GetComponent<Text>().text = message;
        m_allText.View.StartAnimGoStop(((int)PopupType.non).ToString("00"));
        m_explainText.GetComponent<Text>().text = string.Empty;
        m_explain2Text.GetComponent<Text>().text = string.Empty;
        m_explain3Text.GetComponent<Text>().text = string.Empty;
        m_explain4Text.GetComponent<Text>().text = string.Empty;
        m_explainText.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain2Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain3Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
        m_explain4Text.View.StartAnimGoStop(((int)PopupType.BatterySelect).ToString("00"));
    }

    public void GachaPopup(
        TitleType titleType,
        UnityEngine.Events.UnityAction backAction,
        UnityEngine.Events.UnityAction cancelAction,
        UnityEngine.Events.UnityAction gachaAction,
        string message)
    {
        SetPopupTitle(titleType);

        m_backAction = backAction;
        m_cancelAction = cancelAction;
        m_gachaAction = gachaAction;

        SetPopupButton(ButtonType.Gacha, message);
        m_allText.GetComponent<Text>().text = message;
    }

    /// <summary>
    /// Fills the level-up layout: both levels, a fixed headline and a name for the first reward
    /// only; rewardList must be non-null.
    /// </summary>
    public void ShowLevelUpPopup(int beforeLevel, int afterLevel, List<Reward> rewardList, UnityEngine.Events.UnityAction okAction)
    {
        SetPopupTitle(TitleType.LevelUp);
        SetPopupType(PopupType.LevelUp);
        SetPopupButton(ButtonType.OK);

        m_okAction = okAction;

        m_explain3Text.gameObject.GetComponent<Text>().text = LEVEL_UP;
        m_beforeLevel.GetComponent<LayoutUGUINumber>().SetNumber(beforeLevel);
        m_afterLevel.GetComponent<LayoutUGUINumber>().SetNumber(afterLevel);

        if (rewardList.Count > 0)
        {
            // Only rewardList[0] is named. A POINT reward whose point type is neither MATERIAL nor
            // GOLD, or an item type not listed, leaves explain4 with its earlier text.
            switch (rewardList[0].itemType)
            {
                case (int)Libro.ItemType.POINT:
                    {
                        switch (rewardList[0].pointType)
                        {
                            case (int)Libro.PointType.MATERIAL:
                                m_explain4Text.gameObject.GetComponent<Text>().text = MATERIAL_CURRENCY;
                                break;
                            case (int)Libro.PointType.GOLD:
                                m_explain4Text.gameObject.GetComponent<Text>().text = GOLD_CURRENCY;
                                break;
                            default:
                                break;
                        }

                        break;
                    }
                case (int)Libro.ItemType.INTERIOR:
                    {
                        // The item id is turned into a string for the interior lookup, while the
                        // ITEM branch passes the id unchanged.
                        InteriorData.InteriorFormat format = InteriorManager.Instance.FindForItemID(rewardList[0].itemId.ToString());
                        m_explain4Text.gameObject.GetComponent<Text>().text = format.interiorName_jpn;
                        break;
                    }
                case (int)Libro.ItemType.ITEM:
                    {
                        m_explain4Text.gameObject.GetComponent<Text>().text = DataManager.Instance.GetItemName(rewardList[0].itemId);
                        break;
                    }
                default:
                    break;
            }
        }
        else
        {
            m_explain4Text.gameObject.GetComponent<Text>().text = "";
        }

        // The extra-rewards marker is hidden for zero or one reward; with two or more its state is
        // not changed here.
        if (rewardList.Count <= 1)
            m_etcText.View.StartAnimGoStop("non");

        // Each icon is appended to the content row. Icons from earlier calls are removed here.
        foreach (Transform child in m_rewardContent.transform)
            Destroy(child.gameObject);
        foreach (Reward reward in rewardList)
        {
            // One icon is cloned from the m_rewardIcon template per reward, in list order;
            // SetParent with false keeps the clone's local layout values.
            GameObject icon = Instantiate(m_rewardIcon);
            icon.transform.SetParent(m_rewardContent.transform, false);

            icon.GetComponent<RewardItem>().SetReward(reward);
        }
	}

	/// <summary>
	/// An iterator, so nothing in it runs until the caller starts it with StartCoroutine; calling
	/// it directly sets no title, callback or text.
	/// </summary>
	public IEnumerator ShowNoticePopup(string inWords, UnityEngine.Events.UnityAction okAction)
	{
		SetPopupTitle(TitleType.Notice);
		SetPopupType(PopupType.Notice);
		SetPopupButton(ButtonType.OK);

		m_okAction = okAction;
		
		// Same content setup as SetText, but the body is placed with the given words and a
		// half-second wait.
		m_textScrollRect.content.anchorMin = new Vector2(0.5f, 0.5f);
		m_textScrollRect.content.anchorMax = new Vector2(0.5f, 0.5f);
		m_textScrollRect.content.pivot = new Vector2(0.5f, 0.5f);

		VerticalLayoutGroup vlg = m_textScrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
		if (vlg == null) vlg = m_textScrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
		vlg.childControlWidth = false;
		vlg.childControlHeight = false;
		vlg.childForceExpandWidth = false;
		vlg.childForceExpandHeight = true;
		vlg.childAlignment = TextAnchor.MiddleCenter;

		ContentSizeFitter fitter = m_textScrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
		fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		foreach (Transform child in m_textScrollRect.content)
			Destroy(child.gameObject);
		var text = InterfaceUI.CreateText(m_textScrollRect.content, NOTICE_TEXT_NAME, inWords, InterfaceRectTransformType.MiddleCenter,
			Vector2.zero, NOTICE_TEXT_SIZE, NOTICE_FONT_COLOR);
		text.fontSize = NOTICE_TEXT_FONT_SIZE;
		text.lineSpacing = NOTICE_TEXT_LINE_SPACING;

		var contentFitter = text.gameObject.AddComponent<ContentSizeFitter>();
		contentFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		// A fixed 0.5 second wait, instead of one frame, before scrolling back to the top.
		yield return new WaitForSeconds(0.5f);

		m_textScrollRect.verticalNormalizedPosition = 1;

	}

	/// <summary>
	/// Shows the data-repair explanation left-aligned in m_allText with OK and Cancel. The
	/// alignment change stays on m_allText for later popups that do not set it.
	/// </summary>
	public void DataRepairPopup(
		UnityEngine.Events.UnityAction okAction,
		UnityEngine.Events.UnityAction cancelAction)
	{
		SetPopupTitle(TitleType.Support);
		SetPopupType(PopupType.TextAll);
		SetPopupButton(ButtonType.OkCancel);
		m_allText.GetComponent<Text>().text = DATA_REPAIR_EXPLAIN;
		m_allText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;

		m_okAction = okAction;
		m_cancelAction = cancelAction;
	}

	/// <summary>
	/// Same layout as DataRepairPopup but with the group-account reset text; OK and Cancel
	/// callbacks are stored the same way.
	/// </summary>
	public void OrgAccountResetPopup(
		UnityEngine.Events.UnityAction okAction,
		UnityEngine.Events.UnityAction cancelAction)
	{
		SetPopupTitle(TitleType.Support);
		SetPopupType(PopupType.TextAll);
		SetPopupButton(ButtonType.OkCancel);
		m_allText.GetComponent<Text>().text = ORGANIZATION_RESET_EXPLAIN;
		m_allText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;

		m_okAction = okAction;
		m_cancelAction = cancelAction;
	}

	/// <summary>
	/// Every click handler below logs, plays the select sound, then passes its stored callback,
	/// possibly null or left from an earlier popup, to the one-argument ClosePopup.
	/// </summary>
	public void OkButton_OnClick()
    {
        UnityEngine.Debug.Log("OK押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_okAction);
    }

    public void CloseButton_OnClick()
    {
        UnityEngine.Debug.Log("閉じる押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_closeAction);
    }

    public void YesButton_OnClick()
    {
        UnityEngine.Debug.Log("Yes押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_yesAction);
    }

    public void NoButton_OnClick()
    {
        UnityEngine.Debug.Log("No押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_noAction);
    }

    public void CancelButton_OnClick()
    {
        UnityEngine.Debug.Log("Cancel押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_cancelAction);
    }

    public void BackButton_OnClick()
    {
        UnityEngine.Debug.Log("Back押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_backAction);
    }

    /// <summary>
    /// Passes m_gachaAction, which only GachaPopup assigns; Initialize does not add this handler to
    /// any button.
    /// </summary>
    public void ToGachaButton_OnClick()
    {
        UnityEngine.Debug.Log("ガチャへ押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_gachaAction);
    }

    public void QuitQuestButton_OnClick()
    {
        UnityEngine.Debug.Log("クエストをやめる押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_quitQuestAction);
    }

    public void ChallengingButton_OnClick()
    {
        UnityEngine.Debug.Log("まだまだ挑戦押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_challengingAction);
    }

    public void SkipButton_OnClick()
    {
        UnityEngine.Debug.Log("スキップ押下");
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(m_skipAction);
    }

    /// <summary>
    /// Retry title with the Notice body and CancelOk buttons; the message goes into m_allText with
    /// state "03" (TextAll's number) and the explain texts are cleared.
    /// </summary>
    public void ConnectRetryPopup(
        UnityEngine.Events.UnityAction okAction,
        UnityEngine.Events.UnityAction cancelAction,
        string message)
    {
        SetPopupTitle(TitleType.Retry);
        SetPopupType(PopupType.Notice);

        m_okAction = okAction;
        m_cancelAction = cancelAction;

        SetPopupButton(ButtonType.CancelOk, message);
        m_allText.GetComponent<Text>().text = message;
        m_allText.View.StartAnimGoStop(((int)PopupType.TextAll).ToString("00"));
        m_explainText.GetComponent<Text>().text = string.Empty;
        m_explain2Text.GetComponent<Text>().text = string.Empty;
        m_explain3Text.GetComponent<Text>().text = string.Empty;
        m_explain4Text.GetComponent<Text>().text = string.Empty;
    }

}
