/*
 * Popup controller for entering an invite code and a nickname. Callers read the texts with GetCode
 * and GetNickname and mark a bad field with SetErrorCode or SetErrorNickname, which swap its
 * background to the error sprite. Typing in that field swaps it back to the normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 組織ユーザー入力ポップアップ用コントローラー
/// </summary>
public class OrganizationUserInputPopUp : Solvitra_PopupController
{
    /// <summary>
    /// 本体エリア
    /// </summary>
    [SerializeField]
    private RectTransform _body;

    /// <summary>
    /// 招待コード入力フィールド
    /// </summary>
    [SerializeField]
    private InputField _inputCodeField;

    /// <summary>
    /// 招待コード入力フィールド背景イメージ
    /// </summary>
    [SerializeField]
    private Image _inputCodeFieldImage;

    /// <summary>
    /// ニックネーム入力フィールド
    /// </summary>
    [SerializeField]
    private InputField _inputNicknameField;

    /// <summary>
    /// ニックネーム入力フィールド背景イメージ
    /// </summary>
    [SerializeField]
    private Image _inputNicknameFieldImage;

    /// <summary>
    /// 入力フィールド背景イメージ（0:通常、1:エラー）
    /// </summary>
    [SerializeField]
    private Sprite[] _inputfieldSprites;

    /// <summary>
    /// 入力エラーテキスト
    /// </summary>
    [SerializeField]
    private GameObject[] _errorTexts;

    public bool IsInputOver { set { _isInputOver = value; } }
    private bool _isInputOver;

    /// <summary>
    /// 初期化処理
    /// </summary>
    public override void Start()
    {
        // The base popup setup runs before these listeners are added.
        base.Start();
        _inputCodeField.onValueChanged.AddListener((value) =>
        {
            Debug.LogWarning("入力:" + value);
            // Any edit restores sprite 0, so an error mark lasts only until the user changes the
            // field; _inputfieldSprites needs both entries, 0 and 1.
            _inputCodeFieldImage.sprite = _inputfieldSprites[0];
        });

        _inputNicknameField.onValueChanged.AddListener((value) =>
        {
            _inputNicknameFieldImage.sprite = _inputfieldSprites[0];
        });
    }

    /// <summary>
    /// ・招待コード入力取得
    /// </summary>
    public string GetCode()
    {
        return _inputCodeField.text;
    }

    /// <summary>
    /// ・ニックネーム入力取得
    /// </summary>
    public string GetNickname()
    {
        return _inputNicknameField.text;
    }

    /// <summary>
    /// ・招待コード入力エラー設定
    /// </summary>
    public void SetErrorCode()
    {
        // Only the background changes; _errorTexts are not toggled here.
        _inputCodeFieldImage.sprite = _inputfieldSprites[1];
    }

    /// <summary>
    /// ・ニックネーム入力エラー設定
    /// </summary>
    public void SetErrorNickname()
    {
        _inputNicknameFieldImage.sprite = _inputfieldSprites[1];
    }
}
