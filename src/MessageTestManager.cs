/*
 * Provides a debug screen that shows error popups with either a message taken from a dropdown or
 * text typed into an input field. Start wires the three buttons, loads m_messageList into the
 * dropdown, blanks the caption, and adds an Outline to each active Text in the scene. Both popup
 * handlers take a small popup from PopupManager and show it as an error OK popup. They pass
 * PopupManager.ReleasePopup as the OK action, so pressing OK releases the popup.
 */
using Project.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessageTestManager : MonoBehaviour
{
    // 画面内ボタン一覧
    [SerializeField]
    private Button m_samplePopupButton = null;      // SamplePopup ボタン
    [SerializeField]
    private Button m_inputPopupButton = null;       // InputPopup ボタン
    [SerializeField]
    private Button m_backButton = null;             // Back ボタン
    [SerializeField]
    private Dropdown m_dropDown = null;             // メッセージリスト
    [SerializeField]
    private InputField m_inputField = null;         // InputField（メッセージ入力）

    /// <summary>
    /// 表示用メッセージリスト
    /// </summary>
    private List<string> m_messageList = new List<string>() {
            ""
            , "メンテナンス中です。"
            , "致命的なサーバーエラーが発生しました。"
            , "セッションが見つかりません。"
            , "セッションタイムアウト"
            , "新しいバージョンのアプリにアップデートしてください。"
            , "データバージョンが不正です。"
            , "404 Not Found."
            , "不正なリクエストです。"
            , "データベースに接続できませんでした。"
            , "SQLエラー"
            , "不適切なワードが含まれています。"
            , "使用できない文字が含まれています。"
            , "アカウントが見つかりません。"
            , "文字数が多すぎます。"
            , "このアカウントはご利用できません。"
            , "ユーザーコードか引継ぎパスワードが間違っています。"
            , "文字数が多すぎます。"
            , "不適切なワードが含まれています。"
            , "使用できない文字が含まれています。"
            , "スタック上限を超えるため受け取ることが出来ませんでした。"
            , "プレゼントボックスにアイテムはありません。"
            , "フレンド登録上限に達しています。"
            , "相手のフレンド登録数が上限に達しています。"
            , "入力されたユーザーコードに該当するユーザーが見つかりません。"
            , "既にフレンド登録されています。"
            , "自分をフレンドに登録することはできません。"
            , "バッテリーは現在最大です。"
            , "アイテム数に不整合が起きました。"
            , "指定されたマイセットが見つかりませんでした。"
            , "マイセット名の文字数がオーバーしています。"
            , "マイセット名に不適切なワードが含まれています。"
            , "指定されたガチャが見つかりません。"
            , "指定されたガチャは開催期間が終了しています。"
            , "ポイントが不足しています。"
            , "ガチャでエラーが発生しました。"
            , "ポイントで不整合が発生しました。"
            , "不正なクエストパラメータです。"
            , "パスワードは半角英数8文字で入力してください。"
            , "使用できない文字が含まれています。\n半角英数8文字で入力してください。"
            , "このアイコンに変更するにはプレミアムユーザーになる必要があります。"
            , "選択されたギルドのメンバーではありません。"
            , "このギルドは現在利用できません。"
            , "ギルド名を入力してください。"
            , "文字数が多すぎます。"
            , "使用できない文字が含まれています。"
            , "ギルドコードを入力してください。"
            , "ギルドコードの有効期限が切れています。"
            , "入力されたギルドコードに該当するギルドがありませんでした。"
            , "このギルドのメンバー数は上限に達しています。"
            , "現在メンバーの募集は行っておりません。"
            , "既に参加しています。"
            , "不正なレシートです。"
            , "自動購読状態がキャンセルされています。"
            , "過去に使用されたレシートです。"
        };

    // Start is called before the first frame update
    void Start()
    {
        m_samplePopupButton.onClick.AddListener(SamplePopupButton_OnClick);
        m_inputPopupButton.onClick.AddListener(InputPopupButton_OnClick);
        m_backButton.onClick.AddListener(BackButton_OnClick);

        // 初期設定
        m_dropDown.AddOptions(m_messageList);
        // RefreshShownValue sets the caption to the current option. The next line then overwrites
        // it with an empty string, while the dropdown's value stays unchanged. Until the user
        // picks an option, the sample popup therefore gets an empty message. The first list entry
        // is also empty, so picking it does the same.
        m_dropDown.RefreshShownValue();
        m_dropDown.captionText.text = "";

        // すべてのテキストにアウトライン付与
        Text[] texts = FindObjectsOfType(typeof(Text)) as Text[];
        foreach (var text in texts)
        {
            var outLine = text.gameObject.AddComponent<Outline>();  // アウトライン作成
            // Using the text's own color for the outline makes the glyphs look bolder rather than
            // edged.
            outLine.effectColor = text.color;                       // アウトライン色をテキストと同いろで設定
            // The outline is offset half a unit right and half a unit down.
            outLine.effectDistance = new Vector2(0.5f, -0.5f);      // アウトライン太さ
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// SamplePopup ボタン押下時の挙動
    /// </summary>
    public void SamplePopupButton_OnClick()
    {
        // Popupで表示しているテキスト設定ボタン押下
        var title = PopupS_Controller.TitleType.Error;
        var lv = PopupS_Controller.InfoLevel.Error;
        // This sends the caption text, not m_messageList at the dropdown's value. Once the user
        // picks an option, the two are the same string.
        PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(title, lv, m_dropDown.captionText.text, new UnityEngine.Events.UnityAction(PopupManager.ReleasePopup), false);
    }

    /// <summary>
    /// InputPopup ボタン押下時の挙動
    /// </summary>
    public void InputPopupButton_OnClick()
    {
        // Popupで表示しているテキスト設定ボタン押下
        var title = PopupS_Controller.TitleType.Error;
        var lv = PopupS_Controller.InfoLevel.Error;
        // The input text is passed as it is, so an empty field shows a popup with no message.
        PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(title, lv, m_inputField.text, new UnityEngine.Events.UnityAction(PopupManager.ReleasePopup), false);
    }

    /// <summary>
    /// Back ボタン押下時の挙動
    /// </summary>
    public void BackButton_OnClick()
    {
        SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
    }
}
