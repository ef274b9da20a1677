/*
 * A reusable popup component: each public variant (OK, Close, Yes/No, OK/Cancel, Gacha, name or
 * store-name input, word select, store update, bulk present) sets the title, display type and
 * button layout by playing numeric animation tags, fills the text fields, and stores the caller's
 * callbacks in the m_*Action fields. Initialize must run first, because it attaches the button
 * click handlers. Each handler plays the select sound and passes its stored callback to the base
 * class's one-argument ClosePopup. Each variant overwrites only the action fields it uses, so the
 * others keep whatever an earlier opening stored.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ToolSystem.Gfx;
using UniRx.Async;
using Project.Common;
using Project.Home;

/// <summary>
/// 汎用ポップアップ
/// </summary>
public class PopupS_Controller : PopupBase
{
    /// <summary>
    /// ポップアップのタイト
    /// </summary>
    public enum TitleType
    {
        /// <summary>
        /// Each member's numeric value is its title animation tag: SetTitle formats it as two
        /// digits, so Support plays "00" and Error plays "05". Reordering or inserting members
        /// changes which animation plays. Empty is the one case mapped to "non" instead of a
        /// number.
        /// </summary>
        Support,            // サポート(?)
        Charge,             // 料金を支払う(￥)
        Select,             // 選択(S)
        Tutorial,           // チュートリアル(T)
        Hint,              // 警告(!)
        Error,              // エラー(X)
        UserRegistration,   // ユーザー登録(U)
        Empty,              // 何もなし(n)
    };

    /// <summary>
    /// 表示タイプ
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// SetDisplayType formats these values as two-digit tags with no special case, so Normal
        /// plays "00", Input plays "03" and Battery plays "05"; the order of members must match the
        /// display layout's animations.
        /// </summary>
        Normal,     // 通常
        Warning,    // 警告
        Error,      // エラー
        Input,      // 名前入力
        Word,       // ワード選択
        Battery,    // バッテリー
    };

    /// <summary>
    /// ポップアップ情報レベル
    /// </summary>
    public enum InfoLevel
    {
        /// <summary>
        /// SetMessage handles only Normal, Warning and Error. Input falls to its default case,
        /// which changes neither the display type nor any text.
        /// </summary>
        Normal,     // 通常
        Warning,    // 警告
        Error,      // 異常
        Input,      // 入力
    };

    /// <summary>
    /// ポップアップボタンタイプ
    /// </summary>
    public enum PopupButtonType
    {
        /// <summary>
        /// SetPopupButton sends the value as a two-digit tag, for example YesNo → "02" and Store →
        /// "06", to every button view it lists, so the member order must match those animations.
        /// </summary>
        OK,			// OKボタン
        Close,		// Closeボタン
        YesNo,		// YESとNO
        Gacha,		// ガチャへ進む
        OkCancel,   // OKとキャンセル
        OKRandom,   // OK & ランダムボタン
        Store,      // ストアへ進む
    }

    /// <summary>
    /// SetTitle casts this component's View to AbsoluteLayout and plays the title tag on every
    /// child view.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_title;           // ポップアップタイトル
    /// <summary>
    /// SetDisplayType casts this View to AbsoluteLayout in the same way and tags all of its
    /// children.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_displayType;     // 表示タイプ
    [SerializeField]
    public UguiInfoComponent m_attention1Text;  // 注意テキスト１
    [SerializeField]
    public UguiInfoComponent m_attention2Text;  // 注意テキスト２
    [SerializeField]
    public UguiInfoComponent m_explain1Text;    // 説明テキスト１
    [SerializeField]
    public UguiInfoComponent m_explain2Text;    // 説明テキスト２
    [SerializeField]
    public UguiInfoComponent m_explain3Text;    // 説明テキスト３
    [SerializeField]
    public UguiInfoComponent m_explain4Text;    // 説明テキスト４
    /// <summary>
    /// Read by GetInputFieldText. The edit popups prefill it, RandomButton_OnClick writes to it,
    /// and the input popups watch its changes to enable or disable OK.
    /// </summary>
    [SerializeField]
    public InputField m_inputFieldText;         // 入力フィールド
    [SerializeField]
    public LayoutUGUINumber m_materialNum;      // 消費アイテムの数
    [SerializeField]
    public UguiInfoComponent m_buttonOK;        // OKボタン
    [SerializeField]
    public UguiInfoComponent m_buttonCloce;     // 閉じるボタン
    [SerializeField]
    public UguiInfoComponent m_buttonYes;       // はいボタン
    [SerializeField]
    public UguiInfoComponent m_buttonNo;        // いいえボタン
    [SerializeField]
    public UguiInfoComponent m_buttonCancel;    // キャンセルボタン
    [SerializeField]
    public UguiInfoComponent m_buttonToGacha;   // ガチャへ進むボタン
    [SerializeField]
    public UguiInfoComponent m_buttonRandom;    // ランダムで選択ボタン
    /// <summary>
    /// The two scroll buttons are not in SetPopupButton's list. They only get click handlers and
    /// the one-frame Reset in DelayAnimReset.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_buttonLeftScroll; // 左へスクロールボタン
    [SerializeField]
    public UguiInfoComponent m_buttonRightScroll; // 右へスクロールボタン
    [SerializeField]
    public UguiInfoComponent m_buttonLater;     // あとで更新ボタン
    [SerializeField]
    public UguiInfoComponent m_buttonToStore;   // ストアへ進むボタン

    /// <summary>
    /// WordSelectPopup instantiates this prefab 26 times, and each copy must carry a
    /// WordCellController.
    /// </summary>
    [SerializeField]
    public GameObject m_wordPrefab;               // 単語のプレハブ

    /// <summary>
    /// These callbacks live on the instance between openings. A handler passes whatever its field
    /// holds at click time, which is null if no variant has set it.
    /// </summary>
    private UnityEngine.Events.UnityAction m_okAction;      // OKボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_closeAction;   // 閉じるボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_yesAction;     // Yesボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_noAction;      // Noボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_cancelAction;  // Cancelボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_backAction;    // Backボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_gachaAction;   // Gachaボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_storeAction;   // Storeボタンを押した時のアクション
    private UnityEngine.Events.UnityAction m_laterAction;   // Laterボタンを押した時のアクション

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {
        //Input Materialにサロゲートを初期化
        m_inputFieldText.gameObject.AddComponent<InputFieldSurrogate>();


        // ボタン初期化処理
        m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);               // OKボタン
        // Listeners are added here, not replaced, so calling Initialize more than once would make
        // each click run its handler once per call. Every button object must carry a
        // LayoutUGUIButton, or GetComponent returns null and this line throws.
        m_buttonCloce.GetComponent<LayoutUGUIButton>().onClick.AddListener(CloseButton_OnClick);         // 閉じるボタン
        m_buttonYes.GetComponent<LayoutUGUIButton>().onClick.AddListener(YesButton_OnClick);             // Yesボタン
        m_buttonNo.GetComponent<LayoutUGUIButton>().onClick.AddListener(NoButton_OnClick);               // Noボタン
        m_buttonCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);       // Cancelボタン
        m_buttonToGacha.GetComponent<LayoutUGUIButton>().onClick.AddListener(ToGachaButton_OnClick);     // ToGachaボタン
        m_buttonRandom.GetComponent<LayoutUGUIButton>().onClick.AddListener(RandomButton_OnClick);       // Randomボタン
        // The scroll buttons are wired like the others, but their handlers scroll the word list
        // instead of closing the popup.
        m_buttonLeftScroll.GetComponent<LayoutUGUIButton>().onClick.AddListener(LeftScrollButton_OnClick);    // 左へスクロールボタン
        m_buttonRightScroll.GetComponent<LayoutUGUIButton>().onClick.AddListener(RightScrollButton_OnClick);  // 右へスクロールボタン
        m_buttonToStore.GetComponent<LayoutUGUIButton>().onClick.AddListener(ToStoreButton_OnClick);     // Storeボタン
        m_buttonLater.GetComponent<LayoutUGUIButton>().onClick.AddListener(LaterButton_OnClick);         // Laterボタン
    }

    /// <summary>
    /// タイトルのセットアップ
    /// </summary>
    /// <param name="type"></param>
    private void SetTitle(TitleType type)
    {
        // If View is not an AbsoluteLayout, the as-cast yields null and the viewCount access below
        // throws a NullReferenceException.
        AbsoluteLayout setLayout = m_title.View as AbsoluteLayout;
        for (int i = 0; i < setLayout.viewCount; i++)
        {
            // Example: TitleType.Hint (value 4) plays "04" on every child view, and
            // TitleType.Empty plays "non".
            setLayout[i].StartAnimGoStop((type == TitleType.Empty) ? "non" : ((int)type).ToString("00"));
        }
    }

    /// <summary>
    /// 表示タイプのセットアップ
    /// </summary>
    /// <param name="type"></param>
    private void SetDisplayType(DisplayType type)
    {
        // Same cast and null behaviour as SetTitle, applied to the display-type layout.
        AbsoluteLayout setLayout = m_displayType.View as AbsoluteLayout;
        for(int i = 0; i < setLayout.viewCount; i++)
        {
            // Example: DisplayType.Input (value 3) plays "03" on each child view.
            setLayout[i].StartAnimGoStop(((int)type).ToString("00"));
        }
    }

    /// <summary>
    /// メッセージの表示
    /// </summary>
    /// <param name="level"></param>
    /// <param name="messageList"></param>
    private void SetMessage(InfoLevel level, List<string> messageList, bool textOverflow = false)
    {
        // Each level writes to a different Text component and leaves the others untouched. Text
        // set by an earlier opening can therefore remain in fields this level does not touch.
        switch (level)
        {
            // ノーマルメッセージ
            case InfoLevel.Normal:
                SetDisplayType(DisplayType.Normal);

                // Only the first entry is used; an empty list shows "" and any extra entries are
                // ignored.
                m_explain1Text.GetComponent<Text>().text = (messageList.Count >= 1) ? messageList[0] : "";
                // The wrap mode is only ever switched to Overflow here, never back to Wrap, so it
                // stays that way for later openings of this instance.
                if(textOverflow)
                {
                    m_explain1Text.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
                }
                break;
            // 警告メッセージ
            case InfoLevel.Warning:
                SetDisplayType(DisplayType.Warning);

                // Warning needs exactly two entries. For example, ["body", "note"] puts "body" in
                // explain2 and "note" in attention1, while a list of one or three entries blanks
                // both fields.
                m_explain2Text.GetComponent<Text>().text = (messageList.Count == 2) ? messageList[0] : "";
                m_attention1Text.GetComponent<Text>().text = (messageList.Count == 2) ? messageList[1] : "";
                if(textOverflow)
                {
                    m_explain2Text.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
                    m_attention1Text.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
                }
                break;
            // エラーメッセージ
            case InfoLevel.Error:
                SetDisplayType(DisplayType.Error);

                // The error level shows its first entry in attention2, the second attention field,
                // rather than in an explain field.
                m_attention2Text.GetComponent<Text>().text = (messageList.Count >= 1) ? messageList[0] : "";
                if(textOverflow)
                {
                    m_attention2Text.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
                }
                break;
            // InfoLevel.Input lands here, so callers passing it get neither text nor a
            // display-type change from this method.
            default:
                break;
        }
    }

    /// <summary>
    /// ポップアップボタンの表示
    /// </summary>
    /// <param name="type"></param>
    private void SetPopupButton(PopupButtonType type)
    {
        // One tag is computed for all buttons; for example, PopupButtonType.OkCancel (value 4)
        // becomes "04".
        var tag = ((int)type).ToString("00");

        m_buttonOK.View.StartAnimGoStop(tag);       // OKボタン
        m_buttonCloce.View.StartAnimGoStop(tag);    // Closeボタン
        m_buttonYes.View.StartAnimGoStop(tag);      // Yesボタン
        m_buttonNo.View.StartAnimGoStop(tag);       // Noボタン
        m_buttonCancel.View.StartAnimGoStop(tag);   // Cancelボタン
        m_buttonToGacha.View.StartAnimGoStop(tag);  // ガチャへボタン
        m_buttonRandom.View.StartAnimGoStop(tag);   // Randomボタン
        m_buttonLater.View.StartAnimGoStop(tag);    // Laterボタン
        m_buttonToStore.View.StartAnimGoStop(tag);  // Storeボタン
    }

    #region 登録するポップアップ

    /// <summary>
    /// OKポップアップを開く
    /// </summary>
    /// <param name="titleType"></param>
    /// <param name="level"></param>
    /// <param name="message"></param>
    /// <param name="okAction"></param>
    public void OkPopup(TitleType titleType, InfoLevel level, string message, UnityAction okAction, bool textOverflow = false)
    {
        // This wraps the single string in a one-element list. With InfoLevel.Warning the list
        // therefore has one entry, and SetMessage blanks both warning fields because it needs
        // exactly two.
        List<string> messageList = new List<string>{ message };
        OkPopup(titleType, level, messageList, okAction, textOverflow);
    }

    /// <summary>
    /// OKポップアップを開く
    /// </summary>
    /// <param name="titleType">タイトルの種類</param>
    /// <param name="level">通知レベル</param>
    /// <param name="messageList">メッセージリスト</param>
    /// <param name="okAction">OKボタンを押した時のアクション</param>
    public void OkPopup(TitleType titleType, InfoLevel level, List<string> messageList, UnityAction okAction, bool textOverflow = false)
    {
        // タイトルの設定
        SetTitle(titleType);

        // メッセージの表示
        SetMessage(level, messageList, textOverflow);

        // OKを表示する
        SetPopupButton(PopupButtonType.OK);

        // 各種アクションの格納
        m_okAction = okAction;

        // Only OkPopup and ClosePopup pass a handler to the base SetBlackFilterAction. Here it is
        // OkButton_OnClick, so that path also plays the sound and passes m_okAction.
        SetBlackFilterAction(OkButton_OnClick);
    }

	/// <summary>
	/// 閉じるポップアップを開く
	/// </summary>
	/// <param name="titleType"></param>
	/// <param name="level"></param>
	/// <param name="message"></param>
	/// <param name="closeAction"></param>
	public void ClosePopup(TitleType titleType, InfoLevel level, string message, UnityAction closeAction)
    {
        List<string> messageList = new List<string>{ message };
        // This overload takes a list; the handlers' one-argument ClosePopup(m_...) calls resolve
        // to the base class method instead.
        ClosePopup(titleType, level, messageList, closeAction);
	}

	/// <summary>
	/// 閉じるポップアップを開く
	/// </summary>
	/// <param name="titleType">タイトルの種類</param>
	/// <param name="level">通知レベル</param>
	/// <param name="messageList">メッセージリスト</param>
	/// <param name="closeAction">閉じるボタンを押した時のアクション</param>
	public void ClosePopup(TitleType titleType, InfoLevel level, List<string> messageList, UnityAction closeAction)
	{
		// タイトルの設定
		SetTitle(titleType);

		// メッセージの表示
		SetMessage(level, messageList);

		// 閉じるを表示する
		SetPopupButton(PopupButtonType.Close);

		// 各種アクションの格納
		m_closeAction = closeAction;

		// Here CloseButton_OnClick is passed to SetBlackFilterAction, so that path runs the same
		// callback as the Close button.
		SetBlackFilterAction(CloseButton_OnClick);
	}

    /// <summary>
    /// Yes&Noポップアップ
    /// </summary>
    /// <param name="titleType"></param>
    /// <param name="level"></param>
    /// <param name="message"></param>
    /// <param name="yesAction"></param>
    /// <param name="noAction"></param>
    public void YesNoPopup(TitleType titleType, InfoLevel level, string message, UnityAction yesAction, UnityAction noAction)
    {
        // With a single string, the Warning level shows nothing, for the same exactly-two-entries
        // reason as in OkPopup.
        List<string> messageList = new List<string> { message };
        YesNoPopup(titleType, level, messageList, yesAction, noAction);
    }

    /// <summary>
    /// YesNoポップアップを開く
    /// </summary>
    /// <param name="titleType">タイトルの種類</param>
    /// <param name="level">通知レベル</param>
    /// <param name="messageList">メッセージリスト</param>
    /// <param name="yesAction">Yesボタンを押した時のアクション</param>
    /// <param name="noAction">Noボタンを押した時のアクション</param>
    public void YesNoPopup(TitleType titleType, InfoLevel level, List<string> messageList, UnityAction yesAction, UnityAction noAction)
    {
        // タイトルの設定
        SetTitle(titleType);

        // メッセージの表示
        SetMessage(level, messageList);

        // Yes&Noを表示する
        SetPopupButton(PopupButtonType.YesNo);

        // 各種アクションの格納
        m_yesAction = yesAction;
        // Unlike OkPopup and ClosePopup, this variant does not call SetBlackFilterAction.
        m_noAction = noAction;
    }

    /// <summary>
    /// OKとCancelポップアップを開く
    /// </summary>
    /// <param name="titleType"></param>
    /// <param name="level"></param>
    /// <param name="message"></param>
    /// <param name="okAction"></param>
    /// <param name="cancelAction"></param>
    public void OkCancelPopup(TitleType titleType, InfoLevel level, string message, UnityAction okAction, UnityAction cancelAction)
    {
        List<string> messageList = new List<string> { message };
        // Delegates to the list overload with a one-element list.
        OkCancelPopup(titleType, level, messageList, okAction, cancelAction);
    }

    /// <summary>
    /// OKとCancelポップアップを開く
    /// </summary>
    /// <param name="titleType">タイトルの種類</param>
    /// <param name="level">通知レベル</param>
    /// <param name="messageList">メッセージリスト</param>
    /// <param name="okAction">OKボタンを押した時のアクション</param>
    /// <param name="cancelAction">Cancelボタンを押した時のアクション</param>
    public void OkCancelPopup(TitleType titleType, InfoLevel level, List<string> messageList, UnityAction okAction, UnityAction cancelAction)
    {
        // タイトルの設定
        SetTitle(titleType);

        // メッセージの表示
        SetMessage(level, messageList);

        // OkCancelを表示する
        SetPopupButton(PopupButtonType.OkCancel);

        // 各種アクションの格納
        m_okAction = okAction;
        // m_okAction and m_cancelAction are shared with the input, word and present variants, so
        // the variant opened last decides what these buttons do.
        m_cancelAction = cancelAction;
    }

    /// <summary>
    /// ガチャポップアップを開く
    /// </summary>
    /// <param name="titleType">ポップアップのタイトルの種類</param>
    /// <param name="level">通知レベル</param>
    /// <param name="messageList">メッセージのリスト</param>
    /// <param name="backAction">Backボタンを押した時のアクション</param>
    /// <param name="cancelAction">Cancelボタンを押した時のアクション</param>
    /// <param name="gachaAction">Gachaボタンを押した時のアクション</param>
    public void GachaPopup(TitleType titleType, InfoLevel level, List<string> messageList, UnityAction backAction, UnityAction cancelAction, UnityAction gachaAction)
    {
        // タイトルの設定
        SetTitle(titleType);

        // メッセージの表示
        SetMessage(level, messageList);

        // ボタンの設定
        SetPopupButton(PopupButtonType.Gacha);

        // 各種アクションの設定
        m_backAction = backAction;
        // The cancel callback goes into the same shared field that CancelButton_OnClick passes on.
        m_cancelAction = cancelAction;
        // Passed on when ToGachaButton_OnClick runs.
        m_gachaAction = gachaAction;
    }

    /// <summary>
    /// ユーザー登録の場合のポップアップを開く
    /// </summary>
    /// <param name="okAction"></param>
    public void UserRegistrationPopup(UnityAction okAction)
    {
        // タイトルの設定
        SetTitle(TitleType.UserRegistration);

        // 入力タイプの設定
        SetDisplayType(DisplayType.Input);

        // ボタンの設定
        SetPopupButton(PopupButtonType.OKRandom);

        // テキストの設定
        m_explain1Text.GetComponent<Text>().text = string.Empty;
        // This variant skips SetMessage and writes the explain texts directly. explain3 carries
        // the prompt, and explain1 and explain4 are blanked.
        m_explain3Text.GetComponent<Text>().text = "ニックネームを決めてください。\n(10文字以内)";
        m_explain4Text.GetComponent<Text>().text = string.Empty;
        // The font size and wrap mode below change the shared Text component, and the change
        // persists into any later popup that uses explain3.
        var targetText = m_explain3Text.GetComponent<Text>();
        targetText.fontSize = 22;
        targetText.horizontalOverflow = HorizontalWrapMode.Overflow;

        // OKボタン非活性
        m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);

        // inputfield変更アクションを設定する
        m_inputFieldText.onValueChanged.AddListener((string inputFieldCharacter) => {

            // 文字数チェック
            if (inputFieldCharacter.Length <= 0)
            {
                // An empty string disables OK, so deleting the last character turns the button off
                // again.
                m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
            // OKボタン活性
            else
            {
                // Any non-empty input enables OK; for example, typing "a" turns it on. Setting the
                // text from RandomButton_OnClick also triggers this listener.
                m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(true);
            }

        });

        // アクションの設定
        m_okAction = okAction;
    }

    /// <summary>
    /// ユーザー名登録ポップアップを開く
    /// </summary>
    /// <param name="okAction"></param>
    /// <param name="cancel"></param>
    public void ChangeUserNamePopup(UnityAction okAction, UnityAction cancelAction)
    {
        // タイトルの設定
        SetTitle(TitleType.Empty);

        // 入力タイプの設定
        SetDisplayType(DisplayType.Input);

        // ボタンの設定
        SetPopupButton(PopupButtonType.OkCancel);

        // テキストの設定
        m_explain1Text.GetComponent<Text>().text = string.Empty;
        // This uses the same layout as registration, but the title is Empty, the buttons are
        // OK/Cancel and the prompt text is different.
        m_explain3Text.GetComponent<Text>().text = "ニックネームを変更できます。\n(10文字以内)";
        m_explain4Text.GetComponent<Text>().text = string.Empty;
        var targetText = m_explain3Text.GetComponent<Text>();
        targetText.fontSize = 22;
        // As in UserRegistrationPopup, these settings stay on explain3 after this popup closes.
        targetText.horizontalOverflow = HorizontalWrapMode.Overflow;

        //名前の初期化(今の名前を入れておいて)
        m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);
        // The listener is attached after this assignment, so this listener does not react to the
        // prefilled nickname; OK starts disabled until the text changes.
        m_inputFieldText.text = Project.Common.PlayData.Instance.Nickname;

        // inputfield変更アクションを設定する
        m_inputFieldText.onValueChanged.AddListener((string inputFieldCharacter) => {

            // 文字数チェック
            if (inputFieldCharacter.Length <= 0)
            {
                // The same empty check as in registration: no text means OK is off.
                m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);
            }
            // OKボタン活性
            else
            {
                // OK is enabled once the field holds at least one character.
                m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(true);
            }

        });

        // アクションの設定
        m_okAction = okAction;
        // Cancel shares m_cancelAction with the other OK/Cancel variants.
        m_cancelAction = cancelAction;
    }

    /// <summary>
    /// ストアアップデート確認ポップアップを開く
    /// </summary>
    /// <param name="storeAction"></param>
    /// <param name="laterAction"></param>
    public void StorePopup(UnityAction storeAction, UnityAction laterAction)
    {
        // タイトルの設定
        SetTitle(TitleType.Empty);

        // 表示タイプの設定
        SetDisplayType(DisplayType.Normal);

        // ボタンの設定
        SetPopupButton(PopupButtonType.Store);

        // メッセージの設定
        List<string> message = new List<string>() { "新しいバージョンがあります。\nアップデートしてください。" };
        // The one-element list goes through the Normal case, so the message lands in explain1;
        // SetMessage also sets the Normal display type again.
        SetMessage(InfoLevel.Normal, message);

        // 各種アクションの設定
        m_storeAction = storeAction;
        // Passed on when the store or later button is clicked.
        m_laterAction = laterAction;
    }


    /// <summary>
    /// ワード選択のポップアップ
    /// </summary>
    /// <param name="okAction"></param>
    /// <param name="cancelAction"></param>
    public void WordSelectPopup(UnityAction okAction ,UnityAction cancelAction)
    {
        // 各種設定
        SetTitle(TitleType.Select);
        // The word display type and OK/Cancel buttons are set on every call, even when the cells
        // already exist.
        SetDisplayType(DisplayType.Word);
        SetPopupButton(PopupButtonType.OkCancel);

        // 既にワードが作成済みの場合は生成済みのものを使う
        if (GetComponent<WordPopupController>() != null)
        {
            // The presence of a WordPopupController marks the word cells as already built. Later
            // calls only refresh the callbacks, so the 26 cells and layout components are created
            // once per popup instance.
            m_okAction = okAction;
            m_cancelAction = cancelAction;
            return;
        }

        #region ワード用のスクロールの設定

        // The scroll view is found by its hierarchy path. If any name in the path changes, Find
        // returns null and GetComponent throws.
        ScrollRectEx wordScroll = gameObject.transform.Find("scroll_s (AbsoluteLayout)/tbl_displaytype (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();
        
        // 縦スクロールをオフにする
        wordScroll.vertical = false;

        // スクロールする要素の横の配置の設定
        var horiLayout = wordScroll.content.gameObject.AddComponent<HorizontalLayoutGroup>();
        // Padding is 170 left, 170 right, 30 top and 0 bottom, and spacing is 60 between cells.
        // With 26 cells that is 25 gaps × 60 = 1500, plus 340 of side padding, added to the cells'
        // own widths.
        horiLayout.padding = new RectOffset(170, 170, 30, 0);
        horiLayout.spacing = 60;

        // サイズに合わせてスクロールする要素を調節する
        var conFitter = wordScroll.content.gameObject.AddComponent<ContentSizeFitter>();
        // PreferredSize lets the content's width grow to that total, which gives the horizontal
        // scroll its range.
        conFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        // Height is left unconstrained, so the fitter changes only the width.
        conFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;

        #endregion

        #region ワードの初期化

        // ワード情報コントローラーの作成
        var wordInfoCon = gameObject.AddComponent<WordPopupController>();

        // ポップアップに表示する情報の作成
        Dictionary<int, GameObject> wordSetInfo = new Dictionary<int, GameObject>();

        // ワードの情報を設定する
        for (int i = 0; i < 26; ++i)
        {
            // This loop creates 26 cells with indices 0 through 25.
            var obj = GameObject.Instantiate(m_wordPrefab);
            // Passing false keeps the prefab's local transform values instead of preserving its
            // world position under the new parent.
            obj.transform.SetParent(wordScroll.content, false);

            // 一番後ろに表示する
            obj.transform.SetAsLastSibling();

            // Each cell receives its loop index; WordCellController decides what the index shows.
            obj.GetComponent<WordCellController>().SetupInfo(i);

            // Keys equal the loop index, so they are unique and Add cannot throw on a duplicate.
            wordSetInfo.Add(i, obj);
        }

        // 表示情報の格納
        wordInfoCon.SetWordInfo(wordSetInfo);

        #endregion

        // 各種アクションの格納
        m_okAction = okAction;
        // These are set only on the first call's path here; the early return above handles later
        // calls.
        m_cancelAction = cancelAction;
    }

	/// <summary>
	/// 店名入力ポップアップを開く
	/// </summary>
	public void StoreNameEditPopup(UnityAction okAction, UnityAction cancelAction)
	{
		// タイトルの設定
		SetTitle(TitleType.Empty);

		// 入力タイプの設定
		SetDisplayType(DisplayType.Input);

		// ボタンの設定
		SetPopupButton(PopupButtonType.OkCancel);

		// テキストの設定
        m_attention1Text.GetComponent<Text>().text = string.Empty;
        // Unlike the nickname popups, this one blanks every attention and explain field, clearing
        // text left by earlier openings.
        m_attention2Text.GetComponent<Text>().text = string.Empty;
		m_explain1Text.GetComponent<Text>().text = string.Empty;
		m_explain2Text.GetComponent<Text>().text = string.Empty;
		// The prompt is the only text shown.
		m_explain3Text.GetComponent<Text>().text = "店舗名を入力してください。\n(15文字以内)";
		m_explain4Text.GetComponent<Text>().text = string.Empty;

		//名前の初期化(今の名前を入れておいて)
		m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);
		// The field is prefilled from PlayData.isStoreName. As with the nickname popup, the
		// listener below is added afterwards, so OK starts disabled.
		m_inputFieldText.text = Project.Common.PlayData.Instance.isStoreName;

		// inputfield変更アクションを設定する
		m_inputFieldText.onValueChanged.AddListener((string inputFieldCharacter) => {

			// 文字数チェック
			if (inputFieldCharacter.Length <= 0)
			{
				// Empty input disables OK.
				m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(false);
			}
			// OKボタン活性
			else
			{
				// Non-empty input enables OK.
				m_buttonOK.GetComponent<LayoutUGUIButton>().SetValid(true);
			}

		});

		// アクションの設定
		m_okAction = okAction;
		// Stored for CancelButton_OnClick.
		m_cancelAction = cancelAction;
	}

    /// <summary>
    /// プレゼントの一括操作の警告ポップアップを開く
    /// </summary>
    /// <param name="okAction"></param>
    /// <param name="cancelAction"></param>
    public void PresentGetAllPopup(UnityAction okAction , UnityAction cancelAction)
    {
		// タイトルの設定
		SetTitle(TitleType.Empty);

		// 表示タイプの設定
		SetDisplayType(DisplayType.Normal);

		// ボタンの設定
		SetPopupButton(PopupButtonType.OkCancel);

        // 文字を横いっぱいに表示する
        m_explain1Text.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;

		// テキストの設定
		m_attention1Text.GetComponent<Text>().text = string.Empty;
		// The message is written directly rather than through SetMessage, and every other text
		// field is cleared first.
		m_attention2Text.GetComponent<Text>().text = string.Empty;
		// explain1 was switched to Overflow just above, so this two-line message is not wrapped
		// horizontally.
		m_explain1Text.GetComponent<Text>().text = "プレゼントをまとめて受け取りますか？\n（最大１００個まで受け取れます）";
		m_explain2Text.GetComponent<Text>().text = string.Empty;
		m_explain3Text.GetComponent<Text>().text = string.Empty;
		m_explain4Text.GetComponent<Text>().text = string.Empty;

        //アクションの設定
        m_okAction = okAction;
        // OK and Cancel pass these on through their handlers.
        m_cancelAction = cancelAction;

    }

    /// <summary>
    /// InputFieldに入った文字を返す
    /// </summary>
    /// <returns></returns>
    public string GetInputFieldText()
    {
        // Returns the field's current text, whether the user typed it, RandomButton_OnClick filled
        // it, or an edit popup prefilled it.
        return m_inputFieldText.text;
    }

    #endregion

    #region ボタン押下処理、OnClick

    /// <summary>
    /// OKボタンを押下したときの処理
    /// </summary>
    public void OkButton_OnClick()
    {
        // Every closing handler follows the same pattern: log, play the select sound, then close
        // with its stored callback.
        Debug.Log("OK押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // This resolves to the base class's one-argument ClosePopup, not this class's popup
        // builders, which take more arguments.
        ClosePopup(m_okAction);
    }

    /// <summary>
    /// 閉じるボタンを押下したときの処理
    /// </summary>
    public void CloseButton_OnClick()
    {
        Debug.Log("閉じる押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Passes m_closeAction, which only ClosePopup sets.
        ClosePopup(m_closeAction);
    }

    /// <summary>
    /// Yesボタンを押下したときの処理
    /// </summary>
    public void YesButton_OnClick()
    {
        Debug.Log("Yes押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Passes m_yesAction, which only YesNoPopup sets.
        ClosePopup(m_yesAction);
    }

    /// <summary>
    /// Noボタンを押下したときの処理
    /// </summary>
    public void NoButton_OnClick()
    {
        Debug.Log("No押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Passes m_noAction, which only YesNoPopup sets.
        ClosePopup(m_noAction);
    }

    /// <summary>
    /// Cancelボタンを押下したときの処理
    /// </summary>
    public void CancelButton_OnClick()
    {
        Debug.Log("Cancel押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Passes the shared m_cancelAction, holding whatever the last variant stored.
        ClosePopup(m_cancelAction);
    }

    /// <summary>
    /// Backボタンを押下したときの処理
    /// </summary>
    public void BackButton_OnClick()
    {
        Debug.Log("Back押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        ClosePopup(m_backAction);
    }

    /// <summary>
    /// ガチャへボタンを押下したときの処理
    /// </summary>
    public void ToGachaButton_OnClick()
    {
        Debug.Log("ガチャへ押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Passes m_gachaAction, which only GachaPopup sets.
        ClosePopup(m_gachaAction);
    }

    /// <summary>
    /// ランダムボタンを押下したときの処理
    /// </summary>
    public void RandomButton_OnClick()
    {
        Debug.Log("Random押下");

        // This handler does not close the popup; it only fills the input field.
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        //英語の名前
        string[] name = { "ジェイコブ", "ソフィア", "メイソン", "エマ", "イーサン", "イザベラ", "ノア", "オリビア", "ウィリアム", "アヴァ", "リアム", "エミリー", "ジェイデン", "アビゲイル", "マイケル", "ミア", "アレクサンダー", "マディソン", "エイデン", "エリザベス" };

        // The int overload of Random.Range excludes its maximum, so 0..19 covers all 20 names;
        // adding names means raising 20 too. Setting the text fires onValueChanged, which enables
        // OK in the input popups.
        m_inputFieldText.text = name[Random.Range(0, 20)];
    }

    /// <summary>
    /// 左へスクロールボタンを押下した時の処理
    /// </summary>
    public void LeftScrollButton_OnClick()
    {
        // The scroll itself is delegated to the WordPopupController that WordSelectPopup adds.
        Debug.Log("左へスクロールボタン押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // 左へ水平スクロール
        GetComponent<WordPopupController>().LeftArrowButton_OnClick();

        // スクロールビューが完全に表示されないため１フレーム待ってからアニメーションをしない時の状態に変更する
        StartCoroutine(DelayAnimReset());
    }

    /// <summary>
    /// 右へスクロールボタンを押下した時の処理
    /// </summary>
    public void RightScrollButton_OnClick()
    {
        // Mirrors the left handler and resets the same two buttons a frame later.
        Debug.Log("右へスクロールボタン押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // 右へ水平スクロール
        GetComponent<WordPopupController>().RightArrowButton_OnClick();

        // スクロールビューが完全に表示されないため１フレーム待ってからアニメーションをしない時の状態に変更する
        StartCoroutine(DelayAnimReset());
    }

    /// <summary>
    /// ストアへボタンを押下した時の処理
    /// </summary>
    public void ToStoreButton_OnClick()
    {
        // Passes m_storeAction, which only StorePopup sets.
        Debug.Log("ストアへボタン押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // ポップアップを閉じる
        ClosePopup(m_storeAction);
    }

    /// <summary>
    /// あとでボタンを押下した時の処理
    /// </summary>
    public void LaterButton_OnClick()
    {
        // Passes m_laterAction, which only StorePopup sets.
        Debug.Log("あとでボタン押下");

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // ポップアップを閉じる
        ClosePopup(m_laterAction);
    }

    /// <summary>
    /// (Unity側が描画してアニメーション再生するため)完全に表示されるのを待ってからアニメーションを解除する
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayAnimReset()
    {
        // Waits one frame so the scroll and button animation have rendered before the reset.
        yield return null;

        // Both arrow buttons are reset, whichever one was pressed.
        m_buttonLeftScroll.gameObject.GetComponent<LayoutUGUIButton>().Reset();
        m_buttonRightScroll.gameObject.GetComponent<LayoutUGUIButton>().Reset();
    }

    #endregion

    #region Non

    /// <summary>
    /// 入力する場合のポップアップ
    /// </summary>
    /// <param name="titleType"></param>
    /// <param name="level"></param>
    /// <param name="messageList"></param>
    /// <param name="okAction"></param>
    public void InputPopup(TitleType titleType, InfoLevel level , List<string> messageList , UnityAction okAction)
    {
        // 各種情報の設定
        SetTitle(titleType);
        // With InfoLevel.Input, SetMessage falls to its default case and changes neither the
        // display type nor the text; only Normal, Warning or Error show the list.
        SetMessage(level, messageList);

        // OK時のアクションの設定
        m_okAction = okAction;

        // ボタンの設定
        SetPopupButton(PopupButtonType.OK);

    }

    #endregion
}
