/*
 * Drives a single user name field whose look Update recomputes every frame from an error flag, set
 * through IsInputOver, and from the field's focus. An error shows the message, uses sprite index 2
 * and grows the body to 296 high; otherwise sprite 1 or 0 marks focused or idle and the height
 * returns to 256.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザー名変更ポップアップコントローラー
/// </summary>
public class Solvitra_UserNameChangeController : Solvitra_PopupController
{
    // InputFieldのサイズ
    [SerializeField]
    private RectTransform _body;

    // ユーザー名入力用
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private Image _inputFieldImage;

    // sprite
    [SerializeField]
    private Sprite[] _inputfieldSprites;

    // エラーメッセージ
    [SerializeField]
    private GameObject _errorText;

    // 入力フィールドのサイズ（通常/エラー表示時）
    private readonly Vector2 _normalSize = new Vector2(622, 256);
    private readonly Vector2 _errorSize = new Vector2(622, 296);


    // 入力エラー
    private bool _isInputOver;
    public bool IsInputOver { set => _isInputOver = value; }

    public override void Start()
    {
        base.Start();
    }

    private void Update()
    {
        if (_isInputOver)
        {
            _errorText.SetActive(true);
            _inputFieldImage.sprite = _inputfieldSprites[2];
            _body.sizeDelta = _errorSize;
        }
        else
        {
            if (_inputField.isFocused)
            {
                _errorText.SetActive(false);
                _inputFieldImage.sprite = _inputfieldSprites[1];
                _body.sizeDelta = _normalSize;
            }
            else
            {
                _errorText.SetActive(false);
                _inputFieldImage.sprite = _inputfieldSprites[0];
                _body.sizeDelta = _normalSize;
            }
        }
    }
    
    public string GetUserName()
    {
        return _inputField.text;
    }

    public void SetUserName(string userName)
    {
        // The current name is also shown as the placeholder; the placeholder graphic must be a
        // Text for this cast to succeed.
        _inputField.text = userName;
        (_inputField.placeholder as Text).text = userName;
    }
}
